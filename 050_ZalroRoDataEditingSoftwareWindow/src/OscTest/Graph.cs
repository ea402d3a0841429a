namespace ZalroRo.DataEditingSoftware.WindowSettings.OscTest {
    using System.Xml.Serialization;

    /// <summary>
    /// グラフ情報を保持
    /// </summary>
    public class Graph {
        /// <summary>
        /// スケールの情報を取得・設定します。
        /// </summary>
        [XmlElement("scales")]
        public Scales ScaleList { get; set; }
        /// <summary>
        /// オフセットの情報を取得・設定します。
        /// </summary>
        [XmlElement("offsets")]
        public Offsets OffsetList { get; set; }
        /// <summary>
        /// 線色の情報を取得・設定します。
        /// </summary>
        [XmlElement("line_colors")]
        public LineColors LineColorList { get; set; }
    }

}
