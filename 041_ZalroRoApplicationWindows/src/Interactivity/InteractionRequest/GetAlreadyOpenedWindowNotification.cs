/*
 * Notification that asks for the windows already open and returns them through a list property.
 */
using System.Collections.Generic;
using System.Windows;
using ZalroRo.Common.Mvvm.Interactivity.InteractionRequest;

namespace ZalroRo.Application.Windows.Interactivity.InteractionRequest
{
    /// <summary>
    /// 現在開かれているウインドウを取得するリクエスト
    /// </summary>
    public class GetAlreadyOpenedWindowNotification : InteractionRequestNotification
    {
        public GetAlreadyOpenedWindowNotification()
        {
            // Starts as an empty list, so a receiver can add found windows directly and a sender
            // sees zero entries, not null, when none were added.
            this.DetectedWindow = new List<Window>();
        }

        /// <summary>
        /// 見つかったウィンドウ
        /// </summary>
        public List<Window> DetectedWindow
        {
            get;
            set;
        }
    }
}
