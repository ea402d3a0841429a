/*
 * Writes a caller-supplied list of integers into device memory ranges in chunks, one chunk per
 * scheduler call to OnTaskExecute. The constructor collects the target ranges, merging where
 * MemoryRange allows, and divides both intervals by the resulting range count. Values are consumed
 * strictly in order across the ranges through the running counter sendDataCount_. Progress is kept
 * between calls in currentIndex_, remainingDataCount_ and currrentAddress_. Each written chunk
 * goes to OnWordValueSend or OnLongValueSend, which record any value written at ADDRESS_UNIT and
 * raise a status event carrying the cumulative count.
 */
using ZalroRo.DeviceControls;
using ZalroRo.DeviceControlTask;
using ZalroRo.DeviceValue;
using System;
using System.Collections.Generic;


namespace ZalroRo.Service.Parameter.Implementation
{
    using DeviceConnection = ZalroRo.DeviceControls.DeviceConnection;

    /// <summary>
    /// ユニットパラメータ送信タスク
    /// </summary>
    public class SendParameterTask : TaskBase, ISendParameterTask
    {
        #region フィールド
        /// <summary>単語値の一括送信時の一時格納用イベント引数クラス</summary>
        private WordValueSendEventArgs bulkwordSendEventArgs_ = new WordValueSendEventArgs(28);
        /// <summary>長語値の一括送信時の一時格納用イベント引数クラス</summary>
        private LongValueSendEventArgs bulklongSendEventArgs_ = new LongValueSendEventArgs(14);

        /// <summary>メモリ範囲リスト</summary>
        private List<MemoryRange> memoryRangeList_ = new List<MemoryRange>();
        /// <summary>送信値リスト</summary>
        private List<int> writeValueList_;

        /// <summary>送信する単語の固定アドレス</summary>
        private static readonly DeviceAddress ADDRESS_UNIT = new DeviceAddress("D0946");

        /// <summary>一括データ数</summary>
        private int bulkDataCount_;
        /// <summary>現在実行中の対象外エリア（MemoryRange)</summary>
        private MemoryRange currentRange_;
        /// <summary>現在実行中のアドレス</summary>
        private DeviceAddress currrentAddress_ = new DeviceAddress();
        /// <summary>現在監視計算中のメモリ範囲のインデックス</summary>
        private int currentIndex_;
        /// <summary>現在監視計算中のメモリ範囲で未検索のデータ数</summary>
        private int remainingDataCount_;

        /// <summary>送信結果通知情報（Word単位）</summary>
        private WordStatusSendEventArgs wordSendEventArgs_ = new WordStatusSendEventArgs();
        /// <summary>送信結果通知情報（Long単位）</summary>
        private LongStatusSendEventArgs longSendEventArgs_ = new LongStatusSendEventArgs();
        /// <summary>対象データ数</summary>
        private int sendDataCount_;
        #endregion

        #region イベント定義
        /// <summary>
        /// The same WordStatusSendEventArgs instance is passed on every raise, so Unit keeps its
        /// last captured value until another chunk covers ADDRESS_UNIT.
        /// </summary>
        public event WordStatusSendEventHandler WordStatusSend;
        public event LongStatusSendEventHandler LongStatusSend;
        #endregion


        #region プロパティ
        /// <summary>
        /// 設定されているメモリ範囲数取得
        /// </summary>
        private int MemoryRangeCount { get { return memoryRangeList_.Count; } }


        #endregion

        #region コンストラクタ
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public SendParameterTask(int quietInterval, int rushInterval, int bulkDataCount, MemoryRange unitMemory, List<MemoryRange> sendTargetList)
            : base(quietInterval, rushInterval)
        {
            // Ranges are added first because the interval division below uses the count after
            // merging, not the length of sendTargetList.
            AddMemoryRange(sendTargetList);

            double rangeCount = MemoryRangeCount;

            bulkDataCount_ = bulkDataCount;
            // Each range gets a share of the configured interval, for example 1000 with 3 ranges
            // gives Math.Round(333.33) = 333.
            quietInterval_ = (int)Math.Round(quietInterval_ / rangeCount);
            rushInterval_ = (int)Math.Round(rushInterval_ / rangeCount);
        }
        #endregion

        #region メソッド
        /// <summary>
        /// With no subscribers the delegate is null and nothing is raised.
        /// </summary>
        protected void FireWordStatusSendEvent(WordStatusSendEventArgs e)
        {
            if (WordStatusSend != null)
            {
                WordStatusSend(this, e);
            }
        }
        protected void FireLongStatusSendEvent(LongStatusSendEventArgs e)
        {
            if (LongStatusSend != null)
            {
                LongStatusSend(this, e);
            }
        }

        /// <summary>Word値送信イベント</summary>
        private void OnWordValueSend(WordValueSendEventArgs e)
        {
            OutputLog(LogLevels.Information, 1030601, "Task Execute/Send Status/Word SendCount={0}", e.SendCount); //IDs:1030601

            // The walk starts at the chunk's first address and advances one Word per value, so
            // index i matches e.Values[i].
            DeviceAddress address = e.InitialAddress;

            for (int i = 0; i < e.SendCount; i++)
            {
                if (ADDRESS_UNIT.Equals(address))
                {
                    OutputLog(LogLevels.Information, 1030601, "Unit/DeiceAddress={0},Value={1}", address.Address, e.Values[i]);  //IDs:1030601
                    wordSendEventArgs_.Unit = e.Values[i];
                }
                address.ToNext(DeviceValueTypes.Word);
            }

            // After the loop, address points just past the last value of the chunk, and the status
            // event is skipped only when that next address is ADDRESS_UNIT.
            if (!ADDRESS_UNIT.Equals(address))
            {
                // sendDataCount_ is the total sent across all ranges so far, not the size of this
                // chunk.
                wordSendEventArgs_.sendStatusNum = sendDataCount_;
                FireWordStatusSendEvent(wordSendEventArgs_);
            }
        }

        /// <summary>Long値送信イベント</summary>
        private void OnLongValueSend(LongValueSendEventArgs e)
        {
            OutputLog(LogLevels.Information, 1030601, "Task Execute/Send Status/Long SendCount={0}", e.SendCount); //IDs:1030601

            // Same walk as the Word case, but each step advances by one Long.
            DeviceAddress address = e.InitialAddress;

            for (int i = 0; i < e.SendCount; i++)
            {
                if (ADDRESS_UNIT.Equals(address))
                {
                    OutputLog(LogLevels.Information, 1030601, "Unit/DeiceAddress={0},Value={1}", address.Address, e.Values[i]);  //IDs:1030601
                    longSendEventArgs_.Unit = e.Values[i];
                }
                address.ToNext(DeviceValueTypes.Long);
            }

            if (!ADDRESS_UNIT.Equals(address))
            {
                longSendEventArgs_.sendStatusNum = sendDataCount_;
                FireLongStatusSendEvent(longSendEventArgs_);
            }
        }



        /// <summary>
        /// メモリ範囲追加
        /// </summary>
        /// <param name="memoryRangeList">メモリ範囲リスト</param>
        public void AddMemoryRange(List<MemoryRange> memoryRangeList)
        {
            foreach (var memoryRange in memoryRangeList)
            {
                AddMemoryRange(memoryRange);
            }
        }

        /// <summary>
        /// メモリ範囲追加
        /// </summary>
        /// <param name="range">追加するメモリ範囲</param>
        public void AddMemoryRange(MemoryRange range)
        {
            foreach (MemoryRange refRange in memoryRangeList_)
            {
                // When MergeRangeChkDeviceType returns true for any existing entry, the new range
                // is not appended separately, and the search stops at the first such match.
                if (MemoryRange.MergeRangeChkDeviceType(range, refRange))
                {
                    return;
                }
            }

            memoryRangeList_.Add(range);
        }
        /// <summary>
        /// Values are read by position, so the list must hold at least as many entries as the total
        /// DataCount of all ranges, and it must be set before the first OnTaskExecute call. The
        /// reference is stored, not copied.
        /// </summary>
        public void SetSendParameter(List<int> valueList)
        {
            writeValueList_ = valueList;
        }
        /// <summary>
        /// データ送信
        /// </summary>
        /// <param name="deviceConnection">送信対象のデバイス</param>
        /// <returns>送信結果：（0:送信継続、-1:全メモリ範囲の送信完了）</returns>
        private int Send(DeviceConnection deviceConnection)
        {
            // A zero remaining count means a new range starts here; this includes the very first
            // call, which loads index 0.
            if (remainingDataCount_ == 0)
            {
                currentRange_ = memoryRangeList_[currentIndex_];
                currrentAddress_.CopyFrom(currentRange_.InitialAddress);
                remainingDataCount_ = currentRange_.DataCount;
            }

            // Chunk size is the smaller of the configured bulk count, the per-type limit and what
            // is left. For example, with bulkDataCount_ 20 and a Word range of 50 values, chunks
            // are 20, 20 and 10.
            int maxBulkDataCount = Math.Min(bulkDataCount_, CalcMaxBulkDataCount(currentRange_.DataType));
            int bulkRequestDataCount = Math.Min(remainingDataCount_, maxBulkDataCount);

            remainingDataCount_ -= bulkRequestDataCount;

            List<int> sendDataList = new List<int>();

            for (int i = 0; i < bulkRequestDataCount; i++)
            {
                // Values are taken from where the previous chunk stopped, continuing across range
                // boundaries.
                sendDataList.Add(writeValueList_[sendDataCount_ + i]);
            }

            sendDataCount_ += bulkRequestDataCount;

            var e = GetSendEventArgs(currentRange_.DataType);

            Send(deviceConnection, currrentAddress_, e, sendDataList);


            // The event args record the chunk's start address before currrentAddress_ is shifted,
            // so the status walk covers exactly the values just written.
            e.CopyFrom(currrentAddress_, bulkRequestDataCount);

            // More data remains in this range, so the next call continues at the shifted address
            // and the range index stays the same.
            if (0 < remainingDataCount_)
            {
                currrentAddress_.Shift(currentRange_.DataType, bulkRequestDataCount);

                if (currentRange_.DataType == DeviceValueTypes.Word)
                {
                    WordValueSendEventArgs wordValueSend = e as WordValueSendEventArgs;
                    OnWordValueSend(wordValueSend);
                }
                else if (currentRange_.DataType == DeviceValueTypes.Long)
                {
                    LongValueSendEventArgs longValueSend = e as LongValueSendEventArgs;
                    OnLongValueSend(longValueSend);
                }
                return 0;
            }


            remainingDataCount_ = 0;

            int retNum = 0;

            // After the last range the index wraps to 0 and -1 reports that one full pass over all
            // ranges is complete.
            if (currentIndex_ < memoryRangeList_.Count - 1)
            {
                currentIndex_++;
            }
            else
            {
                currentIndex_ = 0;
                retNum = -1;
            }

            if (currentRange_.DataType == DeviceValueTypes.Word)
            {
                WordValueSendEventArgs wordValueSend = e as WordValueSendEventArgs;
                OnWordValueSend(wordValueSend);
            }
            else if (currentRange_.DataType == DeviceValueTypes.Long)
            {
                LongValueSendEventArgs longValueSend = e as LongValueSendEventArgs;
                OnLongValueSend(longValueSend);
            }
            return retNum;
        }
        /// <summary>
        /// Copies the chunk into the reusable buffer of the matching args type and writes it with a
        /// single Word or Long write call. For types other than Word and Long, e is null and
        /// nothing is written.
        /// </summary>
        private void Send(DeviceConnection connection, DeviceAddress initialAddress, DeviceValueSendEventArgsBase e, List<int> sendDataList)
        {
            WordValueSendEventArgs wordEventArgs = e as WordValueSendEventArgs;

            if (wordEventArgs != null)
            {
                for (int i = 0; i < sendDataList.Count ; i++)
                {
                    wordEventArgs.Values[i] = sendDataList[i];
                }

                // Only sendDataList.Count entries are written, so buffer entries past the chunk
                // left over from earlier chunks are ignored.
                connection.WriteWordData(initialAddress.DeviceType, initialAddress.DeviceNo, sendDataList.Count, wordEventArgs.Values);
                return;
            }

            LongValueSendEventArgs longEventArgs = e as LongValueSendEventArgs;

            if (longEventArgs != null)
            {
                for (int i = 0; i < sendDataList.Count; i++)
                {
                    longEventArgs.Values[i] = sendDataList[i];
                }

                connection.WriteLongData(initialAddress.DeviceType, initialAddress.DeviceNo, sendDataList.Count, longEventArgs.Values);
            }
        }

        /// <summary>
        /// The result is combined with bulkDataCount_ by Math.Min, and the Word and Long limits
        /// match the 28 and 14 buffer sizes of the bulk event args.
        /// </summary>
        private int CalcMaxBulkDataCount(DeviceValueTypes dataType)
        {
            switch (dataType)
            {
                case DeviceValueTypes.Bit:
                    return 32;
                case DeviceValueTypes.Word:
                    return 28;
                case DeviceValueTypes.Long:
                    return 14;
                default:
                    // 想定しない型が指定された場合
                    return int.MaxValue;    // 監視スレッドが終了しないように、大きな値を返す。
            }
        }

        /// <summary>
        /// 要求した一括送信数から、一括送信イベントの引数クラスを生成する
        /// </summary>
        /// <param name="dataType">値が取得できているイベント引数を取得</param>
        /// <returns>一括送信イベントイベント引数クラス</returns>
        private DeviceValueSendEventArgsBase GetSendEventArgs(DeviceValueTypes dataType)
        {
            // The same two instances are returned on every call, so their buffers are overwritten
            // by each chunk.
            switch (dataType)
            {
                case DeviceValueTypes.Word:
                    return bulkwordSendEventArgs_;
                case DeviceValueTypes.Long:
                    return bulklongSendEventArgs_;
                default:
                    return null;
            }
        }

        /// <summary>
        /// タスク実行コードの本体（タスク実行グループのスケジューラーから呼ばれる）
        /// </summary>
        /// <param name="deviceConnection">タスク実行に使用するデバイス接続オブジェクト</param>
        /// <returns>動作時間調整時間（マイクロ秒）</returns>
        public override int OnTaskExecute(DeviceConnection deviceConnection)
        {
            int sendRet;

            sendRet = Send(deviceConnection);

            // Once every supplied value has been consumed, -1 is returned even if the current
            // range pass has not wrapped yet.
            if (sendDataCount_ == writeValueList_.Count)
            {
                sendRet = -1;
            }

            return sendRet;
        }

        #endregion


    }
}
