/*
 * Carries graph data, the inputs and outputs chosen for display, and legend entries together in
 * one interaction request notification.
 */
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;
using ZalroRo.Common.Mvvm.Interactivity.InteractionRequest;
using ZalroRo.Common.Utility;
using ZalroRo.Common.Graph;
using ZalroRo.DataEditingSoftware.ViewModels.OscTest;

namespace ZalroRo.DataEditingSoftware.ViewModels.Interactivity.InteractionRequest.OscTest
{
   /// <summary>
   /// All three properties can be set after construction, and none of them has a default value
   /// here.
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
