/*
 * Describes one displayed value: where to read it from the device, its size, caption, format,
 * conversion, unit, precision, caption lookup table, ASCII layout and support flag. Numeric
 * settings are stored as raw bytes or ints with XmlSerializer Specified flags and exposed as enums
 * through casts. CopyTo merges this item into another by filling every field the destination left
 * unspecified and then merging or cloning each nested object, and Copy is CopyTo run on a fresh
 * instance. Group uses these to push a parent's item settings into items with the same label.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using ZalroRo.DeviceValue;

namespace ZalroRo.DataEditingSoftware.WindowSettings.StatusDisplay
{
    /// <summary>
    /// 実データ表示をするのに必要な情報を保持するクラスです。
    /// </summary>
    public class Item
    {
        /// <summary>
        /// 現状「見出し」の文言を取得・設定します。
        /// </summary>
        [XmlAttribute("label")]
        public string Label { get; set; }
        /// <summary>
        /// 現状「見出し」の文言が定義されているかどうかを取得・設定します。
        /// </summary>
        [XmlIgnore]
        public bool LabelSpecified { get; set; }

        /// <summary>
        /// 監視アドレスを文字列の形で取得・設定します。
        /// </summary>
        [XmlAttribute("device_address")]
        public string DeviceAddress { get; set; }
        /// <summary>
        /// 監視アドレスが定義されているかを表す値を取得・設定します。
        /// </summary>
        [XmlIgnore]
        public bool DeviceAddressSpecified { get; set; }

        /// <summary>
        /// 監視サイズを、実際の値の形で保持します。
        /// </summary>
        [XmlIgnore]
        public DeviceValueTypes DeviceDataSize { get { return (DeviceValueTypes)this.DeviceDataSizeValue; } }
        /// <summary>
        /// 取得するデータサイズの設定値を取得・設定します。
        /// </summary>
        [XmlAttribute("device_size")]
        public int DeviceDataSizeValue { get; set; }
        /// <summary>
        /// 取得するデータサイズが定義されているかどうかを取得・設定します。
        /// </summary>
        [XmlIgnore]
        public bool DeviceDataSizeValueSpecified { get; set; }

        /// <summary>
        /// 表示する文言を取得・設定します。
        /// </summary>
        [XmlAttribute("caption")]
        public string Caption { get; set; }
        /// <summary>
        /// 表示する文言が定義されているかどうかを取得・設定します。
        /// </summary>
        [XmlIgnore]
        public bool CaptionSpecified { get; set; }

        /// <summary>
        /// 実データ表示の要素値の表示形式を指定するための値を取得・設定します。
        /// </summary>
        [XmlAttribute("format")]
        public byte FormatValue { get; set; }
        /// <summary>
        /// 実データ表示の要素値の表示形式を指定するための値が定義されているかどうかを表す値を取得・設定します。
        /// </summary>
        [XmlIgnore]
        public bool FormatValueSpecified { get; set; }
        /// <summary>
        /// 実データ表示の要素値の表示形式を、実際の値の形で表す値を取得します。
        /// </summary>
        [XmlIgnore]
        public FormatTypes Format { get { return (FormatTypes)this.FormatValue; } }

        /// <summary>
        /// 素子値の表示方法を指定するための値を取得・設定します。
        /// </summary>
        [XmlAttribute("convert_type")]
        public byte ConvertTypeValue { get; set; }
        /// <summary>
        /// 素子値の表示方法を指定するための値が定義されているかどうかを表す値を取得・設定します。
        /// </summary>
        [XmlIgnore]
        public bool ConvertTypeValueSpecified { get; set; }
        /// <summary>
        /// 素子値の表示方法を、実際の値の形で表す値を取得します。
        /// </summary>
        [XmlIgnore]
        public ConvertTypes ConvertType { get { return (ConvertTypes)this.ConvertTypeValue; } }

        /// <summary>
        /// 画面クリア対象を示す値を取得・設定します。
        /// </summary>
        [XmlAttribute("is_clear_target")]
        public bool IsClearTarget { get; set; }
        /// <summary>
        /// 画面クリア対象が定義されているかどうかを示す値を取得・設定します。
        /// </summary>
        [XmlIgnore]
        public bool IsClearTargetSpecified { get; set; }

        /// <summary>
        /// 文言を表示しない値を取得・設定します。
        /// </summary>
        [XmlAttribute("invisible_value")]
        public int InvisibileValue { get; set; }
        /// <summary>
        /// 文言を表示しない値が定義されているかどうかを示す値を取得・設定します。
        /// </summary>
        [XmlIgnore]
        public bool InvisibileValueSpecified { get; set; }

        /// <summary>
        /// アラーム番号の表示形式を表す値を取得・設定します。
        /// </summary>
        [XmlAttribute("alarm_no_format")]
        public byte AlarmNoFormatValue { get; set; }
        /// <summary>
        /// アラーム番号の表示形式が定義されているかどうかを表す値を取得・設定します。
        /// </summary>
        [XmlIgnore]
        public bool AlarmNoFormatValueSpecified { get; set; }
        /// <summary>
        /// アラーム番号の表示形式を、実際の値の形で表す値を取得します。
        /// </summary>
        [XmlIgnore]
        public AlarmNoFormats AlarmNoFormat { get { return (AlarmNoFormats)this.AlarmNoFormatValue; } }

        /// <summary>
        /// 素子値の単位情報を取得・設定します。
        /// </summary>
        [XmlElement("unit")]
        public Unit Unit { get; set; }
        /// <summary>
        /// 精度情報を取得・設定します。
        /// </summary>
        [XmlElement("precision")]
        public Precision Precision { get; set; }

        /// <summary>
        /// 文言の表示方法を切り替えるための条件とする、デバイスの値と文言のリストを取得・設定します。
        /// </summary>
        [XmlArray("data_list")]
        [XmlArrayItem("data")]
        public List<Data> DataList { get; set; }
        /// <summary>
        /// ASCII表示対象の場合のみ使用するデータ形式の情報を取得・設定します。
        /// </summary>
        [XmlElement("ascii_format")]
        public ASCIIFormat ASCIIFormat { get; set; }
        /// <summary>
        /// 監視対象の機能を制約を取得・設定します。
        /// </summary>
        [XmlElement("support_flag")]
        public SupportFlag SupportFlag { get; set; }

        /// <summary>
        /// XmlSerializer builds items through this parameterless constructor, so an item whose XML
        /// has no device_address holds an empty string rather than null, and DataList starts as an
        /// empty list that the copy helpers can read without a null check.
        /// </summary>
        public Item()
        {
            this.IsClearTarget = false;
            this.DeviceAddress = string.Empty;
            this.AlarmNoFormatValue = 0;
            this.DataList = new List<Data>();
        }

        /// <summary>
        /// 指定されたデバイス値が表示対象かを返す。
        /// </summary>
        /// <param name="deviceValue">デバイスの値</param>
        /// <returns>表示対象の場合には true。</returns>
        public bool IsVisible(int deviceValue)
        {
            // An item without an invisible_value always counts as visible; with one, only that
            // exact value is hidden. For example, with invisible_value=0, IsVisible(0) is false
            // and IsVisible(5) is true.
            return !InvisibileValueSpecified || deviceValue != InvisibileValue;
        }

        /// <summary>
        /// このインスタンスの情報を指定された設定情報にコピーします。
        /// </summary>
        /// <param name="dst">コピー先とする Item クラスのインスタンス</param>
        public void CopyTo(Item dst)
        {
            // When Group pairs items the two labels are already equal, so this step matters mainly
            // for a fresh item built by Copy.
            if (!dst.LabelSpecified)
            {
                dst.Label = this.Label;
            }

            if (!dst.DeviceAddressSpecified)
            {
                dst.DeviceAddress = this.DeviceAddress;
            }

            if (!dst.DeviceDataSizeValueSpecified)
            {
                dst.DeviceDataSizeValue = this.DeviceDataSizeValue;
            }

            if (!dst.CaptionSpecified)
            {
                dst.Caption = this.Caption;
            }

            if (!dst.FormatValueSpecified)
            {
                dst.FormatValue = this.FormatValue;
            }

            if (!dst.ConvertTypeValueSpecified)
            {
                dst.ConvertTypeValue = this.ConvertTypeValue;
            }

            if (!dst.IsClearTargetSpecified)
            {
                dst.IsClearTarget = this.IsClearTarget;
            }

            // The Specified flag is carried over only here, because IsVisible reads it; without it
            // a dst that inherits InvisibileValue would still show every value.
            if (!dst.InvisibileValueSpecified)
            {
                dst.InvisibileValue = this.InvisibileValue;
                dst.InvisibileValueSpecified = this.InvisibileValueSpecified;
            }

            if (!dst.AlarmNoFormatValueSpecified)
            {
                dst.AlarmNoFormatValue = this.AlarmNoFormatValue;
            }

            // Nested objects are merged after the scalar fields; each helper does nothing when
            // this item lacks that object, merges into dst's existing one, or stores a clone when
            // dst has none.
            this.CopyUnitTo(dst);
            this.CopyPrecisionTo(dst);
            this.CopyDataListTo(dst);
            this.CopyASCIIFormatTo(dst);
            this.CopySupportFlagTo(dst);
        }

        /// <summary>
        /// このインスタンスの複製を作成します。
        /// </summary>
        /// <returns>複製された Item クラスのインスタンス</returns>
        public Item Copy()
        {
            // A new Item has every Specified flag false, so CopyTo copies all fields; the clone's
            // flags stay false, except InvisibileValueSpecified, which follows the source.
            Item item = new Item();
            this.CopyTo(item);

            return item;
        }

        /// <summary>
        /// Entries are paired by DeviceValue: Find returns the first dst entry with the same value,
        /// which is filled from the source entry; otherwise a clone is appended. The list is then
        /// sorted by DeviceValue. For example, source values 0 and 2 against dst values 1 and 2
        /// fill entry 2, add 0, and leave the order 0, 1, 2.
        /// </summary>
        private void CopyDataListTo(Item dst)
        {
            for (int i = 0; i < this.DataList.Count; i++)
            {
                Data srcData = this.DataList[i];
                Data dstData
                    = dst.DataList.Find((d) => d.DeviceValue == srcData.DeviceValue);
                if (dstData != null)
                {
                    srcData.CopyTo(dstData);
                    continue;
                }

                // Appending a clone keeps the two lists from sharing Data objects, so later edits
                // to dst do not reach this item.
                dst.DataList.Add(srcData.Copy());
            }

            // List.Sort is not stable, so entries sharing a DeviceValue may change their relative
            // order.
            dst.DataList.Sort((x, y) => x.DeviceValue.CompareTo(y.DeviceValue));
        }

        /// <summary>
        /// Precision, ASCIIFormat and SupportFlag below follow the same three cases, so a null
        /// source object never clears dst's own.
        /// </summary>
        private void CopyUnitTo(Item dst)
        {
            if (this.Unit == null)
            {
                return;
            }
            if (dst.Unit != null)
            {
                this.Unit.CopyTo(dst.Unit);
                return;
            }

            // dst had no unit, so it gets an independent clone rather than sharing this item's
            // instance.
            dst.Unit = this.Unit.Copy();
        }

        private void CopyPrecisionTo(Item dst)
        {
            if (this.Precision == null)
            {
                return;
            }
            if (dst.Precision != null)
            {
                this.Precision.CopyTo(dst.Precision);
                return;
            }

            dst.Precision = this.Precision.Copy();
        }

        private void CopyASCIIFormatTo(Item dst)
        {
            if (this.ASCIIFormat == null)
            {
                return;
            }
            if (dst.ASCIIFormat != null)
            {
                this.ASCIIFormat.CopyTo(dst.ASCIIFormat);
                return;
            }

            dst.ASCIIFormat = this.ASCIIFormat.Copy();
        }

        private void CopySupportFlagTo(Item dst)
        {
            if (this.SupportFlag == null)
            {
                return;
            }
            if (dst.SupportFlag != null)
            {
                this.SupportFlag.CopyTo(dst.SupportFlag);
                return;
            }

            dst.SupportFlag = this.SupportFlag.Copy();
        }
    }
}
