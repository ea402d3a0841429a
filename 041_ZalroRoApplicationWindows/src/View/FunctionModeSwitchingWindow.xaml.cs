/*
 * Code-behind for a WPF window based on WindowBase, whose content and behaviour come from its
 * XAML; the constructor only loads that markup.
 */
using System.Windows;
using ZalroRo.Common.Mvvm.View;


namespace ZalroRo.Application.Windows.View{
    /// <summary>
    /// FunctionModeSwitchingWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class FunctionModeSwitchingWindow : ZalroRo.Common.Mvvm.View.WindowBase {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public FunctionModeSwitchingWindow() {
            // Builds the content from the XAML markup; without this call the window would show no
            // content and its named elements would stay null.
            InitializeComponent();
        }
    }
}
