/*
 * Holds the typed value array for a block to send, preallocated to dataSize so it can be filled by
 * index; the start address and count live in the base class.
 */
namespace ZalroRo.DeviceValue
{
    /// <summary>
    /// 値送信イベントの引数情報です。
    /// </summary>
    /// <typeparam name="T">デバイスの値型</typeparam>
    public abstract class DeviceValueSendEventArgs<T> : DeviceValueSendEventArgsBase
    {
        /// <summary>
        /// デバイスの値リストを取得、または設定します。
        /// </summary>
        public T[] Values { get; set; }

        protected DeviceValueSendEventArgs(int dataSize)
        {
            Values = new T[dataSize];
        }
    }
}
