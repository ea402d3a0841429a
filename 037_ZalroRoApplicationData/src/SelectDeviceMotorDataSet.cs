using ZalroRo.Application.Data;
using ZalroRo.Application.Data.Files;
using System.Xml.Serialization;

namespace ZalroRo.Application.Data
{
    /// <summary>
    /// 
    /// </summary>
    [XmlRoot("window_info")]
    public class SelectDeviceMotorDataSet : ConfigBase
    {
        /// <summary>
        /// 
        /// </summary>
        [XmlElement("motor_type")]
        public MotorType motorType { get; set; }
        /// <summary>
        /// 
        /// </summary>
        public class MotorType
        {
            /// <summary>
            /// 
            /// </summary>
            [XmlAttribute("write_device_address")]
            public string WriteDeviceAddress { get; set; }
            /// <summary>
            /// 
            /// </summary>
            [XmlAttribute("write_device_size")]
            public int WriteDeviceSize { get; set; }

            /// <summary>
            /// 
            /// </summary>
            [XmlAttribute("read_device_address")]
            public string ReadDeviceAddress { get; set; }
            /// <summary>
            /// 
            /// </summary>
            [XmlAttribute("read_device_size")]
            public int ReadDeviceSize { get; set; }

            /// <summary>
            /// 
            /// </summary>
            [XmlElement("ascii_format")]
            public AsciiFormat asciiFormat { get; set; }
        }

        /// <summary>
        /// 
        /// </summary>
        public class AsciiFormat
        {
            /// <summary>
            /// 
            /// </summary>
            [XmlAttribute("base_type")]
            public int BaseType { get; set; }
            /// <summary>
            /// 
            /// </summary>
            [XmlAttribute("length")]
            public int Length { get; set; }
        }
    }
}
