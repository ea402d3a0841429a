/*
 * Carries only a candidate attribute. MainToolBarData uses it for the USB status, which names no
 * device.
 */
using System.Xml.Serialization;

namespace ZalroRo.Application.Data.Files.MainToolBarFile
{
    public class StatusData
    {
        [XmlAttribute("candidate")]
        public string Candidate { get; set; }

        public StatusData() { }

        public StatusData(string candidate)
        {
            Candidate = candidate;
        }
    }
}
