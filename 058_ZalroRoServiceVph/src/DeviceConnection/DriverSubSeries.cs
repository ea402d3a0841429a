/*
 * Sub-series layer of the driver hierarchy: a group of drivers that share a series and a
 * DriverSubSeries value. It inherits the series members and adds the sub-series key and translated
 * caption from the first driver. It splits the group by DriverFunctionKey into DriverFunction
 * children.
 */
using System.Collections.Generic;
using ZalroRo.Application.Xml;
using ZalroRo.Service.DeviceConnection;

namespace ZalroRo.Service.Vph.DeviceConnection
{
	/// <summary>
	/// 駆動部(制御部)サブクラス
	/// </summary>
	public class DriverSubSeries : DriverSeries, IDriverSubSeries
	{
		#region IDriverSubSeries メンバ

		/// <summary>
		/// サブシリーズ
		/// </summary>
		string IDriverSubSeries.DriverSubSeriesKey
		{
			// The key is read from the first driver; the group was formed on DriverSubSeries, not
			// on this key.
			get { return drivers_[0].DriverSubSeriesKey; }
		}

		/// <summary>
		/// サブシリーズのキャプション
		/// </summary>
		string IDriverSubSeries.DriverSubSeriesCaption
		{
			// The translated caption uses DriverSubSeries, which was the grouping value, so it is
			// equal across the group.
			get { return LanguageXmlSettings.getTranslatedValue(drivers_[0].DriverSubSeries); }
		}

		/// <summary>
		/// 制御部(ドライバオブジェクト)の情報(機能階層)を取得する
		/// </summary>
		/// <returns>制御部(ドライバオブジェクト)の情報(機能階層)</returns>
		IList<IDriverFunction> IDriverSubSeries.EnumDriverFunction()
		{
			// Null selects nothing; the discarded out value is always null here.
			DriverFunction selected;
			return EnumDriverFunction(null, out selected);
		}

		#endregion IDriverSubSeries メンバ

		/// <summary>
		/// コンストラクター
		/// </summary>
		/// <param name="service">サービス</param>
		/// <param name="drivers">ドライバーの配列</param>
		public DriverSubSeries(VphDeviceConnectService service, IList<ServoDriver> drivers)
			: base(service, drivers)
		{
		}

		/// <summary>
		/// 制御部(ドライバオブジェクト)の情報(機能階層)を取得する
		/// </summary>
		/// <param name="select">既定値として出力する対象のDriver</param>
		/// <param name="selected">既定値のDriverFunction</param>
		/// <returns>制御部(ドライバオブジェクト)の情報(機能階層)</returns>
		public IList<IDriverFunction> EnumDriverFunction(ServoDriver select, out DriverFunction selected)
		{
			// The string DriverFunctionKey is the grouping key; a null key throws in the grouping
			// dictionary.
			return EnumDriverObject<IDriverFunction, DriverFunction, string>(
				(service, drivers) => new DriverFunction(service, drivers),
				(driver) => driver.DriverFunctionKey,
				service_, drivers_, select, out selected);
		}
	}
}
