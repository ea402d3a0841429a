/*
 * Wraps an image file path, serialized as the path attribute, for example "SM_NA80.jpg".
 */
using System.Xml.Serialization;

namespace ZalroRo.Application.Data.Files.SelectMotorEncoderFile
{
    public class Image
    {
        [XmlAttribute("path")]
        public string Path { get; set; }

        public Image() { }

        public Image(string path)
        {
            Path = path;
        }
    }
}
