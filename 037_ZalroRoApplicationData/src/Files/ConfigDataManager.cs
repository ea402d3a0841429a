/*
 * Process-wide registry holding at most one configuration object per type, reached through the
 * eagerly created Instance.
 */
using System;
using System.Collections.Generic;

namespace ZalroRo.Application.Data.Files
{
    public class ConfigDataManager
    {
        private static ConfigDataManager instance_ = new ConfigDataManager();

        public static ConfigDataManager Instance
        {
            get
            {
                return instance_;
            }
        }

        private Dictionary<System.Type, ConfigDataBase> configDataDic_;

        private ConfigDataManager()
        {
            configDataDic_ = new Dictionary<Type, ConfigDataBase>();
        }

        /// <summary>
        /// Keys by the generic argument, not the object's runtime type. Data stored through
        /// SetConfigData&lt;ConfigDataBase&gt; is therefore not found by
        /// GetConfigData&lt;MainToolBarData&gt;. A type never registered returns null.
        /// </summary>
        public T GetConfigData<T>() where T : ConfigDataBase
        {
            T data = default(T);

            Type type = typeof(T);

            if(configDataDic_.ContainsKey(type))
            {
                data = configDataDic_[type] as T;
            }

            return data;
        }

        /// <summary>
        /// A second call for the same type replaces the earlier object instead of throwing.
        /// </summary>
        public void SetConfigData<T>(T configData) where T : ConfigDataBase
        {
            Type type = typeof(T);

            if(!configDataDic_.ContainsKey(type) )
            {
                configDataDic_.Add(type, configData);
            }
            else
            {
                configDataDic_[type] = configData;
            }
        }
    }
}
