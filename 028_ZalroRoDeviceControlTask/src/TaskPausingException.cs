/*
 * Raised from TaskScheduler.PauseAllTask when a task fails to end during a pause; it wraps that
 * failure and keeps its message key and arguments.
 */
using ZalroRo.DeviceControls;
using ZalroRo.SystemCommon;
using System;

namespace ZalroRo.DeviceControlTask
{
    public class TaskPausingException : ZalroRoException
    {
        public TaskPausingException(string messageKey, params object[] messageArgs) : base(messageKey, messageArgs) { }
        public TaskPausingException(Exception innerException, string messageKey, params object[] messageArgs) : base(innerException, messageKey, messageArgs) { }
    }
}
