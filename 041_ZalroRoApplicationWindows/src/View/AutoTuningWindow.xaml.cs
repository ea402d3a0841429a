/*
 * Hosts the auto tuning view and restores it from minimized each time it is activated.
 */
using System;
using System.Windows;
using ZalroRo.Common.Mvvm.View;

namespace ZalroRo.Application.Windows.View
{
    /// <summary>
    /// AutoTuningWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class AutoTuningWindow : ZalroRo.Common.Mvvm.View.WindowBase
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public AutoTuningWindow()
        {
            InitializeComponent();
            UnQuoteControlHeader(Content as FrameworkElement);
        }

        #region イベントハンドラ

        private void AutoTuning_Activated(object sender, EventArgs e)
        {
            // ウィンドウが最小化のままだとよくわからなかったので修正
            if (this.WindowState == WindowState.Minimized)
            {
                // Activating a minimized window, for example from the taskbar, brings it back to
                // Normal size.
                this.WindowState = WindowState.Normal;
            }
        }
        #endregion
    }
}
