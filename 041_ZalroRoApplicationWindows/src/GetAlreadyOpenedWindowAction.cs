/*
 * Handles a window-lookup interaction request: it searches for a displayed window of the
 * TargetWindow type, passing DiselectWindow to CommonMethods.GetWindowDisplayed, and records any
 * match in the notification's DetectedWindow list before invoking the request callback. Both
 * dependency properties are read fresh on each Invoke, so bindings can change them between
 * requests.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Interactivity;
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;
using ZalroRo.Common.Windows;

namespace ZalroRo.Application.Windows
{
    /// <summary>
    /// オープンしているウィンドウの一覧を取得する
    /// </summary>
    public class GetAlreadyOpenedWindowAction : TriggerAction<DependencyObject>
    {
        /// <summary>
        /// Type of window to look for; Invoke wraps it in a one-element list because
        /// GetWindowDisplayed takes a list of types.
        /// </summary>
        public static readonly DependencyProperty TargetWindowProperty =
            DependencyProperty.Register("TargetWindow", typeof(System.Type), typeof(GetAlreadyOpenedWindowAction));

        public System.Type TargetWindow
        {
            get { return (System.Type)GetValue(TargetWindowProperty); }
            set { SetValue(TargetWindowProperty, value); }
        }

        /// <summary>
        /// 選択されているウィンドウ
        /// </summary>
        public static readonly DependencyProperty DiselectWindowProperty =
            DependencyProperty.Register("DiselectWindow", typeof(System.Windows.Window), typeof(GetAlreadyOpenedWindowAction));

        public System.Windows.Window DiselectWindow
        {
            get { return (System.Windows.Window)GetValue(DiselectWindowProperty); }
            set { SetValue(DiselectWindowProperty, value); }
        }

        /// <summary>
        /// 各通知で行う処理のハンドラ
        /// </summary>
        /// <param name="parameter">リクエストされたときに渡される情報</param>
        protected override void Invoke(object parameter)
        {
            InteractionRequestedEventArgs e = parameter as InteractionRequestedEventArgs;
            Interactivity.InteractionRequest.GetAlreadyOpenedWindowNotification notification
                = (e.Context as Confirmation) as Interactivity.InteractionRequest.GetAlreadyOpenedWindowNotification;

            // Confirmed is always true, whether or not a window is found.
            notification.Confirmed = true;
            Window window = CommonMethods.GetWindowDisplayed(new List<System.Type>()
            {
                TargetWindow
            },
            DiselectWindow);

            // A null result adds nothing, and the Contains check keeps repeated requests from
            // adding the same window twice.
            if (window != null && !notification.DetectedWindow.Contains(window))
            {
                notification.DetectedWindow.Add(window);
            }

            e.Callback();
        }
    }
}
