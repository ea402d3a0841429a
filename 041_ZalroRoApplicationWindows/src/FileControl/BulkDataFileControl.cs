/*
 * Saves and loads a bulk data file. The file is an XML document holding device and motor
 * identification, a parameter set, a program (a command list), operation file indirect data and a
 * feedback filter selection. WriteFile streams the XML text line by line in a fixed order, turning
 * data names and packed unit values into attributes. ReadFile parses the whole document, then
 * builds each part in turn through a temporary settings window that turns node lists into a data
 * set. The parameter set is read first because the program falls back on it for its units.
 * InitializeBulkData builds the same three parts from fresh windows.
 */
using System;
using System.IO;
using System.Text;
using System.Xml;
using ZalroRo.Application.Data;
using ZalroRo.Application.Data.Bulk;
using ZalroRo.Application.Usb;
using ZalroRo.Common.Utility;
using ZalroRo.Common.Xml;
using ZalroRo.Service;
using ZalroRo.Application.Xml;
using System.Reflection;

namespace ZalroRo.Application.Windows.FileControl
{
    /// <summary>
    /// Holds only the USB object obtained at construction. Every reading, writing and initializing
    /// helper is static and works on the XmlDocument, StreamWriter or data set it is given.
    /// </summary>
    public class BulkDataFileControl
    {
        private const string XML_HEADER = "<?xml version=\"1.0\" encoding=\"utf-8\"?>";

        private const string XML_ALL_START_TAG = "<bulkdata>";
        private const string XML_ALL_END_TAG = "</bulkdata>";

        private const string XML_UNIT_START_TAG = "\t<devices>";
        private const string XML_UNIT_END_TAG = "\t</devices>";

        private const string XML_MOTOR_START_TAG = "\t<motors>";
        private const string XML_MOTOR_END_TAG = "\t</motors>";

        /// <summary>
        /// The id attribute separates this main parameter block from the indirect block, which
        /// reuses the parameters element name; ReadFile selects each block by this id.
        /// </summary>
        private const string XML_PARAMETER_START_TAG = "\t<parameters id=\"parameter\" data_name=\"{0}\">";
        private const string XML_PARAMETER_END_TAG = "\t</parameters>";

        private const string XML_COMMAND_START_TAG = "\t<commands data_name=\"{0}\">";
        private const string XML_COMMAND_END_TAG = "\t</commands>";

        private const string XML_INDIRECT_START_TAG = "\t<parameters id=\"indirect\" data_name=\"{0}\">";
        private const string XML_INDIRECT_END_TAG = "\t</parameters>";

        private const string XML_FREECURVE_START_TAG = "\t<freecurves>";
        private const string XML_FREECURVE_END_TAG = "\t</freecurves>";

        /// <summary>
        /// Written inside the commands and indirect blocks. command_unit takes argument {0} and
        /// setting_unit takes {1}, the order in which GetUnitData passes them.
        /// </summary>
        private const string XML_UNITDATA = "<unit_data command_unit=\"{0}\" setting_unit=\"{1}\" />";

        private Usb.Usb usb;

        public BulkDataFileControl()
        {
            usb = Usb.Usb.GetUsbObjet();
        }

        /// <summary>
        /// バルクデータファイルを書き込みます。
        /// </summary>
        public void WriteFile(StreamWriter sw, GlobalVariableSet global, BulkData bulkData)
        {
            // Any exception during writing is passed on to the caller, and a failure may leave a
            // truncated file behind.
            try
            {
                var enc = new UTF8Encoding(false);
                sw.WriteLine(XML_HEADER);

                sw.WriteLine(XML_ALL_START_TAG);

                // The running assembly's version is stored so ReadFile can pass it on to the
                // parameter and program loaders; a file without it is read as version 0.0.0.9.
                var ver = Assembly.GetExecutingAssembly().GetName().Version.ToString();
                sw.WriteLine("\t<software_info version=\"" + ver + "\"/>");

                sw.WriteLine(XML_UNIT_START_TAG);
                // Each attribute comes from the global settings. A missing value turns into null
                // through ?., and string concatenation writes that as an empty attribute value.
                sw.WriteLine("\t\t<device " 
                + "series=\"" + global.GetValue(GlobalVariableSet.GlobalKeys.UnitSeriesN)?.ToString()
                + "\" " + "sub_series=\"" + global.GetValue(GlobalVariableSet.GlobalKeys.UnitSubSeriesN)?.ToString()
                + "\" " + "function=\"" + global.GetValue(GlobalVariableSet.GlobalKeys.UnitUnitN)?.ToString()
                + "\" " + "controler=\"" + global.GetValue(GlobalVariableSet.GlobalKeys.UnitControl)?.ToString()
                + "\" " + "input_v=\"" + global.GetValue(GlobalVariableSet.GlobalKeys.UnitInputV)?.ToString()
                + "\" " + "capacity=\"" + global.GetValue(GlobalVariableSet.GlobalKeys.UnitCapacity)?.ToString()
                + "\" />");
                 sw.WriteLine(XML_UNIT_END_TAG);

                sw.WriteLine(XML_MOTOR_START_TAG);
                sw.WriteLine("\t\t<motor " + "classification=\"" + global.GetValue(GlobalVariableSet.GlobalKeys.MotorSettingClass)?.ToString()
                + "\" " + "series=\"" + global.GetValue(GlobalVariableSet.GlobalKeys.MotorSettingSeries)?.ToString()
                + "\" " + "encoder=\"" + global.GetValue(GlobalVariableSet.GlobalKeys.MotorSettingEncoder)?.ToString()
                + "\" " + "type=\"" + global.GetValue(GlobalVariableSet.GlobalKeys.MotorSettingType)?.ToString()
                + "\" />");
                sw.WriteLine(XML_MOTOR_END_TAG);

                // パラメータの保存
                BulkParameter parameter = bulkData.Parameter;
                // GetDataName replaces a null or empty name with the localized untitled name, so
                // an unnamed parameter set is saved under that name.
                sw.WriteLine(string.Format(XML_PARAMETER_START_TAG, GetDataName(parameter.DataName)));
                var paraDs = parameter.DataSet;
                if (paraDs != null && paraDs.DataGridItemList != null)
                {
                    // The last argument is 2 here, against 0 in the parameter-only file, where the
                    // items sit directly under the root.
                    ParameterSettingWindow.WriteParameterToStream(paraDs, sw, 2);
                }
                sw.WriteLine(XML_PARAMETER_END_TAG);

                // プログラムの保存
                WriteFileProgram(sw, bulkData.Program);

                // オペレーションファイル間接指定方式データの保存
                WriteFileIndirectData(sw, bulkData.IndirectData);
                // Written after the three data blocks at the root level; ReadFile finds it
                // anywhere with //feedback_filter_setting_info.
                sw.WriteLine("\t<feedback_filter_setting_info value=\""
                    + bulkData.FBFilterSettingSelection.ToString() + "\" />");

                sw.WriteLine(XML_ALL_END_TAG);
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        /// <summary>
        /// バルクデータファイルを開きます。
        /// </summary>
        /// <param name="filePath">バルクデータファイルのパス</param>
        /// <param name="connection">デバイス接続情報</param>
        /// <param name="bulkData">読み込んだバルクデータ</param>
        public bool ReadFile(string filePath, ConnectingDevice connection, out BulkData bulkData)
        {
            // Stays null on every false return, so callers must check the result before using
            // bulkData.
            bulkData = null;

            XmlDocument xmlDoc = new XmlDocument();
            try
            {
                // A missing file or malformed XML makes Load throw, which is turned into a false
                // return here.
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
                // Only the first software_info element is used.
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

            // プログラムの読込み
            BulkProgram bulkProgram = ReadFileProgram(xmlDoc, version, bulkParameter.DataSet);
            // The parameter data set was passed in because a program without its own unit_data
            // takes its units from it, so the parameter part must be loaded first.
            if (bulkProgram == null)
            {
                return false;
            }
            
            // オペレーションファイル間接指定方式データの読込み
            BulkIndirectData bulkIndirectData = ReadFileIndirectData(xmlDoc);
            if (bulkIndirectData == null)
            {
                return false;
            }

            // 現在値コンペンセーションの読込み
            var filterNode = xmlDoc.SelectSingleNode("//feedback_filter_setting_info");
            int feedbackFilterSetting = 0;
            if (filterNode != null)
            {
                // If the attribute is missing or not an integer, TryParse leaves
                // feedbackFilterSetting at 0, the same value used when the element is absent.
                int.TryParse(((XmlElement)filterNode).GetAttribute("value"), out feedbackFilterSetting);
            }

            bulkData = new BulkData(bulkParameter, bulkProgram, bulkIndirectData, feedbackFilterSetting);
            return true;
        }

        /// <summary>
        /// Fills a new parameter window from the parameter elements of the id="parameter" block and
        /// takes its data set. Any exception, a rejected node list or a data set without grid items
        /// gives null, which ReadFile treats as failure. The window is closed in every case, while
        /// the data set it produced is kept.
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
        /// Loads every command element through a program window. Units come from the first
        /// commands/unit_data element when there is one. Otherwise they are derived from the
        /// parameter set's P161 items, and they are -1 if those items are missing. A thrown
        /// exception or a data set without grid items returns null.
        /// </summary>
        private static BulkProgram ReadFileProgram(XmlDocument xmlDoc, string softVersion, ParameterSettingDataSet parameterDs)
        {
            ProgramSettingDataSet programDataSet = null;
            ProgramSettingWindow programWindow = new ProgramSettingWindow();
            try
            {
                // GetElementsByTagName matches command elements at any depth, unlike the XPath
                // queries used for the other parts.
                XmlNodeList commandNodeList = xmlDoc.GetElementsByTagName("command");
                programWindow.OpenProgramFile(commandNodeList, softVersion, false, false);
                programDataSet = programWindow.GetDataSet() as ProgramSettingDataSet;
            }
            catch (Exception e)
            {
            }
            finally
            {
                programWindow.Close();
            }
            if (programDataSet == null || programDataSet.DataGridItemList == null)
            {
                return null;
            }

            int programUnitValue = -1;
            XmlNode unitDataNode = xmlDoc.SelectSingleNode("//commands/unit_data");
            if (unitDataNode != null)
            {
                programUnitValue = GetProgramUnitValue(unitDataNode);
            }
            else
            {
                programUnitValue = GetProgramUnitValue(parameterDs);
            }

            string name = GetDataName(xmlDoc.SelectSingleNode("//commands"));
            return new BulkProgram(programDataSet, name, programUnitValue);
        }

        /// <summary>
        /// Reads the units first and pushes them into the window. It then reads them back as the
        /// strings SetIndirectFileToDataSet needs before parsing the parameter elements of the
        /// id="indirect" block. The data set and the packed unit value are kept only when the
        /// status is 0; any other status or an exception returns null.
        /// </summary>
        private static BulkIndirectData ReadFileIndirectData(XmlDocument xmlDoc)
        {
            IndirectDataSettingDataSet indirectDataSet = null; // 戻り値用
            int unitValue = -1;
            // 処理用インスタンス
            IndirectDataSettingWindow indirectDataWindow = new IndirectDataSettingWindow();
            try
            {
                int settingUnit = 0;
                int commandUnit = 0;

                // オペレーションファイル間接指定方式データのファイルを読込み、
                // 単位系情報を取得
                XmlNodeList xmlNodeList = xmlDoc.SelectNodes("//parameters[@id=\"indirect\"]/parameter");
                // ユニットデータ重複対策
                XmlNode nodeUnitData = xmlDoc.SelectSingleNode("//parameters[@id=\"indirect\"]/unit_data");
                indirectDataWindow.GetFileUnit(xmlNodeList, nodeUnitData, out settingUnit, out commandUnit);
                indirectDataWindow.SetSettingUnitValue(settingUnit);
                indirectDataWindow.SetCommandUnitValue(commandUnit);

                // オペレーションファイル間接指定方式データを読み込み
                string curSettingUnit = indirectDataWindow.GetSettingUnit();
                string curCommandUnit = indirectDataWindow.GetCommandUnit();
                IndirectDataSettingDataSet indirectData = indirectDataWindow.GetDataSet() as IndirectDataSettingDataSet;
                int stat = indirectDataWindow.SetIndirectFileToDataSet(indirectData,
                                                                  xmlNodeList,
                                                                  "0.0.0.9",
                                                                  curSettingUnit,
                                                                  curCommandUnit,
                                                                  false,
                                                                  true);
                indirectDataWindow.UpdateSettingAndCommandUnit();
                indirectData.IsDirty = false;
                if (stat == 0)
                {
                    indirectDataSet = indirectDataWindow.GetDataSet() as IndirectDataSettingDataSet;
                    // Packs the command unit at the hundreds digit and the setting unit at the
                    // tens digit; command 1 and setting 2 give 120.
                    unitValue = GetUnitValue(commandUnit, 3, settingUnit, 2);
                }
            }
            catch (Exception e)
            {
            }
            finally
            {
                indirectDataWindow.Close();
            }
            if (indirectDataSet == null || indirectDataSet.DataGridItemList == null)
            {
                return null;
            }

            string name = GetDataName(xmlDoc.SelectSingleNode("//parameters[@id=\"indirect\"]"));
            return new BulkIndirectData(indirectDataSet, name, unitValue);
        }

        /// <summary>
        /// Reads data_name from the node with empty as the default, then applies the untitled-name
        /// fallback of the string overload.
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

        private static void WriteFileProgram(StreamWriter sw, BulkProgram bulkProgram)
        {
            sw.WriteLine(string.Format(XML_COMMAND_START_TAG, GetDataName(bulkProgram.DataName)));
            // 単位系データ
            string unit = GetUnitData(XML_UNITDATA, bulkProgram.UnitValue.ToString(), 2, 3);
            sw.WriteLine("\t\t" + unit);

            // プログラムデータ
            var programDs = bulkProgram.DataSet;
            if (programDs != null && programDs.DataGridItemList!=null)
            {
                foreach(ProgramSettingDataSet.CommandDataGridItem item in programDs.DataGridItemList)
                {
                    // Each command item produces its own XML element text, indented two tabs.
                    sw.WriteLine("\t\t" + item.GetXmlString());
                }
            }
            sw.WriteLine(XML_COMMAND_END_TAG);
        }

        private static void WriteFileIndirectData(StreamWriter sw, BulkIndirectData bulkIndirectData)
        {
            sw.WriteLine(string.Format(XML_INDIRECT_START_TAG, GetDataName(bulkIndirectData.DataName)));

            // 単位系データ
            string unit = GetUnitData(XML_UNITDATA, bulkIndirectData.UnitValue.ToString(), 2, 3);
            sw.WriteLine("\t\t" + unit);

            var indirectDs = bulkIndirectData.DataSet;
            if (indirectDs != null && indirectDs.DataGridItemList != null)
            {
                IndirectDataSettingWindow.WriteIndirectDataToStream(
                    indirectDs, sw, 2);
            }
            // A literal end tag with the same text as XML_INDIRECT_END_TAG.
            sw.WriteLine("\t</parameters>");
        }

        /// <summary>
        /// Takes the setting and command units out of the packed value text with ResolutValue, each
        /// at its own digit position. It then fills format with the command unit first and the
        /// setting unit second.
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

        private static int GetProgramUnitValue(XmlNode node)
        {
            if (node == null)
            {
                return -1;
            }

            int commandUnit = 0;
            // A missing attribute falls back to -1; if both fall back, GetUnitValue gives -100 -
            // 10 = -110.
            XmlReaderUtility.GetTargetAttribute(node, "command_unit", out commandUnit, -1);
            int settingUnit = 0;
            XmlReaderUtility.GetTargetAttribute(node, "setting_unit", out settingUnit, -1);
            return GetUnitValue(commandUnit, 3, settingUnit, 2);
        }

        private static int GetProgramUnitValue(ParameterSettingDataSet paramDs)
        {
            // Looks up two P161 grid items with 3 and 2 as the position arguments and packs their
            // OrgValue values as command and setting units. If either lookup gives null, the
            // result is -1.
            ParameterSettingDataSet.DataGridItem gridItem0 = paramDs.GetDataGridItem("P161", 3, 3);
            ParameterSettingDataSet.DataGridItem gridItem1 = paramDs.GetDataGridItem("P161", 2, 2);
            if (gridItem0 == null || gridItem1 == null)
            {
                return -1;
            }
            return GetUnitValue(
                (int)gridItem0.OrgValue, 3,
                (int)gridItem1.OrgValue, 2);
        }

        /// <summary>
        /// Places each unit at its digit position as 10^(digit-1) times the unit. With the digits 3
        /// and 2 used throughout, command 4 and setting 1 give 400 + 10 = 410. Math.Pow returns a
        /// double, which is cast back to int.
        /// </summary>
        private static int GetUnitValue(int commandUnit, int commandUnitDigit, int settingUnit, int settingUnitDigit)
        {
            return 0 + (int)Math.Pow(10, commandUnitDigit - 1) * commandUnit + (int)Math.Pow(10, settingUnitDigit - 1) * settingUnit;
        }


        /// <summary>
        /// Builds a default bulk data set from fresh settings windows. The program's units are
        /// taken from the default parameter set, and the feedback filter selection is 0.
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

            // プログラムの初期化
            BulkProgram bulkProgram = InitializeProgram(bulkParameter.DataSet);
            if (bulkProgram == null)
            {
                return false;
            }

            // オペレーションファイル間接指定方式データの初期化
            BulkIndirectData bulkIndirectData = InitializeIndirectData();
            if (bulkIndirectData == null)
            {
                return false;
            }

            bulkData = new BulkData(bulkParameter, bulkProgram, bulkIndirectData, 0);
            return true;
        }

        private static BulkIndirectData InitializeIndirectData()
        {
            int unitValue = -1;
            // 処理用インスタンス
            IndirectDataSettingWindow indirectDataWindow = new IndirectDataSettingWindow();
            IndirectDataSettingDataSet indirectDataSet = indirectDataWindow.GetDataSet() as IndirectDataSettingDataSet;
            // Empty data name and unit value -1; when saved, the empty name is written as the
            // localized untitled name.
            return new BulkIndirectData(indirectDataSet, "", unitValue);
        }

        private static BulkProgram InitializeProgram(ParameterSettingDataSet parameterSettingDataSet)
        {
            // 初期化
            ProgramSettingWindow programWindow = new ProgramSettingWindow();
            ProgramSettingDataSet programDataSet = programWindow.GetDataSet() as ProgramSettingDataSet;
            // Derived from the parameter set passed in, which InitializeBulkData creates first.
            int programUnitValue = GetProgramUnitValue(parameterSettingDataSet);
            return new BulkProgram(programDataSet, "", programUnitValue);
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

    }
}
