using System.Collections.Generic;

namespace ZalroRo.Application.Data
{
    /// <summary>
    /// パラメタ設定の項目情報（GroupName要素）
    /// </summary>
    public class ParameterSettingGroupItem
    {
        /// <summary>
        /// グループ名
        /// </summary>
        private string groupName;

        /// <summary>
        /// キャプション
        /// </summary>
        private string caption;

        /// <summary>
        /// パラメタ設定項目リスト
        /// </summary>
        private List<ParameterSettingItem> itemList;

        /// <summary>
        /// グループ名プロパティ
        /// </summary>
        public string GroupName
        {
            // The name is stored as given; null or an empty string is not rejected, and no other
            // field is checked against it.
            get { return groupName; }
            set { groupName = value; }
        }

        /// <summary>
        /// キャプションプロパティ
        /// </summary>
        public string Caption
        {
            get { return caption; }
            set { caption = value; }
        }

        /// <summary>
        /// パラメタ設定リスト
        /// </summary>
        public List<ParameterSettingItem> ItemList
        {
            // The list is shared by reference, not copied, and starts null until set, so a group
            // with no items can hold either null or an empty list.
            get { return itemList; }
            set { itemList = value; }
        }
    }
}
