/*
 * Holds measurement scaling and motor values as attributes of the measurements element.
 * rated_torque is optional and is tracked by RatedTorqueSpecified.
 */
using System.Xml.Serialization;

namespace ZalroRo.Service.IOData.OscTest
{
    public class MeasurementResult
    {
        [XmlAttribute("delta_x")]
        public double DataResolution { get; set; }

        [XmlAttribute("setting_unit")]
        public int UnitIndex { get; set; }

        [XmlAttribute("command_unit")]
        public int PrecisionIndex { get; set; }

        [XmlAttribute("motortype")]
        public int MotorType { get; set; }

        [XmlAttribute("vph_type")]
        public string DriverType { get; set; }

        [XmlAttribute("maxspeed1")]
        public int MaxSpeed { get; set; }

        [XmlAttribute("maxspeed_rpm")]
        public double MaxSpeedRPM { get; set; }

        [XmlAttribute("egear")]
        public float Egear { get; set; }

        /// <summary>
        /// -1 is what RatedTorque returns when no rated_torque attribute was read or assigned.
        /// </summary>
        private float ratedTorque_ = -1;

        [XmlAttribute("rated_torque")]
        public float RatedTorque {
            get {
                return ratedTorque_;
            }
            set {
                ratedTorque_ = value;
                // Any assignment, including the one made while reading, marks the value so that
                // rated_torque is written on save.
                RatedTorqueSpecified = true;
            }
        }

        [XmlIgnore]
        public bool RatedTorqueSpecified { get; set; }
    }
}
