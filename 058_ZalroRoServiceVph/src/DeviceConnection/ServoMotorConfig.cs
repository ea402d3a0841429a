/*
 * Root object for XmlSerializer: a settings element whose motors child holds one motor element per
 * ServoMotor, exposed through Motors.
 */
using System.Xml.Serialization;
using System.Collections.Generic;

namespace ZalroRo.Service.Vph.DeviceConnection
{
    [XmlRoot("settings")]
    public class ServoMotorConfig
    {
        private List<ServoMotor> motors_;

        [XmlArray("motors"), XmlArrayItem("motor")]
        public List<ServoMotor> Motors
        {
            get { return motors_; }
            set { motors_ = value; }
        }
    }
}
