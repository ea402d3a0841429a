/*
 * Describes one offset entry: number, value and caption. Each has a Specified flag that
 * XmlSerializer sets on read. CopyTo fills the unspecified fields of a target from this entry.
 */
namespace ZalroRo.DataEditingSoftware.WindowSettings.OscTest {

    using System.Xml.Serialization;

    /// <summary>
    /// Offset情報を保持
    /// </summary>
    public class Offset {
        /// <summary>
        /// オフセットのNoを取得・設定します。
        /// </summary>
        [XmlAttribute("no")]
        public byte No { get; set; }

        /// <summary>
        /// オフセットのNoの指定を確認する値を取得・設定します。
        /// </summary>
        [XmlIgnore]
        public bool NoSpecified { get; set; }

        /// <summary>
        /// オフセットの値を取得・設定します。
        /// </summary>
        [XmlAttribute("value")]
        public double Value { get; set; }

        /// <summary>
        /// オフセットの値の指定を確認する値を取得・設定します。
        /// </summary>
        [XmlIgnore]
        public bool ValueSpecified { get; set; }
        /// <summary>
        /// オフセットのキャプションを取得・設定します。
        /// </summary>
        [XmlAttribute("caption")]
        public string Caption { get; set; }

        /// <summary>
        /// オフセットのキャプションの指定を確認する値を取得・設定します。
        /// </summary>
        [XmlIgnore]
        public bool CaptionSpecified { get; set; }

        /// <summary>
        /// コピー先のインスタンスに、自インスタンスの値をコピーする
        /// </summary>
        /// <param name="offset">コピー先のインスタンス</param>
        public void CopyTo(Offset offset) {
            // The target must not be null. Example: a target read with no=1 and value=0.5 keeps
            // both and takes only the caption from this instance. Flags are left unchanged.
            // Offsets.CopyTo calls this on new entries, where every flag is false, so all three
            // values are copied there.
            if (!offset.NoSpecified) {
                offset.No = No;
            }
            if (!offset.CaptionSpecified) {
                offset.Caption = Caption;
            }
            if (!offset.ValueSpecified) {
                offset.Value = Value;
            }
        }
    }

}
