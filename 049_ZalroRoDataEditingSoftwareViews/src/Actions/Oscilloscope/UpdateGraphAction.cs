/*
 * Refreshes the oscilloscope window's graph from the analog and IO queues carried by an
 * UpdateGraphNotification, which arrives through a Prism interaction request. For each entry in
 * ChannelList, it updates that channel's labels and shows or hides its graph series and Y scale
 * according to IsValid. It then updates the IO label, scales, threshold line, data and cursor, and
 * draws last. Window, ChannelList and GraphPanel are read without null checks and must be set
 * before the action fires.
 */
using ZalroRo.Common.Graph;
using ZalroRo.Common.Graph.Lib;
using ZalroRo.DataEditingSoftware.ViewModels.Interactivity.InteractionRequest.Oscilloscope;
using ZalroRo.DataEditingSoftware.ViewModels.Oscilloscope;
using ZalroRo.DataEditingSoftware.Views.Oscilloscope;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Interactivity;

namespace ZalroRo.DataEditingSoftware.Views.Actions.Oscilloscope
{
    public class UpdateGraphAction : TriggerAction<DependencyObject>
    {
        public static readonly DependencyProperty TriggerProperty =
            DependencyProperty.Register("Trigger", typeof(TriggerSettingViewItem), typeof(UpdateGraphAction));

        public static readonly DependencyProperty ChannelListProperty =
            DependencyProperty.Register("ChannelList", typeof(List<ChannelSettingViewModel>), typeof(UpdateGraphAction));

        public static readonly DependencyProperty GraphPanelProperty =
            DependencyProperty.Register("GraphPanel", typeof(GraphPanel), typeof(UpdateGraphAction));

        public static readonly DependencyProperty WindowProperty =
            DependencyProperty.Register("Window", typeof(OscilloscopeWindow), typeof(UpdateGraphAction));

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
        public OscilloscopeWindow Window
        {
            set { SetValue(WindowProperty, value); }
            get { return (OscilloscopeWindow)GetValue(WindowProperty); }
        }
        protected override void Invoke(object parameter)
        {
            // The cast chain needs parameter to be an InteractionRequestedEventArgs whose Context
            // is an UpdateGraphNotification; any other type throws InvalidCastException.
            UpdateGraphNotification notification = (UpdateGraphNotification)((Microsoft.Practices.Prism.Interactivity.InteractionRequest.InteractionRequestedEventArgs)(parameter)).Context;
            GraphDataQueue graphDataQueue = notification.GraphDataQueue;
            // The IO queue comes in the same notification as the analog queue, and both are handed
            // to UpdateGraph together.
            GraphIODataQueue graphIODataQueue = notification.GraphIODataQueue;

            var dic = Window.LegendDic;
            // ChannelList position i drives the label updates, but the panel is indexed through
            // ConvertToGraphIndex(i), so list order and panel order may differ.
            for (int i = 0; i < ChannelList.Count; i++)
            {
                ChannelSettingViewModel channel = ChannelList[i];
                Window.UpdateGraphExplanation(i);
                Window.UpdateScaleName(i);
                int index = OscilloscopeWindow.ConvertToGraphIndex(i);
                ScrollGroup group = GraphPanel[index];
                // Both follow IsValid on every update, so a channel that becomes valid again is
                // shown again.
                group[0].Attribute.Visible = channel.IsValid;
                group.YScale.Visible = channel.IsValid;
            }
            // The argument is the fixed value 3, not a loop index.
            Window.UpdateIOLabelName(3);
            // Draw comes after every other update, so the final repaint reflects all of them.
            Window.MatchChannnelScaleToMeasuringTarget();
            Window.UpdateTriggerThresholdLine();
            Window.UpdateGraph(graphDataQueue, graphIODataQueue);
            Window.UpdateCursor();
            Window.Draw();
        }
    }
}
