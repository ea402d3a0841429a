/*
 * Groups encoder types under one device address and size. XmlElement on the list writes each
 * encoder_type directly inside this element without a wrapper. DeviceSize parses the size text and
 * falls back to Word.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace ZalroRo.Application.Data.Files.MotorDeviceFile
{
    public class EncoderTypeList
    {
        [XmlAttribute("device_address")]
        public string DeviceAddress { get; set; }

        [XmlAttribute("device_size")]
        public string DeviceSizeText { get; set; }

        [XmlIgnore]
        public ConfigDataBase.DeviceSizes DeviceSize
        {
            get { return ConfigDataBase.GetDeviceSizes(DeviceSizeText); }
        }

        [XmlElement("encoder_type")]
        public List<EncoderType> TypeList { get; set; }
    }
}
