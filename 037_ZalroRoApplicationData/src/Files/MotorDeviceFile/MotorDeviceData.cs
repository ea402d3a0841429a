/*
 * Root of a settings XML file listing parameters, functions and encoder types. CreateInitialData
 * is empty, so FileOperation.Save writes a bare root, and the content comes only from loading an
 * existing file.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace ZalroRo.Application.Data.Files.MotorDeviceFile
{
    [XmlRoot("settings")]
    public class MotorDeviceData : ConfigDataBase
    {
        [XmlArray("parameters")]
        [XmlArrayItem("parameter")]
        public List<Parameter> Parameters { get; set; }

        [XmlArray("functions")]
        [XmlArrayItem("function")]
        public List<Function> Functions { get; set; }

        [XmlElement("encoder_types")]
        public EncoderTypeList EncderTypes { get; set; }

        public MotorDeviceData() { }

        public override void CreateInitialData(){ }
    }
}
