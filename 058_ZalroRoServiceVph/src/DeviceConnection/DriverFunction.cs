/*
 * Function layer of the driver hierarchy: an object built for a group of drivers that share
 * series, sub-series and function key. It inherits the series and sub-series members, which also
 * read the first driver, and adds the function key and translated caption. It splits the group by
 * InputPowerValue into DriverPowerInput children.
 */
using System.Collections.Generic;
using ZalroRo.Application.Xml;
using ZalroRo.Service.DeviceConnection;

namespace ZalroRo.Service.Vph.DeviceConnection
{
	/// <summary>
	/// 駆動部(制御部)機能クラス
	/// </summary>
	public class DriverFunction : DriverSubSeries, IDriverFunction
	{
		#region IDriverFunction メンバ

		/// <summary>
		/// 機能
		/// </summary>
		string IDriverFunction.DriverFunctionKey
		{
			// The group was formed on this key one layer up, so the first driver stands for all.
			// drivers_[0] throws when the object was built with an empty list; groups from
			// EnumDriverObject hold at least one driver.
			get { return drivers_[0].DriverFunctionKey; }
		}

		/// <summary>
		/// 機能のキャプション
		/// </summary>
		string IDriverFunction.DriverFunctionCaption
		{
			// The caption comes from DriverFunction, not from the key, and is passed through the
			// translation lookup before display.
			get { return LanguageXmlSettings.getTranslatedValue(drivers_[0].DriverFunction); }
		}

		/// <summary>
		/// 制御部(ドライバオブジェクト)の情報(電源仕様階層)を取得する
		/// </summary>
		/// <returns>制御部(ドライバオブジェクト)の情報(電源仕様階層)</returns>
		IList<IDriverPowerInput> IDriverFunction.EnumDriverPowerInput()
		{
			// Interface callers need no default, so null is passed and the out result is dropped.
			DriverPowerInput selected;
			return EnumDriverPowerInput(null, out selected);
		}

		#endregion IDriverFunction メンバ

		/// <summary>
		/// コンストラクター
		/// </summary>
		/// <param name="service">サービス</param>
		/// <param name="drivers">ドライバーの配列</param>
		public DriverFunction(VphDeviceConnectService service, IList<ServoDriver> drivers)
			: base(service, drivers)
		{
		}

		/// <summary>
		/// 制御部(ドライバオブジェクト)の情報(電源仕様階層)を取得する
		/// </summary>
		/// <param name="select">既定値として出力する対象のDriver</param>
		/// <param name="selected">既定値のDriverPowerInput</param>
		/// <returns>制御部(ドライバオブジェクト)の情報(電源仕様階層)</returns>
		public IList<IDriverPowerInput> EnumDriverPowerInput(ServoDriver select, out DriverPowerInput selected)
		{
			// The integer InputPowerValue is the grouping key, so drivers with the same value
			// share one DriverPowerInput child.
			return EnumDriverObject<IDriverPowerInput, DriverPowerInput, int>(
				(service, drivers) => new DriverPowerInput(service, drivers),
				(driver) => driver.InputPowerValue,
				service_, drivers_, select, out selected);
		}
	}
}
