/*
 * Puts a device into maintenance control mode through RestartTaskBase. Its only override,
 * OnRestart, writes the MaintenanceMode_Control value to the address and data type held in
 * condition_. Unlike the drive-mode tasks, it writes no password to D960.
 */
using ZalroRo.Common.Utility;
using ZalroRo.DeviceControls;
using ZalroRo.DeviceValue;
using ZalroRo.Service.DeviceConnection;

namespace ZalroRo.Service.Common
{
    /// <summary>
	/// モード切り替えタスククラスです。
	/// </summary>
	public class SwitchToMaintenanceModeTask : RestartTaskBase
    {
        /// <summary>
        /// 新しいモード切替タスクインスタンスを初期化します。
        /// </summary>
        /// <param name="quietInterval">リスタート発行待ち時間</param>
        /// <param name="rushInterval">リスタート確認待ち時間</param>
        /// <param name="condition">リスタート条件</param>
        public SwitchToMaintenanceModeTask(int quietInterval, int rushInterval, RestartCondition condition)
            : base(quietInterval, rushInterval, condition)
        {
        }

        /// <summary>
        /// リスタート確認を開始します。
        /// <param name="connection">デバイス接続インスタンス</param>
        /// </summary>
        protected override void OnRestart(ZalroRo.DeviceControls.DeviceConnection connection)
        {
            string address = condition_.Address.Address;
            DeviceValueTypes type = condition_.DataType;
            Logger.Debug(103060101, "        DeviceAddress\t{0}\tDataType\t{1}", address, type);
            // Uses SendData with the condition's data type, as the other mode-switch tasks do for
            // their mode values.
            SendData(connection, address, type, (int)DeviceValueRestartModes.MaintenanceMode_Control);
            Logger.Debug(103060101, "        Switch to maintenance mode\twrite\t{0}",
                (int)DeviceValueRestartModes.MaintenanceMode_Control);
        }

    }
}
