/*
 * Settable data holders for an oscilloscope measurement: a device data resolution plus a list of
 * per-channel settings. Each channel gives a device address, maximum value, validity flag and a
 * word-versus-long access flag, and the whole OscilloCondition is what
 * RegisterOscilloMeasurementCondition accepts.
 */
using System.Collections.Generic;

namespace ZalroRo.DeviceCommunication
{
    public class OscilloChannelCondition
    {
        public string DeviceAddress { get; set; }
        public int MaxValue { get; set; }
        public bool IsValid { get; set; }
        public bool IsWordAccess { get; set; }

        public OscilloChannelCondition() { }

        public OscilloChannelCondition(
            string deviceAddress, int maxValue, bool isValid, bool isWordAccess)
        {
            DeviceAddress = deviceAddress;
            MaxValue = maxValue;
            IsValid = isValid;
            IsWordAccess = isWordAccess;
        }
    }

    public class OscilloCondition
    {
        public int DeviceDataResolution { get; set; }
        public List<OscilloChannelCondition> ChannelConditions { get; set; }

        public OscilloCondition()
        {
            // Starting with an empty list lets callers add channels without a null check.
            ChannelConditions = new List<OscilloChannelCondition>();
        }

        public OscilloCondition(
            int deviceDataResolution, List<OscilloChannelCondition> chConditions)
        {
            DeviceDataResolution = deviceDataResolution;
            // Stores the caller's list reference as given, so later changes to that list show
            // through here; a null argument leaves ChannelConditions null.
            ChannelConditions = chConditions;
        }
    }
}
