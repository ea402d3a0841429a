/*
 * Describes encoder key records read from an XML document whose root is motor_keys. Each
 * motor_encoder element carries motor, encoder and pole-sensor keys, three integer flags and the
 * parameter values P061 to P067 and P069 as attributes. Each property maps one XML attribute onto
 * a private field. Attributes absent from the XML leave the initial values: empty strings for text
 * and -1 for the flags. P061 is also exposed as display text and as a nullable integer derived
 * from that text.
 */
using ZalroRo.Common.Utility;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace ZalroRo.Service.Common.DeviceConnection
{
    /// <summary>
    /// エンコーダキー情報を格納するクラスです。
    /// </summary>
    public class Encoder1
    {
        /// <summary>
        /// モータキー情報
        /// </summary>
        [XmlAttribute("Mot-Key")]
        public string MotorKey
        {
            get { return motorKey_; }
            set { motorKey_ = value; }
        }

        /// <summary>
        /// エンコーダキー情報
        /// </summary>
        [XmlAttribute("Enc-Key")]
        public string EncoderKey
        {
            get { return encoderKey_; }
            set { encoderKey_ = value; }
        }

        /// <summary>
        /// 磁極センサキー情報
        /// </summary>
        [XmlAttribute("Pole-Key")]
        public string MagneticPoleSensorKey
        {
            get { return magneticPoleSensorKey_; }
            set { magneticPoleSensorKey_ = value; }
        }

        /// <summary>
        /// エンコーダ分解能表示
        /// </summary>
        [XmlAttribute("resolution_vis")]
        public int EncoderResolutionVisibility
        {
            // Stays -1 when the resolution_vis attribute is absent, which keeps a missing value
            // apart from any value the XML gives.
            get { return encoderResolutionVisibility_; }
            set { encoderResolutionVisibility_ = value; }
        }

        /// <summary>
        /// エンコーダ分解能入力
        /// </summary>
        [XmlAttribute("writing_enabled")]
        public int EncoderWritingEnabled
        {
            get { return encoderWritingEnabled_; }
            set { encoderWritingEnabled_ = value; }
        }

        /// <summary>
        /// 磁極センサの表示
        /// </summary>
        [XmlAttribute("pole_sensor_vis")]
        public int MagneticPoleSensorVisibility
        {
            get { return magneticPoleSensorVisibility_; }
            set { magneticPoleSensorVisibility_ = value; }
        }

        /// <summary>
        /// P061設定値
        /// </summary>
        [XmlAttribute("P061")]
        public string P061
        {
            get { return p061_; }
            set { p061_ = value; }
        }

        /// <summary>
        /// P061(エンコーダ分解能)表示用文字列
        /// </summary>
        public string EncoderResolutionText
        {
            // Shares p061_ with P061. Because it has no XmlIgnore, XmlSerializer also maps it to a
            // child element named EncoderResolutionText that reads and writes the same field.
            get { return this.p061_; }
            set { this.p061_ = value; }
        }

        /// <summary>
        /// P061(エンコーダ分解能)表示用数値
        /// </summary>
        [XmlIgnore]
        public int? EncoderResolution
        {
            // Recomputed on each read from the current P061 text through
            // StringManipulations.ToIntValue; XmlIgnore keeps it out of the XML mapping.
            get { return StringManipulations.ToIntValue(this.p061_); }
        }

        /// <summary>
        /// P062設定値
        /// </summary>
        [XmlAttribute("P062")]
        public string P062
        {
            get { return p062_; }
            set { p062_ = value; }
        }

        /// <summary>
        /// P063設定値
        /// </summary>
        [XmlAttribute("P063")]
        public string P063
        {
            get { return p063_; }
            set { p063_ = value; }
        }

        /// <summary>
        /// P064設定値
        /// </summary>
        [XmlAttribute("P064")]
        public string P064
        {
            get { return p064_; }
            set { p064_ = value; }
        }

        /// <summary>
        /// P065設定値
        /// </summary>
        [XmlAttribute("P065")]
        public string P065
        {
            get { return p065_; }
            set { p065_ = value; }
        }

        /// <summary>
        /// P066設定値
        /// </summary>
        [XmlAttribute("P066")]
        public string P066
        {
            get { return p066_; }
            set { p066_ = value; }
        }

        /// <summary>
        /// P067設定値
        /// </summary>
        [XmlAttribute("P067")]
        public string P067
        {
            get { return p067_; }
            set { p067_ = value; }
        }

        /// <summary>
        /// P069設定値
        /// </summary>
        [XmlAttribute("P069")]
        public string P069
        {
            get { return p069_; }
            set { p069_ = value; }
        }


        /// <summary>
        /// Initial values kept when an attribute is missing: empty text for keys and parameters, -1
        /// for the three flags.
        /// </summary>
        private string motorKey_ = string.Empty;
        private string encoderKey_ = string.Empty;
        private string magneticPoleSensorKey_ = string.Empty;
        private int encoderResolutionVisibility_ = -1;
        private int encoderWritingEnabled_ = -1;
        private int magneticPoleSensorVisibility_ = -1;
        /// <summary>
        /// Backing field for both P061 and EncoderResolutionText, so setting either one changes
        /// what EncoderResolution returns.
        /// </summary>
        private string p061_ = string.Empty;
        private string p062_ = string.Empty;
        private string p063_ = string.Empty;
        private string p064_ = string.Empty;
        private string p065_ = string.Empty;
        private string p066_ = string.Empty;
        private string p067_ = string.Empty;
        private string p069_ = string.Empty;
    }

    /// <summary>
    /// エンコーダキー情報ＸＭＬを扱うクラスです。
    /// </summary>
    [XmlRoot("motor_keys")]
    public class Encoder1Config
    {
        /// <summary>
        /// Filled from motor_encoder elements that sit directly under the root, because XmlElement
        /// on a list means there is no wrapping element.
        /// </summary>
        private List<Encoder1> encoders_;

        /// <summary>
        /// Encoder1(エンコーダキー情報)格納リストを取得または設定します。
        /// </summary>
        [XmlElement("motor_encoder")]
        public List<Encoder1> Encoders
        {
            get { return encoders_; }
            set { encoders_ = value; }
        }

    }
}
