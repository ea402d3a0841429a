/*
 * Capacity layer of the driver hierarchy: a group of drivers sharing series, sub-series, function,
 * input power value and capacity. It exposes the capacity and its translated caption from the
 * first driver. It splits the group by MainPowerTypeKey into DriverMainPower children, which in
 * turn inherit all of these members.
 */
using System.Collections.Generic;
using ZalroRo.Application.Xml;
using ZalroRo.Service.DeviceConnection;

namespace ZalroRo.Service.Vph.DeviceConnection
{
	/// <summary>
	/// 駆動部(制御部)出力容量クラス
	/// </summary>
	public class DriverOutputCapacity : DriverPowerInput, IDriverOutputCapacity
	{
		#region IDriverOutputCapacity メンバ

		/// <summary>
		/// 容量
		/// </summary>
		int IDriverOutputCapacity.OutputCapacity
		{
			// Capacity was the grouping key one layer up, so the first driver's value holds for
			// the whole group.
			get { return drivers_[0].Capacity; }
		}

		/// <summary>
		/// 容量のキャプション
		/// </summary>
		string IDriverOutputCapacity.OutputCapacityCaption
		{
			// The caption text is looked up in the language settings, not shown raw.
			get { return LanguageXmlSettings.getTranslatedValue(drivers_[0].CapacityCaption); }
		}

		/// <summary>
		/// 制御部(ドライバオブジェクト)の情報(主回路仕様階層)を取得する
		/// </summary>
		/// <returns>制御部(ドライバオブジェクト)の情報(主回路仕様階層)</returns>
		IList<IDriverMainPower> IDriverOutputCapacity.EnumDriverMainPower()
		{
			// No default is wanted on the interface path, so null goes in and the out value is
			// dropped.
			DriverMainPower selected;
			return EnumDriverMainPower(null, out selected);
		}

		#endregion IDriverOutputCapacity メンバ

		/// <summary>
		/// コンストラクター
		/// </summary>
		/// <param name="service">サービス</param>
		/// <param name="drivers">ドライバーの配列</param>
		public DriverOutputCapacity(VphDeviceConnectService service, IList<ServoDriver> drivers)
			: base(service, drivers)
		{
		}

		/// <summary>
		/// 制御部(ドライバオブジェクト)の情報(主回路仕様階層)を取得する
		/// </summary>
		/// <param name="select">既定値として出力する対象のDriver</param>
		/// <param name="selected">既定値のDriverMainPower</param>
		/// <returns>制御部(ドライバオブジェクト)の情報(主回路仕様階層)</returns>
		public IList<IDriverMainPower> EnumDriverMainPower(ServoDriver select, out DriverMainPower selected)
		{
			// Keyed by the main power type key string; a null key from any driver makes the
			// grouping dictionary throw.
			return EnumDriverObject<IDriverMainPower, DriverMainPower, string>(
				(service, drivers) => new DriverMainPower(service, drivers),
				(driver) => driver.MainPowerTypeKey,
				service_, drivers_, select, out selected);
		}
	}
}
