using ZalroRo.Service.Oscilloscope;

namespace ZalroRo.Service.OscTest
{
    /// <summary>
    /// オシロロガー（オシロテスト）
    /// </summary>
    public interface IOscilloLogger
    {
        /// <summary>
        /// ロギーングエラー通知イベント
        /// </summary>
        event LoggingErrorEventHandler LoggingError;

        /// <summary>
        /// ロギングスレッドを開始する。
        /// </summary>
        void Start(IOscilloscope osc, LoggingOscilloData loggingOscData);

        /// <summary>
        /// 停止信号を送信し、ロギングスレッドの停止を待機する。
        /// </summary>
        void WaitForStop();
    }
}
