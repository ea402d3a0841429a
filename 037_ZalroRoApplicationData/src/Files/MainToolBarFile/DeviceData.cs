/*
 * Names a device by address and size, serialized as the device_no and device_type attributes, with
 * the size kept as text.
 */
using System.Xml.Serialization;

namespace ZalroRo.Application.Data.Files.MainToolBarFile
{
    public class DeviceData
    {
        [XmlAttribute("device_no")]
        public string DeviceAddress { get; set; }

        [XmlAttribute("device_type")]
        public string DeviceSizeText { get; set; }

        /// <summary>
        /// Parsed on each read through GetDeviceSizes, so "Long" round-trips to Long, while
        /// unrecognised text becomes Word.
        /// </summary>
        [XmlIgnore]
        public ConfigDataBase.DeviceSizes DeviceSize
        {
            get { return ConfigDataBase.GetDeviceSizes(DeviceSizeText); }
        }

        public DeviceData() { }

        public DeviceData(string deviceAddress, ConfigDataBase.DeviceSizes deviceSize)
        {
            DeviceAddress = deviceAddress;
            DeviceSizeText = deviceSize.ToString();
        }
    }
}
