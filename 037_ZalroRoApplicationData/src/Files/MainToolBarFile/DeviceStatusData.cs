/*
 * Extends DeviceData with a candidate attribute, so one XML element carries device_no, device_type
 * and candidate together.
 */
using System.Xml.Serialization;

namespace ZalroRo.Application.Data.Files.MainToolBarFile
{
    public class DeviceStatusData : DeviceData
    {
        [XmlAttribute("candidate")]
        public string Candidate { get; set; }

        public DeviceStatusData() { }

        /// <summary>
        /// The base constructor stores the size as its enum name.
        /// </summary>
        public DeviceStatusData(string candidate, string deviceAddress, ConfigDataBase.DeviceSizes deviceSize) : base(deviceAddress, deviceSize)
        {
            Candidate = candidate;
        }
    }
}
