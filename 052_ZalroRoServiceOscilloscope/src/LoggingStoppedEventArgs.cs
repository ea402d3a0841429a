/*
 * Carries the OscilloException that goes with a logging-thread stop notice; the constructor sets
 * it and the property leaves it writable afterwards.
 */
using ZalroRo.DeviceControls;
using System;

namespace ZalroRo.Service.Oscilloscope
{
    /// <summary>
    /// ロギングスレッドの停止を通知するイベントの引数
    /// </summary>
    public class LoggingStoppedEventArgs : EventArgs
    {
        /// <summary>
        /// 取得・設定 発生した例外インスタンス
        /// </summary>
        public OscilloException Exception
        {
            get;
            set;
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public LoggingStoppedEventArgs(OscilloException e)
        {
            Exception = e;
        }
    }
}
