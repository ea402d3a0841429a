/*
 * One bounded device parameter, stored as address, size, minimum, maximum and name attributes.
 */
using System.Xml.Serialization;

namespace ZalroRo.Application.Data.Files.MotorDeviceFile
{
    public class Parameter
    {
        [XmlAttribute("device_address")]
        public string DeviceAddress { get; set; }

        /// <summary>
        /// Unlike DeviceData, this keeps only the size text with no parsed property. The
        /// constructor writes the enum name, for example "Word" for DeviceSizes.Word.
        /// </summary>
        [XmlAttribute("device_size")]
        public string DeviceSize { get; set; }

        [XmlAttribute("min_value")]
        public int MinValue { get; set; }

        [XmlAttribute("max_value")]
        public int MaxValue { get; set; }

        [XmlAttribute("name")]
        public string Name { get; set; }

        public Parameter() { }

        public Parameter(string deviceAddress, ConfigDataBase.DeviceSizes deviceSize, int minValue, int maxValue, string name)
        {
            DeviceAddress = deviceAddress;
            DeviceSize = deviceSize.ToString();
            MinValue = minValue;
            MaxValue = maxValue;
            Name = name;
        }
    }
}
