using System.Collections.Generic;
namespace ZalroRo.Service.Parameter
{
    using System.Collections.Generic;
    using ZalroRo.DeviceValue;
    ///<summary>データ送信サービスのインターフェースを表します</summary>
    public interface ISendParameterService : IService
    {

        /// <summary>送信タスク</summary>
        /// <returns>送信タスク</returns>
        ISendParameterTask CreateTask(int quietInterval, int rushInterval, int bulkDataCount, MemoryRange unitMemory, List<MemoryRange> monitoringTargetList);

    }
}
