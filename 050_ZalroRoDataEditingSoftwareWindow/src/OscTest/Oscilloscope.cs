namespace ZalroRo.DataEditingSoftware.WindowSettings.OscTest {

    using System.Collections.Generic;
    using System.Xml.Serialization;

    /// <summary>
    /// オシロスコープで使用する情報を保持する
    /// </summary>
    [XmlRoot("oscilloscope")]
    public class Oscilloscope : WindowSettingsBase {

        /// <summary>
        /// 測定条件を取得・設定します。
        /// </summary>
        [XmlElement("measurement_condition")]
        public MeasurementCondition Condition { get; set; }

        /// <summary>
        /// グラフ枠の情報を取得・設定します。
        /// </summary>
        [XmlElement("graph_border")]
        public GraphBorder GraphBorder { get; set; }

        /// <summary>
        /// 線色情報へのポインタを取得・設定します。
        /// </summary>
        [XmlElement("line_colors")]
        public LineColors LineColorList { get; set; }

        /// <summary>
        /// 測定対象情報を取得・設定します。
        /// </summary>
        [XmlElement("measuring_targets")]
        public MeasuringTargets MeasuringTargetList { get; set; }

        /// <summary>
        /// チャンネル情報を取得・設定します。
        /// </summary>
        [XmlElement("channels")]
        public Channels ChannelList { get; set; }

        /// <summary>
        /// カーソルの情報を取得・設定します。
        /// </summary>
        [XmlArray("cursors")]
        [XmlArrayItem("cursor")]
        public List<Cursor> CursorList { get; set; }

        /// <summary>
        /// データ解像度情報へのポインタを取得・設定します。
        /// </summary>
        [XmlElement("data_resolutions")]
        public DataResolutions DataResolutionList { get; set; }

        /// <summary>
        /// 測定時間情報へのポインターを取得・設定します。
        /// </summary>
        [XmlElement("measurement_times")]
        public MeasuringTimes MeasuringTimeList { get; set; }

        /// <summary>
        /// ロギング情報を取得・設定します。
        /// </summary>
        [XmlElement("logging")]
        public Logging Logging { get; set; }

        /// <summary>
        /// 時間スケール情報へのポインタを取得・設定します。
        /// </summary>
        [XmlElement("time_scales")]
        public TimeScales TimeScaleList { get; set; }

        /// <summary>
        /// トリガー情報へのポインタを取得・設定します。
        /// </summary>
        [XmlElement("trigger")]
        public Trigger Trigger { get; set; } 

        /// <summary>
        /// デバイスステータス情報へのポインタを取得・設定します。
        /// </summary>
        [XmlElement("device_status")]
        public DeviceStatus DeviceStatus { get; set; }
    }


}
