/*
 * Power-input layer of the driver hierarchy: a group of drivers that share series, sub-series,
 * function key and InputPowerValue. It exposes input power type, value and translated caption from
 * the first driver. It splits the group by integer Capacity into DriverOutputCapacity children.
 */
using System.Collections.Generic;
using ZalroRo.Application.Xml;
using ZalroRo.Service.DeviceConnection;

namespace ZalroRo.Service.Vph.DeviceConnection
{
	/// <summary>
	/// 駆動部(制御部)電源仕様クラス
	/// </summary>
	public class DriverPowerInput : DriverFunction, IDriverPowerInput
	{
		#region IDriverPowerInput メンバ

		/// <summary>
		/// 電源仕様
		/// </summary>
		int IDriverPowerInput.InputPowerType
		{
			// The group was keyed on InputPowerValue, not on InputPowerType, so this reads only
			// the first driver's type.
			get { return drivers_[0].InputPowerType; }
		}

		/// <summary>
		/// 電源仕様のキー
		/// </summary>
		int IDriverPowerInput.InputPowerValue
		{
			// InputPowerValue was the grouping key one layer up, so every driver in the group has
			// this value.
			get { return drivers_[0].InputPowerValue; }
		}

		/// <summary>
		/// 電源仕様のキャプション
		/// </summary>
		string IDriverPowerInput.InputPowerCaption
		{
			// Translated through the language settings before display.
			get { return LanguageXmlSettings.getTranslatedValue(drivers_[0].InputPowerCaption); }
		}

		/// <summary>
		/// 制御部(ドライバオブジェクト)の情報(容量階層)を取得する
		/// </summary>
		/// <returns>制御部(ドライバオブジェクト)の情報(容量階層)</returns>
		IList<IDriverOutputCapacity> IDriverPowerInput.EnumDriverOutputCapacity()
		{
			// Interface callers get the list without a preselected child.
			DriverOutputCapacity selected;
			return EnumDriverOutputCapacity(null, out selected);
		}

		#endregion IDriverPowerInput メンバ

		/// <summary>
		/// コンストラクター
		/// </summary>
		/// <param name="service">サービス</param>
		/// <param name="drivers">ドライバーの配列</param>
		public DriverPowerInput(VphDeviceConnectService service, IList<ServoDriver> drivers)
			: base(service, drivers)
		{
		}

		/// <summary>
		/// 制御部(ドライバオブジェクト)の情報(容量階層)を取得する
		/// </summary>
		/// <param name="select">既定値として出力する対象のDriver</param>
		/// <param name="selected">既定値のDriverOutputCapacity</param>
		/// <returns>制御部(ドライバオブジェクト)の情報(容量階層)</returns>
		public IList<IDriverOutputCapacity> EnumDriverOutputCapacity(ServoDriver select, out DriverOutputCapacity selected)
		{
			// Drivers with equal integer Capacity form one child; for example, capacities 100,
			// 200, 100 yield two DriverOutputCapacity objects.
			return EnumDriverObject<IDriverOutputCapacity, DriverOutputCapacity, int>(
				(service, drivers) => new DriverOutputCapacity(service, drivers),
				(driver) => driver.Capacity,
				service_, drivers_, select, out selected);
		}
	}
}
