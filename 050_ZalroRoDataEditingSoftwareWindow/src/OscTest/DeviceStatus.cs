namespace ZalroRo.DataEditingSoftware.WindowSettings.OscTest {
    using Common;

    using System.Collections.Generic;
    using System.Xml.Serialization;

    /// <summary>
    /// デバイスステータスを表示する情報
    /// </summary>
    public class DeviceStatus {
        /// <summary>
        /// リストを取得、設定します。
        /// </summary>
        [XmlArray("items")]
        [XmlArrayItem("item")]
        public List<Item> ItemList { get; set; }
    }

}
