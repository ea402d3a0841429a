/*
 * Closes a window when the trigger fires. The window is supplied through the TargetWindow
 * dependency property, which XAML can bind or set, and the notification argument is not used.
 */
using System.Windows;
using ZalroRo.Common.Mvvm.Interactivity.InteractionRequest;

namespace ZalroRo.Common.Mvvm.View.Actions
{
    /// <summary>
    /// 指定したWindowを閉じる
    /// </summary>
    public class CloseWindowAction : DispatcherTriggerAction
    {
        /// <summary>
        /// TargetWindow
        /// </summary>
        public static readonly DependencyProperty TargetWindowProperty =
            DependencyProperty.Register(nameof(TargetWindow), typeof(Window), typeof(CloseWindowAction),
                new PropertyMetadata(null));

        /// <summary>
        /// 閉じる対象ウィンドウ
        /// </summary>
        public WindowBase TargetWindow
        {
            // The stored value is cast to WindowBase on every read. The value placed in the
            // property must therefore be of that type.
            get => (WindowBase)GetValue(TargetWindowProperty);
            set => SetValue(TargetWindowProperty, value);
        }

        protected override void OnInvoked(InteractionRequestNotification n)
        {
            // The target must be assigned before invocation. With its null default, this call
            // fails.
            TargetWindow.Close();
        }
    }
}
