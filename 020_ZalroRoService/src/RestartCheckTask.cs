/*
 * Runs as a scheduled device task that checks once whether a device came back after a restart. It
 * reads one address and compares the value with the expected success value. The first execution
 * only reschedules itself, so the read happens on the second run. That run stores Success or
 * Failed in Status and ends the task. Status starts as Restarting and is read and written through
 * SyncExecute, so other threads can poll it while the task runs.
 */
using ZalroRo.Common.Utility;
using ZalroRo.DeviceControls;
using ZalroRo.DeviceControlTask;

namespace ZalroRo.Service
{
    /// <summary>
    /// 動作完了のチェック結果
    /// </summary>
    public enum RestartStatus
    {
        /// <summary>
        /// 正常
        /// </summary>
        Normal,

        /// <summary>
        /// チェック中
        /// </summary>
        Restarting,

        /// <summary>
        /// 復帰成功
        /// </summary>
        Success,

        /// <summary>
        /// 復帰失敗
        /// </summary>
        Failed
    }

    public class RestartCheckTask : TaskBase
    {
        #region 排他制御用プロパティ

        /// <summary>
        /// リスタート状態を取得または設定
        /// </summary>
        public RestartStatus Status
        {
            get { return SyncExecute(() => status_);}
            private set { SyncExecute(() => status_ = value);}
        }
        private RestartStatus status_ = RestartStatus.Restarting;
        #endregion 排他制御用プロパティ

        protected const int LOG_EVENT_ID = 10308;
        protected RestartCheckCondition condition_;
        private bool isFirstExecute_ = true;

        public RestartCheckTask(int quietInterval, int rushInterval, RestartCheckCondition condition) :
            base(quietInterval, rushInterval)
        {
            condition_ = condition;
        }
        
        public override int OnTaskExecute(ZalroRo.DeviceControls.DeviceConnection connection)
        {
            // Because the first call only returns the default interval, the read happens no
            // earlier than one interval after the task first runs.
            if (isFirstExecute_)
            {
                // 初回タスク実行時は何もせずにskip
                isFirstExecute_ = false;
                return TASK_INTERVAL_DEFAULT;
            }

            Logger.Debug(LOG_EVENT_ID, "    OnTaskExecute/Device restart check start");
            Status = CheckRestart(connection);
            Logger.Debug(LOG_EVENT_ID, "        OnCheckRestart/Device restart check\t{0}", Status);
            Logger.Debug(LOG_EVENT_ID, "    OnTaskExecute/Device restart check end");
            return TASK_END;
        }

        protected override int OnConnectionError(ConnectionException e, ref bool isErrorReported)
        {
            // A connection error is marked as reported and the task retries after the default
            // interval, so Status stays Restarting until a read gets through.
            isErrorReported = true;
            return TASK_INTERVAL_DEFAULT;
        }

        /// <summary>
        /// デバイスで復帰が完了したかチェックする
        /// </summary>
        private RestartStatus CheckRestart(ZalroRo.DeviceControls.DeviceConnection connection)
        {
            string address = condition_.Address.Address;
            DeviceValue.DeviceValueTypes type = condition_.DataType;

            // Starting from the pre-restart value means that for a type other than WORD or Long
            // nothing is read, and the result is Failed unless the two configured values are
            // equal.
            int readData = condition_.PreviousRestartValue;
            switch (type)
            {
                case DeviceValue.DeviceValueTypes.WORD:
                    readData = connection.ReadWordData(address);
                    break;
                case DeviceValue.DeviceValueTypes.Long:
                    readData = connection.ReadLongData(address);
                    break;
            }
            // A single exact comparison with no retry: success value 1 and a read of 0 gives
            // Failed.
            if (condition_.RestartSuccessValue == readData)
            {
                //指定した格納値が返ってきた場合は復帰完了
                return RestartStatus.Success;
            }
            else
            {
                return RestartStatus.Failed;
            }
        }

    }
}
