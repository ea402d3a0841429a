/*
 * A bindable per-channel cursor entry with an integer Id and a validity flag whose setter raises a
 * change notification on every assignment.
 */
#region Using

using ZalroRo.Application.Windows.ViewModel;
#endregion

namespace ZalroRo.DataEditingSoftware.ViewModels.Oscilloscope
{
    public class CursorChannelViewItem : ViewModelBase
    {
        public int Id { get; set; }
        
        public bool IsValid
        {
            get
            {
                return this.isValid_;
            }
            set
            {
                this.isValid_ = value;
                RaisePropertyChanged(() => IsValid);
            }
        }

        #region Private

        private bool isValid_;

        #endregion
    }
}
