/*
 * Mode-switch task on the restart task base: it overrides only the restart step and writes 5 to
 * the address and data type from its condition. Any preparation behavior comes from the base class
 * unchanged.
 */
using ZalroRo.Common.Utility;
using ZalroRo.DeviceControls;
using ZalroRo.DeviceValue;

namespace ZalroRo.Service.Vph
{
	/// <summary>
	/// メンテナンスモードへ切り替わる為のタスクです。
	/// </summary>
	public class SwitchToMaintenanceModeTask : RestartTaskBase
	{
		/// <summary>
		/// コンストラクター
		/// </summary>
		/// <param name="quietInterval">普段の送信間隔</param>
		/// <param name="rushInterval">フェーズが再起動であるときの送信間隔</param>
		/// <param name="condition">再起動する条件</param>
		public SwitchToMaintenanceModeTask(int quietInterval, int rushInterval, RestartCondition condition)
			: base(quietInterval, rushInterval, condition)
		{
		}

		/// <summary>
		/// 再起動時における通信処理の実行
		/// </summary>
		/// <param name="connection">デバイス通信を行うインスタンス</param>
		protected override void OnRestart(ZalroRo.DeviceControls.DeviceConnection connection)
		{
			var address = condition_.Address.Address;
			var dataType = condition_.DataType;
			Logger.Debug(103060101, "        DeviceAddress\t{0}\tDataType\t{1}", address, dataType);
			// The value 5 is logged as the switch to maintenance mode; the communication task
			// writes 4 to its own condition address instead.
			RestartTaskBase.SendData(connection, address, dataType, 5);
			Logger.Debug(103060101, "        Switch to maintenance mode\twrite\t{0}", 5);
		}
	}
}
