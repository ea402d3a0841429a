/*
 * Pairs a display caption with a resolution value and an integer device value, raising change
 * notifications when the caption or the value changes. Equality compares caption and device value
 * only, so items with different resolutions can still be equal; Copy makes an independent item,
 * and ConvertToCaption turns a resolution into caption text.
 */
using System;
using System.Linq;
using ZalroRo.Common.Mvvm.ViewModel;
using ZalroRo.DataEditingSoftware.WindowSettings.OscTest;

namespace ZalroRo.DataEditingSoftware.ViewModels.OscTest
{
    public class DataResolutionViewItem : ViewModel
    {
        #region メンバー変数

        string caption_ = string.Empty;
        double value_;

        #endregion

        #region コンストラクタ

        /// <summary>
        /// Caption and Value are assigned through their setters, so the new item raises
        /// PropertyChanged for both during construction.
        /// </summary>
        public DataResolutionViewItem(string caption, double value, int deviceValue)
        {
            Caption = caption;
            Value = value;
            DeviceValue = deviceValue;
        }

        #endregion

        #region プロパティ

        public string Caption
        {
            get { return caption_; }
            set
            {
                caption_ = value;
                RaisePropertyChanged(() => Caption);
            }
        }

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

        public int DeviceValue { get; set; }

        #endregion

        #region メソッド

        public override bool Equals(object obj)
        {
            var data = obj as DataResolutionViewItem;
            if (data == null)
            {
                return false;
            }

            return data.Caption == Caption && data.DeviceValue == DeviceValue;
        }

        /// <summary>
        /// The hash is based on Caption and DeviceValue, so it agrees with Equals.
        /// </summary>
        public override int GetHashCode()
        {
            return ((Caption ?? string.Empty).GetHashCode() * 397) ^ DeviceValue.GetHashCode();
        }

        public DataResolutionViewItem Copy()
        {
            return new DataResolutionViewItem(Caption, Value, DeviceValue);
        }

        public static string ConvertToCaption(double dataResolution)
        {
            // With a culture that uses "." as the decimal separator, 0.25 gives "0.25" and is
            // kept, while 2 gives "2" and is reformatted with one decimal place as "2.0".
            string caption = dataResolution.ToString();
            if (!caption.Contains("."))
            {
                caption = dataResolution.ToString("F1");
            }

            return caption;
        }


        #endregion
    }
}
