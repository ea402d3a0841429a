/*
 * One iochannel_item linking a channel number to a measuring target, with the target's name kept
 * in the name attribute.
 */
using System.Xml.Serialization;

namespace ZalroRo.Service.IOData.Oscilloscope
{
    public class IOChannel
    {
        [XmlAttribute("channel_no")]
        public int No { get; set; }

        [XmlAttribute("no")]
        public int MeasuringTargetItemNo { get; set; }

        [XmlAttribute("name")]
        public string MeasuringTargetName { get; set; }
    }
}
