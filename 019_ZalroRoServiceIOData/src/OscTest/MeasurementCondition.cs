/*
 * Holds the measurement and trigger settings written as attributes of the condition element.
 * Trigger enablement is stored in XML as text through IsValidTriggerText, while code works with
 * the bool IsValidTrigger. The Specified flags let trigger_is_timing_on and scroll_value be absent
 * from a file and left out when saving.
 */
using System;
using System.Xml.Serialization;

namespace ZalroRo.Service.IOData.OscTest
{
    public class MeasurementCondition
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public MeasurementCondition()
        {
            // TriggerType holds the enum's numeric value as a byte: Single is 0, and Normal and
            // its alias Continuous are both 1.
            TriggerType = (byte)TriggerTypes.Single;
        }

        [XmlAttribute("data_resolution")]
        public double DataResolution { get; set; }

        [XmlAttribute("measurement_time")]
        public double MeasurementTime { get; set; }

        [XmlAttribute("time_scale")]
        public double TimeScale { get; set; }

        [XmlAttribute("cursor_a")]
        public string CursorAColor { get; set; }

        [XmlAttribute("cursor_b")]
        public string CursorBColor { get; set; }

        /// <summary>
        /// XML要素としてシリアライズされるトリガー有効の値
        /// </summary>
        [XmlAttribute("trigger_isvalid")]
        public string IsValidTriggerText
        {
            // Always emits "True" or "False", which bool.TryParse reads back unchanged.
            get { return IsValidTrigger ? "True" : "False"; }
            set
            {
                var result = true;

                // bool.TryParse accepts true or false in any letter case. Null, empty or other
                // text such as "1" leaves IsValidTrigger at its current value.
                if (bool.TryParse(value, out result))
                {
                    IsValidTrigger = result;
                }
            }
        }

        /// <summary>
        /// トリガー有効
        /// </summary>
        [XmlIgnore]
        public bool IsValidTrigger { get; set; }

        [XmlAttribute("trigger_type")]
        public byte TriggerType { get; set; }

        [XmlAttribute("trigger_object")]
        public string TriggerTarget { get; set; }

        /// <summary>
        /// XML要素としてシリアライズされるトリガータイミング可否の値
        /// </summary>
        [XmlAttribute("trigger_is_timing_on")]
        public bool IsTriggerTimingOn { get; set; }

        /// <summary>
        /// XML要素にトリガータイミング可否の値が存在するか否か
        /// </summary>
        [XmlIgnore]
        public bool IsTriggerTimingOnSpecified { get; set; }

        [XmlAttribute("trigger_threshold")]
        public double TriggerTreshold { get; set; }

        [XmlAttribute("trigger_delaytime")]
        public double TriggerDelayTime { get; set; }

        [XmlAttribute("scroll_value")]
        public double ScrollValue { get; set; }

        /// <summary>
        /// False when scroll_value was absent on read; the attribute is written only while this is
        /// true.
        /// </summary>
        [XmlIgnore]
        public bool ScrollValueSpecified { get; set; }
    }
}
