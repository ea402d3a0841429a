namespace ZalroRo.DeviceValue
{
    /// <summary>
    /// ロング値受信イベントの引数情報です。
    /// </summary>
    public class LongValueRecievedEventArgs : DeviceValueRecievedEventArgs<int>
    {
        /// <summary>
        /// 新しいインスタンスを生成します。
        /// </summary>
        public LongValueRecievedEventArgs(int dataSize) : base(dataSize)
        {
        }
    }
}
