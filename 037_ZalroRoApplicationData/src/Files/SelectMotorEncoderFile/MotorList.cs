/*
 * The motor entries plus an optional initial selection. As in EncoderList, init_select_no is
 * written only when InitSelectNoSpecified is true.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace ZalroRo.Application.Data.Files.SelectMotorEncoderFile
{
    public class MotorList
    {
        [XmlAttribute("init_select_no")]
        public int InitSelectNo { get; set; }

        [XmlIgnore]
        public bool InitSelectNoSpecified { get; set; }

        [XmlElement("motor")]
        public List<Motor> DataList { get; set; }
    }
}
