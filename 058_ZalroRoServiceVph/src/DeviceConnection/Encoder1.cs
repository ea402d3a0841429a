/*
 * Data class for one motor_encoder entry in the encoder-1 XML file. Its attributes give the motor,
 * encoder and pole sensor keys, two visibility flags and the P061 to P069 values, all kept as
 * text. Absent attributes leave the initial values: empty strings for text and -1 for the flags.
 * EncoderResolution parses P061 on each read, and EncoderResolutionText is a second name for the
 * same field.
 */
using System.Xml.Serialization;
using ZalroRo.Common.Utility;

namespace ZalroRo.Service.Vph.DeviceConnection
{
    /// <summary>
    /// エンコーダ1の情報
    /// </summary>
    public class Encoder1
    {
        /// <summary>
        /// モータ製品分類形の識別名
        /// </summary>
        private string motorKey_ = string.Empty;

        /// <summary>
        /// エンコーダの識別名
        /// </summary>
        private string encoderKey_ = string.Empty;

        /// <summary>
        /// 磁極センサの識別名
        /// </summary>
        private string magneticPoleSensorKey_ = string.Empty;

        /// <summary>
        /// エンコーダ分解能情報の表示制御
        /// </summary>
        private int encoderResolutionVisibility_ = -1;

        /// <summary>
        /// 磁極センサの表示制御
        /// </summary>
        private int magneticPoleSensorVisibility_ = -1;

        /// <summary>
        /// エンコーダ分解能
        /// </summary>
        private string p061_ = string.Empty;

        /// <summary>
        /// 一回転パルス数
        /// </summary>
        private string p062_ = string.Empty;

        /// <summary>
        /// 基準パルス数
        /// </summary>
        private string p063_ = string.Empty;

        /// <summary>
        /// 基準パルス数
        /// </summary>
        private string p064_ = string.Empty;

        /// <summary>
        /// アブソリュート数
        /// </summary>
        private string p065_ = string.Empty;

        /// <summary>
        /// 最大ｍ番
        /// </summary>
        private string p066_ = string.Empty;

        /// <summary>
        /// 角度調整係数
        /// </summary>
        private string p067_ = string.Empty;

        /// <summary>
        /// パルス数比（１回転パルス数）
        /// </summary>
        private string p069_ = string.Empty;

        /// <summary>
        /// モータ製品分類形の識別名
        /// </summary>
        [XmlAttribute("Mot-Key")]
        public string MotorKey
        {
            get
            {
                return motorKey_;
            }
            // The value is stored as given, including null, so the empty-string default holds only
            // until something assigns it.
            set
            {
                motorKey_ = value;
            }
        }

        /// <summary>
        /// エンコーダの識別名
        /// </summary>
        [XmlAttribute("Enc-Key")]
        public string EncoderKey
        {
            get
            {
                return encoderKey_;
            }
            set
            {
                encoderKey_ = value;
            }
        }

        /// <summary>
        /// 磁極センサの識別名
        /// </summary>
        [XmlAttribute("Pole-Key")]
        public string MagneticPoleSensorKey
        {
            get
            {
                return magneticPoleSensorKey_;
            }
            set
            {
                magneticPoleSensorKey_ = value;
            }
        }

        /// <summary>
        /// エンコーダ分解能情報の表示制御
        /// </summary>
        [XmlAttribute("resolution_vis")]
        public int EncoderResolutionVisibility
        {
            // Stays -1 when resolution_vis is absent. The EncoderResolution class treats only 1 as
            // visible, so -1, 0 or any other number all mean hidden.
            get
            {
                return encoderResolutionVisibility_;
            }
            set
            {
                encoderResolutionVisibility_ = value;
            }
        }

        /// <summary>
        /// 磁極センサの表示制御
        /// </summary>
        [XmlAttribute("pole_sensor_vis")]
        public int MagneticPoleSensorVisibility
        {
            // Same rule as the resolution flag: only 1 is treated as visible by EncoderResolution,
            // and -1 means the pole_sensor_vis attribute was absent.
            get
            {
                return magneticPoleSensorVisibility_;
            }
            set
            {
                magneticPoleSensorVisibility_ = value;
            }
        }

        /// <summary>
        /// エンコーダ分解能
        /// </summary>
        [XmlAttribute("P061")]
        public string P061
        {
            get
            {
                return p061_;
            }
            // P061 and EncoderResolutionText share p061_, so setting either one changes both and
            // the parsed EncoderResolution.
            set
            {
                p061_ = value;
            }
        }

        /// <summary>
        /// エンコーダ分解能
        /// </summary>
        public string EncoderResolutionText
        {
            // This public read-write property carries no XML attribute mark, so XmlSerializer
            // treats it as a child element named EncoderResolutionText. Such an element, if
            // present in the file, also writes p061_.
            get
            {
                return p061_;
            }
            set
            {
                p061_ = value;
            }
        }

        /// <summary>
        /// エンコーダ分解能
        /// </summary>
        [XmlIgnore]
        public int? EncoderResolution
        {
            get
            {
                // Parsed from p061_ on every read rather than cached, so it follows any later
                // change to P061 or EncoderResolutionText. XmlIgnore and the missing setter keep
                // it out of serialization.
                return StringManipulations.ToIntValue(p061_);
            }
        }

        /// <summary>
        /// 一回転パルス数
        /// </summary>
        [XmlAttribute("P062")]
        public string P062
        {
            get
            {
                return p062_;
            }
            // Only P061 has a parsed form in this class; P062 through P069 are passed on as raw
            // text.
            set
            {
                p062_ = value;
            }
        }

        /// <summary>
        /// 基準パルス数
        /// </summary>
        [XmlAttribute("P063")]
        public string P063
        {
            get
            {
                return p063_;
            }
            // P063 and P064 carry the same description but are separate attributes backed by
            // separate fields.
            set
            {
                p063_ = value;
            }
        }

        /// <summary>
        /// 基準パルス数
        /// </summary>
        [XmlAttribute("P064")]
        public string P064
        {
            get
            {
                return p064_;
            }
            set
            {
                p064_ = value;
            }
        }

        /// <summary>
        /// アブソリュート数
        /// </summary>
        [XmlAttribute("P065")]
        public string P065
        {
            get
            {
                return p065_;
            }
            set
            {
                p065_ = value;
            }
        }

        /// <summary>
        /// 最大ｍ番
        /// </summary>
        [XmlAttribute("P066")]
        public string P066
        {
            get
            {
                return p066_;
            }
            // Kept as text; the EncoderResolution class returns it unchanged through its P066
            // member.
            set
            {
                p066_ = value;
            }
        }

        /// <summary>
        /// 角度調整係数
        /// </summary>
        [XmlAttribute("P067")]
        public string P067
        {
            get
            {
                return p067_;
            }
            set
            {
                p067_ = value;
            }
        }

        /// <summary>
        /// パルス数比（１回転パルス数）
        /// </summary>
        [XmlAttribute("P069")]
        public string P069
        {
            get
            {
                return p069_;
            }
            // No P068 member exists in this class, so a P068 attribute in the file is skipped by
            // the serializer.
            set
            {
                p069_ = value;
            }
        }
    }
}
