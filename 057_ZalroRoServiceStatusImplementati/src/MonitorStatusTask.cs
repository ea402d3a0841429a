/*
 * Polls a list of memory ranges plus a unit-number range and turns the base task's raw word and
 * long receive events into one status event per received value. The constructor appends the
 * targets, puts the unit range at index 0, divides both request intervals by the range count and
 * hooks the two handlers to the base events. A long value read from `D0946` is not raised as an
 * event: it is stored as `Unit` in both event-argument objects, so later events carry it. Each
 * event reuses one argument object per type, so every handler sees the same instance each time.
 */
using DcsAddress = ZalroRo.DeviceValue.DeviceAddress;
using System.Collections.Generic;
using ZalroRo.DeviceControls;
using ZalroRo.DeviceValue;
using ZalroRo.DeviceControlTask;

namespace ZalroRo.Service.Status.Implementation
{
	/// <summary>
	/// モニタリングステータスタスククラスです。
	/// </summary>
	public class MonitorStatusTask : SequentialTask, IMonitorStatus
	{
        /// <summary>
        /// Each received long address is compared with this address to pick out the unit number.
        /// </summary>
        private static readonly DcsAddress ADDRESS_UNIT = new DcsAddress("D0946");

        /// <summary>
        /// WordStatusRecievedイベント引数データです。
        /// </summary>
        private WordStatusRecievedEventArgs wordRecievedEventArgs_ = new WordStatusRecievedEventArgs();

        /// <summary>
        /// LongStatusRecievedイベント引数データです。
        /// </summary>
        private LongStatusRecievedEventArgs longRecievedEventArgs_ = new LongStatusRecievedEventArgs();

		/// <summary>
		/// 生成子です。
		/// </summary>
		/// <param name="quietInterval"></param>
		/// <param name="rushInterval"></param>
		/// <param name="bulkDataCount"></param>
		/// <param name="unitMemory">Unit_No.のアドレス</param>
		/// <param name="monitoringTargetList"></param>
		public MonitorStatusTask(int quietInterval, int rushInterval, int bulkDataCount,MemoryRange unitMemory, List<MemoryRange> monitoringTargetList)
			: base(quietInterval, rushInterval, bulkDataCount)
		{
			// The targets are appended first, so inserting the unit range at index 0 afterwards
			// places it ahead of all of them.
			AddMemoryRange(monitoringTargetList);
			// Unit_No.は最初に読み込む
			InsertMemoryRange(0, unitMemory);

			// The count includes the unit range. Dividing in double avoids integer truncation
			// before rounding: a quiet interval of 1000 with two targets plus the unit gives 1000
			// / 3 = 333.33, which rounds to 333.
			double dataTypeCount = MemoryRangeCount;
			// 要求間隔は
			quietInterval_ = (int)System.Math.Round(quietInterval_ / dataTypeCount);
			rushInterval_ = (int)System.Math.Round(rushInterval_ / dataTypeCount);

			// Both handlers run inside the base class's receive events, so status events are
			// raised synchronously from them.
			this.WordValueRecieved += new WordValueRecievedEventHandler(OnWordValueRecieved);
			this.LongValueRecieved += new LongValueRecievedEventHandler(OnLongValueRecieved);
		}

		/// <summary>
		/// BitStatusRecievedイベントを起こします。
		/// </summary>
		/// <param name="e"></param>
		protected void FireBitStatusRecievedEvent(BitStatusRecievedEventArgs e)
		{
			// With no subscribers the event is skipped rather than invoked on null.
			if (BitStatusRecieved != null)
			{
				BitStatusRecieved(this, e);
			}
		}

        /// <summary>
        /// WordStatusRecievedイベントを起こします。
        /// </summary>
        /// <param name="e"></param>
        protected void FireWordStatusRecievedEvent(WordStatusRecievedEventArgs e)
        {
            if (WordStatusRecieved != null)
            {
                WordStatusRecieved(this, e);
            }
        }

        /// <summary>
        /// LongStatusRecievedイベントを起こします。
        /// </summary>
        /// <param name="e"></param>
        protected void FireLongStatusRecievedEvent(LongStatusRecievedEventArgs e)
        {
            if (LongStatusRecieved != null)
            {
                LongStatusRecieved(this, e);
            }
        }

        #region IMonitorStatus メンバ
		/// <summary>
		/// ビットステータスデータを受信した時のイベントです。
		/// </summary>
		public event BitStatusRecievedEventHandler BitStatusRecieved;

        /// <summary>
        /// ワードステータスデータを受信した時のイベントです。
        /// </summary>
        public event WordStatusRecievedEventHandler WordStatusRecieved;

        /// <summary>
        /// ロングステータスデータを受信した時のイベントです。
        /// </summary>
        public event LongStatusRecievedEventHandler LongStatusRecieved;
		#endregion IMonitorStatus メンバ

		#region ITask メンバ
		/// <summary>
		/// Wordステータスデータ受信イベントハンドラです。
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void OnWordValueRecieved(object sender, WordValueRecievedEventArgs e)
		{
			// Word values are never compared with `D0946`, so every word value raises an event.
			OutputLog(LogLevels.All, 1030601, "Task Execute/Recieve Status/Word RecievedCount={0}", e.RecievedCount);

			// 最初のアドレス
			DcsAddress address = e.InitialAddress;

			// データ受信数分ループ
			for (int i = 0; i < e.RecievedCount; i++)
			{
				OutputLog(LogLevels.All, 1030601, "Recieve/DeiceAddress={0},Value={1}", address.Address, e.Values[i]);

                // `Address` is set to the same object on which `ToNext` is called at the end of
                // this iteration.
                wordRecievedEventArgs_.Address = address;
                wordRecievedEventArgs_.Status = e.Values[i];
                FireWordStatusRecievedEvent(wordRecievedEventArgs_);

				// アドレスを進める
				address.ToNext(DeviceValueTypes.Word);
            }
		}

		/// <summary>
		/// Longステータスデータ受信イベントハンドラです。
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void OnLongValueRecieved(object sender, LongValueRecievedEventArgs e)
		{
			OutputLog(LogLevels.All, 1030601, "Task Execute/Recieve Status/Long RecievedCount={0}", e.RecievedCount);

			// 最初のアドレス
			DcsAddress address = e.InitialAddress;

			// データ受信数分ループ
			for (int i = 0; i < e.RecievedCount; i++)
			{
				// `Values` is read only up to `RecievedCount`, stepping one long address per
				// index.
				int value = e.Values[i];

				// ユニットNO.か？
				if (ADDRESS_UNIT.Equals(address))
				{
					// The unit value is written into the word arguments too, so later word events
					// report the unit last read here.
					OutputLog(LogLevels.All, 1030601, "Unit/DeiceAddress={0},Value={1}", address.Address, value);
                    wordRecievedEventArgs_.Unit = value;
					longRecievedEventArgs_.Unit = value;
				}
				else
				{
					OutputLog(LogLevels.All, 1030601, "Recieve/DeiceAddress={0},Value={1}", address.Address, value);
                    longRecievedEventArgs_.Address = address;
                    longRecievedEventArgs_.Status = value;

					// One event is raised for each non-unit value, always with the same argument
					// instance whose fields are overwritten.
					FireLongStatusRecievedEvent(longRecievedEventArgs_);
				}
				// アドレスを進める
				address.ToNext(DeviceValueTypes.Long);
			}
		}
        #endregion ITask メンバ
    }
}
