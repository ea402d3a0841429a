namespace ZalroRo.DataEditingSoftware.ViewModels
{
    /// <summary>
    /// 入力値の結果
    /// </summary>
    public enum InputValueResults
    {
        /// <summary>
        /// 成功
        /// </summary>
        Success,
        /// <summary>
        /// 数値以外
        /// </summary>
        NotNumber,
        /// <summary>
        /// Parameter値が大きいの場合
        /// </summary>
        MaxOver,
        /// <summary>
        /// Parameter値が小さいの場合
        /// </summary>
        MinOver,
        OK = Success,
        Valid = Success
    }
}
