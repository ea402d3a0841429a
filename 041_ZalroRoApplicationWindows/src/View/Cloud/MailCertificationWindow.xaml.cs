/*
 * Shows the mail certification window as a single modeless instance held in a static field, with a
 * static view model shared across instances. The constructor resets the title, mail address and
 * agreement check, binds the view model, stores the given position in it and registers the
 * window's Close when no close action is set. ShowForm creates the window only when none exists,
 * then shows and activates it; IsFormShown reports whether it exists and brings it forward.
 * ShowProgress and CloseProgress manage a progress dialog owned by this window.
 */
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;
using ZalroRo.Application.Windows.ViewModel.Cloud;
using ZalroRo.Application.Xml;
using ZalroRo.Common.Windows;
using System;
using System.Threading.Tasks;
using System.Windows;
using static ZalroRo.Application.Windows.ViewModel.Cloud.MailCertificationViewModel;

namespace ZalroRo.Application.Windows.View.Cloud
{
    /// <summary>
    /// MailCertificationWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class MailCertificationWindow : Window
    {
        private static readonly string WinTitle = ZalroRo.Application.Xml.LanguageXmlSettings.getTranslatedValue("_@_Cloud_Common_MailCert");
        private static MailCertificationWindow f_MailCert = null;
        private static MailCertificationViewModel mailCertVm = new MailCertificationViewModel();
        private static ProgressReportWindow progress = null;

        public MailCertificationWindow(double top, double left)
        {
            InitializeComponent();
            // ウィンドウ表示位置の記憶領域に表示座標を取得しViewModelに格納する
            InitViewSetting();
            DataContext = mailCertVm;
            // The position reaches the view model only when a window is built, so calling ShowForm
            // on an open window leaves it where it is.
            mailCertVm.WindowTop = top;
            mailCertVm.WindowLeft = left;

            if(MailCertificationViewModel.CloseWindowAction == null)
            {
                MailCertificationViewModel.CloseWindowAction = this.Close;
            }
        }

        /// <summary>
        /// クローズ
        /// </summary>
        /// <param name="sender">イベント呼び出し元のデータ</param>
        /// <param name="e">イベントデータ</param>
        private void Window_Closed(object sender, EventArgs e)
        {
            // Clearing f_MailCert makes IsFormShown return false afterwards, which the cloud
            // connection window reads before starting its process.
            f_MailCert = null;
            progress = null;
            MailCertificationViewModel.CloseWindowAction = null;
        }

        /// <summary>
        /// メール認証画面を表示する
        /// </summary>
        public static void ShowForm(double top, double left)
        {
            if (f_MailCert == null)
            {
                f_MailCert = new MailCertificationWindow(top, left);
            }
            f_MailCert.Show();
            f_MailCert.Activate();
        }
        public static bool IsFormShown()
        {
            if(f_MailCert == null)
            {
                return false;
            }
            f_MailCert.Activate();
            return true;
        }
        /// <summary>
        /// 表示初期設定を行う
        /// </summary>
        private void InitViewSetting()
        {
            mailCertVm.WindowTitle = ZalroRo.Application.Xml.LanguageXmlSettings.SOFTWARE_NAME + " " + WinTitle;
            mailCertVm.MailAddressValue = "";
            mailCertVm.IsCheckedAgree = false;
        }

        /// <summary>
        /// 処理中ダイアログの表示
        /// </summary>
        /// <returns></returns>
        public static async Task ShowProgress()
        {
            // The dialog is shown on the UI thread through Dispatcher.Invoke from a pool thread,
            // which stays blocked until ShowDialog returns; the returned task completes only after
            // the dialog closes.
            await Task.Run(() =>
            {
                // メインスレッドにディスパッチ
                System.Windows.Application.Current.Dispatcher.Invoke(() =>
                {
                    if (progress == null)
                    {
                        progress = new ProgressReportWindow(f_MailCert, Visibility.Visible, true);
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
                    progress.Owner.IsEnabled = true;
                    progress.Close();
                    progress = null;
                }
            });
        }

    }
}
