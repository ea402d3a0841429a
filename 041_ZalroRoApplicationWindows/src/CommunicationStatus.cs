namespace ZalroRo.Application.Windows
{
    /// <summary>
    /// 通信状態クラス
    /// </summary>
    public enum CommunicationStatus
    {
        /// <summary>
        /// 通信状態：オープン
        /// </summary>
        Open,
        /// <summary>
        /// 通信状態：クローズ
        /// </summary>
        Close,
        /// <summary>
        /// 通信状態：強制クローズ
        /// </summary>
        ForceClose
    }
}
