/*
 * Holds the reference unit caption used as a display condition, and fills it into another instance
 * only when that instance has not specified its own caption.
 */
namespace ZalroRo.DataEditingSoftware.WindowSettings.OscTest {
    using System.Xml.Serialization;

    /// <summary>
    /// 表示条件情報を保持
    /// </summary>
    public class DisplayCondition {
        /// <summary>
        /// 標準単位のユニットキャプションを取得・設定します。
        /// </summary>
        [XmlAttribute("ref_unit_caption")]
        public string RefUnitCaption { get; set; }

        /// <summary>
        /// 標準単位のユニットキャプションの指定を確認する値を取得・設定します。
        /// </summary>
        [XmlIgnore]
        public bool RefUnitCaptionSpecified { get; set; }
        /// <summary>
        /// コピー先のインスタンスに、自インスタンスの値をコピーする
        /// </summary>
        /// <param name="displayCondition">コピー先のインスタンス</param>
        public void CopyTo(DisplayCondition displayCondition) {
            // The target must not be null. XmlSerializer sets RefUnitCaptionSpecified when it
            // reads ref_unit_caption, so a caption from the file is kept.
            if (!displayCondition.RefUnitCaptionSpecified) {
                displayCondition.RefUnitCaption = this.RefUnitCaption;
            }
        }
    }

}
