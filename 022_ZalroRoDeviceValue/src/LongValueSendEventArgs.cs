namespace ZalroRo.DeviceValue
{
    /// <summary>
    /// ロング値送信イベントの引数情報です。
    /// </summary>
    public class LongValueSendEventArgs : DeviceValueSendEventArgs<int>
    {
        /// <summary>
        /// 新しいインスタンスを生成します。
        /// </summary>
        public LongValueSendEventArgs(int dataSize) : base(dataSize)
        {
        }
    }
}
