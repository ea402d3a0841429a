namespace ZalroRo.Common.Mvvm.Interactivity.InteractionRequest
{
    /// <summary>
    /// フォルダ選択ダイアログのＮｏｔｉｆｉｃａｔｉｏｎＢａｓｅ
    /// </summary>
    public class SelectFolderNotification : InteractionRequestNotification
    {
        /// <summary>
        /// ダイアログの戻り値
        /// </summary>
        public bool Result = false;
        /// <summary>
        /// 選択したフォルダパスを取得または設定する。
        /// </summary>
        public string SelectedPath { get; set; }
        /// <summary>
        /// ディレクトリ選択ダイアログに関する説明テキストを取得または設定。
        /// </summary>
        public string Description { get; set; }
    }
}
