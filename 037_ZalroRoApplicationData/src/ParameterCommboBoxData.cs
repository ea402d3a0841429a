using ZalroRo.Application.Data.Files;
using System.Xml.Serialization;

namespace ZalroRo.Application.Data
{
    /// <summary>
    /// ParameterCommboBoxData
    /// </summary>
    public class ParameterCommboBoxData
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
        /// 候補選択肢表示内容
        /// </summary>
        public string candidate_caption { get; set; }

        /// <summary>
        /// iniValue
        /// </summary>
        public int iniValue { get; set; }

        /// <summary>
        /// ramValue
        /// </summary>
        public int ramValue { get; set; }

        /// <summary>
        /// romValue
        /// </summary>
        public int romValue { get; set; }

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
