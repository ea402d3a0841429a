/*
 * Describes one selectable device type: a translated caption, a DeviceTypes value and a minimum
 * and maximum, filled from a device address setting by OnInitialize. Equals compares Caption and
 * Type. Copy duplicates all four properties into a new item, and CopyFrom duplicates them into
 * this one.
 */
using System.Linq.Expressions;
using ZalroRo.Application.Xml;
using ZalroRo.Common.Mvvm.ViewModel;
using DataEditingSoftwareWindowSettingsOscilloscope = ZalroRo.DataEditingSoftware.WindowSettings.Oscilloscope;

namespace ZalroRo.DataEditingSoftware.ViewModels.Oscilloscope
{
    /// <summary>
    /// デバイスタイプの設定とデータを管理するViewModelです。
    /// </summary>
    public class DeviceTypeViewItem : ViewModel
    {
        #region プロパティ
        private string caption_ = string.Empty;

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
        public ZalroRo.DeviceValue.DeviceTypes Type {
            get;
            set;
        }
        public int MaxValue{
            get;
            set;
        }
        public int MinValue {
            get;
            set;
        }
        #endregion

        protected override void OnInitialize(object parameter) {
            // parameter must be a DeviceAddress setting. The caption is translated once here, and
            // the Type integer is cast directly to DeviceTypes.
            DataEditingSoftwareWindowSettingsOscilloscope.DeviceAddress deviceAddress = (DataEditingSoftwareWindowSettingsOscilloscope.DeviceAddress)parameter;
            Caption = LanguageXmlSettings.getTranslatedValue(deviceAddress.Caption);
            Type = (ZalroRo.DeviceValue.DeviceTypes)deviceAddress.Type;
            MinValue = deviceAddress.MinValue;
            MaxValue = deviceAddress.MaxValue;
        }

        public override bool Equals(object obj)
        {
            DeviceTypeViewItem objTmp = obj as DeviceTypeViewItem;
            if (objTmp == null) {
                return false;
            }
            // MinValue and MaxValue take no part, so items that differ only in their limits
            // compare equal.
            return (objTmp.Caption == Caption) && (objTmp.Type == Type);
        }
        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public DeviceTypeViewItem Copy() {
            // Uses an object initializer, so OnInitialize does not run; the caption is copied as
            // already translated.
            return new DeviceTypeViewItem { Caption = this.Caption, Type = this.Type, MaxValue = this.MaxValue, MinValue = this.MinValue };
        }

        public void CopyFrom(DeviceTypeViewItem src) {
            // Only Caption raises a change notification, since Type, MaxValue and MinValue are
            // auto-properties that update silently.
            this.Caption = src.Caption;
            this.Type = src.Type;
            this.MaxValue = src.MaxValue;
            this.MinValue = src.MinValue;
        }
    }
}
