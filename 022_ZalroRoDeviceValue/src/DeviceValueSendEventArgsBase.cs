using System;

namespace ZalroRo.DeviceValue
{
    /// <summary>
    /// 値送信イベントの引数情報の基底クラスです。
    /// </summary>
    public abstract class DeviceValueSendEventArgsBase : EventArgs
    {
        /// <summary>
        /// 送信先頭デバイスを取得、または設定します。
        /// </summary>
        public DeviceAddress InitialAddress { get; set; }

        /// <summary>
        /// データ送信件数を取得または設定します。
        /// </summary>
        public int SendCount { get; set; }

        /// <summary>
        /// 新しいインスタンスを生成します。
        /// </summary>
        protected DeviceValueSendEventArgsBase()
        {
            // Starts with an empty address so CopyFrom can write into it without a null check.
            InitialAddress = new DeviceAddress();
        }

        /// <summary>
        /// 送信先頭アドレスを再設定します。
        /// </summary>
        /// <param name="initialAddress">送信先頭デバイス</param>
        /// <param name="SendCount">送信件数</param>
        public void CopyFrom(DeviceAddress initialAddress, int SendCount)
        {
            // Copies the fields into the existing address object, so the caller's address stays
            // independent of this one.
            this.InitialAddress.CopyFrom(initialAddress);
            // The count is stored as given and is not checked against the length of Values.
            this.SendCount = SendCount;
        }
    }
}
