using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Runtime.InteropServices;
using Microsoft.Practices.Prism.Commands;
using ZalroRo.Application.Usb;

using System.Windows.Threading;
using ZalroRo.Application.Windows.View;
using ZalroRo.Application.Windows;

namespace ZalroRo.DataEditingSoftware.Views
{
    /// <summary>
    /// ObdeLorDeadMans.xaml の相互作用ロジック
    /// </summary>
    public partial class ObdeLorDeadMans : WindowBase, IObdeLorDeadMans, IDisposable
    {
        /// <summary>
        /// Taken from Usb.GetUsbObjet, the same object the view model uses, so IsOpen here reflects
        /// the connection the view model reads from.
        /// </summary>
        Usb usb;

        /// <summary>
        /// デバイス状態監視用タイマー
        /// </summary>
        private DispatcherTimer deviceStatusTimer_;

        #region Flag

        /// <summary>×ボタンを消す為のコードｺｺから｡</summary>
        // Define the Win32 API methods we are going to use.
        const int GWL_STYLE = -16;  //Hex value for style changing.
        /// <summary>
        /// Clearing the WS_SYSMENU bit removes the caption's system menu and with it the close
        /// button, so the window can only be left through the Start, Current or Stop buttons or the
        /// timer's own close path.
        /// </summary>
        const int WS_SYSMENU = 0x80000;  //The window caption system menu.

        /// <summary>×ボタンを消す為のコードここまで｡</summary>
        [DllImport("user32.dll")]
        static extern int GetWindowLong(IntPtr hWnd, int nIndex);

        [DllImport("user32.dll")]
        static extern int SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong);

        /// <summary>
        /// The HWND only exists once the source is initialized, so the style change cannot be made
        /// in the constructor; base is called first so that normal source setup runs before the
        /// style is rewritten.
        /// </summary>
        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);

            // Get this window's handle.
            IntPtr hwnd = new WindowInteropHelper(this).Handle;

            // Change the window style to not show a close window button.
            // Get the current window style.
            int CurrentStyle = GetWindowLong(hwnd, GWL_STYLE);

            // Remove the system menu to hide the close button.
            CurrentStyle = (CurrentStyle & ~WS_SYSMENU);
            SetWindowLong(hwnd, GWL_STYLE, CurrentStyle);

        }

        #endregion Flag

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public ObdeLorDeadMans()
        {
            this.InitializeComponent();

            // ViewModelの生成
            ObdeLorDeadMansViewModel viewModel = new ObdeLorDeadMansViewModel();

            // データコンテキストの生成
            this.DataContext = viewModel;

            usb = Usb.GetUsbObjet();

            // The timer is created here but does not run until timerStart is called, so no device
            // reads happen before the caller shows the window.
            InitializeDeviceStatusTimer();
        }


        /// <summary>
        /// Dispatcherオブジェクトの初期化を行います。
        /// </summary>
        private void InitializeDeviceStatusTimer()
        {
            deviceStatusTimer_ = new DispatcherTimer();
            deviceStatusTimer_.Tick += new EventHandler(DeviceStatusTimer_Tick);
            // Polls every 100 ms on the UI thread, so each tick blocks the UI for as long as the
            // device read takes.
            deviceStatusTimer_.Interval = new TimeSpan(0, 0, 0, 0, 100);
        }

        /// <summary>
        /// Dispatcherイベントハンドラ
        /// １００ｍｓ間隔で処理を行ないます。
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DeviceStatusTimer_Tick(object sender, EventArgs e)
        {
            // ビューモデルのオブジェクトを取ります。
            ObdeLorDeadMansViewModel viewModel = this.DataContext as ObdeLorDeadMansViewModel;

            // ＵＳＢデバイスの接続状態を調べます。
            if (usb.IsOpen == true)
            {
                // ステータス及びデータの取得を行います。
                if (viewModel.updateStatus_Datas() == false)
                {
                    // The timer is stopped before closing so that no further tick runs against a
                    // closed window; viewModel.no() is called before Close so the view model's
                    // close path runs as it would for the Stop button.
                    Dispose();
                    viewModel.no();
                    this.Close();
                }
            }
            else
            {
                // タイマーを止め、画面を閉じます。
                Dispose();
                viewModel.no();
                this.Close();
            }
        }

        /// <summary>
        /// タイマーをスタートさせます。
        /// </summary>
        public void timerStart()
        {
            // タイマーのスタート
            deviceStatusTimer_.Start();
        }

        /// <summary>
        /// タイマーを破棄します。
        /// </summary>
        public void Dispose()
        {
            // タイマーを止めます。
            deviceStatusTimer_.Stop();
        }
    }
}
