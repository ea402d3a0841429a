/*
 * Root of the servo motor settings file: XmlSerializer reads a settings element whose motors
 * element holds one motor element per ServoMotor.
 */
using System.Xml.Serialization;
using System.Collections.Generic;

using ZalroRo.Common.Utility;
using ZalroRo.Common.Xml;

namespace ZalroRo.Application.Data.Files.Device
{
    /// <summary>
    /// Config file of servo motor
    /// </summary>
    [XmlRoot("settings")]
    public class ServoMotorConfig : ConfigBase
    {
        #region Properties
        /// <summary>
        /// Servo motors
        /// </summary>
        [XmlArray("motors"), XmlArrayItem("motor")]
        public List<ServoMotor> Motors
        {
            get { return motors_; }
            set { motors_ = value; }
        }
        #endregion

        #region Fields
        /// <summary>
        /// No initializer, so Motors is null until it is set or a motors element is read.
        /// </summary>
        private List<ServoMotor> motors_;
        #endregion
    }
}
