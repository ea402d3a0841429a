namespace ZalroRo.Application.Data
{
    /// <summary>
    /// ダブル値のコンボボックスアイテム。
    /// </summary>
    public class DoubleComboItem
    {
        /// <summary>
        /// デフォルトコンストラクタ。
        /// </summary>
        public DoubleComboItem()
        {
            // Defaults to an empty caption and 0.0 so a new item has no null caption.
            Caption = "";
            Value = 0.0;
        }

        /// <summary>
        /// コンストラクタ。
        /// </summary>
        /// <param name="caption">表示文字列。</param>
        /// <param name="value">対応値。</param>
        public DoubleComboItem(string caption, double value)
        {
            // The caption is the text shown and Value is what a selection yields; neither is
            // checked.
            Caption = caption;
            Value = value;
        }

        /// <summary>
        /// 表示文字列。
        /// </summary>
        public string Caption
        {
            get;
            set;
        }

        /// <summary>
        /// 対応値。
        /// </summary>
        public double Value { get; set; }
    }

}
