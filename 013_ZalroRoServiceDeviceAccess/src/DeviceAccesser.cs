/*
 * Performs one blocking read or write of a 16-bit (short) or 32-bit (int) value at a device
 * address. Each method builds a fresh synchronous access task for that address, registers it with
 * the given scheduler and starts it, then calls the task's Recieve or Send. That call returns the
 * access result, or throws a ServiceException when a connection error occurred.
 */
using ZalroRo.DeviceControlTask;

namespace ZalroRo.Service.DeviceAccess
{
    /// <summary>
    /// デバイスアクセサー
    /// </summary>
    public static class DeviceAccesser
    {
        /// <summary>
        /// ワードデータを受信する。
        /// </summary>
        /// <param name="scheduler">タスクスケジューラー</param>
        /// <param name="deviceAddress">デバイスアドレス</param>
        /// <returns>ワードデータ。</returns>
        public static short RecieveWordData(TaskScheduler scheduler, string deviceAddress)
        {
            // A new task is made for every call, so no received value or stored connection error
            // carries over from an earlier access.
            var task = new SyncWordAccessTask( deviceAddress );
            scheduler.RegisterTask( task );
            // Start runs before any command is set; Recieve then sets the read command and calls
            // WaitForStop before handing back the value.
            task.Start();
            return task.Recieve();
        }

        /// <summary>
        /// ロングデータを受信する。
        /// </summary>
        /// <param name="scheduler">タスクスケジューラー</param>
        /// <param name="deviceAddress">デバイスアドレス</param>
        /// <returns>ロングデータ。</returns>
        public static int RecieveLongData(TaskScheduler scheduler, string deviceAddress)
        {
            var task = new SyncLongAccessTask( deviceAddress );
            scheduler.RegisterTask( task );
            task.Start();
            return task.Recieve();
        }

        /// <summary>
        /// ワードデータを送信する。
        /// </summary>
        /// <param name="scheduler">タスクスケジューラー</param>
        /// <param name="deviceAddress">デバイスアドレス</param>
        /// <param name="value">ワードデータ。</param>
        public static void SendWordData(TaskScheduler scheduler, string deviceAddress, short value)
        {
            var task = new SyncWordAccessTask( deviceAddress );
            scheduler.RegisterTask( task );
            task.Start();
            // Send stores the value before setting the write command, and a connection error
            // surfaces here as a ServiceException.
            task.Send( value );
        }

        /// <summary>
        /// ロングデータを送信する。
        /// </summary>
        /// <param name="scheduler">タスクスケジューラー</param>
        /// <param name="deviceAddress">デバイスアドレス</param>
        /// <param name="value">ロングデータ。</param>
        public static void SendLongData(TaskScheduler scheduler, string deviceAddress, int value)
        {
            var task = new SyncLongAccessTask( deviceAddress );
            scheduler.RegisterTask( task );
            task.Start();
            task.Send( value );
        }
    }
}
