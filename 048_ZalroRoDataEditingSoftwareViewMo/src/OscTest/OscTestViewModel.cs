/*
 * Holds the state of an oscilloscope test window (measurement buffers, trigger counters, device
 * status lists and tuning values) and writes the current result to disk. Save(double[]) records
 * the graph scroll positions and shows the save dialog through saveFileRequest_. On confirmation
 * it calls Save(string, bool, bool), which builds an OutputOscilloData and passes it to
 * IOscTestService as either an oscilloscope file or a CSV file. The Create* helpers read the
 * shared fields and view models. When inputOscData_ is set, its status lists and measurement
 * result are copied through; otherwise the live session fields are used. Save(double[]) raises
 * saveFileRequest_ directly, so the SaveFileRequest getter must have created it first.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;
using ZalroRo.DataEditingSoftware.ViewModels.Interactivity.InteractionRequest.OscTest;
using ZalroRo.DataEditingSoftware.ViewModels.OscTest;
using ZalroRo.DataEditingSoftware.WindowSettings.OscTest;
using Channel = ZalroRo.DataEditingSoftware.WindowSettings.OscTest.Channel;
using OscTestIO = ZalroRo.Service.IOData.OscTest;
using System.Xml.Serialization;
using ZalroRo.Common.Config;
using ZalroRo.Common.Graph;
using ZalroRo.Common.Mvvm;
using ZalroRo.Common.Mvvm.Interactivity.InteractionRequest;
using ZalroRo.Common.Utility;
using ZalroRo.Application.Data;
using ZalroRo.Application.DeviceControls;
using ZalroRo.Application.Xml;
using ZalroRo.Service;
using ZalroRo.Service.IOData;
using DeviceStatus = ZalroRo.Service.IOData.DeviceStatus;
using ZalroRo.Application;
using ZalroRo.Application.Usb;
using ZalroRo.DeviceControlTask;
using ZalroRo.DeviceCommunication;
using ZalroRo.DeviceValue;
using ZalroRo.Service.OscTest;
using ZalroRo.Service.Oscilloscope;
using InputOscilloData = ZalroRo.Service.OscTest.InputOscilloData;
using OutputOscilloData = ZalroRo.Service.OscTest.OutputOscilloData;
using ZalroRo.SystemCommon;
using ZalroRo.Common.Data;
using System.Windows.Forms;
using System.Windows.Threading;
using ZalroRo.Application.Windows;

namespace ZalroRo.DataEditingSoftware.ViewModels.OscTest {
    public partial class OscTestViewModel : ViewModelBase {
        #region 定数
        private const int LOG_EVENT_ID = 101020122;
        private const string MSG_KEY_OUT_OF_MEMORY_ERR = "commonOutOfMemoryExceptionMessage";
        private const int MEASUREMENT_DATA_LINE_SIZE = 130;
        private const int LOGGING_FILE_HEADER_SIZE = 4096;
        private const int LOGGING_TIME = 60;    // connectionマネージャより一分毎のステータスを取得
        private const int MIN_DISC_SPACE = 1024 * 1024 * 100;	//	空き容量確認値は100MB
        private const int SAFETY_DISC_SPACE = 1024 * 1024 * 10;	//	空き容量安全値は10MB

        /// <summary>
        /// Because this is a const true, any code that tests it is fixed at compile time and cannot
        /// be switched off at run time.
        /// </summary>
        private const bool DEBUG_LOG = true;
        #endregion

        #region フィールド
        
        /// <summary>
        /// IsSetting is derived only from whether this reference is non-null.
        /// </summary>
        private OscilloscopeSettingViewModel settingVM_;
        private bool isFileOpen_;
        /// <summary>
        /// TimeRange falls back to this object's MaxStorageTime. The save path reads its time-scale
        /// list and per-channel graph lists, so saving needs it to be non-null.
        /// </summary>
        private WindowSettings.OscTest.Oscilloscope oscData_;

        //描画用タイマー
        private DispatcherTimer drawTimer_;
        private DrawNotification drawNotification_;
        //データキュー
        private GraphDataQueue graphDataQueue_;
        private GraphIODataQueue graphIODataQueue_;

		//グラフが存在するかどうか
		private bool existsGraph_;
		//[2010/12/06]移動量にトリガー前が含まれるフェールセーフが入っていない対策のための追加            
		private int triggerCount_;

		//1.8版　自動保存時にデータがずれて保存されてしまい、シュミレーション出来なくなる対応
		private GraphData graphData_;
		private GraphIOData graphIOData_;

        /// <summary>
        /// IsMeasuring is derived only from whether this reference is non-null, so clearing it is
        /// what makes the window report that no measurement is running.
        /// </summary>
        private IOscilloscope measuringTask_;
        /// <summary>
        /// When this list is non-empty, CreateOutputOscilloData computes the saved start time from
        /// the measurement data rather than taking it from a loaded file.
        /// </summary>
        private List<MeasurementData> measuredDataList_;
        private List<MeasurementIOData> measuredIODataList_;
        private MeasurementDataQueue triggerDataQueue_;
        //1回測定後に最適なタイミングでトリガーする機能へと変更
        private MeasurementDataQueue onceTriggerDataQueue_;
        private MeasurementDataQueue tmpOnceTriggerDataQueue_;
        //連続測定時に、トリガー機能時のトリガー前に発生した最大値・最小値を残しておくためelement
        //直前のデータ元へのポインタを持つようにして、外部から上書きされても、最大最小判定に使えるようにする
        private MeasurementData prevRecievedData_;

        private int measurementDataSize_;
        private int outputDataSize_;		//32に丸められる。
        private int triggerDataSize_;		//32に丸められる。

        //最終的に受信したデータ量
        private int recievedDataSize_;		//受信データ量

        //トリガー後に需給したデータ量
        private int triggerRecievedDataSize_;

        private bool isTrigger_;
        //[2010/9/9]グラフが表示されない不具合対策
        private bool isInfinityMeasuring_;

        private StatusProvider statusProvider_;
        /// <summary>
        /// These four status lists are saved only when no file has been loaded, that is when
        /// inputOscData_ is null. Otherwise the loaded file's lists are written instead.
        /// </summary>
        private List<DeviceStatus> deviceStatusList_;
        private List<AlarmWarningStatus> alarmWarningStatusList_;
        private List<DeviceStatus> encoderStatusList_;
        private List<DeviceStatus> motorStatusList_;
        /// <summary>
        /// Data read from an opened file. When non-null, saving copies its device, alarm, encoder
        /// and motor status lists and its measurement result. It also supplies the start time when
        /// there are no live measurements.
        /// </summary>
        private InputOscilloData inputOscData_;

        /// <summary>
        /// Errors are kept per source: two service errors and one connection error, each in its own
        /// field so one does not overwrite another.
        /// </summary>
        private ServiceException measuringError_;
        private ServiceException loggingError_;
        private ConnectionException connectionError_;

        private bool hasStopRequest_;
        private bool canBackupSetting_;
        #endregion

        #region インタラクション

        /// <summary>
        /// The SaveFileRequest getter creates this lazily. Save(double[]) raises it through the
        /// field and does not create it.
        /// </summary>
        private InteractionRequest<SelectSaveFileNotification> saveFileRequest_;
        private InteractionRequest<OpenNewWindowNotification> openOscRequest_;
        private InteractionRequest<OpenNewWindowNotification> openProgressReportWindowRequest_;
        private InteractionRequest<OpenNewWindowNotification> openOscSettingRequest_;
        private InteractionRequest<OpenNewWindowNotification> openGraphSettingRequest_;
        private InteractionRequest<OpenNewWindowNotification> openSelectSaveModeDialogRequest_;

        private InteractionRequest<UpdateGraphNotification> updateGraphRequest_;
        private InteractionRequest<DrawConditionNotification> initDrawConditionRequest_;
        private InteractionRequest<DrawNotification> drawRequest_;
		private InteractionRequest<DrawNotification> drawTriggerRequest_;

        #endregion

        #region ファイルメニュー
        /// <summary>
        /// The command parameter is the array of scroll positions that Save(double[]) stores before
        /// the dialog opens.
        /// </summary>
        private DelegateCommand<double []> onSaveCommand_;
        #endregion

        #region 設定メニュー
        private DelegateCommand onOpenOscilloSettingCommand_;
        private DelegateCommand onOpenGraphSettingCommand_;
        #endregion

		#region 測定ボタン
		private DelegateCommand onSwitchMeasuringStatusCommand_;
		#endregion

        //カーソル積分値用
        private UnitProvider StartunitProvider;


        //損失トルクなど無効なデータとして判定する閾値
        const string INVALID_DATA = "1.0";
        const string INVALID_DATA2 = "0.01";


        //[2010/12/29] 測定設定パネルの初期化用 
        //余計なデータが入っていて制御できないエラーが発生するため、
        //初期値は最小値選択されるように1をは代入

        const int minTime = 1;
        const int maxTime = 999999;

        //------------トレーニング調整用----------

        double PermitAdjust;
        int DirectionIndex_;
        bool Shortadjust_;
        bool StopperCheck_;
        bool OscAutoSave_;

        //r3自動からの追加デバイスここから↓

        const int POSITIONING_TEST_STOP_VALUE = 0;

        const int FORCED_STOP_COMMAND = 0;
        const int SELF_CHECK_EXE_COMMAND = 5;
        const int IS_SELF_CHECK_MODE = 1;

        protected const string MSG_KEY_USB_ERR = "commonUsbAccessError";
        protected const string MSG_KEY_DIFF_DEVICE = "commonDifferentSeriesError";

        private ZalroRo.Application.Usb.Usb usb;
        private DataSet data_;
        private const Application.Usb.Usb.DeviceTypes SettingUnitDevicetype = Application.Usb.Usb.DeviceTypes.Data;
        private const int SettingUnitDevicenum = 946; //3B2
        private int commandUnit;
        private int settingUnit;
        private int numerator;
        private int denominator;
        private double dividendratio;//移動量算出用
        private double movecorrection;//移動量補正値
        private int series;

        private const Application.Usb.Usb.DeviceTypes RDevicetype = Application.Usb.Usb.DeviceTypes.R;
        private const Application.Usb.Usb.DeviceTypes DDevicetype = Application.Usb.Usb.DeviceTypes.Data;
        private const DeviceValueTypes WordDevice = DeviceValueTypes.Word;
        private const DeviceValueTypes LongDevice = DeviceValueTypes.Long;

        // モータ種別
        private const int MotorTypeDevicenum = 5020; //139C
        // モータ定格電流
        private const int RatedCurrentDevicenum = 5024; //13A0
        // モータ最大電流値
        private const int MotorMaxCurrentDevicenum = 5026; //13A2
        
        // モータ基本速度
        private const int RatedSpeedDevicenum1 = 5028; //13A4

        // 定格トルク定数[%/A]
        private const int TorqueConstDevicenum = 5030; //13A6
        // エンコーダパルス数
        private const int EncoderPulseDevicenum = 5122; //1402
        // ポールセンサ分解能
        private const int PoleSensorDevicenum = 5136; //1410
        // モータ定格速度
        private const int RatedSpeedDevicenum2 = 5134; //140E
        // モータ最大トルク
        private const int MaxTorqueDevicenum = 5160; //1428
        // モータ最小トルク
        private const int MinTorqueDevicenum = 5162; //142A
        // モータ定格(最大)速度
        private const int RatedSpeedDevicenum3 = 5164; //142C
        // イナーシャ範囲 5320
        private const int InertiaRangeDevicenum = 5320; //14C8

        // Pゲイン164
        private const int P164Devicenum = 5328; //14D0
        // SshapeTiem２
        private const int SshapeTime2Devicenum = 5358; //14EE
        // 低速ゲイン切替え
        private const int LowGainChangeDevicenum = 5422; //152E
        // 速度ゲイン
        private const int SpeedGainDevicenum = 5428;  //1534
        // 速度方偉積
        private const int SpeedIntegralDevicenum = 5430;  //1536

        // 低速速度ゲイン
        private const int LowSpeedGainDevicenum = 5438;  //153E
        // 低速速度誤差偉算
        private const int LowSpeedIntegralDevicenum = 5440;  //1540

        // 位置ゲイン
        private const int PositionGainDevicenum = 5450;  //154A
        // 低速位置ゲイン
        private const int LowPositionGainDevicenum = 5452;  //154C

        // 位置FF量
        private const int PosLoopFFDevicenum = 5458;  //1552

        // 負荷イナーシャ
        private const int LoadInertiaDevicenum = 5462; //1556
        // 粘性摩擦
        private const int ViscousFrictionDevicenum = 5464; //1558
        private const int IneatiaViscousFFDevicenum = 5466; //155A

        // 0次ゲイン切替え周波数
        private const int Gain0NotchDevicenum = 5472;  //1560

        // TIM用トルク時定数1
        private const int TorqueFilterDevicenum = 5660;  //161C
        // TIM用Qファクタ1
        private const int Notch1Devicenum = 5662;  //161E
        // TIM用Qファクタ3
        private const int Notch2Devicenum = 5664;  //1620
        // TIM用より積分ゲイン
        private const int Notch3Devicenum = 5666;  //1622
        // TIM用より偏差
        private const int Notch4Devicenum = 5668;  //1624
        // 速度FBフィルタ
        private const int FBfilterDevicenum = 5684;  //1634

        // PLSSshapeタイム1
        private const int PLSSshapeTime1Devicenum = 5940;  //1734

        // 加速時間
        private const int AccTimeDevicenum = 6040;  //1798
        // 減速時間
        private const int DecTimeDevicenum = 6042;  //179A
        
        // Sshapeタイム1
        private const int SshapeTime1Devicenum = 6044;  //179C

        // SEL0インダイレクトトルク制限値
        private const int SEL0TorqueLimitDevicenum = 6046;  //179E

        // 停止位置
        private const int StoppingTimeDevicenum = 6208;  //1840
        // 始点位置
        private const int StartPosDevicenum = 6210;  //1842

        // 範囲上限TIM1
        private const int PositioningAmountDevicenum = 6212;  //1844
        // 目標速度TIM1
        private const int PositioningSpeedDevicenum = 6214;  //1846
        // 始動点速度TIM1
        private const int StartPosSpeedDevicenum = 6216;  //1848

        // 偏差範囲
        private const int DeviationRange1Devicenum = 6306;  //18A2

        // P直線タイム1
        private const int NETSshapeTime1Devicenum = 6646;  //19F6

        // （速度）
        private const int FBfilterSettingDevicenum = 7518;  //1D5E

        // チューニングレベル
        private const int TuningLvDevicenum = 960;  //3C0

        // 速度FBフィルタ設定
        // 再起動後の設定値変更要求
        private const int ReqFBfilterDevicenum = 978;  //3D2

        private const int RAMtoRomNum = -5000;

        // モータの最大電流値
        public double MotorMaxCurrent;

        public double MotorMinCurrent;
        // モータ基本速度
        private double RatedSpeed;//最大スピードあり[r/min]の値

        // 負荷イナーシャ
        private double LoadInertia;
        // イナーシャ範囲
        private int InertiaRange;
        // 粘性摩擦
        private double ViscousFriction;
        // （速度）
        private int FBfilterSetting;

        //FB設定値
        private bool FBupdateflag;

        //高速試験までの調整
        public int ATEndstep;

        // エンコーダパルス数
        private int EncoderPulse;

        //調整確定後処理用
        private double targetDiff;//目標値と測定値の差分

        public int passCount;
        private int adjustCount;
        public int passCheckCount;

        //検出指令値,応答値
        private double SettlingTime;

        //定数制約による600us未満の出力対応
        private double Positioningtime;

        private int GetInertiaEnableCount;

        //---------------------------------------------
        //r3自動からの追加デバイスここまで↑

        //r3自動と同等の軌道確認作業追加分20110406----------------ここから↓
        private int InertiaIdentifydfail;
        private int InertiaCumulative;
        private int InertiaCount;

        private double InertiaAverage;
        public double oldfrequency;
        public double nowfrequency;
        public double endfrequency;

        private bool CheckInertiafinish;

        private int CheckInertiastep;

        private int chatcount;

        //2ｖｆ時のトルク診断用
        private int CheckTrqCount;
        private int trycount;
        private double Aveacctrq;//試運転終了まで1秒間50回の記録を、加速と原則トルクそれぞれ50秒分
        private double Avedectrq;
        private bool trqUpflag;
        private int trqngcount;

        private int CheckTrqCountstep1;
        //------------------------------------------------------------------------------

        //ルート位置制限
        private bool dontupTorque;

        //保存してから調整終了にしたかどうか
        private bool CloseWindowRun;

        private int rambackupStoptime;
        private int rambackupMove;
        private int rambackupSpeed;
        private int rambackupAcctime;
        private int rambackupDectime;
        private int rambackupS1time;
        private int rambackupS2time;
        private int rambackupPeakTorque;
        private int rambackupPeakTorqueN;
        private bool backupdone;
        private double[] scrolldata;

        public double dataResolution;

        private const int ERROR_CODE_0 = 0;

        #region プロパティ

        /// <summary>
        /// Raises PropertyChanged on every set, even when the value is unchanged. A successful save
        /// sets it from CreateTitle with the saved file name.
        /// </summary>
        public string WindowTitle {
            get { return this.windowTitle_; }
            set {
                this.windowTitle_ = value;
                RaisePropertyChanged(() => WindowTitle);
            }
        }

        //[2010/9/9]グラフ描画が消える不具合対策――OscDrawTestプロジェクト
        public bool IsMeasuring {
            get { return measuringTask_ != null;}
        }

        public bool IsSetting {
            get { return settingVM_ != null; }
        }

        /// <summary>
        /// チャンネル一覧を取得する。
        /// </summary>
        public List<ChannelSettingViewModel> ChannelList {
            // ChannelList, Measurement, Trigger and TriggerTarget all forward to condition_, so
            // they can be read only after condition_ is assigned.
            get { return condition_.ChannelList; }
        }

        /// <summary>
        /// 測定設定を取得する。
        /// </summary>
        public MeasurementSettingViewItem Measurement {
            get { return condition_.Measurement; }
        }

        /// <summary>
        /// トリガ設定を取得する。
        /// </summary>
        public TriggerSettingViewItem Trigger {
            get { return condition_.Trigger; }
        }

        /// <summary>
        /// トリガ対象を取得する。
        /// </summary>
        public MeasuringTargetViewItem TriggerTarget {
            get { return condition_.TriggerTarget; }
        }

        /// <summary>
        /// Like WindowTitle, this notifies on every assignment without comparing against the old
        /// value.
        /// </summary>
        public string ConditionToolTip {
            get { return this.conditionToolTip_; }
            set {
                conditionToolTip_ = value;
                RaisePropertyChanged(() => ConditionToolTip);
            }
        }

        public double TimeRange {
            get {
                // With a valid trigger, the range is the configured measurement time. Without one,
                // it is the stored maximum time from the window settings, or 0 when no settings
                // are loaded. Example: trigger off and oscData_ null returns 0.
                if(Trigger.IsValid) {
                    return Measurement.MeasurementTime.Value;
                }
                else if (oscData_ != null) {
                    return oscData_.Condition.MaxStorageTime;
                }
                return 0;
            }
        }

        public GraphViewModel GraphVM { get; set; }
        public GraphSettingViewModel GraphSetting {
            // GraphSetting and CursorVM both dereference GraphVM, so GraphVM must be assigned
            // before either is read. The save path reads both.
            get { return GraphVM.SettingVM; }
        }

        public CursorViewModel CursorVM {
            get { return GraphVM.Cursor; }
        }

        public bool IsFileOpen {
            get { return isFileOpen_; }
        }

        public WindowSettings.OscTest.Oscilloscope OscData {
            get { return oscData_; }
        }

        public GraphDataQueue GraphDataQueue {
            get { return this.graphDataQueue_; }
        }

		public GraphIODataQueue GraphIODataQueue {
			get { return this.graphIODataQueue_; }
		}

        public bool ExistsGraph {
            get { return this.existsGraph_; }
        }

        //凡例
        public GraphLegendViewModel[] Legends {
            get { return this.graphLegends_; }
        }

        public string SavedFilePath { get; private set; }

        public string OpenedFilePath { get; private set; }

        /// <summary>
        /// Becomes true only after a write in Save(string, bool, bool) completes without a
        /// ServiceException.
        /// </summary>
        public bool IsSaved {
            get { return this.isSaved_; }
        }

		//[2010/12/06]移動量ｘ２になる不具合対策のため追加
		public int TriggerCount {
			get {return this.triggerCount_;}
		}

        public string[] IOChName { get; set; }

        #endregion

        #region インタラクション

        /// <summary>
        /// Each interaction request below is created on first read and the same instance is
        /// returned afterwards, so the view and the view model share one object per request.
        /// </summary>
        public IInteractionRequest SaveFileRequest {
            get {
                if(saveFileRequest_ == null) {
                    this.saveFileRequest_ = new InteractionRequest<SelectSaveFileNotification>();
                }
                return this.saveFileRequest_;
            }
        }

        public IInteractionRequest OpenOscRequest {
            get {
                if(openOscRequest_ == null) {
                    this.openOscRequest_ = new InteractionRequest<OpenNewWindowNotification>();
                }
                return this.openOscRequest_;
            }
        }

        public IInteractionRequest OpenProgressReportWindowRequest {
            get {
                if(openProgressReportWindowRequest_ == null) {
                    openProgressReportWindowRequest_ = new InteractionRequest<OpenNewWindowNotification>();
                }
                return this.openProgressReportWindowRequest_;
            }
        }

        public IInteractionRequest OpenOscSettingRequest{
            get {
                if(openOscSettingRequest_ == null) {
                    openOscSettingRequest_ = new InteractionRequest<OpenNewWindowNotification>();
                }
                return openOscSettingRequest_;
            }
        }

        public IInteractionRequest OpenGraphSettingRequest{
            get {
                if(openGraphSettingRequest_ == null) {
                    openGraphSettingRequest_ = new InteractionRequest<OpenNewWindowNotification>();
                }
                return openGraphSettingRequest_;
            }
        }

        public IInteractionRequest OpenSelectSaveModeDialogRequest {
            get {
                if(openSelectSaveModeDialogRequest_ == null) {
                    openSelectSaveModeDialogRequest_ = new InteractionRequest<OpenNewWindowNotification>();
                }
                return this.openSelectSaveModeDialogRequest_;
            }
        }

        public IInteractionRequest UpdateGraphRequest {
            get {
                if(updateGraphRequest_ == null) {
                    this.updateGraphRequest_ = new InteractionRequest<UpdateGraphNotification>();
                }
                return this.updateGraphRequest_;
            }
        }

        public IInteractionRequest InitDrawConditionRequest {
            get {
                if(initDrawConditionRequest_ == null) {
                    this.initDrawConditionRequest_ = new InteractionRequest<DrawConditionNotification>();
                }
                return this.initDrawConditionRequest_;
            }
        }

        public IInteractionRequest DrawRequest { 
            get {
                if(drawRequest_ == null) {
                    this.drawRequest_ = new InteractionRequest<DrawNotification>();
                }
                return this.drawRequest_;
            }
        }

		public IInteractionRequest DrawTriggerRequest {
			get {
				if(drawTriggerRequest_ == null) {
					 this.drawTriggerRequest_ = new InteractionRequest<DrawNotification>();
				}
				return this.drawTriggerRequest_;
			}
		}


		#endregion

        #region ファイルメニュー
        
        /// <summary>
        /// The command is created once on first read. Executing it calls Save(double[]) with the
        /// command parameter.
        /// </summary>
        public System.Windows.Input.ICommand SaveCommand {
            get {
                if(onSaveCommand_ == null) {
                    this.onSaveCommand_ = new DelegateCommand<double[]>(this.Save);
                }
                return this.onSaveCommand_;
            }
        }

        private void Save(double[] scrollValues) {
            // Both extensions come from resource lookups keyed by the driver series held in
            // GlobalVariableSet.
            string oscExt = CreateOscExtention();
            string csvExt = CreateCsvExtention();
            // Stored before the dialog opens because CreateOutputCondition and
            // CreateOutputChannelList read this array while the output data is assembled.
            this.scrollValueList_ = scrollValues;

            SelectSaveFileNotification notification = new SelectSaveFileNotification();
            notification.DefaultExt = oscExt;
            notification.Filter = CreateFileFilter(oscExt, csvExt);
            notification.InitialDirectory = CreateInitialDirecotyPath();
            notification.RestoreDirectory = true;
            // The callback runs after the dialog closes. A cancelled dialog leaves Confirmed
            // false, and nothing is written or updated.
            this.saveFileRequest_.Raise(notification, n => {
                if(!notification.Confirmed) {
                    return;
                }
                string filePath = notification.FileName;
                // CSV is chosen only when the lower-cased extension of the chosen path equals a
                // dot plus csvExt. Any other extension, or none, writes the oscilloscope format.
                // Example: "run.CSV" becomes ".csv" and matches when csvExt is "csv".
                bool isCsv = Path.GetExtension(filePath).ToLower() == string.Format(".{0}", csvExt);
                // A full-range save: with isBetweenCursors false, all data is kept and the scroll
                // values are recorded.
                Save(filePath, isCsv, false);
            });
        }

        /// <summary>
        /// When isBetweenCursors is true, the measurement list is trimmed to the cursor span and no
        /// condition scroll value is written.
        /// </summary>
        private void Save(string filePath, bool isCsv, bool isBetweenCursors) {
            IOscTestService service = ServiceFactory.Instance.GetService<IOscTestService>(this.Connection);
            // Built before the try block, so an exception thrown while assembling the data is not
            // handled by the ServiceException handler below.
            OutputOscilloData outputData = CreateOutputOscilloData(filePath, isBetweenCursors);
            try {
                if(!isCsv) {
                    service.WriteOscilloDataFile(outputData);
                }
                else {
                    service.WriteCsvFile(outputData, CreateConverterList());
                }
                // These four updates run only after the write returns. The stored current
                // directory is the full file path, not just its folder.
                Settings.SetValue("currentdirectory", filePath, true);
                WindowTitle = CreateTitle(Path.GetFileName(filePath));
                SavedFilePath = filePath;
                this.isSaved_ = true;
            }
            catch(ServiceException ex) {
                // Only ServiceException is handled here. The user sees the message, and the title,
                // SavedFilePath and isSaved_ keep their previous values.
                ShowErrorMessage(ex.MessageKey, ex.MessageArgs);
            }
        }

        /// <summary>
        /// Looks up the CSV extension for the current driver series across all functions and motor
        /// classes.
        /// </summary>
        private string CreateCsvExtention() {
            return ResourceUtility.GetExtension(
                GlobalVariableSet.Instance.GetStringValue(GlobalVariableSet.GlobalKeys.DriverSeriesKey),
                ResourceUtility.FUNCTION_ALL,
                ResourceUtility.FileType.DAT_OscilloscopeCsv,
                ResourceUtility.MOTORCLS_ALL,
                string.Empty,
                true);
        }

        private string CreateFileFilter(string oscExt, string csvExt) {
            string oscFilter = CreateOscFileFilter(oscExt);
            // Both halves are built with CreateOscFileFilter and joined with '|' into one filter
            // string, with the oscilloscope entry first.
            string csvFilter = CreateOscFileFilter(csvExt);
            return string.Format("{0}|{1}", oscFilter, csvFilter);
        }

        private OutputOscilloData CreateOutputOscilloData(string filePath, bool isBetweenCursors) {
            OutputOscilloData outputData = new OutputOscilloData();
            outputData.FilePath = filePath;
            outputData.OscData = CreateOscPosTestData(isBetweenCursors);
            outputData.MeasurementDataList = CreateMeasuredDataList();
            outputData.MeasurementIODataList = CreateMeasuredIODataList();
            // The start time is chosen in this order: computed from the count of the built
            // measurement list when live measurements exist, otherwise the loaded file's start
            // time, otherwise the type's default value.
            if(measuredDataList_ != null && measuredDataList_.Count > 0) {
                outputData.StartTime = CalculateStartTime(outputData.MeasurementDataList.Count);
            }
            else if(inputOscData_ != null) {
                outputData.StartTime = inputOscData_.StartTime;
            }
            // Cursor trimming runs last and replaces any start time chosen above with
            // CursorVM.MinTime, so the saved data begins at the cursor span.
            if(isBetweenCursors && outputData.MeasurementDataList != null) {
                outputData.MeasurementDataList = TrimMeasurementDataListByCursors(outputData.MeasurementDataList);
                outputData.StartTime = CursorVM.MinTime;
            }
            return outputData;
        }

        private OscTestIO.OscTestData CreateOscPosTestData(bool isBetweenCursors) {
            OscTestIO.OscTestData oscTestData = new OscTestIO.OscTestData();
            oscTestData.Software = CreateOutputSoftware();
            oscTestData.Condition = CreateOutputCondition(isBetweenCursors);
            // Both GraphVM.TimeScaleIndex and the list's InitIndex are written one lower than
            // their in-memory values; see CreateOutputTimeScaleIndex.
            oscTestData.TimeScaleIndex = CreateOutputTimeScaleIndex(GraphVM.TimeScaleIndex);
            oscTestData.TimeScaleInitIndex = CreateOutputTimeScaleIndex(oscData_.TimeScaleList.InitIndex);
            oscTestData.Channels = CreateOutputChannelList();
            oscTestData.IOChannels = CreateOutputIOChannelList();
            oscTestData.Channel4sel = CreateOutputIOChannel4();
            oscTestData.MeasurementResult = CreateOutputMeasurementResult();
            oscTestData.DrawingOrders = CreateOutputDrawingOrder();
            oscTestData.Device = CreateOutputDevice();
            // Set to true so that the cursor list is marked as present in the output, following
            // the *Specified pattern used for optional members.
            oscTestData.CursorInfosSpecified = true;
            oscTestData.CursorInfos = CreateOutputCursorInfo();
            // A loaded file's status lists take precedence over the session's lists. The two
            // sources are never merged.
            if(inputOscData_ != null) {
                OscTestIO.OscTestData inputData = inputOscData_.OscData;
                oscTestData.DeviceStatusList = inputData.DeviceStatusList;
                oscTestData.AlarmWarningStatusList = inputData.AlarmWarningStatusList;
                oscTestData.EncoderStatusList = inputData.EncoderStatusList;
                oscTestData.MotorStatusList = inputData.MotorStatusList;
            }
            else {
                oscTestData.DeviceStatusList = deviceStatusList_;
                oscTestData.AlarmWarningStatusList = alarmWarningStatusList_;
                oscTestData.EncoderStatusList = encoderStatusList_;
                oscTestData.MotorStatusList = motorStatusList_;
            }
            return oscTestData;
        }

        private List<OscTestIO.CursorInfo> CreateOutputCursorInfo() {
            List<OscTestIO.CursorInfo> cursorInfoList = new List<OscTestIO.CursorInfo>();
            // Adds one entry per cursor in list order. The name is the cursor's caption, and
            // visibility mirrors IsValid.
            for(int i = 0; i < CursorVM.CursorList.Count; i++) {
                OscTestIO.CursorInfo cursorInfo = new OscTestIO.CursorInfo();
                cursorInfo.name = CursorVM.CursorList[i].Caption;
                // Rounds to five decimal places using Math.Round, which rounds midpoints to even.
                // Example: 0.1234567 times 100000 is 12345.67, which rounds to 12346 and is stored
                // as 0.12346.
                cursorInfo.time = Math.Round(CursorVM.CursorList[i].Time.Value * 100000d) / 100000d;
                cursorInfo.visible = CursorVM.CursorList[i].IsValid;
                cursorInfoList.Add(cursorInfo);
            }
            return cursorInfoList;
        }

        private Software CreateOutputSoftware() {
            Software software = new Software();
            // The version is taken from the process's entry assembly rather than from the assembly
            // that holds this class.
            Assembly assembly = Assembly.GetEntryAssembly();
            software.Version = assembly.GetName().Version.ToString();
            return software;
        }

        private OscTestIO.MeasurementCondition CreateOutputCondition(bool isBetweenCursors) {
            OscTestIO.MeasurementCondition condition = new OscTestIO.MeasurementCondition();
            List<GraphSettingCursorViewItem> cursorColorList = GraphSetting.LineColorCursorList;
            // Reads the first two cursor colour entries, so the list needs at least two items.
            // Colours are stored as hexadecimal strings.
            condition.CursorAColor = cursorColorList[0].LineColor.Color.ToHexadecimal();
            condition.CursorBColor = cursorColorList[1].LineColor.Color.ToHexadecimal();
            condition.DataResolution = Measurement.DataResolution.Value;
            condition.MeasurementTime = Measurement.MeasurementTime.Value;
            condition.TimeScale = GraphVM.TimeScale.Value;
            condition.IsValidTrigger = Trigger.IsValid;
            // The trigger type enum is narrowed to a byte for the output model.
            condition.TriggerType = (byte)Trigger.TriggerType;
            condition.TriggerDelayTime = Trigger.DelayTimeValue;
            condition.TriggerTarget = Trigger.Target.ChannelNo;
            condition.IsTriggerTimingOn = Trigger.IsTimingOn;
            condition.IsTriggerTimingOnSpecified = true;
            condition.TriggerTreshold = Trigger.Target.ActualMeasuringTarget.TriggerThresoldValue;
            // A scroll value is recorded only for full saves. A cursor-span save leaves
            // ScrollValueSpecified false.
            if(!isBetweenCursors) {
                // Element 4 of the scroll array supplies this value, so the array needs at least
                // five entries. Math.Floor rounds toward negative infinity: 0.1234567 gives
                // 0.12345, and -0.1234567 gives -0.12346.
                condition.ScrollValue = Math.Floor(scrollValueList_[4] * 100000d) / 100000d;
                condition.ScrollValueSpecified = true;
            }
            return condition;
        }

        private int CreateOutputTimeScaleIndex(int timeScaleIndex) {
            // Saved indexes are one lower than in-memory indexes. For example, in-memory 3 is
            // written as 2, and 0 would be written as -1.
            return timeScaleIndex - 1;
        }

        private OscTestIO.MeasurementResult CreateOutputMeasurementResult() {
            // A loaded file's result object is returned as is, so it is saved exactly as it was
            // read.
            if(inputOscData_ != null) {
                return inputOscData_.OscData.MeasurementResult;
            }
            OscTestIO.MeasurementResult result = new OscTestIO.MeasurementResult();
            result.DataResolution = Measurement.DataResolution.Value;
            UnitProvider unitProvider = condition_.UnitProvider;
            result.UnitIndex = unitProvider.CaptionValue;
            result.PrecisionIndex = unitProvider.PrecisionValue;
            // The motor type is written as 0. The driver type is a fixed prefix followed by the
            // model string from GlobalVariableSet.
            result.MotorType = 0;
            string driverModel = GlobalVariableSet.Instance.GetStringValue(GlobalVariableSet.GlobalKeys.DriverModel);
            result.DriverType = string.Format("VPH{0}", driverModel);
            result.MaxSpeed = condition_.MaxSpeed;
            result.RatedTorque = condition_.RatedTorque;
            return result;
        }

        private List<OscTestIO.Channel> CreateOutputChannelList() {
            List<OscTestIO.Channel> outputChannelList = new List<OscTestIO.Channel>();
            List<GraphSettingChannelViewItem> lineColorList = GraphSetting.LineColorChannelList;
            List<Channel> channelSettingList = oscData_.ChannelList.ValueList;
            // ChannelList, the line colour list, the window channel list and scrollValueList_ are
            // indexed in parallel, so each needs at least as many entries as ChannelList.
            for(int i = 0; i < ChannelList.Count; i++) {
                OscTestIO.Channel outputChannel = ChannelList[i].ToOutputData();
                GraphSettingChannelViewItem lineColor = lineColorList[i];
                outputChannel.LineColor = lineColor.LineColor.Color.ToHexadecimal();
                WindowSettings.OscTest.Graph graph = channelSettingList[i].Graph;
                outputChannel.OffsetInitIndex = graph.OffsetList.InitIndex;
                outputChannel.ScaleInitIndex = graph.ScaleList.InitIndex;
                // Uses the same five-decimal floor as the condition scroll value. Channel i uses
                // scroll entry i, so with four channels entries 0 to 3 go to channels and entry 4
                // goes to the condition.
                outputChannel.ScrollValue = Math.Floor(scrollValueList_[i] * 100000d) / 100000d;
                outputChannel.ScrollValueSpecified = true;
                outputChannelList.Add(outputChannel);
            }
            return outputChannelList;
        }

        private List<OscTestIO.IOChannel> CreateOutputIOChannelList() {
            List<OscTestIO.IOChannel> ioChannelList = new List<OscTestIO.IOChannel>();
            // Always writes eight IO channels numbered 1 to 8. Each takes its selected item from
            // selectedIndexCh of the fourth ChannelList entry, so that entry must exist and hold
            // at least eight selections.
            for(int i = 0; i < 8; i++) {
                OscTestIO.IOChannel ioChannel = new OscTestIO.IOChannel();
                ioChannel.MeasuringTargetItemNo = ChannelList[3].selectedIndexCh[i];
                ioChannel.No = i + 1;
                ioChannelList.Add(ioChannel);
            }
            return ioChannelList;
        }

        private List<OscTestIO.Channel4sel> CreateOutputIOChannel4() {
            List<OscTestIO.Channel4sel> channel4List = new List<OscTestIO.Channel4sel>();
            // Always returns a list with exactly one entry whose No is 0. No other property of
            // that entry is set here.
            OscTestIO.Channel4sel channel4 = new OscTestIO.Channel4sel();
            channel4.No = 0;
            channel4List.Add(channel4);
            return channel4List;
        }

        #endregion
    }
}
