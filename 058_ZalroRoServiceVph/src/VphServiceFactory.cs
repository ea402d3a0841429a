/*
 * Singleton factory for the device services. Initialize creates the one instance, stores the
 * optional resource manager and initializes the shared device connection service. GetService keeps
 * one list of services per device and returns an existing service of the requested type, or else
 * creates one from a fixed interface-to-class map and initializes it with the device's task
 * scheduler. UnInitialize releases each service of a device, drops its list and clears the
 * instance once no device remains.
 */
using System;
using System.Collections.Generic;
using ZalroRo.Common.Utility;
using ZalroRo.Service.DeviceConnection;
using ZalroRo.Service.OscTest;
using ZalroRo.Service.OscTest.Implementation;
using ZalroRo.Service.Oscilloscope;
using ZalroRo.Service.Oscilloscope.Implementation;
using ZalroRo.Service.Parameter;
using ZalroRo.Service.Parameter.Implementation;
using ZalroRo.Service.Frequency;
using ZalroRo.Service.Frequency.Implementation;
using ZalroRo.Service.Status;
using ZalroRo.Service.Status.Implementation;
using ZalroRo.Service.UnitSystem;
using ZalroRo.Service.UnitSystem.Implementation;
using ZalroRo.Service.Vph.DeviceConnection;

namespace ZalroRo.Service.Vph
{
	/// <summary>
	/// サービスのファクトリーです。
	/// </summary>
	public class VphServiceFactory : ServiceFactory
	{
		/// <summary>
		/// イベントログのイベントID
		/// </summary>
		private const int LOG_EVENT_ID = 1020101;

		/// <summary>
		/// リソースマネージャ
		/// </summary>
		private IResourceManager resourceManager_;

		/// <summary>
		/// サービスを格納する辞書
		/// </summary>
		private Dictionary<ConnectingDevice, List<IService>> serviceDictionary_ = new Dictionary<ConnectingDevice, List<IService>>();

		/// <summary>
		/// サービスの種類と実装の関係を格納する辞書
		/// </summary>
		private Dictionary<Type, Type> implementDictionary_ = new Dictionary<Type, Type>()
		{
			{ typeof(IOscilloscopeService), typeof(OscilloscopeService) },
			{ typeof(IMonitorStatusService), typeof(MonitorStatusService) },
			{ typeof(IProvideUnitService), typeof(ProvideUnitService) },
			{ typeof(IMeasureFrequencyService), typeof(MeasureFrequencyService) },
			{ typeof(Status.IReadParameterService), typeof(Status.Implementation.ReadParameterService) },
			{ typeof(ISendParameterService), typeof(SendParameterService) },
			{ typeof(IOscTestService), typeof(OscTestService) }
		};

		/// <summary>
		/// デバイス通信に関係する共通処理のサービス
		/// </summary>
		private VphDeviceConnectService deviceConnectService_ = new VphDeviceConnectService();

		/// <summary>
		/// コンストラクター
		/// </summary>
		private VphServiceFactory()
		{ }

		/// <summary>
		/// デバイス通信に関係する共通処理のサービスを取得する
		/// </summary>
		public override IDeviceConnectService DeviceConnectService
		{
			get
			{
				return deviceConnectService_;
			}
		}

		/// <summary>
		/// 指定したデバイスに接続できるサービスを取得する
		/// </summary>
		/// <typeparam name="T">サービスのインターフェース</typeparam>
		/// <param name="connectingDevice">サービスが扱うデバイス</param>
		/// <returns>サービス</returns>
		public override T GetService<T>(ConnectingDevice connectingDevice)
		{
			// Services are reused per device: the first one in the list that is a T is returned,
			// so repeated calls for one device and type give the same object.
			if (serviceDictionary_.ContainsKey(connectingDevice) == true)
			{
				foreach (var serv in serviceDictionary_[connectingDevice])
				{
					if (serv is T)
					{
						return (T)serv;
					}
				}
			}
			else
			{
				// The empty list is added before creation, so the Add below always finds an entry
				// for the device.
				serviceDictionary_.Add(connectingDevice, new List<IService>());
			}

			// Only interfaces listed in implementDictionary_ can be created; any other T makes the
			// lookup throw KeyNotFoundException, after the device entry was already added.
			T service = CreateService<T>();
			var serviceBase = service as ServiceBase;
			if (serviceBase != null)
			{
				// Services not derived from ServiceBase get no initialization; resourceManager_ is
				// null when Initialize received no init info.
				serviceBase.Initialize(connectingDevice.DeviceControlTaskScheduler, resourceManager_);
			}

			// The cast requires the created service to implement IService, or it throws
			// InvalidCastException before the service is stored.
			serviceDictionary_[connectingDevice].Add((IService)service);

			Logger.Debug(LOG_EVENT_ID, "Service created: {0}", service.GetType());

			return service;
		}

		/// <summary>
		/// 指定したデバイスに接続できるサービスを解放する
		/// </summary>
		/// <param name="connectingDevice">サービスが扱うデバイス</param>
		public override void UnInitialize(ConnectingDevice connectingDevice)
		{
			// Unknown devices are ignored, so a second call for the same device does nothing,
			// including the instance reset below.
			if (serviceDictionary_.ContainsKey(connectingDevice) == false)
			{
				return;
			}

			foreach (var service in serviceDictionary_[connectingDevice])
			{
				// Each service of the device is uninitialized in creation order before its list is
				// dropped.
				service.UnInitialize();
			}

			serviceDictionary_.Remove(connectingDevice);

			// Releasing the last device also clears the shared factory instance, so Initialize must
			// run again before the factory can be reused.
			if (instance_ == this && serviceDictionary_.Count == 0)
			{
				instance_ = null;
			}
		}

		/// <summary>
		/// 初期化
		/// </summary>
		/// <param name="initInfo">初期化情報</param>
		public static void Initialize(VphServiceInitInfo initInfo = null)
		{
			// Once an instance exists, later calls do nothing, so a second initInfo is ignored
			// until UnInitialize has cleared the instance.
			if (ServiceFactory.instance_ == null)
			{
				var instance = new VphServiceFactory();
				if (initInfo != null)
				{
					instance.resourceManager_ = initInfo.ResourceManager;
				}
				// initInfo is passed on as given, null included, before the instance becomes
				// visible through instance_.
				instance.deviceConnectService_.Initialize(initInfo);
				ServiceFactory.instance_ = instance;
			}
		}

        /// <summary>
        /// サービスのインスタンスを生成する
        /// </summary>
        /// <typeparam name="T">サービスのインターフェース</typeparam>
        /// <returns>サービスのインスタンス</returns>
        private T CreateService<T>()
		{
			// For example, T = IOscTestService maps to OscTestService. Activator.CreateInstance
			// then needs a public parameterless constructor on that class.
			Type impType = implementDictionary_[typeof(T)];
			return (T)Activator.CreateInstance(impType);
		}
	}
}
