/*
 * Runs device tasks through a TaskScheduler on a live connection and checks four behaviours.
 * One-shot tasks finish once each, in the order they were registered. A scheduler restarted after
 * Stop keeps running a repeating task. A SequentialTask delivers a 50-word range in two reads, and
 * a suspended connection makes a request fail with a connection error without stopping the
 * scheduler. WithScheduler gives each test a fresh connection and scheduler.
 */
using System.Collections.Generic;
using Xunit;
using ZalroRo.DeviceControlTask;
using ZalroRo.DeviceControls;
using ZalroRo.DeviceControls.Common;
using ZalroRo.DeviceValue;
using ZalroRo.Service;
using ZalroRo.Service.DeviceAccess;

namespace ZalroRo.Tests.DeviceTasks
{
    /// <summary>
    /// Device jobs as the program runs them: a CommonConnection on Usb.Usb (the simulated driver
    /// behind the USB host stand-in), one TaskScheduler on it, tasks registered in turn. The 039
    /// Usb object is one per process: every class that opens it belongs in the "Device" collection.
    /// </summary>
    [Collection("Device")]
    public class TaskSchedulerTests
    {
        /// <summary>
        /// One-shot task: it writes its value to D200 and appends it to a list shared with the
        /// test, with a lock around the append. Returning TASK_END ends the task after one run,
        /// which is what lets WaitForStop return.
        /// </summary>
        private class WriteTask : TaskBase
        {
            private readonly int value_;
            private readonly List<int> order_;
            public WriteTask(int value, List<int> order) : base(0, 0) { value_ = value; order_ = order; }
            public override int OnTaskExecute(DeviceConnection deviceConnection)
            {
                deviceConnection.WriteWordData("D200", (short)value_);
                lock (order_) order_.Add(value_);
                return TASK_END;
            }
        }

        /// <summary>
        /// Returns 10 instead of TASK_END, so the task keeps being run. Runs is bumped with
        /// Interlocked because the test reads it while the task is still active.
        /// </summary>
        private class CountTask : TaskBase
        {
            public int Runs;
            public CountTask() : base(0, 0) { }
            public override int OnTaskExecute(DeviceConnection deviceConnection)
            {
                System.Threading.Interlocked.Increment(ref Runs);
                return 10;
            }
        }

        /// <summary>
        /// The connection is opened before the scheduler is built on it. The finally block stops
        /// the scheduler before it disconnects, even when an assertion in the job fails.
        /// </summary>
        private static void WithScheduler(System.Action<DeviceConnection, TaskScheduler> job)
        {
            var connection = new CommonConnection(new ZalroRo.Usb.Usb());
            connection.Connect();
            var scheduler = new TaskScheduler(connection);
            try { job(connection, scheduler); }
            finally { scheduler.Stop(); connection.Disconnect(); }
        }

        [Fact]
        public void TasksRunOnceEachInRegistrationOrder()
        {
            WithScheduler((connection, scheduler) =>
            {
                var order = new List<int>();
                var tasks = new[] { new WriteTask(1, order), new WriteTask(2, order), new WriteTask(3, order) };
                // Each task is registered and started before the scheduler starts, so all three
                // are pending when it begins.
                foreach (var task in tasks) { scheduler.RegisterTask(task); task.Start(); }
                scheduler.Start();
                // WaitForStop on every task makes the order list complete before it is compared.
                foreach (var task in tasks) task.WaitForStop();

                Assert.Equal(new[] { 1, 2, 3 }, order);
                Assert.False(tasks[2].IsRunning);
                // Reading D200 through the scheduler gives 3, the last write, so the writes
                // reached the device in registration order.
                Assert.Equal(3, DeviceAccesser.RecieveWordData(scheduler, "D200"));
            });
        }

        [Fact]
        public void SchedulerStartedAgainAfterStopKeepsRunningTasks()
        {
            WithScheduler((connection, scheduler) =>
            {
                scheduler.Start();
                // Start and Stop happen before any task is registered. The task registered
                // afterwards must still run once the scheduler starts again.
                scheduler.Stop();
                var task = new CountTask();
                scheduler.RegisterTask(task);
                task.Start();
                scheduler.Start();
                System.Threading.Thread.Sleep(1000);

                // More than one run within the one-second sleep shows the task repeats instead of
                // ending.
                Assert.True(task.Runs > 1, "runs: " + task.Runs);
                Assert.True(task.IsRunning);
            });
        }

        [Fact]
        public void SequentialTaskReadsRangeInWordSizedChunks()
        {
            WithScheduler((connection, scheduler) =>
            {
                // D300..D349 get 1000..1049, so a chunk's first and last values show where it
                // starts and ends.
                var data = new int[50];
                for (int i = 0; i < data.Length; i++) data[i] = 1000 + i;
                connection.WriteWordData(DeviceTypes.D, 300, data.Length, data);

                var chunks = new List<string>();
                var done = new System.Threading.ManualResetEvent(false);
                var task = new SequentialTask(10, 10, 100);
                task.AddMemoryRange(new MemoryRange(new DeviceAddress("D300"), DeviceValueTypes.Word) { DataCount = 50 });
                task.WordValueRecieved += (s, e) =>
                {
                    // Only the first two deliveries are recorded; any later ones are ignored. The
                    // event is set once two are in.
                    lock (chunks) { if (chunks.Count < 2) chunks.Add(e.InitialAddress.DeviceNo + ":" + e.RecievedCount + ":" + e.Values[0] + ":" + e.Values[e.RecievedCount - 1]); if (chunks.Count == 2) done.Set(); }
                };
                scheduler.RegisterTask(task);
                task.Start();
                scheduler.Start();
                Assert.True(done.WaitOne(5000));
                task.Stop();

                // The 50 words arrive as 28 from D300 (1000..1027) and then 22 from D328
                // (1028..1049).
                Assert.Equal(new[] { "300:28:1000:1027", "328:22:1028:1049" }, chunks);
            });
        }

        [Fact]
        public void SchedulerGoesOnAfterAConnectionError()
        {
            WithScheduler((connection, scheduler) =>
            {
                scheduler.Start();
                // The value is written while the connection is up, so the read after Resume has a
                // known expected value.
                DeviceAccesser.SendWordData(scheduler, "D220", 7);
                connection.Suspend();
                // While the connection is suspended, the request fails as a ServiceException
                // flagged as a connection error.
                var e = Assert.Throws<ServiceException>(() => DeviceAccesser.RecieveWordData(scheduler, "D220"));
                Assert.True(e.IsConnectionError);
                connection.Resume();
                // The same scheduler serves the read after Resume, which shows the error did not
                // stop it.
                Assert.Equal(7, DeviceAccesser.RecieveWordData(scheduler, "D220"));
            });
        }
    }
}
