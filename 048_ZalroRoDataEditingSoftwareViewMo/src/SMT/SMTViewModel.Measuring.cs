/*
 * Runs the measuring side of the SMT test screen. Before a run it fills the oscilloscope test
 * service's shared measurement condition from the channel settings, then creates a task wired to
 * five callbacks and to status memories. While the task runs, each received sample is converted
 * into graphData_ or graphIOData_ and queued. On stop or error the handlers detach those
 * callbacks, keep the task's measured lists and refresh the status lists. Those lists, condition_,
 * global variables and parameters are later packed into an OutputOscilloData for saving.
 * InitializeMeasuringData sets the queues to null, and the receive handlers enqueue without a null
 * check, so the queues must be recreated before a task delivers data.
 */
namespace ZalroRo.DataEditingSoftware.ViewModels.SMT {
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Reflection;
    using System.Windows;
    using System.Xml.Serialization;

    using ZalroRo.Application.DeviceControls;
    using ZalroRo.Application.Data;
    using ZalroRo.Application.Usb;
    using ZalroRo.Application.Windows;
    using ZalroRo.Application.Xml;
    using ZalroRo.Common.Data;
    using ZalroRo.Common.Utility;
    using ZalroRo.DataEditingSoftware;
    using ZalroRo.DataEditingSoftware.ViewModels.OscTest;
    using ZalroRo.DataEditingSoftware.WindowSettings;
    using ZalroRo.DeviceControlTask;
    using ZalroRo.Service;
    using ZalroRo.Service.IOData;
    using ZalroRo.Service.OscTest;
    using ZalroRo.Service.Oscilloscope;
    using OutputOscilloData = ZalroRo.Service.OscTest.OutputOscilloData;
    using MeasurementCondition = ZalroRo.Service.Oscilloscope.MeasurementCondition;
    using ZalroRo.Service.Status;
    using ZalroRo.Service.UnitSystem;

    using Xml = ZalroRo.Application.Xml;
    using ZalroRo.DataEditingSoftware.WindowSettings.Oscilloscope;
    using System.Windows.Controls;

    public partial class SMTViewModel : ViewModelBase
    {
        #region プロパティ通知
        /// <summary>
        /// Two notifications are raised with different contents. The array is first filled with -1
        /// and announced, then filled with each index and announced again. For a length-3 array,
        /// bindings see {-1,-1,-1} and then {0,1,2}, so the second notification always carries
        /// changed values.
        /// </summary>
        private void UpdateNotchView()
        {
            for (int i = 0; i < Notch_ID.Length; i++)
            {
                Notch_ID[i] = -1;
            }

            this.RaisePropertyChanged(() => Notch_ID);
            for (int i = 0; i < Notch_ID.Length; i++)
            {
                Notch_ID[i] = i;
            }
            this.RaisePropertyChanged(() => Notch_ID);
        }

        /// <summary>
        /// Same two-step refresh as UpdateNotchView, applied to IS_ID. It ends with IS_ID[i] == i
        /// for every entry.
        /// </summary>
        private void UpdateIS_ID()
        {
            for (int i = 0; i < IS_ID.Length; i++)
            {
                IS_ID[i] = -1;
            }

            this.RaisePropertyChanged(() => IS_ID);
            for (int i = 0; i < IS_ID.Length; i++)
            {
                IS_ID[i] = i;
            }
            this.RaisePropertyChanged(() => IS_ID);
        }

        /// <summary>
        /// Merges Out_Address and In_Address into one list of distinct, non-empty addresses in
        /// first-seen order, outputs first. It then appends one Readdata per address to
        /// ReadDataList. Nothing is cleared here, so each call adds to whatever ReadDataList
        /// already holds.
        /// </summary>
        private void MakeReadData()
        {
            List<string> readDataList = new List<string>();
            foreach (string x in Out_Address)
            {
                if (x == "")
                {
                    continue;
                }
                // A linear scan that keeps going after a match. The list only ever grows by
                // addresses not yet present, so duplicates across both arrays are added once.
                bool IsExist = false;
                foreach (string y in readDataList)
                {
                    if (x == y)
                    {
                        IsExist = true;
                    }
                }
                if (!IsExist)
                {
                    readDataList.Add(x);
                }
            }
            foreach (string x in In_Address)
            {
                if (x == "")
                {
                    continue;
                }
                bool IsExist = false;
                foreach (string y in readDataList)
                {
                    if (x == y)
                    {
                        IsExist = true;
                    }
                }
                if (!IsExist)
                {
                    readDataList.Add(x);
                }
            }
            foreach (string x in readDataList)
            {
                ZalroRo.Application.Usb.Usb.DeviceTypes devicetype;
                // Empty strings were skipped above, so every address has at least one character
                // here. A leading "D" selects DataMemory; every other first character selects
                // UserRegister.
                if (x.Substring(0, 1) == "D")
                {
                    devicetype = ZalroRo.Application.Usb.Usb.DeviceTypes.DataMemory;
                }
                else
                {
                    devicetype = ZalroRo.Application.Usb.Usb.DeviceTypes.UserRegister;
                }

                // The number is the rest of the string parsed as decimal, for example "D100" gives
                // No = 100. A one-character address or a non-digit tail makes int.Parse throw, and
                // nothing here catches it.
                Readdata readdata = new Readdata { Device = x, Type = devicetype, No = int.Parse(x.Substring(1)) };

                ReadDataList.Add(readdata);
            }
        }

        #endregion

        #region Settingで使用
        /// <summary>
        /// Builds the settings file path from the driver series and motor classification global
        /// keys. The file name comes from ResourceUtility for the GUI_OscPosTest file type. It is
        /// combined with the merged window-setting folder for the current data version.
        /// </summary>
        private static string MakeSettingFilePath()
        {
            GlobalVariableSet variables = GlobalVariableSet.Instance;

            string driverSeriesKey = variables.GetStringValue(GlobalVariableSet.GlobalKeys.DriverSeriesKey);
            string motorClassificationKey = variables.GetStringValue(GlobalVariableSet.GlobalKeys.MotorClassificationKey);

            string fileName = ResourceUtility.GetFileName(
                ResourceUtility.FileName.Setting,
                driverSeriesKey,
                ResourceUtility.FUNCTION_AUTO,
                ResourceUtility.FileType.GUI_OscPosTest,
                motorClassificationKey,
                string.Empty,
                true);

            return Path.Combine(
                GlobalVariableSet.getMergedWindowSettingInformationRelativePath(GlobalVariableSet.getDataVersion()),
                fileName);
        }

        #endregion //Settingで使用

        #region OscTest
        private UnitProvider ProvideCommonUnit()
        {
            // 共用単位：パラメーティング設定のものを使用する
            return MeasurementConditionViewItem.ProvideCommonUnit(Connection);
        }

        /// <summary>
        /// Returns -1 when the service throws ServiceException, so callers must treat -1 as "not
        /// received". Other exception types are not caught and reach the caller.
        /// </summary>
        private int RecieveMaxSpeed()
        {
            try
            {
                IOscTestService service = ServiceFactory.Instance.GetService<IOscTestService>(Connection);
                return service.RecieveMaxSpeed();
            }
            catch (ServiceException)
            {
                // 異常終了した場合
            }
            return -1;
        }
        // （制御装置から受信した最大速度(r/min)）
        private double RecieveMaxSpeedRPM()
        {
            try
            {
                IOscTestService service = ServiceFactory.Instance.GetService<IOscTestService>(Connection);
                return service.RecieveMaxSpeedRPM();
            }
            catch (ServiceException)
            {
                // 異常終了した場合
            }
            // -1 is the failure value here as well, returned only after a ServiceException.
            return -1;
        }

        // （制御装置から受信した定格トルク(%)）
        private float RecieveRatedTorque()
        {
            try
            {
                IOscTestService service = ServiceFactory.Instance.GetService<IOscTestService>(Connection);
                return service.RecieveRatedTorque();
            }
            catch (ServiceException)
            {
                // 異常終了した場合
            }
            // A ServiceException yields -1 instead of a torque value.
            return -1;
        }
        /// <summary>
        /// Same pattern as the other Recieve methods: the service's value, or -1 after a
        /// ServiceException.
        /// </summary>
        private float RecieveEgearRatio()
        {
            try
            {
                IOscTestService service = ServiceFactory.Instance.GetService<IOscTestService>(Connection);
                return service.RecieveEgearratio();
            }
            catch (ServiceException)
            {
                // 異常終了した場合
            }
            return -1;
        }
        /// <summary>
        /// Rebuilds condition.IOchdevice from the fourth channel (index 3). It adds the channel's
        /// device address read as hex after its first character, then 0xA0, then zeros until the
        /// count matches that channel's selectedIndexCh length. Example: address "D10" with five
        /// selected entries gives [0x10, 0xA0, 0, 0, 0].
        /// </summary>
        private void IOsettingToDdata()
        {
            MeasurementCondition condition = ServiceFactory.Instance.GetService<IOscTestService>(Connection).Condition;
            condition.IOchdevice.Clear();
            condition.IOchdevice.Add(Convert.ToInt32(ChannelList[3].MeasuringTarget.Target.DeviceAddress.Substring(1), 16));
            condition.IOchdevice.Add(0xA0);

            // The count is already 2 when this loop starts and only grows. So selectedIndexCh must
            // hold at least two entries, or the count can never equal its length.
            while (condition.IOchdevice.Count != ChannelList[3].selectedIndexCh.Length)
            {
                condition.IOchdevice.Add(0);
            }
        }
        /// <summary>
        /// Copies the three timing values from the initial window settings onto the service's
        /// shared condition. ConfirmMeasurementCondition then fills in the resolution, time and
        /// channel parts.
        /// </summary>
        private void InitializeMeasurementCondition(WindowSettings.OscTest.MeasurementCondition initCondition, MeasurementConditionViewItem item)
        {
            MeasurementCondition condition = ServiceFactory.Instance.GetService<IOscTestService>(Connection).Condition;

            condition.MaxStorageTime = initCondition.MaxStorageTime;
            condition.EmptyInterval = initCondition.EmptyInterval;
            condition.WaitIntervalCoefficient = initCondition.WaitIntervalCoefficient;

            // 初期表示時の計測条件を、計測条件データにセットする
            ConfirmMeasurementCondition(item);
        }

        private IOscTestscope InitializeMeasuringTask()
        {
            // IOscTestscope生成
            IOscTestService service = ServiceFactory.Instance.GetService<IOscTestService>(Connection);
            // The task is created for amplifier 0 and unit number 0. The five handlers attached
            // below are the same five that OnMeasuringError and OnMeasuringStopped detach.
            IOscTestscope measuringTask = service.CreateTask(servoAmplifierNo: 0, uNo: 0);

            // コールバック設定
            measuringTask.ConnectionError += OnConnectionError;
            measuringTask.DataRecieved += OnDataRecieved;
            measuringTask.IODataRecieved += OnIODataRecieved;
            measuringTask.OscilloError += OnMeasuringError;
            measuringTask.TaskStopped += OnMeasuringStopped;

            // UnitMemory設定
            IProvideUnitService provider = ServiceFactory.Instance.GetService<IProvideUnitService>(Connection);
            // The unit memory comes from the unit service on the same Connection, not from
            // statusProvider_. It is therefore set even when statusProvider_ is null.
            measuringTask.UnitMemory = provider.CreateUnitMemory();

            // StatusMemory設定
            if (statusProvider_ != null)
            {
                // 実時間[ms]
                measuringTask.StatusInfoMemoryList = statusProvider_.CreateStatusMemoryList();
                // These list memories and the support memories below are set only when
                // statusProvider_ exists. Otherwise the task keeps whatever values it had.
                measuringTask.DeviceStatusMemoryList = statusProvider_.CreateDeviceMemoryList();
                measuringTask.AlarmStatusMemoryList = statusProvider_.CreateAlarmMemoryList();
                measuringTask.WarningStatusMemoryList = statusProvider_.CreateWarningMemoryList();
                measuringTask.NotificationStatusMemoryList = statusProvider_.CreateNotificationMemoryList();
                measuringTask.EncoderStatusMemoryList = statusProvider_.CreateEncoderMemoryList();
                measuringTask.MotorStatusMemoryList = statusProvider_.CreateMotorMemoryList();

                // 制御装置サポート情報[xxxxxxxx]
                measuringTask.StatusSupportMemory = statusProvider_.CreateStatusSupportMemory();
                measuringTask.DeviceSupportMemory = statusProvider_.CreateDeviceSupportMemory();
                measuringTask.AlarmSupportMemory = statusProvider_.CreateAlarmSupportMemory();
                measuringTask.WarningSupportMemory = statusProvider_.CreateWarningSupportMemory();
                measuringTask.NotificationSupportMemory = statusProvider_.CreateNotificationSupportMemory();
                measuringTask.EncoderSupportMemory = statusProvider_.CreateEncoderSupportMemory();
                measuringTask.MotorSupportMemory = statusProvider_.CreateMotorSupportMemory();
            }

            return measuringTask;
        }

        /// <summary>
        /// Writes the view's measurement settings into the service's shared condition. Real-unit
        /// and device-unit resolution are both stored. IsInfinityMeasuring is the inverse of
        /// IsLimitedMeasurementTime, so an unlimited setting means the measurement runs until
        /// stopped.
        /// </summary>
        private void ConfirmMeasurementCondition(MeasurementConditionViewItem conditionItem)
        {
            MeasurementCondition condition = ServiceFactory.Instance.GetService<IOscTestService>(Connection).Condition;
            MeasurementSettingViewItem measurement = conditionItem.Measurement;

            // 計測条件データ
            // 計測条件
            condition.DataResolution = measurement.DataResolution.Value;                // 実単位時 最小分解能
            condition.DeviceDataResolution = measurement.DataResolution.DeviceValue;    // デバイス時 最小分解能
            condition.MeasuringTime = measurement.MeasurementTime.Value;                // 実単位時 最大計測時間
            condition.IsInfinityMeasuring = !measurement.IsLimitedMeasurementTime;      // 計測継続フラグ

            // チャンネル設定
            condition.ClearChannelCondition();
            // The channel conditions were cleared first, so each confirmation replaces them rather
            // than adding to them. They are added in conditionItem.ChannelList order, one per
            // channel, whether or not the channel is valid.
            foreach (ChannelSettingViewModel channel in conditionItem.ChannelList)
            {
                MeasuringTargetViewItem item = channel.ActualMeasuringTarget;

                ChannelMeasurmentCondition channelCondition = new ChannelMeasurmentCondition();
                channelCondition.IsValid = channel.IsValid;
                channelCondition.DeviceAddress = item.DeviceAddress;
                channelCondition.MaxValue = item.DeviceValue;
                channelCondition.IsWordAccess = item.IsWordAccess;
                condition.AddChannelCondition(channelCondition);
            }

            // The IO device list is taken from this view model's ChannelList[3], not from
            // conditionItem. It is rebuilt after the channel conditions on every confirmation.
            IOsettingToDdata();

        }

        /// <summary>
        /// Resets both counters and drops the queues, measured lists and graphData_. graphIOData_
        /// is not touched here.
        /// </summary>
        private void InitializeMeasuringData()
        {
            measurementDataSize_ = 0;
            recievedDataSize_ = 0;
            graphDataQueue_ = null;
            graphIODataQueue_ = null;
            measuredDataList_ = null;
            measuredIODataList_ = null;
            graphData_ = null;
        }

        /// <summary>
        /// Refreshes all seven status lists from statusProvider_. Any exception is swallowed, so a
        /// failure partway leaves the earlier lists updated and the later ones unchanged.
        /// </summary>
        private void RecieveStatus()
        {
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
        /// Converts one sample into graphData_ and counts it, then queues it. The count stops at
        /// outputDataSize_: with outputDataSize_ = 1000, after 1500 samples recievedDataSize_ stays
        /// 1000. CalculateStartTime later uses that count.
        /// </summary>
        private void OnDataRecieved(object sender, DataRecievedEventArgs e)
        {
            MeasurementData measurementData = e.RecievedData;

            ConvertToGraphData(graphData_, measurementData);
            if (recievedDataSize_<outputDataSize_)
            {
                this.recievedDataSize_++;
            }

            // The same graphData_ instance is refilled for each sample; Enqueue copies it into a
            // queue entry of its own.
            graphDataQueue_.Enqueue(graphData_);
        }
        /// <summary>
        /// IO samples are copied channel by channel with no unit conversion, unlike OnDataRecieved.
        /// No sample count is kept for them.
        /// </summary>
        private void OnIODataRecieved(object sender, DataRecievedEventArgs e)
        {
            MeasurementIOData measurementIOData = e.RecievedIOData;
            
            ConvertToGraphData(graphIOData_, measurementIOData);
            graphIODataQueue_.Enqueue(graphIOData_);
        }

        /// <summary>
        /// The null check makes this handler do nothing once measuringTask_ has been cleared. That
        /// happens after an earlier error or a stop, so a repeated error callback is ignored.
        /// </summary>
        private void OnMeasuringError(object sender, OscilloErrorEventArgs e)
        {
            if (measuringTask_ == null)
            {
                return;
            }

            // コールバック解除
            measuringTask_.ConnectionError -= OnConnectionError;
            measuringTask_.DataRecieved -= OnDataRecieved;
            measuringTask_.IODataRecieved -= OnIODataRecieved;
            measuringTask_.OscilloError -= OnMeasuringError;
            measuringTask_.TaskStopped -= OnMeasuringStopped;

            try
            {
                // The measured lists are read from the task before the reference is dropped.
                // Afterwards they are reachable only through these fields, which
                // CreateOutputOscilloData uses.
                measuredDataList_ = measuringTask_.MeasuredDataList;
                measuredIODataList_ = measuringTask_.MeasuredIODataList;
                measuringTask_ = null;
                MeasurementStatusToOff();

            }
            catch
            {
                // Whether or not reading the lists failed, measuringTask_ ends up null. The
                // message and reset steps below still run.
                measuringTask_ = null;
            }
            try
            {
                // The message shown depends on whether the device still reports a running test.
                // Only in that case is StopTestOperation called.
                if (IsRunningFromDevice())
                {
                    MessageBox.Show(this.SMT_TIMEOUT_STOP2, Xml.LanguageXmlSettings.SOFTWARE_NAME,MessageBoxButton.OK,MessageBoxImage.Hand);
                    StopTestOperation();
                }
                else
                {
                    MessageBox.Show(this.SMT_TIMEOUT_STOP, Xml.LanguageXmlSettings.SOFTWARE_NAME, MessageBoxButton.OK, MessageBoxImage.Hand);
                }
                // Selection, watch and flags are reset after the message box closes.
                // MessageBox.Show blocks until the user confirms it.
                buttonselect = -1;
                WatchStop();
                Flagreset();
                // Waits with no delay until the device no longer reports running or the USB
                // connection closes. Any exception in this block is swallowed.
                while (IsRunningFromDevice())
                {
                    if (!usb.IsOpen) break;
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// The two radio buttons are re-enabled before the null check, so they return even when the
        /// task was already cleared by an error.
        /// </summary>
        private void OnMeasuringStopped(object sender, TaskStoppedEventArgs e)
        {
            RadioTestrunEnable = true;
            RadioSwitchBoxEnable = true;
            if (measuringTask_ == null)
            {
                return;
            }

            // オシロ中止データ
            OscilloStoppedData oscilloStoppedData = measuringTask_.StoppedData;

            // コールバック解除
            measuringTask_.ConnectionError -= OnConnectionError;
            measuringTask_.DataRecieved -= OnDataRecieved;
            measuringTask_.IODataRecieved -= OnIODataRecieved;
            measuringTask_.OscilloError -= OnMeasuringError;
            measuringTask_.TaskStopped -= OnMeasuringStopped;
            // ReadParams runs before the measured lists are collected, and before the early return
            // below, so it runs even when collecting them fails.
            ReadParams();
            try
            {
                measuredDataList_ = measuringTask_.MeasuredDataList;
                measuredIODataList_ = measuringTask_.MeasuredIODataList;

                measuringTask_ = null;
            }
            catch
            {
                measuringTask_ = null;

                // On failure this returns before the status update and before
                // MeasurementStatusToOff. So CommunicationToDeviceOff is not called on that path.
                return;
            }
            if (oscilloStoppedData != null)
            {
                // The status rebuild is handed to AsyncExecute, which is called before
                // MeasurementStatusToOff on the next line.
                AsyncExecute(() =>
                {
                    UpdateStatus(oscilloStoppedData);
                });
            }
            MeasurementStatusToOff();
        }
        #endregion //OscTest
        #region 変換
        // 取込データ→グラフデータの変換
        private void ConvertToGraphData(GraphData graphData, MeasurementData measurementData)
        {
            short[] dataList = measurementData.ChannelDataList;
            for (int i = 0; i < dataList.Length; i++)
            {
                MeasuringTargetViewItem item = ChannelList[i].ActualMeasuringTarget;
                graphData.ChannelDataList[i] = item.ToGraphValue(dataList[i]);
            }
        }
        // 取込データ→グラフデータの変換
        private void ConvertToGraphData(GraphIOData graphData, MeasurementIOData measurementData)
        {
            short[] dataList = measurementData.ChannelDataList;

            for (int i = 0; i < dataList.Length; i++)
            {
                // The raw value is stored unchanged, with no per-channel scaling.
                graphData.ChannelDataList[i] = dataList[i];
            }
        }
        #endregion

        #region OscTestで使用
        /// <summary>
        /// Does nothing when no task exists. Detaching callbacks and collecting data are left to
        /// the task's stop and error handlers.
        /// </summary>
        private void StopMeasuring()
        {
            if (measuringTask_ != null)
            {
                measuringTask_.Stop();
            }
        }
        /// <summary>
        /// Rebuilds all seven status lists from the data the task reported on stop, each with its
        /// support flag. The real-time unit value is passed only to the status-info, device,
        /// encoder and motor builders; alarm, warning and notification take just flag and list.
        /// </summary>
        private void UpdateStatus(OscilloStoppedData e)
        {
            if (statusProvider_ == null)
            {
                return;
            }

            // 実時間[ms]
            int unitValue = e.UnitValue;

            statusInfoList_ = statusProvider_.CreateStatusInfo(unitValue, e.StatusSupportFlag, e.StatusInfoList);
            deviceStatusList_ = statusProvider_.CreateDeviceStatus(unitValue, e.DeviceSupportFlag, e.DeviceStatusList);
            alarmStatusList_ = statusProvider_.CreateAlarmStatus(e.AlarmSupportFlag, e.AlarmStatusList);
            warningStatusList_ = statusProvider_.CreateWarningStatus(e.WarningSupportFlag, e.WarningStatusList);
            notificationStatusList_ = statusProvider_.CreateNotificationStatus(e.NotificationSupportFlag, e.NotificationStatusList);
            encoderStatusList_ = statusProvider_.CreateEncoderStatus(unitValue, e.EncoderSupportFlag, e.EncoderStatusList);
            motorStatusList_ = statusProvider_.CreateMotorStatus(unitValue, e.MotorSupportFlag, e.MotorStatusList);
        }
        /// <summary>
        /// Starting measurement here only switches device communication on; nothing else is
        /// changed.
        /// </summary>
        private void MeasurementStatusToOn()
        {
            CommunicationToDeviceOn();
        }

        /// <summary>
        /// The counterpart of MeasurementStatusToOn; it only switches device communication off.
        /// </summary>
        private void MeasurementStatusToOff()
        {
            CommunicationToDeviceOff();
        }

        #endregion //OscTestで使用

        #region Write系メソッドで使用

        /// <summary>
        /// Stores fifteen settings as strings in a fixed order. An entry's position is its only
        /// identifier, so adding or reordering entries shifts the meaning of every later index.
        /// </summary>
        private void MakeSaveSetting()
        {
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
        }



        private OutputOscilloData CreateOutputOscilloData(string filePath)
        {
            OutputOscilloData outputOscilloData = new OutputOscilloData();
            outputOscilloData.FilePath = filePath;
            outputOscilloData.OscData = CreateOscPosTestData();
            outputOscilloData.MeasurementDataList = measuredDataList_;
            outputOscilloData.MeasurementIODataList = measuredIODataList_;
            // StartTime is computed only when at least one measured sample exists. Otherwise it
            // keeps the default from OutputOscilloData's constructor.
            if (measuredDataList_ != null && 0 < measuredDataList_.Count)
            {
                outputOscilloData.StartTime = CalculateStartTime();
            }

            return outputOscilloData;
        }
        /// <summary>
        /// マイナス値の計算
        /// </summary>
        private double CalculateStartTime()
        {
            // The step per received sample is the data resolution divided by StimeMAX.
            double tm = (Measurement.DataResolution.Value / StimeMAX);

            // The last counted sample is placed at time 0 and earlier samples at negative times.
            // Example: resolution 2 and StimeMAX 4 give a step of 0.5; with recievedDataSize_ =
            // 101 the start time is -(100 × 0.5) = -50.
            return -((recievedDataSize_-1) * tm);
        }

        private Service.IOData.OscTest.OscTestData CreateOscPosTestData()
        {
            // Gathers every output section, with both time-scale indexes fixed at 0. The seven
            // status lists are passed as they currently stand, set by RecieveStatus or
            // UpdateStatus.
            return new Service.IOData.OscTest.OscTestData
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
                MotorStatusList = motorStatusList_
            };
        }

        /// <summary>
        /// The data resolution and unit captions come from the current settings. Speed, torque and
        /// gear values come from condition_, which holds the values captured for this measurement.
        /// </summary>
        private Service.IOData.OscTest.MeasurementResult CreateOutputMeasurementResult()
        {
            Service.IOData.OscTest.MeasurementResult measurementResult = new Service.IOData.OscTest.MeasurementResult();

            measurementResult.DataResolution = Measurement.DataResolution.Value;

            UnitProvider unitProvider = condition_.UnitProvider;
            measurementResult.UnitIndex = unitProvider.CaptionValue;
            measurementResult.PrecisionIndex = unitProvider.PrecisionValue;
            // MotorType is always written as 0. DriverType is "VPV" followed by the driver
            // classification key, so a key "A" gives "VPVA".
            measurementResult.MotorType = 0;

            string drv = GlobalVariableSet.Instance.GetStringValue(GlobalVariableSet.GlobalKeys.DriverClassificationKey);
            measurementResult.DriverType = string.Format("VPV{0}", drv);
            measurementResult.MaxSpeed = condition_.MaxSpeed;
            measurementResult.MaxSpeedRPM = condition_.MaxSpeedRPM;
            measurementResult.RatedTorque = condition_.RatedTorque;
            measurementResult.Egear = condition_.egear;

            return measurementResult;
        }

        private Software CreateOutputSoftware()
        {
            Software software = new Software();

            // The version written is the entry assembly's, meaning the running executable rather
            // than this library.
            Assembly assembly = Assembly.GetEntryAssembly();
            software.Version = assembly.GetName().Version.ToString();

            return software;
        }

        private Service.IOData.OscTest.MeasurementCondition CreateOutputCondition()
        {
            Service.IOData.OscTest.MeasurementCondition condition = new Service.IOData.OscTest.MeasurementCondition();
            condition.CursorAColor = "#FF008000";
            condition.CursorBColor = "#FF00FFFF";
            condition.DataResolution = Measurement.DataResolution.Value;
            condition.MeasurementTime = Measurement.MeasurementTime.Value;
            // TimeScale is parsed from the text selected by timeIndex_ using the current culture.
            // The initial scroll is its negative, so "10" gives TimeScale 10 and ScrollValue -10.
            condition.TimeScale = double.Parse(Timeswitch[timeIndex_]);
            condition.ScrollValue = -condition.TimeScale;
            condition.ScrollValueSpecified = true;

            return condition;
        }

        private List<Service.IOData.OscTest.Channel> CreateOutputChannelList()
        {
            List<Service.IOData.OscTest.Channel> outputChannelList = new List<Service.IOData.OscTest.Channel>();

            List<WindowSettings.OscTest.Channel> channelList = OscData.ChannelList.ValueList;
            // Four fixed colors are assigned by channel index. ChannelList may hold at most four
            // channels, and OscData's channel list must be at least as long as ChannelList.
            string[] stcolor = new string[4] { "#FF000000" , "#FFFF0000", "#FF008000", "#FF0000FF" };
            for (int i = 0; i < ChannelList.Count; i++)
            {
                // 現仕様のOSCファイル項目
                var channel = ChannelList[i].ToOutputData();

                // Initial offset and scale indexes come from the saved window-settings channel at
                // the same index, not from the live channel view model.
                WindowSettings.OscTest.Graph graph = channelList[i].Graph;

                channel.LineColor = stcolor[i];
                channel.OffsetInitIndex = graph.OffsetList.InitIndex;
                channel.ScaleInitIndex = graph.ScaleList.InitIndex;
                channel.ScrollValue = 0;
                channel.ScrollValueSpecified = true;

                outputChannelList.Add(channel);
            }

            return outputChannelList;
        }

        private List<Service.IOData.OscTest.IOChannel> CreateOutputIOChannelList()
        {
            List<Service.IOData.OscTest.IOChannel> outputIOChannelList = new List<Service.IOData.OscTest.IOChannel>();

            int IOchno = 0;

            // One IO channel entry is written per selected index of the fourth channel.
            while (IOchno < ChannelList[3].selectedIndexCh.Length)
            {
                Service.IOData.OscTest.IOChannel IOchannel = new Service.IOData.OscTest.IOChannel();

                // IOchno is incremented inside the indexer before No is assigned, so No is
                // 1-based. Example: selectedIndexCh {5, 7} gives (item 5, No 1) and (item 7, No
                // 2).
                IOchannel.MeasuringTargetItemNo = ChannelList[3].selectedIndexCh[IOchno++];
                IOchannel.No = IOchno;
                outputIOChannelList.Add(IOchannel);
            }

            return outputIOChannelList;
        }

        private List<Service.IOData.OscTest.DrawingOrder> CreateOutputDrawingOrder()
        {
            List<Service.IOData.OscTest.DrawingOrder> outputDrawingOrderList = new List<Service.IOData.OscTest.DrawingOrder>();

            // Always four drawing-order entries: No 0 to 3 with captions "CH1" to "CH4", whatever
            // ChannelList holds.
            for (int i = 0; i < 4; i++)
            {
                var drawingAOrder = new Service.IOData.OscTest.DrawingOrder();

                drawingAOrder.No = i;
                drawingAOrder.Caption = "CH" + (i + 1).ToString();

                outputDrawingOrderList.Add(drawingAOrder);
            }

            return outputDrawingOrderList;
        }

        /// <summary>
        /// Builds the device section from global string values and from parameter values read by
        /// fixed parameter keys. The motor number comes from GetMotorNo, not directly from the
        /// global value.
        /// </summary>
        private ZalroRo.Service.IOData.Device CreateOutputDevice()
        {
            GlobalVariableSet globalValiables = GlobalVariableSet.Instance;
            ZalroRo.Service.IOData.Device device = new ZalroRo.Service.IOData.Device();

            device.DriverSeriesKey = globalValiables.GetStringValue(GlobalVariableSet.GlobalKeys.DriverSeriesKey);
            device.DriverSubSeriesKey = globalValiables.GetStringValue(GlobalVariableSet.GlobalKeys.DriverSubSeriesKey);
            device.DriverClassificationKey = globalValiables.GetStringValue(GlobalVariableSet.GlobalKeys.DriverClassificationKey);
            device.Version = globalValiables.GetStringValue(GlobalVariableSet.GlobalKeys.Version);
            device.Capacity = globalValiables.GetStringValue(GlobalVariableSet.GlobalKeys.Capacity);
            device.InputPowerCaption = globalValiables.GetStringValue(GlobalVariableSet.GlobalKeys.InputPowerCaption);
            device.MainPowerTypeKey = globalValiables.GetStringValue(GlobalVariableSet.GlobalKeys.MainPowerTypeKey);
            device.MotorNo = GetMotorNo();
            device.MotorClassificationKey = globalValiables.GetStringValue(GlobalVariableSet.GlobalKeys.MotorClassificationKey);

            device.SjNo = globalValiables.GetStringValue(GlobalVariableSet.GlobalKeys.SjNo);
            device.MotorType = globalValiables.GetStringValue(GlobalVariableSet.GlobalKeys.MotorType);

            GlobalVariableSet.ParameterValues parameters = globalValiables.ParameterValuesInstance;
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

        private string GetMotorNo()
        {
            GlobalVariableSet globalValiables = GlobalVariableSet.Instance;

            string MotorNo;
            MotorNo = globalValiables.GetStringValue(GlobalVariableSet.GlobalKeys.MotorNo);
            // When IS_VariableNo equals "1", the stored motor number is replaced by "19999". Any
            // other value, including empty, keeps the global MotorNo.
            if (GlobalVariableSet.Instance.GetStringValue(GlobalVariableSet.GlobalKeys.IS_VariableNo) == "1")
            {
                MotorNo = "19999";
            }
            return MotorNo;
        }

        #endregion //Write系メソッドで使用
    }
}
