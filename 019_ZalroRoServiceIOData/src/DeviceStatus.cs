using System;
using System.Xml.Serialization;

namespace ZalroRo.Service.IOData
{
    /// <summary>
    /// One caption and value row of the drive, encoder or motor lists. The Xml* properties carry
    /// the file form, and the plain properties carry the in-memory text.
    /// </summary>
    public class DeviceStatus
    {
        /// <summary>
        /// 項目番号ラベルをXML要素としてシリアライズするためのプロパティ。
        /// </summary>
        [XmlAttribute("item_no")]
        public string XmlLabel
        {
            // If Label is null, ConvertToXmlText returns null and no attribute is written.
            get { return ConvertToXmlText(Label); }
            set { Label = value; }
        }

        /// <summary>
        /// 項目番号ラベル
        /// </summary>
        [XmlIgnore]
        public string Label { get; set; }

        /// <summary>
        /// 項目をXML要素としてシリアライズするためのプロパティ。
        /// </summary>
        [XmlAttribute("item")]
        public string XmlCaption
        {
            get { return ConvertToXmlText(Caption); }
            set { Caption = value; }

        }

        /// <summary>
        /// 項目
        /// </summary>
        [XmlIgnore]
        public string Caption { get; set; }

        /// <summary>
        /// データをXML要素としてシリアライズするためのプロパティ。
        /// </summary>
        [XmlAttribute("data")]
        public string XmlData
        {
            get { return ConvertToXmlText(Data); }
            set { Data = value; }
        }

        /// <summary>
        /// データ
        /// </summary>
        [XmlIgnore]
        public string Data { get; set; }

        /// <summary>
        /// 単位をXML要素としてシリアライズするためのプロパティ。
        /// </summary>
        [XmlAttribute("unit")]
        public string XmlUnit
        {
            get { return ConvertToXmlText(Unit); }
            set { Unit = value; }
        }

        /// <summary>
        /// 単位
        /// </summary>
        [XmlIgnore]
        public string Unit { get; set; }

        /// <summary>
        /// デバイス値
        /// </summary>
        [XmlIgnore]
        public int DeviceValue { get; set; }

        /// <summary>
        /// Replaces each Environment.NewLine with a space so that multi-line text fits on one
        /// attribute. For example, "A\r\nB" becomes "A B". Loaded text is stored unchanged.
        /// </summary>
        private static string ConvertToXmlText(string text)
        {
            return text == null ? null : text.Replace(Environment.NewLine, " ");
        }
    }
}
