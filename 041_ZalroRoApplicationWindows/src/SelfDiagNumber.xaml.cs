/*
 * Code-behind for the numeric self-diagnosis display control; it only loads the XAML layout.
 */
using System.Windows.Controls;

namespace ZalroRo.Application.Windows
{
    /// <summary>
    /// 自己診断(数値表示): 名称、数値、単位
    /// </summary>
    public partial class SelfDiagNumber : UserControl
    {
        public SelfDiagNumber()
        {
            InitializeComponent();
        }
    }
}
