namespace ZalroRo.DataEditingSoftware.WindowSettings.OscTest {
    using System.Xml.Serialization;

    /// <summary>
    /// 測定時間情報を保持
    /// </summary>
    public class MeasuringTime {
        /// <summary>
        /// 測定時間のNoを取得・設定します。
        /// </summary>
        [XmlAttribute("no")]
        public byte No { get; set; }
        /// <summary>
        /// 測定時間の値を取得・設定します。
        /// </summary>
        [XmlAttribute("value")]
        public double Value { get; set; }
        /// <summary>
        /// 測定時間のキャプションを取得・設定します。
        /// </summary>
        [XmlAttribute("caption")]
        public string Caption { get; set; }
    }

}
