/*
 * Describes one measurement target: its number, group, device address, value range, caption, type
 * and flags. It also holds nested support flags, units, device addresses and an optional list of
 * child targets. Each scalar has a Specified flag that XmlSerializer sets when the attribute is
 * read. CopyTo merges this instance into a target by filling only the target's unspecified scalars
 * and then handing the nested objects to their own CopyTo methods. Those methods recurse through
 * MeasuringTargets into child targets, so one call merges a whole target tree.
 */
namespace ZalroRo.DataEditingSoftware.WindowSettings.OscTest {
    using System.Collections.Generic;
    using System.Xml.Serialization;

    /// <summary>
    /// 測定対象情報を保持
    /// </summary>
    public class MeasuringTarget {
        /// <summary>
        /// 測定対象のNoを取得・設定します。
        /// </summary>
        [XmlAttribute("no")]
        public int No { get; set; }
        /// <summary>
        /// 測定対象のNoの指定を確認する値を取得・設定します。
        /// </summary>
        [XmlIgnore]
        public bool NoSpecified { get; set; }

        /// <summary>
        /// 測定対象のグループNoを取得・設定します。
        /// </summary>
        [XmlAttribute("group_no")]
        public int GroupNo { get; set; }
        /// <summary>
        /// 測定対象のグループNoの指定を確認する値を取得・設定します。
        /// </summary>
        [XmlIgnore]
        public bool GroupNoSpecified { get; set; }

        /// <summary>
        /// デバイスアドレスを取得・設定します。
        /// </summary>
        [XmlAttribute("device_address")]
        public string DeviceAddress { get; set; }

        /// <summary>
        /// デバイスアドレスの指定を確認する値を取得・設定します。
        /// </summary>
        [XmlIgnore]
        public bool DeviceAddressSpecified { get; set; }
        /// <summary>
        /// ワードアクセスであるかを取得・設定します。
        /// </summary>
        [XmlAttribute("is_word_access")]
        public bool IsWordAccess { get; set; }

        /// <summary>
        /// ワードアクセスであるかの指定を確認する値を取得・設定します。
        /// </summary>
        [XmlIgnore]
        public bool IsWordAccessSpecified { get; set; }

        /// <summary>
        /// 最小値を取得・設定します。
        /// </summary>
        [XmlAttribute("min_value")]
        public int MinValue { get; set; }
        /// <summary>
        /// 最小値の指定を確認する値を取得・設定します。
        /// </summary>
        [XmlIgnore]
        public bool MinValueSpecified { get; set; }

        /// <summary>
        /// 最大値を取得・設定します。
        /// </summary>
        [XmlAttribute("max_value")]
        public int MaxValue { get; set; }
        /// <summary>
        /// 最大値の指定を確認する値を取得・設定します。
        /// </summary>
        [XmlIgnore]
        public bool MaxValueSpecified { get; set; }
        /// <summary>
        /// 初期値を取得・設定します。
        /// </summary>
        [XmlAttribute("init_value")]
        public int InitValue { get; set; }
        /// <summary>
        /// 初期値の指定を確認する値を取得・設定します。
        /// </summary>
        [XmlIgnore]
        public bool InitValueSpecified { get; set; }

        /// <summary>
        /// キャプションを取得・設定します。
        /// </summary>
        [XmlAttribute("caption")]
        public string Caption { get; set; }

        /// <summary>
        ///  キャプションの指定を確認する値を取得・設定します。
        /// </summary>
        [XmlIgnore]
        public bool CaptionSpecified { get; set; }

        /// <summary>
        /// 測定対象の種類(モータ位置、モータ速度等)の情報を取得・設定します。
        /// </summary>
        [XmlAttribute("type")]
        public byte Type { get; set; }
        /// <summary>
        /// 測定対象の種類(モータ位置、モータ速度等)の指定を確認する値を取得・設定します。
        /// </summary>
        [XmlIgnore]
        public bool TypeSpecified { get; set; }
        /// <summary>
        /// 無効かを取得・設定します。
        /// </summary>
        [XmlAttribute("is_valid")]
        public bool IsValid { get; set; }

        /// <summary>
        /// 無効かの指定を確認する値を取得・設定します。
        /// </summary>
        [XmlIgnore]
        public bool IsValidSpecified { get; set; }

        /// <summary>
        /// デバイスに上書きする前に、値を反転させるかを取得・設定します。
        /// </summary>
        [XmlAttribute("is_inversion")]
        public bool IsInversion { get; set; }

        /// <summary>
        /// デバイスに上書きする前に、値を反転させるかの指定を確認する値を取得・設定します。
        /// </summary>
        [XmlIgnore]
        public bool IsInversionSpecified { get; set; }

        /// <summary>
        /// 負荷率を計算できるかを取得・設定します。
        /// </summary>
        [XmlAttribute("can_calculate_load_factor")]
        public bool CanCalculateLoadFactor { get; set; }

        /// <summary>
        /// 負荷率を計算できるかの指定を確認する値を取得・設定します。
        /// </summary>
        [XmlIgnore]
        public bool CanCalculateLoadFactorSpecified { get; set; }

        /// <summary>
        /// 対応機能の情報を取得・設定します。
        /// </summary>
        [XmlElement("support_flag")]
        public SupportFlag SupportFlag { get; set; }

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
        /// 測定対象の情報を取得・設定します。
        /// </summary>
        [XmlElement("measuring_targets")]
        public MeasuringTargets MeasuringTargetList { get; set; }

        /// <summary>
        /// Sets defaults before XmlSerializer reads attributes: InitValue 1, MaxValue 100, valid,
        /// not inverted and not word access. MinValue, No, GroupNo and Type stay 0. These defaults
        /// survive only for attributes absent from the file, and CopyTo overwrites them on any
        /// target whose matching flag is false.
        /// </summary>
        public MeasuringTarget() {
            this.InitValue = 1;
            this.MaxValue = 100;
            
            this.IsValid = true;
            this.IsInversion = false;
            this.IsWordAccess = false;
        }

        /// <summary>
        /// コピー先のインスタンスに、自インスタンスの値をコピーする
        /// </summary>
        /// <param name="measuringTarget">コピー先のインスタンス</param>
        public void CopyTo(MeasuringTarget measuringTarget) {
            // The target must not be null. Every field below follows one rule: the target keeps
            // its value when its Specified flag is true and takes this instance's value otherwise.
            // Example: a target read with no and caption only keeps both, but takes device
            // address, range, type and flags from this instance.
            if (!measuringTarget.NoSpecified) {
                measuringTarget.No = No;
            }

            if (!measuringTarget.CaptionSpecified) {
                measuringTarget.Caption = Caption;
            }

            if (!measuringTarget.DeviceAddressSpecified) {
                measuringTarget.DeviceAddress = DeviceAddress;
            }

            if (!measuringTarget.IsWordAccessSpecified) {
                measuringTarget.IsWordAccess = IsWordAccess;
            }

            if (!measuringTarget.GroupNoSpecified) {
                measuringTarget.GroupNo = GroupNo;
            }

            // A freshly constructed target has every flag false, so its constructor defaults, such
            // as InitValue 1, are replaced here too.
            if (!measuringTarget.InitValueSpecified) {
                measuringTarget.InitValue = InitValue;
            }

            if (!measuringTarget.IsInversionSpecified) {
                measuringTarget.IsInversion = IsInversion;
            }

            if (!measuringTarget.CanCalculateLoadFactorSpecified) {
                measuringTarget.CanCalculateLoadFactor = CanCalculateLoadFactor;
            }

            if (!measuringTarget.IsValidSpecified) {
                measuringTarget.IsValid = IsValid;
            }

            if (!measuringTarget.MaxValueSpecified) {
                measuringTarget.MaxValue = MaxValue;
            }

            if (!measuringTarget.MinValueSpecified) {
                measuringTarget.MinValue = MinValue;
            }

            if (!measuringTarget.TypeSpecified) {
                measuringTarget.Type = Type;
            }

            // Nested objects are merged after the scalars, in this order, each by its own helper.
            CopySupportFlagTo(measuringTarget);
            CopyUnitsTo(measuringTarget);
            CopyDeviceAddressesTo(measuringTarget);
            CopyMeasuringTargetListTo(measuringTarget);
        }

        /// <summary>
        /// Leaves the target's SupportFlag untouched when this instance has none. Otherwise it
        /// merges into the target's existing object, or into a new one when that is null, and
        /// stores it back.
        /// </summary>
        private void CopySupportFlagTo(MeasuringTarget measuringTarget) {
            if (this.SupportFlag == null) {
                return;
            }
            var supportFlag = measuringTarget.SupportFlag;
            if (supportFlag == null) {
                supportFlag = new SupportFlag();
            }
            this.SupportFlag.CopyTo(supportFlag);
            // Storing back matters only when a new object was created; for an existing one it
            // reassigns the same reference.
            measuringTarget.SupportFlag = supportFlag;
        }

        /// <summary>
        /// Same pattern for units: a null source leaves the target's UnitList as it is, even when
        /// that is null.
        /// </summary>
        private void CopyUnitsTo(MeasuringTarget measuringTarget) {
            if (this.UnitList == null) {
                return;
            }
            var unitList = measuringTarget.UnitList;
            if (unitList == null) {
                unitList = new Units();
            }
            this.UnitList.CopyTo(unitList);
            measuringTarget.UnitList = unitList;
        }

        /// <summary>
        /// Device addresses go through DeviceAddresses.CopyTo. A new target list therefore takes
        /// every source entry, and an existing non-empty list is merged by No. A new
        /// DeviceAddresses also takes InitNo, because its flag is false.
        /// </summary>
        private void CopyDeviceAddressesTo(MeasuringTarget measuringTarget) {
            if (this.DeviceAddressList == null) {
                return;
            }
            var deviceAddressList = measuringTarget.DeviceAddressList;
            if (deviceAddressList == null) {
                deviceAddressList = new DeviceAddresses();
            }
            this.DeviceAddressList.CopyTo(deviceAddressList);
            measuringTarget.DeviceAddressList = deviceAddressList;
        }

        /// <summary>
        /// Recurses into child targets. MeasuringTargets.CopyTo calls CopyTo on each child, which
        /// reaches this method again, and the recursion ends where MeasuringTargetList is null.
        /// </summary>
        private void CopyMeasuringTargetListTo(MeasuringTarget measuringTarget) {
            if (this.MeasuringTargetList == null) {
                return;
            }
            var measuringTargetList = measuringTarget.MeasuringTargetList;
            if (measuringTargetList == null) {
                measuringTargetList = new MeasuringTargets();
            }
            this.MeasuringTargetList.CopyTo(measuringTargetList);
            measuringTarget.MeasuringTargetList = measuringTargetList;
        }
    }

}
