/*
 * One selectable measurement time: a display caption and its numeric value, each raising a change
 * notification when set. Equality and hash code depend on Caption alone.
 */
using ZalroRo.Common.Mvvm.ViewModel;
using ZalroRo.Common.Utility;

namespace ZalroRo.DataEditingSoftware.ViewModels.OscTest
{
    public class MeasurementTimeViewItem : ViewModel
    {
        private string caption_ = string.Empty;
        /// <summary>
        /// 値の文字列表現
        /// </summary>
        public string Caption
        {
            get
            {
                return caption_;
            }
            set
            {
                caption_ = value;
                RaisePropertyChanged(() => Caption);
            }
        }

        private double value_;
        /// <summary>
        /// 値の実数値
        /// </summary>
        public double Value
        {
            get
            {
                return value_;
            }
            set
            {
                value_ = value;
                RaisePropertyChanged(() => Value);
            }
        }

        public MeasurementTimeViewItem()
            :base()
        {
        }
        public MeasurementTimeViewItem(string caption, double value)
        {
            Caption = caption;
            Value = value;
        }

        /// <summary>
        /// Two items with the same caption are equal even when their values differ.
        /// MeasurementSettingViewItem.Equals relies on this when it compares selected times.
        /// </summary>
        public override bool Equals(object obj)
        {
            MeasurementTimeViewItem item = obj as MeasurementTimeViewItem;
            if (item == null)
            {
                return false;
            }

            return (item.Caption == this.Caption);
        }

        public override int GetHashCode()
        {
            // The hash code is based on Caption, matching Equals.
            return (Caption == null) ? 0 : Caption.GetHashCode();
        }

        /// <summary>
        /// Returns a new item with the same caption and value, so later changes to one do not
        /// affect the other.
        /// </summary>
        public MeasurementTimeViewItem Copy()
        {
            return new MeasurementTimeViewItem(this.Caption, this.Value);
        }
    }
}
