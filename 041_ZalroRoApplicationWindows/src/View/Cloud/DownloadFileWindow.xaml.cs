/*
 * Keeps at most one cloud download window open by holding it in static fields. ShowForm creates
 * the window on demand, and Window_Closed clears the references so the next call builds a fresh
 * one. Every window instance binds to the same static view model, which holds the title and a
 * reference back to the window and closes it through a static close action. ShowProgress and
 * CloseProgress open and dismiss a modal progress dialog on the UI thread, and CloseProgress does
 * nothing unless ShowProgress has created that dialog first.
 */
namespace ZalroRo.Application.Windows.View.Cloud
{
    using System;
    using System.Windows;
    using ZalroRo.Application.Windows.ViewModel.Cloud;
    using ZalroRo.Common.Windows;
    using ZalroRo.Application.Xml;
    using System.Threading.Tasks;

    /// <summary>
    /// DownloadFileWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class DownloadFileWindow : Window
    {
        private static readonly string SoftwareName = LanguageXmlSettings.getTranslatedValue("_@_softwareName");
        private static readonly string WinTitle = LanguageXmlSettings.getTranslatedValue("_@_cloudDownload");

        private static DownloadFileWindow f_Download = null;
        /// <summary>
        /// Created once for the type, so a reopened window gets the view model's earlier state
        /// instead of a new one.
        /// </summary>
        private static DownloadFileViewModel downloadVm = new DownloadFileViewModel();
        private static ProgressReportWindow progress = null;

        public DownloadFileWindow()
        {
            this.InitializeComponent();
            InitViewSetting();
            this.DataContext = downloadVm;
            downloadVm.WindowInstance = this;
            // The close action is set only when empty and is cleared in Window_Closed, so it
            // targets the window that is currently open.
            if (DownloadFileViewModel.CloseWindowAction == null)
            {
                DownloadFileViewModel.CloseWindowAction = new Action(this.Close);
            }
        }

        /// <summary>
        /// ウィンドウクローズ後の処理を行います。
        /// </summary>
        /// <param name="sender">指定しない</param>
        /// <param name="e">指定しない</param>
        private void Window_Closed(object sender, EventArgs e)
        {
            // Clearing the statics lets ShowForm and IsFormShown treat the closed window as gone.
            f_Download = null;
            progress = null;
            DownloadFileViewModel.CloseWindowAction = null;
        }

        /// <summary>
        /// ウィンドウを表示します。
        /// </summary>
        public static void ShowForm()
        {
            if (f_Download == null)
            {
                f_Download = new DownloadFileWindow();
            }
            f_Download.Show();
            f_Download.Activate();
        }

        /// <summary>
        /// ウィンドウが表示されているか調べます。
        /// </summary>
        /// <returns>true：表示， false：非表示</returns>
        public static bool IsFormShown()
        {
            if (f_Download == null)
            {
                return false;
            }
            // Besides reporting that the window exists, this call brings it to the front.
            f_Download.Activate();
            return true;
        }

        /// <summary>
        /// ウィンドウをアクティブにします。
        /// </summary>
        public static void ActivateForm()
        {
            if (f_Download != null)
            {
                f_Download.Activate();
            }
        }

        /// <summary>
        /// 画面初期表示値を設定します。
        /// </summary>
        private void InitViewSetting()
        {
            downloadVm.WindowTitle = SoftwareName + " " + WinTitle;
        }

        public static async Task ShowProgress()
        {
            // The dialog runs on the UI thread through the dispatcher, and ShowDialog blocks until
            // the dialog closes, so the returned task completes only after CloseProgress or the
            // user closes it.
            await Task.Run(() =>
            {
                System.Windows.Application.Current.Dispatcher.Invoke(() =>
                {
                    if (progress == null)
                    {
                        progress = new ProgressReportWindow(f_Download, Visibility.Visible, true);
                    }
                    progress.ProgressMessagge = ""; // Clear progress message
                    progress.Activate();
                    progress.ShowDialog();
                });
            });
        }

        public static void CloseProgress()
        {
            System.Windows.Application.Current.Dispatcher.Invoke(() =>
            {
                if (progress != null)
                {
                    // The owner is re-enabled before closing so the download window accepts input
                    // again.
                    progress.Owner.IsEnabled = true;
                    progress.Close();
                    progress = null;
                }
            });
        }
    }
}
