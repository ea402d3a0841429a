/*
 * Appends measured oscilloscope samples to the window's data lists and redraws, driven by a
 * DrawNotification passed through a Prism interaction request. Invoke either finishes drawing for
 * an end notification or hands the notification to Draw. Draw drains the analog and IO queues in
 * lockstep and adds each sample's per-channel values to MeasuringDataList and MeasuringIODataList.
 * It moves the graph origin either once up front, when the queue reports full, or at the first
 * sample flagged as a trigger. Both lists are then trimmed to TimeRange and redrawn.
 */
using ZalroRo.DataEditingSoftware.ViewModels.Interactivity.InteractionRequest.Oscilloscope;
using ZalroRo.DataEditingSoftware.Views.Oscilloscope;
using ZalroRo.Common.Graph.Lib;
using ZalroRo.Common.Utility;
using System.Windows;
using System.Windows.Interactivity;
using ZalroRo.DataEditingSoftware.ViewModels.Oscilloscope;

namespace ZalroRo.DataEditingSoftware.Views.Actions.Oscilloscope
{
    public class DrawTriggerAction : TriggerAction<DependencyObject>
    {
        /// <summary>
        /// Event id passed to Logger.Debug when the origin is moved at a trigger sample.
        /// </summary>
        private const int LOG_EVENT_ID = 101030112;

        /// <summary>
        /// Span given to TrimOld on both lists after each non-empty batch; it defaults to 0.0.
        /// </summary>
        public static readonly DependencyProperty TimeRangeProperty =
            DependencyProperty.Register("TimeRange", typeof(double), typeof(DrawTriggerAction), new PropertyMetadata(0.0));
        public double TimeRange
        {
            set { SetValue(TimeRangeProperty, value); }
            get { return (double)GetValue(TimeRangeProperty); }
        }
        public static readonly DependencyProperty WindowProperty =
            DependencyProperty.Register("Window", typeof(OscilloscopeWindow), typeof(DrawTriggerAction));

        public OscilloscopeWindow Window
        {
            set { SetValue(WindowProperty, value); }
            get { return (OscilloscopeWindow)GetValue(WindowProperty); }
        }

        protected override void Invoke(object parameter)
        {
            DrawNotification notification = ((DrawNotification)((Microsoft.Practices.Prism.Interactivity.InteractionRequest.InteractionRequestedEventArgs)(parameter)).Context);

            // An end notification skips both queues: FinishDraw runs, then one last Draw.
            if (notification.IsEnd)
            {
                Window.FinishDraw();
                Window.Draw();
                return;
            }
            Draw(notification);
        }
        private void Draw(DrawNotification notification)
        {
            GraphDataQueue dataQueue = notification.GraphDataQueue;
            // IsFull is read before any Dequeue, so it describes the queue as it was delivered,
            // not after draining.
            bool isTriggerOn = dataQueue.IsFull;
            int dataCount = dataQueue.DataCount;


            MultiDeltaDataList multiDeltaDataList = Window.MeasuringDataList;

            GraphIODataQueue dataIoQueue = notification.GraphIODataQueue;
            bool isIoTriggerOn = dataIoQueue.IsFull;
            int dataIoCount = dataIoQueue.DataCount;

            MultiIODataList multiIODataList = Window.MeasuringIODataList;

            //トリガーグラフが存在する場合（一発取得の場合）はクリア
            if (notification.ExistsTriggerGraph && 0 < dataCount)
            {
                Window.ClearGraph();
            }


            bool isTriggered = false; //既に更新済みか？

            //トリガ発動されている場合は、グラフをシフトします。
            if (isTriggerOn && 0 < dataCount)
            {
                Window.UpdateGraphOrigin(); //トリガ発生時点を原点（x=0）に設定し直す。
                Window.OffsetGrapghToTriggerDelayTime(); //プリトリガ分ずらす
                isTriggered = true; //更新済み
            }
            // The IO queue is dequeued once per analog sample, so it must hold at least dataCount
            // items; its own count does not bound the loop.
            for (int i = 0; i < dataCount; i++)
            {
                GraphData graphData = dataQueue.Dequeue();
                // A sample counts as the trigger only while the notification has none recorded.
                // For example, with sample flags false, true, true and IsTrigger starting false,
                // only the second sample qualifies, because IsTrigger is set while handling it.
                bool isTrigger = !notification.IsTrigger && graphData.IsTrigger;
                // Skipped when the origin was already moved for a full queue, so the origin is
                // reset at most once per batch.
                if (!isTriggered && !isTriggerOn && isTrigger)
                {
                    Window.UpdateGraphOrigin(); //トリガ発生時点を原点（x=0）に設定し直す。
                    notification.IsTrigger = true; //最速でトリガ発生をマスター
                    Logger.Debug(LOG_EVENT_ID, "グラフ起点更新");
                }

                double[] channelDataList = graphData.ChannelDataList;                
                for (int j = 0; j < channelDataList.Length; j++)
                {
                    // Channel j of a sample goes to list j, so the window's lists need at least as
                    // many entries as the sample has channels.
                    multiDeltaDataList[j].Add(channelDataList[j]);
                }

                GraphIOData graphIOData = dataIoQueue.Dequeue();
                double[] channelIODataList = graphIOData.ChannelDataList;
                for (int j = 0; j < channelIODataList.Length; j++)
                {
                    multiIODataList[j].Add(channelIODataList[j]);
                }



                // This also runs when the origin was moved up front, and it sets the flag that
                // keeps later samples from counting as triggers.
                if (isTrigger)
                {
                    Window.UpdateTimeRangeForTriggerOn();
                    notification.IsTrigger = true;
                }
            }
            // An empty batch leaves both lists untouched and skips the redraw.
            if (0 < dataCount)
            {
                multiDeltaDataList.TrimOld(this.TimeRange);
                multiIODataList.TrimOld(this.TimeRange);

                //5.Drawメソッドを呼び出して、グラフを描画
                Window.Draw();
            }
        }
    }
}
