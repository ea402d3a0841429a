/*
 * Holds one line colour choice for display: its caption is translated through the language
 * settings, and its RGB components from the settings become a ViewItemColor. The parameterless
 * constructor leaves both properties null.
 */
using ZalroRo.Application.Xml;
using ZalroRo.DataEditingSoftware.WindowSettings;
using ZalroRo.DataEditingSoftware.WindowSettings.Oscilloscope;

namespace ZalroRo.DataEditingSoftware.ViewModels.Oscilloscope
{
    //----------------------------------------
    // LineColorViewItem
    //----------------------------------------
    public class LineColorViewItem
    {
        /// <summary>
        /// キャプション
        /// </summary>
        public string Caption { get; set; }

        /// <summary>
        /// ライン色
        /// </summary>
        public ViewItemColor Color{ get; set; }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public LineColorViewItem() { }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public LineColorViewItem(LineColor lineColor)
        {
            // キャプション
            this.Caption = LanguageXmlSettings.getTranslatedValue(lineColor.Caption);

            // ライン色
            ViewItemColor color = new ViewItemColor(lineColor.ColorR, lineColor.ColorG, lineColor.ColorB);
            // Colour components are taken unchanged from the LineColor settings.
            this.Color = color;
        }
    }
}
