namespace ZalroRo.Service.Status
{
    using ZalroRo.DeviceControlTask;

    /// <summary>
    /// 状態監視タスクを表すインターフェースです。
    /// </summary>
    public interface IMonitorStatus : ITask
    {
        /// <summary>
        /// ビット状態を受信した場合に発生します。
        /// </summary>
        event BitStatusRecievedEventHandler BitStatusRecieved;

        /// <summary>
        /// ワード状態を受信した場合に発生します。
        /// </summary>
        event WordStatusRecievedEventHandler WordStatusRecieved;

        /// <summary>
        /// ロング状態を受信した場合に発生します。
        /// </summary>
        event LongStatusRecievedEventHandler LongStatusRecieved;
    }
}
