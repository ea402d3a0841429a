namespace ZalroRo.Application.Data.Files.TestOperation
{
    /// <summary>
    /// 異常停止検知種類
    /// </summary>
    public enum AbnoramlStopTypes
    {
        /// <summary>
        /// 検知タイプが判別できなかったとき
        /// </summary>
        None = 0,

        /// <summary>
        /// Value 0 (None) is kept for a type that could not be told apart, so real stop types start
        /// at 1.
        /// </summary>
        AlamStop = 1,

        WarningStop = 2,

        ForcedStop = 3,
    }
}
