/*
 * Event arguments carrying a byte status, passed to BitStatusRecievedEventHandler subscribers.
 */
namespace ZalroRo.Service.Status
{
    public class BitStatusRecievedEventArgs : StatusRecievedEventArgs<byte>
    {
        public override byte Status { get; set; }
    }
}
