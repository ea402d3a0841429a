/*
 * Drives a WPF window that edits servo gain parameters on a USB-connected device, one gain group
 * at a time, across an auto-tuning-level (ATLv) tab and four step tabs. Setup reads the window's
 * XML setting file into RealTimeGainAdjustmentDataSet and a separate ATLv list, maps the XAML
 * controls into tables indexed by step and row, and loads current RAM values through
 * RealTimeServoAdjustmentModel. Spin box and combo box edits go straight to device RAM and are
 * mirrored into the data set, whose change callback repaints the controls; some edits also rerun
 * the FB filter calculation. Two 0.1 s dispatcher timers poll, one for the connection state and
 * gain number and one for the level readout. Registering copies RAM to EEPROM, reset copies it
 * back, and closing asks which to do when RAM, EEPROM or the recorded levels differ.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using ZalroRo.Application.Data;
using ZalroRo.Application.Data.Const;
using ZalroRo.Application.Data.Files;
using ZalroRo.Application.Usb;
using ZalroRo.Application.Windows.Device;
using ZalroRo.Application.Windows.Model;
using ZalroRo.Application.Xml;
using ZalroRo.Common.Controls;
using ZalroRo.Common.Data;
using ZalroRo.Common.Utility;
using ZalroRo.Common.Xml;
using System.Windows.Threading;
using System.Xml;
using ZalroRo.Resource;
using System.ComponentModel;
using ZalroRo.Common.Config;
using ZalroRo.Service;
using FBFilterSetting = ZalroRo.Application.Data.Const.Status.FBFilterSetting;

namespace ZalroRo.Application.Windows
{
    /// <summary>
    /// RealTimeGainAdjustmentWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class RealTimeGainAdjustmentWindow : WindowBase
    {
        /// <summary>
        /// Milliseconds slept after every gain up or down write in GainAdjustDownValue and
        /// GainAdjustUpValue, so the readback in SetItemDeviceValuesForGainAdjust happens at least
        /// 50 ms after the write.
        /// </summary>
        private const int REFLECTION_WAIT_TIME = 50;
        private readonly string MESSAGE_WINDOW_CHECK_TITLE = LanguageXmlSettings.getValue("autoTuningLevelSettingTitle");
        private readonly string MESSAGE_AUTOTUNIMG_ACTION_ERROR_VC2 = ZalroRo.Application.Xml.LanguageXmlSettings.getValue("autoTuningOperateError");
        private readonly string MESSAGE_AUTOTUNIMG_ACTION_ERROR = LanguageXmlSettings.getValue("autoTuningLevelSettingOperateError");
        private readonly string MESSAGE_UPDATE = LanguageXmlSettings.getValue("autoTuningLevelSettingUpdateMessage");
        private readonly string MESSAGE_SETTING_FILE_ERROR = LanguageXmlSettings.getValue("commonControlSettingFileError");
        private readonly string MESSAGE_SETTING_FILE_ERROR_CRITICAL = LanguageXmlSettings.getValue("commonNoRequiredItemSettingFileError");
        private readonly string FUNCTION_LIMIT_ERROR = LanguageXmlSettings.getValue("functionLimitationError");
        /// <summary>
        /// TimeSpan(long) counts 100-nanosecond ticks, so 1000000 ticks is 0.1 s; both refreshTimer
        /// and usbCheckTimer_ use it, so each fires about ten times a second once started.
        /// </summary>
        private const int REFRESH_INTERVAL = 1000000;
        /// <summary>
        /// Refreshes the level readout for the selected gain. It is created in
        /// AutoTuningLevelSettingLoaded, started only when CheckAutoTuningAlreadyExecuted finds
        /// tuning done, and stopped when tuning is found not done or a USB error occurs.
        /// </summary>
        private DispatcherTimer refreshTimer;
        /// <summary>
        /// Set while OnDataChanged repaints controls, so the combo box selection handlers, which
        /// would otherwise write the repainted value back to the device, return at once;
        /// stepTab_SelectionChanged checks it too.
        /// </summary>
        private bool onDataChangeFlag = false;
        /// <summary>
        /// Stays null when the constructor exits early because of a duplicate window or a blocking
        /// condition; the Show override uses that to skip showing a window that already closed
        /// itself.
        /// </summary>
        private Usb.Usb usb = null;

        #region 異常系
        /// <summary>
        /// Path of the window's XML setting file, set once in the constructor before
        /// InitializeComponent so ReadSettingFile, ReadAutoTuningLevelSettingFile and UpdateTooltip
        /// can all read it later.
        /// </summary>
        readonly string FileName = "";
        readonly string MESSAGE_TITLE = LanguageXmlSettings.getValue("softwereNameInfomation");
        readonly string MESSAGE_USB_ERROR = LanguageXmlSettings.getValue("commonUsbOpenError");
        readonly string MESSAGE_REGISTER_INFO = LanguageXmlSettings.getValue("realTimeGainRegisterInfo");
        readonly string MESSAGE_CONNECT_ERROR = LanguageXmlSettings.getValue("commonUsbAccessError");
        readonly string BULKDATA_SENDRECEIVE = LanguageXmlSettings.getValue("commonCantUseForOpenedBulkDataSendReceive");
        readonly string COMMON_DIFF_SERIES_ERROR = ZalroRo.Application.Xml.LanguageXmlSettings.getValue("commonDifferentSeriesError");
        readonly string MESSAGE_RESET_VALUE = LanguageXmlSettings.getValue("realTimeServoCheckResetValue");
        readonly string MESSAGE_PENDING_VALUE = LanguageXmlSettings.getValue("realTimeServoHasPendingValue");
        /// <summary>
        /// Polls the connection state; it is created in OnInitialized but only started in
        /// WindowLoaded, so no tick runs before the window has loaded.
        /// </summary>
        private DispatcherTimer usbCheckTimer_;
        /// <summary>
        /// Connection state seen on the previous tick. It starts false, so the first tick with an
        /// open connection takes the newly connected branch and reloads everything from the device.
        /// </summary>
        private bool lastUsbState_;
        #endregion

        #region データ
        private GlobalVariableSet global = GlobalVariableSet.Instance;
        #endregion

        /// <summary>
        /// True while WindowClosing runs; the spin box handlers check it so change events arriving
        /// during the close prompt do not rerun the FB filter calculation. After closing it stays
        /// true only if the close went ahead.
        /// </summary>
        private bool isClosing_ = false;

        readonly string MESSAGE_CHANGE_CONFIRMATION_AUTO_TUNING = LanguageXmlSettings.getValue(
            "autoTuningLevelSettingChangedConfirmationMessage");
        readonly string MESSAGE_CHANGE_CONFIRMATION_REAL_TIME_GAIN = LanguageXmlSettings.getValue("realTimeServoChangeConfirmationMessage");
        readonly string MESSAGE_OPEN_UNSET_FBFILTER = LanguageXmlSettings.getValue("autoTuningOpenUnsetFBFilter");

        #region UI要素（プロパティ）
        /// <summary>
        /// Control tables filled by the Init methods below. The single-index tables are by ATLv
        /// row, the two-index ones by [step index, row], sized by TAB_PARAMETER_COUNT (8) rows and
        /// STEP_COUNT (4) steps. A null slot means that row has no such control, and every helper
        /// that walks the tables skips nulls.
        /// </summary>
        private TextBlock[] atlvParamNoTextBlocks_;
        private TextBlock[,] stepParamNoTextBlocks_;
        private TextBlock[] atlvSeparatorTextBlocks_;
        private TextBlock[,] stepSeparatorTextBlocks_;
        private TextBlock[] atlvCaptionTextBlocks_;
        private TextBlock[,] stepCaptionTextBlocks_;
        private TextBox[] atlvTextBoxs_;
        private TextBlock[] atlvUnitTextBlocks_;
        private Controls.SpinBoxUserControl[] atlvSpinBoxs_;
        private Controls.SpinBoxUserControl[,] stepSpinBoxs_;
        #endregion

        private string seriesType;
        private string deviceType;

        #region レジスターアクセスモジュール
        private Device.DeviceStatus devSt_;
        #endregion

        /// <summary>ATLv設定画面に必要なパラメータ</summary>
        private List<AutoTuningLevelSettingFile.ItemStruct> atlList_;
        /// <summary>データセット</summary>
        private RealTimeGainAdjustmentDataSet dataSet_;
        /// <summary>更新モデル</summary>
        private RealTimeServoAdjustmentModel model_ = RealTimeServoAdjustmentModel.Instance;
        /// <summary>隠しタブのインデックス</summary>
        private int preTabIndex_;
        /// <summary>
        /// One entry per atlList_ row, filled with -1 by ReadAutoTuningLevelSettingFile. The first
        /// up or down press on a gain stores the level shown at that moment, and -1 means nothing
        /// was saved. ClosingAutoTuning, CompareLevelDataWithDevice and ResetParameters use the
        /// saved values, and registering puts the selected gain's entry back to -1.
        /// </summary>
        private List<int> levelData = new List<int>();
        private IStatusProvider statusProvider_;
        /// <summary>ゲイン調整後の遅延更新</summary>
        private AsyncUpdater stepItemDeviceValuesUpdater_ = new AsyncUpdater();

        /// <summary>
        /// Loaded処理
        /// </summary>
        private bool loadStartFlg = true;
        /// <summary>画面初期化中</summary>
        private bool isPreLoaded = true;

        #region 初期化

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="connection">接続デバイス</param>
        /// <param name="statusProvider">ステータス提供</param>
        public RealTimeGainAdjustmentWindow(ConnectingDevice connection, IStatusProvider statusProvider)
        {
            // Both are kept unchanged and later passed to FrequencySpectrumWindow when the
            // spectrum button is pressed.
            connection_ = connection;
            statusProvider_ = statusProvider;
            usb = null;

            // 既に開いている場合はそちらを前面に出す
            WindowBase openedWindow = GetWindowByType(typeof(RealTimeGainAdjustmentWindow), this);
            // When another instance exists it is restored and activated, and this one closes
            // before InitializeComponent, so none of its XAML controls or OnInitialized setup
            // exist; usb stays null, which makes Show do nothing.
            if (null != openedWindow)
            {
                openedWindow.WindowState = WindowState.Normal;
                openedWindow.Activate();
                Close();
                return;
            }

            // The series must be read first, because GetDeviceType only looks up the driver type
            // for the VPH series and the already-open check below takes seriesType.
            GetDeviceSeries();
            GetDeviceType();

            // A non-empty message means this window may not open alongside what is already open
            // for the series; it is shown as an error and the window closes.
            string message = WindowBase.GetMessageAlreadyOpend(this, seriesType);
            if (message != "")
            {
                MessageBox.Show(message, MESSAGE_TITLE, MessageBoxButton.OK, MessageBoxImage.Error);
                Close();
                return;
            }

            // A false safety status for the bulk data send/receive window blocks opening. This
            // window clears and restores its own status in WindowClosing.
            if (!GlobalVariableSet.GetSafetyStatus(GlobalVariableSet.WindowType.BulkDataSendRecv))
            {
                MessageBox.Show(BULKDATA_SENDRECEIVE, MESSAGE_TITLE, MessageBoxButton.OK, MessageBoxImage.Error);
                Close();
                return;
            }

            // usb and FileName are set before InitializeComponent because WPF runs OnInitialized,
            // which reads the setting file and the device, as the XAML-loaded window finishes
            // initializing inside that call.
            usb = Usb.Usb.GetUsbObjet();
            FileName = getSettingsFile();
            InitializeComponent();
            DataContext = Data as RealTimeGainAdjustmentDataSet;
        }

        /// <summary>
        /// デバイスシリーズ取得
        /// </summary>
        private void GetDeviceSeries()
        {
            string series = "";
            seriesType = "UnKnown";
            if (global.Contains(GlobalVariableSet.GlobalKeys.deviceSeriesType) &&
                global.GetValueType(GlobalVariableSet.GlobalKeys.deviceSeriesType) == typeof(String))
            {
                series = global.GetValue(GlobalVariableSet.GlobalKeys.deviceSeriesType) as string;
            }
            // Whatever the placeholder above, seriesType ends as the global series string, or as
            // an empty string when the key is missing or holds a non-string.
            seriesType = series;
        }

        /// <summary>
        /// デバイスタイプ取得
        /// </summary>
        private void GetDeviceType()
        {
            // Only the VPH series reads the driver type from the global set; for VPH deviceType
            // becomes that string or an empty one, and for every other series it is "UnKnown".
            if (seriesType == "VPH")
            {
                string type = "";
                deviceType = "UnKnown";
                if (global.Contains(GlobalVariableSet.GlobalKeys.DeviceDriverType) &&
                    global.GetValueType(GlobalVariableSet.GlobalKeys.DeviceDriverType) == typeof(String))
                {
                    type = global.GetValue(GlobalVariableSet.GlobalKeys.DeviceDriverType) as string;
                }
                deviceType = type;
                return;
            }
            deviceType = "UnKnown";
        }

        /// <summary>
        /// Loaded処理
        /// </summary>
        private void WindowLoaded(object sender, RoutedEventArgs e)
        {
            // Clearing loadStartFlg lets the combo box handlers write to the device, and clearing
            // isPreLoaded below lets gain switches, FB method changes and spin box edits touch the
            // device; both stay set through OnInitialized so its initial selections only lay out
            // the screen.
            loadStartFlg = false;
            // The first tick sees lastUsbState_ false, so with a connected device it reloads the
            // selected gain, rereads the FB filter values and the stored FB method, and shows a
            // notice when no method is stored.
            usbCheckTimer_.Start();
            UpdateTooltip(FileName);
            isPreLoaded = false;

            // 管理ウィンドウへ自インスタンスを登録する
            WindowManager.Instance.AddManagedWindow(WindowManager.Types.RealTimeServoAdjustment,
                new ViewModel.WindowStatus(this), out serialNumber_);
        }

        /// <summary>
        /// 初期化処理
        /// </summary>
        protected override void OnInitialized(EventArgs e)
        {
            // Order matters: the setting file first (a failure closes the window), then the ATLv
            // list and levelData, device status, both timers and the control tables, then the
            // selection handlers and initial selections, and only then device values and the FB
            // filter state.
            base.OnInitialized(e);

            try
            {
                // Any exception while reading the setting file closes the window and skips the
                // rest, since every later step indexes dataSet_.ItemData.
                ReadSettingFile();
            }
            catch (Exception)
            {
                Close();
                return;
            }

            ReadAutoTuningLevelSettingFile();
            devSt_ = new Device.DeviceStatus(usb, global);

            // Only creates refreshTimer and hooks its tick; it is not started here.
            AutoTuningLevelSettingLoaded();
            InitUsbCheckTimer();
            // The combo must be filled before SelectedIndex is set to 0 below, or there would be
            // no entry to select.
            InitCombobox();
            InitATLvTabControls();
            InitStepTabControls();

            // The gain combo handler is attached before SelectedIndex = 0, so it fires once with
            // isPreLoaded still set: it reads the level readout and lays out the first group's
            // controls but skips the device reads guarded by isPreLoaded.
            adjGainListComboBox.SelectionChanged += new SelectionChangedEventHandler(AdjGainListComboBoxSelectionChanged);
            stepTab.SelectionChanged += new SelectionChangedEventHandler(stepTab_SelectionChanged);
            adjGainListComboBox.SelectedIndex = 0;
            // preTabIndex_ starts at 0, so if this raises stepTab_SelectionChanged with index 0
            // the handler returns without reading the device.
            stepTab.SelectedIndex = 0;

            // CheckUsb shows an error when the connection is closed; its result decides whether
            // InitGainNumBox reads device values or falls back to the setting file's init values.
            bool isOpen = CheckUsb();
            InitGainNumBox(isOpen);
            UpdateCurrentGainNo();

            // ItemsSource must be set before LoadAppConfig, which checks the saved index against
            // Items.Count.
            fbFilterSettingComboBox.ItemsSource = dataSet_.FBFiliterSettingItem.Candidate;
            LoadAppConfig();

            // With a connection, FB filter availability is checked, the FB order and frequency
            // rows of every group are read and the stored FB method is selected; any exception
            // here is swallowed so the window still opens.
            if (isOpen)
            {
                try
                {
                    ReadFBFilterInit();
                    ReceiveFBFilterFromRom();
                }
                catch
                {
                }
            }
        }

        #endregion

        /// <summary>
        /// AutoTunningLevelSettimgの初期化
        /// </summary>
        private void AutoTuningLevelSettingLoaded()
        {
            // ATLv表示を更新するためのタイマ
            refreshTimer = new System.Windows.Threading.DispatcherTimer();
            refreshTimer.Interval = new TimeSpan(REFRESH_INTERVAL);
            refreshTimer.Tick += new EventHandler(refreshTimer_Tick);
        }

        /// <summary>
        /// 自動ゲインチューニング設定画面の表示をタイマで更新
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void refreshTimer_Tick(object sender, EventArgs e)
        {
            try
            {
                // Reads the level of the gain now selected in the combo and shows it in
                // paramTextBox0_1. A USB error stops the timer so the message appears once, and
                // only while the window is active.
                AutoTuningLevelSettingFile.ItemStruct item = atlList_[adjGainListComboBox.SelectedIndex];
                SetATLvDeviceValue(item);        // 0_1パラメータに AutoTunniing Lvが表示される
            }
            catch (UsbException)
            {
                refreshTimer.Stop();
                if (IsActive)
                {
                    MessageBox.Show(MESSAGE_CONNECT_ERROR, MESSAGE_TITLE, MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
        }

        /// <summary>
        /// ATLvを画面を閉じる時に変更があったら問い合わせを行う
        /// </summary>
        /// <param name="result">問い合わせの結果</param>
        /// <returns>問い合わせ完了するならtrue。キャンセルするならfalse。</returns>
        private bool ClosingAutoTuning(MessageBoxResult result)
        {
            // Returns false only for a result other than Yes or No; every other path, including a
            // USB error or any swallowed exception, returns true.
            try
            {
                // 値を変更されており、問い合わせが必要な場合
                if (levelData.Count > 0)
                {
                    try
                    {
                        if (result == MessageBoxResult.Yes)
                        {
                            // Yes: every ATLv row gets updateValue written to its run device,
                            // which is then polled until it reads 0; count runs 0 to 10, so at
                            // most 11 reads with 100 ms sleeps, about 1.1 s per row, before moving
                            // on whatever the outcome.
                            for (int i = 0; i < atlList_.Count; i++)
                            {
                                int count = 0;

                                // 登録のため、RAM→EEPROMへ転送を行う
                                usb.WriteLongData(atlList_[i].deviceTypeRun, atlList_[i].deviceNoRun, atlList_[i].updateValue);

                                do
                                {
                                    if (usb.ReadLongData(atlList_[i].deviceTypeRun, atlList_[i].deviceNoRun) == 0)
                                    {
                                        break;
                                    }

                                    count++;
                                    System.Threading.Thread.Sleep(100);
                                } while (count <= 10);
                            }
                        }
                        else if (result == MessageBoxResult.No)
                        {
                            // 状態を戻す、init_valueを渡してやる
                            for (int i = 0; i < levelData.Count; i++)
                            {
                                // No: each row with a saved level gets that level written back to
                                // its level device and, while the connection is still open,
                                // restoreValue written to its restore device; rows at -1 are
                                // untouched.
                                if (levelData[i] != -1)
                                {
                                    usb.WriteLongData(atlList_[i].deviceTypeLevel, atlList_[i].deviceNoLevel, levelData[i]);
                                    if (usb.IsOpen)
                                    {
                                        // 退避させているD977:EEPROM_AutoLevelに書き戻しておく
                                        usb.WriteLongData(atlList_[i].deviceTypeRestore, atlList_[i].deviceNoRestore, atlList_[i].restoreValue);
                                    }
                                }
                            }
                        }
                        else
                        {
                            return false;
                        }
                    }
                    catch (UsbException)
                    {
                        // The error is shown, but the method still ends by returning true.
                        MessageBox.Show(MESSAGE_CONNECT_ERROR, MESSAGE_TITLE, MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                }
            }
            catch
            {
                // 動いた結果の余分な処理で失敗するため、ここでは無処理とする
            }

            return true;

        }
        /// <summary>
        /// RAM0〜3とLEVEL値が一致しているか確認する
        /// </summary>
        /// <returns></returns>
        private bool CompareLevelDataWithDevice()
        {
            // For each row the model is switched to that gain, then after a 1 ms pause the device
            // level is compared with the saved one; the first mismatch stops the loop. Rows at -1
            // are still switched and read but never count as a mismatch.
            bool same = true;
            for (int index = 0; index < levelData.Count; index++)
            {
                AutoTuningLevelSettingFile.ItemStruct item = atlList_[index];
                model_.ChangeATLvGain(item);
                System.Threading.Thread.Sleep(1);
                int paramData = usb.ReadLongData(item.deviceTypeLevel, item.deviceNoLevel);
                if (levelData[index] != -1 && levelData[index] != paramData)
                {
                    same = false;
                    break;
                }
            }

            // The loop may leave the model on another gain, so it is switched back to the gain
            // selected in the combo before returning.
            int currentIndex = adjGainListComboBox.SelectedIndex;
            model_.ChangeATLvGain(atlList_[currentIndex]);
            return same;
        }

        /// <summary>
        /// ゲイン調整の実施状況のチェックを行い、実施後にタイマーを開始する。
        /// </summary>
        /// <param name="gainSelection">処理を実施するゲイン</param>
        /// <param name="viewAccessError">Usbアクセスエラーの場合にエラーを表示するのであれば真を指定する</param>
        /// <param name="viewUnexecutedMessage">未実施の場合にメッセージを表示するのであれば真を指定する</param>
        private bool CheckAutoTuningAlreadyExecuted(int gainSelection, bool viewAccessError = true, bool viewUnexecutedMessage = true)
        {
            // The level readout is refreshed first. A 0 from the auto tuning check device means
            // tuning has not been run: the readout timer stops and false is returned. Any other
            // value switches the model to this gain and starts the timer. Callers use the result
            // to enable autoTuningLevelSettingButton.
            bool isCompleted = true;
            try
            {
                AutoTuningLevelSettingFile.ItemStruct item = atlList_[gainSelection];
                SetATLvDeviceValue(item);
                // 0 -- AutoTuning未実施Flagチェック
                if (usb.ReadLongData(item.deviceTypeAtCheck, item.deviceNoAtCheck, 0) == 0)
                {
                    refreshTimer.Stop();

                    // 実行していない場合には、メッセージを表示する
                    if (viewUnexecutedMessage)
                    {
                        // Paths that only recheck silently, such as after an edit or a reset, pass
                        // false for this flag and for the USB error flag.
                        System.Windows.MessageBox.Show(
                            MESSAGE_AUTOTUNIMG_ACTION_ERROR,
                            MESSAGE_TITLE,
                            MessageBoxButton.OK,
                            MessageBoxImage.Error);
                    }

                    isCompleted = false;
                }
                else
                {
                    // ゲインによっては40/41や30/31を参照しているものがあるのでここで切り替えておく
                    model_.ChangeATLvGain(item);
                    refreshTimer.Start();

                    isCompleted = true;
                }
            }
            catch (UsbException)
            {
                refreshTimer.Stop();
                if (viewAccessError)
                {
                    MessageBox.Show(MESSAGE_CONNECT_ERROR, MESSAGE_TITLE, MessageBoxButton.OK, MessageBoxImage.Error);
                }
                isCompleted = false;
            }
            return isCompleted;
        }

        /// <summary>
        /// ゲイン調整
        /// </summary>
        /// <param name="gainIndex">ゲイン選択</param>
        /// <param name="value">現在値</param>
        private void GainAdjustDownValue(int gainIndex, int value, RealTimeGainAdjustmentDataSet.GainRates gainRate)
        {
            // メモリをとっておく
            if (levelData[gainIndex] == -1)
            {
                // The first press on a gain saves the level shown before any adjustment; later
                // presses keep it, so after three presses from a shown level of 12 the entry still
                // holds 12 for a later restore or comparison.
                levelData[gainIndex] = value;
            }

            // 1倍速なら該当デバイスに書き込む
            if (gainRate == RealTimeGainAdjustmentDataSet.GainRates.Single)
            {
                // A fixed value from the ATLv row is written to its setting device, not an amount
                // added to the level: downValue at single rate, downValue10 at any other rate.
                usb.WriteLongData(
                    atlList_[gainIndex].deviceTypeSetting, atlList_[gainIndex].deviceNoSetting, 
                    atlList_[gainIndex].downValue);
            }
            // 10倍なら10倍用の値を書き込む
            else
            {
                usb.WriteLongData(
                    atlList_[gainIndex].deviceTypeSetting, atlList_[gainIndex].deviceNoSetting, 
                    atlList_[gainIndex].downValue10);
            }
            // The pause follows every write, before the caller reads the level back.
            System.Threading.Thread.Sleep(REFLECTION_WAIT_TIME);
        }

        /// <summary>
        /// ゲイン調整
        /// </summary>
        /// <param name="gainIndex">ゲイン選択</param>
        /// <param name="value">現在値</param>
        /// <param name="gainRate">ゲイン倍率</param>
        private void GainAdjustUpValue(int gainIndex, int value, RealTimeGainAdjustmentDataSet.GainRates gainRate)
        {
            // メモリをとっておく
            if (levelData[gainIndex] == -1)
            {
                // Same saving rule as GainAdjustDownValue: only the first press on a gain records
                // the level passed in.
                levelData[gainIndex] = value;
            }

            // 1倍速なら該当デバイスに書き込む
            if (gainRate == RealTimeGainAdjustmentDataSet.GainRates.Single)
            {
                // upValue at single rate, upValue10 otherwise, written to the setting device of
                // this gain's ATLv row.
                usb.WriteLongData(
                    atlList_[gainIndex].deviceTypeSetting, atlList_[gainIndex].deviceNoSetting, 
                    atlList_[gainIndex].upValue);
            }
            // 10倍なら10倍用の値を書き込む
            else
            {
                usb.WriteLongData(
                    atlList_[gainIndex].deviceTypeSetting, atlList_[gainIndex].deviceNoSetting, 
                    atlList_[gainIndex].upValue10);
            }
            System.Threading.Thread.Sleep(REFLECTION_WAIT_TIME);
        }

        /// <summary>
        /// ATLvの表示テキストボックスの値の表示と更新
        /// </summary>
        /// <param name="atlvItem"></param>
        private void SetATLvDeviceValue(AutoTuningLevelSettingFile.ItemStruct atlvItem)
        {
            // The level is read from atlvItem's device but stored in row 0 of the gain selected in
            // adjGainListComboBox, so callers pass the atlList_ entry of that same gain;
            // paramTextBox0_1 is repainted explicitly because UpdateATLvControl starts at row 1.
            int adjData = usb.ReadLongData(atlvItem.deviceTypeLevel, atlvItem.deviceNoLevel);
            int i = adjGainListComboBox.SelectedIndex;
            RealTimeGainItem item = dataSet_.ItemData[i].ATLvList[0];
            item.DeviceValue = adjData;
            UpdateTextBox(paramTextBox0_1, item);
        }
        /// <summary>
        /// Inject項目の取得
        /// </summary>
        /// <param name="key">グローバル変数のキー</param>
        /// <returns></returns>
        public object GetGlobalKeyValue(GlobalVariableSet.GlobalKeys key)
        {
            // Boxed false is returned when the key is missing or holds neither a string nor a
            // bool; a string comes back as string and a bool as bool, so callers must check the
            // type.
            object val = false;
            if (global.Contains(key))
            {
                if (global.GetValueType(key) == typeof(String))
                {
                    val = global.GetValue(key) as string;
                }
                else if (global.GetValue(key).GetType() == typeof(Boolean))
                {
                    val = (Boolean)global.GetValue(key);
                }
            }
            return val;
        }

        /// <summary>
        /// 選択中のStepインデックスを返す
        /// </summary>
        private int StepIndex
        {
            // Tab 0 is the ATLv tab, so step tabs 1 to 4 give step indexes 0 to 3; on the ATLv tab
            // the result is -1.
            get { return stepTab.SelectedIndex - 1; }
        }

        #region Usbコントロール関連
        /// <summary>
        /// USB接続確認。未接続の場合はエラーを表示する。
        /// </summary>
        /// <returns>接続されていれば真</returns>
        private bool CheckUsb()
        {
            // The error appears every time the connection is found closed, with the
            // different-series text when that is the recorded reason; callers place this check
            // first so its message comes before other checks.
            bool isOpen = usb.IsOpen;
            if (!isOpen)
            {
                string message = MESSAGE_CONNECT_ERROR;
                if (usb.IsOpenReason == Usb.Usb.USBCloseReason.DifferentSeries)
                {
                    message = COMMON_DIFF_SERIES_ERROR;
                }
                ShowErrorMessage(message);
            }
            return isOpen;
        }

        /// <summary>
        /// タイマーインスタンスの初期化
        /// </summary>
        private void InitUsbCheckTimer()
        {
            // USB状態監視用のタイマを初期化する。
            usbCheckTimer_ = new System.Windows.Threading.DispatcherTimer();
            usbCheckTimer_.Interval = new TimeSpan(REFRESH_INTERVAL);
            usbCheckTimer_.Tick += new EventHandler(UsbCheckTimer_Tick);
        }

        /// <summary>
        /// 各ゲインの項目値の初期化
        /// </summary>
        /// <param name="isOpenOk">USB接続済みなら真</param>
        private void InitGainNumBox(bool isOpenOk)
        {
            try
            {
                // With a connection, ATLv rows 1 to 5 and every step row of every group are read
                // from the device. Without one, or if any read throws, every item of every group
                // is set to its init value, replacing anything read so far.
                if (isOpenOk)
                {
                    for (int gainIndex = 0; gainIndex < dataSet_.ItemData.Count; gainIndex++)
                    {
                        SetATLvItemDeviceValues(gainIndex);
                        SetStepItemDeviceValues(gainIndex);
                    }
                }
                else
                {
                    SetItemInitValues();
                }
            }
            catch
            {
                SetItemInitValues();
            }
        }

        /// <summary>
        /// Comboboxで切り替えるゲイン値のモデル・ビューの初期化
        /// </summary>
        private void InitCombobox()
        {
            // ゲインモードを切り替える項目群
            foreach (RealTimeGainGroupItem item in dataSet_.ItemData)
            {
                // Captions are added in ItemData order, and the code uses the same index for the
                // combo, ItemData, atlList_ and levelData.
                adjGainListComboBox.Items.Add(item.Caption);
            }
        }

        #region ATLvコントロール関連

        /// <summary>
        /// ATLvタブのユーザーコントール処理初期化
        /// </summary>
        private void InitATLvTabControls()
        {
            // ATLv row layout: row 0 shows its value in paramTextBox0_1 outside these tables, rows
            // 1 to 3 are read-only text boxes with units, rows 4, 5 and 7 are spin boxes and row 6
            // is combobox0_7.
            InitATLvParamNoLabel();
            InitATLvSeparatorLabel();
            InitATLvCaptionLabel();
            InitATLvTextBox();
            InitATLvUnitLabel();
            InitATLvSpinBox();
        }

        /// <summary>
        /// ATLvタブパラメータNOテキストブロック配列初期化
        /// </summary>
        private void InitATLvParamNoLabel()
        {
            atlvParamNoTextBlocks_ = new TextBlock[TAB_PARAMETER_COUNT];
            // ATLv row 0 has no number label or separator; only its caption is in the tables.
            atlvParamNoTextBlocks_[0] = null;
            atlvParamNoTextBlocks_[1] = paramNo0_2;
            atlvParamNoTextBlocks_[2] = paramNo0_3;
            atlvParamNoTextBlocks_[3] = paramNo0_4;
            atlvParamNoTextBlocks_[4] = paramNo0_5;
            atlvParamNoTextBlocks_[5] = paramNo0_6;
            atlvParamNoTextBlocks_[6] = paramNo0_7;
            atlvParamNoTextBlocks_[7] = paramNo0_8;
        }

        /// <summary>
        /// ATLvタブセパレータテキストブロック配列初期化
        /// </summary>
        private void InitATLvSeparatorLabel()
        {
            atlvSeparatorTextBlocks_ = new TextBlock[TAB_PARAMETER_COUNT];
            atlvSeparatorTextBlocks_[0] = null;
            atlvSeparatorTextBlocks_[1] = separator0_2;
            atlvSeparatorTextBlocks_[2] = separator0_3;
            atlvSeparatorTextBlocks_[3] = separator0_4;
            atlvSeparatorTextBlocks_[4] = separator0_5;
            atlvSeparatorTextBlocks_[5] = separator0_6;
            atlvSeparatorTextBlocks_[6] = separator0_7;
            atlvSeparatorTextBlocks_[7] = separator0_8;
        }

        /// <summary>
        /// ATLvタブキャプションテキストブロック配列初期化
        /// </summary>
        private void InitATLvCaptionLabel()
        {
            atlvCaptionTextBlocks_ = new TextBlock[TAB_PARAMETER_COUNT];
            atlvCaptionTextBlocks_[0] = paramName0_1;
            atlvCaptionTextBlocks_[1] = paramName0_2;
            atlvCaptionTextBlocks_[2] = paramName0_3;
            atlvCaptionTextBlocks_[3] = paramName0_4;
            atlvCaptionTextBlocks_[4] = paramName0_5;
            atlvCaptionTextBlocks_[5] = paramName0_6;
            atlvCaptionTextBlocks_[6] = paramName0_7;
            atlvCaptionTextBlocks_[7] = paramName0_8;
        }

        /// <summary>
        /// ATLvタブテキストボックス配列初期化
        /// </summary>
        private void InitATLvTextBox()
        {
            atlvTextBoxs_ = new TextBox[TAB_PARAMETER_COUNT];
            atlvTextBoxs_[0] = null;
            atlvTextBoxs_[1] = paramTextBox0_2;
            atlvTextBoxs_[2] = paramTextBox0_3;
            atlvTextBoxs_[3] = paramTextBox0_4;
            // Only rows 1 to 3 have a read-only text box; spin box and combo rows leave their
            // slots null.
            atlvTextBoxs_[4] = null;
            atlvTextBoxs_[5] = null;
            atlvTextBoxs_[6] = null;
            atlvTextBoxs_[7] = null;
        }

        /// <summary>
        /// ATLvタブ単位テキストブロック初期化
        /// </summary>
        private void InitATLvUnitLabel()
        {
            atlvUnitTextBlocks_ = new TextBlock[TAB_PARAMETER_COUNT];
            atlvUnitTextBlocks_[0] = null;
            atlvUnitTextBlocks_[1] = unitTextBlock0_2;
            atlvUnitTextBlocks_[2] = unitTextBlock0_3;
            atlvUnitTextBlocks_[3] = unitTextBlock0_4;
            atlvUnitTextBlocks_[4] = null;
            atlvUnitTextBlocks_[5] = null;
            atlvUnitTextBlocks_[6] = null;
            atlvUnitTextBlocks_[7] = null;
        }

        /// <summary>
        /// ATLvタブSpinBoxユーザーコントロール配列初期化
        /// </summary>
        private void InitATLvSpinBox()
        {
            atlvSpinBoxs_ = new Controls.SpinBoxUserControl[TAB_PARAMETER_COUNT];
            // Spin boxes exist only for ATLv rows 4, 5 and 7, matching the userControl0_5, 0_6 and
            // 0_8 cases in GetParameterRow.
            atlvSpinBoxs_[0] = null;
            atlvSpinBoxs_[1] = null;
            atlvSpinBoxs_[2] = null;
            atlvSpinBoxs_[3] = null;
            atlvSpinBoxs_[4] = userControl0_5;
            atlvSpinBoxs_[5] = userControl0_6;
            atlvSpinBoxs_[6] = null;
            atlvSpinBoxs_[7] = userControl0_8;
        }

        #endregion

        #region Stepコントロール関連

        /// <summary>
        /// Stepタブのユーザーコントール処理初期化
        /// </summary>
        private void InitStepTabControls()
        {
            // Every step row has a number label, separator, caption and a spin box, except the
            // Step2 rows that use combo boxes.
            InitStepParamNoLabel();
            InitStepSeparatorLabel();
            InitStepCaptionLabel();
            InitStepSpinBox();
        }

        /// <summary>
        /// Stepタブパラメータテキストブロック配列初期化
        /// </summary>
        private void InitStepParamNoLabel()
        {
            // The first index is the step (0 for the Step1 tab) and the second the row, while the
            // XAML names count both from 1, so [2, 3] is paramNo3_4.
            stepParamNoTextBlocks_ = new TextBlock[STEP_COUNT, TAB_PARAMETER_COUNT];
            stepParamNoTextBlocks_[0, 0] = paramNo1_1;
            stepParamNoTextBlocks_[0, 1] = paramNo1_2;
            stepParamNoTextBlocks_[0, 2] = paramNo1_3;
            stepParamNoTextBlocks_[0, 3] = paramNo1_4;
            stepParamNoTextBlocks_[0, 4] = paramNo1_5;
            stepParamNoTextBlocks_[0, 5] = paramNo1_6;
            stepParamNoTextBlocks_[0, 6] = paramNo1_7;
            stepParamNoTextBlocks_[0, 7] = paramNo1_8;

            stepParamNoTextBlocks_[1, 0] = paramNo2_1;
            stepParamNoTextBlocks_[1, 1] = paramNo2_2;
            stepParamNoTextBlocks_[1, 2] = paramNo2_3;
            stepParamNoTextBlocks_[1, 3] = paramNo2_4;
            stepParamNoTextBlocks_[1, 4] = paramNo2_5;
            stepParamNoTextBlocks_[1, 5] = paramNo2_6;
            stepParamNoTextBlocks_[1, 6] = paramNo2_7;
            stepParamNoTextBlocks_[1, 7] = paramNo2_8;

            stepParamNoTextBlocks_[2, 0] = paramNo3_1;
            stepParamNoTextBlocks_[2, 1] = paramNo3_2;
            stepParamNoTextBlocks_[2, 2] = paramNo3_3;
            stepParamNoTextBlocks_[2, 3] = paramNo3_4;
            stepParamNoTextBlocks_[2, 4] = paramNo3_5;
            stepParamNoTextBlocks_[2, 5] = paramNo3_6;
            stepParamNoTextBlocks_[2, 6] = paramNo3_7;
            stepParamNoTextBlocks_[2, 7] = paramNo3_8;

            stepParamNoTextBlocks_[3, 0] = paramNo4_1;
            stepParamNoTextBlocks_[3, 1] = paramNo4_2;
            stepParamNoTextBlocks_[3, 2] = paramNo4_3;
            stepParamNoTextBlocks_[3, 3] = paramNo4_4;
            stepParamNoTextBlocks_[3, 4] = paramNo4_5;
            stepParamNoTextBlocks_[3, 5] = paramNo4_6;
            stepParamNoTextBlocks_[3, 6] = paramNo4_7;
            stepParamNoTextBlocks_[3, 7] = paramNo4_8;
        }

        /// <summary>
        /// Stepタブセパレータテキストブロック配列初期化
        /// </summary>
        private void InitStepSeparatorLabel()
        {
            stepSeparatorTextBlocks_ = new TextBlock[STEP_COUNT, TAB_PARAMETER_COUNT];
            stepSeparatorTextBlocks_[0, 0] = separator1_1;
            stepSeparatorTextBlocks_[0, 1] = separator1_2;
            stepSeparatorTextBlocks_[0, 2] = separator1_3;
            stepSeparatorTextBlocks_[0, 3] = separator1_4;
            stepSeparatorTextBlocks_[0, 4] = separator1_5;
            stepSeparatorTextBlocks_[0, 5] = separator1_6;
            stepSeparatorTextBlocks_[0, 6] = separator1_7;
            stepSeparatorTextBlocks_[0, 7] = separator1_8;

            stepSeparatorTextBlocks_[1, 0] = separator2_1;
            stepSeparatorTextBlocks_[1, 1] = separator2_2;
            stepSeparatorTextBlocks_[1, 2] = separator2_3;
            stepSeparatorTextBlocks_[1, 3] = separator2_4;
            stepSeparatorTextBlocks_[1, 4] = separator2_5;
            stepSeparatorTextBlocks_[1, 5] = separator2_6;
            stepSeparatorTextBlocks_[1, 6] = separator2_7;
            stepSeparatorTextBlocks_[1, 7] = separator2_8;

            stepSeparatorTextBlocks_[2, 0] = separator3_1;
            stepSeparatorTextBlocks_[2, 1] = separator3_2;
            stepSeparatorTextBlocks_[2, 2] = separator3_3;
            stepSeparatorTextBlocks_[2, 3] = separator3_4;
            stepSeparatorTextBlocks_[2, 4] = separator3_5;
            stepSeparatorTextBlocks_[2, 5] = separator3_6;
            stepSeparatorTextBlocks_[2, 6] = separator3_7;
            stepSeparatorTextBlocks_[2, 7] = separator3_8;

            stepSeparatorTextBlocks_[3, 0] = separator4_1;
            stepSeparatorTextBlocks_[3, 1] = separator4_2;
            stepSeparatorTextBlocks_[3, 2] = separator4_3;
            stepSeparatorTextBlocks_[3, 3] = separator4_4;
            stepSeparatorTextBlocks_[3, 4] = separator4_5;
            stepSeparatorTextBlocks_[3, 5] = separator4_6;
            stepSeparatorTextBlocks_[3, 6] = separator4_7;
            stepSeparatorTextBlocks_[3, 7] = separator4_8;
        }

        /// <summary>
        /// Stepタブキャプションテキストブロック配列初期化
        /// </summary>
        private void InitStepCaptionLabel()
        {
            stepCaptionTextBlocks_ = new TextBlock[STEP_COUNT, TAB_PARAMETER_COUNT];
            stepCaptionTextBlocks_[0, 0] = paramName1_1;
            stepCaptionTextBlocks_[0, 1] = paramName1_2;
            stepCaptionTextBlocks_[0, 2] = paramName1_3;
            stepCaptionTextBlocks_[0, 3] = paramName1_4;
            stepCaptionTextBlocks_[0, 4] = paramName1_5;
            stepCaptionTextBlocks_[0, 5] = paramName1_6;
            stepCaptionTextBlocks_[0, 6] = paramName1_7;
            stepCaptionTextBlocks_[0, 7] = paramName1_8;

            stepCaptionTextBlocks_[1, 0] = paramName2_1;
            stepCaptionTextBlocks_[1, 1] = paramName2_2;
            stepCaptionTextBlocks_[1, 2] = paramName2_3;
            stepCaptionTextBlocks_[1, 3] = paramName2_4;
            stepCaptionTextBlocks_[1, 4] = paramName2_5;
            stepCaptionTextBlocks_[1, 5] = paramName2_6;
            stepCaptionTextBlocks_[1, 6] = paramName2_7;
            stepCaptionTextBlocks_[1, 7] = paramName2_8;

            stepCaptionTextBlocks_[2, 0] = paramName3_1;
            stepCaptionTextBlocks_[2, 1] = paramName3_2;
            stepCaptionTextBlocks_[2, 2] = paramName3_3;
            stepCaptionTextBlocks_[2, 3] = paramName3_4;
            stepCaptionTextBlocks_[2, 4] = paramName3_5;
            stepCaptionTextBlocks_[2, 5] = paramName3_6;
            stepCaptionTextBlocks_[2, 6] = paramName3_7;
            stepCaptionTextBlocks_[2, 7] = paramName3_8;

            stepCaptionTextBlocks_[3, 0] = paramName4_1;
            stepCaptionTextBlocks_[3, 1] = paramName4_2;
            stepCaptionTextBlocks_[3, 2] = paramName4_3;
            stepCaptionTextBlocks_[3, 3] = paramName4_4;
            stepCaptionTextBlocks_[3, 4] = paramName4_5;
            stepCaptionTextBlocks_[3, 5] = paramName4_6;
            stepCaptionTextBlocks_[3, 6] = paramName4_7;
            stepCaptionTextBlocks_[3, 7] = paramName4_8;
        }

        /// <summary>
        /// StepタブSpinBoxユーザーコントロール配列初期化
        /// </summary>
        private void InitStepSpinBox()
        {
            stepSpinBoxs_ = new Controls.SpinBoxUserControl[STEP_COUNT, TAB_PARAMETER_COUNT];
            stepSpinBoxs_[0, 0] = userControl1_1;
            stepSpinBoxs_[0, 1] = userControl1_2;
            stepSpinBoxs_[0, 2] = userControl1_3;
            stepSpinBoxs_[0, 3] = userControl1_4;
            stepSpinBoxs_[0, 4] = userControl1_5;
            stepSpinBoxs_[0, 5] = userControl1_6;
            stepSpinBoxs_[0, 6] = userControl1_7;
            stepSpinBoxs_[0, 7] = userControl1_8;

            stepSpinBoxs_[1, 0] = userControl2_1;
            stepSpinBoxs_[1, 1] = userControl2_2;
            stepSpinBoxs_[1, 2] = userControl2_3;
            stepSpinBoxs_[1, 3] = userControl2_4;
            // Step2 rows 5 and 6 (indexes 4 and 5) use combo boxes instead of spin boxes;
            // GetComboBox returns combobox2_5 and combobox2_6 for exactly these two slots.
            stepSpinBoxs_[1, 4] = null;
            stepSpinBoxs_[1, 5] = null;
            stepSpinBoxs_[1, 6] = userControl2_7;
            stepSpinBoxs_[1, 7] = userControl2_8;

            stepSpinBoxs_[2, 0] = userControl3_1;
            stepSpinBoxs_[2, 1] = userControl3_2;
            stepSpinBoxs_[2, 2] = userControl3_3;
            stepSpinBoxs_[2, 3] = userControl3_4;
            stepSpinBoxs_[2, 4] = userControl3_5;
            stepSpinBoxs_[2, 5] = userControl3_6;
            stepSpinBoxs_[2, 6] = userControl3_7;
            stepSpinBoxs_[2, 7] = userControl3_8;

            stepSpinBoxs_[3, 0] = userControl4_1;
            stepSpinBoxs_[3, 1] = userControl4_2;
            stepSpinBoxs_[3, 2] = userControl4_3;
            stepSpinBoxs_[3, 3] = userControl4_4;
            stepSpinBoxs_[3, 4] = userControl4_5;
            stepSpinBoxs_[3, 5] = userControl4_6;
            stepSpinBoxs_[3, 6] = userControl4_7;
            stepSpinBoxs_[3, 7] = userControl4_8;
        }

        #endregion

        #endregion

        #region オーバーライド

        /// <summary>
        /// ビジビィティファイルパス取得
        /// </summary>
        protected override Uri CtrlVisibilityFile
        {
            get { return new Uri("Visibilities/RealTimeGainAdjustmentVisibility.xml", UriKind.Relative); }
        }

        /// <summary>
        /// 拡張文字パス選択キー
        /// </summary>
        /// <returns></returns>
        protected override string getExtWindowKey()
        {
            return "extCharForRealTime";
        }

        /// <summary>
        /// ファンクション取得
        /// </summary>
        protected override ResourceUtility.Function getFunction()
        {
            return ResourceUtility.Function.ALL;
        }

        /// <summary>
        /// GUIxmlファイルタイプ取得
        /// </summary>
        protected override ResourceUtility.FileType getFileTypeGUI()
        {
            return ResourceUtility.FileType.GUI_RealTimeGainControl;
        }

        /// <summary>
        /// DATxmlファイルタイプ取得
        /// </summary>
        protected override ResourceUtility.FileType getFileTypeDAT()
        {
            return ResourceUtility.FileType.Unknown;
        }

        /// <summary>
        /// VISファイルタイプ取得
        /// </summary>
        protected override ResourceUtility.FileType getFileTypeVIS()
        {
            return ResourceUtility.FileType.VIS_RealTimeGainControl;
        }

        /// <summary>
        /// STDxmlファイルタイプ取得
        /// </summary>
        protected override ResourceUtility.FileType getFileTypeSTD()
        {
            return ResourceUtility.FileType.Unknown;
        }

        /// <summary>
        /// データセットのインスタンス生成
        /// </summary>
        protected override DataSet CreateDataSetInstance()
        {
            return new RealTimeGainAdjustmentDataSet();
        }

        /// <summary>
        /// データセットのイニシャライズ
        /// </summary>
        /// <param name="data">データセット</param>
        protected override void InitializeDataSet(DataSet data)
        {
            // Keeps the typed reference used by every other method; a data set of another type
            // would leave dataSet_ null.
            dataSet_ = data as RealTimeGainAdjustmentDataSet;
        }

        /// <summary>
        /// データ更新
        /// </summary>
        /// <param name="data">データセット</param>
        /// <param name="chgVar">プロパティ名</param>
        protected override void OnDataChanged(DataSet data, object chgVar)
        {
            // Changes before any gain is selected are ignored. A CurrentGainNo change only updates
            // its text box; any other change repaints every ATLv and step control of the selected
            // gain, not just the changed one.
            int index = adjGainListComboBox.SelectedIndex;
            if (index < 0)
            {
                return;
            }

            // Held while repainting so the combo handlers raised by these updates return without
            // writing back to the device.
            onDataChangeFlag = true;
            if (chgVar as string == "CurrentGainNo")
            {
                currentGainNoTextBox.Text = dataSet_.CurrentGainNo.ToString();
            }
            else
            {
                RealTimeGainGroupItem selectedItem = dataSet_.ItemData[index];
                UpdateATLvControl(selectedItem.ATLvList);
                UpdateStepControl(selectedItem.StepList);
            }
            onDataChangeFlag = false;
        }

        /// <summary>
        /// ATLvゲイン切り替えコントロールの更新
        /// </summary>
        /// <param name="itemList">アイテム情報リスト</param>
        private void UpdateATLvControl(List<RealTimeGainItem> itemList)
        {
            // Starts at row 1 because row 0 is painted by SetATLvDeviceValue; the list needs at
            // least seven rows since row 6 feeds combobox0_7.
            for (int index = 1; index < itemList.Count; index++)
            {
                UpdateTextBox(atlvTextBoxs_[index], itemList[index]);
                UpdateSpinBox(atlvSpinBoxs_[index], itemList[index]);
            }

            // ATLvの6番目はコンボボックス
            UpdateComboBox(combobox0_7, itemList[6]);
        }

        /// <summary>
        /// Stepゲイン切り替えコントロールの更新
        /// </summary>
        /// <param name="stepList">ステップ情報リスト</param>
        private void UpdateStepControl(List<RealTimeServoStep> stepList)
        {
            // GetComboBox is null except for Step2 rows 5 and 6, where the spin box slot is null
            // instead, so each slot updates one kind of control.
            for (int i = 0; i < stepList.Count; i++)
            {
                List<RealTimeGainItem> itemList = stepList[i].ItemList;
                for (int j = 0; j < itemList.Count; j++)
                {
                    RealTimeGainItem item = itemList[j];
                    Controls.SpinBoxUserControl userSpinBox = stepSpinBoxs_[i, j];
                    UpdateSpinBox(userSpinBox, item);

                    ComboBox comboBox = GetComboBox(i, j);
                    UpdateComboBox(comboBox, item);
                }
            }
        }

        /// <summary>
        /// テキストボックスの更新
        /// </summary>
        /// <param name="textBox">テキストボックス</param>
        /// <param name="item">アイテム情報</param>
        private void UpdateTextBox(TextBox textBox, RealTimeGainItem item)
        {
            if (null != textBox)
            {
                // The raw device integer is formatted with the precision the model derives for the
                // item.
                int precision = model_.ConvertPrecision(item);
                textBox.Text = UnitUtility.GetRoundedString(item.DeviceValue, precision);
            }
        }

        /// <summary>
        /// スピンボックスの更新
        /// </summary>
        /// <param name="spinBox">スピンボックス</param>
        /// <param name="item">アイテム情報</param>
        private void UpdateSpinBox(Controls.SpinBoxUserControl spinBox, RealTimeGainItem item)
        {
            if (null != spinBox)
            {
                // CarriedValue is the integer form of the spin box value; SetParameterValue sets
                // Value and reads CarriedValue back as the device value.
                spinBox.CarriedValue = item.DeviceValue;
            }
        }

        /// <summary>
        /// コンボボックスの更新
        /// </summary>
        /// <param name="comboBox">コンボボックス</param>
        /// <param name="item">アイテム情報</param>
        private void UpdateComboBox(ComboBox comboBox, RealTimeGainItem item)
        {
            if (null != comboBox)
            {
                // Selects the candidate whose value matches the device value; SetComboBoxToDevice
                // maps a chosen index back to a value the same way.
                comboBox.SelectedIndex = item.GetIndexFromCandidateValue();
            }
        }

        /// <summary>
        /// コントロール変更監視
        /// </summary>
        /// <param name="data">データセット</param>
        /// <param name="chgCtrl">チェック変更されたコントロール</param>
        protected override void OnControlChanged(DataSet data, Control chgCtrl)
        {
        }

        /// <summary>
        /// 表示
        /// </summary>
        public new void Show()
        {
            // Show is hidden with new, so this test applies only when called through this type;
            // usb is non-null only when the constructor passed every check and reached
            // InitializeComponent.
            if (null != usb)
            {
                base.Show();
            }
        }

        /// <summary>
        /// 強制終了可否
        /// </summary>
        /// <returns>常に真</returns>
        public override bool ForcedQuit()
        {
            // Always true, so only the confirmation prompt in WindowClosing can cancel a close.
            return true;
        }

        #endregion

        #region UIイベント処理

        /// <summary>
        /// ATLvの SpinBox 変化時の処理
        /// </summary>
        private void OnATLvSpinBoxTextChange(object sender, Controls.SpinBoxChangeEventArgs e)
        {
            // スピンボックス要素(ハンドル可能)
            Controls.SpinBoxUserControl userSpinBox = sender as Controls.SpinBoxUserControl;
            try
            {
                double oldValue = e.OldValue;
                double newValue = e.NewValue;
                int index = adjGainListComboBox.SelectedIndex;
                int rowIndex = 0;

                // Order: connection, change and row checks; a confirmation prompt where Cancel
                // rejects the edit; the write to RAM; the model's level update and a reread of the
                // gain's rows; an FB rerun when the item feeds the filter and the window is
                // neither loading nor closing; finally a refresh of the tuning state. Setting
                // e.Cancel rejects the spin box change.
                if (!IsChangedSpinBox(userSpinBox, oldValue, newValue, out rowIndex))
                {
                    e.Cancel = true;
                    return;
                }

                // Every ATLv spin box edit is confirmed, but the parameter is named only for
                // userControl0_5 and userControl0_6; Cancel is the default button.
                if (!CanSetCurrentLevelData(userSpinBox))
                {
                    e.Cancel = true;
                    return;
                }

                // rowIndex comes from the control name, so it selects the matching row of the
                // selected gain's ATLv list.
                RealTimeGainItem item = dataSet_.ItemData[index].ATLvList[rowIndex];
                SetParameterValue(userSpinBox, newValue, item);

                // After the model update, ATLv rows 1 to 5 and every step row of the selected gain
                // are read back from the device into the data set.
                SetCurrentLevelData();

                if (false == isPreLoaded && !isClosing_ && item.UpdatesFBFilter)
                {
                    RealTimeServoAdjustmentModel.OutputOperationToLog("イナーシャ/粘性摩擦更新");
                    ReadFBFilter();
                }
                // Runs whether or not the FB filter was recomputed.
                UpdateATLvSetting(item, index);
            }
            catch (UsbException)
            {
                // A USB error rejects the edit without a message here; the connection timer
                // reports state changes.
                e.Cancel = true;
            }
        }

        /// <summary>
        /// パラメータ変更の可否を確認する
        /// </summary>
        /// <param name="spinBox">対象SpinBox</param>
        /// <returns>変更可・不可</returns>
        private bool CanSetCurrentLevelData(Controls.SpinBoxUserControl spinBox)
        {
            string paramName = GetParameterName(spinBox);
            return MessageBoxResult.OK == ShowAffectedByChangeValueMessage(paramName);
        }

        /// <summary>
        /// ATLv更新時の参照箇所更新
        /// </summary>
        /// <param name="item">ゲインアイテム情報</param>
        /// <param name="gainIndex">ゲイングループ</param>
        private void UpdateATLvSetting(RealTimeGainItem item, int gainIndex)
        {
            // The item counts as the tuning check device when either its RAM or its EEPROM address
            // equals the check device of this gain's ATLv entry; only then is the tuning button
            // rechecked silently and the readout refreshed.
            bool isATLv = IsDeviceATLvCheck(item.Ram_device_no, gainIndex);
            if (false == isATLv)
            {
                isATLv = IsDeviceATLvCheck(item.DeviceNo, gainIndex);
            }
            if (isATLv)
            {
                autoTuningLevelSettingButton.IsEnabled = CheckAutoTuningAlreadyExecuted(gainIndex, false, false);
                UpdateATLvDisplayValue(gainIndex);
            }
        }

        /// <summary>
        /// デバイスアドレスがATLvチェックのデバイスアドレスに一致するか確認する
        /// </summary>
        /// <param name="deviceAddress">確認箇所アドレス</param>
        /// <param name="gainIndex">ATLvのゲインインデックス</param>
        /// <returns>一致した時真</returns>
        private bool IsDeviceATLvCheck(string deviceAddress, int gainIndex)
        {
            AutoTuningLevelSettingFile.ItemStruct item = atlList_[gainIndex];
            Usb.Usb.DeviceTypes atlvCheckDeviceType = item.deviceTypeAtCheck;
            int atlvCheckDeviceNo = item.deviceNoAtCheck;

            // SplitDeviceCode assigns both out values, so these initial values are never compared.
            Usb.Usb.DeviceTypes deviceType = Usb.Usb.DeviceTypes.POSITION;
            int deviceNo = 0;
            Usb.Usb.SplitDeviceCode(deviceAddress, out deviceType, out deviceNo);

            return (atlvCheckDeviceType == deviceType && atlvCheckDeviceNo == deviceNo);
        }

        /// <summary>
        /// FBフィルター周波数設定変更
        /// </summary>
        private void OnFBFilterFrequencyChange(object sender, Controls.SpinBoxChangeEventArgs e)
        {
            Controls.SpinBoxUserControl userSpinBox = sender as Controls.SpinBoxUserControl;
            try
            {
                double oldValue = e.OldValue;
                double newValue = e.NewValue;
                int index = adjGainListComboBox.SelectedIndex;
                int currentStep = StepIndex;
                int rowIndex = 0;

                // Same checks as an ATLv edit but without the confirmation prompt, the level
                // update or an FB rerun: the value goes to RAM and the data set, then the tuning
                // state is refreshed if the address matches.
                if (!IsChangedSpinBox(userSpinBox, oldValue, newValue, out rowIndex))
                {
                    e.Cancel = true;
                    return;
                }

                RealTimeGainItem item = dataSet_.ItemData[index].ATLvList[rowIndex];
                SetParameterValue(userSpinBox, newValue, item);

                // ATLvのアドレスの場合、ATLvタブの設定を更新する
                UpdateATLvSetting(item, index);
            }
            catch (UsbException)
            {
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Step ゲインパラメータ変更処理
        /// </summary>
        private void OnRepeatSpinBoxTextChange(object sender, Controls.SpinBoxChangeEventArgs e)
        {
            Controls.SpinBoxUserControl userSpinBox = sender as Controls.SpinBoxUserControl;
            try
            {
                double oldValue = e.OldValue;
                double newValue = e.NewValue;
                int index = adjGainListComboBox.SelectedIndex;
                int currentStep = StepIndex;
                int rowIndex = 0;

                // The step is taken from the current tab; on the ATLv tab StepIndex is -1, so this
                // handler is only meaningful for step tab spin boxes.
                if (!IsChangedSpinBox(userSpinBox, oldValue, newValue, out rowIndex))
                {
                    e.Cancel = true;
                    return;
                }

                List<RealTimeServoStep> stepList = dataSet_.ItemData[index].StepList;
                // Writes the value and, with synchronization on, either copies a Step1 edit into
                // Step3 or turns synchronization off for a Step3 edit.
                SetStepXParameterValue(userSpinBox, newValue, stepList, currentStep, rowIndex);

                RealTimeGainItem item = stepList[currentStep].ItemList[rowIndex];
                if (false == isPreLoaded && !isClosing_ && item.UpdatesFBFilter)
                {
                    RealTimeServoAdjustmentModel.OutputOperationToLog("Stepタブ項目更新");
                    ReadFBFilter();
                }

                // ATLvのアドレスの場合、ATLvタブの設定を更新する
                UpdateATLvSetting(item, index);

            }
            catch (UsbException)
            {
                e.Cancel = true;
            }
        }

        /// <summary>
        /// 変更されていて、USB接続が正常であり、行取得できるかどうか確認する
        /// </summary>
        /// <param name="spinBox">対象SpinBox</param>
        /// <param name="rowIndex">対象行インデックス</param>
        /// <returns>変更されていて、USB接続が正常であり、行取得できたら真</returns>
        private bool IsChangedSpinBox(Controls.SpinBoxUserControl spinBox, double oldValue, double newValue, out int rowIndex)
        {
            rowIndex = 0;
            // Short-circuit order: CheckUsb runs first and shows its error even when the value did
            // not change; an unchanged value or an unknown control name returns false with
            // rowIndex left at 0.
            return (CheckUsb() && oldValue != newValue && GetParameterRow(spinBox, out rowIndex));
        }

        /// <summary>
        /// スピンボックスの値を取得してレベルデータを変更する
        /// </summary>
        private void SetCurrentLevelData()
        {
            int index = adjGainListComboBox.SelectedIndex;

            // The model is given the selected gain's ATLv entry; afterwards the gain's ATLv rows 1
            // to 5 and all step rows are reread.
            model_.SetCurrentLevelData(atlList_[index]);

            // 変更していることを戻すためにデバイス値を設定し直す
            SetATLvItemDeviceValues(index);
            SetStepItemDeviceValues(index);
        }

        /// <summary>
        /// スピンボックス変更時表示のパラメータ名を取得する
        /// </summary>
        /// <param name="spinBox">対象スピンボックス</param>
        /// <returns>対象の変更でパラメータへ影響があることの表示名</returns>
        private string GetParameterName(Controls.SpinBoxUserControl spinBox)
        {
            string paramName = string.Empty;
            // For userControl0_8 or any other control the name stays empty, and the confirmation
            // text is formatted with an empty first argument.
            if (spinBox == userControl0_5)
            {
                // 慣性モーメント比G1
                paramName = LanguageXmlSettings.getValue("realTimeGain_0_4");
            }
            else if (spinBox == userControl0_6)
            {
                // 粘性摩擦係数
                paramName = LanguageXmlSettings.getValue("realTimeGain_0_5");
            }

            return paramName;
        }

        /// <summary>
        /// 変更によるパラメータ変更がある場合にメッセージを表示する
        /// </summary>
        /// <param name="paramName">変更する対象のパラメータ名</param>
        /// <returns>実行して良ければOK</returns>
        private MessageBoxResult ShowAffectedByChangeValueMessage(string paramName)
        {
            // The message gets three arguments: the changed parameter's name and the captions of
            // ATLv rows 0_2 and 0_3; Cancel is preselected.
            return MessageBox.Show(
                string.Format(
                    LanguageXmlSettings.getValue("realTimeServoAffectedByChangeValueMessage"),
                    paramName,
                    LanguageXmlSettings.getValue("realTimeGain_0_2"),
                    LanguageXmlSettings.getValue("realTimeGain_0_3")),
                MESSAGE_TITLE,
                MessageBoxButton.OKCancel,
                MessageBoxImage.Warning,
                MessageBoxResult.Cancel);
        }

        /// <summary>
        /// 更新時のテキスト変更及びデバイスへの書き込みを行う
        /// </summary>
        /// <param name="spinBox">対象スピンボックス</param>
        /// <param name="value">入力値</param>
        /// <param name="item">アイテムデータセット</param>
        private void SetParameterValue(Controls.SpinBoxUserControl spinBox, double value, RealTimeGainItem item)
        {
            // Setting Value first lets the spin box produce its integer CarriedValue, and that
            // integer is what goes to RAM and into the data set.
            spinBox.Value = value;
            int deviceValue = spinBox.CarriedValue;
            model_.WriteToRAM(item, deviceValue);
            dataSet_.SetItemDataDeviceValue(item, deviceValue);
        }

        /// <summary>
        /// StepXタブのパラメータ変更を更新して同期を行う
        /// </summary>
        /// <param name="spinBox">対象スピンボックス</param>
        /// <param name="newVal">新値</param>
        /// <param name="stepList">対象データセットの項目群</param>
        /// <param name="stepIndex">ステップインデックス</param>
        /// <param name="rowIndex">変更行インデックス</param>
        private void SetStepXParameterValue(Controls.SpinBoxUserControl spinBox, double newVal,
                                List<RealTimeServoStep> stepList, int stepIndex, int rowIndex)
        {
            RealTimeGainItem item = stepList[stepIndex].ItemList[rowIndex];
            SetParameterValue(spinBox, newVal, item);

            // ReleaseGainSynchronize runs first: a Step3 edit in rows 0 to 5 unchecks the box, and
            // the sync call then copies only when the edited step is Step1, so a Step3 edit is
            // never overwritten by Step1.
            if (gainSynchroCheckBox.IsChecked == true)
            {
                ReleaseGainSynchronize(stepIndex, rowIndex);
                SynchronizeStep1With3(stepList, stepIndex, rowIndex);
            }
            
        }

        /// <summary>
        /// ATLvゲイン切り替え値のモデル・ビューの初期化
        /// </summary>
        private void AdjGainListComboBoxSelectionChanged(object sender, EventArgs e)
        {
            // Order: the level readout, then the tuning check (only on the ATLv tab), then hiding
            // every control and showing and configuring those the new group uses. Once loaded, the
            // group's device values are read, and when tuning is confirmed the FB order and
            // frequency rows and the stored FB method are reloaded. A USB error resets every item
            // to its init value.
            int index = adjGainListComboBox.SelectedIndex;

            // 先にATLvの表示を用意しておく
            UpdateATLvDisplayValue(index);

            bool isCompleted = true;
            // On a step tab the check is skipped and isCompleted stays true, so FB values are
            // reloaded regardless of tuning state.
            if (stepTab.SelectedIndex == 0)
            {
                isCompleted = CheckAutoTuningAlreadyExecuted(index);
                autoTuningLevelSettingButton.IsEnabled = isCompleted;
            }

            RealTimeGainGroupItem selectedItem = dataSet_.ItemData[index];
            List<RealTimeGainItem> itemList = selectedItem.ATLvList;
            List<RealTimeServoStep> stepList = selectedItem.StepList;

            // Everything is hidden first because groups may define fewer rows; the SetControls
            // methods then show only the rows the new group has.
            InitControlsVisibilityATLv();
            InitControlsVisibilityStep();
            SetControlsATLv(itemList);
            SetControlsStep(stepList);

            if (!isPreLoaded)
            {
                // コンボボックス内容設定時の値変更処理対策
                try
                {
                    SetATLvItemDeviceValues(itemList);
                    SetStepItemDeviceValues(stepList);

                    // ゲインが切り変わる度にFBフィルタ設計値を求めて再転送する処理を実施する。
                    if (isCompleted)
                    {
                        ReadFBFilterOrderAndFrequency();
                        ReceiveFBFilterFromRom();
                    }
                }
                catch (UsbException)
                {
                    MessageBox.Show(MESSAGE_USB_ERROR, MESSAGE_TITLE, MessageBoxButton.OK, MessageBoxImage.Error);
                    SetItemInitValues();
                }
            }
        }

        /// <summary>
        /// ゲインのインデックスからATLvの表示値を更新する
        /// </summary>
        /// <param name="gainIndex">ゲインのインデックス</param>
        private void UpdateATLvDisplayValue(int gainIndex)
        {
            // The model is switched to this gain before its level is read; when the read fails,
            // the value last held in row 0 is shown instead.
            try
            {
                AutoTuningLevelSettingFile.ItemStruct item = atlList_[gainIndex];
                model_.ChangeATLvGain(item);
                SetATLvDeviceValue(item);    // 0_1パラメータ設定
            }
            catch (UsbException)
            {
                // 保持している値で表示する
                RealTimeGainItem item = dataSet_.ItemData[gainIndex].ATLvList[0];
                UpdateTextBox(paramTextBox0_1, item);
            }
        }

        /// <summary>
        /// ATLvタブ表示
        /// </summary>
        private void InitControlsVisibilityATLv()
        {
            // 非表示に
            Visibility visibility = Visibility.Hidden;
            // TAB_PARAMETER_COUNT is the row capacity of the ATLv arrays. SetVisibility ignores the null slots.
            for (int i = 0; i < TAB_PARAMETER_COUNT; i++)
            {
                SetVisibility(atlvParamNoTextBlocks_[i], visibility);
                SetVisibility(atlvSeparatorTextBlocks_[i], visibility);
                SetVisibility(atlvCaptionTextBlocks_[i], visibility);
                SetVisibility(atlvTextBoxs_[i], visibility);
                SetVisibility(atlvUnitTextBlocks_[i], visibility);
                SetVisibility(atlvSpinBoxs_[i], visibility);
            }
        }

        /// <summary>
        /// Stepタブ表示
        /// </summary>
        private void InitControlsVisibilityStep()
        {
            // 非表示に
            Visibility visibility = Visibility.Hidden;
            for (int stepIndex = 0; stepIndex < STEP_COUNT; stepIndex++)
            {
                for (int rowIndex = 0; rowIndex < TAB_PARAMETER_COUNT; rowIndex++)
                {
                    SetVisibility(stepParamNoTextBlocks_[stepIndex, rowIndex], visibility);
                    SetVisibility(stepSeparatorTextBlocks_[stepIndex, rowIndex], visibility);
                    SetVisibility(stepCaptionTextBlocks_[stepIndex, rowIndex], visibility);
                    SetVisibility(stepSpinBoxs_[stepIndex, rowIndex], visibility);
                }
            }
        }

        /// <summary>
        /// ATLvコントローラ表示設定
        /// </summary>
        /// <param name="itemList">設定対象リスト</param>
        private void SetControlsATLv(List<RealTimeGainItem> itemList)
        {
            // 表示へ
            Visibility visibility = Visibility.Visible;
            // Each ATLv row shows its controls and takes number, caption, unit and spin box range
            // from its item; the list must have at most 8 rows for the tables and at least 7 for
            // combobox0_7.
            for (int index = 0; index < itemList.Count; index++)
            {
                TextBlock paramNoTextBlock = atlvParamNoTextBlocks_[index];
                TextBlock captionTextBlock = atlvCaptionTextBlocks_[index];
                Controls.SpinBoxUserControl spinBox = atlvSpinBoxs_[index];
                TextBlock unitTextBlock = atlvUnitTextBlocks_[index];

                SetVisibility(atlvParamNoTextBlocks_[index], visibility);
                SetVisibility(atlvSeparatorTextBlocks_[index], visibility);
                SetVisibility(atlvCaptionTextBlocks_[index], visibility);
                SetVisibility(atlvTextBoxs_[index], visibility);
                SetVisibility(unitTextBlock, visibility);
                SetVisibility(spinBox, visibility);

                RealTimeGainItem item = itemList[index];
                SetTextBlock(paramNoTextBlock, item.ParameterNo);
                SetTextBlock(captionTextBlock, item.Caption);
                SetTextBlock(unitTextBlock, item.Unit);
                SetSpinBoxParameters(spinBox, item);
            }

            // ATLvの6番目はコンボボックス
            combobox0_7.ItemsSource = itemList[6].Candidate;
        }

        /// <summary>
        /// Stepコントローラ表示設定
        /// </summary>
        /// <param name="stepList">設定対象リスト</param>
        private void SetControlsStep(List<RealTimeServoStep> stepList)
        {
            // 表示へ
            Visibility visibility = Visibility.Visible;
            // Per step and row, labels, separator and spin box range are set, and the two Step2
            // combo rows get their candidate lists.
            for (int i = 0; i < stepList.Count; i++)
            {
                List<RealTimeGainItem> itemList = stepList[i].ItemList;
                for (int j = 0; j < itemList.Count; j++)
                {
                    TextBlock paramNoTextBlock = stepParamNoTextBlocks_[i, j];
                    TextBlock captionTextBlock = stepCaptionTextBlocks_[i, j];
                    Controls.SpinBoxUserControl spinBox = stepSpinBoxs_[i, j];

                    SetVisibility(paramNoTextBlock, visibility);
                    SetVisibility(stepSeparatorTextBlocks_[i, j], visibility);
                    SetVisibility(captionTextBlock, visibility);
                    SetVisibility(spinBox, visibility);

                    RealTimeGainItem item = itemList[j];
                    SetTextBlock(paramNoTextBlock, item.ParameterNo);
                    SetTextBlock(captionTextBlock, item.Caption);
                    SetSpinBoxParameters(spinBox, item);

                    ComboBox comboBox = GetComboBox(i, j);
                    SetComboBoxItems(comboBox, item);
                }
            }
        }

        /// <summary>
        /// ATLvタブ FBフィルター次数変更
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void FBFilterOrderSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Selections caused by OnDataChanged repainting or by setup before Loaded are ignored,
            // so only user choices reach the device.
            if (onDataChangeFlag || loadStartFlg)
            {
                return;
            }

            try
            {
                ComboBox comboBox = sender as ComboBox;
                if (!CheckUsb() || null == comboBox)
                {
                    return;
                }

                int index = adjGainListComboBox.SelectedIndex;
                // The ATLv combo always edits row 6 of the selected gain.
                RealTimeGainItem item = dataSet_.ItemData[index].ATLvList[6];
                SetComboBoxToDevice(comboBox, item);
            }
            catch (UsbException)
            {
                // エラー表示はデータ更新タイマーでやるため、なにもしない。
            }
        }

        /// <summary>
        /// Step タブ ComboBox変更
        /// </summary>
        private void StepComboBoxSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (onDataChangeFlag || loadStartFlg)
            {
                return;
            }
            try
            {
                int index = adjGainListComboBox.SelectedIndex;
                int currentStep = StepIndex;
                int row = 0;

                ComboBox comboBox = sender as ComboBox;
                // GetComboBoxRow accepts only combobox2_5 and combobox2_6, giving rows 4 and 5 of
                // the current step.
                if (!CheckUsb() || null == comboBox || !GetComboBoxRow(comboBox, out row))
                {
                    return;
                }

                RealTimeGainItem item = dataSet_.ItemData[index].StepList[currentStep].ItemList[row];
                SetComboBoxToDevice(comboBox, item);
            }
            catch (UsbException)
            {
                // エラー表示はデータ更新タイマーでやるため、なにもしない。
            }
        }

        /// <summary>
        /// コンボボックスで選択された値をデバイスに書き込む
        /// </summary>
        /// <param name="comboBox">対象となるコンボボックス</param>
        /// <param name="item">対象となるゲインアイテム情報</param>
        private void SetComboBoxToDevice(ComboBox comboBox, RealTimeGainItem item)
        {
            // The chosen index is mapped to its candidate value and written only when it differs
            // from the held device value, so reselecting the current entry writes nothing.
            int currDevValue = item.DeviceValue;
            int newDevValue = item.GetCandidateValueInt(comboBox.SelectedIndex);

            if (currDevValue != newDevValue)
            {
                model_.WriteToRAM(item, newDevValue);
                dataSet_.SetItemDataDeviceValue(item, newDevValue);
            }
        }

        /// <summary>
        /// ステップインデックスと行インデックスからコンボボックスを取得する
        /// </summary>
        /// <param name="stepIndex">ステップインデックス</param>
        /// <param name="rowIndex">行インデックス</param>
        /// <returns>対象箇所のコンボボックス</returns>
        private ComboBox GetComboBox(int stepIndex, int rowIndex)
        {
            ComboBox comboBox = null;
            // Only Step2 (index 1) rows 5 and 6 (indexes 4 and 5) have combo boxes; all other
            // slots return null, which the update and setup helpers skip.
            if (stepIndex == STEP_2_INDEX)
            {
                if (rowIndex == ROW_5_INDEX)
                {
                    comboBox = combobox2_5;
                }
                else if (rowIndex == ROW_6_INDEX)
                {
                    comboBox = combobox2_6;
                }
            }

            return comboBox;
        }

        /// <summary>
        /// スピンボックスの索引からスピンボックスのパラメータを設定する
        /// </summary>
        /// <param name="spinBox">対象のスピンボックス</param>
        /// <param name="item">ゲインアイテム情報</param>
        private void SetSpinBoxParameters(Controls.SpinBoxUserControl spinBox, RealTimeGainItem item)
        {
            if (null != spinBox)
            {
                // Precision p gives toUnit = 10^-p. With precision 2, IncreaseGain 5 gives a step
                // of 0.05, and with HasRefPrecision a MaxValue of 5000 becomes 50; without it the
                // limits pass unscaled. The long-press increase is passed unscaled and the rate
                // comes from GetRate.
                int precision = model_.ConvertPrecision(item);
                double toUnit = Math.Pow(10, -1 * precision);
                double max = item.MaxValue;
                double min = item.MinValue;
                if (item.HasRefPrecision)
                {
                    max *= toUnit;
                    min *= toUnit;
                }
                double increaseGain = item.IncreaseGain * toUnit;
                double incDecreaseRate = GetRate();
                double longPushIncrease = item.LongPushIncreaseGain;
                spinBox.SetSpinBoxParameters(max, min, precision, item.Unit,
                        increaseGain, incDecreaseRate, longPushIncrease);
            }
        }

        /// <summary>
        /// FBフィルタ設定の変更を行う
        /// </summary>
        private void FBFilterSettingSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // 手動時のみ編集可
             bool IsFBFilterSettingManual = this.IsFBFilterSettingManual();

            // 手動
            combobox0_7.IsEnabled = IsFBFilterSettingManual;
            // The FB order combo and the frequency text box are editable only for the manual
            // method; this runs even during setup so the enabled state always follows the
            // selection.
            userControl0_8.IsEnabledTextBox =  IsFBFilterSettingManual;

            try
            {
                // 画面初期化ではここを読み込まない。
                if (isPreLoaded)
                {
                    // During setup a selection only changes the enabled state; nothing is written
                    // to the device.
                    return;
                }
                FBFilterSetting setting = GetSelectedFBFilterSetting();
                // Manual writes only the method to the device; any other method logs the operation
                // and reruns the calculation through ReadFBFilter, which rereads order and
                // frequency for every gain group.
                if (setting == FBFilterSetting.ManualTuning)
                {
                    // 手動時は設定方法をデバイスへ書き込むのみとする。
                    model_.SetFBFilterSettingToDevice(dataSet_.FBFiliterSettingItem, setting);
                }
                else
                {
                    RealTimeServoAdjustmentModel.OutputOperationToLog("FB設定方法選択変更");
                    ReadFBFilter(setting);
                }
            }
            catch (UsbException)
            {
                ShowErrorMessage(MESSAGE_CONNECT_ERROR);
            }
        }

        /// <summary>
        /// FBフィルター設定を設定する。
        /// </summary>
        private void SetFBFilterSettingComboBox(FBFilterSetting fbFilterSetting)
        {
            // The setting is converted to its candidate value and the matching index selected;
            // GetSelectedFBFilterSetting does the reverse.
            int fbFilterSettingInt = (int)fbFilterSetting;
            fbFilterSettingComboBox.SelectedIndex =
                dataSet_.FBFiliterSettingItem.GetIndexFromCandidateValue(fbFilterSettingInt);
        }

        /// <summary>
        /// FBフィルター設定が手動かどうか取得する。
        /// </summary>
        private bool IsFBFilterSettingManual()
        {
            return GetSelectedFBFilterSetting() == FBFilterSetting.ManualTuning;
        }

        /// <summary>
        /// FBフィルター設定を取得する。
        /// </summary>
        private FBFilterSetting GetSelectedFBFilterSetting()
        {
            // The combo index is mapped to its candidate value, which is cast to FBFilterSetting,
            // so index and enum value may differ.
            int fbFilterSettingIndex = fbFilterSettingComboBox.SelectedIndex;
            return
            (FBFilterSetting)dataSet_.FBFiliterSettingItem.GetCandidateValueInt(fbFilterSettingIndex);
        }

        /// <summary>
        /// Step切り替えまたはATLv切り替え時のイベントである。
        /// </summary>
        private void stepTab_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            int index = stepTab.SelectedIndex;
            // preTabIndex_ suppresses repeated handling of the same tab, and onDataChangeFlag
            // ignores selection events raised during a repaint.
            if (onDataChangeFlag || preTabIndex_ == index)
            {
                return;
            }
            preTabIndex_ = index;

            int gainIndex = adjGainListComboBox.SelectedIndex;
            try
            {
                // Returning to the ATLv tab rechecks tuning, showing the not-run message but not
                // USB errors, and rereads ATLv rows 1 to 5; step rows are reread on every tab
                // change.
                if (index == 0)
                {
                    autoTuningLevelSettingButton.IsEnabled = CheckAutoTuningAlreadyExecuted(gainIndex, false);
                    SetATLvItemDeviceValues(gainIndex);
                }
                SetStepItemDeviceValues(gainIndex);
            }
            catch (UsbException)
            {
                // エラー表示はデータ更新タイマーでやるため、なにもしない。
            }
        }

        /// <summary>
        /// 調整ゲインの決定時処理を行う。
        /// </summary>
        private void gainChanged(object sender, RoutedEventArgs e)
        {
            // The rate is the integer value of dataSet_.GainRate, or 1 before the data set exists;
            // only step spin boxes get it, while ATLv spin boxes keep the rate from
            // SetSpinBoxParameters.
            int rate = GetRate();
            SetIndecreaseRates(rate);
        }

        /// <summary>
        /// ゲインパラメータの増減量を取得する
        /// </summary>
        /// <returns></returns>
        private int GetRate()
        {
            int rate = 1;
            if (null != dataSet_)
            {
                rate = (int)dataSet_.GainRate;
            }
            return rate;
        }

        /// <summary>
        /// スピンボックスのパラメータ増減量を設定する
        /// </summary>
        /// <param name="rate">スピンボックスのパラメータ増減量</param>
        private void SetIndecreaseRates(int rate)
        {
            for (int stepIndex = 0; stepIndex < STEP_COUNT; stepIndex++)
            {
                for (int rowIndex = 0; rowIndex < TAB_PARAMETER_COUNT; rowIndex++)
                {
                    if (null != stepSpinBoxs_[stepIndex, rowIndex])
                    {
                        stepSpinBoxs_[stepIndex, rowIndex].InDecreaseRate = rate;
                    }
                }
            }
        }

        /// <summary>
        /// ゲイン値同期チェックボックスチェック時処理を行う。
        /// </summary>
        private void gainSynchroCheckBox_Checked(object sender, RoutedEventArgs e)
        {
            // Copies Step1 rows 0 to 5 into Step3 at once; with the connection closed nothing is
            // copied and the box is unchecked again.
            if(!SynchronizeStep1With3())
            {
                UnCheckGainSynchronizeCheckBox();
            }
        }

        /// <summary>
        /// USBチェックタイマーTick時処理を行う。
        /// </summary>
        private void UsbCheckTimer_Tick(object sender, EventArgs e)
        {
            // The connection now is compared with the previous tick: staying connected refreshes
            // only the gain number, becoming connected reloads everything for the selected gain,
            // and disconnecting or staying disconnected disables the tuning and ten-times buttons.
            // lastUsbState_ is updated before each branch's work, so a reload that throws halfway
            // is not retried, and every exception is swallowed.
            try
            {
                // 【i】接続状態のままならば、定期更新処理を行う。
                if (usb.IsOpen && lastUsbState_)
                {
                    lastUsbState_ = usb.IsOpen;
                    UpdateCurrentGainNo();
                }
                // 【ii】未接続から接続になった場合は、関連情報を更新する
                else if (usb.IsOpen && !lastUsbState_)
                {
                    lastUsbState_ = usb.IsOpen;
                    // When the version check returns false the ten-times option is disabled and
                    // single rate is forced.
                    if (usb.GetDeviceVersionFromD976())
                    {
                        gainTenTime0_0.IsEnabled = true;
                    }
                    else
                    {
                        gainTenTime0_0.IsEnabled = false;
                        gainSingle0_0.IsChecked = true;
                    }

                    // 初期値を表示用テンポラリへ入力
                    int index = adjGainListComboBox.SelectedIndex;
                    UpdateATLvDisplayValue(index);

                    // 現在のゲインに対してATLvを実行しているか確認し、ボタン操作を可能化する
                    if (stepTab.SelectedIndex == 0)
                    {
                        autoTuningLevelSettingButton.IsEnabled = CheckAutoTuningAlreadyExecuted(index, false, false);
                    }

                    RealTimeGainGroupItem selectedItem = dataSet_.ItemData[index];
                    List<RealTimeGainItem> itemList = selectedItem.ATLvList;
                    List<RealTimeServoStep> stepList = selectedItem.StepList;

                    SetControlsATLv(itemList);
                    SetControlsStep(stepList);

                    SetATLvItemDeviceValues(itemList);
                    SetStepItemDeviceValues(stepList);

                    // FBフィルタ設計値を求める
                    ReadFBFilterInit();
                    gainTenTime0_0.IsEnabled = usb.GetDeviceVersionFromD976();

                    UpdateCurrentGainNo();

                    int fbFilterSettingReg = usb.ReadWordData(Usb.Usb.DeviceTypes.POSITION, 7518);

                    // 0（未設定値）以外が返ってきたら、その設定を選択する
                    if (fbFilterSettingReg != 0)
                    {
                        // A nonzero register value v selects index v - 1, so 2 selects index 1; 0
                        // means no method is stored and a notice is shown instead.
                        fbFilterSettingComboBox.SelectedIndex = fbFilterSettingReg - 1;
                    }
                    // 0の場合は、ダイアログで通知する
                    else
                    {
                        MessageBox.Show(MESSAGE_OPEN_UNSET_FBFILTER,
                                    MESSAGE_TITLE,
                                    MessageBoxButton.OK,
                                    MessageBoxImage.Information);

                        fbFilterSettingComboBox.SelectedIndex = 0; // 未取得の場合は0のまま
                    }
                }
                // 【iii】接続状態から切断した場合は、ボタンを無効にする
                else if (!usb.IsOpen && lastUsbState_)
                {
                    lastUsbState_ = usb.IsOpen;
                    autoTuningLevelSettingButton.IsEnabled = false;
                    gainTenTime0_0.IsEnabled = false;
                }
                // 【iv】切断状態のままならば、ボタンを無効にする
                else if (!usb.IsOpen && !lastUsbState_)
                {
                    lastUsbState_ = usb.IsOpen;
                    autoTuningLevelSettingButton.IsEnabled = false;
                    gainTenTime0_0.IsEnabled = false;
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// ATLvアイテムデバイス値一括設定
        /// </summary>
        /// <param name="gainIndex">対象ゲインインデックス</param>
        private void SetATLvItemDeviceValues(int gainIndex)
        {
            SetATLvItemDeviceValues(dataSet_.ItemData[gainIndex].ATLvList);
        }

        /// <summary>
        /// ATLvアイテムデバイス値一括設定
        /// </summary>
        /// <param name="itemList">対象アイテムリスト</param>
        private void SetATLvItemDeviceValues(List<RealTimeGainItem> itemList)
        {
            if (model_.IsUSBOpen == false)
            {
                return;
            }

            // Only rows 1 to 5 come from here; row 0 is read by SetATLvDeviceValue and rows 6 and
            // 7 by ReadFBFilterOrderAndFrequency. Nothing is read when the model reports the
            // connection closed.
            for (int i = 1; i <= 5; i++)
            {
                SetItemDeviceValue(itemList[i]);
            }
        }

        /// <summary>
        /// Stepアイテムデバイス値一括設定
        /// </summary>
        /// <param name="gainIndex">対象ゲインインデックス</param>
        private void SetStepItemDeviceValues(int gainIndex)
        {
            SetStepItemDeviceValues(dataSet_.ItemData[gainIndex].StepList);
        }

        /// <summary>
        /// 共通ステップアイテムデバイス値一括設定
        /// </summary>
        /// <param name="stepList">対象ステップリスト</param>
        private void SetStepItemDeviceValues(List<RealTimeServoStep> stepList)
        {
            if (model_.IsUSBOpen == false)
            {
                return;
            }

            // Every row of every step of the group is read, including the Step2 combo rows.
            foreach (RealTimeServoStep step in stepList)
            {
                foreach (RealTimeGainItem item in step.ItemList)
                {
                    SetItemDeviceValue(item);
                }
            }
        }

        /// <summary>
        /// アイテムデバイス値設定
        /// </summary>
        /// <param name="item">対象アイテム</param>
        private void SetItemDeviceValue(RealTimeGainItem item)
        {
            // ここで画面にも反映することはできない。
            // なぜならこの段階では、コントロールを生成していないから。
            // よってコントロールを生成できる場面で反映する。
            int deviceValue = model_.GetLongDeviceEditValue(item, true);
            dataSet_.SetItemDataDeviceValue(item, deviceValue);
        }

        /// <summary>
        /// USB接続が失敗した時の画面内容初期化
        /// </summary>
        private void SetItemInitValues()
        {
            // Every ATLv and step item of every group gets its init value from the setting file;
            // an InvalidCastException is logged and closes the window.
            try
            {
                foreach (RealTimeGainGroupItem groupItem in dataSet_.ItemData)
                {
                    foreach (RealTimeGainItem atlvItem in groupItem.ATLvList)
                    {
                        SetItemInitValue(atlvItem);
                    }
                    foreach (RealTimeServoStep step in groupItem.StepList)
                    {
                        foreach (RealTimeGainItem stepItem in step.ItemList)
                        {
                            SetItemInitValue(stepItem);
                        }
                    }
                }
            }
            catch (InvalidCastException e)
            {
                Logger.ErrorException(0, e);
                Close();
            }
        }

        private void SetItemInitValue(RealTimeGainItem item)
        {
            // Converts the init value to a device integer: precision 2 and Init_value 1.5 give
            // 10^2 = 100 and 150, and the cast truncates, so 1.237 gives 123.
            int precision = model_.ConvertPrecision(item);
            int toUnit = (int)Math.Pow(10, precision);
            int deviceValue = (int)(item.Init_value * toUnit);

            dataSet_.SetItemDataDeviceValue(item, deviceValue);
        }

        /// <summary>
        /// FBフィルタ設計値が求まっているかを確認し
        /// 無い場合はソフト上はマニュアルにして変更されない状況にしておく。
        /// </summary>
        private void CheckAvailableFBFilter()
        {
            // Without FB filter design values from the model, an error appears unless manual is
            // already chosen and the method is switched to manual; the two spin boxes
            // userControl0_5 and userControl0_6 become read-only and the method combo is disabled.
            // With values available all three become editable again.
            bool isAvailable = model_.IsAvailableFBFilter();
            if (!isAvailable)
            {
                if (!IsFBFilterSettingManual())
                {
                    string message =
                        LanguageXmlSettings.getValue("realTimeServoFBFilterRecievedErrorMessage");
                    ShowErrorMessage(message);
                }
                SetFBFilterSettingComboBox(FBFilterSetting.ManualTuning);
            }

            // FBフィルター使用可能情報をもとに制御
            userControl0_5.IsReadOnly = !isAvailable;
            userControl0_6.IsReadOnly = !isAvailable;
            fbFilterSettingComboBox.IsEnabled = isAvailable;
        }

        /// <summary>
        /// 初期表示。
        /// FBフィルタ設計値を求めた値を表示、転送する。
        /// </summary>
        private void ReadFBFilterInit()
        {
            // また不利用状態と慣性モーメント比G1、粘性摩擦係数の操作の可否を判定する
            CheckAvailableFBFilter();
            // Availability is checked first, so an unavailable filter has already forced manual
            // before the order and frequency rows are read.
            ReadFBFilterOrderAndFrequency();
        }

        /// <summary>
        /// コマンド結果の表示・転送を行い、その結果エラーが出た場合は入力値をロールバックする
        /// </summary>
        private void ReadFBFilter()
        {
            FBFilterSetting fbFilterSetting = GetSelectedFBFilterSetting();
            ReadFBFilter(fbFilterSetting);
        }

        /// <summary>
        /// コマンド結果の表示・転送を行い、その結果エラーが出た場合は入力値をロールバックする
        /// </summary>
        /// <param name="fbFilterSetting">FBフィルター設定</param>
        private void ReadFBFilter(FBFilterSetting fbFilterSetting)
        {
            // The availability check can switch the combo to manual, so the test below rereads the
            // combo instead of relying on the argument, though the argument is what
            // ExecuteFBFilter receives. A failed execution shows a timeout message, but order and
            // frequency are reread either way.
            CheckAvailableFBFilter();

            if (false == IsFBFilterSettingManual())
            {
                bool executed = model_.ExecuteFBFilter(dataSet_.FBFiliterSettingItem, fbFilterSetting);
                if (!executed)
                {
                    MessageBox.Show(
                        LanguageXmlSettings.getValue("realTimeServoFBFilterTimeoutErrorMessage"),
                        MESSAGE_TITLE,
                        MessageBoxButton.OK,
                        MessageBoxImage.Error);
                }

                ReadFBFilterOrderAndFrequency();
            }
        }

        /// <summary>
        /// ゲイングループのATLv6,7に対して一斉にに現在値を
        /// デバイスから表示と転送をまとめて行う。
        /// </summary>
        private void ReadFBFilterOrderAndFrequency()
        {
            // Rows 6 and 7 of each group's ATLv list are the FB order (combobox0_7) and the row
            // edited by userControl0_8; every group is reread, not just the selected one.
            int[] atlvIndexs = { 6, 7 };
            foreach (RealTimeGainGroupItem item in dataSet_.ItemData)
            {
                foreach(int i in atlvIndexs)
                {
                    SetItemDeviceValue(item.ATLvList[i]);
                }
            }
        }

        /// <summary>
        /// 調整ボタン処理(下げる)
        /// </summary>
        private void decreaseButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                int index = adjGainListComboBox.SelectedIndex;
                int value;
                // The readout must parse as a whole number; text such as "12.5" fails, nothing is
                // written, yet the readout and delayed refresh below still run.
                if (int.TryParse(paramTextBox0_1.Text, out value))
                {
                    GainAdjustDownValue(index, value, dataSet_.GainRate);
                }

                // その後｢FBフィルター周波数(テキストボックス)｣と｢FBフィルター設定(選択リスト)｣を取得、転送する。
                SetItemDeviceValuesForGainAdjust(index);
            }
            catch (UsbException)
            {
                ShowErrorMessage(MESSAGE_CONNECT_ERROR);
            }
        }

        /// <summary>
        /// 調整ボタン処理(上げる)
        /// </summary>
        private void increaseButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                int index = adjGainListComboBox.SelectedIndex;
                int value;
                if (int.TryParse(paramTextBox0_1.Text, out value))
                {
                    GainAdjustUpValue(index, value, dataSet_.GainRate);
                }

                // その後｢FBフィルター周波数(テキストボックス)｣と｢FBフィルター設定(選択リスト)｣を取得、転送する。
                SetItemDeviceValuesForGainAdjust(index);
            }
            catch (UsbException)
            {
                ShowErrorMessage(MESSAGE_CONNECT_ERROR);
            }
        }

        /// <summary>ゲイン調整後項目値を取得表示する</summary>
        /// <param name="index">ゲインインデックス</param>
        private void SetItemDeviceValuesForGainAdjust(int index)
        {
            // ATLv表示を行う
            SetATLvDeviceValue(atlList_[index]);

            // 設定した1秒後にFB計算をやり直す処理を行う。
            stepItemDeviceValuesUpdater_.DelayUpdate(() =>
            {
                // Runs through stepItemDeviceValuesUpdater_ with a delay argument of 1000, using
                // the gain index captured at the press even if the selection changes meanwhile; it
                // has its own catch because it may run after the button handler's try has ended.
                try
                {
                    RealTimeServoAdjustmentModel.OutputOperationToLog("ATLv調整");
                    ReadFBFilter();
                    SetATLvItemDeviceValues(index);
                    SetStepItemDeviceValues(index);
                }
                catch (UsbException)
                {
                    ShowErrorMessage(MESSAGE_CONNECT_ERROR);
                }
            },
            1000);
        }

        /// <summary>
        /// 周波数スペクトラム表示波形窓
        /// </summary>
        private void freaqucncySpectrumButton_Click(object sender, RoutedEventArgs e)
        {
            FrequencySpectrumWindow freaqucncySpectrumWindow 
                            = new FrequencySpectrumWindow(connection_, statusProvider_);
            // If Show throws, the new window is closed without a message.
            try
            {
                freaqucncySpectrumWindow.Show();
            }
            catch (Exception)
            {
                freaqucncySpectrumWindow.Close();
            }

        }

        /// <summary>
        /// 登録ボタン処理
        /// </summary>
        private void adjRegisterButtonClick(object sender, RoutedEventArgs e)
        {
            try
            {
                // Registration needs a connection and every spin box fixed; after confirmation,
                // RAM goes to EEPROM, the readout and tuning button are refreshed, the selected
                // gain's saved level is cleared and the selected FB method is written.
                if (CheckUsb())
                {
                    if (!IsAllFix())
                    {
                        MessageBox.Show(
                            MESSAGE_PENDING_VALUE,
                            MESSAGE_TITLE,
                            MessageBoxButton.OK,
                            MessageBoxImage.Error);
                    }
                    else
                    {
                        MessageBoxResult result = MessageBox.Show(
                            MESSAGE_REGISTER_INFO,
                            MESSAGE_TITLE,
                            MessageBoxButton.OKCancel,
                            MessageBoxImage.Information);
                        if (MessageBoxResult.OK == result)
                        {
                            WriteDataRAM_To_EEPROM();

                            // 表示値を取得して登録ボタンを更新する
                            int index = adjGainListComboBox.SelectedIndex;
                            SetATLvDeviceValue(atlList_[index]);

                            if (stepTab.SelectedIndex == 0)
                            {
                                autoTuningLevelSettingButton.IsEnabled = CheckAutoTuningAlreadyExecuted(index, false, false);
                            }

                            // Only the selected gain's entry goes back to -1; other gains keep
                            // their saved levels.
                            levelData[index] = -1;

                            WriteFBFilterToRom();
                        }
                    }
                }
            }
            catch (UsbException)
            {
                ShowErrorMessage(MESSAGE_CONNECT_ERROR);
            }
        }

        /// <summary>
        /// 全変更項目確定済？
        /// </summary>
        /// <returns></returns>
        private bool IsAllFix()
        {
            // ATLv項目
            foreach (Controls.SpinBoxUserControl spinBox in atlvSpinBoxs_)
            {
                // A null slot counts as fixed, so the gaps in the tables never block registration.
                if (!IsFix(spinBox))
                {
                    return false;
                }
            }

            // STEP項目
            for (int stepIndex = 0; stepIndex < STEP_COUNT; stepIndex++)
            {
                for (int rowIndex = 0; rowIndex < TAB_PARAMETER_COUNT; rowIndex++)
                {
                    if (!IsFix(stepSpinBoxs_[stepIndex, rowIndex]))
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// 未確定のピンポイント確認
        /// </summary>
        /// <param name="spinBox"></param>
        /// <returns></returns>
        private bool IsFix(Controls.SpinBoxUserControl spinBox)
        {
            return (null == spinBox) || spinBox.IsFix;
        }

        /// <summary>
        /// RAM0〜3のMTK0〜3のパラメータをEEPROMに書き込む
        /// </summary>
        private void WriteDataRAM_To_EEPROM()
        {
            // Usb接続されていない場合、すぐに戻る。
            if (model_.IsUSBOpen == false)
            {
                // With a connection, every step item and ATLv rows 1 onward of every group are
                // copied from RAM to EEPROM, and each ATLv row is read back afterwards.
                return;
            }

            // RAM0～3のMTK0～3のパラメータをEEPROMへ書き込む
            foreach (RealTimeGainGroupItem item in dataSet_.ItemData)
            {
                // ステップ項目のブレ防止処理
                foreach (RealTimeServoStep step in item.StepList)
                {
                    foreach (RealTimeGainItem stepItem in step.ItemList)
                    {
                        model_.WriteRAMToEEPROM(stepItem);
                    }
                }

                // ATLvアイテムのブレ防止処理
                List<RealTimeGainItem> atlvItem = item.ATLvList;
                // 0個目は表示テキストなので更新しない
                for (int nCnt = 1; nCnt < atlvItem.Count; nCnt++)
                {
                    RealTimeGainItem trgItem = atlvItem[nCnt];
                    model_.WriteRAMToEEPROM(trgItem);

                    // 更新が走ると書き換わるため、このタイミングでデバイス値も更新しておく
                    SetItemDeviceValue(trgItem);

                }
            }
        }

        /// <summary>
        /// リセットボタン処理
        /// </summary>
        private void resetButton_Click(object sender, RoutedEventArgs e)
        {
            // CheckUsb runs before the prompt, so a closed connection shows only the error.
            if (CheckUsb() &&
                MessageBox.Show(MESSAGE_RESET_VALUE, MESSAGE_TITLE, MessageBoxButton.YesNo, MessageBoxImage.Warning)
            == MessageBoxResult.Yes)
            {
                try
                {
                    // After resetting, the model is switched to the selected gain, and the
                    // readout, tuning button and stored FB method are reloaded from the device.
                    ResetParameters();

                    int gainIndex = adjGainListComboBox.SelectedIndex;
                    AutoTuningLevelSettingFile.ItemStruct item = atlList_[gainIndex];
                    // ゲインに合わせて該当箇所を修正する
                    model_.ChangeATLvGain(item);
                    SetATLvDeviceValue(item);

                    if (stepTab.SelectedIndex == 0)
                    {
                        autoTuningLevelSettingButton.IsEnabled = CheckAutoTuningAlreadyExecuted(gainIndex, false, false);
                    }

                    ReceiveFBFilterFromRom();
                }
                catch (UsbException)
                {
                    ShowErrorMessage(MESSAGE_CONNECT_ERROR);
                }
            }
        }

        /// <summary>
        /// パラメータをリセットする
        /// </summary>
        private void ResetParameters()
        {
            // EEPROMのパラメータをRAM0～3のMTK0～3へ書き戻す
            foreach (RealTimeGainGroupItem item in dataSet_.ItemData)
            {
                // ステップ項目のブレ防止処理
                foreach (RealTimeServoStep step in item.StepList)
                {
                    foreach (RealTimeGainItem stepItem in step.ItemList)
                    {
                        // Each step item is copied from EEPROM to RAM and read back into the data
                        // set before the next.
                        model_.WriteEEPROMToRAM(stepItem);

                        // ここで画面に反映することはできない。
                        // なぜならこの段階では、コントロールを生成していないから。
                        // よってコントロールを生成できる場面で反映する。
                        SetItemDeviceValue(stepItem);
                    }
                }

                // ATLvアイテムのブレ防止処理
                List<RealTimeGainItem> atlvItem = item.ATLvList;
                // 0個目は表示テキストなので更新しない
                for (int nCnt = 1; nCnt < atlvItem.Count; nCnt++)
                {
                    RealTimeGainItem trgItem = atlvItem[nCnt];
                    model_.WriteEEPROMToRAM(trgItem);

                    // ここで画面に反映することはできない。
                    // なぜならこの段階では、コントロールを生成していないから。
                    // よってコントロールを生成できる場面で反映する。
                    SetItemDeviceValue(trgItem);
                }
            }

            // RAM＞EEPROMへ。保存した戻り値を使って退避させているD977:EEPROM_AutoLevelに書き戻しておく
            for (int nCnt = 0; nCnt < levelData.Count; nCnt++)
            {
                // Every gain with a saved level is passed to RestoreAutoTuningLevel; entries at -1
                // are skipped, and levelData itself is not cleared here.
                int level = levelData[nCnt];
                if (level == -1)
                {
                    continue;
                }

                model_.RestoreAutoTuningLevel(atlList_[nCnt], level);
            }
        }

        /// <summary>
        /// 閉じるボタン処理
        /// </summary>
        private void adjCloseButtonClick(object sender, RoutedEventArgs e)
        {
            // Close runs WindowClosing first; the debug log lines run after Close returns, whether
            // or not the close was cancelled.
            Close();
            usb.DebugLogging("閉じる_END");
            usb.FlushDebugLog();
        }

        /// <summary>
        /// 画面を閉じる時
        /// </summary>
        private void WindowClosing(object sender, CancelEventArgs e)
        {
            isClosing_ = true;

            // The window's safety status is cleared while the prompt and device writes run, and
            // set again at the end whatever the outcome.
            GlobalVariableSet.SetSafetyStatus(GlobalVariableSet.WindowType.RealTimeGainAdjustmentWindow, false);
            if (false == ForcedQuit())
            {
                e.Cancel = true;
            }

            try
            {
                // Saved levels are compared with the device and RAM with EEPROM; either difference
                // prompts Yes to register, No to restore, or Cancel to keep the window open.
                // Levels are handled by ClosingAutoTuning only when they differ, parameters only
                // when RAM and EEPROM differ.
                bool isTheSameLevel = CompareLevelDataWithDevice();
                bool isAllSame = IsAllSameRAMAndEEPROM();

                // 未登録項目あり又は、AutoTuningLevel未登録ならば再計算の問い合わせを行う。
                if (!isTheSameLevel || !isAllSame)
                {
                    MessageBoxResult result = MessageBox.Show(
                        MESSAGE_CHANGE_CONFIRMATION_REAL_TIME_GAIN,
                        MESSAGE_TITLE,
                        MessageBoxButton.YesNoCancel,
                        MessageBoxImage.Warning);

                    if (MessageBoxResult.Yes == result ||
                        MessageBoxResult.No == result)
                    {
                        if (false == isTheSameLevel)
                        {
                            ClosingAutoTuning(result);
                        }

                        if (false == isAllSame)
                        {
                            if (MessageBoxResult.Yes == result)
                            {
                                WriteDataRAM_To_EEPROM();
                                WriteFBFilterToRom();
                            }
                            else if (MessageBoxResult.No == result)
                            {
                                ResetParameters();
                            }
                        }
                    }
                    else
                    {
                        e.Cancel = true;
                    }
                }
            }
            catch (UsbException)
            {
                // A USB error during the comparison or the writes lets the close go ahead.
                e.Cancel = false;
            }

            GlobalVariableSet.SetSafetyStatus(GlobalVariableSet.WindowType.RealTimeGainAdjustmentWindow, true);
            // isClosing_ stays true only when the window will actually close.
            isClosing_ = !e.Cancel;
        }
        #endregion

        #region

        /// <summary>
        /// Closed処理インスタンスの解放
        /// </summary>
        private void WindowBase_Closed(object sender, EventArgs e)
        {
            // タイマインスタンスの解放
            if (null != usbCheckTimer_)
            {
                // Handlers are removed with new delegate instances, which works because delegate
                // equality compares target and method.
                usbCheckTimer_.Stop();
                usbCheckTimer_.Tick -= new EventHandler(UsbCheckTimer_Tick);
            }
            if (null != refreshTimer)
            {
                refreshTimer.Stop();
                refreshTimer.Tick -= new EventHandler(refreshTimer_Tick);
            }

            // 管理ウィンドウのから自インスタンスを削除する
            WindowManager.Instance.RemoveManagedWindow(WindowManager.Types.RealTimeServoAdjustment, serialNumber_);

            // The FB method selection is saved after the window is unregistered.
            SaveAppConfig();
        }

        /// <summary>
        /// データ完全一致
        /// </summary>
        /// <returns></returns>
        public bool IsAllSameRAMAndEEPROM()
        {
            // Usb接続されていない場合、すぐに戻る。
            if (model_.IsUSBOpen == false)
            {
                // With no connection it reports no difference, so closing does not prompt on this
                // account; otherwise one mismatch among step items or ATLv rows 1 onward returns
                // false.
                return true;
            }

            foreach (RealTimeGainGroupItem item in dataSet_.ItemData)
            {
                // ステップ項目のブレ防止処理
                foreach (RealTimeServoStep step in item.StepList)
                {
                    foreach (RealTimeGainItem stepItem in step.ItemList)
                    {
                        if (!model_.IsSameRAMAndEEPROM(stepItem))
                        {
                            return false;
                        }
                    }
                }

                // ATLvアイテムのブレ防止処理
                List<RealTimeGainItem> atlvItem = item.ATLvList;
                // 0個目は表示テキストなので更新しない
                for (int nCnt = 1; nCnt < atlvItem.Count; nCnt++)
                {
                    RealTimeGainItem trgItem = atlvItem[nCnt];
                    if (!model_.IsSameRAMAndEEPROM(trgItem))
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// obj -> String
        /// </summary>
        /// <param name="obj">オブジェクト</param>
        /// <returns>オブジェクトのToString()値</returns>
        private string ToStringObject(object obj)
        {
            if (null == obj)
            {
                // null gives null rather than an empty string.
                return null;
            }

            return obj.ToString();
        }
        #endregion

        #region 設定ファイル関連
        /// <summary>
        /// STEP_COUNT and TAB_PARAMETER_COUNT size the control tables; ROW_n_INDEX and STEP_n_INDEX
        /// are n - 1, while STEP_n_TAB_INDEX is n because tab 0 is the ATLv tab.
        /// </summary>
        private const int TAB_ITEM_COUNT = 5;
        private const int STEP_COUNT = 4;
        private const int TAB_PARAMETER_COUNT = 8;
        private const int GAIN_0_INDEX = 0;
        private const int ATLV_TAB_INDEX = 0;
        private const int STEP_1_TAB_INDEX = 1;
        private const int STEP_2_TAB_INDEX = 2;
        private const int STEP_3_TAB_INDEX = 3;
        private const int STEP_4_TAB_INDEX = 4;
        private const int STEP_1_INDEX = 0;
        private const int STEP_2_INDEX = 1;
        private const int STEP_3_INDEX = 2;
        private const int ROW_1_INDEX = 0;
        private const int ROW_2_INDEX = 1;
        private const int ROW_3_INDEX = 2;
        private const int ROW_4_INDEX = 3;
        private const int ROW_5_INDEX = 4;
        private const int ROW_6_INDEX = 5;
        private const int ROW_7_INDEX = 6;
        private const int ROW_8_INDEX = 7;
        /// <summary>
        /// Added to the EEPROM device number in GetParameterItem to get the RAM address: number 100
        /// of some type gives RAM number 5100 of the same type.
        /// </summary>
        private const int VPH_EEPROM_TO_RAM_OFFSET = 5000;

        private const string XML_TAG_GROUP = "group";
        private const string XML_TAG_STEP = "step";
        private const string XML_TAG_PARAMETER = "parameter";
        private const string XML_TAG_AUTO_TUNING_LEVEL = "auto_tuning_level";
        private const string XML_TAG_FB_FILTER_SETTING = "fb_filter_setting";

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



        /// <summary>
        /// Separator for the candidate attribute, split in GetParameterItem.
        /// </summary>
        private const char PIPE = '|';

        /// <summary>設定ファイル読み込み</summary>
        private void ReadSettingFile()
        {
            GlobalVariableSet global = GlobalVariableSet.Instance;
            string seriesType = global.GetValue(GlobalVariableSet.GlobalKeys.deviceSeriesType) as string;
            string motorCls = global.GetValue(GlobalVariableSet.GlobalKeys.MotorClassification) as string;

            // Each group element becomes one RealTimeGainGroupItem with its caption and the lists
            // from ReadStepNodes, in document order, which is also the gain combo order.
            XmlDocument document = XmlDocuments.GetXmlDocument(FileName);
            XmlNodeList groupNodes = document.GetElementsByTagName(XML_TAG_GROUP);
            List<RealTimeGainGroupItem> items = new List<RealTimeGainGroupItem>(groupNodes.Count);
            foreach (XmlNode node in groupNodes)
            {
                XmlAttributeCollection attributes = node.Attributes;
                // 共通項目
                RealTimeGainGroupItem item = new RealTimeGainGroupItem();

                foreach (XmlAttribute attr in attributes)
                {
                    // 共通のキャプションはtagでは選ばないようにしています。
                    if (attr.Name == XML_ATTRIBUTE_CAPTION)
                    {
                        item.Caption = LanguageXmlSettings.getTranslatedValue(attr);
                    }
                }

                // ステップ生成のために仮で確保
                List<RealTimeServoStep> stepList = new List<RealTimeServoStep>();
                List<RealTimeGainItem> atlvList = new List<RealTimeGainItem>();
                // 子ノード解析
                ReadStepNodes(node, out stepList, out atlvList);
                item.ATLvList = atlvList;
                item.StepList = stepList;
                items.Add(item);
            }
            dataSet_.ItemData = items;

            // FBフィルター設定の読み込み
            XmlNodeList fbFilterSettingNodes = document.GetElementsByTagName(XML_TAG_FB_FILTER_SETTING);

            // Only the first fb_filter_setting element is read; without one, FBFiliterSettingItem
            // keeps whatever the data set already holds.
            if (0 < fbFilterSettingNodes.Count)
            {
                dataSet_.FBFiliterSettingItem = model_.ReadFBFilterSettingData(fbFilterSettingNodes[0]);
            }
        }

        /// <summary>
        /// StepXとATLv列を加えたノードリストを返す
        /// </summary>
        /// <param name="node">対象データセットのゲインノードデータ</param>
        /// <param name="stepList">基本となるStepXのリスト</param>
        /// <param name="atlvList">基本となるATLvのリスト</param>
        private void ReadStepNodes(XmlNode node, out List<RealTimeServoStep> stepList, out List<RealTimeGainItem> atlvList)
        {
            // Each child becomes a step through the model; a child with step number 0 supplies the
            // ATLv list (a later one replaces an earlier one), and every other child is appended
            // as a step in document order, which sets the step tab order.
            stepList = new List<RealTimeServoStep>();
            atlvList = new List<RealTimeGainItem>();
            foreach (XmlNode child in node.ChildNodes)
            {
                //　基本情報を下に
                RealTimeServoStep step = model_.GetInitRealTimeServoStep(child);

                // 読み込み
                List<RealTimeGainItem> items = ReadStepChildNodes(child);

                // No.0をATLvのリストに
                // それ以外をStepXのリストに
                if (step.No == 0)
                {
                    atlvList = items;
                }
                else
                {
                    step.ItemList = items;
                    stepList.Add(step);
                }
            }
        }

        /// <summary>
        /// テーブル読み込み処理
        /// </summary>
        /// <param name="node">ノード情報</param>
        /// <returns>読み込み結果</returns>
        private List<RealTimeGainItem> ReadStepChildNodes(XmlNode node)
        {
            List<RealTimeGainItem> items = new List<RealTimeGainItem>();
            // Each child node adds exactly one item, so an item's position in the list is its row
            // on screen.
            foreach (XmlNode child in node.ChildNodes)
            {
                RealTimeGainItem itemData = ReadStepChildNode(child);
                items.Add(itemData);
            }
            return items;
        }

        /// <summary>
        /// ステップの子ノードの読み込みを行う。
        /// </summary>
        /// <param name="node">対象ノード</param>
        /// <returns>読み込み結果</returns>
        private RealTimeGainItem ReadStepChildNode(XmlNode node)
        {
            // Any element name other than parameter or auto_tuning_level keeps this default item,
            // so row positions still line up.
            RealTimeGainItem gainItem = new RealTimeGainItem();

            string name = node.Name;

            if (name == XML_TAG_PARAMETER)
            {
                gainItem = ReadParameterNode(node);
            }
            else if (name == XML_TAG_AUTO_TUNING_LEVEL)
            {
                gainItem = ReadAutoTuningLevelSettingData(gainItem, node);
            }

            return gainItem;
        }

        /// <summary>
        /// Parameterノードの読み込みを行う。
        /// </summary>
        /// <param name="node">対象ノード</param>
        /// <returns>読み込み結果</returns>
        private RealTimeGainItem ReadParameterNode(XmlNode node)
        {
            // Series and motor class come from the global set, and the item's parameter number and
            // start position pick the node in the parameter settings.
            RealTimeGainItem gainItem = model_.GetInitRealTimeGainItem (node);
            GlobalVariableSet global = GlobalVariableSet.Instance;
            string seriesType = global.GetValue(GlobalVariableSet.GlobalKeys.deviceSeriesType) as string;
            string motorCls = global.GetValue(GlobalVariableSet.GlobalKeys.MotorClassification) as string;
            gainItem = GetParameterItem(gainItem, seriesType, motorCls,
                gainItem.ParameterNo, gainItem.StartPos);
            return gainItem;
        }

        /// <summary>
        /// ゲインアイテム情報を取得する
        /// </summary>
        /// <param name="item">ゲインアイテム情報</param>
        /// <param name="deviceSeries">対象箇所のデバイスの系列</param>
        /// <param name="motorCls">対象箇所のモーター区分</param>
        /// <param name="parameterNo">対象箇所のパラメータNo</param>
        /// <param name="startPos">対象箇所のパラメータの先頭桁</param>
        /// <returns>パラメータ設定情報にあるゲインアイテム情報</returns>
        private RealTimeGainItem GetParameterItem(RealTimeGainItem item, string deviceSeries, string motorCls, string parameterNo, int startPos)
        {
            // When no node is found the item is returned unchanged; numeric attributes replace
            // values only when present and parseable as double, so an empty or bad value keeps the
            // earlier one.
            XmlNode node = ParameterSettingWindow.GetParameterNode(deviceSeries, motorCls, parameterNo, null, null, startPos.ToString());

            double val = 0.0;
            string valStr = "";
            if (null != node)
            {
                // 最小値
                valStr = LanguageXmlSettings.getTranslatedValue(node.Attributes[XML_ATTRIBUTE_MIN_VALUE]);
                if (!String.IsNullOrEmpty(valStr) && double.TryParse(valStr, out val))
                {
                    item.MinValue = val;
                }
                // 最大値
                valStr = LanguageXmlSettings.getTranslatedValue(node.Attributes[XML_ATTRIBUTE_MAX_VALUE]);
                if (!String.IsNullOrEmpty(valStr) && double.TryParse(valStr, out val))
                {
                    item.MaxValue = val;
                }
                // デバイスアドレス
                item.DeviceNo = LanguageXmlSettings.getTranslatedValue(node.Attributes[XML_ATTRIBUTE_DEVICE_NO]);

                // VPH専用の処理
                Usb.Usb.DeviceTypes deviceType = Usb.Usb.DeviceTypes.POSITION;
                int eepromDevice = 0;
                Usb.Usb.SplitDeviceCode(item.DeviceNo, out deviceType, out eepromDevice);
                eepromDevice += VPH_EEPROM_TO_RAM_OFFSET;
                // The RAM address keeps the device type and adds VPH_EEPROM_TO_RAM_OFFSET to the
                // number parsed from device_no.
                item.Ram_device_no = Usb.Usb.DeviceString(deviceType, eepromDevice);

                // 単位
                item.Unit = LanguageXmlSettings.getTranslatedValue(node.Attributes[XML_ATTRIBUTE_UNIT]);
                // 精度
                valStr = LanguageXmlSettings.getTranslatedValue(node.Attributes[XML_ATTRIBUTE_PRECISION]);
                if (!String.IsNullOrEmpty(valStr) && double.TryParse(valStr, out val))
                {
                    item.Precision = val;
                }
                // デフォルト値
                valStr = LanguageXmlSettings.getTranslatedValue(node.Attributes[XML_ATTRIBUTE_INIT_VALUE]);
                if (!String.IsNullOrEmpty(valStr) && double.TryParse(valStr, out val))
                {
                    item.Init_value = val;
                }
                // 拡張精密度
                valStr = LanguageXmlSettings.getTranslatedValue(node.Attributes[XML_ATTRIBUTE_REF_PRECISION]);
                if (!String.IsNullOrEmpty(valStr))
                {
                    // ref_precision names another parameter whose node is read into ParamData, and
                    // HasRefPrecision makes SetSpinBoxParameters scale the limits by the
                    // precision.
                    item.ParamData = GetRefPrecisionData(deviceSeries, motorCls, valStr, startPos);
                    item.HasRefPrecision = true;
                }
                // 候補値
                valStr = LanguageXmlSettings.getTranslatedValue(node.Attributes[XML_ATTRIBUTE_CANDIDATE]);
                // Candidates are split on '|', so "A|B|C" gives three entries in that order.
                List<String> candidate = new List<string>(valStr.Split(PIPE));
                item.Candidate = candidate;
                // 候補値指定値
                valStr = LanguageXmlSettings.getTranslatedValue(node.Attributes[XML_ATTRIBUTE_CANDIDATE_VALUE]);
                item.CandidateValue = valStr;

            }
            return item;
        }

        /// <summary>
        /// 拡張精密度情報用のパラメータ情報を取得する
        /// </summary>
        /// <param name="deviceSeries">対象箇所のデバイスの系列</param>
        /// <param name="motorCls">対象箇所のモーター区分</param>
        /// <param name="refPricision">対象箇所の拡張精度用パラメータNo</param>
        /// <param name="startPos">対象箇所のパラメータの先頭桁</param>
        /// <returns>パラメータ設定情報</returns>
        private ParameterSettingFile.ParameterNodeData GetRefPrecisionData(string deviceSeries, string motorCls, string refPricision, int startPos)
        {
            XmlNode node = ParameterSettingWindow.GetParameterNode(deviceSeries, motorCls, refPricision, null, null, startPos.ToString());
            return model_.ConvertNodeToData(node);
        }

        /// <summary>
        /// ATLvノードの読み込みを行う。
        /// </summary>
        /// <param name="node">対象ノード</param>
        /// <returns>読み込み結果</returns>
        private RealTimeGainItem ReadAutoTuningLevelSettingData(RealTimeGainItem gainItem, XmlNode node)
        {
            // An auto_tuning_level element uses the same address for EEPROM and RAM and gets the
            // widest double range, so limits do not constrain it; an empty device_no leaves the
            // defaults.
            foreach (XmlAttribute attr in node.Attributes)
            {
                if (attr.Name == XML_ATTRIBUTE_DEVICE_NO) // デバイスのアドレス
                {
                    string str = LanguageXmlSettings.getTranslatedValue(attr);
                    if (!String.IsNullOrEmpty(str))
                    {
                        gainItem.DeviceNo = str;
                        gainItem.Ram_device_no = str;
                        gainItem.MaxValue = double.MaxValue;
                        gainItem.MinValue = double.MinValue;
                    }
                }
                else if (attr.Name == XML_ATTRIBUTE_CAPTION)
                {
                    string str = LanguageXmlSettings.getTranslatedValue(attr);
                    gainItem.Caption = str;
                }
            }

            return gainItem;
        }

        /// <summary>
        /// ツールチップ説明情報更新
        /// </summary>
        /// <param name="path">ファイルパス</param>
        private void UpdateTooltip(string path)
        {
            XmlDocument document = XmlDocuments.GetXmlDocument(path);
            XmlNodeList nodes = document.SelectNodes("window_info/controls/item");

            foreach (XmlNode node in nodes)
            {
                // Errors are caught per item, so one bad tooltip entry does not stop the rest.
                try
                {
                    string val = "";
                    string name = LanguageXmlSettings.getTranslatedValue(node.Attributes["name"]);
                    if (LanguageXmlSettings.GetTargetAttributeValue(node, "tooltip", out val))
                    {
                        SetTooltips(name, val);
                    }
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Auto Tuning Level設定ファイルの読み込み処理。
        /// 操作のために値を取得後処理し、戻すようにデータを直接持つようにしました。
        /// </summary>
        private void ReadAutoTuningLevelSettingFile()
        {
            try
            {
                // atlList_ gets an empty list first; if Load throws ZalroRoException, the message
                // for its key is shown and setup continues with whatever atlList_ then holds.
                atlList_ = new List<AutoTuningLevelSettingFile.ItemStruct>();
                new AutoTuningLevelSettingFile().Load(FileName, out atlList_);
            }
            catch (ZalroRo.Common.Utility.ZalroRoException e)
            {
                MessageBox.Show(
                    LanguageXmlSettings.getValue(e.MessageKey),
                    MESSAGE_TITLE,
                    MessageBoxButton.OK,
                    MessageBoxImage.Error);
            }

            // One -1 per ATLv row keeps levelData the same length as atlList_.
            for (int nCnt = 0; nCnt < atlList_.Count; nCnt++)
            {
                levelData.Add(-1);
            }

        }
        /// <summary>
        /// 設定保存
        /// </summary>
        private void SaveAppConfig()
        {
            // FB設定選択値を保存
            if (Settings.ContainsName("FBFilterSetting"))
            {
                // Only an existing key is updated; the settings are saved either way.
                Settings.SetValue("FBFilterSetting", fbFilterSettingComboBox.SelectedIndex, false);
            }

            Settings.Save();
        }
        
        /// <summary>
        /// 設定読み込み
        /// </summary>
        private void LoadAppConfig()
        {
            int setSelIndex = 0;

            // FB設定選択値を読み込み
            if (Settings.ContainsName("FBFilterSetting"))
            {
                // A stored index outside the combo's range falls back to 0, e.g. 5 with three
                // items selects index 0.
                int selIndex = (int)(Settings.GetValue("FBFilterSetting"));
                if (0 <= selIndex && selIndex < fbFilterSettingComboBox.Items.Count)
                {
                    setSelIndex = selIndex;
                }
            }

            fbFilterSettingComboBox.SelectedIndex = setSelIndex;
        }
        #endregion

        #region プライベートメソッド
        /// <summary>
        /// スピンボックス要素からパラメータ行の対応する行インデックス取得
        /// </summary>
        /// <param name="ctr">スピンボックス要素</param>
        /// <param name="row">ステップのパラメータ表示におけるパラメータ行(行インデックス)</param>
        /// <returns>スピンボックスの行が取得できたら真</returns>
        private bool GetParameterRow(Controls.SpinBoxUserControl ctr, out int row)
        {
            bool valid = true;
            row = 0;
            // The row is the last digit of the control name minus one; ATLv spin boxes 0_5, 0_6
            // and 0_8 are included. Any unlisted name returns false with row 0, which callers
            // treat as no change.
            switch (ctr.Name)
            {
                case "userControl1_1":
                case "userControl2_1":
                case "userControl3_1":
                case "userControl4_1":
                    {
                        row = ROW_1_INDEX;
                        break;
                    }
                case "userControl1_2":
                case "userControl2_2":
                case "userControl3_2":
                case "userControl4_2":
                    {
                        row = ROW_2_INDEX;
                        break;
                    }
                case "userControl1_3":
                case "userControl2_3":
                case "userControl3_3":
                case "userControl4_3":
                    {
                        row = ROW_3_INDEX;
                        break;
                    }
                case "userControl1_4":
                case "userControl2_4":
                case "userControl3_4":
                case "userControl4_4":
                    {
                        row = ROW_4_INDEX;
                        break;
                    }
                case "userControl0_5":
                case "userControl1_5":
                case "userControl2_5":
                case "userControl3_5":
                case "userControl4_5":
                    {
                        row = ROW_5_INDEX;
                        break;
                    }
                case "userControl0_6":
                case "userControl1_6":
                case "userControl2_6":
                case "userControl3_6":
                case "userControl4_6":
                    {
                        row = ROW_6_INDEX;
                        break;
                    }
                case "userControl1_7":
                case "userControl2_7":
                case "userControl3_7":
                case "userControl4_7":
                    {
                        row = ROW_7_INDEX;
                        break;
                    }
                case "userControl0_8":
                case "userControl1_8":
                case "userControl2_8":
                case "userControl3_8":
                case "userControl4_8":
                    {
                        row = ROW_8_INDEX;
                        break;
                    }
                default:
                    {
                        valid = false;
                        break;
                    }
            }
            return valid;
        }

        /// <summary>
        /// コンボボックスから行を取得する
        /// </summary>
        /// <param name="ctr">コンボボックス要素</param>
        /// <param name="row">ステップのパラメータ表示におけるパラメータ行(行インデックス)</param>
        /// <returns>コンボボックスの行が取得できたら真</returns>
        private bool GetComboBoxRow(ComboBox ctr, out int row)
        {
            bool valid = true;
            row = 0;
            switch (ctr.Name)
            {
                // Step2 5行目
                case "combobox2_5":
                    {
                        // These are the ROW_5_INDEX and ROW_6_INDEX values written out.
                        row = 4;
                        break;
                    }
                // Step2 6行目
                case "combobox2_6":
                    {
                        row = 5;
                        break;
                    }
                default:
                    {
                        valid = false;
                        break;
                    }
            }
            return valid;
        }

        /// <summary>
        /// RAM間でソースからターゲットに値をコピーする
        /// デバイスからの読み取りは触っていない箇所なので扱わない
        /// </summary>
        /// <param name="src">ソースとなる表示項目データ</param>
        /// <param name="trg">ターゲットとなる表示項目データ</param>
        private void SynchronizeRAM(RealTimeGainItem src, RealTimeGainItem trg)
        {
            // The model copies in RAM, then the target's data set value takes the source's held
            // value rather than a fresh read.
            model_.SynchronizeRAM(src, trg);
            dataSet_.SetItemDataDeviceValue(trg, src.DeviceValue);
        }

        /// <summary>
        /// STEP1から同じ位置のSTEP3へのチェック時処理
        /// </summary>
        /// <returns>同期に成功したら真。</returns>
        private bool SynchronizeStep1With3()
        {
            bool result = false;
            // With the connection closed nothing is copied and false is returned, which makes the
            // caller uncheck the box.
            if (CheckUsb())
            {
                int index = adjGainListComboBox.SelectedIndex;
                // ゲインのインデックスからSTEP項目群を取得する
                List<RealTimeServoStep> items = dataSet_.ItemData[index].StepList;

                RealTimeServoStep step1Items = items[0];
                RealTimeServoStep step3items = items[2];

                // コピーを行うのは、0～5の範囲の行、6, 7はコンボボックス項目
                for (int row = 0; row <= 5; row++)
                {
                    SynchronizeStep1With3(items, row);
                }
                result = true;
            }
            return result;
        }

        /// <summary>
        /// 一つ同期する
        /// </summary>
        /// <param name="stepList">操作しているステップ群</param>
        /// <param name="step">変更されたステップ</param>
        /// <param name="row">操作したパラメータ行</param>
        private bool SynchronizeStep1With3(List<RealTimeServoStep> stepList, int step, int row)
        {
            bool result = false;
            if (CheckUsb())
            {
                // Copies only when the edited step is Step1 and the row is 0 to 5; otherwise
                // nothing happens, though true is still returned while connected.
                if (step == 0 && 0 <= row && row <= 5)
                {
                    SynchronizeStep1With3(stepList, row);
                }
                result = true;
            }
            return result;
        }

        /// <summary>
        /// STEP1の指定行を同期する
        /// </summary>
        /// <param name="stepList">操作しているステップ群</param>
        /// <param name="row">変更された行</param>
        private void SynchronizeStep1With3(List<RealTimeServoStep> stepList, int row)
        {
            RealTimeGainItem step1item = stepList[0].ItemList[row];
            RealTimeGainItem step3item = stepList[2].ItemList[row];
            SynchronizeRAM(step1item, step3item);
        }

        /// <summary>
        /// ゲイン値の同期解除を画面とロジックの両方で行う
        /// </summary>
        /// <param name="step">操作したステップを確認する</param>
        /// <param name="row">操作したパラメータ行</param>
        private void ReleaseGainSynchronize(int step, int row)
        {
            // Only Step3 edits in rows 0 to 5 turn synchronization off, since those are the rows a
            // Step1 edit would overwrite.
            if (step == 2 && 0 <= row && row <= 5)
            {
                UnCheckGainSynchronizeCheckBox();
            }
        }

        /// <summary>
        /// ゲイン値の同期チェックの解除を画面とロジックの両方で行う
        /// </summary>
        private void UnCheckGainSynchronizeCheckBox()
        {
            // ゲイン値の同期チェックを解除する
            // これにより操作後のSTEP3値は同期されずにSTEP1値と異なる値表示となる
            gainSynchroCheckBox.IsChecked = false;
        }

        /// <summary>
        /// ゲイン変更回数の更新
        /// </summary>
        private void UpdateCurrentGainNo()
        {
            int selGainIndex = 0;

            try
            {
                string command = "";
                string returnCode = "";
                string editData = "";
                // The return code of the device status query is parsed as the gain number; on a
                // USB error the stored number becomes 0.
                devSt_.GetDeviceOperationStatus("C107", out command, out returnCode, out editData);
                selGainIndex = Int32.Parse(returnCode);
            }
            catch (UsbException)
            {
                // エラー表示はデータ更新タイマーでやるため、なにもしない。
            }

            dataSet_.CurrentGainNo = selGainIndex;
        }

        /// <summary>
        /// デバイスに保存されているFBフィルター設定方法を取得して選択する
        /// </summary>
        private void ReceiveFBFilterFromRom()
        {
            // A nonzero register value v selects combo index v - 1; 0 keeps the selection and only
            // reassigns the candidate list.
            int filterType = usb.ReadWordData(Usb.Usb.DeviceTypes.POSITION, 7518);
            if (filterType != 0)
            {
                fbFilterSettingComboBox.SelectedIndex = filterType - 1;
            }
            else
            {
                fbFilterSettingComboBox.ItemsSource = dataSet_.FBFiliterSettingItem.Candidate;
            }
        }

        /// <summary>
        /// 選択中のFBフィルター設定方法をデバイスに書き込む
        /// </summary>
        /// <returns></returns>
        private void WriteFBFilterToRom()
        {

            // The stored value is the selected FBFilterSetting's numeric value plus one, so a
            // setting whose value is 1 is stored as 2; ReceiveFBFilterFromRom subtracts one and
            // uses the result as a combo index.
            int fbFilterSetting = (int)GetSelectedFBFilterSetting() + 1;
            usb.WriteWordData(Usb.Usb.DeviceTypes.POSITION, 7518, fbFilterSetting);
        }

        /// <summary>
        /// 表示状態設定
        /// </summary>
        /// <param name="control">対象コントロール</param>
        /// <param name="visibility">表示状態</param>
        private void SetVisibility(FrameworkElement control, Visibility visibility)
        {
            if (null != control)
            {
                control.Visibility = visibility;
            }
        }

        /// <summary>
        /// テキストブロックの文字列設定
        /// </summary>
        /// <param name="textBlock">対象テキストブロック</param>
        /// <param name="text">表示文字列</param>
        private void SetTextBlock(TextBlock textBlock, string text)
        {
            if (null != textBlock)
            {
                textBlock.Text = text;
            }
        }

        /// <summary>
        /// コンボボックスの候補値設定
        /// </summary>
        /// <param name="comboBox">対象コンボボックス</param>
        /// <param name="item">ゲインアイテム情報</param>
        private void SetComboBoxItems(ComboBox comboBox, RealTimeGainItem item)
        {
            if (null != comboBox)
            {
                comboBox.ItemsSource = item.Candidate;
            }
        }

        /// <summary>
        /// エラーメッセージ表示
        /// </summary>
        /// <param name="message">メッセージ</param>
        private void ShowErrorMessage(string message)
        {
            MessageBox.Show(message, MESSAGE_TITLE, MessageBoxButton.OK, MessageBoxImage.Error);
        }

        #endregion

        #region 列挙型
        /// <summary>
        /// モード定義
        /// </summary>
        private enum SelectTypes_VPH : int
        {
            GAIN0 = 0,
            GAIN1,
            GAIN2,
            GAIN3
        }
        /// <summary>
        /// モード定義
        /// </summary>
        private enum SelectTypes_VPS : int
        {
            PP00 = 0,
            PP01,
        }
        #endregion
    }
}
