/*
 * Holds the non-graph state of the oscilloscope graph screen: the selected time scale and its
 * list, the cursor and graph-setting view models, the channel lists, the border colour, the
 * trigger line thickness and five nullable scroll start values. OnInitialize takes the window
 * settings object, builds the time-scale list, initializes SettingVM, copies its line colours onto
 * the channels, then hands the channel lists to the cursor. ChannelList, IOChannelList and OscVm
 * are not created here, so they must be assigned before initialization. Later, incoming
 * measurement data can change the selected scale and the stored scroll values.
 */
using ZalroRo.DataEditingSoftware.WindowSettings;
using ZalroRo.Service.IOData.Oscilloscope;
using System;
using System.Collections.Generic;
using System.Linq;
namespace ZalroRo.DataEditingSoftware.ViewModels.Oscilloscope
{
    // ####
    // グラフ画面の、グラフ以外のViewModel
    // ####

    //----------------------------------------
    // GraphViewModel
    //----------------------------------------
    public class GraphViewModel : ViewModelBase
    {
        /// <summary>
        /// 現在設定されている、波形表示時間設定値
        /// </summary>
        public ScaleViewItem TimeScale
        {
            get { return timeScale_; }
            set
            {
                timeScale_ = value;
                // Raises change notification so bound views refresh; assigning the same item again
                // still raises it.
                RaisePropertyChanged(() => this.TimeScale);
            }
        }

        /// <summary>
        /// 波形表示時間設定リスト
        /// </summary>
        public List<ScaleViewItem> TimeScaleList
        {
            get { return timeScaleList_; }
            // Unlike TimeScale, replacing the list raises no change notification.
            set { timeScaleList_ = value; }
        }

        /// <summary>
        /// 波形表示時間インデックス
        /// </summary>
        public int TimeScaleIndex
        {
            get
            {
                // Compares with == against each entry, so it finds the selected item only if
                // TimeScale came from this list; FindIndex returns -1 when there is no match or
                // TimeScale is null.
                return TimeScaleList.FindIndex(t => t == this.TimeScale);
            }
        }

        /// <summary>
        /// 開始時間
        /// </summary>
        public double StartTime{ get; set; }

        /// <summary>
        /// カーソルViewModel
        /// </summary>
        public CursorViewModel Cursor{ get; set; }

        /// <summary>
        /// チャネルリスト
        /// </summary>
        public List<ChannelSettingViewModel> ChannelList{ get; set; }

        /// <summary>
        /// Passed to the cursor next to ChannelList by the three-argument InitializeCursor.
        /// </summary>
        public List<ChannelSettingViewModel> IOChannelList { get; set; }

        /// <summary>
        /// グラフ設定ビューモデル
        /// </summary>
        public GraphSettingViewModel SettingVM{ get; set; }

        /// <summary>
        /// ファイルのグラフ枠線色
        /// </summary>
        public ViewItemColor GraphBorderColor { get; private set; }

        /// <summary>
        /// トリガ閾値ラインの太さ
        /// </summary>
        public double TriggerThresholdThickness { get; private set; }

        /// <summary>
        /// OscilloscopeViewModelへの参照
        /// </summary>
        public OscilloscopeViewModel OscVm { get; set; }

        /// <summary>
        /// Created with five slots, each starting at 0.0.
        /// </summary>
        public List<double> scrollValue { get; set; }

        /// <summary>
        /// Five nullable slots: slots 0 to 3 are filled per channel index and slot 4 from the
        /// measurement condition; null means no value has been received yet.
        /// </summary>
        public List<double?> scrollInitValue { get; set; }

        #region - フィールド -

        /// <summary>
        /// 現在設定されている、波形表示時間設定値
        /// </summary>
        private ScaleViewItem timeScale_;

        /// <summary>
        /// 波形表示時間設定リスト
        /// </summary>
        private List<ScaleViewItem> timeScaleList_ = new List<ScaleViewItem>();

        #endregion

        //----------
        // コンストラクタ
        //----------
        public GraphViewModel()
        {
            // ビューモデルの生成
            this.Cursor = new CursorViewModel();
            this.SettingVM = new GraphSettingViewModel();

            this.scrollValue = new List<double>();
            this.scrollInitValue = new List<double?>();
            // Fixed size of five; UpdateScrollValue skips all work if scrollInitValue has fewer
            // entries.
            for(int i = 0; i < 5; i++) {
                this.scrollValue.Add(0.0);
                this.scrollInitValue.Add(null);
            }
        }

        /// <summary>
        /// 外部データの初期化
        /// </summary>
        /// <param name="parameter"></param>
        protected override void OnInitialize(object parameter)
        {
            // A null parameter passes the cast but throws on the next member access, and any other
            // type throws InvalidCastException.
            WindowSettings.Oscilloscope.Oscilloscope data = (WindowSettings.Oscilloscope.Oscilloscope)parameter;

            // 波形表示時間設定リスト作成
            this.CreateTimeScaleList(data.TimeScaleList);

            // グラフ設定初期化
            this.SettingVM.Initialize(data);

            // Channel i takes colour entry i, so SettingVM must supply at least as many line
            // colours as ChannelList has entries; this runs after SettingVM.Initialize so those
            // colours exist.
            for (int i = 0; i < this.ChannelList.Count; i++)
            {
                this.ChannelList[i].LineColor = this.SettingVM.LineColorChannelList[i].LineColor.Color;
            }
            this.InitializeCursor(this.ChannelList, this.IOChannelList, data);

            // ファイルのグラフ枠線色
            WindowSettings.Oscilloscope.GraphBorder graphBorder = data.GraphBorder;
            // The border colour is built from its three components, ColorR, ColorG and ColorB.
            this.GraphBorderColor = new ViewItemColor(graphBorder.ColorR, graphBorder.ColorG, graphBorder.ColorB);

            // トリガ閾値ラインの太さ
            this.TriggerThresholdThickness = data.Trigger.LineThickness;
        }

        /// <summary>
        /// カーソルビューモデルの初期化
        /// </summary>
        /// <param name="channelList"></param>
        /// <param name="oscData"></param>
        public void InitializeCursor(List<ChannelSettingViewModel> channelList, WindowSettings.Oscilloscope.Oscilloscope oscData)
        {
            // OscilloscopeViewModelの参照追加
            this.Cursor.OscVm = this.OscVm;

            // Both lists are set first so they are already assigned when Cursor.Initialize runs;
            // this overload leaves the cursor's IOChannelList unchanged.
            this.Cursor.ChannelList = channelList;
            this.Cursor.Initialize(oscData);
        }

        public void InitializeCursor(List<ChannelSettingViewModel> channelList, List<ChannelSettingViewModel> iochannelList, WindowSettings.Oscilloscope.Oscilloscope oscData)
        {
            // OscilloscopeViewModelの参照追加
            this.Cursor.OscVm = this.OscVm;

            this.Cursor.ChannelList = channelList;
            // Same as the two-list version, but also passes the IO channel list.
            this.Cursor.IOChannelList = iochannelList;
            this.Cursor.Initialize(oscData);
        }

        /// <summary>
        /// 電報データから、再表示設定欄更新
        /// </summary>
        /// <param name="condition"></param>
        public void UpdateFromInputData(ZalroRo.Service.IOData.Oscilloscope.MeasurementCondition condition)
        {
            // Takes the first scale whose Value equals the received time scale, for example a
            // condition value of 0.5 selects the first entry with Value 0.5.
            ScaleViewItem newScale = this.TimeScaleList.Find(t => t.Value == condition.TimeScale);
            // If the value has no entry, the current selection is kept.
            if (newScale != null)
            {
                this.TimeScale = newScale;
            }
        }


        public void UpdateScrollValue(ZalroRo.Service.IOData.Oscilloscope.MeasurementCondition conditon, List<ZalroRo.Service.IOData.Oscilloscope.Channel> channels) {
            if (this.scrollInitValue.Count < 5) return;

            // Channel i writes slot i; channels whose value is not specified keep their earlier
            // value, or null.
            for(int i=0; i<channels.Count; i++) {
                if (channels[i].ScrollValueSpecified) {
                    scrollInitValue[i] = channels[i].ScrollValue;
                }
            }
            
            // The condition's value goes in slot 4, after the channel loop, so it overrides any
            // value a fifth channel wrote there.
            if (conditon.ScrollValueSpecified ) {
                scrollInitValue[4] = conditon.ScrollValue;
            }
        }

        public List<double?> GetScrollValue() {
            // Returns the stored list itself, so a caller that changes it also changes this
            // object's state.
            return this.scrollInitValue;
        }

        #region - カスタムメソッド -

        /// <summary>
        /// 波形表示時間設定リスト作成
        /// </summary>
        /// <param name="timeScales"></param>
        private void CreateTimeScaleList(WindowSettings.Oscilloscope.TimeScales timeScales)
        {
            // Entries are appended in settings order without clearing, so calling this again adds
            // duplicates.
            foreach (WindowSettings.Oscilloscope.TimeScale timeScale in timeScales.ValueList)
            {
                ScaleViewItem scaleItem = new ScaleViewItem(timeScale.Caption, timeScale.Value);

                this.TimeScaleList.Add(scaleItem);

                // If no entry's No equals InitNo, TimeScale stays unset; if several match, the
                // last one wins.
                if (timeScale.No == timeScales.InitNo)
                {// 現在設定
                    this.TimeScale = scaleItem;
                }
            }
        }

        #endregion
    }
}
