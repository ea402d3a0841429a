/*
 * Code-behind for a WPF window based on WindowBase; its only logic is a constructor that builds
 * the layout declared in the matching XAML.
 */
using System.Windows;
using ZalroRo.Common.Mvvm.View;


namespace ZalroRo.Application.Windows.View{
    /// <summary>
    /// FileOpenWizardWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class FileOpenWizardWindow : ZalroRo.Common.Mvvm.View.WindowBase {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public FileOpenWizardWindow() {
            // Builds the content from the XAML markup; without this call the window would show no
            // content and its named elements would stay null.
            InitializeComponent();
        }
    }
}
