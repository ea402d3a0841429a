namespace ZalroRo.Application.Data.Files.TestOperation
{
    /// <summary>
    /// 動作状態分類
    /// </summary>
    public enum OperationStatusGroupTypes
    {
        /// <summary>
        /// 動作状態に従属しない機能のステータス
        /// </summary>
        None = 0,

        /// <summary>
        /// 動作中分類
        /// </summary>
        Running = 1,

        /// <summary>
        /// 正常停止分類
        /// </summary>
        NormalStop = 2,

        /// <summary>
        /// 異常停止分類
        /// </summary>
        AbnormalStop = 3
    }
}
