/*
 * Declares a class with no fields or behavior beyond an empty constructor.
 */
using ZalroRo.DeviceCommunication;
using ZalroRo.DeviceValue;

namespace ZalroRo.DeviceControls
{
    public class DeviceMemoryCache
    {
        public DeviceMemoryCache()
        {
        }
    }
}
