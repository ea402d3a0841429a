/*
 * Shows the tooltip attached to Element when the trigger fires, and can close it again after a
 * time limit. Invoke takes the limit from the Duration property, or from the notification when the
 * trigger passes InteractionRequestedEventArgs whose Context is an OpenToolTipNotification, so
 * each request can choose its own limit. A negative limit leaves the tooltip open, while zero or
 * more starts a one-shot DispatcherTimer whose Tick handler closes it. The timer_ field holds the
 * single pending timer, and each Invoke cancels it before opening again.
 */
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;
using ZalroRo.Application.Windows.Interactivity.InteractionRequest;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;
using System.Windows.Threading;

namespace ZalroRo.Application.Windows.View.Actions
{
    /// <summary>
    /// ツールチップ表示アクションです。
    /// −１は閉じるまで反映されます。
    /// 0を代表にアラートごとに表示時間を調整できます。
    /// </summary>
    public class OpenToolTipAction : TriggerAction<DependencyObject>
    {
        /// <summary>
        /// 制限時間のプロパティです。
        /// </summary>
        public static readonly DependencyProperty DurationProperty =
            DependencyProperty.Register("Duration", typeof(int), typeof(OpenToolTipAction), new PropertyMetadata(-1));
        /// <summary>
        /// 対象要素のプロパティです。
        /// </summary>
        public static readonly DependencyProperty ElementProperty =
            DependencyProperty.Register("Element", typeof(UIElement), typeof(OpenToolTipAction), new PropertyMetadata(null));
        /// <summary>
        /// 制限時間のタイマー
        /// </summary>
        private DispatcherTimer timer_;
        /// <summary>
        /// Durationを取得または設定します。
        /// </summary>
        public int Duration
        {
            get { return (int)GetValue(DurationProperty); }
            set { SetValue(DurationProperty, value); }
        }
        /// <summary>
        /// ツールチップを持つ対象要素を取得または設定します。
        /// </summary>
        public UIElement Element
        {
            get { return GetValue(ElementProperty) as UIElement; }
            set { SetValue(ElementProperty, value); }
        }
        /// <summary>
        /// 対象要素のツールチップを表示します。
        /// </summary>
        /// <param name="parameter">The parameter to the action. If the action does not require a parameter, the parameter may be set to null.</param>
        protected override void Invoke(object parameter)
        {
            // Any other parameter type, or null, leaves notification null, and the Duration
            // property is used.
            InteractionRequestedEventArgs args = parameter as InteractionRequestedEventArgs;
            OpenToolTipNotification notification = null;
            if (args != null)
            {
                notification = args.Context as OpenToolTipNotification;
            }

            if (Element == null)
            {
                return;
            }
            // Cancel the timer from an earlier Invoke, otherwise it could close this newly opened
            // tooltip before its own time is up.
            if (this.timer_ != null)
            {
                this.timer_.Stop();
                this.timer_.Tick -= this.Timer_Tick;
                this.timer_ = null;
            }
            ToolTip tooltip = ToolTipService.GetToolTip(Element) as ToolTip;
            if (tooltip != null)
            {
                // Only a ToolTip object is handled. Setting PlacementTarget lets the tooltip,
                // opened from code rather than by hovering, position itself next to Element.
                tooltip.PlacementTarget = Element;
                tooltip.IsOpen = true;
                // アラートごとに表示時間を変える。
                System.Int32 duration = this.Duration;
                if (notification != null)
                {
                    // When a notification is present it always wins, even with a negative
                    // Duration, which keeps the tooltip open whatever the property says.
                    duration = notification.Duration;
                }
                
                // 0以上の場合は時間を指定する。
                if (0 <= duration)
                {
                    this.timer_ = new DispatcherTimer();
                    // Duration is in milliseconds: 3000 gives a three-second interval, and 0
                    // closes the tooltip almost at once.
                    this.timer_.Interval = TimeSpan.FromMilliseconds(duration);
                    this.timer_.Tick += this.Timer_Tick;
                    this.timer_.Start();
                }
            }
        }
        /// <summary>
        /// タイマーのTickイベント。設定した時間が経過したらToolTipを閉じる。
        /// </summary>
        /// <param name="sender">timerのオブジェクト</param>
        /// <param name="e">イベントアーギュメント</param>
        private void Timer_Tick(object sender, EventArgs e)
        {
            DispatcherTimer timer = (DispatcherTimer)sender;
            // Stopping and unsubscribing make the timer fire only once. The tooltip is looked up
            // again from the Element value current at tick time.
            timer.Stop();
            timer.Tick -= this.Timer_Tick;
            ToolTip tooltip = ToolTipService.GetToolTip(this.Element) as ToolTip;
            if (tooltip != null)
            {
                tooltip.IsOpen = false;
            }
        }
    }
}
