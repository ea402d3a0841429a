/*
 * A caption and tooltip pair for a selection button, both stored as attribute text.
 * SelectMotorEncoderData fills them with _@_ prefixed strings.
 */
using System.Xml.Serialization;

namespace ZalroRo.Application.Data.Files.SelectMotorEncoderFile
{
    public class Button
    {
        [XmlAttribute("caption")]
        public string Caption { get; set; }

        [XmlAttribute("tooltip")]
        public string Tooltip { get; set; }

        public Button() { }

        public Button(string caption, string tooltip)
        {
            Caption = caption;
            Tooltip = tooltip;
        }
    }
}
