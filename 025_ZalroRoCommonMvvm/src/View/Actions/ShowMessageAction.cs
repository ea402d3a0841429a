using System.Windows;
using ZalroRo.Common.Mvvm.Interactivity.InteractionRequest;

namespace ZalroRo.Common.Mvvm.View.Actions
{
    /// <summary>
    /// メッセージボックスを表示する
    /// </summary>
    public class ShowMessageAction : DispatcherTriggerAction
    {
        /// <summary>
        /// Shows the notification's message, title, buttons, icon and default button and hands the
        /// pressed button back in Result. A task-modal request gets no owner window; any other is
        /// owned by the window the trigger sits in.
        /// </summary>
        protected override void OnInvoked(InteractionRequestNotification n)
        {
            var notification = n as ShowMessageNotification;
            if (notification == null) return;

            var button = notification.ButtonStyle ?? MessageBoxButton.OK;
            var icon = notification.IconStyle ?? MessageBoxImage.None;
            var defaultButton = notification.DefaultButton ?? MessageBoxResult.None;
            var custom = notification as ShowMessageCustumNotification;
            var owner = custom != null && custom.ModalType == ShowMessageCustumNotification.MessageBoxModalType.TASKMODAL
                ? null
                : Window.GetWindow(this.AssociatedObject);

            notification.Result = owner != null
                ? MessageBox.Show(owner, notification.Message, notification.Title, button, icon, defaultButton)
                : MessageBox.Show(notification.Message, notification.Title, button, icon, defaultButton);
            notification.Confirmed = true;
        }
    }
}
