/*
 * Shows the cloud connection window modally from one static instance, with a static view model
 * shared by every instance. The constructor binds the view model, registers the window's Close
 * with it when none is set, and checks whether the mail or code entry window is open. After
 * rendering, the position goes to the view model, and the connection process starts only if
 * neither of those windows was open.
 */
using ZalroRo.Application.Windows.ViewModel.Cloud;
using System;
using System.Windows;
using System.Windows.Interop;
using static ZalroRo.Application.Windows.ViewModel.Cloud.InitialCloudConnectViewModel;

namespace ZalroRo.Application.Windows.View.Cloud
{
    /// <summary>
    /// InitialCloudConnectWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class InitialCloudConnectWindow : Window
    {
        private static InitialCloudConnectWindow f_InitialCloud= null;
        private static InitialCloudConnectViewModel initConnectVm = new InitialCloudConnectViewModel();
        /// <summary>
        /// True when another certification window was found open at construction; it stops
        /// Window_ContentRendered from starting the connection process.
        /// </summary>
        private bool shownForm = false;
        public InitialCloudConnectWindow()
        {
            InitializeComponent();
            DataContext = initConnectVm;

            if(InitialCloudConnectViewModel.CloseWindowAction == null)
            {
                InitialCloudConnectViewModel.CloseWindowAction = this.Close;
            }
            CheckFormShown();
        }
        /// <summary>
        /// クローズ
        /// </summary>
        /// <param name="sender">イベント呼び出し元のデータ</param>
        /// <param name="e">イベントデータ</param>
        private void Window_Closed(object sender, EventArgs e)
        {
            f_InitialCloud = null;
            // Clearing the action lets the next window that is created register its own Close,
            // since the constructor only sets it when it is null.
            InitialCloudConnectViewModel.CloseWindowAction = null;
        }
        /// <summary>
        /// ウィンドウコンテンツのレンダリングの後に発生します
        /// </summary>
        /// <param name="sender">イベント呼び出し元のデータ</param>
        /// <param name="e">イベントデータ</param>
        private void Window_ContentRendered(object sender, EventArgs e)
        {
            // ウィンドウ表示位置の記憶領域に表示座標を取得しViewModelに格納する
            initConnectVm.WindowTop = this.Top;
            initConnectVm.WindowLeft = this.Left;

            if(!shownForm)
            {
                initConnectVm.InitialCloudConnectProc();
            }
        }
        /// <summary>
        /// クラウド接続先選択を表示
        /// </summary>
        public static void ShowForm()
        {
            if(f_InitialCloud == null)
            {
                f_InitialCloud = new InitialCloudConnectWindow();
            }
            // ShowDialog blocks the caller until the window closes, and Window_Closed has then
            // cleared f_InitialCloud for the next call.
            f_InitialCloud.ShowDialog();
        }
        /// <summary>
        /// すでに表示されているウィンドウがないかチェックする
        /// </summary>
        private void CheckFormShown()
        {
            shownForm = MailCertificationWindow.IsFormShown() || InputCertificationCodeWindow.IsFormShown();
            if(shownForm)
            {
                initConnectVm.CloseForm();
            }
        }

    }
}
