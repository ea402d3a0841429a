/*
 * Runs the unit, status-monitor and frequency services against the simulated driver, plus one
 * notch calculation that uses no device. WithDevice connects, starts a scheduler, runs the body
 * and then stops the scheduler before disconnecting. Create initializes a service on that
 * scheduler. Tests write device values with DeviceAccesser and check what each service reads or
 * writes back.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Xunit;
using ZalroRo.DeviceControlTask;
using ZalroRo.DeviceControls.Common;
using ZalroRo.DeviceValue;
using ZalroRo.Service;
using ZalroRo.Service.DeviceAccess;
using ZalroRo.Service.Frequency;
using ZalroRo.Service.Frequency.Implementation;
using ZalroRo.Service.Status;
using ZalroRo.Service.Status.Implementation;
using ZalroRo.Service.UnitSystem;
using ZalroRo.Service.UnitSystem.Implementation;

namespace ZalroRo.Tests.Services
{
    /// <summary>
    /// The services as 058's factory makes them (parameterless constructor, then
    /// ServiceBase.Initialize with the device's TaskScheduler), on a connection to the simulated
    /// servo driver behind the USB host stand-in. The 039 Usb object is one per process.
    /// </summary>
    [Collection("Device")]
    public class ServiceTests
    {
        /// <summary>
        /// The cast goes through object because ServiceBase and T have no compile-time relation. A
        /// service that does not implement T fails here with InvalidCastException.
        /// </summary>
        private static T Create<T>(ServiceBase service, TaskScheduler scheduler)
        {
            service.Initialize(scheduler, null);
            return (T)(object)service;
        }

        private static void WithDevice(Action<TaskScheduler> job)
        {
            WithDevice((connection, scheduler) => job(scheduler));
        }

        /// <summary>
        /// The scheduler is started after Connect and stopped before Disconnect. Both sit in the
        /// finally block, so a failing test still releases the per-process Usb link.
        /// </summary>
        private static void WithDevice(Action<CommonConnection, TaskScheduler> job)
        {
            var connection = new CommonConnection(new ZalroRo.Usb.Usb());
            connection.Connect();
            var scheduler = new TaskScheduler(connection);
            scheduler.Start();
            try { job(connection, scheduler); }
            finally { scheduler.Stop(); connection.Disconnect(); }
        }

        [Fact]
        public void MonitorSeesStatusChangeAndClear()
        {
            WithDevice(scheduler =>
            {
                var unit = Create<IProvideUnitService>(new ProvideUnitService(), scheduler);
                var monitor = Create<IMonitorStatusService>(new MonitorStatusService(), scheduler);
                var status = new MemoryRange(new DeviceAddress("D1300"), DeviceValueTypes.Word);
                // D0946 holds the unit value the monitor reports with each status, 350 here, and
                // D1300 starts at 0.
                DeviceAccesser.SendLongData(scheduler, "D0946", 350);
                DeviceAccesser.SendWordData(scheduler, "D1300", 0);

                var seen = new List<string>();
                var changed = new AutoResetEvent(false);
                var task = monitor.CreateTask(10, 10, 10, unit.CreateUnitMemory(), new List<MemoryRange> { status });
                task.WordStatusRecieved += (s, e) =>
                {
                    var item = e.Address.Address + "=" + e.Status + "/" + e.Unit;
                    // Repeats of the same status are dropped, so seen holds one entry per change
                    // and each change signals the event once. The lock guards the list, which is
                    // shared with the test thread.
                    lock (seen) { if (seen.Count == 0 || seen[seen.Count - 1] != item) { seen.Add(item); changed.Set(); } }
                };
                task.Start();
                // The first wait is for the initial report of 0 after Start.
                Assert.True(changed.WaitOne(5000));

                // 0x24 is 36, the second recorded status.
                DeviceAccesser.SendWordData(scheduler, "D1300", 0x24);
                Assert.True(changed.WaitOne(5000));
                Assert.True(monitor.IsSupported(status, 5));
                Assert.False(monitor.IsSupported(status, 3));
                // ClearStatus writes the status back to 0, which the monitor reports as the third
                // change.
                monitor.ClearStatus(new List<MemoryRange> { status });
                Assert.True(changed.WaitOne(5000));
                task.Stop();

                // Each entry reads address=status/unit, and the unit stays 350 throughout.
                Assert.Equal(new[] { "D1300=0/350", "D1300=36/350", "D1300=0/350" }, seen);
                Assert.Equal(new List<int> { 0 }, monitor.RecieveStatus(new List<MemoryRange> { status }));
            });
        }

        [Fact]
        public void NotchFilterFromOneFrequencyTakesTheInitialBandwidthAndNoneGivesNoFilter()
        {
            IMeasureFrequencyService service = new MeasureFrequencyService();
            // With only FrequencyB given, 812.6 rounds to a central frequency of 813, and the
            // ratio takes the initial 20, not the maximum 70.
            var result = service.CalculateNotchFilter(new NotchFilterCalculateParameter { InitBandwidthRatio = 20, MaxBandWidthRatio = 70, FrequencyB = 812.6 });
            Assert.Equal(813, result.CentralFrequency);
            Assert.Equal(20, result.BandwidthRatio);
            // A parameter with no frequency yields null instead of a filter.
            Assert.Null(service.CalculateNotchFilter(new NotchFilterCalculateParameter()));
        }

        private static NotchFilter Filter(string address)
        {
            // Each field is a span of decimal digits counted from the ones place: digits 1-4 hold
            // the frequency, 5-6 the ratio and 7 the depth.
            return new NotchFilter
            {
                DeviceAddress = address,
                CentralFrequency = new NotchFilterParameter { StartDigit = 1, EndDigit = 4, MinValue = 0, MaxValue = 5000 },
                BandwidthRatio = new NotchFilterParameter { StartDigit = 5, EndDigit = 6, MinValue = 0, MaxValue = 70 },
                Depth = new NotchFilterParameter { StartDigit = 7, EndDigit = 7, MinValue = 0, MaxValue = 3 },
            };
        }

        [Fact]
        public void NotchFilterReceivedOutOfRangeIsReportedWithTheOthersSet()
        {
            WithDevice(scheduler =>
            {
                var service = Create<IMeasureFrequencyService>(new MeasureFrequencyService(), scheduler);
                // 2450600 splits into depth 2, ratio 45 and frequency 600, all in range. 1506000
                // splits into depth 1, ratio 50 and frequency 6000, above the maximum of 5000.
                DeviceAccesser.SendLongData(scheduler, "D1400", 2450600);
                DeviceAccesser.SendLongData(scheduler, "D1402", 1506000);

                var filters = new List<NotchFilter> { Filter("D1402"), Filter("D1400") };
                // The list is passed by ref, and the service fills the filters before throwing.
                var e = Assert.Throws<NotchFilterOutOfRangeException>(() => service.RecieveNotchFilter(ref filters));

                // Only the D1402 frequency is reported, with its raw 6000. Its value stays 0,
                // while its ratio and depth and the whole D1400 filter are still set.
                var error = Assert.Single(e.OutOfRangeParameters);
                Assert.Same(filters[0], error.Item1);
                Assert.Same(filters[0].CentralFrequency, error.Item2);
                Assert.Equal(6000, error.Item3);
                Assert.Equal(new[] { 0, 50, 1 }, new[] { filters[0].CentralFrequency.Value, filters[0].BandwidthRatio.Value, filters[0].Depth.Value });
                Assert.Equal(new[] { 600, 45, 2 }, new[] { filters[1].CentralFrequency.Value, filters[1].BandwidthRatio.Value, filters[1].Depth.Value });
            });
        }

        [Fact]
        public void NotchFilterReadOnLostLinkFailsAsConnectionError()
        {
            WithDevice((connection, scheduler) =>
            {
                var service = Create<IMeasureFrequencyService>(new MeasureFrequencyService(), scheduler);
                var filters = new List<NotchFilter> { Filter("D1400") };
                connection.Suspend();
                // The read runs on another task so the wait is bounded. Wait wraps the failure in
                // an AggregateException; if the read hangs past 5 seconds, Wait returns false and
                // Assert.Throws fails.
                var read = System.Threading.Tasks.Task.Run(() => service.RecieveNotchFilter(ref filters));
                var e = Assert.Throws<AggregateException>(() => read.Wait(5000)).InnerException;
                Assert.True(Assert.IsType<ServiceException>(e).IsConnectionError);
            });
        }

        [Fact]
        public void UnitIsReadFromDeviceAndPackedBack()
        {
            WithDevice(scheduler =>
            {
                var service = Create<IProvideUnitService>(new ProvideUnitService(), scheduler);
                // 1352 written as a long to D0946 reads back as caption index 5 and precision
                // index 3.
                DeviceAccesser.SendLongData(scheduler, "D0946", 1352);

                var unit = service.RecieveUnit();
                Assert.Equal(5, unit.CaptionValue);
                Assert.Equal(3, unit.PrecisionValue);
                // The indexes pick from the caller's lists: caption 5 is "m" and precision 3 is
                // 0.001.
                Assert.Equal("m", unit.ToCaption(new List<string> { "", "k", "M", "G", "T", "m" }));
                Assert.Equal(0.001, unit.ToPrecision(new List<double> { 1, 0.1, 0.01, 0.001 }));
                // A Unit built from these two values alone gives 350, not the 1352 that was read.
                Assert.Equal(350, new Unit(unit.CaptionValue, unit.PrecisionValue).DeviceValue);
            });
        }
    }
}
