/*
 * Adds to the OscTestViewModel partial class a private enum of four window functions.
 */
#region Using

using ZalroRo.Application.Windows.ViewModel;

#endregion //Using

namespace ZalroRo.DataEditingSoftware.ViewModels.OscTest
{
    /// <summary>
    /// OscTestViewModel
    /// </summary>
    public partial class OscTestViewModel : ViewModelBase
    {
        #region column
        
        #region Private
        /// <summary>
        /// 窓関数
        /// </summary>
        private enum WindowFunc
        {
            /// <summary>
            /// The values are implicit, so Hamming is 0 and Rectangular is 3; reordering the
            /// members changes any number cast to or from them.
            /// </summary>
            Hamming,
            Hanning,
            Blackman,
            Rectangular
        }
        #endregion
        #endregion
    }
}
