/*
 * Holds a single eagerly created factory that OnInitialize registers as the base class's shared
 * instance, so the base-level accessor returns this factory only after that call. OnUninitialize
 * drops only this class's own reference, and the instance already assigned to the base stays in
 * place.
 */
namespace ZalroRo.Application.Windows.ViewModel {
    using ZalroRo.Application.DeviceOperation;
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// 機器操作ファクトリクラス(DeviceOperationFactory)
    /// </summary>
    public class DeviceOperationFactory : DeviceOperationFactoryBase {
        /// <summary>
        /// DeviceOperationFactoryクラスのインスタンス
        /// </summary>
        private static DeviceOperationFactory instance_ = new DeviceOperationFactory();

        /// <summary>
        /// 機器操作インスタンスの辞書
        /// </summary>
        private Dictionary<Type, DeviceOperationBase> instanseDic_;

        /// <summary>
        /// DeviceOperationFactoryのインスタンス
        /// </summary>
        public static DeviceOperationFactory Instance {
            get {
                return instance_;
            }
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        private DeviceOperationFactory()
            : base() {
            instanseDic_ = new Dictionary<Type, DeviceOperationBase>();
        }

        /// <summary>
        /// 初期化を行います。
        /// </summary>
        public static void OnInitialize() {
            // Calling this after OnUninitialize assigns null to the base instance.
            DeviceOperationFactoryBase.Instance = instance_;
        }

        /// <summary>
        /// インスタンスを解放します。
        /// </summary>
        public static void OnUninitialize() {
            // After this, Instance returns null while DeviceOperationFactoryBase.Instance still
            // holds the earlier object.
            instance_ = null;
        }
    }
}
