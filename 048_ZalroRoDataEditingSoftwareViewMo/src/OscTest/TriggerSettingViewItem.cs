/*
 * Holds editable trigger settings: validity, trigger type, timing flag, a bounded delay time and a
 * target channel picked from a list of channel view models. OnInitialize builds the delay and the
 * target list from a Trigger, so InitDelayTime and ChannelList must be set beforehand. The
 * threshold lives on the target channel's ActualMeasuringTarget, so selecting, copying or loading
 * a target writes into that shared channel object. The OscTestData loader adds each rejected field
 * to a caller's list instead of showing a message.
 */
#region Using

using System;
using System.Collections.Generic;
using ZalroRo.Application.Xml;
using ZalroRo.Common.Mvvm.ViewModel;
using ZalroRo.Common.Xml;
using ZalroRo.DataEditingSoftware.WindowSettings.OscTest;
using ZalroRo.Service.IOData.OscTest;
using MeasurementCondition = ZalroRo.Service.IOData.OscTest.MeasurementCondition;

#endregion //Using

namespace ZalroRo.DataEditingSoftware.ViewModels.OscTest
{
    public class TriggerSettingViewItem : ViewModel
    {
        #region column

        #region Private

        private bool isValid_;

        private DeviceValue delayTime_ = new DeviceValue(0, 1, 0, 0);

        private List<ChannelSettingViewModel> targetList_ = new List<ChannelSettingViewModel>();

        private ChannelSettingViewModel target_;

        private TriggerTypes triggerType_ = TriggerTypes.Continuous;

        #endregion
        #region Public Properties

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

        public string DelayTime
        {
            get
            {
                return this.delayTime_.DisplayText;
            }
            set
            {
                // Update checks the text and returns an InputValueResults. The change is raised
                // whatever the result, and DelayTimeChanged turns a failure into an error message.
                var result = delayTime_.Update(value);
                RaisePropertyChanged(() => DelayTime);
                DelayTimeChanged(result);
            }
        }

        public double DelayTimeValue
        {
            get
            {
                return this.delayTime_.DisplayValue;
            }
        }

        /// <summary>
        /// Setting this bypasses Update and DelayTimeChanged and raises no change notification.
        /// </summary>
        public int DelayTimeDeviceValue
        {
            get
            {
                return this.delayTime_.Value;
            }
            set
            {
                this.delayTime_.Value = value;
            }
        }

        public bool IsTimingOn { get; set; }

        public bool IsContinuous
        {
            get
            {
                return (TriggerType == TriggerTypes.Continuous);
            }
        }

        public bool IsValidContinuous
        {
            get
            {
                return IsValid && IsContinuous;
            }
        }

        public ChannelSettingViewModel Target
        {
            get
            {
                return this.target_;
            }
            set
            {
                this.target_ = value;
                RaisePropertyChanged(() => Target);
                RaisePropertyChanged(() => Target.ActualMeasuringTarget.HasUnit);
                // Selecting a target resets its threshold to the channel's current DeviceValue. A
                // caller that carries a threshold over, as Copy does, must write it after this
                // assignment.
                Target.ActualMeasuringTarget.TriggerThresoldDeviceValue = Target.ActualMeasuringTarget.DeviceValue;
            }
        }

        /// <summary>
        /// Copy and CopyFrom match the target by its position in this list, so lists used together
        /// must keep the same channel order.
        /// </summary>
        public List<ChannelSettingViewModel> TargetList { get { return this.targetList_; } set { this.targetList_ = value; } }

        public TriggerTypes TriggerType
        {
            get
            {
                return this.triggerType_;
            }
            set
            {
                triggerType_ = value;
                RaisePropertyChanged(() => TriggerType);
                RaisePropertyChanged(() => IsContinuous);
            }
        }

        public List<ChannelSettingViewModel> ChannelList { get; set; }

        /// <summary>
        /// Bound used by OnInitialize, which gives the range -InitDelayTime to InitDelayTime; set
        /// it before initializing.
        /// </summary>
        public int InitDelayTime {get;set;}

        /// <summary>
        /// May be null; delay input errors are then not shown.
        /// </summary>
        public OscilloscopeSettingViewModel SettingVm { get; set; }
        #endregion //Public Properties
        #endregion //column

        #region Constructor

        public TriggerSettingViewItem()
        {
        }

        /// <summary>
        /// Initialize
        /// </summary>
        protected override void OnInitialize(object parameter)
        {
            var trigger = (Trigger)parameter;
            IsValid = trigger.IsValid;
            IsTimingOn = trigger.IsOn;

            // Math.Round rounds midpoints to even, so a delay of 2.5 becomes 2 and 3.5 becomes 4.
            var initDelayTime = (int)Math.Round(trigger.DelayTime);
            var maxDelayTime = InitDelayTime;
            delayTime_ = new DeviceValue(initDelayTime, 1, -maxDelayTime, maxDelayTime);
            CreateTargetlList(trigger.TargetChannelList, ChannelList);
        }
        #endregion //Constructor

        /// <summary>
        /// Determines whether the specified object is equal to the current object.
        /// </summary>
        public override bool Equals(object obj)
        {
            var dest = obj as TriggerSettingViewItem;

            if (dest == null)
            {
                return false;
            }

            // Equality covers the delay, timing flag, validity, whether the type is continuous,
            // and the target; TargetList and SettingVm are not compared.
            return dest.delayTime_.Equals(delayTime_) &&
                dest.IsTimingOn == IsTimingOn &&
                dest.IsValid == IsValid &&
                dest.IsContinuous ==IsContinuous &&
                dest.Target.Equals(Target);
        }

        /// <summary>
        /// Serves as a hash function for a particular type.
        /// </summary>
        /// <returns>
        /// A hash code for the current <see cref="T:System.Object"/>.
        /// </returns>
        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        /// <summary>
        /// 遅延時間の表示値の範囲を計測時間に合わせて更新する。
        /// </summary>
        /// <param name="measurementTime">計測時間</param>
        public void UpdateDelayTimeRange(double measurementTime)
        {
            // A negative measurement time leaves the current range untouched.
            if (measurementTime < 0)
            {
                return;
            }

            // Rounds the time to a whole number and makes the range symmetric; 10.6 gives -11 to
            // 11.
            var time = (int)Math.Round(measurementTime);
            delayTime_.MinValue = -time;
            delayTime_.MaxValue = time;
            RaisePropertyChanged(() => DelayTime);
        }

        public TriggerSettingViewItem Copy(List<ChannelSettingViewModel> targetList)
        {
            var copy = new TriggerSettingViewItem()
            {
                IsValid = IsValid,
                TriggerType = TriggerType,
                IsTimingOn = IsTimingOn,
                delayTime_ = delayTime_.Copy(),
                TargetList = targetList
            };
            // Takes the channel at the current target's position in the new list. If Target is
            // missing from TargetList, the index is -1 and the indexer throws
            // ArgumentOutOfRangeException.
            var targetIndex = TargetList.FindIndex(c => c == Target);
            copy.Target = targetList[targetIndex];
            // Runs after the Target setter has reset the threshold, so the source threshold wins;
            // it is written onto the channel object in the new list.
            copy.Target.ActualMeasuringTarget.TriggerThresoldDeviceValue =
                Target.ActualMeasuringTarget.TriggerThresoldDeviceValue;
            copy.SettingVm = SettingVm;
            return copy;
        }

        public void CopyFrom(TriggerSettingViewItem trigger)
        {
            // The backing fields are assigned directly, so no notification fires for validity or
            // trigger type.
            isValid_ = trigger.IsValid;
            triggerType_ = trigger.TriggerType;
            IsTimingOn = trigger.IsTimingOn;
            // The delay value object is copied from the source, so later edits affect only this
            // item.
            delayTime_ = trigger.delayTime_.Copy();

            var targetCh = trigger.Target;
            var targetIndex = trigger.TargetList.FindIndex(c => c == targetCh);
            // Assigning target_ skips the Target setter, so the threshold is not reset and no
            // Target notification fires; only the copied threshold below applies.
            target_ = targetList_[targetIndex];
            target_.ActualMeasuringTarget.TriggerThresoldDeviceValue = targetCh.ActualMeasuringTarget.TriggerThresoldDeviceValue;
        }

        #region Update From Input Data

        /// <summary>
        /// 更新
        /// </summary>
        public void UpdateFromInputData(MeasurementCondition condition, List<ChannelSettingViewModel> targetList)
        {
            IsValid = condition.IsValidTrigger;
            TriggerType = (TriggerTypes)condition.TriggerType;
            if (condition.IsTriggerTimingOnSpecified)
            {
                IsTimingOn = condition.IsTriggerTimingOn;
            }

            // The range is set before the delay, so the delay is checked against bounds from this
            // condition's measurement time; a rejected value may show a message through SettingVm.
            UpdateDelayTimeRange(condition.MeasurementTime);
            DelayTime = condition.TriggerDelayTime.ToString();

            // Channels are matched on ChannelNo; if none matches, the target and its threshold
            // stay as they were.
            var channel = targetList.Find(c => c.ChannelNo == condition.TriggerTarget);
            if (channel != null)
            {
                Target = channel;
                Target.ActualMeasuringTarget.TriggerThreshold = condition.TriggerTreshold.ToString();
            }
        }

        /// <summary>
        /// 更新
        /// </summary>
        public void UpdateFromInputData(OscTestData oscData, List<ChannelSettingViewModel> targetList, ref List<string> outOfRangeList)
        {
            var measurementResult = oscData.MeasurementResult;
            var condition = oscData.Condition;
            // A missing condition reports all four trigger fields by their localized captions and
            // leaves this item unchanged.
            if (condition == null)
            {
                outOfRangeList.Add(LanguageXmlSettings.getValue("oscTriggerEffective"));
                outOfRangeList.Add(LanguageXmlSettings.getValue("oscTriggerTarget"));
                outOfRangeList.Add(LanguageXmlSettings.getValue("oscTriggerDelayTime"));
                outOfRangeList.Add(LanguageXmlSettings.getValue("oscTriggerThreshold"));
                return;
            }
            IsValid = condition.IsValidTrigger;
            // A disabled trigger stops here and keeps the previous type, timing, delay and target.
            if (IsValid == false)
            {
                return;
            }
            // An undefined type number is reported and the current TriggerType is kept.
            if(Enum.IsDefined(typeof(TriggerTypes),(int)condition.TriggerType))
            {
                TriggerType = (TriggerTypes)condition.TriggerType;
            }
            else
            {
                outOfRangeList.Add(LanguageXmlSettings.getValue("oscTriggerType"));
            }
            if (condition.IsTriggerTimingOnSpecified)
            {
                IsTimingOn = condition.IsTriggerTimingOn;
                // IsTimingOn is an auto-property, so its change is raised here explicitly.
                RaisePropertyChanged(() => IsTimingOn);
            }
            var time = condition.MeasurementTime;
            if (IsValid == false)
            {
                time = condition.TriggerDelayTime;
            }
            UpdateDelayTimeRange(time);
            // Goes through UpdateDelayTimeFromInputData rather than the DelayTime setter, so a
            // rejected delay is listed instead of shown as a message.
            UpdateDelayTimeFromInputData(condition.TriggerDelayTime.ToString(), ref outOfRangeList);
            var channel = targetList.Find(c => c.ChannelNo == condition.TriggerTarget);
            if (channel == null)
            {
                outOfRangeList.Add(LanguageXmlSettings.getValue("oscTriggerTarget"));
                return;
            }
            else
            {
                Target = channel;
            }

            // Data channels are matched on No equal to the selected channel's Id plus one; Id 2
            // matches No 3.
            var trgetCh = oscData.Channels.Find(c => c.No == (channel.Id + 1));
            string threshold = condition.TriggerTreshold.ToString();
            // The threshold check and any out-of-range entry are left to the target's
            // ActualMeasuringTarget.
            this.Target.ActualMeasuringTarget.UpdateTriggerThresholdFromInputData(trgetCh,measurementResult,threshold,ref outOfRangeList);
        }
        #endregion //Update From Input Data

        private void CreateTargetlList(TargetChannels trgChannels, List<ChannelSettingViewModel> channelList)
        {

            foreach (var channel in trgChannels.ValueList)
            {
                // Trigger channels are linked to view models by Id equal to the channel's No. The
                // initial target goes through the Target setter, which resets its threshold.
                var addCh = channelList.Find(c => c.Id == channel.No);
                TargetList.Add(addCh);
                if (channel.No == trgChannels.InitNo)
                {
                    Target = addCh;
                }
            }
        }
        #region Private
        private int GetMaxDelayTime()
        {
            // Rounds midpoints to even, so a measurement time of 2.5 gives 2.
            return (int)Math.Round(SettingVm.Measurement.MeasurementTime.Value);
        }

        private void UpdateDelayTimeFromInputData(string delayTime, ref List<string> outOfRangeList)
        {
            // A failure is only listed; the delay display is refreshed only on success.
            var result = delayTime_.Update(delayTime);
            if (result != InputValueResults.OK)
            {
                outOfRangeList.Add(LanguageXmlSettings.getValue("oscTriggerDelayTime"));
                return;
            }
            RaisePropertyChanged(() => DelayTime);
        }

        private void DelayTimeChanged(InputValueResults result)
        {
            // With no SettingVm there is nowhere to show a message, so the input error is dropped.
            if (SettingVm == null)
            {
                return;
            }
            if (result == InputValueResults.OK)
            {
                return;
            }
            string key = string.Empty;
            object[] args = new object[0];
            // Range errors pass the display maximum and then the minimum as message arguments. Any
            // other non-OK result shows the integer message with no arguments.
            if (result == InputValueResults.MaxOver || result == InputValueResults.MinOver)
            {
                key = "commonOverIntegerScopeMessage_Limit";
                args = new object[] { delayTime_.DisplayMaxValue, delayTime_.DisplayMinValue };
            }
            else
            {
                key = "commonNotIntegerMessage";
            }
            SettingVm.ShowErrorMessage(key, args);
        }
        #endregion //Private
    }
}
