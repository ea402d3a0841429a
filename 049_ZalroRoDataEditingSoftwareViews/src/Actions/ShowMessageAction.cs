using ZalroRo.Common.Mvvm.Interactivity.InteractionRequest;
using ZalroRo.Common.Mvvm.View.Actions;
using System.Windows;

namespace ZalroRo.DataEditingSoftware.Views.Actions
{
    /// <summary>
    /// ViewModelのShowMessage/ShowTaskModalMessage（ShowMessageBaseRequest）のメッセージボックスを表示し、
    /// 押されたボタンをResultに返す
    /// </summary>
    public class ShowMessageAction : DispatcherTriggerAction
    {
        public static readonly DependencyProperty OwnerProperty =
            DependencyProperty.Register(nameof(Owner), typeof(Window), typeof(ShowMessageAction),
                new PropertyMetadata(null));

        /// <summary>
        /// メッセージボックスの親ウィンドウ
        /// </summary>
        public Window Owner
        {
            get => (Window)GetValue(OwnerProperty);
            set => SetValue(OwnerProperty, value);
        }

        /// <summary>
        /// The box is modal to Owner and blocks until a button is pressed, so the view model reads
        /// Result right after its Raise. Options the notification leaves null take the
        /// MessageBox defaults.
        /// </summary>
        protected override void OnInvoked(InteractionRequestNotification n)
        {
            var message = n as ShowMessageNotification;
            if (message == null)
            {
                return;
            }
            var button = message.ButtonStyle ?? MessageBoxButton.OK;
            var icon = message.IconStyle ?? MessageBoxImage.None;
            var defaultButton = message.DefaultButton ?? MessageBoxResult.None;
            message.Result = Owner != null
                ? MessageBox.Show(Owner, message.Message, message.Title, button, icon, defaultButton)
                : MessageBox.Show(message.Message, message.Title, button, icon, defaultButton);
        }
    }
}
