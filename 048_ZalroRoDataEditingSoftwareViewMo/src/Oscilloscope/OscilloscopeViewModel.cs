/*
 * Drives an oscilloscope window in one of two modes: a single shared live-measurement instance, or
 * separate file-viewer instances that show a saved data file. In live mode, OnInitialize loads the
 * window settings and device maxima. StartMeasuring then pushes the current condition to the
 * oscilloscope service, creates a measuring task and subscribes to its events. The task's
 * callbacks turn raw samples into graph queues, optionally gated by a trigger, while a
 * DispatcherTimer raises draw requests until the task stops. On stop, the task's buffered data and
 * device status replace the fields, and Save writes either all of the data or only the cursor
 * range as an oscilloscope file or as CSV. Setting changes arrive through the setting window's
 * SettingEnd event, which rebuilds or clears the graph.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Windows.Input;
using System.Windows.Threading;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;
using ZalroRo.Application.Data;
using ZalroRo.Application.Usb;
using ZalroRo.Application.Windows;
using ZalroRo.Application.Xml;
using ZalroRo.Common.Config;
using ZalroRo.Common.Graph;
using ZalroRo.Common.Mvvm.Interactivity.InteractionRequest;
using ZalroRo.DataEditingSoftware.ViewModels.Interactivity.InteractionRequest.Oscilloscope;
using ZalroRo.DeviceControlTask;
using ZalroRo.DeviceValue;
using ZalroRo.Service;
using ZalroRo.Service.IOData;
using ZalroRo.Service.Oscilloscope;
using ZalroRo.Service.UnitSystem;
using OscIO = ZalroRo.Service.IOData.Oscilloscope;
using DeviceStatus = ZalroRo.Service.IOData.DeviceStatus;

namespace ZalroRo.DataEditingSoftware.ViewModels.Oscilloscope
{
    /// <summary>
    /// OscilloscopeWindowのビュー情報を管理するクラス
    /// </summary>
    public class OscilloscopeViewModel : ViewModelBase
    {
        /// <summary>
        /// Event id passed with every Logger call in this class, so all of its errors and
        /// information entries share one id.
        /// </summary>
        private const int LOG_EVENT_ID = 101020121;

        /// <summary>計測画面のインスタンス（ファイル表示用は別に作る）</summary>
        private static OscilloscopeViewModel instance_;

        /// <summary>
        /// Fixed at construction: true for file viewers, which skip the device reads, the status
        /// provider and measuring, and which never touch the shared instance_.
        /// </summary>
        private readonly bool isFileOpen_;
        /// <summary>
        /// Replaced as a whole in OnSettingEnd by the setting window's confirmed condition;
        /// ChannelList, Measurement and Trigger read through it, so they follow the replacement.
        /// </summary>
        private MeasurementConditionViewItem condition_ = new MeasurementConditionViewItem();
        private WindowSettings.Oscilloscope.Oscilloscope oscData_;
        /// <summary>
        /// Filled only by the file load and read by ReflectInputData; a file viewer also copies its
        /// result and status lists unchanged into any file it saves.
        /// </summary>
        private OscIO.OscilloscopeData inputOscData_;
        /// <summary>
        /// Non-null exactly between StartMeasuring and OnMeasuringStopped; IsMeasuring and CanClose
        /// are derived from it.
        /// </summary>
        private IOscilloscope measuringTask_;
        /// <summary>
        /// Full data set after a stop or a file load. It is null before the first measurement,
        /// during a measurement, and after a setting change that clears the graph; Save does
        /// nothing while it is null.
        /// </summary>
        private List<MeasurementData> measuredDataList_;
        private List<MeasurementIOData> measuredIODataList_;
        /// <summary>
        /// Rolling buffers of one measurement window (measurementDataSize_ samples) that keep the
        /// newest samples until a trigger window is complete.
        /// </summary>
        private MeasurementDataQueue triggerDataQueue_;
        private MeasurementIODataQueue triggerIODataQueue_;
        /// <summary>
        /// Copy of the previous sample, kept so JudgeTrigger can compare two consecutive values of
        /// the trigger channel.
        /// </summary>
        private MeasurementData prevRecievedData_;
        /// <summary>
        /// Queues handed to the view by the draw timer and by update notifications; they are
        /// rebuilt at start, at file load and on a setting change that keeps the data.
        /// </summary>
        private GraphDataQueue graphDataQueue_;
        private GraphIODataQueue graphIODataQueue_;
        /// <summary>
        /// Scratch objects reused for every sample on the non-trigger path, whereas the trigger
        /// path creates a new object for each sample it emits.
        /// </summary>
        private GraphData graphData_;
        private GraphIOData graphIOData_;
        private DispatcherTimer drawTimer_;
        /// <summary>
        /// Shared between the trigger callback, which sets ExistsTriggerGraph, and the timer, which
        /// raises and then resets it; both sides lock graphDataQueue_.
        /// </summary>
        private DrawNotification drawNotification_;
        /// <summary>
        /// Becomes true on the first timer tick or after a file load, and false at start or when a
        /// setting change clears the graph; it is passed to the setting window.
        /// </summary>
        private bool existsGraph_;
        /// <summary>
        /// Latched when a trigger is detected and held until the post-trigger sample count is
        /// reached, so detection is skipped in between.
        /// </summary>
        private bool isTrigger_;
        private bool isInfinityMeasuring_;
        /// <summary>
        /// Samples in one measurement or trigger window; for a file it is the loaded sample count.
        /// </summary>
        private int measurementDataSize_;
        /// <summary>
        /// Samples counted from the trigger sample onward before a window is sent; it also shifts
        /// the start time in CalculateStartTime and CalculateStartTimeForTrigger.
        /// </summary>
        private int triggerDataSize_;
        private int triggerRecievedDataSize_;
        /// <summary>
        /// Samples counted on the non-trigger path, capped at outputDataSize_ so an unlimited
        /// measurement cannot overflow the counter.
        /// </summary>
        private int recievedDataSize_;
        private int outputDataSize_;
        private double inputStartTime_;
        /// <summary>
        /// Indices 0 to 3 hold the channel scroll positions and index 4 the time axis; Save
        /// replaces the array with the command parameter.
        /// </summary>
        private double[] scrollValueList_ = new double[5];
        /// <summary>
        /// Non-null while the setting window is open; it stops a second window from opening and
        /// stops this window from closing.
        /// </summary>
        private OscilloscopeSettingViewModel settingVM_;
        /// <summary>
        /// Null for file viewers, or when Initialize threw; measuring then runs with empty status
        /// memory lists.
        /// </summary>
        private StatusProvider statusProvider_;
        private IOscilloLogger logger_;
        /// <summary>
        /// Status lists read at the start of a measurement and replaced with the conversion of the
        /// stopped data; they may still be null when saved.
        /// </summary>
        private List<DeviceStatus> deviceStatusList_;
        private List<AlarmWarningStatus> alarmWarningStatusList_;
        private List<DeviceStatus> encoderStatusList_;
        private List<DeviceStatus> motorStatusList_;

        /// <summary>
        /// Requests raised toward the view, which shows the dialog or draws; the notification
        /// objects carry the results back after Raise.
        /// </summary>
        private InteractionRequest<SelectSaveFileNotification> saveFileRequest_ = new InteractionRequest<SelectSaveFileNotification>();
        private InteractionRequest<OpenNewWindowNotification> openOscSettingRequest_ = new InteractionRequest<OpenNewWindowNotification>();
        private InteractionRequest<OpenNewWindowNotification> openSelectSaveModeDialogRequest_ = new InteractionRequest<OpenNewWindowNotification>();
        private InteractionRequest<UpdateGraphNotification> updateGraphRequest_ = new InteractionRequest<UpdateGraphNotification>();
        private InteractionRequest<DrawConditionNotification> initDrawConditionRequest_ = new InteractionRequest<DrawConditionNotification>();
        private InteractionRequest<DrawNotification> drawRequest_ = new InteractionRequest<DrawNotification>();
        private InteractionRequest<DrawNotification> drawTriggerRequest_ = new InteractionRequest<DrawNotification>();
        /// <summary>
        /// Commands created on first access by their properties and reused after that.
        /// </summary>
        private DelegateCommand onSwitchMeasuringStatusCommand_;
        private DelegateCommand onOpenOscilloSettingCommand_;
        private DelegateCommand<double[]> onSaveCommand_;

        /// <summary>
        /// Private, so instances come only from CreateInstance (live) or CreateFileViewer (file).
        /// </summary>
        private OscilloscopeViewModel(bool isFileOpen)
        {
            isFileOpen_ = isFileOpen;
            GraphVM = new GraphViewModel();
            Legends = new List<GraphLegendViewModel>();
        }

        #region インスタンス
        /// <summary>
        /// isActive reports whether an existing instance was returned: the first call creates one
        /// and gives false, and a later call gives the same object and true until DestroyInstance
        /// or OnUninitialize clears it.
        /// </summary>
        public static OscilloscopeViewModel CreateInstance(out bool isActive)
        {
            isActive = (instance_ != null);
            if (instance_ == null)
            {
                instance_ = new OscilloscopeViewModel(false);
            }
            return instance_;
        }

        public static void DestroyInstance()
        {
            // Only drops the static reference; a measurement still running on the old object is
            // left as it is.
            instance_ = null;
        }

        /// <summary>
        /// ファイル表示用のインスタンスを作る
        /// </summary>
        public static OscilloscopeViewModel CreateFileViewer()
        {
            // A new object on each call that is not stored in instance_, so several file windows
            // can coexist with the live one.
            return new OscilloscopeViewModel(true);
        }
        #endregion

        #region ファイル
        public static string CreateOscExtention()
        {
            // Returns the extension for the current driver series; callers add the leading dot
            // themselves before comparing it with Path.GetExtension.
            return ResourceUtility.GetExtension(
                GlobalVariableSet.Instance.GetStringValue(GlobalVariableSet.GlobalKeys.DriverSeriesKey),
                ResourceUtility.FUNCTION_ALL,
                ResourceUtility.FileType.DAT_Oscilloscope,
                ResourceUtility.MOTORCLS_ALL,
                string.Empty,
                true);
        }

        public static string CreateOscFileFilter(string ext)
        {
            // Passes the same extension as both format arguments of the localized filter pattern.
            return string.Format(LanguageXmlSettings.getValue("oscDataFileFilter"), ext, ext);
        }

        public static string CreateInitialDirecotyPath()
        {
            // Falls back to the user's Personal folder when nothing is stored; a successful save
            // updates "currentdirectory".
            string path = Settings.GetValue("currentdirectory") as string;
            if (string.IsNullOrEmpty(path))
            {
                path = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            }
            return path;
        }

        /// <summary>
        /// オシロのデータファイルとして開けるか確認する。開けない場合はメッセージを返し、開ける場合はnull
        /// </summary>
        public static string CheckInputFile(string filePath)
        {
            // Rejects a missing file or one with another extension; the comparison ignores case,
            // so "X.ABC" passes when the extension is "abc". The message is the localized text
            // followed by the file name only.
            if (!File.Exists(filePath) ||
                !string.Equals(Path.GetExtension(filePath), "." + CreateOscExtention(), StringComparison.OrdinalIgnoreCase))
            {
                return LanguageXmlSettings.getValue("commonFileSelectErrorMessage") + Path.GetFileName(filePath);
            }
            return null;
        }

        /// <summary>
        /// 進捗表示付きでオシロのデータファイルを読み込む（読込は進捗画面の初期化で始まる）
        /// </summary>
        public ProgressReportViewModel OpenOscFileWithProgressReport(string filePath)
        {
            // The read runs in DoWork and the display setup in RunWorkCompleted, so the caller
            // only has to show the progress window.
            ProgressReportViewModel progress = new ProgressReportViewModel();
            progress.IsIndeterminate = true;
            progress.DoWork += (s, e) =>
            {
                // Fills the fields that ReflectInputData later reads; the start time comes from
                // the file rather than being computed.
                InputOscilloData input = ServiceFactory.Instance.GetService<IOscilloscopeService>(Connection).ReadOscilloDataFile(filePath);
                inputOscData_ = input.OscData;
                measuredDataList_ = input.MeasurementDataList;
                measuredIODataList_ = input.MeasurementIODataList;
                inputStartTime_ = input.StartTime;
            };
            progress.RunWorkCompleted += (s, e) =>
            {
                // A read error is handed to the progress view through Exception instead of being
                // thrown here.
                progress.Exception = e.Error;
                // The path is recorded even when the read failed; only the initialization is
                // skipped then.
                OpenedFilePath = filePath;
                if (e.Error == null)
                {
                    // 読み込んだ条件とデータで表示を用意する（画面の読込がこれを読む）
                    Initialize(null);
                }
            };
            return progress;
        }
        #endregion

        #region プロパティ
        /// <summary>
        /// Returns the current condition object, which becomes a different object after each
        /// confirmed setting change.
        /// </summary>
        public MeasurementConditionViewItem conditionPublic_
        {
            get { return condition_; }
        }

        /// <summary>
        /// The channel, measurement and trigger properties all delegate to condition_, and
        /// OnSettingEnd raises change notices for them after replacing it.
        /// </summary>
        public List<ChannelSettingViewModel> ChannelList
        {
            get { return condition_.ChannelList; }
        }

        public MeasurementSettingViewItem Measurement
        {
            get { return condition_.Measurement; }
        }

        public TriggerSettingViewItem Trigger
        {
            get { return condition_.Trigger; }
        }

        public GraphViewModel GraphVM { get; private set; }

        public CursorViewModel CursorVM
        {
            get { return GraphVM.Cursor; }
        }

        public GraphSettingViewModel GraphSetting
        {
            get { return GraphVM.SettingVM; }
        }

        public List<GraphLegendViewModel> Legends { get; private set; }

        public WindowSettings.Oscilloscope.Oscilloscope OscData
        {
            get { return oscData_; }
        }

        public bool IsFileOpen
        {
            get { return isFileOpen_; }
        }

        public bool IsMeasuring
        {
            get { return measuringTask_ != null; }
        }

        public bool IsSaved { get; private set; }

        public string SavedFilePath { get; private set; }

        public string OpenedFilePath { get; private set; }

        public bool ExistsGraph
        {
            get { return existsGraph_; }
        }

        public GraphDataQueue GraphDataQueue
        {
            get { return graphDataQueue_; }
        }

        public GraphIODataQueue GraphIODataQueue
        {
            get { return graphIODataQueue_; }
        }

        /// <summary>計測データ（FFT・SPD画面が読む）</summary>
        public List<MeasurementData> measuredDataListPublic_
        {
            // Null while measuring and after a clearing setting change, so a reader must handle
            // null.
            get { return measuredDataList_; }
        }

        /// <summary>
        /// Only stored here; the flags carry no logic in this class.
        /// </summary>
        public bool FFTOpened { get; set; }

        public bool SPDOpened { get; set; }

        public IInteractionRequest InitDrawConditionRequest
        {
            get { return initDrawConditionRequest_; }
        }

        public IInteractionRequest DrawRequest
        {
            get { return drawRequest_; }
        }

        public IInteractionRequest DrawTriggerRequest
        {
            get { return drawTriggerRequest_; }
        }

        public IInteractionRequest SaveFileRequest
        {
            get { return saveFileRequest_; }
        }

        public IInteractionRequest OpenOscSettingRequest
        {
            get { return openOscSettingRequest_; }
        }

        public IInteractionRequest OpenSelectSaveModeDialogRequest
        {
            get { return openSelectSaveModeDialogRequest_; }
        }

        public IInteractionRequest UpdateGraphRequest
        {
            get { return updateGraphRequest_; }
        }

        /// <summary>
        /// 計測設定画面を開くコマンド
        /// </summary>
        public ICommand OpenOscilloSettingCommand
        {
            // Created once and reused, so bindings keep the same command object.
            get
            {
                if (onOpenOscilloSettingCommand_ == null)
                {
                    onOpenOscilloSettingCommand_ = new DelegateCommand(OpenOscilloSetting);
                }
                return onOpenOscilloSettingCommand_;
            }
        }

        /// <summary>
        /// 波形を保存するコマンド（パラメータはCH1～CH4と時間軸のスクロール位置）
        /// </summary>
        public ICommand SaveCommand
        {
            // The parameter array is kept as scrollValueList_ and read when the output condition
            // and channels are built.
            get
            {
                if (onSaveCommand_ == null)
                {
                    onSaveCommand_ = new DelegateCommand<double[]>(Save);
                }
                return onSaveCommand_;
            }
        }

        /// <summary>
        /// 計測を開始・停止するコマンド
        /// </summary>
        public ICommand SwitchMeasuringStatusCommand
        {
            get
            {
                if (onSwitchMeasuringStatusCommand_ == null)
                {
                    onSwitchMeasuringStatusCommand_ = new DelegateCommand(SwitchMeasuringStatus);
                }
                return onSwitchMeasuringStatusCommand_;
            }
        }
        #endregion

        #region 計算
        /// <summary>
        /// カーソルA-B間のトルクの実効値（負荷率）を求める
        /// </summary>
        public double CalculateLoadFactor(int chIndex, double dataDefI, int cursorAIndex, int cursorBIndex)
        {
            // Takes the RMS of the graph values over the inclusive cursor range, with the upper
            // end clamped to the last sample. dataDefI multiplies each square and divides the sum
            // again, so for a non-zero value it cancels: graph values 3 and 4 give sqrt((9+16)/2)
            // ≈ 3.54. When from exceeds the clamped end, count is not positive and the result is
            // 0.
            MeasuringTargetViewItem target = ChannelList[chIndex].ActualMeasuringTarget;
            int from = Math.Min(cursorAIndex, cursorBIndex);
            int to = Math.Min(Math.Max(cursorAIndex, cursorBIndex), measuredDataList_.Count - 1);
            double sum = 0;
            for (int i = from; i <= to; i++)
            {
                double value = target.ToGraphValue(measuredDataList_[i].ChannelDataList[chIndex]);
                sum += value * value * dataDefI;
            }
            int count = to - from + 1;
            return (count <= 0) ? 0 : Math.Sqrt(sum / (count * dataDefI));
        }

        /// <summary>
        /// トリガー時のグラフ先頭の時間（トリガー点からの時間）
        /// </summary>
        public double CalculateStartTimeForTrigger()
        {
            // Negative when the window starts before the trigger point: 200 trigger samples, a
            // 1000-sample window and a resolution of 0.5 give (200-1000)*0.5/1000 = -0.4.
            return (triggerDataSize_ - measurementDataSize_) * Measurement.DataResolution.Value / 1000;
        }

        /// <summary>
        /// IOチャンネルのラベル名が変わったことを知らせる
        /// </summary>
        public void UpdateIOLabelName(ChannelSettingViewModel channel)
        {
            // The channel argument is not read; the whole ChannelList is announced as changed so
            // bound label texts refresh.
            RaisePropertyChanged(() => ChannelList);
        }
        #endregion

        #region 初期化・終了
        protected override WindowManager.Types WindowType
        {
            get { return WindowManager.Types.Oscilloscope; }
        }

        protected override void OnInitialize(object parameter)
        {
            // Builds the GUI settings file name from the driver series and motor classification
            // and looks it up in the folder for the current data version; a "default." file with
            // the same extension in that folder is passed as the second path.
            GlobalVariableSet global = GlobalVariableSet.Instance;
            string fileName = ResourceUtility.GetFileName(
                ResourceUtility.FileName.Setting,
                global.GetStringValue(GlobalVariableSet.GlobalKeys.DriverSeriesKey),
                ResourceUtility.FUNCTION_AUTO,
                ResourceUtility.FileType.GUI_Oscilloscope,
                global.GetStringValue(GlobalVariableSet.GlobalKeys.MotorClassificationKey),
                string.Empty,
                true);
            string folder = GlobalVariableSet.getMergedWindowSettingInformationRelativePath(GlobalVariableSet.getDataVersion());
            oscData_ = WindowSettings.Oscilloscope.OscilloscopeReader.LoadSettingsFile(Path.Combine(folder, fileName), Path.Combine(folder, "default." + Path.GetExtension(fileName).TrimStart('.')));

            IOscilloscopeService service = ServiceFactory.Instance.GetService<IOscilloscopeService>(Connection);
            // The unit provider is chosen from the connection before the condition is initialized;
            // OpenOscilloSetting refreshes it again before each setting window.
            condition_.ConnectingDevice = Connection;
            condition_.UnitProvider = MeasurementConditionViewItem.ProvideCommonUnit(Connection);
            // Only a live instance reads the device maxima; a file viewer takes its values from
            // the file through ReflectInputData.
            if (!IsFileOpen)
            {
                condition_.MaxSpeed = service.RecieveMaxSpeed();
                condition_.RatedTorque = service.RecieveRatedTorque();
                condition_.MaxCurrent = service.RecieveMaxCurrent();
                condition_.MaxSpeedRPM = condition_.MaxSpeed;
                Usb usb = Usb.GetUsbObjet();
                // The ratio of two long reads, computed in float because the numerator is cast
                // first.
                condition_.egear = (float)usb.ReadLongData(Usb.DeviceTypes.R, 5324) / usb.ReadLongData(Usb.DeviceTypes.R, 5326);
            }
            condition_.Initialize(oscData_);

            // GraphVM gets this view model and both channel lists before its own Initialize runs.
            GraphVM.OscVm = this;
            GraphVM.ChannelList = ChannelList;
            GraphVM.IOChannelList = condition_.ioChannelList;
            GraphVM.Initialize(oscData_);
            // One legend per channel, in ChannelList order.
            for (int i = 0; i < ChannelList.Count; i++)
            {
                Legends.Add(new GraphLegendViewModel());
            }

            // A file viewer shows the loaded condition and data; a live instance pushes the
            // current condition to the service so the sizes calculated at start match what the
            // screen shows.
            if (IsFileOpen)
            {
                ReflectInputData();
            }
            else
            {
                ConfirmMeasurementCondition();
            }

            // Created for both modes but started only by StartMeasuring; the interval comes from
            // the settings file.
            drawTimer_ = new DispatcherTimer();
            drawTimer_.Interval = TimeSpan.FromMilliseconds(oscData_.Condition.DrawTimerInterval);
            drawTimer_.Tick += DrawTimer_Tick;

            if (!IsFileOpen)
            {
                // 計測停止時のステータスを読むアドレスとその変換（取得できなければステータス無しで計測する）
                statusProvider_ = new StatusProvider(Connection);
                try
                {
                    statusProvider_.Initialize();
                }
                catch (ServiceException ex)
                {
                    Logger.ErrorException(LOG_EVENT_ID, ex);
                    statusProvider_ = null;
                }
            }
            // Registers the window with the base class; OnUninitialize removes it again.
            base.AddManagedWindow();
        }

        /// <summary>
        /// 読み込んだファイルの条件とデータを画面に反映する
        /// </summary>
        private void ReflectInputData()
        {
            // Each UpdateFromInputData call appends to this list through ref.
            List<string> outOfRangeList = new List<string>();
            Measurement.UpdateFromInputData(inputOscData_.Condition, ref outOfRangeList);
            foreach (ChannelSettingViewModel channel in ChannelList)
            {
                // File channel numbers are one-based while Id is zero-based, so Id 0 matches No 1;
                // Find yields null when the file has no such channel.
                OscIO.Channel inputChannel = inputOscData_.Channels.Find(c => c.No == channel.Id + 1);
                channel.UpdateFromInputData(inputOscData_.MeasurementResult, inputChannel, ref outOfRangeList);
            }
            // Runs after the channels are updated because the trigger reads ChannelList.
            Trigger.UpdateFromInputData(inputOscData_, ChannelList, ref outOfRangeList);
            GraphVM.UpdateFromInputData(inputOscData_.Condition);
            GraphVM.UpdateScrollValue(inputOscData_.Condition, inputOscData_.Channels);
            GraphVM.StartTime = inputStartTime_;
            CursorVM.Update(ChannelList, inputOscData_);

            // Uses the loaded count as the window size, so CalculateStartTimeForTrigger works on
            // the file's data.
            measurementDataSize_ = measuredDataList_.Count;
            CreateGraphDataQueues();
            existsGraph_ = true;
        }

        /// <summary>
        /// 保持している計測データから描画用のキューを作る（IOデータが無ければIOのキューは空）
        /// </summary>
        private void CreateGraphDataQueues()
        {
            // A missing IO list becomes an empty one, so the IO queue is created with capacity 0
            // and stays empty.
            List<MeasurementIOData> ioDataList = measuredIODataList_ ?? new List<MeasurementIOData>();
            graphDataQueue_ = new GraphDataQueue(measuredDataList_.Count, false);
            graphIODataQueue_ = new GraphIODataQueue(ioDataList.Count, false);
            graphData_ = new GraphData();
            graphIOData_ = new GraphIOData();
            // Every sample passes through the same scratch graphData_ and is converted with the
            // channel's current measuring target, so new scaling applies after a setting change.
            foreach (MeasurementData data in measuredDataList_)
            {
                ConvertToGraphData(graphData_, data);
                graphDataQueue_.Enqueue(graphData_);
            }
            foreach (MeasurementIOData data in ioDataList)
            {
                ConvertToGraphData(graphIOData_, data);
                graphIODataQueue_.Enqueue(graphIOData_);
            }
        }

        protected override bool CanClose(object parameter)
        {
            // Closing is refused while a measurement is running.
            return !IsMeasuring;
        }

        protected override bool OnClosing()
        {
            // 設定画面を開いている間は閉じない（強制終了を除く）
            return base.IsForcedQuit || settingVM_ == null;
        }

        protected override void OnUninitialize(object parameter)
        {
            // The window is unregistered in both modes.
            base.RemoveManagedWindow();
            if (!IsFileOpen)
            {
                // Only the live instance owns instance_; clearing it lets the next CreateInstance
                // build a fresh one.
                instance_ = null;
            }
        }
        #endregion

        #region 設定
        private void OpenOscilloSetting()
        {
            // A second request brings the open setting window to the front instead of creating
            // another one.
            if (settingVM_ != null)
            {
                settingVM_.Activate();
                return;
            }

            // Subscribed here; OnSettingEnd always unsubscribes and clears the field, so each
            // window is used once.
            settingVM_ = new OscilloscopeSettingViewModel();
            settingVM_.ExistsGraph = existsGraph_;
            settingVM_.IsFileOpen = IsFileOpen;
            settingVM_.SettingEnd += OnSettingEnd;
            condition_.UnitProvider = MeasurementConditionViewItem.ProvideCommonUnit(Connection);
            settingVM_.Initialize(condition_);
            openOscSettingRequest_.Raise(new OpenNewWindowNotification() { DataContext = settingVM_ });
        }

        /// <summary>
        /// 設定画面が閉じられた：確定した条件を画面に反映し、グラフを描き直すかクリアする
        /// </summary>
        private void OnSettingEnd(object sender, SettingEndEventArgs e)
        {
            // The finally block runs on cancel as well, so settingVM_ is cleared and the window
            // can close or reopen the settings.
            try
            {
                if (!e.IsConfirmed)
                {
                    return;
                }

                // Takes the condition from the setting window and then tells the view that the
                // channel, measurement and trigger views changed.
                condition_ = e.Condition;
                RaisePropertyChanged(() => ChannelList);
                foreach (ChannelSettingViewModel channel in ChannelList)
                {
                    channel.ReflectSetting();
                }
                RaisePropertyChanged(() => Measurement);
                RaisePropertyChanged(() => Trigger);
                // A live instance sends the new condition to the service right away, so the next
                // start uses it.
                if (!IsFileOpen)
                {
                    ConfirmMeasurementCondition();
                }

                UpdateGraphNotification notification = new UpdateGraphNotification();
                // Clears when asked to or when there is no data: the cursors are reset, the graph
                // is redrawn empty with the current time scale, and the notification goes out with
                // no queues.
                if (e.IsClearGraph || measuredDataList_ == null)
                {
                    measuredDataList_ = null;
                    measuredIODataList_ = null;
                    CursorVM.ClearCursor();
                    existsGraph_ = false;
                    initDrawConditionRequest_.Raise(new DrawConditionNotification() { TimeScale = GraphVM.TimeScale.Value });
                }
                else
                {
                    // Otherwise the stored data is converted again with the new channel settings
                    // and the new queues are sent for redrawing.
                    CreateGraphDataQueues();
                    notification.GraphDataQueue = graphDataQueue_;
                    notification.GraphIODataQueue = graphIODataQueue_;
                }
                updateGraphRequest_.Raise(notification);
            }
            finally
            {
                settingVM_.SettingEnd -= OnSettingEnd;
                settingVM_ = null;
            }
        }
        #endregion

        #region 保存
        /// <summary>
        /// 保存範囲（全データ／カーソル間）と保存先を選び、オシロファイルかCSVファイルに書く
        /// </summary>
        private void Save(double[] scrollValues)
        {
            // No data means nothing to save, so no dialog is shown.
            if (measuredDataList_ == null)
            {
                return;
            }
            scrollValueList_ = scrollValues;

            SelectSaveModeViewModel saveMode = new SelectSaveModeViewModel();
            // Confirmed is read right after Raise, so this relies on the view finishing the dialog
            // before Raise returns; the same holds for the file dialog below.
            openSelectSaveModeDialogRequest_.Raise(new OpenNewWindowNotification() { DataContext = saveMode });
            if (!saveMode.Confirmed)
            {
                return;
            }

            string oscExt = CreateOscExtention();
            string csvExt = CreateCsvExtention();
            SelectSaveFileNotification notification = new SelectSaveFileNotification();
            notification.DefaultExt = oscExt;
            // The oscilloscope filter comes first and is the default extension, with the CSV
            // filter second.
            notification.Filter = string.Format("{0}|{1}", CreateOscFileFilter(oscExt), CreateOscFileFilter(csvExt));
            notification.InitialDirectory = CreateInitialDirecotyPath();
            notification.RestoreDirectory = true;
            saveFileRequest_.Raise(notification);
            if (!notification.Confirmed)
            {
                return;
            }

            string filePath = notification.FileName;
            // Only the CSV extension, in any case, selects CSV; every other name is written as an
            // oscilloscope file.
            bool isCsv = string.Equals(Path.GetExtension(filePath), "." + csvExt, StringComparison.OrdinalIgnoreCase);
            Save(filePath, isCsv, saveMode.IsSaveModeBetweenCursors);
        }

        private void Save(string filePath, bool isCsv, bool isBetweenCursors)
        {
            IOscilloscopeService service = ServiceFactory.Instance.GetService<IOscilloscopeService>(Connection);
            OutputOscilloData outputData = CreateOutputOscilloData(filePath, isBetweenCursors);
            double progressValue = 0;
            try
            {
                if (!isCsv)
                {
                    service.WriteOscilloDataFile(outputData, ref progressValue);
                }
                else
                {
                    // One converter per channel, in ChannelList order, so CSV columns follow the
                    // channel order.
                    List<DeviceValueToCsvValue> converterList = new List<DeviceValueToCsvValue>();
                    foreach (ChannelSettingViewModel channel in ChannelList)
                    {
                        converterList.Add(new DeviceValueToCsvValue(channel.ActualMeasuringTarget.ToCsvValue));
                    }
                    service.WriteCsvFile(outputData, converterList, ref progressValue);
                }
                // The directory, SavedFilePath and IsSaved are updated only after the write
                // succeeds.
                Settings.SetValue("currentdirectory", Path.GetDirectoryName(filePath), true);
                SavedFilePath = filePath;
                IsSaved = true;
            }
            catch (ServiceException ex)
            {
                Logger.ErrorException(LOG_EVENT_ID, ex);
                ShowErrorMessage(ex.MessageKey, ex.MessageArgs);
            }
        }

        private static string CreateCsvExtention()
        {
            // Same lookup as CreateOscExtention but for the CSV file type.
            return ResourceUtility.GetExtension(
                GlobalVariableSet.Instance.GetStringValue(GlobalVariableSet.GlobalKeys.DriverSeriesKey),
                ResourceUtility.FUNCTION_ALL,
                ResourceUtility.FileType.DAT_OscilloscopeCsv,
                ResourceUtility.MOTORCLS_ALL,
                string.Empty,
                true);
        }

        private OutputOscilloData CreateOutputOscilloData(string filePath, bool isBetweenCursors)
        {
            OutputOscilloData outputData = new OutputOscilloData();
            outputData.FilePath = filePath;
            outputData.OscData = CreateOscilloscopeData(isBetweenCursors);
            // The full lists are used by default; a cursor save replaces them with sub-ranges.
            outputData.MeasurementDataList = measuredDataList_;
            outputData.MeasurementIODataList = measuredIODataList_;
            // A file viewer keeps the start time it loaded; live data gets it computed from the
            // sample count.
            outputData.StartTime = IsFileOpen ? inputStartTime_ : CalculateStartTime(measuredDataList_.Count);
            if (isBetweenCursors)
            {
                // カーソル間（両端を含む）だけを残し、時間軸は左のカーソルから始める
                int min;
                int max;
                CursorVM.CalcCursorIndexRange(out min, out max);
                // The range includes both ends: cursor indices 10 and 19 give 10 samples. The IO
                // list is cut with the same indices and the time axis starts at the left cursor.
                outputData.MeasurementDataList = measuredDataList_.GetRange(min, max - min + 1);
                if (measuredIODataList_ != null)
                {
                    outputData.MeasurementIODataList = measuredIODataList_.GetRange(min, max - min + 1);
                }
                outputData.StartTime = CursorVM.MinTime;
            }
            return outputData;
        }

        /// <summary>
        /// 計測データ先頭の時間：トリガー有りはトリガー点から、無しは最新のデータを0とする
        /// </summary>
        private double CalculateStartTime(int outputDataSize)
        {
            // Without a trigger the newest sample sits at 0: 1000 samples at a resolution of 1
            // start at -(999)*1/1000 = -0.999. With a 200-sample trigger count the same data
            // starts at (200-1000)/1000 = -0.8.
            double interval = Measurement.DataResolution.Value / 1000;
            if (Trigger.IsValid)
            {
                return (triggerDataSize_ - outputDataSize) * interval;
            }
            return -(outputDataSize - 1) * interval;
        }

        /// <summary>
        /// ファイルやログのフッターに書く計測条件・チャンネル・装置・ステータスを作る
        /// </summary>
        private OscIO.OscilloscopeData CreateOscilloscopeData(bool isBetweenCursors)
        {
            OscIO.OscilloscopeData data = new OscIO.OscilloscopeData();
            // The version of the entry assembly is written as the software version.
            data.Software = new Software() { Version = Assembly.GetEntryAssembly().GetName().Version.ToString() };
            data.Condition = CreateOutputCondition(isBetweenCursors);
            // Both scale indices are stored one lower than the values held by the view and the
            // settings.
            data.TimeScaleIndex = GraphVM.TimeScaleIndex - 1;
            data.TimeScaleInitIndex = oscData_.TimeScaleList.InitIndex - 1;
            data.Channels = CreateOutputChannelList();
            // CH4 sits at index 3; when it is IO-expanded, each IO channel is written with a
            // one-based number and its selected target, plus the selected CH4 index.
            ChannelSettingViewModel ch4 = ChannelList[3];
            if (ch4.IsIOExpansion)
            {
                data.IOChannels = new List<OscIO.IOChannel>();
                for (int i = 0; i < ch4.selectedIndexCh.Length; i++)
                {
                    data.IOChannels.Add(new OscIO.IOChannel() { No = i + 1, MeasuringTargetItemNo = ch4.selectedIndexCh[i], MeasuringTargetName = ch4.CH4MeasuringTargetList[i].Caption });
                }
                data.Channel4sel = new List<OscIO.Channel4sel>() { new OscIO.Channel4sel() { No = ch4.selectedIndex } };
            }
            data.DrawingOrders = new List<OscIO.DrawingOrder>();
            // Drawing order entries are numbered from 0 in their current list order.
            for (int i = 0; i < GraphSetting.DrawingOrderList.Count; i++)
            {
                data.DrawingOrders.Add(new OscIO.DrawingOrder() { No = i, Caption = GraphSetting.DrawingOrderList[i].Caption });
            }
            data.Device = CreateOutputDevice();
            data.CursorInfosSpecified = true;
            data.CursorInfos = new List<OscIO.CursorInfo>();
            foreach (CursorViewItemList cursor in CursorVM.CursorList)
            {
                // Cursor times are rounded to five decimals: 0.1234567 becomes 0.12346.
                data.CursorInfos.Add(new OscIO.CursorInfo() { name = cursor.Caption, time = Math.Round(cursor.Time.Value * 100000d) / 100000d, visible = cursor.IsValid });
            }
            if (IsFileOpen)
            {
                // 開いたファイルの結果とステータスはそのまま書く
                data.MeasurementResult = inputOscData_.MeasurementResult;
                data.DeviceStatusList = inputOscData_.DeviceStatusList;
                data.AlarmWarningStatusList = inputOscData_.AlarmWarningStatusList;
                data.EncoderStatusList = inputOscData_.EncoderStatusList;
                data.MotorStatusList = inputOscData_.MotorStatusList;
                return data;
            }
            // Live data gets a fresh result block from the current condition, the device maxima
            // and the global driver model.
            data.MeasurementResult = new OscIO.MeasurementResult();
            data.MeasurementResult.DataResolution = Measurement.DataResolution.Value;
            data.MeasurementResult.UnitIndex = condition_.UnitProvider.CaptionValue;
            data.MeasurementResult.PrecisionIndex = condition_.UnitProvider.PrecisionValue;
            data.MeasurementResult.DriverType = string.Format("VPH{0}", GlobalVariableSet.Instance.GetStringValue(GlobalVariableSet.GlobalKeys.DriverModel));
            data.MeasurementResult.MaxSpeed = condition_.MaxSpeed;
            data.MeasurementResult.RatedTorque = condition_.RatedTorque;
            // These are the status lists read at start or converted at stop, and may be null when
            // no status was read.
            data.DeviceStatusList = deviceStatusList_;
            data.AlarmWarningStatusList = alarmWarningStatusList_;
            data.EncoderStatusList = encoderStatusList_;
            data.MotorStatusList = motorStatusList_;
            return data;
        }

        private OscIO.MeasurementCondition CreateOutputCondition(bool isBetweenCursors)
        {
            OscIO.MeasurementCondition condition = new OscIO.MeasurementCondition();
            // Cursor colors are taken by position: entry 0 is A and entry 1 is B.
            condition.CursorAColor = GraphSetting.LineColorCursorList[0].LineColor.Color.ToHexadecimal();
            condition.CursorBColor = GraphSetting.LineColorCursorList[1].LineColor.Color.ToHexadecimal();
            condition.DataResolution = Measurement.DataResolution.Value;
            condition.MeasurementTime = Measurement.MeasurementTime.Value;
            condition.TimeScale = GraphVM.TimeScale.Value;
            condition.IsValidTrigger = Trigger.IsValid;
            condition.TriggerType = (byte)Trigger.TriggerType;
            condition.TriggerDelayTime = Trigger.DelayTimeValue;
            condition.TriggerTarget = Trigger.Target.ChannelNo;
            condition.IsTriggerTimingOn = Trigger.IsTimingOn;
            condition.IsTriggerTimingOnSpecified = true;
            condition.TriggerTreshold = Trigger.Target.ActualMeasuringTarget.TriggerThresoldValue;
            if (!isBetweenCursors)
            {
                // Floored, not rounded, to five decimals (0.1234599 gives 0.12345); a cursor save
                // leaves the time-axis scroll unspecified.
                condition.ScrollValue = Math.Floor(scrollValueList_[4] * 100000d) / 100000d;
                condition.ScrollValueSpecified = true;
            }
            return condition;
        }

        private List<OscIO.Channel> CreateOutputChannelList()
        {
            List<OscIO.Channel> channelList = new List<OscIO.Channel>();
            // Colors, setting init indices and scroll values are all matched by position i, so
            // scrollValueList_ needs at least one entry per channel.
            for (int i = 0; i < ChannelList.Count; i++)
            {
                OscIO.Channel channel = ChannelList[i].ToOutputData();
                channel.LineColor = GraphSetting.LineColorChannelList[i].LineColor.Color.ToHexadecimal();
                WindowSettings.Oscilloscope.Graph graph = oscData_.ChannelList.ValueList[i].Graph;
                channel.OffsetInitIndex = graph.OffsetList.InitIndex;
                channel.ScaleInitIndex = graph.ScaleList.InitIndex;
                channel.ScrollValue = Math.Floor(scrollValueList_[i] * 100000d) / 100000d;
                channel.ScrollValueSpecified = true;
                channelList.Add(channel);
            }
            return channelList;
        }

        private static Device CreateOutputDevice()
        {
            // Fills the device block from global string values as they are stored at save time.
            GlobalVariableSet globals = GlobalVariableSet.Instance;
            Device device = new Device()
            {
                DriverSeriesKey = globals.GetStringValue(GlobalVariableSet.GlobalKeys.DriverSeriesKey),
                DriverSubSeriesKey = globals.GetStringValue(GlobalVariableSet.GlobalKeys.DriverSubSeriesKey),
                DriverClassificationKey = globals.GetStringValue(GlobalVariableSet.GlobalKeys.DriverClassificationKey),
                Version = globals.GetStringValue(GlobalVariableSet.GlobalKeys.Version),
                Capacity = globals.GetStringValue(GlobalVariableSet.GlobalKeys.Capacity),
                InputPowerCaption = globals.GetStringValue(GlobalVariableSet.GlobalKeys.InputPowerCaption),
                MainPowerTypeKey = globals.GetStringValue(GlobalVariableSet.GlobalKeys.MainPowerTypeKey),
                MotorNo = globals.GetStringValue(GlobalVariableSet.GlobalKeys.MotorNo),
                MotorClassificationKey = globals.GetStringValue(GlobalVariableSet.GlobalKeys.MotorClassificationKey),
                SjNo = globals.GetStringValue(GlobalVariableSet.GlobalKeys.SjNo),
                MotorType = globals.GetStringValue(GlobalVariableSet.GlobalKeys.MotorType)
            };
            // When the rotation type string is "1", MotorNo is replaced by a fixed value.
            if ("1" == globals.GetStringValue(GlobalVariableSet.GlobalKeys.RotationType))
            {
                device.MotorNo = "19999";
            }
            // The encoder, scale and pole sensor fields come from stored parameter values looked
            // up by key.
            GlobalVariableSet.ParameterValues parameters = globals.ParameterValuesInstance;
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
        #endregion

        #region 計測
        private void SwitchMeasuringStatus()
        {
            // While measuring, this only asks the task to stop; cleanup happens later in
            // OnMeasuringStopped.
            if (IsMeasuring)
            {
                measuringTask_.Stop();
                return;
            }
            // A failed start is logged and shown; when the exception comes before the task is
            // stored, IsMeasuring stays false.
            try
            {
                StartMeasuring();
            }
            catch (ServiceException ex)
            {
                Logger.ErrorException(LOG_EVENT_ID, ex);
                ShowErrorMessage(ex.MessageKey, ex.MessageArgs);
            }
        }

        private void ConfirmMeasurementCondition()
        {
            // Writes into the condition object held by the service, which StartMeasuring then
            // reads back to size its buffers.
            MeasurementCondition condition = ServiceFactory.Instance.GetService<IOscilloscopeService>(Connection).Condition;
            condition.MaxStorageTime = oscData_.Condition.MaxStorageTime;
            condition.EmptyInterval = oscData_.Condition.EmptyInterval;
            condition.WaitIntervalCoefficient = oscData_.Condition.WaitIntervalCoefficient;
            condition.DataResolution = Measurement.DataResolution.Value;
            condition.DeviceDataResolution = Measurement.DataResolution.DeviceValue;
            condition.MeasuringTime = Measurement.MeasurementTime.Value;
            // Measurement is unlimited when the time limit is switched off.
            condition.IsInfinityMeasuring = !Measurement.IsLimitedMeasurementTime;
            condition.Trigger.IsValid = Trigger.IsValid;
            condition.Trigger.IsTimingOn = Trigger.IsTimingOn;
            condition.Trigger.DelayTime = Trigger.DelayTimeValue;
            // CH4のIO拡張：選んだ入出力のビットがCH4の波形になる（-1はIO無し）
            ChannelSettingViewModel ch4 = ChannelList[3];
            // Shifts a single bit by the selected IO index: index 2 gives 4.
            condition.CH4bit = ch4.IsIOExpansion ? 1 << ch4.selectedIndex : -1;
            // Cleared and refilled in ChannelList order, so channel i of the condition is
            // ChannelList[i].
            condition.ClearChannelCondition();
            foreach (ChannelSettingViewModel channel in ChannelList)
            {
                MeasuringTargetViewItem target = channel.ActualMeasuringTarget;
                condition.AddChannelCondition(new ChannelMeasurmentCondition()
                {
                    IsValid = channel.IsValid,
                    DeviceAddress = target.DeviceAddress,
                    MaxValue = target.DeviceValue,
                    IsWordAccess = target.IsWordAccess,
                });
            }
        }

        private void StartMeasuring()
        {
            // The condition is pushed first so every size below comes from the current settings.
            ConfirmMeasurementCondition();
            IOscilloscopeService service = ServiceFactory.Instance.GetService<IOscilloscopeService>(Connection);
            MeasurementCondition condition = service.Condition;
            // One slot more than the unlimited storable size; it sizes the graph queues and the
            // logger queue.
            int queueSize = condition.CalculateInfinityStorableSize() + 1;
            isInfinityMeasuring_ = condition.IsInfinityMeasuring;
            measurementDataSize_ = condition.CaluculateMeasurementDataSize();
            // Unlimited measuring counts up to the queue size, while limited measuring counts up
            // to the measurement size.
            outputDataSize_ = isInfinityMeasuring_ ? queueSize : measurementDataSize_;
            triggerDataSize_ = condition.CalculateTriggerDataSize();
            // Counters, trigger state and old data are reset so nothing carries over from a
            // previous run.
            recievedDataSize_ = 0;
            triggerRecievedDataSize_ = 0;
            isTrigger_ = false;
            prevRecievedData_ = null;
            measuredDataList_ = null;
            measuredIODataList_ = null;
            graphDataQueue_ = new GraphDataQueue(queueSize, true);
            graphIODataQueue_ = new GraphIODataQueue(queueSize, true);
            // The trigger buffers hold exactly one window and are rolling buffers.
            triggerDataQueue_ = new MeasurementDataQueue(measurementDataSize_, true);
            triggerIODataQueue_ = new MeasurementIODataQueue(measurementDataSize_, true);
            graphData_ = new GraphData();
            graphIOData_ = new GraphIOData();
            drawNotification_ = new DrawNotification();
            existsGraph_ = false;
            // Clears the view's graph before the first tick with the current time scale.
            initDrawConditionRequest_.Raise(new DrawConditionNotification() { TimeScale = GraphVM.TimeScale.Value });

            IOscilloscope task = service.CreateTask(oscData_.Condition.QuietInterval, oscData_.Condition.RushInterval);
            ((ITask)task).ConnectionError += OnConnectionError;
            ((ITask)task).TaskStopped += OnMeasuringStopped;
            task.DataRecieved += OnDataRecieved;
            task.IODataRecieved += OnIODataRecieved;
            task.OscilloError += OnMeasuringError;
            task.UnitMemory = ServiceFactory.Instance.GetService<IProvideUnitService>(Connection).CreateUnitMemory();
            // 停止時に読むステータス：設定に無いグループは空のリスト（停止時の変換で対応無しになる）
            task.DeviceStatusMemoryList = statusProvider_?.CreateDeviceMemoryList() ?? new List<MemoryRange>();
            task.AlarmStatusMemoryList = statusProvider_?.CreateAlarmMemoryList() ?? new List<MemoryRange>();
            task.EncoderStatusMemoryList = statusProvider_?.CreateEncoderMemoryList() ?? new List<MemoryRange>();
            task.MotorStatusMemoryList = statusProvider_?.CreateMotorMemoryList() ?? new List<MemoryRange>();
            // With a status provider, support memories are set and the starting status is read
            // once.
            if (statusProvider_ != null)
            {
                task.DeviceSupportMemory = statusProvider_.CreateDeviceSupportMemory();
                task.AlarmSupportMemory = statusProvider_.CreateAlarmSupportMemory();
                task.EncoderSupportMemory = statusProvider_.CreateEncoderSupportMemory();
                task.MotorSupportMemory = statusProvider_.CreateMotorSupportMemory();
                RecieveStatus();
            }
            // Stored before the logger and Start so that IsMeasuring is true and
            // OnMeasuringStopped can find the task.
            measuringTask_ = task;
            if (Measurement.IsLogging)
            {
                // 計測設定のロギング：計測データをログファイルに書き続ける
                logger_ = service.CreateLogger();
                logger_.LoggingError += OnLoggingError;
                // The logger gets its own footer data built now, before any stop status exists.
                logger_.Start(task, new LoggingOscilloData()
                {
                    OscData = CreateOscilloscopeData(false),
                    FilePath = Measurement.LogFilePath,
                    StorageTimePerFile = oscData_.Logging.StorageTimePerFile,
                    LoggingDataQueueSize = queueSize,
                    StatusProvider = statusProvider_,
                });
            }
            // The timer starts before the task, so drawing picks up the first samples.
            drawTimer_.Start();
            task.Start();
            // Paired with CommunicationToDeviceOff in the stop handler.
            CommunicationToDeviceOn();
            RaisePropertyChanged(() => IsMeasuring);
        }

        /// <summary>
        /// 計測開始時のステータスを読む（停止時に読めればそちらで置き換える）
        /// </summary>
        private void RecieveStatus()
        {
            // A read failure is logged as information only, and the lists keep their previous
            // values.
            try
            {
                deviceStatusList_ = statusProvider_.RecieveDeviceStatus();
                alarmWarningStatusList_ = statusProvider_.RecieveAlarmWarningStatus();
                encoderStatusList_ = statusProvider_.RecieveEncoderStatus();
                motorStatusList_ = statusProvider_.RecieveMotorStatus();
            }
            catch (ServiceException ex)
            {
                Logger.InformationException(LOG_EVENT_ID, ex);
            }
        }

        private void OnLoggingError(object sender, LoggingErrorEventArgs e)
        {
            Logger.ErrorException(LOG_EVENT_ID, e.Exception);
            // Logged at once, while the message is shown through AsyncExecute.
            AsyncExecute(() => ShowErrorMessage(e.Exception.MessageKey, e.Exception.MessageArgs));
        }

        /// <summary>
        /// Without a trigger, every sample goes straight to the graph queue, and a limited run
        /// stops on the sample that reaches measurementDataSize_ (the 1000th for 1000). With a
        /// trigger, samples fill the rolling window; once a trigger is found, the window is sent
        /// when the count reaches triggerDataSize_. For 200 that is 199 samples after the trigger
        /// sample.
        /// </summary>
        private void OnDataRecieved(object sender, DataRecievedEventArgs e)
        {
            MeasurementData recievedData = e.RecievedData;
            ConvertToGraphData(graphData_, recievedData);
            if (!Trigger.IsValid)
            {
                if (recievedDataSize_ < outputDataSize_)
                {
                    recievedDataSize_++;
                }
                if (!isInfinityMeasuring_ && measurementDataSize_ <= recievedDataSize_)
                {
                    e.Stop = true;
                }
                graphDataQueue_.Enqueue(graphData_);
                return;
            }

            // Every sample enters the window buffer whether or not a trigger has been seen.
            triggerDataQueue_.Enqueue(recievedData);
            if (!isTrigger_)
            {
                isTrigger_ = JudgeTrigger(recievedData);
            }
            // The pre-increment counts the trigger sample itself as the first one.
            if (isTrigger_ && triggerDataSize_ <= ++triggerRecievedDataSize_)
            {
                // トリガー区間がそろったのでグラフへ送る
                lock (graphDataQueue_)
                {
                    foreach (MeasurementData data in triggerDataQueue_.ToLatestList(measurementDataSize_))
                    {
                        GraphData graphData = new GraphData();
                        ConvertToGraphData(graphData, data);
                        graphDataQueue_.Enqueue(graphData);
                    }
                    // 描画は波形1つにIOデータ1つを読むので、同じ区間のIOデータも送る
                    foreach (MeasurementIOData data in triggerIODataQueue_.ToLatestList(measurementDataSize_))
                    {
                        GraphIOData graphIOData = new GraphIOData();
                        ConvertToGraphData(graphIOData, data);
                        graphIODataQueue_.Enqueue(graphIOData);
                    }
                    drawNotification_.ExistsTriggerGraph = true;
                }
                // Resetting allows the next trigger; a single-shot trigger stops the task after
                // its first window.
                isTrigger_ = false;
                triggerRecievedDataSize_ = 0;
                e.Stop = !Trigger.IsContinuous;
            }
        }

        private bool JudgeTrigger(MeasurementData recievedData)
        {
            // The current sample is copied for the next call before comparing; the first sample
            // after start has no predecessor and returns false.
            MeasurementData prevData = prevRecievedData_;
            prevRecievedData_ = new MeasurementData();
            prevRecievedData_.CopyChannelDataListFrom(recievedData);
            if (prevData == null)
            {
                return false;
            }
            // The trigger channel is found by its position in ChannelList, which matches the
            // sample's channel order.
            int ch = ChannelList.IndexOf(Trigger.Target);
            bool isPrevValueEqualThreshold;
            return Trigger.Target.ActualMeasuringTarget.IsTrigger(recievedData.ChannelDataList[ch], prevData.ChannelDataList[ch], Trigger.IsTimingOn, out isPrevValueEqualThreshold);
        }

        private void OnIODataRecieved(object sender, DataRecievedEventArgs e)
        {
            // The IO samples are only buffered; OnDataRecieved decides when the window is sent.
            if (Trigger.IsValid)
            {
                // トリガー有り：波形と同じくトリガー区間がそろうまでためる
                triggerIODataQueue_.Enqueue(e.RecievedIOData);
                return;
            }
            // Non-trigger IO goes directly to the graph through the reused scratch object.
            ConvertToGraphData(graphIOData_, e.RecievedIOData);
            graphIODataQueue_.Enqueue(graphIOData_);
        }

        private void OnMeasuringError(object sender, OscilloErrorEventArgs e)
        {
            // Logged at once, while the message is shown through AsyncExecute.
            Logger.ErrorException(LOG_EVENT_ID, e.Exception);
            AsyncExecute(() => ShowErrorMessage(e.Exception.MessageKey, e.Exception.MessageArgs));
        }

        private void OnMeasuringStopped(object sender, TaskStoppedEventArgs e)
        {
            IOscilloscope task = measuringTask_;
            // Returns when no task is stored, which also makes a repeated stop notification
            // harmless.
            if (task == null)
            {
                return;
            }
            ((ITask)task).ConnectionError -= OnConnectionError;
            ((ITask)task).TaskStopped -= OnMeasuringStopped;
            task.DataRecieved -= OnDataRecieved;
            task.IODataRecieved -= OnIODataRecieved;
            task.OscilloError -= OnMeasuringError;
            // The task's own full lists become the data for saving and redrawing.
            measuredDataList_ = task.MeasuredDataList;
            measuredIODataList_ = task.MeasuredIODataList;
            OscilloStoppedData stoppedData = task.StoppedData;
            // Cleared before the deferred part, so the next timer tick sees IsEnd, draws the last
            // data and stops.
            measuringTask_ = null;
            AsyncExecute(() =>
            {
                // Status converted from the stopped data replaces the start-time status only when
                // both exist.
                if (stoppedData != null && statusProvider_ != null)
                {
                    int unitValue = stoppedData.UnitValue;
                    deviceStatusList_ = statusProvider_.CreateDeviceStatus(unitValue, stoppedData.DeviceSupportFlag, stoppedData.DeviceStatusList);
                    alarmWarningStatusList_ = statusProvider_.CreateAlarmWarningStatus(stoppedData.AlarmSupportFlag, stoppedData.AlarmWarningStatusList);
                    encoderStatusList_ = statusProvider_.CreateEncoderStatus(unitValue, stoppedData.EncoderSupportFlag, stoppedData.EncoderStatusList);
                    motorStatusList_ = statusProvider_.CreateMotorStatus(unitValue, stoppedData.MotorSupportFlag, stoppedData.MotorStatusList);
                }
                if (logger_ != null)
                {
                    // Waits for the logger to finish before detaching it, and only then switches
                    // communication off and notifies IsMeasuring.
                    logger_.WaitForStop();
                    logger_.LoggingError -= OnLoggingError;
                    logger_ = null;
                }
                CommunicationToDeviceOff();
                RaisePropertyChanged(() => IsMeasuring);
            });
        }

        private void DrawTimer_Tick(object sender, EventArgs e)
        {
            // The current queues are attached on every tick because they are replaced at start.
            drawNotification_.GraphDataQueue = graphDataQueue_;
            drawNotification_.GraphIODataQueue = graphIODataQueue_;
            drawNotification_.IsEnd = !IsMeasuring;
            existsGraph_ = true;
            // In trigger mode the request is raised under the lock and the flag reset afterwards,
            // so each trigger window is reported once.
            if (Trigger.IsValid)
            {
                lock (graphDataQueue_)
                {
                    drawTriggerRequest_.Raise(drawNotification_);
                    drawNotification_.ExistsTriggerGraph = false;
                }
            }
            else
            {
                drawRequest_.Raise(drawNotification_);
            }
            // The tick after the stop has drawn the final data, so the timer stops here until the
            // next start.
            if (drawNotification_.IsEnd)
            {
                drawTimer_.Stop();
            }
        }

        // 取込データ→グラフデータの変換
        private void ConvertToGraphData(GraphData graphData, MeasurementData measurementData)
        {
            // Loops over the raw sample's length, so the graph data and ChannelList need at least
            // as many entries; each raw short is scaled by its channel's current measuring target.
            short[] dataList = measurementData.ChannelDataList;
            for (int i = 0; i < dataList.Length; i++)
            {
                graphData.ChannelDataList[i] = ChannelList[i].ActualMeasuringTarget.ToGraphValue(dataList[i]);
            }
        }

        // 取込IOデータ→グラフIOデータの変換
        private void ConvertToGraphData(GraphIOData graphData, MeasurementIOData measurementData)
        {
            // IO values are copied unscaled, by position.
            short[] dataList = measurementData.ChannelDataList;
            for (int i = 0; i < dataList.Length; i++)
            {
                graphData.ChannelDataList[i] = dataList[i];
            }
        }
        #endregion
    }
}
