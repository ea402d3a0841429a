namespace ZalroRo.DataEditingSoftware.WindowSettings.Oscilloscope
{
    using System.Collections.Generic;
    using System.Xml.Serialization;

    /// <summary>
    /// 色表示範囲毎の閾値と色の詳細を定義するクラスです。
    /// </summary>
    public class StatusColor
    {
        /// <summary>
        /// 閾値を取得、または設定します。
        /// </summary>
        [XmlAttribute("threshold")]
        public double Threshold { get; set; }

        /// <summary>
        /// R値を取得、または設定します。
        /// </summary>
        [XmlAttribute("color_r")]
        public byte ColorR { get; set; }

        /// <summary>
        /// G値を取得、または設定します。
        /// </summary>
        [XmlAttribute("color_g")]
        public byte ColorG { get; set; }

        /// <summary>
        /// B値を取得、または設定します。
        /// </summary>
        [XmlAttribute("color_b")]
        public byte ColorB { get; set; }
    }

    /// <summary>
    /// 色表示範囲の最小値、最大値、閾値と色の詳細のリストを定義するクラスです。
    /// </summary>
    public class StatusColors
    {
        /// <summary>
        /// 最小値を取得、または設定します。
        /// </summary>
        [XmlAttribute("min_value")]
        public double MinValue { get; set; }

        /// <summary>
        /// 最大値を取得、または設定します。
        /// </summary>
        [XmlAttribute("max_value")]
        public double MaxValue { get; set; }

        /// <summary>
        /// 色表示範囲毎の閾値と色の詳細のリストを取得、または設定します。
        /// </summary>
        [XmlElement("status_color")]
        public List<StatusColor> ValueList { get; set; }
    }
}
