/*
 * Print page for notch filter settings; it has no code beyond loading its XAML, so everything it
 * shows comes from the markup and its DataContext.
 */
using System.Windows.Controls;

namespace ZalroRo.Application.Controls
{
    /// <summary>
    /// ノッチフィルタ設定の印刷ページ(DataContext の PrintNotchItems を表示)
    /// </summary>
    public partial class PrintNotchFilterUserControl : UserControl
    {
        public PrintNotchFilterUserControl()
        {
            InitializeComponent();
        }
    }
}
