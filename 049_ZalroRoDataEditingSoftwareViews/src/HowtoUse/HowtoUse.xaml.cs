/*
 * Shows the how-to-use window and binds it to a new HowtoUseViewModel when it is constructed.
 * Whenever the window is activated while minimized, it is restored to its normal state.
 */
#region Using
using System.Windows;
using ZalroRo.DataEditingSoftware.ViewModels.HowtoUse;
#endregion
namespace ZalroRo.DataEditingSoftware.Views.HowtoUse
{
    public partial class HowtoUse : WindowBase
    {
        #region Filed
        #endregion
        #region Constant
        #endregion
        #region Property
        #endregion
        #region Method
        /// <summary>
        /// Constructor
        /// </summary>
        public HowtoUse()
        {
            InitializeComponent();
            // A separate view model is created for each window instance.
            HowtoUseViewModel viewModel = new HowtoUseViewModel();
            this.DataContext = viewModel;
        }

        private void HowtoUse_Activated(object sender, System.EventArgs e)
        {
            if (this.WindowState == WindowState.Minimized)
            {
                this.WindowState = WindowState.Normal;
            }
        }
        #endregion
    }
}
