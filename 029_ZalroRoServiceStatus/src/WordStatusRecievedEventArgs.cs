/*
 * Event arguments carrying a short status, passed to WordStatusRecievedEventHandler subscribers.
 */
namespace ZalroRo.Service.Status
{
    public class WordStatusRecievedEventArgs : StatusRecievedEventArgs<short>
    {
        public override short Status { get; set; }
    }
}
