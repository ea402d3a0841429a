/*
 * Abstract entry point for services. A derived factory assigns the shared instance, and callers
 * use it to get the connect service or a per-connection service, then release that connection's
 * services through UnInitialize.
 */
using ZalroRo.Common.Utility;
using ZalroRo.Service.DeviceConnection;
using ZalroRo.Service.IOData;
using ZalroRo.SystemCommon;

namespace ZalroRo.Service
{
    /// <summary>
    /// サービスを取得するためのファクトリ
    /// </summary>
    public abstract class ServiceFactory
    {
        private const int LOG_EVENT_ID = 10206;

        /// <summary>
        /// Instance returns null until a derived factory sets this field.
        /// </summary>
        protected static ServiceFactory instance_;

        /// <summary>
        /// このクラスのインスタンスを
        /// シングルトンパターンで返却します
        /// </summary>
        public static ServiceFactory Instance { get { return instance_; } }

        protected ServiceFactory() { }

        public abstract IDeviceConnectService DeviceConnectService { get; }

        public abstract T GetService<T>(ConnectingDevice connectingDevice) where T : IService;

        public abstract void UnInitialize(ConnectingDevice connectingDevice);

    }
}
