/*
 * Base of the layered driver classes: each object holds the service and a list of ServoDriver
 * entries that share the values of the layers above it. EnumDriverObject splits such a list into
 * groups by a key and builds one child object per group through a generator. It also reports which
 * child holds a given driver, so callers can preselect it. Each subclass calls it with its own
 * drivers_ list and the key of the next layer down.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using ZalroRo.Service.DeviceConnection;

namespace ZalroRo.Service.Vph.DeviceConnection
{
	/// <summary>
	/// Driver系クラスの親クラス
	/// </summary>
	[SuppressMessage("Microsoft.Security", "CA2104:DoNotDeclareReadOnlyMutableReferenceTypes")]
	public class DriverBase
	{
		/// <summary>
		/// サービス
		/// </summary>
		protected VphDeviceConnectService service_;

		/// <summary>
		/// Driverの情報
		/// </summary>
		protected List<ServoDriver> drivers_ = new List<ServoDriver>();

		/// <summary>
		/// コンストラクター
		/// </summary>
		/// <param name="service">サービス</param>
		/// <param name="drivers">ドライバーの配列</param>
		protected DriverBase(VphDeviceConnectService service, IList<ServoDriver> drivers)
		{
			service_ = service;

			// The drivers are copied into this object's own list, so later adds or removes on the
			// caller's list do not change this group.
			drivers_.AddRange(drivers);
		}

		/// <summary>
		/// DriverObjectを列挙する
		/// </summary>
		/// <typeparam name="T1">列挙対象のインターフェースタイプ</typeparam>
		/// <typeparam name="T2">列挙対象の実施型</typeparam>
		/// <typeparam name="T3">DriverObjectを区分する値のタイプ</typeparam>
		/// <param name="generator">DriverObjectのインスタンス生成メソッド</param>
		/// <param name="keyProvider">DriverObjectを区分する値を取得するメソッド</param>
		/// <param name="service">サービス</param>
		/// <param name="drivers">ドライバーの配列</param>
		/// <param name="selectSource">既定値として出力する対象のDriver</param>
		/// <param name="selectedItem">既定値のDriverObject</param>
		/// <returns>制御部(ドライバオブジェクト)の情報(階層型コントロール各階層に表示する機種情報階層)</returns>
		public static IList<T1> EnumDriverObject<T1, T2, T3>(Func<VphDeviceConnectService, List<ServoDriver>, T2> generator, Func<ServoDriver, T3> keyProvider, VphDeviceConnectService service, IList<ServoDriver> drivers, ServoDriver selectSource, out T2 selectedItem) where T1 : IDriverSeries where T2 : class, T1
		{
			// Stays null when selectSource is null or is found in no group.
			selectedItem = default(T2);
			Dictionary<T3, List<ServoDriver>> collection = new Dictionary<T3, List<ServoDriver>>();
			foreach (var driver in drivers)
			{
				// Drivers with equal keys, by the dictionary's default comparer, share one list in
				// input order. For example, keys 100, 200, 100 give two groups, [d1, d3] and [d2].
				// A null key makes ContainsKey throw.
				T3 key = keyProvider(driver);

				if (collection.ContainsKey(key) == false)
				{
					collection.Add(key, new List<ServoDriver>() { driver });
				}
				else
				{
					collection[key].Add(driver);
				}
			}

			// One child is built per group, so the result holds as many entries as there were
			// distinct keys.
			List<T1> result = new List<T1>(collection.Count);
			foreach (var pair in collection)
			{
				T2 driverObject = generator(service, pair.Value);

				result.Add(driverObject);

				// Contains uses the driver's Equals; the child built from the group holding
				// selectSource becomes the out value.
				if (selectSource != null && pair.Value.Contains(selectSource))
				{
					selectedItem = driverObject;
				}
			}

			return result;
		}
	}
}
