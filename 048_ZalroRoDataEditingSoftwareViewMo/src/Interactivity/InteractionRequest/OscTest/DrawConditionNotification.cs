using ZalroRo.Common.Mvvm.Interactivity.InteractionRequest;

namespace ZalroRo.DataEditingSoftware.ViewModels.Interactivity.InteractionRequest.OscTest
{
    /// <summary>
    /// 描画条件通知
    /// </summary>
    public class DrawConditionNotification : InteractionRequestNotification
    {
        /// <summary>
        /// 時間軸スケール
        /// </summary>
        public double TimeScale { get; set; }
    }
}
