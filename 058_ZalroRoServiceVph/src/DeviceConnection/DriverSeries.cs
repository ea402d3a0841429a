/*
 * Series layer at the top of the driver hierarchy: a group of drivers that share a series. It
 * exposes the series key and translated caption from the first driver. It splits the group by the
 * DriverSubSeries value into DriverSubSeries children, and every lower layer derives from this
 * class.
 */
using System.Collections.Generic;
using ZalroRo.Application.Xml;
using ZalroRo.Service.DeviceConnection;

namespace ZalroRo.Service.Vph.DeviceConnection
{
	/// <summary>
	/// 駆動部(制御部)シリーズクラス
	/// </summary>
	public class DriverSeries : DriverBase, IDriverSeries
	{
		#region IDriverSeries メンバ

		/// <summary>
		/// シリーズ
		/// </summary>
		string IDriverSeries.DriverSeriesKey
		{
			// Read from the first driver only; the object must hold at least one driver.
			get { return drivers_[0].DriverSeriesKey; }
		}

		/// <summary>
		/// シリーズのキャプション
		/// </summary>
		string IDriverSeries.DriverSeriesCaption
		{
			// The caption comes from DriverSeries, not from the key, and is translated before
			// display.
			get { return LanguageXmlSettings.getTranslatedValue(drivers_[0].DriverSeries); }
		}

		/// <summary>
		/// 制御部(ドライバオブジェクト)の情報(サブシリーズ階層)を取得する
		/// </summary>
		/// <returns>制御部(ドライバオブジェクト)の情報(サブシリーズ階層)</returns>
		IList<IDriverSubSeries> IDriverSeries.EnumDriverSubSeries()
		{
			// No driver is preselected on the interface path, and the out value is dropped.
			DriverSubSeries selected;
			return EnumDriverSubSeries(null, out selected);
		}

		#endregion IDriverSeries メンバ

		/// <summary>
		/// コンストラクター
		/// </summary>
		/// <param name="service">サービス</param>
		/// <param name="drivers">ドライバーの配列</param>
		public DriverSeries(VphDeviceConnectService service, IList<ServoDriver> drivers)
			: base(service, drivers)
		{
		}

		/// <summary>
		/// 制御部(ドライバオブジェクト)の情報(サブシリーズ階層)を取得する
		/// </summary>
		/// <param name="select">既定値として出力する対象のDriver</param>
		/// <param name="selected">既定値のDriverSubSeries</param>
		/// <returns>制御部(ドライバオブジェクト)の情報(サブシリーズ階層)</returns>
		public IList<IDriverSubSeries> EnumDriverSubSeries(ServoDriver select, out DriverSubSeries selected)
		{
			// Grouping uses DriverSubSeries, the same value the child translates for its caption,
			// rather than DriverSubSeriesKey.
			return EnumDriverObject<IDriverSubSeries, DriverSubSeries, string>(
				(service, drivers) => new DriverSubSeries(service, drivers),
				(driver) => driver.DriverSubSeries,
				service_, drivers_, select, out selected);
		}
	}
}
