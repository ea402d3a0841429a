/*
 * Backs the settings of one oscilloscope channel: which measuring target it shows, its scale and
 * offset, whether it is valid, and the I/O‑expansion mode with its eight CH4 input/output
 * sub‑channels. OnInitialize builds the target lists from a window‑settings channel definition.
 * The parent OscilloscopeSettingViewModel (SettingVM) supplies shared limits and units and the
 * trigger. Data leaves through ToOutputData and comes back through the UpdateFromInputData
 * overloads. Copy and CopyFrom move state between an edited copy and the live instance. Several
 * setters have side effects such as recomputing limits, invalidating the trigger or showing
 * message boxes, so the order of assignments matters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Microsoft.Practices.Prism;
using ZalroRo.Application.Xml;
using ZalroRo.Common.Utility;
using ZalroRo.DataEditingSoftware.WindowSettings.Oscilloscope;
using ZalroRo.SystemCommon;
using ChannelInput = ZalroRo.DataEditingSoftware.WindowSettings.Oscilloscope.Channel;
using Channel = ZalroRo.Service.IOData.Oscilloscope.Channel;
using ZalroRoException = ZalroRo.SystemCommon.ZalroRoException;

namespace ZalroRo.DataEditingSoftware.ViewModels.Oscilloscope
{
    public class ChannelSettingViewModel : ViewModelBase
    {
        /// <summary>
        /// Event id passed to Logger.Error when no measuring target matches a loaded channel.
        /// </summary>
        private const int LOG_EVENT_ID = 132;
        #region Property

        public int Id { get; set; }

        public string ChannelNo { get; set; }

        bool isValid_ = true;
        public bool IsValid
        {
            get { return isValid_; }
            set
            {
                isValid_ = value;
                this.RaisePropertyChanged(() => IsValid);
            }
        }

        /// <summary>
        /// Holds only the targets whose definitions were valid. Index positions are matched one to
        /// one by CopyMeasuringTargetListFrom.
        /// </summary>
        List<MeasuringTargetViewItem> measuringTargetList_ = new List<MeasuringTargetViewItem>();
        /// <summary>
        /// Always eight entries after initialization: INPUT CH1–4 followed by OUTPUT CH1–4.
        /// </summary>
        List<MeasuringTargetViewItem> CH4measuringTargetList_ = new List<MeasuringTargetViewItem>();
        public List<MeasuringTargetViewItem> MeasuringTargetList
        {
            get { return measuringTargetList_; }
            // Raises no change notification, unlike CH4MeasuringTargetList.
            set { measuringTargetList_ = value; }
        }
        public List<MeasuringTargetViewItem> CH4MeasuringTargetList
        {
            get { return CH4measuringTargetList_; }
            set
            {
                CH4measuringTargetList_ = value;
                this.RaisePropertyChanged(() => CH4MeasuringTargetList);
            }
        }

        MeasuringTargetViewItem measuringTarget_;
        MeasuringTargetViewItem CH4measuringTarget_;
        /// <summary>
        /// Setting this runs ChangeMeasuringTarget, which may recompute SettingVM limits and units
        /// and may invalidate the trigger. Use ReflectToMeasuringTarget to change the selection
        /// without those effects.
        /// </summary>
        public MeasuringTargetViewItem MeasuringTarget
        {
            get { return measuringTarget_; }
            set
            {
                measuringTarget_ = value;
                this.RaisePropertyChanged(() => MeasuringTarget);
                ChangeMeasuringTarget();
            }
        }
        public MeasuringTargetViewItem CH4MeasuringTarget
        {
            get { return CH4measuringTarget_; }
            set
            {
                CH4measuringTarget_ = value;
                this.RaisePropertyChanged(() => CH4MeasuringTarget);
                ChangeMeasuringTarget();
            }
        }

        /// <summary>
        /// The inner target the chosen list entry resolves to, or null when nothing is selected.
        /// Scale use, access type and output all work from this value.
        /// </summary>
        public MeasuringTargetViewItem ActualMeasuringTarget
        {
            get
            {
                if (MeasuringTarget != null)
                {
                    return MeasuringTarget.ActualMeasuringTarget;
                }
                return null;
            }
        }
        MeasuringTargetViewItem channelInputTarget_;
        public MeasuringTargetViewItem ChannelInputTarget
        {
            get { return channelInputTarget_; }
            set
            {
                channelInputTarget_ = value;
                this.RaisePropertyChanged(() => ChannelInputTarget);
            }
        }

        MeasuringTargetViewItem channelOutputTarget_;
        public MeasuringTargetViewItem ChannelOutputTarget
        {
            get { return channelOutputTarget_; }
            set
            {
                channelOutputTarget_ = value;
                this.RaisePropertyChanged(() => ChannelOutputTarget);
            }
        }

        int selectedIndex_;
        /// <summary>
        /// One selection per sub‑channel (eight slots). selectedIndex chooses which slot is tracked
        /// in preindexchvalue.
        /// </summary>
        int[] selectedIndexCh_ = new int[8];

        /// <summary>
        /// Besides storing the index, both the getter and the setter sync preindexchvalue with the
        /// chosen slot whenever CH4 I/O and expansion are on. While they are on, the index must be
        /// below 8 or the array read throws.
        /// </summary>
        public int selectedIndex
        {
            get
            {
                selectedindexChange();
                return selectedIndex_;
            }
            set { selectedIndex_ = value;
                   selectedindexChange(); 
                this.RaisePropertyChanged(() => selectedIndex); 
            }
        }
        /// <summary>
        /// Last slot value seen for the current selectedIndex. It is shared by both sync methods,
        /// so whichever runs first absorbs a change.
        /// </summary>
        int preindexchvalue = 0;
        private void selectedindexChange()
        {
            // Only records the new slot value and never warns. If selectedIndex is read before
            // selectedIndexCh, the warning in selectedindexChChange no longer fires for that
            // change.
            if (CH4IOEnable && IsIOExpansion && selectedIndex_ >= 0 && preindexchvalue != selectedIndexCh_[selectedIndex_])
            {
                preindexchvalue = selectedIndexCh_[selectedIndex_];
            }
        }

        /// <summary>
        /// Reading this property runs selectedindexChChange, so even a binding read can show the
        /// trigger warning. Writers change the returned array in place.
        /// </summary>
        public int[] selectedIndexCh 
        { 
                get
            {
                selectedindexChChange();
                return selectedIndexCh_;
            } 
        }
        /// <summary>
        /// When set, a changed sub‑channel selection invalidates a valid trigger and warns the
        /// user.
        /// </summary>
        public bool indexChangeCheckflag { get; set; }

        private void selectedindexChChange()
        {
            // Example: slot 3 goes from 0 to 2 while preindexchvalue is 0. The value is recorded
            // as 2, and if the flag is set and the trigger is valid, a warning is shown and the
            // trigger is invalidated.
            if (CH4IOEnable && IsIOExpansion && selectedIndex_ >= 0 && preindexchvalue != selectedIndexCh_[selectedIndex])
            {
                preindexchvalue = selectedIndexCh_[selectedIndex];
                if (indexChangeCheckflag)
                {
                    TriggerSettingViewItem trigger = SettingVM.Trigger;
                    if (trigger.IsValid == true)
                    {
                        MessageBox.Show(LanguageXmlSettings.getValue("oscTriggerValidWarning"), VPH_COMMON_DIALOGTITLE, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                        trigger.IsValid = false;
                    }
                }
            }
        }

        public ChannelScaleViewItem Scale { get; set; }

        public ChannelScaleViewItem Offset { get; set; }

        /// <summary>
        /// True when no target is selected or the target is not a Signal type; signal (bit)
        /// channels have no scale.
        /// </summary>
        public bool UsesScale
        {
            get
            {
                if (ActualMeasuringTarget == null || ActualMeasuringTarget.MeasurementType != MeasurementTypes.Signal)
                {
                    return true;
                }
                return false;
            }
        }

        public OscilloscopeSettingViewModel SettingVM { get; set; }

        public bool IsFileOpen
        {
            get;
            set;
        }

        bool ch4IOEnable_=false;
        /// <summary>
        /// Opening a file forces this to false whatever value is assigned, so IsFileOpen must be
        /// set before any code that enables expansion.
        /// </summary>
        public bool CH4IOEnable
        {
            get
            {
                return ch4IOEnable_;
            }
            set
            {
                if (IsFileOpen)
                {
                    value = false;
                }
                ch4IOEnable_ = value;
                this.RaisePropertyChanged(() => CH4IOEnable);
            }
        }

        bool isIOExpansion_;
        /// <summary>
        /// Turning expansion on also turns on CH4 I/O (unless a file is open) and shows the
        /// expansion area. If resolution choices exist and index 0 is selected, the setter calls
        /// itself with false, which hides the area and resets the height, and then shows an error.
        /// Nothing outside the backing fields changes while SettingVM is null.
        /// </summary>
        public bool IsIOExpansion
        {
            get
            {
                return isIOExpansion_;

            }
            set
            {

                isIOExpansion_ = value;
                CH4IOEnable = value;
                this.RaisePropertyChanged(() => IsIOExpansion);
                if (SettingVM != null)
                {
                    if (value)
                    {
                        SettingVM.IOextVisibility = Visibility.Visible;

                        if (SettingVM.Measurement.DataResolutionList.Count>0)
                        {
                            if (SettingVM.Measurement.DataResolutionIndex == 0)
                            {
                                // The recursive call takes the else branch below, undoing the
                                // visibility change made just above.
                                IsIOExpansion = false;
                                MessageBox.Show(LanguageXmlSettings.getValue("oscSettingExpansionFail"), VPH_COMMON_DIALOGTITLE, MessageBoxButton.OK, MessageBoxImage.Error);
                            }
                            else
                            {
                                // Zero height while expansion is on; the else branch restores NaN,
                                // the WPF value for automatic size.
                                DefaultTargetHeight = 0;
                                
                            }
                        }
                        else
                        {
                            DefaultTargetHeight = 0;
                        }
                    }
                    else
                    {
                        DefaultTargetHeight = double.NaN;
                        SettingVM.IOextVisibility = Visibility.Hidden;
                    }
                }
            }
        }

        double defaultTargetHeight_ = Double.NaN;
        public double DefaultTargetHeight
        {
            get { return defaultTargetHeight_; }
            set
            {
                defaultTargetHeight_ = value;
                this.RaisePropertyChanged(() => DefaultTargetHeight);
            }
        }

        UnitProvider unitProvider_;
        /// <summary>
        /// The getter prefers the parent's provider, so the stored field only matters for a channel
        /// with no SettingVM. The setter refreshes every target's unit after storing.
        /// </summary>
        public UnitProvider UnitProvider
        {
            get
            {
                if (SettingVM != null)
                {
                    return SettingVM.UnitProvider;
                }
                return unitProvider_;
            }
            set
            {
                unitProvider_ = value;
                foreach (MeasuringTargetViewItem item in MeasuringTargetList)
                {
                    item.UpdateUnit();
                }
            }
        }

        int maxSpeed_ = -1;
        /// <summary>
        /// Same rule as UnitProvider: the parent's value wins when SettingVM is set. -1 is the
        /// value before any assignment.
        /// </summary>
        public int MaxSpeed
        {
            get
            {
                if (SettingVM != null)
                {
                    return SettingVM.MaxSpeed;
                }
                return maxSpeed_;
            }
            set { maxSpeed_ = value; }
        }

        float ratedTorque_ = -1;
        public float RatedTorque
        {
            get
            {
                if (SettingVM != null)
                {
                    return SettingVM.RatedTorque;
                }
                return ratedTorque_;
            }
            set { ratedTorque_ = value; }
        }

        int MaxCurrent_ = -1;
        public int MaxCurrent
        {
            get
            {
                if (SettingVM != null)
                {
                    return SettingVM.MaxCurrent;
                }
                return MaxCurrent_;
            }
            set { MaxCurrent_ = value; }
        }

        public int InitTriggerThreshold { get; set; }

        /// <summary>
        /// True only when the parent's trigger exists, is valid and points at this very instance.
        /// </summary>
        public bool IsTriggerTarget
        {
            get
            {
                if (SettingVM == null)
                {
                    return false;
                }
                TriggerSettingViewItem trigger = SettingVM.Trigger;
                if (trigger == null || !trigger.IsValid)
                {
                    return false;
                }

                return (trigger.Target == this);
            }
        }

        ViewItemColor lineColor_;
        public ViewItemColor LineColor
        {
            get
            {
                return lineColor_;
            }
            set
            {
                lineColor_ = value;
                this.RaisePropertyChanged(() => LineColor);
            }
        }
        #endregion

        #region Constructor

        public ChannelSettingViewModel()
        {
        }

        /// <summary>
        /// The parameter must be a window‑settings Channel. Scale and Offset take their choices
        /// from its graph, and the target lists are built before the identity fields are copied.
        /// </summary>
        protected override void OnInitialize(object parameter)
        {
            ChannelInput channel = (ChannelInput)parameter;
            Graph graph = channel.Graph;
            Scale = new ChannelScaleViewItem(channel.Caption, graph.ScaleList);
            Offset = new ChannelScaleViewItem(channel.Caption, graph.OffsetList);

            CreateMeasuringTargetList(channel.MeasuringTargetList);

            ChannelNo = channel.Caption;
            Id = channel.No;
            IsValid = channel.IsValid;
        }

        /// <summary>
        /// Compares ChannelNo, Id, the resolved target and the expansion flag; scale, offset and
        /// validity are ignored.
        /// </summary>
        public override bool Equals(object obj)
        {
            ChannelSettingViewModel channel = obj as ChannelSettingViewModel;
            if (channel == null)
            {
                return false;
            }

            // ActualMeasuringTarget of either channel may be null; two null targets count as equal.
            return (channel.ChannelNo == ChannelNo
                && channel.Id == Id
                && object.Equals(channel.ActualMeasuringTarget, ActualMeasuringTarget)
                && channel.IsIOExpansion == IsIOExpansion
                );
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        #endregion

        #region Methods

        /// <summary>
        /// The result's SettingVM is the given view model, and IsFileOpen is taken from it. Both
        /// are set before IsIOExpansion, so the expansion setter sees the right parent and file
        /// state. MaxSpeed and RatedTorque are stored in fields that the copy's getters hide while
        /// its SettingVM is set. selectedIndex is assigned while the copy's slot array is still all
        /// zero, before the slots are copied. Targets are copied last so the CH4 selection can use
        /// the copied selectedIndex.
        /// </summary>
        public ChannelSettingViewModel Copy(OscilloscopeSettingViewModel settingVM)
        {
            ChannelSettingViewModel channel = new ChannelSettingViewModel();
            channel.IsValid = IsValid;
            channel.Id = Id;
            channel.ChannelNo = ChannelNo;
            channel.Scale = Scale;
            channel.Offset = Offset;
            channel.UnitProvider = UnitProvider;
            channel.SettingVM = settingVM;
            channel.MaxSpeed = MaxSpeed;
            channel.RatedTorque = RatedTorque;
            channel.IsFileOpen = settingVM.IsFileOpen;
            channel.InitTriggerThreshold = InitTriggerThreshold;
            channel.IsIOExpansion = IsIOExpansion;
            channel.selectedIndex = selectedIndex;
            for (int i=0;i<8; i++)
            channel.selectedIndexCh[i] = selectedIndexCh[i];
            channel.ChannelInputTarget = ChannelInputTarget;
            channel.ChannelOutputTarget = ChannelOutputTarget;
            CopyMeasuringTargetTo(channel);

            return channel;
        }

        /// <summary>
        /// Writes backing fields directly, so no change notifications are raised and no limit or
        /// trigger updates run.
        /// </summary>
        public void CopyFrom(ChannelSettingViewModel channel)
        {
            this.isValid_ = channel.IsValid;
            CopyMeasuringTargetListFrom(channel);
            this.maxSpeed_ = channel.MaxSpeed;
            this.ratedTorque_ = channel.RatedTorque;
            this.unitProvider_ = channel.UnitProvider;
        }

        /// <summary>
        /// Copies the state of each target position from src. src must have at least as many
        /// targets as this channel. The selection is mapped by position, and the field is set
        /// directly, so ChangeMeasuringTarget does not run. If src has no selection in its list,
        /// the current one stays.
        /// </summary>
        public void CopyMeasuringTargetListFrom(ChannelSettingViewModel src)
        {
            List<MeasuringTargetViewItem> src_meast = src.MeasuringTargetList;

            for (int i = 0; i < measuringTargetList_.Count; i++)
            {
                measuringTargetList_[i].CopyFrom(src_meast[i]);
            }

            int index = src_meast.FindIndex(delegate(MeasuringTargetViewItem t)
            {
                return t == src.MeasuringTarget;
            });
            if (0 <= index && index < src_meast.Count)
            {
                this.measuringTarget_ = measuringTargetList_[index];
            }
        }

        /// <summary>
        /// A target must be selected. Channel numbers are shifted by one on output, so Id 0 is
        /// written as No 1. The caption takes the form "&lt;ChannelNo&gt;:&lt;target caption&gt;".
        /// </summary>
        public Channel ToOutputData()
        {
            Channel channel = new Channel();

            MeasuringTargetViewItem measuringTarget = ActualMeasuringTarget;

            channel.Caption = string.Format("{0}:{1}", ChannelNo, measuringTarget.Caption);
            measuringTarget.ToOutputData(channel);
            // Precedence is Word, then Bit, then Long, then Normal; see ConvertToAccessType.
            channel.AccessType = this.ConvertToAccessType();
            channel.IsValid = IsValid;
            channel.No = Id + 1;
            channel.Offset = Offset.Scale.Value;
            channel.OffsetIndex = Offset.ScaleIndex;

            channel.Scale = Scale.Scale.Value;
            channel.ScaleIndex = Scale.ScaleIndex;

            return channel;
        }

        /// <summary>
        /// Used when one matching target is required. A miss is logged and raised as an open‑file
        /// error. Setting MeasuringTarget through the property runs ChangeMeasuringTarget, which
        /// skips parent updates while a file is open.
        /// </summary>
        public void UpdateFromInputData(Channel channel)
        {
            MeasuringTargetViewItem item = FindMeasuringTarget(channel);
            if (item == null)
            {
                Logger.Error(LOG_EVENT_ID, "ChannelSettingViewModel/FindMeasuringTarget is null");
                throw new ZalroRoException("commonOpenFileError");
            }
            item.UpdateFromInputData(channel);

            this.MeasuringTarget = item;
            this.IsValid = channel.IsValid;
            Scale.UpdateFromInputData(channel.Scale);
            Offset.UpdateFromInputData(channel.Offset);
        }

        /// <summary>
        /// Instead of throwing, problems are added to outOfRangeList with the channel as a prefix.
        /// A null channel or condition adds just ChannelNo; an unmatched target adds
        /// "&lt;ChannelNo&gt;/&lt;display item label&gt;". Each problem reported by the target
        /// becomes, for example, "CH2/&lt;item&gt;". The selection is made through
        /// ReflectToMeasuringTarget, so no limit or trigger updates run.
        /// </summary>
        public void UpdateFromInputData(Service.IOData.Oscilloscope.MeasurementResult condition, Channel channel, ref List<string> outOfRangeList)
        {
            if (channel == null || condition == null)
            {
                outOfRangeList.Add(ChannelNo);
                return;
            }
            MeasuringTargetViewItem item = FindMeasuringTarget(channel);
            if (item == null)
            {
                string measuringTargetLabel = LanguageXmlSettings.getValue("oscDisplayItem");
                string error = string.Format("{0}/{1}", ChannelNo, measuringTargetLabel);
                outOfRangeList.Add(error);
                return;
            }
            List<string> outOfRange = new List<string>();
            item.UpdateFromInputData(condition, channel, ref outOfRange);
            this.ReflectToMeasuringTarget(item);
            this.IsValid = channel.IsValid;

            foreach (string str in outOfRange)
            {
                string outString = string.Format("{0}/{1}", ChannelNo, str);
                outOfRangeList.Add(outString);
            }
        }
        /// <summary>
        /// indexs must have at least eight entries. Each write goes through the selectedIndexCh
        /// getter, which can show the trigger warning when a slot change is detected.
        /// </summary>
        public void UpdateIOFromInputData(int index, int[] indexs)
        {
            selectedIndex = index;
            for (int i = 0; i < 8; i++)
                selectedIndexCh[i] = indexs[i];
            this.RaisePropertyChanged(() => selectedIndexCh);
        }

        /// <summary>
        /// 設定の反映
        /// </summary>
        public void ChangeMeasuringTarget()
        {
            // The parent is only updated after it is initialized and while no file is being
            // opened. Limits are refreshed before the units that depend on them, and a trigger
            // aimed at this channel is invalidated because its target changed.
            if (SettingVM != null && SettingVM.IsInitialized && !SettingVM.IsFileOpen)
            {
                SettingVM.UpdateMaxSpeed();
                SettingVM.UpdateRatedTorque();
                SettingVM.UpdateMaxCurrent();

                SettingVM.UpdateUnit();
                SettingVM.ReflectUnit();

                if (IsTriggerTarget)
                {
                    SettingVM.ToTriggerInValid();
                }
                if (ActualMeasuringTarget != null)
                {
                    ActualMeasuringTarget.InitializeDisplayMaxValue();
                }
            }

            // Raised in every case, so the view refreshes even when the parent was skipped.
            this.RaisePropertyChanged(() => ActualMeasuringTarget);
            this.RaisePropertyChanged(() => ActualMeasuringTarget.HasUnit);
        }

        /// <summary>
        /// Raises notifications only; no state changes.
        /// </summary>
        public void ReflectSetting()
        {
            this.RaisePropertyChanged(() => IsValid);
            this.RaisePropertyChanged(() => ActualMeasuringTarget);
            this.RaisePropertyChanged(() => UsesScale);
        }

        public void UpdateUnit()
        {
            foreach (MeasuringTargetViewItem target in MeasuringTargetList)
            {
                target.UpdateUnit();
            }
            this.RaisePropertyChanged(() => MeasuringTargetList);
        }

        /// <summary>
        /// Units are refreshed before each check so values are compared in the current unit.
        /// </summary>
        public void CheckSpeedValue(int prevMaxSpeed, int prevUnitValue, TriggerSettingViewItem trigger)
        {
            foreach (MeasuringTargetViewItem target in MeasuringTargetList)
            {
                target.UpdateUnit();
                target.CheckSpeedValue(prevMaxSpeed, prevUnitValue, trigger);
            }
        }

        public void CheckMaxCurrent(int prevMaxCurrent, TriggerSettingViewItem trigger)
        {
            foreach (MeasuringTargetViewItem target in MeasuringTargetList)
            {
                target.UpdateUnit();
                target.CheckMaxCurrentValue(prevMaxCurrent, trigger);
            }
        }

        public void CheckTorqueValue(bool isSameRatedTorque, TriggerSettingViewItem trigger)
        {
            foreach (MeasuringTargetViewItem target in MeasuringTargetList)
            {
                target.UpdateUnit();
                target.CheckTorqueValue(isSameRatedTorque, trigger);
            }
        }
        #endregion

        #region private

        /// <summary>
        /// Only valid definitions enter MeasuringTargetList, and the one whose No equals InitNo
        /// becomes the selection. The CH4 list is always built from the first definition, whether
        /// or not it is valid, so ValueList must not be empty. OUTPUT CH1 (position 4) becomes the
        /// default CH4 selection.
        /// </summary>
        private void CreateMeasuringTargetList(ZalroRo.DataEditingSoftware.WindowSettings.Oscilloscope.MeasuringTargets measuringTargets)
        {
            foreach (ZalroRo.DataEditingSoftware.WindowSettings.Oscilloscope.MeasuringTarget item in measuringTargets.ValueList)
            {
                if (item.IsValid)
                {
                    MeasuringTargetViewItem target = new MeasuringTargetViewItem();
                    target.ChannelVM = this;
                    target.Initialize(item);
                    this.MeasuringTargetList.Add(target);
                    if (item.No == measuringTargets.InitNo)
                    {
                        this.MeasuringTarget = target;
                    }
                }
            }
            for (int i = 1;i < 5; i++)
            {
                MeasuringTargetViewItem target = new MeasuringTargetViewItem();
                ZalroRo.DataEditingSoftware.WindowSettings.Oscilloscope.MeasuringTarget item = measuringTargets.ValueList[0];
                target.ChannelVM = this;
                target.Initialize(item);
                target.Caption = "INPUT CH" + i.ToString();

                CH4MeasuringTargetList.Add(target);
            }
            for (int i = 1; i < 5; i++)
            {
                MeasuringTargetViewItem target = new MeasuringTargetViewItem();
                ZalroRo.DataEditingSoftware.WindowSettings.Oscilloscope.MeasuringTarget item = measuringTargets.ValueList[0];
                target.ChannelVM = this;
                target.Initialize(item);
                target.Caption = "OUTPUT CH" + i.ToString();

                CH4MeasuringTargetList.Add(target);
                if (i== 1)
                {
                    this.CH4MeasuringTarget = target;
                }
            }

            // Input and output targets are made only when there are exactly two definitions. In
            // that case ValueList needs both index 0 and 1.
            if (measuringTargets.ValueList.Count != 2)
            {
                return;
            }
            MeasuringTargetViewItem input = new MeasuringTargetViewItem();
            input.ChannelVM = this;
            input.Initialize(measuringTargets.ValueList[0]);

            MeasuringTargetViewItem output = new MeasuringTargetViewItem();
            output.ChannelVM = this;
            output.Initialize(measuringTargets.ValueList[1]);


            this.ChannelInputTarget = input;
            this.ChannelOutputTarget = output;
        }

        /// <summary>
        /// Each target is copied with vm as its owner, and its unit is checked in that owner's
        /// context. The selection is carried over by matching the source reference.
        /// </summary>
        private void CopyMeasuringTargetTo(ChannelSettingViewModel vm)
        {
            vm.MeasuringTargetList = new List<MeasuringTargetViewItem>();

            foreach (MeasuringTargetViewItem target in MeasuringTargetList)
            {
                MeasuringTargetViewItem tgt = target.Copy(vm);

                tgt.CheckInvalidUnit();

                vm.MeasuringTargetList.Add(tgt);

                if (target == MeasuringTarget)
                {
                    vm.MeasuringTarget = tgt;
                }
            }
            vm.CH4MeasuringTargetList = new List<MeasuringTargetViewItem>();

            foreach (MeasuringTargetViewItem target in CH4MeasuringTargetList)
            {
                MeasuringTargetViewItem tgt = target.Copy(vm);

                tgt.CheckInvalidUnit();
                // Testing Count before Add selects the copy at position selectedIndex; for
                // example, index 5 selects the sixth entry, OUTPUT CH2. Setting CH4MeasuringTarget
                // runs ChangeMeasuringTarget on vm.
                if (vm.selectedIndex == vm.CH4MeasuringTargetList.Count)
                {
                    vm.CH4MeasuringTarget = tgt;
                }
                vm.CH4MeasuringTargetList.Add(tgt);
            }
        }

        /// <summary>
        /// ロング（2ワード）データを選んでいるか
        /// </summary>
        public bool IsLongDataSelect
        {
            // True only when the selected target is not word‑access, not a signal, and has at
            // least one device type.
            get { return ConvertToAccessType() == "Long"; }
        }

        /// <summary>
        /// Requires a selected target.
        /// </summary>
        private string ConvertToAccessType()
        {
            if (ActualMeasuringTarget.IsWordAccess)
            {
                return "Word";
            }
            if(ActualMeasuringTarget.MeasurementType == MeasurementTypes.Signal)
            {
                return "Bit";
            }
            if(0 < ActualMeasuringTarget.DeviceTypeList.Count)
            {
                return "Long";
            }
            return "Normal";
        }

        /// <summary>
        /// Tries three matches in order. First, an entry whose Id, or any nested target's Id,
        /// equals the saved item number. Next, an entry that recognizes the channel as a
        /// word‑device monitor. Last, the first entry with device types that is not word‑access.
        /// Returns null only when all three fail.
        /// </summary>
        private MeasuringTargetViewItem FindMeasuringTarget(ZalroRo.Service.IOData.Oscilloscope.Channel channel)
        {
            int itemNo = channel.MeasuringTargetItemNo;
            MeasuringTargetViewItem item = MeasuringTargetList.Find(delegate(MeasuringTargetViewItem t)
            {
                return (t.Id == itemNo || t.TargetList.Exists(delegate(MeasuringTargetViewItem t2)
                {
                    return (t2.Id == itemNo);
                }));
            });
            if (item == null)
            {
                item = MeasuringTargetList.Find(delegate(MeasuringTargetViewItem t)
                {
                    return (t.IsWordDeviceMonitor(channel));
                });
            }
            if (item == null)
            {
                item = MeasuringTargetList.Find(delegate(MeasuringTargetViewItem t)
                {
                    return (0 < t.DeviceTypeList.Count && !t.IsWordAccess);
                });
            }
            return item;
        }

        /// <summary>
        /// Sets the selection without ChangeMeasuringTarget, then raises the notifications the view
        /// needs for the selection, the CH4 selection, expansion and the sub‑channel index.
        /// </summary>
        private void ReflectToMeasuringTarget(MeasuringTargetViewItem item)
        {
            measuringTarget_ = item;
            this.RaisePropertyChanged(() => MeasuringTarget);
            this.RaisePropertyChanged(() => ActualMeasuringTarget);
            this.RaisePropertyChanged(() => ActualMeasuringTarget.HasUnit);
            this.RaisePropertyChanged(() => CH4MeasuringTarget);

            this.RaisePropertyChanged(() => IsIOExpansion);
            this.RaisePropertyChanged(() => selectedIndex);
        }
        #endregion
    }
}
