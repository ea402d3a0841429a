/*
 * Event arguments carrying an int status, passed to LongStatusRecievedEventHandler subscribers.
 */
namespace ZalroRo.Service.Status
{
    public class LongStatusRecievedEventArgs : StatusRecievedEventArgs<int>
    {
        public override int Status { get; set; }
    }
}
