/*
 * Drives a gain-adjustment window over USB. The constructor sets usb and FileName before
 * InitializeComponent, whose XAML load raises OnInitialized. OnInitialized parses the settings XML
 * into dataSet_.ItemData, with one group per gain switch, each holding an ATLv row list and step
 * lists. It then maps the fixed XAML controls into row-indexed arrays and wires the switch and tab
 * handlers. Edits go to device RAM through model_. Register copies RAM to EEPROM, Reset copies
 * EEPROM back, and levelData keeps each switch's auto tuning level from before its first up or
 * down step. A one-second timer follows USB connection changes, and closing asks whether to save
 * or restore any differences.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using System.Xml;

using ZalroRo.Application.Data;
using ZalroRo.Application.Data.Files;
using ZalroRo.Application.Xml;
using ZalroRo.Application.Controls;
using ZalroRo.Application.Usb;
using ZalroRo.Common.Utility;
using ZalroRo.Common.Data;
using ZalroRo.Service;
using ZalroRo.Common.Controls;
using ZalroRo.Common.Xml;
using static ZalroRo.Application.Data.GlobalVariableSet;
using ZalroRo.Application.Windows.Model;
using ZalroRo.Application.Windows.ViewModel;
using Config = ZalroRo.Common.Config;
using FBFilterSetting = ZalroRo.Application.Data.Const.Status.FBFilterSetting;

namespace ZalroRo.Application.Windows
{
    /// <summary>
    /// AutoRealTimeGainAdjustmentWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class AutoRealTimeGainAdjustmentWindow : WindowBase
    {
        #region Fields
        /// <summary>
        /// Shared GlobalVariableSet singleton; GetDeviceSeries, GetDeviceType and GetGlobalKeyValue
        /// read the device series, device type and other keys from it.
        /// </summary>
        readonly GlobalVariableSet global = GlobalVariableSet.Instance;

        // 画面データ更新中フラグ
        private bool onDataChangeFlag;

        // USB通信
        private Usb.Usb usb;

        // USBの状態監視用
        private DispatcherTimer usbCheckTimer_;

        // USBの状態
        private bool lastUsbState_;

        // Window終了状態
        private bool isClosing_;

        // タブのTextBlock
        private TextBlock[] atlvParamNoTextBlocks_;
        /// <summary>
        /// Indexed as [step, row]. The first index is the step tab index minus one (0 to 3), and
        /// the second is the parameter row (0 to 7). The separator, caption and spin box arrays
        /// below use the same layout, so one pair of indices addresses one cell on every array.
        /// </summary>
        private TextBlock[,] stepParamNoTextBlocks_;

        // タブのTextBlock：セパレータ
        private TextBlock[] atlvSeparatorTextBlocks_;
        private TextBlock[,] stepSeparatorTextBlocks_;

        // タブのTextBlock：パラメータの説明
        private TextBlock[] atlvCaptionTextBlocks_;
        private TextBlock[,] stepCaptionTextBlocks_;

        // タブのTextBox
        private TextBox[] atlvTextBoxs_;

        // タブのTextBlock：単位
        private TextBlock[] atlvUnitTextBlocks_;

        // タブのSpinBox
        private SpinBoxUserControl[] atlvSpinBoxs_;
        private SpinBoxUserControl[,] stepSpinBoxs_;

        // 型番（種類）
        private string seriesType;
        // 形式（種類）
        private string deviceType;

        // DeviceStatus
        private Device.DeviceStatus devSt_;

        // オートチューニングレベルの設定ファイル情報
        private List<Data.Files.AutoTuningLevelSettingFile.ItemStruct> atlList_;

        // DataSetインスタンス
        private RealTimeGainAdjustmentDataSet dataSet_;

        /// <summary>
        /// Tab index last handled by stepTab_SelectionChanged. It starts at 0, so setting
        /// stepTab.SelectedIndex to 0 during OnInitialized returns there at once without reading
        /// the device.
        /// </summary>
        private int preTabIndex_;
        /// <summary>
        /// Step list index of the selected tab. Tab 0 is the ATLv tab, so tab 2 gives step index 1
        /// and the ATLv tab gives -1. Only the step handlers use it, and only while a step tab is
        /// selected.
        /// </summary>
        private int StepIndex
        {
            get
            {
                return this.stepTab.SelectedIndex - 1;
            }
        }

        /// <summary>
        /// Only passed on to FrequencySpectrumWindow together with connection_.
        /// </summary>
        private IStatusProvider statusProvider_;

        /// <summary>
        /// Stays true until WindowLoaded. While it is true, FBFilterOrderSelectionChanged and
        /// StepComboBoxSelectionChanged ignore the selection changes raised while the controls are
        /// filled.
        /// </summary>
        private bool loadStartFlg = true;        //読込中フラグ

        // モデルオブジェクト
        private RealTimeServoAdjustmentModel model_ = RealTimeServoAdjustmentModel.Instance;

        // ゲイン調整直後はデバイス値が即時反映しないため、遅延させてデバイス値をセットする
        private AsyncUpdater stepItemDeviceValuesUpdater_ = new AsyncUpdater();

        /// <summary>
        /// While true, gain switch changes skip every device read. FB filter setting changes send
        /// nothing, and spin box edits skip the FB filter run. WindowLoaded clears it after the
        /// first layout is complete.
        /// </summary>
        private bool isPreLoaded = true;             //画面表示直後、初回読込たときにfalseとなる

        // ATLv値の反映確認フラグ
        private bool LvReflectionTimerFlag;

        // ゲイン調整後の反映待ち時間(ms)
        private const int REFLECTION_WAIT_TIME = 50;

        // ATLv表示値の再描画タイマー
        private DispatcherTimer refreshTimer;

        // 再描画間隔(100ns単位)
        private const int REFRESH_INTERVAL = 10000000;

        #region API

        // Gainタブの0番目に該当
        private const int GAIN_0_INDEX = 0;

        // タブの数
        private const int TAB_ITEM_COUNT = 5;

        // タブのStepの数
        private const int STEP_COUNT = 4;

        // タブの中のパラメータの数
        private const int TAB_PARAMETER_COUNT = 8;

        // ATLvタブのインデックス
        private const int ATLV_TAB_INDEX = 0;
        // タブのStepインデックス
        private const int STEP_1_TAB_INDEX = 1;
        private const int STEP_2_TAB_INDEX = 2;
        private const int STEP_3_TAB_INDEX = 3;
        private const int STEP_4_TAB_INDEX = 4;

        // ステップインデックス
        private const int STEP_1_INDEX = 0;
        private const int STEP_2_INDEX = 1;
        private const int STEP_3_INDEX = 2;

        // 項目の行数インデックス
        private const int ROW_1_INDEX = 0;
        private const int ROW_2_INDEX = 1;
        private const int ROW_3_INDEX = 2;
        private const int ROW_4_INDEX = 3;
        private const int ROW_5_INDEX = 4;
        private const int ROW_6_INDEX = 5;
        private const int ROW_7_INDEX = 6;
        private const int ROW_8_INDEX = 7;

        // EEPROM to RAM アドレス・オフセット値　全種共通
        private const int VPH_EEPROM_TO_RAM_OFFSET = 5000;

        // XML TAG
        private const string XML_TAG_GROUP = "group";
        private const string XML_TAG_STEP = "step";
        private const string XML_TAG_PARAMETER = "parameter";
        private const string XML_TAG_AUTO_TUNING_LEVEL = "auto_tuning_level";

        // XML TAG SAMPLE
        private const string XML_TAG_FB_FILTER_SETTING = "fb_filter_setting";

        // XML ATTRIBUTE
        private const string XML_ATTRIBUTE_CAPTION = "caption";
        private const string XML_ATTRIBUTE_NO = "no";
        private const string XML_ATTRIBUTE_MIN_VALUE = "min_value";
        private const string XML_ATTRIBUTE_MAX_VALUE = "max_value";
        private const string XML_ATTRIBUTE_DEVICE_NO = "device_no";
        private const string XML_ATTRIBUTE_UNIT = "unit";
        private const string XML_ATTRIBUTE_PRECISION = "precision";
        private const string XML_ATTRIBUTE_REF_PRECISION = "ref_precision";
        private const string XML_ATTRIBUTE_INIT_VALUE = "init_value";
        private const string XML_ATTRIBUTE_CANDIDATE = "candidate";
        private const string XML_ATTRIBUTE_CANDIDATE_VALUE = "candidate_value";

        // 候補値のセパレータ
        private const char PIPE = '|';

        // Filename
        readonly string FileName = "";

        private readonly string MESSAGE_TITLE = LanguageXmlSettings.getValue("softwereNameInfomation");

        // Usbチェック
        private readonly string MESSAGE_USB_ERROR = LanguageXmlSettings.getValue("commonUsbOpenError");
        private readonly string MESSAGE_REGISTER_INFO = LanguageXmlSettings.getValue("realTimeGainRegisterInfo");
        private readonly string MESSAGE_CONNECT_ERROR = LanguageXmlSettings.getValue("commonUsbAccessError");
        private readonly string BULKDATA_SENDRECEIVE = LanguageXmlSettings.getValue("commonCantUseForOpenedBulkDataSendReceive");
        private readonly string COMMON_DIFF_SERIES_ERROR = LanguageXmlSettings.getValue("commonDifferentSeriesError");
        private readonly string MESSAGE_RESET_VALUE = LanguageXmlSettings.getValue("realTimeServoCheckResetValue");
        private readonly string MESSAGE_PENDING_VALUE = LanguageXmlSettings.getValue("realTimeServoHasPendingValue");
        private readonly string MESSAGE_CHANGE_CONFIRMATION_REAL_TIME_GAIN = LanguageXmlSettings.getValue("realTimeServoChangeConfirmationMessage");

        // FBフィルタ確定値エラー用
        private readonly string MESSAGE_OPEN_UNSET_FBFILTER = LanguageXmlSettings.getValue("autoTuningOpenUnsetFBFilter");

        // オートチューニングレベル設定
        private readonly string MESSAGE_WINDOW_CHECK_TITLE = LanguageXmlSettings.getValue("autoTuningLevelSettingTitle");
        private readonly string MESSAGE_AUTOTUNIMG_ACTION_ERROR_VC2 = LanguageXmlSettings.getValue("autoTuningOperateError");
        private readonly string MESSAGE_AUTOTUNIMG_ACTION_ERROR = LanguageXmlSettings.getValue("autoTuningLevelSettingOperateError");
        private readonly string MESSAGE_UPDATE = LanguageXmlSettings.getValue("autoTuningLevelSettingUpdateMessage");
        private readonly string MESSAGE_SETTING_FILE_ERROR = LanguageXmlSettings.getValue("commonControlSettingFileError");
        private readonly string MESSAGE_SETTING_FILE_ERROR_CRITICAL = LanguageXmlSettings.getValue("commonNoRequiredItemSettingFileError");

        // ファンクション制限エラー
        readonly string FUNCTION_LIMIT_ERROR = LanguageXmlSettings.getValue("functionLimitationError");

        // RealTimeGainウィンドウ終了時の変更確認
        private readonly string MESSAGE_CHANGE_CONFIRMATION_AUTO_TUNING = LanguageXmlSettings.getValue("autoTuningLevelSettingChangedConfirmationMessage");

        /// <summary>
        /// Holds one entry per auto tuning level file entry, filled with -1 by
        /// ReadAutoTuningLevelSettingFile. -1 means the switch has not been stepped up or down. Any
        /// other value is the level read from paramTextBox0_1 before the first step.
        /// ResetParameters and ClosingAutoTuning restore it, CompareLevelDataWithDevice checks it
        /// against the device, and RegisterProc sets the selected switch back to -1.
        /// </summary>
        private List<int> levelData = new List<int>(); // DB10進数

        #endregion

        #endregion

        #region LifeCycle

        // コンストラクタ
        public AutoRealTimeGainAdjustmentWindow(ConnectingDevice connection, IStatusProvider statusProvider)
        {
            // connection_ is later handed to FrequencySpectrumWindow along with statusProvider_.
            this.connection_ = connection;
            this.statusProvider_ = statusProvider;
            // usb stays null on every path that closes the window inside this constructor. Show
            // checks that null to skip base.Show for a closed instance.
            this.usb = null;

            // If a window of this type is already open, it is restored and activated instead. This
            // new instance then closes without ever running InitializeComponent.
            WindowBase ownerWindow = GetWindowByType(typeof(AutoRealTimeGainAdjustmentWindow), this);

            if (null != ownerWindow)
            {
                //開いているウインドウ（RealTimeGain_ボタン押下時）が存在した場合、RealTimeGainボタンのみの押下で動作するように修正
                ownerWindow.WindowState = System.Windows.WindowState.Normal;
                ownerWindow.Activate();
                this.Close();
            }
            else
            {
                // The series must be read first, because GetDeviceType only looks the type up when
                // seriesType is "VPH".
                this.GetDeviceSeries();
                this.GetDeviceType();

                // A non-empty message from GetMessageAlreadyOpend blocks opening: it is shown as
                // an error and the window closes.
                string message = GetMessageAlreadyOpend(this, this.seriesType);

                if (message != "")
                {
                    System.Windows.MessageBox.Show(message, MESSAGE_TITLE,
                        System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                    this.Close();
                }
                else
                {
                    //インテリジェント追従 終了までは、実行ブロック
                    if (GetSafetyStatus(GlobalVariableSet.WindowType.BulkDataSendRecv) == false)
                    {
                        System.Windows.MessageBox.Show(BULKDATA_SENDRECEIVE, MESSAGE_TITLE,
                            System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);

                        this.Close();
                    }
                    else
                    {
                        // Both assignments must happen before InitializeComponent. The XAML load
                        // raises OnInitialized, which reads FileName in ReadSettingFile and passes
                        // usb to Device.DeviceStatus.
                        this.usb = Usb.Usb.GetUsbObjet();

                        this.FileName = getSettingsFile();

                        InitializeComponent();
                        // The as-cast gives null when base.Data is some other DataSet type; the
                        // binding then has no source.
                        base.DataContext = base.Data as RealTimeGainAdjustmentDataSet;
                    }
                }
            }
        }
        #endregion

        /// <summary>
        /// Reads DeviceSeries only when the key exists and holds a string. Otherwise tmp stays
        /// empty, and it overwrites the "UnKnown" default, so seriesType ends up as the empty
        /// string rather than "UnKnown".
        /// </summary>
        private void GetDeviceSeries()
        {
            string tmp = "";
            this.seriesType = "UnKnown";

            if (this.global.Contains(GlobalVariableSet.GlobalKeys.DeviceSeries) &&
                this.global.GetValueType(GlobalVariableSet.GlobalKeys.DeviceSeries) == typeof(string))
            {
                tmp = global.GetValue(GlobalVariableSet.GlobalKeys.DeviceSeries) as string;
            }

            this.seriesType = tmp;
        }

        /// <summary>
        /// 機種を取得
        /// </summary>
        private void GetDeviceType()
        {
            // Applies the same lookup to DeviceType. Any series other than "VPH" gets "UnKnown". A
            // VPH series without a string DeviceType gets the empty string, because tmp overwrites
            // the default.
            if (this.seriesType == "VPH")
            {
                string tmp = "";
                this.deviceType = "UnKnown";

                if (this.global.Contains(GlobalVariableSet.GlobalKeys.DeviceType) &&
                    this.global.GetValueType(GlobalVariableSet.GlobalKeys.DeviceType) == typeof(string))
                {
                    tmp = this.global.GetValue(GlobalVariableSet.GlobalKeys.DeviceType) as string;
                }

                this.deviceType = tmp;
            }
            else
            {
                this.deviceType = "UnKnown";
            }
        }
        #region event handler

        // Auto RealTimeGain調整LOAD
        private void WindowLoaded(Object sender, System.Windows.RoutedEventArgs e)
        {
            // Clearing loadStartFlg lets the two combo box handlers act on user selections from
            // now on. The USB timer created in OnInitialized begins ticking here.
            loadStartFlg = false;

            // USB状態監視開始
            usbCheckTimer_.Start();

            // Tooltips come from the same settings file that ReadSettingFile parsed for the
            // parameters.
            UpdateTooltip(FileName);

            // From here on, gain switch changes read device values and the FB filter settings.
            // Edits to items marked UpdatesFBFilter also run the FB filter.
            this.isPreLoaded = false;

            // serialNumber_ returned here is the handle that WindowBase_Closed passes to
            // RemoveManagedWindow.
            WindowManager.Instance.AddManagedWindow(WindowManager.Types.AutoRealTimeServoAdjustment,
                new ViewModel.WindowStatus(this), out serialNumber_);
        }

        /// <summary>
        /// WindowOnInitializedイベント
        /// </summary>
        protected override void OnInitialized(EventArgs e)
        {
            // The settings file is parsed first, because every later step reads dataSet_.ItemData.
            // Any exception from it closes the window before the controls are set up.
            base.OnInitialized(e);

            // 設定ファイルを読込む
            try
            {
                ReadSettingFile();
            }
            // エラーの場合はウィンドウを閉じる
            catch (Exception)
            {
                Close();
                return;
            }

            try
            {
                // atlList_ must be loaded before anything indexes it by gain switch. That includes
                // the gain switch handler fired below and levelData, which is sized from it.
                ReadAutoTuningLevelSettingFile();

                // devSt_ is used only by UpdateCurrentGainNo to read the current gain number.
                devSt_ = new Device.DeviceStatus(usb, global);

                AutoTuningLevelSettingLoaded();

                // USB監視タイマー初期化
                InitUsbCheckTimer();

                // コンボボックス初期化
                InitCombobox();

                // AutoTuningLevelSettingタブのコントロール初期化
                InitATLvTabControls();

                // Stepのコントロール初期化
                InitStepTabControls();

                // The handlers are attached before the selections are set. Selecting switch 0
                // therefore runs AdjGainListComboBoxSelectionChanged once with isPreLoaded still
                // true: it lays out the rows for switch 0 but skips device reads. Selecting tab 0
                // matches preTabIndex_, so that handler returns immediately.
                this.adjGainListComboBox.SelectionChanged += this.AdjGainListComboBoxSelectionChanged;
                this.stepTab.SelectionChanged += this.stepTab_SelectionChanged;
                this.adjGainListComboBox.SelectedIndex = 0; // 調整ゲインスイッチ初期表示設定
                this.stepTab.SelectedIndex = 0; // ATLvタブ初期表示設定

                // With USB open, InitGainNumBox reads device values for every switch. Otherwise
                // every item gets the value derived from its init_value.
                bool isOpenOk = CheckUsb();
                // 値を初期表示
                InitGainNumBox(isOpenOk);
                UpdateCurrentGainNo();

                // ItemsSource has to be in place before LoadAppConfig picks an index, because that
                // index is checked against the item count.
                this.fbFilterSettingComboBox.ItemsSource = dataSet_.FBFiliterSettingItem.Candidate;
                LoadAppConfig();

                // With USB closed, the window closes here, after the controls have already been
                // filled with init values.
                if (isOpenOk)
                {
                    // ReadFBFilterInit may force the Manual setting when model_ reports the FB
                    // filter unavailable. ReceiveFBFilterFromRom then applies the setting word
                    // stored on the device.
                    ReadFBFilterInit();
                    ReceiveFBFilterFromRom();
                }
                else
                {
                    Close();
                    return;
                }
            }
            catch (Exception)
            {
                Close();
                return;
            }

            // When ObdeLorData reports a HideAndClose greater than 3, the window starts minimized
            // and hidden. Show repeats the same check.
            ObdeLorData niEATdata = ObdeLorData.Instance;

            if (null != niEATdata && 3 < niEATdata.HideAndClose)
            {
                this.WindowState = System.Windows.WindowState.Minimized;
                this.Hide();
            }
        }

        /// <summary>
        /// USB接続確認
        /// </summary>
        /// <returns>接続状態</returns>
        private bool CheckUsb()
        {
            // Returns the current usb.IsOpen value. Every caller treats false as a reason to stop
            // before touching the device.
            bool isOpenOk = this.usb.IsOpen;

            if (isOpenOk == false)
            {
                string message = MESSAGE_CONNECT_ERROR;

                if (this.usb.IsOpenReason == ZalroRo.Application.Usb.Usb.USBCloseReason.DiffSeries)
                {
                    message = COMMON_DIFF_SERIES_ERROR;
                }
            }

            return isOpenOk;
        }

        /// <summary>
        /// USB状態監視用タイマーを初期化
        /// </summary>
        private void InitUsbCheckTimer()
        {
            // The timer ticks once per second (TicksPerSecond ticks). It only starts in
            // WindowLoaded or through SetTimerEnable.
            this.usbCheckTimer_ = new DispatcherTimer();
            this.usbCheckTimer_.Interval = new TimeSpan(TimeSpan.TicksPerSecond);
            this.usbCheckTimer_.Tick += this.UsbCheckTimer_Tick;
        }

        /// <summary>
        /// GainNumBox初期設定
        /// </summary>
        /// <param name="isOpenOk">USBをオープンしているか</param>
        private void InitGainNumBox(bool isOpenOk)
        {

            // One pass per gain switch group. Each pass reads ATLv indices 1 to 5 and every step
            // item from the device, so all switches are filled, not only the selected one.
            if (isOpenOk == true)
            {
                // ItemCountは調整するゲインスイッチ分
                for (int i = 0; i < dataSet_.ItemData.Count; i++)
                {
                    SetATLvItemDeviceValues(i);
                    SetStepItemDeviceValues(i);
                }
            }
            else
            {
                // Without USB, every group shows values computed from init_value and precision by
                // SetItemInitValue.
                SetItemInitValues();
            }
        }

        /// <summary>
        /// AdjGainList初期設定
        /// </summary>
        private void InitCombobox()
        {
            // The combo box position equals the ItemData position. Every handler uses
            // SelectedIndex as the index into ItemData, atlList_ and levelData at once, so the
            // three must share one order.
            foreach (RealTimeGainGroupItem item in dataSet_.ItemData)
            {
                this.adjGainListComboBox.Items.Add(item.Caption);
            }
        }

        /// <summary>
        /// AutoTuningLevelSettingタブのコントロール初期化
        /// </summary>
        private void InitATLvTabControls()
        {
            // パラメータ番号ラベル
            InitATLvParamNoLabel();

            // 区切りラベル
            InitATLvSeparatorLabel();

            // パラメータのキャプションラベル
            InitATLvCaptionLabel();

            // TextBox
            this.InitATLvTextBox();

            // 単位ラベル
            this.InitATLvUnitLabel();

            // スピンボックス
            this.InitATLvSpinBox();
        }

        /// <summary>
        /// AutoTuningLevelSettingタブのパラメータNoラベル初期化
        /// </summary>
        private void InitATLvParamNoLabel()
        {
            // Index 0 of the ATLv tab is the auto tuning level, shown only through paramName0_1
            // and paramTextBox0_1, so its number and separator slots are null. The GAIN0 to GAIN3
            // enum values 0 to 3 and the ROW_5 to ROW_8 constants 4 to 7 address the same eight
            // slots.
            this.atlvParamNoTextBlocks_ = new TextBlock[TAB_PARAMETER_COUNT];
            this.atlvParamNoTextBlocks_[(int)SelectTypes_VPH.GAIN0] = null;
            this.atlvParamNoTextBlocks_[(int)SelectTypes_VPH.GAIN1] = this.paramNo0_2;
            this.atlvParamNoTextBlocks_[(int)SelectTypes_VPH.GAIN2] = this.paramNo0_3;
            this.atlvParamNoTextBlocks_[(int)SelectTypes_VPH.GAIN3] = this.paramNo0_4;
            this.atlvParamNoTextBlocks_[ROW_5_INDEX] = this.paramNo0_5;
            this.atlvParamNoTextBlocks_[ROW_6_INDEX] = this.paramNo0_6;
            this.atlvParamNoTextBlocks_[ROW_7_INDEX] = this.paramNo0_7;
            this.atlvParamNoTextBlocks_[ROW_8_INDEX] = this.paramNo0_8;
        }

        /// <summary>
        /// AutoTuningLevelSettingタブの区切りラベルを初期化
        /// </summary>
        private void InitATLvSeparatorLabel()
        {
            this.atlvSeparatorTextBlocks_ = new TextBlock[TAB_PARAMETER_COUNT];
            this.atlvSeparatorTextBlocks_[(int)SelectTypes_VPH.GAIN0] = null;
            this.atlvSeparatorTextBlocks_[(int)SelectTypes_VPH.GAIN1] = this.separator0_2;
            this.atlvSeparatorTextBlocks_[(int)SelectTypes_VPH.GAIN2] = this.separator0_3;
            this.atlvSeparatorTextBlocks_[(int)SelectTypes_VPH.GAIN3] = this.separator0_4;
            this.atlvSeparatorTextBlocks_[ROW_5_INDEX] = this.separator0_5;
            this.atlvSeparatorTextBlocks_[ROW_6_INDEX] = this.separator0_6;
            this.atlvSeparatorTextBlocks_[ROW_7_INDEX] = this.separator0_7;
            this.atlvSeparatorTextBlocks_[ROW_8_INDEX] = this.separator0_8;
        }

        /// <summary>
        /// AutoTuningLevelSettingタブのパラメータの説明ラベル初期化
        /// </summary>
        private void InitATLvCaptionLabel()
        {
            this.atlvCaptionTextBlocks_ = new TextBlock[TAB_PARAMETER_COUNT];
            this.atlvCaptionTextBlocks_[(int)SelectTypes_VPH.GAIN0] = this.paramName0_1;
            this.atlvCaptionTextBlocks_[(int)SelectTypes_VPH.GAIN1] = this.paramName0_2;
            this.atlvCaptionTextBlocks_[(int)SelectTypes_VPH.GAIN2] = this.paramName0_3;
            this.atlvCaptionTextBlocks_[(int)SelectTypes_VPH.GAIN3] = this.paramName0_4;
            this.atlvCaptionTextBlocks_[ROW_5_INDEX] = this.paramName0_5;
            this.atlvCaptionTextBlocks_[ROW_6_INDEX] = this.paramName0_6;
            this.atlvCaptionTextBlocks_[ROW_7_INDEX] = this.paramName0_7;
            this.atlvCaptionTextBlocks_[ROW_8_INDEX] = this.paramName0_8;
        }

        /// <summary>
        /// AutoTuningLevelSettingタブのTextBox初期化
        /// </summary>
        private void InitATLvTextBox()
        {
            // Only indices 1 to 3 display through text boxes, written by UpdateTextBox. Indices 4,
            // 5 and 7 use spin boxes, and index 6 uses combobox0_7, so those text box slots are
            // null.
            this.atlvTextBoxs_ = new TextBox[TAB_PARAMETER_COUNT];
            this.atlvTextBoxs_[(int)SelectTypes_VPH.GAIN0] = null;
            this.atlvTextBoxs_[(int)SelectTypes_VPH.GAIN1] = this.paramTextBox0_2;
            this.atlvTextBoxs_[(int)SelectTypes_VPH.GAIN2] = this.paramTextBox0_3;
            this.atlvTextBoxs_[(int)SelectTypes_VPH.GAIN3] = this.paramTextBox0_4;
            this.atlvTextBoxs_[ROW_5_INDEX] = null;
            this.atlvTextBoxs_[ROW_6_INDEX] = null;
            this.atlvTextBoxs_[ROW_7_INDEX] = null;
            this.atlvTextBoxs_[ROW_8_INDEX] = null;
        }

        /// <summary>
        /// AutoTuningLevelSettingタブの単位ラベルを初期化
        /// </summary>
        private void InitATLvUnitLabel()
        {
            this.atlvUnitTextBlocks_ = new TextBlock[TAB_PARAMETER_COUNT];
            this.atlvUnitTextBlocks_[(int)SelectTypes_VPH.GAIN0] = null;
            this.atlvUnitTextBlocks_[(int)SelectTypes_VPH.GAIN1] = this.unitTextBlock0_2;
            this.atlvUnitTextBlocks_[(int)SelectTypes_VPH.GAIN2] = this.unitTextBlock0_3;
            this.atlvUnitTextBlocks_[(int)SelectTypes_VPH.GAIN3] = this.unitTextBlock0_4;
            this.atlvUnitTextBlocks_[ROW_5_INDEX] = null;
            this.atlvUnitTextBlocks_[ROW_6_INDEX] = null;
            this.atlvUnitTextBlocks_[ROW_7_INDEX] = null;
            this.atlvUnitTextBlocks_[ROW_8_INDEX] = null;
        }

        /// <summary>
        /// AutoTuningLevelSettingタブのスピンボックスを初期化
        /// </summary>
        private void InitATLvSpinBox()
        {
            // Null slots are skipped by every helper that uses these arrays, such as
            // SetVisibility, UpdateSpinBox, SetSpinBoxParameters and IsFix, so rows without a spin
            // box need no special handling.
            this.atlvSpinBoxs_ = new SpinBoxUserControl[TAB_PARAMETER_COUNT];
            this.atlvSpinBoxs_[(int)SelectTypes_VPH.GAIN0] = null;
            this.atlvSpinBoxs_[(int)SelectTypes_VPH.GAIN1] = null;
            this.atlvSpinBoxs_[(int)SelectTypes_VPH.GAIN2] = null;
            this.atlvSpinBoxs_[(int)SelectTypes_VPH.GAIN3] = null;
            this.atlvSpinBoxs_[ROW_5_INDEX] = this.userControl0_5;
            this.atlvSpinBoxs_[ROW_6_INDEX] = this.userControl0_6;
            this.atlvSpinBoxs_[ROW_7_INDEX] = null;
            this.atlvSpinBoxs_[ROW_8_INDEX] = this.userControl0_8;
        }

        /// <summary>
        /// Stepタブのコントロール初期化
        /// </summary>
        private void InitStepTabControls()
        {
            // パラメータ番号ラベル
            this.InitStepParamNoLabel();

            // 区切りラベル
            this.InitStepSeparatorLabel();

            // パラメータのキャプションラベル
            this.InitStepCaptionLabel();

            // スピンボックス
            this.InitStepSpinBox();
        }

        /// <summary>
        /// Stepタブのパラメータ番号ラベル初期化
        /// </summary>
        private void InitStepParamNoLabel()
        {
            // Each of the four step tabs has a full grid of eight labelled rows. Rows for which
            // the selected group has no item stay hidden after InitControlsVisibilityStep.
            this.stepParamNoTextBlocks_ = new TextBlock[STEP_COUNT, TAB_PARAMETER_COUNT];
            // STEP 1
            this.stepParamNoTextBlocks_[0, (int)SelectTypes_VPH.GAIN0] = this.paramNo1_1;
            this.stepParamNoTextBlocks_[0, (int)SelectTypes_VPH.GAIN1] = this.paramNo1_2;
            this.stepParamNoTextBlocks_[0, (int)SelectTypes_VPH.GAIN2] = this.paramNo1_3;
            this.stepParamNoTextBlocks_[0, (int)SelectTypes_VPH.GAIN3] = this.paramNo1_4;
            this.stepParamNoTextBlocks_[0, ROW_5_INDEX] = this.paramNo1_5;
            this.stepParamNoTextBlocks_[0, ROW_6_INDEX] = this.paramNo1_6;
            this.stepParamNoTextBlocks_[0, ROW_7_INDEX] = this.paramNo1_7;
            this.stepParamNoTextBlocks_[0, ROW_8_INDEX] = this.paramNo1_8;
            // STEP 2
            this.stepParamNoTextBlocks_[1, (int)SelectTypes_VPH.GAIN0] = this.paramNo2_1;
            this.stepParamNoTextBlocks_[1, (int)SelectTypes_VPH.GAIN1] = this.paramNo2_2;
            this.stepParamNoTextBlocks_[1, (int)SelectTypes_VPH.GAIN2] = this.paramNo2_3;
            this.stepParamNoTextBlocks_[1, (int)SelectTypes_VPH.GAIN3] = this.paramNo2_4;
            this.stepParamNoTextBlocks_[1, ROW_5_INDEX] = this.paramNo2_5;
            this.stepParamNoTextBlocks_[1, ROW_6_INDEX] = this.paramNo2_6;
            this.stepParamNoTextBlocks_[1, ROW_7_INDEX] = this.paramNo2_7;
            this.stepParamNoTextBlocks_[1, ROW_8_INDEX] = this.paramNo2_8;
            // STEP 3
            this.stepParamNoTextBlocks_[2, (int)SelectTypes_VPH.GAIN0] = this.paramNo3_1;
            this.stepParamNoTextBlocks_[2, (int)SelectTypes_VPH.GAIN1] = this.paramNo3_2;
            this.stepParamNoTextBlocks_[2, (int)SelectTypes_VPH.GAIN2] = this.paramNo3_3;
            this.stepParamNoTextBlocks_[2, (int)SelectTypes_VPH.GAIN3] = this.paramNo3_4;
            this.stepParamNoTextBlocks_[2, ROW_5_INDEX] = this.paramNo3_5;
            this.stepParamNoTextBlocks_[2, ROW_6_INDEX] = this.paramNo3_6;
            this.stepParamNoTextBlocks_[2, ROW_7_INDEX] = this.paramNo3_7;
            this.stepParamNoTextBlocks_[2, ROW_8_INDEX] = this.paramNo3_8;
            // STEP 4
            this.stepParamNoTextBlocks_[3, (int)SelectTypes_VPH.GAIN0] = this.paramNo4_1;
            this.stepParamNoTextBlocks_[3, (int)SelectTypes_VPH.GAIN1] = this.paramNo4_2;
            this.stepParamNoTextBlocks_[3, (int)SelectTypes_VPH.GAIN2] = this.paramNo4_3;
            this.stepParamNoTextBlocks_[3, (int)SelectTypes_VPH.GAIN3] = this.paramNo4_4;
            this.stepParamNoTextBlocks_[3, ROW_5_INDEX] = this.paramNo4_5;
            this.stepParamNoTextBlocks_[3, ROW_6_INDEX] = this.paramNo4_6;
            this.stepParamNoTextBlocks_[3, ROW_7_INDEX] = this.paramNo4_7;
            this.stepParamNoTextBlocks_[3, ROW_8_INDEX] = this.paramNo4_8;
        }

        /// <summary>
        /// Stepタブの区切りラベル初期化
        /// </summary>
        private void InitStepSeparatorLabel()
        {
            this.stepSeparatorTextBlocks_ = new TextBlock[STEP_COUNT, TAB_PARAMETER_COUNT];
            // STEP 1
            this.stepSeparatorTextBlocks_[0, (int)SelectTypes_VPH.GAIN0] = this.separator1_1;
            this.stepSeparatorTextBlocks_[0, (int)SelectTypes_VPH.GAIN1] = this.separator1_2;
            this.stepSeparatorTextBlocks_[0, (int)SelectTypes_VPH.GAIN2] = this.separator1_3;
            this.stepSeparatorTextBlocks_[0, (int)SelectTypes_VPH.GAIN3] = this.separator1_4;
            this.stepSeparatorTextBlocks_[0, ROW_5_INDEX] = this.separator1_5;
            this.stepSeparatorTextBlocks_[0, ROW_6_INDEX] = this.separator1_6;
            this.stepSeparatorTextBlocks_[0, ROW_7_INDEX] = this.separator1_7;
            this.stepSeparatorTextBlocks_[0, ROW_8_INDEX] = this.separator1_8;
            // STEP 2
            this.stepSeparatorTextBlocks_[1, (int)SelectTypes_VPH.GAIN0] = this.separator2_1;
            this.stepSeparatorTextBlocks_[1, (int)SelectTypes_VPH.GAIN1] = this.separator2_2;
            this.stepSeparatorTextBlocks_[1, (int)SelectTypes_VPH.GAIN2] = this.separator2_3;
            this.stepSeparatorTextBlocks_[1, (int)SelectTypes_VPH.GAIN3] = this.separator2_4;
            this.stepSeparatorTextBlocks_[1, ROW_5_INDEX] = this.separator2_5;
            this.stepSeparatorTextBlocks_[1, ROW_6_INDEX] = this.separator2_6;
            this.stepSeparatorTextBlocks_[1, ROW_7_INDEX] = this.separator2_7;
            this.stepSeparatorTextBlocks_[1, ROW_8_INDEX] = this.separator2_8;
            // STEP 3
            this.stepSeparatorTextBlocks_[2, (int)SelectTypes_VPH.GAIN0] = this.separator3_1;
            this.stepSeparatorTextBlocks_[2, (int)SelectTypes_VPH.GAIN1] = this.separator3_2;
            this.stepSeparatorTextBlocks_[2, (int)SelectTypes_VPH.GAIN2] = this.separator3_3;
            this.stepSeparatorTextBlocks_[2, (int)SelectTypes_VPH.GAIN3] = this.separator3_4;
            this.stepSeparatorTextBlocks_[2, ROW_5_INDEX] = this.separator3_5;
            this.stepSeparatorTextBlocks_[2, ROW_6_INDEX] = this.separator3_6;
            this.stepSeparatorTextBlocks_[2, ROW_7_INDEX] = this.separator3_7;
            this.stepSeparatorTextBlocks_[2, ROW_8_INDEX] = this.separator3_8;
            // STEP 4
            this.stepSeparatorTextBlocks_[3, (int)SelectTypes_VPH.GAIN0] = this.separator4_1;
            this.stepSeparatorTextBlocks_[3, (int)SelectTypes_VPH.GAIN1] = this.separator4_2;
            this.stepSeparatorTextBlocks_[3, (int)SelectTypes_VPH.GAIN2] = this.separator4_3;
            this.stepSeparatorTextBlocks_[3, (int)SelectTypes_VPH.GAIN3] = this.separator4_4;
            this.stepSeparatorTextBlocks_[3, ROW_5_INDEX] = this.separator4_5;
            this.stepSeparatorTextBlocks_[3, ROW_6_INDEX] = this.separator4_6;
            this.stepSeparatorTextBlocks_[3, ROW_7_INDEX] = this.separator4_7;
            this.stepSeparatorTextBlocks_[3, ROW_8_INDEX] = this.separator4_8;
        }

        /// <summary>
        /// Stepタブのパラメータの説明ラベル初期化
        /// </summary>
        private void InitStepCaptionLabel()
        {
            this.stepCaptionTextBlocks_ = new TextBlock[STEP_COUNT, TAB_PARAMETER_COUNT];
            // STEP 1
            this.stepCaptionTextBlocks_[0, (int)SelectTypes_VPH.GAIN0] = this.paramName1_1;
            this.stepCaptionTextBlocks_[0, (int)SelectTypes_VPH.GAIN1] = this.paramName1_2;
            this.stepCaptionTextBlocks_[0, (int)SelectTypes_VPH.GAIN2] = this.paramName1_3;
            this.stepCaptionTextBlocks_[0, (int)SelectTypes_VPH.GAIN3] = this.paramName1_4;
            this.stepCaptionTextBlocks_[0, ROW_5_INDEX] = this.paramName1_5;
            this.stepCaptionTextBlocks_[0, ROW_6_INDEX] = this.paramName1_6;
            this.stepCaptionTextBlocks_[0, ROW_7_INDEX] = this.paramName1_7;
            this.stepCaptionTextBlocks_[0, ROW_8_INDEX] = this.paramName1_8;
            // STEP 2
            this.stepCaptionTextBlocks_[1, (int)SelectTypes_VPH.GAIN0] = this.paramName2_1;
            this.stepCaptionTextBlocks_[1, (int)SelectTypes_VPH.GAIN1] = this.paramName2_2;
            this.stepCaptionTextBlocks_[1, (int)SelectTypes_VPH.GAIN2] = this.paramName2_3;
            this.stepCaptionTextBlocks_[1, (int)SelectTypes_VPH.GAIN3] = this.paramName2_4;
            this.stepCaptionTextBlocks_[1, ROW_5_INDEX] = this.paramName2_5;
            this.stepCaptionTextBlocks_[1, ROW_6_INDEX] = this.paramName2_6;
            this.stepCaptionTextBlocks_[1, ROW_7_INDEX] = this.paramName2_7;
            this.stepCaptionTextBlocks_[1, ROW_8_INDEX] = this.paramName2_8;
            // STEP 3
            this.stepCaptionTextBlocks_[2, (int)SelectTypes_VPH.GAIN0] = this.paramName3_1;
            this.stepCaptionTextBlocks_[2, (int)SelectTypes_VPH.GAIN1] = this.paramName3_2;
            this.stepCaptionTextBlocks_[2, (int)SelectTypes_VPH.GAIN2] = this.paramName3_3;
            this.stepCaptionTextBlocks_[2, (int)SelectTypes_VPH.GAIN3] = this.paramName3_4;
            this.stepCaptionTextBlocks_[2, ROW_5_INDEX] = this.paramName3_5;
            this.stepCaptionTextBlocks_[2, ROW_6_INDEX] = this.paramName3_6;
            this.stepCaptionTextBlocks_[2, ROW_7_INDEX] = this.paramName3_7;
            this.stepCaptionTextBlocks_[2, ROW_8_INDEX] = this.paramName3_8;
            // STEP 4
            this.stepCaptionTextBlocks_[3, (int)SelectTypes_VPH.GAIN0] = this.paramName4_1;
            this.stepCaptionTextBlocks_[3, (int)SelectTypes_VPH.GAIN1] = this.paramName4_2;
            this.stepCaptionTextBlocks_[3, (int)SelectTypes_VPH.GAIN2] = this.paramName4_3;
            this.stepCaptionTextBlocks_[3, (int)SelectTypes_VPH.GAIN3] = this.paramName4_4;
            this.stepCaptionTextBlocks_[3, ROW_5_INDEX] = this.paramName4_5;
            this.stepCaptionTextBlocks_[3, ROW_6_INDEX] = this.paramName4_6;
            this.stepCaptionTextBlocks_[3, ROW_7_INDEX] = this.paramName4_7;
            this.stepCaptionTextBlocks_[3, ROW_8_INDEX] = this.paramName4_8;
        }

        /// <summary>
        /// Stepタブのスピンボックスの初期化
        /// </summary>
        private void InitStepSpinBox()
        {
            // Step 2 rows 5 and 6 (indices 4 and 5) have no spin box. GetComboBox returns
            // combobox2_5 and combobox2_6 for exactly those two cells instead.
            this.stepSpinBoxs_ = new SpinBoxUserControl[STEP_COUNT, TAB_PARAMETER_COUNT];
            // STEP 1
            this.stepSpinBoxs_[0, (int)SelectTypes_VPH.GAIN0] = this.userControl1_1;
            this.stepSpinBoxs_[0, (int)SelectTypes_VPH.GAIN1] = this.userControl1_2;
            this.stepSpinBoxs_[0, (int)SelectTypes_VPH.GAIN2] = this.userControl1_3;
            this.stepSpinBoxs_[0, (int)SelectTypes_VPH.GAIN3] = this.userControl1_4;
            this.stepSpinBoxs_[0, ROW_5_INDEX] = this.userControl1_5;
            this.stepSpinBoxs_[0, ROW_6_INDEX] = this.userControl1_6;
            this.stepSpinBoxs_[0, ROW_7_INDEX] = this.userControl1_7;
            this.stepSpinBoxs_[0, ROW_8_INDEX] = this.userControl1_8;
            // STEP 2
            this.stepSpinBoxs_[1, (int)SelectTypes_VPH.GAIN0] = this.userControl2_1;
            this.stepSpinBoxs_[1, (int)SelectTypes_VPH.GAIN1] = this.userControl2_2;
            this.stepSpinBoxs_[1, (int)SelectTypes_VPH.GAIN2] = this.userControl2_3;
            this.stepSpinBoxs_[1, (int)SelectTypes_VPH.GAIN3] = this.userControl2_4;
            this.stepSpinBoxs_[1, ROW_5_INDEX] = null;
            this.stepSpinBoxs_[1, ROW_6_INDEX] = null;
            this.stepSpinBoxs_[1, ROW_7_INDEX] = this.userControl2_7;
            this.stepSpinBoxs_[1, ROW_8_INDEX] = this.userControl2_8;
            // STEP 3
            this.stepSpinBoxs_[2, (int)SelectTypes_VPH.GAIN0] = this.userControl3_1;
            this.stepSpinBoxs_[2, (int)SelectTypes_VPH.GAIN1] = this.userControl3_2;
            this.stepSpinBoxs_[2, (int)SelectTypes_VPH.GAIN2] = this.userControl3_3;
            this.stepSpinBoxs_[2, (int)SelectTypes_VPH.GAIN3] = this.userControl3_4;
            this.stepSpinBoxs_[2, ROW_5_INDEX] = this.userControl3_5;
            this.stepSpinBoxs_[2, ROW_6_INDEX] = this.userControl3_6;
            this.stepSpinBoxs_[2, ROW_7_INDEX] = this.userControl3_7;
            this.stepSpinBoxs_[2, ROW_8_INDEX] = this.userControl3_8;
            // STEP 4
            this.stepSpinBoxs_[3, (int)SelectTypes_VPH.GAIN0] = this.userControl4_1;
            this.stepSpinBoxs_[3, (int)SelectTypes_VPH.GAIN1] = this.userControl4_2;
            this.stepSpinBoxs_[3, (int)SelectTypes_VPH.GAIN2] = this.userControl4_3;
            this.stepSpinBoxs_[3, (int)SelectTypes_VPH.GAIN3] = this.userControl4_4;
            this.stepSpinBoxs_[3, ROW_5_INDEX] = this.userControl4_5;
            this.stepSpinBoxs_[3, ROW_6_INDEX] = this.userControl4_6;
            this.stepSpinBoxs_[3, ROW_7_INDEX] = this.userControl4_7;
            this.stepSpinBoxs_[3, ROW_8_INDEX] = this.userControl4_8;
        }

        /// <summary>
        /// 設定ファイルの位置を返す
        /// </summary>
        protected override Uri CtrlVisibilityFile
        {
            get
            {
                // Returns a relative URI into the Visibilities folder for the base window to use.
                return new Uri("Visibilities/RealTimeGainAdjustmentVisibility.xml", UriKind.Relative);
            }
        }

        /// <summary>
        /// ユーザー定義文字列の取得結果に使用するキーを取得する
        /// </summary>
        /// <returns>ユーザ定義文字列を拡張する、ウィンドウ名称部分(Windows設定ファイル)</returns>
        protected override string getExtWindowKey()
        {
            return "extCharForRealTime";
        }

        /// <summary>
        /// 機能情報を取得する
        /// </summary>
        /// <returns>ファイルを取得するための共通ライブラリ用情報</returns>
        protected override ResourceUtility.Function getFunction()
        {
            return ResourceUtility.Function.ALL;
        }

        /// <summary>
        /// GUI情報ファイルを取得する
        /// </summary>
        /// <returns>ファイルを取得するための共通ライブラリ用情報</returns>
        protected override ResourceUtility.FileType getFileTypeGUI()
        {
            return ResourceUtility.FileType.GUI_RealTimeGainControl;
        }

        /// <summary>
        /// データ情報ファイルを取得する
        /// </summary>
        /// <returns>ファイルを取得するための共通ライブラリ用情報</returns>
        protected override ResourceUtility.FileType getFileTypeDAT()
        {
            // No data file or standard file is requested for this window; only the GUI and
            // visibility files are named.
            return ResourceUtility.FileType.Unknown;
        }

        /// <summary>
        /// 表示情報ファイルを取得する
        /// </summary>
        /// <returns>ファイルを取得するための共通ライブラリ用情報</returns>
        protected override ResourceUtility.FileType getFileTypeVIS()
        {
            return ResourceUtility.FileType.VIS_RealTimeGainControl;
        }

        /// <summary>
        /// 規格情報ファイルを取得する
        /// </summary>
        /// <returns>ファイルを取得するための共通ライブラリ用情報</returns>
        protected override ResourceUtility.FileType getFileTypeSTD()
        {
            return ResourceUtility.FileType.Unknown;
        }

        /// <summary>
        /// 画面データクラスを取得する
        /// </summary>
        /// <returns>画面データクラスのインスタンス</returns>
        protected override DataSet CreateDataSetInstance()
        {
            return new RealTimeGainAdjustmentDataSet();
        }

        /// <summary>
        /// 画面データの初期化処理
        /// </summary>
        /// <param name="data">画面データ</param>
        protected override void InitializeDataSet(DataSet data)
        {
            // Keeps the typed reference that all other members use. ReadSettingFile later stores
            // ItemData and FBFiliterSettingItem into it.
            this.dataSet_ = data as RealTimeGainAdjustmentDataSet;
        }

        /// <summary>
        /// 画面の値変更イベント処理
        /// </summary>
        /// <param name="data">画面データ</param>
        /// <param name="chgVar">変更した変数名</param>
        protected override void OnDataChanged(DataSet data, object chgVar)
        {
            // 調整するゲインスイッチ番号に応じる値を反映するため、ゲイン番号を取得
            int index = adjGainListComboBox.SelectedIndex;
            // A negative index means no gain switch is selected yet, so there is no group to
            // display.
            if (index < 0)
            {
                return;
            }

            // onDataChangeFlag stays raised while controls are written. This lets
            // FBFilterOrderSelectionChanged, StepComboBoxSelectionChanged and
            // stepTab_SelectionChanged ignore the selection changes that these writes cause.
            this.onDataChangeFlag = true;
            // A CurrentGainNo change only refreshes its text box. Any other change redraws the
            // selected group's ATLv and step controls from each item's DeviceValue.
            if (chgVar as string == "CurrentGainNo")
            {
                this.currentGainNoTextBox.Text = dataSet_.CurrentGainNo.ToString();
            }
            else
            {
                RealTimeGainGroupItem groupItem = dataSet_.ItemData[index];
                UpdateATLvControl(groupItem.ATLvList);
                UpdateStepControl(groupItem.StepList);
            }

            this.onDataChangeFlag = false;
        }

        /// <summary>
        /// AutoTuningLevelSettingタブの画面データ更新
        /// </summary>
        /// <param name="itemList">パラメータアイテム</param>
        private void UpdateATLvControl(List<RealTimeGainItem> itemList)
        {
            // GAIN[0]は表示しないため、GAIN[1]から更新
            for (int i = (int)SelectTypes_VPH.GAIN1; i < itemList.Count; i++)
            {
                // The loop starts at index 1 because the level text box for index 0 is written by
                // SetATLvDeviceValue. A null text box or spin box slot is ignored by the helper.
                this.UpdateTextBox(atlvTextBoxs_[i], itemList[i]);
                
                UpdateSpinBox(atlvSpinBoxs_[i], itemList[i]);
            }
            
            // Index 6 is the combo box row, and its selection comes from the position of the
            // item's DeviceValue among the candidate values.
            UpdateComboBox(combobox0_7, itemList[ROW_7_INDEX]);
        }

        /// <summary>
        /// Stepタブの画面データ更新
        /// </summary>
        /// <param name="stepList">パラメータアイテムのステップリスト</param>
        private void UpdateStepControl(List<RealTimeServoStep> stepList)
        {
            // ステップリストの数だけループ
            for (int i = 0; i < stepList.Count; i++)
            {
                // Step i is drawn in grid row i of the control arrays, so the order of steps in
                // the settings file decides which tab shows each one.
                List<RealTimeGainItem> itemList = stepList[i].ItemList;
                for (int j = 0; j < itemList.Count; j++)
                {
                    RealTimeGainItem gainItem = itemList[j];
                    SpinBoxUserControl spinBox = this.stepSpinBoxs_[i, j];
                    UpdateSpinBox(spinBox, gainItem);
                    ComboBox comboBox = GetComboBox(i, j);
                    UpdateComboBox(comboBox, gainItem);
                }
            }
        }

        /// <summary>
        /// TextBoxの値を更新
        /// </summary>
        /// <param name="textBox">更新対象のTextbox</param>
        /// <param name="item">反映させる値</param>
        private void UpdateTextBox(TextBox textBox, RealTimeGainItem item)
        {
            if (null != textBox)
            {
                // model_.ConvertPrecision gives the number of decimal places. That count is
                // passed, together with the raw integer DeviceValue, to
                // UnitUtility.GetRoundedString for the text.
                int len = this.model_.ConvertPrecision(item);

                textBox.Text = UnitUtility.GetRoundedString(item.DeviceValue, len);
            }
        }

        /// <summary>
        /// スピンボックスの値を更新
        /// </summary>
        /// <param name="spinBox">更新対象のスピンボックス</param>
        /// <param name="item">反映させる値</param>
        private void UpdateSpinBox(SpinBoxUserControl spinBox, RealTimeGainItem item)
        {
            if (null != spinBox)
            {
                // CarriedValue takes the raw integer DeviceValue, the same property that
                // SetParameterValue reads back after setting the display Value.
                spinBox.CarriedValue = item.DeviceValue;
            }
        }

        /// <summary>
        /// コンボボックスの値を更新
        /// </summary>
        /// <param name="comboBox">更新対象のコンボボックス</param>
        /// <param name="item">反映させる値</param>
        private void UpdateComboBox(ComboBox comboBox, RealTimeGainItem item)
        {
            if (null != comboBox)
            {
                comboBox.SelectedIndex = item.GetIndexFromCandidateValue();
            }
        }

        /// <summary>
        /// 画面のコントロールが変更されたイベント処理
        /// </summary>
        /// <param name="data">画面データ</param>
        /// <param name="chgCtrl">変更されたコントロール</param>
        protected override void OnControlChanged(DataSet data, System.Windows.Controls.Control chgCtrl)
        {
        }
        #endregion

        #region method
        /// <summary>
        /// This method is declared with new, so only calls made through this type run it; a call
        /// through a WindowBase reference runs the base Show. base.Show is skipped when the
        /// constructor closed early and left usb null.
        /// </summary>
        public new void Show()
        {
            if (null != this.usb)
            {
                base.Show();
            }

            // RollerSwitch.exe から起動され、引数に i が指定された場合、
            //   最小化状態で起動する。
            // この処理を実行していない場合、ここで、最小化と非表示にする。
            ObdeLorData obdeLorData = ObdeLorData.Instance;

            if (null != obdeLorData && 3 < obdeLorData.HideAndClose)
            {
                this.WindowState = System.Windows.WindowState.Minimized;
                this.Hide();
            }
        }

        /// <summary>
        /// スピンボックス 値変更イベント
        /// </summary>
        private void OnATLvSpinBoxTextChange(object sender, SpinBoxChangeEventArgs e)
        {
            // Order: validate the change, ask for confirmation, write RAM, re-read dependent
            // values, run the FB filter, then refresh the level display. Every early exit and
            // every UsbException sets e.Cancel, reporting the change to the spin box as refused.
            SpinBoxUserControl spinBox = sender as SpinBoxUserControl;
            try
            {
                double oldVal  = e.OldValue;
                double newVal = e.NewValue;
                int adjGainSwitchNo = this.adjGainListComboBox.SelectedIndex;
                int rowIndex = 0;

                // Fails when USB is closed, when the old and new values are equal, or when the
                // sender's Name maps to no row.
                if(false == IsChangedSpinBox(spinBox, oldVal, newVal, out rowIndex))
                {
                    // キャンセル
                    e.Cancel = true;
                    return;
                }

                // 影響のあるゲインが存在する場合
                if (!this.CanSetCurrentLevelData(spinBox))
                {
                    // キャンセル
                    e.Cancel = true;
                    return;
                }

                // rowIndex comes from the control name; for example userControl0_6 gives 5. It
                // indexes the ATLv list of the switch selected in adjGainListComboBox.
                RealTimeGainItem gainItem = this.dataSet_.ItemData[adjGainSwitchNo].ATLvList[rowIndex];

                // 値反映
                SetParameterValue(spinBox, newVal, gainItem);

                // 影響のあるデバイスの値を適正化
                SetCurrentLevelData();

                // The FB filter is only recalculated after loading and while not closing.
                // Programmatic updates during layout and during WindowClosing therefore do not
                // trigger it.
                if(!this.isPreLoaded && !this.isClosing_)
                {
                    if(gainItem.UpdatesFBFilter)
                    {
                        // モデルのログ出力：　読込みFBフィルタ値
                        RealTimeServoAdjustmentModel.OutputOperationToLog("イナーシャ/粘性摩擦更新");

                        // GainSwitchの切替え中は、FBフィルタ値の更新を行わない
                        // GainSwitchの切替え中は画面の値をセットしているだけなのと、遅延はしていないイベントなので、処理をスキップして正常動作してしまう。
                        this.ReadFBFilter();
                    }
                }

                // Runs for every accepted edit, but acts only when the edited item's address is
                // the switch's at-check device.
                UpdateATLvSetting(gainItem, adjGainSwitchNo);
            }
            catch (UsbException)
            {
                // キャンセル
                e.Cancel = true;
            }
        }

        /// <summary>
        /// 設定できるか確認する
        /// </summary>
        /// <returns>設定できるかどうか</returns>
        private bool CanSetCurrentLevelData(SpinBoxUserControl spinBox)
        {
            // Names exist only for userControl0_5 and userControl0_6. Any other spin box that
            // reaches this method gets an empty name inside the message.
            string paramName = this.GetParameterName(spinBox);
            MessageBoxResult result = this.ShowAffectedByChangeValueMessage(paramName);

            // Cancel is the default button, so any answer other than OK refuses the change and the
            // caller cancels the edit.
            return result == MessageBoxResult.OK;
        }

        /// <summary>
        /// AutoTuningLevelSetting画面の表示値不整合制御
        /// </summary>
        /// <param name="gainItem">反映するパラメータデータ</param>
        private void UpdateATLvSetting(RealTimeGainItem gainItem, int gainIndex)
        {
            // The RAM address is tried first and the EEPROM DeviceNo second. For an auto tuning
            // level item both hold the same string.
            bool isDeviceATLv = IsDeviceATLvCheck(gainItem.Ram_device_no, gainIndex);
            if (!isDeviceATLv)
            {
                isDeviceATLv = IsDeviceATLvCheck(gainItem.DeviceNo, gainIndex);
            }

            if (isDeviceATLv)
            {
                // Rechecks the auto tuning state without error pop-ups, which also starts or stops
                // refreshTimer, then redraws the level for this switch.
                this.autoTuningLevelSettingButton.IsEnabled = CheckAutoTuningAlreadyExecuted(gainIndex, false, false);

                UpdateATLvDisplayValue(gainIndex);
            }
        }

        /// <summary>
        /// 指定のデバイス領域がATLvの制御範囲に存在するか
        /// </summary>
        /// <param name="deviceAddress">デバイスアドレス</param>
        /// <param name="gainIndex">ゲイン番号</param>
        /// <returns>ATLvの制御範囲内(True)</returns>
        private bool IsDeviceATLvCheck(string deviceAddress, int gainIndex)
        {
            // Splits the address with Usb.SplitDeviceCode and compares both the device type and
            // the number with the switch's at-check device. Equal numbers in different device
            // types do not match.
            Data.Files.AutoTuningLevelSettingFile.ItemStruct item = this.atlList_[gainIndex];
            Usb.Usb.DeviceTypes targetDeviceType = item.deviceTypeAtCheck;
            int targetDeviceNo = item.deviceNoAtCheck;

            Usb.Usb.DeviceTypes deviceType = Usb.Usb.DeviceTypes.RAM;
            int deviceNo = 0;
            Usb.Usb.SplitDeviceCode(deviceAddress, out deviceType, out deviceNo);

            return (targetDeviceType == deviceType) && (targetDeviceNo == deviceNo);
        }

        /// <summary>
        /// Fb-Filter_RollFOff 値変更イベント
        /// </summary>
        private void OnFBFilterFrequencyChange(object sender, SpinBoxChangeEventArgs e)
        {
            // Follows the same path as the ATLv handler but without the confirmation prompt,
            // without SetCurrentLevelData and without the FB filter run. It only writes the row
            // and refreshes the level display if needed.
            SpinBoxUserControl spinBox = sender as SpinBoxUserControl;
            try
            {
                double oldVal = e.OldValue;
                double newVal = e.NewValue;
                int adjGainSwitchNo = this.adjGainListComboBox.SelectedIndex;
                int stepIndex = this.StepIndex;
                int rowIndex = 0;

                if(false == IsChangedSpinBox(spinBox, oldVal, newVal, out rowIndex))
                {
                    // キャンセル
                    e.Cancel = true;
                    return;
                }

                RealTimeGainItem gainItem = this.dataSet_.ItemData[adjGainSwitchNo].ATLvList[rowIndex];

                // 値反映
                SetParameterValue(spinBox, newVal, gainItem);

                UpdateATLvSetting(gainItem, adjGainSwitchNo);
            }
            catch (UsbException)
            {
                // キャンセル
                e.Cancel = true;
            }
        }

        /// <summary>
        /// ステップX が持つスピンボックス 値変更イベント
        /// </summary>
        private void OnRepeatSpinBoxTextChange(object sender, SpinBoxChangeEventArgs e)
        {
            // Writes the step item, applying the optional Step 1 to Step 3 sync, then runs the FB
            // filter if the item is marked UpdatesFBFilter, then checks whether the level display
            // needs refreshing.
            SpinBoxUserControl spinBox = sender as SpinBoxUserControl;
            try
            {
                double oldVal = e.OldValue;
                double newVal = e.NewValue;
                int adjGainSwitchNo = this.adjGainListComboBox.SelectedIndex;
                int stepIndex = this.StepIndex;
                int rowIndex = 0;

                if (false == IsChangedSpinBox(spinBox, oldVal, newVal, out rowIndex))
                {
                    // キャンセル
                    e.Cancel = true;
                    return;
                }

                // stepIndex is the tab index minus one, so this path needs a step tab to be
                // selected. rowIndex comes from the digit in the control name.
                List<RealTimeServoStep> stepList = this.dataSet_.ItemData[adjGainSwitchNo].StepList;

                // 値反映
                this.SetStepXParameterValue(spinBox, newVal, stepList, stepIndex, rowIndex);

                // FBフィルタ値の読込み
                RealTimeGainItem item = stepList[stepIndex].ItemList[rowIndex];

                if (!isPreLoaded && !this.isClosing_)
                {
                    if (item.UpdatesFBFilter)
                    {
                        // モデルのログ出力：　読込みFBフィルタ値
                        RealTimeServoAdjustmentModel.OutputOperationToLog("Stepタブ項目更新");

                        // GainSwitchの切替え中は、FBフィルタ値の更新を行わない
                        // GainSwitchの切替え中は画面の値をセットしているだけなのと、遅延はしていないイベントなので、処理をスキップして正常動作してしまう。
                        this.ReadFBFilter();
                    }
                }
                // The level check uses the step item, so a step edit whose address is the switch's
                // at-check device also redraws the level.
                UpdateATLvSetting(item, adjGainSwitchNo);
            }
            catch (UsbException)
            {
                // キャンセル
                e.Cancel = true;
            }
        }

        /// <summary>
        /// SpinBoxの値が変更されていたか
        /// </summary>
        /// <param name="spinBox">対象のSpinBox</param>
        /// <param name="oldValue">変更前の値</param>
        /// <param name="newValue">変更後の値</param>
        /// <param name="rowIndex">パラメータの行</param>
        /// <returns>true:値が変更されていた</returns>
        private bool IsChangedSpinBox(SpinBoxUserControl spinBox, double oldValue, double newValue, out int rowIndex)
        {
            // The && chain means GetParameterRow only runs once USB is open and the value actually
            // changed. rowIndex stays 0 otherwise.
            rowIndex = 0;
            bool isUsbOpenAndChanged = CheckUsb() && (oldValue != newValue);
            bool isParameter = isUsbOpenAndChanged && GetParameterRow(spinBox, out rowIndex);

            return (isUsbOpenAndChanged && isParameter);
        }

        /// <summary>
        /// 現在使用中のゲイン変更に関するデータを設定する
        /// </summary>
        private void SetCurrentLevelData()
        {
            int gainSwitchNo = this.adjGainListComboBox.SelectedIndex;
            // Passes the switch's level file entry to model_.SetCurrentLevelData, then re-reads
            // ATLv indices 1 to 5 and all step items of that switch, so values the device changed
            // in response are displayed.
            model_.SetCurrentLevelData(atlList_[gainSwitchNo]);

            this.SetATLvItemDeviceValues(gainSwitchNo);
            this.SetStepItemDeviceValues(gainSwitchNo);
        }

        /// <summary>
        /// パラメータ名称を取得する
        /// </summary>
        /// <param name="spinBox">パラメータを持つスピンボックス</param>
        /// <returns>パラメータ名称</returns>
        private string GetParameterName(SpinBoxUserControl spinBox)
        {
            string paramName = string.Empty;

            if (spinBox == this.userControl0_5)
            {
                paramName = LanguageXmlSettings.getValue("realTimeGain_0_4");
            }
            else if (spinBox == this.userControl0_6)
            {
                paramName = LanguageXmlSettings.getValue("realTimeGain_0_5");
            }

            return paramName;
        }

        /// <summary>
        /// 値変更とともに影響のあるパラメータに関する確認メッセージを表示する
        /// </summary>
        /// <param name="paramName">パラメータ名称</param>
        /// <returns>メッセージボックスの戻り値（OK,Cancelのみ）</returns>
        private MessageBoxResult ShowAffectedByChangeValueMessage(string paramName)
        {
            // The format string receives three arguments: the parameter name and two fixed
            // language strings.
            string messageKey = "realTimeServoAffectedByChangeValueMessage";
            string format = LanguageXmlSettings.getValue(messageKey);
            string stepNo = LanguageXmlSettings.getValue("realTimeGain_0_2");
            string rowNo = LanguageXmlSettings.getValue("realTimeGain_0_3");
            string message = string.Format(format, paramName, stepNo, rowNo);

            return MessageBox.Show(message, this.MESSAGE_TITLE, MessageBoxButton.OKCancel, MessageBoxImage.Warning, MessageBoxResult.Cancel);
        }

        /// <summary>
        /// パラメータ値を設定する
        /// 表示値をスピンボックスにセットし、
        /// スピンボックスの値をデバイスへ送信する（＝RAMに反映）
        /// サーボ表示値にデバイス値を反映する
        /// </summary>
        /// <param name="spinBox">パラメータの制御対象のスピンボックス</param>
        /// <param name="value">表示値</param>
        /// <param name="item">制御するアイテム</param>
        private void SetParameterValue(SpinBoxUserControl spinBox, double value, RealTimeGainItem item)
        {
            // Value is set first so the spin box derives CarriedValue from it. That integer is
            // what gets written to RAM and stored as the item's DeviceValue.
            spinBox.Value = value;
            int deviceValue = spinBox.CarriedValue;

            // デバイスに書込み
            this.model_.WriteToRAM(item, deviceValue);

            // 画面へ反映
            dataSet_.SetItemDataDeviceValue(item, deviceValue);

        }

        /// <summary>
        /// パラメータStepX設定
        /// 表示値をスピンボックスにセットし、
        /// スピンボックスの値をデバイスへ送信する（＝RAMに反映）
        /// サーボ表示値にデバイス値を反映する
        /// </summary>
        /// <param name="spinBox">パラメータの制御対象のスピンボックス</param>
        /// <param name="newVal">新しい表示値</param>
        /// <param name="stepList">パラメータのステップリスト</param>
        /// <param name="stepIndex">反映する配列のステップ値</param>
        /// <param name="rowIndex">反映する配列の行</param>
        private void SetStepXParameterValue(SpinBoxUserControl spinBox, double newVal,
            List<RealTimeServoStep> stepList, int stepIndex, int rowIndex)
        {
            // The item is taken from the step and row of the edited control, and SetParameterValue
            // writes it before any sync takes place.
            RealTimeGainItem item = stepList[stepIndex].ItemList[rowIndex];

            // When gainSynchroCheckBox is checked, an edit in Step 3 at ROW_1 to ROW_6 (indices 0
            // to 5) first unchecks it. An edit in Step 1 at those rows copies the new value into
            // the same Step 3 row. Edits to other rows change nothing else.
            SetParameterValue(spinBox, newVal, item);

            // Step1 と Step3 を項目No.3（100%イナーシャ値）～項目No8（Fb-Filter_RollFOff）の計6項目を同期させ
            if(true == this.gainSynchroCheckBox.IsChecked)
            {
                // 同期しているチェックボックスを外す
                this.ReleaseGainSynchronize(stepIndex, rowIndex);

                // Step1とStep3の値を更新する
                this.SynchronizeStep1With3(stepList, stepIndex, rowIndex);
            }
        }
        #endregion

        #region event
        /// <summary>
        /// 調整するゲインスイッチ選択変更イベント
        /// </summary>
        private void AdjGainListComboBoxSelectionChanged(object sender, EventArgs e)
        {
            // Steps: show the switch's level, check the auto tuning state when the ATLv tab is
            // open, hide every row, show and configure the rows this group defines, then, after
            // loading only, read device values and the FB filter settings.
            var index = this.adjGainListComboBox.SelectedIndex;

            // タブのコントロール更新
            this.UpdateATLvDisplayValue(index);

            if (this.stepTab.SelectedIndex == 0)
            {
                // The default arguments are used here, so both the access error and the
                // not-executed message can appear.
                autoTuningLevelSettingButton.IsEnabled = CheckAutoTuningAlreadyExecuted(index);
            }

            RealTimeGainGroupItem item = dataSet_.ItemData[index];
            List<RealTimeGainItem> atlvList = item.ATLvList;
            List<RealTimeServoStep> stepList = item.StepList;

            // Hiding everything first clears rows left over from the previous group.
            // SetControlsATLv and SetControlsStep then reveal only the rows the new group has
            // items for.
            this.InitControlsVisibilityATLv();
            this.InitControlsVisibilityStep();

            this.SetControlsATLv(atlvList);
            this.SetControlsStep(stepList);

            // On a UsbException, every group falls back to init values, not just the selected one.
            if (!this.isPreLoaded)
            {
                try
                {
                    this.SetATLvItemDeviceValues(atlvList);
                    this.SetStepItemDeviceValues(stepList);
                    this.ReadFBFilterOrderAndFrequency();
                    ReceiveFBFilterFromRom();
                }
                catch (UsbException)
                {
                    System.Windows.MessageBox.Show(MESSAGE_USB_ERROR, MESSAGE_TITLE,
                    System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);

                    this.SetItemInitValues();
                }
            }
        }

        /// <summary>
        /// autoTuningLevelSetting画面表示値更新
        /// </summary>
        private void UpdateATLvDisplayValue(int gainIndex)
        {
            try
            {
                // ChangeATLvGain selects the switch on the model before its level is read. On a
                // UsbException, the level text box shows the last stored DeviceValue of index 0
                // instead.
                Data.Files.AutoTuningLevelSettingFile.ItemStruct item = atlList_[gainIndex];

                // 検証スイッチの切替え
                this.model_.ChangeATLvGain(item);
                SetATLvDeviceValue(item);
            }
            catch (UsbException)
            {
                RealTimeGainItem gainItem = this.dataSet_.ItemData[gainIndex].ATLvList[0];
                this.UpdateTextBox(this.paramTextBox0_1, gainItem);
            }
        }

        /// <summary>
        /// AutoTuningLevelSettingタブ
        /// パラメータのコントロールを非表示にする
        /// </summary>
        private void InitControlsVisibilityATLv()
        {
            // Every ATLv slot is hidden, including null slots, which SetVisibility skips.
            Visibility visibility = Visibility.Hidden;
            for (int i = 0; i < TAB_PARAMETER_COUNT; i++)
            {
                SetVisibility(this.atlvParamNoTextBlocks_[i], visibility);
                SetVisibility(this.atlvSeparatorTextBlocks_[i], visibility);
                SetVisibility(this.atlvCaptionTextBlocks_[i], visibility);
                SetVisibility(this.atlvTextBoxs_[i], visibility);
                SetVisibility(this.atlvUnitTextBlocks_[i], visibility);
                SetVisibility(this.atlvSpinBoxs_[i], visibility);
            }
        }

        /// <summary>
        /// 全Stepタブ
        /// パラメータのコントロールを非表示にする
        /// </summary>
        private void InitControlsVisibilityStep()
        {
            Visibility visibility = Visibility.Hidden;
            for (int i = 0; i < STEP_COUNT; i++)
            {
                for (int j = 0; j < TAB_PARAMETER_COUNT; j++)
                {
                    SetVisibility(this.stepParamNoTextBlocks_[i,j], visibility);
                    SetVisibility(this.stepSeparatorTextBlocks_[i,j], visibility);
                    SetVisibility(this.stepCaptionTextBlocks_[i,j], visibility);
                    SetVisibility(this.stepSpinBoxs_[i,j], visibility);
                }
            }
        }

        /// <summary>
        /// 調整項目によりコントロールのプロパティを変更する
        /// AutoTuningLevelSettingタブ
        /// </summary>
        /// <param name="itemList">各種変更するプロパティを持ったコントロールアイテムリスト</param>
        private void SetControlsATLv(List<RealTimeGainItem> itemList)
        {
            Visibility visibility = Visibility.Visible;

            // Item i goes to row i. Null slots, such as the index 0 label or the missing spin
            // boxes at indices 1 to 3, are skipped by the helpers, while their existing siblings
            // are still set.
            for (int i = 0; i < itemList.Count; i++)
            {
                TextBlock paramNoTextBlock = this.atlvParamNoTextBlocks_[i];
                TextBlock captionTextBlock = this.atlvCaptionTextBlocks_[i];
                SpinBoxUserControl spinBox = this.atlvSpinBoxs_[i];
                TextBlock unitTextBlock = this.atlvUnitTextBlocks_[i];

                SetVisibility(this.atlvParamNoTextBlocks_[i], visibility);
                SetVisibility(this.atlvSeparatorTextBlocks_[i], visibility);
                SetVisibility(this.atlvCaptionTextBlocks_[i], visibility);
                SetVisibility(this.atlvTextBoxs_[i], visibility);
                SetVisibility(unitTextBlock, visibility);
                SetVisibility(spinBox, visibility);

                RealTimeGainItem item = itemList[i];
                SetTextBlock(paramNoTextBlock, item.ParameterNo);
                SetTextBlock(captionTextBlock, item.Caption);
                SetTextBlock(unitTextBlock, item.Unit);
                SetSpinBoxParameters(spinBox, item);
            }

            // combobox0_7 reads index 6 outside the loop, so every group needs at least seven ATLv
            // entries.
            combobox0_7.ItemsSource = itemList[ROW_7_INDEX].Candidate;
        }

        /// <summary>
        /// 調整項目によりコントロールのプロパティを変更する
        /// Stepタブ
        /// </summary>
        /// <param name="stepList">各種変更するプロパティを持ったコントロールアイテムリスト</param>
        private void SetControlsStep(List<RealTimeServoStep> stepList)
        {
            Visibility visibility = Visibility.Visible;

            // ステップリストの数だけループ
            for (int i = 0; i < stepList.Count; i++)
            {
                List<RealTimeGainItem> itemList = stepList[i].ItemList;
                for (int j = 0; j < itemList.Count; j++)
                {
                    TextBlock paramNoTextBlock = this.stepParamNoTextBlocks_[i, j];
                    TextBlock captionTextBlock = this.stepCaptionTextBlocks_[i, j];
                    SpinBoxUserControl spinBox = this.stepSpinBoxs_[i, j];

                    SetVisibility(paramNoTextBlock, visibility);
                    SetVisibility(this.stepSeparatorTextBlocks_[i, j], visibility);
                    SetVisibility(captionTextBlock, visibility);
                    SetVisibility(spinBox, visibility);

                    RealTimeGainItem item = itemList[j];
                    SetTextBlock(paramNoTextBlock, item.ParameterNo);
                    SetTextBlock(captionTextBlock, item.Caption);

                    SetSpinBoxParameters(spinBox, item);

                    // Only Step 2 at indices 4 and 5 has a combo box. Elsewhere GetComboBox
                    // returns null and SetComboBoxItems does nothing.
                    ComboBox comboBox = GetComboBox(i, j);
                    SetComboBoxItems(comboBox, item);
                }
            }
        }

        /// <summary>
        /// FBフィルタ次数変更イベント
        /// </summary>
        private void FBFilterOrderSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // 読込中は、処理しない。
            if (this.onDataChangeFlag == true || this.loadStartFlg == true)
            {
                return;
            }
            try
            {
                // Writes index 6 of the selected switch's ATLv list from the combo box selection.
                // A UsbException is swallowed, so the selection stays as chosen.
                ComboBox comboBox = sender as ComboBox;
                if (this.CheckUsb() == false || comboBox == null)
                {
                    return;
                }

                int index = this.adjGainListComboBox.SelectedIndex;
                RealTimeGainItem gainItem = dataSet_.ItemData[index].ATLvList[ROW_7_INDEX];

                SetComboBoxToDevice(comboBox, gainItem);
            }
            catch (UsbException)
            {
            }
        }
        /// <summary>
        /// Step ComboBox選択変更イベント
        /// </summary>
        private void StepComboBoxSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // 読込中は、処理しない。
            if (this.onDataChangeFlag == true || this.loadStartFlg == true)
            {
                return;
            }
            try
            {
                // The row comes from the combo box name (combobox2_5 gives 4, combobox2_6 gives 5)
                // and the step from the selected tab.
                int index = this.adjGainListComboBox.SelectedIndex;
                int stepIndex = this.StepIndex;
                int rowIndex = 0;

                ComboBox comboBox = sender as ComboBox;
                if (this.CheckUsb() == false || comboBox == null || GetComboBoxRow(comboBox, out rowIndex) == false)
                {
                    return;
                }

                RealTimeGainItem gainItem = dataSet_.ItemData[index].StepList[stepIndex].ItemList[rowIndex];

                SetComboBoxToDevice(comboBox, gainItem);
            }
            catch (UsbException)
            {
            }
        }

        /// <summary>
        /// コンボボックスの値をデバイスへ反映する
        /// </summary>
        /// <param name="comboBox">反映対象のコンボボックス</param>
        /// <param name="item">反映するアイテム</param>
        private void SetComboBoxToDevice(ComboBox comboBox, RealTimeGainItem item)
        {
            // Writes only when the chosen candidate value differs from DeviceValue. For example,
            // if DeviceValue is 2 and the selected entry's candidate value is also 2, no USB write
            // happens.
            int deviceRamValue = item.DeviceValue;
            int selectedValueInDevice = item.GetCandidateValueInt(comboBox.SelectedIndex);

            if (deviceRamValue != selectedValueInDevice)
            {
                this.model_.WriteToRAM(item, selectedValueInDevice);
                dataSet_.SetItemDataDeviceValue(item, selectedValueInDevice);
            }
        }

        /// <summary>
        /// 対象のステップと列のコンボボックスを取得
        /// </summary>
        /// <param name="stepIndex">ステップ番号</param>
        /// <param name="rowIndex">行番号</param>
        /// <returns>対象のコンボボックス</returns>
        private ComboBox GetComboBox(int stepIndex, int rowIndex)
        {
            // Only STEP_2_INDEX, the Step 2 tab, has combo boxes, at rows 5 and 6; every other
            // cell gets null.
            ComboBox comboBox = null;

            if (stepIndex == STEP_2_INDEX)
            {
                if (rowIndex == ROW_5_INDEX)
                {
                    comboBox = this.combobox2_5;
                }
                else if (rowIndex == ROW_6_INDEX)
                {
                    comboBox = this.combobox2_6;
                }
            }

            return comboBox;

        }

        /// <summary>
        /// スピンボックスにパラメータ定義ファイルの値を設定する
        /// </summary>
        /// <param name="spinBox">対象のスピンボックス</param>
        /// <param name="item">ゲインアイテム</param>
        private void SetSpinBoxParameters(SpinBoxUserControl spinBox, RealTimeGainItem item)
        {
            if (spinBox != null)
            {
                // Example: 2 decimal places give a cst of 0.01, so an IncreaseGain of 5 becomes a
                // step of 0.05. With HasRefPrecision, a MaxValue of 3000 becomes 30. Without it,
                // the limits are passed unscaled.
                int displayLen = this.model_.ConvertPrecision(item);
                double cst = Math.Pow(10, -(displayLen));

                // TextBoxの最大最小値
                // 最大最小値が桁の最小値以下に指定されていないかチェック
                double maxValue = item.MaxValue;
                double minValue = item.MinValue;
                if ( item.HasRefPrecision )
                {
                    maxValue = maxValue * cst;
                    minValue = minValue * cst;
                }

                // 上昇量
                double increaseGain = item.IncreaseGain * cst;

                // 変化率
                double rate = this.GetRate();
                // 時間による上昇量
                double longPushIncreaseGain = item.LongPushIncreaseGain;

                // 各種情報をスピンボックスに渡す
                spinBox.SetSpinBoxParameters(maxValue, minValue, displayLen, item.Unit, increaseGain, rate, longPushIncreaseGain);
            }
        }

        /// <summary>
        /// [FB Filter 調整方法]選択変更イベント
        /// </summary>
        private void FBFilterSettingSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The order combo box and the index 7 text entry are editable only in Manual. This
            // part runs even while loading.
            this.combobox0_7.IsEnabled = this.IsFBFilterSettingManual();
            this.userControl0_8.IsEnabledTextBox = this.IsFBFilterSettingManual();

            try
            {
                // Before WindowLoaded, the selection comes from LoadAppConfig or from the device
                // word, so nothing is sent.
                if (this.isPreLoaded == true)
                {
                    return;
                }

                FBFilterSetting fbFilterSetting = GetSelectedFBFilterSetting();

                // Manual only stores the setting through model_.SetFBFilterSettingToDevice. Any
                // other setting runs the FB filter with the chosen value and re-reads order and
                // frequency.
                if (fbFilterSetting == FBFilterSetting.Manual)
                {
                    this.model_.SetFBFilterSettingToDevice(this.dataSet_.FBFiliterSettingItem, fbFilterSetting);
                }
                else
                {
                    // モデルのログ出力：　読込みFBフィルタ値
                    RealTimeServoAdjustmentModel.OutputOperationToLog("FB設定方法選択変更");

                    this.ReadFBFilter(fbFilterSetting);
                }
            }
            catch (UsbException)
            {
                ShowErrorMessage(MESSAGE_CONNECT_ERROR);
            }
        }

        /// <summary>
        /// [FB Filter 調整方法]選択を設定する
        /// </summary>
        /// <param name="fbFilterSetting">設定値</param>
        private void SetFBFilterSettingComboBox(FBFilterSetting fbFilterSetting)
        {
            // dataSet_.FBFiliterSettingItem.Candidateはindex順に昇順ならないため検索
            int settingValue = (int)fbFilterSetting;
            // SelectedIndex becomes the candidate position that holds the setting's integer value.
            this.fbFilterSettingComboBox.SelectedIndex = dataSet_.FBFiliterSettingItem.GetIndexFromCandidateValue(settingValue);
        }

        /// <summary>
        /// [FB Filter 調整方法]が「手動」かどうかを返す
        /// </summary>
        /// <returns></returns>
        private bool IsFBFilterSettingManual()
        {
            FBFilterSetting fbFilterSetting = GetSelectedFBFilterSetting();

            return (fbFilterSetting == FBFilterSetting.Manual);
        }

        /// <summary>
        /// [FB Filter 調整方法]の値を取得する
        /// </summary>
        /// <returns>[FB Filter 調整方法]の値</returns>
        private FBFilterSetting GetSelectedFBFilterSetting()
        {
            int index = fbFilterSettingComboBox.SelectedIndex;
            // Converts the selected position to its candidate value and casts that value to
            // FBFilterSetting.
            return (FBFilterSetting)dataSet_.FBFiliterSettingItem.GetCandidateValueInt(index);
        }

        /// <summary>
        /// タブ変更イベント
        /// </summary>
        private void stepTab_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // SelectionChanged is a bubbling routed event, so combo box selections inside the tabs
            // also arrive here. Comparing with preTabIndex_ lets those pass without work, because
            // the tab index has not changed.
            int index = this.stepTab.SelectedIndex;

            // 読込中は、処理しない。
            // 前回のタブから移動した時（ユーザーがタブを選択した時）のみ、処理を実行
            if (this.onDataChangeFlag == true || this.preTabIndex_ == index)
            {
                return;
            }
            this.preTabIndex_ = index;

            var gainSwitchValueNo = this.adjGainListComboBox.SelectedIndex;

            // ATLvパラメータタブを選択している場合
            if (index == ATLV_TAB_INDEX)
            {
                // These arguments suppress the access error but keep the not-executed message for
                // a user who opens the ATLv tab.
                autoTuningLevelSettingButton.IsEnabled = CheckAutoTuningAlreadyExecuted(gainSwitchValueNo, false, true);
                this.SetATLvItemDeviceValues(gainSwitchValueNo);
            }

            // Step items are re-read on every real tab switch, including a switch back to the ATLv
            // tab.
            this.SetStepItemDeviceValues(gainSwitchValueNo);


            // RealTimeGainAdjustmentは変更後、モードの値を保持しておくため、
            // 画面個別でFBフィルタ値の再読込みを行わない
        }

        /// <summary>
        /// ゲインラジオボタン変更処理
        /// </summary>
        private void gainChanged(object sender, RoutedEventArgs e)
        {
            // Applies the current GainRate to the step tab spin boxes only. ATLv spin boxes
            // receive the rate through SetSpinBoxParameters.
            int rate = GetRate();

            this.SetIndecreaseRates(rate);
        }

        /// <summary>
        /// 変更率を取得
        /// </summary>
        /// <returns>変更率</returns>
        private int GetRate()
        {
            // Falls back to Single while dataSet_ is still unset.
            int rate = (int)RealTimeGainAdjustmentDataSet.GainRates.Single;

            if (this.dataSet_ != null)
            {
                rate = (int)this.dataSet_.GainRate;
            }

            return rate;
        }

        /// <summary>
        /// 変更率を設定する
        /// </summary>
        /// <param name="rate">変更率</param>
        private void SetIndecreaseRates(int rate)
        {
            for (int i = 0; i < STEP_COUNT; i++)
            {
                for (int j = 0; j < TAB_PARAMETER_COUNT; j++)
                {
                    if (this.stepSpinBoxs_[i, j] != null)
                    {
                        this.stepSpinBoxs_[i, j].InDecreaseRate = rate;
                    }
                }
            }
        }

        /// <summary>
        /// ゲイン同期チェックボックスのチェック処理
        /// </summary>
        private void gainSynchroCheckBox_Checked(object sender, RoutedEventArgs e)
        {
            // Copies Step 1 ROW_1 to ROW_6 into Step 3. If USB is closed, nothing is copied and
            // the box is unchecked again at once.
            if (false == this.SynchronizeStep1With3())
            {
                // USBに接続していない、または通信エラーが発生した場合、
                // 何もやらずにチェックを外す。
                this.UnCheckGainSynchronizeCheckBox();
            }
        }

        /// <summary>
        /// USBを監視する
        /// </summary>
        private void UsbCheckTimer_Tick(object sender, EventArgs e)
        {
            // 接続継続中
            if (this.usb.IsOpen == true && this.lastUsbState_ == true)
            {
                // lastUsbState_ starts false, so the first tick with USB open takes the connect
                // branch and does a full refresh. Later ticks while still connected only refresh
                // the current gain number.
                this.lastUsbState_ = this.usb.IsOpen;
                this.UpdateCurrentGainNo();
            }
            else
            {
                // 検出（接続）
                if (this.usb.IsOpen == true && this.lastUsbState_ == false)
                {
                    // On connect: enable or disable the ten-times rate by device version, show the
                    // level, recheck auto tuning, show all rows, read device values and the FB
                    // filter, show the gain number, then set the FB filter setting combo box from
                    // the stored word.
                    this.lastUsbState_ = this.usb.IsOpen;

                    // ゲイン切換え回数の初期化
                    if (this.usb.GetDeviceVersionFromD976())
                    {
                        this.gainTenTime0_0.IsEnabled = true;
                    }
                    else
                    {
                        this.gainTenTime0_0.IsEnabled = false;
                        // Forcing Single keeps the selected rate valid when the ten-times option
                        // is disabled.
                        this.gainSingle0_0.IsChecked = true;
                    }

                    int adjGainSwitch = adjGainListComboBox.SelectedIndex;
                    this.UpdateATLvDisplayValue(adjGainSwitch);

                    // 現在の所調整中か判別
                    if (this.stepTab.SelectedIndex == 0)
                    {
                        // 所調整中の場合は、調整値の確認をし、DISABLEの場合は、調整値の操作を行わせない。
                        this.autoTuningLevelSettingButton.IsEnabled = CheckAutoTuningAlreadyExecuted(adjGainSwitch, false, false);
                    }

                    // パラメータの属性情報を更新
                    RealTimeGainGroupItem item = this.dataSet_.ItemData[adjGainSwitch];
                    List<RealTimeGainItem> atlvList = item.ATLvList;
                    List<RealTimeServoStep> stepList = item.StepList;

                    // マスクしているコントロールを可視状態にする
                    this.SetControlsATLv(atlvList);
                    this.SetControlsStep(stepList);

                    // デバイスから値を読込む
                    this.SetATLvItemDeviceValues(atlvList);
                    this.SetStepItemDeviceValues(stepList);
                    this.ReadFBFilterInit();
                    gainTenTime0_0.IsEnabled = usb.GetDeviceVersionFromD976();
                    // ゲインNo表示
                    this.UpdateCurrentGainNo();

                    // The word read here is the setting plus one, as written by
                    // WriteFBFilterToRom. A stored 3 selects FBFilterSetting value 2. A 0 means
                    // nothing is stored: an information message appears and index 0 is selected.
                    int data = usb.ReadWordData(ZalroRo.Application.Usb.Usb.DeviceTypes.RAM, 7518, ZalroRo.Application.Usb.Usb.AccessModeCheck.Normal);   // FBフィルタ調整方法でのステップ位置

                    if (0 != data)
                    {
                        SetFBFilterSettingComboBox((FBFilterSetting)(data - 1));
                    }
                    else
                    {
                        System.Windows.MessageBox.Show(MESSAGE_OPEN_UNSET_FBFILTER, MESSAGE_TITLE,
                        System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Information);
                        fbFilterSettingComboBox.SelectedIndex = 0;
                    }
                }
                // 未検出（未接続）
                else
                {
                    // A fresh disconnect and a continuing disconnect both disable the level button
                    // and the ten-times rate.
                    if (this.usb.IsOpen == false && this.lastUsbState_ == true)
                    {
                        this.lastUsbState_ = this.usb.IsOpen;
                        autoTuningLevelSettingButton.IsEnabled = false;
                        gainTenTime0_0.IsEnabled = false;
                    }
                    else
                    {
                        if (this.usb.IsOpen == false && this.lastUsbState_ == false)
                        {
                            this.lastUsbState_ = this.usb.IsOpen;
                            autoTuningLevelSettingButton.IsEnabled = false;
                            gainTenTime0_0.IsEnabled = false;
                        }
                    }
                }
            }
            // Set on every completed tick. SetATLv clears it and then calls this method directly
            // to end its wait.
            LvReflectionTimerFlag = true;
        }
        #endregion

        #region DeviceValue
        #region SetDeviceValue
        /// <summary>
        /// パラメータアイテムの値をデバイス値から更新する
        /// AutoTuningLevelSettingタブ
        /// </summary>
        /// <param name="gainIndex">ゲイン番号</param>
        private void SetATLvItemDeviceValues(int gainIndex)
        {
            this.SetATLvItemDeviceValues(this.dataSet_.ItemData[gainIndex].ATLvList);
        }

        /// <summary>
        /// パラメータアイテムの値をデバイス値から更新する
        /// AutoTuningLevelSettingタブ
        /// </summary>
        /// <param name="itemList">更新対象のパラメータアイテムリスト</param>
        private void SetATLvItemDeviceValues(List<RealTimeGainItem> itemList)
        {
            // Returns silently when model_ reports USB closed. Only indices 1 to 5 are read here.
            // Index 0 comes from SetATLvDeviceValue, and indices 6 and 7 come from
            // ReadFBFilterOrderAndFrequency.
            if (this.model_.IsUSBOpen == false)
            {
                return;
            }

            for (int i = (int)SelectTypes_VPH.GAIN1; i <= ROW_6_INDEX; i++)
            {
                this.SetItemDeviceValue(itemList[i]);
            }
        }

        /// <summary>
        /// パラメータアイテムの値をデバイス値から更新する
        /// Stepタブ
        /// </summary>
        private void SetStepItemDeviceValues(int gainIndex)
        {
            this.SetStepItemDeviceValues(this.dataSet_.ItemData[gainIndex].StepList);
        }

        /// <summary>
        /// パラメータアイテムの値をデバイス値から更新する
        /// Stepタブ
        /// </summary>
        private void SetStepItemDeviceValues(List<RealTimeServoStep> stepList)
        {
            // Every item of every step is read, including the combo box cells.
            if (this.model_.IsUSBOpen == false)
            {
                return;
            }

            foreach (RealTimeServoStep step in stepList)
            {
                foreach (RealTimeGainItem item in step.ItemList)
                {
                    this.SetItemDeviceValue(item);
                }
            }
        }

        /// <summary>
        /// パラメータアイテムの値をデバイス値から取得する
        /// </summary>
        /// <param name="item">更新対象のパラメータアイテム</param>
        private void SetItemDeviceValue(RealTimeGainItem item)
        {
            // model_.GetLongDeviceEditValue(item, true) supplies the integer that is stored as the
            // item's DeviceValue.
            int deviceValue = this.model_.GetLongDeviceEditValue(item, true);
            dataSet_.SetItemDataDeviceValue(item, deviceValue);
        }
        #endregion

        /// <summary>
        /// USB未接続時のパラメータアイテムの初期値を画面に設定
        /// </summary>
        private void SetItemInitValues()
        {
            try
            {
                // Fills every group, not only the selected one. An InvalidCastException is logged
                // and closes the window.
                foreach (RealTimeGainGroupItem groupItem in dataSet_.ItemData)
                {
                    foreach (RealTimeGainItem item in groupItem.ATLvList)
                    {
                        this.SetItemInitValue(item);
                    }

                    foreach (RealTimeServoStep step12 in groupItem.StepList)
                    {
                        foreach (RealTimeGainItem item in step12.ItemList)
                        {
                            this.SetItemInitValue(item);
                        }
                    }
                }
            }
            // DeviceValueのセットでInvalidCastExceptionになる場合は、初期値がdoubleではない場合。
            catch (InvalidCastException e)
            {
                Logger.ErrorException(0, e);
                Close();
            }
        }

        /// <summary>
        /// USB未接続時のパラメータアイテムの値を設定する
        /// </summary>
        /// <param name="item">更新対象のパラメータアイテム</param>
        private void SetItemInitValue(RealTimeGainItem item)
        {
            // 10の乗数にかける
            int len = this.model_.ConvertPrecision(item);
            // The device holds the value times 10^precision. An init value of 3 with a precision
            // of 2 is stored as 300, and 1.5 is stored as 150.
            int multiple = (int)Math.Pow(10, len);
            int value = (int)Math.Round(item.Init_value * multiple);

            dataSet_.SetItemDataDeviceValue(item, value);
        }

        /// <summary>
        /// [FB Filter 調整方法]の設定を調べ、不正な場合は、"手動"にしてメッセージを吐く
        /// </summary>
        private void CheckAvailableFBFilter()
        {
            // When the model reports the FB filter unavailable, a non-Manual selection shows a
            // message, and the selection is forced to Manual either way. userControl0_5 and
            // userControl0_6 become read-only and the setting combo box is disabled. When it is
            // available, all three are editable again.
            bool isAvailableFBFilter = this.model_.IsAvailableFBFilter();

            if (isAvailableFBFilter == false)
            {
                if (this.IsFBFilterSettingManual() == false)
                {
                    string message = LanguageXmlSettings.getValue("realTimeServoFBFilterRecievedErrorMessage");
                    ShowErrorMessage(message);
                }

                SetFBFilterSettingComboBox(FBFilterSetting.Manual);
            }

            userControl0_5.IsReadOnly = !isAvailableFBFilter;        // FB_Filter_No
            userControl0_6.IsReadOnly = !isAvailableFBFilter;        // FB_Filter_DN
            fbFilterSettingComboBox.IsEnabled = isAvailableFBFilter;
        }

        /// <summary>
        /// 起動時のFB_Filterの値をデバイスから読込む
        /// </summary>
        private void ReadFBFilterInit()
        {
            // The availability check comes first, so a forced Manual selection is in place before
            // order and frequency are read.
            CheckAvailableFBFilter();
            ReadFBFilterOrderAndFrequency();
        }

        /// <summary>
        /// FB_FilterをComboBoxに設定されている値から算出し、画面とデバイスに反映する
        /// </summary>
        private void ReadFBFilter()
        {
            FBFilterSetting fbFilterSetting = GetSelectedFBFilterSetting();
            this.ReadFBFilter(fbFilterSetting);
        }

        /// <summary>
        /// FBフィルタをRAMから読込む
        /// </summary>
        private void ReadFBFilter(FBFilterSetting fbFilterSetting)
        {
            // If CheckAvailableFBFilter forces Manual, the check below fails and the passed
            // setting is not run. A false result from ExecuteFBFilter shows a timeout message, but
            // order and frequency are still re-read.
            CheckAvailableFBFilter();

            if (this.IsFBFilterSettingManual() == false)
            {
                if (false == this.model_.ExecuteFBFilter(this.dataSet_.FBFiliterSettingItem, fbFilterSetting))
                {
                    string message = LanguageXmlSettings.getValue("realTimeServoFBFilterTimeoutErrorMessage");
                    System.Windows.MessageBox.Show(message, MESSAGE_TITLE,
                    System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                }

                ReadFBFilterOrderAndFrequency();
            }
        }

        /// <summary>
        /// FB FilterのOrder、FrequencyをRAMから読込む
        /// </summary>
        private void ReadFBFilterOrderAndFrequency()
        {
            // Reads ATLv indices 6 and 7 for every gain group, not only the selected one.
            int[] selectItemIndex = new int[] { ROW_7_INDEX, ROW_8_INDEX };
            foreach (RealTimeGainGroupItem groupItem in dataSet_.ItemData)
            {
                foreach (int itemIndex in selectItemIndex)
                {
                    this.SetItemDeviceValue(groupItem.ATLvList[itemIndex]);
                }
            }
        }
        #endregion

        #region AutoTuningLevelSetting

        /// <summary>
        /// 低下させるボタンを押下する
        /// デバイス値の算出後、ゲイン調整実施
        /// </summary>
        private void decreaseButton_Click(object sender, RoutedEventArgs e)
        {
            // paramTextBox0_1 holds the level last read from the device. If it does not parse as
            // an integer, nothing is written, but the device values are still refreshed
            // afterwards.
            try
            {
                int adjGainSwitch = adjGainListComboBox.SelectedIndex;

                // GainAdjustDownValue stores the parsed level in levelData the first time this
                // switch is stepped.
                if (int.TryParse(this.paramTextBox0_1.Text, out int level))
                {
                    this.GainAdjustDownValue(adjGainSwitch, level, this.dataSet_.GainRate);
                }

                this.SetItemDeviceValuesForGainAdjust(adjGainSwitch);
            }
            catch (UsbException)
            {
                this.ShowErrorMessage(this.MESSAGE_CONNECT_ERROR);
            }
        }

		/// <summary>
		/// 増加させるボタンを押下する
		/// デバイス値の算出後、ゲイン調整実施
		/// </summary>
		private void increaseButton_Click(object sender, RoutedEventArgs e)
		{
			// Mirror of decreaseButton_Click, using the up values in GainAdjustUpValue.
			try
			{
				int adjGainSwitch = adjGainListComboBox.SelectedIndex;

				if (int.TryParse(this.paramTextBox0_1.Text, out int level))
				{
					this.GainAdjustUpValue(adjGainSwitch, level, this.dataSet_.GainRate);
				}

                this.SetItemDeviceValuesForGainAdjust(adjGainSwitch);
			}
			catch (UsbException)
			{
				this.ShowErrorMessage(this.MESSAGE_CONNECT_ERROR);
			}
        }

        /// <summary>
        /// ゲイン調整の反映後に、遅延を設けてATLvの画面に表示する値と
        /// StepタブのデバイスからのSpinboxの表示値を取得する
        /// </summary>
        /// <param name="index">ゲイン番号</param>
        private void SetItemDeviceValuesForGainAdjust(int index)
        {
            // The level is shown at once. The FB filter run and the re-read of ATLv indices 1 to 5
            // and all step items go through stepItemDeviceValuesUpdater_ with a delay of 1000,
            // since the device does not reflect the adjustment immediately.
            this.SetATLvDeviceValue(this.atlList_[index]);

            this.stepItemDeviceValuesUpdater_.DelayUpdate(
                () =>
                {
                    try
                    {
                        // モデルのログ出力：　読込みFBフィルタ値
                        RealTimeServoAdjustmentModel.OutputOperationToLog("ATLv調整");

                        this.ReadFBFilter();
                        this.SetATLvItemDeviceValues(index);
                        this.SetStepItemDeviceValues(index);
                    }
                    catch (UsbException)
                    {
                        this.ShowErrorMessage(this.MESSAGE_CONNECT_ERROR);
                    }
                }, 1000);
        }
        #endregion

        #region 機能制限の実装
        /// <summary>
		/// 周波数スペクトルボタン押下
		/// </summary>
		private void freaqucncySpectrumButton_Click(object sender, RoutedEventArgs e)
        {
            // Opens the spectrum window with the same connection and status provider. If Show
            // throws, that instance is closed.
            FrequencySpectrumWindow instance = new FrequencySpectrumWindow(connection_, statusProvider_);
            try
            {
                instance.Show();
            }
            catch (Exception)
            {
                instance.Close();
            }
        }
        #endregion


        #region Register
        /// <summary>
        /// 登録ボタンを押下する
        /// </summary>
        private void adjRegisterButtonClick(object sender, RoutedEventArgs e)
        {
            try
            {
                // Three gates come before any write: USB open, every spin box confirmed (IsFix),
                // and OK in the confirmation box.
                if (CheckUsb() == false)
                {
                    return;
                }

                if (this.IsAllFix() == false)
                {
                    MessageBox.Show(MESSAGE_PENDING_VALUE, MESSAGE_TITLE,
                            MessageBoxButton.OK, MessageBoxImage.Error);
                    return;
                }

                // 登録確認
                MessageBoxResult result = MessageBox.Show(MESSAGE_REGISTER_INFO, MESSAGE_TITLE,
                        MessageBoxButton.OKCancel, MessageBoxImage.Information);
                if (MessageBoxResult.OK == result)
                {
                    // 登録処理
                    RegisterProc();

                }
            }
            catch (UsbException)
            {
                ShowErrorMessage(this.MESSAGE_CONNECT_ERROR);
            }
        }

        /// <summary>
        /// Order: copy RAM to EEPROM for all groups, redraw the level, recheck auto tuning when the
        /// ATLv tab is open, mark the selected switch as unadjusted, and store the FB filter
        /// setting word.
        /// </summary>
        public void RegisterProc()
        {
            // 確定処理
            // RAMからEEPROMに書込み
            WriteDataRAM_To_EEPROM();

            int adjGainSwitch = adjGainListComboBox.SelectedIndex;

            this.SetATLvDeviceValue(atlList_[adjGainSwitch]);

            if (this.stepTab.SelectedIndex == 0)
            {
                autoTuningLevelSettingButton.IsEnabled = CheckAutoTuningAlreadyExecuted(adjGainSwitch, false, false);
            }
            // Only the selected switch's levelData returns to -1. Other switches keep their saved
            // levels, so reset or a No at closing can still restore them.
            levelData[adjGainSwitch] = -1;

            // FBフィルタ調整方法をROMに書込む
            WriteFBFilterToRom();
        }

        /// <summary>
        /// 全項目確定済みであるか？
        /// </summary>
        private bool IsAllFix()
        {
            // 以下すべてのスピンボックスIsFixをチェック
            // [AutoTuningLevelSetting]
            foreach (SpinBoxUserControl spinBox in this.atlvSpinBoxs_)
            {
                // Null slots count as fixed, so only existing spin boxes can block registering.
                // The first unconfirmed one ends the scan.
                if (false == this.IsFix(spinBox))
                {
                    return false;
                }
            }
            // [Step1～Step4]
            for (int i = 0; i < STEP_COUNT; i++)
            {
                for (int j = 0; j < TAB_PARAMETER_COUNT; j++)
                {
                    if (false == this.IsFix(this.stepSpinBoxs_[i, j]))
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// SpinBoxのデータが確定しているか
        /// </summary>
        /// <returns>確定していればTrue、していなければFalse</returns>
        private bool IsFix(SpinBoxUserControl spinBox)
        {
            if (null == spinBox)
            {
                return true;
            }

            return spinBox.IsFix;
        }

        /// <summary>
        /// RAMの値をEEPROMに保存
        /// </summary>
        private void WriteDataRAM_To_EEPROM()
        {
            // Does nothing when model_ reports USB closed. Step items are only written. ATLv items
            // from index 1 on are written and then re-read from the device.
            if (this.model_.IsUSBOpen == false)
            {
                return;
            }

            foreach (RealTimeGainGroupItem group in dataSet_.ItemData)
            {
                foreach (RealTimeServoStep step in group.StepList)
                {
                    foreach (RealTimeGainItem item in step.ItemList)
                    {
                        model_.WriteRAMToEEPROM(item);
                    }
                }

                // ATLvリストの[0]はオートチューニングレベルのため[1]から処理
                List<RealTimeGainItem> atlvList = group.ATLvList;
                for (int j = (int)SelectTypes_VPH.GAIN1; j < atlvList.Count; j++)
                {
                    RealTimeGainItem item = atlvList[j];
                    this.model_.WriteRAMToEEPROM(item);
                    this.SetItemDeviceValue(item);
                }
            }
        }
        #endregion

        #region Reset
        /// <summary>
        /// リセットボタンを押下する
        /// </summary>
        private void resetButton_Click(object sender, RoutedEventArgs e)
        {
            // USB is checked first, then a Yes/No warning appears; only Yes resets, and a
            // UsbException during the reset shows the connection error.
            if (false == this.CheckUsb())
            {
                return;
            }

            // リセット確認
            MessageBoxResult result = MessageBox.Show(MESSAGE_RESET_VALUE, MESSAGE_TITLE,
            MessageBoxButton.YesNo, MessageBoxImage.Warning);
            if (MessageBoxResult.Yes == result)
            {
                try
                {
                    this.ResetParaProc();
                }
                catch (UsbException)
                {
                    this.ShowErrorMessage(this.MESSAGE_CONNECT_ERROR);
                }
            }
        }

        /// <summary>
        /// Parameter値をリセットする
        /// </summary>
        private void ResetParameters()
        {
            // Copies EEPROM back to RAM and re-reads every step item and every ATLv item from
            // index 1 on, for all groups.
            foreach (RealTimeGainGroupItem group in dataSet_.ItemData)
            {
                foreach (RealTimeServoStep step in group.StepList)
                {
                    foreach (RealTimeGainItem item in step.ItemList)
                    {
                        model_.WriteEEPROMToRAM(item);
                        this.SetItemDeviceValue(item);
                    }
                }

                List<RealTimeGainItem> atlvList = group.ATLvList;
                for (int j = (int)SelectTypes_VPH.GAIN1; j < atlvList.Count; j++)
                {
                    RealTimeGainItem item = atlvList[j];
                    model_.WriteEEPROMToRAM(item);
                    SetItemDeviceValue(item);
                }
            }

            // Restores the saved auto tuning level for each switch whose levelData is not -1.
            // levelData itself is left unchanged.
            for (int j = 0; j < levelData.Count; j++)
            {
                int prevLevel = levelData[j];
                if (prevLevel != -1)
                {
                    this.model_.RestoreAutoTuningLevel(this.atlList_[j], prevLevel);
                }
            }
        }

        /// <summary>
        /// リセットボタンを実行するための共通処理
        /// パラメータをEEPROMの値に戻し、オートチューニングレベルを復元する。
        /// </summary>
        public void ResetParaProc()
        {
            // After the reset, the selected switch is selected again on the model and its level
            // redrawn. The button is rechecked on the ATLv tab, and the FB filter setting is read
            // from the stored word.
            this.ResetParameters();

            int adjGainSwitch = adjGainListComboBox.SelectedIndex;
            Data.Files.AutoTuningLevelSettingFile.ItemStruct item = atlList_[adjGainSwitch];
            this.model_.ChangeATLvGain(item);
            this.SetATLvDeviceValue(item);

            if (this.stepTab.SelectedIndex == 0)
            {
                autoTuningLevelSettingButton.IsEnabled = CheckAutoTuningAlreadyExecuted(adjGainSwitch, false, false);
            }

            this.ReceiveFBFilterFromRom();
        }
        #endregion

        #region close

        /// <summary>
        /// ウィンドウを閉じる
        /// </summary>
        private void adjCloseButtonClick(object sender, RoutedEventArgs e)
        {
            // Close raises WindowClosing, which may cancel. The two log calls run either way.
            this.Close();
            this.usb.DebugLogging("閉じる_END");
            this.usb.FlushDebugLog();
        }
        #endregion

        private void WindowClosing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // isClosing_ is true during the checks so no FB filter run starts. The safety status
            // is false while prompts may be open and true again afterwards. At the end, isClosing_
            // is true only if the close goes ahead.
            this.isClosing_ = true;
            SetSafetyStatus(GlobalVariableSet.WindowType.AutoRealTimeGainAdjustmentWindow, false);

            // ForcedQuit in this class returns true, so this branch does not cancel here.
            if (false == this.ForcedQuit())
            {
                e.Cancel = true;
            }

            try
            {
                // CompareLevelDataWithDevice switches the model through each saved switch and then
                // back to the selected one.
                bool isSameLevel = CompareLevelDataWithDevice();

                bool isSameGainParameter = this.IsAllSameRAMAndEEPROM();

                ObdeLorData obdeLorData = ObdeLorData.Instance;

                // The prompt appears only when something differs from EEPROM, and only when not
                // started through ObdeLorData. Yes saves, No restores, and Cancel keeps the window
                // open.
                if (false == isSameLevel || false == isSameGainParameter)
                {
                    // When ObdeLorData is present, nothing is asked, and the window closes without
                    // saving or restoring.
                    if (null == obdeLorData)
                    {
                        // 終了確認用メッセージ表示後の処理
                        // （はい）（いいえ）（キャンセル）
                        MessageBoxResult result = MessageBox.Show(MESSAGE_CHANGE_CONFIRMATION_REAL_TIME_GAIN, MESSAGE_TITLE,
                            MessageBoxButton.YesNoCancel, MessageBoxImage.Warning);
                        // Yes or No handles the level and the parameters separately.
                        // ClosingAutoTuning runs only if the level differs, and the RAM write or
                        // reset runs only if the parameters differ. Any other answer cancels the
                        // close.
                        if (MessageBoxResult.Yes == result ||
                            MessageBoxResult.No == result)
                        {
                            // オートチューニングレベルが変更されている場合のみ実行
                            if (false == isSameLevel)
                            {
                                // 終了確認用メッセージ表示後の処理
                                this.ClosingAutoTuning(result);
                            }

                            // RTGA調整値、FBフィルタ調整値の確認
                            if (false == isSameGainParameter)
                            {
                                // Yes writes RAM to EEPROM and stores the FB filter setting word;
                                // No copies EEPROM back to RAM and restores saved levels.
                                if (MessageBoxResult.Yes == result)
                                {
                                    this.WriteDataRAM_To_EEPROM();
                                    this.WriteFBFilterToRom();
                                }
                                else if (MessageBoxResult.No == result)
                                {
                                    this.ResetParameters();
                                }
                            }
                        }
                        else
                        {
                            e.Cancel = true;
                        }
                    }
                }
            }
            catch (UsbException)
            {
                // A USB error during the checks lets the window close regardless of the earlier
                // answer.
                e.Cancel = false;
            }

            SetSafetyStatus(GlobalVariableSet.WindowType.AutoRealTimeGainAdjustmentWindow, true);
            this.isClosing_ = !e.Cancel;
        }

        /// <summary>
        /// ウィンドウが閉じられた(開放処理)
        /// </summary>
        private void WindowBase_Closed(object sender, EventArgs e)
        {
            // USB監視タイマーをストップする
            if (this.usbCheckTimer_ != null)
            {
                // The Tick handlers are removed when the timers are stopped.
                this.usbCheckTimer_.Stop();
                this.usbCheckTimer_.Tick -= this.UsbCheckTimer_Tick;
            }

            if (this.refreshTimer != null)
            {
                this.refreshTimer.Stop();
                this.refreshTimer.Tick -= this.refreshTimer_Tick;
            }

            // serialNumber_ comes from WindowLoaded. SaveAppConfig then stores the FB filter
            // setting index.
            WindowManager.Instance.RemoveManagedWindow(WindowManager.Types.AutoRealTimeServoAdjustment, serialNumber_);

            SaveAppConfig();
        }

        /// <summary>
        /// 強制終了の有無通知、
        /// AutoRealTimeGain終了の場合は、強制終了
        /// 戻り値は常にTrueを戻す。
        /// </summary>
        public override bool ForcedQuit()
        {
            // Returns true unconditionally, so WindowClosing never cancels on this check.
            return true;
        }

        /// <summary>
        /// 全パラメータのRAMとEEPROMの値が等しいか？
        /// </summary>
        public bool IsAllSameRAMAndEEPROM()
		{
            // With USB closed, it reports no difference. Otherwise it stops at the first step
            // item, or the first ATLv item from index 1 on, whose RAM value differs from EEPROM.
            if (this.model_.IsUSBOpen == false)
            {
                return true;
            }

			foreach (RealTimeGainGroupItem group in dataSet_.ItemData)
			{
				foreach (RealTimeServoStep step in group.StepList)
				{
					foreach (RealTimeGainItem item in step.ItemList)
					{
						if (!model_.IsSameRAMAndEEPROM(item))
						{
							return false;
						}
					}
				}

				// ATLvリストの[0]はオートチューニングレベルのため[1]から処理
				List<RealTimeGainItem> atlvList = group.ATLvList;
				for (int j = (int)SelectTypes_VPH.GAIN1; j < atlvList.Count; j++)
				{
					RealTimeGainItem item = atlvList[j];
					if (!model_.IsSameRAMAndEEPROM(item))
					{
						return false;
					}
				}

			}
			return true;
		}

        /// <summary>
        /// 100％イナーシャのtb値を取得
        /// </summary>
        /// <returns>100％イナーシャのtb値</returns>
        public double GetInertiaValue()
        {
            // Index 4 is ROW_5_INDEX, the userControl0_5 spin box. Value is the display value, not
            // the device integer.
            return atlvSpinBoxs_[4].Value;
        }

        /// <summary>
        /// 外部よりFBフィルタの更新要求を受けた場合に実行する
        /// 読込みFBフィルタ値
        /// </summary>
        public void FbFilterUpdate()
        {
            this.ReadFBFilter();
        }

        /// <summary>
        /// ATLvリストを取得
        /// </summary>
        public bool GetATLvList(out List<RealTimeGainItem> list)
        {
            // Refreshes ATLv indices 1 to 5 of the selected switch from the device and returns the
            // list itself. Index 0 holds the level last stored by SetATLvDeviceValue. Any
            // exception returns false with an empty list.
            list = new List<RealTimeGainItem>();
            // ItemCountは調整するゲインスイッチ分
            int index = adjGainListComboBox.SelectedIndex;
            List<RealTimeGainItem> itemList = dataSet_.ItemData[index].ATLvList;

            try
            {
                this.SetATLvItemDeviceValues(itemList);
            }
            catch (Exception)
            {
                return false;
            }

            list = itemList;
            return true;
        }

        /// <summary>
        /// オートチューニングレベルの設定を行う
        /// </summary>
        /// <param name="lv">オートチューニングレベル変更量</param>
        /// <returns>設定できたらtrue</returns>
        public bool SetATLv(int lv)
        {
            //オートチューニングレベルの変更量
            const int LV_10 = 10;
            const int LV_1  = 1;
            const int LV_MIN = 25;
            const int LV_MAX = 99999;

            // Steps the level by lv clicks: tens first while the ten-times rate is enabled, then
            // ones. For example, lv 23 gives two ten-step clicks and three single clicks, and lv
            // -5 gives five single decrease clicks. After each click the level is re-read. An
            // unchanged level returns false, and reaching 25 or 99999 stops early.
            if (false == GetATLvList(out List<RealTimeGainItem> list))
            {
                return false;
            }

            int oldLevel = list[0].DeviceValue;

            int newLevel = lv;
            // A zero change does nothing and reports false.
            if (newLevel == 0)
            {
                return false;
            }

            // Cleared here, and set again by UsbCheckTimer_Tick, which the wait loop below calls
            // directly.
            LvReflectionTimerFlag = false;

            do
            {
                if (newLevel >= LV_10 && gainTenTime0_0.IsEnabled)
                {
                    gainTenTime0_0.IsChecked = true;
                    // RaiseEvent runs the button's Click handlers synchronously, so the level is
                    // already updated when GetATLvList reads it below.
                    increaseButton.RaiseEvent(new RoutedEventArgs(System.Windows.Controls.Primitives.ButtonBase.ClickEvent));
                    newLevel -= LV_10;
                }
                else if (newLevel <= -LV_10 && gainTenTime0_0.IsEnabled)
                {
                    gainTenTime0_0.IsChecked = true;
                    decreaseButton.RaiseEvent(new RoutedEventArgs(System.Windows.Controls.Primitives.ButtonBase.ClickEvent));
                    newLevel += LV_10;
                }
                else if (newLevel >= LV_1)
                {
                    gainSingle0_0.IsChecked = true;
                    increaseButton.RaiseEvent(new RoutedEventArgs(System.Windows.Controls.Primitives.ButtonBase.ClickEvent));
                    newLevel -= LV_1;
                }
                else if (newLevel <= -LV_1)
                {
                    gainSingle0_0.IsChecked = true;
                    decreaseButton.RaiseEvent(new RoutedEventArgs(System.Windows.Controls.Primitives.ButtonBase.ClickEvent));
                    newLevel += LV_1;
                }

                if(false == GetATLvList(out list))
                {
                    return false;
                }

                if(oldLevel == list[0].DeviceValue)
                {
                    // ATLvの値が変わらない＝ReadDevice丸め処理にて、反映できない
                    return false;
                }

                // 最小最大値に達した場合は、抜ける
                if (list[0].DeviceValue == LV_MIN || list[0].DeviceValue == LV_MAX)
                {
                    break;
                }

                oldLevel = list[0].DeviceValue;
                //ゲインアジャストしたデバイスプロパティをメッセージ値に設定するために1ms待つ
                System.Threading.Thread.Sleep(1);

            } while (newLevel != 0);

            //ATLvの値が安定するまで1秒ごとにReadDevice（最大10秒を想定）
            int waitLeft = 10;
            // Each pass sleeps one second and runs the USB tick directly. The tick sets
            // LvReflectionTimerFlag at its end, so the loop ends after the first pass whenever the
            // tick completes.
            do
            {
                System.Threading.Thread.Sleep(1000);
                this.UsbCheckTimer_Tick(null, null);

                if(LvReflectionTimerFlag)
                {
                    waitLeft = 0;
                }
                else
                {
                    --waitLeft;
                }
            } while (0 < waitLeft);

            return true;
        }

        /// <summary>
        /// GainAdjust_BaseでのUSB監視用タイマー設定
        /// </summary>
        public bool SetTimerEnable
        {
            set
            {
                if (value == true)
                {
                    // Starting requires USB open and the timer not already running; stopping is
                    // unconditional.
                    if (this.usbCheckTimer_.IsEnabled == false && this.usb.IsOpen == true)
                    {
                        this.usbCheckTimer_.Start();
                    }
                }
                else
                {
                    this.usbCheckTimer_.Stop();
                }
            }
        }

        /// <summary>
        /// リセット実行
        /// </summary>
        public bool ResetGainParaProc()
        {
            // Returns false when USB is closed or a UsbException occurs during the reset. Other
            // exceptions propagate to the caller.
            if (this.CheckUsb() == false)
            {
                return false;
            }

            try
            {
                this.ResetParaProc();

                return true;
            }
            catch (UsbException)
            {
                return false;
            }
        }

        private string ToStringObject(object obj)
        {
            if (obj == null)
            {
                return null;
            }

            return obj.ToString();
        }

		private void ReadSettingFile()
		{
            var global = GlobalVariableSet.Instance;
            var seriesType = global.GetValue(GlobalKeys.DeviceSeries);
            var deviceClassification = global.GetValue(GlobalKeys.MotorClassification);

            // Each group element becomes one RealTimeGainGroupItem in document order, and that
            // order is the gain switch index used everywhere. Exceptions propagate to
            // OnInitialized, which closes the window.
            XmlDocument doc = XmlDocuments.GetXmlDocument(this.FileName);

            XmlNodeList groups = doc.GetElementsByTagName(XML_TAG_GROUP);
            List<RealTimeGainGroupItem> itemList = new List<RealTimeGainGroupItem>(groups.Count);

			foreach (XmlNode group in groups)
			{
				XmlAttributeCollection attributes = group.Attributes;
				RealTimeGainGroupItem groupItem = new RealTimeGainGroupItem();
				foreach (XmlAttribute attribute in attributes)
				{
					// Only the caption attribute of a group is read.
					if (attribute.Name == XML_ATTRIBUTE_CAPTION)
					{
						groupItem.Caption = LanguageXmlSettings.getTranslatedValue(attribute);
					}
				}

				List<RealTimeServoStep> stepList= new List<RealTimeServoStep>();
                List<RealTimeGainItem> atlvList = new List<RealTimeGainItem>();
                ReadStepNodes(group, out stepList, out atlvList);
                groupItem.ATLvList = atlvList;
                groupItem.StepList = stepList;

				itemList.Add(groupItem);
			}
			dataSet_.ItemData = itemList;

            // Only the first fb_filter_setting element is used. Without one, FBFiliterSettingItem
            // is not assigned here.
            XmlNodeList fbSet = doc.GetElementsByTagName(XML_TAG_FB_FILTER_SETTING);

            if (0 < fbSet.Count)
            {
                dataSet_.FBFiliterSettingItem = model_.ReadFBFilterSettingData(fbSet[0]);
            }
        }

        /// <summary>
        /// Stepタグとその下要素をリストに格納する
        /// </summary>
        private void ReadStepNodes(XmlNode node, out List<RealTimeServoStep> stepList, out List<RealTimeGainItem> atlvList)
        {
            stepList = new List<RealTimeServoStep>();
            atlvList = new List<RealTimeGainItem>();
            // Every child of the group is treated as a step. A step numbered 0 becomes the ATLv
            // list, and a later one replaces an earlier one. Other steps are appended in document
            // order, which decides their tab. With no step 0, the ATLv list stays empty.
            foreach (XmlNode step in node.ChildNodes)
            {
                RealTimeServoStep item = this.model_.GetInitRealTimeServoStep(step);
                var childList = ReadStepChildNodes(step);

				// Stepが0の場合は、ATLvのグループに格納
                if (item.No == 0)
				{
					atlvList = childList;
				}
				else 
				{
                    item.ItemList = childList;
                    stepList.Add(item);	
				}
            }
        }

        /// <summary>
        /// パラメータとAutotuningのXMLノードをパースしやすい情報に変換してリストに格納
        /// </summary>
        /// <param name="node">Stepタグのノード</param>
        private List<RealTimeGainItem> ReadStepChildNodes(XmlNode node)
        {
            List<RealTimeGainItem> stepItems = new List<RealTimeGainItem>();

            // An item is added for every child in order, so a child's position is its row index.
            // Unknown tags still take up a row as a default RealTimeGainItem.
            foreach (XmlNode item in node.ChildNodes)
            {
                RealTimeGainItem gainItem = ReadStepChildNode(item);

                stepItems.Add(gainItem);
            }
			return stepItems;
		}

        /// <summary>
        /// parameterタグとauto_tuning_levlタグのXMLノードをパース
        /// </summary>
        /// <param name="node">parameterタグとauto_tuning_levlタグのノード</param>
        private RealTimeGainItem ReadStepChildNode(XmlNode node)
        {
            RealTimeGainItem item = new RealTimeGainItem();

            // parameter tags take their limits and addresses from the parameter definition.
            // auto_tuning_level tags take their address and caption from their own attributes.
            string tagName = node.Name;

            if (tagName == XML_TAG_PARAMETER)
            {
                item = this.ReadParameterNode(node);
            }
            else if (tagName == XML_TAG_AUTO_TUNING_LEVEL)
            {
                item = this.ReadAutoTuningLevelSettingData(item, node);
            }

            return item;
        }

        /// <summary>
        /// parameterタグのパース後の情報を格納
        /// </summary>
        /// <param name="node">parameterタグのノード</param>
        private RealTimeGainItem ReadParameterNode(XmlNode node)
        {
            RealTimeGainItem item = this.model_.GetInitRealTimeGainItem(node);

            GlobalVariableSet globalVals = GlobalVariableSet.Instance;
            // The series and motor classification are read from the global set on each call and
            // select which parameter definition is used.
            var seriesType = globalVals.GetValue(GlobalKeys.DeviceSeries) as string;
            var deviceClassification = globalVals.GetValue(GlobalKeys.MotorClassification) as string;

            item = this.GetParameterItem(item, seriesType, deviceClassification, item.ParameterNo, item.StartPos);
            return item;
        }

        /// <summary>
        /// パラメータ定義ファイルから指定のItemを写して返す
        /// </summary>
        /// <param name="item">元データ</param>
        /// <param name="deviceSeries">機種</param>
        /// <param name="motorCls">モータ形式</param>
        /// <param name="parameterNo">パラメータ番号</param>
        /// <param name="startPos">開始ポジション</param>
        /// <returns>適用後のItem</returns>
        private RealTimeGainItem GetParameterItem(RealTimeGainItem item,
            string deviceSeries,
            string motorCls,
            string parameterNo,
            int startPos)
        {
            // Looks up the definition by series, motor class, parameter number and start position.
            // With no node, the item is returned unchanged. Numeric attributes are copied only
            // when present and parseable, so missing ones keep the item's earlier values.
            XmlNode node = ParameterSettingWindow.GetParameterNode(
                deviceSeries, motorCls,
                parameterNo,
                null, null, startPos.ToString());

            double data = 0;
            string realData = "";
            if (node != null)
            {
                realData = LanguageXmlSettings.getTranslatedValue(node.Attributes[XML_ATTRIBUTE_MIN_VALUE]);
                if (!string.IsNullOrEmpty(realData) && double.TryParse(realData, out data))
                {
                    item.MinValue = data;
                }
                realData = LanguageXmlSettings.getTranslatedValue(node.Attributes[XML_ATTRIBUTE_MAX_VALUE]);
                if (!string.IsNullOrEmpty(realData) && double.TryParse(realData, out data))
                {
                    item.MaxValue = data;
                }

                item.DeviceNo = LanguageXmlSettings.getTranslatedValue(node.Attributes[XML_ATTRIBUTE_DEVICE_NO]);
                Usb.Usb.DeviceTypes deviceType;
                int deviceIndex;
                Usb.Usb.SplitDeviceCode(item.DeviceNo, out deviceType, out deviceIndex);
                // The RAM address is the EEPROM address number plus VPH_EEPROM_TO_RAM_OFFSET, with
                // the same device type. A number part of 120 gives 5120.
                deviceIndex = deviceIndex + VPH_EEPROM_TO_RAM_OFFSET;
                item.Ram_device_no = Usb.Usb.DeviceString(deviceType, deviceIndex);
                item.Unit = LanguageXmlSettings.getTranslatedValue(node.Attributes[XML_ATTRIBUTE_UNIT]);

                realData = LanguageXmlSettings.getTranslatedValue(node.Attributes[XML_ATTRIBUTE_PRECISION]);
                if (!string.IsNullOrEmpty(realData) && double.TryParse(realData, out data))
                {
                    item.Precision = data;
                }
                realData = LanguageXmlSettings.getTranslatedValue(node.Attributes[XML_ATTRIBUTE_INIT_VALUE]);
                if (!string.IsNullOrEmpty(realData) && double.TryParse(realData, out data))
                {
                    item.Init_value = data;
                }

                // A ref_precision attribute names another parameter, whose definition is loaded
                // into ParamData. HasRefPrecision makes SetSpinBoxParameters scale the min and max
                // by the precision.
                realData = LanguageXmlSettings.getTranslatedValue(node.Attributes[XML_ATTRIBUTE_REF_PRECISION]);
                if (!string.IsNullOrEmpty(realData))
                {
                    item.ParamData = this.GetRefPrecisionData(deviceSeries,
                        motorCls,
                        realData,
                        startPos);
                    item.HasRefPrecision = true;
                }

                realData = LanguageXmlSettings.getTranslatedValue(node.Attributes[XML_ATTRIBUTE_CANDIDATE]);
                // Candidates are split on '|': "a|b|c" gives three entries, and a string without a
                // pipe gives one entry.
                List<string> list = new List<string>(realData.Split(PIPE));
                item.Candidate = list;

                realData = LanguageXmlSettings.getTranslatedValue(node.Attributes[XML_ATTRIBUTE_CANDIDATE_VALUE]);
                item.CandidateValue = realData;
            }

            return item;
        }

        /// <summary>
        /// パラメータの説明情報取得
        /// </summary>
        private ParameterSettingFile.ParameterNodeData GetRefPrecisionData(string deviceSeries, string motorCls, string refPricision, int startPos)
        {
            // Uses the same lookup as GetParameterItem, with the ref_precision value as the
            // parameter number.
            XmlNode node = ParameterSettingWindow.GetParameterNode(
                deviceSeries, motorCls,
                refPricision,
                null, null, startPos.ToString());

            return this.model_.ConvertNodeToData(node);
        }

        /// <summary>
        /// Auto Tuning LevelのデバイスNoを格納する
        /// </summary>
        private RealTimeGainItem ReadAutoTuningLevelSettingData(RealTimeGainItem gainItem, XmlNode node)
        {
            // 全属性を読込む
            foreach (XmlAttribute attribute in node.Attributes)
            {
                // RAM and EEPROM addresses are the same for the level, and the limits span the
                // full double range so no clamp applies. An empty device_no leaves the item
                // unchanged.
                if (attribute.Name == XML_ATTRIBUTE_DEVICE_NO)
                {
                    string deviceNo = LanguageXmlSettings.getTranslatedValue(attribute);

                    if (!string.IsNullOrEmpty(deviceNo))
                    {
                        gainItem.DeviceNo = deviceNo;
                        gainItem.Ram_device_no = deviceNo;
                        gainItem.MaxValue = Double.MaxValue;
                        gainItem.MinValue = Double.MinValue;
                    }
                }
                else if (attribute.Name == XML_ATTRIBUTE_CAPTION)
                {
                    string caption = LanguageXmlSettings.getTranslatedValue(attribute);
                    gainItem.Caption = caption;
                }

            }

            return gainItem;

        }

        #region XmlSetting

        /// <summary>
        /// Each window_info/controls/item with a tooltip attribute sets the tooltip of the control
        /// named by its name attribute. A node that throws is skipped and the rest continue.
        /// </summary>
        private void UpdateTooltip(string path)
        {
            // 親ノードを取得
            XmlNodeList nodes = XmlDocuments.GetXmlDocument(path).SelectNodes("window_info/controls/item");

            // Tooltipを変更
            foreach (XmlNode node in nodes)
            {
                try
                {
                    // キー
                    string key = LanguageXmlSettings.getTranslatedValue(node.Attributes["name"]);

                    // 属性一覧を取得
                    string value = "";
                    if (LanguageXmlSettings.GetTargetAttributeValue(node, "tooltip", out value))
                    {
                        SetTooltips(key, value);
                    }
                }
                catch (Exception)
                {
                    continue;
                }
            }
        }

        private void ReadAutoTuningLevelSettingFile()
        {
            this.atlList_ = new List<Data.Files.AutoTuningLevelSettingFile.ItemStruct>();

            try
            {
                // Loads the auto tuning level entries from the same settings file. A
                // ZalroRoException is shown using its MessageKey, and loading continues.
                new Data.Files.AutoTuningLevelSettingFile().Load(this.FileName, out this.atlList_);
            }
            // 設定ファイル読込みエラーの場合
            catch (ZalroRo.Common.Utility.ZalroRoException e)
            {
                System.Windows.MessageBox.Show(LanguageXmlSettings.getValue(e.MessageKey), MESSAGE_TITLE,
                    System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
            }

            // オートチューニングレベル変更前の値格納領域を初期化する
            for (int i = 0; i < atlList_.Count; i++)
            {
                // One -1 per entry keeps levelData's indices aligned with atlList_ and the gain
                // switch index.
                this.levelData.Add(-1);
            }
        }

        private void SaveAppConfig()
        {
            // The index is stored only when the setting name already exists; Save runs regardless.
            if (Config.Settings.ContainsName("FBFilterSetting"))
            {
                Config.Settings.SetValue("FBFilterSetting", this.fbFilterSettingComboBox.SelectedIndex, false);
            }

            Config.Settings.Save();
        }

        private void LoadAppConfig()
        {
            int selectedIndex = 0;

            if (Config.Settings.ContainsName("FBFilterSetting"))
            {
                // When the setting exists, index 1 is chosen if the combo box has at least two
                // items; otherwise index 0 is selected.
                int settingIndex = 1;

                if (0 <= settingIndex && settingIndex < this.fbFilterSettingComboBox.Items.Count)
                {
                    selectedIndex = settingIndex;
                }
            }

            this.fbFilterSettingComboBox.SelectedIndex = selectedIndex;
        }

        /// <summary>
        /// spinBoxのパラメータ名からパラメータの行を取得する
        /// </summary>
        /// <param name="spinBox">パラメータを持つスピンボックス</param>
        /// <param name="row">パラメータの行</param>
        /// <returns>パース可能ならtrue</returns>
        private bool GetParameterRow(SpinBoxUserControl spinBox, out int row)
        {
            bool result = true;

            row = 0;

            // The row is the digit after the underscore minus one, regardless of step, so
            // userControl3_7 and userControl1_7 both give ROW_7_INDEX (6). Names not listed return
            // false with row 0.
            switch (spinBox.Name)
            {
                case "userControl1_1":
                case "userControl2_1":
                case "userControl3_1":
                case "userControl4_1":
                    row = ROW_1_INDEX;
                    break;

                case "userControl1_2":
                case "userControl2_2":
                case "userControl3_2":
                case "userControl4_2":
                    row = ROW_2_INDEX;
                    break;

                case "userControl1_3":
                case "userControl2_3":
                case "userControl3_3":
                case "userControl4_3":
                    row = ROW_3_INDEX;
                    break;

                case "userControl1_4":
                case "userControl2_4":
                case "userControl3_4":
                case "userControl4_4":
                    row = ROW_4_INDEX;
                    break;

                case "userControl0_5":
                case "userControl1_5":
                case "userControl2_5":
                case "userControl3_5":
                case "userControl4_5":
                    row = ROW_5_INDEX;
                    break;

                case "userControl0_6":
                case "userControl1_6":
                case "userControl2_6":
                case "userControl3_6":
                case "userControl4_6":
                    row = ROW_6_INDEX;
                    break;

                case "userControl1_7":
                case "userControl2_7":
                case "userControl3_7":
                case "userControl4_7":
                    row = ROW_7_INDEX;
                    break;

                case "userControl0_8":
                case "userControl1_8":
                case "userControl2_8":
                case "userControl3_8":
                case "userControl4_8":
                    row = ROW_8_INDEX;
                    break;

                default:
                    result = false;
                    break;
            }

            return result;
        }

        /// <summary>
        /// コンボボックス名からパラメータの行を取得する
        /// </summary>
        /// <param name="ctr">コンボボックス</param>
        /// <param name="row">パラメータの行</param>
        /// <returns>パース可能ならtrue</returns>
        private bool GetComboBoxRow(ComboBox ctr, out int row)
        {
            bool result = true;

            row = 0;

            // Only the two Step 2 combo boxes map to rows; 4 and 5 equal ROW_5_INDEX and
            // ROW_6_INDEX.
            switch (ctr.Name)
            {
                case "combobox2_5":
                    row = 4;
                    break;

                case "combobox2_6":
                    row = 5;
                    break;

                default:
                    result = false;
                    break;
            }

            return result;
        }

        /// <summary>
        /// RAMに同期元の値を書込む
        /// </summary>
        /// <param name="src">ソースのパラメータアイテム</param>
        /// <param name="trg">ターゲットのパラメータアイテム</param>
        private void SynchronizeRAM(RealTimeGainItem src, RealTimeGainItem trg)
        {
            // model_.SynchronizeRAM handles the device side. Then the target's DeviceValue is set
            // to the source's, so the Step 3 cell shows Step 1's value.
            this.model_.SynchronizeRAM(src, trg);
            this.dataSet_.SetItemDataDeviceValue(trg, src.DeviceValue);
        }

        /// <summary>
        /// Step1の項目No.1～6の値をStep3に反映させる
        /// </summary>
        private bool SynchronizeStep1With3()
        {
            // Copies ROW_1 to ROW_6 (indices 0 to 5) of Step 1 into Step 3 for the selected
            // switch. Returns false without copying when USB is closed.
            bool result = false;

            if (true == this.CheckUsb())
            {
                int gainSelect = this.adjGainListComboBox.SelectedIndex;
                List<RealTimeServoStep> stepList = this.dataSet_.ItemData[gainSelect].StepList;
                RealTimeServoStep step1 = stepList[STEP_1_INDEX];
                RealTimeServoStep step3 = stepList[STEP_3_INDEX];

                for(int row = ROW_1_INDEX; row <= ROW_6_INDEX; row++)
                {
                    // 同期させる項目の数だけ、同期ロジックを実行
                    this.SynchronizeStep1With3(stepList, row);
                }

                result = true;
            }

            return result;
        }

        /// <summary>
        /// Step1のパラメータをStep3に反映させる
        /// </summary>
        /// <param name="stepList">パラメータのステップリスト</param>
        /// <param name="step">反映する配列のステップ値</param>
        /// <param name="row">反映する配列の行</param>
        /// <returns>成功ならTrue、失敗ならFalseを返す</returns>
        private bool SynchronizeStep1With3(List<RealTimeServoStep> stepList, int step, int row)
        {
            bool result = false;

            if(true == this.CheckUsb())
            {
                // Step1の
                // 項目No.1～項目No.6
                // のみ、同期処理を行う。
                if (step == STEP_1_INDEX && (ROW_1_INDEX <= row && row <= ROW_6_INDEX))
                {
                    this.SynchronizeStep1With3(stepList, row);
                }

                result = true;
            }

            return result;
        }

        /// <summary>
        /// step1 の値をstep3にも反映させる
        /// </summary>
        /// <param name="stepList">パラメータのステップリスト</param>
        /// <param name="row">反映する配列の行</param>
        private void SynchronizeStep1With3(List<RealTimeServoStep> stepList, int row)
        {
            // Step 1 is stepList index 0 and Step 3 is index 2, and both need at least row + 1
            // items.
            RealTimeGainItem src = stepList[STEP_1_INDEX].ItemList[row];
            RealTimeGainItem trg = stepList[STEP_3_INDEX].ItemList[row];

            // デバイスのRAMにStep1の値を設定
            this.SynchronizeRAM(src, trg);
        }

        /// <summary>
        /// Step3の同期対象項目が変更された場合にチェックを外す
        /// </summary>
        /// <param name="step">ゲイン調整のステップ数</param>
        /// <param name="row">ゲイン調整の行</param>
        private void ReleaseGainSynchronize(int step, int row)
        {
            // Editing a synced Step 3 row (indices 0 to 5) clears the check box. Other rows and
            // steps leave it checked.
            if (step == STEP_3_INDEX && (ROW_1_INDEX <= row && row <= ROW_6_INDEX))
            {
                UnCheckGainSynchronizeCheckBox();
            }
        }

        /// <summary>
        /// ゲイン同期チェックボックスからチェックを外す
        /// </summary>
        private void UnCheckGainSynchronizeCheckBox()
        {
            this.gainSynchroCheckBox.IsChecked = false;
        }

        /// <summary>
        /// ゲインスイッチを更新
        /// </summary>
        private void UpdateCurrentGainNo()
        {
            // The gain number comes from devSt_.GetDeviceOperationStatus for "C107" and is parsed
            // as an int. On a UsbException, CurrentGainNo becomes 0.
            int gainSwitchIndex = 0;

            string registorName;
            string gainNo;
            string adMonitorName;
            try
            {
                devSt_.GetDeviceOperationStatus("C107", out registorName, out gainNo, out adMonitorName);
                gainSwitchIndex = int.Parse(gainNo);
            }
            catch (UsbException) { }

            dataSet_.CurrentGainNo = gainSwitchIndex;
        }

        #endregion

        #region fbFilter

        /// <summary>
        /// FB_FilterのデータをROMから読込む
        /// </summary>
        private void ReceiveFBFilterFromRom()
        {
            // The stored word is the setting plus one. A 0 means nothing is stored, and then only
            // the combo box's ItemsSource is assigned again.
            int len = this.usb.ReadWordData(Usb.Usb.DeviceTypes.RAM, 7518, Usb.Usb.AccessModeCheck.Normal);        // FBフィルタ調整方法でのステップ位置
            if (len != 0)
            {
                this.SetFBFilterSettingComboBox((FBFilterSetting)(len - 1));
            }
            else
            {
                this.fbFilterSettingComboBox.ItemsSource = dataSet_.FBFiliterSettingItem.Candidate;
            }
        }

        /// <summary>
        /// FB_FilterのデータをROMに書込む
        /// </summary>
        private void WriteFBFilterToRom()
        {
            // Stores the selected setting plus one so that a stored 0 can mean nothing is set;
            // setting value 0 is written as 1.
            FBFilterSetting fbFilterSetting = this.GetSelectedFBFilterSetting();
            int settingIndex = (int)fbFilterSetting + 1;
            this.usb.WriteWordData(Usb.Usb.DeviceTypes.RAM, 7518, settingIndex);        // FBフィルタ調整方法でのステップ位置
        }
        #endregion

        #region ControlUtility
        /// <summary>
        /// コントロールのVisibilityを設定
        /// </summary>
        /// <param name="control">変更するコントロール</param>
        /// <param name="visibility">Visibility</param>
        private void SetVisibility(FrameworkElement control, Visibility visibility)
        {
            if (control != null)
            {
                control.Visibility = visibility;
            }
        }

        /// <summary>
        /// TextBlock のtextを設定
        /// </summary>
        /// <param name="textBlock">設定するTextBlock</param>
        /// <param name="text">Textに設定するテキスト</param>
        private void SetTextBlock(TextBlock textBlock, string text)
        {
            if (textBlock != null)
            {
                textBlock.Text = text;
            }
        }

        /// <summary>
        /// コンボボックスのcandidateを設定
        /// </summary>
        /// <param name="comboBox">設定するコンボボックス</param>
        /// <param name="item">設定するアイテム</param>
        private void SetComboBoxItems(ComboBox comboBox, RealTimeGainItem item)
        {
            if (comboBox != null)
            {
                comboBox.ItemsSource = item.Candidate;
            }
        }

        /// <summary>
        /// エラーメッセージをだす
        /// </summary>
        /// <param name="message">メッセージ</param>
        private void ShowErrorMessage(string message)
        {
            System.Windows.MessageBox.Show(message, MESSAGE_TITLE,
                System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
        }
        #endregion

        #region AutoTuningLevelSettingWindow
        /// <summary>
        /// 初期化
        /// </summary>
        private void AutoTuningLevelSettingLoaded()
        {
            // Creates the one-second level redraw timer without starting it.
            // CheckAutoTuningAlreadyExecuted starts and stops it.
            refreshTimer = new DispatcherTimer();
            refreshTimer.Interval = new TimeSpan(TimeSpan.TicksPerSecond);
            refreshTimer.Tick += new EventHandler(refreshTimer_Tick);
        }

        /// <summary>
        /// 再描画
        /// </summary>
        private void refreshTimer_Tick(object sender, EventArgs e)
        {
            try
            {
                // Re-reads the selected switch's level into paramTextBox0_1. On a UsbException the
                // timer stops itself, and the error is shown only while this window is active.
                var item = atlList_[this.adjGainListComboBox.SelectedIndex];
                this.SetATLvDeviceValue(item);
            }
            catch (UsbException)
            {
                refreshTimer.Stop();
                if (IsActive == true)
                {
                    MessageBox.Show(this.MESSAGE_CONNECT_ERROR, MESSAGE_TITLE, MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
        }

        /// <summary>
        /// 終了時のオートチューニングレベル処理
        /// </summary>
        private bool ClosingAutoTuning(MessageBoxResult result)
        {
            //　どちらの確認画面でYES/NOが選ばれたかでオートチューニングレベル調整値をリストアするか切り替える
            //	yesがえらばれたら調整値をリストアし、NOが押されたら元の値をリストアする

            try
            {
                // Yes: every entry gets updateValue written to its run device, which is then
                // polled every 100 ms until it reads 0, giving up after 11 non-zero reads (about
                // one second). No: each switch with a saved level gets that level written back,
                // plus restoreValue to its restore device while USB is open.
                if (0 < this.levelData.Count)
                {
                    try
                    {
                        if (result == MessageBoxResult.Yes)
                        {
                            for (int i = 0; i < this.atlList_.Count; i++)
                            {
                                int count = 0;
                                // オートチューニングレベルの調整値をEEPROMに格納
                                this.usb.WriteLongData(this.atlList_[i].deviceTypeRun, this.atlList_[i].deviceNoRun, this.atlList_[i].updateValue);

                                while (this.usb.ReadLongData(this.atlList_[i].deviceTypeRun, this.atlList_[i].deviceNoRun, Usb.Usb.AccessModeCheck.Normal) != 0)
                                {
                                    count++;

                                    if (count > 10)
                                    {
                                        break;
                                    }
                                    System.Threading.Thread.Sleep(100);
                                }
                            }
                        }
                        else if (result == MessageBoxResult.No)
                        {
                            for (int i = 0; i < this.levelData.Count; i++)
                            {
                                if (this.levelData[i] != -1)
                                {
                                    this.usb.WriteLongData(this.atlList_[i].deviceTypeLevel, this.atlList_[i].deviceNoLevel, this.levelData[i]);         //オートチューニングレベルの格納した値をAD Currentに格納

                                    if (this.usb.IsOpen == true)
                                    {
										this.usb.WriteLongData(this.atlList_[i].deviceTypeRestore, this.atlList_[i].deviceNoRestore, this.atlList_[i].restoreValue);
                                    }
                                }
                            }
                        }
                        else
                        {
                            // Any other answer returns false and writes nothing.
                            return false;
                        }
                    }
                    catch (UsbException)
                    {
                        MessageBox.Show(this.MESSAGE_CONNECT_ERROR, MESSAGE_TITLE, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                    }
                }
            }
            catch
            {

            }

            return true;
        }

        /// <summary>
        /// ゲイン調整前後でのレベル値比較
        /// </summary>
        private bool CompareLevelDataWithDevice()
        {
            // For each switch, the model is switched to it and its current level read. The first
            // switch whose saved level (not -1) differs returns false. Switches with -1 are still
            // selected but never cause a difference.
            bool result = true;

            // levelData は調整前の値 
            for (var i = 0; i < levelData.Count; i++)
            {
                var item = this.atlList_[i];
                this.model_.ChangeATLvGain(item);

                System.Threading.Thread.Sleep(1);

				long data = this.usb.ReadLongData(item.deviceTypeLevel, item.deviceNoLevel, Usb.Usb.AccessModeCheck.Normal);
                if ((this.levelData[i] != -1) && (this.levelData[i] != data))
                {
                    result = false;

                    break;
                }
            }

            // ATLv調整値反映処理で毎回はst_Light.CheckRunが切り替わるため必ず実行しておく
            int index = this.adjGainListComboBox.SelectedIndex;
            this.model_.ChangeATLvGain(atlList_[index]);

            return result;
        }

        /// <summary>
        /// オートチューニングの実行チェック
        /// </summary>
        private bool CheckAutoTuningAlreadyExecuted(int gainSelection, bool viewAccessError = true, bool viewUnexecutedMessage = true)
        {
            // Refreshes the level display, then reads the switch's at-check device. 0 means auto
            // tuning has not run: the redraw timer stops and false is returned. Non-zero selects
            // the switch on the model and starts the timer. A UsbException also stops the timer
            // and returns false.
            bool result = true;

            try
            {
                var item = atlList_[gainSelection];

                 // 値のリフレッシュ処理
                SetATLvDeviceValue(item);

                // 所調整スイッチが０の場合には、所調整を行っていないメッセージを表示
                if (this.usb.ReadLongData(item.deviceTypeAtCheck, item.deviceNoAtCheck, Usb.Usb.AccessModeCheck.Normal) == 0)
                {
                    refreshTimer.Stop();

                    if (viewUnexecutedMessage)
                    {
                        System.Windows.MessageBox.Show(MESSAGE_AUTOTUNIMG_ACTION_ERROR, MESSAGE_TITLE,
                            System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                    }
                    result = false;
                }
                else
                {
                    this.model_.ChangeATLvGain(item);
                    refreshTimer.Start();

                    result = true;
                }
            }
            catch (UsbException)
            {
                refreshTimer.Stop();
                if (viewAccessError)
                {
                    System.Windows.MessageBox.Show(MESSAGE_CONNECT_ERROR, MESSAGE_TITLE,
                        MessageBoxButton.OK, MessageBoxImage.Error);
                }

                result = false;
            }

            return result;
        }

        /// <summary>
        /// GainAdjustDown処理
        /// </summary>
        /// <param name="gainIndex">ゲイン番号</param>
        /// <param name="value">調整値</param>
        private void GainAdjustDownValue(int gainIndex, int value, RealTimeGainAdjustmentDataSet.GainRates gainRate)
        {
            // levelData keeps the first level seen for this switch, so repeated steps do not
            // overwrite the pre-adjustment value. Single rate writes downValue, otherwise
            // downValue10, to the setting device, then waits REFLECTION_WAIT_TIME ms.
            if (levelData[gainIndex] == -1)
            {
                levelData[gainIndex] = value;
            }

			if (gainRate == RealTimeGainAdjustmentDataSet.GainRates.Single) 
			{
				usb.WriteLongData(this.atlList_[gainIndex].deviceTypeSetting, this.atlList_[gainIndex].deviceNoSetting, this.atlList_[gainIndex].downValue);
			}
			else 
			{
				usb.WriteLongData(this.atlList_[gainIndex].deviceTypeSetting, this.atlList_[gainIndex].deviceNoSetting, this.atlList_[gainIndex].downValue10);
			}

			//ゲインアジャストしたデバイスプロパティが反映されるまで待つ
			System.Threading.Thread.Sleep(REFLECTION_WAIT_TIME);
		}

		/// <summary>
		/// GainAdjustUP処理
		/// </summary>
		/// <param name="gainIndex">ゲイン番号</param>
		/// <param name="value">調整値</param>
		private void GainAdjustUpValue(int gainIndex, int value, RealTimeGainAdjustmentDataSet.GainRates gainRate)
		{
            // Mirror of GainAdjustDownValue, using upValue and upValue10.
            if (levelData[gainIndex] == -1)
            {
                levelData[gainIndex] = value;
            }

			if (gainRate == RealTimeGainAdjustmentDataSet.GainRates.Single) 
			{
				usb.WriteLongData(this.atlList_[gainIndex].deviceTypeSetting, this.atlList_[gainIndex].deviceNoSetting, this.atlList_[gainIndex].upValue);
			}
			else 
			{
				usb.WriteLongData(this.atlList_[gainIndex].deviceTypeSetting, this.atlList_[gainIndex].deviceNoSetting, this.atlList_[gainIndex].upValue10);
			}

			//ゲインアジャストしたデバイスプロパティが反映されるまで待つ
			System.Threading.Thread.Sleep(REFLECTION_WAIT_TIME);
		}

		/// <summary>
		/// 指定したATLvのオートチューニングレベル値を取得する
		/// </summary>
		/// <param name="atlvItem">Atlv情報</param>
		private void SetATLvDeviceValue(Data.Files.AutoTuningLevelSettingFile.ItemStruct atlvItem)
        {
			// Reads the level from the passed entry's level device. The value is stored in index 0
			// of the ATLv list of the switch selected in adjGainListComboBox, and paramTextBox0_1
			// is then redrawn.
			int data = this.usb.ReadLongData(atlvItem.deviceTypeLevel , atlvItem.deviceNoLevel, Usb.Usb.AccessModeCheck.Normal);
            var gainSwitchNo = this.adjGainListComboBox.SelectedIndex;
            RealTimeGainItem item = this.dataSet_.ItemData[gainSwitchNo].ATLvList[(int)SelectTypes_VPH.GAIN0];
            item.DeviceValue = data;

            this.UpdateTextBox(this.paramTextBox0_1, item);
        }
        #endregion

        /// <summary>
        /// 指定したグローバル変数のキーの値を取得する
        /// </summary>
        /// <param name="key">キー</param>
        /// <returns>キーに対応する値</returns>
        public object GetGlobalKeyValue(GlobalKeys key)
        {
            // Returns the boxed value false when the key is missing or its value is neither a
            // string nor a bool. A string-typed key returns its string.
            object val = false;

            if (global.Contains(key) == true)
            {
                // グローバル変数から文字列を取得する
                if (this.global.GetValueType(key) == typeof(string))
                {
                    val = global.GetValue(key) as string;
                }
                else
                {
                    if (this.global.GetValue(key).GetType() == typeof(bool))
                    {
                        val = (bool)this.global.GetValue(key);
                    }
                }
            }

            return val;
        }

        /// <summary>
        /// GainAdjustのタブアクセスを示す定数 VPH
        /// </summary>
        private enum SelectTypes_VPH
        {
            /// <summary>
            /// GAIN 0
            /// </summary>
            GAIN0,
            /// <summary>
            /// GAIN 1
            /// </summary>
            GAIN1,
            /// <summary>
            /// GAIN 2
            /// </summary>
            GAIN2,
            /// <summary>
            /// GAIN 3
            /// </summary>
            GAIN3
        }

        /// <summary>
        /// GainAdjustのタブアクセスを示す定数 VPS
        /// </summary>
        private enum SelectTypes_VPS
        {
            /// <summary>
            /// PP0 : 速度比例ゲイン1
            /// </summary>
            PP00,
            /// <summary>
            /// PP1 : 速度比例ゲイン2
            /// </summary>
            PP01
        }
    }
}
