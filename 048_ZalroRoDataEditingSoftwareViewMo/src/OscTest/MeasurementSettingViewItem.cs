/*
 * Holds the oscilloscope measurement settings: the logging flag and folder, the data resolutions
 * with the selected one, and the measurement times with the selected one. Initialization reads
 * these from the oscilloscope settings and computes a minimum data cycle from the initial
 * frequency through the oscilloscope service. It then asks the device for its actual minimum cycle
 * and rewrites every resolution entry when the two differ. minDataCycle_ keeps the last cycle
 * used, so later checks can tell whether the device now reports something else. Setting the
 * measurement time through its property also adjusts the trigger held by SettingVm.
 * ConnectingDevice must be set before initialization or any device query.
 */
using System;
using System.Collections.Generic;
using Params = ZalroRo.Service.IOData.OscTest;
using ZalroRo.Common.Mvvm.ViewModel;
using ZalroRo.DataEditingSoftware.WindowSettings.OscTest;
using ZalroRo.Service;
using ZalroRo.Service.IOData;
using ZalroRo.Application.Xml;
using OSC = ZalroRo.DataEditingSoftware.WindowSettings.OscTest.Oscilloscope;
using ZalroRo.Service.Oscilloscope;
using ZalroRo.Common.Utility;

namespace ZalroRo.DataEditingSoftware.ViewModels.OscTest
{
    public class MeasurementSettingViewItem : ViewModel
    {
        /// <summary>
        /// LOG_EVENT_ID
        /// </summary>
        private const int LOG_EVENT_ID = 101020110;

        private bool isLogging_ = false;
        /// <summary>
        /// ロギング
        /// </summary>
        public bool IsLogging
        {
            get
            {
                return isLogging_;
            }
            set
            {
                isLogging_ = value;
                RaisePropertyChanged(() => IsLogging);
            }
        }

        private string logFilePath_ = string.Empty;
        /// <summary>
        /// ログ出力フォルダパス
        /// </summary>
        public string LogFilePath
        {
            get
            {
                return logFilePath_;
            }
            set
            {
                logFilePath_ = value;
                RaisePropertyChanged(() => LogFilePath);
            }
        }

        private List<DataResolutionViewItem> dataResolutionList_ = new List<DataResolutionViewItem>();
        /// <summary>
        /// データ分解能リスト
        /// </summary>
        public List<DataResolutionViewItem> DataResolutionList
        {
            get
            {
                return dataResolutionList_;
            }
            set
            {
                dataResolutionList_ = value;
            }
        }

        /// <summary>
        /// データ分解能
        /// </summary>
        public DataResolutionViewItem DataResolution { get; set; }

        /// <summary>
        /// データ分解能リストのインデックス
        /// </summary>
        public int DataResolutionIndex
        {
            get
            {
                // Position of the selected resolution, or -1 when DataResolution is null or
                // matches no entry.
                return DataResolutionList.FindIndex(d => d == DataResolution);
            }
        }

        private List<MeasurementTimeViewItem> measurementTimeList_ = new List<MeasurementTimeViewItem>();
        /// <summary>
        /// 計測時間リスト
        /// </summary>
        public List<MeasurementTimeViewItem> MeasurementTimeList
        {
            get
            {
                return measurementTimeList_;
            }
            set
            {
                measurementTimeList_ = value;
            }
        }

        private MeasurementTimeViewItem measurementTime_ = new MeasurementTimeViewItem();
        /// <summary>
        /// 計測時間
        /// </summary>
        public MeasurementTimeViewItem MeasurementTime
        {
            get
            {
                return measurementTime_;
            }
            // The setter does not simply store. ReflectToMeasurementTime stores the item and
            // raises changes for MeasurementTime and IsLimitedMeasurementTime, then UpdateTrigger
            // adjusts the trigger. Code that only needs to store calls ReflectToMeasurementTime
            // directly.
            set
            {
                ReflectToMeasurementTime(value);
                UpdateTrigger();
            }
        }

        /// <summary>
        /// 計測時間リストのインデックス
        /// </summary>
        public int MeasurementTimeIndex
        {
            get
            {
                // Position of the selected time, or -1 when no entry matches.
                return MeasurementTimeList.FindIndex(m => m == MeasurementTime);
            }
        }

        /// <summary>
        /// 計測時間が制限値か
        /// </summary>
        public bool IsLimitedMeasurementTime
        {
            get
            {
                // Zero or negative values count as not limited; for example, 0.0 gives false and
                // 0.5 gives true.
                return 0.0 < this.MeasurementTime.Value;
            }
        }

        /// <summary>
        /// 通信
        /// </summary>
        public ConnectingDevice ConnectingDevice { get; set; }

        /// <summary>
        /// オシロスコープ画面の設定情報（閾値線を再描画するために利用)
        /// </summary>
        public OscilloscopeSettingViewModel SettingVm { get; set; }

        /// <summary>
        /// Minimum data cycle last computed or received, and -1 before initialization.
        /// UpdateDataResolutionList and IsSameDataResolution compare device replies against it.
        /// </summary>
        private int minDataCycle_ = -1;

        public MeasurementSettingViewItem()
            : base()
        {
        }

        /// <summary>
        /// Compares the selected resolution, logging flag, folder path and selected measurement
        /// time. The time comparison uses MeasurementTimeViewItem.Equals, which looks only at the
        /// caption.
        /// </summary>
        public override bool Equals(object obj)
        {
            MeasurementSettingViewItem item = obj as MeasurementSettingViewItem;
            if (item == null)
            {
                return false;
            }
            return (item.DataResolution.Equals(this.DataResolution)
                && item.IsLogging == this.IsLogging
                && item.LogFilePath == this.LogFilePath
                && item.MeasurementTime.Equals(this.MeasurementTime));
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        #region ViewModel

        protected override void OnInitialize(object parameter)
        {
            // The parameter must be an oscilloscope settings object, or the cast throws.
            OSC osc = (OSC)parameter;

            // ロギング
            IsLogging = osc.Logging.IsValid;
            LogFilePath = osc.Logging.LogFolderPath;

            // データ分解能
            DataResolutions dataResolutionXml = osc.DataResolutionList;

            //OscilloscopeServiceを呼び出す
            IOscilloscopeService oscService = ServiceFactory.Instance.GetService<IOscilloscopeService>(ConnectingDevice);

            // The cycle computed from the configured initial frequency is cached before the lists
            // are built. The closing UpdateDataResolutionList call then rewrites the entries only
            // when the device reports a different cycle.
            minDataCycle_ = oscService.CalcMinDataCycle(dataResolutionXml.InitOscFrequency);
            CreateDataResolutionList(dataResolutionXml);

            //計測時間
            CreateMeasurementTimeList(osc.MeasuringTimeList);
            
            //データ分解能のリスト更新
            UpdateDataResolutionList();
        }

        #endregion

        /// <summary>
        /// インバータから最小データ周期を取得し、データ分解能リストを更新する
        /// </summary>
        public void UpdateDataResolutionList()
        {
            IOscilloscopeService oscService = ServiceFactory.Instance.GetService<IOscilloscopeService>(this.ConnectingDevice);

            // A failed receive leaves the list unchanged; the error is already logged inside
            // RecieveMinDataCycle.
            int receivedCycle = -1;
            if (!RecieveMinDataCycle(out receivedCycle))
            {
                return;
            }

            // A cycle equal to the cached one means the entries already match, so nothing is
            // rewritten or raised.
            if (receivedCycle == this.minDataCycle_)
            {
                return;
            }
            this.minDataCycle_ = receivedCycle;

            //データ分解能
            for (int i = 0; i < DataResolutionList.Count; ++i)
            {
                // Entry i gets cycle * 2^i / 1000, rounded to three decimals, and the list keeps
                // its length. For example, a cycle of 125 gives 0.125, 0.25, 0.5 and 1 for entries
                // 0 to 3, and each caption is regenerated from its new value.
                double value = Math.Round(receivedCycle * Math.Pow(2, i) / 1000.0, 3);
                string caption = DataResolutionViewItem.ConvertToCaption(value);
                this.DataResolutionList[i].Caption = caption;
                this.DataResolutionList[i].Value = value;
            }
            // Entries are changed in place, so the selected DataResolution stays the same object.
            // Both notifications let bindings show the new values.
            RaisePropertyChanged(() => DataResolutionList);
            RaisePropertyChanged(() => DataResolution);
        }

        /// <summary>
        /// Inverterから取得したデータ分解能のタイミングが
        /// 最後に取得したデータ分解能のタイミングと異なるかどうか
        /// </summary>
        /// <returns>true:同じ</returns>
        public bool IsSameDataResolution()
        {
            // Returns false both when the device request fails and when the cycle differs, so
            // false alone does not tell which happened.
            int receiveMinCycle = -1;
            if (!RecieveMinDataCycle(out receiveMinCycle))
            {
                return false;
            }

            return (receiveMinCycle == this.minDataCycle_);
        }

        public MeasurementSettingViewItem Copy()
        {
            // The copy shares ConnectingDevice but not SettingVm. List entries are copied, and the
            // selections are mapped to their copies.
            MeasurementSettingViewItem copy = new MeasurementSettingViewItem();
            copy.IsLogging = this.IsLogging;
            copy.LogFilePath = this.LogFilePath;
            copy.minDataCycle_ = this.minDataCycle_;

            // データ分解能
            copy.DataResolutionList = new List<DataResolutionViewItem>();
            foreach (DataResolutionViewItem item in this.DataResolutionList)
            {
                DataResolutionViewItem itemCopy = item.Copy();
                copy.DataResolutionList.Add(itemCopy);
                // Casting to object forces a reference comparison, so the copy selects exactly the
                // counterpart of the current selection rather than an item that merely equals it.
                if ((object)item == this.DataResolution)
                {
                    copy.DataResolution = itemCopy;
                }
            }

            //計測時間
            foreach (MeasurementTimeViewItem item in this.MeasurementTimeList)
            {
                MeasurementTimeViewItem itemCopy = item.Copy();
                // The copy's MeasurementTimeList starts as the empty list from its field
                // initializer, so entries are simply appended.
                copy.MeasurementTimeList.Add(itemCopy);
                if ((object)item == this.MeasurementTime)
                {
                    // Goes through the MeasurementTime setter. Because the copy has no SettingVm,
                    // UpdateTrigger returns without touching any trigger.
                    copy.MeasurementTime = itemCopy;
                }
            }

            copy.ConnectingDevice = ConnectingDevice;
            return copy;
        }

        /// <summary>
        /// 業務情報から画面情報を更新する
        /// </summary>
        /// <param name="oscData"></param>
        public void UpdateFromInputData(Params.OscTestData oscData)
        {

            // Replaces both lists with a single entry each taken from the data, so only the stored
            // values remain selectable afterwards.
            Params.MeasurementCondition condition = oscData.Condition;

            // データ分解能
            double timing = oscData.Condition.DataResolution;
            // The rebuilt resolution entry gets a device value of 0.
            DataResolutionViewItem item = new DataResolutionViewItem(DataResolutionViewItem.ConvertToCaption(timing), timing, 0);
            DataResolutionList.Clear();
            DataResolutionList.Add(item);
            DataResolution = item;

            double time = condition.MeasurementTime;
            // An existing time with an exactly equal Value is reused, which keeps its translated
            // caption. Otherwise a new item captioned with the number's default string form is
            // made. It is selected through the setter, which also updates the trigger.
            MeasurementTimeViewItem findTime = MeasurementTimeList.Find(m => m.Value == time);
            if (findTime == null)
            {
                findTime = new MeasurementTimeViewItem(time.ToString(), time);
            }
            MeasurementTimeList.Clear();
            MeasurementTimeList.Add(findTime);
            MeasurementTime = findTime;
        }

        /// <summary>
        /// 業務情報で更新する
        /// </summary>
        /// <param name="condition"></param>
        /// <param name="outOfRangeList"></param>
        public void UpdateFromInputData(Params.MeasurementCondition condition, ref List<string> outOfRangeList)
        {
            //入力無し
            if (condition == null)
            {
                // With no condition, both items are reported as out of range and the current
                // selections stay as they are.
                outOfRangeList.Add(LanguageXmlSettings.getValue("oscDataResolution"));
                outOfRangeList.Add(LanguageXmlSettings.getValue("oscMeasurementTime"));
                return;
            }

            // データ分解能
            double timing = condition.DataResolution;
            string caption = DataResolutionViewItem.ConvertToCaption(timing);
            // Matches by caption rather than by value, so any timing that formats to an existing
            // caption selects that entry.
            DataResolutionViewItem findDataResolution = this.DataResolutionList.Find(r => r.Caption == caption);
            if (findDataResolution != null)
            {
                DataResolution = findDataResolution;
                RaisePropertyChanged(() => DataResolution);
            }
            else
            {
                // An unmatched resolution is reported by its localized label, and the current
                // selection is kept.
                outOfRangeList.Add(LanguageXmlSettings.getValue("oscDataResolution"));
            }

            // 時間
            double time = condition.MeasurementTime;
            // Uses exact double equality against the listed values.
            MeasurementTimeViewItem findMeasurementTime = MeasurementTimeList.Find(m => m.Value == time);
            if (findMeasurementTime != null)
            {
                // Stores through ReflectToMeasurementTime rather than the setter, so the trigger's
                // delay range is not adjusted here.
                ReflectToMeasurementTime(findMeasurementTime);
            }
            else
            {
                // An unmatched time is reported by its localized label, and the current selection
                // is kept.
                outOfRangeList.Add(LanguageXmlSettings.getValue("oscMeasurementTime"));
            }
        }

        /// <summary>
        /// MeasurementTime の設定に関する処理
        /// </summary>
        /// <param name="item"></param>
        private void ReflectToMeasurementTime(MeasurementTimeViewItem item)
        {
            measurementTime_ = item;
            RaisePropertyChanged(() => MeasurementTime);
            RaisePropertyChanged(() => IsLimitedMeasurementTime);
        }

        /// <summary>
        /// データ分解能リストの作成
        /// </summary>
        private void CreateDataResolutionList(DataResolutions dataResolutions)
        {
            // Appends to the existing list. The entry whose No equals InitNo becomes selected; if
            // several match, the last one wins. DataResolution is an auto-property, so selecting
            // raises no change notification.
            foreach (DataResolution dataResolution in dataResolutions.ValueList)
            {
                DataResolutionViewItem resolution = new DataResolutionViewItem(dataResolution.Caption, dataResolution.Value, dataResolution.DeviceValue);
                this.DataResolutionList.Add(resolution);

                if (dataResolution.No == dataResolutions.InitNo)
                {
                    DataResolution = resolution;
                }
            }
        }

        /// <summary>
        /// 計測時間リストの作成
        /// </summary>
        private void CreateMeasurementTimeList(MeasuringTimes measuremenTimes)
        {
            foreach (MeasuringTime measuringTime in measuremenTimes.ValueList)
            {
                // Captions are translated. Selecting the initial entry through the setter runs
                // UpdateTrigger, which does nothing while SettingVm is still null.
                MeasurementTimeViewItem measurementTime = new MeasurementTimeViewItem(LanguageXmlSettings.getTranslatedValue(measuringTime.Caption), measuringTime.Value);
                MeasurementTimeList.Add(measurementTime);

                if (measuringTime.No == measuremenTimes.InitNo)
                {
                    MeasurementTime = measurementTime;
                }
            }
        }

        private bool RecieveMinDataCycle(out int minDataCycle)
        {
            IOscilloscopeService oscService = ServiceFactory.Instance.GetService<IOscilloscopeService>(this.ConnectingDevice);

            // On failure the out parameter stays -1. A ServiceException is logged as an error and
            // reported by returning false, while other exceptions propagate.
            minDataCycle = -1;
            try
            {
                minDataCycle = oscService.ReceiveMinDataCycle();
            }
            catch (ServiceException e)
            {
                Logger.ErrorException(LOG_EVENT_ID, e);
                return false;
            }

            return true;
        }

        /// <summary>
        /// 計測要求時間が変更された時
        /// </summary>
        private void UpdateTrigger()
        {
            // Without SettingVm or its trigger there is nothing to adjust.
            if (SettingVm == null)
            { 
                return;
            }

            TriggerSettingViewItem t = SettingVm.Trigger;
            if (t == null)
            {
                return;
            }
            
            // A limited time bounds the trigger's delay range by the requested time. An unlimited
            // one (zero or less) marks the trigger invalid instead.
            if (IsLimitedMeasurementTime)
            {
                double requestTime = this.MeasurementTime.Value;
                t.UpdateDelayTimeRange(requestTime);
            }
            else
            {
                t.IsValid = false;
            }
        }
    }
}
