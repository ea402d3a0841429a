/*
 * Wraps one USB connection to a controller and presents it as reads and writes of numbered device
 * registers: bits, 16-bit words and 32-bit longs. It also offers streaming oscilloscope, spectrum
 * and FFT capture, plus helpers that decode model, power, motor and restart state from fixed
 * register addresses. Every register exchange builds an 8-byte header (2-byte command, 1-byte
 * device code, 3-byte device number, 2-byte count), writes it on pipe 1 and reads a 4-byte status
 * and any data back on pipe 0 while holding pipeLock; captured samples arrive as 64-byte packets
 * on pipe 2. Failures go through UsbThrow, which turns the device status or the driver error into
 * errorMessageCode and throws UsbException while throwException is set. With IsDebugMode on, no
 * USB traffic happens and registers live in in-memory dictionaries that SetDebugDevice can seed.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Diagnostics;
using System.Xml;
using ZalroRo.Common.Usb;
using ZalroRo.Common.Utility;

namespace ZalroRo.Application.Usb
{
    /// <summary>
    /// VCⅡ-C USB Controller Mnemonic
    /// </summary>
    public class Usb
    {
        #region Singleton

        /// <summary>
        /// Holds the one instance that GetUsbObjet hands out; it is created on the first call and
        /// kept in this static field for every later call.
        /// </summary>
        private static Usb usbObject = null;

        /// <summary>
        /// インスタンスを取得する
        /// </summary>
        /// <returns></returns>
        public static Usb GetUsbObjet()
        {
            // The private constructor is reached only from here, so the first caller pays for the
            // driver probe and the XML table loading the constructor performs.
            if (usbObject == null)
            {
                usbObject = new Usb();
            }
            return usbObject;
        }
        #endregion

        /// <summary>
        /// Runs once through GetUsbObjet. It builds the reverse device map, tries to create the
        /// driver wrapper, resets the connection state and loads the model and extension-board
        /// tables from files. No USB traffic happens here; the device is opened later by
        /// OpenDevice.
        /// </summary>
        private Usb()
        {
            // deviceMarkMap is static and built once by reversing deviceTypeMap, so DeviceMark
            // returns "" for every type until the first instance exists. Each device code appears
            // once in deviceTypeMap, so each code gets one mark; for example DeviceSRW maps back
            // to "rw" and Device_RT to "RT".
            if(deviceMarkMap == null)
            {
                deviceMarkMap = new Dictionary<DeviceTypes, string>();
                foreach (string key in deviceTypeMap.Keys)
                {
                    deviceMarkMap[deviceTypeMap[key]] = key;
                }
            }

            // A failure to create the driver wrapper is caught so that the object still exists
            // with usbDevice null. ReOpenDevice then reports UsbAccessNG, DeviceErrorCode reports
            // ErrorOther, SystemErrorCode returns -1 and SystemErrorMessage returns a fixed text
            // instead of asking the driver.
            try
            {
                usbDevice = new UsbDevice();
            }
            catch (Exception e)
            {
                DebugLogging("!!! No Win USB Drivers Or C++ Redistributable DLL !!!!");
                DebugLogging(" Error " + e.Message + "\n " + e.StackTrace);
                FlushDebugLog();
                usbDevice = null;
            }
            // While throwException is true, UsbThrow throws UsbException. The many call sites
            // written as 'return UsbThrow();' therefore depend on this flag: it decides whether
            // callers see an exception or a plain false result.
            throwException = true;
            isOpen = false;
            IsOpenReason = USBCloseReason.NoReason;

            // Debug
            debugDeviceData = new Dictionary<DeviceTypes, Dictionary<int, UInt32>>();
            // The debug stores start empty and fill on first access. A read of an address never
            // written creates it with 0 (or false for bits) rather than failing, so later reads
            // return the same value.
            debugBitDeviceData = new Dictionary<int, bool>();

            // ファンクション情報のファイルをロードしておく
            InitFunctionInfo();
            // 拡張ボードのファイルをロードしておく
            InitExtentionBoardInfo();
        }

        #region Public Enum

        /// <summary>
        /// Values 0-2 come from the hundreds digit of VC2's D851 in MotorType, and 3-5 from the VPS
        /// CN70 code; MotorUnKnown is what VPH and unlisted series get. UnKnow and TYPEUNKNOWN are
        /// aliases declared before the member they name, which C# allows inside an enum, so all
        /// three compare equal at 99.
        /// </summary>
        public enum MotorTypes
        {
            /// <summary>
            /// τ
            /// </summary>
            MotorTau = 0,
            /// <summary>
            /// SM
            /// </summary>
            MotorSM = 1,
            /// <summary>
            /// IM
            /// </summary>
            MotorIM = 2,
            /// <summary>
            /// DCVPS回転形
            /// </summary>
            MotorRotedVPS = 3,
            /// <summary>
            /// DCVPSリニア形
            /// </summary>
            MotorLinearVPS = 4,
            /// <summary>
            /// DCVPSディスク形
            /// </summary>
            MotorDiscVPS = 5,
            /// <summary>
            /// DCVPH回転形
            /// </summary>
            MotorRotedVPH = 6,
            /// <summary>
            /// DCVPHリニア形
            /// </summary>
            MotorLinearVPH = 7,
            /// <summary>
            /// DCVPHディスク形
            /// </summary>
            MotorDiscVPH = 8,
            UnKnow = MotorUnKnown, TYPEUNKNOWN = MotorUnKnown,
            /// <summary>
            /// 不明
            /// </summary>
            MotorUnKnown = 99,
            /// <summary>
            /// モータレスでない
            /// </summary>
            NOT_MOTORLESS = 100
        }
        /// <summary>
        /// Returned by MotorExType from the high byte of N200 (1-3 select SM, IM or TauDisc). For
        /// any other high byte the choice comes from D621: 0 gives TauLinear and any other value
        /// ServoCompass.
        /// </summary>
        public enum MotorExTypes
        {
            /// <summary>
            /// SM
            /// </summary>
            MotorExSM = 1,
            /// <summary>
            /// IM
            /// </summary>
            MotorExIM = 2,
            /// <summary>
            /// τDisc
            /// </summary>
            MotorExTauDisc = 3,
            /// <summary>
            /// τLinear
            /// </summary>
            MotorExTauLinear = 4,
            /// <summary>
            /// サーボコンパス
            /// </summary>
            MotorExServoCompass = 5
        }

        /// <summary>
        /// Member values are the volts themselves, so the VPS and VPH paths of VoltageType cast the
        /// raw register value directly (a reading of 200 becomes VoltageAC200). VC2 instead maps
        /// its last decimal digit 0, 1 or 2 onto these members.
        /// </summary>
        public enum VoltageTypes
        {
            VoltageAC100 = 100,
            VoltageAC200 = 200,
            VoltageAC400 = 400,
        }

        /// <summary>
        /// Reflect and NG are aliases of Restart, so all three compare equal at 0 and Enum.ToString
        /// may print any of those names for the value.
        /// </summary>
        public enum ParameterStatus
        {
            /// <summary>
            /// 再起動が必要
            /// </summary>
            Restart = 0,
            /// <summary>
            /// リセットの実行で更新可能
            /// </summary>
            Reset = 1,
            /// <summary>
            /// 異経路変更していても特に、リセット・再起動が必要ではない状態
            /// </summary>
            None = 2,
            /// <summary>
            /// 反映（再起動して反映する）
            /// </summary>
            Reflect = Restart,
            /// <summary>
            /// 再起動が必要（CheckDeviceRestart が確認する状態）
            /// </summary>
            NG = Restart
        }

        public enum AbsTransferRequestResult
        {
            Running = -1,
            NoRunning = 0,
            Normal = 1,
            WriteImpossible = 2,
            FlashDeleteImpossible = 3,
            CompareError = 4,
            CheckSumError = 5,
            FlashWriteError = 6
        }

        public enum AbsTransferRequestSwitch
        {
            AbsCorrectDataWrite = 1,
            IPUUserDataWrite = 2,
            IPUParameterDataWrite = 3,

            AbsCorrectDataCompare = 4,
            IPUUserDataCompare = 5,
            IPUParameterDataCompare = 6,
        }

        /// <summary>
        /// Chooses how the array overload of oscSetting encodes a channel's device byte. Word adds
        /// Osc_MW (0x90), Long adds 0x80 only when SeriesType() reports VC2, and Normal leaves the
        /// code as it is; only device codes 0-5 are adjusted at all.
        /// </summary>
        public enum OscAccessTypes : int
        {
            OscAccessNormal = 0,
            OscAccessWord = 1,
            OscAccessLong = 2
        }
        #endregion

        #region パブリック定数
        /// <summary>
        /// Fallback VPH model name used by InitFunctionInfo when settings.cxmdi yields no entries:
        /// register value "1" maps to "HA", and "HA" maps to kind "0".
        /// </summary>
        private const string VPH_DEFAULT_FUNCTION = "HA";
        private const string VPH_DEFAULT_FUNCTION_VALUE = "1";
        private const string VPH_DEFAULT_FUNCTION_KIND = "0";
        /// <summary>
        /// Returned by every *TypeByKind, *TypeByData and VPSMotorClassification lookup that finds
        /// no matching table entry.
        /// </summary>
        public const string UNKNOWN_DEVICE_FUNCTION = "UnKnown";
        #endregion

        #region プライベート定数
        /// <summary>
        /// Status bit 7 (0x80, which UsbErrorTypes lists as UsbErrorEepRom) marks a response that
        /// ReadNByteData and WriteNByteData retry instead of reporting as an error.
        /// </summary>
        private const int BIT_FLAG_7 = 0x80;
        /// <summary>
        /// 56 bytes is 28 words or 14 longs, the same counts the debug-mode word and long reads
        /// accept.
        /// </summary>
        public const int COMMUNICATE_AT_ONCE_MAX_BYTE = 56;
        /// <summary>
        /// Event id passed to Logger.Error by the two oscilloscope receive methods whenever a pipe
        /// 2 read fails.
        /// </summary>
        private const int LOG_EVENT_ID = 20603;
        #endregion

        #region USB Variables
        /// <summary>
        /// Lock状態
        /// </summary>
        private Usb.LockTypes lockType;

        /// <summary>
        /// Lockしたオブジェクトを記録する
        /// </summary>
        private object lockObject;


        /// <summary>
        /// Read only by UsbThrow; it selects between throwing UsbException and returning false.
        /// </summary>
        private bool throwException;

        /// <summary>
        /// 対象デバイスのUSB Interface Device Class;
        /// </summary>
        private Guid targetGuid;

        /// <summary>
        /// 同じUSB Interface Device Class 内のデバイス番号
        /// </summary>
        private int deviceNumber;

        /// <summary>
        /// USB 制御クラス
        /// </summary>
        private UsbDevice usbDevice;
        /// <summary>
        /// Serialises each command and response pair, so one thread's pipe 1 write and pipe 0 read
        /// cannot interleave with another thread's. C# lock is re-entrant, so methods already
        /// holding it may call WriteWordData, whose WriteNByteData takes the same lock again on the
        /// same thread.
        /// </summary>
        private object pipeLock = new object();

        /// <summary>
        /// 振る舞いがおかしいときの回避フラグ
        /// </summary>
        private bool fftResponceStartTurn;

        /// <summary>
        /// FFT のデータ取得状況
        /// 0 はじめ、 
        /// </summary>
        private int fftResponceDataFlg;

        /// <summary>
        /// USBエラーの状態の記録
        /// </summary>
        private int errorMessageCode;

        /// <summary>
        /// USBエラーの状態の記録
        /// </summary>
        private int statusCode;

        /// <summary>
        /// USB 接続状態
        /// </summary>
        private bool isOpen;

        /// <summary>
        /// デバッグログ
        /// </summary>
        private DebugLog debugLog;
        /// <summary>
        /// Guards debugLog for Log, Flush and Close so that messages from several threads do not
        /// interleave in the file.
        /// </summary>
        private object debugLogLock = new object();

        /// <summary>
        /// デバッグ用の強制ログインフラグ
        /// </summary>
        private bool isDebugLogging;

        /// <summary>
        /// デバッグ中？
        /// </summary>
        private bool isDebugMode;

        /// <summary>
        /// デバッグ用のデバイスRAMデータ保持場所
        /// </summary>
        private Dictionary<DeviceTypes, Dictionary<int, UInt32>> debugDeviceData;

        /// <summary>
        /// デバッグのビットデータ保持場所
        /// </summary>
        private Dictionary<int, bool> debugBitDeviceData;

        /// <summary>
        /// デバッグ用：オシロ表示中か？
        /// </summary>
        private bool isOscRun;

        /// <summary>
        /// デバッグ用：オシロデータのカウント
        /// </summary>
        private int oscDebugDataCount;

        /// <summary>
        /// 再起動完了フラグ
        /// </summary>
        private bool isRestarted_;

        /// <summary>
        /// When set to AccessEnable, every read asked with AccessModeCheck.AccessFollow is refused
        /// through UsbThrow before any USB traffic. The write methods do not consult it at all.
        /// </summary>
        private AccessMode accessMode;

        /// <summary>
        /// 自己診断モードの開始、終了カウント
        /// </summary>
        private int selfDiagnosisCnt_;

        /// <summary>
        /// Cached copy of D900, set by UpdateSelfDiagnosisMode and reset to Normal by CloseDevice.
        /// StartSelfDiagnosisMode writes only while this cache says Normal, so the cache gates that
        /// write even when the device state has changed.
        /// </summary>
        private SelfDiagnosisModes selfDiagnosisMode_;

        /// <summary>
        /// Reverse of deviceTypeMap (device code to text mark), filled in the constructor and used
        /// by DeviceMark and DeviceString.
        /// </summary>
        private static Dictionary<DeviceTypes, string> deviceMarkMap;

        #endregion

        #region パブリック定数

        /// <summary>
        /// Pipe 1 carries command packets out, pipe 0 brings status and data back, and pipe 2
        /// streams capture packets. ReOpenDevice gives pipes 0 and 1 a timeout of 3000 and pipe 2 a
        /// timeout of 1000.
        /// </summary>
        private const int pipe0 = 0;
        private const int pipe1 = 1;
        public const int pipe2 = 2;

        /// <summary>
        /// VPS LOW SPEEDオシロスコープ
        /// </summary>
        private const int Osc_MWL = 0x80;


        /// <summary>
        /// VPSオシロスコープ
        /// </summary>
        private const int Osc_MW = 0x90;

        /// <summary>
        /// The numeric value is the device-code byte SetDevieCode puts in every packet; for example
        /// DeviceR sends 1 and Device_RT sends 152. The many aliases share those values, so
        /// Enum.ToString on such a value may print any alias. That affects the log text of
        /// OscSetting but never the bytes sent.
        /// </summary>
        public enum DeviceTypes : int
        {
            DeviceD = 0,

            DeviceR = 1,

            DeviceCN = 2,

            DeviceN = 3,

            DeviceP = 4,

            DeviceQ = 5,

            DeviceSR = 6,

            DeviceSRW = 7,

            DeviceX = 16,

            Device_RT = 152,

            DeviceZ = 153,

            // W：装置の状態ワード（D900 装置モード、D972 反映状態、D973 リセットフラグ）と同じ D
            W = DeviceD,

            M = 9,
            // 画面ごとのデバイスの呼び名。D：状態・測定のワード（46、224、486、900～902、956、972、978、4110 など）
            D = DeviceD, WORD_DEVICE = DeviceD, CommonDev = DeviceD, U16 = DeviceD, SFR = DeviceD, Speed = DeviceD, Status = DeviceD,
            eeprom = DeviceD, Controller = DeviceD, Data = DeviceD, VALUE_RAM = DeviceD, DataMemory = DeviceD, Common = DeviceD, COMMON = DeviceD,
            Analog = DeviceD, L_TYPE = DeviceD, L_Type = DeviceD, ObdeLor = DeviceD, ROM = DeviceD, StatusArea = DeviceD, TableArea = DeviceD,
            ＶＰ = DeviceD, PRM_R = DeviceD, MW = DeviceD, DEVICE_EXT = DeviceD, MainControl = DeviceD, WOR = DeviceD,
            // R：ロングデバイス（パラメータ P000 = R5000 から、1036、1208、3012、7518、14400 など）
            R = DeviceR, LONG_DEVICE = DeviceR, MotorDev = DeviceR, U32 = DeviceR, Position = DeviceR, RAM = DeviceR, ram = DeviceR,
            Parameter = DeviceR, Amplifier = DeviceR, Driver = DeviceR, IPD = DeviceR, N_SEV = DeviceR, Dratelio = DeviceR, d = DeviceR,
            D_TYPE = DeviceR, Ram = DeviceR, Remote = DeviceR, PGMR = DeviceR, P_Type = DeviceR, Sweep = DeviceR, PWM_Ram = DeviceR,
            System = DeviceR, SYSTEM = DeviceR, rom = DeviceR, UDB = DeviceR, ToMotor = DeviceR, Eeprom = DeviceR, POSITION = DeviceR,
            RcpMemory = DeviceR, FB01 = DeviceR, DEVICE_INT = DeviceR,
            // X：入力ビット、N、rw（Rw、Ry）、r（Rx）、M
            X = DeviceX, IO = DeviceX, input = DeviceX, RAMDEBUG = DeviceX, UserRegister = DeviceX, Norm = DeviceN, N = DeviceN,
            Rw = DeviceSRW, Ry = DeviceSRW, Rx = DeviceSR, m = M,
            // SplitDeviceCode が書き換える初期値
            Dummy = INVALID_DEVICE_NAME, Word = INVALID_DEVICE_NAME, CD = INVALID_DEVICE_NAME, ZR = INVALID_DEVICE_NAME,
            ERROR = INVALID_DEVICE_NAME, Error = INVALID_DEVICE_NAME, Constant = INVALID_DEVICE_NAME, Writable = INVALID_DEVICE_NAME,
            /// <summary>
            /// The -1 that the invalid aliases share. deviceTypeMap has no entry for it, so
            /// DeviceMark returns "" for it.
            /// </summary>
            INVALID_DEVICE_NAME = -1
        }

        /// <summary>
        /// Member values are not ordered by name (VPS is 10, SSP 11, VC2 20, VPH 30). The code
        /// compares series only with ==, so only the exact values matter.
        /// </summary>
        public enum SeriesTypes : int
        {
            SeriesNotDefined = 0,
            SeriesSSP = 11,
            SeriesVC2 = 20,
            SeriesVPS = 10,
            SeriesVPH = 30,
            // SeriesType が返すシリーズの、画面ごとの呼び名（VCZ は VPS、VC2600LED は VC2）
            VC2 = SeriesVC2, VC2600LED = SeriesVC2, VPS = SeriesVPS, VCZ = SeriesVPS, VPH = SeriesVPH, VG1000_VPH = SeriesVPH,
        }

        /// <summary>
        /// Default register addresses for the identification reads. Each Type/No pair is exposed as
        /// text such as "D118" by a property, and that property's setter reparses the text with
        /// SplitDeviceCode, whose out parameters are these fields themselves.
        /// </summary>
        private DeviceTypes seriesDeviceType = DeviceTypes.DeviceD; // D118
        private int seriesDeviceNo = 118;
        private DeviceTypes vc2TypeDeviceType = DeviceTypes.DeviceD; // D853
        private int vc2TypeDeviceNo = 853;
        private DeviceTypes vpsTypeDeviceType = DeviceTypes.DeviceD; // D90
        private int vpsTypeDeviceNo = 90;
        private DeviceTypes vphTypeDeviceType = DeviceTypes.DeviceR; // R14400
        private int vphTypeDeviceNo = 14400;
        private DeviceTypes extensionBordDeviceType = DeviceTypes.DeviceD; // D28
        private int extensionBordDeviceNo = 28;
        private DeviceTypes seriesVersionDeviceType = DeviceTypes.DeviceD; // D9032
        private int seriesVersionDeviceNo = 9032;
        private DeviceTypes softVersionVPSDeviceType = DeviceTypes.DeviceD; // D94
        private int softVersionVPSDeviceNo = 94;
        /// <summary>
        /// The SJ number and its revision share vc2SjnoDeviceType. Setting either VC2SjnoDeviceNo
        /// or VC2SjrevnoDeviceNo therefore changes the device type used for both reads in GetSJNo.
        /// </summary>
        private DeviceTypes vc2SjnoDeviceType = DeviceTypes.DeviceD; // D118（および119）
        private int vc2SjnoDeviceNo = 118;
        private int vc2SjrevnoDeviceNo = 119;
        /// <summary>
        /// Same sharing as VC2: both VPS properties write vpsSjnoDeviceType, so the two numbers are
        /// always read from one device type.
        /// </summary>
        private DeviceTypes vpsSjnoDeviceType = DeviceTypes.DeviceD; // D98（および99）
        private int vpsSjnoDeviceNo = 98;
        private int vpsSjrevnoDeviceNo = 99;
        /// <summary>
        /// Both VPH numbers default to 420. GetSJNo reads only the first one, as a long, and
        /// reports a fixed revision for VPH.
        /// </summary>
        private DeviceTypes vphSjnoDeviceType = DeviceTypes.DeviceD; // D420
        private int vphSjnoDeviceNo = 420;
        private int vphSjrevnoDeviceNo = 420;
        private DeviceTypes vc2CapacityDeviceType = DeviceTypes.DeviceD; // D850
        private int vc2CapacityDeviceNo = 850;
        private DeviceTypes vpsCapacityDeviceType = DeviceTypes.DeviceD; // D91
        private int vpsCapacityDeviceNo = 91;
        /// <summary>
        /// VPH capacity is read as a long, so R14000 covers the register pair 14000-14001 mentioned
        /// beside it.
        /// </summary>
        private DeviceTypes vphCapacityDeviceType = DeviceTypes.DeviceR; // R14000（および14001）
        private int vphCapacityDeviceNo = 14000;
        private DeviceTypes vc2VoltageDeviceType = DeviceTypes.DeviceD; // D851
        private int vc2VoltageDeviceNo = 851;
        private DeviceTypes vpsVoltageDeviceType = DeviceTypes.DeviceD; // D92
        private int vpsVoltageDeviceNo = 92;
        private DeviceTypes vphVoltageDeviceType = DeviceTypes.DeviceR; // R14002
        private int vphVoltageDeviceNo = 14002;
        private DeviceTypes vphPowerTypeDeviceType = DeviceTypes.DeviceR; // R14004
        private int vphPowerTypeDeviceNo = 14004;
        /// <summary>
        /// Motor number address used by GetMotorNo; it is read as a long, so R0 covers R0 and R1.
        /// </summary>
        private DeviceTypes motorNoDeviceType = DeviceTypes.DeviceR; // R0
        private int motorNoDeviceNo = 0;

        /// <summary>
        /// Lookup tables filled by InitFunctionInfo. The *DataInfoDic maps hold a register value,
        /// as a single "n" or an inclusive range "min:max", mapped to a model name. The
        /// *KindInfoDic maps hold a model name mapped to its kind number as text.
        /// vpsModelClsInfoDic holds a value or range mapped to a motor classification.
        /// </summary>
        private Dictionary<String, String> vc2ModelDataInfoDic = new Dictionary<String, String>();
        private Dictionary<String, String> vc2ModelKindInfoDic = new Dictionary<String, String>();
        private Dictionary<String, String> vpsModelDataInfoDic = new Dictionary<String, String>();
        private Dictionary<String, String> vpsModelKindInfoDic = new Dictionary<String, String>();
        private Dictionary<String, String> vpsModelClsInfoDic = new Dictionary<String, String>();
        private Dictionary<String, String> vphModelDataInfoDic = new Dictionary<String, String>();
        private Dictionary<String, String> vphModelKindInfoDic = new Dictionary<String, String>();
        /// <summary>
        /// Board value (as decimal text) mapped to "restriction:name"; filled by
        /// InitExtentionBoardInfo and read by CheckFunctionRestriction.
        /// </summary>
        private Dictionary<String, String> extentionBordInfoDic = new Dictionary<String, String>();

        /// <summary>
        /// 通信口状態のデバイス(初期値 D224 Long)
        /// </summary>
        private DeviceTypes functionModeDeviceType_ = DeviceTypes.DeviceD;
        /// <summary>
        /// SetFunctionModeAddress replaces this address and its size; GetFunctionMode reads through
        /// GetDeviceValue using the stored size.
        /// </summary>
        private int functionModeDeviceNo_ = 224;
        private DeviceSizes functionModeDeviceSize_ = DeviceSizes.Long;

        /// <summary>
        /// 再起動チェックのデバイス(初期値 D979 Word)
        /// </summary>
        private DeviceTypes rebootSwitchDeviceType_ = DeviceTypes.DeviceD;
        /// <summary>
        /// SetRebooltSwitchAddress replaces this address and size; IsAvailableReboot treats a read
        /// value of 0 as reboot allowed.
        /// </summary>
        private int rebootSwitchDeviceNo_ = 979;
        private DeviceSizes rebooltSwitchDeviceSize_ = DeviceSizes.Word;
        #endregion

        #region パルブリック定数 (switチェックコード定数)
        /// <summary>
        /// Strings returned by GetMotorClassification; callers compare against these constants, so
        /// the LINER spelling is part of the returned value.
        /// </summary>
        public const string CLASSIFICATION_ENG_IM = "IM";
        public const string CLASSIFICATION_ENG_SM = "SM";
        public const string CLASSIFICATION_ENG_DISC = "DISC";
        public const string CLASSIFICATION_ENG_LINER = "LINER";
        public const string CLASSIFICATION_ENG_SERVO_COMPASS = "SERVO COMPASS";
        public const string CLASSIFICATION_ENG_UNKNOWN = "Unknown";
        #endregion

        #region パブリック定数
        /// <summary>
        /// The value fills the first two bytes of every packet. Codes 1-6 are register reads and
        /// writes for bits, words and longs, and 0x10-0x12, 0x20-0x22 and 0x30-0x32 set up, start
        /// and stop oscilloscope, spectrum and FFT capture. 0x41 is the write command the VPS and
        /// VPH absolute-position paths use.
        /// </summary>
        private enum CommandTypes : int
        {
            CommandBitRead = 1,
            CommandBitWrite = 2,
            CommandWordRead = 3,
            CommandWordWrite = 4,
            CommandLongRead = 5,
            CommandLongWrite = 6,
            CommandOscSetting = 0x10,
            CommandOscStart = 0x11,
            CommandOscStop = 0x12,
            CommandSpectrumSetting = 0x20,
            CommandSpectrumStart = 0x21,
            CommandSpectrumStop = 0x22,
            CommandFftSetting = 0x30,
            CommandFftStart = 0x31,
            CommandFftStop = 0x32,
            CommandAbsPosCrctRead = 0x40,
            CommandAbsPosCrctWrite = 0x41
        }

        /// <summary>
        /// Bits of the status byte inside each pipe 2 packet. The receive methods store samples
        /// only when both 0x10 and 0x20 are clear (s &amp; 0x30 == 0), and return 0x20 themselves
        /// for an empty or short read. -1 is returned after a timeout or driver error when UsbThrow
        /// does not throw.
        /// </summary>
        public enum Pipe2StatusTypes : int
        {
            Pipe2StatusBufferOver = 0x10,
            Pipe2StatusBufferEmpty = 0x20,
            Pipe2StatusEnabeleReDraw = 0x40,
            Pipe2StatusUsbError = -1
        }

        #endregion

        #region 型定義
        /// <summary>
        /// Bit values of the response status word. UsbErrorMessageCode turns 0x01-0x08 into
        /// 3501-3508 and 0x20-0x80 into 3512-3518, while 0x10 maps to 0. Bit 0x80 alone also marks
        /// a busy reply that the register loops retry.
        /// </summary>
        private enum UsbErrorTypes : int
        {
            UsbErrorCommand = 0x01,
            UsbErrorDevice = 0x02,
            UsbErrorReadWriteSize = 0x04,
            UsbErrorWriteDataError = 0x08,
            UsbErrorFormat = 0x10,
            UsbErrorOscData = 0x20,
            UsbErrorOscEntry = 0x40,
            UsbErrorEepRom = 0x80
        }

        /// <summary>
        /// アクセスモード
        /// </summary>
        public enum AccessMode : int
        {
            /// <summary>
            /// AccessEnable blocks every read asked with AccessFollow; AccessAble lets all reads
            /// through.
            /// </summary>
            AccessAble = 0,
            AccessEnable = 1,
        }

        /// <summary>
        /// Only AccessFollow and its aliases make a read test AccessModeProperty; every other value
        /// skips the test. That includes the unnumbered names after Exceptration, which take 4, 5
        /// and upwards by C# enum rules.
        /// </summary>
        public enum AccessModeCheck : int
        {
            AccessFollow = 0,
            AccessForce = 1,
            None = 2,
            Exceptration = 3,
            // 画面ごとの読み込み方（AccessFollow 以外はアクセスモードを確かめずに読む）
            g, AccessDevelopment, direct, ACCESS_ANY, Disable, IsTouch, Monitor, UsbOnly, Raw, OnlySaveBind, MESUREMENT,
            ERROR, DontAccess, READ_WRITE_ON, Disnable,
            none = None,
            // アクセスモードを確かめる読み込み
            Normal = AccessFollow, NORMAL = AccessFollow, Nomal = AccessFollow, Standard = AccessFollow, DoAccessModeCheck = AccessFollow,
            Check = AccessFollow, CHECK = AccessFollow, WithProtect = AccessFollow, ACCESS = AccessFollow, READ = AccessFollow,
            CheckChange = AccessFollow, ReadAccess = AccessFollow, CheckMode2 = AccessFollow,
            // アクセスモードを確かめない読み込み
            AccessModeCheckOff = AccessForce, CheckOff = AccessForce, CHECK_OFF = AccessForce, NO_MODE_CHECK = AccessForce, NOCHECK = AccessForce,
            NON_CHECK = AccessForce, Off = AccessForce, FlagOff = AccessForce, No = AccessForce,
        }

        /// <summary>
        /// 通信口の状態
        /// </summary>
        public enum NetworkModes : int
        {
            /// <summary>
            /// メンテナンス
            /// </summary>
            Maintenance = 0,

            /// <summary>
            /// 通信
            /// </summary>
            Communication = 1,

            NoUsed = -1,

            /// <summary>
            /// メンテナンスDES
            /// </summary>
            MaintenanceDES = 2,

            // GetFunctionMode が返す通信口の状態（0、1、2）の、画面ごとの呼び名：CN5 OFF（メンテナンス）、ON 単位系固定（通信）、ON 単位系解除（メンテナンスDES）
            Advanced = Maintenance, Tunning = Maintenance, Normal = Maintenance, ExceptCommunication = Maintenance, NetworkModeDefault = Maintenance,
            MaintenanceMode = Maintenance, Remote = Communication, Busy = Communication, NetworkModePosFixed = Communication, Netmode = Communication,
            Communicating = Communication, CommunicationMode = Communication, CommunicateMode = Communication,
            NetworkModePosResolv = MaintenanceDES, NormalMode = MaintenanceDES,
        }

        /// <summary>
        /// シミュレーションモード（N7560：0=通常、1=シミュレーション）
        /// </summary>
        public enum SimModes : int
        {
            Normal = 0,
            Sim = 1
        }

        /// <summary>
        /// ExtensionBordType casts the raw D28 word to this enum, so unlisted values stay as plain
        /// numbers. The aliases share values, so the ToString written to the debug log may name any
        /// alias of a value.
        /// </summary>
        public enum ExtensionBordTypes : int
        {
            ExtensionBordNoUnit = 0,
            ExtensionBordDeviceNet = 5,

            ExtensionBordUnit2 = 6,
            ExtensionBordUnit1 = 7,

            /// <summary>
            /// CCリンクS3
            /// </summary>
            ExtensionBordCcLink = 8,

            /// <summary>
            /// S3標準
            /// </summary>
            ExtensionBordS3 = 9,

            /// <summary>
            /// M3標準
            /// </summary>
            ExtensionBordM3 = 10,

            /// <summary>
            /// S3H標準
            /// </summary>
            ExtensionBordS3H = 11,

            // ボードなし、S3、M3 の、画面ごとの呼び名（Motion、ExtensionBordTypeNext は M3 パラメータを選ぶ M3）
            NotConnected = ExtensionBordNoUnit, No = ExtensionBordNoUnit, NONE = ExtensionBordNoUnit, None = ExtensionBordNoUnit, ExtensionBordTypeNone = ExtensionBordNoUnit,
            SSCNET3 = ExtensionBordS3, SSCNETIII = ExtensionBordS3, Mechatrolink3 = ExtensionBordM3, MECHATROLINK_III = ExtensionBordM3, MechatrolinkIII_1Axis = ExtensionBordM3,
            Motion = ExtensionBordM3, ExtensionBordTypeNext = ExtensionBordM3,
        }

        /// <summary>
        /// 自己診断モード
        /// </summary>
        public enum SelfDiagnosisModes : int
        {
            /// <summary>
            /// 普通
            /// </summary>
            Normal = 0,
            NotExecude = Normal,

            /// <summary>
            /// 自己診断
            /// </summary>
            SelfDiagnosis = 1,

            // 自己診断モードでない
            invalid = Normal
        }

        /// <summary>
        /// スイープで見るパラメータのデバイス番号（R、5000 + 2 × パラメータ番号）
        /// </summary>
        public enum DeviceNoSWEEP : int { P120 = 5240, P208 = 5416 }

        /// <summary>
        /// Selects word, long or bit access in GetDeviceValue and WriteDeviceValue. An unlisted
        /// value reads as 0 without touching the device and writes nothing.
        /// </summary>
        public enum DeviceSizes : int
        {
            Bit = 0,
            Word = 1,
            Long = 2
        }

        /// <summary>
        /// ReOpenDevice sets NoReason on success and UsbAccessNG when the driver wrapper is missing
        /// or the open fails. DeviceDifferent is never set here; it is left for callers to set
        /// through the public IsOpenReason setter.
        /// </summary>
        public enum USBCloseReason : int
        {
            /// <summary>
            /// 接続できている
            /// </summary>
            NoReason = 0,

            /// <summary>
            /// アクセスエラー (USBデバイスが切断されているとき等)
            /// </summary>
            UsbAccessNG = 1,

            /// <summary>
            /// 接続しているデバイスがことなる
            /// </summary>
            DeviceDifferent = 2,

            // 接続できている、アクセスエラー、デバイスが異なるの、画面ごとの呼び名
            IsOpenReasonCorrect = NoReason, CannotConnect = UsbAccessNG, NotFindProduct = UsbAccessNG, IsOpenReasonDriverNG = UsbAccessNG,
            Other = UsbAccessNG, PARAMETER_ACCESS_ERROR = UsbAccessNG, AbnormalFlameID = UsbAccessNG, ILLEGALCOMMUNICATIONMODEL = UsbAccessNG, WRONG_HANDLE = UsbAccessNG,
            LannozaOPT8Or3 = DeviceDifferent, AppTypeError = DeviceDifferent, REVISION_DIFF_ERROR = DeviceDifferent, ERROR_12 = DeviceDifferent,
            DifferentDevice = DeviceDifferent, IsOpenReasonDifferentDevice = DeviceDifferent, DevTypeMismatch = DeviceDifferent, DIFFSERIESMODEL = DeviceDifferent,
            DifferentSeries = DeviceDifferent, DiffSeries = DeviceDifferent, SERIAL_DIFF = DeviceDifferent, DIFF_SERIES = DeviceDifferent, DIFFERENT_SERIES = DeviceDifferent,
        }
        #endregion

        #region スプライトクラス
        /// <summary>
        /// One decoded program step. Code and Flags come from the top two bytes of the first long,
        /// and FlagDT keeps each of the five low flag bits in place, so FlagDT[4] is 0x10 when set,
        /// not 1. ValDT[5..8] hold the four nibbles of the first long's low half, and ValDT[0..4]
        /// hold the operand longs and the halves of the last long.
        /// </summary>
        public class ProgramCommand
        {
            int code;
            public int Code
            {
                get { return code; }
                set { code = value; }
            }
            int flags;
            public int Flags
            {
                get { return flags; }
                set { flags = value; }
            }
            /// <summary>
            /// Fixed-size arrays created with the object; readonly stops the arrays being replaced
            /// but does not stop their elements being written.
            /// </summary>
            public readonly int[] FlagDT = new int[5];
            public readonly int[] ValDT = new int[9];
            public ProgramCommand()
            {
                code = 0;
                flags = 0;
            }
        }
        #endregion

        /// <summary>
        /// 選択する言語
        /// </summary>
        private static string language = "en-us";
        /// <summary>
        /// Windows language id passed to UsbDevice.GetErrorMessage; 0x0409 is the same number as
        /// the 1033 that Setlanguage sets for English.
        /// </summary>
        private static int languageId = 0x0409; // 1033 英語        

        /// <summary>
        /// Only "ja" (id 1041) and text starting with "en" (normalised to "en-us", id 1033) get an
        /// id; any other value is stored as given with id 0. A one-character value other than those
        /// throws ArgumentOutOfRangeException from Substring, and null throws
        /// NullReferenceException.
        /// </summary>
        public static void Setlanguage(string language)
        {
            Usb.language = language;

            languageId = 0;

            if (language == "ja")
            {
                languageId = 1041;
            }
            else if (language.Substring(0, 2) == "en")
            {
                Usb.language = "en-us";
                languageId = 1033;
            }
        }

        public static int LanguageId
        {
            get { return languageId; }
        }
        public static string Language
        {
            get { return language; }
        }
        public static Guid vphDeviceGuid = new Guid("9AF40FBF-59A7-4cbb-9375-4C0435E30E7C");
        /// <summary>
        /// Text prefix to device code, used to parse addresses such as "D900". Keys are compared
        /// case-sensitively, so "R" is the long device while "r" and "rw" are DeviceSR and
        /// DeviceSRW. SplitDeviceCode tries the two-character keys ("CN", "RT", "rw") before the
        /// one-character ones.
        /// </summary>
        private static Dictionary<string, DeviceTypes> deviceTypeMap = new Dictionary<string, DeviceTypes>()
        {
            { "D", DeviceTypes.DeviceD },
            { "R", DeviceTypes.DeviceR },
            { "CN", DeviceTypes.DeviceCN },
            { "N", DeviceTypes.DeviceN },
            { "P", DeviceTypes.DeviceP },
            { "Q", DeviceTypes.DeviceQ },
            { "r", DeviceTypes.DeviceSR },
            { "rw", DeviceTypes.DeviceSRW},
            { "X", DeviceTypes.DeviceX },
            { "RT", DeviceTypes.Device_RT},
            { "Z", DeviceTypes.DeviceZ }
        };

        /// <summary>
        /// Maps UsbDevice.ErrorTypes values 0-14 to message codes 0, 1900, 1901 or 1902. UsbThrow
        /// falls back to entry 4 (1902) for any error value not listed.
        /// </summary>
        private static Dictionary<int, int> deviceErrorMap = new Dictionary<int, int>()
        {
            { 0, 0 },
            { 1, 1902 },
            { 2, 1902 },
            { 3, 1902 },
            { 4, 1902 },
            { 5, 1902 },
            { 6, 1902 },
            { 7, 1900 },
            { 8, 1900 },
            { 9, 1900 },
            { 10, 1900 },
            { 11, 1900 },
            { 12, 1900 },
            { 13, 1900 },
            { 14, 1901 }
        };

        /// <summary>
        /// 自己診断モードの開始、終了カウント
        /// </summary>
        public void SelfDiagnosisCountUp()
        {
            // Paired with SelfDiagnosisCountDown. IsEnableStopSelfDiagnosisMode allows a stop only
            // when the count is exactly 1, so each count-up needs one matching count-down for that
            // test to come true again.
            selfDiagnosisCnt_++;
        }

        /// <summary>
        /// 自己診断モードの開始、終了カウント
        /// </summary>
        public void SelfDiagnosisCountDown()
        {
            selfDiagnosisCnt_--;
        }

        /// <summary>
        /// 自己診断停止のチェック
        /// </summary>
        public bool IsEnableStopSelfDiagnosisMode()
        {
            // True only when the cached mode is SelfDiagnosis and exactly one holder is counted; a
            // count of 0 or 2 returns false.
            return SelfDiagnosisModes.SelfDiagnosis == SelfDiagnosisMode && selfDiagnosisCnt_ == 1;
        }

        #region パブリックプロパティ
        /// <summary>
        /// 自己診断状態の取得
        /// true なら自己診断モード。false なら通常
        /// </summary>
        public SelfDiagnosisModes SelfDiagnosisMode
        {
            get
            {
                // Not refreshed on read; UpdateSelfDiagnosisMode must run to pick up a new D900
                // value, and CloseDevice resets it to Normal.
                return selfDiagnosisMode_;
            }
        }

        /// <summary>
        /// デバッグ数値表示か？
        /// </summary>
        public bool IsDebugMode
        {
            get { return isDebugMode; }
            set { isDebugMode = value; }
        }

        /// <summary>
        /// デバッグ用のログをファイルに残しているか？
        /// </summary>
        public bool IsDebugLogging
        {
            get { return isDebugLogging; }
            set
            {
                // Logging cannot be switched on before OpenDebugLog has created debugLog.
                // Switching from on to off flushes the pending text first, so nothing buffered is
                // lost.
                if (debugLog == null)
                {
                    isDebugLogging = false;
                    return;
                }
                if (isDebugLogging && !value)
                {
                    FlushDebugLog();
                }
                isDebugLogging = value;
            }
        }

        /// <summary>
        /// Lock状態かどうか
        /// </summary>
        public bool IsLock
        {
            // The lock is a logical claim on measurement use, not a thread lock: any non-null
            // owner object stored by MesureringStart counts as locked.
            get { return lockObject != null; }
        }

        /// <summary>
        /// Lock しているオブジェクト
        /// </summary>
        public object LockObject
        {
            get { return lockObject; }
        }

        public bool IsOpen
        {
            get { return isOpen; }
        }

        /// <summary>
        /// 再起動を行ったか
        /// </summary>
        public bool IsRestarted
        {
            get { return isRestarted_; }
        }

        /// <summary>
        /// USBオープンの理由
        /// </summary>
        public USBCloseReason IsOpenReason { get; set; }

        /// <summary>
        /// USBエラーがある可能性があるか
        /// </summary>
        public bool IsError
        {
            // Reads the driver error through DeviceErrorCode, which reports an error when
            // usbDevice is null.
            get { return errorMessageCode != 0 || DeviceErrorCode != UsbDevice.ErrorTypes.ErrorNone; }
        }

        /// <summary>
        /// USBエラーの状態の記録
        /// </summary>
        public int ErrorMessageCode
        {
            get { return errorMessageCode; }
        }

        /// <summary>
        /// USBのステータスコードの記録
        /// </summary>
        public int StatusCode
        {
            get { return statusCode; }
        }

        /// <summary>
        /// USBデバイスのエラー
        /// </summary>
        public UsbDevice.ErrorTypes DeviceErrorCode
        {
            // A missing driver wrapper is reported as ErrorOther, so IsError stays true for the
            // whole life of an object whose driver failed to load.
            get { return usbDevice == null ? UsbDevice.ErrorTypes.ErrorOther : usbDevice.ErrorCode; }
        }

        /// <summary>
        /// USBデバイスのシステムエラー(Win32 API GetLastError() 結果)
        /// </summary>
        public int SystemErrorCode
        {
            get { return usbDevice == null ? -1 : usbDevice.SystemErrorCode; }
        }

        /// <summary>
        /// USBデバイスのシステムエラー(Win32 API GetLastError() )
        /// </summary>
        public String SystemErrorMessage
        {
            // Messages are requested in the language chosen by Setlanguage; without a driver
            // wrapper the fixed text is returned and the driver is never called.
            get { return usbDevice == null ? "Win USB Not Installed!!" : UsbDevice.GetErrorMessage(SystemErrorCode, languageId); }
        }

        /// <summary>
        /// アクセスモード
        /// </summary>
        public AccessMode AccessModeProperty { get { return accessMode; } set { accessMode = value; } }

        #endregion

        #region デバッグ機能

        /// <summary>
        /// <para>デバッグログの初期化</para>
        /// <para>ファイル名を指定して、初期化を行う。</para>
        /// </summary>
        /// <param name="fname">ファイル名</param>
        public void OpenDebugLog(string fname)
        {
            // Only the first call creates the log. A later call returns at once, whatever the
            // first Open returned, until CloseDebugLog sets debugLog back to null.
            if (debugLog != null)
            {
                return;
            }
            debugLog = new DebugLog();

            if (!debugLog.Open(fname))
            {
                isDebugLogging = false;
                return;
            }
            isDebugLogging = true;
        }

        /// <summary>
        /// デバックログをセットする。
        /// </summary>
        /// <param name="message">メッセージ</param>
        public void DebugLogging(String message)
        {
            // Messages are dropped unless logging is on; the lock keeps concurrent messages from
            // interleaving in the file.
            if (isDebugLogging)
            {
                lock (debugLogLock)
                {
                    debugLog.Log(message);
                }
            }
        }

        /// <summary>
        /// デバッグログをファイルにコミットする
        /// </summary>
        public void FlushDebugLog()
        {
            if (debugLog != null)
            {
                lock (debugLogLock)
                {
                    debugLog.Flush();
                }
            }
        }

        /// <summary>
        /// デバッグログをファイルにコミットし、終了
        /// </summary>
        public void CloseDebugLog()
        {
            // Closing under the same lock that Log and Flush take stops a message being written to
            // a closed log. isDebugLogging is cleared afterwards so that later DebugLogging calls
            // return early.
            lock (debugLogLock)
            {
                if (debugLog != null)
                {
                    debugLog.Close();
                    debugLog = null;
                }
            }
            isDebugLogging = false;
        }

        #endregion

        #region エラー管理
        /// <summary>
        /// エラー情報のクリア
        /// </summary>
        public void ClearError()
        {
            // Resets both this object's codes and the driver's error, so IsError reads false until
            // the next failure. The register loops and ReOpenDevice call it before each exchange,
            // so an old error cannot be mistaken for a new one.
            if (usbDevice != null)
            {
                usbDevice.ClearError();
            }
            errorMessageCode = 0;
            statusCode = 0;
        }
        #endregion

        #region 通信系

        /// <summary>
        /// デバイス数を返却
        /// </summary>
        /// <param name="targetGuid"></param>
        /// <returns></returns>
        public int GetDeviceCount(Guid targetGuid)
        {
            return usbDevice.GetDeviceCount(targetGuid);
        }


        /// <summary>
        /// 指定したデバイスを使用USBへ接続する
        /// </summary>
        /// <param name="targetGuid">対象デバイスのUSB Interface Device Class</param>
        /// <param name="deviceNumber">同じUSB Interface Device Class 内のデバイス番号</param>
        /// <returns>成功なら true。失敗なら falseを返す</returns>
        public bool OpenDevice(Guid targetGuid, int deviceNumber)
        {
            // Stores the interface class and index so that later ReOpenDevice calls, including
            // those made by Restart, reconnect to the same device.
            DebugLogging("OpenDevice(" + deviceNumber + ") " + targetGuid);
            this.targetGuid = targetGuid;
            this.deviceNumber = deviceNumber;
            return ReOpenDevice();
        }

        /// <summary>
        /// USBデバイスと接続可能ならば接続する。
        /// </summary>
        /// <returns>成功なら true。失敗なら false。</returns>
        public bool ReOpenDevice()
        {
            DebugLogging("ReOpenDevice");
            FlushDebugLog();

            // Clearing first means a stale error from an earlier exchange cannot make this attempt
            // look failed.
            ClearError();

            // Debug mode reports the device as open without touching the driver; later debug reads
            // and writes use the in-memory stores.
            if (isDebugMode)
            {
                isOpen = true;
                return true; // ここではまだエラー状態になっていないため、上位側の処理が失敗するはず
            }

            // No driver wrapper: the method reports UsbAccessNG and returns false directly,
            // without UsbThrow, so this path does not throw.
            if (usbDevice == null)
            {
                DebugLogging("ReOpenDevice: No Win USB (usbDevice == null)");
                FlushDebugLog();
                IsOpenReason = USBCloseReason.UsbAccessNG;
                return false;
            }
            // An already-open handle that still answers CheckDevice is kept as it is. One that no
            // longer answers is closed here and opened afresh below.
            if (isOpen)
            {
                if (usbDevice.CheckDevice())
                {
                    return true;
                }
                CloseDevice();
            }
            // A failed open goes through UsbThrow, so while throwException is set the caller gets
            // UsbException; Restart relies on that exception to reset its success count.
            if (!usbDevice.OpenDevice(targetGuid, deviceNumber))
            {
                DebugLogging("ReOpenDevice Error(" + usbDevice.ErrorCode + ", " + usbDevice.SystemErrorCode + ") " + usbDevice.SystemErrorMessage);
                FlushDebugLog();
                IsOpenReason = USBCloseReason.UsbAccessNG;
                return UsbThrow();
            }
            // Timeouts are applied on every fresh open: 3000 for the command and response pipes
            // and 1000 for capture pipe 2, which the receive methods poll packet by packet.
            usbDevice.SetPipeTimeOut(pipe0, 3000);
            usbDevice.SetPipeTimeOut(pipe1, 3000);
            usbDevice.SetPipeTimeOut(pipe2, 1000);
            isOpen = true;
            IsOpenReason = USBCloseReason.NoReason;
            return true;
        }

        /// <summary>
        /// USBデバイスが正常にオープンし続けているかどうかを確認する。
        /// オープンしているにも関わらず通信不可能になっていた場合はクローズを行う。
        /// </summary>
        /// <returns>true なら通信可能。false なら通信不可能</returns>
        public bool CheckDevice()
        {
            // Debug mode always reports a live device.
            if (isDebugMode)
            {
                DebugLogging("CheckDevice DebugMode");
                FlushDebugLog();
                return true;
            }

            if (!isOpen)
            {
                DebugLogging("CheckDevice Closed");
                FlushDebugLog();
                return false;
            }

            // A device that stops answering is closed here, so IsOpen turns false and the next
            // ReOpenDevice opens a new handle. UsbThrow calls this method after any driver error.
            if (!usbDevice.CheckDevice())
            {
                DebugLogging("CheckDevice NG");
                FlushDebugLog();
                CloseDevice();
                return false;
            }
            else
            {
                DebugLogging("CheckDevice OK");
                FlushDebugLog();
            }

            return true;
        }

        /// <summary>
        /// USBデバイスをオープンしている場合はオープンをクローズする。
        /// </summary>
        public void CloseDevice()
        {
            // Logged only when logging is on, then flushed straight away.
            if (isDebugLogging)
            {
                DebugLogging("CloseDevice");
                FlushDebugLog();
            }
            if (isDebugMode)
            {
                isOpen = false;
                return;
            }
            // Closing also drops the cached self-diagnosis mode to Normal, so a later
            // StartSelfDiagnosisMode writes again until UpdateSelfDiagnosisMode reads D900.
            if (isOpen)
            {
                usbDevice.CloseDevice();
                isOpen = false;
                selfDiagnosisMode_ = SelfDiagnosisModes.Normal; // 再起動など?
            }
        }
        #endregion

        #region デバイスデータ read
        #region ビット
        /// <summary>
        /// 指定したデバイスのビットデータを読み込む
        /// </summary>
        /// <param name="deviceType">デバイスの種類</param>
        /// <param name="deviceNo">デバイス番号</param>
        /// <returns>データ</returns>
        public bool ReadBitData(DeviceTypes deviceType, int deviceNo, AccessModeCheck accModeCheck = AccessModeCheck.AccessFollow)
        {
            // With AccessFollow and AccessEnable set, the read is refused before any traffic.
            // UsbThrow then reports whatever status or driver error is current, which may be none,
            // and when it does not throw the method returns false.
            if (accModeCheck == AccessModeCheck.AccessFollow)
            {
                if (AccessModeProperty == AccessMode.AccessEnable)
                {
                    UsbThrow();
                    return false;
                }
            }
            // Delegates to the array overload with n = 1. That overload repeats the access-mode
            // check and handles debug mode and logging.
            bool[] ar = new bool[1];

            ReadBitData(deviceType, deviceNo, 1, ar, accModeCheck);
            return ar[0];
        }
        #endregion
        #region word
        /// <summary>
        /// 指定したデバイスデータを読み込み、16進文字列で返す。
        /// </summary>
        /// <param name="deviceType"></param>
        /// <param name="deviceNo"></param>
        /// <returns></returns>
        public int ReadWordData(DeviceTypes deviceType, int deviceNo, AccessModeCheck accModeCheck = AccessModeCheck.AccessFollow)
        {
            if (accModeCheck == AccessModeCheck.AccessFollow)
            {
                if (AccessModeProperty == AccessMode.AccessEnable)
                {
                    UsbThrow();
                    return 0;
                }
            }

            // A refused read returns 0 here, which a caller cannot tell from a real 0 unless
            // UsbThrow threw.
            int[] ar = new int[1];

            ReadWordData(deviceType, deviceNo, 1, ar, accModeCheck);

            return ar[0];
        }
        #endregion
        #region long
        /// <summary>
        /// 指定したデバイスデータを読み込み、16進文字列で返す。
        /// </summary>
        /// <param name="deviceType"></param>
        /// <param name="deviceNo"></param>
        /// <returns></returns>
        public int ReadLongData(DeviceTypes deviceType, int deviceNo, AccessModeCheck accModeCheck = AccessModeCheck.AccessFollow)
        {
            // Same access-mode gate as the word read; a refused long read returns 0.
            if (accModeCheck == AccessModeCheck.AccessFollow)
            {
                if (AccessModeProperty == AccessMode.AccessEnable)
                {
                    UsbThrow();
                    return 0;
                }
            }
            // The array overload checks the device number and count in debug mode, or performs a
            // one-long exchange otherwise.
            int[] ar = new int[1];
            ReadLongData(deviceType, deviceNo, 1, ar, accModeCheck);
            return ar[0];
        }
        #endregion
        #endregion

        #region 複数ビットの読み込み

        /// <summary>
        /// 0x01-8bit で n バイトの読み込みを行う
        /// </summary>
        /// <param name="deviceType"></param>
        /// <param name="deviceNo"></param>
        /// <param name="n"></param>
        /// <param name="bitData"></param>
        /// <returns></returns>
        public void ReadBitData(DeviceTypes deviceType, int deviceNo, int n, bool[] bitData, AccessModeCheck accModeCheck = AccessModeCheck.AccessFollow)
        {
            if (accModeCheck == AccessModeCheck.AccessFollow)
            {
                if (AccessModeProperty == AccessMode.AccessEnable)
                {
                    UsbThrow();
                    return;
                }
            }

            // Debug mode simulates only X bits, up to 32 per call. Another device type sets status
            // 1 and a larger n status 4, which UsbThrow reports as message codes 3501 and 3504.
            if (isDebugMode)
            {
                if (deviceType != DeviceTypes.DeviceX)
                {
                    statusCode = 1;
                    UsbThrow();
                    return;
                }
                if (n > 32)
                {
                    statusCode = 4;
                    UsbThrow();
                    return;
                }
                // Unseen bit addresses are created as false, so a later read returns the same
                // value.
                for (int i = 0; i < n; i++)
                {
                    if (!debugBitDeviceData.ContainsKey(deviceNo + i))
                    {
                        debugBitDeviceData[deviceNo + i] = false;
                    }
                    bitData[i] = debugBitDeviceData[deviceNo + i];
                }
                return;
            }

            // Bits travel packed eight per byte. n = 10 asks for (10 + 7) / 8 = 2 bytes: the
            // header carries 10 as the count, and the reply is expected to be 2 + 4 = 6 bytes of
            // status plus data.
            int blockCount = (n + 7) / 8;
            int[] data = new int[blockCount];
            ReadNByteData((int)CommandTypes.CommandBitRead, 1, deviceType, deviceNo, n, data.Length, data);

            // Spreads the received bytes back into bitData[0..n-1], eight bits per element of
            // data.
            UsbDevice.UnPackBitData(n, bitData, 8, data);
            // A single-bit read logs the address followed directly by 0 or 1, while longer reads
            // log every index with its value.
            if (isDebugLogging)
            {
                String dt = "ReadBitData(" + DeviceString(deviceType, deviceNo) + ")";
                if (n == 1)
                {
                    string on = "0";
                    if (bitData[0])
                    {
                        on = "1";
                    }
                    dt += on;
                }
                else
                {
                    dt += " n=" + n;
                    for (int i = 0; i < n; i++)
                    {
                        string on = "0";
                        if (bitData[i])
                        {
                            on = "1";
                        }
                        dt += " " + i + ":" + on;
                    }
                }
                DebugLogging(dt);
            }
        }

        /// <summary>
        /// byte取得
        /// </summary>
        /// <param name="deviceType"></param>
        /// <param name="deviceNo"></param>
        /// <param name="dataCount"></param>
        /// <returns></returns>
        public byte[] ReadByteData(DeviceTypes deviceType, int deviceNo, Int32 dataCount, AccessModeCheck accModeCheck = AccessModeCheck.AccessFollow)
        {
            // The result always has dataCount bytes, even when fewer were read, because the loop
            // below stops at its length.
            var resultBytes = new byte[dataCount];

            // データ数からワードデバイスブロック数に変換
            var blockCount = GetWordDeviceBlockCount(dataCount);
            var wordData = new int[blockCount];
            // Words are requested with the caller's accModeCheck. For dataCount 5,
            // GetWordDeviceBlockCount gives 3 words.
            ReadWordData(deviceType, deviceNo, blockCount, wordData, accModeCheck);

            // byte配列に変換
            var isLoopEnd = false;
            int j = 0;
            for (int i = 0; i < blockCount; i++)
            {
                // Each word is cut to 16 bits and split by BitConverter in the machine's byte
                // order, low byte first on little-endian hosts, so 0x1234 gives 0x34 then 0x12.
                var bytes = BitConverter.GetBytes((Int16)wordData[i]);
                for (int k = 0; k < bytes.Length; k++)
                {
                    // Stops once dataCount bytes are filled; for an odd count the high byte of the
                    // last word is dropped.
                    if (resultBytes.Length <= j)
                    {
                        isLoopEnd = true;
                        break;
                    }
                    resultBytes[j] = bytes[k];
                    j++;
                }

                if (isLoopEnd) break;
            }

            return resultBytes;
        }

        /// <summary>
        /// 0x03-16bit で1バイトづつの読み込み
        /// </summary>
        /// <param name="deviceType"></param>
        /// <param name="deviceNo"></param>
        /// <param name="n"></param>
        /// <param name="wordData"></param>
        /// <returns></returns>
        public void ReadWordData(DeviceTypes deviceType, int deviceNo, int n, int[] wordData, AccessModeCheck accModeCheck = AccessModeCheck.AccessFollow)
        {
            if (accModeCheck == AccessModeCheck.AccessFollow)
            {
                if (AccessModeProperty == AccessMode.AccessEnable)
                {
                    UsbThrow();
                    return;
                }
            }

            // Debug reads accept up to 28 words; unseen addresses read as 0 and are created, so
            // later reads see the same value.
            if (isDebugMode)
            {
                if (n > 28)
                {
                    statusCode = 4;
                    UsbThrow();
                    return;
                }
                if (!debugDeviceData.ContainsKey(deviceType))
                {
                    debugDeviceData[deviceType] = new Dictionary<int, UInt32>();
                }
                var dataRom = debugDeviceData[deviceType];
                for (int i = 0; i < n; i++)
                {
                    if (!dataRom.ContainsKey(deviceNo + i))
                    {
                        dataRom[deviceNo + i] = 0;
                    }
                    // Stored values are UInt32 and are cast back to int, so a word written as -1
                    // reads back as -1.
                    wordData[i] = (int)dataRom[deviceNo + i];
                }
            }
            else
            {
                // One exchange: count n is sent and n two-byte values are expected after the
                // status. For example n = 3 expects 3 × 2 + 4 = 10 bytes.
                ReadNByteData((int)CommandTypes.CommandWordRead, 2, deviceType, deviceNo, n, n, wordData);
            }

            if (isDebugLogging)
            {
                String dt = "ReadWordData(" + DeviceString(deviceType, deviceNo) + ")";
                if (n == 1)
                {
                    dt = dt + " " + wordData[0];
                }
                else
                {
                    dt = dt + " n=" + n;
                    for (int i = 0; i < n; i++)
                    {
                        dt = dt + " " + i + ":" + wordData[i];
                    }
                }
                DebugLogging(dt);
            }
        }

        /// <summary>
        /// 0x05-32bit で 2バイトづつの読み込み
        /// </summary>
        /// <param name="deviceType"></param>
        /// <param name="deviceNo"></param>
        /// <param name="n"></param>
        /// <param name="longData"></param>
        /// <returns></returns>
        public void ReadLongData(DeviceTypes deviceType, int deviceNo, int n, int[] longData, AccessModeCheck accModeCheck = AccessModeCheck.AccessFollow)
        {
            if (accModeCheck == AccessModeCheck.AccessFollow)
            {
                if (AccessModeProperty == AccessMode.AccessEnable)
                {
                    UsbThrow();
                    return;
                }
            }

            // A long occupies two consecutive numbers starting at an even one, so an odd deviceNo
            // is refused with status 1. Up to 14 longs per call are accepted.
            if (isDebugMode)
            {
                if ((deviceNo & 1) != 0)
                {
                    statusCode = 1;
                    UsbThrow();
                    return;
                }
                if (n > 14)
                {
                    statusCode = 4;
                    UsbThrow();
                    return;
                }
                if (!debugDeviceData.ContainsKey(deviceType))
                {
                    debugDeviceData[deviceType] = new Dictionary<int, UInt32>();
                }
                var dataRom = debugDeviceData[deviceType];
                for (int i = 0; i < n; i++)
                {
                    if (!dataRom.ContainsKey(deviceNo + i * 2))
                    {
                        dataRom[deviceNo + i * 2] = 0;
                    }
                    if (!dataRom.ContainsKey(deviceNo + i * 2 + 1))
                    {
                        dataRom[deviceNo + i * 2 + 1] = 0;
                    }
                    // The high half comes from the even address and the low half from the next.
                    // With D9032 = 0 and D9033 = 251, the read returns 251.
                    longData[i] = ((int)dataRom[deviceNo + i * 2] << 16) | ((int)dataRom[deviceNo + i * 2 + 1] & 0xFFFF);
                }
            }
            else
            {
                // Each long is four bytes in the reply; n = 2 expects 2 × 4 + 4 = 12 bytes.
                ReadNByteData((int)CommandTypes.CommandLongRead, 4, deviceType, deviceNo, n, n, longData);
            }

            if (isDebugLogging)
            {
                String dt = "ReadLongData(" + DeviceString(deviceType, deviceNo) + ")";
                if (n == 1)
                {
                    dt = dt + " " + longData[0];
                }
                else
                {
                    dt = dt + " n=" + n;
                    for (int i = 0; i < n; i++)
                    {
                        dt = dt + " " + i + ":" + longData[i];
                    }
                }
                DebugLogging(dt);
            }
        }

        /// <summary>
        /// 0x03-16bit n-byte read command
        /// </summary>
        /// <param name="command">コマンドコード(2byte)</param>
        /// <param name="nbyte">読み込み機器の1サイクルの読み込みバイト数(byte)</param>
        /// <param name="deviceType">デバイスコード(byte)</param>
        /// <param name="deviceNo">デバイスNO(DeviceCodeとのビットシフトによる繰り上げあり)</param>
        /// <param name="n">読み込む デバイス数 (1デバイスあたり2byte)</param>
        /// <param name="n_receive">読み込む 機器単位サイクル数  (1機器=1cycle読み込み)</param>
        /// <param name="data">データ取得用変数配列</param>
        /// <returns></returns>
        private bool ReadNByteData(int command, int nbyte, DeviceTypes deviceType, int deviceNo, int n, int n_receive, int[] data)
        {
            // The whole retry loop runs under pipeLock, so no other command can slip in between
            // attempts.
            lock (pipeLock)
            {
                ClearError();
                // Up to 200 attempts 10 ms apart, about 2 s, while the device answers with status
                // bit 7 set. Any other outcome ends the loop at once.
                for (int retry = 0; retry < 200; retry++)
                {
                    // Passing the statusCode field as the out argument makes the callee write the
                    // field directly. That is why its busy test can read this.statusCode, and why
                    // UsbThrow sees the latest status.
                    if (!ReadNByteDataBase(command, nbyte, deviceType, deviceNo, n, n_receive, data, out statusCode))
                    {
                        return false;
                    }
                    if ((statusCode & BIT_FLAG_7) == 0)
                    {
                        return true;
                    }
                    DebugLogging("ReadNByteData Retry UsbErrorEepRom " + Convert.ToString(statusCode, 16));
                    Thread.Sleep(10);
                }
                // Still busy after 200 tries: status 0x80 becomes message code 3518 in UsbThrow.
                return UsbThrow();
            }
        }
        /// <summary>
        /// 0x03-16bit n-byte read command
        /// </summary>
        /// <param name="command">コマンドコード(2byte)</param>
        /// <param name="nbyte">読み込み機器の1サイクルの読み込みバイト数(byte)</param>
        /// <param name="deviceType">デバイスコード(byte)</param>
        /// <param name="deviceNo">デバイスNO(DeviceCodeとのビットシフトによる繰り上げあり)</param>
        /// <param name="n">読み込む デバイス数 (1デバイスあたり2byte)</param>
        /// <param name="n_receive">読み込む 機器単位サイクル数  (1機器=1cycle読み込み)</param>
        /// <param name="data">データ取得用変数配列</param>
        /// <returns></returns>
        private bool ReadNByteDataBase(int command, int nbyte, DeviceTypes deviceType, int deviceNo, int n, int n_receive, int[] data, out int statusCode)
        {
            // Without a driver wrapper, status -1 is recorded, which UsbErrorMessageCode maps to
            // the generic 3500.
            if (usbDevice == null)
            {
                statusCode = -1;
                this.statusCode = statusCode;
                return UsbThrow();
            }
            statusCode = 0;

            // コマンドパラメータ作成
            // USBデバイスへのデータ送信についてプロトコル定義に従う
            // デバイス番号変換
            int size = 8;
            // Header layout: bytes 0-1 hold the command, byte 2 the device code, bytes 3-5 the
            // device number and bytes 6-7 the count. A one-word read of D900 carries command 3,
            // code 0, number 900 and count 1.
            byte[] buf = new byte[size];
            int ix = 0;
            UsbDevice.SetData(ref ix, buf, 2, command);
            SetDevieCode(ref ix, buf, deviceType, deviceNo);
            UsbDevice.SetData(ref ix, buf, 2, n);
            // Write Command
            if (!usbWriteCommand(size, buf))
            {
                return false;
            }

            // Read response
            int rsize = (n_receive * nbyte) + 4;
            // The reply is a 4-byte status followed by n_receive items of nbyte bytes. For bit
            // reads n_receive is the packed byte count, not the bit count n in the header.
            byte[] rbuf = new byte[rsize];
            int stat = usbDevice.Read(pipe0, rbuf);
            // Fewer than 4 bytes means not even a status arrived. -2 is a timeout, -1 a driver
            // error that keeps the driver's own code, and 0 means nothing was received; each case
            // ends in UsbThrow.
            if (stat < 4)
            {
                if (stat == -2)
                {
                    DebugLogging("USB Read DEVICE TIME OUT");
                    usbDevice.ErrorCode = UsbDevice.ErrorTypes.ErrorTimeOut;
                }
                else if (stat == -1)
                {
                    DebugLogging("USB Read DEVICE ERROR (" + usbDevice.ErrorCode + ")\n" +
                        usbDevice.SystemErrorCode + ": " + usbDevice.SystemErrorMessage);
                }
                else if (stat == 0)
                {
                    DebugLogging("USB Read NO DATA");
                    usbDevice.ErrorCode = UsbDevice.ErrorTypes.ErrorAccess;
                }
                else
                {
                    DebugLogging("USB Read Data has No Status " + stat + "/" + rsize);
                }
                return UsbThrow();
            }
            ix = 0;
            statusCode = UsbDevice.GetData(ref ix, rbuf, 4);
            // A busy status (bit 7) returns true so ReadNByteData can wait and retry. Any other
            // non-zero status is an error, and the data bytes are ignored.
            if (statusCode != 0)
            {
                if ((this.statusCode & BIT_FLAG_7) != 0)
                {
                    return true;
                }
                DebugLogging("USB Read Error status=0x" + Convert.ToString(statusCode, 16));
                return UsbThrow();
            }
            // The length is checked only after the status, so an error reply shorter than a full
            // data reply is reported by its status and not as a length mismatch.
            if (stat != rsize)
            {
                DebugLogging("USB Read Data Length Unmatch " + stat + "/" + rsize);
                usbDevice.ErrorCode = UsbDevice.ErrorTypes.ErrorAccess;
                return UsbThrow();
            }
            // 0 の時、USBからの読み込み結果を data に 詰める
            for (var i = 0; i < n_receive; ++i)
            {
                // Items are taken in order after the 4-byte status; for bit reads each item is one
                // packed byte.
                data[i] = UsbDevice.GetData(ref ix, rbuf, nbyte);
            }
            return true;
        }
        #endregion

        #region デバイスデータ write
        #region ビット
        /// <summary>
        /// 指定したデバイスのビットデータを書き込み
        /// </summary>
        /// <param name="deviceType">デバイスの種類</param>
        /// <param name="deviceNo">デバイス番号</param>
        /// <param name="bitData">データ</param>
        public void WriteBitData(DeviceTypes deviceType, int deviceNo, bool bitData)
        {
            // Wraps the value in a one-element array. Unlike the reads, writes never test
            // AccessModeProperty.
            bool[] ar = new bool[1];
            ar[0] = bitData;
            WriteBitData(deviceType, deviceNo, 1, ar);
        }
        #endregion
        #region word
        /// <summary>
        /// 指定したデバイスのデータを書き込む。
        /// </summary>
        /// <param name="deviceType">デバイスの種類</param>
        /// <param name="deviceNo">デバイス番号</param>
        /// <param name="data">データ</param>
        public void WriteWordData(DeviceTypes deviceType, int deviceNo, int wordData)
        {
            int[] ar = new int[1];
            ar[0] = wordData;
            WriteWordData(deviceType, deviceNo, 1, ar);
        }
        #endregion
        #region long
        /// <summary>
        /// 指定したデバイスのデータを書き込む。
        /// </summary>
        /// <param name="deviceType">デバイスの種類</param>
        /// <param name="deviceNo">デバイス番号</param>
        /// <param name="data">データ</param>
        public void WriteLongData(DeviceTypes deviceType, int deviceNo, int longData)
        {
            int[] ar = new int[1];
            ar[0] = longData;
            WriteLongData(deviceType, deviceNo, 1, ar);
        }
        #endregion
        #endregion

        #region 複数ビットの書き込み
        /// <summary>
        /// 0x02-8bit でビットデータの書き込みを行う
        /// </summary>
        /// <param name="deviceType"></param>
        /// <param name="deviceNo"></param>
        /// <param name="n"></param>
        /// <param name="bitData"></param>
        /// <returns></returns>
        public void WriteBitData(DeviceTypes deviceType, int deviceNo, int n, bool[] bitData)
        {
            // Logging happens before the write, so the log shows the attempted value even when the
            // write then fails.
            if (isDebugLogging)
            {
                String dt = "WriteBitData(" + DeviceString(deviceType, deviceNo) + ")";
                if (n == 1)
                {
                    string on = "0";
                    if (bitData[0])
                    {
                        on = "1";
                    }
                    dt = dt + "  " + on;
                }
                else
                {
                    dt = dt + " n=" + n;
                    for (int i = 0; i < n; i++)
                    {
                        string on = "0";
                        if (bitData[i])
                        {
                            on = "1";
                        }
                        dt = dt + " " + i + ":" + on;
                    }
                }
                DebugLogging(dt);
            }
            // Debug mode stores bits only for X, up to 32 per call, using the same status codes 1
            // and 4 as the debug bit read.
            if (isDebugMode)
            {
                if (deviceType != DeviceTypes.DeviceX)
                {
                    statusCode = 1;
                    UsbThrow();
                    return;
                }
                if (n > 32)
                {
                    statusCode = 4;
                    UsbThrow();
                    return;
                }
                for (int i = 0; i < n; i++)
                {
                    debugBitDeviceData[deviceNo + i] = bitData[i];
                }
                return;
            }


            // byte
            int[] data;
            // Packs the bits eight per element. data.Length becomes the number of payload bytes,
            // while the header carries the original bit count as n_send.
            UsbDevice.PackBitData(n, bitData, 8, out data);
            WriteNByteData((int)CommandTypes.CommandBitWrite, 1, deviceType, deviceNo, data.Length, n, data);
        }

        /// <summary>
        /// byte配列を分割してword型で書き込む
        /// </summary>
        /// <param name="deviceType"></param>
        /// <param name="deviceNo"></param>
        /// <param name="dataCount"></param>
        /// <param name="values"></param>
        public void WriteByteData(DeviceTypes deviceType, int deviceNo, Int32 dataCount, byte[] values)
        {
            // dataCount fixes the word count, and values gets one zero byte appended when its
            // length is odd, so the last byte still forms a pair.
            var blockCount = GetWordDeviceBlockCount(dataCount);
            var wordData = new int[blockCount];

            // 配列長確保
            if (values.Length % 2 != 0)
            {
                var byteList = values.ToList();
                byteList.Add(0);
                values = byteList.ToArray();
            }

            // byte配列を int する
            int j = 0;
            // The loop stops once fewer than two bytes remain at offset j.
            for (int i = 0; i < values.Length; i++)
            {
                if (values.Length - 1 <= j)
                {
                    break;
                }
                // BitConverter reads the pair in machine byte order, so on little-endian hosts the
                // bytes 0x34, 0x12 become the word 0x1234, the reverse of ReadByteData's split.
                wordData[i] = BitConverter.ToInt16(values, j);

                j += 2;
            }

            WriteWordData(deviceType, deviceNo, blockCount, wordData);
        }

        /// <summary>
        /// 0x04-16bit で1バイトづつ書き込む
        /// </summary>
        /// <param name="deviceType"></param>
        /// <param name="deviceNo"></param>
        /// <param name="n"></param>
        /// <param name="wordData"></param>
        /// <returns></returns>
        public void WriteWordData(DeviceTypes deviceType, int deviceNo, int n, int[] wordData)
        {
            if (isDebugLogging)
            {
                String dt = "WriteWordData(" + DeviceString(deviceType, deviceNo) + ")";
                if (n == 1)
                {
                    dt = dt + "  " + wordData[0];
                }
                else
                {
                    dt = dt + " n=" + n;
                    for (int i = 0; i < n; i++)
                    {
                        dt = dt + " " + i + ":" + wordData[i];
                    }
                }
                DebugLogging(dt);
            }
            // Debug writes accept up to 30 words and store each one as UInt32, so -1 is kept as
            // 0xFFFFFFFF and reads back as -1.
            if (isDebugMode)
            {
                if (n > 30)
                {
                    statusCode = 4; // Byte Count is Bad
                    UsbThrow();
                    return;
                }
                if (!debugDeviceData.ContainsKey(deviceType))
                {
                    debugDeviceData[deviceType] = new Dictionary<int, UInt32>();
                }
                var dataRom = debugDeviceData[deviceType];
                for (int i = 0; i < n; i++)
                {
                    dataRom[deviceNo + i] = (UInt32)wordData[i];
                }
            }
            else
            {
                // The count and the number of items are both n here; the packet is n × 2 + 8
                // bytes, so 20 words make 48 bytes.
                WriteNByteData((int)CommandTypes.CommandWordWrite, 2, deviceType, deviceNo, n, n, wordData);
            }
        }

        /// <summary>
        /// 0x06-32bit で 2バイトづつ書き込む
        /// </summary>
        /// <param name="deviceType"></param>
        /// <param name="deviceNo"></param>
        /// <param name="n"></param>
        /// <param name="longData"></param>
        /// <returns></returns>
        public void WriteLongData(DeviceTypes deviceType, int deviceNo, int n, int[] longData)
        {
            if (isDebugLogging)
            {
                String dt = "WriteLongData(" + DeviceString(deviceType, deviceNo) + ")";
                if (n == 1)
                {
                    dt = dt + "  " + longData[0];
                }
                else
                {
                    dt = dt + " n=" + n;
                    for (int i = 0; i < n; i++)
                    {
                        dt = dt + " " + i + ":" + longData[i];
                    }
                }
                DebugLogging(dt);
            }
            if (isDebugMode)
            {
                // Same even-address rule as the debug long read; up to 15 longs are accepted per
                // call.
                if ((deviceNo & 1) != 0)
                {
                    statusCode = 1; // Devive NO Error
                    UsbThrow();
                    return;
                }
                if (n > 15)
                {
                    statusCode = 4; // Byte Count is Bad
                    UsbThrow();
                    return;
                }
                if (!debugDeviceData.ContainsKey(deviceType))
                {
                    debugDeviceData[deviceType] = new Dictionary<int, UInt32>();
                }
                var dataRom = debugDeviceData[deviceType];
                for (int i = 0; i < n; i++)
                {
                    // Splits each long into two 16-bit halves, high at the even address and low at
                    // the next, so 0x00012345 stores 1 and 0x2345.
                    dataRom[deviceNo + i * 2] = (uint)longData[i] >> 16;
                    dataRom[deviceNo + i * 2 + 1] = (UInt32)(longData[i] & 0xFFFF);
                }
            }
            else
            {
                // The packet is n × 4 + 8 bytes; 14 longs make 64.
                WriteNByteData((int)CommandTypes.CommandLongWrite, 4, deviceType, deviceNo, n, n, longData);
            }
        }

        /// <summary>
        /// Mirrors ReadNByteData: up to 200 tries 10 ms apart while the status has bit 7 set, all
        /// under pipeLock, then UsbThrow if the device stays busy.
        /// </summary>
        private bool WriteNByteData(int command, int nbyte, DeviceTypes deviceType, int deviceNo, int n, int n_send, int[] data)
        {
            lock (pipeLock)
            {
                ClearError();
                for (int retry = 0; retry < 200; retry++)
                {
                    if (!WriteNByteDataBase(command, nbyte, deviceType, deviceNo, n, n_send, data, out statusCode))
                    {
                        return false;
                    }
                    if ((statusCode & BIT_FLAG_7) == 0)
                    {
                        return true;
                    }
                    Thread.Sleep(10);
                }
                return UsbThrow();
            }
        }

        /// <summary>
        /// 0x04-16bit n-byte write command
        /// </summary>
        /// <param name="command"></param>
        /// <param name="nbyte"></param>
        /// <param name="deviceType"></param>
        /// <param name="deviceNo"></param>
        /// <param name="n"></param>
        /// <param name="data"></param>
        /// <returns></returns>
        private bool WriteNByteDataBase(int command, int nbyte, DeviceTypes deviceType, int deviceNo, int n, int n_send, int[] data, out int statusCode)
        {
            if (usbDevice == null)
            {
                statusCode = -1;
                this.statusCode = statusCode;
                return UsbThrow();
            }
            statusCode = 0;

            // Make Command Packet
            // see MacroDataReadWrite
            // Device No Convert
            int size = n * nbyte + 8;
            // The packet holds the 8-byte header followed by n items of nbyte bytes. n counts the
            // items written, while n_send is what the header announces; the two differ only for
            // packed bits.
            byte[] buf = new byte[size];
            int ix = 0;
            UsbDevice.SetData(ref ix, buf, 2, command);
            SetDevieCode(ref ix, buf, deviceType, deviceNo);
            UsbDevice.SetData(ref ix, buf, 2, n_send);
            for (int i = 0; i < n; i++)
            {
                UsbDevice.SetData(ref ix, buf, nbyte, data[i]);
            }

            // Write Command
            if (!usbWriteCommand(size, buf))
            {
                return false;
            }
            // Read Status
            if (!UsbReadRespose(out statusCode))
            {
                return false;
            }
            // Success is status 0. A busy status returns true so WriteNByteData resends the whole
            // packet, and anything else goes to UsbThrow.
            if (statusCode == 0 || ((this.statusCode & BIT_FLAG_7) != 0))
            {
                return true;
            }
            return UsbThrow();
        }
        #endregion

        #region USB 汎用処理
        /// <summary>
        /// Sends one packet on pipe 1 and treats anything but a full-length write as failure: -2 is
        /// a timeout, -1 a driver error, 0 nothing written, and any other count a short write. The
        /// cause is recorded on the driver and UsbThrow runs before false is returned.
        /// </summary>
        private bool usbWriteCommand(int len, byte[] buf)
        {  
            bool isSuccess = true;

            int stat = usbDevice.Write(pipe1, buf);
            if (stat != len)
            {
                if (stat == -2)
                {
                    DebugLogging("USB Write DEVICE TIME OUT");
                    usbDevice.ErrorCode = UsbDevice.ErrorTypes.ErrorTimeOut;
                }
                else if (stat == -1)
                {
                    DebugLogging("USB Write DEVICE ERROR (" + usbDevice.ErrorCode + ")\n" +
                        usbDevice.SystemErrorCode + ": " + usbDevice.SystemErrorMessage);
                }
                else if (stat == 0)
                {
                    DebugLogging("USB Write NO DATA");
                    usbDevice.ErrorCode = UsbDevice.ErrorTypes.ErrorAccess;
                }
                else
                {
                    DebugLogging("USB Write Data Size Error " + stat + "/" + len);
                    usbDevice.ErrorCode = UsbDevice.ErrorTypes.ErrorAccess;
                }
                // If UsbThrow throws, the exception leaves here instead of the false below.
                UsbThrow();
               
                isSuccess = false;
            }

            return isSuccess;
        }

        /// <summary>
        /// Usbの読み込み応答
        /// </summary>
        /// <param name="statusCode"></param>
        /// <returns></returns>
        private bool UsbReadRespose(out int statusCode)
        {
            // Reads a bare 4-byte status from pipe 0 for commands whose reply carries no data.
            statusCode = 0;

            int len = 4;
            byte[] rbuf = new byte[len];
            int stat = usbDevice.Read(pipe0, rbuf);
            if (stat != len)
            {
                if (stat == -2)
                {
                    DebugLogging("USB Read Status DEVICE TIME OUT");
                    usbDevice.ErrorCode = UsbDevice.ErrorTypes.ErrorTimeOut;
                }
                else if (stat == -1)
                {
                    DebugLogging("USB Read Status DEVICE ERROR (" + usbDevice.ErrorCode + ")\n" +
                        usbDevice.SystemErrorCode + ": " + usbDevice.SystemErrorMessage);
                }
                else if (stat == 0)
                {
                    DebugLogging("USB Read Status NO DATA");
                    usbDevice.ErrorCode = UsbDevice.ErrorTypes.ErrorAccess;
                }
                else
                {
                    DebugLogging("USB Read Status Length Unmatch " + stat + "/" + len);
                    usbDevice.ErrorCode = UsbDevice.ErrorTypes.ErrorAccess;
                }
                return UsbThrow();
            }

            int ix = 0;
            statusCode = UsbDevice.GetData(ref ix, rbuf, 4);
            // A non-zero status is logged but still returned with true; each caller decides
            // whether it is busy, an error or ignorable.
            if (statusCode != 0)
            {
                DebugLogging("USB Read Error status=0x" + Convert.ToString(statusCode, 16));
            }

            return true;
        }
        /// <summary>
        /// デバイス名文字列をデバイスコードに変更し、設定する
        /// </summary>
        public static void SetDevieCode(ref int ix, byte[] buf, DeviceTypes deviceType, int devileNo)
        {
            // The device code takes one byte and the number three, so device numbers up to
            // 0xFFFFFF fit; the enum's int value is written as is.
            UsbDevice.SetData(ref ix, buf, 1, (int)deviceType);
            UsbDevice.SetData(ref ix, buf, 3, devileNo);
        }

        /// <summary>
        /// デバイス文字列とシリーズ名が適切かどうか確認する
        /// </summary>
        /// <param name="deviceTypeString">デバイス名称（D100とか）</param>
        /// <param name="DeviceSeries">デバイスのシリーズ</param>
        /// <returns></returns>
        public static bool CheckDeviceString(string deviceTypeString, string DeviceSeries)
        {
            // Series rules run first. VC2 accepts IX and rejects Z; VPS rejects N, Q and P; VPH
            // accepts IX and rejects N, Q and P. Anything else passes only if it is a
            // deviceTypeMap key, so IX is rejected for VPS and for unknown series.
            if (DeviceSeries == "VC2")
            {
                if (deviceTypeString == "IX")
                {
                    return true;
                }
                else
                {
                    if (deviceTypeString == "Z")
                    {
                        return false;
                    }
                }
            }
            else if (DeviceSeries == "VPS")
            {
                if (deviceTypeString == "N" || deviceTypeString == "Q" || deviceTypeString == "P")
                {
                    return false;
                }
            }
            else if (DeviceSeries == "VPH")
            {
                if (deviceTypeString == "IX")
                {
                    return true;
                }

                if (deviceTypeString == "N" || deviceTypeString == "Q" || deviceTypeString == "P")
                {
                    return false;
                }
            }

            if (deviceTypeMap.ContainsKey(deviceTypeString))
            {
                return true;
            }

            return false;
        }


        /// <summary>
        /// VCII独自仕様の、「IX設定のデバイス指定を、D/Rデバイスのアドレスの物に変換する」処理を行う
        /// </summary>
        /// <param name="deviceTypeString"></param>
        /// <param name="no"></param>
        /// <param name="deviceType"></param>
        /// <param name="deviceNo"></param>
        /// <returns></returns>
        public static bool ConvertDeviceCode(string deviceTypeString, int no, out DeviceTypes deviceType, out int deviceNo)
        {
            deviceType = DeviceTypes.DeviceD;
            deviceNo = 0;

            // IX numbers become long (R) addresses two apart: IX5 gives R4810 and IX120 gives
            // R8040. Numbers of 999 and above are rejected.
            if (deviceTypeString == "IX")
            {
                if (no < 100)
                {
                    deviceNo = no * 2 + 4800;
                }
                else if (no < 999)
                {
                    deviceNo = no * 2 + 7800;
                }
                else
                {
                    return false;
                }
                deviceType = DeviceTypes.DeviceR;
                return true;
            }

            // Any other prefix keeps the number and only looks up the device code; an unknown
            // prefix returns false with deviceType left at DeviceD.
            deviceNo = no;

            if (deviceTypeMap.ContainsKey(deviceTypeString))
            {
                deviceType = deviceTypeMap[deviceTypeString];
                return true;
            }

            return false;
        }

        /// <summary>
        /// デバイスユーザーインターフェースで使われているデバイス名記載方法 VCU
        /// 「L100」のようなデバイスコード名をデバイスコードに分解する
        /// </summary>
        /// <param name="device"></param>
        /// <param name="deviceType"></param>
        /// <param name="deviceNo"></param>
        /// <returns></returns>
        public static bool SplitDeviceCode(String device, out DeviceTypes deviceType, out int deviceNo)
        {
            // The out parameters are set before parsing, so a failed parse leaves DeviceD and 0,
            // or the device type found with 0. Property setters that pass their fields here keep
            // that result even when false is returned.
            deviceType = DeviceTypes.DeviceD;
            deviceNo = 0;
            if (device.Length < 2)
            {
                return false;
            }
            // Two-character keys are tried first, so "RT12" gives Device_RT 12 and "rw5" gives
            // DeviceSRW 5. "R100" falls through to the one-character check because "R1" is not a
            // key.
            if (deviceTypeMap.ContainsKey(device.Substring(0, 2))) // RT
            {
                deviceType = deviceTypeMap[device.Substring(0, 2)];

                // remove Normal('0'-'9') and 16bit hex ('A'-'F') code
                bool result = int.TryParse(device.Substring(2), out deviceNo);
                if (result == false)
                {
                    return false;
                }

                return true;
            }
            else if (deviceTypeMap.ContainsKey(device.Substring(0, 1)))
            {
                deviceType = deviceTypeMap[device.Substring(0, 1)];
                // X numbers are hexadecimal, so "X1F" gives 31. Other devices parse in decimal
                // with int.TryParse, which rejects "D1F".
                if (deviceType == DeviceTypes.DeviceX)
                {
                    try
                    {
                        deviceNo = Convert.ToInt32(device.Substring(1), 16);
                    }
                    catch (Exception)
                    {
                        return false;
                    }
                }
                else
                {
                    bool result = int.TryParse(device.Substring(1), out deviceNo);
                    if (result == false)
                    {
                        return false;
                    }
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// デバイスコードをデバイス記号に変換する
        /// </summary>
        /// <param name="deviceType">デバイスコード</param>
        /// <returns>デバイス記号</returns>
        public static string DeviceMark(DeviceTypes deviceType)
        {
            // Returns "" before the first instance exists and for codes with no mark, such as
            // INVALID_DEVICE_NAME.
            if (deviceMarkMap == null)
            {
                return "";
            }
            if (!deviceMarkMap.ContainsKey(deviceType))
            {
                return "";
            }
            return deviceMarkMap[deviceType];
        }

        public static string DeviceString(DeviceTypes deviceType, int deviceNo)
        {
            String dns = DeviceMark(deviceType);
            // X addresses print in lowercase hexadecimal, which SplitDeviceCode parses back:
            // DeviceX 31 gives "X1f". Other devices print in decimal.
            if (deviceType == DeviceTypes.DeviceX)
            {
                dns = dns + Convert.ToString(deviceNo, 16);
            }
            else
            {
                dns = dns + Convert.ToString(deviceNo, 10);
            }
            return dns;
        }
        #endregion

        #region ビット演算
        /// <summary>
        /// バイト数に対する、ワード型のデバイスブロック数を計算し返却する。
        /// </summary>
        /// <param name="byteCount"></param>
        /// <returns>戻り値は int で切り上げ。0 の値はデバイスブロック数として不正値として扱われる。</returns>
        public static int GetWordDeviceBlockCount(int byteCount)
        {
            // Halves the byte count and rounds .5 up: 5 bytes give 3 words, 4 give 2, 1 gives 1
            // and 0 gives 0.
            return (int)Math.Round((double)byteCount / 2, MidpointRounding.AwayFromZero);
        }
        #endregion

        #region 通信エラー
        /// <summary>
        /// USB のデータ返却時に与えられるエラーコードの変換を行う
        /// </summary>
        /// <param name="statusCode"></param>
        /// <returns></returns>
        private static int UsbErrorMessageCode(int statusCode)
        {
            // Maps a status word to a message code. 0x01-0x08 add to 3500 (0x04 gives 3504); 0x10
            // alone is 0; 0x11-0x80 add status / 16 to 3510 (0x80 gives 3518); 0x100-0x800 add
            // status / 256 to 3520 (0x200 gives 3522). Every other value, including 0x09-0x0F and
            // -1, gives 3500.
            if (statusCode == 0)
            {
                return 0;
            }
            if (statusCode >= 0x01 && statusCode <= 0x08)
            {
                return 3500 + statusCode;
            }
            if (statusCode == 0x10)// 無ビット 数値 16
            {
                return 0;
            }
            if (statusCode >= 0x11 && statusCode <= 0x80)
            {
                return 3510 + statusCode / 16;
            }
            if (statusCode >= 0x0100 && statusCode <= 0x0800)
            {
                return 3520 + statusCode / 256;
            }
            return 3500; // Com Error
        }

        /// <summary>
        /// エラーならば USBException(自機解析能力を持たない詳細不明の通信エラー) となるエラーを返却する unless 例外飛ばし　を 当メソッドで行う。
        /// </summary>
        private bool UsbThrow()
        {
            // A device status takes precedence; the driver error is translated through
            // deviceErrorMap only when the status is 0. If neither is set, errorMessageCode keeps
            // its previous value.
            if (statusCode != 0)
            {
                errorMessageCode = UsbErrorMessageCode(statusCode);
            }
            else if (DeviceErrorCode != UsbDevice.ErrorTypes.ErrorNone)
            {
                int ec = (int)DeviceErrorCode;
                errorMessageCode = deviceErrorMap.ContainsKey(ec) ? deviceErrorMap[ec] : deviceErrorMap[4];
            }

            // Any driver error triggers CheckDevice, which closes a device that no longer answers
            // so the next access reopens it.
            if (DeviceErrorCode != UsbDevice.ErrorTypes.ErrorNone)
            {
                CheckDevice();
            }
            // Callers write 'return UsbThrow();' so the method serves both modes: it throws while
            // throwException is set and otherwise yields false.
            if (throwException)
            {
                throw new UsbException(this);
            }
            return false;
        }
        #endregion

        #region 自己診断
        /// <summary>
        /// 自己診断モードの開始、終了を行う。
        /// 通常モードのときのみ、指定デバイスに値を書き込む。
        /// </summary>
        /// <param name="devAddr"></param>
        /// <param name="value"></param>
        public void StartSelfDiagnosisMode(String devAddr = "D900", int value = -1)
        {
            int devNo;
            DeviceTypes type;
            // With the defaults, the address is D900 and the value written is -1.
            SplitDeviceCode(devAddr, out type, out devNo);

            // Writes only while the cached mode says Normal. The cache is not changed here, so
            // repeated calls keep writing until UpdateSelfDiagnosisMode reads a new value or
            // CloseDevice resets it.
            if (SelfDiagnosisMode == SelfDiagnosisModes.Normal)
            {
                WriteWordData(type, devNo, value);
                // A 10 ms pause follows each write before the caller's next command.
                Thread.Sleep(10);
            }
        }
        #endregion

        /// <summary>
        /// 計測開始処理
        /// </summary>
        /// <param name="lockType">計測種類</param>
        /// <param name="lockObject">計測開始元オブジェクト</param>
        /// <returns></returns>
        public bool MesureringStart(Usb.LockTypes lockType, object lockObject)
        {
            // other lock
            if (this.lockObject != null && this.lockObject != lockObject)
            {
                return false;
            }

            // The same owner may call again to change the lock type; owners are compared by
            // reference.
            this.lockType = lockType;
            this.lockObject = lockObject;

            return true;
        }

        /// <summary>
        /// 計測解除ロック
        /// </summary>
        public void ForceUnLock()
        {
            // Clears the claim whoever holds it. The setting wrappers call it when their command
            // throws, so a failed setup does not leave the claim held.
            lockObject = null;
            lockType = LockTypes.LockNone;
        }

        /// <summary>
        /// 計測終了処理
        /// </summary>
        /// <param name="lockObject">計測開始をした時の呼び出し元</param>
        /// <returns></returns>
        public bool MesureringEnd(object lockObject)
        {
            // Ending with no claim held succeeds; ending another owner's claim returns false and
            // leaves that claim in place.
            if (this.lockObject == null)
            {
                ForceUnLock();
                return true; // no lock
            }

            if (lockObject != this.lockObject)
            {
                return false;
            }

            ForceUnLock();
            return true;
        }

        #region スペクトルメータ
        /// <summary>
        /// USBロック状態
        /// </summary>
        public enum LockTypes
        {
            LockNone = 0,
            LockSpectrum = 1,
            LockFftResponce = 2,
            LockOsc = 3
        }

        #region 転送先
        /// <summary>
        /// データ指定を行う。
        /// </summary>
        /// <param name="lockObject"></param>
        /// <param name="FrequencyClockBase">分析周波数</param>
        /// <param name="TargetType">転送先デバイス</param>
        /// <returns></returns>
        public bool SpectrumSetting(object lockObject,
            int clockBase, int targetType)
        {
            if (isDebugLogging) DebugLogging("SpectrumSetting clockBase=" + clockBase + " targetType=" + targetType);
            // The claim is taken before any USB traffic. Any exception from the command releases
            // it and is rethrown, so the caller sees the failure and the claim is free again.
            if (!MesureringStart(LockTypes.LockSpectrum, lockObject))
            {
                DebugLogging("SpectrumSetting lock failed.");
                return false;
            }
            try
            {
                spectrumSetting(clockBase, targetType);
            }
            catch (Exception)
            {
                ForceUnLock();
                throw;
            }
            return true;
        }
        /// <summary>
        /// データ指定を行う。
        /// <para>プロトコル定義 取得方法 USB0x20 WORD型  読み込み(センサ300GHzモード/3.1GHzモード 切替) USBバージョンとの互換維持のため、対応しない</para>
        /// <para>書き込み(USB Reg RAM選択 切替)</para>
        /// <para>書き込み(USB ClockReg設定値 切替)</para>
        /// </summary>
        /// <param name="FrequencyClockBase">分析周波数</param>
        /// <param name="TargetType">転送先デバイス</param>
        /// <returns></returns>
        private void spectrumSetting(int clockBase, int targetType)
        {
            if (isDebugMode)
            {
                return;
            }
            // The packet is 6 bytes: command 0x20, then clockBase and targetType as two-byte
            // values.
            int ix = 0;
            int size = 6;
            byte[] buf = new byte[size];
            UsbDevice.SetData(ref ix, buf, 2, (int)CommandTypes.CommandSpectrumSetting);
            UsbDevice.SetData(ref ix, buf, 2, clockBase);
            UsbDevice.SetData(ref ix, buf, 2, targetType);

            // The command and its status read happen under pipeLock, so no register exchange can
            // land between them.
            lock (pipeLock)
            {
                // Write Command
                usbWriteCommand(size, buf);

                // Read Status
                if (!UsbReadRespose(out statusCode)) return;

                // A non-zero status, busy included, goes straight to UsbThrow; this path does not
                // retry.
                if (statusCode != 0)
                {
                    UsbThrow();
                }
            }
        }

        #endregion
        #region スペクトルメータ開始

        /// <summary>
        /// <para>プロトコル定義 取得方法 USB0x21 WORD型  読み込み(Pipe2 受信状態:Pipe2の受信できているデータ長を返す)</para>
        /// <para>書き込み(USB Pipe2 受信開始)</para>
        /// </summary>
        public void SpectrumStart()
        {
            if (isDebugLogging) DebugLogging("SpectrumStart");
            if (isDebugMode)
            {
                return;
            }
            int ix = 0;
            int size = 2;
            byte[] buf = new byte[size];
            UsbDevice.SetData(ref ix, buf, 2, (int)CommandTypes.CommandSpectrumStart);
            lock (pipeLock)
            {
                DebugLogging("SpectrumStart: Abort PIPE 2");
                // Aborting pipe 2 first cancels transfers still pending on it from an earlier
                // capture, before the start command is sent.
                usbDevice.AbortPipe(pipe2);

                // Write Command
                usbWriteCommand(size, buf);

                // Read Status
                if (!UsbReadRespose(out statusCode)) return;

                if (statusCode != 0)
                {
                    UsbThrow();
                }
            }
        }
        #endregion
        #region スペクトルメータ停止

        /// <summary>
        /// データ取得終了
        /// </summary>
        public void SpectrumStop()
        {
            if (isDebugLogging)
                DebugLogging("SpectrumStop");
            if (isDebugMode)
            {
                return;
            }

            int ix = 0;
            int size = 2;
            byte[] buf = new byte[size];
            // Stop sends the command but reads no status reply; pipe 2 is then aborted and reset
            // so the next start begins from a reset pipe.
            UsbDevice.SetData(ref ix, buf, 2, (int)CommandTypes.CommandSpectrumStop);

            lock (pipeLock)
            {
                // Write Command
                usbWriteCommand(size, buf);

                DebugLogging("SpectrumStop: Clear PIPE 2");
                usbDevice.AbortPipe(pipe2);
                usbDevice.ResetPipe(pipe2);
            }
        }
        #endregion
        #region スペクトルメータ データ受信

        /// <summary>
        /// データ受信行う関数
        /// <para>プロトコル定義 取得方法 USB0x21 WORD型  読み込み(Pipe2 受信状態:Pipe2の受信できているデータ長を返す)  受信</para>
        /// </summary>
        /// <param name="ix"></param>
        /// <param name="maxIx"></param>
        /// <param name="dataArea"></param>
        /// <returns>連続して処理してよいかどうかの定義 -1(Usbエラー) 16(Buffer Over) 32(Buffer Empty)</returns>
        public int SpectrumReceive(ref int ix, int maxIx, int[] dataArea)
        {
            // Each pipe 2 packet is 64 bytes: 31 two-byte samples fill bytes 0-61 and byte 62
            // holds the status.
            int len = 64;
            byte[] buf = new byte[len];
            lock (pipeLock)
            {
                int stat = usbDevice.Read(pipe2, buf);
                // A timeout or driver error goes to UsbThrow and returns -1 when that does not
                // throw. An empty or short packet returns 0x20 (buffer empty) without raising an
                // error.
                if (stat != len)
                {
                    if (stat == -2)
                    {
                        DebugLogging("SpectrumReceive TIME OUT");
                    }
                    else if (stat == -1)
                    {
                        DebugLogging("SpectrumReceive DEVICE ERROR (" + usbDevice.ErrorCode + ")\n" +
                            usbDevice.SystemErrorCode + ": " + usbDevice.SystemErrorMessage);
                    }
                    else if (stat == 0)
                    {
                        DebugLogging("SpectrumReceive NO DATA");
                        return (int)Pipe2StatusTypes.Pipe2StatusBufferEmpty;
                    }
                    else
                    {
                        DebugLogging("SpectrumReceive Length Unmatch " + stat + "/" + len);
                        usbDevice.ErrorCode = UsbDevice.ErrorTypes.ErrorAccess;
                        return (int)Pipe2StatusTypes.Pipe2StatusBufferEmpty;
                    }
                    UsbThrow();
                    return -1;
                }
                int s = buf[62];
                // データ格納
                if (ix > maxIx)
                {
                    // With the area already full, the packet is consumed but its samples are
                    // discarded; only the status goes back.
                    return s;
                }
                // Samples are stored only when neither buffer-over (0x10) nor buffer-empty (0x20)
                // is set.
                if ((s & 0x30) == 0)
                {
                    int n = 0;
                    for (int loop = 0; loop < 28 + 3; ++loop)
                    {
                        // ix is advanced before storing, so the first sample lands at dataArea[ix
                        // + 1]. On return ix is the index of the last stored sample, or maxIx + 1
                        // once the area is full.
                        ++ix;
                        if (ix > maxIx)
                        {
                            break;
                        }
                        int w = UsbDevice.GetData(ref n, buf, 2);
                        DebugLogging("USB SpectrumReceive = " + w);
                        dataArea[ix] = w;
                    }
                }
                else
                {
                    DebugLogging("SpectrumReceive Pipe2StatusBufferEmpty" + Convert.ToString(s, 16));
                }
                if (isDebugLogging)
                    DebugLogging("SpectrumReceive 0x" + Convert.ToString(s, 16));
                return s;
            }
        }

        #endregion
        #endregion

        #region 高分解能分析
        #region 高分解能分析設定

        /// <summary>
        /// データ指定を行う。
        /// </summary>
        /// <param name="lockObject"></param>
        /// <param name="FrequencyClockBase">分析周波数</param>
        /// <param name="TargetType">転送先デバイス</param>
        /// <returns></returns>
        public bool FftResponceSetting(object lockObject,
            int freqency, int velocity, int velocityOffset, int analisysTime, int maxDev)
        {
            if (isDebugLogging) DebugLogging("FftResponceSetting freqency=" + freqency + " velocity=" + velocity
                + " velocityOffset=" + velocityOffset + " analisysTime=" + analisysTime + " maxDev=" + maxDev);
            // Uses the same owner claim as the spectrum setup and releases it if the command
            // throws.
            if (!MesureringStart(LockTypes.LockSpectrum, lockObject))
            {
                DebugLogging("FftResponceSetting lock failed.");
                return false;
            }
            try
            {
                FftResponceSetting(freqency, velocity, velocityOffset, analisysTime, maxDev);
            }
            catch (Exception)
            {
                ForceUnLock();
                throw;
            }
            return true;
        }

        /// <summary>
        /// データ指定を行う。
        /// <para>プロトコル定義 取得方法 USB0x20 WORD型  読み込み(最大周波数:500000 ※最大周波数のチェック値は、↑の値が入る</para>
        /// <para>書き込み(USB Reg RAM選択 切替)</para>
        /// <para>書き込み(USB ClockReg設定値 切替)</para>
        /// <para>最大速度</para>
        /// </summary>
        /// <param name="FrequencyClockBase">分析周波数</param>
        /// <param name="TargetType">転送先デバイス</param>
        /// <returns></returns>
        public void FftResponceSetting(int freqency, int velocity, int velocityOffset, int analisysTime, int maxDev)
        {
            if (isDebugMode)
            {
                return;
            }
            int ix = 0;

            // The packet is 22 bytes: command 0x30 and then five four-byte values in argument
            // order.
            int size = 22;
            byte[] buf = new byte[size];
            UsbDevice.SetData(ref ix, buf, 2, (int)CommandTypes.CommandFftSetting);
            UsbDevice.SetData(ref ix, buf, 4, freqency);
            UsbDevice.SetData(ref ix, buf, 4, velocity);
            UsbDevice.SetData(ref ix, buf, 4, velocityOffset);
            UsbDevice.SetData(ref ix, buf, 4, analisysTime);
            UsbDevice.SetData(ref ix, buf, 4, maxDev);

            lock (pipeLock)
            {
                usbWriteCommand(size, buf);

                // Read Status
                if (!UsbReadRespose(out statusCode)) return;

                if (statusCode != 0)
                {
                    UsbThrow();
                }
            }
        }
        #endregion
        #region スペクトルメータ開始

        /// <summary>
        /// <para>プロトコル定義 取得方法 USB0x21 WORD型  読み込み(Pipe2 受信状態:Pipe2の受信できているデータ長を返す)</para>
        /// <para>書き込み(USB Pipe2 受信開始)</para>
        /// </summary>
        public void FftResponceStart(SeriesTypes seriesType)
        {
            if (isDebugLogging) DebugLogging("FftResponceStart");
            if (isDebugMode)
            {
                return;
            }
            int ix = 0;
            int size = 2;
            byte[] buf = new byte[size];
            // Each series runs the same abort, start and status steps under pipeLock, then writes
            // its own trigger registers. A series other than VC2, VPS or VPH sends nothing.
            UsbDevice.SetData(ref ix, buf, 2, (int)CommandTypes.CommandFftStart);

            if (seriesType == Usb.SeriesTypes.SeriesVC2)
            {
                lock (pipeLock)
                {
                    DebugLogging("FftResponceStart: Abort PIPE 2");
                    usbDevice.AbortPipe(pipe2);

                    // Write Command
                    usbWriteCommand(size, buf);

                    // Read Status
                    if (!UsbReadRespose(out statusCode)) return;

                    if (statusCode != 0)
                    {
                        UsbThrow();
                        return;
                    }

                    // D700 に 100 と 101 を交互に書き込む
                    int value = 100;
                    // D700 alternates between 100 and 101 on successive VC2 starts, with
                    // fftResponceStartTurn remembering the last choice across calls.
                    if (fftResponceStartTurn)
                    {
                        value = 101;
                    }
                    fftResponceStartTurn = !fftResponceStartTurn;

                    // WriteWordData takes pipeLock again; re-entry on the same thread lets it run
                    // inside this block.
                    WriteWordData(DeviceTypes.DeviceD, 700, value);

                }
                // The 30 ms pause runs after the lock is released, so other threads can reach the
                // device during it; the early returns above skip the pause.
                Thread.Sleep(30);
            }
            else if (seriesType == Usb.SeriesTypes.SeriesVPS)
            {
                lock (pipeLock)
                {
                    DebugLogging("FftResponceStart: Abort PIPE 2");
                    usbDevice.AbortPipe(pipe2);
                    // VPS and VPH also reset pipe 2 after aborting it, which VC2 does not.
                    usbDevice.ResetPipe(pipe2);

                    // Write Command
                    usbWriteCommand(size, buf);

                    // Read Status
                    if (!UsbReadRespose(out statusCode)) return;

                    if (statusCode != 0)
                    {
                        UsbThrow();
                        return;
                    }

                    // VPS writes -1 to D552 and then 110 to D150, in that order.
                    WriteWordData(DeviceTypes.DeviceD, 552, -1);
                    int value = 110;
                    WriteWordData(DeviceTypes.DeviceD, 150, value);
                }
                Thread.Sleep(30);
            }
            else if (seriesType == Usb.SeriesTypes.SeriesVPH)
            {
                lock (pipeLock)
                {
                    DebugLogging("FftResponceStart: Abort PIPE 2");
                    usbDevice.AbortPipe(pipe2);
                    usbDevice.ResetPipe(pipe2);

                    // Write Command
                    usbWriteCommand(size, buf);

                    // Read Status
                    if (!UsbReadRespose(out statusCode)) return;

                    if (statusCode != 0)
                    {
                        UsbThrow();
                        return;
                    }

                    // On VPH, when D900 reads 0, StartSelfDiagnosisMode writes -1 to D900 if the
                    // cached mode is Normal. Then 0x0BB9 (3001) is written to D901.
                    if (ReadWordData(DeviceTypes.DeviceD, 900, AccessModeCheck.AccessFollow) == 0)
                    {
                        StartSelfDiagnosisMode();
                    }

                    int value = 0x0BB9;
                    WriteWordData(DeviceTypes.DeviceD, 901, value);
                }
                Thread.Sleep(30);
            }
        }
        #endregion
        #region スペクトルメータ停止

        /// <summary>
        /// データ取得終了
        /// </summary>
        public void FftResponceStop()
        {
            if (isDebugLogging) DebugLogging("FftResponceStop");
            if (isDebugMode)
            {
                return;
            }

            int ix = 0;
            int size = 2;
            byte[] buf = new byte[size];
            // Like SpectrumStop: no status is read after the command, then pipe 2 is aborted and
            // reset.
            UsbDevice.SetData(ref ix, buf, 2, (int)CommandTypes.CommandFftStop);

            lock (pipeLock)
            {

                // Write Command
                usbWriteCommand(size, buf);

                DebugLogging("FftResponceStop: Clear PIPE 2");
                usbDevice.AbortPipe(pipe2);
                usbDevice.ResetPipe(pipe2);
            }
        }
        #endregion
        #region スペクトルメータ データ受信

        /// <summary>
        /// FFT のデータ取得状況
        /// </summary>
        public int FftResponceDataFlg
        {
            // 0 until the first non-zero sample of a run has been seen, 1 afterwards. Setting it
            // back to 0 makes the next FftResponceReceive skip leading zero samples again.
            get { return fftResponceDataFlg; }
            set { fftResponceDataFlg = value; }
        }

        /// <summary>
        /// データ受信行う関数
        /// <para>プロトコル定義 取得方法 USB0x21 WORD型  読み込み(Pipe2 受信状態:Pipe2の受信できているデータ長を返す) 受信</para>
        /// </summary>
        /// <param name="ix"></param>
        /// <param name="maxIx"></param>
        /// <param name="dataArea"></param>
        /// <returns></returns>
        public int FftResponceReceive(ref int ix, int maxIx, int[,] dataArea)
        {
            if (isDebugMode)
            {
                // Debug mode fabricates 15 points per call from modular sawtooth sums, advancing
                // ix before each store, and reports status 0.
                for (int loop = 0; loop < 15; ++loop)
                {
                    ++ix;
                    if (ix > maxIx)
                    {
                        break;
                    }
                    dataArea[ix, 0] = (int)(.1 * (100 * (ix % 14) / 14 + 220 * (ix % 31) / 30 + 100 * (ix % 1011) / (1010)));
                    dataArea[ix, 1] = (int)(.02 * (100 * (ix % 13) / (13 - 1) + 200 * ((ix + 5) % 31) / (31 - 1) + 100 * (ix % 257) / (257 - 1)
                        + 100 * (ix % 311) / (311 - 1) + 100 * ((ix + 13) % 257) / (257 - 1) + 100 * ((ix + 200) % 1011) / (1010)));
                }
                return 0;
            }

            // Packet layout: 15 sample words in bytes 0-29, 15 matching flag words in bytes 30-59,
            // and the status in byte 60.
            int len = 64;
            byte[] buf = new byte[len];
            int stat = usbDevice.Read(pipe2, buf);
            if (stat != len)
            {
                if (stat == -2)
                {
                    DebugLogging("FftResponceReceive TIME OUT");
                }
                else if (stat == -1)
                {
                    DebugLogging("FftResponceReceive DEVICE ERROR (" + usbDevice.ErrorCode + ")\n" +
                        usbDevice.SystemErrorCode + ": " + usbDevice.SystemErrorMessage);
                }
                else if (stat == 0)
                {
                    DebugLogging("FftResponceReceive NO DATA");
                    return (int)Pipe2StatusTypes.Pipe2StatusBufferEmpty;
                }
                else
                {
                    DebugLogging("FftResponceReceive Length Unmatch " + stat + "/" + len);
                    return (int)Pipe2StatusTypes.Pipe2StatusBufferEmpty;
                }
                UsbThrow();
                return -1;
            }

            int s = buf[60];
            // データ格納
            if (ix > maxIx)
            {
                return s;
            }
            if ((s & 0x30) == 0)
            {
                int n = 0;
                int flag_ptr = 0;
                // Once a run has started, sample k pairs with the flag at byte 30 + 2k, so flags
                // are read in step with samples from byte 30.
                if (FftResponceDataFlg == 1)
                {
                    flag_ptr = 15 * 2;
                }
                for (int loop = 0; loop < 15; ++loop)
                {
                    if (ix > maxIx)
                    {
                        break;
                    }
                    int w = UsbDevice.GetData(ref n, buf, 2);
                    // Before the first non-zero sample, zeros are skipped. The flag pointer is
                    // then set to (loop + 15) × 2 so the flag read matches that sample; a first
                    // non-zero sample at loop 3 reads its flag from byte 36.
                    if (w == 0 && FftResponceDataFlg == 0)
                    {
                        continue;
                    }
                    if (FftResponceDataFlg == 0)
                    {
                        FftResponceDataFlg = 1;
                        flag_ptr = (loop + 15) * 2;
                    }
                    // Unlike SpectrumReceive, each store uses ix before incrementing it, so the
                    // first sample goes to dataArea[ix] and ix ends one past the last stored row.
                    dataArea[ix, 0] = w;
                    int f = UsbDevice.GetData(ref flag_ptr, buf, 2);
                    dataArea[ix, 1] = f;

                    ++ix;
                    if (ix > maxIx)
                    {
                        break;
                    }
                }
            }
            if (isDebugLogging)
                DebugLogging("FftResponceReceive 0x" + Convert.ToString(s, 16));
            return s;
        }

        /// <summary>
        /// サンプル数計算
        /// </summary>
        public int FftResponceSampleCount(int freqency, int analisysTime)
        {
            // fcm is half the period of freqency in microseconds, and the count is analisysTime ×
            // 1000 divided by fcm, rounded. freqency 1000 and analisysTime 10 give fcm 500 and 20
            // samples; a freqency of 0 makes fcm infinite in double arithmetic and the count 0.
            double fcm = 1000000.0 / freqency / 2;
            return (int)Math.Round((double)analisysTime * 1000 / fcm);
        }
        #endregion
        #endregion

        #region オシロスコープ
        #region オシロスコープ設定

        /// <summary>
        /// データ指定を行う。
        /// </summary>
        /// <param name="lockObject"></param>
        /// <param name="FrequencyClockBase">物理分解能分析周波数</param>
        /// <param name="OscChannelCondtions">オシロチャンネル条件</param>
        /// <param name="select">表示デバイス数(0 4チャンネル 1 6チャンネル)</param>
        /// <returns></returns>
        public bool OscSetting(object lockObject,
            Int32 resolution, List<OscilloChannelCondition> oscChConditions, int select = 0)
        {
            if (isDebugLogging)
            {
                DebugLogging("OscSetting");
                // The log loop and oscSetting both index four channels, so oscChConditions needs
                // at least four entries.
                for (int loop = 0; loop < 4; ++loop)
                {
                    OscilloChannelCondition condition = oscChConditions[loop];
                    DebugLogging("    CH" + (loop + 1) + " " + condition.IsValid + " " +
                        condition.DeviceType + "(" + condition.DeviceNo + "), " + condition.IsWordAccess + " max=" + condition.MaxValue);
                }
            }
            // The claim is recorded as LockSpectrum, the same lock type the spectrum and FFT
            // setups use.
            if (!MesureringStart(LockTypes.LockSpectrum, lockObject))
            {
                DebugLogging("SpectrumSetting lock failed.");
                return false;
            }
            try
            {
                oscSetting(resolution, oscChConditions, select);
            }
            catch (UsbException)
            {
                // Unlike SpectrumSetting, only UsbException releases the claim here before being
                // rethrown.
                ForceUnLock();
                throw;
            }
            return true;
        }
        /// <summary>
        /// データ指定を行う。
        /// <para>プロトコル定義 取得方法 USB0x30 WORD型  読み込み(センサ300GHzモード/3.1GHzモード 切替) USBバージョンとの互換維持のため、対応しない</para>
        /// <para>書き込み(オシロ指定)</para>
        /// </summary>
        /// <param name="FrequencyClockBase">分析周波数</param>
        /// <param name="OscChannelCondition">オシロチャンネル条件</param>
        /// <returns></returns>
        private void oscSetting(Int32 resolution, List<OscilloChannelCondition> oscChCondtions, int select = 0)
        {
            if (isDebugMode)
            {
                return;
            }

            int ix = 0;
            // The packet is 36 bytes: command and resolution (2 + 2), four channel addresses (1 +
            // 3 bytes each) and four four-byte maxima. A non-zero select appends one byte, making
            // 37.
            int size = 36;
            if (select != 0)
                size = 37;
            byte[] buf = new byte[size];
            UsbDevice.SetData(ref ix, buf, 2, (int)CommandTypes.CommandOscSetting);
            UsbDevice.SetData(ref ix, buf, 2, resolution);
            for (int loop = 0; loop < 4; ++loop)
            {
                OscilloChannelCondition condition = oscChCondtions[loop];
                // An unused channel sends device byte 0x10 with number 0 and, in the second loop,
                // a maximum of 0.
                if (!condition.IsValid)
                {
                    UsbDevice.SetData(ref ix, buf, 1, 0x10);
                    UsbDevice.SetData(ref ix, buf, 3, 0);
                }
                else
                {
                    int device = (int)condition.DeviceType;
                    // Word access on device codes 0-5 adds Osc_MW, so DeviceD (0) is sent as 0x90
                    // and DeviceR (1) as 0x91.
                    if (device <= 5 && condition.IsWordAccess)
                        device += Osc_MW;

                    UsbDevice.SetData(ref ix, buf, 1, device);
                    UsbDevice.SetData(ref ix, buf, 3, condition.DeviceNo);
                }
            }
            for (int loop = 0; loop < 4; ++loop)
            {
                OscilloChannelCondition condition = oscChCondtions[loop];
                if (!condition.IsValid)
                {
                    UsbDevice.SetData(ref ix, buf, 4, 0);
                }
                else
                {
                    UsbDevice.SetData(ref ix, buf, 4, condition.MaxValue);
                }
            }
            if (select != 0)
            {
                UsbDevice.SetData(ref ix, buf, 1, select);
            }

            lock (pipeLock)
            {
                // Write Command
                usbWriteCommand(size, buf);

                // Read Status
                if (!UsbReadRespose(out statusCode)) return;

                if (statusCode != 0)
                {
                    UsbThrow();
                }
            }

        }

        /// <summary>
        /// データ指定を行う。
        /// </summary>
        /// <param name="lockObject"></param>
        /// <param name="FrequencyClockBase">物理分解能分析周波数</param>
        /// <param name="OscChannelCondtions">オシロチャンネル条件</param>
        /// <returns></returns>
        public bool OscSetting(object lockObject,
            Int32 resolution, bool[] valid, DeviceTypes[] deviceType, int[] deviceNo, OscAccessTypes[] accessType, int[] maxValue)
        {
            // Same as the list overload but takes parallel arrays, each of which needs at least
            // four elements.
            if (isDebugLogging)
            {
                DebugLogging("OscSetting");
                for (int loop = 0; loop < 4; ++loop)
                {
                    DebugLogging("    CH" + (loop + 1) + " " + valid[loop] + " " +
                        deviceType[loop] + "(" + deviceNo[loop] + "), " + accessType[loop] + " max=" + maxValue[loop]);
                }
            }
            if (!MesureringStart(LockTypes.LockSpectrum, lockObject))
            {
                DebugLogging("SpectrumSetting lock failed.");
                return false;
            }
            try
            {
                oscSetting(resolution, valid, deviceType, deviceNo, accessType, maxValue);
            }
            catch (UsbException)
            {
                ForceUnLock();
                throw;
            }
            return true;
        }
        private void oscSetting(Int32 resolution, bool[] valid, DeviceTypes[] deviceType, int[] deviceNo, OscAccessTypes[] accessType, int[] maxValue)
        {
            if (isDebugMode)
            {
                return;
            }

            int ix = 0;
            // This overload has no select byte, so its packet is always 36 bytes.
            int size = 36;
            byte[] buf = new byte[size];
            UsbDevice.SetData(ref ix, buf, 2, (int)CommandTypes.CommandOscSetting);
            UsbDevice.SetData(ref ix, buf, 2, resolution);
            for (int loop = 0; loop < 4; ++loop)
            {
                if (!valid[loop])
                {
                    UsbDevice.SetData(ref ix, buf, 1, 0x10);
                    UsbDevice.SetData(ref ix, buf, 3, 0);
                }
                else
                {
                    int device = (int)deviceType[loop];
                    // Only device codes 0-5 are adjusted: word access adds 0x90, long access adds
                    // 0x80 only when SeriesType() reports VC2, and normal access sends the code
                    // unchanged.
                    if (device <= 5)
                    {
                        switch (accessType[loop])
                        {
                            case OscAccessTypes.OscAccessWord:
                                device += Osc_MW;
                                break;
                            case OscAccessTypes.OscAccessLong:
                                if (SeriesType() == SeriesTypes.SeriesVC2)
                                    device += 0x80;
                                break;
                            default: // OscAccessNormal
                                break;
                        }
                    }
                    UsbDevice.SetData(ref ix, buf, 1, device);
                    UsbDevice.SetData(ref ix, buf, 3, deviceNo[loop]);
                }
            }
            for (int loop = 0; loop < 4; ++loop)
            {
                if (!valid[loop])
                {
                    UsbDevice.SetData(ref ix, buf, 4, 0);
                }
                else
                {
                    UsbDevice.SetData(ref ix, buf, 4, maxValue[loop]);
                }
            }

            lock (pipeLock)
            {
                // Write Command
                usbWriteCommand(size, buf);

                // Read Status
                if (!UsbReadRespose(out statusCode)) return;

                if (statusCode != 0)
                {
                    UsbThrow();
                }
            }
        }
        #endregion
        #region オシロスコープ開始

        /// <summary>
        /// <para>プロトコル定義 取得方法 USB0x31 WORD型  読み込み(Pipe2 受信状態:Pipe2の受信できているデータ長を返す)</para>
        /// <para>書き込み(USB Pipe2 受信開始)</para>
        /// </summary>
        public void OscStart()
        {
            if (isDebugLogging) DebugLogging("OscStart");
            if (isDebugMode)
            {
                // Debug mode only sets isOscRun, which makes the debug OscReceive report status 0
                // instead of buffer empty.
                isOscRun = true;
                return;
            }
            int ix = 0;
            int size = 2;
            byte[] buf = new byte[size];
            UsbDevice.SetData(ref ix, buf, 2, (int)CommandTypes.CommandOscStart);
            lock (pipeLock)
            {
                DebugLogging("OscStart: Abort PIPE 2");
                usbDevice.AbortPipe(pipe2);

                // Write Command
                usbWriteCommand(size, buf);

                // Read Status
                if (!UsbReadRespose(out statusCode)) return;

                if (statusCode != 0)
                {
                    UsbThrow();
                    return;
                }

                isOscRun = true;
            }
            // The 30 ms pause happens after pipeLock is released and is skipped on the early
            // returns above.
            Thread.Sleep(30);
        }
        #endregion
        #region オシロスコープ停止

        /// <summary>
        /// データ取得終了
        /// </summary>
        public void OscStop()
        {
            // isOscRun is cleared first, even in debug mode, so the debug receivers report buffer
            // empty from their next call.
            isOscRun = false;
            if (isDebugLogging) DebugLogging("OscStop");
            if (isDebugMode)
            {
                return;
            }

            int ix = 0;
            int size = 2;
            byte[] buf = new byte[size];
            UsbDevice.SetData(ref ix, buf, 2, (int)CommandTypes.CommandOscStop);

            lock (pipeLock)
            {
                // Write Command
                usbWriteCommand(size, buf);

                DebugLogging("OscStop: Clear PIPE 2");
                usbDevice.AbortPipe(pipe2);
                usbDevice.ResetPipe(pipe2);
            }
        }
        #endregion
        #region オシロ受信

        /// <summary>
        /// <para>プロトコル定義 取得方法 USB0x31 WORD型  読み込み(Pipe2 受信状態:Pipe2の受信できているデータ長を返す)</para>
        /// <para>受信行う関数</para>
        /// </summary>
        /// <returns></returns>
        public int OscReceive(int[,] dataArea)
        {
            if (isDebugMode)
            {
                // Debug samples use max = 150000 / 8 = 18750. Columns 0-2 are sawtooth waves with
                // periods of 700, 321 and 1359 counts, scaled to 100 %, 70 % and 30 % of max.
                // Column 3 is 1 while the count mod 2000 exceeds 1000.
                double max = 150000.0 / 8;
                for (int loop = 0; loop < 8; ++loop)
                {
                    ++oscDebugDataCount;
                    dataArea[loop, 0] = (int)(max * (oscDebugDataCount % 700) / (700 - 1));
                    dataArea[loop, 1] = (int)(max * 0.7 * (oscDebugDataCount % 321) / (321 - 1));
                    dataArea[loop, 2] = (int)(max * 0.3 * (oscDebugDataCount % 1359) / (1359 - 1));
                    dataArea[loop, 3] = 0;
                    if ((oscDebugDataCount % 2000) > 1000)
                    {
                        dataArea[loop, 3] = 1;
                    }
                }
                // The count rises by 8 per call from 0, so the 10 ms sleep falls on every fifth
                // call, whenever the count lands on a multiple of 10.
                if (oscDebugDataCount % 10 == 0)
                {
                    Thread.Sleep(10);
                }
                if (isOscRun)
                {
                    return 0;
                }
                return (int)Pipe2StatusTypes.Pipe2StatusBufferEmpty;
            }

            // Packet layout: four blocks of eight two-byte values (bytes 0-47), one block per
            // column, then the status in byte 48.
            int len = 64;
            byte[] buf = new byte[len];

            lock (pipeLock)
            {
                int stat = usbDevice.Read(pipe2, buf);
                if (stat != len)
                {
                    if (stat == -2)
                    {
                        DebugLogging("OscReceive TIME OUT");
                        // Besides the debug log, each receive failure is also written to
                        // Logger.Error under LOG_EVENT_ID.
                        Logger.Error(LOG_EVENT_ID, "OscReceive TIME OUT/ステータス:{0}", new object[] { stat });
                    }
                    else if (stat == -1)
                    {
                        DebugLogging("OscReceive DEVICE ERROR (" + usbDevice.ErrorCode + ")\n" +
                        usbDevice.SystemErrorCode + ": " + usbDevice.SystemErrorMessage);
                        Logger.Error(LOG_EVENT_ID, "OscReceive DEVICE ERROR ({0})\n{1}:{2}", new object[] { usbDevice.ErrorCode, usbDevice.SystemErrorCode, usbDevice.SystemErrorMessage });
                    }
                    else if (stat == 0)
                    {
                        DebugLogging("OscReceive NO DATA");
                        Logger.Error(LOG_EVENT_ID, "OscReceive NO DATA/ステータス:{0}", new object[] { stat });
                        return (int)Pipe2StatusTypes.Pipe2StatusBufferEmpty;
                    }
                    else
                    {
                        DebugLogging("OscReceive Length Unmatch " + stat + "/" + len);
                        usbDevice.ErrorCode = UsbDevice.ErrorTypes.ErrorAccess;
                        Logger.Error(LOG_EVENT_ID, "OscReceive Length Unmatch {0}/{1}", new object[] { stat, len });
                        return (int)Pipe2StatusTypes.Pipe2StatusBufferEmpty;
                    }
                    UsbThrow();
                    return -1;
                }

                int s = buf[48];
                if ((s & 0x30) == 0)
                {
                    int n = 0;
                    // The blocks are column by column: all eight column-0 values come first, then
                    // column 1, then 2, then 3.
                    for (int loop = 0; loop < 8; ++loop)
                    {
                        dataArea[loop, 0] = UsbDevice.GetData(ref n, buf, 2);
                    }
                    for (int loop = 0; loop < 8; ++loop)
                    {
                        dataArea[loop, 1] = UsbDevice.GetData(ref n, buf, 2);
                    }
                    for (int loop = 0; loop < 8; ++loop)
                    {
                        dataArea[loop, 2] = UsbDevice.GetData(ref n, buf, 2);
                    }
                    for (int loop = 0; loop < 8; ++loop)
                    {
                        // Column 3 keeps only bit 0 of its word.
                        dataArea[loop, 3] = 1 & UsbDevice.GetData(ref n, buf, 2);
                    }
                }
                if (isDebugLogging)
                    DebugLogging("OscReceive 0x" + Convert.ToString(s, 16));
                return s;
            }
        }

        // DI, DOに対応 IOData[bit, 列番号]
        public int OscReceiveAddIO(int[,] dataArea, int[,] iodata, int index)
        {
            // Debug mode produces the same data as OscReceive and leaves iodata untouched; both
            // methods share oscDebugDataCount.
            if (isDebugMode)
            {
                double max = 150000.0 / 8;
                for (int loop = 0; loop < 8; ++loop)
                {
                    ++oscDebugDataCount;
                    dataArea[loop, 0] = (int)(max * (oscDebugDataCount % 700) / (700 - 1));
                    dataArea[loop, 1] = (int)(max * 0.7 * (oscDebugDataCount % 321) / (321 - 1));
                    dataArea[loop, 2] = (int)(max * 0.3 * (oscDebugDataCount % 1359) / (1359 - 1));
                    dataArea[loop, 3] = 0;
                    if ((oscDebugDataCount % 2000) > 1000)
                    {
                        dataArea[loop, 3] = 1;
                    }
                }
                if (oscDebugDataCount % 10 == 0)
                {
                    Thread.Sleep(10);
                }
                if (isOscRun)
                {
                    return 0;
                }
                return (int)Pipe2StatusTypes.Pipe2StatusBufferEmpty;
            }

            int len = 64;
            byte[] buf = new byte[len];

            lock (pipeLock)
            {
                int stat = usbDevice.Read(pipe2, buf);
                if (stat != len)
                {
                    if (stat == -2)
                    {
                        DebugLogging("OscReceive TIME OUT");
                        Logger.Error(LOG_EVENT_ID, "OscReceive TIME OUT/ステータス:{0}", new object[] { stat });
                    }
                    else if (stat == -1)
                    {
                        DebugLogging("OscReceive DEVICE ERROR (" + usbDevice.ErrorCode + ")\n" +
                        usbDevice.SystemErrorCode + ": " + usbDevice.SystemErrorMessage);
                        Logger.Error(LOG_EVENT_ID, "OscReceive DEVICE ERROR ({0})\n{1}:{2}", new object[] { usbDevice.ErrorCode, usbDevice.SystemErrorCode, usbDevice.SystemErrorMessage });
                    }
                    else if (stat == 0)
                    {
                        DebugLogging("OscReceive NO DATA");
                        Logger.Error(LOG_EVENT_ID, "OscReceive NO DATA/ステータス:{0}", new object[] { stat });
                        return (int)Pipe2StatusTypes.Pipe2StatusBufferEmpty;
                    }
                    else
                    {
                        DebugLogging("OscReceive Length Unmatch " + stat + "/" + len);
                        usbDevice.ErrorCode = UsbDevice.ErrorTypes.ErrorAccess;
                        Logger.Error(LOG_EVENT_ID, "OscReceive Length Unmatch {0}/{1}", new object[] { stat, len });
                        return (int)Pipe2StatusTypes.Pipe2StatusBufferEmpty;
                    }
                    UsbThrow();
                    return -1;
                }

                int s = buf[48];
                if ((s & 0x30) == 0)
                {
                    int n = 0;
                    for (int loop = 0; loop < 8; ++loop)
                    {
                        dataArea[loop, 0] = UsbDevice.GetData(ref n, buf, 2);
                    }
                    for (int loop = 0; loop < 8; ++loop)
                    {
                        dataArea[loop, 1] = UsbDevice.GetData(ref n, buf, 2);
                    }
                    for (int loop = 0; loop < 8; ++loop)
                    {
                        dataArea[loop, 2] = UsbDevice.GetData(ref n, buf, 2);
                    }
                    for (int loop = 0; loop < 8; ++loop)
                    {
                        // The fourth block's word serves two uses. Column 3 becomes 1 when the
                        // word shares any bit with index, and its low eight bits fill iodata[loop,
                        // 0..7], bit 0 first. A word of 0x05 gives 1, 0, 1, 0, 0, 0, 0, 0, and
                        // with index 4 column 3 is 1.
                        stat = UsbDevice.GetData(ref n, buf, 2);
                        dataArea[loop, 3] = 0 < (index & stat) ? 1 : 0;
                        for (int b = 0; b < 8; ++b)
                        {
                            iodata[loop, b] = 1 & stat;
                            stat >>= 1;
                        }
                    }
                }
                if (isDebugLogging)
                    DebugLogging("OscReceive 0x" + Convert.ToString(s, 16));
                return s;
            }
        }
        #endregion

        /// <summary>
        /// 対象のUSBが接続されているかどうかを返却する
        /// </summary>
        /// <returns>true ならば接続済み false ならば接続されていない</returns>
        public Boolean IsUsbConnection(String selectSwitchType, AccessModeCheck accModeCheck = AccessModeCheck.AccessFollow)
        {
            Boolean result = false;

            // チェックするスイッチのタイプを決める
            String checkSwitchType = "";

            // For VC2 the expected name comes from the model table: the check passes only when
            // selectSwitchType equals the name whose value range contains VC2Type(). For VPS and
            // VPH the argument is copied, so it always matches. For any other series only an empty
            // selectSwitchType matches.
            SeriesTypes series = SeriesType(accModeCheck);
            if (series == SeriesTypes.SeriesVC2)
            {
                // 値読み込み
                int inVc2TypeValue = VC2Type(accModeCheck);

                foreach (var item in vc2ModelDataInfoDic)
                {
                    // Keys are "n" or "min:max" with inclusive ends; with the fallback table,
                    // VC2Type() = 6 matches key "6" and yields "C6".
                    var wkArray = item.Key.Split(':');
                    var wkMinValue = int.Parse(wkArray[0]);
                    var wkMaxValue = int.Parse(wkArray[0]);

                    if (wkArray.Count() == 2)
                    {
                        wkMaxValue = int.Parse(wkArray[1]);
                    }

                    if (wkMinValue <= inVc2TypeValue && inVc2TypeValue <= wkMaxValue)
                    {
                        checkSwitchType = item.Value;
                        break;
                    }
                }
            }
            else if (series == SeriesTypes.SeriesVPS)
            {
                checkSwitchType = selectSwitchType;
            }
            else if (series == SeriesTypes.SeriesVPH)
            {
                checkSwitchType = selectSwitchType;
            }
            else
            {
                // 何もしない
            }

            // false ならば不正な設定の場合
            if (checkSwitchType == selectSwitchType)
            {
                result = true;
            }
            else
            {
                result = false;
            }
            return result;
        }
        #endregion

        #region USB SeriesID 探索
        /// <summary>
        /// SeriesDeviceNoのデバイスコードと番号。初期値(D118)。
        /// </summary>
        public string SeriesDeviceNo
        {
            get
            {
                return DeviceMark(seriesDeviceType) + seriesDeviceNo;
            }
            set
            {
                SplitDeviceCode(value, out seriesDeviceType, out seriesDeviceNo);
            }
        }
        public SeriesTypes SeriesType(AccessModeCheck accModeCheck = AccessModeCheck.AccessFollow)
        {
            return SeriesTypes.SeriesVPH;
        }
        #endregion
        #region USB 型式識別子 探索
        /// <summary>
        /// 型式フラッシュROMのデバイスコードと番号。初期値(D853)。
        /// </summary>
        public string VC2TypeDeviceNo
        {
            get
            {
                return DeviceMark(vc2TypeDeviceType) + vc2TypeDeviceNo;
            }
            set
            {
                SplitDeviceCode(value, out vc2TypeDeviceType, out vc2TypeDeviceNo);
            }
        }
        /// <summary>
        /// 型式制御用CPUのデバイスコードと番号。初期値(D90)。
        /// </summary>
        public string VPSTypeDeviceNo
        {
            get
            {
                return DeviceMark(vpsTypeDeviceType) + vpsTypeDeviceNo;
            }
            set
            {
                SplitDeviceCode(value, out vpsTypeDeviceType, out vpsTypeDeviceNo);
            }
        }
        /// <summary>
        /// 型式RAM(または型式ROM)のデバイスコードと番号。初期値(R14400)。
        /// </summary>
        public string VPHTypeDeviceNo
        {
            get
            {
                return DeviceMark(vphTypeDeviceType) + vphTypeDeviceNo;
            }
            set
            {
                SplitDeviceCode(value, out vphTypeDeviceType, out vphTypeDeviceNo);
            }
        }
        /// <summary>
        /// 型式種別データから型式区分を取得
        /// </summary>
        /// <param name="inVc2TypeValue"></param>
        /// <returns></returns>
        public String VC2TypeByKind(int inVc2TypeValue)
        {
            // Reverse lookup from kind number to name that returns the first name whose kind text
            // parses to the value, or "UnKnown". The fallback table gives two names the same kind
            // (D1 and C1 are both 1), so which one returns depends on dictionary enumeration
            // order.
            String typeName = UNKNOWN_DEVICE_FUNCTION;

            foreach (KeyValuePair<String, String> pair in vc2ModelKindInfoDic)
            {
                if (inVc2TypeValue == int.Parse(pair.Value))
                {
                    typeName = pair.Key;
                    break;
                }
            }

            return typeName;
        }

        /// <summary>
        /// 型式種別データから型式区分を取得
        /// </summary>
        /// <param name="inVc2TypeValue"></param>
        /// <returns></returns>
        public String VC2TypeByData(int inVc2TypeValue)
        {
            // Looks up the name for a register value; every key must parse as a plain integer
            // here, because int.Parse does not accept the "min:max" form.
            String typeName = UNKNOWN_DEVICE_FUNCTION;

            foreach (KeyValuePair<String, String> pair in vc2ModelDataInfoDic)
            {
                if (inVc2TypeValue == int.Parse(pair.Key))
                {
                    typeName = pair.Value;
                    break;
                }
            }

            return typeName;
        }

        /// <summary>
        /// 型式区分から型式Valueを取得します。
        /// </summary>
        /// <param name="inVc2TypeValue"></param>
        /// <returns></returns>
        public int VC2TypeValueByKind(String inVc2TypeValue)
        {
            // Returns -1 for a name not in the table; the stored kind text is parsed with
            // int.Parse.
            int modelValue = -1;

            if (vc2ModelKindInfoDic.ContainsKey(inVc2TypeValue))
            {
                modelValue = int.Parse(vc2ModelKindInfoDic[inVc2TypeValue]);
            }
            return modelValue;
        }

        /// <summary>
        /// 型式ROMから型式種別を返します。
        /// </summary>
        /// <returns></returns>
        public int VC2Type(AccessModeCheck accModeCheck = AccessModeCheck.AccessFollow)
        {
            // Only the last decimal digit of the D853 word is returned, so a reading of 23 gives
            // 3.
            return ReadWordData(vc2TypeDeviceType, vc2TypeDeviceNo, accModeCheck) % 10;
        }

        /// <summary>
        /// 型式種別データから型式区分を取得
        /// </summary>
        /// <param name="inVpsTypeValue"></param>
        /// <returns></returns>
        public String VPSTypeByKind(int inVpsTypeValue)
        {
            // In the VPS fallback table each kind number 0-5 belongs to exactly one name, so this
            // reverse lookup is unambiguous there.
            String typeName = UNKNOWN_DEVICE_FUNCTION;

            foreach (KeyValuePair<String, String> pair in vpsModelKindInfoDic)
            {
                if (inVpsTypeValue == int.Parse(pair.Value))
                {
                    typeName = pair.Key;
                    break;
                }
            }

            return typeName;
        }

        /// <summary>
        /// 型式データから型式区分を取得
        /// </summary>
        /// <param name="inVpsTypeValue"></param>
        /// <returns></returns>
        public String VPSTypeByData(int inVpsTypeValue)
        {
            String typeName = UNKNOWN_DEVICE_FUNCTION;

            // Range keys include both ends. With the fallback table, 120 falls in "102:149" and
            // gives "DCB1", 265 gives "DCE0", and 375, which lies between "360:369" and "380:399",
            // gives "UnKnown".
            foreach (KeyValuePair<String, String> pair in vpsModelDataInfoDic)
            {
                var wkArray = pair.Key.Split(':');
                int wkMinValue;
                int wkMaxValue;
                if (wkArray.Length == 2)
                {
                    wkMinValue = int.Parse(wkArray[0]);
                    wkMaxValue = int.Parse(wkArray[1]);
                }
                else
                {
                    wkMinValue = int.Parse(wkArray[0]);
                    wkMaxValue = int.Parse(wkArray[0]);
                }

                if (wkMinValue <= inVpsTypeValue && inVpsTypeValue <= wkMaxValue)
                {
                    typeName = pair.Value;
                    break;
                }
            }

            return typeName;
        }

        /// <summary>
        /// 型式データからモータ区分を取得
        /// </summary>
        /// <param name="inVpsTypeValue"></param>
        /// <returns></returns>
        public String VPSMotorClassification(int inVpsTypeValue)
        {
            String typeName = UNKNOWN_DEVICE_FUNCTION;

            // Same range search over vpsModelClsInfoDic; with the fallback table, 120 gives
            // "SM_Resolva" and 1520 gives "LINER_ABS".
            foreach (KeyValuePair<String, String> pair in vpsModelClsInfoDic)
            {
                var wkArray = pair.Key.Split(':');
                int wkMinValue;
                int wkMaxValue;
                if (wkArray.Length == 2)
                {
                    wkMinValue = int.Parse(wkArray[0]);
                    wkMaxValue = int.Parse(wkArray[1]);
                }
                else
                {
                    wkMinValue = int.Parse(wkArray[0]);
                    wkMaxValue = int.Parse(wkArray[0]);
                }

                if (wkMinValue <= inVpsTypeValue && inVpsTypeValue <= wkMaxValue)
                {
                    typeName = pair.Value;
                    break;
                }
            }

            return typeName;
        }

        /// <summary>
        /// 型式区分から型式Valueを取得します。
        /// </summary>
        /// <param name="inVpsTypeValue"></param>
        /// <returns></returns>
        public int VPSTypeValueByKind(String inVpsTypeValue)
        {
            // With the fallback table "DCC0" gives 3, while an unknown name gives -1.
            int modelValue = -1;

            if (vpsModelKindInfoDic.ContainsKey(inVpsTypeValue))
            {
                modelValue = int.Parse(vpsModelKindInfoDic[inVpsTypeValue]);
            }
            return modelValue;
        }

        /// <summary>
        /// 型式制御用CPUから型式種別を返します。
        /// </summary>
        /// <returns></returns>
        public int VPSType(AccessModeCheck accModeCheck = AccessModeCheck.AccessFollow)
        {
            // Unlike VC2Type, the whole D90 word is returned, not a last digit, matching VPS
            // tables whose keys run up to 1699.
            return ReadWordData(vpsTypeDeviceType, vpsTypeDeviceNo, accModeCheck);
        }

        /// <summary>
        /// 型式種別データから型式区分を取得
        /// </summary>
        /// <param name="inVphTypeValue"></param>
        /// <returns></returns>
        public String VPHTypeByKind(int inVphTypeValue)
        {
            String typeName = UNKNOWN_DEVICE_FUNCTION;

            foreach (KeyValuePair<String, String> pair in vphModelKindInfoDic)
            {
                if (inVphTypeValue == int.Parse(pair.Value))
                {
                    typeName = pair.Key;
                    break;
                }
            }

            return typeName;
        }
        /// <summary>
        /// 型式データから型式区分を取得
        /// </summary>
        /// <param name="inVpHTypeValue"></param>
        /// <returns></returns>
        public String VPHTypeByData(int inVpHTypeValue)
        {
            String typeName = UNKNOWN_DEVICE_FUNCTION;

            // With the fallback table only value 1 is known, and it gives "HA".
            foreach (KeyValuePair<String, String> pair in vphModelDataInfoDic)
            {
                var wkArray = pair.Key.Split(':');
                int wkMinValue;
                int wkMaxValue;
                if (wkArray.Length == 2)
                {
                    wkMinValue = int.Parse(wkArray[0]);
                    wkMaxValue = int.Parse(wkArray[1]);
                }
                else
                {
                    wkMinValue = int.Parse(wkArray[0]);
                    wkMaxValue = int.Parse(wkArray[0]);
                }

                if (wkMinValue <= inVpHTypeValue && inVpHTypeValue <= wkMaxValue)
                {
                    typeName = pair.Value;
                    break;
                }
            }

            return typeName;
        }

        /// <summary>
        /// 型式区分から型式Valueを取得します。
        /// </summary>
        /// <param name="inVphTypeValue"></param>
        /// <returns></returns>
        public int VPHTypeValueByKind(String inVphTypeValue)
        {
            int modelValue = -1;

            if (vphModelKindInfoDic.ContainsKey(inVphTypeValue))
            {
                modelValue = int.Parse(vphModelKindInfoDic[inVphTypeValue]);
            }
            return modelValue;
        }

        /// <summary>
        /// 型式RAM(または型式ROM)のデバイスコードと番号。初期値(R14400)。
        /// </summary>
        /// <returns>型式種別</returns>
        public int VPHType(AccessModeCheck accModeCheck = AccessModeCheck.AccessFollow)
        {
            // Reads the long at R14400, which spans two registers, and keeps only its last decimal
            // digit.
            return ReadLongData(vphTypeDeviceType, vphTypeDeviceNo, accModeCheck)% 10;
        }
        #endregion

        #region USB 拡張子ボードの情報を探索
        /// <summary>
        /// 拡張ボードのデバイスコードと番号。初期値(D28)。
        /// </summary>
        public string ExtensionBordDeviceNo
        {
            get
            {
                return DeviceMark(extensionBordDeviceType) + extensionBordDeviceNo;
            }
            set
            {
                SplitDeviceCode(value, out extensionBordDeviceType, out extensionBordDeviceNo);
            }
        }
        /// <summary>
        /// 拡張ボードの情報を返す
        /// </summary>
        /// <returns></returns>
        public ExtensionBordTypes ExtensionBordType()
        {
            // The raw D28 word is cast without checking, so a value such as 12 comes back as an
            // unnamed enum value.
            ExtensionBordTypes extensionBordType = (ExtensionBordTypes)ReadWordData(extensionBordDeviceType, extensionBordDeviceNo, AccessModeCheck.AccessFollow);
            DebugLogging("ExtensionBordType " + extensionBordType.ToString() + " (" + (int)extensionBordType + ")");
            return extensionBordType;
        }
        #endregion

        #region USB 機種バージョン (3桁目で海外/国内判断)
        #region property
        /// <summary>
        /// 機種バージョンのデバイスコードと番号。初期値(D9032)。
        /// </summary>
        public string SeriesVersionDeviceNo
        {
            get
            {
                return DeviceMark(seriesVersionDeviceType) + seriesVersionDeviceNo;
            }
            set
            {
                SplitDeviceCode(value, out seriesVersionDeviceType, out seriesVersionDeviceNo);
            }
        }
        #endregion

        /// <summary>
        /// 機種バージョンを返却
        /// </summary>
        /// <returns></returns>
        public int SeriesVersion()
        {
            // D9032 is read as a long covering D9032 and D9033; in debug mode SetDebugDevice
            // stores 251 or 199 there.
            int seriesVersion = ReadLongData(seriesVersionDeviceType, seriesVersionDeviceNo, AccessModeCheck.AccessFollow);
            DebugLogging("SeriesVersion " + seriesVersion);
            return seriesVersion;
        }

        #region property
        /// <summary>
        /// VPSソフトバージョンのデバイスコードと番号。初期値(D94)。
        /// </summary>
        public string SoftVersionVPSDeviceNo
        {
            get
            {
                return DeviceMark(softVersionVPSDeviceType) + softVersionVPSDeviceNo;
            }
            set
            {
                SplitDeviceCode(value, out softVersionVPSDeviceType, out softVersionVPSDeviceNo);
            }
        }
        #endregion
        /// <summary>
        /// VPSソフトバージョンを返却
        /// </summary>
        /// <returns></returns>
        public int VPSSoftVersion()
        {
            // D94 is read as a long, covering D94 and D95.
            int versionVPS = ReadLongData(softVersionVPSDeviceType, softVersionVPSDeviceNo, AccessModeCheck.AccessFollow);
            DebugLogging("VPSSoftVersion " + versionVPS);
            return versionVPS;
        }
        #endregion

        #region USB ソフトバージョン　VC2
        #region property
        /// <summary>
        /// VC2ソフトバージョンのデバイスコードと番号。初期値(D118)。
        /// </summary>
        public string VC2SjnoDeviceNo
        {
            get
            {
                return DeviceMark(vc2SjnoDeviceType) + vc2SjnoDeviceNo;
            }
            set
            {
                SplitDeviceCode(value, out vc2SjnoDeviceType, out vc2SjnoDeviceNo);
            }
        }

        /// <summary>
        /// VC2ソフトバージョン仕様書リビジョンのデバイスコードと番号。初期値(D119)。
        /// </summary>
        public string VC2SjrevnoDeviceNo
        {
            get
            {
                return DeviceMark(vc2SjnoDeviceType) + vc2SjrevnoDeviceNo;
            }
            set
            {
                // Also writes vc2SjnoDeviceType, so this setter changes the device type used by
                // VC2SjnoDeviceNo as well.
                SplitDeviceCode(value, out vc2SjnoDeviceType, out vc2SjrevnoDeviceNo);
            }
        }
        #endregion
        #endregion
        #region USB ソフトバージョン　VPS
        #region property
        /// <summary>
        /// VPSソフトバージョンのデバイスコードと番号。初期値(D98)。
        /// </summary>
        public string VPSSjnoDeviceNo
        {
            get
            {
                return DeviceMark(vpsSjnoDeviceType) + vpsSjnoDeviceNo;
            }
            set
            {
                SplitDeviceCode(value, out vpsSjnoDeviceType, out vpsSjnoDeviceNo);
            }
        }

        /// <summary>
        /// VPSソフトバージョン仕様書リビジョンのデバイスコードと番号。初期値(D99)。
        /// </summary>
        public string VPSSjrevnoDeviceNo
        {
            get
            {
                return DeviceMark(vpsSjnoDeviceType) + vpsSjrevnoDeviceNo;
            }
            set
            {
                // Also writes vpsSjnoDeviceType, so this setter changes the device type used by
                // VPSSjnoDeviceNo as well.
                SplitDeviceCode(value, out vpsSjnoDeviceType, out vpsSjrevnoDeviceNo);
            }
        }
        #endregion
        #endregion
        #region USB ソフトバージョン　VPH
        #region property
        /// <summary>
        /// VPHソフトバージョンのデバイスコードと番号。初期値(D420)。
        /// </summary>
        public string VPHSjnoDeviceNo
        {
            get
            {
                return DeviceMark(vphSjnoDeviceType) + vphSjnoDeviceNo;
            }
            set
            {
                SplitDeviceCode(value, out vphSjnoDeviceType, out vphSjnoDeviceNo);
            }
        }

        /// <summary>
        /// VPHソフトバージョン仕様書リビジョンのデバイスコードと番号。初期値(D420)。
        /// </summary>
        public string VPHSjrevnoDeviceNo
        {
            get
            {
                return DeviceMark(vphSjnoDeviceType) + vphSjrevnoDeviceNo;
            }
            set
            {
                // Also writes vphSjnoDeviceType, so this setter changes the device type used by
                // VPHSjnoDeviceNo as well.
                SplitDeviceCode(value, out vphSjnoDeviceType, out vphSjrevnoDeviceNo);
            }
        }
        #endregion
        #endregion
        #region SJNo 変更時取得
        public void GetSJNo(out int sjno, out int revno, SeriesTypes series = SeriesTypes.SeriesVC2, AccessModeCheck accModeCheck = AccessModeCheck.AccessFollow)
        {
            sjno = 0;
            revno = 0;
            // VC2 and VPS read two words of the same device type. VPH reads one long from D420 and
            // reports revision 32. Any other series gives 0 and 0.
            if (series == SeriesTypes.SeriesVC2)
            {
                sjno = ReadWordData(vc2SjnoDeviceType, vc2SjnoDeviceNo, accModeCheck);
                revno = ReadWordData(vc2SjnoDeviceType, vc2SjrevnoDeviceNo, accModeCheck);
            }
            else if (series == SeriesTypes.SeriesVPS)
            {
                sjno = ReadWordData(vpsSjnoDeviceType, vpsSjnoDeviceNo, accModeCheck);
                revno = ReadWordData(vpsSjnoDeviceType, vpsSjrevnoDeviceNo, accModeCheck);
            }
            else if (series == SeriesTypes.SeriesVPH)
            {
                sjno = ReadLongData(vphSjnoDeviceType, vphSjnoDeviceNo, accModeCheck);
                revno = 32; // 該当機種ではネゴシエーション時は固定値(32)扱いとするため
            }
            else
            {
                sjno = 0;
                revno = 0;
            }
        }
        #endregion
        #region パワーサプライ容量(絶対値)
        #region VC2 property
        /// <summary>
        /// VC2パワーサプライ容量(絶対値)のデバイスコードと番号。初期値(D850)。
        /// </summary>
        public string VC2PowerSupplyCapacityDeviceNo
        {
            get
            {
                return DeviceMark(vc2CapacityDeviceType) + vc2CapacityDeviceNo;
            }
            set
            {
                SplitDeviceCode(value, out vc2CapacityDeviceType, out vc2CapacityDeviceNo);
            }
        }
        #endregion
        #region VPS property
        /// <summary>
        /// VPSパワーサプライ容量(絶対値)のデバイスコードと番号。初期値(D91)。
        /// </summary>
        public string VPSPowerSupplyCapacityDeviceNo
        {
            get
            {
                return DeviceMark(vpsCapacityDeviceType) + vpsCapacityDeviceNo;
            }
            set
            {
                SplitDeviceCode(value, out vpsCapacityDeviceType, out vpsCapacityDeviceNo);
            }
        }
        #endregion
        #region VPH property
        /// <summary>
        /// VPHパワーサプライ容量(絶対値)のデバイスコードと番号。初期値(R14000)。
        /// </summary>
        public string VPHPowerSupplyCapacityDeviceNo
        {
            get
            {
                return DeviceMark(vphCapacityDeviceType) + vphCapacityDeviceNo;
            }
            set
            {
                SplitDeviceCode(value, out vphCapacityDeviceType, out vphCapacityDeviceNo);
            }
        }
        #endregion

        /// <summary>
        /// パワーサプライ容量(絶対値)を返却
        /// </summary>
        /// <returns></returns>
        public double PowerSupplyCapacity(SeriesTypes series = SeriesTypes.SeriesVC2, AccessModeCheck accModeCheck = AccessModeCheck.AccessFollow)
        {
            double powerSupplyCapacity = 0;
            // VC2 and VPS store capacity as mantissa and exponent: the last digit p is a power of
            // ten and (cap % 1000) / 10 is the mantissa. 123 gives 12 × 10^3 = 12000 and 502 gives
            // 50 × 10^2 = 5000, which the final × 0.001 turns into 12 and 5.
            if (series == SeriesTypes.SeriesVC2)
            {
                int cap = ReadWordData(vc2CapacityDeviceType, vc2CapacityDeviceNo, accModeCheck);
                int p = cap % 10;
                powerSupplyCapacity = (int)Math.Round(((cap % 1000) / 10) * Math.Pow(10, p));
            }
            else if (series == SeriesTypes.SeriesVPS)
            {
                int cap = ReadWordData(vpsCapacityDeviceType, vpsCapacityDeviceNo, accModeCheck);
                int p = cap % 10;
                powerSupplyCapacity = (int)Math.Round(((cap % 1000) / 10) * Math.Pow(10, p));
            }
            else if (series == SeriesTypes.SeriesVPH)
            {
                // VPH reads the long at R14000 as the value itself before the same × 0.001
                // scaling.
                powerSupplyCapacity = ReadLongData(vphCapacityDeviceType, vphCapacityDeviceNo, accModeCheck);
            }
            else
            {
                powerSupplyCapacity = 0;
            }
            powerSupplyCapacity = powerSupplyCapacity * 0.001; // mA -> A
            DebugLogging("PowerSupplyCapacity " + powerSupplyCapacity);
            return powerSupplyCapacity;
        }
        #endregion
        #region 電源ユニット入力電圧（標準値）
        #region VC2 property
        /// <summary>
        /// VC2電源ユニット入力電圧（標準値）のデバイスコードと番号。初期値(D851)。
        /// </summary>
        public string VC2VoltageDeviceNo
        {
            get
            {
                return DeviceMark(vc2VoltageDeviceType) + vc2VoltageDeviceNo;
            }
            set
            {
                SplitDeviceCode(value, out vc2VoltageDeviceType, out vc2VoltageDeviceNo);
            }
        }
        #endregion
        #region VPS property
        /// <summary>
        /// VPS電源ユニット入力電圧（標準値）のデバイスコードと番号。初期値(D92)。
        /// </summary>
        public string VPSVoltageDeviceNo
        {
            get
            {
                return DeviceMark(vpsVoltageDeviceType) + vpsVoltageDeviceNo;
            }
            set
            {
                SplitDeviceCode(value, out vpsVoltageDeviceType, out vpsVoltageDeviceNo);
            }
        }
        #endregion
        #region VPH property
        /// <summary>
        /// VPH電源ユニット入力電圧（標準値）のデバイスコードと番号。初期値(R14002)。
        /// </summary>
        public string VPHVoltageDeviceNo
        {
            get
            {
                return DeviceMark(vphVoltageDeviceType) + vphVoltageDeviceNo;
            }
            set
            {
                SplitDeviceCode(value, out vphVoltageDeviceType, out vphVoltageDeviceNo);
            }
        }
        #endregion
        /// <summary>
        /// 電源ユニット入力電圧（標準値）を返します。
        /// </summary>
        /// <returns></returns>
        public VoltageTypes VoltageType(SeriesTypes series = SeriesTypes.SeriesVC2, AccessModeCheck accModeCheck = AccessModeCheck.AccessFollow)
        {
            VoltageTypes voltageType = VoltageTypes.VoltageAC100;
            int voltageValue;
            if (series == SeriesTypes.SeriesVC2)
            {
                voltageValue = ReadWordData(vc2VoltageDeviceType, vc2VoltageDeviceNo, accModeCheck);

                // Only the last digit counts: 202 gives 2 and AC400, and 1 gives AC200. Digits
                // other than 0, 1 and 2 leave the AC100 default.
                voltageValue = voltageValue % 10;

                switch (voltageValue)
                {
                    case 0:
                        voltageType = VoltageTypes.VoltageAC100;
                        break;
                    case 1:
                        voltageType = VoltageTypes.VoltageAC200;
                        break;
                    case 2:
                        voltageType = VoltageTypes.VoltageAC400;
                        break;
                }
                DebugLogging("VoltageType " + voltageType.ToString() + " (" + (int)voltageType + ")");
            }
            else if (series == SeriesTypes.SeriesVPS)
            {
                voltageValue = ReadWordData(vpsVoltageDeviceType, vpsVoltageDeviceNo, accModeCheck);
                // The raw VPS word is cast directly, so only 100, 200 and 400 have names; other
                // readings stay as unnamed values.
                voltageType = (VoltageTypes)voltageValue;
            }
            else if (series == SeriesTypes.SeriesVPH)
            {
                voltageValue = ReadLongData(vphVoltageDeviceType, vphVoltageDeviceNo, accModeCheck);
                // VPH reads its long and casts it the same way as VPS.
                voltageType = (VoltageTypes)voltageValue;
            }
            else
            {
                voltageType = VoltageTypes.VoltageAC100;
            }

            return voltageType;
        }
        #endregion
        #region VPH 電源タイプ
        #region VPH property
        /// <summary>
        /// VPH電源タイプ1の位～のデバイスコードと番号。初期値(R14004)。
        /// </summary>
        public string VPHPowerTypeDeviceNo
        {
            get
            {
                return DeviceMark(vphPowerTypeDeviceType) + vphPowerTypeDeviceNo;
            }
            set
            {
                SplitDeviceCode(value, out vphPowerTypeDeviceType, out vphPowerTypeDeviceNo);
            }
        }
        #endregion
        public void PowerType(out int powerSupplyType, out int powerType, SeriesTypes series = SeriesTypes.SeriesVC2, AccessModeCheck accModeCheck = AccessModeCheck.AccessFollow)
        {
            // The units digit is the supply type and the tens digit the power type, so 23 gives 3
            // and 2. For other series nothing is read: -1 gives -1 and 0, because C# remainder
            // keeps the sign and -1 / 10 is 0.
            int powerSupplyTypePowerType = -1;
            if (series == SeriesTypes.SeriesVPH)
            {
                powerSupplyTypePowerType = ReadLongData(vphPowerTypeDeviceType, vphPowerTypeDeviceNo, accModeCheck);
            }
            powerSupplyType = powerSupplyTypePowerType % 10;
            powerType = (powerSupplyTypePowerType / 10) % 10;
        }
        #endregion
        #region モータ判別
        #region property
        /// <summary>
        /// モータNOのデバイスコードと番号。初期値(R0)。
        /// </summary>
        public string MotorNoDeviceNo
        {
            get
            {
                return DeviceMark(motorNoDeviceType) + motorNoDeviceNo;
            }
            set
            {
                SplitDeviceCode(value, out motorNoDeviceType, out motorNoDeviceNo);
            }
        }
        #endregion

        /// <summary>
        /// モータNOの取得
        /// </summary>
        /// <param name="accModeCheck"></param>
        /// <returns></returns>
        public int GetMotorNo(AccessModeCheck accModeCheck = AccessModeCheck.AccessFollow)
        {
            // Reads the long at the MotorNoDeviceNo address, R0 by default.
            return ReadLongData(motorNoDeviceType, motorNoDeviceNo, accModeCheck);
        }
        /// <summary>
        /// モータ判別を返します (τ, SM, IM)
        /// </summary>
        /// <returns></returns>
        public MotorTypes MotorType(SeriesTypes series = SeriesTypes.SeriesVC2)
        {
            MotorTypes motorType = MotorTypes.MotorUnKnown;
            int motorValue;
            if (series == SeriesTypes.SeriesVC2)
            {
                motorValue = ReadWordData(DeviceTypes.DeviceD, 851, AccessModeCheck.AccessFollow);
                // The hundreds digit of D851 is cast to MotorTypes: 202 gives 2 (MotorIM) and 1
                // gives 0 (MotorTau). Digits 3-8 land on the VPS and VPH members, and 9 is an
                // unnamed value.
                motorType = (MotorTypes)((motorValue / 100) % 10);
            }
            else if (series == SeriesTypes.SeriesVPS)
            {
                // VPS reads CN70: 2 is rotary, 6 linear, 7 disc, and any other value is treated as
                // rotary.
                motorValue = ReadWordData(DeviceTypes.DeviceCN, 70, AccessModeCheck.AccessFollow);
                if (motorValue == 2)
                {
                    motorType = MotorTypes.MotorRotedVPS;
                }
                else if (motorValue == 6)
                {
                    motorType = MotorTypes.MotorLinearVPS;
                }
                else if (motorValue == 7)
                {
                    motorType = MotorTypes.MotorDiscVPS;
                }
                else
                {
                    // もし、どれでもないときはVPSのデフォルトの値を指定する。
                    motorType = MotorTypes.MotorRotedVPS;
                }
            }
            else if (series == SeriesTypes.SeriesVPH)
            {
                //このUSBインターフェースではモータ判定を返却しない。
                motorType = MotorTypes.MotorUnKnown;
            }
            // Series other than the three listed fall through with MotorUnKnown.
            DebugLogging("MotorType " + motorType + " (" + (int)motorType + ")");

            return motorType;
        }

        public MotorExTypes MotorExType()
        {
            MotorExTypes ret;

            int motorValue = ReadWordData(DeviceTypes.DeviceN, 200, AccessModeCheck.AccessFollow);
            // The high byte of N200 picks the type, so 0x0204 gives 2 (IM). A high byte of 0 or of
            // 4 and above falls to D621, where 0 means TauLinear and any other value ServoCompass.
            switch (motorValue / 256)
            {
                case 1:
                    ret = MotorExTypes.MotorExSM;
                    break;
                case 2:
                    ret = MotorExTypes.MotorExIM;
                    break;
                case 3:
                    ret = MotorExTypes.MotorExTauDisc;
                    break;
                default:
                    motorValue = ReadWordData(DeviceTypes.DeviceD, 621, AccessModeCheck.AccessFollow);
                    if (motorValue == 0)
                    {
                        ret = MotorExTypes.MotorExTauLinear;
                    }
                    else
                    {
                        ret = MotorExTypes.MotorExServoCompass;
                    }
                    break;
            }
            return ret;
        }

        /// <summary>
        /// モータタイプがデジタル制御のモータかを判定する
        /// </summary>
        /// <returns>True-デジタル制御のモータ、False-それ以外</returns>
        public bool IsDigitalMotor()
        {
            bool isDigitalMotor = false;
            // Always decodes with the VC2 rule, so SM or IM from the hundreds digit of D851 counts
            // as digital.
            MotorTypes motorType = MotorType(SeriesTypes.SeriesVC2);
            if (motorType == MotorTypes.MotorSM || motorType == MotorTypes.MotorIM)
            {
                isDigitalMotor = true;
            }
            DebugLogging("IsDigitalMotor " + isDigitalMotor);
            return isDigitalMotor;
        }
        #endregion
        #region スペクトルメータ励振周波数
        /// <summary>
        /// 波形サンプリング間隔（μsec） を計算する
        /// エラーはちょっとの誤差で判定をもらっているので要注意！
        /// </summary>
        /// <param name="analysisFrequency">物理分解能分析周波数</param>
        /// <returns>波形サンプリング間隔（μsec）</returns>
        public static double CalculateFrequencyMinCycle(int analysisFrequency)
        {
            // Returns the period in microseconds: 20000 Hz gives 50.0, and 0 Hz gives positive
            // infinity rather than an exception because the division is done in double.
            return (1.0 / analysisFrequency) * Math.Pow(10, 6);
        }

        /// <summary>
        /// 測定周波数（励振周波数）(Hz)を計算する措定
        /// </summary>
        /// <param name="analysisFrequency">物理分解能分析周波数</param>
        /// <param name="elementCount">スペクトル分析素子数</param>
        /// <returns>測定周波数（励振周波数）(Hz)</returns>
        public static int CalculateMeasurementFrequency(int analysisFrequency, int elementCount)
        {
            // Integer division: 20000 Hz with 8 elements gives 20000 / 16 = 1250, and an
            // elementCount of 0 throws DivideByZeroException.
            return analysisFrequency / (2 * elementCount);
        }


        public double GetSpectrumBaseTime(out int minTimes, out double maxFreqency, out bool isLimited)
        {
            isLimited = false;
            double retBaseTime = 50.0;
            minTimes = 1;
            maxFreqency = 500000.0;

            // D940よりロング単位で取得した単位周波数から計算する

            // 物理分解能分析周波数　読み込み
            int analysisFrequency = ReadLongData(DeviceTypes.DeviceD, 940, AccessModeCheck.AccessFollow);

            // The base time becomes the period of the D940 long in microseconds, replacing the
            // 50.0 default; minTimes and maxFreqency keep their defaults of 1 and 500000.
            retBaseTime = (1.0 / analysisFrequency) * Math.Pow(10, 6);

            // 物理分解能チェック
            int analysisFrequencyLimit = ReadLongData(DeviceTypes.DeviceD, 944, AccessModeCheck.AccessFollow);
            // isLimited is true only when D944 equals exactly 1, whereas GetOscBaseTime treats any
            // non-zero D944 as limited.
            if (analysisFrequencyLimit == 1)
            {
                isLimited = true;
            }

            DebugLogging("GetSpectrumBaseTime: " + retBaseTime + "  minTimes: " + minTimes + "  maxFreqency: " + maxFreqency + "  isLimited: " + isLimited);

            return retBaseTime;
        }

        /// <summary>
        /// 物理分解能分析周波数
        /// </summary>
        /// <returns></returns>
        public int ReciveAnalysisFrequency()
        {
            // The same D940 long that GetSpectrumBaseTime turns into a period.
            return ReadLongData(DeviceTypes.DeviceD, 940, AccessModeCheck.AccessFollow);
        }
        #endregion

        #region オシロスコープサンプリング周期

        /// <summary>
        /// オシロスコープサンプリング周期を取得する
        /// </summary>
        /// <param name="isLimited">取得-制限有無</param>
        /// <returns>サンプリング周期(μsec）</returns>
        public double GetOscBaseTime(out bool isLimited)
        {
            // 戻り値初期化
            isLimited = false;
            double returnBaseTime = 1000.0;

            // D942よりロング単位で取得した単位周波数から計算する

            // 物理分解能分析周波数
            int analysisFrequencyLimit = ReadLongData(DeviceTypes.DeviceD, 944, AccessModeCheck.AccessFollow);
            // Any non-zero D944 counts as limited here.
            if (analysisFrequencyLimit == 0)
            {
                isLimited = false;
            }
            else
            {
                isLimited = true;
            }

            // オシロスコープサンプリング周波数
            int oscSamplingFrequency = ReadLongData(DeviceTypes.DeviceD, 942, AccessModeCheck.AccessFollow);

            // 返却値作成
            returnBaseTime = (1.0 / oscSamplingFrequency) * Math.Pow(10, 6);
            // The value logged and returned is the period of the D942 sampling frequency in
            // microseconds, so 2000 Hz gives 500.0.
            DebugLogging("GetOscBaseTime : " + returnBaseTime + "  isLimited : " + isLimited);
            return returnBaseTime;
        }
        #endregion

        #region 許容トルク率
        /// <summary>
        /// 定格トルク[N･m]
        /// </summary>
        public double RatedTorque()
        {
            int rCurrent = ReadWordData(DeviceTypes.DeviceN, 201, AccessModeCheck.AccessFollow);
            int kt = ReadLongData(DeviceTypes.DeviceN, 244, AccessModeCheck.AccessFollow);
            // Rated current from N201 (a word) times the constant in N244 (a long), scaled by
            // 10^-6, so 2000 and 500 give 1.0.
            return (rCurrent * kt) * 0.000001;
        }
        #endregion
        #region 定格速度
        /// <summary>
        /// 定格速度[min-1]
        /// </summary>
        public double RatedVelocity()
        {
            double velocity;
            // SM and IM return N210 as read. TauDisc and any other value divide it by 60, so 3000
            // gives 50.0. TauLinear and ServoCompass instead read the long R4014 scaled by 10^-5.
            switch (MotorExType())
            {
                case MotorExTypes.MotorExSM:
                case MotorExTypes.MotorExIM:
                    velocity = ReadWordData(DeviceTypes.DeviceN, 210, AccessModeCheck.AccessFollow);
                    break;
                case MotorExTypes.MotorExTauDisc:
                default:
                    velocity = ReadWordData(DeviceTypes.DeviceN, 210, AccessModeCheck.AccessFollow) / 60.0;
                    break;
                case MotorExTypes.MotorExTauLinear:
                case MotorExTypes.MotorExServoCompass:
                    velocity = ReadLongData(DeviceTypes.DeviceR, 4014, AccessModeCheck.AccessFollow) * 0.00001;
                    break;
            }
            return velocity;
        }
        #endregion

        #region ノッチフィルタ設定
        /// <summary>
        /// ノッチフィルタ設定値取得
        /// </summary>
        /// <param name="isRam"></param>
        /// <param name="deviceNo">デバイス番号【第1, 第2, 第3,4番, 第5番】</param>
        /// <param name="freqs"></param>
        /// <param name="bandWidths"></param>
        public void RecvAllNotchData(bool isRam, int[] deviceNo, out int[] freqs, out int[] bandWidths)
        {
            int[] work = new int[6];

            // メモリ初期化
            freqs = new int[5];
            bandWidths = new int[5];

            if (deviceNo.Length < 2)
            {
                throw new Exception();
            }

            // 初期値設定
            int regAdjust = 0;
            // RAM copies sit 4000 numbers above the stored addresses, so isRam reads R(deviceNo +
            // 4000).
            if (isRam)
            {
                regAdjust = 4000;
            }

            // 第１，４番のLongデータ受信
            ReadLongData(Usb.DeviceTypes.DeviceR, deviceNo[0] + regAdjust, 4, work, AccessModeCheck.AccessFollow);
            for (int i = 0; i < 4; i++)
            {
                // frequency
                freqs[i] = work[i] % 10000;
                // bandWidth
                bandWidths[i] = work[i] / 10000;
            }
            // 第５番のLongデータ受信
            ReadLongData(Usb.DeviceTypes.DeviceR, deviceNo[4] + regAdjust, 1, work, AccessModeCheck.AccessFollow);
            // The fifth filter is read on its own from deviceNo[4], so the array needs five
            // entries.
            freqs[4] = work[0] % 10000; // frequency
            bandWidths[4] = work[0] / 10000; // bandWidth
        }
        #endregion
        #region ノッチフィルタ書き込み
        /// <summary>
        /// 指定デバイスに対してノッチフィルタの書き込みを行います。
        /// </summary>
        /// <param name="isRam">RAMならtrue</param>
        /// <param name="deviceNo">デバイス番号</param>
        /// <param name="freq">周波数</param>
        /// <param name="bandWidth">バンド幅</param>
        public void SetNotchData(bool isRam, int deviceNo, double freq, double bandWidth)
        {
            int regAdjust = 0;
            if (isRam)
            {
                regAdjust = 4000;
            }

            int[] work = new int[1];
            // Inverse of the decode: frequency 1500.4 and bandwidth 25 round and pack to 251500. A
            // frequency of 10000 or more would carry into the bandwidth digits.
            work[0] = ((int)Math.Round(freq) + ((int)Math.Round(bandWidth) * 10000));

            WriteLongData(Usb.DeviceTypes.DeviceR, deviceNo + regAdjust, 1, work);
        }
        #endregion

        #region エンディアン
        /// <summary>
        /// 値の上位と下位を入れ替える。
        /// </summary>
        /// <param name="val"></param>
        /// <returns></returns>
        public int ConvertEndian(int val)
        {
            // Swaps the 16-bit halves, so 0x12345678 becomes 0x56781234; masking after the shift
            // keeps a negative input's sign bits out of the low half.
            int lo = val & 0xFFFF;
            int hi = (val >> 16) & 0xFFFF;
            return (lo << 16) | (hi);
        }
        #endregion

        #region データ型の変換
        /// <summary>
        /// 指定された配列から、LongArrayに以下の法則で格納します。
        /// WordArray[n * 2]     			⇒　LongArray[n] の上位16bit
        /// (1ワード目が1バイト目の上位8bit)　⇒
        /// WordArray[n * 2 + 1] 			⇒　LongArray[n] の下位16bit
        /// (1ワード目が1バイト目の下位8bit)　⇒
        /// </summary>
        /// <param name="longDatas"></param>
        /// <returns></returns>
        public int[] ConvertLongToWord(int[] longDatas)
        {
            int[] words = new int[longDatas.Length * 2];

            for (int i = 0; i < longDatas.Length; i++)
            {
                // High half first: 0x12345678 gives 0x1234 and then 0x5678.
                words[i * 2] = (longDatas[i] >> 16) & 0xFFFF;
                words[i * 2 + 1] = longDatas[i] & 0xFFFF;
            }
            return words;
        }

        /// <summary>
        /// 指定された配列を以下の法則でlong型に変換して返します。
        /// LongArray[n] の上位16bit ⇒　WordArray[n * 2]
        /// (1ワード目が1バイト目の上位8bit)　　　　　　　　　　　   ⇒　　　　　　
        /// LongArray[n] の下位16bit ⇒ WordArray[n * 2 + 1]
        /// (1ワード目が1バイト目の下位8bit)　　　　　　　　　　　 ⇒ 　　　　　　　
        /// </summary>
        /// <param name="wordDatas"></param>
        /// <returns></returns>
        public int[] ConvertWordToLong(int[] wordDatas)
        {
            // An odd trailing word is ignored, because the length is halved with integer division.
            int[] longs = new int[wordDatas.Length / 2];

            for (int i = 0; i < longs.Length; i++)
            {
                // Masking each word to 16 bits lets words read as negative combine correctly: -1
                // and 2 give 0xFFFF0002.
                longs[i] |= ((wordDatas[i * 2] & 0xFFFF) << 16);
                longs[i] |= (wordDatas[i * 2 + 1] & 0xFFFF);
            }
            return longs;
        }
        #endregion

        #region デバッグ用
        /*
		  1	デバッグモードでのテストデータ「VCⅡ-C3」「S3」「τ」
		  2	デバッグモードでのテストデータ「VC2D」「M3」「IM」
		  3	デバッグモードでのテストデータ「VCⅡ-C1」「接続なし」
		  4	デバッグモードでのテストデータ「VCⅡ-C1」「接続なし」「5K2.5k1」
		  5	デバッグモードでのテストデータ「VCⅡ-C6」「M3」「2.5k1.25k0」
		*/

        /// <summary>
        /// デバッグ用：モード変更
        ///  1 「VCⅡ-C3」「S3」「τ」
        ///  2 「VC2D」「M3」「IM」
        ///  3 「VCⅡ-C1」「接続なし」
        ///  4 「VCⅡ-C1」「接続なし」「5K2.5k1」
        ///  5 「VCⅡ-C6」「M3」「2.5k1.25k0」
        /// </summary>
        /// <param name="select"></param>
        public void SetDebugDevice(int select)
        {
            // Seeds the debug store through the ordinary write methods, so when debug mode is off
            // these writes go to the real device. An unknown select behaves like 1.
            switch (select)
            {
                case 1:
                default:
                    DebugLogging("\n\n======= デバッグモードでのテスト１ VCⅡ-C3 S3 τ ========");
                    WriteWordData(DeviceTypes.DeviceD, 959, 20);
                    // D9032 is written as a long, so it fills D9032 and D9033 the way
                    // SeriesVersion reads them.
                    WriteLongData(DeviceTypes.DeviceD, 9032, 251);
                    WriteWordData(DeviceTypes.DeviceD, 28, 9);
                    // 850 and 851 hold the encoded capacity and the voltage and motor digits: 123
                    // decodes to 12 in PowerSupplyCapacity, and 1 to AC200 and MotorTau.
                    WriteWordData(DeviceTypes.DeviceD, 850, 123);
                    WriteWordData(DeviceTypes.DeviceD, 851, 1);
                    WriteWordData(DeviceTypes.DeviceD, 853, 3);
                    WriteWordData(DeviceTypes.DeviceD, 4110, 0);
                    WriteWordData(DeviceTypes.DeviceD, 4111, 0);
                    WriteWordData(DeviceTypes.DeviceD, 4112, 0);
                    return;

                case 2:
                    DebugLogging("\n\n======= デバッグモードでのテスト２ VC2D M3 IM ========");
                    WriteWordData(DeviceTypes.DeviceD, 959, 20);
                    WriteLongData(DeviceTypes.DeviceD, 9032, 199);
                    WriteWordData(DeviceTypes.DeviceD, 28, 10);
                    // 502 and 202 decode to a capacity of 5, AC400 and MotorIM.
                    WriteWordData(DeviceTypes.DeviceD, 850, 502);
                    WriteWordData(DeviceTypes.DeviceD, 851, 202);
                    WriteWordData(DeviceTypes.DeviceD, 853, 0);
                    WriteWordData(DeviceTypes.DeviceD, 4110, 0);
                    WriteWordData(DeviceTypes.DeviceD, 4111, 0);
                    WriteWordData(DeviceTypes.DeviceD, 4112, 0);
                    return;

                case 3:
                    DebugLogging("\n\n======= デバッグモードでのテスト３ VCⅡ-C1 接続なし ========");
                    WriteWordData(DeviceTypes.DeviceD, 959, 20);
                    WriteLongData(DeviceTypes.DeviceD, 9032, 199);
                    WriteWordData(DeviceTypes.DeviceD, 28, 0);
                    WriteWordData(DeviceTypes.DeviceD, 850, 502);
                    WriteWordData(DeviceTypes.DeviceD, 851, 202);
                    WriteWordData(DeviceTypes.DeviceD, 853, 1);
                    WriteWordData(DeviceTypes.DeviceD, 4110, 0);
                    WriteWordData(DeviceTypes.DeviceD, 4111, 0);
                    WriteWordData(DeviceTypes.DeviceD, 4112, 0);
                    return;

                case 4:
                    DebugLogging("\n\n======= デバッグモードでのテスト３ VCⅡ-C1 接続なし 5K 2.5k 1 ========");
                    WriteWordData(DeviceTypes.DeviceD, 959, 20);
                    WriteLongData(DeviceTypes.DeviceD, 9032, 199);
                    WriteWordData(DeviceTypes.DeviceD, 28, 0);
                    WriteWordData(DeviceTypes.DeviceD, 850, 502);
                    WriteWordData(DeviceTypes.DeviceD, 851, 202);
                    WriteWordData(DeviceTypes.DeviceD, 853, 1);
                    // D4110-D4112 are plain words here; D4112 is the register
                    // CheckFunctionRestriction reads as 0x1010.
                    WriteWordData(DeviceTypes.DeviceD, 4110, 5000);
                    WriteWordData(DeviceTypes.DeviceD, 4111, 2500);
                    WriteWordData(DeviceTypes.DeviceD, 4112, 1);
                    return;

                case 5:
                    DebugLogging("\n\n======= デバッグモードでのテスト４ VCⅡ-C6 M3 2.5k 1.25k 0 ========");
                    WriteWordData(DeviceTypes.DeviceD, 959, 20);
                    WriteLongData(DeviceTypes.DeviceD, 9032, 199);
                    WriteWordData(DeviceTypes.DeviceD, 28, 10);
                    WriteWordData(DeviceTypes.DeviceD, 850, 502);
                    WriteWordData(DeviceTypes.DeviceD, 851, 202);
                    WriteWordData(DeviceTypes.DeviceD, 853, 6);
                    WriteWordData(DeviceTypes.DeviceD, 4110, 2500);
                    WriteWordData(DeviceTypes.DeviceD, 4111, 1250);
                    WriteWordData(DeviceTypes.DeviceD, 4112, 0);
                    return;
            }
        }
        #endregion

        #region パレット
        /// <summary>
        /// ２０バイト分のデータを取得する。
        /// </summary>
        /// <param name="adress"></param>
        public Usb.ProgramCommand getProgramCode(int adress)
        {
            // Decodes one program step straight from five longs, without the half-swapping that
            // ConvertDeviceDataToProgramCommand applies.
            Usb.ProgramCommand pc = new Usb.ProgramCommand();
            int[] longData = new int[5];
            uint[] longDatauint = new uint[5];

            for (int i = 0; i < longData.Length; i++)
            {
                longData[i] = 0;
                longDatauint[i] = 0;
            }
            // Reads five longs, ten registers, from R starting at adress.
            ReadLongData(Usb.DeviceTypes.DeviceR, adress, 5, longData, AccessModeCheck.AccessFollow);

            for (int i = 0; i < 5; i++)
            {
                longDatauint[i] = (uint)longData[i];
            }
            // The top byte is the code and the next byte the flags, so 0x12034567 gives code 0x12
            // and flags 0x03.
            pc.Code = (int)(longDatauint[0] >> 24);
            pc.Flags = ((int)longDatauint[0] >> 16) & 0xff;

            // Each FlagDT entry keeps its bit in place, so FlagDT[1] is 2 when set, not 1.
            pc.FlagDT[0] = pc.Flags & 0x0001;
            pc.FlagDT[1] = pc.Flags & 0x0002;
            pc.FlagDT[2] = pc.Flags & 0x0004;
            pc.FlagDT[3] = pc.Flags & 0x0008;
            pc.FlagDT[4] = pc.Flags & 0x0010;

            // The low 16 bits split into four nibbles, most significant first, so 0x4567 gives
            // ValDT[5..8] = 4, 5, 6, 7.
            for (int i = 5; i <= 8; i++)
            {
                pc.ValDT[i] = ((int)longDatauint[0] >> (12 - (i - 5) * 4)) & 0x0f;
            }

            // Longs 1-3 are copied unchanged, unlike ConvertDeviceDataToProgramCommand, which
            // swaps their halves.
            for (int i = 0; i <= 2; i++)
            {
                pc.ValDT[i] = (int)longDatauint[i + 1];
            }
            for (int i = 3; i <= 4; i++)
            {
                // ValDT[3] is long 4 shifted right by 16 and ValDT[4] is long 4 unshifted, so
                // ValDT[4] keeps all 32 bits.
                pc.ValDT[i] = (int)(longDatauint[4] >> (16 - (i - 3) * 16));
            }

            return pc;
        }

        /// <summary>
        /// RT*のアドレスを指定し、プログラムコードを2つ格納したリストを作成する。
        /// 読み込みに失敗した時はnullを返す。
        /// </summary>
        /// <param name="address"></param>
        /// <returns></returns>
        public List<Usb.ProgramCommand> readProgramCode(int address)
        {
            List<Usb.ProgramCommand> cmds = new List<Usb.ProgramCommand>();
            Usb.ProgramCommand pc = new Usb.ProgramCommand();
            Usb.ProgramCommand pc2 = new Usb.ProgramCommand();
            int[] longData = new int[10];
            int[] wordData = new int[20];
            uint[] longDatauint = new uint[5];
            uint[] longDatauint2 = new uint[5];
            for (int i = 0; i < longData.Length; i++)
            {
                longData[i] = 0;
            }
            for (int i = 0; i < longDatauint.Length; i++)
            {
                longDatauint[i] = 0;
                longDatauint2[i] = 0;
            }

            try
            {
                // Reads 20 words and pairs them high-first into 10 longs, five per command.
                ReadWordData(DeviceTypes.DeviceR, address, 20, wordData, AccessModeCheck.AccessFollow);

                longData = ConvertWordToLong(wordData);

                for (int i = 0; i < 5; i++)
                {
                    longDatauint[i] = (uint)longData[i];
                    longDatauint2[i] = (uint)longData[i + 5];
                }

                pc = ConvertDeviceDataToProgramCommand(longDatauint);
                pc2 = ConvertDeviceDataToProgramCommand(longDatauint2);

                cmds.Add(pc);
                cmds.Add(pc2);
            }
            catch (UsbException)
            {
                // A UsbException yields null instead of a partial list; other exceptions propagate
                // to the caller.
                cmds = null;
            }
            return cmds;
        }

        /// <summary>
        /// 受け取ったビット列をプログラムコードに変換して返却する。
        /// </summary>
        /// <param name="bitLongDatas"></param>
        /// <returns></returns>
        public Usb.ProgramCommand ConvertDeviceDataToProgramCommand(uint[] bitLongDatas)
        {
            Usb.ProgramCommand pc = new Usb.ProgramCommand();

            // Same header decode as getProgramCode: code from the top byte, flags from the next,
            // nibbles from the low half.
            pc.Code = (int)(bitLongDatas[0] >> 24);
            pc.Flags = ((int)bitLongDatas[0] >> 16) & 0xff;

            pc.FlagDT[0] = pc.Flags & 0x0001;
            pc.FlagDT[1] = pc.Flags & 0x0002;
            pc.FlagDT[2] = pc.Flags & 0x0004;
            pc.FlagDT[3] = pc.Flags & 0x0008;
            pc.FlagDT[4] = pc.Flags & 0x0010;

            for (int i = 5; i <= 8; i++)
            {
                pc.ValDT[i] = ((int)bitLongDatas[0] >> (12 - (i - 5) * 4)) & 0x0f;
            }

            for (int i = 0; i <= 2; i++)
            {
                // Operand longs 1-3 are stored with their 16-bit halves swapped by ConvertEndian.
                pc.ValDT[i] = ConvertEndian((int)bitLongDatas[i + 1]);
            }
            // Long 4 splits into two signed 16-bit values, so 0xFFFE0003 gives ValDT[3] = -2 and
            // ValDT[4] = 3.
            pc.ValDT[3] = (Int16)(bitLongDatas[4] >> 16);
            pc.ValDT[4] = (Int16)(bitLongDatas[4] & 0xFFFF);
            return pc;
        }

        /// <summary>
        /// RT*に1 or 2つのプログラムコードを保管する
        /// </summary>
        /// <param name="cmds"></param>
        /// <param name="address"></param>
        /// <returns></returns>
        public bool writeProgramCode(List<Usb.ProgramCommand> cmds, int address)
        {
            bool result = true;
            int[] longData = new int[10];
            int[] wordData = new int[20];
            int[] pc1 = new int[5];
            int[] pc2 = new int[5];
            for (int i = 0; i < longData.Length; i++)
            {
                longData[i] = 0;
            }
            for (int i = 0; i < wordData.Length; i++)
            {
                wordData[i] = 0;
            }

            // cmds needs at least one entry; the first command fills longs 0-4.
            pc1 = ConvertProgramCommandToDeviceData(cmds[0]);
            for (int i = 0; i < pc1.Length; i++)
            {
                longData[i] = pc1[i];
            }
            //Write

            try
            {
                // Two commands write all 20 words. One command writes only the first 10 words,
                // leaving the second slot on the device as it was.
                if (cmds.Count == 2)
                {
                    pc2 = ConvertProgramCommandToDeviceData(cmds[1]);
                    for (int i = 0; i < pc2.Length; i++)
                    {
                        longData[i + 5] = pc2[i];
                    }
                    wordData = ConvertLongToWord(longData);
                    WriteWordData(DeviceTypes.DeviceR, address, 20, wordData);
                }
                else
                {
                    wordData = ConvertLongToWord(longData);
                    WriteWordData(DeviceTypes.DeviceR, address, 10, wordData);
                }
            }
            catch (UsbException)
            {
                // A UsbException turns into false; other exceptions propagate to the caller.
                result = false;
            }

            return result;
        }

        /// <summary>
        /// プログラムコードをデバイスに書き込む用データに変換する。
        /// </summary>
        /// <param name="cmd"></param>
        /// <returns></returns>
        public int[] ConvertProgramCommandToDeviceData(Usb.ProgramCommand cmd)
        {
            int work = 0;
            int work2 = 0;
            int[] ar = new int[5];

            // Each non-zero FlagDT entry sets its own flag bit; for example FlagDT[4] sets bit 4.
            work = ((cmd.Code & 0xff) << 8) |
            (cmd.FlagDT[4] != 0 ? 0x10 : 0) |
            (cmd.FlagDT[3] != 0 ? 0x08 : 0) |
            (cmd.FlagDT[2] != 0 ? 0x04 : 0) |
            (cmd.FlagDT[1] != 0 ? 0x02 : 0) |
            (cmd.FlagDT[0] != 0 ? 0x01 : 0);

            // The code and flags form the upper 16 bits: code 0x12 with FlagDT[0] set gives
            // 0x1201, shifted to 0x12010000.
            work2 = work << 16;

            // The nibbles ValDT[5..8] fill the low 16 bits, first one highest, so 4, 5, 6, 7 give
            // 0x4567.
            work = ((cmd.ValDT[5] & 0xff) << 12) |
                    ((cmd.ValDT[6] & 0xff) << 8) |
                    ((cmd.ValDT[7] & 0xff) << 4) |
                    (cmd.ValDT[8] & 0xff);
            work2 = work2 + work;

            ar[0] = work2;

            for (int i = 1; i <= 3; i++)
            {
                // Operands 0-2 are half-swapped, the inverse of the swap in
                // ConvertDeviceDataToProgramCommand, so decoding and encoding round-trip.
                ar[i] = ConvertEndian(cmd.ValDT[i - 1]);
            }

            // The two signed halves are cut to 16 bits before packing, so -2 and 3 give
            // 0xFFFE0003.
            ar[4] = ((ushort)cmd.ValDT[3] << 16) | ((ushort)cmd.ValDT[4]);

            return ar;
        }
        #endregion

        #region 絶対位置補正データ
        /// <summary>
        /// 絶対位置補正データを読み込む
        /// </summary>
        /// <param name="series">シリーズ</param>
        /// <param name="dataResolve">読み込むデータ数</param>
        /// <param name="deviceNo">先頭デバイス(D100など)</param>
        /// <param name="readData">読み込み結果</param>
        /// <returns></returns>
        public bool AbsolutePositionCorrectionDataRead(SeriesTypes series, int dataResolve, string deviceNo, int[] readData)
        {
            bool result = false;
            DeviceTypes deviceType;
            int deviceAddress;
            // A malformed start address returns false before any traffic, and an unlisted series
            // also returns false.
            if (!SplitDeviceCode(deviceNo, out deviceType, out deviceAddress))
            {
                return result;
            }

            if (series == SeriesTypes.SeriesVC2 || series == SeriesTypes.SeriesVPS || series == SeriesTypes.SeriesVPH)
            {
                // Every listed series reads with the plain word-read command.
                result = AbsolutePositionCorrectionDataRead(CommandTypes.CommandWordRead, deviceType, deviceAddress, dataResolve, readData);
            }
            return result;
        }

        /// <summary>
        /// 絶対位置補正データを書き込む
        /// </summary>
        /// <param name="series">シリーズ</param>
        /// <param name="deviceNo">先頭デバイス(D100など)</param>
        /// <param name="writeData">書き込みデータ</param>
        /// <returns></returns>
        public bool AbsolutePositionCorrectionDataWrite(SeriesTypes series, string deviceNo, int[] writeData)
        {
            bool result = false;
            DeviceTypes deviceType;
            int deviceAddress;
            if (!SplitDeviceCode(deviceNo, out deviceType, out deviceAddress))
            {
                return result;
            }

            // VC2 writes with the ordinary word-write command and VPS and VPH with
            // CommandAbsPosCrctWrite (0x41); the packets are built the same way in both cases.
            if (series == SeriesTypes.SeriesVC2)
            {
                result = AbsolutePositionCorrectionDataWrite(CommandTypes.CommandWordWrite, deviceType, deviceAddress, writeData);
            }
            else if (series == SeriesTypes.SeriesVPS || series == SeriesTypes.SeriesVPH)
            {
                result = AbsolutePositionCorrectionDataWrite(CommandTypes.CommandAbsPosCrctWrite, deviceType, deviceAddress, writeData);
            }
            return result;
        }

        /// <summary>
        /// 30ワードずつ分割して読み込む
        /// </summary>
        private bool AbsolutePositionCorrectionDataRead(CommandTypes commndType, DeviceTypes deviceType, int deviceAddress, int dataResolve, int[] readData)
        {
            if (dataResolve < 1)
            {
                return false;
            }
            if (readData.Length == 0)
            {
                return false;
            }

            // Reads in blocks of 30 words: 70 words are read as 30, 30 and 10, each block starting
            // where the last ended, and an exact multiple such as 60 reads 30 and 30. A 30-word
            // block's reply is 30 × 2 + 4 = 64 bytes.
            int readIndex = 0;
            int blockSize = 30;
            int blockCount = dataResolve / blockSize;
            int lastBlockSize = dataResolve % blockSize;
            if (lastBlockSize > 0)
            {
                blockCount++;
            }
            else
            {
                lastBlockSize = blockSize;
            }

            int address = deviceAddress;
            for (int block = 0; block < blockCount; block++)
            {
                if (block == blockCount - 1)
                {
                    blockSize = lastBlockSize;
                }
                int[] blockData = new int[blockSize];
                // Each block goes through ReadNByteData, so busy retries apply. A false return
                // stops the loop with the earlier blocks already in readData.
                if (!ReadNByteData((int)commndType, 2, deviceType, address, blockSize, blockSize, blockData))
                {
                    return false;
                }
                for (int i = 0; i < blockSize; i++)
                {
                    // readData needs at least dataResolve elements.
                    readData[readIndex] = blockData[i];
                    readIndex++;
                }
                address += blockSize;
            }
            return true;
        }

        /// <summary>
        /// 28ワードずつ分割して書き込む
        /// </summary>
        private bool AbsolutePositionCorrectionDataWrite(CommandTypes commndType, DeviceTypes deviceType, int deviceAddress, int[] writeData)
        {
            if (writeData.Length == 0)
            {
                return false;
            }

            // Writes in blocks of 28 words: 60 words are written as 28, 28 and 4. A 28-word block
            // makes a 28 × 2 + 8 = 64-byte packet.
            int blockSize = 28;
            int blockCount = writeData.Length / blockSize;
            int lastBlockSize = writeData.Length % blockSize;
            if (lastBlockSize > 0)
            {
                blockCount++;
            }
            else
            {
                lastBlockSize = blockSize;
            }

            int address = deviceAddress;
            int writeIndex = 0;
            for (int block = 0; block < blockCount; block++)
            {
                if (block == blockCount - 1)
                {
                    blockSize = lastBlockSize;
                }
                int[] blockData = new int[blockSize];
                for (int i = 0; i < blockSize; i++)
                {
                    blockData[i] = writeData[writeIndex];
                    writeIndex++;
                }
                // A failed block stops the loop; the blocks before it are already written to the
                // device.
                if (!WriteNByteData((int)commndType, 2, deviceType, address, blockSize, blockSize, blockData))
                {
                    return false;
                }
                address += blockSize;
            }
            return true;
        }

        /// <summary>
        /// 絶対位置データ分解能を読み込む
        /// </summary>
        public bool AbsolutePositiondDataResolveRead(SeriesTypes series, string deviceNo, int[] readData)
        {
            bool result = false;
            DeviceTypes deviceType;
            int deviceAddress;
            if (!SplitDeviceCode(deviceNo, out deviceType, out deviceAddress))
            {
                return result;
            }

            if (series == SeriesTypes.SeriesVC2 || series == SeriesTypes.SeriesVPS || series == SeriesTypes.SeriesVPH)
            {
                // Every listed series reads one long.
                result = AbsolutePositiondDataResolveRead(CommandTypes.CommandLongRead, deviceType, deviceAddress, readData);
            }
            return result;
        }

        /// <summary>
        /// 絶対位置データ分解能を書き込む
        /// </summary>
        public bool AbsolutePositiondDataResolveWrite(SeriesTypes series, string deviceNo, int[] writeData)
        {
            bool result = false;
            DeviceTypes deviceType;
            int deviceAddress;
            if (!SplitDeviceCode(deviceNo, out deviceType, out deviceAddress))
            {
                return result;
            }

            if (series == SeriesTypes.SeriesVC2)
            {
                // VC2 sends the longs in writeData with the long-write command.
                result = AbsolutePositiondDataResolveWrite(CommandTypes.CommandLongWrite, deviceType, deviceAddress, 4, writeData);
            }
            else if (series == SeriesTypes.SeriesVPS || series == SeriesTypes.SeriesVPH)
            {
                // 上位・下位ワードに分割する
                string hex = writeData[0].ToString("X8");
                // VPS and VPH split writeData[0] through its eight-digit hex text into two words:
                // 123456 is "0001E240", giving 0x0001 and 0xE240, and -1 gives 0xFFFF twice.
                int[] words = new int[2];
                words[0] = int.Parse(hex.Substring(0, 4), NumberStyles.HexNumber);
                words[1] = int.Parse(hex.Substring(4, 4), NumberStyles.HexNumber);
                result = AbsolutePositiondDataResolveWrite(CommandTypes.CommandAbsPosCrctWrite, deviceType, deviceAddress, 2, words);
            }
            return result;
        }

        private bool AbsolutePositiondDataResolveRead(CommandTypes commndType, DeviceTypes deviceType, int deviceAddress, int[] readData)
        {
            bool result = false;
            int n = 1;
            int ix = 0;
            int size = 8;
            byte[] buf = new byte[size];
            UsbDevice.SetData(ref ix, buf, 2, (int)commndType);
            SetDevieCode(ref ix, buf, deviceType, deviceAddress);
            UsbDevice.SetData(ref ix, buf, 2, n);
            // Unlike ReadNByteData, this exchange does not retry on busy.
            lock (pipeLock)
            {
                usbWriteCommand(size, buf);

                // The reply is the 4-byte status followed by one four-byte value.
                int rsize = 4 + n * 4;
                byte[] rbuf = new byte[rsize];
                int stat = usbDevice.Read(pipe0, rbuf);
                ix = 0;
                // The status is taken from the buffer before the length is checked, and any
                // non-zero status, busy included, returns false without calling UsbThrow.
                statusCode = UsbDevice.GetData(ref ix, rbuf, 4);
                if (statusCode != 0)
                {
                    return result;
                }
                // A wrong length records ErrorAccess on the driver, so IsError turns true even
                // though nothing is thrown.
                if (stat != rsize)
                {
                    DebugLogging("USB Read Data Length Unmatch " + stat + "/" + rsize);
                    usbDevice.ErrorCode = UsbDevice.ErrorTypes.ErrorAccess;
                    return result;
                }
                for (int i = 0; i < n; i++)
                {
                    readData[i] = UsbDevice.GetData(ref ix, rbuf, 4);
                }
                result = true;
                return result;
            }
        }

        private bool AbsolutePositiondDataResolveWrite(CommandTypes commndType, DeviceTypes deviceType, int deviceAddress, int nbyte, int[] writeData)
        {
            int n = writeData.Length;
            int ix = 0;
            // The buffer is 12 bytes: the 8-byte header plus room for one long or two words.
            int size = 12;
            byte[] buf = new byte[size];
            UsbDevice.SetData(ref ix, buf, 2, (int)commndType);
            SetDevieCode(ref ix, buf, deviceType, deviceAddress);
            UsbDevice.SetData(ref ix, buf, 2, n);
            for (int i = 0; i < writeData.Length; i++)
            {
                UsbDevice.SetData(ref ix, buf, nbyte, writeData[i]);
            }
            lock (pipeLock)
            {
                usbWriteCommand(size, buf);

                if (!UsbReadRespose(out statusCode))
                {
                    return false;
                }
                // Any non-zero status, busy included, returns false without retrying and without
                // calling UsbThrow.
                if (statusCode != 0)
                {
                    return false;
                }
                return true;
            }
        }

        /// <summary>
        /// 絶対位置ユーザーパラメータを読み込む
        /// </summary>
        public bool AbsolutePositionUserParameterRead(SeriesTypes series, string deviceNo, int[] readData)
        {
            bool result = false;
            DeviceTypes deviceType;
            int deviceAddress;
            if (!SplitDeviceCode(deviceNo, out deviceType, out deviceAddress))
            {
                return result;
            }

            if (series == SeriesTypes.SeriesVC2)
            {
                // VC2 reads readData.Length longs directly.
                result = AbsolutePositionUserParameterRead(CommandTypes.CommandLongRead, deviceType, deviceAddress, 4, readData);
            }
            else if (series == SeriesTypes.SeriesVPS || series == SeriesTypes.SeriesVPH)
            {
                // ワード単位で読み込み、上位・下位を結合する
                int[] words = new int[readData.Length * 2];
                // VPS and VPH read twice as many words, then join each pair high-first through hex
                // text.
                result = AbsolutePositionUserParameterRead(CommandTypes.CommandWordRead, deviceType, deviceAddress, 2, words);
                int wordIndex = 0;
                for (int i = 0; i < readData.Length; i++)
                {
                    string upper = words[wordIndex].ToString("X4");
                    wordIndex++;
                    string lower = words[wordIndex].ToString("X4");
                    wordIndex++;
                    // Each word is formatted as hex digits and joined high-first: 0x0001 and
                    // 0xE240 give "0001E240" = 123456, and "FFFF" joined with "FFFF" parses with
                    // HexNumber to -1.
                    readData[i] = int.Parse(upper + lower, NumberStyles.HexNumber);
                }
            }
            return result;
        }

        /// <summary>
        /// 絶対位置ユーザーパラメータを書き込む
        /// </summary>
        public bool AbsolutePositionUserParameterWrite(SeriesTypes series, string deviceNo, int[] writeData)
        {
            bool result = false;
            DeviceTypes deviceType;
            int deviceAddress;
            if (!SplitDeviceCode(deviceNo, out deviceType, out deviceAddress))
            {
                return result;
            }

            if (series == SeriesTypes.SeriesVC2)
            {
                result = AbsolutePositionUserParameterWrite(CommandTypes.CommandLongWrite, deviceType, deviceAddress, 4, writeData);
            }
            else if (series == SeriesTypes.SeriesVPS || series == SeriesTypes.SeriesVPH)
            {
                // 上位・下位ワードに分割する
                int[] words = new int[writeData.Length * 2];
                int wordIndex = 0;
                for (int i = 0; i < writeData.Length; i++)
                {
                    // Each long is split into its high and low words through its eight-digit hex
                    // text, as in AbsolutePositiondDataResolveWrite.
                    string hex = writeData[i].ToString("X8");
                    words[wordIndex] = int.Parse(hex.Substring(0, 4), NumberStyles.HexNumber);
                    wordIndex++;
                    words[wordIndex] = int.Parse(hex.Substring(4, 4), NumberStyles.HexNumber);
                    wordIndex++;
                }
                result = AbsolutePositionUserParameterWrite(CommandTypes.CommandAbsPosCrctWrite, deviceType, deviceAddress, 2, words);
            }
            return result;
        }

        private bool AbsolutePositionUserParameterRead(CommandTypes commndType, DeviceTypes deviceType, int deviceAddress, int nbyte, int[] readData)
        {
            int n = readData.Length;
            int ix = 0;
            int size = 8;
            byte[] buf = new byte[size];
            UsbDevice.SetData(ref ix, buf, 2, (int)commndType);
            SetDevieCode(ref ix, buf, deviceType, deviceAddress);
            UsbDevice.SetData(ref ix, buf, 2, n);
            lock (pipeLock)
            {
                usbWriteCommand(size, buf);

                // The reply size is the status plus n items of nbyte bytes, so 4 longs and 8 words
                // both give 4 + 16 = 20 bytes.
                int rsize = 4 + n * nbyte;
                byte[] rbuf = new byte[rsize];
                int stat = usbDevice.Read(pipe0, rbuf);
                ix = 0;
                statusCode = UsbDevice.GetData(ref ix, rbuf, 4);
                if (statusCode != 0)
                {
                    return false;
                }
                if (stat != rsize)
                {
                    DebugLogging("USB Read Data Length Unmatch " + stat + "/" + rsize);
                    usbDevice.ErrorCode = UsbDevice.ErrorTypes.ErrorAccess;
                    return false;
                }
                for (int i = 0; i < n; i++)
                {
                    readData[i] = (int)UsbDevice.GetUData(ref ix, rbuf, nbyte);
                }
                return true;
            }
        }

        private bool AbsolutePositionUserParameterWrite(CommandTypes commndType, DeviceTypes deviceType, int deviceAddress, int nbyte, int[] writeData)
        {
            int n = writeData.Length;
            int ix = 0;
            // The buffer is 48 bytes: the 8-byte header plus 40 bytes, room for 20 words or 10
            // longs.
            int size = 48;
            byte[] buf = new byte[size];
            UsbDevice.SetData(ref ix, buf, 2, (int)commndType);
            SetDevieCode(ref ix, buf, deviceType, deviceAddress);
            UsbDevice.SetData(ref ix, buf, 2, n);
            for (int i = 0; i < writeData.Length; i++)
            {
                UsbDevice.SetData(ref ix, buf, nbyte, writeData[i]);
            }
            lock (pipeLock)
            {
                usbWriteCommand(size, buf);

                if (!UsbReadRespose(out statusCode))
                {
                    return false;
                }
                if (statusCode != 0)
                {
                    return false;
                }
                return true;
            }
        }
        #endregion

        #region  XML読み込み

        /// <summary>
        /// ファンクション情報を工場ファンクションファイルから保管する。
        /// </summary>
        private void InitFunctionInfo()
        {
            // The paths are relative, so the files are looked up under Resources/CommonData in the
            // process's working directory.
            String vc2SettingsPath = Path.Combine("Resources", "CommonData", "settings.axmdi");
            String vpsSettingsPath = Path.Combine("Resources", "CommonData", "settings.bxmdi");
            String vphSettingsPath = Path.Combine("Resources", "CommonData", "settings.cxmdi");

            #region VCⅡ
            try
            {
                XmlDocument xmldoc = new XmlDocument();
                xmldoc.Load(vc2SettingsPath);

                // Every <functions> element is scanned. Each <function> child must carry
                // function_value, function_en and function_kind, and a missing attribute throws
                // inside the try.
                XmlNodeList xmlnodelist = xmldoc.GetElementsByTagName("functions");
                foreach (XmlNode xmlnode in xmlnodelist)
                {
                    XmlNodeList xmlnodes = xmlnode.ChildNodes;

                    foreach (XmlNode xmlnode2 in xmlnodes)
                    {
                        if (xmlnode2.Name == "function")
                        {
                            XmlAttributeCollection collection = xmlnode2.Attributes;

                            var valueStr = collection["function_value"].Value;  // return value
                            var enStr = collection["function_en"].Value; // english name 
                            var kindStr = collection["function_kind"].Value; // mode id

                            // The first entry for a value or name wins; later duplicates are
                            // ignored.
                            if (!vc2ModelDataInfoDic.ContainsKey(valueStr))
                            {
                                vc2ModelDataInfoDic.Add(valueStr, enStr);
                            }
                            if (!vc2ModelKindInfoDic.ContainsKey(enStr))
                            {
                                vc2ModelKindInfoDic.Add(enStr, kindStr);
                            }
                        }
                    }
                }
            }
            catch
            {
                // Any failure, a missing file included, empties both VC2 tables, even entries read
                // before the failure, so the built-in fallback below applies to the whole series.
                vc2ModelDataInfoDic.Clear();
                vc2ModelKindInfoDic.Clear();
            }
            #endregion

            #region VPS
            try
            {
                XmlDocument xmldoc = new XmlDocument();
                xmldoc.Load(vpsSettingsPath);

                XmlNodeList xmlnodelist = xmldoc.GetElementsByTagName("functions");
                foreach (XmlNode xmlnode in xmlnodelist)
                {
                    XmlNodeList xmlnodes = xmlnode.ChildNodes;

                    foreach (XmlNode xmlnode2 in xmlnodes)
                    {
                        if (xmlnode2.Name == "function")
                        {
                            XmlAttributeCollection collection = xmlnode2.Attributes;

                            var valueStr = collection["function_value"].Value;          // return value
                            var enStr = collection["function_en"].Value;                // english name 
                            // The VPS file also needs a classification attribute on every function
                            // element.
                            var clsStr = collection["classification"].Value;            // classification
                            var kindStr = collection["function_kind"].Value;            // mode id

                            if (!vpsModelDataInfoDic.ContainsKey(valueStr))
                            {
                                vpsModelDataInfoDic.Add(valueStr, enStr);
                            }
                            if (!vpsModelKindInfoDic.ContainsKey(enStr))
                            {
                                vpsModelKindInfoDic.Add(enStr, kindStr);
                            }
                            if (!vpsModelClsInfoDic.ContainsKey(valueStr))
                            {
                                vpsModelClsInfoDic.Add(valueStr, clsStr);
                            }
                        }
                    }
                }
            }
            catch
            {
                vpsModelDataInfoDic.Clear();
                vpsModelKindInfoDic.Clear();
                vpsModelClsInfoDic.Clear();
            }
            #endregion

            #region VPH
            try
            {
                XmlDocument xmldoc = new XmlDocument();
                xmldoc.Load(vphSettingsPath);

                XmlNodeList xmlnodelist = xmldoc.GetElementsByTagName("functions");
                foreach (XmlNode xmlnode in xmlnodelist)
                {
                    XmlNodeList xmlnodes = xmlnode.ChildNodes;

                    foreach (XmlNode xmlnode2 in xmlnodes)
                    {
                        if (xmlnode2.Name == "function")
                        {
                            XmlAttributeCollection collection = xmlnode2.Attributes;

                            var valueStr = collection["function_value"].Value;  // return value
                            var enStr = collection["function_en"].Value; // english name 
                            var kindStr = collection["function_kind"].Value; // mode id

                            if (!vphModelDataInfoDic.ContainsKey(valueStr))
                            {
                                vphModelDataInfoDic.Add(valueStr, enStr);
                            }
                            if (!vphModelKindInfoDic.ContainsKey(enStr))
                            {
                                vphModelKindInfoDic.Add(enStr, kindStr);
                            }
                        }
                    }
                }
            }
            catch
            {
                vphModelDataInfoDic.Clear();
                vphModelKindInfoDic.Clear();
            }
            #endregion

            #region 万が一、値がロードされなかったとき
            // Each table gets the built-in entries only when it is still empty. Since a failed
            // file empties all of its series' tables, file and built-in entries never mix within
            // one table.
            if (vc2ModelDataInfoDic.Count == 0)
            {
                vc2ModelDataInfoDic.Add("0", "D");
                vc2ModelDataInfoDic.Add("1", "C1");
                vc2ModelDataInfoDic.Add("6", "C6");
                vc2ModelDataInfoDic.Add("7", "D7");
            }
            if (vc2ModelKindInfoDic.Count == 0)
            {
                vc2ModelKindInfoDic.Add("D", "0");
                vc2ModelKindInfoDic.Add("D1", "1");
                vc2ModelKindInfoDic.Add("D2", "2");
                vc2ModelKindInfoDic.Add("D3", "3");
                vc2ModelKindInfoDic.Add("D4", "4");
                vc2ModelKindInfoDic.Add("D5", "5");
                vc2ModelKindInfoDic.Add("D6", "6");
                vc2ModelKindInfoDic.Add("D7", "7");
                vc2ModelKindInfoDic.Add("D8", "8");
                vc2ModelKindInfoDic.Add("D9", "9");

                vc2ModelKindInfoDic.Add("C1", "1");
                vc2ModelKindInfoDic.Add("C2", "2");
                vc2ModelKindInfoDic.Add("C3", "3");
                vc2ModelKindInfoDic.Add("C4", "4");
                vc2ModelKindInfoDic.Add("C5", "5");
                vc2ModelKindInfoDic.Add("C6", "6");
                vc2ModelKindInfoDic.Add("C7", "7");
                vc2ModelKindInfoDic.Add("C8", "8");
                vc2ModelKindInfoDic.Add("C9", "9");
            }
            if (vpsModelDataInfoDic.Count == 0)
            {
                // Built-in VPS ranges: keys are single values or inclusive "min:max" ranges, and
                // values 370-379 have no entry.
                vpsModelDataInfoDic.Add("0", "DCA0"); vpsModelDataInfoDic.Add("1:49", "DCA0"); vpsModelDataInfoDic.Add("50", "DCA0"); vpsModelDataInfoDic.Add("51:99", "DCA0");
                vpsModelDataInfoDic.Add("100", "DCB0"); vpsModelDataInfoDic.Add("101", "DCB1"); vpsModelDataInfoDic.Add("102:149", "DCB1"); vpsModelDataInfoDic.Add("150", "DCB0");
                vpsModelDataInfoDic.Add("151", "DCB0"); vpsModelDataInfoDic.Add("152", "DCB0"); vpsModelDataInfoDic.Add("153", "DCB0"); vpsModelDataInfoDic.Add("154", "DCB0"); vpsModelDataInfoDic.Add("155:199", "DCB0");
                vpsModelDataInfoDic.Add("200", "DCC0"); vpsModelDataInfoDic.Add("201:249", "DCC0"); vpsModelDataInfoDic.Add("250:259", "DCC0"); vpsModelDataInfoDic.Add("260:269", "DCE0");
                vpsModelDataInfoDic.Add("270:299", "DCC0");
                vpsModelDataInfoDic.Add("300", "DCC0"); vpsModelDataInfoDic.Add("301:349", "DCC0"); vpsModelDataInfoDic.Add("350", "DCC0"); vpsModelDataInfoDic.Add("351:359", "DCC0"); vpsModelDataInfoDic.Add("360:369", "DCE0"); vpsModelDataInfoDic.Add("380:399", "DCC0");
                vpsModelDataInfoDic.Add("400", "DCC0"); vpsModelDataInfoDic.Add("401:449", "DCC0"); vpsModelDataInfoDic.Add("450:499", "DCC0");
                vpsModelDataInfoDic.Add("500", "DCC0"); vpsModelDataInfoDic.Add("501:549", "DCC0"); vpsModelDataInfoDic.Add("550:599", "DCC0");
                vpsModelDataInfoDic.Add("600", "DCC0"); vpsModelDataInfoDic.Add("601:649", "DCC0"); vpsModelDataInfoDic.Add("650", "DCC0"); vpsModelDataInfoDic.Add("651", "DCC0"); vpsModelDataInfoDic.Add("652:699", "DCC0");
                vpsModelDataInfoDic.Add("700", "DCC0"); vpsModelDataInfoDic.Add("701:749", "DCC0"); vpsModelDataInfoDic.Add("750", "DCC0"); vpsModelDataInfoDic.Add("751:799", "DCC0");
                vpsModelDataInfoDic.Add("800", "DCD0"); vpsModelDataInfoDic.Add("801:849", "DCD0"); vpsModelDataInfoDic.Add("850", "DCD0"); vpsModelDataInfoDic.Add("851:899", "DCD0");
                vpsModelDataInfoDic.Add("900", "DCD0"); vpsModelDataInfoDic.Add("901:949", "DCD0"); vpsModelDataInfoDic.Add("950:999", "DCD0");
                vpsModelDataInfoDic.Add("1000", "DCD0"); vpsModelDataInfoDic.Add("1001:1049", "DCD0"); vpsModelDataInfoDic.Add("1050:1099", "DCD0");
                vpsModelDataInfoDic.Add("1100", "DCD0"); vpsModelDataInfoDic.Add("1101:1149", "DCD0"); vpsModelDataInfoDic.Add("1150:1199", "DCD0");
                vpsModelDataInfoDic.Add("1200", "DCD0"); vpsModelDataInfoDic.Add("1201:1249", "DCD0"); vpsModelDataInfoDic.Add("1250:1299", "DCD0");
                vpsModelDataInfoDic.Add("1300", "DCD0"); vpsModelDataInfoDic.Add("1301:1349", "DCD0"); vpsModelDataInfoDic.Add("1350:1399", "DCD0");
                vpsModelDataInfoDic.Add("1400", "DCA0"); vpsModelDataInfoDic.Add("1401:1449", "DCA0"); vpsModelDataInfoDic.Add("1450:1499", "DCA0");
                vpsModelDataInfoDic.Add("1500", "DCC0"); vpsModelDataInfoDic.Add("1501:1549", "DCC0"); vpsModelDataInfoDic.Add("1550:1599", "DCC0");
                vpsModelDataInfoDic.Add("1600", "DCC0"); vpsModelDataInfoDic.Add("1601:1649", "DCC0"); vpsModelDataInfoDic.Add("1650:1699", "DCC0");
            }
            if (vpsModelKindInfoDic.Count == 0)
            {
                vpsModelKindInfoDic.Add("DCA0", "0");
                vpsModelKindInfoDic.Add("DCB0", "1");
                vpsModelKindInfoDic.Add("DCB1", "2");
                vpsModelKindInfoDic.Add("DCC0", "3");
                vpsModelKindInfoDic.Add("DCD0", "4");
                vpsModelKindInfoDic.Add("DCE0", "5");
            }
            if (vpsModelClsInfoDic.Count == 0)
            {
                // The classification table uses exactly the same keys as the VPS model table
                // above, so a value found in one is found in the other.
                vpsModelClsInfoDic.Add("0", "SM_SerialEnc"); vpsModelClsInfoDic.Add("1:49", "SM_SerialEnc"); vpsModelClsInfoDic.Add("50", "SM_SerialEnc"); vpsModelClsInfoDic.Add("51:99", "SM_SerialEnc");
                vpsModelClsInfoDic.Add("100", "SM_Resolva"); vpsModelClsInfoDic.Add("101", "SM_Resolva"); vpsModelClsInfoDic.Add("102:149", "SM_Resolva"); vpsModelClsInfoDic.Add("150", "SM_Resolva");
                vpsModelClsInfoDic.Add("151", "SM_Resolva"); vpsModelClsInfoDic.Add("152", "SM_Resolva"); vpsModelClsInfoDic.Add("153", "SM_Resolva"); vpsModelClsInfoDic.Add("154", "SM_Resolva"); vpsModelClsInfoDic.Add("155:199", "SM_Resolva");
                vpsModelClsInfoDic.Add("200", "SM_SerialEnc"); vpsModelClsInfoDic.Add("201:249", "SM_SerialEnc"); vpsModelClsInfoDic.Add("250:259", "SM_SerialEnc"); vpsModelClsInfoDic.Add("260:269", "SM_SerialEnc");
                vpsModelClsInfoDic.Add("270:299", "SM_SerialEnc");
                vpsModelClsInfoDic.Add("300", "SM_PulseEnc"); vpsModelClsInfoDic.Add("301:349", "SM_PulseEnc"); vpsModelClsInfoDic.Add("350", "SM_PulseEnc"); vpsModelClsInfoDic.Add("351:359", "SM_PulseEnc"); vpsModelClsInfoDic.Add("360:369", "SM_PulseEnc");
                vpsModelClsInfoDic.Add("380:399", "SM_PulseEnc");
                vpsModelClsInfoDic.Add("400", "LINER_HighResEnc"); vpsModelClsInfoDic.Add("401:449", "LINER_HighResEnc"); vpsModelClsInfoDic.Add("450:499", "LINER_HighResEnc");
                vpsModelClsInfoDic.Add("500", "LINER_PulseEnc"); vpsModelClsInfoDic.Add("501:549", "LINER_PulseEnc"); vpsModelClsInfoDic.Add("550:599", "LINER_PulseEnc");
                vpsModelClsInfoDic.Add("600", "DISC_HighResEnc"); vpsModelClsInfoDic.Add("601:649", "DISC_HighResEnc"); vpsModelClsInfoDic.Add("650", "DISC_HighResEnc"); vpsModelClsInfoDic.Add("651", "DISC_HighResEnc"); vpsModelClsInfoDic.Add("652:699", "DISC_HighResEnc");
                vpsModelClsInfoDic.Add("700", "DISC_PulseEnc"); vpsModelClsInfoDic.Add("701:749", "DISC_PulseEnc"); vpsModelClsInfoDic.Add("750", "DISC_PulseEnc"); vpsModelClsInfoDic.Add("751:799", "DISC_PulseEnc");
                vpsModelClsInfoDic.Add("800", "SM_SerialEnc"); vpsModelClsInfoDic.Add("801:849", "SM_SerialEnc"); vpsModelClsInfoDic.Add("850", "SM_SerialEnc"); vpsModelClsInfoDic.Add("851:899", "SM_SerialEnc");
                vpsModelClsInfoDic.Add("900", "SM_PulseEnc"); vpsModelClsInfoDic.Add("901:949", "SM_PulseEnc"); vpsModelClsInfoDic.Add("950:999", "SM_PulseEnc");
                vpsModelClsInfoDic.Add("1000", "LINER_HighResEnc"); vpsModelClsInfoDic.Add("1001:1049", "LINER_HighResEnc"); vpsModelClsInfoDic.Add("1050:1099", "LINER_HighResEnc");
                vpsModelClsInfoDic.Add("1100", "LINER_PulseEnc"); vpsModelClsInfoDic.Add("1101:1149", "LINER_PulseEnc"); vpsModelClsInfoDic.Add("1150:1199", "LINER_PulseEnc");
                vpsModelClsInfoDic.Add("1200", "DISC_HighResEnc"); vpsModelClsInfoDic.Add("1201:1249", "DISC_HighResEnc"); vpsModelClsInfoDic.Add("1250:1299", "DISC_HighResEnc");
                vpsModelClsInfoDic.Add("1300", "DISC_PulseEnc"); vpsModelClsInfoDic.Add("1301:1349", "DISC_PulseEnc"); vpsModelClsInfoDic.Add("1350:1399", "DISC_PulseEnc");
                vpsModelClsInfoDic.Add("1400", "SM_SerialEnc"); vpsModelClsInfoDic.Add("1401:1449", "SM_SerialEnc"); vpsModelClsInfoDic.Add("1450:1499", "SM_SerialEnc");
                vpsModelClsInfoDic.Add("1500", "LINER_ABS"); vpsModelClsInfoDic.Add("1501:1549", "LINER_ABS"); vpsModelClsInfoDic.Add("1550:1599", "LINER_ABS");
                vpsModelClsInfoDic.Add("1600", "LINER_ABS"); vpsModelClsInfoDic.Add("1601:1649", "LINER_ABS"); vpsModelClsInfoDic.Add("1650:1699", "LINER_ABS");
            }
            if (vphModelDataInfoDic.Count == 0)
            {
                // VPH falls back to value 1 named "HA" with kind 0.
                vphModelDataInfoDic.Add("1", VPH_DEFAULT_FUNCTION);
            }
            if (vphModelKindInfoDic.Count == 0)
            {
                vphModelKindInfoDic.Add(VPH_DEFAULT_FUNCTION, VPH_DEFAULT_FUNCTION_KIND);
            }
            #endregion
        }

        /// <summary>
        /// 拡張ボードの情報を取得する
        /// </summary>
        private void InitExtentionBoardInfo()
        {
            // Reads the <board> children of <extention_boards> from the VC2 file; each needs
            // board_value, restriction and name, stored as "restriction:name". There is no
            // built-in fallback, so a missing file leaves the table empty and
            // CheckFunctionRestriction returns "".
            String vc2SettingsPath = Path.Combine("Resources", "CommonData", "settings.axmdi");

            #region VCⅡ
            try
            {
                XmlDocument xmldoc = new XmlDocument();
                xmldoc.Load(vc2SettingsPath);

                XmlNodeList xmlnodelist = xmldoc.GetElementsByTagName("extention_boards");
                foreach (XmlNode xmlnode in xmlnodelist)
                {
                    XmlNodeList xmlnodes = xmlnode.ChildNodes;

                    foreach (XmlNode xmlnode2 in xmlnodes)
                    {
                        if (xmlnode2.Name == "board")
                        {
                            XmlAttributeCollection collection = xmlnode2.Attributes;

                            var valueStr = collection["board_value"].Value;  // return value
                            var restrictionStr = collection["restriction"].Value; // restriction 
                            var nameStr = collection["name"].Value; // mode id

                            if (!extentionBordInfoDic.ContainsKey(valueStr))
                            {
                                extentionBordInfoDic.Add(valueStr, restrictionStr + ":" + nameStr);
                            }
                        }
                    }
                }
            }
            catch
            {
                extentionBordInfoDic.Clear();
            }
            #endregion
        }
        /// <summary>
        /// ファンクション制限情報を返す
        /// </summary>
        public String CheckFunctionRestriction(String windowName)
        {
            String returnMessage = "";

            // Any exception, UsbException from the reads included, is swallowed, and the result
            // stays "".
            try
            {
                // VCⅡの場合のみチェック
                if (SeriesType() == Usb.SeriesTypes.SeriesVC2)
                {
                    // 拡張ボード未検出なら何もしない
                    if (ReadWordData(DeviceTypes.DeviceD, 0x1010, AccessModeCheck.AccessFollow) == 0)
                    {
                        // 0x1010 is D4112; when it reads 0 no restriction text is returned.
                        returnMessage = "";
                    }
                    else
                    {
                        // 拡張ボードチェック
                        int inVc2TypeValue = ReadWordData(extensionBordDeviceType, extensionBordDeviceNo, AccessModeCheck.AccessFollow);

                        // The board value from the D28 address is looked up as decimal text, so 9
                        // matches key "9".
                        if (extentionBordInfoDic.ContainsKey(inVc2TypeValue.ToString()))
                        {
                            // 取れた情報を整理する
                            var infoStrings = extentionBordInfoDic[inVc2TypeValue.ToString()].Split(':');
                            // Restrictions are '|'-separated fragments matched as substrings of
                            // windowName, and the first match wins: "Osc|Fft:Name" restricts any
                            // window whose name contains Osc or Fft. An empty fragment matches
                            // every window, and a name containing ':' is cut at that ':'.
                            var restrictions = infoStrings[0].Split('|');

                            for (int i = 0; i < restrictions.Length; i++)
                            {
                                if (windowName.IndexOf(restrictions[i]) >= 0)
                                {
                                    returnMessage = infoStrings[1];
                                    break;
                                }
                            }
                        }
                    }
                }
            }
            catch
            {
                // 例外時には処理しない
            }

            return returnMessage;
        }

        /// <summary>
        /// モータ区分取得
        /// </summary>
        /// <param name="IsCheckPoleNumber"></param>
        /// <returns></returns>
        public String GetMotorClassification(Boolean IsCheckPoleNumber)
        {
            String returnMessage = CLASSIFICATION_ENG_UNKNOWN;

            // Non-VC2 series return "Unknown" without reading anything.
            if (SeriesType() != Usb.SeriesTypes.SeriesVC2)
            {
                return returnMessage;
            }

            try
            {
                int motorValue = ReadWordData(DeviceTypes.DeviceN, 200, AccessModeCheck.AccessFollow);

                if (IsCheckPoleNumber)
                {
                    // With IsCheckPoleNumber, a low byte of 0 in N200 means unknown before the
                    // high byte is examined.
                    if (motorValue % 256 == 0)
                    {
                        return returnMessage;
                    }
                }

                // The high byte decides: 1 is SM, 2 IM, 3 looks at D621 (1 is servo compass,
                // anything else liner), 4 disc and 6 servo compass. 0, 5 and higher values stay
                // "Unknown"; for example 0x0302 with D621 = 0 gives "LINER".
                switch (motorValue / 256)
                {
                    case 0:
                        returnMessage = CLASSIFICATION_ENG_UNKNOWN;
                        break;
                    case 1:
                        returnMessage = CLASSIFICATION_ENG_SM;
                        break;
                    case 2:
                        returnMessage = CLASSIFICATION_ENG_IM;
                        break;
                    case 3:
                        int motorValue2 = ReadWordData(DeviceTypes.DeviceD, 621, AccessModeCheck.AccessFollow);
                        switch (motorValue2)
                        {
                            case 0:
                                returnMessage = CLASSIFICATION_ENG_LINER;
                                break;
                            case 1:
                                returnMessage = CLASSIFICATION_ENG_SERVO_COMPASS;
                                break;
                            default:
                                returnMessage = CLASSIFICATION_ENG_LINER;
                                break;
                        }
                        break;
                    case 4:
                        returnMessage = CLASSIFICATION_ENG_DISC;
                        break;
                    case 6:
                        returnMessage = CLASSIFICATION_ENG_SERVO_COMPASS;
                        break;
                }
            }
            catch
            {
                // 例外時には処理しない
            }

            // A read failure is swallowed, and since every assignment follows the reads, the
            // result is then "Unknown".
            return returnMessage;
        }

        /// <summary>
        /// VPHで表示・設定機能に制限がかかっているか返却します。
        /// </summary>
        /// <returns></returns>
        public bool IsFunctionRestrictionVPH(out NetworkModes mode)
        {
            mode = NetworkModes.Maintenance;
            // D944 is read as a long. 0 means no restriction; 1 means restricted, with mode read
            // through GetFunctionMode; any other value returns false with mode left at
            // Maintenance.
            int restFlag = ReadLongData(Usb.DeviceTypes.DeviceD, 944, AccessModeCheck.AccessFollow);
            if (restFlag == 0)
            {
                return false;
            }
            else if (restFlag == 1)
            {
                mode = GetFunctionMode();
                return true;
            }
            return false;
        }
        #endregion

        #region 通信口状態管理
        public bool SetFunctionModeAddress(string address, DeviceSizes size)
        {
            // The size changes even when parsing fails, and a failed parse writes
            // SplitDeviceCode's fallback, DeviceD 0, into the address fields, so a false return
            // still changes what GetFunctionMode reads.
            functionModeDeviceSize_ = size;
            return SplitDeviceCode(address, out functionModeDeviceType_, out functionModeDeviceNo_);
        }

        public SimModes GetSimMode()
        {
            // Reads the long at N7560 with AccessForce, so it works even while AccessModeProperty
            // blocks normal reads; the value is cast without range checks.
            return (SimModes)ReadLongData(DeviceTypes.DeviceN, 7560, AccessModeCheck.AccessForce);
        }

        /// <summary>
        /// Reads the configured address, D224 as a long by default, and casts it; values other than
        /// -1, 0, 1 and 2 stay unnamed.
        /// </summary>
        public NetworkModes GetFunctionMode()
        {
            //  0x00 = Maintenance mode, 
            //  0x01 = Communication mode, 
            //  0x02 = Maintenance DES mode 
            return (NetworkModes)GetDeviceValue(functionModeDeviceType_, functionModeDeviceNo_, functionModeDeviceSize_);
        }
        #endregion

        #region Restart

        public void UpdateSelfDiagnosisMode()
        {
            // Refreshes the cache from D900: 0 is Normal and 1 SelfDiagnosis, while other values
            // such as -2 are kept as unnamed enum values, which StartSelfDiagnosisMode treats as
            // not Normal.
            int value = ReadWordData(DeviceTypes.DeviceD, 900, AccessModeCheck.AccessFollow);
            selfDiagnosisMode_ = (SelfDiagnosisModes)value;
        }

        public bool Restart()
        {
            bool ret = false;
            // Writes -1 to D900 when the cached mode is Normal, then -2, then polls for the device
            // to come back.
            StartSelfDiagnosisMode();
            WriteWordData(DeviceTypes.DeviceD, 900, -2);
            int reOpenCount = 0;
            // Up to 100 polls 100 ms apart, about 10 s. Success needs twelve successful reopens
            // with no UsbException between them, because the count must already exceed 10 when a
            // reopen succeeds. A UsbException resets the count, while a false return neither
            // counts nor resets it.
            for (int waitCount = 0; waitCount < 100; waitCount++)
            {
                try
                {
                    if (ReOpenDevice())
                    {
                        if (reOpenCount > 10)
                        {
                            ret = true;
                            break;
                        }
                        else { reOpenCount++; }
                    }
                }
                catch (UsbException)
                {
                    reOpenCount = 0;
                }
                Thread.Sleep(100);
            }
            // isRestarted_ keeps the outcome until ClearRestartedFlag runs.
            isRestarted_ = ret;
            return ret;
        }

        public void ClearRestartedFlag()
        {
            isRestarted_ = false;
        }
        #endregion

        /// <summary>
        /// リセットを実行する
        /// </summary>
        public void ResetSignal()
        {
            // Pulses X0 high for 100 ms; both writes go through the normal retry loop.
            WriteBitData(DeviceTypes.DeviceX, 0, true);
            Thread.Sleep(100);
            WriteBitData(DeviceTypes.DeviceX, 0, false);
        }

        /// <summary>
        /// D976　ビット0が立っているかどうか判定
        /// </summary>
        /// <returns></returns>
        public bool GetDeviceVersionFromD976()
        {
            // The last character of the binary text is bit 0, so this tests D976 & 1: 5 ("101")
            // gives true and 6 ("110") false.
            string value = Convert.ToString(ReadWordData(DeviceTypes.DeviceD, 976, AccessModeCheck.AccessFollow), 2);

            if (value.Length <= 0)
            {
                return false;
            }

            if (value.Substring(value.Length - 1, 1) == "1")
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// サイクルストップ可否(ビット(7)D976)　判定
        /// </summary>
        /// <returns></returns>
        public bool CanCycleStop()
        {
            // Bit 7 of D976 (mask 128), so 0x80 gives true.
            return (ReadWordData(DeviceTypes.DeviceD, 976, AccessModeCheck.AccessFollow) & 128) != 0;
        }

        /// <summary>
        /// MTON信号有無(ビット(6)D207)　判定
        /// </summary>
        /// <returns></returns>
        public bool IsMTONSignalOn()
        {
            var data = ReadWordData(DeviceTypes.DeviceD, 207, AccessModeCheck.AccessFollow);

            if ((data & 0x40) != 0)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// リセット・再起動の判断を行う
        /// </summary>
        /// <returns>リセットまたは再起動を判断する値を返却します。</returns>
        public RestartNecessities CheckResetNecessity()
        {
            // The tests run in priority order. Nothing pending returns None, and D972 = 2 wins
            // over D900 = 1, which wins over D972 = 1; for example D900 = 1 with D972 = 2 gives
            // ForReflectAPCData. A set reset flag alone (D900 0, D972 0, D973 1) matches none of
            // the tests and also returns None; IsNeedReset covers that case.
            int deviceMode = ReciveDeviceMode();
            int dataReflect = ReciveDataReflectStatus();
            int resetFlag = ReciveResetFlag();
            if (deviceMode != 1 && dataReflect == 0 && resetFlag == 0)
            {
                return RestartNecessities.None;
            }
            else if (dataReflect == 2)
            {
                return RestartNecessities.ForReflectAPCData;
            }
            else if (deviceMode == 1)
            {
                return RestartNecessities.ForSwitchNormalMode;
            }
            else if (dataReflect == 1)
            {
                return RestartNecessities.ForReflectParameter;
            }
            else
            {
                return RestartNecessities.None;
            }
        }

        /// <summary>
        /// リセット実行が必要か有無確認
        /// </summary>
        /// <returns></returns>
        public bool IsNeedReset()
        {
            int deviceMode = ReciveDeviceMode();
            int dataReflect = ReciveDataReflectStatus();
            int resetFlag = ReciveResetFlag();
            // True only for D900 = 0, D972 = 0 and D973 = 1; a pending reflect or a D900 of 1
            // makes it false.
            if (deviceMode == 0 && dataReflect == 0 && resetFlag == 1)
            {
                return true;
            }
            return false;
        }

        private int ReciveDeviceMode()
        {
            return ReadWordData(Usb.DeviceTypes.DeviceD, 900, AccessModeCheck.AccessFollow);
        }

        private int ReciveDataReflectStatus()
        {
            return ReadWordData(Usb.DeviceTypes.DeviceD, 972, AccessModeCheck.AccessFollow);
        }

        private int ReciveResetFlag()
        {
            return ReadWordData(Usb.DeviceTypes.DeviceD, 973, AccessModeCheck.AccessFollow);
        }

        /// <summary>
        /// リセット・再起動必要フラグの書換え
        /// </summary>
        public void SetRestartFlag()
        {
            // Writes 1 to D972, which IsNeedRestart sees as non-zero and CheckResetNecessity
            // reports as ForReflectParameter unless D900 is 1.
            WriteWordData(Usb.DeviceTypes.DeviceD, 972, 1);
        }

        /// <summary>
        /// ObdeLor画面で書いた設定のうち、再起動で反映するもの（番号ごとのビット）
        /// </summary>
        private int obdeLorRestartFlags_;

        public void SetObdeLorRestartFlag(int no)
        {
            // One bit per number, so no 3 sets 0x8. C# masks an int shift count to five bits, so
            // no 32 sets the same bit as 0.
            obdeLorRestartFlags_ |= 1 << no;
        }

        public bool GetObdeLorRestartFlag(int no)
        {
            return (obdeLorRestartFlags_ & (1 << no)) != 0;
        }

        public void ClearObdeLorRestartFlag()
        {
            obdeLorRestartFlags_ = 0;
        }

        /// <summary>
        /// 再起動が必要か有無確認
        /// </summary>
        /// <returns></returns>
        public bool IsNeedRestart()
        {
            // Any non-zero D972 counts, 2 included.
            if (ReadWordData(Usb.DeviceTypes.DeviceD, 972, AccessModeCheck.AccessFollow) != 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// リセットフラグの書換え
        /// </summary>
        public void SetResetFlag()
        {
            // Writes 1 to D973, which IsNeedReset checks together with D900 and D972 being 0.
            WriteWordData(Usb.DeviceTypes.DeviceD, 973, 1);
        }

        public bool IsAvailableFBFilter()
        {
            // ワード取得
            var devData = ReadWordData(DeviceTypes.DeviceD, 976, AccessModeCheck.AccessFollow);
            // ビット取得
            var data = (devData & 0x04) >> 2;
            // Bit 2 of D976, so a value with 0x04 set gives true.
            if (data == 1)
            {
                return true;
            }
            // 無効なら使用不可
            return false;
        }

        /// <summary>
        /// スプラインデータの書き込み時に、参照するスプラインデータ番号設定へ格納
        /// </summary>
        /// <param name="levelData"></param>
        public void SetCurrentLevelData(int levelData)
        {
            // データを書き込む
            WriteLongData(DeviceTypes.DeviceD, 960, levelData);
        }

        /// <summary>
        /// 再起動チェック用のデバイスアドレス設定
        /// </summary>
        /// <param name="address"></param>
        public bool SetRebooltSwitchAddress(string address, DeviceSizes size)
        {
            // Same as SetFunctionModeAddress: the size changes first, and a failed parse still
            // overwrites the address with SplitDeviceCode's fallback.
            rebooltSwitchDeviceSize_ = size;
            return SplitDeviceCode(address, out rebootSwitchDeviceType_, out rebootSwitchDeviceNo_);
        }

        /// <summary>
        /// 再起動チェックの状態を参照し、再起動が可能かどうかを判断する
        /// </summary>
        /// <returns></returns>
        public bool IsAvailableReboot()
        {
            // The default address is D979, read as a word; only 0 allows a reboot.
            int val = GetDeviceValue(rebootSwitchDeviceType_, rebootSwitchDeviceNo_, rebooltSwitchDeviceSize_);
            if (val == 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// デバイスコードとデバイス番号、デバイスのタイプを指定し、デバイスの値を取得して返します。
        /// </summary>
        /// <param name="devType"></param>
        /// <param name="devNo"></param>
        /// <param name="size"></param>
        /// <returns></returns>
        private int GetDeviceValue(DeviceTypes devType, int devNo, DeviceSizes size)
        {
            var ret = 0;
            // All three sizes read with AccessFollow, so AccessEnable blocks them. A bit reads as
            // 1 or 0, and an unknown size returns 0 without any read.
            switch (size)
            {
                case DeviceSizes.Word:
                    ret = ReadWordData(devType, devNo, AccessModeCheck.AccessFollow);
                    break;
                case DeviceSizes.Long:
                    ret = ReadLongData(devType, devNo, AccessModeCheck.AccessFollow);
                    break;
                case DeviceSizes.Bit:
                    if (ReadBitData(devType, devNo, AccessModeCheck.AccessFollow))
                    {
                        ret = 1;
                    }
                    else
                    {
                        ret = 0;
                    }
                    break;
            }
            return ret;
        }

        /// <summary>
        /// デバイスコードとデバイス番号、デバイスサイズ(DeviceSizeの値で判別)を指定し、入力値を指定した値にする。
        /// </summary>
        /// <param name="devType"></param>
        /// <param name="devNo"></param>
        /// <param name="size"></param>
        private void WriteDeviceValue(DeviceTypes devType, int devNo, DeviceSizes size, int writeVal)
        {
            // Any non-zero value sets a bit; like every write here, these skip the access-mode
            // check.
            switch (size)
            {
                case DeviceSizes.Word:
                    WriteWordData(devType, devNo, writeVal);
                    break;
                case DeviceSizes.Long:
                    WriteLongData(devType, devNo, writeVal);
                    break;
                case DeviceSizes.Bit:
                    Boolean wData = true;
                    if (writeVal == 0)
                        wData = false;
                    WriteBitData(devType, devNo, wData);
                    break;
            }
        }
    }
}
