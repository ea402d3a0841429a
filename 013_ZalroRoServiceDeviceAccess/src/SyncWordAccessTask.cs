/*
 * Binds the generic synchronous access task to 16-bit words: reads fill recievedData_ from
 * ReadWordData and writes go through WriteWordData, both at the address held by the base class.
 */
using ZalroRo.DeviceControls;

namespace ZalroRo.Service.DeviceAccess
{
    using DeviceConnection = ZalroRo.DeviceControls.DeviceConnection;

    /// <summary>
    /// 同期ワードアクセスタスク
    /// </summary>
    public class SyncWordAccessTask : SyncDeviceAccessTask<short>
    {
        /// <summary>
        /// コンストラクター
        /// </summary>
        /// <param name="deviceAddress">デバイスアドレス</param>
        public SyncWordAccessTask(string deviceAddress)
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
            // Runs inside OnTaskExecute; the short stored here is what the base class's Recieve
            // returns after WaitForStop.
            recievedData_ = deviceConnection.ReadWordData( deviceAddress );
        }

        /// <summary>
        /// データ送信
        /// </summary>
        /// <param name="deviceConnection">デバイスコネクション。</param>
        /// <param name="deviceAddress">送信するデバイスアドレス。</param>
        /// <param name="value">送信データ。</param>
        protected override void SendData(DeviceConnection deviceConnection, string deviceAddress, short value)
        {
            // value is the value_ that the caller passed to Send before the write command was set.
            deviceConnection.WriteWordData( deviceAddress, value );
        }
    }
}
