/*
 * Maps a settings XML document holding parameters and functions lists onto objects through
 * XmlSerializer, and looks up a single parameter by name.
 */
using System.Xml.Serialization;
using System.Collections.Generic;
using ZalroRo.Common.Utility;

namespace ZalroRo.Service.Common.DeviceConnection
{
    using Parameter = ZalroRo.Service.Vph.DeviceConnection.Parameter;

    /// <summary>
    /// デバイスアドレス情報ＸＭＬを扱うクラスです。
    /// </summary>
    [XmlRoot("settings")]
    public class DeviceAddressConfig
    {
        #region "Public member variable"

        /// <summary>
        /// Backing field for Parameters; Parameter is the type aliased from the Vph namespace at
        /// the top of the namespace block.
        /// </summary>
        private List<Parameter> parameters_;
        private List<Function> functions_;

        /// <summary>
        /// システム情報を取得または設定します。
        /// </summary>
        [XmlArray("parameters")]
        [XmlArrayItem("parameter")]
        public List<Parameter> Parameters
        {
            get { return parameters_; }
            set { parameters_ = value; }
        }

        /// <summary>
        /// デバイス情報を取得または設定します。
        /// </summary>
        [XmlArray("functions")]
        [XmlArrayItem("function")]
        public List<Function> Functions
        {
            get { return functions_; }
            set { functions_ = value; }
        }

        #endregion

        #region "Public method"

        public Parameter GetParameter(string name)
        {
            // List.Find returns the first parameter whose ParameterName equals name, or null when
            // none matches; Parameters must already be set, as deserialization does.
            return Parameters.Find(p => p.ParameterName == name);
        }

        #endregion

    }

}
