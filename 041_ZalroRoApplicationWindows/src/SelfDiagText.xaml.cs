/*
 * Code-behind for the text self-diagnosis display control; it only loads the XAML layout.
 */
using System.Windows.Controls;

namespace ZalroRo.Application.Windows
{
    /// <summary>
    /// 自己診断(文言表示)
    /// </summary>
    public partial class SelfDiagText : UserControl
    {
        public SelfDiagText()
        {
            InitializeComponent();
        }
    }
}
