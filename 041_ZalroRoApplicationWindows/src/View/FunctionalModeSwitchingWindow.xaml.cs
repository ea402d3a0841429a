/*
 * Code-behind for a window derived from WindowBase, whose constructor does nothing but load its
 * XAML-defined content.
 */
using ZalroRo.Common.Mvvm.View;

namespace ZalroRo.Application.Windows.View
{
    /// <summary>
    /// モード切替ウィンドウ
    /// デバッグモードへ切り替えるコードを入力するウィンドウ
    /// </summary>
    public partial class FunctionalModeSwitchingWindow : ZalroRo.Common.Mvvm.View.WindowBase
    {
        #region コンストラクタ
        /// <summary>
        /// ウィンドウのインスタンスを初期化します。
        /// </summary>
        public FunctionalModeSwitchingWindow()
        {
            // Builds the controls declared in the paired XAML; without this call the window shows
            // no content.
            InitializeComponent();
        }

        #endregion
    }
}
