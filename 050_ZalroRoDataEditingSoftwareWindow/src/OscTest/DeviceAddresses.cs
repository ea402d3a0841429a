/*
 * Holds a measuring target's device address entries and the number of the initial entry, and
 * merges one instance into another. CopyTo lets the target's own values win. InitNo is copied only
 * while the target's InitNoSpecified is false; XmlSerializer sets that flag to true when it reads
 * init_no. List entries are either cloned into an empty target list or merged by matching No.
 */
namespace ZalroRo.DataEditingSoftware.WindowSettings.OscTest {

    using System.Collections.Generic;
    using System.Runtime.Serialization;
    using System.Xml.Serialization;

    /// <summary>
    /// デバイスアドレス情報を保持
    /// </summary>
    public class DeviceAddresses {
        /// <summary>
        /// 初期値のデバイスアドレスのNoを取得・設定します。
        /// </summary>
        [XmlAttribute("init_no")]
        public byte InitNo { get; set; }

        /// <summary>
        /// 初期値のデバイスアドレスのNoの指定を確認する値を取得・設定します。
        /// </summary>
        [XmlIgnore]
        public bool InitNoSpecified { get; set; }

        /// <summary>
        /// デバイスアドレスをリストで取得・設定します。
        /// </summary>
        [XmlElement("device_address")]
        public List<DeviceAddress> ValueList { get; set; }

        /// <summary>
        /// コピー先のインスタンスに、自インスタンスの値をコピーする
        /// </summary>
        /// <param name="deviceAddresses">コピー先のインスタンス</param>
        public void CopyTo(DeviceAddresses deviceAddresses) {
            if (deviceAddresses == null) {
                return;
            }
            // A target whose InitNoSpecified is true keeps its own number.
            if (!deviceAddresses.InitNoSpecified) {
                deviceAddresses.InitNo = this.InitNo;
            }
            var valueList = deviceAddresses.ValueList;
            if (valueList == null) {
                valueList = new List<DeviceAddress>();
            }
            // An empty or null target list gets a new copy of every source entry, so
            // this.ValueList must be non-null on this path.
            if (valueList.Count == 0) {
                foreach (var t in this.ValueList) {
                    var value = new DeviceAddress();
                    t.CopyTo(value);
                    valueList.Add(value);
                }
                deviceAddresses.ValueList = valueList;
            } else {
                // Otherwise entries are only merged, never added. Example: target Nos 1 and 3 with
                // source Nos 1, 2 and 3 merge 1 from 1 and 3 from 3, and source entry 2 is
                // dropped.
                for (var i = 0; i < valueList.Count; i++) {
                    foreach (var t in this.ValueList) {
                        if (valueList[i].No == t.No) {
                            t.CopyTo(valueList[i]);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// デシリアルライズする前の処理
        /// </summary>
        /// <param name="context">ストリーミングコンテキスト</param>
        /// <remarks>このメソッドは、共通モジュールから呼ばれる。</remarks>
        [OnDeserializing]
        internal void OnDeserializing(StreamingContext context) {
            // Resets InitNo before the object is filled, so a missing init_no attribute leaves 0.
            this.InitNo = 0;
        }
    }

}
