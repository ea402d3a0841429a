namespace ZalroRo.Application.Windows
{
    /// <summary>
    /// コマンド単位種別クラス
    /// </summary>
    public enum CommandUnitType
    {
        /// <summary>
        /// 単位無し
        /// </summary>
        ZeroChar = 0,
        /// <summary>
        /// 一文字
        /// </summary>
        OneChar,
        /// <summary>
        /// 二文字
        /// </summary>
        TwoChar,
        /// <summary>
        /// 三文字
        /// </summary>
        ThreeChar,
        /// <summary>
        /// 四文字
        /// </summary>
        FourChar,
        /// <summary>
        /// 五文字
        /// </summary>
        FiveChar,
        /// <summary>
        /// 六文字
        /// </summary>
        SixChar,
        /// <summary>
        /// 七文字
        /// </summary>
        SevenChar
    }
}
