/*
 * Hosts the auto adjustment view and corrects its window state each time it is activated, hiding
 * it when ObdeLorData.Instance.HideAndClose exceeds 3.
 */
using System;
using System.Windows;
using ZalroRo.Application.Data;
using ZalroRo.Common.Mvvm.View;

namespace ZalroRo.Application.Windows.View
{
    /// <summary>
    /// AutoAdjustmentWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class AutoAdjustmentWindow : ZalroRo.Common.Mvvm.View.WindowBase
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public AutoAdjustmentWindow()
        {
            InitializeComponent();
            UnQuoteControlHeader(Content as FrameworkElement);
        }

        #region イベントハンドラ

        /// <summary>
        /// オートアジャストメントフォームアクティブ化
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void AutoAdjustment_Activated(object sender, EventArgs e)
        {
            var nied = ObdeLorData.Instance;
            // For example, a HideAndClose value of 4 minimizes and hides the window on activation;
            // a null instance or a value of 3 or less leaves it visible.
            if (nied != null && nied.HideAndClose > 3)
            {
                this.WindowState = WindowState.Minimized;
                this.Hide();
            }
            // ウィンドウが最小化のままだとよくわからなかったので修正
            if (this.WindowState == WindowState.Minimized)
            {
                // This also runs right after the hide above, so a hidden window is set to Normal
                // and reappears unminimized when it is next shown.
                this.WindowState = WindowState.Normal;
            }
        }
        #endregion
    }
}
