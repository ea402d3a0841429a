/*
 * Specialises DeviceControlException for oscilloscope errors. Both constructors forward the
 * message key, arguments and optional inner exception unchanged, so catching
 * DeviceControlException also catches it.
 */
using System;

namespace ZalroRo.DeviceControls
{
    public class OscilloException : DeviceControlException
    {
        public OscilloException(string messageKey, params object[] messageArgs) :
            base(messageKey, messageArgs)
        { }

        public OscilloException(Exception innerException, string messageKey, params object[] messageArgs) :
            base(innerException, messageKey, messageArgs)
        { }
    }
}
