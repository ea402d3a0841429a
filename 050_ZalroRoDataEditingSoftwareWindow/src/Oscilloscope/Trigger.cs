/*
 * Maps the trigger element: line thickness, enabled and startup state, delay, watched channels and
 * threshold. At load time the threshold's line colors are filled from the oscilloscope's shared
 * list.
 */
namespace ZalroRo.DataEditingSoftware.WindowSettings.Oscilloscope
{
    using System.Runtime.Serialization;
    using System.Xml.Serialization;

    /// <summary>
    /// トリガー設定を定義するクラスです。
    /// </summary>
    public class Trigger
    {
        /// <summary>
        /// 線の太さを取得、または設定します。
        /// </summary>
        [XmlAttribute("line_thickness")]
        public double LineThickness { get; set; }

        /// <summary>
        /// トリガー状態を取得、または設定します。
        /// </summary>
        [XmlAttribute("is_valid")]
        public bool IsValid { get; set; }

        /// <summary>
        /// 遅延時間を取得、または設定します。
        /// </summary>
        [XmlAttribute("delay_time")]
        public double DelayTime { get; set; }

        /// <summary>
        /// 初期起動時にトリガーをONにするかを取得、または設定します。
        /// </summary>
        [XmlAttribute("is_on")]
        public bool IsOn { get; set; }

        /// <summary>
        /// 監視対象一覧を取得、または設定します。
        /// </summary>
        [XmlElement("target_channels")]
        public TargetChannels TargetChannelList { get; set; }

        /// <summary>
        /// スレッショルド設定を取得、または設定します。
        /// </summary>
        [XmlElement("threshold")]
        public Threshold Threshold { get; set; }

        /// <summary>
        /// For serializers that call OnDeserializing, sets defaults before members are read:
        /// thickness 1, delay 100, and the trigger invalid and off. Any attribute present in the
        /// XML then replaces its default.
        /// </summary>
        [OnDeserializing]
        internal void OnDeserializing(StreamingContext context)
        {
            this.LineThickness = 1;
            this.IsValid = false;
            this.DelayTime = 100;
            this.IsOn = false;
        }
    }
}
