/*
 * Runs an oscilloscope measurement as a polling task over a device connection. Each OnTaskExecute
 * reads the current command through the synchronized accessor. StartMeasuring creates new data and
 * IO queues sized from the measurement condition, starts acquisition and switches the command to
 * receiving. Each later run pulls one batch into a reused result object, enqueues every sample and
 * raises the IO-data event and then the data event, using one shared argument object. When the
 * task stops, acquisition is halted and the configured unit, support and status memory ranges are
 * read into a StoppedData snapshot.
 */
using System.Collections.Generic;

using ZalroRo.DeviceControlTask;
using ZalroRo.Common.Utility;
using ZalroRo.DeviceControls;
using ZalroRo.DeviceCommunication;
using ZalroRo.Service;
using ZalroRo.Application.Xml;
using ZalroRo.DeviceValue;


namespace ZalroRo.Service.Oscilloscope.Implementation
{
    using DeviceConnection = ZalroRo.DeviceControls.DeviceConnection;

    /// <summary>
    /// オシロスコープ制御を行うクラスです。
    /// </summary>
    public class OscilloscopeTask : TaskBase, IOscilloscope
    {
        /// <summary>
        /// ログイベントID
        /// </summary>
        private const int LOG_EVENT_ID = 102010102;

        /// <summary>
        /// 現在設定されているコマンド
        /// </summary>
        private OscilloscopeCommands command_;

        /// <summary>
        /// オシロスコープ測定条件
        /// </summary>
        private MeasurementCondition condition_;

        /// <summary>
        /// 取得データを保存するキュー
        /// </summary>
        private MeasurementDataQueueOsc recievedDataQueue_;

        /// <summary>
        /// 取得データを保存するIOものキュー
        /// </summary>
        private MeasurementIODataQueueOsc recievedIODataQueue_;

        /// <summary>
        /// オシロデータ受信結果
        /// </summary>
        private OscilloRecieveResult recieveResult_ = new OscilloRecieveResult(1);

        /// <summary>
        /// データ受信イベント引数
        /// </summary>
        private DataRecievedEventArgs dataRecievedEventArgs_ = new DataRecievedEventArgs();

        /// <summary>
        /// <see cref="OscilloscopeTask"/>クラスのインスタンスを初期化します。
        /// </summary>
        /// <param name="quietInterval">静止時間隔(タスクを行うとき)</param>
        /// <param name="rushInterval">ビジー時間隔(タスクを行っていないとき)</param>
        /// <param name="condition">オシロスコープ測定条件</param>
        public OscilloscopeTask(int quietInterval, int rushInterval, MeasurementCondition condition)
            : base(quietInterval, rushInterval)
        {
            // The condition is read on every run: CH4bit picks plain or IO receiving, and the
            // infinity settings size the queues.
            this.condition_ = condition;
        }

        #region IOscilloscope メンバ

        /// <summary>
        /// 測定データのリストを取得します。
        /// </summary>
        /// <value>測定データのリスト</value>
        public List<MeasurementData> MeasuredDataList
        {
            // Builds a new list from the queue created by the latest StartMeasuring; a restart
            // replaces the queue, so samples from an earlier run are not reachable here.
            get { return this.recievedDataQueue_.ToList(); }
        }

        /// <summary>
        /// 測定IOデータのリストを取得します。
        /// </summary>
        /// <value>測定IOデータのリスト</value>
        public List<MeasurementIOData> MeasuredIODataList
        {
            get { return this.recievedIODataQueue_.ToList(); }
        }

        /// <summary>
        /// ユニットのステータス情報MEMORY
        /// </summary>
        public MemoryRange UnitMemory { get; set; }

        /// <summary>
        /// デバイスサポート情報MEMORY
        /// </summary>
        public MemoryRange DeviceSupportMemory { get; set; }

        /// <summary>
        /// 警報＆警告サポート情報MEMORY
        /// </summary>
        public MemoryRange AlarmSupportMemory { get; set; }

        /// <summary>
        /// エンコーダサポート情報MEMORY
        /// </summary>
        public MemoryRange EncoderSupportMemory { get; set; }

        /// <summary>
        /// モータサポート情報MEMORY
        /// </summary>
        public MemoryRange MotorSupportMemory { get; set; }

        /// <summary>
        /// デバイス状態情報MEMORYリスト
        /// </summary>
        public List<MemoryRange> DeviceStatusMemoryList { get; set; }

        /// <summary>
        /// 警報＆警告状態情報MEMORYリスト
        /// </summary>
        public List<MemoryRange> AlarmStatusMemoryList { get; set; }

        /// <summary>
        /// エンコーダ状態情報MEMORYリスト
        /// </summary>
        public List<MemoryRange> EncoderStatusMemoryList { get; set; }

        /// <summary>
        /// モータ状態情報MEMORYリスト
        /// </summary>
        public List<MemoryRange> MotorStatusMemoryList { get; set; }

        /// <summary>
        /// 停止時のデータ
        /// </summary>
        public OscilloStoppedData StoppedData { get; private set; }

        /// <summary>
        /// データが受信されたときに発生します。
        /// </summary>
        public event DataRecievedEventHandler DataRecieved;


        /// <summary>
        /// IOデータも含めて、オシロのデータを受信したときに発生します。
        /// </summary>
        public event DataRecievedEventHandler IODataRecieved;

        /// <summary>
        /// オシロスコープの例外が発生したときに発生します。
        /// </summary>
        public event OscilloErrorEventHandler OscilloError;
        #endregion

        #region TaskBase 抽象メソッド

        /// <summary>
        /// タスクが実行されたときに呼ばれます。
        /// </summary>
        /// <param name="deviceConnection">デバイスコネクション</param>
        /// <returns>次の実行までのインターバル[ms]</returns>
        public override int OnTaskExecute(DeviceConnection deviceConnection)
        {
            // Read through the same SyncExecute guard that SetCommand uses, so the switch sees a
            // value written by another caller as a whole.
            OscilloscopeCommands command = this.GetCommand();
            switch (command)
            {
                case OscilloscopeCommands.StartMeasuring:
                    {
                        // CH4bit of -1 means no IO bit, which selects function 0 (CH1-CH4); any
                        // other value selects 1. For example, CH4bit 3 gives select 1, and later
                        // runs receive with IO index 3.
                        int select = 1;
                        if (condition_.CH4bit == -1)
                        {
                            select = 0;
                        }
                        StartMeasuring(deviceConnection, select);
                        // Falls through to return 0 as the interval; the command is now
                        // RecieveOscilloData, so the next run receives.
                        break;
                    }
                case OscilloscopeCommands.RecieveOscilloData:
                    return this.RecieveOscilloData(deviceConnection, condition_.CH4bit);
            }
            // StopMeasuring and any other command do no work here and return 0.
            return 0;
        }

        #endregion

        #region TaskBase 仮想メソッド

        /// <summary>
        /// タスクが停止するときに呼ばれます。
        /// </summary>
        /// <param name="connection">デバイスコネクション</param>
        /// <param name="isForceStop">強制停止かどうか</param>
        protected override void OnTaskStopped(DeviceConnection connection, bool isForceStop)
        {
            // 測定停止要求
            Logger.Debug(LOG_EVENT_ID, "Task Stop/Stop Measuring");
            // Acquisition is stopped before any memory is read, so the values below are taken
            // after the stop request.
            connection.StopMeasuringOscillo();

            // The unit range is read without a null check, and RecieveData dereferences the range,
            // so UnitMemory must be set before the task stops.
            OscilloStoppedData stoppedData = new OscilloStoppedData();

            // ユニットの状態情報取得
            stoppedData.UnitValue = RecieveData(connection, this.UnitMemory);

            // サポートデータ受信
            if (DeviceSupportMemory != null)
            {
                // Each support range is optional; when it is null, the matching flag keeps
                // whatever OscilloStoppedData sets by default.
                stoppedData.DeviceSupportFlag = RecieveData(connection, DeviceSupportMemory);
            }

            if (AlarmSupportMemory != null)
            {
                stoppedData.AlarmSupportFlag = RecieveData(connection, AlarmSupportMemory);
            }

            if (EncoderSupportMemory != null)
            {
                stoppedData.EncoderSupportFlag = RecieveData(connection, EncoderSupportMemory);
            }

            if (MotorSupportMemory != null)
            {
                stoppedData.MotorSupportFlag = RecieveData(connection, MotorSupportMemory);
            }

            //デバイスの状態情報取得
            stoppedData.DeviceStatusList = RecieveDataList(connection, DeviceStatusMemoryList);
            // The four status lists are iterated directly, so none may be null; an empty list
            // gives an empty result list.
            stoppedData.AlarmWarningStatusList = RecieveDataList(connection, AlarmStatusMemoryList);
            stoppedData.EncoderStatusList = RecieveDataList(connection, EncoderStatusMemoryList);
            stoppedData.MotorStatusList = RecieveDataList(connection, MotorStatusMemoryList);

            // The snapshot is published only after every read succeeds; if a read throws,
            // StoppedData keeps its previous value.
            this.StoppedData = stoppedData;
        }

        /// <summary>
        /// タスクが現在の処理を中断して、一時停止を行おうとしているときに呼ばれます。
        /// </summary>
        /// <returns>停止中断の場合は<c>true</c>;それ以外は<c>false</c></returns>
        protected override bool OnTaskPausing()
        {
            // Always reports false, so this task never interrupts a pause.
            return false;
        }
        #endregion

        #region イベントを発生するメソッド

        /// <summary>
        /// データが受信されたことを知らせるイベントを発生します。
        /// </summary>
        /// <param name="e">データ受信イベント引数</param>
        protected virtual void FireDataRecievedEvent(DataRecievedEventArgs e)
        {
            // Skipped when there are no subscribers; the same pattern guards the other two events.
            if (this.DataRecieved != null)
            {
                this.DataRecieved(this, e);
            }
        }


        /// <summary>
        /// IOデータも含めて、データが受信されたことを知らせるイベントを発生します。
        /// </summary>
        /// <param name="e">データ受信イベント引数</param>
        protected virtual void FireIODataRecievedEvent(DataRecievedEventArgs e)
        {
            if (this.IODataRecieved != null)
            {
                this.IODataRecieved(this, e);
            }
        }

        /// <summary>
        /// オシロスコープのエラーが発生したことを知らせるイベントを発生します。
        /// </summary>
        /// <param name="e">オシロエラー引数</param>
        protected virtual void FireOscilloErrorEvent(OscilloErrorEventArgs e)
        {
            if (this.OscilloError != null)
            {
                this.OscilloError(this, e);
            }
        }
        #endregion

        /// <summary>
        /// オシロデータ受信処理に切り替えます。
        /// </summary>
        private void SwitchCommandToRecieveOscilloData()
        {
            // Called at the end of StartMeasuring so that the following runs go to
            // RecieveOscilloData.
            this.SetCommand(OscilloscopeCommands.RecieveOscilloData);
        }

        /// <summary>
        /// オシロスコープ停止処理に切り替えます。
        /// </summary>
        private void SwitchCommandToStopMeasuring()
        {
            this.SetCommand(OscilloscopeCommands.StopMeasuring);
        }

        /// <summary>
        /// コマンドを設定します。
        /// </summary>
        /// <param name="command">オシロスコープ測定コマンド</param>
        private void SetCommand(OscilloscopeCommands command)
        {

            // Written under SyncExecute, paired with the read in GetCommand.
            SyncExecute(() =>
            {
                this.command_ = command;
            });
        }

        /// <summary>
        /// コマンドを取得します。
        /// </summary>
        /// <returns>オシロスコープ測定コマンド</returns>
        private OscilloscopeCommands GetCommand()
        {
            return SyncExecute(() => this.command_);
        }

        /// <summary>
        /// オシロスコープの測定開始を行います。
        /// </summary>
        /// <param name="deviceConnection">デバイスコネクション</param>
        /// <param name="select">ファンクション指定　0002h:なし 0001h:CH1-CH4(2MS以上) 0000h:CH1-CH4</param>
        private void StartMeasuring(DeviceConnection deviceConnection, int select = 0)
        {
            OutputLog(LogLevels.Debug, 1030601, "Task Execute/Start Measuring");
            // For example, a storable size of 1000 gives a capacity of 1001.
            int capacity = condition_.CalculateInfinityStorableSize() + 1; // ダミーデータをとるため１つ多く格納する
            // Both queues are replaced on every start, so data from a previous measurement is
            // dropped, and both get the same capacity and infinity mode.
            this.recievedDataQueue_ = new MeasurementDataQueueOsc(capacity, condition_.IsInfinityMeasuring);
            this.recievedIODataQueue_ = new MeasurementIODataQueueOsc(capacity, condition_.IsInfinityMeasuring);

            // The queues exist before acquisition starts, so the first receive always has
            // somewhere to store samples.
            deviceConnection.StartMeasuringOscillo(condition_, select);

            SwitchCommandToRecieveOscilloData();
        }

        /// <summary>
        /// オシロスコープから測定データを受信します。
        /// </summary>
        /// <param name="deviceConnection">デバイスコネクション</param>
        /// <param name="index">測定データのIOの位置</param>
        private int RecieveOscilloData(DeviceConnection deviceConnection, int index)
        {
            OutputLog(LogLevels.Debug, 1030601, "Task Execute/Recieve OscilloData");
            try
            {
                // An index of -1 means no IO bit is configured; any other value asks the device to
                // include IO data at that position.
                if (index == -1)
                {
                    // recieveResult_ is one instance reused across calls; each receive refills it,
                    // so its lists are valid only until the next run.
                    deviceConnection.ReceiveOscilloData(recieveResult_);
                }
                else
                {
                    deviceConnection.ReceiveOscilloDataAddIO(recieveResult_, index);
                }
            }
            catch (OscilloException ex)
            {
                // データ受信時の異常なオシロ処理
                this.FireOscilloErrorEvent(new OscilloErrorEventArgs(ex));
                // Returns -1 instead of an interval, the same value used when a subscriber
                // requests a stop.
                return -1;
            }

            // 受信結果が空の場合は次のデータ受信周期待ち
            if (recieveResult_.IsBufferEmpty)
            {
                // When nothing arrived, the next interval comes from the condition and depends on
                // whether a redraw is possible.
                return this.condition_.GetWaitInterval(recieveResult_.CanRedraw);
            }

            // 測定データをコンテナに格納するのと同時にイベント発生
            OscilloData[] oscilloDataList = recieveResult_.OscilloDataList;
            OscilloIOData[] oscilloIODataList = recieveResult_.OscilloIODataList;
            // The loop runs over the data list and indexes the IO list with the same i, so the IO
            // list must be at least as long.
            int count = oscilloDataList.Length;
            for (int i = 0; i < count; i++)
            {
                MeasurementData measurementData = this.recievedDataQueue_.Enqueue(oscilloDataList[i]);
                MeasurementIOData measurementIOData = this.recievedIODataQueue_.Enqueue(oscilloIODataList[i]);

                // One argument instance is reused for both events and every sample; CopyFrom
                // refills it before each event is raised.
                this.dataRecievedEventArgs_.CopyFrom(measurementIOData);
                this.FireIODataRecievedEvent(this.dataRecievedEventArgs_);

                this.dataRecievedEventArgs_.CopyFrom(measurementData);
                this.FireDataRecievedEvent(this.dataRecievedEventArgs_);
                // Stop is checked only after the data event. For example, with a batch of 5 and a
                // stop set at i = 2, samples 0 to 2 stay enqueued, and samples 3 and 4 are neither
                // enqueued nor reported.
                if (this.dataRecievedEventArgs_.Stop)
                {
                    return -1;
                }
            }

            // The whole batch was stored, so 0 is returned as the interval for an immediate next
            // receive.
            return 0;
        }


        /// <summary>
        /// デバイスから複数データを読み込みます
        /// </summary>
        /// <param name="connection">デバイスコネクション</param>
        /// <param name="memoryList">メモリリスト</param>
        /// <returns>読み込んだデバイス値のリスト</returns>
        private static List<int> RecieveDataList(DeviceConnection connection, List<MemoryRange> memoryList)
        {
            // Results keep the order of memoryList, one value per range.
            List<int> dataList = new List<int>();
            foreach (var memory in memoryList)
            {
                int data = RecieveData(connection, memory);
                dataList.Add(data);
            }
            return dataList;
        }

        /// <summary>
        /// デバイスからデータを読み込みます
        /// </summary>
        /// <param name="connection">デバイスコネクション</param>
        /// <param name="memory">メモリオブジェクト</param>
        /// <returns>読み込んだデバイス値</returns>
        private static int RecieveData(DeviceConnection connection, MemoryRange memory)
        {
            // Data types other than Word and Long are not read and yield 0.
            int data = 0;
            // Only the range's initial address is read; the rest of the range is not used here.
            string address = memory.InitialAddress.Address;
            switch (memory.DataType)
            {
                case DeviceValueTypes.Word:
                    // ワードデバイス
                    data = connection.ReadWordData(address);
                    break;
                case DeviceValueTypes.Long:
                    // ロングデバイス
                    data = connection.ReadLongData(address);
                    break;
                default:
                    break;
            }
            return data;

        }
    }
}
