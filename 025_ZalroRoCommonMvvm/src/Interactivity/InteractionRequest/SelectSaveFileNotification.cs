namespace ZalroRo.Common.Mvvm.Interactivity.InteractionRequest
{
    /// <summary>
    /// 保存ダイアログで使用するためのNotificationクラス
    /// </summary>
    public class SelectSaveFileNotification : SelectFileNotification
    {
        /// <summary>
        /// 指定したファイルが既に存在する場合、上書きするか尋ねる
        /// </summary>
        public bool? OverwritePrompt { get; set; }
    }
}
