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
    /// ObdeLorDeadMansOne.xaml の相互作用ロジック
    /// </summary>
    public partial class ObdeLorDeadMansOne : WindowBase
    {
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
        /// Clearing WS_SYSMENU hides the close button, so the window can only be closed through its
        /// own buttons or by the timer.
        /// </summary>
        const int WS_SYSMENU = 0x80000;  //The window caption system menu.

        /// <summary>×ボタンを消す為のコードここまで｡</summary>
        [DllImport("user32.dll")]
        static extern int GetWindowLong(IntPtr hWnd, int nIndex);

        [DllImport("user32.dll")]
        static extern int SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong);

        /// <summary>
        /// The window handle is only available once the source is initialized, so the style change
        /// cannot be done in the constructor.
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
        public ObdeLorDeadMansOne()
        {
            this.InitializeComponent();

            // Reuses ObdeLorDeadMansViewModel; this view binds only the current position, the unit
            // and the Current and Stop commands.
            ObdeLorDeadMansViewModel viewModel = new ObdeLorDeadMansViewModel();

            this.DataContext = viewModel;

            usb = Usb.GetUsbObjet();


            // The timer is created but does not run until timerStart is called.
            InitializeDeviceStatusTimer();
        }

        /// <summary>
        /// Dispatcherオブジェクトの初期化を行います。
        /// </summary>
        private void InitializeDeviceStatusTimer()
        {
            deviceStatusTimer_ = new DispatcherTimer();
            deviceStatusTimer_.Tick += new EventHandler(DeviceStatusTimer_Tick);
            // Polls every 100 ms on the dispatcher thread, so each device read runs on the UI
            // thread.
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
            ObdeLorDeadMansViewModel viewModel = this.DataContext as ObdeLorDeadMansViewModel;

            if (usb.IsOpen == true)
            {
                if (viewModel.updateStatus_Datas() == false)
                {
                    // The timer is stopped first so that no tick fires again during or after
                    // closing; no() runs the view model's close path before Close.
                    Dispose();
                    viewModel.no();
                    this.Close();
                }
            }
            else
            {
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
