using System;

namespace ZalroRo.Service.Oscilloscope
{
    /// <summary>
    /// オシロロギングスレッドで発生したエラーを通知するイベントの引数
    /// </summary>
    public class LoggingErrorEventArgs : EventArgs
    {
        /// <summary>
        /// 取得・設定 発生した例外インスタンス
        /// </summary>
        public ServiceException Exception
        {
            // Both constructors store the argument as given, including null.
            get;
            set;
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public LoggingErrorEventArgs(ServiceException e)
        {
            // A null e is not rejected, so handlers should check Exception before using it.
            Exception = e;
        }
    }
}
