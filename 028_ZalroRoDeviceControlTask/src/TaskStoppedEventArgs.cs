/*
 * Empty payload for TaskStopped, raised once NotifyTaskEnd marks a task Stopped.
 */
using System;

namespace ZalroRo.DeviceControlTask
{
    public class TaskStoppedEventArgs : EventArgs { }
}
