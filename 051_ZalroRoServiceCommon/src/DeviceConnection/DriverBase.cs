/*
 * Base of a drill-down chain in which each node holds a group of servo drivers that share one
 * value at its level. EnumDriverObject splits a node's drivers into child groups by a key and
 * builds one child node per group. It also reports the child that contains a given driver.
 */
using ZalroRo.Service.DeviceConnection;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ZalroRo.Service.Common.DeviceConnection
{
    public class DriverBase
    {
        protected CommonDeviceConnectService service_;
        /// <summary>
        /// AddRange copies the element references into a list owned by this node, so later changes
        /// to the caller's list do not alter the group.
        /// </summary>
        protected List<ServoDriver> drivers_ = new List<ServoDriver>();

        protected DriverBase(CommonDeviceConnectService service, IList<ServoDriver> drivers)
        {
            this.service_ = service;
            this.drivers_.AddRange(drivers);
        }

        public static IList<T1> EnumDriverObject<T1, T2, T3>(
            Func<CommonDeviceConnectService, List<ServoDriver>, T2> generator,
            Func<ServoDriver, T3> keyProvider,
            CommonDeviceConnectService service,
            IList<ServoDriver> drivers,
            ServoDriver selectSource,
            out T2 selectedItem) where T2 : class, T1 where T1 : IDriverSeries
        {
            selectedItem = null;

            Dictionary<T3, List<ServoDriver>> tempDic = new Dictionary<T3, List<ServoDriver>>();
            foreach (ServoDriver driver in drivers)
            {
                T3 key = keyProvider(driver);
                if (tempDic.ContainsKey(key) == false)
                {
                    tempDic.Add(key, new List<ServoDriver> { driver });
                }
                else
                {
                    tempDic[key].Add(driver);
                }
            }

            List<T1> results = new List<T1>(tempDic.Count);
            foreach (KeyValuePair<T3, List<ServoDriver>> kvp in tempDic)
            {
                T2 _result = generator(service, kvp.Value);
                results.Add(_result);
                // Example: drivers A and C with key 100 and B with key 200, with selectSource C,
                // give nodes for [A, C] and [B], and selectedItem is the [A, C] node; with a null
                // or unmatched selectSource it stays null.
                if (selectSource != null && kvp.Value.Contains(selectSource))
                {
                    selectedItem = _result;
                }
            }
            return results;

        }
    }
}
