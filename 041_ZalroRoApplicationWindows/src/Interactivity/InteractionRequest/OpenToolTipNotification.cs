/*
 * Interaction-request notification asking for a tooltip to be shown, carrying only a display time
 * in milliseconds.
 */
using ZalroRo.Common.Mvvm.Interactivity.InteractionRequest;

namespace ZalroRo.Application.Windows.Interactivity.InteractionRequest
{
    /// <summary>
    /// ツールチップ表示リクエスト
    /// </summary>
    public class OpenToolTipNotification : InteractionRequestNotification
    {
        /// <summary>
        /// 表示時間[ms]
        /// </summary>
        public int Duration
        {
            get { return duration_; }
            set { duration_ = value; }
        }
        /// <summary>
        /// Stays -1 until a caller assigns a duration.
        /// </summary>
        private int duration_ = -1;
    }
}
