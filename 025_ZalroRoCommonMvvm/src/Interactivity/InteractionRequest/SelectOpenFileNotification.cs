namespace ZalroRo.Common.Mvvm.Interactivity.InteractionRequest
{
    /// <summary>
    /// 開くダイアログで使用するためのNotification
    /// </summary>
    public class SelectOpenFileNotification : SelectFileNotification
    {
        /// <summary>
        /// ダイアログボックスで複数のファイルを選択できるかどうかを示す値を取得または設定
        /// </summary>
        public bool? Multiselect { get; set; }

        /// <summary>
        /// ダイアログ処理を行っている間に選択した読み込み専用の設定をするかどうかの値
        /// </summary>
        public bool? ReadOnlyChecked { get; set; }

        /// <summary>
        /// 読み取り専用チェックボックスを表示するか
        /// </summary>
        public bool? ShowReadOnly { get; set; }
    }
}
