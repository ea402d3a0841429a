using System.Windows.Media;

namespace ZalroRo.Application.Data
{
    /// <summary>
    /// カラー値のコンボボックスアイテム。
    /// </summary>
    public class ColorComboItem
    {
        /// <summary>
        /// コンストラクタ。
        /// </summary>
        /// <param name="caption">表示文字列。</param>
        /// <param name="value">対応値。</param>
        public ColorComboItem(string caption, System.Windows.Media.Color value)
        {
            // Colour items hold a caption and a colour, with no default constructor.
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
        public System.Windows.Media.Color Value { get; set; }
    }
}
