/*
 * Sets up and drives a frequency-response measurement window. OnInitialized loads the notch-filter
 * settings, builds the file filters, attaches the control handlers and fills the selection lists
 * from the display and measurement settings. It then prepares the cursor, the notch-filter view
 * item and the amplitude and phase graphs, and, unless the window is the read-only viewer, asks
 * the USB device for its series and analysis frequency. After that, dataChanged keeps the controls
 * and graph attributes in step with each changed data-set property. autoStart runs one adjustment
 * and, on failure, records status, writes LV data and exports the log to CSV; the helpers at the
 * end build the extension and save-filter strings.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.TextFormatting;
using System.IO;
using System.Linq;
using System.Windows.Documents;
using System.Windows.Shapes;
using System.Windows.Threading;

using Microsoft.Win32;
using System.Printing;
using ZalroRo.Application.Windows.ViewModel.Frequency;
using ZalroRo.Application.Xml;
using ZalroRo.Application.Data;
using ZalroRo.Common.Graph;
using ZalroRo.Common.Graph.Lib;
using ZalroRo.Common.Utility;
using ZalroRo.Common.Windows;
using ZalroRo.Common.Config;
using ZalroRo.Application.Usb;

using static ZalroRo.Application.Windows.ResourceUtility;
using FunctionFlags = ZalroRo.Application.Windows.ResourceUtility.Function;

namespace ZalroRo.Application.Windows
{
    /// <summary>Interaction logic for AutoFrequencyResponseMeasurementWindow.xaml</summary>
    public partial class AutoFrequencyResponseMeasurementWindow :
        WindowBase
    {
        /// <summary>
        /// Handles a change to one data-set property, identified by dataIndex.Id. An id ending in
        /// "2" is the second-axis copy: the last character is stripped before the switch, and axis1
        /// is cleared. For example, "GraphColor2" matches "GraphColor" with axis1 false. The
        /// selection controls are refreshed only for the first axis, while redraws happen for
        /// either axis. Ids not listed in the switch do nothing.
        /// </summary>
        private void dataChanged(FrequencyResponseMeasurementDataSet cd, DataIndex dataIndex)
        {
            string id = dataIndex.Id;
            bool axis1 = true;
            // An empty Id would make the start index -1 and Substring would throw, so every Id
            // reaching here must have at least one character.
            if (id.Substring(id.Length - 1, 1) == "2")
            {
                axis1 = false;
                id = id.Substring(0, id.Length - 1);
            }
            switch (id)
            {
                case "ScaleString":
                    // Only the first axis' scale is mirrored into the amplitude combo box.
                    // drawGraph runs for both axes, as in the phase and graph-type cases.
                    if (axis1)
                    {
                        setAmplitudeSelectionComboBox(cd);
                    }
                    drawGraph();
                    break;

                case "PhaseString":
                    if (axis1)
                    {
                        setPhaseSelectionComboBox(cd);
                    }
                    drawGraph();
                    break;

                case "GraphColor":
                    if (axis1)
                    {
                        setColorComboBox(colorSelectionComboBox,
                                         DISPLAY_SETTING.lineColor_Value,
                                         cd.GraphColor);
                    }

                    // The colour goes to the element at [0][0] of both the amplitude and the phase
                    // panel. Colour, background and line-type changes call RedrawGraphPanel,
                    // whereas scale, phase and graph-type changes call drawGraph.
                    amplitudePanel[0][0].Attribute.Color = ds.GraphColor;
                    phasePanel[0][0].Attribute.Color = ds.GraphColor;

                    RedrawGraphPanel();
                    break;

                case "GraphAreaColor":
                    if (axis1)
                    {
                        setColorComboBox(backgroundSelectionComboBox,
                                     DISPLAY_SETTING.background_Value,
                                     cd.GraphAreaColor);
                    }

                    usb.DebugLogging("GraphAreaColor " + ds.GraphAreaColor.ToString());
                    
                    amplitudePanel.GraphBackground = ds.GraphAreaColor;
                    phasePanel.GraphBackground = ds.GraphAreaColor;
                    RedrawGraphPanel();
                    break;

                case "LineType":
                    if (axis1)
                    {
                        setIntComboBox(thicknessSelectionComboBox,
                                lineTypeDictionary,
                                (int)cd.LineType);
                    }

                    // Thickness follows the line type: LineThin gives 1, LineBold gives 2 and
                    // LineThick gives 3. Any other value leaves the current thickness unchanged,
                    // but the panels are still redrawn.
                    switch (ds.LineType)
                    {
                        case FrequencyResponseMeasurementDataSet.LineTypes.LineThin:
                            amplitudePanel[0][0].Attribute.Thickness = 1;
                            phasePanel[0][0].Attribute.Thickness = 1;
                            break;
                            
                        case FrequencyResponseMeasurementDataSet.LineTypes.LineBold:
                            amplitudePanel[0][0].Attribute.Thickness = 2;
                            phasePanel[0][0].Attribute.Thickness = 2;
                            break;
                            
                        case FrequencyResponseMeasurementDataSet.LineTypes.LineThick:
                            amplitudePanel[0][0].Attribute.Thickness = 3;
                            phasePanel[0][0].Attribute.Thickness = 3;
                            break;
                    }
                    RedrawGraphPanel();
                    break;

                case "GraphType":
                    if (axis1)
                    {
                        setIntComboBox(screenSwitchSelectionComboBox,
                                       graphTypeDictionary,
                                       (int)cd.GraphType);
                    }
                    drawGraph();
                    break;

                case "MaxFrequency":
                    // For this and the following measurement-condition ids, a second-axis change
                    // returns at once and touches no control.
                    if (!axis1)
                    {
                        return;
                    }
                    setIntComboBox(measurementFreqSelectionComboBox,
                                    maxFrequencyDictionary,
                                    (int)cd.MaxFrequency);
                    break;

                case "AddAmpSpeed":
                    if (!axis1)
                    {
                        return;
                    }
                    // The speed and offset boxes show the data set's preformatted text properties,
                    // while the time, maximum-swing and count boxes use ToString of the raw
                    // values.
                    speedInstructionTextBox.Text = cd.AddAmpSpeedText;
                    break;

                case "AddAmpOffset":
                    if (!axis1)
                    {
                        return;
                    }
                    offSetTextBox.Text = cd.AddAmpOffsetText;
                    break;

                case "AddAmpTime":
                    if (!axis1)
                    {
                        return;
                    }
                    excitationTimeTextBox.Text = cd.AddAmpTime.ToString();
                    break;

                case "MaxAmp":
                    if (!axis1)
                    {
                        return;
                    }
                    permissibleMaximumSwingingTextBox.Text = cd.MaxAmp.ToString();
                    break;

                case "MeasuringTimes":
                    if (!axis1)
                    {
                        return;
                    }
                    measurementCountTextBox.Text = cd.MeasuringTimes.ToString();
                    break;
                // GainNo has no axis check, so either axis updates the gain combo box.
                // notchFilterVm_ changes its gain only when it is not read-only, and
                // InitializeNotchFilter makes it read-only exactly when the window is an
                // AutoFrequencyResponseMeasurementViewer.
                case "GainNo":
                    measureGainNoComboBox.SelectedIndex = ds.GainNo;
                    if (!notchFilterVm_.IsReadOnly)
                    {
                        notchFilterVm_.SelectGain(ds.GainNo);
                    }
                    break;
            }
        }

        /// <summary>
        /// Ignores all three arguments and simply refreshes the cursor's colours and then its
        /// values from its current data.
        /// </summary>
        private void cursorDataChanged(FrequencyResponseMeasurementDataSet cd, DataIndex dataIndex, String subId)
        {
            cursor.SetColors();
            cursor.SetValues();
        }
        protected override void OnControlChanged(ZalroRo.Common.Data.DataSet data, Control chgCtrl) { }
        /// <summary>
        /// These overrides report the function flags (ALL) and the GUI, DAT and VIS file types of
        /// this window to WindowBase. The STD type is Unknown.
        /// </summary>
        protected override Function getFunction()
        {
            return FunctionFlags.ALL;
        }
        protected override FileType getFileTypeGUI()
        {
            return FileType.GUI_AutoFrequencyResponse;
        }
        protected override FileType getFileTypeDAT()
        {
            return FileType.DAT_FrequencyResponse;
        }
        protected override FileType getFileTypeVIS()
        {
            return FileType.VIS_FrequencyResponse;
        }
        protected override FileType getFileTypeSTD()
        {
            return FileType.Unknown;
        }

        /// <summary>
        /// Runs the whole window setup in a fixed order after the base initialisation. Settings
        /// come first, then the file filters, handlers and lists, then the cursor, notch filter and
        /// graphs, and finally the device query. Each failing step closes the window and returns,
        /// so anything after it stays unset.
        /// </summary>
        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
            // Notchﾌｨﾙﾀ ｺﾝﾌｨｸﾞ取得
            if (!readSettingFile())
            {
                // showInfoFlag is cleared before Close here and on the close paths in the USB
                // check below.
                showInfoFlag = false;
                Close();
                return;
            }

            // ﾌｧｲﾙ拡張子の生成
            FILE_EXTENTION = GetExtension(series,
                                          FUNCTION_ALL,
                                          FileType.DAT_FrequencyResponse,
                                          MOTORCLS_ALL,
                                          string.Empty,
                                          true);
            // Only the VPH series sets the load and save filters and continues. Any other series
            // returns at the else below, so none of the handlers, lists or graphs after this point
            // are set up.
            if (series == "VPH")
            {
                FILE_FILTER = LanguageXmlSettings.getValue("frequencyResponseLoadFileFilterVPH");
                SAVE_FILE_FILTER = CreateSaveFileFilter();
            }
            else
            {
                return;
            }

            UnQuoteControlHeader(this.Content as FrameworkElement);
            // The SourceInitialized and Loaded handlers are attached here, before the window is
            // shown, so they run for this window's own events.
            SourceInitialized += new EventHandler(WindowBase_SourceInitialized);
            Loaded += new RoutedEventHandler(WindowBase_Loaded);
            // mouse click event
            amplitudePanel.GraphMouseLeftDown += new GraphEventHandler(GraphMouseLeftButtonDown);
            phasePanel.GraphMouseLeftDown += new GraphEventHandler(GraphMouseLeftButtonDown);

            //Event handler
            saveAsButton.Click += new RoutedEventHandler(saveAsButton_Click);
            printButton.Click += new RoutedEventHandler(printButton_Click);
            captureButton.Click += new RoutedEventHandler(captureButton_Click);
            amplitudeSelectionComboBox.SelectionChanged += new SelectionChangedEventHandler(amplitudeSelectionComboBox_SelectionChanged);
            phaseSelectionComboBox.SelectionChanged += new SelectionChangedEventHandler(phaseSelectionComboBox_SelectionChanged);
            colorSelectionComboBox.SelectionChanged += new SelectionChangedEventHandler(colorSelectionComboBox_SelectionChanged);
            backgroundSelectionComboBox.SelectionChanged += new SelectionChangedEventHandler(backgroundSelectionComboBox_SelectionChanged);
            thicknessSelectionComboBox.SelectionChanged += new SelectionChangedEventHandler(thicknessSelectionComboBox_SelectionChanged);
            screenSwitchSelectionComboBox.SelectionChanged += new SelectionChangedEventHandler(screenSwitchSelectionComboBox_SelectionChanged);
            measurementFreqSelectionComboBox.SelectionChanged += new SelectionChangedEventHandler(measurementFreqSelectionComboBox_SelectionChanged);
            speedInstructionTextBox.KeyDown += new KeyEventHandler(speedInstructionTextBox_Check);
            offSetTextBox.KeyDown += new KeyEventHandler(offSetTextBox_Check);
            excitationTimeTextBox.KeyDown += new KeyEventHandler(excitationTimeTextBox_Check);
            permissibleMaximumSwingingTextBox.KeyDown += new KeyEventHandler(permissibleMaximumSwingingTextBox_Check);
            measurementCountTextBox.KeyDown += new KeyEventHandler(measurementCountTextBox_Check);
            speedInstructionTextBox.LostFocus += new RoutedEventHandler(speedInstructionTextBox_LostFocus);
            offSetTextBox.LostFocus += new RoutedEventHandler(offSetTextBox_LostFocus);
            excitationTimeTextBox.LostFocus += new RoutedEventHandler(excitationTimeTextBox_LostFocus);
            permissibleMaximumSwingingTextBox.LostFocus += new RoutedEventHandler(permissibleMaximumSwingingTextBox_LostFocus);
            measurementCountTextBox.LostFocus += new RoutedEventHandler(measurementCountTextBox_LostFocus);
            // The start/stop control is wired to its IsRunning change event rather than to Click.
            // autoStart also assigns IsRunning directly around its adjustment run.
            beginningAndStopButton.IsRunningPropertyChangedEventHandler += new EventHandler(beginningAndStopButton_Click);
            closeButton.Click += new RoutedEventHandler(closeButton_Click);
            autoButton.Click += new RoutedEventHandler(autoButton_Click);
            autoTuneSet.Click += new RoutedEventHandler(autoTuneSet_Click);
            cursorASelectionButton.Click += new RoutedEventHandler(cursorASelectionButton_Click);
            cursorBSelectionButton.Click += new RoutedEventHandler(cursorBSelectionButton_Click);
            leftMovementButton.Click += new RoutedEventHandler(leftMovementButton_Click);
            rightMovementButton.Click += new RoutedEventHandler(rightMovementButton_Click);
            toggleButtonPeakSet.Click += new RoutedEventHandler(toggleButtonPeakSet_Click);

            leftMovementButton.Delay = rightMovementButton.Delay = 200;
            leftMovementButton.Interval = rightMovementButton.Interval = 1;
            
            // Each range label is the minimum, the language's swung-dash mark and the maximum.
            // Only the speed and offset limits are rounded to their configured digits; the other
            // limits use plain ToString.
            frequencyAddAmplitudeSpeedRange.Text = UnitUtility.GetRoundedString(MEASUREMENT_CONDITION.speedInstructionAmount.minValue, MEASUREMENT_CONDITION.speedInstructionAmount.degits)
                + LanguageXmlSettings.getValue("commonMarkSwungDash")
                + UnitUtility.GetRoundedString(MEASUREMENT_CONDITION.speedInstructionAmount.maxValue, MEASUREMENT_CONDITION.speedInstructionAmount.degits);
            frequencyResponseAddAmplitudeOffSetRange.Text = UnitUtility.GetRoundedString(MEASUREMENT_CONDITION.offsetAmount.minValue, MEASUREMENT_CONDITION.offsetAmount.degits)
                + LanguageXmlSettings.getValue("commonMarkSwungDash")
                + UnitUtility.GetRoundedString(MEASUREMENT_CONDITION.offsetAmount.maxValue, MEASUREMENT_CONDITION.offsetAmount.degits);
            frequencyResponseAddAmplitudeTimeRange.Text = MEASUREMENT_CONDITION.excitationTime.minValue.ToString()
                + LanguageXmlSettings.getValue("commonMarkSwungDash")
                + MEASUREMENT_CONDITION.excitationTime.maxValue.ToString();
            frequencyResponseMaxAmplitudeRange.Text = MEASUREMENT_CONDITION.maxSwingingPermit.minValue.ToString()
                + LanguageXmlSettings.getValue("commonMarkSwungDash")
                + MEASUREMENT_CONDITION.maxSwingingPermit.maxValue.ToString();
            frequencyResponseMeasuringTimesRange.Text = MEASUREMENT_CONDITION.measurementFreq.minValue.ToString()
                + LanguageXmlSettings.getValue("commonMarkSwungDash")
                + MEASUREMENT_CONDITION.measurementFreq.maxValue.ToString();

            // 表示項目(振幅)
            foreach (string sAmplitude in DISPLAY_SETTING.amplitude_ContentCaption)
            {
                int iAmplitude;
                if (Int32.TryParse(sAmplitude, out iAmplitude))
                {
                    amplitudeSelectionComboBox.Items.Add(iAmplitude);
                }
                else
                {
                    amplitudeSelectionComboBox.Items.Add(sAmplitude);
                }
            }
            // 表示項目(位相)
            foreach (string sPhase in DISPLAY_SETTING.phase_ContentCaption)
            {
                int iPhase;
                if (Int32.TryParse(sPhase, out iPhase))
                {
                    phaseSelectionComboBox.Items.Add(iPhase);
                }
                else
                {
                    phaseSelectionComboBox.Items.Add(sPhase);
                }
            }
            // グラフ色設定
            foreach (string sLineColor in DISPLAY_SETTING.lineColor_Caption)
            {
                colorSelectionComboBox.Items.Add(sLineColor);
            }
            // 背景色設定
            foreach (string sBackgroundColor in DISPLAY_SETTING.background_Caption)
            {
                backgroundSelectionComboBox.Items.Add(sBackgroundColor);
            }
            // 線幅設定
            foreach (string sThickness in DISPLAY_SETTING.thickness_Caption)
            {
                thicknessSelectionComboBox.Items.Add(sThickness);
            }
            
            // The `as` cast gives null for any other data type, and the next line would then
            // throw. Data must therefore already be a FrequencyResponseMeasurementDataSet here.
            FrequencyResponseMeasurementDataSet dataSet = Data as FrequencyResponseMeasurementDataSet;
            // The cursor data is initialised before the cursor view is bound to cursorGrid, and
            // its values are synchronised only after that binding.
            dataSet.CursorData.CursorInitialize(3);
            cursor.Initialize(cursorGrid, dataSet.CursorData, 0);
            dataSet.CursorData.SyncValues();

            // NotchFilter
            InitializeNotchFilter(notchFilter_);

            //  Amp Graph
            try
            {
                // setGraphArea returns the graph data and the X and Y scales through out
                // parameters. The Y label is replaced only when dictionaryUnitFromGraphType finds
                // a unit; otherwise the label set up there is kept.
                setGraphArea(amplitudePanel,
                                     out ampGraphData,
                                     out ampXScale,
                                     out ampYScale);
                string sLabel;
                if (dictionaryUnitFromGraphType(
                            FrequencyResponseMeasurementDataSet.GraphTypes.GraphAmplitudePhase,
                            out sLabel))
                {
                    ampYScale.Label = sLabel;
                }
                amplitudePanel.FrameColor = GRAPH_SETTING.frameSwitch_FrameColorAmplitudePhase;

                // Phase Graph
                setGraphArea(phasePanel,
                                     out phGraphData,
                                     out phXScale,
                                     out phYScale);
                if (dictionaryUnitFromGraphType(
                            FrequencyResponseMeasurementDataSet.GraphTypes.GraphAmplitude,
                            out sLabel))
                {
                    phYScale.Label = sLabel;
                }
            }
            catch (Exception ex)
            {
                // When graph setup fails, the window is closed and the rest of the setup is skipped.
                MessageBox.Show(ex.Message, COMMON_DIALOGTITLE, MessageBoxButton.OK, MessageBoxImage.Error);
                // Unlike the device-check close paths, this one leaves showInfoFlag as it is.
                Close();
                return;
            }
            // 画面切替設定
            for (int i = 0; i < DISPLAY_SETTING.screenSwitch_ContentCaption.Length; i++)
            {
                for (int j = 0; j < DISPLAY_SETTING.screenSwitch_ContentCaption.Length; j++)
                {
                    int iValue;
                    if (!Int32.TryParse(DISPLAY_SETTING.screenSwitch_ContentCaption[j].Split(',')[0], out iValue))
                    {
                        continue;
                    }
                    if (i != iValue)
                    {
                        continue;
                    }
                    screenSwitchSelectionComboBox.Items.Add(DISPLAY_SETTING.screenSwitch_Caption[j]);
                    break;
                }
            }
            // The initial screen is selected only if its index exists among the items added;
            // otherwise the combo box keeps its current selection.
            if (DISPLAY_SETTING.screenSwitch_InitContentNo < screenSwitchSelectionComboBox.Items.Count)
            {
                screenSwitchSelectionComboBox.SelectedIndex = DISPLAY_SETTING.screenSwitch_InitContentNo;
            }

            // 測定ｹﾞｲﾝ選択
            foreach (int iMeasurementGainNo in MEASUREMENT_CONDITION.measurementGainNo_ContentCaption)
            {
                measureGainNoComboBox.Items.Add(iMeasurementGainNo);
            }
            measureGainNoComboBox.SelectedIndex = MEASUREMENT_CONDITION.measurementGainNo_InitContentNo;

            // 測定周波数
            foreach (int iMeasurementFrequency in MEASUREMENT_CONDITION.measurementFrequency_ContentCaption)
            {
                measurementFreqSelectionComboBox.Items.Add(iMeasurementFrequency);
            }

            // 位相スクロールバー
            phYScale.Start = -180;
            phYScale.Span = 360;
            phaseScrollBar.ViewportSize = phYScale.Span;
            phaseScrollBar.Minimum = -180;
            phaseScrollBar.Maximum = -180;
            phaseScrollBar.Value = phaseScrollBar.Minimum;

            // グラフ枠線の色
            phasePanel.FrameColor = GRAPH_SETTING.frameSwitch_FrameColorAmplitude;

            toggleButtonPeakSet.IsChecked = true;

            // The viewer subclass skips the whole device query and the notch-filter read.
            if (!(this is AutoFrequencyResponseMeasurementViewer))
            {
                // usb通信により解析周波数を取得する
                try
                {
                    // AccessForce is passed to the series query. Only when the window's series and
                    // the connected device are both VPH does the branch below read the analysis
                    // frequency. Otherwise the device is closed, and the board, motor and
                    // frequency fields are reset, with analysisFreq set to 0.
                    Usb.Usb.SeriesTypes AA51SeriesTypes = usb.SeriesType(Usb.Usb.AccessModeCheck.AccessForce);
                    // VPH時はATMIDを取得して解析周波数設定
                    if (series == "VPH" && AA51SeriesTypes == Usb.Usb.SeriesTypes.VPH)
                    {
                        extensionBoard = Usb.Usb.ExtensionBordTypes.NotConnected;

                        if (series == "VC2")
                        {
                            // ExtensionBordTypeを取得する(SSCNET3/Mechatrolink3)
                            extensionBoard = usb.ExtensionBordType();
                            // モータタイプを取得する
                            motorType = usb.MotorType(Usb.Usb.SeriesTypes.VC2);
                            // 解析周波数リード
                            analysisFreq = usb.ReadWordData(Usb.Usb.DeviceTypes.DeviceD, 0x100E, Usb.Usb.AccessModeCheck.AccessForce);

                            // 解析周波数が未設定の場合のエラーチェック (SSCNET3/Mechatrolink3)
                            if (analysisFreq == 0 && extensionBoard == Usb.Usb.ExtensionBordTypes.SSCNET3)
                            {
                                MessageBox.Show(MESSAGE_SSCNET3_CONNECT_ERROR, COMMON_DIALOGTITLE, MessageBoxButton.OK, MessageBoxImage.Error);
                                showInfoFlag = false;
                                Close();
                            }
                            else if (analysisFreq == 0 && extensionBoard == Usb.Usb.ExtensionBordTypes.Mechatrolink3)
                            {
                                MessageBox.Show(MESSAGE_MECHATROLINK3_CONNECT_ERROR, COMMON_DIALOGTITLE, MessageBoxButton.OK, MessageBoxImage.Error);
                                showInfoFlag = false;
                                Close();
                            }
                            else if (analysisFreq != 0)
                            {
                                // 拡張機能ボードで必要な機能をチェック
                                string needFunction = usb.CheckFunctionRestriction(this.ToString());
                                if (needFunction != String.Empty)
                                {
                                    MessageBox.Show(String.Format(MESSAGE_COMMON_EXTENTION_BOARD_CONNECT_ERROR,
                                        LanguageXmlSettings.getTranslatedValue(needFunction)),
                                        COMMON_DIALOGTITLE, MessageBoxButton.OK, MessageBoxImage.Error);
                                    showInfoFlag = false;
                                    Close();
                                }
                            }
                        }
                        else if (series == "VPH" && AA51SeriesTypes == Usb.Usb.SeriesTypes.VPH)
                        {
                            // 解析周波数を取得する
                            analysisFreq = usb.ReciveAnalysisFrequency();
                            if (!CheckFunctionRestrictionVPH(usb, WINDOW_TITLE))
                            {
                                showInfoFlag = false;
                                Close();
                                return;
                            }
                            motorType = Usb.Usb.MotorTypes.UnKnow;
                            extensionBoard = Usb.Usb.ExtensionBordTypes.NotConnected;
                        }
                        else
                        {
                            motorType = usb.MotorType(Usb.Usb.SeriesTypes.SeriesVPS);
                            analysisFreq = VPH_EEPROM_TO_RAM_OFFSET;
                        }
                    }
                    else
                    {
                        usb.CloseDevice();

                        extensionBoard = Usb.Usb.ExtensionBordTypes.NotConnected;
                        motorType = Usb.Usb.MotorTypes.UnKnow;
                        analysisFreq = 0;
                    }
                }
                catch (UsbException)
                {
                    extensionBoard = Usb.Usb.ExtensionBordTypes.NotConnected;
                    motorType = Usb.Usb.MotorTypes.UnKnow;
                }
                // Reads the notch-filter settings after a successful device query and also after a
                // UsbException. Only the return after the VPH restriction check skips this read.
                notchFilterVm_.RecieveNotchFilterCommand.Execute(null);
            }
            // When the shared ObdeLorData instance reports HideAndClose above 3, the fully set-up
            // window is minimised and hidden instead of being shown.
            ObdeLorData niEATAData = ObdeLorData.Instance;
            if (niEATAData != null && niEATAData.HideAndClose > 3)
            {
                WindowState = System.Windows.WindowState.Minimized;
                Hide();
                return;
            }
        }

        private void autoTuneSet_Click(object sender, RoutedEventArgs e)
        {
            // Stores the nullable IsChecked value. autoStart compares it with true, so an
            // unchecked or indeterminate box runs the plain adjustment. The sender must be a
            // CheckBox, or the cast throws.
            this.autoTuneStatus_ = ((CheckBox) sender).IsChecked;
        }
        /// <summary>
        /// The button is disabled only while autoStart runs synchronously on this thread, and it is
        /// enabled again once autoStart returns.
        /// </summary>
        private void autoButton_Click(object sender, RoutedEventArgs e)
        {
            ((Button)sender).IsEnabled = false;
            autoStart();
            ((Button)sender).IsEnabled = true;
        }

        /// <summary>
        /// Runs either the automatic adjustment or a single AdjustmentProc for CurrentMode,
        /// depending on the auto-tune check box. In the single-run case, an empty or null message
        /// means success, and any other message triggers the failure handling below.
        /// </summary>
        public void autoStart()
        {
            if (autoTuneStatus_ == true)
            {
                AutoAdjustmentStart();
            }
            else
            {
                // IsRunning is set before the procedure and cleared after it whether it succeeds
                // or throws, because the exception is caught in between.
                beginningAndStopButton.IsRunning = true;
                string sMessage = null;
                try
                {
                    // An exception's message is taken as sMessage, so a non-empty sMessage marks a failure.
                    AdjustmentProc(CurrentMode, out sMessage);
                }
                catch (Exception ex)
                {
                    sMessage = ex.Message;
                }
                beginningAndStopButton.IsRunning = false;
                if (!string.IsNullOrEmpty(sMessage))
                {
                    // 失敗
                    ObdeLorData niEATAData = ObdeLorData.Instance;
                    // CurrentMode becomes Failure before the log path is built. GetLogFilePath
                    // therefore receives "Failure" as its mode text, for example
                    // GetLogFilePath(false, "FreqRes", "Failure").
                    CurrentMode = AdjustmentMode.Failure;

                    if (niEATAData != null)
                    {
                        // The failure message is shown through the shared instance's status text.
                        // If the instance is null, only CurrentMode changes and nothing is logged
                        // or written.
                        niEATAData.StatusTextBlock = sMessage;
                        // A failure moves a started sequence to step13; Stopping means no sequence
                        // has started.
                        if (niEATAData.NiEATstep != ObdeLorData.step.Stopping)
                        {
                            niEATAData.NiEATstep = ObdeLorData.step.step13;
                        }

                        // With onlyFilter false, the initial LV data is written for the current
                        // gain number; with onlyFilter true, the start LV data is written instead.
                        if (niEATAData.onlyFilter == false)
                        {
                            WriteInitLvData(ds.GainNo);
                        }
                        else
                        {
                            WriteStartLvData(ds.GainNo);
                        }

                        writeLog("\r\n@調整失敗", true);

                        // 調整失敗時はlogファイルをcsvに出力する
                        string path = this.GetLogFilePath(false, "FreqRes", CurrentMode.ToString());
                        // Only the file-name part of the path is logged, and it is logged before
                        // WriteCsvFile2 writes the file.
                        writeLog(string.Format("Logファイル出力:{0}", System.IO.Path.GetFileName(path)), true);
                        WriteCsvFile2(path, true);
                        // In the filter-only case the flag is reset before the window closes, so
                        // the next run starts with onlyFilter false.
                        if (niEATAData.onlyFilter == true)
                        {
                            niEATAData.onlyFilter = false;
                            Close();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// NotchのViewItemを初期化する
        /// </summary>
        /// <param name="notchFilters">notchパラメータ</param>
        private void InitializeNotchFilter(ZalroRo.DataEditingSoftware.WindowSettings.Frequency.NotchFilters notchFilters)
        {
            // Builds the notch-filter view item from the settings, the data set's cursor data, the
            // connection and this window as messenger. It is read-only exactly when this window is
            // the viewer subclass. DataContext is assigned after Initialize, so the grid's
            // bindings see an item that is already initialised.
            this.notchFilterVm_ = new NotchFilterPanelViewItem();
            
            var initInfo = new NotchFilterPanelViewItemInitInfo
            {
                Config = notchFilters,
                CursorData = this.ds.CursorData,
                Connection = this.connection_,
                Messenger = this,
                IsReadOnly = this is AutoFrequencyResponseMeasurementViewer,
            };

            this.notchFilterVm_.Initialize(initInfo);
            
            this.notchFilterGrid.DataContext = this.notchFilterVm_;
        }
        #region ”共通関数”
        /// <summary>
        /// Builds the frequency-response data extension from the global EddType value. A non-empty
        /// value gets a leading underscore, so "ABC" becomes the suffix "_ABC". A null or empty
        /// value is passed to GetExtension unchanged.
        /// </summary>
        private string CreateFrequencyResponseDataExtention()
        {
            GlobalVariableSet globalVariableSet = GlobalVariableSet.Instance;
            // 取込み先のﾓｰﾄﾞ
            String mode = globalVariableSet.GetStringValue(GlobalVariableSet.GlobalKeys.ImportMode);
            // 自由ﾃﾞｰﾀ
            String eddType = globalVariableSet.GetStringValue(GlobalVariableSet.GlobalKeys.EddType);
            if (String.IsNullOrEmpty(eddType) == false)
            {
                eddType = String.Concat("_", eddType);
            }

            // ﾌｧｲﾙの拡張子
            return ResourceUtility.GetExtension(series,
                                                FUNCTION_ALL,
                                                FileType.DAT_FrequencyResponse,
                                                MOTORCLS_ALL,
                                                eddType,
                                                true);
        }
        #endregion ”共通関数”
        #region CSV保存対応
        /// <summary>
        /// CSV保存用拡張子作成
        /// </summary>
        private string CreateCsvExtention()
        {
            // Uses the same arguments as the data extension, except for the CSV file type and an
            // empty suffix, so EddType never affects the CSV extension.
            return ResourceUtility.GetExtension(series,
                                                FUNCTION_ALL,
                                                FileType.DAT_FrequencyResponseCsv,
                                                MOTORCLS_ALL,
                                                 string.Empty,
                                                 true);
        }

        /// <summary>
        /// 保存時の拡張子フィルタ作成
        /// </summary>
        private string CreateSaveFileFilter()
        {
            // Joins the data-file filter and the CSV filter with "|", in that order. When each
            // template expands to one description|pattern pair, filter index 1 selects the data
            // format and index 2 selects CSV.
            string settingFormat = CreateSaveFileFilter(CreateFrequencyResponseDataExtention());
            string csvFormat = CreateSaveFileFilter(CreateCsvExtention());

            return string.Format("{0}|{1}", settingFormat, csvFormat);
        }

        private string CreateSaveFileFilter(string ext)
        {
            // The extension fills both {0} and {1} of the language template, so it can appear in
            // both the description and the pattern.
            return string.Format(LanguageXmlSettings.getValue("frequencyResponseSaveFileFilterVPH"), ext, ext);
        }
        #endregion
    }
}
