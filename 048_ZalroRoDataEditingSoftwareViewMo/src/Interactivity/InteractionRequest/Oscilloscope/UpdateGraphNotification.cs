/*
 * Bundles the graph data queue, the display input/output queue and the legend view models into one
 * notification passed through an interaction request.
 */
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;
using ZalroRo.Common.Mvvm.Interactivity.InteractionRequest;
using ZalroRo.DataEditingSoftware.ViewModels.Oscilloscope;
using ZalroRo.Common.Utility;
using ZalroRo.Common.Graph;

namespace ZalroRo.DataEditingSoftware.ViewModels.Interactivity.InteractionRequest.Oscilloscope
{
    /// <summary>
    /// Each property has a public setter and no initial value, so the sender fills in whatever it
    /// needs.
    /// </summary>
    public class UpdateGraphNotification : InteractionRequestNotification
    {
        /// <summary>
        /// グラフデータ
        /// </summary>
        public GraphDataQueue GraphDataQueue { get; set; }

        /// <summary>
        /// グラフ表示対象入出力
        /// </summary>
        public GraphIODataQueue GraphIODataQueue { get; set; }

        /// <summary>
        /// グラフの凡例
        /// </summary>
        public GraphLegendViewModel[] GraphLegend { get; set; }

    }
}
