/*
 * View models for the graph settings dialog: line colour choices per channel and per cursor, the
 * trigger threshold colour and the drawing order of the channels. OnInitialize builds every list
 * from the Oscilloscope settings and picks each list's InitNo entry as the starting colour; the
 * UpdateFromInputData methods then override colours and order from input data by matching hex
 * colour strings and captions. The two order commands move one entry in DrawingOrderList, and
 * OnClosing, OnClose and OnUninitialize share the isClosing_ flag so the base close handling is
 * skipped once closing has begun.
 */
using System.Collections.Generic;
using System.Windows.Input;
using Microsoft.Practices.Prism.Commands;
using ZalroRo.Common.Mvvm.ViewModel;
using ZalroRo.DataEditingSoftware.WindowSettings.OscTest;
using ZalroRo.Service.IOData.OscTest;
using System.Collections.ObjectModel;
using Channel = ZalroRo.Service.IOData.OscTest.Channel;
using Cursor = ZalroRo.DataEditingSoftware.WindowSettings.OscTest.Cursor;

namespace ZalroRo.DataEditingSoftware.ViewModels.OscTest
{
    /// <summary>
    /// 線の色の設定ViewModel
    /// </summary>
    public class GraphSettingChannelViewItem : ViewModel
    {
        List<LineColorViewItem> lineColorList_ = new List<LineColorViewItem>();
        /// <summary>
        /// Starts as a new LineColorViewItem that is not in LineColorList, so LineColorIndex
        /// compares it against every option.
        /// </summary>
        LineColorViewItem lineColor_ = new LineColorViewItem();

        public string Caption
        {
            get;
            set;
        }

        public List<LineColorViewItem> LineColorList
        {
            get { return lineColorList_; }
            set { lineColorList_ = value; }
        }

        public LineColorViewItem LineColor
        {
            get { return lineColor_; }
            set
            {
                lineColor_ = value;
                RaisePropertyChanged(() => LineColor);
            }
        }

        public int LineColorIndex
        {
            get
            {
                // Position of the current colour in LineColorList using ==, or -1 when no option
                // matches.
                return LineColorList.FindIndex(l => l == LineColor);
            }
        }

        public GraphSettingChannelViewItem()
        {
        }

        public void UpdateFromInputData(Channel channel)
        {
            // Compares the channel's LineColor string with each option's hex form and takes the
            // first match; with no match the current colour stays as it is.
            var newColor = LineColorList.Find(l => l.Color.ToHexadecimal() == channel.LineColor);
            if (newColor != null)
            {
                LineColor = newColor;
            }
        }

    }

    /// <summary>
    /// カーソルの色の設定ViewModel
    /// </summary>
    public class GraphSettingCursorViewItem : ViewModel
    {
        List<LineColorViewItem> lineColorList_ = new List<LineColorViewItem>();
        /// <summary>
        /// Null until CreateCursorList finds the option whose No equals InitNo.
        /// </summary>
        LineColorViewItem lineColor_;

        public string Caption
        {
            get;
            set;
        }

        public List<LineColorViewItem> LineColorList
        {
            get { return lineColorList_; }
            set { lineColorList_ = value; }
        }

        public LineColorViewItem LineColor
        {
            get { return lineColor_; }
            set
            {
                lineColor_ = value;
                RaisePropertyChanged(() => LineColor);
            }
        }

        public int LineColorIndex
        {
            get
            {
                return LineColorList.FindIndex(l => l == LineColor);
            }
        }

        public GraphSettingCursorViewItem()
        {
        }

        public void UpdateFromInputData(string color)
        {
            // Takes the first option whose hex form equals the given string; with no match the
            // current colour is kept.
            var newColor = LineColorList.Find(l => l.Color.ToHexadecimal() == color);
            if (newColor != null)
            {
                LineColor = newColor;
            }
        }

    }

    /// <summary>
    /// グラフ設定のViewModel
    /// </summary>
    public class GraphSettingViewModel : ViewModelBase
    {
        List<GraphSettingChannelViewItem> lineColorChannelList_ = new List<GraphSettingChannelViewItem>();
        List<GraphSettingCursorViewItem> lineColorCursorList_ = new List<GraphSettingCursorViewItem>();
        List<LineColorViewItem> triggerThresholdColorList_ = new List<LineColorViewItem>();
        ObservableCollection<OrderViewItem> drawingOrderList_ = new ObservableCollection<OrderViewItem>();
        LineColorViewItem triggerThresholdColor_;

        const string CAPTION_PREFIX = "_@_";

        /// <summary>
        /// Set in OnClosing and cleared only in OnUninitialize; while it is set, OnClose returns
        /// without calling the base implementation.
        /// </summary>
        bool isClosing_;

        public GraphSettingViewModel()
        {
        }

        protected override void OnInitialize(object parameter)
        {
            base.OnInitialize(parameter);

            // The parameter must be an Oscilloscope settings object; channel, cursor and threshold
            // lists are all built from it.
            var data = (WindowSettings.OscTest.Oscilloscope)parameter;
            this.CreateChannelList(data.ChannelList);
            this.CreateCursorList(data.CursorList);
            this.CreateThresholdColorList(data.Trigger.Threshold);
        }

        protected override bool OnClosing()
        {
            isClosing_ = true;

            return base.OnClosing();
        }

        protected override void OnClose(object parameter)
        {
            if (isClosing_)
            {
                return;
            }

            base.OnClose(parameter);
        }

        protected override void OnUninitialize(object parameter)
        {
            isClosing_ = false;
        }

        #region プロパティ

        public List<GraphSettingChannelViewItem> LineColorChannelList
        {
            get { return lineColorChannelList_; }
            set { lineColorChannelList_ = value; }
        }

        public List<GraphSettingCursorViewItem> LineColorCursorList
        {
            get { return lineColorCursorList_; }
            set { lineColorCursorList_ = value; }
        }

        public List<LineColorViewItem> TriggerThresholdColorList
        {
            get { return triggerThresholdColorList_; }
            set { triggerThresholdColorList_ = value; }
        }

        public LineColorViewItem TriggerThresholdColor
        {
            get { return triggerThresholdColor_; }
            set
            {
                triggerThresholdColor_ = value;
                RaisePropertyChanged(() => TriggerThresholdColor);
            }
        }

        public int TriggerThresholdColorIndex
        {
            get
            {
                // Position of the current threshold colour in TriggerThresholdColorList using ==,
                // or -1 when no option matches.
                return TriggerThresholdColorList.FindIndex(t => t == TriggerThresholdColor);
            }
        }

        public ObservableCollection<OrderViewItem> DrawingOrderList
        {
            get { return drawingOrderList_; }
            set { drawingOrderList_ = value; }
        }

        #endregion

        #region コマンド

        DelegateCommand<int?> onChangeOrderFrontCommand_;
        public ICommand ChangeOrderFrontCommand
        {
            get
            {
                if (onChangeOrderFrontCommand_ == null)
                {
                    onChangeOrderFrontCommand_ = new DelegateCommand<int?>(ChangeOrderFront);
                }
                return onChangeOrderFrontCommand_;
            }
        }

        void ChangeOrderFront(int? index)
        {
            if (index == null)
            {
                return;
            }

            // Bringing an entry forward means lowering its index: index 2 moves to 1, while index
            // 0 is already first and is left alone.
            if (0 < index)
            {
                DrawingOrderList.Move((int)index, (int)(index - 1));

                RaisePropertyChanged(() => DrawingOrderList);
            }
        }

        DelegateCommand<int?> onChangeOrderBackCommand_;
        public ICommand ChangeOrderBackCommand
        {
            get
            {
                if (onChangeOrderBackCommand_ == null)
                {
                    onChangeOrderBackCommand_ = new DelegateCommand<int?>(ChangeOrderBack);
                }
                return onChangeOrderBackCommand_;
            }
        }

        void ChangeOrderBack(int? index)
        {
            if (index == null)
            {
                return;
            }

            // Sending an entry back raises its index: with four entries, index 1 moves to 2, while
            // index 3 (the last) and -1 are ignored.
            if (index != -1 && index < (DrawingOrderList.Count - 1))
            {
                DrawingOrderList.Move((int)index, (int)(index + 1));

                RaisePropertyChanged(() => DrawingOrderList);
            }
        }

        #endregion

        #region メソッド

        /// <summary>
        /// For each input entry, the row with the same caption is moved to position No. Entries are
        /// applied in list order, so a later move can shift a row placed earlier; a caption that is
        /// not found falls back to index 0, and No must lie within the list or Move throws.
        /// </summary>
        public void UpdateFromInputData(List<DrawingOrder> drawingOrderList)
        {
            foreach (var drawingOrder in drawingOrderList)
            {
                var orderIndex = 0;
                for (var i = 0; i < DrawingOrderList.Count; i++)
                {
                    if (DrawingOrderList[i].Caption == drawingOrder.Caption)
                    {
                        orderIndex = i;
                        break;
                    }
                }
                DrawingOrderList.Move(orderIndex, drawingOrder.No);
            }
        }

        /// <summary>
        /// チャンネルリストを作成する
        /// </summary>
        void CreateChannelList(Channels channels)
        {
            // Appends to LineColorChannelList and DrawingOrderList, so the drawing order starts in
            // the settings channel order.
            foreach (var channel in channels.ValueList)
            {
                var graphSetting = new GraphSettingChannelViewItem();
                graphSetting.Caption = channel.Caption;

                graphSetting.LineColorList = new List<LineColorViewItem>();
                var colorList = channel.Graph.LineColorList;
                foreach (var l in colorList.ValueList)
                {
                    var color = new LineColorViewItem(l);
                    graphSetting.LineColorList.Add(color);
                    // The option whose No equals InitNo becomes the starting colour; if none
                    // matches, LineColor keeps its initial value.
                    if (colorList.InitNo == l.No)
                    {
                        graphSetting.LineColor = color;
                    }
                }

                LineColorChannelList.Add(graphSetting);

                // グラフ並び順リストにも追加
                DrawingOrderList.Add(new OrderViewItem(channel.Caption, channel.No));
            }
        }

        /// <summary>
        /// カーソルの色選択リストを作成する
        /// </summary>
        void CreateCursorList(List<Cursor> cursors)
        {
            // Appends one colour choice per settings cursor, in settings order.
            foreach (Cursor cursor in cursors)
            {
                var graphSetting = new GraphSettingCursorViewItem();

                graphSetting.LineColorList = new List<LineColorViewItem>();
                var lineColors = cursor.LineColorList;
                foreach (var l in lineColors.ValueList)
                {
                    var color = new LineColorViewItem(l);
                    graphSetting.LineColorList.Add(color);
                    // The option whose No equals InitNo becomes the starting colour; if none
                    // matches, LineColor stays null.
                    if (l.No == lineColors.InitNo)
                    {
                        graphSetting.LineColor = color;
                    }
                }
                LineColorCursorList.Add(graphSetting);
            }
        }

        /// <summary>
        /// 閾値の線の色選択リストを作成する
        /// </summary>
        public void CreateThresholdColorList(Threshold threshold)
        {
            // Replaces the whole list on each call; if no option matches InitNo,
            // TriggerThresholdColor keeps whatever value it had before.
            TriggerThresholdColorList = new List<LineColorViewItem>();
            var thresholdColorList = threshold.LineColorList;
            foreach (var l in thresholdColorList.ValueList)
            {
                var color = new LineColorViewItem(l);
                TriggerThresholdColorList.Add(color);
                if (l.No == thresholdColorList.InitNo)
                {
                    TriggerThresholdColor = color;
                }
            }
        }

        #endregion
    }
}
