/*
 * Carries one device address's number, caption, type, range and initial value as XML attributes,
 * each paired with an XxxSpecified flag that XmlSerializer sets when the attribute is present in
 * the file. CopyTo uses those flags to let this instance act as a template: the target keeps every
 * value it stated itself and takes the rest from here. The flags are not changed by the copy, so a
 * later CopyTo from another source would overwrite the same fields again.
 */
using System;
using System.Xml.Serialization;
using System.Runtime.Serialization;

namespace ZalroRo.DataEditingSoftware.WindowSettings.OscTest
{
    /// <summary>
    /// デバイスアドレスの情報を保持するクラス。
    /// </summary>
    public class DeviceAddress
    {
        /// <summary>
        /// デバイスアドレスの番号を取得・設定します。
        /// </summary>
        [XmlAttribute("no")]
        public byte No { get; set; }
        /// <summary>
        /// 番号が定義されているかどうかを取得します。
        /// </summary>
        [XmlIgnore]
        public bool NoSpecified { get; set; }

        /// <summary>
        /// デバイスアドレスの表示文言を取得・設定します。
        /// </summary>
        [XmlAttribute("caption")]
        public string Caption { get; set; }
        /// <summary>
        /// 表示文言が定義されているかどうかを取得・設定します。
        /// </summary>
        [XmlIgnore]
        public bool CaptionSpecified { get; set; }

        /// <summary>
        /// デバイスアドレスの種類を取得・設定します。
        /// </summary>
        [XmlAttribute("type")]
        public byte Type { get; set; }
        /// <summary>
        /// 種類が定義されているかどうかを取得・設定します。
        /// </summary>
        [XmlIgnore]
        public bool TypeSpecified { get; set; }

        /// <summary>
        /// 値の下限値を取得・設定します。
        /// </summary>
        [XmlAttribute("min_value")]
        public int MinValue { get; set; }
        /// <summary>
        /// 下限値が定義されているかどうかを取得・設定します。
        /// </summary>
        [XmlIgnore]
        public bool MinValueSpecified { get; set; }

        /// <summary>
        /// 値の上限値を取得・設定します。
        /// </summary>
        [XmlAttribute("max_value")]
        public int MaxValue { get; set; }
        /// <summary>
        /// 上限値が定義されているかどうかを取得・設定します。
        /// </summary>
        [XmlIgnore]
        public bool MaxValueSpecified { get; set; }

        /// <summary>
        /// 初期値を取得・設定します。
        /// </summary>
        [XmlAttribute("init_value")]
        public int InitValue { get; set; }
        /// <summary>
        /// 初期値が定義されているかどうかを取得・設定します。
        /// </summary>
        [XmlIgnore]
        public bool InitValueSpecified { get; set; }

        /// <summary>
        /// 設定ファイルのデフォルト値を設定します。
        /// </summary>
        /// <param name="context"></param>
        [OnDeserializing]
        internal void OnDeserializing(StreamingContext context)
        {
            // Zero is also the default of an int, so on a freshly constructed instance this leaves
            // InitValue unchanged.
            InitValue = 0;
        }

        /// <summary>
        /// Fills each field of deviceAddress whose Specified flag is false with this instance's
        /// value, so explicitly given fields win. For example, a target with only max_value=10 in
        /// its XML keeps MaxValue 10 and receives No, Caption, Type, MinValue and InitValue from
        /// here. A null argument throws when its first flag is read.
        /// </summary>
        public void CopyTo(DeviceAddress deviceAddress)
        {
            if (!deviceAddress.NoSpecified)
            {
                deviceAddress.No = this.No;
            }
            if (!deviceAddress.CaptionSpecified)
            {
                deviceAddress.Caption = this.Caption;
            }
            if (!deviceAddress.InitValueSpecified)
            {
                deviceAddress.InitValue = this.InitValue;
            }
            if (!deviceAddress.MaxValueSpecified)
            {
                deviceAddress.MaxValue = this.MaxValue;
            }
            if (!deviceAddress.MinValueSpecified)
            {
                deviceAddress.MinValue = this.MinValue;
            }
            if (!deviceAddress.TypeSpecified)
            {
                deviceAddress.Type = this.Type;
            }
        }
    }
}
