/*
 * Resets the oscilloscope window for a new drawing run, using the TimeScale carried by a
 * DrawConditionNotification. The time scale start becomes the negated TimeScale, and the scroll
 * bar is pinned to that single value. Both measuring lists are emptied and their sample spacing is
 * set from DataResolution. The window then redraws and clears its cursor.
 */
using ZalroRo.DataEditingSoftware.ViewModels.Interactivity.InteractionRequest.Oscilloscope;
using ZalroRo.DataEditingSoftware.Views.Oscilloscope;
using ZalroRo.Common.Graph.Lib;
using System.Windows;
using System.Windows.Interactivity;
using ZalroRo.DataEditingSoftware.ViewModels.Oscilloscope;

namespace ZalroRo.DataEditingSoftware.Views.Actions.Oscilloscope
{
    public class InitializeDrawConditionAction : TriggerAction<DependencyObject>
    {
        public static readonly DependencyProperty DataResolutionProperty =
            DependencyProperty.Register("DataResolution", typeof(double), typeof(InitializeDrawConditionAction), new PropertyMetadata(0.0));

        public double DataResolution
        {
            set { SetValue(DataResolutionProperty, value); }
            get { return (double)GetValue(DataResolutionProperty); }
        }
        public static readonly DependencyProperty WindowProperty =
            DependencyProperty.Register("Window", typeof(OscilloscopeWindow), typeof(InitializeDrawConditionAction));

        public OscilloscopeWindow Window
        {
            set { SetValue(WindowProperty, value); }
            get { return (OscilloscopeWindow)GetValue(WindowProperty); }
        }

        protected override void Invoke(object parameter)
        {
            // The value is negated: a TimeScale of 100 gives -100 for the scale start and for
            // every scroll bar bound.
            double IOConstant = -((DrawConditionNotification)(((Microsoft.Practices.Prism.Interactivity.InteractionRequest.InteractionRequestedEventArgs)(parameter)).Context)).TimeScale;
            Window.UpdateTimeScaleStart(IOConstant);
            System.Windows.Controls.Primitives.ScrollBar bar = Window.TimeScale.ScrollBar;
            // CanScroll is off while the bar changes and back on afterwards. Setting Maximum,
            // Minimum and Value to one number leaves the bar no room to move.
            Window.CanScroll = false;
            bar.Maximum = IOConstant;
            bar.Minimum = IOConstant;
            bar.Value = IOConstant;
            Window.CanScroll = true;

            MultiDeltaDataList multiDeltaDataList = Window.MeasuringDataList;
            multiDeltaDataList.Clean();
            // DataResolution is divided by 1000: for example, 500 gives a DeltaX of 0.5.
            multiDeltaDataList.DeltaX = DataResolution / 1000; //+0 msec表示の場合、原点をゼロスタートに変更。次の0とトリガの幅をデータ分解能に合わせる。
            multiDeltaDataList.LastXisZero = true; //0ms地点を0として右に値を並べるか、0+間隔として右に並べるか

            MultiIODataList multiIODataList = Window.MeasuringIODataList;
            multiIODataList.Clean();
            // The IO list gets the same spacing and the same LastXisZero setting as the analog
            // list, so both start from identical x settings.
            multiIODataList.DeltaX = DataResolution / 1000; //+0 msec表示の場合、原点をゼロスタートに変更。次の0とトリガの幅をデータ分解能に合わせる。
            multiIODataList.LastXisZero = true; //0ms地点を0として右に値を並べるか、0+間隔として右に並べるか

            // Draw runs after both lists are emptied, so the emptied lists are what gets drawn.
            Window.Draw();
            Window.ClearCursor();
        }
    }
}
