/*
 * Fills and reads the parameter grid of the parameter setting window. It turns raw device words
 * into row values, loads parameter files from a spreadsheet or XML (falling back to older
 * formats), and builds the grid groups from the screen setting XML. It also stores the file name
 * on the device and checks that no other window blocks a send or receive. InitializeDataSet fixes
 * the order: ReadSettingFile, then the device status object, then the file filters and extension.
 * Next it calls OpenFile on STD_FILE_PATH to load default values, then switches the window to the
 * "no file" name. OnInitialized then fills the group combo box from the dataset's AllContent group
 * and registers the window with WindowManager.
 */
using Microsoft.Practices.Prism.Commands;
using ZalroRo.Application.Data;
using ZalroRo.Application.Data.Files;
using ZalroRo.Application.Data.Files.ParameterSetting;
using ZalroRo.Application.DeviceControls;
using ZalroRo.Application.Usb;
using ZalroRo.Application.Windows.Device;
using ZalroRo.Application.Windows.ViewModel;
using ZalroRo.Application.Xml;
using ZalroRo.Common.Controls;
using ZalroRo.Common.Data;
using ZalroRo.Common.Utility;
using ZalroRo.Common.Windows;
using ZalroRo.DeviceValue;
using ZalroRo.Service.IOData;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Markup;
using System.Xml;

namespace ZalroRo.Application.Windows
{
    public partial class ParameterSettingWindow : WindowBase, ICreateWithNewFile, IComponentConnector
    {
        /// <summary>
        /// Writes one device word (pair.Value) into the row at firstIndex and returns nothing;
        /// pair.Key is not read here. Rows whose StartPos and EndPos are both non-zero take a bit
        /// field of the word. Other rows take the whole word: scaled by Precision, shown as hex,
        /// shown as plain decimal, or mapped to a candidate caption. Each caption lookup that fails
        /// is recorded in errorItemDic by GetCoiceItem, and the row's Value is then left as it was.
        /// </summary>
        private void ConvertDeviceDataToGridData(List<ParameterSettingDataSet.DataGridItem> ParameterItemList, KeyValuePair<string, int> pair, int firstIndex, Dictionary<ParameterSettingDataSet.DataGridItem, string> errorItemDic)
        {
            double dVal = 0;
            string captionText = string.Empty;

            ParameterSettingDataSet.DataGridItem FirstItem = ParameterItemList[firstIndex];
            int sPos = FirstItem.StartPos;
            int ePos = FirstItem.EndPos;
            // Both positions must be non-zero to split the word; a row with StartPos 0 and EndPos
            // 3 takes the whole-word branch below.
            if ((sPos != 0) && (ePos != 0))
            {
                int offsetIndex = 0;
                string currentDevNo = FirstItem.DeviceNo;
                string devNo = FirstItem.DeviceNo;
                // The run walks forward while the next item has the same DeviceNo as the first, so
                // every row in one bit-split word is filled from one read. The look-ahead at
                // firstIndex + offsetIndex + 1 needs an item after the run; if the run reaches the
                // end of the list the loop stops there.
                do
                {
                    ParameterSettingDataSet.DataGridItem paraItem = ParameterItemList[firstIndex + offsetIndex];
                    // The word's decimal text and this row's own positions go to ResolutValue, so
                    // each row in the run gets its own slice of the same pair.Value.
                    int iValue = StringManipulations.ResolutValue(pair.Value.ToString(), paraItem.StartPos, paraItem.EndPos);

                    if (!string.IsNullOrEmpty(paraItem.Candidate))
                    {
                        // A non-zero SignalLogicBoundary marks rows whose raw value also carries a
                        // logic flag; SetSignalLogic gets the unreduced value.
                        if (paraItem.SignalLogicBoundary != 0)
                        {
                            paraItem.SetSignalLogic(iValue);
                        }

                        // Values at or above the boundary are shown as the caption of (value -
                        // boundary) plus "*". With boundary 16, a value of 18 shows caption 2 with
                        // "*", and a value of 5 shows caption 5 with no mark.
                        if (iValue >= paraItem.SignalLogicBoundary && paraItem.SignalLogicBoundary != 0)
                        {
                            paraItem.Value = GetCoiceItem(paraItem, iValue - paraItem.SignalLogicBoundary, errorItemDic) + "*";
                        }
                        else
                        {
                            captionText = GetCoiceItem(paraItem, iValue, errorItemDic);
                            // An empty caption means the lookup failed and was already recorded in
                            // errorItemDic, so the row keeps its previous Value.
                            if (captionText != "")
                            {
                                paraItem.Value = captionText;
                            }
                        }
                    }
                    else
                    {
                        if (!string.IsNullOrEmpty(paraItem.Precision))
                        {
                            double precision = 0;
                            // A Precision that does not parse ends the whole method, so rows later
                            // in the run are left unconverted.
                            if (double.TryParse(paraItem.Precision, out precision) == false)
                            {
                                return;
                            }

                            // For example, a field value of 125 with Precision "0.1" gives 12.5.
                            // The scaled text and the raw 125 both go to SetDeviceValueToItem.
                            dVal = iValue * precision;
                        }
                        else
                        {
                            dVal = iValue;
                        }
                        SetDeviceValueToItem(paraItem, dVal.ToString(), iValue, errorItemDic);
                    }

                    // The index check comes before the look-ahead, so a run that reaches the last
                    // row stops without reading past the list.
                    if (firstIndex + offsetIndex + 1 >= ParameterItemList.Count)
                    {
                        break;
                    }
                    // offsetIndex advances even when the next DeviceNo differs. The while test
                    // then ends the loop before that row is touched, and it is left for its own
                    // call.
                    devNo = ParameterItemList[firstIndex + offsetIndex + 1].DeviceNo;
                    ++offsetIndex;

                } while (currentDevNo == devNo);
            }
            else
            {
                // This branch returns right after scaling, so a row with a Precision never reaches
                // the candidate handling further down.
                if (!string.IsNullOrEmpty(FirstItem.Precision))
                {
                    double precision = 0;
                    if (double.TryParse(FirstItem.Precision, out precision) == false)
                    {
                        return;
                    }
                    dVal = pair.Value * precision;
                    SetDeviceValueToItem(FirstItem, dVal.ToString(), pair.Value, errorItemDic);
                    return;
                }
                else
                {
                    if (FirstItem.ValueType == "hex")
                    {
                        // "X" formats the word as uppercase hex with no prefix, so 255 becomes
                        // "FF"; the row is written only when that text differs from its current
                        // Value.
                        string hex16 = pair.Value.ToString("X");

                        if (FirstItem.Value != hex16)
                        {
                            FirstItem.Value = hex16;
                            SetDeviceValueToItem(FirstItem, hex16, pair.Value, errorItemDic);
                        }
                    }
                    else if (FirstItem.CandidatePairDic.Count == 0)
                    {
                        // Plain decimal text is written only for rows with no candidates; rows
                        // with candidates get their caption below instead.
                        SetDeviceValueToItem(FirstItem, pair.Value.ToString(), pair.Value, errorItemDic);
                    }
                }

                // Runs after the hex or decimal step for every whole-word row that has candidates,
                // so a hex row with candidates ends up showing its caption.
                if (FirstItem.CandidatePairDic.Count != 0)
                {
                    if (FirstItem.SignalLogicBoundary != 0)
                    {
                        FirstItem.SetSignalLogic(pair.Value);
                    }

                    // FBFilterSettingSelection is read again from the motor each time a whole-word
                    // candidate row is converted, before the caption is chosen.
                    FBFilterSettingSelection = usb.ReadWordData(Usb.Usb.DeviceTypes.ToMotor, 7518, Usb.Usb.AccessModeCheck.OnlySaveBind);

                    if (pair.Value >= FirstItem.SignalLogicBoundary && FirstItem.SignalLogicBoundary != 0)
                    {
                        // This is the same boundary rule as in the split branch: value minus
                        // boundary, caption, then "*". It returns so the plain caption below does
                        // not overwrite it.
                        FirstItem.Value = GetCoiceItem(FirstItem, pair.Value - FirstItem.SignalLogicBoundary, errorItemDic) + "*";
                        return;
                    }

                    captionText = GetCoiceItem(FirstItem, pair.Value, errorItemDic);
                    if (captionText != "")
                    {
                        FirstItem.Value = captionText;
                    }
                }
            }
        }
        /// <summary>
        /// Returns the candidate caption for value when GetCandidateCaption reports Success.
        /// Otherwise it returns "" and records item with the value's text in errorItemDic. Because
        /// Dictionary.Add is used, recording the same item twice in one dictionary throws
        /// ArgumentException.
        /// </summary>
        private string GetCoiceItem(ParameterSettingDataSet.DataGridItem item, int value,
            Dictionary<ParameterSettingDataSet.DataGridItem, string> errorItemDic)
        {
            string returnValue = "";
            string caption = string.Empty;
            var result = item.GetCandidateCaption(value, out caption);
            if (result == StringManipulations.CandidateResults.Success)
            {
                returnValue = caption;
                return returnValue;
            }
            else
            {
                errorItemDic.Add(item, value.ToString());
                return returnValue;
            }
        }
        /// <summary>
        /// Handles a connection error from the device task. It sets Stop on the event arguments and
        /// resets the read members right away. The UI work is queued onto the window's Dispatcher
        /// with BeginInvoke, so it runs after this method returns: closing the progress window,
        /// showing the USB error, releasing the communication state, setting messageFlg and
        /// re-enabling the progress owner.
        /// </summary>
        public void ReadTaskError(object sender, ZalroRo.DeviceControlTask.ConnectionErrorEventArgs args)
        {
            args.Stop = true;

            ResetReadMembar();

            this.Dispatcher.BeginInvoke(
                   new Action(() =>
                   {
                       progress.Close();
                       ShowTaskModalMessage(USB_ACCESS_ERROR, DIALOG_TITLE, 16u);

                       // Communication is released only after the user has been shown the error
                       // message.
                       ReleaseCommunicationState();

                       messageFlg = true;

                       progress.Owner.IsEnabled = true;
                   }
                  )
               );

        }

        /// <summary>
        /// Returns the text explaining why a send (0) or receive (1) is blocked, or "" when every
        /// checked window reports safe or the argument is any other value. Every check runs, so
        /// when several windows are unsafe the last one in the list wins. For example, if both the
        /// parameter and auto tuning windows are unsafe on a send, the result is
        /// CANT_SEND_AUTO_TUNING.
        /// </summary>
        private string ExclusiveCheck(byte send_receive_val)
        {
            string m_str = "";
            if (send_receive_val == 0)
            {
                if (!GlobalVariableSet.GetSafetyStatus(GlobalVariableSet.WindowType.ParameterSettingWindow))
                    m_str = CANT_SEND_PARAMETER;
                if (!GlobalVariableSet.GetSafetyStatus(GlobalVariableSet.WindowType.ProgramSettingWindow))
                    m_str = CANT_SEND_PROGRAM;
                if (!GlobalVariableSet.GetSafetyStatus(GlobalVariableSet.WindowType.IndirectDataSettingWindow))
                    m_str = CANT_SEND_INDIRECT;
                if (!GlobalVariableSet.GetSafetyStatus(GlobalVariableSet.WindowType.SetFreeCurvePatternWindow))
                    m_str = CANT_SEND_FREECURVE;
                if (!GlobalVariableSet.GetSafetyStatus(GlobalVariableSet.WindowType.BulkDataSendRecv))
                    m_str = CANT_SEND_BULKDATA;
                if (!GlobalVariableSet.GetSafetyStatus(GlobalVariableSet.WindowType.AutoTuningWindow))
                    m_str = CANT_SEND_AUTO_TUNING;
                if (!GlobalVariableSet.GetSafetyStatus(GlobalVariableSet.WindowType.AutoAdjustmentWindow))
                    m_str = CANT_SEND_AUTO_ADJUSTMENT;
            }
            else if (send_receive_val == 1)
            {
                // The receive list checks five window types; the auto tuning and auto adjustment
                // windows are only checked for a send.
                if (!GlobalVariableSet.GetSafetyStatus(GlobalVariableSet.WindowType.ParameterSettingWindow))
                    m_str = CANT_RECEIVE_PARAMETER;
                if (!GlobalVariableSet.GetSafetyStatus(GlobalVariableSet.WindowType.ProgramSettingWindow))
                    m_str = CANT_RECEIVE_PROGRAM;
                if (!GlobalVariableSet.GetSafetyStatus(GlobalVariableSet.WindowType.IndirectDataSettingWindow))
                    m_str = CANT_RECEIVE_INDIRECT;
                if (!GlobalVariableSet.GetSafetyStatus(GlobalVariableSet.WindowType.SetFreeCurvePatternWindow))
                    m_str = CANT_RECEIVE_FREECURVE;
                if (!GlobalVariableSet.GetSafetyStatus(GlobalVariableSet.WindowType.BulkDataSendRecv))
                    m_str = CANT_RECEIVE_BULKDATA;
            }
            return m_str;
        }

        /// <summary>
        /// Write the file name in Device Memory.
        /// </summary>
        private void SaveParameterNameToDevice()
        {
            try
            {
                // A non-empty filePath wins over fileName, so an opened file's real name is used
                // instead of the window's current name.
                string devFileName = fileName;
                if (!string.IsNullOrEmpty(filePath))
                {
                    devFileName = Path.GetFileName(filePath);
                }

                if (String.IsNullOrEmpty(devFileName))
                {
                    return;
                }

                // GetFileNameWithoutExtension removes everything from the last dot. The name
                // "motor1.prm_A", built by GetFileNameWithExtention from extension ".prm" and
                // suffix "_A", is stored as "motor1".
                string dataName = Path.GetFileNameWithoutExtension(devFileName);
                DeviceControlBase.Instance.SaveParameterName(dataName);

            }
            catch (ZalroRo.Common.Utility.ZalroRoException ex)
            {
                // Only ZalroRoException is caught here; its message key is looked up in the
                // language settings and formatted with PARAMETER.
                MessageBox.Show(String.Format(LanguageXmlSettings.getValue(ex.MessageKey), PARAMETER),VPH_COMMON_DIALOGTITLE, MessageBoxButton.OK, MessageBoxImage.Hand);

            }
        }


        /// <summary>
        /// Loads the file name from servo unit.
        /// </summary>
        public void LoadParameterNameFromDevice()
        {
            try
            {
                // This reverses SaveParameterNameToDevice: the stored bare name gets the extension
                // and suffix back, so "motor1" becomes "motor1.prm_A".
                string dev = DeviceControlBase.Instance.LoadParameterName();
                
                if (string.IsNullOrEmpty(dev))
                {
                    // A device with no stored name is shown under the FILE_TITLE_NONE title.
                    dev = this.FILE_TITLE_NONE;
                }
                dev = GetFileNameWithExtention(dev);
                // When the device name differs from the current one, filePath is cleared, so the
                // window is no longer tied to the file it had opened.
                if(this.fileName != dev)
                {
                    this.filePath = string.Empty;
                }

                this.fileName = dev;
                Title = WINDOW_TITLE + fileName;

            }
            catch (ZalroRo.Common.Utility.ZalroRoException ex)
            {
                MessageBox.Show(String.Format(LanguageXmlSettings.getValue(ex.MessageKey), PARAMETER), VPH_COMMON_DIALOGTITLE, MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }
        /// <summary>
        ///Get a extension added file name.
        /// </summary>
        /// <param name="fileNameWithoutExtention">extention of file name</param>
        /// <returns></returns>
        private string GetFileNameWithExtention(string fileNameWithoutExtention)
        {
            // Appends fileExt and then dataFileSuffix. With "motor1", ".prm" and "_A" the result
            // is "motor1.prm_A"; with an empty suffix it is "motor1.prm".
            return fileNameWithoutExtention + fileExt + dataFileSuffix;
        }

        void DataGridItem_SettingValueChanged(object sender, PropertyChangedEventArgs e)
        {
        }



        #region IOController Abstract Method
        /// <summary>
        /// Overriding method for creating the dataset data presented in DataGrid
        /// </summary>
        /// <returns>Dataset of the type ParameterSettingDataSet</returns>
        protected override DataSet CreateDataSetInstance()
        {
            return new ParameterSettingDataSet();
        }

        /// <summary>
        /// Initialize the controller dataset in the DataGrid with default values
        /// </summary>
        /// <param name="data">Instance of the dataset ParameterSettingDataSets</param>
        protected override void InitializeDataSet(DataSet data)
        {
            // The order below is required. Groups must be read before the grid is filled, and
            // OpenFile needs filePath, fileExt and the filters in place. A false result at either
            // check closes the window and stops initialisation.
            string reportType = "";
            string function = "";
            string docType = "";
            bool ret;
            ParameterSettingDataSet ds = this.Data as ParameterSettingDataSet;
            // This call is outside the try below, so an exception from reading the setting file
            // leaves this method.
            ret = ReadSettingFile();

            try
            {
                devSt_ = new Device.DeviceStatus(usb, @global);
            }
            catch (ZalroRo.Common.Utility.ZalroRoException ex)
            {
                MessageBox.Show(ex.MessageKey, DIALOG_TITLE, MessageBoxButton.OK, MessageBoxImage.Hand);
                // Only a DirectSetting exception closes the window; any other ZalroRoException
                // type is shown and initialisation goes on.
                if (ExceptionTypes.DirectSetting == ex.ExType)
                {
                    ret = false;
                }
            }

            if (!ret)
            {
                Close();
                return;
            }


            var modelType = GetGlobalKeyValue(GlobalVariableSet.GlobalKeys.ModelTypeTest) as string;
            var productFileName = GetGlobalKeyValue(GlobalVariableSet.GlobalKeys.ProductFileName) as string;
            dataFileSuffix = @global.GetValue(GlobalVariableSet.GlobalKeys.IskDataFileExt) as string;

            // A non-empty suffix gets a leading underscore, so "A" becomes "_A"; an empty one is
            // kept empty so names get no trailing "_".
            if (dataFileSuffix.Length > 0)
            {
                dataFileSuffix = "_" + dataFileSuffix;
            }

            // The extension depends on isMechatroLink3, and GetFileKind fills function, which the
            // filters and the file type checks below both use.
            var extension = CreateExtension(isMechatroLink3);
            ResourceUtility.GetFileKind(extension, ResourceUtility.TYPE_DAT, modelType, out reportType, out function, out docType);

            // Both file dialog filters are set here only for SERIES_ENG_VPH. The open filter also
            // lists the special parameter spreadsheet extension.
            if (modelType == SERIES_ENG_VPH)
            {
                saveFileFilter = string.Format(SAVE_FILTER_FORMAT, productFileName, function, extension, dataFileSuffix);
                openFileFilter = CreateOpenFileFilter(productFileName, function, extension, LanguageXmlSettings.getValue("SpecialParaExcelExtension"));
            }

            fileExt = '.' + extension;
            // This local shadows the field; assigning it to this.filePath points OpenFile at the
            // standard file, so the grid starts from its values.
            string filePath = STD_FILE_PATH;
            // NoFileName is the full default name, for example FILE_TITLE_NONE + ".prm" + "_A".
            ds.NoFileName = FILE_TITLE_NONE + fileExt + dataFileSuffix;
            this.fileExt = fileExt;
            this.filePath = filePath;

            ret = OpenFile();

            if (!ret)
            {
                Close();
                return;
            }

            try
            {
                // After the standard file is loaded, the title and name switch to the "no file"
                // name and filePath is cleared, so the standard file is not treated as the user's
                // file.
                Title = WINDOW_TITLE + GetFileNameWithExtention(FILE_TITLE_NONE);
                this.filePath = "";
                this.fileName = GetFileNameWithExtention(FILE_TITLE_NONE);
                ds.FileName = "";
                setDataGrid(true);
                foreach (ParameterSettingDataSet.DataGridItem item in ds.DataGridItemList)
                {
                    // isNewFile is passed to each row's global variable settings after setDataGrid
                    // has filled the grid.
                    setGlobalVariableSettings(item, isNewFile);
                }
                if (modelType == "VC2")
                {
                    if (!isMechatroLink3)
                    {
                        // For VC2 without MechatroLink3, four parameters are set from global keys.
                        // The two limit parameters are skipped when their key value is empty.
                        string wPButt = GetGlobalKeyValue(GlobalVariableSet.GlobalKeys.WPButt) as string;
                        SetParameterValue(wPButt, MOTOR_NO);
                        string wNButt = GetGlobalKeyValue(GlobalVariableSet.GlobalKeys.WNButt) as string;
                        SetParameterValue(wNButt, "P001");
                        string wPosiLimButt = GetGlobalKeyValue(GlobalVariableSet.GlobalKeys.WPosiLimButt) as string;
                        if (!string.IsNullOrEmpty(wPosiLimButt))
                        {
                            SetParameterValue(wPosiLimButt, "P010");
                        }
                        string wNegaLimButt = GetGlobalKeyValue(GlobalVariableSet.GlobalKeys.WNegaLimButt) as string;
                        if (!string.IsNullOrEmpty(wNegaLimButt))
                        {
                            SetParameterValue(wNegaLimButt, "P011");
                        }
                    }
                }
                else
                {
                    string wSubjunct = GetGlobalKeyValue(GlobalVariableSet.GlobalKeys.WPButt) as string;
                    SetParameterValue(wSubjunct, MOTOR_NO);
                }
                // Cleared last so the values written during setup do not count as unsaved changes.
                ds.IsDirty = false;
            }
            catch (Exception ex)
            {
                // Any failure while filling the grid is shown as the full exception text, and the
                // window stays open.
                MessageBox.Show(ex.ToString(), DIALOG_TITLE, MessageBoxButton.OK, MessageBoxImage.Hand);
            }
            // UTF-8 file format check
            if (modelType == "VC2")
            {
                this.extCheckModelType = modelType;
                this.extCheckFunction = function;
                // Only the VC2 branch clears the list before adding; the VPS and SERIES_ENG_VPH
                // branches add to what is already there.
                this.extCheckFileTypes.Clear();

                if (!isMechatroLink3)
                {
                    this.extCheckFileTypes.Add(ResourceUtility.FileType.DAT_Parameter);
                }
                else
                {
                    this.extCheckFileTypes.Add(ResourceUtility.FileType.DAT_M3Parameter);
                }
            }
            else if (modelType == "VPS")
            {
                this.extCheckModelType = modelType;
                this.extCheckFunction = function;
                this.extCheckFileTypes.Add(ResourceUtility.FileType.DAT_Parameter);
            }
            else if (modelType == SERIES_ENG_VPH)
            {
                this.extCheckModelType = modelType;
                this.extCheckFunction = function;
                this.extCheckFileTypes.Add(ResourceUtility.FileType.DAT_Parameter);
                // SERIES_ENG_VPH accepts both the normal and the special parameter file types.
                this.extCheckFileTypes.Add(ResourceUtility.FileType.DAT_Parameter_Special);
            }
        }

        /// <summary>
        /// Event handler called when the dataset has changed
        /// </summary>
        /// <param name="data">DataSet object</param>
        /// <param name="chgVar">Parameters from the caller</param>
        protected override void OnDataChanged(DataSet data, object chgVar)
        {
            // Do nothing
        }

        /// <summary>
        /// Event handler called when a control in the window has changed
        /// </summary>
        /// <param name="data">DataSet object</param>
        /// <param name="chgCtrl">The Control variable</param>
        protected override void OnControlChanged(DataSet data, System.Windows.Controls.Control chgCtrl)
        {
            // Do nothing
        }

        protected override string getExtWindowKey()
        {
            return "extCharForParameter";
        }
        #endregion


        #region IOController Abstract Properties and Methods
        /// <summary>
        /// Gets the VisibilityFile
        /// </summary>
        protected override Uri CtrlVisibilityFile
        {
            get { return new Uri(VISIBILITY_FILE, UriKind.Relative); }
        }

        /// <summary>
        /// Gets Function
        /// </summary>
        /// <returns>Constant of the qudra command for the parameter data</returns>
        protected override ResourceUtility.Function getFunction()
        {
            return ResourceUtility.Function.ALL;
        }

        /// <summary>
        /// Get File type in GUI
        /// </summary>
        /// <returns>Constant of the file type specific to the file</returns>
        protected override ResourceUtility.FileType getFileTypeGUI()
        {
            // Unlike the other file type getters, which return fixed values, this returns the
            // current value of the currentFileTypeGUI field.
            return currentFileTypeGUI;
        }

        /// <summary>
        /// Get File type in DAT
        /// </summary>
        /// <returns>Constant of the file type specific to the file</returns>
        protected override ResourceUtility.FileType getFileTypeDAT()
        {
            return ResourceUtility.FileType.DAT_Parameter;
        }

        /// <summary>
        /// Get File type in VIS file
        /// </summary>
        /// <returns>Constant of the file type specific to the file</returns>
        protected override ResourceUtility.FileType getFileTypeVIS()
        {
            return ResourceUtility.FileType.VIS_EditParameter;
        }

        /// <summary>
        /// Get File type in STD file
        /// </summary>
        /// <returns>Constant of the file type specific to the file</returns>
        protected override ResourceUtility.FileType getFileTypeSTD()
        {
            return ResourceUtility.FileType.STD_Parameter;
        }

        #endregion
        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
         
            SetControlVisibleFlag();
            ParameterSettingDataSet dataset = this.Data as ParameterSettingDataSet;
            // With no AllContent group the method returns here, so grid events, the
            // IsMechatroLink3 flag, the dirty reset and WindowManager registration are all
            // skipped.
            if (dataset.AllContent == null) { return; }
            foreach (var item in dataset.AllContent.ItemList)
            {
                this.groupComboBox.Items.Add(item.Caption);
                // SelectedIndex is set to 0 on every pass, so the first caption stays selected; it
                // is never set when AllContent has no items.
                this.groupComboBox.SelectedIndex = 0;
            }
            // The combo box is hidden when AllContent has at most one item, since there is nothing
            // to choose between.
            if (dataset.AllContent.ItemList.Count <= 1)
            {
                this.groupComboBox.Visibility = Visibility.Collapsed;
            }

            parameterSettingDataGrid.PreviewKeyDown += parameterSettingDataGrid_PreviewKeyDown;
            parameterSettingDataGrid.CurrentCellChanged += parameterSettingDataGrid_CurrentCellChanged;
            parameterSettingDataGrid.PreparingCellForEdit += parameterSettingDataGrid_PreparingCellForEdit;
            parameterSettingDataGrid.CellEditEnding += parameterSettingDataGrid_CellEditEnding;

            // The dataset gets the MechatroLink3 flag before the isNewFile rows are touched below.
            dataset.IsMechatroLink3 = isMechatroLink3;
            if (isNewFile)
            {
                foreach (ParameterSettingDataSet.DataGridItem item in dataset.DataGridItemList)
                {
                    item.Value = item.Value;
                }
            }

            (Data as ParameterSettingDataSet).IsDirty = false;
            // Take the serial number
            WindowManager.Instance.AddManagedWindow(WindowManager.Types.ParameterSetting, new WindowStatus(this), out serialNumber_);
        }
        /// <summary>
        /// Select prompt to input files of specified format
        /// </summary>
        /// <returns>importedFilePath[String]Imported file path</returns>
        public string SelectFile()
        {
            // Returns the chosen path, or null when the dialog is cancelled or CheckInputFile
            // rejects the file. selectFileFlg is set to true in every case, including a cancel.
            string importedFilePath = null;

            string fileName;
            string directoryPath;

            selectFileFlg = true;

            // File imported select dialogue
            System.Windows.Forms.OpenFileDialog importfileDialog = new System.Windows.Forms.OpenFileDialog();
            // The dialog starts in the last directory saved under "currentdirectory" in the
            // settings.
            importfileDialog.InitialDirectory = ZalroRo.Common.Config.Settings.GetValue("currentdirectory").ToString();
            importfileDialog.FileName = "";
            importfileDialog.DefaultExt = fileExt;
            importfileDialog.Filter = openFileFilter;
            importfileDialog.RestoreDirectory = true;

            // Sets the ImportFile path
            if (showFileDialog(importfileDialog) == System.Windows.Forms.DialogResult.OK)
            {
                // Check the specified file
                if (CheckInputFile(importfileDialog.FileName))
                {
                    importedFilePath = importfileDialog.FileName;
                    // For "C:\data\motor1.prm_A", the name is "motor1.prm_A" and Replace leaves
                    // "C:\data\", which is saved back as the current directory.
                    fileName = System.IO.Path.GetFileName(importedFilePath);
                    // Save the directory
                    directoryPath = importedFilePath.Replace(fileName, "");
                    ZalroRo.Common.Config.Settings.SetValue("currentdirectory", directoryPath, true);
                }
            }

            // Pass the set file path
            return importedFilePath;
        }

        /// <summary>
        /// File Set
        /// </summary>
        /// <param name="path">Path of file to be imported</param>
        public void SetFile(string path)
        {
            // Updates the path, name and title together but leaves selectFileFlg alone; the
            // two-argument overload sets it as well.
            filePath = path;
            fileName = System.IO.Path.GetFileName(path);
            Title = WINDOW_TITLE + fileName;
        }

        /// <summary>
        /// Set file Selection flag
        /// </summary>
        /// <param name="path">Path of file to be imported</param>
        /// <param name="selFileFlg">true:InitialReadValue read false:InitialDefaultValue read</param>
        public void SetFile(string path, bool selFileFlg)
        {
            SetFile(path);
            selectFileFlg = selFileFlg;
        }

        /// <summary>
        /// Import file
        /// </summary>
        /// <returns>Result of execution of file export[Boolean]true:Successful export false:Failed/Canceled export</returns>
        public bool OpenFile()
        {
            // Chooses the reader from the file extension: the special parameter extension goes to
            // the spreadsheet reader, anything else is parsed as XML. Any exception in either path
            // is logged and retried with an older reader chosen by model type. The result is false
            // when reading fails.
            bool imported = true;

            // Destiny of the import file content setting
            ParameterSettingDataSet importTo = this.Data as ParameterSettingDataSet;

            // Identify the latest file format
            XmlNodeList nodeList = null;

            try
            {
                // Get the extension
                string importedExtension = System.IO.Path.GetExtension(filePath).Substring(1);

                // Obtain the file extension of the special parameter
                string extension = @global.GetStringValue(GlobalVariableSet.GlobalKeys.ModelTypeTest);
                // The model type read just above is passed as the first argument here, even though
                // its variable is named extension.
                var speialParaExastension = ResourceUtility.GetExtension(extension, ResourceUtility.FUNCTION_ALL, ResourceUtility.FileType.DAT_Parameter_Special, ResourceUtility.MOTORCLS_ALL, string.Empty, true);
                if (importedExtension == speialParaExastension)
                {
                    // Instantiate excelData
                    var ecselData = new ExcelDataRead();
                    // ParameterNo
                    var paraNoList = new List<string>();
                    // Start pos
                    var startPosList = new List<int>();
                    // Set Value
                    var setValueList = new List<double>();

                    // File Open
                    imported = ecselData.Openxlsx(this.filePath, ref paraNoList, ref startPosList, ref setValueList);

                    if (!imported)
                    {
                        return false;
                    }
                    int i = 0;
                    bool IsCheck = false;
                    // The sheet entries are matched to grid rows in list order. Index i moves on
                    // only when a row's ParameterNo matches, and for non-candidate rows only when
                    // StartPos also matches. Once every entry has been used, IsCheck stops further
                    // matching, but setVariableSettings still runs for every row.
                    foreach (var data in importTo.DataGridItemList)
                    {
                        if (!IsCheck)
                        {
                            // Substitute a value to an array
                            if (data.ParameterNo == paraNoList[i])
                            {
                                // Determination of the choice item
                                if (data.CandidateValue == "")
                                {
                                    if (startPosList[i] == data.StartPos)
                                    {
                                        data.Value = setValueList[i++].ToString();
                                    }
                                }
                                else
                                {
                                    // Choice item
                                    data.Value = data.Candidate.Split('|')[(int)setValueList[i++]];
                                }
                            }

                            if (i == paraNoList.Count)
                            {
                                IsCheck = true;
                            }
                        }

                        setVariableSettings(data, true);
                    }
                }
                else
                {
                    // Get the xml file
                    string readText = File.ReadAllText(this.filePath);
                    // Runs of NUL characters with no word character right before or after them are
                    // removed before the text is parsed.
                    readText = System.Text.RegularExpressions.Regex.Replace(readText, "(?<!\\w)\\0+(?!\\w)", "");
                    XmlDocument xmlParameter = new XmlDocument();
                    // With no resolver, external entities and DTDs referenced by the file are not
                    // fetched while loading.
                    xmlParameter.XmlResolver = null;
                    xmlParameter.LoadXml(readText);

                    //----------------------------
                    // Write the xml to the gui
                    //----------------------------
                    nodeList = xmlParameter.GetElementsByTagName(XML_FEEDBACK_TAG);
                    if (nodeList.Count > 0)
                    {
                        // Only the first feedback element is read; SetNodeListToFeedBackSetting
                        // returns after it.
                        SetNodeListToFeedBackSetting(nodeList);
                    }


                    nodeList = xmlParameter.GetElementsByTagName("parameter");

                    // Without a file selection the nodes are applied without the file's version,
                    // so there is no old-format branch and no device info read.
                    if (!selectFileFlg)
                    {
                        // Write to the gui, without overwriting the program modification buffer
                        imported = SetNodeListToDataSet(nodeList);
                    }
                    else
                    {
                        string inport_version = "";

                        try
                        {
                            // A missing software_info node or version attribute throws here, and
                            // the catch below then reads the file in the old save format.
                            inport_version = LanguageXmlSettings.getTranslatedValue(xmlParameter.SelectSingleNode("parameters/software_info").Attributes["version"]);
                            // When VersionCheck returns 1 against FILE_VERSION_1, the file takes
                            // the old save format reader.
                            if (SoftManage.VersionCheck(inport_version, FILE_VERSION_1) == 1)
                            {
                                imported = SetOldSaveFile(nodeList);
                            }
                            else
                            {
                                imported = SetNodeListToDataSet(nodeList, inport_version, false);
                                if (imported)
                                {
                                    // Device info is read only after a successful new-format
                                    // import.
                                    GetParamertFileDeviceInfo(xmlParameter);
                                }
                            }
                        }
                        catch (Exception)
                        {
                            try
                            {
                                imported = SetOldSaveFile(nodeList);
                            }
                            catch
                            {
                                imported = false;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.ErrorException(LOG_EVENT_ID, ex);

                try
                {
                    // Read old format if, in principle, it's parse error
                    var modelType = GetGlobalKeyValue(GlobalVariableSet.GlobalKeys.ModelTypeTest) as string;
                    // The fallback depends on the model type: VC2 and VPS each have an
                    // older-format reader, and any other model shows a warning and returns false.
                    if (modelType == "VC2")
                    {
                        imported = SetOldFileToDataSet(filePath);
                    }
                    else if (modelType == "VPS")
                    {
                        imported = readVPSData(this.filePath);
                    }
                    else
                    {
                        imported = false;
                        MessageBox.Show(LanguageXmlSettings.getValue("commonNonParameterFileError") + this.filePath, DIALOG_TITLE, MessageBoxButton.OK, MessageBoxImage.Warning);
                    }
                }
                catch
                {
                    imported = false;
                }
            }


            return imported;
        }
        /// <summary>
        /// Only the first node is used. Its value attribute is parsed as an integer, and any
        /// non-integer text gives 0, so "3" gives 3 and "abc" gives 0. An empty node list leaves
        /// FBFilterSettingSelection unchanged.
        /// </summary>
        private void SetNodeListToFeedBackSetting(XmlNodeList nodeList)
        {
            foreach(XmlElement node in nodeList)
            {
                string sAttribute = node.GetAttribute(VALUE).ToString();
                int iValue = 0;
                if(int.TryParse(sAttribute, out iValue))
                {
                    FBFilterSettingSelection = iValue;
                }
                else
                {
                    FBFilterSettingSelection = 0;
                }
                return;
            }
        }

        public bool IsOpenFileByUpdate()
        {
            // Returns true only when the user confirms with OK; Cancel or closing the box returns
            // false.
            if (MessageBox.Show(PARAMETER_DATA_UPDATE_QUESTION_MESSAGE, DIALOG_TITLE, MessageBoxButton.OKCancel, MessageBoxImage.Asterisk) != MessageBoxResult.OK)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Upgrade import
        /// </summary>
        /// <returns>Result of execution of file export[Boolean]true:Successful export false:Failed/Canceled export</returns>
        public bool OpenFileByUpdate()
        {
            // The result starts as false when selectFileFlg is false, but the load below runs
            // either way.
            bool imported = true;
            if (!selectFileFlg)
            {
                imported = false;
            }

            // Destiny of the import file content setting
            ParameterSettingDataSet importTo = this.Data as ParameterSettingDataSet;
            VPHParameterSettingFile fileAccess = new VPHParameterSettingFile();
            // The loader is set to convert mode before Load fills the dataset in place.
            fileAccess.IsConvertMode = true;
            try
            {
                fileAccess.Load(this.filePath, importTo);
            }
            catch (ZalroRo.Common.Utility.ZalroRoException ex)
            {
                // Unspecified exceptions are shown as a warning and the current result is
                // returned; every other exception type is rethrown to the caller.
                if (ex.ExType == ExceptionTypes.Unspecified)
                {
                    // Show the error message
                    MessageBox.Show(string.Format(LanguageXmlSettings.getValue(ex.MessageKey), ex.Message), DIALOG_TITLE, MessageBoxButton.OK, MessageBoxImage.Warning);
                }
                else
                {
                    throw ex;
                }
            }
            return imported;
        }

        private void GetParamertFileDeviceInfo(XmlDocument xmlParameter)
        {
            // Search for the node group
            XmlNode node = xmlParameter.SelectSingleNode("parameters/device_info");

            // device_motor_info is tried when device_info is missing.
            if (node == null)
            {
                node = xmlParameter.SelectSingleNode("parameters/device_motor_info");
            }

            // Each recognised attribute is copied to its field after translation; attributes with
            // other names are ignored, and fields with no matching attribute keep their previous
            // values.
            foreach (System.Xml.XmlAttribute attribute in node.Attributes)
            {
                if (attribute.Name == XML_UNIT_SUB_SERIES_ENG)
                {
                    paramFileSubSeriesEng = LanguageXmlSettings.getTranslatedValue(attribute);
                }
                else if (attribute.Name == "series_version")
                {
                    paramFileSeriesVersion = LanguageXmlSettings.getTranslatedValue(attribute);
                }
                else if (attribute.Name == XML_UNIT_OUTPUT_CAPACITY)
                {
                    paramFileCapacity = LanguageXmlSettings.getTranslatedValue(attribute);
                }
                else if (attribute.Name == "voltage")
                {
                    paramFileVoltage = LanguageXmlSettings.getTranslatedValue(attribute);
                }
                else if (attribute.Name == "main_power_type")
                {
                    paramMainPowerType = LanguageXmlSettings.getTranslatedValue(attribute);
                }
                else if (attribute.Name == "classification")
                {
                    paramFileClassification = LanguageXmlSettings.getTranslatedValue(attribute);
                }
                else if (attribute.Name == XML_UNIT_SJ_NO)
                {
                    paramFileSj = LanguageXmlSettings.getTranslatedValue(attribute);
                }
                else if (attribute.Name == "motor_type")
                {
                    paramFileMotorTypeKey = LanguageXmlSettings.getTranslatedValue(attribute);
                }
            }
        }
        #region SettingFile

        /// <summary>
        /// Read Setting xml file.
        /// </summary>
        /// <returns>if success, return true, other case return false.</returns>
        private bool ReadSettingFile()
        {
            // Loads SCREEN_SETTING_FILE_PATH into configData_. For each group it builds a group
            // item with translated captions and hands it to SetParameterSettingGroup, then keeps
            // the electronic gear candidate list. It returns true whenever it gets to the end;
            // exceptions leave the method.
            ParameterSettingDataSet ds = this.Data as ParameterSettingDataSet;
            SettingFile accessor = new SettingFile();
            configData_ = new SettingFileData();
            accessor.Load(SCREEN_SETTING_FILE_PATH, ref configData_);
            foreach (GroupSettings groupSet in configData_.GroupSettingsList)
            {
                ParameterSettingGroupItem item = new ParameterSettingGroupItem();
                item.ItemList = new List<ParameterSettingItem>();
                item.GroupName = groupSet.CtrName;
                item.Caption = LanguageXmlSettings.getTranslatedValue(groupSet.Caption);
                foreach (GroupSetting setting in groupSet.GroupSettingList)
                {
                    ParameterSettingItem setItem = new ParameterSettingItem();
                    setItem.Caption = LanguageXmlSettings.getTranslatedValue(setting.Caption);
                    // Group is cast to uint and ParameterNo is copied unchanged, so a grid row can
                    // later be linked to its group entry.
                    setItem.Group = (uint)setting.Group;
                    setItem.ParameterNo = setting.ParameterNo;
                    item.ItemList.Add(setItem);
                }
                SetParameterSettingGroup(item);
            }
            unitElectricParameters_ = configData_.UnitEGearParameterCandidate.CandidateList;
            return true;
        }

        /// <summary>
        /// Set Parameter setting group to grid.
        /// </summary>
        /// <param name="item">set group item</param>
        private void SetParameterSettingGroup(ParameterSettingGroupItem item)
        {
            // Each group is routed to a dataset property by its control name. Unknown names are
            // dropped, and a repeated name replaces the group stored earlier.
            ParameterSettingDataSet ds = this.Data as ParameterSettingDataSet;
            switch (item.GroupName)
            {
                case "motorSettingRadioButton":
                    ds.MotorSetting = item;
                    break;
                case "adjustmentRadioButton":
                    ds.Adjustment = item;
                    break;
                case "ioSettingRadioButton":
                    ds.IoSetting = item;
                    break;
                case "movementSettingRadioButton":
                    ds.MovementSetting = item;
                    break;
                case "viewAndCommunicationRadioButton":
                    ds.ViewAndCommunication = item;
                    break;
                case "systemSettingRadioButton":
                    ds.SystemSetting = item;
                    break;
                case "exclusiveAndSpecialRadioButton":
                    ds.ExclusiveAndSpecial = item;
                    break;
                case "allContentsRadioButton":
                    ds.AllContent = item;
                    break;
                default:
                    break;
            }
        }
        #endregion
    }
}
