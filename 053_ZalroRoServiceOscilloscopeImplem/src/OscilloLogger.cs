/*
 * Logs live samples to files on a background task. Start subscribes to the device task's events:
 * sample and IO callbacks queue data under a shared lock and signal one event, while stop, task
 * error and connection error callbacks signal another. The logging loop writes queued samples
 * through the writer until a stop is signaled. It then drains what remains, puts device status
 * into the footer and disposes the writer. A continuation then reports any captured error and
 * removes every subscription.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using ZalroRo.DeviceControlTask;
using ZalroRo.Service.IOData.Oscilloscope;
using ZalroRo.Service;

namespace ZalroRo.Service.Oscilloscope.Implementation
{
	public class OscilloLogger : IOscilloLogger
	{
		private const int LOG_EVENT_ID = 103030102;

		public event LoggingErrorEventHandler LoggingError;

		string filePath_ = string.Empty;

		IOscilloscope oscTask_;
		/// <summary>
		/// Written by the logging task when it fails, and read by the continuation that reports the
		/// error.
		/// </summary>
		Exception threadError_;
		MeasurementDataQueue loggingDataQueue_;

		MeasurementIODataQueue loggingIODataQueue_;

		Task loggingThread_;

		/// <summary>
		/// Guards both queues between the device callbacks and the logging loop.
		/// </summary>
		object lockObject_ = new object();
		/// <summary>
		/// Once set by stop, task error or connection error, this event stays set; nothing resets
		/// it.
		/// </summary>
		ManualResetEvent stopRequest_ = new ManualResetEvent(false);
		/// <summary>
		/// Set on each queued sample, and reset by the loop after it drains the queues.
		/// </summary>
		ManualResetEvent recievedRequest_ = new ManualResetEvent(false);
		OscilloscopeData oscData_ = null;
		double storageTimePerFile_ = 0;
		IStatusProvider statusProvider_ = null;
		/// <summary>
		/// Captured when the task stops; it stays null unless the TaskStopped sender is an
		/// IOscilloscope, leaving the footer without status data.
		/// </summary>
		OscilloStoppedData stoppedData_ = null;

		public OscilloLogger()
		{
		}

		/// <summary>
		/// オシロデータのロギング開始要求
		/// </summary>
		public void Start( IOscilloscope osc, LoggingOscilloData loggingOscData )
		{
			oscTask_ = osc;
			oscData_ = loggingOscData.OscData;
			storageTimePerFile_ = loggingOscData.StorageTimePerFile;
			statusProvider_ = loggingOscData.StatusProvider;
			// Both queues get the same size.
			loggingDataQueue_ = new MeasurementDataQueue( loggingOscData.LoggingDataQueueSize, true );
            loggingIODataQueue_ = new MeasurementIODataQueue( loggingOscData.LoggingDataQueueSize, true );
			filePath_ = loggingOscData.FilePath;
			//コールバック登録
			osc.DataRecieved += new DataRecievedEventHandler( OnDataRecieved );
            osc.IODataRecieved += new DataRecievedEventHandler( OnIODataRecieved );
			osc.TaskStopped += new ZalroRo.DeviceControlTask.TaskStoppedEventHandler( OnMeasuringStopped );
			osc.OscilloError += new OscilloErrorEventHandler( OnMeasuringError );
			osc.ConnectionError += new ConnectionErrorEventHandler( OnConnectionError );
            // The continuation runs after RunLogging however it ends. loggingThread_ holds the
            // continuation, so waiting on it also covers error reporting and unsubscribing.
            loggingThread_ = Task.Factory.StartNew( RunLogging
                                                ).ContinueWith( ( act ) =>
                                                {
                                                    LoggingEnd();
                                                } );
			
		}

		/// <summary>
		/// オシロデータのロギング完了待ち
		/// ロギング終了（CloseFile処理まで行った次点で、処理完とする）
		/// </summary>
		public void WaitForStop()
		{
			// A local copy is taken because LoggingEnd clears the field from the continuation.
			var thread = loggingThread_;
			if (thread != null)
			{
				thread.Wait();
			}
			loggingThread_ = null;
		}

		/// <summary>
		/// サンプリングデータ受信コールバック
		/// </summary>
		void OnDataRecieved( object sender, DataRecievedEventArgs e )
		{
			// Only the enqueue is locked; setting the event needs no lock.
			lock (lockObject_) loggingDataQueue_.Enqueue( e.RecievedData );
			recievedRequest_.Set();
		}

        void OnIODataRecieved( object sender, DataRecievedEventArgs e )
        {
            lock (lockObject_) loggingIODataQueue_.Enqueue( e.RecievedIOData );
            recievedRequest_.Set();
        }

		/// <summary>
		/// タスク停止コールバック
		/// </summary>
		void OnMeasuringStopped( object sender, ZalroRo.DeviceControlTask.TaskStoppedEventArgs e )
		{
			var taskBase = sender as IOscilloscope;
			if (taskBase != null)
			{
				// Status data is taken at stop time, before the loop adds it to the footer.
				stoppedData_ = taskBase.StoppedData;
			}
			stopRequest_.Set();
		}



		/// <summary>
		/// 通信エラー通知コールバック
		/// </summary>
		void OnConnectionError( object sender, ConnectionErrorEventArgs e )
		{
			// Connection errors raised for any other task are ignored.
			if (e.Task != oscTask_)
			{
				return;	//設定変更など制御から発生した通信エラーを無視
			}
			stopRequest_.Set();
		}

		/// <summary>
		/// タスクエラー通知コールバック
		/// </summary>
		void OnMeasuringError( object sender, OscilloErrorEventArgs e )
		{
			stopRequest_.Set();
		}

		/// <summary>
		/// ロギングエラーイベントの発行
		/// </summary>
		void FireLoggingErrorEvent( LoggingErrorEventArgs e )
		{
			if (LoggingError != null)
			{
				// Handlers run on the continuation's thread, not on the caller's.
				LoggingError(this, e);
			}
		}

		/// <summary>
		/// データのコピー
		/// </summary>
		void CopyData( MeasurementData from, MeasurementData to )
		{
			to.CopyChannelDataListFrom( from );
		}

		/// <summary>
		/// ログ処理ループ
		/// </summary>
		void RunLogging()
		{

			// A path like logs\run.xml gives directory logs, prefix run and extension .xml, so
			// files become logs\run_0001.xml and onward.
			string dirPath = System.IO.Path.GetDirectoryName( filePath_ );
			string filePrefix = System.IO.Path.GetFileNameWithoutExtension( filePath_ );
			string fileExt = System.IO.Path.GetExtension( filePath_ );

			try
			{
				using (var recorder = new MeasurementDataWriter( oscData_, dirPath, filePrefix, fileExt, storageTimePerFile_ ))
				{
					WaitHandle[] waitHandles = new WaitHandle[]
                    {
						stopRequest_,
						recievedRequest_
					};
					// Runs once: the break after the final drain leaves it.
					while (true)
					{
						do
						{
                            // A sample is written only when both queues hold data; the task
                            // raises the IO event before the main event for every sample, so the
                            // IO queue is fed in the main-only case too.
                            while (0 < loggingDataQueue_.DataCount && 0 < loggingIODataQueue_.DataCount)
                            {
                                // Dequeue recycles the slot, so the producer waits until the sample is written.
                                lock (lockObject_)
                                if ( oscData_.IOChannels == null )
                                {
                                    recorder.WriteData( loggingDataQueue_.Dequeue().ChannelDataList );
                                }
                                else
                                {
                                    recorder.WriteData( loggingDataQueue_.Dequeue().ChannelDataList,
                                                        loggingIODataQueue_.Dequeue().ChannelDataList );
                                }
                            }
                            //キューが空になるまでログ処理する。
                            recievedRequest_.Reset();
							//要求を待機する
                        } while (WaitHandle.WaitAny( waitHandles ) != 0);		//必ずどちらかの要求は発生している
                        // WaitAny returns the lowest index among signaled handles, so a stop wins
                        // over pending data and the do loop repeats only on index 1. This drain
                        // writes samples still queued after the stop.
                        while (0 < loggingDataQueue_.DataCount && 0 < loggingIODataQueue_.DataCount)
                        {
                            lock (lockObject_)
                            if (oscData_.IOChannels == null)
                            {
                                recorder.WriteData( loggingDataQueue_.Dequeue().ChannelDataList );
                            }
                            else
                            {
                                recorder.WriteData( loggingDataQueue_.Dequeue().ChannelDataList,
                                                    loggingIODataQueue_.Dequeue().ChannelDataList );
                            }
                        }
                        // Runs before the writer is disposed, so the footer written at close
                        // carries the status.
                        AddStatusInfo(recorder);        //ラッチ＆ステータス情報をフッターに書き込んで終了
						break;
                    }
                }
			}
			catch (Exception e)
			{
				// Any failure, including one from the writer's constructor or from file access, is
				// kept instead of faulting the task.
				threadError_ = e;
			}
		}

		private void AddStatusInfo(MeasurementDataWriter recorder)
		{
			if (stoppedData_ != null)
			{
				int unitValue = stoppedData_.UnitValue;
				// Each status list is rebuilt from the stop data; the unit value goes to the
				// device, encoder and motor builders but not to the alarm one.
				oscData_.DeviceStatusList = statusProvider_.CreateDeviceStatus(unitValue, stoppedData_.DeviceSupportFlag, stoppedData_.DeviceStatusList);
				oscData_.AlarmWarningStatusList = statusProvider_.CreateAlarmWarningStatus(stoppedData_.AlarmSupportFlag, stoppedData_.AlarmWarningStatusList);
				oscData_.EncoderStatusList = statusProvider_.CreateEncoderStatus(unitValue, stoppedData_.EncoderSupportFlag, stoppedData_.EncoderStatusList);
				oscData_.MotorStatusList = statusProvider_.CreateMotorStatus(unitValue, stoppedData_.MotorSupportFlag, stoppedData_.MotorStatusList);
			}
			// Runs even without stop data, rebuilding the footer from the unchanged settings.
			recorder.UpdateFooter(oscData_);
		}

		private void LoggingEnd()
		{
			if (threadError_ != null)
			{
				// Every captured exception is wrapped with the log file access message key,
				// whatever its type.
				LoggingErrorEventArgs le = new LoggingErrorEventArgs( new ServiceException( threadError_, "oscLogFileAccessError" ) );
				FireLoggingErrorEvent( le );
			}
			//コールバック登録解除
			oscTask_.DataRecieved -= new DataRecievedEventHandler( OnDataRecieved );
            oscTask_.IODataRecieved -= new DataRecievedEventHandler( OnIODataRecieved );
			oscTask_.TaskStopped -= new ZalroRo.DeviceControlTask.TaskStoppedEventHandler( OnMeasuringStopped );
			oscTask_.OscilloError -= new OscilloErrorEventHandler( OnMeasuringError );
			oscTask_.ConnectionError -= new ConnectionErrorEventHandler( OnConnectionError );

			// Cleared here so that WaitForStop finds no running logger.
			loggingThread_ = null;
		}
	}
}
