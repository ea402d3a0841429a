/*
 * Root object for an XML file whose root element is Oscilloscopedata, the same root name
 * OscilloscopeData uses. XmlSerializer maps each property to an element. Each XmlArray list sits
 * in one container element holding repeated item elements, while each XmlElement list appears as
 * repeated siblings with no wrapper. Compared with OscilloscopeData, it also carries status,
 * alarm, warning and notification lists. The XmlIgnore members keep runtime indices that are not
 * saved.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace ZalroRo.Service.IOData.OscTest
{
    [XmlRoot("Oscilloscopedata")]
    public class OscTestData
    {
        [XmlElement("software_info")]
        public Software Software { get; set; }

        [XmlElement("condition")]
        public MeasurementCondition Condition { get; set; }

        /// <summary>
        /// Produces &lt;channel&gt;&lt;channel_item .../&gt;...&lt;/channel&gt;; renaming either
        /// name stops existing files from being read into this list.
        /// </summary>
        [XmlArray("channel")]
        [XmlArrayItem("channel_item")]
        public List<Channel> Channels { get; set; }

        [XmlArray("iochannel")]
        [XmlArrayItem("iochannel_item")]
        public List<IOChannel> IOChannels { get; set; }

        [XmlArray("channel4sel")]
        [XmlArrayItem("channel4sel_item")]
        public List<Channel4sel> Channel4sel { get; set; }

        [XmlArray("cursor")]
        [XmlArrayItem("cursor_item")]
        public List<CursorInfo> CursorInfos { get; set; }

        [XmlArray("view_order")]
        [XmlArrayItem("vieworder_item")]
        public List<DrawingOrder> DrawingOrders { get; set; }

        [XmlElement("measurements")]
        public MeasurementResult MeasurementResult { get; set; }

        /// <summary>
        /// XmlElement on a list writes one alarm_warning_info element per entry, directly under the
        /// root.
        /// </summary>
        [XmlElement("alarm_warning_info")]
        public List<AlarmWarningStatus> AlarmWarningStatusList { get; set; }

        [XmlElement("driver_info")]
        public List<DeviceStatus> DeviceStatusList { get; set; }

        [XmlElement("encoder_info")]
        public List<DeviceStatus> EncoderStatusList { get; set; }

        [XmlElement("motor_info")]
        public List<DeviceStatus> MotorStatusList { get; set; }

        /// <summary>
        /// DeviceStatus entries here are written with line breaks in their text replaced by spaces,
        /// since DeviceStatus converts them that way.
        /// </summary>
        [XmlElement("status_info")]
        public List<DeviceStatus> StatusInfoList { get; set; }

        [XmlElement("alarm_info")]
        public List<AlarmWarningStatus> AlarmStatusList { get; set; }

        [XmlElement("warning_info")]
        public List<AlarmWarningStatus> WarningStatusList { get; set; }

        [XmlElement("notification_info")]
        public List<AlarmWarningStatus> NotificationStatusList { get; set; }

        [XmlElement("device_motor_info")]
        public Device Device { get; set; }

        /// <summary>
        /// 時間基準のインデックス
        /// </summary>
        [XmlIgnore]
        public int TimeScaleIndex { get; set; }

        /// <summary>
        /// 初期の時間基準のインデックス
        /// </summary>
        [XmlIgnore]
        public int TimeScaleInitIndex { get; set; }

        /// <summary>
        /// カーソル情報が要素にシリアライズされているかどうかを示す
        /// </summary>
        [XmlIgnore]
        public bool CursorInfosSpecified { get; set; }
    }
}
