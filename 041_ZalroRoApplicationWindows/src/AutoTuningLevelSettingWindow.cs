/*
 * Lets the user step the gain of a connected device up or down over USB and shows the current
 * level, using item definitions parsed from an XML settings file. The series string from the
 * global store decides which of three item lists is filled, whether reads and writes are word or
 * long width, and what happens on update and close. The constructor checks for a single instance
 * and gets the USB object and file path, OnInitialized parses the file through readSettingFile and
 * fills the combo box, and window_Loaded creates the refresh timer and registers the window. A
 * non-negative GainSelection lets OnDataChanged check the selected item's running flag, show its
 * value and start the 100 ms poll, and the up and down buttons write fixed values to the device.
 * For VPS and VPH, levelData holds, per item, the level seen before the first change, with -1
 * meaning nothing to restore; Update clears entries, and closing either writes them back or
 * commits them.
 */
namespace ZalroRo.Application.Windows {
    using System;
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Threading;
    using System.Xml;
    using ZalroRo.Application.Data;
    using ZalroRo.Application.Usb;
    using ZalroRo.Application.Windows;
    using ZalroRo.Application.Windows.ViewModel;
    using ZalroRo.Common.Data;
    using ZalroRo.Common.Xml;
    using ZalroRo.Application.Xml;

    /// <summary>
    /// 自動応答調整ゲイン設定ウィンドウ
    /// </summary>
    public partial class AutoTuningLevelSettingWindow : WindowBase {

        #region データメンバ

        //// 自動応答調整ゲイン設定ウィンドウ 定数　########################

        // 機種名
        private const string VC2_STR = "VC2";
        /// <summary>
        /// Each series string is compared with the global Series value, and each one selects its
        /// own item list, its USB word width and its closing behaviour.
        /// </summary>
        private const string VPS_STR = "VPS";
        private const string VPH_STR = "VPH";

        // 参照するXMLファイル
        private readonly string SETTING_FILE = "";

        // 対象機種
        private string series;

        // 起動時にバージョンチェックを行ったか
        private bool initUsbStatus;

        // 設定の種別（VC2）
        private enum SelectTypes_VC2 { Normal = 0, GSEL1 = 1, GSEL2 = 2, GSEL3 = 3 }

        // 設定の種別（VPH）
        private enum SelectTypes_VPH { GAIN0 = 0, GAIN1 = 1, GAIN2 = 2, GAIN3 = 3 }

        // 設定の種別（VPS）
        private enum SelectTypes_VPS { PP00 = 0, PP01 = 1 }

        // 構造体（ゲインの設定情報を定義します）
        private struct ItemStruct {
            /// <summary>
            /// One instance is built per &lt;item&gt; element of the settings file. Every device
            /// pair below is a memory type plus an index, both produced by Usb.SplitDeviceCode.
            /// gainLevel, parameterNo and caption must be non-empty or loading fails.
            /// </summary>
            public string gainLevel; // ゲインを指定する
            public string parameterNo; // パラメーターNo。
            public string caption; // コンボボックスに表示する項目。
            /// <summary>
            /// SettingParameterValue reads the level device for display. For VPS and VPH, the
            /// remembered level is also written back here on close to undo uncommitted changes.
            /// </summary>
            public ZalroRo.Application.Usb.Usb.DeviceTypes deviceTypeLevel; // 現在のゲイン値を読出し
            public int deviceNoLevel;
            /// <summary>
            /// Each up or down press writes upValue or downValue to the setting device. The value
            /// is written as is and is not added to the current level, so the device decides what
            /// the number means.
            /// </summary>
            public ZalroRo.Application.Usb.Usb.DeviceTypes deviceTypeSetting; // ゲイン調整値を書き込むデバイス
            public int deviceNoSetting;
            /// <summary>
            /// Plain integers parsed from up_value and down_value; any non-numeric text rejects the
            /// whole file.
            /// </summary>
            public int upValue; // ゲイン調整 上
            public int downValue; // ゲイン調整 下
            /// <summary>
            /// When this device reads zero, adjustment is refused and the running error is shown.
            /// The check runs on item selection and before every up or down press.
            /// </summary>
            public ZalroRo.Application.Usb.Usb.DeviceTypes deviceTypeAtCheck; // 自己診断・自動応答調整の実行中チェック用
            public int deviceNoAtCheck;
            /// <summary>
            /// For VPS and VPH, runValue is written here when an item is selected and before each
            /// closing comparison, and updateValue is written here to commit. VPH then polls this
            /// device until it reads zero. These fields stay at their defaults for VC2.
            /// </summary>
            public ZalroRo.Application.Usb.Usb.DeviceTypes deviceTypeRun; // ゲイン調整調整後更新する操作（走行）
            public int deviceNoRun;
            public int runValue;
            public int updateValue; // ゲイン調整調整後更新する操作（更新）
            /// <summary>
            /// On close, restoreValue is written here after the level has been reverted, but only
            /// while the connection is open.
            /// </summary>
            public ZalroRo.Application.Usb.Usb.DeviceTypes deviceTypeRestore; // 閉じる操作があった場合に実行する
            public int deviceNoRestore;
            public int restoreValue;
            /// <summary>
            /// Taken from the optional enable_version attribute and left at 0 when the attribute is
            /// absent or not numeric. Only VC2 uses it, both to filter items at load time and in
            /// the deferred check on button presses.
            /// </summary>
            public int enableVersion; //使用可能バージョン
        }

        // 構造体（ゲインの設定情報を定義します）下記のコンボボックス用
        readonly List<ItemStruct> Items_VC2 = new List<ItemStruct>();
        /// <summary>
        /// Only the list that matches series is filled. The combo box entries are added in list
        /// order, so GainSelection indexes straight into the list, and for VPS/VPH into levelData
        /// as well.
        /// </summary>
        readonly List<ItemStruct> Items_VPS = new List<ItemStruct>();
        readonly List<ItemStruct> Items_VPH = new List<ItemStruct>();

        // global領域
        GlobalVariableSet global = GlobalVariableSet.Instance;

        //初期化値でないレベル値が格納される
        List<int> levelData = new List<int>();

        // 値変更処理の再入を変数で制御する
        bool onDataChangeEnable = true;

        /// <summary>動作時間間隔</summary>
        private const int REFRESH_INTERVAL = 100;

        #endregion

        #region 新MVVM
        #region シングルトンウィンドウチェック用メッセージ
        /// <summary>
        /// These message texts are looked up once per window instance, from the language settings,
        /// when the field initialisers run.
        /// </summary>
        private readonly string MESSAGE_WINDOW_CHECK_TITLE = LanguageXmlSettings.getValue("autoTuningLevelSettingTitle");
        #endregion
        private readonly string MESSAGE_OPENED_AUTOMATIC_RESPONSE = LanguageXmlSettings.getValue("commonCantUseForOpenedAutomaticResponseAdjustmentWindow");
        private readonly string MESSAGE_OPENED_SELF_DIAG = LanguageXmlSettings.getValue("commonCantUseForOpenedSelfDiagWindow");
        private readonly string SOFTWARE_NAME = LanguageXmlSettings.getValue("softwereNameInfomation");
        private readonly string MESSAGE_USB_CONNECT_ERROR = LanguageXmlSettings.getValue("commonUsbAccessError");
        private readonly string MESSAGE_AUTOTUNIMG_ACTION_ERROR_VC2 = LanguageXmlSettings.getValue("autoTuningOperateError");
        private readonly string MESSAGE_AUTOTUNIMG_ACTION_ERROR = LanguageXmlSettings.getValue("autoTuningLevelSettingOperateError");
        private readonly string MESSAGE_UPDATE = LanguageXmlSettings.getValue("autoTuningLevelSettingUpdateMessage");

        // PP制御設定ファイルに相違あり
        private readonly string MESSAGE_SETTING_FILE_ERROR = LanguageXmlSettings.getValue("commonControlSettingFileError");
        private readonly string MESSAGE_SETTING_FILE_ERROR_CRITICAL = LanguageXmlSettings.getValue("commonNoRequiredItemSettingFileError");
        private readonly string BULKDATA_SENDRECEIVE = LanguageXmlSettings.getValue("commonCantUseForOpenedBulkDataSendReceive");
        private readonly string COMMON_DIFF_SERIES_ERROR = LanguageXmlSettings.getValue("commonDifferentSeriesError");
        private readonly string FUNCTION_LIMIT_ERROR = LanguageXmlSettings.getValue("functionLimitationError");
        #region タイマー
        /// <summary>
        /// Created in window_Loaded, so it is null before the window loads. It is started only by
        /// OnDataChanged for an item that is not running, and stopped on USB errors, on a running
        /// item and on close.
        /// </summary>
        private DispatcherTimer refreshTimer;
        #endregion
        #endregion

        private readonly string MESSAGE_CHANGE_CONFIRMATION = LanguageXmlSettings.getValue("autoTuningLevelSettingChangedConfirmationMessage"); // 変更することを確認する
        /// <summary>
        /// Stays null if the constructor returns early. Show then refuses to display the window,
        /// and comboBox_SelectionChanged ignores events.
        /// </summary>
        private Usb usb;

        #region コンストラクタ
        /// <summary>
        ///AutoTunningLevelSettingWindowのコンストラクタ
        /// </summary>
        public AutoTuningLevelSettingWindow() {
            // VPH is the fallback series when the global store holds no string value for Series.
            series = VPH_STR;
            if(global.Contains(GlobalVariableSet.GlobalKeys.Series) && global.GetValueType(GlobalVariableSet.GlobalKeys.Series) == typeof(string)) {
                series = global.GetValue(GlobalVariableSet.GlobalKeys.Series) as string;
            }
            // Cleared before the guards, so that any early return below leaves the window
            // unshowable through this class's Show.
            usb = null;
            #region 新MVVM
            #region シングルトンウィンドウチェック
            // If another instance of this window is already open, it is brought to the front and
            // this one closes before InitializeComponent runs, so no settings are loaded.
            WindowBase win = GetWindowByType(typeof(AutoTuningLevelSettingWindow), this);
            if(win != null) {
                win.Activate();
                this.Close();
                return;
            } else {
                // A non-empty result means a conflicting window is open for this series; an empty
                // string lets construction continue.
                String errorMessage = GetMessageAlreadyOpend(this, series);
                if(errorMessage != "") {
                    MessageBox.Show(errorMessage, SOFTWARE_NAME, MessageBoxButton.OK, MessageBoxImage.Error);
                    this.Close();
                    return;
                }
            }
            #endregion
            #endregion

            #region 他ファイル安全書き込み確認
            // Construction is refused while the bulk data send/receive window reports an unsafe
            // state.
            if(!(GlobalVariableSet.GetSafetyStatus(GlobalVariableSet.WindowType.BulkDataSendRecv))) {
                MessageBox.Show(BULKDATA_SENDRECEIVE, SOFTWARE_NAME, MessageBoxButton.OK, MessageBoxImage.Error);
                this.Close();
                return;
            }
            #endregion

            // USB通信用オブジェクト取得
            usb = Usb.GetUsbObjet();
            // The readonly field may still be assigned in the constructor. It must be set before
            // InitializeComponent, because WPF raises OnInitialized during that call and
            // OnInitialized parses this path.
            SETTING_FILE = this.getSettingsFile();
            this.InitializeComponent();
        }
        #endregion

        #region 読み込み時の処理
        /// <summary>
        /// 設定ファイルのパースと設定情報取得
        /// </summary>
        /// <param name="nodeList">項目のルートエレメント</param>
        /// <returns>成否</returns>
        private bool readSettingFile(XmlNodeList nodeList) {

            // The display version string is turned into an integer by lowercasing it, removing
            // "ver " and removing dots. For example, "Ver 1.23" becomes "ver 1.23", then "1.23",
            // then "123", which parses to 123. int.Parse throws if other characters remain.
            int swVer = int.Parse((global.GetValue(GlobalVariableSet.GlobalKeys.DeviceVersion) as string).ToLower().Replace("ver ", "").Replace(".", ""));
            // ソフトウェアのバージョンチェック
            if(series == VC2_STR) {
                // For VC2, the version check is done now only if the device is connected and
                // reports the VC2600LED series type. In that case the string-derived value is
                // replaced by a number read from device memory, and initUsbStatus records that the
                // startup check took place.
                if(usb.IsOpen) {
                    // ＵＳＢ接続している状態で VC2600LED以降の場合はバージョンチェック
                    try {
                        if(usb.SeriesType(Usb.AccessModeCheck.DontAccess) == Usb.SeriesTypes.VC2600LED) {
                            swVer = usb.ReadLongData(Usb.DeviceTypes.DeviceD, 9032, Usb.AccessModeCheck.DontAccess);
                            initUsbStatus = true;
                        } else {
                            initUsbStatus = false;
                        }
                    } catch(Exception) {
                        // Any failure here defers the version check to the up and down button
                        // handlers, which retry it when initUsbStatus is false.
                        initUsbStatus = false;
                    }
                } else {
                    //接続していない場合はバージョンチェック無効状態とする
                    initUsbStatus = false;
                }
            } else {
                // VPS/VPHはバージョンチェック対象外
                initUsbStatus = true;
            }

            // Each <item> node yields at most one ItemStruct. The first invalid node ends the
            // whole parse with false, and the caller then closes the window, even though earlier
            // items may already have been added.
            foreach(XmlNode child in nodeList) {
                string gainlevel = "";
                string parameter_no = "";
                string caption = "";
                string device_no_level = "";
                string device_no_setting = "";
                string up_value = "";
                string down_value = "";
                string run_watching_device_no = "";
                // VPS/VPHのみ
                string run_device_no = "";
                string run_value = "";
                string update_value = "";
                string restore_device_no = "";
                string restore_value = "";
                // The "000" default parses to 0, so an item without enable_version passes the VC2
                // comparison for any non-negative software version.
                string enable_version = "000";

                // 機種デバイスのタイプと添え字
                ZalroRo.Application.Usb.Usb.DeviceTypes deviceTypeLevel = Usb.DeviceTypes.RcpMemory;
                // These defaults stay in place for any field a series does not parse, so VC2 items
                // keep RcpMemory/0 for their run and restore devices.
                int deviceNoLevel = 0;

                ZalroRo.Application.Usb.Usb.DeviceTypes deviceTypeSetting = Usb.DeviceTypes.RcpMemory;
                int deviceNoSetting = 0;

                // 速度パラメータの添え字
                int upValue = 0;
                int downValue = 0;

                // データチェック用デバイスのタイプと添え字
                ZalroRo.Application.Usb.Usb.DeviceTypes deviceTypeAtCheck = Usb.DeviceTypes.RcpMemory;
                int deviceNoAtCheck = 0;

                // 走行動作指示フラグのタイプと添え字
                ZalroRo.Application.Usb.Usb.DeviceTypes deviceTypeRun = Usb.DeviceTypes.RcpMemory;
                int deviceNoRun = 0;
                int runValue = 0;

                // 更新動作指示フラグのタイプと添え字
                int updateValue = 0;

                // フラグを初期化する動作指示フラグのタイプと添え字
                ZalroRo.Application.Usb.Usb.DeviceTypes deviceTypeRestore = Usb.DeviceTypes.RcpMemory;
                int deviceNoRestore = 0;
                int restoreValue = 0;

                int iEnableVersion = 0;

                // VC2/VPS/VPHすべて共通の設定情報を取得。XML解析エラー時のエラー
                try {
                    // Any exception while reading these attributes is treated as a missing
                    // required item. It shows the critical settings message and aborts loading.
                    gainlevel = LanguageXmlSettings.getTranslatedValue(child.Attributes["gain_level"]);
                    parameter_no = LanguageXmlSettings.getTranslatedValue(child.Attributes["parameter_no"]);
                    caption = LanguageXmlSettings.getTranslatedValue(child.Attributes["caption"]);
                    device_no_level = LanguageXmlSettings.getTranslatedValue(child.Attributes["device_no_level"]);
                    device_no_setting = LanguageXmlSettings.getTranslatedValue(child.Attributes["device_no_setting"]);
                    up_value = LanguageXmlSettings.getTranslatedValue(child.Attributes["up_value"]);
                    down_value = LanguageXmlSettings.getTranslatedValue(child.Attributes["down_value"]);
                    run_watching_device_no = LanguageXmlSettings.getTranslatedValue(child.Attributes["run_watching_device_no"]);

                    // VPS and VPH items need five more attributes, which describe the run, update
                    // and restore steps.
                    if(series == VPS_STR || series == VPH_STR) {
                        run_device_no = LanguageXmlSettings.getTranslatedValue(child.Attributes["run_device_no"]);
                        run_value = LanguageXmlSettings.getTranslatedValue(child.Attributes["run_value"]);
                        update_value = LanguageXmlSettings.getTranslatedValue(child.Attributes["update_value"]);
                        restore_device_no = LanguageXmlSettings.getTranslatedValue(child.Attributes["restore_device_no"]);
                        restore_value = LanguageXmlSettings.getTranslatedValue(child.Attributes["restore_value"]);
                    }
                } catch(Exception) {
                    MessageBox.Show(MESSAGE_SETTING_FILE_ERROR_CRITICAL, SOFTWARE_NAME, MessageBoxButton.OK, MessageBoxImage.Error);
                    return false;
                }

                // 使用可能バージョンは有っていなくてもよい項目なので個別に設定する
                foreach(XmlAttribute xmlAttribute in child.Attributes) {
                    if(xmlAttribute.Name == "enable_version") {
                        enable_version = LanguageXmlSettings.getTranslatedValue(xmlAttribute);
                    }
                }

                // 必須項目と数値のチェック
                bool hasError = false;
                // The checks run in a fixed order and stop at the first failure: the three strings
                // must be non-empty, the device codes must split into a type and an index, and the
                // numeric fields must parse as int.
                if(gainlevel == "") {
                    hasError = true;
                } else if(parameter_no == "") {
                    hasError = true;
                } else if(caption == "") {
                    hasError = true;
                } else if(!Usb.SplitDeviceCode(device_no_level, out deviceTypeLevel, out deviceNoLevel)) {
                    hasError = true;
                } else if(!Usb.SplitDeviceCode(device_no_setting, out deviceTypeSetting, out deviceNoSetting)) {
                    hasError = true;
                } else if(!int.TryParse(up_value, out upValue)) {
                    hasError = true;
                } else if(!int.TryParse(down_value, out downValue)) {
                    hasError = true;
                } else if(!Usb.SplitDeviceCode(run_watching_device_no, out deviceTypeAtCheck, out deviceNoAtCheck)) {
                    hasError = true;
                } else {
                    if(series == VPS_STR || series == VPH_STR) {
                        if(!Usb.SplitDeviceCode(run_device_no, out deviceTypeRun, out deviceNoRun)) {
                            hasError = true;
                        } else if(!int.TryParse(run_value, out runValue)) {
                            hasError = true;
                        } else if(!int.TryParse(update_value, out updateValue)) {
                            hasError = true;
                        } else if(!Usb.SplitDeviceCode(restore_device_no, out deviceTypeRestore, out deviceNoRestore)) {
                            hasError = true;
                        } else if(!int.TryParse(restore_value, out restoreValue)) {
                            hasError = true;
                        }
                    }
                }

                // A format problem shows a different message from the one for a missing attribute,
                // but both stop the load.
                if(hasError) {
                    MessageBox.Show(MESSAGE_SETTING_FILE_ERROR, SOFTWARE_NAME, MessageBoxButton.OK, MessageBoxImage.Error);
                    return false;
                }

                // The parse result is ignored; on failure the out value is 0, so an unreadable
                // version is treated as version 0.
                int.TryParse(enable_version, out iEnableVersion);

                // XMLから取得した情報を登録
                var item = new ItemStruct();
                item.gainLevel = gainlevel;
                item.parameterNo = parameter_no;
                item.caption = caption;
                item.deviceTypeLevel = deviceTypeLevel;
                item.deviceNoLevel = deviceNoLevel;
                item.deviceTypeSetting = deviceTypeSetting;
                item.deviceNoSetting = deviceNoSetting;
                item.upValue = upValue;
                item.downValue = downValue;
                item.deviceTypeAtCheck = deviceTypeAtCheck;
                item.deviceNoAtCheck = deviceNoAtCheck;
                item.deviceTypeRun = deviceTypeRun;
                item.deviceNoRun = deviceNoRun;
                item.runValue = runValue;
                item.updateValue = updateValue;
                item.deviceTypeRestore = deviceTypeRestore;
                item.deviceNoRestore = deviceNoRestore;
                item.restoreValue = restoreValue;
                item.enableVersion = iEnableVersion;

                // A VC2 item is added only if the software version is at least its enableVersion.
                // For example, with swVer 123 and enableVersion 200 the item is skipped, never
                // reaches the combo box, and later captions shift down one index. VPS and VPH
                // always add the item and append -1, which keeps levelData the same length as the
                // list.
                if(series == VC2_STR) {
                    if(swVer >= item.enableVersion) {
                        Items_VC2.Add(item);
                    }
                } else if(series == VPS_STR) {
                    Items_VPS.Add(item);
                    levelData.Add(-1);
                } else if(series == VPH_STR) {
                    Items_VPH.Add(item);
                    levelData.Add(-1);
                }
            }
            return true;
        }
        /// <summary>
        /// The timer is created and wired here but not started; only a successful selection in
        /// OnDataChanged starts it.
        /// </summary>
        private void window_Loaded(object sender, RoutedEventArgs e) {
            // 表示更新タイマー
            this.refreshTimer = new DispatcherTimer();
            this.refreshTimer.Interval = TimeSpan.FromMilliseconds(REFRESH_INTERVAL);
            this.refreshTimer.Tick += new EventHandler(this.refreshTimer_Tick);

            // 画面のDataContext作成
            AutoTuningLevelSettingDataSet data  = this.Data as AutoTuningLevelSettingDataSet;

            switch(series) {
                case VC2_STR:
                    // VC2 preselects the first item. VPS and VPH leave GainSelection at -1, so
                    // nothing is read until the user picks an item.
                    data.GainSelection = (int)SelectTypes_VC2.Normal;
                    break;
                case VPS_STR:
                    break;
                case VPH_STR:
                    break;
            }

            int serialNumber;
            // The serial number returned here is stored so that WindowBaseClosed can remove
            // exactly this registration.
            WindowManager.Instance.AddManagedWindow(WindowManager.Types.AutoTuningLevel, new WindowStatus(this), out serialNumber);
            this.serialNumber_ = serialNumber;
        }

        /// <summary>
        /// 表示更新タイマー
        /// </summary>
        private void refreshTimer_Tick(object sender, EventArgs e) {
            // Every tick re-reads the level device of the selected item and refreshes the display.
            // GainSelection is valid here because the timer starts only after a selection has been
            // handled.
            AutoTuningLevelSettingDataSet data  = this.Data as AutoTuningLevelSettingDataSet;
            try {
                switch(series) {
                    case VC2_STR:
                        this.SettingParameterValue(Items_VC2[data.GainSelection].deviceTypeLevel, Items_VC2[data.GainSelection].deviceNoLevel);
                        break;
                    case VPS_STR:
                        this.SettingParameterValue(Items_VPS[data.GainSelection].deviceTypeLevel, Items_VPS[data.GainSelection].deviceNoLevel);
                        break;
                    case VPH_STR:
                        this.SettingParameterValue(Items_VPH[data.GainSelection].deviceTypeLevel, Items_VPH[data.GainSelection].deviceNoLevel);
                        break;
                }
            } catch(UsbException) {
                // Stopping first keeps a lost connection from showing the same error box on every
                // tick.
                refreshTimer.Stop();
                MessageBox.Show(MESSAGE_USB_CONNECT_ERROR, SOFTWARE_NAME, MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }
        }

        #endregion


        #region ウィンドウを閉じる

        /// <summary>
        /// VPS silently reverts uncommitted levels. VPH compares with the device and asks whether
        /// to commit, revert or stay open. The safety status is false while these writes run and is
        /// set back to true after the base close handling.
        /// </summary>
        protected override void OnClosing(System.ComponentModel.CancelEventArgs e) {
            try {
                GlobalVariableSet.SetSafetyStatus(GlobalVariableSet.WindowType.AutoTuningLevelSettingWindow, false);
                if(this.refreshTimer != null) {
                    this.refreshTimer.Stop();
                }

                AutoTuningLevelSettingDataSet data    = this.Data as AutoTuningLevelSettingDataSet;
                // Each VPS item with a remembered level gets that level written back, followed by
                // its restore value, so changes not committed through Update are undone.
                if(series == VPS_STR) {
                    if(this.levelData.Count > 0) {
                        try {
                            // For example, with levelData [-1, 35] only item 1 is touched: 35 goes
                            // to its level device and then its restoreValue goes to its restore
                            // device.
                            for(int i = 0; i < levelData.Count; i++) {
                                if(this.levelData[i] != -1) {
                                    usb.WriteWordData(Items_VPS[i].deviceTypeLevel, Items_VPS[i].deviceNoLevel, levelData[i]);
                                    if(usb.IsOpen) {
                                        usb.WriteWordData(Items_VPS[i].deviceTypeRestore, Items_VPS[i].deviceNoRestore, Items_VPS[i].restoreValue);
                                    }
                                }
                            }
                        } catch(UsbException) {
                            MessageBox.Show(MESSAGE_USB_CONNECT_ERROR, SOFTWARE_NAME, MessageBoxButton.OK, MessageBoxImage.Error);
                        }
                    }
                } else if(series == VPH_STR) {
                    if(this.levelData.Count > 0) {
                        try {
                            // If every remembered level still matches the device, the window
                            // closes with no prompt and no writes.
                            if(!this.CompareLevelDataWithDevice()) {
                                // Yes commits every VPH item, No writes the remembered levels
                                // back, and Cancel keeps the window open.
                                MessageBoxResult result = MessageBox.Show(MESSAGE_CHANGE_CONFIRMATION, SOFTWARE_NAME, MessageBoxButton.YesNoCancel, MessageBoxImage.Warning);
                                if(result == MessageBoxResult.Yes) {
                                    // For each item, updateValue is written to the run device,
                                    // which is then polled until it reads zero. loopCount runs
                                    // from 0 to 10, so there are at most 11 reads with a 100 ms
                                    // sleep after each non-zero read, about 1.1 s per item. After
                                    // that the loop moves on whatever the device reports.
                                    for(int i = 0; i < Items_VPH.Count; i++) {
                                        int loopCount = 0;
                                        usb.WriteLongData(Items_VPH[i].deviceTypeRun, Items_VPH[i].deviceNoRun, Items_VPH[i].updateValue);
                                        do {
                                            if(usb.ReadLongData(Items_VPH[i].deviceTypeRun, Items_VPH[i].deviceNoRun) == 0) {
                                                break;
                                            }
                                            ++loopCount;
                                            System.Threading.Thread.Sleep(REFRESH_INTERVAL);
                                        } while(10 >= loopCount);
                                    }
                                } else if(result == MessageBoxResult.No) {
                                    for(int i = 0; i < levelData.Count; i++) {
                                        if(this.levelData[i] != -1) {
                                            usb.WriteLongData(Items_VPH[i].deviceTypeLevel, Items_VPH[i].deviceNoLevel, levelData[i]);
                                            if(usb.IsOpen) {
                                                usb.WriteLongData(Items_VPH[i].deviceTypeRestore, Items_VPH[i].deviceNoRestore, Items_VPH[i].restoreValue);
                                            }
                                        }
                                    }
                                } else {
                                    // Setting Cancel and returning before base.OnClosing keeps the
                                    // window open with its remembered levels intact.
                                    e.Cancel = true;
                                    return;
                                }
                            }
                        } catch(UsbException) {
                            MessageBox.Show(MESSAGE_USB_CONNECT_ERROR, SOFTWARE_NAME, MessageBoxButton.OK, MessageBoxImage.Error);
                        }
                    }
                }
                // The base close handling runs only after the write-back or commit has finished.
                base.OnClosing(e);
                GlobalVariableSet.SetSafetyStatus(GlobalVariableSet.WindowType.AutoTuningLevelSettingWindow, true);
            } catch {
            }
        }

        private void WindowBaseClosed(object sender, EventArgs e) {
            // Uses the serial number saved in window_Loaded to remove this window's registration
            // from the manager.
            WindowManager.Instance.RemoveManagedWindow(WindowManager.Types.AutoTuningLevel, this.serialNumber_);
        }

        /// <summary>
        /// デバイスの値とレベルデータのチェック
        /// </summary>
        /// <returns></returns>
        private bool CompareLevelDataWithDevice() {
            // For each item in turn, runValue is written to the run device, the code waits 1 ms,
            // and the level device is read back. The method returns false at the first remembered
            // level that differs from the device; entries of -1 are still triggered but never
            // compared. With an empty levelData it returns true.
            AutoTuningLevelSettingDataSet data = this.Data as AutoTuningLevelSettingDataSet;
            bool ret = true;
            if(levelData.Count > 0) {
                for(int i = 0; i < levelData.Count; i++) {
                    //チェック開始指示
                    usb.WriteLongData(Items_VPH[i].deviceTypeRun, Items_VPH[i].deviceNoRun, Items_VPH[i].runValue);
                    // A brief pause between triggering the run device and reading the level back.
                    System.Threading.Thread.Sleep(1);
                    //データ読み込み
                    int nowStatus = usb.ReadLongData(Items_VPH[i].deviceTypeLevel, Items_VPH[i].deviceNoLevel);
                    //比較
                    if((levelData[i] != -1) && (levelData[i] != nowStatus)) {
                        ret = false;
                        break;
                    }
                }
            }
            return ret;
        }

        #endregion

        #region 新MVVMのデータセット生成
        /// <summary>
        /// Supplies the data-set type that this window's Data is cast to in every handler.
        /// </summary>
        protected override DataSet CreateDataSetInstance() {
            return new AutoTuningLevelSettingDataSet();
        }
        #endregion
        #region 新MVVMの画面の初期化値を設定
        /// <summary>
        /// -1 means no item is selected; OnDataChanged ignores negative selections, so nothing
        /// touches the device until an item is chosen.
        /// </summary>
        protected override void InitializeDataSet(DataSet data) {
            (data as AutoTuningLevelSettingDataSet).GainSelection = -1;
            (data as AutoTuningLevelSettingDataSet).GainValue = 0;
        }
        #endregion

        #region 値の状態変更
        /// <summary>
        /// The flag blocks re-entry. Setting the combo box SelectedIndex below raises
        /// comboBox_SelectionChanged, which assigns GainSelection again and could call back into
        /// this handler.
        /// </summary>
        protected override void OnDataChanged(DataSet data, object chgVar) {
            if(!this.onDataChangeEnable) {
                return;
            } // 再入の排他処理

            AutoTuningLevelSettingDataSet autoTuningLevelSettingDataSet = this.Data as AutoTuningLevelSettingDataSet;
            if(autoTuningLevelSettingDataSet.GainSelection < 0) {
                return;
            }

            // Cleared for the duration of the sync and the USB work, and set back to true at the
            // end.
            this.onDataChangeEnable = false;

            // コンボボックスの選択を同期
            if(this.gainSelectionComboBox.SelectedIndex != autoTuningLevelSettingDataSet.GainSelection) {
                this.gainSelectionComboBox.SelectedIndex = autoTuningLevelSettingDataSet.GainSelection;
            }

            // Only the selected item is checked and displayed. VC2 reads its running flag as a
            // word, while VPS and VPH read it as a long.
            if(usb.IsOpen) {
                switch(this.series) {
                    case VC2_STR:
                        #region VC2処理
                        try {
                            // 自己診断・自動応答調整の実行中チェック
                            if(usb.ReadWordData(Items_VC2[autoTuningLevelSettingDataSet.GainSelection].deviceTypeAtCheck, Items_VC2[autoTuningLevelSettingDataSet.GainSelection].deviceNoAtCheck) == 0) {
                                refreshTimer.Stop();
                                MessageBox.Show(MESSAGE_AUTOTUNIMG_ACTION_ERROR_VC2, SOFTWARE_NAME, MessageBoxButton.OK, MessageBoxImage.Error);
                                this.SettingParameterValue(Items_VC2[autoTuningLevelSettingDataSet.GainSelection].deviceTypeLevel, Items_VC2[autoTuningLevelSettingDataSet.GainSelection].deviceNoLevel);
                            //自動応答調整中でなければ機能を使いタイマを動作させる
                            } else {
                                // The current level is shown before the timer starts, so the
                                // display is filled before the first 100 ms tick.
                                this.SettingParameterValue(Items_VC2[autoTuningLevelSettingDataSet.GainSelection].deviceTypeLevel, Items_VC2[autoTuningLevelSettingDataSet.GainSelection].deviceNoLevel);
                                refreshTimer.Start();
                            }
                        } catch(UsbException) {
                            refreshTimer.Stop();
                            MessageBox.Show(MESSAGE_USB_CONNECT_ERROR, SOFTWARE_NAME, MessageBoxButton.OK, MessageBoxImage.Error);
                            // Clearing the text also means a later up or down press finds no
                            // number to remember as the pre-change level.
                            this.settingValueTextBox.Text = "";
                        }
                        #endregion
                        break;
                    case VPS_STR:
                        #region VPS処理
                        try {
                            // 自己診断・自動応答調整の実行中チェック
                            if(usb.ReadLongData(Items_VPS[autoTuningLevelSettingDataSet.GainSelection].deviceTypeAtCheck, Items_VPS[autoTuningLevelSettingDataSet.GainSelection].deviceNoAtCheck) == 0) {
                                refreshTimer.Stop();
                                MessageBox.Show(MESSAGE_AUTOTUNIMG_ACTION_ERROR, SOFTWARE_NAME, MessageBoxButton.OK, MessageBoxImage.Error);
                                this.settingValueTextBox.Text = "";
                                this.gainAdjustmentUpButton.IsEnabled = false;
                                this.gainAdjustmentDownButton.IsEnabled = false;
                                this.UpdateButton.IsEnabled = false;
                            //自動応答調整中でなければ機能を使いタイマを動作させる
                            } else {
                                this.SettingParameterValue(Items_VPS[autoTuningLevelSettingDataSet.GainSelection].deviceTypeLevel, Items_VPS[autoTuningLevelSettingDataSet.GainSelection].deviceNoLevel);
                                usb.WriteWordData(Items_VPS[autoTuningLevelSettingDataSet.GainSelection].deviceTypeRun, Items_VPS[autoTuningLevelSettingDataSet.GainSelection].deviceNoRun, Items_VPS[autoTuningLevelSettingDataSet.GainSelection].runValue);
                                refreshTimer.Start();
                                this.gainAdjustmentUpButton.IsEnabled = true;
                                this.gainAdjustmentDownButton.IsEnabled = true;
                                this.UpdateButton.IsEnabled = true;
                            }
                        } catch(UsbException) {
                            refreshTimer.Stop();
                            MessageBox.Show(MESSAGE_USB_CONNECT_ERROR, SOFTWARE_NAME, MessageBoxButton.OK, MessageBoxImage.Error);
                            this.settingValueTextBox.Text = "";
                            this.gainAdjustmentUpButton.IsEnabled = false;
                            this.gainAdjustmentDownButton.IsEnabled = false;
                            this.UpdateButton.IsEnabled = false;
                        }
                        #endregion
                        break;
                    case VPH_STR:
                        #region VPH処理
                        try {
                            // 自己診断・自動応答調整の実行中チェック
                            if(usb.ReadLongData(Items_VPH[autoTuningLevelSettingDataSet.GainSelection].deviceTypeAtCheck, Items_VPH[autoTuningLevelSettingDataSet.GainSelection].deviceNoAtCheck) == 0) {
                                refreshTimer.Stop();
                                MessageBox.Show(MESSAGE_AUTOTUNIMG_ACTION_ERROR, SOFTWARE_NAME, MessageBoxButton.OK, MessageBoxImage.Error);
                                this.settingValueTextBox.Text = "";
                                this.gainAdjustmentUpButton.IsEnabled = false;
                                this.gainAdjustmentDownButton.IsEnabled = false;
                                this.UpdateButton.IsEnabled = false;
                            //自動応答調整中でなければ機能を使いタイマを動作させる
                            } else {
                                this.SettingParameterValue(Items_VPH[autoTuningLevelSettingDataSet.GainSelection].deviceTypeLevel, Items_VPH[autoTuningLevelSettingDataSet.GainSelection].deviceNoLevel);
                                usb.WriteLongData(Items_VPH[autoTuningLevelSettingDataSet.GainSelection].deviceTypeRun, Items_VPH[autoTuningLevelSettingDataSet.GainSelection].deviceNoRun, Items_VPH[autoTuningLevelSettingDataSet.GainSelection].runValue);
                                refreshTimer.Start();
                                this.gainAdjustmentUpButton.IsEnabled = true;
                                this.gainAdjustmentDownButton.IsEnabled = true;
                                this.UpdateButton.IsEnabled = true;
                            }
                        } catch(UsbException) {
                            refreshTimer.Stop();
                            MessageBox.Show(MESSAGE_USB_CONNECT_ERROR, SOFTWARE_NAME, MessageBoxButton.OK, MessageBoxImage.Error);
                            this.settingValueTextBox.Text = "";
                            this.gainAdjustmentUpButton.IsEnabled = false;
                            this.gainAdjustmentDownButton.IsEnabled = false;
                            this.UpdateButton.IsEnabled = false;
                        }
                        #endregion
                        break;
                }
            } else {
                // With no open connection, the close reason picks the message: a different series
                // gets its own text, and every other reason, NotFindProduct included, shows the
                // USB access error.
                refreshTimer.Stop();
                if(usb.IsOpenReason == Usb.USBCloseReason.NotFindProduct) {
                    MessageBox.Show(MESSAGE_USB_CONNECT_ERROR, SOFTWARE_NAME, MessageBoxButton.OK, MessageBoxImage.Error);
                } else if(usb.IsOpenReason == Usb.USBCloseReason.DifferentSeries) {
                        MessageBox.Show(COMMON_DIFF_SERIES_ERROR, SOFTWARE_NAME, MessageBoxButton.OK, MessageBoxImage.Error);
                } else {
                    MessageBox.Show(MESSAGE_USB_CONNECT_ERROR, SOFTWARE_NAME, MessageBoxButton.OK, MessageBoxImage.Error);
                }
                this.settingValueTextBox.Text = "";
                this.gainAdjustmentUpButton.IsEnabled = false;
                this.gainAdjustmentDownButton.IsEnabled = false;
                this.UpdateButton.IsEnabled = false;
            }
            this.onDataChangeEnable = true;
        }
        #endregion

        #region コントロール状態変更
        /// <summary>
        /// Control changes trigger nothing in this window; all the behaviour hangs off data changes
        /// and button handlers.
        /// </summary>
        protected override void OnControlChanged(DataSet data, System.Windows.Controls.Control chgCtrl) {
        }
        #endregion

        /// <summary>
        /// The key string through which the base class finds this window's extra character
        /// settings.
        /// </summary>
        protected override string getExtWindowKey() {
            return "extCharForAutoTuningLevel";
        }

        /// <summary>
        /// A relative path to the XML file that sets which controls are visible.
        /// </summary>
        protected override System.Uri CtrlVisibilityFile {
            get { return new System.Uri("./Visibilities/AutoTuningLevelSettingVisibility.xml", System.UriKind.Relative); }
        }

        /// <summary>
        /// This window declares all functions, a GUI and a visibility resource, and no DAT or STD
        /// file type.
        /// </summary>
        protected override ResourceUtility.Function getFunction() {
            return ResourceUtility.Function.ALL;
        }

        protected override ResourceUtility.FileType getFileTypeGUI() {
            return ResourceUtility.FileType.GUI_AutoTuningLevelSetting;
        }

        protected override ResourceUtility.FileType getFileTypeDAT() {
            return ResourceUtility.FileType.Unknown;
        }

        protected override ResourceUtility.FileType getFileTypeVIS() {
            return ResourceUtility.FileType.VIS_AutoTuningLevelSetting;
        }

        protected override ResourceUtility.FileType getFileTypeSTD() {
            return ResourceUtility.FileType.Unknown;
        }
        #region 起動初期化処理
        /// <summary>
        /// 起動初期化処理
        /// </summary>
        protected override void OnInitialized(EventArgs e) {

            // 設定を読み出すXMLファイルを取得する
            XmlNodeList xmlNodeList;
            // A file that cannot be loaded closes the window before base.OnInitialized runs, so
            // the combo box is never filled.
            try {
                // 設定ファイルのパース
                xmlNodeList = XmlDocuments.GetXmlDocument(SETTING_FILE).GetElementsByTagName("item");
            } catch(Exception) {
                // XMLファイルの読み込みに失敗した場合、エラーメッセージを出力して終了します。
                MessageBox.Show(MESSAGE_SETTING_FILE_ERROR, SOFTWARE_NAME, MessageBoxButton.OK, MessageBoxImage.Error);
                this.Close();
                return;
            }
            // XMLから内容を取得
            if(!this.readSettingFile(xmlNodeList)) {
                // Returning here also skips base.OnInitialized and the combo box setup below.
                this.Close();
                return;
            }

            // The base initialisation runs only after a successful parse, and the captions are
            // added after it, in list order.
            base.OnInitialized(e);

            // ゲインの設定項目を先に入れてしまう。
            switch(this.series) {
                // UpdateButton_click handles only VPS and VPH, so the button is collapsed for VC2.
                case VC2_STR:
                    // ゲインの設定情報を追加。
                    foreach(ItemStruct item in Items_VC2) {
                        gainSelectionComboBox.Items.Add(item.caption);
                    }
                    this.UpdateButton.Visibility = Visibility.Collapsed;
                    break;
                case VPS_STR:
                    foreach(ItemStruct item in Items_VPS) {
                        gainSelectionComboBox.Items.Add(item.caption);
                    }

                    // Up, down and Update stay disabled until OnDataChanged finds the chosen item
                    // not running and enables them.
                    this.gainAdjustmentUpButton.IsEnabled = false;
                    this.gainAdjustmentDownButton.IsEnabled = false;
                    this.UpdateButton.Visibility = Visibility.Visible;
                    // コンボボックスが動くと、次に値の読み出しが行われアップダウンキーが有効になるので、最初のコンボボックスを選んだときにアップダウンキーを有効にする
                    this.UpdateButton.IsEnabled = false;

                    break;
                case VPH_STR:
                    foreach(ItemStruct item in Items_VPH) {
                        gainSelectionComboBox.Items.Add(item.caption);
                    }

                    this.gainAdjustmentUpButton.IsEnabled = false;
                    this.gainAdjustmentDownButton.IsEnabled = false;
                    this.UpdateButton.Visibility = Visibility.Visible;
                    // コンボボックスが動くと、次に値の読み出しが行われアップダウンキーが有効になるので、最初のコンボボックスを選んだときにアップダウンキーを有効にする
                    this.UpdateButton.IsEnabled = false;
                    break;
            }
        }

        #endregion

        /// <summary>
        /// This method hides Window.Show instead of overriding it, so the null check applies only
        /// when Show is called through this class's type.
        /// </summary>
        public void Show() {
            // USB通信オブジェクト取得失敗時は起動しない
            if(this.usb != null) {
                base.Show();
            }
        }

        #region イベント
        /// <summary>
        /// 閉じるボタン
        /// </summary>
        private void click_Button(object sender, RoutedEventArgs e) {
            this.Close();
        }

        /// <summary>
        /// ゲイン選択コンボボックス
        /// </summary>
        private void comboBox_SelectionChanged(object sender, SelectionChangedEventArgs e) {
            // If the constructor never obtained a USB object, selection changes are ignored.
            if(usb == null) {
                // USB通信オブジェクト取得失敗時は何もしない
                return;
            }

            // Selection events that arrive before the window has loaded are ignored, so no USB
            // access happens during setup.
            if(!this.IsLoaded) {
                return;
            }

            ComboBox comboBox = sender as ComboBox;
            AutoTuningLevelSettingDataSet data    = this.Data as AutoTuningLevelSettingDataSet;
            switch(this.series) {
                case VC2_STR:
                    // A negative index, meaning the selection was cleared, leaves GainSelection
                    // unchanged.
                    if(comboBox.SelectedIndex >= 0) {
                        data.GainSelection = comboBox.SelectedIndex;
                    }
                    break;
                case VPS_STR:
                    if(comboBox.SelectedIndex >= 0) {
                        data.GainSelection = comboBox.SelectedIndex;
                    }
                    break;
                case VPH_STR:
                    if(comboBox.SelectedIndex >= 0) {
                        data.GainSelection = comboBox.SelectedIndex;
                    }
                    break;
            }
        }

        /// <summary>
        ///設定項目下げボタン
        /// </summary>
        private void gainAdjustmentDown_click(object sender, RoutedEventArgs e) {
            AutoTuningLevelSettingDataSet data = this.Data as AutoTuningLevelSettingDataSet;

            // 通信を繋がっている状態にするなら処理を行う
            if(usb.IsOpen) {
                // The VC2 version check is deferred when it did not succeed at startup. swVer
                // starts at 99999999, so the check passes when the device is not VC2600LED or the
                // read fails. For example, if the device reports 150 and the item needs 200, the
                // limitation message is shown and nothing is written.
                if (initUsbStatus == false && series == VC2_STR) {
                    int swVer = 99999999;
                    // ＵＳＢ接続している状態で VC2600LED以降の場合はバージョンチェック
                    try {
                        if(usb.SeriesType(Usb.AccessModeCheck.DontAccess) == Usb.SeriesTypes.VC2600LED) {
                            // This read uses the default access mode, unlike the startup read,
                            // which passes DontAccess.
                            swVer = usb.ReadLongData(Usb.DeviceTypes.DeviceD, 9032);
                        }
                    } catch(Exception) {
                    }
                    if(swVer < Items_VC2[data.GainSelection].enableVersion) {
                        MessageBox.Show(FUNCTION_LIMIT_ERROR, SOFTWARE_NAME, MessageBoxButton.OK, MessageBoxImage.Error);
                        return;
                    }
                }
                // 自己診断・自動応答調整の実行中はアップダウンさせない。
                try {
                    // Each series checks the selected item's running flag first; only if it is
                    // non-zero is the down value written and the display refreshed.
                    switch(this.series) {
                        case VC2_STR:
                            if(usb.ReadWordData(Items_VC2[data.GainSelection].deviceTypeAtCheck, Items_VC2[data.GainSelection].deviceNoAtCheck) == 0) {
                                MessageBox.Show(MESSAGE_AUTOTUNIMG_ACTION_ERROR_VC2, SOFTWARE_NAME, MessageBoxButton.OK, MessageBoxImage.Error);
                            } else {
                                // gainAdjustDownValue checks the connection again and handles its
                                // own USB errors, so the display refresh below still runs after a
                                // failed write.
                                this.gainAdjustDownValue();
                                this.SettingParameterValue(Items_VC2[data.GainSelection].deviceTypeLevel, Items_VC2[data.GainSelection].deviceNoLevel);
                            }
                            break;
                        case VPS_STR:
                            if(usb.ReadLongData(Items_VPS[data.GainSelection].deviceTypeAtCheck, Items_VPS[data.GainSelection].deviceNoAtCheck) == 0) {
                                MessageBox.Show(MESSAGE_AUTOTUNIMG_ACTION_ERROR, SOFTWARE_NAME, MessageBoxButton.OK, MessageBoxImage.Error);
                            } else {
                                this.gainAdjustDownValue();
                                this.SettingParameterValue(Items_VPS[data.GainSelection].deviceTypeLevel, Items_VPS[data.GainSelection].deviceNoLevel);
                            }
                            break;
                        case VPH_STR:
                            if(usb.ReadLongData(Items_VPH[data.GainSelection].deviceTypeAtCheck, Items_VPH[data.GainSelection].deviceNoAtCheck) == 0) {
                                MessageBox.Show(MESSAGE_AUTOTUNIMG_ACTION_ERROR, SOFTWARE_NAME, MessageBoxButton.OK, MessageBoxImage.Error);
                            } else {
                                this.gainAdjustDownValue();
                                this.SettingParameterValue(Items_VPH[data.GainSelection].deviceTypeLevel, Items_VPH[data.GainSelection].deviceNoLevel);
                            }
                            break;
                    }
                } catch(UsbException) {
                    // A USB failure during the running check or the refresh shows one error and
                    // leaves the timer as it was.
                    MessageBox.Show(MESSAGE_USB_CONNECT_ERROR, SOFTWARE_NAME, MessageBoxButton.OK, MessageBoxImage.Error);
                }
            } else {
                if(usb.IsOpenReason == Usb.USBCloseReason.NotFindProduct) {
                    MessageBox.Show(MESSAGE_USB_CONNECT_ERROR, SOFTWARE_NAME, MessageBoxButton.OK, MessageBoxImage.Error);
                } else if(usb.IsOpenReason == Usb.USBCloseReason.DifferentSeries) {
                    MessageBox.Show(COMMON_DIFF_SERIES_ERROR, SOFTWARE_NAME, MessageBoxButton.OK, MessageBoxImage.Error);
                } else {
                    MessageBox.Show(MESSAGE_USB_CONNECT_ERROR, SOFTWARE_NAME, MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
        }

        /// <summary>
        /// 設定項目上げボタン
        /// </summary>
        private void gainAdjustmentUp_click(object sender, RoutedEventArgs e) {
            AutoTuningLevelSettingDataSet data   = this.Data as AutoTuningLevelSettingDataSet;

            // 通信を繋がっている状態にするなら処理を行う
            if(usb.IsOpen) {
                // Same deferred VC2 version check as the down button, using the same 99999999
                // default, so an unknown version allows the change.
                if(initUsbStatus == false && series == VC2_STR) {
                    int swVer = 99999999;
                    // ＵＳＢ接続している状態で VC2600LED以降の場合はバージョンチェック
                    try {
                        if(usb.SeriesType(Usb.AccessModeCheck.DontAccess) == Usb.SeriesTypes.VC2600LED) {
                            swVer = usb.ReadLongData(Usb.DeviceTypes.DeviceD, 9032);
                        }
                    } catch(Exception) {
                    }
                    if(swVer < Items_VC2[data.GainSelection].enableVersion) {
                        MessageBox.Show(FUNCTION_LIMIT_ERROR, SOFTWARE_NAME, MessageBoxButton.OK, MessageBoxImage.Error);
                        return;
                    }
                }

                // 自己診断・自動応答調整の実行中はアップダウンさせない。
                try {
                    // Mirrors the down button: the running flag is checked first, then upValue is
                    // written and the display refreshed.
                    switch(this.series) {
                        case VC2_STR:
                            if(usb.ReadWordData(Items_VC2[data.GainSelection].deviceTypeAtCheck, Items_VC2[data.GainSelection].deviceNoAtCheck) == 0) {
                                MessageBox.Show(MESSAGE_AUTOTUNIMG_ACTION_ERROR_VC2, SOFTWARE_NAME, MessageBoxButton.OK, MessageBoxImage.Error);
                            } else {
                                this.gainAdjustUpValue();
                                this.SettingParameterValue(Items_VC2[data.GainSelection].deviceTypeLevel, Items_VC2[data.GainSelection].deviceNoLevel);
                            }
                            break;
                        case VPS_STR:
                            if(usb.ReadLongData(Items_VPS[data.GainSelection].deviceTypeAtCheck, Items_VPS[data.GainSelection].deviceNoAtCheck) == 0) {
                                MessageBox.Show(MESSAGE_AUTOTUNIMG_ACTION_ERROR, SOFTWARE_NAME, MessageBoxButton.OK, MessageBoxImage.Error);
                            } else {
                                this.gainAdjustUpValue();
                                this.SettingParameterValue(Items_VPS[data.GainSelection].deviceTypeLevel, Items_VPS[data.GainSelection].deviceNoLevel);
                            }
                            break;
                        case VPH_STR:
                            if(usb.ReadLongData(Items_VPH[data.GainSelection].deviceTypeAtCheck, Items_VPH[data.GainSelection].deviceNoAtCheck) == 0) {
                                MessageBox.Show(MESSAGE_AUTOTUNIMG_ACTION_ERROR, SOFTWARE_NAME, MessageBoxButton.OK, MessageBoxImage.Error);
                            } else {
                                this.gainAdjustUpValue();
                                this.SettingParameterValue(Items_VPH[data.GainSelection].deviceTypeLevel, Items_VPH[data.GainSelection].deviceNoLevel);
                            }
                            break;
                    }
                } catch(UsbException) {
                    MessageBox.Show(MESSAGE_USB_CONNECT_ERROR, SOFTWARE_NAME, MessageBoxButton.OK, MessageBoxImage.Error);
                }
            } else {
                if(usb.IsOpenReason == Usb.USBCloseReason.NotFindProduct) {
                    MessageBox.Show(MESSAGE_USB_CONNECT_ERROR, SOFTWARE_NAME, MessageBoxButton.OK, MessageBoxImage.Error);
                } else if(usb.IsOpenReason == Usb.USBCloseReason.DifferentSeries) {
                    MessageBox.Show(COMMON_DIFF_SERIES_ERROR, SOFTWARE_NAME, MessageBoxButton.OK, MessageBoxImage.Error);
                } else {
                    MessageBox.Show(MESSAGE_USB_CONNECT_ERROR, SOFTWARE_NAME, MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
        }

        /// <summary>
        /// 数値更新ボタン
        /// </summary>
        private void UpdateButton_click(object sender, RoutedEventArgs e) {

            // VPS commits only the selected item, with a single word write and no polling. VPH
            // commits every item and polls each one.
            if(usb.IsOpen) {
                //更新ボタンを押された場合、デバイス側のメモリを更新する
                if(series == VPS_STR) {
                    //確認
                    if(MessageBox.Show(MESSAGE_UPDATE, SOFTWARE_NAME, MessageBoxButton.OKCancel, MessageBoxImage.Warning) == MessageBoxResult.OK) {
                        AutoTuningLevelSettingDataSet data    = this.Data as AutoTuningLevelSettingDataSet;
                        try {
                            // updateValue goes to the selected item's run device. The display is
                            // not refreshed here, because the timer does that.
                            usb.WriteWordData(Items_VPS[data.GainSelection].deviceTypeRun, Items_VPS[data.GainSelection].deviceNoRun, Items_VPS[data.GainSelection].updateValue);
                        } catch(UsbException) {
                            MessageBox.Show(MESSAGE_USB_CONNECT_ERROR, SOFTWARE_NAME, MessageBoxButton.OK, MessageBoxImage.Error);
                        }
                        //更新を指示した値は復帰動作不要とする
                        this.levelData[data.GainSelection] = -1;
                    }

                } else if(series == VPH_STR) {
                    //確認
                    if(MessageBox.Show(MESSAGE_UPDATE, SOFTWARE_NAME, MessageBoxButton.OKCancel, MessageBoxImage.Warning) == MessageBoxResult.OK) {
                        AutoTuningLevelSettingDataSet data = this.Data as AutoTuningLevelSettingDataSet;
                        try {
                            // Uses the same write-then-poll loop as the Yes answer on close: at
                            // most 11 reads, 100 ms apart, per item, until the run device reads
                            // zero.
                            for(int i = 0; i < Items_VPH.Count; i++) {
                                int loopCount = 0;
                                usb.WriteLongData(Items_VPH[i].deviceTypeRun, Items_VPH[i].deviceNoRun, Items_VPH[i].updateValue);
                                do {
                                    if(usb.ReadLongData(Items_VPH[i].deviceTypeRun, Items_VPH[i].deviceNoRun) == 0) {
                                        break;
                                    }
                                    ++loopCount;
                                    System.Threading.Thread.Sleep(REFRESH_INTERVAL);
                                } while(10 >= loopCount);
                            }
                        } catch(UsbException) {
                            MessageBox.Show(MESSAGE_USB_CONNECT_ERROR, SOFTWARE_NAME, MessageBoxButton.OK, MessageBoxImage.Error);
                        }
                        //更新を指示した値は復帰動作不要とする
                        for(int i = 0; i < levelData.Count; i++) {
                            this.levelData[i] = -1;
                        }
                    }
                }

            } else {
                if(usb.IsOpenReason == Usb.USBCloseReason.NotFindProduct) {
                    MessageBox.Show(MESSAGE_USB_CONNECT_ERROR, SOFTWARE_NAME, MessageBoxButton.OK, MessageBoxImage.Error);
                } else if(usb.IsOpenReason == Usb.USBCloseReason.DifferentSeries) {
                    MessageBox.Show(COMMON_DIFF_SERIES_ERROR, SOFTWARE_NAME, MessageBoxButton.OK, MessageBoxImage.Error);
                } else {
                    MessageBox.Show(MESSAGE_USB_CONNECT_ERROR, SOFTWARE_NAME, MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
            //設定値表示はタイマで行うため、ここでは実施しない
        }
        #endregion

        #region 処理

        // ゲイン調整（下げ）値を書き込む
        private void gainAdjustDownValue() {
            // VC2 simply writes downValue as a word. VPS and VPH first remember the level before
            // the change, then write downValue as a word or a long.
            var data = this.Data as AutoTuningLevelSettingDataSet;
            if(usb.IsOpen) {
                switch(this.series) {
                    case VC2_STR:
                        try {
                            usb.WriteWordData(Items_VC2[data.GainSelection].deviceTypeSetting, Items_VC2[data.GainSelection].deviceNoSetting, Items_VC2[data.GainSelection].downValue);
                        } catch(UsbException) {
                            MessageBox.Show(MESSAGE_USB_CONNECT_ERROR, SOFTWARE_NAME, MessageBoxButton.OK, MessageBoxImage.Error);
                        }
                        break;
                    case VPS_STR:
                        int levelValue;
                        //変更する直前の値が未記憶の場合は記憶しておく
                        if(this.levelData[data.GainSelection] == -1 && int.TryParse(this.settingValueTextBox.Text, out levelValue)) {
                            this.levelData[data.GainSelection] = levelValue;
                        }
                        try {
                            usb.WriteWordData(Items_VPS[data.GainSelection].deviceTypeSetting, Items_VPS[data.GainSelection].deviceNoSetting, Items_VPS[data.GainSelection].downValue);
                        } catch(UsbException) {
                            MessageBox.Show(MESSAGE_USB_CONNECT_ERROR, SOFTWARE_NAME, MessageBoxButton.OK, MessageBoxImage.Error);
                        }
                        break;
                    case VPH_STR:
                        int levelValue1;
                        //変更する直前の値が未記憶の場合は記憶しておく
                        if(this.levelData[data.GainSelection] == -1 && int.TryParse(this.settingValueTextBox.Text, out levelValue1)) {
                            this.levelData[data.GainSelection] = levelValue1;
                        }
                        try {
                            usb.WriteLongData(Items_VPH[data.GainSelection].deviceTypeSetting, Items_VPH[data.GainSelection].deviceNoSetting, Items_VPH[data.GainSelection].downValue);
                        } catch(UsbException) {
                            MessageBox.Show(MESSAGE_USB_CONNECT_ERROR, SOFTWARE_NAME, MessageBoxButton.OK, MessageBoxImage.Error);
                        }
                        break;
                }
            } else {
                if(usb.IsOpenReason == Usb.USBCloseReason.NotFindProduct) {
                    MessageBox.Show(MESSAGE_USB_CONNECT_ERROR, SOFTWARE_NAME, MessageBoxButton.OK, MessageBoxImage.Error);
                } else if(usb.IsOpenReason == Usb.USBCloseReason.DifferentSeries) {
                    MessageBox.Show(COMMON_DIFF_SERIES_ERROR, SOFTWARE_NAME, MessageBoxButton.OK, MessageBoxImage.Error);
                } else {
                    MessageBox.Show(MESSAGE_USB_CONNECT_ERROR, SOFTWARE_NAME, MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
        }

        // ゲイン調整（上げ）値を書き込む
        private void gainAdjustUpValue() {
            // Mirror of gainAdjustDownValue with upValue, including the first-change memory of the
            // displayed level for VPS and VPH.
            var data = this.Data as AutoTuningLevelSettingDataSet;
            if(usb.IsOpen) {
                switch(this.series) {
                    case VC2_STR:
                        try {
                            usb.WriteWordData(Items_VC2[data.GainSelection].deviceTypeSetting, Items_VC2[data.GainSelection].deviceNoSetting, Items_VC2[data.GainSelection].upValue);
                        } catch(UsbException) {
                            MessageBox.Show(MESSAGE_USB_CONNECT_ERROR, SOFTWARE_NAME, MessageBoxButton.OK, MessageBoxImage.Error);
                        }
                        break;
                    case VPS_STR:
                        int levelValue;
                        //変更する直前の値が未記憶の場合は記憶しておく
                        if(this.levelData[data.GainSelection] == -1 && int.TryParse(this.settingValueTextBox.Text, out levelValue)) {
                            this.levelData[data.GainSelection] = levelValue;
                        }
                        try {
                            usb.WriteWordData(Items_VPS[data.GainSelection].deviceTypeSetting, Items_VPS[data.GainSelection].deviceNoSetting, Items_VPS[data.GainSelection].upValue);
                        } catch(UsbException) {
                            MessageBox.Show(MESSAGE_USB_CONNECT_ERROR, SOFTWARE_NAME, MessageBoxButton.OK, MessageBoxImage.Error);
                        }
                        break;
                    case VPH_STR:
                        int levelValue1;
                        //変更する直前の値が未記憶の場合は記憶しておく
                        if(this.levelData[data.GainSelection] == -1 && int.TryParse(this.settingValueTextBox.Text, out levelValue1)) {
                            this.levelData[data.GainSelection] = levelValue1;
                        }
                        try {
                            usb.WriteLongData(Items_VPH[data.GainSelection].deviceTypeSetting, Items_VPH[data.GainSelection].deviceNoSetting, Items_VPH[data.GainSelection].upValue);
                        } catch(UsbException) {
                            MessageBox.Show(MESSAGE_USB_CONNECT_ERROR, SOFTWARE_NAME, MessageBoxButton.OK, MessageBoxImage.Error);
                        }
                        break;
                }
            } else {
                if(usb.IsOpenReason == Usb.USBCloseReason.NotFindProduct) {
                    MessageBox.Show(MESSAGE_USB_CONNECT_ERROR, SOFTWARE_NAME, MessageBoxButton.OK, MessageBoxImage.Error);
                } else if(usb.IsOpenReason == Usb.USBCloseReason.DifferentSeries) {
                    MessageBox.Show(COMMON_DIFF_SERIES_ERROR, SOFTWARE_NAME, MessageBoxButton.OK, MessageBoxImage.Error);
                } else {
                    MessageBox.Show(MESSAGE_USB_CONNECT_ERROR, SOFTWARE_NAME, MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
        }

        /// <summary>
        /// Reads the level as a long for every series. VC2 scales it by integer division, ret / 10
        /// + 1, so 25 becomes 3 and 0 becomes 1; VPS and VPH show the raw value. USB exceptions are
        /// not caught here and reach the caller.
        /// </summary>
        private void SettingParameterValue(ZalroRo.Application.Usb.Usb.DeviceTypes deviceType, int deviceNo) {
            var ret = usb.ReadLongData(deviceType, deviceNo);
            switch(this.series) {
                case VC2_STR:
                    ret = ret / 10 + 1;
                    break;
                case VPS_STR:
                    break;
                case VPH_STR:
                    break;
            }
            var data = this.Data as AutoTuningLevelSettingDataSet;
            // GainValue is assigned only when it differs, so an unchanged poll leaves the data set
            // alone, while the text box is rewritten every time.
            if(data.GainValue != ret) {
                data.GainValue = ret;
            }
            this.settingValueTextBox.Text = ret.ToString();
        }

        /// <summary>グローバル共有された値を取得します。</summary>
        public object GetGlobalKeyValue(GlobalVariableSet.GlobalKeys key) {
            // Returns false when the key is missing or holds neither a string nor a bool. A string
            // value is returned as is and a bool is unboxed.
            object value = false;

            if(global.Contains(key)) {
                if(global.GetValueType(key) == typeof(string)) {
                    value = global.GetValue(key) as string;
                } else if(global.GetValue(key).GetType() == typeof(bool)) {
                    value = (bool)global.GetValue(key);
                }
            }
            return value;
        }

        #endregion
    }
}
