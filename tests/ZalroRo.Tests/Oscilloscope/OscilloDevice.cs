/*
 * Scripted device side for oscilloscope tests. OscilloDevice answers single-address reads and
 * writes from a dictionary and feeds oscilloscope data in batches of 8 samples until a fixed count
 * is reached, recording each delivered value for later comparison. StatusTable returns null from
 * every Recieve method and fixed lists from the Create methods.
 */
using System.Collections.Generic;
using System.Threading;
using ZalroRo.Application.Usb;
using ZalroRo.DeviceCommunication;
using ZalroRo.Service;
using ZalroRo.Service.IOData;

namespace ZalroRo.Tests.Oscilloscope
{
    /// <summary>
    /// Device side of a measurement with a known end: this communication hands out a fixed number
    /// of oscilloscope batches (8 samples each, as the receive buffer holds, with IO bits), then
    /// reports an empty buffer. Memory reads come from Memory.
    /// </summary>
    internal class OscilloDevice : IDeviceCommunication
    {
        /// <summary>
        /// Keyed by the address string exactly as given; an address never written reads as 0.
        /// </summary>
        public readonly Dictionary<string, int> Memory = new Dictionary<string, int>();
        /// <summary>
        /// Every delivered row of four channels, in delivery order. Its count also tells Deliver
        /// when the feed is finished.
        /// </summary>
        public readonly List<short[]> Samples = new List<short[]>();
        public readonly List<short[]> IOSamples = new List<short[]>();
        /// <summary>
        /// Set when a receive call finds that all batches have been delivered.
        /// </summary>
        public readonly ManualResetEvent AllDelivered = new ManualResetEvent(false);
        public OscilloCondition Condition;
        /// <summary>
        /// Stays -1 until the register call stores its select argument, which defaults to 0, so a
        /// test can tell that registration happened.
        /// </summary>
        public int Select = -1;
        public bool IsStopped;
        private readonly int batches_;

        public OscilloDevice(int batches) { batches_ = batches; }

        /// <summary>
        /// Gives a distinct value per sample and channel: sample 3, channel 2 gives 3·10 + 2 - 100
        /// = -68.
        /// </summary>
        public static short Value(int sample, int ch) { return (short)(sample * 10 + ch - 100); }

        public bool IsOpen { get; private set; }
        public bool IsDifferentDevice { get { return false; } }
        public void Open() { IsOpen = true; }
        public void Close() { IsOpen = false; }
        public void Suspend() { }
        public void Resume() { }
        /// <summary>
        /// Word reads go through the same dictionary and are cut to 16 bits.
        /// </summary>
        public short ReadWordData(string deviceAddress) { return (short)ReadLongData(deviceAddress); }
        /// <summary>
        /// The multi-word reads and writes do nothing, and this overload returns an all-zero array.
        /// </summary>
        public short[] ReadWordData(string deviceAddress, int dataSize) { return new short[dataSize]; }
        public void ReadWordData(string deviceAddress, int dataSize, short[] recievedData) { }
        public int ReadLongData(string deviceAddress) { int v; Memory.TryGetValue(deviceAddress, out v); return v; }
        public void ReadLongData(string deviceAddress, int dataSize, int[] recievedData) { }
        public void WriteWordData(string deviceAddress, short data) { Memory[deviceAddress] = data; }
        public void WriteLongData(string deviceAddress, int data) { Memory[deviceAddress] = data; }
        public void WriteWordData(ZalroRo.Application.Usb.Usb.DeviceTypes deviceType, int deviceNo, int n, int[] wordData) { }
        public void WriteLongData(ZalroRo.Application.Usb.Usb.DeviceTypes deviceType, int deviceNo, int n, int[] longData) { }
        public void RegisterOscilloMeasurementCondition(OscilloCondition condition, int select = 0) { Condition = condition; Select = select; }
        public void StartMeasuringOscillo() { }
        public void StopMeasuringOscillo() { IsStopped = true; }
        /// <summary>
        /// Both receive paths deliver the same batches, and the IO index is ignored.
        /// </summary>
        public void ReceiveOscilloData(OscilloRecieveResult result) { Deliver(result); }
        public void ReceiveOscilloDataAddIO(OscilloRecieveResult result, int index) { Deliver(result); }

        private void Deliver(OscilloRecieveResult result)
        {
            // With 2 batches, the call that finds 16 samples already delivered, and every call
            // after it, reports BufferEmpty and adds nothing.
            if (Samples.Count == batches_ * 8)
            {
                result.Status = (short)OscilloSatus.BufferEmpty;
                AllDelivered.Set();
                return;
            }
            for (int i = 0; i < 8; i++)
            {
                int n = Samples.Count;
                var sample = new short[4];
                var io = new short[8];
                // Each value goes into the caller's buffer and into Samples together, so Samples
                // matches exactly what was received.
                for (int ch = 0; ch < 4; ch++) sample[ch] = (short)(result.OscilloDataBuffer[i, ch] = Value(n, ch));
                // IO bits alternate by sample plus bit index: sample 0 gives 0,1,0,1,… and sample
                // 1 gives 1,0,1,0,…
                for (int ch = 0; ch < 8; ch++) io[ch] = (short)(result.OscilloIODataBuffer[i, ch] = (n + ch) % 2);
                Samples.Add(sample);
                IOSamples.Add(io);
            }
            // A full batch reports Logging; BufferEmpty comes only on the call after the last
            // batch.
            result.Status = (short)OscilloSatus.Logging;
        }
    }

    /// <summary>Builds the stop-time status lists the logger puts in the file footer.</summary>
    internal class StatusTable : IStatusProvider
    {
        /// <summary>
        /// One-row list whose label and caption are the given label and whose data is the value as
        /// text.
        /// </summary>
        private static List<DeviceStatus> Row(string label, int value)
        {
            return new List<DeviceStatus> { new DeviceStatus { Label = label, Caption = label, Data = value.ToString(), Unit = "" } };
        }
        public DeviceStatus RecieveStatus(string label) { return null; }
        public List<DeviceStatus> RecieveDeviceStatus() { return null; }
        public List<AlarmWarningStatus> RecieveAlarmWarningStatus() { return null; }
        public List<DeviceStatus> RecieveEncoderStatus() { return null; }
        public List<DeviceStatus> RecieveMotorStatus() { return null; }
        /// <summary>
        /// The device status is the only list with content, a single "unit" row holding unitValue;
        /// the other Create methods return empty lists.
        /// </summary>
        public List<DeviceStatus> CreateDeviceStatus(int unitValue, int supportFlagValue, List<int> dataList) { return Row("unit", unitValue); }
        public List<AlarmWarningStatus> CreateAlarmWarningStatus(int supportFlagValue, List<int> dataList) { return new List<AlarmWarningStatus>(); }
        public List<DeviceStatus> CreateEncoderStatus(int unitValue, int supportFlagValue, List<int> dataList) { return new List<DeviceStatus>(); }
        public List<DeviceStatus> CreateMotorStatus(int unitValue, int supportFlagValue, List<int> dataList) { return new List<DeviceStatus>(); }
    }
}
