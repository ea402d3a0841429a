/*
 * Restart task that writes, in two steps, to the address and data type taken from its restart
 * condition. The preparation step writes -1 and returns a sleep interval from the base class; the
 * restart step then writes -2. Each step logs the address, the data type and the value written.
 */
using ZalroRo.Common.Utility;
using ZalroRo.DeviceControls;
using ZalroRo.DeviceValue;

namespace ZalroRo.Service.Vph
{
	/// <summary>
	/// デバイスを再起動する為のTaskです
	/// </summary>
	public class RestartTask : RestartTaskBase
	{
		/// <summary>
		/// コンストラクター
		/// </summary>
		/// <param name="quietInterval">普段の送信間隔</param>
		/// <param name="rushInterval">フェーズが再起動であるときの送信間隔</param>
		/// <param name="condition">再起動する条件</param>
		public RestartTask(int quietInterval, int rushInterval, RestartCondition condition)
			: base(quietInterval, rushInterval, condition)
		{
		}

		/// <summary>
		/// 再起動の準備における通信処理の実行
		/// </summary>
		/// <param name="connection">デバイス通信を行うインスタンス</param>
		/// <returns>処理終了後のデバイス読込間隔[ms]</returns>
		protected override int OnPrevRestart(ZalroRo.DeviceControls.DeviceConnection connection)
		{
			var address = condition_.Address.Address;
			var dataType = condition_.DataType;
			Logger.Debug(103060101, "        DeviceAddress\t{0}\tDataType\t{1}", address, dataType);
			// The value -1 is logged as the switch to self-diagnostic mode; it goes to the same
			// address as the later -2.
			RestartTaskBase.SendData(connection, address, dataType, -1);
			Logger.Debug(103060101, "        Switch to self-diagnostic mode\twrite\t{0}", -1);

			// CalcSleepInterval belongs to the base class; its result is returned as the read
			// interval in milliseconds after this step.
			return CalcSleepInterval(10);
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
			// The same condition address as in the preparation step, so the two writes hit one
			// address in sequence, -1 first and then -2.
			RestartTaskBase.SendData(connection, address, dataType, -2);
			Logger.Debug(103060101, "        Restart device\twrite\t{0}", -2);
		}
	}
}
