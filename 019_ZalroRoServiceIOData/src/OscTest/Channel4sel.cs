/*
 * Wraps one channel4_sel number as a channel4sel_item attribute.
 */
using System.Xml.Serialization;

namespace ZalroRo.Service.IOData.OscTest
{
    public class Channel4sel
    {
        [XmlAttribute("channel4_sel")]
        public int No { get; set; }
    }
}
