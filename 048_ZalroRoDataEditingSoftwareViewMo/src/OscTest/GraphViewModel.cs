/*
 * Holds the graph-side display state of the oscilloscope screen: the selectable time scales and
 * the selected one, the cursor, each channel's line colour, the border colour, the trigger
 * threshold line thickness and five scroll slots. Initialization first builds the time scale list
 * and initializes the graph settings. It then copies each channel's line colour from those
 * settings and hands the channel list and OscVm to the cursor. ChannelList and OscVm are assigned
 * from outside and must be set before initialization runs. Later, measurement data can move the
 * time scale selection and fill the scroll slots, which GetScrollValue hands back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using ZalroRo.Application;
using ZalroRo.Service.IOData.OscTest;
using ZalroRo.DataEditingSoftware.WindowSettings;
using Ds = ZalroRo.DataEditingSoftware.WindowSettings.OscTest;
using OSC = ZalroRo.DataEditingSoftware.WindowSettings.OscTest.Oscilloscope;
using Params = ZalroRo.Service.IOData.OscTest;
using ZalroRo.Service.Oscilloscope;
using MeasurementCondition = ZalroRo.Service.IOData.OscTest.MeasurementCondition;

namespace ZalroRo.DataEditingSoftware.ViewModels.OscTest
{
    public class GraphViewModel : ViewModelBase
    {
        private ScaleViewItem timeScale_;
        private List<ScaleViewItem> timeScaleList_ = new List<ScaleViewItem>();
        public ScaleViewItem TimeScale
        {
            get
            {
                return timeScale_;
            }
            set
            {
                timeScale_ = value;
                RaisePropertyChanged(() => TimeScale);
            }
        }
        public List<ScaleViewItem> TimeScaleList
        {
            get
            {
                return timeScaleList_;
            }
            set
            {
                timeScaleList_ = value;
            }
        }
        /// <summary>
        /// Position of the selected scale in TimeScaleList, or -1 when TimeScale is null or matches
        /// no entry.
        /// </summary>
        public int TimeScaleIndex
        {
            get
            {
                return TimeScaleList.FindIndex(t => t == TimeScale);
            }
        }
        public double StartTime
        {
            get;
            set;
        }
        /// <summary>
        /// カーソル
        /// </summary>
        public CursorViewModel Cursor { get; set; }
        /// <summary>
        /// チャネルリスト
        /// </summary>
        public List<ChannelSettingViewModel> ChannelList { get; set; }
        /// <summary>
        /// 設定
        /// </summary>
        public GraphSettingViewModel SettingVM { get; set; }

        /// <summary>
        /// 外枠色
        /// </summary>
        public ViewItemColor GraphBorderColor
        {
            get;
            private set;
        }

        /// <summary>
        /// 閾値線の太さ
        /// </summary>
        public double TriggerThresholdThickness
        {
            get;
            private set;
        }

        /// <summary>
        /// オシロスコープビューデータ
        /// </summary>
        public OscTestViewModel OscVm { get; set; }

        /// <summary>
        /// スクロール値業務情報
        /// </summary>
        public List<double> scrollValue { get; set; }

        /// <summary>
        /// スクロール値
        /// </summary>
        public List<double?> scrollInitValue { get; set; }

        /// <summary>
        /// Both scroll lists get exactly five slots, and UpdateScrollValue checks for this count
        /// before writing. Every slot of scrollInitValue starts as null, meaning no value has been
        /// given yet.
        /// </summary>
        public GraphViewModel()
        {
            Cursor = new CursorViewModel();
            SettingVM = new GraphSettingViewModel();

            scrollValue = new List<double>();
            scrollInitValue = new List<double?>();
            for (int i = 0; i < 5; i++)
            {
                scrollValue.Add(0);
                scrollInitValue.Add(null);
            }
        }

        protected override void OnInitialize(object parameter)
        {
            // The parameter must be an oscilloscope settings object, or the cast throws
            // InvalidCastException.
            Ds.Oscilloscope osc = (Ds.Oscilloscope)parameter;

            //Axis
            CreateTimeScaleList(osc.TimeScaleList);

            //GraphSetting
            SettingVM.Initialize(osc);

            // LineColorChannelList is indexed by channel position, so the settings must supply at
            // least as many line colours as ChannelList has channels. ChannelList must already be
            // assigned.
            for(int i = 0; i < ChannelList.Count; i++)
            {
                ChannelList[i].LineColor = SettingVM.LineColorChannelList[i].LineColor.Color;
            }

            //Cursor
            InitializeCursor(ChannelList, osc);

            //Border
            Ds.GraphBorder graphBorder = osc.GraphBorder;
            GraphBorderColor = new ViewItemColor(graphBorder.ColorR, graphBorder.ColorG, graphBorder.ColorB);

            //Threshold
            TriggerThresholdThickness = osc.Trigger.LineThickness;
        }

        /// <summary>
        /// OscVm and the channel list are attached to the cursor before its Initialize runs.
        /// </summary>
        public void InitializeCursor(List<ChannelSettingViewModel> channelList, OSC oscData)
        {
            //Cursor
            Cursor.OscVm = OscVm;
            Cursor.ChannelList = channelList;
            Cursor.Initialize(oscData);
        }

        /// <summary>
        /// Picks the first scale whose Value equals condition.TimeScale exactly. When none matches,
        /// the current selection stays and no change is raised.
        /// </summary>
        public void UpdateFromInputData(MeasurementCondition condition)
        {
            //表示時間
            ScaleViewItem findScale = TimeScaleList.Find(t => t.Value == condition.TimeScale);
            if (findScale != null)
            {
                TimeScale = findScale;
            }
        }

        /// <summary>
        /// Slot i takes channel i's scroll value when that channel specifies one, and channels
        /// without a value leave their slot as it was. Slot 4 takes the condition's value. Because
        /// it is written after the channel loop, it overrides whatever a fifth channel put there.
        /// </summary>
        public void UpdateScrollValue(MeasurementCondition conditon, List<Channel> channels)
        {
            if (scrollInitValue.Count < 5)
            {
                return;
            }

            for (int i = 0; i < channels.Count; i++)
            {
                if (channels[i].ScrollValueSpecified)
                {
                    scrollInitValue[i] = channels[i].ScrollValue;
                }
            }

            if (conditon.ScrollValueSpecified)
            {
                scrollInitValue[4] = conditon.ScrollValue;
            }
        }

        /// <summary>
        /// Returns the view model's own list, so changes made by the caller alter this object's
        /// state.
        /// </summary>
        public List<double?> GetScrollValue()
        {
            return scrollInitValue;
        }

        /// <summary>
        /// Entries are appended without clearing the list. The entry whose No equals InitNo becomes
        /// TimeScale. If several match, the last one wins; if none does, TimeScale keeps its
        /// previous value.
        /// </summary>
        private void CreateTimeScaleList(Ds.TimeScales timeScales)
        {
            foreach(Ds.TimeScale timeScale in timeScales.ValueList)
            {
                ScaleViewItem scale = new ScaleViewItem(timeScale.Caption, timeScale.Value);
                TimeScaleList.Add(scale);
                if(timeScale.No == timeScales.InitNo)
                {
                    TimeScale = scale;
                }
            }
        }
    }
}
