/*
 * Data class for one enc-key element in the encoder-2 XML file. It carries an encoder key, a
 * caption, four visibility flags, a change message and the P001 and P060 values as text. Absent
 * attributes keep empty strings or -1. EncoderNoText and EncoderNo are read-only views of the P001
 * field, and the latter is parsed into a nullable integer on each read.
 */
using System.Xml.Serialization;
using ZalroRo.Common.Utility;

namespace ZalroRo.Service.Vph.DeviceConnection
{
    /// <summary>
    /// エンコーダ2エンコーダ設定
    /// </summary>
    public class Encoder2
    {
        /// <summary>
        /// エンコーダの識別名
        /// </summary>
        private string encoderKey_ = string.Empty;

        /// <summary>
        /// エンコーダ分解能情報のキャプション
        /// </summary>
        private string encoderCaption_ = string.Empty;

        /// <summary>
        /// 進み方向回転時のパルス増加方向の表示制御
        /// </summary>
        private int inputDirectionVisibility_ = -1;

        /// <summary>
        /// ロータリスケール目盛り線数の表示制御
        /// </summary>
        private int scaleResolutionVisibility_ = -1;

        /// <summary>
        /// スケール分解能の表示制御
        /// </summary>
        private int scalePitchVisibility_ = -1;

        /// <summary>
        /// 1スケールあたりのパルス数の表示制御
        /// </summary>
        private int pulsePerScalePitchVisibility_ = -1;

        /// <summary>
        /// モータが変化したときのメッセージ
        /// </summary>
        private string encoderChangemessage_ = string.Empty;

        /// <summary>
        /// エンコーダNo
        /// </summary>
        private string p001_ = string.Empty;

        /// <summary>
        /// 進み方向回転時のパルス増加方向
        /// </summary>
        private string p060_ = string.Empty;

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
            // The value is stored unchanged; the key is text, and this class does no lookup on it.
            set
            {
                encoderKey_ = value;
            }
        }

        /// <summary>
        /// エンコーダ分解能情報のキャプション
        /// </summary>
        [XmlAttribute("caption")]
        public string EncoderCaption
        {
            get
            {
                return encoderCaption_;
            }
            set
            {
                encoderCaption_ = value;
            }
        }

        /// <summary>
        /// 進み方向回転時のパルス増加方向の表示制御
        /// </summary>
        [XmlAttribute("input_direction_vis")]
        public int InputDirectionVisibility
        {
            // Stays -1 until input_direction_vis is read; this class gives the number no meaning
            // of its own.
            get
            {
                return inputDirectionVisibility_;
            }
            set
            {
                inputDirectionVisibility_ = value;
            }
        }

        /// <summary>
        /// ロータリスケール目盛り線数の表示制御
        /// </summary>
        [XmlAttribute("scale_resolution_vis")]
        public int ScaleResolutionVisibility
        {
            // Each visibility flag keeps -1 when its attribute is absent, which tells a missing
            // attribute apart from an explicit 0.
            get
            {
                return scaleResolutionVisibility_;
            }
            set
            {
                scaleResolutionVisibility_ = value;
            }
        }

        /// <summary>
        /// スケール分解能の表示制御
        /// </summary>
        [XmlAttribute("pitch_vis")]
        public int ScalePitchVisibility
        {
            // Read from pitch_vis; like the other flags, it is an int with -1 as the not-set
            // value.
            get
            {
                return scalePitchVisibility_;
            }
            set
            {
                scalePitchVisibility_ = value;
            }
        }

        /// <summary>
        /// 1スケールあたりのパルス数の表示制御
        /// </summary>
        [XmlAttribute("pitch_pulse_vis")]
        public int PulsePerScalePitchVisibility
        {
            // Read from pitch_pulse_vis with the same -1 default.
            get
            {
                return pulsePerScalePitchVisibility_;
            }
            set
            {
                pulsePerScalePitchVisibility_ = value;
            }
        }

        /// <summary>
        /// モータが変化したときのメッセージ
        /// </summary>
        [XmlAttribute("message")]
        public string EncoderChangeMessage
        {
            get
            {
                return encoderChangemessage_;
            }
            set
            {
                // Holds the message attribute text as given; it is never translated or checked
                // here.
                encoderChangemessage_ = value;
            }
        }

        /// <summary>
        /// エンコーダNo
        /// </summary>
        public string EncoderNoText
        {
            // It is read-only and unmarked, so XmlSerializer skips it; it returns the same text as
            // P001.
            get
            {
                return p001_;
            }
        }

        /// <summary>
        /// エンコーダNo
        /// </summary>
        public int? EncoderNo
        {
            get
            {
                // Parses EncoderNoText, and so P001, on each access, so a new P001 value shows at
                // once. It has no XmlIgnore, but having no setter keeps it out of serialization.
                return StringManipulations.ToIntValue(EncoderNoText);
            }
        }

        /// <summary>
        /// エンコーダNo
        /// </summary>
        [XmlAttribute("P001")]
        public string P001
        {
            get
            {
                return p001_;
            }
            set
            {
                // The only writer of p001_; EncoderNoText and EncoderNo both follow it.
                p001_ = value;
            }
        }

        /// <summary>
        /// 進み方向回転時のパルス増加方向
        /// </summary>
        [XmlAttribute("P060")]
        public string P060
        {
            get
            {
                return p060_;
            }
            set
            {
                // Kept as raw text; nothing in this class interprets the direction value.
                p060_ = value;
            }
        }
    }
}
