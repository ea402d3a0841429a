namespace ZalroRo.Application.Windows
{
    using ZalroRo.Common.Data;
    using System.Windows;

    /// <summary>
    /// Compare Window 初期化情報
    /// </summary>
    public class CompareWindowInitInfo
    {
        /// <summary>
        /// 親ウィンドウ
        /// </summary>
        public WindowBase ParentWindow { get; set; }

        /// <summary>
        /// 初期入力データ
        /// </summary>
        public DataSet DataSet { get; set; }

        /// <summary>
        /// ファイル選択ダイアログのファイル形式フィルター
        /// </summary>
        public string FileFilter { get; set; }

        /// <summary>
        /// ファイル選択ダイアログのデフォルトの拡張子
        /// </summary>
        public string DefaultExt { get; set; }
    }
}
