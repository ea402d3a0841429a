using System;

namespace ZalroRo.DeviceValue
{
    /// <summary>
    /// 値受信イベントの引数情報の基底クラスです。
    /// </summary>
    public abstract class DeviceValueRecievedEventArgsBase : EventArgs
    {
        /// <summary>
        /// 受信先頭デバイスを取得、または設定します。
        /// </summary>
        public DeviceAddress InitialAddress { get; set; }

        /// <summary>
        /// データ受信件数を取得または設定します。
        /// </summary>
        public int RecievedCount { get; set; }

        /// <summary>
        /// 新しいインスタンスを生成します。
        /// </summary>
        protected DeviceValueRecievedEventArgsBase()
        {
            // Starts with an empty address so CopyFrom can write into it without a null check.
            InitialAddress = new DeviceAddress();
        }

        /// <summary>
        /// 受信先頭アドレスを再設定します。
        /// </summary>
        /// <param name="initialAddress">受信先頭デバイス</param>
        /// <param name="recievedCount">受信件数</param>
        public void CopyFrom(DeviceAddress initialAddress, int recievedCount)
        {
            // Copies the fields into the existing address object instead of replacing it, so the
            // caller's address is not shared.
            this.InitialAddress.CopyFrom(initialAddress);
            // The count is stored as given and is not checked against the length of Values.
            RecievedCount = recievedCount;
        }
    }
}
