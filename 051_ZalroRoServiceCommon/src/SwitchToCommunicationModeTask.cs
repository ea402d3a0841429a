/*
 * Switches a device to communication mode through RestartTaskBase by writing the ChangeController
 * mode value to the address and data type held in condition_. Only OnRestart is overridden; the
 * other steps and the handling of the intervals come from RestartTaskBase.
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
	public class SwitchToCommunicationModeTask : RestartTaskBase
    {
        /// <summary>
        /// 新しいモード切替タスクインスタンスを初期化します。
        /// </summary>
        /// <param name="quietInterval">リスタート発行待ち時間</param>
        /// <param name="rushInterval">リスタート確認待ち時間</param>
        /// <param name="condition">リスタート条件</param>
        public SwitchToCommunicationModeTask(int quietInterval, int rushInterval, RestartCondition condition)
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
            // The target register and value width come from the RestartCondition passed to the
            // constructor, not from this class.
            SendData(connection, address, type, (int)DeviceValueRestartModes.ChangeController);
            Logger.Debug(103060101, "        Switch to communication mode\twrite\t{0}", (int)DeviceValueRestartModes.ChangeController);
        }

    }

}
