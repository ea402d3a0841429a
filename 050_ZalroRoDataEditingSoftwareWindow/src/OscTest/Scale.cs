/*
 * Describes one scale entry: number, value and caption. Each has a Specified flag that
 * XmlSerializer sets on read. CopyTo fills the unspecified fields of a target from this entry.
 */
namespace ZalroRo.DataEditingSoftware.WindowSettings.OscTest {

    using System.Xml.Serialization;

    /// <summary>
    /// スケール情報を保持
    /// </summary>
    public class Scale {
        /// <summary>
        /// スケールのNoを取得・設定します。
        /// </summary>
        [XmlAttribute("no")]
        public byte No { get; set; }

        /// <summary>
        /// スケールのNoの指定を確認する値を取得・設定します。
        /// </summary>
        [XmlIgnore]
        public bool NoSpecified { get; set; }

        /// <summary>
        /// スケールの値を取得・設定します。
        /// </summary>
        [XmlAttribute("value")]
        public double Value { get; set; }

        /// <summary>
        /// スケールの値の指定を確認する値を取得・設定します。
        /// </summary>
        [XmlIgnore]
        public bool ValueSpecified { get; set; }

        /// <summary>
        /// スケールのキャプションを取得・設定します。
        /// </summary>
        [XmlAttribute("caption")]
        public string Caption { get; set; }

        /// <summary>
        /// スケールのキャプションの指定を確認する値を取得・設定します。
        /// </summary>
        [XmlIgnore]
        public bool CaptionSpecified { get; set; }
        /// <summary>
        /// コピー先のインスタンスに、自インスタンスの値をコピーする
        /// </summary>
        /// <param name="scale">コピー先のインスタンス</param>
        public void CopyTo(Scale scale) {
            // The target must not be null. Example: a target read with only value=2 keeps 2 and
            // takes No and caption from this instance. Flags are not changed. For new entries
            // created by Scales.CopyTo, every value is copied.
            if (!scale.NoSpecified) {
                scale.No = No;
            }
            if (!scale.CaptionSpecified) {
                scale.Caption = Caption;
            }
            if (!scale.ValueSpecified) {
                scale.Value = Value;
            }
        }
    }

}
