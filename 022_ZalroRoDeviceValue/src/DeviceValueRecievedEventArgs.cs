/*
 * Holds the typed value array for a received block, preallocated to dataSize so handlers can fill
 * it by index; the start address and count live in the base class.
 */
namespace ZalroRo.DeviceValue
{
    /// <summary>
    /// 値受信イベントの引数情報です。
    /// </summary>
    /// <typeparam name="T">デバイスの値型</typeparam>
    public abstract class DeviceValueRecievedEventArgs<T> : DeviceValueRecievedEventArgsBase
    {
        /// <summary>
        /// デバイスの値リストを取得、または設定します。
        /// </summary>
        public T[] Values { get; set; }

        protected DeviceValueRecievedEventArgs(int dataSize)
        {
            Values = new T[dataSize];
        }
    }
}
