using System.Xml;
using System.Xml.Serialization;

namespace ZalroRo.DataEditingSoftware.WindowSettings.Wizard
{
    /// <summary>
    /// Class for placing data of check_positiondata
    /// </summary>
    public class CheckPositiondataset
    {
        /// <summary>
        /// Variable for storing name check_position
        /// </summary>
        public string name { get; set; }

        /// <summary>
        /// Variable for storing a value in check_position
        /// </summary>
        public string[] values { get; set; } = new string[5];
    }

    /// <summary>
    /// One flat record per parameter. Every value is kept as a string, so any parsing of numbers or
    /// flags happens wherever these fields are read. The arrays are created at their fixed sizes
    /// when the object is built, so gainvalue, gainReadvalue and ValueChange always hold four slots
    /// and never start as null.
    /// </summary>
    public class DataCopydataset
    {
        /// <summary>
        /// Variable for storing parameter_no
        /// </summary>
        public string parameter_no { get; set; }

        /// <summary>
        /// Variable for storing device_no
        /// </summary>
        public string device_no { get; set; }

        /// <summary>
        /// Variable for storing min_value
        /// </summary>
        public string min_value { get; set; }

        /// <summary>
        /// Variable for storing max_value
        /// </summary>
        public string max_value { get; set; }

        /// <summary>
        /// Variable for storing value
        /// </summary>
        public string value { get; set; }

        /// <summary>
        /// Variable for storing name
        /// </summary>
        public string name { get; set; }

        /// <summary>
        /// Holds a gain value
        /// </summary>
        public string[] gainvalue { get; set; } = new string[4];

        /// <summary>
        /// Variable for holding reading gain value
        /// </summary>
        public string[] gainReadvalue { get; set; } = new string[4];

        /// <summary>
        /// Variable for storing init_value
        /// </summary>
        public string init_value { get; set; }

        /// <summary>
        /// Variable for storing hidden
        /// </summary>
        public string hidden { get; set; }

        /// <summary>
        /// Variable for storing editable
        /// </summary>
        public string editable { get; set; }

        /// <summary>
        /// Variable for storing group
        /// </summary>
        public string group { get; set; }

        /// <summary>
        /// Variable for storing reflection
        /// </summary>
        public string reflection { get; set; }

        /// <summary>
        /// Variable for storing value_type
        /// </summary>
        public string value_type { get; set; }

        /// <summary>
        /// Variable for storing candidate
        /// </summary>
        public string candidate { get; set; }

        /// <summary>
        /// Variable for storing candidate_value
        /// </summary>
        public string candidate_value { get; set; }

        /// <summary>
        /// Variable for storing start_pos
        /// </summary>
        public string start_pos { get; set; }

        /// <summary>
        /// Variable for storing end_pos
        /// </summary>
        public string end_pos { get; set; }

        /// <summary>
        /// Variable for storing unit
        /// </summary>
        public string unit { get; set; }

        /// <summary>
        /// Variable for holding precision
        /// </summary>
        public string precision { get; set; }

        /// <summary>
        /// Variable for holding reference precision
        /// </summary>
        public string ref_precision { get; set; }

        /// <summary>
        /// Variable for determining value change
        /// </summary>
        public bool[] ValueChange { get; set; } = new bool[4];
    }


    /// <summary>
    /// Class for placing data of predictdata
    /// </summary>
    public class PredicitiveDataset
    {
        /// <summary>
        /// Variable for storing name of predictdata
        /// </summary>
        public string name { get; set; }

        /// <summary>
        /// Variable for storing a value in predictdata
        /// </summary>
        public string[] values { get; set; } = new string[20];
    }

    /// <summary>
    /// Class for holding deserialized wizard setting
    /// </summary>
    public class WizardSetting
    {
        /// <summary>
        /// Holds the Test Run enable value
        /// <remarks>
        /// This is a property for XML serialization.
        /// </remarks>
        /// </summary>
        [XmlAttribute("TestRun_EnableValue")]
        public int TestRunEnableValue { get; set; }

        /// <summary>
        /// Holds the Fb Filter setting value
        /// <remarks>
        /// This is a property for XML serialization.
        /// </remarks>
        /// </summary>
        [XmlAttribute("fbfilter_setting")]
        public int FBfilterSetting { get; set; }

        /// <summary>
        /// Holds the FB Filter frequency value
        /// <remarks>
        /// This is a property for XML serialization.
        /// </remarks>
        /// </summary>
        [XmlAttribute("fbfilter_freq")]
        public int FBfilterFreq { get; set; }
    }

    /// <summary>
    /// Deserializes the Wizard settings file
    /// </summary>
    public class WizardReader : WindowSettingsReader
    {
        #region Public Methods

        /// <summary>
        /// Deserializes the specified XML file
        /// </summary>
        /// <param name="filePath">Path of the XML file</param>
        /// <returns>Deserialized settings information</returns>
        public static Wizard LoadSettingsFile(string filePath)
        {
            // The generic base reader does the actual deserializing. Wizard is given as the type
            // argument, so its XmlRoot of "wizarddata" is the root element the file must use for
            // this to succeed. The Wizard_Setting element maps onto Setting; if that element is
            // absent, Setting is left null, so callers should check it before reading
            // TestRunEnableValue or the filter values.
            return LoadSettingsFile<Wizard>(filePath);
        }

        #endregion
    }

    /// <summary>
    /// This is a class for holding deserialized wizard_setting
    /// </summary>
    [XmlRoot("wizarddata")]
    public class Wizard : WindowSettingsBase
    {
        /// <summary>
        /// Holds the Wizard setting information
        /// <remarks>
        /// This is a property for XML serialization.
        /// </remarks>
        /// </summary>
        [XmlElement("Wizard_Setting")]
        public WizardSetting Setting { get; set; }
    }
}
