/*
 * Pairs a WPF ScrollBar with a graph Scale so the two can be kept and passed together; the
 * constructor sets both, and both stay settable.
 */
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace ZalroRo.DataEditingSoftware.Views.Oscilloscope
{
    public class ScaleItem
    {
        public ScrollBar ScrollBar { get; set; }

        public Common.Graph.Lib.Scale Scale { get; set; }

        public ScaleItem(ScrollBar scrollBar, Common.Graph.Lib.Scale scale)
        {
            ScrollBar = scrollBar;
            Scale = scale;
        }
    }
}
