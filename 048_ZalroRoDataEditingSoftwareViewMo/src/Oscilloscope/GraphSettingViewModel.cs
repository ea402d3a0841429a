/*
 * Builds the view models for an oscilloscope graph settings dialog: line colour choices for each
 * channel, for each cursor and for the trigger threshold, plus a drawing order of channels that
 * the user can rearrange. OnInitialize takes the oscilloscope window settings and fills every list
 * from each item's LineColors. In each list, the entry whose No equals InitNo becomes the starting
 * selection. The UpdateFromInputData methods then apply saved input data, matching colours by
 * hexadecimal string and drawing order by caption. The isClosing_ flag is set in OnClosing, makes
 * OnClose skip its base call, and is cleared in OnUninitialize.
 */
using Microsoft.Practices.Prism.Commands;
using ZalroRo.Common.Mvvm.ViewModel;
using ZalroRo.DataEditingSoftware.WindowSettings.Oscilloscope;
using ZalroRo.DeviceValue;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Input;
using Cursor = ZalroRo.DataEditingSoftware.WindowSettings.Oscilloscope.Cursor;
using IODataOscilloscope = ZalroRo.Service.IOData.Oscilloscope;

namespace ZalroRo.DataEditingSoftware.ViewModels.Oscilloscope
{
    /// <summary>
    /// Pairs a channel caption with its channel number. CreateChannelList adds one of these per
    /// channel to DrawingOrderList.
    /// </summary>
    public class OrderViewItem
    {
        public string Caption { get; set; }
        public int ChNo { get; set; }
        public OrderViewItem(string caption,int chNo)
        {
            Caption = caption;
            ChNo = chNo;
        }
    }
    /// <summary>
    /// Colour chooser for one channel. LineColorList holds the choices that CreateChannelList
    /// builds, and LineColor is the current selection.
    /// </summary>
    public class GraphSettingChannelViewItem : ViewModel
    {
        public string Caption { get; set; }
        public List<LineColorViewItem> LineColorList { get { return lineColorList_; } set { lineColorList_ = value; } }
        public LineColorViewItem LineColor { get { return lineColor_; } set { lineColor_ = value; RaisePropertyChanged(() => LineColor); } }
        /// <summary>
        /// Returns -1 when no entry compares equal to LineColor, for example while LineColor is
        /// still the instance made by the field initializer because no colour matched InitNo.
        /// </summary>
        public int LineColorIndex { get { return LineColorList.FindIndex(l => l == LineColor); } }
        private List<LineColorViewItem> lineColorList_ = new List<LineColorViewItem>();
        private LineColorViewItem lineColor_= new LineColorViewItem();
        public GraphSettingChannelViewItem()
        {

        }

        /// <summary>
        /// Compares each choice's colour as a hexadecimal string against channel.LineColor and
        /// selects the first match. If nothing matches, the current selection is kept unchanged.
        /// </summary>
        public void UpdateFromInputData(IODataOscilloscope.Channel channel)
        {
            LineColorViewItem viewItem = LineColorList.Find(l => l.Color.ToHexadecimal() == channel.LineColor);
            if (viewItem != null)
            {
                LineColor = viewItem;
            }
        }
    }
    /// <summary>
    /// Cursor counterpart of the channel item. Here lineColor_ starts as null, so LineColorIndex is
    /// -1 until a colour is selected.
    /// </summary>
    public class GraphSettingCursorViewItem : ViewModel
    {
        private LineColorViewItem lineColor_;
        public string Caption { get; set; }
        public List<LineColorViewItem> LineColorList { get { return lineColorList_; } set { lineColorList_ = value; } }
        public LineColorViewItem LineColor { get { return lineColor_; } set { lineColor_ = value; RaisePropertyChanged(() => LineColor); } }
        public int LineColorIndex { get { return LineColorList.FindIndex(l => l == LineColor); } }
        private List<LineColorViewItem> lineColorList_ = new List<LineColorViewItem>();
        public GraphSettingCursorViewItem()
        {

        }

        /// <summary>
        /// Same matching as the channel version, except the saved colour arrives as a plain
        /// hexadecimal string.
        /// </summary>
        public void UpdateFromInputData(string color)
        {
            LineColorViewItem viewItem = LineColorList.Find(l => l.Color.ToHexadecimal() == color);
            if (viewItem != null)
            {
                LineColor = viewItem;
            }
        }
    }
    public class GraphSettingViewModel: ViewModelBase
    {
        private const string CAPTION_PREFIX = "_@_";
        private List<GraphSettingChannelViewItem> lineColorChannelList_ = new List<GraphSettingChannelViewItem>();
        private List<GraphSettingCursorViewItem> lineColorCursorList_ = new List<GraphSettingCursorViewItem>();
        private List<LineColorViewItem> triggerThresholdColorList_ = new List<LineColorViewItem>();
        private LineColorViewItem triggerThresholdColor_;
        /// <summary>
        /// Records that OnClosing ran, so that the following OnClose does not call the base close a
        /// second time.
        /// </summary>
        private bool isClosing_;
        private ObservableCollection<OrderViewItem> drawingOrderList_ = new ObservableCollection<OrderViewItem>();
        public List<GraphSettingChannelViewItem> LineColorChannelList { get { return lineColorChannelList_; } set { lineColorChannelList_ = value; } }
        public List<GraphSettingCursorViewItem> LineColorCursorList { get { return lineColorCursorList_; } set { lineColorCursorList_ = value; } }
        public List<LineColorViewItem> TriggerThresholdColorList { get { return triggerThresholdColorList_; } set { triggerThresholdColorList_ = value; } }
        public LineColorViewItem TriggerThresholdColor { get { return triggerThresholdColor_; } set { triggerThresholdColor_ = value; RaisePropertyChanged(() => TriggerThresholdColor); } }
        public int TriggerThresholdColorIndex { get { return TriggerThresholdColorList.FindIndex(t => t == TriggerThresholdColor); } }
        public ObservableCollection<OrderViewItem> DrawingOrderList { get { return drawingOrderList_; } set { drawingOrderList_ = value; } }

        private DelegateCommand<int?> onChangeOrderFrontCommand_;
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

        /// <summary>
        /// Moves the item at index one place toward the front. A null index, 0, or a negative index
        /// such as -1 (nothing selected) does nothing. For example, index 2 moves to position 1.
        /// </summary>
        private void ChangeOrderFront(int? index)
        {
            if (!index.HasValue)
            {
                return;
            }
            if (0 < index.Value)
            {
                DrawingOrderList.Move(index.Value, index.Value - 1);
                // Notifies bindings to the DrawingOrderList property itself, in addition to the
                // collection's own change event from Move.
                RaisePropertyChanged(() => DrawingOrderList);
            }
        }

        private DelegateCommand<int?> onChangeOrderBackCommand_;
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

        /// <summary>
        /// Moves the item one place toward the end. It skips -1 and the last index. For example,
        /// with Count 4, index 3 stays put and index 2 moves to 3.
        /// </summary>
        private void ChangeOrderBack(int? index)
        {
            if (!index.HasValue)
            {
                return;
            }
            if (index.Value != -1 && index.Value < DrawingOrderList.Count - 1 )
            {
                DrawingOrderList.Move(index.Value, index.Value + 1);
                RaisePropertyChanged(() => DrawingOrderList);
            }
        }

        public GraphSettingViewModel()
        {

        }

        protected override void OnInitialize(object parameter)
        {
            base.OnInitialize(parameter);
            // The parameter must be the oscilloscope window settings, otherwise the cast throws.
            // The three lists are built in sequence from its channel list, cursor list and trigger
            // threshold.
            var oscDialogSetting = (WindowSettings.Oscilloscope.Oscilloscope)parameter;
            CreateChannelList(oscDialogSetting.ChannelList);
            CreateCursorList(oscDialogSetting.CursorList);
            CreateThresholdColorList(oscDialogSetting.Trigger.Threshold);
        }

        protected override bool OnClosing()
        {
            isClosing_ = true;
            return base.OnClosing();
        }

        protected override void OnClose(object parameter)
        {
            // When the close began through OnClosing, the base OnClose is skipped.
            if (isClosing_)
            {
                return;
            }
            base.OnClose(parameter);
        }

        protected override void OnUninitialize(object parameter)
        {
            // Resets the flag so a later open and close of the dialog goes through OnClose
            // normally.
            isClosing_ = false;
        }

        /// <summary>
        /// Entries are applied in the order given. Each entry finds the first item with the same
        /// caption and moves it to position drawingOrder.No, so a later move can shift items placed
        /// earlier. Example: [A,B,C] with C at No 0 becomes [C,A,B]. No must be a valid index, or
        /// ObservableCollection.Move throws.
        /// </summary>
        public void UpdateFromInputData(List<IODataOscilloscope.DrawingOrder> drawingOrderList)
        {
            foreach (IODataOscilloscope.DrawingOrder drawingOrder in drawingOrderList)
            {
                // If no caption matches, index stays 0, so the item currently first in the list is
                // the one moved.
                var index = 0;
                for (int i = 0; i < DrawingOrderList.Count;i++)
                {
                    if ((DrawingOrderList[i]).Caption == drawingOrder.Caption)
                    {
                        index = i;
                        break;
                    }
                }
                DrawingOrderList.Move(index, drawingOrder.No);
            }
        }

        /// <summary>
        /// Adds one colour item and one order item per channel, in ValueList order, so the drawing
        /// order starts out matching channel order. If several colours have No equal to InitNo, the
        /// last one is selected. If none do, LineColor keeps its initial instance.
        /// </summary>
        private void CreateChannelList(Channels channels)
        {
            foreach (Channel channel in channels.ValueList)
            {
                var viewItem = new GraphSettingChannelViewItem();
                viewItem.Caption = channel.Caption;
                viewItem.LineColorList = new List<LineColorViewItem>();
                LineColors lineColors = channel.Graph.LineColorList;
                foreach (LineColor lineColor in lineColors.ValueList)
                {
                    var viewItemLineColor = new LineColorViewItem(lineColor);
                    viewItem.LineColorList.Add(viewItemLineColor);
                    if (lineColors.InitNo == lineColor.No)
                    {
                        viewItem.LineColor = viewItemLineColor;
                    }
                }

                LineColorChannelList.Add(viewItem);
                DrawingOrderList.Add(new OrderViewItem(channel.Caption, channel.No));
            }
        }

        /// <summary>
        /// Builds one colour item per cursor, selecting the colour whose No equals InitNo. Like the
        /// channel list, it appends to the existing list.
        /// </summary>
        private void CreateCursorList(List<Cursor> cursors)
        {
            foreach (Cursor cursor in cursors)
            {
                var viewItem = new GraphSettingCursorViewItem();
                viewItem.LineColorList = new List<LineColorViewItem>();
                LineColors lineColors = cursor.LineColorList;
                foreach (LineColor lineColor in lineColors.ValueList)
                {
                    var viewItemLineColor = new LineColorViewItem(lineColor);
                    viewItem.LineColorList.Add(viewItemLineColor);
                    if (lineColor.No == lineColors.InitNo)
                    {
                        viewItem.LineColor = viewItemLineColor;
                    }
                }
                LineColorCursorList.Add(viewItem);
            }
        }

        public void CreateThresholdColorList(Threshold threshold)
        {
            // Replaces the list on each call, so repeated calls do not pile up entries. If no
            // colour matches InitNo, TriggerThresholdColor keeps its previous value, which starts
            // as null.
            TriggerThresholdColorList = new List<LineColorViewItem>();
            LineColors lineColors = threshold.LineColorList;
            foreach (LineColor lineColor in lineColors.ValueList)
            {
                var viewItemLineColor = new LineColorViewItem(lineColor);
                TriggerThresholdColorList.Add(viewItemLineColor);
                if (lineColor.No == lineColors.InitNo)
                {
                    TriggerThresholdColor = viewItemLineColor;
                }
            }
        }
    }
}
