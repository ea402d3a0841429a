/*
 * Checks that an IO bit in the oscilloscope condition makes a measurement record the simulated
 * device's IO channels next to its waveform. NewTask fills the shared condition and builds the
 * task. The test then drives the task with the scheduler and Measure helpers of
 * OscilloscopeServiceTests and compares the task's lists with the device's samples.
 */
using System.Collections.Generic;
using System.Linq;
using Xunit;
using ZalroRo.DeviceValue;
using ZalroRo.Service.Oscilloscope;
using ZalroRo.Service.Oscilloscope.Implementation;

namespace ZalroRo.Tests.Oscilloscope
{
    /// <summary>
    /// The oscilloscope window's start and stop through the 053 task with the CH4 IO bit of the
    /// condition.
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
        public void AnIOBitRecordsTheIOChannelsWithTheWaveform()
        {
            var device = new OscilloDevice(2);
            OscilloscopeServiceTests.WithScheduler(device, scheduler =>
            {
                var service = new OscilloscopeService();
                service.Initialize(scheduler, null);
                // 1 << 2 sets only bit 2, the value 4, as the CH4 IO bit.
                IOscilloscope task = NewTask(service, 1 << 2);

                OscilloscopeServiceTests.Measure(scheduler, task, device);

                Assert.Equal(1, device.Select);
                // Each device IO sample array must equal, in order, the channel data of the
                // measured IO entry at the same index.
                Assert.Equal(device.IOSamples, task.MeasuredIODataList.Select(d => d.ChannelDataList.ToArray()));
                // The waveform list still holds one entry per device sample, so recording IO does
                // not replace it.
                Assert.Equal(device.Samples.Count, task.MeasuredDataList.Count);
            });
        }
    }
}
