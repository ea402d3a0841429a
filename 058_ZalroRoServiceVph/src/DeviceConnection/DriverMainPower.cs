/*
 * Main-circuit layer of the driver hierarchy. It reports the main power type, key, caption and the
 * first driver of a group that shares every upper key down to the main power type key. Unlike the
 * upper layers, it does not group locally. It hands the whole driver group to the service to list
 * motor product classifications.
 */
using System.Collections.Generic;
using ZalroRo.Application.Xml;
using ZalroRo.Service.DeviceConnection;

namespace ZalroRo.Service.Vph.DeviceConnection
{
	/// <summary>
	/// 駆動部(制御部)主回路クラス
	/// </summary>
	public class DriverMainPower : DriverOutputCapacity, IDriverMainPower
	{
		#region IDriverMainPower メンバ

		/// <summary>
		/// モータ製品分類形名キー
		/// </summary>
		int IDriverMainPower.MainPowerType
		{
			// MainPowerType was not the grouping key one layer up, only MainPowerTypeKey was, so
			// this is the first driver's value alone.
			get { return drivers_[0].MainPowerType; }
		}

		/// <summary>
		/// 主回路キー
		/// </summary>
		string IDriverMainPower.MainPowerKey
		{
			// This is the value the group was keyed on, so it is equal across the group.
			get { return drivers_[0].MainPowerTypeKey; }
		}

		/// <summary>
		/// 主回路のキャプション
		/// </summary>
		string IDriverMainPower.MainPowerCaption
		{
			get { return LanguageXmlSettings.getTranslatedValue(drivers_[0].MainPowerTypeCaption); }
		}

		/// <summary>
		/// モータ製品分類形
		/// </summary>
		IDriver IDriverMainPower.Driver
		{
			// The first driver of the group serves as the IDriver for this entry.
			get { return drivers_[0]; }
		}

		/// <summary>
		/// 制御部(ドライバオブジェクト)の情報(モータ製品分類形階層)を取得する
		/// </summary>
		/// <returns>制御部(ドライバオブジェクト)の情報(モータ製品分類形階層)</returns>
		IList<IMotorProductClassification> IDriverMainPower.EnumMotorProductClassification()
		{
			// Passing null asks for no preselected motor; the out result is discarded.
			MotorProductClassification selected;
			return EnumMotorProductClassfication(null, out selected);
		}

		#endregion IDriverMainPower メンバ

		/// <summary>
		/// コンストラクター
		/// </summary>
		/// <param name="service">サービス</param>
		/// <param name="drivers">ドライバーの配列</param>
		public DriverMainPower(VphDeviceConnectService service, IList<ServoDriver> drivers)
			: base(service, drivers)
		{
		}

		/// <summary>
		/// 階層型コントロール各階層に表示する機種情報階層を取得する
		/// </summary>
		/// <param name="select">既定値として出力する対象のDriver</param>
		/// <param name="selected">既定値のMotorProductClassification</param>
		/// <returns>制御部(ドライバオブジェクト)の情報(モータ製品分類形階層)</returns>
		public IList<IMotorProductClassification> EnumMotorProductClassfication(ServoMotor select, out MotorProductClassification selected)
		{
			// The whole group and the chosen motor go to the service, which fills selected. The
			// select type here is ServoMotor, not ServoDriver as in the other layers.
			return service_.EnumMotorProductClassfication(drivers_, select, out selected);
		}
	}
}
