/*
 * Represents one cursor_item of the cursor list, with name, time and visible attributes named
 * exactly as the properties.
 */
using System.Xml.Serialization;

namespace ZalroRo.Service.IOData.Oscilloscope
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
