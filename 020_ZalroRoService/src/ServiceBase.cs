/*
 * Base for services that get the shared task scheduler and resource manager in Initialize and then
 * run their OnInitialize hook. UnInitialize runs OnUnInitialize first, while the scheduler is
 * still set, and then clears it.
 */
using ZalroRo.DeviceControlTask;

namespace ZalroRo.Service
{
    public class ServiceBase : IService
    {
        protected TaskScheduler scheduler_;
        protected IResourceManager resourceManager_;

        public ServiceBase()
        {
        }

        public void Initialize(TaskScheduler taskScheduler, IResourceManager resourceManager)
        {
            this.scheduler_ = taskScheduler;
            this.resourceManager_ = resourceManager;
            OnInitialize();
        }

        public void UnInitialize()
        {
            OnUnInitialize();
            this.scheduler_ = null;
        }

        protected virtual void OnInitialize() {}
        protected virtual void OnUnInitialize() {}
    }
}
