/*
 * Passes the supplied device communication object unchanged to the base DeviceConnection
 * constructor and adds no members of its own.
 */
using ZalroRo.DeviceCommunication;
using ZalroRo.DeviceControls;

namespace ZalroRo.DeviceControls.Common
{
    public class CommonConnection : DeviceConnection
    {
        public CommonConnection(IDeviceCommunication deviceCommunication) : base(deviceCommunication)
        {
        }
    }
}
