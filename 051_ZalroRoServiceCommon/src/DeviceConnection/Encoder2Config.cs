/*
 * Describes encoder key records read from an XML document whose root is enc_keys. Each enc-key
 * element carries the encoder key, caption, four integer visibility flags, a change message and
 * parameters P001 and P060 as attributes. Absent attributes leave the initial values in place:
 * empty strings for text and -1 for the flags. P001 is also offered as read-only display text and
 * as a nullable integer derived from it.
 */
using ZalroRo.Common.Utility;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace ZalroRo.Service.Common.DeviceConnection
{
    /// <summary>
    /// エンコーダキー情報を格納するクラスです。
    /// </summary>
    public class Encoder2
    {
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
        /// エンコーダ名称
        /// </summary>
        [XmlAttribute("caption")]
        public string EncoderCaption
        {
            get { return encoderCaption_; }
            set { encoderCaption_ = value; }
        }

        /// <summary>
        /// エンコーダ方向反転情報
        /// </summary>
        [XmlAttribute("input_direction_vis")]
        public int InputDirectionVisibility
        {
            get { return inputDirectionVisibility_; }
            set { inputDirectionVisibility_ = value; }
        }

        /// <summary>
        /// エンコーダ基準スケール分解能の表示情報
        /// </summary>
        [XmlAttribute("scale_resolution_vis")]
        public int ScaleResolutionVisibility
        {
            get { return scaleResolutionVisibility_; }
            set { scaleResolutionVisibility_ = value; }
        }

        /// <summary>
        /// スケールピッチの表示情報
        /// </summary>
        [XmlAttribute("pitch_vis")]
        public int ScalePitchVisibility
        {
            get { return scalePitchVisibility_; }
            set { scalePitchVisibility_ = value; }
        }

        /// <summary>
        /// スケールピッチあたりの出力可能パルス数の表示情報
        /// </summary>
        [XmlAttribute("pitch_pulse_vis")]
        public int PulsePerScalePitchVisibility
        {
            get { return pulsePerScalePitchVisibility_; }
            set { pulsePerScalePitchVisibility_ = value; }
        }

        /// <summary>
        /// エンコーダを変更した際に出力されるメッセージ情報
        /// </summary>
        [XmlAttribute("message")]
        public string EncoderChangeMessage
        {
            get { return encoderChangemessage_; }
            set { encoderChangemessage_ = value; }
        }

        /// <summary>
        /// P001(エンコーダ番号)表示用文字列
        /// </summary>
        public string EncoderNoText
        {
            // Read-only alias of P001; XmlSerializer maps only read-write properties, so it adds
            // nothing to the XML.
            get { return this.p001_; }
        }

        /// <summary>
        /// P001(エンコーダ番号)表示用数値
        /// </summary>
        public int? EncoderNo
        {
            // Recomputed on every read from the P001 text through StringManipulations.ToIntValue,
            // so it follows any change made through P001.
            get { return StringManipulations.ToIntValue(this.EncoderNoText); }
        }

        /// <summary>
        /// P001設定値
        /// </summary>
        [XmlAttribute("P001")]
        public string P001
        {
            get { return p001_; }
            set { p001_ = value; }
        }

        /// <summary>
        /// P060設定値
        /// </summary>
        [XmlAttribute("P060")]
        public string P060
        {
            get { return p060_; }
            set { p060_ = value; }
        }


        private string encoderKey_ = string.Empty;
        private string encoderCaption_ = string.Empty;
        /// <summary>
        /// The four flags start at -1, so a flag absent from the XML stays distinguishable from one
        /// the XML sets.
        /// </summary>
        private int inputDirectionVisibility_ = -1;
        private int scaleResolutionVisibility_ = -1;
        private int scalePitchVisibility_ = -1;
        private int pulsePerScalePitchVisibility_ = -1;
        private string encoderChangemessage_ = string.Empty;
        private string p001_ = string.Empty;
        private string p060_ = string.Empty;
    }

    /// <summary>
    /// エンコーダキー情報ＸＭＬを扱うクラスです。
    /// </summary>
    [XmlRoot("enc_keys")]
    public class Encoder2Config
    {
        /// <summary>
        /// Receives enc-key elements that sit directly under the root, because XmlElement on a list
        /// omits a wrapping element.
        /// </summary>
        private List<Encoder2> encoders_;

        /// <summary>
        /// Encoder2(エンコーダキー情報)格納リストを取得または設定します。
        /// </summary>
        [XmlElement("enc-key")]
        public List<Encoder2> Encoders
        {
            get { return encoders_; }
            set { encoders_ = value; }
        }

    }
}
