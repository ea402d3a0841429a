using System;
using ZalroRo.SystemCommon;

namespace ZalroRo.Service
{
    /// <summary>
    /// リスタートのエラーステータス
    /// </summary>
    public enum RestartErrorStatus
    {
        /// <summary>
        /// すべてのタスクを停止時に失敗
        /// </summary>
        PauseAllTaskError,

        /// <summary>
        /// リスタート実行時に失敗
        /// </summary>
        RestartError,

        /// <summary>
        /// リスタート後の完了チェックで失敗
        /// </summary>
        RestartCheckError
    }

    /// <summary>
    /// Restart failure carrying which stage failed in Status, alongside the message key and
    /// arguments.
    /// </summary>
    public class RestartException : ZalroRoException
    {
        public RestartErrorStatus Status { get; private set; }

        /// <summary>
        /// 例外メッセージ、及び、キーのみの設定するコンストラクタ
        /// </summary>
        /// <param name="errorStatus">エラーステータス</param>
        /// <param name="messageKey">メッセージキー</param>
        /// <param name="messageArgs">メッセージ引数</param>
        public RestartException(RestartErrorStatus errorStatus, string messageKey, params  object[] messageArgs)
            : base(messageKey, messageArgs)
        {
            // Status is set only in the constructors, so it cannot change after the exception is
            // thrown.
            this.Status = errorStatus;
        }

        /// <summary>
        /// 内部例外、及び、キーのみを設定するコンストラクタ
        /// </summary>
        /// <param name="errorStatus">エラーステータス</param>
        /// <param name="innerException">内部例外</param>
        /// <param name="messageKey">メッセージキー</param>
        /// <param name="messageArgs">メッセージ引数</param>
        public RestartException(RestartErrorStatus errorStatus, Exception innerException, string messageKey, params object[] messageArgs)
            : base(innerException, messageKey, messageArgs)
        {
            this.Status = errorStatus;
        }
    }
}
