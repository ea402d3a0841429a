namespace ZalroRo.Application.Windows
{
    /// <summary>
    /// テスト運転指令一覧
    /// </summary>
    public enum TestOperationCommands
    {
        /// <summary>
        /// 運転指令
        /// </summary>
        Run = 0,
        /// <summary>
        /// サイクル停止指令
        /// </summary>
        CycleStop = 1,
        /// <summary>
        /// 減速停止指令
        /// </summary>
        DecelerationStop = 2,
        /// <summary>
        /// 非常停止指令
        /// </summary>
        EmergencyStop = 3,
        /// <summary>
        /// 終了指令
        /// </summary>
        Exit = 4,
    }
}
