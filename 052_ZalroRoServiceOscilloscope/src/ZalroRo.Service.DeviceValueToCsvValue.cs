/*
 * Declares a delegate type for methods that turn an integer into a string.
 */
namespace ZalroRo.Service.Oscilloscope
{
    public delegate string DeviceValueToCsvValuei(int deviceValue);
}
