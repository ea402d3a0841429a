namespace ZalroRo.Common.Mvvm.Interactivity.InteractionRequest
{
    /// <summary>
    /// ファイル選択ダイアログのNotificationBase
    /// </summary>
    public class SelectFileNotification : InteractionRequestNotification
    {
        /// <summary>
        /// 拡張子が入力されない時、ファイル拡張子を追加する。
        /// </summary>
        public bool? AddExtension { get; set; }

        /// <summary>
        /// ファイルが存在しないとき、ダイアログボックスに警告を表示する。
        /// </summary>
        public bool? CheckFileExists { get; set; }

        /// <summary>
        /// ファイルのパスが存在しないとき、ダイアログボックスに警告を表示する。
        /// </summary>
        public bool? CheckPathExists { get; set; }

        /// <summary>
        /// ユーザーが拡張子を入力しなかった場合に返されるデフォルトの拡張子を取得または設定
        /// </summary>
        public string DefaultExt { get; set; }

        /// <summary>
        /// リンクファイルを追跡するかどうかを決定
        /// </summary>
        public bool? DereferenceLinks { get; set; }

        /// <summary>
        /// 選択したファイル名を持つ文字列を取得または設定
        /// </summary>
        public string FileName { get; set; }

        /// <summary>
        /// 複数選択時の場合、選択されたファイル名のリスト
        /// </summary>
        public string[] FileNames { get; set; }

        /// <summary>
        /// 現在のファイル名フィルター（ダイアログボックスで"ファイルの種類"のボックスに表示される選択肢）を取得または設定
        /// </summary>
        public string Filter { get; set; }

        /// <summary>
        /// ダイアログボックスで現在表示されているファイルフィルターのインデックスを取得または設定
        /// </summary>
        public int? FilterIndex { get; set; }

        /// <summary>
        /// 初期表示ディレクトリを取得または設定
        /// </summary>
        public string InitialDirectory { get; set; }

        /// <summary>
        /// ダイアログボックスを閉じる前にカレントディレクトリを復元するかどうか
        /// </summary>
        public bool? RestoreDirectory { get; set; }

        /// <summary>
        /// ファイル名の正誤判定するかどうか
        /// </summary>
        public bool? ValidateNames { get; set; }

        /// <summary>
        /// 補足情報
        /// </summary>
        public object Tag { get; set; }
    }
}
