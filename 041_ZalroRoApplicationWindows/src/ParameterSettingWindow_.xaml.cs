/*
 * Covers part of the parameter-setting window and a small holder class for electronic-gear items.
 * SaveSelectDeviceAppconfig copies a device and motor selection into application settings.
 * UpdateParameterWithDeviceAndMotorSelection recomputes one grid item's displayed value from
 * stored parameter values. DisplayDigitRange and DisplayIndexNo show hints for the selected row,
 * but only while the visibility flags that SetControlVisibleFlag captured are true.
 * SetControlVisibleFlag must therefore run before the display methods first collapse their text
 * blocks. The file-boundary helpers build the extension and filter that the compare window
 * receives, and GearSettingParamData bundles nine grid items into one read-only set.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using ZalroRo.Application.Data;
using ZalroRo.Application.Usb;
using ZalroRo.Common.Utility;
using ZalroRo.Service;
using ZalroRo.Service.Status;
using Setting = ZalroRo.Common.Config.Settings;
using ZalroRo.Service.UnitSystem;
using ZalroRo.SystemCommon;
using ZalroRo.Common.Windows;
using ZalroRo.Application.Xml;
using ZalroRo.Resource.Language;
using ZalroRo.Common.Data;
using System.Windows.Documents;
using System.Xaml;
using System.Windows.Markup;
using System.Windows.Resources;
using System.Windows.Controls.Primitives;
using ZalroRo.Application.Merge;
using ZalroRo.Application.Controls;
using System.Windows.Forms.Integration;
using System.Windows.Forms;

namespace ZalroRo.Application.Windows {
    /// <summary>
    /// ParameterSettingWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class ParameterSettingWindow : WindowBase, ICreateWithNewFile {

        public enum FileTypes { Devived, Base, NotFound };
        /// <summary>
        /// UnKnown is pinned to -1, so the other members take 0 to 3 and default(InputValueType) is
        /// Numeric, not UnKnown.
        /// </summary>
        public enum InputValueType { Numeric, Hexadecimal, List, Division, UnKnown = -1 };        
        /// <summary>
        /// Being a struct, each assignment or argument pass copies all six fields, so editing a
        /// copy leaves the original unchanged.
        /// </summary>
        private struct ParameterStruct {
            public string device_no;
            public Usb.Usb.DeviceTypes device_type;
            public int device_address;
            public string access_type;
            public int min_value;
            public int max_value;
        };
        /// <summary>
        /// These are static readonly, so they are read from the language XML once, at type
        /// initialization; a later language switch does not refresh them.
        /// </summary>
        private static readonly string PARAMETER = LanguageXmlSettings.getValue("commonParameter");
        private static readonly string PROGRAM = LanguageXmlSettings.getValue("commonProgram");
        private static readonly string INDIRECT_DATA = LanguageXmlSettings.getValue("commonIndirectData");
        private static readonly string SAVE_FILTER_FORMAT = LanguageXmlSettings.getValue("parameterSettingSaveFileFilter");
        private static readonly string DIALOG_TITLE = LanguageXmlSettings.getValue("softwereNameInfomation");
        /// <summary>
        /// Static, so one counter is shared by every instance of this window rather than kept per
        /// window.
        /// </summary>
        private static int totalOpenedCounter_ = 0; // 統計アップカウンタ

        #region DeviceSetting

        /// <summary>
        /// 上位コントローラING機能選択オブジェクトを指定したAppSettingファイルに設定
        /// </summary>
        private void SaveSelectDeviceAppconfig(string unitSeriesEng, string unitSubSeriesEng, string functionEng, string inputPower, string outPutCapacity, string mainPowerSupplyTypeEng, string sjNo, string motorNo, string motorClassificationEng, string encoderResolution, int encoderValue, int encInputDirectionKey, int poleSensorTypeKey, string motorTypeKey, double scaleResolution, double scalePitch, double scalePitchPerPulse, double scaleSetRadius, double motorMaxSpeed, double poleSensorOffset) {
            // Each key is written only when it already exists in the settings; a missing key is
            // skipped silently and never added. Every write passes false as the third argument.
            if (Setting.ContainsName("DeviceSeriesX")) {
                Setting.SetValue("DeviceSeriesX", unitSeriesEng, false);
            }
            if (Setting.ContainsName("DeviceSubSeriesX")) {
                Setting.SetValue("DeviceSubSeriesX", unitSubSeriesEng, false);
            }
            if (Setting.ContainsName("DeviceFunctionX")) {
                Setting.SetValue("DeviceFunctionX", functionEng, false);
            }
            if (Setting.ContainsName("DeviceInputVoltageX")) {
                Setting.SetValue("DeviceInputVoltageX", inputPower, false);
            }
            if (Setting.ContainsName("DeviceOutputCapacityX")) {
                Setting.SetValue("DeviceOutputCapacityX", outPutCapacity, false);
            }
            if (Setting.ContainsName("MainPowerSupplyTypeX")) {
                Setting.SetValue("MainPowerSupplyTypeX", mainPowerSupplyTypeEng, false);
            }
            if (Setting.ContainsName("DeviceSJNoX")) {
                Setting.SetValue("DeviceSJNoX", sjNo, false);
            }
            if (Setting.ContainsName("DeviceMotorNoX")) {
                Setting.SetValue("DeviceMotorNoX", motorNo, false);
            }
            if (Setting.ContainsName("MotorClassificationX")) {
                Setting.SetValue("MotorClassificationX", motorClassificationEng, false);
            }
            if (Setting.ContainsName("EncoderResolutionX")) {
                Setting.SetValue("EncoderResolutionX", encoderResolution, false);
            }
            if (Setting.ContainsName("MotorEncoderX")) {
                // encoderValue is converted to a string here, while the next two int keys are
                // passed as int and rely on a matching SetValue overload.
                Setting.SetValue("MotorEncoderX", encoderValue.ToString(), false);
            }
            if (Setting.ContainsName("EncoderInputDirectionValueX")) {
                Setting.SetValue("EncoderInputDirectionValueX", encInputDirectionKey, false);
            }
            if (Setting.ContainsName("PoleSensorTypeValueX")) {
                Setting.SetValue("PoleSensorTypeValueX", poleSensorTypeKey, false);
            }
            if (Setting.ContainsName("MotorTypeX")) {
                Setting.SetValue("MotorTypeX", motorTypeKey, false);
            }
            if (Setting.ContainsName("ScaleResolutionX")) {
                // double.ToString() formats with the current culture, so the stored text for 0.5
                // differs between '.' and ',' decimal-separator cultures.
                Setting.SetValue("ScaleResolutionX", scaleResolution.ToString(), false);
            }
            if (Setting.ContainsName("ScalePitchX")) {
                Setting.SetValue("ScalePitchX", scalePitch.ToString(), false);
            }
            if (Setting.ContainsName("ScalePitchPerPulseX")) {
                Setting.SetValue("ScalePitchPerPulseX", scalePitchPerPulse.ToString(), false);
            }
            if (Setting.ContainsName("ScaleSetRadiusX")) {
                Setting.SetValue("ScaleSetRadiusX", scaleSetRadius.ToString(), false);
            }
            if (Setting.ContainsName("MotorMaxSpeedX")) {
                Setting.SetValue("MotorMaxSpeedX", motorMaxSpeed.ToString(), false);
            }
            if (Setting.ContainsName("PoleSensorOffsetX")) {
                Setting.SetValue("PoleSensorOffsetX", poleSensorOffset.ToString(), false);
            }
        }

        #endregion

        #region AdditionalOperationCommand

        private void SetControlVisibleFlag()
        {
            // These two lines snapshot the current visibility of the blocks. Calling this after
            // DisplayDigitRange or DisplayIndexNo has collapsed a block records false, and later
            // display calls then return early and never show that block again.
            isVisibleDigitRange_ = (digitRangeTextBlock.Visibility == Visibility.Visible);
            isVisibleIndexNo_ = (indexNoTextBlock.Visibility == Visibility.Visible);
        }

        /// <summary>
        /// 電子歯車の変更に伴い再計算が必要なパラメータを更新する。
        /// </summary>
        /// <param name="paramVals"></param>
        /// <param name="item"></param>
        private void UpdateParameterWithDeviceAndMotorSelection(GlobalVariableSet.ParameterValues paramVals,
            ParameterSettingDataSet.DataGridItem item) {

            // NOP is only a placeholder; Contains overwrites it through its out parameter.
            GlobalVariableSet.ParameterValues.ParameterKeys paramKey
                = GlobalVariableSet.ParameterValues.ParameterKeys.NOP;
            double dCalcResult = 0;
            double dPrecisionMagnifyValue = 0;
            string sDispValue = "";
            string sCurValue = "";

            // 計算に使用するデータを取得
            if (paramVals.Contains(item.ParameterNo, out paramKey)) {
                // 取得したデータから現在値を計算しやすい形に変換
                sCurValue = paramVals.GetValue(paramKey);
                // When both positions are 0, the whole stored string is parsed; a failed TryParse
                // leaves dCalcResult at 0. Otherwise ResolutValue takes the value from the
                // StartPos–EndPos range of the string.
                if (item.StartPos == 0 && item.EndPos == 0) {
                    double.TryParse(sCurValue, out dCalcResult);
                }
                else {
                    dCalcResult = StringManipulations.ResolutValue(sCurValue, item.StartPos, item.EndPos);
                }

                // An empty Candidate means a plain numeric display. Precision is parsed as a
                // multiplier, so a stored value of 25 with Precision "0.5" shows "12.5"; an
                // unparsable Precision shows the raw value.
                if (item.Candidate.Equals("")) {
                    // 小数点つきで表示
                    if (double.TryParse(item.Precision, out dPrecisionMagnifyValue)) {
                        dCalcResult *= dPrecisionMagnifyValue;
                    }
                    sDispValue = dCalcResult.ToString();
                }
                else // ビット指定項目不可の為、候補あり or 文字 はこの分岐で処理
                {
                    // 記号対応
                    int iResult = (int)Math.Round(dCalcResult); // 計算結果の値
                    int iInitValue = (int)Math.Round(item.OrgInitValue); // 初期値                   
                    // GetCandidateCaption fills sDispValue through its out parameter from the
                    // rounded result, using both the item's InitValue and the rounded original
                    // initial value.
                    item.GetCandidateCaption(iResult, out sDispValue, item.InitValue, iInitValue);
                    item.SetSignalLogic(iResult);
                }

                // 計算結果を表示値に反映
                item.Value = sDispValue;
            }
        }

        /// <summary>
        /// Returns null when the grid or its selection is missing. Otherwise the path depends on
        /// the current language resource name and SWITCH_TYPE.
        /// </summary>
        private string SelectedParameterDetailsHtmlPath()
        {
            string htmlFile = null;
            if (parameterSettingDataGrid != null && parameterSettingDataGrid.SelectedItem != null) {
                ParameterSettingDataSet.DataGridItem dataGridItem
                    = parameterSettingDataGrid.SelectedItem as ParameterSettingDataSet.DataGridItem;
                string language = LanguageResource.Instance.CurrentLanguage.ResourceName;
                htmlFile = dataGridItem.GetParameterDetailsHtmlPath(language, SWITCH_TYPE);
            }
            return htmlFile;
        }

        /// <summary>
        /// 通信開始時に設定可能なコントロールを操作可能にする。
        /// </summary>
        private void SetCommunicationState() {

            // The safety status is cleared before the device controls are enabled.
            // ReleaseCommunicationState reverses both steps in mirrored order, so the two calls
            // are meant to be paired.
            GlobalVariableSet.SetSafetyStatus(GlobalVariableSet.WindowType.ParameterSettingWindow, false);
            this.CommunicationToDeviceOn();
        }

        /// <summary>
        /// 通信終了時に設定可能なコントロールを操作不可にする。
        /// </summary>
        private void ReleaseCommunicationState() {

            // Restoring the safety status to true marks the window as no longer communicating
            // before the controls are disabled.
            GlobalVariableSet.SetSafetyStatus(GlobalVariableSet.WindowType.ParameterSettingWindow, true);
            this.CommunicationToDeviceOff();
        }

        /// <summary>
        /// 桁範囲文字列から桁範囲文字列を表示
        /// </summary>
        /// <param name="item"></param>       
        private void DisplayDigitRange(ParameterSettingDataSet.DataGridItem item)
        {
            // When the flag is off, the block is left exactly as it is, including its text and
            // color.
            if (isVisibleDigitRange_ == false)
                return;

            if (item == null)
            {
                // A null item hides the block and skips the color update.
                this.digitRangeTextBlock.Visibility = System.Windows.Visibility.Collapsed;
                return;
            }           

            // An empty range string hides the block, but the following color check still runs on
            // that hidden block.
            string digitRange = item.GetDigitRange();
            if (String.IsNullOrEmpty(digitRange) == true)
            {
                this.digitRangeTextBlock.Visibility = System.Windows.Visibility.Collapsed;
            }
            else
            {
                this.digitRangeTextBlock.Visibility = System.Windows.Visibility.Visible;
                this.digitRangeTextBlock.Text = digitRange;
            }

            // Black marks a valid digit range and red an invalid one; the color is set even when
            // the text was just collapsed.
            if (item.IsCorrectDigitRange() == true)
            {
                digitRangeTextBlock.Foreground = System.Windows.Media.Brushes.Black;
            }
            else//赤文字の場合は誤りであることを示す。
            {
                digitRangeTextBlock.Foreground = System.Windows.Media.Brushes.Red;
            }
        }

        /// <summary>
        /// indexNo文字列を表示
        /// </summary>
        /// <param name="item"></param>
        private void DisplayIndexNo(ParameterSettingDataSet.DataGridItem item)
        {
            // The same early-exit rule as DisplayDigitRange, driven by the separately captured
            // index-number flag.
            if (isVisibleIndexNo_ == false)
                return;

            if (item == null)
            {
                this.indexNoTextBlock.Visibility = System.Windows.Visibility.Collapsed;
                return;
            }

            // A null or empty IndexNo hides the block; any other value is shown verbatim.
            if (String.IsNullOrEmpty(item.IndexNo) == true)
            {
                this.indexNoTextBlock.Visibility = System.Windows.Visibility.Collapsed;
            }
            else
            {
                this.indexNoTextBlock.Visibility = System.Windows.Visibility.Visible;
                this.indexNoTextBlock.Text = item.IndexNo;
            }
        }
        #endregion

        #region FileBoundary
        private static string CreateExtension(bool isMechatroLink3)
        {
            // The firmware type is the global MotorClassification value; the as cast yields null
            // if that value is not a string.
            var firmwareType = GlobalVariableSet.Instance.GetValue(GlobalVariableSet.GlobalKeys.MotorClassification) as string;
            var fileType = ResourceUtility.FileType.DAT_Parameter;
            // MECHATROLINK-III mode switches to the M3 parameter file type; every other case uses
            // the plain parameter type.
            if (isMechatroLink3)
            {
                fileType = ResourceUtility.FileType.DAT_M3Parameter;
            }
            return ResourceUtility.GetExtension(ResourceUtility.MODEL_TYPE_AUTO, ResourceUtility.FUNCTION_AUTO, fileType, firmwareType, string.Empty, true);
        }

        /// <summary>
        /// Convenience overload that pulls the driver series and function keys from the global
        /// variables and delegates to the four-argument version.
        /// </summary>
        private static string CreateOpenFileFilter(string extension)
        {
            var gVar = GlobalVariableSet.Instance;
            var driverSeriesKey = gVar.GetValue(GlobalVariableSet.GlobalKeys.DRIVER_SERIES_KEY) as string;
            var driverFunctionKey = gVar.GetValue(GlobalVariableSet.GlobalKeys.DRIVER_FUNCTION_KEY) as string; ;
            return CreateOpenFileFilter(driverSeriesKey, driverFunctionKey, extension);
        }

        private static string CreateOpenFileFilter(string driverSeriesKey,string driverFunctionKey, string extension, string extensionsmp="")
        {
            // The pattern comes from the language XML and receives series, function, extension and
            // an optional second extension (empty by default) as {0} to {3}.
            return string.Format(LanguageXmlSettings.getValue("parameterSettingFileFilter"), driverSeriesKey, driverFunctionKey, extension, extensionsmp);
        }

        /// <summary>
        /// The extension is computed once and used twice: inside the open-file filter and, prefixed
        /// with a dot, as DefaultExt (an extension "abc" gives ".abc").
        /// </summary>
        private CompareWindowInitInfo CreateCompareWindowInitInfo()
        {
            var extension = CreateExtension(this.isMechatroLink3);
            // The compare window receives this window as parent and the current Data set, so it
            // compares against the data loaded here.
            return new CompareWindowInitInfo()
            {
                ParentWindow = this,
                DataSet = this.Data,
                FileFilter = CreateOpenFileFilter(extension),
                DefaultExt = string.Format(".{0}", extension)
            };
        }
        #endregion

        /// <summary>
        /// Explicit interface implementation, so callers holding only an ICreateWithNewFile can
        /// open the window; it simply forwards to the class's own Show.
        /// </summary>
        void ICreateWithNewFile.Show()
        {
            Show();
        }
    }

    /// <summary>
    /// 電子歯車設定系のデータを一元管理するクラス
    /// </summary>
    class GearSettingParamData {

        /// <summary>
        /// Each private field is exposed only through a getter, so the nine items are fixed once
        /// the constructor has run.
        /// </summary>
        private ParameterSettingDataSet.DataGridItem settingMode_;
        public ParameterSettingDataSet.DataGridItem SettingMode { get { return settingMode_; } }
        private ParameterSettingDataSet.DataGridItem settingUnit_;
        public ParameterSettingDataSet.DataGridItem SettingUnit { get { return settingUnit_; } }
        private ParameterSettingDataSet.DataGridItem settingDecimalUnit_;
        public ParameterSettingDataSet.DataGridItem SettingDecimalUnit { get { return settingDecimalUnit_; } }
        private ParameterSettingDataSet.DataGridItem counterDistance_;
        public ParameterSettingDataSet.DataGridItem CounterDistance { get { return counterDistance_; } }
        private ParameterSettingDataSet.DataGridItem gearNumerator_;
        public ParameterSettingDataSet.DataGridItem GearNumerator { get { return gearNumerator_; } }
        private ParameterSettingDataSet.DataGridItem gearDenominator_;
        public ParameterSettingDataSet.DataGridItem GearDenominator { get { return gearDenominator_; } }
        private ParameterSettingDataSet.DataGridItem machineMovement_;
        public ParameterSettingDataSet.DataGridItem MachineMovement { get { return machineMovement_; } }
        private ParameterSettingDataSet.DataGridItem positionRange_;
        public ParameterSettingDataSet.DataGridItem PositionRange { get { return positionRange_; } }
        private ParameterSettingDataSet.DataGridItem codeSwitching_;
        public ParameterSettingDataSet.DataGridItem CodeSwitching { get { return codeSwitching_; } }

        /// <summary>
        /// Stores the nine given items as they are, with no null checks; the argument order must
        /// match the field order, because every argument has the same type and the compiler cannot
        /// catch a swap.
        /// </summary>
        public GearSettingParamData(
            ParameterSettingDataSet.DataGridItem settingModeItem,
            ParameterSettingDataSet.DataGridItem settingUnitItem,
            ParameterSettingDataSet.DataGridItem settingDecimalUnitItem,
            ParameterSettingDataSet.DataGridItem counterDistanceItem,
            ParameterSettingDataSet.DataGridItem gearNumeratorItem,
            ParameterSettingDataSet.DataGridItem gearDenominatorItem,
            ParameterSettingDataSet.DataGridItem machineMovementItem,
            ParameterSettingDataSet.DataGridItem positionRangeItem,
            ParameterSettingDataSet.DataGridItem codeSwitchingItem) {
            settingMode_ = settingModeItem;
            settingUnit_ = settingUnitItem;
            settingDecimalUnit_ = settingDecimalUnitItem;
            counterDistance_ = counterDistanceItem;
            gearNumerator_ = gearNumeratorItem;
            gearDenominator_ = gearDenominatorItem;
            machineMovement_ = machineMovementItem;
            positionRange_ = positionRangeItem;
            codeSwitching_ = codeSwitchingItem;
        }
    }
}
