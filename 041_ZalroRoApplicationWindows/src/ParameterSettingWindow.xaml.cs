using System;
using System.Collections.Generic;
using System.IO.Compression;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Forms.Integration;
using System.Windows.Input;
using System.Windows.Interactivity;
using System.Xml.Serialization;
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;
using ZalroRo.Application.Controls;
using ZalroRo.Application.Data;
using ZalroRo.Application.Data.Files.ParameterSetting;
using ZalroRo.Application.Merge;
using ZalroRo.Application.Usb;
using ZalroRo.Application.Windows.View;
using ZalroRo.Common.Config;
using ZalroRo.Common.Data;
using ZalroRo.Common.Mvvm.Interactivity.InteractionRequest;
using ZalroRo.Common.Utility;
using ZalroRo.Common.Windows;
using ZalroRo.Common.Xml;
using ZalroRo.DataEditingSoftware.WindowSettings;
using ZalroRo.DeviceControlTask;
using ZalroRo.DeviceValue;
using ZalroRo.Resource;
using ZalroRo.Service;
using ZalroRo.Service.Frequency;
using ZalroRo.Service.IOData;
using ZalroRo.Service.Parameter;
using ZalroRo.Service.Status;
using ZalroRo.Service.UnitSystem;
using ZalroRo.SystemCommon;
using Microsoft.Win32;
using WinForms = System.Windows.Forms;
using System.Windows.Forms;
using ZalroRo.Common.Graph;

namespace ZalroRo.Application.Windows
{
	public partial class ParameterSettingWindow : WindowBase, ICreateWithNewFile
	{
		#region フィールド

		/// <summary>
		/// Usb通信ロジック
		/// </summary>
		private ZalroRo.Application.Usb.Usb usb;

		/// <summary>
		/// 装置情報
		/// </summary>
		private Device.DeviceStatus devSt_;

		/// <summary>
		/// ファイル情報
		/// </summary>
		private SettingFileData configData_;

		/// <summary>
		/// 表示・非表示
		/// </summary>
		private bool isVisibleDigitRange_;

		/// <summary>
		/// 表示・非表示
		/// </summary>
		private bool isVisibleIndexNo_;

		/// <summary>
		/// パラメータ詳細のズームサイズ読み込みフラグ
		/// </summary>
		private bool isLoadedParameterDetailsZoomSize_;

		/// <summary>
		/// 進捗状況ウィンドウ
		/// </summary>
		private ProgressReportWindow progress;

		/// <summary>
		/// Usb経由で送信するパラメータ数(印刷で使用)
		/// </summary>
		private int totalSendParameterNum;

		/// <summary>
		/// Usb経由で受信したパラメータ数(印刷で使用)
		/// </summary>
		private int totalReceivedParameterNum;

		/// <summary>
		/// 「1.ファイルから」選択フラグ
		/// </summary>
		private bool selWithFileCheckFlg;

		/// <summary>
		/// 「2.エンコーダ編集」選択フラグ
		/// </summary>
		private bool motorEncCheckFlg;

		/// <summary>
		/// 「3.テスト運転情報」選択フラグ
		/// </summary>
		private bool testDriveCheckFlg;

		private const string BLANK = "";

        /// <summary>
        /// 表示・非表示の可視
        /// </summary>
        private const string VISIBLE_CONTENT = "0";

        /// <summary>
        /// 表示・非表示のSP 
        /// </summary>
        private const string SP_CONTENT = "1";

        /// <summary>
        /// 表示・非表示のディスク 
        /// </summary>
        private const string DISC_ONLY_CONTENT = "2";

        /// <summary>
        /// 表示・非表示のリニア 
        /// </summary>
        private const string LINER_ONLY_CONTENT = "3";

        /// <summary>
        /// 表示・非表示のサーボ 
        /// </summary>
        private const string SERVO_ONLY_CONTENT = "4";
        /// <summary>
        /// 表示・非表示のサブ装置のみ可視
        /// </summary>
        private const string ABSOLUTE_HIDDEN_CONTENT = "128";

        /// <summary>
        /// 編集可否の編集可能
        /// </summary>
        private const string EDITABLE_CONTENT = "0";

        /// <summary>
        /// 編集可否の編集不可
        /// </summary>
        private const string DIS_EDITABLE_CONTENT = "1";

        /// <summary>
        /// 編集可否のSPモードのみ可能
        /// </summary>
        private const string SP_ONLY_EDITABLE_CONTENT = "2";

		/// <summary>
		/// 行末
		/// </summary>
		private const int ROW_END = -1;

        /// <summary>
        /// DEV・モータ情報取得定数
        /// </summary>
        private const string SPECIAL_MOTOR = "19999";

        /// <summary>
        /// モータrom情報取得
        /// </summary>
        private const int UNSETUP_MOTOR = 0;


		/// <summary>
		/// パラメータファイルバージョン 0.0.0.9
		/// </summary>
		private const string FILE_VERSION_1 = "0.0.0.9";

		/// <summary>
		/// パラメータファイルバージョン 0.0.0.10
		/// </summary>
		private const string FILE_VERSION_2 = "0.0.0.10";

		/// <summary>
		/// パラメータファイルバージョン 1.0.0.4
		/// </summary>
		private const string FILE_VERSION_3 = "1.0.0.4";

		/// <summary>
		/// パラメータファイルバージョン 1.2.3.0
		/// </summary>
		private const string FILE_VERSION_4 = "1.2.3.0";

		/// <summary>
		/// ピリオド
		/// </summary>
		private const char PERIOD_CHAR = '.';

		/// <summary>
		/// 0
		/// </summary>
		private const string ZERO_STR = "0";

		/// <summary>
		/// 負号表示時の接尾記号
		/// </summary>
		private const string SUFFIX_NEGATIVE = "*";

		/// <summary>
		/// nullの文字
		/// </summary>
		private const char NULL_CHAR = '\0';

		/// <summary>
		/// 空白文字
		/// </summary>
		private const char SPACE_CHAR = ' ';

		/// <summary>
		/// T例・電子ギヤ比 減速比分子
		/// </summary>
		private ParameterStruct infoR14000L;

		/// <summary>
		/// T例・電子ギヤ比 減速比分母
		/// </summary>
		private ParameterStruct infoR14002L;

		/// <summary>
		/// T例・電子ギヤ比 移動量
		/// </summary>
		private ParameterStruct infoR14004L;

		/// <summary>
		/// T例・電子ギヤ比 回転／位置入力設定
		/// </summary>
		private ParameterStruct infoR14400L;

        /// <summary>
        /// 出力周波数(履歴２)
        /// </summary>
        private ParameterStruct infoD0420L;

		/// <summary>
		/// 制御交番数(履歴０)
		/// </summary>
		private ParameterStruct infoR0000L;

		/// <summary>
		/// 出力周波数命令
		/// </summary>
		private ParameterStruct infoR0120L;

		/// <summary>
		/// 出力周波数(R0000より4000ms前)
		/// </summary>
		private ParameterStruct infoR0122L;

		/// <summary>
		/// 出力周波数(R0000より3000ms前)
		/// </summary>
		private ParameterStruct infoR0124L;

		/// <summary>
		/// 出力周波数(R0000より2000ms前)
		/// </summary>
		private ParameterStruct infoR0126L;

		/// <summary>
		/// 出力周波数(R0000より1000ms前)
		/// </summary>
		private ParameterStruct infoR0128L;

		/// <summary>
		/// 出力周波数(履歴２)
		/// </summary>
		private ParameterStruct infoR0130L;

		/// <summary>
		/// モータ通電状態
		/// </summary>
		private ParameterStruct infoR0132L;

		/// <summary>
		/// モータ回転方向
		/// </summary>
		private ParameterStruct infoR0134L;

		/// <summary>
		/// 出力周波数(履歴１)
		/// </summary>
		private ParameterStruct infoR0136L;

		/// <summary>
		/// 出力周波数（タイム：500ms）
		/// </summary>
		private ParameterStruct infoR0138L;

		/// <summary>
		/// 英語シリーズ名称
		/// </summary>
		private const string SERIES_ENG_VPH = "VPH";

		/// <summary>
		/// xmlファイルタグ：装置情報_シリーズ
		/// </summary>
		private const string XML_UNIT_SERIES = "series";

		/// <summary>
		/// xmlファイルタグ：装置情報_サブシリーズ
		/// </summary>
		private const string XML_UNIT_SUB_SERIES = "sub_series";

		/// <summary>
		/// xmlファイルタグ：装置情報_サブシリーズ（英語）
		/// </summary>
		private const string XML_UNIT_SUB_SERIES_ENG = "sub_series_en";

		/// <summary>
		/// xmlファイルタグ：装置情報_機能
		/// </summary>
		private const string XML_UNIT_FUNCTION = "function";

		/// <summary>
		/// xmlファイルタグ：装置情報_バージョンy年
		/// </summary>
		private const string XML_UNIT_VERSION = "controler";

		/// <summary>
		/// xmlファイルタグ：装置情報_入力電源値
		/// </summary>
		private const string XML_UNIT_INPUT_POWER_VAL = "input_power_value";

		/// <summary>
		/// xmlファイルタグ：装置情報_入力電圧値
		/// </summary>
		private const string XML_UNIT_INPUT_V_VAL = "input_v_value";

		/// <summary>
		/// xmlファイルタグ：装置情報_入力電圧文字列
		/// </summary>
		private const string XML_UNIT_INPUT_V_CAP = "input_v_caption";

		/// <summary>
		/// xmlファイルタグ：装置情報_出力容量
		/// </summary>
		private const string XML_UNIT_OUTPUT_CAPACITY = "capacity";

		/// <summary>
		/// xmlファイルタグ：装置情報_装置種
		/// </summary>
		private const string XML_UNIT_DEVICE_TYPE = "device_type";

		/// <summary>
		/// xmlファイルタグ：装置情報_SJ番号
		/// </summary>
		private const string XML_UNIT_SJ_NO = "sj_no";

		/// <summary>
		/// xmlファイルタグ：装置情報_シリーズeng
		/// </summary>
		private const string XML_UNIT_SERIES_ENG = "series_en";

		/// <summary>
		/// xmlファイルタグ：装置情報_機能eng
		/// </summary>
		private const string XML_UNIT_FUNCTION_ENG = "function_en";

		/// <summary>
		/// xmlファイルタグ：装置情報_型式
		/// </summary>
		private const string XML_UNIT_SUFFIX = "suffix";

		/// <summary>
		/// xmlファイルタグ：装置情報_型式
		/// </summary>
		private const string XML_UNIT_MOTOR_NO = "motor_no";

		/// <summary>
		/// xmlファイルタグ：装置情報_型式(モータ機種、型式)
		/// </summary>
		private const string XML_UNIT_DEVKEY = "Dev-Key";

		/// <summary>
		/// xmlファイルタグ：モータ機種よみ
		/// </summary>
		private const string XML_MOTOR_CLASSIFICATION_ENG = "classification_en";

		/// <summary>
		/// xmlファイルタグ：装置情報ROM_スイッチング電源入力値
		/// </summary>
		private const string XML_UNIT_POWER_TYPE_VAL = "power_type_value";

		/// <summary>
		///  xmlファイルタグ：装置情報ROM_スイッチング電源入力よみ
		/// </summary>
		private const string XML_UNIT_POWER_TYPE_ENG = "power_type_en";

		/// <summary>
		/// xmlファイルタグ：装置情報_型式((モータ)Mot-Key)
		/// </summary>
		private const string XML_MOTOR_MOTKEY = "Mot-Key";

		/// <summary>
		/// xmlファイルタグ：装置情報_型式((エンコーダ)Enc-Key)
		/// </summary>
		private const string XML_ENC_KEY = "Enc-Key";

        /// <summary>
        /// エンコーダ情報の取得用パラメータ番号 ※エンコーダモータNO
        /// </summary>
        private const string PARAMETERNO_OF_ENCODER = "P001";

        /// <summary>
        /// エンコーダ情報の取得用パラメータ番号 ※エンコーダ分解能
        /// </summary>
        private const string PARAMETERNO_OF_ENCODER_RESOLUTION = "P061";

		/// <summary>
		/// 機種情報各タグ
		/// </summary>
		private const string XML_DEVICE_TAG = "device";
		/// <summary>
		/// These element names must match the model information XML exactly, because XML names are
		/// case-sensitive. "enc-key" here is therefore a different name from "Enc-Key" in
		/// XML_ENC_KEY, and the two cannot be used in place of each other.
		/// </summary>
		private const string XML_MOTOR_TAG = "motor";
		/// <summary>
		/// Written with an underscore, so it will not match an element spelled "motor-encoder" or
		/// "motorEncoder".
		/// </summary>
		private const string XML_MOTOR_ENCODER_TAG = "motor_encoder";
		/// <summary>
		/// Lower-case on purpose, as set apart from XML_ENC_KEY; see the note on XML_MOTOR_TAG.
		/// </summary>
		private const string XML_ENC_KEY_TAG = "enc-key";
		/// <summary>
		/// Written with an underscore, unlike the hyphenated "-Key" names above.
		/// </summary>
		private const string XML_POLE_KEY_TAG = "pole_key";
		/// <summary>
		/// The same text as RUNNING_PARAMETER and XML_PARAMETER. A shared value does not mean a
		/// shared use, so keep each constant tied to its own context when changing either one.
		/// </summary>
		private const string XML_PARAMETER_TAG = "parameter";
		/// <summary>
		/// The element name that holds the feedback filter settings. The chosen filter is held in
		/// FBFilterSettingSelection, not here.
		/// </summary>
		private const string XML_FEEDBACK_TAG = "feedback_filter_setting_info";

		/// <summary>
		/// 実行画面区分
		/// </summary>
		private const string RUNNING_PROGRAM = "program";
		/// <summary>
		/// Screen kind values sit alongside RUNNING_PROGRAM. The C# == operator on strings is
		/// ordinal and case-sensitive, so "Parameter" would not match this value.
		/// </summary>
		private const string RUNNING_PARAMETER = "parameter";
		/// <summary>
		/// A screen kind value, compared by exact text like the others in this group.
		/// </summary>
		private const string RUNNING_INDIRECT = "indirect";
		/// <summary>
		/// The value for "no screen running". Any value that is not one of the four strings here
		/// matches none of them, so it is not the same as RUNNING_NONE.
		/// </summary>
		private const string RUNNING_NONE = "none";

        /// <summary>
        /// タブ文字
        /// </summary>
        private const string TAB = "\t";

        /// <summary>
        /// キャリッジ・リターン
        /// </summary>
        private const string CR = "\r";

        /// <summary>
        /// 改行文字
        /// </summary>
        private const string CRLF = "\r\n";

		/// <summary>
		/// xmlファイルで改行文字を入れる際に使用
		/// </summary>
		private const string CRLF_XML = "&#xd;&#xa;";

        /// <summary>
        /// デバイスD(アドバンスα)のエンコードキー
        /// </summary>
        private const string DEVICE_D = "D";

        /// <summary>
        /// デバイスC1(ネオ)のエンコードキー
        /// </summary>
        private const string DEVICE_C1 = "C1";

        /// <summary>
        /// デバイスC3(ネオVPH)のエンコードキー
        /// </summary>
        private const string DEVICE_C3 = "C3";

        /// <summary>
        /// デバイスC6(ネオVPL)のエンコードキー
        /// </summary>
        private const string DEVICE_C6 = "C6";

		/// <summary>
		/// 設定単位のパラメータ   
		/// </summary>
		private const string SETTING_UNIT = "P161";

		/// <summary>
		/// 命令単位のパラメータ   
		/// </summary>
		private const string COMMAND_UNIT = "P161";

		/// <summary>
		/// 桁数レンジ値・精度のパラメータ   
		/// </summary>
		private const string RANGE_PRECISION = "P160";

		/// <summary>
		/// マスタ 設定単位のパラメータ   
		/// </summary>
		private const string MASTER_SETTING_UNIT = "P800";

		/// <summary>
		/// マスタ 命令単位のパラメータ   
		/// </summary>
		private const string MASTER_COMMAND_UNIT = "P801";

		/// <summary>
		/// 使用最高速度のパラメータ   
		/// </summary>
		private const string MOTOR_USE_MAX_PEED = "P006";

		/// <summary>
		/// モータの定格回転速度のパラメータ   
		/// </summary>
		private const string MOTOR_RATED_SPEED = "P007";

		/// <summary>
		/// S例・設定モード選択のパラメータ
		/// </summary>
		private const string SETTING_MODE = "P003";

		/// <summary>
		/// S例・電子ギヤ比 減速比分子のパラメータ
		/// </summary>
		private const string GEAR_NUMERATOR = "P162";

		/// <summary>
		/// S例・電子ギヤ比 減速比分母のパラメータ
		/// </summary>
		private const string GEAR_DENOMINATOR = "P163";

		/// <summary>
		///  S例・電子ギヤ比 移動量のパラメータ
		/// </summary>
		private const string MACHINE_MOVEMENT = "P164";

		/// <summary>
		///  S例・電子ギヤ比 回転／位置入力設定のパラメータ
		/// </summary>
		private const string ROTATING_POSITION_RANGE = "P165";

		/// <summary>
		///  S例・電子ギヤ比 回転／位置入力設定のパラメータ
		/// </summary>
		private const string CODE_SWITCHING_POSITION = "P166";

		/// <summary>
		///  S例・カウンタ情報クリア 入力1 動作方法の指定のパラメータ
		/// </summary>
		private const string COUNTER_DISTANCE = "P017";

		/// <summary>
		///  機種選択(モータNo.)のパラメータ
		/// </summary>
		private const string MOTOR_NO = "P000";

		/// <summary>
		///  エンコーダのパラメータ
		/// </summary>
		private const string MOTOR_ENCODER = "P001";


		/// <summary>
		/// リセット信号
		/// </summary>
		private const int RESET_SIGNAL = 1;

		/// <summary>
		/// リスタート信号
		/// </summary>
		private const int RESTART_SIGNAL = 0;


		/// <summary>
		/// その他
		/// </summary>
		private const int OTHER = 9;

		/// <summary>
		/// 言語情報ファイルパス
		/// </summary>
		private const string LANGUAGE_FILE = @".\Resources\Strings_ja-JP.xml";

		/// <summary>
		/// 編集フラグファイルパス
		/// </summary>
		private const string VISIBILITY_FILE = @".\Visibilities\ParameterEditVisibility.xml";

		/// <summary>
		/// usb情報取得回数
		/// </summary>
		private const int USB_MAX_GET_COUNT = 14;

        /// <summary>
        /// パラメータ属性フォーマット
        /// </summary>
        private const string FOMAT_PARAMETER_ATTR = "{0}=\"{1}\" ";

		/// <summary>
		/// log_Event_ID
		/// </summary>
		private const int LOG_EVENT_ID = 1060030;

		/// <summary>
		/// 一時フォルダ名称
		/// </summary>
		private const string COMMON_TEMP_DIR = "comLannozaVPHDES_{0}_{1}";

		/// <summary>
		/// 一時フォルダ名称
		/// </summary>
		private const string DERIVED_TEMP_DIR = "derLannozaVPHDES_{0}_{1}";

		/// <summary>
		/// ZIPパスワード
		/// </summary>
		private const string ZIP_PASSWORD = "ZIP_PASSWORD_PLACEHOLDER";

        /// <summary>
        /// パラメーター詳細Notfound画面パス
        /// </summary>
        private const string PARAMETER_DETAIL_NOTFOUND_PATH = "ParameterDetails/{0}/{1}/notfound.html";
		#endregion

		#region ユニット用機種情報（ファイル）XML定義

		/// <summary>
		/// ヘッダ定義文字列_機種情報（ファイル）
		/// </summary>
		private const string XML_HEADER = "<?xml version=\"1.0\" encoding=\"utf-8\"?>";

		/// <summary>
		/// 開始タグ
		/// </summary>
		private const string XML_START_TAG = "<parameters>";

		/// <summary>
		/// 終了タグ
		/// </summary>
		private const string XML_END_TAG = "</parameters>";

		/// <summary>
		/// パラメータ番号
		/// </summary>
		private const string PARAMETER_NO = "parameter_no";

		/// <summary>
		/// 機器番号
		/// </summary>
		private const string DEVICE_NO = "device_no";

		/// <summary>
		/// 単位
		/// </summary>
		private const string UNIT = "unit";

		/// <summary>
		/// 参照単位
		/// </summary>
		private const string REF_UNIT = "ref_unit";

		/// <summary>
		/// 精度
		/// </summary>
		private const string PRECISION = "precision";

        /// <summary>
        /// 精度*10^3
        /// </summary>
        private const string REF_PRECISION = "ref_precision";

		/// <summary>
		/// 値タイプ
		/// </summary>
		private const string VALUE_TYPE = "value_type";

		/// <summary>
		/// 最小値
		/// </summary>
		private const string MIN_VALUE = "min_value";

		/// <summary>
		/// 最大値
		/// </summary>
		private const string MAX_VALUE = "max_value";

		/// <summary>
		/// 定型値はい
		/// </summary>
		private const string CANDIDATE = "candidate";

		/// <summary>
		/// 候補値
		/// </summary>
		private const string CANDIDATE_VALUE = "candidate_value";

		/// <summary>
		/// パラメータ値
		/// </summary>
		private const string VALUE = "value";

		/// <summary>
		/// シグナル名称
		/// </summary>
		private const string NAME = "name";

		/// <summary>
		/// 初期値
		/// </summary>
		private const string INIT_VALUE = "init_value";

		/// <summary>
		/// シグナル信号タイプ
		/// </summary>
		private const string SIGNAL_TYPE = "signal_type";

		/// <summary>
		/// シグナル論理境界値
		/// </summary>
		private const string SIGNAL_LOGIC_BOUNDARY = "signal_logic_boundary";

		/// <summary>
		/// 開始位置
		/// </summary>
		private const string START_POSISION = "start_pos";

		/// <summary>
		/// 終了位置
		/// </summary>
		private const string END_POSITION = "end_pos";

		/// <summary>
		/// 非表示
		/// </summary>
		private const string HIDDEN = "hidden";

		/// <summary>
		/// 編集可否
		/// </summary>
		private const string EDITABLE = "editable";

		/// <summary>
		/// グループ
		/// </summary>
		private const string GROUP = "group";

		/// <summary>
		/// グループ値一覧 
		/// </summary>
		private const string GROUPS = "groups";

		/// <summary>
		/// 装置反映
		/// </summary>
		private const string REFLECTION = "reflection";

		/// <summary>
		/// 指標
		/// </summary>
		private const string INDEX_NO = "index_no";

		#endregion  

		/// <summary>
		/// 選択中のタブインデックス
		/// </summary>
		private uint currentGroup;

		/// <summary>
		/// An int field starts at 0, which is also the value of UNSETUP_MOTOR. Until something
		/// assigns it, this field reads as the unset-up motor number.
		/// </summary>
		private int select_motor_no;

		/// <summary>
		/// DataGridCellInfo is a struct, so this field is never null. Its default value is a cell
		/// info whose IsValid is false, and that is what must be checked before the cell is used.
		/// </summary>
		private DataGridCellInfo cellInfo;

		/// <summary>
		/// An int field starts at 0, which is a real row index, not ROW_END (-1). A fresh window
		/// therefore looks as if the first row is selected.
		/// </summary>
		private int selectIndex;

		/// <summary>
		/// エンターで編集モードとなったか
		/// trueの場合、編集モードから値をいれフォーカスあて編集終了
		/// falseの場合はコンボボックスにはいる。
		/// </summary>
		private bool inputValueFlg;

		/// <summary>
		/// コンボボックス選択の時に選択を変更したか
		/// </summary>
		private bool selectFileFlg;

		/// <summary>
		/// 機種情報、エンコーダ情報選択したモータRomのPOLE数
		/// </summary>
		private int motorTypePoleNo;   

		/// <summary>
		/// 初回キー入力
		/// </summary>
		private bool firstStrKeyInFlg;

		/// <summary>
		/// 連続更新ロック(コードファイル情報取得)
		/// </summary>
		private bool cccLock;

		/// <summary>
		/// ファイル編集済みフラグ
		/// </summary>
		private bool isControlerInfoSaveEnable;

		/// <summary>
		/// 機器パラメータ反映時のファイル更新フラグ
		/// </summary>
		private bool isUpdateParamFile;

		/// <summary>
		/// OKボタンメッセージ表示フラグ
		/// </summary>
		private bool messageFlg;

		 /// <summary>
		///  未設定のモータかどうかのフラグ
		/// </summary>
		public bool unsetupMotorFlg_;

		/// <summary>
		/// 初めて編集中かのフラグ
		/// </summary>
		private bool isBeginningEdit;

		/// <summary>
		/// 設定ファイルの電気特性値の一覧
		/// </summary>
		private List<string> unitElectricParameters_;

		/// <summary>
		/// 解説表示用のhtmlロード
		/// </summary>
		private ParameterGuideFileLoader commonHtmlLoader_;

		/// <summary>
		/// 定数設定情報用の解説表示 htmlロード
		/// </summary>
		private ParameterGuideFileLoader htmlLoader_;

		/// <summary>
		///  メカトロ3でのフラグ
		/// </summary>
		private bool isMechatroLink3;

		/// <summary>
		///  SPモード かのフラグ
		/// </summary>
		private bool isSpMode_;

		/// <summary>
		/// 単位&電子ギヤ処理
		/// </summary>
		private UnitAndElectronicGearSettingWindow gearSetWin;


		/// <summary>
		/// Direct Win32 message box. CharSet.Unicode matches the wide "W" entry point, so both
		/// strings are passed as UTF-16. The return value is the ID of the button pressed, and
		/// uType selects the buttons and icon. Passing IntPtr.Zero as hWnd gives a box with no
		/// owner window.
		/// </summary>
		[DllImport("User32.dll", EntryPoint = "MessageBoxW", CharSet = CharSet.Unicode)]
		private static extern int MessageBoxW(IntPtr hWnd, string lpText, string lpCaption, uint uType);

		#region Property

		/// <summary>
		/// 機器にパラメータ書き込み中である
		/// </summary>
		public static bool IsWriting { get; private set; }

		/// <summary>
		/// フィルタの選択
		/// </summary>
		public int FBFilterSettingSelection { get; set; }

        #endregion

        #region 変数宣言


        /// <summary>
        /// パラメータ取得タスク
        /// </summary>
        protected IReadParameterTask readParameterTask_;

        /// <summary>
        /// パラメータ更新タスク
        /// </summary>
        protected ISendParameterTask sendParameterTask_;

        


        /// <summary>
        /// 単位&電子ギヤ設定リクエスト
        /// </summary>
        private InteractionRequest<OpenNewWindowNotification> openUnitAndElectronicSettingRequest_;
        #endregion

        /// <summary>
        /// T例反映編集モードかのフラグ
        /// </summary>
        private bool signalLogicEditMode;

        /// <summary>
        /// T例反映編集モードかのフラグ
        /// </summary>
        private bool multiEdit_CheckedEnable;

        /// <summary>
        /// 範囲内データ更新判定フラグ
        /// </summary>
        private bool OutRangeRead;

		/// <summary>
		/// ウィンドウ情報取得
		/// </summary>
		/// <returns>ウィンドウ情報</returns>
		protected override WindowManager.Types WindowType()
		{
			// Always returns the same type, so every instance of this window reports itself as
			// ParameterSetting, whatever file it has open.
			return WindowManager.Types.ParameterSetting;
		}

	}

}
