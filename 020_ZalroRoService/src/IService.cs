/*
 * Common contract that lets every service be uninitialized.
 */
namespace ZalroRo.Service
{
    public interface IService
    {
        void UnInitialize();
    }
}
