/*
 * Models one display group with polling intervals, a batch size, an item list, an optional alarm
 * clear and support flag, and nested subgroups. CopyTo treats this group as the template for dst:
 * unspecified scalar fields come from here, the alarm clear and support flag are merged only when
 * both sides have one, items are cloned or matched by label, and finally dst becomes the template
 * for its own subgroups. Through Groups.CopyFrom this repeats at every level, so settings flow
 * from a parent down through all descendants.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using ZalroRo.DeviceValue;


namespace ZalroRo.DataEditingSoftware.WindowSettings.StatusDisplay
{
    /// <summary>
    ///     実データ表示するデバイスの情報を個別に保持するクラスです。
    /// </summary>
    public class Group
    {
        /// <summary>
        ///     グループの種類の設定値を取得・設定します。
        /// </summary>
        [XmlAttribute("type")]
        public byte TypeValue { get; set; }
        /// <summary>
        ///     グループの種類が定義されているかどうかを取得・設定します。
        /// </summary>
        [XmlIgnore]
        public bool TypeValueSpecified { get; set; }
        /// <summary>
        ///     グループの種類を、実際の値の形で表す値を取得します。
        /// </summary>
        [XmlIgnore]
        public GroupTypes Type { get { return (GroupTypes)TypeValue; } }

        /// <summary>
        ///     監視間隔を取得・設定します。
        /// </summary>
        [XmlAttribute("quiet_interval")]
        public int QuietInterval { get; set; }
        /// <summary>
        ///     監視間隔が定義されているかどうかを取得・設定します。
        /// </summary>
        [XmlIgnore]
        public bool QuietIntervalSpecified { get; set; }

        /// <summary>
        ///     連続取得時の間隔を取得・設定します。
        /// </summary>
        [XmlAttribute("rush_interval")]
        public int RushInterval { get; set; }
        /// <summary>
        ///     連続取得時の間隔が定義されているかどうかを取得・設定します。
        /// </summary>
        [XmlIgnore]
        public bool RushIntervalSpecified { get; set; }

        /// <summary>
        ///     一括で取得するデータ数を取得・設定します。
        /// </summary>
        [XmlAttribute("bulk_data_count")]
        public int BulkDataCount { get; set; }
        /// <summary>
        ///     一括で取得するデータ数が定義されているかどうかを取得・設定します。
        /// </summary>
        [XmlIgnore]
        public bool BulkDataCountSpecified { get; set; }

        /// <summary>
        ///     ユーザー定義のグループかどうかを取得・設定します。
        /// </summary>
        [XmlAttribute("is_user_custom")]
        public bool IsUserCustom { get; set; }

        /// <summary>
        ///     グループの表示文言を取得・設定します。
        /// </summary>
        [XmlAttribute("caption")]
        public string Caption { get; set; }

        /// <summary>
        ///     グループの番号を取得・設定します。
        /// </summary>
        [XmlAttribute("no")]
        public int No { get; set; }

        /// <summary>
        ///     グループに属する項目のリストを取得・設定します。
        /// </summary>
        [XmlArray("items")]
        [XmlArrayItem("item")]
        public List<Item> ItemList { get; set; }

        [XmlElement("alarm_clear")] public AlarmClear AlarmClear { get; set; }
        [XmlElement("support_flag")] public SupportFlag SupportFlag { get; set; }

        [XmlElement("groups")]
        public Groups SubGroups { get; set; }

        public Group()
        {
            //値が表示されているグループは常に監視する必要がある。すなわち、QuietIntervalは0以下にすることは不適切。
            QuietInterval = 100;
            // Sixteen and one are the defaults for a group whose XML omits rush_interval or
            // bulk_data_count; in a subgroup CopyTo replaces them with the parent's values,
            // because their Specified flags stay false.
            RushInterval = 16;
            BulkDataCount = 1;
        }

        /// <summary>
        ///     このインスタンスの設定内容を指定された設定情報にコピーします。
        /// </summary>
        /// <param name="dst">コピー先とする Group クラスのインスタンス</param>
        public void CopyTo(Group dst)
        {
            if (!dst.TypeValueSpecified) dst.TypeValue = TypeValue;

            if (!dst.QuietIntervalSpecified) dst.QuietInterval = QuietInterval;

            if (!dst.RushIntervalSpecified) dst.RushInterval = RushInterval;

            if (!dst.BulkDataCountSpecified) dst.BulkDataCount = BulkDataCount;

            // Unlike items, a missing alarm clear or support flag on dst is not created here, so a
            // subgroup without its own element stays without one.
            if (AlarmClear != null && dst.AlarmClear != null) AlarmClear.CopyTo(dst.AlarmClear);

            if (SupportFlag != null && dst.SupportFlag != null) SupportFlag.CopyTo(dst.SupportFlag);
            CopyItemListTo(dst);
            // dst, now filled, is passed as the source for each of its own subgroups, which in
            // turn pass themselves on, so values cascade to any depth.
            if (dst.SubGroups != null)
            {
                dst.SubGroups.CopyFrom(dst);
            }
        }

        /// <summary>
        /// When dst has no items it receives a clone of every source item; otherwise only dst items
        /// whose Label equals a source item's Label are filled, and source items without a match
        /// are not added. For example, source items A and B against dst item B fill B only.
        /// </summary>
        private void CopyItemListTo(Group dst)
        {
            if (ItemList == null || dst.ItemList == null)
                return;

            var dstList = dst.ItemList;
            if (dstList.Count == 0)
            {
                foreach (var item in ItemList)
                {
                    dstList.Add(item.Copy());
                }
                return;
            }

            foreach (var srcItem in ItemList)
            {
                foreach (var dstItem in dstList)
                {
                    if (srcItem.Label == dstItem.Label)
                    {
                        srcItem.CopyTo(dstItem);
                    }
                }
            }
        }
    }
}
