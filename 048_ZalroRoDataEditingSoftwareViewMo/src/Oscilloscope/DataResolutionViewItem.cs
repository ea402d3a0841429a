/*
 * Holds one data-resolution choice: a display caption, a numeric value and a DeviceValue integer,
 * with change notifications for Caption and Value. Equality and hashing use Caption and
 * DeviceValue only, and ConvertToCaption turns a number into a caption text.
 */
using System.Linq.Expressions;
using ZalroRo.Common.Mvvm.ViewModel;

namespace ZalroRo.DataEditingSoftware.ViewModels.Oscilloscope
{
    /// <summary>
    /// データ分解能の設定とデータを管理するViewModelです。
    /// </summary>
    public class DataResolutionViewItem : ViewModel
    {
        private string caption_ = string.Empty;
        private double value_;

        /// <summary>
        /// 項目の表示名を取得または設定する。
        /// </summary>
        public string Caption {
            get { return caption_; }
            set {
                caption_ = value;
                RaisePropertyChanged(() => Caption);
            }
        }

        /// <summary>
        /// 項目の値を取得または設定する。
        /// </summary>
        public double Value {
            get { return value_; }
            set {
                value_ = value;
                RaisePropertyChanged(() => Value);
            }
        }

        /// <summary>
        /// 項目値
        /// </summary>
        public int DeviceValue { get; set; }

        /// <summary>
        /// Assigning through the properties raises change notifications during construction.
        /// </summary>
        public DataResolutionViewItem(string caption, double value, int deviceValue)
        {
            Caption = caption;
            Value = value;
            DeviceValue = deviceValue;
        }

        public override bool Equals(object obj)
        {
            DataResolutionViewItem objTmp = obj as DataResolutionViewItem;
            if (objTmp == null) {
                return false;
            }
            // Value is ignored, so items with the same caption and device value but different
            // Value compare equal.
            return (objTmp.Caption == Caption) && (objTmp.DeviceValue == DeviceValue);
        }
        public override int GetHashCode()
        {
            // Hashes the same two fields that Equals compares, keeping equal items in the same
            // hash bucket. A null Caption hashes as an empty string, and its hash is multiplied by
            // 397 before the XOR with DeviceValue.
            return ((Caption ?? string.Empty).GetHashCode() * 397) ^ DeviceValue.GetHashCode();
        }

        /// <summary>
        /// このクラスのコピーを作成する。
        /// </summary>
        /// <remarks>値型メンバは全て値渡し</remarks>
        /// <returns>このクラスの複製</returns>
        public DataResolutionViewItem Copy()
        {
            // Returns a new item that compares equal to this one.
            return new DataResolutionViewItem(Caption,
                Value, DeviceValue);
        }

        /// <summary>
        /// 数値をキャプションに変換します。
        /// </summary>
        /// <param name="dataResolution">数値</param>
        /// <returns></returns>
        public static string ConvertToCaption(double dataResolution)
        {
            // Example: 0.5 stays as 0.5, while 2 has no dot and becomes 2.0 through F1. ToString
            // uses the current culture, so under a comma decimal separator the check fails and F1
            // rounds to one decimal. Likewise 1E-05 has no dot and becomes 0.0.
            string str = dataResolution.ToString();
            if (str.Contains(".") == false) {
                str = dataResolution.ToString("F1");
            }
            return str;
        }
    }
}
