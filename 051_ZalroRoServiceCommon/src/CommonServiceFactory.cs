/*
 * Hands out one service object per requested interface for each connected device, creating it on
 * first request and caching it afterwards. Initialize builds the single shared factory only while
 * ServiceFactory.instance_ is empty, takes the resource manager from the init info and passes that
 * info to the device-connect service. GetService first searches the device's cached list.
 * Otherwise it instantiates the class mapped from the interface, initializes it with the device's
 * task scheduler when it derives from ServiceBase, and caches it. UnInitialize shuts down every
 * cached service of one device and forgets that device.
 */
using System;
using System.Collections.Generic;
using ZalroRo.Common.Utility;
using ZalroRo.Service.Frequency;
using ZalroRo.Service.Frequency.Implementation;
using ZalroRo.Service.Oscilloscope;
using ZalroRo.Service.Oscilloscope.Implementation;
using ZalroRo.Service.Parameter;
using ZalroRo.Service.Parameter.Implementation;
using ZalroRo.Service.Common.DeviceConnection;
using ZalroRo.Service.DeviceConnection;
using ZalroRo.Service.Status;
using ZalroRo.Service.Status.Implementation;
using ZalroRo.Service.OscTest;
using ZalroRo.Service.OscTest.Implementation;
using ZalroRo.Service.UnitSystem;
using ZalroRo.Service.UnitSystem.Implementation;

namespace ZalroRo.Service.Common
{
    /// <summary>
    /// HC共通機能（装置接続確認）のサービスインスタンスを生成します。
    /// </summary>
    public class CommonServiceFactory : ServiceFactory
    {
        #region "Private member variable"

        /// <summary>
        /// Event id attached to the debug entry written whenever GetService creates a new service.
        /// </summary>
        private const int LOG_EVENT_ID = 1020101;

        private IResourceManager resourceManager_;

        /// <summary>
        /// Per-device cache of created services, keyed by the ConnectingDevice as the dictionary
        /// compares keys; GetService adds entries and only UnInitialize removes them.
        /// </summary>
        private Dictionary<ConnectingDevice, List<IService>> serviceDictionary_ =
            new Dictionary<ConnectingDevice, List<IService>>();
        /// <summary>
        /// Maps each requestable interface to the concrete class CreateService instantiates; a type
        /// argument not listed here makes the lookup throw KeyNotFoundException.
        /// </summary>
        private Dictionary<Type, Type> implementDictionary_ = new Dictionary<Type, Type>()
        {
            {typeof(IOscilloscopeService), typeof(OscilloscopeService)},
            {typeof(IMonitorStatusService), typeof(MonitorStatusService)},
            {typeof(IProvideUnitService), typeof(ProvideUnitService)},
            {typeof(IMeasureFrequencyService), typeof(MeasureFrequencyService)},
            {typeof(IReadParameterService), typeof(ReadParameterService)},
            {typeof(ISendParameterService), typeof(SendParameterService)},
            {typeof(IOscTestService), typeof(OscTestService)},
        };

        /// <summary>
        /// Created together with the factory and returned unchanged by DeviceConnectService;
        /// Initialize configures it once, before the factory becomes the shared instance.
        /// </summary>
        private CommonDeviceConnectService deviceConnectService_ = new CommonDeviceConnectService();

        #endregion

        #region "Consructor"

        /// <summary>
        /// Private, so a factory can only come from the static Initialize, which publishes it
        /// through ServiceFactory.instance_.
        /// </summary>
        private CommonServiceFactory()
        {
        }

        #endregion

        /// <summary>
        /// デバイス接続サービスインスタンスを取得します。
        /// </summary>
        public override IDeviceConnectService DeviceConnectService
        {
            get { return deviceConnectService_; }
        }

        /// <summary>
        /// サービスインスタンスを取得します。
        /// </summary>
        /// <typeparam name="T">要求する機能の種類</typeparam>
        /// <param name="connectingDevice">接続する機器情報のインスタンス</param>
        public override T GetService<T>(ConnectingDevice connectingDevice)
        {
            if (serviceDictionary_.ContainsKey(connectingDevice) == true)
            {
                // The first cached service assignable to T is returned, so one object implementing
                // several interfaces answers requests for each of them.
                foreach (IService service in serviceDictionary_[connectingDevice])
                {
                    if (service is T) { return (T)service; }
                }
            }
            else
            {
                // The list is registered before creation, so if CreateService throws, the device
                // keeps an empty list that UnInitialize later removes.
                serviceDictionary_.Add(connectingDevice, new List<IService>());
            }

            // 要求する機能を満たすインスタンスを作成する
            T implement = this.CreateService<T>();

            // Services not deriving from ServiceBase are cached without initialization;
            // resourceManager_ is null here when Initialize received no init info.
            ServiceBase serviceBase = implement as ServiceBase;
            if (serviceBase != null)
            {
                // デバイスインスタンスを初期化する
                serviceBase.Initialize(connectingDevice.DeviceControlTaskScheduler, resourceManager_);
            }

            // The created object must implement IService for this cast to succeed.
            serviceDictionary_[connectingDevice].Add((IService)implement);

            Logger.Debug(LOG_EVENT_ID, "Service created: {0}", implement.GetType());

            return implement;
        }

        /// <summary>
        /// インスタンスの終了処理を行います。
        /// </summary>
        /// <param name="connectingDevice">接続する機器情報のインスタンス</param>
        public override void UnInitialize(ConnectingDevice connectingDevice)
        {
            // 通信機器に対応するサービスのインスタンスを持っていない場合は終了する
            if (serviceDictionary_.ContainsKey(connectingDevice) == false) { return; }

            // サービスの終了処理を実施する
            foreach (IService service in serviceDictionary_[connectingDevice])
            {
                service.UnInitialize();
            }
            serviceDictionary_.Remove(connectingDevice);

            // Clears the shared instance once no device holds cached services.
            if (ServiceFactory.instance_ == this && serviceDictionary_.Count == 0)
            {
                ServiceFactory.instance_ = null;
            }
        }

        /// <summary>
        /// インスタンスを初期化します。
        /// </summary>
        /// <param name="initInfo">初期化情報</param>
        public static void Initialize(CommonServiceInitInfo initInfo = null)
        {
            // A call made while a shared instance exists changes nothing, so its init info is
            // ignored; after UnInitialize has cleared the instance, the next call builds a fresh
            // factory with empty caches.
            if (ServiceFactory.instance_ == null)
            {
                CommonServiceFactory factory = new CommonServiceFactory();
                if (initInfo != null)
                {
                    factory.resourceManager_ = initInfo.ResourceManager;
                }
                // Receives initInfo even when it is null, leaving that case to the device-connect
                // service.
                factory.deviceConnectService_.Initialize(initInfo);

                ServiceFactory.instance_ = factory;
            }
        }

        /// <summary>
        /// 指定された種類を満たすインスタンスを生成します。
        /// </summary>
        /// <typeparam name="T">要求する機能の種類</typeparam>
        private T CreateService<T>()
        {
            // Activator.CreateInstance needs a public parameterless constructor on the mapped
            // class; the new object is cast back to the requested type.
            return (T)Activator.CreateInstance(implementDictionary_[typeof(T)]);
        }

    }

    /// <summary>
	/// 共通サービスの初期化情報クラスです。
	/// </summary>
	public class CommonServiceInitInfo
    {
        #region "Public member variable"

        /// <summary>
        /// 装置情報XMLファイルのパス
        /// </summary>
        public string DeviceXmlPath { get; set; }

        /// <summary>
        /// モータキー情報XMLファイルのパス
        /// </summary>
        public string MotorXmlPath { get; set; }

        /// <summary>
        /// エンコーダキー情報XMLファイルのパス(エンコーダ設定画面)
        /// </summary>
        public string Encoder1XmlPath { get; set; }

        /// <summary>
        /// エンコーダキー情報XMLファイルのパス(インアクセスポート １)
        /// </summary>
        public string Encoder2XmlPath { get; set; }

        /// <summary>
        /// 磁極センサキー情報XMLファイルのパス
        /// </summary>
        public string MagneticPoleSensorXmlPath { get; set; }

        /// <summary>
        /// 装置画像ファイル配置ディレクトリのパス
        /// </summary>
        public string ImageDir { get; set; }

        /// <summary>
        /// リソースマネージャのインスタンス
        /// </summary>
        public IResourceManager ResourceManager { get; set; }

        #endregion

    }

}
