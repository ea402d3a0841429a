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
    }
}
