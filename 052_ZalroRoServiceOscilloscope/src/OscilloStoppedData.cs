using System.Collections.Generic;

namespace ZalroRo.Service.Oscilloscope
{
    /// <summary>
    /// オシロ停止時データ
    /// </summary>
    public class OscilloStoppedData
    {
        /// <summary>
        /// 取得・設定 UNIT Input/Output
        /// </summary>
        public int UnitValue { get; set; }

        /// <summary>
        /// 取得・設定 Device Status Valid
        /// </summary>
        public int DeviceSupportFlag{ get; set; }

        /// <summary>
        /// 取得・設定 Alarm Warning Status Valid
        /// </summary>
        public int AlarmSupportFlag { get; set; }

        /// <summary>
        /// 取得・設定 Encorder Status Valid
        /// </summary>
        public int EncoderSupportFlag { get; set; }

        /// <summary>
        /// 取得・設定 Motor Status Valid
        /// </summary>
        public int MotorSupportFlag { get; set; }

        /// <summary>
        /// 取得・設定 Device Status
        /// </summary>
        public List<int> DeviceStatusList { get; set; }

        /// <summary>
        /// 取得・設定 Alarm Warning Status
        /// </summary>
        public List<int> AlarmWarningStatusList { get; set; }

        /// <summary>
        /// 取得・設定 Encorder Status
        /// </summary>
        public List<int> EncoderStatusList { get; set; }

        /// <summary>
        /// 取得・設定 Motor Status
        /// </summary>
        public List<int> MotorStatusList { get; set; }

        /// <summary>
        /// 取得・設定 Status Info Valid
        /// </summary>
        public int StatusSupportFlag { get; set; }

        /// <summary>
        /// 取得・設定 Warning Status Valid
        /// </summary>
        public int WarningSupportFlag { get; set; }

        /// <summary>
        /// 取得・設定 Notification Status Valid
        /// </summary>
        public int NotificationSupportFlag { get; set; }

        /// <summary>
        /// 取得・設定 Status Info
        /// </summary>
        public List<int> StatusInfoList { get; set; }

        /// <summary>
        /// 取得・設定 Alarm Status: the values read from the alarm status memory, the same list as
        /// AlarmWarningStatusList
        /// </summary>
        public List<int> AlarmStatusList
        {
            get { return AlarmWarningStatusList; }
            set { AlarmWarningStatusList = value; }
        }

        /// <summary>
        /// 取得・設定 Warning Status
        /// </summary>
        public List<int> WarningStatusList { get; set; }

        /// <summary>
        /// 取得・設定 Notification Status
        /// </summary>
        public List<int> NotificationStatusList { get; set; }
    }
}
