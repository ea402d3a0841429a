/*
 * Plain settable holder that pairs a direction value with its caption for IEncoderInputDirection
 * consumers.
 */
using ZalroRo.Service.DeviceConnection;

namespace ZalroRo.Service.Common.DeviceConnection
{
    public class EncoderInputDirection : IEncoderInputDirection
    {
        public EncoderInputDirection()
        {
        }

        public int Direction { get; set; }
        public string Caption { get; set; }
    }
}
