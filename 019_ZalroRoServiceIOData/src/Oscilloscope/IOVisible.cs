/*
 * Holds one visibility flag that XmlSerializer maps to the attribute iovisible, not to the
 * property name; an absent attribute leaves it false.
 */
using System.Xml.Serialization;

namespace ZalroRo.Service.IOData.Oscilloscope
{
    /// <summary>
    /// IO可视配置类
    /// </summary>
    public class IOVisible
    {
        private bool _visible;

        /// <summary>
        /// 是否可视
        /// </summary>
        [XmlAttribute("iovisible")]
        public bool MeasuringTargetVisible
        {
            get { return _visible; }
            set { _visible = value; }
        }
    }
}
