namespace ZalroRo.DataEditingSoftware.WindowSettings.Frequency.Spectrum
{
    using System.Collections.Generic;
    using System.Xml.Serialization;

    /// <summary>
    /// 周波数の詳細定義を行うクラスです。
    /// </summary>
    public class Frequency
    {
        /// <summary>
        /// データ1個あたりの時間分解能を取得、または設定します。
        /// </summary>
        [XmlAttribute("time_resolution_per_data")]
        public int TimeResolutionPerData { get; set; }

        /// <summary>
        /// サンプリング周波数を取得、または設定します。
        /// </summary>
        [XmlAttribute("recieve_data_count")]
        public int RecieveDataCount { get; set; }
    }

    /// <summary>
    /// 測定条件の詳細定義のリストを定義するクラスです。
    /// </summary>
    public class MeasurementCondition
    {
        /// <summary>
        /// 周波数の詳細定義のリストを取得、または設定します。
        /// </summary>
        [XmlArray("frequencies")]
        [XmlArrayItem("frequency")]
        public List<Frequency> FrequencyList { get; set; }
    }
}
