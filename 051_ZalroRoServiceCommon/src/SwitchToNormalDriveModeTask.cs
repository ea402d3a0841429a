/*
 * Returns a device to normal drive. OnRestart writes the NomalRun value to the condition's
 * address, then writes a password value to the fixed D960 register. The maintenance flag given to
 * the constructor selects that password: 5 when true, otherwise MaintenanceMode_PassWord.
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
	public class SwitchToNormalDriveModeTask : RestartTaskBase
    {
        private bool Maintenance;
        /// <summary>
        /// 新しいモード切替タスクインスタンスを初期化します。
        /// </summary>
        /// <param name="quietInterval">リスタート発行待ち時間</param>
        /// <param name="rushInterval">リスタート確認待ち時間</param>
        /// <param name="condition">リスタート条件</param>
        public SwitchToNormalDriveModeTask(int quietInterval, int rushInterval, RestartCondition condition, bool maintenance)
            : base(quietInterval, rushInterval, condition)
        {
            // Stored for OnRestart, where it selects the value written to D960.
            this.Maintenance = maintenance;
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
            SendData(connection, address, type, (int)DeviceValueRestartModes.NomalRun);
            Logger.Debug(103060101, "        Switch to simulation mode\twrite\t{0}", (int)DeviceValueRestartModes.NomalRun);

            // メンテナンスモードのパスワードは暫定で4にしておく
            int password = (int)DeviceValueRestartModes.MaintenanceMode_PassWord;
            // Example: constructed with maintenance true, password becomes 5 before the write;
            // with false, D960 receives the MaintenanceMode_PassWord value.
            if (Maintenance == true) { password = 5; }

            // Written with WriteLongData, independent of condition_, so the value's width does not
            // follow the condition's data type.
            connection.WriteLongData("D960", password);
            Logger.Debug(103060101, "        Switch to maintenance mode\twrite\t{0}", password);
        }

    }
}
