/*
 * Tests the oscilloscope service from device to file: a measurement through the factory's service
 * on the shipped program and simulated driver, its log split into numbered files, and the files
 * read back. It also covers saving and reopening a file with IO data, CSV export with a converter
 * per channel, and the sample counts a measurement condition derives. Finally it checks device
 * limits read through a scheduler. NewDir, WithScheduler and Measure are internal so the OscTest
 * tests can share them, and NewOscData builds the header every written file carries.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Xunit;
using ZalroRo.DeviceControlTask;
using ZalroRo.DeviceControls;
using ZalroRo.DeviceValue;
using ZalroRo.Service;
using ZalroRo.Service.Oscilloscope;
using ZalroRo.Service.Oscilloscope.Implementation;
using ZalroRo.Tests.ServiceFactory;
using IOData = ZalroRo.Service.IOData.Oscilloscope;
using MeasurementCondition = ZalroRo.Service.Oscilloscope.MeasurementCondition;

namespace ZalroRo.Tests.Oscilloscope
{
    /// <summary>
    /// xUnit runs classes in the same named collection one after another, so these tests never
    /// overlap with the factory tests that share "CurrentDirectory".
    /// </summary>
    [Collection("CurrentDirectory")]
    public class OscilloscopeServiceTests
    {
        /// <summary>
        /// Each call makes a new folder under the temp path, named from a GUID without hyphens, so
        /// tests never read each other's files; the folder is not removed afterwards.
        /// </summary>
        internal static string NewDir()
        {
            string dir = Path.Combine(Path.GetTempPath(), "osc-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        /// <summary>
        /// Connects the simulated device and builds a scheduler on that connection for the job. The
        /// finally block stops the scheduler and disconnects even when an assertion in the job
        /// throws.
        /// </summary>
        internal static void WithScheduler(OscilloDevice device, Action<TaskScheduler> job)
        {
            var connection = new DeviceConnection(device);
            connection.Connect();
            var scheduler = new TaskScheduler(connection);
            try { job(scheduler); }
            finally { scheduler.Stop(); connection.Disconnect(); }
        }

        /// <summary>Runs the task on the scheduler until the device has handed out every batch.</summary>
        internal static void Measure(TaskScheduler scheduler, ITask task, OscilloDevice device)
        {
            // The task is started before the scheduler. The wait on AllDelivered is capped at 10
            // seconds, so a stalled device fails the test instead of hanging it.
            task.Start();
            scheduler.Start();
            Assert.True(device.AllDelivered.WaitOne(10000));
            task.Stop();
        }

        /// <summary>
        /// Builds a header of four channels numbered 1 to 4 with channel 2 marked invalid, target
        /// items 11 to 14 and captions ch1 to ch4. It has one IO channel only when withIO is set,
        /// otherwise IOChannels is null. The resolution goes into both the condition and the
        /// result.
        /// </summary>
        private static IOData.OscilloscopeData NewOscData(double resolution, bool withIO)
        {
            return new IOData.OscilloscopeData
            {
                Condition = new IOData.MeasurementCondition { DataResolution = resolution },
                Channels = Enumerable.Range(1, 4).Select(no => new IOData.Channel { No = no, IsValid = no != 2, MeasuringTargetItemNo = 10 + no, Caption = "ch" + no, Unit = "" }).ToList(),
                IOChannels = withIO ? new List<IOData.IOChannel> { new IOData.IOChannel { No = 1, MeasuringTargetItemNo = 7, MeasuringTargetName = "io" } } : null,
                MeasurementResult = new IOData.MeasurementResult { DataResolution = resolution },
            };
        }

        /// <summary>
        /// Copies each sample's channel values to an array so that the expected and actual samples
        /// are compared element by element.
        /// </summary>
        private static short[][] Channels(List<MeasurementData> list)
        {
            return list.Select(d => d.ChannelDataList.ToArray()).ToArray();
        }

        [Fact]
        public void MeasurementFollowsTheDeviceAndItsLogFilesReadBack()
        {
            ShippedApp.Run(MeasureAndLog);
        }

        /// <summary>
        /// A measurement through the factory's service on the simulated driver: channel 1 the speed
        /// target of the shipped settings (a long), channel 2 unused, channels 3 and 4 words (channel 4
        /// a bit). After the first 8 samples the device's values change; after 24 the screen stops.
        /// </summary>
        private static void MeasureAndLog()
        {
            // Before measuring, the simulated driver gets the values the four channels and the
            // unit memory will read: R6500 (a long) is -1234, D0200 is 7, D0201 is 1 and D0100 is
            // 0x21, that is 33.
            ConnectingDevice connection = ShippedApp.Connect();
            var usb = new ZalroRo.Usb.Usb();
            usb.WriteWordData("D0100", 0x21);
            usb.WriteLongData("R6500", -1234);
            usb.WriteWordData("D0200", 7);
            usb.WriteWordData("D0201", 1);
            string dir = NewDir();
            var service = ZalroRo.Service.ServiceFactory.Instance.GetService<IOscilloscopeService>(connection);
            service.Condition.DataResolution = 1000;   // 1 ms per sample
            service.Condition.MaxStorageTime = 100;
            service.Condition.CH4bit = -1;
            // The channel list is cleared first so the four conditions added next are channels 1
            // to 4 in this order.
            service.Condition.ClearChannelCondition();
            // Each tuple is (address, IsValid, IsWordAccess). The invalid word channel D0000 is
            // channel 2, which reads 0 throughout.
            foreach (var channel in new[] { ("R6500", true, false), ("D0000", false, true), ("D0200", true, true), ("D0201", true, true) })
            {
                service.Condition.AddChannelCondition(new ChannelMeasurmentCondition { DeviceAddress = channel.Item1, IsValid = channel.Item2, IsWordAccess = channel.Item3, MaxValue = 10000 });
            }
            IOscilloscope task = service.CreateTask(0, 0);
            task.UnitMemory = new MemoryRange(new DeviceAddress("D0100"), DeviceValueTypes.Word);
            task.DeviceStatusMemoryList = new List<MemoryRange>();
            task.AlarmStatusMemoryList = new List<MemoryRange>();
            task.EncoderStatusMemoryList = new List<MemoryRange>();
            task.MotorStatusMemoryList = new List<MemoryRange>();
            // count numbers the DataRecieved events. After the 8th, the driver values change, so
            // the expected data is 8 old samples then 16 new ones.
            int count = 0;
            task.DataRecieved += (s, e) =>
            {
                if (++count == 8)
                {
                    usb.WriteLongData("R6500", 300);
                    usb.WriteWordData("D0200", -5);
                    usb.WriteWordData("D0201", 0);
                }
                // Stop is set only on the 24th event, which ends the run at 24 samples.
                e.Stop = count == 24;
            };

            IOscilloLogger logger = service.CreateLogger();
            // Any logging error is kept so the test can assert that none occurred, instead of
            // losing it on the logger's event.
            ServiceException loggingError = null;
            logger.LoggingError += (s, e) => loggingError = e.Exception;
            // With 1 ms per sample and 16 per file, the 24 samples go to run_0001 (16 samples from
            // time 0) and run_0002 (8 samples from time 16).
            logger.Start(task, new LoggingOscilloData
            {
                OscData = NewOscData(1000, false),
                FilePath = Path.Combine(dir, "run.xml"),
                StorageTimePerFile = 16,                // 16 samples per file
                LoggingDataQueueSize = 100,
                StatusProvider = new StatusTable(),
            });
            // TaskStopped sets the event, so the wait below returns when the run ends, or fails
            // after 10 seconds.
            var stopped = new ManualResetEvent(false);
            task.TaskStopped += (s, e) => stopped.Set();
            task.Start();
            Assert.True(stopped.WaitOne(10000), "The measurement did not end.");
            // The log files are read only after the logger has stopped writing them.
            logger.WaitForStop();

            // 8 samples of the first values followed by 16 of the changed ones, with channel 2 at
            // 0 in both.
            short[][] expected = Enumerable.Repeat(new short[] { -1234, 0, 7, 1 }, 8).Concat(Enumerable.Repeat(new short[] { 300, 0, -5, 0 }, 16)).ToArray();
            Assert.Null(loggingError);
            // The unit word written at D0100 comes back as 0x21 here and as its decimal text "33"
            // in the log file's device status.
            Assert.Equal(0x21, task.StoppedData.UnitValue);
            Assert.Equal(expected, Channels(task.MeasuredDataList));

            InputOscilloData first = service.ReadOscilloDataFile(Path.Combine(dir, "run_0001.xml"));
            InputOscilloData second = service.ReadOscilloDataFile(Path.Combine(dir, "run_0002.xml"));
            // 24 samples fill one 16-sample file and part of a second, so no third file exists.
            Assert.False(File.Exists(Path.Combine(dir, "run_0003.xml")));
            Assert.Equal(0, first.StartTime);
            Assert.Equal(16, second.StartTime);
            Assert.Equal(expected, Channels(first.MeasurementDataList.Concat(second.MeasurementDataList).ToList()));
            Assert.Equal(1000, second.OscData.Condition.DataResolution);
            Assert.Equal("33", second.OscData.DeviceStatusList.Single().Data);
            ShippedApp.Disconnect(connection);
        }

        [Fact]
        public void LogFilesSplitAfterTheFullStorageTime()
        {
            string dir = NewDir();
            // Same split as the OscTest test: 4000 samples at 0.5 each span 2000 time units,
            // giving two 1000-unit files of 2000 samples.
            using (var writer = new MeasurementDataWriter(NewOscData(500, false), dir, "run", ".xml", 1000))
            {
                for (int n = 0; n < 4000; n++)
                {
                    writer.WriteData(new short[] { (short)n, 0, 0, 0 });
                }
            }

            var service = new OscilloscopeService();
            InputOscilloData first = service.ReadOscilloDataFile(Path.Combine(dir, "run_0001.xml"));
            InputOscilloData second = service.ReadOscilloDataFile(Path.Combine(dir, "run_0002.xml"));
            Assert.Equal(2000, first.MeasurementDataList.Count);    // 0.5 per sample, 1000 per file
            Assert.Equal(1000, second.StartTime);
            Assert.Equal(2000, second.MeasurementDataList[0].ChannelDataList[0]);
            Assert.False(File.Exists(Path.Combine(dir, "run_0003.xml")));
        }

        [Fact]
        public void SavedFileWithIODataOpensAgain()
        {
            var service = new OscilloscopeService();
            string path = Path.Combine(NewDir(), "saved.xml");
            var main = new List<MeasurementData>();
            var io = new List<MeasurementIOData>();
            for (int n = 0; n < 5; n++)
            {
                var d = new MeasurementData();
                var i = new MeasurementIOData();
                for (int ch = 0; ch < 4; ch++) d.ChannelDataList[ch] = OscilloDevice.Value(n, ch);
                // IO channel ch is 1 only in sample n = ch, so each of the five samples sets a
                // different IO bit and a reordering would show.
                for (int ch = 0; ch < 8; ch++) i.ChannelDataList[ch] = (short)(n == ch ? 1 : 0);
                main.Add(d);
                io.Add(i);
            }
            double progress = 0;
            // A fractional resolution (62.5) and a negative start time (-0.125) are written to
            // show both come back unchanged.
            service.WriteOscilloDataFile(new OutputOscilloData { OscData = NewOscData(62.5, true), MeasurementDataList = main, MeasurementIODataList = io, FilePath = path, StartTime = -0.125 }, ref progress);

            InputOscilloData read = service.ReadOscilloDataFile(path);
            Assert.Equal(-0.125, read.StartTime);
            Assert.Equal(Channels(main), Channels(read.MeasurementDataList));
            Assert.Equal(io.Select(d => d.ChannelDataList), read.MeasurementIODataList.Select(d => d.ChannelDataList));
            Assert.Equal("io", read.OscData.IOChannels.Single().MeasuringTargetName);
            Assert.Equal(62.5, read.OscData.Condition.DataResolution);

            // Reading only the condition leaves MeasurementDataList null but keeps all four
            // channel definitions.
            InputOscilloData condition = service.ReadConditionFromOscilloDataFile(path);
            Assert.Null(condition.MeasurementDataList);
            Assert.Equal(4, condition.OscData.Channels.Count);

            // Overwriting the file with plain text makes the next read throw a ServiceException
            // with the XML read error key.
            File.WriteAllText(path, "not a waveform file");
            Assert.Equal("commonDialogErrorReadXml", Assert.Throws<ServiceException>(() => service.ReadOscilloDataFile(path)).MessageKey);
        }

        [Fact]
        public void CsvExportConvertsEachChannelAndListsOldestFirst()
        {
            var service = new OscilloscopeService();
            string path = Path.Combine(NewDir(), "export.csv");
            var main = new List<MeasurementData>();
            for (int n = 0; n < 3; n++)
            {
                var d = new MeasurementData();
                for (int ch = 0; ch < 4; ch++) d.ChannelDataList[ch] = OscilloDevice.Value(n, ch);
                main.Add(d);
            }
            // One converter per channel, in channel order: channel 1 is divided by 10 with one
            // decimal under the invariant culture, so a dot is printed whatever the machine's
            // culture; channel 3 gets an x prefix and channel 4 is negated.
            var converters = new List<DeviceValueToCsvValue>
            {
                v => (v / 10.0).ToString("0.0", System.Globalization.CultureInfo.InvariantCulture),
                v => v.ToString(), v => "x" + v, v => (-v).ToString(),
            };
            double progress = 0;
            // StartTime 1 with resolution 500 gives row times 1, 1.5 and 2.
            service.WriteCsvFile(new OutputOscilloData { OscData = NewOscData(500, false), MeasurementDataList = main, FilePath = path, StartTime = 1 }, converters, ref progress);

            string[] lines = File.ReadAllLines(path);
            Assert.Equal("NAME,export", lines[0]);
            Assert.StartsWith("DEF,13,,,", lines[1]);          // channels 1, 3, 4 valid: bits 1 + 4 + 8
            // The last three lines are the DAT rows, first sample first. Invalid channel 2 still
            // gets a column (-99, -89, -79).
            Assert.Equal(new[] { "DAT,1,-10.0,-99,x-98,97", "DAT,1.5,-9.0,-89,x-88,87", "DAT,2,-8.0,-79,x-78,77" }, lines.Skip(lines.Length - 3));
            Assert.Equal(100, progress);
        }

        [Fact]
        public void ConditionSizesFollowResolutionTriggerDelayAndInfiniteMode()
        {
            // With resolution 62.5 taken as 0.0625 per sample, MeasuringTime 10 gives 10 / 0.0625
            // = 160 samples and MaxStorageTime 20 gives 320.
            var condition = new MeasurementCondition { DataResolution = 62.5, MeasuringTime = 10, MaxStorageTime = 20, WaitIntervalCoefficient = 2, EmptyInterval = 30 };
            condition.Trigger.DelayTime = 1.03;                 // 16.48 samples
            Assert.Equal(160, condition.CaluculateMeasurementDataSize());
            // The 16.48 delay samples add 16 to the 160 measured ones, giving 176.
            Assert.Equal(176, condition.CalculateTriggerDataSize());
            Assert.Equal(160, condition.CalculateMaxRecievedDataSize());
            condition.IsInfinityMeasuring = true;
            // In infinite mode the maximum follows MaxStorageTime (320) instead of MeasuringTime
            // (160).
            Assert.Equal(320, condition.CalculateMaxRecievedDataSize());
            // The wait with true is resolution × coefficient (62.5 × 2 = 125), and with false it
            // is EmptyInterval (30).
            Assert.Equal(125, condition.GetWaitInterval(true));
            Assert.Equal(30, condition.GetWaitInterval(false));

            condition.AddChannelCondition(new ChannelMeasurmentCondition { IsValid = true, TriggerThreshold = -5 });
            // The added condition is one object seen through both ChannelList and
            // ChannelConditions, and the clear empties it.
            Assert.Same(condition.ChannelList[0], condition.ChannelConditions[0]);
            condition.ClearChannelCondition();
            Assert.Empty(condition.ChannelConditions);
        }

        [Fact]
        public void DeviceLimitsAreReadThroughTheScheduler()
        {
            var device = new OscilloDevice(0);
            device.Memory["D0942"] = 8000;
            // The rated torque is stored as the int bit pattern of the float 2.5, so the service
            // has to read those bits back as a float.
            device.Memory["D2110"] = BitConverter.ToInt32(BitConverter.GetBytes(2.5f), 0);
            device.Memory["R5026"] = 42;
            device.Memory["D0930"] = 0x4;
            WithScheduler(device, scheduler =>
            {
                var service = new OscilloscopeService();
                service.Initialize(scheduler, null);
                // The scheduler is started before the queries, since every value below is read
                // from the device through it.
                scheduler.Start();
                // The device holds 8000, 2.5f's bits and 42, and the service is expected to return
                // 125, 2.5 and 420.
                Assert.Equal(125, service.ReceiveMinDataCycle());
                Assert.Equal(2.5f, service.RecieveRatedTorque());
                Assert.Equal(420, service.RecieveMaxCurrent());
                var range = new MemoryRange(new DeviceAddress("D0930"), DeviceValueTypes.Word);
                // With 0x4 at D0930, target 3 is expected to be supported and target 2 not.
                Assert.True(service.IsSupportedMeasuringTarget(range, 3));
                Assert.False(service.IsSupportedMeasuringTarget(range, 2));
                // 0f == -0f is true under float equality, yet IsSameRatedTorque is expected to
                // tell the two apart.
                Assert.False(service.IsSameRatedTorque(0f, -0f));
            });
        }
    }
}
