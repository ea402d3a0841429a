namespace ZalroRo.Service.Oscilloscope
{
    /// <summary>
    /// オシロスコープタスクの操作を行う列挙子
    /// </summary>
    public enum OscilloscopeCommands
    {
        /// <summary>
        /// 計測開始
        /// </summary>
        StartMeasuring = 0,

        /// <summary>
        /// 計測データ受信
        /// </summary>
        RecieveOscilloData = 1,

        /// <summary>
        /// 計測停止
        /// </summary>
        StopMeasuring = 2
    }
}
