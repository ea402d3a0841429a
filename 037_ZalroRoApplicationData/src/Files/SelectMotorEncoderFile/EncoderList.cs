/*
 * The encoder entries plus an optional initial selection. XmlSerializer writes init_select_no only
 * when InitSelectNoSpecified is true, and sets that flag when the attribute is read.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace ZalroRo.Application.Data.Files.SelectMotorEncoderFile
{
    public class EncoderList
    {
        [XmlAttribute("init_select_no")]
        public int InitSelectNo { get; set; }

        [XmlIgnore]
        public bool InitSelectNoSpecified { get; set; }

        [XmlElement("encoder")]
        public List<Encoder> DataList { get; set; }
    }
}
