/*
 * Creates polling tasks and registers them with the shared `scheduler_`, and performs direct
 * one-off reads and writes of device memory through `DeviceAccesser` using that same scheduler.
 * Each `MemoryRange` counts only by its initial address and its data type: `Word` ranges go
 * through the word calls, and every other type goes through the long calls. The clear methods and
 * `RecieveStatus` loop over lists of ranges and call the private `SendData` and `RecieveData`
 * helpers. `IsSupported` reads one range and tests a single bit of the result.
 */
using System.Collections.Generic;
using ZalroRo.DeviceValue;
using ZalroRo.Service.DeviceAccess;

namespace ZalroRo.Service.Status.Implementation
{
    /// <summary>
    /// モニタリングステータスサービスクラスです。
    /// </summary>
    public class MonitorStatusService : ServiceBase, IMonitorStatusService
    {
        /// <summary>
        /// サービスクラスです。
        /// </summary>
        public MonitorStatusService()
        {
            // no code
        }

        #region IMonitorStatusService メンバ

        /// <summary>
        /// 制御器へのデータ要求を行うタスクを生成します。
        /// </summary>
        /// <param name="quietInterval">	通常要求間隔(ミリ秒単位)</param>
        /// <param name="rushInterval">	高速要求間隔(ミリ秒単位)</param>
        /// <param name="bulkDataCount">一括要求アドレス数</param>
        /// <param name="unitMemory">>デバイスバリューType=DeviceValueTypes.Longのアドレス範囲と一括要求可能アドレス数</param>
        /// <param name="monitoringTargetList">>Word,Longのアドレス範囲と一括要求可能アドレス数の配列</param>
        /// <returns>生成したモニタリング操作タスク</returns>
        public IMonitorStatus CreateTask(int quietInterval, int rushInterval, int bulkDataCount, MemoryRange unitMemory, List<MemoryRange> monitoringTargetList)
        {
            // The task is registered with `scheduler_` before it is returned, so the caller
            // subscribes to its events on a task that the scheduler already holds.
            MonitorStatusTask task = new MonitorStatusTask(quietInterval, rushInterval, bulkDataCount, unitMemory, monitoringTargetList);
            scheduler_.RegisterTask(task);
            return task;
        }

        /// <summary>
        /// ビットステータス情報のクリアを行います。
        /// </summary>
        /// <param name="clearTargetList">クリアする範囲</param>
        public void ClearStatus(List<MemoryRange> clearTargetList)
        {
            // Writes 0 to the initial address of each range in list order. An empty list sends
            // nothing.
            foreach (MemoryRange target in clearTargetList)
            {
                // 0クリア
                SendData(target, 0);
            }
        }

        /// <summary>
        /// 異常履歴情報のクリアを行います。 
        /// </summary>
        /// <param name="alarmClearTarget">ビット立上指示アドレスと値の情報</param>
        /// <param name="value">クリア後の値</param>
        public void ClearAlarm(MemoryRange alarmClearTarget, int value)
        {
            // Makes a single write of the caller's value, with no loop and no check.
            SendData(alarmClearTarget, value);
        }

        /// <summary>
        /// Reads one value from the range's initial address. `Word` uses the word read, and any
        /// other `DataType` falls through to the long read.
        /// </summary>
        private int RecieveData(MemoryRange target)
        {
            int ret = 0;

            string address = target.InitialAddress.Address;

            if (target.DataType == DeviceValueTypes.Word)
            {
                ret = DeviceAccesser.RecieveWordData(scheduler_, address);
            }
            else
            {
                ret = DeviceAccesser.RecieveLongData(scheduler_, address);
            }

            return ret;
        }

        private void SendData(MemoryRange target, int value)
        {
            string address = target.InitialAddress.Address;

            if (target.DataType == DeviceValueTypes.Word)
            {
                // The `(short)` cast keeps only the low 16 bits, so 70000 is sent as 4464.
                DeviceAccesser.SendWordData(scheduler_, address, (short)value);
            }
            else
            {
                DeviceAccesser.SendLongData(scheduler_, address, value);
            }


        }
        /// <summary>
        /// 対象アドレスのステータスデータを取得する。
        /// </summary>
        /// <param name="targetList"></param>
        public List<int> RecieveStatus(List<MemoryRange> targetList)
        {
            // The results line up with `targetList` by index, one value per range, and an empty
            // list gives an empty result.
            List<int> ret = new List<int>();
            foreach (MemoryRange target in targetList)
            {
                ret.Add(RecieveData(target));
            }
            return ret;
        }

        /// <summary>
        /// 対象のdeciceARMの対比できるか
        /// </summary>
        /// <param name="confirmTarget"></param>
        public bool IsSupported(MemoryRange confirmTarget, int digit)
        {
            int data = 0;
            // Reads the same range three times with a 1 ms sleep after each read and logs every
            // read. Only the value from the last read reaches the bit test.
            for (int i = 0; i < 3; i++)
            {
                data = RecieveData(confirmTarget);
                ZalroRo.Common.Log.Logger.Debug(529, "MonitorStatusService/IsSupported\tconfirmTarget\t{0}\t{1}\tdigit\t{2}\tdata\t{3}", confirmTarget.InitialAddress.Address, confirmTarget.DataType, digit, data);
                System.Threading.Thread.Sleep(1);
            }
            return IsSupported(data, digit);
        }

        public bool IsSupported(int data, int digit)
        {
            // Shifts bit number `digit` down to bit 0 and masks it. For example, data 5 (binary
            // 101) with digit 2 gives 1, which is true, and with digit 1 gives 0, which is false.
            return ((data >> digit) & 0x1) == 1;
        }
        #endregion IMonitorStatusService メンバ
    }
}
