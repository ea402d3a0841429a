/*
 * Feeds the trigger display: each notification drains the graph queue into the window's
 * measurement list, moves the graph origin when the queue is full or at the first trigger sample,
 * trims data older than TimeRange and redraws. The IsTrigger flag on the notification records that
 * a trigger was seen, and within one call the origin moves at most once.
 */
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;
using ZalroRo.Common.Graph.Lib;
using ZalroRo.Common.Utility;
using ZalroRo.DataEditingSoftware.ViewModels.OscTest;
using ZalroRo.DataEditingSoftware.Views.OscTest;
using System.Windows;
using System.Windows.Interactivity;
namespace ZalroRo.DataEditingSoftware.Views.Actions.OscTest
{
    public class DrawTriggerAction : TriggerAction<DependencyObject>
    {
        private const int LOG_EVENT_ID = 101030112;

        public static readonly DependencyProperty TimeRangeProperty =
        DependencyProperty.Register("TimeRange", typeof(double), typeof(DrawTriggerAction), new PropertyMetadata(0.0));

        public double TimeRange
        {
            get { return (double)GetValue(TimeRangeProperty); }
            set { SetValue(TimeRangeProperty, value); }
        }

        public static readonly DependencyProperty WindowProperty =
        DependencyProperty.Register("Window", typeof(OscTestWindow), typeof(DrawTriggerAction), new PropertyMetadata(null));

        public OscTestWindow Window
        {
            get { return (OscTestWindow)GetValue(WindowProperty); }
            set { SetValue(WindowProperty, value); }
        }

        protected override void Invoke(object parameter)
        {
            var notification = (ViewModels.Interactivity.InteractionRequest.OscTest.DrawNotification)((InteractionRequestedEventArgs)parameter).Context;
            // On the last notification the queue is not read; the graph is finalized and redrawn
            // instead.
            if (notification.IsEnd)
            {
                Window.FinishDraw();
                Window.Draw();
                return;
            }
            Draw(notification);
        }

        private void Draw(ViewModels.Interactivity.InteractionRequest.OscTest.DrawNotification notification)
        {
            GraphDataQueue queue = notification.GraphDataQueue;
            bool isQueueFull = queue.IsFull;
            int dataCount = queue.DataCount;

            MultiDeltaDataList measuringDataList = Window.MeasuringDataList;

            // An earlier trigger graph is cleared only when new samples arrived.
            if (notification.ExistsTriggerGraph == true && dataCount > 0)
            {
                Window.ClearGraph();
            }

            bool bUpdatedTrigger = false;
            // A full queue moves the origin once up front, and the per-sample origin update below
            // is then skipped.
            if (isQueueFull == true && dataCount > 0)
            {
                Window.UpdateGraphOrigin();
                bUpdatedTrigger = true;
            }

            for (int i = 0; i < dataCount; ++i)
            {
                GraphData data = queue.Dequeue();
                // True only for the first trigger sample while the notification has not yet
                // triggered.
                bool isSetTriggerGraph = (notification.IsTrigger == false) && (data.IsTrigger == true);
                if ((bUpdatedTrigger == false) && (isQueueFull == false) && (isSetTriggerGraph == true))
                {
                    Window.UpdateGraphOrigin();
                    notification.IsTrigger = true;
                    Logger.Debug(LOG_EVENT_ID, "グラフ起点更新");
                }

                double[] channelData = data.ChannelDataList;

                for (int ch = 0; ch < channelData.Length; ch++)
                {
                    measuringDataList[ch].Add(channelData[ch]);
                }

                // UpdateTimeRangeForTriggerOn runs after the trigger sample is stored, even when
                // the origin was moved up front.
                if (isSetTriggerGraph == true)
                {
                    Window.UpdateTimeRangeForTriggerOn();
                    notification.IsTrigger = true;
                }
            }

            if (dataCount > 0)
            {
                // With no new samples nothing is trimmed or drawn.
                measuringDataList.TrimOld(TimeRange);
                Window.Draw();
            }
        }
    }

}
