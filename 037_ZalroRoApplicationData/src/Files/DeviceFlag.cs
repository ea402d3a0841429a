using ZalroRo.Common.Data;
using ZalroRo.DeviceValue;

namespace ZalroRo.Application.Data.Files
{
    /// <summary>
    /// デバイスフラグ
    /// </summary>
    public class DeviceFlag
    {
        /// <summary>
        /// デバイスアドレス
        /// </summary>
        public string DeviceAddress { get; set; }
        /// <summary>
        /// デバイスデータサイズ
        /// </summary>
        public byte DeviceDataSizeValue { get; set; }

        /// <summary>
        /// デバイスデータサイズ
        /// </summary>
        public DeviceValueTypes DeviceDataSize
        {
            // A raw byte cast, so values outside the defined DeviceValueTypes members pass through
            // as undefined enum values.
            get { return (DeviceValueTypes)DeviceDataSizeValue; }
        }
        /// <summary>
        /// デバイスビット
        /// </summary>
        public byte Bit { get; set; }
    }
}
