/*
 * Event arguments that carry a one-word status value, held as an int.
 */
namespace ZalroRo.Service.Parameter
{
    /// <summary>1ワードステータス送信イベント引数</summary>
    public class WordStatusSendEventArgs : StatusSendEventArgs<int>
    {
        /// <summary>
        /// Wordステータス
        /// </summary>
        public override int Status { get; set; }


        /// <summary>
        /// Sets nothing itself, so Unit starts at zero and the other properties keep their
        /// defaults.
        /// </summary>
        public WordStatusSendEventArgs()
        {

        }
    }

}
