/*
 * Contract for talking to a device: a lifecycle of Open, Close, Suspend and Resume, reads and
 * writes of 16-bit word and 32-bit long values, and oscilloscope capture. Oscilloscope use goes
 * through registering an OscilloCondition, start and stop calls, and receive calls that take a
 * caller-created OscilloRecieveResult rather than returning one.
 */
using ZalroRo.Application.Usb;

namespace ZalroRo.DeviceCommunication
{
    public interface IDeviceCommunication
    {
        bool IsOpen { get; }
        bool IsDifferentDevice { get; }
        void Open();
        void Close();
        void Suspend();
        void Resume();
        short ReadWordData(string deviceAddress);
        short[] ReadWordData(string deviceAddress, int dataSize);
        /// <summary>
        /// Fills a caller-supplied array instead of returning a new one, unlike the overload above.
        /// </summary>
        void ReadWordData(string deviceAddress, int dataSize, short[] recievedData);
        int ReadLongData(string deviceAddress);
        void ReadLongData(string deviceAddress, int dataSize, int[] recievedData);
        void WriteWordData(string deviceAddress, short data);
        void WriteLongData(string deviceAddress, int data);
        void WriteWordData(Usb.DeviceTypes deviceType, int deviceNo, int n, int[] wordData);
        void WriteLongData(Usb.DeviceTypes deviceType, int deviceNo, int n, int[] longData);
        void RegisterOscilloMeasurementCondition(OscilloCondition condition, int select = 0);
        void StartMeasuringOscillo();
        void StopMeasuringOscillo();
        void ReceiveOscilloData(OscilloRecieveResult result);
        /// <summary>
        /// OscilloRecieveResult has IO buffers only when it was built with its int constructor.
        /// </summary>
        void ReceiveOscilloDataAddIO(OscilloRecieveResult result, int index);
    }
}
