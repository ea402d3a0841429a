/*
 * Builds and prepares the parameter setting window. Field initializers look up localized captions
 * and dialog texts by key. The constructor reads global device values to work out the standard
 * value file path, the open and save dialog filters and the parameter guide archive path, then
 * opens two archive loaders. When the window loads, WindowBase_Loaded finishes each grid item,
 * reports out-of-range values, hides empty group buttons and shows the first group.
 * InitializeComponent runs in the constructor before the Loaded handler uses any named control,
 * and UninitializeZipHtmlLoader removes the handlers that InitializeZipHtmlLoader attaches.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using ZalroRo.Application.Data;
using ZalroRo.Application.Merge;
using ZalroRo.Application.Usb;
using ZalroRo.Application.Xml;
using ZalroRo.Common.Controls;
using ZalroRo.Common.Data;
using ZalroRo.Common.Utility;
using ZalroRo.Common.Windows;
using ZalroRo.GraphDataConverter;
using ZalroRo.Resource.Language;
using ZalroRo.Service;
using ZalroRo.Service.Frequency;
using ZalroRo.Service.IOData;
using ZalroRo.Service.Parameter;
using ZalroRo.Service.Status;
using ZalroRo.Service.UnitSystem;
using ZalroRo.SystemCommon;

namespace ZalroRo.Application.Windows
{
    /// <summary>
    /// ParameterSettingWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class ParameterSettingWindow : WindowBase, ICreateWithNewFile
    {
        private Dictionary<string, int> recievedDataList = new Dictionary<string, int>();

        /// <summary>
        /// Each caption and message below is looked up once, when the field initializers run before
        /// the constructor body, so it keeps the language that was active when this window was
        /// created.
        /// </summary>
        private readonly String WINDOW_TITLE = LanguageXmlSettings.getValue("parameterSettingTitle");
        private readonly String FILE_TITLE_NONE = LanguageXmlSettings.getValue("commonUntitledFile");
        private readonly String NORMAL_MODE = LanguageXmlSettings.getValue("parameterSettingNormalModeCaption");
        private readonly String MECHATROLINK3_MODE = LanguageXmlSettings.getValue("parameterSettingMechatroLink3ModeCaption");

        List<CompareWindow> compareWindows = new List<CompareWindow>();

        /// <summary>
        /// The constructor replaces each DataVersion token in this relative path with the current
        /// data version, or with A000_000 when none is set, before InitializeZipHtmlLoader opens
        /// it.
        /// </summary>
        private string DETAIL_HTMLS_PATH = GlobalVariableSet.getMergedParameterDetailsRelativePath("DataVersion");
        /// <summary>
        /// InitializeZipHtmlLoader combines this with the working directory to open the common
        /// guide archive, which loads before the version-specific one.
        /// </summary>
        private string COMMON_PARAMETER_DETAILS_FILE = GlobalVariableSet.GetCommonParameterDetailsFile();

        /// <summary>
        /// These readonly fields start empty and get their values only in the constructor.
        /// EXTENSION stays empty when the window opens in isMechatroLink3 mode, because only the
        /// other branch assigns it.
        /// </summary>
        private readonly string SWITCH_TYPE = "";
        private readonly string SCREEN_SETTING_FILE_PATH = "";
        private readonly string STD_FILE_PATH = "";
        private readonly string EXTENSION = "";
        private readonly string OLD_FILE_FILTER = LanguageXmlSettings.getValue("oldParameterSettingFileFilter");
        private readonly string ALL_FILE_FILTER = LanguageXmlSettings.getValue("commonAllFileFilter");
        private readonly string DRIVER = LanguageXmlSettings.getValue("commonDriver");
        private readonly string CONTROLER = LanguageXmlSettings.getValue("commonControler");
        private readonly string DEVICE = LanguageXmlSettings.getValue("parameterDevice");
        private readonly string FREE_CURVE = LanguageXmlSettings.getValue("commonFreeCurve");
        private readonly string RUNNING_STOP = LanguageXmlSettings.getValue("commonRunningStop");
        private readonly string NA_ONRY_MOTOR = LanguageXmlSettings.getValue("parameterVPSDeviceOnlyMotor");
        private readonly string RESOLVER = LanguageXmlSettings.getValue("parameterVPSDeviceResolver");
        private readonly string IO = LanguageXmlSettings.getValue("parameterVPSDeviceI0");
        private readonly string CC_LINK = LanguageXmlSettings.getValue("parameterVPSDeviceCcLink");
        private readonly string LOW_VOLTAGE_IO = LanguageXmlSettings.getValue("parameterVPSDeviceRowVoltageIo");
        private readonly string SOFTWERENAME = LanguageXmlSettings.getValue("softwereName");
        private readonly string WARNNING_CHANGE_DEVICE_FUNCTION = LanguageXmlSettings.getValue("programSettingWarnningChangeDeviceFunction");

        /// <summary>
        /// YT0004警告メッセージ
        /// </summary>
        private readonly string INPUT_INACCURATE_VALUE_ERROR = LanguageXmlSettings.getValue("commonDialogForbiddenStr");

        /// <summary>
        /// 本当に結果を保存しますか?
        /// </summary>
        private readonly string COMMON_DIFF_SERIES_ERROR = LanguageXmlSettings.getValue("commonDifferentSeriesError");

        /// <summary>
        /// 特注モーター
        /// </summary>
        private readonly string SPECIAL_MOTOR_STRING = LanguageXmlSettings.getValue("settings.xxmti_series_specialmotor");

        /// <summary>
        /// VPATHからDataEditSoffを起動する際の確認メッセージの表題
        /// </summary>
        private readonly string COMMON_DIALOGTITLE = LanguageXmlSettings.getValue("commonDialogTitle");

        /// <summary>
        /// ファイル保存時、ファイルが使用中で保存できなかったときエラーメッセージ
        /// </summary>
        private readonly string COMMON_CANNOT_WRITE_FILE_ERROR = LanguageXmlSettings.getValue("commonCanNotWriteFileErrorMessage");

        /// <summary>
        /// VPH使用時、上書き保存時にVPHの文言に変えたい場合使用
        /// 通常はCOMMON_DIALOGTITLEと同じ
        /// </summary>
        private readonly string VPH_COMMON_DIALOGTITLE = LanguageXmlSettings.getValue("softwereNameInfomation");

        /// <summary>
        /// YT0001警告メッセージ
        /// </summary>
        private readonly string DIALOG_DATA_ERROR = LanguageXmlSettings.getValue("commonDialogDataError");

        /// <summary>
        /// YT0004警告メッセージ
        /// </summary>
        private readonly string DIALOG_FORBIDDEN_STR = LanguageXmlSettings.getValue("commonNotIntegerMessage");

        /// <summary>
        /// YT0005警告メッセージ
        /// </summary>
        private readonly string DIALOG_OUT_OF_VALUE = LanguageXmlSettings.getValue("commonOverIntegerScopeMessage");

        /// <summary>
        /// YT0004~YT0005警告メッセージ
        /// </summary>
        private readonly string DIALOG_RECEIVE_DATA_OUT_OF_RANGE = LanguageXmlSettings.getValue("commonReceiveDataOutofRange");

        /// <summary>
        /// YT0008警告メッセージ
        /// </summary>
        private readonly string DIALOG_READ_DATA_OUT_OF_RANGE = LanguageXmlSettings.getValue("commonReadDataOutofRange");
        /// <summary>
        /// WindowBase_Loaded passes this to InputInvalidDataMessage as the second text, alongside
        /// DIALOG_READ_DATA_OUT_OF_RANGE.
        /// </summary>
        private readonly string DIALOG_INIT_VAL_SET_SETTING_VAL = LanguageXmlSettings.getValue("commonInitValSetSettingVal");

        /// <summary>
        /// YT0022警告メッセージ
        /// </summary>
        private readonly string SAVE_MESSAGE = LanguageXmlSettings.getValue("commonDialogSaveMessage");

        /// <summary>
        /// YT0017 エラーメッセージ
        /// </summary>
        private readonly string ERROR_READ_XML = LanguageXmlSettings.getValue("commonDialogErrorReadXml");

        /// <summary>
        ///  XT0050 警告メッセージ
        /// </summary>
        private readonly string WRITE_TO_DEVICE = LanguageXmlSettings.getValue("commonDialogWriteToDevice");

        /// <summary>
        /// XT0051 警告メッセージ
        /// </summary>
        private readonly string READ_FROM_DEVICE = LanguageXmlSettings.getValue("commonDialogReadFromDevice");

        /// <summary>
        /// XT0057
        /// </summary>
        private readonly string WARNING_RST = LanguageXmlSettings.getValue("commonDialogWarningRst");

        /// <summary>
        /// These RST and restart texts come as pairs, such as a warning and a cannot-send variant,
        /// each read by its own key.
        /// </summary>
        private readonly string PARAMETERS_CHANGED_CANT_SEND_RST_SIGNAL_MESSAGE = LanguageXmlSettings.getValue("commonDialogParametersChangedCantSendRst");
        private readonly string CANT_SEND_RST_SIGNAL_MESSAGE = LanguageXmlSettings.getValue("commonDialogWarningCantSendRst");

        /// <summary>
        /// XT0058
        /// </summary>
        private readonly string WARNING_RE_START = LanguageXmlSettings.getValue("commonDialogWarningReStart");
        private readonly string CANT_SEND_RE_START_MESSAGE = LanguageXmlSettings.getValue("commonDialogWarningCantSendReStart");
        private readonly string CANT_SEND_RE_START_MESSAGE2 = LanguageXmlSettings.getValue("commonDialogWarningCantSendReStart2");

        /// <summary>
        /// XT0059 駆動器接続エラーメッセージ
        /// </summary>
        private readonly string USB_ACCESS_ERROR = LanguageXmlSettings.getValue("commonUsbAccessError");

        /// <summary>
        /// YT0060
        /// 画面設定や実行検査開始点の申請時に必要な項目がないエラーメッセージ
        /// </summary>
        private readonly string SCREEN_SETTING_FILE_NO_REQUIRED_ITEM_ERROR = LanguageXmlSettings.getValue("commonNoRequiredItemSettingFileError");

        /// <summary>
        /// YT0061
        /// 画面設定や実行検査開始点の申請時に不正な項目があるエラーメッセージ
        /// </summary>
        private readonly string SCREEN_SETTING_FILE_ILLEGAL_ITEM_ERROR = LanguageXmlSettings.getValue("commonControlSettingFileError");

        /// <summary>
        /// YT0062
        /// 画面設定や実行検査開始点の申請時に解析に失敗したエラーメッセージ
        /// </summary>
        private readonly string SCREEN_SETTING_FILE_READ_ERROR = LanguageXmlSettings.getValue("commonReadParameterFileError");

        /// <summary>
        /// YT0063
        /// パラメータ設定ファイルに必要な項目がないエラーメッセージ
        /// </summary>
        private readonly string SETTING_FILE_NO_REQUIRED_ITEM_ERROR = LanguageXmlSettings.getValue("parameterSettingFileNoRequiredItemError");

        /// <summary>
        /// YT0064
        /// パラメータ設定ファイルに不正な項目があるエラーメッセージ
        /// </summary>
        private readonly string SETTING_FILE_ILLEGAL_ITEM_ERROR = LanguageXmlSettings.getValue("parameterSettingFileIllegalItemError");

        /// <summary>
        /// YT0046
        /// 上書きしない場合のエラーメッセージ
        /// </summary>
        private readonly string SETTING_FILE_NOT_OVERWRITING_EEOR = LanguageXmlSettings.getValue("parameterSettingDialogNotOverwriting");

        /// <summary>
        /// YT0065
        /// 制御モードが自動のときはváカタログパラメータは別名を付けて保存できない
        /// </summary>
        private readonly string SETTING_FILE_VCPARAMETER_NOT_SAVEAS = LanguageXmlSettings.getValue("parameterSettingVCParameterNotSaveAs");

        private readonly string SAVE_UNSETUP_MOTOR_MESSAGE = LanguageXmlSettings.getValue("parameterSettingSaveUnsetupMotor");

        /// <summary>
        /// XT0046
        /// </summary>
        private readonly string ERROR_FUNCTION_LIMIT = LanguageXmlSettings.getValue("functionLimitationError");
        /// <summary>
        /// The remaining dialog texts are also resolved once per window, and their contents stay
        /// fixed for the life of the window.
        /// </summary>
        private readonly string WNG_DATACOMPARE_OPEN = LanguageXmlSettings.getValue("commonWarnningChildrenOpen");
        private readonly string CANT_SEND_PARAMETER = LanguageXmlSettings.getValue("parameterSettingWarnningCantSend_Paramter");
        private readonly string CANT_SEND_PROGRAM = LanguageXmlSettings.getValue("parameterSettingWarnningCantSend_Program");
        private readonly string CANT_SEND_INDIRECT = LanguageXmlSettings.getValue("parameterSettingWarnningCantSend_Indirect");
        private readonly string CANT_SEND_FREECURVE = LanguageXmlSettings.getValue("parameterSettingWarnningCantSend_Freecurve");
        private readonly string CANT_SEND_BULKDATA = LanguageXmlSettings.getValue("parameterSettingWarnningCantSend_Bulkdata");
        private readonly string CANT_SEND_AUTO_TUNING = LanguageXmlSettings.getValue("parameterSettingWarnningCantSend_Autotuning");
        private readonly string CANT_SEND_AUTO_ADJUSTMENT = LanguageXmlSettings.getValue("parameterSettingWarnningCantSend_AutoAdjustment");
        private readonly string CANT_RECEIVE_PARAMETER = LanguageXmlSettings.getValue("parameterSettingWarnningCantReceive_Paramter");
        private readonly string CANT_RECEIVE_PROGRAM = LanguageXmlSettings.getValue("parameterSettingWarnningCantReceive_Program");
        private readonly string CANT_RECEIVE_INDIRECT = LanguageXmlSettings.getValue("parameterSettingWarnningCantReceive_Indirect");
        private readonly string CANT_RECEIVE_FREECURVE = LanguageXmlSettings.getValue("parameterSettingWarnningCantReceive_Freecurve");
        private readonly string CANT_RECEIVE_BULKDATA = LanguageXmlSettings.getValue("parameterSettingWarnningCantReceive_Bulkdata");
        private readonly string CANT_RECEIVE_AUTO_TUNING = LanguageXmlSettings.getValue("parameterSettingWarnningCantReceive_Autotuning");
        private readonly string CANT_RECEIVE_AUTO_ADJUSTMENT = LanguageXmlSettings.getValue("parameterSettingWarnningCantReceive_AutoAdjustment");
        private readonly string PARAMETER_EDIT_FILE = LanguageXmlSettings.getValue("parameterSettingWarnning_EditFile");
        private readonly string PARAMETER_NONMACTH = LanguageXmlSettings.getValue("parameterSettingNonMacth");
        private readonly string PARAMETER_COMPARE = LanguageXmlSettings.getValue("parameterSettingCompare");
        private readonly string MOTOR_NO_ZERO_MESSAGE = LanguageXmlSettings.getValue("parameterSettingMotorNoZeroMessage");
        private readonly string PARAMETER_DATA_UPDATE_QUESTION_MESSAGE = LanguageXmlSettings.getValue("parameterSettingParameterDataUpdateQuesMessage");
        private readonly string SEND_PARAMETER_DIFFERENCE_MESSAGE = LanguageXmlSettings.getValue("parameterSettingSendParameterDifference");
        private readonly string SENT_PARAMETER_MESSAGE = LanguageXmlSettings.getValue("parameterSettingSentParameter");
        private readonly string CANT_CHANGE_SELECTION_MESSAGE = LanguageXmlSettings.getValue("parameterSettingCantChangeSelection");
        private readonly string RECEIVE_PARAMETER_DIFFERENCE_MESSAGE = LanguageXmlSettings.getValue("parameterSettingReceivedParameterDifference");
        private readonly string FAILED_TO_REBOOT_MESSAGE = LanguageXmlSettings.getValue("parameterSettingSettingFailedToReboot");
        private readonly string RECEIVE_UNSETUP_MOTOR_MESSAGE = LanguageXmlSettings.getValue("parameterSettingReceiveUnsetupMotor");
        private readonly string SEND_UNSETUP_MOTOR_MESSAGE = LanguageXmlSettings.getValue("parameterSettingSendUnsetupMotor");
        private readonly string TEST_PARAMETER_DIFFERENCE_MESSAGE = LanguageXmlSettings.getValue("parameterSettingWarnning_EditTestParameter");
        private readonly string SEND_DIFFERENT_FB_FILTER = LanguageXmlSettings.getValue("parameterSettingSendDifferentFBFilter");
        private readonly string FB_FILTER_SETTING_CANDIDATE = LanguageXmlSettings.getValue("parameterSettingFBFilterRomSettingCandidate");
        private readonly string ASK_APCData_CHANGE = LanguageXmlSettings.getValue("parameterSettingAskAPCDataChange");
        private readonly string SETTING_OR_COMMAND_UNIT_CHANGED_MESSAGE = LanguageXmlSettings.getValue("parameterSettingSettingCommandUnitChanged");
        private readonly string RST_PARAMETER_CHANGED_MESSAGE = LanguageXmlSettings.getValue("parameterSettingRSTParameterRestartMessage");
        private readonly string COMMUNICATING_CANT_RESTART_MESSAGE = LanguageXmlSettings.getValue("parameterSettingCommunicatingCantRestartMessage");
        private readonly string COMMUNICATING_CANT_RESET_MESSAGE = LanguageXmlSettings.getValue("parameterSettingCommunicatingCantResetMessage");
        private readonly string UNAVAILABLE_CANT_RESTART_MESSAGE = LanguageXmlSettings.getValue("parameterSettingCantRestartDeviceMessage");
        private readonly string UNAVAILABLE_CANT_RESET_MESSAGE = LanguageXmlSettings.getValue("parameterSettingCantResetDeviceMessage");

        //LOG仕様対応
        private DataEditSoftLog desLog = DataEditSoftLog.Instance;
        //変更した状態になっているかのステータス
        private int reflectionStatus = OTHER;

        /// <summary>
        /// Path and name of the file being edited; both start empty for a new window.
        /// </summary>
        private String filePath = "";

        private String fileName = "";

        /// <summary>
        /// 保存、又は開くファイルのフィルタ
        /// </summary>
        private String openFileFilter = "";

        /// <summary>
        /// The constructor adds every filter segment with a leading "|" separator, so both filter
        /// strings are built up entry by entry from this empty start.
        /// </summary>
        private String saveFileFilter = "";

        /// <summary>
        /// ファイル種別別の拡張子
        /// </summary>
        private String fileExt = "";

        /// <summary>
        /// 内部データのファイル拡張子
        /// </summary>
        private String dataFileSuffix = "";
        /// <summary>
        /// While WindowBase_Loaded processes new-file items, this holds the number of the item in
        /// progress and is reset to an empty string after each one. If an item throws, the field
        /// keeps that item's number.
        /// </summary>
        private String errParameterNo = "";
        /// <summary>
        /// WindowBase_Loaded clears this after the invalid-data message and recovery, so each load
        /// starts with an empty list.
        /// </summary>
        private List<String> errParameterNoList = new List<string>();

        /// <summary>
        /// NoteBookPCでグローバル変数を簡素化して詰まった時用の対応コード
        /// </summary>
        GlobalVariableSet global = GlobalVariableSet.Instance;

        /// <summary>
        /// 条件分岐するための最初の３文字を格納
        /// </summary>
        private String firstStr = "";

        // nullが入ってきてしまったときを考慮し、allファイル指定時とそうでない場合の値を変更する
        private ResourceUtility.FileType currentFileTypeGUI = ResourceUtility.FileType.GUI_EditParameter;
        //拡張子チェック用
        private string extCheckModelType = "";
        private string extCheckFunction = "";
        private List<ResourceUtility.FileType> extCheckFileTypes = new List<ResourceUtility.FileType>();

        //＃シリーズ
        private string paramFileSubSeriesEng = "";
        //＃シリーズVER
        private string paramFileSeriesVersion = "";
        //パラメータ定格容量
        private string paramFileCapacity = "";
        //パラメータ定格電圧
        private string paramFileVoltage = "";

        private string paramMainPowerType = "";
        //パラメータ指定分類
        private string paramFileClassification = "";
        //パラメータSJ
        private string paramFileSj = "";
        //コード挿入部
        private string paramFileMotorTypeKey = "";

        /// <summary>
        /// 前回選択されていたパラメータ詳細説明書
        /// </summary>
        private String notfoundHtmlPath_ = "";

        /// <summary>
        /// It ticks on the UI thread. InitializeZipHtmlLoader sets its interval to 500 ms and
        /// attaches DispatcherTimer_Tick, but does not start it.
        /// </summary>
        DispatcherTimer htmlLoadTimer_ = new DispatcherTimer();

        /// <summary>
        /// Overwritten by newFileFlag. It decides whether WindowBase_Loaded recomputes every item
        /// from the device and motor selection or only clears ReadingFile, which keeps the values
        /// read from a file.
        /// </summary>
        private bool isNewFile = true;

        /// <summary>
        /// Pairs a grid item with a string for that item; it starts empty for each window.
        /// </summary>
        private Dictionary<ParameterSettingDataSet.DataGridItem, string> errorItemDic = new Dictionary<ParameterSettingDataSet.DataGridItem, string>();

        /// <summary>
        /// The common data path is read when the window is created; the setting file names below
        /// start empty.
        /// </summary>
        private string RESOURCES = GlobalVariableSet.getCommonDataRelativePath();
        private string UNIT_SETTING_FILE = "";
        private string MOTOR_SETTING_FILE = "";
        private string ENCODER_1_SETTING_FILE = "";
        private string ENCODER_2_SETTING_FILE = "";
        private string POLE_SENSOR_SETTING_FILE = "";
        private string PARAMETER_SETTING_VPH_FILE = "";

        /// <summary>
        /// mechatroLink3Flag switches to the M3 file types and skips all filter building.
        /// vcDataFlag only adds a "VC/" prefix to the VC2 old-file open entry. conversionFlag
        /// suppresses the VC2 old-file open entry and the all-files entry, but not the non-VC2
        /// old-file entry. newFileFlag and isSpMode are kept for WindowBase_Loaded.
        /// </summary>
        public ParameterSettingWindow(ConnectingDevice connection, bool mechatroLink3Flag = false, bool vcDataFlag = false, bool newFileFlag = true, bool conversionFlag = false, bool isSpMode = false)
            : base()
        {
            // The connection and USB object are stored first, and FBFilterSettingSelection is
            // reset to 0 for each new window.
            connection_ = connection;
            usb = Usb.Usb.GetUsbObjet();
            FBFilterSettingSelection = 0;

            isMechatroLink3 = mechatroLink3Flag;
            isNewFile = newFileFlag;
            isSpMode_ = isSpMode;
            // M3 mode replaces the default GUI_EditParameter file type, so later file-type checks
            // use the M3 editor type.
            if (isMechatroLink3)
            {
                currentFileTypeGUI = ResourceUtility.FileType.GUI_EditM3Parameter;
            }
            // アプリ起動時の段階で、この画面がどのモードで開いているのかを確定させるためのコード
            SetFunction(ResourceUtility.Function.AutoFunction);

            // 画面設定ファイル
            SCREEN_SETTING_FILE_PATH = getSettingsFile();
            // With "as string", a missing or non-string global value becomes null instead of
            // throwing. These two values feed the standard file and extension lookups below.
            string deviceSeries = GetGlobalKeyValue(GlobalVariableSet.GlobalKeys.DeviceSeriesEng) as string;
            string motorCls = GetGlobalKeyValue(GlobalVariableSet.GlobalKeys.MotorClass) as string;
            // 標準値ファイル
            STD_FILE_PATH = GetSTDFilePath(deviceSeries, motorCls, isMechatroLink3, null, ResourceUtility.FUNCTION_AUTO);

            // SWITCH_TYPE reads the same global key as series does further down.
            // InitializeZipHtmlLoader later uses it to build the not-found page path.
            SWITCH_TYPE = GetGlobalKeyValue(GlobalVariableSet.GlobalKeys.SwitchType) as string;

            // This creates the named XAML controls. It has to come before WindowBase_Loaded
            // touches the grid, buttons and text blocks.
            InitializeComponent();

            // Model and series appear only in the filter descriptions, for example "A-B" when the
            // model is A and the series is B.
            String model = GetGlobalKeyValue(GlobalVariableSet.GlobalKeys.DeviceType) as string;   // モデル
            String series = GetGlobalKeyValue(GlobalVariableSet.GlobalKeys.SwitchType) as string;  // シリーズ
            // Old-file and CSV filters are built only outside M3 mode, so in M3 mode the open
            // filter holds at most the all-files entry.
            if (!isMechatroLink3)
            {
                // ファイルフィルタ設定
                EXTENSION = ResourceUtility.GetExtension(deviceSeries, ResourceUtility.FUNCTION_AUTO, ResourceUtility.FileType.DAT_AutoParameter, motorCls, "", true);
                // The first entry is the old-format extension; for VC2 the list may carry two more
                // extensions that are accepted when opening.
                List<String> extension = ResourceUtility.GetExtensionOld(deviceSeries, EXTENSION);
                // With an empty list or a blank first extension, no old-file entry is added to
                // either filter.
                if (extension.Count > 0 && extension[0] != "")
                {
                    // Each entry is a description and pattern pair. For example, extension "xyz"
                    // adds "|A-B <old caption>(*.xyz)|*.xyz" to the save filter.
                    saveFileFilter = saveFileFilter + "|" + model + "-" + series + " " + OLD_FILE_FILTER + "(*." + extension[0] + ")|*." + extension[0];
                    // 旧ファイルを読込む場合、3番目の拡張子を合わせて設定する
                    if (deviceSeries == "VC2")
                    {
                        // "*" is the default for each extra extension when the list does not have
                        // exactly three entries or an entry is blank. For example, ["a","","c"]
                        // gives the pattern "*.a;*.*;*.c", so a blank slot widens the pattern to
                        // any extension.
                        String extensionFirst = "*";
                        String extensionSecond = "*";
                        if (extension.Count == 3)
                        {
                            if (extension[1] != "")
                            {
                                extensionFirst = extension[1];
                            }
                            if (extension[2] != "")
                            {
                                extensionSecond = extension[2];
                            }
                        }
                        // vcDataFlag only changes the description, adding the "VC/" prefix. Both
                        // branches build the same pattern and both are skipped when conversionFlag
                        // is set.
                        if (vcDataFlag)
                        {
                            if (!conversionFlag)
                            {
                                openFileFilter = openFileFilter + "|VC/" + model + "-"
                                    + series + " " + OLD_FILE_FILTER + "(*." + extension[0] + ";*." + extensionFirst + ";*." + extensionSecond + ")|*." + extension[0] + ";*." + extensionFirst + ";*." + extensionSecond;
                            }
                        }
                        else
                        {
                            if (!conversionFlag)
                            {
                                openFileFilter = openFileFilter + "|" + model + "-" + series + " " + OLD_FILE_FILTER + "(*." + extension[0] + ";*." + extensionFirst + ";*." + extensionSecond + ")|*." + extension[0] + ";*." + extensionFirst + ";*." + extensionSecond;
                            }
                        }
                    }
                    else
                    {
                        // Outside VC2 the open filter gets a single-extension entry, and
                        // conversionFlag does not suppress it.
                        openFileFilter = openFileFilter + "|" + model + "-" + series + " " + OLD_FILE_FILTER + "(*." + extension[0] + ")|*." + extension[0];
                    }
                }
                // The CSV extension is looked up for all functions and motor classes, and only the
                // save filter receives it.
                var extensionCsv = ResourceUtility.GetExtension(deviceSeries, ResourceUtility.FUNCTION_ALL, ResourceUtility.FileType.DAT_ParameterCsv, ResourceUtility.MOTORCLS_ALL, "", true);
                // The first Format inserts SAVE_FILTER_FORMAT as an argument, so its own {0}..{3}
                // placeholders survive, prefixed by "|". The next Format fills them with model,
                // series, the CSV extension and an empty string.
                String csvFilterFormat = String.Format("|{0}", SAVE_FILTER_FORMAT);
                saveFileFilter += String.Format(csvFilterFormat, model, series, extensionCsv, String.Empty);
            }

            // 全ファイル指定はそのまま
            if (!conversionFlag)
            {
                // Added last, so all files is the final dialog entry whenever it is present.
                openFileFilter = openFileFilter + "|" + ALL_FILE_FILTER + "(*.*)|*.*";
            }
            // 詳細説明書
            string CurrentDataVersion = GlobalVariableSet.getDataVersion();
            // A null or empty data version falls back to A000_000, so the guide path never keeps
            // the raw DataVersion token.
            if (!string.IsNullOrEmpty(CurrentDataVersion))
            {
                DETAIL_HTMLS_PATH = DETAIL_HTMLS_PATH.Replace("DataVersion", CurrentDataVersion);
            }
            else
            {
                DETAIL_HTMLS_PATH = DETAIL_HTMLS_PATH.Replace("DataVersion", "A000_000");
            }
            // This must run after DETAIL_HTMLS_PATH is final, because it opens the archive at that
            // path.
            InitializeZipHtmlLoader();
        }

        /// <summary>
        /// パラメータ解説のhtmlを解凍した一時ディレクトリにローダーを初期化します。
        /// </summary>
        private void InitializeZipHtmlLoader()
        {
            //PC起動中に複数回起動した場合の一時ディレクトリ被り対策で、回数記録
            totalOpenedCounter_++;

            // The process id and the per-call counter keep the temporary directory names apart
            // across processes and across repeated windows in one process. For example, process
            // 1234 on its third call formats the directory names with "1234" and "3".
            int processId = System.Diagnostics.Process.GetCurrentProcess().Id;
            commonHtmlLoader_ = new ParameterGuideFileLoader(string.Format(COMMON_TEMP_DIR, processId.ToString(), totalOpenedCounter_.ToString()));
            htmlLoader_ = new ParameterGuideFileLoader(string.Format(DERIVED_TEMP_DIR, processId.ToString(), totalOpenedCounter_.ToString()));

            // 静的リソースから「notfound.html表示中」メッセージを切替えて表示する
            String currentResourceName = LanguageResource.Instance.CurrentLanguage.ResourceName;
            // The not-found page path depends on both the current language resource name and
            // SWITCH_TYPE, so a language change after construction is not reflected here.
            notfoundHtmlPath_ = String.Format(PARAMETER_DETAIL_NOTFOUND_PATH, currentResourceName, SWITCH_TYPE);

            // 起動パスを取得する
            string mainWindowPath = Environment.CurrentDirectory;

            //日付部分なしの名前で最初に固定でロード
            commonHtmlLoader_.ParameterGuideLoaded += ParameterGuideFileLoader_CommonParameterLoaded;
            // Relative paths resolve against the current working directory at this moment. If the
            // configured name is absolute, Path.Combine returns it unchanged.
            string commonPath = Path.Combine(mainWindowPath, COMMON_PARAMETER_DETAILS_FILE);
            // Each handler is attached before its Open call, so it is in place even if the loaded
            // event fires during Open.
            commonHtmlLoader_.Open(commonPath, ZIP_PASSWORD);

            // The version-specific loader is set up second, using the DETAIL_HTMLS_PATH the
            // constructor resolved.
            htmlLoader_.ParameterGuideLoaded += ParameterGuideFileLoader_ParameterGuideLoaded;
            string fullPath = Path.Combine(mainWindowPath, DETAIL_HTMLS_PATH);
            htmlLoader_.Open(fullPath, ZIP_PASSWORD);

            // The interval and Tick handler are only configured here; starting the timer is left
            // to other code.
            htmlLoadTimer_.Interval = TimeSpan.FromMilliseconds(500);
            htmlLoadTimer_.Tick += DispatcherTimer_Tick;
        }

        /// <summary>
        /// パラメータ解説のhtmlを解凍した一時ディレクトリからローダーを取り外します。
        /// </summary>
        private void UninitializeZipHtmlLoader()
        {
            // Null checks and nulling after Dispose let this run more than once without failing.
            // Each handler is removed before its loader is disposed.
            if (htmlLoader_ != null)
            {
                htmlLoader_.ParameterGuideLoaded -= ParameterGuideFileLoader_ParameterGuideLoaded;
                htmlLoader_.Dispose();
                htmlLoader_ = null;
            }
            if (commonHtmlLoader_ != null)
            {
                commonHtmlLoader_.ParameterGuideLoaded -= ParameterGuideFileLoader_CommonParameterLoaded;
                commonHtmlLoader_.Dispose();
                commonHtmlLoader_ = null;
            }
            // This detaches only the handler added in InitializeZipHtmlLoader; the timer object
            // itself is kept.
            htmlLoadTimer_.Tick -= DispatcherTimer_Tick;
        }

        /// <summary>
        /// 標準値ファイルのパスを取得します
        /// </summary>
        static private string GetSTDFilePath(string deviceSeries, string motorCls, bool isMechatroLink3, string inputDataVer = null, string inFunction = null)
        {
            // A null version means the current global data version, and a null function means
            // FUNCTION_AUTO. The constructor passes null for the version and FUNCTION_AUTO
            // explicitly.
            String returnFile = "";
            var version = (inputDataVer == null) ? GlobalVariableSet.getDataVersion() : inputDataVer;
            var function = (inFunction == null) ? ResourceUtility.FUNCTION_AUTO : inFunction;
            // Both branches place the setting file name under the merged STD directory for that
            // version; they differ only in the STD_M3Parameter or STD_Parameter file type.
            if (isMechatroLink3)
            {
                returnFile = Path.Combine(GlobalVariableSet.getMergedSTDRelativePath(version), ResourceUtility.GetFileName(ResourceUtility.FileName.Setting, deviceSeries, function, ResourceUtility.FileType.STD_M3Parameter, motorCls, "", isMechatroLink3));
            }
            else
            {
                returnFile = Path.Combine(GlobalVariableSet.getMergedSTDRelativePath(version), ResourceUtility.GetFileName(ResourceUtility.FileName.Setting, deviceSeries, function, ResourceUtility.FileType.STD_Parameter, motorCls, "", isMechatroLink3));
            }
            return returnFile;
        }

        /// <summary>
        /// パラメータ読込みタスク
        /// </summary>
        public IReadParameterTask ReadParameterTask
        {
            // These read-only accessors expose the read and send tasks held in the backing fields.
            get { return readParameterTask_; }
        }

        /// <summary>
        /// パラメータ送信タスク
        /// </summary>
        public ISendParameterTask SendParameterTask
        {
            get { return sendParameterTask_; }
        }

        private void WindowBase_Loaded(object sender, RoutedEventArgs e)
        {
            // Data must be a ParameterSettingDataSet and must contain P020, because these first
            // lookups sit outside the try below.
            ParameterSettingDataSet data = this.Data as ParameterSettingDataSet;
            // パラメータ設定USBから駆動器の設定値を取得する
            ParameterSettingDataSet.DataGridItem p020 = data.GetDataGridItem("P020", 0, 0);
            // The pole number is taken from P020's original value before the item loop, so later
            // item updates do not affect it.
            motorTypePoleNo = (int)p020.OrgValue;

            // An exception from any item ends the loop for the remaining items and is swallowed
            // here, and processing continues with the invalid-data message.
            try
            {
                if (isNewFile)
                {
                    foreach (ParameterSettingDataSet.DataGridItem dataItem in data.DataGridItemList)
                    {
                        // Each item's number is recorded before its work begins, so an exception
                        // leaves errParameterNo naming the item that failed.
                        errParameterNo = dataItem.ParameterNo;
                        // Value is reassigned to itself so any logic on assignment runs with the
                        // current value before the device and motor selection is applied.
                        dataItem.Value = dataItem.Value;
                        UpdateParameterWithDeviceAndMotorSelection(global.ParameterValuesInstance, dataItem);
                        // The special motor value is set after the selection update, so the update
                        // for the motor number item cannot overwrite it in special mode.
                        if (dataItem.ParameterNo == MOTOR_NO && isSpMode_)
                        {
                            dataItem.Value = SPECIAL_MOTOR;
                        }
                        errParameterNo = "";
                        // ReadingFile is cleared only after the item is fully updated. In the
                        // existing-file branch it is the only change, so values loaded from the
                        // file stay as they are.
                        dataItem.ReadingFile = false;
                    }
                }
                else
                {
                    foreach (ParameterSettingDataSet.DataGridItem dataItem in data.DataGridItemList)
                    {
                        dataItem.ReadingFile = false;
                    }
                }
            }
            catch
            {
                //本来ここはを通らないエラーパス・・
            }

            // 入力不適データメッセージの表示と例外入力不適データの初期値設定
            InputInvalidDataMessage(DIALOG_READ_DATA_OUT_OF_RANGE,
                                    DIALOG_INIT_VAL_SET_SETTING_VAL);
            // Recovery runs after the message so the user is told about the out-of-range values
            // before they are reset. The list is then cleared for later checks.
            InputInvalidDataRecovery();
            errParameterNoList.Clear();
            // Each group button is collapsed when its group has no items. Collapsed, unlike
            // Hidden, also frees the button's layout space.
            if (data.MotorSetting.ItemList.Count == 0)
            {
                // モータ設定アイテムが0の場合ボタン非表示
                motorSettingRadioButton.Visibility = Visibility.Collapsed;
            }
            if (data.Adjustment.ItemList.Count == 0)
            {
                // チューニングアイテムが0の場合ボタン非表示
                adjustmentRadioButton.Visibility = Visibility.Collapsed;
            }
            if (data.IoSetting.ItemList.Count == 0)
            {
                // I/O 設定 アイテムが0の場合ボタン非表示
                ioSettingRadioButton.Visibility = Visibility.Collapsed;
            }
            if (data.MovementSetting.ItemList.Count == 0)
            {
                // 動き設定アイテムが0の場合ボタン非表示
                movementSettingRadioButton.Visibility = Visibility.Collapsed;
            }
            if (data.ViewAndCommunication.ItemList.Count == 0)
            {
                // 表示と通信アイテムが0の場合ボタン非表示
                viewAndCommunicationRadioButton.Visibility = Visibility.Collapsed;
            }
            if (data.SystemSetting.ItemList.Count == 0)
            {
                // システム設定アイテムが0の場合ボタン非表示
                systemSettingRadioButton.Visibility = Visibility.Collapsed;
            }
            if (data.ExclusiveAndSpecial.ItemList.Count == 0)
            {
                // 専用&特殊アイテムが0の場合ボタン非表示
                exclusiveAndSpecialRadioButton.Visibility = Visibility.Collapsed;
            }
            if (data.AllContent.ItemList.Count == 0)
            {
                // すべての項目アイテムが0の場合ボタン非表示
                allContentsRadioButton.Visibility = Visibility.Collapsed;
            }
            //データセットにはグループ名だったが、リソースに移行したため日本語を表示するコードに変更
            motorSettingTextBlock.Text = data.MotorSetting.Caption;
            adjustmentTextBlock.Text = data.Adjustment.Caption;
            ioSettingTextBlock.Text = data.IoSetting.Caption;
            movementSettingTextBlock.Text = data.MovementSetting.Caption;
            viewAndCommunicationTextBlock.Text = data.ViewAndCommunication.Caption;
            systemSettingTextBlock.Text = data.SystemSetting.Caption;
            allContentsTextBlock.Text = data.AllContent.Caption;
            // The flag is cleared after all the programmatic value writes above, so they do not
            // count as unsaved user edits.
            data.IsDirty = false;

            //パラメータ情報を表示
            currentGroup = data.AllContent.ItemList[0].Group;
            // currentGroup, taken on the line above from the first AllContent item, requires that
            // group to have at least one item even though its button may be hidden. The grid is
            // then filled for that group with the global motor class.
            String motorCls = global.GetValue(GlobalVariableSet.GlobalKeys.MotorClass) as string;
            data.ChangeDataGridGroup(parameterSettingDataGrid,
                                     motorCls,
                                     currentGroup);

            // SJ-M3の時だけ、
            if (isMechatroLink3)
            {
                // 編集可否を「編集不可」にする
                parameterSettingDataGrid.IsReadOnly = true;
                // In M3 mode the grid is read-only and the write button and explanation text are
                // hidden; Hidden keeps their layout space.
                writeToDeviceButton.Visibility = Visibility.Hidden;
                expositionText.Visibility = Visibility.Hidden;
                editModeTextBlock.Text = MECHATROLINK3_MODE;
            }
            else
            {
                editModeTextBlock.Text = NORMAL_MODE;
            }

            // Clicks on any other content control commit a pending grid edit through this handler.
            foreach (ContentControl item in GetContentControl(this))
            {
                item.PreviewMouseDown += ExceptDataGrid_PreviewMouseDown;
            }

            // パラメータ解説のゲットフォーカスハンドラ。forパラメータ解説
            this.parameterDetailsHost.GotFocus += this.ExceptDataGrid_PreviewMouseDown;

            // The handler is then removed from the grid and from the window itself in case the
            // traversal attached it to them. Removing a handler that was never attached does
            // nothing.
            this.parameterSettingDataGrid.PreviewMouseDown -= ExceptDataGrid_PreviewMouseDown;
            this.PreviewMouseDown -= ExceptDataGrid_PreviewMouseDown;

            // 解説画面イニシャル
            messageFlg = true;
            // The description area is set up with messageFlg raised and no parameter selected,
            // before the context menu is built.
            DisplayIndexNo(null);

            // 右クリックメニューの初期化
            InitializeParamterDetailsContextMenu();
        }

        //データグリッドフォーカス時の動作
        private void ExceptDataGrid_PreviewMouseDown(object sender, RoutedEventArgs e)
        {
            // It acts only when the current cell's row is in edit mode; a null or non-DataGridItem
            // row is ignored.
            DataGridCellInfo selectedCell = parameterSettingDataGrid.CurrentCell;
            ParameterSettingDataSet.DataGridItem item = selectedCell.Item as ParameterSettingDataSet.DataGridItem;
            if (item != null && item.IsEditMode)
            {
                // 編集中の場所をコミットするようコミットフラグを上げて処理を通す
                cccLock = true;
                // CurrentItem is cleared before CommitEdit and restored afterward, so the same row
                // stays current after the commit. cccLock stays true only for these steps and
                // IsEditMode is cleared in between.
                parameterSettingDataGrid.CurrentItem = null;
                parameterSettingDataGrid.CommitEdit();
                item.IsEditMode = false;
                parameterSettingDataGrid.CurrentItem = selectedCell.Item;
                cccLock = false;
            }
        }
    }
}
