/*
 * One vieworder_item entry pairing an order number with a channel caption string.
 */
using System.Xml.Serialization;

namespace ZalroRo.Service.IOData.OscTest
{
    public class DrawingOrder
    {
        [XmlAttribute("order_no")]
        public int No { get; set; }

        [XmlAttribute("order_channel")]
        public string Caption { get; set; }
    }
}
