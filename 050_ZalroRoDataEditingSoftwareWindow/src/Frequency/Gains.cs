using System.Xml.Serialization;

namespace ZalroRo.DataEditingSoftware.WindowSettings.Frequency
{
    /// <summary>
    /// ゲイン情報の定義クラスです。
    /// </summary>
    public class Gain
    {
        /// <summary>
        /// 固有番号を取得、または設定します。
        /// </summary>
        [XmlAttribute("no")]
        public int No { get; set; }

        /// <summary>
        /// 表示文字列を取得、または設定します。
        /// </summary>
        [XmlAttribute("caption")]
        public string Caption { get; set; }

        /// <summary>
        /// ノッチフィルタ情報を取得、または設定します。
        /// </summary>
        [XmlElement("notch_filter")]
        public NotchFilter NotchFilter { get; set; }
    }

    /// <summary>
    /// 現在のゲイン設定情報クラスです。
    /// </summary>
    public class CurrentGain
    {
        /// <summary>
        /// ラベル文字列を取得、または設定します。
        /// </summary>
        [XmlAttribute("label")]
        public string Label { get; set; }

        /// <summary>
        /// ツールチップ文字列を取得、または設定します。
        /// </summary>
        [XmlAttribute("tooltip")]
        public string Tooltip { get; set; }
    }
}
