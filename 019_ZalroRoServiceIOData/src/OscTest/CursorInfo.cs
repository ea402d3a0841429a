/*
 * One cursor_item entry: the cursor's name, time position and visibility, each stored as an XML
 * attribute.
 */
using System.Xml.Serialization;

namespace ZalroRo.Service.IOData.OscTest
{
    public class CursorInfo
    {
        [XmlAttribute("name")]
        public string name { get; set; }

        [XmlAttribute("time")]
        public double time { get; set; }

        [XmlAttribute("visible")]
        public bool visible { get; set; }
    }
}
