namespace ZalroRo.Service.Status
{
    using System.Collections.Generic;
    using ZalroRo.DeviceValue;

    /// <summary>
    /// パラメータ取得タスク管理を表すインターフェースです。
    /// </summary>
    public interface IReadParameterService : IService
    {
        /// <summary>
        /// パラメータ取得タスクを作成します。
        /// </summary>
        /// <param name="quietInterval">アイドル時の監視間隔[ms]</param>
        /// <param name="rushInterval">集中時の監視間隔[ms]</param>
        /// <param name="bulkDataCount">一度に読み出すデータの数</param>
        /// <param name="unitMemory">装置メモリ</param>
        /// <param name="monitoringTargetList">監視対象</param>
        /// <returns>タスク</returns>
        IReadParameterTask CreateTask(int quietInterval, int rushInterval, int bulkDataCount, MemoryRange unitMemory, List<MemoryRange> monitoringTargetList);
    }
}
