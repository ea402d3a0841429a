/*
 * Per-run state TaskScheduler shares with every task it executes: connection, current time, pause
 * and rush flags, and whether a connection error was already reported.
 */
using ZalroRo.DeviceControls;
using System;

namespace ZalroRo.DeviceControlTask
{
    public class TaskParameter
    {
        private int minExecutionGraceTime_ = Int32.MaxValue;

        public DeviceConnection DeviceConnection { get; set; }
        public DateTime PresentTime { get; set; }
        public int MinExecutionGraceTime
        {
            get { return minExecutionGraceTime_; }
            set
            {
                // Only lowers the value: starting from Int32.MaxValue, setting 40 then 90 leaves
                // 40.
                if (value < minExecutionGraceTime_) minExecutionGraceTime_ = value;
            }
        }

        public bool IsRush { get; set; }
        public bool IsErrorReported { get; set; }

        public bool IsPausing { get; set; }
    }

}
