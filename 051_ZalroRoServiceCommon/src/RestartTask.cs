/*
 * Drives a device restart through the RestartTaskBase steps by writing restart-mode values to the
 * address and data type held in condition_. OnPrevRestart writes the hold-state value and returns
 * the interval CalcSleepInterval yields for 10, and OnRestart writes the restart value.
 * RestartTaskBase decides when each step runs and how the constructor's intervals are used.
 */
using ZalroRo.Common.Utility;
using ZalroRo.DeviceControls;
using ZalroRo.DeviceValue;
using ZalroRo.Service.DeviceConnection;

namespace ZalroRo.Service.Common
{
    /// <summary>
	/// リスタートタスククラスです。
	/// </summary>
	public class RestartTask : RestartTaskBase
    {
        /// <summary>
        /// 新しいリスタートタスクインスタンスを初期化します。
        /// </summary>
        /// <param name="quietInterval">リスタート発行待ち時間</param>
        /// <param name="rushInterval">リスタート確認待ち時間</param>
        /// <param name="condition">リスタート条件</param>
        public RestartTask(int quietInterval, int rushInterval, RestartCondition condition)
            : base(quietInterval, rushInterval, condition)
        {
        }

        /// <summary>
        /// リスタート間隔の経過確認を開始します。
        /// </summary>
        /// <param name="connection">デバイス接続インスタンス</param>
        protected override int OnPrevRestart(ZalroRo.DeviceControls.DeviceConnection connection)
        {
            // 診断モードへの移行
            string address = condition_.Address.Address;
            // Address and data type both come from the RestartCondition given to the constructor,
            // so the caller chooses the target register.
            DeviceValueTypes type = condition_.DataType;
            Logger.Debug(103060101, "        DeviceAddress\t{0}\tDataType\t{1}", address, type);
            // SendData writes using the condition's data type, so the same code serves whichever
            // value type the condition specifies.
            SendData(connection, address, type, (int)DeviceValueRestartModes.HoldState);
            Logger.Debug(103060101, "        Switch to self-diagnostic mode\twrite\t{0}", (int)DeviceValueRestartModes.HoldState);

            // The returned interval is whatever CalcSleepInterval computes from 10 in
            // RestartTaskBase.
            return base.CalcSleepInterval(10);
        }

        /// <summary>
        /// リスタート確認を開始します。
        /// <param name="connection">デバイス接続インスタンス</param>
        /// </summary>
        protected override void OnRestart(ZalroRo.DeviceControls.DeviceConnection connection)
        {
            // 再起動
            string address = condition_.Address.Address;
            DeviceValueTypes type = condition_.DataType;
            Logger.Debug(103060101, "        DeviceAddress\t{0}\tDataType\t{1}", address, type);
            // Same address and data type as the hold-state write, now carrying the Restart mode
            // value.
            SendData(connection, address, type, (int)DeviceValueRestartModes.Restart);
            Logger.Debug(103060101, "        Restart device\twrite\t{0}", (int)DeviceValueRestartModes.Restart);
        }

    }

}
