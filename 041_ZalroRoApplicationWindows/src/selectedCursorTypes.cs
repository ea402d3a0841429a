namespace ZalroRo.Application.Windows
{
    /// <summary>
    /// 選択カーソル種別
    /// </summary>
    public enum selectedCursorTypes
    {
        /// <summary>
        /// 選択なし
        /// </summary>
        selectedCursorNone = 0,
        /// <summary>
        /// カーソルA
        /// </summary>
        selectedCursorA = 1,
        /// <summary>
        /// カーソルB
        /// </summary>
        selectedCursorB = 2,
    }
}
