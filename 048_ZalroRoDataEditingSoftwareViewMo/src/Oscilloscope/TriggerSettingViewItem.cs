/*
 * Holds the oscilloscope trigger settings: whether the trigger is used, its type, a timing flag,
 * the target channel and a delay time kept in a range-checked DeviceValue. OnInitialize reads the
 * window settings and needs InitDelayTime and ChannelList set beforehand. UpdateDelayTimeRange
 * later resets the delay bounds from the measurement time, and MeasurementSettingViewItem calls it
 * when that time changes. Assigning Target resets the channel's trigger threshold to its device
 * value, so code that copies a threshold must set it after choosing the target. Rejected delay
 * entries are reported through SettingVm when it is set.
 */
using ZalroRo.Common.Mvvm;
using ZalroRo.Common.Mvvm.ViewModel;
using ZalroRo.DataEditingSoftware.WindowSettings.Oscilloscope;
using ZalroRo.Service.IOData.Oscilloscope;
using MeasurementCondition = ZalroRo.Service.IOData.Oscilloscope.MeasurementCondition;
using Channel = ZalroRo.Service.IOData.Oscilloscope.Channel;
using System;
using System.Collections.Generic;

namespace ZalroRo.DataEditingSoftware.ViewModels.Oscilloscope
{
    /// <summary>
    /// トリガー設定行クラス
    /// </summary>
    public class TriggerSettingViewItem : ViewModel
    {
        /// <summary> 使用判定 </summary>
        private bool isValid_ = false;

        /// <summary> 遅延時間 </summary>
        private DeviceValue delayTime_ = new DeviceValue(0, 1, 0, 0);

        /// <summary> トリガーチャンネル </summary>
        private ChannelSettingViewModel target_ = null;

        /// <summary> チャンネルリスト </summary>
        private List<ChannelSettingViewModel> targetList_ = new List<ChannelSettingViewModel>();

        /// <summary> トリガー種別 </summary>
        private TriggerTypes triggerType_ = TriggerTypes.Continuous;

        /// <summary>
        /// IsValidプロパティ
        /// </summary>
        public bool IsValid
        {
            get
            {
                return isValid_;
            }
            set
            {
                isValid_ = value;
                RaisePropertyChanged(() => IsValid);
            }
        }

        /// <summary>
        /// 遅延時間取得設定プロパティ
        /// </summary>
        public String DelayTime
        {
            get
            {
                return delayTime_.DisplayText;
            }
            set
            {
                // The text is parsed by the DeviceValue. PropertyChanged is raised whatever the
                // parse result, and DelayTimeChanged then reports any rejection.
                var result = delayTime_.Update(value);
                RaisePropertyChanged(() => DelayTime);
                DelayTimeChanged(result);
            }
        }

        /// <summary>
        /// 遅延時間値設定のプロパティ
        /// </summary>
        public double DelayTimeValue
        {
            get
            {
                // This is the display form of the stored delay, while DelayTimeDeviceValue exposes
                // the raw value.
                return delayTime_.DisplayValue;
            }
        }

        /// <summary>
        /// 遅延時間値取得設定のプロパティ
        /// </summary>
        public int DelayTimeDeviceValue
        {
            get
            {
                return delayTime_.Value;
            }
            set
            {
                delayTime_.Value = value;
            }
        }

        /// <summary>トリガー計測のオン・オフプロパティ</summary>
        public bool IsTimingOn { get; set; }

        /// <summary>連続トリガー使用判定プロパティ</summary>
        public bool IsContinuous
        {
            get
            {
                return TriggerType == TriggerTypes.Continuous;
            }
        }

        /// <summary>
        /// (有効 && 連続トリガー)判定プロパティ
        /// </summary>
        public bool IsValidContinuous
        {
            get
            {
                return IsValid && IsContinuous;
            }
        }

        /// <summary> トリガーチャンネルプロパティ </summary>
        public ChannelSettingViewModel Target
        {
            get
            {
                return target_;
            }
            set
            {
                // Assigning Target also copies the channel's device value into its trigger
                // threshold. A threshold taken from elsewhere must therefore be applied after this
                // assignment, as Copy and UpdateFromInputData do.
                target_ = value;
                RaisePropertyChanged(() => Target);
                RaisePropertyChanged(() => Target.ActualMeasuringTarget.HasUnit);
                // 切り替え時の同期
                var act = Target.ActualMeasuringTarget;
                act.TriggerThresoldDeviceValue = act.DeviceValue;
            }
        }

        /// <summary>チャンネルリストプロパティ</summary>
        public List<ChannelSettingViewModel> TargetList
        {
            get
            {
                return targetList_;
            }
            set
            {
                targetList_ = value;
            }
        }

        /// <summary> トリガー種別プロパティ </summary>
        public TriggerTypes TriggerType
        {
            get
            {
                return triggerType_;
            }
            set
            {
                triggerType_ = value;
                RaisePropertyChanged(() => TriggerType);
                // IsContinuous is derived from the type, so it is re-notified together with it.
                RaisePropertyChanged(() => IsContinuous);
            }
        }

        /// <summary>
        /// チャンネルリストプロパティ
        /// </summary>
        public List<ChannelSettingViewModel> ChannelList { get; set; }

        /// <summary>
        /// 遅延時間初期化値プロパティ
        /// </summary>
        public int InitDelayTime { get; set; }

        /// <summary>
        /// オシロスコープ設定ViewModelプロパティ
        /// </summary>
        public OscilloscopeSettingViewModel SettingVm { get; set; }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public TriggerSettingViewItem()
        {
        }

        /// <summary>
        /// 初期化処理メソッド
        /// </summary>
        /// <param name="parameter">初期化引数</param>
        protected override void OnInitialize(object parameter)
        {
            // InitDelayTime and ChannelList must be set before Initialize: the first bounds the
            // delay on both sides of zero, and the second is where target channels are looked up.
            var operandParameter = (Trigger)parameter;
            IsValid = operandParameter.IsValid;
            IsTimingOn = operandParameter.IsOn;

            // The configured delay is rounded to a whole number, so 2.6 becomes 3. The bounds stay
            // at ±InitDelayTime until UpdateDelayTimeRange replaces them.
            int delayTime = (int)Math.Round(operandParameter.DelayTime);
            int minLimit = InitDelayTime;
            var maxLimit = InitDelayTime;
            delayTime_ = new DeviceValue(delayTime, 1, -minLimit, maxLimit);
            CreateTargetlList(operandParameter.TargetChannelList, ChannelList);
        }

        #region オーバライド

        /// <summary>
        /// 等価演算子
        /// </summary>
        /// <param name="obj">オブジェクト</param>
        /// <returns>判定結果 true:等価、false:非等価</returns>
        public override bool Equals(object obj)
        {
            TriggerSettingViewItem result;

            result = obj as TriggerSettingViewItem;

            if (result == null)
            {
                return false;
            }

            // Only whether both triggers are continuous is compared, not the exact TriggerType, so
            // two different non-continuous types compare equal.
            return result.delayTime_.Equals(this.delayTime_) &&
                result.IsTimingOn == this.IsTimingOn &&
                result.IsValid == this.IsValid &&
                result.IsContinuous == this.IsContinuous &&
                result.Target.Equals(this.Target);
        }

        /// <summary>
        /// オブジェクトのハッシュコード取得メソッド
        /// </summary>
        /// <returns>ハッシュコードをint32型で返却</returns>
        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        #endregion

        /// <summary>
        /// 遅延時間範囲更新
        /// </summary>
        /// <param name="measurementTime">測定時間</param>
        public void UpdateDelayTimeRange(double measurementTime)
        {
            // A negative time leaves the range unchanged.
            if (measurementTime < 0d)
            {
                return;
            }
            // The range becomes symmetric around zero from the rounded time, so 10.6 gives -11 to
            // 11.
            int max = (int)Math.Round(measurementTime);
            delayTime_.MinValue = -max;
            delayTime_.MaxValue = max;
            RaisePropertyChanged(() => DelayTime);
        }

        /// <summary>
        /// コピー処理
        /// </summary>
        /// <param name="targetList">チャンネルリスト</param>
        /// <returns>コピー</returns>
        public TriggerSettingViewItem Copy(List<ChannelSettingViewModel> targetList)
        {
            var copyItem = new TriggerSettingViewItem()
            {
                IsValid = this.IsValid,
                TriggerType = this.TriggerType,
                IsTimingOn = this.IsTimingOn,
                delayTime_ = this.delayTime_.Copy(),
                TargetList = targetList,
            };
            // targetList must hold the same channels in the same order as TargetList, because the
            // target is carried over by position.
            int index = TargetList.FindIndex(c => c == Target);
            // Target is assigned through its setter, which resets the threshold, so the source
            // threshold is copied right after.
            copyItem.Target = targetList[index];
            copyItem.Target.ActualMeasuringTarget.TriggerThresoldDeviceValue = Target.ActualMeasuringTarget.TriggerThresoldDeviceValue;
            // SettingVm is shared with the original rather than copied.
            copyItem.SettingVm = this.SettingVm;
            return copyItem;
        }
        
        /// <summary>
        /// ディープコピー処理
        /// </summary>
        /// <param name="trigger">コピー元</param>
        public void CopyFrom(TriggerSettingViewItem trigger)
        {
            // Fields are written directly, so no change notifications fire and the Target setter's
            // threshold reset is skipped; the threshold is copied explicitly below.
            isValid_ = trigger.IsValid;
            triggerType_ = trigger.TriggerType;
            IsTimingOn = trigger.IsTimingOn;
            // The DeviceValue instance is copied from the source, as Copy does, so later changes
            // to either one do not affect the other.
            delayTime_ = trigger.delayTime_.Copy();
            ChannelSettingViewModel targetCh = trigger.Target;
            // The index found in the source's list is applied to this item's own list, so both
            // lists must hold channels in the same order.
            int index = trigger.TargetList.FindIndex(c => c == targetCh);
            target_ = targetList_[index];
            this.target_.ActualMeasuringTarget.TriggerThresoldDeviceValue = targetCh.ActualMeasuringTarget.TriggerThresoldDeviceValue;
        }

        /// <summary>
        /// 計測条件ファイルの情報から設定更新処理
        /// </summary>
        /// <param name="condition">計測条件</param>
        /// <param name="targetList">チャンネルリスト</param>
        public void UpdateFromInputData(MeasurementCondition condition, List<ChannelSettingViewModel> targetList)
        {
            IsValid = condition.IsValidTrigger;
            TriggerType = (TriggerTypes)condition.TriggerType;
            // The timing flag is only taken when the file marks it as present.
            if(condition.IsTriggerTimingOnSpecified)
            {
                IsTimingOn = condition.IsTriggerTimingOn;
            }

            // The range is set from the measurement time before DelayTime, so the file's delay is
            // checked against the new bounds. A rejected delay is reported by the DelayTime
            // setter.
            UpdateDelayTimeRange(condition.MeasurementTime);

            DelayTime = condition.TriggerDelayTime.ToString();

            // The channel is matched by ChannelNo. The threshold is written after Target because
            // the setter resets it, and nothing changes when no channel matches.
            ChannelSettingViewModel channel = targetList.Find(c => c.ChannelNo == condition.TriggerTarget);
            if (channel != null)
            {
                Target = channel;
                Target.ActualMeasuringTarget.TriggerThreshold = condition.TriggerTreshold.ToString();
            }
        }

        /// <summary>
        /// 入力ファイルのトリガー設定更新処理
        /// </summary>
        /// <param name="oscData">波形データ</param>
        /// <param name="targetList">チャンネルリスト</param>
        /// <param name="outOfRangeList">範囲外判定リスト</param>
        public void UpdateFromInputData(OscilloscopeData oscData, List<ChannelSettingViewModel> targetList, ref List<string> outOfRangeList)
        {
            var result = oscData.MeasurementResult;
            var condition = oscData.Condition;

            // Without a condition, all four trigger items are reported out of range and nothing
            // changes.
            if (condition == null)
            {
                outOfRangeList.Add(ZalroRo.Application.Xml.LanguageXmlSettings.getValue("oscTriggerEffective"));
                outOfRangeList.Add(ZalroRo.Application.Xml.LanguageXmlSettings.getValue("oscTriggerTarget"));
                outOfRangeList.Add(ZalroRo.Application.Xml.LanguageXmlSettings.getValue("oscTriggerDelayTime"));
                outOfRangeList.Add(ZalroRo.Application.Xml.LanguageXmlSettings.getValue("oscTriggerThreshold"));
                return;
            }

            IsValid = condition.IsValidTrigger;
            // A disabled trigger stops here, leaving type, delay, target and threshold as they
            // were.
            if (!IsValid)
            {
                return;
            }
            
            // An undefined type number is reported instead of being cast, and the previous
            // TriggerType is kept.
            if (Enum.IsDefined(typeof(TriggerTypes), (int)condition.TriggerType))
            {
                TriggerType = (TriggerTypes)condition.TriggerType;
            }
            else
            {
                outOfRangeList.Add(ZalroRo.Application.Xml.LanguageXmlSettings.getValue("oscTriggerType"));
            }

            if (condition.IsTriggerTimingOnSpecified)
            {
                IsTimingOn = condition.IsTriggerTimingOn;
                // IsTimingOn is an auto-property, so its notification is raised by hand.
                RaisePropertyChanged(() => IsTimingOn);
            }

            double maxTime = condition.MeasurementTime;
            if(!IsValid) {
                maxTime = condition.TriggerDelayTime;
            }
            // The delay is bounded by the measurement time before the file's delay is checked
            // against it.
            UpdateDelayTimeRange(maxTime);
            
            // A rejected delay is added to the list instead of being shown as an error message.
            UpdateDelayTimeFromInputData(condition.TriggerDelayTime.ToString(), ref outOfRangeList);

            ChannelSettingViewModel channel = targetList.Find(c => c.ChannelNo == condition.TriggerTarget); 
            // An unknown channel number is reported and the previous Target kept; the threshold
            // below then applies to that Target.
            if (channel == null)
            {
                outOfRangeList.Add(ZalroRo.Application.Xml.LanguageXmlSettings.getValue("oscTriggerTarget"));
            }
            else
            {
                Target = channel;
            }

            // File channels are numbered one above the view-model Id, so Id 0 matches No 1.
            Channel oscChaData = oscData.Channels.Find(c => c.No == Target.Id + 1);
            var thoCondition = condition.TriggerTreshold.ToString();
            // Checking the threshold and reporting it out of range are left to the target's
            // measuring target, which gets the file's channel data and measurement result.
            Target.ActualMeasuringTarget.UpdateTriggerThresholdFromInputData(oscChaData, result, thoCondition, ref outOfRangeList);
        }

        /// <summary>
        /// チャンネルリスト作成
        /// </summary>
        /// <param name="trgChannels">トリガーチャンネル</param>
        /// <param name="channelList">チャンネルリスト</param>
        private void CreateTargetlList(TargetChannels trgChannels, List<ChannelSettingViewModel> channelList)
        {
            // Each configured channel number is looked up in channelList by Id and appended to
            // TargetList in configuration order. The InitNo entry becomes Target through the
            // setter, so its threshold is reset to its device value.
            foreach (var channel in trgChannels.ValueList)
            {
                ChannelSettingViewModel newChannel = channelList.Find(c => c.Id == channel.No);
                TargetList.Add(newChannel);

                if (channel.No == trgChannels.InitNo)
                {
                    this.Target = newChannel;
                }
            }
        }

        /// <summary>
        /// 遅延時間最大値取得
        /// </summary>
        /// <returns>測定時間の中で最大のもの[秒]</returns>
        private int GetMaxDelayTime()
        {
            // Rounds the measurement time currently selected in SettingVm, so 7.2 gives 7;
            // SettingVm must be set.
            return (int)Math.Round(this.SettingVm.Measurement.MeasurementTime.Value);
        }

        /// <summary>
        /// プロパティの遅延時間を入力ファイルから更新する
        /// </summary>
        /// <param name="delayTime">トリガー遅延時間</param>
        /// <param name="outOfRangeList">範囲外判定リスト</param>
        private void UpdateDelayTimeFromInputData(string delayTime, ref List<string> outOfRangeList)
        {
            // DeviceValue.Update is called directly instead of the DelayTime setter, so no message
            // box appears, and the notification is raised only on success.
            if (delayTime_.Update(delayTime) != InputValueResults.Valid)
            {
                outOfRangeList.Add(ZalroRo.Application.Xml.LanguageXmlSettings.getValue("oscTriggerDelayTime"));
                return;
            }
            RaisePropertyChanged(() => DelayTime);
        }

        /// <summary>
        /// 遅延時間範囲が変化したときの処理
        /// </summary>
        /// <param name="result">入力値判定結果</param>
        private void DelayTimeChanged(InputValueResults result)
        {
            // Without SettingVm there is nowhere to show a message, so rejections stay silent.
            if (this.SettingVm == null)
            {
                return;
            }
            if (result == InputValueResults.Valid)
            {
                return;
            }

            string messageID = string.Empty;
            object[] args = new object[0];
            // Range errors pass the display maximum and minimum as message arguments; every other
            // rejection uses the not-an-integer message.
            if (result == InputValueResults.MaxOver || result == InputValueResults.MinOver)
            {
                messageID = "commonOverIntegerScopeMessage_Limit";
                args = new object[] { delayTime_.DisplayMaxValue, delayTime_.DisplayMinValue };
            }
            else
            {
                messageID = "commonNotIntegerMessage";
            }
            
            this.SettingVm.ShowErrorMessage(messageID, args);
        }
    }
}
