namespace ZalroRo.Common.Mvvm.Interactivity.InteractionRequest
{
    /// <summary>
    /// データグリッドスクロール用
    /// </summary>
    public class ScrollDataGridNotification : InteractionRequestNotification
    {
        /// <summary>
        /// スクロール先
        /// </summary>
        public object ToItem { get; set; }
    }
}
