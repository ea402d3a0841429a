namespace ZalroRo.Application.Windows
{
    /// <summary>
    /// テスト運転状態一覧
    /// </summary>
    public enum TestOperationStatus
    {
        /// <summary>
        /// 停止状態
        /// </summary>
        None = 0,
        /// <summary>
        /// 運転中
        /// </summary>
        Running = 1,
        /// <summary>
        /// 正常停止
        /// </summary>
        NormalStop = 2,
        /// <summary>
        /// アラーム停止
        /// </summary>
        AlramStop = 3,
        /// <summary>
        /// ワーニング
        /// </summary>
        WarningStop = 4,
        /// <summary>
        /// 非常停止
        /// </summary>
        ForcedStop = 5,
        /// <summary>
        /// USB未接続
        /// </summary>
        UsbClose = 6,
        /// <summary>
        /// 不明
        /// </summary>
        Unknown = 99,
    }
}
