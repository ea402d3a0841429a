namespace ZalroRo.DeviceValue
{
    /// <summary>
    /// ビット値受信イベントの引数情報です。
    /// </summary>
    public class BitValueRecievedEventArgs : DeviceValueRecievedEventArgs<byte>
    {
        /// <summary>
        /// 新しいインスタンスを生成します。
        /// </summary>
        public BitValueRecievedEventArgs(int dataSize) : base(dataSize)
        {
        }
    }
}
