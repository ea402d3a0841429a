/*
 * Holds measurement scaling and motor values as attributes of the measurements element, with
 * rated_torque optional.
 */
using System.Xml.Serialization;

namespace ZalroRo.Service.IOData.Oscilloscope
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

        /// <summary>
        /// Default returned by RatedTorque when no rated_torque was read or assigned; in that case
        /// it is not saved, because RatedTorqueSpecified stays false.
        /// </summary>
        private float ratedTorque_ = -1;

        [XmlAttribute("rated_torque")]
        public float RatedTorque {
            get {
                return ratedTorque_;
            }
            set {
                ratedTorque_ = value;
                // Setting any value marks rated_torque for writing.
                RatedTorqueSpecified = true;
            }
        }

        [XmlIgnore]
        public bool RatedTorqueSpecified { get; set; }
    }
}
