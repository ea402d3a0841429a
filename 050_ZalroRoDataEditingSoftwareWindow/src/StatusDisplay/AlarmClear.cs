/*
 * Describes an alarm reset: a device address, the value to write, and the data size stored as a
 * byte and read back as DeviceValueTypes by a cast. Each attribute has a Specified flag set by
 * XmlSerializer when present, and CopyTo merges this instance into another by filling only the
 * fields whose flag is false. The class has no Copy method, so callers can only merge into an
 * instance that already exists.
 */
using System.Xml.Serialization;
using ZalroRo.DeviceValue;

namespace ZalroRo.DataEditingSoftware.WindowSettings.StatusDisplay
{
    /// <summary>
    /// アラーム解除の情報を保持するクラスです。
    /// </summary>
    public class AlarmClear
    {
        /// <summary>
        /// 監視アドレスを文字列の形で取得・設定します。
        /// </summary>
        [XmlAttribute("device_address")]
        public string DeviceAddress { get; set; }
        /// <summary>
        /// 監視アドレスが定義されているかを表す値を取得・設定します。
        /// </summary>
        [XmlIgnore]
        public bool DeviceAddressSpecified { get; set; }
        /// <summary>
        /// 設定するデバイスの値を取得・設定します。
        /// </summary>
        [XmlAttribute("device_value")]
        public int DeviceValue { get; set; }
        /// <summary>
        /// 設定するデバイスの値が定義されているかを示す値を取得・設定します。
        /// </summary>
        [XmlIgnore]
        public bool DeviceValueSpecified { get; set; }

        /// <summary>
        /// 監視データサイズを、設定値の形で取得・設定します。
        /// </summary>
        [XmlAttribute("device_size")]
        public byte DeviceDataSizeValue { get; set; }
        /// <summary>
        /// 監視データサイズが定義されているかどうかを表す値を取得・設定します。
        /// </summary>
        [XmlIgnore]
        public bool DeviceDataSizeValueSpecified { get; set; }
        /// <summary>
        /// 監視データサイズを、データタイプの形で表す値を取得します。
        /// </summary>
        [XmlIgnore]
        public DeviceValueTypes DeviceDataSize { get { return (DeviceValueTypes)this.DeviceDataSizeValue; } }

        /// <summary>
        /// Fields dst stated in its own XML are kept; every other field is overwritten from this
        /// instance.
        /// </summary>
        public void CopyTo(AlarmClear dst)
        {
            if (!dst.DeviceAddressSpecified)
            {
                dst.DeviceAddress = this.DeviceAddress;
            }

            if (!dst.DeviceValueSpecified)
            {
                dst.DeviceValue = this.DeviceValue;
            }

            if (!dst.DeviceDataSizeValueSpecified)
            {
                dst.DeviceDataSizeValue = this.DeviceDataSizeValue;
            }
        }

    }
}
