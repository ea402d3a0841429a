/*
 * Marks device-communication failures: TaskBase wraps DeviceControlException in it, and
 * TaskScheduler routes it to the failing task's NotifyConnectionError instead of dropping the
 * task.
 */
using ZalroRo.DeviceControls;
using ZalroRo.SystemCommon;
using System;

namespace ZalroRo.DeviceControlTask
{
    public class ConnectionException : ZalroRoException
    {
        public ConnectionException(string messageKey, params object[] messageArgs) : base(messageKey, messageArgs) { }
        public ConnectionException(Exception innerException, string messageKey, params object[] messageArgs) : base(innerException, messageKey, messageArgs) { }
    }
}
