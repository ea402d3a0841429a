namespace ZalroRo.Application.Data
{
    /// <summary>
    /// 1グループに属するパラメタ設定の項目情報（Item要素）
    /// </summary>
    public class ParameterSettingItem
    {
        /// <summary>
        /// キャプション
        /// </summary>
        private string caption;

        /// <summary>
        /// グループ
        /// </summary>
        private uint group;

        /// <summary>
        /// パラメタ番号
        /// </summary>
        private int parameterNo;

        /// <summary>
        /// キャプションプロパティ
        /// </summary>
        public string Caption
        {
            // The caption is stored as given; null or empty text is not checked here.
            get { return caption; }
            set { caption = value; }
        }

        /// <summary>
        /// グループプロパティ
        /// </summary>
        public uint Group
        {
            // Group is unsigned, so a negative value cannot be stored; nothing ties it to a
            // ParameterSettingGroupItem.
            get { return group; }
            set { group = value; }
        }

        /// <summary>
        /// パラメタ番号プロパティ
        /// </summary>
        public int ParameterNo
        {
            // Any int is accepted, including zero and negatives; duplicates across items are not
            // detected.
            get { return parameterNo; }
            set { parameterNo = value; }
        }
    }
}
