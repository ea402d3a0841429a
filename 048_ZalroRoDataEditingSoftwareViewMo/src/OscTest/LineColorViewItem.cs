/*
 * Wraps one configured line colour for display: the caption goes through the language translation
 * and the RGB components become a ViewItemColor, while the parameterless constructor leaves both
 * unset.
 */
using ZalroRo.Common.Mvvm.ViewModel;
using ZalroRo.DataEditingSoftware.WindowSettings.OscTest;
using ZalroRo.Application.Xml;

namespace ZalroRo.DataEditingSoftware.ViewModels.OscTest
{
    public class LineColorViewItem
    {
        /// <summary>
        /// 値の文字列表現
        /// </summary>
        public string Caption { get; set; }
        /// <summary>
        /// 色
        /// </summary>
        public ViewItemColor Color { get; set; }

        public LineColorViewItem() { }
        public LineColorViewItem(LineColor lineColor)
        {
            Caption = LanguageXmlSettings.getTranslatedValue(lineColor.Caption);
            ViewItemColor color = new ViewItemColor(lineColor.ColorR, lineColor.ColorG, lineColor.ColorB);
            Color = color;
        }
    }
}
