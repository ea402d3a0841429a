/*
 * Runs an oscilloscope measurement as a device-control task. Each execution reads the current
 * command under the base class's sync lock. The first pass starts measuring and switches the
 * command to receiving, and later passes poll samples into bounded queues and raise one event per
 * sample. When the task stops, it stops measuring on the device and reads the configured memory
 * ranges into a snapshot exposed as StoppedData. The collected samples can also be aggregated per
 * channel over an index range, or written to an oscilloscope or CSV file that describes the
 * measurement condition.
 */
using ZalroRo.DeviceCommunication;
using ZalroRo.DeviceControls;
using ZalroRo.DeviceValue;
using ZalroRo.Service.OscTest;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;

namespace ZalroRo.Service.OscTest.Implementation
{
    using DeviceConnection = ZalroRo.DeviceControls.DeviceConnection;

    /// <summary>
    /// オシロースコープ用動作タスク
    /// オシロスコープの通信制御動作を行います。
    /// 呼び出し側はタスクの実行(Run)、中断(Cancel)以外の通信制御は本クラスのメソッドを使用してください。
    /// </summary>
    public class OscilloscopeTask : ZalroRo.DeviceControlTask.TaskBase, IOscilloscope, IOscTestscope
    {
        /// <summary>
        /// Event id used only by the direct Logger call in OnTaskStopped; the OutputLog calls pass
        /// their own id.
        /// </summary>
        private const int LOG_EVENT_ID = 102010102;
        /// <summary>
        /// Read and written only through GetCommand and SetCommand, which wrap access in
        /// SyncExecute, so a switch made during one execution is seen whole by the next.
        /// </summary>
        private OscilloscopeCommands command_;
        /// <summary>
        /// Held from construction without copying; it sizes the queues, picks the idle wait time
        /// and describes the channels written to files.
        /// </summary>
        private MeasurementCondition condition_;
        /// <summary>
        /// 受信データキュー 本値はサイズの上限に達した場合、古いデータから廃棄されます。
        /// サイズ上限のみ変更します。
        /// </summary>
        private MeasurementDataQueueOsc recievedDataQueue_;
        /// <summary>
        /// 受信IOデータキュー 本値はサイズの上限に達した場合、古いデータから廃棄されます。
        /// サイズ上限のみ変更します。
        /// </summary>
        private MeasurementIODataQueueOsc recievedIODataQueue_;
        /// <summary>
        /// One result object is reused by every receive pass, so its lists and flags describe only
        /// the most recent ReceiveOscilloDataAddIO call.
        /// </summary>
        private ZalroRo.DeviceCommunication.OscilloRecieveResult recieveResult_ = new OscilloRecieveResult(1);
        /// <summary>
        /// One args instance is shared by every DataRecieved and IODataRecieved event and
        /// overwritten by CopyFrom per sample, so handlers must copy anything they keep; its Stop
        /// flag is checked after each pass.
        /// </summary>
        private DataRecievedEventArgs dataRecievedEventArgs_ = new DataRecievedEventArgs();

        /// <summary>
        /// 発生データの受信イベント
        /// </summary>
        public event DataRecievedEventHandler DataRecieved = null;

        /// <summary>
        /// 発生データの受信イベント
        /// </summary>
        public event DataRecievedEventHandler IODataRecieved = null;

        /// <summary>
        /// オシロ異常タスクを通知するイベント
        /// </summary>
        public event OscilloErrorEventHandler OscilloError = null;

        /// <summary>
        /// 測定情報リスト
        /// インスタンス生成時にMeasurementDataQueueOscのインスタンスをコピーして返却します。
        /// 高負荷になるので、必要な時以外は呼び出さないで下さい。
        /// </summary>
        public List<MeasurementData> MeasuredDataList { get { return (this.recievedDataQueue_ != null) ? recievedDataQueue_.ToList() : null; } }

        /// <summary>
        /// 測定IO情報リスト
        /// インスタンス生成時にMeasurementIODataQueueOscのインスタンスをコピーして返却します。
        /// 高負荷になるので、必要な時以外は呼び出さないで下さい。
        /// </summary>
        public List<MeasurementIOData> MeasuredIODataList { get { return (this.recievedIODataQueue_ != null) ? recievedIODataQueue_.ToList() : null; } }

        #region 停止時デバイス情報

        /// <summary>
        /// 装置状態確認用メモリ情報（ペアデータ）
        /// </summary>
        public ZalroRo.DeviceValue.MemoryRange UnitMemory { get; set; }

        /// <summary>
        /// 詳細対応可否確認用メモリ情報（ペアデータ）
        /// </summary>
        public ZalroRo.DeviceValue.MemoryRange DeviceSupportMemory { get; set; }

        /// <summary>
        /// アラーム・ワーニング詳細対応可否確認用メモリ情報（ペアデータ）
        /// </summary>
        public ZalroRo.DeviceValue.MemoryRange AlarmSupportMemory { get; set; }

        /// <summary>
        /// エンコーダ状態詳細対応可否確認用メモリ情報（ペアデータ）
        /// </summary>
        public ZalroRo.DeviceValue.MemoryRange EncoderSupportMemory { get; set; }

        /// <summary>
        /// モーター管理用状態確認用メモリ情報（ペアデータ）
        /// </summary>
        public ZalroRo.DeviceValue.MemoryRange MotorSupportMemory { get; set; }

        /// <summary>
        /// 装置状態確認用メモリ情報（リストデータ）
        /// </summary>
        public List<ZalroRo.DeviceValue.MemoryRange> DeviceStatusMemoryList { get; set; }

        /// <summary>
        /// アラーム・ワーニング詳細メモリ情報（リストデータ）
        /// </summary>
        public List<ZalroRo.DeviceValue.MemoryRange> AlarmStatusMemoryList { get; set; }

        /// <summary>
        /// エンコーダ状態詳細メモリ情報（リストデータ）
        /// </summary>
        public List<ZalroRo.DeviceValue.MemoryRange> EncoderStatusMemoryList { get; set; }

        /// <summary>
        /// モーター管理状態詳細メモリ情報（リストデータ）
        /// </summary>
        public List<ZalroRo.DeviceValue.MemoryRange> MotorStatusMemoryList { get; set; }

        /// <summary>
        /// 停止直後データ
        /// </summary>
        public OscilloStoppedData StoppedData { get; private set; }

        // 状態・ワーニング・通知の確認用メモリ情報（ペアデータ・リストデータ）
        // Read at stop like the others; a caller that sets no list for them has nothing read.
        public ZalroRo.DeviceValue.MemoryRange StatusSupportMemory { get; set; }
        public ZalroRo.DeviceValue.MemoryRange WarningSupportMemory { get; set; }
        public ZalroRo.DeviceValue.MemoryRange NotificationSupportMemory { get; set; }
        /// <summary>
        /// These three lists start empty, so the stop-time reads return empty lists when no ranges
        /// are set; the four older lists have no initializer and must be assigned before the task
        /// stops, since RecieveDataList enumerates them.
        /// </summary>
        public List<ZalroRo.DeviceValue.MemoryRange> StatusInfoMemoryList { get; set; } = new List<ZalroRo.DeviceValue.MemoryRange>();
        public List<ZalroRo.DeviceValue.MemoryRange> WarningStatusMemoryList { get; set; } = new List<ZalroRo.DeviceValue.MemoryRange>();
        public List<ZalroRo.DeviceValue.MemoryRange> NotificationStatusMemoryList { get; set; } = new List<ZalroRo.DeviceValue.MemoryRange>();

        #endregion 停止時デバイス情報

        /// <summary>
        /// Intervals go to the base task; the queues are not created until StartMeasuring runs, so
        /// MeasuredDataList and MeasuredIODataList return null before that.
        /// </summary>
        public OscilloscopeTask(int quietInterval, int rushInterval, MeasurementCondition condition)
            : base(quietInterval, rushInterval)
        {
            this.condition_ = condition;
        }

        /// <summary>
        /// コマンドに対する各処理の実行
        /// </summary>
        /// <param name="deviceConnection"></param>
        /// <returns>ウェイト時間</returns>
        public override int OnTaskExecute(DeviceConnection deviceConnection)
        {
            // The command is read once per execution; StartMeasuring returns 0 after switching the
            // command, receiving returns its own wait or -1, and any other command, StopMeasuring
            // included, falls through to 0.
            switch (this.GetCommand())
            {
                case OscilloscopeCommands.StartMeasuring:
                    this.StartMeasuring(deviceConnection);
                    break;
                case OscilloscopeCommands.RecieveOscilloData:
                    return this.RecieveOscilloData(deviceConnection);
            }

            return 0;
        }

        /// <summary>
        /// タスクが停止された時の処理
        /// </summary>
        /// <param name="connection">ターゲット接続情報</param>
        /// <param name="isForceStop">強制停止かどうか</param>
        protected override void OnTaskStopped(DeviceConnection connection, bool isForceStop)
        {
            // The device is told to stop measuring before any memory is read, so the snapshot
            // reflects the stopped state.
            ZalroRo.Common.Log.Logger.Debug(OscilloscopeTask.LOG_EVENT_ID, "Task Stop/Stop Measuring");
            connection.StopMeasuringOscillo();

            // UnitMemory is read without a null check, unlike the optional support ranges below,
            // so it must be set before the task stops.
            OscilloStoppedData data = new OscilloStoppedData();

            // 状態情報受付用場所の取得
            data.UnitValue = RecieveData(connection, UnitMemory);
            // Each optional range that is null is skipped, leaving its field in the snapshot at
            // whatever OscilloStoppedData starts with.
            if(DeviceSupportMemory != null)
            {
                data.DeviceSupportFlag = RecieveData(connection, DeviceSupportMemory);
            }
            if (AlarmSupportMemory != null)
            {
                data.AlarmSupportFlag = RecieveData(connection, AlarmSupportMemory);
            }
            if (EncoderSupportMemory != null)
            { 
                data.EncoderSupportFlag = RecieveData(connection, EncoderSupportMemory);
            }

            if(MotorSupportMemory != null)
            {
                data.MotorSupportFlag = RecieveData(connection, MotorSupportMemory);
            }
            if (StatusSupportMemory != null)
            {
                data.StatusSupportFlag = RecieveData(connection, StatusSupportMemory);
            }
            if (WarningSupportMemory != null)
            {
                data.WarningSupportFlag = RecieveData(connection, WarningSupportMemory);
            }
            if (NotificationSupportMemory != null)
            {
                data.NotificationSupportFlag = RecieveData(connection, NotificationSupportMemory);
            }

            // Each list yields one int per range in the same order; an empty list yields an empty
            // list.
            data.DeviceStatusList = RecieveDataList(connection, DeviceStatusMemoryList);
            data.AlarmWarningStatusList = RecieveDataList(connection, AlarmStatusMemoryList);
            data.EncoderStatusList = RecieveDataList(connection, EncoderStatusMemoryList);
            data.MotorStatusList = RecieveDataList(connection, MotorStatusMemoryList);
            data.StatusInfoList = RecieveDataList(connection, StatusInfoMemoryList);
            data.WarningStatusList = RecieveDataList(connection, WarningStatusMemoryList);
            data.NotificationStatusList = RecieveDataList(connection, NotificationStatusMemoryList);

            // The snapshot is published only after every read succeeds; if a read throws,
            // StoppedData keeps its previous value.
            StoppedData = data;
        }

        /// <summary>
        /// コマンド発行によるタスクの一時停止が有効かどうかを返却する
        /// </summary>
        /// <returns>無効</returns>
        protected override bool OnTaskPausing()
        {
            return false;
        }

        /// <summary>
        /// 発生データ受信イベント発行
        /// </summary>
        /// <param name="e"></param>
        protected virtual void FireDataRecievedEvent(DataRecievedEventArgs e)
        {
            if (this.DataRecieved != null)
            {
                this.DataRecieved(this, e);
            }
        }

        /// <summary>
        /// 発生データ受信イベント発行
        /// </summary>
        /// <param name="e"></param>
        protected virtual void FireIODataRecievedEvent(DataRecievedEventArgs e)
        {
            if (this.IODataRecieved != null)
            {
                this.IODataRecieved(this, e);
            }
        }

        #region オシロスコープエラー
        /// <summary>
        /// オシロ異常通知用
        /// </summary>
        /// <param name="e"></param>
        protected virtual void FireOscilloErrorEvent(OscilloErrorEventArgs e)
        {
            if (this.OscilloError != null)
            {
                this.OscilloError(this, e);
            }
        }
        #endregion

        /// <summary>
        /// コマンドを「オシロデータの受信」に切り替える
        /// </summary>
        private void SwitchCommandToRecieveOscilloData()
        {
            this.SetCommand(OscilloscopeCommands.RecieveOscilloData);
        }

        /// <summary>
        /// コマンドを「測定停止」に切り替える
        /// </summary>
        private void SwitchCommandToStopMeasuring()
        {
            this.SetCommand(OscilloscopeCommands.StopMeasuring);
        }

        /// <summary>
        /// コマンドの設定
        /// </summary>
        /// <param name="command"></param>
        private void SetCommand(OscilloscopeCommands command)
        {
            // Uses the same SyncExecute guard as GetCommand, so a command change cannot interleave
            // with the read in OnTaskExecute.
            this.SyncExecute(() =>
                {
                    this.command_ = command;
                }
                );
        }

        /// <summary>
        /// コマンドを取得する（取得したタイミングの値）
        /// </summary>
        /// <returns></returns>
        private OscilloscopeCommands GetCommand()
        {
            return this.SyncExecute<OscilloscopeCommands>(
                () =>
                {
                    return this.command_;
                }
                );
        }

        /// <summary>
        /// オシロスコープの測定開始
        /// </summary>
        /// <param name="deviceConnection"></param>
        private void StartMeasuring(DeviceConnection deviceConnection)
        {
            // Runs once per start: it replaces both queues, discarding samples from any earlier
            // run, starts device measurement with the condition, and then switches the command so
            // later executions receive data.
            OutputLog(ZalroRo.DeviceControlTask.LogLevels.Debug, 1030601, "Task Execute/Start Measuring");

            // オシロ受信用のキュー用意
            int arraySize = this.condition_.CalculateInfinityStorableSize() + 1;
            // Capacity is the condition's storable size plus one; for example, a storable size of
            // 1000 gives queues of 1001 entries before the oldest are dropped. Data and IO queues
            // share this size.
            this.recievedDataQueue_ = new MeasurementDataQueueOsc(arraySize, this.condition_.IsInfinityMeasuring);
            this.recievedIODataQueue_ = new MeasurementIODataQueueOsc(arraySize, this.condition_.IsInfinityMeasuring);

            // オシロ測定開始
            deviceConnection.StartMeasuringOscillo(this.condition_, 2);

            // 受信処理にコマンド切り替え
            this.SwitchCommandToRecieveOscilloData();
        }

        /// <summary>
        /// オシロスコープのデータ受信
        /// </summary>
        /// <param name="deviceConnection"></param>
        /// <returns></returns>
        private int RecieveOscilloData(DeviceConnection deviceConnection)
        {
            // One polling pass: it fills the shared result, then either returns the idle wait or
            // stores every received sample and notifies listeners.
            OutputLog(ZalroRo.DeviceControlTask.LogLevels.Debug, 1030601, "Task Execute/Recieve OscilloData");

            try
            {
                // Only OscilloException is handled here; it is reported through OscilloError and
                // ends the pass with -1, while other exceptions propagate to the caller.
                deviceConnection.ReceiveOscilloDataAddIO(this.recieveResult_, 1);
            }
            catch (OscilloException exc)
            {
                this.FireOscilloErrorEvent(new OscilloErrorEventArgs(exc));
                return -1;
            }

            // With nothing received, the condition chooses the wait from CanRedraw, and no events
            // fire.
            if (this.recieveResult_.IsBufferEmpty)
            {
                return this.condition_.GetWaitInterval(this.recieveResult_.CanRedraw);
            }

            // 受信データをキューに保存し、イベントを発火
            foreach (OscilloData data in this.recieveResult_.OscilloDataList)
            {
                // Enqueue returns the stored entry, which is copied into the shared args so
                // listeners see the queued form of the sample.
                var addeedData = this.recievedDataQueue_.Enqueue(data);

                dataRecievedEventArgs_.CopyFrom(addeedData);
                this.FireDataRecievedEvent(dataRecievedEventArgs_);
            }
            // 受信データをキューに保存し、イベントを発火
            foreach (OscilloIOData data in this.recieveResult_.OscilloIODataList)
            {
                var addeedData = this.recievedIODataQueue_.Enqueue(data);

                dataRecievedEventArgs_.CopyFrom(addeedData);
                this.FireIODataRecievedEvent(dataRecievedEventArgs_);
            }

            // A listener can set Stop on the shared args; the flag is read only after both loops,
            // so every sample of this pass is still stored and announced before -1 is returned.
            if (dataRecievedEventArgs_.Stop)
            {
                return -1;
            }

            return 0;
        }

        /// <summary>
        /// オシロ停止後の情報取得
        /// </summary>
        /// <param name="connection"></param>
        /// <param name="memoryList"></param>
        /// <returns></returns>
        private static List<int> RecieveDataList(DeviceConnection connection, List<MemoryRange> memoryList)
        {
            List<int> list = new List<int>();
            // Ranges are read one at a time in list order; a null list throws here.
            foreach (MemoryRange memory in memoryList)
            {
                int statusFlag = RecieveData(connection, memory);
                list.Add(statusFlag);
            }

            return list;
        }

        /// <summary>
        /// Only Word and Long are read. Any other data type returns 0, which cannot be told
        /// apart from a flag that was really 0.
        /// </summary>
        private static int RecieveData(DeviceConnection connection, MemoryRange memory)
        {
            // Only the range's initial address is read. The data type picks a 16-bit or 32-bit
            // read, and the result is returned as an int.
            int statusFlag = 0;
            string firstAddress = memory.InitialAddress.Address;
            switch (memory.DataType)
            {
                case DeviceValueTypes.Word:
                    statusFlag = connection.ReadWordData(firstAddress);
                    break;
                case DeviceValueTypes.Long:
                    statusFlag = connection.ReadLongData(firstAddress);
                    break;
            }

            return statusFlag;
        }

        #region 計測データの集計・保存

        /// <summary>
        /// 時間範囲内の各チャンネルの最大値を返す
        /// </summary>
        public MeasurementData GetMaxMeasurementData(int fromTimeIndex, int toTimeIndex)
        {
            // Max and min share Aggregate and differ only in the pick function applied channel by
            // channel.
            return Aggregate(fromTimeIndex, toTimeIndex, (a, b) => System.Math.Max(a, b));
        }

        /// <summary>
        /// 時間範囲内の各チャンネルの最小値を返す
        /// </summary>
        public MeasurementData GetMinMeasurementData(int fromTimeIndex, int toTimeIndex)
        {
            return Aggregate(fromTimeIndex, toTimeIndex, (a, b) => System.Math.Min(a, b));
        }

        /// <summary>
        /// 時間範囲内の各チャンネルの最大値と最小値の差を返す
        /// </summary>
        public MeasurementData GetDiffMeasurementData(int fromTimeIndex, int toTimeIndex)
        {
            // Each call takes its own copy of the queue, and min is only used when max is
            // non-null; both are null when measuring has not started or the range holds no sample.
            var max = GetMaxMeasurementData(fromTimeIndex, toTimeIndex);
            var min = GetMinMeasurementData(fromTimeIndex, toTimeIndex);
            if (max == null)
            {
                return null;
            }
            for (int ch = 0; ch < max.ChannelDataList.Length; ch++)
            {
                // The difference is cast back to short and wraps past 32767; for example, 30000 -
                // (-30000) = 60000 becomes -5536. The result reuses the fresh max object.
                max.ChannelDataList[ch] = (short)(max.ChannelDataList[ch] - min.ChannelDataList[ch]);
            }
            return max;
        }

        /// <summary>
        /// Combines the samples from fromTimeIndex to toTimeIndex, both included, channel by
        /// channel. Null before measuring starts or when the range holds no sample.
        /// </summary>
        private MeasurementData Aggregate(int fromTimeIndex, int toTimeIndex, System.Func<short, short, short> pick)
        {
            // Copies the whole queue, so later aggregation works on a fixed snapshot even while
            // new samples arrive.
            var list = MeasuredDataList;
            if (list == null)
            {
                return null;
            }
            MeasurementData result = null;
            // The start is clamped to 0 and the end to the list length; for example, from -5 to 2
            // over 10 samples uses indices 0 to 2, and from 8 to 20 uses 8 and 9. If from exceeds
            // to or the list length, the result is null.
            for (int i = System.Math.Max(fromTimeIndex, 0); i <= toTimeIndex && i < list.Count; i++)
            {
                if (result == null)
                {
                    // The first sample in range seeds the result, so pick only compares real
                    // values; the channel count comes from this sample.
                    result = new MeasurementData();
                    result.CopyChannelDataListFrom(list[i]);
                    continue;
                }
                for (int ch = 0; ch < result.ChannelDataList.Length; ch++)
                {
                    result.ChannelDataList[ch] = pick(result.ChannelDataList[ch], list[i].ChannelDataList[ch]);
                }
            }
            return result;
        }

        /// <summary>
        /// 計測データをオシロファイルに保存する
        /// </summary>
        public void WriteOscilloDataFile(string filePath)
        {
            // The file path travels inside the output data, and the writer takes the condition and
            // samples from it.
            new MeasurementDataWriter().WriteOscFile(CreateOutputOscilloData(filePath));
        }

        /// <summary>
        /// 計測データをcsvファイルに保存する（値はデバイス値のまま）
        /// </summary>
        public void WriteCsvFile(string filePath)
        {
            var converters = new List<DeviceValueToCsvValue>();
            // Four converters, each formatting a value with ToString, so the CSV holds raw device
            // values with no scaling.
            for (int ch = 0; ch < 4; ch++)
            {
                converters.Add(value => value.ToString());
            }
            new MeasurementDataWriter().WriteCsvFile(CreateOutputOscilloData(filePath), converters);
        }

        /// <summary>
        /// The file describes what the task knows: the data resolution and the channels of its
        /// measurement condition, with the samples measured so far.
        /// </summary>
        private OutputOscilloData CreateOutputOscilloData(string filePath)
        {
            var channels = new List<ZalroRo.Service.IOData.OscTest.Channel>();
            // Channel numbers are 1-based positions in the condition's list, so index 0 becomes No
            // 1; every channel is marked as having a device type.
            for (int i = 0; i < condition_.ChannelList.Count; i++)
            {
                var channel = condition_.ChannelList[i];
                channels.Add(new ZalroRo.Service.IOData.OscTest.Channel
                {
                    No = i + 1,
                    IsValid = channel.IsValid,
                    HasDeviceType = true,
                    DeviceAddress = channel.DeviceAddress,
                    MaxDeviceValue = channel.MaxValue,
                });
            }
            // The resolution is written into both the condition and the result sections. The
            // sample lists are copies taken at call time and are null before measuring starts.
            return new OutputOscilloData
            {
                FilePath = filePath,
                OscData = new ZalroRo.Service.IOData.OscTest.OscTestData
                {
                    Condition = new ZalroRo.Service.IOData.OscTest.MeasurementCondition { DataResolution = condition_.DataResolution },
                    Channels = channels,
                    MeasurementResult = new ZalroRo.Service.IOData.OscTest.MeasurementResult { DataResolution = condition_.DataResolution },
                },
                MeasurementDataList = MeasuredDataList,
                MeasurementIODataList = MeasuredIODataList,
            };
        }

        #endregion
    }

    /// <summary>
    /// シリアライズのするためのデータを返却する StringWriter
    /// StringWriterは既にUTF8を返却するように設定されているが、
    /// シリアライザの定義時に指定している文字コードを返却するよう修正したもの
    /// </summary>
    public class StringWriterUTF8 : StringWriter
    {
        /// <summary>
        /// UTF8文字コードに対応するEncodingを返却します
        /// </summary>
        public override System.Text.Encoding Encoding
        {
            // StringWriter itself reports UTF-16, so overriding Encoding makes serializers that
            // write through this writer, such as XmlWriter, declare UTF-8 in their output.
            get
            {
                return System.Text.Encoding.UTF8;
            }
        }
    }
}
