/*
 * When a Prism interaction request fires, this trigger action marks its SelectMenuConfirmation as
 * confirmed and stores the bound SelectMenuWindow in SelfWindow, so the requesting code gets the
 * window back through the confirmation.
 */
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;
using ZalroRo.Application.Windows.View;
using System.Windows;
using System.Windows.Interactivity;

namespace ZalroRo.Application.Windows.ViewModel
{
    /// <summary>
    /// SelectMenuWindowを取得するアクションクラス
    /// </summary>
    internal class GetSelectMenuWindowAction : TriggerAction<DependencyObject>
    {
        /// <summary>
        /// A dependency property lets XAML bind the window; its default is null.
        /// </summary>
        public static readonly DependencyProperty TargetWindowProperty =
        DependencyProperty.Register("TargetWindow", typeof(SelectMenuWindow), typeof(GetSelectMenuWindowAction), new PropertyMetadata(null));

        /// <summary>子ウインドウ</summary>
        public SelectMenuWindow TargetWindow
        {
            get { return (SelectMenuWindow)this.GetValue(TargetWindowProperty); }
            set { this.SetValue(TargetWindowProperty, value); }
        }

        /// <summary>Interactionの呼び出し</summary>
        /// <param name="parameter">パラメータ</param>
        protected override void Invoke(object parameter)
        {
            // Expects InteractionRequestedEventArgs whose Context is a SelectMenuConfirmation;
            // otherwise both casts give null.
            var args = parameter as InteractionRequestedEventArgs;
            var confirmation = args.Context as SelectMenuConfirmation;
            confirmation.Confirmed = true;
            confirmation.SelfWindow = TargetWindow;
        }
    }
}
