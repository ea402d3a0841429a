/*
 * Holds application-wide state in one instance reached through Instance. That state is an object
 * dictionary keyed by GlobalKeys, a shared ParameterValues string table, and candidate tables that
 * map parameter display strings to integer internal values in both directions. Static dictionaries
 * record, for each WindowType, whether its input is acceptable and whether it is unedited, and two
 * properties combine them across all windows. Static helpers build resource paths under the
 * Resources folder from a data version. The static fields must initialize in their declared order,
 * because the instance's constructor fills the window dictionaries and the path fields build on
 * APPLICATION_PATH.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace ZalroRo.Application.Data
{
    /// <summary>
    /// 全体で使用する変数を格納するクラス
    /// </summary>
    public class GlobalVariableSet
    {
        #region グローバル変数格納辞書

        /// <summary>
        /// グローバル辞書に格納するKey一覧
        /// </summary>
        public enum GlobalKeys
        {
            /// <summary>
            /// A member without an initializer takes the previous member's value plus one, so the
            /// numbers in these trailing comments hold only while nothing is inserted or removed
            /// above them; aliases further down name their target and follow any such shift.
            /// </summary>
            MotorType,                     // 0 "モータ種類";
            MotorTypeKey,                  // 1 "モータ種類Key";
            SwicthType,                    // 2 "スイッチ機種";
            DeviceSeries,                  // 3 "使用機器_シリーズ";
            DeviceSeriesEng,               // 4 "使用機器_シリーズ名"（エンジニアリング表示用）;
            DeviceSubSeries,               // 5 "使用機器_サブシリーズ";
            DeviceSubSeriesEng,            // 6 "使用機器_サブシリーズ名"（エンジニアリング表示用）;
            DeviceFunction,                // 7 "使用機器_機能";
            SJ_No,                         // 8 "使用機器_SJ";
            DeviceControler,               // 9 "使用機器_コントローラ";
            DeviceInputV,                  // 10 "使用機器_入力電源";
            DeviceOutputCapasity,          // 11 "使用機器_出力容量";
            DeviceDriverType,              // 12 "使用機器_ドライバタイプ";
            MotorRatingTorque,             // 13 "モータ_定格トルク";
            MotorRatingSpeed,              // 14 "モータ_定格回転数";
            MotorRatingPower,              // 15 "モータ_定格出力";
            MotorPeakPower,                // 16 "モータ_瞬時最大出力";
            MotorSensorType,               // 17 "モータ_検出器形式";
            MotorSensorOffset,             // 18 "モータ_検出器オフセット";
            MotorClassification,           // 19 "モータ_分類";
            MotorClassificationEng,        // 20 "モータ_分類"（エンジニアリング表示用）;
            MotorSeries,                   // 21 "モータ_シリーズ";
            MotorNumber,                   // 22 "モータ_番号";
            MotorNumberList,               // 23 "モータ_モーター一覧"；
            MotorEncoder,                  // 24 "モータ_エンコーダ";
            MotorEncoderValue,             // 25 "モータ_エンコーダ値（下位3桁を除く値）";
            SettingUnit,                   // 26 "設定単位";
            OrgSettingUnit,                // 27 "設定単位初期値";
            CommandUnit,                   // 28 "パルス位置指令にの設定"
            OrgMasterSettingUnit,          // 29 "マスター設定単位の初期値";
            MasterSettingUnit,             // 30 "マスター設定単位";
            MasterCommandUnit,             // 31 "マスターのパルス位置指令にの設定";
            CylcleResolution,              // 32 "周回分解能の設定";
            MasterMovingValueRate,         // 33 "移動量移動速度切換レート";
            MasterMovingPulseRate,         // 34 "パルス移動量移動速度切換レート";
            MasterCycleMovingValue,        // 35 "回転型移動量の設定";
            MasterBasePosition_1,          // 36 "基準位置1パルス位置の設定";
            MasterBasePosition_2,          // 37 "基準位置2パルス位置の設定";
            MasterBasePosition_3,          // 38 "基準位置3パルス位置の設定";
            SelectTabItem,                 // 39 "選択中のタブ";
            SelectSpeedMode,               // 40 "選択中の速度モード";
            SendingDataWindow,             // 41 "パラメータの全読込みをしたウィンドウ名";
            AssemblyVersion,               // 42 "アセンブリバージョン";
            RunningSelfDiag,               // 43 "セルフ診断実行中フラグ";
            RunningAutoResponse,           // 44 "自動レスポンス調整実行中フラグ";
            ParametersClipBoard,           // 45 "パラメータ一括設定-クリップボード";
            ProgramsClipBoard,             // 46 "プログラム設定-クリップボード";
            IndirectsClipBoard,            // 47 "間接データ設定-クリップボード";
            StandardDataVersion,           // 48 "表示に使用している標準/共通データのバージョン";
            SpecialDataVersion,            // 49 "表示に使用している専用データのバージョン";
            ParameterVersion,              // 50 "データ種別ごとのバージョン"（もしくはバージョン格納辞書）パラメータ;
            StatusviewVersion,             // 51 "データ種別ごとのバージョン"（もしくはバージョン格納辞書）ステータス表示;
            SelfcheckVersion,              // 52 "データ種別ごとのバージョン"（もしくはバージョン格納辞書）セルフ診断;
            Suffix,                        // 53 "機種INIにて使用しているサフィックス（Combination代入用）";
            ImportMode,                    // 54 "パラメータデータインポートモードフラグ";
            IsSwitchedLanguage,            // 55 "言語切り替え実行フラグ";
            EachMotorVariety,              // 56 "モータ種類個別品番";
            DeviceAccessPermitMode,        // 57 "唯一使用できるアクセスモードかどうかのフラグ";
            AbsDataCheckIsValid,           // 58 "OscilloscopeDataCheckValidFlag事前チェック実行中フラグ";
            IsSpMode,                      // 59 "SP使用中かどうかのフラグ";
            DevKey,                        // 60 "デバイスキー";
            MainPowerType,                 // 61 "主回路電源フラグ";
            NetworkType,                   // 62 "ネットワーク種別";
            Option,                        // 63 "オプション";
            RotorInertiaF,                 // 64 "回転子慣性モーメント(FMT/OL )"
            RotorInertiaL,                 // 65 "回転子慣性モーメント(LOAD)"
            // Keys the screens set and read.
            PartNumber, MaskName, DsMask, DeviceName, DeviceVersion, ProgramFileName, CurrentFwVersion, CurrentECUSoftwareNumber, CurrentSrExamPrint,
            NEXT_DEVICE_NAME, NEXT_PROGRAM_NAME, SERIALNUMBER_FOR_PRINT, PicSerialLower, PicSerialUpper, MasterFilePath, IsDeviceAccessable,
            ControllerFunctionCaption, ControllerSuffix, GlobalMotorSpecialFlag, MotorName, OriginalMotorNo, MTOutputSystemCaption, RestartFlag, CommonPrecision,
            CommonUnit, Language, STAGE, CONNECT_DEVICE_IND_FLG, INFO_ENABLE_ON_OFF, INFO_ENABLE_ON_OFF_NUM, INFO_INIT_ON_OFF, motorOtherName, controlledMotorNo,
            sensorCorrCaption, deviceMode_Index, masterSetting_Index, masterSpeed, masterCurr, masterGain, masterSegCha, masterSpeedL, masterP835, masterP840,
            P001, P001_5_MREF_UNIT, REF_TARGET_PREC, REF_UNIT_SELECT, UNIT_FROM_TO_PTSELECT, UNIT_FROM_TO_PTSELECT_PRECISION, PulseModelPrecision,
            NormalModelPrecision, WPButt, WNButt, WPosiLimButt, WNegaLimButt, ParameterFormatting, PrecisionUnit, SelectedAbsDataEditFrom,
            企画域限界チェック, MotorKind, EncoderKind, EncoderType, AxisFineTune, CurrentDataFileRevision, BaseUnitComboSelectedKey_, MmAxisDefaultValue_,
            MmAxisDefaultStep_, BaseUnitComboRankSelectedKey_, RankAxisDefaultValue_, RankAxisDefaultStep_,
            IsHulft8, ProductName, FunctionSparatorString, ResourceCategory, ParameterMetaDataVersion, StatusViewMetaDataVersion,
            SelfCheckMetaDataVersion, RatingTorque, RatingSpeed, RatingOutput, PeakTorque, SensorType, SensorOffset, MTOutputSystem, RotationType,
            SystemCommonUnit, SwitchModel, UnitSetting, TypeOfMotorClass, DevHrdwreVersion, InnerFileKey, TargetYear, DevLinkType, TypeOfMotor,
            FirmWare, SELECT_DEVICE_INFO, ProductFileName, SeriesName, DevOutputVoltage, UnitControl, unitClassification, ratingTorqueOrThrust,
            ratingSpeed, ratingOutput, peakPower, rotationInertia, sensorType, encoderOffset, SelectedParameterNo, SELECT_COMPOSE_TOOL, FIRMWARE_TYPE, UnitIndex,
            DevMotortype, paramCopyPaste, ProgramSettingSelectedData, IndirectCopiedValue,
            PRODUCT_TYPE, ENCODER_SERIES, SeriesKey, MachineType, SelectedMotorClass, OscOptionKey,
            PRODUCT_CODE, SERIAL_NO, MotorSize, FileVersion, CTRL_UNIT, TypeSeries, EncoderSeries, SerialNo, SetUnitCaption,
            EddType, ScaleModelInertiaFlangeKgm2, ScaleModelInertiaNoFlangeKgm2, FILEEXTENSION, DeviceClassification, LANGUAGE_TYPE,
            StartCommand, LaunchedFromComPlotCommandWithVariation, SeriesFlag, CURRENT_MOUNTED_DEVICEID, CarType, MotorEncoderSeries,
            GetMotorEncoderClassification, DriverSubClassification, DriverSettingClassification, GetMotorEncoderSeries, SpecicalFunctionUnSupported,
            TargetClassification, ServoDriveType, Encode, CSV_ENCODING, CURRENT_FUNCCLASSID, SCR_CONNECT_MODE, APPLICATION_NAME, Result_RInertiaF,
            Result_RInertiaL, ProjectPath, TypeCondition, TypeDestination, TypeProduct, IsCallingFromOtherApplication, CurrentMeasuringConditionFileRevision,
            // Other names of the keys above: each reads and writes the value of the key it equals.
            // 全読込み・送受信中のウィンドウ名（none、program、parameter、indirect）
            RunningStatus = SendingDataWindow, deviceName = SendingDataWindow, ServoStatusKeyBase = SendingDataWindow,
            ModelTypeTest = DeviceSeriesEng, DEVELOPMENT_SERIES = DeviceSeriesEng, DevGroup = DeviceSubSeriesEng, DevClassification = MotorClassificationEng,
            MotorDetails = MotorClassification, DriverModel = DeviceDriverType, IskDataFileExt = Suffix, ENCODER_SPECIFICATION = EncoderType,
            IS_VariableNo = GlobalMotorSpecialFlag, PreSettingRInertiaF = RotorInertiaF, PreSettingRInertiaL = RotorInertiaL,
            /// <summary>
            /// An alias is the same enum value as its target, so ToString on such a value returns
            /// one of the names sharing it, with no promise which; code that turns these keys into
            /// text cannot count on getting the alias name back.
            /// </summary>
            DriverCls = SwicthType, ControllerFunction = SwicthType, DriverClassificationKey = SwicthType, FUNCTION = SwicthType, CLASSIFICATION_EN = SwicthType,
            SwitchType = SwicthType, unitFunctionEng = SwicthType, DevFunction = SwicthType, FUNCTION_ENG_FOR_EXTERNAL_CALL = SwicthType,
            DRIVER_FUNCTION_KEY = SwicthType, DriverFunctionKey = SwicthType, CFunction = SwicthType, MotorCls = MotorClassification,
            MotorClassType = MotorClassification, MotorClassificationKey = MotorClassification, MotorClass = MotorClassification,
            motorClassification = MotorClassification, MotorSettingClass = MotorClassification, SjNo = SJ_No, SJNo = SJ_No, SJ_NO = SJ_No, unitSJNo = SJ_No,
            DevSjNo = SJ_No, SJno = SJ_No, MotorNo = MotorNumber, MOTOR_NO = MotorNumber, motorNo = MotorNumber, SELECT_MOTOR_NO = MotorNumber,
            DataNetworkType = NetworkType, NetworkFunction = NetworkType, NETWORK_FUNCTION = NetworkType, ControllerType = DeviceSeries,
            DriverSeriesKey = DeviceSeries, SERIES = DeviceSeries, Model = DeviceSeries, unitSeries = DeviceSeries, DeviceType = DeviceSeries,
            UnitSeriesN = DeviceSeries, DEVICE_SERIES = DeviceSeries, series = DeviceSeries, Series = DeviceSeries, deviceSeriesType = DeviceSeries,
            ControllerTypeCaption = DeviceSeriesEng, SERIES_EN = DeviceSeriesEng, unitSeriesEng = DeviceSeriesEng, ModelType = DeviceSeriesEng,
            CurrentDeviceSeries = DeviceSeriesEng, TypeOfSeries = DeviceSeriesEng, DRIVER_SERIES_KEY = DeviceSeriesEng,
            SERIES_ENG_FOR_EXTERNAL_CALL = DeviceSeriesEng, CSeries = DeviceSeriesEng, MODEL_TYPE = DeviceSeriesEng, ControllerSubType = DeviceSubSeries,
            DriverSubSeriesKey = DeviceSubSeries, unitSubSeries = DeviceSubSeries, UnitSubSeriesN = DeviceSubSeries,
            ControllerSubTypeCaption = DeviceSubSeriesEng, SUB_SERIES_EN = DeviceSubSeriesEng, unitSubSeriesEng = DeviceSubSeriesEng,
            CSubSeries = DeviceSubSeriesEng, ControllerVersion = DeviceVersion, Version = DeviceVersion, SERIES_VERSION = DeviceVersion,
            unitVersion = DeviceVersion, DevVersion = DeviceVersion, UCVersion = DeviceVersion, CSeriesVersion = DeviceVersion, DriverVersion = DeviceVersion,
            InputPowerValue = DeviceInputV, InputPowerCaption = DeviceInputV, DISPLAY_VOLTAGE = DeviceInputV, unitInputV = DeviceInputV,
            DevInputVoltage = DeviceInputV, UnitInputV = DeviceInputV, RatingVoltage = DeviceInputV, ControllerCapacity = DeviceOutputCapasity,
            Capacity = DeviceOutputCapasity, DISPLAY_CAPACITY = DeviceOutputCapasity, unitOutputCapacity = DeviceOutputCapasity,
            UnitCapacity = DeviceOutputCapasity, RatingCapacity = DeviceOutputCapasity, MainPowerSupplyType = MainPowerType, MainPowerTypeKey = MainPowerType,
            POWER_TYPE_EN = MainPowerType, unitInputPowerType = MainPowerType, DevMainPowerType = MainPowerType, RatingPowerType = MainPowerType,
            ControllerID = DevKey, DEV_KEY = DevKey, KEY_DATA = DevKey, devKey = DevKey, DevKeyPhrase = DevKey, DriverType = DeviceDriverType,
            MTAuxModel = Suffix, AbbreviationSuffix = Suffix, FileSuffix = Suffix, SUFFIX_NAME = Suffix, UomdataVersion = StandardDataVersion,
            WindowSettingVersion = SpecialDataVersion, MotorClassTypeCaption = MotorClassificationEng, MOTOR_CLASSIFICATION_EN = MotorClassificationEng,
            motorClassificationEng = MotorClassificationEng, MotorSeriesCaption = MotorSeries, motorSeries = MotorSeries, MotorSettingSeries = MotorSeries,
            MotorID = MotorType, motorType = MotorType, MotorSettingType = MotorType, MotorModel = MotorType, motorEncoder = MotorEncoder,
            MotorSettingEncoder = MotorEncoder, SPECIAL_MOTOR = GlobalMotorSpecialFlag, IsSpecialMotor = GlobalMotorSpecialFlag, PrecisionKey = CommonPrecision,
            SetPrecision = CommonPrecision, UnitKey = CommonUnit, DisplayUnit = CommonUnit, SetUnit = CommonUnit, unitFunction = DeviceFunction,
            UnitUnitN = DeviceFunction, rInertiaF = RotorInertiaF, rInertiaL = RotorInertiaL, deviceMode = SettingUnit, settingUnitCandidate = SettingUnit,
            P301 = SettingUnit, deviceSigrip = CommandUnit, commandUnit = CommandUnit, P302 = CommandUnit, masterSetting = MasterSettingUnit,
            masterSettingUnit = MasterSettingUnit, P800 = MasterSettingUnit, masterCommand = MasterCommandUnit, masterCommandUnit = MasterCommandUnit,
            /// <summary>
            /// An alias may equal an implicitly numbered member such as deviceMode_Index as well as
            /// one of the documented 0 to 65 keys; it takes whatever number that member has.
            /// </summary>
            P801 = MasterCommandUnit, MasterSoftwareVersion = AssemblyVersion, SoftwareVersion = AssemblyVersion, settingUnitCandidateValue = deviceMode_Index,
            masterSettingUnitCandidateValue = masterSetting_Index, P802 = masterSpeed, P803 = masterCurr, P804 = masterGain, P805 = masterSegCha,
            P830 = masterSpeedL, P835 = masterP835, P840 = masterP840, AbsDataIsValid = AbsDataCheckIsValid,
            /// <summary>
            /// These two carry fixed numbers well above the implicit sequence instead of continuing
            /// it, so adding members earlier in the enum does not change them.
            /// </summary>
            FBAutoSetting_CopySource = 1000, mode_forward = 1001,
        }

        /// <summary>
        /// モーターの分類
        /// </summary>
        public class MotorClassification
        {
            public const string DISC = "DISC";
            public const string LINEAR = "LINER";
            public const string SM = "SM";
            public const string SERVO_COMPASS = "SERVO COMPASS";
        }
        #endregion

        #region パラメータ格納辞書
        /// <summary>
        /// パラメータの格納辞書
        /// </summary>
        public class ParameterValues
        {
            /// <summary>
            /// パラメータ値の格納辞書
            /// </summary>
            private Dictionary<ParameterKeys, string> values_ = new Dictionary<ParameterKeys, string>();

            /// <summary>
            /// パラメータの格納する辞書に入れるキー
            /// </summary>
            public enum ParameterKeys
            {
                #region パラメータ格納辞書Keys
                /// <summary>
                /// P000 to P002 are 0 to 2, then P006 restarts the count so P007 to P081 are 7 to
                /// 81; every later key has its number written out. No two names share a value, so
                /// ToString on a key gives back its own name, which the string overload of Contains
                /// relies on.
                /// </summary>
                P000 = 0,
                P001 = 1,
                P002 = 2,
                P006 = 6,
                P007,
                P008,
                P009,
                P010,
                P011,
                P012,
                P013,
                P014,
                P015,
                P016,
                P017,
                P018,
                P019,
                P020,
                P021,
                P022,
                P023,
                P024,
                P025,
                P026,
                P027,
                P028,
                P029,
                P030,
                P031,
                P032,
                P033,
                P034,
                P035,
                P036,
                P037,
                P038,
                P039,
                P040,
                P041,
                P042,
                P043,
                P044,
                P045,
                P046,
                P047,
                P048,
                P049,
                P050,
                P051,
                P052,
                P053,
                P054,
                P055,
                P056,
                P057,
                P058,
                P059,
                P060,
                P061,
                P062,
                P063,
                P064,
                P065,
                P066,
                P067,
                P068,
                P069,
                P070,
                P071,
                P072,
                P073,
                P074,
                P075,
                P076,
                P077,
                P078,
                P079,
                P080,
                P081,
                /// <summary>
                /// Numbers in the gaps, such as 82 to 159, are not keys; a value cast from one of
                /// them was never inserted by InitializeValues, so GetValue and the key overload of
                /// Contains throw KeyNotFoundException for it.
                /// </summary>
                P160 = 160,
                P412 = 412,
                P415 = 415,
                P418 = 418,
                P421 = 421,
                P424 = 424,
                P427 = 427,
                P430 = 430,
                P433 = 433,
                P472 = 472,
                P478 = 478,
                P484 = 484,
                P490 = 490,
                P496 = 496,
                P502 = 502,
                P508 = 508,
                P514 = 514,
                P523 = 523,
                P530 = 530,
                P537 = 537,
                P544 = 544,
                P551 = 551,
                P558 = 558,
                P565 = 565,
                P572 = 572,
                P825 = 825,
                P826 = 826,
                P835 = 835,
                P836 = 836,
                P845 = 845,
                P846 = 846,
                P855 = 855,
                P856 = 856,
                P865 = 865,
                P866 = 866,
                P875 = 875,
                P876 = 876,
                P885 = 885,
                P886 = 886,
                P895 = 895,
                P896 = 896,
                /// <summary>
                /// NOP gets its own null slot like every other key.
                /// </summary>
                NOP = -1,
                #endregion
            }

            /// <summary>
            /// Every key is filled before the object is handed out, which lets the other members
            /// index values_ directly without a ContainsKey check.
            /// </summary>
            public ParameterValues()
            {
                InitializeValues();
            }

            /// <summary>
            /// Resets every key to null rather than clearing the dictionary, so afterwards Contains
            /// is false for all keys while GetValue still returns null instead of throwing.
            /// </summary>
            public void InitializeValues()
            {
                foreach (ParameterKeys key in Enum.GetValues(typeof(ParameterKeys)))
                {
                    values_[key] = null;
                }
            }

            /// <summary>
            /// A key counts as present only while its value is non-null, so SetValue(key, null)
            /// makes this false again.
            /// </summary>
            public bool Contains(ParameterKeys key)
            {
                return ( values_[key] != null);
            }

            // このメソッドは動的にKeyを照合する場合に使用する
            public bool Contains( string strKey, out ParameterKeys outKey )
            {
                // P001 is only a placeholder, so a false result alone does not tell whether the
                // name matched: an unknown name leaves outKey at P001, while a known name whose
                // value is null sets outKey to that key and still returns false.
                outKey = ParameterKeys.P001;

                foreach (ParameterKeys key in Enum.GetValues(typeof(ParameterKeys)))
                {
                    // String equality is ordinal and case-sensitive: "P160" finds
                    // ParameterKeys.P160, while "p160" or " P160" find nothing.
                    if ( key.ToString() == strKey )
                    {
                        outKey = key;
                        return (values_[key] != null);
                    }
                }
                return false;
            }

            /// <summary>
            /// GetType is called on the stored value, so the key must hold a non-null value; since
            /// the table stores strings, a set key yields typeof(string).
            /// </summary>
            public Type GetValueType(ParameterKeys key)
            {
                return values_[key].GetType();
            }

            /// <summary>
            /// Returns null both for a key never set and for one reset by InitializeValues.
            /// </summary>
            public string GetValue(ParameterKeys key)
            {
                return values_[key];
            }

            /// <summary>
            /// Overwrites any earlier value; because the indexer inserts when a key is absent, this
            /// does not throw for a value cast outside the enum, unlike GetValue.
            /// </summary>
            public void SetValue(ParameterKeys key, string val)
            {
                values_[key] = val;
            }
        }

        /// <summary>
        /// パラメータ格納辞書
        /// </summary>
        private static ParameterValues parameterInstance = new ParameterValues();
        #endregion

        #region 変数
        /// <summary>
        /// Static fields initialize in textual order, so APPLICATION_PATH is computed before
        /// RESOURCES_PATH and COMMON_DATA_PATH combine it with the folder-name constants. Example:
        /// an entry assembly in folder D gives D\Resources and D\Resources\CommonData.
        /// </summary>
        public static readonly string APPLICATION_PATH = GetApplicationDirectioryPath();
        public static readonly string RESOURCES_PATH = Path.Combine(APPLICATION_PATH, RESOUCES_DIR_NAME);
        public static readonly string COMMON_DATA_PATH = Path.Combine(RESOURCES_PATH, COMMON_DATA_DIR_NAME);


        /// <summary>
        /// 各Windowごとの入力の安全性
        /// </summary>
        private static Dictionary<WindowType, bool> windowSafetyStatus = new Dictionary<WindowType, bool>();

        /// <summary>
        /// 各Windowごとの変更の有無
        /// </summary>
        private static Dictionary<WindowType, bool> windowUneditedStatus = new Dictionary<WindowType, bool>();

        /// <summary>
        /// パラメータの候補値辞書<para />
        /// key：パラメータ番号_開始位置　<para />
        /// value：候補値と内部値の辞書
        /// </summary>
        private Dictionary<string, Dictionary<string, int>> candidateDic_ = new Dictionary<string, Dictionary<string, int>>();

        /// <summary>
        /// コモンユニットのパラメタ番号
        /// </summary>
        private string commonUnitsParameterNo = "";

        /// <summary>
        /// コモン精度のパラメータ番号
        /// </summary>
        private string commonPrecisionsParameterNo = "";

        #endregion

        #region 静的メンバ変数
        /// <summary>
        /// アプリケーションディレクトリ名取得
        /// </summary>
        /// <returns></returns>
        private static string GetApplicationDirectioryPath()
        {
            // Starts empty so that, when GetEntryAssembly returns null, the method still returns a
            // string and the path fields built on it become relative, with RESOURCES_PATH being
            // just Resources.
            var path = string.Empty;

            Assembly entryAssemby = Assembly.GetEntryAssembly();
            if( entryAssemby != null)
            {
                // Location is the full path of the assembly file, and GetDirectoryName removes the
                // file name to leave its folder.
                path = Path.GetDirectoryName(entryAssemby.Location);
            }

            return path;
        }
        #endregion

        #region 静的定数

        /// <summary>
        /// These are compile-time constants, so the static path fields above can use them no matter
        /// where they are declared.
        /// </summary>
        public const string RESOUCES_DIR_NAME = "Resources";
        public const string COMMON_DATA_DIR_NAME = "CommonData";

        #region 起動オプションの文字列
        /// <summary>
        /// 起動オプション切替言語
        /// </summary>
        public const string START_ARG_SWITCH_LANG = "/SWITCH_LANG";
        /// <summary>
        /// 起動オプションコンバータ
        /// </summary>
        public const string START_ARG_DATA_IMPORT = "/IMPORT";

        /// <summary>
        /// 起動オプションモデルファイル
        /// </summary>
        public const string START_ARG_MODEL_IMPORT = "/MODEL_IMPORT";
        #endregion

        /// <summary>
        /// Values run 0 to 41 and 200 to 211 with none repeated. The constructor inserts each value
        /// with Dictionary.Add, so a second name with an existing value would make it throw
        /// ArgumentException when the instance is created.
        /// </summary>
        public enum WindowType
        {
            SplashWindow = 0,
            AccelerationAndDecelerationTimeSettingWindow = 1,
            AnalyzeMenuWindow = 2,
            AutomaticResponseAdjustmentWindow = 3,
            AutoNotchFilterWindow = 4,
            AutoTuningLevelSettingWindow = 5,
            AutoTuningWindow = 6,
            CompareWindow = 7,
            DataTableWindow = 8,
            DeviceMonitorWindow = 9,
            FrequencyResponseMeasurementWindow = 10,
            FrequencySpectrumWindow = 11,
            IndirectDataSettingWindow = 12,
            IOStatusViewWindow = 13,
            MainToolBarWindow = 14,
            OptionSettingWindow = 15,
            OscilloscopeWindow = 16,
            ParameterSettingWindow = 17,
            PositioningTestOperationWindow = 18,
            PrinterModeSelectionWindow = 19,
            PrinterWindow = 20,
            ProgramSettingWindow = 21,
            RealTimeGainAdjustmentWindow = 22,
            AutoRealTimeGainAdjustmentWindow = 23,
            SelectDeviceMotorWindow = 24,
            SelfDiagBit = 25,
            SelfDiagNumber = 26,
            SelfDiagText = 27,
            SelfDiagWindow = 28,
            SetFreeCurvePatternWindow = 29,
            StatusViewWindow = 30,
            SwitchBoxWindow = 31,
            VersionInformationWindow = 32,
            BulkDataSendRecv = 33,
            UserParameterWindow = 34,
            SelectMenuWindow = 35,
            OscTestWindow = 36,
            ObdeLorTopWindow = 37,
            AutoAdjustmentWindow = 38,
            AutoFrequencyResponseMeasurementWindow = 39,
            // Screens the main tool bar releases on disconnect.
            AbsRangeSetting = 200, AbsPositionSetting = 201, GlobalMeasurement = 202, UnitSelect = 203, OriginDecision = 204, PositionDataMaintenance = 205, SoftPositionLimit = 206, VelocityDataMaintenance = 207, VirtualModeSetting = 208, MechanicalPositionSetting = 209, DevicesFunction = 210, AbsDataSetting = 211,
            /// <summary>
            /// Unknown and ServoMonitor continue the 0 to 39 run as 40 and 41 although they are
            /// declared after the 200 block; an enum value comes from its initializer, not its
            /// position.
            /// </summary>
            Unknown = 40,
            ServoMonitor = 41,  // the ObdeLor wizard window marks its parameter read
        }

        /// <summary>
        /// パラメータ候補値の格納モード
        /// </summary>
        public enum ParameterSetModes
        {
            /// <summary>
            /// Unit and Precision become 0 and 1 after Other's -1; only these two make
            /// AddParameterCandidate record the key it stored.
            /// </summary>
            Other = -1,
            Unit,
            Precision
        }
        #endregion
        /// <summary>
        /// Returns the one object built by the static initializer below; the constructor is
        /// private, so code outside the class cannot create another.
        /// </summary>
        public static GlobalVariableSet Instance
        {
            get
            {
                return instance_;
            }
        }

        /// <summary>
        /// Belongs to the instance, but since the class only creates instance_ it serves as the
        /// global store; the constructor pre-fills it with every GlobalKeys value, so a lookup by a
        /// defined key never misses.
        /// </summary>
        private Dictionary<GlobalKeys, object> values_ = new Dictionary<GlobalKeys, object>();
        /// <summary>
        /// Declared after parameterInstance, the path fields and both window dictionaries, so those
        /// already exist when this initializer runs the constructor; placed above
        /// windowSafetyStatus, the constructor would find that dictionary still null.
        /// </summary>
        private static GlobalVariableSet instance_ = new GlobalVariableSet();


        #region コンストラクタ
        private GlobalVariableSet()
        {
            // Aliased names share a value, so the same key can come up more than once here;
            // assigning through the indexer makes a repeat harmless, where Add would throw.
            foreach (GlobalKeys key in Enum.GetValues(typeof(GlobalKeys)))
            {
                values_[key] = null;
            }
            // The window dictionaries are static while this constructor belongs to the instance;
            // it runs once for instance_, and a second run would throw on the duplicate Add.
            foreach (WindowType windowType in Enum.GetValues(typeof(WindowType)))
            {
                //初期状態：入力は問題なしとみなす
                windowSafetyStatus.Add(windowType, true);
                //初期状態：編集されていないとみなす
                windowUneditedStatus.Add(windowType, true);
            }
        }
        #endregion

        /// <summary>
        /// Uses indexer assignment, so it updates an existing flag; a value cast outside WindowType
        /// would be added as a new entry and then counted by IsAllWindowsSafety.
        /// </summary>
        public static void SetSafetyStatus(WindowType windowType, bool status)
        {
            windowSafetyStatus[windowType] = status;
        }

        /// <summary>
        /// Reads through the indexer, so a value the constructor never added throws
        /// KeyNotFoundException.
        /// </summary>
        public static bool GetSafetyStatus(WindowType windowType)
        {
            return windowSafetyStatus[windowType];
        }

        /// <summary>
        /// True only when every window's flag is true; a single SetSafetyStatus(w, false) makes it
        /// false until that same window is set back to true. It starts true because the constructor
        /// marks every window as acceptable.
        /// </summary>
        public static bool IsAllWindowsSafety
        {
            get
            {
                foreach (WindowType key in windowSafetyStatus.Keys)
                {
                    if (!windowSafetyStatus[key]) 
                    {
                        return false;
                    }
                }
                return true;
            }
        }

        /// <summary>
        /// Follows the same rules as SetSafetyStatus, for the flags that IsAllWindowsUnedited
        /// reads.
        /// </summary>
        public static void SetUneditedStatus(WindowType windowType, bool status)
        {
            windowUneditedStatus[windowType] = status;
        }

        /// <summary>
        /// Becomes false as soon as one window is marked edited: after
        /// SetUneditedStatus(ParameterSettingWindow, false) it stays false until that window is set
        /// back to true.
        /// </summary>
        public static bool IsAllWindowsUnedited
        {
            get
            {
                foreach (WindowType key in windowUneditedStatus.Keys)
                {
                    if (!windowUneditedStatus[key])
                    {
                        return false;
                    }
                }
                return true;
            }
        }

        #region 辞書の操作
        /// <summary>
        /// Writing through an alias writes the slot it shares with its target; storing null makes
        /// Contains report the key as absent.
        /// </summary>
        public void SetValue(GlobalKeys key, object value)
        {
            values_[key] = value;
        }

        /// <summary>
        /// GetType is called on the stored value, so the key must hold a non-null value; a boxed
        /// struct reports its own type, typeof(int) for a stored 5.
        /// </summary>
        public Type GetValueType(GlobalKeys key)
        {
            return values_[key].GetType();
        }

        /// <summary>
        /// Every defined key exists, so an unset key returns null; a value cast outside GlobalKeys
        /// throws KeyNotFoundException.
        /// </summary>
        public object GetValue(GlobalKeys key)
        {
            return values_[key];
        }

        /// <summary>
        /// ContainsKey and 'as' make this return null instead of throwing for an undefined key, and
        /// also return null when the stored value is not a string: a stored int 5 gives null, not
        /// "5".
        /// </summary>
        public string GetStringValue(GlobalKeys key)
        {
            string strRet = null;
            if (values_.ContainsKey(key))
            {
                strRet = values_[key] as string;
            }
            return strRet;
        }

        /// <summary>
        /// Returns default(T) when the slot is null or holds another type. The 'is' test needs an
        /// exact boxed type, so a stored long 5 read as int gives 0 while a stored int 5 gives 5;
        /// an undefined key still throws, since the indexer is used.
        /// </summary>
        public T GetStructValue<T>(GlobalKeys key) where T : struct
        {
            return values_[key] is T ? (T)values_[key] : default(T);
        }

        /// <summary>
        /// Present means non-null, and an alias gives the same answer as the key it equals.
        /// </summary>
        public bool Contains(GlobalKeys key)
        {
            return (values_[key] != null);
        }

        /// <summary>
        /// 標準データリソースの相対パスを生成する.
        /// </summary>
        /// <param name="dataVersion">データバージョン</param>
        /// <returns>標準データリソースの相対パス</returns>
        public static string getSTDRelativePath(string dataVersion)
        {
            // Example: A000_000 gives Resources\A000_000\STD with the Windows separator.
            return System.IO.Path.Combine(RESOUCES_DIR_NAME, dataVersion, "STD");
        }

        /// <summary>
        /// マージした標準データリソースの相対パスを生成する.
        /// </summary>
        /// <param name="dataVersion">データバージョン</param>
        /// <returns>標準データリソースの相対パス</returns>
        public static string getMergedSTDRelativePath(string dataVersion)
        {
            // MergedData is joined to the version first, so A000_000 gives
            // Resources\A000_000\MergedData\STD.
            return getSTDRelativePath(System.IO.Path.Combine(dataVersion, "MergedData"));
        }

        /// <summary>
        /// WindowSettingInformationデータリソースの相対パスを生成する.
        /// </summary>
        /// <param name="dataVersion">データバージョン</param>
        /// <returns>WindowSettingInformationデータリソースの相対パス</returns>
        public static string getWindowSettingInformationRelativePath(string dataVersion)
        {
            // Example: A000_000 gives Resources\A000_000\WindowSettingInformation.
            return System.IO.Path.Combine(RESOUCES_DIR_NAME, dataVersion, "WindowSettingInformation");
        }

        /// <summary>
        /// WindowSettingInformationデータリソースの相対パスを生成する.
        /// </summary>
        /// <param name="dataVersion">データバージョン</param>
        /// <returns>WindowSettingInformationデータリソースの相対パス</returns>
        public static string getMergedWindowSettingInformationRelativePath(string dataVersion)
        {
            // Inserts MergedData the same way as getMergedSTDRelativePath:
            // Resources\A000_000\MergedData\WindowSettingInformation.
            return getWindowSettingInformationRelativePath(System.IO.Path.Combine(dataVersion, "MergedData"));
        }

        /// <summary>
        /// ParameterDetailsデータリソースの相対パスを生成する.
        /// </summary>
        /// <param name="dataVersion">データバージョン</param>
        /// <returns>ParameterDetailsデータリソースの相対パス</returns>
        public static string getParameterDetailsRelativePath(string dataVersion)
        {
            // The last segment already holds the STD folder and the file name joined by a
            // backslash; A000_000 gives Resources\A000_000\STD\ParameterDetails.zip.
            return System.IO.Path.Combine(RESOUCES_DIR_NAME, dataVersion, "STD\\ParameterDetails.zip");
        }

        /// <summary>
        /// ParameterDetailsデータリソースの相対パスを生成する.
        /// </summary>
        /// <param name="dataVersion">データバージョン</param>
        /// <returns>ParameterDetailsデータリソースの相対パス</returns>
        public static string getMergedParameterDetailsRelativePath(string dataVersion)
        {
            // Example: A000_000 gives Resources\A000_000\MergedData\STD\ParameterDetails.zip.
            return getParameterDetailsRelativePath(System.IO.Path.Combine(dataVersion, "MergedData"));
        }

        /// <summary>
        /// 共通のParameterDetailsリソース(排除されなかった機種配下のもの)の相対パスを生成する.
        /// </summary>
        /// <returns>ParameterDetailsリソースの相対パス</returns>
        public static string GetCommonParameterDetailsFile()
        {
            // Has no version segment, so the result is always
            // Resources\CommonData\ParameterDetails.zip.
            return System.IO.Path.Combine(RESOUCES_DIR_NAME, COMMON_DATA_DIR_NAME, "ParameterDetails.zip");
        }

        /// <summary>
        /// Visibilitiesデータリソースの相対パスを生成する.
        /// </summary>
        /// <param name="dataVersion">データバージョン</param>
        /// <returns>Visibilitiesデータリソースの相対パス</returns>
        public static string getVisibilitiesRelativePath(string dataVersion)
        {
            // Example: A000_000 gives Resources\A000_000\Visibilities.
            return System.IO.Path.Combine(RESOUCES_DIR_NAME, dataVersion, "Visibilities");
        }

        /// <summary>
        /// Visibilitiesデータリソースの相対パスを生成する.
        /// </summary>
        /// <param name="dataVersion">データバージョン</param>
        /// <returns>Visibilitiesデータリソースの相対パス</returns>
        public static string getMergedVisibilitiesRelativePath(string dataVersion)
        {
            // Example: A000_000 gives Resources\A000_000\MergedData\Visibilities.
            return getVisibilitiesRelativePath(System.IO.Path.Combine(dataVersion, "MergedData"));
        }

        /// <summary>
        /// 共通データファイルのディレクトリの相対パスを生成する.
        /// </summary>
        /// <returns>共通データファイルのディレクトリの相対パス</returns>
        public static string getCommonDataRelativePath()
        {
            // With no argument there is no version segment: Resources\CommonData.
            return System.IO.Path.Combine(RESOUCES_DIR_NAME, COMMON_DATA_DIR_NAME);
        }
        
        /// <summary>
        /// 指定データバージョン配下の共通データファイルのディレクトリの相対パスを生成する.
        /// </summary>
        /// <param name="dataVersion">標準データ配下なのか専用データ配下なのかを示す識別子(A000_000/CST)</param>
        /// <returns>共通データファイルのディレクトリの相対パス</returns>
        public static string getCommonDataRelativePath(string dataVersion)
        {
            // Puts the version between Resources and CommonData: A000_000 gives
            // Resources\A000_000\CommonData.
            return System.IO.Path.Combine(RESOUCES_DIR_NAME, dataVersion, COMMON_DATA_DIR_NAME);
        }

        /// <summary>
        /// 画像ディレクトリの相対パスを生成する.
        /// </summary>
        /// <returns>画像ディレクトリ</returns>
        public static string getImageRelativePath()
        {
            // Result: Resources\CommonData\img.
            return System.IO.Path.Combine(RESOUCES_DIR_NAME, COMMON_DATA_DIR_NAME, "img");
        }

        /// <summary>
        ///  指定データバージョン配下の画像ディレクトリの相対パスを生成する.
        /// </summary>
        /// <param name="dataVersion">標準データ配下なのか専用データ配下なのかを示す識別子(A000_000/CST)</param>
        /// <returns>画像ディレクトリの相対パス</returns>
        public static string getImageRelativePath(string dataVersion)
        {
            // Example: A000_000 gives Resources\A000_000\CommonData\img.
            return System.IO.Path.Combine(RESOUCES_DIR_NAME, dataVersion, COMMON_DATA_DIR_NAME, "img");
        }

        /// <summary>
        /// 使用しているデータのバージョンを取得する.
        /// </summary>
        /// <returns>使用しているデータのバージョン</returns>
        public static string getDataVersion()
        {
            var structure = GlobalVariableSet.Instance;
            string version = structure.GetValue(GlobalVariableSet.GlobalKeys.StandardDataVersion) as string;
            // The standard version wins; the special version is read only when the standard one is
            // null, empty or not a string, and the result is null when neither holds a string.
            if (string.IsNullOrEmpty(version))
            {
                version = structure.GetValue(GlobalVariableSet.GlobalKeys.SpecialDataVersion) as string;
            }
            return version;
        }

        /// <summary>
        /// An instance property that returns a static table, so every read through Instance yields
        /// the same shared ParameterValues.
        /// </summary>
        public ParameterValues ParameterValuesInstance
        {
            get
            {
                return parameterInstance;
            }
        }
        #endregion

        /// <summary>
        /// 候補値を保持する辞書をすべてクリアする
        /// </summary>
        public void ClearCandidateDictionary()
        {
            // This is the only way to register the same parameter and start position again,
            // because AddParameterCandidate uses Add. commonUnitsParameterNo and
            // commonPrecisionsParameterNo keep their keys after clearing, so the common lookups
            // fail until those tables are added again.
            candidateDic_.Clear();
        }

        /// <summary>
        /// パラメータの候補値を設定する
        /// </summary>
        /// <param name="paramNo">パラメータ番号</param>
        /// <param name="startPos">開始位置</param>
        /// <param name="candidate">候補値</param>
        /// <param name="candidate_val">候補値の内部値</param>
        /// <param name="mode">パラメーター候補値の格納モード</param>
        /// <returns>候補値設定成功の場合、true</returns>
        public bool AddParameterCandidate(string paramNo, string startPos, string candidate, string candidate_val, ParameterSetModes mode = ParameterSetModes.Other)
        {
            // Starts false, so lists of different lengths skip the loop and nothing is stored.
            bool result = false;
            Dictionary<string, int> candidate_dictionary = new Dictionary<string, int>();
            // Display strings and internal values are parallel '|' lists. Example: "mm|inch" with
            // "0|1" gives {mm→0, inch→1}, while "mm|inch" with "0" has lengths 2 and 1 and fails.
            string[] valueArray = candidate.Split('|');
            string[] valArray = candidate_val.Split('|');
            if (valueArray.Length == valArray.Length)
            {
                for (int i = 0; i < valueArray.Length; i++)
                {
                    int num = 0;
                    // A non-integer internal value stops the loop with result false and drops the
                    // partly built table; an empty candidate_val splits into one empty string,
                    // which fails here.
                    if (int.TryParse(valArray[i], out num))
                    {
                        // Add throws ArgumentException when the same display string appears twice
                        // in candidate.
                        candidate_dictionary.Add(valueArray[i], num);
                        result = true;
                    }
                    else
                    {
                        result = false;
                        break;
                    }
                }
            }
            if (result)
            {
                // The key joins paramNo and startPos with '_', so P100 and 0 give P100_0; a second
                // call with the same pair throws ArgumentException unless ClearCandidateDictionary
                // ran in between.
                candidateDic_.Add(paramNo + "_" + startPos, candidate_dictionary);
                // Unit or Precision mode records this key for the common lookups; a later call in
                // the same mode replaces it.
                if (mode == ParameterSetModes.Unit)
                {
                    commonUnitsParameterNo = paramNo + "_" + startPos;
                }
                else if (mode == ParameterSetModes.Precision)
                {
                    commonPrecisionsParameterNo = paramNo + "_" + startPos;
                }
            }
            return result;
        }

        /// <summary>
        /// パラメータの候補値を取得する
        /// </summary>
        /// <param name="paramNo">パラメータ番号</param>
        /// <param name="startPos">開始位置</param>
        /// <param name="target">候補値</param>
        /// <param name="val">候補値の内部値</param>
        /// <returns>候補値取得成功の場合、true</returns>
        public bool GetCandidateValue(string paramNo, string startPos, string target, out int val)
        {
            val = 0;
            // Builds the same paramNo_startPos key that AddParameterCandidate stores.
            string key = paramNo + "_" + startPos;
            return GetCandidateValueSub(key, target, out val);
        }
        public bool GetCandidateValue(string paramNo, string target, out int val)
        {
            val = 0;
            // paramNo is used as the whole key, so it matches only when the caller passes the
            // joined form such as P100_0, since every stored key contains the '_' separator.
            string key = paramNo;
            return GetCandidateValueSub(key, target, out val);
        }
        /// <summary>
        /// コモンユニットの候補値を取得する
        /// </summary>
        /// <param name="target">候補値</param>
        /// <param name="val">候補値の内部値</param>
        /// <returns>候補値取得成功の場合、true</returns>
        public bool GetCommonUnitValue(string target, out int val)
        {
            val = 0;
            // Looks up the key recorded by the last Unit-mode AddParameterCandidate; while none is
            // recorded it finds nothing and returns false with val 0.
            return GetCandidateValueSub(commonUnitsParameterNo, target, out val);
        }

        /// <summary>
        /// コモン精度の候補値を取得する
        /// </summary>
        /// <param name="target">候補値</param>
        /// <param name="val">候補値の内部値</param>
        /// <returns>候補値取得成功の場合、true</returns>
        public bool GetCommonPrecisionValue(string target, out int val)
        {
            val = 0;
            // Same as GetCommonUnitValue, using the key recorded by the last Precision-mode add.
            return GetCandidateValueSub(commonPrecisionsParameterNo, target, out val);
        }

        /// <summary>
        /// 辞書から候補値を取得する
        /// </summary>
        /// <param name="key">辞書のキー</param>
        /// <param name="target">候補値</param>
        /// <param name="val">候補値の内部値</param>
        /// <returns>候補値取得成功の場合、true</returns>
        private bool GetCandidateValueSub(string key, string target, out int val)
        {
            // Both the table and the display string must exist; otherwise val stays 0 and the
            // result is false. With {mm→0, inch→1}, inch gives 1 and cm gives false, and the match
            // is exact and case-sensitive.
            bool result = false;
            val = 0;
            if (candidateDic_.ContainsKey(key))
            {
                Dictionary<string, int> candidate_dictionary = candidateDic_[key];
                if (candidate_dictionary.ContainsKey(target))
                {
                    val = candidate_dictionary[target];
                    result = true;
                }
            }
            return result;
        }

        /// <summary>
        /// パラメータの候補値をリストボックス形式で返し、現在の値をリストボックスのIndex番目として返す
        /// </summary>
        /// <param name="paramNo">パラメータ番号</param>
        /// <param name="startPos">開始位置</param>
        /// <param name="val">内部値</param>
        /// <param name="target">表示に使用する候補値</param>
        /// <returns>候補値取得成功の場合、true</returns>
        public bool GetCandidate(string paramNo, string startPos, int val, out string target)
        {
            target = "";
            string key = paramNo + "_" + startPos;
            // Builds the paramNo_startPos key, then maps the internal value back to its display
            // string.
            return GetCandidateSub(key, val, out target);
        }

        public bool GetCandidate(string paramNo, int val, out string target)
        {
            target = "";
            // Like GetCandidateValue's two-key overload, this matches only a paramNo already in
            // joined form such as P100_0.
            var key = paramNo;
            return GetCandidateSub(key, val, out target);
        }
        /// <summary>
        /// コモンユニットの候補値をリストボックス形式で返し、現在の値をリストボックスのIndex番目として返す
        /// </summary>
        /// <param name="val">内部値</param>
        /// <param name="target">表示に使用する候補値</param>
        /// <returns>候補値取得成功の場合、true</returns>
        public bool GetCommonUnit(int val, out string target)
        {
            // Reverse lookup in the table recorded as the common unit; it returns false with an
            // empty target when no such table is registered.
            return GetCandidateSub(commonUnitsParameterNo, val, out target);
        }

        /// <summary>
        /// コモン精度の候補値をリストボックス形式で返し、現在の値をリストボックスのIndex番目として返す
        /// </summary>
        /// <param name="val">内部値</param>
        /// <param name="target">表示に使用する候補値</param>
        /// <returns>候補値取得成功の場合、true</returns>
        public bool GetCommonPrecision(int val, out string target)
        {
            // Reverse lookup in the table recorded as the common precision.
            return GetCandidateSub(commonPrecisionsParameterNo, val, out target);
        }

        /// <summary>
        /// コモン精度の数値を返す
        /// </summary>
        /// <param name="value">内部値</param>
        /// <param name="precision">コモン精度の数値</param>
        /// <returns>候補値取得成功の場合、true</returns>
        public bool GetCommonPrecision(int value, out double precision)
        {
            // Works in two steps: it maps the internal value back to its display string, then
            // parses that string as a double in the current culture. With {0.1→1, 0.01→2}, value 2
            // gives 0.01; a non-numeric display string gives false with precision 0.
            precision = 0.0d;
            string target = string.Empty;
            // コモン精度の候補値を返す
            if (!GetCandidateSub(commonPrecisionsParameterNo, value, out target))
            {
                return false;
            }
            // コモン精度の候補値が数値でない場合
            if (!double.TryParse(target, out precision))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 辞書から候補値をリストボックス形式で返し、現在の値をインデックスとして返す
        /// </summary>
        /// <param name="key">辞書のキー</param>
        /// <param name="val">内部値</param>
        /// <param name="target">表示に使用する候補値</param>
        /// <returns>候補値取得成功の場合、true</returns>
        private bool GetCandidateSub(string key, int val, out string target)
        {
            // Reverse lookup from internal value to display string: ContainsValue and the loop
            // each scan the table. When two display strings share one internal value, the first
            // one the enumeration yields is returned. With {mm→0, inch→1}, val 1 gives inch.
            bool result = false;
            target = "";
            if (candidateDic_.ContainsKey(key))
            {
                Dictionary<string, int> candidate_dictionary = candidateDic_[key];
                if (candidate_dictionary.ContainsValue(val))
                {
                    foreach (KeyValuePair<string, int> pair in candidate_dictionary)
                    {
                        if (pair.Value == val)
                        {
                            target = pair.Key;
                            result = true;
                            break;
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// デフォルトのデータバージョン
        /// </summary>
        public const string DefaultDataVersion = "A000_000";
    }
}
