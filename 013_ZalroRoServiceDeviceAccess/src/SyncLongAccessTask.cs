using ZalroRo.DeviceControls;

namespace ZalroRo.Service.DeviceAccess
{
    using DeviceConnection = ZalroRo.DeviceControls.DeviceConnection;

    /// <summary>
    /// 同期ロングアクセスタスク
    /// </summary>
    public class SyncLongAccessTask : SyncDeviceAccessTask<int>
    {
        /// <summary>
        /// コンストラクター
        /// </summary>
        /// <param name="deviceAddress">デバイスアドレス</param>
        public SyncLongAccessTask(string deviceAddress)
            : base( deviceAddress )
        {
        }

        /// <summary>
        /// データ受信
        /// </summary>
        /// <param name="deviceConnection">デバイスコネクション。</param>
        /// <param name="deviceAddress">受信するデバイスアドレス。</param>
        protected override void RecieveData(DeviceConnection deviceConnection, string deviceAddress)
        {
            // Stores the 32-bit read in recievedData_, which Recieve returns after the task stops.
            recievedData_ = deviceConnection.ReadLongData( deviceAddress );
        }

        /// <summary>
        /// データ送信
        /// </summary>
        /// <param name="deviceConnection">デバイスコネクション。</param>
        /// <param name="deviceAddress">送信するデバイスアドレス。</param>
        /// <param name="value">送信データ。</param>
        protected override void SendData(DeviceConnection deviceConnection, string deviceAddress, int value)
        {
            // Writes the full 32-bit value in one call; it is the value_ that Send stored before
            // setting the command.
            deviceConnection.WriteLongData( deviceAddress, value );
        }
    }
}
