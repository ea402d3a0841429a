/*
 * Holds a list of measurement targets, the units and device addresses shared by them, and the
 * number of the initial target. CopyTo merges InitNo, then the shared units and device addresses,
 * then the target list. Each step keeps values the receiving instance specified itself.
 */
namespace ZalroRo.DataEditingSoftware.WindowSettings.OscTest {
    using System.Collections.Generic;
    using System.Xml.Serialization;

    /// <summary>
    /// 測定対象情報を保持
    /// </summary>
    public class MeasuringTargets {
        /// <summary>
        /// 初期値の測定対象のNoを取得・設定します。
        /// </summary>
        [XmlAttribute("init_no")]
        public int InitNo { get; set; }

        /// <summary>
        /// 初期値の測定対象のNoの指定を確認する値を取得・設定します。
        /// </summary>
        [XmlIgnore]
        public bool InitNoSpecified { get; set; }

        /// <summary>
        /// 測定対象のリストを取得・設定します。
        /// </summary>
        [XmlElement("measuring_target")]
        public List<MeasuringTarget> ValueList { get; set; }

        /// <summary>
        /// 単位の情報を取得・設定します。
        /// </summary>
        [XmlElement("units")]
        public Units UnitList { get; set; }

        /// <summary>
        /// デバイスアドレスの情報を取得・設定します。
        /// </summary>
        [XmlElement("device_addresses")]
        public DeviceAddresses DeviceAddressList { get; set; }

        /// <summary>
        /// コピー先のインスタンスに、自インスタンスの値をコピーする
        /// </summary>
        /// <param name="measuringTargets">コピー先のインスタンス</param>
        public void CopyTo(MeasuringTargets measuringTargets) {
            // A null target is ignored, so callers can pass a nested list that was absent from the
            // file without checking.
            if (measuringTargets == null) {
                return;
            }
            if (!measuringTargets.InitNoSpecified) {
                measuringTargets.InitNo = this.InitNo;
            }
            CopyUnitsTo(measuringTargets);
            CopyDeviceAddressesTo(measuringTargets);
            CopyTargetListTo(measuringTargets);
        }

        /// <summary>
        /// An empty or null list receives a new MeasuringTarget for each source entry. A non-empty
        /// list keeps its members and merges each one from every source entry with the same No.
        /// </summary>
        private void CopyTargetListTo(MeasuringTargets measuringTargets) {
            var targetList = measuringTargets.ValueList;
            if (targetList == null) {
                targetList = new List<MeasuringTarget>();
            }
            if (targetList.Count == 0) {
                // Each new MeasuringTarget starts with all flags false, so CopyTo gives it every
                // value of the source, including its nested lists. This.ValueList must be non-null
                // here.
                foreach (var t in this.ValueList) {
                    var value = new MeasuringTarget();
                    t.CopyTo(value);
                    targetList.Add(value);
                }
                measuringTargets.ValueList = targetList;
            } else {
                for (var i = 0; i < targetList.Count; i++) {
                    // Example: a receiving list with targets no 2 and 5 is merged from source
                    // entries 2 and 5 only; source targets with other numbers are not added.
                    foreach (var t in this.ValueList) {
                        if (targetList[i].No == t.No) {
                            t.CopyTo(targetList[i]);
                        }
                    }
                }
                measuringTargets.ValueList = targetList;
            }
        }

        /// <summary>
        /// Merges the shared units into the receiving instance and creates its Units when missing.
        /// Nothing happens when this instance has none.
        /// </summary>
        private void CopyUnitsTo(MeasuringTargets measuringTargets) {
            if (this.UnitList == null) {
                return;
            }
            var unitList = measuringTargets.UnitList;
            if (unitList == null) {
                unitList = new Units();
            }
            this.UnitList.CopyTo(unitList);
            measuringTargets.UnitList = unitList;
        }

        /// <summary>
        /// Same pattern as CopyUnitsTo, applied to the shared device addresses.
        /// </summary>
        private void CopyDeviceAddressesTo(MeasuringTargets measuringTargets) {
            if (this.DeviceAddressList == null) {
                return;
            }
            var deviceAddressList = measuringTargets.DeviceAddressList;
            if (deviceAddressList == null) {
                deviceAddressList = new DeviceAddresses();
            }
            this.DeviceAddressList.CopyTo(deviceAddressList);
            measuringTargets.DeviceAddressList = deviceAddressList;
        }
    }

}
