namespace ZalroRo.Application.Data
{
    /// <summary>
    /// データインポート状態
    /// </summary>
    public enum ImportModes
    {
        /// <summary>
        /// 通常状態
        /// </summary>
        Normal,
        /// <summary>
        /// 一括インポート中
        /// </summary>
        Importing,
        /// <summary>
        /// 機種反映中
        /// </summary>
        ModelImporting,
        /// <summary>
        /// 一括インポート済み
        /// </summary>
        Imported,
    }
}
