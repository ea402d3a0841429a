using System.Xml.Serialization;

namespace ZalroRo.DataEditingSoftware.WindowSettings.OscTest
{
    /// <summary>
    /// データ分解能の情報を保持するクラス。
    /// </summary>
    public class DataResolution
    {
        /// <summary>
        /// 分解能の番号を取得・設定します。番号は 0 から始まり、表示順序に従います。
        /// </summary>
        [XmlAttribute("no")]
        public byte No { get; set; }

        /// <summary>
        /// 分解能の値を取得・設定します。
        /// </summary>
        [XmlAttribute("value")]
        public double Value { get; set; }

        /// <summary>
        /// 分解能を設定する際に書き込む値を取得・設定します。
        /// </summary>
        [XmlAttribute("device_value")]
        public int DeviceValue { get; set; }

        /// <summary>
        /// 分解能のキャプションを取得または設定します。
        /// </summary>
        [XmlAttribute("caption")]
        public string Caption { get; set; }
    }
}
