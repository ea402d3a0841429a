using ZalroRo.Common.Graph;
using ZalroRo.Common.Mvvm;

namespace ZalroRo.Application.Windows.ViewModel.Frequency
{
    /// <summary>
    /// ViewModel of graph legend.
    /// </summary>
    public class GraphLegendsViewItem : NotificationBase
    {
        /// <summary>
        /// Legends.
        /// </summary>
        public GraphLegendViewModel[] Legends
        {
            get
            {
                // Returns the live array, so callers that change an element change this item's
                // legend.
                return this.graphLegends_;
            }
        }

        /// <summary>
        /// Graph legends.
        /// </summary>
        GraphLegendViewModel[] graphLegends_ = new GraphLegendViewModel[4];
        /// <summary>
        /// Constructor.
        /// </summary>
        public GraphLegendsViewItem()
            : base()
        {
            // Every slot is filled here, so Legends never holds null and always has exactly four
            // entries.
            for (int i = 0; i < this.graphLegends_.Length; i++)
            {
                this.graphLegends_[i] = new GraphLegendViewModel();
            }
        }
    }

}// End of namespace ZalroRo.Application.Windows.ViewModel.Frequency
