/*
 * One channel4sel_item entry carrying its number in the channel4_sel attribute.
 */
using System.Xml.Serialization;

namespace ZalroRo.Service.IOData.Oscilloscope
{
    public class Channel4sel
    {
        [XmlAttribute("channel4_sel")]
        public int No { get; set; }
    }
}
