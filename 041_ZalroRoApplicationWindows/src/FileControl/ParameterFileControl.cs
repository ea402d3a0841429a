/*
 * Saves and loads a parameter-only file. The file is an XML document under a parameters root that
 * holds the software version, the parameter items, a motor settings line supplied by the caller
 * and the feedback filter selection. The two WriteFile overloads write the same layout: one takes
 * its values from a BulkData, the other from a bare data set and a filter value. ReadFile loads
 * the document, builds the parameter set through a temporary settings window and reads the filter
 * value, leaving the program and indirect parts of the resulting BulkData null. The file extension
 * comes from a global setting.
 */
using System;
using System.IO;
using System.Reflection;
using System.Text;
using System.Xml;
using ZalroRo.Application.Data;
using ZalroRo.Application.Data.Bulk;
using ZalroRo.Application.Usb;
using ZalroRo.Common.Utility;
using ZalroRo.Common.Xml;
using ZalroRo.Service;
using ZalroRo.Application.Xml;

namespace ZalroRo.Application.Windows.FileControl
{
    public class ParameterFileControl
    {
        private const string XML_HEADER = "<?xml version=\"1.0\" encoding=\"utf-8\"?>";

        private const string XML_PARAMETER_START_TAG = "<parameters>";
        private const string XML_PARAMETER_END_TAG = "</parameters>";

        private const string XML_COMMAND_START_TAG = "\t<commands data_name=\"{0}\">";
        private const string XML_COMMAND_END_TAG = "\t</commands>";

        private const string XML_INDIRECT_START_TAG = "\t<parameters id=\"indirect\" data_name=\"{0}\">";
        private const string XML_INDIRECT_END_TAG = "\t</parameters>";

        private const string XML_UNITDATA = "<unit_data command_unit=\"{0}\" setting_unit=\"{1}\" />";

        private Usb.Usb usb;

        public ParameterFileControl()
        {
            usb = Usb.Usb.GetUsbObjet();
        }

        /// <summary>
        /// パラメータファイルを書き込みます。
        /// </summary>
        public void WriteFile(StreamWriter sw, GlobalVariableSet global, BulkData bulkData, string motorSettingInfo)
        {
            // Exceptions are passed on to the caller, though a partial file can remain.
            try
            {
                var enc = new UTF8Encoding(false);
                sw.WriteLine(XML_HEADER);

                sw.WriteLine(XML_PARAMETER_START_TAG);

                // パラメータの保存
                BulkParameter parameter = bulkData.Parameter;
                // ソフトウェアバージョンの保存
                var ver = Assembly.GetExecutingAssembly().GetName().Version.ToString();
                // Unlike in the bulk file, the version line and the parameter items are not
                // indented, and WriteParameterToStream gets 0 as its last argument.
                sw.WriteLine("<software_info version=\"" + ver + "\"/>");
                var paraDs = parameter.DataSet;
                if (paraDs != null && paraDs.DataGridItemList != null)
                {
                    ParameterSettingWindow.WriteParameterToStream(paraDs, sw, 0);
                }

                // モータ設定情報書き込み
                sw.WriteLine(motorSettingInfo);

                // 現在値コンペンセーションのアイテムもここに書き込む
                sw.WriteLine("<feedback_filter_setting_info value=\""
                    + bulkData.FBFilterSettingSelection.ToString() + "\" />");

                // The motor settings text was written exactly as the caller passed it, so it must
                // already be well-formed XML for the file to load again.
                sw.WriteLine(XML_PARAMETER_END_TAG);
            }
            catch { throw; }
        }

        /// <summary>
        /// Same layout as the BulkData overload, for callers that hold only a parameter data set
        /// and a filter value.
        /// </summary>
        public void WriteFile(StreamWriter sw, ParameterSettingDataSet paraData, int fbFilterSetting, string motorSettingInfo)
        {
            try
            {
                var enc = new UTF8Encoding(false);
                sw.WriteLine(XML_HEADER);

                sw.WriteLine(XML_PARAMETER_START_TAG);

                // ソフトウェアバージョンの保存
                var ver = Assembly.GetExecutingAssembly().GetName().Version.ToString();
                sw.WriteLine("<software_info version=\"" + ver + "\"/>");
                var paraDs = paraData;
                if (paraDs != null && paraDs.DataGridItemList != null)
                {
                    ParameterSettingWindow.WriteParameterToStream(paraDs, sw, 0);
                }

                // モータ設定情報書き込み
                sw.WriteLine(motorSettingInfo);

                // 現在値コンペンセーションのアイテムもここに書き込む
                sw.WriteLine("<feedback_filter_setting_info value=\""
                    + fbFilterSetting.ToString() + "\" />");

                sw.WriteLine(XML_PARAMETER_END_TAG);
            }
            catch { throw; }
        }
        /// <summary>
        /// パラメータファイルを開きます。
        /// </summary>
        /// <param name="filePath">パラメータファイルのパス</param>
        /// <param name="connection">デバイス接続情報</param>
        /// <param name="bulkData">読み込んだバルクデータ</param>
        public bool ReadFile(string filePath, ConnectingDevice connection, out BulkData bulkData)
        {
            // bulkData remains null on every false return.
            bulkData = null;

            XmlDocument xmlDoc = new XmlDocument();
            try
            {
                // A missing file or malformed XML makes Load throw, which gives false.
                xmlDoc.Load(filePath);
            }
            catch
            {
                return false;
            }

            // ファイルバージョン
            string version = "";
            var versionNodes = xmlDoc.SelectNodes("//software_info");
            if (versionNodes.Count > 0)
            {
                version = LanguageXmlSettings.getTranslatedValue(versionNodes[0].Attributes["version"]);
            }
            else
            {
                //バージョン情報がなければ0.0.0.9を入れておく
                version = "0.0.0.9";
            }

            // パラメータの読込み
            BulkParameter bulkParameter = ReadFileParameter(connection, xmlDoc, version);
            if (bulkParameter == null)
            {
                return false;
            }

            // 現在値コンペンセーションの読込み
            var filterNode = xmlDoc.SelectSingleNode("//feedback_filter_setting_info");
            int feedbackFilterSetting = 0;
            if (filterNode != null)
            {
                // A missing or non-numeric value leaves the setting at 0.
                int.TryParse(((XmlElement)filterNode).GetAttribute("value"), out feedbackFilterSetting);
            }

            // The program and indirect parts are null because this file carries only parameters,
            // so code taking this BulkData has to allow for that.
            bulkData = new BulkData(bulkParameter, null, null, feedbackFilterSetting);
            return true;
        }

        /// <summary>
        /// Loads the parameter elements through a temporary settings window. It returns null when
        /// loading throws, is rejected, or yields no grid items. The window is closed in every
        /// case.
        /// </summary>
        private static BulkParameter ReadFileParameter(ConnectingDevice connection, XmlDocument xmlDoc, string softVersion)
        {
            ParameterSettingDataSet paramDataSet = null;
            ParameterSettingWindow paramWindow = new ParameterSettingWindow(connection, false, false, false, false, false);
            try
            {
                XmlNodeList nodeList = xmlDoc.SelectNodes("//parameters[@id=\"parameter\"]/parameter");
                if (paramWindow.SetNodeListToDataSet(nodeList, softVersion, false))
                {
                    paramDataSet = paramWindow.GetDataSet() as ParameterSettingDataSet;
                }
                //データセットをStoreに保持するのでこのウィンドウのデータセットは初期化しておく
                if (paramDataSet != null)
                {
                    paramDataSet.IsDirty = false;
                }
            }
            catch (Exception e)
            {
            }
            finally
            {
                paramWindow.Close();
            }
            if (paramDataSet == null || paramDataSet.DataGridItemList == null)
            {
                return null;
            }

            string name = GetDataName(xmlDoc.SelectSingleNode("//parameters[@id=\"parameter\"]"));
            return new BulkParameter(paramDataSet, name);
        }

        /// <summary>
        /// Reads data_name with empty as the default, then maps empty to the localized untitled
        /// name.
        /// </summary>
        private static string GetDataName(XmlNode node)
        {
            string name = string.Empty;
            XmlReaderUtility.GetTargetAttribute(node, "data_name", out name, string.Empty);
            return GetDataName(name);
        }

        private static string GetDataName(string dataName)
        {
            if (string.IsNullOrEmpty(dataName))
            {
                return LanguageXmlSettings.getValue("commonUntitledFile");
            }
            return dataName;
        }

        /// <summary>
        /// Splits a packed unit value into command and setting units with ResolutValue and formats
        /// them into the given template, command unit first.
        /// </summary>
        private static string GetUnitData(string format, string unitValue, int settingUnitDigit, int commandUnitDigit)
        {
            // 設定単位系の取得
            int settingUnit = StringManipulations.ResolutValue(
                unitValue, settingUnitDigit, settingUnitDigit);
            // 指令単位系の取得
            int commandUnit = StringManipulations.ResolutValue(
                unitValue, commandUnitDigit, commandUnitDigit);
            return string.Format(format, commandUnit, settingUnit);
        }

        /// <summary>
        /// Packs the units by digit position; with digits 3 and 2, command 2 and setting 3 give 200
        /// + 30 = 230.
        /// </summary>
        private static int GetUnitValue(int commandUnit, int commandUnitDigit, int settingUnit, int settingUnitDigit)
        {
            return 0 + (int)Math.Pow(10, commandUnitDigit - 1) * commandUnit + (int)Math.Pow(10, settingUnitDigit - 1) * settingUnit;
        }


        /// <summary>
        /// Creates parameter-only bulk data from a fresh parameter window, with the feedback filter
        /// selection at 0.
        /// </summary>
        public bool InitializeBulkData(ConnectingDevice connection, out BulkData bulkData)
        {
            bulkData = null;
            // パラメータの初期化
            BulkParameter bulkParameter = InitializeParameter(connection);
            if (bulkParameter == null)
            {
                return false;
            }

            bulkData = new BulkData(bulkParameter, 0);
            return true;
        }

        private static BulkParameter InitializeParameter(ConnectingDevice connection)
        {
            // 初期化
            ParameterSettingDataSet paramDataSet = null;
            ParameterSettingWindow paramWindow = new ParameterSettingWindow(connection, false, false, false, false, false);
            paramDataSet = paramWindow.GetDataSet() as ParameterSettingDataSet;
            //データセットをStoreに保持するのでこのウィンドウのデータセットは初期化しておく
            if (paramDataSet != null)
            {
                paramDataSet.IsDirty = false;
            }
            return new BulkParameter(paramDataSet, "");
        }

        /// <summary>
        /// Appends a dot and the ParameterFormatting setting. For a base name "motorA" and the
        /// setting "xml", the result is "motorA.xml". If the setting is not a string, the as cast
        /// gives null and only the dot is appended.
        /// </summary>
        public string GetFileNameWithExtention(string fileNameWithoutExtention)
        {
            return fileNameWithoutExtention + GetExtension();
        }


        private string GetExtension()
        {
            string formatting = GlobalVariableSet.Instance.GetValue(GlobalVariableSet.GlobalKeys.ParameterFormatting) as string;
            return "." + formatting;
        }
    }
}
