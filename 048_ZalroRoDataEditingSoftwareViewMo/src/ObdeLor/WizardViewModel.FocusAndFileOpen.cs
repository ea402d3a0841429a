/*
 * Handles the wizard's per-field focus events and mode switches, writes adjusted parameters to the
 * device, and loads parameter sets from dropped files. Got-focus handlers fill the title and
 * explanation text pair for the field being edited. Lost-focus handlers pass each box's text, its
 * previous text and a range to the shared CheckLostFocusRangeInt or CheckLostFocusRangeDouble
 * helpers, then store what they return. CheckWriteROM confirms with the user, then WriteParameter
 * packs consecutive values that share a device parameter into one number before WriteLongDatas
 * sends them. The zipped-XML and xlsx loaders fill the shared dataSet field and run
 * SetVariableSettings on its items, which updates global unit and precision keys and rewrites
 * dependent items through UpdateRefParams; the csv loader fills the positioning text boxes
 * instead.
 */
using System;
using System.IO;
using Microsoft.Practices.Prism.Commands;
using ZalroRo.Application.Data;
using ZalroRo.Application.Merge;
using ZalroRo.Application.Usb;
using ZalroRo.Application.Windows;
using ZalroRo.Application.Xml;
using ZalroRo.Common.Config;
using ZalroRo.Common.Utility;
using ZalroRo.Common.Xml;
using ZalroRo.DataEditingSoftware.WindowSettings;
using ZalroRo.DeviceControlTask;
using ZalroRo.DeviceValue;
using ZalroRo.Resource;
using ZalroRo.Service.OscTest;
using ZalroRo.Service.UnitSystem;
using ZalroRo.SystemCommon;
using System.Linq;
using System.Windows;
using System.Windows.Forms.DataVisualization.Charting;
using System.Xml;
using Convert = System.Convert;
using Window = System.Windows.Window;
using System.Collections.Generic;
//####[[VariableAcquisition
using ZalroRo.Service.Parameter;
using ZalroRo.Common.Data;
//####]]VariableAcquisition

namespace ZalroRo.DataEditingSoftware.ViewModels.ObdeLor
{
    /// <summary>
    /// WizardViewModel
    /// </summary>
    public partial class WizardViewModel : ViewModelBase
    {

        #region private method
        /// <summary>
        /// Select_Autotune3 is called when this parameter "vpv" is selected from ComboBox.
        /// </summary>
        private void SelectAutotune3()
        {
            // Positioning mode enables only the third autotune page and the predictive-data
            // controls, and switches the wizard tune setting to the positioning variant.
            NiEATlog = "SelectAutotune3_Call";
            SelectedMode = tuneselect.Positioning;

            WizardTuneSetting = WIZARD_POS_TUNE_SETTING;
            SettingUnitEnable = false;
            SettingIOEnable = false;
            SettingAutotune1Enable = false;
            SettingAutotune1EnableUI = false;
            SettingAutotune2Enable = false;
            SettingAutotune3Enable = true;
            SettingAutotune4Enable = false;
            SettingAutotune5Enable = false;
            SettingDataCopyEnable = false;

            PredictiveDataEnable = true;
            PredictiveDataCheckChangeEnable = true;
        }


        /// <summary>
        /// Called when radio buttun "Data" is clicked.
        /// </summary>
        private void SelectData()
        {
            // Data mode is the reverse of SelectAutotune3: every autotune page is disabled, only
            // the data copy page is enabled, and the predictive-data controls are turned off.
            NiEATlog = "SelectData_Call";
            SelectedMode = tuneselect.Data;

            SettingUnitEnable = false;
            SettingIOEnable = false;
            SettingAutotune1Enable = false;
            SettingAutotune1EnableUI = false;
            SettingAutotune2Enable = false;
            SettingAutotune3Enable = false;
            SettingAutotune4Enable = false;
            SettingAutotune5Enable = false;
            SettingDataCopyEnable = true;

            PredictiveDataEnable = false;
            PredictiveDataCheckChangeEnable = false;
        }

        /// <summary>
        /// Check the value of textbox when focus is lost.
        /// </summary>
        private void LostFocusmachinemove()
        {

            // The helper's return value, not the raw input, becomes the box text, and
            // premachinemoveText is handed in with the current text; the accepted range is
            // RANGE_MIN_0 up to int.MaxValue.
            machinemoveTextBox = CheckLostFocusRangeInt(machinemoveTextBox, premachinemoveText, RANGE_MIN_0, int.MaxValue);
        }

        private void LostFocuspositionrange()
        {
            // Both position range fields accept negative values down to -int.MaxValue, so a signed
            // amount is allowed.
            positionrangeTextBox = CheckLostFocusRangeInt(positionrangeTextBox, prepositionrangeText, -int.MaxValue, int.MaxValue);
        }

        private void LostFocuspositionrangeswitch()
        {
            positionrangeswitchTextBox = CheckLostFocusRangeInt(positionrangeswitchTextBox, prepositionrangeswitchText, -int.MaxValue, int.MaxValue);
        }

        /// <summary>
        /// Check the value of textbox when focus is lost.
        /// </summary>
        private void LostFocusnumerator()
        {
            // Numerator and denominator share the lower bound RANGE_1 and the upper bound
            // 99999999.
            numeratorTextBox = CheckLostFocusRangeInt(numeratorTextBox, prenumeratorText, RANGE_1, 99999999);
        }

        private void LostFocusdenominator()
        {
            denominatorTextBox = CheckLostFocusRangeInt(denominatorTextBox, predenominatorText, RANGE_1, 99999999);

        }

        private void GotFocusStartPosition()
        {
            // Each GotFocus handler sets the title and the explanation for the focused field
            // together, so the panel shows them as a pair.
            ExplainSettingTitleTextBlock = OBDELOR_START_POSITION_SET;
            ExplainSettingTextBlock = WIZARD_EXPLAIN_START_POSITION_SET;
        }
        private void GotFocusHCPCheck()
        {
            ExplainSettingTitleTextBlock = OBDELOR_HCPCHECK;
            ExplainSettingTextBlock = WIZARD_EXPLAIN_HCPCHECK;
        }
        private void GotFocusMotionStartPosition()
        {
            ExplainSettingTitleTextBlock = OBDELOR_MOTION_START_POSITION;
            ExplainSettingTextBlock = WIZARD_EXPLAIN_MOTION_START_POSITION;
        }

        private void LostFocusMotionStartPosition()
        {
            // The motion start distance is signed and spans the full int range, including
            // int.MinValue.
            StartdistanceTextBox = CheckLostFocusRangeInt(StartdistanceTextBox, prestartdistanceText, int.MinValue, int.MaxValue);
        }

        private void GotFocusStartMovementSpeedText()
        {
            ExplainSettingTitleTextBlock = OBDELOR_START_MOVEMENT_SPEED;
            ExplainSettingTextBlock = WIZARD_EXPLAIN_START_MOVEMENT_SPEED;
        }
        private void LostFocusStartMovementSpeed()
        {
            // The upper limit comes from PermitSpeedMax, so the allowed speed follows that
            // property rather than a fixed constant.
            StartMovementSpeedTextBox = CheckLostFocusRangeInt(StartMovementSpeedTextBox, preStartMovementSpeedText, RANGE_MIN_0, PermitSpeedMax);
        }
        private void GotFocusHomeType()
        {
            ExplainSettingTitleTextBlock = OBDELOR_HOMETYPE;
            ExplainSettingTextBlock = WIZARD_EXPLAIN_HOMETYPE;
        }
        private void GotFocusHomeMarker()
        {
            ExplainSettingTitleTextBlock = OBDELOR_HOMEMARKER;
            ExplainSettingTextBlock = WIZARD_EXPLAIN_HOMEMARKER;
        }
        private void GotFocusHomeDirection()
        {
            ExplainSettingTitleTextBlock = OBDELOR_HOMEDIRECTION;
            ExplainSettingTextBlock = WIZARD_EXPLAIN_HOMEDIRECTION;
        }
        private void GotFocusHomeAccTime()
        {
            ExplainSettingTitleTextBlock = OBDELOR_HOMEACCTIME;
            ExplainSettingTextBlock = WIZARD_EXPLAIN_HOMEACCTIME;
        }

        private void LostFocusHomeAccTime()
        {
            // Home acceleration time is a decimal from 0 to 99999.9 and is formatted with the F1
            // format; home deceleration time below uses the same range and format.
            HomeAccTimeTextBox = CheckLostFocusRangeDouble(HomeAccTimeTextBox, preHomeAccTimeText, 0, 99999.9, F1);
        }
        private void GotFocusHomeDecTime()
        {
            ExplainSettingTitleTextBlock = OBDELOR_HOMEDECTIME;
            ExplainSettingTextBlock = WIZARD_EXPLAINH_OMEDECTIME;
        }
        private void LostFocusHomeDecTime()
        {
            HomeDecTimeTextBox = CheckLostFocusRangeDouble(HomeDecTimeTextBox, preHomeDecTimeText, 0, 99999.9, F1);
        }
        private void GotFocusHomeSpeed()
        {
            ExplainSettingTitleTextBlock = OBDELOR_HOMESPEED;
            ExplainSettingTextBlock = WIZARD_EXPLAIN_HOMESPEED;
        }
        private void LostFocusHomeSpeed()
        {
            // Home speed uses a fixed ceiling of 2000000000 instead of PermitSpeedMax, unlike the
            // start movement and positioning speeds.
            HomeSpeedTextBox = CheckLostFocusRangeInt(HomeSpeedTextBox, preHomeSpeedText, RANGE_MIN_0, 2000000000);
        }
        private void GotFocusHomeCreepSpeed()
        {
            ExplainSettingTitleTextBlock = OBDELOR_HOMECREEPSPEED;
            ExplainSettingTextBlock = WIZARD_EXPLAIN_HOMECREEPSPEED;
        }
        private void LostFocusHomeCreepSpeed()
        {
            // Creep speed has a minimum of 1, while home speed may be 0.
            HomeCreepSpeedTextBox = CheckLostFocusRangeInt(HomeCreepSpeedTextBox, preHomeCreepSpeedText, 1, 2000000000);
        }
        private void GotFocusHomeConst()
        {
            ExplainSettingTitleTextBlock = OBDELOR_HOMECONST;
            ExplainSettingTextBlock = WIZARD_EXPLAIN_HOMECONST;
        }
        private void LostFocusHomeConst()
        {
            HomeConstTextBox = CheckLostFocusRangeInt(HomeConstTextBox, preHomeConstText, RANGE_MIN_0, int.MaxValue);
        }
        private void GotFocusHomeSetDistance()
        {
            ExplainSettingTitleTextBlock = OBDELOR_HOMESETDISTANCE;
            ExplainSettingTextBlock = WIZARD_EXPLAIN_HOMESETDISTANCE;
        }
        private void LostFocusHomeSetDistance()
        {
            // Home set distance, like the motion start position, spans the whole signed int range.
            HomeSetDistanceTextBox = CheckLostFocusRangeInt(HomeSetDistanceTextBox, preHomeSetDistanceText, int.MinValue, int.MaxValue);
        }

        private void GotFocusDirection()
        {
            ExplainSettingTitleTextBlock = OBDELOR_DIRECTION;
            ExplainSettingTextBlock = WIZARD_EXPLAIN_DIRECTION;
        }

        private void GotFocusDistance()
        {
            ExplainSettingTitleTextBlock = OBDELOR_POSITIONING_AMOUNT;
            ExplainSettingTextBlock = WIZARD_EXPLAIN_DISTANCE;
        }

        private void LostFocusDistanceNum()
        {
            // The lower bound is PermitAdjust cast to int, which truncates toward zero: 10.7
            // becomes 10 and -2.5 becomes -2.
            distanceTextBox = CheckLostFocusRangeInt(distanceTextBox, predistanceText, (int)PermitAdjust, int.MaxValue);
        }

        private void GotFocusMovetime()
        {
            ExplainSettingTitleTextBlock = OBDELOR_POSITIONING_TARGET_TIME;
            ExplainSettingTextBlock = WIZARD_EXPLAIN_TARGET_TIME;
        }

        private void LostFocusMovetime()
        {
            // Target time runs from movetimeMIN to 99.999 with three decimals. Stop time uses
            // stoptimeMIN the same way, while settling time may be zero.
            movetimeTextBox = CheckLostFocusRangeDouble(movetimeTextBox, premovetimeText, movetimeMIN, 99.999, F3);
        }

        private void GotFocusSettlingtime()
        {
            ExplainSettingTitleTextBlock = OBDELOR_POSITIONING_SETTLING_TIME;
            ExplainSettingTextBlock = WIZARD_EXPLAIN_SETTLING_TIME;
        }

        private void LostFocusSettlingtime()
        {
            settlingtimeTextBox = CheckLostFocusRangeDouble(settlingtimeTextBox, presettlingtimeText, RANGE_MIN_0, 99.999, F3);
        }

        private void GotFocusStoptime()
        {
            ExplainSettingTitleTextBlock = OBDELOR_STOPPING_TIME;
            ExplainSettingTextBlock = WIZARD_EXPLAIN_STOPTIME;
        }

        private void LostFocusStoptime()
        {
            stoptimeTextBox = CheckLostFocusRangeDouble(stoptimeTextBox, prestoptimeText, stoptimeMIN, 99.999, F3);
        }
        private void GotFocusSpeedText()
        {
            ExplainSettingTitleTextBlock = OBDELOR_POSITIONING_SPEED;
            ExplainSettingTextBlock = WIZARD_EXPLAIN_MAXSPEED;
        }

        private void LostFocusSpeedNum()
        {
            speedTextBox = CheckLostFocusRangeInt(speedTextBox, prespeedText, RANGE_MIN_0, PermitSpeedMax);
            // Checkrotormove runs only after the bounded speed text has been stored.
            Checkrotormove();
        }

        private void GotFocusSelectPosSignal()
        {
            ExplainSettingTitleTextBlock = WIZARD_POSITION_SIGNAL_SELECT;
            ExplainSettingTextBlock = WIZARD_EXPLAIN_POSITION_SIGNAL_SELECT;
        }

        private void GotFocusDeviationRange()
        {
            ExplainSettingTitleTextBlock = WIZARD_POSITIONING_RANGE;

            // The explanation depends on SelectPN1: one text when it is true and the _PNR variant
            // otherwise. The title is the same in both cases.
            if (SelectPN1)
            {
                ExplainSettingTextBlock = WIZARD_EXPLAIN_DEVIATION;
            }
            else
            {
                ExplainSettingTextBlock = WIZARD_EXPLAIN_DEVIATION_PNR;
            }

        }
        private void LostFocusDeviationRange()
        {
            // The deviation range is non-negative and capped at 99999999.
            DeviationRangeTextBlock = CheckLostFocusRangeInt(DeviationRangeTextBlock, preDeviationRangeText, RANGE_MIN_0, 99999999);
        }

        private void GotFocusSshapeLevel()
        {
            ExplainSettingTitleTextBlock = OBDELOR_SLEVEL;
            ExplainSettingTextBlock = WIZARD_EXPLAIN_SPC;
        }
        private void LostFocusSshapeLevel()
        {
            // S-shape level is a percentage from 0 to 100 with one decimal; extra torque uses the
            // same range and format.
            SshapeLevelTextBlock = CheckLostFocusRangeDouble(SshapeLevelTextBlock, preSshapeLevelTextBlock, 0, 100d, F1);
        }
        private void GotFocusCheckNum()
        {
            ExplainSettingTitleTextBlock = OBDELOR_CHECKNUM;
            ExplainSettingTextBlock = WIZARD_EXPLAIN_CHECKNUM;
        }
        private void LostFocusCheckNum()
        {
            // Check count and timeout both have a minimum of 1, with the property-based maximums
            // CheckNumMAX and TimeOutMAX.
            CheckNumTextBlock = CheckLostFocusRangeInt(CheckNumTextBlock, preCheckNumText, 1, CheckNumMAX);
        }

        private void GotFocusMaximumTorque()
        {
            ExplainSettingTitleTextBlock = OBDELOR_MAXIMUM_TORQUE;
            ExplainSettingTextBlock = WIZARD_EXPLAIN_MAXIMUM_TORQUE;
        }
        private void GotFocusExtraTorque()
        {
            ExplainSettingTitleTextBlock = OBDELOR_EXTRA_TORQUE;
            ExplainSettingTextBlock = WIZARD_EXPLAIN_EXTRA_TORQUE;
        }
        private void LostFocusExtraTorque()
        {
            ExtraTorqueTextBlock = CheckLostFocusRangeDouble(ExtraTorqueTextBlock, preExtraTorqueTextBlock, 0, 100d, F1);
        }

        private void GotFocusStopperCheck()
        {
            ExplainSettingTitleTextBlock = OBDELOR_CHECK_STOPPER;
            // The explanation is a format string: PermitStopperCheck is rounded up and printed
            // with the F0 format, so 12.3 shows as 13, followed by the current unit text.
            ExplainSettingTextBlock = string.Format(WIZARD_EXPLAIN_STOPPER_CHECK_2, Math.Ceiling(PermitStopperCheck).ToString(F0), UnitTextbox);

        }
        private void GotFocusInertiaCheck()
        {
            ExplainSettingTitleTextBlock = WIZARD_INERTIA_ESTIMATE;
            ExplainSettingTextBlock = WIZARD_EXPLAIN_INERTIA_CHECK;
        }
        private void GotFocusTimeOut()
        {
            ExplainSettingTitleTextBlock = OBDELOR_TIMEOUT;
            ExplainSettingTextBlock = WIZARD_EXPLAIN_TIMEOUT;
        }
        private void LostFocusTimeOut()
        {
            TimeOutTextBlock = CheckLostFocusRangeInt(TimeOutTextBlock, preTimeOutTextBlock, 1, TimeOutMAX);
        }
        /// <summary>
        /// Update chart.
        /// </summary>
        private void UpdateChart()
        {
            NiEATlog = "UpdateChart_Call";
            // graphupdateflag and GraphUpdateColor are cleared whether or not the redraw below
            // runs.
            graphupdateflag = false;
            GraphUpdateColor = false;

            // A redraw is requested and the update button disabled only when Checkmovetime passes.
            // Otherwise the chart keeps its old curve and the button keeps its state.
            if (Checkmovetime())
            {
                PositioningGraphRedraw = true;

                GraphUpdateEnable = false;
            }
            // firstdraw is cleared on every call, whatever the result of the check.
            firstdraw = false;
        }



        /// <summary>
        /// Write data to flash ROM.
        /// </summary>
        private void CheckWriteROM()
        {
            NiEATlog = "CheckWriteROM_Call";

            //Check HCP writing OK?
            if (ShowTaskModalMessage(WIZARD_WRITE_PARADATAS, SOFTWARE_NAME, MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
            {
                // Everything after the Yes answer is in one try block, so an exception from the
                // serial check, the write or the name save lands in the USB error branch.
                try
                {
                    // A false serial check returns before any write and leaves the write flags,
                    // button and result text unchanged.
                    if (!CheckSerialNum()) { return; }

                    // Values are written first, then names are saved. If SaveParameterNameToDevice
                    // throws, WriteParameter has already finished, but the error branch still
                    // runs.
                    WriteParameter();

                    SaveParameterNameToDevice();

                    NiEATlog = "CheckWriteROM_Done";
                    // Success and failure both clear the write flag, color and button. Only
                    // success sets WroteParameters and shows the wrote message.
                    WroteParameters = true;
                    ParameterWriteflag = false;
                    ParameterWriteColor = false;
                    WriteParaEnable = false;
                    ResultReferenceTextBox = WIZARD_WROTE_PARA;
                }
                catch
                {
                    NiEATlog = "CheckWriteROM_USB_ERROR";
                    ParameterWriteflag = false;
                    ParameterWriteColor = false;
                    WriteParaEnable = false;
                    ResultReferenceTextBox = WIZARD_PARANO_RECEIVE;
                    ShowTaskModalMessageUSB_Error();
                }
            }
            else
            {
                NiEATlog = "CheckWriteROMNo";
            }
        }

        /// <summary>
        /// Write a parameter to device
        /// </summary>
        private void WriteParameter()
        {
            // Builds one (number, value) pair for each run of equal adjacent entries in
            // CheckParaDevList. CheckParaDevList and WriteParaindexList are indexed together, so
            // they must have the same length, and entries of one device parameter must sit next to
            // each other.
            List<(int paraNo, int paraVal)> writeParaList = new List<(int paraNo, int paraVal)>();
            int writePara;
            for (int i = 0; i < CheckParaDevList.Count; i++)
            {
                // The first item of a run contributes its OrgValue unscaled, truncated to int; its
                // StartPos is not used.
                writePara = (int)EndAdjustdataSet.DataGridViewList[WriteParaindexList[i]].OrgValue;
                // The inner loop advances i itself, so the outer loop resumes after the whole run.
                // The pair's number is then parsed from the DeviceNo of StartAdjustdataSet at the
                // run's last index, minus its first character, so P161 gives 161.
                while (i + 1 != CheckParaDevList.Count && CheckParaDevList[i] == CheckParaDevList[i + 1])
                {
                    // Each later item is multiplied by 10^(StartPos-1) and truncated before
                    // adding. First value 3, then 2 at StartPos 2 and 1 at StartPos 3 give 3 + 20
                    // + 100 = 123.
                    writePara += (int)(EndAdjustdataSet.DataGridViewList[WriteParaindexList[++i]].OrgValue * Math.Pow(10, EndAdjustdataSet.DataGridViewList[WriteParaindexList[i]].StartPos - 1));
                }
                // Add paraNo and paraVal to writeParaList
                writeParaList.Add((int.Parse(StartAdjustdataSet.DataGridViewList[WriteParaindexList[i]].DeviceNo.Substring(1)), writePara));
            }
            // Call method with list
            WriteLongDatas(RDevicetype, writeParaList);
        }

        private void ObdeLorEndOpenSMT()
        {
            // SMTflag is set before CloseView, so the flag is already in place while the view
            // closes.
            SMTflag = true;
            CloseView(false);
        }

        private void SpecialParaEnable(bool b)
        {
            // Start, Back and Close follow b directly. Next follows b only once SpecialParaWrote
            // is true, so a call made before that leaves Next as it was.
            SpecialEnable = b;

            StartbuttonEnable = b;
            BackbuttonEnable = b;
            if (SpecialParaWrote)
            {
                NextbuttonEnable = b;
            }
            ClosebuttonEnable = b;
        }

        #endregion




        #region public method

        /// <summary>
        /// Return result check input file
        /// </summary>
        /// <param name="dropFiles">list drop file</param>
        /// <returns></returns>
        public override bool CheckInputFile(string[] dropFiles)
        {
            // A null drop list is rejected without any message.
            if (dropFiles == null)
            {
                return false;
            }

            // More than RANGE_1 paths triggers the multiple-files warning. An empty array passes
            // both checks and returns true.
            if (dropFiles.Length > RANGE_1)
            {
                NiEATlog = "CheckInputFile_Error";
                ShowTaskModalMessage_OK_Warning(COMMON_MULTI_FILES_SELECTING_ERROR_MESSAGE);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Check input file
        /// </summary>
        /// <param name="filePath"></param>
        /// <returns></returns>
        public string CheckInputFile(string filePath)
        {
            // Returns an empty string when the file passes and an error message otherwise. The
            // checks run in order and stop at the first one that fails.
            string _result = string.Empty;
            var _reason = new ResourceUtility.ExtCheckReason();

            var _fileName = Path.GetFileName(filePath);
            var _extention = Path.GetExtension(filePath);
            string _deviceSeries = GlobalVariableSet.Instance.GetStringValue(GlobalVariableSet.GlobalKeys.DEVICE_SERIES);
            var _devTypeList = new List<ResourceUtility.FileType>();
            _devTypeList.Add(ResourceUtility.FileType.DAT_Parameter);
            // The first check is whether the extension is known at all; the message has the file
            // name appended directly.
            if (ResourceUtility.GetExtensionTableData(_extention) == null)
            {
                _result = COMMON_FILE_SELECT_ERROR_MESSAGE;
                _result += _fileName;
                return _result;
            }

            // The second check is whether the extension is registered for the device series read
            // from the global DEVICE_SERIES key.
            if (ResourceUtility.GetExtensionTableData(_deviceSeries, _extention) == null)
            {
                _result = MSG_ERR_MOTOR_SETTING;
                _result += _fileName;
                return _result;
            }

            // The third check is whether the extension is a DAT parameter file for this series.
            // Only an ERR_FileType reason produces a message, so a failure with any other reason
            // still returns the empty string.
            if (!ResourceUtility.CheckExtension(_extention, ResourceUtility.TYPE_DAT, _deviceSeries, ResourceUtility.FUNCTION_ALL, _devTypeList, out _reason))
            {
                if (_reason == ResourceUtility.ExtCheckReason.ERR_FileType)
                {
                    _result = COMMON_INPUT_FILETYPE_ERROR_MESSAGE;
                    // This message is a format string, so the file name goes into its placeholder
                    // instead of being appended.
                    _result = string.Format(_result, _fileName);
                    return _result;
                }
            }
            return _result;
        }

        /// <summary>
        /// Gets global key value.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <returns>The key result.</returns>
        public object GetGlobalKeyValue(GlobalVariableSet.GlobalKeys key)
        {
            // The value starts as boxed false. That is also the result for a missing key or a
            // value that is neither string nor bool, so callers that cast with 'as string' get
            // null.
            object _val = false;
            GlobalVariableSet _global = GlobalVariableSet.Instance;
            if (_global.Contains(key))
            {
                // The string branch tests the registered value type, while the bool branch tests
                // the runtime type of the stored value.
                if (_global.GetValueType(key) == typeof(string))
                {
                    _val = _global.GetValue(key) as string;
                }
                else if (_global.GetValue(key).GetType() == typeof(bool))
                {
                    _val = (bool)_global.GetValue(key);
                }
            }
            return _val;
        }

        /// <summary>
        /// Open file command when call function by drop file
        /// </summary>
        /// <param name="filePath">file path</param>
        public bool OpenFile(string filePath)
        {
            bool _result = true;
            // A temporary ParameterSettingWindow is built only to obtain a fresh
            // ParameterSettingDataSet and is closed right away. Its constructor runs outside the
            // try, so an exception there reaches the caller instead of becoming false.
            var tmpWindow = new ParameterSettingWindow(this.Connection, false, false, false, false, false);

            dataSet = tmpWindow.GetDataSet() as ParameterSettingDataSet;
            XmlNodeList nodeList = null;

            tmpWindow.Close();

            tmpWindow = null;
            try
            {
                XmlDocument inFile = new XmlDocument();

                // The file is a password-protected zip unpacked to an XML document, and only
                // elements named by XML_PARAMETER_TAG are loaded.
                var document = ArchiverUtility.DecompressZipToXml(filePath, ARCHIVE_PASSWORD);
                nodeList = document.GetElementsByTagName(XML_PARAMETER_TAG);

                // Any exception here or inside SetNodeListToDataSet turns into a false result.
                _result = SetNodeListToDataSet(nodeList);

                // SetVariableSettings runs on every item even when SetNodeListToDataSet returned
                // false, so the global unit and precision keys follow whatever items were loaded.
                foreach (var dataGridItem in dataSet.DataGridItemList)
                {
                    // Update variable settings.
                    SetVariableSettings(dataGridItem);
                }
            }
            catch
            {
                _result = false;
            }

            return _result;
        }

        /// <summary>
        /// Open file xlsx command when call function by drop file
        /// </summary>
        /// <param name="filePath">file path</param>
        public bool OpenFileExcel(string filePath)
        {
            bool _result = true;

            // Same temporary-window step as OpenFile; it provides the dataSet whose items the
            // spreadsheet values fill.
            var tmpWindow = new ParameterSettingWindow(this.Connection, false, false, false, false, false);
            dataSet = tmpWindow.GetDataSet() as ParameterSettingDataSet;
            tmpWindow.Close();
            tmpWindow = null;

            try
            {
                ExcelDataRead excelDataRead = new ExcelDataRead();
                List<string> paraNo = new List<string>();
                List<int> startPos = new List<int>();
                List<double> paraData = new List<double>();
                // Openxlsx fills three parallel lists, one entry per row: parameter number, start
                // position and value.
                _result = excelDataRead.Openxlsx(filePath, ref paraNo, ref startPos, ref paraData);
                if (!_result)
                {
                    return false;
                }
                // paraCount walks the spreadsheet rows while the loop walks the grid items, so
                // rows must appear in grid order. A grid item that does not match the current row
                // is skipped, and the row waits for a later item.
                int paraCount = 0;
                foreach (var dataGridItem in dataSet.DataGridItemList)
                {
                    // If the spreadsheet has no rows, paraNo[0] throws on the first grid item and
                    // the catch returns false.
                    if (dataGridItem.ParameterNo == paraNo[paraCount])
                    {
                        // An item without candidate text takes the number as text. A candidate
                        // item takes the key whose paired value equals the number, or the default
                        // key when none does.
                        if (dataGridItem.CandidateValue == "") {
                            if (startPos[paraCount] == dataGridItem.StartPos) { 
                                dataGridItem.Value = paraData[paraCount++].ToString();
                                }
                        }
                        else
                        {
                            if (startPos[paraCount] == dataGridItem.StartPos)
                            {
                                // The comparison is exact double equality, so 2.0 matches a stored
                                // 2 but 2.0000001 does not.
                                dataGridItem.Value = dataGridItem.CandidatePairDic.FirstOrDefault(c => c.Value == paraData[paraCount]).Key;
                                paraCount++;
                            }
                        }
                    }
                    // Update variable settings.
                    SetVariableSettings(dataGridItem);
                    // The loop stops once every row has been used, so items after the last match
                    // are not passed to SetVariableSettings.
                    if (paraCount == paraNo.Count)
                    {
                        break;
                    }
                }
                // Leftover rows mean some row found no matching item, and the load is reported as
                // failed. Items already set keep their new values.
                if (paraCount != paraNo.Count)
                {
                    return false;
                }
            }
            catch
            {
                _result = false;
            }

            return _result;
        }

        public bool OpenFilecsvforObdeLor(string filePath)
        {
            try
            {
                csvDataRead csvDataRead = new csvDataRead();
                Dictionary<string, string> objDic = new Dictionary<string, string>();
                objDic.Clear();
                // Opencsv must return RANGE_0, and the file must then have drv_series equal to
                // VPV; otherwise nothing is changed.
                if (csvDataRead.Opencsv(filePath, ref objDic) != RANGE_0)
                {
                    return false;
                }

                if (objDic["drv_series"] != "VPV")
                {
                    return false;
                }

                // The scale is ReadP164, or ReadP061 when that is zero. s and v0 are converted as
                // scale * value / 360, so a scale of 3600 and s = 90 give 900.
                int p082 = ReadP164;
                if (p082 == 0)
                {
                    p082 = ReadP061;
                }
                double obj_num;
                // A missing key throws KeyNotFoundException and a malformed number throws
                // FormatException. Both are caught and return false, but boxes assigned before the
                // failure keep their new text.
                obj_num = double.Parse(objDic["s"]);
                obj_num = p082 * obj_num / 360d;
                distanceTextBox = obj_num.ToString(F0);

                // Times are copied unscaled with three decimals.
                obj_num = double.Parse(objDic["ttar"]);
                movetimeTextBox = obj_num.ToString(F3);

                obj_num = double.Parse(objDic["t_5"]);
                settlingtimeTextBox = obj_num.ToString(F3);

                obj_num = double.Parse(objDic["t_s"]);
                stoptimeTextBox = obj_num.ToString(F3);

                // v0 gets the same scaling as s and is then rounded to a whole number.
                obj_num = double.Parse(objDic["v0"]);
                obj_num = p082 * obj_num / 360d;
                speedTextBox = obj_num.ToString(F0);

                // sr is multiplied by 100: 0.25 becomes 25.0.
                obj_num = double.Parse(objDic["sr"]) * 100d;
                SshapeLevelTextBlock = obj_num.ToString(F1);

                // The imported values go through the same lost-focus range checks as typed input,
                // and LostFocusSpeedNum also runs Checkrotormove.
                LostFocusDistanceNum();
                LostFocusMovetime();
                LostFocusSettlingtime();
                LostFocusStoptime();
                LostFocusSpeedNum();

                LostFocusSshapeLevel();

                // UpdateChart then redraws only if Checkmovetime accepts the new times.
                UpdateChart();
            }
            catch
            {
                return false;
            }

            return true;
        }
        /// <summary>
        /// Sets the variable settings.
        /// </summary>
        /// <param name="item">The item.</param>
        /// <param name="globalUpdateFlag">if set to <c>true</c> [global update flag].</param>
        public void SetVariableSettings(ParameterSettingDataSet.DataGridItem item, bool globalUpdateFlag = true)
        {
            try
            {
                // Only P161 and the RANGE_PRECISION parameter are handled. Other items pass
                // through unchanged, and any exception is swallowed by the empty catch.
                if (item.ParameterNo.Equals("P161"))
                {
                    #region Unit Reference

                    // With globalUpdateFlag false, P161 items change neither the globals nor the
                    // dependent items.
                    if (globalUpdateFlag)
                    {
                        // Position RANGE_2 of P161 selects the unit. A changed value is stored
                        // under setWind, and its index in the '|' separated Candidate text is
                        // stored as CTRL_UNIT: candidates a|b|c with value b give "1". If the
                        // value appears more than once, the last match wins.
                        if (item.StartPos == RANGE_2)
                        {
                            var _wind = @global.GetValue((GlobalVariableSet.GlobalKeys)setWind) as string;
                            if (_wind != item.Value)
                            {
                                @global.SetValue((GlobalVariableSet.GlobalKeys)setWind, item.Value);
                                var _splitText = item.Candidate.Split('|');
                                for (int i = 0; i < _splitText.Length; i++)
                                {
                                    if (_splitText[i] == item.Value)
                                    {
                                        @global.SetValue(GlobalVariableSet.GlobalKeys.CTRL_UNIT, i.ToString());
                                    }
                                }
                            }
                            // Dependent items are refreshed even when the value did not change.
                            UpdateRefParams("P161");
                        }
                        else if (item.StartPos == RANGE_3)
                        {
                            // Position RANGE_3 stores its value under setdirS. UpdateRefParams
                            // then copies it into the Precision of items whose RefPrecision is
                            // P161.
                            var _dir = @global.GetValue((GlobalVariableSet.GlobalKeys)setdirS) as string;
                            if (globalUpdateFlag && _dir != item.Value)
                            {
                                @global.SetValue((GlobalVariableSet.GlobalKeys)setdirS, item.Value);
                            }
                            UpdateRefParams("P161");
                        }
                    }
                    #endregion
                }
                else if (item.ParameterNo.Equals(RANGE_PRECISION))
                {
                    #region Precision
                    // Only position RANGE_1 of the precision parameter is passed on; its value
                    // goes straight to the two-argument UpdateRefParams.
                    if (item.StartPos == RANGE_1)
                    {
                        UpdateRefParams(RANGE_PRECISION, item.Value);
                    }
                    #endregion
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Updates the reference parameters name.
        /// </summary>
        private void UpdateRefParams(string type)
        {
            #region Unit Reference
            // Each branch checks that its global key exists and is registered as a string before
            // using it.
            var _global = GlobalVariableSet.Instance;
            int _selectedIndex = RANGE_0;
            foreach (var tempV in dataSet.DataGridItemList)
            {
                if (tempV.RefUnit.Equals(type) && _global.Contains((GlobalVariableSet.GlobalKeys)setWind) && _global.GetValueType((GlobalVariableSet.GlobalKeys)setWind) == typeof(string))
                {
                    var _units = tempV.Unit.Split('|');
                    // CTRL_UNIT is read as text. When it is missing, not a string or not a number,
                    // TryParse leaves the index at 0 and the first unit is used. Unit mm|inch with
                    // CTRL_UNIT 1 gives inch.
                    int.TryParse(GetGlobalKeyValue(GlobalVariableSet.GlobalKeys.CTRL_UNIT) as string, out _selectedIndex);
                    // The assignment is skipped when ViewUnit already matches, so an unchanged
                    // unit is not set again.
                    if (tempV.ViewUnit != _units[_selectedIndex])
                    {
                        tempV.ViewUnit = _units[_selectedIndex];
                    }
                }
                if (tempV.RefPrecision.Equals(type) && _global.Contains((GlobalVariableSet.GlobalKeys)setdirS) && _global.GetValueType((GlobalVariableSet.GlobalKeys)setdirS) == typeof(string))
                {
                    if (tempV.Precision != _global.GetValue((GlobalVariableSet.GlobalKeys)setdirS) as string)
                    {
                        tempV.Precision = _global.GetValue((GlobalVariableSet.GlobalKeys)setdirS) as string;
                    }
                }
            }
            #endregion
        }

        /// <summary>
        /// Updates the reference parameters name.
        /// </summary>
        /// <param name="type">The type.</param>
        /// <param name="itemValue">The item value.</param>
        private void UpdateRefParams(string type, string itemValue)
        {
            #region Precision
            // Unlike the one-argument overload, this reads no global key. Every item that refers
            // to type takes itemValue as its Precision and has IsValueUpdate cleared.
            foreach (var tempV in dataSet.DataGridItemList)
            {
                if (tempV.RefPrecision.Equals(type))
                {
                    tempV.Precision = itemValue;
                    tempV.IsValueUpdate = false;
                }
            }
            #endregion
        }

        /// <summary>
        /// Sets the node list to dataset.
        /// </summary>
        /// <param name="nodeList">The node list.</param>
        /// <returns></returns>
        public bool SetNodeListToDataSet(XmlNodeList nodeList)
        {
            var tmpDefValue = string.Empty;
            var tmpMinValue = string.Empty;
            var tmpMaxValue = string.Empty;
            bool loadSuccess = true;
            // percent starts at one tenth of the node count and doubles each time tick passes it,
            // adding one to SpecialProgress. For 100 nodes the steps come at ticks 11, 21, 41 and
            // 81, four in all. Below 10 nodes percent is 0 and never grows, so each node adds one.
            int ch = nodeList.Count;
            int tick = 0;
            const int constant = 10;
            int percent = ch / constant;
            var parameterDataList = new List<ParameterSettingDataSet.DataGridItem>();
            foreach (XmlNode item in nodeList)
            {
                tick++;
                if (tick > percent)
                {
                    percent += percent;
                    SpecialProgress += 1;
                }

                // ReadingFile stays true while the item is filled from attributes and is cleared
                // just before the item is kept.
                ParameterSettingDataSet.DataGridItem parameterItem = new ParameterSettingDataSet.DataGridItem()
                {
                    ReadingFile = true
                };
                XmlAttributeCollection attr = item.Attributes;

                // A failure while reading or translating the value type is ignored, and the item
                // is still processed.
                try
                {
                    parameterItem.ValueType = LanguageXmlSettings.getTranslatedValue(attr[VALUE_TYPE]);
                    parameterItem.Editable = "0";
                    parameterItem.IsReadOnly = false;
                }
                catch
                {
                }
                // Attribute parsing also returns the default, minimum and maximum text through the
                // ref arguments. On failure the method returns false at once, before the dataset
                // is cleared.
                if (!SetNodeListToDataSetAttribute(parameterItem, attr, ref tmpDefValue, ref tmpMinValue, ref tmpMaxValue))
                {
                    return false;
                }
                string fx = parameterItem.GroupAttr;
                List<int> intValue = null;
                // GroupAttr must be a '|' separated integer list. Otherwise loading stops here,
                // the items parsed so far still replace the dataset contents below, and the result
                // is false.
                if (StringManipulations.ToIntValueList(fx, out intValue, '|'))
                {
                    parameterItem.Group = intValue;
                }
                else
                {
                    loadSuccess = false;
                    break;
                }

                if (!string.IsNullOrEmpty(parameterItem.Candidate))
                {
                    // Candidate items are set up from the default and minimum text. A false result
                    // ends the whole load without touching the dataset.
                    if (!SetNodeListToDataSetCombobox(parameterItem, tmpDefValue, tmpMinValue))
                    {
                        return false;
                    }
                }
                else
                {
                    parameterItem.Value = tmpDefValue;
                    // For numeric items the minimum text must parse as a double, and an empty
                    // Precision becomes 1.
                    double initValue = double.Parse(tmpMinValue);
                    if (string.IsNullOrEmpty(parameterItem.Precision))
                    {
                        parameterItem.Precision = "1";
                    }
                    else
                    {
                        // The parsed value is discarded; the call only makes a non-numeric
                        // precision throw FormatException, which goes on to the caller.
                        double.Parse(parameterItem.Precision);
                    }
                    // Precision doubles as a format string in which each 1 becomes 0. Precision
                    // 0.01 gives the format 0.00, so a minimum of -5 is stored as -5.00.
                    var tmp = parameterItem.Precision.Replace("1", "0");
                    parameterItem.InitValue = initValue.ToString(tmp);
                }

                // With no maximum text, SignalLogicBoundary is set to 50. Otherwise SignalLogic is
                // false when the value text ends with an asterisk and true when it does not.
                if (string.IsNullOrEmpty(tmpMaxValue))
                {
                    parameterItem.SignalLogicBoundary = 50;
                }
                else if (parameterItem.Value.Substring(parameterItem.Value.Length - 1, 1) == "*")
                {
                    parameterItem.SignalLogic = false;
                }
                else
                {
                    parameterItem.SignalLogic = true;
                }

                // Items without RefPrecision have their raw limits divided by their own precision,
                // using RANGE_1 when the precision does not parse. Precision 0.1 and OrgMaxValue
                // 100 give 1000.
                if (parameterItem.RefPrecision == "")
                {
                    double preNum = 1;
                    if (!double.TryParse(parameterItem.Precision, out preNum))
                    {
                        preNum = RANGE_1;
                    }
                    parameterItem.OrgMinValue = parameterItem.OrgMinValue / preNum;
                    parameterItem.OrgMaxValue = parameterItem.OrgMaxValue / preNum;
                }
                parameterItem.ReadingFile = false;
                parameterDataList.Add(parameterItem);
            }

            // The dataset is cleared and refilled only after the node loop, even when the loop
            // stopped early on a bad group.
            dataSet.ClearDataGridItemList();
            foreach (var dataGridItem in parameterDataList)
            {
                dataSet.AddDataGridItem(dataGridItem);
            }

            // SetDataGrid(true) runs only on a clean load. An empty node list loads cleanly but
            // still returns false.
            if (loadSuccess)
            {
                SetDataGrid(true);
            }
            else
            {
                return false;
            }

            if (parameterDataList.Count == RANGE_0)
            {
                return false;
            }

            return loadSuccess;
        }
        #endregion


    }
}
