/*
 * Holds the settings for one channel: the device address text, the type and number that
 * Usb.SplitDeviceCode parses from it, a maximum value, and validity and word-access flags.
 */
using System.Diagnostics;
using ZalroRo.Common.Usb;


namespace ZalroRo.Application.Usb
{
    public class OscilloChannelCondition
    {
        public string DeviceAddress {get;set;}
        public Usb.DeviceTypes DeviceType {get;set;}
        public int DeviceNo {get;set;}
        public int MaxValue {get;set;}
        public bool IsValid {get;set;}
        public bool IsWordAccess {get;set;}
        public OscilloChannelCondition(string deviceAddress, int maxValue, bool isValid, bool isWordAccess)
        {
            // These starting values are replaced, because the called method must assign every out
            // argument.
            Usb.DeviceTypes deviceType = Usb.DeviceTypes.DeviceD;
            int no = 0;
            // A bad address only triggers Trace.Assert; construction still goes on and stores
            // whatever the out values hold.
            if (!Usb.SplitDeviceCode(deviceAddress, out deviceType, out no))
            {
                Trace.Assert(false, string.Format("Device address is invalid. deviceAddress={0}", deviceAddress));
            }
            DeviceAddress = deviceAddress;
            DeviceType = deviceType;
            DeviceNo = no;
            MaxValue = maxValue;
            IsValid = isValid;
            IsWordAccess = isWordAccess;
        }
    }
}
