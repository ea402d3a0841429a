/*
 * Describes one channel_item of OscTestData's channel list as XML attributes. The unit choice can
 * come from either selected_unit or unit_index. XmlSerializer sets the matching Specified flag
 * when it reads an attribute, and writes an attribute only while its flag is true. UnitIndex reads
 * and writes through whichever of the two is in use. Members marked XmlIgnore hold runtime values
 * that are never saved.
 */
using System.Xml.Serialization;

namespace ZalroRo.Service.IOData.OscTest
{
    public class Channel
    {
        private int unitIndex_;

        [XmlAttribute("channel_no")]
        public int No { get; set; }

        [XmlAttribute("valid")]
        public bool IsValid { get; set; }

        [XmlAttribute("no")]
        public int MeasuringTargetItemNo { get; set; }

        [XmlAttribute("device")]
        public string DeviceAddress { get; set; }

        [XmlAttribute("access_type")]
        public string AccessType { get; set; }

        [XmlAttribute("disp_maxvalue")]
        public double MaxValue { get; set; }

        [XmlAttribute("disp_maxvalue_unit")]
        public string Unit { get; set; }

        [XmlAttribute("selected_unit")]
        public int SelectedUnit { get; set; }

        /// <summary>
        /// This is the XmlSerializer Specified flag for selected_unit. It becomes true when that
        /// attribute is read, and the attribute is written only while it is true.
        /// </summary>
        [XmlIgnore]
        public bool SelectedUnitSpecified { get; set; }

        [XmlAttribute("unit_index")]
        public int UnitIndex
        {
            get
            {
                // Falls back to SelectedUnit when no unit_index was read or assigned, so a file
                // with only selected_unit="2" yields UnitIndex 2.
                return UnitIndexSpecified ? unitIndex_ : SelectedUnit;
            }
            set
            {
                unitIndex_ = value;
                // When selected_unit is in use, the value is mirrored there and UnitIndexSpecified
                // is left as it was, so the file keeps a single attribute. For example, after
                // reading selected_unit="2", setting UnitIndex = 3 writes selected_unit="3" and no
                // unit_index.
                if (SelectedUnitSpecified)
                {
                    SelectedUnit = value;
                }
                else
                {
                    // Without selected_unit, this flag makes the getter return unitIndex_ and
                    // makes unit_index get written.
                    UnitIndexSpecified = true;
                }
            }
        }

        [XmlIgnore]
        public bool UnitIndexSpecified { get; set; }

        [XmlIgnore]
        public bool HasUnitIndex
        {
            // True when either attribute was read or assigned, whichever one holds the value.
            get { return SelectedUnitSpecified || UnitIndexSpecified; }
        }

        [XmlAttribute("scale")]
        public double Scale { get; set; }

        [XmlAttribute("offset")]
        public double Offset { get; set; }

        [XmlAttribute("line_color")]
        public string LineColor { get; set; }

        [XmlAttribute("scroll_value")]
        public double ScrollValue { get; set; }

        [XmlIgnore]
        public bool ScrollValueSpecified { get; set; }
        /// <summary>
        /// デバイスタイプ
        /// </summary>
        [XmlAttribute("device_name")]
        public string DeviceName { get; set; }

        /// <summary>
        /// デバイスタイプがXML要素としてシリアライズされているかどうかを示す値
        /// </summary>
        [XmlIgnore]
        public bool DeviceNameSpecified { get; set; }

        /// <summary>
        /// デバイスタイプが存在するかどうかを示す
        /// </summary>
        [XmlIgnore]
        public bool HasDeviceType { get; set; }

        /// <summary>
        /// 最大の値
        /// </summary>
        [XmlIgnore]
        public int MaxDeviceValue { get; set; }

        /// <summary>
        /// 項目
        /// </summary>
        [XmlIgnore]
        public string Caption { get; set; }

        /// <summary>
        /// 信号
        /// </summary>
        [XmlIgnore]
        public bool IsSignal { get; set; }

        /// <summary>
        /// スケールインデックス
        /// </summary>
        [XmlIgnore]
        public int ScaleIndex { get; set; }

        /// <summary>
        /// オフセットインデックス
        /// </summary>
        [XmlIgnore]
        public int OffsetIndex { get; set; }

        /// <summary>
        /// 初期のスケールインデックス
        /// </summary>
        [XmlIgnore]
        public int ScaleInitIndex { get; set; }

        /// <summary>
        /// 初期のオフセットインデックス
        /// </summary>
        [XmlIgnore]
        public int OffsetInitIndex { get; set; }
    }
}
