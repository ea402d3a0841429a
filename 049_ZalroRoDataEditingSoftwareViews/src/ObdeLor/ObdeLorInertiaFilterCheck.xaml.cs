/*
 * Code-behind for a dialog window. After the native window exists, it removes the system-menu
 * style bit, so no minimize, maximize or close buttons appear in the title bar. Closing the window
 * runs Dispose, which releases the DataContext reference so the view stops holding its data.
 */
using ZalroRo.Application.Controls;
using System.Runtime.InteropServices;
using System.Windows.Interop;

namespace ZalroRo.DataEditingSoftware.Views.ObdeLor
{
    /// <summary>
    /// ObdeLorInertiaFilterCheck.xaml の相互作用ロジック
    /// </summary>
    public partial class ObdeLorInertiaFilterCheck : WindowBase
    {
        /// <summary>
        /// Reads the style word from the handle so it can be edited and written back, not replaced
        /// wholesale.
        /// </summary>
        [DllImport("user32.dll")]
        private static extern int GetWindowLong(System.IntPtr hWnd, int nIndex);

        [DllImport("user32.dll")]
        private static extern int SetWindowLong(System.IntPtr hWnd, int nIndex, int dwNewLong);

        const int GWL_STYLE = -16;
        const int WS_SYSMENU = 0x80000;
        protected override void OnSourceInitialized(System.EventArgs e)
        {
            base.OnSourceInitialized(e);

            //最小化ボタン、最大化ボタン、クローズボタンの削除
            var hWnd = new WindowInteropHelper(this).Handle;

            // This is done here and not in the constructor because the handle exists only once the
            // source is initialized.
            int windowStyle = GetWindowLong(hWnd, GWL_STYLE);
            // Each bit except 0x80000 survives: for example 0x16CF0000 turns into 0x16C70000.
            windowStyle &= (~WS_SYSMENU);
            SetWindowLong(hWnd, GWL_STYLE, windowStyle);
        }

        public ObdeLorInertiaFilterCheck()
        {
            InitializeComponent();
        }

        /// <summary>
        /// リソースを解放する
        /// </summary>
        public void Dispose()
        {
            //---DataContextへの参照削除
            DataContext = null;
        }

        /// <summary>
        /// ウィンドウが初期化された時に呼び出されます。
        /// </summary>
        /// <param name="e">イベントデータ。</param>
        protected override void OnInitialized(System.EventArgs e)
        {
            base.OnInitialized(e);
        }

        /// <summary>
        /// ウィンドウが閉じられて、破棄された時に呼ばれます。
        /// </summary>
        /// <param name="e">イベントデータ。</param>
        protected override void OnClosed(System.EventArgs e)
        {
            // Base close handling runs first, and then the DataContext reference is dropped.
            base.OnClosed(e);

            //---リソース解放
            Dispose();
        }
    }
}
