/*
 * Builds parameter-send tasks: CreateTask passes its arguments to a new SendParameterTask and
 * registers it with the inherited scheduler_ before returning it.
 */
using ZalroRo.DeviceControlTask;
using ZalroRo.DeviceValue;
using ZalroRo.Service.Parameter;
using System.Collections.Generic;

namespace ZalroRo.Service.Parameter.Implementation
{
    /// <summary>
    /// ユニットパラメータ送信サービスクラス
    /// </summary>
    public class SendParameterService : ServiceBase, ISendParameterService
    {
        #region コンストラクタ
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public SendParameterService()
            : base()
        {

        }
        #endregion

        /// <summary>
        /// ユニットパラメータ送信タスク生成
        /// </summary>
        public ISendParameterTask CreateTask(int quietInterval, int rushInterval, int bulkDataCount, MemoryRange unitMemory, List<MemoryRange> monitoringTargetList)
        {
            SendParameterTask task = new SendParameterTask(quietInterval, rushInterval, bulkDataCount, unitMemory, monitoringTargetList);
            // The task is registered before it is returned, so the caller can supply values with
            // SetSendParameter and subscribe to status events only on an already registered task.
            scheduler_.RegisterTask(task);
            return task;
        }
    }
}
