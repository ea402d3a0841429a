using ZalroRo.DeviceValue;

namespace ZalroRo.Service.UnitSystem
{
	/// <summary>
	/// Units come back packed as one integer, and Unit splits its digits into caption and
	/// precision.
	/// </summary>
	public interface IProvideUnitService : IService
	{

		/// <summary>
		/// 受信したデバイス情報から単位情報を取得
		/// </summary>
		/// <returns>受信中の単位情報を返す</returns>
		Unit RecieveUnit();

		/// <summary>
		/// 単位情報を管理するデバイスメモリを作成して取得
		/// </summary>
		/// <returns>単位情報を管理するデバイスメモリを返す</returns>
		MemoryRange CreateUnitMemory();
	}

}
