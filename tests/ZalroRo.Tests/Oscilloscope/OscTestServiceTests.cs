/*
 * Checks the OscTest service on the same simulated device and temporary folders as the
 * oscilloscope tests, using their NewDir, WithScheduler and Measure helpers. One test logs a
 * measured run while a task reads the device, then reads the first log file back. One drives
 * MeasurementDataWriter directly to show where a log is split into numbered files. One writes a
 * CSV export and checks its sample rows.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;
using ZalroRo.DeviceValue;
using ZalroRo.Service.Oscilloscope;
using ZalroRo.Service.OscTest;
using ZalroRo.Service.OscTest.Implementation;
using IOData = ZalroRo.Service.IOData.OscTest;

namespace ZalroRo.Tests.Oscilloscope
{
    public class OscTestServiceTests
    {
        [Fact]
        public void MeasuredRunIsLoggedAndReadBack()
        {
            // The simulated device is built with 2, the value it is expected to report as Select
            // once the run ends.
            var device = new OscilloDevice(2);
            // D100 becomes the task's unit memory below, and its 5 is expected back as the log
            // file's single device status.
            device.Memory["D100"] = 5;
            string dir = OscilloscopeServiceTests.NewDir();
            OscilloscopeServiceTests.WithScheduler(device, scheduler =>
            {
                var service = new OscTestService();
                service.Initialize(scheduler, null);
                service.Condition.DataResolution = 250;
                service.Condition.MaxStorageTime = 100;
                IOscTestscope task = service.CreateTask(servoAmplifierNo: 0, uNo: 0);
                task.UnitMemory = new MemoryRange(new DeviceAddress("D100"), DeviceValueTypes.Word);
                // The status memory lists are given empty lists, so only the unit word at D100 is
                // given an address.
                task.DeviceStatusMemoryList = new List<MemoryRange>();
                task.AlarmStatusMemoryList = new List<MemoryRange>();
                task.EncoderStatusMemoryList = new List<MemoryRange>();
                task.MotorStatusMemoryList = new List<MemoryRange>();

                var logger = service.CreateLogger();
                // The logger is attached before Measure starts the task. The path test.osc is read
                // back below as test_0001.osc, the numbered name of the first file.
                logger.Start((IOscilloscope)task, new ZalroRo.Service.OscTest.LoggingOscilloData
                {
                    OscData = new IOData.OscTestData
                    {
                        Condition = new IOData.MeasurementCondition { DataResolution = 250 },
                        Channels = new List<IOData.Channel> { new IOData.Channel { No = 1, IsValid = true } },
                        MeasurementResult = new IOData.MeasurementResult { DataResolution = 250 },
                    },
                    FilePath = Path.Combine(dir, "test.osc"),
                    StorageTimePerFile = 1000,
                    LoggingDataQueueSize = 100,
                    StatusProvider = new StatusTable(),
                });
                OscilloscopeServiceTests.Measure(scheduler, task, device);
                // WaitForStop lets the logger finish writing before its file is opened.
                logger.WaitForStop();

                Assert.Equal(2, device.Select);
                // The IO samples the device handed out must equal what the task collected, sample
                // by sample.
                Assert.Equal(device.IOSamples, task.MeasuredIODataList.Select(d => d.ChannelDataList));
                var read = service.ReadOscilloDataFile(Path.Combine(dir, "test_0001.osc"));
                Assert.Equal(device.Samples, read.MeasurementDataList.Select(d => d.ChannelDataList));
                Assert.Equal(250, read.OscData.Condition.DataResolution);
                Assert.Equal("5", read.OscData.DeviceStatusList.Single().Data);
            });
        }

        [Fact]
        public void LogFilesSplitAfterTheFullStorageTime()
        {
            string dir = OscilloscopeServiceTests.NewDir();
            var oscData = new IOData.OscTestData
            {
                Condition = new IOData.MeasurementCondition { DataResolution = 500 },
                Channels = new List<IOData.Channel> { new IOData.Channel { No = 1, IsValid = true } },
                MeasurementResult = new IOData.MeasurementResult { DataResolution = 500 },
            };
            // 4000 samples at resolution 500 (0.5 time units each) span 2000 units; with 1000
            // units per file this makes two files of 2000 samples.
            using (var writer = new MeasurementDataWriter(oscData, dir, "test", ".osc", 1000))
            {
                for (int n = 0; n < 4000; n++)
                {
                    writer.WriteData(new short[] { (short)n, 0, 0, 0 });
                }
            }

            var service = new OscTestService();
            var first = service.ReadOscilloDataFile(Path.Combine(dir, "test_0001.osc"));
            var second = service.ReadOscilloDataFile(Path.Combine(dir, "test_0002.osc"));
            Assert.Equal(2000, first.MeasurementDataList.Count);    // 0.5 per sample, 1000 per file
            // The second file starts at 1000 (2000 samples × 0.5), and its first sample is the one
            // written with n = 2000.
            Assert.Equal(1000, second.StartTime);
            Assert.Equal(2000, second.MeasurementDataList[0].ChannelDataList[0]);
            // The 4000 samples fill exactly two files, so no third file is started.
            Assert.False(File.Exists(Path.Combine(dir, "test_0003.osc")));
        }

        [Fact]
        public void CsvSampleRowsRunOldestFirstLikeTheLogFile()
        {
            string path = Path.Combine(OscilloscopeServiceTests.NewDir(), "export.csv");
            var samples = new List<MeasurementData>();
            for (int n = 0; n < 3; n++)
            {
                var d = new MeasurementData();
                d.ChannelDataList[0] = (short)(10 * n);
                samples.Add(d);
            }
            // StartTime 1 with resolution 500 puts the three rows at times 1, 1.5 and 2.
            var output = new ZalroRo.Service.OscTest.OutputOscilloData
            {
                OscData = new IOData.OscTestData
                {
                    Condition = new IOData.MeasurementCondition { DataResolution = 500 },
                    Channels = new List<IOData.Channel> { new IOData.Channel { No = 1, IsValid = true } },
                },
                MeasurementDataList = samples,
                FilePath = path,
                StartTime = 1,
            };
            // Each of the four converters prints the raw value, so the rows show the stored
            // numbers unchanged.
            new OscTestService().WriteCsvFile(output, Enumerable.Repeat<DeviceValueToCsvValue>(v => v.ToString(), 4).ToList());

            // Only DAT rows are compared, and the sample added first (0) must come first.
            Assert.Equal(new[] { "DAT,1,0,0,0,0", "DAT,1.5,10,0,0,0", "DAT,2,20,0,0,0" }, File.ReadAllLines(path).Where(l => l.StartsWith("DAT")));
        }
    }
}
