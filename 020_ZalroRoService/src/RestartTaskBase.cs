/*
 * Provides the shared flow for a scheduled task that restarts a device while another thread blocks
 * until it finishes. On the first execution the task writes the check condition's pre-restart
 * value to the check address, then calls the subclass's OnPrevRestart. If that returns anything
 * but -1, the task is rescheduled with that value and OnRestart waits for a later run. Otherwise
 * OnRestart executes at once, the event is signalled and the task ends. Wait blocks on that event
 * and rethrows any connection error captured during execution as a RestartException.
 */
using System.Threading;
using ZalroRo.Common.Utility;
using ZalroRo.DeviceControls;
using ZalroRo.DeviceControlTask;
using ZalroRo.DeviceValue;

namespace ZalroRo.Service
{
    /// <summary>
    /// リスタートタスクの基底クラス
    /// </summary>
    public abstract class RestartTaskBase : TaskBase
    {
        protected const int LOG_EVENT_ID = 103060101;
        protected RestartCondition condition_;

        /// <summary>
        /// リスタート準備
        /// </summary>
        /// <param name="connection">デバイスへの通信情報</param>
        /// <returns>-1以外の値の場合はその値を返してリスタートを実行しない</returns>
        protected virtual int OnPrevRestart(ZalroRo.DeviceControls.DeviceConnection connection)
        {
            // -1 means no preparation step, so the flag write and OnRestart happen in the same
            // run.
            return -1;
        }

        /// <summary>
        /// リスタート実行
        /// </summary>
        /// <param name="connection"></param>
        protected abstract void OnRestart(ZalroRo.DeviceControls.DeviceConnection connection);

        public RestartTaskBase(int quietInterval, int rushInterval, RestartCondition condition) : base(quietInterval, rushInterval)
        {
            this.condition_ = condition;
        }

        public override int OnTaskExecute(ZalroRo.DeviceControls.DeviceConnection connection)
        {
            Logger.Debug(LOG_EVENT_ID, "    OnTaskExecute/Device restart start");
            // The flag is cleared after the first pass, so the flag write and OnPrevRestart run
            // only once; later executions go straight to OnRestart.
            if (isRestartReady_)
            {
                ToRestarting(connection);
                int ret = OnPrevRestart(connection);
                isRestartReady_ = false;
                if (ret != -1)
                {
                    Logger.Debug(LOG_EVENT_ID, "    OnTaskExecute/Device restart end");
                    return ret;
                }
            }
            OnRestart(connection);
            Logger.Debug(LOG_EVENT_ID, "    OnTaskExecute/Device restart end");
            restartRequest_.Set();
            return TASK_END;
        }

        protected override int OnConnectionError(ConnectionException e, ref bool isErrorReported)
        {
            // The connection error is wrapped with its message key and arguments and kept for Wait
            // to throw; the task ends instead of retrying.
            restartException_ = new RestartException(RestartErrorStatus.RestartError, e, e.MessageKey, e.MessageArgs);
            isErrorReported = true;
            // Signalling here is what releases a caller blocked in Wait when the device cannot be
            // reached.
            restartRequest_.Set();
            return TASK_END;
        }

        /// <summary>
        /// 復帰によるスレーブスタートアップ終了を待つ．
        /// </summary>
        public void Wait()
        {
            Logger.Debug(LOG_EVENT_ID, "    Wait/restart start");
            // An AutoResetEvent lets one waiting call through per Set and then resets, so a second
            // Wait after completion blocks until another Set.
            restartRequest_.WaitOne();
            Logger.Debug(LOG_EVENT_ID, "    Wait/restart end");

            if (restartException_ != null)
            {
                throw restartException_;
            }
        }

        /// <summary>
        /// データを送信します
        /// </summary>
        /// <param name="connection">通信情報</param>
        /// <param name="deviceAddress">デバイスアドレス</param>
        /// <param name="dataType">データ型</param>
        /// <param name="data">データ</param>
        protected static void SendData(ZalroRo.DeviceControls.DeviceConnection connection, string deviceAddress, DeviceValueTypes dataType, int data)
        {
            switch (dataType)
            {
                case DeviceValueTypes.WORD:
                    // WORD data is truncated to 16 bits, e.g. 70000 is written as 4464; a type
                    // other than WORD or Long writes nothing.
                    connection.WriteWordData(deviceAddress, (short)data);
                    break;
                case DeviceValueTypes.Long:
                    connection.WriteLongData(deviceAddress, data);
                    break;
            }
        }

        /// <summary>
        /// 復帰準備のためデバイスの復帰トリガー用のフラグを起動する
        /// </summary>
        /// <param name="connection"></param>
        private void ToRestarting(ZalroRo.DeviceControls.DeviceConnection connection)
        {
            // The write goes to the check condition's address, not the restart condition's own
            // Address, so RestartCheckTask later reads the same location it compares.
            RestartCheckCondition checkCondition = this.condition_.CheckCondition;
            string deviceAddress = checkCondition.Address.Address;
            Logger.Debug(LOG_EVENT_ID, "        ToRestarting/DeviceAddress\t{0}\tDataType\t{1}", deviceAddress, checkCondition.DataType);

            // リスタート用フラグを起動する
            SendData(connection, deviceAddress, checkCondition.DataType, checkCondition.PreviousRestartValue);
            Logger.Debug(LOG_EVENT_ID, "        ToRestarting/Device restart flag on\twrite\t{0}", checkCondition.PreviousRestartValue);
        }

        private AutoResetEvent restartRequest_ = new AutoResetEvent(false);
        private RestartException restartException_;
        private bool isRestartReady_ = true;

    }
}
