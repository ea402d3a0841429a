/*
 * Holds one cursor reading: a value, its display precision and a validity flag. DisplayValue is
 * computed on each read. When valid it formats the value with DeviceValue.DisplayValueToText;
 * otherwise it shows InvalidDisplayValue.
 */
#region Using

using ZalroRo.Application.Windows.ViewModel;

using ZalroRo.Common.Data;

#endregion

namespace ZalroRo.DataEditingSoftware.ViewModels.Oscilloscope
{
    public class CursorViewItem : ViewModelBase
    {
        public bool IsValid
        {
            get
            {
                return this.isValid_;
            }
            // DisplayValue is re-raised here too, so a binding on it refreshes when validity
            // changes.
            set
            {
                this.isValid_ = value;
                RaisePropertyChanged(() => IsValid);
                RaisePropertyChanged(() => DisplayValue);
            }
        }

        public string DisplayValue
        {
            get
            {
                if (IsValid)
                {
                    return DeviceValue.DisplayValueToText(value_, Precision);
                }
                else
                {
                    return InvalidDisplayValue;
                }
            }
        }

        public double Value
        {
            get
            {
                return this.value_;
            }
            set
            {
                this.value_ = value;
                RaisePropertyChanged(() => Value);
                RaisePropertyChanged(() => DisplayValue);
            }
        }

        /// <summary>
        /// Changing Precision or InvalidDisplayValue raises nothing, so DisplayValue refreshes only
        /// on the next Value or IsValid change.
        /// </summary>
        public double Precision { get; set; }

        public string InvalidDisplayValue { get; set; }

        #region Private

        private bool isValid_;

        private double value_;

        private string displayValue_ = string.Empty;

        #endregion

        public CursorViewItem()
        {
        }

        public double ToDifference(CursorViewItem item)
        {
            // An invalid cursor counts as 0. A valid 5.0 minus an invalid cursor gives 5.0, and an
            // invalid cursor minus a valid 2.0 gives -2.0.
            double val = 0;

            if (IsValid)
            {
                val = this.Value;
            }

            double val2 = 0;

            if (item.IsValid)
            {
                val2 = item.Value;
            }
            return val - val2;
        }
    }      
}
