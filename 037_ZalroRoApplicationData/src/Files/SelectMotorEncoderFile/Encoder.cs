/*
 * One selectable encoder: its number, a kind byte and its button. It has no constructor, so each
 * property is set separately.
 */
using System.Xml.Serialization;

namespace ZalroRo.Application.Data.Files.SelectMotorEncoderFile
{
    public class Encoder
    {
        [XmlAttribute("no")]
        public int No { get; set; }

        [XmlAttribute("kind")]
        public byte Kind { get; set; }

        [XmlElement("button")]
        public Button Button { get; set; }
    }
}
