namespace ZalroRo.Application.Data
{
    /// <summary>
    /// 文字列のコンボボックスアイテム。
    /// </summary>
    public class StringComboItem
    {
        /// <summary>
        /// コンストラクタ。
        /// </summary>
        /// <param name="caption">表示文字列。</param>
        public StringComboItem(string caption)
        {
            // The caption is both the shown text and the selected value.
            Caption = caption;
        }

        /// <summary>
        /// 表示文字列。
        /// </summary>
        public string Caption
        {
            get;
            set;
        }
    }
}
