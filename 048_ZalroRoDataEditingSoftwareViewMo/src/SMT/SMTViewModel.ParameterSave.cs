/*
 * Saves the device's parameters to a compressed file when the user starts a save. ParaSave first
 * offers to write back the differing values reported by CheckROMRAMdiff, then asks for a target
 * path. It reads the device's long registers over USB in blocks of 15 and matches each register,
 * by its number, to rows of the parameter grid held by the parameter window's data set, turning
 * raw values into displayed values. SaveParameterFile then writes XML to a temporary file from
 * that grid, the motor settings from GetMotorSettingInfo, the feedback filter selection read
 * during ParaSave and the device status, and compresses it into the chosen path. The saving flag
 * and IsDirty are reset once a save attempt finishes reading or writing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using System.Windows;
using System.Xml;
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;
using ZalroRo.Application.Data;
using ZalroRo.Application.Usb;
using ZalroRo.Application.Windows;
using ZalroRo.Application.Windows.Device;
using ZalroRo.Application.Xml;
using ZalroRo.Common.Config;
using ZalroRo.Common.Mvvm.Interactivity.InteractionRequest;
using ZalroRo.Common.Utility;
using ZalroRo.Common.Xml;
using ZalroRo.DataEditingSoftware.ViewModels.OscTest;
using ZalroRo.Service.IOData;
using ZalroRo.Common.Data;
using ZalroRo.DeviceValue;
using UsbBase = ZalroRo.Application.Usb.Usb;
using DeviceStatus = ZalroRo.Application.Windows.Device.DeviceStatus;
using static ZalroRo.Application.Data.GlobalVariableSet;
using static ZalroRo.Application.Data.ParameterSettingDataSet;


namespace ZalroRo.DataEditingSoftware.ViewModels.SMT
{
    /// <summary>
    /// SMT_ViewModel
    /// </summary>
    /// <seealso cref="ZalroRo.DataEditingSoftware.ViewModels.ViewModelBase" />
    public partial class SMTViewModel : ViewModelBase
    {
        #region "GetROMRAM"

        /// <summary>
        /// save the ROMRAM file .smt
        /// </summary>
        private void ParaSave()
        {
            // Any exception in this block, including one from the writes after a Yes, shows the
            // connection error message and ends the save with nothing written to disk.
            try
            {
                var dicDifferenceValues = CheckROMRAMdiff();
                if (dicDifferenceValues != null)
                {
                    MessageBoxResult msgResult = ShowTaskModalMessage(SMT_SAVE_PARA_DIFF, SOFTWARE_NAME, MessageBoxButton.YesNoCancel, MessageBoxImage.Exclamation, MessageBoxResult.Cancel);

                    // Yes writes the differing values to the device before saving, No saves
                    // without writing them, and Cancel or closing the box ends the save.
                    if (msgResult == MessageBoxResult.Yes)
                    {
                        List<(int DevNo, int Value)> writeParametersList = GetWriteList(dicDifferenceValues, true, true);
                        WriteLongDatas(writeParametersList);
                        // The value written to the FBselectNum word is one more than FBselect,
                        // e.g. FBselect 0 is written as 1.
                        int FBselect_ = FBselect + 1;
                        usb.WriteWordData(UsbBase.DeviceTypes.IPD, FBselectNum, FBselect_);
                    }
                    else if (msgResult != MessageBoxResult.No)
                    {
                        return;
                    }
                }
            }
            catch //receive read data failed
            {
                System.Windows.MessageBox.Show(MESSAGE_CONNECT_ERROR, LanguageXmlSettings.SOFTWARE_NAME, MessageBoxButton.OK, MessageBoxImage.Hand);
                return;
            }
            // file and directory extension
            string fileExt = CreateExtension();
            // series of the save file name
            string modelType = GetGlobalKeyValue(GlobalVariableSet.GlobalKeys.SERIES) as string;
            // function of the save file name
            string function = GetGlobalKeyValue(GlobalVariableSet.GlobalKeys.FUNCTION) as string;
            //add stage value to save file name

            string stageValue = ResourceUtility.global.GetValue(GlobalKeys.STAGE) as string;
            // A non-empty stage gets a leading underscore so it joins the file name filter, e.g.
            // stage A becomes _A; an empty stage adds nothing.
            if (stageValue.Length > 0)
            {
                stageValue = "_" + stageValue;
            }

            SelectSaveFileNotification info = new SelectSaveFileNotification();
            info.DefaultExt = fileExt;
            // SAVE_FILTER_FORMAT receives series, function, extension and stage as format
            // arguments 0 to 3.
            info.Filter = string.Format(SAVE_FILTER_FORMAT, modelType, function, fileExt, stageValue);
            info.InitialDirectory = OscTestViewModel.CreateInitialDirecotyPath();
            info.RestoreDirectory = true;
            string filePath = "";

            // filePath is set only in the callback and only when the dialog is confirmed; the
            // empty-string check below relies on the callback having run by the time Raise
            // returns.
            this.saveFileRequest_.Raise(info, n =>
            {
                if (!info.Confirmed)
                {
                    return;
                }
                filePath = info.FileName;

            });


            //canceled by user
            if (filePath == string.Empty)
            {
                this.saving = false;
                return;
            }

            ///save current directory
            Settings.SetValue(@"currentdirectory", filePath.Replace(Path.GetFileName(filePath), ""), true);
            this.saving = true;


            // The parameter window is created once and reused, so its data set and grid rows
            // persist between saves; SaveParameterFile later reads the same grid through this
            // window.
            if (paramsWin == null)
            {
                this.paramsWin = new ParameterSettingWindow(this.Connection, false, false, false, false, false);
            }
            ParameterSettingDataSet dataSet = this.paramsWin.GetDataSet() as ParameterSettingDataSet;
            Dictionary<string, int> dicDeviveData = new Dictionary<string, int>();

            Dictionary<DataGridItem, string> dicErrorItems = new Dictionary<DataGridItem, string>();
            // One buffer of 15 values is reused for every block read, and its length sets the
            // block size.
            int[] deviceValues = new int[15];



            // CurrentItemIndex persists across registers so the grid is searched in one forward
            // pass; IsContinuedCheckOutOfRange makes the out-of-range question appear at most once
            // per save.
            int CurrentItemIndex = default;
            bool IsContinuedCheckOutOfRange = default;
            try
            {
                // Blocks start at index 0, 15, up to 990, so 67 blocks and 1005 values named R0 to
                // R2008. The block address is twice the start index and each name is twice the
                // value's overall index, e.g. the second value of the block at index 15 (address
                // 30) is named R32. Names never repeat, so Add never meets a duplicate key.
                for (int i = 0; i < 999; i += 15)
                {
                    usb.ReadLongData(UsbBase.DeviceTypes.IPD, i * 2, 15, deviceValues, Usb.AccessModeCheck.Monitor);

                    for (int j = 0; j < deviceValues.Length; j++)
                    {
                        string name = "R" + ((i + j) * 2).ToString();
                        int value = deviceValues[j];

                        dicDeviveData.Add(name, value);
                    }
                }
                // The feedback filter selection stored here is what SaveParameterFile writes into
                // the file, so this read must come before that call.
                FBFilterSettingSelection = usb.ReadWordData(UsbBase.DeviceTypes.IPD, FBselectNum, Usb.AccessModeCheck.Monitor);
                // For each register the grid is scanned from CurrentItemIndex for a row with the
                // same number after its leading letter, e.g. key R32 gives 32 and matches a row
                // whose DeviceNo is R32. A match leaves the index on that row, so rows must follow
                // the registers' ascending order; a register with no row runs the index to the end
                // and later registers then find nothing.
                foreach (var pair in dicDeviveData)
                {
                    int.TryParse(pair.Key.Substring(1), out int devNo1);
                    for (; CurrentItemIndex < dataSet.DataGridItemList.Count; CurrentItemIndex++)
                    {
                        int.TryParse(dataSet.DataGridItemList[CurrentItemIndex].DeviceNo.Substring(1), out int devNo2);
                        if (devNo2 == devNo1)
                        {
                            // ConvertDeviceDataToGridData fills the matched row and, for composite
                            // rows, each following row with the same DeviceNo; values it cannot
                            // map are added to dicErrorItems.
                            ConvertDeviceDataToGridData(dataSet.DataGridItemList, pair, CurrentItemIndex, dicErrorItems);

                            // On the first recorded error the user chooses: Yes keeps converting
                            // and later errors are no longer asked about; No abandons the save
                            // without writing a file and clears the saving and dirty flags.
                            if ((dicErrorItems.Count > 0) && !IsContinuedCheckOutOfRange)
                            {
                                IsContinuedCheckOutOfRange = true;
                                var id = "commonReceiveDataOutofRangeContinueQuestion";
                                var result = ShowTaskModalMessage(id, LanguageXmlSettings.SOFTWARE_NAME,
                                    MessageBoxButton.YesNo,
                                    MessageBoxImage.Exclamation);
                                if (result == MessageBoxResult.Yes)
                                {
                                    break;
                                }

                                this.saving = false;

                                dataSet.IsDirty = false;

                                return;
                            }
                            break;
                        }
                    }
                    // The dirty flag is cleared after each register so values filled in from the
                    // device leave the data set unmarked.
                    dataSet.IsDirty = false;
                }

                // The file is written only after every register has been read and converted.
                SaveParameterFile(filePath);
            }
            catch
            {
                // A read, conversion or save exception ends with the connection error message, and
                // the flags below are still reset.
                System.Windows.MessageBox.Show(MESSAGE_CONNECT_ERROR, LanguageXmlSettings.SOFTWARE_NAME, MessageBoxButton.OK, MessageBoxImage.Hand);
            }

            this.saving = false;
            dataSet.IsDirty = false;
        }

        /// <summary>create file extension</summary>
        private static string CreateExtension()
        {
            // The extension comes from the resource tables for the parameter file type with
            // automatic model and function, varied only by the classification held in the global
            // set.
            string classification = GlobalVariableSet.Instance.GetValue(GlobalKeys.CLASSIFICATION_EN) as String;
            ResourceUtility.FileType fileType = ResourceUtility.FileType.DAT_Parameter;

            return ResourceUtility.GetExtension(ResourceUtility.MODEL_TYPE_AUTO, ResourceUtility.FUNCTION_AUTO, fileType, classification, string.Empty, true);
        }
        /// <summary>
        /// Fills grid rows from one register value. A row with StartPos and EndPos both nonzero is
        /// composite: it and each following row with the same DeviceNo take their own part of the
        /// value through ResolutValue, and then get a caption or a precision-scaled number. Any
        /// other row takes the whole value as a scaled number, hex text, a plain number or a
        /// caption. Values that cannot be mapped are recorded in errorItemDic.
        /// </summary>
        private void ConvertDeviceDataToGridData(List<DataGridItem> ParameterItemList, KeyValuePair<string, int> pair, int firstIndex, Dictionary<DataGridItem, string> errorItemDic)
        {
            //get all setting item info;
            DataGridItem firstItem = ParameterItemList[firstIndex];

            //whether the item is a individual item or a composite item
            int startPos = firstItem.StartPos;
            // Both positions nonzero marks a composite row; a field position of 0 makes the row
            // individual.
            int endPos = firstItem.EndPos;

            //conversion procedure of composite item
            if (startPos != 0 && endPos != 0)
            {
                // j counts rows from firstIndex; the do loop converts at least the first row and
                // continues while the next row's DeviceNo equals the first row's.
                int j = default;
                string devNo1 = firstItem.DeviceNo;
                string devNo2;
                do
                {
                    DataGridItem dataGridItem = ParameterItemList[firstIndex + j];
                    // Each row decodes its own field, so rows sharing one DeviceNo show different
                    // parts of the same raw number.
                    int resolutValue = StringManipulations.ResolutValue(pair.Value.ToString(), dataGridItem.StartPos, dataGridItem.EndPos);

                    //if the candidate is not empty
                    if (!string.IsNullOrEmpty(dataGridItem.Candidate))
                    {
                        //logic setting
                        if (dataGridItem.SignalLogicBoundary != 0)
                        {
                            dataGridItem.SetSignalLogic(resolutValue);
                        }

                        //more than the signal logic boundary
                        if ((resolutValue >= dataGridItem.SignalLogicBoundary) && dataGridItem.SignalLogicBoundary != 0)
                        {
                            // Values at or above SignalLogicBoundary are shifted down by it and
                            // the caption gets a trailing '*', e.g. boundary 16 and field value 18
                            // show the caption for 2 followed by '*'. A caption that is not found
                            // gives just "*" and records the row as an error.
                            dataGridItem.Value = this.GetCoiceItem(dataGridItem, resolutValue - dataGridItem.SignalLogicBoundary, errorItemDic) + '*';
                        }
                        //under the signal logic boundary
                        else
                        {
                            // Below the boundary, or with no boundary, the caption replaces Value
                            // only when found; a failed lookup leaves the previous Value and
                            // records an error.
                            string value = this.GetCoiceItem(dataGridItem, resolutValue, errorItemDic);
                            if (value != "")
                            {
                                dataGridItem.Value = value;
                            }
                        }
                    }
                    else
                    {
                        double transFormValue;
                        // if there is resolution in XML file, need transform the value.
                        if (!string.IsNullOrEmpty(dataGridItem.Precision))
                        {
                            // Precision scales the field, e.g. precision 0.1 and field 25 give
                            // 2.5. A precision that does not parse returns at once, leaving this
                            // row and any remaining rows of the group unconverted.
                            if (!double.TryParse(dataGridItem.Precision, out double transFormPrecision)) { return; }
                            transFormValue = resolutValue * transFormPrecision;

                        }
                        else
                        {
                            transFormValue = resolutValue;
                        }
                        // SetDeviceValueToItem gets both the displayed text and the raw field
                        // value, plus the error dictionary for values it rejects.
                        ParameterSettingWindow.SetDeviceValueToItem(dataGridItem, transFormValue.ToString(), resolutValue, errorItemDic);
                    }
                    // This reads the item after the current one; at the end of the list the loop stops.
                    devNo2 = (firstIndex + j + 1 < ParameterItemList.Count)
                        ? ParameterItemList[firstIndex + j + 1].DeviceNo : null;
                    j++;
                }
                while (devNo1 == devNo2);
                // Composite rows never reach the individual-row code below.
                return;
            }

            //conversion procedure of individual item
            if (!string.IsNullOrEmpty(firstItem.Precision))
            {
                // Individual rows scale the whole register value, not a field of it.
                if (!double.TryParse(firstItem.Precision, out double transFormPrecision)) { return; }

                double transFormValue = pair.Value * transFormPrecision;
                ParameterSettingWindow.SetDeviceValueToItem(firstItem, transFormValue.ToString(), pair.Value, errorItemDic);
                return;
            }
            //set value of precision in hex
            else if (firstItem.ValueType == "hex")
            {
                // Hex rows show the value as uppercase hex without a prefix, e.g. 255 becomes FF
                // and -1 becomes FFFFFFFF. The row is updated only when the text differs, so an
                // unchanged value is not passed to SetDeviceValueToItem.
                string transFormValue = pair.Value.ToString("X");
                if (firstItem.Value != transFormValue)
                {
                    firstItem.Value = transFormValue;
                    ParameterSettingWindow.SetDeviceValueToItem(firstItem, transFormValue, pair.Value, errorItemDic);
                }
            }
            else if (firstItem.CandidatePairDic.Count == 0)
            {
                // Rows with no precision, no hex type and no candidates get the plain decimal
                // value.
                ParameterSettingWindow.SetDeviceValueToItem(firstItem, pair.Value.ToString(), pair.Value, errorItemDic);
            }
            //set value for candidateCollection setting
            if (firstItem.CandidatePairDic.Count != 0)
            {
                //logic setting
                if (firstItem.SignalLogicBoundary != 0)
                {
                    // Rows with candidates, including hex rows that have them, take the caption
                    // lookup with the same boundary rule as composite rows, applied to the whole
                    // register value.
                    firstItem.SetSignalLogic(pair.Value);
                }

                //more than the signal logic boundary
                if ((pair.Value >= firstItem.SignalLogicBoundary) && firstItem.SignalLogicBoundary != 0)
                {
                    firstItem.Value = this.GetCoiceItem(firstItem, pair.Value - firstItem.SignalLogicBoundary, errorItemDic) + '*';
                }
                //under the signal logic boundary
                else
                {
                    string value = this.GetCoiceItem(firstItem, pair.Value, errorItemDic);
                    if (value != "")
                    {
                        firstItem.Value = value;
                    }
                }
            }
        }
        /// <summary>
        /// Returns the caption for value, or an empty string when GetCandidateCaption does not
        /// report Success, in which case the item is added to errorItemDic with the value as text.
        /// Dictionary.Add throws when the same item is added twice; in ParaSave that exception ends
        /// in the connection error message.
        /// </summary>
        private string GetCoiceItem(DataGridItem item, int value, Dictionary<DataGridItem, string> errorItemDic)
        {
            string result = "";
            if (item.GetCandidateCaption(value, out string candidateValue, null, -1) != StringManipulations.CandidateResults.Success)
            {
                errorItemDic.Add(item, value.ToString());
            }
            else
            {
                result = candidateValue;
            }
            return result;
        }
        /// <summary>
        ///Save XML file
        /// </summary>
        private void SaveParameterFile(string filePath)
        {
            // Reads the same grid that ParaSave just filled, through the same parameter window.
            ParameterSettingDataSet dataSet = this.paramsWin.GetDataSet() as ParameterSettingDataSet;
            // sw and tempFilePath sit outside the try so the finally block can close the writer
            // and the compression step can find the temporary file.
            StreamWriter sw = null;
            string tempFilePath = "";

            try
            {
                // Get current device info
                string seriesEn = this.GetGlobalKeyValue(GlobalVariableSet.GlobalKeys.SUB_SERIES_EN) as string;
                // A key missing from the global set yields a boxed false from GetGlobalKeyValue,
                // which becomes null after the as string cast.
                string version = this.GetGlobalKeyValue(GlobalVariableSet.GlobalKeys.SERIES_VERSION) as string;
                string ouputCapacity = this.GetGlobalKeyValue(GlobalVariableSet.GlobalKeys.DISPLAY_CAPACITY) as string;
                string inputVoltage = this.GetGlobalKeyValue(GlobalVariableSet.GlobalKeys.DISPLAY_VOLTAGE) as string;
                string powerType = this.GetGlobalKeyValue(GlobalVariableSet.GlobalKeys.POWER_TYPE_EN) as string;
                string classification = this.GetGlobalKeyValue(GlobalVariableSet.GlobalKeys.CLASSIFICATION_EN) as string;
                string sjNo = this.GetGlobalKeyValue(GlobalVariableSet.GlobalKeys.SJ_NO) as string;
                string motorType = this.GetGlobalKeyValue(GlobalVariableSet.GlobalKeys.MOTOR_CLASSIFICATION_EN) as string;
                string modelType = this.GetGlobalKeyValue(GlobalVariableSet.GlobalKeys.SERIES_EN) as string;
                string functionEn = this.GetGlobalKeyValue(GlobalVariableSet.GlobalKeys.FUNCTION) as string;
                string motorNo = this.GetGlobalKeyValue(GlobalVariableSet.GlobalKeys.DEV_KEY) as string;

                // Get motor no
                foreach (DataGridItem item in dataSet.DataGridItemList)
                {
                    // The MOTOR_NO row holds the motor number read from the device. If the device
                    // key already contains it (a substring test, e.g. 10023 contains 23), the
                    // global values are kept. Otherwise the device information XML is narrowed to
                    // this model, and the first node whose motor number list includes the value
                    // supplies new serial and motor numbers.
                    if (item.ParameterNo == MOTOR_NO)
                    {
                        string parameterMotorNo = item.Value;
                        if (motorNo.Contains(parameterMotorNo))
                        {
                            break;
                        }

                        // Each filter returns a new list, so the filter order only changes how
                        // many nodes the later filters scan.
                        List<XmlNode> nodeList = this.GetDeviceInfoXmlNodeList();
                        nodeList = this.SearchedNodeListFrom(nodeList, XML_UNIT_SERIES_ENG, modelType);
                        nodeList = this.SearchedNodeListFrom(nodeList, XML_UNIT_SUB_SERIES_ENG, seriesEn);
                        nodeList = this.SearchedNodeListFrom(nodeList, XML_UNIT_FUNCTION_ENG, functionEn);
                        nodeList = this.SearchedNodeListFrom(nodeList, XML_UNIT_VERSION, version);
                        nodeList = this.SearchedNodeListFrom(nodeList, "input_v", inputVoltage);
                        nodeList = this.SearchedNodeListFrom(nodeList, XML_UNIT_OUTPUT_CAPACITY, ouputCapacity);
                        nodeList = this.SearchedNodeListFrom(nodeList, XML_UNIT_POWER_TYPE_ENG, powerType);
                        nodeList = this.GetXmlNodeListContainsValue(nodeList, XML_UNIT_MOTOR_NO, parameterMotorNo);
                        if (nodeList.Count > 0)
                        {
                            sjNo = LanguageXmlSettings.getTranslatedValue(nodeList[0].Attributes[XML_UNIT_SJ_NO]);
                            motorNo = LanguageXmlSettings.getTranslatedValue(nodeList[0].Attributes[XML_UNIT_MOTOR_NO]);
                        }
                        // Only the first MOTOR_NO row is examined.
                        break;
                    }
                }

                // Get motor info
                List<XmlNode> motorNodeList = this.GetMotorInfoXmlNodeList();
                // Motor information nodes are first limited to the device key stored under
                // KEY_DATA.
                string curDevKey = this.GetGlobalKeyValue(GlobalVariableSet.GlobalKeys.KEY_DATA) as string;
                motorNodeList = this.SearchedNodeListFrom(motorNodeList, XML_UNIT_DEVKEY, curDevKey);
                foreach (DataGridItem item in dataSet.DataGridItemList)
                {
                    if (item.ParameterNo == MOTOR_NO)//P000
                    {
                        string currentMotorNo = item.Value;
                        List<XmlNode> tempList = this.SearchedNodeListFrom(motorNodeList, XML_UNIT_MOTOR_NO, currentMotorNo);
                        // A motor number not contained in the current motorNo is treated as
                        // unknown even when nodes match it.
                        if (!motorNo.Contains(currentMotorNo))
                        {
                            tempList.Clear();
                        }
                        // Cannot get motor no, set to default value. IE special motor info.
                        if (tempList.Count == 0)
                        {
                            motorNodeList = this.SearchedNodeListFrom(motorNodeList, XML_UNIT_MOTOR_NO, "9999");
                            tempList = this.SearchedNodeListFrom(motorNodeList, XML_UNIT_MOTOR_NO, "999");
                            motorNodeList.AddRange(tempList);
                        }
                        // Has motor info
                        else
                        {
                            motorNodeList = tempList;
                        }
                        break;
                    }
                }
                // The remaining nodes are filtered by classification; the first node's type
                // attribute gives the motor type, and SPECIAL_MOTOR_STRING is used when none
                // remain.
                motorNodeList = this.SearchedNodeListFrom(motorNodeList, XML_MOTOR_CLASSIFICATION_ENG, classification);
                if (motorNodeList.Count > 0)
                {
                    motorType = LanguageXmlSettings.getTranslatedValue(motorNodeList[0].Attributes["type"]);
                }
                else
                {
                    motorType = SPECIAL_MOTOR_STRING;
                }

                if (!string.IsNullOrEmpty(seriesEn))
                {
                    seriesEn = string.Format("{0}=\"{1}\" ", XML_UNIT_SUB_SERIES_ENG, seriesEn);
                }
                if (!string.IsNullOrEmpty(version))
                {
                    version = string.Format("series_version=\"{0}\" ", version);
                }
                if (!string.IsNullOrEmpty(ouputCapacity))
                {
                    ouputCapacity = string.Format("{0}=\"{1}\" ", XML_UNIT_OUTPUT_CAPACITY, ouputCapacity);
                }
                if (!string.IsNullOrEmpty(inputVoltage))
                {
                    inputVoltage = string.Format("voltage=\"{0}\" ", inputVoltage);
                }
                if (!string.IsNullOrEmpty(powerType))
                {
                    powerType = string.Format("power_type=\"{0}\" ", powerType);
                }
                if (!string.IsNullOrEmpty(classification))
                {
                    classification = string.Format("classification=\"{0}\" ", classification);
                }
                if (!string.IsNullOrEmpty(sjNo))
                {
                    sjNo = string.Format("{0}=\"{1}\" ", XML_UNIT_SJ_NO, sjNo);
                }
                if (!string.IsNullOrEmpty(motorType))
                {
                    motorType = string.Format("motor_type=\"{0}\" ", XmlDocuments.ReplaceXmlString(motorType));
                }

                // UTF-8 without a byte order mark. The document goes to a temporary path first and
                // is compressed into filePath only after the writer closes without error.
                Encoding enc = new UTF8Encoding(false);
                tempFilePath = ArchiverUtility.GetTempSavePath(filePath);
                sw = new StreamWriter(tempFilePath, false, enc);
                sw.WriteLine(XML_HEADER);
                sw.WriteLine(XML_START_TAG);
                // The running assembly's version is recorded in the software_info element.
                string softVersion = Assembly.GetExecutingAssembly().GetName().Version.ToString();
                softVersion = "<software_info version=" + "\"" + softVersion + "\"" + "/>";
                sw.WriteLine(softVersion);
                // The file's element order is header, start tag, software_info, parameters,
                // device_motor_info, feedback_filter_setting_info, device status, then end tag.
                WriteParameterToStream(dataSet, sw, 0);
                sw.WriteLine(this.GetMotorSettingInfo());
                // FBFilterSettingSelection holds the value read in ParaSave before this method was
                // called.
                string FBFilterSetting = FBFilterSettingSelection.ToString();
                FBFilterSetting = "<feedback_filter_setting_info value=" + "\"" + FBFilterSetting + "\"" + "/>";
                sw.WriteLine(FBFilterSetting);
                // Get power info, skip if get power info error
                try
                {
                    // Device status is optional: a UsbException while reading it skips that
                    // element and the file is still completed; other exceptions go to the outer
                    // handlers.
                    DeviceStatus deviceStatus = new DeviceStatus(this.usb, ResourceUtility.global);
                    sw.WriteLine(deviceStatus.GetDeviceInfo());
                }
                catch (UsbException)
                {
                }
                sw.WriteLine(XML_END_TAG);


            }
            catch (ArgumentNullException)
            {
                // Any failure while gathering data or writing returns before compression, so no
                // archive is produced; the finally block still closes the writer.
                System.Windows.MessageBox.Show(COMMON_CANNOT_WRITE_FILE_ERROR, LanguageXmlSettings.SOFTWARE_NAME, MessageBoxButton.OK, MessageBoxImage.Hand);
                return;
            }
            catch
            {
                System.Windows.MessageBox.Show(COMMON_CANNOT_WRITE_FILE_ERROR, LanguageXmlSettings.SOFTWARE_NAME, MessageBoxButton.OK, MessageBoxImage.Hand);
                return;
            }
            finally
            {
                if (sw != null)
                {
                    sw.Close();
                }
            }

            try
            {
                // Compression runs once the file is written. A false result or an exception from
                // compression is reported to the user.
                if (!ArchiverUtility.CompressFileToZip(filePath, tempFilePath, true, false))
                {
                    System.Windows.MessageBox.Show(COMMON_CANNOT_WRITE_FILE_ERROR, LanguageXmlSettings.SOFTWARE_NAME, MessageBoxButton.OK, MessageBoxImage.Hand);
                }
            }
            catch
            {
                System.Windows.MessageBox.Show(COMMON_CANNOT_WRITE_FILE_ERROR, LanguageXmlSettings.SOFTWARE_NAME, MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }
        /// <summary>
        /// Returns the string or Boolean stored under key, or a boxed false when the key is absent
        /// or holds another type. Strings are detected by the declared value type and Booleans by
        /// the value's runtime type. A missing SJ_NO, for example, yields false, and a caller's as
        /// string cast turns that into null.
        /// </summary>
        public object GetGlobalKeyValue(GlobalVariableSet.GlobalKeys key)
        {
            object globalKeyValue = false;
            GlobalVariableSet global = GlobalVariableSet.Instance;
            if (global.Contains(key))
            {
                if (global.GetValueType(key) == typeof(string)) { globalKeyValue = global.GetValue(key) as string; }
                else if (global.GetValue(key).GetType() == typeof(Boolean)) { globalKeyValue = (Boolean)global.GetValue(key); }
            }
            return globalKeyValue;
        }
        private List<XmlNode> GetDeviceInfoXmlNodeList()
        {
            // Loads the common device information XML and copies its XML_DEVICE_TAG elements into
            // a List so the filters can return narrowed copies; the file is read again on every
            // call.
            string XmlFolder = GlobalVariableSet.getCommonDataRelativePath();
            string XmlFile = ResourceUtility.GetFileName(ResourceUtility.FileName.Setting, ResourceUtility.MODEL_TYPE_ALL, ResourceUtility.FUNCTION_ALL, ResourceUtility.FileType.STD_DeviceInformation, ResourceUtility.MOTORCLS_ALL, "", true);
            string filePath = Path.Combine(XmlFolder, XmlFile);
            XmlNodeList xmlNodeList = XmlDocuments.GetXmlDocument(filePath).GetElementsByTagName(XML_DEVICE_TAG);
            List<XmlNode> lstNode = new List<XmlNode>();
            foreach (XmlNode node in xmlNodeList)
            {
                lstNode.Add(node);
            }
            return lstNode;
        }
        private List<XmlNode> GetMotorInfoXmlNodeList()
        {
            // Same pattern as the device list, for XML_MOTOR_TAG elements of the motor information
            // file, also reloaded on every call.
            string XmlFolder = GlobalVariableSet.getCommonDataRelativePath();
            string XmlFile = ResourceUtility.GetFileName(ResourceUtility.FileName.Setting, ResourceUtility.MODEL_TYPE_ALL, ResourceUtility.FUNCTION_ALL, ResourceUtility.FileType.STD_MotorInformation, ResourceUtility.MOTORCLS_ALL, "", true);
            string filePath = Path.Combine(XmlFolder, XmlFile);
            XmlNodeList xmlNodeList = XmlDocuments.GetXmlDocument(filePath).GetElementsByTagName(XML_MOTOR_TAG);
            List<XmlNode> lstNode = new List<XmlNode>();
            foreach (XmlNode node in xmlNodeList)
            {
                lstNode.Add(node);
            }
            return lstNode;
        }
        private List<XmlNode> SearchedNodeListFrom(List<XmlNode> searchList, string attributeName, string attributeValue)
        {
            // Keeps, in their original order, the nodes whose translated attribute equals
            // attributeValue exactly; the input list is not changed and an empty input gives an
            // empty result.
            List<XmlNode> resultList = new List<XmlNode>();
            foreach (XmlNode node in searchList)
            {
                if (attributeValue == LanguageXmlSettings.getTranslatedValue(node.Attributes[attributeName]))
                {
                    resultList.Add(node);
                }
            }
            return resultList;
        }
        private List<XmlNode> GetXmlNodeListContainsValue(List<XmlNode> lstNode, string attr, string val)
        {
            List<XmlNode> result = new List<XmlNode>();
            foreach (XmlNode node in lstNode)
            {
                // The attribute holds several values separated by '|', e.g. 100|101|105 matches
                // 101 but not 10; the inner break adds each node at most once.
                var vals = node.Attributes[attr].Value.Split('|');
                foreach (string v in vals)
                {
                    if (v == val)
                    {
                        result.Add(node);
                        break;
                    }
                }
            }
            return result;
        }

        #endregion


        #region save para

        /// <summary>
        /// Get motor setting info
        /// </summary>
        /// <returns></returns>
        public string GetMotorSettingInfo()
        {
            // Builds one self-closing device_motor_info element from the global values and the
            // parameter store. Each value becomes an attribute only when non-empty, and a null
            // value adds nothing to the concatenation. With only series and function set, for
            // example, the result is <device_motor_info series_en="X" function="Y" />.
            GlobalVariableSet global = GlobalVariableSet.Instance;
            string seriesEn = global.GetValue(GlobalVariableSet.GlobalKeys.SERIES_EN) as string;
            string seriesEn2 = global.GetValue(GlobalVariableSet.GlobalKeys.SUB_SERIES_EN) as string;
            string function = global.GetValue(GlobalVariableSet.GlobalKeys.FUNCTION) as string;
            string version = global.GetValue(GlobalVariableSet.GlobalKeys.SERIES_VERSION) as string;
            string outputCapacity = global.GetValue(GlobalVariableSet.GlobalKeys.DISPLAY_CAPACITY) as string;
            string voltage = global.GetValue(GlobalVariableSet.GlobalKeys.DISPLAY_VOLTAGE) as string;
            string powerType = global.GetValue(GlobalVariableSet.GlobalKeys.POWER_TYPE_EN) as string;
            string motorNo = global.GetValue(GlobalVariableSet.GlobalKeys.MOTOR_NO) as string;
            // Check special motor
            if ("1" == global.GetValue(GlobalVariableSet.GlobalKeys.SPECIAL_MOTOR) as string)
            {
                motorNo = "19999";
            }
            string classification = global.GetValue(GlobalVariableSet.GlobalKeys.CLASSIFICATION_EN) as string;
            string sjNo = global.GetValue(GlobalVariableSet.GlobalKeys.SJ_NO) as string;
            string motorType = global.GetValue(GlobalVariableSet.GlobalKeys.MOTOR_CLASSIFICATION_EN) as string;

            // Encoder, scale, speed and pole values come from the parameter store by parameter
            // key, not from the register read done in ParaSave.
            string encoderVal = global.ParameterValuesInstance.GetValue(GlobalVariableSet.ParameterValues.ParameterKeys.P001);
            string encoderBits = global.ParameterValuesInstance.GetValue(GlobalVariableSet.ParameterValues.ParameterKeys.P061);
            string encoderResolutionType = global.ParameterValuesInstance.GetValue(GlobalVariableSet.ParameterValues.ParameterKeys.P066);
            string scaleResolution = global.ParameterValuesInstance.GetValue(GlobalVariableSet.ParameterValues.ParameterKeys.P062);
            string scaleInterval = global.ParameterValuesInstance.GetValue(GlobalVariableSet.ParameterValues.ParameterKeys.P063);
            string scalePulse = global.ParameterValuesInstance.GetValue(GlobalVariableSet.ParameterValues.ParameterKeys.P064);
            string scalePitch = global.ParameterValuesInstance.GetValue(GlobalVariableSet.ParameterValues.ParameterKeys.P065);
            string rotaryMaxSpeed = global.ParameterValuesInstance.GetValue(GlobalVariableSet.ParameterValues.ParameterKeys.P013);
            string pole = global.ParameterValuesInstance.GetValue(GlobalVariableSet.ParameterValues.ParameterKeys.P002);
            string poleOffset = global.ParameterValuesInstance.GetValue(GlobalVariableSet.ParameterValues.ParameterKeys.P069);

            if (!string.IsNullOrEmpty(seriesEn))
            {
                seriesEn = string.Format("series_en=\"{0}\" ", seriesEn);
            }
            if (!string.IsNullOrEmpty(seriesEn2))
            {
                seriesEn2 = string.Format("sub_series_en=\"{0}\" ", seriesEn2);
            }
            if (!string.IsNullOrEmpty(function))
            {
                function = string.Format("function=\"{0}\" ", function);
            }
            if (!string.IsNullOrEmpty(version))
            {
                version = string.Format("series_version=\"{0}\" ", version);
            }
            if (!string.IsNullOrEmpty(outputCapacity))
            {
                outputCapacity = string.Format("capacity=\"{0}\" ", outputCapacity);
            }
            if (!string.IsNullOrEmpty(voltage))
            {
                voltage = string.Format("voltage=\"{0}\" ", voltage);
            }
            if (!string.IsNullOrEmpty(powerType))
            {
                powerType = string.Format("power_type=\"{0}\" ", powerType);
            }
            if (!string.IsNullOrEmpty(motorNo))
            {
                motorNo = string.Format("motor_no=\"{0}\" ", motorNo);
            }
            if (!string.IsNullOrEmpty(classification))
            {
                classification = string.Format("classification=\"{0}\" ", classification);
            }
            if (!string.IsNullOrEmpty(sjNo))
            {
                sjNo = string.Format("sj_no=\"{0}\" ", sjNo);
            }
            if (!string.IsNullOrEmpty(motorType))
            {
                // Only the motor type goes through ReplaceXmlString; the other values are inserted
                // as they are.
                motorType = string.Format("motor_type=\"{0}\" ", XmlDocuments.ReplaceXmlString(motorType));
            }

            // Several attribute names differ from the variable names, e.g. scaleInterval is
            // written as scale_pitch, scalePitch as scale_set_radius and encoderBits as
            // encoder_resolution.
            if (!string.IsNullOrEmpty(encoderVal))
            {
                encoderVal = string.Format("encoder_val=\"{0}\" ", encoderVal);
            }
            if (!string.IsNullOrEmpty(encoderBits))
            {
                encoderBits = string.Format("encoder_resolution=\"{0}\" ", encoderBits);
            }
            if (!string.IsNullOrEmpty(encoderResolutionType))
            {
                encoderResolutionType = string.Format("encoder_input_direction=\"{0}\" ", encoderResolutionType);
            }
            if (!string.IsNullOrEmpty(scaleResolution))
            {
                scaleResolution = string.Format("scale_resolution=\"{0}\" ", scaleResolution);
            }
            if (!string.IsNullOrEmpty(scaleInterval))
            {
                scaleInterval = string.Format("scale_pitch=\"{0}\" ", scaleInterval);
            }
            if (!string.IsNullOrEmpty(scalePulse))
            {
                scalePulse = string.Format("scale_pitch_per_pulse=\"{0}\" ", scalePulse);
            }
            if (!string.IsNullOrEmpty(scalePitch))
            {
                scalePitch = string.Format("scale_set_radius=\"{0}\" ", scalePitch);
            }
            if (!string.IsNullOrEmpty(rotaryMaxSpeed))
            {
                rotaryMaxSpeed = string.Format("motor_max_speed=\"{0}\" ", rotaryMaxSpeed);
            }
            if (!string.IsNullOrEmpty(pole))
            {
                pole = string.Format("pole_sensor=\"{0}\" ", pole);
            }
            if (!string.IsNullOrEmpty(poleOffset))
            {
                poleOffset = string.Format("pole_sensor_offset=\"{0}\" ", poleOffset);
            }

            // Attribute order in the element follows this concatenation, and each attribute
            // carries its own trailing space.
            string result = "<device_motor_info "
                + seriesEn
                + seriesEn2
                + function
                + version
                + outputCapacity
                + voltage
                + powerType
                + motorNo
                + classification
                + sjNo
                + motorType
                + encoderVal
                + encoderBits
                + encoderResolutionType
                + scaleResolution
                + scaleInterval
                + scalePulse
                + scalePitch
                + rotaryMaxSpeed
                + pole
                + poleOffset
                + "/>";
            return result;
        }

        #endregion

    }
}
