/*
 * Runs registered tasks on one long-running background loop over a shared DeviceConnection.
 * RegisterTask queues into stanbyTasks_ and signals registerTaskRequest_. Each pass of RunTasks
 * moves queued tasks into its working list, calls Execute on each, ends tasks that return false or
 * fail, then sleeps until a computed wake time or a signal. A task set with
 * RegisterRestartDeviceTask runs alone while the others wait in a paused list until it ends.
 * PauseAllTask blocks its caller until the loop completes a pass in pausing mode; Stop signals
 * termination, after which the loop force-ends every remaining task.
 */
using ZalroRo.DeviceControls;
using ZalroRo.SystemCommon;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;

namespace ZalroRo.DeviceControlTask
{
    public class TaskScheduler
    {
        private const int IDLE_INTERVAL = 200;
        private const int LOG_EVENT_ID = 10208;

        private DeviceConnection deviceConnection_;
        private Task taskThread_;
        private object lockObject_ = new object();
        private ManualResetEvent terminateTaskRequest_ = new ManualResetEvent(false);
        private ManualResetEvent registerTaskRequest_ = new ManualResetEvent(false);
        /// <summary>
        /// Non-null only while PauseAllTask waits; RunTasks reads it at the start of each pass to
        /// decide pausing mode.
        /// </summary>
        private ManualResetEvent pausedAllTaskRequest_;

        private SynchronizedCollection<TaskBase> stanbyTasks_ = new SynchronizedCollection<TaskBase>();
        private TaskBase restartDeviceTask_;

        /// <summary>
        /// Holds the first End failure seen during a pause, for PauseAllTask to rethrow on the
        /// caller's thread.
        /// </summary>
        private TaskPausingException pausingTaskException_;

        public TaskScheduler(DeviceConnection deviceConnection)
        {
            deviceConnection_ = deviceConnection;
        }

        public void Start()
        {
            if (taskThread_ == null)
            {
                // A new event, so a loop that outlived Stop keeps its own set one and ends.
                terminateTaskRequest_ = new ManualResetEvent(false);
                taskThread_ = Task.Factory.StartNew(RunTasks, TaskCreationOptions.LongRunning);
                Logger.Debug(LOG_EVENT_ID, "TaskScheduler start");
            }
        }

        public void Stop()
        {
            // Makes WaitAny in RunTasks return 0, ending the loop after its current pass and
            // force-ending all tasks; the wait gives up after 5000 ms.
            terminateTaskRequest_.Set();
            if (taskThread_ != null)
            {
                taskThread_.Wait(5000);
            }
            taskThread_ = null;
            stanbyTasks_.Clear();
            Logger.Debug(LOG_EVENT_ID, "TaskScheduler stop");
        }

        public void RegisterTask(TaskBase task)
        {
            stanbyTasks_.Add(task);
            // Manual-reset, so the signal stays set until UpdateTaskList drains the queue, cutting
            // the current sleep short.
            registerTaskRequest_.Set();
        }

        public void PauseAllTask()
        {
            Logger.Debug(LOG_EVENT_ID, "    Pause all task start");
            pausingTaskException_ = null;
            pausedAllTaskRequest_ = new ManualResetEvent(false);
            Logger.Debug(LOG_EVENT_ID, "    Pause all task wait start");
            // Released either by RunTasks after a pass with IsPausing set, or early by
            // PausingTaskError when a task fails to end during that pass.
            pausedAllTaskRequest_.WaitOne();
            Logger.Debug(LOG_EVENT_ID, "    Pause all task wait end");
            pausedAllTaskRequest_ = null;
            if (pausingTaskException_ != null)
            {
                // The stored failure is rethrown to the caller, with the field cleared so a later
                // pause starts clean.
                try { throw pausingTaskException_; }
                finally
                {
                    pausingTaskException_ = null;
                    Logger.Debug(LOG_EVENT_ID, "    Pause all task end");
                }
            }
            Logger.Debug(LOG_EVENT_ID, "    Pause all task end");
        }

        public void RegisterRestartDeviceTask(TaskBase task)
        {
            lock (lockObject_)
            {
                restartDeviceTask_ = task;
            }
        }

        private void RunTasks()
        {
            TaskBase.OutputLog(LogLevels.Information, LOG_EVENT_ID, "タスクスケジューラスレッド:{0}", Thread.CurrentThread.ManagedThreadId);

            var executeTasks = new List<TaskBase>();
            var pausingTasks = new List<TaskBase>();
            var removeTasks = new List<TaskBase>();
            var taskParam = new TaskParameter();
            taskParam.DeviceConnection = deviceConnection_;
            taskParam.IsErrorReported = false;

            Stopwatch taskHealthMonitor = new Stopwatch();

            // Index 0 is the terminate event, so the loop ends only when WaitAny returns 0; a
            // registration signal or a timeout starts another pass.
            var waitHandles = new[] { terminateTaskRequest_, registerTaskRequest_ };

            int sleepInterval = IDLE_INTERVAL;

            do
            {
                taskParam.IsPausing = (pausedAllTaskRequest_ != null);

                UpdateTaskList(executeTasks, pausingTasks, removeTasks);
                if (executeTasks.Count > 0)
                {
                    taskHealthMonitor.Start();
                    ExecuteTask(executeTasks, taskParam, ref removeTasks);
                    taskHealthMonitor.Stop();

                    var execInterval1 = CalcExecInterval(executeTasks, taskParam.PresentTime);
                    var sleep = ((((execInterval1 * Stopwatch.Frequency) * 1000) - taskHealthMonitor.ElapsedTicks));
                    if (sleep >= 0)
                    {
                        sleepInterval = (int)(sleep / Stopwatch.Frequency / 1000);

                        TaskBase.OutputLog(LogLevels.Information, 1000, "スリープ時間(msec)\t{0}", sleepInterval);
                        taskParam.IsRush = true;
                    }
                    else
                    {
                        sleepInterval = 0;
                        taskParam.IsRush = false;
                    }
                }
                else
                {
                    sleepInterval = IDLE_INTERVAL;
                    taskParam.IsRush = false;
                }

                if (taskParam.IsPausing)
                {
                    // Signals PauseAllTask only after a full pass in pausing mode, so each task in
                    // the working list has been through Execute with IsPausing set.
                    if (pausedAllTaskRequest_ != null) pausedAllTaskRequest_.Set();
                }
            } while (WaitHandle.WaitAny(waitHandles, sleepInterval) != 0);
            // Paused tasks are ended too, together with the active ones, when the loop exits.
            executeTasks.AddRange(pausingTasks);
            ForceStopTasks(taskParam, executeTasks);
        }

        private void ExecuteTask(List<TaskBase> executeTasks, TaskParameter taskParam, ref List<TaskBase> removeTasks)
        {
            removeTasks.Clear();
            taskParam.IsRush = false;
            foreach (var task in executeTasks)
            {
                // Each task sees its own current time, so later tasks in a slow pass are scheduled
                // from when they actually ran.
                taskParam.PresentTime = DateTime.UtcNow;
                var execInterval = TaskBase.TASK_INTERVAL_DEFAULT;
                var isErrorReported = taskParam.IsErrorReported;
                bool isActive = false;
                bool executedExceptionally = false;
                try
                {
                    isActive = task.Execute(taskParam);
                }
                catch (ConnectionException e)
                {
                    // A connection failure keeps the task unless its handler or a pending Stop
                    // returns TASK_END; finally then reschedules it from the handler's interval.
                    execInterval = task.NotifyConnectionError(e, ref isErrorReported);
                    isActive = (execInterval != TaskBase.TASK_END);
                    executedExceptionally = true;
                }
                catch (Exception e)
                {
                    // 致命的なエラー発生
                    Logger.ErrorException(LOG_EVENT_ID, e);
                }
                finally
                {
                    if (executedExceptionally)
                    {
                        task.UpdateScheduledTime(execInterval, taskParam);
                        if (isErrorReported) taskParam.IsErrorReported = isErrorReported;
                    }
                }

                // Any other exception leaves isActive false, so the task is removed and ended like
                // one that finished.
                if (!isActive)
                {
                    removeTasks.Add(task);
                }
            }
            // Tasks are ended here but stay in executeTasks until UpdateTaskList processes
            // removeTasks on the next pass.
            EndTask(removeTasks, taskParam);
        }

        private bool UpdateTaskList(List<TaskBase> executeTasks, List<TaskBase> pausingTasks, List<TaskBase> removeTasks)
        {
            bool isChanged = false;

            // Checked before removeTasks is drained below, so a restart task that just ended is
            // treated as absent and the paused tasks are restored.
            TaskBase restartDeviceTask = GetRestartDeviceTask(removeTasks);
            if (restartDeviceTask != null)
            {
                if (!executeTasks.Contains(restartDeviceTask))
                {
                    // Restart mode: every working task moves to the paused list and only the
                    // restart task runs; queued registrations wait until it ends.
                    pausingTasks.Clear();
                    pausingTasks.AddRange(executeTasks);
                    executeTasks.Clear();
                    executeTasks.Add(restartDeviceTask);
                }
            }
            else
            {
                executeTasks.AddRange(pausingTasks);
                pausingTasks.Clear();
                while (stanbyTasks_.Count > 0)
                {
                    executeTasks.Add(stanbyTasks_[0]);
                    stanbyTasks_.RemoveAt(0);
                    isChanged = true;
                }
            }
            // Reset only after draining, so WaitAny stops returning 1 immediately once no
            // registration is pending.
            if (isChanged) registerTaskRequest_.Reset();

            while (removeTasks.Count > 0)
            {
                var task = removeTasks[0];
                executeTasks.Remove(task);
                pausingTasks.Remove(task);
                removeTasks.RemoveAt(0);
                lock (lockObject_)
                {
                    // Clearing the field ends restart mode once its task has been removed.
                    if (task == restartDeviceTask_) restartDeviceTask_ = null;
                }
                isChanged = true;
            }

            return isChanged;
        }

        private static int CalcExecInterval(List<TaskBase> executeTasks, DateTime presentTime)
        {
            var execInterval = Int32.MaxValue;
            var msec = 0.0d;
            foreach (TaskBase task in executeTasks)
            {
                // A task never scheduled (MinValue) would overflow the int cast below.
                msec = Math.Max(0, (task.ScheduledTime - presentTime).TotalMilliseconds);
                // Worked example: tasks due in 120.4 ms and 30.6 ms plus one overdue by 15 ms give
                // 0, since overdue times clamp to 0; without the overdue one, 31.
                execInterval = Math.Min(execInterval, (int)Math.Round(msec));
            }
            return execInterval;
        }

        private void ForceStopTasks(TaskParameter taskParam, IList<TaskBase> taskList)
        {
            // Setting the reported flag first means ConnectionError handlers for failures during
            // this final End see isReported true.
            taskParam.IsErrorReported = true;
            EndTask(taskList, taskParam);
            // Queued tasks that never ran are ended as well, so their Stop waits are released.
            EndTask(stanbyTasks_, taskParam);

            stanbyTasks_.Clear();
        }

        private TaskBase GetRestartDeviceTask(List<TaskBase> removeTasks)
        {
            lock (lockObject_)
            {
                if (removeTasks.Contains(restartDeviceTask_)) return null;
                else return restartDeviceTask_;
            }
        }

        private void EndTask(IList<TaskBase> endTasks, TaskParameter taskParam)
        {
            List<Tuple<TaskBase, ZalroRoException>> exList = new List<Tuple<TaskBase, ZalroRoException>>();
            foreach (var task in endTasks)
            {
                try
                {
                    task.End(taskParam);
                }
                catch (ZalroRoException e)
                {
                    exList.Add(new Tuple<TaskBase, ZalroRoException>(task, e));
                }
            }

            if (0 < exList.Count)
            {
                if (taskParam.IsPausing)
                {
                    // Only the first failure reaches PauseAllTask; all failures are still
                    // delivered below.
                    PausingTaskError(exList[0].Item2);
                }
            }

            foreach (var item in exList)
            {
                var task = item.Item1;
                var e = item.Item2 as ConnectionException;
                if (e != null)
                {
                    bool isErrorReported = taskParam.IsErrorReported;
                    // Failures share one reported flag, so after any handler reports, later
                    // handlers receive isReported true.
                    task.NotifyConnectionError(e, ref isErrorReported);
                    taskParam.IsErrorReported = isErrorReported;
                }
            }

            foreach (var task in endTasks)
            {
                // Every task is marked Stopped and releases its waiters, even if its End failed.
                task.NotifyTaskEnd();
            }
        }

        private void PausingTaskError(ZalroRoException e)
        {
            lock (lockObject_)
            {
                pausingTaskException_ = new TaskPausingException(e, e.MessageKey, e.MessageArgs);
            }
            pausedAllTaskRequest_.Set();
        }
    }
}
