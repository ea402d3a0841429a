/*
 * Base for the serializable configuration roots. It provides an overridable CreateInitialData that
 * does nothing by default and a lookup from a device size name to DeviceSizes.
 */
using System;
using System.Collections.Generic;

namespace ZalroRo.Application.Data.Files
{
    public class ConfigDataBase
    {
        /// <summary>
        /// Built once at type initialization from the enum names, so it maps "Word", "Long" and
        /// "Bit". Lookups are case-sensitive.
        /// </summary>
        private static readonly Dictionary<String, DeviceSizes> DEVICE_SIZES_MAP = CreateDeviceSizesMap();

        public enum DeviceSizes
        {
            Word = 0,
            Long,
            Bit,
        }

        public ConfigDataBase() { }

        public virtual void CreateInitialData() { }

        /// <summary>
        /// Unknown text falls back to Word, so "long" gives Word. A null name makes the dictionary
        /// lookup throw ArgumentNullException.
        /// </summary>
        public static DeviceSizes GetDeviceSizes(string name)
        {
            DeviceSizes deviceSize = DeviceSizes.Word;

            if(DEVICE_SIZES_MAP.ContainsKey(name))
            {
                deviceSize = DEVICE_SIZES_MAP[name];
            }

            return deviceSize;
        }

        private static Dictionary<String, DeviceSizes> CreateDeviceSizesMap()
        {
            Dictionary<String, DeviceSizes> sizes = new Dictionary<String, DeviceSizes>();

            foreach(DeviceSizes deviceSize in Enum.GetValues(typeof(DeviceSizes)))
            {
                sizes.Add(deviceSize.ToString(), deviceSize);
            }

            return sizes;
        }
    }
}
