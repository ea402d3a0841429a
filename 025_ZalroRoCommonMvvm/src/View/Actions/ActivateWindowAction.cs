/*
 * Brings a window to the foreground when the trigger fires. The window comes from the TargetWindow
 * dependency property, so XAML can bind or set it, and the incoming notification is ignored.
 */
using System.Windows;
using ZalroRo.Common.Mvvm.Interactivity.InteractionRequest;

namespace ZalroRo.Common.Mvvm.View.Actions
{
    /// <summary>
    /// 指定したWindowをアクティベートする
    /// </summary>
    public class ActivateWindowAction : DispatcherTriggerAction
    {
        /// <summary>
        /// Registered with a null default, so nothing is activated until XAML assigns or binds a
        /// window.
        /// </summary>
        public static readonly DependencyProperty TargetWindowProperty =
            DependencyProperty.Register(nameof(TargetWindow), typeof(Window), typeof(ActivateWindowAction),
                new PropertyMetadata(null));

        /// <summary>
        /// アクティベート対象ウィンドウ
        /// </summary>
        public Window TargetWindow
        {
            get => (Window)GetValue(TargetWindowProperty);
            set => SetValue(TargetWindowProperty, value);
        }

        protected override void OnInvoked(InteractionRequestNotification n)
        {
            // TargetWindow must be set before the trigger fires, because a null value fails here.
            TargetWindow.Activate();
        }
    }
}
