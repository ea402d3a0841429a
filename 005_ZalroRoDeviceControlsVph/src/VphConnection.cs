/*
 * Subclasses DeviceConnection without adding behavior, passing the given communication object
 * straight to the base constructor.
 */
using ZalroRo.DeviceCommunication;
using ZalroRo.DeviceControls;

namespace ZalroRo.DeviceControls.Vph
{
    public class VphConnection : DeviceConnection {
        public VphConnection(IDeviceCommunication deviceCommunication) : base (deviceCommunication) {}
    }
}
