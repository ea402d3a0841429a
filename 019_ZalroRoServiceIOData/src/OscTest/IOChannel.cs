/*
 * One iochannel_item linking a channel number to a measuring target number.
 */
using System.Xml.Serialization;

namespace ZalroRo.Service.IOData.OscTest
{
    public class IOChannel
    {
        [XmlAttribute("channel_no")]
        public int No { get; set; }

        [XmlAttribute("no")]
        public int MeasuringTargetItemNo { get; set; }
    }
}
