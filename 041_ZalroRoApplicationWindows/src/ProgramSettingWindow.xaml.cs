/*
 * Drives a WPF editor for a device program of at most PROGRAM_MAX_ROW command rows. The
 * constructor reads a command catalog from a setting XML file and loads a standard program as
 * untitled rows. Files then load through OpenProgramFile, GetCommandNodeInfo and
 * GetArgumentNodeInfo, or through the older CSV form, and save as hand-written XML. Device
 * transfer converts rows two at a time with DecodeProgramCommand and EncodeProgramCommand, scaling
 * values by commandUnit or masterCommandUnit, which must be set first. Shared flags such as
 * cccLock, reinput and cancelSelect keep the grid edit handlers from retriggering each other, and
 * a global safety status is cleared during transfers.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using System.Xml;
using ZalroRo.Application.Controls;
using ZalroRo.Application.Data;
using ZalroRo.Application.DeviceControls;
using ZalroRo.Application.Usb;
using ZalroRo.Application.Windows.ViewModel;
using ZalroRo.Application.Xml;
using ZalroRo.Common.Config;
using ZalroRo.Common.Data;
using ZalroRo.Common.Utility;
using ZalroRo.Common.Windows;
using ZalroRo.Common.Xml;

namespace ZalroRo.Application.Windows
{
    /// <summary>
    /// ProgramSettingWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class ProgramSettingWindow : WindowBase, ICreateWithNewFile
    {
        void ICreateWithNewFile.Show()
        {
            // Forwards to Window.Show, so a caller that only holds the window as
            // ICreateWithNewFile can display a window created with a new file.
            Show();
        }

        /// <summary>
        /// Static localized word for the program. It is put into the device-name save and load
        /// error messages through string.Format, and it is looked up once, when the class is first
        /// used.
        /// </summary>
        private static readonly string PROGRAM =  LanguageXmlSettings.getValue("commonProgram");

        /// <summary>
        /// Direct Win32 MessageBoxW import, used where a task-modal box with no owner window is
        /// needed. The flags passed combine MB_TASKMODAL with button and icon flags, and the return
        /// value is the Win32 button identifier: 1 for OK and 2 for Cancel.
        /// </summary>
        [DllImport("User32.dll", EntryPoint = "MessageBoxW", CharSet = CharSet.Unicode)]
        private static extern int MessageBoxW(IntPtr hWnd, string lpText, string lpCaption, uint uType);

        #region フィールド(コントロールのイベントで使用するもの)

        /// <summary>
        /// Usbのインスタンス
        ///</summary>
        private Usb.Usb usb;

        /// <summary>
        /// 指令単位
        ///</summary>
        private double commandUnit;
        #endregion フィールド(コントロールのイベントで使用するもの)

        #region 定数定義

        /// <summary>
        /// ファイルバージョン[0.0.0.8]
        ///</summary>
        private const string FILE_VERSION_01 = "0.0.0.8";

        /// <summary>
        /// ファイルバージョン[0.0.0.9]
        ///</summary>
        private const string FILE_VERSION_02 = "0.0.0.9";

        /// <summary>
        /// ファイルバージョン[0.0.0.16]
        ///</summary>
        private const string FILE_VERSION_03 = "0.0.0.16";

        /// <summary>
        ///  ファイルバージョン[0.0.0.19]
        /// </summary>
        private const string FILE_VERSION_04 = "0.0.0.19";

        /// <summary>
        /// 直接指定
        ///</summary>
        private const string VALUE_TYPE_DIRECT = "direct";

        /// <summary>
        /// 間接指定
        ///</summary>
        private const string VALUE_TYPE_INDIRECT = "indirect";

        /// <summary>
        /// 外部文字変更ファイルパス
        ///</summary>
        private const string LANGUAGE_FILE = ".\\Resources\\Strings_ja-JP.xml";

        /// <summary>
        /// ビジビリティファイのパス
        ///</summary>
        private const string VISIBILITY_FILE = ".\\Visibilities\\ProgramEditVisibility.xml";

        /// <summary>
        /// ブランク
        ///</summary>
        private const string BLANK = "";

        /// <summary>
        /// タブ
        ///</summary>
        private const string TAB = "\t";

        /// <summary>
        /// CR
        ///</summary>
        private const string CR = "\r";

        /// <summary>
        /// CRLF
        ///</summary>
        private const string CRLF = "\r\n";

        /// <summary>
        /// プログラム最大行数
        ///</summary>
        private const int PROGRAM_MAX_ROW = 256;

        /// <summary>
        /// プログラム格納先アドレスのオフセット
        ///</summary>
        private const int PROGRAM_ADDRESS_OFFSET = 2000;

        /// <summary>
        /// エラー表示時のフォントサイズ
        ///</summary>
        private const double ERROR_FONT_SIZE = 8d;

        /// <summary>
        /// プログラム指令値
        ///</summary>
        private const string RUNNING_PROGRAM = "program";

        /// <summary>
        /// パラメータ設定値
        ///</summary>
        private const string RUNNING_PARAMETER = "parameter";

        /// <summary>
        /// 間接データ設定値
        ///</summary>
        private const string RUNNING_INDIRECT = "indirect";

        /// <summary>
        /// 実行中止
        ///</summary>
        private const string RUNNING_NONE = "none";

        /// <summary>
        /// XMLファイルのヘッダ部
        ///</summary>
        private const string XML_HEADER = "<?xml version=\"1.0\" encoding=\"utf-8\"?>";

        /// <summary>
        /// XMLファイルの開始タグ
        ///</summary>
        private const string XML_START_TAG = "<commands>";

        /// <summary>
        /// XMLファイルの終了タグ
        ///</summary>
        private const string XML_END_TAG = "</commands>";

        /// <summary>
        /// ソフトウェア情報のXML
        /// </summary>
        private const string XML_SOFTWARE_INFO_START = "  <software_info version=\"";

        /// <summary>
        /// ソフトウェア情報のXML
        /// </summary>
        private const string XML_SOFTWARE_INFO_END = "\" />";

        #region フィールド変数

        /// <summary>
        /// 内部ファイルパス
        ///</summary>
        private string filePath = BLANK;

        /// <summary>
        /// ファイル名
        ///</summary>
        private string fileName = BLANK;

        /// <summary>
        /// 読込ファイルフィルタ
        ///</summary>
        private string openFileFilter = "";

        /// <summary>
        /// 保存ファイルフィルタ
        ///</summary>
        private string saveFileFilter = "";

        /// <summary>
        /// ファイル拡張子保持
        ///</summary>
        private string fileExt = "";

        /// <summary>
        /// ファイルの接尾辞
        ///</summary>
        private string dataFileSuffix = "";

        /// <summary>
        /// 比較ウィンドウ
        ///</summary>
        private List<CompareWindow> compareWindows = new List<CompareWindow>();

        /// <summary>
        /// 設定単位情報
        ///</summary>
        private string settingUnit = BLANK;

        /// <summary>
        /// 設定単位index
        ///</summary>
        private int orgSettingUnit = -1;

        /// <summary>
        /// 設定単位情報
        ///</summary>
        private string masterSettingUnit = BLANK;

        /// <summary>
        /// 設定単位index
        ///</summary>
        private int orgMasterSettingUnit = -1;

        /// <summary>
        /// 指令単位
        ///</summary>
        private double masterCommandUnit = 1;

        /// <summary>
        /// グローバル
        ///</summary>
        private GlobalVariableSet global = GlobalVariableSet.Instance;

        /// <summary>
        /// 間接データ
        ///</summary>
        private string firstStr = BLANK;

        /// <summary>
        /// 間接キー入力フラグ
        ///</summary>
        private bool firstStrKeyInFlg = false;

        /// <summary>
        /// セル移動中フラグ
        ///</summary>
        private bool isMoving;

        /// <summary>
        /// 再入力フラグ
        ///</summary>
        private bool reinput;

        /// <summary>
        /// 選択キャンセルフラグ
        ///</summary>
        private bool cancelSelect;

        /// <summary>
        /// カレントセル変更処理のロック
        ///</summary>
        private bool cccLock;

        /// <summary>
        /// 比較モードフラグ
        ///</summary>
        private bool isCompare;

        /// <summary>
        /// データチェック用ユニット番号
        ///</summary>
        private string extCheckModelType = "";

        /// <summary>
        /// データチェック用デバイスタイプ
        ///</summary>
        private string extCheckFunction = "";

        /// <summary>
        /// データチェック用ファイルタイプリスト
        ///</summary>
        private List<ResourceUtility.FileType> extCheckFileTypes = new List<ResourceUtility.FileType>();

        #endregion フィールド変数

        #region XMLファイル、通信用変数

        /// <summary>
        /// プログラムノードのname属性
        ///</summary>
        private readonly string XML_ATTR_NAME = "name";

        /// <summary>
        /// プログラムノードのaddress属性
        ///</summary>
        private readonly string XML_ATTR_ADDRESS = "address";

        /// <summary>
        /// 引数ノードのname属性
        ///</summary>
        private readonly string XML_ARGUMENT_NAME = "name";

        /// <summary>
        /// 引数ノードのvalue属性
        ///</summary>
        private readonly string XML_ARGUMENT_VALUE = "value";

        /// <summary>
        /// 引数ノードのvalue_type属性
        ///</summary>
        private readonly string XML_ARGUMENT_VALUE_TYPE = "value_type";

        /// <summary>
        /// 引数ノードのprecision属性
        ///</summary>
        private readonly string XML_ARGUMENT_PRECISION = "precision";

        /// <summary>
        /// 引数ノードのexplanation属性
        ///</summary>
        private readonly string XML_ARGUMENT_EXPLANATION = "explanation";

        /// <summary>
        /// 間接キー
        ///</summary>
        private readonly string VALUE_INDIRECT = "IX";

        /// <summary>
        /// 指令単位候補
        ///</summary>
        private string commandUnitCandidate = "";

        /// <summary>
        /// 設定単位候補
        ///</summary>
        private string settingUnitCandidate = "";

        /// <summary>
        /// 指令単位デバイストアド
        ///</summary>
        private string commandUnitCandidateValue = "";

        /// <summary>
        /// 指令単位デバイス番号
        ///</summary>
        private string commandUnitDeviceNo = "";

        /// <summary>
        /// 設定単位デバイスストアド
        ///</summary>
        private string settingUnitCandidateValue = "";

        /// <summary>
        /// 設定単位デバイス番号
        ///</summary>
        private string settingUnitDeviceNo = "";

        /// <summary>
        /// バイナリなど指令単位をとらない単位名
        ///</summary>
        private readonly string UNIT_BIN = "bin";

        /// <summary>
        /// コマンド名が不明時の設定値
        ///</summary>
        private readonly string COMMAND_NAME_UNKNOWN = "UNKNOWN";

        /// <summary>
        /// コマンドNo「＝（その他）」
        /// </summary>
        private readonly string COMMAND_NO_OTHER = "FFFF";

        /// <summary>
        /// 標準ファイル
        /// </summary>
        private readonly string DEFAULT_FILE = "";

        /// <summary>
        /// 初期ファイル
        /// </summary>
        private readonly string SETTING_FILE = "";

        /// <summary>
        /// 標準ファイル読み込み中フラグ
        ///</summary>
        private bool isOpeningDefaultFile = false;
        #endregion XMLファイル、通信用変数

        #region ダイアログメッセージ変数

        /// <summary>
        /// 「プログラム設定」文字列
        ///</summary>
        private readonly String WINDOW_TITLE = LanguageXmlSettings.getValue("programSettingTitle");

        /// <summary>
        /// 「NoName」文字列
        ///</summary>
        private readonly string FILE_TITLE_NONE = LanguageXmlSettings.getValue("commonUntitledFile");

        /// <summary>
        /// 「アプリケーション名」文字列
        ///</summary>
        private readonly string DIALOG_TITLE = LanguageXmlSettings.getValue("commonDialogTitle");

        /// <summary>
        /// 「VPH共通エラー」文字列
        ///</summary>
        private readonly string VPH_COMMON_DIALOGTITLE = LanguageXmlSettings.getValue("softwereNameInfomation");

        /// <summary>
        /// 「整数でない」文字列
        ///</summary>
        private readonly string DIALOG_FORBIDDEN_STR = LanguageXmlSettings.getValue("commonNotIntegerMessage");

        /// <summary>
        /// 「値が範囲外」文字列
        ///</summary>
        private readonly string DIALOG_OUT_OF_VALUE = LanguageXmlSettings.getValue("commonOverIntegerScopeMessage");

        /// <summary>
        /// 保存確認文字列
        ///</summary>
        private readonly string SAVE_MESSAGE = LanguageXmlSettings.getValue("commonDialogSaveMessage");

        /// <summary>
        /// XMLエラー文字列
        ///</summary>
        private readonly string ERROR_READ_XML = LanguageXmlSettings.getValue("commonDialogErrorReadXml");

        /// <summary>
        /// Usbアクセスエラー文字列
        ///</summary>
        private readonly string USB_ACCESS_ERROR = LanguageXmlSettings.getValue("commonUsbAccessError");

        /// <summary>
        /// 異なる設定単位間メッセージ
        ///</summary>
        private readonly string WARNNING_DIFF_SETTING_UNIT = LanguageXmlSettings.getValue("indirectDataDiffSettingUnit");

        /// <summary>
        /// 異なる指令単位間メッセージ
        ///</summary>
        private readonly string WARNNING_DIFF_COMMAND_UNIT = LanguageXmlSettings.getValue("indirectDataDiffCommandUnit");
        /// <summary>
        /// 異なる単位間時のメッセージ
        ///</summary>
        private readonly string WARNNING_ABORT_SENDING = LanguageXmlSettings.getValue("indirectDataAbortSending");

        /// <summary>
        /// 使用出来ないパラメータ使用時のメッセージ
        ///</summary>
        private readonly string WARNNING_FORBIDDEN_PARAMETER = LanguageXmlSettings.getValue("programSettingWarnningForbiddenParam");

        /// <summary>
        /// デバイス機種を超えたWrite操作でのメッセージ
        ///</summary>
        private readonly string WARNNING_CHANGE_DEVICE_FUNCTION = LanguageXmlSettings.getValue("commonWarnningChangeDeviceFunction");

        /// <summary>
        /// 「コメント」
        ///</summary>
        private readonly string PROGRAM_COMMENT = LanguageXmlSettings.getValue("commonCOMMENTHeader");

        /// <summary>
        /// 「制御上」
        ///</summary>
        private readonly string CONTROLER = LanguageXmlSettings.getValue("commonControler");

        /// <summary>
        /// 「駆動条件」
        ///</summary>
        private readonly string DRIVER = LanguageXmlSettings.getValue("commonDriver");

        /// <summary>
        /// 「補正曲線」
        ///</summary>
        private readonly string FREE_CURVE = LanguageXmlSettings.getValue("commonFreeCurve");

        /// <summary>
        /// 「故障/実行停止」
        ///</summary>
        private readonly string RUNNING_STOP = LanguageXmlSettings.getValue("commonRunningStop");

        /// <summary>
        /// 「備考」
        ///</summary>
        private readonly string ADR = LanguageXmlSettings.getValue("commonADRHeader");

        /// <summary>
        /// 旧ファイルフィルター
        ///</summary>
        private readonly string OLD_FILTER = LanguageXmlSettings.getValue("programSettingOldFilter");

        /// <summary>
        /// 全ファイルフィルター
        ///</summary>
        private readonly string ALL_FILE_FILTER = LanguageXmlSettings.getValue("commonAllFileFilter");

        /// <summary>
        /// 「プログラム設定・読み込み確認」
        ///</summary>
        private readonly string READ_FROM_DEVICE = LanguageXmlSettings.getValue("commonDialogReadFromDevice");

        /// <summary>
        /// 「プログラム設定・書き込み確認」
        ///</summary>
        private readonly string WRITE_TO_DEVICE = LanguageXmlSettings.getValue("commonDialogWriteToDevice");

        /// <summary>
        /// 最大行時に挿入を行った時のメッセージ
        ///</summary>
        private readonly string LAST_ROW_WARNNING = LanguageXmlSettings.getValue("programSettingLastRowWarnning");

        /// <summary>
        /// コマンドへの引数挿入時の間違いを指摘するメッセージ
        ///</summary>
        private readonly string MESSAGE_SETTING_DATA_ERROR = LanguageXmlSettings.getValue("commonControlSettingFileError");

        /// <summary>
        /// 必要項目欠損を指摘するメッセージ
        ///</summary>
        private readonly string MESSAGE_NO_REQUIRED_ITEM = LanguageXmlSettings.getValue("commonNoRequiredItemSettingFileError");

        /// <summary>
        /// プログラム設定ウィンドウを閉じるとき、プログラム比較ウィンドウが開いていたことを知らせる
        /// </summary>
        private readonly string WNG_DATACOMPARE_OPEN = LanguageXmlSettings.getValue("commonWarnningChildrenOpen");

        /// <summary>
        /// 「アプリケーション名」文字列
        ///</summary>
        private readonly string COMMON_DIALOGTITLE = LanguageXmlSettings.getValue("commonDialogTitle");

        /// <summary>
        /// パラメータ禁止メッセージ
        ///</summary>
        private readonly string PARAMETER_CANT_SEND = LanguageXmlSettings.getValue("programSettingWarnningCantSend_Prameter");

        /// <summary>
        /// プログラム禁止メッセージ
        ///</summary>
        private readonly string PROGRAM_CANT_SEND = LanguageXmlSettings.getValue("programSettingWarnningCantSend_Program");

        /// <summary>
        /// 間接禁止メッセージ
        ///</summary>
        private readonly string INDIRECT_CANT_SEND = LanguageXmlSettings.getValue("programSettingWarnningCantSend_Indirect");

        /// <summary>
        /// 補正禁止メッセージ
        ///</summary>
        private readonly string FREECURVE_CANT_SEND = LanguageXmlSettings.getValue("programSettingWarnningCantSend_Freecurve");

        /// <summary>
        /// 一括禁止メッセージ
        ///</summary>
        private readonly string BULKDATA_CANT_SEND = LanguageXmlSettings.getValue("programSettingWarnningCantSend_Bulkdata");

        /// <summary>
        /// パラメータ禁止メッセージ
        ///</summary>
        private readonly string PARAMETER_CANT_RECEIVE = LanguageXmlSettings.getValue("programSettingWarnningCantReceive_Prameter");

        /// <summary>
        /// プログラム禁止メッセージ
        ///</summary>
        private readonly string PROGRAM_CANT_RECEIVE = LanguageXmlSettings.getValue("programSettingWarnningCantReceive_Program");

        /// <summary>
        /// 間接禁止メッセージ
        ///</summary>
        private readonly string INDIRECT_CANT_RECEIVE = LanguageXmlSettings.getValue("programSettingWarnningCantReceive_Indirect");

        /// <summary>
        /// 補正禁止メッセージ
        ///</summary>
        private readonly string FREECURVE_CANT_RECEIVE = LanguageXmlSettings.getValue("programSettingWarnningCantReceive_Freecurve");

        /// <summary>
        /// 一括禁止メッセージ
        ///</summary>
        private readonly string BULKDATA_CANT_RECEIVE = LanguageXmlSettings.getValue("programSettingWarnningCantReceive_Bulkdata");

        /// <summary>
        /// プロパティエラー
        ///</summary>
        private string errValue =  "";

        /// <summary>
        /// データエラーメッセージ
        ///</summary>
        private readonly string DATAERROR_OUTOFVALUE_1 = LanguageXmlSettings.getValue("programSettingDataError_1");

        /// <summary>
        /// データエラーメッセージ
        ///</summary>
        private readonly string DATAERROR_OUTOFVALUE_2 = LanguageXmlSettings.getValue("programSettingDataError_2");

        /// <summary>
        /// ファイルを編集した状態でアプリケーションを閉じる際のメッセージ
        ///</summary>
        private readonly string PROGRAM_EDIT_FILE = LanguageXmlSettings.getValue("programSettingWarning_EditedFile");

        /// <summary>
        /// デバイス機種が合わない時のメッセージ
        ///</summary>
        private readonly string PROGRAM_DIFF_DEVICE_CANTSENTRECEVE = LanguageXmlSettings.getValue("programSettingDiffDeviceFunction");

        /// <summary>
        /// プログラム比較アプリケーション名
        ///</summary>
        private readonly string PROGRAM_COMPARE = LanguageXmlSettings.getValue("programSettingCompare");

        /// <summary>
        /// シリーズが異なる際のメッセージ
        ///</summary>
        private readonly string COMMON_DIFF_SERIES_ERROR = LanguageXmlSettings.getValue("commonDifferentSeriesError");

        /// <summary>
        /// CALL/JUMP指令のアドレス位置がおかしい時のメッセージ
        ///</summary>
        private readonly string PROGRAM_CALLJUMP_ADDRESS_ERROR = LanguageXmlSettings.getValue("programSettingCallJumpAddressOver");

        /// <summary>
        /// 出力ファイル書き込み失敗時のメッセージ
        ///</summary>
        private readonly string COMMON_CANNOT_WRITE_FILE_ERROR = LanguageXmlSettings.getValue("commonCanNotWriteFileErrorMessage");

        /// <summary>
        /// 単位値不一致のメッセージ
        ///</summary>
        readonly string COMMON_UNIT_UNMATCH_MESSAGE = LanguageXmlSettings.getValue("commonUnitUmMatch");

        /// <summary>
        /// 全て一致している時のメッセージ
        ///</summary>
        readonly string COMMON_UNIT_MATCH_MESSAGE = LanguageXmlSettings.getValue("commonUnitMatch");

        /// <summary>
        /// 単位変換の確認メッセージ
        ///</summary>
        readonly string COMMON_CONVERT_UNIT_MESSAGE = LanguageXmlSettings.getValue("commonConvertUnits");

        /// <summary>
        /// 変換後に最大値最小値範囲外になる場合のメッセージ
        ///</summary>
        readonly string COMMON_CONVERTED_VALUE_OUT_OF_RANGE = LanguageXmlSettings.getValue("commonConvertedValueOutOfRangeError");

        #endregion ダイアログメッセージ変数

        #endregion 定数定義

        #region プロパティ

        /// <summary>
        /// 選択アイテムの取得
        /// </summary>
        private ProgramSettingDataSet.CommandDataGridItem CurrentItem
        {
            // Null when the grid has no current item or the current item is not a
            // CommandDataGridItem, because of the as-cast.
            get { return this.programSettingDataGrid.CurrentItem as ProgramSettingDataSet.CommandDataGridItem; }
        }

        /// <summary>
        /// 選択アイテムの取得
        /// </summary>
        private ProgramSettingDataSet.CommandDataGridItem SelectedItem
        {
            // Follows row selection rather than the focused cell. It is null under the same
            // conditions as CurrentItem.
            get { return this.programSettingDataGrid.SelectedItem as ProgramSettingDataSet.CommandDataGridItem; }
        }

        /// <summary>
        /// 指令単位取得プロパティ
        ///</summary>
        /// <value>指令単位</value>
        public int OrgSettingUnit
        {
            get
            {
                // Index of the setting unit in the candidate lists of parameter P161 at start
                // position 2, or -1 when it is unknown. refreshDataGridHeader passes it to each
                // argument's GetHeader.
                return orgSettingUnit;
            }
        }

        /// <summary>
        /// 指令単位取得プロパティ
        ///</summary>
        /// <value>指令単位</value>
        public double CommandUnit
        {
            get
            {
                // Precision given to P161-referenced arguments. It is loaded from the globals,
                // from a file's device_info, from the device or by unit conversion, and it falls
                // back to 1 when parsing fails.
                return commandUnit;
            }
        }

        /// <summary>
        /// 設定単位取得プロパティ
        ///</summary>
        /// <value>設定単位</value>
        public int OrgMasterSettingUnit
        {
            get
            {
                // Taken from the global masterSettingUnitCandidateValue key; stays -1 when that
                // key is empty.
                return orgMasterSettingUnit;
            }
        }

        /// <summary>
        /// 指令単位取得プロパティ
        ///</summary>
        /// <value>指令単位</value>
        public double MasterCommandUnit
        {
            get
            {
                // Precision given to arguments whose UnitRef is P800. It defaults to 1.
                return masterCommandUnit;
            }
        }

        #endregion プロパティ
        #region コンストラクタ

        /// <summary>
        /// コンストラクタ
        ///</summary>
        public ProgramSettingWindow()
        {
            // The shared USB object is obtained first, because every unit and transfer method in
            // this window uses this field.
            usb = Usb.Usb.GetUsbObjet();

            // The driver series key is used only for the file filters. innerFileKey is the
            // engineering series key, which selects the resource files and later the model
            // accepted by the data file check.
            String drivseriesKey = GetGlobalKeyValue(GlobalVariableSet.GlobalKeys.DriverSeriesKey);
            String innerFileKey = GetGlobalKeyValue(GlobalVariableSet.GlobalKeys.DeviceSeriesEng);
            // The data version selects the merged working directories from which both the setting
            // file path and the standard file path are built.
            string mergedDataversion = GlobalVariableSet.getDataVersion();

            // マージ先の情報の相対パスを取得
            var windowSettingInformationWorkingDir = GlobalVariableSet.getMergedWindowSettingInformationRelativePath(mergedDataversion);
            // SETTING_FILE is the command catalog definition of the GUI_EditProgram type. A
            // readonly field can still be assigned here because this is the constructor.
            SETTING_FILE = Path.Combine(windowSettingInformationWorkingDir, ResourceUtility.GetFileName(
                                                                                        ResourceUtility.FileName.Setting,
                                                                                        innerFileKey,
                                                                                        ResourceUtility.FUNCTION_AUTO,
                                                                                        ResourceUtility.FileType.GUI_EditProgram,
                                                                                        ResourceUtility.MOTORCLS_ALL,
                                                                                        "",
                                                                                        true));

            // マージ先の標準ファイルの相対パスを取得
            var stdWorkingDir = GlobalVariableSet.getMergedSTDRelativePath(mergedDataversion);
            // DEFAULT_FILE is the standard program, of the STD_Program type, that fills the grid
            // when the window opens.
            DEFAULT_FILE = Path.Combine(stdWorkingDir, ResourceUtility.GetFileName(ResourceUtility.FileName.Setting,
                                                                                        innerFileKey,
                                                                                        ResourceUtility.FUNCTION_AUTO,
                                                                                        ResourceUtility.FileType.STD_Program,
                                                                                        ResourceUtility.MOTORCLS_ALL,
                                                                                        "",
                                                                                        true));

            // The grid and the other named controls used below exist only after
            // InitializeComponent has run.
            InitializeComponent();
            var ds = this.Data as ProgramSettingDataSet;

            //ファイル接尾辞
            dataFileSuffix = global.GetValue(GlobalVariableSet.GlobalKeys.AbbreviationSuffix) as string;
            // A non-empty suffix gains a leading underscore, so ABC becomes _ABC. The suffix is
            // appended after the extension in default file names.
            if (dataFileSuffix.Length > 0)
            {
                dataFileSuffix = "_" + dataFileSuffix;
            }

            String driverFunctionKey = GetGlobalKeyValue(GlobalVariableSet.GlobalKeys.DriverFunctionKey);
            // The extension comes from the resource table for program data. fileExt adds the dot
            // that the file dialogs' DefaultExt expects.
            string extensionFile = CreateExtension();
            // SaveFileDialog.DefaultExt用
            fileExt = "." + extensionFile;
            // ファイルフィルタ生成
            this.saveFileFilter = String.Format(LanguageXmlSettings.getValue("programSettingSaveFilter"), drivseriesKey, driverFunctionKey, extensionFile, dataFileSuffix);
            // The open filter starts with the current format. An older extension, when the
            // resource table lists one, and then an all-files entry are appended as further
            // description|pattern pairs.
            this.openFileFilter = CreateOpenFileFilter(drivseriesKey, driverFunctionKey, extensionFile);

            // tmp stays * when no old extension exists, which suppresses the extra filter entry.
            // Only the first old extension is used.
            var tmp = "*";
            var oldExt = ResourceUtility.GetExtensionOld(innerFileKey, extensionFile);
            if (oldExt.Count > 0)
            {
                tmp = oldExt[0];
            }
            if (tmp != "*")
            {
                this.openFileFilter += "|" + drivseriesKey + "-" + driverFunctionKey + " " + this.OLD_FILTER + "(*" + tmp + ")|*" + tmp;
            }

            // 「すべて ファイル(*.*)|*.*」
            this.openFileFilter = this.openFileFilter + "|" + this.ALL_FILE_FILTER + "(*.*)|*.*";

            // ファイル名を保存する
            ds.NoFileName = FILE_TITLE_NONE + fileExt + dataFileSuffix;

            // 設定ファイルの読み込み
            if (this.readSettingFile(SETTING_FILE, ds) == false)
            {
                // 起動に失敗したら終了
                this.Close();
                // Closing from the constructor ends construction early, so the data context, the
                // data check values and the unit candidates below are never set for such a window.
                return;
            }

            // 標準ファイルを取得
            SetFile(DEFAULT_FILE);

            // SetFile(DEFAULT_FILE) must come first, because OpenDefaultFile reads its path from
            // filePath instead of taking it as an argument.
            if (false == OpenDefaultFile(ds))
            {
                // 標準ファイルがない場合
                this.Close();
                return;
            }

            // 標準ファイル読み込み後はファイル名なしとする
            SetFile("");

            // After SetFile clears the path, the standard program shows as untitled, so a plain
            // Save falls back to Save As instead of overwriting the standard file. The grid then
            // binds to the loaded rows, and addresses are renumbered from zero.
            DataContext = ds.DataGridItemList;
            refreshIndex();

            // データチェック用ユニット番号、デバイスタイプ、ファイルタイプ
            this.extCheckModelType = innerFileKey;
            // These values drive CheckInputFile, so only program data files for this series and
            // function are accepted when a file is opened through SelectFile.
            this.extCheckFunction = driverFunctionKey;
            this.extCheckFileTypes.Clear();
            // Only DAT_Program is accepted. The unit candidate strings loaded right after this
            // feed GetSettingUnit, GetCommandUnit, SetSettingUnit and SetCommandUnit.
            this.extCheckFileTypes.Add(ResourceUtility.FileType.DAT_Program);

            // コマンド・設定単位情報取得
            UpdateCommandAndSettingUnitsParameters();
        }

        /// <summary>
        /// OnInitialized
        ///</summary>
        /// <param name="e"></param>
        protected override void OnInitialized(EventArgs e)
        {
            // The three grid handlers attached here are detached in OnClosed, so the two lists
            // must stay in step.
            base.OnInitialized(e);

            programSettingDataGrid.PreviewKeyDown += programSettingDataGrid_PreviewKeyDown;
            programSettingDataGrid.PreparingCellForEdit += programSettingDataGrid_PreparingCellForEdit;
            programSettingDataGrid.CellEditEnding += programSettingDataGrid_CellEditEnding;

            // ウィンドウ情報を登録する
            WindowManager.Instance.AddManagedWindow(WindowManager.Types.ProgramSetting, new WindowStatus(this), out serialNumber_);
        }
        #endregion コンストラクタ

        #region WindowBase抽象メソッド実装

        /// <summary>
        /// DataSetのインスタンス生成
        ///</summary>
        protected override DataSet CreateDataSetInstance()
        {
            // Called by the base window to create Data. Every cast of Data to
            // ProgramSettingDataSet in this class relies on this instance type.
            return new ProgramSettingDataSet();
        }

        /// <summary>
        /// DataSetを生成時の初期化
        ///</summary>
        ///<param name="data">更新対象のデータセット</param>
        protected override void InitializeDataSet(DataSet data)
        {
            ((ProgramSettingDataSet)data).IsDirty = false;

            // Each global unit value is taken only when its key holds a non-empty string.
            // Otherwise the field keeps its initializer, so settingUnit stays blank and
            // orgSettingUnit stays -1.
            if (!GetGlobalKeyValue(GlobalVariableSet.GlobalKeys.settingUnitCandidate).Equals(""))
            {
                settingUnit = GetGlobalKeyValue(GlobalVariableSet.GlobalKeys.settingUnitCandidate);
            }
            if (!GetGlobalKeyValue(GlobalVariableSet.GlobalKeys.settingUnitCandidateValue).Equals(""))
            {
                // A non-numeric value leaves orgSettingUnit at 0, because int.TryParse writes 0 to
                // its out argument on failure.
                int.TryParse(GetGlobalKeyValue(GlobalVariableSet.GlobalKeys.settingUnitCandidateValue), out orgSettingUnit);
            }
            // A missing or non-numeric command unit falls back to 1, so values are then stored
            // unscaled.
            if (!double.TryParse(GetGlobalKeyValue(GlobalVariableSet.GlobalKeys.commandUnit), out commandUnit))
            {
                commandUnit = 1;
            }
            if (!GetGlobalKeyValue(GlobalVariableSet.GlobalKeys.masterSettingUnit).Equals(""))
            {
                masterSettingUnit = GetGlobalKeyValue(GlobalVariableSet.GlobalKeys.masterSettingUnit);
            }
            if (!GetGlobalKeyValue(GlobalVariableSet.GlobalKeys.masterSettingUnitCandidateValue).Equals(""))
            {
                int.TryParse(GetGlobalKeyValue(GlobalVariableSet.GlobalKeys.masterSettingUnitCandidateValue), out orgMasterSettingUnit);
            }
            // The same fallback to 1 applies to the master command unit.
            if (!double.TryParse(GetGlobalKeyValue(GlobalVariableSet.GlobalKeys.masterCommandUnit), out masterCommandUnit))
            {
                masterCommandUnit = 1;
            }
        }

        /// <summary>
        /// 各オブジェクトプロパティ値変更時イベント
        ///</summary>
        ///<param name="data">更新対象のデータセット</param>
        ///<param name="chgVar">画面で変更されたデバイス情報</param>
        protected override void OnDataChanged(DataSet data, object chgVar)
        {

        }

        /// <summary>
        ///画面で入力が行われた際のパラメータの整合性チェック処理イベント
        ///</summary>
        ///<param name="data">更新対象のデータセット</param>
        ///<param name="chgCtrl">画面で変更のあったコントロール</param>
        protected override void OnControlChanged(DataSet data, Control chgCtrl)
        {

        }

        /// <summary>
        /// 拡張子文字列キー取得
        ///</summary>
        protected override string getExtWindowKey()
        {
            // Key that the base window uses to look up the extension text for this window.
            return "extCharForProgram";
        }

        /// <summary>
        /// ウィンドウのVis取得
        ///</summary>
        protected override Uri CtrlVisibilityFile
        {
            get
            {
                // Relative URI of the visibility file that decides which controls of this window
                // are shown.
                return new Uri(VISIBILITY_FILE, UriKind.Relative);
            }
        }


        /// <summary>
        /// 機能タイプ取得
        ///</summary>
        protected override ResourceUtility.Function getFunction()
        {
            return ResourceUtility.Function.ALL;
        }

        /// <summary>
        /// ファイルタイプ取得
        ///</summary>
        protected override ResourceUtility.FileType getFileTypeVIS()
        {
            // Selects the visibility resource type for the program editor.
            return ResourceUtility.FileType.VIS_EditProgram;
        }
        
        /// <summary>
        /// ウィンドウ種別取得
        ///</summary>
        protected override WindowManager.Types WindowType()
        {
            // Identifies this window type to the base class and to WindowManager.
            return WindowManager.Types.ProgramSetting;
        }
        #endregion WindowBase抽象メソッド実装

        #region パブリックメソッド

        /// <summary>
        /// ファイル選択ダイアログを表示し、ファイルパスを返却する
        ///</summary>
        /// <returns>ファイルパス  キャンセル時はnull</returns>
        public string SelectFile()
        {

            // Returns null when the dialog is cancelled or when CheckInputFile rejects the chosen
            // file. The remembered directory is updated only on success.
            string filePath = null;
            string selectFileName = "";
            string selectFileDir = "";

            System.Windows.Forms.OpenFileDialog ofd = new System.Windows.Forms.OpenFileDialog();
            // The dialog starts in the directory recorded by the last successful open or save,
            // read from the currentdirectory setting.
            ofd.InitialDirectory = Settings.GetValue("currentdirectory").ToString();
            ofd.FileName = "";
            ofd.DefaultExt = fileExt;
            ofd.Filter = openFileFilter;
            ofd.RestoreDirectory = true;

            if (System.Windows.Forms.DialogResult.OK == showFileDialog(ofd) &&
                CheckInputFile(ofd.FileName))
            {
                filePath = ofd.FileName;

                selectFileName = Path.GetFileName(filePath);
                // The directory is found by removing the file name text from the full path, so
                // C:\work\a.prg gives C:\work\ with the trailing separator kept.
                selectFileDir = filePath.Replace(selectFileName, "");

                Settings.SetValue("currentdirectory", selectFileDir, true);
            }

            return filePath;
        }

        /// <summary>
        /// ファイルのチェックを行う
        ///</summary>
        /// <param name="filePath">チェック対象のファイルパス</param>
        public override bool CheckInputFile(string filePath)
        {
            // Delegates to the base check with this window's series, function and file type list,
            // the common dialog title and the message key for a non-program file. The final false
            // is passed through unchanged.
            return base.CheckInputFile(filePath,
                                       extCheckModelType,
                                       extCheckFunction,
                                       extCheckFileTypes,
                                       VPH_COMMON_DIALOGTITLE,
                                       "commonNonProgramFileError",
                                       false);
        }

        /// <summary>
        /// パスを設定する
        ///</summary>
        /// <param name="path">ファイルパス</param>
        public void SetFile(string path)
        {
            // filePath decides whether Save overwrites a file. An empty path means untitled, and
            // the title then shows the untitled name with the extension and suffix.
            filePath = path;

            if (!String.IsNullOrEmpty(filePath))
            {
                fileName = System.IO.Path.GetFileName(path);
            }
            else
            {
                // ファイル名なしの名称を設定
                fileName = GetFileNameWithExtention(FILE_TITLE_NONE);
            }

            //現在のfileName情報をウィンドウに表示する
            this.Title = WINDOW_TITLE + this.fileName;
        }

        /// <summary>
        /// ファイルを開く
        ///</summary>
        public bool OpenFile()
        {
            var prgDs = this.Data as ProgramSettingDataSet;
            // Uses filePath, so SetFile must be called first, as the open and drop handlers do.
            return this.OpenProgramFile(prgDs);
        }

        /// <summary>
        /// プログラムファイートを開く
        ///</summary>
        public bool OpenProgramFile(ProgramSettingDataSet prgDs, bool inIsCompare = false)
        {
            // Reads the file at filePath as XML and finds its format version. Unit settings are
            // taken from device_info when the version check allows it, and the command nodes are
            // then passed to the node-list overload. A file that is not XML is retried in the
            // older CSV form.
            bool retVal = true;
            string fileVersion = "";

            // Rows are cleared before loading, so a failed load leaves an empty program instead of
            // the previous one.
            prgDs.DataGridItemList.Clear();
            XmlNodeList nodelist = null;
            try
            {
                var xmlDoc = new XmlDocument();
                // A null XmlResolver keeps XmlDocument from fetching external DTDs or entities
                // while it loads.
                xmlDoc.XmlResolver = null;
                xmlDoc.Load(filePath);
                var ver = xmlDoc.GetElementsByTagName("software_info");
                // A file without software_info is treated as the oldest version, 0.0.0.8. When
                // there are several such elements the last one decides, and one without a version
                // attribute also counts as 0.0.0.8.
                if (ver.Count == 0)
                {
                    fileVersion = FILE_VERSION_01;
                }
                else
                {
                    foreach (XmlElement item in ver)
                    {
                        if (item.HasAttribute("version") == true)
                        {
                            fileVersion = LanguageXmlSettings.getTranslatedValue(item.Attributes["version"]);
                        }
                        else
                        {
                            fileVersion = FILE_VERSION_01;
                        }
                    }
                }
                if (SoftManage.VersionCheck(fileVersion, FILE_VERSION_04) != 1)
                {
                    //ファイルの取得
                    var fileInfo = xmlDoc.GetElementsByTagName("device_info");
                    foreach (XmlElement file in fileInfo)
                    {
                        XmlAttributeCollection attr = file.Attributes;

                        //ファイルから指令単位取得
                        foreach (XmlAttribute xmlattr in attr)
                        {
                            switch (xmlattr.Name)
                            {
                                case "commandUnit":
                                    string value = LanguageXmlSettings.getTranslatedValue(xmlattr);
                                    // Double.Parse throws FormatException on non-numeric text.
                                    // That exception is not an XmlException, so it leaves this
                                    // method instead of starting the CSV fallback.
                                    this.commandUnit = Double.Parse(value);
                                    break;
                                case "settingUnit":
                                    string settingValue = LanguageXmlSettings.getTranslatedValue(xmlattr);
                                    int index = 0;
                                    // P161 at start position 2 is the setting unit parameter, as
                                    // in UpdateCommandAndSettingUnitsParameters. index becomes -1
                                    // when the stored value is not one of the listed candidates.
                                    this.settingUnit = this.GetParameterCandidateCap("P161", (settingValue), out index, "2");
                                    this.orgSettingUnit = index;
                                    break;
                            }
                        }
                    }
                }
                nodelist = xmlDoc.GetElementsByTagName("command");
                // Argument values are converted with the units just read, so device_info has to be
                // handled before the command nodes.
                retVal = this.OpenProgramFile(prgDs, nodelist, fileVersion, false, inIsCompare);
                this.SetFile(this.filePath);
                // A program that has just been loaded counts as unedited, and the title shows the
                // loaded file.
                prgDs.IsDirty = false;
            }
            catch (XmlException)
            {
                // Any XML parse failure falls back to the older comma-separated form. Only when
                // that also fails is the non-program message shown together with the path.
                retVal = this.SetOldFileToDataSet(this.filePath);
                if (retVal == false)
                {
                    System.Windows.MessageBox.Show(LanguageXmlSettings.getValue("commonNonProgramFileError") + this.filePath, this.DIALOG_TITLE, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Exclamation);
                }
            }

            return retVal;

        }

        /// <summary>
        /// プログラムファイートを開く
        ///</summary>
        public bool OpenDefaultFile(ProgramSettingDataSet prgDs, bool inIsCompare = false)
        {
            // Loads the standard program through XmlDocuments.GetXmlDocument without reading
            // version or unit information. fileVersion stays empty and isStdFile is true, which
            // makes GetArgumentNodeInfo parse every value as an integer device value.
            bool retVal = true;

            // While this flag is set, GetCommandNodeInfo leaves each row's explanation empty, so
            // remarks in the standard file are not shown. The flag is cleared before the method
            // returns.
            this.isOpeningDefaultFile = true;
            string fileVersion = "";

            prgDs.DataGridItemList.Clear();
            XmlNodeList nodelist = null;
            try
            {
                XmlDocument xmlDoc = XmlDocuments.GetXmlDocument(this.filePath);

                nodelist = xmlDoc.GetElementsByTagName("command");
                retVal = this.OpenProgramFile(prgDs, nodelist, fileVersion, true, inIsCompare);
                this.SetFile(this.filePath);
                prgDs.IsDirty = false;
            }
            catch (XmlException)
            {
                // Same CSV fallback as for user files, but here a failure shows no message.
                retVal = this.SetOldFileToDataSet(this.filePath);
            }

            this.isOpeningDefaultFile = false;

            return retVal;

        }

        /// <summary>
        /// プログラム比較ウィンドウを表示する
        ///</summary>
        public void CompareFile()
        {
            // Opens a modal compare window. Unlike compareButton_Click it does not add the window
            // to compareWindows, because ShowDialog returns only after that window has closed.
            ProgramSettingDataSet prgDs = this.Data as ProgramSettingDataSet;
            prgDs.Title = System.IO.Path.GetFileName(this.filePath);

            var initInfo = CreateCompareWindowInitInfo();

            CompareWindow cmp_win = new CompareWindow(this.connection_, initInfo);

            cmp_win.ShowDialog();
        }

        /// <summary>
        /// DataSetを返却する
        ///</summary>
        public DataSet GetDataSet()
        {
            return this.Data;
        }

        /// <summary>
        /// DataSetを設定する
        ///</summary>
        public void SetDataSet(DataSet dataSet)
        {
            // Replaces the row list and the command catalog of this window's data set with those
            // of the given set. Other properties, such as the dirty flag, are not touched.
            var postWin = this.Data as ProgramSettingDataSet;
            var ds = dataSet as ProgramSettingDataSet;
            postWin.DataGridItemList = ds.DataGridItemList;
            postWin.DataGridCommandList = ds.DataGridCommandList;
        }


        #endregion パブリックメソッド

        #region プライベートメソッド

        #region XML、動作関係メソッド

        /// <summary>
        /// 標準プログラムファイル情報を読み込む
        ///</summary>
        /// <param name="path">ファイルパス</param>
        /// <param name="prgDs">データセット</param>
        public bool readSettingFile(string path, ProgramSettingDataSet prgDs)
        {
            // Builds the command catalog in DataGridCommandList from every command element of the
            // setting file, then gives each catalog entry the candidate lists used by the command
            // combo box. It returns false only when a command lacks a required item (error level
            // 2). Error level 1 only shows a warning.
            bool fileNormal = true;

            // ログ出力オブジェクト取得
            DataEditSoftLog logger = DataEditSoftLog.Instance;

            XmlDocument xmlDoc = XmlDocuments.GetXmlDocument(path);

            int refMax = 0;
            int refMin = 0;
            int error = 0;

            //  画面表示用アイテム
            prgDs.DataGridCommandList = new ObservableCollection<ProgramSettingDataSet.CommandDataGridItem>();
            {
                // The root element's ref_max and ref_min set the reference range of every catalog
                // entry. A missing or empty attribute takes 99 or 0. A non-integer attribute also
                // takes the default but raises the error level to 1.
                XmlElement rootNode = xmlDoc.DocumentElement;
                int tmpMaxError = 0;
                int tmpMinError = 0;

                // refの最大値最小値
                refMax = this.CheckOptionIntegerAttribute(rootNode, "ref_max", 99, out tmpMaxError);
                refMin = this.CheckOptionIntegerAttribute(rootNode, "ref_min", 0, out tmpMinError);
                if ((tmpMaxError == 1) || (tmpMinError == 1))
                {
                    // 数値化に失敗
                    error = 1;
                }
            }

            foreach (XmlElement cmdNode in xmlDoc.GetElementsByTagName("command"))
            {
                if (cmdNode.Name == "command")
                {
                    ProgramSettingDataSet.CommandDataGridItem item = new ProgramSettingDataSet.CommandDataGridItem();
                    item.MasterRefMax = refMax;
                    item.MasterRefMin = refMin;
                    item.SetCommandDataGridItem(cmdNode);
                    // The highest error level across all entries is kept, so a single level-1
                    // entry is enough to show the warning after the loop.
                    if (error < item.ErrorLevel)
                    {
                        error = item.ErrorLevel;
                    }
                    // Level 2 stops at once with a message and leaves the catalog partly built.
                    // The constructor then closes the window.
                    if (item.ErrorLevel == 2)
                    {
                        MessageBox.Show(this.MESSAGE_NO_REQUIRED_ITEM,
                                        this.DIALOG_TITLE,
                                        MessageBoxButton.OK,
                                        MessageBoxImage.Hand);
                        return false;
                    }
                    // Here CommandAddress is the entry's position in the catalog, so the third
                    // command element gets 2.
                    item.CommandAddress = prgDs.DataGridCommandList.Count;
                    prgDs.DataGridCommandList.Add(item);
                }
            }

            if (error == 1)
            {
                MessageBox.Show(MESSAGE_SETTING_DATA_ERROR,
                                DIALOG_TITLE,
                                MessageBoxButton.OK,
                                MessageBoxImage.Hand);
            }

            List<string> candidateValues = new List<string>();
            List<string> candidates = new List<string>();
            List<bool> candidateVisibilities = new List<bool>();

            // プログラム表示用指令文字列と指令値配列作成
            if (Settings.GetValue("selectOrder").ToString() == "1")
            {
                //名前順に並べる場合
                for (int i = 0; i < prgDs.DataGridCommandList.Count; i++)
                {
                    // When sorted by name, each name is inserted before the first existing name
                    // that compares equal or greater, so the order MOV, ABS, NOP becomes ABS, MOV,
                    // NOP.
                    int insIndex = 0;
                    for (; insIndex < candidateValues.Count; insIndex++)
                    {
                        if (candidateValues[insIndex].CompareTo(prgDs.DataGridCommandList[i].Name) >= 0)
                        {
                            break;
                        }
                    }
                    // All three lists are inserted at the same position, so a caption, its command
                    // number and its visibility stay aligned by index.
                    candidateValues.Insert(insIndex, prgDs.DataGridCommandList[i].Name);
                    candidates.Insert(insIndex, prgDs.DataGridCommandList[i].CommandNo.ToString());
                    candidateVisibilities.Insert(insIndex, prgDs.DataGridCommandList[i].Visibility);
                }
            }
            else
            {
                //オーダー順を使う場合
                foreach (ProgramSettingDataSet.CommandDataGridItem item in prgDs.DataGridCommandList.OrderBy(item => item.Index).ToList())
                {
                    // Otherwise the catalog's Index order is used. OrderBy is stable, so entries
                    // with equal Index keep their order from the file.
                    candidateValues.Add(item.Name);
                    candidates.Add(item.CommandNo.ToString());
                    candidateVisibilities.Add(item.Visibility);
                }
            }

            foreach (ProgramSettingDataSet.CommandDataGridItem item in prgDs.DataGridCommandList)
            {
                // Every entry receives the same candidate lists. MakeCandidateDictionary runs
                // after Candidate and CandidateValue are set, because UpdateProgramComboSelectText
                // later reads the resulting CandidateDictionary.
                item.Candidate = candidateValues;
                item.CandidateValue = candidates;
                item.MakeCandidateDictionary();
                item.CandidateVisibility = candidateVisibilities;
            }
            return fileNormal;
        }

        /// <summary>
        /// 指令属性idの整数化
        /// </summary>
        /// <param name="node">解析対象ノード</param>
        /// <param name="attrName">属性名</param>
        /// <param name="defaultVal">未定義時の値</param>
        /// <param name="errorLevel">エラーレベル</param>
        /// <returns>属性値の整数化の値</returns>
        private int CheckOptionIntegerAttribute(XmlElement node, string attrName, int defaultVal, out int errorLevel)
        {
            // Error level 0 covers a valid integer, an empty attribute and a missing attribute.
            // Only non-integer text such as abc gives level 1, and defaultVal is returned in that
            // case too.
            int retVal = 0;
            errorLevel = 0;
            if (node.HasAttribute(attrName))
            {
                string attribute = LanguageXmlSettings.getTranslatedValue(node.Attributes[attrName]);
                if (int.TryParse(attribute, out retVal))
                {
                    // 整数に変換できた場合
                    errorLevel = 0;
                }
                else if (attribute == "")
                {
                    // 空の属性値ならデフォルト値を採用
                    retVal = defaultVal;
                }
                else
                {
                    // 属性が指定されていても変換不能ならデフォルト値を採用する
                    retVal = defaultVal;
                    errorLevel = 1;
                }
            }
            else
            {
                // 属性がないならデフォルト値を採用
                retVal = defaultVal;
            }

            return retVal;
        }

        #endregion XML、動作関係メソッド

        #region mainmenu-------------------------------

        /// <summary>
        /// 新規作成ボタン
        ///</summary>
        private void newFileButton_Click(object sender, RoutedEventArgs e)
        {
            // 新規作成
            var newWin = new ProgramSettingWindow();
            // A new window runs the full constructor, so it starts with the standard program as an
            // untitled file.
            newWin.Show();
        }

        /// <summary>
        /// ファイルを開く
        ///</summary>
        private void openFileButton_Click(object sender, RoutedEventArgs e)
        {
            // 新規作成
            ProgramSettingWindow newWin = new ProgramSettingWindow();

            // ファイルの選択
            var sFilePath = newWin.SelectFile();

            // The file is opened in a fresh window, so the current window keeps its program.
            // SelectFile runs the dialog and the file check of that new window.
            if (!String.IsNullOrEmpty(sFilePath))
            {
                newWin.SetFile(sFilePath);
                // SetFile must come before OpenFile because OpenFile reads filePath. The path is
                // set again after loading so that the title shows the opened file.
                if (newWin.OpenFile())
                {
                    newWin.SetFile(sFilePath);
                    newWin.Show();
                }
                else
                {
                    MessageBox.Show(this.ERROR_READ_XML, this.DIALOG_TITLE, MessageBoxButton.OK, MessageBoxImage.Hand);
                }
            }

            // A window that was never shown, because of a cancel, a rejected file or a failed
            // load, is closed so that it does not stay alive hidden.
            if (newWin.IsVisible == false)
            {
                newWin.Close();
            }
        }

        /// <summary>
        /// 外部からのファイルドロップ時の処理
        ///</summary>
        /// <param name="file">ドロップされたファイルのパス</param>
        protected override void OnDropFile(string file)
        {
            // Follows the same flow as opening through the dialog, except that the dropped path is
            // used as given, without the CheckInputFile call made in SelectFile.
            ProgramSettingWindow newWin = new ProgramSettingWindow();
            if (!String.IsNullOrEmpty(file))
            {
                newWin.SetFile(file);

                if (newWin.OpenFile())
                {
                    newWin.SetFile(file);
                    newWin.Show();
                }
                else
                {
                    MessageBox.Show(this.ERROR_READ_XML, this.DIALOG_TITLE, MessageBoxButton.OK, MessageBoxImage.Hand);
                }
            }

            if (newWin.IsVisible == false)
            {
                newWin.Close();
            }
        }

        /// <summary>
        /// 上書き保存ボタン
        ///</summary>
        private void saveButton_Click(object sender, RoutedEventArgs e)
        {
            // Overwrites only when a path is set and ResourceUtility allows overwriting that file
            // as program data. Otherwise this behaves as Save As.
            var prgDs = this.Data as ProgramSettingDataSet;

            // セーブできなければ、名前をつけて保存する。
            if (!String.IsNullOrEmpty(filePath) &&
                ResourceUtility.IsOverwriteEnable(filePath, ResourceUtility.FileType.DAT_Program.ToString(), false))
            {
                // Overwriting needs OK on the confirmation box. Cancel leaves both the file and
                // the dirty flag untouched.
                if (MessageBox.Show(this.SAVE_MESSAGE, this.DIALOG_TITLE, MessageBoxButton.OKCancel, MessageBoxImage.Question) == MessageBoxResult.OK)
                {
                    //  ファイル保存。保存できた時は、新規フラグ落とす。
                    if (this.saveProgramFile(this.filePath) == true)
                    {
                        prgDs.IsDirty = false;
                        SetFile(filePath);
                    }
                }
            }
            else
            {
                // 名前をつけて保存
                string filename = selectSaveFile();

                // selectSaveFile returns an empty string when the dialog is cancelled.
                if (!filename.Equals(BLANK))
                {
                    // Save As clears the dirty flag and changes the title only after a successful
                    // write. A failed write shows a message.
                    if (this.saveProgramFile(filename) == true)
                    {
                        prgDs.IsDirty = false;
                        SetFile(filename);
                    }
                }
            }
        }

        /// <summary>
        /// 名前を付けて保存ボタン
        ///</summary>
        private void saveAsButton_Click(object sender, RoutedEventArgs e)
        {
            // Always asks for a name, starting from the current file name. The rest matches the
            // Save As branch of saveButton_Click.
            ProgramSettingDataSet prgDs = this.Data as ProgramSettingDataSet;
            string fileName = BLANK;
            fileName = selectSaveFile();

            if (fileName != BLANK)
            {
                if (this.saveProgramFile(fileName) == true)
                {
                    prgDs.IsDirty = false;
                    SetFile(fileName);
                }
            }
        }

        /// <summary>
        /// 印刷ボタン
        ///</summary>
        private void printButton_Click(object sender, RoutedEventArgs e)
        {
            // IsSelected is first cleared on every row and then set for the rows selected in the
            // grid, so the printer can tell which rows the user picked.
            ProgramSettingDataSet prgDs = this.Data as ProgramSettingDataSet;

            // 全ての選択を無効にする
            foreach (ProgramSettingDataSet.CommandDataGridItem item in prgDs.DataGridItemList)
            {
                item.IsSelected = false;
            }

            foreach (object obj in this.programSettingDataGrid.SelectedItems)
            {
                ((ProgramSettingDataSet.CommandDataGridItem)obj).IsSelected = true;
            }

            prgDs.Title = "";
            string lastWriteTime = "";

            // The title and last-write time are printed only for a saved, unedited file other than
            // SETTING_FILE. An untitled or edited program prints without them.
            if (filePath != "" && prgDs.IsDirty == false)
            {
                // 名前がつけられておらず、セーブを行っていない場合のみ、印刷にタイトルとファイル名を挿入しない
                if (filePath == SETTING_FILE)
                {
                    prgDs.Title = "";
                    lastWriteTime = "";
                }
                else
                {
                    prgDs.Title = System.IO.Path.GetFileName(filePath);
                    lastWriteTime = System.IO.File.GetLastWriteTime(filePath).ToString();
                }
            }
            else
            {
                prgDs.Title = "";
                lastWriteTime = "";
            }


            // チェックされているかどうかチェック
            int checkNum = 0;
            for (int i = 0; i < prgDs.DataGridItemList.Count; i++)
            {
                if (prgDs.DataGridItemList[i].IsSelected == true)
                {
                    checkNum = 1;
                    break;
                }
            }

            // When any row is selected, the user chooses between whole-area printing (third
            // Printer argument true) and the other mode. Closing that dialog without OK cancels
            // printing. With no selected row, the whole program is printed.
            if (checkNum == 1)
            {
                // 選択していた場合、選択部分を強調印刷するか全体か分岐
                PrinterModeSelectionWindow printWin = new PrinterModeSelectionWindow();
                bool? result = printWin.ShowDialog();

                if (result == true)
                {
                    if (printWin.RadioButtonAllAreaIsChecked() == true)
                    {
                        Printer printer = new Printer(prgDs, lastWriteTime, true);
                        printer.PrintOut();
                    }
                    else
                    {
                        Printer printer = new Printer(prgDs, lastWriteTime, false);
                        printer.PrintOut();
                    }
                }
                else
                {
                    return;
                }
            }
            else
            {
                // 全体印刷
                Printer printer = new Printer(prgDs, lastWriteTime, true);
                printer.PrintOut();
            }

        }

        /// <summary>
        /// プログラム比較ボタン
        ///</summary>
        private void compareButton_Click(object sender, RoutedEventArgs e)
        {
            // Only one compare window is kept, so a second click activates the open one.
            // prgDs.Title passes the displayed file name, including the untitled name, to the
            // compare window.
            ProgramSettingDataSet prgDs = this.Data as ProgramSettingDataSet;
            prgDs.Title = this.fileName;

            if (this.compareWindows.Count > 0)
            {
                // 比較ウィンドウが開かれていたら、1つだけ開くようにする。
                this.compareWindows[0].Activate();
                return;
            }

            var initInfo = CreateCompareWindowInitInfo();

            CompareWindow cmp_win = new CompareWindow(this.connection_, initInfo);
            this.compareWindows.Add(cmp_win);

            // 比較後のイベントを追加する
            cmp_win.Closed += this.cmp_Closed;

            cmp_win.Show();
        }

        /// <summary>
        /// 比較ウィンドウを閉じる時のイベント
        ///</summary>
        private void cmp_Closed(object sender, EventArgs e)
        {
            // Removing the closed window releases both the one-window limit in compareButton_Click
            // and the close guard in WindowBase_Closing.
            CompareWindow win = sender as CompareWindow;
            if ((win != null) && (this.compareWindows.Contains(win)))
            {
                this.compareWindows.Remove(win);
            }
        }

        /// <summary>
        /// 行挿入ボタン
        ///</summary>
        private void insertRowButton_Click(object sender, RoutedEventArgs e)
        {
            this.InsertToDataGrid();
        }

        /// <summary>
        /// 右クリック・挿入
        ///</summary>
        private void contextInsert_Click(object sender, RoutedEventArgs e)
        {
            this.InsertToDataGrid();
            //カレントがnullでなければアプリケーション操作によるInsert時にセルが更新ロックされないようにする
            if ((this.programSettingDataGrid.SelectedItem != null) && (this.programSettingDataGrid.CurrentColumn != null))
            {
                this.programSettingDataGrid.CurrentCell = new DataGridCellInfo(this.programSettingDataGrid.SelectedItem, this.programSettingDataGrid.CurrentColumn);
            }
        }

        /// <summary>
        /// データグリッドへ行挿入を行う
        ///</summary>
        private void InsertToDataGrid()
        {
            // Keeps the program at PROGRAM_MAX_ROW rows. A row can be inserted only while the last
            // row, index 255, is NOP; that row is removed and the new one goes in at the selected
            // index. Nothing happens when no row is selected.
            var prgDs = this.Data as ProgramSettingDataSet;
            // 選択されている行番号を取得
            int index = this.programSettingDataGrid.SelectedIndex;
            var nowPos = this.programSettingDataGrid.SelectedItem as ProgramSettingDataSet.CommandDataGridItem;
            if (index >= 0)
            {
                // 最大行にNOP指令がセットされていたとき
                if (prgDs.DataGridItemList[PROGRAM_MAX_ROW - 1].Name == "NOP")
                {
                    // Editing is cancelled first so that an open editor does not commit into a row
                    // that is about to move.
                    this.programSettingDataGrid.CancelEdit();
                    if (nowPos != null)
                    {
                        nowPos.IsEditing = false;
                    }

                    prgDs.DataGridItemList.RemoveAt(PROGRAM_MAX_ROW - 1);
                    // insertRow adds a copy of catalog entry 0 and renumbers the addresses before
                    // the jump targets are shifted, so checkJumpCommandOnInsert works on the new
                    // layout.
                    this.insertRow(index);
                    checkJumpCommandOnInsert(index);

                    //カレントがnullでなければアプリケーション操作によるInsert時にセルが更新ロックされないようにする
                    if ((this.programSettingDataGrid.CurrentColumn != null) && (this.programSettingDataGrid.IsFocused == true))
                    {
                        this.programSettingDataGrid.CurrentCell = new DataGridCellInfo(this.programSettingDataGrid.SelectedItem, this.programSettingDataGrid.CurrentColumn);
                    }
                }
                else
                {
                    // A last row that is not NOP would be lost, so the insert is refused with a
                    // warning.
                    MessageBox.Show(this.LAST_ROW_WARNNING, this.DIALOG_TITLE, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                }
            }
        }

        /// <summary>
        /// 行挿入処理
        ///</summary>
        /// <param name="selectedIndex"></param>
        private void insertRow(int selectedIndex)
        {
            // The inserted row is a fresh copy of DataGridCommandList[0] with handlers attached,
            // and it becomes the selected row. The caller has already removed the last row, so the
            // row count stays fixed.
            ProgramSettingDataSet prgDs = this.Data as ProgramSettingDataSet;
            this.addProgram(selectedIndex, 0, false, prgDs);
            prgDs.IsDirty = true;

            // 行を選択する
            programSettingDataGrid.SelectedIndex = selectedIndex;

            // 再描画を行う
            this.refreshIndex();
        }

        /// <summary>
        /// 行削除ボタン
        ///</summary>
        private void deleteRowButton_Click(object sender, RoutedEventArgs e)
        {
            this.DeleteFromDataGrid();
        }

        /// <summary>
        /// 右クリック・削除
        ///</summary>
        private void contextDelete_Click(object sender, RoutedEventArgs e)
        {
            //Delete
            this.DeleteFromDataGrid();
            //カレントがnullでなければアプリケーション操作によるDelete時にセルが更新ロックされないようにする
            if ((this.programSettingDataGrid.SelectedItem != null) && (this.programSettingDataGrid.CurrentColumn != null))
            {
                this.programSettingDataGrid.CurrentCell = new DataGridCellInfo(this.programSettingDataGrid.SelectedItem, this.programSettingDataGrid.CurrentColumn);
            }
        }

        /// <summary>
        /// データグリッドより選択行削除を行う
        ///</summary>
        private void DeleteFromDataGrid()
        {
            // Deletes the selected row, shifts jump targets, then appends a copy of catalog entry
            // 0 at the end, so a program of 256 rows still has 256 afterwards.
            ProgramSettingDataSet prgDs = this.Data as ProgramSettingDataSet;
            var nowPos = this.programSettingDataGrid.SelectedItem as ProgramSettingDataSet.CommandDataGridItem;

            // 選択されている行番号を取得
            int index = programSettingDataGrid.SelectedIndex;
            if (index >= 0)
            {
                this.programSettingDataGrid.CancelEdit();
                if (nowPos != null)
                {
                    nowPos.IsEditing = false;
                }

                this.deleteRow(index);
                checkJumpCommandOnDelete(index);

                // 最終行に[--NOP--]を挿入
                this.addProgram(prgDs.DataGridItemList.Count, 0, false, prgDs);

                // Reselecting the same index moves the selection to the row that followed the
                // deleted one.
                programSettingDataGrid.SelectedIndex = index;
                //カレントがnullでなければアプリケーション操作によるDelete時にセルが更新ロックされないようにする
                if ((this.programSettingDataGrid.CurrentColumn != null) && (this.programSettingDataGrid.IsFocused == true))
                {
                    this.programSettingDataGrid.CurrentCell = new DataGridCellInfo(this.programSettingDataGrid.SelectedItem, this.programSettingDataGrid.CurrentColumn);
                }

                this.refreshIndex();
            }
        }

        /// <summary>
        /// 行削除処理
        ///</summary>
        /// <param name="selectedIndex"></param>
        private void deleteRow(int selectedIndex)
        {
            // Negative indexes are ignored. Addresses are renumbered at once, so later jump checks
            // and paste steps see the shifted positions.
            if (selectedIndex >= 0)
            {
                ProgramSettingDataSet prgDs = this.Data as ProgramSettingDataSet;
                prgDs.DataGridItemList.RemoveAt(selectedIndex);
                this.refreshIndex();

                prgDs.IsDirty = true;
            }
        }

        /// <summary>
        /// Write To Device ボタン
        ///</summary>
        private void writeToDeviceButton_Click(object sender, RoutedEventArgs e)
        {
            // プログラム書き込みのSend制限
            string result = ExclusiveCheck(0);
            // The steps run in order: exclusive check, blocking the safety status, USB check, a
            // GSEL check on older firmware, a unit match check, user confirmation, the transfer,
            // and saving the file name to the device. The safety status is released after the USB
            // block.
            if (!string.IsNullOrEmpty(result))
            {
                MessageBox.Show(result, DIALOG_TITLE, MessageBoxButton.OK, MessageBoxImage.Hand);
                return;
            }

            SetCommunicationState();
            var prgDataSet = this.Data;
            bool isDoWrite = true;

            if (usbReOpen() == true)
            {
                try
                {
                    int nowVersion = checkSoftwareVersion();
                    // checkSoftwareVersion returns -1 when USB is not open. Only a value from 0 to
                    // 199 triggers the GSEL check, which blocks the write when a GSEL row selects
                    // GSEL2 or GSEL3.
                    if ((0 <= nowVersion && nowVersion <= 199) && isDoWrite == true)
                    {
                        if (checkGselCommand() == false)
                        {
                            isDoWrite = false;
                        }
                    }

                    // 指令単位・設定単位の値を取得
                    int settingUnitValue, commandUnitValue;
                    // The current unit register is split into a setting unit value and a command
                    // unit value. Each is turned into its caption and compared with this program's
                    // units, and the raw register value is kept to be written as the program unit.
                    int unitValue = GetCurrentUnit(out settingUnitValue, out commandUnitValue);
                    string tmpSettingUnit = GetSettingUnit(settingUnitValue);
                    string tmpCommandUnit = GetCommandUnit(commandUnitValue);

                    //指令単位・設定単位をチェック
                    if (UnitUtility.CompareUnits(tmpSettingUnit, tmpCommandUnit,
                            settingUnit, UnitUtility.ConvertPrecisionToString(commandUnit)) == false)
                    {
                        // A unit mismatch shows a warning and cancels the write without changing
                        // any unit.
                        ShowTaskModalMessage(this.COMMON_UNIT_UNMATCH_MESSAGE, this.DIALOG_TITLE, 0x0030);
                        isDoWrite = false;
                    }

                    // 書き込み確認
                    if (isDoWrite == true)
                    {
                        // The transfer runs only when ShowTaskModalMessage returns 1, the OK
                        // result. Any other answer skips it.
                        if (1 == ShowTaskModalMessage(WRITE_TO_DEVICE, DIALOG_TITLE, 0x0021))
                        {
                            WriteToDevice(this, unitValue);
                            // After writing, the program's setting unit index is set to the
                            // device's current setting unit.
                            orgSettingUnit = GetUnitIndex(settingUnitValue);
                            SaveProgramNameToDevice();
                        }
                    }
                }
                catch (UsbException)
                {
                    //デバイスとの通信に失敗した時、エラーダイアログを出す
                    MessageBoxW(IntPtr.Zero, USB_ACCESS_ERROR, DIALOG_TITLE, 0x2010);
                }
            }

            // Restores the safety status, so other transfers and closing this window are allowed
            // again.
            ReleaseCommunicationState();
        }
        #endregion mainmenu-------------------------------

        /// <summary>
        /// デバイスからファイルを読み込む
        ///</summary>
        private void readFromDeviceButton_Click(object sender, RoutedEventArgs e)
        {
            // Always asks for confirmation, because showMessage defaults to true.
            ReadFromDeviceValue(this);
        }

        /// <summary>
        /// デバイスから数値読み込みを行う
        ///</summary>
        /// <param name="win">ウィンドウ</param>
        /// <param name="showMessage">確認メッセージ表示（true：表示  false：非表示）</param>
        /// <returns>デバイスから読み込み結果（true:デバイスから読み込みが行われた false:デバイスから読み込みは行われていない）</returns>
        public bool ReadFromDeviceValue(Window win, bool showMessage = true)
        {
            // Returns true only when the device program was actually read. A blocked transfer, an
            // empty grid, a USB failure or a Cancel answer all give false.
            bool result = false;
            // プログラム読み込みのReceive制限
            string checkResult = ExclusiveCheck(1);
            if (!string.IsNullOrEmpty(checkResult))
            {
                MessageBox.Show(checkResult, DIALOG_TITLE, MessageBoxButton.OK, MessageBoxImage.Hand);
                return result;
            }

            // An empty grid has no rows to overwrite, and EncodeProgramCommand writes into
            // existing rows by index.
            if ((this.Data as ProgramSettingDataSet).DataGridItemList.Count == 0)
            {
                // データが存在しない場合
                return result = false;
            }

            SetCommunicationState();
            bool isDoWrite = true;

            if (usbReOpen() == true)
            {
                try
                {
                    if (isDoWrite == true)
                    {
                        int types = 1;
                        // With showMessage false, types stays 1 and the read goes ahead without a
                        // prompt. Otherwise 1 is the OK return of MessageBoxW.
                        if (showMessage == true)
                        {
                            types = MessageBoxW(IntPtr.Zero, READ_FROM_DEVICE, DIALOG_TITLE, 0x2021);
                        }
                        if (types == 1)
                        {
                            //現行のユニットを取得
                            int settingUnitValue, commandUnitValue;
                            // The unit stored with the device program decides how values are
                            // scaled, so settingUnit, orgSettingUnit and commandUnit are replaced
                            // before ReadFromDevice converts any value. A command unit that does
                            // not parse becomes 1.
                            GetProgramUnit(out settingUnitValue, out commandUnitValue);
                            settingUnit = GetSettingUnit(settingUnitValue);
                            string tmp = GetCommandUnit(commandUnitValue);
                            orgSettingUnit = GetUnitIndex(settingUnitValue);

                            //ユニットの変更確認をせず、指令単位を変更する。
                            commandUnit = double.TryParse(tmp, out commandUnit) ? commandUnit : 1;
                            ReadFromDevice(win);
                            // After the rows are loaded, the program name stored on the device
                            // becomes the window title.
                            LoadProgramNameFromDevice();
                            result = true;
                        }
                    }
                }
                catch (UsbException)
                {
                    // 読み込めない場合エラーを出力
                    MessageBoxW(IntPtr.Zero, USB_ACCESS_ERROR, DIALOG_TITLE, 0x2010);
                }
            }

            ReleaseCommunicationState();
            return result;
        }

        /// <summary>
        /// Read/Write 排他チェック
        /// </summary>
        /// <param name="send_receive">0:Write 1:Read</param>
        /// <returns>"" 排他なし 文字列 排他あり</returns>
        string ExclusiveCheck(byte send_receive)
        {
            // Returns the message for a window type whose safety status is false. Checks run in a
            // fixed order and a later blocked type overwrites an earlier message, so when several
            // are blocked the bulk transfer message wins. A send_receive other than 0 or 1 returns
            // an empty string.
            string retStr = "";

            // データ転送の場合
            if (send_receive == 0)
            {
                // パラメータ設定・フリーパラメータ設定
                if (!GlobalVariableSet.GetSafetyStatus(GlobalVariableSet.WindowType.ParameterSettingWindow))
                {
                    retStr = this.PARAMETER_CANT_SEND;
                }

                // プログラム設定
                if (!GlobalVariableSet.GetSafetyStatus(GlobalVariableSet.WindowType.ProgramSettingWindow))
                {
                    retStr = this.PROGRAM_CANT_SEND;
                }

                // 間接データ設定
                if (!GlobalVariableSet.GetSafetyStatus(GlobalVariableSet.WindowType.IndirectDataSettingWindow))
                {
                    retStr = this.INDIRECT_CANT_SEND;
                }

                // 補正曲線設定
                if (!GlobalVariableSet.GetSafetyStatus(GlobalVariableSet.WindowType.DataTableWindow))
                {
                    retStr = this.FREECURVE_CANT_SEND;
                }

                // 一括転送設定
                if (!GlobalVariableSet.GetSafetyStatus(GlobalVariableSet.WindowType.BulkDataSendRecv))
                {
                    retStr = this.BULKDATA_CANT_SEND;
                }
            }
            // データ受信の場合
            else if (send_receive == 1)
            {
                // パラメータ設定・フリーパラメータ設定
                if (!GlobalVariableSet.GetSafetyStatus(GlobalVariableSet.WindowType.ParameterSettingWindow))
                {
                    retStr = this.PARAMETER_CANT_RECEIVE;
                }

                // プログラム設定
                if (!GlobalVariableSet.GetSafetyStatus(GlobalVariableSet.WindowType.ProgramSettingWindow))
                {
                    retStr = this.PROGRAM_CANT_RECEIVE;
                }

                // 間接データ設定
                if (!GlobalVariableSet.GetSafetyStatus(GlobalVariableSet.WindowType.IndirectDataSettingWindow))
                {
                    retStr = this.INDIRECT_CANT_RECEIVE;
                }

                // 補正曲線設定
                if (!GlobalVariableSet.GetSafetyStatus(GlobalVariableSet.WindowType.DataTableWindow))
                {
                    retStr = this.FREECURVE_CANT_RECEIVE;
                }

                // 一括転送設定
                if (!GlobalVariableSet.GetSafetyStatus(GlobalVariableSet.WindowType.BulkDataSendRecv))
                {
                    retStr = this.BULKDATA_CANT_RECEIVE;
                }
            }

            return retStr;
        }

        /// <summary>
        /// ファイル名をプログラム名称格納デバイスに保存する
        /// </summary>
        private void SaveProgramNameToDevice()
        {
            try
            {
                // The name from filePath is preferred. Without a path, the displayed fileName,
                // such as the untitled name, is used. The extension is stripped, so a.prg is saved
                // as a.
                string saveFileName = fileName;
                if (!string.IsNullOrEmpty(filePath))
                {
                    saveFileName = System.IO.Path.GetFileName(filePath);
                }

                if (string.IsNullOrEmpty(saveFileName))
                {
                    return;
                }

                string saveFileNameWitoutExt = System.IO.Path.GetFileNameWithoutExtension(saveFileName);
                DeviceControlBase.Instance.SaveProgramName(saveFileNameWitoutExt);
            }
            catch (ZalroRo.Common.Utility.ZalroRoException ndex)
            {
                // The exception's MessageKey selects a localized format string, and the localized
                // program word is inserted into it.
                string message = string.Format(LanguageXmlSettings.getValue(ndex.MessageKey), PROGRAM);
                System.Windows.MessageBox.Show(message, VPH_COMMON_DIALOGTITLE, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Hand);
                return;
            }
        }

        /// <summary>
        /// プログラム名称格納デバイスからファイル名をロードする
        /// </summary>
        private void LoadProgramNameFromDevice()
        {
            try
            {
                // An empty stored name is shown as the untitled name. The extension and suffix are
                // added back before the name is compared and shown.
                string loadFileName = DeviceControlBase.Instance.LoadProgramName();
                if (string.IsNullOrEmpty(loadFileName))
                {
                    loadFileName = FILE_TITLE_NONE;
                }
                loadFileName = GetFileNameWithExtention(loadFileName);

                // When the loaded name differs from the current one, the path is dropped so that a
                // later Save goes to Save As instead of overwriting another file. With the same
                // name the path is kept.
                if (this.fileName != loadFileName)
                {
                    this.filePath = string.Empty;
                }
                this.fileName = loadFileName;
                this.Title = WINDOW_TITLE + this.fileName;
            }
            catch (ZalroRo.Common.Utility.ZalroRoException ndex)
            {
                string message = string.Format(LanguageXmlSettings.getValue(ndex.MessageKey), PROGRAM);
                System.Windows.MessageBox.Show(message, VPH_COMMON_DIALOGTITLE, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Hand);
            }
        }

        /// <summary>
        /// ファイル名に拡張子を付与する
        /// </summary>
        /// <param name="fileNameWithoutExtention">拡張子を持たないファイル名</param>
        /// <returns>ファイル名</returns>
        private string GetFileNameWithExtention(string fileNameWithoutExtention)
        {
            // The dot extension comes first and the suffix after it, so a, .ext and _ABC give
            // a.ext_ABC.
            return fileNameWithoutExtention + fileExt + dataFileSuffix;
        }

        #region WindowBase_Loaded

        /// <summary>
        /// Windowの表示完了時のイベント
        ///</summary>
        ///<param name="sender"></param>
        ///<param name="e"></param>
        private void WindowBase_Loaded(object sender, RoutedEventArgs e)
        {
            // グリッドをのぞいたFrameworkElementのマウスクリック時のイベント発生
            foreach (ContentControl element in GetContentControl(this))
            {
                // Each content control found by GetContentControl gets this handler, so a click on
                // any control outside the grid commits an open cell edit.
                element.PreviewMouseDown += new MouseButtonEventHandler(ExceptDataGrid_PreviewMouseDown);
            }

            // データグリッド・ウィンドウ自身はイベント対象外とする
            this.programSettingDataGrid.PreviewMouseDown -= ExceptDataGrid_PreviewMouseDown;
            // The handler is removed from the grid and from the window itself so that clicks there
            // do not commit. In WPF, removing a handler that was never attached has no effect.
            this.PreviewMouseDown -= ExceptDataGrid_PreviewMouseDown;
        }

        /// <summary>
        /// グリッドをのぞいたFrameworkElementのマウスクリック時のイベント発生
        ///</summary>
        private void ExceptDataGrid_PreviewMouseDown(object sender, RoutedEventArgs e)
        {
            // cccLock stops programSettingDataGrid_CurrentCellChanged from running its own commit
            // while CurrentItem is cleared around CommitEdit and then restored, the same pattern
            // the F2, scroll and combo box handlers use.
            DataGridCellInfo cell = this.programSettingDataGrid.CurrentCell;
            ProgramSettingDataSet.CommandDataGridItem item = cell.Item as ProgramSettingDataSet.CommandDataGridItem;
            if (item != null && item.IsEditing == true)
            {
                this.cccLock = true;
                this.programSettingDataGrid.CurrentItem = null;
                this.programSettingDataGrid.CommitEdit();

                item.IsEditing = false;

                this.programSettingDataGrid.CurrentItem = cell.Item;
                this.cccLock = false;
            }
        }

        #endregion WindowBase_Loaded

        /// <summary>
        /// Window 閉じる時のイベント
        ///</summary>
        private void WindowBase_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Closing is refused while the program window's safety status is false, while compare
            // windows are open, or when the user cancels the unsaved-changes prompt. Any exception
            // inside is swallowed.
            ProgramSettingDataSet prgDs = this.Data as ProgramSettingDataSet;
            try
            {
                if (this.IsEnabled == false)
                {
                    e.Cancel = true;
                }

                // Close操作を認めるかの確認(他のアプリケーションでの操作との整合性維持のため)
                if (!GlobalVariableSet.GetSafetyStatus(GlobalVariableSet.WindowType.ProgramSettingWindow))
                {
                    // SetCommunicationState clears this status during a device transfer, so the
                    // window cannot be closed in the middle of a transfer.
                    e.Cancel = true;
                    return;
                }

                // 比較ウィンドウが開かれていたら、閉じれないようにする
                if (this.compareWindows.Count > 0)
                {
                    string openedWinStr = "";
                    for (int i = 0; i < this.compareWindows.Count; i++)
                    {
                        // The title of each open compare window is listed on its own line after
                        // the warning text.
                        openedWinStr = openedWinStr + this.compareWindows[i].Title + System.Environment.NewLine;
                    }
                    MessageBox.Show(this.WNG_DATACOMPARE_OPEN + openedWinStr, this.DIALOG_TITLE, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Exclamation);
                    e.Cancel = true;
                    return;
                }

                if (prgDs.IsDirty)
                {
                    // The unedited status is false only while the prompt is shown, and it is set
                    // back to true afterwards whatever the answer.
                    GlobalVariableSet.SetUneditedStatus(GlobalVariableSet.WindowType.ProgramSettingWindow, false);
                    int types = MessageBoxW(IntPtr.Zero, PROGRAM_EDIT_FILE, DIALOG_TITLE, 0x2031);
                    // 2 is the Cancel return of MessageBoxW. OK lets the window close and discards
                    // the edits.
                    if (2 == types)
                    {
                        e.Cancel = true;
                    }
                    GlobalVariableSet.SetUneditedStatus(GlobalVariableSet.WindowType.ProgramSettingWindow, true);
                }
                else
                {
                    e.Cancel = false;
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// Window 閉じた後のイベント
        ///</summary>
        protected override void OnClosed(EventArgs e)
        {
            // Detaches the three grid handlers added in OnInitialized, then unregisters the window
            // with the serial number obtained there.
            programSettingDataGrid.PreviewKeyDown -= programSettingDataGrid_PreviewKeyDown;
            programSettingDataGrid.PreparingCellForEdit -= programSettingDataGrid_PreparingCellForEdit;
            programSettingDataGrid.CellEditEnding -= programSettingDataGrid_CellEditEnding;

            // ウィンドウ情報を削除する
            WindowManager.Instance.RemoveManagedWindow(WindowManager.Types.ProgramSetting, serialNumber_);

            base.OnClosed(e);
        }

        #region mainmenu---------------------------

        /// <summary>
        /// 閉じるボタン
        ///</summary>
        private void closeButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
        #endregion mainmenu---------------------------

        #region プログラムリストコントロールイベント

        /// <summary>
        /// アプリケーション終了時に他のメインウィンドウ以外のウィンドウが開いているかどうかの確認
        ///</summary>
        public override bool ForcedQuit()
        {
            // Returns false to stop an application quit when the window is disabled, or when the
            // user cancels the unsaved-changes prompt, which also brings this window to the front.
            // OK clears the dirty flag so the Closing handler does not ask again.
            var prgDs = this.Data as ProgramSettingDataSet;
            // ウィンドウが無効になっている場合
            if (this.IsEnabled == false)
            {
                return false;
            }

            // 現在編集しているファイルが編集状態なら、編集状態を完全に取り消すか確認
            if (prgDs.IsDirty)
            {
                int types = MessageBoxW(IntPtr.Zero, PROGRAM_EDIT_FILE, DIALOG_TITLE, 0x2031);
                if (2 == types)
                {
                    // 「キャンセル」ボタンが押された場合
                    this.Activate();
                    return false;
                }
                else
                {
                    prgDs.IsDirty = false;
                }
            }

            return true;
        }

        /// <summary>
        /// 値の範囲外通知を受け取る。
        /// </summary>
        /// <param name="sender">イベント発生元オブジェクト</param>
        /// <param name="e">イベントの引数</param>
        void argumentsOutOfValue_EventHandler(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // データ値範囲外エラーメッセージ
            errValue = e.PropertyName;

            // 比較モードではメッセージを表示しない
            if (isCompare == false)
            {
                // errValue is recorded in every mode. In compare mode no message is shown, and the
                // loaders display the offending raw value in red parentheses before clearing
                // errValue. In normal mode, reinput tells the F2 and cell-move code to reopen the
                // editor.
                System.Windows.MessageBox.Show(DIALOG_OUT_OF_VALUE, this.DIALOG_TITLE, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Hand);
                reinput = true;
            }
        }

        /// <summary>
        /// 入力禁止値の通知を受け取る。
        /// </summary>
        /// <param name="sender">イベント発生元オブジェクト</param>
        /// <param name="e">イベントの引数</param>
        void argumentsInputForbiddenValue_EventHandler(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Setting reinput makes the F2 or move code reopen the same cell after the commit that
            // raised this event.
            System.Windows.MessageBox.Show(DIALOG_FORBIDDEN_STR, this.DIALOG_TITLE, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Hand);
            reinput = true;
        }

        /// <summary>
        /// 入力値変更の通知を受け取り、編集状態にする。
        /// </summary>
        /// <param name="sender">イベント発生元オブジェクト</param>
        /// <param name="e">イベントの引数</param>
        void argumentsInputValueChange_EventHandler(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            ProgramSettingDataSet prgDs = this.Data as ProgramSettingDataSet;
            // Any change to an argument value marks the program as edited.
            prgDs.IsDirty = true;
        }

        /// <summary>
        /// 引数（＝指令名）に対応したコマンドをDataSetから検索して返す。
        /// 無い場合はnullを返す。
        /// </summary>
        /// <param name="commandName">指令名</param>
        /// <returns>選択したコマンド</returns>
        ProgramSettingDataSet.CommandDataGridItem getSelectedCommand(string commandName)
        {
            // Searches the catalog by display name or command number, and the first match wins. A
            // name that is not found but consists only of hex digits with a value from 0 to FF
            // maps to the UNKNOWN entry: A5 gives 165 and that entry, while 1FF gives 511 and
            // null.
            ProgramSettingDataSet.CommandDataGridItem command = null;
            ProgramSettingDataSet ds = this.Data as ProgramSettingDataSet;

            foreach (ProgramSettingDataSet.CommandDataGridItem item in ds.DataGridCommandList)
            {
                if (item.Name == commandName || item.CommandNo == commandName)
                {
                    command = item;
                    break;
                }
            }

            if (command == null && HexCheck(commandName) == true)
            {
                // Hex値の場合、UNKNOWNに変換する
                int hexVal = Convert.ToInt32(commandName, 16);
                if ((0 <= hexVal) && (hexVal <= 0xFF))
                {
                    command = ds.DataGridCommandList[this.ConvertCmdNameToListIndex(this.COMMAND_NAME_UNKNOWN)];
                }
            }

            return command;
        }

        /// <summary>
        /// 指令と引数にイベントハンドラを設定する。
        /// </summary>
        /// <param name="cmd">指令</param>
        /// <returns>イベント設定した指令</returns>
        ProgramSettingDataSet.CommandDataGridItem addEventHandler(ProgramSettingDataSet.CommandDataGridItem cmd)
        {
            // Each handler is removed before it is added, so repeated calls on the same row, as
            // from paste, command selection and device reads, do not subscribe it twice.
            // EmptyArgument slots get no handlers.
            cmd.InputOutOfValue -= argumentsOutOfValue_EventHandler;
            cmd.InputOutOfValue += argumentsOutOfValue_EventHandler;

            for (int i = 0; i < cmd.Arguments.Count; i++)
            {
                if (!(cmd.Arguments[i] is ProgramSettingDataSet.EmptyArgument))
                {
                    cmd.Arguments[i].PropertyChanged -= new System.ComponentModel.PropertyChangedEventHandler(this.SettingValue_PropertyChangedEventHandler);
                    cmd.Arguments[i].InputOutOfValue -= argumentsOutOfValue_EventHandler;
                    cmd.Arguments[i].InputForbiddenValue -= argumentsInputForbiddenValue_EventHandler;
                    cmd.Arguments[i].InputValueChanged -= argumentsInputValueChange_EventHandler;

                    cmd.Arguments[i].PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(this.SettingValue_PropertyChangedEventHandler);
                    cmd.Arguments[i].InputOutOfValue += argumentsOutOfValue_EventHandler;
                    cmd.Arguments[i].InputForbiddenValue += argumentsInputForbiddenValue_EventHandler;
                    cmd.Arguments[i].InputValueChanged += argumentsInputValueChange_EventHandler;
                }
            }
            return cmd;
        }

        /// <summary>
        /// プログラムの再番号付け処理
        ///</summary>
        private void refreshIndex()
        {
            ProgramSettingDataSet prgDs = this.Data as ProgramSettingDataSet;
            // Sets each row's CommandAddress to its position, so after an insert at row 3 the rows
            // that were 3 and up now read 4 and up.
            int index = 0;
            foreach (ProgramSettingDataSet.CommandDataGridItem item in prgDs.DataGridItemList)
            {
                item.CommandAddress = index;
                index++;
            }
        }

        /// <summary>
        /// プログラム指令一覧ヘッダ情報更新
        ///</summary>
        private void programSettingDataGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Column headers follow the command of the current row, because each command names its
            // arguments differently.
            var item = this.programSettingDataGrid.CurrentItem as ProgramSettingDataSet.CommandDataGridItem;
            refreshDataGridHeader(item);
        }

        /// <summary>
        /// DataGridで行きたいセルのポジションが変わった時に呼ばれる.
        ///</summary>
        private void programSettingDataGrid_CurrentCellChanged(object sender, EventArgs e)
        {
            // Nothing is done for a null current item or one that is not a command row.
            if (programSettingDataGrid.CurrentItem == null)
            {
                return;
            }
            else
            {
                if (!(programSettingDataGrid.CurrentItem is ProgramSettingDataSet.CommandDataGridItem))
                {
                    return;
                }
            }

            DataGridCellInfo cell = this.programSettingDataGrid.CurrentCell;
            ProgramSettingDataSet.CommandDataGridItem item;
            item = cell.Item as ProgramSettingDataSet.CommandDataGridItem;
            // Moving to another cell commits the previous edit. cccLock prevents re-entry, because
            // clearing CurrentItem and reassigning CurrentCell here raise this same event again.
            if (this.cccLock == false)
            {
                this.cccLock = true;
                this.programSettingDataGrid.CommitEdit();
                this.programSettingDataGrid.CurrentItem = null;
                item.IsEditing = false;
                this.programSettingDataGrid.CurrentCell = cell;
                this.cccLock = false;
            }

            // Display columns 0 and 1 are not argument columns, so display index 2 maps to Arg0
            // and index 10 to Arg8. firstStr is loaded with that argument's value for the next
            // edit.
            if (cell.Column.DisplayIndex - 2 == 0)
            {
                this.firstStr = item.Arg0.Value;
            }
            else if (cell.Column.DisplayIndex - 2 == 1)
            {
                this.firstStr = item.Arg1.Value;
            }
            else if (cell.Column.DisplayIndex - 2 == 2)
            {
                this.firstStr = item.Arg2.Value;
            }
            else if (cell.Column.DisplayIndex - 2 == 3)
            {
                this.firstStr = item.Arg3.Value;

            }
            else if (cell.Column.DisplayIndex - 2 == 4)
            {
                this.firstStr = item.Arg4.Value;
            }
            else if (cell.Column.DisplayIndex - 2 == 5)
            {
                this.firstStr = item.Arg5.Value;
            }
            else if (cell.Column.DisplayIndex - 2 == 6)
            {
                this.firstStr = item.Arg6.Value;
            }
            else if (cell.Column.DisplayIndex - 2 == 7)
            {
                this.firstStr = item.Arg7.Value;
            }
            else if (cell.Column.DisplayIndex - 2 == 8)
            {
                this.firstStr = item.Arg8.Value;
            }

            // Every cell change leaves the row out of editing mode. Keys, a double-click or the
            // combo box start editing again.
            if (item != null)
            {
                item.IsEditing = false;
            }
        }

        /// <summary>
        /// 右クリック・コピー
        ///</summary>
        private void contextCopy_Click(object sender, RoutedEventArgs e)
        {
            this.copy();
        }

        /// <summary>
        /// 右クリック・ペースト
        ///</summary>
        private void contextPaste_Click(object sender, RoutedEventArgs e)
        {
            this.paste();
        }

        /// <summary>
        /// パラメータ値が設定できない値を入力したとき、エラーメッセージを出力
        ///</summary>
        private void SettingValue_OutOfValueEventHandler(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Shows the fixed out-of-range data message.
            System.Windows.MessageBox.Show(DATAERROR_OUTOFVALUE_1, DIALOG_TITLE, MessageBoxButton.OK, MessageBoxImage.Hand);
        }

        /// <summary>
        /// 設定禁止値エラー
        ///</summary>
        private void SettingValue_ForbiddenValueEventHandler(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // The second data message is a format string, and the property name from the event is
            // inserted into it.
            System.Windows.MessageBox.Show(string.Format(DATAERROR_OUTOFVALUE_2, e.PropertyName), DIALOG_TITLE, MessageBoxButton.OK, MessageBoxImage.Hand);
        }

        /// <summary>
        /// 設定値変更
        ///</summary>
        private void SettingValue_PropertyChangedEventHandler(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            ProgramSettingDataSet prgDs = this.Data as ProgramSettingDataSet;
            // addEventHandler attaches this to every non-empty argument, so any property change,
            // not only a change of value, marks the program as edited.
            prgDs.IsDirty = true;
        }

        /// <summary>
        /// キーボード押下（Ctrl+Vで貼り付け）
        ///</summary>
        private void programSettingDataGrid_KeyDown(object sender, KeyEventArgs e)
        {
            // Ctrl+V pastes rows stored by copy, which keeps them in the global
            // ProgramSettingSelectedData value rather than on the system clipboard.
            if (e.KeyboardDevice.Modifiers == ModifierKeys.Control && e.Key == Key.V)
            {
                this.paste();
            }
        }

        /// <summary>
        /// クリップボードにコピーしている内容
        ///</summary>
        void programSettingDataGrid_CopyingRowClipboardContent(object sender, DataGridRowClipboardEventArgs e)
        {
            // The grid's own row copy is redirected to copy, so Ctrl+C also fills the global copy
            // buffer.
            this.copy();
        }

        /// <summary>
        /// キー押下イベント
        ///</summary>
        private void programSettingDataGrid_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Acts only when Ctrl is not held and the cell is on a command row. Return and Tab
            // commit and move, F2 toggles editing, and Escape cancels. A digit, letter or minus
            // typed on an input cell that is not editing starts editing, with that character kept
            // in firstStr.
            DataGridCellInfo cell = this.programSettingDataGrid.CurrentCell;
            ProgramSettingDataSet.CommandDataGridItem item = cell.Item as ProgramSettingDataSet.CommandDataGridItem;
            ProgramSettingDataSet.Argument a = null;

            if ((Keyboard.Modifiers & ModifierKeys.Control) <= 0)
            {
                if (item != null)
                {
                    // Bit 0x1 of KeyStates is Down, so shift is true while either Shift key is
                    // held. It reverses the direction of the move.
                    bool shift = (System.Convert.ToInt32(Keyboard.GetKeyStates(Key.LeftShift)) & 0x1) > 0 ||
                                 (System.Convert.ToInt32(Keyboard.GetKeyStates(Key.RightShift)) & 0x1) > 0;
                    //move between cells
                    if (e.Key == Key.Return)
                    {
                        // Return on an editing cell commits and moves. On a cell that is not
                        // editing, it skips read-only and empty-argument columns, and otherwise
                        // opens the editor.
                        if (item.IsEditing == true)
                        {
                            //モーダル抑止
                            this.programSettingDataGrid.CommitEdit();
                            if (item != null)
                            {
                                item.IsEditing = false;
                            }
                            this.moveNextCell(shift);
                        }
                        else
                        {
                            if (this.programSettingDataGrid.CurrentColumn.IsReadOnly == true)
                            {
                                this.moveNextCell(shift);
                            }
                            else
                            {
                                if (!this.IsEditableColumn(cell.Column.DisplayIndex))
                                {
                                    this.moveNextCell(shift);
                                }
                                else
                                {
                                    this.programSettingDataGrid.BeginEdit();
                                    if (item != null)
                                    {
                                        item.IsEditing = true;
                                    }
                                }
                            }
                        }
                        // Handled stops the DataGrid's own Return handling, which would move down
                        // a row.
                        e.Handled = true;
                    }
                    else if (e.Key == Key.Tab)
                    {
                        if (item.IsEditing == true)
                        {
                            //モーダル抑止
                            this.programSettingDataGrid.CommitEdit();
                            if (item != null)
                            {
                                item.IsEditing = false;
                            }
                        }
                        this.moveNextCell(shift);
                        e.Handled = true;
                    }
                    else if (e.Key == Key.F2)
                    {
                        // F2 while editing commits. If validation set reinput, the editor reopens
                        // on the same cell; otherwise editing ends. F2 while not editing only
                        // flags the row and leaves Handled false, so the grid's own F2 handling
                        // still runs.
                        if (item.IsEditing == true)
                        {
                            this.cccLock = true;
                            this.reinput = false;
                            this.programSettingDataGrid.CommitEdit();
                            this.programSettingDataGrid.CurrentItem = null;
                            this.programSettingDataGrid.CurrentCell = cell;
                            if (this.reinput == true)
                            {
                                this.programSettingDataGrid.BeginEdit();
                                item.IsEditing = true;
                            }
                            else
                            {
                                item.IsEditing = false;
                            }
                            this.cccLock = false;
                            e.Handled = true;
                        }
                        else
                        {
                            if (item != null)
                            {
                                item.IsEditing = true;
                            }
                        }
                    }
                    else if (e.Key == Key.Escape)
                    {
                        if (item != null)
                        {
                            if (item.IsEditing == true)
                            {
                                // cancelSelect tells ProgramCommandComboBox_LostFocus to discard
                                // the combo box choice if it fires while CancelEdit runs, instead
                                // of applying it.
                                this.cancelSelect = true;
                                this.cccLock = true;
                                this.programSettingDataGrid.CancelEdit();
                                this.programSettingDataGrid.CurrentItem = null;
                                item.IsEditing = false;
                                this.programSettingDataGrid.CurrentCell = cell;
                                this.cccLock = false;
                                this.cancelSelect = false;
                            }
                        }
                        e.Handled = true;
                    }

                    // The argument is found by the same display-index-minus-2 mapping. A column
                    // without an argument leaves a null.
                    if (item.Arguments.ContainsKey(cell.Column.DisplayIndex - 2))
                    {
                        a = item.Arguments[cell.Column.DisplayIndex - 2];
                    }

                    // The last column has no argument entry. A digit, letter or minus typed there
                    // while not editing starts editing with that character.
                    if (cell.Column.DisplayIndex == this.programSettingDataGrid.Columns.Count - 1)
                    {
                        if ((!item.IsEditing))
                        {
                            // Key.D0 to D9, A to Z and NumPad0 to NumPad9 are each contiguous in
                            // the Key enumeration, which these range checks depend on.
                            if (e.Key >= Key.D0 && e.Key <= Key.D9)
                            {
                                this.firstStr = this.KeyToChar(e.Key).ToString();
                                this.firstStrKeyInFlg = true;
                                this.programSettingDataGrid.BeginEdit();
                                if (item != null)
                                {
                                    item.IsEditing = true;
                                }
                            }
                            else if (e.Key >= Key.A && e.Key <= Key.Z)
                            {
                                this.firstStr = this.KeyToChar(e.Key).ToString();
                                this.firstStrKeyInFlg = true;
                                this.programSettingDataGrid.BeginEdit();
                                if (item != null)
                                {
                                    item.IsEditing = true;
                                }
                            }
                            else if (e.Key >= Key.NumPad0 && e.Key <= Key.NumPad9)
                            {
                                this.firstStr = this.KeyToChar(e.Key).ToString();
                                this.firstStrKeyInFlg = true;
                                this.programSettingDataGrid.BeginEdit();
                                if (item != null)
                                {
                                    item.IsEditing = true;
                                }
                            }
                            else if (e.Key == Key.Subtract || e.Key == Key.OemMinus)
                            {
                                this.firstStr = this.KeyToChar(e.Key).ToString();
                                this.firstStrKeyInFlg = true;
                                this.programSettingDataGrid.BeginEdit();
                                if (item != null)
                                {
                                    item.IsEditing = true;
                                }
                            }
                            else if (e.Key == Key.ImeProcessed &&
                                     e.ImeProcessedKey == Key.Return &&
                                     item != null)
                            {
                                // Enter confirmed through the IME only flags the row as editing
                                // and does not open the editor here.
                                item.IsEditing = true;
                            }
                        }
                    }
                    // For input arguments, a key processed by the IME is replaced by the
                    // underlying key and the IME is closed, so the first character reaches the
                    // editor as plain input.
                    if (a is ProgramSettingDataSet.InputableArgument)
                    {
                        if (!item.IsEditing)
                        {
                            Key tmpKey = e.Key;
                            if (e.Key == Key.ImeProcessed)
                            {
                                tmpKey = e.ImeProcessedKey;
                                e.Handled = true;
                                Ime.ImeClose(((HwndSource)PresentationSource.FromVisual(this)).Handle);
                            }
                            if (tmpKey >= Key.D0 && tmpKey <= Key.D9)
                            {
                                this.firstStr = KeyToChar(tmpKey).ToString();
                                this.firstStrKeyInFlg = true;
                                programSettingDataGrid.BeginEdit();
                                if (item != null)
                                {
                                    item.IsEditing = true;
                                }
                            }
                            else if (tmpKey >= Key.A && tmpKey <= Key.Z)
                            {
                                this.firstStr = this.KeyToChar(tmpKey).ToString();
                                this.firstStrKeyInFlg = true;
                                this.programSettingDataGrid.BeginEdit();
                                if (item != null)
                                {
                                    item.IsEditing = true;
                                }
                            }
                            else if (tmpKey >= Key.NumPad0 && tmpKey <= Key.NumPad9)
                            {
                                this.firstStr = this.KeyToChar(tmpKey).ToString();
                                this.firstStrKeyInFlg = true;
                                this.programSettingDataGrid.BeginEdit();
                                if (item != null)
                                {
                                    item.IsEditing = true;
                                }
                            }
                            else if (tmpKey == Key.Subtract || tmpKey == Key.OemMinus)
                            {
                                this.firstStr = this.KeyToChar(tmpKey).ToString();
                                this.firstStrKeyInFlg = true;
                                this.programSettingDataGrid.BeginEdit();
                                if (item != null)
                                {
                                    item.IsEditing = true;
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 入力可能なセルに移動する
        /// </summary>
        /// <param name="reward">true：左に移動 false：右に移動</param>
        private void moveNextCell(bool reward)
        {
            // Commits the current cell first. When that commit raised a validation message
            // (reinput), the editor reopens on the same cell instead of moving. Otherwise the next
            // editable column is searched to the right, or to the left when reward is true,
            // continuing into the next or previous row.
            DataGridColumn currentColumn = programSettingDataGrid.CurrentColumn;
            ProgramSettingDataSet.CommandDataGridItem nowPos = this.programSettingDataGrid.CurrentItem as ProgramSettingDataSet.CommandDataGridItem;
            // isMoving stops ProgramCommandComboBox_DropDownClosed from committing a second time
            // while this move runs.
            this.isMoving = true;
            this.reinput = false;
            programSettingDataGrid.CommitEdit();
            if (nowPos != null)
            {
                nowPos.IsEditing = false;
            }
            if (this.reinput == true)
            {
                this.programSettingDataGrid.BeginEdit();
                if (nowPos != null)
                {
                    nowPos.IsEditing = true;
                }
            }
            else
            {
                int index = -1;
                if (reward == false)
                {
                    // From the last column, moving right goes to the first writable column of the
                    // next row. On the last row, nothing moves.
                    if (currentColumn.DisplayIndex != this.programSettingDataGrid.Columns.Count - 1)
                    {
                        for (int i = currentColumn.DisplayIndex + 1; i < this.programSettingDataGrid.Columns.Count; i++)
                        {
                            if ((this.programSettingDataGrid.Columns[i].IsReadOnly == false) &&
                                (this.IsEditableColumn(i)))
                            {
                                index = i;
                                break;
                            }
                        }
                        // SelectedIndex below Items.Count - 1 means that a next row exists.
                        if (index == -1 && programSettingDataGrid.SelectedIndex < programSettingDataGrid.Items.Count - 1)
                        {//次の行が存在する.
                            index = this.nextRowEnter();
                        }
                    }
                    else if (programSettingDataGrid.SelectedIndex < programSettingDataGrid.Items.Count - 1)
                    {
                        index = this.nextRowEnter();
                    }
                }
                else
                {
                    if (currentColumn.DisplayIndex > 0)
                    {
                        for (int i = currentColumn.DisplayIndex - 1; i >= 0; i--)
                        {
                            if ((this.programSettingDataGrid.Columns[i].IsReadOnly == false) &&
                                (this.IsEditableColumn(i)))
                            {
                                index = i;
                                break;
                            }
                        }
                        if (index == -1 && programSettingDataGrid.SelectedIndex > 0)
                        {//前の行が存在する.
                            index = this.preRowEnter();
                        }
                    }
                    else if (programSettingDataGrid.SelectedIndex > 0)
                    {
                        index = this.preRowEnter();
                    }
                }
                // index stays -1 when nothing editable was found, and then the current cell is not
                // changed.
                if (index >= 0)
                {
                    programSettingDataGrid.CurrentCell = new DataGridCellInfo(programSettingDataGrid.SelectedItem, programSettingDataGrid.Columns[index]);
                }
                // BeginEdit is tried on the resulting cell, and the row is flagged as editing only
                // when the grid actually started editing.
                if (this.programSettingDataGrid.BeginEdit() &&
                    nowPos != null)
                {
                    nowPos.IsEditing = true;
                }
            }
        }

        /// <summary>
        /// nextRowEnter
        ///</summary>
        private int nextRowEnter()
        {
            // Moves the selection one row down and returns the first non-read-only column, or 0
            // when every column is read-only. It does not check for empty arguments.
            this.programSettingDataGrid.SelectedIndex++;
            int index = 0;
            for (int i = 0; i < this.programSettingDataGrid.Columns.Count; i++)
            {
                if (this.programSettingDataGrid.Columns[i].IsReadOnly == false)
                {
                    index = i;
                    break;
                }
            }
            return index;
        }

        /// <summary>
        /// preRowEnter
        ///</summary>
        private int preRowEnter()
        {
            // Moves the selection one row up and returns the last non-read-only column, because
            // the loop keeps overwriting index. It returns 0 when there is none.
            this.programSettingDataGrid.SelectedIndex--;
            int index = 0;
            for (int i = 0; i < this.programSettingDataGrid.Columns.Count; i++)
            {
                if (this.programSettingDataGrid.Columns[i].IsReadOnly == false)
                {
                    index = i;
                }
            }
            return index;
        }

        /// <summary>
        /// 指定した位置が入力可能な列かどうかの確認
        ///</summary>
        ///<param name="index">列のインデックス</param>
        private bool IsEditableColumn(int index)
        {
            // False only when there is no current command row or when the column's argument is an
            // EmptyArgument. With a current row, the last column is editable, and a column with no
            // argument entry also counts as editable because null is not an EmptyArgument.
            bool result = true;
            ProgramSettingDataSet.CommandDataGridItem nowPos = this.programSettingDataGrid.CurrentItem as ProgramSettingDataSet.CommandDataGridItem;
            ProgramSettingDataSet.Argument argument = null;

            if (nowPos == null)
            {
                result = false;
            }
            else
            {
                if ((nowPos.Arguments != null) && (index != this.programSettingDataGrid.Columns.Count - 1))
                {
                    if (nowPos.Arguments.ContainsKey(index - 2))
                    {
                        argument = nowPos.Arguments[index - 2];
                    }
                    if (!(argument is ProgramSettingDataSet.EmptyArgument))
                    {
                        result = true;
                    }
                    else
                    {
                        result = false;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// DataGrid編集時表示(コンボボックスの初期化用)
        ///</summary>
        private void programSettingDataGrid_PreparingCellForEdit(object sender, DataGridPreparingCellForEditEventArgs e)
        {
            // A template cell holds either the command combo box or the multi-input control. Each
            // gets CommitEditKeyDown for F2 and Escape, and CellEditEnding removes it again.
            if (e.Column is DataGridTemplateColumn && e.EditingElement is ContentPresenter)
            {
                ContentPresenter cp = e.EditingElement as ContentPresenter;
                ProgramCommandComboBox comboBox = cp.ContentTemplate.FindName("programCommandComboBox", cp) as ProgramCommandComboBox;
                MultiInputUserControl multiEdit = cp.ContentTemplate.FindName("multiEdit", cp) as MultiInputUserControl;
                DataGridCellInfo cell = this.programSettingDataGrid.CurrentCell;
                ProgramSettingDataSet.CommandDataGridItem item = this.programSettingDataGrid.CurrentItem as ProgramSettingDataSet.CommandDataGridItem;
                if (comboBox != null)
                {
                    comboBox.KeyDown += new KeyEventHandler(CommitEditKeyDown);
                }
                else if (multiEdit != null)
                {
                    multiEdit.KeyDown += new KeyEventHandler(CommitEditKeyDown);
                    // The first typed character and its flag are handed to the editor. The flag is
                    // then cleared so the next edit does not reuse it.
                    multiEdit.First_text = this.firstStr;

                    multiEdit.First_text_KeyInFlg = this.firstStrKeyInFlg;
                    this.firstStrKeyInFlg = false;

                    multiEdit.Focus();

                    // firstStr is then reset to the argument's stored value, ready for a later
                    // edit that is not started by typing.
                    if (item != null)
                    {
                        if (cell.Column.DisplayIndex - 2 == 0)
                        {
                            this.firstStr = item.Arg0.Value;
                        }
                        else if (cell.Column.DisplayIndex - 2 == 1)
                        {
                            this.firstStr = item.Arg1.Value;
                        }
                        else if (cell.Column.DisplayIndex - 2 == 2)
                        {
                            this.firstStr = item.Arg2.Value;
                        }
                        else if (cell.Column.DisplayIndex - 2 == 3)
                        {
                            this.firstStr = item.Arg3.Value;
                        }
                        else if (cell.Column.DisplayIndex - 2 == 4)
                        {
                            this.firstStr = item.Arg4.Value;
                        }
                        else if (cell.Column.DisplayIndex - 2 == 5)
                        {
                            this.firstStr = item.Arg5.Value;
                        }
                        else if (cell.Column.DisplayIndex - 2 == 6)
                        {
                            this.firstStr = item.Arg6.Value;
                        }
                        else if (cell.Column.DisplayIndex - 2 == 7)
                        {
                            this.firstStr = item.Arg7.Value;
                        }
                        else if (cell.Column.DisplayIndex - 2 == 8)
                        {
                            this.firstStr = item.Arg8.Value;
                        }
                    }
                }
            }
            // Plain text columns get the same key handler and keyboard focus.
            if (e.Column is DataGridTextColumn)
            {
                TextBox tb = e.EditingElement as System.Windows.Controls.TextBox;
                if (tb != null)
                {
                    tb.KeyDown += new KeyEventHandler(CommitEditKeyDown);
                    tb.Focus();
                }
            }
        }

        /// <summary>
        /// Cell編集終了時イベント
        ///</summary>
        private void programSettingDataGrid_CellEditEnding(object sender, DataGridCellEditEndingEventArgs e)
        {
            // Removes the handler added when the edit began. A delegate made from the same method
            // and target compares equal, so a new KeyEventHandler removes the earlier one.
            if (e.Column is DataGridTemplateColumn && e.EditingElement is ContentPresenter)
            {
                ContentPresenter cp = e.EditingElement as ContentPresenter;
                ProgramCommandComboBox comboBox = cp.ContentTemplate.FindName("programCommandComboBox", cp) as ProgramCommandComboBox;
                MultiInputUserControl multiEdit = cp.ContentTemplate.FindName("multiEdit", cp) as MultiInputUserControl;
                if (comboBox != null)
                {
                    comboBox.KeyDown -= new KeyEventHandler(this.CommitEditKeyDown);
                }
                else if (multiEdit != null)
                {
                    multiEdit.KeyDown -= new KeyEventHandler(this.CommitEditKeyDown);
                }
            }

            if (e.Column is DataGridTextColumn)
            {
                TextBox tb = e.EditingElement as TextBox;
                if (tb != null)
                {
                    tb.KeyDown -= this.CommitEditKeyDown;
                }
            }
        }

        /// <summary>
        /// Cell編集中、特定キー押下時のイベント
        ///</summary>
        private void CommitEditKeyDown(object sender, KeyEventArgs e)
        {
            // Runs inside the editor control. F2 commits and leaves editing under cccLock. Escape
            // cancels with cancelSelect set, so a LostFocus on the combo box discards its choice.
            ProgramSettingDataSet.CommandDataGridItem item = this.programSettingDataGrid.CurrentItem as ProgramSettingDataSet.CommandDataGridItem;

            if (e.Key == Key.F2)
            {
                this.cccLock = true;
                DataGridCellInfo cell = this.programSettingDataGrid.CurrentCell;
                this.programSettingDataGrid.CommitEdit();
                this.programSettingDataGrid.CurrentItem = null;
                item.IsEditing = false;
                this.programSettingDataGrid.CurrentCell = cell;
                this.cccLock = false;
                e.Handled = true;
            }
            else if (e.Key == Key.Escape)
            {
                this.cancelSelect = true;
                this.programSettingDataGrid.CancelEdit();
                if (item != null)
                {
                    item.IsEditing = false;
                }
                e.Handled = true;
                this.cancelSelect = false;
            }
        }

        /// <summary>
        /// データグリッド上でスクロールが発生した時に呼ばれる.
        ///</summary>
        private void programSettingDataGrid_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            // Only a real scroll that comes from the DataGrid template commits an open edit, and
            // it keeps the current cell. Handled is set for every scroll event.
            DataGridCellInfo cell = this.programSettingDataGrid.CurrentCell;
            ProgramSettingDataSet.CommandDataGridItem item = cell.Item as ProgramSettingDataSet.CommandDataGridItem;
            if (item != null)
            {
                if (Math.Abs(e.VerticalChange) > 0 || Math.Abs(e.HorizontalChange) > 0)
                {
                    if (item.IsEditing == true &&
                        ((FrameworkElement)e.OriginalSource).TemplatedParent.GetType() == typeof(DataGrid))
                    {
                        this.programSettingDataGrid.CommitEdit();

                        if (item != null)
                        {
                            this.cccLock = true;
                            this.programSettingDataGrid.CommitEdit();
                            this.programSettingDataGrid.CurrentItem = null;
                            item.IsEditing = false;
                            this.programSettingDataGrid.CurrentCell = cell;
                            this.cccLock = false;
                        }
                    }
                }
            }
            e.Handled = true;
        }
        #endregion プログラムリストコントロールイベント

        #region プログラム側処理

        /// <summary>
        /// プログラム指令インデックスからリスト情報配列に設定しているインデックスを返却する
        ///</summary>
        ///<param name="cmdIndex">プログラム指令インデックス</param>
        private int convertCmdIndexToListIndex(int cmdIndex)
        {
            // Maps a catalog entry's Index property to its position in DataGridCommandList, or -1
            // when no entry has that Index. The two numbers differ when the setting file is not in
            // Index order.
            ProgramSettingDataSet ds = this.Data as ProgramSettingDataSet;
            int retIndex = -1;
            for (int i = 0; i < ds.DataGridCommandList.Count; i++)
            {
                if (ds.DataGridCommandList[i].Index == cmdIndex)
                {
                    retIndex = i;
                    break;
                }
            }
            return retIndex;
        }

        /// <summary>
        /// プログラム指令名からリスト情報配列に設定されているインデックスを返却する
        ///</summary>
        ///<param name="cmdName">プログラム指令名称</param>
        private int ConvertCmdNameToListIndex(string cmdName)
        {
            // Matches either the display name or the command number, and the first match wins. It
            // returns -1 when nothing matches, and the loaders then fall back to the UNKNOWN
            // entry.
            ProgramSettingDataSet ds = this.Data as ProgramSettingDataSet;
            int retIndex = -1;
            for (int i = 0; i < ds.DataGridCommandList.Count; i++)
            {
                if ((ds.DataGridCommandList[i].Name == cmdName) || (ds.DataGridCommandList[i].CommandNo == cmdName))
                {
                    retIndex = i;
                    break;
                }
            }
            return retIndex;
        }

        /// <summary>
        /// プログラム指令引数名称から、プログラム指令引数配列位置を返却する
        ///</summary>
        ///<param name="argName">プログラム指令引数名</param>
        ///<param name="cmdIndex">プログラム指令のリスト位置</param>
        private int ConvertArgNameToArgIndex(string argName, int cmdIndex)
        {
            // Returns the argument key whose name matches within the catalog entry at cmdIndex, or
            // -1 when none does.
            ProgramSettingDataSet ds = this.Data as ProgramSettingDataSet;
            int retIndex = -1;
            for (int i = 0; i < ds.DataGridCommandList[cmdIndex].Arguments.Count; i++)
            {
                if (ds.DataGridCommandList[cmdIndex].Arguments[i].Name == argName)
                {
                    retIndex = i;
                    break;
                }
            }
            return retIndex;
        }

        /// <summary>
        /// 選択したアイテムによってヘッダ表示を更新する
        ///</summary>
        private void refreshDataGridHeader(ProgramSettingDataSet.CommandDataGridItem item)
        {
            // Argument i heads display column i + 2, and its header text uses the setting unit
            // index. Without a row, the argument headers are blanked. The comment column always
            // shows the localized comment word. A NullReferenceException while headers are set is
            // ignored.
            try
            {
                if (item != null)
                {
                    for (int i = 0; i < item.Arguments.Count - 1; i++)
                    {
                        this.programSettingDataGrid.Columns[i + 2].Header = item.Arguments[i].GetHeader(orgSettingUnit);
                        commentHeader.Header = this.PROGRAM_COMMENT ;
                    }
                }
                else
                {
                    for (int i = 2; i < this.programSettingDataGrid.Columns.Count; i++)
                    {
                        this.programSettingDataGrid.Columns[i].Header = "";
                    }
                    commentHeader.Header = this.PROGRAM_COMMENT; 
                }
            }
            catch (NullReferenceException)
            { 
                //何もしない
            }
        }
        #endregion プログラム側処理

        #region ファイル操作
        /// <summary>
        /// 名前をつけて保存を実行し、ファイルパスを戻り値とする。
        ///</summary>
        /// <returns>保存したファイルパス</returns>
        private string selectSaveFile()
        {
            // Starts in the user's documents folder with the current file name proposed. It
            // returns an empty string on cancel, and on OK records the chosen directory as the
            // current directory.
            string retFileName = "";
            string selectFileName = "";
            string selectFileDir = "";


            System.Windows.Forms.SaveFileDialog sfd = new System.Windows.Forms.SaveFileDialog();
            sfd.InitialDirectory = System.Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            sfd.FileName = fileName;
            sfd.DefaultExt = fileExt;
            sfd.Filter = saveFileFilter;
            sfd.RestoreDirectory = true;

            if (System.Windows.Forms.DialogResult.OK == showFileDialog(sfd))
            {
                retFileName = sfd.FileName;

                selectFileName = Path.GetFileName(retFileName);
                selectFileDir = retFileName.Replace(selectFileName, "");

                Settings.SetValue("currentdirectory", selectFileDir, true);
            }

            return retFileName;
        }
        #endregion ファイル操作

        #region デバイス関係
        /// <summary>
        /// ユニット設定値を返却する
        ///</summary>
        /// <param name="deviceValue">デバイス値</param>
        private int GetUnitIndex(int deviceValue)
        {
            // Position of a device value in the integer candidate_value list of P161 at start
            // position 2, or -1 when it is absent. A list 1|10|100 and the value 10 give 1.
            var paramNode = GetParameterNode("P161", "2");
            var candidate = GetParamterIntDeviceValueList(paramNode);
            return candidate.IndexOf(deviceValue);
        }

        /// <summary>
        /// パラメータ候補名称に対応するデバイス値を取得する
        ///</summary>
        ///<param name="parameterNo">パラメータ番号</param>
        ///<param name="caption">パラメータ名称</param>
        ///<param name="startPos">開始位置</param>
        ///<returns>デバイス値（見つからない場合は-1）</returns>
        private int GetParameterCandidateValue(string parameterNo,
                                               string caption,
                                               string startPos = "")
        {
            // Converts a caption to a device value: it finds the caption's position in candidate
            // and returns the number at the same position in candidate_value. It returns -1 when
            // the caption is absent or that position is past the end of the value list.
            var paramNode = this.GetParameterNode(parameterNo, startPos);

            var cadidateCap = GetParamterCaptionList(paramNode);
            var index = cadidateCap.IndexOf(caption);

            var candidate = GetParamterIntDeviceValueList(paramNode);
            if (0 <= index && index < candidate.Count)
            {
                return candidate[index];
            }
            else
            {
                return -1;
            }
        }

        /// <summary>
        /// パラメータ設定値に対応する候補名称を取得する
        ///</summary>
        ///<param name="parameterNo">パラメータ番号</param>
        ///<param name="value">パラメータ設定値</param>
        ///<param name="startPos">開始位置</param>
        ///<returns>候補名称</returns>
        private string GetParameterCandidateCap(string parameterNo,
                                                string value,
                                                string startPos = "")
        {
            // Same lookup, with the found index discarded.
            int index = -1; 
            return GetParameterCandidateCap(parameterNo, value, out index, startPos);
        }

        /// <summary>
        /// パラメータ設定値に対応する候補名称を取得する
        ///</summary>
        ///<param name="parameterNo">パラメータ番号</param>
        ///<param name="value">パラメータ設定値</param>
        ///<param name="index">候補のインデックス</param>
        ///<param name="startPos">開始位置</param>
        ///<returns>候補名称</returns>
        private string GetParameterCandidateCap(string parameterNo,
                                                string value,
                                                out int index,
                                                string startPos = "")
        {
            // Converts a device value to a caption, the reverse of GetParameterCandidateValue. The
            // value is compared as text with the candidate_value entries, and an empty string with
            // index -1 is returned when nothing matches.
            var paramNode = GetParameterNode(parameterNo, startPos);

            var candidate = GetParamterStrDeviceValueList(paramNode);
            index = candidate.IndexOf(value);

            var cadidateCap = GetParamterCaptionList(paramNode);
            if (0 <= index && index < cadidateCap.Count)
            {
                return cadidateCap[index];
            }
            else
            {
                return string.Empty;
            }
        }

        private XmlNode GetParameterNode(string parameterNo,
                                         string startPos = "")
        {
            // UnitIndexで取得したパラメータ構成内容のPN番号からパラメータ値を取得
            string unitIndex = GetGlobalKeyValue(GlobalVariableSet.GlobalKeys.MotorClassification);
            // The motor classification global picks the parameter table that is searched.
            // Elsewhere in this class, P161 is read with start position 2 for the setting unit and
            // 3 for the command unit.
            return ParameterSettingWindow.GetParameterNode("VPH", unitIndex, parameterNo, null, null, startPos: startPos);
        }

        private List<string> GetParamterCaptionList(XmlNode paramNode)
        {
            // The candidate attribute is split on | into captions, in the same order as
            // candidate_value.
            string captionStr = LanguageXmlSettings.getTranslatedValue(paramNode.Attributes["candidate"]);
            List<string> cadidateCap = null;
            StringManipulations.ToStringValueList(captionStr, out cadidateCap, spl: '|');
            return cadidateCap;
        }

        private List<int> GetParamterIntDeviceValueList(XmlNode paramNode)
        {
            // candidate_value split on | and parsed as integers.
            string deviceValueStr = LanguageXmlSettings.getTranslatedValue(paramNode.Attributes["candidate_value"]);
            List<int> candidate = null;
            StringManipulations.ToIntValueList(deviceValueStr, out candidate, spl: '|');
            return candidate;
        }

        private List<string> GetParamterStrDeviceValueList(XmlNode paramNode)
        {
            // Text form of the same list, used to match attribute text without numeric conversion.
            string deviceValueStr = LanguageXmlSettings.getTranslatedValue(paramNode.Attributes["candidate_value"]);
            List<string> candidate = null;
            StringManipulations.ToStringValueList(deviceValueStr, out candidate, spl: '|');
            return candidate;
        }

        /// <summary>
        /// プログラムファイル保存を行う
        ///</summary>
        /// <param name="path">保存ファイルパス</param>
        /// <returns>結果（true:ファイルの保存を行った false:ファイルの保存を行わなかった）</returns>
        private bool saveProgramFile(string path)
        {
            // Writes the XML by hand: header, commands root, software_info with the master
            // software version, device_info with the command unit and the setting unit's device
            // value, one line per row from GetXmlString, the motor setting info, and the closing
            // tag. The file is UTF-8 without a byte order mark and replaces any existing file.
            string MainSoftVer = GlobalVariableSet.Instance.GetValue(GlobalVariableSet.GlobalKeys.MasterSoftwareVersion).ToString();
            ProgramSettingDataSet prgDs = this.Data as ProgramSettingDataSet;
            bool result = true;
            StreamWriter wStreamTest = null;

            try
            {
                UTF8Encoding uTF8EncodingNoBOM = new UTF8Encoding(false);
                wStreamTest = new StreamWriter(path, false, uTF8EncodingNoBOM);

                wStreamTest.WriteLine(XML_HEADER);
                wStreamTest.WriteLine(XML_START_TAG);

                wStreamTest.WriteLine(XML_SOFTWARE_INFO_START + MainSoftVer + XML_SOFTWARE_INFO_END);

                int settingUnitValue = 1;
                try
                {
                    // settingUnit is stored as its device value, for example commandUnit="0.01"
                    // settingUnit="1". It falls back to 1 when the caption is not found or the
                    // lookup throws, and OpenProgramFile maps it back to a caption.
                    settingUnitValue = GetParameterCandidateValue("P161", settingUnit, startPos: "2");
                    if (settingUnitValue == -1)
                    {
                        settingUnitValue = 1;
                    }
                }
                catch
                {
                }

                wStreamTest.WriteLine("<device_info commandUnit=\"" + this.commandUnit.ToString() +
                    "\" settingUnit=\"" + settingUnitValue.ToString() + XML_SOFTWARE_INFO_END);

                foreach (ProgramSettingDataSet.CommandDataGridItem item in prgDs.DataGridItemList)
                {
                    wStreamTest.WriteLine(item.GetXmlString());
                }

                wStreamTest.WriteLine(this.GetMotorSettingInfo());

                wStreamTest.WriteLine(XML_END_TAG);

                result = true;
            }
            catch
            {
                // Any failure, such as an unwritable path, returns false with a message. Whatever
                // was written before the failure stays in the file.
                result = false;
                MessageBox.Show(COMMON_CANNOT_WRITE_FILE_ERROR, DIALOG_TITLE, MessageBoxButton.OK, MessageBoxImage.Hand);
            }
            finally
            {
                if (wStreamTest != null)
                {
                    wStreamTest.Close();
                }
            }

            return result;
        }

        /// <summary>
        /// ProgramSettingDataSetにNodeListの内容を読み込ませる。
        ///</summary>
        /// <param name="nodeList">読み込ませるNodeList</param>
        public void SetNodeListToDataSet(XmlNodeList nodeList)
        {
            // Appends rows built directly from command nodes with SetCommandDataGridItem, without
            // clearing existing rows. It then applies the unit precision to the first five
            // arguments and renumbers the addresses.
            var ds = this.Data as ProgramSettingDataSet;
            foreach (XmlElement cmdNode in nodeList)
            {
                if (cmdNode.Name == "command")
                {
                    ProgramSettingDataSet.CommandDataGridItem item = new ProgramSettingDataSet.CommandDataGridItem();
                    item.SetCommandDataGridItem(cmdNode);
                    item = addEventHandler(item);
                    ds.DataGridItemList.Add(item);

                    for (int i = 0; i <= 4; i++)
                    {
                        if (item.Arguments[i].UnitRef == "P161")
                        {
                            // Value is assigned to itself after Precision changes, so its setter
                            // runs again with the new precision.
                            item.Arguments[i].Precision = this.commandUnit;
                            item.Arguments[i].Value = item.Arguments[i].Value;
                        }
                        else if (item.Arguments[i].UnitRef == "P800")
                        {
                            item.Arguments[i].Precision = this.masterCommandUnit;
                            item.Arguments[i].Value = item.Arguments[i].Value;
                        }
                    }
                }
            }
            this.DataContext = ds.DataGridItemList;
            refreshIndex();
        }

        /// <summary>
        /// プログラムファイルを開く
        ///</summary>
        /// <param name="nodeList">読み込ませるNodeList</param>
        /// <param name="fileVersion">ファイルバージョン</param>
        public bool OpenProgramFile(XmlNodeList nodeList, string fileVersion, bool isStdFile = false, bool inIsCompare = false)
        {
            var prgDs = this.Data as ProgramSettingDataSet;
            return this.OpenProgramFile(prgDs, nodeList, fileVersion, isStdFile, inIsCompare);
        }

        /// <summary>
        /// プログラムファイルを開く
        ///</summary>
        /// <param name="nodeList">読み込ませるNodeList</param>
        /// <param name="fileVersion">ファイルバージョン</param>
        public bool OpenProgramFile(ProgramSettingDataSet prgDs, XmlNodeList nodeList, string fileVersion, bool isStdFile = false, bool inIsCompare = false)
        {
            // Rebuilds the rows: each command comes from GetCommandNodeInfo and each child element
            // from GetArgumentNodeInfo, and the first error stops the load. In compare mode
            // handlers are attached before the arguments are set, so out-of-range values only
            // record errValue. In normal mode they are attached afterwards, so loading neither
            // marks the program dirty nor shows messages.
            bool retBool = true;
            int retFlag = 0;
            this.isCompare = inIsCompare;

            // プログラムファイル内容をクリア
            prgDs.DataGridItemList.Clear();

            // ノードリストが空であれば、失敗とする
            if (nodeList.Count == 0)
            {
                // An empty node list reports failure but still reaches the message switch after
                // the loop.
                retBool = false;
            }

            foreach (XmlElement cmdNode in nodeList)
            {
                ProgramSettingDataSet.CommandDataGridItem item = new ProgramSettingDataSet.CommandDataGridItem();

                // cmdNodeから、指令情報 読み込
                item = this.GetCommandNodeInfo(cmdNode, out retFlag);
                if (this.isCompare == true)
                {
                    item = addEventHandler(item);
                }
                if (retFlag != 0)
                {
                    retBool = false;
                    break;
                }

                // 指令一つあたりの引数数だけforを回して、引数情報 読み込
                foreach (XmlElement argNode in cmdNode.SelectNodes("*"))
                {
                    item = this.GetArgumentNodeInfo(argNode, item, fileVersion, out retFlag, isStdFile);
                    if (retFlag != 0)
                    {
                        retBool = false;
                        break;
                    }
                }

                if (retBool == false)
                {
                    break;
                }

                if (this.isCompare == false)
                {
                    // エラー補足にあたりイベント設定をする（比較プログラムではない場合）
                    item = addEventHandler(item);
                }
                prgDs.DataGridItemList.Add(item);
            }

            // The switch uses the error level that stopped the loop. Level 2 also clears the rows
            // already loaded, so a partly read file is not shown.
            switch (retFlag)
            {
                case 1:
                    // データ設定エラーメッセージ
                    MessageBox.Show(MESSAGE_SETTING_DATA_ERROR,
                                    DIALOG_TITLE,
                                    MessageBoxButton.OK,
                                    MessageBoxImage.Hand);
                    break;
                case 2:
                    // 必要項目不足メッセージ
                    prgDs.DataGridItemList.Clear();
                    MessageBox.Show(MESSAGE_NO_REQUIRED_ITEM,
                                    DIALOG_TITLE,
                                    MessageBoxButton.OK,
                                    MessageBoxImage.Hand);
                    break;
                default:
                    break;
            }

            // Compare mode lasts only for this call.
            this.isCompare = false;

            return retBool;
        }

        /// <summary>
        /// 指令情報取得
        /// </summary>
        /// <param name="node">解析対象ノード</param>
        /// <param name="errorLevel">エラーレベル(0:属性値補完なし 1:属性値補完最低限復帰可能 2:属性値補完最低限不可能)</param>
        /// <returns>指令情報</returns>
        private ProgramSettingDataSet.CommandDataGridItem GetCommandNodeInfo(XmlElement node, out int errorLevel)
        {
            // Builds one row from a catalog template. A missing name, or a missing or non-integer
            // address, gives level 2. An unknown name copies the UNKNOWN template but keeps the
            // file's text as both name and command number, shown in small red text.
            ProgramSettingDataSet.CommandDataGridItem item = new ProgramSettingDataSet.CommandDataGridItem();
            ProgramSettingDataSet ds = this.Data as ProgramSettingDataSet;

            string name = "NOP";
            int commandAddress = 0;
            int commandIndex = 0;
            string explanation = "";

            errorLevel = 0;

            // name属性がある場合はその値を取得、無い場合はエラーとする
            if (node.HasAttribute(XML_ATTR_NAME))
            {
                name = LanguageXmlSettings.getTranslatedValue(node.Attributes[XML_ATTR_NAME]);
            }
            else
            {
                errorLevel = 2;
            }

            // address属性がある場合はその値をcommandAddressとして登録
            // 無い場合、または数値化できない場合はエラーとする
            if (node.HasAttribute(XML_ATTR_ADDRESS))
            {
                if (int.TryParse(LanguageXmlSettings.getTranslatedValue(node.Attributes[XML_ATTR_ADDRESS]), out commandAddress) == false)
                {
                    errorLevel = 2;
                }
            }
            else
            {
                errorLevel = 2;
            }

            //備考
            if (node.HasAttribute(XML_ARGUMENT_EXPLANATION))
            {
                explanation = node.Attributes[XML_ARGUMENT_EXPLANATION].Value;
            }

            // commandIndex解決
            commandIndex = this.ConvertCmdNameToListIndex(name);
            if (commandIndex == -1)
            {
                // リスト内に存在しないコマンドの場合、UNKNOWNとして登録する。
                var idx = this.ConvertCmdNameToListIndex(COMMAND_NAME_UNKNOWN);
                item.CopyFrom(ds.DataGridCommandList[idx], true);
                item.CommandNo = name;
                item.Name = name;
                item.CommandAddress = commandAddress;
                item.FontCollor = System.Windows.Media.Brushes.Red;
                item.FontSize = 8;
                // Explanations are skipped while the standard file loads.
                if (!this.isOpeningDefaultFile)
                {
                    item.Explanation = explanation;
                }
            }
            else
            {
                // 通常登録
                item.CopyFrom(ds.DataGridCommandList[commandIndex], true);
                item.CommandAddress = commandAddress;
                item.FontCollor = System.Windows.Media.Brushes.Black;
                if (!this.isOpeningDefaultFile)
                {
                    item.Explanation = explanation;
                }
            }

            return item;
        }

        /// <summary>
        /// 引数情報取得
        /// </summary>
        /// <param name="node">解析対象ノード</param>
        /// <param name="item">編集データオブジェクト</param>
        /// <param name="fileVersion">解析対象ファイルのバージョン</param>
        /// <param name="errorLevel">エラーレベル(0:属性値補完なし 1:属性値補完最低限復帰可能 2:属性値補完最低限不可能)</param>
        /// <param name="isStdFile">標準ファイル(true: 標準ファイル false:それ以外)</param>
        /// <returns>編集データオブジェクト</returns>
        private ProgramSettingDataSet.CommandDataGridItem GetArgumentNodeInfo(XmlElement node, ProgramSettingDataSet.CommandDataGridItem item, string fileVersion, out int errorLevel, bool isStdFile = false)
        {
            // Puts one argument element into the row. The name picks the argument slot, value_type
            // chooses direct or indirect, and precision scales a direct integer device value into
            // display text. A missing or unusable name or value gives error level 2.
            string argName = "";  // 引数のName
            int devValue = 0;     // 引数のデバイス上の値
            string valueType = VALUE_TYPE_DIRECT;     // 引数指定方法
            double precision = 0; // 精度
            int argIndex = 0;     // 引数のindex
            int itemCommandIndex = 0;
            bool isNoHasValue = false; 
            errorLevel = 0;

            string MainSoftVer = GlobalVariableSet.Instance.GetValue(GlobalVariableSet.GlobalKeys.MasterSoftwareVersion).ToString();

            // The slot is found through the catalog entry of the row's command, or through the
            // UNKNOWN entry when the row holds an unknown name.
            itemCommandIndex = this.ConvertCmdNameToListIndex(item.Name);
            if (itemCommandIndex == -1)
            {
                itemCommandIndex = this.ConvertCmdNameToListIndex(COMMAND_NAME_UNKNOWN);
            }

            // name属性がある場合はその値を取得、無い場合はエラーとする
            if (node.HasAttribute(XML_ARGUMENT_NAME))
            {
                argName = LanguageXmlSettings.getTranslatedValue(node.Attributes[XML_ARGUMENT_NAME]);
                if (string.IsNullOrEmpty(argName))
                {
                    errorLevel = 2;
                }
            }
            else
            {
                errorLevel = 2;
            }

            // 0.0.0.16より前のファイルの場合、以下の指令に限って引数name属性「F」を「TRQ」「SPD」に変更する
            if (SoftManage.VersionCheck(fileVersion, FILE_VERSION_03) == 1)
            {
                switch (item.Name)
                {
                    case "TRQ":
                        if (argName == "F")
                        {
                            argName = "TRQ";
                        }
                        break;
                    case "SPD":
                        if (argName == "F")
                        {
                            argName = "SPD";
                        }
                        break;
                    default:
                        break;
                }
            }

            argIndex = ConvertArgNameToArgIndex(argName, itemCommandIndex);

            if (argIndex == -1)
            {
                errorLevel = 2;
            }

            // value属性がある場合はその値をdevValueに格納する
            // 無い場合はエラーとする
            if (node.HasAttribute(XML_ARGUMENT_VALUE))
            {
                if ((SoftManage.VersionCheck(FILE_VERSION_01, fileVersion) == 1) || (isStdFile))
                {
                    string attValue = LanguageXmlSettings.getTranslatedValue(node.Attributes[XML_ARGUMENT_VALUE]);
                    //数値に変換出来ない引数は、データチェックを行う事が出来ないので、
                    //空文字の場合、hasGeneralOutputのプロパティに応じて、属性値を取り込むか判断を行う。
                    if (int.TryParse(attValue, out devValue) == false)
                    {
                        //空文字、hasGeneralOutputのプロパティ値がTrue場合、属性値を格納する。
                        if ((attValue == "") && (item.Arguments[argIndex].HasGeneralOutPut == true))
                        {
                            // An empty value is accepted only for an argument with
                            // HasGeneralOutPut set, and it then gives an empty display value.
                            isNoHasValue = true;
                        }
                        else
                        {
                            errorLevel = 2;
                        }
                    }
                }
            }
            else
            {
                errorLevel = 2;
            }

            // value_type属性がある場合はその値に合わせて指定方法を設定
            // 無い場合は直接指定とする
            if (node.HasAttribute(XML_ARGUMENT_VALUE_TYPE))
            {
                // Any value_type other than indirect, and a missing attribute, mean direct.
                switch (LanguageXmlSettings.getTranslatedValue(node.Attributes[XML_ARGUMENT_VALUE_TYPE]))
                {
                    case VALUE_TYPE_DIRECT:
                        valueType = VALUE_TYPE_DIRECT;
                        break;
                    case VALUE_TYPE_INDIRECT:
                        valueType = VALUE_TYPE_INDIRECT;
                        break;
                    default:
                        valueType = VALUE_TYPE_DIRECT;
                        break;
                }
            }
            else
            {
                valueType = VALUE_TYPE_DIRECT;
            }

            // precision属性がある場合、値が数値化できるか確認して、精度の値とする
            // 無い場合、1とする。
            if (node.HasAttribute(XML_ARGUMENT_PRECISION))
            {
                // A missing or non-numeric precision counts as 1.
                if (double.TryParse(LanguageXmlSettings.getTranslatedValue(node.Attributes[XML_ARGUMENT_PRECISION]), out precision) == false)
                {
                    precision = 1;
                }
            }
            else
            {
                //preision属性が無い場合は等倍設定
                precision = 1;
            }

            //引数チェック
            if (argIndex != -1)
            {
                // Precision is stored on the argument in every case, whether the value is direct
                // or indirect.
                item.Arguments[argIndex].Precision = precision;

                if (valueType == VALUE_TYPE_DIRECT)
                {
                    if ((SoftManage.VersionCheck(FILE_VERSION_01, fileVersion) == 1) || (isStdFile))
                    {
                        if (isNoHasValue)
                        {

                            item.Arguments[argIndex].Value = "";
                            isNoHasValue = false;
                        }
                        else if (item.Arguments[argIndex].Unit == this.UNIT_BIN)
                        {
                            //単位により指令単位と掛け合わせないものは掛け合わせない
                            item.Arguments[argIndex].Value = Convert.ToString(devValue, 2);
                        }
                        else
                        {
                            // The device value 150 with precision 0.01 is shown as 1.5. With the
                            // unit bin, the device value 5 is shown as 101.
                            item.Arguments[argIndex].Value = ((double)(devValue * precision)).ToString();
                        }
                    }
                    else
                    {
                        if ((SoftManage.VersionCheck(ProgramSettingWindow.FILE_VERSION_01, fileVersion) == -1) ||
                            (SoftManage.VersionCheck(ProgramSettingWindow.FILE_VERSION_01, fileVersion) == 0))
                        {
                            if (node.HasAttribute(XML_ARGUMENT_VALUE))
                            {
                                item.Arguments[argIndex].Value = LanguageXmlSettings.getTranslatedValue(node.Attributes[XML_ARGUMENT_VALUE]);
                            }
                            else
                            {
                                errorLevel = 2;
                            }
                        }
                        else
                        {
                            errorLevel = 2;
                        }
                    }
                }
                else
                {
                    // An indirect argument stores IX followed by the device value, so 3 gives IX3.
                    item.Arguments[argIndex].ValueType = VALUE_TYPE_INDIRECT;
                    item.Arguments[argIndex].Value = VALUE_INDIRECT + devValue.ToString();
                }

                item.Arguments[argIndex].FontCollor = System.Windows.Media.Brushes.Black;

                // 比較モードかつエラーが有場合はエラー値を強調表示する。
                if ((this.isCompare == true) && (!string.IsNullOrEmpty(errValue)))
                {
                    // In compare mode, a value that raised an out-of-range event while it was
                    // being set is replaced by its raw value in red parentheses, such as (IX3) or
                    // (150). IsInputCheck is off while that text is written, and errValue is
                    // cleared afterwards.
                    item.Arguments[argIndex].IsInputCheck = false;
                    if (item.Arguments[argIndex].ValueType == VALUE_TYPE_INDIRECT)
                    {
                        item.Arguments[argIndex].Value = "(" + VALUE_INDIRECT + devValue.ToString() + ")";
                    }
                    else
                    {
                        item.Arguments[argIndex].Value = "(" + devValue.ToString() + ")";
                    }
                    item.Arguments[argIndex].IsInputCheck = true;
                    item.Arguments[argIndex].FontCollor = System.Windows.Media.Brushes.Red;

                    // Text longer than nine characters is drawn at font size 8.
                    if (item.Arguments[argIndex].Value.Length > 9)
                    {
                        item.Arguments[argIndex].FontSize = 8;
                    }
                    // ウィンドウ表示値のエラー値を消去
                    errValue = "";
                }
            }
            return item;
        }

        /// <summary>
        /// コピー
        ///</summary>
        private void copy()
        {
            // Serialises every selected row as a tab-separated line ending in CR: the three-digit
            // address, the command name, Arg0 to Arg7 and the explanation. The text goes into the
            // global ProgramSettingSelectedData value rather than the system clipboard, so any
            // window reading that value can paste it.
            var prgDs = this.Data as ProgramSettingDataSet;

            string selectData = "";
            foreach (ProgramSettingDataSet.CommandDataGridItem cmd in this.programSettingDataGrid.SelectedItems)
            {
                // The zero-padded address makes the lines sort by address as text, which paste
                // depends on. 256 rows fit in three digits, for example 005.
                string add = cmd.CommandAddress.ToString("000");
                string name = cmd.Name;
                string arg0 = cmd.Arg0.Value;
                string arg1 = cmd.Arg1.Value;
                string arg2 = cmd.Arg2.Value;
                string arg3 = cmd.Arg3.Value;
                string arg4 = cmd.Arg4.Value;
                string arg5 = cmd.Arg5.Value;
                string arg6 = cmd.Arg6.Value;
                string arg7 = cmd.Arg7.Value;
                string explanation = cmd.Explanation;
                selectData = selectData + add + TAB + name + TAB + arg0 + TAB + arg1 + TAB + arg2 + TAB + arg3 + TAB + arg4 + TAB + arg5 + TAB + arg6 + TAB + arg7 + TAB + explanation + CR;
            }

            global.SetValue(GlobalVariableSet.GlobalKeys.ProgramSettingSelectedData, selectData);
        }

        /// <summary>
        /// ペースト
        ///</summary>
        private void paste()
        {
            // Splits the buffer on CR and sorts the lines as text, so they come back in address
            // order, then writes them over consecutive rows starting at the selected row. A known
            // command replaces the row's command, then Arg0 to Arg7 and the explanation are set
            // from fields 2 to 10.
            var prgDs = this.Data as ProgramSettingDataSet;

            try
            {
                string copyData = GetGlobalKeyValue(GlobalVariableSet.GlobalKeys.ProgramSettingSelectedData);

                // 選択されている行を取得
                int selectedIndex = programSettingDataGrid.SelectedIndex;
                int pasteRow = selectedIndex;
                string[] pasteData = copyData.Split(CR[0]);

                #region ソート
                List<string> stringToSort = new List<string>();
                stringToSort.AddRange(pasteData);
                stringToSort.Sort();
                #endregion ソート

                foreach (string dataSet in stringToSort)
                {
                    // CRまたはLFだけのデータを飛ばす
                    if (dataSet.Length < 1 || dataSet == "\n" || dataSet == CR)
                    {
                        // The trailing CR leaves an empty element, which sorts first and is
                        // skipped.
                        continue;
                    }
                    string[] pasteDataSet = dataSet.Split(TAB[0]);
                    this.programSettingDataGrid.SelectedIndex = pasteRow;
                    string commandName;
                    // The name is written first, so the row shows the pasted name even when the
                    // catalog has no such command. The row then keeps its existing arguments.
                    commandName = pasteDataSet[1];
                    (this.programSettingDataGrid.SelectedItem as ProgramSettingDataSet.CommandDataGridItem).Name = commandName;

                    ProgramSettingDataSet.CommandDataGridItem commandInfo = this.getSelectedCommand(commandName);

                    if (commandInfo != null)
                    {
                        // A known command replaces the row by deleting it and inserting a fresh
                        // catalog copy at the same index, so the row count stays the same.
                        this.deleteRow(pasteRow);

                        int TmpCmdIndex = (this.convertCmdIndexToListIndex(commandInfo.Index));
                        this.addProgram(pasteRow, TmpCmdIndex, false, prgDs);
                        prgDs.DataGridItemList[pasteRow] = addEventHandler(prgDs.DataGridItemList[pasteRow]);

                        // For the FFFF catch-all entry, the pasted text is kept as both name and
                        // command number.
                        if (prgDs.DataGridItemList[pasteRow].CommandNo == COMMAND_NO_OTHER)
                        {
                            prgDs.DataGridItemList[pasteRow].Name = commandName;
                            prgDs.DataGridItemList[pasteRow].CommandNo = commandName;
                        }
                    }
                    // For the first five arguments, values tied to P161 or P800 take the matching
                    // unit as precision, and their pasted text is rounded by
                    // UnitUtility.GetRoundedString, unless it contains IX, which marks an indirect
                    // reference.
                    for (int i = 0; i <= 4; i++)
                    {
                        if (prgDs.DataGridItemList[pasteRow].Arguments[i].UnitRef == "P161")
                        {
                            prgDs.DataGridItemList[pasteRow].Arguments[i].Precision = this.commandUnit;
                            prgDs.DataGridItemList[pasteRow].Arguments[i].Value = prgDs.DataGridItemList[pasteRow].Arguments[i].Value;
                            if (pasteDataSet[i + 2].ToUpper().IndexOf("IX") == -1)
                            {
                                pasteDataSet[i + 2] = UnitUtility.GetRoundedString(pasteDataSet[i + 2], this.commandUnit);
                            }
                        }
                        else if (prgDs.DataGridItemList[pasteRow].Arguments[i].UnitRef == "P800")
                        {
                            prgDs.DataGridItemList[pasteRow].Arguments[i].Precision = this.masterCommandUnit;
                            prgDs.DataGridItemList[pasteRow].Arguments[i].Value = prgDs.DataGridItemList[pasteRow].Arguments[i].Value;
                            if (pasteDataSet[i + 2].ToUpper().IndexOf("IX") == -1)
                            {
                                pasteDataSet[i + 2] = UnitUtility.GetRoundedString(pasteDataSet[i + 2], this.masterCommandUnit);
                            }
                        }
                    }
                    this.programSettingDataGrid.SelectedIndex = pasteRow;
                    (this.programSettingDataGrid.SelectedItem as ProgramSettingDataSet.CommandDataGridItem).Arg0.Value = pasteDataSet[2];
                    (this.programSettingDataGrid.SelectedItem as ProgramSettingDataSet.CommandDataGridItem).Arg1.Value = pasteDataSet[3];
                    (this.programSettingDataGrid.SelectedItem as ProgramSettingDataSet.CommandDataGridItem).Arg2.Value = pasteDataSet[4];
                    (this.programSettingDataGrid.SelectedItem as ProgramSettingDataSet.CommandDataGridItem).Arg3.Value = pasteDataSet[5];
                    (this.programSettingDataGrid.SelectedItem as ProgramSettingDataSet.CommandDataGridItem).Arg4.Value = pasteDataSet[6];
                    (this.programSettingDataGrid.SelectedItem as ProgramSettingDataSet.CommandDataGridItem).Arg5.Value = pasteDataSet[7];
                    (this.programSettingDataGrid.SelectedItem as ProgramSettingDataSet.CommandDataGridItem).Arg6.Value = pasteDataSet[8];
                    (this.programSettingDataGrid.SelectedItem as ProgramSettingDataSet.CommandDataGridItem).Arg7.Value = pasteDataSet[9];
                    (this.programSettingDataGrid.SelectedItem as ProgramSettingDataSet.CommandDataGridItem).Explanation = pasteDataSet[10];

                    // Pasting stops at the last row, and any further lines are dropped.
                    if (this.programSettingDataGrid.Items.Count - 1 <= this.programSettingDataGrid.SelectedIndex)
                    {
                        break;
                    }
                    pasteRow += 1;
                }
                // The original selection is restored, and headers are refreshed for it.
                this.programSettingDataGrid.SelectedIndex = selectedIndex;
                //カレントがnullでなければアプリケーション操作によるDelete時にセルが更新ロックされないようにする
                this.programSettingDataGrid.CurrentCell = new DataGridCellInfo(this.programSettingDataGrid.SelectedItem, this.programSettingDataGrid.CurrentColumn);

                // 再描画を行う
                this.refreshIndex();
                refreshDataGridHeader(this.programSettingDataGrid.SelectedItem as ProgramSettingDataSet.CommandDataGridItem);
            }
            catch
            {
                // クリップボードデータの判断がつかないときそのまま処理を抜ける
            }
        }

        /// <summary>
        /// グローバル定数から名前を取得する
        /// </summary>
        /// <param name="key">定数時に設定しているkey</param>
        /// <returns></returns>
        public string GetGlobalKeyValue(GlobalVariableSet.GlobalKeys key)
        {
            // Returns the stored string, or an empty string when the key is absent or holds a
            // value that is not a string.
            string ret = "";

            if ((global.Contains(key)) && (global.GetValueType(key) == typeof(String)))
            {
                ret = global.GetValue(key) as string;
            }
            return ret;
        }

        /// <summary>
        /// Usb Open処理
        /// </summary>
        /// <returns> true Open成功 false Open失敗</returns>
        private bool usbReOpen()
        {
            // Only checks IsOpen. When the device is closed, it shows a message chosen by the
            // close reason, with its own text for a series mismatch, and returns false.
            bool isSuccess = true;
            if (usb.IsOpen)
            {
                isSuccess = true;
            }
            else
            {
                if (usb.IsOpenReason == Usb.Usb.USBCloseReason.AbnormalFlameID)
                {
                    // 書き込めない場合エラーを出力
                    MessageBoxW(IntPtr.Zero, USB_ACCESS_ERROR, DIALOG_TITLE, 0x2010);
                }
                else if (usb.IsOpenReason == Usb.Usb.USBCloseReason.DevTypeMismatch)
                {
                    MessageBoxW(IntPtr.Zero, COMMON_DIFF_SERIES_ERROR, DIALOG_TITLE, 0x2010);
                }
                else
                {
                    // 書き込めない場合エラーを出力
                    MessageBoxW(IntPtr.Zero, USB_ACCESS_ERROR, DIALOG_TITLE, 0x2010);
                }
                isSuccess = false;
            }

            return isSuccess;
        }

        /// <summary>
        /// ソフトウェアバージョンを取得
        ///</summary>
        private int checkSoftwareVersion()
        {
            // Reads a long value from the table area at a fixed address, or returns -1 when USB is
            // not open.
            int currentVersion = -1;
            if (usbReOpen() == true)
            {
                currentVersion = usb.ReadLongData(Usb.Usb.DeviceTypes.TableArea, 0x2348, Usb.Usb.AccessModeCheck.DoAccessModeCheck);
            }
            return currentVersion;
        }

        /// <summary>
        /// GSEL指令チェック
        /// </summary>
        /// <returns>True(2,3以外) false(2,3)</returns>
        private bool checkGselCommand()
        {
            // Checks every row and shows one message, with address, name and value, for each GSEL
            // row whose Arg6 selects GSEL2 or GSEL3. It returns false when any such row was found.
            bool isDoWrite = true;
            ProgramSettingDataSet prgObject = this.Data as ProgramSettingDataSet;
            foreach (ProgramSettingDataSet.CommandDataGridItem cmd_Obj in prgObject.DataGridItemList)
            {
                if ((cmd_Obj.Name.Equals("GSEL")) && ((cmd_Obj.Arg6.Value.Equals("GSEL2")) || (cmd_Obj.Arg6.Value.Equals("GSEL3"))))
                {
                    MessageBox.Show(this.WARNNING_FORBIDDEN_PARAMETER + "\n" +
                        string.Format(LanguageXmlSettings.getValue("programSettingGSEL_Check"), cmd_Obj.CommandAddress, cmd_Obj.Name, cmd_Obj.Arg6.Value),
                        DIALOG_TITLE, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Exclamation);
                    isDoWrite = false;
                }
            }
            return isDoWrite;
        }

        /// <summary>
        /// ジャンプ命令の位置チェック
        ///</summary>
        /// <param name="index">挿入した行番号</param>
        private void checkJumpCommandOnInsert(int index)
        {
            // Every row whose Arg3 is a JADR or CADR target gets its target moved down by one when
            // it is at or after the inserted index, so it still points at the same command.
            // Inserting at row 3 turns target 5 into 6 and leaves 2 alone. A target for which
            // target plus one leaves Arg3's range stays unchanged and causes one warning.
            int cadr = 0;
            bool result = true;
            foreach (ProgramSettingDataSet.CommandDataGridItem item in this.programSettingDataGrid.Items)
            {
                if (item.Arg3.Name == "JADR" || item.Arg3.Name == "CADR")
                {
                    // A non-numeric target counts as 0, because int.TryParse writes 0 on failure.
                    int.TryParse(item.Arg3.Value, out cadr);
                    if (cadr + 1 > item.Arg3.ValueMax || cadr + 1 < item.Arg3.ValueMin)
                    {
                        result = false;
                    }
                    else if (index <= cadr)
                    {
                        item.Arg3.Value = (cadr = cadr + 1).ToString();
                    }
                }
            }

            if (result == false)
            {
                MessageBox.Show(PROGRAM_CALLJUMP_ADDRESS_ERROR, DIALOG_TITLE, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Exclamation);
            }
        }
        /// <summary>
        /// ジャンプ命令の位置チェック
        ///</summary>
        /// <param name="index">削除した行番号</param>
        private void checkJumpCommandOnDelete(int index)
        {
            // Mirror of the insert case: a target after the deleted index moves up by one, so
            // deleting row 3 turns 5 into 4, while a target equal to the deleted row stays. The
            // range test of target minus one runs for every JADR or CADR row, so a target already
            // at the minimum warns even when it would not move.
            int cadr = 0;
            bool result = true;
            foreach (ProgramSettingDataSet.CommandDataGridItem item in this.programSettingDataGrid.Items)
            {
                if (item.Arg3.Name == "JADR" || item.Arg3.Name == "CADR")
                {
                    int.TryParse(item.Arg3.Value, out cadr);
                    if (cadr - 1 > item.Arg3.ValueMax ||
                        cadr - 1 < item.Arg3.ValueMin)
                    {
                        result = false;
                    }
                    else if (index < cadr)
                    {
                        item.Arg3.Value = (cadr = cadr - 1).ToString();
                    }
                }
            }

            if (result == false)
            {
                MessageBox.Show(PROGRAM_CALLJUMP_ADDRESS_ERROR, DIALOG_TITLE, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Exclamation);
            }
        }

        /// <summary>
        /// Hex値かどうかを確認する
        ///</summary>
        private bool HexCheck(string input)
        {
            // 正規表現と文字列が一致するかどうか、bool値で返す。
            bool res = false;
            // True for one or more hex digits of either case and nothing else, such as 3c. An
            // empty string and 0x1F are both false.
            if (Regex.IsMatch(input, "^[0-9a-fA-F]+$"))
            {
                res = true;
            }
            else
            {
                res = false;
            }
            return res;
        }

        /// <summary>
        /// データ書き込みを行う
        ///</summary>
        /// <param name="win">ウィンドウ</param>
        /// <param name="unitValue">単位デバイス値</param>
        public void WriteToDevice(Window win, int unitValue)
        {
            // Writes the program unit, then sends the rows two at a time through
            // DecodeProgramCommand. Each pair goes to PROGRAM_ADDRESS_OFFSET plus ten times its
            // first row index, so rows 0 and 1 go to 2000 and rows 4 and 5 to 2040. The first
            // failed write stops with a message, and a command number or binary text that cannot
            // be parsed raises FormatException.
            ProgramSettingDataSet prgDs = this.Data as ProgramSettingDataSet;
            List<Usb.Usb.ProgramCommand> cmdLst = new List<Usb.Usb.ProgramCommand>();
            Usb.Usb.ProgramCommand cmd = new Usb.Usb.ProgramCommand();
            Usb.Usb.ProgramCommand cmd2 = new Usb.Usb.ProgramCommand();
            // setPlus is 1/256, so each pair adds 0.78125 to the progress value and 128 pairs
            // reach 100.
            double setPlus = (100 / 256.0) / 100;
            ProgressReportWindow prw = new ProgressReportWindow(win, System.Windows.Visibility.Collapsed);
            prw.Value = 0;
            prw.Show();
            this.IsEnabled = false;

            try
            {
                WriteToProgramUnit(unitValue);

                for (int i = 0; i < prgDs.DataGridItemList.Count; i += 2)
                {
                    cmdLst.Clear();
                    cmd = this.DecodeProgramCommand(prgDs.DataGridItemList[i]);
                    cmdLst.Add(cmd);
                    // With an odd number of rows, the last call sends a single command.
                    if (prgDs.DataGridItemList.Count > i + 1)
                    {
                        cmd2 = this.DecodeProgramCommand(prgDs.DataGridItemList[i + 1]);
                        cmdLst.Add(cmd2);
                    }

                    if (usb.writeProgramCode(cmdLst, PROGRAM_ADDRESS_OFFSET + (i * 10)) == false)
                    {
                        //書込み失敗時、エラーダイアログを出す
                        MessageBoxW(IntPtr.Zero, USB_ACCESS_ERROR, DIALOG_TITLE, 0x2010);
                        break;
                    }

                    prw.Value = prw.Value + (setPlus * 2 * 100);
                }
            }
            catch (UsbException)
            {
                //デバイスとの通信に失敗した時、エラーダイアログを出す
                MessageBoxW(IntPtr.Zero, USB_ACCESS_ERROR, DIALOG_TITLE, 0x2010);
            }
            catch (FormatException)
            {
                // 指令コードを数値化できない時、エラーダイアログを出す
                MessageBox.Show(MESSAGE_SETTING_DATA_ERROR, DIALOG_TITLE, MessageBoxButton.OK, MessageBoxImage.Hand);
            }
            finally
            {
                // After a 200 ms pause the progress window closes, addresses are renumbered and
                // the window is enabled again, on success or failure.
                Thread.Sleep(200);
                prw.Close();
                refreshIndex();
                this.IsEnabled = true;
            }
        }

        /// <summary>
        /// デバイスから読み込み
        ///</summary>
        /// <param name="win">ウィンドウ</param>
        public void ReadFromDevice(Window win)
        {
            // Reads PROGRAM_MAX_ROW rows as 128 pairs from the same addresses WriteToDevice uses,
            // and decodes each pair into the existing rows i and i + 1. The grid therefore must
            // already hold at least 256 rows. A null read stops with a message, and the rows
            // replaced before that point keep their new values.
            List<Usb.Usb.ProgramCommand> cmdLst = new List<Usb.Usb.ProgramCommand>();
            ProgramSettingDataSet prgDs = this.Data as ProgramSettingDataSet;

            double setPlus = (100 / 256.0) / 100;
            ProgressReportWindow prw = new ProgressReportWindow(win, System.Windows.Visibility.Collapsed);
            prw.Value = 0;
            prw.Show();
            this.IsEnabled = false;

            for (int i = 0; i < PROGRAM_MAX_ROW; i += 2)
            {
                cmdLst = usb.readProgramCode(PROGRAM_ADDRESS_OFFSET + (i * 10));

                // cmdLst holds the two commands of the pair, in row order.
                if (cmdLst != null)
                {
                    this.EncodeProgramCommand(i, cmdLst[0], prgDs);
                    this.EncodeProgramCommand(i + 1, cmdLst[1], prgDs);
                    prw.Value = prw.Value + (setPlus * 2 * 100);
                }
                else
                {
                    //読込み中にデバイスとの通信に失敗した時、エラーダイアログを出す
                    MessageBoxW(IntPtr.Zero, USB_ACCESS_ERROR, DIALOG_TITLE, 0x2010);
                    break;
                }
            }

            Thread.Sleep(200);
            prw.Close();
            refreshIndex();
            this.IsEnabled = true;

            // The dirty flag is cleared only when reading on behalf of another window. A read
            // started from this window leaves the flag as it was.
            if (this != win)
            {
                ((ProgramSettingDataSet)this.Data).IsDirty = false;
            }
        }

        /// <summary>
        /// プログラム指令をユーザー向けに変換する
        ///</summary>
        /// <param name="index">プログラム位置</param>
        /// <param name="cmd">使用プロトコル</param>
        public ProgramSettingDataSet.CommandDataGridItem EncodeProgramCommand(int index, Usb.Usb.ProgramCommand cmd, ProgramSettingDataSet prgDs, bool inIsCompare = false)
        {
            #region 変数

            // Turns one device command into row index. The code becomes two uppercase hex digits,
            // so 165 gives A5 and 5 gives 05, and these are looked up in the catalog by command
            // number. The row is overwritten with the matching template, then each of the eight
            // argument slots is filled.
            this.isCompare = inIsCompare;
            // 使用プロトコルコードを取得
            string raw = (cmd.Code).ToString("X2");
            int commandIndex = 0;

            bool HasIndData = false;  // 間接コードが存在するか
            // 変換用クラス
            ProgramSettingDataSet.CommandDataGridItem commandInfo = new ProgramSettingDataSet.CommandDataGridItem();
            bool hasCommand = false;
            #endregion 変数

            #region ユーザー定義指令データ取得


            foreach (ProgramSettingDataSet.CommandDataGridItem item in prgDs.DataGridCommandList)
            {
                // The loop stops at the first catalog entry with the same command number, and its
                // catalog position is found through its Index.
                if (item.CommandNo == raw)
                {
                    commandInfo.CopyFrom(item, true);
                    commandIndex = this.convertCmdIndexToListIndex(item.Index);
                    hasCommand = true;
                    break;
                }
                else
                {
                    hasCommand = false;
                }
            }

            // 検索できなかった場合、その他が登録されるように使用プロトコルコード格納
            if (hasCommand == false)
            {
                // A code that is not listed uses the UNKNOWN template and carries the hex code as
                // both name and command number.
                commandIndex = this.ConvertCmdNameToListIndex(COMMAND_NAME_UNKNOWN);
                commandInfo.CopyFrom(prgDs.DataGridCommandList[commandIndex], true);
                commandInfo.Name = raw;
                commandInfo.CommandNo = raw;
            }

            #endregion ユーザー定義指令データ取得

            // The row is overwritten in place through CopyFrom, which is why the target row must
            // already exist.
            prgDs.DataGridItemList[index].CopyFrom(prgDs.DataGridCommandList[commandIndex], true);

            addEventHandler(prgDs.DataGridItemList[index]);

            // Name and command number have to be set again, because CopyFrom has just restored the
            // template's values.
            if (hasCommand == false)
            {
                prgDs.DataGridItemList[index].Name = raw;
                prgDs.DataGridItemList[index].CommandNo = raw;
            }

            // Slots 0 to 4 can be indirect: a non-zero FlagDT gives IX with a two-digit RAM
            // number, so 7 gives IX07. Slots 5 to 7, and all direct slots, go to the setter for
            // listed or unlisted commands.
            for (int j = 0; j < 8; j++)
            {
                if (j <= 4)
                {
                    if (cmd.FlagDT[j] != 0)
                    {
                        ProgramSettingDataSet.Argument argument = prgDs.DataGridItemList[index].Arguments[j];
                        argument.ValueType = VALUE_TYPE_INDIRECT;
                        argument.Value = VALUE_INDIRECT + cmd.ValDT[j].ToString("00");
                        argument.FontCollor = System.Windows.Media.Brushes.Black;
                        //精度もコピー
                        ReflectRefPrecision(argument);

                        // 比較モードかつエラー値がある場合は強調表示する。
                        if ((this.isCompare == true) && (!string.IsNullOrEmpty(errValue)))
                        {
                            // In compare mode with a recorded errValue, the indirect text is shown
                            // in red parentheses at font size 8, and errValue is cleared.
                            argument.IsInputCheck = false;
                            argument.Value = "(" + VALUE_INDIRECT + cmd.ValDT[j].ToString("00") + ")";
                            argument.IsInputCheck = true;
                            argument.FontCollor = System.Windows.Media.Brushes.Red;
                            argument.FontSize = 8;
                            errValue = "";
                        }

                        HasIndData = true;
                    }
                }

                if (HasIndData == false)
                {
                    if (hasCommand == true)
                    {
                        // 通常登録
                        prgDs.DataGridItemList[index] = this.SetDirectDataForNormalCommand(prgDs, cmd, commandInfo, j, index);
                    }
                    else
                    {
                        // 未定義指令登録
                        prgDs.DataGridItemList[index] = this.SetDirectDataForOtherCommand(prgDs, cmd, commandInfo, j, index);
                    }
                }

                // HasIndData is reset for each slot, so an indirect slot does not skip the direct
                // data of the next slot.
                HasIndData = false;
            }

            this.isCompare = false;

            return prgDs.DataGridItemList[index];
        }

        /// <summary>
        /// 引数の精度を反映させる
        ///</summary>
        private void ReflectRefPrecision(ProgramSettingDataSet.Argument argument)
        {
            // Only P161 arguments take the command unit here. P800 arguments keep their template
            // precision.
            if (argument.UnitRef == "P161")
            {
                argument.Precision = this.commandUnit;
            }
        }


        /// <summary>
        /// 通常登録指令の直接データ設定処理
        ///</summary>
        /// <param name="cmd">ドライバから取得した結果</param>
        /// <param name="getCmd">該当する指令製品値一式</param>
        /// <param name="argCol">引数カラム</param>
        /// <param name="currentRowNum">現在の指令Index</param>
        private ProgramSettingDataSet.CommandDataGridItem SetDirectDataForNormalCommand(ProgramSettingDataSet prgDs, Usb.Usb.ProgramCommand cmd, ProgramSettingDataSet.CommandDataGridItem getCmd, int argCol, int currentRowNum)
        {
            // 単位が「bin」の場合
            if (getCmd.Arguments[argCol].Unit == this.UNIT_BIN)
            {

                // A bin argument writes into Arg3 whatever argCol is. ValDT[8] is the flag that
                // DecodeProgramCommand sets when an Arg3 named OUT or M is non-empty, so 0 reads
                // back as an empty Arg3, and otherwise the value is shown in binary, 5 as 101.
                if (cmd.ValDT[8] == 0)
                {
                    // 展開対象指令の引数数値情報を上書き
                    prgDs.DataGridItemList[currentRowNum].Arg3.Value = "";
                }
                else
                {
                    // 展開対象指令の引数数値情報を上書き
                    prgDs.DataGridItemList[currentRowNum].Arg3.Value = Convert.ToString(cmd.ValDT[argCol], 2);

                    // 比較モードかつ数値が変更されている場合強調表示する。
                    if ((this.isCompare == true) && (!string.IsNullOrEmpty(errValue)))
                    {
                        prgDs.DataGridItemList[currentRowNum].Arg3.IsInputCheck = false;
                        prgDs.DataGridItemList[currentRowNum].Arg3.Value = "(" + Convert.ToString(cmd.ValDT[argCol], 2) + ")";
                        prgDs.DataGridItemList[currentRowNum].Arg3.IsInputCheck = true;
                        prgDs.DataGridItemList[currentRowNum].Arguments[argCol].FontCollor = System.Windows.Media.Brushes.Red;

                        if (prgDs.DataGridItemList[currentRowNum].Arguments[argCol].Value.Length > 9)
                        {
                            prgDs.DataGridItemList[currentRowNum].Arguments[argCol].FontSize = 8;
                        }
                        // ウィンドウ表示値のエラー値を消去
                        errValue = "";
                    }
                }
            }
            // 入力可能な引数は数値として登録
            else if (getCmd.Arguments[argCol] is ProgramSettingDataSet.InputableArgument)
            {
                // Input arguments take the unit precision for P161 or P800 and are formatted by
                // ValueFormat, so device value 150 at 0.01 gives 1.50.
                if (getCmd.Arguments[argCol].UnitRef.Equals("P161"))
                {
                    prgDs.DataGridItemList[currentRowNum].Arguments[argCol].Precision = this.commandUnit;
                }
                else if (getCmd.Arguments[argCol].UnitRef.Equals("P800"))
                {
                    prgDs.DataGridItemList[currentRowNum].Arguments[argCol].Precision = this.masterCommandUnit;
                }

                string tmpArgData;
                tmpArgData = ValueFormat(cmd.ValDT[argCol], prgDs.DataGridItemList[currentRowNum].Arguments[argCol].Precision);

                // An argument named M is shown empty when the ValDT[8] flag is 0.
                if ((cmd.ValDT[8] == 0) && (getCmd.Arguments[argCol].Name == "M"))
                {
                    prgDs.DataGridItemList[currentRowNum].Arguments[argCol].Value = "";
                }
                else
                {
                    prgDs.DataGridItemList[currentRowNum].Arguments[argCol].Value = tmpArgData;

                    // 比較モードかつ数値が変更されている場合強調表示する。
                    if ((this.isCompare == true) && (!string.IsNullOrEmpty(errValue)))
                    {
                        prgDs.DataGridItemList[currentRowNum].Arguments[argCol].IsInputCheck = false;
                        prgDs.DataGridItemList[currentRowNum].Arguments[argCol].Value = "(" + cmd.ValDT[argCol].ToString() + ")";
                        prgDs.DataGridItemList[currentRowNum].Arguments[argCol].IsInputCheck = true;
                        prgDs.DataGridItemList[currentRowNum].Arguments[argCol].FontCollor = System.Windows.Media.Brushes.Red;
                        if (prgDs.DataGridItemList[currentRowNum].Arguments[argCol].Value.Length > 9)
                        {
                            prgDs.DataGridItemList[currentRowNum].Arguments[argCol].FontSize = 8;
                        }
                        // ウィンドウ表示値のエラー値を消去
                        errValue = "";
                    }
                }
            }
            else if (getCmd.Arguments[argCol] is ProgramSettingDataSet.SelectableArgument)
            {
                // Selectable arguments show the caption for the device value. When GetCaption
                // fails outside compare mode, the candidate text it returned is shown. In compare
                // mode, a failure or a recorded errValue shows the raw value as (value) in red.
                ProgramSettingDataSet.Argument param = prgDs.DataGridItemList[currentRowNum].Arguments[argCol];
                ProgramSettingDataSet.SelectableArgument from = getCmd.Arguments[argCol] as ProgramSettingDataSet.SelectableArgument;
                int value = cmd.ValDT[argCol];
                string candidate = string.Empty;
                string caption = string.Empty;
                bool result = from.GetCaption(value, out caption, out candidate);
                if (result == false && this.isCompare == false)
                {
                    caption = candidate;
                }
                param.Value = caption;

                // 比較モードかつ数値が変更されている場合強調表示する。
                if (this.isCompare == true)
                {
                    if ((!string.IsNullOrEmpty(errValue)) || (result == false))
                    {
                        param.IsInputCheck = false;
                        param.Value = string.Format("({0})", value);
                        param.IsInputCheck = true;
                        param.FontCollor = System.Windows.Media.Brushes.Red;
                        if (param.Value.Length > 9)
                        {
                            param.FontSize = 8;
                        }
                        // ウィンドウ表示値のエラー値を消去
                        errValue = "";
                    }
                }
            }

            return prgDs.DataGridItemList[currentRowNum];
        }

        /// <summary>
        /// 未定義指令の引数直接データ設定処理
        ///</summary>
        /// <param name="cmd">ドライバから取得した結果</param>
        /// <param name="getCmd">該当する指令製品値一式</param>
        /// <param name="argCol">引数カラム</param>
        /// <param name="currentRowNum">現在の指令Index</param>
        private ProgramSettingDataSet.CommandDataGridItem SetDirectDataForOtherCommand(ProgramSettingDataSet prgDs, Usb.Usb.ProgramCommand cmd, ProgramSettingDataSet.CommandDataGridItem getCmd, int argCol, int currentRowNum)
        {
            // 未定義指令は引数なしなので、無条件でデータを保持させてよい
            string tmpArgData = ValueFormat(cmd.ValDT[argCol], prgDs.DataGridItemList[currentRowNum].Arguments[argCol].Precision);
            // Formats the device value with the precision that the UNKNOWN template gave this
            // slot.
            prgDs.DataGridItemList[currentRowNum].Arguments[argCol].Value = tmpArgData;

            return prgDs.DataGridItemList[currentRowNum];
        }

        /// <summary>
        /// デバイス値を精度に応じた表示文字列に変換する
        ///</summary>
        /// <param name="originalValue">デバイス値</param>
        /// <param name="precision">該当引数の精度</param>
        /// <returns>表示文字列</returns>
        public string ValueFormat(int originalValue, double precision)
        {
            //単位の小数点以下桁数を取得
            int n = Convert.ToInt32(Math.Abs(Math.Log(precision, 10)));
            // The number of decimals is the absolute base-10 logarithm of the precision, rounded
            // to an integer. 0.01 gives 2, so 150 becomes 1.50; 1 gives 0, so 150 stays 150.
            double Value = originalValue * precision;
            return String.Format("{0:f" + n + "}", Value);
        }

        /// <summary>
        /// 指令に設定されている引数数分、DataSetに内容を設定
        /// </summary>
        /// <param name="rowNum">挿入する行番号</param>
        /// <param name="commandListNum">指令配列番の位置</param>
        /// <param name="isAddRow">行を追加する時True</param>
        /// <param name="prgDs">データセット</param>
        private void addProgram(int rowNum, int commandListNum, bool isAddRow, ProgramSettingDataSet prgDs)
        {
            // Inserts at rowNum a copy of the catalog entry at commandListNum, with handlers
            // attached. For any rowNum other than -1 the copy is inserted. For -1, it is inserted
            // only when isAddRow is set or the catalog has more than PROGRAM_MAX_ROW entries.
            ProgramSettingDataSet.CommandDataGridItem item = new ProgramSettingDataSet.CommandDataGridItem();

            if (isAddRow == true || rowNum != -1 || prgDs.DataGridCommandList.Count > PROGRAM_MAX_ROW)
            {
                item.CopyFrom(prgDs.DataGridCommandList[commandListNum], true);
                // Name is assigned to itself so that its setter runs after the copy.
                item.Name = item.Name;

                item = addEventHandler(item);

                prgDs.DataGridItemList.Insert(rowNum, item);
            }
        }

        /// <summary>
        /// プログラム指令結果をドライバ送信用に変換する
        ///</summary>
        /// <param name="item">プログラム指令設定</param>
        public Usb.Usb.ProgramCommand DecodeProgramCommand(ProgramSettingDataSet.CommandDataGridItem item)
        {
            // 変数
            Usb.Usb.ProgramCommand cmdMain = new Usb.Usb.ProgramCommand();
            // Converts a row to a device command. The command number is parsed as hex into Code,
            // so A5 gives 165, and each of eight slots is filled from its argument text. Empty
            // slots are cleared. Slots 0 to 4 whose text starts with IX and has more than two
            // characters become indirect, so IX12 gives flag 1 and value 12.
            ProgramSettingDataSet prgDs = this.Data as ProgramSettingDataSet;
            bool HasIndData = false;
            int tmpIntVal = 0;
            double tmpDoubleVal = 0;

            // 指令をデバイス用数値に登録
            cmdMain.Code = Convert.ToInt32(item.CommandNo, 16);

            // 引数分のforを回し、引数のデバイス用数値に登録
            for (int j = 0; j < 8; j++)
            {
                if (item.Arguments[j] is ProgramSettingDataSet.EmptyArgument)
                {
                    item.Arguments[j].Value = "";
                }
                else if (j <= 4)
                {
                    // まずは引数入力文字列から間接RAM参照指示を無条件でチェックし、あった場合フラグを立てる
                    if (item.Arguments[j].Value.Length > 2)
                    {
                        if (item.Arguments[j].Value.Substring(0, 2) == VALUE_INDIRECT)
                        {
                            cmdMain.FlagDT[j] = 1;
                            if (int.TryParse(item.Arguments[j].Value.Substring(2), out tmpIntVal))
                            {
                                cmdMain.ValDT[j] = tmpIntVal;
                                HasIndData = true;
                            }
                        }
                    }
                    else
                    {
                        cmdMain.FlagDT[j] = 0;
                    }

                    // ValDT[8] records whether an Arg3 named OUT or M holds a value.
                    // EncodeProgramCommand reads the same flag to decide whether Arg3 is shown
                    // empty.
                    if (item.Arg3.Name == "OUT" || item.Arg3.Name == "M")
                    {
                        if (item.Arg3.Value != "")
                        {
                            cmdMain.ValDT[8] = 1;
                        }
                        else
                        {
                            cmdMain.ValDT[8] = 0;
                        }
                    }
                }

                // Bin text is parsed in base 2, so 101 gives 5, and an empty text gives 0.
                if (HasIndData == false)
                {
                    // 精度を掛けて、ドライバ用の数値に変換
                    // 単位が「bin」の場合
                    if (item.Arguments[j].Unit == this.UNIT_BIN)
                    {
                        if (item.Arguments[j].Value != "")
                        {
                            cmdMain.ValDT[j] = Convert.ToInt32(item.Arguments[j].Value, 2);
                        }
                        else
                        {
                            cmdMain.ValDT[j] = 0;
                        }
                    }
                    else if (item.Arguments[j] is ProgramSettingDataSet.InputableArgument)
                    {
                        // Input arguments tied to P161 or P800 go through CalcValDTValue with the
                        // matching unit. One with another non-empty UnitRef leaves the slot as it
                        // was. One without UnitRef is divided by its own precision and rounded, so
                        // 1.5 at 0.01 gives 150.
                        if (item.Arguments[j].UnitRef != "")
                        {
                            if (double.TryParse(item.Arguments[j].Value, out tmpDoubleVal))
                            {
                                if (item.Arguments[j].UnitRef == "P161")
                                {
                                    cmdMain.ValDT[j] = CalcValDTValue(tmpDoubleVal, this.commandUnit);
                                }
                                else if (item.Arguments[j].UnitRef == "P800")
                                {
                                    cmdMain.ValDT[j] = CalcValDTValue(tmpDoubleVal, this.masterCommandUnit);
                                }
                            }
                        }
                        else
                        {
                            if (double.TryParse(item.Arguments[j].Value, out tmpDoubleVal))
                            {
                                if (item.Arguments[j].Precision != 0)
                                {
                                    cmdMain.ValDT[j] = (int)Math.Round(tmpDoubleVal / item.Arguments[j].Precision);
                                }
                                else
                                {
                                    cmdMain.ValDT[j] = (int)tmpDoubleVal;
                                }
                            }
                        }
                    }
                    else if (item.Arguments[j] is ProgramSettingDataSet.SelectableArgument)
                    {
                        // Selectable arguments send their DeviceValue, and a null leaves the slot
                        // unchanged.
                        var value = (item.Arguments[j] as ProgramSettingDataSet.SelectableArgument).DeviceValue;
                        if (value != null)
                        {
                            cmdMain.ValDT[j] = (int)value;
                        }
                    }
                }

                HasIndData = false;
            }

            return cmdMain;
        }

        /// <summary>値を精度で割る。
        ///</summary>
        /// <param name="tmpDoubleVal">入力された値</param>
        /// <param name="commandUnit">指令単位</param>
        /// <returns>デバイス値</returns>
        private int CalcValDTValue(double tmpDoubleVal, double commandUnit)
        {
            // Scales a display value to a device integer by the number of decimals in the unit. A
            // unit below 1 is multiplied by 10 until it equals 1, twice for 0.01, and the value is
            // multiplied by 10 the same number of times. The scaled value is then rounded half
            // away from zero, with a small tolerance of baseValue, 0.001 for two decimals.
            int intWorkVal1 = 0;
            int intWorkVal2 = 0;
            double doubleWorkVal = tmpDoubleVal;
            int decimalCountNum = 0;
            double baseValue = 0.1;

            //一行にしたら計算できなかったので、以下同値の処理です。
            if (commandUnit < 1.0)
            {
                int tmpint = 0;
                while (commandUnit != 1.0)
                {
                    commandUnit *= 10;
                    tmpint++;
                }
                decimalCountNum = tmpint;
            }
            else
            {
                decimalCountNum = 0;
            }

            for (int k = 0; k < (decimalCountNum); k++)
            {
                doubleWorkVal = doubleWorkVal * 10.0;
                baseValue = baseValue * 0.1;
            }

            // 切り捨て誤差整合
            intWorkVal2 = (int)doubleWorkVal;

            // 小数点以下第1位を四捨五入
            if (doubleWorkVal > 0)
            {
                doubleWorkVal = doubleWorkVal + 0.5;
            }
            else
            {
                doubleWorkVal = doubleWorkVal - 0.5;
            }

            // 切り捨て
            intWorkVal1 = (int)doubleWorkVal;

            // 小数桁がない場合はそのまま
            if (decimalCountNum == 0)
            {
                // Without decimals, the half-away-from-zero result is returned directly, so 2.5
                // gives 3 and -2.5 gives -3.
                return intWorkVal1;
            }
            else
            {
                // -0.1と-0.2が0.00999999となるため10.0E-09で比較
                if ((intWorkVal1 - intWorkVal2) > (0.0 + 10.0E-09))
                {
                    // A result above the truncated value is returned as it is: 1.236 at 0.01
                    // scales to 123.6, truncates to 123 and rounds to 124.
                    return intWorkVal1;
                }
                // -0.2.... が0.1になる
                else if ((int)(doubleWorkVal - intWorkVal1 + baseValue) > 0)
                {
                    // Otherwise a scaled fraction of at least 0.5 minus baseValue still rounds up,
                    // so 1.234995 at 0.01 scales to about 123.4995 and gives 124, while 1.23 gives
                    // 123.
                    return intWorkVal1 + 1;
                }
                // ０に戻す
                else
                {
                    return intWorkVal1;
                }
            }
        }

        /// <summary>
        /// 古いファイルの取り込み
        /// </summary>
        /// <param name="path">ファイルパス</param>
        public bool SetOldFileToDataSet(string path)
        {
            // Imports the older comma-separated form, read with the system default encoding. Only
            // lines with 11 or 12 fields whose first field is DATA are used, as in
            // DATA,5,MOV,a0,…,a7,remark. An unknown command or a non-numeric address stops the
            // import and returns false, and so does a file without any DATA line.
            bool readFlag = false;
            int tmpIntVal = 0;
            ProgramSettingDataSet prgDs = this.Data as ProgramSettingDataSet;

            // 初期化
            prgDs.DataGridItemList.Clear();

            // CSVファイル
            string[] line;

            // 読み込みストリーム
            string adrString = "";
            string commandString = "";
            string[] argString = new string[9];

            // ファイル読み込み
            using (System.IO.StreamReader sr = new System.IO.StreamReader(path, System.Text.Encoding.Default))
            {
                // １行ずつ読み込み、カンマ区切りの配列にする
                while (sr.Peek() != -1)
                {
                    // CSVデータの配列を一行読み込む
                    line = sr.ReadLine().Split(',');

                    // 項目数が一致しないデータは読み飛ばす
                    if (line.GetLength(0) != 11 && line.GetLength(0) != 12)
                    {
                        continue;
                    }

                    // データ判断
                    if (line[0] == "DATA")
                    {
                        // CSV文と判断
                        readFlag = true;

                        // アドレス受け取り
                        adrString = line[1];

                        // Command 受け取り
                        commandString = line[2];

                        // 引数の受け取り
                        for (int i = 3; i < line.Length; i++)
                        {
                            argString[i - 3] = line[i];
                        }

                        // 情報の格納
                        ProgramSettingDataSet.CommandDataGridItem item = new ProgramSettingDataSet.CommandDataGridItem();


                        // The command is matched by name or number, and a hex code up to FF maps
                        // to UNKNOWN, whose copy then takes the file's text as both name and
                        // number.
                        ProgramSettingDataSet.CommandDataGridItem selectionResult = this.getSelectedCommand(commandString);
                        if (selectionResult == null)
                        {
                            readFlag = false;
                            break;
                        }
                        item.CopyFrom(selectionResult, true);



                        if (item.Name == COMMAND_NAME_UNKNOWN)
                        {
                            item.Name = commandString;
                            item.CommandNo = commandString;
                        }

                        if (int.TryParse(adrString, out tmpIntVal))
                        {
                            item.CommandAddress = tmpIntVal;
                        }
                        else
                        {
                            readFlag = false;
                            break;
                        }

                        // Arguments tied to P161 or P800 take the matching unit as their precision
                        // and unit text. Argument text starting with IX is marked indirect, and
                        // all other text direct.
                        for (int i = 0; i <= 7; i++)
                        {
                            // 設定単位参照であれば、指令単位用の精度を設定
                            if (item.Arguments[i].UnitRef == "P161")
                            {
                                item.Arguments[i].Precision = this.commandUnit;
                                item.Arguments[i].Unit = this.settingUnit;
                            }
                            else if (item.Arguments[i].UnitRef == "P800")
                            {
                                item.Arguments[i].Precision = this.masterCommandUnit;
                                item.Arguments[i].Unit = this.masterSettingUnit;
                            }

                            // 間接指定かどうかを判定する
                            if (argString[i].IndexOf(VALUE_INDIRECT) == 0)
                            {
                                item.Arguments[i].ValueType = VALUE_TYPE_INDIRECT;
                            }
                            else
                            {
                                item.Arguments[i].ValueType = VALUE_TYPE_DIRECT;
                            }

                            item.Arguments[i].Value = argString[i];

                        }

                        // 備考
                        item.Explanation = argString[8];

                        item = addEventHandler(item);

                        prgDs.DataGridItemList.Add(item);
                    }
                }
            }

            // 読み込みが成功している場合のみ表示を行う
            if (readFlag == true)
            {
                // The grid is rebound only on success. On failure, the list stays cleared or
                // partly filled.
                this.DataContext = prgDs.DataGridItemList;
            }
            return readFlag;
        }

        /// <summary>
        /// 使用しているモータに応じた設定ファイル情報を返却する
        ///</summary>
        /// <returns>設定ファイル情報文字列</returns>
        public string GetSettingFileKey()
        {
            // Maps the driver function key D, C1, C3 or C6 to a resource key name. Any other
            // function gives an empty string.
            string retStr = "";
            switch (GetGlobalKeyValue(GlobalVariableSet.GlobalKeys.DriverFunctionKey))
            {
                case "D":
                    retStr = "extCharForDeviceD";
                    break;
                case "C1":
                    retStr = "extCharForDeviceC1";
                    break;
                case "C3":
                    retStr = "extCharForDeviceC3";
                    break;
                case "C6":
                    retStr = "extCharForDeviceC6";
                    break;
                default:
                    break;
            }
            return retStr;
        }

        /// <summary>
        /// 使用しているモータに応じた初期化用ファイル情報を返却する
        ///</summary>
        /// <returns>設定ファイル情報文字列</returns>
        private string GetInitializeFile()
        {
            return "k";
        }

        /// <summary>
        /// 指令単位と設定単位のパラメータから情報を取得する
        ///</summary>
        /// <returns>true:更新成功 false:更新失敗</returns>
        private bool UpdateCommandAndSettingUnitsParameters()
        {
            // Caches the device number, caption list and value list of P161 at start position 2 as
            // the setting unit and at start position 3 as the command unit. Any exception returns
            // false, and the fields not yet reached keep their earlier values.
            bool ret = true;
            try
            {
                XmlNode paramNode1 = ParameterSettingWindow.GetParameterNode("VPH", GetGlobalKeyValue(GlobalVariableSet.GlobalKeys.MotorClassification), "P161"
                    , startPos: "2"); // 設定単位
                XmlAttribute xa = paramNode1.Attributes["device_no"];
                settingUnitDeviceNo = LanguageXmlSettings.getTranslatedValue(xa);
                xa = paramNode1.Attributes["candidate"];
                settingUnitCandidate = LanguageXmlSettings.getTranslatedValue(xa);
                xa = paramNode1.Attributes["candidate_value"];
                settingUnitCandidateValue = LanguageXmlSettings.getTranslatedValue(xa);

                XmlNode paramNode2 = ParameterSettingWindow.GetParameterNode("VPH", GetGlobalKeyValue(GlobalVariableSet.GlobalKeys.MotorClassification), "P161"
                    , startPos: "3"); // 指令単位
                xa = paramNode2.Attributes["device_no"];
                commandUnitDeviceNo = LanguageXmlSettings.getTranslatedValue(xa);
                xa = paramNode2.Attributes["candidate"];
                commandUnitCandidate = LanguageXmlSettings.getTranslatedValue(xa);
                xa = paramNode2.Attributes["candidate_value"];
                commandUnitCandidateValue = LanguageXmlSettings.getTranslatedValue(xa);
            }
            catch
            {
                ret = false;
            }
            return ret;
        }

        #endregion デバイス関係

        #region CommandCombobox関係

        /// <summary>
        /// コンボボックス入力前イベント 
        ///     Cellの状態にかかわらずイベントを終了させない様にする
        ///</summary>
        private void programCommandComboBox_DropDownOpened(object sender, EventArgs e)
        {
            // Opening the list marks the row as editing and clears isMoving, so DropDownClosed
            // will commit the choice.
            var item = programSettingDataGrid.CurrentItem as ProgramSettingDataSet.CommandDataGridItem;
            if (item != null)
            {
                item.IsEditing = true;
            }
            this.isMoving = false;
        }


        /// <summary>
        /// コンボボックス選択幅が閉じる時に呼ばれる
        ///</summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ProgramCommandComboBox_DropDownClosed(object sender, EventArgs e)
        {
            // If Escape is held while the list closes, the edit is cancelled and the shown text is
            // restored from the combo box Value. F2 commits first. If the row is then still
            // editing and no cell move is running, the edit is committed under cccLock, the cell
            // stays current, and the headers follow the command.
            var selectIdx = this.programSettingDataGrid.SelectedIndex;
            var thisObj = sender as ProgramCommandComboBox;
            if ((Keyboard.GetKeyStates(Key.Escape) & KeyStates.Down) > 0)
            {
                this.programSettingDataGrid.CancelEdit();
                if (this.CurrentItem != null)
                {
                    thisObj.Text = (thisObj.Value);
                    this.CurrentItem.IsEditing = false;
                }
                return;
            }
            else if ((Keyboard.GetKeyStates(Key.F2) & KeyStates.Down) > 0)
            {
                var item = this.programSettingDataGrid.CurrentItem as ProgramSettingDataSet.CommandDataGridItem;
                this.programSettingDataGrid.CommitEdit();
                item.IsEditing = false;
            }

            var ret = this.programSettingDataGrid.CurrentItem as ProgramSettingDataSet.CommandDataGridItem;
            if (ret != null && ret.IsEditing == true && this.isMoving == false)
            {
                this.cccLock = true;
                DataGridCellInfo cell = this.programSettingDataGrid.CurrentCell;
                this.programSettingDataGrid.CommitEdit();
                this.programSettingDataGrid.CurrentItem = null;
                ret.IsEditing = false;
                this.programSettingDataGrid.CurrentCell = cell;
                this.cccLock = false;
            }

            refreshDataGridHeader(this.programSettingDataGrid.SelectedItem as ProgramSettingDataSet.CommandDataGridItem);
        }

        /// <summary>
        /// コンボボックス選択時のアクション
        ///     最優先でコマンド列を選択を行った物に切り替える
        ///</summary>
        private bool SetNewCommand(ProgramCommandComboBox comboBox, int index)
        {
            // Applies the combo box text or selected item as the row's command name. Only when the
            // catalog knows that name and it differs from the combo box's previous Value is the
            // row rebuilt from the template, with handlers, unit precision and headers. Otherwise
            // it returns false without marking the program dirty, though the row already shows the
            // new name.
            bool retbool = false;
            if (index < 0 || this.programSettingDataGrid.Items.Count - 1 < index)
            {
                return retbool;
            }
            string currentValue = comboBox.Value;
            ProgramSettingDataSet prgDs = this.Data as ProgramSettingDataSet;
            ProgramSettingDataSet.CommandDataGridItem item = this.programSettingDataGrid.Items[index] as ProgramSettingDataSet.CommandDataGridItem;


            comboBox.IsDropDownOpen = false;
            string bufferName = "";
            try
            {
                if (item != null)
                {
                    // Typed text that differs from Value takes priority over the list selection,
                    // and bufferName keeps it for the catch-all case.
                    if (currentValue != comboBox.Text)
                    {
                        item.Name = comboBox.Text;
                        bufferName = comboBox.Text;
                    }
                    else if (comboBox.SelectedItem != null)
                    {
                        item.Name = comboBox.SelectedItem.ToString();
                    }
                    else
                    {
                        item.Name = comboBox.Text;
                        bufferName = comboBox.Text;
                    }

                    ProgramSettingDataSet.CommandDataGridItem selectionResult = this.getSelectedCommand(item.Name);
                    if (selectionResult != null && currentValue != item.Name)
                    {

                        int tmpInt = (this.convertCmdIndexToListIndex(selectionResult.Index));
                        prgDs.DataGridItemList[index].CopyFrom(prgDs.DataGridCommandList[tmpInt], true);
                        item = prgDs.DataGridItemList[index];
                        //イベント付きで初期化
                        this.addEventHandler(item);


                        // The catch-all FFFF entry keeps the typed text as both name and command
                        // number.
                        if (item.CommandNo == COMMAND_NO_OTHER)
                        {
                            item.Name = bufferName;
                            item.CommandNo = bufferName;
                        }
                        // Value is updated so that the next call, which compares against it, does
                        // not apply the same text again.
                        comboBox.Value = comboBox.Text;
                        this.refreshIndex();

                        retbool = true;
                    }
                    else
                    {
                        retbool = false;
                        return retbool;
                    }
                    // 指令単位情報
                    for (int i = 0; i <= 4; i++)
                    {
                        // 指令単位参照であれば、指令単位用の精度を設定
                        if (item.Arguments[i].UnitRef == "P161")
                        {
                            item.Arguments[i].Precision = this.commandUnit;
                            item.Arguments[i].Value = item.Arguments[i].Value;
                        }
                        else if (item.Arguments[i].UnitRef == "P800")
                        {
                            item.Arguments[i].Precision = this.masterCommandUnit;
                            item.Arguments[i].Value = item.Arguments[i].Value;
                        }
                    }
                    // ヘッダ情報の更新
                    this.refreshDataGridHeader(item);
                }
            }
            catch (Exception e)
            {
                retbool = false;
                throw e;
            }

            prgDs.IsDirty = true;
            return retbool;
        }

        /// <summary>
        /// コンボボックス変更時に呼ばれる.
        /// </summary>
        private void ProgramCommandComboBox_LostFocus(object sender, RoutedEventArgs e)
        {
            // A pending Escape cancels instead of applying the choice. Otherwise the row is found
            // by the combo box's DataContext, falling back to the selected row, and the text is
            // applied through SetNewCommand. A combo box without candidate visibilities is
            // ignored.
            if (this.cancelSelect == true)
            {
                this.programSettingDataGrid.CancelEdit();
                if (this.CurrentItem != null)
                {
                    this.CurrentItem.IsEditing = false;
                }
                return;
            }
            ProgramCommandComboBox comboBox = sender as ProgramCommandComboBox;
            if (comboBox.CandidateVisibility != null)
            {
                ProgramSettingDataSet prgDs = this.GetDataSet() as ProgramSettingDataSet;
                if (prgDs != null)
                {
                    int selectIdx = this.programSettingDataGrid.SelectedIndex;
                    for (int i = 0; i < prgDs.DataGridItemList.Count; ++i)
                    {
                        ProgramSettingDataSet.CommandDataGridItem item = prgDs.DataGridItemList[i];
                        if (comboBox.DataContext == item)
                        {
                            selectIdx = i;
                        }
                    }

                    this.SetNewCommand(comboBox, selectIdx);
                }
            }
        }

        /// <summary> コンボボックスの初期化
        ///</summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ProgramCommandComboBox_Loaded(object sender, RoutedEventArgs e)
        {
            // Fills the items with the visible captions only and selects the row's current
            // command. It then opens the list and takes focus with LostFocus detached, so that
            // taking focus does not apply a command, and attaches the handler again afterwards.
            ProgramCommandComboBox pgm = sender as ProgramCommandComboBox;

            for (int i = 0; i < pgm.Candidate.Count; i++)
            {
                if (pgm.CandidateVisibility[i] == true)
                {
                    pgm.Items.Add(pgm.Candidate[i]);
                }
            }

            var item = this.programSettingDataGrid.CurrentItem as ProgramSettingDataSet.CommandDataGridItem;
            this.UpdateProgramComboSelectText(pgm, item.CommandNo);

            //選択できるプロパティ有効化
            pgm.LostFocus -= ProgramCommandComboBox_LostFocus;
            pgm.IsDropDownOpen = true;
            pgm.Focus();
            pgm.LostFocus += ProgramCommandComboBox_LostFocus;
        }

        private void UpdateProgramComboSelectText(ProgramCommandComboBox cmb, string commandNo)
        {
            // Looks up the caption for the command number in the selected row's
            // CandidateDictionary and selects the caption's position in the full Candidate list.
            // An unknown number leaves nothing selected, and a null number changes nothing.
            if (commandNo == null)
            {
                return;
            }

            cmb.SelectedIndex = -1;
            bool isSuccess = false;
            ProgramSettingDataSet prgDs = this.Data as ProgramSettingDataSet;
            Dictionary<string, string> candidateDic = prgDs.DataGridItemList[programSettingDataGrid.SelectedIndex].CandidateDictionary;
            List<string> candidate = prgDs.DataGridItemList[programSettingDataGrid.SelectedIndex].Candidate;
            string captionStr = "";

            if (candidateDic.ContainsKey(commandNo))
            {
                captionStr = candidateDic[commandNo];
                isSuccess = true;
            }
            else
            {
                isSuccess = false;
            }

            if (isSuccess == true)
            {
                for (int i = 0; i < candidate.Count; i++)
                {
                    if (candidate[i] == captionStr)
                    {
                        cmb.Value = candidate[i];
                        cmb.SelectedIndex = i;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Dirtyの解除
        ///</summary>
        public void ResetIsDirty()
        {
            // Marks the program as unedited without saving it.
            ProgramSettingDataSet prgDs = this.Data as ProgramSettingDataSet;
            prgDs.IsDirty = false;
        }

        /// <summary>
        /// dropDownList選択時に呼ばれる.
        /// コンボボックスのValueにアイテムの文字列を反映させ、
        /// 更に対象アイテムの候補変更を行う。
        /// </summary>
        private void programCommandComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Each change of the list selection applies that command to the selected row at once.
            int selectIndex = this.programSettingDataGrid.SelectedIndex;
            ProgramCommandComboBox comboBox = sender as ProgramCommandComboBox;
            if (comboBox != null)
            {
                this.SetNewCommand(comboBox, selectIndex);
            }
        }

        /// <summary>
        /// ダブルクリックで編集可能なセルを編集状態にする
        ///</summary>
        private void programSettingDataGrid_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // A left double-click on an editable cell only flags the row as editing. The key and
            // commit handlers check that flag.
            ProgramSettingDataSet.CommandDataGridItem item = this.programSettingDataGrid.CurrentItem as ProgramSettingDataSet.CommandDataGridItem;
            DataGridColumn column = this.programSettingDataGrid.CurrentColumn;
            if (column != null && e.LeftButton == System.Windows.Input.MouseButtonState.Pressed)
            {
                if (item == null || !item.IsEditing)
                {
                    if (column.IsReadOnly == false && this.IsEditableColumn(column.DisplayIndex) == true)
                    {
                        if (item != null)
                        {
                            item.IsEditing = true;
                        }
                    }
                }
            }
        }
        #endregion CommandCombobox関係

        #region bindingイベント関係

        /// <summary>
        /// 単位変換
        ///</summary>
        private void unitConverteButton_Click(object sender, RoutedEventArgs e)
        {
            // Compares the device's current units with the program's and reports when they already
            // match. Otherwise, after confirmation, the program takes the device units and
            // ConvertCommandUnit recalculates every value. When the USB read fails, the units
            // stored in the globals are used. The local settingUnit and commandUnit hide the
            // fields of the same name, so the fields are reached through this.
            int newSettingUnit = -1;
            int converse_flag = -1;
            string settingUnit;
            string commandUnit;

            //単位・単位選択肢情報取得
            try
            {
                //設定単位・指令単位取得
                GetCurrentUnit(out newSettingUnit, out converse_flag);
                settingUnit = this.GetSettingUnit(newSettingUnit);
                commandUnit = this.GetCommandUnit(converse_flag);
            }
            //デバイスとの通信に失敗した時は保持している単位を使用する
            catch (UsbException)
            {
                settingUnit = this.GetGlobalKeyValue(GlobalVariableSet.GlobalKeys.settingUnitCandidate);
                commandUnit = this.GetGlobalKeyValue(GlobalVariableSet.GlobalKeys.commandUnit);
                SetSettingUnit(settingUnit, out newSettingUnit);
                SetCommandUnit(commandUnit, out converse_flag);
            }

            // The program's command unit is turned into text through GetPrecisionLength and
            // GetRoundedString before the text comparison with the device unit caption.
            int precision = UnitUtility.GetPrecisionLength(this.commandUnit);
            string unitedCommandUnit = UnitUtility.GetRoundedString(this.commandUnit, precision);

            //指令、設定単位が一致する場合
            if (UnitUtility.CompareUnits(settingUnit, commandUnit, this.settingUnit, unitedCommandUnit) == true)
            {
                //単位が一致している旨表示する
                MessageBox.Show(COMMON_UNIT_MATCH_MESSAGE, DIALOG_TITLE, MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return;
            }

            //単位表示作成
            string befUnit = unitedCommandUnit + this.settingUnit;
            string afUnit = commandUnit + settingUnit;

            //確認ダイアログ表示
            MessageBoxResult result = MessageBox.Show(string.Format(COMMON_CONVERT_UNIT_MESSAGE, befUnit, afUnit), DIALOG_TITLE, MessageBoxButton.OKCancel, MessageBoxImage.Exclamation);
            if (MessageBoxResult.OK == result)
            {
                //設定単位・指令単位を更新する
                this.settingUnit = settingUnit;
                // The fields are updated before the recalculation, and the recalculation receives
                // the new command unit text.
                this.commandUnit = Double.Parse(commandUnit);
                this.orgSettingUnit = this.GetUnitIndex(newSettingUnit);

                //データの再計算を行う
                var prgDs = this.Data as ProgramSettingDataSet;
                List<String> errCommandName = new List<String>();
                if (prgDs.ConvertCommandUnit(commandUnit, ref errCommandName) == false)
                {
                    //単位変換で計算に失敗した項目を列挙する
                    string fmtErrCommandName = "";
                    // The names of failed commands are joined with CRLF and no trailing break, so
                    // MOV and ABS become MOV, CRLF, ABS.
                    for (int i = 0; i < errCommandName.Count; i++)
                    {
                        if (i == (errCommandName.Count) - 1)
                        {
                            fmtErrCommandName = fmtErrCommandName + errCommandName[i];
                        }
                        else
                        {
                            fmtErrCommandName = fmtErrCommandName + errCommandName[i] + CRLF;
                        }
                    }

                    MessageBox.Show(string.Format(COMMON_CONVERTED_VALUE_OUT_OF_RANGE, fmtErrCommandName),
                                    COMMON_DIALOGTITLE,
                                    MessageBoxButton.OK,
                                    MessageBoxImage.Hand);

                }

                var tmpobj = this.programSettingDataGrid.CurrentItem as ProgramSettingDataSet.CommandDataGridItem;
                refreshDataGridHeader(tmpobj);
            }
        }

        /// <summary>
        /// 設定単位セット
        ///</summary>
        ///<param name="unit">単位</param>
        ///<param name="unitValue">返却値</param>
        public void SetSettingUnit(string unit, out int unitValue)
        {
            // Returns the position of the caption among the cached setting unit captions, or -1
            // when it is absent.
            string[] tmp = settingUnitCandidate.Split('|');
            unitValue = Array.IndexOf(tmp, unit);
        }

        /// <summary>
        /// 指令単位セット
        ///</summary>
        ///<param name="unit">単位</param>
        ///<param name="unitValue">返却値</param>
        public void SetCommandUnit(string unit, out int unitValue)
        {
            // Returns the position of the caption among the cached command unit captions, or -1
            // when it is absent.
            string[] tmp = commandUnitCandidate.Split('|');
            unitValue = Array.IndexOf(tmp, unit);
        }

        /// <summary>
        /// 書き込み読み込みフラグOFF
        ///</summary>
        private void SetCommunicationState()
        {
            // Clears this window type's safety status, which ExclusiveCheck and WindowBase_Closing
            // treat as busy. Each call must be paired with ReleaseCommunicationState.
            GlobalVariableSet.SetSafetyStatus(GlobalVariableSet.WindowType.ProgramSettingWindow, false);
            CommunicationToDeviceOn();
        }

        /// <summary>
        /// 書き込み読み込みフラグON
        ///</summary>
        private void ReleaseCommunicationState()
        {
            // Sets the safety status back so that transfers and closing are allowed again.
            GlobalVariableSet.SetSafetyStatus(GlobalVariableSet.WindowType.ProgramSettingWindow, true);
            CommunicationToDeviceOff();
        }

        /// <summary>
        /// 設定単位値を取得
        ///</summary>
        /// <param name="value">該当する単位デバイス設定値</param>
        private string GetSettingUnit(int value)
        {
            // Converts a device value to a caption through the lists cached by
            // UpdateCommandAndSettingUnitsParameters. retStr starts as an empty string before the
            // helper fills it.
            string retStr = string.Empty;
            StringManipulations.GetCandidateCaption(this.settingUnitCandidate, this.settingUnitCandidateValue, value, out retStr);
            return retStr;
        }

        /// <summary>
        /// 指令単位値を取得
        ///</summary>
        /// <param name="value">該当する単位デバイス設定値</param>
        private string GetCommandUnit(int value)
        {
            // Same conversion for the command unit lists.
            string retStr = string.Empty;
            StringManipulations.GetCandidateCaption(this.commandUnitCandidate, this.commandUnitCandidateValue, value, out retStr);
            return retStr;
        }

        /// <summary>
        /// プログラム単位の書き込みを行う
        ///</summary>
        /// <param name="value">単位デバイス設定値</param>
        private void WriteToProgramUnit(int value)
        {
            // A negative value is not written. R7514 is split into an area type and an address,
            // and the whole unit value is written as a long.
            if (value < 0)
            {
                return;
            }

            Usb.Usb.DeviceTypes tmpDevTypes = Usb.Usb.DeviceTypes.StatusArea;
            int tmpDevAdrs = 0;

            // アドレス4バイト長に対応
            Usb.Usb.SplitDeviceCode("R7514", out tmpDevTypes, out tmpDevAdrs);

            // プログラム用単位にデバイス単位を書き込み
            usb.WriteLongData(tmpDevTypes, tmpDevAdrs, value);
        }

        /// <summary>
        /// 現行単位の読み込みを行う
        ///</summary>
        /// <param name="settingUnitValue">モータ設定単位</param>
        /// <param name="commandUnitValue">指令単位</param>
        /// <returns>読み込んだ単位デバイス値</returns>
        private int GetCurrentUnit(out int settingUnitValue, out int commandUnitValue)
        {
            // Reads the current unit register. Position 2 gives the setting unit and position 3
            // the command unit.
            return GetUnit("D0946", 2, 2, 3, 3, out settingUnitValue, out commandUnitValue);
        }

        /// <summary>
        /// プログラム単位の読み込みを行う
        ///</summary>
        /// <param name="settingUnitValue">モータ設定単位</param>
        /// <param name="commandUnitValue">指令単位</param>
        /// <returns>読み込んだ単位デバイス値</returns>
        private int GetProgramUnit(out int settingUnitValue, out int commandUnitValue)
        {
            // Same split, read from the program unit register that WriteToProgramUnit writes.
            return GetUnit("R7514", 2, 2, 3, 3, out settingUnitValue, out commandUnitValue);
        }

        /// <summary>
        /// 単位の読み込みを行う
        ///</summary>
        /// <param name="suValue">モータ設定単位</param>
        /// <param name="cuValue">指令単位</param>
        /// <returns>読み込んだ単位デバイス値</returns>
        private int GetUnit(string deviceAddress, int suStartPos, int suEndPos, int cuStartPos, int cuEndPos, out int suValue, out int cuValue)
        {
            // 返却単位値を格納する変数を定義
            Usb.Usb.DeviceTypes types = Usb.Usb.DeviceTypes.StatusArea;
            int address = 0;

            // The device code is split into area and address and the long value is read. Its
            // decimal text is then cut by StringManipulations.ResolutValue between the given start
            // and end positions for each unit, and the raw value is returned as well.
            Usb.Usb.SplitDeviceCode(deviceAddress, out types, out address);

            // アドレス4バイト長に対応
            int value = usb.ReadLongData(types, address, Usb.Usb.AccessModeCheck.DoAccessModeCheck);

            string medstr = value.ToString();
            suValue = StringManipulations.ResolutValue(medstr, suStartPos, suEndPos);
            cuValue = StringManipulations.ResolutValue(medstr, cuStartPos, cuEndPos);
            return value;
        }
        #endregion bindingイベント関係

        #endregion プライベートメソッド

        /// <summary>
        /// 拡張子の作成
        ///</summary>
        private static string CreateExtension()
        {
            // Program data extension for the engineering series key, without a leading dot.
            GlobalVariableSet variable = GlobalVariableSet.Instance;
            string extensionKey = variable.GetValue(GlobalVariableSet.GlobalKeys.DeviceSeriesEng) as string;
            return ResourceUtility.GetExtension(extensionKey, ResourceUtility.FUNCTION_AUTO, ResourceUtility.FileType.DAT_Program, ResourceUtility.MOTORCLS_ALL, string.Empty, true);
        }

        private static string CreateOpenFileFilter(string extension)
        {
            // Uses the DeviceSeriesEng and DriverFunctionKey globals as the first two format
            // arguments.
            GlobalVariableSet variable = GlobalVariableSet.Instance;
            string drivseriesKey = variable.GetValue(GlobalVariableSet.GlobalKeys.DeviceSeriesEng) as string;
            string driverFunctionKey = variable.GetValue(GlobalVariableSet.GlobalKeys.DriverFunctionKey) as string;

            return CreateOpenFileFilter(drivseriesKey, driverFunctionKey, extension);
        }

        private static string CreateOpenFileFilter(string driverSeriesKey, string driverFunctionKey, string extension)
        {
            // Formats the localized filter pattern with the series, the function and the
            // extension.
            return String.Format(LanguageXmlSettings.getValue("programSettingFilter"), driverSeriesKey, driverFunctionKey, extension);
        }

        private CompareWindowInitInfo CreateCompareWindowInitInfo()
        {
            // Gives the compare window this window, its data set, an open filter and the extension
            // with a leading dot added, so ext gives .ext.
            string extension = CreateExtension();
            var initInfo = new CompareWindowInitInfo()
            {
                ParentWindow = this,
                DataSet = this.Data,
                FileFilter = CreateOpenFileFilter(extension),
                DefaultExt = String.Format(".{0}", extension)
            };

            return initInfo;
        }
    }
}
