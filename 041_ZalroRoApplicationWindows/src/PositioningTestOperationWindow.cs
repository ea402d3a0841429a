/*
 * Runs a positioning test on a USB-connected controller and mirrors its state in a WPF window. The
 * constructor loads the test definition into configData_, OnInitialized fills the controls and
 * takes the shared Usb object, and window_Loaded reads units and parameters and starts a 500 ms
 * status timer and a faster motor timer. Text input passes range checks into
 * PositioningTestOperationDataSet, and StartPostionTest writes those values, enters self-check
 * mode and issues the run. The updateParameter and dataChangedFlg flags decide when OnDataChanged
 * copies DataSet values back into the controls.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using System.IO;

using ZalroRo.Application.Controls;
using ZalroRo.Application.Data;
using ZalroRo.Application.Data.Files.TestOperation;
using ZalroRo.Application.DeviceControls;
using ZalroRo.Application.Usb;
using ZalroRo.Application.Windows.Device;
using ZalroRo.Common.Config;
using ZalroRo.Common.Data;
using ZalroRo.Common.Utility;
using ZalroRo.DeviceValue;
using ZalroRo.Service;
using ZalroRo.Service.Parameter;
using ZalroRo.Application.Xml;
using ZalroRo.Common.Xml;

namespace ZalroRo.Application.Windows
{
    using Usb = ZalroRo.Application.Usb.Usb;

	/// <summary>
    /// 位置決めテスト動作ウィンドウ
    /// </summary>
    [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
    public partial class PositioningTestOperationWindow : WindowBase
    {
        /// <summary>動作状態確認タイマ</summary>
        private DispatcherTimer StatusCheckTimer;
        /// <summary>モータ状態確認タイマ</summary>
        private DispatcherTimer motorStateCheckTimer_;

        /// <summary>通信clsへのオブジェクト参照変数</summary>
        private Usb usb = null;

        /// <summary>グローバル変数参照変数</summary>
        private GlobalVariableSet global;

        /// <summary>現在のコマンド単位(SEL:D9C4)</summary>
        private int commandUnit = 0;

        /// <summary>現在の指定単位(SEL:D9C8)</summary>
        private int settingUnit = 0;

        /// <summary>
        /// サイレントモードで動作しているか？
        /// </summary>
        private bool isSilentMode = false;

        /// <summary>
        /// 値が変化しているかどうか。
        /// </summary>
        private bool dataChangedFlg = false;

        /// <summary>
        /// ボード側にセットされた加速、減速、S字加減速時間。TestOperationStruct(ファイルから読込)は、緯度固定なので、緯度を変更しても反映されないので、緯度切替時に書込みを行う。
        /// </summary>
        private Dictionary<string, SELValues> currentSELValues;

        /// <summary>
        /// 制御パラメータを更新しているかどうか。
        /// </summary>
        private bool updateParameter = false;

        /// <summary>
        /// モータ動作画像の表示No.
        /// </summary>
        private int showMotorImageNo = 0;

        /// <summary>
        /// モータが反転設定か。
        /// </summary>
        private bool isMotorReverse = false;

        /// <summary>
        /// デバイスのステータスチェッククラス
        /// </summary>
        private DeviceStatus des_ = null;

        /// <summary>位置決め動作実行済み</summary>
        private bool executedRunTestOperation_ = false;

        /// <summary>
        /// 直前のSELComboBox選択インデックス
        /// </summary>
        private int prevSelIndex_ = 0;

        /// <summary>
        /// 現在の位置決めテスト動作ステータス
        /// </summary>
        private TestOperationStatus currentStatus_ = TestOperationStatus.None;

        /// <summary>
        /// 動作指令開始ボタン指令
        /// </summary>
        private TestOperationCommands startButtonCommand_ = TestOperationCommands.Run;

        /// <summary>
        /// サイクル停止指令を実行済みか。
        /// </summary>
        private bool isExecutedCycleStop_ = false;

        /// <summary>動作指令終了ボタン指令</summary>
        private TestOperationCommands endButtonCommand_ = TestOperationCommands.Exit;

        /// <summary>ボードにセットした波形が、S字加減速に同期する場合true。加減速同期に同期する場合false。</summary>
        private bool isSynchroRunTestOperation_ = true;

        /// <summary>停止時間の範囲が新しい範囲か</summary>
        private bool newStopTimeRangeFlag = true;

        /// <summary>
        /// Set to true in window_Loaded when DeviceSelector reports network type "1". It turns on
        /// the extra network unit labels and readouts, makes ReceiveMotorStateParameters compute
        /// the converted values, and lets ChangeStartPosition show the network start-position rows.
        /// </summary>
        private Boolean NetworkType;

        /// <summary>
        /// ネットワークのモータ種別
        /// </summary>
        private String MotorType = "";

        /// <summary>ログイベントID</summary>
        private const int LOG_EVENT_ID = 20826;

        /// <summary>動作条件設定ファイルセクション名</summary>
        private const string FILE_DIRECTORY = @".\Resources\";

        /// <summary>動作方向設定値（動作対象：設定情報：rev設定）</summary>
        private const int OLD_DEVICE = 0;

        /// <summary>ユーザーアプリケーションからの動作指令（#900・#901 #902） #902の値 停止</summary>
        private const int POSITIONING_TEST_STOP_VALUE = 0;

        /// <summary>ユーザーアプリケーションからの動作指令（#900・#901 #902） #902の値 実行中</summary>
        private const int POSITIONING_TEST_RUNINIG_STATUS = 1;

        /// <summary>機能制限</summary>
        private const int FUNCTION_LIMITATION = 1;

        /// <summary>拡張ボード値(SSCNET)</summary>
        private const int EXBOARD_SSENET_VALUE = 9;

        /// <summary>拡張ボード値(MECHATROLINK)</summary>
        private const int EXBOARD_MECHATROLINK_VALUE = 10;

        /// <summary>セルフチェックモード指令</summary>
        private const int SELF_CHECK_MODE_COMMAND = -1;

        /// <summary>通常モード指令</summary>
        private const int NORMAL_MODE_COMMAND = -2;

        /// <summary>強制停止指令</summary>
        private const int FORCED_STOP_COMMAND = 0;

        /// <summary>セルフチェック実行指令</summary>
        private const int SELF_CHECK_EXE_COMMAND = 5;

        /// <summary>通常モード</summary>
        private const int IS_NORMAL_MODE = 0;

        /// <summary>セルフチェックモード</summary>
        private const int IS_SELF_CHECK_MODE = 1;

        /// <summary>モータ動作画像No.</summary>
        private const int STOP = 0;
        /// <summary>
        /// Image numbers 1 to 7 continue the sequence started by STOP and index motorImageList.
        /// GetShowImageNoDirectionBoth returns 1 to 3 for the two-way direction, and
        /// GetShowImageNoDirectionForwardOrReverse returns 4 to 7 for a single direction.
        /// </summary>
        private const int ROUND_TRIP_FORWARD_DRIVE = 1;
        private const int ROUND_TRIP_STOP = 2;
        private const int ROUND_TRIP_REVERSE_DRIVE = 3;
        private const int FORWARD_DRIVE = 4;
        private const int FORWARD_STOP = 5;
        private const int REVERSE_DRIVE = 6;
        private const int REVERSE_STOP = 7;

        /// <summary>ステータス表示インデックス</summary>
        private const int RUNNING_INDEX = 0;
        private const int STOP_INDEX = 1;
        private const int ALARM_STOP_INDEX = 2;
        private const int WARNING_STOP_INDEX = 3;
        private const int FORCED_STOP_INDEX = 4;
        private const int USB_CLOSE_INDEX = 5;

        /// <summary>IsHcp</summary>
        private const string APP_CONFIG_IS_CHECK_HCP = "PositioningTestOperation_IsCheckHcp";

        /// <summary>動作方向</summary>
        private const string APP_CONFIG_OPERATION_DIRECTION = "PositioningTestOperation_OperationDirection";

        /// <summary>移動量</summary>
        private const string APP_CONFIG_DISTANCE = "PositioningTestOperation_Distance";

        /// <summary>速度</summary>
        private const string APP_CONFIG_SPEED = "PositioningTestOperation_Speed";

        /// <summary>加減速組合</summary>
        private const string APP_CONFIG_ACC_DEC_SELECTION = "PositioningTestOperation_AccelerationAndDeceleration";

        /// <summary>停止時間</summary>
        private const string APP_CONFIG_STOP_TIME = "PositioningTestOperation_StopTime";

        /// <summary>ウィンドウタイトル</summary>
        private readonly string MESSAGE_WINDOW_CHECK_TITLE = LanguageXmlSettings.getValue("testOperationTitle");

        /// <summary>警告ウィンドウタイトル</summary>
        private readonly string MESSAGE_WARNING_WINDOW_TITLE = LanguageXmlSettings.getValue("testOperationWarningTitle");

        /// <summary>MESSAGE_接続エラー</summary>
        private readonly string MESSAGE_CONECTION_ERROR = LanguageXmlSettings.getValue("commonCantUseForConectionError");

        /// <summary>MESSAGE_切替ボック未クローズ</summary>
        private readonly string MESSAGE_OPENED_SWITCH_BOX = LanguageXmlSettings.getValue("commonCantUseForOpenedSwitchBoxWindow");

        /// <summary>MESSAGE_自動応答未クローズ</summary>
        private readonly string MESSAGE_OPENED_AUTOMATIC_RESPONSE = LanguageXmlSettings.getValue("commonCantUseForOpenedAutomaticResponseAdjustmentWindow");

        /// <summary>MESSAGE_オシロスコープ未クローズ</summary>
        private readonly string MESSAGE_OPENED_OSCOLOSCOPE = LanguageXmlSettings.getValue("commonCantUseForOpenedOscilloscopeWindow");

        /// <summary>MESSAGE_セルフ診断未クローズ</summary>
        private readonly string MESSAGE_OPENED_SELF_DIAG = LanguageXmlSettings.getValue("commonCantUseForOpenedSelfDiagWindow");

        /// <summary>MESSAGE_位置決め試験未クローズ</summary>
        private readonly string MESSAGE_OPENED_POSITON_TEST = LanguageXmlSettings.getValue("commonCantUseForOpenedPositioningTestOperationWindow");

        /// <summary>MESSAGE_周波数応答未クローズ</summary>
        private readonly string MESSAGE_OPENED_FREQUENCY_RESPONSE = LanguageXmlSettings.getValue("commonCantUseForOpenedFrequencyResponseMeasurementWindow");

        /// <summary>Usb接続エラー</summary>
        private readonly string MESSAGE_USB_ERROR = LanguageXmlSettings.getValue("commonUsbOpenError");

        /// <summary>Closeボタン押下時メッセージ</summary>
        private readonly string MESSAGE_CANT_CLOSE = LanguageXmlSettings.getValue("realTimeGainCantClose");

        /// <summary>登録時メッセージ</summary>
        private readonly string MESSAGE_REGISTER_INFO = LanguageXmlSettings.getValue("realTimeGainRegisterInfo");

        /// <summary>数値の最大値、最小値を超えております</summary>
        private readonly string MESSAGE_INPUT_ERROR = LanguageXmlSettings.getValue("commonOverIntegerScopeMessage");

        /// <summary>値が無効です</summary>
        private readonly string MESSAGE_INPUT_ILLEGAL_VALUE_ERROR = LanguageXmlSettings.getValue("commonNotIntegerMessage");

        /// <summary>
        /// Usb接続失敗メッセージ
        /// </summary>
        private readonly string MESSAGE_CONNECT_ERROR = LanguageXmlSettings.getValue("commonUsbOpenError");

        /// <summary>ドライブ側とデバイス側の現在単位が異なっています</summary>
        private readonly string MESSAGE_DEVICE_UNIT_DIFFERENCE = LanguageXmlSettings.getValue("testOperationUnitDifferenceError");

        /// <summary>停止時間範囲設定失敗</summary>
        private readonly string MESSAGE_STOPTIME_RANGE_DIFFERENCE = LanguageXmlSettings.getValue("testOperationStopTimeRangeChange");

        /// <summary>
        /// Message format that DeviceRestrictionCheck fills with the translated function id
        /// returned by CheckFunctionRestriction.
        /// </summary>
        private readonly string MESSAGE_COMMON_EXTENTION_BOARD_CONNECT_ERROR = LanguageXmlSettings.getValue("commonExtensionBoardConnectError");

        private readonly string MESSAGE_FUNCTION_LIMITATION_ERROR = LanguageXmlSettings.getValue("functionLimitationError");

        /// <summary>
        /// Confirmation shown when the window closes. Window_Closing formats it with
        /// MESSAGE_WINDOW_CHECK_TITLE before asking OK or Cancel.
        /// </summary>
        private readonly string MESSAGE_POSITION_TEST_CLOSING = LanguageXmlSettings.getValue("commonSwitchingNormalModeMessage");

        /// <summary>
        /// Confirmation shown by StartPostionTest. The run is written to the device only when the
        /// user answers OK, and Cancel is the default button.
        /// </summary>
        private readonly string MESSAGE_POSITION_TEST_STARTING = LanguageXmlSettings.getValue("testOperationStartingMessage");

        /// <summary>
        /// Shown when loading the test definition file throws in the constructor; the window then
        /// closes itself.
        /// </summary>
        private readonly string MESSAGE_SETTING_FILE_ERROR = LanguageXmlSettings.getValue("commonControlSettingFileError");

        /// <summary>パラメータファイル読込み失敗メッセージ</summary>
        private readonly string MESSAGE_READ_PARAMETER_FILE_ERROR = LanguageXmlSettings.getValue("commonReadParameterFileError");

        /// <summary>BULKDATA_Open中は使用ませんでした。</summary>
        private readonly string BULKDATA_SENDRECEIVE = LanguageXmlSettings.getValue("commonCantUseForOpenedBulkDataSendReceive");

        /// <summary>エラー表示</summary>
        private readonly string COMMON_DIFF_SERIES_ERROR = LanguageXmlSettings.getValue("commonDifferentSeriesError");

        /// <summary>速度の設定使用範囲</summary>
        private readonly string GENERAL_RANGE = LanguageXmlSettings.getValue("testOperationGeneralRangeFormat");

        /// <summary>パラメータ受信</summary>
        private readonly string MESSAGE_RECEIVE_PARAMETER = LanguageXmlSettings.getValue("testOperationParameterReceiveMessage");

        /// <summary>実行中ウィンドウを閉めた場合</summary>
        private readonly string MESSAGE_NOT_STOPPED_ERROR = LanguageXmlSettings.getValue("testOperationNotStoppedError");

        /// <summary>
        /// Static, unlike the other messages, because the static ShowMessageWriteError uses it as
        /// the message box title.
        /// </summary>
        private static readonly string MESSAGE_TITLE = LanguageXmlSettings.getValue("softwereNameInfomation");

        /// <summary>ボタン背景色(淡黄)</summary>
        private static readonly Brush PALE_YELLOW = new SolidColorBrush(System.Windows.Media.Color.FromRgb(255, 255, 192));

        /// <summary>ボタン背景色(ピンク)</summary>
        private static readonly Brush PINK = new SolidColorBrush(System.Windows.Media.Color.FromRgb(244, 182, 193));

        /// <summary>
        /// Settings for each acceleration/deceleration selection, keyed by the selection's
        /// candidate value as a string. The constructor replaces this empty instance with
        /// configData_.SelDic. Each entry supplies the accel, decel, sShape and pulseSynchro device
        /// definitions, and currentSELValues holds the values currently chosen for the same keys.
        /// </summary>
        private readonly Dictionary<string, SELStruct> SelDic = new Dictionary<string, SELStruct>();
        #region Device表示のみ

        /// <summary>
        /// モータの移動時間(約50mm移動する場合)
        /// </summary>
        private TimeSpan timeSpan50mm_ = new TimeSpan(0, 0, 0, 0, 48);

        /// <summary>
        /// モータの移動時間(約200mm移動する場合)
        /// </summary>
        private TimeSpan timeSpan200mm_ = new TimeSpan(0, 0, 0, 0, 160);

        #endregion
        #region Deviceチェックのみ

        /// <summary>
        /// Deviceファイルのパス
        /// </summary>
        private readonly string SETTING_FILE = "";

        #endregion
        /// <summary>パラメータ設定ファイルパス</summary>
        private readonly string PARAMETER_SETTING_FILE = "";

        /// <summary>画像フォルダのパス</summary>
        private readonly string COMMON_IMG_PASS = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), GlobalVariableSet.getImageRelativePath());

        /// <summary>
        /// Holds the text each input box had when it gained focus or last passed Enter validation.
        /// The matching input check puts this text back when the user enters something that is not
        /// a number or is out of range.
        /// </summary>
        private String pre_distance_text = "";
        private String pre_motionStartPosition_text = "";
        private String pre_startMoveSpeed_text = "";
        private String pre_speed_text = "";
        private String pre_stopTime_text = "";
        private String pre_accelerationTime_text = "";
        private String pre_decelerationTime_text = "";
        private String pre_accel_decelTime_text = "";
        private String pre_accel_decelIncreseTime_text = "";

        /// <summary>
        /// Loaded once in the constructor from the test definition file. The readonly fields that
        /// follow are shortcuts into it and can only be assigned there.
        /// </summary>
        private readonly TestOperationStruct configData_;
        private readonly SelectStruct OperationDirection;
        private readonly SettingStruct MotionStartPosition;
        private readonly SettingStruct StartPositionMovementSpeed;
        private readonly SettingStruct Distance;
        private readonly SettingStruct Speed;
        private readonly SelectStruct SELSelection;
        private readonly SettingStruct StopTime;
        private readonly SettingStruct OldStopTime;
        private readonly SettingStruct SShapeAccelDecelIncreaeTime;
        private readonly DeviceStruct ReflectionDevice;
        private readonly DeviceStruct CurrentPositionDevice;
        private readonly DeviceStruct TargetPositionDevice1;
        private readonly DeviceStruct TargetPositionDevice2;
        private readonly DeviceStruct CurrentSpeedDevice;
        private readonly DisconnectionSettingStruct DisconnectionSettings;
        private readonly List<String> MotorMovementImages;
        /// <summary>
        /// Bitmaps in the order of MotorMovementImages, filled in window_Loaded. The list index is
        /// the motor image number, so a blank file name adds null to keep later images at their
        /// numbers.
        /// </summary>
        private readonly List<BitmapImage> motorImageList = new List<BitmapImage>();
        private readonly String motorMovementDirection_;
        private readonly String motorMovementDirectionSp_;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="connection">ConnectionDevice</param>
        public PositioningTestOperationWindow(ConnectingDevice connection)
        {
            // usb stays null until OnInitialized fetches the shared object, and Show checks it
            // before displaying the window.
            usb = null;
            connection_ = connection;

            String Path;

            // 既に画面を表示している場合は終了する。
            WindowBase window = GetWindowByType(typeof(PositioningTestOperationWindow), this);
            // Only one instance may exist. An already open window is restored and brought to the
            // front, and this new one closes before any file is read.
            if(window != null)
            {
                window.WindowState = WindowState.Normal;
                window.Activate();
                this.Close();
                return;
            }

            // VPH検査画面表示チェック処理を追加
            String message = GetMessageAlreadyOpend(this, "VPH");
            // GetMessageAlreadyOpend returns an empty string when the VPH check allows opening.
            // Any other text is shown as the reason, and the window closes.
            if (message != "")
            {
                MessageBox.Show(message, MESSAGE_TITLE, MessageBoxButton.OK, MessageBoxImage.Hand);
                this.Close();
                return;
            }

            // BulkDataSendReceive画面が開いているかどうか
            if (!GlobalVariableSet.GetSafetyStatus(GlobalVariableSet.WindowType.BulkDataSendRecv))
            {
                // A false safety status for the bulk data send/receive window blocks opening this
                // one.
                MessageBox.Show(BULKDATA_SENDRECEIVE
                    , MESSAGE_TITLE, MessageBoxButton.OK, MessageBoxImage.Hand);
                this.Close();
                return;
            }

            // グローバル変数参照
            global = GlobalVariableSet.Instance;

            // The device series and motor classification from the global settings decide which
            // standard parameter file name ResourceUtility builds.
            string modelType = global.GetValue(GlobalVariableSet.GlobalKeys.DeviceSeries) as string;
            string fileTypeMotorClassification = global.GetValue(GlobalVariableSet.GlobalKeys.MotorClassification) as string;
            PARAMETER_SETTING_FILE =
                ResourceUtility.GetFileName(
                ResourceUtility.FileName.Setting
                , modelType
                , ResourceUtility.FUNCTION_AUTO
                , ResourceUtility.FileType.STD_Parameter
                , fileTypeMotorClassification
                , "");
            // The parameter file is looked up under the merged STD folder for the current data
            // version. Path is the local string here, so the System.IO.Path class has to be
            // written out in full.
            Path = System.IO.Path.Combine(GlobalVariableSet.getMergedSTDRelativePath(GlobalVariableSet.getDataVersion()), PARAMETER_SETTING_FILE);

            // まず自動応答調整ウィンドウのファイルを設定してファイルを設定
            SetFileTypeMotorClassification(fileTypeMotorClassification);
            // getSettingsFile is called while the function is AutoFunction, so SETTING_FILE is
            // resolved for that function. The window then switches to ALL for everything else.
            SetFunction(ResourceUtility.Function.AutoFunction);
            SETTING_FILE = this.getSettingsFile();

            // すべての機能のファイルを設定
            SetFunction(ResourceUtility.Function.ALL);
            XmlDocuments.GetXmlDocument(SETTING_FILE);

            // パラメータファイルが存在しない場合は終了する。
            if (!File.Exists(new Uri(Path, UriKind.Relative).ToString()))
            {
                // Without the parameter file, the window reports the error and closes instead of
                // reading it.
                MessageBox.Show(MESSAGE_READ_PARAMETER_FILE_ERROR, MESSAGE_TITLE);
                this.Close();
                return;
            }

            try
            {
                // パラメータファイルと動作条件設定ファイルを読込む
                XmlDocuments.GetXmlDocument(Path);

                // Load fills configData_ through a ref parameter. This has to happen here, because
                // the readonly fields copied from it below may only be assigned in the
                // constructor.
                PositioningTestOperationFile testOperationFile = new PositioningTestOperationFile();
                configData_ = new TestOperationStruct();
                testOperationFile.Load(SETTING_FILE, ref configData_);
                OperationDirection = configData_.OperationDirection;
                MotionStartPosition = configData_.MotionStartPosition;
                StartPositionMovementSpeed = configData_.StartPositionMovementSpeed;
                Distance = configData_.Distance;
                Speed = configData_.Speed;
                StopTime = configData_.StopTime;
                OldStopTime = configData_.OldStopTime;
                SELSelection = configData_.SELSelection;
                SShapeAccelDecelIncreaeTime = configData_.SShapeAccelDecelIncreaeTime;
                SelDic = configData_.SelDic;
                ReflectionDevice = configData_.ReflectionDevice;
                CurrentPositionDevice = configData_.CurrentPositionDevice;
                TargetPositionDevice1 = configData_.TargetPositionDevice1;
                TargetPositionDevice2 = configData_.TargetPositionDevice2;
                CurrentSpeedDevice = configData_.CurrentSpeedDevice;
                DisconnectionSettings = configData_.DisconnectionSettings;
                MotorMovementImages = configData_.MotorMovementImages;
                motorMovementDirection_ = configData_.MotorMovementDirection;
                motorMovementDirectionSp_ = configData_.MotorMovementDirectionSp;
            }
            catch (Exception ex)
            {
                // Any failure while loading either file is logged and ends construction without
                // InitializeComponent, so the controls are never built.
                Logger.ErrorException(LOG_EVENT_ID, ex);
                System.Windows.MessageBox.Show(MESSAGE_SETTING_FILE_ERROR, MESSAGE_WINDOW_CHECK_TITLE, MessageBoxButton.OK, MessageBoxImage.Hand);
                this.Close();
                return;
            }
            // InitializeComponent comes last because WPF raises OnInitialized from within it.
            // OnInitialized already reads OperationDirection, SelDic and the other fields assigned
            // above.
            InitializeComponent();
        }

        /// <summary>
        /// Windowはロードされています。
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">e</param>
        private void window_Loaded(object sender, RoutedEventArgs e)
        {

            // Network mode uses the motor classification key. "LINER" gets mm units, any other key
            // gets deg units, and the network readouts start out visible.
            if (DeviceSelector.Instance.GetSettingNetworkType() == "1")
            {
                NetworkType = true;
                MotorType = DeviceSelector.Instance.GetSettingMotorClassificationKey();
                if (MotorType == "LINER")
                {
                    NetworkTypeUnitSet("mm", "mm/sec");
                }
                else
                {
                    NetworkTypeUnitSet("deg", "deg/sec");
                }
                networkPositioningSpeedTextBlock.Text = "0";
                NetworkTypeVisibilityChange(Visibility.Visible);
            }
            else
            {
                NetworkTypeVisibilityChange(Visibility.Collapsed);
            }


            // The status timer polls the run state every 500 ms. The motor timer starts at
            // timeSpan50mm_ (48 ms), and UpdateMotorStateCheckTimerInterval may change it on each
            // tick.
            StatusCheckTimer = new DispatcherTimer();
            StatusCheckTimer.Tick += StatusCheckTimerTick;
            StatusCheckTimer.Interval = new TimeSpan(0, 0, 0, 0, 500);    // 500ms

            motorStateCheckTimer_ = new DispatcherTimer();
            motorStateCheckTimer_.Tick += MotorStateCheckTimerTick;
            motorStateCheckTimer_.Interval = timeSpan50mm_;

            // 設定ファイルから入力を読込む
            ReadConfigFile();

            // Both timers run on the UI dispatcher, so their first ticks come only after
            // window_Loaded returns. By then the device parameters below have been read.
            StatusCheckTimer.Start();
            motorStateCheckTimer_.Start();

            // Images are built in the order listed by the definition file, with index 0 being the
            // stopped image shown first.
            for (int i = 0; i < MotorMovementImages.Count; i++)
            {
                if (MotorMovementImages[i] == "")
                {
                    motorImageList.Add(null);
                    continue;
                }
                String Path = COMMON_IMG_PASS + @"\" + MotorMovementImages[i];
                System.Windows.Media.Imaging.BitmapImage motorImage = new System.Windows.Media.Imaging.BitmapImage();
                motorImage.BeginInit();
                motorImage.UriSource = new Uri(Path, UriKind.Absolute);
                motorImage.EndInit();
                motorImageList.Add(motorImage);
            }

            // Image 0 (STOP) is shown until ChangeMotorMovementImage picks another.
            motorMovementImage.Source = motorImageList[0];

            try
            {
                // With the device connected, units, run parameters, USB disconnection behavior and
                // motor state are read from it, and newStopTimeRangeFlag is taken from the device
                // version. Offline, both units come from the global settings instead.
                if (usb.IsOpen)
                {
                    ReceiveDeviceCommandSettingUnit();
                    ReceiveOperationParameters();
                    ReceiveUSBDisconnectionSetting();
                    ReceiveMotorStateParameters();
                    newStopTimeRangeFlag = usb.GetDeviceVersionFromD976();
                }
                else
                {
                    global.GetCommonUnitValue((string)global.GetValue(GlobalVariableSet.GlobalKeys.SettingUnit), out settingUnit);
                    global.GetCommonPrecisionValue((string)global.GetValue(GlobalVariableSet.GlobalKeys.CommandUnit), out commandUnit);
                }
                // CommandUnit is the length of one command step, parsed from the precision text,
                // and CommandUnitInv is its rounded reciprocal. For example, a precision of 0.1
                // gives CommandUnit 0.1 and CommandUnitInv 10.
                PositioningTestOperationDataSet dataSet = (PositioningTestOperationDataSet)this.Data;
                double t = 0;
                string str = "";
                GlobalVariableSet.Instance.GetCommonPrecision(this.commandUnit, out str);
                if (double.TryParse(str,
                    NumberStyles.Any, NumberFormatInfo.InvariantInfo,
                    out t))
                {
                    dataSet.CommandUnit = t;
                    dataSet.CommandUnitInv = this.CalcDoubleDivide(1, t);
                }
                // SetCommandUnitAndSettingUnit repeats the parse above and refreshes the unit
                // labels and range texts.
                SetCommandUnitAndSettingUnit(
                    dataSet,
                    this.commandUnit,
                    this.settingUnit);
            }
            catch (UsbException)
            {
                // A USB failure here leaves the window open but skips registering it with
                // WindowManager.
                return;
            }
            //ウィンドウ管理追加
            WindowManager.Instance.AddManagedWindow(WindowManager.Types.TestOperation, new ViewModel.WindowStatus(this), out serialNumber_);
        }

        /// <summary>
        /// Shows or hides every control of the network readout in one step. window_Loaded calls it
        /// once, depending on the network type.
        /// </summary>
        private void NetworkTypeVisibilityChange(Visibility visibility)
        {
            networkAttentionDistanceTextBlock.Visibility = visibility;
            networkDistanceTextBlock.Visibility = visibility;
            networkMillimeterTextBlock.Visibility = visibility;
            networkDistanceRangeTextBlock.Visibility = visibility;
            networkAttentionSpeedTextBlock.Visibility = visibility;
            networkSpeedTextBlock.Visibility = visibility;
            networkMillimeterPerSecond.Visibility = visibility;
            networkSpeedRangeTextBlock.Visibility = visibility;
            networkAttentionCurrentPositionTitleTextBlock.Visibility = visibility;
            networkCurrentPositionTextBlock.Visibility = visibility;
            networkCurrentPositionUnitTextBlock.Visibility = visibility;
            networkAttentionTarget1TitleTextBlock.Visibility = visibility;
            networkPositioningTarget1TextBlock.Visibility = visibility;
            networkPositioningTarget1UnitTextBlock.Visibility = visibility;
            networkAttentionTarget2TitleTextBlock.Visibility = visibility;
            networkPositioningTarget2TextBlock.Visibility = visibility;
            networkPositioningTarget2UnitTextBlock.Visibility = visibility;
            networkAttentionSpeedTitleTextBlock.Visibility = visibility;
            networkPositioningSpeedTextBlock.Visibility = visibility;
            networkPositioningSpeedUnitTextBlock.Visibility = visibility;
        }

        /// <summary>
        /// Sets the position unit and the speed unit on each network label. The start-position
        /// labels are included so ChangeStartPosition can show them later.
        /// </summary>
        private void NetworkTypeUnitSet(String unit, String unitsec)
        {
            networkStartPositionUnitTextBlock.Text = unit;
            networkStartMovementSpeedUnitTextBlock.Text = unitsec;
            networkMillimeterTextBlock.Text = unit;
            networkMillimeterPerSecond.Text = unitsec;
            networkCurrentPositionUnitTextBlock.Text = unit;
            networkPositioningTarget1UnitTextBlock.Text = unit;
            networkPositioningTarget2UnitTextBlock.Text = unit;
            networkPositioningSpeedUnitTextBlock.Text = unitsec;
        }

        /// <summary>
        /// bindingするLogicクラスを作成するメソッド
        /// </summary>
        /// <returns>bindingするLogicクラス</returns>
        protected override DataSet CreateDataSetInstance()
        {
            // The base class uses this instance as Data. The many casts of this.Data to
            // PositioningTestOperationDataSet in this class rely on it.
            return new PositioningTestOperationDataSet();
        }

        /// <summary>
        /// logicクラスを初期化するメソッド
        /// </summary>
        /// <param name="data">DataSet</param>
        [SuppressMessage("Microsoft.Usage", "CA2801:NormalizeTheStringCalledX", Justification = "NormalizeTheStringCalledXを行うとVB.NET側と挙動が異なるのでキャンセル")]
        protected override void InitializeDataSet(DataSet data)
        {
            ((PositioningTestOperationDataSet)data).CommandUnit = 1;
            ((PositioningTestOperationDataSet)data).CommandUnitInv = 1;
            ((PositioningTestOperationDataSet)data).OperationDirection = OperationDirection.init_value;
            ((PositioningTestOperationDataSet)data).StartPosition = configData_.StartPositions.InitValue;
            ((PositioningTestOperationDataSet)data).MotionStartPosition = MotionStartPosition.init_value;
            ((PositioningTestOperationDataSet)data).StartPositionMovementSpeed = StartPositionMovementSpeed.init_value;
            ((PositioningTestOperationDataSet)data).Distance = Distance.init_value;
            ((PositioningTestOperationDataSet)data).Speed = Speed.init_value;
            ((PositioningTestOperationDataSet)data).AccelerationAndDeceleration = SELSelection.init_value;
            ((PositioningTestOperationDataSet)data).StopTime = StopTime.init_value;
            ((PositioningTestOperationDataSet)data).SShapeAccelDecelIncreaeTime = SShapeAccelDecelIncreaeTime.init_value;
            ((PositioningTestOperationDataSet)data).UsbDisconnectOperationStatus = 0;
        }

        /// <summary>Targetが更新された時に呼ばれます。</summary>
        /// <param name="data">Target</param>
        /// <param name="chgVar">dataの更新によって変わった変数</param>
        protected override void OnDataChanged(DataSet data, object chgVar)
        {
            // Input handlers set dataChangedFlg while they validate text and write the DataSet.
            // Changes they cause are therefore not pushed back into the box being edited.
            if (dataChangedFlg)
            {
                return;
            }

            PositioningTestOperationDataSet dataSet = data as PositioningTestOperationDataSet;
            // Controls are refreshed only while a Receive method or SetCommandUnitAndSettingUnit
            // holds updateParameter true. Other DataSet changes leave the controls alone.
            if (updateParameter)
            {
                // The number of decimal places follows the command unit. For example, CommandUnit
                // 0.01 gives a Log10 of -2 and the format "f2", while a unit of 1 gives "f0".
                string formatStr = "f" + Math.Abs(Math.Log10(dataSet.CommandUnit));

                operationDirectionComboBox.SelectedIndex = dataSet.OperationDirection;
                ReflectToStartPotision(dataSet.StartPosition);
                // Lengths and speeds are stored as integer command steps and shown multiplied by
                // CommandUnit. For example, 1234 steps at 0.01 show as "12.34".
                motionStartPositionTextBox.Text = (dataSet.MotionStartPosition * dataSet.CommandUnit).ToString(formatStr);
                startMovementSpeedTextBox.Text = (dataSet.StartPositionMovementSpeed * dataSet.CommandUnit).ToString(formatStr);
                distanceTextBox.Text = (dataSet.Distance * dataSet.CommandUnit).ToString(formatStr);
                speedTextBox.Text = (dataSet.Speed * dataSet.CommandUnit).ToString(formatStr);
                accelerationAndDecelerationSelectionComboBox.SelectedIndex = dataSet.AccelerationAndDeceleration;
                // Acceleration, deceleration and S-curve times are stored in tenths and shown with
                // one decimal, so 25 shows as "2.5". Stop time is stored in thousandths and shown
                // with three decimals, so 1500 shows as "1.500".
                accelerationTimeTextBox.Text = (dataSet.AccelerationTime / 10.0).ToString("F1");
                decelerationTimeTextBox.Text = (dataSet.DecelerationTime / 10.0).ToString("F1");
                sShapedAccelerationAndDecelerationTimeTextBox.Text = (dataSet.SShapeAccelDecelTime / 10.0).ToString("F1");
                stopTimeTextBox.Text = (dataSet.StopTime / 1000.0).ToString("F3");
                sShapedAccDecIncreaseTimeTextBox.Text = (dataSet.SShapeAccelDecelIncreaeTime / 10.0).ToString("F1");
                UpdateUSBDisconnectionOperation(dataSet.UsbDisconnectOperationStatus);
            }
        }

        /// <summary>
        /// Maps the device's disconnection setting onto the motor-stop toggle. A value equal to
        /// neither ContinueValue nor AlarmStopValue leaves the toggle as it was.
        /// </summary>
        private void UpdateUSBDisconnectionOperation(Int32 status)
        {
            if (status == DisconnectionSettings.ContinueValue)
            {
                toggleButtonMotorStop.IsChecked = false;
                return;
            }
            if (status == DisconnectionSettings.AlarmStopValue)
            {
                toggleButtonMotorStop.IsChecked = true;
            }
        }

        /// <summary>
        /// Writes the stop value to MW 901 and reports any failure with the connection error
        /// message.
        /// </summary>
        private void StopTestOperation()
        {
            try
            {
                usb.WriteWordData(Usb.DeviceTypes.MW, 901, POSITIONING_TEST_STOP_VALUE);
            }
            catch
            {
                MessageBox.Show(MESSAGE_CONNECT_ERROR, MESSAGE_TITLE, MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        /// <summary>
        /// targetに影響を与えるControlの値が更新された時に呼ばれます
        /// </summary>
        /// <param name="data">Target</param>
        /// <param name="chgCtrl">Targetが更新された原因のControl</param>
        protected override void OnControlChanged(DataSet data, Control chgCtrl)
        {
            if (data == null)
            {
                return;
            }

            PositioningTestOperationDataSet dataSet = data as PositioningTestOperationDataSet;

            // Combo box indexes are turned into device values through candidate_value_list, so the
            // stored direction is the configured value, not the index.
            if (operationDirectionComboBox.Equals(chgCtrl))
            {
                dataSet.OperationDirection = OperationDirection.candidate_value_list[operationDirectionComboBox.SelectedIndex];
            }
            else if (startPositionComboBox.Equals(chgCtrl))
            {
                // The start position is stored as its DeviceValue, and ChangeStartPosition shows
                // or hides the rows that depend on it. A null selection changes nothing.
                StartPosition startPosition = startPositionComboBox.SelectedItem as StartPosition;
                if (startPosition == null)
                {
                    return;
                }

                dataSet.StartPosition = startPosition.DeviceValue;
                ChangeStartPosition(startPosition);
            }
            else if (motionStartPositionTextBlock.Equals(chgCtrl))
            {
            }
            else if (startMovementSpeedTextBlock.Equals(chgCtrl))
            {
            }
            else if (distanceTextBox.Equals(chgCtrl))
            {
            }
            else if (speedTextBox.Equals(chgCtrl))
            {
            }
            else if (accelerationAndDecelerationSelectionComboBox.Equals(chgCtrl))
            {
                // Switching the selection may first offer to copy the old S-curve time to the
                // board, then loads the new selection's times.
                SelComboBoxSelectionChanged(dataSet);
            }
            else if (stopTimeTextBox.Equals(chgCtrl))
            {
            }
            else if (sShapedAccDecIncreaseTimeTextBox.Equals(chgCtrl))
            {
            }
            // This is a separate if, not part of the else-if chain above, so the disconnection
            // toggle is also tested after that chain. Unchecked maps to ContinueValue and checked
            // maps to AlarmStopValue.
            if (toggleButtonMotorStop.Equals(chgCtrl))
            {
                Int32 value = DisconnectionSettings.ContinueValue;
                if (toggleButtonMotorStop.IsChecked == true)
                {
                    value = DisconnectionSettings.AlarmStopValue;
                }
                dataSet.UsbDisconnectOperationStatus = value;
            }
        }

        /// <summary>
        /// セキュリティー用の拡張子設定を読み込むキーを取得するメソッド
        /// </summary>
        /// <returns>キーの文字列</returns>
        protected override string getExtWindowKey()
        {
            return "extCharForPositioningTest";
        }

        /// <summary>
        /// コントロールの表示非表示ファイルパスを返すメソッド
        /// </summary>
        protected override Uri CtrlVisibilityFile
        {
            get
            {
                return new Uri("./Visibilities/PositioningTestOperationVisibility.xml", UriKind.Relative);
            }
        }

        /// <summary>
        /// 機能を取得する
        /// </summary>
        /// <returns>機能</returns>
        protected override ResourceUtility.Function getFunction()
        {
            return ResourceUtility.Function.ALL;
        }

        /// <summary>
        /// GUIファイルの型を取得する
        /// </summary>
        /// <returns>GUIファイルの型</returns>
        protected override ResourceUtility.FileType getFileTypeGUI()
        {
            return ResourceUtility.FileType.GUI_PositioningTest;
        }

        /// <summary>
        /// DATファイルの型を取得する
        /// </summary>
        /// <returns>DATファイルの型</returns>
        protected override ResourceUtility.FileType getFileTypeDAT()
        {
            return ResourceUtility.FileType.Unknown;
        }

        /// <summary>
        /// VISファイルの型を取得する
        /// </summary>
        /// <returns>VISファイルの型</returns>
        protected override ResourceUtility.FileType getFileTypeVIS()
        {
            return ResourceUtility.FileType.VIS_PositioningTest;
        }

        /// <summary>
        /// STDファイルの型を取得する
        /// </summary>
        /// <returns>STDファイルの型</returns>
        protected override ResourceUtility.FileType getFileTypeSTD()
        {
            return ResourceUtility.FileType.Unknown;
        }

        /// <summary>
        /// コントロール一覧の初期化完了イベント
        /// </summary>
        /// <param name="e">e</param>
        [SuppressMessage("Microsoft.Usage", "CA2801:NormalizeTheStringCalledX", Justification = "NormalizeTheStringCalledXを行うとVB.NET側と挙動が異なるのでキャンセル")]
        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
        [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);

            // currentSELValues starts with each selection's initial accel, decel and S-curve times
            // from SelDic. Every key that the input checks and StartPostionTest look up later is
            // therefore present from the start.
            currentSELValues = new Dictionary<string, SELValues>();
            foreach (var value in SelDic)
            {
                SELValues selValues = new SELValues();
                selValues.accelerationTimeValue = value.Value.accel.init_value;
                selValues.decelerationTimeValue = value.Value.decel.init_value;
                selValues.sShapeAccelDecelTimeValue = value.Value.sShape.init_value;
                currentSELValues.Add(value.Key, selValues);
            }
            // Each window holding the shared Usb object counts up here, and WindowBase_Closed
            // counts down again.
            usb = Usb.GetUsbObjet();
            usb.SelfDiagnosisCountUp();
            des_ = new DeviceStatus(usb, global);

            // Function1を判定を行う
            bool isJudged = false;
            // A false result closes the window. The out flag isJudged is only acted on in
            // StartButton_Click.
            if (!CheckFunctionRestrictionVPH(usb, MESSAGE_WINDOW_CHECK_TITLE, out isJudged))
            {
                Close();
                return;
            }

            UnQuoteControlHeader(this.Content as FrameworkElement);

            // The combo boxes list the captions from the definition file, and the initial
            // selection is the configured init_value index.
            foreach (String candidateString in OperationDirection.candidate_list)
            {
                operationDirectionComboBox.Items.Add(candidateString);
            }
            operationDirectionComboBox.SelectedIndex = OperationDirection.init_value;

            // The start-position combo box binds to StartPosition objects, so
            // ReflectToStartPotision finds its selection by DeviceValue.
            StartPositions startPositions = configData_.StartPositions;
            List<StartPosition> positionlist = startPositions.StartPositionList;
            startPositionComboBox.ItemsSource = positionlist;
            ReflectToStartPotision(startPositions.InitValue);

            // These are raw initial values. When the device is connected,
            // ReceiveOperationParameters later replaces them with unit-scaled text through
            // OnDataChanged.
            motionStartPositionTextBox.Text = MotionStartPosition.init_value.ToString();
            startMovementSpeedTextBox.Text = StartPositionMovementSpeed.init_value.ToString();
            distanceTextBox.Text = Distance.init_value.ToString();
            speedTextBox.Text = Speed.init_value.ToString();

            foreach (String candidateString in SELSelection.candidate_list)
            {
                accelerationAndDecelerationSelectionComboBox.Items.Add(candidateString);
            }
            accelerationAndDecelerationSelectionComboBox.SelectedIndex = SELSelection.init_value;
            String sel = SELSelection.candidate_value_list[accelerationAndDecelerationSelectionComboBox.SelectedIndex].ToString();

            stopTimeTextBox.Text = (StopTime.init_value / 100.0).ToString("f");
            sShapedAccDecIncreaseTimeTextBox.Text = SShapeAccelDecelIncreaeTime.init_value.ToString();
            SetTooltip();

            // bExecuteTest stays false until StartPostionTest issues a run.
            bExecuteTest = false;
        }

        /// <summary>
        /// Hides the base Show. The window is shown only after usb has been assigned, which happens
        /// in OnInitialized.
        /// </summary>
        public void Show()
        {
            if (usb != null)
            {
                base.Show();
            }
        }

        /// <summary>
        /// Runs every 500 ms. It handles USB recovery, reads the device run state, maps it to a
        /// configured status group for caption and color, and re-enables the inputs when the device
        /// is not running.
        /// </summary>
        private void StatusCheckTimerTick(object sender, EventArgs e)
        {
            // UsbCloseから戻しているかどうか
            bool isOpenNow = false;

            // After a USB loss, this tick only clears the motor readouts while the port stays
            // closed. Once the port reopens, isOpenNow triggers a reread of all parameters before
            // the normal status check.
            if (currentStatus_ == TestOperationStatus.UsbClose)
            {
                if (!usb.IsOpen)
                {
                    ResetMotorStateParameters();        // 動作状態をクリアして終了
                    return;
                }
                else
                {
                    isOpenNow = true;
                }
            }

            bool prevIsRunning = false;

            try
            {
                //UsbCloseから戻した場合は、再度パラメータを取得する。
                if (isOpenNow)
                {
                    // newStopTimeRangeFlag is refreshed first, because ReceiveOperationParameters
                    // picks StopTime or OldStopTime from it. The status returns to None after the
                    // reread.
                    newStopTimeRangeFlag = usb.GetDeviceVersionFromD976();
                    ReceiveDeviceCommandSettingUnit();
                    ReceiveOperationParameters();
                    ReceiveUSBDisconnectionSetting();
                    currentStatus_ = TestOperationStatus.None;
                }

                // Nothing more happens while neither the device (MW 902) nor the window's own
                // status reports a run. This early return also skips the control enabling at the
                // end of the method.
                bool currentIsRunning = IsRunning();
                if (!IsRunningFromDevice()
                    && !currentIsRunning)
                {
                    //動作状態でない場合は、以下の処理を行わない。
                    return;
                }

                // The long value at MW 984 is passed on as the execute count that status captions
                // can show.
                int writeD984 = usb.ReadLongData(Usb.DeviceTypes.MW, 984, Usb.AccessModeCheck.NON_CHECK);

                // Finds the status group whose DeviceValue equals the status just read. No match
                // gives null, and ReflectOperationStatus then blanks the status.
                int operationStatus = RecieveOperationStatus();
                OperationStatusGroup currentStatusGroup = configData_.StatusGroups.GroupList.Find(
                    (OperationStatusGroup g) => { return g.DeviceValue == operationStatus; });

                Logger.Debug(LOG_EVENT_ID, "operationStatus={0}", operationStatus);

                // prevIsRunning here means the device-reported group is Running. In that case
                // units and parameters are reread each tick, so the window follows changes made on
                // the device.
                prevIsRunning = (currentStatusGroup != null && currentStatusGroup.GroupType == OperationStatusGroupTypes.Running);

                if (prevIsRunning)
                {
                    ReceiveDeviceCommandSettingUnit();
                    ReceiveOperationParameters();
                }

                ReflectOperationStatus(currentStatusGroup, isExecutedCycleStop_, writeD984);

                // currentIsRunning was taken before ReflectOperationStatus updated currentStatus_.
                // Buttons are therefore recomputed only when the device state differs from the
                // window's status before this tick, or right after USB recovery; otherwise a
                // command such as CycleStop stays as set.
                if (prevIsRunning != currentIsRunning || isOpenNow)
                {
                    // 動作指令実行でもサイクル停止中でないか。打切り中でないか。
                    ReflectOprationStatusToButton();
                }
            }
            catch (UsbException)
            {
                // A USB error counts as not running. If the window thought a run was active, it
                // switches to the UsbClose display.
                prevIsRunning = false;

                if (IsRunning())
                {
                    ReflectOperationStatusForUsbClose();
                }
            }

            // The cycle-stop flag survives only while the status is Running, NormalStop or
            // UsbClose. Any other status clears it, so the next run starts without a pending cycle
            // stop.
            if (currentStatus_ != TestOperationStatus.Running && currentStatus_ != TestOperationStatus.NormalStop && currentStatus_ != TestOperationStatus.UsbClose)
            {
                isExecutedCycleStop_ = false;
            }

            // Inputs are enabled exactly when the device-reported group is not Running.
            PositioningTestControlStatus(!prevIsRunning);
        }

        /// <summary>
        /// Reads the status device named in the definition file at the width it declares. A bit
        /// becomes 1 or 0, and an unknown size gives 0.
        /// </summary>
        private int RecieveOperationStatus()
        {
            OperationStatusGroups statusGroups = configData_.StatusGroups;
            Usb.DeviceTypes deviceType;
            int deviceNo;

            Usb.SplitDeviceCode(statusGroups.DeviceAddress, out deviceType, out deviceNo);

            switch (statusGroups.DeviceSize)
            {
                case DeviceValueTypes.Bit:
                    if (usb.ReadBitData(deviceType, deviceNo, Usb.AccessModeCheck.NON_CHECK))
                    {
                        return 1;
                    }
                    else
                    {
                        return 0;
                    }
                case DeviceValueTypes.Word:
                    return usb.ReadWordData(deviceType, deviceNo, Usb.AccessModeCheck.NON_CHECK);
                case DeviceValueTypes.Long:
                    return usb.ReadLongData(deviceType, deviceNo, Usb.AccessModeCheck.NON_CHECK);
                default:
                    return 0;
            }
        }

        /// <summary>
        /// Picks the OperationStatus that describes the group and builds its caption. CycleStopFlag
        /// groups choose by whether a cycle stop was issued, AbnormalStopType groups choose by the
        /// alarm kind, and None groups take the first entry. An unknown switch type gives an empty
        /// caption with status left null.
        /// </summary>
        private string CreateOperationStatusCaption(OperationStatusGroup group, bool isExecutedCycleStop, int executeCount, out OperationStatus status)
        {
            status = null;
            List<OperationStatus> statusList = group.StatusList;
            switch (group.SwitchType)
            {
                case OperationStatusSwitchTypes.CycleStopFlag:
                    status = statusList.Find(
                       (OperationStatus s) => { return s.IsCycleStop == isExecutedCycleStop; });
                    return CreateOperationStatusCaption(status, executeCount);
                case OperationStatusSwitchTypes.AbnormalStopType:
                    return CreateAbnormalStopCaption(statusList, executeCount, out status);
                case OperationStatusSwitchTypes.None:
                    status = group.StatusList[0];
                    return CreateOperationStatusCaption(status, executeCount);
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Captions that display the count are format strings; for example, a caption "Run {0}"
        /// with executeCount 3 gives "Run 3". Other captions are returned unchanged.
        /// </summary>
        private string CreateOperationStatusCaption(OperationStatus status, int executeCount)
        {
            string caption = status.Caption;
            if (status.DisplaysExecuteCount)
            {
                caption = string.Format(caption, executeCount);
            }
            return caption;
        }

        /// <summary>
        /// With alarm data, the count fills {0} and the data fills {1} when the count is shown.
        /// Otherwise the data fills {0}.
        /// </summary>
        private string CreateOperationStatusCaption(OperationStatus status, int executeCount, string alarmData)
        {
            string caption = status.Caption;
            if (status.DisplaysExecuteCount)
            {
                caption = string.Format(caption, executeCount, alarmData);
            }
            else
            {
                caption = string.Format(caption, alarmData);
            }
            return caption;
        }

        /// <summary>
        /// Alarms ("AL") take priority over warnings ("FL"). With neither present, the stop is
        /// treated as a forced stop, and its caption carries no alarm text.
        /// </summary>
        private string CreateAbnormalStopCaption(List<OperationStatus> statusList, int executeCount, out OperationStatus  status)
        {
            status = null;
            string alarmData = string.Empty;

            if (RecieveAlarmData("AL", out alarmData))
            {
                status = statusList.Find((OperationStatus s) => { return s.AbnormalStopType == AbnoramlStopTypes.AlamStop; });
                return CreateOperationStatusCaption(status, executeCount, alarmData);
            }
            string warningData = string.Empty;
            if (RecieveAlarmData("FL", out warningData))
            {
                status = statusList.Find((OperationStatus s) => { return s.AbnormalStopType == AbnoramlStopTypes.WarningStop; });
                return CreateOperationStatusCaption(status, executeCount, warningData);
            }

            status = statusList.Find((OperationStatus s) => { return s.AbnormalStopType == AbnoramlStopTypes.ForcedStop; });
            return CreateOperationStatusCaption(status, executeCount);
        }

        /// <summary>
        /// Asks DeviceStatus for the alarm entries of the given code. Only data is kept, and a
        /// count of zero means no such alarm.
        /// </summary>
        private bool RecieveAlarmData(string code, out string data)
        {
            data = string.Empty;
            string type = string.Empty;
            string errornm = string.Empty;
            int count = 0;
            des_.GetDeviceAlarm(code, out type, out data, out errornm, out count);
            return count != 0;
        }

        /// <summary>
        /// For Running, the color alternates between the status color and transparent on each call,
        /// so with the 500 ms status timer the status area blinks. The check compares against the
        /// shared Brushes.Transparent instance, which a newly created brush never equals. Stopped
        /// groups always get the status color.
        /// </summary>
        private Brush ConvertToOperationStatusColor(Brush currentColor, OperationStatusGroupTypes groupType, ZalroRo.Application.Data.Files.TestOperation.Color statusColor)
        {
            switch (groupType)
            {
                case OperationStatusGroupTypes.Running:
                    if (currentColor == Brushes.Transparent)
                    {
                        return new SolidColorBrush(System.Windows.Media.Color.FromRgb(statusColor.R, statusColor.G, statusColor.B));
                    }
                    else
                    {
                        return Brushes.Transparent;
                    }
                case OperationStatusGroupTypes.None:
                case OperationStatusGroupTypes.NormalStop:
                case OperationStatusGroupTypes.AbnormalStop:
                    return new SolidColorBrush(System.Windows.Media.Color.FromRgb(statusColor.R, statusColor.G, statusColor.B));
                default:
                    return Brushes.Transparent;
            }
        }

        /// <summary>
        /// Turns the group type, and for abnormal stops the stop kind, into the window's
        /// TestOperationStatus. Anything unmatched becomes Unknown, which IsRunning and the buttons
        /// treat as not running.
        /// </summary>
        private void UpdateCurrentStatus(OperationStatusGroupTypes groupType, AbnoramlStopTypes abnormalStopType)
        {
            switch (groupType)
            {
                case OperationStatusGroupTypes.Running:
                    currentStatus_ = TestOperationStatus.Running;
                    break;
                case OperationStatusGroupTypes.NormalStop:
                    currentStatus_ = TestOperationStatus.NormalStop;
                    break;
                case OperationStatusGroupTypes.AbnormalStop:
                    switch (abnormalStopType)
                    {
                        case AbnoramlStopTypes.AlamStop:
                            currentStatus_ = TestOperationStatus.AlramStop;
                            break;
                        case AbnoramlStopTypes.WarningStop:
                            currentStatus_ = TestOperationStatus.WarningStop;
                            break;
                        case AbnoramlStopTypes.ForcedStop:
                            currentStatus_ = TestOperationStatus.ForcedStop;
                            break;
                        case AbnoramlStopTypes.None:
                        default:
                            currentStatus_ = TestOperationStatus.Unknown;
                            break;
                    }
                    break;
                case OperationStatusGroupTypes.None:
                default:
                    currentStatus_ = TestOperationStatus.Unknown;
                    break;
            }
        }

        /// <summary>
        /// Shows the caption and background for a status group and updates currentStatus_. A null
        /// group blanks the display and sets Unknown.
        /// </summary>
        private void ReflectOperationStatus(OperationStatusGroup group, bool isExecutedCycleStop, int executeCount)
        {
            if (group == null)
            {
                statusTextBlock.Text = string.Empty;
                statusGrid.Background = Brushes.Transparent;
                currentStatus_ = TestOperationStatus.Unknown;
                return;
            }

            OperationStatusGroupTypes groupType = group.GroupType;
            Logger.Debug(LOG_EVENT_ID, "groupType={0}", groupType);

            OperationStatus  operationStatus = null;
            statusTextBlock.Text = CreateOperationStatusCaption(group, isExecutedCycleStop, executeCount, out operationStatus);

            // With no matching status entry, the background goes transparent.
            Brush currentColor = Brushes.Transparent;
            if (operationStatus != null)
            {
                currentColor = ConvertToOperationStatusColor(statusGrid.Background, groupType, operationStatus.Color);
            }
            statusGrid.Background = currentColor;

            UpdateCurrentStatus(groupType, operationStatus.AbnormalStopType);
        }

        /// <summary>
        /// Called when a run is started, so the window shows Running and the stop buttons at once,
        /// before the device reports its state. The cycle-stop flag is cleared for the new run.
        /// </summary>
        private void ReflectOperationStatusForRunning(int executeCount)
        {
            OperationStatusGroup group = configData_.StatusGroups.GroupList.Find(
                (OperationStatusGroup g) => { return g.GroupType == OperationStatusGroupTypes.Running; });

            this.isExecutedCycleStop_ = false;
            ReflectOperationStatus(group, this.isExecutedCycleStop_, executeCount);
            ReflectOprationStatusToButton();
        }

        /// <summary>
        /// Marks the link as lost with a red background and the UsbClose status, and recomputes the
        /// button commands. StatusCheckTimerTick then watches for the port to reopen.
        /// </summary>
        private void ReflectOperationStatusForUsbClose()
        {
            currentStatus_ = TestOperationStatus.UsbClose;
            statusTextBlock.Text = LanguageXmlSettings.getValue("testOperationStatusUsbClose");
            statusGrid.Background = Brushes.Red;
            ReflectOprationStatusToButton();
        }

        /// <summary>
        /// Runs at the motor timer interval. The interval is updated first, so a change takes
        /// effect from the next tick.
        /// </summary>
        private void MotorStateCheckTimerTick(object sender, EventArgs e)
        {
            UpdateMotorStateCheckTimerInterval();

            var dataSet = this.Data as PositioningTestOperationDataSet;

            // USBが切れている状態でかつ電源も落ちている場合は更新を行わない
            if (currentStatus_ == TestOperationStatus.UsbClose && !usb.IsOpen)
            {
                // Reading is skipped while a USB loss is known and the port is still closed.
                // StatusCheckTimerTick clears the readouts in that state.
                return;
            }

            // A read error zeroes the readouts and shows the stop image instead of leaving old
            // values on screen.
            try
            {
                ReceiveMotorStateParameters();
            }
            catch (UsbException)
            {
                ResetMotorStateParameters();
            }
        }

        /// <summary>
        /// When a frequency spectrum, frequency response measurement or oscilloscope window is
        /// displayed, the interval becomes timeSpan200mm_ (160 ms); otherwise it is timeSpan50mm_
        /// (48 ms). The interval is only assigned when it differs from the current one.
        /// </summary>
        private void UpdateMotorStateCheckTimerInterval()
        {
            bool needShortInterval = false;

            if (IsWindowDisplayed(new List<Type> { typeof(FrequencySpectrumWindow), typeof(FrequencyResponseMeasurementWindow), typeof(ZalroRo.Application.Windows.View.IOscilloscopeWindow) }) != null)
            {
                needShortInterval = true;
            }

            if (needShortInterval)
            {
                if (motorStateCheckTimer_.Interval != timeSpan200mm_)
                {
                    motorStateCheckTimer_.Interval = timeSpan200mm_;
                }
            }
            else
            {
                if (motorStateCheckTimer_.Interval != timeSpan50mm_)
                {
                    motorStateCheckTimer_.Interval = timeSpan50mm_;
                }
            }

        }
        /// <summary>
        /// 位置決めテスト動作の実行状態を外部から取得するメソッド
        /// </summary>
        public bool bExecuteTest { get; set; }

        /// <summary>
        /// Start button handler. The same button starts a run when idle and stops one while the
        /// device reports running.
        /// </summary>
        private void StartButton_Click(object sender, RoutedEventArgs e)
        {
            PositioningTestOperationDataSet dataSet = this.Data as PositioningTestOperationDataSet;

            bool isJudged = false;

            // The function check may close the window. isJudged false means the check could not be
            // made, and the window is marked as disconnected.
            if (!CheckFunctionRestrictionVPH(usb, MESSAGE_WINDOW_CHECK_TITLE, out isJudged))
            {
                Close();
                return;
            }

            if (isJudged == false)
            {
                ReflectOperationStatusForUsbClose();
                return;
            }

            // Distance, speed and stop time must pass their range checks before anything is sent.
            if (!InputValueCheck())
            {
                return;
            }

            try
            {
                if (usb.IsOpen)
                {
                    // While the device reports a run, the button acts as a stop. DecelerationStop
                    // issues a cycle stop or a deceleration stop, depending on the current button
                    // command.
                    if (IsRunningFromDevice())
                    {
                        DecelerationStop();
                        ReflectOprationStatusToButton();
                    }
                    else
                    {
                        // A requested cycle stop is refused up front when the device cannot
                        // perform one.
                        if (toggleButtonCycleStop.IsChecked == true && usb.CanCycleStop() == false)
                        {
                            MessageBox.Show(LanguageXmlSettings.getValue("testOperationCantCycleStop"), MESSAGE_TITLE, MessageBoxButton.OK, MessageBoxImage.Hand);
                            return;
                        }

                        if (!CheckHcp())
                        {
                            return;
                        }

                        // The reflection device packs settings as decimal digits: digit 3 is the
                        // command unit and digit 2 is the setting unit, as
                        // ReceiveDeviceCommandSettingUnit also reads them. For example, 321 gives
                        // command unit 3 and setting unit 2.
                        int setValue = usb.ReadLongData(ReflectionDevice.device_type, ReflectionDevice.device_number, Usb.AccessModeCheck.NON_CHECK);
                        setValue = GetSpecifiedDigitValue(setValue, 3, 3);
                        int speedValue = usb.ReadLongData(ReflectionDevice.device_type, ReflectionDevice.device_number, Usb.AccessModeCheck.NON_CHECK);
                        speedValue = GetSpecifiedDigitValue(speedValue, 2, 2);

                        // The device's stop-time range version is read again to catch a change
                        // since the parameters were last received.
                        bool runningStartNewTimeRangeFlag = usb.GetDeviceVersionFromD976();

                        // Both units must equal the ones the window last read. Otherwise the user
                        // is asked whether to reload the parameters from the device before
                        // starting.
                        if (commandUnit == setValue && settingUnit == speedValue)
                        {
                            //停止時間範囲設定不正
                            if (newStopTimeRangeFlag == runningStartNewTimeRangeFlag)
                            {
                                // Units are reread right before the start, so the DataSet's
                                // CommandUnit matches the device.
                                ReceiveDeviceCommandSettingUnit();
                                StartPostionTest(dataSet);
                            }
                            else
                            {
                                // A range change stops the start. Storing the new flag means the
                                // next click does not warn again, and the range label and
                                // StopTimeInputCheck then use the new range.
                                MessageBox.Show(MESSAGE_STOPTIME_RANGE_DIFFERENCE, MESSAGE_WARNING_WINDOW_TITLE, MessageBoxButton.OK, MessageBoxImage.Warning);
                                newStopTimeRangeFlag = runningStartNewTimeRangeFlag;    //NG時にパラメータを読み直さないために停止時間範囲フラグを差し替える。
                                ReceiveDeviceCommandSettingUnit();
                                return;
                            }
                        }
                        else
                        {
                            // The same question is asked for either mismatch. Yes reloads
                            // everything from the device and starts, while No cancels.
                            MessageBoxResult messageBoxResult = MessageBoxResult.None;
                            if (commandUnit != setValue)
                            {
                                messageBoxResult = MessageBox.Show(MESSAGE_DEVICE_UNIT_DIFFERENCE, MESSAGE_WINDOW_CHECK_TITLE, MessageBoxButton.YesNo, MessageBoxImage.Question);
                            }
                            else if (settingUnit != speedValue)
                            {
                                messageBoxResult = MessageBox.Show(MESSAGE_DEVICE_UNIT_DIFFERENCE, MESSAGE_WINDOW_CHECK_TITLE, MessageBoxButton.YesNo, MessageBoxImage.Question);

                            }

                            if (messageBoxResult == MessageBoxResult.Yes)
                            {
                                //パラメータを強制的に読み込んで同期させる
                                ReceiveDeviceCommandSettingUnit();
                                ReceiveOperationParameters();
                                ReceiveUSBDisconnectionSetting();

                                // After the reload the stop-time range flag is refreshed too. The
                                // start only follows if the flag still matches the value read
                                // earlier in this click.
                                newStopTimeRangeFlag = usb.GetDeviceVersionFromD976();
                                if (newStopTimeRangeFlag == runningStartNewTimeRangeFlag)
                                {
                                    StartPostionTest(dataSet);
                                }
                                else
                                {
                                    MessageBox.Show(MESSAGE_STOPTIME_RANGE_DIFFERENCE, MESSAGE_WARNING_WINDOW_TITLE, MessageBoxButton.OK, MessageBoxImage.Warning);
                                    newStopTimeRangeFlag = runningStartNewTimeRangeFlag;    //NG時にパラメータを読み直さないために停止時間範囲フラグを差し替える。
                                    ReceiveDeviceCommandSettingUnit();
                                    return;
                                }

                            }
                            else if (messageBoxResult == MessageBoxResult.No)
                            {
                                return;
                            }
                        }
                    }
                }
                else
                {
                    // With the port closed, the start is refused and the window shows the
                    // disconnected state.
                    MessageBox.Show(MESSAGE_CONNECT_ERROR, MESSAGE_TITLE, MessageBoxButton.OK, MessageBoxImage.Hand);
                    ReflectOperationStatusForUsbClose();
                    return;
                }
            }
            catch (UsbException)
            {
                // After a USB error during the start, inputs are re-enabled, the error is reported
                // and the disconnected state is shown.
                PositioningTestControlStatus(true);
                MessageBox.Show(MESSAGE_CONNECT_ERROR, MESSAGE_TITLE, MessageBoxButton.OK, MessageBoxImage.Hand);
                ReflectOperationStatusForUsbClose();
                return;
            }
        }

        /// <summary>
        /// The signal is checked only for start positions that require it, and only with the HCP
        /// toggle on. The flag device is read, shifted right by Bit and masked to its lowest bit.
        /// For example, 10 (binary 1010) with Bit 1 gives 1 and the run may start; with Bit 0 it
        /// gives 0 and an error is shown.
        /// </summary>
        private bool CheckHcp()
        {
            StartPosition startPosition = startPositionComboBox.SelectedItem as StartPosition;
            if (startPosition.IsCheckHcp && hcpLimitToggleButton.IsChecked == true)
            {
                ZalroRo.Application.Data.Files.DeviceFlag device = configData_.HcpSignal;
                int deviceValue = ReadDeviceValue(device.DeviceAddress, device.DeviceDataSize) >> device.Bit & 0x01;
                if (deviceValue == 0)
                {
                    String message = LanguageXmlSettings.getValue("testOperationCantRunBecauseHCPOff");
                    ShowErrorMessage(message);
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// After confirmation, marks the window as running and locks the inputs. It then writes
        /// every setting to the device before entering self-check mode and issuing the run command.
        /// </summary>
        private void StartPostionTest(PositioningTestOperationDataSet cd)
        {
            MessageBoxResult result = MessageBox.Show(MESSAGE_POSITION_TEST_STARTING, MESSAGE_TITLE, MessageBoxButton.OKCancel, MessageBoxImage.Warning, MessageBoxResult.Cancel);
            if (result == MessageBoxResult.OK)
            {
                //BulkDataSetReceiveでは実行停止しないのでここでリフレクションする。
                ReflectOperationStatusForRunning(0);
                PositioningTestControlStatus(false);
                // Stop time, acceleration selection, direction and start position are packed into
                // one decimal value. For example, StopTime 2, selection 1, direction 0 and start
                // position 3 give 2000 + 100 + 0 + 3 = 2103. Each of the lower three digits holds
                // one field only while that field stays within 0 to 9.
                int startValue = (cd.StopTime * 1000) + (cd.AccelerationAndDeceleration * 100) + (cd.OperationDirection * 10) + (cd.StartPosition);
                usb.WriteLongData(OperationDirection.device_type, OperationDirection.device_number, startValue);
                usb.WriteLongData(MotionStartPosition.device_type, MotionStartPosition.device_number, cd.MotionStartPosition);
                usb.WriteLongData(StartPositionMovementSpeed.device_type, StartPositionMovementSpeed.device_number, cd.StartPositionMovementSpeed);
                usb.WriteLongData(Distance.device_type, Distance.device_number, cd.Distance);
                usb.WriteLongData(Speed.device_type, Speed.device_number, cd.Speed);
                // The times of every selection are written, not just the chosen one, so the board
                // holds all of currentSELValues. With pulse sync checked, the chosen selection's
                // S-curve time is also written to its pulseSynchro device.
                foreach (var value in SelDic)
                {
                    usb.WriteLongData(SelDic[value.Key].accel.device_type, SelDic[value.Key].accel.device_number, currentSELValues[value.Key].accelerationTimeValue);
                    usb.WriteLongData(SelDic[value.Key].decel.device_type, SelDic[value.Key].decel.device_number, currentSELValues[value.Key].decelerationTimeValue);
                    usb.WriteLongData(SelDic[value.Key].sShape.device_type, SelDic[value.Key].sShape.device_number, currentSELValues[value.Key].sShapeAccelDecelTimeValue);
                    if (true == pulseSynchroCheckBox.IsChecked)
                    {
                        if (cd.AccelerationAndDeceleration.ToString() == value.Key)
                        {
                            WriteSCurveTime1(SelDic[value.Key].pulseSynchro, currentSELValues[value.Key].sShapeAccelDecelTimeValue);
                        }
                    }
                }
                usb.WriteLongData(SShapeAccelDecelIncreaeTime.device_type, SShapeAccelDecelIncreaeTime.device_number, cd.SShapeAccelDecelIncreaeTime);
                usb.WriteWordData(DisconnectionSettings.device.device_type, DisconnectionSettings.device.device_number, cd.UsbDisconnectOperationStatus);
                //Device制御に登録
                //この関数内で、usb.IsOpenチェックが行われている。
                usb.StartSelfDiagnosisMode("D900", SELF_CHECK_MODE_COMMAND);
                // The run is issued only if MW 900 reads 1 after self-check mode was requested. MW
                // 901 is first set to the stop value and then to SELF_CHECK_EXE_COMMAND.
                int val = usb.ReadWordData(Usb.DeviceTypes.MW, 900, Usb.AccessModeCheck.NON_CHECK);
                if (val == 1)
                {
                    usb.WriteWordData(Usb.DeviceTypes.MW, 901, POSITIONING_TEST_STOP_VALUE);
                    usb.WriteWordData(Usb.DeviceTypes.MW, 901, SELF_CHECK_EXE_COMMAND);
                    // These flags let CopySCurveTime1 later offer to copy the S-curve time when
                    // the run was made without pulse sync.
                    executedRunTestOperation_ = true;

                    isSynchroRunTestOperation_ = (true == pulseSynchroCheckBox.IsChecked);
                }
                // bExecuteTest is set after the writes, whether or not MW 900 read 1.
                bExecuteTest = true;
            }
        }

        /// <summary>
        /// When not running, the command is Run. While running, the first refresh after a start
        /// with the cycle-stop toggle on and no cycle stop issued gives CycleStop. Every other case
        /// gives DecelerationStop, including the next refresh after CycleStop.
        /// </summary>
        private void UpdateStartButtonCommand()
        {
            if (!IsRunning())
            {
                startButtonCommand_ = TestOperationCommands.Run;
                return;
            }

            if (startButtonCommand_ == TestOperationCommands.Run)
            {
                if (toggleButtonCycleStop.IsChecked == true && !isExecutedCycleStop_)
                {
                    startButtonCommand_ = TestOperationCommands.CycleStop;
                    return;
                }
            }
            startButtonCommand_ = TestOperationCommands.DecelerationStop;
            return;
        }

        /// <summary>
        /// The end button closes the window when idle and becomes an emergency stop while a run is
        /// shown.
        /// </summary>
        private void UpdateEndButtonCommand()
        {
            if (!IsRunning())
            {
                endButtonCommand_ = TestOperationCommands.Exit;
                return;
            }
            else
            {
                endButtonCommand_ = TestOperationCommands.EmergencyStop;
                return;
            }
        }

        /// <summary>
        /// Sets the caption for a command, with a pale yellow or pink background for the stop
        /// commands. Run and Exit clear the local Background, so the style's default returns.
        /// </summary>
        private void ReflectCommandToButton(Button button, TestOperationCommands command)
        {
            string buttonContent = string.Empty;
            Brush buttonBackground = Brushes.Transparent;

            switch (command)
            {
                case TestOperationCommands.Run:
                    buttonContent = LanguageXmlSettings.getValue("commonStart");
                    break;
                case TestOperationCommands.CycleStop:
                    buttonContent = LanguageXmlSettings.getValue("testOperationCycleStopRequest");
                    buttonBackground = PALE_YELLOW;
                    break;
                case TestOperationCommands.DecelerationStop:
                    buttonContent = LanguageXmlSettings.getValue("testOperationDeceleration");
                    buttonBackground = PALE_YELLOW;
                    break;
                case TestOperationCommands.EmergencyStop:
                    buttonContent = LanguageXmlSettings.getValue("testOperationForced");
                    buttonBackground = PINK;
                    break;
                case TestOperationCommands.Exit:
                    buttonContent = LanguageXmlSettings.getValue("commonCloseX");
                    break;
                default:
                    break;
            }

            button.Content = buttonContent;
            if (buttonBackground == Brushes.Transparent)
            {
                button.ClearValue(BackgroundProperty);
            }
            else
            {
                button.Background = buttonBackground;
            }
        }

        /// <summary>
        /// The commands are recomputed from currentStatus_ before both buttons are redrawn, so
        /// callers must update the status first.
        /// </summary>
        private void ReflectOprationStatusToButton()
        {
            UpdateStartButtonCommand();
            UpdateEndButtonCommand();

            ReflectCommandToButton(startButton, startButtonCommand_);
            ReflectCommandToButton(endButton, endButtonCommand_);
        }

        /// <summary>
        /// In emergency-stop mode, the click writes the stop value through ForceStopExecute instead
        /// of closing.
        /// </summary>
        private void EndButton_Click(object sender, RoutedEventArgs e)
        {
            if (endButtonCommand_ == TestOperationCommands.Exit)
            {
                this.Close();
                return;
            }

            ForceStopExecute();
        }

        /// <summary>
        /// Writes the stop value to MW 901 only when the port is open and the device reports a run.
        /// USB errors are swallowed, so this path shows no dialog.
        /// </summary>
        private void ForceStopExecute()
        {
            try
            {
                //動かしていない場合は、何もしない。
                if (usb.IsOpen)
                {
                    var dataSet = this.Data as PositioningTestOperationDataSet;
                    if (IsRunningFromDevice())
                    {
                        usb.WriteWordData(Usb.DeviceTypes.MW, 901, POSITIONING_TEST_STOP_VALUE);
                    }
                }
            }
            catch (UsbException)
            {
                // 何もしない
            }
        }

        /// <summary>
        /// True when MW 902 holds POSITIONING_TEST_RUNINIG_STATUS. The device is read on every
        /// call.
        /// </summary>
        private bool IsRunningFromDevice()
        {
            return usb.ReadWordData(Usb.DeviceTypes.MW, 902, Usb.AccessModeCheck.NON_CHECK) == POSITIONING_TEST_RUNINIG_STATUS;
        }

        /// <summary>
        /// Returns the window's own view of the run from the last status update, without accessing
        /// the device.
        /// </summary>
        private bool IsRunning()
        {
            return (currentStatus_ == TestOperationStatus.Running);
        }

        /// <summary>
        /// Closing handler. It blocks closing during a run, may copy the S-curve time, asks to
        /// switch back to normal mode, and restarts the device connection.
        /// </summary>
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            try
            {
                // The safety status is cleared on entry. finally sets it back, and saves the
                // settings, only when closing goes ahead.
                GlobalVariableSet.SetSafetyStatus(GlobalVariableSet.WindowType.PositioningTestOperationWindow, false);

                // A run shown in the window blocks closing without a message.
                if (IsRunning())
                {
                    e.Cancel = true;
                    return;
                }

                // Inactive windows and silent mode close without the checks below and without the
                // restart.
                if (!IsActive)
                {
                    return;
                }

                if (this.isSilentMode)
                {
                    return;
                }

                if (IsRunningFromDevice())
                {
                    MessageBox.Show(MESSAGE_NOT_STOPPED_ERROR, MESSAGE_TITLE, MessageBoxButton.OK, MessageBoxImage.Hand);
                    e.Cancel = true;
                    return;
                }

                //パラメータ設定・自動応答調整によるモード判定
                if (false == usb.IsEnableStopSelfDiagnosisMode())
                {
                    // When self-check mode may not be stopped yet, the window closes without the
                    // restart below.
                    return;
                }

                try
                {
                    // Before leaving, the S-curve time of the current selection may be copied to
                    // the board. A write failure keeps the window open.
                    int selIndex = accelerationAndDecelerationSelectionComboBox.SelectedIndex;
                    CopySCurveTime1(selIndex);
                }
                catch (UsbException)
                {
                    ShowMessageWriteError();
                    e.Cancel = true;
                    return;
                }

                // The user must confirm the switch back to normal mode, and CheckDeviceRestart
                // must allow a restart, before DeviceConnectService restarts the connection.
                string message = String.Format(MESSAGE_POSITION_TEST_CLOSING, MESSAGE_WINDOW_CHECK_TITLE);
                if ((MessageBoxResult.OK != MessageBox.Show(message, MESSAGE_TITLE, MessageBoxButton.OKCancel, MessageBoxImage.Warning)))
                {
                    e.Cancel = true;
                    return;
                }

                if (!CheckDeviceRestart(Usb.ParameterStatus.Restart))
                {
                    e.Cancel = true;
                    return;
                }

                ServiceFactory.Instance.DeviceConnectService.Restart(this.connection_);
            }
            catch (RestartException ex)
            {
                // A failed restart is logged and reported, but the window still closes and finally
                // saves the settings.
                Logger.ErrorException(LOG_EVENT_ID, ex);
                ShowUsbErrorMessage(usb, true);
                return;
            }
            catch
            {
                // Any other error also lets the window close.
                return;
            }
            finally
            {
                if (!e.Cancel)
                {
                    WriteConfigFile();
                    GlobalVariableSet.SetSafetyStatus(GlobalVariableSet.WindowType.PositioningTestOperationWindow, true);
                }
            }
        }

        /// <summary>
        /// Releases the shared Usb object (pairing with SelfDiagnosisCountUp), stops both timers
        /// and unregisters the window from WindowManager.
        /// </summary>
        private void WindowBase_Closed(object sender, EventArgs e)
        {
            //解放する。
            usb.SelfDiagnosisCountDown();
            usb = null;

            if (StatusCheckTimer != null)
            {
                StatusCheckTimer.Stop();
            }
            if (motorStateCheckTimer_ != null)
            {
                motorStateCheckTimer_.Stop();
            }
            //ウィンドウ管理追加
            WindowManager.Instance.RemoveManagedWindow(WindowManager.Types.TestOperation, serialNumber_);
        }

        /// <summary>
        /// コマンド単位と指令単位が変わった時、アプリケーションでの処理。
        /// </summary>
        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
        private void SetCommandUnitAndSettingUnit(PositioningTestOperationDataSet ds, int startCommandUnit, int startSettingUnit)
        {
            //制御パラメータ更新する。
            this.updateParameter = true;

            // The window's unit fields are overwritten here, so callers may pass units read from
            // the device or taken from the global settings. updateParameter, set just before,
            // stays true until the end, so the DataSet changes below reach the controls.
            commandUnit = startCommandUnit;
            settingUnit = startSettingUnit;

            // Setting unit 0 means no unit text. Otherwise GetCommonUnit gives the unit name, and
            // the speed labels append "/sec", for example "mm" and "mm/sec".
            if (startSettingUnit == 0)
            {
                startPositionUnitTextBlock.Text = "";
                millimeterTextBlock.Text = "";
                millimeterPerSecond.Text = "";
                startMovementSpeedUnitTextBlock.Text = "";
                currentPositionUnitTextBlock.Text = "";
                positioningTarget1UnitTextBlock.Text = "";
                positioningTarget2UnitTextBlock.Text = "";
                positioningSpeedUnitTextBlock.Text = "";
            }
            else
            {
                string tmpStr = "";
                GlobalVariableSet.Instance.GetCommonUnit(startSettingUnit, out tmpStr);
                startPositionUnitTextBlock.Text = tmpStr;
                millimeterTextBlock.Text = tmpStr;
                millimeterPerSecond.Text = tmpStr + "/sec";
                startMovementSpeedUnitTextBlock.Text = tmpStr + "/sec";
                currentPositionUnitTextBlock.Text = tmpStr;
                positioningTarget1UnitTextBlock.Text = tmpStr;
                positioningTarget2UnitTextBlock.Text = tmpStr;
                positioningSpeedUnitTextBlock.Text = tmpStr + "/sec";
            }

            double tmpDoubleVal = 0;
            string str = "";
            GlobalVariableSet.Instance.GetCommonPrecision(startCommandUnit, out str);
            // If the precision text does not parse, CommandUnit and CommandUnitInv keep their
            // previous values.
            if (Double.TryParse(str, NumberStyles.Any, NumberFormatInfo.InvariantInfo, out tmpDoubleVal))
            {
                ds.CommandUnit = tmpDoubleVal;
                ds.CommandUnitInv = CalcDoubleDivide(1, tmpDoubleVal);
            }

            string formatStr = "f" + Math.Abs(Math.Log10(ds.CommandUnit));

            //移動量の表示
            startPositionRangeTextBlock.Text = String.Format(GENERAL_RANGE,
                (MotionStartPosition.min_value * ds.CommandUnit).ToString(formatStr),
                (MotionStartPosition.max_value * ds.CommandUnit).ToString(formatStr));
            // Range labels show the configured limits in display units. For example, a min of 0
            // and a max of 100000 steps at CommandUnit 0.01 show as "0.00" and "1000.00" in the
            // GENERAL_RANGE format.
            startMovementSpeedRangeTextBlock.Text = String.Format(GENERAL_RANGE,
                (StartPositionMovementSpeed.min_value * ds.CommandUnit).ToString(formatStr),
                (StartPositionMovementSpeed.max_value * ds.CommandUnit).ToString(formatStr));
            distanceRangeTextBlock.Text = String.Format(GENERAL_RANGE, (Distance.min_value * ds.CommandUnit).ToString(formatStr), (Distance.max_value * ds.CommandUnit).ToString(formatStr));
            speedRangeTextBlock.Text = String.Format(GENERAL_RANGE, (Speed.min_value * ds.CommandUnit).ToString(formatStr), (Speed.max_value * ds.CommandUnit).ToString(formatStr));
            // The stop-time range follows newStopTimeRangeFlag: StopTime limits for the new range,
            // OldStopTime limits otherwise, both shown in seconds with three decimals.
            if (newStopTimeRangeFlag)
            {
                stopTimeRangeTextBlock.Text = String.Format(GENERAL_RANGE, (StopTime.min_value / 1000.0).ToString("F3"), (StopTime.max_value / 1000.0).ToString("F3"));
            }
            else
            {
                stopTimeRangeTextBlock.Text = String.Format(GENERAL_RANGE, (OldStopTime.min_value / 1000.0).ToString("F3"), (OldStopTime.max_value / 1000.0).ToString("F3"));
            }

            this.updateParameter = false;
        }

        /// <summary>
        /// Escape anywhere in the window issues the emergency stop while a run is shown.
        /// </summary>
        private void WindowBase_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                if (IsRunning())
                {
                    ForceStopExecute();
                }
            }
        }

        /// <summary>
        /// Enter in an input box validates it at once and, on success, stores the accepted text as
        /// the value to restore later. Escape behaves like the window handler. dataChangedFlg is
        /// held for the whole handler, so OnDataChanged does not rewrite the boxes.
        /// </summary>
        private void KeyDownEventHandler(object sender, KeyEventArgs e)
        {
            Control loginput = sender as Control;
            if (this.Data == null || loginput == null)
            {
                return;
            }

            this.dataChangedFlg = true;

            if (e.Key == Key.Enter)
            {
                if (distanceTextBox.Equals(loginput))
                {
                    if (DistanceInputCheck())
                    {
                        pre_distance_text = ((TextBox)sender).Text;
                    }
                }
                else if (speedTextBox.Equals(loginput))
                {
                    if (SpeedInputCheck(true))
                    {
                        pre_speed_text = ((TextBox)sender).Text;
                    }
                }
                else if (stopTimeTextBox.Equals(loginput))
                {
                    if (StopTimeInputCheck(true))
                    {
                        pre_stopTime_text = ((TextBox)sender).Text;
                    }
                }
                else if (motionStartPositionTextBox.Equals(loginput))
                {
                    if (MotionStartPositionInputCheck())
                    {
                        pre_motionStartPosition_text = ((TextBox)sender).Text;
                    }
                }
                else if (startMovementSpeedTextBox.Equals(loginput))
                {
                    if (StartPositionMovementSpeedInputCheck())
                    {
                        pre_startMoveSpeed_text = ((TextBox)sender).Text;
                    }
                }
                else if (accelerationTimeTextBox.Equals(loginput))
                {
                    if (AccelerationTimeInputCheck(true))
                    {
                        pre_accelerationTime_text = ((TextBox)sender).Text;
                    }
                }
                else if (decelerationTimeTextBox.Equals(loginput))
                {
                    if (DecelerationTimeInputCheck(true))
                    {
                        pre_decelerationTime_text = ((TextBox)sender).Text;
                    }
                }
                else if (sShapedAccelerationAndDecelerationTimeTextBox.Equals(loginput))
                {
                    if (SAccelDecelTimeInputCheck(true))
                    {
                        pre_accel_decelTime_text = ((TextBox)sender).Text;
                    }
                }
                else if (sShapedAccDecIncreaseTimeTextBox.Equals(loginput))
                {
                    if (sShapedAccDecIncreaseTimeInputCheck(true))
                    {
                        pre_accel_decelIncreseTime_text = ((TextBox)sender).Text;
                    }
                }
            }
            else if (e.Key == Key.Escape)
            {
                if (IsRunning())
                {
                    ForceStopExecute();
                }
            }
            dataChangedFlg = false;
        }

        /// <summary>
        /// GotFocus handlers remember the text at focus time, so a rejected edit returns to it.
        /// </summary>
        private void distanceTextBox_GotFocus(object sender, RoutedEventArgs e)
        {
            TextBox tBox = sender as TextBox;
            pre_distance_text = tBox.Text;
        }
        private void motionStartPositionTextBox_GotFocus(object sender, RoutedEventArgs e)
        {
            TextBox tBox = sender as TextBox;
            pre_motionStartPosition_text = tBox.Text;
        }

        private void startMovementSpeedTextBox_GotFocus(object sender, RoutedEventArgs e)
        {
            TextBox tBox = sender as TextBox;
            pre_startMoveSpeed_text = tBox.Text;
        }

        private void speedTextBox_GotFocus(object sender, RoutedEventArgs e)
        {
            TextBox tBox = sender as TextBox;
            pre_speed_text = tBox.Text;
        }

        private void stopTimeTextBox_GotFocus(object sender, RoutedEventArgs e)
        {
            TextBox tBox = sender as TextBox;
            pre_stopTime_text = tBox.Text;
        }

        private void accelerationTimeTextBox_GotFocus(object sender, RoutedEventArgs e)
        {
            TextBox tBox = sender as TextBox;
            pre_accelerationTime_text = tBox.Text;
        }

        private void decelerationTimeTextBox_GotFocus(object sender, RoutedEventArgs e)
        {
            TextBox tBox = sender as TextBox;
            pre_decelerationTime_text = tBox.Text;
        }

        private void sShapedAccelerationAndDecelerationTimeTextBox_GotFocus(object sender, RoutedEventArgs e)
        {
            TextBox tBox = sender as TextBox;
            pre_accel_decelTime_text = tBox.Text;
        }

        private void sShapedAccDecIncreaseTimeTextBox_GotFocus(object sender, RoutedEventArgs e)
        {
            TextBox tBox = sender as TextBox;
            pre_accel_decelIncreseTime_text = tBox.Text;
        }

        /// <summary>
        /// LostFocus handlers validate the box with messages enabled. They hold dataChangedFlg so
        /// the DataSet write does not come back through OnDataChanged.
        /// </summary>
        private void distanceTextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            dataChangedFlg = true;
            DistanceInputCheck();
            dataChangedFlg = false;
        }
        private void motionStartPositionTextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            dataChangedFlg = true;
            MotionStartPositionInputCheck();
            dataChangedFlg = false;
        }

        private void startMovementSpeedTextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            dataChangedFlg = true;
            StartPositionMovementSpeedInputCheck();
            dataChangedFlg = false;
        }

        private void speedTextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            dataChangedFlg = true;
            SpeedInputCheck(true);
            dataChangedFlg = false;
        }

        private void stopTimeTextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            dataChangedFlg = true;
            StopTimeInputCheck(true);
            dataChangedFlg = false;
        }

        private void accelerationTimeTextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            dataChangedFlg = true;
            AccelerationTimeInputCheck(true);
            dataChangedFlg = false;
        }

        private void decelerationTimeTextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            dataChangedFlg = true;
            DecelerationTimeInputCheck(true);
            dataChangedFlg = false;
        }

        private void sShapedAccelerationAndDecelerationTimeTextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            dataChangedFlg = true;
            SAccelDecelTimeInputCheck(true);
            dataChangedFlg = false;
        }

        private void sShapedAccDecIncreaseTimeTextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            dataChangedFlg = true;
            sShapedAccDecIncreaseTimeInputCheck(true);
            dataChangedFlg = false;
        }

        /// <summary>
        /// After Yes, reloads the stop-time range flag first, then units, run parameters and the
        /// disconnection setting.
        /// </summary>
        private void parameterReceiveButton_Click(object sender, RoutedEventArgs e)
        {
            if (MessageBoxResult.Yes == MessageBox.Show(MESSAGE_RECEIVE_PARAMETER, MESSAGE_TITLE, MessageBoxButton.YesNo, MessageBoxImage.Question))
            {
                try
                {
                    newStopTimeRangeFlag = usb.GetDeviceVersionFromD976();
                    ReceiveDeviceCommandSettingUnit();
                    ReceiveOperationParameters();
                    ReceiveUSBDisconnectionSetting();
                }
                catch (UsbException)
                {
                    //「USB接続に失敗しました。」
                    MessageBox.Show(MESSAGE_CONNECT_ERROR, MESSAGE_TITLE, MessageBoxButton.OK, MessageBoxImage.Hand);
                    return;
                }
            }
        }

        /// <summary>
        /// Returns false and shows a message when CheckFunctionRestriction names a function id or
        /// USB access fails. A closed port passes.
        /// </summary>
        private bool DeviceRestrictionCheck()
        {
            try
            {
                if (Usb.GetUsbObjet().IsOpen)
                {
                    string FID = Usb.GetUsbObjet().CheckFunctionRestriction(this.ToString());
                    if (FID != "")
                    {
                        MessageBox.Show(String.Format(MESSAGE_COMMON_EXTENTION_BOARD_CONNECT_ERROR, LanguageXmlSettings.getTranslatedValue(FID)), MESSAGE_TITLE, MessageBoxButton.OK, MessageBoxImage.Hand);
                        return false;
                    }
                }
                return true;
            }
            catch (UsbException)
            {
                MessageBox.Show(MESSAGE_CONNECT_ERROR, MESSAGE_TITLE, MessageBoxButton.OK, MessageBoxImage.Hand);
                return false;
            }
        }

        /// <summary>
        /// Restores direction, the HCP toggle, distance, speed, acceleration selection and stop
        /// time from the application settings. A missing key or non-integer text keeps the current
        /// value.
        /// </summary>
        private void ReadConfigFile()
        {
            PositioningTestOperationDataSet cd = this.Data as PositioningTestOperationDataSet;
            int configValue;
            if (Settings.ContainsName(APP_CONFIG_OPERATION_DIRECTION))
            {
                if (Int32.TryParse(Settings.GetValue(APP_CONFIG_OPERATION_DIRECTION).ToString(), out configValue))
                {
                    cd.OperationDirection = configValue;
                }
            }
            // The HCP toggle is stored as a bool; any other stored type leaves the toggle
            // unchanged.
            bool? hcpValue = Settings.GetValue(APP_CONFIG_IS_CHECK_HCP) as bool?;
            if (hcpValue.HasValue)
            {
                hcpLimitToggleButton.IsChecked = hcpValue;
            }
            if (Settings.ContainsName(APP_CONFIG_DISTANCE))
            {
                if (Int32.TryParse(Settings.GetValue(APP_CONFIG_DISTANCE).ToString(), out configValue))
                {
                    cd.Distance = configValue;
                }
            }
            if (Settings.ContainsName(APP_CONFIG_SPEED))
            {
                if (Int32.TryParse(Settings.GetValue(APP_CONFIG_SPEED).ToString(), out configValue))
                {
                    cd.Speed = configValue;
                }
            }
            if (Settings.ContainsName(APP_CONFIG_ACC_DEC_SELECTION))
            {
                if (Int32.TryParse(Settings.GetValue(APP_CONFIG_ACC_DEC_SELECTION).ToString(), out configValue))
                {
                    cd.AccelerationAndDeceleration = configValue;
                }
            }
            if (Settings.ContainsName(APP_CONFIG_STOP_TIME))
            {
                if (Int32.TryParse(Settings.GetValue(APP_CONFIG_STOP_TIME).ToString(), out configValue))
                {
                    cd.StopTime = configValue;
                }
            }
        }

        /// <summary>
        /// Saves the same six settings that ReadConfigFile restores, as text except for the HCP
        /// toggle, which is stored as a bool. Save then writes them out.
        /// </summary>
        private void WriteConfigFile()
        {
            PositioningTestOperationDataSet cd = this.Data as PositioningTestOperationDataSet;

            Settings.SetValue(APP_CONFIG_IS_CHECK_HCP, hcpLimitToggleButton.IsChecked.Value, false);
            Settings.SetValue(APP_CONFIG_OPERATION_DIRECTION, cd.OperationDirection.ToString(), false);
            Settings.SetValue(APP_CONFIG_DISTANCE, cd.Distance.ToString(), false);
            Settings.SetValue(APP_CONFIG_SPEED, cd.Speed.ToString(), false);
            Settings.SetValue(APP_CONFIG_ACC_DEC_SELECTION, cd.AccelerationAndDeceleration.ToString(), false);
            Settings.SetValue(APP_CONFIG_STOP_TIME, cd.StopTime.ToString(), false);
            Settings.Save();
        }

        /// <summary>
        /// For a unit below 1, returns tmpDoubleVal divided by unit, rounded to an integer; for a
        /// unit of 1 or more, it only rounds tmpDoubleVal. For example, (1, 0.1) loops once: n is
        /// 1, tmpDoubleVal becomes 10, dashVal is 10, rVal is (int)10.5 = 10, and the round term
        /// (int)(0.5 + 0.01) is 0, so the result is 10.
        /// </summary>
        private int CalcDoubleDivide(double tmpDoubleVal, double unit)
        {
            int rVal = 0, dashVal = 0;
            double bkupVal = tmpDoubleVal;
            int powNum = 0;
            double unit2 = 0.1;

            // The loop multiplies unit by 10 until it equals exactly 1. The count n is the power
            // of ten applied to tmpDoubleVal below.
            if (unit < 1)
            {
                int n = 0;
                while (unit != 1)
                {
                    unit *= 10;
                    n++;
                }
                powNum = n;
            }
            else
            {
                powNum = 0;
            }

            for (int i = 0; i < (powNum); i++)
            {
                tmpDoubleVal *= 10;
                unit2 *= 0.1;
            }

            // dashVal is the truncated scaled value, and rVal is the value rounded half up. They
            // differ only when the fraction is 0.5 or more.
            dashVal = (int)tmpDoubleVal;

            tmpDoubleVal += 0.5;

            rVal = (int)tmpDoubleVal;

            if (powNum == 0)
            {
                return rVal;
            }

            // Reaching the round term means the fraction was below 0.5. If it lies within unit2 of
            // 0.5 (unit2 is 0.1 shrunk tenfold per loop), the sum reaches 1 and the result is
            // rounded up anyway.
            if (rVal - dashVal > 0)
            {
                return rVal;
            }

            int round = (int)(tmpDoubleVal - rVal + unit2);

            if (round > 0)
            {
                return rVal + 1;
            }
            return rVal;
        }

        /// <summary>
        /// Enables or disables every setting control as a group: false while a run is shown, true
        /// when idle.
        /// </summary>
        private void PositioningTestControlStatus(bool controlStatus)
        {
            parameterReceiveButton.IsEnabled = controlStatus;
            operationDirectionComboBox.IsEnabled = controlStatus;
            startPositionComboBox.IsEnabled = controlStatus;
            hcpLimitToggleButton.IsEnabled = controlStatus;
            motionStartPositionTextBox.IsEnabled = controlStatus;
            startMovementSpeedTextBox.IsEnabled = controlStatus;
            distanceTextBox.IsEnabled = controlStatus;
            speedTextBox.IsEnabled = controlStatus;
            accelerationAndDecelerationSelectionComboBox.IsEnabled = controlStatus;
            accelerationTimeTextBox.IsEnabled = controlStatus;
            decelerationTimeTextBox.IsEnabled = controlStatus;
            sShapedAccelerationAndDecelerationTimeTextBox.IsEnabled = controlStatus;
            stopTimeTextBox.IsEnabled = controlStatus;
            sShapedAccDecIncreaseTimeTextBox.IsEnabled = controlStatus;
            pulseSynchroCheckBox.IsEnabled = controlStatus;
            groupBoxStopSetting.IsEnabled = controlStatus;
        }

        /// <summary>
        /// Checks distance, speed and stop time in order. A later check shows its message and takes
        /// focus only if the earlier ones passed, so only the first bad field is reported, though a
        /// bad later field still has its text restored.
        /// </summary>
        private bool InputValueCheck()
        {
            PositioningTestOperationDataSet cd = this.Data as PositioningTestOperationDataSet;

            this.dataChangedFlg = true;
            bool TextCheck = DistanceInputCheck(); //  Distance Error
            bool speedCheck = SpeedInputCheck(TextCheck);
            bool stopTimeCheck = StopTimeInputCheck(TextCheck && speedCheck);
            bool isSucceeded = TextCheck && speedCheck && stopTimeCheck;
            this.dataChangedFlg = false;

            return isSucceeded;
        }

        /// <summary>
        /// Counts the digits after the decimal point once trailing zeros are trimmed. For example,
        /// "12.500" gives 1 and "100" gives 0.
        /// </summary>
        private int GetPresion(object price)
        {
            string numFormat = price.ToString().TrimEnd(new[] { '0' });
            int presion;
            int pointIndex = numFormat.IndexOf('.');
            if (pointIndex == -1)
            {
                presion = 0;
            }
            else
            {
                presion = numFormat.Substring(pointIndex + 1).Length;
            }

            return presion;
        }

        /// <summary>
        /// Validates the distance text against the configured range in display units, stores it as
        /// rounded command steps, and rewrites the text in the unit's format. For example, "12.3"
        /// at CommandUnit 0.01 stores 1230 steps and shows "12.30". On failure the saved text
        /// returns, and the box keeps focus.
        /// </summary>
        private bool DistanceInputCheck()
        {
            var ds = this.Data as PositioningTestOperationDataSet;
            var min = Distance.min_value;
            var max = Distance.max_value;
            double logVal = -100000000;

            String formatStr = "f" + Math.Abs(Math.Log10(ds.CommandUnit));

            var isNum = Double.TryParse(distanceTextBox.Text, out logVal);
            // The limits are compared in display units as min and max times CommandUnit. For
            // example, a max of 100000 at 0.01 accepts up to 1000.
            if (isNum && min * ds.CommandUnit <= logVal && logVal <= max * ds.CommandUnit)
            {
                ds.Distance = (int)Math.Round(logVal * (ds.CommandUnitInv));
                distanceTextBox.Text = (ds.Distance * ds.CommandUnit).ToString(formatStr);
                return true;
            }
            else
            {
                if (!isNum)
                {
                    MessageBox.Show(MESSAGE_INPUT_ILLEGAL_VALUE_ERROR, MESSAGE_TITLE, MessageBoxButton.OK, MessageBoxImage.Hand);
                }
                else
                {
                    MessageBox.Show(MESSAGE_INPUT_ERROR, MESSAGE_TITLE, MessageBoxButton.OK, MessageBoxImage.Hand);
                }
                distanceTextBox.Text = pre_distance_text;
                distanceTextBox.Focus();
                return false;
            }
        }

        /// <summary>
        /// Works like DistanceInputCheck for the motion start position and its limits. Its messages
        /// always show.
        /// </summary>
        private bool MotionStartPositionInputCheck()
        {
            var ds = this.Data as PositioningTestOperationDataSet;
            var min = MotionStartPosition.min_value;
            var max = MotionStartPosition.max_value;
            double logVal = -100000000;

            String formatStr = "f" + Math.Abs(Math.Log10(ds.CommandUnit));

            var isNum = Double.TryParse(motionStartPositionTextBox.Text, out logVal);
            if (isNum && min * ds.CommandUnit <= logVal && logVal <= max * ds.CommandUnit)
            {
                ds.MotionStartPosition = (int)Math.Round(logVal * (ds.CommandUnitInv));
                motionStartPositionTextBox.Text = (ds.MotionStartPosition * ds.CommandUnit).ToString(formatStr);
                return true;
            }
            else
            {
                if (!isNum)
                {
                    MessageBox.Show(MESSAGE_INPUT_ILLEGAL_VALUE_ERROR, MESSAGE_TITLE, MessageBoxButton.OK, MessageBoxImage.Hand);
                }
                else
                {
                    MessageBox.Show(MESSAGE_INPUT_ERROR, MESSAGE_TITLE, MessageBoxButton.OK, MessageBoxImage.Hand);
                }
                motionStartPositionTextBox.Text = pre_motionStartPosition_text;
                motionStartPositionTextBox.Focus();
                return false;
            }
        }

        /// <summary>
        /// Works like DistanceInputCheck for the start position movement speed and its limits. Its
        /// messages always show.
        /// </summary>
        private bool StartPositionMovementSpeedInputCheck()
        {
            var ds = this.Data as PositioningTestOperationDataSet;
            var min = StartPositionMovementSpeed.min_value;
            var max = StartPositionMovementSpeed.max_value;
            double logVal = -100000000;

            String formatStr = "f" + Math.Abs(Math.Log10(ds.CommandUnit));

            var isNum = Double.TryParse(startMovementSpeedTextBox.Text, out logVal);
            if (isNum && min * ds.CommandUnit <= logVal && logVal <= max * ds.CommandUnit)
            {
                ds.StartPositionMovementSpeed = (int)Math.Round(logVal * (ds.CommandUnitInv));
                startMovementSpeedTextBox.Text = (ds.StartPositionMovementSpeed * ds.CommandUnit).ToString(formatStr);
                return true;
            }
            else
            {
                if (!isNum)
                {
                    MessageBox.Show(MESSAGE_INPUT_ILLEGAL_VALUE_ERROR, MESSAGE_TITLE, MessageBoxButton.OK, MessageBoxImage.Hand);
                }
                else
                {
                    MessageBox.Show(MESSAGE_INPUT_ERROR, MESSAGE_TITLE, MessageBoxButton.OK, MessageBoxImage.Hand);
                }
                startMovementSpeedTextBox.Text = pre_startMoveSpeed_text;
                startMovementSpeedTextBox.Focus();
                return false;
            }
        }

        /// <summary>
        /// Works like DistanceInputCheck for the speed, but presence false suppresses the message
        /// and the focus, so only the text is reset. InputValueCheck uses this when an earlier
        /// field already failed.
        /// </summary>
        private bool SpeedInputCheck(bool presence)
        {
            var ds = this.Data as PositioningTestOperationDataSet;
            var min = Speed.min_value;
            var max = Speed.max_value;
            double logVal = -100000000;

            String formatStr = "f" + Math.Abs(Math.Log10(ds.CommandUnit));

            var isNum = Double.TryParse(speedTextBox.Text, out logVal);

            if (isNum && min * ds.CommandUnit <= logVal && logVal <= max * ds.CommandUnit)
            {
                ds.Speed = (int)Math.Round(logVal * (ds.CommandUnitInv));
                speedTextBox.Text = (ds.Speed * ds.CommandUnit).ToString(formatStr);
                return true;
            }
            else
            {
                if (presence)
                {
                    if (!isNum)
                    {
                        MessageBox.Show(MESSAGE_INPUT_ILLEGAL_VALUE_ERROR, MESSAGE_TITLE, MessageBoxButton.OK, MessageBoxImage.Hand);
                    }
                    else
                    {
                        MessageBox.Show(MESSAGE_INPUT_ERROR, MESSAGE_TITLE, MessageBoxButton.OK, MessageBoxImage.Hand);
                    }
                }
                speedTextBox.Text = pre_speed_text;
                if (presence)
                {
                    speedTextBox.Focus();
                }
                return false;
            }
        }

        /// <summary>
        /// Shared check for time boxes. The text is in display units, the limits are setting values
        /// divided by divValue, and the accepted value is returned through currentTime in device
        /// units. For example, with divValue 10 and text "0.25", 0.25 × 10 = 2.5, Math.Round rounds
        /// half to even to give 2, and the box shows "0.2".
        /// </summary>
        private bool TimeInputCheck(bool presence, String preCurrentTime, double divValue, String digit, SettingStruct setting, ref double currentTime, ref TextBox textbox)
        {
            var minValue = setting.min_value / divValue;
            var maxValue = setting.max_value / divValue;
            double time = -100000000;

            var isNum = Double.TryParse(textbox.Text, out time);

            if (isNum && minValue <= time && time <= maxValue)
            {
                currentTime = (int)Math.Round(time * divValue);
                textbox.Text = (currentTime / divValue).ToString(digit);
                return true;
            }
            else
            {
                if (presence)
                {
                    if (!isNum)
                    {
                        MessageBox.Show(MESSAGE_INPUT_ILLEGAL_VALUE_ERROR, MESSAGE_TITLE, MessageBoxButton.OK, MessageBoxImage.Hand);
                    }
                    else
                    {
                        MessageBox.Show(MESSAGE_INPUT_ERROR, MESSAGE_TITLE, MessageBoxButton.OK, MessageBoxImage.Hand);
                    }
                }
                textbox.Text = preCurrentTime;
                if (presence)
                {
                    textbox.Focus();
                }
                return false;
            }
        }

        /// <summary>
        /// Checks the stop time in thousandths, so "1.5" becomes 1500, against the new or old
        /// stop-time limits chosen by newStopTimeRangeFlag. The DataSet changes only on success.
        /// </summary>
        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
        private bool StopTimeInputCheck(bool presence)
        {
            var ds = this.Data as PositioningTestOperationDataSet;
            double stopTime = 0;
            bool lResult = true;

            if (newStopTimeRangeFlag)
            {
                lResult = TimeInputCheck(presence, pre_stopTime_text, 1000, "f3", StopTime, ref stopTime, ref stopTimeTextBox);
            }
            else
            {
                lResult = TimeInputCheck(presence, pre_stopTime_text, 1000, "f3", OldStopTime, ref stopTime, ref stopTimeTextBox);
            }
            if (lResult)
            {
                ds.StopTime = (int)stopTime;
            }
            return lResult;
        }
        /// <summary>
        /// Checks the time against the current selection's limits in SelDic, in tenths. On success
        /// it writes the value to both currentSELValues and the DataSet, so the value survives
        /// switching the selection. The entry is read, changed and stored back, which works whether
        /// SELValues is a struct or a class.
        /// </summary>
        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
        private bool AccelerationTimeInputCheck(bool presence)
        {
            var ds = this.Data as PositioningTestOperationDataSet;
            double time = 0;

            bool result = TimeInputCheck(presence, pre_accelerationTime_text, 10, "F1", SelDic[ds.AccelerationAndDeceleration.ToString()].accel, ref time, ref accelerationTimeTextBox);
            if (result)
            {
                SELValues value = currentSELValues[ds.AccelerationAndDeceleration.ToString()];
                value.accelerationTimeValue = (int)time;
                ds.AccelerationTime = value.accelerationTimeValue;
                currentSELValues[ds.AccelerationAndDeceleration.ToString()] = value;
            }
            return result;
        }
        /// <summary>
        /// Works like AccelerationTimeInputCheck for the deceleration time of the current
        /// selection.
        /// </summary>
        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
        private bool DecelerationTimeInputCheck(bool presence)
        {
            var ds = this.Data as PositioningTestOperationDataSet;
            double time = 0;
            bool result = TimeInputCheck(presence, pre_decelerationTime_text, 10, "F1", SelDic[ds.AccelerationAndDeceleration.ToString()].decel, ref time, ref decelerationTimeTextBox);
            if (result)
            {
                SELValues value = currentSELValues[ds.AccelerationAndDeceleration.ToString()];
                value.decelerationTimeValue = (int)time;
                ds.DecelerationTime = value.decelerationTimeValue;
                currentSELValues[ds.AccelerationAndDeceleration.ToString()] = value;
            }
            return result;
        }
        /// <summary>
        /// Works like AccelerationTimeInputCheck for the S-curve acceleration/deceleration time of
        /// the current selection.
        /// </summary>
        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
        private bool SAccelDecelTimeInputCheck(bool presence)
        {
            var ds = this.Data as PositioningTestOperationDataSet;
            double time = 0;
            bool result = TimeInputCheck(presence, pre_accel_decelTime_text, 10, "F1", SelDic[ds.AccelerationAndDeceleration.ToString()].sShape, ref time, ref sShapedAccelerationAndDecelerationTimeTextBox);
            if (result)
            {
                SELValues value = currentSELValues[ds.AccelerationAndDeceleration.ToString()];
                value.sShapeAccelDecelTimeValue = (int)time;
                ds.SShapeAccelDecelTime = value.sShapeAccelDecelTimeValue;
                currentSELValues[ds.AccelerationAndDeceleration.ToString()] = value;
            }
            return result;
        }
        /// <summary>
        /// The S-curve increase time is a single setting, not one per selection, so only the
        /// DataSet is updated.
        /// </summary>
        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
        private bool sShapedAccDecIncreaseTimeInputCheck(bool presence)
        {
            var ds = this.Data as PositioningTestOperationDataSet;
            double time = 0;
            bool result = TimeInputCheck(presence, pre_accel_decelIncreseTime_text, 10, "F1", SShapeAccelDecelIncreaeTime, ref time, ref sShapedAccDecIncreaseTimeTextBox);
            if (result)
            {
                ds.SShapeAccelDecelIncreaeTime = (int)time;
            }
            return result;
        }

        /// <summary>
        /// Selects the start position whose DeviceValue matches. If none matches, no item is
        /// selected.
        /// </summary>
        private void ReflectToStartPotision(int deviceValue)
        {
            List<StartPosition> positionlist = configData_.StartPositions.StartPositionList;
            startPositionComboBox.SelectedItem = positionlist.Find(
                (StartPosition s) => { return s.DeviceValue == deviceValue; });
        }

        /// <summary>
        /// Reads the reflection device and takes digit 1 as the reverse flag (1 means reversed),
        /// digit 2 as the setting unit and digit 3 as the command unit; for example, 321 gives
        /// reversed, setting unit 2 and command unit 3. Offline, the last units are kept, and only
        /// the DataSet and labels are refreshed.
        /// </summary>
        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
        private void ReceiveDeviceCommandSettingUnit()
        {
            if (usb.IsOpen)
            {
                /*SEL:G21*/
                int value = usb.ReadLongData(ReflectionDevice.device_type, ReflectionDevice.device_number, Usb.AccessModeCheck.NON_CHECK);

                if (1 == GetSpecifiedDigitValue(value, 1, 1))
                {
                    this.isMotorReverse = true;
                }
                else
                {
                    this.isMotorReverse = false;
                }

                this.settingUnit = GetSpecifiedDigitValue(value, 2, 2);
                this.commandUnit = GetSpecifiedDigitValue(value, 3, 3);
            }
            PositioningTestOperationDataSet dataSet = (PositioningTestOperationDataSet)this.Data;
            double t = 0;
            string str = "";
            GlobalVariableSet.Instance.GetCommonPrecision(this.commandUnit, out str);
            // If the precision text does not parse, CommandUnit and CommandUnitInv keep their values.
            if (Double.TryParse(str, NumberStyles.Any, NumberFormatInfo.InvariantInfo, out t))
            {
                dataSet.CommandUnit = t;
                dataSet.CommandUnitInv = this.CalcDoubleDivide(1, t);
            }

            SetCommandUnitAndSettingUnit(
                (PositioningTestOperationDataSet)this.Data,
                this.commandUnit,
                this.settingUnit);
        }

        /// <summary>
        /// Reads every run parameter from the device, extracts each field's digits with start_pos
        /// and end_pos, and stores it in the DataSet. updateParameter makes OnDataChanged copy
        /// these values into the controls.
        /// </summary>
        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
        private void ReceiveOperationParameters()
        {
            //制御パラメータ更新する。
            this.updateParameter = true;

            var ds = this.Data as PositioningTestOperationDataSet;
            int value = 0;
            int mstValue = 0;
            int systValue = 0;
            int distValue = 0;
            int spdValue = 0;
            int stValue = 0;
            int dsValue = 0;
            int acelValue = 0;
            int sValue = 0;
            int delValue = 0;

            value = usb.ReadLongData(OperationDirection.device_type, OperationDirection.device_number, Usb.AccessModeCheck.NON_CHECK);
            value = GetSpecifiedDigitValue(value, OperationDirection.start_pos, OperationDirection.end_pos);
            ds.OperationDirection = value;
            ds.StartPosition = ReciveStartPosition();
            mstValue = usb.ReadLongData(MotionStartPosition.device_type, MotionStartPosition.device_number, Usb.AccessModeCheck.NON_CHECK);
            mstValue = GetSpecifiedDigitValue(mstValue, MotionStartPosition.start_pos, MotionStartPosition.end_pos);
            ds.MotionStartPosition = mstValue;
            systValue = usb.ReadLongData(StartPositionMovementSpeed.device_type, StartPositionMovementSpeed.device_number, Usb.AccessModeCheck.NON_CHECK);
            systValue = GetSpecifiedDigitValue(systValue, StartPositionMovementSpeed.start_pos, StartPositionMovementSpeed.end_pos);
            ds.StartPositionMovementSpeed = systValue;
            distValue = usb.ReadLongData(Distance.device_type, Distance.device_number, Usb.AccessModeCheck.NON_CHECK);
            distValue = GetSpecifiedDigitValue(distValue, Distance.start_pos, Distance.end_pos);
            ds.Distance = distValue;
            spdValue = usb.ReadLongData(Speed.device_type, Speed.device_number, Usb.AccessModeCheck.NON_CHECK);
            spdValue = GetSpecifiedDigitValue(spdValue, Speed.start_pos, Speed.end_pos);
            ds.Speed = spdValue;
            // The stop time comes from the new or old device definition, depending on
            // newStopTimeRangeFlag, so that flag must be current before this runs.
            if (newStopTimeRangeFlag)
            {
                stValue = usb.ReadLongData(StopTime.device_type, StopTime.device_number, Usb.AccessModeCheck.NON_CHECK);
                stValue = GetSpecifiedDigitValue(stValue, StopTime.start_pos, StopTime.end_pos);
            }
            else
            {
                stValue = usb.ReadLongData(OldStopTime.device_type, OldStopTime.device_number, Usb.AccessModeCheck.NON_CHECK);
                stValue = GetSpecifiedDigitValue(stValue, OldStopTime.start_pos, OldStopTime.end_pos);
            }
            ds.StopTime = stValue;

            // Each selection's three times are read as whole long values, without digit
            // extraction, into currentSELValues. Switching the selection later therefore shows the
            // device values.
            foreach (var value2 in SelDic)
            {
                acelValue = usb.ReadLongData(SelDic[value2.Key].accel.device_type, SelDic[value2.Key].accel.device_number, Usb.AccessModeCheck.NON_CHECK);
                SELValues currentValue = currentSELValues[value2.Key];
                currentValue.accelerationTimeValue = acelValue;
                sValue = usb.ReadLongData(SelDic[value2.Key].decel.device_type, SelDic[value2.Key].decel.device_number, Usb.AccessModeCheck.NON_CHECK);
                currentValue.decelerationTimeValue = sValue;
                delValue = usb.ReadLongData(SelDic[value2.Key].sShape.device_type, SelDic[value2.Key].sShape.device_number, Usb.AccessModeCheck.NON_CHECK);
                currentValue.sShapeAccelDecelTimeValue = delValue;
                currentSELValues[value2.Key] = currentValue;
            }

            // The selected combination is read after the table is filled, so its times can be
            // looked up and shown. Its value must be one of the SelDic keys for those lookups to
            // succeed.
            dsValue = usb.ReadLongData(SELSelection.device_type, SELSelection.device_number, Usb.AccessModeCheck.NON_CHECK);
            dsValue = GetSpecifiedDigitValue(dsValue, SELSelection.start_pos, SELSelection.end_pos);
            ds.AccelerationAndDeceleration = dsValue;
            
            ds.AccelerationTime = currentSELValues[ds.AccelerationAndDeceleration.ToString()].accelerationTimeValue;
            accelerationTimeTextBox.Text = (ds.AccelerationTime / 10.0).ToString("F1");
            ds.DecelerationTime = currentSELValues[ds.AccelerationAndDeceleration.ToString()].decelerationTimeValue;
            decelerationTimeTextBox.Text = (ds.DecelerationTime / 10.0).ToString("F1");
            ds.SShapeAccelDecelTime = currentSELValues[ds.AccelerationAndDeceleration.ToString()].sShapeAccelDecelTimeValue;
            sShapedAccelerationAndDecelerationTimeTextBox.Text = (ds.SShapeAccelDecelTime / 10.0).ToString("F1");

            int sShapeAccDecIncreaseTime = usb.ReadLongData(SShapeAccelDecelIncreaeTime.device_type, SShapeAccelDecelIncreaeTime.device_number, Usb.AccessModeCheck.NON_CHECK);
            sShapeAccDecIncreaseTime = GetSpecifiedDigitValue(sShapeAccDecIncreaseTime, SShapeAccelDecelIncreaeTime.start_pos, SShapeAccelDecelIncreaeTime.end_pos);
            ds.SShapeAccelDecelIncreaeTime = sShapeAccDecIncreaseTime;
            sShapedAccDecIncreaseTimeTextBox.Text = (ds.SShapeAccelDecelIncreaeTime / 10.0).ToString("F1");

            this.updateParameter = false;
        }

        /// <summary>
        /// Reads the start-position device at its declared size and keeps the digit range from
        /// StartDigit to EndDigit.
        /// </summary>
        private int ReciveStartPosition()
        {
            StartPositions positions = configData_.StartPositions;
            
            Usb.DeviceTypes deviceType = Usb.DeviceTypes.MW;
            int deviceNo = 0;

            Usb.SplitDeviceCode(positions.DeviceAddress, out deviceType, out deviceNo);
            int deviceValue = ReadDeviceValue(positions.DeviceAddress, positions.DeviceDataSize);

            return GetSpecifiedDigitValue(deviceValue, positions.StartDigit, positions.EndDigit);
        }

        /// <summary>
        /// Reads the word device that holds the USB-disconnection behavior. OnDataChanged turns it
        /// into the motor-stop toggle state.
        /// </summary>
        private void ReceiveUSBDisconnectionSetting()
        {
            //制御パラメータ更新する。
            this.updateParameter = true;

            var ds = this.Data as PositioningTestOperationDataSet;
            int value = 0;
            value = usb.ReadWordData(DisconnectionSettings.device.device_type, DisconnectionSettings.device.device_number, Usb.AccessModeCheck.NON_CHECK);
            ds.UsbDisconnectOperationStatus = value;

            this.updateParameter = false;
        }

        /// <summary>
        /// Refreshes the current position, the two targets and the current speed, scaled by
        /// CommandUnit. In network mode it also refreshes the converted readouts, then updates the
        /// motion image.
        /// </summary>
        [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
        private void ReceiveMotorStateParameters()
        {
            var ds = this.Data as PositioningTestOperationDataSet;
            string formatStr = "f" + Math.Abs(Math.Log10(ds.CommandUnit));

            //制御パラメータ更新する。
            this.updateParameter = true;

            int currentPositionValue = 0;
            int targetPositionValue1 = 0;
            int targetPositionValue2 = 0;
            int currentSpeedValue = 0;

            currentPositionValue = usb.ReadLongData(CurrentPositionDevice.device_type, CurrentPositionDevice.device_number, Usb.AccessModeCheck.NON_CHECK);
            currentPositionTextBlock.Text = (currentPositionValue * ds.CommandUnit).ToString(formatStr);

            targetPositionValue1 = usb.ReadLongData(TargetPositionDevice1.device_type, TargetPositionDevice1.device_number, Usb.AccessModeCheck.NON_CHECK);
            positioningTarget1TextBlock.Text = (targetPositionValue1 * ds.CommandUnit).ToString(formatStr);

            targetPositionValue2 = usb.ReadLongData(TargetPositionDevice2.device_type, TargetPositionDevice2.device_number, Usb.AccessModeCheck.NON_CHECK);
            positioningTarget2TextBlock.Text = (targetPositionValue2 * ds.CommandUnit).ToString(formatStr);

            currentSpeedValue = usb.ReadLongData(CurrentSpeedDevice.device_type, CurrentSpeedDevice.device_number, Usb.AccessModeCheck.NON_CHECK);
            positioningSpeedTextBlock.Text = (currentSpeedValue * ds.CommandUnit).ToString(formatStr);

            // Network readouts use a float factor stored in MW 3012. BitConverter reinterprets the
            // four bytes of the long as a single-precision number rather than converting it
            // numerically.
            if (NetworkType == true)
            {
                formatStr = "f2";
                Usb.DeviceTypes deviceType = Usb.DeviceTypes.MW;
                int deviceNumber = 3012;

                float bai;
                float bai2 = BitConverter.ToSingle(BitConverter.GetBytes(usb.ReadLongData(deviceType, deviceNumber, Usb.AccessModeCheck.NON_CHECK)), 0);
                // For "LINER" the factor is multiplied by 1000; otherwise it is multiplied by
                // 180/π, the radian-to-degree factor. For example, a stored factor of 0.001 on a
                // LINER motor gives 1, so 250 steps show as "250.00".
                if (MotorType == "LINER")
                {
                    bai = bai2 * 1000;
                    networkCurrentPositionTextBlock.Text = (bai * currentPositionValue).ToString(formatStr);
                    networkPositioningTarget1TextBlock.Text = (bai * targetPositionValue1).ToString(formatStr);
                    networkPositioningTarget2TextBlock.Text = (bai * targetPositionValue2).ToString(formatStr);
                    networkPositioningSpeedTextBlock.Text = (bai * currentSpeedValue).ToString(formatStr);
                    double value;
                    // The input boxes already hold display-unit text, so their parsed values are
                    // multiplied by the same factor. Text that does not parse clears the network
                    // field.
                    if (double.TryParse(motionStartPositionTextBox.Text, out value))
                    {
                        networkMotionStartPositionTextBlock.Text = ((double)(bai * value)).ToString(formatStr);
                    }
                    else
                    {
                        networkMotionStartPositionTextBlock.Text = "";
                    }
                    if (double.TryParse(startMovementSpeedTextBox.Text, out value))
                    {
                        networkStartMovementSpeedTextBlock.Text = ((double)(bai * value)).ToString(formatStr);
                    }
                    else
                    {
                        networkStartMovementSpeedTextBlock.Text = "";
                    }
                    if (double.TryParse(distanceTextBox.Text, out value))
                    {
                        networkDistanceTextBlock.Text = ((double)(bai * value)).ToString(formatStr);
                    }
                    else
                    {
                        networkDistanceTextBlock.Text = "";
                    }
                    if (double.TryParse(speedTextBox.Text, out value))
                    {
                        networkSpeedTextBlock.Text = ((double)(bai * value)).ToString(formatStr);
                    }
                    else
                    {
                        networkSpeedTextBlock.Text = "";
                    }
                }
                else
                {
                    bai = bai2 * (float)(180 / Math.PI);
                    networkCurrentPositionTextBlock.Text = (bai * currentPositionValue).ToString(formatStr);
                    networkPositioningTarget1TextBlock.Text = (bai * targetPositionValue1).ToString(formatStr);
                    networkPositioningTarget2TextBlock.Text = (bai * targetPositionValue2).ToString(formatStr);
                    networkPositioningSpeedTextBlock.Text = (bai * currentSpeedValue).ToString(formatStr);
                    double value;
                    if (double.TryParse(motionStartPositionTextBox.Text, out value))
                    {
                        networkMotionStartPositionTextBlock.Text = ((double)(bai * value)).ToString(formatStr);
                    }
                    else
                    {
                        networkMotionStartPositionTextBlock.Text = "";
                    }
                    if (double.TryParse(startMovementSpeedTextBox.Text, out value))
                    {
                        networkStartMovementSpeedTextBlock.Text = ((double)(bai * value)).ToString(formatStr);
                    }
                    else
                    {
                        networkStartMovementSpeedTextBlock.Text = "";
                    }
                    if (double.TryParse(distanceTextBox.Text, out value))
                    {
                        networkDistanceTextBlock.Text = ((double)(bai * value)).ToString(formatStr);
                    }
                    else
                    {
                        networkDistanceTextBlock.Text = "";
                    }
                    if (double.TryParse(speedTextBox.Text, out value))
                    {
                        networkSpeedTextBlock.Text = ((double)(bai * value)).ToString(formatStr);
                    }
                    else
                    {
                        networkSpeedTextBlock.Text = "";
                    }
                }
            }
            ChangeMotorMovementImage();

            this.updateParameter = false;
        }

        /// <summary>
        /// Zeroes the readouts and shows the stop image when motor data cannot be read. The network
        /// fields are zeroed too, even when they are hidden.
        /// </summary>
        private void ResetMotorStateParameters()
        {
            var ds = this.Data as PositioningTestOperationDataSet;
            string formatStr = "f" + Math.Abs(Math.Log10(ds.CommandUnit));

            //制御パラメータ更新する。
            this.updateParameter = true;

            int currentPositionValue = 0;
            int targetPositionValue1 = 0;
            int targetPositionValue2 = 0;
            int currentSpeedValue = 0;

            currentPositionTextBlock.Text = (currentPositionValue * ds.CommandUnit).ToString(formatStr);
            positioningTarget1TextBlock.Text = (targetPositionValue1 * ds.CommandUnit).ToString(formatStr);
            positioningTarget2TextBlock.Text = (targetPositionValue2 * ds.CommandUnit).ToString(formatStr);
            positioningSpeedTextBlock.Text = (currentSpeedValue * ds.CommandUnit).ToString(formatStr);
            formatStr = "f2";
            networkCurrentPositionTextBlock.Text = (currentPositionValue * ds.CommandUnit).ToString(formatStr);
            networkPositioningTarget1TextBlock.Text = (targetPositionValue1 * ds.CommandUnit).ToString(formatStr);
            networkPositioningTarget2TextBlock.Text = (targetPositionValue2 * ds.CommandUnit).ToString(formatStr);
            networkPositioningSpeedTextBlock.Text = (currentSpeedValue * ds.CommandUnit).ToString(formatStr);

            motorMovementImage.Source = motorImageList[0];
            showMotorImageNo = 0;

            this.updateParameter = false;
        }

        /// <summary>
        /// Shows image 0 unless a run is shown. Source is assigned only when the image number
        /// changes, so the fast timer does not reassign it on every tick.
        /// </summary>
        private void ChangeMotorMovementImage()
        {
            var ds = this.Data as PositioningTestOperationDataSet;

            int destImageNo = 0;

            if (IsRunning())
            {
                destImageNo = GetShowImageNo();
            }

            if (showMotorImageNo != destImageNo)
            {
                motorMovementImage.Source = motorImageList[destImageNo];
                showMotorImageNo = destImageNo;
            }
        }

        /// <summary>
        /// Reads the status bits from MW 206 and the signed value from MW 10026, flipping its sign
        /// for a reversed motor. It then dispatches on direction: 0 is two-way, 1 or 2 is one-way,
        /// and other values keep image 0.
        /// </summary>
        private int GetShowImageNo()
        {
            var ds = this.Data as PositioningTestOperationDataSet;

            int destImageNo = 0;
            int szSignal = usb.ReadLongData(Usb.DeviceTypes.MW, 206, Usb.AccessModeCheck.NON_CHECK);
            int roleValue = usb.ReadLongData(Usb.DeviceTypes.MW, 10026, Usb.AccessModeCheck.NON_CHECK);
            if (isMotorReverse)
            {
                roleValue *= -1;
            }

            //方向=双方向の場合
            if (ds.OperationDirection == 0)
            {
                destImageNo = GetShowImageNoDirectionBoth(szSignal, roleValue);
            }
            //方向=正方向/逆方向の場合
            else if (ds.OperationDirection == 1 || ds.OperationDirection == 2)
            {
                destImageNo = GetShowImageNoDirectionForwardOrReverse(szSignal, roleValue);
            }
            return destImageNo;
        }

        /// <summary>
        /// Bit 3 of the status set gives the round-trip stop image. Otherwise, a value whose sign
        /// matches the normal/special radio choice (zero matches either) gives forward drive, and
        /// any other value gives reverse drive. For example, -5 with normal checked and bit 3 clear
        /// gives 3.
        /// </summary>
        private int GetShowImageNoDirectionBoth(int szSignal, int roleValue)
        {
            int showImageNo = 0;

            //減速中
            if (CommonMethods.GetBitDataFromInt(szSignal, 3))
            {
                showImageNo = 2;
            }
            //動作中
            else if (((roleValue >= 0) && motorMoveNormalRadioButton.IsChecked.Value) || ((roleValue <= 0) && !motorMoveNormalRadioButton.IsChecked.Value))
            {
                showImageNo = 1;
            }
            else
            {
                showImageNo = 3;
            }
            return showImageNo;
        }

        /// <summary>
        /// A positive value counts as not clockwise, and zero or negative as clockwise; XOR with
        /// the normal radio picks the first branch. In either branch zero gives a stop image, bit 3
        /// gives 5 or 7 by direction and radio choice, and otherwise the drive image is 4 or 6. For
        /// example, 10 with normal checked and bit 3 clear gives false XOR true = true, so image 4.
        /// </summary>
        private int GetShowImageNoDirectionForwardOrReverse(int szSignal, int roleValue)
        {
            var ds = this.Data as PositioningTestOperationDataSet;

            int showImageNo = 0;
            bool isCrockwiseDirection = true;

            //回転方向を判定
            if (roleValue > 0)
            {
                isCrockwiseDirection = false;
            }
            else
            {
                isCrockwiseDirection = true;
            }

            //回転方向-normal
            if (isCrockwiseDirection ^ motorMoveNormalRadioButton.IsChecked.Value)
            {
                if (roleValue == 0)
                {
                    showImageNo = 5;
                }
                else if (CommonMethods.GetBitDataFromInt(szSignal, 3))
                {
                    if ((ds.OperationDirection == 1 && motorMoveNormalRadioButton.IsChecked.Value)
                      || (ds.OperationDirection == 2 && !motorMoveNormalRadioButton.IsChecked.Value))
                    {
                        showImageNo = 5;
                    }
                    else
                    {
                        showImageNo = 7;
                    }
                }
                else
                {
                    showImageNo = 4;
                }
            }
            //回転方向-Decelerastion
            else
            {
                if (roleValue == 0)
                {
                    showImageNo = 7;
                }
                else if (CommonMethods.GetBitDataFromInt(szSignal, 3))
                {
                    if ((ds.OperationDirection == 1 && motorMoveNormalRadioButton.IsChecked.Value)
                      || (ds.OperationDirection == 2 && !motorMoveNormalRadioButton.IsChecked.Value))
                    {
                        showImageNo = 5;
                    }
                    else
                    {
                        showImageNo = 7;
                    }
                }
                else
                {
                    showImageNo = 6;
                }
            }
            return showImageNo;
        }

        /// <summary>
        /// デバイスから値を取得して、指定した桁数だけ整形して返却する。
        /// ※特定のコードには未対応
        /// </summary>
        /// <param name="orgValue"></param>
        /// <param name="startPos">開始位置</param>
        /// <param name="endPos">終了位置</param>
        /// <returns></returns>
        private int GetSpecifiedDigitValue(int orgValue, int startPos, int endPos)
        {
            // Digits are counted from the right, starting at 1. The loop removes one decimal digit
            // per step and keeps those between startPos and endPos, with startPos becoming the
            // ones place. For example, 4321 with 2 and 3 adds 2 and then 30, giving 32. With both
            // positions 0 the loop never runs, so the whole value is returned.
            var tmpValue = 0;
            var extValue = 0;
            // 0は特殊条件のため元の値を使用
            if (startPos == 0 && endPos == 0)
            {
                tmpValue = orgValue;
            }

            for (var digit = 1; digit <= endPos; digit++)
            {
                extValue = orgValue % 10;
                orgValue /= 10;

                if (startPos <= digit && digit <= endPos)
                {
                    //ex. startPos=1,endPos=2 と 指定された場合 
                    //  redix=0 ⇒ extValue * 10^0 ⇒ tempValueに格納
                    //  redix=1 ⇒ extValue * 10^1 ⇒ tempValueに格納
                    tmpValue += extValue * (int)Math.Pow(10, digit - startPos);
                }
            }
            return tmpValue;
        }

        /// <summary>
        /// Shows the motion start position and start movement speed rows only for a valid start
        /// position. Their network copies also require network mode, and the HCP toggle appears
        /// only where the position requires the HCP check.
        /// </summary>
        private void ChangeStartPosition(StartPosition startPosition)
        {
            Visibility visibility = Visibility.Visible;
            if (!startPosition.IsValid)
            {
                visibility = Visibility.Collapsed;
            }

            motionStartPositionTextBlock.Visibility = visibility;
            motionStartPositionTextBox.Visibility = visibility;
            startPositionUnitTextBlock.Visibility = visibility;
            startPositionRangeTextBlock.Visibility = visibility;
            startMovementSpeedTextBlock.Visibility = visibility;
            startMovementSpeedTextBox.Visibility = visibility;
            startMovementSpeedUnitTextBlock.Visibility = visibility;
            startMovementSpeedRangeTextBlock.Visibility = visibility;

            if (!NetworkType)
            {
                visibility = Visibility.Collapsed;
            }

            networkAttentionStartPositionTextBlock.Visibility = visibility;
            networkMotionStartPositionTextBlock.Visibility = visibility;
            networkStartPositionUnitTextBlock.Visibility = visibility;
            networkStartPositionRangeTextBlock.Visibility = visibility;
            networkAttentionStartMovementSpeedTextBlock.Visibility = visibility;
            networkStartMovementSpeedTextBlock.Visibility = visibility;
            networkStartMovementSpeedUnitTextBlock.Visibility = visibility;
            networkStartMovementSpeedRangeTextBlock.Visibility = visibility;

            visibility = Visibility.Visible;
            if (!startPosition.IsCheckHcp)
            {
                visibility = Visibility.Collapsed;
            }
            hcpLimitToggleButton.Visibility = visibility;
        }

        /// <summary>
        /// Assigns tooltips from the definition file, skipping empty ones so the control's existing
        /// tooltip is left as is. The per-selection tooltips come from the initially selected
        /// combination, and SelComboBoxSelectionChanged updates them later.
        /// </summary>
        private void SetTooltip()
        {
            if (OperationDirection.tooltip != "")
            {
                operationDirectionTextBlock.ToolTip = OperationDirection.tooltip;
            }

            string positionTooltip = configData_.StartPositions.Tooltip;
            if (!string.IsNullOrEmpty(positionTooltip))
            {
                startPositionTextBlock.ToolTip = positionTooltip;
            }

            if (MotionStartPosition.tooltip != "")
            {
                motionStartPositionTextBlock.ToolTip = MotionStartPosition.tooltip;
            }

            if (StartPositionMovementSpeed.tooltip != "")
            {
                startMovementSpeedTextBlock.ToolTip = StartPositionMovementSpeed.tooltip;
            }

            if (Distance.tooltip != "")
            {
                distanceTextBlock.ToolTip = Distance.tooltip;
            }

            if (Speed.tooltip != "")
            {
                speedTextBlock.ToolTip = Speed.tooltip;
            }

            if (SELSelection.tooltip != "")
            {
                accelerationAndDecelerationSelectionTextBlock.ToolTip = SELSelection.tooltip;
            }

            String sel = SELSelection.candidate_value_list[accelerationAndDecelerationSelectionComboBox.SelectedIndex].ToString();

            if (SelDic[sel].accel.tooltip != "")
            {
                accelerationTimeTextBlock.ToolTip = SelDic[sel].accel.tooltip;
            }

            if (SelDic[sel].decel.tooltip != "")
            {
                decelerationTimeTextBlock.ToolTip = SelDic[sel].decel.tooltip;
            }

            if (SelDic[sel].sShape.tooltip != "")
            {
                sShapedAccelerationAndDecelerationTimeTextBlock.ToolTip = SelDic[sel].sShape.tooltip;
            }

            if (SelDic[sel].pulseSynchro.tooltip != "")
            {
                pulseSynchroCheckBox.ToolTip = SelDic[sel].pulseSynchro.tooltip;
            }

            if (StopTime.tooltip != "")
            {
                stopTimeTextBlock.ToolTip = StopTime.tooltip;
            }

            if (SShapeAccelDecelIncreaeTime.tooltip != "")
            {
                sShapedAccDecIncreaseTimeTextBlock.ToolTip = SShapeAccelDecelIncreaeTime.tooltip;
            }

            if (CurrentPositionDevice.tooltip != "")
            {
                currentPositionTitleTextBlock.ToolTip = CurrentPositionDevice.tooltip;
            }

            if (TargetPositionDevice1.tooltip != "")
            {
                positioningTarget1TitleTextBlock.ToolTip = TargetPositionDevice1.tooltip;
            }

            if (TargetPositionDevice2.tooltip != "")
            {
                positioningTarget2TitleTextBlock.ToolTip = TargetPositionDevice2.tooltip;
            }

            if (CurrentSpeedDevice.tooltip != "")
            {
                positioningSpeedTitleTextBlock.ToolTip = CurrentSpeedDevice.tooltip;
            }

            if (motorMovementDirection_ != "")
            {
                motorMoveNormalRadioButton.ToolTip = motorMovementDirection_;
            }

            if (motorMovementDirectionSp_ != "")
            {
                motorMoveSpecialRadioButton.ToolTip = motorMovementDirectionSp_;
            }
        }

        /// <summary>
        /// 減速停止処理を実行する。
        /// </summary>
        private void DecelerationStop()
        {
            // The normal stop uses the DecelerationStop operation. When the button shows
            // CycleStop, the CycleStop operation is written instead, and the flag is set so
            // UpdateStartButtonCommand no longer offers a cycle stop.
            OperationStruct decelerationStop = configData_.DecelerationStop;
            bool isCycleStop = startButtonCommand_ == TestOperationCommands.CycleStop;
            if (isCycleStop)
            {
                decelerationStop = configData_.CycleStop;
            }

            WriteDeviceValue(decelerationStop.DeviceType, decelerationStop.DeviceNo, decelerationStop.DeviceSize, decelerationStop.DeviceValue);
            if (isCycleStop)
            {
                isExecutedCycleStop_ = true;
            }
        }

        /// <summary>
        /// デバイスサイズに合わせて、デバイス値を読み込む。
        /// </summary>
        /// <param name="deviceAddress"></param>
        /// <param name="deviceSize"></param>
        /// <returns></returns>
        private int ReadDeviceValue(string deviceAddress, DeviceValueTypes deviceSize)
        {
            // Splits an address string into device type and number, then reads the value at the
            // given size.
            Usb.DeviceTypes deviceType = Usb.DeviceTypes.MW;
            int deviceNo = 0;

            Usb.SplitDeviceCode(deviceAddress, out deviceType, out deviceNo);
            return this.ReadDeviceValue(deviceType, deviceNo, deviceSize);
        }

        /// <summary>
        /// デバイスサイズに合わせて、デバイス値を読み込む。
        /// </summary>
        /// <param name="deviceType"></param>
        /// <param name="deviceNo"></param>
        /// <param name="deviceSize"></param>
        /// <returns></returns>
        private int ReadDeviceValue(Usb.DeviceTypes deviceType, int deviceNo, DeviceValueTypes deviceSize)
        {
            // Unknown sizes read nothing and return 0.
            Logger.Debug(LOG_EVENT_ID, "ReadDeviceValue deviceType={0}, deviceNo={1}, deviceSize={2}", deviceType, deviceNo, deviceSize);

            switch (deviceSize)
            {
                case DeviceValueTypes.Long:
                    return usb.ReadLongData(deviceType, deviceNo, Usb.AccessModeCheck.NON_CHECK);
                case DeviceValueTypes.Word:
                    return usb.ReadWordData(deviceType, deviceNo, Usb.AccessModeCheck.NON_CHECK);
                case DeviceValueTypes.Bit:
                    if (usb.ReadBitData(deviceType, deviceNo, Usb.AccessModeCheck.NON_CHECK))
                    {
                        return 1;
                    }
                    else
                    {
                        return 0;
                    }
            }
            return 0;
        }

        /// <summary>
        /// デバイスサイズに合わせて、デバイス値を更新する。
        /// </summary>
        /// <param name="deviceType"></param>
        /// <param name="deviceNo"></param>
        /// <param name="deviceSize"></param>
        /// <param name="value"></param>
        private void WriteDeviceValue(Usb.DeviceTypes deviceType, int deviceNo, DeviceValueTypes deviceSize, int value)
        {
            // A bit is written as true for any non-zero value. Unknown sizes write nothing.
            Logger.Debug(LOG_EVENT_ID, "WriteDeviceValue deviceType={0}, deviceNo={1}, deviceSize={2}, value={3}", deviceType, deviceNo, deviceSize, value);

            switch (deviceSize)
            {
                case DeviceValueTypes.Long:
                    usb.WriteLongData(deviceType, deviceNo, value);
                    break;
                case DeviceValueTypes.Word:
                    usb.WriteWordData(deviceType, deviceNo, value);
                    break;
                case DeviceValueTypes.Bit:
                    usb.WriteBitData(deviceType, deviceNo, value != 0);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// 位置決めテストでパルス同期波形を変更した場合に、変更前の波形を制御ボードに同期する。
        /// </summary>
        /// <param name="selIndex">変更前のSELコンボインデックス</param>
        private void CopySCurveTime1(int selIndex)
        {
            // Copies only when the last run was started with pulse sync off, no selection change
            // has cleared that state since, and the port is open. The user confirms with the
            // selection's own CopyMessage.
            if (!executedRunTestOperation_ || this.isSynchroRunTestOperation_ || !usb.IsOpen)
            {
                return;
            }

            // configData_ turns the combo index into the SEL key. An index without an entry in
            // SelDic does nothing.
            string selValue = configData_.GetSelValue(selIndex);
            if (!SelDic.ContainsKey(selValue))
            {
                return;
            }

            CheckBoxStruct synchro = SelDic[selValue].pulseSynchro;

            MessageBoxResult copyDialogResult = MessageBox.Show(synchro.CopyMessage, MESSAGE_TITLE, MessageBoxButton.YesNo, MessageBoxImage.Warning);
            if (MessageBoxResult.Yes == copyDialogResult)
            {
                int sCurveAccDecTime = currentSELValues[selValue].sShapeAccelDecelTimeValue;
                WriteSCurveTime1(synchro, sCurveAccDecTime);
            }
        }

        /// <summary>
        /// 位置決めテスト動作のS字加減速時間1を書き込む。
        /// </summary>
        /// <param name="synchro">波形同期の設定値</param>
        /// <param name="sCurveAccDecTime">S字加減速時間1</param>
        private void WriteSCurveTime1(CheckBoxStruct synchro, int sCurveAccDecTime)
        {
            usb.WriteLongData(synchro.device_type, synchro.device_number, sCurveAccDecTime);
        }

        /// <summary>
        /// Handles a new selection. It first offers to copy the previous selection's S-curve time,
        /// then loads the new selection's times and tooltips, checks pulse sync again and resets
        /// the run flags.
        /// </summary>
        [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
        private void SelComboBoxSelectionChanged(PositioningTestOperationDataSet cd)
        {
            try
            {
                CopySCurveTime1(this.prevSelIndex_);
            }
            catch (UsbException)
            {
                ShowMessageWriteError();
                // On a write failure, the selection goes back to the previous index with
                // ControlChangedEventHandler detached, so the reset does not re-enter this method.
                accelerationAndDecelerationSelectionComboBox.SelectionChanged -= ControlChangedEventHandler;
                accelerationAndDecelerationSelectionComboBox.SelectedIndex = this.prevSelIndex_;
                accelerationAndDecelerationSelectionComboBox.SelectionChanged += ControlChangedEventHandler;
                return;
            }

            cd.AccelerationAndDeceleration = SELSelection.candidate_value_list[accelerationAndDecelerationSelectionComboBox.SelectedIndex];

            cd.AccelerationTime = currentSELValues[cd.AccelerationAndDeceleration.ToString()].accelerationTimeValue;
            accelerationTimeTextBox.Text = (cd.AccelerationTime / 10.0).ToString("F1");
            cd.DecelerationTime = currentSELValues[cd.AccelerationAndDeceleration.ToString()].decelerationTimeValue;
            decelerationTimeTextBox.Text = (cd.DecelerationTime / 10.0).ToString("F1");
            cd.SShapeAccelDecelTime = currentSELValues[cd.AccelerationAndDeceleration.ToString()].sShapeAccelDecelTimeValue;
            sShapedAccelerationAndDecelerationTimeTextBox.Text = (cd.SShapeAccelDecelTime / 10.0).ToString("F1");

            if (SelDic[cd.AccelerationAndDeceleration.ToString()].accel.tooltip != "")
            {
                accelerationTimeTextBlock.ToolTip = SelDic[cd.AccelerationAndDeceleration.ToString()].accel.tooltip;
            }
            else
            {
                accelerationTimeTextBlock.ToolTip = null;
            }

            if (SelDic[cd.AccelerationAndDeceleration.ToString()].decel.tooltip != "")
            {
                decelerationTimeTextBlock.ToolTip = SelDic[cd.AccelerationAndDeceleration.ToString()].decel.tooltip;
            }
            else
            {
                decelerationTimeTextBlock.ToolTip = null;
            }

            if (SelDic[cd.AccelerationAndDeceleration.ToString()].sShape.tooltip != "")
            {
                sShapedAccelerationAndDecelerationTimeTextBlock.ToolTip = SelDic[cd.AccelerationAndDeceleration.ToString()].sShape.tooltip;
            }
            else
            {
                sShapedAccelerationAndDecelerationTimeTextBlock.ToolTip = null;
            }

            if (SelDic[cd.AccelerationAndDeceleration.ToString()].pulseSynchro.tooltip != "")
            {
                pulseSynchroCheckBox.ToolTip = SelDic[cd.AccelerationAndDeceleration.ToString()].pulseSynchro.tooltip;
            }
            else
            {
                pulseSynchroCheckBox.ToolTip = null;
            }
            pulseSynchroCheckBox.Content = SelDic[cd.AccelerationAndDeceleration.ToString()].pulseSynchro.caption;
            // Pulse sync is checked again for every new selection. The run flags are cleared, so
            // CopySCurveTime1 offers no copy until another run without sync.
            pulseSynchroCheckBox.IsChecked = true;

            executedRunTestOperation_ = false;
            isSynchroRunTestOperation_ = true;
            // prevSelIndex_ is stored last, so a failed copy leaves it pointing at the selection
            // still shown.
            prevSelIndex_ = accelerationAndDecelerationSelectionComboBox.SelectedIndex;
        }

        /// <summary>
        /// Static because it only needs the static title.
        /// </summary>
        private static void ShowMessageWriteError()
        {
            MessageBox.Show(LanguageXmlSettings.getValue("commonUsbWriteError"), MESSAGE_TITLE, MessageBoxButton.OK, MessageBoxImage.Hand);
        }
    }
}
