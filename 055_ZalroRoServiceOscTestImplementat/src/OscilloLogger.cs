/*
 * Records live oscilloscope samples to numbered XML files on a background task. Start subscribes
 * to the oscilloscope's events and launches RunLogging. OnDataRecieved queues each sample under
 * lockObject_ and signals recievedRequest_, and the stop, connection-error and measurement-error
 * handlers set stopRequest_. RunLogging drains the queue into a MeasurementDataWriter until a stop
 * arrives, writes what is left, and puts the status from the stop data into the final footer.
 * LoggingEnd then reports any caught exception through LoggingError and unsubscribes; WaitForStop
 * blocks until that has happened.
 */
using System;
using System.Threading;
using System.IO;
using ZalroRo.DeviceControlTask;
using ZalroRo.Service;
using ZalroRo.Service.OscTest;
using ZalroRo.Service.IOData;
using ZalroRo.Service.IOData.OscTest;
using System.Threading.Tasks;


namespace ZalroRo.Service.OscTest.Implementation
{
    /// <summary>オシログラフ記録サービス</summary>
    public class OscilloLogger : IOscilloLogger
    {
        /// <summary>ログのイベントID</summary>
        private const int LOG_EVENT_ID = 103030102;

        /// <summary>オシロタスク</summary>
        private IOscilloscope oscTask_;
        /// <summary>ロギング処理スレッド</summary>
        private Task loggingThread_;

        /// <summary>ロギング処理で発生したエラー情報</summary>
        private Exception threadError_;
        /// <summary>計測データキュー</summary>
        private MeasurementDataQueue loggingDataQueue_;
        /// <summary>オブジェクトロック用</summary>
        private object lockObject_ = new object();
        /// <summary>定周期エラー検知イベント</summary>
        public event LoggingErrorEventHandler LoggingError;

        /// <summary>計測終了要求イベント</summary>
        private ManualResetEvent stopRequest_ = new ManualResetEvent(false);
        /// <summary>計測値受信要求フラグ</summary>
        private ManualResetEvent recievedRequest_ = new ManualResetEvent(false);

        /// <summary>オシロデータ</summary>
        private OscTestData oscData_;
        /// <summary>ファイルパス</summary>
        private string filePath_ = string.Empty;
        /// <summary>保存時1ファイルあたりの保存時間</summary>
        private double storageTimePerFile_;
        /// <summary>ステータス情報</summary>
        private ZalroRo.Service.IStatusProvider statusProvider_;
        /// <summary>計測停止データ</summary>
        private OscilloStoppedData stoppedData_;

        /// <summary>コンストラクタ</summary>
        public OscilloLogger()
        {
        }

        /// <summary>オシロ計測データの記録を開始する</summary>
        /// <param name="osc">オシロタスク情報</param>
        /// <param name="loggingOscData">オシロ記録情報</param>
        public void Start(IOscilloscope osc, LoggingOscilloData loggingOscData)
        {
            // オシロ計測タスクの情報を記録
            oscTask_ = osc;
            oscData_ = loggingOscData.OscData;
            storageTimePerFile_ = loggingOscData.StorageTimePerFile;
            statusProvider_ = loggingOscData.StatusProvider;

            // ログ用のキューを確保
            loggingDataQueue_ = new MeasurementDataQueue(loggingOscData.LoggingDataQueueSize, true);
            filePath_ = loggingOscData.FilePath;

            // イベント登録
            osc.DataRecieved += new DataRecievedEventHandler(this.OnDataRecieved);
            // The queue already exists when the handlers are attached, so a sample that arrives at
            // once can be queued.
            osc.TaskStopped += new TaskStoppedEventHandler(this.OnMeasuringStopped);
            osc.OscilloError += new OscilloErrorEventHandler(OnMeasuringError);
            osc.ConnectionError += new ConnectionErrorEventHandler(OnConnectionError);

            // Samples that arrive before RunLogging starts stay queued for its first drain.
            // ContinueWith runs LoggingEnd however RunLogging ends, and loggingThread_ holds the
            // continuation, so waiting on it covers both steps.
            loggingThread_ = Task.Factory.StartNew(RunLogging).ContinueWith(act =>
            {
                LoggingEnd();
            });
        }

        /// <summary>
        /// 記録処理の終了を待つ
        /// </summary>
        public void WaitForStop()
        {
            // Copied to a local because LoggingEnd clears the field from another thread. Once Wait
            // returns, LoggingEnd has finished.
            var thread = loggingThread_;
            if (null != thread)
            {
                // スレッドが終わるまで待つ
                thread.Wait();
            }
            //後片付け
            loggingThread_ = null;
        }

        /// <summary>計測データが受信された際の処理</summary>
        /// <param name="sender">イベント送信タスク</param>
        /// <param name="e">計測データをキューに追加する</param>
        private void OnDataRecieved(object sender, DataRecievedEventArgs e)
        {
            // Enqueue takes the same lock as the dequeue in RunLogging. The signal is set after
            // the sample is queued, so a woken logger finds it.
            lock (lockObject_) loggingDataQueue_.Enqueue(e.RecievedData);
            recievedRequest_.Set();
        }

        /// <summary>オシロデータ送受信タスクが終了した際の実行</summary>
        /// <param name="sender">イベント送信タスク</param>
        /// <param name="e">終了理由</param>
        private void OnMeasuringStopped(object sender, TaskStoppedEventArgs e)
        {
            // 停止理由を受け取る
            IOscilloscope task = sender as IOscilloscope;
            if (null != task)
            {
                // Stop data is kept only when the sender is an IOscilloscope; AddStatusInfo reads
                // it after the loop ends.
                stoppedData_ = task.StoppedData;
            }
            stopRequest_.Set();
        }

        /// <summary>計測値送受信スレッドで接続エラーが発生した場合に呼ばれるイベント</summary>
        /// <param name="sender">イベント送信タスク</param>
        /// <param name="e">終了理由</param>
        private void OnConnectionError(object sender, ConnectionErrorEventArgs e)
        {
            // 収集対象処理でなかったらここでおしまいOUT
            if (e.Task != oscTask_)
            {
                // Connection errors from other tasks are ignored. Measurement errors, below, stop
                // logging whatever the sender.
                return;
            }
            stopRequest_.Set();
        }

        /// <summary>計測値送受信スレッドでエラーが発生した場合に呼ばれるイベント</summary>
        /// <param name="sender">イベント送信タスク</param>
        /// <param name="e">計測値送受信スレッドで発生したエラー</param>
        private void OnMeasuringError(object sender, OscilloErrorEventArgs e)
        {
            stopRequest_.Set();
        }

        /// <summary>エラーイベント発生させるくん</summary>
        /// <param name="e">イベント情報</param>
        private void FireLoggingErrorEvent(LoggingErrorEventArgs e)
        {
            if (LoggingError != null)
            {
                // The handler runs synchronously on the thread of the logging continuation.
                LoggingError(this, e);
            }
        }

        /// <summary>受信したデータを蓄積する。</summary>
        private void CopyData(MeasurementData from, MeasurementData to)
        {
            to.CopyChannelDataListFrom(from);
        }

        /// <summary>受信した計測データをファイルに記録する</summary>
        private void RunLogging()
        {
            // ファイル操作クラスの初期化
            var dirPath = Path.GetDirectoryName(filePath_);
            // Example: "data/osc.xml" gives directory "data", prefix "osc" and extension ".xml",
            // so the files are written as osc_0001.xml, osc_0002.xml and so on.
            var filePrefix = Path.GetFileNameWithoutExtension(filePath_);
            var fileExt = Path.GetExtension(filePath_);
            try
            {
                using (MeasurementDataWriter measurementDataWriter = new MeasurementDataWriter(oscData_, dirPath, filePrefix, fileExt, storageTimePerFile_))
                {
                     // WaitAny returns the lowest index among signalled handles, so with
                     // stopRequest_ at index 0 a stop wins when both are set and ends the loop.
                     var waitHandles = new WaitHandle[] { this.stopRequest_, recievedRequest_ };
                     //データ記録処理
                     do
                     {
                         while (0 < loggingDataQueue_.DataCount)
                         // Dequeue recycles the slot, so the producer waits until the sample is written.
                         lock (lockObject_)
                         {
                             var data = loggingDataQueue_.Dequeue();
                             // ファイル保存処理
                             measurementDataWriter.WriteData(data.ChannelDataList);
                         }
                         // A sample queued between the drain and this Reset is not lost: it stays
                         // queued and is written at the next wake-up or in the final drain.
                         recievedRequest_.Reset();
                     } while (WaitHandle.WaitAny(waitHandles) != 0);
                     // 計測終了要求を受けたら、残りのデータを書き込んで終わる
                     while (0 < loggingDataQueue_.DataCount)
                     lock (lockObject_)
                     {
                         // After the stop, the remaining samples go into the current file, rolling
                         // over to new files if the duration is reached.
                         var data = loggingDataQueue_.Dequeue();
                         // ファイル保存処理
                         measurementDataWriter.WriteData(data.ChannelDataList);
                     }
                     // Runs while the writer is still open, so the footer that Dispose writes into
                     // the last file carries the updated status.
                     AddStatusInfo(measurementDataWriter);
                }
            }
            catch (Exception e)
            {
                // Any exception, including one from the writer, ends logging here and is reported
                // later by LoggingEnd; files already closed stay on disk.
                threadError_ = e;
            }
        }

        /// <summary>
        /// 機器状態の埋め込みを行う
        /// </summary>
        /// <param name="recorder">レコーダ</param>
        private void AddStatusInfo(MeasurementDataWriter recorder)
        {
            // Without stop data, only the footer is refreshed from the unchanged oscData_.
            if (null != stoppedData_)
            {
                // 機器状態を埋め込む
                int unitValue = stoppedData_.UnitValue;
                // unitValue is used for the device, encoder and motor lists; the alarm list is
                // built without it.
                oscData_.DeviceStatusList = statusProvider_.CreateDeviceStatus(unitValue
                                                                              , stoppedData_.DeviceSupportFlag
                                                                              , stoppedData_.DeviceStatusList);
                // アラーム/ワーニング状態を埋め込む
                oscData_.AlarmWarningStatusList = statusProvider_.CreateAlarmWarningStatus(
                                                                               stoppedData_.AlarmSupportFlag
                                                                             , stoppedData_.AlarmWarningStatusList);
                // エンコーダ状態を埋め込む
                oscData_.EncoderStatusList = statusProvider_.CreateEncoderStatus(unitValue
                                                                               , stoppedData_.EncoderSupportFlag
                                                                               , stoppedData_.EncoderStatusList);
                // モータ状態を埋め込む
                oscData_.MotorStatusList = statusProvider_.CreateMotorStatus( unitValue
                                                                            , stoppedData_.MotorSupportFlag
                                                                            , stoppedData_.MotorStatusList);
            }

            // オシロ情報を更新する
            recorder.UpdateFooter(oscData_);
        }

        /// <summary>収集の終了をするくん</summary>
        private void LoggingEnd()
        {
            // 収集処理でエラーが発生していたらイベント発生させて終わる
            if (null != this.threadError_)
            {
                // The original exception is wrapped under the log-file access message key before
                // it is raised.
                var errorEvent = new LoggingErrorEventArgs(
                    new ServiceException(threadError_, "oscLogFileAccessError"));
                FireLoggingErrorEvent(errorEvent);
            }

            // 全部のイベントの登録を解除
            oscTask_.DataRecieved -= new DataRecievedEventHandler(this.OnDataRecieved);
            oscTask_.TaskStopped -= new TaskStoppedEventHandler(this.OnMeasuringStopped);
            oscTask_.OscilloError -= new OscilloErrorEventHandler(OnMeasuringError);
            oscTask_.ConnectionError -= new ConnectionErrorEventHandler(OnConnectionError);
            loggingThread_ = null;
        }
    }
}
