namespace ZalroRo.DataEditingSoftware.WindowSettings.OscTest {
    using System.Xml.Serialization;

    /// <summary>
    /// ステータスの色情報を保持
    /// </summary>
    public class StatusColor {
        /// <summary>
        /// 比較する値を取得・設定します。
        /// </summary>
        [XmlAttribute("threshold")]
        public double Threshold { get; set; }

        /// <summary>
        /// 色情報のRを取得・設定します。
        /// </summary>
        [XmlAttribute("color_r")]
        public byte ColorR { get; set; }
        /// <summary>
        /// 色情報のGを取得・設定します。
        /// </summary>
        [XmlAttribute("color_g")]
        public byte ColorG { get; set; }
        /// <summary>
        /// 色情報のBを取得・設定します。
        /// </summary>
        [XmlAttribute("color_b")]
        public byte ColorB { get; set; }
    }

}
