using System.Collections.Generic;
using System.Linq;
using Xunit;
using ZalroRo.DeviceValue;
using ZalroRo.Service.Oscilloscope;
using ZalroRo.Service.Oscilloscope.Implementation;

namespace ZalroRo.Tests.Oscilloscope
{
    /// <summary>
    /// The oscilloscope window's start and stop through the 053 task, with the memories the view
    /// model hands it: the unit, the status groups' support flags and status lists (an empty list
    /// for a group the status settings do not define), and the CH4 IO bit of the condition.
    /// </summary>
    public class OscilloscopeMeasurementTests
    {
        private static IOscilloscope NewTask(OscilloscopeService service, int ch4bit)
        {
            service.Condition.DataResolution = 1000;
            service.Condition.MaxStorageTime = 100;
            service.Condition.CH4bit = ch4bit;
            IOscilloscope task = service.CreateTask(0, 0);
            task.UnitMemory = new MemoryRange(new DeviceAddress("D100"), DeviceValueTypes.Word);
            task.DeviceStatusMemoryList = new List<MemoryRange>();
            task.AlarmStatusMemoryList = new List<MemoryRange>();
            task.EncoderStatusMemoryList = new List<MemoryRange>();
            task.MotorStatusMemoryList = new List<MemoryRange>();
            return task;
        }

        [Fact]
        public void StopReadsTheUnitSupportFlagsAndStatusListsInOrder()
        {
            var device = new OscilloDevice(1);
            device.Memory["D100"] = 0x21;
            device.Memory["D0930"] = 0x5;
            device.Memory["R6500"] = 1234;
            device.Memory["R6502"] = 70000;
            device.Memory["R6600"] = 3;
            OscilloscopeServiceTests.WithScheduler(device, scheduler =>
            {
                var service = new OscilloscopeService();
                service.Initialize(scheduler, null);
                IOscilloscope task = NewTask(service, -1);
                task.DeviceSupportMemory = new MemoryRange(new DeviceAddress("D0930"), DeviceValueTypes.Word);
                task.DeviceStatusMemoryList = new List<MemoryRange>
                {
                    new MemoryRange(new DeviceAddress("R6500"), DeviceValueTypes.Word),
                    new MemoryRange(new DeviceAddress("R6502"), DeviceValueTypes.Long),
                };
                task.MotorStatusMemoryList = new List<MemoryRange> { new MemoryRange(new DeviceAddress("R6600"), DeviceValueTypes.Word) };

                OscilloscopeServiceTests.Measure(scheduler, task, device);

                OscilloStoppedData stopped = task.StoppedData;
                Assert.NotNull(stopped);
                Assert.True(device.IsStopped);
                Assert.Equal(0x21, stopped.UnitValue);
                Assert.Equal(0x5, stopped.DeviceSupportFlag);
                Assert.Equal(0, stopped.MotorSupportFlag);           // no support memory: not read
                Assert.Equal(new[] { 1234, 70000 }, stopped.DeviceStatusList);
                Assert.Empty(stopped.AlarmWarningStatusList);
                Assert.Empty(stopped.EncoderStatusList);
                Assert.Equal(new[] { 3 }, stopped.MotorStatusList);
            });
        }

        [Fact]
        public void AnIOBitRecordsTheIOChannelsWithTheWaveform()
        {
            var device = new OscilloDevice(2);
            OscilloscopeServiceTests.WithScheduler(device, scheduler =>
            {
                var service = new OscilloscopeService();
                service.Initialize(scheduler, null);
                IOscilloscope task = NewTask(service, 1 << 2);

                OscilloscopeServiceTests.Measure(scheduler, task, device);

                Assert.Equal(1, device.Select);
                Assert.Equal(device.IOSamples, task.MeasuredIODataList.Select(d => d.ChannelDataList.ToArray()));
                Assert.Equal(device.Samples.Count, task.MeasuredDataList.Count);
            });
        }
    }
}
