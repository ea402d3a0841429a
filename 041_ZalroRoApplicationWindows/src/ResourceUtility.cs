/*
 * Maps between file extensions and the file kinds, device series and functions they stand for,
 * using a table read once from a settings file when the class is first used. The static
 * constructor fills five shared lists from the "device_serieses" elements of that file: one list
 * for each series name ALL, VC2, VPS and VPH, plus one list holding the entries of every series.
 * GetFileName and GetExtension go from a requested kind to an extension. Before matching, they
 * resolve an "AUTO" model type and function through the global variable set, and the
 * auto-parameter file type through the USB extension board. GetSeries, GetFileKind and
 * GetFileKindOld go the other way, and CheckExtension and IsOverwriteEnable combine them to decide
 * whether an extension fits what a caller asks for. The lists are filled only by the static
 * constructor and are not reloaded after that.
 */
using System;
using System.Collections.Generic;
using ZalroRo.DataEditingSoftware.WindowSettings;
using System.Windows;
using ZalroRo.Application.Data;
using System.Reflection;
using System.Xml;
using System.IO;
using ZalroRo.Common.Xml;
using ZalroRo.Application.Usb;
using ZalroRo.Common.Controls;
using ZalroRo.Common.Utility;
using ZalroRo.Application.Xml;

namespace ZalroRo.Application.Windows
{
    /// <summary>
    /// All members are static and share the lists filled by the static constructor. The field
    /// initializers, including the global variable set and the empty lists, run before that
    /// constructor body, so ReadExtensionTable can already use them.
    /// </summary>
    public static class ResourceUtility
    {
        #region グループルール（定数）
        /// <summary>
        /// Resolved once at type initialization from the location of the assembly running this
        /// code. Unlike the relative paths below, it does not depend on the process's current
        /// directory.
        /// </summary>
        public static readonly string ASSEMBLY_DIRECTORY = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);

        /// <summary>
        /// リソースが格納されているディレクトリパス
        /// </summary>
        public static readonly string FILE_DIRECTORY = @".\Resources\";

        /// <summary>
        /// ディスプレイ情報ファイルが格納されているディレクトリパス
        /// </summary>
        public static readonly string VISIBILITY_DIRECTORY = @".\Visibilities\";

        /// <summary>
        /// 言語ファイル
        /// </summary>
        public static readonly string LANGUAGE_FILE;

        /// <summary>
        /// ヘルプ HTMLファイルが格納されているディレクトリパス
        /// </summary>
        public static readonly string DETAIL_HTMLS_PATH = FILE_DIRECTORY + @"ParameterDetails\";

        /// <summary>
        /// ヘルプ HTMLファイル拡張子
        /// </summary>
        public static readonly string DETAIL_HTML_EXT = @".html";

        #endregion

        #region 拡張子管理 

        /// <summary>
        /// グローバル変数管理クラスのインスタンスです。
        /// </summary>
        public static GlobalVariableSet global = GlobalVariableSet.Instance;

        /// <summary>
        /// 拡張子判定用テーブル
        /// </summary>
        private static List<ExtensionTableData> extensionTableCom = new List<ExtensionTableData>();

        /// <summary>
        /// 拡張子判定用テーブル
        /// </summary>
        private static List<ExtensionTableData> extensionTableVC2 = new List<ExtensionTableData>();

        /// <summary>
        /// 拡張子判定用テーブル
        /// </summary>
        private static List<ExtensionTableData> extensionTableVPS = new List<ExtensionTableData>();

        /// <summary>
        /// 拡張子判定用テーブル
        /// </summary>
        private static List<ExtensionTableData> extensionTableVPH = new List<ExtensionTableData>();

        /// <summary>
        /// 拡張子判定用テーブル
        /// </summary>
        private static List<ExtensionTableData> extensionTableALL = new List<ExtensionTableData>();

        /// <summary>
        /// モデル名
        /// </summary>
        public enum ModelType
        {
            /// <summary>
            /// The member names, not their numbers, are what matter here. ReadExtensionTable,
            /// GetExtension, GetExtensionOld and GetExtensionTableData compare strings with
            /// ModelType.X.ToString(), so renaming ALL, VC2, VPS or VPH changes which series name
            /// in the settings file, or which model string, selects a table.
            /// </summary>
            ALL,
            VC2,
            VPS,
            VPH,
            AutoModelType,
            Unknown,
        }

        /// <summary>
        /// ファイル名
        /// </summary>
        public enum FileName
        {
            /// <summary>
            /// GetFileName turns these into the base names "default", "settings" and "visibility".
            /// Any other member, including Unknown, becomes "unknown".
            /// </summary>
            Default,
            Setting,
            Visibility,
            Unknown,
        }

        /// <summary>
        /// ファイル種類
        /// </summary>
        public enum FileType
        {
            /// <summary>
            /// ConvFileType maps a Type string from the settings table back to a member by exact
            /// name, so each member name must match the type text used in the settings file. The
            /// STD, DAT, GUI and VIS prefixes are what the TYPE_ substring filters in GetFileKind
            /// and GetExtensionOld test against.
            /// </summary>
            GUI_Splash,                                           // スプラッシュ画面
            GUI_MainToolBar,                                      // メインメニューツールバー
            GUI_SelectDeviceMotor,                                // 機器・モータ機種選択
            GUI_EditParameter,                                    // パラメータ編集
            GUI_EditM3Parameter,                                  // 機能拡張パラメータ編集
            GUI_EditProgram,                                      // プログラム編集
            GUI_EditIndirectData,                                 // 間接データ編集
            GUI_EditFreeformCurvePattern,                         // フリーフォームカーブパターン作成
            GUI_DataTable,                                        // データ参照
            GUI_StateDisplay,                                     // 状態表示
            // ※VS2017対応
            // 状態表示（拡張機能）画面クラスの下記の用途は表示用、拡張機能、	VL/VH状態表示で利用しておりますが、これらクラスはそのままで、VL/VH表示用には「GUI_StateDisplay_VPS」を新規追加
            // とします。
            //　・表示用：例	 　 SummaryX.xaml.cs
            // ・拡張機能：例  SummaryXEx.xaml.cs
            // ・VL/VH表示用:例	 SummaryXLH.xaml.cs
            GUI_StateDisplayEx,                                   // 状態表示（拡張機能）
            GUI_StateDisplay_VPS_A,                               // 状態表示（VLサマリ）※VS2017対応：VPS状態表示Aを追加
            GUI_StateDisplay_VPS_B,                               // 状態表示（VL速度制御信号１）
            GUI_StateDisplay_VPS_C,                               // 状態表示（VL速度制御信号２）
            GUI_StateDisplay_VPS_D,                               // 状態表示（位置／パラメータ編集情報）
            GUI_StateDisplay_VPS_E,                               // 状態表示（VL被観測指令・VH被観測指令）
            GUI_StateDisplay_VPS_F,                               // 状態表示（VHプリリード量／VLトルク制限）
            GUI_StateDisplay_VPS_G,                               // 状態表示（VH状態モニタ）
            GUI_IOSignalStateDisplay,                             // I/O 信号マニュアルモニタ
            GUI_DeviceMonitor,                                    // デバイスモニタ
            GUI_Oscilloscope,                                     // 機能 オシロスコープ
            GUI_OscPosTest,                                       // 機能（オシロスコープ：位置決めテスト）
            GUI_ObdeLorTop,                                         // NiEAT画面
            GUI_FrequencySpectrum,                                // 機能 周波数スペクトル
            GUI_FrequencyResponse,                                // 機能 周波数応答
            GUI_AutoFrequencyResponse,                            // 自動周波数応答解析
            GUI_SelfDiagnosis,                                    // セルフ診断
            GUI_SelfDiagnosis_A,                                  // セルフ診断（マルチチャート）
            GUI_SelfDiagnosis_B,                                  // セルフ診断（ロングテスト）
            GUI_SelfDiagnosis_C,                                  // セルフ診断（トルクノッチ）
            GUI_SelfDiagnosis_D,                                  // セルフ診断（摩擦推定）
            GUI_SelfDiagnosis_E,                                  // セルフ診断（機械共振サーチ）
            GUI_SelfDiagnosis_F,                                  // セルフ診断（出力オフセット　調整）
            GUI_SelfDiagnosis_G,                                  // セルフ診断（軸補正チューニング）
            GUI_AutoTuningLevelSetting,                           // オートチューニングレベル設定
            GUI_RealTimeGainControl,                              // オートゲイン調整
            GUI_AutoNotchFilter,                                  // オートノッチフィルタ
            GUI_AutomaticResponseAdjustment,                      // 応答性調整チューニング
            GUI_AutoTuning,                                       // オートチューニング
            GUI_AutoAdjustment,                                   // オート調整機能
            GUI_AccelAndDecelTimeSetting,                         // 加減速時間最適設定
            GUI_PositioningTest,                                  // 位置決めテスト
            GUI_RemoteOperation,                                  // リモート操作
            GUI_CompareData,                                      // データ比較
            GUI_Version,                                          // バージョン情報
            GUI_OptionSetting,                                    // オプション設定
            GUI_Print,                                            // 印刷
            GUI_SelectMotorEncoder,                               // モータ選択＆エンコーダ確認
            GUI_EditAbsolutePositionCorrectData,                  // 多回転テーブル設定
            GUI_FileOpenWizard,                                   // ファイルオープンウィザード
            GUI_UserParameter,                                    // ユーザーパラメータ
            GUI_UnitAndElectronicGear,                            // 単位と電子ギア設定機能
            GUI_FunctionalModeSwitching,                          // 機能モード切換機能
            STD_DeviceInformation,                                // 機器情報
            STD_MotorInformation,                                 // モータ情報
            STD_DeviceInformationLoadDeviceInformation,           // 機器情報 ロード機器情報
            STD_Parameter,                                        // パラメータ
            STD_RotationMotorParameter,                           // 回転モータ　パラメータ
            STD_TDiskMotorParameter,                              // T-DiSCモータ　パラメータ
            STD_TLinearMotorParameter,                            // T-LiNKモータ　パラメータ
            STD_ServoCompassParameter,                            // SERVO COMPASS　パラメータ
            STD_MECHATROLINK3Parameter,                           // MECHATROLINK-III通信パラメータ
            STD_M3Parameter,                                      // 機能拡張パラメータ
            STD_RotationMotorM3Parameter,                         // 回転モータ　機能拡張パラメータ
            STD_TDiskMotorM3Parameter,                            // T-DiSCモータ　機能拡張パラメータ
            STD_TLinearMotorM3Parameter,                          // T-LiNKモータ　機能拡張パラメータ
            STD_ServoCompassM3Parameter,                          // SERVO COMPASS　機能拡張パラメータ
            STD_MotorAParameter,                                  // モータAパラメータ
            STD_MotorBParameter,                                  // モータBパラメータ
            STD_MotorCParameter,                                  // モータCパラメータ
            STD_MotorDParameter,                                  // モータDパラメータ
            STD_MotorEParameter,                                  // モータEパラメータ
            STD_MotorFParameter,                                  // モータFパラメータ
            STD_MotorGParameter,                                  // モータGパラメータ
            STD_Program,                                          // プログラム
            STD_IndirectData,                                     // 間接データ
            STD_AlarmWarningList,                                 // アラーム／ワーニング一覧
            STD_SoftwareRule,                                     // ソフトウェア規約
            STD_VCtoVC2Convert,                                   // Verstep Compact データ 変換
            STD_AutoParameter,                                    // パラメータ自動入力
            STD_AbsolutePositionCorrectData,                      // 多回転テーブルデータ
            STD_AbsolutePositionCorrectDataCreate,                // 多回転テーブルデータのみCreate
            STD_Encoder1Information,                              // エンコーダ1情報：外部ユニット種別, 外部ユニット有無、分解能、CMP信号有無
            STD_Encoder2Information,                              // エンコーダ2情報：エンコーダ出力パルス
            STD_PoleSensorInformation,                            // リニアセンサ情報：磁極間距離、磁極数、保持時間
            STD_DataCopy,                                         // データコピー
            DAT_Parameter,                                        // パラメータ
            DAT_RotationMotorParameter,                           // パラメータ回転モータ用
            DAT_TDiskMotorParameter,                              // パラメータT-DiSCモータ用
            DAT_TLinearMotorParameter,                            // パラメータT-LiNKモータ用
            DAT_ServoCompassParameter,                            // パラメータSERVO COMPASS用
            DAT_MECHATROLINK3Parameter,                           // MECHATROLINK-III通信パラメータ
            DAT_M3Parameter,                                      // 機能拡張パラメータ
            DAT_RotationMotorM3Parameter,                         // 機能拡張パラメータ回転モータ用
            DAT_TDiskMotorM3Parameter,                            // 機能拡張パラメータT-DiSCモータ用
            DAT_TLinearMotorM3Parameter,                          // 機能拡張パラメータT-LiNKモータ用
            DAT_ServoCompassM3Parameter,                          // 機能拡張パラメータSERVO COMPASS用
            DAT_MotorAParameter,                                  // モータAパラメータ
            DAT_MotorBParameter,                                  // モータBパラメータ
            DAT_MotorCParameter,                                  // モータCパラメータ
            DAT_MotorDParameter,                                  // モータDパラメータ
            DAT_MotorEParameter,                                  // モータEパラメータ
            DAT_MotorFParameter,                                  // モータFパラメータ
            DAT_MotorGParameter,                                  // モータGパラメータ
            DAT_Program,                                          // プログラム
            DAT_IndirectData,                                     // 間接データ
            DAT_FreeformCurvePattern,                             // フリーフォームカーブパターン
            DAT_Oscilloscope,                                     // 機能オシロスコープ
            DAT_FrequencySpectrum,                                // 機能周波数スペクトル
            DAT_FrequencyResponse,                                // 機能周波数応答
            DAT_EntirelyBackupData,                               // 全データ
            DAT_CompareData,                                      // 機能データ比較
            DAT_OscilloscopeLog,                                  // 機能オシロスコープ
            DAT_ParameterCsv,                                     // パラメータCSV
            DAT_OscilloscopeCsv,                                  // 波形データCSV
            DAT_FrequencyResponseCsv,                             // 周波数応答解析データCSV
            DAT_AutoParameter,                                    // パラメータ自動入力用
            DAT_AbsolutePositionCorrectData,                      // 多回転テーブルデータ(VS2017対応で恒久対応として、正統なテーブルデータXXopの対応を行っている。)
            DAT_AbsolutePositionCorrectDataCSV,                   // 多回転テーブルデータCSV
            DAT_UserParameterData,                                // ユーザーパラメータデータ
            DAT_UserParameterDataCSV,                             // ユーザーパラメータデータCSV
            DAT_RENISHAWDistanceData,                             // RENISHAW補正データ
            DAT_AbsolutePositionCorrectDataOld,                   // 多回転テーブルデータ(恒久対応前の多回転テーブル。XXfbファイル形式)
            DAT_TauDISCCorrectData,                               // Tau-DiSCデータ。誤差補正値とCALC値を含む
            DAT_Parameter_Special,                                // ロックプログラム対象機種パラメータ
            VIS_Splash,                                           // スプラッシュ画面
            VIS_MainToolBar,                                      // メインメニューツールバー
            VIS_SelectDeviceMotor,                                // 機器・モータ機種選択
            VIS_EditParameter,                                    // パラメータ編集
            VIS_EditProgram,                                      // プログラム編集
            VIS_EditIndirectData,                                 // 間接データ編集
            VIS_EditFreeformCurvePattern,                         // フリーフォームカーブパターン作成
            VIS_DataTable,                                        // データ参照
            VIS_StateDisplay,                                     // 状態表示
            VIS_IOSignalStateDisplay,                             // I/O 信号マニュアルモニタ
            VIS_DeviceMonitor,                                    // デバイスモニタ
            VIS_Oscilloscope,                                     // 機能 オシロスコープ
            VIS_OscPosTest,                                       // 機能（オシロスコープ：位置決めテスト）
            VIS_ObdeLorTop,                                         // NiEAT画面
            VIS_FrequencySpectrum,                                // 機能 周波数スペクトル
            VIS_FrequencyResponse,                                // 機能 周波数応答
            VIS_SelfDiagnosis,                                    // セルフ診断
            VIS_AutoTuningLevelSetting,                           // オートチューニングレベル設定
            VIS_RealTimeGainControl,                              // オートゲイン調整
            VIS_AutoNotchFilter,                                  // オートノッチフィルタ
            VIS_AutomaticResponseAdjustment,                      // 応答性調整チューニング
            VIS_AutoTuning,                                       // オートチューニング
            VIS_AutoAdjustment,                                   // オート調整機能
            VIS_AccelAndDecelTimeSetting,                         // 加減速時間最適設定
            VIS_PositioningTest,                                  // 位置決めテスト
            VIS_RemoteOperation,                                  // リモート操作
            VIS_CompareData,                                      // データ比較
            VIS_Version,                                          // バージョン情報
            VIS_OptionSetting,                                    // オプション設定
            VIS_Print,                                            // 印刷
            VIS_SelectMenu,                                       // 検索
            VIS_SelectMotorEncoder,                               // モータ選択＆エンコーダ確認
            VIS_EditAbsolutePositionCorrectData,                  // 多回転テーブル設定
            VIS_FileOpenWizard,                                   // ファイルオープンウィザード
            VIS_UserParameter,                                    // ユーザーパラメータ
            /// <summary>
            /// AutoParameter and VPS_AutoParameter carry none of the four prefixes, so a type
            /// filter such as TYPE_DAT never selects a table entry whose type is one of these
            /// names.
            /// </summary>
            AutoParameter,                                        // パラメータ自動入力
            VPS_AutoParameter,                                    // パラメータ自動入力VPS
            VIS_ElectronicGear,                                   // 単位と電子ギア設定機能
            VIS_FunctionalModeSwitching,                          // 機能モード切換機能
            /// <summary>
            /// Unknown is the fallback that ConvFileType returns when no name matches, and the
            /// starting value in AutoParameterFileType. Members listed after it still convert by
            /// name like all the others.
            /// </summary>
            Unknown,
            GUI_SimModeSwitching,                                 // シミュレーションモード切換
            VIS_SimModeSwitching,                                 // シミュレーションモード切換
        }

        /// <summary>
        /// 機能
        /// </summary>
        public enum Function
        {
            /// <summary>
            /// ConvFunctionString turns ALL and AutoFunction into "ALL" and "AUTO", Unknown into an
            /// empty string, and every other member into its own name. The resulting text is what
            /// gets compared with the Function text of table entries.
            /// </summary>
            ALL,
            AutoFunction,                       // 自動選択（収集モニタ専用）
            ABS_ROT,                            // アブソABS回転モータ
            ABS_TDISC,                          // アブソリニアT-DiSC
            ABS_TLINER,                         // アブソリニアT-LiNK
            Unknown,
        }

        #region readonly変数は定数として扱う
        /// <summary>
        /// Declares Shift JIS encoding, so text written after this header has to use that encoding
        /// for the declaration to hold.
        /// </summary>
        public static readonly string XML_HEADER = @"<?xml version=""1.0"" encoding=""SJIS""?>" ;
        public static readonly string BLANK = "";
        public static readonly string DASH = "-";
        public static readonly string COMMA = ",";
        public static readonly string PERIOD = "..";
        public static readonly string TAB = "\t";
        public static readonly string CR = "\r";
        /// <summary>
        /// Passing exactly "AUTO" as a model type or function makes GetExtension replace it with
        /// the value stored in the global variable set. Any other text, even the same word in a
        /// different case, is used as given.
        /// </summary>
        public static readonly string MODEL_TYPE_AUTO = "AUTO";
        public static readonly string MODEL_TYPE_ALL = "ALL";
        public static readonly string FUNCTION_AUTO = "AUTO";
        /// <summary>
        /// FUNCTION_ALL and MOTORCLS_ALL are the defaults GetFileKind reports when nothing matches.
        /// "ALL" as a requested function lets CheckExtension accept a file of any function.
        /// </summary>
        public static readonly string FUNCTION_ALL = "ALL";
        public static readonly string MOTORCLS_ALL = "ALL";
        public static readonly string MOTOR_CLASSIFICATION_ENG_DISC = "DISC";
        public static readonly string MOTOR_CLASSIFICATION_ENG_LINEAR = "LINER";
        /// <summary>
        /// These prefixes are used as substring filters on table entry types; for example TYPE_DAT
        /// accepts "DAT_Parameter" and "DAT_OscilloscopeCsv" but not "STD_Parameter".
        /// </summary>
        public static readonly string TYPE_STD = "STD";
        public static readonly string TYPE_DAT = "DAT";
        public static readonly string TYPE_GUI = "GUI";
        public static readonly string TYPE_VIS = "VIS";
        #endregion readonly変数は定数として扱う

        /// <summary>
        /// コンストラクタ
        /// </summary>
        static ResourceUtility()
        {
            // Runs once, before the first access to any static member. Every lookup method
            // therefore sees the lists already filled, or empty if the settings file was absent.
            ReadExtensionTable();
        }

        /// <summary>
        /// 拡張子判定用テーブルを読み込みます。
        /// </summary>
        private static void ReadExtensionTable()
        {
            // Clearing first means a second run rebuilds the lists from the current file instead
            // of appending duplicates.
            extensionTableCom.Clear();
            extensionTableVC2.Clear();
            extensionTableVPS.Clear();
            extensionTableVPH.Clear();
            extensionTableALL.Clear();

            // The settings file sits in the common data folder given by the global variable set.
            // When it does not exist the method returns with all five lists empty. After that,
            // GetExtension returns only the suffix, GetFileKind and GetSeries find nothing, and
            // GetExtensionTableData returns Find's default.
            string usrDocument = GlobalVariableSet.getCommonDataRelativePath();
            string settinsFileName = Path.Combine(usrDocument, "settings.xxext");
            if (!File.Exists(settinsFileName)) return;

            // Every element named device_serieses is visited wherever it sits in the document, in
            // document order. That order decides which entry the first-match lookups in this class
            // return.
            XmlDocument document = XmlDocuments.GetXmlDocument(settinsFileName);
            foreach (XmlNode nodeSetting in document.GetElementsByTagName("device_serieses"))
            {
                // GetElementsByTagName already returns only elements of this name, so this test
                // passes for each node the loop sees.
                if (nodeSetting.Name != "device_serieses") continue;
                XmlNodeList nodeSubSettings = nodeSetting.ChildNodes;
                // Only the attribute called name is used. Its value goes through
                // getTranslatedValue and is compared with the four series names, so a
                // device_serieses element whose name matches none of them adds nothing.
                foreach (XmlAttribute attributeSub in nodeSetting.Attributes)
                {
                    if (attributeSub.Name != "name") continue;
                    string value = LanguageXmlSettings.getTranslatedValue(attributeSub);
                    // Entries of the ALL series go into extensionTableCom and into the combined
                    // extensionTableALL. The lookup methods also use extensionTableCom as the
                    // fallback for any model string they do not recognise.
                    if( value == ModelType.ALL.ToString())
                    {

                        foreach (XmlNode nodeSubSetting in nodeSubSettings)
                        {
                            if (nodeSubSetting.Name != "files") continue;
                            // Each child element named files becomes one ExtensionTableData entry,
                            // and other children are skipped. The entry is added both to the
                            // series list and to extensionTableALL.
                            ExtensionTableData data = new ExtensionTableData(nodeSubSetting);
                            extensionTableCom.Add(data);
                            extensionTableALL.Add(data);
                        }
                    }
                    // Several device_serieses elements with the same name add to the same list
                    // rather than replacing it.
                    if (value == ModelType.VC2.ToString())
                    {

                        foreach (XmlNode nodeSubSetting in nodeSubSettings)
                        {
                            if (nodeSubSetting.Name != "files") continue;
                            ExtensionTableData data = new ExtensionTableData(nodeSubSetting);
                            extensionTableVC2.Add(data);
                            extensionTableALL.Add(data);
                        }
                    }
                    if (value == ModelType.VPS.ToString())
                    {
                        foreach (XmlNode nodeSubSetting in nodeSubSettings)
                        {
                            if (nodeSubSetting.Name != "files") continue;
                            ExtensionTableData data = new ExtensionTableData(nodeSubSetting);
                            extensionTableVPS.Add(data);
                            extensionTableALL.Add(data);
                        }
                    }
                    if (value == ModelType.VPH.ToString())
                    {
                        foreach (XmlNode nodeSubSetting in nodeSubSettings)
                        {
                            if (nodeSubSetting.Name != "files") continue;
                            ExtensionTableData data = new ExtensionTableData(nodeSubSetting);
                            extensionTableVPH.Add(data);
                            extensionTableALL.Add(data);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// ファイル名を取得します。
        /// </summary>
        /// <param name="fileName"></param>
        /// <param name="modelTypeStr"></param>
        /// <param name="function"></param>
        /// <param name="fileType"></param>
        /// <param name="suffix"></param>
        /// <returns></returns>
        public static string GetFileName(FileName fileName, string modelTypeStr, string function, FileType fileType, string classification, string suffix = "", bool exBoardFlg=true)
        {
            // Builds "<base>.<extension>", with the base taken from the FileName member and the
            // extension from GetExtension, all other arguments passed through. For example,
            // FileName.Setting with a resolved extension "abc" gives "settings.abc". If no table
            // entry matches and the suffix is empty, the extension is empty and the result is
            // "settings.".
            string strFileName = string.Empty;
            switch (fileName)
            {
                case FileName.Default:
                    strFileName = "default";
                    break;
                case FileName.Setting:
                    strFileName = "settings";
                    break;
                case FileName.Visibility:
                    strFileName = "visibility";
                    break;
                default:
                    strFileName = "unknown";
                    break;
            }
            return string.Format("{0}.{1}", strFileName, GetExtension(modelTypeStr, function, fileType, classification,suffix, exBoardFlg));
        }
        
        /// <summary>
        /// 拡張子を取得します。
        /// </summary>
        /// <param name="modelTypeStr"></param>
        /// <param name="function"></param>
        /// <param name="fileType"></param>
        /// <param name="suffix"></param>
        /// <returns></returns>
        static public string GetExtension(string modelTypeStr, string function, FileType fileType, string classification, string suffix, bool exBoardFlg=true)
        {
            // Finds the extension for a requested model type, function, file type and
            // classification, then appends the suffix.
            string extension = "";
            // デフォルトを設定
            string funcStr = function;
            string typeStr = fileType.ToString();
            // Each request argument is resolved before matching. An "AUTO" model type or function
            // is taken from the global variable set when a string value is stored there.
            // STD_AutoParameter or DAT_AutoParameter becomes a plain or M3 parameter type
            // depending on the extension board.
            string modelTypeStrV = AutoModelType(modelTypeStr);
            funcStr = AutoFunction(function);
            typeStr = AutoParameterFileType(fileType,exBoardFlg).ToString();
            // Any model string other than VC2, VPS or VPH, including an unresolved "AUTO" or an
            // empty string, falls back to the ALL series list.
            List<ExtensionTableData> extensionTableTgt = extensionTableCom;
            if (modelTypeStrV == ModelType.ALL.ToString()) extensionTableTgt = extensionTableCom;
            if (modelTypeStrV == ModelType.VC2.ToString()) extensionTableTgt = extensionTableVC2;
            if (modelTypeStrV == ModelType.VPS.ToString()) extensionTableTgt = extensionTableVPS;
            if (modelTypeStrV == ModelType.VPH.ToString()) extensionTableTgt = extensionTableVPH;
            // The loop has no break, so when several entries share function, type and
            // classification, the last one in settings-file order wins. With no match the
            // extension stays empty.
            foreach (ExtensionTableData ed in extensionTableTgt)
            {
                // Both comparisons are exact and case-sensitive against the entry's Function and
                // Type text. typeStr is an enum member name such as DAT_Parameter.
                if((funcStr == ed.Function) && (typeStr == ed.Type)) 
                {
                    // IsClassification decides whether the entry applies to the given
                    // classification; its rule lives in ExtensionTableData.
                    if(ed.IsClassification(classification))
                    {
                        extension = ed.ExtensionDes;
                    }
                }
            }
            // The suffix is appended as is, without a separator, and a null or empty suffix leaves
            // the extension unchanged. A suffix starting with an underscore is cut off again by
            // ConvertToExtKey on lookup; for example "abc" with suffix "_2" gives "abc_2", which
            // is looked up as "abc".
            if (suffix != null && suffix != string.Empty)
            {
                extension += suffix;
            }
            return extension;
        }

        /// <summary>
        /// Returns the old extensions of the first data-file entry in the chosen series whose
        /// current extension equals newExtension, or an empty list when none does. No "AUTO"
        /// resolution is done here. newExtension is compared as given, so it must be passed without
        /// a leading dot or an underscore part.
        /// </summary>
        static public List<string> GetExtensionOld(string modelTypeStr, string newExtension)
        {
            List<string> ret = new List<string>();
            List<ExtensionTableData> extensionTableTgt = extensionTableCom;
            if (modelTypeStr == ModelType.ALL.ToString()) extensionTableTgt = extensionTableCom;
            if (modelTypeStr == ModelType.VC2.ToString()) extensionTableTgt = extensionTableVC2;
            if (modelTypeStr == ModelType.VPS.ToString()) extensionTableTgt = extensionTableVPS;
            if (modelTypeStr == ModelType.VPH.ToString()) extensionTableTgt = extensionTableVPH;
            foreach (ExtensionTableData ed in extensionTableTgt)
            {
                string typeStr = ed.Type;
                // Any type text containing DAT passes, such as the DAT_ names of FileType.
                if ((typeStr.IndexOf(TYPE_DAT) >= 0) && (newExtension == ed.ExtensionDes))
                {
                    // Callers receive the entry's ExtensionOld list itself.
                    ret = ed.ExtensionOld;
                    break;
                }
            }
            return ret;
        }

        /// <summary>
        /// GetExtensionOld for entries whose type contains the given type (TYPE_STD, TYPE_DAT ...).
        /// </summary>
        static public List<string> GetExtensionOld(string modelTypeStr, string type, string newExtension)
        {
            // Same search as the two-argument overload, but the caller supplies the type filter,
            // for example TYPE_STD to look among STD entries. Model strings other than VC2, VPS
            // and VPH use the ALL series list.
            List<string> ret = new List<string>();
            List<ExtensionTableData> extensionTableTgt = extensionTableCom;
            if (modelTypeStr == ModelType.VC2.ToString()) extensionTableTgt = extensionTableVC2;
            if (modelTypeStr == ModelType.VPS.ToString()) extensionTableTgt = extensionTableVPS;
            if (modelTypeStr == ModelType.VPH.ToString()) extensionTableTgt = extensionTableVPH;
            foreach (ExtensionTableData ed in extensionTableTgt)
            {
                // An empty type matches every entry, because IndexOf of an empty string returns 0.
                if ((ed.Type.IndexOf(type) >= 0) && (newExtension == ed.ExtensionDes))
                {
                    ret = ed.ExtensionOld;
                    break;
                }
            }
            return ret;
        }

        /// <summary>
        /// Returns the global MODEL_TYPE value in place of "AUTO" only when the key exists and
        /// holds a string. Otherwise the input comes back unchanged, so an unresolved "AUTO" ends
        /// up selecting the ALL series list in GetExtension.
        /// </summary>
        static private string AutoModelType(string modelTypeStr)
        {
            string mdlType = modelTypeStr;
            if ((modelTypeStr == MODEL_TYPE_AUTO) && global.Contains(GlobalVariableSet.GlobalKeys.MODEL_TYPE) && (global.GetValueType(GlobalVariableSet.GlobalKeys.MODEL_TYPE) == typeof(string)))
                mdlType = global.GetValue(GlobalVariableSet.GlobalKeys.MODEL_TYPE) as string;
            return mdlType;
        }

        /// <summary>
        /// Only STD_AutoParameter and DAT_AutoParameter are rewritten, and every other file type
        /// returns unchanged. The STD or DAT side of the input is kept: STD_AutoParameter gives
        /// STD_Parameter or STD_M3Parameter, and DAT_AutoParameter gives DAT_Parameter or
        /// DAT_M3Parameter.
        /// </summary>
        public static FileType AutoParameterFileType(FileType inFileType, bool exBordFlg = true) 
        {
            FileType fType = FileType.Unknown;
            switch (inFileType)
            {
                case FileType.STD_AutoParameter:
                case FileType.DAT_AutoParameter:
                    // With exBordFlg set, the connected extension board is queried over USB. With
                    // it cleared, the plain parameter type is chosen without contacting the
                    // device.
                    if (exBordFlg)
                    {
                        Usb.Usb usb = Usb.Usb.GetUsbObjet();
                        Usb.Usb.ExtensionBordTypes type = Usb.Usb.ExtensionBordTypes.ExtensionBordTypeNone;
                        try
                        {
                            // Any exception from the query leaves the board type at
                            // ExtensionBordTypeNone. A failed query therefore falls back to the
                            // plain parameter type instead of propagating.
                            type = usb.ExtensionBordType();
                        }
                        catch (Usb.UsbException)
                        {
                            type = Usb.Usb.ExtensionBordTypes.ExtensionBordTypeNone;
                        }
                        catch (Exception)
                        {
                        }
                        
                        // Only ExtensionBordTypeNext selects the M3 parameter types; every other
                        // board type, including None, selects the plain ones.
                        if (type == Usb.Usb.ExtensionBordTypes.ExtensionBordTypeNext)
                        {
                            if(inFileType == FileType.STD_AutoParameter)
                            fType = FileType.STD_M3Parameter;
                            else
                                fType = FileType.DAT_M3Parameter;
                        }
                        else
                        {
                            if (inFileType == FileType.STD_AutoParameter)
                                fType = FileType.STD_Parameter;
                            else
                                fType = FileType.DAT_Parameter;
                        }
                    }
                    else
                    {
                        if (inFileType == FileType.STD_AutoParameter)
                            fType = FileType.STD_Parameter;
                        else
                            fType = FileType.DAT_Parameter;
                    } 
                    return fType;
                default:
                    break;
            }
            // Reached only for file types other than the two auto-parameter types, which return
            // from inside the switch.
            fType = inFileType;
            return fType;
        }


        /// <summary>
        /// Mirrors AutoModelType for the function: "AUTO" becomes the global FUNCTION value when it
        /// is stored as a string, and otherwise the input is returned as is.
        /// </summary>
        static private string AutoFunction( string functionStr)
        {
            string func = functionStr ;
            if( (func == FUNCTION_AUTO) && global.Contains(GlobalVariableSet.GlobalKeys.FUNCTION) && (global.GetValueType(GlobalVariableSet.GlobalKeys.FUNCTION)==typeof(string)) )
                func = global.GetValue(GlobalVariableSet.GlobalKeys.FUNCTION) as string;
            return func;
        }

        #region ファイルの拡張子から諸情報の取得
        /// <summary>
        /// オシロファイル、パラメータファイル等ファイルの拡張子から、そのファイルの種別、機能、制御対象名称を取得する。
        /// ただし、機能の判別については、VS2017マイグレーション新バージョン対応流用。従来、rot,t-discの識別をExtension判別で出力していたが、VLとVHで同一の拡張子を利用するので、Extensionからの判別が不可能となっているため引数が、functionだけではなくclassificationを追加した。
        /// </summary>
        /// <param name="extension">判別対象の拡張子[in]</param>
        /// <param name="type">判別割付モード[in]</param>
        /// <param name="modelType">判別機種[in]</param>
        /// <param name="fileType">ファイルタイプ[out]</param>
        /// <param name="function">どの機能様式のファイルか[out]</param>
        /// <param name="classification">制御対象識別子[out]</param>
        /// <returns>拡張子判別成否 成功-true,失敗-false</returns>
        public static bool GetFileKind(string extension, string type, string modelType, out string fileType, out string function, out string classification)
        {
            // Looks up the file type, function and classification of an extension within the
            // series named by modelType. "ANY" searches all four series lists in the order ALL,
            // VC2, VPS, VPH and stops at the first hit. On failure the outputs stay at an empty
            // file type and "ALL" for function and classification, and false is returned.
            bool isCompleted = false;
            fileType = "";
            function = FUNCTION_ALL;
            classification = MOTORCLS_ALL;

            // The extension is normalized by dropping a leading dot and everything from the first
            // underscore; for example ".abc_2" becomes "abc".
            string extKey = ConvertToExtKey(extension);

            if( !isCompleted)
            {
                // Any modelType other than the four series names and "ANY" searches nothing and
                // returns false. This is why CheckExtension removes "_OLD" from GetSeries results
                // before calling here.
                if ((modelType == ModelType.ALL.ToString()) || (modelType == "ANY"))
                {
                    foreach (ExtensionTableData ed in extensionTableCom)
                    {
                        // type is a substring filter on the entry's Type text, such as TYPE_DAT,
                        // and an empty type lets every entry through.
                        if (ed.Type.IndexOf(type) >= 0)
                        {
                            // Within one entry the current extension is checked before the old
                            // ones, and entries are tried in settings-file order. An earlier
                            // entry's old extension therefore wins over a later entry's current
                            // one.
                            if (ed.ExtensionDes == extKey)
                            {
                                fileType = ed.Type;
                                function = ed.Function;
                                // Only the first classification of the matching entry is reported.
                                classification = ed.Classification[0];
                                isCompleted = true;
                                break;
                            }
                            else
                            {
                                foreach (string ext in ed.ExtensionOld)
                                {
                                    if (ext == extKey)
                                    {
                                        fileType = ed.Type;
                                        function = ed.Function;
                                        classification = ed.Classification[0];
                                        isCompleted = true;
                                        break;
                                    }
                                }
                                // The inner break only leaves the old-extension loop, so this
                                // check is what stops the entry loop once a match is found.
                                if (isCompleted) break;
                            }
                        }
                    }
                }
            }
            // Each later series block runs only while nothing has matched. With "ANY", the first
            // series in the order ALL, VC2, VPS, VPH that contains the extension decides the
            // result.
            if( !isCompleted )
            {
                if ((modelType == ModelType.VC2.ToString()) || (modelType == "ANY"))
                {
                    foreach (ExtensionTableData ed in extensionTableVC2)
                    {
                        if (ed.Type.IndexOf(type) >= 0)
                        {
                            if (ed.ExtensionDes == extKey)
                            {
                                fileType = ed.Type;
                                function = ed.Function;
                                classification = ed.Classification[0];
                                isCompleted = true;
                                break;
                            }
                            else
                            {
                                foreach (string ext in ed.ExtensionOld)
                                {
                                    if (ext == extKey)
                                    {
                                        fileType = ed.Type;
                                        function = ed.Function;
                                        classification = ed.Classification[0];
                                        isCompleted = true;
                                        break;
                                    }
                                }
                                if (isCompleted) break;
                            }
                        }
                    }
                }
            }
            if (!isCompleted)
            {
                if ((modelType == ModelType.VPS.ToString()) || (modelType == "ANY"))
                {
                    foreach (ExtensionTableData ed in extensionTableVPS)
                    {
                        if (ed.Type.IndexOf(type) >= 0)
                        {
                            if (ed.ExtensionDes == extKey)
                            {
                                fileType = ed.Type;
                                function = ed.Function;
                                classification = ed.Classification[0];
                                isCompleted = true;
                                break;
                            }
                            else
                            {
                                foreach (string ext in ed.ExtensionOld)
                                {
                                    if (ext == extKey)
                                    {
                                        fileType = ed.Type;
                                        function = ed.Function;
                                        classification = ed.Classification[0];
                                        isCompleted = true;
                                        break;
                                    }
                                }
                                if (isCompleted) break;
                            }
                        }
                    }
                }
            }
            if (!isCompleted)
            {
                if ((modelType == ModelType.VPH.ToString()) || (modelType == "ANY"))
                {
                    foreach (ExtensionTableData ed in extensionTableVPH)
                    {
                        if (ed.Type.IndexOf(type) >= 0)
                        {
                            if (ed.ExtensionDes == extKey)
                            {
                                fileType = ed.Type;
                                function = ed.Function;
                                classification = ed.Classification[0];
                                isCompleted = true;
                                break;
                            }
                            else
                            {
                                foreach (string ext in ed.ExtensionOld)
                                {
                                    if (ext == extKey)
                                    {
                                        fileType = ed.Type;
                                        function = ed.Function;
                                        classification = ed.Classification[0];
                                        isCompleted = true;
                                        break;
                                    }
                                }
                                if (isCompleted) break;
                            }
                        }
                    }
                }
            }
            return isCompleted;
        }

        /// <summary>
        /// Same search as GetFileKind but against old extensions only, so a current extension is
        /// never recognized here. The key only loses a leading dot; unlike ConvertToExtKey nothing
        /// after an underscore is removed, so ".abc_2" is looked up as "abc_2".
        /// </summary>
        public static bool GetFileKindOld(string extension, string type, string modelType, out string fileType, out string function, out string classification)
        {
            bool isCompleted = false;
            fileType = "";
            function = FUNCTION_ALL;
            classification = MOTORCLS_ALL;

            string extKey;
            // extension must hold at least one character, since its first character is read before
            // any length check.
            if (extension[0] == '.')
            {
                extKey = extension.Substring(1);
            }
            else
            {
                extKey = extension.Substring(0);
            }
           
            if (!isCompleted)
            {
                if ((modelType == ModelType.ALL.ToString()) || (modelType == "ANY"))
                {
                    foreach (ExtensionTableData ed in extensionTableCom)
                    {
                        if (ed.Type.IndexOf(type) >= 0)
                        {
                            // For each entry that passes the type filter, only its ExtensionOld
                            // list is compared. The break and the following isCompleted check stop
                            // both loops at the first hit.
                            foreach (string ext in ed.ExtensionOld)
                            {
                                if (ext == extKey)
                                {
                                    fileType = ed.Type;
                                    function = ed.Function;
                                    classification = ed.Classification[0];
                                    isCompleted = true;
                                    break;
                                }
                            }
                            if (isCompleted) break;
                        }
                    }
                }
            }
            // As in GetFileKind, later series are searched only while nothing has matched, in the
            // order ALL, VC2, VPS, VPH.
            if( !isCompleted )
            {
                if ((modelType == ModelType.VC2.ToString()) || (modelType == "ANY"))
                {
                    foreach (ExtensionTableData ed in extensionTableVC2)
                    {
                        if (ed.Type.IndexOf(type) >= 0)
                        {
                            foreach (string ext in ed.ExtensionOld)
                            {
                                if (ext == extKey)
                                {
                                    fileType = ed.Type;
                                    function = ed.Function;
                                    classification = ed.Classification[0];
                                    isCompleted = true;
                                    break;
                                }
                            }
                            if (isCompleted) break;
                        }
                    }
                }
            }
            if (!isCompleted)
            {
                if ((modelType == ModelType.VPS.ToString()) || (modelType == "ANY"))
                {
                    foreach (ExtensionTableData ed in extensionTableVPS)
                    {
                        if (ed.Type.IndexOf(type) >= 0)
                        {
                            foreach (string ext in ed.ExtensionOld)
                            {
                                if (ext == extKey)
                                {
                                    fileType = ed.Type;
                                    function = ed.Function;
                                    classification = ed.Classification[0];
                                    isCompleted = true;
                                    break;
                                }
                            }
                            if (isCompleted) break;
                        }
                    }
                }
            }
            if (!isCompleted)
            {
                if ((modelType == ModelType.VPH.ToString()) || (modelType == "ANY"))
                {
                    foreach (ExtensionTableData ed in extensionTableVPH)
                    {
                        if (ed.Type.IndexOf(type) >= 0)
                        {
                            foreach (string ext in ed.ExtensionOld)
                            {
                                if (ext == extKey)
                                {
                                    fileType = ed.Type;
                                    function = ed.Function;
                                    classification = ed.Classification[0];
                                    isCompleted = true;
                                    break;
                                }
                            }
                            if (isCompleted) break;
                        }
                    }
                }
            }
            return isCompleted;
        }
        #endregion

        /// <summary>
        /// Returns the first entry of the named series whose current extension matches the
        /// normalized extension; old extensions are not considered. Unrecognized series names use
        /// the ALL series list.
        /// </summary>
        public static ExtensionTableData GetExtensionTableData(string deviceSeries, string extension)
        {
            List<ExtensionTableData> extensionTableTgt = extensionTableCom;
            if (deviceSeries == ModelType.ALL.ToString()) extensionTableTgt = extensionTableCom;
            if (deviceSeries == ModelType.VC2.ToString()) extensionTableTgt = extensionTableVC2;
            if (deviceSeries == ModelType.VPS.ToString()) extensionTableTgt = extensionTableVPS;
            if (deviceSeries == ModelType.VPH.ToString()) extensionTableTgt = extensionTableVPH;
            return GetExtensionTableData(extensionTableTgt, extension);
        }

        /// <summary>
        /// Searches the combined list of every series, which is filled in the document order of the
        /// settings file. When two series share an extension, the entry from the device_serieses
        /// element that comes first in the file is returned.
        /// </summary>
        public static ExtensionTableData GetExtensionTableData(string extension)
        {
            return GetExtensionTableData(extensionTableALL, extension);
        }

        /// <summary>
        /// Shared by both public overloads. List.Find returns the first match, or the default value
        /// of ExtensionTableData when none matches.
        /// </summary>
        static ExtensionTableData GetExtensionTableData(List<ExtensionTableData> extensionTable, string extension)
        {
            string extKey = ConvertToExtKey(extension);
            return extensionTable.Find(e => e.ExtensionDes == extKey);
        }

        /// <summary>
        /// Normalizes an extension into the form stored as ExtensionDes. A leading dot is dropped
        /// and, if an underscore follows at least one character, everything from the first
        /// underscore is cut, so ".abc_2" and "abc" both become "abc".
        /// </summary>
        static string ConvertToExtKey(string extension)
        {
            string result;
            result = extension;
            if (result.StartsWith("."))
            {
                result = result.Substring(1);
            }
            int idx = result.IndexOf("_");
            // The test is 0 < idx, so an underscore in the first position is kept: "_abc" stays
            // "_abc". A missing underscore (idx -1) leaves the text whole.
            if (0 < idx)
            {
                result = result.Substring(0, idx);
            }
            return result;
        }

        #region ファイルの拡張子チェック

        /// <summary>
        /// ファイル種判定不可の理由
        /// </summary>
        public enum ExtCheckReason
        {
            /// <summary>
            /// ERR_NoError is the only code CheckExtension reports together with true; every other
            /// code comes with false.
            /// </summary>
            ERR_NoError,
            ERR_ModelType,                  // 機種が対象外
            ERR_Function,                   // 機能が対象外
            ERR_FileType,                   // ファイル種類が対象外
            ERR_Other,                      // その他
        }

        /// <summary>
        /// 拡張子から判定した結果から、要求するファイル種、機能、機種がマッチするのか判定する。
        /// VS2017ではファイルの上書き判定は拡張子でよいことになり、内容チェックは後回しとなったため、内容チェックから始まる、isFile***のややこしい処理は削除した。
        /// </summary>
        /// <param name="inExtension">検査する拡張子[in]</param>
        /// <param name="extType">拡張子の種類[in]</param>
        /// <param name="extCheckModelType">どの機種系統の拡張子</param>
        /// <param name="extCheckFunction">機能</param>
        /// <param name="extCheckFileTypes">拡張子の持っているファイルの種別</param>
        /// <param name="reason">拡張子のチェックの結果</param>
        /// <returns>true:拡張子可、false:拡張子不正</returns>        
        public static bool CheckExtension(string inExtension, string extType, string extCheckModelType, string extCheckFunction, List<FileType> extCheckFileTypes, out ExtCheckReason reason)
        {
            // Decides whether an extension fits the requested model type, function and list of
            // file types, reporting the first check that fails in reason. The checks run in the
            // order series, function, file type, and a later check runs only if the earlier ones
            // passed.
            bool isCorrect = true;
            reason = ExtCheckReason.ERR_NoError;

            // An empty extension, or one that is only a dot, is rejected as ERR_Other before any
            // table lookup.
            if (inExtension.Length == 0)
            {
                isCorrect = false;
                reason = ExtCheckReason.ERR_Other;
                return isCorrect;
            }

            // Only one leading dot is removed here. GetSeries and GetFileKind normalize the rest
            // further through ConvertToExtKey.
            if (inExtension[0] == '.')
            {
                inExtension = inExtension.Substring(1);
            }

            if (inExtension.Length == 0)
            {
                isCorrect = false;
                reason = ExtCheckReason.ERR_Other;
                return isCorrect;
            }

            // アプリ拡張子文字列を取得
            string modelType = GetSeries(inExtension);
            string fileType, function, classification;
            // GetSeries names the series, with "_OLD" appended for an old extension. The suffix is
            // removed for GetFileKind, which accepts only plain series names or "ANY". If no table
            // holds the extension, GetSeries returns an empty string, GetFileKind fails and the
            // result is ERR_Other.
            if (!GetFileKind(inExtension, extType, modelType.Replace("_OLD", ""), out fileType, out function, out classification))
            {
                isCorrect = false;
                reason = ExtCheckReason.ERR_Other;
                return isCorrect;
            }

            //アプリ拡張子文字列からどの機種か判定
            if ((modelType == "VC2") || (modelType == "VPS") || (modelType == "VPH") || (modelType == "ALL") || (modelType == "ANY"))
            {
                //どの機種か判定
                if (isCorrect)
                {
                    // An extension belonging to one series fits only a request for that series or
                    // for "ALL"; for example, a VPS extension checked against "VC2" gives
                    // ERR_ModelType.
                    if ((modelType == "VC2") || (modelType == "VPS") || (modelType == "VPH"))
                    {
                        if ((extCheckModelType == modelType) || (extCheckModelType == "ALL"))
                        {
                            isCorrect = true;
                        }
                        else
                        {
                            isCorrect = false;
                            reason = ExtCheckReason.ERR_ModelType;
                        }
                    }
                    // An extension of the ALL series, or one that GetSeries marks as ANY, fits a
                    // request for any of the four series names. Any other requested string gives
                    // ERR_ModelType.
                    if ((modelType == "ALL") || (modelType == "ANY"))
                    {
                        if ((extCheckModelType == "VC2") || (extCheckModelType == "VPS") || (extCheckModelType == "VPH") || (extCheckModelType == "ALL"))
                        {
                            isCorrect = true;
                        }
                        else
                        {
                            isCorrect = false;
                            reason = ExtCheckReason.ERR_ModelType;
                        }
                    }
                }

                //どの機能か判定
                if (isCorrect)
                {
                    // The requested function must equal the file's function unless "ALL" was
                    // requested; for example, a file whose function is ABS_ROT fails a request for
                    // ABS_TDISC.
                    if ((extCheckFunction == function) || (extCheckFunction == FUNCTION_ALL))
                    {
                        isCorrect = true;
                    }
                    else
                    {
                        isCorrect = false;
                        reason = ExtCheckReason.ERR_Function;
                    }
                }

                //どのファイル種類か判定
                if (isCorrect)
                {
                    // The file type check starts from failure and passes only if the enum form of
                    // the file's type text is in extCheckFileTypes. An empty list, or a type text
                    // that is no FileType name, leaves ERR_FileType.
                    isCorrect = false;
                    reason = ExtCheckReason.ERR_FileType;

                    FileType fileTypeEnum = ConvFileType(fileType);
                    for (int cnt = 0; cnt < extCheckFileTypes.Count; cnt++)
                    {
                        if (extCheckFileTypes[cnt] == fileTypeEnum)
                        {
                            isCorrect = true;
                            reason = ExtCheckReason.ERR_NoError;
                            break;
                        }
                    }
                }
            }
            else if ((modelType == "VC2_OLD") || (modelType == "VPS_OLD") || (modelType == "VPH_OLD") || (modelType == "ALL_OLD") || (modelType == "ANY_OLD"))
            {
                if (isCorrect)
                {
                    // For old extensions the series check is looser. Besides a matching or "ALL"
                    // request, any request passes when the file belongs to ALL_OLD or ANY_OLD.
                    if ((extCheckModelType == modelType.Replace("_OLD", "")) || (extCheckModelType == "ALL"))
                    {
                        isCorrect = true;
                    }
                    else if ((modelType == "ALL_OLD") || (modelType == "ANY_OLD"))
                    {
                        isCorrect = true;
                    }
                    else
                    {
                        isCorrect = false;
                        reason = ExtCheckReason.ERR_ModelType;
                    }
                }
                if (isCorrect)
                {
                    if ((extCheckFunction == function) || (extCheckFunction == FUNCTION_ALL))
                    {
                        isCorrect = true;
                    }
                    else if ( function == FUNCTION_ALL)
                    {
                        // An old file whose own function is "ALL" is accepted for any requested
                        // function, which the current-extension branch does not allow.
                        isCorrect = true;
                    }
                    else
                    {
                        isCorrect = false;
                        reason = ExtCheckReason.ERR_Function;
                    }
                }

                //どのファイル種類か判定
                if (isCorrect)
                {
                    isCorrect = false;
                    reason = ExtCheckReason.ERR_FileType;

                    // Same file type test as for current extensions: exact enum match against the
                    // requested list.
                    FileType fileTypeEnum = ConvFileType(fileType);
                    for (int cnt = 0; cnt < extCheckFileTypes.Count; cnt++)
                    {
                        if (extCheckFileTypes[cnt] == fileTypeEnum)
                        {
                            isCorrect = true;
                            reason = ExtCheckReason.ERR_NoError;
                            break;
                        }
                    }
                }
            }
            else
            {
                isCorrect = false;
                reason = ExtCheckReason.ERR_ModelType;
            }

            return isCorrect;

        }
        #endregion

        #region 文字列から情報を抽出する。
        /// <summary>
        /// Names the series an extension belongs to by searching the ALL, VC2, VPS and VPH lists in
        /// that order and returning at the first hit, so an extension present in several series is
        /// reported for the earliest. The result is a series name, that name plus "_OLD" for an old
        /// extension, "ANY" or "ANY_OLD" for some data types, or an empty string when nothing
        /// matches.
        /// </summary>
        public static string GetSeries(string extension)
        {
            string retValStr = "";
            string extKey = ConvertToExtKey(extension);
            // For entries of the ALL series, a current match gives "ALL" and an old match gives
            // "ALL_OLD", whatever the entry's type.
            foreach (ExtensionTableData ed in extensionTableCom)
            {
                if (ed.ExtensionDes == extKey)
                {
                    retValStr = "ALL";
                    return retValStr;
                }
                else
                {
                    // Each entry's old extensions are checked right after its current one, before
                    // moving to the next entry.
                    foreach (string ext in ed.ExtensionOld)
                    {
                        if (ext == extKey)
                        {
                            retValStr = "ALL_OLD";
                            return retValStr;
                        }
                    }
                }
            }
            foreach (ExtensionTableData ed in extensionTableVC2)
            {
                if (ed.ExtensionDes == extKey)
                {
                    // Oscilloscope log and compare data files found by current extension in a
                    // series list are reported as "ANY". GetFileKind then searches every series,
                    // and CheckExtension accepts them for any of the four series.
                    if ((ed.Type == "DAT_OscilloscopeLog") || (ed.Type == "DAT_CompareData"))
                    {
                        retValStr = "ANY";
                    }
                    else
                    {
                        retValStr = "VC2";
                    }
                    return retValStr;
                }
                else
                {
                    foreach (string ext in ed.ExtensionOld)
                    {
                        if (ext == extKey)
                        {
                            // Found by old extension, oscilloscope, frequency response and
                            // frequency spectrum files are reported as "ANY_OLD" instead of the
                            // series name with "_OLD".
                            if ((ed.Type == "DAT_Oscilloscope") || (ed.Type == "DAT_FrequencyResponse") || (ed.Type == "DAT_FrequencySpectrum"))
                            {
                                retValStr = "ANY_OLD";
                            }
                            else
                            {
                                retValStr = "VC2_OLD";
                            }
                            return retValStr;
                        }
                    }
                }
            }
            foreach (ExtensionTableData ed in extensionTableVPS)
            {
                if (ed.ExtensionDes == extKey)
                {
                    if ((ed.Type == "DAT_OscilloscopeLog") || (ed.Type == "DAT_CompareData"))
                    {
                        retValStr = "ANY";
                    }
                    else
                    {
                        retValStr = "VPS";
                    }
                    return retValStr;
                }
                else
                {
                    foreach (string ext in ed.ExtensionOld)
                    {
                        if (ext == extKey)
                        {
                            if ((ed.Type == "DAT_Oscilloscope") || (ed.Type == "DAT_FrequencyResponse") || (ed.Type == "DAT_FrequencySpectrum"))
                            {
                                retValStr = "ANY_OLD";
                            }
                            else
                            {
                                retValStr = "VPS_OLD";
                            }
                            return retValStr;
                        }
                    }
                }
            }
            // The VPH list is searched by current extension only, so an extension that appears
            // nowhere except as an old VPH extension yields no series.
            foreach (ExtensionTableData ed in extensionTableVPH)
            {
                if (ed.ExtensionDes == extKey)
                {
                    if ((ed.Type == "DAT_OscilloscopeLog") || (ed.Type == "DAT_CompareData"))
                    {
                        retValStr = "ANY";
                    }
                    else
                    {
                        retValStr = "VPH";
                    }
                    return retValStr;
                }
            }
            // Reached only when no list holds the extension. The empty string then makes
            // GetFileKind find nothing.
            return retValStr;
        }
        #endregion

        #region 上書き判定
        /// <summary>
        /// Decides whether an existing file may be overwritten by a save of type saveFileType. It
        /// returns true when the data-file type found from the file's extension equals
        /// saveFileType, or, with csvEnabled, when CsvWriter.IsCsvFile accepts the path.
        /// </summary>
        public static bool IsOverwriteEnable(string filePath, string saveFileType, bool csvEnabled) 
        { 
            string extension = Path.GetExtension(filePath);
            string modelType = GetSeries( extension );

            string fileType, function, classification;
            // When the lookup fails, fileType stays empty, so the comparison below then holds only
            // for an empty saveFileType.
            GetFileKind(extension, TYPE_DAT, modelType, out fileType, out function, out classification);

            // saveFileType is compared exactly and case-sensitively with the table's Type text,
            // such as "DAT_Parameter".
            bool isOverwrite = ((fileType == saveFileType));
            bool isOverWritingCSV = false;
            if (csvEnabled)
            {
                // CsvWriter.IsCsvFile is asked only when csvEnabled is true; otherwise the CSV
                // flag stays false.
                isOverWritingCSV = CsvWriter.IsCsvFile(filePath);
            }
            // Both flags are already computed, so the non-short-circuit | gives the same result as
            // ||.
            return isOverwrite | isOverWritingCSV;
        }
        #endregion

        #region 文字列の変換
        /// <summary>
        /// 文字列をファイル種類に変換します
        /// </summary> 
        public static FileType ConvFileType(string fileTypeStr)
        {
            // Compares the text with each FileType member name, exact and case-sensitive, and
            // returns the first match or Unknown. For example, "DAT_Parameter" gives
            // FileType.DAT_Parameter while "dat_parameter" gives Unknown.
            FileType fileType = FileType.Unknown;

            foreach (FileType ft in Enum.GetValues(typeof(FileType)))
            {
                if (ft.ToString() == fileTypeStr)
                {
                    fileType = ft;
                    break;
                }
            }

            return fileType;
        }

        public static string ConvFunctionString(Function inFunction)
        {
            string function = "";
            // ALL and AutoFunction map to the same "ALL" and "AUTO" strings that GetExtension and
            // GetFileKind treat specially.
            if (inFunction == Function.ALL)
            {
                function = FUNCTION_ALL;
            }
            else if (inFunction == Function.AutoFunction)
            {
                function = FUNCTION_AUTO;
            }
            else if (inFunction == Function.Unknown)
            {
                function = "";
            }
            else
            {

                // The remaining members, such as ABS_ROT, become their own names, which have to
                // match the function text of table entries in the settings file.
                function = inFunction.ToString();
            }
            return function;
        }
        #endregion
        #endregion
    }
}
