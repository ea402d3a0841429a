/*
 * Declares a parameterless, void delegate type for notification handlers.
 */
namespace ZalroRo.Application.Windows
{
    public delegate void RestartDeviceFailed();
}
