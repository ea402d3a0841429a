using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Reflection;
using System.Windows;
using System.Windows.Threading;
using System.Xml;
using ZalroRo.Application.Data;
using ZalroRo.Application.Data.Files.ExtensionDefinition;
using ZalroRo.Application.Merge;
using ZalroRo.Application.SolviNex.Properties;
using ZalroRo.Application.Usb;
using ZalroRo.Application.VphControls;
using ZalroRo.Application.Windows;
using ZalroRo.Application.Xml;
using ZalroRo.Common.Config;
using ZalroRo.Common.Utility;
using ZalroRo.DataEditingSoftware.Views;
using ZalroRo.Resource.Language;
using ZalroRo.Service;
using ZalroRo.Service.Vph;
using ZalroRo.SystemCommon;

namespace ZalroRo.Application.SolviNex
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : System.Windows.Application, IResourceManager
    {
        #region fields ============================================================================
        /// <summary>
        /// Parsed STD documents keyed by file path, so repeated parameter lookups reuse one load
        /// per file for the life of the application.
        /// </summary>
        private Dictionary<string, XmlDocument> deviceParamXmlDocs_ = new Dictionary<string, XmlDocument>();
        #endregion === fields ============================================================================

        #region private method ============================================================================

        /// <summary>
        /// Gets the STD file path.
        /// </summary>
        /// <param name="series">The series.</param>
        /// <param name="classfication">The classfication.</param>
        /// <param name="version">The version.</param>
        /// <param name="function">The function.</param>
        /// <returns>The STD file path.</returns>
        string GetSTDFilePath(string series, string classfication, string version, string function)
        {
            // A null version means the current data version.
            if (version == null)
            {
                version = GlobalVariableSet.getDataVersion();
            }
            if (function == null)
            {
                function = ResourceUtility.FUNCTION_AUTO;
            }

            string fileName = ResourceUtility.GetFileName(ResourceUtility.FileName.Setting,
                series,
                function,
                ResourceUtility.FileType.STD_Parameter,
                classfication,
                "");

            // The folder depends on the data version, so the same file name resolves to a
            // different file for each version.
            return Path.Combine(GlobalVariableSet.getMergedSTDRelativePath(version), fileName);
        }

        /// <summary>
        /// Reads the device parameters.
        /// </summary>
        /// <typeparam name="T">The type of the parameter value.</typeparam>
        /// <param name="doc">The document.</param>
        /// <param name="paramNo">The parameter no.</param>
        /// <param name="defaultValue">The default value.</param>
        /// <returns>The device parameters.</returns>
        IList<DeviceParameter<T>> ReadDeviceParameters<T>(XmlDocument doc, string paramNo, T defaultValue)
        {
            List<DeviceParameter<T>> result = new List<DeviceParameter<T>>();

            // Matches parameter elements directly under the root "parameters" element. Several
            // nodes may share one parameter_no, and all of them are returned in document order.
            string xpath = string.Format("parameters/parameter[@parameter_no='{0}']", paramNo);
            foreach (XmlNode paramNode in doc.SelectNodes(xpath))
            {
                DeviceParameter<T> param = XmlNodeToDeviceParameter(paramNode, defaultValue);
                if (param != null)
                {
                    result.Add(param);
                }
            }

            return result;
        }

        /// <summary>
        /// Converts the XML node to device parameter.
        /// </summary>
        /// <param name="node">The node.</param>
        /// <returns>The device parameter.</returns>
        DeviceParameter<T> XmlNodeToDeviceParameter<T>(XmlNode node, T defaultValue)
        {
            // Get attributes
            XmlAttribute attrParameterNo = node.Attributes["parameter_no"];
            XmlAttribute attrDeviceNo = node.Attributes["device_no"];
            XmlAttribute attrMinValue = node.Attributes["min_value"];
            XmlAttribute attrMaxValue = node.Attributes["max_value"];
            XmlAttribute attrValue = node.Attributes["value"];
            XmlAttribute attrName = node.Attributes["name"];
            XmlAttribute attrInitValue = node.Attributes["init_value"];
            XmlAttribute attrHidden = node.Attributes["hidden"];
            XmlAttribute attrEditable = node.Attributes["editable"];
            XmlAttribute attrGroup = node.Attributes["group"];
            XmlAttribute attrReflection = node.Attributes["reflection"];
            XmlAttribute attrValueType = node.Attributes["value_type"];
            XmlAttribute attrUnit = node.Attributes["unit"];
            XmlAttribute attrCandidateValue = node.Attributes["candidate_value"];
            XmlAttribute attrCandidateCaption = node.Attributes["candidate"];

            // Create device parameter instance
            DeviceParameter<T> param = new DeviceParameter<T>();
            param.ParameterNo = GetParameterAttribute(attrParameterNo, string.Empty, false);
            param.DeviceNo = GetParameterAttribute(attrDeviceNo, string.Empty, false);
            param.MinValue = GetParameterAttribute<T>(attrMinValue, defaultValue);
            param.MaxValue = GetParameterAttribute<T>(attrMaxValue, defaultValue);
            param.Value = GetParameterAttribute<T>(attrValue, defaultValue);
            // Only the name and the candidate captions go through translation; every other text
            // attribute is kept as written.
            param.Name = GetParameterAttribute(attrName, string.Empty, true);
            param.InitValue = GetParameterAttribute<T>(attrInitValue, defaultValue);
            // Any non-zero integer counts as true. Text that is not an integer falls back to 0 and
            // so to false.
            param.IsHidden = GetParameterAttribute<int>(attrHidden, 0) != 0;
            param.IsEditable = GetParameterAttribute<int>(attrEditable, 0) != 0;
            param.Group = GetParameterAttribute<int>(attrGroup, 0);
            param.Reflection = GetParameterAttribute<int>(attrReflection, 0);
            param.ValueType = GetParameterAttribute(attrValueType, string.Empty, false);
            param.Unit = GetParameterAttribute(attrUnit, string.Empty, false);
            param.CandidateValue = GetParameterAttributeList<T>(attrCandidateValue, defaultValue, false, '|');
            param.CandidateCaption = GetParameterAttributeList<string>(attrCandidateCaption, string.Empty, true, '|');
            // Fill the rest of candidate captions if candidate value attribute is greater than candidate attribute
            while (param.CandidateCaption.Count < param.CandidateValue.Count)
            {
                // Pads the captions with empty strings so every candidate value has a caption at
                // the same index. Surplus captions are kept, so the lists can still differ when
                // there are more captions than values. Example: candidate_value "0|1|2" with
                // candidate "Off" gives the captions "Off", "", "".
                param.CandidateCaption.Add(string.Empty);
            }

            return param;
        }

        /// <summary>
        /// Gets the parameter attribute.
        /// </summary>
        /// <param name="attr">The attr.</param>
        /// <param name="defaultValue">The default value.</param>
        /// <param name="translate">if set to <c>true</c> [translate].</param>
        /// <returns>The attribute value.</returns>
        string GetParameterAttribute(XmlAttribute attr, string defaultValue, bool translate)
        {
            // A missing attribute gives the default. An attribute that is present but empty
            // returns the empty string unchanged.
            if (attr == null || attr.Value == null)
            {
                return defaultValue;
            }

            if (translate)
            {
                return LanguageXmlSettings.getTranslatedValue(attr.Value);
            }

            return attr.Value;
        }

        /// <summary>
        /// Gets the parameter attribute.
        /// </summary>
        /// <typeparam name="T">The type of the attribute's value.</typeparam>
        /// <param name="attr">The attr.</param>
        /// <param name="defaultValue">The default value.</param>
        /// <returns>The attribute value.</returns>
        T GetParameterAttribute<T>(XmlAttribute attr, T defaultValue)
        {
            if (attr == null || attr.Value == null)
            {
                return defaultValue;
            }

            return ToParameterValue(attr.Value, defaultValue);
        }

        /// <summary>
        /// Gets the parameter attribute list.
        /// </summary>
        /// <typeparam name="T">The type of the attribute's value.</typeparam>
        /// <param name="attr">The attr.</param>
        /// <param name="defaultValue">The default value.</param>
        /// <param name="translate">if set to <c>true</c> [translate].</param>
        /// <param name="separator">The separator.</param>
        /// <returns>The attribute value list.</returns>
        List<T> GetParameterAttributeList<T>(XmlAttribute attr, T defaultValue, bool translate, params char[] separator)
        {
            // Translation is applied to the whole attribute text before splitting, so a translated
            // value must keep its '|' separators to yield the same number of items.
            string attrText = GetParameterAttribute(attr, string.Empty, translate);

            List<T> valueList = new List<T>();
            if (string.IsNullOrEmpty(attrText))
            {
                // A missing or empty attribute yields an empty list, never a list holding one
                // default.
                return valueList;
            }

            string[] values = attrText.Split(separator);
            foreach (string value in values)
            {
                // An item that fails to convert is kept as defaultValue instead of being dropped,
                // which keeps positions aligned with the captions. Example: with T int and default
                // 0, "1|x|3" gives 1, 0, 3.
                valueList.Add(ToParameterValue(value, defaultValue));
            }

            return valueList;
        }

        /// <summary>
        /// Converts the parameter value.
        /// </summary>
        /// <typeparam name="T">The type of the output value.</typeparam>
        /// <param name="text">The text to convert.</param>
        /// <param name="defaultValue">The default value that will be return when convert failed.</param>
        /// <returns>The output value.</returns>
        T ToParameterValue<T>(string text, T defaultValue)
        {
            try
            {
                // Any failure is swallowed and becomes defaultValue, including text the converter
                // rejects or a type without a string converter. Malformed values in the XML
                // therefore never raise here.
                return (T)TypeDescriptor.GetConverter(typeof(T)).ConvertFromInvariantString(text);
            }
            catch {/*if error occurs, return default value*/ }

            return defaultValue;
        }

        /// <summary>
        /// Loads the STD file.
        /// </summary>
        /// <param name="series">The series.</param>
        /// <param name="classfication">The classfication.</param>
        /// <param name="function">The function.</param>
        /// <returns>The STD document.</returns>
        XmlDocument LoadStdFile(string series, string classfication, string function)
        {
            string filePath = GetSTDFilePath(series, classfication, null, function);
            XmlDocument xmlDoc = null;
            // The cache key is the full path. LoadStdFile always passes a null version, so the
            // path follows the current data version, and a document for another version stays
            // cached under its own path.
            if (deviceParamXmlDocs_.ContainsKey(filePath))
            {
                xmlDoc = deviceParamXmlDocs_[filePath];
            }
            else
            {
                try
                {
                    xmlDoc = new XmlDocument();
                    xmlDoc.Load(filePath);
                    // Only successful loads are cached; a missing or unreadable file is retried on
                    // every call.
                    deviceParamXmlDocs_.Add(filePath, xmlDoc);
                }
                catch (Exception)
                {
                    // A missing file and malformed XML both end here. Callers turn null into a
                    // default parameter or an empty list.
                    return null;
                }
            }

            return xmlDoc;
        }

        /// <summary>
        /// Gets the device information path.
        /// </summary>
        /// <param name="fileType">Type of the file.</param>
        /// <param name="modelType">Type of the model.</param>
        /// <returns>The file path.</returns>
        string GetDeviceInformationPath(ResourceUtility.FileType fileType, string modelType)
        {
            return Path.Combine(GlobalVariableSet.getCommonDataRelativePath(),
                ResourceUtility.GetFileName(ResourceUtility.FileName.Setting,
                modelType,
                ResourceUtility.FUNCTION_ALL,
                fileType,
                ResourceUtility.MOTORCLS_ALL,
                "", true));
        }
        #endregion === private method ============================================================================

        #region IResourceManager members ============================================================================
        /// <summary>
        /// This member supports the XML library.
        /// Gets the device XML path.
        /// </summary>
        string IResourceManager.DeviceXmlPath
        {
            get { return this.GetDeviceInformationPath(ResourceUtility.FileType.STD_DeviceInformation, ResourceUtility.MODEL_TYPE_ALL); }
        }

        /// <summary>
        /// This member supports the XML library.
        /// Gets the motor XML path.
        /// </summary>
        string IResourceManager.MotorXmlPath
        {
            get { return this.GetDeviceInformationPath(ResourceUtility.FileType.STD_MotorInformation, ResourceUtility.MODEL_TYPE_ALL); }
        }

        /// <summary>
        /// This member supports the XML library.
        /// Gets the encoder1 XML path.
        /// </summary>
        string IResourceManager.Encoder1XmlPath
        {
            get { return this.GetDeviceInformationPath(ResourceUtility.FileType.STD_Encoder1Information, ResourceUtility.MODEL_TYPE_ALL); }
        }

        /// <summary>
        /// This member supports the XML library.
        /// Gets the encoder2 XML path.
        /// </summary>
        string IResourceManager.Encoder2XmlPath
        {
            get { return this.GetDeviceInformationPath(ResourceUtility.FileType.STD_Encoder2Information, ResourceUtility.MODEL_TYPE_ALL); }
        }

        /// <summary>
        /// This member supports the XML library.
        /// Gets the magnetic pole sensor XML path.
        /// </summary>
        string IResourceManager.MagneticPoleSensorXmlPath
        {
            get { return this.GetDeviceInformationPath(ResourceUtility.FileType.STD_PoleSensorInformation, ResourceUtility.MODEL_TYPE_ALL); }
        }

        /// <summary>
        /// Gets the device visibility path.
        /// </summary>
        string IResourceManager.SelectDeviceVisibilityPath
        {
            get
            {
                string relativeRegulationFilePath = GlobalVariableSet.getCommonDataRelativePath();
                string regulationFileName = ResourceUtility.GetFileName(
                    ResourceUtility.FileName.Visibility,
                    ResourceUtility.MODEL_TYPE_ALL,
                    ResourceUtility.FUNCTION_ALL,
                    ResourceUtility.FileType.VIS_SelectDeviceMotor,
                    ResourceUtility.MOTORCLS_ALL,
                    string.Empty,
                    true);
                return Path.Combine(relativeRegulationFilePath, regulationFileName);
            }
        }

        /// <summary>
        /// Gets the select device window setting path.
        /// </summary>
        string IResourceManager.SelectDeviceWindowSettingPath
        {
            get
            {
                string fileName = ResourceUtility.GetFileName(
                    ResourceUtility.FileName.Setting, ResourceUtility.MODEL_TYPE_ALL, ResourceUtility.FUNCTION_ALL,
                    ResourceUtility.FileType.GUI_SelectDeviceMotor, ResourceUtility.MOTORCLS_ALL, string.Empty, true);
                return Path.Combine(GlobalVariableSet.COMMON_DATA_PATH, fileName);
            }
        }

        string IResourceManager.DeviceAddressXmlPath
        {
            get
            {
                string relativeRegulationFilePath = GlobalVariableSet.getCommonDataRelativePath();
                // ExtensionManager.Initialize runs in Application_Startup before InitService hands
                // this object to the service.
                string regulationFileName = ExtensionManager.GetFileName(ExtensionManager.FileTypes.Std,
                    "VPH",
                    "STD_DeviceInformationLoadDeviceInformation",
                    "ALL",
                    "ALL",
                    string.Empty);

                return Path.Combine(relativeRegulationFilePath, regulationFileName);
            }
        }

        string IResourceManager.ImageDir
        {
            get
            {
                // Resolved against the folder of the executing assembly, not the current working
                // directory. InitService builds the same path.
                return Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), GlobalVariableSet.getImageRelativePath());
            }
        }

        DeviceParameter<T> IResourceManager.GetDeviceParameter<T>(string paramNo, string series, string classfication, string function, T defaultValue)
        {
            XmlDocument xmlDoc = LoadStdFile(series, classfication, function);
            if (xmlDoc == null)
            {
                // Fallback for an unreadable file: only ParameterNo and Value are set, and every
                // other field keeps the DeviceParameter defaults.
                return new DeviceParameter<T>() { ParameterNo = paramNo, Value = defaultValue };
            }

            IList<DeviceParameter<T>> paramList = ReadDeviceParameters(xmlDoc, paramNo, defaultValue);
            if (paramList.Count == 0)
            {
                // Same fallback when the file loads but holds no matching parameter, so callers
                // cannot tell the two cases apart.
                return new DeviceParameter<T>() { ParameterNo = paramNo, Value = defaultValue };
            }

            // When several nodes share the same parameter_no, the first one in document order
            // wins.
            return paramList[0];
        }

        IList<DeviceParameter<T>> IResourceManager.GetDeviceParameters<T>(string paramNo, string series, string classfication, string function, T defaultValue)
        {
            XmlDocument xmlDoc = LoadStdFile(series, classfication, function);
            if (xmlDoc == null)
            {
                // Returns an empty list rather than null, matching the result for a file with no
                // matches.
                return new List<DeviceParameter<T>>(0);
            }

            return ReadDeviceParameters(xmlDoc, paramNo, defaultValue);
        }

        /// <summary>
        /// This member supports the XML library.
        /// Translates the string.
        /// </summary>
        /// <param name="src">Source string.</param>
        /// <returns>Translated string.</returns>
        string IResourceManager.TranslateString(string src)
        {
            return LanguageXmlSettings.getTranslatedValue(src);
        }
        #endregion === IResourceManager members ============================================================================
    }
}
