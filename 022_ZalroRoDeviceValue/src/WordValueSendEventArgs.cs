namespace ZalroRo.DeviceValue
{
    /// <summary>
    /// ワード値送信イベントの引数情報です。
    /// </summary>
    public class WordValueSendEventArgs : DeviceValueSendEventArgs<int>
    {
        /// <summary>
        /// 新しいインスタンスを生成します。
        /// </summary>
        public WordValueSendEventArgs(int dataSize) : base(dataSize)
        {
        }
    }
}
