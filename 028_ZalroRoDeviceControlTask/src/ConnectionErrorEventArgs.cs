/*
 * Carries a task's connection failure to ConnectionError handlers, which may set IsReported or
 * Stop; TaskBase.OnConnectionError reads both back after the handlers return.
 */
using ZalroRo.SystemCommon;
using System;

namespace ZalroRo.DeviceControlTask
{
    public class ConnectionErrorEventArgs : EventArgs
    {
        public TaskBase Task { get; private set; }
        public ConnectionException Exception { get; private set; }
        public bool IsReported { get; set; }
        public bool Stop { get; set; }

        public ConnectionErrorEventArgs(TaskBase task, ConnectionException e, bool isReported)
        {
            Task = task;
            Exception = e;
            IsReported = isReported;
            Stop = false;
        }
    }
}
