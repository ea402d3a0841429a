/*
 * Resets the display for a new measurement: the time axis starts at minus the notification's
 * TimeScale and the scrollbar is pinned to that one value. The live, backup and IO measurement
 * lists are then emptied and given the same sample spacing before the window redraws and clears
 * its cursors.
 */
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;
using ZalroRo.DataEditingSoftware.ViewModels.Interactivity.InteractionRequest.OscTest;
using ZalroRo.DataEditingSoftware.Views.OscTest;
using System.Windows;
using System.Windows.Interactivity;

namespace ZalroRo.DataEditingSoftware.Views.Actions.OscTest
{
    public class InitializeDrawConditionAction : TriggerAction<DependencyObject>
    {
        public static readonly DependencyProperty DataResolutionProperty =
        DependencyProperty.Register("DataResolution", typeof(double), typeof(InitializeDrawConditionAction), new PropertyMetadata(0.0));

        public double DataResolution
        {
            get { return (double)GetValue(DataResolutionProperty); }
            set { SetValue(DataResolutionProperty, value); }
        }

        public static readonly DependencyProperty WindowProperty =
        DependencyProperty.Register("Window", typeof(OscTestWindow), typeof(InitializeDrawConditionAction), new PropertyMetadata(null));

        public OscTestWindow Window
        {
            get { return (OscTestWindow)GetValue(WindowProperty); }
            set { SetValue(WindowProperty, value); }
        }

        protected override void Invoke(object parameter)
        {
            var notification = (DrawConditionNotification)((InteractionRequestedEventArgs)parameter).Context;

            // E.g. a TimeScale of 2.0 gives a start of -2.0, and Maximum, Minimum and Value all
            // become -2.0, leaving the scrollbar no range.
            double timeScaleStart = -notification.TimeScale;
            Window.UpdateTimeScaleStart(timeScaleStart);

            var scrollbar = Window.TimeScale.ScrollBar;
            // The three scrollbar values are set while CanScroll is false, and it is set back to
            // true afterwards.
            Window.CanScroll = false;
            scrollbar.Maximum = timeScaleStart;
            scrollbar.Minimum = timeScaleStart;
            scrollbar.Value = timeScaleStart;
            Window.CanScroll = true;

            var MeasuringDataList = Window.MeasuringDataList;
            MeasuringDataList.Clean();
            // DataResolution is divided by 1000, e.g. 100 gives a DeltaX of 0.1; all three lists
            // get the same spacing, so one index stands for the same time in each.
            MeasuringDataList.DeltaX = DataResolution / 1000;
            MeasuringDataList.LastXisZero = true;

            var MeasuringDataListbackup = Window.MeasuringDataListbackup;
            MeasuringDataListbackup.Clean();
            MeasuringDataListbackup.DeltaX = DataResolution / 1000;
            MeasuringDataListbackup.LastXisZero = true;

            var MeasuringIODataList = Window.MeasuringIODataList;
            MeasuringIODataList.Clean();
            MeasuringIODataList.DeltaX = DataResolution / 1000;
            MeasuringIODataList.LastXisZero = true;

            Window.Draw();
            Window.ClearCursor();
        }
    }
}
