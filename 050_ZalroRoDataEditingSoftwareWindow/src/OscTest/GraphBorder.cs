/*
 * Holds the RGB color of the graph border as three byte attributes.
 */
namespace ZalroRo.DataEditingSoftware.WindowSettings.OscTest {
    using System.Runtime.Serialization;
    using System.Xml.Serialization;

    /// <summary>
    /// グラフ枠の色を保持
    /// </summary>
    public class GraphBorder {
        /// <summary>
        /// グラフの枠の色のRを取得・設定します。
        /// </summary>
        [XmlAttribute("color_r")]
        public byte ColorR { get; set; }
        /// <summary>
        /// グラフの枠の色のGを取得・設定します。
        /// </summary>
        [XmlAttribute("color_g")]
        public byte ColorG { get; set; }
        /// <summary>
        /// グラフの枠の色のBを取得・設定します。
        /// </summary>
        [XmlAttribute("color_b")]
        public byte ColorB { get; set; }
        /// <summary>
        /// デシリアルライズする前の処理
        /// </summary>
        /// <param name="context">ストリーミングコンテキスト</param>
        /// <remarks>このメソッドは、共通モジュールから呼ばれる。</remarks>
        [OnDeserializing]
        internal void OnDeserializing(StreamingContext context) {
            // When this callback runs before the object is filled, missing color attributes stay
            // at R 192, G 255, B 255. The constructor does not set them, so a plain new
            // GraphBorder starts at 0, 0, 0.
            this.ColorR = 192;
            this.ColorG = 255;
            this.ColorB = 255;
        }
    }

}
