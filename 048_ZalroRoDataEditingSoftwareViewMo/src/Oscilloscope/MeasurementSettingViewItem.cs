/*
 * Holds the measurement part of the oscilloscope settings: the logging flag and folder, the
 * data-resolution choices and the measurement-time choices, with the selected entry of each.
 * OnInitialize builds both lists from the window settings. It then asks the device service, found
 * through ConnectingDevice, for the minimum data cycle, and rewrites the resolution entries when
 * that cycle differs from the one computed from the configured frequency. Assigning
 * MeasurementTime pushes the new limit into SettingVm's trigger settings. Copy and the two
 * UpdateFromInputData overloads let a dialog work on a duplicate and load conditions read from a
 * file.
 */
using ZalroRo.Application.Xml;
using ZalroRo.Common.Mvvm.ViewModel;
using ZalroRo.Common.Utility;
using ZalroRo.DataEditingSoftware.WindowSettings.Oscilloscope;
using ZalroRo.Service;
using ZalroRo.Service.IOData.Oscilloscope;
using ZalroRo.Service.Oscilloscope;
using MeasurementCondition = ZalroRo.Service.IOData.Oscilloscope.MeasurementCondition;
using ZalroRo.SystemCommon;
using System;
using System.Collections.Generic;

namespace ZalroRo.DataEditingSoftware.ViewModels.Oscilloscope
{
    /// <summary>
    /// 計測設定行クラス
    /// </summary>
    public class MeasurementSettingViewItem : ViewModel
    {
        /// <summary>  ログ出力イベントID </summary>
        private const int LOG_EVENT_ID = 101020110;

        /// <summary> ロギング機能の利用有無 </summary>
        private bool isLogging_ = false;

        /// <summary> ログファイルパス </summary>
        private string logFilePath_ = string.Empty;

        /// <summary> DataResolution設定リスト </summary>
        private List<DataResolutionViewItem> dataResolutionList_ = new List<DataResolutionViewItem>();

        /// <summary> 測定時間設定リスト </summary>
        private List<MeasurementTimeViewItem> measurementTimeList_ = new List<MeasurementTimeViewItem>();

        /// <summary> 測定時間設定 </summary>
        private MeasurementTimeViewItem measurementTime_ = new MeasurementTimeViewItem();

        /// <summary> 最小データ周期 </summary>
        private int minDataCycle_ = -1;

        /// <summary>
        /// <para>ロギング機能の利用有無　プロパティ</para>
        /// <para>
        /// true:有効
        /// false:無効
        /// </para>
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
        /// <summary>ログファイルパスプロパティ</summary>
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
        /// <summary> DataResolution設定リストプロパティ </summary>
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
        /// <summary>Dataresolutionプロパティ</summary>
        public DataResolutionViewItem DataResolution { get; set; }

        /// <summary>Dataresolutionインデックスプロパティ</summary>
        public int DataResolutionIndex
        {
            get
            {
                // FindIndex yields -1 when DataResolution is null or is not one of the list's
                // entries.
                return DataResolutionList.FindIndex(d => d == DataResolution);
            }
        }

        /// <summary> 測定時間設定リストプロパティ </summary>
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

        /// <summary> 測定時間設定プロパティ </summary>
        public MeasurementTimeViewItem MeasurementTime
        {
            get
            {
                return measurementTime_;
            }
            set
            {
                // ReflectToMeasurementTime makes both MeasurementTime and IsLimitedMeasurementTime
                // notify. UpdateTrigger then either bounds the trigger delay or turns the trigger
                // off.
                ReflectToMeasurementTime(value);
                UpdateTrigger();
            }
        }

        /// <summary>測定時間設定インデックスプロパティ</summary>
        public int MeasurementTimeIndex
        {
            get
            {
                return MeasurementTimeList.FindIndex(m => m == MeasurementTime);
            }
        }
        /// <summary>測定時間制限有無プロパティ</summary>
        public bool IsLimitedMeasurementTime
        {
            get
            {
                // A value of zero or below counts as unlimited; UpdateTrigger then disables the
                // trigger instead of bounding its delay.
                return 0 < MeasurementTime.Value;
            }
        }

        /// <summary>
        /// 接続中デバイス情報プロパティ
        /// </summary>
        public ConnectingDevice ConnectingDevice { get; set; }

        /// <summary>
        /// オシロスコープ設定ViewModelプロパティ
        /// </summary>
        public OscilloscopeSettingViewModel SettingVm { get; set; }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public MeasurementSettingViewItem()
        {
        }

        /// <summary>
        /// 初期化処理
        /// </summary>
        /// <param name="parameter">初期化引数</param>
        protected override void OnInitialize(object parameter)
        {
            // ConnectingDevice must be set before initializing, because the service lookup here
            // and in UpdateDataResolutionList depends on it.
            var param = (ZalroRo.DataEditingSoftware.WindowSettings.Oscilloscope.Oscilloscope)parameter;
            IsLogging = param.Logging.IsValid;
            LogFilePath = param.Logging.LogFolderPath;
            DataResolutions resolutions = param.DataResolutionList;
            var oscSvs = ServiceFactory.Instance.GetService<IOscilloscopeService>(ConnectingDevice);
            //一番高い解像度から最小データ周期をセット
            minDataCycle_ = oscSvs.CalcMinDataCycle(resolutions.InitOscFrequency);

            // The list must exist before UpdateDataResolutionList runs, since that method rewrites
            // existing entries by position and adds none. The minDataCycle_ value seeded above
            // decides whether the rewrite happens at all.
            CreateDataResolutionList(resolutions);
            // Setting the initial MeasurementTime here also runs UpdateTrigger, which does nothing
            // while SettingVm or its Trigger is still null.
            CreateMeasurementTimeList(param.MeasuringTimeList);
            UpdateDataResolutionList();
        }

        #region オーバライド

        /// <summary>
        /// 等価演算子
        /// </summary>
        /// <param name="obj">オブジェクト</param>
        /// <returns>判定結果 true:等価、false:非等価</returns>
        public override bool Equals(object obj)
        {
            var result = obj as MeasurementSettingViewItem;
            if (result == null)
            {
                return false;
            }

            // Compares the selected resolution, the logging flag, the folder and the selected
            // measurement time. The lists, the device and minDataCycle_ play no part.
            return result.DataResolution.Equals(DataResolution)
                && result.IsLogging == IsLogging
                && result.LogFilePath == LogFilePath
                && result.MeasurementTime.Equals(MeasurementTime);
        }

        /// <summary>
        /// オブジェクトの:ハッシュコード取得メソッド
        /// </summary>
        /// <returns>ハッシュコードをInt32型で返却</returns>
        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        #endregion

        /// <summary>
        /// DataResolution設定リストを更新する
        /// </summary>
        public void UpdateDataResolutionList()
        {
            var oscSvs = ServiceFactory.Instance.GetService<IOscilloscopeService>(ConnectingDevice);
            int minDataCycle = -1;
            // If the device query fails (the failure is already logged), the list keeps its
            // current captions and values.
            if (!RecieveMinDataCycle(out minDataCycle))
            {
                return;
            }
            // An unchanged cycle leaves the entries as they are, so initialization keeps the
            // configured entries when the device agrees with the computed cycle.
            if (minDataCycle == minDataCycle_)
            {
                return;
            }
            minDataCycle_ = minDataCycle;
            for (int i = 0; i < DataResolutionList.Count; i++)
            {
                // Entry i gets the cycle doubled i times, divided by 1000 and rounded to three
                // places. With a cycle of 250, entries 0, 1 and 2 become 0.25, 0.5 and 1. Entries
                // are changed in place, so the selected DataResolution object stays selected.
                var resolution = Math.Round(minDataCycle * Math.Pow(2.0, (double)i) / 1000, 3);
                var caption = DataResolutionViewItem.ConvertToCaption(resolution);
                DataResolutionList[i].Caption = caption;
                DataResolutionList[i].Value = resolution;
            }

            // Both notifications are raised because the entries changed in place while the list
            // reference stayed the same.
            RaisePropertyChanged(() => DataResolutionList);
            RaisePropertyChanged(() => DataResolution);
        }

        /// <summary>
        /// DataResolution設定を更新する
        /// </summary>
        public void UpdateDataResolution()
        {
            RaisePropertyChanged(() => DataResolution);
        }

        /// <summary>
        /// サンプリング周期が更新されているか
        /// </summary>
        public bool IsSameDataResolution()
        {
            int minDataCycle = -1;
            if (!RecieveMinDataCycle(out minDataCycle))
            {
                // A failed query reports false, the same answer as a changed cycle.
                return false;
            }
            // Compares the device's current cycle with the one last applied to the resolution
            // list.
            return minDataCycle == minDataCycle_;
        }

        /// <summary>
        /// ユーザー設定をコピーする
        /// </summary>
        public MeasurementSettingViewItem Copy()
        {
            // The copy gets its own copies of every list entry, and each selection is carried over
            // by matching the original's selected object while copying. ConnectingDevice is
            // shared. SettingVm is left unset, so assigning MeasurementTime on the copy leaves the
            // trigger settings alone.
            var copyItem = new MeasurementSettingViewItem();
            copyItem.IsLogging = IsLogging;
            copyItem.LogFilePath = LogFilePath;

            // Carrying the cycle over lets IsSameDataResolution and UpdateDataResolutionList on
            // the copy compare against the same baseline.
            copyItem.minDataCycle_ = minDataCycle_;

            copyItem.DataResolutionList = new List<DataResolutionViewItem>();
            foreach (var item in DataResolutionList)
            {
                var resolution = item.Copy();
                copyItem.DataResolutionList.Add(resolution);

                if (item == DataResolution)
                {
                    copyItem.DataResolution = resolution;
                }
            }

            // Entries go into the copy's own, initially empty list. If the current MeasurementTime
            // is not in MeasurementTimeList, the copy keeps its default item.
            foreach (var item in MeasurementTimeList)
            {
                var measurementTime = item.Copy();
                copyItem.MeasurementTimeList.Add(measurementTime);
                if (item == MeasurementTime)
                {
                    copyItem.MeasurementTime = measurementTime;
                }
            }

            copyItem.ConnectingDevice = ConnectingDevice;

            return copyItem;
        }
       
        /// <summary>
        /// 計測条件プロパティを入力データで上書きする
        /// </summary>
        /// <param name="oscData">波形データ</param>
        public void UpdateFromInputData(OscilloscopeData oscData)
        {
            var condition = oscData.Condition;

            var resolution = oscData.Condition.DataResolution;
            // The file's resolution becomes the only entry, with 0 as its third argument where
            // CreateDataResolutionList passes the device value. No other resolution can be chosen
            // afterwards.
            var dataResoilution_New = new DataResolutionViewItem(DataResolutionViewItem.ConvertToCaption(resolution), resolution, 0);
            DataResolutionList.Clear();
            DataResolutionList.Add(dataResoilution_New);
            DataResolution = dataResoilution_New;

            double mtime = condition.MeasurementTime;
            // An existing entry with exactly the same value keeps its translated caption;
            // otherwise a new entry is captioned with the number's text, so 10 gives "10". The
            // list is then cut to that single entry, and it is set through the setter so the
            // trigger range follows.
            var measurementTime_New = MeasurementTimeList.Find(m => m.Value == mtime);
            if (measurementTime_New == null)
            {
                measurementTime_New = new MeasurementTimeViewItem(mtime.ToString(), mtime);
            }
            MeasurementTimeList.Clear();
            MeasurementTimeList.Add(measurementTime_New);
            MeasurementTime = measurementTime_New;
        }
        
        /// <summary>
        /// 計測条件を入力データ上書きする
        /// </summary>
        /// <param name="condition">条件</param>
        /// <param name="outOfRangeList">範囲外リスト</param>
        public void UpdateFromInputData(MeasurementCondition condition, ref List<string> outOfRangeList)
        {
            // A missing condition marks both settings as out of range and leaves the current
            // choices untouched.
            if (condition == null)
            {
                outOfRangeList.Add(LanguageXmlSettings.getValue("oscDataResolution"));
                outOfRangeList.Add(LanguageXmlSettings.getValue("oscMeasurementTime"));
                return;
            }

            var Resolution = condition.DataResolution;
            string caption = DataResolutionViewItem.ConvertToCaption(Resolution);
            // Matching is by caption rather than by value, so a file value that formats to the
            // same caption as an entry selects that entry.
            var reso = DataResolutionList.Find(r => r.Caption == caption);
            if (reso != null)
            {
                DataResolution = reso;
                RaisePropertyChanged(() => DataResolution);
            }
            else
            {
                outOfRangeList.Add(LanguageXmlSettings.getValue("oscDataResolution"));
            }

            double time = condition.MeasurementTime;
            // Measurement time needs an exact double match. ReflectToMeasurementTime is used
            // instead of the setter, so the trigger delay range is not updated here.
            MeasurementTimeViewItem measurementTime = MeasurementTimeList.Find(m => m.Value == time);
            if (measurementTime != null)
            {
                ReflectToMeasurementTime(measurementTime);
            }
            else
            {
                outOfRangeList.Add(LanguageXmlSettings.getValue("oscMeasurementTime"));
            }
        }

        /// <summary>
        /// MeasurementTimeを設定を反映させる
        /// </summary>
        /// <param name="item"></param>
        private void ReflectToMeasurementTime(MeasurementTimeViewItem item)
        {
            // Only the backing field and its two dependent notifications are handled here. Callers
            // that need the trigger updated must go through the MeasurementTime setter.
            measurementTime_ = item;
            RaisePropertyChanged(() => MeasurementTime);
            RaisePropertyChanged(() => IsLimitedMeasurementTime);
        }

        /// <summary>
        /// Dataresolutionリストを作成する
        /// </summary>
        /// <param name="dataResolutions">データ解像度設定</param>
        private void CreateDataResolutionList(DataResolutions dataResolutions)
        {
            // Entries are appended to the existing list, so a second call duplicates them. The
            // entry whose No equals InitNo becomes the selection; if none matches, DataResolution
            // stays as it was.
            foreach (var value in dataResolutions.ValueList)
            {
                var newItem = new DataResolutionViewItem(value.Caption, value.Value, value.DeviceValue);
                DataResolutionList.Add(newItem);
                if (value.No == dataResolutions.InitNo)
                {
                    this.DataResolution = newItem;
                }
            }
        }

        /// <summary>
        /// MeasurementTimeリストを作成する
        /// </summary>
        /// <param name="measuremenTimes">測定時間設定</param>
        private void CreateMeasurementTimeList(MeasuringTimes measuremenTimes)
        {
            foreach (var value in measuremenTimes.ValueList)
            {
                // Captions are translated through LanguageXmlSettings, and the InitNo entry is
                // assigned through the MeasurementTime setter.
                var newItem = new MeasurementTimeViewItem(LanguageXmlSettings.getTranslatedValue(value.Caption), value.Value);

                MeasurementTimeList.Add(newItem);
                if (value.No == measuremenTimes.InitNo)
                {
                    this.MeasurementTime = newItem;
                }
            }
        }

        /// <summary>
        /// 最小データ周期取得
        /// </summary>
        /// <param name="minDataCycle">最小データ周期[(記録分解能/440)×2048]</param>
        /// <returns>処理結果 true:成功、false:失敗</returns>
        private bool RecieveMinDataCycle(out int minDataCycle)
        {
            var oscSvs = ServiceFactory.Instance.GetService<IOscilloscopeService>(ConnectingDevice);

            // The out value is reset first, so it reads -1 whenever the query fails.
            minDataCycle = -1;
            try
            {
                minDataCycle = oscSvs.ReceiveMinDataCycle();
            }
            catch (ServiceException ex)
            {
                // Only ServiceException is caught and logged with this class's event id; any other
                // exception reaches the caller.
                Logger.ErrorException(LOG_EVENT_ID, ex);
                return false;
            }
            return true;
        }

        /// <summary>
        /// トリガー設定更新処理
        /// </summary>
        private void UpdateTrigger()
        {
            // Without SettingVm or its Trigger there is nothing to update, as during
            // initialization or on a copy.
            if (SettingVm == null)
            {
                return;
            }
            TriggerSettingViewItem trigger = SettingVm.Trigger;
            if (trigger == null)
            {
                return;
            }
            // A limited time bounds the trigger delay to plus or minus the rounded time, so 10.4
            // gives -10 to 10. An unlimited time turns the trigger off instead.
            if(IsLimitedMeasurementTime) {
                var meaurementTime = MeasurementTime.Value;
                trigger.UpdateDelayTimeRange(meaurementTime);
            }
            else {
                trigger.IsValid = false;
            }
        }
    }
}
