/*
 * Backs the main toolbar with bindable state about the USB link to the drive. A one-second
 * DispatcherTimer calls UsbCheckTimerTick, which reopens the device and feeds usb.IsOpen into the
 * private IsCommunicating setter. That setter passes the old and new values to
 * CommunicationStatusChanged, which picks one of three status updates: communicating, cut, or
 * different device. Each update refreshes the connection status, the restart/reset icon and
 * tooltip, the alarm/warning icon, the network-mode image and the unit/precision captions. Shared
 * values live in GlobalVariableSet and in the settings loaded by ReadSettingFile. A later region
 * serves the absolute-position editing toolbar with new-file motor/encoder choices, status
 * captions and function-mode queries.
 */
using ZalroRo.Application.Data;
using ZalroRo.Application.Data.Const;
using ZalroRo.Application.Data.Files;
using ZalroRo.Application.Data.Files.MainToolBarFile;
using ZalroRo.Application.DeviceControls;
using ZalroRo.Application.Usb;
using ZalroRo.Application.Xml;
using ZalroRo.Common.Config;
using ZalroRo.Common.Utility;
using Function = ZalroRo.Application.Data.Files.MotorDeviceFile.Function;
using ZalroRo.Common.Xml;
using ZalroRo.Resource;
using ZalroRo.Service;
using ZalroRo.Service.DeviceConnection;
using ZalroRo.Service.IOData;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using System.Xml;
using USB_COMMON = ZalroRo.Application.Usb.Usb;

namespace ZalroRo.Application.Windows
{
    /// <summary>
    /// MainToolBarのデータモデル
    /// </summary>
    public class MainToolBarModel : ModelBase
    {
        #region Constant/readonly
        /// <summary>
        /// Static readonly, so the text is looked up in the language settings once, when the class
        /// is first used. ConnectingServoDriver falls back to it whenever no driver name can be
        /// built.
        /// </summary>
        private static readonly string UNREGISTERED_SERVO_DRIVER = LanguageXmlSettings.getValue("mainToolBarUnregisteredDevice");
        private static readonly string UNREGISTERED_SERVO_MOTOR = LanguageXmlSettings.getValue("mainToolBarUnregisteredMotor");
        //CandidateDictionaryのパラメータ設定用
        private const string XML_CANDIDATE_ATTRIBUTE = "candidate";
        /// <summary>
        /// These attribute names are matched against the attributes of parameter XML nodes, in
        /// SetParameterCandidate and in UpdateGlobalValuesFromDevice, to pull out the candidate
        /// captions and their values.
        /// </summary>
        private const string XML_CANDIDATE_VALUE_ATTRIBUTE = "candidate_value";
        //DeviceNoResolution
        private const string XML_DEVICE_NO_ATTRIBUTE = "device_no";
        /// <summary>
        /// Holds the name of the attribute that stores the device type.
        /// </summary>
        private const string XML_DEVICE_TYPE_ATTRIBUTE = "device_type";
        /// <summary>
        /// Single separator character, kept with the XML attribute names.
        /// </summary>
        private const char PIPE = '|';
        /// <summary>
        /// Names of the parameter-number, start-position and end-position attributes of a parameter
        /// node.
        /// </summary>
        private const string XML_PARAMETER_NO_ATTRIBUTE = "parameter_no";
        private const string XML_START_POS_ATTRIBUTE = "start_pos";
        private const string XML_END_POS_ATTRIBUTE = "end_pos";

        /// <summary>
        /// SetMenuVisibilities compares the EncoderKind global against this value; only an exact
        /// match shows the user-parameter file menu.
        /// </summary>
        private const string IPU_ENCODER = "IPU";

        // GuiMode切替のEncoderSeries(P69)用
        private const string SERIES_VPS = "VPS";

        // パラメータ転送アイコンのパス
        private const string PARAM_RESTART_IMG = @"\LannozaVPHDES;component\img\restart.png";
        /// <summary>
        /// These pack URIs are loaded as relative Uris into paramCandidateImage slots 0 and 1 by
        /// the constructor.
        /// </summary>
        private const string PARAM_RESET_IMG = @"\LannozaVPHDES;component\img\reset.png";

        // メンテナンス エラー・ワーニングアイコンのパス
        private const string ALARM_IMG = @"\LannozaVPHDES;component\img\alarm.PNG";
        /// <summary>
        /// Loaded into alarmWarningCandidateImage at ALM_INDEX and WNG_INDEX by the constructor.
        /// </summary>
        private const string WARNING_IMG = @"\LannozaVPHDES;component\img\warning.PNG";
        //
        private const int ALM_INDEX = 0;
        /// <summary>
        /// Index into alarmWarningCandidateImage. GetAlarmWarningStatus returns ALM_INDEX when "AL"
        /// reports a code and WNG_INDEX when only "FL" does.
        /// </summary>
        private const int WNG_INDEX = 1;
        /// <summary>
        /// This slot holds null, so passing ALM_WNG_INIT_INDEX to SetAlarmWarningStatusImage clears
        /// the icon. It is used on start-up, on a cut, and when no alarm or warning is present.
        /// </summary>
        private const int ALM_WNG_INIT_INDEX = 2;
        //
        private const int LOG_EVENT_ID = 2080020;
        //
        private readonly string IMG_PASS_EXIST = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location),
                GlobalVariableSet.getImageRelativePath());
        /// <summary>
        /// This tooltip is shared by the ForReflectParameter restart case and by the reset case
        /// when the network setting calls for a restart rather than a reset.
        /// </summary>
        private readonly string TOOLTIP_RESTART_FOR_REFLECT_PARAMETER = LanguageXmlSettings.getValue("restartToolTip");
        //
        private readonly string ALARM_TOOLTIP = LanguageXmlSettings.getValue("mainToolBarAlarmTooltip");
        /// <summary>
        /// Used as a format string. The alarm or warning number and its detail are passed as the
        /// first and second format arguments.
        /// </summary>
        private readonly string WARNING_TOOLTIP = LanguageXmlSettings.getValue("mainToolBarWarningTooltip");

        // モーター種別
        private readonly string MOTOR_TYPE_SP = LanguageXmlSettings.getValue("settings.xxmti_series_specialmotor");

        //パラメータMainToolBarタブ表示用の定数
        public const int INVALID_INDEX = 0;
        /// <summary>
        /// Values 1 to 6 are what GetNetworkModeIndex returns. SetNetworkMode uses them as keys
        /// into deviceModesDic_. Index 0 is passed on a cut, so an icon shows in that state only if
        /// the settings file defines mode 0.
        /// </summary>
        public const int AVAILABLE_MAINTENANCE = 1; // 入力可能 MT OFF
        /// <summary>
        /// Returned for the pos-fixed network mode when the drive reports that it can reboot.
        /// </summary>
        public const int AVAILABLE_COMMUNICATION = 2;
        /// <summary>
        /// Returned for the pos-resolve network mode while the MT signal check is false.
        /// </summary>
        public const int AVAILABLE_MAINTENANCE_DES = 3;
        /// <summary>
        /// Returned for the default network mode when IsMTONSignalOn is true.
        /// </summary>
        public const int UNAVAILABLE_MAINTENANCE = 4; // 入力不可 MT ON
        /// <summary>
        /// Returned for the pos-fixed network mode when IsAvailableReboot is false.
        /// </summary>
        public const int UNAVAILABLE_COMMUNICATION = 5;
        /// <summary>
        /// Returned for the pos-resolve network mode when IsMTONSignalOn is true.
        /// </summary>
        public const int UNAVAILABLE_MAINTENANCE_DES = 6;
        #endregion Constant/readonly

        #region Field/Properties
        /// <summary>
        /// Stays null until CreateInstance runs, and goes back to null after DestroyInstance.
        /// </summary>
        private static MainToolBarModel instance_ = null;
        /// <summary>
        /// Callers must check for null, because Instance only has a value between CreateInstance
        /// and DestroyInstance.
        /// </summary>
        public static MainToolBarModel Instance { get { return instance_; } }


        /// <summary>
        /// Starts as Close. UsbCheckTimerTick treats ForceClose specially, and UpdateStatusToCutted
        /// keeps ForceClose rather than downgrading it to Close.
        /// </summary>
        private CommunicationStatus communicationStatus_ = CommunicationStatus.Close;

        //デバイスのステータスのインスタンス
        private ZalroRo.Application.Windows.Device.DeviceStatus des = null;

        // 設定ファイルの内容
        private MainToolBarWindowData configData_;

        // 正当なドライバと通信中かどうか
        private bool isCommunicating_;

        /// <summary>
        /// Write-only. The transition handler runs before the new value is stored, so it sees the
        /// previous value in isCommunicating_. Code that must force a particular transition sets
        /// isCommunicating_ directly before assigning here.
        /// </summary>
        private bool IsCommunicating
        {
            set
            {
                // Runs first so that CommunicationStatusChanged can compare the old and new
                // states. Any write it makes to isCommunicating_ is then overwritten by the next
                // line.
                this.CommunicationStatusChanged(isCommunicating_, value);
                this.isCommunicating_ = value;
            }
        }
        /// <summary>
        /// The status-update methods write this field directly, which raises no change
        /// notification. Only the UsbIsOpen setter notifies bindings.
        /// </summary>
        private bool usbIsOpen_ = false;
        /// <summary>
        /// UsbStatus is derived from this flag, so the setter raises a change for both properties.
        /// </summary>
        public bool UsbIsOpen
        {
            get
            {
                return this.usbIsOpen_;
            }
            set
            {
                this.usbIsOpen_ = value;
                // Raises the change for UsbIsOpen itself.
                RaisePropertyChanged(() => UsbIsOpen);
                // Without this, a bound UsbStatus caption would keep showing the previous
                // connection text.
                RaisePropertyChanged(() => UsbStatus);
            }
        }

        /// <summary>
        /// Bound status of the USB link. Setting it always raises a change, even when the value is
        /// the same as before.
        /// </summary>
        public CommunicationStatus CommunicationStatus
        {
            get { return communicationStatus_; }

            set
            {
                this.communicationStatus_ = value;
                RaisePropertyChanged(() => this.CommunicationStatus);
            }
        }
        /// <summary> USB切断・別機器接続用ツールチップ表示時間 </summary>
        public int DifferentDeviceToolTipInitShowTime
        {
            // Reads the configured time from the loaded settings file.
            get
            {
                // Both configData_ and its UsbStauts section must be present, because
                // ReadSettingFile may not have run or may have failed.
                if (configData_ != null && configData_.UsbStauts != null)
                {
                    // Returns the time configured in the settings file.
                    return configData_.UsbStauts.ToolTipInitShowTime;
                }
                else
                {
                    // Fallback value used before a settings file has been loaded successfully.
                    return 5000;
                }
            }
        }

        // パラメータ書き込みが必要な場合、その旨を通知する画像準備
        // 0：「パラメータ転送」
        // 1：「リセット」
        // 2：nullを含んだ何もない場合
        private BitmapImage[] paramCandidateImage = new BitmapImage[3];

        /// <summary>
        /// Set to true, so the first communicating update reads the unit and precision from the
        /// drive. It goes back to true when that read fails or when the timer stops, so the next
        /// connection reads them again.
        /// </summary>
        private bool isNotReadYet = true;
        /// <summary>
        /// Holds the image shown for the restart/reset state.
        /// </summary>
        private BitmapImage paramStatusImage_ = null;
        /// <summary>
        /// Set only through ReflectParamStatusImage: the restart image, the reset image, or null.
        /// </summary>
        public BitmapImage ParamStatusImage
        {
            get { return this.paramStatusImage_; }
            set
            {
                // Stores the image before raising the change for it.
                this.paramStatusImage_ = value;
                RaisePropertyChanged(() => ParamStatusImage);
            }
        }

        /// <summary>
        /// Holds the tooltip text for the restart/reset icon.
        /// </summary>
        private string paramToolTip_ = null;
        /// <summary>
        /// Set only by ReflectParamStatusTooltip. It is an empty string, not null, when neither a
        /// restart nor a reset is needed.
        /// </summary>
        public string ParamToolTip
        {
            get { return this.paramToolTip_; }
            set
            {
                this.paramToolTip_ = value;
                RaisePropertyChanged(() => ParamToolTip);
            }
        }

        /// <summary>
        /// Updated from the drive in UpdateStatusToCommunicating and in CheckRestartStatus.
        /// RestartStatus exposes this field's numeric value.
        /// </summary>
        private RestartNecessities restartNecessity_;
        /// <summary>
        /// Read-only view of the restart need last read from the drive.
        /// </summary>
        public RestartNecessities RestartNecessity { get { return restartNecessity_; } }
        /// <summary>
        /// Updated from usb.IsNeedReset in UpdateStatusToCommunicating and in CheckResetStatus.
        /// </summary>
        private bool isNeedReset_;
        /// <summary>
        /// Read-only view of the reset need last read from the drive.
        /// </summary>
        public bool IsNeedReset { get { return isNeedReset_; } }

        /// <summary>
        /// Indexed by ALM_INDEX, WNG_INDEX and ALM_WNG_INIT_INDEX. The last slot stays null so that
        /// the icon can be cleared.
        /// </summary>
        private BitmapImage[] alarmWarningCandidateImage = new BitmapImage[3];
        //
        private BitmapImage alarmWarningStatusImage_ = null;
        /// <summary>
        /// Set only through SetAlarmWarningStatusImage, always together with its tooltip.
        /// </summary>
        public BitmapImage AlarmWarningStatusImage
        {
            get { return this.alarmWarningStatusImage_; }
            set
            {
                this.alarmWarningStatusImage_ = value;
                RaisePropertyChanged(() => AlarmWarningStatusImage);
            }
        }
        //
        private string alarmWarningStatusToolTip_ = null;
        /// <summary>
        /// Null when no alarm or warning is shown.
        /// </summary>
        public string AlarmWarningStatusToolTip
        {
            get { return this.alarmWarningStatusToolTip_; }
            set
            {
                this.alarmWarningStatusToolTip_ = value;
                RaisePropertyChanged(() => AlarmWarningStatusToolTip);
            }
        }

        /// <summary>
        /// Holds the precision caption shown in the status bar.
        /// </summary>
        private string commandUnit_ = null;
        /// <summary>
        /// Filled by updateStatusBar from the SetPrecision global.
        /// </summary>
        public string CommandUnit
        {
            get
            {
                return commandUnit_;
            }
            set
            {
                commandUnit_ = value;
                RaisePropertyChanged(() => CommandUnit);
            }
        }

        /// <summary>
        /// Holds the unit caption shown in the status bar.
        /// </summary>
        private string settingUnit_ = null;
        /// <summary>
        /// Filled by updateStatusBar from the SetUnit global. It is blanked when the unit caption
        /// position is "0".
        /// </summary>
        public string SettingUnit
        {
            get
            {
                return settingUnit_;
            }
            set
            {
                settingUnit_ = value;
                RaisePropertyChanged(() => SettingUnit);
            }
        }

        // Devices機能の設定を読み込んだ設定画像用のパス
        private string networkModeImagePath_ = null;
        /// <summary>
        /// The file is read on every get, and there is no caching. The value is null while no
        /// network-mode path is set.
        /// </summary>
        public BitmapSource NetworkModeImage { get { return this.ConvertPathToImage(this.networkModeImagePath_); } }
        // Devices機能の設定を読み込んだ設定ツールチップ
        private string networkModeTooltip_ = null;
        /// <summary>
        /// Null while no network mode is set.
        /// </summary>
        public string NetworkModeTooltip { get { return this.networkModeTooltip_; } }

        /// <summary>
        /// Holds the caption for the absolute-position correction option status.
        /// </summary>
        private string absOption_ = null;
        /// <summary>
        /// Filled by InitializeAbsOptData. It is an empty string when the value cannot be read.
        /// </summary>
        public string AbsOption
        {
            get
            {
                return this.absOption_;
            }
            set
            {
                this.absOption_ = value;
                RaisePropertyChanged(() => AbsOption);
            }
        }

        /// <summary>
        /// Holds the caption for the absolute-position correction data status.
        /// </summary>
        private string absData_ = null;
        /// <summary>
        /// Filled by InitializeAbsOptData in the same way as AbsOption.
        /// </summary>
        public string AbsData
        {
            get
            {
                return this.absData_;
            }
            set
            {
                this.absData_ = value;
                RaisePropertyChanged(() => AbsData);
            }
        }
        /// <summary>
        /// Holds the motor shown in the toolbar.
        /// </summary>
        private string selectedMotor_;
        /// <summary>
        /// Refreshed from the MotorName global by UpdateSelectedMotorAndEncoder.
        /// </summary>
        public string SelectedMotor
        {
            get { return selectedMotor_; }
            set
            {
                selectedMotor_ = value;
                RaisePropertyChanged(() => SelectedMotor);
            }
        }
        /// <summary>
        /// Holds the encoder shown in the toolbar.
        /// </summary>
        private string selectedEncoder_;
        /// <summary>
        /// Refreshed from the EncoderType global by UpdateSelectedMotorAndEncoder.
        /// </summary>
        public string SelectedEncoder
        {
            get { return selectedEncoder_; }
            set
            {
                selectedEncoder_ = value;
                RaisePropertyChanged(() => SelectedEncoder);
            }
        }
        /// <summary>
        /// Holds the driver series text shown in the toolbar.
        /// </summary>
        private string selectedDeviceSeries_;
        /// <summary>
        /// Holds GetDriverFormat output, for example "A-B" or "A-B-C".
        /// </summary>
        public string SelectedDeviceSeries
        {
            get { return selectedDeviceSeries_; }
            set
            {
                selectedDeviceSeries_ = value;
                RaisePropertyChanged(() => SelectedDeviceSeries);
            }
        }
        /// <summary>
        /// Holds the motor type text shown in the toolbar.
        /// </summary>
        private string motorType_;
        /// <summary>
        /// Replaced by the special-motor caption whenever IsSpMode is true.
        /// </summary>
        public string MotorType
        {
            get { return this.motorType_; }
            set
            {
                this.motorType_ = value;
                RaisePropertyChanged(() => MotorType);
            }
        }
        /// <summary>
        /// Filled through the out parameter of DeviceSelector.IsSameSettingDevice during an
        /// off-to-on transition. It stays null until the first such transition.
        /// </summary>
        private ZalroRo.Application.DeviceControls.Device connectingDevice_ = null;
        /// <summary>接続中の組み合わせドライバ名称を返却。</summary>
        public string ConnectingServoDriver
        {
            get
            {
                // Starts empty, so that any path that does not build a name falls through to the
                // unregistered caption.
                string driverName = string.Empty;
                if (connectingDevice_ != null)
                {
                    // The assignment inside the condition runs only outside device-access-permit
                    // mode. In permit mode driverName stays empty.
                    if (!connectingDevice_.IsDeviceAccessPermitMode && (driverName = GetDriverInfo(connectingDevice_.DriverSeries, connectingDevice_.DriverClassification, connectingDevice_.DriverSubSeries, connectingDevice_.Suffix)) == string.Empty)
                    {
                        // Covers the case where a device is connected but the driver series or
                        // classification is missing.
                        driverName = UNREGISTERED_SERVO_DRIVER;
                    }
                }
                // Catches the other empty cases: no device yet, or permit mode. In every case the
                // result is never empty.
                if (string.IsNullOrEmpty(driverName))
                {
                    driverName = UNREGISTERED_SERVO_DRIVER;
                }
                return driverName;
            }
        }

        /// <summary>接続中の組み合わせモータ名称を返却。</summary>
        public string ConnectingServoMotor
        {
            get
            {
                // Outside permit mode, the motor classification read from the device is shown when
                // it is present. Otherwise the unregistered caption is used.
                if (connectingDevice_ != null && !connectingDevice_.IsDeviceAccessPermitMode && !string.IsNullOrEmpty(connectingDevice_.MotorClassification))
                {
                    return connectingDevice_.MotorClassification;
                }
                return UNREGISTERED_SERVO_MOTOR;
            }
        }
        //
        private bool isConnectingDifferentDevice_ = false;//!< USB接続して他のデバイスに接続します。
        /// <summary>
        /// Set to true only by UpdateStatusToDeviceDifferent, and cleared by the communicating and
        /// cut updates. While it is true, each tick closes the USB device.
        /// </summary>
        public bool IsConnectingDifferentDevice
        {
            get
            {
                return this.isConnectingDifferentDevice_;
            }
            set
            {
                this.isConnectingDifferentDevice_ = value;
                RaisePropertyChanged(() => IsConnectingDifferentDevice);
            }
        }

        // 言語設定と表示可否設定のファイルパス
        private string visibilityFilePath;
        /// <summary>
        /// Filled by GetVisibilityFilePath from the base class.
        /// </summary>
        public string VisibilityFilePath
        {
            get { return visibilityFilePath; }
            set
            {
                visibilityFilePath = value;
                RaisePropertyChanged(() => VisibilityFilePath);
            }

        }

        //"ユーザーパラメータを保存/読込み"の表示非表示用の変数
        private Visibility userParameterFileMenuVisibility;
        /// <summary>
        /// Set by SetMenuVisibilities.
        /// </summary>
        public Visibility UserParameterFileMenuVisibility
        {
            get { return userParameterFileMenuVisibility; }
            set
            {
                userParameterFileMenuVisibility = value;
                RaisePropertyChanged(() => UserParameterFileMenuVisibility);
            }
        }

        //"オプションの表示非表示用の変数
        //P69 EncoderSeriesがVPSの時は表示をしない
        private Visibility optionMenuVisibility;
        /// <summary>
        /// Set by SetMenuVisibilities.
        /// </summary>
        public Visibility OptionMenuVisibility
        {
            get { return optionMenuVisibility; }
            set
            {
                optionMenuVisibility = value;
                RaisePropertyChanged(() => OptionMenuVisibility);
            }
        }

        private string windowTitle = string.Empty;
        /// <summary>
        /// Set by DecideWindowTitle.
        /// </summary>
        public string WindowTitle
        {
            get
            {
                return this.windowTitle;
            }
            set
            {
                this.windowTitle = value;
                RaisePropertyChanged(() => WindowTitle);
            }
        }

        //USBのステータスのインスタンス
        private ZalroRo.Application.Usb.Usb usb;

        //USBモニタ用のタイマー
        private DispatcherTimer usbCheckTimer;
        // 現在USBのチェック中か判定するフラグ
        private bool isUsbCheckNow;

        //ConnectingInfo
        private Dictionary<int, ZalroRo.Application.Data.Files.MainToolBarFile.DeviceMode> deviceModesDic_ = new Dictionary<int, ZalroRo.Application.Data.Files.MainToolBarFile.DeviceMode>();

        /// <summary>リスタート失敗・検知イベント。</summary>
        public RestartDeviceFailed RestartDeviceFailed;

        /// <summary>状態監視プロバイダ。</summary>
        public IStatusProvider StatusProvider { private get; set; }

        /// <summary>接続管理対象デバイス（リスタート監視用途）。</summary>
        public ConnectingDevice Connection { private get; set; }
        #endregion

        /// <summary>
        /// MainToolBarModelクラスのデフォルトコンストラクタ
        /// </summary>
        public MainToolBarModel()
        {
            // Takes the shared USB object, so state such as IsOpen and IsOpenReason is shared with
            // other users of it.
            this.usb = ZalroRo.Application.Usb.Usb.GetUsbObjet();
            
            // Slot order matters: ReflectParamStatusImage uses slot 0 for a restart and slot 1 for
            // a reset.
            this.paramCandidateImage[0] = new BitmapImage(new Uri(PARAM_RESTART_IMG, UriKind.Relative));
			// Slot 1 holds the reset image.
			this.paramCandidateImage[1] = new BitmapImage(new Uri(PARAM_RESET_IMG, UriKind.Relative));
			// The null slot is kept for completeness. The image code passes null directly rather
			// than reading this slot.
			this.paramCandidateImage[2] = null;

			// Loaded once here, then only selected by index later.
			this.alarmWarningCandidateImage[ALM_INDEX] = new BitmapImage(new Uri(ALARM_IMG, UriKind.Relative));
			// Warning image, chosen when only "FL" reports a code.
			this.alarmWarningCandidateImage[WNG_INDEX] = new BitmapImage(new Uri(WARNING_IMG, UriKind.Relative));
			// The null entry is what SetAlarmWarningStatusImage shows to clear the icon.
			this.alarmWarningCandidateImage[ALM_WNG_INIT_INDEX] = null;	// NULL

            // Open Device
            try
            {
                // Any failure is swallowed, so a model can be built with no drive attached. The
                // timer ticks then keep trying through ReOpenDevice.
                this.usb.OpenDevice(USB_COMMON.vphDeviceGuid, 0);
            }
            catch (Exception)
            {
                // 機器未接続時の初期起動時は無視してOK
            }

            // デバイスステータス作成
            this.InitDeviceStatus();
        }

        /// <summary>
        /// デバイスステータスを初期化
        /// </summary>
        public void InitDeviceStatus()
        {
            // Takes the global variable set that the device status object will read.
            GlobalVariableSet gv = GlobalVariableSet.Instance;
            // デバイスステータスクラスのインスタンス：デバイスのステータス取得に使用する
            this.des = new ZalroRo.Application.Windows.Device.DeviceStatus(this.usb, gv);
        }

        #region Method Group (Protected)
        /// <summary>
        /// The next three overrides tell ModelBase which GUI and visibility resource files, and
        /// which function, belong to this toolbar.
        /// </summary>
        protected override ResourceUtility.FileType getFileTypeGUI()
        {
            // Resource type for the main toolbar GUI file.
            return ResourceUtility.FileType.GUI_MainToolBar;
        }

        /// <summary>
        /// Resource type for the main toolbar visibility file.
        /// </summary>
        protected override ResourceUtility.FileType getFileTypeVIS()
        {
            // Resource type for the main toolbar visibility file.
            return ResourceUtility.FileType.VIS_MainToolBar;
        }

        /// <summary>
        /// Function used when the base class resolves resources.
        /// </summary>
        protected override ResourceUtility.Function getFunction()
        {
            // Function returned to the base class.
            return ResourceUtility.Function.AutoFunction;
        }
        #endregion Method Group (Protected)

        #region Method Group (public)

        /// <summary>
        /// ウィンドウの初期化時に必要な情報を取得する
        /// </summary>
        /// <returns>
        /// (ture)正常終了
        /// (false)異常終了
        /// </returns>
        public bool CheckVisibilityAndLanguageFile()
        {
            // Forwards to the ModelBase implementation and exposes it publicly under the same
            // name.
            return base.CheckVisibilityAndLanguageFile();
        }

        /// <summary>
        /// ファイルを読み込む
        /// </summary>
        /// <returns>
        /// (ture)正常終了
        /// (false)異常終了
        /// </returns>
        public bool ReadSettingFile()
        {
            // Stays true unless the file read or the candidate registration does not report
            // Success.
            bool result = true;

            // The path comes from the base class's getSettingsFile.
            if (this.ReadSettingFile(this.getSettingsFile()) == Status.ReadingResult.Success)
            {
                // On success the display is put into its disconnected state: the link is closed,
                // the restart/reset icon is cleared and the alarm icon is cleared.
                this.CommunicationStatus = CommunicationStatus.Close;	// USB通信
                // Clears the restart/reset icon and tooltip.
                this.ReflectParamStatusForCutted();
                // Clears the alarm/warning icon and its tooltip.
                this.SetAlarmWarningStatusImage(ALM_WNG_INIT_INDEX, null);
            }
            else
            {
                // On failure the current display state is left unchanged.
                result = false;
            }
            return result;
        }

        /// <summary>
        /// READセッティングファイルからデータを取得
        /// </summary>
        /// <returns></returns>
        private Status.ReadingResult ReadSettingFile(String path)
        {
            // Starts as Success and is replaced by the candidate registration result or by ERROR.
            Status.ReadingResult result = Status.ReadingResult.Success;

            // 設定ファイルより読み込んだ値を変数に格納
            try
            {
                // Any exception here or in the two calls below, including a failed load, is turned
                // into ERROR by the catch.
                this.configData_ = FileBase.Load<MainToolBarWindowData>(path);

                // Unit
                result = this.SetUnitAndPrecision(configData_);
                // Runs even when SetUnitAndPrecision returned ERROR, so the network-mode entries
                // are still registered. The overall result stays ERROR.
                this.SetDeviceModeDictionary(configData_);
            }
            catch (Exception)
            {
                // Any exception from loading or registration is reported as ERROR rather than
                // thrown.
                result = Status.ReadingResult.ERROR;
            }
            return result;
        }

        /// <summary>
        /// 指定したパラメータからCandidateの部分だけを切り出して
        /// ディクショナリにセットする
        /// </summary>
        /// <param name="unitSeries">グラフセットするユニット値</param>
        /// <param name="parameterNo">読み込むパラメータ</param>
        /// <param name="function">コマンドか表示か1=コマンド 2=表示</param>
        /// <param name="startPos">読むデータの開始位置</param>
        private Status.ReadingResult SetParameterCandidate(string unitSeries, string motorEng, string function, string parameterNo, int startPos,
            GlobalVariableSet.ParameterSetModes mode = (GlobalVariableSet.ParameterSetModes)(-1))
        {
            // Only the failure of AddParameterCandidate changes the outcome to ERROR.
            Status.ReadingResult result = Status.ReadingResult.Success;
            
            // Unitのwindow_option_device対象データの取得
            XmlNode xNode = ParameterSettingWindow.GetParameterNode(unitSeries, motorEng, parameterNo, null, function, startPos.ToString());

            // Candidateの部分だけを切り出し
            string strCandidate = "";
            // Holds the candidate values, empty when the attribute is missing.
            string strCandidate_value = "";
            // A null node would throw here. That is caught by ReadSettingFile and reported as
            // ERROR.
            foreach (System.Xml.XmlAttribute xmlAttribute in xNode.Attributes)
            {
                // Any attribute other than the two candidate attributes is ignored.
                switch (xmlAttribute.Name)
                {
                    // Candidate captions are translated through the language settings before
                    // registration.
                    case XML_CANDIDATE_ATTRIBUTE:
                        // Stores the translated candidate captions.
                        strCandidate = LanguageXmlSettings.getTranslatedValue(xmlAttribute);
                        // Stops at this attribute and moves on to the next.
                        break;

                    // Candidate values are translated through the language settings as well.
                    case XML_CANDIDATE_VALUE_ATTRIBUTE:
                        // Stores the translated candidate values.
                        strCandidate_value = LanguageXmlSettings.getTranslatedValue(xmlAttribute);
                        // Stops at this attribute and moves on to the next.
                        break;
                }
            }
            //切り出したCandidateをDictionaryに登録
            if (!GlobalVariableSet.Instance.AddParameterCandidate(parameterNo, startPos.ToString(),
                strCandidate, strCandidate_value, mode))
            {
                // A registration refused by GlobalVariableSet becomes ERROR.
                return Status.ReadingResult.ERROR;
            }

            // Success unless the registration above failed.
            return result;
        }

        /// <summary>
        /// Clears every registered candidate, then registers the Unit candidates and then the
        /// Precision candidates. If Unit fails, it returns at once, so the dictionary is left empty
        /// of Precision entries.
        /// </summary>
        private Status.ReadingResult SetUnitAndPrecision(MainToolBarWindowData mtData)
        {
            // Replaced by the Unit result and then by the Precision result.
            Status.ReadingResult result = Status.ReadingResult.Success;
            // The device series, motor classification and switch type all come from this shared
            // global set.
            GlobalVariableSet gv = GlobalVariableSet.Instance;
            // Clearing first keeps candidates from an earlier settings read from staying alongside
            // the new ones.
            gv.ClearCandidateDictionary();

            // Unit
            string deviceSeriesKey = gv.GetValue(GlobalVariableSet.GlobalKeys.DeviceSeriesEng) as string;
            // Motor classification, used as the second lookup key for the parameter node.
            string drvClsKey = gv.GetValue(GlobalVariableSet.GlobalKeys.MotorClassification) as string;
            // Switch type, used as the function argument of the node lookup.
            string function = gv.GetValue(GlobalVariableSet.GlobalKeys.SwicthType) as string;
            // Parameter number of the common unit entry in the settings file.
            string parameterNo = mtData.CommonUnit.ParameterNo;
            // Start position of the common unit entry.
            int startPos = mtData.CommonUnit.StartPos;

            // The mode tells GlobalVariableSet which slot these candidates fill.
            result = this.SetParameterCandidate(deviceSeriesKey, drvClsKey, function, parameterNo, startPos
                , GlobalVariableSet.ParameterSetModes.Unit);
            // Stops before Precision when Unit fails.
            if (result != Status.ReadingResult.Success)
            {
                // Returns the Unit result without reading Precision.
                return result;
            }

            // Precision
            parameterNo = mtData.CommonPrecision.ParameterNo;
            // Start position of the common precision entry.
            startPos = mtData.CommonPrecision.StartPos;

            // Precision uses the same series, classification and function as Unit.
            result = this.SetParameterCandidate(deviceSeriesKey, drvClsKey, function, parameterNo, startPos
                , GlobalVariableSet.ParameterSetModes.Precision);

            // Returns the Precision result, because Unit already succeeded.
            return result;
        }

        /// <summary>
        /// 通信機能情報の辞書にセットする
        /// </summary>
        /// <param name="mtData">mian_toolbar_window.settingsファイルの情報。</param>
        private void SetDeviceModeDictionary(MainToolBarWindowData mtData)
        {
            // Entries are keyed by DeviceMode.No, matching the indexes from GetNetworkModeIndex.
            foreach (DeviceMode deviceMode in mtData.DeviceModes)
            {
                // For a duplicate No, the first entry wins. The dictionary is never cleared, so
                // entries from an earlier read stay in it.
                if (!deviceModesDic_.ContainsKey(deviceMode.No))
                {
                    // Adds the entry under its mode number.
                    deviceModesDic_.Add(deviceMode.No, deviceMode);
                }
            }
        }

        /// <summary>
        /// 表示非表示ファイルのパスをセットする
        /// </summary>
        public void GetVisibilityFilePath()
        {
            // The function is set before the base class resolves the visibility file path.
            this.SetFunction(ResourceUtility.Function.AutoFunction);
            // Stores the resolved path, which raises a change for VisibilityFilePath.
            this.VisibilityFilePath = base.getVisibilityFile().ToString();
        }

        /// <summary>
        /// USBのタイマーを開始
        /// </summary>
        public void StartUsbCheckTimer()
        {
            // タイマーを作成
            this.usbCheckTimer = new DispatcherTimer();
            // Arguments are days, hours, minutes and seconds, so the interval is 1 second. Ticks
            // run on the dispatcher thread.
            this.usbCheckTimer.Interval = new TimeSpan(0, 0, 0, 1);
            // Each tick runs the USB check in UsbCheckTimerTick.
            this.usbCheckTimer.Tick += new EventHandler(this.UsbCheckTimerTick);
            //タイマーの開始
            this.usbCheckTimer.Start();
        }

        /// <summary>
        /// USBのタイマーを停止
        /// </summary>
        public void StopUsbCheckTimer()
        {
            // Forces the unit and precision to be read from the drive again at the next
            // communicating update after the timer restarts.
            this.isNotReadYet = true;
            // Stops the ticks. The timer object is kept.
            this.usbCheckTimer.Stop();
        }

        /// <summary>
        /// USB通信チェック用タイマーが時間経過したときにタイマーが呼ぶイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UsbCheckTimerTick(object sender, EventArgs e)
        {
            // Takes the device connection service from the service factory.
            var deviceConnectService = ServiceFactory.Instance.DeviceConnectService;
            // Connection must be assigned before the first tick. The restart flag and the
            // communication state are captured before anything changes, so Cut can restore them.
            bool isRestarted = Connection.IsExecutedRestart;
            // Kept so that Cut can bring back the state from before the restart handling cleared
            // the field.
            bool isPrevCommunication = this.isCommunicating_;

            // 強制切断中
            if (CommunicationStatus == CommunicationStatus.ForceClose)
            {
                // Under ForceClose the USB device is not touched. The link is marked cut and the
                // displayed values are refreshed.
                this.Cut(isRestarted, isPrevCommunication);
                // Refreshes the unit and precision captions.
                this.updateStatusBar();
                // Refreshes the motor, encoder and driver text.
                this.UpdateSelectedMotorAndEncoder();
                // Clears the guard even though this tick never set it.
                this.isUsbCheckNow = false;
                return;
            }
            // Every exception below except the generic one falls through to the refresh and the
            // guard reset after the try.
            try
            {
                // Skips the check while an earlier tick has the guard set.
                if (this.isUsbCheckNow)
                {
                    // Returns before the guard is set, so the earlier tick still owns it.
                    return;
                }
                // Marks the check as running.
                this.isUsbCheckNow = true;

                // Reopens the USB device before the new open state is read.
                this.usb.ReOpenDevice();

                // After a restart the on/off history is reset.
                if (isRestarted)
                {
                    // Writing the field directly makes the next IsCommunicating assignment count
                    // as an off-to-on transition, so a driver that reopens is checked again by
                    // IsSameSettingDevice and reconnected.
                    this.isCommunicating_ = false;
                    // May raise RestartDeviceFailed.
                    this.CheckRestartDevice();
                }
                // This assignment drives every status change through CommunicationStatusChanged.
                this.IsCommunicating = this.usb.IsOpen;

                // A different device found during the transition above gets its USB handle closed,
                // with the reason recorded.
                if (this.IsConnectingDifferentDevice)
                {
                    // Records why the device is being closed.
                    this.usb.IsOpenReason = USB_COMMON.USBCloseReason.IsOpenReasonDifferentDevice;
                    // Closes the device. Later ticks reopen it and hit this branch again while the
                    // flag stays set.
                    this.usb.CloseDevice();
                }
            }
            catch (ServiceException serviceException)
            {
                /// USBアクセスエラー
                Logger.ErrorException(LOG_EVENT_ID, serviceException);
                // Marks the link as cut after the error has been logged.
                this.Cut(isRestarted, isPrevCommunication);
            }
            catch (ZalroRoException nde)
            {
                // Other ZalroRo exceptions are swallowed, and the state stays as it was.
                if (nde.MessageKey == "commonUsbAccessError")
                {
                    // Marks the link as cut for the USB access error.
                    this.Cut(isRestarted, isPrevCommunication);
                }
            }
            catch (UsbException)
            {
                // A USB exception cuts the link without logging.
                this.Cut(isRestarted, isPrevCommunication);
            }
            catch (Exception)
            {
                // Unexpected exceptions release the guard before being rethrown. Otherwise every
                // later tick would return at the guard.
                this.isUsbCheckNow = false;
                // Rethrows the exception unchanged.
                throw;
            }

            // Runs after a normal check and after any handled error, so the captions reflect the
            // globals from either path.
            this.updateStatusBar();
            // Refreshes the motor, encoder and driver text.
            this.UpdateSelectedMotorAndEncoder();
            // Releases the guard for the next tick.
            this.isUsbCheckNow = false;
        }

        /// <summary>
        /// 正当なドライバとの通信状態が変更されたときに、その状態を処理する
        /// </summary>
        /// <param name="isCommunicatingOld">変更前の通信状態</param>
        /// <param name="isCommunicatingNew">変更後の通信状態</param>
        private void CommunicationStatusChanged(bool isCommunicatingOld, bool isCommunicatingNew)
        {
            // Off to off matches no branch and does nothing.
            if (isCommunicatingOld && isCommunicatingNew)
            {	// 通信ON -> 通信ON
                // While a different device is attached, repeated on readings do not refresh the
                // display as communicating.
                if (this.IsConnectingDifferentDevice)
                {	// 別デバイス接続中
                    // Returns without refreshing while a different device is attached.
                    return;
                }
                // ステータスバー表示ON
                this.UpdateStatusToCommunicating();
            }
            else if (isCommunicatingOld && !isCommunicatingNew)
            {	// 通信ON -> 通信OFF
                // ステータスバー表示OFF
                this.UpdateStatusToCutted();
            }
            else if (!isCommunicatingOld && isCommunicatingNew)
            {   // 通信OFF -> 通信ON
                // Takes the shared device selector.
                ZalroRo.Application.DeviceControls.DeviceSelector devSelector = ZalroRo.Application.DeviceControls.DeviceSelector.Instance;
                // Also stores the detected device in connectingDevice_, which
                // ConnectingServoDriver and ConnectingServoMotor read.
                if (devSelector.IsSameSettingDevice(out connectingDevice_))
                {	// 同一デバイスに接続
                    
                    // ステータスバー表示ON
                    this.UpdateStatusToCommunicating();
                    // Set before Reconnect so that communication already counts as on during the
                    // reconnect. The setter then stores true again.
                    this.isCommunicating_ = true;		// ステータスをUSB通信中にする
                    // Does nothing when StatusProvider is not set.
                    this.Reconnect();
                }
                else
                {
                    // ステータスバー表示ON
                    this.UpdateStatusToDeviceDifferent();
                }
            }
        }

        /// <summary>
        /// 正当なドライバとの通信中であるときステータスを更新
        /// </summary>
        private void UpdateStatusToCommunicating()
        {
			// Each tick during communication runs this method again, so the restart, reset, alarm
			// and network icons are re-read from the drive about once a second.
			this.usb.IsOpenReason = USB_COMMON.USBCloseReason.IsOpenReasonCorrect;

			// Written directly, so no change notification is raised for UsbIsOpen.
			this.usbIsOpen_ = true;
			// Updates the self-diagnosis mode on the USB object.
			this.usb.UpdateSelfDiagnosisMode();
			// Stores the restart need read from the drive.
			this.restartNecessity_ = this.usb.CheckResetNecessity();
			// Stores the reset need read from the drive.
			this.isNeedReset_ = this.usb.IsNeedReset();
			// The restart need takes priority over the reset need, both for the icon and for the
			// tooltip.
			this.ReflectParamStatus(this.restartNecessity_, isNeedReset_);
			// RestartStatus is computed from restartNecessity_, so it needs its own notification
			// after the field changes.
			this.RaisePropertyChanged(() => RestartStatus);
            // Marks the link as open.
            this.CommunicationStatus = CommunicationStatus.Open;

            // Replaced by GetAlarmWarningStatus.
            int index = 0;
			// Replaced by GetAlarmWarningStatus. It stays null when no alarm or warning is
			// present.
			string tooltip = null;
			// Reads the alarm before the warning, so an alarm wins when both are present.
			this.GetAlarmWarningStatus(out index, out tooltip);
            // Shows the chosen icon and tooltip.
            this.SetAlarmWarningStatusImage(index, tooltip);

            // Reads the network mode and the MT signal from the drive, then maps them to an index
            // from 1 to 6.
            int networkModeIndex = this.GetNetworkModeIndex();
            // Shows the network-mode image for that index.
            this.SetNetworkMode(networkModeIndex);

            // ドライバ⇒定数書き換え
            if (true == this.isNotReadYet)
            {
                // Cleared before the read, so that a successful read is not repeated on later
                // ticks.
                this.isNotReadYet = false;
                // The read returns false only on a UsbException, and then it is retried on the
                // next communicating update.
                if (this.UpdateGlobalValuesFromDevice() == false)
                {
                    // Allows the read to be retried.
                    this.isNotReadYet = true;
                }
            }
            // Clears the different-device flag.
            this.IsConnectingDifferentDevice = false;   // 通信異常によるCUT⇒アプリケーション再起動時はこのインスタンス変数はDefaultとしてfalseで設定しておく
        }

        /// <summary>
        /// 正当なドライバとの通信を失いつつあるときステータスを更新する
        /// </summary>
        private void UpdateStatusToCutted()
        {
			// Records why the device is closed.
			this.usb.IsOpenReason = USB_COMMON.USBCloseReason.IsOpenReasonDriverNG;

			// Written directly, so no change notification is raised for UsbIsOpen.
			this.usbIsOpen_ = false;
			// Releases the safety flags of the dependent windows.
			this.ReleaseSafetyFlag();

			// Starts as Close.
			CommunicationStatus newState = CommunicationStatus.Close;
			// A forced close is kept, so UsbCheckTimerTick stays on its ForceClose path.
			if (this.CommunicationStatus == CommunicationStatus.ForceClose)
			{
				// Keeps the forced close.
				newState = CommunicationStatus.ForceClose;
			}
			// Stores Close, or keeps ForceClose.
			this.CommunicationStatus = newState;

			// BMP差し替え
			this.SetAlarmWarningStatusImage(ALM_WNG_INIT_INDEX, null);	// NULLセット

			// Networkモード設定
			this.SetNetworkMode(0);

            // Clears the restart/reset icon and tooltip.
            this.ReflectParamStatusForCutted();

			// Clears the different-device flag.
			this.IsConnectingDifferentDevice = false;
        }

        /// <summary>
        /// 正当と異なるドライバとの通信中のとき処理する
        /// </summary>
        private void UpdateStatusToDeviceDifferent()
        {
			// Records why the device is closed.
			this.usb.IsOpenReason = USB_COMMON.USBCloseReason.IsOpenReasonDifferentDevice;

			// Treated like a cut, except that the different-device flag is set at the end instead
			// of cleared.
			this.usbIsOpen_ = false;
			// Releases the safety flags of the dependent windows.
			this.ReleaseSafetyFlag();

			// Marks the link as closed.
			this.CommunicationStatus = CommunicationStatus.Close;

            // Clears the restart/reset icon and tooltip.
            this.ReflectParamStatusForCutted();

			// BMP差し替え
			this.SetAlarmWarningStatusImage(ALM_WNG_INIT_INDEX, null);	// NULLセット

			// Networkモード設定
			this.SetNetworkMode(0);
			// Setting this makes the following tick close the USB device, and it keeps on-to-on
			// transitions from showing the device as communicating.
			this.IsConnectingDifferentDevice = true;
        }

        /// <summary>
        /// ドライバから取得したパラメータをグローバル値に設定
        /// </summary>
        private bool UpdateGlobalValuesFromDevice()
        {
            // Only a UsbException is caught and turned into false. Any other exception propagates
            // to the caller.
            try
            {
                // Takes the shared global set.
                GlobalVariableSet gv = GlobalVariableSet.Instance;
                // Device series, used as the first key of the node lookup.
                string deviceSeriesKey = gv.GetValue(GlobalVariableSet.GlobalKeys.DeviceSeriesEng) as string;
                // Motor classification, used as the second key of the node lookup.
                string drvClsKey = gv.GetValue(GlobalVariableSet.GlobalKeys.MotorClassification) as string;
                // Holds each candidate index read from the drive.
                int intData;

                // DeviceNo、DeviceTypeと外部表示設定を求める

                // deviceType, deviceCode, Bit
                XmlNode xUNode = this.GetUnitParamterNode(deviceSeriesKey, drvClsKey);
                // The device code names the drive memory that holds the packed unit and precision
                // setting.
                string deviceCode = LanguageXmlSettings.getTranslatedValue(xUNode.Attributes[XML_DEVICE_NO_ATTRIBUTE]);
                // Filled by SplitDeviceCode.
                ZalroRo.Application.Usb.Usb.DeviceTypes deviceType;
                // Filled by SplitDeviceCode.
                int deviceBit;

                // DeviceTypeを求める
                if (ZalroRo.Application.Usb.Usb.SplitDeviceCode(deviceCode, out deviceType, out deviceBit) == false)
                {
                    // A code that cannot be split returns true, so isNotReadYet stays false and
                    // the read is not retried.
                    return true;
                }

                // Long読み込み
                int longData = this.usb.ReadLongData(deviceType, deviceBit, Usb.Usb.AccessModeCheck.ReadAccess);

                // UnitSeletの外部表示設定を求める
                intData = StringManipulations.ResolutValue(longData.ToString(), 2, 2);
                // Node at start position "2" of P161, holding the unit candidates.
                XmlNode xCNode = this.GetUnitParamterNode(deviceSeriesKey, drvClsKey, "2");

                // Receives the caption of the chosen candidate.
                string captionName;
                // Receives the position of the chosen candidate.
                int captionPosition;
                // Candidate captions for the unit, translated.
                string candidateCharacter = LanguageXmlSettings.getTranslatedValue(xCNode.Attributes[XML_CANDIDATE_ATTRIBUTE]);
                // Candidate values for the unit, translated.
                string candidateValue = LanguageXmlSettings.getTranslatedValue(xCNode.Attributes[XML_CANDIDATE_VALUE_ATTRIBUTE]);

                // Finds the caption and its position for intData among the candidate values.
                StringManipulations.GetCandidateCaption(candidateCharacter, candidateValue, intData, out captionName, out captionPosition, string.Empty, 0);
                // Stores the unit caption.
                gv.SetValue(GlobalVariableSet.GlobalKeys.SetUnit, captionName);
                // Stored as text. updateStatusBar compares it with "0" to decide whether to hide
                // the unit.
                gv.SetValue(GlobalVariableSet.GlobalKeys.SetUnitCaption, captionPosition.ToString());

                // Precision求める （SetUnitCaption取得のあとでないと正しい値取れないですよ！）
                intData = StringManipulations.ResolutValue(longData.ToString(), 3, 3);
                // Node at start position "3" of P161, holding the precision candidates.
                XmlNode xPNode = this.GetUnitParamterNode(deviceSeriesKey, drvClsKey, "3");
                // Candidate captions for the precision, translated.
                candidateCharacter = LanguageXmlSettings.getTranslatedValue(xPNode.Attributes[XML_CANDIDATE_ATTRIBUTE]);
                // Candidate values for the precision, translated.
                candidateValue = LanguageXmlSettings.getTranslatedValue(xPNode.Attributes[XML_CANDIDATE_VALUE_ATTRIBUTE]);

                // This overload returns only the caption, because no position is needed for the
                // precision.
                StringManipulations.GetCandidateCaption(candidateCharacter, candidateValue, intData, out captionName, string.Empty, 0);
                // Stores the precision caption.
                gv.SetValue(GlobalVariableSet.GlobalKeys.SetPrecision, captionName);

            }
            catch (UsbException)
            {
                // Signals that the read should be retried.
                return false;
            }
            // Reached also when the device code could not be split.
            return true;
        }

        /// <summary>
        /// パラメータ設定画面からUnit/DeviceNo/DeviceTypeを求める
        /// ドライバとの通信無くとも、ユーザーがパラメータ設定で変えた値を再度
        /// 立ち上がり時に表示を行いたいため
        /// </summary>
        public void UpdateGlobalValuesFromParameter()
        {
            // Takes the shared global set.
            GlobalVariableSet gv = GlobalVariableSet.Instance;
            // Device series, used as the first key of the lookup.
            string deviceSeriesKey = gv.GetValue(GlobalVariableSet.GlobalKeys.DeviceSeriesEng) as string;
            // Motor classification, used as the second key of the lookup.
            string drvClsKey = gv.GetValue(GlobalVariableSet.GlobalKeys.MotorClassification) as string;
            // Receives the caption from the parameter settings.
            string captionName;
            // Receives the caption position.
            int captionPosition;

            // UnitSelectの外部表示設定を求める
            ParameterSettingWindow.GetParameterValue(deviceSeriesKey, drvClsKey, "P161", out captionName, out captionPosition, "2");
            // Stores the unit caption.
            gv.SetValue(GlobalVariableSet.GlobalKeys.SetUnit, captionName);
            // A negative position leaves the previous SetUnitCaption in place. The caption name is
            // still overwritten.
            if (captionPosition >= 0)
            {
                // Stored as text.
                gv.SetValue(GlobalVariableSet.GlobalKeys.SetUnitCaption, captionPosition.ToString());
            }

            // Precision求める （SetUnitCaption取得のあとでないと正しい値取れないですよ！）
            ParameterSettingWindow.GetParameterValue(deviceSeriesKey, drvClsKey, "P161", out captionName, out captionPosition, "3");
            // Stores the precision caption.
            gv.SetValue(GlobalVariableSet.GlobalKeys.SetPrecision, captionName);
        }

        /// <summary>
        /// 引数で渡した情報をもとに、パラメータ情報のNodeを求める
        /// </summary>
        /// <param name="deviceSeriesKey"></param>
        /// <param name="motorClsKey"></param>
        /// <param name="startPos"></param>
        /// <returns></returns>
        private XmlNode GetUnitParamterNode(string deviceSeriesKey, string motorClsKey, string startPos = "")
        {
            // Always looks up parameter P161. With the default empty start position this gives the
            // node that carries the device number.
            return ParameterSettingWindow.GetParameterNode(deviceSeriesKey, motorClsKey, "P161", null, null, startPos);
        }

        /// <summary>
        /// Keeps the icon and the tooltip in step, since both use the same inputs.
        /// </summary>
        private void ReflectParamStatus(RestartNecessities restartNecessity, bool isNeedReset)
        {
            // Picks the icon.
            this.ReflectParamStatusImage(restartNecessity, isNeedReset);
            // Picks the tooltip.
            this.ReflectParamStatusTooltip(restartNecessity, isNeedReset);
        }

        /// <summary>
        /// Clears both by passing None and false.
        /// </summary>
        private void ReflectParamStatusForCutted()
        {
            // Passes no restart and no reset.
            this.ReflectParamStatus(RestartNecessities.None, false);
        }

        /// <summary>
        /// Example: restartNecessity ForReflectParameter with isNeedReset true gives the restart
        /// image. None with true gives the reset image. None with false gives null.
        /// </summary>
        private void ReflectParamStatusImage(RestartNecessities restartNecessity, bool isNeedReset)
        {
            // Stays null when neither a restart nor a reset is needed.
            BitmapImage image = null;
            if (restartNecessity != RestartNecessities.None)
            {
                // Slot 0, the restart image.
                image = this.paramCandidateImage[0];
            }
            else if (isNeedReset == true)
            {
                // Slot 1, the reset image.
                image = this.paramCandidateImage[1];
            }
            // Raises the change for ParamStatusImage.
            this.ParamStatusImage = image;
        }

        /// <summary>
        /// Example: restartNecessity ForReflectAPCData gives its own language text. None with a
        /// reset need gives the text from ReferenceParamStatusTooltipForReset.
        /// </summary>
        private void ReflectParamStatusTooltip(RestartNecessities restartNecessity, bool isNeedReset)
        {
            // Stays empty when neither a restart nor a reset is needed.
            string tooltip = string.Empty;
            // Chooses the tooltip text for each restart reason.
            switch (restartNecessity)
            {
                case RestartNecessities.ForSwitchNormalMode:
                    // Text for a restart needed to switch to normal mode.
                    tooltip = LanguageXmlSettings.getValue("modeChangeRestartToolTip");
                    break;
                case RestartNecessities.ForReflectParameter:
                    // Text for a restart needed to apply parameters.
                    tooltip = this.TOOLTIP_RESTART_FOR_REFLECT_PARAMETER;
                    break;
                case RestartNecessities.ForReflectAPCData:
                    // Text for a restart needed to apply APC data.
                    tooltip = LanguageXmlSettings.getValue("reflectAPCDataRestartToolTip");
                    break;
                default:
                    // Reached for None and for any other enum value. A reset tooltip is used only
                    // when a reset is needed.
                    if (isNeedReset)
                    {
                        // Text chosen according to the network setting.
                        tooltip = this.ReferenceParamStatusTooltipForReset();
                    }
                    break;
            }
            // Raises the change for ParamToolTip.
            this.ParamToolTip = tooltip;
        }

        /// <summary>
        /// Chooses between the reset text and the restart text, using the network setting and the
        /// function mode read from the drive.
        /// </summary>
        private string ReferenceParamStatusTooltipForReset()
        {
            // An unboxing cast, so the stored global must be a Status.NetworkFunction value.
            Status.NetworkFunction networkFunction = (Status.NetworkFunction)GlobalVariableSet.Instance.GetValue(GlobalVariableSet.GlobalKeys.NetworkType);
            // Reads the function mode from the drive.
            USB_COMMON.NetworkModes networkMode = this.usb.GetFunctionMode();

            // No network function, the default mode or the pos-resolve mode gives the reset text.
            // Any other mode, for example pos-fixed with the network on, gives the restart text.
            if (Status.NetworkFunction.None == networkFunction
                || USB_COMMON.NetworkModes.NetworkModeDefault == networkMode
                || USB_COMMON.NetworkModes.NetworkModePosResolv == networkMode)
            {
                // Reset text.
                return LanguageXmlSettings.getValue("resetToolTip");
            }
            // Restart text.
            return this.TOOLTIP_RESTART_FOR_REFLECT_PARAMETER;
        }

        /// <summary>
        /// 再接続処理。
        /// </summary>
        private void Reconnect()
        {
			// Without a status provider there is no reconnect at all, and no log entry either.
			if (StatusProvider == null)
			{
				// Returns without reconnecting.
				return;
			}

            // Logs the start of the reconnect.
            Logger.Debug(LOG_EVENT_ID, "Reconnect start");

			// デバイスステータス情報受信、Encoder情報受信、Motor情報受信
			List<DeviceStatus> devstatus = StatusProvider.RecieveDeviceStatus();
			// Encoder status received from the status provider.
			List<DeviceStatus> encstatus = StatusProvider.RecieveEncoderStatus();
			// Motor status received from the status provider.
			List<DeviceStatus> motstatus = StatusProvider.RecieveMotorStatus();
			// Passes the device, encoder and motor status lists to the connection service
			// together.
			ServiceFactory.Instance.DeviceConnectService.ReconnectDevice(devstatus, encstatus, motstatus);

            // Logs the end of the reconnect.
            Logger.Debug(LOG_EVENT_ID, "Reconnect end");
        }

        /// <summary>
        /// After a restart the tick has set isCommunicating_ to false. Restoring the captured value
        /// makes the assignment below an on-to-off transition when the link was up, so the cut
        /// display still runs.
        /// </summary>
        private void Cut(bool isRestarted, bool isPrevCommunication)
        {
            // Only a restart tick needs its state restored.
            if (isRestarted)
            {
                // Puts back the state captured at the start of the tick.
                this.isCommunicating_ = isPrevCommunication;
            }
            // Marks the link as off, which runs the transition handler.
            this.IsCommunicating = false;
        }

        /// <summary>
        /// ドライバのリスタート対応。
        /// </summary>
        private void CheckRestartDevice()
        {
            // Takes the device connection service from the service factory.
            IDeviceConnectService deviceconSv = ServiceFactory.Instance.DeviceConnectService;
            // Logs the start of the restart check.
            Logger.Debug(LOG_EVENT_ID, "ConfirmRestartStatus start");

            // Connection is the same object whose IsExecutedRestart flag the tick read.
            ZalroRo.Service.RestartStatus restartStatus = deviceconSv.ConfirmRestartStatus(Connection);


            // Logs the end of the restart check together with its status.
            Logger.Debug(LOG_EVENT_ID, "ConfirmRestartStatus end:{0}", restartStatus);

            // Only Success and Failed are acted on. Any other status falls through with no action.
            if (restartStatus == ZalroRo.Service.RestartStatus.Success)
            {
                // リスタート成功。
                // 何もしない、通常の処理に抜けて更新すれば良い。
				return;
			}
            else if (restartStatus == ZalroRo.Service.RestartStatus.Failed)
            {
                // リスタート失敗。
                if (RestartDeviceFailed != null)
                {
                    // Raised only when a handler has been attached.
                    RestartDeviceFailed();
                }
            }
        }

        /// <summary>
        /// Network機能がONがつかつ、Network機能モードがpos固定モードになっている場合は
        /// Moniterボタンとかを機能を止めるようにさせるため
        /// </summary>
        /// <returns></returns>
        public bool IsCommunicationMode()
        {
            // Also an unboxing cast of the NetworkType global.
            Status.NetworkFunction networkFunction = (Status.NetworkFunction)GlobalVariableSet.Instance.GetValue(GlobalVariableSet.GlobalKeys.NetworkType);
			// Reads the function mode from the drive.
			USB_COMMON.NetworkModes networkMode = this.usb.GetFunctionMode();
            // Both conditions must hold: the network function is On and the drive is in the
            // pos-fixed mode.
            return Status.NetworkFunction.On == networkFunction 
                && USB_COMMON.NetworkModes.NetworkModePosFixed == networkMode;
        }

        /// <summary>
        /// MT信号の入力がLOWになっているか確認します。
        /// </summary>
        /// <returns></returns>
        public bool IsMtonSignalOn()
        {
            // Passes the call straight to the USB object.
            return this.usb.IsMTONSignalOn();
        }

        /// <summary>
        /// ドライバがリブート可能か確認します。
        /// </summary>
        /// <returns></returns>
        public bool IsAvailableReboot()
        {
			// Passes the call straight to the USB object.
			return this.usb.IsAvailableReboot();
        }

        /// <summary>
        /// ResetSignal送信処理
        /// </summary>
        public void SendResetSignal()
        {
            // Sends the reset signal to the drive.
            this.usb.ResetSignal();
            // Logs only after the signal call returns, so no log entry is written if it throws.
            Logger.Debug(LOG_EVENT_ID, "SendResetSignal");
        }

        /// <summary>
        /// ALM, FLの表示用画像を設定する
        /// </summary>
        /// <param name="index"></param>
        /// <param name="tooltip"></param>
        private void SetAlarmWarningStatusImage(int index, string tooltip)
        {
            // index must be 0, 1 or 2, or the array access throws.
            this.AlarmWarningStatusImage = this.alarmWarningCandidateImage[index];
            // Null clears the tooltip.
            this.AlarmWarningStatusToolTip = tooltip;
        }

        /// <summary>
        /// Clears both the path and the tooltip first, so that an index missing from the dictionary
        /// shows no image and no tooltip.
        /// </summary>
        private void SetNetworkMode(int netWorkModeIndex)
        {
            // Clears the image path.
            this.networkModeImagePath_ = null;
            // Clears the tooltip.
            this.networkModeTooltip_ = null;
        
            // モードがあれば取得してメンバにセット
            if (this.deviceModesDic_.ContainsKey(netWorkModeIndex))
            {
                // Takes the mode entry for this index.
                DeviceMode deviceMode = this.deviceModesDic_[netWorkModeIndex];
                // The path from the settings file is resolved under the application's image
                // folder.
                string path = Path.Combine(this.IMG_PASS_EXIST, deviceMode.Path);
                // Stores the resolved image path.
                this.networkModeImagePath_ = path;
                // Stores the translated tooltip.
                this.networkModeTooltip_ = LanguageXmlSettings.getTranslatedValue(deviceMode.Tooltip);
            }

            // プロパティを更新
            this.RaisePropertyChanged(() => NetworkModeImage);
            // Notifies the tooltip change.
            this.RaisePropertyChanged(() => NetworkModeTooltip);
        }


        /// <summary>
        /// Main_Toolbar_Window.settingsに記載されている
        /// Convert_PosとConvert_Velのデータを取得しておく
        /// </summary>
        /// <returns>
        /// -1 :指定したDeviceTypeが見つからない
        /// それ以外 : deviceNo指定したものの値
        /// </returns>
        private int GetDeviceData(string deviceType, string deviceNo)
        {
            // Stays -1 for an unknown type, a code that cannot be split, or a USB error.
            int returnValue = -1;
            // Holds the type code from ConvertDeviceType.
            int devType = -1;

            // deviceType取得
            devType = this.ConvertDeviceType(deviceType);

            // device, bit生成
            USB_COMMON.DeviceTypes deviceKind = default(USB_COMMON.DeviceTypes);
            // Filled by SplitDeviceCode.
            int deviceBit = 0;

            // Only a UsbException is caught here.
            try
            {
                // A code that cannot be split leaves the result at -1.
                if (USB_COMMON.SplitDeviceCode(deviceNo, out deviceKind, out deviceBit))
                {
                    switch (devType)
                    {
                        // Bit
                        case 0:
                            // A bit is read as true or false.
                            if (this.usb.ReadBitData(deviceKind, deviceBit, USB_COMMON.AccessModeCheck.ReadAccess))
                            {
                                // A set bit gives 1.
                                returnValue = 1;
                            }
                            else
                            {
                                // A clear bit gives 0.
                                returnValue = 0;
                            }
                            // Stops after the bit case.
                            break;
                        // Word
                        case 1:
                            // Word value returned as read.
                            returnValue = this.usb.ReadWordData(deviceKind, deviceBit, USB_COMMON.AccessModeCheck.ReadAccess);
                            // Stops after the word case.
                            break;
                        // Long
                        case 2:
                            // Long value returned as read.
                            returnValue = this.usb.ReadLongData(deviceKind, deviceBit, USB_COMMON.AccessModeCheck.ReadAccess);
                            // Stops after the long case.
                            break;
                        // Any other type code.
                        default:
                            // Unknown type codes give -1.
                            returnValue = -1;
                            // Stops after the default case.
                            break;
                    }
                }
            }
            catch (UsbException)
            {
                // A USB error gives -1.
                returnValue = -1;
            }

            // Returns the value read, or -1.
            return returnValue;
        }
        //
        public void UpdateSelectedMotorAndEncoder()
        {
            // All the values below come from the shared global set.
            GlobalVariableSet gv = GlobalVariableSet.Instance;
            // Motor name, shown as the selected motor.
            string encoderSeriesKey = gv.GetValue(GlobalVariableSet.GlobalKeys.MotorName) as string;
            // Encoder type, shown as the selected encoder.
            string encoderCls = gv.GetValue(GlobalVariableSet.GlobalKeys.EncoderType) as string;
            // Device series, the first part of the driver text.
            string deviceSeriesKey = gv.GetValue(GlobalVariableSet.GlobalKeys.DeviceSeriesEng) as string;
            // The switch type global is used as the driver classification part of the shown driver
            // text.
            string drvClsKey = gv.GetValue(GlobalVariableSet.GlobalKeys.SwicthType) as string;
            // Motor type shown unless special mode overrides it.
            string motorType = gv.GetValue(GlobalVariableSet.GlobalKeys.MotorType) as string;
            // Subseries, the optional third part of the driver text.
            string subseries = gv.GetValue(GlobalVariableSet.GlobalKeys.DeviceSubSeries) as string;

            // Special mode replaces the motor type with the special-motor caption.
            if (IsSpMode())
            {
                // 特注モードなら、モータ区分に特注モードを表示します。
                motorType = MOTOR_TYPE_SP;
            }
            // 選択中モータエンコーダ、デバイスシリーズ、モータ区分を更新
            this.SelectedMotor = encoderSeriesKey;
            // Shows the encoder.
            this.SelectedEncoder = encoderCls;
            // Example: series "A", classification "B" and empty subseries give "A-B".
            this.SelectedDeviceSeries = GetDriverFormat(deviceSeriesKey, drvClsKey, subseries);
            // Shows the motor type.
            this.MotorType = motorType;
        }

        /// <summary>
        /// 整定ドライバ情報を取得します。
        /// </summary>
        /// <returns></returns>
        public string GetSettingDriverInfo()
        {
            // Takes the shared global set.
            GlobalVariableSet gv = GlobalVariableSet.Instance;
            // Device series read as text.
            string deviceSeries = gv.GetStringValue(GlobalVariableSet.GlobalKeys.DeviceSeriesEng);
            // The DeviceSubSeries global fills both the subseries argument and the suffix
            // argument.
            string drvsbcls = gv.GetStringValue(GlobalVariableSet.GlobalKeys.DeviceSubSeries);
            // Switch type read as text.
            string drvcls = gv.GetStringValue(GlobalVariableSet.GlobalKeys.SwicthType);
            // Also read from the DeviceSubSeries global.
            string suffix = gv.GetStringValue(GlobalVariableSet.GlobalKeys.DeviceSubSeries);
            // Returns an empty string when the series or the classification is empty.
            return GetDriverInfo(deviceSeries, drvcls, drvsbcls, suffix);
        }

        /// <summary>
        /// ドライバ情報のフォーマット文字列を返却
        /// </summary>
        /// <param name="driverSeries"></param>
        /// <param name="drvClsKey"></param>
        /// <param name="suffix"></param>
        /// <returns></returns>
        private string GetDriverFormat(string driverSeries, string drvClsKey, string suffix)
        {
            // Replaced below in both cases.
            string format = string.Empty;
            // Example: ("A", "B", "C") gives "A-B-C". A null or empty suffix drops the third part,
            // giving "A-B".
            if (string.IsNullOrEmpty(suffix))
            {
                // Format without a suffix.
                format = string.Format("{0}-{1}", driverSeries, drvClsKey);
            }
            else
            {
                // Format with a suffix.
                format = string.Format("{0}-{1}-{2}", driverSeries, drvClsKey, suffix);

            }
            // Returns the formatted text.
            return format;
        }

        /// <summary>
        /// ドライバ情報を返却
        /// </summary>
        /// <param name="driverSeries">シリーズキー</param>
        /// <param name="driverClassification">ドライバクラスリ</param>
        /// <param name="driverSubSeries">サブシリーズキー</param>
        /// <param name="suffix">サフィックス</param>
        /// <returns></returns>
        private string GetDriverInfo(string driverSeries, string driverClassification, string driverSubSeries, string suffix)
        {
            // Returned unchanged when the series or the classification is empty.
            string driverInfo = string.Empty;

            // Either value being empty returns an empty string. ConnectingServoDriver maps that to
            // the unregistered caption.
            if (string.IsNullOrEmpty(driverSeries) || string.IsNullOrEmpty(driverClassification))
            {
                // Returns the empty string.
                return driverInfo;
            }
            // The suffix only chooses the format. The third part printed is driverSubSeries.
            if (string.IsNullOrEmpty(suffix))
            {
                // Example: ("A", "B") gives "A B".
                driverInfo = string.Format("{0} {1}", driverSeries, driverClassification);
            }
            else
            {
                // Example: series "A", classification "B" and subseries "S" with a non-empty
                // suffix give "A B-S".
                driverInfo = string.Format("{0} {1}-{2}", driverSeries, driverClassification, driverSubSeries);
            }
            // Returns the built name.
            return driverInfo;
        }

        /// <summary>
        /// UnitとPrecision転送成功時にステータスバーの値を変更するメソッド
        /// <param String>"cy_、cv_"におさまるようにContent
        /// に値をセットする
        /// </summary>
        public void updateStatusBar()
        {
            // Takes the shared global set.
            GlobalVariableSet gv = GlobalVariableSet.Instance;

            // unit表示x
            if (gv.Contains(GlobalVariableSet.GlobalKeys.SetUnit) == true
                && gv.GetValueType(GlobalVariableSet.GlobalKeys.SetUnit) == typeof(string))
            {
                // A caption position of "0" hides the unit by setting an empty string.
                if (gv.GetValue(GlobalVariableSet.GlobalKeys.SetUnitCaption) as string == "0")
                {
                    // Hides the unit text.
                    this.SettingUnit = "";
                }
                else
                {
                    // Takes the unit caption.
                    string strData = gv.GetValue(GlobalVariableSet.GlobalKeys.SetUnit) as string;
                    // Shows the unit caption.
                    this.SettingUnit = strData;
                }
            }

            // コマンド単位表示y
            if (gv.Contains(GlobalVariableSet.GlobalKeys.SetPrecision) == true
                && gv.GetValueType(GlobalVariableSet.GlobalKeys.SetPrecision) == typeof(string))
            {
                // Takes the precision caption.
                string strData = gv.GetValue(GlobalVariableSet.GlobalKeys.SetPrecision) as string;
                // Shows the precision caption.
                this.CommandUnit = strData;
            }
        }

        /// <summary>
        /// ドライバからモータエンコーダNoを取得します。
        /// </summary>
        /// <returns></returns>
        public bool CheckMotorNo()
        {
            // Stays true unless the drive reports motor number 0.
            bool returnValue = true;

			// Only 0 counts as no motor. Any other value, negative ones included, gives true.
			if (this.usb.GetMotorNo(USB_COMMON.AccessModeCheck.ReadAccess) == 0)
			{
				// Reports that no motor number is set.
				returnValue = false;
			}
            // Returns the result.
            return returnValue;
        }

        /// <summary>
        /// Window表題のデコレーターを取得
        /// </summary>
        public string DecideWindowTitle()
        {
            // Joins the base class's SoftwareName and the translated title with a single space,
            // and raises the WindowTitle change.
            this.WindowTitle = this.SoftwareName + " " + LanguageXmlSettings.getTranslatedValue("_@_mainToolBarTitle");
            // Returns the title just stored.
            return this.WindowTitle;
        }

        /// <summary>
        /// main_toolbar_window.settingsから受け取ったdeviceTypeをint型に
        /// 数値変換する
        /// </summary>
        /// <param name="devType">Convert_Posかvel型のどちらかが入った文字列引数</param>
        /// <returns>
        /// 読み込み対象がBit⇒０　Wordなら１　Longなら２　それ以外は-1を返す
        /// </returns>
        private int ConvertDeviceType(string devType)
        {
            // Kept for any text that matches none of the cases.
            int returnType = -1;	// 戻値：エラー

            // Matching ignores case, so "Word" and "WORD" both give 1. A null argument throws.
            switch (devType.ToLower())
            {
                // Bit.
                case "bit":
                    // Bit gives 0.
                    returnType = 0;
                    // Stops after the bit case.
                    break;
                // Word.
                case "word":
                    // Word gives 1.
                    returnType = 1;
                    // Stops after the word case.
                    break;
                // Long.
                case "long":
                    // Long gives 2.
                    returnType = 2;
                    // Stops after the long case.
                    break;
                // Any other text.
                default:
                    // Unknown text gives -1.
                    returnType = -1;
                    // Stops after the default case.
                    break;
            }

            // Returns 0, 1, 2 or -1.
            return returnType;
        }

        /// <summary>
        /// パラメータP69が"VPS"の時は"オプション"を非表示にする
        /// </summary>
        public void SetMenuVisibilities()
        {
            // Takes the shared global set.
            GlobalVariableSet gv = GlobalVariableSet.Instance;

            // The EncoderKind global controls the user-parameter menu.
            string motorSeries = gv.GetValue(GlobalVariableSet.GlobalKeys.EncoderKind) as string;
            // The DeviceSeriesEng global controls the option menu.
            string driverSeries = gv.GetValue(GlobalVariableSet.GlobalKeys.DeviceSeriesEng) as string;


            // An exact, case-sensitive match on "IPU" is required to show the menu.
            if (IPU_ENCODER == motorSeries)
            {
                // Shows the menu.
                this.UserParameterFileMenuVisibility = Visibility.Visible;
            }
            else
            {
                // Collapsed, so the menu takes no layout space.
                this.UserParameterFileMenuVisibility = Visibility.Collapsed;
            }

            // Visibilityを入れ替え
            if (SERIES_VPS == driverSeries)
            {
                // Hides the option menu.
                this.OptionMenuVisibility = Visibility.Collapsed;
            }
            else
            {
                // Shows the option menu.
                this.OptionMenuVisibility = Visibility.Visible;
            }

        }

        /// <summary>
        /// 通信切断時に、フラグを開ける必要がある画面があった場合にここに書く
        /// </summary>
        private void ReleaseSafetyFlag()
        {
            // Sixteen window types get their safety status set to true, and then the window
            // manager's communication flag is released.
            GlobalVariableSet.SetSafetyStatus(GlobalVariableSet.WindowType.AbsRangeSetting, true);
            GlobalVariableSet.SetSafetyStatus(GlobalVariableSet.WindowType.AbsPositionSetting, true);
            GlobalVariableSet.SetSafetyStatus(GlobalVariableSet.WindowType.StatusViewWindow, true);
            GlobalVariableSet.SetSafetyStatus(GlobalVariableSet.WindowType.GlobalMeasurement, true);
            GlobalVariableSet.SetSafetyStatus(GlobalVariableSet.WindowType.UnitSelect, true);
            GlobalVariableSet.SetSafetyStatus(GlobalVariableSet.WindowType.OriginDecision, true);
            GlobalVariableSet.SetSafetyStatus(GlobalVariableSet.WindowType.ParameterSettingWindow, true);
            GlobalVariableSet.SetSafetyStatus(GlobalVariableSet.WindowType.PositionDataMaintenance, true);
            GlobalVariableSet.SetSafetyStatus(GlobalVariableSet.WindowType.SoftPositionLimit, true);
            GlobalVariableSet.SetSafetyStatus(GlobalVariableSet.WindowType.UserParameterWindow, true);
            GlobalVariableSet.SetSafetyStatus(GlobalVariableSet.WindowType.VelocityDataMaintenance, true);
            GlobalVariableSet.SetSafetyStatus(GlobalVariableSet.WindowType.VirtualModeSetting, true);
            GlobalVariableSet.SetSafetyStatus(GlobalVariableSet.WindowType.MechanicalPositionSetting, true);
            GlobalVariableSet.SetSafetyStatus(GlobalVariableSet.WindowType.DevicesFunction, true);
            GlobalVariableSet.SetSafetyStatus(GlobalVariableSet.WindowType.AbsDataSetting, true);
            GlobalVariableSet.SetSafetyStatus(GlobalVariableSet.WindowType.OptionSettingWindow, true);

            // Releases the communication flag in the window manager.
            WindowManager.Instance.ReleaseCommunicationFlag();
        }

        /// <summary>
        /// 通信中にドライバからエラー情報とワーニング情報を取得する
        /// </summary>
        /// <returns>
        /// (true)アラームまたはワーニングあり
        /// (false)なし
        /// </returns>
        private bool GetAlarmWarningStatus(out int index, out string tooltip)
        {
            // Defaults to the cleared state, used when neither code is present.
            index = ALM_WNG_INIT_INDEX;
            // Null when no alarm or warning is present.
            tooltip = null;

            // Receives the alarm or warning number.
            string no = string.Empty;
            // Receives the alarm or warning detail.
            string detail = string.Empty;
            // "AL" is checked first, so an alarm hides any warning.
            if (GetAlarmWarningStatus("AL", out no, out detail))
            {
                // Alarm icon.
                index = ALM_INDEX;
                // Builds the alarm tooltip.
                tooltip = string.Format(this.ALARM_TOOLTIP, no, detail);
                // Reports that an alarm is present.
                return true;
            }
            // Checked only when no alarm is present.
            if (GetAlarmWarningStatus("FL", out no, out detail))
            {
                // Warning icon.
                index = WNG_INDEX;
                // Builds the warning tooltip.
                tooltip = string.Format(this.WARNING_TOOLTIP, no, detail);
                // Reports that a warning is present.
                return true;
            }
            // Neither code is present.
            return false;
        }
        /// <summary>ドライバからエラー情報とワーニング情報を取得する。</summary>
        private bool GetAlarmWarningStatus(string alarmCode, out string no, out string detail)
        {
            // Receives the code text, which is not used here.
            string codeString = string.Empty;
            // Stays 0 unless the device status reports a code.
            int codeType = 0;
            // Uses the device status object created in InitDeviceStatus.
            this.des.GetDeviceAlarm(alarmCode, out codeString, out detail, out no, out codeType);
            // A nonzero code type means the alarm or warning is present.
            return codeType != 0;
        }

        /// <summary>
        /// ドライバからCN5接続状態と機能モード設定、メンテナンスモード確認シグナル入力状態をGet
        /// します。
        /// </summary>
        public int GetNetworkModeIndex()
        {
            // Stays 0 for any mode not listed below.
            int index = 0;
			// Reads the function mode from the drive.
			USB_COMMON.NetworkModes networkMode = this.usb.GetFunctionMode();
			// Holds the IsMTONSignalOn result. True selects the UNAVAILABLE indexes.
			bool isMTOFF = this.usb.IsMTONSignalOn();
            // Maps the mode to an index.
            switch (networkMode)
            {
				// Example: the default mode with the signal false gives 1, and with the signal
				// true gives 4.
				case USB_COMMON.NetworkModes.NetworkModeDefault:	// CN5OFF
					{
						// Index 1.
						index = MainToolBarModel.AVAILABLE_MAINTENANCE;		// MT OFF
						if (isMTOFF)
						{
							// Index 4.
							index = MainToolBarModel.UNAVAILABLE_MAINTENANCE;	// MT ON
						}
					}
					// Stops after the default mode case.
					break;
				// The pos-fixed mode uses the reboot check instead of the MT signal: 2 when a
				// reboot is possible, 5 when it is not.
				case USB_COMMON.NetworkModes.NetworkModePosFixed:	// CN5ON&単位系ON
					{
						// Index 2.
						index = MainToolBarModel.AVAILABLE_COMMUNICATION;	// RS232C通信中 

						// Asks the drive whether it can reboot.
						if (!this.IsAvailableReboot())
						{
							// Index 5.
							index = MainToolBarModel.UNAVAILABLE_COMMUNICATION;
						}
					}
					// Stops after the pos-fixed case.
					break;
				// The pos-resolve mode gives 3, or 6 when the signal is true.
				case USB_COMMON.NetworkModes.NetworkModePosResolv:	// CN5ON&単位系OFF
					{
						// Index 3.
						index = MainToolBarModel.AVAILABLE_MAINTENANCE_DES;	// MT OFF
						if (isMTOFF)
						{
							// Index 6.
							index = MainToolBarModel.UNAVAILABLE_MAINTENANCE_DES;	// MT ON
						}
					}
					// Stops after the pos-resolve case.
					break;
                // Any other mode keeps index 0.
                default:
                    // Stops after the default case.
                    break;
            }

            // Returns the index from 0 to 6.
            return index;
        }

        /// <summary>
        /// パスから画像を作成する
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        private BitmapSource ConvertPathToImage(string path)
        {
            // Stays null for a null or empty path.
            BitmapSource image = null;

            // Covers the disconnected state and network modes without a defined entry.
            if (string.IsNullOrEmpty(path))
            {
                // Returns null.
                return image;
            }
            // The whole file is read into memory first, and the image is decoded from that stream.
            // A missing file throws from ReadAllBytes.
            image = BitmapFrame.Create(new MemoryStream(File.ReadAllBytes(path)));
            // Returns the decoded image.
            return image;
        }

        #endregion

        /// <summary>
        /// 特殊機能モードかどうか
        /// </summary>
        /// <returns></returns>
        public bool IsSpMode()
        {
            // Takes the shared global set.
            GlobalVariableSet gv = GlobalVariableSet.Instance;

            // 特殊機能フラグ状態取得キーが有る場合
            if (gv.Contains(GlobalVariableSet.GlobalKeys.IsSpMode) == true)
            {
                // Read as text. A value stored as another type reads as null.
                string mode = gv.GetValue(GlobalVariableSet.GlobalKeys.IsSpMode) as string;
                // Only the exact string "1" counts as special mode.
                return "1" == mode;
            }
            // No key means normal mode.
            return false;
        }

        #region 絶対位置データ編集のメインツールバー
        /// <summary>新規作成で選べるモータ分類（selectMotorItemsの並び）</summary>
        private static readonly string[] SELECTABLE_MOTOR_CLASSIFICATIONS = { "DISC", "LINEAR" };
        /// <summary>新規作成で選べるエンコーダ（selectEncoderItemsの並び）</summary>
        private static readonly string[] SELECTABLE_ENCODERS = { "STANDARD", "IPU" };

        /// <summary>
        /// Index into SELECTABLE_MOTOR_CLASSIFICATIONS, restored and saved through LoadAppconfig
        /// and SaveAppconfig.
        /// </summary>
        private int selectedMotorIndex_;
        /// <summary>
        /// Checked against the array bounds in SetMotorAndEncoderSettingBySelection.
        /// </summary>
        public int SelectedMotorIndex
        {
            get { return selectedMotorIndex_; }
            set
            {
                selectedMotorIndex_ = value;
                RaisePropertyChanged(() => SelectedMotorIndex);
            }
        }

        /// <summary>
        /// Holds the selected motor item.
        /// </summary>
        private object selectedMotorItem_;
        /// <summary>
        /// Holds the bound selected motor item and raises its change.
        /// </summary>
        public object SelectedMotorItem
        {
            get { return selectedMotorItem_; }
            set
            {
                selectedMotorItem_ = value;
                RaisePropertyChanged(() => SelectedMotorItem);
            }
        }

        /// <summary>
        /// Index into SELECTABLE_ENCODERS, restored and saved through LoadAppconfig and
        /// SaveAppconfig.
        /// </summary>
        private int selectedEncoderIndex_;
        /// <summary>
        /// Checked against the array bounds in SetMotorAndEncoderSettingBySelection.
        /// </summary>
        public int SelectedEncoderIndex
        {
            get { return selectedEncoderIndex_; }
            set
            {
                selectedEncoderIndex_ = value;
                RaisePropertyChanged(() => SelectedEncoderIndex);
            }
        }

        /// <summary>
        /// Holds the selected encoder item.
        /// </summary>
        private object selectedEncoderItem_;
        /// <summary>
        /// Holds the bound selected encoder item and raises its change.
        /// </summary>
        public object SelectedEncoderItem
        {
            get { return selectedEncoderItem_; }
            set
            {
                selectedEncoderItem_ = value;
                RaisePropertyChanged(() => SelectedEncoderItem);
            }
        }

        /// <summary>
        /// Starts visible.
        /// </summary>
        private Visibility newFileTabItemVisibility_ = Visibility.Visible;
        /// <summary>
        /// Controls whether the new-file tab is shown.
        /// </summary>
        public Visibility NewFileTabItemVisibility
        {
            get { return newFileTabItemVisibility_; }
            set
            {
                newFileTabItemVisibility_ = value;
                RaisePropertyChanged(() => NewFileTabItemVisibility);
            }
        }

        /// <summary>現在の言語の一覧インデックス（言語一覧はモータ選択＆エンコーダ確認と共通）</summary>
        public int CurrentCulture
        {
            // Delegates to the motor/encoder selection model, so both screens report the same
            // language.
            get { return SelectMotorEncoderModel.Instance.CurrentCulture; }
        }

        public int LanguageSelectedIndex
        {
            // Reads the index from the shared selection model.
            get { return SelectMotorEncoderModel.Instance.LanguageSelectedIndex; }
            set
            {
                // The value is stored in the shared selection model. This model only raises the
                // notification for its own binding.
                SelectMotorEncoderModel.Instance.LanguageSelectedIndex = value;
                // Raises the change on this model.
                RaisePropertyChanged(() => LanguageSelectedIndex);
            }
        }

        /// <summary>選択した言語でアプリケーションを再起動する</summary>
        public void RebootApplication()
        {
            // Delegates the restart to the shared selection model.
            SelectMotorEncoderModel.Instance.RebootApplication();
        }

        /// <summary>メインツールバーの表示データ（未読込なら既定値）</summary>
        private MainToolBarData MainToolBarDto
        {
            get
            {
                // Lazily creates default data on first use and registers it with
                // ConfigDataManager, so later reads get the same object.
                var data = ConfigDataManager.Instance.GetConfigData<MainToolBarData>();
                // No data has been registered yet.
                if (data == null)
                {
                    // Creates a new data object.
                    data = new MainToolBarData();
                    // Fills it with the initial values.
                    data.CreateInitialData();
                    // Registers it for later reads.
                    ConfigDataManager.Instance.SetConfigData<MainToolBarData>(data);
                }
                // Returns the registered or newly created data.
                return data;
            }
        }

        /// <summary>USB接続状態の表示文字列</summary>
        public string UsbStatus
        {
            // Example: an open link picks candidate 1 and a closed link picks candidate 0. A list
            // shorter than that gives an empty string.
            get { return GetCandidateCaption(MainToolBarDto.UsbStatus.Candidate, UsbIsOpen ? 1 : 0); }
        }

        /// <summary>機能モードの状態</summary>
        public ZalroRo.Application.DeviceOperation.FunctionModeSwitching.FunctionStatuses FunctionStatus
        {
            // Asks the FunctionModeSwitching operation for the status, using the toolbar data.
            get { return ViewModel.DeviceOperationFactory.Instance.GetInstance<ZalroRo.Application.DeviceOperation.FunctionModeSwitching>().GetFunctionStatus(MainToolBarDto); }
        }

        /// <summary>現在の機能モードの表示情報（取得できない場合はnull）</summary>
        public Mode FunctionMode
        {
            get
            {
                try
                {
                    // Takes the FunctionModeSwitching operation from the factory.
                    var fms = ViewModel.DeviceOperationFactory.Instance.GetInstance<ZalroRo.Application.DeviceOperation.FunctionModeSwitching>();
                    // The mode read from the configured device is cast to int and looked up in the
                    // configured modes.
                    return MainToolBarDto.FunctionMode.GetMode((int)fms.GetFunctionMode(MainToolBarDto.FunctionMode.ModeDevice));
                }
                catch (UsbException)
                {
                    // A USB read error gives null instead of throwing.
                    return null;
                }
            }
        }

        /// <summary>機能モードを切り替えられるか（切替フラグが0）</summary>
        public bool CanSwitchFunctionMode()
        {
            // Uses the configured switch-flag device for the check.
            return ViewModel.DeviceOperationFactory.Instance.GetInstance<ZalroRo.Application.DeviceOperation.FunctionModeSwitching>().IsModeSwitchable(MainToolBarDto.FunctionMode.SwitchFlagDevice);
        }

        /// <summary>再起動の要否（RestartNecessitiesと同じ並び）</summary>
        public RestartStatus RestartStatus
        {
            // Reinterprets the numeric value of restartNecessity_ as a RestartStatus.
            get { return (RestartStatus)(int)restartNecessity_; }
        }

        /// <summary>デバイスから再起動の要否を取得する</summary>
        public RestartStatus CheckRestartStatus()
        {
            // Updates the field without raising RestartStatus or refreshing the icon. Those change
            // only through UpdateStatusToCommunicating.
            restartNecessity_ = usb.CheckResetNecessity();
            // Returns the status converted from the refreshed field.
            return RestartStatus;
        }

        /// <summary>デバイスからリセットの要否を取得する</summary>
        public bool CheckResetStatus()
        {
            // Updates the field only. The reset icon is not refreshed here.
            isNeedReset_ = usb.IsNeedReset();
            // Returns the refreshed value.
            return isNeedReset_;
        }

        /// <summary>
        /// Starts as Unavailable until the user picks a pattern.
        /// </summary>
        private Function.NetworkTypes unregisteredNetworkType_ = Function.NetworkTypes.Unavailable;
        /// <summary>機種情報にない接続機器の通信パターン（ユーザ選択）</summary>
        public Function.NetworkTypes UnregisteredNetworkType
        {
            // Returns the user's choice.
            get { return unregisteredNetworkType_; }
            // Stores the choice and raises the change.
            set
            {
                // Stores the new choice.
                unregisteredNetworkType_ = value;
                // NetworkType falls back to this field, so its change is raised instead of this
                // property's own change.
                RaisePropertyChanged(() => NetworkType);
            }
        }

        /// <summary>接続機器の通信パターン（機種情報に無い場合はユーザ選択）</summary>
        public Function.NetworkTypes NetworkType
        {
            get
            {
                // Reads the NetworkType global.
                object value = GlobalVariableSet.Instance.GetValue(GlobalVariableSet.GlobalKeys.NetworkType);
                // The global wins only when it holds a Function.NetworkTypes value. A missing
                // value or one of another type uses the user's choice.
                return value is Function.NetworkTypes ? (Function.NetworkTypes)value : unregisteredNetworkType_;
            }
        }

        /// <summary>絶対位置補正オプション・データの状態を表示する</summary>
        public void InitializeAbsOptData()
        {
            // Both captions are empty unless USB is open and the read succeeds.
            AbsOption = ReadStatusCaption(MainToolBarDto.AbsolutePositionCorrectionOptionStatus);
            // Reads the data status caption the same way as the option caption.
            AbsData = ReadStatusCaption(MainToolBarDto.AbsolutePositionCorrectionDataStatus);
        }

        public void LoadAppconfig()
        {
            // Only names already present in the settings are read.
            if (Settings.ContainsName("MainToolBarSelectedMotorIndex"))
            {
                // An unboxing cast, so the stored value must be an int.
                SelectedMotorIndex = (int)Settings.GetValue("MainToolBarSelectedMotorIndex");
            }
            // Same rule for the encoder index.
            if (Settings.ContainsName("MainToolBarSelectedEncoderIndex"))
            {
                // Also an unboxing cast to int.
                SelectedEncoderIndex = (int)Settings.GetValue("MainToolBarSelectedEncoderIndex");
            }
        }

        public void SaveAppconfig()
        {
            // Only names already present are written. Settings without these names are saved
            // without them.
            if (Settings.ContainsName("MainToolBarSelectedMotorIndex"))
            {
                // Writes the motor index.
                Settings.SetValue("MainToolBarSelectedMotorIndex", SelectedMotorIndex);
            }
            // Same rule for the encoder index.
            if (Settings.ContainsName("MainToolBarSelectedEncoderIndex"))
            {
                // Writes the encoder index.
                Settings.SetValue("MainToolBarSelectedEncoderIndex", SelectedEncoderIndex);
            }
            // Saves even when neither name was written.
            Settings.Save();
        }

        /// <summary>新規作成タブの選択からモータ分類とエンコーダを決める</summary>
        public bool SetMotorAndEncoderSettingBySelection(ref string absoluteType, ref string encoderFunc)
        {
            // Out-of-range indexes return false and leave both ref arguments unchanged.
            if (SelectedMotorIndex < 0 || SelectedMotorIndex >= SELECTABLE_MOTOR_CLASSIFICATIONS.Length
                || SelectedEncoderIndex < 0 || SelectedEncoderIndex >= SELECTABLE_ENCODERS.Length)
            {
                // Leaves both ref arguments unchanged.
                return false;
            }
            // Example: motor index 1 with encoder index 0 gives "LINEAR" and "STANDARD".
            absoluteType = SELECTABLE_MOTOR_CLASSIFICATIONS[SelectedMotorIndex];
            // Takes the encoder for the chosen index.
            encoderFunc = SELECTABLE_ENCODERS[SelectedEncoderIndex];
            // Reports a valid selection.
            return true;
        }

        /// <summary>ファイルの拡張子からモータ分類を決める</summary>
        public bool SetMotorAndEncoderSettingByFile(string filePath, ref string absoluteType)
        {
            // Filled by GetFileKind. Only the function value is used after that.
            string fileType, function, classification;
            // The device series global decides which file kinds apply.
            string modelType = GlobalVariableSet.Instance.GetValue(GlobalVariableSet.GlobalKeys.DeviceSeriesEng) as string;
            // The extension is lowercased before the lookup. A failed lookup leaves absoluteType
            // unchanged.
            if (!ResourceUtility.GetFileKind(Path.GetExtension(filePath).ToLower(), ResourceUtility.TYPE_DAT, modelType, out fileType, out function, out classification))
            {
                // Reports that the file kind is unknown.
                return false;
            }
            // Only the disc and linear functions give a classification.
            return ToMotorClassification(function, ref absoluteType);
        }

        /// <summary>接続中のモータからモータ分類を決める</summary>
        public bool SetMotorAndEncoderSettingByDevice(ref string absoluteType)
        {
            // Only a UsbException is caught.
            try
            {
                // Asks the drive for its series type, then for its motor type.
                USB_COMMON.MotorTypes motorType = usb.MotorType(usb.SeriesType());
                // Both disc motor types map to "DISC".
                if (motorType == USB_COMMON.MotorTypes.MotorDiscVPS || motorType == USB_COMMON.MotorTypes.MotorDiscVPH)
                {
                    // Converts through the disc function name.
                    return ToMotorClassification(ResourceUtility.Function.ABS_TDISC.ToString(), ref absoluteType);
                }
                // Both linear motor types map to "LINEAR".
                if (motorType == USB_COMMON.MotorTypes.MotorLinearVPS || motorType == USB_COMMON.MotorTypes.MotorLinearVPH)
                {
                    // Converts through the linear function name.
                    return ToMotorClassification(ResourceUtility.Function.ABS_TLINER.ToString(), ref absoluteType);
                }
                // Any other motor type shows a warning and returns false.
                MessageBox.Show(LanguageXmlSettings.getValue("mainToolBarNewFileSelectError"), SoftwareName, MessageBoxButton.OK, MessageBoxImage.Warning);
            }
            catch (UsbException)
            {
                // A USB error shows an error box and returns false.
                MessageBox.Show(LanguageXmlSettings.getValue("commonUsbAccessError"), SoftwareName, MessageBoxButton.OK, MessageBoxImage.Error);
            }
            // Reached after either message box.
            return false;
        }

        /// <summary>
        /// Compares with the enum names. Example: ABS_TDISC gives "DISC" and ABS_TLINER gives
        /// "LINEAR". Anything else returns false and leaves absoluteType unchanged.
        /// </summary>
        private static bool ToMotorClassification(string function, ref string absoluteType)
        {
            // Disc function name.
            if (function == ResourceUtility.Function.ABS_TDISC.ToString())
            {
                // Index 0, "DISC".
                absoluteType = SELECTABLE_MOTOR_CLASSIFICATIONS[0];
                // Reports success.
                return true;
            }
            // Linear function name.
            if (function == ResourceUtility.Function.ABS_TLINER.ToString())
            {
                // Index 1, "LINEAR".
                absoluteType = SELECTABLE_MOTOR_CLASSIFICATIONS[1];
                // Reports success.
                return true;
            }
            // No classification for any other function.
            return false;
        }

        /// <summary>デバイスの値に対応する候補文字列（USB未接続・読込失敗・範囲外は空）</summary>
        private string ReadStatusCaption(DeviceStatusData status)
        {
            // Stays -1 unless the read succeeds. GetCandidateCaption turns -1 into an empty
            // string.
            int value = -1;
            // Filled by SplitDeviceCode.
            USB_COMMON.DeviceTypes type;
            // Filled by SplitDeviceCode.
            int no;
            // The USB link must be open and the address must split into a type and a number before
            // anything is read.
            if (UsbIsOpen && USB_COMMON.SplitDeviceCode(status.DeviceAddress, out type, out no))
            {
                // Only a UsbException is caught here.
                try
                {
                    // Long-sized entries use ReadLongData. Every other size uses ReadWordData.
                    value = (status.DeviceSize == ConfigDataBase.DeviceSizes.Long) ? usb.ReadLongData(type, no) : usb.ReadWordData(type, no);
                }
                catch (UsbException)
                {
                }
            }
            // Example: value 2 with a three-item candidate list gives the third item. A value of 3
            // or -1 gives an empty string.
            return GetCandidateCaption(status.Candidate, value);
        }

        /// <summary>
        /// Translates the candidate text, splits it into items, and returns the item at index, or
        /// an empty string when the index is out of range.
        /// </summary>
        private static string GetCandidateCaption(string candidate, int index)
        {
            // Filled by ToStringValueList.
            List<string> items;
            // Splits the translated candidate text into a list.
            StringManipulations.ToStringValueList(LanguageXmlSettings.getTranslatedValue(candidate), out items);
            // Index is checked against both ends of the list.
            return (0 <= index && index < items.Count) ? items[index] : string.Empty;
        }
        #endregion

        #region Event Handlers
        private void ModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Raises the same property name on this model.
            this.RaisePropertyChanged(e.PropertyName);
        }
        #endregion

        /// <summary>
        /// 生成処理
        /// </summary>
        public static void CreateInstance()
        {
            // Replaces any earlier instance. The constructor tries to open the USB device and
            // builds the device status object.
            MainToolBarModel.instance_ = new MainToolBarModel();
        }

        /// <summary>
        /// 破棄処理
        /// </summary>
        public static void DestroyInstance()
        {
            // Only clears the reference. The timer and the USB device are left as they are.
            MainToolBarModel.instance_ = null;
        }
    }
}
