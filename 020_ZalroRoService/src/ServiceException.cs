/*
 * Service-level exception that carries a message key and arguments, can wrap an inner exception,
 * and can tell whether a communication failure lies anywhere in its cause chain.
 */
using System;
using ZalroRo.DeviceControlTask;
using ZalroRo.SystemCommon;

namespace ZalroRo.Service
{

    /// <summary>
    /// 接続関連の例外
    /// </summary>
    public class ServiceException : ZalroRoException
    {
        /// <summary>
        /// 通信接続が失敗が発生したかを取得
        /// </summary>
        public bool IsConnectionError
        {
            get
            {
                Exception exception = InnerException;
                // Walks the whole inner chain, not just one level: a ConnectionException two
                // levels down gives true, and no inner exception gives false. The exception itself
                // is not tested.
                while (exception != null)
                {
                    if (exception is ConnectionException)
                    {
                        return true;
                    }
                    exception = exception.InnerException;
                }
                return false;
            }
        }

        /// <summary>
        /// 例外メッセージ、及び、キーのみを設定するコンストラクタ
        /// </summary>
        /// <param name="messageKey">メッセージキー</param>
        /// <param name="messageArgs">メッセージ引数</param>
        public ServiceException(string messageKey, params object[] messageArgs)
            : base(messageKey, messageArgs) { }

        /// <summary>
        /// 内部例外、及び、キーのみを設定するコンストラクタ
        /// </summary>
        /// <param name="innerException">内部例外</param>
        /// <param name="messageKey">メッセージキー</param>
        /// <param name="messageArgs">メッセージ引数</param>
        public ServiceException(Exception innerException, string messageKey, params object[] messageArgs)
            : base(innerException, messageKey, messageArgs) { }
    }
}
