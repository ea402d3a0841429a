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
        Import = Importing, ModelImport = ModelImporting, ModelImportWithImport = Imported,
        // Names the 049 select-device window uses: /IMPORT and /MODEL_IMPORT starts (exit codes 20010/20011), and a finished regular import.
        RegularImport = Importing, ModelDataImport = ModelImporting, RegularImportInitial = Imported,
    }
}
