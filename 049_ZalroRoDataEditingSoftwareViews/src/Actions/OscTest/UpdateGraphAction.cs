/*
 * Refreshes the oscilloscope-test window's graph when a Prism interaction request fires and this
 * trigger action runs. Invoke takes the GraphDataQueue out of the UpdateGraphNotification. It then
 * walks ChannelList to refresh each channel's labels and to show or hide that channel's graph
 * series and Y scale. Last, it runs the window's scale, threshold-line, data, cursor and draw
 * updates in a fixed order. Window, ChannelList and GraphPanel are read without null checks, so
 * all three must be set before the action fires.
 */
using ZalroRo.Common.Graph;
using ZalroRo.Common.Graph.Lib;
using ZalroRo.DataEditingSoftware.ViewModels.Interactivity.InteractionRequest.OscTest;
using ZalroRo.DataEditingSoftware.ViewModels.OscTest;
using ZalroRo.DataEditingSoftware.Views.OscTest;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Interactivity;

namespace ZalroRo.DataEditingSoftware.Views.Actions.OscTest
{
    public class UpdateGraphAction : TriggerAction<DependencyObject>
    {
        /// <summary>
        /// None of these dependency properties passes metadata, so each reference value is null
        /// until it is assigned or bound.
        /// </summary>
        public static readonly DependencyProperty TriggerProperty =
            DependencyProperty.Register("Trigger", typeof(TriggerSettingViewItem), typeof(UpdateGraphAction));

        public static readonly DependencyProperty ChannelListProperty =
            DependencyProperty.Register("ChannelList", typeof(List<ChannelSettingViewModel>), typeof(UpdateGraphAction));

        public static readonly DependencyProperty GraphPanelProperty =
            DependencyProperty.Register("GraphPanel", typeof(GraphPanel), typeof(UpdateGraphAction));

        public static readonly DependencyProperty WindowProperty =
            DependencyProperty.Register("Window", typeof(OscTestWindow), typeof(UpdateGraphAction));

        public TriggerSettingViewItem Trigger
        {
            set { SetValue(TriggerProperty, value); }
            get { return (TriggerSettingViewItem)GetValue(TriggerProperty); }
        }
        public List<ChannelSettingViewModel> ChannelList
        {
            set { SetValue(ChannelListProperty, value); }
            get { return (List<ChannelSettingViewModel>)GetValue(ChannelListProperty); }
        }
        public GraphPanel GraphPanel
        {
            set { SetValue(GraphPanelProperty, value); }
            get { return (GraphPanel)GetValue(GraphPanelProperty); }
        }
        public OscTestWindow Window
        {
            set { SetValue(WindowProperty, value); }
            get { return (OscTestWindow)GetValue(WindowProperty); }
        }
        protected override void Invoke(object parameter)
        {
            // The cast chain needs parameter to be an InteractionRequestedEventArgs whose Context
            // is an UpdateGraphNotification; any other type throws InvalidCastException.
            GraphDataQueue graphDataQueue = ((UpdateGraphNotification)((Microsoft.Practices.Prism.Interactivity.InteractionRequest.InteractionRequestedEventArgs)(parameter)).Context).GraphDataQueue;

            _ = Window.LegendDic;
            // ChannelList position i drives the window's label updates, but the panel is indexed
            // through ConvertToGraphIndex(i), so list order and panel order may differ.
            for (int i = 0; i < ChannelList.Count; i++)
            {
                ChannelSettingViewModel channel = ChannelList[i];
                Window.UpdateGraphExplanation(i);
                Window.UpdateScaleName(i);
                int index = OscTestWindow.ConvertToGraphIndex(i);
                ScrollGroup group = GraphPanel[index];
                // Both follow IsValid on every update, so a channel that becomes valid again is
                // shown again, not only hidden.
                group[0].Attribute.Visible = channel.IsValid;
                group.YScale.Visible = channel.IsValid;
            }
            // Draw comes after every other update, so the final repaint reflects the new scales,
            // threshold line, data and cursor.
            Window.MatchChannnelScaleToMeasuringTarget();
            Window.UpdateTriggerThresholdLine();
            Window.UpdateGraph(graphDataQueue);
            Window.UpdateCursor();
            Window.Draw();
        }
    }
}
