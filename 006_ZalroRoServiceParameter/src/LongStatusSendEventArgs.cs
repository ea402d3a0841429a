/*
 * Event arguments that carry a two-word status value, held as an int.
 */
namespace ZalroRo.Service.Parameter
{
    /// <summary>2ワードステータス送信イベント引数</summary>
    public class LongStatusSendEventArgs : StatusSendEventArgs<int>
    {
        /// <summary>
        /// DWordステータス
        /// </summary>
        public override int Status { get; set; }


        /// <summary>
        /// Sets nothing itself, so Unit starts at zero and the other properties keep their
        /// defaults.
        /// </summary>
        public LongStatusSendEventArgs()
        {

        }
    }
}
