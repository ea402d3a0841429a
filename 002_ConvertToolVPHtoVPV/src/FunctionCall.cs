/*
 * Converts a VPH parameter file into the VPV format through a Windows Forms window, with an
 * optional program file handled by ProgramOperation. At load it picks a display language, fills
 * the Language dictionary, then reads the rule-6, rule-11 and device books from the versioned
 * Resources folder. Choosing a parameter file by dialog or drop checks its motor data, loads the
 * VPV setting file whose extension matches, reads the rule book column for that extension and runs
 * proc_ruleSwitch. That method fills the static B_ConversionDatas, A_ConversionDatas and
 * DeleteDatas arrays, which other windows can reach. ConversionButton_Click then appends the
 * rule-7 entry, runs the program conversion and passes VPVPath and the chosen save path to
 * FileSave.proc_FileCopy. Most run state is static and is reset at the start of each
 * proc_ruleSwitch run, so these steps must happen in this order.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Xml.Linq;
using ConvertTool_VPHtoVPV.Properties;
using ConvertTool_VPHtoVPV.Utility;
using ConvertTool_VPHtoVPV.Const;
using ExcelDataReader;
using ICSharpCode.SharpZipLib.Zip;
using Microsoft.Win32;

namespace ConvertTool_VPHtoVPV
{
    public partial class FunctionCall : Form
    {
        //Common Resourceファイルのパラメータ名称接頭語
        private string ParameterLanguageCommon_ = string.Empty;
        /// <summary>
        /// Resource-key prefix for VPV candidate names. The setter always restarts at "parameter."
        /// and appends a family and disc or liner tag chosen by the extension passed in, so
        /// ".c2pa1" yields "parameter.C_LINER_". Any value outside the ten cases leaves only
        /// "parameter.". proc_ruleSwitch assigns fileExt here before any rule runs, and
        /// VPV_Candidate reads the result to build its GetLanguage key.
        /// </summary>
        public string ParameterLanguageCommon
        {
            get => ParameterLanguageCommon_;
            set
            {
                //初期化
                ParameterLanguageCommon_ = "parameter.";

                switch (value)
                {
                    case ".c0pa0":
                        ParameterLanguageCommon_ += "A_DISC_";
                        break;

                    case ".c0pa1":
                        ParameterLanguageCommon_ += "A_LINER_";
                        break;

                    case ".c1pa0":
                        ParameterLanguageCommon_ += "B_DISC_";
                        break;

                    case ".c1pa1":
                        ParameterLanguageCommon_ += "B_LINER_";
                        break;

                    case ".c2pa0":
                        ParameterLanguageCommon_ += "C_DISC_";
                        break;

                    case ".c2pa1":
                        ParameterLanguageCommon_ += "C_LINER_";
                        break;

                    case ".c3pa0":
                        ParameterLanguageCommon_ += "D_DISC_";
                        break;

                    case ".c3pa1":
                        ParameterLanguageCommon_ += "D_LINER_";
                        break;

                    case ".c4pa0":
                        ParameterLanguageCommon_ += "E_DISC_";
                        break;

                    case ".c4pa1":
                        ParameterLanguageCommon_ += "E_LINER_";
                        break;
                }
            }
        }

        //モータデータbook拡張子番号
        private enum BookMachineData
        {
            /// <summary>
            /// Column positions in the "電源容量" sheet that BookReading copies into CapacityDatas:
            /// extension, power type, voltage, then the "|"-separated list of valid capacities.
            /// </summary>
            ParaExt = 0,
            PowerType = 1,
            Voltage = 2,
            Capacity = 3
        }

        //data_info book拡張子番号
        private enum BookExtDataRow
        {
            /// <summary>
            /// Row positions in the "拡張子" sheet: the first cell of row 0 lists readable parameter
            /// extensions, row 1 the program extensions handed to ProgramOperation, row 2 the
            /// accepted classification values, each list separated by "|".
            /// </summary>
            ParaExt = 0,
            ProExt = 1,
            Classification = 2
        }

        //子画面
        private static ResultView ResultView;              //変換結果
        /// <summary>
        /// Created and shown in FunctionCall_Load and closed right after FileReader, which moves
        /// its progress bar; FileReader therefore needs this window to exist while it runs.
        /// </summary>
        private static SplashForm SplashWindow;            //初回起動
        /// <summary>
        /// Dialog for the P180 value; Rule7 opens it only when a rule-7 parameter had a changed,
        /// non-negative value, and reads S_curveTime1_value afterwards either way.
        /// </summary>
        private static S_curveTime1 S_curveTime1;          //S字 製品立ち上がり時間 For Rule 7
        private static VersionMenu VersionMenu;            //Version

        //連携部品
        private static FileSave VPVoutput = new FileSave(); //FileSave部品

        //Common Resourceファイルのパラメータ補足用接頭語
        private string[] paraXmlAttrStr = new string[] {
            "parameter_no",     //0 para
            "unit",             //1 unit
            "min_value",        //2 minimum value
            "max_value",        //3 maximum value
            "candidate",        //4 candidate value IX
            "value",            //5 value
            "name",             //6 name
            "init_value",       //7 initial value
            "hidden",           //8 hidden flag
            "candidate_value",  //9 candidate value
            "start_pos",        //10 start position
            "precision",        //11 precision
            "ref_precision"};   //12 reference precision

        /// <summary>
        /// Shared program-file handler: BookReading fills its VPHProgramFileExtensionType, Program
        /// and ConversionButton_Click call into it, and its ProFileSettingUnit and
        /// ProFileCommandUnit are compared with P161_2 and P161_3 through UnitJudge.
        /// </summary>
        private static ProgramOperation ProgramOperation = new ProgramOperation();

        //モータデータXML属性値
        private enum deviceData
        {
            /// <summary>
            /// Indexes into deviceDataInfo and AfterDeviceDataInfo; each number is the position of
            /// the matching attribute name in motorXmlAttrStr, so the two lists must keep the same
            /// order.
            /// </summary>
            sub_series_en = 0,
            function = 1,
            capacity = 2,
            voltage = 3,
            power_type = 4,
            motor_no = 5,
            classification = 6,
            moter_type = 7,
            encoder_val = 8,
            encoder_resolution = 9,
            motor_max_speed = 10,
            pole_sensor = 11,
        }

        /// <summary>
        /// Attribute names read from the device_motor_info element in proc_fileReading; the name at
        /// position i fills deviceDataInfo[i].
        /// </summary>
        public static string[] motorXmlAttrStr = new string[] {
            "sub_series_en",
            "function",
            "capacity",
            "voltage",
            "power_type",
            "motor_no",
            "classification",
            "motor_type",
            "encoder_val",
            "encoder_resolution",
            "motor_max_speed",
            "pole_sensor"
        };

        //VPVパラメータXML属性値VPV_Config.XML拡張に伴い変更
        public enum ParaData
        {
            /// <summary>
            /// Column indexes into parameterDataTable. proc_fileReading adds the columns in
            /// paraXmlAttrStr order, so each number here must equal that name's position there, for
            /// example value is 5 and name is 6.
            /// </summary>
            para_No = 0,
            unit = 1,
            min_value = 2,
            max_value = 3,
            candidate = 4,
            value = 5,
            name = 6,
            init_value = 7,
            hidden = 8,
            candidate_value = 9,
            start_Pos_No = 10,
            precision = 11,
            ref_precision = 12
        }

        /// <summary>
        /// Column order for parameterDataTableVPV, built in proc_FileVPV. It differs from
        /// paraXmlAttrStr (start_pos is second here), so VPV rows must be read with ParaDataVPV and
        /// VPH rows with ParaData.
        /// </summary>
        private static string[] paraXmlAttrStrVPV = new string[] {
            "parameter_no",     //0 para
            "start_pos",        //1 start position
            "unit",             //2 unit
            "min_value",        //3 minimum value
            "max_value",        //4 maximum value
            "init_value",       //5 initial value
            "value",            //6 output value
            "candidate_value",  //7 candidate value
            "hidden",           //8 hidden flag
            "ref_precision",    //9 reference precision
            "precision"};       //10 precision

        //VPVパラメータXML属性値
        public enum ParaDataVPV
        {
            /// <summary>
            /// Column indexes into parameterDataTableVPV, mirroring the order of paraXmlAttrStrVPV
            /// one to one.
            /// </summary>
            para_No = 0,
            start_Pos_No = 1,
            unit = 2,
            mimvalue_No = 3,
            maxvalue_No = 4,
            init_value = 5,
            value = 6,
            candidate_value = 7,
            hidden = 8,
            ref_precision = 9,
            precision = 10
        }

        //多言語ファイルXML属性値
        private static string[] multilingualAttrStr = new string[] { "name", "value" };

        /// <summary>
        /// Stays 999 until a language file loads, then holds the chosen language index 0 to 4;
        /// HelpControl.ShowHelp receives it from the Help menu and from F1.
        /// </summary>
        public static int LanguageValue = 999;  //Alt+Help用
        /// <summary>
        /// Set by ReadManage from the last data_info element of the matching Manage.xml; each one
        /// names the version subfolder under Resources that books, settings and strings are read
        /// from.
        /// </summary>
        public static string DateVersionDES = "";   //Data Editing Software
        public static string DateVersionCVT = "";   //Convert Tool

        /// <summary>
        /// Resolved as a sibling folder by prefixing "..\\" relative to the current directory;
        /// language files and VPV setting files are taken from there.
        /// </summary>
        public const string DESfolder = "VPV Data Editing Software"; //Data Editing Softwareのフォルダ名

        /// <summary>
        /// Both arrays stay empty until BookReading reads the extension sheet; while empty,
        /// ExtensionMatch rejects every extension, the dialog filter lists no pattern and
        /// proc_ClassificationJudge rejects every device.
        /// </summary>
        private static string[] VPHFileExtensionType = new string[0]; //読込可能な拡張子
        private static string[] VPHFileClassificationType = new string[0]; //読込可能な分類

        //Create by Convert_Tool
        private bool LanFlag = true; //表示言語エリアの開閉状態

        /// <summary>
        /// Backing field for rule5Range, written by proc_SerchruleNum only when the matched rule
        /// number contains "5", so otherwise it keeps the last range stored.
        /// </summary>
        private string rule5Range_ = "";
        //Create by Create_VPV_Table
        public static string fileExt = ""; //ファイルの拡張子
        /// <summary>
        /// Set together with fileExt and weFileName by proc_paraFileJjudgment from the chosen path
        /// before any check runs; fileExt then selects the capacity row, the function code, the
        /// rule book column and the candidate key prefix.
        /// </summary>
        public static string fileDirectory = ""; //選択したファイルの格納パス
        public static string weFileName = ""; //拡張子を除いた選択したファイルの名前



        /// <summary>
        /// Range text read by Rule5, such as "0|1→2|5~10", taken from the rule book column just
        /// right of the rule number column.
        /// </summary>
        public string rule5Range
        {
            get { return rule5Range_; }
            set { rule5Range_ = value; }
        }

        /// <summary>
        /// Filled once a parameter file reads and validates; ConversionButton_Click joins directory
        /// and name with the VPV setting file's extension to propose the save path.
        /// </summary>
        public static string ResultFileExt = ""; //参照している変換結果ファイルの拡張子
        public static string ResultFileDirectory = ""; //参照している変換結果ファイルの格納パス
        public static string ResultFileName = ""; //参照している変換結果ファイルの名前

        /// <summary>
        /// Program file path; a drop of a file whose extension contains "pro" stores it here before
        /// Program runs, Program copies it into VPHProPath, and ProResetButton_Click clears it.
        /// </summary>
        public static string proPath = ""; //プログラムファイルの格納パス

        /// <summary>
        /// Path picked in the dialog or dropped on the form; the error messages and log lines of
        /// the reading and checking methods name this path rather than the argument they were
        /// given.
        /// </summary>
        private string SelectFilePath = ""; //ファイル選択時のファイルパス
        /// <summary>
        /// The VPV setting file whose extension matched in proc_FileVPV; ConversionButton_Click
        /// passes it to FileSave.proc_FileCopy and requires the save path to carry the same
        /// extension.
        /// </summary>
        public static string VPVPath = ""; //変換元VPVのファイルパス

        /// <summary>
        /// Number of rows loaded into parameterDataTableVPV; VPV_Count searches only this many rows
        /// and falls back to the last of them.
        /// </summary>
        public static int VPVcount = 0;

        /// <summary>
        /// The VPH value at P161 position 2, recorded by Rule4; Rule3 uses it as the index into a
        /// "|"-separated unit list, and UnitJudge receives it when a program file is loaded.
        /// </summary>
        public static int P161_2 = 0;

        /// <summary>
        /// The VPH value at P161 position 3, recorded by Rule4; Rule3 and P161_3div divide by ten
        /// to this power, and deleted rule-3 rows rescale their initial value with it.
        /// </summary>
        public static int P161_3 = 0;

        /// <summary>
        /// Output unit index that Rule4 sets to 6; proc_ruleSwitch restores the default 6 at the
        /// start of every run.
        /// </summary>
        public static int VPVUnit = 6;

        /// <summary>
        /// Output precision index that Rule4 sets to 0; Precision turns it into a step string for
        /// VPV parameters whose ref_precision is P161.
        /// </summary>
        public static int VPVPrecisionUnit = 0;

        /// <summary>
        /// Next free slot in A_ConversionDatas and B_ConversionDatas; ConversionData, Rule7 and the
        /// P604 branch advance it, and ConversionButton_Click puts back a saved copy when saving is
        /// abandoned.
        /// </summary>
        public static int count = 0;

        /// <summary>
        /// Next free slot in DeleteDatas, advanced once for each row whose rule contains 2 or 9.
        /// </summary>
        public static int deletecount = 0;

        /// <summary>
        /// Close policy read by FunctionCall_FormClosing: 0 asks the user, 999 refuses to close
        /// while work runs, and any other value, such as the 1 set before error exits and restarts,
        /// closes without asking.
        /// </summary>
        private int CloseFlag = 0;

        /// <summary>
        /// Fixed slot count for CapacityDatas; BookReading writes one slot per row of the capacity
        /// sheet, so that sheet must not hold more rows than this.
        /// </summary>
        private static int CapacityDataCount = 50;

        //Create by Convert_Tool-ConvertJudge
        public int P160_1 = 0;

        /// <summary>
        /// Set by Rule8 when P410 held more than 1 and was reset to its VPV initial value;
        /// afterwards Rule8 turns any non-negative P411 into "0".
        /// </summary>
        private bool P410_1 = false;

        /// <summary>
        /// Same for P441: once set, Rule8 turns any non-negative P442 into "0.0".
        /// </summary>
        private bool P441_1 = false;

        /// <summary>
        /// Set by rule 2 when P467 position 1 holds "1"; Rule8 then replaces a non-negative P471
        /// with its VPV initial value instead of range-checking it.
        /// </summary>
        private bool P467_1 = false;

        /// <summary>
        /// Last P471 result from Rule8; while it is "error" the P472 adjustment at the end of Rule8
        /// is skipped.
        /// </summary>
        private string P471Value = "";

        /// <summary>
        /// Set when any row carries rule 7; ConversionButton_Click then calls Rule7 to append the
        /// P180 entry before saving.
        /// </summary>
        private bool Rule7Flag = false;

        /// <summary>
        /// Marks a rule-7 value that differs from its initial value and is not negative, which
        /// makes Rule7 open the S_curveTime1 dialog for a new P180 value.
        /// </summary>
        public bool P180Change = false;

        /// <summary>
        /// Counts rule-7 values that differ from their initial value and are negative; Rule7 treats
        /// a non-zero count without P180Change as indirect data.
        /// </summary>
        private int P180IX = 0;

        /// <summary>
        /// P581_3Flag and P804_1Flag each add a paragraph to the warning that Parameter shows after
        /// a successful read.
        /// </summary>
        private bool P581_3Flag = false;

        private bool P804_1Flag = false;

        /// <summary>
        /// Raised whenever a converted entry is marked changed (flag 2) by rule 0, the P604 branch,
        /// Rule7 or Rule8, and by ConversionData only for visible entries; within this class only
        /// the reset at the start of proc_ruleSwitch clears it.
        /// </summary>
        public static bool ChangeValue = false;

        //ボタン点滅用
        private bool ResultButton_Timer = true;

        /// <summary>
        /// Blink phase for the conversion button, flipped on every tick of timer_ConversionButton,
        /// in the same way as ResultButton_Timer for the result button.
        /// </summary>
        private bool ConversionButton_Timer = true;

        /// <summary>
        /// 可能容量データ★書式(拡張子【.c0pa0 or etc...】|電源タイプ【3φor1φ or...】|電圧【200or100】|容量【0.100|0.200|0.400…】
        /// </summary>
        internal static ConvertValidCapacity[] CapacityDatas;

        /// <summary>
        /// One capacity row; Capacity holds every valid capacity for that extension, power type and
        /// voltage, separated by "|".
        /// </summary>
        public struct ConvertValidCapacity
        {
            public string Ext;
            public string PowerType;
            public string Voltage;
            public string Capacity;
        }

        /// <summary>
        /// Rows of the chosen VPH file, one per parameter element, every column a string and a
        /// missing attribute stored as an empty string; disposed by INITFinish and by the later
        /// failure paths of Parameter.
        /// </summary>
        public static DataTable parameterDataTable;

        /// <summary>
        /// Motor attributes from the last device_motor_info element of the VPH file, indexed by
        /// deviceData.
        /// </summary>
        public static string[] deviceDataInfo;

        /// <summary>
        /// Copy of deviceDataInfo made only after the device, function and classification checks
        /// have all passed.
        /// </summary>
        public static string[] AfterDeviceDataInfo;

        /// <summary>
        /// Rows of the matched VPV setting file, indexed by ParaDataVPV.
        /// </summary>
        public static DataTable parameterDataTableVPV;
        //--------------------------------------------

        //Create by VPHtoVPV_Pleview
        internal static BeforeConversionData[] B_ConversionDatas;

        /// <summary>
        /// VPH side of one converted entry; slot i pairs with A_ConversionDatas[i], and value holds
        /// the rule-3 display text when the rule string contains 3.
        /// </summary>
        public struct BeforeConversionData
        {
            public string parameter_no;
            public string value;
            public string name;
            public string start_pos;
            public string RuleNo;
            public string candidate;
        }

        internal static AfterConversionData[] A_ConversionDatas;

        /// <summary>
        /// VPV side of one converted entry. flag is 1 when the output equals the VPH input and 2
        /// when it differs; candidate_value holds the position in the VPV candidate list and
        /// candidate the display name.
        /// </summary>
        public struct AfterConversionData
        {
            public string parameter_no;
            public string value;
            public string start_pos;
            public string hidden;
            public string unit;
            public string candidate;
            public string candidate_value;
            public string decimalValue;
            public string VPVinit;
            public string candidate_value_init;
            public int flag;
            public string precision;
            public string ref_precision;
        }

        internal static DeleteData[] DeleteDatas;

        /// <summary>
        /// A VPH row whose rule contains 2 or 9 and so has no VPV target; flag is 1 when its value
        /// still equals init_value and 0 otherwise, which decides whether the row is reported.
        /// </summary>
        public struct DeleteData
        {
            public string parameter_no;
            public string value;
            public string init_value;
            public string name;
            public string start_pos;
            public string hidden;
            public string unit;
            public string candidate;
            public int flag;
            public string rule;
        }

        //Create by Convert_Tool-RuleBook
        public static Dictionary<string, string> Language;

        public static int box = 0; //言語選択のcomboboxセレクト値（起動時は0）

        //Create by Create_VPV_Rule.cs
        internal static ruleBook_std[] ruleBooks_std;

        //ルールブック最大行数
        private const int nMaxDataNumber = 1500;

        /// <summary>
        /// One rule book row: VPH parameter number and position, the rule numbers for the current
        /// extension joined by "|", and the rule-5 range text when that applies.
        /// </summary>
        public struct ruleBook_std
        {
            public string parameter_no; //パラメータ番号
            public string start_pos; //指定子
            public string rule_no; //対応番号

            public string rule5_range; //ルール5の範囲格納用
        }

        //ルールブックのセル列位置
        private enum ruleBookData
        {
            /// <summary>
            /// Rule book columns: number and position first, then one rule column per function
            /// family and disc or linear variant, two apart because the column to the right of each
            /// holds the rule-5 range. For example ".c1pa1" selects column 8 and takes its range
            /// from column 9.
            /// </summary>
            para_CellNo = 0, //パラメータ番号
            start_Pos_CellNo = 1, //指定子
            HAdisc = 2, //対応番号
            HAlinear = 4, //対応番号
            HBdisc = 6, //対応番号
            HBlinear = 8, //対応番号
            HCdisc = 10, //対応番号
            HClinear = 12, //対応番号
            HDdisc = 14, //対応番号
            HDlinear = 16, //対応番号
            HEdisc = 18, //対応番号
            HElinear = 20, //対応番号
        }

        //ルールブック【rule6】
        private const int nMaxrule6Number = 50; //ルールブックの最大行数
        /// <summary>
        /// Rule-6 mapping of at most nMaxrule6Number rows, filled once at startup by
        /// proc_rule6BookReading.
        /// </summary>
        internal Forrule6[] forrule6s;

        //VPV指定データ計算用変数
        private int rule6Number = 0;

        /// <summary>
        /// Maps a VPH number and position to the number and position used on the VPV side;
        /// proc_ruleSwitch splits the after-number at "|" and writes one entry per part.
        /// </summary>
        public struct Forrule6
        {
            public string v_BeforeParameter; //VPHパラメータ
            public string v_BeforeStartPos; //VPH指定

            public string v_AfterParameter; //変換後VPHパラメータ番号
            public string v_AfterStartPos; //変換後VPH指定
        }

        //ルールブック【rule6】セル位置
        private enum rule6Structure
        {
            /// <summary>
            /// Cell positions on "Sheet1" of the rule-6 book, in the order the four cells of a row
            /// are read.
            /// </summary>
            v_BeforePara_CellNo = 0, //Base
            v_BeforeStartPos_CellNo = 1, //Base

            v_AfterPara_CellNo = 2, //指定
            v_AfterStartPos_CellNo = 3, //指定
        }

        //ルールブック【rule11】
        internal Forrule11[] forrule11s;
        //ルールブック【rule11】セル位置
        private enum rule11Structure
        {
            /// <summary>
            /// Cell positions on "Sheet1" of the rule-11 book; ValueDigit sits before both values
            /// so it is read before they are padded with it.
            /// </summary>
            ParaNum_CellNo = 0, //パラメータNo.
            MoterNum_CellNo = 1, //モータNo.
            ValueDigit_CellNo = 2, //変換値設定桁数
            VPHValue_CellNo = 3, //VPH値
            VPVValue_CellNo = 4, //VPV値
        }

        /// <summary>
        /// One rule-11 row: parameter numbers separated by "|", a motor number, the digit count
        /// used for padding, and the VPH value that is replaced by the VPV value.
        /// </summary>
        public struct Forrule11
        {
            public string ParaNum; //パラメータNo.
            public string MoterNum; //モータNo.
            public int ValueDigit; //変換値設定桁数
            public string VPHValue; //VPH値
            public string VPVValue; //VPV値
        }

        //Rule8通過ログ
        internal static Rule8LOG[] Rule8LOGs;

        /// <summary>
        /// Number of entries written in Rule8LOGs; every write is followed by growing the array by
        /// one, so its length stays rule8count + 1.
        /// </summary>
        public int rule8count;

        /// <summary>
        /// Number and name of a parameter whose value was reset or negative; any entry makes
        /// proc_ruleSwitch stop with the rule-8 error after all rows are processed.
        /// </summary>
        public struct Rule8LOG
        {
            public string parameter_no;
            public string value;
            public string name;
        }

        //VPV-指令値-通過ログ
        //--------------------------------------------
        //Create by Convert_Tool-Rule10（プログラム運転オン
        //プログラム運転FBアドレス[A,B,C,D,E,F,G,H]
        public static rule10[] VPHPro;

        /// <summary>
        /// Converted program data for one of eight program slots: gain number, acceleration and
        /// deceleration as produced by Rule10.
        /// </summary>
        public struct rule10
        {
            public string GainNo; //モータ1反転数
            public string ACC; //加速時間1
            public string DCC; //減速時間1
        }

        /// <summary>
        /// Current program slot in VPHPro and ProIX; Rule10 advances it after each deceleration
        /// row.
        /// </summary>
        public int rule10count;

        //プログラム運転ステップ推移[A,B,C,D,E,F,G,H]
        public static rule10IX[] ProIX;

        /// <summary>
        /// Raw VPH acceleration and deceleration for a program slot, kept before Rule10 replaces
        /// negative values, so the P604 branch can mark those entries changed and show the raw
        /// value.
        /// </summary>
        public struct rule10IX
        {
            //プログラム運転FBアドレスACC,プログラム運転FBアドレスDCCの数値
            public string B_ACC;

            public string B_DCC;
        }

        /// <summary>
        /// Number of rule book rows read by proc_ruleBookReading; it sizes the three conversion
        /// arrays for the next proc_ruleSwitch run.
        /// </summary>
        public int rulecount; //記述ルールブック数

        //プログラム変換キャンセル状態
        public static int ProCancelFlag;

        //Create by Convert_Tool-FileCheck
        private bool ConversionResultButtonClick = false; //変換結果ボタン起動後にプログラムファイル選択

        /// <summary>
        /// CloseFlag starts at 0, so closing the form later asks for confirmation.
        /// </summary>
        public FunctionCall()
        {
            InitializeComponent();
            CloseFlag = 0;
        }

        /// <summary>
        /// Order matters here: the splash opens first, then setting SelectedIndex raises
        /// LanguageButton_SelectedIndexChanged, which loads the Language dictionary that the book
        /// readers need for their messages, and only then does FileReader run. FileReader's result
        /// is not checked because each failing reader has already shown its message and called
        /// Close with CloseFlag 1.
        /// </summary>
        private void FunctionCall_Load(object sender, EventArgs e)
        {
            StartPosition = FormStartPosition.Manual;
            Location = InitScreen(this.Width, this.Height, "Center");

            //初回起動画面
            SplashWindow = new SplashForm();
            SplashWindow.Show();
            SplashWindow.SplashBar.Value = 20;
            SplashWindow.Refresh();

            LanguageButton.Items.Add("Japanese");
            LanguageButton.Items.Add("English");
            LanguageButton.Items.Add("Chinese(simplified)");
            LanguageButton.Items.Add("Chinese(traditional)");
            LanguageButton.Items.Add("Korean");

            // On a first start (no saved culture) the thread culture picks the list index, with
            // English for any culture outside the five; later starts reuse the saved Box index.
            string culture = System.Threading.Thread.CurrentThread.CurrentCulture.ToString();
            int selectIndex = 100;
            if (Settings.Default.CultureInfo == "")
            {
                switch (culture)
                {
                    case "ja-JP":
                        selectIndex = 0;
                        break;
                    case "en-US":
                        selectIndex = 1;
                        break;
                    case "zh-CN":
                        selectIndex = 2;
                        break;
                    case "zh-TW":
                        selectIndex = 3;
                        break;
                    case "ko-KR":
                        selectIndex = 4;
                        break;
                    default:
                        selectIndex = 1;
                        break;
                }
            }
            else
            {
                selectIndex = Settings.Default.Box;
            }
            // Storing the culture makes every later start skip the culture mapping above and use
            // Box.
            Settings.Default.CultureInfo = culture;
            Settings.Default.Save();
            LanguageButton.SelectedIndex = selectIndex;

            FileReader();
            SplashWindow.Close();

            // Locks the window size and turns the path and status boxes into read-only display
            // fields.
            MaximizeBox = false;
            FormBorderStyle = FormBorderStyle.FixedSingle;
            ConversionResultButton.Enabled = false;
            ProResetButton.Enabled = false;
            VPHParaPath.BackColor = Color.White;
            VPHProPath.BackColor = Color.White;
            VPVParaPath.BackColor = Color.White;
            textBox_Process.BackColor = Color.White;
            VPHParaPath.ReadOnly = true;
            VPHProPath.ReadOnly = true;
            VPVParaPath.ReadOnly = true;
            textBox_Process.ReadOnly = true;
            MainPanel.Focus();
        }

        /// <summary>
        /// Brings the form to the front once it is first shown, after the splash window has closed.
        /// </summary>
        private void FunctionCall_Shown(object sender, EventArgs e)
        {
            Activate();
        }

        /// <summary>
        /// 画面表示位置の算出
        /// </summary>
        public static Point InitScreen(int Width, int Height, string Position)
        {
            // Returns a top-left point on the screen under the mouse pointer. "Center" centres the
            // form: on a 1920x1080 screen at X 0 a 750x560 form gets (585, 260). "Result" uses one
            // eighth of the width and one sixteenth of the height; "Program" centres but pins y to
            // 0 on screens shorter than 800 pixels. Only x is offset by the screen's X, and any
            // other Position returns (0, 0).
            int x = 0;
            int y = 0;
            Rectangle bounds = Screen.FromPoint(Cursor.Position).Bounds;
            if (Position == "Center")
            {
                x = (bounds.Width - Width) / 2;
                x = bounds.X + x;
                y = (bounds.Height - Height) / 2;
            }
            else if (Position == "Result")
            {
                x = bounds.Width / 8;
                x = bounds.X + x;
                y = bounds.Height / 16;
            }
            else if (Position == "Program")
            {
                x = (bounds.Width - Width) / 2;
                x = bounds.X + x;
                if (bounds.Height < 800)
                {
                    y = 0;
                }
                else
                {
                    y = (bounds.Height - Height) / 2;
                }
            }
            return new Point(x, y);
        }

        /// <summary>
        /// 起動時のルールブック・装置情報読込
        /// </summary>
        public bool FileReader()
        {
            // Reads the three startup books in a fixed order, rule 6, rule 11, then the device
            // book, moving the splash bar to 50, 80 and 100. It stops at the first failure; the
            // failing reader has already shown a message and closed the form.
            if (!proc_rule6BookReading())
            {
                return false;
            }
            SplashWindow.SplashBar.Value = 50;
            if (!proc_rule11BookReading())
            {
                return false;
            }
            SplashWindow.SplashBar.Value = 80;
            if (!BookReading())
            {
                return false;
            }
            SplashWindow.SplashBar.Value = 100;
            this.Refresh();
            return true;
        }

        private bool BookReading()
        {
            // Manage.xml must be read first because the book path contains DateVersionCVT.
            string currentDirectory = Directory.GetCurrentDirectory();
            if (!ReadManage(currentDirectory, "CVT"))
            {
                CloseFlag = 1;
                Close();
                return false;
            }
            string bookPath = Path.Combine(currentDirectory, "Resources", DateVersionCVT, "ConversionDeviceBook.exdev");
            if (!File.Exists(bookPath))
            {
                MessageBox.Show(this, GetLanguage("Convert_ErrorMessage1") + "\r\nConversionDeviceBook.exdev", GetLanguage("Convert_MessageTitle"), MessageBoxButtons.OK, MessageBoxIcon.Hand);
                CloseFlag = 1;
                Close();
                return false;
            }
            // rowCount serves both sheets: the extension sheet needs it to start at 0, and it is
            // reset before the capacity sheet is walked.
            int rowCount = 0;
            try
            {
                using (FileStream stream = File.Open(bookPath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                    string password = "EXCEL_PASSWORD_PLACEHOLDER";
                    ExcelReaderConfiguration configuration = new ExcelReaderConfiguration() { Password = password };
                    using (IExcelDataReader reader = ExcelReaderFactory.CreateReader(stream, configuration))
                    {
                        foreach (DataTable table in reader.AsDataSet().Tables)
                        {
                            if (table.TableName == "拡張子")
                            {
                                foreach (DataRow row in table.Rows)
                                {
                                    // Only the first cell of each row is read; a cell such as
                                    // ".c0pa0|.c0pa1" becomes a two-element array. Rows after row
                                    // 2 are counted but ignored.
                                    for (int column = 0; column < 1; column++)
                                    {
                                        if (rowCount == (int)BookExtDataRow.ParaExt)
                                        {
                                            VPHFileExtensionType = row[column].ToString().Split('|');
                                        }
                                        else if (rowCount == (int)BookExtDataRow.ProExt)
                                        {
                                            // Program file extensions go straight into the shared
                                            // ProgramOperation instance.
                                            ProgramOperation.VPHProgramFileExtensionType = row[column].ToString().Split('|');
                                        }
                                        else if (rowCount == (int)BookExtDataRow.Classification)
                                        {
                                            VPHFileClassificationType = row[column].ToString().Split('|');
                                        }
                                    }
                                    rowCount++;
                                }
                                // The extension sheet is finished, so the capacity check below is
                                // skipped for it.
                                continue;
                            }
                            if (table.TableName == "電源容量")
                            {
                                // Every row, including the first, becomes a slot; the slot index
                                // advances only after the capacity column (column 3) is read, so
                                // the sheet needs at least four columns for slots to advance.
                                CapacityDatas = new ConvertValidCapacity[CapacityDataCount];
                                rowCount = 0;
                                foreach (DataRow row in table.Rows)
                                {
                                    for (int column = 0; column < table.Columns.Count; column++)
                                    {
                                        if (column == (int)BookMachineData.ParaExt)
                                        {
                                            CapacityDatas[rowCount].Ext = row[column].ToString();
                                        }
                                        else if (column == (int)BookMachineData.PowerType)
                                        {
                                            CapacityDatas[rowCount].PowerType = row[column].ToString();
                                        }
                                        else if (column == (int)BookMachineData.Voltage)
                                        {
                                            CapacityDatas[rowCount].Voltage = row[column].ToString();
                                        }
                                        else if (column == (int)BookMachineData.Capacity)
                                        {
                                            CapacityDatas[rowCount].Capacity = row[column].ToString();
                                            rowCount++;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch
            {
                // Any exception while opening or reading the book, including an index past the
                // fixed slot count, ends with the same message and closes the form.
                MessageBox.Show(this, GetLanguage("Convert_ErrorMessage1") + "\r\nConversionDeviceBook.exdev", GetLanguage("Convert_MessageTitle"), MessageBoxButtons.OK, MessageBoxIcon.Hand);
                CloseFlag = 1;
                Close();
                return false;
            }
            return true;
        }

        /// <summary>
        /// Manage.xmlからデータバージョンを取得
        /// </summary>
        private bool ReadManage(string folderPath, string SoftType)
        {
            // Reads the data version for either tool. "DES" uses the sibling tool's Manage.xml,
            // decompressed through ZipRead and read under normal/data_info; "CVT" loads this
            // tool's Manage.xml as plain XML and reads its data_info children. With several
            // data_info elements the last one wins. A missing file or any read error shows a
            // message and returns false; any other SoftType returns true without reading.
            string managePath = Path.Combine(folderPath, "Resources", "Manage.xml");
            if (!File.Exists(managePath))
            {
                MessageBox.Show(this, GetLanguage("Convert_ErrorMessage1") + "\r\nManage.xml", GetLanguage("Convert_MessageTitle"), MessageBoxButtons.OK, MessageBoxIcon.Hand);
                return false;
            }
            if (SoftType == "DES")
            {
                try
                {
                    DateVersionDES = "";
                    IEnumerable<XElement> dataInfos = ZipRead.DecompressZipToXElement(managePath, "ZIP_PASSWORD_PLACEHOLDER").Elements("normal").Elements("data_info").Select(item => item);
                    foreach (XElement dataInfo in dataInfos)
                    {
                        DateVersionDES = dataInfo.Attribute("data_version").Value;
                    }
                }
                catch
                {
                    MessageBox.Show(this, GetLanguage("Convert_ErrorMessage1") + "\r\nManage.xml", GetLanguage("Convert_MessageTitle"), MessageBoxButtons.OK, MessageBoxIcon.Hand);
                    return false;
                }
            }
            else if (SoftType == "CVT")
            {
                try
                {
                    DateVersionCVT = "";
                    IEnumerable<XElement> dataInfos = XElement.Load(managePath).Elements("data_info").Select(item => item);
                    foreach (XElement dataInfo in dataInfos)
                    {
                        DateVersionCVT = dataInfo.Attribute("data_version").Value;
                    }
                }
                catch
                {
                    MessageBox.Show(this, GetLanguage("Convert_ErrorMessage1") + "\r\nManage.xml", GetLanguage("Convert_MessageTitle"), MessageBoxButtons.OK, MessageBoxIcon.Hand);
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Toggles the language area: while LanFlag is true the area is closed, so a click grows
        /// the form by 25 pixels, pushes both panels down 25 pixels to uncover it and clears the
        /// flag; the next click reverses all three changes.
        /// </summary>
        private void LanButton_Click(object sender, EventArgs e)
        {
            if (LanFlag)
            {
                Size = new Size(750, 585);
                MainPanel.Location = new Point(12, 85);
                ToolPanel.Location = new Point(12, 345);
                LanButton.Text = "△\u3000Display Language choice";
                LanFlag = false;
                return;
            }
            Size = new Size(750, 560);
            MainPanel.Location = new Point(12, 60);
            ToolPanel.Location = new Point(12, 320);
            LanButton.Text = "▽\u3000Display Language choice";
            LanFlag = true;
        }

        /// <summary>
        /// Raised only for a selection made by the user. Picking the saved index again, or
        /// cancelling the restart prompt, puts back the saved index with SelectedIndexChanged
        /// detached, so the revert neither reloads strings nor saves Box. Confirming saves the new
        /// index, reattaches the handler and restarts the application with CloseFlag 1 so the close
        /// prompt is skipped.
        /// </summary>
        private void LanguageButton_SelectionChangeCommitted(object sender, EventArgs e)
        {
            int currentBox = Settings.Default.Box;
            if (LanguageButton.SelectedIndex == Settings.Default.Box)
            {
                LanguageButton.SelectedIndexChanged -= LanguageButton_SelectedIndexChanged;
                LanguageButton.SelectedIndex = currentBox;
                return;
            }
            if (MessageBox.Show(this, GetLanguage("selectMotorEncoderRebootSoft"), GetLanguage("Convert_MessageTitle"), MessageBoxButtons.OKCancel, MessageBoxIcon.Question) == DialogResult.OK)
            {
                Settings.Default.Box = LanguageButton.SelectedIndex;
                Settings.Default.Save();
                LanguageButton.SelectedIndexChanged += LanguageButton_SelectedIndexChanged;
                CloseFlag = 1;
                Application.Restart();
                return;
            }
            LanguageButton.SelectedIndexChanged -= LanguageButton_SelectedIndexChanged;
            LanguageButton.SelectedIndex = currentBox;
        }

        /// <summary>
        /// Saves the index, then loads "Strings_&lt;culture&gt;.xml" from the sibling tool's
        /// CommonData folder through ZipRead. Each string element becomes a Language entry; a
        /// repeated name keeps its first value, and a missing value attribute gives an empty text.
        /// On success it sets the form font and LanguageValue and relabels every control.
        /// </summary>
        private void LanguageButton_SelectedIndexChanged(object sender, EventArgs e)
        {
            Settings.Default.Box = LanguageButton.SelectedIndex;
            Settings.Default.Save();

            string languageFileName = "Strings_";
            string languageFolder;
            // Index 0 to 4 follows the order of the items added in FunctionCall_Load.
            switch (LanguageButton.SelectedIndex)
            {
                case 0:
                    languageFileName += "ja-JP.xml";
                    break;
                case 1:
                    languageFileName += "en-US.xml";
                    break;
                case 2:
                    languageFileName += "zh-CN.xml";
                    break;
                case 3:
                    languageFileName += "zh-TW.xml";
                    break;
                case 4:
                    languageFileName += "ko-KR.xml";
                    break;
            }
            languageFolder = "";
            languageFolder = Path.Combine("..\\" + DESfolder, "Resources", "CommonData");
            try
            {
                // Matches by exact file name; the method returns inside the loop, so reaching the
                // code after it means no file matched.
                foreach (string file in Directory.GetFiles(languageFolder))
                {
                    if (languageFileName == Path.GetFileName(file))
                    {
                        IEnumerable<XElement> strings = ZipRead.DecompressZipToXElement(file, "ZIP_PASSWORD_PLACEHOLDER").Elements("string").Select(item => item);
                        Language = new Dictionary<string, string>();
                        string key = "";
                        string text = "";
                        foreach (XElement element in strings)
                        {
                            key = element.Attribute(multilingualAttrStr[0]).Value;
                            if (!Language.ContainsKey(key))
                            {
                                text = "";
                                if (element.Attribute(multilingualAttrStr[1]) != null)
                                {
                                    text = element.Attribute(multilingualAttrStr[1]).Value;
                                }
                                Language.Add(key, text);
                            }
                        }
                        // Box was just saved from SelectedIndex, so this follows the same index;
                        // each language gets its own font at 9 points.
                        switch (Settings.Default.Box)
                        {
                            case 0:
                                this.Font = new Font("ＭＳ Ｐゴシック", 9f);
                                LanguageValue = 0;
                                break;
                            case 1:
                                this.Font = new Font("ＭＳ Ｐゴシック", 9f);
                                LanguageValue = 1;
                                break;
                            case 2:
                                this.Font = new Font("SimSun", 9f);
                                LanguageValue = 2;
                                break;
                            case 3:
                                this.Font = new Font("PMingLiU", 9f);
                                LanguageValue = 3;
                                break;
                            case 4:
                                this.Font = new Font("Gulim", 9f);
                                LanguageValue = 4;
                                break;
                        }
                        Version version = Assembly.GetExecutingAssembly().GetName().Version;
                        // The title shows the major, minor and build parts of the assembly version
                        // followed by the localised form name.
                        this.Text = string.Format("ConvertTool_VPHtoVPV Ver.{0}.{1}.{2}", version.Major, version.Minor, version.Build) + "\u3000" + GetLanguage("Convert_MainForm");
                        ReadVPHFolder.Text = GetLanguage("Convert_Dialog1");
                        ReadVPHProFolder.Text = GetLanguage("Convert_Dialog4");
                        OutputFolder.Text = GetLanguage("Convert_Dialog2");
                        VPHParaButton.Text = GetLanguage("Convert_FileSelectButton");
                        VPHProButton.Text = GetLanguage("Convert_FileSelectButton");
                        ConversionButton.Text = GetLanguage("Convert_ConversionButton");
                        ConversionResultButton.Text = GetLanguage("Convert_ResultButton");
                        ProResetButton.Text = GetLanguage("Convert_ProResetButton");
                        // Turns the "(_H)" and "(_V)" mnemonics in the resource text into "&"
                        // access keys for Windows Forms menus.
                        helpToolStripMenuItem.Text = GetLanguage("mainToolBarOther_mnemonic").Replace("(_H)", "(&H)");
                        helpMenuItem.Text = GetLanguage("mainToolBarOther_mnemonic").Replace("(_H)", "(&H)");
                        versionMenuItem.Text = GetLanguage("mainToolBarVersionInfo_mnemonic").Replace("(_V)", "(&V)");
                        textBox_Process.Text = GetLanguage("Convert_Processtext1");
                        return;
                    }
                }
                // No file matched: the message text is fixed per language because the Language
                // dictionary could not be filled, then Environment.Exit ends the process at once.
                switch (LanguageButton.SelectedIndex)
                {
                    case 0:
                        MessageBox.Show(this, "次のファイルを開くことができませんでした。\r\n" + languageFileName, "ConvertTool_VPHtoVPV", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                        break;
                    case 1:
                        MessageBox.Show(this, "The following files could not be opened.\r\n" + languageFileName, "ConvertTool_VPHtoVPV", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                        break;
                    case 2:
                        MessageBox.Show(this, "无法打开以下文件。\r\n" + languageFileName, "ConvertTool_VPHtoVPV", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                        break;
                    case 3:
                        MessageBox.Show(this, "無法打開以下文件。\r\n" + languageFileName, "ConvertTool_VPHtoVPV", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                        break;
                    case 4:
                        MessageBox.Show(this, "다음 파일을 열 수 없습니다.\r\n" + languageFileName, "ConvertTool_VPHtoVPV", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                        break;
                }
                CloseFlag = 1;
                Environment.Exit(0);
            }
            catch
            {
                // A read or decompression error ends the same way as a missing file.
                switch (LanguageButton.SelectedIndex)
                {
                    case 0:
                        MessageBox.Show(this, "次のファイルを開くことができませんでした。\r\n" + languageFileName, "ConvertTool_VPHtoVPV", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                        break;
                    case 1:
                        MessageBox.Show(this, "The following files could not be opened.\r\n" + languageFileName, "ConvertTool_VPHtoVPV", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                        break;
                    case 2:
                        MessageBox.Show(this, "无法打开以下文件。\r\n" + languageFileName, "ConvertTool_VPHtoVPV", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                        break;
                    case 3:
                        MessageBox.Show(this, "無法打開以下文件。\r\n" + languageFileName, "ConvertTool_VPHtoVPV", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                        break;
                    case 4:
                        MessageBox.Show(this, "다음 파일을 열 수 없습니다.\r\n" + languageFileName, "ConvertTool_VPHtoVPV", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                        break;
                }
                CloseFlag = 1;
                Environment.Exit(0);
            }
        }

        /// <summary>
        /// 多言語文字列の取得
        /// </summary>
        public static string GetLanguage(string Key)
        {
            // Needs Language to be loaded first by LanguageButton_SelectedIndexChanged. A missing
            // key returns a visible marker such as "![key:X not found]!" instead of throwing, so
            // an untranslated key shows up in the window.
            if (Language.ContainsKey(Key))
            {
                return Language[Key];
            }
            return "![key:" + Key + " not found]!";
        }

        /// <summary>
        /// 変換先VPVの設定ファイル読込
        /// </summary>
        private bool proc_FileVPV(string filePathVPH)
        {
            // Loads the VPV setting file that matches the VPH file. The wanted extension comes
            // from replacing every "c" with "e" in the path, of which only the extension is used,
            // so ".c1pa0" becomes ".e1pa0". The first file with that extension in the STD folder
            // of the sibling tool's versioned MergedData is decompressed and each parameter
            // element becomes a row. When no file matches or reading fails, the parameter path is
            // cleared and false is returned.
            string settingFolder = "";
            string desFolder = "..\\" + DESfolder;
            if (!ReadManage(desFolder, "DES"))
            {
                textBox_Process.Text = GetLanguage("Convert_ErrorMessage11");
                VPHParaPath.Text = "";
                return false;
            }
            settingFolder = Path.Combine(desFolder, "Resources", DateVersionDES, "MergedData", "STD");
            string vpvFilePath = filePathVPH.Replace("c", "e");
            VPVcount = 0;
            try
            {
                string settingFileName;
                foreach (string file in Directory.GetFiles(settingFolder))
                {
                    if (Path.GetExtension(vpvFilePath) == Path.GetExtension(file))
                    {
                        VPVPath = file;
                        IEnumerable<XElement> parameters = ZipRead.DecompressZipToXElement(VPVPath, "ZIP_PASSWORD_PLACEHOLDER").Elements("parameter").Select(item => item);
                        parameterDataTableVPV = new DataTable();
                        // Columns follow paraXmlAttrStrVPV order, so ParaDataVPV indexes line up
                        // with them.
                        for (int i = 0; i < paraXmlAttrStrVPV.Length; i++)
                        {
                            parameterDataTableVPV.Columns.Add(paraXmlAttrStrVPV[i], typeof(string));
                        }
                        foreach (XElement parameter in parameters)
                        {
                            DataRow row = parameterDataTableVPV.NewRow();
                            for (int i = 0; i < paraXmlAttrStrVPV.Length; i++)
                            {
                                if (parameter.Attribute(paraXmlAttrStrVPV[i]) == null)
                                {
                                    row[paraXmlAttrStrVPV[i]] = "";
                                }
                                else
                                {
                                    row[paraXmlAttrStrVPV[i]] = parameter.Attribute(paraXmlAttrStrVPV[i]).Value;
                                }
                            }
                            parameterDataTableVPV.Rows.Add(row);
                            VPVcount++;
                        }
                        // Returns after the first matching file; other files with the same
                        // extension are never read.
                        return true;
                    }
                }
                // The message names a "setting" file with the wanted extension, since no real file
                // name exists to show.
                settingFileName = "setting" + Path.GetExtension(vpvFilePath);
                MessageBox.Show(this, GetLanguage("Convert_ErrorMessage1") + "\r\n" + settingFileName, GetLanguage("Convert_MessageTitle"), MessageBoxButtons.OK, MessageBoxIcon.Hand);
                textBox_Process.Text = GetLanguage("Convert_ErrorMessage11");
                VPHParaPath.Text = "";
                return false;
            }
            catch
            {
                string settingFileName = "setting" + Path.GetExtension(vpvFilePath);
                MessageBox.Show(this, GetLanguage("Convert_ErrorMessage1") + "\r\n" + settingFileName, GetLanguage("Convert_MessageTitle"), MessageBoxButtons.OK, MessageBoxIcon.Hand);
                textBox_Process.Text = GetLanguage("Convert_ErrorMessage11");
                VPHParaPath.Text = "";
                return false;
            }
        }

        /// <summary>
        /// パラメータファイルの選択
        /// </summary>
        private bool proc_paraFileSelect(string Method)
        {
            // "Dialog" opens a file dialog whose filter lists the extensions from the device book,
            // so ".c0pa0" and ".c0pa1" give "<label>|*.c0pa0;*.c0pa1"; any other Method uses the
            // SelectFilePath stored by the drop handler.
            if (Method == "Dialog")
            {
                OpenFileDialog dialog = new OpenFileDialog();
                dialog.InitialDirectory = ".\\";
                string filter = GetLanguage("Convert_Dialog1") + "|";
                for (int i = 0; i < VPHFileExtensionType.Length; i++)
                {
                    if (i > 0)
                    {
                        filter += ";";
                    }
                    filter = filter + "*" + VPHFileExtensionType[i];
                }
                dialog.Filter = filter;
                dialog.FilterIndex = 1;
                dialog.Title = GetLanguage("Convert_Dialog3");
                dialog.RestoreDirectory = true;
                if (DialogResult.OK == dialog.ShowDialog())
                {
                    SelectFilePath = dialog.FileName;
                    return proc_paraFileJjudgment(SelectFilePath);
                }
                // Cancelling the dialog only resets the status text and returns false.
                textBox_Process.Text = GetLanguage("Convert_Processtext1");
                return false;
            }
            return proc_paraFileJjudgment(SelectFilePath);
        }

        private bool proc_paraFileJjudgment(string filePath)
        {
            // Records directory, bare name and extension first, because the checks inside
            // proc_fileReading read fileExt. The display and result fields are set only after the
            // VPH file reads and validates, and proc_FileVPV can still clear VPHParaPath when no
            // VPV setting matches.
            fileDirectory = Path.GetDirectoryName(filePath);
            weFileName = Path.GetFileNameWithoutExtension(filePath);
            fileExt = Path.GetExtension(filePath);
            if (ExtensionMatch(fileExt))
            {
                if (proc_fileReading(filePath))
                {
                    VPVParaPath.Text = "";
                    VPHParaPath.Text = filePath;
                    ResultFileDirectory = Path.GetDirectoryName(filePath);
                    ResultFileName = Path.GetFileNameWithoutExtension(filePath);
                    ResultFileExt = Path.GetExtension(filePath);
                    return proc_FileVPV(filePath);
                }
                return false;
            }
            return false;
        }

        private bool ExtensionMatch(string GetFileExtension)
        {
            // An empty extension, as for a folder or a file without one, gets its own message and
            // log entry. Otherwise the extension must equal one entry of VPHFileExtensionType
            // exactly, case included.
            if (GetFileExtension == "")
            {
                MessageBox.Show(this, GetLanguage("commonFileSelectErrorMessage") + Path.GetFileName(SelectFilePath), GetLanguage("Convert_MessageTitle"), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                textBox_Process.Text = GetLanguage("Convert_Processtext1");
                proc_CSV("error", "フォルダ選択エラー\r\n" + SelectFilePath, SelectFilePath);
                return false;
            }
            for (int i = 0; i < VPHFileExtensionType.Length; i++)
            {
                if (GetFileExtension == VPHFileExtensionType[i])
                {
                    return true;
                }
            }
            MessageBox.Show(this, GetLanguage("Convert_ErrorMessage3") + "\r\n" + Path.GetFileName(SelectFilePath), GetLanguage("Convert_MessageTitle"), MessageBoxButtons.OK, MessageBoxIcon.Hand);
            textBox_Process.Text = GetLanguage("Convert_Processtext1");
            proc_CSV("error", "拡張子エラー\r\n" + SelectFilePath, SelectFilePath);
            return false;
        }

        /// <summary>
        /// VPHパラメータファイルの読込
        /// </summary>
        public bool proc_fileReading(string getFilePath)
        {
            // A missing file returns false without any message; a file that does not load as XML
            // is reported and logged.
            if (!File.Exists(getFilePath))
            {
                return false;
            }
            XElement document;
            try
            {
                document = XElement.Load(getFilePath);
            }
            catch (Exception)
            {
                textBox_Process.Text = "";
                MessageBox.Show(this, GetLanguage("commonNonParameterFileError") + Path.GetFileName(getFilePath), GetLanguage("Convert_MessageTitle"), MessageBoxButtons.OK, MessageBoxIcon.Hand);
                textBox_Process.Text += GetLanguage("Convert_Processtext1");
                proc_CSV("error", "パラメータファイルエラー\r\n" + getFilePath, getFilePath);
                return false;
            }
            // Every parameter element becomes one row, columns in paraXmlAttrStr order, with
            // missing attributes stored as empty strings.
            IEnumerable<XElement> parameters = document.Elements("parameter").Select(item => item);
            parameterDataTable = new DataTable();
            int deviceResult;
            for (int i = 0; i < paraXmlAttrStr.Length; i++)
            {
                parameterDataTable.Columns.Add(paraXmlAttrStr[i], typeof(string));
            }
            foreach (XElement parameter in parameters)
            {
                DataRow row = parameterDataTable.NewRow();
                for (int i = 0; i < paraXmlAttrStr.Length; i++)
                {
                    if (parameter.Attribute(paraXmlAttrStr[i]) == null)
                    {
                        row[paraXmlAttrStr[i]] = "";
                    }
                    else
                    {
                        row[paraXmlAttrStr[i]] = parameter.Attribute(paraXmlAttrStr[i]).Value;
                    }
                }
                parameterDataTable.Rows.Add(row);
            }

            // With several device_motor_info elements the last one wins; with none the array keeps
            // null entries.
            IEnumerable<XElement> deviceInfos = document.Elements("device_motor_info").Select(item => item);
            deviceDataInfo = new string[motorXmlAttrStr.Length];
            foreach (XElement deviceInfo in deviceInfos)
            {
                for (int i = 0; i < motorXmlAttrStr.Length; i++)
                {
                    if (deviceInfo.Attribute(motorXmlAttrStr[i]) == null)
                    {
                        deviceDataInfo[i] = "";
                    }
                    else
                    {
                        deviceDataInfo[i] = deviceInfo.Attribute(motorXmlAttrStr[i]).Value;
                    }
                }
            }

            // Checks run in this order: power type, voltage and capacity, then function, then
            // classification; the first failure is reported, logged, and ends the read with false.
            deviceResult = DeviceJudge();
            if (deviceResult != 0)
            {
                string errorMessage = GetLanguage("Convert_ErrorMessage2") + "\r\n";
                string logMessage = "モータ情報エラー";
                switch (deviceResult)
                {
                    case 1:
                        // Result 1 names voltage and capacity, such as "200、0.4kW"; result 2 names
                        // only the voltage.
                        errorMessage = errorMessage + deviceDataInfo[(int)deviceData.voltage] + "、" + deviceDataInfo[(int)deviceData.capacity] + "kW\r\n";
                        logMessage = "(容量エラー)\r\n" + deviceDataInfo[(int)deviceData.voltage] + "、" + deviceDataInfo[(int)deviceData.capacity] + "kW\r\n";
                        break;
                    case 2:
                        errorMessage = errorMessage + deviceDataInfo[(int)deviceData.voltage] + "\r\n";
                        logMessage = "(電圧エラー)\r\n" + deviceDataInfo[(int)deviceData.voltage] + "\r\n";
                        break;
                }
                textBox_Process.Text = "";
                MessageBox.Show(this, errorMessage + Path.GetFileName(SelectFilePath), GetLanguage("Convert_MessageTitle"), MessageBoxButtons.OK, MessageBoxIcon.Hand);
                textBox_Process.Text += GetLanguage("Convert_Processtext1");
                proc_CSV("error", logMessage + SelectFilePath, SelectFilePath);
                return false;
            }
            if (!proc_FunctionJudge())
            {
                textBox_Process.Text = "";
                MessageBox.Show(this, GetLanguage("Convert_ErrorMessage2") + "\r\nfunction\r\n" + Path.GetFileName(SelectFilePath), GetLanguage("Convert_MessageTitle"), MessageBoxButtons.OK, MessageBoxIcon.Hand);
                textBox_Process.Text += GetLanguage("Convert_Processtext1");
                proc_CSV("error", "functionエラー(function)\r\n" + SelectFilePath, SelectFilePath);
                return false;
            }
            if (!proc_ClassificationJudge())
            {
                MessageBox.Show(this, GetLanguage("Convert_ErrorMessage2") + "\r\nclassification\r\n" + Path.GetFileName(SelectFilePath), GetLanguage("Convert_MessageTitle"), MessageBoxButtons.OK, MessageBoxIcon.Hand);
                textBox_Process.Text += GetLanguage("Convert_Processtext1");
                proc_CSV("error", "classificationエラー(function)\r\n" + SelectFilePath, SelectFilePath);
                return false;
            }
            // The copy is taken only after every check has passed.
            AfterDeviceDataInfo = new string[motorXmlAttrStr.Length];
            for (int i = 0; i < motorXmlAttrStr.Length; i++)
            {
                AfterDeviceDataInfo[i] = deviceDataInfo[i];
            }
            return true;
        }

        /// <summary>
        /// 電源タイプ・電圧・容量の判定（0:正常 1:容量エラー 2:電圧エラー）
        /// </summary>
        private int DeviceJudge()
        {
            // Finds the first capacity row for this extension, power type and voltage and returns
            // 0 when the device capacity equals one of its entries, 1 when none does, and 2 when
            // no row matched or the matched list is empty. Matching is by exact string: with the
            // list "0.100|0.200", capacity "0.200" gives 0 but "0.2" gives 1.
            string powerType = deviceDataInfo[(int)deviceData.power_type];
            string voltage = deviceDataInfo[(int)deviceData.voltage];
            string[] capacities = new string[] { "" };
            for (int i = 0; i < CapacityDatas.Length; i++)
            {
                if (fileExt == CapacityDatas[i].Ext && powerType == CapacityDatas[i].PowerType && voltage == CapacityDatas[i].Voltage)
                {
                    capacities = CapacityDatas[i].Capacity.Split('|');
                    break;
                }
            }
            if (capacities[0] == "")
            {
                return 2;
            }
            for (int i = 0; i < capacities.Length; i++)
            {
                if (deviceDataInfo[(int)deviceData.capacity] == capacities[i])
                {
                    return 0;
                }
            }
            return 1;
        }

        private bool proc_FunctionJudge()
        {
            // Maps each extension pair to the family code the device's function attribute must
            // carry; disc and liner variants share one code. An extension outside these ten leaves
            // the code empty, which only an empty or missing function attribute matches.
            string function = "";
            switch (fileExt)
            {
                case ".c0pa0":
                case ".c0pa1":
                    function = "HA";
                    break;
                case ".c1pa0":
                case ".c1pa1":
                    function = "HB";
                    break;
                case ".c2pa0":
                case ".c2pa1":
                    function = "HC";
                    break;
                case ".c3pa0":
                case ".c3pa1":
                    function = "HD";
                    break;
                case ".c4pa0":
                case ".c4pa1":
                    function = "HE";
                    break;
            }
            if (function == deviceDataInfo[(int)deviceData.function])
            {
                return true;
            }
            return false;
        }

        private bool proc_ClassificationJudge()
        {
            // The device's classification must equal one entry of the extension sheet's third row
            // exactly; with an empty list every device is rejected.
            for (int i = 0; i < VPHFileClassificationType.Length; i++)
            {
                if (deviceDataInfo[(int)deviceData.classification] == VPHFileClassificationType[i])
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// ルールブックの読込
        /// </summary>
        public bool proc_SendruleData()
        {
            // Runs inside Task.Run from Parameter, and its message boxes pass no owner window. It
            // rereads Manage.xml so the rule book comes from the current data version folder.
            string currentDirectory = Directory.GetCurrentDirectory();
            if (!ReadManage(currentDirectory, "CVT"))
            {
                CloseFlag = 1;
                Close();
                return false;
            }
            string bookPath = Path.Combine(currentDirectory, "Resources", DateVersionCVT, "ConversionRuleBook.excr0");
            if (!File.Exists(bookPath))
            {
                MessageBox.Show(GetLanguage("Convert_ErrorMessage1") + "\r\nConversionRuleBook.excr0", GetLanguage("Convert_MessageTitle"), MessageBoxButtons.OK, MessageBoxIcon.Hand);
                return false;
            }
            if (!proc_ruleBookReading(bookPath))
            {
                return false;
            }
            return true;
        }

        private bool proc_ruleBookReading(string filePath)
        {
            // Reads the "パラメータ" sheet of the rule book into a fixed 1500-slot array, skipping its
            // header row. Columns 0 and 1 give number and position; the extension picks which rule
            // column is copied, and the slot index advances after that column. The next column is
            // stored as the range only when the rule just stored contains "5": for ".c0pa0", a row
            // with "3|5" in column 2 and "0~100" in column 3 becomes one slot with that rule and
            // range.
            ruleBooks_std = new ruleBook_std[nMaxDataNumber];
            int ruleColumn = 0;
            int ruleIndex = 0;
            // An extension outside these ten leaves ruleColumn at 0, which the number column
            // already claims, so no slot would be filled.
            switch (fileExt)
            {
                case ".c0pa0":
                    ruleColumn = (int)ruleBookData.HAdisc;
                    break;
                case ".c0pa1":
                    ruleColumn = (int)ruleBookData.HAlinear;
                    break;
                case ".c1pa0":
                    ruleColumn = (int)ruleBookData.HBdisc;
                    break;
                case ".c1pa1":
                    ruleColumn = (int)ruleBookData.HBlinear;
                    break;
                case ".c2pa0":
                    ruleColumn = (int)ruleBookData.HCdisc;
                    break;
                case ".c2pa1":
                    ruleColumn = (int)ruleBookData.HClinear;
                    break;
                case ".c3pa0":
                    ruleColumn = (int)ruleBookData.HDdisc;
                    break;
                case ".c3pa1":
                    ruleColumn = (int)ruleBookData.HDlinear;
                    break;
                case ".c4pa0":
                    ruleColumn = (int)ruleBookData.HEdisc;
                    break;
                case ".c4pa1":
                    ruleColumn = (int)ruleBookData.HElinear;
                    break;
            }
            try
            {
                using (FileStream stream = File.Open(filePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                    string password = "EXCEL_PASSWORD_PLACEHOLDER";
                    ExcelReaderConfiguration configuration = new ExcelReaderConfiguration() { Password = password };
                    using (IExcelDataReader reader = ExcelReaderFactory.CreateReader(stream, configuration))
                    {
                        foreach (DataTable table in reader.AsDataSet().Tables)
                        {
                            if (table.TableName == "パラメータ")
                            {
                                int rowCount = 0;
                                foreach (DataRow row in table.Rows)
                                {
                                    if (rowCount > 0)
                                    {
                                        for (int column = 0; column < table.Columns.Count; column++)
                                        {
                                            if (column == (int)ruleBookData.para_CellNo)
                                            {
                                                ruleBooks_std[ruleIndex].parameter_no = row[column].ToString();
                                            }
                                            else if (column == (int)ruleBookData.start_Pos_CellNo)
                                            {
                                                ruleBooks_std[ruleIndex].start_pos = row[column].ToString();
                                            }
                                            else if (column == ruleColumn)
                                            {
                                                ruleBooks_std[ruleIndex].rule_no = row[column].ToString();
                                                ruleIndex++;
                                            }
                                            else if (column == ruleColumn + 1 && ruleBooks_std[ruleIndex - 1].rule_no.Contains("5"))
                                            {
                                                ruleBooks_std[ruleIndex - 1].rule5_range = row[column].ToString();
                                            }
                                        }
                                    }
                                    rowCount++;
                                }
                                // Only the first sheet with this name is read.
                                break;
                            }
                        }
                    }
                }
                // rulecount changes only after a full read; on failure it keeps its previous
                // value.
                rulecount = 0;
                rulecount = ruleIndex;
            }
            catch
            {
                MessageBox.Show(GetLanguage("Convert_ErrorMessage1") + "\r\nConversionRuleBook.excr0", GetLanguage("Convert_MessageTitle"), MessageBoxButtons.OK, MessageBoxIcon.Hand);
                return false;
            }
            return true;
        }

        private bool proc_rule6BookReading()
        {
            // Reads the rule-6 book once at startup into a fixed 50-slot array, skipping the
            // header row of "Sheet1"; each row fills one slot and the index advances after the
            // fourth column. rule6Number records how many slots were filled.
            string currentDirectory = Directory.GetCurrentDirectory();
            if (!ReadManage(currentDirectory, "CVT"))
            {
                CloseFlag = 1;
                Close();
                return false;
            }
            string bookPath = Path.Combine(currentDirectory, "Resources", DateVersionCVT, "ConversionRule6Book.excr1");
            if (!File.Exists(bookPath))
            {
                MessageBox.Show(this, GetLanguage("Convert_ErrorMessage1") + "\r\nConversionRule6Book.excr1", GetLanguage("Convert_MessageTitle"), MessageBoxButtons.OK, MessageBoxIcon.Hand);
                CloseFlag = 1;
                Close();
                return false;
            }
            forrule6s = new Forrule6[nMaxrule6Number];
            int ruleIndex = 0;
            try
            {
                using (FileStream stream = File.Open(bookPath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                    string password = "EXCEL_PASSWORD_PLACEHOLDER";
                    ExcelReaderConfiguration configuration = new ExcelReaderConfiguration() { Password = password };
                    using (IExcelDataReader reader = ExcelReaderFactory.CreateReader(stream, configuration))
                    {
                        foreach (DataTable table in reader.AsDataSet().Tables)
                        {
                            if (table.TableName == "Sheet1")
                            {
                                int rowCount = 0;
                                foreach (DataRow row in table.Rows)
                                {
                                    if (rowCount > 0)
                                    {
                                        for (int column = 0; column < table.Columns.Count; column++)
                                        {
                                            if (column == (int)rule6Structure.v_BeforePara_CellNo)
                                            {
                                                forrule6s[ruleIndex].v_BeforeParameter = row[column].ToString();
                                            }
                                            else if (column == (int)rule6Structure.v_BeforeStartPos_CellNo)
                                            {
                                                forrule6s[ruleIndex].v_BeforeStartPos = row[column].ToString();
                                            }
                                            else if (column == (int)rule6Structure.v_AfterPara_CellNo)
                                            {
                                                forrule6s[ruleIndex].v_AfterParameter = row[column].ToString();
                                            }
                                            else if (column == (int)rule6Structure.v_AfterStartPos_CellNo)
                                            {
                                                forrule6s[ruleIndex].v_AfterStartPos = row[column].ToString();
                                                ruleIndex++;
                                            }
                                        }
                                    }
                                    rowCount++;
                                }
                                break;
                            }
                        }
                    }
                    rule6Number = ruleIndex;
                }
            }
            catch
            {
                MessageBox.Show(this, GetLanguage("Convert_ErrorMessage1") + "\r\nConversionRule6Book.excr1", GetLanguage("Convert_MessageTitle"), MessageBoxButtons.OK, MessageBoxIcon.Hand);
                CloseFlag = 1;
                Close();
                return false;
            }
            return true;
        }

        private bool proc_rule11BookReading()
        {
            // Reads the rule-11 book, growing forrule11s by one slot per data row so that data row
            // n lands in slot n - 1. A digit count that does not parse as an integer becomes 0.
            string currentDirectory = Directory.GetCurrentDirectory();
            if (!ReadManage(currentDirectory, "CVT"))
            {
                CloseFlag = 1;
                Close();
                return false;
            }
            string bookPath = Path.Combine(currentDirectory, "Resources", DateVersionCVT, "ConversionRule11Book.excr2");
            if (!File.Exists(bookPath))
            {
                MessageBox.Show(this, GetLanguage("Convert_ErrorMessage1") + "\r\nConversionRule11Book.excr2", GetLanguage("Convert_MessageTitle"), MessageBoxButtons.OK, MessageBoxIcon.Hand);
                CloseFlag = 1;
                Close();
                return false;
            }
            forrule11s = new Forrule11[0];
            try
            {
                using (FileStream stream = File.Open(bookPath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                    string password = "EXCEL_PASSWORD_PLACEHOLDER";
                    ExcelReaderConfiguration configuration = new ExcelReaderConfiguration() { Password = password };
                    using (IExcelDataReader reader = ExcelReaderFactory.CreateReader(stream, configuration))
                    {
                        foreach (DataTable table in reader.AsDataSet().Tables)
                        {
                            if (table.TableName == "Sheet1")
                            {
                                int rowCount = 0;
                                foreach (DataRow row in table.Rows)
                                {
                                    if (rowCount > 0)
                                    {
                                        Array.Resize(ref forrule11s, forrule11s.Length + 1);
                                        for (int column = 0; column < table.Columns.Count; column++)
                                        {
                                            if (column == (int)rule11Structure.ParaNum_CellNo)
                                            {
                                                forrule11s[rowCount - 1].ParaNum = row[column].ToString();
                                            }
                                            else if (column == (int)rule11Structure.MoterNum_CellNo)
                                            {
                                                forrule11s[rowCount - 1].MoterNum = row[column].ToString();
                                            }
                                            else if (column == (int)rule11Structure.ValueDigit_CellNo)
                                            {
                                                int valueDigit;
                                                if (int.TryParse(row[column].ToString(), out valueDigit))
                                                {
                                                    forrule11s[rowCount - 1].ValueDigit = valueDigit;
                                                }
                                                else
                                                {
                                                    forrule11s[rowCount - 1].ValueDigit = 0;
                                                }
                                            }
                                            else if (column == (int)rule11Structure.VPHValue_CellNo)
                                            {
                                                // With a non-zero digit count the cell is split at
                                                // "." into integer and fraction parts, "12.5" into
                                                // "12" and "5", while a value without a point gets
                                                // the fraction "0"; both parts and the count go to
                                                // UtilityGeneral.ZeroPad. With a count of 0 the cell
                                                // text is kept as it is.
                                                int digit = forrule11s[rowCount - 1].ValueDigit;
                                                if (digit != 0)
                                                {
                                                    string[] valueParts;
                                                    if (row[column].ToString().Contains("."))
                                                    {
                                                        valueParts = row[column].ToString().Split('.');
                                                    }
                                                    else
                                                    {
                                                        valueParts = new string[2];
                                                        valueParts[0] = row[column].ToString();
                                                        valueParts[1] = "0";
                                                    }
                                                    forrule11s[rowCount - 1].VPHValue = UtilityGeneral.ZeroPad(valueParts[0], valueParts[1], digit);
                                                }
                                                else
                                                {
                                                    forrule11s[rowCount - 1].VPHValue = row[column].ToString();
                                                }
                                            }
                                            else if (column == (int)rule11Structure.VPVValue_CellNo)
                                            {
                                                // The VPV value gets the same treatment with the
                                                // same digit count as the VPH value.
                                                int digit = forrule11s[rowCount - 1].ValueDigit;
                                                if (digit != 0)
                                                {
                                                    string[] valueParts;
                                                    if (row[column].ToString().Contains("."))
                                                    {
                                                        valueParts = row[column].ToString().Split('.');
                                                    }
                                                    else
                                                    {
                                                        valueParts = new string[2];
                                                        valueParts[0] = row[column].ToString();
                                                        valueParts[1] = "0";
                                                    }
                                                    forrule11s[rowCount - 1].VPVValue = UtilityGeneral.ZeroPad(valueParts[0], valueParts[1], digit);
                                                }
                                                else
                                                {
                                                    forrule11s[rowCount - 1].VPVValue = row[column].ToString();
                                                }
                                            }
                                        }
                                    }
                                    rowCount++;
                                }
                                break;
                            }
                        }
                    }
                }
            }
            catch
            {
                MessageBox.Show(this, GetLanguage("Convert_ErrorMessage1") + "\r\nConversionRule11Book.excr2", GetLanguage("Convert_MessageTitle"), MessageBoxButtons.OK, MessageBoxIcon.Hand);
                CloseFlag = 1;
                Close();
                return false;
            }
            return true;
        }

        /// <summary>
        /// ルールブックから対応番号を検索
        /// </summary>
        public string proc_SerchruleNum(int GetnNum, string GetFileExist)
        {
            // Returns the rule string of the first rule book slot whose number and position equal
            // those of VPH row GetnNum, or an empty string when none matches. The whole fixed
            // array is scanned; unfilled slots hold null fields and never match. When the rule
            // contains "5" the slot's range is stored in rule5Range for Rule5.
            string ruleNo = "";
            for (int i = 0; i < ruleBooks_std.Length; i++)
            {
                if (ruleBooks_std[i].parameter_no == parameterDataTable.Rows[GetnNum][(int)ParaData.para_No].ToString() && ruleBooks_std[i].start_pos == parameterDataTable.Rows[GetnNum][(int)ParaData.start_Pos_No].ToString())
                {
                    ruleNo = ruleBooks_std[i].rule_no;
                    if (!ruleNo.Contains("5"))
                    {
                        break;
                    }
                    rule5Range = ruleBooks_std[i].rule5_range;
                    break;
                }
            }
            return ruleNo;
        }

        private bool MinMaxJudge(int num, string GetPara, string GetValue, string GetPos)
        {
            // Both bounds and the value are parsed with double.Parse and compared inclusively:
            // with min "0" and max "100", "100" passes and "100.5" fails. Text that does not parse
            // throws FormatException.
            if (double.Parse(parameterDataTable.Rows[num][(int)ParaData.min_value].ToString()) <= double.Parse(GetValue) && double.Parse(GetValue) <= double.Parse(parameterDataTable.Rows[num][(int)ParaData.max_value].ToString()))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// ルール毎の変換処理
        /// </summary>
        public bool proc_ruleSwitch(string GetfileExist)
        {
            // Converts every VPH row in one pass. All run state is reset first and the three
            // result arrays are sized to rulecount, so the entries written must not exceed the
            // rule book's row count. Each row gets its rule string, a range check and then its
            // rules in written order; afterwards it is filed as a deleted entry, a converted
            // entry, one rule-6 entry per target, or the P604 program entries. Range errors,
            // rule-2 and rule-5 errors and rule-8 logs return false; rule-9 changes only warn.
            B_ConversionDatas = new BeforeConversionData[rulecount];
            DeleteDatas = new DeleteData[rulecount];
            A_ConversionDatas = new AfterConversionData[rulecount];
            P160_1 = 0;
            P161_2 = 0;
            P161_3 = 0;
            VPVUnit = 6;
            VPVPrecisionUnit = 0;
            Rule7Flag = false;
            P180Change = false;
            P180IX = 0;
            P581_3Flag = false;
            P804_1Flag = false;
            count = 0;
            deletecount = 0;
            rule8count = 0;
            rule10count = 0;
            ChangeValue = false;
            Rule8LOGs = new Rule8LOG[1];
            VPHPro = new rule10[8];
            ProIX = new rule10IX[8];
            P410_1 = false;
            P441_1 = false;
            P467_1 = false;
            P471Value = "";

            string paraNo = "";
            string paraValue = "";
            string startPos = "";
            string paraName = "";
            string paraUnit = "";
            string paraHidden = "";
            string rule3Value = "";
            string beforeParaNo = "";
            string rangeErrorLog = "";
            string rangeErrorMessage = "";
            bool rangeError = false;
            int errorCount = 0;
            // Sets the candidate-name prefix that VPV_Candidate uses from the current extension.
            ParameterLanguageCommon = fileExt;

            for (int i = 0; i < parameterDataTable.Rows.Count; i++)
            {
                // Rule string for this row, such as "3|8", or empty when the rule book lacks the
                // row; an empty string runs no rule and files nothing.
                string ruleNo = proc_SerchruleNum(i, GetfileExist);
                paraNo = parameterDataTable.Rows[i][(int)ParaData.para_No].ToString();
                paraValue = parameterDataTable.Rows[i][(int)ParaData.value].ToString();
                startPos = parameterDataTable.Rows[i][(int)ParaData.start_Pos_No].ToString();
                paraName = parameterDataTable.Rows[i][(int)ParaData.name].ToString().Replace("\r\n", "");
                paraUnit = parameterDataTable.Rows[i][(int)ParaData.unit].ToString();
                paraHidden = parameterDataTable.Rows[i][(int)ParaData.hidden].ToString();
                // beforeParaNo keeps the VPH number for logs because rule 6 may replace paraNo;
                // rule3Value is a separate copy so rule 3's display text never reaches the
                // converted value.
                beforeParaNo = paraNo;
                rule3Value = paraValue;

                // Out-of-range rows skip all rules and are collected; the log lists every one,
                // while the message lists the first 15 and then an ellipsis line.
                if (!MinMaxJudge(i, paraNo, paraValue, startPos))
                {
                    if (!rangeError)
                    {
                        rangeError = true;
                    }
                    rangeErrorLog = rangeErrorLog + "[" + paraNo + ":" + paraName + "]\r\n";
                    if (errorCount < 15)
                    {
                        rangeErrorMessage = rangeErrorMessage + "[" + paraNo + ":" + paraName + "]\r\n";
                    }
                    else if (errorCount == 15)
                    {
                        rangeErrorMessage = rangeErrorMessage + "・・・・・\r\n" + GetLanguage("Convert_ErrorMessage2-2") + "\r\n";
                    }
                    errorCount++;
                }
                else
                {
                    // Rules run left to right, each one seeing the previous one's changes to
                    // paraValue, paraNo or rule3Value.
                    string[] ruleNos = ruleNo.Split('|');
                    for (int j = 0; j < ruleNos.Length; j++)
                    {
                        switch (ruleNos[j])
                        {
                            case "0":
                                // P581 position 3 set to 0 on a row whose hidden value is not
                                // "128" raises the P581 warning.
                                if (paraNo == "P581" && startPos == "3" && paraHidden != "128" && paraValue == "0")
                                {
                                    P581_3Flag = true;
                                }
                                // P804 position 1 set to 0 resets the converted P164, P165 and
                                // P166 position 0 entries to their VPH initial values and marks
                                // them changed. Their slots are found with Convert_Count, which
                                // returns the last slot when an entry has not been written yet.
                                if (paraNo == "P804" && startPos == "1" && paraHidden != "128" && paraValue == "0")
                                {
                                    string[,] initParas = new string[,] { { "P164", "0" }, { "P165", "0" }, { "P166", "0" } };
                                    for (int k = 0; k < initParas.GetLength(0); k++)
                                    {
                                        int vphIndex = VPH_Count(initParas[k, 0], initParas[k, 1]);
                                        int convertIndex = Convert_Count(initParas[k, 0], initParas[k, 1]);
                                        if (parameterDataTable.Rows[vphIndex][(int)ParaData.init_value].ToString() != A_ConversionDatas[convertIndex].value)
                                        {
                                            P804_1Flag = true;
                                            A_ConversionDatas[convertIndex].value = parameterDataTable.Rows[vphIndex][(int)ParaData.init_value].ToString();
                                            A_ConversionDatas[convertIndex].flag = 2;
                                            if (!ChangeValue)
                                            {
                                                ChangeValue = true;
                                            }
                                        }
                                    }
                                }
                                break;

                            case "1":
                                int p160Value;
                                // P160 position 1 sets the decimal count that Rule3 and Precision
                                // use for the P160 group, so it affects only rows processed after
                                // it.
                                if (paraNo == "P160" && startPos == "1" && int.TryParse(paraValue, out p160Value))
                                {
                                    P160_1 = p160Value;
                                }
                                // For these eight numbers the P160-formatted value goes into the
                                // slot at count, which ConversionData fills next.
                                if (paraNo == "P231" || paraNo == "P232" || paraNo == "P261" || paraNo == "P262" || paraNo == "P291" || paraNo == "P292" || paraNo == "P321" || paraNo == "P322")
                                {
                                    A_ConversionDatas[count].decimalValue = Rule3(paraNo, paraValue, startPos, "P160", paraUnit);
                                }
                                break;

                            case "2":
                                // P467 position 1 equal to "1" changes how Rule8 treats P471.
                                if (paraNo == "P467" && startPos == "1" && paraValue == "1")
                                {
                                    P467_1 = true;
                                }
                                break;

                            case "3":
                                // Rule 3 changes only the display copy; paraValue stays as read.
                                rule3Value = Rule3(paraNo, rule3Value, startPos, "P161", paraUnit);
                                break;

                            case "4":
                                paraValue = Rule4(paraNo, paraValue, startPos);
                                break;

                            case "5":
                                // A value Rule5 cannot place becomes "error"; adding 999 to j ends
                                // the rule loop for this row, and the error is reported after all
                                // rows.
                                paraValue = Rule5(paraNo, paraValue, startPos);
                                if (paraValue == "error")
                                {
                                    j += 999;
                                }
                                break;

                            case "6":
                                // Replaces the number used for the VPV entry; the VPH number stays
                                // in beforeParaNo.
                                paraNo = Rule6(paraNo, startPos);
                                break;

                            case "7":
                                // A value differing from its initial value either counts as
                                // indirect and is logged like a rule-8 error when negative, or
                                // sets P180Change so Rule7 asks for a new P180 value.
                                Rule7Flag = true;
                                if (paraValue != parameterDataTable.Rows[i][(int)ParaData.init_value].ToString())
                                {
                                    if (double.Parse(paraValue) < 0d)
                                    {
                                        P180IX++;
                                        Rule8LOGs[rule8count].parameter_no = beforeParaNo;
                                        Rule8LOGs[rule8count].name = paraName;
                                        rule8count++;
                                        Array.Resize(ref Rule8LOGs, Rule8LOGs.Length + 1);
                                    }
                                    else
                                    {
                                        P180Change = true;
                                    }
                                }
                                break;

                            case "8":
                                paraValue = Rule8(paraNo, paraValue, startPos, paraName, beforeParaNo);
                                break;

                            case "10":
                                paraValue = Rule10(paraNo, paraValue, startPos, paraName);
                                break;

                            case "11":
                                // Replaces the value with the VPV value of the first rule-11 row
                                // that lists this number, whose motor number equals the value of
                                // the first converted entry and whose VPH value equals the current
                                // value; a value with no match stays unchanged.
                                bool matched = false;
                                for (int k = 0; k < forrule11s.Length; k++)
                                {
                                    string[] paraNums = forrule11s[k].ParaNum.Split('|');
                                    for (int m = 0; m < paraNums.Length; m++)
                                    {
                                        if (paraNo == paraNums[m] && A_ConversionDatas[0].value == forrule11s[k].MoterNum && paraValue == forrule11s[k].VPHValue)
                                        {
                                            paraValue = forrule11s[k].VPVValue;
                                            matched = true;
                                            break;
                                        }
                                    }
                                    if (matched)
                                    {
                                        break;
                                    }
                                }
                                break;
                        }
                    }
                }

                // Rows with rule 2 or 9 have no VPV target and are filed in DeleteDatas.
                if (ruleNo.Contains("2") || ruleNo.Contains("9"))
                {
                    if (ruleNo.Contains("3"))
                    {
                        // With rule 3 the VPH initial value is shifted to the file's decimal count
                        // by integer steps of ten from a base of 3: init 1000 with P161_3 1 gives
                        // 10, with P161_3 5 gives 100000. The shown value is the rule-3 text.
                        int initValue = int.Parse(parameterDataTable.Rows[i][(int)ParaData.init_value].ToString());
                        if (P161_3 < 3)
                        {
                            for (int k = 0; k < 3 - P161_3; k++)
                            {
                                initValue /= 10;
                            }
                        }
                        else
                        {
                            for (int k = 0; k < P161_3 - 3; k++)
                            {
                                initValue *= 10;
                            }
                        }
                        DeleteDatas[deletecount].init_value = initValue.ToString();
                        DeleteDatas[deletecount].parameter_no = parameterDataTable.Rows[i][(int)ParaData.para_No].ToString();
                        DeleteDatas[deletecount].value = rule3Value;
                        DeleteDatas[deletecount].name = parameterDataTable.Rows[i][(int)ParaData.name].ToString().Replace("\r\n", "");
                        DeleteDatas[deletecount].start_pos = parameterDataTable.Rows[i][(int)ParaData.start_Pos_No].ToString();
                    }
                    else
                    {
                        DeleteDatas[deletecount].parameter_no = parameterDataTable.Rows[i][(int)ParaData.para_No].ToString();
                        DeleteDatas[deletecount].value = parameterDataTable.Rows[i][(int)ParaData.value].ToString();
                        DeleteDatas[deletecount].name = parameterDataTable.Rows[i][(int)ParaData.name].ToString().Replace("\r\n", "");
                        DeleteDatas[deletecount].init_value = parameterDataTable.Rows[i][(int)ParaData.init_value].ToString();
                        DeleteDatas[deletecount].start_pos = parameterDataTable.Rows[i][(int)ParaData.start_Pos_No].ToString();
                    }
                    DeleteDatas[deletecount].hidden = parameterDataTable.Rows[i][(int)ParaData.hidden].ToString();
                    if (DeleteDatas[deletecount].hidden == null)
                    {
                        DeleteDatas[deletecount].hidden = "128";
                    }
                    // flag 1 means the value still equals the initial value, so the rule-2 and
                    // rule-9 checks below skip the row.
                    if (paraValue == DeleteDatas[deletecount].init_value)
                    {
                        DeleteDatas[deletecount].flag = 1;
                    }
                    else
                    {
                        DeleteDatas[deletecount].flag = 0;
                    }
                    // A "|"-separated unit list is shown by its entry at index 6, the same index
                    // Rule4 sets for the output unit.
                    if (parameterDataTable.Rows[i][(int)ParaData.unit].ToString().Contains("|"))
                    {
                        string[] units = parameterDataTable.Rows[i][(int)ParaData.unit].ToString().Split('|');
                        DeleteDatas[deletecount].unit = units[6];
                    }
                    else
                    {
                        DeleteDatas[deletecount].unit = parameterDataTable.Rows[i][(int)ParaData.unit].ToString();
                    }
                    // The candidate name is looked up with the value after all rules ran.
                    DeleteDatas[deletecount].candidate = VPH_Candidate(i, paraValue);
                    DeleteDatas[deletecount].rule = ruleNo;
                    deletecount++;
                }
                else if (ruleNo == "1" || ruleNo == "3" || ruleNo == "4" || ruleNo == "5" || ruleNo == "8" || ruleNo == "3|8" || ruleNo == "11")
                {
                    // These rule strings produce one converted entry; the VPH side shows the
                    // rule-3 text when the rule includes 3.
                    B_ConversionDatas[count].parameter_no = parameterDataTable.Rows[i][(int)ParaData.para_No].ToString();
                    if (ruleNo.Contains("3"))
                    {
                        B_ConversionDatas[count].value = rule3Value;
                    }
                    else
                    {
                        B_ConversionDatas[count].value = parameterDataTable.Rows[i][(int)ParaData.value].ToString();
                    }
                    B_ConversionDatas[count].name = parameterDataTable.Rows[i][(int)ParaData.name].ToString().Replace("\r\n", "");
                    B_ConversionDatas[count].start_pos = parameterDataTable.Rows[i][(int)ParaData.start_Pos_No].ToString();
                    B_ConversionDatas[count].RuleNo = ruleNo;
                    ConversionData(i, paraNo, paraValue, startPos, ruleNo);
                }
                else if (ruleNo.Contains("6"))
                {
                    // Rule 6 may give several targets joined by "|". The VPH side is written once
                    // at the current slot, while ConversionData writes one VPV entry per target
                    // and advances count each time.
                    B_ConversionDatas[count].parameter_no = parameterDataTable.Rows[i][(int)ParaData.para_No].ToString();
                    if (ruleNo.Contains("3"))
                    {
                        B_ConversionDatas[count].value = rule3Value;
                    }
                    else
                    {
                        B_ConversionDatas[count].value = parameterDataTable.Rows[i][(int)ParaData.value].ToString();
                    }
                    B_ConversionDatas[count].name = parameterDataTable.Rows[i][(int)ParaData.name].ToString().Replace("\r\n", "");
                    B_ConversionDatas[count].start_pos = parameterDataTable.Rows[i][(int)ParaData.start_Pos_No].ToString();
                    B_ConversionDatas[count].RuleNo = ruleNo;
                    string[] afterParaNos = paraNo.Split('|');
                    for (int k = 0; k < afterParaNos.Length; k++)
                    {
                        ConversionData(i, afterParaNos[k], paraValue, startPos, ruleNo);
                    }
                }
                else
                {
                    // The only remaining case that writes output: rule 10 on P604 whose value is a
                    // program number 0 to 7 with gain, acceleration and deceleration already
                    // collected for that slot by Rule10. It writes P604 position 3, P609 and P610
                    // position 0, so the program rows must come before P604. A negative raw
                    // acceleration or deceleration marks its entry changed and shows the raw value
                    // on the VPH side.
                    int programNo;
                    if (ruleNo == "10" && paraNo == "P604" && int.TryParse(paraValue, out programNo) && 0 <= programNo && programNo <= 7 && VPHPro[programNo].GainNo != null && VPHPro[programNo].ACC != null && VPHPro[programNo].DCC != null)
                    {
                        int vpvIndex = 0;
                        for (int step = 0; step < 3; step++)
                        {
                            if (step == 0)
                            {
                                A_ConversionDatas[count].parameter_no = "P604";
                                A_ConversionDatas[count].value = VPHPro[programNo].GainNo;
                                A_ConversionDatas[count].start_pos = "3";
                                vpvIndex = VPV_Count(A_ConversionDatas[count].parameter_no, A_ConversionDatas[count].start_pos);
                                A_ConversionDatas[count].unit = "";
                                A_ConversionDatas[count].flag = 1;
                            }
                            else if (step == 1)
                            {
                                A_ConversionDatas[count].parameter_no = "P609";
                                A_ConversionDatas[count].value = VPHPro[programNo].ACC;
                                A_ConversionDatas[count].start_pos = "0";
                                A_ConversionDatas[count].unit = "ms";
                                vpvIndex = VPV_Count(A_ConversionDatas[count].parameter_no, A_ConversionDatas[count].start_pos);
                                double accValue;
                                if (double.TryParse(ProIX[programNo].B_ACC, out accValue))
                                {
                                    if (accValue >= 0d)
                                    {
                                        A_ConversionDatas[count].flag = 1;
                                    }
                                    else
                                    {
                                        if (!ChangeValue)
                                        {
                                            ChangeValue = true;
                                        }
                                        A_ConversionDatas[count].flag = 2;
                                        B_ConversionDatas[count].value = ProIX[programNo].B_ACC;
                                    }
                                }
                            }
                            else if (step == 2)
                            {
                                A_ConversionDatas[count].parameter_no = "P610";
                                A_ConversionDatas[count].value = VPHPro[programNo].DCC;
                                A_ConversionDatas[count].start_pos = "0";
                                A_ConversionDatas[count].unit = "ms";
                                vpvIndex = VPV_Count(A_ConversionDatas[count].parameter_no, A_ConversionDatas[count].start_pos);
                                double dccValue;
                                if (double.TryParse(ProIX[programNo].B_DCC, out dccValue))
                                {
                                    if (dccValue >= 0d)
                                    {
                                        A_ConversionDatas[count].flag = 1;
                                    }
                                    else
                                    {
                                        if (!ChangeValue)
                                        {
                                            ChangeValue = true;
                                        }
                                        A_ConversionDatas[count].flag = 2;
                                        B_ConversionDatas[count].value = ProIX[programNo].B_DCC;
                                    }
                                }
                            }
                            // Initial value, candidate positions and hidden flag of each program
                            // entry come from the VPV row found for it.
                            A_ConversionDatas[count].VPVinit = parameterDataTableVPV.Rows[vpvIndex][(int)ParaDataVPV.init_value].ToString();
                            A_ConversionDatas[count].candidate_value_init = VPV_CandidateValue(A_ConversionDatas[count].parameter_no, A_ConversionDatas[count].VPVinit, A_ConversionDatas[count].start_pos);
                            A_ConversionDatas[count].candidate_value = VPV_CandidateValue(A_ConversionDatas[count].parameter_no, A_ConversionDatas[count].value, A_ConversionDatas[count].start_pos);
                            A_ConversionDatas[count].hidden = parameterDataTableVPV.Rows[vpvIndex][(int)ParaDataVPV.hidden].ToString();
                            count++;
                        }
                    }
                }
            }

            //VPH範囲外設定
            if (rangeError)
            {
                // Range errors stop the run before any rule error is checked.
                MessageBox.Show(this, GetLanguage("Convert_ErrorMessage2-9") + "\r\n" + rangeErrorMessage, GetLanguage("Convert_MessageTitle"), MessageBoxButtons.OK, MessageBoxIcon.Hand);
                textBox_Process.Text = GetLanguage("Convert_ErrorMessage2-5");
                proc_CSV("error", "変換が中止されました。\r\n" + SelectFilePath + "\r\nVPH範囲外設定\r\n" + rangeErrorLog, SelectFilePath);
                return false;
            }

            // Rule-2, rule-5 and rule-8 errors are gathered into one message and one log; rule 2
            // and rule 8 list 21 names before the ellipsis line, rule 5 lists 15.
            string errorLog = "";
            string errorMessage = "";
            bool errorFlag = false;
            errorCount = 0;
            //ルール2
            for (int i = 0; i < deletecount; i++)
            {
                // A rule-2 row whose value left its initial value cannot be converted.
                if (DeleteDatas[i].rule.Contains("2") && DeleteDatas[i].flag == 0)
                {
                    if (!errorFlag)
                    {
                        errorLog += "\r\nルール2\r\n";
                        errorMessage = errorMessage + "・" + GetLanguage("Convert_ErrorMessage2-3") + "\r\n";
                    }
                    errorLog = errorLog + "[" + DeleteDatas[i].parameter_no + ":" + DeleteDatas[i].name + "]\r\n";
                    if (errorCount < 21)
                    {
                        errorMessage = errorMessage + "[" + DeleteDatas[i].parameter_no + ":" + DeleteDatas[i].name + "]\r\n";
                    }
                    else if (errorCount == 21)
                    {
                        errorMessage = errorMessage + "・・・・・\r\n" + GetLanguage("Convert_ErrorMessage2-2") + "\r\n";
                    }
                    errorFlag = true;
                    errorCount++;
                }
            }
            if (errorFlag)
            {
                errorMessage = errorMessage + GetLanguage("Convert_ErrorMessage2-6") + "\r\n\r\n";
            }

            //ルール5
            errorFlag = false;
            errorCount = 0;
            for (int i = 0; i < count; i++)
            {
                // Rule5 failures reach the converted entry as the value "error"; the name shown
                // comes from the VPH side of the same slot.
                if (A_ConversionDatas[i].value == "error")
                {
                    if (!errorFlag)
                    {
                        errorLog += "ルール5\r\n";
                        errorMessage = errorMessage + "・" + GetLanguage("Convert_ErrorMessage2-1") + "\r\n";
                    }
                    errorLog = errorLog + "[" + B_ConversionDatas[i].parameter_no + ":" + B_ConversionDatas[i].name + "]\r\n";
                    if (errorCount < 15)
                    {
                        errorMessage = errorMessage + "[" + B_ConversionDatas[i].parameter_no + ":" + B_ConversionDatas[i].name + "]\r\n";
                    }
                    else if (errorCount == 15)
                    {
                        errorMessage = errorMessage + "・・・・・\r\n" + GetLanguage("Convert_ErrorMessage2-2") + "\r\n";
                    }
                    errorFlag = true;
                    errorCount++;
                }
            }
            if (errorFlag)
            {
                errorMessage = errorMessage + GetLanguage("Convert_ErrorMessage2-7") + "\r\n\r\n";
            }

            //ルール8
            errorFlag = false;
            errorCount = 0;
            // Every Rule8LOGs entry is an error, whether written by rule 7, Rule8 or Rule10.
            if (rule8count != 0)
            {
                for (int i = 0; i < rule8count; i++)
                {
                    if (!errorFlag)
                    {
                        errorLog += "ルール8\r\n";
                        errorMessage = errorMessage + "・" + GetLanguage("Convert_ErrorMessage2-4") + "\r\n";
                    }
                    errorLog = errorLog + "[" + Rule8LOGs[i].parameter_no + ":" + Rule8LOGs[i].name + "]\r\n";
                    if (errorCount < 21)
                    {
                        errorMessage = errorMessage + "[" + Rule8LOGs[i].parameter_no + ":" + Rule8LOGs[i].name + "]\r\n";
                    }
                    else if (errorCount == 21)
                    {
                        errorMessage = errorMessage + "・・・・・\r\n" + GetLanguage("Convert_ErrorMessage2-2") + "\r\n";
                    }
                    errorFlag = true;
                    errorCount++;
                }
            }
            if (errorFlag)
            {
                errorMessage = errorMessage + GetLanguage("Convert_ErrorMessage2-7") + "\r\n\r\n";
            }

            // Any of the three error kinds aborts the conversion.
            if (errorMessage != "")
            {
                MessageBox.Show(this, errorMessage, GetLanguage("Convert_MessageTitle"), MessageBoxButtons.OK, MessageBoxIcon.Hand);
                textBox_Process.Text = GetLanguage("Convert_ErrorMessage2-5");
                proc_CSV("error", "変換が中止されました。\r\n" + SelectFilePath + errorLog, SelectFilePath);
                return false;
            }

            //ルール9
            string rule9Log = "";
            // Rule-9 rows whose value changed only warn. A row is listed when hidden is "0", or
            // "1" while the first converted value is "19999"; errorCount counts every changed
            // rule-9 row, listed or not. OK continues the conversion and Cancel stops it.
            string rule9Message = "";
            bool rule9Flag = false;
            errorCount = 0;
            for (int i = 0; i < deletecount; i++)
            {
                if (DeleteDatas[i].rule.Contains("9") && DeleteDatas[i].flag == 0)
                {
                    if (DeleteDatas[i].hidden == "0")
                    {
                        rule9Log = rule9Log + "[" + DeleteDatas[i].parameter_no + ":" + DeleteDatas[i].name + "]\r\n";
                        rule9Flag = true;
                    }
                    else if (DeleteDatas[i].hidden == "1" && A_ConversionDatas[0].value == "19999")
                    {
                        rule9Log = rule9Log + "[" + DeleteDatas[i].parameter_no + ":" + DeleteDatas[i].name + "]\r\n";
                        rule9Flag = true;
                    }
                    if (errorCount < 21)
                    {
                        if (DeleteDatas[i].hidden == "0")
                        {
                            rule9Message = rule9Message + "[" + DeleteDatas[i].parameter_no + ":" + DeleteDatas[i].name + "]\r\n";
                        }
                        else if (DeleteDatas[i].hidden == "1" && A_ConversionDatas[0].value == "19999")
                        {
                            rule9Message = rule9Message + "[" + DeleteDatas[i].parameter_no + ":" + DeleteDatas[i].name + "]\r\n";
                        }
                    }
                    else if (errorCount == 21)
                    {
                        rule9Message = rule9Message + "・・・・・\r\n" + GetLanguage("Convert_ErrorMessage2-2") + "\r\n";
                    }
                    errorCount++;
                }
            }
            if (rule9Flag && MessageBox.Show(this, GetLanguage("Convert_ErrorMessage2-3") + "\r\n" + rule9Message + GetLanguage("Convert_ErrorMessage2-8"), GetLanguage("Convert_MessageTitle"), MessageBoxButtons.OKCancel, MessageBoxIcon.Exclamation) == DialogResult.Cancel)
            {
                textBox_Process.Text = GetLanguage("Convert_ErrorMessage2-5");
                return false;
            }
            return true;
        }

        /// <summary>
        /// 変換後データの格納
        /// </summary>
        private void ConversionData(int GetnNum, string GetParaNo, string GetParaValue, string GetParaPos, string GetRule)
        {
            // Writes one converted entry at count and advances count. It finds the VPV row for the
            // target number and position, takes hidden and the initial value from it
            // (P160-formatted for the P231 group), and sets flag 2 when the output differs from
            // the VPH value. Unit, candidate names and precision follow; precision comes from
            // Precision when the VPV row has a ref_precision, otherwise from the VPH row.
            A_ConversionDatas[count].parameter_no = GetParaNo;
            A_ConversionDatas[count].value = GetParaValue;
            A_ConversionDatas[count].start_pos = GetParaPos;
            int vpvIndex = VPV_Count(GetParaNo, GetParaPos);
            A_ConversionDatas[count].hidden = parameterDataTableVPV.Rows[vpvIndex][(int)ParaDataVPV.hidden].ToString();
            if (GetParaNo == "P231" || GetParaNo == "P232" || GetParaNo == "P261" || GetParaNo == "P262" || GetParaNo == "P291" || GetParaNo == "P292" || GetParaNo == "P321" || GetParaNo == "P322")
            {
                A_ConversionDatas[count].VPVinit = Rule3(GetParaNo, parameterDataTableVPV.Rows[vpvIndex][(int)ParaDataVPV.init_value].ToString(), GetParaPos, "P160", parameterDataTableVPV.Rows[vpvIndex][(int)ParaDataVPV.unit].ToString());
            }
            else
            {
                A_ConversionDatas[count].VPVinit = parameterDataTableVPV.Rows[vpvIndex][(int)ParaDataVPV.init_value].ToString();
            }
            A_ConversionDatas[count].candidate_value_init = VPV_CandidateValue(GetParaNo, A_ConversionDatas[count].VPVinit, GetParaPos);

            // A non-zero rule-3 value counts as changed whenever the file used decimals (P161_3
            // not 0), since Rule4 sets the output precision to 0; otherwise it is compared like
            // any other value.
            if (GetRule.Contains("3") && GetParaValue != "0")
            {
                if (P161_3 != 0)
                {
                    if (!ChangeValue)
                    {
                        // ChangeValue is raised only for entries whose hidden value is "0", or "1"
                        // while the first converted value is "19999"; && binds tighter than ||
                        // here.
                        if (A_ConversionDatas[count].hidden == "0" || A_ConversionDatas[count].hidden == "1" && A_ConversionDatas[0].value == "19999")
                        {
                            ChangeValue = true;
                        }
                    }
                    A_ConversionDatas[count].flag = 2;
                }
                else if (GetParaValue == parameterDataTable.Rows[GetnNum][(int)ParaData.value].ToString())
                {
                    A_ConversionDatas[count].flag = 1;
                }
                else
                {
                    if (!ChangeValue)
                    {
                        if (A_ConversionDatas[count].hidden == "0" || A_ConversionDatas[count].hidden == "1" && A_ConversionDatas[0].value == "19999")
                        {
                            ChangeValue = true;
                        }
                    }
                    A_ConversionDatas[count].flag = 2;
                }
            }
            else if (GetParaValue == parameterDataTable.Rows[GetnNum][(int)ParaData.value].ToString())
            {
                A_ConversionDatas[count].flag = 1;
            }
            else
            {
                if (!ChangeValue)
                {
                    if (A_ConversionDatas[count].hidden == "0" || A_ConversionDatas[count].hidden == "1" && A_ConversionDatas[0].value == "19999")
                    {
                        ChangeValue = true;
                    }
                }
                A_ConversionDatas[count].flag = 2;
            }
            // P470 position 1 is never reported as changed.
            if (A_ConversionDatas[count].parameter_no == "P470" && A_ConversionDatas[count].start_pos == "1" && A_ConversionDatas[count].flag == 2)
            {
                A_ConversionDatas[count].flag = 1;
            }
            if (parameterDataTable.Rows[GetnNum][(int)ParaData.unit].ToString().Contains("|"))
            {
                string[] units = parameterDataTable.Rows[GetnNum][(int)ParaData.unit].ToString().Split('|');
                A_ConversionDatas[count].unit = units[6];
            }
            else
            {
                A_ConversionDatas[count].unit = parameterDataTable.Rows[GetnNum][(int)ParaData.unit].ToString();
            }
            // Both candidate fields use the output value, while the VPH name uses the VPH slot's
            // value, which is rule-3 text for rule 3 and then finds no name.
            A_ConversionDatas[count].candidate_value = VPV_CandidateValue(GetParaNo, GetParaValue, GetParaPos);
            A_ConversionDatas[count].candidate = VPV_Candidate(GetParaNo, GetParaValue, GetParaPos);
            B_ConversionDatas[count].candidate = VPH_Candidate(GetnNum, B_ConversionDatas[count].value);
            if (parameterDataTableVPV.Rows[vpvIndex][(int)ParaDataVPV.ref_precision].ToString() != "")
            {
                A_ConversionDatas[count].precision = Precision(vpvIndex);
            }
            else
            {
                A_ConversionDatas[count].precision = parameterDataTable.Rows[GetnNum][(int)ParaData.precision].ToString();
            }
            A_ConversionDatas[count].ref_precision = parameterDataTable.Rows[GetnNum][(int)ParaData.ref_precision].ToString();
            count++;
        }

        /// <summary>
        /// 参照パラメータによる精度の取得
        /// </summary>
        public string Precision(int VPVnum)
        {
            // Turns a decimal count into a step string for VPV parameters whose ref_precision is
            // P160 or P161: P160_1 2 gives "0.01". P161 uses VPVPrecisionUnit, which Rule4 sets to
            // 0, giving "1". Any other reference, or a count outside the cases, returns null.
            string precision = null;
            if (parameterDataTableVPV.Rows[VPVnum][(int)ParaDataVPV.ref_precision].ToString() == "P160")
            {
                switch (P160_1)
                {
                    case 0:
                        precision = "1";
                        break;
                    case 1:
                        precision = "0.1";
                        break;
                    case 2:
                        precision = "0.01";
                        break;
                    case 3:
                        precision = "0.001";
                        break;
                    case 4:
                        precision = "0.0001";
                        break;
                    case 5:
                        precision = "0.00001";
                        break;
                    case 6:
                        precision = "0.000001";
                        break;
                }
            }
            else if (parameterDataTableVPV.Rows[VPVnum][(int)ParaDataVPV.ref_precision].ToString() == "P161")
            {
                switch (VPVPrecisionUnit)
                {
                    case 0:
                        precision = "1";
                        break;
                    case 1:
                        precision = "0.1";
                        break;
                    case 2:
                        precision = "0.01";
                        break;
                    case 3:
                        precision = "0.001";
                        break;
                    case 4:
                        precision = "0.0001";
                        break;
                    case 5:
                        precision = "0.00001";
                        break;
                    case 6:
                        precision = "0.000001";
                        break;
                    case 7:
                        precision = "0.0000001";
                        break;
                }
            }
            return precision;
        }

        private string VPH_Candidate(int num, string GetValue)
        {
            // Returns the VPH display name for a value from the row's own candidate lists. Only
            // rows whose candidate_value contains "|" are looked up; values above 49 lose 50 and
            // get a trailing "*". With candidate_value "0|1|2", candidate "Off|On|Auto" and value
            // 51 the result is "On*". "error", non-integer text and rows without "|" give null,
            // and an indirect value missing from the list gives "*" alone.
            string candidate = null;
            bool indirect = false;
            if (GetValue == "error")
            {
                return candidate;
            }
            if (parameterDataTable.Rows[num][(int)ParaData.candidate_value].ToString().Contains("|"))
            {
                int candidateIndex = 0;
                int value;
                if (!int.TryParse(GetValue, out value))
                {
                    return candidate;
                }
                if (value > 49)
                {
                    value -= 50;
                    indirect = true;
                }
                string[] candidateValues = parameterDataTable.Rows[num][(int)ParaData.candidate_value].ToString().Split('|');
                for (int i = 0; i < candidateValues.Length; i++)
                {
                    if (value.ToString() == candidateValues[i])
                    {
                        candidateIndex = i;
                        candidate = parameterDataTable.Rows[num][(int)ParaData.candidate].ToString().Split('|')[candidateIndex];
                        break;
                    }
                }
            }
            if (indirect)
            {
                candidate += "*";
            }
            return candidate;
        }

        private string VPV_Candidate(string GetVPVPara, string GetValue, string GetVPVPos)
        {
            // Same lookup on the VPV row, but the name comes from the resource text under
            // ParameterLanguageCommon + "candidate_" + number + "." + position, split at "|". For
            // ".c0pa0", P100 and position 1 the key is "parameter.A_DISC_candidate_P100.1".
            string candidate = null;
            bool indirect = false;
            if (GetValue == "error")
            {
                return candidate;
            }
            int vpvIndex = VPV_Count(GetVPVPara, GetVPVPos);
            if (parameterDataTableVPV.Rows[vpvIndex][(int)ParaDataVPV.candidate_value].ToString().Contains("|"))
            {
                int value;
                if (!int.TryParse(GetValue, out value))
                {
                    return candidate;
                }
                if (value > 49)
                {
                    value -= 50;
                    indirect = true;
                }
                string[] candidateValues = parameterDataTableVPV.Rows[vpvIndex][(int)ParaDataVPV.candidate_value].ToString().Split('|');
                for (int i = 0; i < candidateValues.Length; i++)
                {
                    if (value.ToString() == candidateValues[i])
                    {
                        candidate = GetLanguage(ParameterLanguageCommon + "candidate_" + GetVPVPara + "." + GetVPVPos).Split('|')[i];
                        break;
                    }
                }
            }
            if (indirect)
            {
                candidate += "*";
            }
            return candidate;
        }

        public string VPV_CandidateValue(string GetPara, string GetValue, string GetPos)
        {
            // Returns the position of a value in the VPV row's candidate_value list as text, or
            // null. Unlike the name lookups, a list without "|" is searched too, and a value above
            // 49 loses 50 without any marker: with "0|2|5", value 55 gives "2".
            string candidateIndex = null;
            if (GetValue == "error")
            {
                return candidateIndex;
            }
            int vpvIndex = VPV_Count(GetPara, GetPos);
            if (parameterDataTableVPV.Rows[vpvIndex][(int)ParaDataVPV.candidate_value].ToString() != "")
            {
                int value;
                if (!int.TryParse(GetValue, out value))
                {
                    return candidateIndex;
                }
                if (value > 49)
                {
                    value -= 50;
                }
                string[] candidateValues = parameterDataTableVPV.Rows[vpvIndex][(int)ParaDataVPV.candidate_value].ToString().Split('|');
                for (int i = 0; i < candidateValues.Length; i++)
                {
                    if (value.ToString() == candidateValues[i])
                    {
                        candidateIndex = i.ToString();
                        break;
                    }
                }
            }
            return candidateIndex;
        }

        public int VPV_Count(string GetVPVPara, string GetVPVPos)
        {
            // Index of the first VPV row with this number and position; with no match it returns
            // the last row, VPVcount - 1, so callers then read that row's fields.
            for (int i = 0; i < VPVcount; i++)
            {
                if (GetVPVPara == parameterDataTableVPV.Rows[i][(int)ParaDataVPV.para_No].ToString() && GetVPVPos == parameterDataTableVPV.Rows[i][(int)ParaDataVPV.start_Pos_No].ToString())
                {
                    return i;
                }
            }
            return VPVcount - 1;
        }

        public int VPH_Count(string GetVPHPara, string GetVPHPos)
        {
            // Same search over the VPH rows, falling back to the last row.
            for (int i = 0; i < parameterDataTable.Rows.Count; i++)
            {
                if (GetVPHPara == parameterDataTable.Rows[i][(int)ParaData.para_No].ToString() && GetVPHPos == parameterDataTable.Rows[i][(int)ParaData.start_Pos_No].ToString())
                {
                    return i;
                }
            }
            return parameterDataTable.Rows.Count - 1;
        }

        public int Convert_Count(string GetCnvPara, string GetCnvPos)
        {
            // Searches every slot of A_ConversionDatas, written or not; with no match it returns
            // the last slot.
            for (int i = 0; i < A_ConversionDatas.Length; i++)
            {
                if (GetCnvPara == A_ConversionDatas[i].parameter_no && GetCnvPos == A_ConversionDatas[i].start_pos)
                {
                    return i;
                }
            }
            return A_ConversionDatas.Length - 1;
        }

        public string VPVInit(string GetPara, string GetPos)
        {
            // Initial value of a VPV parameter, formatted through Rule3 with the P160 decimal
            // count for the P231 group, as ConversionData does for VPVinit.
            int vpvIndex = VPV_Count(GetPara, GetPos);
            if (GetPara == "P231" || GetPara == "P232" || GetPara == "P261" || GetPara == "P262" || GetPara == "P291" || GetPara == "P292" || GetPara == "P321" || GetPara == "P322")
            {
                return Rule3(GetPara, parameterDataTableVPV.Rows[vpvIndex][(int)ParaDataVPV.init_value].ToString(), GetPos, "P160", parameterDataTableVPV.Rows[vpvIndex][(int)ParaDataVPV.unit].ToString());
            }
            return parameterDataTableVPV.Rows[vpvIndex][(int)ParaDataVPV.init_value].ToString();
        }

        /// <summary>
        /// ルール3：小数点位置・単位の付与
        /// </summary>
        private string Rule3(string GetParaNum, string GetValue, string GetStartPos, string Flag, string GetUnit)
        {
            // Formats a value for display. "P160" divides by ten to the power P160_1 and pads
            // zeros: "1230" with P160_1 3 gives 1.23, whose three digits fall short of four, so
            // one zero is added for "1.230"; a whole result gets "." plus P160_1 zeros, so "1500"
            // with 2 gives "15.00". A count of 0 leaves the number as is.
            if (Flag == "P160")
            {
                if (P160_1 != 0)
                {
                    GetValue = P160_1div(double.Parse(GetValue)).ToString();
                    int digitCount = GetValue.Replace(".", "").Length;
                    if (double.Parse(GetValue) < 0d)
                    {
                        digitCount--;
                    }
                    if (GetValue.Contains("."))
                    {
                        if (digitCount < P160_1 + 1)
                        {
                            for (int i = 0; i <= P160_1 - digitCount; i++)
                            {
                                GetValue += "0";
                            }
                        }
                    }
                    else
                    {
                        GetValue += ".";
                        for (int i = 0; i < P160_1; i++)
                        {
                            GetValue += "0";
                        }
                    }
                }
            }
            else if (Flag == "P161")
            {
                string[] units;
                if (P161_3 != 0)
                {
                    // Same formatting with P161_3, then the unit at index P161_2 is appended in
                    // brackets: "2500" with P161_3 3 becomes "2.500[...]". The unit list needs
                    // more than P161_2 entries.
                    GetValue = P161_3div(double.Parse(GetValue)).ToString();
                    int digitCount = GetValue.Replace(".", "").Length;
                    if (double.Parse(GetValue) < 0d)
                    {
                        digitCount--;
                    }
                    if (GetValue.Contains("."))
                    {
                        if (digitCount < P161_3 + 1)
                        {
                            for (int i = 0; i <= P161_3 - digitCount; i++)
                            {
                                GetValue += "0";
                            }
                        }
                    }
                    else
                    {
                        GetValue += ".";
                        for (int i = 0; i < P161_3; i++)
                        {
                            GetValue += "0";
                        }
                    }
                }
                units = GetUnit.Split('|');
                GetValue = GetValue + "[" + units[P161_2] + "]";
            }
            return GetValue;
        }

        public double P161_3mul(double calcvalue)
        {
            // Multiplies by ten to the power P161_3 for 1 to 7; any other value returns the input
            // unchanged.
            switch (P161_3)
            {
                case 1:
                    calcvalue *= 10d;
                    break;
                case 2:
                    calcvalue *= 100d;
                    break;
                case 3:
                    calcvalue *= 1000d;
                    break;
                case 4:
                    calcvalue *= 10000d;
                    break;
                case 5:
                    calcvalue *= 100000d;
                    break;
                case 6:
                    calcvalue *= 1000000d;
                    break;
                case 7:
                    calcvalue *= 10000000d;
                    break;
                case 0:
                    break;
            }
            return calcvalue;
        }

        public double P161_3div(double calcvalue)
        {
            // Inverse of P161_3mul: 2500 with P161_3 3 gives 2.5.
            switch (P161_3)
            {
                case 1:
                    calcvalue /= 10d;
                    break;
                case 2:
                    calcvalue /= 100d;
                    break;
                case 3:
                    calcvalue /= 1000d;
                    break;
                case 4:
                    calcvalue /= 10000d;
                    break;
                case 5:
                    calcvalue /= 100000d;
                    break;
                case 6:
                    calcvalue /= 1000000d;
                    break;
                case 7:
                    calcvalue /= 10000000d;
                    break;
                case 0:
                    break;
            }
            return calcvalue;
        }

        public double P160_1div(double calcvalue)
        {
            // Same division, driven by P160_1 instead of P161_3.
            switch (P160_1)
            {
                case 1:
                    calcvalue /= 10d;
                    break;
                case 2:
                    calcvalue /= 100d;
                    break;
                case 3:
                    calcvalue /= 1000d;
                    break;
                case 4:
                    calcvalue /= 10000d;
                    break;
                case 5:
                    calcvalue /= 100000d;
                    break;
                case 6:
                    calcvalue /= 1000000d;
                    break;
                case 7:
                    calcvalue /= 10000000d;
                    break;
                case 0:
                    break;
            }
            return calcvalue;
        }

        /// <summary>
        /// ルール4：単位・精度の固定
        /// </summary>
        private string Rule4(string GetPara, string GetValue, string GetPos)
        {
            // Fixes output unit and precision. P161 position 2 always outputs "6" and position 3
            // always "0", while the VPH values go to P161_2 and P161_3 for Rule3; P600 position 5
            // outputs "0". Any other parameter returns null. int.Parse throws when the VPH value
            // is not an integer.
            string result = null;
            if (GetPara == "P161" && GetPos == "2")
            {
                if (GetValue == "6")
                {
                    result = GetValue;
                }
                else
                {
                    result = "6";
                }
                P161_2 = int.Parse(GetValue);
                VPVUnit = int.Parse(result);
            }
            else if (GetPara == "P161" && GetPos == "3")
            {
                if (GetValue == "0")
                {
                    result = GetValue;
                }
                else
                {
                    result = "0";
                }
                P161_3 = int.Parse(GetValue);
                VPVPrecisionUnit = int.Parse(result);
            }
            else if (GetPara == "P600" && GetPos == "5")
            {
                result = 0.ToString();
            }
            return result;
        }

        /// <summary>
        /// ルール5：範囲・置換による変換
        /// </summary>
        private string Rule5(string GetPara, string GetValue, string GetPos)
        {
            // Checks the value against the "|"-separated tokens of rule5Range in order and returns
            // at the first hit: an equal token keeps it, "a→b" replaces a with b, and "a~b" keeps
            // a number within that inclusive range. No hit gives "error". With "0|1→2|5~10", "1"
            // becomes "2", "7" stays "7" and "3" gives "error". A bound that does not parse counts
            // as 0.
            string[] ranges = rule5Range.Split('|');
            for (int i = 0; i < ranges.Length; i++)
            {
                if (GetValue == ranges[i])
                {
                    return GetValue;
                }
                if (ranges[i].Contains("→"))
                {
                    string[] replace = ranges[i].Split('→');
                    if (GetValue == replace[0])
                    {
                        GetValue = replace[1];
                        return GetValue;
                    }
                }
                else if (ranges[i].Contains("~"))
                {
                    string[] range = ranges[i].Split('~');
                    double min;
                    double.TryParse(range[0], out min);
                    double max;
                    double.TryParse(range[1], out max);
                    double value;
                    if (double.TryParse(GetValue, out value) && min <= value && value <= max)
                    {
                        return GetValue;
                    }
                }
            }
            return "error";
        }

        /// <summary>
        /// ルール6：パラメータ番号の置換
        /// </summary>
        private string Rule6(string GetParaNum, string GetStartPos)
        {
            // Returns the after-number of the first rule-6 row matching number and position, or
            // the number unchanged when none matches.
            string afterParaNum = null;
            bool found = false;
            for (int i = 0; i <= rule6Number; i++)
            {
                if (forrule6s[i].v_BeforeParameter == GetParaNum && forrule6s[i].v_BeforeStartPos == GetStartPos)
                {
                    afterParaNum = forrule6s[i].v_AfterParameter;
                    found = true;
                    break;
                }
            }
            if (!found)
            {
                afterParaNum = GetParaNum;
            }
            return afterParaNum;
        }

        /// <summary>
        /// ルール7：S字立ち上がり時間の設定
        /// </summary>
        private void Rule7()
        {
            // Appends the P180 entry at count. The value starts at "10.0"; when P180Change is set
            // the S_curveTime1 dialog opens modally and its S_curveTime1_value becomes the output.
            // The entry is flag 1 unless indirect values were seen with no direct change, in which
            // case the VPH side shows the indirect-data text and the entry is marked changed.
            S_curveTime1.S_curveTime1_value = "10.0";
            if (P180Change)
            {
                if (S_curveTime1 == null || S_curveTime1.IsDisposed)
                {
                    S_curveTime1 = new S_curveTime1();
                    S_curveTime1.ShowDialog(this);
                    S_curveTime1.Dispose();
                }
                else
                {
                    S_curveTime1.Activate();
                }
            }
            A_ConversionDatas[count].parameter_no = "P180";
            A_ConversionDatas[count].value = S_curveTime1.S_curveTime1_value;
            A_ConversionDatas[count].start_pos = "0";
            int vpvIndex = VPV_Count(A_ConversionDatas[count].parameter_no, A_ConversionDatas[count].start_pos);
            A_ConversionDatas[count].hidden = parameterDataTableVPV.Rows[vpvIndex][(int)ParaDataVPV.hidden].ToString();
            A_ConversionDatas[count].VPVinit = parameterDataTableVPV.Rows[vpvIndex][(int)ParaDataVPV.init_value].ToString();
            A_ConversionDatas[count].candidate_value_init = VPV_CandidateValue(A_ConversionDatas[count].parameter_no, A_ConversionDatas[count].VPVinit, A_ConversionDatas[count].start_pos);
            A_ConversionDatas[count].unit = "ms";
            A_ConversionDatas[count].flag = 1;
            if (P180IX != 0 && !P180Change)
            {
                B_ConversionDatas[count].value = GetLanguage("commonIndirectData");
                if (!ChangeValue)
                {
                    ChangeValue = true;
                }
                A_ConversionDatas[count].flag = 2;
            }
            count++;
        }

        /// <summary>
        /// ルール8：範囲外値の補正
        /// </summary>
        private string Rule8(string GetParaNum, string GetValue, string GetStartPos, string GetName, string BeforeParaNo)
        {
            // Bounds or replaces values under rule 8; each replacement by a VPV initial value is
            // logged in Rule8LOGs, which later aborts the run. P410 and P441 above 1 are reset and
            // raise P410_1 or P441_1. The P411, P442 and P471 branches apply only while those
            // flags are clear; otherwise those numbers fall into the general branch, where some
            // negatives get fixed substitutes and the others are reset and logged.
            string result = null;
            if (GetParaNum == "P410" || GetParaNum == "P441")
            {
                if (double.Parse(GetValue) <= 1d)
                {
                    result = GetValue;
                }
                else
                {
                    int vpvIndex = VPV_Count(GetParaNum, GetStartPos);
                    result = parameterDataTableVPV.Rows[vpvIndex][(int)ParaDataVPV.init_value].ToString();
                    Rule8LOGs[rule8count].parameter_no = BeforeParaNo;
                    Rule8LOGs[rule8count].name = GetName;
                    rule8count++;
                    Array.Resize(ref Rule8LOGs, Rule8LOGs.Length + 1);
                    if (GetParaNum == "P410")
                    {
                        P410_1 = true;
                    }
                    else if (GetParaNum == "P441")
                    {
                        P441_1 = true;
                    }
                }
            }
            else if (!P410_1 && GetParaNum == "P411")
            {
                double value;
                double.TryParse(GetValue, out value);
                // A value that does not parse stays 0 here and so keeps its original text.
                if (-300000000d <= value && value <= 300000000d)
                {
                    result = GetValue;
                }
                else
                {
                    result = "0";
                }
            }
            else if (!P441_1 && GetParaNum == "P442")
            {
                result = GetValue;
            }
            else if (!P467_1 && GetParaNum == "P471")
            {
                // P471 keeps 1 to 99999999, turns 0 into "1" and any other integer into "error",
                // so "-5" gives "error". Text that is not an integer leaves the result null.
                int value;
                if (int.TryParse(GetValue, out value))
                {
                    if (1 <= value && value <= 99999999)
                    {
                        result = value.ToString();
                    }
                    else if (value == 0)
                    {
                        result = "1";
                    }
                    else
                    {
                        result = "error";
                    }
                }
                P471Value = result;
            }
            else
            {
                int vpvIndex = VPV_Count(GetParaNum, GetStartPos);
                double value;
                if (double.TryParse(GetValue, out value))
                {
                    if (value < 0d)
                    {
                        // Negative P411 and P476 whose value scaled by P161_3 lies outside -99 to
                        // -1 become "0": with P161_3 3, -500000 scales to -500 and gives "0".
                        if (GetParaNum == "P411" && (P161_3div(value) < -99d || -1d < P161_3div(value)))
                        {
                            result = "0";
                        }
                        else if (GetParaNum == "P442" && value < -9.9)
                        {
                            result = "0.0";
                        }
                        else if (GetParaNum == "P471" && value < -99d)
                        {
                            result = "error";
                            P471Value = result;
                        }
                        else if (GetParaNum == "P476" && (P161_3div(value) < -99d || -1d < P161_3div(value)))
                        {
                            result = "0";
                        }
                        else
                        {
                            result = parameterDataTableVPV.Rows[vpvIndex][(int)ParaDataVPV.init_value].ToString();
                            Rule8LOGs[rule8count].parameter_no = BeforeParaNo;
                            Rule8LOGs[rule8count].name = GetName;
                            rule8count++;
                            Array.Resize(ref Rule8LOGs, Rule8LOGs.Length + 1);
                        }
                    }
                    else if (P410_1 && GetParaNum == "P411")
                    {
                        result = "0";
                    }
                    else if (P441_1 && GetParaNum == "P442")
                    {
                        result = "0.0";
                    }
                    else if (P467_1 && GetParaNum == "P471")
                    {
                        result = parameterDataTableVPV.Rows[vpvIndex][(int)ParaDataVPV.init_value].ToString();
                        P471Value = result;
                    }
                    else
                    {
                        result = GetValue;
                    }
                }
            }

            // A P472 of "0" sets the previous slot, count - 1, to "1" and marks it changed when
            // that differs from its VPH value; a P471 result of "error" prevents this.
            if (GetParaNum == "P472" && result == "0" && P471Value != "error")
            {
                A_ConversionDatas[count - 1].value = "1";
                if (!ChangeValue)
                {
                    ChangeValue = true;
                }
                if (B_ConversionDatas[count - 1].value != A_ConversionDatas[count - 1].value)
                {
                    A_ConversionDatas[count - 1].flag = 2;
                }
            }
            return result;
        }

        /// <summary>
        /// ルール10：プログラム運転データの取得
        /// </summary>
        private string Rule10(string GetParaNum, string GetValue, string GetStartPos, string GetName)
        {
            // Collects program data for the current slot: the position-2 row gives the gain, P520
            // to P569 in steps of 7 give acceleration and P521 to P570 deceleration. Raw timing
            // values go to ProIX first; a negative value is logged like a rule-8 error and
            // replaced by "500.0". Each deceleration row moves to the next slot, so at most eight
            // fit. Position "2" is checked first, so a timing row at that position is stored as
            // the gain.
            if (GetParaNum == "P520" || GetParaNum == "P527" || GetParaNum == "P534" || GetParaNum == "P541" || GetParaNum == "P548" || GetParaNum == "P555" || GetParaNum == "P562" || GetParaNum == "P569")
            {
                ProIX[rule10count].B_ACC = GetValue;
            }
            else if (GetParaNum == "P521" || GetParaNum == "P528" || GetParaNum == "P535" || GetParaNum == "P542" || GetParaNum == "P549" || GetParaNum == "P556" || GetParaNum == "P563" || GetParaNum == "P570")
            {
                ProIX[rule10count].B_DCC = GetValue;
            }
            if (double.Parse(GetValue) < 0d)
            {
                Rule8LOGs[rule8count].parameter_no = GetParaNum;
                Rule8LOGs[rule8count].name = GetName;
                rule8count++;
                Array.Resize(ref Rule8LOGs, Rule8LOGs.Length + 1);
                GetValue = "500.0";
            }
            if (GetStartPos == "2")
            {
                VPHPro[rule10count].GainNo = GetValue;
            }
            else if (GetParaNum == "P520" || GetParaNum == "P527" || GetParaNum == "P534" || GetParaNum == "P541" || GetParaNum == "P548" || GetParaNum == "P555" || GetParaNum == "P562" || GetParaNum == "P569")
            {
                VPHPro[rule10count].ACC = GetValue;
            }
            else if (GetParaNum == "P521" || GetParaNum == "P528" || GetParaNum == "P535" || GetParaNum == "P542" || GetParaNum == "P549" || GetParaNum == "P556" || GetParaNum == "P563" || GetParaNum == "P570")
            {
                VPHPro[rule10count].DCC = GetValue;
                rule10count++;
            }
            return GetValue;
        }

        private void INITBegin(string Method)
        {
            // Prepares for a read: CloseFlag 999 blocks closing, the conversion and both select
            // buttons are disabled and the conversion blink stops, and only the bar of the given
            // method is reset.
            MainPanel.Focus();
            CloseFlag = 999;
            ConversionButton.Enabled = false;
            ConversionButton.BackColor = Color.Transparent;
            timer_ConversionButton.Enabled = false;
            textBox_Process.Text = GetLanguage("Convert_Processtext1");
            VPHParaButton.Enabled = false;
            VPHProButton.Enabled = false;
            this.Refresh();
            if (Method == "Parameter")
            {
                ParameterBar.Value = 0;
                return;
            }
            if (Method == "Program")
            {
                ProgramBar.Value = 0;
            }
        }

        private void ErrorControl()
        {
            // Re-enables the buttons and allows closing with a prompt again; used at the end of
            // both failed and successful reads.
            VPHParaButton.Enabled = true;
            VPHProButton.Enabled = true;
            ConversionButton.Enabled = true;
            CloseFlag = 0;
        }

        private void INITFinish()
        {
            // Clears everything after a conversion ends: both tables are disposed and both paths
            // emptied, so the next conversion needs a fresh parameter file read.
            parameterDataTable.Dispose();
            parameterDataTableVPV.Dispose();
            MainPanel.Focus();
            VPHParaPath.Text = "";
            ParameterBar.Value = 0;
            VPHProPath.Text = "";
            ProgramBar.Value = 0;
            ProResetButton.Enabled = false;
            ConversionButton.Enabled = true;
        }

        /// <summary>
        /// ログファイルの出力
        /// </summary>
        public bool proc_CSV(string flag, string message, string path)
        {
            // Appends to a daily CSV log in ConstCommon.LogDirectry, named from the short date
            // with "/" removed and written as UTF-8 with a byte order mark. Every call writes the
            // version header; "error" adds time and message, "success" adds time, message, both
            // input paths and FileSave.saveFilePath, and any other flag writes only the header. A
            // write failure shows a warning and returns false.
            string date = DateTime.Now.ToShortDateString().Replace("/", "");
            string logPath = ConstCommon.LogDirectry;
            Directory.CreateDirectory(logPath);
            string now = DateTime.Now.ToString();
            try
            {
                string logFileName = "Log_" + date + ".csv";
                logPath = Path.Combine(logPath, logFileName);
                using (StreamWriter writer = new StreamWriter(logPath, true, new UTF8Encoding(true)))
                {
                    Version version = Assembly.GetExecutingAssembly().GetName().Version;
                    writer.Write(string.Format("Para_ConvertTool Ver.{0}.{1}.{2}", version.Major, version.Minor, version.Build));
                    if (flag == "error")
                    {
                        writer.Write(string.Format("Para_ConvertTool Ver.{0}.{1}.{2}", version.Major, version.Minor, version.Build) + " " + now + " " + message + "\r\n\r\n");
                    }
                    else if (flag == "success")
                    {
                        string filePaths = VPHParaPath.Text + "\r\n";
                        if (VPHProPath.Text != "")
                        {
                            filePaths = filePaths + VPHProPath.Text + "\r\n";
                        }
                        writer.Write(string.Format("Para_ConvertTool Ver.{0}.{1}.{2}", version.Major, version.Minor, version.Build) + "\r\n" + now + " " + message + "\r\n" + filePaths + FileSave.saveFilePath + "\r\n\r\n");
                    }
                }
            }
            catch
            {
                MessageBox.Show(this, GetLanguage("Convert_ErrorMessage6"), GetLanguage("Convert_MessageTitle"), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                textBox_Process.Text = textBox_Process.Text + GetLanguage("Convert_Processtext_Success") + "\r\n";
                return false;
            }
            return true;
        }

        /// <summary>
        /// パラメータファイル読込処理
        /// </summary>
        public async Task Parameter(string Method)
        {
            // Reads a parameter file end to end: selection and validation on the UI thread, the
            // rule book on a worker thread, then proc_ruleSwitch. When a program file is already
            // loaded, UnitJudge compares units: result 1 drops the parameter file, result 2 resets
            // the program file. Each failure after selection disposes the tables, clears the path
            // and restores the buttons; success shows the P581 and P804 warnings when raised.
            INITBegin("Parameter");
            if (!proc_paraFileSelect(Method))
            {
                ParameterBar.Value = 0;
                ErrorControl();
                return;
            }
            textBox_Process.Text = GetLanguage("Convert_Processtext2");
            ParameterBar.Value = 50;
            this.Refresh();

            // Only the rule book read leaves the UI thread; the await returns here before
            // proc_ruleSwitch, which shows dialogs.
            bool rulebookread = true;
            await Task.Run(() =>
            {
                rulebookread = proc_SendruleData();
            });
            if (!rulebookread)
            {
                textBox_Process.Text = GetLanguage("Convert_ErrorMessage11");
                parameterDataTable.Dispose();
                parameterDataTableVPV.Dispose();
                VPHParaPath.Text = "";
                ParameterBar.Value = 0;
                ErrorControl();
                return;
            }
            if (!proc_ruleSwitch(fileExt))
            {
                parameterDataTable.Dispose();
                parameterDataTableVPV.Dispose();
                VPHParaPath.Text = "";
                ParameterBar.Value = 0;
                ErrorControl();
                return;
            }
            string exclamationMessage;
            if (VPHProPath.Text != "")
            {
                int unitResult = UnitJudge.unitJudge("para", P161_2, P161_3, ProgramOperation.ProFileSettingUnit, ProgramOperation.ProFileCommandUnit);
                if (unitResult == 1)
                {
                    parameterDataTable.Dispose();
                    parameterDataTableVPV.Dispose();
                    VPHParaPath.Text = "";
                    ParameterBar.Value = 0;
                    ErrorControl();
                    textBox_Process.Text = GetLanguage("Convert_Processtext1");
                    return;
                }
                if (unitResult == 2)
                {
                    ProResetButton.PerformClick();
                    textBox_Process.Text = GetLanguage("Convert_Processtext1");
                    ErrorControl();
                    return;
                }
            }
            exclamationMessage = GetLanguage("Convert_ExclamationMessage");
            if (P581_3Flag)
            {
                exclamationMessage += GetLanguage("Convert_ExclamationMessage_P581");
            }
            if (P804_1Flag)
            {
                exclamationMessage += GetLanguage("Convert_ExclamationMessage_P804");
            }
            // The warning appears only when a flag added text to the base message.
            if (exclamationMessage != GetLanguage("Convert_ExclamationMessage"))
            {
                MessageBox.Show(this, exclamationMessage, GetLanguage("Convert_MessageTitle"), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            }
            ParameterBar.Value = 100;
            textBox_Process.Text = GetLanguage("Convert_Processtext3");
            ErrorControl();
        }

        /// <summary>
        /// プログラムファイル読込処理
        /// </summary>
        private void Program(string Method)
        {
            // Reads a program file through ProgramOperation. When a parameter file is loaded, a
            // UnitJudge result of 2 resets the program file again; on success proPath is shown and
            // the bar filled.
            INITBegin("Program");
            if (!ProgramOperation.proc_proFileSelect(Method))
            {
                textBox_Process.Text = GetLanguage("Convert_Processtext1");
                ErrorControl();
                return;
            }
            textBox_Process.Text = GetLanguage("Convert_Processtext2");
            this.Refresh();
            if (VPHParaPath.Text != "" && UnitJudge.unitJudge("pro", P161_2, P161_3, ProgramOperation.ProFileSettingUnit, ProgramOperation.ProFileCommandUnit) == 2)
            {
                ProResetButton.PerformClick();
                textBox_Process.Text = GetLanguage("Convert_Processtext1");
                ErrorControl();
                return;
            }
            VPHProPath.Text = proPath;
            ProgramBar.Value = 100;
            textBox_Process.Text = GetLanguage("Convert_Processtext4");
            ErrorControl();
        }

        /// <summary>
        /// File drops are refused while the read runs. Afterwards a loaded parameter file starts
        /// the conversion button blinking, and an earlier output re-enables the result button,
        /// blinking again only while that result has not been viewed.
        /// </summary>
        private async void VPHParaButton_Click(object sender, EventArgs e)
        {
            this.AllowDrop = false;
            ConversionResultButton.Enabled = false;
            ConversionResultButton.BackColor = Color.Transparent;
            timer_ResultButton.Enabled = false;
            await Parameter("Dialog");
            if (VPHParaPath.Text != "")
            {
                timer_ConversionButton.Enabled = true;
                textBox_Process.Text = textBox_Process.Text + "\r\n" + GetLanguage("Convert_Processtext5");
            }
            if (VPVParaPath.Text != "")
            {
                ConversionResultButton.Enabled = true;
                if (ConversionResultButtonClick)
                {
                    timer_ResultButton.Enabled = true;
                }
            }
            this.AllowDrop = true;
        }

        /// <summary>
        /// Program-file counterpart; the conversion blink starts only when a parameter file is also
        /// loaded.
        /// </summary>
        private void VPHProButton_Click(object sender, EventArgs e)
        {
            this.AllowDrop = false;
            this.Program("Dialog");
            if (VPHProPath.Text != "")
            {
                ProResetButton.Enabled = true;
            }
            if (VPHParaPath.Text != "")
            {
                timer_ConversionButton.Enabled = true;
                textBox_Process.Text = textBox_Process.Text + "\r\n" + GetLanguage("Convert_Processtext5");
            }
            this.AllowDrop = true;
        }

        /// <summary>
        /// Forgets the program file; it also runs through PerformClick when UnitJudge reports
        /// result 2.
        /// </summary>
        private void ProResetButton_Click(object sender, EventArgs e)
        {
            VPHProPath.Text = "";
            proPath = "";
            ProgramBar.Value = 0;
            textBox_Process.Text = GetLanguage("Convert_Processtext_ProReset");
            ProResetButton.Enabled = false;
            MainPanel.Focus();
            if (VPHParaPath.Text != "")
            {
                timer_ConversionButton.Enabled = true;
                textBox_Process.Text = textBox_Process.Text + "\r\n" + GetLanguage("Convert_Processtext5");
            }
        }

        /// <summary>
        /// Accepts exactly one file; a second one shows an error and stops. An extension containing
        /// "pro" is read as a program file, anything else as a parameter file through
        /// SelectFilePath. The button updates afterwards follow the dialog handlers.
        /// </summary>
        private async void FunctionCall_DragDrop(object sender, DragEventArgs e)
        {
            this.AllowDrop = false;
            int fileCount = 0;
            string dropPath = "";
            foreach (string file in (string[])e.Data.GetData(DataFormats.FileDrop))
            {
                if (fileCount > 0)
                {
                    MessageBox.Show(this, GetLanguage("commonMultiFilesSelectingErrorMessage"), GetLanguage("Convert_MessageTitle"), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    textBox_Process.Text = GetLanguage("commonMultiFilesSelectingErrorMessage");
                    this.AllowDrop = true;
                    return;
                }
                dropPath = file;
                fileCount++;
            }
            if (Path.GetExtension(dropPath).Contains("pro"))
            {
                proPath = dropPath;
                this.Program("Drag");
                if (VPHProPath.Text != "")
                {
                    ProResetButton.Enabled = true;
                }
            }
            else
            {
                ConversionResultButton.Enabled = false;
                ConversionResultButton.BackColor = Color.Transparent;
                timer_ResultButton.Enabled = false;
                SelectFilePath = dropPath;
                await Parameter("Drag");
                if (VPVParaPath.Text != "")
                {
                    ConversionResultButton.Enabled = true;
                    if (ConversionResultButtonClick)
                    {
                        timer_ResultButton.Enabled = true;
                    }
                }
            }
            if (VPHParaPath.Text != "")
            {
                timer_ConversionButton.Enabled = true;
                textBox_Process.Text = textBox_Process.Text + "\r\n" + GetLanguage("Convert_Processtext5");
            }
            this.AllowDrop = true;
        }

        /// <summary>
        /// Only file drops get the copy effect; other data keeps no effect and cannot be dropped.
        /// </summary>
        private void FunctionCall_DragEnter(object sender, DragEventArgs e)
        {
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                e.Effect = DragDropEffects.Copy;
            }
        }

        /// <summary>
        /// Produces the output. Rule7 and the program conversion run before the save dialog; count
        /// and the status text are saved first so a cancelled dialog or a wrong extension can
        /// restore them, letting the next attempt overwrite the P180 entry instead of adding
        /// another. The chosen path must keep the VPV setting file's extension, and CloseFlag 999
        /// blocks closing during the copy. Success shows the output path, blinks the result button
        /// and clears the read state.
        /// </summary>
        private void ConversionButton_Click(object sender, EventArgs e)
        {
            if (VPHParaPath.Text == "")
            {
                MessageBox.Show(this, GetLanguage("Convert_UnsetMessage"), GetLanguage("Convert_MessageTitle"), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return;
            }
            this.AllowDrop = false;
            string processText = textBox_Process.Text;
            int countBackup = count;
            ConversionButton.Enabled = false;
            ConversionButton.BackColor = Color.Transparent;
            timer_ConversionButton.Enabled = false;
            textBox_Process.Text = "";
            this.AllowDrop = false;
            if (Rule7Flag)
            {
                Rule7();
            }
            ProCancelFlag = 0;
            if (VPHProPath.Text != "")
            {
                ProgramOperation.promain();
            }
            else
            {
                Program_VPH.programflag = false;
            }
            // A cancelled program conversion abandons the whole run and clears the read state.
            if (!Program_VPH.programflag && VPHProPath.Text != "" && ProCancelFlag == 1)
            {
                MessageBox.Show(this, GetLanguage("Convert_Processtext_Cancel"), GetLanguage("Convert_MessageTitle"), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                textBox_Process.Text += GetLanguage("Convert_Processtext1");
                INITFinish();
                this.AllowDrop = true;
                return;
            }
            // Default save path is the VPH file's folder and name with the VPV setting file's
            // extension, such as "name.e0pa0" for a setting file ending ".e0pa0".
            string savePath = ResultFileDirectory + "\\" + ResultFileName + Path.GetExtension(VPVPath);
            savePath = VPVoutput.SaveFileSelect(savePath);
            if (savePath != "")
            {
                if (Path.GetExtension(savePath) != Path.GetExtension(VPVPath))
                {
                    MessageBox.Show(this, GetLanguage("commonDialogErrorReadXml"), GetLanguage("Convert_MessageTitle"), MessageBoxButtons.OK, MessageBoxIcon.Hand);
                    textBox_Process.Text = processText;
                    count = countBackup;
                    timer_ConversionButton.Enabled = true;
                    ConversionButton.Enabled = true;
                    this.AllowDrop = true;
                    return;
                }
            }
            else
            {
                textBox_Process.Text = processText;
                count = countBackup;
                timer_ConversionButton.Enabled = true;
                ConversionButton.Enabled = true;
                this.AllowDrop = true;
                return;
            }
            CloseFlag = 999;
            if (!VPVoutput.proc_FileCopy(VPVPath, savePath))
            {
                MessageBox.Show(this, GetLanguage("Convert_ErrorMessage10") + "\r\n" + Path.GetFileName(FileSave.saveFilePath), GetLanguage("Convert_MessageTitle"), MessageBoxButtons.OK, MessageBoxIcon.Hand);
                textBox_Process.Text += GetLanguage("Convert_Processtext1");
                if (FileSave.saveFilePath != "")
                {
                    proc_CSV("error", "出力エラー\r\n" + FileSave.saveFilePath, FileSave.saveFilePath);
                }
                INITFinish();
                this.AllowDrop = true;
                CloseFlag = 0;
                return;
            }
            CloseFlag = 0;
            MessageBox.Show(this, GetLanguage("Convert_Processtext_Success"), GetLanguage("Convert_MessageTitle"), MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            textBox_Process.Text = textBox_Process.Text + GetLanguage("Convert_Processtext_Success") + "\r\n";
            VPVParaPath.Text = FileSave.saveFilePath;
            ConversionResultButton.Enabled = true;
            ConversionResultButton.BackColor = Color.Yellow;
            timer_ResultButton.Enabled = true;
            ConversionResultButtonClick = true;
            this.AllowDrop = true;
            INITFinish();
        }

        /// <summary>
        /// Marks the result as viewed so later reads stop re-blinking, then shows ResultView
        /// modally, or activates it if it is still open.
        /// </summary>
        private void ConversionResultButton_Click(object sender, EventArgs e)
        {
            this.AllowDrop = false;
            timer_ResultButton.Enabled = false;
            ConversionResultButton.BackColor = Color.Transparent;
            ConversionResultButtonClick = false;
            if (ResultView == null || ResultView.IsDisposed)
            {
                ResultView = new ResultView();
                ResultView.ShowDialog(this);
                ResultView.Dispose();
            }
            else
            {
                ResultView.Activate();
            }
            this.AllowDrop = true;
        }

        /// <summary>
        /// CloseFlag 0 asks for confirmation and 999 refuses while work runs; any other value
        /// closes without asking.
        /// </summary>
        private void FunctionCall_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (CloseFlag == 0)
            {
                if (MessageBox.Show(GetLanguage("Convert_CloseMessage"), GetLanguage("Convert_MessageTitle"), MessageBoxButtons.OKCancel, MessageBoxIcon.Question) == DialogResult.Cancel)
                {
                    e.Cancel = true;
                    return;
                }
            }
            else if (CloseFlag == 999)
            {
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Toggles the result button between yellow and transparent on each 800 ms tick set in
        /// InitializeComponent.
        /// </summary>
        private void timer_ResultButton_Tick(object sender, EventArgs e)
        {
            if (ResultButton_Timer)
            {
                ConversionResultButton.BackColor = Color.Yellow;
                ResultButton_Timer = false;
                return;
            }
            ConversionResultButton.BackColor = Color.Transparent;
            ResultButton_Timer = true;
        }

        /// <summary>
        /// Same blink for the conversion button, driven by timer_ConversionButton.
        /// </summary>
        private void timer_ConversionButton_Tick(object sender, EventArgs e)
        {
            if (ConversionButton_Timer)
            {
                ConversionButton.BackColor = Color.Yellow;
                ConversionButton_Timer = false;
                return;
            }
            ConversionButton.BackColor = Color.Transparent;
            ConversionButton_Timer = true;
        }

        /// <summary>
        /// Opens help in the language held by LanguageValue with the main-form keyword.
        /// </summary>
        private void helpMenuItem_Click(object sender, EventArgs e)
        {
            HelpControl.ShowHelp(LanguageValue, GetLanguage("Convert_MainHelpKeyWord"));
        }

        /// <summary>
        /// Shows the version window inside Task.Run without an owner window; when one is still open
        /// it is activated instead of opening another.
        /// </summary>
        public async void versionMenuItem_Click(object sender, EventArgs e)
        {
            await Task.Run(() =>
            {
                if (VersionMenu == null || VersionMenu.IsDisposed)
                {
                    VersionMenu = new VersionMenu();
                    VersionMenu.ShowDialog();
                    VersionMenu.Dispose();
                    return;
                }
                VersionMenu.Activate();
            });
        }

        /// <summary>
        /// KeyPreview is on, so F1 reaches the form from any focused control; masking with KeyCode
        /// drops modifiers, so Shift+F1 opens help too.
        /// </summary>
        private void FunctionCall_KeyDown(object sender, KeyEventArgs e)
        {
            if ((e.KeyData & Keys.KeyCode) == Keys.F1)
            {
                HelpControl.ShowHelp(LanguageValue, GetLanguage("Convert_MainHelpKeyWord"));
            }
        }
    }
}
