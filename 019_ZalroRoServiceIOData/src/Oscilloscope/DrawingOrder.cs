/*
 * One vieworder_item of the view_order list, pairing the order_no attribute with the order_channel
 * text.
 */
using System.Xml.Serialization;

namespace ZalroRo.Service.IOData.Oscilloscope
{
    public class DrawingOrder
    {
        [XmlAttribute("order_no")]
        public int No { get; set; }

        [XmlAttribute("order_channel")]
        public string Caption { get; set; }
    }
}
