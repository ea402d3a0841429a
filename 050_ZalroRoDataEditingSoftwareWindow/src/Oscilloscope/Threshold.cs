namespace ZalroRo.DataEditingSoftware.WindowSettings.Oscilloscope
{
    using System.Xml.Serialization;

    /// <summary>
    /// スレッショルドの詳細定義を行うクラスです。
    /// </summary>
    public class Threshold
    {
        /// <summary>
        /// 初期値を取得、または設定します。
        /// </summary>
        [XmlAttribute("init_value")]
        public int InitValue { get; set; }

        /// <summary>
        /// ラインの色情報を取得、または設定します。
        /// </summary>
        [XmlElement("line_colors")]
        public LineColors LineColorList { get; set; }
    }
}
