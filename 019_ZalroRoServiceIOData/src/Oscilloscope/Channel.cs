/*
 * Describes one channel_item of OscilloscopeData's channel list as XML attributes. The unit choice
 * can come from selected_unit or unit_index. XmlSerializer sets the matching Specified flag when
 * it reads each attribute, and writes an attribute only while its flag is true. XmlIgnore members
 * hold values that are not saved, such as CsvUnit and the scale and offset indices.
 */
using System.Xml.Serialization;

namespace ZalroRo.Service.IOData.Oscilloscope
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

        [XmlIgnore]
        public bool SelectedUnitSpecified { get; set; }

        [XmlAttribute("unit_index")]
        public int UnitIndex
        {
            // Returns SelectedUnit until a unit_index is read or assigned.
            get { return UnitIndexSpecified ? unitIndex_ : SelectedUnit; }
            set
            {
                this.unitIndex_ = value;
                // Every assignment marks unit_index for writing. When selected_unit is also in
                // use, it receives the same value, so both attributes are saved. For example,
                // after reading selected_unit="2", setting UnitIndex = 3 writes selected_unit="3"
                // and unit_index="3".
                this.UnitIndexSpecified = true;
                if (this.SelectedUnitSpecified)
                {
                    this.SelectedUnit = value;
                }
            }
        }

        [XmlIgnore]
        public bool UnitIndexSpecified { get; set; }

        [XmlIgnore]
        public bool HasUnitIndex
        {
            // True when either attribute was read or assigned.
            get { return this.SelectedUnitSpecified || this.UnitIndexSpecified; }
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

        [XmlAttribute("device_name")]
        public string DeviceName { get; set; }

        /// <summary>
        /// Specified flag for device_name: false when the attribute was absent, and device_name is
        /// written only while this is true.
        /// </summary>
        [XmlIgnore]
        public bool DeviceNameSpecified { get; set; }

        [XmlIgnore]
        public bool HasDeviceType { get; set; }

        [XmlIgnore]
        public int MaxDeviceValue { get; set; }

        [XmlIgnore]
        public string Caption { get; set; }

        [XmlIgnore]
        public bool IsSignal { get; set; }

        [XmlIgnore]
        public int ScaleIndex { get; set; }

        [XmlIgnore]
        public int OffsetIndex { get; set; }

        [XmlIgnore]
        public int ScaleInitIndex { get; set; }

        [XmlIgnore]
        public string CsvUnit { get; set; }

        [XmlIgnore]
        public int OffsetInitIndex { get; set; }
    }
}
