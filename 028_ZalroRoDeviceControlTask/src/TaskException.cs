/*
 * A ZalroRoException subtype built from a message key with format arguments, optionally wrapping
 * an inner exception; both constructors pass straight to the base.
 */
using ZalroRo.SystemCommon;
using System;

namespace ZalroRo.DeviceControlTask
{
    public class TaskException : ZalroRoException
    {
        public TaskException(string messageKey, params object[] messageArgs) : base(messageKey, messageArgs) { }
        public TaskException(Exception innerException, string messageKey, params object[] messageArgs) : base(innerException, messageKey, messageArgs) { }
    }
}
