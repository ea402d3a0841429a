namespace ZalroRo.Common.Mvvm.Interactivity.InteractionRequest
{
    using System.Windows;
    
    /// <summary>
    /// メッセージ表示のNotificationBase
    /// </summary>
    public class ShowMessageNotification : InteractionRequestNotification
    {
        /// <summary>
        /// Every option is nullable, so null means the view uses its own default for that setting.
        /// </summary>
        public ShowMessageNotification()
        {
        }

        /// <summary>
        /// messageBoxの戻り値
        /// </summary>
        public MessageBoxResult? Result { get; set; }
        /// <summary>
        /// messageBoxのボタンスタイルを設定取得
        /// </summary>
        public MessageBoxButton? ButtonStyle { get; set; }
        /// <summary>
        /// messageBoxのアイコンスタイルを設定取得
        /// </summary>
        public MessageBoxImage? IconStyle { get; set; }
        /// <summary>
        /// messageBoxにフォーカス設定対象ボタン
        /// </summary>
        public MessageBoxResult? DefaultButton { get; set; }
        /// <summary>
        /// messageを設定取得
        /// </summary>
        public string Message { get; set; }
    }
}
