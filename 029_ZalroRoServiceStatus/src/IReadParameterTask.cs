namespace ZalroRo.Service.Status
{
    using ZalroRo.DeviceControlTask;

    /// <summary>
    /// パラメータ取得タスクを表すインターフェースです。
    /// </summary>
    public interface IReadParameterTask : ITask
    {
        /// <summary>
        /// ロング状態を受信した場合に発生します。
        /// </summary>
        event LongStatusRecievedEventHandler LongStatusRecieved;

        /// <summary>
        /// ワード状態を受信した場合に発生します。
        /// </summary>
        event WordStatusRecievedEventHandler WordStatusRecieved;
    }
}
