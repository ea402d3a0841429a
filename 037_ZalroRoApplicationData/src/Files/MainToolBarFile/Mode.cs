/*
 * One selectable mode, serialized as the no, icon and tooltip attributes. No is the value
 * FunctionModeData.GetMode matches on.
 */
using System.Xml.Serialization;

namespace ZalroRo.Application.Data.Files.MainToolBarFile
{
    public class Mode
    {
        [XmlAttribute("no")]
        public int No { get; set; }

        [XmlAttribute("icon")]
        public string Icon { get; set; }

        [XmlAttribute("tooltip")]
        public string Tooltip { get; set; }

        public Mode() { }

        public Mode(int no, string icon, string tooltip)
        {
            No = no;
            Icon = icon;
            Tooltip = tooltip;
        }
    }
}
