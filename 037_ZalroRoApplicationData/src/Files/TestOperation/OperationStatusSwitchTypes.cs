namespace ZalroRo.Application.Data.Files.TestOperation
{
    /// <summary>
    /// 動作状態切り替え種類
    /// </summary>
    public enum OperationStatusSwitchTypes
    {
        /// <summary>
        /// 動作状態に従属しない機能のステータス
        /// </summary>
        None = 0,

        /// <summary>
        /// サイクル停止
        /// </summary>
        CycleStopFlag = 1,

        /// <summary>
        /// 異常停止種類その他切り替え用
        /// </summary>
        AbnormalStopType = 2,
    }
}
