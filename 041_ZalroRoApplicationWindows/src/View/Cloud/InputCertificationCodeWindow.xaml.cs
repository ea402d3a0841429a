/*
 * Shows the certification code entry window as a single modeless instance kept in a static field,
 * with a static view model shared across instances. ShowForm creates the window when none exists,
 * then positions and activates it; IsFormShown reports whether it exists and brings it forward.
 * The constructor resets the view model's title and code text before binding it, and registers the
 * window's Close when no close action is set. ShowProgress and CloseProgress open and close a
 * progress dialog owned by the window, and Window_Closed clears the window, the progress reference
 * and the close action.
 */
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;
using ZalroRo.Application.Windows.ViewModel.Cloud;
using ZalroRo.Common.Windows;
using System;
using System.Threading.Tasks;
using System.Windows;
using static ZalroRo.Application.Windows.ViewModel.Cloud.InputCertificationCodeViewModel;
using static ZalroRo.Application.Windows.ViewModel.Cloud.MailCertificationViewModel;
using ZalroRo.Application.Xml;

namespace ZalroRo.Application.Windows.View.Cloud
{
    /// <summary>
    /// InputCertificationCodeWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class InputCertificationCodeWindow : Window
    {
        private static readonly string WinTitle = ZalroRo.Application.Xml.LanguageXmlSettings.getTranslatedValue("_@_Cloud_Common_InputCertCode");
        private static InputCertificationCodeWindow f_InputCertCode = null;
        /// <summary>
        /// Static, so it outlives each window; InitViewSetting clears the entered code so a new
        /// window does not show the previous input.
        /// </summary>
        private static InputCertificationCodeViewModel inputCertCodeVm = new InputCertificationCodeViewModel();
        private static ProgressReportWindow progress = null;
        public InputCertificationCodeWindow()
        {
            InitializeComponent();
            InitViewSetting();
            DataContext = inputCertCodeVm;

            if(InputCertificationCodeViewModel.CloseWindowAction == null)
            {
                InputCertificationCodeViewModel.CloseWindowAction = this.Close;
            }
        }

        /// <summary>
        /// クローズ
        /// </summary>
        /// <param name="sender">イベント呼び出し元のデータ</param>
        /// <param name="e">イベントデータ</param>
        private void Window_Closed(object sender, EventArgs e)
        {
            f_InputCertCode = null;
            progress = null;
            InputCertificationCodeViewModel.CloseWindowAction = null;
        }

        /// <summary>
        /// 認証コード入力画面を表示する
        /// </summary>
        /// <param name="top"></param>
        /// <param name="left"></param>
        public static void ShowForm(double top, double left)
        {
            if (f_InputCertCode == null)
            {
                f_InputCertCode = new InputCertificationCodeWindow();
            }
            f_InputCertCode.Show();
            // Position is applied after Show on every call, so an already open window is also
            // moved to the given coordinates.
            f_InputCertCode.Top = top;
            f_InputCertCode.Left = left;
            f_InputCertCode.Activate();
        }
        public static bool IsFormShown()
        {
            if(f_InputCertCode == null)
            {
                return false;
            }
            // Activating here brings the existing window forward, so a caller that only checks,
            // such as the cloud connection window, also raises it.
            f_InputCertCode.Activate();
            return true;
        }
        /// <summary>
        /// 表示初期設定を行う
        /// </summary>
        private void InitViewSetting()
        {
            inputCertCodeVm.WindowTitle = ZalroRo.Application.Xml.LanguageXmlSettings.SOFTWARE_NAME + " " + WinTitle;
            inputCertCodeVm.CertCodeValue = "";
        }

        /// <summary>
        /// 処理中ダイアログの表示
        /// </summary>
        /// <returns></returns>
        public static async Task ShowProgress()
        {
            // The awaited task finishes only when the progress dialog closes, because the
            // dispatched call blocks in ShowDialog until then.
            await Task.Run(() =>
            {
                // メインスレッドにディスパッチ
                System.Windows.Application.Current.Dispatcher.Invoke(() =>
                {
                    if (progress == null)
                    {
                        progress = new ProgressReportWindow(f_InputCertCode, Visibility.Visible, true);
                    }
                    progress.ProgressMessagge = "";
                    progress.Activate();
                    progress.ShowDialog();
                });
            });
        }

        /// <summary>
        /// 処理中ダイアログを閉じる
        /// </summary>
        public static void CloseProgress()
        {
            System.Windows.Application.Current.Dispatcher.Invoke(() =>
            {
                if (progress != null)
                {
                    // The owner is re-enabled before the dialog closes, and progress is set to
                    // null so the next ShowProgress builds a new dialog.
                    progress.Owner.IsEnabled = true;
                    progress.Close();
                    progress = null;
                }
            });
        }
    }
}
