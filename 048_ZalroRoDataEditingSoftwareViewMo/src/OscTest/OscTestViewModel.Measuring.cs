/*
 * Runs and renders oscilloscope measurements for the test screen. StartMeasuring pushes the screen
 * condition into the service's MeasurementCondition, sizes the queues from it, and builds an
 * IOscilloscope task wired to this instance's handlers. It then starts the draw timer and the
 * task. DrawTimer_Tick hands graphDataQueue_ to the view on each tick, locking it when a trigger
 * is set, because ConfirmTriggerData fills the same queue. When the task stops, OnMeasuringStopped
 * detaches the handlers, keeps the measured lists and rebuilds status asynchronously. One static
 * instance is shared, and backupCondition_ carries the last condition across instances.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;
using ZalroRo.Application.Data;
using ZalroRo.Application.Windows;
using ZalroRo.Application.Xml;
using ZalroRo.Common.Config;
using ZalroRo.Common.Data;
using ZalroRo.DataEditingSoftware.ViewModels.Interactivity.InteractionRequest.OscTest;
using ZalroRo.DeviceControlTask;
using ZalroRo.Service;
using ZalroRo.Service.OscTest;
using ZalroRo.Service.Oscilloscope;
using ZalroRo.Service.UnitSystem;
using MeasurementCondition = ZalroRo.Service.Oscilloscope.MeasurementCondition;

namespace ZalroRo.DataEditingSoftware.ViewModels.OscTest
{
    /// <summary>
    /// OscTestViewModel：計測の開始・停止、描画、ファイル名と設定の保存
    /// </summary>
    public partial class OscTestViewModel : ViewModelBase
    {
        /// <summary>前回閉じた時の計測条件（次に開いた画面で使う）</summary>
        private static MeasurementConditionViewItem backupCondition_;

        /// <summary>データセット</summary>
        public DataSet Data
        {
            get { return data_; }
        }

        #region インスタンス
        /// <summary>
        /// インスタンスを作る。既にあればそれを返し、isActiveをtrueにする
        /// </summary>
        public static OscTestViewModel CreateInstance(out bool isActive, bool isFileOpen)
        {
            // This is read before any creation, so isActive is true only when an earlier instance
            // is reused; isFileOpen then has no effect and the reused instance keeps its mode.
            isActive = (instance_ != null);
            if (instance_ == null)
            {
                instance_ = new OscTestViewModel(isFileOpen);
            }
            return instance_;
        }

        /// <summary>
        /// インスタンスを破棄する
        /// </summary>
        public static void DestroyInstance()
        {
            // Only this reference is dropped; backupCondition_ survives, so the next instance can
            // restore the last condition.
            instance_ = null;
        }
        #endregion

        #region ファイル
        public static string CreateOscExtention()
        {
            // Only the driver series varies; the function, file type, motor class and empty suffix
            // arguments are fixed.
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
            // The extension fills both format arguments of the localized filter text.
            return string.Format(LanguageXmlSettings.getValue("oscDataFileFilter"), ext, ext);
        }

        public static string CreateInitialDirecotyPath()
        {
            string path = Settings.GetValue("currentdirectory") as string;
            // The as-cast yields null for a non-string setting, so a missing, empty or non-string
            // value all fall back to the Personal folder.
            if (string.IsNullOrEmpty(path))
            {
                path = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            }
            return path;
        }

        private static string CreateTitle(string fileName)
        {
            // For "test.dat" the result is TITLE's text, a hyphen, then "test.dat".
            return string.Format("{0}-{1}", TITLE, fileName);
        }

        private List<MeasurementData> CreateMeasuredDataList()
        {
            // In file mode the samples come from the loaded file. Otherwise they come from the
            // last run, which is null after InitializeMeasuringData and is filled in
            // OnMeasuringStopped.
            return IsFileOpen ? inputOscData_.MeasurementDataList : measuredDataList_;
        }

        private List<MeasurementIOData> CreateMeasuredIODataList()
        {
            // File mode has no IO list here, so callers must cope with null.
            return IsFileOpen ? null : measuredIODataList_;
        }
        #endregion

        #region 設定
        private static string MakeSettingFilePath()
        {
            GlobalVariableSet global = GlobalVariableSet.Instance;
            // The name depends on the driver series and the motor classification; it is then
            // placed under the merged window-setting folder for the current data version.
            string fileName = ResourceUtility.GetFileName(
                ResourceUtility.FileName.Setting,
                global.GetStringValue(GlobalVariableSet.GlobalKeys.DriverSeriesKey),
                ResourceUtility.FUNCTION_AUTO,
                ResourceUtility.FileType.GUI_OscPosTest,
                global.GetStringValue(GlobalVariableSet.GlobalKeys.MotorClassificationKey),
                string.Empty,
                true);
            return Path.Combine(GlobalVariableSet.getMergedWindowSettingInformationRelativePath(GlobalVariableSet.getDataVersion()), fileName);
        }

        private void BackupSetting()
        {
            // The save only happens when canBackupSetting_ allows it; otherwise the previous
            // backup stays.
            if (canBackupSetting_)
            {
                backupCondition_ = condition_;
            }
        }

        private void RestoreSetting()
        {
            // With nothing saved yet, the current condition_ is kept unchanged.
            if (backupCondition_ == null)
            {
                return;
            }
            condition_ = backupCondition_;
            // The saved condition came from an earlier instance, so its device and unit provider
            // are rebound to this instance's Connection before use.
            condition_.ConnectingDevice = base.Connection;
            condition_.UnitProvider = ProvideCommonUnit();
        }

        private void UpdateConditionToolTip()
        {
            string trigger = Trigger.IsValid ? TRIGGER_TYPE_CAPTION_MAP[Trigger.TriggerType] : string.Empty;
            // Trim removes the trailing space when the trigger part is empty, e.g. "A B " becomes
            // "A B".
            ConditionToolTip = string.Format("{0} {1} {2}", Measurement.DataResolution.Caption, Measurement.MeasurementTime.Caption, trigger).Trim();
        }

        private UnitProvider ProvideCommonUnit()
        {
            return MeasurementConditionViewItem.ProvideCommonUnit(Connection);
        }

        private int RecieveMaxSpeed()
        {
            try
            {
                // A ServiceException is swallowed and -1 is returned, so -1 means the value could
                // not be read.
                return ServiceFactory.Instance.GetService<IOscTestService>(Connection).RecieveMaxSpeed();
            }
            catch (ServiceException)
            {
            }
            return -1;
        }

        private float RecieveRatedTorque()
        {
            try
            {
                // Same pattern as RecieveMaxSpeed: -1, widened to float, marks a failed read.
                return ServiceFactory.Instance.GetService<IOscTestService>(Connection).RecieveRatedTorque();
            }
            catch (ServiceException)
            {
            }
            return -1;
        }

        /// <summary>
        /// 画面設定の格納時間・間隔をサービスの計測条件に入れ、画面の計測条件を反映する
        /// </summary>
        private void InitializeMeasurementCondition(WindowSettings.OscTest.MeasurementCondition initCondition, MeasurementConditionViewItem item)
        {
            // The service's Condition is changed in place; no separate store call follows.
            MeasurementCondition condition = ServiceFactory.Instance.GetService<IOscTestService>(Connection).Condition;
            condition.MaxStorageTime = initCondition.MaxStorageTime;
            condition.EmptyInterval = initCondition.EmptyInterval;
            condition.WaitIntervalCoefficient = initCondition.WaitIntervalCoefficient;
            // Storage settings are applied first, then the screen's measurement condition.
            ConfirmMeasurementCondition(item);
        }

        private void ConfirmMeasurementCondition(MeasurementConditionViewItem conditionItem)
        {
            MeasurementCondition condition = ServiceFactory.Instance.GetService<IOscTestService>(Connection).Condition;
            MeasurementSettingViewItem measurement = conditionItem.Measurement;
            condition.DataResolution = measurement.DataResolution.Value;
            condition.DeviceDataResolution = measurement.DataResolution.DeviceValue;
            condition.MeasuringTime = measurement.MeasurementTime.Value;
            // Infinite mode is simply the inverse of a limited measurement time.
            condition.IsInfinityMeasuring = !measurement.IsLimitedMeasurementTime;
            condition.Trigger.IsValid = conditionItem.Trigger.IsValid;
            condition.Trigger.IsTimingOn = conditionItem.Trigger.IsTimingOn;
            condition.Trigger.DelayTime = conditionItem.Trigger.DelayTimeValue;
            // Old channels are cleared before re-adding, so repeated calls do not accumulate
            // entries.
            condition.ClearChannelCondition();
            foreach (ChannelSettingViewModel channel in conditionItem.ChannelList)
            {
                MeasuringTargetViewItem item = channel.ActualMeasuringTarget;
                ChannelMeasurmentCondition channelCondition = new ChannelMeasurmentCondition();
                // Invalid channels are still added, with IsValid false, so each channel keeps its
                // ChannelList position, which the index i in ConvertToGraphData relies on.
                channelCondition.IsValid = channel.IsValid;
                channelCondition.DeviceAddress = item.DeviceAddress;
                channelCondition.MaxValue = item.DeviceValue;
                channelCondition.IsWordAccess = item.IsWordAccess;
                condition.AddChannelCondition(channelCondition);
            }
        }
        #endregion

        #region 計測
        private void StartMeasuring()
        {
            // The screen condition must reach the service before the sizes below are calculated
            // from it.
            ConfirmMeasurementCondition(condition_);
            InitializeMeasuringData();

            MeasurementCondition condition = ServiceFactory.Instance.GetService<IOscTestService>(Connection).Condition;
            // The queue has one slot more than the infinite storable size, e.g. 1000 storable
            // gives a queue of 1001; both graph queues use this length.
            int queueSize = condition.CalculateInfinityStorableSize() + 1;
            isInfinityMeasuring_ = condition.IsInfinityMeasuring;
            measurementDataSize_ = condition.CaluculateMeasurementDataSize();
            // In infinite mode the output size is the queue length; otherwise it is one full
            // measurement.
            outputDataSize_ = isInfinityMeasuring_ ? queueSize : measurementDataSize_;
            triggerDataSize_ = condition.CalculateTriggerDataSize();
            triggerCount_ = 0;
            isTrigger_ = false;
            // Cleared so that JudgeTrigger does not compare the first sample of this run with the
            // last sample of the previous run.
            prevRecievedData_ = null;
            graphDataQueue_ = new GraphDataQueue(queueSize, true);
            graphIODataQueue_ = new GraphIODataQueue(queueSize, true);
            // Holds one measurement's worth of samples, which is exactly the amount
            // ConfirmTriggerData takes from it.
            triggerDataQueue_ = new MeasurementDataQueue(measurementDataSize_, true);
            graphData_ = new GraphData();
            graphIOData_ = new GraphIOData();
            drawNotification_ = new DrawNotification();
            InitializeDrawCondition();

            // Handlers are attached inside InitializeMeasuringTask before Start, so no event is
            // missed; status is read before the task starts.
            measuringTask_ = InitializeMeasuringTask();
            RecieveStatus();
            drawTimer_.Start();
            measuringTask_.Start();
            MeasurementStatusToOn();
            base.RaisePropertyChanged(() => IsMeasuring);
        }

        private IOscilloscope InitializeMeasuringTask()
        {
            // The task is created for amplifier 0 and unit 0.
            IOscilloscope task = (IOscilloscope)ServiceFactory.Instance.GetService<IOscTestService>(Connection).CreateTask(servoAmplifierNo: 0, uNo: 0);
            ((ITask)task).ConnectionError += OnConnectionError;
            task.DataRecieved += OnDataRecieved;
            task.IODataRecieved += OnIODataRecieved;
            task.OscilloError += OnMeasuringError;
            ((ITask)task).TaskStopped += OnMeasuringStopped;
            task.UnitMemory = ServiceFactory.Instance.GetService<IProvideUnitService>(Connection).CreateUnitMemory();
            // Without a status provider the task gets no status memories, and RecieveStatus and
            // the stop handler also skip their status work.
            if (statusProvider_ != null)
            {
                task.DeviceStatusMemoryList = statusProvider_.CreateDeviceMemoryList();
                task.AlarmStatusMemoryList = statusProvider_.CreateAlarmMemoryList();
                task.EncoderStatusMemoryList = statusProvider_.CreateEncoderMemoryList();
                task.MotorStatusMemoryList = statusProvider_.CreateMotorMemoryList();
                task.DeviceSupportMemory = statusProvider_.CreateDeviceSupportMemory();
                task.AlarmSupportMemory = statusProvider_.CreateAlarmSupportMemory();
                task.EncoderSupportMemory = statusProvider_.CreateEncoderSupportMemory();
                task.MotorSupportMemory = statusProvider_.CreateMotorSupportMemory();
            }
            return task;
        }

        private void RecieveStatus()
        {
            // With no provider, the status lists keep their earlier values.
            if (statusProvider_ == null)
            {
                return;
            }
            try
            {
                deviceStatusList_ = statusProvider_.RecieveDeviceStatus();
                alarmWarningStatusList_ = statusProvider_.RecieveAlarmWarningStatus();
                encoderStatusList_ = statusProvider_.RecieveEncoderStatus();
                motorStatusList_ = statusProvider_.RecieveMotorStatus();
            }
            catch (ServiceException ex)
            {
                // The error is logged, not rethrown. Lists read before the failing call keep their
                // new values, and later lists keep their old ones.
                Logger.InformationException(LOG_EVENT_ID, ex);
            }
        }

        private void StopMeasuring()
        {
            if (measuringTask_ != null)
            {
                // No cleanup happens here; OnMeasuringStopped does it when TaskStopped fires.
                measuringTask_.Stop();
            }
        }

        private void OnMeasuringStopped(object sender, TaskStoppedEventArgs e)
        {
            // Guards against a stop notification arriving after measuringTask_ was already
            // cleared.
            if (measuringTask_ == null)
            {
                return;
            }
            // This is taken before the field is cleared, because the async block below can only
            // use this local copy.
            OscilloStoppedData stoppedData = measuringTask_.StoppedData;
            ((ITask)measuringTask_).ConnectionError -= OnConnectionError;
            // Every handler added in InitializeMeasuringTask is removed, so the finished task no
            // longer calls into this instance.
            measuringTask_.DataRecieved -= OnDataRecieved;
            measuringTask_.IODataRecieved -= OnIODataRecieved;
            measuringTask_.OscilloError -= OnMeasuringError;
            ((ITask)measuringTask_).TaskStopped -= OnMeasuringStopped;
            // The measured lists outlive the task; CreateMeasuredDataList and CalculateLoadFactor
            // read them later.
            measuredDataList_ = measuringTask_.MeasuredDataList;
            measuredIODataList_ = measuringTask_.MeasuredIODataList;
            // Setting the field to null makes StopMeasuring a no-op, and any repeat of this
            // handler returns early.
            measuringTask_ = null;
            // The status rebuild, turning communication off and the IsMeasuring notice all run
            // through AsyncExecute.
            AsyncExecute(() =>
            {
                // Without stopped data the status lists stay as they were, but measurement is
                // still switched off.
                if (stoppedData != null && statusProvider_ != null)
                {
                    int unitValue = stoppedData.UnitValue;
                    deviceStatusList_ = statusProvider_.CreateDeviceStatus(unitValue, stoppedData.DeviceSupportFlag, stoppedData.DeviceStatusList);
                    alarmWarningStatusList_ = statusProvider_.CreateAlarmWarningStatus(stoppedData.AlarmSupportFlag, stoppedData.AlarmWarningStatusList);
                    encoderStatusList_ = statusProvider_.CreateEncoderStatus(unitValue, stoppedData.EncoderSupportFlag, stoppedData.EncoderStatusList);
                    motorStatusList_ = statusProvider_.CreateMotorStatus(unitValue, stoppedData.MotorSupportFlag, stoppedData.MotorStatusList);
                }
                MeasurementStatusToOff();
                base.RaisePropertyChanged(() => IsMeasuring);
            });
        }

        private void MeasurementStatusToOn()
        {
            CommunicationToDeviceOn();
        }

        private void MeasurementStatusToOff()
        {
            CommunicationToDeviceOff();
        }

        private void InitializeMeasuringData()
        {
            // Counters and old results are cleared; StartMeasuring rebuilds the queues right after
            // this call.
            measurementDataSize_ = 0;
            recievedDataSize_ = 0;
            triggerRecievedDataSize_ = 0;
            graphDataQueue_ = null;
            graphIODataQueue_ = null;
            measuredDataList_ = null;
            measuredIODataList_ = null;
            graphData_ = null;
        }

        // 取込データ→グラフデータの変換
        private void ConvertToGraphData(GraphData graphData, MeasurementData measurementData)
        {
            short[] dataList = measurementData.ChannelDataList;
            // Sample channel i is converted by the target of ChannelList[i], so the orders must
            // match, and graphData needs at least as many slots as the sample has.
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
                // IO values are copied as they are, with no scaling.
                graphData.ChannelDataList[i] = dataList[i];
            }
        }
        #endregion

        #region トリガー
        /// <summary>
        /// トリガー対象のチャンネルが前回データからしきい値を越えたか判定する
        /// </summary>
        private bool JudgeTrigger(MeasurementData recievedData)
        {
            MeasurementData prevData = prevRecievedData_;
            // The current sample is stored before any early return, so the next call always
            // compares against it, even while the trigger is off.
            prevRecievedData_ = new MeasurementData();
            prevRecievedData_.CopyChannelDataListFrom(recievedData);
            // The first sample of a run has nothing to compare against, so it can never trigger.
            if (!Trigger.IsValid || prevData == null)
            {
                return false;
            }
            // The column of the trigger channel, used for both the current and the previous
            // sample.
            int ch = ChannelList.IndexOf(Trigger.Target);
            bool isPrevValueEqualThreshold;
            if (!Trigger.Target.ActualMeasuringTarget.IsTrigger(recievedData.ChannelDataList[ch], prevData.ChannelDataList[ch], Trigger.IsTimingOn, out isPrevValueEqualThreshold))
            {
                return false;
            }
            // Counts triggers; the change notice goes out through AsyncRaisePropertyChanged.
            triggerCount_++;
            base.AsyncRaisePropertyChanged(() => TriggerCount);
            return true;
        }

        /// <summary>
        /// トリガー後のデータがそろったので、トリガー区間のデータをグラフに送る
        /// </summary>
        private void ConfirmTriggerData()
        {
            // Takes the latest measurementDataSize_ samples, which form the window around the
            // trigger.
            List<MeasurementData> dataList = triggerDataQueue_.ToLatestList(measurementDataSize_);
            // Uses the same lock as DrawTimer_Tick, so filling the queue and setting
            // ExistsTriggerGraph cannot interleave with a draw that resets the flag.
            lock (graphDataQueue_)
            {
                foreach (MeasurementData data in dataList)
                {
                    GraphData graphData = new GraphData();
                    ConvertToGraphData(graphData, data);
                    graphDataQueue_.Enqueue(graphData);
                }
                drawNotification_.ExistsTriggerGraph = true;
            }
            // Set to the number of samples actually handed over.
            recievedDataSize_ = dataList.Count;
        }

        /// <summary>
        /// トリガー時の測定開始時間：トリガー点から見たグラフ先頭の時間
        /// </summary>
        private double CalculateStartTimeForTrigger(int outputDataSize, double interval)
        {
            // For example, triggerDataSize_ 200, outputDataSize 1000 and interval 0.001 give (200
            // − 1000) × 0.001 = −0.8, so the graph starts 0.8 before the trigger point.
            return (triggerDataSize_ - outputDataSize) * interval;
        }
        #endregion

        /// <summary>
        /// カーソルA-B間のトルクの実効値（負荷率）を求める
        /// </summary>
        public double CalculateLoadFactor(int chIndex, double dataDefI, int cursorAIndex, int cursorBIndex)
        {
            List<MeasurementData> dataList = CreateMeasuredDataList();
            MeasuringTargetViewItem target = ChannelList[chIndex].ActualMeasuringTarget;
            // The cursors may come in either order; to is capped at the last index.
            int from = Math.Min(cursorAIndex, cursorBIndex);
            int to = Math.Min(Math.Max(cursorAIndex, cursorBIndex), dataList.Count - 1);
            double sum = 0;
            for (int i = from; i <= to; i++)
            {
                double value = target.ToGraphValue(dataList[i].ChannelDataList[chIndex]);
                // dataDefI multiplies each square and also the divisor below, so any nonzero value
                // cancels out.
                sum += value * value * dataDefI;
            }
            int count = to - from + 1;
            // For example, cursors 7 and 4 with values 1, 2, 2, 1 give count 4, a sum of 10 ×
            // dataDefI and a result of √2.5 ≈ 1.58. If from lies past the capped to, e.g. cursors
            // 10 and 12 with 5 samples, count is −5 and 0 is returned.
            return (count <= 0) ? 0 : Math.Sqrt(sum / (count * dataDefI));
        }

        #region 描画
        private void InitializeDrawCondition()
        {
            DrawConditionNotification notification = new DrawConditionNotification();
            notification.TimeScale = GraphVM.TimeScale.Value;
            // Marks that nothing has been drawn yet; DrawTimer_Tick sets it back on its first
            // tick.
            existsGraph_ = false;
            ((InteractionRequest<DrawConditionNotification>)InitDrawConditionRequest).Raise(notification);
        }

        private void DrawTimer_Tick(object sender, EventArgs e)
        {
            // No queue means no run was set up or it has been reset, so the timer stops itself.
            if (graphDataQueue_ == null)
            {
                drawTimer_.Stop();
                return;
            }
            drawNotification_.GraphDataQueue = graphDataQueue_;
            drawNotification_.GraphIODataQueue = graphIODataQueue_;
            // Once measurement stops, the notice is marked as the end; this tick still draws, and
            // the timer stops below.
            drawNotification_.IsEnd = !IsMeasuring;
            existsGraph_ = true;
            if (Trigger.IsValid)
            {
                // Raising the request and resetting ExistsTriggerGraph both happen under the lock
                // ConfirmTriggerData uses, so a new trigger batch is not cleared before it has
                // been drawn.
                lock (graphDataQueue_)
                {
                    ((InteractionRequest<DrawNotification>)DrawTriggerRequest).Raise(drawNotification_);
                    drawNotification_.ExistsTriggerGraph = false;
                }
            }
            else
            {
                ((InteractionRequest<DrawNotification>)DrawRequest).Raise(drawNotification_);
            }
            if (drawNotification_.IsEnd)
            {
                drawTimer_.Stop();
            }
        }
        #endregion
    }
}
