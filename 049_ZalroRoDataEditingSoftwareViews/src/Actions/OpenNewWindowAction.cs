/*
 * Extends the shared window-opening action for this application. After the base class applies the
 * notification to the new window, a notification of this application's own type gets the window's
 * DataContext. When that DataContext is a ViewModelBase, its Connection is set from the
 * notification, so the new window talks to the same device as the window that asked for it.
 */
using ZalroRo.Application.Windows;
using ZalroRo.Application.Windows.ViewModel;
using ZalroRo.Common.Mvvm.Interactivity.InteractionRequest;
using ZalroRo.Common.Mvvm.View;
using ZalroRo.Common.Mvvm.View.Actions;
using ZalroRo.DataEditingSoftware.ViewModels.Interactivity.InteractionRequest;
using System.Windows;


namespace ZalroRo.DataEditingSoftware.Views.Actions
{
    /// <summary>
    /// 新しいウィンドウを開く
    /// </summary>
    public class OpenNewWindowAction : ZalroRo.Common.Mvvm.View.Actions.OpenNewWindowAction
    {
        /// <summary>
        /// 新規ウィンドウの情報を設定する
        /// </summary>
        /// <param name="window">新規ウィンドウ</param>
        protected override void ApplyMessagePropertyeValues(
            ZalroRo.Common.Mvvm.Interactivity.InteractionRequest.OpenNewWindowNotification n, Window window)
        {

            // The base call runs first, so the window and its DataContext are set up before they
            // are read below.
            base.ApplyMessagePropertyeValues(n, window);

            // Notifications of the base type alone get only the base behaviour.
            var p = n as ZalroRo.DataEditingSoftware.ViewModels.Interactivity.InteractionRequest.OpenNewWindowNotification;
            if (p != null)
            {

                p.DataContext = window.DataContext;


                // 接続先を引き継ぐ処理
                ViewModelBase viewModel = window.DataContext as ViewModelBase;
                if (viewModel != null)
                    viewModel.Connection = p.Connection;
            }
        }
    }
}
