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
        /// <summary>
        /// VPH から起動（終了コード 20000）
        /// </summary>
        VPHProject,
        /// <summary>
        /// 機種反映モードで開いたインポート（再起動しない）
        /// </summary>
        ModelImportWithImport,
        /// <summary>
        /// 有効化直後の一括インポート（言語切替のため終了する）
        /// </summary>
        RegularImportInitial,
        // /IMPORT と /MODEL_IMPORT で起動したときの状態
        Import = Importing, RegularImport = Importing, ModelImport = ModelImporting, ModelDataImport = ModelImporting,
    }
}
