/*
 * Links one integer device value to whether that encoder type sends APCR data. Both are
 * attributes, and the flag is written as true or false.
 */
using System.Xml.Serialization;

namespace ZalroRo.Application.Data.Files.MotorDeviceFile
{
    public class EncoderType
    {
        [XmlAttribute("device_value")]
        public int DeviceValue { get; set; }

        [XmlAttribute("sends_apcr_data")]
        public bool SendsAPCRData { get; set; }

        public EncoderType() { }

        public EncoderType(int deviceValue, bool sendsAPCRData)
        {
            DeviceValue = deviceValue;
            SendsAPCRData = sendsAPCRData;
        }
    }
}
