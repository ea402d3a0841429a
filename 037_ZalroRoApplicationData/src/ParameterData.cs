using ZalroRo.Application.Data.Files;
using System.Xml.Serialization;

namespace ZalroRo.Application.Data
{
    /// <summary>
    /// ParameterData
    /// </summary>
    public class ParameterData
    {
        /// <summary>
        /// name
        /// </summary>
        public string name { get; set; }

        /// <summary>
        /// parameter_no
        /// </summary>
        public string parameter_no { get; set; }

        /// <summary>
        /// device
        /// </summary>
        public int device { get; set; }

        /// <summary>
        /// min_value
        /// </summary>
        public double MinValue { get; set; }

        /// <summary>
        /// max_value
        /// </summary>
        public double MaxValue { get; set; }

        /// <summary>
        /// decimalpoint
        /// </summary>
        public double decimalpoint { get; set; } = 1;

        /// <summary>
        /// format
        /// </summary>
        public string format { get; set; } = "f0";

        /// <summary>
        /// iniValue
        /// </summary>
        public string iniValue { get; set; }
        
        /// <summary>
        /// ramValue
        /// </summary>
        public string ramValue { get; set; }

        /// <summary>
        /// romValue
        /// </summary>
        public string romValue { get; set; }

        /// <summary>
        /// restartpara
        /// </summary>
        public bool restartpara { get; set; }

        /// <summary>
        /// Start
        /// </summary>
        public int start { get; set; }

        /// <summary>
        /// End
        /// </summary>
        public int end { get; set; }

        /// <summary>
        /// mode
        /// </summary>
        public string mode { get; set; }
    }
}
