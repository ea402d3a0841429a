/*
 * Mode-switch task on the restart task base: it overrides only the restart step and writes 4 to
 * the address and data type from its condition. Any preparation behavior comes from the base class
 * unchanged.
 */
using ZalroRo.Common.Utility;
using ZalroRo.DeviceControls;
using ZalroRo.DeviceValue;

namespace ZalroRo.Service.Vph
{
	/// <summary>
	/// 通信モードへ切り替わる為のタスクです。
	/// </summary>
	public class SwitchToCommunicationModeTask : RestartTaskBase
	{
		/// <summary>
		/// コンストラクター
		/// </summary>
		/// <param name="quietInterval">普段の送信間隔</param>
		/// <param name="rushInterval">フェーズが再起動であるときの送信間隔</param>
		/// <param name="condition">再起動する条件</param>
		public SwitchToCommunicationModeTask(int quietInterval, int rushInterval, RestartCondition condition)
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
			// The value 4 is logged as the switch to communication mode; the maintenance task
			// writes 5 to its own condition address instead.
			RestartTaskBase.SendData(connection, address, dataType, 4);
			Logger.Debug(103060101, "        Switch to communication mode\twrite\t{0}", 4);
		}
	}
}
