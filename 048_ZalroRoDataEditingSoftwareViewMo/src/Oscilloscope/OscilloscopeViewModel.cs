using System;
using System.Collections.Generic;
using System.IO;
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
using ZalroRo.DataEditingSoftware.ViewModels.Interactivity.InteractionRequest.Oscilloscope;
using ZalroRo.DeviceControlTask;
using ZalroRo.Service;
using ZalroRo.Service.Oscilloscope;
using ZalroRo.Service.UnitSystem;
using OscIO = ZalroRo.Service.IOData.Oscilloscope;

namespace ZalroRo.DataEditingSoftware.ViewModels.Oscilloscope
{
    /// <summary>
    /// OscilloscopeWindowのビュー情報を管理するクラス
    /// </summary>
    public class OscilloscopeViewModel : ViewModelBase
    {
        private const int LOG_EVENT_ID = 101020121;

        /// <summary>計測画面のインスタンス（ファイル表示用は別に作る）</summary>
        private static OscilloscopeViewModel instance_;

        private readonly bool isFileOpen_;
        private MeasurementConditionViewItem condition_ = new MeasurementConditionViewItem();
        private WindowSettings.Oscilloscope.Oscilloscope oscData_;
        private OscIO.OscilloscopeData inputOscData_;
        private IOscilloscope measuringTask_;
        private List<MeasurementData> measuredDataList_;
        private List<MeasurementIOData> measuredIODataList_;
        private MeasurementDataQueue triggerDataQueue_;
        private MeasurementData prevRecievedData_;
        private GraphDataQueue graphDataQueue_;
        private GraphIODataQueue graphIODataQueue_;
        private GraphData graphData_;
        private GraphIOData graphIOData_;
        private DispatcherTimer drawTimer_;
        private DrawNotification drawNotification_;
        private bool existsGraph_;
        private bool isTrigger_;
        private bool isInfinityMeasuring_;
        private int measurementDataSize_;
        private int triggerDataSize_;
        private int triggerRecievedDataSize_;
        private int recievedDataSize_;
        private int outputDataSize_;

        private InteractionRequest<DrawConditionNotification> initDrawConditionRequest_ = new InteractionRequest<DrawConditionNotification>();
        private InteractionRequest<DrawNotification> drawRequest_ = new InteractionRequest<DrawNotification>();
        private InteractionRequest<DrawNotification> drawTriggerRequest_ = new InteractionRequest<DrawNotification>();
        private DelegateCommand onSwitchMeasuringStatusCommand_;

        private OscilloscopeViewModel(bool isFileOpen)
        {
            isFileOpen_ = isFileOpen;
            GraphVM = new GraphViewModel();
            Legends = new List<GraphLegendViewModel>();
        }

        #region インスタンス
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
            instance_ = null;
        }

        /// <summary>
        /// ファイル表示用のインスタンスを作る
        /// </summary>
        public static OscilloscopeViewModel CreateFileViewer()
        {
            return new OscilloscopeViewModel(true);
        }
        #endregion

        #region ファイル
        public static string CreateOscExtention()
        {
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
            return string.Format(LanguageXmlSettings.getValue("oscDataFileFilter"), ext, ext);
        }

        public static string CreateInitialDirecotyPath()
        {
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
            ProgressReportViewModel progress = new ProgressReportViewModel();
            progress.IsIndeterminate = true;
            progress.DoWork += (s, e) =>
            {
                InputOscilloData input = ServiceFactory.Instance.GetService<IOscilloscopeService>(Connection).ReadOscilloDataFile(filePath);
                inputOscData_ = input.OscData;
                measuredDataList_ = input.MeasurementDataList;
                measuredIODataList_ = input.MeasurementIODataList;
            };
            progress.RunWorkCompleted += (s, e) =>
            {
                progress.Exception = e.Error;
                OpenedFilePath = filePath;
            };
            return progress;
        }
        #endregion

        #region プロパティ
        public MeasurementConditionViewItem conditionPublic_
        {
            get { return condition_; }
        }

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
            get { return measuredDataList_; }
        }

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
            return (triggerDataSize_ - measurementDataSize_) * Measurement.DataResolution.Value / 1000;
        }

        /// <summary>
        /// IOチャンネルのラベル名が変わったことを知らせる
        /// </summary>
        public void UpdateIOLabelName(ChannelSettingViewModel channel)
        {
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
            condition_.ConnectingDevice = Connection;
            condition_.UnitProvider = MeasurementConditionViewItem.ProvideCommonUnit(Connection);
            if (!IsFileOpen)
            {
                condition_.MaxSpeed = service.RecieveMaxSpeed();
                condition_.RatedTorque = service.RecieveRatedTorque();
                condition_.MaxCurrent = service.RecieveMaxCurrent();
                condition_.MaxSpeedRPM = condition_.MaxSpeed;
                Usb usb = Usb.GetUsbObjet();
                condition_.egear = (float)usb.ReadLongData(Usb.DeviceTypes.R, 5324) / usb.ReadLongData(Usb.DeviceTypes.R, 5326);
            }
            condition_.Initialize(oscData_);

            GraphVM.OscVm = this;
            GraphVM.ChannelList = ChannelList;
            GraphVM.IOChannelList = condition_.ioChannelList;
            GraphVM.Initialize(oscData_);
            for (int i = 0; i < ChannelList.Count; i++)
            {
                Legends.Add(new GraphLegendViewModel());
            }

            if (IsFileOpen)
            {
                ReflectInputData();
            }
            else
            {
                ConfirmMeasurementCondition();
            }

            drawTimer_ = new DispatcherTimer();
            drawTimer_.Interval = TimeSpan.FromMilliseconds(oscData_.Condition.DrawTimerInterval);
            drawTimer_.Tick += DrawTimer_Tick;
            base.AddManagedWindow();
        }

        /// <summary>
        /// 読み込んだファイルの条件とデータを画面に反映する
        /// </summary>
        private void ReflectInputData()
        {
            List<string> outOfRangeList = new List<string>();
            Measurement.UpdateFromInputData(inputOscData_.Condition, ref outOfRangeList);
            foreach (ChannelSettingViewModel channel in ChannelList)
            {
                OscIO.Channel inputChannel = inputOscData_.Channels.Find(c => c.No == channel.Id + 1);
                channel.UpdateFromInputData(inputOscData_.MeasurementResult, inputChannel, ref outOfRangeList);
            }
            Trigger.UpdateFromInputData(inputOscData_, ChannelList, ref outOfRangeList);
            GraphVM.UpdateFromInputData(inputOscData_.Condition);

            measurementDataSize_ = measuredDataList_.Count;
            graphDataQueue_ = new GraphDataQueue(measuredDataList_.Count, false);
            graphData_ = new GraphData();
            foreach (MeasurementData data in measuredDataList_)
            {
                ConvertToGraphData(graphData_, data);
                graphDataQueue_.Enqueue(graphData_);
            }
            if (measuredIODataList_ != null)
            {
                graphIODataQueue_ = new GraphIODataQueue(measuredIODataList_.Count, false);
                graphIOData_ = new GraphIOData();
                foreach (MeasurementIOData data in measuredIODataList_)
                {
                    ConvertToGraphData(graphIOData_, data);
                    graphIODataQueue_.Enqueue(graphIOData_);
                }
            }
            existsGraph_ = true;
        }

        protected override bool CanClose(object parameter)
        {
            return !IsMeasuring;
        }

        protected override void OnUninitialize(object parameter)
        {
            base.RemoveManagedWindow();
            if (!IsFileOpen)
            {
                instance_ = null;
            }
        }
        #endregion

        #region 計測
        private void SwitchMeasuringStatus()
        {
            if (IsMeasuring)
            {
                measuringTask_.Stop();
                return;
            }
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
            MeasurementCondition condition = ServiceFactory.Instance.GetService<IOscilloscopeService>(Connection).Condition;
            condition.MaxStorageTime = oscData_.Condition.MaxStorageTime;
            condition.EmptyInterval = oscData_.Condition.EmptyInterval;
            condition.WaitIntervalCoefficient = oscData_.Condition.WaitIntervalCoefficient;
            condition.DataResolution = Measurement.DataResolution.Value;
            condition.DeviceDataResolution = Measurement.DataResolution.DeviceValue;
            condition.MeasuringTime = Measurement.MeasurementTime.Value;
            condition.IsInfinityMeasuring = !Measurement.IsLimitedMeasurementTime;
            condition.Trigger.IsValid = Trigger.IsValid;
            condition.Trigger.IsTimingOn = Trigger.IsTimingOn;
            condition.Trigger.DelayTime = Trigger.DelayTimeValue;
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
            ConfirmMeasurementCondition();
            IOscilloscopeService service = ServiceFactory.Instance.GetService<IOscilloscopeService>(Connection);
            MeasurementCondition condition = service.Condition;
            int queueSize = condition.CalculateInfinityStorableSize() + 1;
            isInfinityMeasuring_ = condition.IsInfinityMeasuring;
            measurementDataSize_ = condition.CaluculateMeasurementDataSize();
            outputDataSize_ = isInfinityMeasuring_ ? queueSize : measurementDataSize_;
            triggerDataSize_ = condition.CalculateTriggerDataSize();
            recievedDataSize_ = 0;
            triggerRecievedDataSize_ = 0;
            isTrigger_ = false;
            prevRecievedData_ = null;
            measuredDataList_ = null;
            measuredIODataList_ = null;
            graphDataQueue_ = new GraphDataQueue(queueSize, true);
            graphIODataQueue_ = new GraphIODataQueue(queueSize, true);
            triggerDataQueue_ = new MeasurementDataQueue(measurementDataSize_, true);
            graphData_ = new GraphData();
            graphIOData_ = new GraphIOData();
            drawNotification_ = new DrawNotification();
            existsGraph_ = false;
            initDrawConditionRequest_.Raise(new DrawConditionNotification() { TimeScale = GraphVM.TimeScale.Value });

            IOscilloscope task = service.CreateTask(oscData_.Condition.QuietInterval, oscData_.Condition.RushInterval);
            ((ITask)task).ConnectionError += OnConnectionError;
            ((ITask)task).TaskStopped += OnMeasuringStopped;
            task.DataRecieved += OnDataRecieved;
            task.DataRecieved2 += OnDataRecieved2;
            task.OscilloError += OnMeasuringError;
            task.UnitMemory = ServiceFactory.Instance.GetService<IProvideUnitService>(Connection).CreateUnitMemory();
            measuringTask_ = task;
            drawTimer_.Start();
            task.Start();
            CommunicationToDeviceOn();
            RaisePropertyChanged(() => IsMeasuring);
        }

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

            triggerDataQueue_.Enqueue(recievedData);
            if (!isTrigger_)
            {
                isTrigger_ = JudgeTrigger(recievedData);
            }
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
                    drawNotification_.ExistsTriggerGraph = true;
                }
                isTrigger_ = false;
                triggerRecievedDataSize_ = 0;
                e.Stop = !Trigger.IsContinuous;
            }
        }

        private bool JudgeTrigger(MeasurementData recievedData)
        {
            MeasurementData prevData = prevRecievedData_;
            prevRecievedData_ = new MeasurementData();
            prevRecievedData_.CopyChannelDataListFrom(recievedData);
            if (prevData == null)
            {
                return false;
            }
            int ch = ChannelList.IndexOf(Trigger.Target);
            bool isPrevValueEqualThreshold;
            return Trigger.Target.ActualMeasuringTarget.IsTrigger(recievedData.ChannelDataList[ch], prevData.ChannelDataList[ch], Trigger.IsTimingOn, out isPrevValueEqualThreshold);
        }

        private void OnDataRecieved2(object sender, DataRecievedEventArgs e)
        {
            ConvertToGraphData(graphIOData_, e.RecievedData2);
            if (!Trigger.IsValid)
            {
                graphIODataQueue_.Enqueue(graphIOData_);
            }
        }

        private void OnMeasuringError(object sender, OscilloErrorEventArgs e)
        {
            Logger.ErrorException(LOG_EVENT_ID, e.Exception);
            AsyncExecute(() => ShowErrorMessage(e.Exception.MessageKey, e.Exception.MessageArgs));
        }

        private void OnMeasuringStopped(object sender, TaskStoppedEventArgs e)
        {
            IOscilloscope task = measuringTask_;
            if (task == null)
            {
                return;
            }
            ((ITask)task).ConnectionError -= OnConnectionError;
            ((ITask)task).TaskStopped -= OnMeasuringStopped;
            task.DataRecieved -= OnDataRecieved;
            task.DataRecieved2 -= OnDataRecieved2;
            task.OscilloError -= OnMeasuringError;
            measuredDataList_ = task.MeasuredDataList;
            measuredIODataList_ = task.MeasuredIODataList;
            measuringTask_ = null;
            AsyncExecute(() =>
            {
                CommunicationToDeviceOff();
                RaisePropertyChanged(() => IsMeasuring);
            });
        }

        private void DrawTimer_Tick(object sender, EventArgs e)
        {
            drawNotification_.GraphDataQueue = graphDataQueue_;
            drawNotification_.GraphIODataQueue = graphIODataQueue_;
            drawNotification_.IsEnd = !IsMeasuring;
            existsGraph_ = true;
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
            if (drawNotification_.IsEnd)
            {
                drawTimer_.Stop();
            }
        }

        // 取込データ→グラフデータの変換
        private void ConvertToGraphData(GraphData graphData, MeasurementData measurementData)
        {
            short[] dataList = measurementData.ChannelDataList;
            for (int i = 0; i < dataList.Length; i++)
            {
                graphData.ChannelDataList[i] = ChannelList[i].ActualMeasuringTarget.ToGraphValue(dataList[i]);
            }
        }

        // 取込IOデータ→グラフIOデータの変換
        private void ConvertToGraphData(GraphIOData graphData, MeasurementIOData measurementData)
        {
            short[] dataList = measurementData.ChannelDataList;
            for (int i = 0; i < dataList.Length; i++)
            {
                graphData.ChannelDataList[i] = dataList[i];
            }
        }
        #endregion
    }
}
