/*
 * Prepares the frequency-response measurement window when WPF raises its initialization. It reads
 * the settings file and builds the load and save file filters, then attaches the control event
 * handlers. It fills the selection lists from DISPLAY_SETTING and MEASUREMENT_CONDITION and sets
 * up the cursors, the notch filter panel and the amplitude and phase graphs. Unless the window is
 * a FrequencyResponseMeasurementViewer, it then asks the USB device for its series, motor type,
 * extension board and analysis frequency. Several failures close the window part way through, and
 * some of them clear showInfoFlag first. The save filter joins two entries: one built by
 * CreateFrequencyResponseDataExtention and one built by CreateCsvExtention.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using Microsoft.Practices.Prism.Interactivity;
using Microsoft.Win32;
using ZalroRo.Application;
using ZalroRo.Application.Controls;
using ZalroRo.Application.DeviceControls;
using ZalroRo.Application.Usb;
using ZalroRo.Application.Windows.ViewModel.Frequency;
using ZalroRo.Application.Xml;
using ZalroRo.Application.Data;
using ZalroRo.Common;
using ZalroRo.Common.Controls;
using ZalroRo.Common.Data;
using ZalroRo.Common.Graph;
using ZalroRo.Common.Graph.Lib;
using ZalroRo.Common.Utility;
using ZalroRo.Common.Xml;
using ZalroRo.DataEditingSoftware.WindowSettings.Frequency;
using ZalroRo.SystemCommon;

namespace ZalroRo.Application.Windows
{
    using GraphTypes = FrequencyResponseMeasurementDataSet.GraphTypes;
    using Usb = ZalroRo.Application.Usb.Usb;

    public partial class FrequencyResponseMeasurementWindow : WindowBase
    {
        /// <summary>OnInitializedã¤ãã³ãã®å¼ã³åºã</summary>
        /// <param name="e">ã¤ãã³ãã¤ãã³ã</param>
        protected override void OnInitialized(EventArgs e)
        {
            // The base handling runs first, before any of this window's own setup below.
            base.OnInitialized(e);

            /* ï¼ï¼ï¼ è¨­å®å¤ãã¡ã¤ã«ã®èª­è¾¼å¦ç ï¼ï¼ï¼ */
            if (!readSettingFile())
            {
                // When the settings file cannot be read, showInfoFlag is cleared and the window
                // closes before any handler is attached or any list is filled, so nothing below
                // runs.
                this.showInfoFlag = false;
                this.Close();
                return;
            }

            /* ï¼ï¼ï¼ åå¾ãã¡ã¤ã«åãä½æ ï¼ï¼ï¼ */
            this.FILE_EXTENTION = ResourceUtility.GetExtension(this.series, ResourceUtility.FUNCTION_ALL, ResourceUtility.FileType.DAT_FrequencyResponse, ResourceUtility.MOTORCLS_ALL, string.Empty, true);
            // Setup continues only for the "VPH" series. For any other series value the method
            // returns here without closing the window, so no events are wired and no lists are
            // filled.
            if (this.series == "VPH")
            {

                // The load filter is a single localized string taken as it stands from the
                // language settings.
                this.FILE_FILTER = LanguageXmlSettings.getValue("frequencyResponseLoadFileFilterVPH");
                // The save filter holds two entries, the measurement data format first and CSV
                // second.
                this.SAVE_FILE_FILTER = CreateSaveFileFilter();
            }
            else
            {
                return;
            }

            WindowBase.UnQuoteControlHeader(this.Content as FrameworkElement);

            // ã¤ãã³ãè¿½å
            this.SourceInitialized += new EventHandler(this.WindowBase_SourceInitialized);
            // SourceInitialized and Loaded are attached during OnInitialized, so their handlers
            // run later in the window's lifecycle, once these fields are set.
            this.Loaded += new RoutedEventHandler(this.WindowBase_Loaded);
            // Both graph panels report left-button presses to the same handler, which has to tell
            // from its arguments which graph was clicked.
            this.amplitudePanel.GraphMouseLeftDown += new GraphEventHandler(this.GraphMouseLeftButtonDown);
            this.phasePanel.GraphMouseLeftDown += new GraphEventHandler(this.GraphMouseLeftButtonDown);
            this.saveAsButton.Click += new RoutedEventHandler(this.saveAsButton_Click);
            this.printButton.Click += new RoutedEventHandler(this.printButton_Click);
            this.captureButton.Click += new RoutedEventHandler(this.captureButton_Click);

            // コンボボックス
            this.amplitudeSelectionComboBox.SelectionChanged += new SelectionChangedEventHandler(this.amplitudeSelectionComboBox_SelectionChanged);
            this.phaseSelectionComboBox.SelectionChanged += new SelectionChangedEventHandler(this.phaseSelectionComboBox_SelectionChanged);
            this.colorSelectionComboBox.SelectionChanged += new SelectionChangedEventHandler(this.colorSelectionComboBox_SelectionChanged);
            this.backgroundSelectionComboBox.SelectionChanged += new SelectionChangedEventHandler(this.backgroundSelectionComboBox_SelectionChanged);
            this.thicknessSelectionComboBox.SelectionChanged += new SelectionChangedEventHandler(this.thicknessSelectionComboBox_SelectionChanged);
            this.screenSwitchSelectionComboBox.SelectionChanged += new SelectionChangedEventHandler(this.screenSwitchSelectionComboBox_SelectionChanged);
            this.measurementFreqSelectionComboBox.SelectionChanged += new SelectionChangedEventHandler(this.measurementFreqSelectionComboBox_SelectionChanged);

            // テキストボックス
            this.speedInstructionTextBox.KeyDown += new KeyEventHandler(this.speedInstructionTextBox_Check);
            this.offSetTextBox.KeyDown += new KeyEventHandler(this.offSetTextBox_Check);
            this.excitationTimeTextBox.KeyDown += new KeyEventHandler(this.excitationTimeTextBox_Check);
            this.permissibleMaximumSwingingTextBox.KeyDown += new KeyEventHandler(this.permissibleMaximumSwingingTextBox_Check);
            this.measurementCountTextBox.KeyDown += new KeyEventHandler(this.measurementCountTextBox_Check);
            // Each numeric text box gets two handlers: a KeyDown check and a LostFocus handler.
            // Input is therefore handled on each key and again when focus leaves the box.
            this.speedInstructionTextBox.LostFocus += new RoutedEventHandler(this.speedInstructionTextBox_LostFocus);
            this.offSetTextBox.LostFocus += new RoutedEventHandler(this.offSetTextBox_LostFocus);
            this.excitationTimeTextBox.LostFocus += new RoutedEventHandler(this.excitationTimeTextBox_LostFocus);
            this.permissibleMaximumSwingingTextBox.LostFocus += new RoutedEventHandler(this.permissibleMaximumSwingingTextBox_LostFocus);
            this.measurementCountTextBox.LostFocus += new RoutedEventHandler(this.measurementCountTextBox_LostFocus);

            // トグルボタン 
            this.beginningAndStopButton.IsRunningPropertyChangedEventHandler += new EventHandler(this.beginningAndStopButton_Click);
            this.closeButton.Click += new RoutedEventHandler(this.closeButton_Click);
            this.cursorASelectionButton.Click += new RoutedEventHandler(this.cursorASelectionButton_Click);
            this.cursorBSelectionButton.Click += new RoutedEventHandler(this.cursorBSelectionButton_Click);
            this.leftMovementButton.Click += new RoutedEventHandler(this.leftMovementButton_Click);
            this.rightMovementButton.Click += new RoutedEventHandler(this.rightMovementButton_Click);
            this.toggleButtonPeakSet.Click += new RoutedEventHandler(this.toggleButtonPeakSet_Click);

            // 規定時間経過後ボタンリピート秒間隔の設定
            this.leftMovementButton.Delay = 200;
            this.rightMovementButton.Delay = 200;
            this.leftMovementButton.Interval = 1;
            this.rightMovementButton.Interval = 1;

            /*
             * 動作条件範囲の表示設定
             */
            //発生加速度
            this.frequencyAddAmplitudeSpeedRange.Text
                = UnitUtility.GetRoundedString(this.MEASUREMENT_CONDITION.speedInstructionAmount.minValue, this.MEASUREMENT_CONDITION.speedInstructionAmount.degits)
                + LanguageXmlSettings.getValue("commonMarkSwungDash")
                + UnitUtility.GetRoundedString(this.MEASUREMENT_CONDITION.speedInstructionAmount.maxValue, this.MEASUREMENT_CONDITION.speedInstructionAmount.degits);
            //発生電流オフセット
            this.frequencyResponseAddAmplitudeOffSetRange.Text
                = UnitUtility.GetRoundedString(this.MEASUREMENT_CONDITION.offsetAmount.minValue, this.MEASUREMENT_CONDITION.offsetAmount.degits)
                + LanguageXmlSettings.getValue("commonMarkSwungDash")
                + UnitUtility.GetRoundedString(this.MEASUREMENT_CONDITION.offsetAmount.maxValue, this.MEASUREMENT_CONDITION.offsetAmount.degits);
            //発生加振時間
            this.frequencyResponseAddAmplitudeTimeRange.Text
                = this.MEASUREMENT_CONDITION.excitationTime.minValue.ToString()
                + LanguageXmlSettings.getValue("commonMarkSwungDash")
                + this.MEASUREMENT_CONDITION.excitationTime.maxValue.ToString();
            //誤差判定登録値（偏差）
            this.frequencyResponseMaxAmplitudeRange.Text
                = this.MEASUREMENT_CONDITION.maxSwingingPermit.minValue.ToString()
                + LanguageXmlSettings.getValue("commonMarkSwungDash")
                + this.MEASUREMENT_CONDITION.maxSwingingPermit.maxValue.ToString();
            //測定回数
            this.frequencyResponseMeasuringTimesRange.Text
                = this.MEASUREMENT_CONDITION.measurementFreq.minValue.ToString()
                + LanguageXmlSettings.getValue("commonMarkSwungDash")
                + this.MEASUREMENT_CONDITION.measurementFreq.maxValue.ToString();


            /*
             * コンボボックスの初期化（設定リストの項目を反映させる）
             */

            // 振幅比グラフのコンボボックス
            foreach (string contentCaption in this.DISPLAY_SETTING.amplitude_ContentCaption)
            {
                // Captions that parse as an integer are added as int items, and all others as
                // strings. For example, "10" becomes the number 10, while "x1" stays the text
                // "x1". A handler reading SelectedItem may therefore get either type.
                int number = 0;
                if (int.TryParse(contentCaption, out number))
                {
                    this.amplitudeSelectionComboBox.Items.Add(number);
                }
                else
                {
                    this.amplitudeSelectionComboBox.Items.Add(contentCaption);
                }
            }
            // 位相差グラフのコンボボックス
            foreach (string contentCaption in this.DISPLAY_SETTING.phase_ContentCaption)
            {
                // This uses the same int-or-string rule as the amplitude list, so phase items can
                // also mix both types.
                int number = 0;
                if (int.TryParse(contentCaption, out number))
                {
                    this.phaseSelectionComboBox.Items.Add(number);
                }
                else
                {
                    this.phaseSelectionComboBox.Items.Add(contentCaption);
                }
            }
            // 線の色選択コンボボックス
            foreach (string caption in this.DISPLAY_SETTING.lineColor_Caption)
            {
                // Captions are added as they stand, in configured order, so a selected index
                // equals the position in lineColor_Caption.
                this.colorSelectionComboBox.Items.Add(caption);
            }
            // 背景色選択コンボボックス
            foreach (string caption in this.DISPLAY_SETTING.background_Caption)
            {
                // As with colors, a selected index maps straight to its position in
                // background_Caption.
                this.backgroundSelectionComboBox.Items.Add(caption);
            }
            // 線の太さ選択コンボボックス
            foreach (string caption in this.DISPLAY_SETTING.thickness_Caption)
            {
                // As with colors, a selected index maps straight to its position in
                // thickness_Caption.
                this.thicknessSelectionComboBox.Items.Add(caption);
            }

            /*
             * 初期化
             */

            FrequencyResponseMeasurementDataSet dataSet = this.Data as FrequencyResponseMeasurementDataSet;

            // カーソルクラス
            dataSet.CursorData.CursorInitialize(3);
            // カーソルクラスに各画面のグラフカーソルをセット（カーソルクラスは必ず各画面のクラスから先に設定）
            this.cursor.Initialize(this.cursorGrid, dataSet.CursorData, 0);
            // dataSet comes from an 'as' cast and is used without a null check, so Data must hold
            // a FrequencyResponseMeasurementDataSet here. SyncValues is called only after
            // CursorInitialize(3) and after the cursor control is bound to the same CursorData.
            dataSet.CursorData.SyncValues();

            // ノッチフィルタパネルの初期化
            this.InitializeNotchFilter(notchFilter_);

            /*
             * グラフの初期化
             */
            try
            {
                // 振幅比グラフの設定
                this.setGraphArea(this.amplitudePanel, out ampGraphData, out ampXScale, out ampYScale);
                // 振幅比グラフのｙ軸の単位
                string dictionaryGainUnit;
                // The label is replaced only when the lookup returns true. Otherwise the y scale
                // keeps whatever label setGraphArea gave it.
                if (this.dictionaryUnitFromGraphType(GraphTypes.GraphAmplitudePhase, out dictionaryGainUnit))
                {
                    this.ampYScale.Label = dictionaryGainUnit;
                }
                // 振幅比グラフ枠線色
                this.amplitudePanel.FrameColor = this.GRAPH_SETTING.frameSwitch_FrameColorAmplitudePhase;

                // 位相差グラフの設定
                this.setGraphArea(this.phasePanel, out phGraphData, out phXScale, out phYScale);
                // 位相差グラフのｙ軸の単位
                string dictionaryPhaseUnit;
                // The same rule applies here: a failed lookup leaves the phase y-axis label as
                // setGraphArea left it.
                if (this.dictionaryUnitFromGraphType(GraphTypes.GraphAmplitude, out dictionaryPhaseUnit))
                {
                    this.phYScale.Label = dictionaryPhaseUnit;
                }
            }
            catch (Exception ex)
            {
                // The message shows the exception text, and the window closes. Execution does
                // not continue to the lines below.
                MessageBox.Show(ex.Message, COMMON_DIALOGTITLE, MessageBoxButton.OK, MessageBoxImage.Hand);
                this.Close();
                return;
            }
            //表示拡大を取得
            for (int i = 0; i < (this.DISPLAY_SETTING.screenSwitch_ContentCaption.Length); i++)
	        {
                // For each position i, every screen-switch content caption is scanned for one
                // whose text before the first comma parses to i, and only the first match is
                // added. Example: content captions ["1,a","0,b"] add screenSwitch_Caption[1] and
                // then screenSwitch_Caption[0]. A number with no caption is skipped, and a caption
                // whose number is negative or not below the array length is never added. The combo
                // order follows the leading numbers, not the array order.
                for (int j = 0; j < (this.DISPLAY_SETTING.screenSwitch_ContentCaption.Length); j++)
                {
                    int get_i = 0;
                    if (int.TryParse(this.DISPLAY_SETTING.screenSwitch_ContentCaption[j].Split(new char[] { ',' })[0], out get_i))
                    {
                        if (i == get_i)
                        {
                            this.screenSwitchSelectionComboBox.Items.Add(this.DISPLAY_SETTING.screenSwitch_Caption[j]);
                            break;
                        }
                    }
                }
            }
            //表示設定初期値取得
            if (DISPLAY_SETTING.screenSwitch_InitContentNo < this.screenSwitchSelectionComboBox.Items.Count)
                this.screenSwitchSelectionComboBox.SelectedIndex = this.DISPLAY_SETTING.screenSwitch_InitContentNo;

            /*
             * 制御ゲインNoの初期化
             */
            foreach (int contentCaption in this.MEASUREMENT_CONDITION.measurementGainNo_ContentCaption)
            {
                // Gain numbers are added as ints, so SelectedItem is an int and the index matches
                // the position in measurementGainNo_ContentCaption.
                this.measureGainNoComboBox.Items.Add(contentCaption);
            }
            //初期値
            this.measureGainNoComboBox.SelectedIndex = this.MEASUREMENT_CONDITION.measurementGainNo_InitContentNo;

            /*
             * 測定周波数の初期化
             */
            foreach (int contentCaption in this.MEASUREMENT_CONDITION.measurementFrequency_ContentCaption)
            {
                // Frequencies are added as ints. No selection is set here, so
                // measurementFreqSelectionComboBox starts with SelectedIndex -1 until something
                // else sets it.
                measurementFreqSelectionComboBox.Items.Add(contentCaption);
            }

            //位相差グラフ
            this.phYScale.Start = -180;
            this.phYScale.Span = 360;
            // Minimum and Maximum are both -180, so the scroll bar has a zero range and Value
            // stays at -180. The viewport matches the 360 span.
            this.phaseScrollBar.ViewportSize = this.phYScale.Span;
            this.phaseScrollBar.Minimum = -180;
            this.phaseScrollBar.Maximum = -180;
            this.phaseScrollBar.Value = this.phaseScrollBar.Minimum;
            //グラフの枠線
            this.phasePanel.FrameColor = this.GRAPH_SETTING.frameSwitch_FrameColorAmplitude;

            // Setting IsChecked from code raises Checked but not Click, so
            // toggleButtonPeakSet_Click does not run at startup.
            this.toggleButtonPeakSet.IsChecked = true;  

            //ビューワーではない場合
            if (!(this is FrequencyResponseMeasurementViewer))
            {
                try
                {
                    // Any UsbException thrown inside this block shows USB_ACCESS_ERR and resets
                    // the board and motor type. analysisFreq keeps its earlier value, and the
                    // window stays open.
                    Usb.SeriesTypes nowSerise = usb.SeriesType(Usb.AccessModeCheck.AccessFollow);
                    // This branch is taken only when the configured series is "VPH" and the device
                    // also reports VPH. Any other pairing goes to the else branch below.
                    if (this.series == "VPH" && nowSerise == Usb.SeriesTypes.VPH)
                    {
                        this.extensionBoard = Usb.ExtensionBordTypes.NONE;

                        if (this.series == "VC2")
                        {
                            // The analysis frequency is read as a word from device D at 0x100E in
                            // AccessFollow mode.
                            this.extensionBoard = this.usb.ExtensionBordType();
                            this.motorType = this.usb.MotorType(Usb.SeriesTypes.VC2);
                            this.analysisFreq = this.usb.ReadWordData(Usb.DeviceTypes.DeviceD, 0x100E, Usb.AccessModeCheck.AccessFollow);

                            if (this.analysisFreq == 0)
                            {
                                // A zero analysis frequency closes the window only for the S3 or
                                // M3 boards, each with its own message. With any other board,
                                // nothing happens here.
                                if (this.extensionBoard == Usb.ExtensionBordTypes.ExtensionBordS3)
                                {
                                    MessageBox.Show(MESSAGE_SSCNET3_CONNECT_ERROR, COMMON_DIALOGTITLE,
                                        MessageBoxButton.OK, MessageBoxImage.Hand);

                                    this.showInfoFlag = false;
                                    this.Close();
                                }
                                else if (this.extensionBoard == Usb.ExtensionBordTypes.ExtensionBordM3)
                                {
                                    MessageBox.Show(MESSAGE_MECHATROLINK3_CONNECT_ERROR, COMMON_DIALOGTITLE,
                                        MessageBoxButton.OK, MessageBoxImage.Hand);

                                    this.showInfoFlag = false;
                                    this.Close();
                                }
                            }
                            else
                            {
                                // A non-empty string from CheckFunctionRestriction names a
                                // restricted function. It is translated into the error message,
                                // and the window closes.
                                string restrictionFunction = this.usb.CheckFunctionRestriction(this.ToString());
                                if (restrictionFunction != "")
                                {
                                    MessageBox.Show(string.Format(MESSAGE_COMMON_EXTENTION_BOARD_CONNECT_ERROR, LanguageXmlSettings.getTranslatedValue(restrictionFunction)), COMMON_DIALOGTITLE, MessageBoxButton.OK, MessageBoxImage.Hand);
                                    this.showInfoFlag = false;
                                    this.Close();
                                }
                            }
                        }
                        else if (this.series == "VPH" && nowSerise == Usb.SeriesTypes.VPH)
                        {
                            // For VPH, the analysis frequency comes from ReciveAnalysisFrequency.
                            // If the function-restriction check then fails, the window closes and
                            // the return also skips the notch filter request.
                            this.analysisFreq = this.usb.ReciveAnalysisFrequency();
                            // 機能制限チェック
                            if (!CheckFunctionRestrictionVPH(this.usb, WINDOW_TITLE))
                            {
                                this.showInfoFlag = false;
                                this.Close();
                                return;
                            }
                            this.motorType = Usb.MotorTypes.TYPEUNKNOWN;
                            this.extensionBoard = Usb.ExtensionBordTypes.NONE;

                        }
                        else
                        {
                            // In this path analysisFreq is fixed at 5000, the motor type is read
                            // for SeriesVPS, and the board stays NONE as set above.
                            this.motorType = this.usb.MotorType(Usb.SeriesTypes.SeriesVPS);
                            this.analysisFreq = 5000;
                        }
                    }
                    else
                    {
                        // When the device does not match, the USB device is closed and the values
                        // are reset, with analysisFreq set to 0. The window stays open and still
                        // goes on to the notch filter request.
                        this.usb.CloseDevice();
                        this.extensionBoard = Usb.ExtensionBordTypes.NONE;
                        this.motorType = Usb.MotorTypes.TYPEUNKNOWN;
                        this.analysisFreq = 0;
                    }
                }
                catch (UsbException)
                {
                    MessageBox.Show(this.USB_ACCESS_ERR, COMMON_DIALOGTITLE, MessageBoxButton.OK, MessageBoxImage.Hand);
                    this.extensionBoard = Usb.ExtensionBordTypes.NONE;
                    this.motorType = Usb.MotorTypes.TYPEUNKNOWN;
                }

                // デバイスからノッチフィルタ設定を要求し
                // プロパティビューを更新する。
                this.notchFilterVm_.RecieveNotchFilterCommand.Execute(null);

            }
        }

        /// <summary>
        /// ノッチフィルター情報初期化
        /// </summary>
        /// <param name="notchFilters">ノッチフィルター</param>
        private void InitializeNotchFilter(NotchFilters notchFilters)
        {
            
            // A new view model is created on each call. It receives the notch filter
            // configuration, ds.CursorData (so ds must already be set), the server connection and
            // this window as messenger. The panel is read-only when the window is a
            // FrequencyResponseMeasurementViewer.
            this.notchFilterVm_ = new NotchFilterPanelViewItem();
            var Info = new NotchFilterPanelViewItemInitInfo()
            {
                Config = notchFilters,                      // ノッチフィルタ設定
                CursorData = ds.CursorData,                 // カーソルデータ
                Connection = this.connection_,              // 統合サーバへの接続
                Messenger = this,                           // メッセージ送信
                IsReadOnly = this is FrequencyResponseMeasurementViewer  // ビューワ判別
            };

            // The view model is initialized before it becomes the grid's DataContext, so the
            // grid's bindings first read it in its configured state.
            this.notchFilterVm_.Initialize(Info);

            // ノッチフィルターのDataContextを実行クラスに設定
            this.notchFilterGrid.DataContext = this.notchFilterVm_;
        }

        /// <summary>
        /// Builds the measurement data extension. A non-empty variation command gets a "_" prefix,
        /// so "A" is passed as "_A". A null or empty value is passed to GetExtension unchanged.
        /// </summary>
        private string CreateFrequencyResponseDataExtention()
        {
            var instance = ZalroRo.Application.Data.GlobalVariableSet.Instance;

            var command = instance.GetStringValue(GlobalVariableSet.GlobalKeys.StartCommand);
            var variationCommand =
                instance.GetStringValue(GlobalVariableSet.GlobalKeys.LaunchedFromComPlotCommandWithVariation);

            if (!String.IsNullOrEmpty(variationCommand))
                variationCommand = "_" + variationCommand;

            return ResourceUtility.GetExtension(this.series, ResourceUtility.FUNCTION_ALL,
                ResourceUtility.FileType.DAT_FrequencyResponse, ResourceUtility.MOTORCLS_ALL, variationCommand,
                true);
        }

        /// <summary>
        /// The CSV extension always uses an empty variation argument, so it does not change with
        /// the launch variation.
        /// </summary>
        private string CreateCsvExtention()
        {
            return ResourceUtility.GetExtension(this.series, ResourceUtility.FUNCTION_ALL,
                ResourceUtility.FileType.DAT_FrequencyResponseCsv, ResourceUtility.MOTORCLS_ALL, string.Empty, 
                true);
        }

        /// <summary>
        /// The two entries are joined with "|", the separator the file dialog Filter uses between
        /// entries. FilterIndex 1 therefore selects the data format and 2 selects CSV.
        /// </summary>
        private string CreateSaveFileFilter()
        {
            var value = this.CreateSaveFileFilter(this.CreateFrequencyResponseDataExtention());
            var csvValue = this.CreateSaveFileFilter(this.CreateCsvExtention());

            return String.Format("{0}|{1}", value, csvValue);
        }

        private string CreateSaveFileFilter(string ext)
        {
            // The same extension fills both placeholders of the localized format, {0} and {1}.
            return String.Format(LanguageXmlSettings.getValue("frequencyResponseSaveFileFilterVPH"), ext, ext);
        }
    }
}
