/*
 * Runs a positioning check on the connected drive and turns the sampled torque and IO signals into
 * one result row per positioning. Text properties hold the run settings, keep a clamped fallback
 * in their pre* fields, and are written to device addresses by StartPostionTestStart, which also
 * builds the sample lists, the queues and the measuring task. Task events fill GraphDataQueue and
 * the IO queue. The 80 ms DispatcherTimer in TimerHandler empties the queues into
 * MeasuringDataList and MeasuringIODataList, runs the Checkseq state machine that fills
 * AllDatalist and CheckPositionList, and polls status through Update_Status. Results from a run or
 * a loaded file can be shown per evaluation, averaged or as ranges, and saved as zipped XML or
 * CSV, or auto-saved as an oscilloscope file.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using System.Xml;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;
using ZalroRo.Application.Data;
using ZalroRo.Application.DeviceControls;
using ZalroRo.Application.Usb;
using ZalroRo.Application.Windows;
using ZalroRo.Application.Xml;
using ZalroRo.Common.Command;
using ZalroRo.Common.Config;
using ZalroRo.Common.Graph.Lib;
using ZalroRo.Common.Mvvm.Interactivity.InteractionRequest;
using ZalroRo.Common.Utility;
using ZalroRo.DataEditingSoftware.ViewModels.OscTest;
using ZalroRo.DataEditingSoftware.WindowSettings.OscTest;
using ZalroRo.DataEditingSoftware.WindowSettings.Wizard;
using ZalroRo.DeviceCommunication;
using ZalroRo.DeviceControlTask;
using ZalroRo.DeviceValue;
using ZalroRo.Service;
using ZalroRo.Service.IOData;
using ZalroRo.Service.IOData.OscTest;
using ZalroRo.Service.OscTest;
using ZalroRo.Service.Oscilloscope;
using Device = ZalroRo.Service.IOData.Device;
using DeviceStatus = ZalroRo.Service.IOData.DeviceStatus;
using OutputOscilloData = ZalroRo.Service.OscTest.OutputOscilloData;
using ZalroRo.Service.Status;
using ZalroRo.Service.UnitSystem;
using Channel = ZalroRo.Service.IOData.OscTest.Channel;
using DataSet = ZalroRo.Common.Data.DataSet;
using MeasurementCondition = ZalroRo.DataEditingSoftware.WindowSettings.OscTest.MeasurementCondition;
using MeasurementResult = ZalroRo.Service.IOData.OscTest.MeasurementResult;
using Task = System.Threading.Tasks.Task;

namespace ZalroRo.DataEditingSoftware.ViewModels.ObdeLor
{
    #region Using TestOperation

    /// <summary>
    /// TestOperationVM
    /// </summary>
    public class ObdeLorCheckPositionViewModel : ViewModelBase
    {
        #region constants

        // デバイスタイプ
        private const Usb.DeviceTypes RDevicetype = Usb.DeviceTypes.R;
        private const Usb.DeviceTypes DDevicetype = Usb.DeviceTypes.D;
        private const Usb.DeviceTypes XDevicetype = Usb.DeviceTypes.X;
        private const DeviceValueTypes WordDevice = DeviceValueTypes.Word;
        private const DeviceValueTypes LongDevice = DeviceValueTypes.Long;

        // 書式指定文字列
        private const string FORMAT_F0 = "f0";
        private const string FORMAT_F1 = "f1";
        private const string FORMAT_F2 = "f2";
        private const string FORMAT_F3 = "f3";
        private const string FORMAT_F4 = "f4";
        /// <summary>
        /// MinZero is the lower clamp for the speed, move, time and range fields, and MinOne is the
        /// lower clamp for CheckNum and CheckCount, so a typed count of 0 falls back to "1".
        /// StartPosition is clamped to the int range instead.
        /// </summary>
        private const int MinZero = 0;  //0
        private const int MinOne = 1;   //1
        /// <summary>
        /// SpeedMax caps both speed fields. It lies inside the int range, so the LostFocus handlers
        /// can check it with int.TryParse, while the setters parse with long to catch larger
        /// entries.
        /// </summary>
        private const int SpeedMax = 2000000000; //2Gpps
        private const double MaxStopTime = 999.999;  //s
        private const double MaxAccDecTime = 99999.9;//ms
        private const double MaxSshapeTime = 1000; //ms
        /// <summary>
        /// MaxCheckNum limits positionings per evaluation and MaxCheckCount limits evaluations.
        /// Their product plus a blind time of 1 or 2 is written to D21072 at run start, so the
        /// largest value sent is 360 × 9999 + 2 = 3599642.
        /// </summary>
        private const int MaxCheckNum = 360;
        private const int MaxCheckCount = 9999;

        // CSV関連
        private const string CSV_HEADER_DEF = "DEF";
        /// <summary>
        /// DEF starts each setting record written by WriteSetting, and DAT starts each result
        /// record written by WriteData.
        /// </summary>
        private const string CSV_HEADER_DAT = "DAT";

        // メッセージ
        private readonly string MESSAGE_POSITION_CHECK_STARTING = LanguageXmlSettings.getValue("WizardCheckStartingMessage");

        // common_dialog.Resource → dialog関連
        private readonly string MESSAGE_CONNECT_ERROR = LanguageXmlSettings.getValue("commonUsbOpenError");
        private readonly string WIZARD_CHECK_CANT_SWITCH_COMMUNICATIONMODE_MESSAGE = LanguageXmlSettings.getValue("WizardCheckCantSwitchCommunicationModeMessage");
        private readonly string WIZARD_CHECK_SWITCH_MAINTENANCEMODE_MESSAGE = LanguageXmlSettings.getValue("WizardCheckSwitchMaintenanceModeMessage");

        // 書き込みエラー
        private const string MSG_KEY_WRITE_ERR = "commonCanNotWriteFileErrorMessage";

        /// <summary>
        /// Bare window title. CreateTitle adds "-" and a file name after a save or a file load, and
        /// StartPostionTestStart restores the bare title.
        /// </summary>
        private static readonly string TITLE = LanguageXmlSettings.getValue("WizardCheckText");
        private static readonly string START = LanguageXmlSettings.getValue("commonStart");
        /// <summary>
        /// These captions also act as run state. StartTestOperation and SetData compare LeftButton
        /// with CYCLE_STOP, CloseandForceStop compares RightButton with CLOSE, and OnClosing
        /// refuses to close while LeftButton is not START.
        /// </summary>
        private static readonly string CYCLE_STOP = LanguageXmlSettings.getValue("WizardCheckCycleStopRequest");
        private static readonly string DECELERATION_STOP = LanguageXmlSettings.getValue("WizardCheckDeceleration");
        private static readonly string FORCE_STOP = LanguageXmlSettings.getValue("WizardCheckForced");
        private static readonly string CLOSE = LanguageXmlSettings.getValue("commonCloseX");
        private readonly string CANT_CLOSE = LanguageXmlSettings.getValue("WizardCheckNotStoppedError");
        private readonly string CANT_CLOSE2 = LanguageXmlSettings.getValue("WizardCheckNotCloseSoftReset");
        private static readonly string RUNNING = LanguageXmlSettings.getValue("testOperationStatusRunning");
        private static readonly string CYCLE_RUNNING = LanguageXmlSettings.getValue("testOperationStatusCycleStopRunning");
        private static readonly string CYCLE_STOPPED = LanguageXmlSettings.getValue("testOperationStatusCycleStopped");
        private static readonly string STOP = LanguageXmlSettings.getValue("testOperationStatusStop");
        private static readonly string FORCE_STOPPED = LanguageXmlSettings.getValue("testOperationStatusForcedStop");
        private static readonly string USB_CLOSE = LanguageXmlSettings.getValue("testOperationStatusUsbClose");
        private static readonly string MARKSWUNGDASH = LanguageXmlSettings.getValue("commonMarkSwungDash");

        private static readonly string MSG_ERR_MOTOR_SETTING = LanguageXmlSettings.getValue("commonInputFileMotorSettingErrorMessage");

        // check関連
        private const string XML_TAG_CHKPOS = "checkpositioningdata";
        private const string XML_TAG_SOFTWAREINFO = "software_info";
        private const string XML_TAG_DISP_CONDITION = "disp_condition";
        private const string XML_ATTRBT_VERSION = "version";
        private const string XML_SEL = "testOperationGainSelection";
        private const string XML_STARTSEL = "testOperationStartPosition";
        private const string XML_HCP = "testOperationHCPLimit";
        private const string XML_STARTPOS = "testOperationMotionStartPosition";
        private const string XML_STARTSPD = "testOperationStartMovementSpeed";
        private const string XML_DIRECTION = "testOperationDirectionofOperation";
        private const string XML_MOVE = "testOperationTransferredQuantity";
        private const string XML_SPD = "testOperationSpeed";
        private const string XML_STOP = "testOperationStopTime";
        private const string XML_ACC = "testOperationAccelerationTime";
        private const string XML_DEC = "testOperationDecelerationTime";
        private const string XML_SSONE = "testOperationSShapedTime1";
        private const string XML_SSTWO = "testOperationSShapedTime2";
        private const string XML_NUM = "WizardCheckNum";
        private const string XML_COUNT = "WizardCheckCount";
        private const string XML_ITEM = "item";
        /// <summary>
        /// Write_Xmlfile writes item attributes in the order time, ware, min, max, load.
        /// Read_Xmlfile reads them by attribute position, not by these names, so that order must be
        /// kept on both sides.
        /// </summary>
        private const string XML_TIME = "time";
        private const string XML_WARE = "ware";
        private const string XML_MIN = "min";
        private const string XML_MAX = "max";
        private const string XML_LOAD = "load";
        /// <summary>
        /// XPath paths relative to the document, used by Read_Xmlfile for the single settings node
        /// and for the list of item nodes.
        /// </summary>
        private const string NODE_PATH_DISP_CONDITION = "checkpositioningdata/disp_condition";
        private const string NODE_PATH_Item = "checkpositioningdata/item";

        // 保存ファイルのパスワード
        private const string ZIP_PASSWORD = "<zip-password>";

        //static VM.
        public static ObdeLorCheckPositionViewModel Instance = null;

        #endregion

        #region privates
        // Global Check, Initialize
        private DispatcherTimer timer_;
        /// <summary>
        /// Shared device handle taken from Usb.GetUsbObjet in the constructor. All device reads and
        /// writes in this class go through it, and its IsOpen value drives the status polling and
        /// the disconnect handling.
        /// </summary>
        private Usb usb;
        /// <summary>
        /// Starts false, so the first poll that finds the device open runs
        /// Update_Status_PrevUsbClose. Any poll that finds it closed, or that throws, sets it false
        /// again, so every reconnect rebuilds the condition and the conversion factor.
        /// </summary>
        private bool isPrevUsbOpen_;
        /// <summary>
        /// True while StartMeasuring waits for the device to come back after the mode switch.
        /// OnClosing refuses to close while it is set.
        /// </summary>
        private bool SoftResetRun;
        public enum StopMode
        {
            /// <summary>
            /// Update_Status picks the stop caption from the requested stop. Nothing is assigned
            /// only in the constructor and makes Update_Status treat the device as idle whatever
            /// D902 reports.
            /// </summary>
            DecelerationStop,
            CycleStop,
            ForceStop,
            Nothing,
        }
        /// <summary>
        /// 停止ボタンを押したとき、または自然に停止したとき。advStatusで覗いた時にも使用するため。
        /// </summary>
        public enum Restartflag
        {
            /// <summary>
            /// IsNeedRestart passes Start (0) and Adjust (3) as ints to GetObdeLorRestartFlag, so
            /// the member order fixes the values sent.
            /// </summary>
            Start,
            NetStart,
            NetObdeLor,
            Adjust,
            Close,
        }
        /// <summary>
        /// The Stopflag setter copies the outgoing mode here. Update_Status leaves the running
        /// caption as it is while the previous mode was CycleStop and the current one is not.
        /// </summary>
        private StopMode preStopflag;
        private StopMode stopflag_;
        private StopMode Stopflag
        {
            get { return stopflag_; }
            set
            {
                preStopflag = stopflag_;
                stopflag_ = value;
            }
        }

        // Status
        private StatusProvider statusProvider_;
        /// <summary>
        /// Filled by RecieveStatus when a run starts and replaced by UpdateStatus when a stopped
        /// task delivers its snapshot. CreateOscPosTestData copies them into the auto-saved file.
        /// </summary>
        private List<DeviceStatus> statusInfoList_;
        private List<DeviceStatus> deviceStatusList_;
        private List<AlarmWarningStatus> alarmStatusList_;
        private List<AlarmWarningStatus> warningStatusList_;
        private List<AlarmWarningStatus> notificationStatusList_;
        private List<DeviceStatus> encoderStatusList_;
        private List<DeviceStatus> motorStatusList_;

        // OscilloData, Display
        private GraphDataQueue graphDataQueue_;                             // グラフ描画用データキュー
        /// <summary>
        /// Both queues are created per run with the same capacity. The task callbacks enqueue into
        /// them, and TimerHandler dequeues only as many items as both hold, so the two sample lists
        /// grow together.
        /// </summary>
        private GraphIODataQueue graphIODataQueue_;                         // グラフ描画用IOデータキュー
        /// <summary>
        /// Four analog channels, created per run. Checkseq and UpDateLoadSum read channel 1 as the
        /// torque value for the min/max and load figures.
        /// </summary>
        private MultiDeltaDataList measuringDataList_;                                // 測定データリスト
        /// <summary>
        /// Eight IO channels, created per run. Checkseq uses channel 1 to find the start of a
        /// positioning and channel 0 to find its end and to count chattering.
        /// </summary>
        private MultiIODataList measuringIODataList_;                                // 測定IOデータリスト
        // measurement data used for auto save.
        private MeasurementConditionViewItem condition_ = new MeasurementConditionViewItem();
        // Measurementing data
        private IOscTestscope measuringTask_;                                         // 測定タスクオブジェクト
        /// <summary>
        /// Taken from the task when it stops or fails, and stays null until then. AutoSave writes
        /// these lists, not the live display lists.
        /// </summary>
        private List<MeasurementData> measuredDataList_;                              // 測定データリスト
        private List<MeasurementIOData> measuredIODataList_;                          // 測定IOデータリスト
        /// <summary>
        /// Cap for recievedDataSize_: the measurement data size when the measurement time is
        /// limited, otherwise the infinite-storage size.
        /// </summary>
        private int outputDataSize_;                                                  // 保存データのサイズ
        /// <summary>
        /// Counts received analog samples up to outputDataSize_. CalculateStartTime uses it to
        /// place the first saved sample at a negative time.
        /// </summary>
        private int recievedDataSize_;                                                // 受信データのサイズ
        private int measurementDataSize_;                                             // 測定データのサイズ
        /// <summary>
        /// One instance is reused for every received sample. ConvertToGraphData overwrites its
        /// ChannelDataList before each Enqueue.
        /// </summary>
        private GraphData graphData_;                                                 // グラフデータ(アップデートごとの作り直し防止)
        private GraphIOData graphIOData_;                                             // グラフIOデータ(アップデートごとの作り直し防止)

        /// <summary>
        /// Compared with "LINER" to choose mm or deg captions and the pulse conversion formula in
        /// Update_Status_PrevUsbClose.
        /// </summary>
        private string MotorType = "";

        // graph
        private DataSet data_;
        /// <summary>
        /// Next sample position Checkseq will examine. TimerHandler moves it, startindex and
        /// endindex down together by the number of samples TrimOld removes.
        /// </summary>
        private int index;
        /// <summary>
        /// Row of CheckPositionList that the next stored positioning fills. It wraps to 0 after
        /// CheckNum rows, and loopcount counts the wraps.
        /// </summary>
        private int currentIndex;
        /// <summary>
        /// Completed evaluations in the current run. SetData sets it to int.MinValue once
        /// CheckCount is reached, so the end condition cannot fire a second time.
        /// </summary>
        private int loopcount;
        /// <summary>
        /// Sample positions where IO channel 1 rose back to 1 and where IO channel 0 returned to 1.
        /// Their span, inclusive, gives the positioning time stored by SetData.
        /// </summary>
        private int startindex;
        private int endindex;
        public int startindexpublic;
        /// <summary>
        /// Checkseq state. Normal cycles run through 0, 1, 2, 3 and back to 0, and 50 is a side
        /// state used once when a lead-in move ends.
        /// </summary>
        private int seq;
        /// <summary>
        /// False while the first completed cycle of a run is still treated as the move to the start
        /// position and is not recorded. StartPostionTestStart sets it true up front when
        /// StartPosIndex is 0.
        /// </summary>
        private bool firstflag;
        /// <summary>
        /// Lets seq 1 count falling edges of IO channel 0 rather than samples. waretimes becomes
        /// the chattering count of the previous row.
        /// </summary>
        private bool wareflag;
        private int waretimes;
        /// <summary>
        /// Torque extremes start at the opposite limits so the first sample replaces both. They are
        /// reset each time SetData stores a row.
        /// </summary>
        private double trqmax = double.MinValue;
        private double trqmin = double.MaxValue;
        /// <summary>
        /// Count and sum of squares of torque samples. CalcLoad turns them into a root-mean-square
        /// load and clears them.
        /// </summary>
        private int loadcnt;
        private double loadsum;
        /// <summary>
        /// One list per recorded positioning, ending as [time, torque min, torque max, chattering
        /// count, load]. SetData creates the first three values, CalcLoad appends the load, and the
        /// next SetData inserts the count at index 3.
        /// </summary>
        private List<List<double>> AllDatalist = new List<List<double>>();
        /// <summary>
        /// Raised by SetData after the last evaluation's final row. The next start seen in seq 1
        /// completes that row and ends the run.
        /// </summary>
        private bool lastdata;

        // savesetting
        private List<string> savedsetting = new List<string>();
        /// <summary>
        /// savedsetting holds the fifteen setting texts captured by MakeSaveSetting at run start.
        /// savenum and savecount copy CheckNum and CheckCount, which WriteData uses to walk
        /// savecount × savenum rows.
        /// </summary>
        private int savenum;
        private int savecount;

        // convert
        private double convert;
        // Check Number for Release
        private int cyclecount;

        /// <summary>
        /// Counters for a hidden setter sequence. SelectPN1 increments [0]; SelectPNR1 increments
        /// [1] once [0] is above 4 and otherwise clears all three; IsCheckCycleStop increments [2]
        /// once [1] is above 4 and otherwise clears. So five SelectPN1 sets, then five SelectPNR1
        /// sets, then five IsCheckCycleStop sets show the chattering column.
        /// </summary>
        private int[] magicount = new int[3];

        // UI Binding, [UI]
        private ObservableCollection<CheckPositiondataset> CheckPositionList_;
        /// <summary>
        /// The setter raises a change even when the same collection is assigned again. UpdateList
        /// relies on this to refresh rows whose value arrays were changed in place.
        /// </summary>
        public ObservableCollection<CheckPositiondataset> CheckPositionList
        {
            get { return CheckPositionList_; }
            set
            {
                CheckPositionList_ = value;
                RaisePropertyChanged<ObservableCollection<CheckPositiondataset>>(() => CheckPositionList);
            }
        }
        public int SELSelectIndex_ = 0;
        /// <summary>
        /// Split from a '|' separated language text in the constructor. WriteSetting turns the
        /// saved SELSelectIndex back into one of these captions.
        /// </summary>
        public string[] SELSelectitem { get; set; }
        public string NiEATCHPTitle_ = TITLE;
        public string NiEATCHPTitle
        {
            get { return NiEATCHPTitle_; }
            set
            {
                NiEATCHPTitle_ = value;
                RaisePropertyChanged<string>(() => NiEATCHPTitle);
            }
        }
        public int SELSelectIndex
        {
            get { return SELSelectIndex_; }
            set
            {
                SELSelectIndex_ = value;
                RaisePropertyChanged<int>(() => SELSelectIndex);
            }
        }
        public string[] StartPositem { get; set; }
        public int StartPosIndex_ = 0;
        public int StartPosIndex
        {
            get { return StartPosIndex_; }
            set
            {
                StartPosIndex_ = value;
                // ABS shows both the HCP option and the start settings, and INC shows the start
                // settings only. Index 0 (Invalid) leaves visibility unchanged, and any other
                // value hides both.
                switch ((StartPosSelect)value)
                {
                    case StartPosSelect.Invalid:
                        break;
                    case StartPosSelect.ABS:
                        SettingHCPVisibility = Visibility.Visible;
                        SettingVisibility = Visibility.Visible;
                        break;
                    case StartPosSelect.INC:
                        SettingHCPVisibility = Visibility.Collapsed;
                        SettingVisibility = Visibility.Visible;
                        break;
                    default:
                        SettingHCPVisibility = Visibility.Collapsed;
                        SettingVisibility = Visibility.Collapsed;
                        break;
                }

                RaisePropertyChanged<int>(() => StartPosIndex); 
            }
        }
        /// <summary>
        /// Values line up with StartPosIndex and with the lowest decimal digit of the packed device
        /// setting. CheckHcp tests for 1, and StartPostionTestStart treats 0 as a run without a
        /// lead-in move.
        /// </summary>
        public enum StartPosSelect
        {
            Invalid,
            ABS,
            INC,
        }
        public Visibility SettingHCPVisibility_ = Visibility.Collapsed;
        public Visibility SettingHCPVisibility
        {
            get { return SettingHCPVisibility_; }
            set
            {
                SettingHCPVisibility_ = value;
                RaisePropertyChanged<Visibility>(() => SettingHCPVisibility);
            }
        }
        public Visibility SettingVisibility_ = Visibility.Collapsed;
        public Visibility SettingVisibility
        {
            get { return SettingVisibility_; }
            set
            {
                SettingVisibility_ = value;
                RaisePropertyChanged<Visibility>(() => SettingVisibility);
            }
        }
        /// <summary>
        /// Only consulted when StartPosIndex is 1. It is saved as the text from bool.ToString and
        /// read back with bool.Parse.
        /// </summary>
        public bool IsCheckedHCP_ = true;
        public bool IsCheckedHCP
        {
            get { return IsCheckedHCP_; }
            set
            {
                IsCheckedHCP_ = value;
                RaisePropertyChanged<bool>(() => IsCheckedHCP);
            }
        }
        public string[] Directionitem { get; set; }
        public int DirectionIndex_ = 0;
        public int DirectionIndex
        {
            get { return DirectionIndex_; }
            set
            {
                DirectionIndex_ = value;
                RaisePropertyChanged<int>(() => DirectionIndex);
            }
        }
        public string StartPosition_;
        public string preStartPosition;
        public string StartPosition
        {
            get { return StartPosition_; }
            set
            {
                // Texts longer than 12 characters are dropped without a change notification. Any
                // other text is stored even if it does not parse, and LostFocusStartPosition later
                // swaps unparseable text for preStartPosition.
                if (value.Length > 12)
                { return; }
                StartPosition_ = value;
                long vn;
                // preStartPosition keeps the last parseable entry, clamped to the int range.
                // "3000000000" parses as a long and leaves "2147483647" there, which
                // LostFocusStartPosition puts back because int.TryParse rejects the original.
                if (long.TryParse(value, out vn))
                {
                    if (vn > Int32.MaxValue)
                    {
                        preStartPosition = Int32.MaxValue.ToString(FORMAT_F0);
                    }
                    else if (vn < Int32.MinValue)
                    {
                        preStartPosition = Int32.MinValue.ToString(FORMAT_F0);
                    }
                    else
                    {
                        preStartPosition = vn.ToString(FORMAT_F0);
                    }
                }
                RaisePropertyChanged<string>(() => StartPosition);
            }
        }
        /// <summary>
        /// Display-only conversion of StartPosition into the unit caption, filled by
        /// Update_Status_SettingEnable while settings are editable.
        /// </summary>
        public string StartPositiondeg_ = "";
        public string StartPositiondeg
        {
            get { return StartPositiondeg_; }
            set
            {
                StartPositiondeg_ = value;
                RaisePropertyChanged<string>(() => StartPositiondeg);
            }
        }
        /// <summary>
        /// Set once by UnitSet to "mm" or "deg". The speed caption adds "/s".
        /// </summary>
        public string UnitConvertdegmm_ = "";
        public string UnitConvertdegmm
        {
            get { return UnitConvertdegmm_; }
            set
            {
                UnitConvertdegmm_ = value;
                RaisePropertyChanged<string>(() => UnitConvertdegmm);
            }
        }
        public string UnitConvertdegmmsec_ = "";
        public string UnitConvertdegmmsec
        {
            get { return UnitConvertdegmmsec_; }
            set
            {
                UnitConvertdegmmsec_ = value;
                RaisePropertyChanged<string>(() => UnitConvertdegmmsec);
            }
        }
        public string StartMoveSpeed_;
        public string preStartMoveSpeed;
        public string StartMoveSpeed
        {
            get { return StartMoveSpeed_; }
            set
            {
                if (value.Length > 12)
                { return; }
                StartMoveSpeed_ = value;
                long vn;
                // Clamped into 0..SpeedMax. Typing "-5" leaves "0" in preStartMoveSpeed, and
                // LostFocusStartMoveSpeed then rejects -5 and puts "0" back.
                if (long.TryParse(value, out vn))
                {
                    if (vn > SpeedMax)
                    {
                        preStartMoveSpeed = SpeedMax.ToString(FORMAT_F0);
                    }
                    else if (vn < MinZero)
                    {
                        preStartMoveSpeed = MinZero.ToString(FORMAT_F0);
                    }
                    else
                    {
                        preStartMoveSpeed = vn.ToString(FORMAT_F0);
                    }
                }
                RaisePropertyChanged<string>(() => StartMoveSpeed);
            }
        }
        public string StartMoveSpeeddeg_ = "";
        public string StartMoveSpeeddeg
        {
            get { return StartMoveSpeeddeg_; }
            set
            {
                StartMoveSpeeddeg_ = value;
                RaisePropertyChanged<string>(() => StartMoveSpeeddeg);
            }
        }
        public string MoveValue_;
        public string preMoveValue;
        public string MoveValue
        {
            get { return MoveValue_; }
            set
            {
                if (value.Length > 12)
                { return; }
                MoveValue_ = value;
                long vn;
                if (long.TryParse(value, out vn))
                {
                    // Bounds are 0..int.MaxValue, so negative move values fall back to "0".
                    if (vn > Int32.MaxValue)
                    {
                        preMoveValue = Int32.MaxValue.ToString(FORMAT_F0);
                    }
                    else if (vn < MinZero)
                    {
                        preMoveValue = MinZero.ToString(FORMAT_F0);
                    }
                    else
                    {
                        preMoveValue = vn.ToString(FORMAT_F0);
                    }
                }
                RaisePropertyChanged<string>(() => MoveValue);
            }
        }
        public string MoveValuedeg_ = "";
        public string MoveValuedeg
        {
            get { return MoveValuedeg_; }
            set
            {
                MoveValuedeg_ = value;
                RaisePropertyChanged<string>(() => MoveValuedeg);
            }
        }
        public string SpeedValue_;
        public string preSpeedValue;
        public string SpeedValue
        {
            get { return SpeedValue_; }
            set
            {
                if (value.Length > 12)
                { return; }
                SpeedValue_ = value;
                long vn;
                if (long.TryParse(value, out vn))
                {
                    if (vn > SpeedMax)
                    {
                        preSpeedValue = SpeedMax.ToString(FORMAT_F0);
                    }
                    else if (vn < MinZero)
                    {
                        preSpeedValue = MinZero.ToString(FORMAT_F0);
                    }
                    else
                    {
                        preSpeedValue = vn.ToString(FORMAT_F0);
                    }
                }
                RaisePropertyChanged<string>(() => SpeedValue);
            }
        }
        public string SpeedValuedeg_ = "";
        public string SpeedValuedeg
        {
            get { return SpeedValuedeg_; }
            set
            {
                SpeedValuedeg_ = value;
                RaisePropertyChanged<string>(() => SpeedValuedeg);
            }
        }
        public string Stoptime_;
        public string preStoptime;
        public string Stoptime
        {
            get { return Stoptime_; }
            set
            {
                if (value.Length > 12)
                { return; }
                Stoptime_ = value;
                double vn;
                if (double.TryParse(value, out vn))
                {
                    // Three decimals matter here. LostFocusStoptime rewrites "1.5" as "1.500", and
                    // StartPostionTestStart removes the point, so 1500 becomes the thousands part
                    // of the packed device value.
                    if (vn > MaxStopTime)
                    {
                        preStoptime = MaxStopTime.ToString(FORMAT_F3);
                    }
                    else if (vn < MinZero)
                    {
                        preStoptime = MinZero.ToString(FORMAT_F3);
                    }
                    else
                    {
                        preStoptime = vn.ToString(FORMAT_F3);
                    }
                }
                RaisePropertyChanged<string>(() => Stoptime);
            }
        }
        public string Acctime_;
        public string preAcctime;
        public string Acctime
        {
            get { return Acctime_; }
            set
            {
                if (value.Length > 12)
                { return; }
                Acctime_ = value;
                double vn;
                // One decimal, so removing the point in StartPostionTestStart sends tenths: "12.5"
                // goes out as 125, matching the division by 10 when the constructor reads the
                // value back.
                if (double.TryParse(value, out vn))
                {
                    if (vn > MaxAccDecTime)
                    {
                        preAcctime = MaxAccDecTime.ToString(FORMAT_F1);
                    }
                    else if (vn < MinZero)
                    {
                        preAcctime = MinZero.ToString(FORMAT_F1);
                    }
                    else
                    {
                        preAcctime = vn.ToString(FORMAT_F1);
                    }
                }
                RaisePropertyChanged<string>(() => Acctime);
            }
        }
        public string Dectime_;
        public string preDectime;
        public string Dectime
        {
            get { return Dectime_; }
            set
            {
                if (value.Length > 12)
                { return; }
                Dectime_ = value;
                double vn;
                if (double.TryParse(value, out vn))
                {
                    if (vn > MaxAccDecTime)
                    {
                        preDectime = MaxAccDecTime.ToString(FORMAT_F1);
                    }
                    else if (vn < MinZero)
                    {
                        preDectime = MinZero.ToString(FORMAT_F1);
                    }
                    else
                    {
                        preDectime = vn.ToString(FORMAT_F1);
                    }
                }
                RaisePropertyChanged<string>(() => Dectime);
            }
        }
        public string StimeOne_;
        public string preStimeOne;
        public string StimeOne
        {
            get { return StimeOne_; }
            set
            {
                if (value.Length > 12)
                { return; }
                StimeOne_ = value;
                double vn;
                if (double.TryParse(value, out vn))
                {
                    if (vn > MaxSshapeTime)
                    {
                        preStimeOne = MaxSshapeTime.ToString(FORMAT_F1);
                    }
                    else if (vn < MinZero)
                    {
                        preStimeOne = MinZero.ToString(FORMAT_F1);
                    }
                    else
                    {
                        preStimeOne = vn.ToString(FORMAT_F1);
                    }
                }
                RaisePropertyChanged<string>(() => StimeOne);
            }
        }
        public string StimeTwo_;
        public string preStimeTwo;
        public string StimeTwo
        {
            get { return StimeTwo_; }
            set
            {
                if (value.Length > 12)
                { return; }
                StimeTwo_ = value;
                double vn;
                if (double.TryParse(value, out vn))
                {
                    if (vn > MaxSshapeTime)
                    {
                        preStimeTwo = MaxSshapeTime.ToString(FORMAT_F1);
                    }
                    else if (vn < MinZero)
                    {
                        preStimeTwo = MinZero.ToString(FORMAT_F1);
                    }
                    else
                    {
                        preStimeTwo = vn.ToString(FORMAT_F1);
                    }
                }
                RaisePropertyChanged<string>(() => StimeTwo);
            }
        }
        private bool SelectPN1_ = true;
        public bool SelectPN1
        {
            get { return SelectPN1_; }
            set
            {
                SelectPN1_ = value;
                RaisePropertyChanged<bool>(() => SelectPN1);
                // Every set counts toward the hidden sequence in magicount, whether or not the
                // value changed.
                magicount[0]++;
            }
        }
        private bool SelectPNR1_;
        public bool SelectPNR1
        {
            get { return SelectPNR1_; }
            set
            {
                SelectPNR1_ = value;
                RaisePropertyChanged<bool>(() => SelectPNR1);
                // The sequence carries on only if SelectPN1 has already been set more than four
                // times; otherwise all three counters restart. StartPostionTestStart also reads
                // this flag to choose the chattering detection targets.
                if (magicount[0] > 4)
                {
                    magicount[1]++;
                }
                else
                {
                    for (int i = 0; i < magicount.Length; i++)
                    {
                        magicount[i] = 0;
                    }
                }
            }
        }
        public string PE1Range_;
        public string prePE1Range;
        public string PE1Range
        {
            get { return PE1Range_; }
            set
            {
                if (value.Length > 12)
                { return; }
                PE1Range_ = value;
                double vn;
                if (double.TryParse(value, out vn))
                {
                    // The upper bound is the fixed 99999999, not an int limit, and
                    // LostFocusPE1Range checks the same bound.
                    if (vn > 99999999)
                    {
                        prePE1Range = 99999999.ToString(FORMAT_F0);
                    }
                    else if (vn < MinZero)
                    {
                        prePE1Range = MinZero.ToString(FORMAT_F0);
                    }
                    else
                    {
                        prePE1Range = vn.ToString(FORMAT_F0);
                    }
                }
                RaisePropertyChanged<string>(() => PE1Range);
            }
        }
        public string PNR1Range_;
        public string prePNR1Range;
        public string PNR1Range
        {
            get { return PNR1Range_; }
            set
            {
                if (value.Length > 12)
                { return; }
                PNR1Range_ = value;
                double vn;
                if (double.TryParse(value, out vn))
                {
                    if (vn > Int32.MaxValue)
                    {
                        prePNR1Range = Int32.MaxValue.ToString(FORMAT_F0);
                    }
                    else if (vn < MinZero)
                    {
                        prePNR1Range = MinZero.ToString(FORMAT_F0);
                    }
                    else
                    {
                        prePNR1Range = vn.ToString(FORMAT_F0);
                    }
                }
                RaisePropertyChanged<string>(() => PNR1Range);
            }
        }
        public bool IsCheckCycleStop_;
        public bool IsCheckCycleStop
        {
            get { return IsCheckCycleStop_; }
            set
            {
                IsCheckCycleStop_ = value;
                RaisePropertyChanged<bool>(() => IsCheckCycleStop);
                // The last stage of the magicount sequence. Sets made after SelectPNR1 has been
                // set more than four times count up, and the fifth such set shows the chattering
                // column; sets out of order clear the sequence.
                if (magicount[1] > 4)
                {
                    magicount[2]++;
                    if (magicount[2] > 4)
                    {
                        ChatteringVisibility = Visibility.Visible;
                    }
                }
                else
                {
                    for (int i = 0; i < magicount.Length; i++)
                    {
                        magicount[i] = 0;
                    }
                }
            }
        }
        /// <summary>
        /// Default of 2 positionings per evaluation. The constructor assigns "2" again after any
        /// device read.
        /// </summary>
        public string CheckNum_ = "2";
        public string preCheckNum;
        public string CheckNum
        {
            get { return CheckNum_; }
            set
            {
                if (value.Length > 12)
                { return; }
                CheckNum_ = value;
                int vn;
                // Clamped to 1..MaxCheckNum. StartPostionTestStart, CalcLoad and SetData read the
                // text with int.Parse, so it has to hold plain digits when a run starts.
                if (int.TryParse(value, out vn))
                {
                    if (vn > MaxCheckNum)
                    {
                        preCheckNum = MaxCheckNum.ToString(FORMAT_F0);
                    }
                    else if (vn < MinOne)
                    {
                        preCheckNum = MinOne.ToString(FORMAT_F0);
                    }
                    else
                    {
                        preCheckNum = vn.ToString(FORMAT_F0);
                    }
                }
                RaisePropertyChanged<string>(() => CheckNum);
            }
        }
        /// <summary>
        /// Default of 10 evaluations. MakeSaveSetting and StartPostionTestStart read it with
        /// int.Parse.
        /// </summary>
        public string CheckCount_ = "10";
        public string preCheckCount;
        public string CheckCount
        {
            get { return CheckCount_; }
            set
            {
                if (value.Length > 12)
                { return; }
                CheckCount_ = value;
                int vn;
                if (int.TryParse(value, out vn))
                {
                    if (vn > MaxCheckCount)
                    {
                        preCheckCount = MaxCheckCount.ToString(FORMAT_F0);
                    }
                    else if (vn < MinOne)
                    {
                        preCheckCount = MinOne.ToString(FORMAT_F0);
                    }
                    else
                    {
                        preCheckCount = vn.ToString(FORMAT_F0);
                    }
                }
                RaisePropertyChanged<string>(() => CheckCount);
            }
        }
        // デバイス通信時の状態表示メッセージ
        public string StatusText_ = "";
        /// <summary>
        /// Written by Update_Status on every poll, from the alarm caption, the operation state with
        /// the D984 value, or USB_CLOSE.
        /// </summary>
        public string StatusText
        {
            get { return StatusText_; }
            set
            {
                StatusText_ = value;
                RaisePropertyChanged<string>(() => StatusText);
            }
        }
        /// <summary>
        /// START means idle. CYCLE_STOP or DECELERATION_STOP means a run is active and the same
        /// button will stop it.
        /// </summary>
        public string LeftButton_ = START;
        public string LeftButton
        {
            get { return LeftButton_; }
            set
            {
                LeftButton_ = value;
                RaisePropertyChanged(() => LeftButton);
            }
        }
        /// <summary>
        /// CLOSE makes CloseandForceStop close the view. Any other caption, FORCE_STOP during a
        /// run, makes it force-stop instead.
        /// </summary>
        public string RightButton_ = CLOSE;
        public string RightButton
        {
            get { return RightButton_; }
            set
            {
                RightButton_ = value;
                RaisePropertyChanged(() => RightButton);
            }
        }
        /// <summary>
        /// Collapsed when the view opens on a file, so no run can be started on that path.
        /// </summary>
        public Visibility LeftButtonVisibility_ = Visibility.Visible;
        public Visibility LeftButtonVisibility
        {
            get { return LeftButtonVisibility_; }
            set
            {
                LeftButtonVisibility_ = value;
                RaisePropertyChanged<Visibility>(() => LeftButtonVisibility);
            }
        }
        /// <summary>
        /// Turned on by SetData when the final row has been stored and off when a run starts.
        /// </summary>
        public bool SaveEnable_ = false;
        public bool SaveEnable
        {
            get { return SaveEnable_; }
            set
            {
                SaveEnable_ = value;
                RaisePropertyChanged(() => SaveEnable);
            }
        }
        /// <summary>
        /// While true, Update_Status_SettingEnable refreshes the converted unit texts. It is false
        /// while a run or a soft reset is in progress.
        /// </summary>
        public bool SettingEnable_ = true;
        public bool SettingEnable
        {
            get { return SettingEnable_; }
            set
            {
                SettingEnable_ = value;
                RaisePropertyChanged(() => SettingEnable);
            }
        }
        /// <summary>
        /// True once results exist, either from a finished run or a loaded file. Write_Xmlfile and
        /// WriteCsvFile include result rows only when it is set.
        /// </summary>
        public bool DisPlaySettingEnable_ = false;
        public bool DisPlaySettingEnable
        {
            get { return DisPlaySettingEnable_; }
            set
            {
                DisPlaySettingEnable_ = value;
                RaisePropertyChanged(() => DisPlaySettingEnable);
            }
        }
        public string[] Evaluationitem_ { get; set; }
        public string[] Evaluationitem
        {
            get { return Evaluationitem_; }
            set
            {
                Evaluationitem_ = value;
                RaisePropertyChanged(() => Evaluationitem);
            }
        }
        /// <summary>
        /// Zero-based evaluation block shown by OneTimeDraw. Block e covers AllDatalist rows e ×
        /// cyclecount to e × cyclecount + cyclecount − 1.
        /// </summary>
        public int EvaluationIndex_ = 0;
        public int EvaluationIndex
        {
            get { return EvaluationIndex_; }
            set
            {
                EvaluationIndex_ = value;
                RaisePropertyChanged(() => EvaluationIndex);
            }
        }
        /// <summary>
        /// 1 while a run is collecting samples and -1 when idle. TimerHandler processes queued
        /// samples only when it is 1.
        /// </summary>
        public int buttonselect { get; set; } = -1;
        /// <summary>
        /// Visible from construction in factory mode, or after the magicount sequence completes.
        /// </summary>
        public Visibility ChatteringVisibility_ = Visibility.Collapsed;
        public Visibility ChatteringVisibility
        {
            get { return ChatteringVisibility_; }
            set
            {
                ChatteringVisibility_ = value;
                RaisePropertyChanged(() => ChatteringVisibility);
            }
        }

        /// <summary>
        /// Channel settings of the current condition_, indexed 0..3. Channel 3 also carries
        /// selectedIndexCh, which sets the number of IO channels.
        /// </summary>
        public List<ChannelSettingViewModel> ChannelList
        {
            get { return condition_.ChannelList; }
        }
        public GraphDataQueue GraphDataQueue
        {
            get { return graphDataQueue_; }
        }
        public MultiDeltaDataList MeasuringDataList
        {
            get { return measuringDataList_; }
        }
        public MultiIODataList MeasuringIODataList
        {
            get { return measuringIODataList_; }
        }

        public MeasurementSettingViewItem Measurement
        {
            get { return condition_.Measurement; }
        }
        public DataSet Data
        {
            get { return data_; }
        }
        /// <summary>
        /// Loaded from the settings file in OnInitialize on the device-run path. It supplies the
        /// graph settings per channel and the storage settings of the condition.
        /// </summary>
        public ZalroRo.DataEditingSoftware.WindowSettings.OscTest.Oscilloscope OscData { get; private set; } = null;


        #endregion
        #region commands
        /// <summary>
        /// 保存ファイル選択のリクエスト
        /// </summary>
        public IInteractionRequest SaveFileRequest
        {
            get
            {
                // SaveFile raises the backing field, which exists only after this getter has run
                // once, normally when the view binds the request.
                if (saveFileRequest_ == null)
                {
                    saveFileRequest_ = new InteractionRequest<SelectSaveFileNotification>();
                }
                return saveFileRequest_;
            }
        }
        private InteractionRequest<SelectSaveFileNotification> saveFileRequest_ = null;
        #region Start command
        /// <summary>
        /// buttonStart押下時に実行するメソッドを保持するICommandオブジェクトを取得する
        /// </summary>
        public ICommand ButtonStartCommand
        {
            get
            {
                if (ButtonStartCommand_ == null)
                {
                    ButtonStartCommand_ = new DelegateCommand(Start);
                }
                return ButtonStartCommand_;
            }
        }
        private DelegateCommand ButtonStartCommand_ = null;

        /// <summary>
        /// CloseOrStopButton押下時に実行するメソッドを保持するICommandオブジェクトを取得する
        /// </summary>
        public ICommand ButtonCloseXCommand
        {
            get
            {
                if (ButtonCloseXCommand_ == null)
                {
                    ButtonCloseXCommand_ = new DelegateCommand(CloseandForceStop);
                }
                return ButtonCloseXCommand_;
            }
        }
        private DelegateCommand ButtonCloseXCommand_ = null;

        /// <summary>
        /// buttonstartに割り当てられたCommandメソッド
        /// 測定開始オペレーション
        /// </summary>
        private void Start()
        {
            // StartMeasuring is async void and returns to this method at its first await. During a
            // soft reset, the timer therefore restarts while the reopen loop is still running.
            timer_.Stop();           // 切断状態監視タイマーを無効にする

            StartMeasuring();        // シミュレーション試運転開始

            timer_.Start();          // 切断状態監視タイマーを有効にする
        }
        /// <summary>
        /// CloseOrStopButtonに割り当てられたCommandメソッド
        /// 試運転実行中とそうでないときとで動作が変わる。
        /// イニシャライズメソッドを開く前に、Closeをされた時点で、stopが呼ばれたが止められなかったので作成
        /// </summary>
        private void CloseandForceStop()
        {
            // The right button caption decides the action. CLOSE closes the view, and any other
            // caption means a run is active and must be forced to stop.
            if (RightButton == CLOSE)
            {
                CloseView(false);
                return;
            }

            // Records ForceStop for the status caption, writes 0 to D901 and stops the task.
            // TimerHandler then runs once while buttonselect is still 1, so queued samples are
            // processed before the sequence is reset.
            Stopflag = StopMode.ForceStop;
            ForceStopExecute();
            StopMeasuring();       // シミュレーション試運転中止
            TimerHandler(null, null);
            buttonselect = -1;
            Flagreset();
            SettingEnable = true;
        }
        #endregion
        #region Saveお披露目その１
        /// <summary>
        /// ButtonSaveFile押下時に実行する
        /// Saveファイルを選択して保存
        /// </summary>
        public ICommand ButtonSaveFileCommand
        {
            get
            {
                if (ButtonSaveFileCommand_ == null)
                {
                    ButtonSaveFileCommand_ = new DelegateCommand(SaveFile);
                }
                return ButtonSaveFileCommand_;
            }
        }
        private DelegateCommand ButtonSaveFileCommand_ = null;

        /// <summary>
        /// SaveFileに割り当てられたCommandメソッド
        /// </summary>
        private void SaveFile()
        {
            // The log extension is the dialog default. The chosen file's extension then decides
            // the format: the CSV extension writes CSV, the default extension writes zipped XML,
            // and anything else shows an error.
            var chpExt = CreateChpExtention();
            var csvExt = CreateCsvExtention();
            var info = new SelectSaveFileNotification
            {
                DefaultExt = chpExt,
                Filter = CreateFileFilter(chpExt, csvExt),
                InitialDirectory = CreateInitialDirecotyPath(),
                RestoreDirectory = true,
            };
            try
            {
                // The callback does nothing when the dialog was not confirmed. Errors thrown while
                // raising the request are shown as message text.
                saveFileRequest_.Raise(info, n =>
                {
                    if (!info.Confirmed)
                    { return; }

                    var filePath = info.FileName;

                    // ファイルチェック
                    var isCsv = false;
                    // Only the chosen file's extension is lowercased. The generated extensions are
                    // compared with a leading dot added.
                    var fileExt = Path.GetExtension(filePath).ToLower();  //拡張子
                    if (fileExt == string.Format(".{0}", csvExt))
                    {
                        isCsv = true;
                    }
                    else if (fileExt != string.Format(".{0}", info.DefaultExt))
                    {
                        ShowErrorMessageText(LanguageXmlSettings.getValue("commonDialogErrorReadXml"));
                        return;
                    }

                    Save(filePath, isCsv);
                });
            }
            catch (Exception ex)
            {
                ShowErrorMessageText(ex.Message);
            }
        }
        /// <summary>
        /// The extension depends on the driver series and, when one is set, the motor size passed
        /// as "_" plus the size. An empty size is passed on unchanged.
        /// </summary>
        public static string CreateChpExtention()
        {
            var global = GlobalVariableSet.Instance;
            var driverSeriesKey = global.GetStringValue(GlobalVariableSet.GlobalKeys.DriverSeriesKey);
            var motorSize = global.GetStringValue(GlobalVariableSet.GlobalKeys.MotorSize);
            if(!string.IsNullOrEmpty(motorSize))
            {
                motorSize = "_" + motorSize;
            }
            return ResourceUtility.GetExtension(driverSeriesKey, ResourceUtility.FUNCTION_ALL, ResourceUtility.FileType.DAT_OscilloscopeLog, ResourceUtility.MOTORCLS_ALL, motorSize);
        }
        private string CreateCsvExtention()
        {
            var driverSeriesKey = GlobalVariableSet.Instance.GetStringValue(GlobalVariableSet.GlobalKeys.DriverSeriesKey);
            return ResourceUtility.GetExtension(driverSeriesKey, ResourceUtility.FUNCTION_ALL, ResourceUtility.FileType.DAT_OscilloscopeCsv, ResourceUtility.MOTORCLS_ALL, string.Empty);
        }
        /// <summary>
        /// Both parts are built from the same language pattern by CreateChpFileFilter and joined
        /// with '|' into one dialog filter.
        /// </summary>
        private string CreateFileFilter(string chpExt, string csvExt)
        {
            var chp = CreateChpFileFilter(chpExt);
            var csv = CreateChpFileFilter(csvExt);
            return string.Format("{0}|{1}", chp, csv);
        }
        /// <summary>
        /// The language pattern receives the extension twice, for its {0} and {1} placeholders.
        /// </summary>
        public static string CreateChpFileFilter(string ext)
        {
            var filter = LanguageXmlSettings.getValue("WizardCheckDataFileFilter");
            return string.Format(filter, ext, ext);
        }
        /// <summary>
        /// Uses the folder remembered under "currentdirectory", which Save updates, or the user's
        /// documents folder when none is stored.
        /// </summary>
        public static string CreateInitialDirecotyPath()
        {
            var path = Settings.GetValue("currentdirectory") as string;
            if (string.IsNullOrEmpty(path))
            {
                path = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            }
            return path;
        }
        /// <summary>
        /// A failed XML write shows the write error and returns before the folder and title are
        /// updated. A ServiceException from the CSV path is rethrown as a plain Exception with the
        /// localized text, which SaveFile shows.
        /// </summary>
        private void Save(string filePath, bool isCsv)
        {
            try
            {
                if (!isCsv)
                {
                    // 書き込み実行
                    if (!Write_Xmlfile(filePath))
                    {
                        // 失敗
                        string errorMessage = LanguageXmlSettings.getValue(MSG_KEY_WRITE_ERR);
                        ShowErrorMessageText(errorMessage);
                        return;
                    }
                }
                else
                {
                    WriteCsvFile(filePath);

                }
                // The last used folder is remembered for CreateInitialDirecotyPath, and the title
                // shows the saved file name.
                var saveDir = Path.GetDirectoryName(filePath);
                Settings.SetValue("currentdirectory", saveDir);
                NiEATCHPTitle = CreateTitle(Path.GetFileName(filePath));
            }
            catch (ServiceException ex)
            {
                throw new Exception(LanguageXmlSettings.getValue(ex.MessageKey));
            }
        }
        /// <summary>
        /// Writes the XML to the temporary path from ArchiverUtility.GetTempSavePath, then
        /// compresses it into filePath. The result is false when compression fails; exceptions from
        /// writing the temporary file pass to the caller.
        /// </summary>
        private bool Write_Xmlfile(string filePath)
        {
            var datacount = 0;
            var version = Assembly.GetExecutingAssembly().GetName().Version;
            var zipTemp = "";
            var userter = true;
            zipTemp = ArchiverUtility.GetTempSavePath(filePath);
            // UTF-8 without a byte-order mark.
            Encoding enc = new UTF8Encoding(false);
            using (StreamWriter sw = new StreamWriter(zipTemp, false, enc))
            {
                sw.WriteLine(ResourceUtility.XML_HEADER);
                sw.WriteLine("<checkpositioningdata>");
                sw.WriteLine("  <software_info version=\"" + version.ToString() + "\" />");
                // Reads savedsetting strictly in MakeSaveSetting's order, so it needs the fifteen
                // entries that method adds when a run starts.
                sw.WriteLine("  <disp_condition testOperationGainSelection=\"" + savedsetting[datacount++] + "\" "
                                   + "testOperationStartPosition=\"" + savedsetting[datacount++] + "\" "
                                   + "testOperationHCPLimit=\"" + savedsetting[datacount++] + "\" "
                                   + "testOperationMotionStartPosition=\"" + savedsetting[datacount++] + "\" "
                                   + "testOperationStartMovementSpeed=\"" + savedsetting[datacount++] + "\" "
                                   + "testOperationDirectionofOperation=\"" + savedsetting[datacount++] + "\" "
                                   + "testOperationTransferredQuantity=\"" + savedsetting[datacount++] + "\" "
                                   + "testOperationSpeed=\"" + savedsetting[datacount++] + "\" "
                                   + "testOperationStopTime=\"" + savedsetting[datacount++] + "\" "
                                   + "testOperationAccelerationTime=\"" + savedsetting[datacount++] + "\" "
                                   + "testOperationDecelerationTime=\"" + savedsetting[datacount++] + "\" "
                                   + "testOperationSShapedTime1=\"" + savedsetting[datacount++] + "\" "
                                   + "testOperationSShapedTime2=\"" + savedsetting[datacount++] + "\" "
                                   + "WizardCheckNum=\"" + savedsetting[datacount++] + "\" "
                                   + "WizardCheckCount=\"" + savedsetting[datacount++] + "\" />");
                // Rows are written as time, ware, min, max, load from AllDatalist indexes 0, 3, 1,
                // 2 and 4, the order Read_Xmlfile maps back by position.
                if (DisPlaySettingEnable)
                {
                    for (int i = 0; i < AllDatalist.Count; i++)
                    {
                        sw.WriteLine("    <item time=\"" + AllDatalist[i][0].ToString() + "\" "
                                     + "ware=\"" + AllDatalist[i][3].ToString() + "\" "
                                     + "min=\"" + AllDatalist[i][1].ToString() + "\" "
                                     + "max=\"" + AllDatalist[i][2].ToString() + "\" "
                                     + "load=\"" + AllDatalist[i][4].ToString() + "\" />");
                    }
                }
                sw.WriteLine("</checkpositioningdata>");
            }
            // A false result from CompressFileToZip becomes a write failure in Save.
            if (!ArchiverUtility.CompressFileToZip(filePath, zipTemp, true, false))
            {
                userter = false;
            }
            return userter;
        }
        /// <summary>
        /// Any exception while writing is wrapped in a ServiceException with MSG_KEY_WRITE_ERR,
        /// which Save turns into the localized message.
        /// </summary>
        private void WriteCsvFile(string filePath)
        {
            try
            {
                using (var writer = new CsvWriter(filePath))
                {
                    // The first record carries the file name without its extension.
                    writer.WriteRecord("NAME", Path.GetFileNameWithoutExtension(filePath));

                    WriteSetting(writer);
                    if (DisPlaySettingEnable)
                    {
                        WriteData(writer);
                    }
                }
            }
            catch (Exception ex)
            {

                throw new ServiceException(ex, MSG_KEY_WRITE_ERR);
            }
        }
        /// <summary>
        /// Index settings (gain selection, start position type and direction) are written as
        /// captions from their '|' lists. The other settings are written as saved text with a unit
        /// caption.
        /// </summary>
        private void WriteSetting(CsvWriter writer)
        {
            var count = 0;
            //ヘッダ
            writer.WriteRecord(CSV_HEADER_DEF, LanguageXmlSettings.getValue("WizardCheck_Setting"), LanguageXmlSettings.getValue("commonSettingValue"), LanguageXmlSettings.getValue("commonUnit"));
            // int.Parse of the saved index picks the caption, so a saved "1" writes
            // SELSelectitem[1].
            writer.WriteRecord(CSV_HEADER_DEF, LanguageXmlSettings.getValue(XML_SEL), SELSelectitem[int.Parse(savedsetting[count++])]);
            writer.WriteRecord(CSV_HEADER_DEF, LanguageXmlSettings.getValue(XML_STARTSEL), StartPositem[int.Parse(savedsetting[count++])]);
            writer.WriteRecord(CSV_HEADER_DEF, LanguageXmlSettings.getValue(XML_HCP), savedsetting[count++]);
            writer.WriteRecord(CSV_HEADER_DEF, LanguageXmlSettings.getValue(XML_STARTPOS), savedsetting[count++], LanguageXmlSettings.getValue("commonPulse"));
            writer.WriteRecord(CSV_HEADER_DEF, LanguageXmlSettings.getValue(XML_STARTSPD), savedsetting[count++], LanguageXmlSettings.getValue("commonPulsePerS"));
            writer.WriteRecord(CSV_HEADER_DEF, LanguageXmlSettings.getValue(XML_DIRECTION), Directionitem[int.Parse(savedsetting[count++])]);
            writer.WriteRecord(CSV_HEADER_DEF, LanguageXmlSettings.getValue(XML_MOVE), savedsetting[count++], LanguageXmlSettings.getValue("commonPulse"));
            writer.WriteRecord(CSV_HEADER_DEF, LanguageXmlSettings.getValue(XML_SPD), savedsetting[count++], LanguageXmlSettings.getValue("commonPulsePerS"));
            writer.WriteRecord(CSV_HEADER_DEF, LanguageXmlSettings.getValue(XML_STOP), savedsetting[count++], LanguageXmlSettings.getValue("commonS"));
            writer.WriteRecord(CSV_HEADER_DEF, LanguageXmlSettings.getValue(XML_ACC), savedsetting[count++], LanguageXmlSettings.getValue("commonMs"));
            writer.WriteRecord(CSV_HEADER_DEF, LanguageXmlSettings.getValue(XML_DEC), savedsetting[count++], LanguageXmlSettings.getValue("commonMs"));
            writer.WriteRecord(CSV_HEADER_DEF, LanguageXmlSettings.getValue(XML_SSONE), savedsetting[count++], LanguageXmlSettings.getValue("commonMs"));
            writer.WriteRecord(CSV_HEADER_DEF, LanguageXmlSettings.getValue(XML_SSTWO), savedsetting[count++], LanguageXmlSettings.getValue("commonMs"));
            writer.WriteRecord(CSV_HEADER_DEF, LanguageXmlSettings.getValue(XML_NUM), savedsetting[count++], LanguageXmlSettings.getValue("commonTimes"));
            writer.WriteRecord(CSV_HEADER_DEF, LanguageXmlSettings.getValue(XML_COUNT), savedsetting[count++], LanguageXmlSettings.getValue("commonTimes"));
        }
        private void WriteData(CsvWriter writer)
        {
            // locct walks AllDatalist in storage order. In each record the last argument reads row
            // locct and then increments it, and C# evaluates arguments left to right, so every
            // field of a record comes from the same row. With savecount 10 and savenum 2, rows 0
            // to 19 are written as evaluations 1..10 and positions 1..2.
            int locct = 0;

            // Factory mode adds the chattering count from index 3 as an extra column.
            if (SoftManage.FactoryMode)
            {
                writer.WriteRecord(
                  CSV_HEADER_DAT,
                  LanguageXmlSettings.getValue(XML_COUNT),
                  LanguageXmlSettings.getValue("WizardCheckNumHeader"),
                  LanguageXmlSettings.getValue("WizardCheckPositioningTime"),
                  LanguageXmlSettings.getValue("WizardCheckChatteringCount"),
                  LanguageXmlSettings.getValue("WizardCheckTorqLabel"));
                for (int k = 0; k < savecount; k++)
                {
                    for (int l = 0; l < savenum; l++)
                    {
                        writer.WriteRecord(CSV_HEADER_DAT,
                          k + 1,
                          l + 1,
                          AllDatalist[locct][0].ToString(FORMAT_F4),
                          AllDatalist[locct][3],
                          AllDatalist[locct][1].ToString() + MARKSWUNGDASH + AllDatalist[locct++][2].ToString());
                    }
                }
            }
            else
            {
                writer.WriteRecord(
                   CSV_HEADER_DAT,
                   LanguageXmlSettings.getValue(XML_COUNT),
                   LanguageXmlSettings.getValue("WizardCheckNumHeader"),
                   LanguageXmlSettings.getValue("WizardCheckPositioningTime"),
                   LanguageXmlSettings.getValue("WizardCheckTorqLabel"));
                for (int k = 0; k < savecount; k++)
                {
                    for (int l = 0; l < savenum; l++)
                    {
                        writer.WriteRecord(CSV_HEADER_DAT,
                          k + 1,
                          l + 1,
                          AllDatalist[locct][0].ToString(FORMAT_F4),
                          AllDatalist[locct][1].ToString() + MARKSWUNGDASH + AllDatalist[locct++][2].ToString());
                    }
                }
            }
        }
        /// <summary>
        /// Builds the title as TITLE, "-", then the file name.
        /// </summary>
        private static string CreateTitle(string fileName)
        {
            return string.Format("{0}-{1}", TITLE, fileName);
        }
        #endregion
        #region Saveお披露目その2
        /// <summary>
        /// ButtonSave押下時に実行する命令を保持するICommandオブジェクトを取得する
        /// </summary>
        public ICommand ButtonSaveCommand
        {
            get
            {
                if (ButtonSaveCommand_ == null)
                {
                    ButtonSaveCommand_ = new DelegateCommand(Save);
                }
                return ButtonSaveCommand_;
            }
        }
        private DelegateCommand ButtonSaveCommand_ = null;

        /// <summary>
        /// Chatteringのときソフト起動フォルダに保存
        /// </summary>
        private void Save()
        {
            // Auto-save target is a CheckPositionData folder under the process's current
            // directory, created when absent, with a file name stamped with the current time.
            string savedirectory = Environment.CurrentDirectory;
            savedirectory += Path.DirectorySeparatorChar + "CheckPositionData";

            if (!Directory.Exists(savedirectory))
            { Directory.CreateDirectory(savedirectory); }

            savedirectory += Path.DirectorySeparatorChar + DateTime.Now.ToString("yyyyMMdd_HHmmss_") + "OscPosTestData.exosc";
            AutoSave(savedirectory);
        }

        /// <summary>
        /// 測定データをオシロデータファイルとして保存する
        /// データがそろっていなければ1秒待って作り直す
        /// </summary>
        private void AutoSave(string filePath)
        {
            // The service is fetched before any waiting. Each rebuild below re-reads the fields,
            // so a task that stops in the meantime can supply its lists.
            var service = Service.ServiceFactory.Instance.GetService<IOscTestService>(Connection);
            var outputData = CreateOutputOscilloData(filePath);
            // A null list triggers a one-second busy wait on the calling thread and one rebuild.
            // If the list is still null after that, nothing is saved.
            if (outputData.MeasurementDataList == null)
            {
                var waitUntil = DateTime.Now.AddSeconds(1);
                while (waitUntil >= DateTime.Now) { }
                outputData = CreateOutputOscilloData(filePath);
            }
            if (outputData.MeasurementDataList == null)
            {
                return;
            }
            // An empty list also gets one wait and rebuild but is not checked again, so it may
            // still be written empty.
            if (outputData.MeasurementDataList.Count == 0)
            {
                var waitUntil = DateTime.Now.AddSeconds(1);
                while (waitUntil >= DateTime.Now) { }
                outputData = CreateOutputOscilloData(filePath);
            }
            if (outputData.MeasurementIODataList == null)
            {
                var waitUntil = DateTime.Now.AddSeconds(1);
                while (waitUntil >= DateTime.Now) { }
                outputData = CreateOutputOscilloData(filePath);
            }
            if (outputData.MeasurementIODataList == null)
            {
                return;
            }
            if (outputData.MeasurementIODataList.Count == 0)
            {
                var waitUntil = DateTime.Now.AddSeconds(1);
                while (waitUntil >= DateTime.Now) { }
                outputData = CreateOutputOscilloData(filePath);
            }
            // Write errors are ignored, so a failed auto-save leaves no message.
            try
            {
                service.WriteOscilloDataFile(outputData);
            }
            catch
            {
            }
        }
        /// <summary>
        /// StartTime is set only when measured samples exist, because CalculateStartTime counts
        /// back from recievedDataSize_.
        /// </summary>
        private OutputOscilloData CreateOutputOscilloData(string filePath)
        {
            var outputData = new OutputOscilloData();
            outputData.FilePath = filePath;
            outputData.OscData = CreateOscPosTestData();
            outputData.MeasurementDataList = CreateMeasuredDataList();
            outputData.MeasurementIODataList = CreateMeasuredIODataList();
            if (measuredDataList_ != null && 0 < measuredDataList_.Count)
            {
                outputData.StartTime = CalculateStartTime();
            }
            return outputData;
        }
        private List<MeasurementData> CreateMeasuredDataList()
        {
            if (measuredDataList_ != null)
            {
                return measuredDataList_;
            }
            return null;
        }
        private List<MeasurementIOData> CreateMeasuredIODataList()
        {
            if (measuredIODataList_ != null)
            {
                return measuredIODataList_;
            }
            return null;
        }
        /// <summary>
        /// Places the last received sample at time 0. A resolution value of 250 gives an interval
        /// of 0.25, so 1001 received samples start at -(1000 × 0.25) = -250.
        /// </summary>
        private double CalculateStartTime()
        {
            double interval = Measurement.DataResolution.Value / 1000.0;
            return -(recievedDataSize_ - 1) * interval;
        }
        /// <summary>
        /// Combines the condition, the channel lists, the device snapshot and the status lists
        /// captured at run start or stop into one file payload. The time scale indexes are fixed at
        /// 0.
        /// </summary>
        private OscTestData CreateOscPosTestData()
        {
            return new OscTestData
            {
                Software = CreateOutputSoftware(),
                Condition = CreateOutputCondition(),
                TimeScaleIndex = 0,
                TimeScaleInitIndex = 0,
                Channels = CreateOutputChannelList(),
                IOChannels = CreateOutputIOChannelList(),
                MeasurementResult = CreateOutputMeasurementResult(),
                DrawingOrders = CreateOutputDrawingOrder(),
                Device = CreateOutputDevice(),
                CursorInfosSpecified = true,
                StatusInfoList = statusInfoList_,
                DeviceStatusList = deviceStatusList_,
                AlarmStatusList = alarmStatusList_,
                WarningStatusList = warningStatusList_,
                NotificationStatusList = notificationStatusList_,
                EncoderStatusList = encoderStatusList_,
                MotorStatusList = motorStatusList_,
            };
        }
        /// <summary>
        /// MotorType is written as 0. DriverType joins a fixed prefix with the driver
        /// classification key, and speed and torque come from condition_.
        /// </summary>
        private MeasurementResult CreateOutputMeasurementResult()
        {
            var result = new MeasurementResult { DataResolution = Measurement.DataResolution.Value };
            var unitProvider = condition_.UnitProvider;
            result.UnitIndex = unitProvider.CaptionValue;
            result.PrecisionIndex = unitProvider.PrecisionValue;
            result.MotorType = 0;
            var driverClassification = GlobalVariableSet.Instance.GetStringValue(GlobalVariableSet.GlobalKeys.DriverClassificationKey);
            // The classification key comes from the global settings, not from the device.
            result.DriverType = string.Format("VPV{0}", driverClassification);
            result.MaxSpeed = condition_.MaxSpeed;
            result.RatedTorque = condition_.RatedTorque;
            return result;
        }
        /// <summary>
        /// Records the entry assembly's version, while Write_Xmlfile records the executing
        /// assembly's version.
        /// </summary>
        private Software CreateOutputSoftware()
        {
            var software = new Software();
            var assembly = Assembly.GetEntryAssembly();
            software.Version = assembly.GetName().Version.ToString();
            return software;
        }
        /// <summary>
        /// Cursor colors, time scale and scroll are fixed. Resolution and measurement time come
        /// from the current Measurement settings.
        /// </summary>
        private ZalroRo.Service.IOData.OscTest.MeasurementCondition CreateOutputCondition()
        {
            return new ZalroRo.Service.IOData.OscTest.MeasurementCondition
            {
                CursorAColor = "#FF008000",
                CursorBColor = "#FF00FFFF",
                DataResolution = Measurement.DataResolution.Value,
                MeasurementTime = Measurement.MeasurementTime.Value,
                TimeScale = 20,
                ScrollValue = 0,
                ScrollValueSpecified = true,
            };
        }
        /// <summary>
        /// Channel i takes colors[i], so the four colors cover channel indexes 0..3. The initial
        /// offset and scale indexes come from the matching OscData channel graph.
        /// </summary>
        private List<Channel> CreateOutputChannelList()
        {
            var list = new List<Channel>();
            var settingChannels = OscData.ChannelList.ValueList;
            string[] colors = { "#FF000000", "#FFFF0000", "#FF008000", "#FF0000FF" };
            for (int i = 0; i < ChannelList.Count; i++)
            {
                var channel = ChannelList[i].ToOutputData();
                channel.LineColor = colors[i];
                var graph = settingChannels[i].Graph;
                channel.OffsetInitIndex = graph.OffsetList.InitIndex;
                channel.ScaleInitIndex = graph.ScaleList.InitIndex;
                channel.ScrollValue = 0;
                channel.ScrollValueSpecified = true;
                list.Add(channel);
            }
            return list;
        }
        /// <summary>
        /// One IOChannel per entry of channel 3's selectedIndexCh, numbered from 1 and targeting
        /// that entry's item number.
        /// </summary>
        private List<IOChannel> CreateOutputIOChannelList()
        {
            var list = new List<IOChannel>();
            for (int i = 0; i < ChannelList[3].selectedIndexCh.Length; i++)
            {
                var ioChannel = new IOChannel();
                ioChannel.MeasuringTargetItemNo = ChannelList[3].selectedIndexCh[i];
                ioChannel.No = i + 1;
                list.Add(ioChannel);
            }
            return list;
        }
        /// <summary>
        /// Four fixed drawing orders captioned CH1..CH4 and numbered 0..3.
        /// </summary>
        private List<DrawingOrder> CreateOutputDrawingOrder()
        {
            var list = new List<DrawingOrder>();
            for (int i = 0; i < 4; i++)
            {
                var order = new DrawingOrder();
                order.No = i;
                order.Caption = "CH" + (i + 1).ToString();
                list.Add(order);
            }
            return list;
        }
        /// <summary>
        /// Snapshot of the global driver and motor settings, the adjusted motor number and
        /// parameter values read through fixed parameter keys.
        /// </summary>
        private Device CreateOutputDevice()
        {
            var global = GlobalVariableSet.Instance;
            var device = new Device
            {
                DriverSeriesKey = global.GetStringValue(GlobalVariableSet.GlobalKeys.DriverSeriesKey),
                DriverSubSeriesKey = global.GetStringValue(GlobalVariableSet.GlobalKeys.DriverSubSeriesKey),
                DriverClassificationKey = global.GetStringValue(GlobalVariableSet.GlobalKeys.DriverClassificationKey),
                Version = global.GetStringValue(GlobalVariableSet.GlobalKeys.DriverVersion),
                Capacity = global.GetStringValue(GlobalVariableSet.GlobalKeys.Capacity),
                InputPowerCaption = global.GetStringValue(GlobalVariableSet.GlobalKeys.InputPowerCaption),
                MainPowerTypeKey = global.GetStringValue(GlobalVariableSet.GlobalKeys.MainPowerTypeKey),
                MotorNo = GetMotorNo(),
                MotorClassificationKey = global.GetStringValue(GlobalVariableSet.GlobalKeys.MotorClassificationKey),
                SjNo = global.GetStringValue(GlobalVariableSet.GlobalKeys.SjNo),
                MotorType = global.GetStringValue(GlobalVariableSet.GlobalKeys.MotorType),
            };
            // Each parameter value is read from the global parameter store and is not re-read from
            // the device.
            var parameters = global.ParameterValuesInstance;
            device.EncoderNo = parameters.GetValue(GlobalVariableSet.ParameterValues.ParameterKeys.P001);
            device.EncoderResolution = parameters.GetValue(GlobalVariableSet.ParameterValues.ParameterKeys.P061);
            device.EncoderInputDirection = parameters.GetValue(GlobalVariableSet.ParameterValues.ParameterKeys.P066);
            device.ScaleResolution = parameters.GetValue(GlobalVariableSet.ParameterValues.ParameterKeys.P062);
            device.ScalePitch = parameters.GetValue(GlobalVariableSet.ParameterValues.ParameterKeys.P063);
            device.PulsePerScalePitch = parameters.GetValue(GlobalVariableSet.ParameterValues.ParameterKeys.P064);
            device.ScaleSetRadius = parameters.GetValue(GlobalVariableSet.ParameterValues.ParameterKeys.P065);
            device.MaxSpeed = parameters.GetValue(GlobalVariableSet.ParameterValues.ParameterKeys.P013);
            device.MagneticPoleSensor = parameters.GetValue(GlobalVariableSet.ParameterValues.ParameterKeys.P002);
            device.MagneticPoleSensorOffset = parameters.GetValue(GlobalVariableSet.ParameterValues.ParameterKeys.P069);
            return device;
        }
        /// <summary>
        /// When IsSpecialMotor is "1", the stored motor number is replaced with a fixed number.
        /// </summary>
        private string GetMotorNo()
        {
            var global = GlobalVariableSet.Instance;
            var motorNo = global.GetStringValue(GlobalVariableSet.GlobalKeys.MotorNo);
            if ("1" == global.GetStringValue(GlobalVariableSet.GlobalKeys.IsSpecialMotor))
            {
                motorNo = "19999";
            }
            return motorNo;
        }
        #endregion
        #region OneTimeお披露目
        /// <summary>
        /// ButtonOneTime押下時に実行する命令を保持するオブジェクトを取得する
        /// </summary>
        public ICommand ButtonOneTimeCommand
        {
            get
            {
                if (ButtonOneTimeCommand_ == null)
                {
                    ButtonOneTimeCommand_ = new DelegateCommand(OneTimeDraw);
                }
                return ButtonOneTimeCommand_;
            }
        }
        private DelegateCommand ButtonOneTimeCommand_ = null;
        /// <summary>
        /// 評価回数リストの作成
        /// </summary>
        private void MakeOnetimedrawList()
        {
            // cyclecount is the number of rows per evaluation, fixed at run start or file load.
            // Integer division drops an incomplete last block, so 21 rows with cyclecount 2 give
            // 10 entries, "1".."10"; the ++i inside Add both advances the loop and makes the
            // labels one-based.
            int evcount = AllDatalist.Count / cyclecount;
            List<string> list = new List<string>();
            for (int i = 0; i < evcount;)
            {
                list.Add((++i).ToString());
            }

            // Reset so OneTimeDraw starts at the first block.
            Evaluationitem = list.ToArray();
            EvaluationIndex = 0;
        }
        /// <summary>
        /// onetimeのリスト出力命令
        /// </summary>
        private void OneTimeDraw()
        {
            // Rebuilds the table as cyclecount rows named 001, 002 … and an "Ave." row, then fills
            // them from block EvaluationIndex. Columns are time (F4), chattering count (F0),
            // torque min~max (F1) and load (F2). Any exception, such as an index past the end of
            // AllDatalist, leaves the table partly filled and is ignored.
            try
            {
                int num = cyclecount;

                CheckPositionList.Clear();
                for (int i = 0; i < num; i++)
                {
                    CheckPositiondataset row = new CheckPositiondataset();
                    row.name = (i + 1).ToString("D3");
                    row.values[0] = "---";
                    row.values[1] = "---";
                    row.values[2] = "---";
                    row.values[3] = "---";
                    CheckPositionList_.Add(row);
                }
                CheckPositiondataset averageRow = new CheckPositiondataset();
                averageRow.name = "Ave.";
                averageRow.values[0] = "---";
                averageRow.values[1] = "---";
                averageRow.values[2] = "---";
                averageRow.values[3] = "---";
                CheckPositionList_.Add(averageRow);

                for (int i = 0; i < num; i++)
                {
                    // With cyclecount 2 and EvaluationIndex 3, the two rows read AllDatalist[6]
                    // and AllDatalist[7].
                    CheckPositionList_[i].values[0] = AllDatalist[EvaluationIndex * num + i][0].ToString(FORMAT_F4);
                    CheckPositionList_[i].values[1] = AllDatalist[EvaluationIndex * num + i][3].ToString(FORMAT_F0);
                    CheckPositionList_[i].values[2] = AllDatalist[EvaluationIndex * num + i][1].ToString(FORMAT_F1) + MARKSWUNGDASH + AllDatalist[EvaluationIndex * num + i][2].ToString(FORMAT_F1);
                    CheckPositionList_[i].values[3] = AllDatalist[EvaluationIndex * num + i][4].ToString(FORMAT_F2);
                }

                double avetime = 0;
                double avemax = 0;
                double avemin = 0;
                double avewar = 0;
                double aveload = 0;
                for (int i = 0; i < num; i++)
                {
                    avetime += AllDatalist[EvaluationIndex * num + i][0];
                    avewar += AllDatalist[EvaluationIndex * num + i][3];
                    avemin += AllDatalist[EvaluationIndex * num + i][1];
                    avemax += AllDatalist[EvaluationIndex * num + i][2];
                    aveload += AllDatalist[EvaluationIndex * num + i][4];
                }
                // The Ave. row is the mean over the block, so with cyclecount 2, times 10.0 and
                // 12.0 give "11.0000". The chattering mean gets three decimals.
                CheckPositionList_[CheckPositionList_.Count - 1].values[0] = (avetime / num).ToString(FORMAT_F4);
                CheckPositionList_[CheckPositionList_.Count - 1].values[1] = (avewar / num).ToString(FORMAT_F3);
                CheckPositionList_[CheckPositionList_.Count - 1].values[2] = (avemin / num).ToString(FORMAT_F1) + MARKSWUNGDASH + (avemax / num).ToString(FORMAT_F1);
                CheckPositionList_[CheckPositionList_.Count - 1].values[3] = (aveload / num).ToString(FORMAT_F2);

                UpdateList();
            }
            catch
            {

            }
        }
        #endregion
        #region Averageお披露目
        /// <summary>
        /// ButtonAverage押下時に実行する命令を保持するICommandオブジェクトを取得する
        /// </summary>
        public ICommand ButtonAverageCommand
        {
            get
            {

                if (ButtonAverageCommand_ == null)
                {
                    ButtonAverageCommand_ = new DelegateCommand(AverageDraw);
                }
                return ButtonAverageCommand_;
            }
        }
        private DelegateCommand ButtonAverageCommand_ = null;
        /// <summary>
        /// averageのリスト出力命令
        /// </summary>
        private void AverageDraw()
        {
            // For each position within a block, averages across the complete blocks. evcount
            // counts complete blocks, and the j loop below stops before a partial one, so the sums
            // and the divisor cover the same rows.
            try
            {
                int num = cyclecount;

                int evcount = AllDatalist.Count / num;
                CheckPositionList.Clear();
                for (int i = 0; i < num; i++)
                {
                    CheckPositiondataset row = new CheckPositiondataset();
                    row.name = (i + 1).ToString("D3");
                    row.values[0] = "---";
                    row.values[1] = "---";
                    row.values[2] = "---";
                    row.values[3] = "---";
                    row.values[4] = "---";
                    CheckPositionList_.Add(row);
                }
                CheckPositiondataset averageRow = new CheckPositiondataset();
                averageRow.name = "Ave.";
                averageRow.values[0] = "---";
                averageRow.values[1] = "---";
                averageRow.values[2] = "---";
                averageRow.values[3] = "---";
                averageRow.values[4] = "---";
                CheckPositionList_.Add(averageRow);

                double[] avetime = new double[num];
                double[] avemax = new double[num];
                double[] avemin = new double[num];
                double[] avewar = new double[num];
                double[] aveload = new double[num];

                // j moves one block at a time. With 20 rows and cyclecount 2 it visits j = 0, 2,
                // …, 18 and adds row j + i into position i.
                for (int j = 0; j + num <= AllDatalist.Count; j += num)
                {
                    for (int i = 0; i < num; i++)
                    {
                        avetime[i] += AllDatalist[i + j][0];
                        avemax[i] += AllDatalist[i + j][2];
                        avemin[i] += AllDatalist[i + j][1];
                        avewar[i] += AllDatalist[i + j][3];
                        aveload[i] += AllDatalist[i + j][4];
                    }
                }

                for (int i = 0; i < num; i++)
                {
                    // Mean per position is the sum over evcount blocks divided by evcount.
                    // Chattering gets one decimal because this mean can be fractional.
                    CheckPositionList_[i].values[0] = (avetime[i] / evcount).ToString(FORMAT_F4);
                    CheckPositionList_[i].values[1] = (avewar[i] / evcount).ToString(FORMAT_F1);
                    CheckPositionList_[i].values[2] = (avemin[i] / evcount).ToString(FORMAT_F1) + MARKSWUNGDASH + (avemax[i] / evcount).ToString(FORMAT_F1);
                    CheckPositionList_[i].values[3] = (aveload[i] / evcount).ToString(FORMAT_F2);
                }
                double avetimeave = 0;
                double avemaxave = 0;
                double aveminave = 0;
                double avewarave = 0;
                double aveloadave = 0;
                for (int i = 0; i < num; i++)
                {
                    avetimeave += avetime[i];
                    avewarave += avewar[i];
                    aveminave += avemin[i];
                    avemaxave += avemax[i];
                    aveloadave += aveload[i];
                }
                // The Ave. row divides the total of all position sums by evcount and then by num,
                // giving the mean of every counted row.
                CheckPositionList_[CheckPositionList_.Count - 1].values[0] = (avetimeave / evcount / num).ToString(FORMAT_F4);
                CheckPositionList_[CheckPositionList_.Count - 1].values[1] = (avewarave / evcount / num).ToString(FORMAT_F3);
                CheckPositionList_[CheckPositionList_.Count - 1].values[2] = (aveminave / evcount / num).ToString(FORMAT_F1) + MARKSWUNGDASH + (avemaxave / evcount / num).ToString(FORMAT_F1);
                CheckPositionList_[CheckPositionList_.Count - 1].values[3] = (aveloadave / evcount / num).ToString(FORMAT_F2);

                UpdateList();
            }
            catch
            {

            }
        }
        #endregion
        #region MinMaxお披露目
        /// <summary>
        /// ButtonMinMax押下時に実行する命令を保持するICommandオブジェクトを取得する
        /// </summary>
        public ICommand ButtonMinMaxCommand
        {
            get
            {
                if (ButtonMinMaxCommand_ == null)
                {
                    ButtonMinMaxCommand_ = new DelegateCommand(MinMaxDraw);
                }
                return ButtonMinMaxCommand_;
            }
        }
        private DelegateCommand ButtonMinMaxCommand_ = null;
        /// <summary>
        /// MinMaxのリスト出力
        /// </summary>

        private void MinMaxDraw()
        {
            // For each position in a block, shows the min~max range across the complete blocks. No
            // Ave. row is added.
            try
            {
                int num = cyclecount;

                int evcount = AllDatalist.Count / num;
                CheckPositionList.Clear();
                for (int i = 0; i < num; i++)
                {
                    CheckPositiondataset row = new CheckPositiondataset();
                    row.name = (i + 1).ToString("D3");
                    row.values[0] = "---";
                    row.values[1] = "---";
                    row.values[2] = "---";
                    row.values[3] = "---";
                    CheckPositionList_.Add(row);
                }

                // Each max accumulator starts at double.MinValue and each min at double.MaxValue,
                // so the first row sets both ends.
                double[] maxtimemax = new double[num];
                double[] mintimemax = new double[num];
                double[] maxtrqmax = new double[num];
                double[] mintrqmax = new double[num];
                double[] maxtimemin = new double[num];
                double[] mintimemin = new double[num];

                double[] maxwartime = new double[num];
                double[] minwartime = new double[num];
                double[] maxload = new double[num];
                double[] minload = new double[num];
                for (int j = 0; j < num; j++)
                {
                    maxtimemax[j] = double.MinValue;
                    mintimemax[j] = double.MaxValue;
                    maxtrqmax[j] = double.MinValue;
                    mintrqmax[j] = double.MaxValue;
                    maxtimemin[j] = double.MinValue;
                    mintimemin[j] = double.MaxValue;

                    maxwartime[j] = double.MinValue;
                    minwartime[j] = double.MaxValue;
                    maxload[j] = double.MinValue;
                    minload[j] = double.MaxValue;
                }

                for (int j = 0; j + num <= AllDatalist.Count; j += num)
                {
                    for (int i = 0; i < num; i++)
                    {
                        if (maxtimemax[i] < AllDatalist[i + j][0]) maxtimemax[i] = AllDatalist[i + j][0];
                        if (mintimemax[i] > AllDatalist[i + j][0]) mintimemax[i] = AllDatalist[i + j][0];
                        if (maxtrqmax[i] < AllDatalist[i + j][2]) maxtrqmax[i] = AllDatalist[i + j][2];
                        if (mintrqmax[i] > AllDatalist[i + j][2]) mintrqmax[i] = AllDatalist[i + j][2];
                        if (maxtimemin[i] < AllDatalist[i + j][1]) maxtimemin[i] = AllDatalist[i + j][1];
                        if (mintimemin[i] > AllDatalist[i + j][1]) mintimemin[i] = AllDatalist[i + j][1];

                        if (maxwartime[i] < AllDatalist[i + j][3]) maxwartime[i] = AllDatalist[i + j][3];
                        if (minwartime[i] > AllDatalist[i + j][3]) minwartime[i] = AllDatalist[i + j][3];
                        if (maxload[i] < AllDatalist[i + j][4]) maxload[i] = AllDatalist[i + j][4];
                        if (minload[i] > AllDatalist[i + j][4]) minload[i] = AllDatalist[i + j][4];
                    }
                }

                for (int i = 0; i < num; i++)
                {
                    CheckPositionList_[i].values[0] = mintimemax[i].ToString(FORMAT_F4) + MARKSWUNGDASH + maxtimemax[i].ToString(FORMAT_F4);
                    CheckPositionList_[i].values[1] = minwartime[i].ToString(FORMAT_F0) + MARKSWUNGDASH + maxwartime[i].ToString(FORMAT_F0);
                    // The torque column runs from the smallest recorded minimum (index 1) to the
                    // largest recorded maximum (index 2).
                    CheckPositionList_[i].values[2] = mintimemin[i].ToString(FORMAT_F1) + MARKSWUNGDASH + maxtrqmax[i].ToString(FORMAT_F1);
                    CheckPositionList_[i].values[3] = minload[i].ToString(FORMAT_F2) + MARKSWUNGDASH + maxload[i].ToString(FORMAT_F2);
                }

                UpdateList();
            }
            catch
            {

            }
        }
        #endregion
        #region LostFocus
        /// <summary>
        /// StartPosition文字列チェック
        /// </summary>
        public ICommand LostFocusStartPositionCommand
        {
            get
            {
                if (LostFocusStartPositionCommand_ == null)
                {
                    LostFocusStartPositionCommand_ = new DelegateCommand(LostFocusStartPosition);
                }
                return LostFocusStartPositionCommand_;
            }
        }
        private DelegateCommand LostFocusStartPositionCommand_ = null;
        /// <summary>
        /// StartMoveSpeed ofLostFocusイベント
        /// </summary>
        public ICommand LostFocusStartMoveSpeedCommand
        {
            get
            {
                if (LostFocusStartMoveSpeedCommand_ == null)
                {
                    LostFocusStartMoveSpeedCommand_ = new DelegateCommand(LostFocusStartMoveSpeed);
                }
                return LostFocusStartMoveSpeedCommand_;
            }
        }
        private DelegateCommand LostFocusStartMoveSpeedCommand_ = null;
        /// <summary>
        /// MoveValue ofLostFocusイベント
        /// </summary>
        public ICommand LostFocusMoveValueCommand
        {
            get
            {
                if (LostFocusMoveValueCommand_ == null)
                {
                    LostFocusMoveValueCommand_ = new DelegateCommand(LostFocusMoveValue);
                }
                return LostFocusMoveValueCommand_;
            }
        }
        private DelegateCommand LostFocusMoveValueCommand_ = null;
        /// <summary>
        /// SpeedValue ofLostFocusイベント
        /// </summary>
        public ICommand LostFocusSpeedValueCommand
        {
            get
            {
                if (LostFocusSpeedValueCommand_ == null)
                {
                    LostFocusSpeedValueCommand_ = new DelegateCommand(LostFocusSpeedValue);
                }
                return LostFocusSpeedValueCommand_;
            }
        }
        private DelegateCommand LostFocusSpeedValueCommand_ = null;
        /// <summary>
        /// Stoptime ofLostFocusイベント
        /// </summary>
        public ICommand LostFocusStoptimeCommand
        {
            get
            {
                if (LostFocusStoptimeCommand_ == null)
                {
                    LostFocusStoptimeCommand_ = new DelegateCommand(LostFocusStoptime);
                }
                return LostFocusStoptimeCommand_;
            }
        }
        private DelegateCommand LostFocusStoptimeCommand_ = null;
        /// <summary>
        /// Acctime ofLostFocusイベント
        /// </summary>
        public ICommand LostFocusAcctimeCommand
        {
            get
            {
                if (LostFocusAcctimeCommand_ == null)
                {
                    LostFocusAcctimeCommand_ = new DelegateCommand(LostFocusAcctime);
                }
                return LostFocusAcctimeCommand_;
            }
        }
        private DelegateCommand LostFocusAcctimeCommand_ = null;
        /// <summary>
        /// Dectime ofLostFocusイベント
        /// </summary>
        public ICommand LostFocusDectimeCommand
        {
            get
            {
                if (LostFocusDectimeCommand_ == null)
                {
                    LostFocusDectimeCommand_ = new DelegateCommand(LostFocusDectime);
                }
                return LostFocusDectimeCommand_;
            }
        }
        private DelegateCommand LostFocusDectimeCommand_ = null;
        /// <summary>
        /// StimeOne ofLostFocusイベント
        /// </summary>
        public ICommand LostFocusStimeOneCommand
        {
            get
            {
                if (LostFocusStimeOneCommand_ == null)
                {
                    LostFocusStimeOneCommand_ = new DelegateCommand(LostFocusStimeOne);
                }
                return LostFocusStimeOneCommand_;
            }
        }
        private DelegateCommand LostFocusStimeOneCommand_ = null;
        /// <summary>
        /// StimeTwo ofLostFocusイベント
        /// </summary>
        public ICommand LostFocusStimeTwoCommand
        {
            get
            {
                if (LostFocusStimeTwoCommand_ == null)
                {
                    LostFocusStimeTwoCommand_ = new DelegateCommand(LostFocusStimeTwo);
                }
                return LostFocusStimeTwoCommand_;
            }
        }
        private DelegateCommand LostFocusStimeTwoCommand_ = null;
        /// <summary>
        /// PE1Range ofLostFocusイベント
        /// </summary>
        public ICommand LostFocusPE1RangeCommand
        {
            get
            {
                if (LostFocusPE1RangeCommand_ == null)
                {
                    LostFocusPE1RangeCommand_ = new DelegateCommand(LostFocusPE1Range);
                }
                return LostFocusPE1RangeCommand_;
            }
        }
        private DelegateCommand LostFocusPE1RangeCommand_ = null;
        /// <summary>
        /// PNR1Range ofLostFocusイベント
        /// </summary>
        public ICommand LostFocusPNR1RangeCommand
        {
            get
            {
                if (LostFocusPNR1RangeCommand_ == null)
                {
                    LostFocusPNR1RangeCommand_ = new DelegateCommand(LostFocusPNR1Range);
                }
                return LostFocusPNR1RangeCommand_;
            }
        }
        private DelegateCommand LostFocusPNR1RangeCommand_ = null;
        /// <summary>
        /// CheckNum ofLostFocusイベント
        /// </summary>
        public ICommand LostFocusCheckNumCommand
        {
            get
            {
                if (LostFocusCheckNumCommand_ == null)
                {
                    LostFocusCheckNumCommand_ = new DelegateCommand(LostFocusCheckNum);
                }
                return LostFocusCheckNumCommand_;
            }
        }
        private DelegateCommand LostFocusCheckNumCommand_ = null;
        /// <summary>
        /// CheckCount ofLostFocusイベント
        /// </summary>
        public ICommand LostFocusCheckCountCommand
        {
            get
            {
                if (LostFocusCheckCountCommand_ == null)
                {
                    LostFocusCheckCountCommand_ = new DelegateCommand(LostFocusCheckCount);
                }
                return LostFocusCheckCountCommand_;
            }
        }
        private DelegateCommand LostFocusCheckCountCommand_ = null;

        /// <summary>
        /// Each LostFocus handler checks the text against the same range as its setter. On failure
        /// it restores the clamped fallback from the matching pre field; otherwise it rewrites the
        /// number in canonical form, so "007" becomes "7".
        /// </summary>
        private void LostFocusStartPosition()
        {
            int val;
            // Only the int range applies here. "12.0" fails int.TryParse and is replaced by the
            // previous valid entry, because the setter's long.TryParse rejected it too and left
            // preStartPosition unchanged.
            if (!int.TryParse(StartPosition, out val))
            {
                StartPosition = preStartPosition;
                return;
            }
            var text = val.ToString(FORMAT_F0);
            if (StartPosition != text)
            {
                StartPosition = text;
            }
        }
        private void LostFocusStartMoveSpeed()
        {
            int val;
            // 2000000001 passes int.TryParse but fails the range check, so the text becomes
            // preStartMoveSpeed, which the setter had already clamped to "2000000000".
            if (!int.TryParse(StartMoveSpeed, out val) || val < MinZero || val > SpeedMax)
            {
                StartMoveSpeed = preStartMoveSpeed;
                return;
            }
            var text = val.ToString(FORMAT_F0);
            if (StartMoveSpeed != text)
            {
                StartMoveSpeed = text;
            }
        }
        private void LostFocusMoveValue()
        {
            int val;
            // Only a lower bound is checked. Values above int.MaxValue fail int.TryParse and fall
            // back to the setter's clamped "2147483647".
            if (!int.TryParse(MoveValue, out val) || val < MinZero)
            {
                MoveValue = preMoveValue;
                return;
            }
            var text = val.ToString(FORMAT_F0);
            if (MoveValue != text)
            {
                MoveValue = text;
            }
        }
        private void LostFocusSpeedValue()
        {
            int val;
            if (!int.TryParse(SpeedValue, out val) || val < MinZero || val > SpeedMax)
            {
                SpeedValue = preSpeedValue;
                return;
            }
            var text = val.ToString(FORMAT_F0);
            if (SpeedValue != text)
            {
                SpeedValue = text;
            }
        }
        private void LostFocusStoptime()
        {
            double val;
            // Rewrites the time with F3, so "1.5" becomes "1.500", the form StartPostionTestStart
            // needs when it removes the point.
            if (!double.TryParse(Stoptime, out val) || val < MinZero || val > MaxStopTime)
            {
                Stoptime = preStoptime;
                return;
            }
            var text = val.ToString(FORMAT_F3);
            if (Stoptime != text)
            {
                Stoptime = text;
            }
        }
        private void LostFocusAcctime()
        {
            double val;
            // F1 keeps exactly one decimal, so removing the point later yields tenths, as with
            // Dectime and both S-curve times.
            if (!double.TryParse(Acctime, out val) || val < MinZero || val > MaxAccDecTime)
            {
                Acctime = preAcctime;
                return;
            }
            var text = val.ToString(FORMAT_F1);
            if (Acctime != text)
            {
                Acctime = text;
            }
        }
        private void LostFocusDectime()
        {
            double val;
            if (!double.TryParse(Dectime, out val) || val < MinZero || val > MaxAccDecTime)
            {
                Dectime = preDectime;
                return;
            }
            var text = val.ToString(FORMAT_F1);
            if (Dectime != text)
            {
                Dectime = text;
            }
        }
        private void LostFocusStimeOne()
        {
            double val;
            if (!double.TryParse(StimeOne, out val) || val < MinZero || val > MaxSshapeTime)
            {
                StimeOne = preStimeOne;
                return;
            }
            var text = val.ToString(FORMAT_F1);
            if (StimeOne != text)
            {
                StimeOne = text;
            }
        }
        private void LostFocusStimeTwo()
        {
            double val;
            if (!double.TryParse(StimeTwo, out val) || val < MinZero || val > MaxSshapeTime)
            {
                StimeTwo = preStimeTwo;
                return;
            }
            var text = val.ToString(FORMAT_F1);
            if (StimeTwo != text)
            {
                StimeTwo = text;
            }
        }
        private void LostFocusPE1Range()
        {
            double val;
            // Parsed as double but rewritten with F0, so "1234.6" becomes "1235".
            // StartPostionTestStart then reads it with int.Parse.
            if (!double.TryParse(PE1Range, out val) || val < MinZero || val > 99999999)
            {
                PE1Range = prePE1Range;
                return;
            }
            var text = val.ToString(FORMAT_F0);
            if (PE1Range != text)
            {
                PE1Range = text;
            }
        }
        private void LostFocusPNR1Range()
        {
            double val;
            if (!double.TryParse(PNR1Range, out val) || val < MinZero || val > Int32.MaxValue)
            {
                PNR1Range = prePNR1Range;
                return;
            }
            var text = val.ToString(FORMAT_F0);
            if (PNR1Range != text)
            {
                PNR1Range = text;
            }
        }
        private void LostFocusCheckNum()
        {
            int val;
            // Typing "0" makes the setter store "1" in preCheckNum, so this handler rejects 0 and
            // shows "1".
            if (!int.TryParse(CheckNum, out val) || val < MinOne || val > MaxCheckNum)
            {
                CheckNum = preCheckNum;
                return;
            }
            var text = val.ToString(FORMAT_F0);
            if (CheckNum != text)
            {
                CheckNum = text;
            }
        }
        private void LostFocusCheckCount()
        {
            int val;
            if (!int.TryParse(CheckCount, out val) || val < MinOne || val > MaxCheckCount)
            {
                CheckCount = preCheckCount;
                return;
            }
            var text = val.ToString(FORMAT_F0);
            if (CheckCount != text)
            {
                CheckCount = text;
            }
        }
        #endregion
        #endregion
        #region commonfuncitons
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="dropfile">外部から渡される設定ファイル</param>
        public ObdeLorCheckPositionViewModel(string dropfile = "")
        {
            // Reads the saved settings from the device only when dropfile is empty. Otherwise the
            // fields keep their initializers, and CheckNum, CheckCount and the unit captions are
            // still set below.
            usb = Usb.GetUsbObjet();
            CheckPositionList_ = new ObservableCollection<CheckPositiondataset>();
            // The three choice lists are '|' separated language texts. The position of an item in
            // each list is the value packed into the device setting.
            var tmp = LanguageXmlSettings.getValue("WizardSEL_Select");
            SELSelectitem = tmp.Split('|');
            tmp = LanguageXmlSettings.getValue("parameter.A_DISC_candidate_P604.1");
            StartPositem = tmp.Split('|');
            tmp = LanguageXmlSettings.getValue("parameter.A_DISC_candidate_P604.2");
            Directionitem = tmp.Split('|');
            // Factory mode shows the chattering column without the magicount sequence.
            if (SoftManage.FactoryMode)
            {
                ChatteringVisibility = Visibility.Visible;
            }
            //レジストリから通常立ち上げ。ファイルからなら飛ばす。
            if (dropfile == "")
            {
                // One long packs several settings in decimal digits. For 1234211: (val % 1000) /
                // 100 = 2 gives SELSelectIndex, val % 10 = 1 gives StartPosIndex, (val % 100) / 10
                // = 1 gives DirectionIndex, and Stoptime is 1234 / 1000.0 = "1.234".
                // StartPostionTestStart writes the same layout.
                int val = usb.ReadLongData(Usb.DeviceTypes.R, 6208, Usb.AccessModeCheck.READ);
                SELSelectIndex = (val % 1000) / 100;
                StartPosIndex = val % 10;
                DirectionIndex = (val % 100) / 10;
                StartPosition = usb.ReadLongData(Usb.DeviceTypes.R, 6210, Usb.AccessModeCheck.READ).ToString();
                StartMoveSpeed = usb.ReadLongData(Usb.DeviceTypes.R, 6216, Usb.AccessModeCheck.READ).ToString();
                MoveValue = usb.ReadLongData(Usb.DeviceTypes.R, 6212, Usb.AccessModeCheck.READ).ToString();
                SpeedValue = usb.ReadLongData(Usb.DeviceTypes.R, 6214, Usb.AccessModeCheck.READ).ToString();
                Stoptime = (val / 1000 / 1000.0).ToString(FORMAT_F3);
                // Times are stored in tenths, so a stored 125 shows as "12.5".
                Acctime = ((double)usb.ReadLongData(Usb.DeviceTypes.R, 6218, Usb.AccessModeCheck.READ) / 10).ToString(FORMAT_F1);
                Dectime = ((double)usb.ReadLongData(Usb.DeviceTypes.R, 6220, Usb.AccessModeCheck.READ) / 10).ToString(FORMAT_F1);
                StimeOne = ((double)usb.ReadLongData(Usb.DeviceTypes.R, 5360, Usb.AccessModeCheck.READ) / 10).ToString(FORMAT_F1);
                StimeTwo = ((double)usb.ReadLongData(Usb.DeviceTypes.R, 5358, Usb.AccessModeCheck.READ) / 10).ToString(FORMAT_F1);
                PE1Range = usb.ReadLongData(Usb.DeviceTypes.R, 6306, Usb.AccessModeCheck.READ).ToString(FORMAT_F0);
                PNR1Range = usb.ReadLongData(Usb.DeviceTypes.R, 6322, Usb.AccessModeCheck.READ).ToString(FORMAT_F0);
            }
            //MotorTypeも切り替える
            MotorType = DeviceSelector.Instance.GetSettingMotorClassificationKey();
            // Stopflag starts at Nothing, so Update_Status reports idle until the first run or
            // stop request sets another mode.
            Stopflag = StopMode.Nothing;
            if (MotorType == "LINER")//リニアなら
            {
                UnitSet("mm");
            }
            else
            {
                UnitSet("deg");
            }
            // CheckNum and CheckCount are set to 2 and 10 on both paths. A later Read_Xmlfile
            // overwrites them from the file.
            CheckNum = "2";
            CheckCount = "10";
            NiEATCHPTitle = TITLE;
        }

        /// <summary>
        /// Sets the position caption and the speed caption with "/s" appended.
        /// </summary>
        private void UnitSet(string unit)
        {
            UnitConvertdegmm = unit;
            UnitConvertdegmmsec = unit + "/s";
        }

        /// <summary>
        /// 初期化処理
        /// </summary>
        protected override void OnInitialize(object parameter)
        {

            // 試運転画面が右クリックの素の起動ならば実効値設定を読み込む
            if ((string)parameter == "")//オープンフォルダからだったら通らない。
            {
                // Device-run path only: loads the oscilloscope settings file and builds condition_
                // with units, maximum speed and rated torque from the service. It then pushes the
                // condition to the service before the timer starts polling.
                string settingFilePath = MakeSettingFilePath();
                OscData = OscilloscopeReader.LoadSettingsFile(settingFilePath);

                condition_ = new MeasurementConditionViewItem();
                condition_.ConnectingDevice = Connection;
                condition_.UnitProvider = ProvideCommonUnit();
                condition_.MaxSpeed = RecieveMaxSpeed();
                condition_.RatedTorque = RecieveRatedTorque();
                condition_.Initialize(OscData);

                int maxspeed = usb.ReadLongData(Usb.DeviceTypes.R, 5026, Usb.AccessModeCheck.READ);
                // Channel 1's display maximum comes from a value read from the device, shown with
                // one decimal.
                condition_.ChannelList[1].MeasuringTarget.DisplayMaxValueText = maxspeed.ToString(FORMAT_F1);
                
                MeasurementCondition initCondition = OscData.Condition;
                InitializeMeasurementCondition(initCondition, condition_);
                
                //タイマーインスタンス生成
                this.timer_ = new DispatcherTimer();
                // TimerHandler runs on the UI thread every 80 ms. This timer drives the periodic
                // status polling and sample processing.
                timer_.Tick += new EventHandler(TimerHandler);
                timer_.Interval = new TimeSpan(0, 0, 0, 0, 80);

                // タイマーを有効にする
                timer_.Start();
            }
            else
            {
                //右クリック以外なのでstartを消す。
                LeftButtonVisibility = Visibility.Collapsed;
                // File path: Start is hidden and the file is loaded. No timer is created, so
                // nothing polls the device on this path.
                if (!Reflectdrop((string)parameter))
                {
                    var errorMessage = LanguageXmlSettings.getValue("commonInputFileTypeErrorMessage");
                    errorMessage = string.Format(errorMessage, (string)parameter);
                    ShowMessage(errorMessage, SOFTWARE_NAME, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    return;
                }
            }
        }
        /// <summary>
        /// タイマーイベント
        /// </summary>
        private void TimerHandler(object sender, EventArgs e)
        {
            // Status is polled on every call. Samples are processed only while buttonselect is 1.
            Update_Status();
            if (buttonselect == 1)
            {
                // Takes the smaller of the two queue counts so the analog and IO lists grow by the
                // same number of samples and stay the same length.
                var dataCount = graphDataQueue_.DataCount;
                if (dataCount > graphIODataQueue_.DataCount)
                {
                    dataCount = graphIODataQueue_.DataCount;
                }
                if (dataCount == 0)                                 // データがない場合は何もしない
                    return;
                try
                {
                    // グラフ描画データリストを更新
                    double[] data;
                    // Exceptions while emptying the queues are ignored, and Checkseq still runs on
                    // whatever was added.
                    for (int i = 0; i < dataCount; i++)
                    {
                        data = graphDataQueue_.Dequeue().ChannelDataList;
                        for (int n = 0; n < data.Length; n++)
                        {
                            MeasuringDataList[n].Add(data[n], false);
                        }

                    }
                    for (int i = 0; i < dataCount; i++)
                    {
                        data = graphIODataQueue_.Dequeue().ChannelDataList;
                        for (int n = 0; n < data.Length; n++)
                        {
                            MeasuringIODataList[n].Add(data[n], false);
                        }
                    }
                }
                catch (Exception)
                {
                }
                // Checkseq consumes the new samples first. Trimming afterwards keeps its positions
                // valid because they are shifted by the same amount.
                Checkseq();

                if (0 < dataCount)
                {
                    int beforecount = MeasuringDataList[0].Count;
                    // TrimOld(1550000) may drop old samples. The change in count is zero or
                    // negative, so trimming 1550100 samples down to 1550000 moves index,
                    // startindex and endindex back by 100.
                    MeasuringDataList.TrimOld(1550000);
                    MeasuringIODataList.TrimOld(1550000);
                    int affetrcount = MeasuringDataList[0].Count;
                    //trimOld後頭の分を引いた分startindexとendindexが移動するので足している。
                    startindex += affetrcount - beforecount;
                    endindex += affetrcount - beforecount;
                    //indexをtrimOldで引いた数分足し去っている間に数が減った分（引いた数showdataで作ったグラフが更新されないので）足して最後まで取り切る。
                    index += affetrcount - beforecount;
                }
                // A disconnect during a run ends sample processing and resets the sequence, and
                // the settings become editable again.
                if(usb.IsOpen == false)
                {
                    buttonselect = -1;
                    Flagreset();
                    MeasurementStatusToOff();
                    SettingEnable = true;
                }
            }
        }
        /// <summary>
        /// switch文で処理する前から判定しても十分な時はここ
        /// </summary>
        private void Update_Status()
        {
            // With the device open, refreshes the unit texts, then either reports an alarm or maps
            // D902 to captions and stop handling. A closed device or any exception falls through
            // to the bottom, which shows USB_CLOSE and restores START and CLOSE.
            try
            {
                if (usb.IsOpen)
                {
                    // The first open after construction or after a disconnect rebuilds condition_
                    // and the conversion factor.
                    if (isPrevUsbOpen_ == false)
                    {
                        Update_Status_PrevUsbClose();
                    }

                    Update_Status_SettingEnable();

                    // エラー状態を調べる
                    var abnormalCaption = AbnormalStopCaption();
                    // A caption other than "" counts as an alarm. The buttons return to idle, and
                    // a running task is stopped and cleaned up the same way as a normal stop.
                    if (abnormalCaption != "")
                    {
                        LeftButton = START;
                        RightButton = CLOSE;
                        StatusText = abnormalCaption;
                        // && binds tighter than ||, so this reads (task running) or (device
                        // closed). IsOpen was true on entry to this branch, so in practice a
                        // running task triggers the cleanup.
                        if (measuringTask_ !=null && measuringTask_.IsRunning || usb.IsOpen == false)
                        {
                            StopMeasuring();       // シミュレーション試運転中止
                            OnMeasuringStopped(null, null);
                            buttonselect = -1;
                            Flagreset();
                            MeasurementStatusToOff();
                            SettingEnable = true;
                        }
                    }
                    else//エラーコードがないときの動作。D902の動作状態で判定。
                    {
                        // The value from D984 is passed into the status captions as their format
                        // argument.
                        var alarm = usb.ReadLongData(Usb.DeviceTypes.D, 984, Usb.AccessModeCheck.READ);
                        int operationMode = usb.ReadLongData(Usb.DeviceTypes.D, 902, Usb.AccessModeCheck.READ);
                        // D902 is ignored while Stopflag is still Nothing, so the view shows idle
                        // until a run or stop request has set a mode.
                        if (Stopflag == StopMode.Nothing)      // 非運転状態時
                            operationMode = 0;

                        switch (operationMode)
                        {
                            // 非運転状態
                            case 0:
                                LeftButton = START;
                                RightButton = CLOSE;
                                StatusText = "";
                                break;
                            // 運転中
                            case 1:
                                // The cycle-stop caption shows while a cycle stop is pending.
                                // Right after the mode changes away from CycleStop, the caption is
                                // left as it was.
                                if (Stopflag == StopMode.CycleStop)
                                {
                                    StatusText = string.Format(CYCLE_RUNNING, alarm);
                                }
                                else if (preStopflag == StopMode.CycleStop)//サボり
                                {
                                }
                                else
                                {
                                    StatusText = string.Format(RUNNING, alarm);
                                }
                                break;

                            // 異常運転状態
                            case 11:
                            // 停止状態
                            case 2:
                                // Modes 2 and 11 both end the run: captions return to idle and a
                                // running task is stopped and cleaned up.
                                LeftButton = START;
                                RightButton = CLOSE;

                                // Stopflag cannot be Nothing here, because Nothing forces mode 0
                                // above.
                                switch (Stopflag)
                                {
                                    case StopMode.DecelerationStop:
                                        StatusText = string.Format(STOP, alarm);
                                        break;
                                    case StopMode.CycleStop:
                                        StatusText = string.Format(CYCLE_STOPPED, alarm);
                                        break;
                                    case StopMode.ForceStop:
                                        StatusText = string.Format(FORCE_STOPPED, alarm);
                                        break;
                                }
                                if (measuringTask_ != null && measuringTask_.IsRunning || usb.IsOpen == false)
                                {
                                    StopMeasuring();       // シミュレーション試運転中止
                                    OnMeasuringStopped(null, null);
                                    buttonselect = -1;
                                    Flagreset();
                                    MeasurementStatusToOff();
                                    SettingEnable = true;
                                }
                                break;
                        }
                    }
                    // isPrevUsbOpen_ becomes true only on this path, after a poll with the device
                    // open completes.
                    isPrevUsbOpen_ = true;
                    return;
                }
                else
                {
                    // Closed device: the status shows USB_CLOSE and the code below resets the
                    // buttons.
                    StatusText = USB_CLOSE;
                }
            }
            catch
            {
                StatusText = USB_CLOSE;
            }

            // Shared end of the closed and failed paths: idle captions, editable settings, and a
            // rebuild on the next successful poll.
            LeftButton = START;
            RightButton = CLOSE;
            SettingEnable = true;
            isPrevUsbOpen_ = false;
        }
        /// <summary>
        /// 前回処理時にusbが開いていなかった場合のみ
        /// </summary>
        private void Update_Status_PrevUsbClose()
        {
            //////condition更新する。 condition.MaxSpeed と conditon.ChannelList[1]
            double docode;
            // Four device values give convert, the pulses-to-unit factor used by
            // Update_Status_SettingEnable. The value from 5328 is the divisor unless it is 0, in
            // which case the value from 5122 is used.
            int count = usb.ReadLongData(Usb.DeviceTypes.R, 5122, Usb.AccessModeCheck.READ);
            int maxCount = usb.ReadLongData(Usb.DeviceTypes.R, 5324, Usb.AccessModeCheck.READ);
            int maxRevo = usb.ReadLongData(Usb.DeviceTypes.R, 5326, Usb.AccessModeCheck.READ);
            int speedret = usb.ReadLongData(Usb.DeviceTypes.R, 5328, Usb.AccessModeCheck.READ);
            if (speedret == 0)//0だったら
            {
                docode = (double)count;//速度帰還指令
            }
            else
            {
                docode = (double)speedret;
            }
            // The linear path uses divmove instead of 360 and is selected by the same MotorType
            // test as the unit captions.
            if (MotorType == "LINER")//リニアなら
            {
                int divmove = usb.ReadLongData(Usb.DeviceTypes.R, 5034, Usb.AccessModeCheck.READ);
                // Pulses are converted to mm. divmove / 1000.0 keeps the fraction, so 1500 gives
                // 1.5 before the division by docode.
                convert = divmove / 1000.0 / docode * maxRevo / maxCount;
            }
            else//回転
            {
                // Rotary: 360 divided by the divisor, times maxRevo / maxCount. With a divisor of
                // 10000 and maxRevo equal to maxCount, one pulse is 0.036 deg, so 1000 pulses show
                // as "36.00".
                convert = 360.0 / docode * maxRevo / maxCount;
            }
            ZalroRo.DataEditingSoftware.WindowSettings.OscTest.MeasurementCondition initCondition;

            // ロード共通のものはここにいれる。
            condition_ = new MeasurementConditionViewItem();
            // Repeats the condition setup from OnInitialize, so the service condition matches the
            // device again after a reconnect.
            condition_.ChannelList.Clear();
            condition_.ConnectingDevice = Connection;
            condition_.UnitProvider = ProvideCommonUnit();
            condition_.MaxSpeed = RecieveMaxSpeed();
            condition_.RatedTorque = RecieveRatedTorque();
            condition_.Initialize(OscData);

            int maxspeed = usb.ReadLongData(Usb.DeviceTypes.R, 5026, Usb.AccessModeCheck.READ);
            condition_.ChannelList[1].MeasuringTarget.DisplayMaxValueText = maxspeed.ToString(FORMAT_F1);
            initCondition = OscData.Condition;
            InitializeMeasurementCondition(initCondition, condition_);//これがすべてのロードのタイミングと一緒だからここだけでいい。
        }
        /// <summary>
        /// Only while settings are editable: each of the four pulse texts is multiplied by convert
        /// and shown with two decimals, or blanked when it does not parse.
        /// </summary>
        private void Update_Status_SettingEnable()
        {
            if (SettingEnable)
            {
                double val;
                if (double.TryParse(StartPosition, out val))
                {
                    StartPositiondeg = (convert * val).ToString(FORMAT_F2);
                }
                else
                {
                    StartPositiondeg = "";
                }
                if (double.TryParse(StartMoveSpeed, out val))
                {
                    StartMoveSpeeddeg = (convert * val).ToString(FORMAT_F2);
                }
                else
                {
                    StartMoveSpeeddeg = "";
                }
                if (double.TryParse(MoveValue, out val))
                {
                    MoveValuedeg = (convert * val).ToString(FORMAT_F2);
                }
                else
                {
                    MoveValuedeg = "";
                }
                if (double.TryParse(SpeedValue, out val))
                {
                    SpeedValuedeg = (convert * val).ToString(FORMAT_F2);
                }
                else
                {
                    SpeedValuedeg = "";
                }
            }
        }
        
        /// <summary>
        /// Builds the alarm caption from the word at D600, and a code of 0 returns
        /// ResourceUtility.BLANK.
        /// </summary>
        private string AbnormalStopCaption()
        {
            var code = usb.ReadWordData(Usb.DeviceTypes.D, 600, Usb.AccessModeCheck.READ);
            if (code == 0)
            {
                return ResourceUtility.BLANK;
            }

            string codeCaption;
            // Codes up to 999 print in decimal with three digits, so 12 gives "AL.012". Larger
            // codes print in hex with a point before the last digit, so 2593 = 0xA21 gives
            // "AL.A2.1".
            if (code <= 999)
            {
                codeCaption = code.ToString("000");
            }
            else
            {
                codeCaption = code.ToString("X");
                codeCaption = codeCaption.Insert(codeCaption.Length - 1, ".");
            }
            return "AL." + codeCaption;
        }

        /// <summary>
        /// ロード算出用の二乗和を更新
        /// </summary>
        private void UpDateLoadSum(double trq)
        {
            // Reads the torque sample at index from channel 1, which replaces the argument, and
            // adds its square to loadsum for CalcLoad.
            trq = MeasuringDataList[1].GetMeasureData(index);
            loadsum += (trq * trq);
            loadcnt++;
        }
        /// <summary>
        /// トルク最大最小更新
        /// </summary>
        private void UpDateTrqMaxMin(double trq)
        {
            if (trq > trqmax)
            {
                trqmax = trq;
            }
            if (trq < trqmin)
            {
                trqmin = trq;
            }
        }
        /// <summary>
        /// ロード算出　＋　トルク最大最小更新
        /// </summary>
        private void UpDateLoadSumMaxMin(double trq)
        {
            UpDateLoadSum(trq);
            UpDateTrqMaxMin(trq);
        }
        /// <summary>
        /// IOのindex目を見て０になっているところからスタートする。０だったときは１に戻った時点での。
        /// loadの最初からtrqの表示を開始する処理を追加。
        /// </summary>
        private void Checkseq()
        {
            // Walks the new samples from index to the end of the lists, with seq as the state. 0
            // waits for IO channel 1 to drop to 0. 1 waits for it to rise, counting IO channel 0
            // drops as chattering. 2 waits for IO channel 0 to drop while tracking torque. 3 waits
            // for IO channel 0 to rise and stores the row. Each state stops at the end of the data
            // and resumes on the next tick.
            while (index != measuringDataList_[0].Count)
            {
                switch (seq)
                {
                    case 0:
                        // Load samples are summed in every state, so a row's load covers the
                        // stretch between two exits from seq 1.
                        while (index < measuringDataList_[0].Count)
                        {
                            if (measuringIODataList_[1].GetMeasureData(index) == 0)
                            {
                                seq++;
                                break;
                            }
                            UpDateLoadSum(measuringDataList_[1].GetMeasureData(index));
                            index++;
                        }
                        break;
                    case 1:
                        while (index < measuringDataList_[0].Count)
                        {
                            // IO channel 1 rising marks a new start. The load summed so far
                            // belongs to the row stored last; if that was the final row, SetData
                            // ends the run and Checkseq returns.
                            if (measuringIODataList_[1].GetMeasureData(index) == 1)
                            {
                                startindex = index;
                                CalcLoad();
                                if (lastdata == true)
                                {
                                    if (!SetData())
                                    {
                                        return;
                                    }
                                }
                                wareflag = false;
                                seq++;
                                break;
                            }
                            //チャタリング用トルク表示を毎回０リセットするタイミングをここにする。０も算出する。
                            if (!wareflag)//クリアしていなかったら
                            {
                                // wareflag turns this into an edge count: a drop of IO channel 0
                                // to 0 counts once, and the flag clears when the signal returns to
                                // 1. Three drops while waiting give waretimes 3.
                                if (measuringIODataList_[0].GetMeasureData(index) == 0)//入力データが離れていたら
                                {
                                    wareflag = true;
                                    waretimes++;
                                }
                            }
                            else//クリアして入ってきていたら
                            {
                                if (measuringIODataList_[0].GetMeasureData(index) == 1)//入力データが戻ったら
                                {
                                    wareflag = false;
                                }
                            }
                            UpDateLoadSum(measuringDataList_[1].GetMeasureData(index));
                            index++;
                        }
                        break;
                    case 2:
                        while (index < measuringDataList_[0].Count)
                        {
                            if (measuringIODataList_[0].GetMeasureData(index) == 0)
                            {
                                seq++;
                                break;
                            }
                            // Before the first cycle has been seen, IO channel 1 dropping means
                            // the lead-in move has ended. seq 50 waits for the real start without
                            // storing a row.
                            if (!firstflag && measuringIODataList_[1].GetMeasureData(index) == 0)//リセットしてきたら（一回目）
                            {
                                seq = 50;//ロード出しに入る
                                break;
                            }
                            UpDateLoadSumMaxMin(measuringDataList_[1].GetMeasureData(index));
                            index++;
                        }
                        break;
                    case 3:
                        while (index < measuringDataList_[0].Count)
                        {
                            if (measuringIODataList_[0].GetMeasureData(index) == 1)
                            {
                                // endindex is the first sample after IO channel 0 returns to 1.
                                // The first completed cycle only sets firstflag and is not stored;
                                // later cycles are stored by SetData.
                                endindex = index;
                                startindexpublic = startindex;
                                UpDateTrqMaxMin(measuringDataList_[1].GetMeasureData(index));
                                if (!firstflag)
                                {
                                    firstflag = true;
                                }
                                else
                                {
                                    if (!SetData())
                                    {
                                        return;
                                    }
                                }
                                // Back to seq 0. waretimes restarts so the next seq 1 counts
                                // chattering only for the row just stored.
                                seq = 0;
                                waretimes = 0;
                                break;
                            }
                            UpDateLoadSumMaxMin(measuringDataList_[1].GetMeasureData(index));
                            index++;
                        }
                        break;
                    case 50:
                        while (index < measuringDataList_[0].Count)
                        {
                            if (measuringIODataList_[1].GetMeasureData(index) == 1)
                            {
                                // The lead-in is over, and this start is treated as the first real
                                // cycle.
                                startindex = index;
                                firstflag = true;
                                seq = 2;
                                break;
                            }
                            UpDateLoadSum(measuringDataList_[1].GetMeasureData(index));
                            index++;
                        }
                        break;
                }
            }
        }
        /// <summary>
        /// ロードをとる
        /// </summary>
        private void CalcLoad()
        {
            // The load belongs to the row before currentIndex, and at currentIndex 0 that is the
            // last row of the previous block. If that row's time cell does not parse, no row has
            // been stored yet in this run and the sums are discarded.
            int modadd = currentIndex - 1;
            if (modadd < 0)
            {
                modadd = int.Parse(CheckNum) - 1;
                double dummy;
                if (!double.TryParse(CheckPositionList_[modadd].values[0], out dummy))
                {
                    loadcnt = 0;
                    loadsum = 0;
                    return;
                }
            }
            var load = Math.Sqrt(loadsum / loadcnt);
            // Appended to the last AllDatalist row, which then holds [time, min, max, load] until
            // SetData inserts the chattering count. For example, squares summing to 300 over 3
            // samples give √100 = 10, shown as "10.00".
            AllDatalist[AllDatalist.Count - 1].Add(load);
            CheckPositionList_[modadd].values[3] = load.ToString(FORMAT_F2);
            loadcnt = 0;
            loadsum = 0;
            UpdateList();
        }
        /// <summary>
        /// listをフォーカスをずらして更新する
        /// </summary>
        private void UpdateList()
        {
            // Values are changed inside row arrays, and array assignment raises no notification.
            // Setting the property to null and back makes the binding re-read the whole
            // collection.
            var tmp = CheckPositionList_;
            CheckPositionList = null;
            CheckPositionList = tmp;
        }
        /// <summary>
        /// デーあからリストにデータを代入する　
        /// 成功したらtrue,最後のデータならfalse
        /// </summary>
        /// <returns></returns>
        private bool SetData()
        {
            // Called when a positioning completes, or from seq 1 once the final row is pending. It
            // first completes the previous row with the chattering count; if that row was the
            // last, it ends the run and returns false. Otherwise it stores a new row at
            // currentIndex and moves the counters on.
            List<double> row = new List<double>();
            if (AllDatalist.Count != 0)
            {
                // Exceptions while completing the previous row are ignored, and a new row is still
                // stored.
                try
                {
                    // Inserting at 3 puts the count before the load appended by CalcLoad: [time,
                    // min, max, load] becomes [time, min, max, ware, load].
                    AllDatalist[AllDatalist.Count - 1].Insert(3, waretimes);

                    int modadd = currentIndex - 1;
                    if (modadd < 0)
                    {
                        modadd = int.Parse(CheckNum) - 1;
                    }
                    CheckPositionList_[modadd].values[1] = waretimes.ToString(FORMAT_F0);
                    // End of run: buttonselect is set to -1 before the nested TimerHandler call
                    // below, so that call only updates status and does not re-enter Checkseq.
                    if (lastdata == true)//ひとつ前のやつがラスト
                    {
                        buttonselect = -1;
                        lastdata = false;
                        SettingEnable = true;
                        DisPlaySettingEnable = true;
                        SaveEnable = true;
                        UpdateList();
                        MakeOnetimedrawList();
                        //停止
                        if (IsRunningFromDevice())//rエラーなどでスルーされたかもしれない
                        {
                            // The device may still be moving. The stop mode follows the left
                            // button caption, as in StartTestOperation.
                            if (LeftButton == CYCLE_STOP)
                            {
                                Stopflag = StopMode.CycleStop;
                                CycleStop();
                                LeftButton = DECELERATION_STOP;
                            }
                            else
                            {
                                Stopflag = StopMode.DecelerationStop;
                                DecelerationStop();
                            }
                        }
                        // Stops the task so OnMeasuringStopped can collect the measured lists for
                        // AutoSave.
                        StopMeasuring();
                        TimerHandler(null, null);
                        return false;
                    }
                }
                catch (Exception)
                {
                }
            }
            // Positioning time from the inclusive sample span. startindex 100 and endindex 349
            // give 250 samples, and with a DataResolution value of 250 that is 250 × 250 × 0.001 =
            // 62.5.
            row.Add((((endindex - startindex + 1) * condition_.Measurement.DataResolution.Value) * 0.001));//msecになふ。
            CheckPositionList_[currentIndex].values[0] = row[0].ToString(FORMAT_F4);
            row.Add(trqmin);
            row.Add(trqmax);
            CheckPositionList_[currentIndex].values[2] = (trqmin.ToString(FORMAT_F1) + MARKSWUNGDASH + trqmax.ToString(FORMAT_F1));
            AllDatalist.Add(row);
            trqmax = double.MinValue;
            trqmin = double.MaxValue;
            UpdateList();
            currentIndex++;
            // After CheckNum rows, currentIndex wraps and loopcount counts a finished evaluation.
            // With CheckNum 2 and CheckCount 10, lastdata is raised after row 20.
            if (currentIndex == int.Parse(CheckNum))
            {
                currentIndex = 0;
                loopcount++;
                if (loopcount >= int.Parse(CheckCount))
                {
                    loopcount = int.MinValue;
                    lastdata = true;
                }
            }
            return true;
        }
        /// <summary>
        /// 条件をセーブする
        /// </summary>
        private void MakeSaveSetting()
        {
            // Snapshot taken at run start in the order Write_Xmlfile and WriteSetting read by
            // position: the index settings, HCP, the pulse values, the times, then CheckNum and
            // CheckCount.
            savedsetting.Clear();
            savedsetting.Add(SELSelectIndex.ToString());
            savedsetting.Add(StartPosIndex.ToString());
            savedsetting.Add(IsCheckedHCP.ToString());
            savedsetting.Add(StartPosition);
            savedsetting.Add(StartMoveSpeed);
            savedsetting.Add(DirectionIndex.ToString());
            savedsetting.Add(MoveValue);
            savedsetting.Add(SpeedValue);
            savedsetting.Add(Stoptime);
            savedsetting.Add(Acctime);
            savedsetting.Add(Dectime);
            savedsetting.Add(StimeOne);
            savedsetting.Add(StimeTwo);
            savedsetting.Add(CheckNum);
            savedsetting.Add(CheckCount);
            savenum = int.Parse(CheckNum);
            savecount = int.Parse(CheckCount);
        }
        #region dropfile
        /// <summary>
        /// ドラッグ＆ドロップ時の処理
        /// </summary>
        protected override void OnDropFile(string dropFile)
        {
            // The extension check runs first and its message is shown as is. The file is then
            // read, and a read failure shows the generic file-type error with the path.
            string check = CheckInputFile(dropFile);
            if (!string.IsNullOrEmpty(check))
            {
                ShowMessage(check, SOFTWARE_NAME, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return;
            }
            if (!Reflectdrop(dropFile))
            {
                var errorMessage = LanguageXmlSettings.getValue("commonInputFileTypeErrorMessage");
                errorMessage = string.Format(errorMessage, dropFile);
                ShowMessage(errorMessage, SOFTWARE_NAME, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return;
            }
        }

        /// <summary>
        /// Rejects null silently and more than one file with a message. A single file, or an empty
        /// array, passes.
        /// </summary>
        public override bool CheckInputFile(string[] dropFiles)
        {
            if (dropFiles == null)
                return false;

            if (1 < dropFiles.Length)                               // ドロップされたファイルが二つ以上     
            {
                ShowMessage(LanguageXmlSettings.getValue("commonMultiFilesSelectingErrorMessage"), SOFTWARE_NAME, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return false;
            }
            return true;
        }
        /// <summary>
        /// Returns an empty message when the file is acceptable. It checks, in order, for a known
        /// extension, an extension known for the current driver series, and the oscilloscope log
        /// type. Only ERR_FileType from the last check produces a message.
        /// </summary>
        public static string CheckInputFile(string filePath)
        {
            var msg = string.Empty;
            ResourceUtility.ExtCheckReason reason;
            var fileName = Path.GetFileName(filePath);
            var ext = Path.GetExtension(filePath);
            var driver = GlobalVariableSet.Instance.GetStringValue(GlobalVariableSet.GlobalKeys.DriverSeriesKey);
            var myFiles = new List<ResourceUtility.FileType>() { ResourceUtility.FileType.DAT_OscilloscopeLog };
            if (ResourceUtility.GetExtensionTableData(ext) == null)
            {
                msg = LanguageXmlSettings.getValue("commonFileSelectErrorMessage");
                msg += fileName;
                return msg;
            }
            if (ResourceUtility.GetExtensionTableData(driver, ext) == null)
            {
                msg = MSG_ERR_MOTOR_SETTING;
                msg += fileName;
                return msg;
            }
            if (!ResourceUtility.CheckExtension(ext, ResourceUtility.TYPE_DAT, driver,
                    ResourceUtility.FUNCTION_ALL, myFiles, out reason))
            {
                if (reason == ResourceUtility.ExtCheckReason.ERR_FileType)
                {
                    msg = LanguageXmlSettings.getValue("commonInputFileTypeErrorMessage");
                    msg = string.Format(msg, fileName);
                }
            }
            return msg;
        }

        /// <summary>
        /// dropFileの反映処理
        /// </summary>
        private bool Reflectdrop(string file)
        {
            // Any exception from reading, such as a missing attribute or a malformed number, is
            // turned into false.
            try
            {
                Read_Xmlfile(file);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Xmlファイルデータ読み込み
        /// </summary>
        private void Read_Xmlfile(string file)
        {
            // Opens the zipped XML with the fixed archive password.
            XmlDocument doc = ArchiverUtility.DecompressZipToXml(file, ZIP_PASSWORD);
            XmlNode node = doc.SelectSingleNode(NODE_PATH_DISP_CONDITION);
            if (node != null)
            {
                // Settings are assigned through the property setters, so their length check and
                // clamping apply as if the values were typed.
                SELSelectIndex = int.Parse(node.Attributes[XML_SEL].Value);
                StartPosIndex = int.Parse(node.Attributes[XML_STARTSEL].Value);
                IsCheckedHCP = bool.Parse(node.Attributes[XML_HCP].Value);
                StartPosition = node.Attributes[XML_STARTPOS].Value;
                StartMoveSpeed = node.Attributes[XML_STARTSPD].Value;
                DirectionIndex = int.Parse(node.Attributes[XML_DIRECTION].Value);
                MoveValue = node.Attributes[XML_MOVE].Value;
                SpeedValue = node.Attributes[XML_SPD].Value;
                Stoptime = node.Attributes[XML_STOP].Value;
                Acctime = node.Attributes[XML_ACC].Value;
                Dectime = node.Attributes[XML_DEC].Value;
                StimeOne = node.Attributes[XML_SSONE].Value;
                StimeTwo = node.Attributes[XML_SSTWO].Value;
                CheckNum = node.Attributes[XML_NUM].Value;
                CheckCount = node.Attributes[XML_COUNT].Value;
            }

            // Items are read by attribute position 0..4 (time, ware, min, max, load as written)
            // and reordered into [time, min, max, ware, load].
            XmlNodeList nodeList = doc.SelectNodes(NODE_PATH_Item);
            AllDatalist.Clear();
            for (int i = 0; i < nodeList.Count; i++)
            {
                List<double> row = new List<double>();
                row.Add(double.Parse(nodeList.Item(i).Attributes[0].Value));
                row.Add(double.Parse(nodeList.Item(i).Attributes[2].Value));
                row.Add(double.Parse(nodeList.Item(i).Attributes[3].Value));
                row.Add(double.Parse(nodeList.Item(i).Attributes[1].Value));
                row.Add(double.Parse(nodeList.Item(i).Attributes[4].Value));
                AllDatalist.Add(row);
            }
            // Blank rows are built here, and OneTimeDraw below rebuilds them for block 0 with the
            // loaded values.
            CheckPositionList.Clear();
            int count = int.Parse(CheckNum);
            for (int i = 0; i < count; i++)
            {
                CheckPositiondataset row = new CheckPositiondataset();
                row.name = (i + 1).ToString("D3");
                row.values[0] = "---";
                row.values[1] = "---";
                row.values[2] = "---";
                row.values[3] = "---";
                CheckPositionList.Add(row);
            }
            // cyclecount comes from the loaded CheckNum, so the display commands split the loaded
            // rows the same way the run did.
            cyclecount = int.Parse(CheckNum);

            MakeOnetimedrawList();
            OneTimeDraw();

            //title
            NiEATCHPTitle = CreateTitle(Path.GetFileName(file));
            // Marks results as present so a later save writes the loaded rows.
            DisPlaySettingEnable = true;
        }
        #endregion
        /// <summary>
        /// クローズ時の処理
        /// </summary>
        protected override bool OnClosing()
        {
            // Closing is refused while a run is shown as active or a soft reset is in progress.
            if (LeftButton != START)
            {
                MessageBox.Show(CANT_CLOSE, LanguageXmlSettings.SOFTWARE_NAME, MessageBoxButton.OK, MessageBoxImage.Error);
                return false;
            }
            if(SoftResetRun)
            {
                MessageBox.Show(CANT_CLOSE2, LanguageXmlSettings.SOFTWARE_NAME, MessageBoxButton.OK, MessageBoxImage.Error);
                return false;
            }
            // タイマーを無効にして削除
            if (this.timer_ != null)
            {
                // The timer is stopped and unhooked before the static instance is released, so no
                // tick runs against a released view model.
                timer_.Stop();
                timer_.Tick -= new EventHandler(TimerHandler);
                timer_ = null;
            }
            DestroyInstance();
            return true;
        }

        /// <summary>
        /// 試運転VMの唯一のインスタンスを作成する
        /// </summary>
        public static ObdeLorCheckPositionViewModel CreateInstance(string dropfile = "")
        {
            // Returns the existing Instance when there is one, and dropfile is then ignored.
            if (Instance == null)
            {
                Instance = new ObdeLorCheckPositionViewModel(dropfile);
            }
            return Instance;
        }

        /// <summary>
        /// 試運転VMのインスタンスを削除する
        /// </summary>
        public static void DestroyInstance()
        {
            // Calls OnUninitialize on the current instance before clearing the static reference.
            var instance = Instance;
            if (instance != null)
            {
                instance.OnUninitialize(null);
            }
            Instance = null;
        }
        #endregion
        #region connection,closecheck
        /// <summary>
        /// 設定ファイルのパスを作成する
        /// </summary>
        private static string MakeSettingFilePath()
        {
            // The file name depends on driver series and motor classification. It is combined with
            // the merged window settings folder for the current data version.
            var global = GlobalVariableSet.Instance;
            var driverSeriesKey = global.GetStringValue(GlobalVariableSet.GlobalKeys.DriverSeriesKey);
            var motorClassificationKey = global.GetStringValue(GlobalVariableSet.GlobalKeys.MotorClassificationKey);
            var fileName = ResourceUtility.GetFileName(ResourceUtility.FileName.Setting, driverSeriesKey, ResourceUtility.FUNCTION_AUTO, ResourceUtility.FileType.GUI_OscPosTest, motorClassificationKey, string.Empty, true);
            return Path.Combine(GlobalVariableSet.getMergedWindowSettingInformationRelativePath(GlobalVariableSet.getDataVersion()), fileName);
        }

        private UnitProvider ProvideCommonUnit()
        {
            return MeasurementConditionViewItem.ProvideCommonUnit(Connection);
        }

        /// <summary>
        /// Returns -1 when the service throws ServiceException. Other exceptions pass to the
        /// caller.
        /// </summary>
        private int RecieveMaxSpeed()
        {
            // RecieveRatedTorque below follows the same pattern, returning -1 as a float.
            var service = Service.ServiceFactory.Instance.GetService<IOscTestService>(Connection);
            try
            {
                return service.RecieveMaxSpeed();
            }
            catch (ServiceException)
            {
            }
            return -1;
        }

        private float RecieveRatedTorque()
        {
            var service = Service.ServiceFactory.Instance.GetService<IOscTestService>(Connection);
            try
            {
                return service.RecieveRatedTorque();
            }
            catch (ServiceException)
            {
            }
            return -1f;
        }

        /// <summary>
        /// IOチャンネルのデバイスを設定する
        /// </summary>
        private void IOsettingToDdata()
        {
            // Rebuilds the service's IO device list. First comes channel 3's target address with
            // its first character dropped and the rest parsed as hex, so "A1F" gives 31; then 160;
            // then zeros up to the number of selected IO channels.
            var condition = Service.ServiceFactory.Instance.GetService<IOscTestService>(Connection).Condition;
            condition.IOchdevice.Clear();
            condition.IOchdevice.Add(Convert.ToInt32(ChannelList[3].MeasuringTarget.Target.DeviceAddress.Substring(1), 16));
            condition.IOchdevice.Add(160);
            while (condition.IOchdevice.Count != ChannelList[3].selectedIndexCh.Length)
            {
                condition.IOchdevice.Add(0);
            }
        }

        /// <summary>
        /// Copies the storage settings from the settings file condition into the shared service
        /// condition, then pushes the channel settings.
        /// </summary>
        private void InitializeMeasurementCondition(MeasurementCondition initCondition, MeasurementConditionViewItem item)
        {
            var condition = Service.ServiceFactory.Instance.GetService<IOscTestService>(Connection).Condition;
            condition.MaxStorageTime = initCondition.MaxStorageTime;
            condition.EmptyInterval = initCondition.EmptyInterval;
            condition.WaitIntervalCoefficient = initCondition.WaitIntervalCoefficient;
            ConfirmMeasurementCondition(item);
        }

        /// <summary>
        /// 測定タスクを作成する
        /// </summary>
        private IOscTestscope InitializeMeasuringTask()
        {
            // The five events attached here are detached again by OnMeasuringError and
            // OnMeasuringStopped. Status memories are attached only when statusProvider_
            // initialized.
            var task = Service.ServiceFactory.Instance.GetService<IOscTestService>(Connection).CreateTask(0, 0);
            task.ConnectionError += new ConnectionErrorEventHandler(OnConnectionError);
            task.DataRecieved += new DataRecievedEventHandler(OnDataRecieved);
            task.IODataRecieved += new DataRecievedEventHandler(OnIODataRecieved);
            task.OscilloError += new OscilloErrorEventHandler(OnMeasuringError);
            task.TaskStopped += new TaskStoppedEventHandler(OnMeasuringStopped);

            var unitService = Service.ServiceFactory.Instance.GetService<IProvideUnitService>(Connection);
            task.UnitMemory = unitService.CreateUnitMemory();
            if (statusProvider_ != null)
            {
                task.StatusInfoMemoryList = statusProvider_.CreateStatusMemoryList();
                task.DeviceStatusMemoryList = statusProvider_.CreateDeviceMemoryList();
                task.AlarmStatusMemoryList = statusProvider_.CreateAlarmMemoryList();
                task.WarningStatusMemoryList = statusProvider_.CreateWarningMemoryList();
                task.NotificationStatusMemoryList = statusProvider_.CreateNotificationMemoryList();
                task.EncoderStatusMemoryList = statusProvider_.CreateEncoderMemoryList();
                task.MotorStatusMemoryList = statusProvider_.CreateMotorMemoryList();
                task.StatusSupportMemory = statusProvider_.CreateStatusSupportMemory();
                task.DeviceSupportMemory = statusProvider_.CreateDeviceSupportMemory();
                task.AlarmSupportMemory = statusProvider_.CreateAlarmSupportMemory();
                task.WarningSupportMemory = statusProvider_.CreateWarningSupportMemory();
                task.NotificationSupportMemory = statusProvider_.CreateNotificationSupportMemory();
                task.EncoderSupportMemory = statusProvider_.CreateEncoderSupportMemory();
                task.MotorSupportMemory = statusProvider_.CreateMotorSupportMemory();
            }
            return task;
        }

        /// <summary>
        /// 測定条件をサービスに反映する
        /// </summary>
        private void ConfirmMeasurementCondition(MeasurementConditionViewItem conditionItem)
        {
            // Replaces the service's channel conditions with one per channel, in ChannelList
            // order, and then rebuilds the IO device list.
            var condition = Service.ServiceFactory.Instance.GetService<IOscTestService>(Connection).Condition;
            var measurement = conditionItem.Measurement;
            condition.DataResolution = measurement.DataResolution.Value;
            condition.DeviceDataResolution = measurement.DataResolution.DeviceValue;
            condition.MeasuringTime = measurement.MeasurementTime.Value;
            condition.IsInfinityMeasuring = !measurement.IsLimitedMeasurementTime;
            condition.ClearChannelCondition();
            // ActualMeasuringTarget supplies the address, maximum and word-access flag for each
            // channel.
            foreach (var channel in conditionItem.ChannelList)
            {
                var target = channel.ActualMeasuringTarget;
                var channelCondition = new ChannelMeasurmentCondition();
                channelCondition.IsValid = channel.IsValid;
                channelCondition.DeviceAddress = target.DeviceAddress;
                channelCondition.MaxValue = target.DeviceValue;
                channelCondition.IsWordAccess = target.IsWordAccess;
                condition.AddChannelCondition(channelCondition);
            }
            IOsettingToDdata();
        }

        /// <summary>
        /// シミュレーション試運転動作を開始する
        /// </summary>
        private async void StartMeasuring()
        {
            // When the word at D224 is 1, the user must confirm a mode switch, and a 1 at D979
            // blocks it. Device errors outside the reopen loop show the connect error and abort
            // the start.
            try
            {
                switch (usb.ReadWordData(Usb.DeviceTypes.D, 224, Usb.AccessModeCheck.READ))
                {
                    case 1:
                        {
                            if (MessageBox.Show(WIZARD_CHECK_SWITCH_MAINTENANCEMODE_MESSAGE, LanguageXmlSettings.SOFTWARE_NAME, MessageBoxButton.OKCancel, MessageBoxImage.Exclamation, MessageBoxResult.Cancel) != MessageBoxResult.OK)
                            {
                                return;
                            }
                            // The D979 value is read only after the user has confirmed.
                            var errorcode = usb.ReadWordData(Usb.DeviceTypes.D, 979, Usb.AccessModeCheck.READ);
                            if (errorcode == 1)
                            {
                                MessageBox.Show(WIZARD_CHECK_CANT_SWITCH_COMMUNICATIONMODE_MESSAGE, LanguageXmlSettings.SOFTWARE_NAME, MessageBoxButton.OK, MessageBoxImage.Error);
                                return;
                            }
                            // ソフトリセット中は画面を閉じさせない
                            SoftResetRun = true;
                            // SoftResetRun blocks OnClosing during the awaits below and is cleared
                            // on both the error path and the normal path.
                            SettingEnable = false;
                            // Writes 5 to D960, then waits 1 s before reopening.
                            ChangeNetWorkMode(false);
                            await Task.Delay(1000);
                            // Up to 100 reopen attempts 10 ms apart. openCnt must pass 10 before
                            // the check succeeds, so the loop leaves on the twelfth successful
                            // reopen; failures are ignored.
                            int openCnt = 0;
                            for (int cnt = 0; cnt < 100; cnt++)
                            {
                                try
                                {
                                    var r = usb.ReOpenDevice();
                                    if (r)
                                    {
                                        if (openCnt > 10)
                                        { break; }
                                        openCnt++;
                                    }
                                }
                                catch { }
                                await Task.Delay(10);
                            }

                            usb.ReadWordData(Usb.DeviceTypes.D, 979, Usb.AccessModeCheck.READ);//ソフトリセットの為仕方なく
                            break;
                        }
                }
            }
            catch
            {
                SoftResetRun = false;
                MessageBox.Show(MESSAGE_CONNECT_ERROR, LanguageXmlSettings.SOFTWARE_NAME, MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }
            // Settings are locked before the start attempt. StartPostionTest unlocks them when it
            // declines to start.
            SoftResetRun = false;
            SettingEnable = false;
            if (StartTestOperation())
            {
                MeasurementStatusToOn();
            }
        }

        //D960
        //4:ネットワーク制御開始、5:ネットワーク制御終了
        private void ChangeNetWorkMode(bool tonet)
        {
            // This class only passes false, which writes 5.
            if (tonet)
            {
                usb.WriteLongData(Usb.DeviceTypes.D, 960, 4);
            }
            else
            {
                usb.WriteLongData(Usb.DeviceTypes.D, 960, 5);
            }
        }

        /// <summary>
        /// 計測データを初期化する
        /// </summary>
        private void InitializeMeasuringData()
        {
            // Clears sizes, queues and measured lists so a new run does not reuse the previous
            // run's data.
            measurementDataSize_ = 0;
            recievedDataSize_ = 0;
            graphDataQueue_ = null;
            graphIODataQueue_ = null;
            measuredDataList_ = null;
            measuredIODataList_ = null;
            graphData_ = null;
        }

        /// <summary>
        /// 状態データを受信する
        /// </summary>
        private void RecieveStatus()
        {
            // Takes a status snapshot through statusProvider_ when one exists. Any failure leaves
            // the previous lists in place.
            try
            {
                if (statusProvider_ != null)
                {
                    statusInfoList_ = statusProvider_.ReceiveStatusInfo(true);
                    deviceStatusList_ = statusProvider_.ReceiveDeviceStatus(true);
                    alarmStatusList_ = statusProvider_.ReceiveAlarmStatus();
                    warningStatusList_ = statusProvider_.ReceiveWarningStatus();
                    notificationStatusList_ = statusProvider_.ReceiveNotificationStatus();
                    encoderStatusList_ = statusProvider_.ReceiveEncoderStatus(true);
                    motorStatusList_ = statusProvider_.ReceiveMotorStatus(true);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// 試運転を開始する
        /// </summary>
        /// <returns>試運転を開始した場合はtrue</returns>
        private bool StartTestOperation()
        {
            // The Start button also acts as a stop: if D902 reads 1, the device is stopped by the
            // mode matching the button caption and false is returned. Otherwise counters are
            // reset, settings are captured and the check starts after its confirmations. A closed
            // device or any exception ends in the connect error.
            try
            {
                if (usb.IsOpen)
                {

                    //運転していたらストップ
                    if (IsRunningFromDevice())
                    {
                        // Under CYCLE_STOP the press sends a cycle stop and relabels the button
                        // DECELERATION_STOP; under any other caption it sends a deceleration stop.
                        if (LeftButton == CYCLE_STOP)
                        {
                            Stopflag = StopMode.CycleStop;
                            CycleStop();
                            LeftButton = DECELERATION_STOP;
                        }
                        else
                        {
                            Stopflag = StopMode.DecelerationStop;
                            DecelerationStop();
                        }
                        StopMeasuring();       // シミュレーション試運転中止
                        TimerHandler(null, null);
                        buttonselect = -1;
                        Flagreset();
                        SettingEnable = true;
                        return false;
                    }
                    else
                    {
                        // Counters are reset before MakeSaveSetting captures the settings that a
                        // later save will write.
                        Flagreset();

                        // Captures the settings before the run, so the saved settings match the
                        // run even if the fields are edited later.
                        MakeSaveSetting();
                        // CHECK動作
                        if (!StartPostionTest())
                        {
                            return false;
                        }
                        return true;
                    }
                }
            }
            catch
            {
            }
            // Reached when the device is closed or an exception was thrown.
            buttonselect = -1;
            Flagreset();
            MessageBox.Show(MESSAGE_CONNECT_ERROR, LanguageXmlSettings.SOFTWARE_NAME, MessageBoxButton.OK, MessageBoxImage.Error);
            return false;
        }
        /// <summary>
        /// 止める→test開始時。もともとは評価終了ボタンが走るとき
        /// </summary>
        private void Flagreset()
        {
            //1周評価途中で終了した際のindex位置を変える。
            index = 0;
            // Resets the sequence position and counters. lastdata, waretimes and the load sums are
            // not touched here.
            currentIndex = 0;
            loopcount = 0;
            startindex = 0;
            endindex = 0;
            seq = 0;
            firstflag = false;
        }

        private bool StartPostionTest()
        {
            // Checks HCP, then the restart request, then the user's confirmation. Any refusal
            // unlocks the settings and returns false.
            if (!CheckHcp())
            {
                SettingEnable = true;
                return false;
            }

            if (!IsNeedRestart())
            {
                SettingEnable = true;
                return false;
            }

            // 注意メッセージ
            var result = MessageBox.Show(MESSAGE_POSITION_CHECK_STARTING, LanguageXmlSettings.SOFTWARE_NAME
                                         , MessageBoxButton.OKCancel, MessageBoxImage.Exclamation, MessageBoxResult.Cancel);
            // The dialog defaults to Cancel, and only OK starts the check.
            if (result == MessageBoxResult.OK)
            {
                StartPostionTestStart();

                return true;
            }
            else
            {
                SettingEnable = true;
                return false;
            }
        }

        /// <summary>
        /// 記録開始処理
        /// </summary>
        private void StartPostionTestStart()
        {
            //プルダウン書き込み//デバイスタイプ|IO設定|
            SaveEnable = false;
            // Packs Stoptime in thousandths with SELSelectIndex, DirectionIndex and StartPosIndex
            // into one long: "1.234", 2, 1 and 1 give 1234 × 1000 + 200 + 10 + 1 = 1234211, the
            // layout the constructor unpacks. Removing the point turns each formatted text into an
            // integer in units of its last digit.
            usb.WriteLongData(Usb.DeviceTypes.R, 1208, int.Parse(Stoptime.Replace(".", "")) * 1000 + SELSelectIndex * 100 + DirectionIndex * 10 + StartPosIndex);
            //startmovespeed,startposition,movevalue,speedvalue,acctime,dectimes
            usb.WriteLongData(Usb.DeviceTypes.R, 1210, int.Parse(StartPosition.Replace(".", "")));
            // These writes depend on the texts being in the form the LostFocus handlers produce,
            // so each one parses as an int once the point is removed.
            usb.WriteLongData(Usb.DeviceTypes.R, 1212, int.Parse(MoveValue.Replace(".", "")));
            usb.WriteLongData(Usb.DeviceTypes.R, 1214, int.Parse(SpeedValue.Replace(".", "")));
            usb.WriteLongData(Usb.DeviceTypes.R, 1216, int.Parse(StartMoveSpeed.Replace(".", "")));
            usb.WriteLongData(Usb.DeviceTypes.R, 1218, int.Parse(Acctime.Replace(".", "")));
            usb.WriteLongData(Usb.DeviceTypes.R, 1220, int.Parse(Dectime.Replace(".", "")));
            usb.WriteLongData(Usb.DeviceTypes.R, 360, int.Parse(StimeOne.Replace(".", "")));
            usb.WriteLongData(Usb.DeviceTypes.R, 358, int.Parse(StimeTwo.Replace(".", "")));
            usb.WriteLongData(Usb.DeviceTypes.R, 1306, int.Parse(PE1Range));
            usb.WriteLongData(Usb.DeviceTypes.R, 1322, int.Parse(PNR1Range));
            // With no lead-in move, firstflag starts true, so the first cycle is recorded instead
            // of skipped.
            if (StartPosIndex == 0)//開始位置への移動なしならば
            {
                firstflag = true;//偽装
            }
            // New lists per run: 4 analog channels here and 8 IO channels below. Checkseq reads
            // analog channel 1 and IO channels 0 and 1.
            measuringDataList_ = new MultiDeltaDataList();
            for (int i = 0; i < 4; i++)
            {
                measuringDataList_.Add(new MultiDeltaData());
            }
            measuringIODataList_ = new MultiIODataList();
            // Eight IO lists must exist so that index positions from the task's IO data line up
            // with MeasuringIODataList.
            for (int i = 0; i < 8; i++)//IO通しはば{0,1,1,0,0,0,0,0}の8こ
            {
                measuringIODataList_.Add(new MultiIOData());
            }
            //チャタリング検出条件の選択(同時にセット)
            if (SelectPNR1)
            {
                // SelectPNR1 chooses what channels 2 and 3 measure (list entries 3 and 21, or 2
                // and 6) and writes 1 or 0 to D21070 to match.
                condition_.ChannelList[2].MeasuringTarget = condition_.ChannelList[2].MeasuringTargetList[3];
                condition_.ChannelList[3].MeasuringTarget.Target = condition_.ChannelList[3].MeasuringTarget.TargetList[21];
                usb.WriteWordData(Usb.DeviceTypes.D, 21070, 1);
            }
            else
            {
                condition_.ChannelList[2].MeasuringTarget = condition_.ChannelList[2].MeasuringTargetList[2];
                condition_.ChannelList[3].MeasuringTarget.Target = condition_.ChannelList[3].MeasuringTarget.TargetList[6];
                usb.WriteWordData(Usb.DeviceTypes.D, 21070, 0);
            }
            //測定データを初期化する
            ConfirmMeasurementCondition(condition_);
            InitializeMeasuringData();
            //保存データサイズ
            var condition = Service.ServiceFactory.Instance.GetService<IOscTestService>(Connection).Condition;
            // Sizes come from the service condition that ConfirmMeasurementCondition has just
            // updated. The queues hold one item more than the computed infinite size, and the
            // received count is capped at the measurement size for a limited time, otherwise at
            // that queue size.
            var infinityStorableSize = condition.CalculateInfinityStorableSize() + 1;
            measurementDataSize_ = condition.CaluculateMeasurementDataSize();
            if (Measurement.IsLimitedMeasurementTime)
            {
                outputDataSize_ = measurementDataSize_;
            }
            else
            {
                outputDataSize_ = infinityStorableSize;
            }
            // Choose the size of the measurement data 
            graphDataQueue_ = new GraphDataQueue(infinityStorableSize, true);
            // Both queues get the same capacity, so neither can fall behind the other while
            // TimerHandler drains them together.
            graphIODataQueue_ = new GraphIODataQueue(infinityStorableSize, true);
            //  描画用データを作成する
            graphData_ = new GraphData();
            graphIOData_ = new GraphIOData();

            //ステータス取得の準備
            statusProvider_ = new StatusProvider(Connection);
            // A provider that fails to initialize is dropped, and the task and any saved file then
            // carry no status data.
            try
            {
                statusProvider_.Initialize();
            }
            catch (ServiceException)
            {
                statusProvider_ = null;
            }

            //シミュレーション試運転を行う
            StopMeasuring();          // 実行前にシミュレーション試運転を停止する
            // Any previous task is stopped and its data collected before a new task replaces
            // measuringTask_.
            OnMeasuringStopped(null, null);
            // 測定タスクを作成する
            measuringTask_ = InitializeMeasuringTask();
            // The status snapshot is taken before the run starts and is kept unless a stopped task
            // reports newer data.
            RecieveStatus();
            // Check variable
            CheckPositionList.Clear();
            // Result state for the new run: an empty AllDatalist, cleared sums and extremes,
            // cyclecount fixed from CheckNum, and blank rows named 001 onward.
            AllDatalist.Clear();
            DisPlaySettingEnable = false;
            loadcnt = 0;
            loadsum = 0;
            trqmax = double.MinValue;
            trqmin = double.MaxValue;
            // CheckNum is fixed here for the display commands, even if the field is edited during
            // the run.
            cyclecount = int.Parse(CheckNum);
            for (int i = 0; i < cyclecount; i++)
            {
                CheckPositiondataset row = new CheckPositiondataset();
                row.name = (i + 1).ToString("D3");
                row.values[0] = "---";
                row.values[1] = "---";
                row.values[2] = "---";
                row.values[3] = "---";
                CheckPositionList.Add(row);
            }

            // Stopflag is set before the task starts, so Update_Status treats the run as active
            // and shows FORCE_STOPPED if it ends without another stop request.
            Stopflag = StopMode.ForceStop;
            //テスト運転統合コマンド開始
            Stopflag = StopMode.ForceStop;
            measuringTask_.Start();
            //オシロ
            for (int i = 0; i < 20; i++)
            {
                // Twenty 10 ms sleeps block the calling thread for about 200 ms after the task
                // starts.
                Thread.Sleep(10);
            }
            // From here TimerHandler processes queued samples.
            buttonselect = 1;
            usb.StartSelfDiagnosisMode("D900", -1);
            // blindtime is 1, or 2 for a cycle stop with DirectionIndex 0. D21072 receives
            // CheckNum × CheckCount + blindtime, so 2 × 10 + 1 = 21.
            int blindtime = 1;
            usb.WriteWordData(Usb.DeviceTypes.D, 937, 1);
            if (IsCheckCycleStop)
            {
                LeftButton = CYCLE_STOP;
                if (DirectionIndex == 0)//正転なら
                {
                    blindtime = 2;
                }
            }
            else
            {
                LeftButton = DECELERATION_STOP;
            }
            // The count is built from the texts with int.Parse, so CheckNum and CheckCount must be
            // plain digits here.
            usb.WriteLongData(Usb.DeviceTypes.D, 21072, int.Parse(CheckNum) * int.Parse(CheckCount) + blindtime);
            RightButton = FORCE_STOP;
            // テスト運転の状態を更新
            Thread.Sleep(10);

            //運転状態の確認
            if (usb.ReadWordData(Usb.DeviceTypes.D, 900, Usb.AccessModeCheck.READ) == 1)
            {
                // When D900 reads 1, D901 gets 0 and then 5 before bit 4 of X is set.
                // StopMeasuring clears the same bit.
                usb.WriteWordData(Usb.DeviceTypes.D, 901, 0);
                usb.WriteWordData(Usb.DeviceTypes.D, 901, 5);//CLEAR
                usb.WriteBitData(Usb.DeviceTypes.X, 4, true);//Y4ON
            }
            NiEATCHPTitle = TITLE;
        }
        /// <summary>
        /// HCP制限の確認
        /// </summary>
        private bool CheckHcp()
        {
            // Only applies to start position 1 (ABS) with the HCP option checked: bit 3 of D207
            // must be set. 0x0008 passes; 0x0007 fails with a message.
            if (IsCheckedHCP && StartPosIndex == 1)
            {
                // D207.3 OFF
                var val = usb.ReadWordData(Usb.DeviceTypes.D, 207, Usb.AccessModeCheck.READ);
                if (((val >> 3) & 0x1) == 0)
                {
                    ShowErrorMessage("WizardCheckCantRunBecauseHCPOff");
                    return false;
                }
            }
            return true;
        }
        /// <summary>
        /// シミュレーション試運転時の再起動要求
        /// </summary>
        private bool IsNeedRestart()
        {
            // If either restart flag is set, the user must confirm and usb.Restart must succeed
            // before the check starts.
            if (usb.GetObdeLorRestartFlag((int)Restartflag.Start) || usb.GetObdeLorRestartFlag((int)Restartflag.Adjust))
            {
                var warning = LanguageXmlSettings.getValue("commonDialogWarningReStart");
                var result = ShowTaskModalMessage(warning, SOFTWARE_NAME, MessageBoxButton.OKCancel, MessageBoxImage.Warning);

                if (result != MessageBoxResult.OK)
                {
                    return false;
                }

                if (!usb.Restart())
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// 減速停止するためのコマンド命令
        /// </summary>
        public void DecelerationStop()
        {
            // D901 receives 999 here, 998 in CycleStop and 0 in ForceStopExecute.
            WriteDeviceValue(Usb.DeviceTypes.D, 901, DeviceValueTypes.Word, 999);
        }

        /// <summary>
        /// 転停止するためのコマンド命令
        /// </summary>
        public void CycleStop()
        {
            // Written as a word through WriteDeviceValue, like the other two stop commands.
            WriteDeviceValue(Usb.DeviceTypes.D, 901, DeviceValueTypes.Word, 998);
        }

        /// <summary>
        /// 強制停止するためのコマンド命令
        /// </summary>
        private void ForceStopExecute()
        {
            WriteDeviceValue(Usb.DeviceTypes.D, 901, DeviceValueTypes.Word, 0);
        }

        /// <summary>
        /// 運転状態を確認するコマンド命令
        /// </summary>
        /// <returns>移動状態ならtrue</returns>
        private bool IsRunningFromDevice()
        {
            // A closed device counts as not running. A read exception costs a 100 ms sleep and
            // also counts as not running.
            if (usb.IsOpen)
            {
                try
                {
                    return usb.ReadWordData(Usb.DeviceTypes.D, 902, Usb.AccessModeCheck.READ) == 1;
                }
                catch
                {
                    Thread.Sleep(100);
                }
            }
            return false;
        }
        /// <summary>
        /// シミュレーション測定タスク - データ受信発生ハンドラ
        /// </summary>
        private void OnDataRecieved(object sender, DataRecievedEventArgs e)
        {
            // 受信データを変換しグラフデータを追加
            MeasurementData recievedData = e.RecievedData;
            // The shared graphData_ is filled from the analog values and then enqueued.
            ConvertToGraphData(graphData_, recievedData);

            // The count stops at outputDataSize_, so CalculateStartTime never goes back further
            // than the stored data.
            if (recievedDataSize_ < outputDataSize_)
                recievedDataSize_++;

            graphDataQueue_.Enqueue(graphData_);
        }

        private void OnIODataRecieved(object sender, DataRecievedEventArgs e)
        {
            // 受信データを変換しグラフデータを追加
            MeasurementIOData recievedData = e.RecievedIOData;
            ConvertToGraphData(graphIOData_, recievedData);

            graphIODataQueue_.Enqueue(graphIOData_);
        }

        private void OnMeasuringError(object sender, OscilloErrorEventArgs e)
        {
            // Detaches from the task, keeps its measured lists and then stops the drive by
            // deceleration.
            if (measuringTask_ == null)
                return;

            // 測定タスクの受信イベントからハンドラを削除
            measuringTask_.ConnectionError -= new ConnectionErrorEventHandler(OnConnectionError);
            measuringTask_.DataRecieved -= new DataRecievedEventHandler(OnDataRecieved);
            measuringTask_.IODataRecieved -= new DataRecievedEventHandler(OnIODataRecieved);
            measuringTask_.OscilloError -= new OscilloErrorEventHandler(OnMeasuringError);
            measuringTask_.TaskStopped -= new TaskStoppedEventHandler(OnMeasuringStopped);
            try
            {
                // 測定データリストを格納
                measuredDataList_ = measuringTask_.MeasuredDataList;
                measuredIODataList_ = measuringTask_.MeasuredIODataList;
                measuringTask_ = null;
                MeasurementStatusToOff();
            }
            catch
            {
                measuringTask_ = null;
                return;
            }

            //　運転を停止する
            try
            {
                DecelerationStop();
                // Busy wait on the calling thread until D902 no longer reads 1. A closed device or
                // a read error also ends it, because IsRunningFromDevice then returns false.
                while (IsRunningFromDevice())
                {
                    if (!usb.IsOpen)
                        break;
                }
            }
            catch { }
        }

        private void OnMeasuringStopped(object sender, TaskStoppedEventArgs e)
        {
            // Returns at once when no task is active, so repeated direct calls with null arguments
            // do nothing. StoppedData is read before the field is cleared.
            if (measuringTask_ == null)
                return;
            // 停止データ
            var stoppedData = measuringTask_.StoppedData;

            // 測定タスクの受信イベントからハンドラを削除
            measuringTask_.ConnectionError -= new ConnectionErrorEventHandler(OnConnectionError);
            measuringTask_.DataRecieved -= new DataRecievedEventHandler(OnDataRecieved);
            measuringTask_.IODataRecieved -= new DataRecievedEventHandler(OnIODataRecieved);
            measuringTask_.OscilloError -= new OscilloErrorEventHandler(OnMeasuringError);
            measuringTask_.TaskStopped -= new TaskStoppedEventHandler(OnMeasuringStopped);

            try
            {
                // 測定データリストを格納
                measuredDataList_ = measuringTask_.MeasuredDataList;
                measuredIODataList_ = measuringTask_.MeasuredIODataList;
                measuringTask_ = null;
            }
            catch
            {
                measuringTask_ = null;
                return;
            }

            // Status lists are rebuilt from the stop snapshot through AsyncExecute.
            if (stoppedData != null)
            {
                AsyncExecute(() =>
                {
                    UpdateStatus(stoppedData);
                });
            }
            MeasurementStatusToOff();
        }

        public override void OnConnectionError(object sender, ConnectionErrorEventArgs e)
        {
            // Ignores errors raised by tasks other than the current one.
            if (e.Task != measuringTask_)
            {
                return;
            }

            // Asks the task to stop. IsReported lets the message appear only once for this event
            // data.
            e.Stop = true;
            if (e.IsReported)
            {
                return;
            }
            e.IsReported = true;
            MessageBox.Show(MESSAGE_CONNECT_ERROR, LanguageXmlSettings.SOFTWARE_NAME, MessageBoxButton.OK, MessageBoxImage.Error);
        }

        private void ConvertToGraphData(GraphData graphData, MeasurementData measurementData)
        {
            // Channel i's value is converted by channel i's actual measuring target, so the data
            // has to fit the channels in ChannelList.
            var valueList = measurementData.ChannelDataList;
            for (int i = 0; i < valueList.Length; i++)
            {
                var measuringTarget = ChannelList[i].ActualMeasuringTarget;
                graphData.ChannelDataList[i] = measuringTarget.ToGraphValue(valueList[i]);
            }
        }
        private void ConvertToGraphData(GraphIOData graphData, MeasurementIOData measurementData)
        {
            // IO values are copied unchanged.
            var valueList = measurementData.ChannelDataList;
            for (int i = 0; i < valueList.Length; i++)
            {
                graphData.ChannelDataList[i] = valueList[i];
            }
        }
        /// <summary>
        /// シミュレーション試運転を停止する
        /// </summary>
        private void StopMeasuring()
        {
            try
            {
                // Bit 4 of X is cleared first, and a failure to write it is ignored. The task is
                // then stopped if one exists.
                usb.WriteBitData(Usb.DeviceTypes.X, 4, false);
            }
            catch { }
            if (measuringTask_ != null)
                measuringTask_.Stop();
        }
        /// <summary>
        /// 試運転でエラーが発生した際にステータスを取得する処理
        /// </summary>
        private void UpdateStatus(OscilloStoppedData e)
        {
            // Skipped without a status provider. Otherwise each status list is rebuilt from the
            // stop snapshot with its unit value and support flags.
            if (statusProvider_ == null)
            { return; }
            // ステータスを推測
            var unit = e.UnitValue;

            // 各ステータス情報を生成する
            statusInfoList_ = statusProvider_.CreateStatusInfo(unit, e.StatusSupportFlag, e.StatusInfoList);
            deviceStatusList_ = statusProvider_.CreateDeviceStatus(unit, e.DeviceSupportFlag, e.DeviceStatusList);
            alarmStatusList_ = statusProvider_.CreateAlarmStatus(e.AlarmSupportFlag, e.AlarmStatusList);
            warningStatusList_ = statusProvider_.CreateWarningStatus(e.WarningSupportFlag, e.WarningStatusList);
            notificationStatusList_ = statusProvider_.CreateNotificationStatus(e.NotificationSupportFlag, e.NotificationStatusList);
            encoderStatusList_ = statusProvider_.CreateEncoderStatus(unit, e.EncoderSupportFlag, e.EncoderStatusList);
            motorStatusList_ = statusProvider_.CreateMotorStatus(unit, e.MotorSupportFlag, e.MotorStatusList);
        }

        /// <summary>
        /// デバイス値を書き込む
        /// </summary>
        private void WriteDeviceValue(Usb.DeviceTypes deviceType, int deviceNo, DeviceValueTypes deviceSize, int value)
        {
            // Picks the write by value size. Bit writes true for any non-zero value, and other
            // sizes write nothing.
            switch (deviceSize)
            {
                case DeviceValueTypes.Long:
                    usb.WriteLongData(deviceType, deviceNo, value);
                    break;
                case DeviceValueTypes.Word:
                    usb.WriteWordData(deviceType, deviceNo, value);
                    break;
                case DeviceValueTypes.Bit:
                    usb.WriteBitData(deviceType, deviceNo, value != 0);
                    break;
                default:
                    break;
            }
        }
        private void MeasurementStatusToOn()
        {
            // Called after a run has started. MeasurementStatusToOff below is its counterpart,
            // called when a run ends, fails or the device disconnects.
            CommunicationToDeviceOn();
        }

        private void MeasurementStatusToOff()
        {
            CommunicationToDeviceOff();
        }
        #endregion
    }
    #endregion
}
