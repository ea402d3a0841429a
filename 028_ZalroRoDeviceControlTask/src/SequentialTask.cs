/*
 * Reads a set of device memory ranges round-robin, one bounded chunk per scheduler run, and raises
 * a Word or Long event with each chunk's values. AddMemoryRange merges or sorts ranges into
 * memoryRangeList_. Recieve keeps its place across runs in currentIndex_, currrentAddress_ and
 * remainingDataCount_, so each OnTaskExecute continues where the previous one stopped and wraps to
 * the first range after the last.
 */
using ZalroRo.DeviceControls;
using ZalroRo.DeviceValue;
using System.Collections.Generic;

namespace ZalroRo.DeviceControlTask
{
    public class SequentialTask : TaskBase
    {
        public int MemoryRangeCount => memoryRangeList_.Count;

        public event WordValueRecievedEventHandler WordValueRecieved;
        public event LongValueRecievedEventHandler LongValueRecieved;

        /// <summary>
        /// The constructor arguments 28 and 14 match the Word and Long caps in
        /// CalcMaxBulkDataCount; one args object per type is reused for every chunk read and event,
        /// so handlers should copy any values they keep.
        /// </summary>
        private WordValueRecievedEventArgs wordRecievedEventArgs_ = new WordValueRecievedEventArgs(28);
        private LongValueRecievedEventArgs longRecievedEventArgs_ = new LongValueRecievedEventArgs(14);
        private List<MemoryRange> memoryRangeList_ = new List<MemoryRange>();

        private MemoryRange currentRange_;
        private int currentIndex_;
        /// <summary>
        /// Zero means the next run starts afresh on the range at currentIndex_.
        /// </summary>
        private int remainingDataCount_;

        private DeviceAddress currrentAddress_ = new DeviceAddress();
        /// <summary>
        /// Caller's upper bound on values per read; the per-type cap from CalcMaxBulkDataCount can
        /// lower it further.
        /// </summary>
        private int bulkDataCount_;

        public SequentialTask(int quietInterval, int rushInterval, int bulkDataCount) : base(quietInterval, rushInterval)
        {
            bulkDataCount_ = bulkDataCount;
        }

        public override int OnTaskExecute(DeviceConnection deviceConnection)
        {
            Recieve(deviceConnection);
            // Returning the default interval lets the scheduler reschedule this task after its
            // quiet interval.
            return TASK_INTERVAL_DEFAULT;
        }

        protected void FireDeviceValueRecievedEvent(DeviceValueRecievedEventArgsBase e)
        {
            var wordEvent = e as WordValueRecievedEventArgs;
            if (wordEvent != null && WordValueRecieved != null)
            {
                WordValueRecieved(this, wordEvent);
                return;
            }

            var longEvent = e as LongValueRecievedEventArgs;
            if (longEvent != null && LongValueRecieved != null)
            {
                LongValueRecieved(this, longEvent);
            }
        }

        public void AddMemoryRange(List<MemoryRange> memoryRangeList)
        {
            foreach (var range in memoryRangeList)
            {
                AddMemoryRange(range);
            }
        }

        /// <summary>
        /// If MergeRange reports true against any existing range, the new range is absorbed and
        /// nothing is added; otherwise it is appended and the list re-sorted by
        /// MemoryRange.Comparison.
        /// </summary>
        public void AddMemoryRange(MemoryRange range)
        {
            foreach (var current in memoryRangeList_)
            {
                if (MemoryRange.MergeRange(range, current)) return;
            }
            memoryRangeList_.Add(range);
            memoryRangeList_.Sort(MemoryRange.Comparison);
        }

        public void InsertMemoryRange(int index, MemoryRange range)
        {
            // Places the range at index as given, without the merging or sorting AddMemoryRange
            // applies.
            memoryRangeList_.Insert(index, range);
        }

        private void Recieve(DeviceConnection deviceConnection)
        {
            // The list must hold at least one range before the first run, since this indexes it
            // directly.
            if (remainingDataCount_ == 0)
            {
                currentRange_ = memoryRangeList_[currentIndex_];
                currrentAddress_.CopyFrom(currentRange_.InitialAddress);
                remainingDataCount_ = currentRange_.DataCount;
            }

            // Worked example: a 60-word range with bulkDataCount_ 100 gives chunks of min(100, 28)
            // = 28, then 28, then the last 4, after which the index moves on.
            var maxBulkDataCount = System.Math.Min(bulkDataCount_, CalcMaxBulkDataCount(currentRange_.DataType));
            var bulkDataCount = System.Math.Min(remainingDataCount_, maxBulkDataCount);
            remainingDataCount_ -= bulkDataCount;
            var recievedEventArgs = GetRecievedEventArgs(currentRange_.DataType);

            Recieve(deviceConnection, currrentAddress_, bulkDataCount, recievedEventArgs);

            // Copied before the address shift below, so the event reports the chunk's own starting
            // address.
            if (recievedEventArgs != null) recievedEventArgs.CopyFrom(currrentAddress_, bulkDataCount);

            if (0 < remainingDataCount_)
            {
                currrentAddress_.Shift(currentRange_.DataType, bulkDataCount);
                FireDeviceValueRecievedEvent(recievedEventArgs);
            }
            else
            {
                remainingDataCount_ = 0;
                // After the last range the index wraps to 0, so polling repeats endlessly.
                if (currentIndex_ < memoryRangeList_.Count - 1)
                {
                    ++currentIndex_;
                }
                else
                {
                    currentIndex_ = 0;
                }
                FireDeviceValueRecievedEvent(recievedEventArgs);
            }
        }

        private void Recieve(DeviceConnection connection, DeviceAddress initialAddress, int dataCount, DeviceValueRecievedEventArgsBase e)
        {
            {
                var wordEvent = e as WordValueRecievedEventArgs;
                if (wordEvent != null)
                {
                    connection.ReadWordData(initialAddress, dataCount, wordEvent.Values);
                    return;
                }
            }

            var longEvent = e as LongValueRecievedEventArgs;
            if (longEvent != null)
            {
                connection.ReadLongData(initialAddress, dataCount, longEvent.Values);
            }
        }

        /// <summary>
        /// Types without a listed cap return int.MaxValue, leaving bulkDataCount_ as the only
        /// limit.
        /// </summary>
        private static int CalcMaxBulkDataCount(DeviceValueTypes dataType)
        {
            switch (dataType)
            {
                case DeviceValueTypes.ByteValue:
                    return 32;

                case DeviceValueTypes.Word:
                    return 28;

                case DeviceValueTypes.Long:
                    return 14;

                default:
                    return int.MaxValue;
            }
        }

        /// <summary>
        /// Types other than Word and Long get null, so Recieve reads nothing and no event is raised
        /// for them.
        /// </summary>
        private DeviceValueRecievedEventArgsBase GetRecievedEventArgs(DeviceValueTypes dataType)
        {
            switch (dataType)
            {
                case DeviceValueTypes.Word:
                    return wordRecievedEventArgs_;

                case DeviceValueTypes.Long:
                    return longRecievedEventArgs_;

                default:
                    return null;
            }
        }
    }
}
