/*
 * Defines the lifecycle every scheduled task shares and the single run that TaskScheduler drives.
 * Callers move a task between Suspended, Executing and Stopping through Start, Suspend and Stop,
 * all under lockObject_. The scheduler calls Execute each pass, which runs OnTaskExecute when due
 * and computes the next ScheduledTime, and later End and NotifyTaskEnd, which marks the task
 * Stopped and releases anyone blocked in Stop or WaitForStop. Subclasses supply OnTaskExecute,
 * OnTaskPausing, OnConnectionError and OnTaskStopped; OutputLog filters debug logging by the
 * application settings.
 */
using ZalroRo.Common.Utility;
using ZalroRo.DeviceControls;
using ZalroRo.SystemCommon;
using System;
using System.Threading;

namespace ZalroRo.DeviceControlTask
{
    public delegate void TaskStoppedEventHandler(object sender, TaskStoppedEventArgs e);
    public delegate void ConnectionErrorEventHandler(object sender, ConnectionErrorEventArgs e);

    public enum TaskStatus
    {
        Executing,
        Suspended,
        Stopping,
        Stopped
    }

    /// <summary>
    /// Lower values are more severe; OutputLog passes a message when its level is at most the
    /// configured DebugLogLevel, and All (99) exceeds every other level so it lets them all
    /// through.
    /// </summary>
    public enum LogLevels
    {
        Critical,
        Error,
        Warning,
        Information,
        Debug,
        All = 99
    }

    public interface ITask
    {
        bool IsRunning { get; }

        event TaskStoppedEventHandler TaskStopped;
        event ConnectionErrorEventHandler ConnectionError;

        void Start();
        void Suspend();
        void Stop();
        void Stop(bool waitForStop);
        void WaitForStop();
    }

    public class TaskBase : ITask
    {
        /// <summary>
        /// An OnTaskExecute result of 0 means use the quiet (or rush) interval, -1 ends the task,
        /// and any other value is used as the delay in milliseconds before the next run.
        /// </summary>
        public const int TASK_INTERVAL_DEFAULT = 0;
        public const int TASK_END = -1;
        public const int LOG_EVENT_ID_ON_EXECUTE = 1030601;

        private const int LOG_EVENT_ID_ON_START = 1030602;
        private const int LOG_EVENT_ID_ON_END = 1030603;

        private object lockObject_ = new object();
        /// <summary>
        /// Tasks start Suspended, so Execute skips OnTaskExecute until Start is called.
        /// </summary>
        private TaskStatus executeStatus_ = TaskStatus.Suspended;
        /// <summary>
        /// Manual-reset and set only by NotifyTaskEnd, so once a task has ended every later
        /// WaitForStop returns at once.
        /// </summary>
        private ManualResetEvent waitEvent_ = new ManualResetEvent(false);

        protected int rushInterval_;
        protected int quietInterval_;
        private DateTime scheduledTime_;

        public int QuietInterval => quietInterval_;
        public DateTime ScheduledTime => scheduledTime_;
        protected TaskStatus ExecuteStatus => SyncExecute(() => executeStatus_);

        public TaskBase(int quietInterval, int rushInterval)
        {
            quietInterval_ = quietInterval;
            rushInterval_ = rushInterval;
        }

        public bool IsRunning => ExecuteStatus == TaskStatus.Executing;

        public event TaskStoppedEventHandler TaskStopped;
        public event ConnectionErrorEventHandler ConnectionError;

        public void Start()
        {
            lock (lockObject_)
            {
                if (executeStatus_ != TaskStatus.Suspended) return;
                executeStatus_ = TaskStatus.Executing;
                OutputLog(LogLevels.Information, LOG_EVENT_ID_ON_START, "Task Start:{0}", this);
            }
        }

        public void Suspend()
        {
            lock (lockObject_)
            {
                if (executeStatus_ != TaskStatus.Executing) return;
                executeStatus_ = TaskStatus.Suspended;
            }
        }

        public void Stop()
        {
            Stop(true);
        }

        /// <summary>
        /// Marks the task Stopping; the scheduler sees this on its next Execute and ends the task,
        /// and only NotifyTaskEnd releases the wait, so waitForStop true blocks until that happens.
        /// </summary>
        public void Stop(bool waitForStop)
        {
            lock (lockObject_)
            {
                if (executeStatus_ == TaskStatus.Stopped) return;
                executeStatus_ = TaskStatus.Stopping;
            }

            if (waitForStop)
            {
                waitEvent_.WaitOne();
            }
        }

        public void WaitForStop()
        {
            waitEvent_.WaitOne();
        }

        protected virtual void FireTaskStoppedEvent(TaskStoppedEventArgs e)
        {
            if (TaskStopped != null) TaskStopped(this, e);
        }

        public bool Execute(TaskParameter taskParam)
        {
            bool isContinue = true;

            // During a pause the task never touches the device or its schedule; it stays only if
            // it is neither stopping nor stopped and OnTaskPausing agrees.
            if (taskParam.IsPausing)
            {
                isContinue = IsContinue();
                if (isContinue)
                {
                    isContinue = OnTaskPausing();
                }
                return isContinue;
            }
            else if (taskParam.PresentTime < ScheduledTime)
            {
                return IsContinue();
            }

            var deviceConnection = taskParam.DeviceConnection;
            var execInterval = 0;
            var isErrorReported = taskParam.IsErrorReported;
            try
            {
                // A suspended but due task is still rescheduled below with the default interval,
                // so it is checked again later.
                if (ExecuteStatus != TaskStatus.Suspended)
                {
                    execInterval = OnTaskExecute(deviceConnection);
                    // A successful run clears the shared reported flag, so the next
                    // ConnectionError handler receives isReported false.
                    isErrorReported = false;
                    taskParam.IsErrorReported = false;
                }
            }
            catch (DeviceControlException e)
            {
                // Rethrown as ConnectionException so TaskScheduler.ExecuteTask routes it to
                // NotifyConnectionError; the finally block still reschedules first, with
                // execInterval still 0.
                throw new ConnectionException(e, e.MessageKey, e.MessageArgs);
            }
            finally
            {
                UpdateScheduledTime(execInterval, taskParam);
                if (isErrorReported) taskParam.IsErrorReported = isErrorReported;
            }

            isContinue = IsContinue();
            if (isContinue)
            {
                // Returns false when the task is stopping or stopped, or when OnTaskExecute
                // returned TASK_END; the scheduler then removes and ends it.
                isContinue = (execInterval != TASK_END);
            }

            return isContinue;
        }

        /// <summary>
        /// 処理するタスクを実装する。
        /// </summary>
        /// <param name="deviceConnection">デバイス通信を行うためのコネクション。</param>
        /// <returns>次の実行までの時間。</returns>
        public virtual int OnTaskExecute(DeviceConnection deviceConnection)
        {
            return TASK_INTERVAL_DEFAULT;
        }

        public int NotifyConnectionError(ConnectionException e, ref bool isErrorReported)
        {
            // A pending Stop overrides whatever the handler chose, so the task ends.
            int execInterval = OnConnectionError(e, ref isErrorReported);
            if (ExecuteStatus == TaskStatus.Stopping)
            {
                return TASK_END;
            }
            return execInterval;
        }

        protected virtual int OnConnectionError(ConnectionException e, ref bool isErrorReported)
        {
            if (ConnectionError != null)
            {
                var args = new ConnectionErrorEventArgs(this, e, isErrorReported);
                ConnectionError(this, args);
                // Handlers can only raise the reported flag, never clear it; Stop true ends the
                // task via TASK_END.
                if (args.IsReported) isErrorReported = true;
                if (args.Stop) return TASK_END;
            }
            return TASK_INTERVAL_DEFAULT;
        }

        /// <summary>
        /// isForceStop is true only when Stop was requested, not when the task ended itself. Other
        /// exceptions are wrapped so EndTask collects them as ZalroRoException.
        /// </summary>
        public void End(TaskParameter taskParam)
        {
            try
            {
                bool isForceStop = (ExecuteStatus == TaskStatus.Stopping);
                OnTaskStopped(taskParam.DeviceConnection, isForceStop);
            }
            catch (DeviceControlException e)
            {
                // OnTaskStopped()でキャッチされなかった場合
                throw new ConnectionException(e, e.MessageKey, e.MessageArgs);
            }
            catch (Exception e)
            {
                Logger.WarningException(999, e);
                throw new SystemCommon.ZalroRoException(e, string.Empty);
            }
        }

        /// <summary>
        /// Called by the scheduler after End for every ending task, including ones whose End threw.
        /// </summary>
        public void NotifyTaskEnd()
        {
            SyncExecute(() =>
            {
                executeStatus_ = TaskStatus.Stopped;
            });
            waitEvent_.Set();
            FireTaskStoppedEvent(new TaskStoppedEventArgs());
            OutputLog(LogLevels.Information, LOG_EVENT_ID_ON_END, "Task End:{0}", this);
        }

        protected virtual void OnTaskStopped(DeviceConnection connection, bool isForceStop) { }

        protected virtual bool OnTaskPausing()
        {
            return true;
        }

        protected int CalcSleepInterval(int interval)
        {
            return interval + 5;
        }

        protected void SyncExecute(Action processing)
        {
            lock (lockObject_)
            {
                processing();
            }
        }

        protected T SyncExecute<T>(Func<T> processing)
        {
            lock (lockObject_)
            {
                return processing();
            }
        }

        public void UpdateScheduledTime(int interval, TaskParameter taskParam)
        {
            // Worked example: with quietInterval_ 500, rushInterval_ 100 and IsRush false, a
            // result of 0 schedules the task at PresentTime + 500 ms; with IsRush true, + 100 ms;
            // a result of 250 gives + 250 ms.
            if (interval == TASK_INTERVAL_DEFAULT)
            {
                interval = quietInterval_;

                if (taskParam.IsRush)
                {
                    interval = rushInterval_;
                }
            }

            scheduledTime_ = taskParam.PresentTime.AddMilliseconds(interval);
        }

        private bool IsContinue()
        {
            switch (ExecuteStatus)
            {
                case TaskStatus.Executing:
                case TaskStatus.Suspended:
                    return true;

                case TaskStatus.Stopping:
                    return false;

                case TaskStatus.Stopped:
                default:
                    return false;
            }
        }

        public static void OutputLog(LogLevels logLevel, int eventId, string format, params object[] objects)
        {
            // With the default setting IsDebugLogOn False nothing is logged; with DebugLogLevel
            // Warning, Error messages pass and Information ones are dropped.
            if (!Properties.Settings.Default.IsDebugLogOn) return;
            if (Properties.Settings.Default.DebugLogLevel < logLevel) return;
            Logger.Debug(eventId, format, objects);
        }
    }
}
