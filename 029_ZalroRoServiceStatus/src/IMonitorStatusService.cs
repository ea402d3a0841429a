namespace ZalroRo.Service.Status
{
    using System.Collections.Generic;
    using ZalroRo.DeviceValue;

    /// <summary>
    /// 状態監視タスク管理を表すインターフェースです。
    /// </summary>
    public interface IMonitorStatusService : IService
    {
        /// <summary>
        /// 状態監視タスクを作成します。
        /// </summary>
        /// <param name="quietInterval">アイドル時の監視間隔[ms]</param>
        /// <param name="rushInterval">集中時の監視間隔[ms]</param>
        /// <param name="bulkDataCount">一度に読み出すデータの数</param>
        /// <param name="unitMemory">装置メモリ</param>
        /// <param name="monitoringTargetList">監視対象</param>
        /// <returns>タスク</returns>
        IMonitorStatus CreateTask(int quietInterval, int rushInterval, int bulkDataCount, MemoryRange unitMemory, List<MemoryRange> monitoringTargetList);

        /// <summary>
        /// 設定された状態をクリアします。
        /// </summary>
        /// <param name="clearTargetList">クリアする領域</param>
        void ClearStatus(List<MemoryRange> clearTargetList);

        /// <summary>
        /// 設定された状態をクリアします。
        /// </summary>
        /// <param name="alarmClearTarget">アラームクリアレジスタの番地範囲</param>
        /// <param name="value">書き込みデータ値</param>
        void ClearAlarm(MemoryRange alarmClearTarget, int value);

        /// <summary>
        /// 対象のメモリ範囲の値を取得します。
        /// </summary>
        /// <param name="targetList">取得するメモリ範囲のリスト</param>
        /// <returns>データ</returns>
        List<int> RecieveStatus(List<MemoryRange> targetList);

        /// <summary>
        /// ビット位置が対応するかどうかを判定します。
        /// </summary>
        /// <param name="memoryRange">判定対象アドレス</param>
        /// <param name="digit">ビット位置</param>
        /// <returns>対応するかどうか</returns>
        bool IsSupported(MemoryRange memoryRange, int digit);

        /// <summary>
        /// ビット位置が対応するかどうかを判定します。
        /// </summary>
        /// <param name="data">判定対象データ</param>
        /// <param name="digit">ビット位置</param>
        /// <returns>対応するかどうか</returns>
        bool IsSupported(int data, int digit);
    }
}
