using System.Windows;
using ZalroRo.Common.Mvvm.Interactivity.InteractionRequest;

namespace ZalroRo.Common.Mvvm.View.Actions
{
    /// <summary>
    /// メッセージボックスを表示し、押されたボタンを通知に返す
    /// </summary>
    public class ShowMessageAction : DispatcherTriggerAction
    {
        /// <summary>
        /// Shows the notification's message, title, buttons, icon and default button and stores the
        /// button pressed in Result. An application-modal box belongs to the window the trigger is
        /// on; a task-modal one has no owner window.
        /// </summary>
        protected override void OnInvoked(InteractionRequestNotification n)
        {
            var message = n as ShowMessageNotification;
            if (message == null) return;

            var custom = message as ShowMessageCustumNotification;
            Window owner = (custom == null || custom.ModalType == ShowMessageCustumNotification.MessageBoxModalType.APPLMODAL)
                ? Window.GetWindow(AssociatedObject) : null;
            MessageBoxButton button = message.ButtonStyle ?? MessageBoxButton.OK;
            MessageBoxImage icon = message.IconStyle ?? MessageBoxImage.None;
            MessageBoxResult defaultButton = message.DefaultButton ?? MessageBoxResult.None;

            message.Result = (owner != null)
                ? MessageBox.Show(owner, message.Message, message.Title, button, icon, defaultButton)
                : MessageBox.Show(message.Message, message.Title, button, icon, defaultButton);
        }
    }
}
