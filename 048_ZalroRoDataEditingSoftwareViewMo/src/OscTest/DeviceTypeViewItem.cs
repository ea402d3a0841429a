/*
 * Builds a view item for one device address from a settings DeviceAddress: a translated caption, a
 * device type and minimum and maximum data bounds. Two items are equal when caption and type
 * match; Copy creates a new item and CopyFrom overwrites an existing one in place, both moving all
 * four values.
 */
using System;
using ZalroRo.Common.Mvvm.ViewModel;
using ZalroRo.DataEditingSoftware.WindowSettings.OscTest;
using ZalroRo.DeviceValue;
using DeviceAddress = ZalroRo.DataEditingSoftware.WindowSettings.OscTest.DeviceAddress;

namespace ZalroRo.DataEditingSoftware.ViewModels.OscTest
{
    /// <summary>
    /// デバイスアドレスに関するViewModel
    /// </summary>
    public class DeviceTypeViewItem : ViewModel
    {
        #region メンバー変数

        string caption_ = string.Empty;

        #endregion

        #region プロパティ

        /// <summary>
        /// デバイスアドレスの名称
        /// </summary>
        public string Caption
        {
            get { return caption_; }
            set
            {
                caption_ = value;
                RaisePropertyChanged(() => Caption);
            }
        }

        /// <summary>
        /// デバイスアドレスのタイプ
        /// </summary>
        public DeviceTypes Type { get; set; }

        /// <summary>
        /// データの最大値を取得する
        /// </summary>
        public int MaxValue { get; set; }

        /// <summary>
        /// データの最小値を取得する
        /// </summary>
        public int MinValue { get; set; }

        #endregion

        #region メソッド

        protected override void OnInitialize(object parameter)
        {
            // The parameter must be a DeviceAddress; its caption is looked up through the language
            // settings and its numeric Type is cast to DeviceTypes.
            var obj = (DeviceAddress)parameter;
            Caption = Application.Xml.LanguageXmlSettings.getTranslatedValue(obj.Caption);
            Type = (DeviceTypes)obj.Type;
            MinValue = obj.MinValue;
            MaxValue = obj.MaxValue;
        }

        public override bool Equals(object obj)
        {
            var data = obj as DeviceTypeViewItem;
            if (data == null)
            {
                return false;
            }

            // MinValue and MaxValue take no part in equality, so items with different bounds can
            // still be equal.
            return data.Caption == Caption && data.Type == Type;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        /// <summary>
        /// デバイスアドレスのモデルのコピーを作成する
        /// </summary>
        public DeviceTypeViewItem Copy()
        {
            // The initializer sets Caption through its setter, so the new item raises
            // PropertyChanged for Caption.
            var copyObj = new DeviceTypeViewItem()
            {
                Caption = this.Caption,
                Type = this.Type,
                MaxValue = this.MaxValue,
                MinValue = this.MinValue,
            };

            return copyObj;
        }

        /// <summary>
        /// 指定した項目の内容をコピーする
        /// </summary>
        public void CopyFrom(DeviceTypeViewItem src)
        {
            // Only Caption raises a change notification; Type, MaxValue and MinValue are
            // auto-properties, so bound views are not told when those change.
            this.Caption = src.Caption;
            this.Type = src.Type;
            this.MaxValue = src.MaxValue;
            this.MinValue = src.MinValue;
        }

        #endregion
    }
}
