/*
 * Wraps an error from the oscilloscope task thread in a ServiceException for OscilloError
 * listeners.
 */
using ZalroRo.DeviceControls;
using System;

namespace ZalroRo.Service.Oscilloscope
{
    /// <summary>
    /// オシロスコープタスクスレッドで発生したエラーを通知するイベントの引数
    /// </summary>
    public class OscilloErrorEventArgs : EventArgs
    {
        /// <summary>
        /// 取得・設定 発生した例外インスタンス
        /// </summary>
        public ServiceException Exception
        {
            get;
            set;
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="e">発生した例外</param>
        public OscilloErrorEventArgs(OscilloException e)
        {
            // Reuses the message key and arguments carried by the OscilloException, passing the
            // exception itself along with them.
            Exception = new ServiceException(e, e.MessageKey, e.MessageArgs);
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public OscilloErrorEventArgs(Exception e, string messageKey, params object[] messageArgs)
        {
            // For any other exception, the caller supplies the message key and arguments.
            Exception = new ServiceException(e, messageKey, messageArgs);
        }
    }
}
