/*
 * Holds the software version string, written as the version attribute of software_info.
 */
using System;
using System.Xml.Serialization;

namespace ZalroRo.Service.IOData
{
    public class Software
    {
        /// <summary>
        /// バージョン
        /// </summary>
        [XmlAttribute("version")]
        public string Version { get; set; }
    }
}
