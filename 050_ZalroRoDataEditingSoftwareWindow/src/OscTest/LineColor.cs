/*
 * Describes one line color entry: a number, RGB components and a caption. Each is paired with a
 * Specified flag that XmlSerializer sets when the attribute is read and checks when writing.
 * CopyTo fills only the target fields whose flag is false, so values given in a cursor, graph or
 * threshold section override the shared ones merged in by the reader.
 */
namespace ZalroRo.DataEditingSoftware.WindowSettings.OscTest {

    using System.Runtime.Serialization;
    using System.Xml.Serialization;

    /// <summary>
    /// 線色情報を保持
    /// </summary>
    public class LineColor {
        /// <summary>
        /// 線色のNoを取得・設定します。
        /// </summary>
        [XmlAttribute("no")]
        public byte No { get; set; }

        /// <summary>
        /// 線色のNoの指定を確認する値を取得・設定します。
        /// </summary>
        [XmlIgnore]
        public bool NoSpecified { get; set; }

        /// <summary>
        /// 線色のRを取得・設定します。
        /// </summary>
        [XmlAttribute("color_r")]
        public byte ColorR { get; set; }

        /// <summary>
        /// 線色のRの指定を確認する値を取得・設定します。
        /// </summary>
        [XmlIgnore]
        public bool ColorRSpecified { get; set; }

        /// <summary>
        /// 線色のGを取得・設定します。
        /// </summary>
        [XmlAttribute("color_g")]
        public byte ColorG { get; set; }

        /// <summary>
        /// 線色のGの指定を確認する値を取得・設定します。
        /// </summary>
        [XmlIgnore]
        public bool ColorGSpecified { get; set; }

        /// <summary>
        /// 線色のBを取得・設定します。
        /// </summary>
        [XmlAttribute("color_b")]
        public byte ColorB { get; set; }

        /// <summary>
        /// 線色のBの指定を確認する値を取得・設定します。
        /// </summary>
        [XmlIgnore]
        public bool ColorBSpecified { get; set; }

        /// <summary>
        /// 線色の名称を取得・設定します。
        /// </summary>
        [XmlAttribute("caption")]
        public string Caption { get; set; }

        /// <summary>
        /// 線色の名称の指定を確認する値を取得・設定します。
        /// </summary>
        [XmlIgnore]
        public bool CaptionSpecified { get; set; }

        /// <summary>
        /// デシリアルライズする前の処理
        /// </summary>
        /// <param name="context">ストリーミングコンテキスト</param>
        /// <remarks>このメソッドは、共通モジュールから呼ばれる。</remarks>
        [OnDeserializing]
        internal void OnDeserializing(StreamingContext context) {
            // Only No is reset here; the colors and caption keep whatever the object held before
            // deserialization.
            No = 0;
        }

        /// <summary>
        /// コピー先のインスタンスに、自インスタンスの値をコピーする
        /// </summary>
        /// <param name="lineColor">コピー先のインスタンス</param>
        public void CopyTo(LineColor lineColor) {
            // The target must not be null. Example: a target read with only caption set receives
            // No, R, G and B from this instance but keeps its caption. The flags are not changed,
            // so copied values stay marked as unspecified and XmlSerializer would omit them when
            // writing.
            if (!lineColor.NoSpecified) {
                lineColor.No = No;
            }
            if (!lineColor.CaptionSpecified) {
                lineColor.Caption = Caption;
            }
            if (!lineColor.ColorRSpecified) {
                lineColor.ColorR = ColorR;
            }
            if (!lineColor.ColorGSpecified) {
                lineColor.ColorG = ColorG;
            }
            if (!lineColor.ColorBSpecified) {
                lineColor.ColorB = ColorB;
            }
        }

    }

}
