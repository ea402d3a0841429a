/*
 * One selectable motor: its number, plus the image and button written as child elements.
 */
using System.Xml.Serialization;

namespace ZalroRo.Application.Data.Files.SelectMotorEncoderFile
{
    public class Motor
    {
        [XmlAttribute("no")]
        public int No { get; set; }

        [XmlElement("image")]
        public Image Image { get; set; }

        [XmlElement("button")]
        public Button Button { get; set; }
    }
}
