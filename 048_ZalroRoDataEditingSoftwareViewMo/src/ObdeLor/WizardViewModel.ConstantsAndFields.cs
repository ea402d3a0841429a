/*
 * Holds the constants and per-instance state of WizardViewModel, a ViewModelBase subclass. Three
 * groups of keys are declared: Pxxx parameter-key strings, XML column-name strings, and integer
 * device numbers named after the same Pxxx codes. Alongside them are int ReadPxxx slots, bool
 * flags, index fields, collections, Prism DelegateCommand fields and InteractionRequest fields for
 * the wizard screen. Only the field initializers run at construction. dataSet gets a new
 * ParameterSettingDataSet, oscData_ is set to null, and colorff is computed once per instance. The
 * one member with a body, OscData, exposes oscData_ for reading only.
 */
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;
using ZalroRo.Application.Data;
using ZalroRo.Application.Usb;
using ZalroRo.Application.Windows.Interactivity.InteractionRequest;
using ZalroRo.Common.Graph;
using ZalroRo.Common.Graph.Lib;
using ZalroRo.Common.Mvvm.Interactivity.InteractionRequest;
using ZalroRo.Common.Utility;
using ZalroRo.Common.Xml;
using ZalroRo.DataEditingSoftware.ViewModels;
using ZalroRo.DataEditingSoftware.ViewModels.Interactivity.InteractionRequest;
using ZalroRo.DataEditingSoftware.WindowSettings;
using ZalroRo.DataEditingSoftware.WindowSettings.OscTest;
using DataCopydataset = ZalroRo.DataEditingSoftware.WindowSettings.Wizard.DataCopydataset;
using ZalroRo.DeviceControlTask;
using ZalroRo.DeviceValue;
using ZalroRo.Service;
using ZalroRo.Service.Parameter;
using ZalroRo.Service.Status;
using ZalroRo.Service.UnitSystem;
using ZalroRo.SystemCommon;
using System.Collections.ObjectModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Media;
using System.Windows.Threading;

namespace ZalroRo.DataEditingSoftware.ViewModels.ObdeLor
{
    /// <summary>
    /// WizardWindow.xaml の ViewModel です。
    /// </summary>
    public partial class WizardViewModel : ViewModelBase
    {
        // ロギングイベント ID
        private const int LOG_EVENT_ID = 2180703;
        // 定数
        private const string DEVICE_D = "D";
        /// <summary>
        /// DEVICE_D and these C-codes are strings. DEVICE_D shares its letter with the DDevicetype
        /// enum constant below, but the types differ (string versus Usb.DeviceTypes), so neither
        /// can be used where the other is expected.
        /// </summary>
        private const string DEVICE_C1 = "C1";
        private const string DEVICE_C3 = "C3";
        private const string DEVICE_C6 = "C6";

        /// <summary>
        /// SETTING_UNIT and COMMAND_UNIT hold the same key, "P161", so either name reaches one
        /// parameter. That parameter also has P161Devicenum (5322) and ReadP161 below.
        /// MASTER_SETTING_UNIT and MASTER_COMMAND_UNIT, in contrast, are two distinct keys, "P800"
        /// and "P801".
        /// </summary>
        private const string SETTING_UNIT    = "P161";
        private const string COMMAND_UNIT    = "P161";
        private const string RANGE_PRECISION = "P160";
        private const string MASTER_SETTING_UNIT = "P800";
        private const string MASTER_COMMAND_UNIT = "P801";
        /// <summary>
        /// The key string, the device number and the stored int for one parameter share a
        /// three-digit suffix. For example, "P006" lines up with P006Devicenum (5012) and ReadP006,
        /// and "P007" with P007Devicenum (5014) and ReadP007.
        /// </summary>
        private const string MOTOR_USE_MAX_PEED = "P006";
        private const string MOTOR_RATED_SPEED = "P007";
        private const string SETTING_MODE = "P003";
        /**機械仕様変数　初期値　ここから*/
        private const string GEAR_NUMERATOR        = "P162"; /**減速比分子*/
        /// <summary>
        /// P162 to P166 are consecutive keys, and their device numbers below step by 2, from 5324
        /// to 5332.
        /// </summary>
        private const string GEAR_DENOMINATOR      = "P163"; /**減速比分母*/
        private const string MACHINE_MOVEMENT      = "P164"; /**機械1回転の移動量*/
        private const string ROTATING_POSITION_RANGE = "P165"; /**回転位置指定の検出範囲*/
        private const string CODE_SWITCHING_POSITION = "P166"; /**コード切り替え位置*/
        private const string COUNTER_DISTANCE        = "P017"; /**送りカウンタ力送り量*/
        private const string MOTOR_NO = "P000"; /**モータNo*/
        private const string MOTOR_ENCODER = "P001"; /**モータエンコーダ・毎回転パルス数*/
        /**機械仕様変数　初期値　ここまで*/
        private readonly string NO_DATA = "---";
        /// <summary>
        /// NO_DATA above is a readonly instance field rather than a const. It is fixed once per
        /// instance, but unlike BLANK it cannot serve as a switch case label or a default parameter
        /// value.
        /// </summary>
        private const string BLANK = "";
        /// <summary>
        /// VISIBLE_CONTENT and EDITABLE_CONTENT are both "0". Which meaning applies depends on the
        /// field being compared, not on the string itself. The editable codes run "0", "1", "2" for
        /// three distinct states.
        /// </summary>
        private const string VISIBLE_CONTENT = "0"; // 表示
        private const string EDITABLE_CONTENT = "0"; // 編集可能
        private const string DIS_EDITABLE_CONTENT = "1"; // 編集不可能
        private const string SP_ONLY_EDITABLE_CONTENT = "2"; // 位置ループゲインのみ編集可能
        // XMLファイルの列名
        private const string PARAMETER_NO = "parameter_no"; // パラメータNo
        private const string DEVICE_NO = "device_no"; // デバイスNo
        private const string UNIT = "unit"; // 単位
        private const string REF_UNIT = "ref_unit"; // 単位売買
        private const string PRECISION = "precision"; // 精度
        private const string REF_PRECISION = "ref_precision"; // 精度参照先
        /// <summary>
        /// HB_ONLY is the one column key with upper-case letters. Under ordinal comparison,
        /// "hb_only" or "HB_ONLY" would be different strings from "HB_only".
        /// </summary>
        private const string HB_ONLY = "HB_only"; // HBのみ
        private const string VALUE_TYPE = "value_type"; // 値タイプ
        private const string MIN_VALUE = "min_value"; // 最小値
        private const string MAX_VALUE = "max_value"; // 最大値
        private const string CANDIDATE = "candidate"; // 候補
        private const string CANDIDATE_VALUE = "candidate_value"; // 候補値
        private const string VALUE = "value"; // 値
        private const string NAME = "name"; // 項目名
        private const string INIT_VALUE = "init_value"; // 初期値
        private const string SIGNAL_TYPE = "signal_type"; // 信号種類
        private const string SIGNAL_LOGIC_BOUNDARY = "signal_logic_boundary"; // 信号論理境界値
        private const string START_POSISION = "start_pos"; // 開始桁位置
        private const string END_POSITION = "end_pos"; // 終了桁位置
        /// <summary>
        /// These keys follow the same lowercase style. GROUP and GROUPS differ only by the trailing
        /// s, so the singular and plural are two separate keys.
        /// </summary>
        private const string HIDDEN = "hidden";
        private const string EDITABLE = "editable";
        private const string GROUP = "group";
        private const string GROUPS = "groups";
        private const string REFLECTION = "reflection";
        private const string INDEX_NO = "index_no"; // インデックス番号

        /** ダイアログへ渡すデータセットを収得する処理 */
        private int totalSendParameterNum = 0; // パラメータ総数

        /// <summary>
        /// The field initializer creates dataSet, so it is non-null from construction on.
        /// StartAdjustdataSet and EndAdjustdataSet have no initializer and stay null until
        /// assigned. Because they are public fields, outside code can replace them with no
        /// property-change notification.
        /// </summary>
        private ParameterSettingDataSet dataSet = new ParameterSettingDataSet(); // パラメータセッティングデータセットを生成
        public ParameterSettingDataSet StartAdjustdataSet;		//調整開始時パラメタデータセット用
        public ParameterSettingDataSet EndAdjustdataSet;		//調整終了時パラメタデータセット用
        private const string FILE_VERSION_1 = "0.0.0.9"; // ロボットコントローラのみのファイルバージョン
        /// <summary>
        /// XML_FEEDBACK_TAG and XML_PARAMETER_TAG hold tag names, kept apart from the column-name
        /// keys above.
        /// </summary>
        private const string XML_FEEDBACK_TAG = "feedback_filter_setting_info";
        private const string XML_PARAMETER_TAG = "parameter";
        ///** デバイスコードの定数定義 */
        private const Usb.DeviceTypes RDevicetype = Usb.DeviceTypes.DeviceR;
        /// <summary>
        /// A const of enum type is allowed because enum members are compile-time constants. These
        /// two fix the Usb.DeviceTypes values this class refers to by name.
        /// </summary>
        private const Usb.DeviceTypes DDevicetype = Usb.DeviceTypes.DeviceD;
        /// <summary>
        /// 960 decimal equals 0x03C0, which matches the note beside it.
        /// </summary>
        private const int TuningLvDevicenum  = 960;     //パラメータ192（0x03C0）
        private const int ReqFBfilterDevicenum = 978;     //調整サンプル番号1
        /* データセット生成用デバイス番号 */
        private const int FBfilterSettingDevicenum = 7518;     //調整サンプル番号1

        /// <summary>
        /// RAMtoRomNum is the negative of P000Devicenum (5000), the first entry of the
        /// device-number table below.
        /// </summary>
        private const int RAMtoRomNum = -5000;

        /// <summary>
        /// Every Pxxx entry in this table equals 5000 plus twice its three-digit number. For
        /// example, P164 gives 5000 + 2 × 164 = 5328 and P823 gives 5000 + 1646 = 6646. A new entry
        /// computed the same way lines up with the rest, and adjacent numbers sit 2 apart.
        /// </summary>
        private const int P000Devicenum = 5000;
        private const int P003Devicenum = 5006;
        private const int P006Devicenum = 5012;
        private const int P007Devicenum = 5014;
        private const int P010Devicenum = 5020;
        private const int P011Devicenum = 5022;
        /// <summary>
        /// P012Devicenum to P015Devicenum are readonly instance fields, not const, as are P060,
        /// P061, P067, P080, P082, P140 to P142, P160 to P164 and P231. Their values follow the
        /// same rule, but readonly ints cannot appear in switch case labels or other constant
        /// expressions, while the const entries can.
        /// </summary>
        private readonly int P012Devicenum = 5024;
        private readonly int P013Devicenum = 5026;
        private readonly int P014Devicenum = 5028;
        private readonly int P015Devicenum = 5030;
        private const int P016Devicenum = 5032;
        private const int P017Devicenum = 5034;
        private const int P018Devicenum = 5036;
        private const int P019Devicenum = 5038;
        private const int P020Devicenum = 5040;
        private const int P029Devicenum = 5058;
        private readonly int P060Devicenum = 5120;
        private readonly int P061Devicenum = 5122;
        private const int P062Devicenum = 5124;
        private readonly int P067Devicenum = 5134;
        private const int P068Devicenum = 5136;
        private readonly int P080Devicenum = 5160;
        private readonly int P082Devicenum = 5164;
        private readonly int P140Devicenum = 5280;
        private readonly int P141Devicenum = 5282;
        private readonly int P142Devicenum = 5284;
        private readonly int P160Devicenum = 5320;
        private readonly int P161Devicenum = 5322;
        private readonly int P162Devicenum = 5324;
        private readonly int P163Devicenum = 5326;
        private readonly int P164Devicenum = 5328;
        private const int P165Devicenum = 5330;
        private const int P166Devicenum = 5332;
        private const int P179Devicenum = 5358;
        private const int P210Devicenum = 5420;
        private const int P211Devicenum = 5422;
        private const int P214Devicenum = 5428;
        private const int P215Devicenum = 5430;
        private const int P219Devicenum = 5438;
        private const int P220Devicenum = 5440;
        private const int P225Devicenum = 5450;
        private const int P226Devicenum = 5452;
        private const int P229Devicenum = 5458;
        private readonly int P231Devicenum = 5462;
        private const int P232Devicenum = 5464;
        private const int P233Devicenum = 5466;
        private const int P236Devicenum = 5472;
        private const int P266Devicenum = 5532;
        private const int P296Devicenum = 5592;
        private const int P326Devicenum = 5652;
        private const int P330Devicenum = 5660;
        private const int P331Devicenum = 5662;
        private const int P332Devicenum = 5664;
        private const int P333Devicenum = 5666;
        private const int P334Devicenum = 5668;
        private const int P342Devicenum = 5684;
        private const int P466Devicenum = 5932;
        private const int P467Devicenum = 5934;
        private const int P468Devicenum = 5936;
        private const int P469Devicenum = 5938;
        private const int P470Devicenum = 5940;
        private const int P473Devicenum = 5946;
        private const int P474Devicenum = 5948;
        private const int P475Devicenum = 5950;
        private const int P479Devicenum = 5958;
        private const int P480Devicenum = 5960;
        private const int P481Devicenum = 5962;
        private const int P485Devicenum = 5970;
        private const int P486Devicenum = 5972;
        private const int P487Devicenum = 5974;
        private const int P491Devicenum = 5982;
        private const int P492Devicenum = 5984;
        private const int P493Devicenum = 5986;
        private const int P497Devicenum = 5994;
        private const int P498Devicenum = 5996;
        private const int P499Devicenum = 5998;
        private const int P503Devicenum = 6006;
        private const int P504Devicenum = 6008;
        private const int P505Devicenum = 6010;
        private const int P509Devicenum = 6018;
        private const int P510Devicenum = 6020;
        private const int P511Devicenum = 6022;
        private const int P520Devicenum = 6040;
        private const int P521Devicenum = 6042;
        private const int P522Devicenum = 6044;
        private const int P523Devicenum = 6046;
        private const int P573Devicenum = 6146;
        private const int P574Devicenum = 6148;
        private const int P575Devicenum = 6150;
        private const int P576Devicenum = 6152;
        private const int P577Devicenum = 6154;
        private const int P578Devicenum = 6156;
        private const int P579Devicenum = 6158;
        private const int P580Devicenum = 6160;
        private const int P582Devicenum = 6164;
        private const int P601Devicenum = 6202;
        private const int P604Devicenum = 6208;
        private const int P605Devicenum = 6210;
        private const int P606Devicenum = 6212;
        private const int P607Devicenum = 6214;
        private const int P608Devicenum = 6216;
        private const int P620Devicenum = 6240;
        private const int P621Devicenum = 6242;
        private const int P622Devicenum = 6244;
        private const int P651Devicenum = 6302;
        private const int P652Devicenum = 6304;
        private const int P653Devicenum = 6306;
        private const int P657Devicenum = 6314;
        private const int P823Devicenum = 6646;
        /// <summary>
        /// The L entries fit a parallel rule with 400 as the base: 400 + 2 × 1 = 402 and 400 + 2 ×
        /// 2 = 404.
        /// </summary>
        private const int L001Devicenum = 402;
        private const int L002Devicenum = 404;

        /**LFプロトコル定義*/
        private const int RESET_SIGNAL = 1;
        private const int RESTART_SIGNAL = 0;

        /// <summary>
        /// processNo has no initializer, so as an int field it starts at 0.
        /// </summary>
        private int processNo; /**調整プロセス番号*/
        /** 変数 */
        private NotchFilters[] CommonNotchFilters;
        /// <summary>
        /// CommonNotchFilters and GainNoNotchFilters are arrays with no initializer. They stay null
        /// until assigned, and indexing either before then throws NullReferenceException.
        /// </summary>
        private NotchFilters[] GainNoNotchFilters;
        /** 現在のコントロールゲインを取得 */
        private int ReadP000;
        /// <summary>
        /// The ReadPxxx fields start at 0 and reuse the suffix of the matching PxxxDevicenum, so
        /// ReadP164 pairs with P164Devicenum (5328). ReadP061 and ReadP062 are the only public
        /// fields in this group.
        /// </summary>
        private int ReadP006;
        private int ReadP007;
        private int ReadP011;
        private int ReadP012;
        private int ReadP013;
        private int ReadP014;
        private int ReadP015;
        private int ReadP016; 
        private int ReadP017; 
        private int ReadP018;
        private int ReadP019;
        private int ReadP020;
        private int ReadP029; 
        private int ReadP060;
        public int ReadP061;
        public int ReadP062;
        private int ReadP140;
        private int ReadP141;
        private int ReadP142;
        private int ReadP160;
        private int ReadP161;
        private int ReadP162;
        private int ReadP163;
        private int ReadP164;
        private int ReadP165;
        private int ReadP166;
        private int ReadP466;
        private int ReadP467;
        private int ReadP468;
        private int ReadP469;
        private int ReadP473;
        private int ReadP474;
        private int ReadP475;
        private int ReadP479;
        private int ReadP480;
        private int ReadP481;
        private int ReadP485;
        private int ReadP486;
        private int ReadP487; 
        private int ReadP491;
        private int ReadP492;
        private int ReadP493;
        private int ReadP497;
        private int ReadP498;
        private int ReadP499;
        private int ReadP503;
        private int ReadP504;
        private int ReadP505;
        private int ReadP509;
        private int ReadP510;
        private int ReadP511;
        private int ReadP620;
        private int ReadP621;
        private int ReadP622;
        /// <summary>
        /// ReadL001 and ReadL002 pair with L001Devicenum (402) and L002Devicenum (404) in the same
        /// way.
        /// </summary>
        private int ReadL001;
        private int ReadL002;
        /// <summary>
        /// UnitWriteP164 is an int separate from ReadP164, so the two can hold different values for
        /// P164 at the same time.
        /// </summary>
        private int UnitWriteP164;
        private bool Netwokchangedone;
        private bool HardDividing;
        /// <summary>
        /// HighSerial and LowSerial are strings with no initializer, so they are null, not empty,
        /// until assigned.
        /// </summary>
        private string HighSerial;
        private string LowSerial;
        /// <summary>
        /// Dispatcher_ is null until assigned. A WPF Dispatcher runs queued work on the thread that
        /// owns it.
        /// </summary>
        private Dispatcher Dispatcher_;
        private bool NetworkType;
        /// <summary>
        /// readParaDataTask_ is protected, so subclasses of WizardViewModel can read and replace it
        /// as well.
        /// </summary>
        protected IReadParameterTask readParaDataTask_;
        /// <summary>
        /// WroteParameters has no access modifier, which in a class makes it private, and it starts
        /// false.
        /// </summary>
        bool WroteParameters = false;
        // 速度周波数応答データ
        private WindowSettings.OscTest.Oscilloscope oscData_ = null;

        /// <summary>
        /// These wizard-state flags default to false and WizardTabIndex_ to 0. Only startupdateflag
        /// is public, so outside code can set it directly, bypassing any property logic.
        /// </summary>
        private bool WizardTabIndexUpdateFaile;
        private int WizardTabIndex_;
        public bool startupdateflag;
        private bool StepNextVisibility_;
        private bool StepBackVisibility_;
        private bool StartUpdateColor_;
        private bool ParadiffVisibility_;
        private bool AdjustGraphVisibility_;
        private bool DataCopyVisibility_;
        private bool RunningVisibility_;
        /// <summary>
        /// RunningBackColor_ is a WPF Brush with no initializer, so it is null until a brush is
        /// assigned.
        /// </summary>
        private Brush RunningBackColor_;
        private bool SettingDataCopyEnable_;
        /// <summary>
        /// AdjustWindowsVisibility_ is a double array, not a bool or Visibility, and it stays null
        /// until assigned.
        /// </summary>
        private double[] AdjustWindowsVisibility_;
        private bool PulseInputEnable;
        private bool PulseOutputEnable;
        private bool SpecialModeEnable;
        /// <summary>
        /// UnitMoveUnitText and UnitDecimalpointText are public string arrays and stay null until
        /// assigned.
        /// </summary>
        public string[] UnitMoveUnitText;
        public string[] UnitDecimalpointText;
        private bool UnitSelectSimple_;
        private bool UnitSelectdetail_;
        /// <summary>
        /// UnitSelectdegSimple_ and UnitSelectdegDetail_ use the WPF Visibility enum, whose default
        /// member is Visible (value 0). Uninitialized, they therefore read as Visible, not
        /// Collapsed.
        /// </summary>
        private Visibility UnitSelectdegSimple_;
        private Visibility UnitSelectdegDetail_;
        /// <summary>
        /// These two fields are typed by the private enums declared just below. As enum fields they
        /// default to the member with value 0, named zero.
        /// </summary>
        private Settingselectnum UnitMoveUnitIndex_;
        private Settingdecimalnum UnitDecimalpointIndex_;
        // 単位系の選択肢番号（移動単位・小数点位置のコンボボックスの並び順）
        private enum Settingselectnum { zero, one, two, three, four, five, six, seven, eight }
        /// <summary>
        /// Each enum has nine members, zero to eight, numbered 0 to 8 by default, so
        /// (int)Settingselectnum.three is 3. Because they are distinct types, a value of one cannot
        /// go into a field of the other without a cast.
        /// </summary>
        private enum Settingdecimalnum { zero, one, two, three, four, five, six, seven, eight }
        /// <summary>
        /// The four IOinput arrays and the four IOoutput arrays below are null until assigned.
        /// These declarations do not fix their lengths, so matching indexes across them depends on
        /// how they are filled.
        /// </summary>
        private string[] IOinputInitial_;
        private string[] IOinputSignal_;
        private int[] iOinputSignalNum;
        private bool[] IOinputNegative_;
        private string[] IOoutputInitial_;
        private string[] IOoutputSignal_;
        private int[] iOoutputSignalNum;
        private bool[] IOoutputNegative_;

        /// <summary>
        /// INVALID_DATA and INVALID_DATA2 are strings with three decimal places. A match by string
        /// comparison needs the exact text "1.000" or "0.200", not just an equal numeric value.
        /// </summary>
        private const string INVALID_DATA = "1.000"; // 無効データ
        private const string INVALID_DATA2 = "0.200"; // 無効データ2
        /// <summary>
        /// minTime and maxTime give a range of 0 to 99999, and moveminTime (100) and stopminTime
        /// (50) lie inside it. For example, a value of 80 is within minTime..maxTime and at least
        /// stopminTime, but below moveminTime.
        /// </summary>
        private const int minTime = 0; // 調整・調整後チャート期間最小値
        private const int moveminTime = 100; // 移動時間最小値
        private const int stopminTime = 50; // 停止時間最小値
        private const int maxTime = 99999; // 調整・調整後チャート期間最大値

        /// <summary>
        /// PermitAdjust and PermitStopperCheck are plain double fields, not const. Each instance
        /// carries its own copy, and code can change them at run time.
        /// </summary>
        private double PermitAdjust = 1.03; //小さいと引っかかる
        private double PermitStopperCheck = 1.10;   //小さいと引っかかる
        /// <summary>
        /// graphupdateflag is public and starts false.
        /// </summary>
        public bool graphupdateflag = false;        //更新時、変更有無チェック

        private int DirectionIndex_;
        private bool SettingVisibility_;
        private bool GraphredrawVisibility_;
        private bool SettingDirVisibility_;
        /// <summary>
        /// ListViewDataContext_ is null until a collection is assigned. An ObservableCollection
        /// raises CollectionChanged on each add, remove or replace, which list views bound to it
        /// observe.
        /// </summary>
        private ObservableCollection<posdata> ListViewDataContext_;
        private bool NetworkVisibility_;
        private double NetworktextHeight_;
        private bool StopperCheckNo_;
        private bool PositioningGraphRedraw_;
        private bool PositioningGraphView_;
        private bool PositioningGraphViewInv_;
        private bool GraphUpdateColor_;
        private bool ChartsPanelEnable_;
        public bool ParameterWriteflag;
        private bool ResultColor_;
        private bool ParameterWriteColor_;
        /// <summary>
        /// The element type is the nested Paradiffdata class of ObdeLorParaDiffViewModel, not a
        /// type of this class.
        /// </summary>
        private ObservableCollection<ObdeLorParaDiffViewModel.Paradiffdata> ParadiffListViewDataContext_;
        private bool SpecialParaWrote;
        private bool SpecialParaYes_;
        private bool SpecialParaNo_;
        private double SpecialProgress_;
        /// <summary>
        /// 99999999 is below int.MaxValue (2,147,483,647), so this const compiles without overflow.
        /// Together with minn99, it spans -99 to 99999999.
        /// </summary>
        private const int minn99 = -99;
        private const int max99999999 = 99999999;
        private bool PulseInputYes_;
        private bool PulseInputNo_;
        private bool PuleeInputYesEnable_;
        private int PulseInputTypeIndex_;
        private bool Pulse90deg_;
        private bool PulseFRpulse_;
        private bool PulsepulseFR_;
        private int PulseDirectionIndex_;
        private int PulseSELIndex_;
        private int PulseGainIndex_;
        /// <summary>
        /// Lowestlvl, freqmax and PulseOutputMHz below are doubles with no initializer, so each
        /// starts at 0.0.
        /// </summary>
        private double Lowestlvl;
        private double freqmax;
        private bool PulseOutputYes_;
        private bool PulseOutputNo_;
        private double PulseOutputMHz;
        private int PulseOutputTypeIndex_;
        private bool PulseOutputNumden_;
        private bool PulseOutSimColor_;
        /// <summary>
        /// The element type comes from the DataCopydataset alias among the using directives, which
        /// fixes the name to WindowSettings.Wizard.DataCopydataset. All three collections stay null
        /// until assigned.
        /// </summary>
        private ObservableCollection<DataCopydataset> datacopyGainList_;
        private ObservableCollection<DataCopydataset> datacopySELList_;
        private ObservableCollection<DataCopydataset> datacopyPLSNETList_;
        /// <summary>
        /// Gain has copy targets 1 to 3, while SEL and PLSNET have targets 1 to 7 each. Every
        /// target has a Color flag and a CopyEnable flag, and each group ends with a Write…Enable
        /// and Write…CommandColor pair. The GainCopyCommand, SELCopyCommand and PLSNETCopyCommand
        /// fields below keep the same numbering.
        /// </summary>
        private bool Gain0to1Color_;
        private bool Gain0to1CopyEnable_;
        private bool Gain0to2Color_;
        private bool Gain0to2CopyEnable_;
        private bool Gain0to3Color_;
        private bool Gain0to3CopyEnable_;
        private bool WriteGainEnable_;
        private bool WriteGainCommandColor_;
        private bool SEL0to1Color_;
        private bool SEL0to1CopyEnable_;
        private bool SEL0to2Color_;
        private bool SEL0to2CopyEnable_;
        private bool SEL0to3Color_;
        private bool SEL0to3CopyEnable_;
        private bool SEL0to4Color_;
        private bool SEL0to4CopyEnable_;
        private bool SEL0to5Color_;
        private bool SEL0to5CopyEnable_;
        private bool SEL0to6Color_;
        private bool SEL0to6CopyEnable_;
        private bool SEL0to7Color_;
        private bool SEL0to7CopyEnable_;
        private bool WriteSELEnable_;
        private bool WriteSELCommandColor_;
        private bool PLSNET0to1Color_;
        private bool PLSNET0to1CopyEnable_;
        private bool PLSNET0to2Color_;
        private bool PLSNET0to2CopyEnable_;
        private bool PLSNET0to3Color_;
        private bool PLSNET0to3CopyEnable_;
        private bool PLSNET0to4Color_;
        private bool PLSNET0to4CopyEnable_;
        private bool PLSNET0to5Color_;
        private bool PLSNET0to5CopyEnable_;
        private bool PLSNET0to6Color_;
        private bool PLSNET0to6CopyEnable_;
        private bool PLSNET0to7Color_;
        private bool PLSNET0to7CopyEnable_;
        private bool WritePLSNETEnable_;
        private bool WritePLSNETCommandColor_;
        private bool OnCloseflag;
        /// <summary>
        /// The DelegateCommand fields have no initializer and are null until created. A Prism
        /// DelegateCommand wraps an execute delegate and an optional can-execute delegate.
        /// </summary>
        private DelegateCommand ButtonBackCommand_;
        private DelegateCommand ButtonNextCommand_;
        private DelegateCommand ButtonStartCommand_;
        private const int progresswidth = 110;
        private DelegateCommand ButtonParadiffCommand_;
        private DelegateCommand ButtonAdjustGraphCommand_;
        private DelegateCommand ButtonDataCopyCommand_;
        private DelegateCommand SelectAllAdjustCommand_;
        private DelegateCommand SelectInitializeCommand_;
        private DelegateCommand SelectAllAutotuneCommand_;
        private DelegateCommand SelectAutotune1Command_;
        private DelegateCommand SelectAutotune2Command_;
        private DelegateCommand SelectAutotune3Command_;
        private DelegateCommand SelectDataCommand_;
        /// <summary>
        /// Most focus commands come in Got/Lost pairs, for example Movetime, Settlingtime,
        /// Stoptime, DeviationRange and SshapeLevel. Direction and StopperCheck have only a
        /// GotFocus field, and the machinemove, positionrange, numerator and denominator inputs
        /// have only LostFocus fields.
        /// </summary>
        private DelegateCommand LostFocusmachinemoveCommand_;
        private DelegateCommand LostFocuspositionrangeCommand_;
        private DelegateCommand LostFocuspositionrangeswitchCommand_;
        private DelegateCommand LostFocusnumeratorCommand_;
        private DelegateCommand LostFocusdenominatorCommand_;
        private DelegateCommand GotFocusDirectionCommand_;
        private DelegateCommand GotFocusDistanceCommand_;
        private DelegateCommand LostFocusDistanceNumCommand_;
        private DelegateCommand GotFocusMovetimeCommand_;
        private DelegateCommand LostFocusMovetimeCommand_;
        private DelegateCommand GotFocusSettlingtimeCommand_;
        private DelegateCommand LostFocusSettlingtimeCommand_;
        private DelegateCommand GotFocusStoptimeCommand_;
        private DelegateCommand LostFocusStoptimeCommand_;
        private DelegateCommand GotFocusSpeedTextCommand_;
        private DelegateCommand LostFocusSpeedNumCommand_;
        private DelegateCommand GotFocusDeviationRangeCommand_;
        private DelegateCommand LostFocusDeviationRangeCommand_;
        private DelegateCommand GotFocusSshapeLevelCommand_;
        private DelegateCommand LostFocusSshapeLevelCommand_;
        private DelegateCommand GotFocusStopperCheckCommand_;
        private DelegateCommand ButtonUpdateChartCommand_;
        private DelegateCommand ButtonParaWriteCommand_;
        /// <summary>
        /// sendParameterTask_ is protected like readParaDataTask_, so subclasses can reach it.
        /// </summary>
        protected ISendParameterTask sendParameterTask_;
        private DelegateCommand LostFocusPulseInputNumCommand_;
        private DelegateCommand LostFocusPulseInputDenCommand_;
        private DelegateCommand LostFocusPulseInputSimCommand_;
        private DelegateCommand LostFocusPulseOutputSamplingCommand_;
        private DelegateCommand LostFocusPulseOutputSpeedCommand_;
        private DelegateCommand LostFocusPulseOutputNumCommand_;
        private DelegateCommand LostFocusPulseOutputDenCommand_;
        private DelegateCommand LostFocusPulseOutputSimCommand_;
        private DelegateCommand GainCopyCommand1_;
        private DelegateCommand GainCopyCommand2_;
        private DelegateCommand GainCopyCommand3_;
        private DelegateCommand SELCopyCommand1_;
        private DelegateCommand SELCopyCommand2_;
        private DelegateCommand SELCopyCommand3_;
        private DelegateCommand SELCopyCommand4_;
        private DelegateCommand SELCopyCommand5_;
        private DelegateCommand SELCopyCommand6_;
        private DelegateCommand SELCopyCommand7_;
        private DelegateCommand PLSNETCopyCommand1_;
        private DelegateCommand PLSNETCopyCommand2_;
        private DelegateCommand PLSNETCopyCommand3_;
        private DelegateCommand PLSNETCopyCommand4_;
        private DelegateCommand PLSNETCopyCommand5_;
        private DelegateCommand PLSNETCopyCommand6_;
        private DelegateCommand PLSNETCopyCommand7_;
        private DelegateCommand WriteGainCommand_;
        private DelegateCommand WriteSELCommand_;
        private DelegateCommand WritePLSNETCommand_;
        /// <summary>
        /// runflag has no modifier, is therefore private, and starts false.
        /// </summary>
        private bool runflag;
        /// <summary>
        /// The OpenNewWindowNotification requests are written fully qualified because two imported
        /// namespaces both supply an InteractionRequest area. A bare name that exists in both would
        /// be ambiguous and fail to compile.
        /// </summary>
        private InteractionRequest<GetAlreadyOpenedWindowNotification> getAlreadyOpenedWindowOnAutoAdjustmentRequest_;
        private InteractionRequest<ZalroRo.Common.Mvvm.Interactivity.InteractionRequest.OpenNewWindowNotification> openObdeLorChartWindowRequest_;
        private InteractionRequest<ZalroRo.Common.Mvvm.Interactivity.InteractionRequest.OpenNewWindowNotification> openObdeLorParaDiffWindowRequest_;
        private InteractionRequest<ZalroRo.Common.Mvvm.Interactivity.InteractionRequest.OpenNewWindowNotification> openOscTestWindowRequest_;
        private InteractionRequest<ZalroRo.DataEditingSoftware.ViewModels.Interactivity.InteractionRequest.OpenNewWindowNotification> openAutoAdjustmentWindowRequest_;
        private InteractionRequest<ZalroRo.DataEditingSoftware.ViewModels.Interactivity.InteractionRequest.OpenNewWindowNotification> openAutoFrequencyResponseWindowRequest_;
        /// <summary>
        /// commandUnit (int) and CommandUnit (double) differ only by case. C# treats them as
        /// separate fields, so assigning one leaves the other unchanged. CommandUnitInv starts at
        /// 0.0 like CommandUnit.
        /// </summary>
        private int commandUnit;
        private int settingUnit;
        /// <summary>
        /// distanceRangesplit and SpeedRangesplit are null until a split result is stored in them.
        /// </summary>
        private string[] distanceRangesplit;
        private string[] SpeedRangesplit;
        private double CommandUnit;
        private double CommandUnitInv;

        private bool WroteParameterName=false;
        /// <summary>
        /// The arithmetic is integer: 255 × 95 = 24225, and 24225 / 100 = 242 after truncation,
        /// which fits in a byte.
        /// </summary>
        byte colorff = (byte)(255 * 95 / 100);//色調設定用

        #region データバインディング
        /** 機能：速度周波数応答データを取得する
           * 注意：【パラメータ】なし
           * 戻値：速度周波数応答データ
           */
        public WindowSettings.OscTest.Oscilloscope OscData
        {
            // There is no setter, so only code inside this class can change oscData_. Readers get
            // null until it is assigned.
            get { return oscData_; }
        }
        #endregion
    }
}
