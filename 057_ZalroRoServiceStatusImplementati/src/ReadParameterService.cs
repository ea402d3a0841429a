/*
 * Builds a parameter-reading task from the given intervals, batch size, unit range and target
 * ranges, and registers it with the shared `scheduler_`. The service keeps no reference to the
 * task. The caller receives it through the return value and subscribes to its word and long
 * events.
 */
using System.Collections.Generic;
using ZalroRo.DeviceValue;

namespace ZalroRo.Service.Status.Implementation
{
    /// <summary>
    /// 在荘パラメーター読み込みサービス
    /// </summary>
    public class ReadParameterService : ServiceBase, IReadParameterService
    {
        /// <summary>
        /// 在荘パラメーター読み込みサービスクラスです。
        /// </summary>
        public ReadParameterService()
        {
            // no code
        }

        #region IReadParameterService メンバ


        /// <summary>
        /// 在荘パラメーター読み込み制御器へのデータ要求を行うタスクを生成します。
        /// </summary>
        /// <param name="quietInterval">	通常要求間隔(ミリ秒単位)</param>
        /// <param name="rushInterval">	高速要求間隔(ミリ秒単位)</param>
        /// <param name="bulkDataCount">一括要求アドレス数</param>
        /// <param name="unitMemory">>デバイスバリューType=DeviceValueTypes.Longのアドレス範囲と一括要求可能アドレス数</param>
        /// <param name="monitoringTargetList">>Word,Longのアドレス範囲と一括要求可能アドレス数の配列</param>
        /// <returns>生成したモニタリング操作タスク</returns>
        public IReadParameterTask CreateTask(int quietInterval, int rushInterval, int bulkDataCount, MemoryRange unitMemory, List<MemoryRange> monitoringTargetList)
        {
            // Registration comes before the return, so the task is already known to the scheduler
            // when the caller attaches handlers.
            ReadParameterTask task = new ReadParameterTask(quietInterval, rushInterval, bulkDataCount, unitMemory, monitoringTargetList);
            scheduler_.RegisterTask(task);
            return task;
        }

        #endregion
    }
}
