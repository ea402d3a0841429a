namespace ZalroRo.DataEditingSoftware.WindowSettings.OscTest {
    using System.Xml.Serialization;

    /// <summary>
    /// デバイスステータスの項目を保持する
    /// </summary>
    public class Item
    {
        /// <summary>
        /// NOを取得、設定します
        /// </summary>
        [XmlAttribute("no")]
        public byte No { get; set; }

        /// <summary>
        /// キャプションを取得、設定します
        /// </summary>
        [XmlAttribute("caption")]
        public string Caption { get; set; }

        /// <summary>
        /// 判定色のリストを取得、設定します
        /// </summary>
        [XmlElement("status_colors")]
        public StatusColors StatusColorList { get; set; }
    }

}
