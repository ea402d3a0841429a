/*
 * Code-behind for a XAML user control, with no added behavior.
 */
namespace ZalroRo.DataEditingSoftware.Views.ObdeLor
{
    using System.Windows.Controls;

    public partial class ProgressLabel : UserControl
    {
        public ProgressLabel()
        {
            // Loads the control's XAML markup.
            this.InitializeComponent();
        }
    }
}
