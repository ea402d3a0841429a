/*
 * Maps a measurement_time list whose init_no attribute picks the entry used at startup.
 */
namespace ZalroRo.DataEditingSoftware.WindowSettings.Oscilloscope
{
    using System.Collections.Generic;
    using System.Runtime.Serialization;
    using System.Xml.Serialization;

    /// <summary>
    /// 計測時間設定クラスです。
    /// </summary>
    public class MeasuringTimes
    {
        /// <summary>
        /// 起動時に使用される設定の固有番号を取得、または設定します。
        /// </summary>
        [XmlAttribute("init_no")]
        public byte InitNo { get; set; }

        /// <summary>
        /// 計測時間設定を取得、または設定します。
        /// </summary>
        [XmlElement("measurement_time")]
        public List<MeasuringTime> ValueList { get; set; }

        /// <summary>
        /// Serializers that honor OnDeserializing call this before members are read, so InitNo
        /// starts at 0 when init_no is absent.
        /// </summary>
        [OnDeserializing]
        internal void OnDeserializing(StreamingContext context)
        {
            this.InitNo = 0;
        }
    }
}
