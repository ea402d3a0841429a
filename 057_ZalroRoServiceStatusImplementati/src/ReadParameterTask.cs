/*
 * Reads a unit-number range and a list of target ranges and ends itself once enough values have
 * arrived. The constructor sets the ranges, the divided intervals and the handlers as the monitor
 * task does, and it sets the target count to the number of ranges plus one. Each receive adds its
 * whole block size to a running count, and `OnTaskExecute` returns -1 once that count reaches the
 * target. Each block raises at most one event, carrying `addressList` and `statusList` filled with
 * fresh address objects. A long block that meets the unit address stops at it and raises no event.
 */
using System.Collections.Generic;
using ZalroRo.DeviceControlTask;
using ZalroRo.DeviceControls;
using ZalroRo.DeviceValue;
using DcsAddress = ZalroRo.DeviceValue.DeviceAddress;

namespace ZalroRo.Service.Status.Implementation
{
    using DeviceConnection = ZalroRo.DeviceControls.DeviceConnection;

    /// <summary>
    /// 在荘パラメーター読み込みタスク
    /// </summary>
	public class ReadParameterTask : SequentialTask, IReadParameterTask
    {
        /// <summary>
        /// Once a long value comes from this address, the long handler records the unit number and
        /// stops processing the rest of that block.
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
        /// 在荘のパラメーター合計数
        /// </summary>
        private int totalParameterNum;
        /// <summary>
        /// すでに受信した
        /// </summary>
        private int recievedParameterNum;

        /// <summary>
		/// 生成子です。
		/// </summary>
		/// <param name="quietInterval"></param>
		/// <param name="rushInterval"></param>
		/// <param name="bulkDataCount"></param>
		/// <param name="unitMemory">Unit_No.のアドレス</param>
		/// <param name="receiveTargetList"></param>
        public ReadParameterTask(int quietInterval, int rushInterval, int bulkDataCount, MemoryRange unitMemory, List<MemoryRange> receiveTargetList)
            : base(quietInterval, rushInterval, bulkDataCount)
        {
            // The target list is added before the unit range is placed at index 0, so the unit
            // range comes first.
            base.AddMemoryRange(receiveTargetList);
            // Unit_No.は最初に読み込む
            InsertMemoryRange(0, unitMemory);

            // This includes the unit range. For example, two targets give three ranges, and a
            // quiet interval of 900 becomes 300.
            double dataTypeCount = base.MemoryRangeCount;
            // 要求間隔は
            quietInterval_ = (int)System.Math.Round(quietInterval_ / dataTypeCount);
            rushInterval_ = (int)System.Math.Round(rushInterval_ / dataTypeCount);


            base.WordValueRecieved += new WordValueRecievedEventHandler(OnWordValueRecieved);
            base.LongValueRecieved += new LongValueRecievedEventHandler(OnLongValueRecieved);

            // This counts ranges plus one, while `recievedParameterNum` counts received values.
            // With two targets the total is 3, so three one-value receives, or a single block of
            // three values, would reach it.
            totalParameterNum = receiveTargetList.Count + 1;
        }

        #region IReadParameterTask メンバ

        public event LongStatusRecievedEventHandler LongStatusRecieved;
        public event WordStatusRecievedEventHandler WordStatusRecieved;
        #endregion


        #region ITask メンバ

        /// <summary>
        /// The base execution always runs first, and its result is only replaced when the count is
        /// already complete.
        /// </summary>
        public override int OnTaskExecute(DeviceConnection deviceConnection)
        {
            int ret = base.OnTaskExecute(deviceConnection);

            // The count compared here is the one that the handlers updated during earlier
            // receives.
            if (recievedParameterNum >= totalParameterNum)
            {
                //アドレスが全部読み取ったら
                ret = -1;
            }

            return ret;
        }

        #endregion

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

        #region ITask メンバ
        /// <summary>
        /// Wordステータスデータ受信イベントハンドラです。
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnWordValueRecieved(object sender, WordValueRecievedEventArgs e)
        {
            OutputLog(LogLevels.All, 1030601, "Task Execute/Recieve Status/Word RecievedCount={0}", e.RecievedCount);

            // 最初のアドレス
            DcsAddress address = e.InitialAddress;

            // Both lists are cleared on each receive, so each event carries only the current
            // block. The argument object itself is shared across events.
            wordRecievedEventArgs_.addressList.Clear();
            wordRecievedEventArgs_.statusList.Clear();
            // The whole block is counted up front, before the values are looked at.
            recievedParameterNum += e.RecievedCount;

            // データ受信数分ループ
            for (int i = 0; i < e.RecievedCount; i++)
            {
                int wordValue = e.Values[i];
                OutputLog(LogLevels.All, 1030601, "Recieve/DeiceAddress={0},Value={1}", address.Address, wordValue);

                wordRecievedEventArgs_.Address = address;
                // `Status` takes the value cast to short, while `statusList` takes it as an int.
                wordRecievedEventArgs_.Status = (short)wordValue;

                //アドレスのインスタンスが使いまわしているので、
                //ディープコピーのために転送
                DcsAddress tmpAddress = new DcsAddress(address.Address.ToString());
                // The list gets a new address built from the address string, while the `Address`
                // property above is the object being advanced.
                wordRecievedEventArgs_.addressList.Add(tmpAddress);
                wordRecievedEventArgs_.statusList.Add(wordValue);

                // アドレスを進める
                address.ToNext(DeviceValueTypes.Word);
            }
            // Fires once per block after the loop. A block with `RecievedCount` 0 still raises an
            // event with empty lists.
            FireWordStatusRecievedEvent(wordRecievedEventArgs_);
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

            longRecievedEventArgs_.addressList.Clear();
            longRecievedEventArgs_.statusList.Clear();
            // Values from the unit range are counted here too, which the +1 in the total accounts
            // for.
            recievedParameterNum += e.RecievedCount;

            // データ受信数分ループ
            for (int i = 0; i < e.RecievedCount; i++)
            {
                int value = e.Values[i];

                // ユニットNO.か？
                if (ADDRESS_UNIT.Equals(address))
                {
                    OutputLog(LogLevels.All, 1030601, "Unit/DeiceAddress={0},Value={1}", address.Address, value);
                    // The unit number is shared with the word arguments for their later events.
                    longRecievedEventArgs_.Unit = value;
                    wordRecievedEventArgs_.Unit = value;
                    // `break` leaves the loop without calling `ToNext`, so values after the unit
                    // address in this block are not listed. The address also stays equal to
                    // `ADDRESS_UNIT` for the check after the loop.
                    break;
                }

                OutputLog(LogLevels.All, 1030601, "Recieve/DeiceAddress={0},Value={1}", address.Address, value);
                // `Address` ends up as the shared address object, and the per-value history lives
                // only in `addressList` and `statusList`.
                longRecievedEventArgs_.Address = address;
                longRecievedEventArgs_.Status = value;

                //アドレスのインスタンスが使いまわしているので、
                //ディープコピーのために転送
                DcsAddress tmpAddress = new DcsAddress(address.Address.ToString());
                longRecievedEventArgs_.addressList.Add(tmpAddress);
                longRecievedEventArgs_.statusList.Add(value);

                // アドレスを進める
                address.ToNext(DeviceValueTypes.Long);
            }
            // This tests the address as left after the loop. After the `break` it is still the
            // unit address, so a block that reached the unit raises no long event.
            if (!ADDRESS_UNIT.Equals(address))
            {
                FireLongStatusRecievedEvent(longRecievedEventArgs_);
            }

        }
        #endregion ITask メンバ
    }
}
