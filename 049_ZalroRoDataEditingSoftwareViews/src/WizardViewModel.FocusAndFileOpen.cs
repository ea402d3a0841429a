/*
 * Handles the wizard's field-level input and its drop-a-file parameter load. Focus-lost handlers
 * parse the bound text, either restoring the text saved before editing or clamping it, and then
 * write it back in a fixed format. Focus-got handlers fill one shared explanation title and body
 * from language settings. Button commands redraw the chart or copy computed values into fixed
 * device memory slots over USB. A dropped file is read into a fresh parameter data set, then P161
 * unit and decimal-place settings are pushed through a global store to every item that refers to
 * them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;
using ZalroRo.Application.Xml;
using ZalroRo.Common.Windows;
using ZalroRo.Application.Data;
using ZalroRo.DataEditingSoftware.ViewModels;
using ZalroRo.Common.Config;
using ZalroRo.Common.Data;
using ZalroRo.Application.Windows;
using ZalroRo.Common.Control.Parameter;
using ZalroRo.Application.Usb;
using System.Xml;
using System.Xml.Schema;
using System.Windows.Controls;
using ZalroRo.Common.Graph.Lib;

namespace ZalroRo.DataEditingSoftware.Views
{
    public partial class WizardViewModel : ViewModelBase
    {
        #region "ウィザードのView対応"
        /// <summary>
        /// Each command property builds its DelegateCommand on first read and returns the cached
        /// instance afterwards, so bindings that read the property more than once share one command
        /// object; the other command properties below follow the same pattern.
        /// </summary>
        public System.Windows.Input.ICommand LostFocusStoptimeCommand
        {
            get
            {
                if (this.LostFocusStoptimeCommand_ == null)
                {
                    this.LostFocusStoptimeCommand_ = new DelegateCommand(new Action(LostFocusStoptime));
                }
                return this.LostFocusStoptimeCommand_;
            }
        }

        /// <summary>
        /// Validates the stop time when its box loses focus: the text is scaled by 1000 and
        /// truncated to an integer, range-checked against stopminTime..maxTime in those scaled
        /// units, and written back with three decimals. Example: "1.2345" becomes 1234.5, then
        /// 1234, then "1.234".
        /// </summary>
        private void LostFocusStoptime()
        {
            string input = stoptimeTextBox;
            double double_output = 0;

            // Text that does not parse as a double is discarded, and the text saved before editing
            // comes back.
            if (double.TryParse(input, out double_output) == false)
            {
                stoptimeTextBox = prestoptimeText;
                return;
            }
            double_output = double_output * 1000;
            // The cast truncates toward zero, so the range check and the stored value both use the
            // truncated figure, not a rounded one.
            Int32 int32_temp = (Int32)double_output;
            // Both bounds are inclusive; a value outside them also restores the previous text
            // rather than clamping.
            if ((int32_temp < stopminTime) || (int32_temp > maxTime))
            {
                stoptimeTextBox = prestoptimeText;
                return;
            }
            // Dividing by 1000d keeps the result a double; integer division here would drop the
            // fractional part.
            double_output = int32_temp / 1000d;
            input = double_output.ToString("F3");
            stoptimeTextBox = input;
        }

        public System.Windows.Input.ICommand GotFocusSpeedTextCommand
        {
            get
            {
                if (this.GotFocusSpeedTextCommand_ == null)
                {
                    this.GotFocusSpeedTextCommand_ = new DelegateCommand(new Action(GotFocusSpeedText));
                }
                return this.GotFocusSpeedTextCommand_;
            }
        }
        /// <summary>
        /// Every GotFocus handler writes the same two explanation properties, so the panel always
        /// describes the field that gained focus last.
        /// </summary>
        private void GotFocusSpeedText()
        {
            ExplainSettingTitleTextBlock = LanguageXmlSettings.getValue("ObdeLorPositioningSpeed");
            ExplainSettingTextBlock = LanguageXmlSettings.getValue("WizardExplainMaxSpeed");
        }
        public System.Windows.Input.ICommand LostFocusSpeedNumCommand
        {
            get
            {
                if (this.LostFocusSpeedNumCommand_ == null)
                {
                    this.LostFocusSpeedNumCommand_ = new DelegateCommand(new Action(LostFocusSpeedNum));
                }
                return this.LostFocusSpeedNumCommand_;
            }
        }
        /// <summary>
        /// Unlike the stop time, the speed is clamped, not rejected: below zero becomes 0 and above
        /// PermitSpeedMax becomes PermitSpeedMax. Only a parse failure restores the previous text.
        /// After any parsed value, the network value, rotor-move check and update flag are
        /// refreshed, even if the text did not change.
        /// </summary>
        private void LostFocusSpeedNum()
        {
            double dbTemp = 0;

            if (Double.TryParse(speedTextBox, out dbTemp) == false)
            {
                speedTextBox = prespeedText;
                return;
            }
            // The decimal count comes from the command unit's power of ten. Example: CommandUnit
            // 0.01 gives Log10 = -2, Abs 2, so the format is "f2" and 3.456 is shown as "3.46".
            string v = "f" + Math.Abs(Math.Log10(CommandUnit));
            if (dbTemp < 0)
            {
                speedTextBox = (0).ToString(v);
            }
            else if (dbTemp > PermitSpeedMax)
            {
                speedTextBox = (PermitSpeedMax).ToString(v);
            }
            else
            {
                speedTextBox = (dbTemp).ToString(v);
            }
            // These three calls run in this order on every accepted edit, so the dependent values
            // are recomputed from the text written just above.
            networkvalueupdate();
            checkrotormove();
            SetUpdateflag();
        }
        public System.Windows.Input.ICommand GotFocusDeviationRangeCommand
        {
            get
            {
                if (this.GotFocusDeviationRangeCommand_ == null)
                {
                    this.GotFocusDeviationRangeCommand_ = new DelegateCommand(new Action(GotFocusDeviationRange));
                }
                return this.GotFocusDeviationRangeCommand_;
            }
        }
        private void GotFocusDeviationRange()
        {
            ExplainSettingTitleTextBlock = LanguageXmlSettings.getValue("WizardPositioningRange");
            ExplainSettingTextBlock = LanguageXmlSettings.getValue("WizardExplainDeviation");
        }
        public System.Windows.Input.ICommand LostFocusDeviationRangeCommand
        {
            get
            {
                if (this.LostFocusDeviationRangeCommand_ == null)
                {
                    this.LostFocusDeviationRangeCommand_ = new DelegateCommand(new Action(LostFocusDeviationRange));
                }
                return this.LostFocusDeviationRangeCommand_;
            }
        }
        /// <summary>
        /// Accepts only whole numbers in 0..max99999999 inclusive and restores the saved text
        /// otherwise. Rewriting through ToString normalises accepted input; for example "+007" or "
        /// 7 " both parse to 7 and are shown as "7".
        /// </summary>
        private void LostFocusDeviationRange()
        {
            string input = DeviationRangeTextBlock;
            int int_output = 0;

            if (int.TryParse(input, out int_output) == false)
            {
                DeviationRangeTextBlock = preDeviationRangeText;
                return;
            }
            if ((int_output < 0) || (int_output > max99999999))
            {
                DeviationRangeTextBlock = preDeviationRangeText;
                return;
            }
            input = int_output.ToString();
            DeviationRangeTextBlock = input;
        }
        public System.Windows.Input.ICommand GotFocusSshapeLevelCommand
        {
            get
            {
                if (this.GotFocusSshapeLevelCommand_ == null)
                {
                    this.GotFocusSshapeLevelCommand_ = new DelegateCommand(new Action(GotFocusSshapeLevel));
                }
                return this.GotFocusSshapeLevelCommand_;
            }
        }
        private void GotFocusSshapeLevel()
        {
            ExplainSettingTitleTextBlock = LanguageXmlSettings.getValue("NiEATSLevel");
            ExplainSettingTextBlock = LanguageXmlSettings.getValue("WizardExplainSpc");
        }
        public System.Windows.Input.ICommand LostFocusSshapeLevelCommand
        {
            get
            {
                if (this.LostFocusSshapeLevelCommand_ == null)
                {
                    this.LostFocusSshapeLevelCommand_ = new DelegateCommand(new Action(LostFocusSshapeLevel));
                }
                return this.LostFocusSshapeLevelCommand_;
            }
        }
        /// <summary>
        /// Accepts a level from 0.1 to 100 inclusive and shows it with one decimal. The range test
        /// uses the unrounded value, so 0.09 is rejected even though it would round to 0.1.
        /// Example: "5" becomes "5.0".
        /// </summary>
        private void LostFocusSshapeLevel()
        {
            string input = SshapeLevelTextBlock;
            double double_output = 0;

            if (double.TryParse(input, out double_output) == false)
            {
                SshapeLevelTextBlock = preSshapeLevelTextBlock_;
                return;
            }
            if ((double_output < 0.1) || (double_output > 100))
            {
                SshapeLevelTextBlock = preSshapeLevelTextBlock_;
                return;
            }
            input = double_output.ToString("f1");
            // The text is only rewritten when formatting changes it. The update flag is raised
            // only in that case, and only when the formatted text also differs from the value
            // saved before editing. So typing "5" over a saved "5.0" leaves the flag untouched.
            if (SshapeLevelTextBlock != input)
            {
                if(preSshapeLevelTextBlock_ != input)
                {
                    SetUpdateflag();
                }
                SshapeLevelTextBlock = input;
            }
        }
        public System.Windows.Input.ICommand GotFocusStopperCheckCommand
        {
            get
            {
                if (this.GotFocusStopperCheckCommand_ == null)
                {
                    this.GotFocusStopperCheckCommand_ = new DelegateCommand(new Action(GotFocusStopperCheck));
                }
                return this.GotFocusStopperCheckCommand_;
            }
        }
        /// <summary>
        /// The explanation embeds the stopper-check limit, rounded up to a whole number of command
        /// units and followed by the unit label. Example, with CommandUnit 0.01 and CommandUnitInv
        /// 100: 1.234 becomes 123.4, then 124 after Ceiling, then 1.24, shown as "1.24" in format
        /// "f2".
        /// </summary>
        private void GotFocusStopperCheck()
        {
            ExplainSettingTitleTextBlock = LanguageXmlSettings.getValue("ObdeLorCheckStopper");
            string v = "f" + Math.Abs(Math.Log10(CommandUnit));
            ExplainSettingTextBlock = string.Format(LanguageXmlSettings.getValue("WizardExplainStopperCheck_2"), (Math.Ceiling(PermitStopperCheck * CommandUnitInv) * CommandUnit).ToString(v), UnitMoveUnitTextbox);
        }
        public System.Windows.Input.ICommand ButtonUpdateChartCommand
        {
            get
            {
                if (this.ButtonUpdateChartCommand_ == null)
                {
                    this.ButtonUpdateChartCommand_ = new DelegateCommand(new Action(UpdateChart));
                }
                return this.ButtonUpdateChartCommand_;
            }
        }
        /// <summary>
        /// Clears the pending-update flag and colour every time. The redraw request, the hidden
        /// graph view and the disabled update button apply only when checkmovetime returns true.
        /// firstdraw is cleared in both cases.
        /// </summary>
        private void UpdateChart()
        {
            NiEATlog = "UpdateChart";
            graphupdateflag = false;
            GraphUpdateColor = false;
            if (checkmovetime())
            {
                PositioningGraphRedraw = true;
                PositioningGraphView = false;
                GraphUpdateEnable = false;
            }
            firstdraw = false;
        }
        public System.Windows.Input.ICommand ButtonParaWriteCommand
        {
            get
            {
                if (this.ButtonParaWriteCommand_ == null)
                {
                    this.ButtonParaWriteCommand_ = new DelegateCommand(new Action(CheckWriteROM));
                }
                return this.ButtonParaWriteCommand_;
            }
        }
        /// <summary>
        /// Writes only after the user confirms. A serial-number mismatch disables the write button
        /// and leaves quietly. Any exception from the serial check or the write shows the USB error
        /// and leaves all write flags as they were. Only a full success clears the pending-write
        /// state and marks the parameters as written.
        /// </summary>
        private void CheckWriteROM() {
            NiEATlog = "CheckWriteROM";
            MessageBoxResult result = ShowTaskModalMessage(LanguageXmlSettings.getValue("WizardWriteParadatas"), VPH_COMMON_DIALOGTITLE, MessageBoxButton.YesNo, MessageBoxImage.Question);
            if (result == MessageBoxResult.Yes)
            {
               try
                {
                    if (CheckSerialNum() == false)
                    {
                        WriteParaEnable = false;
                        return;
                    }
                    WriteParameter();
                    NiEATlog = "CheckWriteROM Wrote";
                }
                catch
                {
                    NiEATlog = "CheckWriteROM USBError";
                    ShowTaskModalMessage(USB_OPEN_ERROR, VPH_COMMON_DIALOGTITLE, MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }
                // Reached only when WriteParameter returned without throwing; the flags below stop
                // a second write until something sets them again.
                var vhpData = ObdeLorData.Instance;
                ParameterWriteflag = false;
                ParameterWriteColor = false;
                WriteParaEnable = false;
                WroteParameters = true;
                ResultReferenceTextBox = LanguageXmlSettings.getValue("WizardWrotePara");
            }
            else
            {
                NiEATlog = "CheckWriteROM Cancel";
            }
            return;
        }

        #region パラメータ書き込み
        //パラメータ書き込み
        private void WriteParameter()
        {
            /// **   オートチューニングに関する決め打ち対応  ---- BEGIN   20171129 **/
            usb.WriteLongData(Usb.DeviceTypes.emMemory, 422, usb.ReadLongData(Usb.DeviceTypes.emMemory, P211Devicenum));    //P211
            // Each line reads a value from device memory at a per-parameter address and writes it
            // straight to a fixed memory address, in the order shown. A read or write failure
            // throws out to the caller, and the copies already made before it stay in device
            // memory.
            usb.WriteLongData(Usb.DeviceTypes.emMemory, 428, usb.ReadLongData(Usb.DeviceTypes.emMemory, P214Devicenum));    //P214
            usb.WriteLongData(Usb.DeviceTypes.emMemory, 430, usb.ReadLongData(Usb.DeviceTypes.emMemory, P215Devicenum));    //P215
            usb.WriteLongData(Usb.DeviceTypes.emMemory, 438, usb.ReadLongData(Usb.DeviceTypes.emMemory, P219Devicenum));    //P219
            usb.WriteLongData(Usb.DeviceTypes.emMemory, 440, usb.ReadLongData(Usb.DeviceTypes.emMemory, P220Devicenum));    //P220
            usb.WriteLongData(Usb.DeviceTypes.emMemory, 450, usb.ReadLongData(Usb.DeviceTypes.emMemory, P225Devicenum));    //P225
            usb.WriteLongData(Usb.DeviceTypes.emMemory, 452, usb.ReadLongData(Usb.DeviceTypes.emMemory, P226Devicenum));    //P226
            usb.WriteLongData(Usb.DeviceTypes.emMemory, 458, usb.ReadLongData(Usb.DeviceTypes.emMemory, P229Devicenum));    //P229
            usb.WriteLongData(Usb.DeviceTypes.emMemory, 462, usb.ReadLongData(Usb.DeviceTypes.emMemory, P231Devicenum));    //P231
            usb.WriteLongData(Usb.DeviceTypes.emMemory, 464, usb.ReadLongData(Usb.DeviceTypes.emMemory, P232Devicenum));    //P232
            usb.WriteLongData(Usb.DeviceTypes.emMemory, 466, usb.ReadLongData(Usb.DeviceTypes.emMemory, P233Devicenum));    //P233
            usb.WriteLongData(Usb.DeviceTypes.emMemory, 660, usb.ReadLongData(Usb.DeviceTypes.emMemory, P330Devicenum));    //P330
            usb.WriteLongData(Usb.DeviceTypes.emMemory, 662, usb.ReadLongData(Usb.DeviceTypes.emMemory, P331Devicenum));    //P331
            usb.WriteLongData(Usb.DeviceTypes.emMemory, 664, usb.ReadLongData(Usb.DeviceTypes.emMemory, P332Devicenum));    //P332
            usb.WriteLongData(Usb.DeviceTypes.emMemory, 666, usb.ReadLongData(Usb.DeviceTypes.emMemory, P333Devicenum));    //P333
            usb.WriteLongData(Usb.DeviceTypes.emMemory, 668, usb.ReadLongData(Usb.DeviceTypes.emMemory, P334Devicenum));    //P334
            usb.WriteLongData(Usb.DeviceTypes.emMemory, 684, usb.ReadLongData(Usb.DeviceTypes.emMemory, P342Devicenum));    //P342
            usb.WriteLongData(Usb.DeviceTypes.emMemory, 1040, usb.ReadLongData(Usb.DeviceTypes.emMemory, P520Devicenum));   //P520
            usb.WriteLongData(Usb.DeviceTypes.emMemory, 1042, usb.ReadLongData(Usb.DeviceTypes.emMemory, P521Devicenum));   //P521
            usb.WriteLongData(Usb.DeviceTypes.emMemory, 1044, usb.ReadLongData(Usb.DeviceTypes.emMemory, P522Devicenum));   //P522
            usb.WriteLongData(Usb.DeviceTypes.emMemory, 358, usb.ReadLongData(Usb.DeviceTypes.emMemory, P179Devicenum));   //P179

            // The switch type decides which fixed address receives the P522 value; "HA" and "HC"
            // use one slot and every other type uses the other.
            if (SwitchType == "HA" || SwitchType == "HC")
            {
                // S_curveの設定はNiEATが作成したパラメータをそのまま書き込む
                usb.WriteLongData(Usb.DeviceTypes.emMemory, 940, usb.ReadLongData(Usb.DeviceTypes.emMemory, P522Devicenum));
            }
            else
            {
                // S_curveの設定はNiEATが作成したパラメータをそのまま書き込む
                usb.WriteLongData(Usb.DeviceTypes.emMemory, 1646, usb.ReadLongData(Usb.DeviceTypes.emMemory, P522Devicenum));
            }
             // This copy runs after either branch, so it is always the last write.
             usb.WriteLongData(Usb.DeviceTypes.emMemory, 1306, usb.ReadLongData(Usb.DeviceTypes.emMemory, P653Devicenum));  //P653

            /// **   オートチューニングに関する決め打ち対応  ---- END    20171129 **/
         }
        #endregion

        /// <summary>
        /// Loads a dropped parameter file and sends it to the device. Progress moves 5, 15, 20 as
        /// the file is read, checked and written. Each failure path sets progress back to 0 and
        /// re-enables the wizard controls, so a new drop can be tried.
        /// </summary>
        protected override void OnDropFile(string dropFile)
        {
            NiEATlog = "OnDropFile";

            // The device is checked before any control is disabled, so this early return has
            // nothing to restore.
            if (usb.CheckDevice() == false)
            {
                ShowTaskModalMessage(USB_OPEN_ERROR, VPH_COMMON_DIALOGTITLE, MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }
            // Controls are disabled from here on so the user cannot start, go back or close while
            // the file is being read and written.
            SpecialParaEnable(false);
            SpecialParafilepath = dropFile;
            String fileExtension;
            try
            {
                // GetExtension returns "" for a path without an extension, such as a dropped
                // folder, and Substring(1) then throws. The catch treats that as a wrong file
                // type. Example: "name.abc" gives ".abc" and then "abc".
                fileExtension = System.IO.Path.GetExtension(dropFile).Substring(1);
            }
            catch
            {
                NiEATlog = "OnDropFile FolderDrop Error";
                string message = string.Format(LanguageXmlSettings.getValue("commonInputFileTypeErrorMessage"), SpecialParafilepath);
                ShowTaskModalMessage(message, VPH_COMMON_DIALOGTITLE, MessageBoxButton.OK, MessageBoxImage.Warning);
                SpecialProgress = 0;
                SpecialParafilepath = "";
                SpecialParaEnable(true);
                return;
            }

            // GetGlobalKeyValue returns a boxed false for a missing key, so the "as String" casts
            // turn a missing value into null.
            var motorName = GetGlobalKeyValue(GlobalVariableSet.GlobalKeys.MOTOR_NAME) as String;
            var motorType = GetGlobalKeyValue(GlobalVariableSet.GlobalKeys.MOTOR_TYPE) as String;
            // The two accepted extensions are compared with ordinal, case-sensitive string
            // equality, so a file whose extension differs only in letter case falls into the
            // unknown-type branch.
            var fileType = ResourceUtility.GetExtension(motorName, ResourceUtility.FUNCTION_AUTO, ResourceUtility.FileType.TYPE_NETWORKDB, motorType, "", true);
            var fileType_xlsx = ResourceUtility.GetExtension(motorName, ResourceUtility.FUNCTION_ALL, ResourceUtility.FileType.TYPE_TUNING_DATA, ResourceUtility.MOTORCLS_ALL, "", true);

            if (fileExtension == fileType)
            {
                SpecialProgress = 5;
                // A failed read clears both grid lists, because OpenFile has already replaced
                // dataSet with a fresh one before parsing.
                if (OpenFile(dropFile) == false)
                {
                    dataSet.DataGridItemList = null;
                    dataSet.DataGridViewList = null;
                    SpecialParaEnable(true);
                    NiEATlog = "OnDropFile OpenFile Error" + fileExtension;
                    ShowTaskModalMessage(LanguageXmlSettings.getValue("commonOpenFileError"), VPH_COMMON_DIALOGTITLE, MessageBoxButton.OK, MessageBoxImage.Warning);
                    SpecialProgress = 0;
                    return;
                }
            }
            else if (fileExtension == fileType_xlsx)
            {
                // Same handling as the first branch, but for the spreadsheet tuning-data format.
                SpecialProgress = 5;
                if (OpenFileExcel(dropFile) == false)
                {
                    dataSet.DataGridItemList = null;
                    dataSet.DataGridViewList = null;
                    SpecialParaEnable(true);
                    NiEATlog = "OnDropFile OpenFile Error" + fileExtension;
                    ShowTaskModalMessage(LanguageXmlSettings.getValue("commonOpenFileError"), VPH_COMMON_DIALOGTITLE, MessageBoxButton.OK, MessageBoxImage.Warning);
                    SpecialProgress = 0;
                    return;
                }
            }
            else
            {
                // Unknown extensions also forget the stored path so later steps do not pick it up.
                NiEATlog = "OnDropFile EXTENSION Error" + fileExtension;
                string message = string.Format(LanguageXmlSettings.getValue("commonInputFileTypeErrorMessage"), SpecialParafilepath);
                ShowTaskModalMessage(message, VPH_COMMON_DIALOGTITLE, MessageBoxButton.OK, MessageBoxImage.Warning);
                SpecialProgress = 0;
                SpecialParafilepath = "";
                SpecialParaEnable(true);
                return;
            }

            SpecialProgress = 15;
            // If the special-parameter check fails, the loaded grid data is dropped and the
            // controls come back.
            if (CheckSpecialPara() == false)
            {
                dataSet.DataGridItemList = null;
                dataSet.DataGridViewList = null;
                NiEATlog = "OnDropFile CheckSpecialPara Error";
                SpecialProgress = 0;
                SpecialParaEnable(true);
                return;
            }

            // The feedback filter is set on the device before the parameter write: a request word
            // goes to the main device, then the setting goes to memory. Any USB exception aborts
            // the load.
            try
            {
                //FBﾌｨﾙﾀ設定
                /// **   オートチューニングに関する決め打ち対応  ---- BEGIN   20171129 **/
                usb.WriteWordData(Usb.DeviceTypes.emMain, ReqFBfilterDevicenum, 1);
                usb.WriteLongData(Usb.DeviceTypes.emMemory, FBfilterSettingDevicenum, 2);
                /// **   オートチューニングに関する決め打ち対応  ---- END    20171129 **/
            }
            catch
            {
                NiEATlog = "OnDropFile FBFilter USBError";
                ShowTaskModalMessage(USB_OPEN_ERROR, VPH_COMMON_DIALOGTITLE, MessageBoxButton.OK, MessageBoxImage.Error);
                SpecialProgress = 0;
                SpecialParaEnable(true);
                return;
            }
            SpecialProgress = 20;
            // On success nothing here re-enables the controls or resets progress; only the failure
            // result restores them.
            if (WriteParameterwithTask() == false)
            {
                NiEATlog = "OnDropFile WriteParameterwithTask Error";
                SpecialProgress = 0;
                SpecialParaEnable(true);
            }
        }
        /// <summary>
        /// Switches the wizard controls together. The Next button is only touched once
        /// SpecialParaWrote is true; before that it keeps whatever state it had.
        /// </summary>
        private void SpecialParaEnable(bool b)
        {
            SpecialEnable = b;
            StartbuttonEnable = b;
            BackbuttonEnable = b;
            if (SpecialParaWrote)
            {
                NextbuttonEnable = b;
            }
            ClosebuttonEnable = b;
        }
        /// <summary>
        /// A null array is rejected without a message, and more than one file is rejected with a
        /// warning. Any array with at most one entry, an empty one included, is accepted.
        /// </summary>
        public override bool CheckInputFile(string[] dropFiles)
        {
            if (dropFiles == null)
            {
                return false;
            }
            if (dropFiles.Length > 1)
            {
                NiEATlog = "OnDropFile NotOneFile Error";
                ShowTaskModalMessage(LanguageXmlSettings.getTranslatedValue("_@_commonMultiFilesSelectingErrorMessage"), VPH_COMMON_DIALOGTITLE, MessageBoxButton.OK, MessageBoxImage.Warning);
                return false;
            }
            return true;
        }
        /// <summary>
        /// Returns a boxed false when the key is missing or holds a type other than string or bool.
        /// Strings are recognised by the declared value type, booleans by the runtime type of the
        /// stored value.
        /// </summary>
        public object GetGlobalKeyValue(GlobalVariableSet.GlobalKeys key)
        {
            object returnValue = false;
            var global = GlobalVariableSet.Instance;
            if (global.Contains(key))
            {
                if (global.GetValueType(key) == typeof(String))
                {
                    returnValue = global.GetValue(key) as String;
                }
                else if (global.GetValue(key).GetType() == typeof(Boolean))
                {
                    returnValue = (bool)global.GetValue(key);
                }
            }
            return returnValue;
        }
        /// <summary>
        /// Rebuilds dataSet from a parameter window that is created only to supply its data set and
        /// is closed at once. It then fills the set from the XML file. The result is the value
        /// returned by SetNodeListToDataSet, and any exception gives false. Because dataSet is
        /// replaced first, the previous data is gone even when loading fails.
        /// </summary>
        public bool OpenFile(string filePath)
        {
            bool bResult = true;

            //パラメータ情報データセット　P161の単位とP160の小数点以下桁数を更新するため、
            ParameterSettingWindow psWindow = new ZalroRo.Application.Windows.ParameterSettingWindow(this.Connection, false, false, false, false, false);
            // If GetDataSet returns some other type, dataSet becomes null and the loop below
            // throws inside the try, which makes the method return false.
            dataSet = psWindow.GetDataSet() as ParameterSettingDataSet;

            XmlNodeList nodeList = null;
            psWindow.Close();
            psWindow = null;

            try
            {
                XmlDocument doc = new XmlDocument();
                // With no resolver, external DTDs and entities referenced by the file are not
                // fetched while loading.
                doc.XmlResolver = null;
                doc.Load(filePath);
                nodeList = doc.GetElementsByTagName(XML_FEEDBACK_TAG);
                // Feedback elements are optional; the parameter elements below are always
                // processed.
                if (nodeList.Count > 0)
                {
                    SetNodeListToFeedBackSetting(nodeList);
                }

                nodeList = doc.GetElementsByTagName(XML_PARAMETER_TAG);
                // Unit and precision propagation below still runs for every item even when this
                // returns false.
                bResult = SetNodeListToDataSet(nodeList);
                
                //GetAllValueで新たにセットしたパラメータリストの設定を行う
                foreach (ParameterSettingDataSet.DataGridItem item in dataSet.DataGridItemList)
                {
                    setVariableSettings(item);
                }

            }
            catch
            {
                bResult = false;
            }
            return bResult;
        }

        /// <summary>
        /// Reads three parallel lists (parameter number, offset, value) from a spreadsheet. It then
        /// walks the data set in order with a cursor into those lists, and returns false if the
        /// reader fails or any step throws. Entries must appear in the same order as the grid
        /// items. For example, an empty parameter list throws on the first index and returns false.
        /// </summary>
        public bool OpenFileExcel(string filePath)
        {
            bool bResult = true;

            // パラメータ情報データセット　P161の単位とP160の小数点以下桁数を更新するため、
            ParameterSettingWindow psWindow = new ZalroRo.Application.Windows.ParameterSettingWindow(this.Connection, false, false, false, false, false);
            dataSet = psWindow.GetDataSet() as ParameterSettingDataSet;
            psWindow.Close();
            psWindow = null;

            try
            {
                ExcelDataRead ed = new ExcelDataRead();
                List<string> parameterList = new List<string>();
                List<int> offsetAddrList = new List<int>();
                List<Double> valueList = new List<Double>();
                bResult = ed.Openxlsx(filePath, ref parameterList, ref offsetAddrList, ref valueList);
                if (bResult == false)
                {
                    return false;
                }
                int fileindex = 0;
                foreach (ParameterSettingDataSet.DataGridItem item in dataSet.DataGridItemList)
                {
                    // The cursor moves only when an entry is applied. An entry whose number
                    // matches no upcoming item, or a numeric entry whose offset differs from
                    // StartPos, stays pending, and all later entries wait behind it.
                    if (item.ParameterNo == parameterList[fileindex])
                    {
                        if ((item.CandidateValue == ""))
                        {
                            // Numeric items are matched on both number and byte offset, because
                            // one parameter number can span several grid rows with different start
                            // positions.
                            if (offsetAddrList[fileindex] == item.StartPos)
                            {
                                item.Value = valueList[fileindex++].ToString();
                            }
                        }
                        else
                        {
                            // Choice items store an index: the value is truncated to an integer
                            // and used to pick a label. Example: Candidate "mm|deg|pulse" with
                            // value 1.0 gives "deg".
                            item.Value = item.Candidate.Split('|').ToList()[(Int32)valueList[fileindex++]];
                        }
                    }
                    setVariableSettings(item);
                    // The check follows setVariableSettings, so the item that takes the last entry
                    // is still propagated; items after it are not visited.
                    if(fileindex == parameterList.Count)
                    {
                        break;
                    }
                }
            }
            catch
            {
                bResult = false;
            }

            return bResult;
        }

        /// <summary>
        /// P161の単位にあわせて、P160(偏差範囲）の小数点以下桁数を変更
        /// </summary>
        public void setVariableSettings(ParameterSettingDataSet.DataGridItem item, bool globalUpdateFlag = true)
        {
            // P161 at start position 2 carries the unit label and position 3 the decimal places.
            // Both are stored in the global store and pushed to referencing items. RANGE_PRECISION
            // at position 1 pushes its own precision directly. Any exception is swallowed, so a
            // malformed item never stops the caller's loop.
            try
            {
              if (item.ParameterNo.Equals("P161"))
                {
                    if (globalUpdateFlag == true)
                    {
                        if (item.StartPos == 2)
                        {
                            if ((global.GetValue(GlobalVariableSet.GlobalKeys.P161_VIEW_UNIT) as String) != item.Value)
                            {
                                global.SetValue(GlobalVariableSet.GlobalKeys.P161_VIEW_UNIT, item.Value);
                                var units = item.Candidate.Split('|');
                                // Records the position of the chosen label among the candidates.
                                // Example: "mm|inch|pulse" with value "inch" stores "1". The loop
                                // does not stop on a match, so a repeated label records its last
                                // position.
                                for (int i = 0; i < units.Length; i++)
                                {
                                    if (units[i] == item.Value)
                                    {
                                        global.SetValue(GlobalVariableSet.GlobalKeys.P161_SELECT_INDEX, i.ToString());
                                    }
                                }
                            }
                            // Called even when the unit is unchanged, so referencing items are
                            // resynchronised on every pass.
                            updateRefParams(item.ParameterNo);
                        }
                        else if (item.StartPos == 3)
                        {
                            if (globalUpdateFlag == true)
                            {
                                if ((global.GetValue(GlobalVariableSet.GlobalKeys.P161_VIEW_DECIMALPLACES) as String) != item.Value)
                                {
                                    global.SetValue(GlobalVariableSet.GlobalKeys.P161_VIEW_DECIMALPLACES, item.Value);
                                }
                            }
                            // The global store is written only when the value changed, but
                            // referencing items are refreshed every time.
                            updateRefParams(item.ParameterNo);
                        }
                    }
                }
                else if (item.ParameterNo.Equals(WizardViewModel.RANGE_PRECISION) && item.StartPos == 1)
                {
                    // A directly edited precision bypasses the global store and goes straight to
                    // the items that reference it.
                    updateRefParams(WizardViewModel.RANGE_PRECISION, item.Value);
                }
            }
            catch
            {
                //なにもしない
            }
        }

        /// <summary>
        /// P160P161関連パラメーターにそれぞれの設定を反映
        /// </summary>
        /// <param name="type"></param>
        private void updateRefParams(string type)
        {

            // For each item that refers to the given parameter, the view unit is taken from the
            // item's own '|'-separated unit list at the globally stored index. The precision is
            // copied from the stored decimal places. The stored unit label itself is used only as
            // a presence and type check. Assignments happen only on change, which avoids needless
            // property updates.
            var global = GlobalVariableSet.Instance;
            int selectnum = 0;
            foreach (ParameterSettingDataSet.DataGridItem item in dataSet.DataGridItemList)
            {
                if ((item.RefUnit.Equals(type)) && (global.Contains(GlobalVariableSet.GlobalKeys.P161_VIEW_UNIT)) && (global.GetValueType(GlobalVariableSet.GlobalKeys.P161_VIEW_UNIT) == typeof(string)))
                {
                    var units = item.Unit.Split('|');
                    // TryParse sets selectnum to 0 when parsing fails, so a missing or non-numeric
                    // index selects the first unit. Example: index "1" with Unit "mm|inch" gives
                    // "inch".
                    Int32.TryParse(GetGlobalKeyValue(GlobalVariableSet.GlobalKeys.P161_SELECT_INDEX) as String, out selectnum);
                    if (item.ViewUnit != units[selectnum])
                    {
                        item.ViewUnit = units[selectnum];
                    }
                }
                if ((item.RefPrecision.Equals(type))
                    && (global.Contains(GlobalVariableSet.GlobalKeys.P161_VIEW_DECIMALPLACES))
                    && (global.GetValueType(GlobalVariableSet.GlobalKeys.P161_VIEW_DECIMALPLACES) == typeof(string)))
                {
                    if (item.Precision != (global.GetValue(GlobalVariableSet.GlobalKeys.P161_VIEW_DECIMALPLACES) as String))
                    {
                        item.Precision = (global.GetValue(GlobalVariableSet.GlobalKeys.P161_VIEW_DECIMALPLACES) as String);
                    }
                }
            }
        }

        /// <summary>
        /// P160の方を直接変更したとき
        /// </summary>
        /// <param name="type"></param>
        /// <param name="itemValue"></param>
        private void updateRefParams(string type, string itemValue)
        {
            // Unlike the other overload, this always assigns the precision and clears
            // IsValueUpdate on each matching item, even when the precision is unchanged.
            foreach (ParameterSettingDataSet.DataGridItem item in dataSet.DataGridItemList)
            {
                if (item.RefPrecision.Equals(type))
                {
                    item.Precision = itemValue;
                    item.IsValueUpdate = false;
                }
            }
        }
        private void SetNodeListToFeedBackSetting(XmlNodeList nodeList)
        {
            foreach (XmlElement node in nodeList)
            {
                string value = node.GetAttribute(VALUE).ToString();
                int charValue = 0;
                if (int.TryParse(value, out charValue) == false)
                {
                    break;
                }
                return;
            }
        }
            #endregion
        }

}
