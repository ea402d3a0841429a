/*
 * Holds the measurement and trigger settings as attributes of the condition element. Code uses the
 * bool IsValidTrigger, while the file stores it as text through IsValidTriggerText. The Specified
 * flags record whether trigger_is_timing_on and scroll_value were present, and leave each one out
 * when saving while its flag is false.
 */
using System;
using System.Xml.Serialization;

namespace ZalroRo.Service.IOData.Oscilloscope
{
    public class MeasurementCondition
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public MeasurementCondition()
        {
            // The trigger type is kept as the enum's byte value: 0 for Single, and 1 for Normal or
            // its alias Continuous.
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
            get
            {
                // Writes exactly "True" or "False", which the setter parses back.
                return IsValidTrigger ? "True" : "False";
            }
            set
            {
                var result = true;

                // Parsing ignores letter case. Null, empty or unrecognised text such as "1" leaves
                // IsValidTrigger as it was, false on a new object.
                if (bool.TryParse(value, out result))
                {
                    this.IsValidTrigger = result;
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
        /// Set by XmlSerializer when scroll_value is read; the attribute is written only while this
        /// is true.
        /// </summary>
        [XmlIgnore]
        public bool ScrollValueSpecified { get; set; }
    }
}
