/*
 * Carries three integer counts that XmlSerializer maps to XML attributes; each property only reads
 * or writes its private field, so a count missing from the XML stays 0.
 */
using System.Xml.Serialization;

namespace ZalroRo.Service.IOData.Oscilloscope
{
    /// <summary>
    /// Logs
    /// </summary>
    public class ErrorLogs
    {
        private int _alarmnum;

        /// <summary>
        /// Alarmnum
        /// </summary>
        [XmlAttribute("Alarmnum")]
        public int Alarmnum
        {
            get { return _alarmnum; }
            set { _alarmnum = value; }
        }

        private int _datanum;

        /// <summary>
        /// Datanum
        /// </summary>
        [XmlAttribute("Datanum")]
        public int Datanum
        {
            get { return _datanum; }
            set { _datanum = value; }
        }

        /// <summary>
        /// Backs Slide; the XML attribute name comes from Slide's XmlAttribute, not from this
        /// field's name.
        /// </summary>
        private int _slides;

        /// <summary>
        /// Slide
        /// </summary>
        [XmlAttribute("Slide")]
        public int Slide
        {
            get { return _slides; }
            set { _slides = value; }
        }
    }
}
