namespace ZalroRo.Application.Windows
{
    /// <summary>
    /// 設定単位種別クラス
    /// </summary>
    public enum SettingUnitType
    {
        /// <summary>
        /// 単位無し
        /// </summary>
        Non,
        /// <summary>
        /// 度
        /// </summary>
        Deg,
        /// <summary>
        /// ｍ
        /// </summary>
        M,
        /// <summary>
        /// ｍｍ
        /// </summary>
        Mm,
        /// <summary>
        /// μｍ
        /// </summary>
        Um,
        /// <summary>
        /// インチ
        /// </summary>
        Inch,
        /// <summary>
        /// パルス
        /// </summary>
        Pulse,
        /// <summary>
        /// キロパルス
        /// </summary>
        Kpulse
    }
}
