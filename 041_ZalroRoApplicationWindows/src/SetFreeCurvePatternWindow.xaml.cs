/*
 * Partial code for a WPF window that edits free-curve (absolute position correction) pattern data
 * for a device. The constructor fixes the device series, encoder and function type from global
 * settings and its arguments. It then reads the interpolation-combobox candidates from the
 * data-table settings XML, prepares the data-file suffix and the criteria for checking external
 * data, and only then builds the XAML controls. If the settings XML cannot be read, it shows an
 * error and closes before InitializeComponent runs. The helper methods register and unregister the
 * window with the shared window manager, show Win32-style task-modal messages, apply tooltips from
 * settings XML, and convert displayed values to integer device values.
 */
using Microsoft.Win32;
using ZalroRo.Application.Controls;
using ZalroRo.Application.Data;
using ZalroRo.Application.Data.Files;
using ZalroRo.Application.Usb;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Printing;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Xps;
using System.Xml;
using ZalroRo.Application.Windows.ViewModel;

namespace ZalroRo.Application.Windows
{
    using ZalroRo.Common.Graph.Lib;
    using ZalroRo.Common.Command;
    using ZalroRo.Common.Utility;
    using ZalroRo.Common.Mvvm;
    using ZalroRo.Application.Data;
    using ZalroRo.Application.Controls;
    using ZalroRo.Common.Xml;
    using ZalroRo.Application.Xml;
    using ZalroRo.Common.Log;
    using ZalroRo.Application.Data.Files;
    using ZalroRo.Application.Data.Files.ApcDataCreateFile;
    using Globalization = System.Globalization;
    using System.Collections.Concurrent;
    using Microsoft.Win32;
    using Microsoft.Practices.Prism.Commands;

    /// <summary>
    /// SetFreeCurvePatternWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class SetFreeCurvePatternWindow : WindowBase
    {
        #region 変数
        // デバイスと操作するためのクラス
        private Usb.Usb usb;
        /// <summary>
        /// 絶対位置補正データのセットクラス
        /// </summary>
        private SetFreeCurvePatternDataSet ds;
        /// <summary>
        /// 読み込んだデータが判定基準を満たしているかどうか
        /// 読み込み成功でtrue、読み込みエラーでfalse
        /// </summary>
        private bool isReadDataValid = false;
        //外部データウィンドウ
        private DataTableWindow dataWindow;

        /// <summary>
        /// 色選択コンボボックス配列
        /// 
        /// [配列番号]
        ///     0：Position
        ///     1：Interpolate
        ///     2：Velocity
        ///     3：Acceleration
        ///     4：Jerk
        ///     
        /// </summary>
        private ComboBox[] colorCh_Combobox;
        /// <summary>
        /// グラフ切り替え選択コンボボックス配列
        /// 
        /// [配列番号]
        ///     0：グラフ①
        ///     1：グラフ②
        ///     2：グラフ③
        ///     3：グラフ④
        /// 
        /// </summary>
        private MenuItem[] visibleMenuItems;
        /// <summary>絶対位置補正データウィンドウ初期時実行モード</summary>
        private ExeModes mode;
        /// <summary>
        /// アプリケーションの設定ファイルのファイルパス(絶対パス)
        /// setting.xmlへのパスを保持する
        /// </summary>
        private readonly string SETTING_FILE = "";
        /// <summary>機種</summary>
        private string currentDeviceSeries;
        /// <summary>エンコーダ</summary>
        private string currentEncoder;
        /// <summary>機能種別</summary>
        private ResourceUtility.Function funcType;
        /// <summary>描画抑止フラグ</summary>
        private bool noDraw;
        /// <summary>P302の小数点桁数</summary>
        private int P302DecimalPointNum;
        /// <summary>P801の小数点桁数</summary>
        private int P801DecimalPointNum;
        /// <summary>点グラフ</summary>
        private PointsGraph pointsGraph;
        /// <summary>読み込みデータ用点グラフ</summary>
        private PointsGraph readGraph;
        /// <summary>カーソル</summary>
        private Symbol cursor;
        /// <summary>シンボル開始番号</summary>
        private const int symbolStart = 4;
        /// <summary>スプライン補間</summary>
        private SplineFit splineFit;
        /// <summary>スプライングラフ</summary>
        private SplineGraph[] splineGraphs;
        /// <summary>X軸目盛</summary>
        private Scale xScale;
        /// <summary>Y軸目盛</summary>
        private Scale[] yScales;
        /// <summary>ダミーY軸目盛</summary>
        private Scale yDummyScale;
        /// <summary>スクロールグループ</summary>
        private ScrollGroup[] scrollGroups;
        /// <summary>エラーフラグ</summary>
        private bool errFlg;

        /// <summary>データテーブル設定ファイルのファイルパス</summary>
        private readonly string DATATABLE_SETTING_FILE = "";
        /// <summary>絶対位置補正データ比較フラグ</summary>
        private bool absDataCmpFlg = true;
        /// <summary>IPU用初期値データ比較フラグ</summary>
        private bool ipuUserDataCmpFlg = true;
        /// <summary>IPU用パラメータ比較フラグ</summary>
        private bool ipuParamDataCmpFlg = true;
        /// <summary>
        /// 概要データ・詳細データファイルの拡張子
        /// </summary>
        private string dataFileSuffix = "";

        #region 外部データテーブルデータチェック条件
        /// <summary>
        /// Criteria for checking external data-table data: the device model type, the function name
        /// and the accepted file types. All three are filled in by the constructor.
        /// </summary>
        private string extCheckModelType = "";
        /// <summary>
        /// Set to the "all functions" constant during construction, so the function part of the
        /// check accepts every function rather than one specific function.
        /// </summary>
        private string extCheckFunction = "";
        /// <summary>
        /// Starts empty. The constructor clears it and then adds exactly the binary and CSV forms
        /// of the absolute position correction data file type.
        /// </summary>
        private List<ResourceUtility.FileType> extCheckFileTypes = new List<ResourceUtility.FileType>();
        #endregion

        #region 定数
        /// <summary>
        /// グローバル変数セット
        /// </summary>
        private GlobalVariableSet gvs = GlobalVariableSet.Instance;

        /// <summary>
        /// ログ出力用宣言
        /// </summary>
        private DataEditSoftLog desLog = DataEditSoftLog.Instance;

        /// <summary>ダイアログタイトル</summary>
        private static readonly string DIALOG_TITLE = LanguageXmlSettings.getValue("softwereNameInfomation");

        /// <summary>
        /// Localized colour names, each read once per window instance from the language settings
        /// when the instance is created. They presumably populate the colour-selection combo boxes,
        /// whose index order is documented on colorCh_Combobox.
        /// </summary>
        private readonly string COLOR_BLACK = LanguageXmlSettings.getValue("commonBlack");
        /// <summary>
        /// Localized name for red, looked up by key in the language settings when the window
        /// instance is created.
        /// </summary>
        private readonly string COLOR_RED = LanguageXmlSettings.getValue("commonRed");
        /// <summary>
        /// Localized name for green, looked up by key in the language settings when the window
        /// instance is created.
        /// </summary>
        private readonly string COLOR_GREEN = LanguageXmlSettings.getValue("commonGreen");
        /// <summary>
        /// Localized name for blue, looked up by key in the language settings when the window
        /// instance is created.
        /// </summary>
        private readonly string COLOR_BLUE = LanguageXmlSettings.getValue("commonBlue");
        /// <summary>
        /// Localized name for yellow, looked up by key in the language settings when the window
        /// instance is created.
        /// </summary>
        private readonly string COLOR_YELLOW = LanguageXmlSettings.getValue("commonYellow");
        /// <summary>
        /// Localized name for cyan, looked up by key in the language settings when the window
        /// instance is created.
        /// </summary>
        private readonly string COLOR_CYAN = LanguageXmlSettings.getValue("commonCyan");
        /// <summary>
        /// Localized name for magenta, looked up by key in the language settings when the window
        /// instance is created.
        /// </summary>
        private readonly string COLOR_MAGENTA = LanguageXmlSettings.getValue("commonMagenta");

        /// <summary>デバイス変更時確認メッセージ</summary>
        private readonly string WARNNING_CHANGE_DEVICE_FUNCTION = LanguageXmlSettings.getValue("commonWarnningChangeDeviceFunction");
        // 設定ファイルの不整合時のエラーメッセージ
        private readonly string SETTING_FILE_ERROR = LanguageXmlSettings.getValue("commonControlSettingFileError");
        // 設定ファイルの不整合時のエラーメッセージ
        private readonly string SETTING_FILE_ERROR_CRITICAL = LanguageXmlSettings.getValue("commonNoRequiredItemSettingFileError");

        /// <summary>パラメータ情報送信確認メッセージ</summary>
        private readonly string PARAMETER_CANTSEND = LanguageXmlSettings.getValue("freeCurveWarnningCantSend_Prameter");
        /// <summary>プログラム情報送信確認メッセージ</summary>
        private readonly string PROGRAM_CANTSEND = LanguageXmlSettings.getValue("freeCurveWarnningCantSend_Program");
        ///<summary>間接データ送信確認</summary>
        private readonly string INDIRECT_CANTSEND = LanguageXmlSettings.getValue("freeCurveWarnningCantSend_Indirect");
        /// <summary>絶対位置補正データ送信確認メッセージ</summary>
        private readonly string FREECURVE_CANTSEND = LanguageXmlSettings.getValue("freeCurveWarnningCantSend_Freecurve");
        /// <summary>一括データ送信確認</summary>
        private readonly string BULKDATA_CANTSEND = LanguageXmlSettings.getValue("freeCurveWarnningCantSend_Bulkdata");

        /// <summary>パラメータ情報受信確認メッセージ</summary>
        private readonly string PARAMETER_CANTRECEIVE = LanguageXmlSettings.getValue("freeCurveWarnningCantReceive_Prameter");
        /// <summary>プログラム情報受信確認メッセージ</summary>
        private readonly string PROGRAM_CANTRECEIVE = LanguageXmlSettings.getValue("freeCurveWarnningCantReceive_Program");
        ///<summary>間接データ受信確認</summary>
        private readonly string INDIRECT_CANTRECEIVE = LanguageXmlSettings.getValue("freeCurveWarnningCantReceive_Indirect");
        /// <summary>絶対位置補正データ受信確認メッセージ</summary>
        private readonly string FREECURVE_CANTRECEIVE = LanguageXmlSettings.getValue("freeCurveWarnningCantReceive_Freecurve");
        /// <summary>一括データ受信確認</summary>
        private readonly string BULKDATA_CANTRECEIVE = LanguageXmlSettings.getValue("freeCurveWarnningCantReceive_Bulkdata");
        /// <summary>機種不一致エラーメッセージ</summary>
        private readonly string FREECURVE_NONMACTH = LanguageXmlSettings.getValue("freeCurvePatternData_NonMacthDevice");
        /// <summary>比較データの機種一致チェック</summary>
        private readonly string FREECURVE_TYPE_COMPARE = LanguageXmlSettings.getValue("freeCurvePatternData_Compare");

        /// <summary>ウィンドウタイトル</summary>
        private readonly string WINDOW_TITLE = LanguageXmlSettings.getValue("absoluteDataEditWindowTitle");

        /// <summary>ファイル無しタイトル</summary>
        private readonly string FILE_TITLE_NONE = LanguageXmlSettings.getValue("commonUntitledFile");
        /// <summary>USBアクセスエラー</summary>
        private readonly string USB_ACCESS_ERR = LanguageXmlSettings.getValue("commonUsbAccessError");

        /// <summary>マスタ軸</summary>
        private readonly string MASTER_AXIS = LanguageXmlSettings.getValue("freeCurveMasterAxis");
        /// <summary>スレーブ位置</summary>
        private readonly string SLAVE_POSITION = LanguageXmlSettings.getValue("freeCurveSlavePosition");
        /// <summary>スレーブ速度</summary>
        private readonly string SLAVE_VELOCITY = LanguageXmlSettings.getValue("freeCurveSlaveSpeed");
        /// <summary>スレーブ加速度</summary>
        private readonly string SLAVE_ACCELERATION = LanguageXmlSettings.getValue("freeCurveSlaveAcceleration");
        /// <summary>スレーブ躍度</summary>
        private readonly string SLAVE_JERK = LanguageXmlSettings.getValue("freeCurveSlaveThrob");

        /// <summary>保存確認メッセージ</summary>
        private readonly string SAVE_MESSAGE = LanguageXmlSettings.getValue("commonDialogSaveMessage");

        /// <summary>マスター位置が重複した場合のエラーメッセージ</summary>
        private readonly string ERROR_DOUBLE_MASTERPOS = LanguageXmlSettings.getValue("freeCurveErrorDoubleMasterPos");
        // ファイル読み込みエラー時のメッセージ
        private readonly string ERROR_READ_FILE = LanguageXmlSettings.getValue("commonOpenFileError");
        // 整数値範囲外エラーメッセージ
        private readonly string INPUT_VALUE_ERROR = LanguageXmlSettings.getValue("commonOverIntegerScopeMessage");
        //未入力時、整数値範囲外エラーメッセージ
        private readonly string INPUT_ERROR_OVERSCOPE_UP_LIMMIT = LanguageXmlSettings.getValue("commonOverIntegerScopeMessage_UpperLimit");
        // 整数値範囲外エラーメッセージ
        private readonly string INPUT_ERROR_OVERSCOPE_LOW_LIMMIT = LanguageXmlSettings.getValue("commonOverIntegerScopeMessage_LowerLimit");
        // 文字入力エラーメッセージ
        private readonly string INPUT_STRING_ERROR = LanguageXmlSettings.getValue("commonNotIntegerMessage");
        // ウィンドウ閉じようとしたときのメッセージ
        private readonly string WINDOW_CLOSE_MESSAGE = LanguageXmlSettings.getValue("AbsoluteDataEditWindowClosingMessage");

        /// <summary>デバイス読み込み時の確認メッセージ</summary>
        private readonly string READ_DEVICE_MESSAGE = LanguageXmlSettings.getValue("freeCurveReadDeviceMessage");
        /// <summary>デバイス書き込み時の確認メッセージ</summary>
        private readonly string WRITE_DEVICE_MESSAGE = LanguageXmlSettings.getValue("freeCurveWriteDeviceMessage");
        /// <summary>デバイス書き込み時のエラーメッセージ</summary>
        private readonly string WRITE_DEVICE_ERROR = LanguageXmlSettings.getValue("freeCurveWriteDeviceError");
        /// <summary>デバイスに書き込むデータ送信時のエラーメッセージ</summary>
        private readonly string SEND_DATA_ERROR = LanguageXmlSettings.getValue("freeCurveSendDataError");
        /// <summary>デバイスから受信したデータ受信時のエラーメッセージ</summary>
        private readonly string RECEIVE_DATA_ERROR = LanguageXmlSettings.getValue("freeCurveResieveDataError");
        /// <summary>デバイスからのＦＬＡＳＨメモリ書き込みエラーメッセージ</summary>
        private readonly string WRITE_FLASH_MEMORY_ERROR = LanguageXmlSettings.getValue("freeCurveWriteFlashMemoryError");
        /// <summary>デジタルデータ数値範囲外エラーメッセージ</summary>
        private readonly string OVER_NUMERIC_ERROR = LanguageXmlSettings.getValue("freeCurveNumericError");
        //数値設定項目の設定範囲エラーメッセージ
        private readonly string OVER_SETTING_RANGE_ERROR = LanguageXmlSettings.getValue("freeCurveOverSettingRangeError");
        /// <summary>デバイスから受信したデータ受信時のエラーメッセージ</summary>
        private readonly string RECEIVE_PARAMETER_ERROR = LanguageXmlSettings.getValue("freeCurveResieveParameterError");
        /// <summary>USB設定ファイル単位情報エラー</summary>
        private readonly string SETTING_UNIT_ERROR = LanguageXmlSettings.getValue("freeCurveSettingUnitError");
        /// <summary>USB設定ファイルコマンド単位情報エラー</summary>
        private readonly string COMMAND_UNIT_ERROR = LanguageXmlSettings.getValue("freeCurveSettingCommandUnit");
        /// <summary>USB設定ファイルマスター単位情報設定値エラー</summary>
        private readonly string MASTER_SETTING_UNIT_ERROR = LanguageXmlSettings.getValue("freeCurveMasterSettingUnitError");
        /// <summary>USB設定ファイルマスター単位情報コマンド値エラー</summary>
        private readonly string MASTER_COMMAND_UNIT_ERROR = LanguageXmlSettings.getValue("freeCurveMasterCommandUnitError");
        /// <summary>サイクル単位あたりの分解能の設定上下限エラーメッセージ</summary>
        private readonly string CYCLE_RESOLUTION_ERROR = LanguageXmlSettings.getValue("freeCurveCycleResolutionError");
        /// <summary>マスター軸1サイクルに対する移動量(機械換算値)の設定上下限エラーメッセージ</summary>
        private readonly string MASTER_MOVING_VALUE_RATE_ERROR = LanguageXmlSettings.getValue("freeCurveMasterMovingValueRateError");
        /// <summary>マスター軸1サイクルに対する移動量(パルス換算値)の設定上下限エラーメッセージ</summary>
        private readonly string MASTER_MOVING_PULSE_RATE_ERROR = LanguageXmlSettings.getValue("freeCurveMasterMovingPulseRateError");
        /// <summary>マスター軸ピッチあたりの機械的移動量設定上下限エラーメッセージ</summary>
        private readonly string MASTER_CYCLE_MOVING_VALUE_ERROR = LanguageXmlSettings.getValue("freeCurveMasterCycleMovingValueError");
        /// <summary>マスター軸基準位置1設定上下限エラーメッセージ</summary>
        private readonly string MASTER_BASE_POSITION_1_ERROR = LanguageXmlSettings.getValue("freeCurveMasterBasePosition1Error");
        /// <summary>マスター軸基準位置2設定上下限エラーメッセージ</summary>
        private readonly string MASTER_BASE_POSITION_2_ERROR = LanguageXmlSettings.getValue("freeCurveMasterBasePosition2Error");
        /// <summary>マスター軸基準位置3設定上下限エラーメッセージ</summary>
        private readonly string MASTER_BASE_POSITION_3_ERROR = LanguageXmlSettings.getValue("freeCurveMasterBasePosition3Error");
        //機種比較エラー
        /// <summary>機種比較エラー</summary>
        private readonly string COMMON_DIFF_SERIES_ERROR = LanguageXmlSettings.getValue("commonDifferentSeriesError");
        /// <summary>絶対位置補正データ削除確認メッセージ</summary>
        private readonly string PATTERDATA_DELETE_MESSAGE = LanguageXmlSettings.getValue("freeCurvePatternDataDeleteCheckMessage");

        /// <summary>グラフの補正範囲ラベル</summary>
        private readonly string LABEL_CORRECT_RANGE = LanguageXmlSettings.getValue("AbsoluteDataEditWindowCorrectRange");
        /// <summary>グラフの補正数量ラベル</summary>
        private readonly string LABEL_CORRECT_QUENT = LanguageXmlSettings.getValue("AbsoluteDataEditWindowCorrectQuentity");
        /// <summary>ドライバー文字列</summary>
        private readonly string DRIVER = LanguageXmlSettings.getValue("commonDriver");
        /// <summary>コントローラ文字列</summary>
        private readonly string CONTROLER = LanguageXmlSettings.getValue("commonControler");
        /// <summary>フリーカーブ文字列</summary>
        private readonly string FREE_CURVE = LanguageXmlSettings.getValue("commonFreeCurve");
        /// <summary>走行停止変数</summary>
        private readonly string RUNNING_STOP = LanguageXmlSettings.getValue("commonRunningStop");
        /// <summary>Absデータ項項目定数値</summary>
        private AbsoluteDataCaractor[] ABS_DATA_CAHRCTOR = new AbsoluteDataCaractor[19];

        /// <summary>スレーブデータ最小値初期値</summary>
        private double SLAVE_VALUE_MIN = int.MinValue + 1;
        /// <summary>スレーブデータ最大値初期値</summary>
        private double SLAVE_VALUE_MAX = int.MaxValue;

        /// <summary>UM文字</summary>
        private readonly string UNIT_UM = LanguageXmlSettings.getValue("settings.common_unit_um");
        /// <summary>MM文字</summary>
        private readonly string UNIT_MM = LanguageXmlSettings.getValue("settings.common_unit_mm");
        /// <summary>NM文字</summary>
        private readonly string UNIT_NM = LanguageXmlSettings.getValue("settings.common_unit_nm");

        /// <summary>
        /// Inclusive range bounds for graph line thickness, from 1 to 10.
        /// </summary>
        private const double THICKNESS_MIN = 1;
        /// <summary>
        /// Upper bound of the thickness range; a thickness of 10 is still inside the range.
        /// </summary>
        private const double THICKNESS_MAX = 10;
        /// <summary>
        /// Inclusive range bounds for the line type setting, which covers exactly the three integer
        /// values -1, 0 and 1.
        /// </summary>
        private const int LINE_TYPE_MIN = -1;
        /// <summary>
        /// Upper bound of the line type range; together with the minimum it allows three values.
        /// </summary>
        private const int LINE_TYPE_MAX = 1;

        //詳細設定項目での最小値・最大値
        /// <summary>1サイクルあたりの設定分解能最小値</summary>
        private const int RESOLUTION_MIN = 100;
        /// <summary>1サイクルあたりの設定分解能最大値</summary>
        private const int RESOLUTION_MAX = 50000;
        /// <summary>1サイクルの移動量最小値</summary>
        private const double TIME_PER_CYCLE_MIN = 0;
        /// <summary>1サイクルの移動量最大値</summary>
        private const double TIME_PER_CYCLE_MAX = 1000000;
        /// <summary>マスター軸データ最小値設定値</summary>
        private const int MASTER_VALUE_MIN = 1;
        /// <summary>マスター軸設定項目で共通した最小値</summary>
        private const int MASTER_STANDARD_VALUE_MIN = 0;
        /// <summary>マスター軸データ最大値</summary>
        private const int MASTER_VALUE_MAX = 99999999;
        /// <summary>マスター軸データ最小値設定値配列</summary>
        private int[] SLIDER_MASTER;
        /// <summary>スレーブ軸データ最小値設定値配列</summary>
        private int[] SLIDER_SLAVE;
        /// <summary>絶対位置補正データパターン番号最小値</summary>
        private const int PATTERN_NO_MIN = 1;
        /// <summary>絶対位置補正データパターン番号最大値</summary>
        private const int PATTERN_NO_MAX = 500;

        /// <summary>フォントサイズ最小値</summary>
        private const int FONT_SIZE_MIN = 8;
        /// <summary>フォントサイズ最大値</summary>
        private const int FONT_SIZE_MAX = 16;

        /// <summary>共通設定：1サイクルあたりの設定分解能最小値</summary>
        private const int SETTING_RESOLUTION_MIN = -99999999;
        /// <summary>共通設定：1サイクルあたりの設定分解能最大値</summary>
        private const int SETTING_RESOLUTION_MAX = 99999999;
        /// <summary>共通設定：標準ストローク最小値</summary>
        private const int STANDARD_STROKE_MIN = -99999999;
        /// <summary>共通設定：標準ストローク最大値</summary>
        private const int STANDARD_STROKE_MAX = 999999999;
        /// <summary>共通設定：補正範囲最小値</summary>
        private const int CORRECT_RANGE_MIN = 1;    // 0より大きい値
        /// <summary>共通設定：補正範囲最大値</summary>
        private const int CORRECT_RANGE_MAX = int.MaxValue;
        /// <summary>共通設定：リニアモータセンサ1サイクル分解能最小値</summary>
        private const int LINER_SENCER_RESOLUTION_MIN = -99999999;
        /// <summary>共通設定：リニアモータセンサ1サイクル分解能最大値</summary>
        private const int LINER_SENCER_RESOLUTION_MAX = 99999999;
        /// <summary>共通設定：IPU倍率最小値(初期値から増減する値の許容範囲)</summary>
        private const int IPU_MAGNIFICATION_MIN = 0;
        /// <summary>共通設定：IPU倍率最大値(初期値から増減する値の許容範囲)</summary>
        private const int IPU_MAGNIFICATION_MAX = 99999999;
        /// <summary>共通設定：マスター位置入力離調時に②・③に加算される値(初期値から増減する値の許容範囲)</summary>
        private const int DISPLACEMENT_MIN = int.MinValue + 1;
        /// <summary>共通設定：マスター位置入力離調時に②・③に加算される値(初期値から増減する値の許容範囲)</summary>
        private const int DISPLACEMENT_MAX = int.MaxValue;
        #endregion

        /// <summary>IPU用エンコーダ</summary>
        private const string IPU_ENCODER = "IPU";
        /// <summary>ログイベントID</summary>
        private const int LOG_EVENT_ID = 10717;
        /// <summary>直前のタブコントロールの高さ</summary>
        private double lastTabControlHeight;

        /// <summary>
        /// P/Invoke declaration for the Unicode Win32 MessageBoxW. It takes an owner window handle,
        /// the text, the caption and a combined uType flag word, and it returns the numeric id of
        /// the button that was pressed.
        /// </summary>
        [DllImport("User32.dll", EntryPoint = "MessageBoxW", CharSet = CharSet.Unicode)]
        private static extern int MessageBoxW(IntPtr hWnd, string lpText, string lpCaption, uint uType);

        #region 絶対位置補正データ情報ファイル用定数

        //ファイル宣言
        /// <summary>XMLヘッダ</summary>
        private const string XML_HEADER = "<?xml version=\"1.0\" encoding=\"utf-8\"?>";
        /// <summary>形式ファイル指定文字</summary>
        private const string FILE_ASTER = "*";

        //タグ名
        /// <summary>freecurvedataタグ</summary>
        private const string XML_TAG_FREECURVEDT = "freecurvedata";
        /// <summary>ソフトウェア情報タグ</summary>
        private const string XML_TAG_SOFTWAREINFO = "software_info";
        /// <summary>実行条件相当タグ</summary>
        private const string XML_TAG_CONDITION = "condition";
        /// <summary>commonsタグ</summary>
        private const string XML_TAG_COMMONS = "commons";
        /// <summary>mastersタグ</summary>
        private const string XML_TAG_MASTERS = "masters";
        /// <summary>slavesタグ</summary>
        private const string XML_TAG_SLAVES = "slaves";
        /// <summary>graph_colorsタグ</summary>
        private const string XML_TAG_GRAPHCOLORS = "graph_colors";
        /// <summary>curvesタグ</summary>
        private const string XML_TAG_CURVES = "curves";
        /// <summary>curve_itemタグ</summary>
        private const string XML_TAG_CURVE_ITEM = "curve_item";

        /// <summary>バージョン属性</summary>
        private const string XML_ATTRBT_VERSION = "version";
        /// <summary>文字の大きさ属性</summary>
        private const string XML_ATTRBT_FONTSIZE = "font_size";
        /// <summary>1サイクルの移動量属性</summary>
        private const string XML_ATTRBT_RESOL_PERCYCLE = "resolution_per_cycle";
        /// <summary>1サイクルの移動量属性</summary>
        private const string XML_ATTRBT_TIME_PERCYCLE = "time_per_cycle";
        /// <summary>1サイクルの移動量属性</summary>
        private const string XML_ATTRBT_CONVMOVMENT_PERCYCLE = "convertmovment_per_cycle";
        /// <summary>1サイクルの移動量属性</summary>
        private const string XML_ATTRBT_CONVPULSE_PERCYCLE = "convertpulse_per_cycle";
        /// <summary>1サイクルあたりのマスター軸移動量属性</summary>
        private const string XML_ATTRBT_M_RESOL_PERCYCLE = "resolution_per_cycle";
        /// <summary>マスター基準位置1属性</summary>
        private const string XML_ATTRBT_STANDARD_POS1 = "standard_pos1";
        /// <summary>マスター基準位置2属性</summary>
        private const string XML_ATTRBT_STANDARD_POS2 = "standard_pos2";
        /// <summary>マスター基準位置3属性</summary>
        private const string XML_ATTRBT_STANDARD_POS3 = "standard_pos3";
        /// <summary>最大変位：上限属性</summary>
        private const string XML_ATTRBT_DISPLACE_MAXUPPER = "displacement_max_upper";
        /// <summary>最大変位：下限属性</summary>
        private const string XML_ATTRBT_DISPLACE_MAXLOWER = "displacement_max_lower";
        /// <summary>最大速度：上限属性</summary>
        private const string XML_ATTRBT_SPEED_MAXUPPER = "speed_max_upper";
        /// <summary>最大速度：下限属性</summary>
        private const string XML_ATTRBT_SPEED_MAXLOWER = "speed_max_lower";
        /// <summary>最大加速度：上限属性</summary>
        private const string XML_ATTRBT_ACCL_MAXUPPER = "acceleration_max_upper";
        /// <summary>最大加速度：下限属性</summary>
        private const string XML_ATTRBT_ACCL_MAXLOWER = "acceleration_max_lower";
        /// <summary>最大躍度：上限属性</summary>
        private const string XML_ATTRBT_THROB_MAXUPPER = "throb_max_upper";
        /// <summary>最大躍度：下限属性</summary>
        private const string XML_ATTRBT_THROB_MAXLOWER = "throb_max_lower";
        /// <summary>スレーブ軸データ時 位置属性</summary>
        private const string XML_ATTRBT_SLV_POS = "slave_pos";
        /// <summary>スレーブ軸データ時 位置補完方式属性</summary>
        private const string XML_ATTRBT_SLV_POS_CMPLMNT = "slave_pos_complement";
        /// <summary>スレーブ軸データ時 位置属性</summary>
        private const string XML_ATTRBT_SLV_SPEED = "slave_speed";
        /// <summary>スレーブ軸データ時 位置属性</summary>
        private const string XML_ATTRBT_SLV_ACCLRTN = "slave_acceleration";
        /// <summary>スレーブ軸データ時 位置属性</summary>
        private const string XML_ATTRBT_SLV_THROB = "slave_throb";
        /// <summary>絶対位置補正曲線データ位置属性</summary>
        private const string XML_ATTRBT_CURVE_MASTERPOS = "master_pos";
        /// <summary>絶対位置補正曲線データ位置属性</summary>
        private const string XML_ATTRBT_CURVE_SLVPOS = "slave_pos";
        /// <summary>絶対位置補正曲線データ位置属性</summary>
        private const string XML_ATTRBT_CURVE_CONTACTPOS = "contact_pos";
        /// <summary>絶対位置補正曲線データ位置属性</summary>
        private const string XML_ATTRBT_CURVE_INTRPLTNPOS = "interpolation_type";


        //ノードパス名
        /// <summary>ソフトウエア情報タグノード検索パス</summary>
        private const string NODE_PATH_SOFTWAREINFO = XML_TAG_FREECURVEDT + "/" + XML_TAG_SOFTWAREINFO;
        /// <summary>実行条件相当タグノード検索パス</summary>
        private const string NODE_PATH_CONDITION = XML_TAG_FREECURVEDT + "/" + XML_TAG_CONDITION;
        /// <summary>commonsノード検索パス</summary>
        private const string NODE_PATH_COMMONS = XML_TAG_FREECURVEDT + "/" + XML_TAG_COMMONS;
        /// <summary>mastersノード検索パス</summary>
        private const string NODE_PATH_MASTERS = XML_TAG_FREECURVEDT + "/" + XML_TAG_MASTERS;
        /// <summary>slavesノード検索パス</summary>
        private const string NODE_PATH_SLAVES = XML_TAG_FREECURVEDT + "/" + XML_TAG_SLAVES;
        /// <summary>graph_colorsノード検索パス</summary>
        private const string NODE_PATH_GRAPHCOLORS = XML_TAG_FREECURVEDT + "/" + XML_TAG_GRAPHCOLORS;
        /// <summary>curvesノード検索パス</summary>
        private const string NODE_PATH_CURVES = XML_TAG_FREECURVEDT + "/" + XML_TAG_CURVES;
        /// <summary>curve_itemノード検索パス</summary>
        private const string NODE_PATH_CURVE_ITEM = XML_TAG_FREECURVEDT + "/" + XML_TAG_CURVES + "/" + XML_TAG_CURVE_ITEM;

        /// <summary>きりかえ位置型式パターン開始位置文字</summary>
        private const string FROM = "From";
        /// <summary>きりかえ位置型式パターン終了位置文字</summary>
        private const string TO = "To";
        #endregion

        #region 設定ファイルタグ名
        /// <summary>グラフ設定値を持つタグ名</summary>
        private GraphSetting GRAPH_SETTING;
        /// <summary>絶対位置補正共通情報を持つタグ名</summary>
        private ExpSetCommons COMMONS;
        /// <summary>マスタ情報を持つタグ名</summary>
        private ExpSetMasters MASTERS;
        /// <summary>スレーブ情報を持つタグ名</summary>
        private ExpSetSlaves SLAVES;
        /// <summary>グラフ色情報を持つタグ名</summary>
        private ExpSetGraphColors GRAPH_COLORS;
        /// <summary>表示設定（内部用）</summary>
        private DisplaySetting DISPLAY_SETTING;
        /// <summary>書込み設定（内部用）</summary>
        private WriteSetting WRITE_SETTING;
        /// <summary>補正曲線 補完方式コンボボックス</summary>
        private InterpolationSetting INTERPOLATION_SETTING;
        /// <summary>絶対位置補正ゲインサイクルオフセット、マスタ絶対位置書き込みコマンド</summary>
        private ExpSetAbsInfo0 ABS_INFO0;
        /// <summary>絶対位置補正マスタ軸比率サイクル基準位置情報、マスタ軸比率相対移動量情報の書き込みコマンド</summary>
        private ExpSetAbsInfo1 ABS_INFO1;
        #endregion

        /// <summary>外部データ連携ボタン押下の有無変数</summary>
        private bool onDecidingFlg_ = false;
        /// <summary>filePath格納変数</summary>
        private string filePath = null;

        /// <summary>絶対位置補正データ生成クラスのインスタンス</summary>
        private ApcDataCreate apcDataCreate_ = null;

        /// <summary>
        /// Backing field for IsClosed. It starts false when the window is created.
        /// </summary>
        private bool isClosed_ = false;
        /// <summary>強制終了フラグ</summary>
        private bool isForcedQuit_;
        /// <summary>
        /// ウィンドウクローズ済みかどうか
        /// </summary>
        public bool IsClosed { get { return isClosed_; } }

        /// <summary>
        /// ビューモデル
        /// </summary>
        private UserParameterViewModel vm_
        {
            // Casts the DataContext of UserParameterArea on every read rather than caching it, so
            // it always reflects the current binding.
            get
            {
                // A null DataContext yields null. A DataContext of any other type makes the cast
                // throw InvalidCastException.
                return (UserParameterViewModel)UserParameterArea.DataContext;
            }
        }
        #endregion

        #region プロパティ
        /// <summary>
        /// データウインドウ起動判定
        /// </summary>
        public bool UsingDataWindow
        {
            // Reports whether an external data window is currently referenced by this window.
            get
            {
                // True whenever the dataWindow field holds any reference, whether or not that
                // window is still visible.
                return dataWindow != null;
            }
        }

        /// <summary>
        /// 機種(リニア/コア/ディスク)
        /// </summary>
        public string MotorClassificationEng
        {
            // Plain accessor with no validation. The constructor assigns it from its first
            // argument.
            get { return motorClassificationEng; }
            // Accepts any value, including null, which would replace the empty-string default.
            set { motorClassificationEng = value; }
        }
        /// <summary>
        /// Defaults to an empty string, so the getter returns "" rather than null until a value is
        /// assigned.
        /// </summary>
        private string motorClassificationEng = "";

        /// <summary>
        /// エンコーダ
        /// </summary>
        public string MotorEncoder
        {
            // Plain accessor with no validation. The constructor assigns it from its second
            // argument, and the encoder selection reads it.
            get { return motorEncoder; }
            // Accepts any value. A null or empty value makes the constructor keep the default
            // encoder "STANDARD".
            set { motorEncoder = value; }
        }
        /// <summary>
        /// Defaults to an empty string, which the constructor treats the same as "no encoder
        /// given".
        /// </summary>
        private string motorEncoder = "";

        #endregion

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="motorClassificationEng">機種</param>
        /// <param name="motorEncoder">エンコーダ</param>
        /// <param name="openMode">実行モード</param>
        public SetFreeCurvePatternWindow(
            string motorClassificationEng, string motorEncoder, ExeModes openMode = ExeModes.Standard)
        {
            // The arguments are stored through the properties first, because the encoder selection
            // a few lines below reads MotorEncoder.
            MotorClassificationEng = motorClassificationEng;
            // The encoder is stored before currentEncoder is derived from it, so the IsNullOrEmpty
            // check sees the caller's value.
            MotorEncoder = motorEncoder;

            // 機種識別
            currentDeviceSeries = "VPH";
            // The global function-class id replaces the "VPH" default only if the key exists and
            // its stored type is string. A missing key or a value of another type leaves "VPH" in
            // place.
            if (gvs.Contains(GlobalVariableSet.GlobalKeys.CURRENT_FUNCCLASSID) &&
                gvs.GetValueType(GlobalVariableSet.GlobalKeys.CURRENT_FUNCCLASSID) == typeof(string))
            {
                // The stored type has already been checked as string, so the as-cast is expected
                // to produce that string and not null for a wrong type.
                currentDeviceSeries = gvs.GetValue(GlobalVariableSet.GlobalKeys.CURRENT_FUNCCLASSID) as string;
            }

            // エンコーダ
            currentEncoder = "STANDARD";
            // Only a non-empty encoder overrides the default. For example, "" or null keeps
            // "STANDARD", and "IPU" sets currentEncoder to "IPU".
            if (!string.IsNullOrEmpty(MotorEncoder)) currentEncoder = MotorEncoder;

            // Disc is tested before linear, so if both checks were true the disc function would
            // win.
            if (IsDisc())
            {
                // Disc devices use the ABS_TDISC function type.
                funcType = ResourceUtility.Function.ABS_TDISC;
            }
            else if (IsLinear())
            {
                // Linear devices use the ABS_TLINER function type. If neither check matches,
                // funcType keeps the default value of its enum type.
                funcType = ResourceUtility.Function.ABS_TLINER;
            }

            // Applies whichever function type was chosen above, or the enum default when neither
            // check matched.
            SetFunction(funcType);

            //モード受け取り
            this.mode = openMode;

            // ファイルパスの取得
            SETTING_FILE = getSettingsFile();

            // 共通ファイルの読み込み
            int value;
            // Holds translated attribute text and is reused for both the candidate list and the
            // initial index.
            string valueString;
            // The relative folder for merged window settings depends on the current data version,
            // so different data versions can resolve to different setting files.
            var relativeDir = GlobalVariableSet.getMergedWindowSettingInformationRelativePath(GlobalVariableSet.getDataVersion());
            // Builds the data-table setting file path from that folder and a file name. The name
            // is derived from the current device series, the "all" function and motor-class
            // constants, and the GUI_DataTable file type.
            DATATABLE_SETTING_FILE = System.IO.Path.Combine(relativeDir, ResourceUtility.GetFileName(ResourceUtility.FileName.Setting,
                                                        currentDeviceSeries, ResourceUtility.FUNCTION_ALL, ResourceUtility.FileType.GUI_DataTable, ResourceUtility.MOTORCLS_ALL, "", true));

            // Any failure while loading or reading the settings XML ends construction at the catch
            // below. This includes a missing file, a missing node that leaves xNode null and makes
            // the Attributes access throw, and a missing attribute.
            try
            {
                // 設定ファイルから補完位置コンボボックスの情報を取得
                XmlNode xNode = XmlDocuments.GetXmlDocument(DATATABLE_SETTING_FILE).SelectSingleNode("datatabledata/interpolation_commbobox");
                // The candidate attribute is translated and holds the combobox choices joined by
                // '|'.
                valueString = LanguageXmlSettings.getTranslatedValue(xNode.Attributes["candidate"]);
                // Splitting on '|' gives one entry per choice. For example, "A|B|C" becomes three
                // candidates, and a text with no '|' becomes a single candidate.
                INTERPOLATION_SETTING.InterpolationCandidate = valueString.Split('|');
                // The initial candidate index is read from the same node, after translation.
                valueString = LanguageXmlSettings.getTranslatedValue(xNode.Attributes["init_candidate_no"]);
                // Only a text that parses as an Int32 changes the initial index. Anything else
                // leaves InitIndex with the value it already had.
                if (Int32.TryParse(valueString, out value))
                {
                    // The index is stored as parsed and is not checked against the number of
                    // candidates.
                    INTERPOLATION_SETTING.InitIndex = value;
                }
            }
            catch (Exception)
            {
                // Reports the settings problem with a Hand (stop) icon, using the application name
                // as the dialog title.
                MessageBox.Show(SETTING_FILE_ERROR, DIALOG_TITLE, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Hand);
                // Close is requested while the constructor is still running.
                Close();
                // Returning here skips the file suffix, the external-check setup and
                // InitializeComponent, so none of the XAML-defined controls are created on this
                // path.
                return;
            }

            // XMLファイルのFileSuffix取得
            dataFileSuffix = GetGlobalKeyValue(GlobalVariableSet.GlobalKeys.Suffix) as string;
            // The suffix is used only when it is non-empty. If the global value is not a string,
            // the as-cast above makes dataFileSuffix null, and it stays null.
            if (dataFileSuffix != null && dataFileSuffix.Length > 0)
            {
                // Prefixes an underscore so the suffix can be appended to a file name. For
                // example, a global suffix "abc" becomes "_abc".
                dataFileSuffix = "_" + dataFileSuffix;
            }

            // external data check
            extCheckModelType = currentDeviceSeries;
            // Accepts every function, so only the model type and the file types narrow the
            // external-data check.
            extCheckFunction = ResourceUtility.FUNCTION_ALL;
            // Clearing before adding keeps exactly two entries, even though the list is freshly
            // created at this point.
            extCheckFileTypes.Clear();
            // First accepted type: the absolute position correction data file.
            extCheckFileTypes.Add(ResourceUtility.FileType.DAT_AbsolutePositionCorrectData);
            // Second accepted type: the CSV form of the same data.
            extCheckFileTypes.Add(ResourceUtility.FileType.DAT_AbsolutePositionCorrectDataCSV);

            // Reached only when the settings XML was read successfully. The XAML controls,
            // including UserParameterArea that vm_ depends on, exist only after this call.
            InitializeComponent();

        }

        #region ウィンドウ管理・メッセージ
        /// <summary>ウィンドウ管理に登録した状態(通信中フラグ)</summary>
        private WindowStatus SelfStatus { get; set; }

        /// <summary>ウィンドウ管理のシリアル番号</summary>
        private int managedSerial_;

        /// <summary>ウィンドウ管理に登録する</summary>
        private void AddManagedWindow()
        {
            // A new WindowStatus wrapping this window is created on every call and kept in
            // SelfStatus. RemoveManagedWindow relies on it being non-null.
            SelfStatus = new WindowStatus(this);
            // Registers under the FreeCurvePattern type. The manager returns a serial number
            // through the out parameter, which is kept so the same entry can be removed later.
            WindowManager.Instance.AddManagedWindow(WindowManager.Types.FreeCurvePattern, SelfStatus, out managedSerial_);
        }

        /// <summary>ウィンドウ管理から外す</summary>
        private void RemoveManagedWindow()
        {
            // The null check makes removal do nothing when the window was never registered or has
            // already been removed.
            if (SelfStatus != null)
            {
                // Removes the entry using the same type and the serial number received at
                // registration.
                WindowManager.Instance.RemoveManagedWindow(WindowManager.Types.FreeCurvePattern, managedSerial_);
                // Clearing SelfStatus makes any later call a no-op, so the entry is never removed
                // twice.
                SelfStatus = null;
            }
        }

        /// <summary>メッセージキーの文言をタスクモーダルで表示し、押されたボタンを返す</summary>
        private MessageBoxResult ShowTaskModalMessage(string messageKey, MessageBoxButton button = MessageBoxButton.OK,
            MessageBoxImage icon = MessageBoxImage.Error, MessageBoxResult defaultResult = MessageBoxResult.OK)
        {
            // Chooses the Win32 default-button flag. When the caller's default is Cancel or No,
            // the second button becomes the default. Any other default adds nothing, so the first
            // button stays the default. For example, YesNo with default No focuses "No".
            uint defaultButton = (defaultResult == MessageBoxResult.Cancel || defaultResult == MessageBoxResult.No) ? (uint)MB_DEFBUTTON2 : 0;
            // WPF MessageBoxButton and MessageBoxImage values equal the Win32 MB_ flag values, so
            // they are OR-ed together with the default-button flag. For example, YesNo (4) | Error
            // (16) gives 20 before the flag is added. The returned Win32 button id is cast
            // straight back to MessageBoxResult, whose values match those ids.
            return (MessageBoxResult)ShowTaskModalMessage(this, messageKey, (uint)button | (uint)icon | defaultButton);
        }

        /// <summary>設定ファイルの controls/item (name, tooltip) をツールチップに設定する</summary>
        private void SetTooltips(XmlNodeList items)
        {
            // Walks each item node of the given list in document order.
            foreach (XmlNode item in items)
            {
                // Receives the tooltip text only when the attribute lookup succeeds.
                string toolTip;
                // Items without a usable tooltip attribute are skipped, so the tooltips of their
                // controls are left unchanged.
                if (LanguageXmlSettings.GetTargetAttributeValue(item, "tooltip", out toolTip))
                {
                    // The item's name attribute is translated and passed with the tooltip text to
                    // the two-string SetTooltips overload, which applies it to the matching
                    // control.
                    SetTooltips(LanguageXmlSettings.getTranslatedValue(item.Attributes["name"]), toolTip);
                }
            }
        }

        /// <summary>表示値を精度で割ったデバイスの整数値 (例: 1.23, 0.01 → 123)</summary>
        private static int GetRawValue(double value, double precision)
        {
            // Divides by the precision and rounds with Math.Round's default to-even midpoint rule.
            // For example, 1.23 / 0.01 gives 123, 2.5 / 1 gives 2 and 3.5 / 1 gives 4. The
            // precision must be non-zero, and the quotient must fit in an int for the cast to give
            // a meaningful result.
            return (int)Math.Round(value / precision);
        }
        #endregion
    }
}
