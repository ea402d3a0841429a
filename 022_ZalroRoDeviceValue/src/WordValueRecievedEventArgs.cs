namespace ZalroRo.DeviceValue
{
    /// <summary>
    /// ワード値受信イベントの引数情報です。
    /// </summary>
    public class WordValueRecievedEventArgs : DeviceValueRecievedEventArgs<short>
    {
        /// <summary>
        /// 新しいインスタンスを生成します。
        /// </summary>
        public WordValueRecievedEventArgs(int dataSize) : base(dataSize)
        {
        }
    }
}
