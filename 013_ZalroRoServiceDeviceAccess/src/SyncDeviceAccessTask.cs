/*
 * Base for tasks that perform one synchronous read or write on a device connection and hand the
 * outcome back to the calling thread. The caller's Recieve or Send sets command_ through
 * SyncExecute, then calls WaitForStop. OnTaskExecute, given a DeviceConnection, dispatches on
 * command_ to the subclass's RecieveData or SendData and returns TASK_END. Data, the command and
 * any connection error pass between the two sides only through the instance fields, and a stored
 * ConnectionException reaches the caller as a ServiceException.
 */
using ZalroRo.DeviceControlTask;
using ZalroRo.DeviceControls;
using ZalroRo.SystemCommon;

namespace ZalroRo.Service.DeviceAccess
{
    using DeviceConnection = ZalroRo.DeviceControls.DeviceConnection;

    /// <summary>
    /// 同期デバイスアクセスタスク
    /// </summary>
    /// <typeparam name="T">データ型</typeparam>
    public abstract class SyncDeviceAccessTask<T> : TaskBase
    {
        /// <summary>
        /// 受信データ。
        /// </summary>
        protected T recievedData_;

        /// <summary>
        /// 送信データ。
        /// </summary>
        protected T value_;

        /// <summary>
        /// デバイスアドレス。
        /// </summary>
        protected string deviceAddress_ = string.Empty;

        /// <summary>
        /// コマンド。
        /// </summary>
        private SyncDeviceAccessCommands command_;

        /// <summary>
        /// 接続エラーが発生した場合の例外。
        /// </summary>
        private ConnectionException exception_;

        /// <summary>
        /// データ受信
        /// </summary>
        /// <param name="deviceConnection">デバイスコネクション。</param>
        /// <param name="deviceAddress">受信するデバイスアドレス。</param>
        protected abstract void RecieveData(DeviceConnection deviceConnection, string deviceAddress);

        /// <summary>
        /// データ送信
        /// </summary>
        /// <param name="deviceConnection">デバイスコネクション。</param>
        /// <param name="deviceAddress">送信するデバイスアドレス。</param>
        /// <param name="value">送信データ。</param>
        protected abstract void SendData(DeviceConnection deviceConnection, string deviceAddress, T value);

        /// <summary>
        /// コンストラクター
        /// </summary>
        /// <param name="deviceAddress">デバイスアドレス。</param>
        protected SyncDeviceAccessTask(string deviceAddress)
            : base( 0, 0 )
        {
            deviceAddress_ = deviceAddress;
        }

        /// <summary>
        /// タスクが実行されたときに実行する処理。
        /// </summary>
        /// <param name="deviceConnection">デバイスコネクション。</param>
        public override int OnTaskExecute(DeviceConnection deviceConnection)
        {
            // command_ starts as NotAccess, the enum's zero value, so a run before Recieve or Send
            // has set a command takes the default branch and returns TASK_INTERVAL_DEFAULT without
            // touching the device.
            switch ( command_ )
            {
                case SyncDeviceAccessCommands.Recieve:
                    RecieveData( deviceConnection, deviceAddress_ );
                    break;
                case SyncDeviceAccessCommands.Send:
                    SendData( deviceConnection, deviceAddress_, value_ );
                    break;
                default:
                    return TASK_INTERVAL_DEFAULT;
            }

            // Reached only after one RecieveData or SendData call, so each command causes a single
            // device access before the task returns TASK_END.
            return TASK_END;
        }

        /// <summary>
        /// 接続エラーが発生するときに実行する処理。
        /// </summary>
        /// <param name="e">接続例外。</param>
        /// <param name="isErrorReported">エラー通知が行われたかどうかを指定します。（<c>true</c> の場合はエラー通知が行われてていることを意味する。<c>false</c> の場合はエラー通知が行われていないことを意味する。）</param>
        protected override int OnConnectionError(ConnectionException e, ref bool isErrorReported)
        {
            base.OnConnectionError( e, ref isErrorReported );
            // The error is stored instead of thrown, and the task ends, so the caller waiting in
            // Recieve or Send can raise it once WaitForStop returns.
            exception_ = e;
            return TASK_END;
        }

        /// <summary>
        /// データを受信する。
        /// </summary>
        /// <returns>受信データ。</returns>
        public T Recieve()
        {
            SyncExecute( () => command_ = SyncDeviceAccessCommands.Recieve );
            WaitForStop();
            // Checked after the wait and before returning recievedData_, so a failed read throws
            // instead of returning the default or an older value.
            ThrowExceptionIfConnectionErrorOccured();
            return recievedData_;
        }

        /// <summary>
        /// データを送信する。
        /// </summary>
        /// <param name="value">送信データ。</param>
        public void Send(T value)
        {
            // value_ must be set before the command, because OnTaskExecute passes value_ to
            // SendData as soon as it sees the Send command.
            value_ = value;
            SyncExecute( () => command_ = SyncDeviceAccessCommands.Send );
            WaitForStop();
            ThrowExceptionIfConnectionErrorOccured();
        }

        /// <summary>
        /// デバイス接続エラーが発生した場合は例外をスローする。
        /// </summary>
        private void ThrowExceptionIfConnectionErrorOccured()
        {
            if ( exception_ != null )
            {
                // The ServiceException is built from the stored ConnectionException together with
                // its MessageKey and MessageArgs.
                var exception = new ServiceException( exception_, exception_.MessageKey, exception_.MessageArgs );
                // Cleared before throwing so a later Recieve or Send on the same task does not
                // raise this error again.
                exception_ = null;
                throw exception;
            }
        }
    }

    /// <summary>
    /// 同期デバイスアクセスコマンド
    /// </summary>
    public enum SyncDeviceAccessCommands
    {
        /// <summary>
        /// アクセスなし
        /// </summary>
        NotAccess = 0,
        /// <summary>
        /// 受信
        /// </summary>
        Recieve = 1,
        /// <summary>
        /// 送信
        /// </summary>
        Send = 2,
    }
}
