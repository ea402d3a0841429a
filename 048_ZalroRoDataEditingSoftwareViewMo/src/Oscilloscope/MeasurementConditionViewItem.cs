/*
 * Holds the oscilloscope measurement conditions: waveform and IO channel view models, measurement
 * and trigger settings, and motor limits pushed into the channels. OnInitialize builds the
 * channels from the window settings using the current UnitProvider, MaxSpeed, RatedTorque and
 * MaxCurrent. It then initializes Measurement and finally Trigger, which depends on the channel
 * list and the measurement time. The unit and limit setters forward new values to the existing
 * waveform channels. ProvideCommonUnit builds a UnitProvider from the global unit settings,
 * replaced by the connected device's unit when the service returns one.
 */
using System.Collections.Generic;
using System.Linq.Expressions;
using ZalroRo.Application.Data;
using ZalroRo.Application.Xml;
using ZalroRo.Common.Mvvm.ViewModel;
using ZalroRo.Common.Utility;
using ZalroRo.Service;
using ZalroRo.Service.UnitSystem;
using DataEditingSoftwareWindowSettingsOscilloscope = ZalroRo.DataEditingSoftware.WindowSettings.Oscilloscope;

namespace ZalroRo.DataEditingSoftware.ViewModels.Oscilloscope
{
    /// <summary>
    /// 測定条件データを管理するViewModelです。
    /// </summary>
    public class MeasurementConditionViewItem : ViewModel
    {
        /// <summary>
        /// Event id passed to the logger when the unit service throws a ServiceException.
        /// </summary>
        private const int LOG_EVENT_ID = 101010316;

        private List<ChannelSettingViewModel> channelList_ = new List<ChannelSettingViewModel>();
        private List<ChannelSettingViewModel> iochannelList_ = new List<ChannelSettingViewModel>();
        private MeasurementSettingViewItem measurement_ = new MeasurementSettingViewItem();
        private TriggerSettingViewItem trigger_ = new TriggerSettingViewItem();

        private int maxSpeed_ = -1;
        private float ratedTorque_ = -1;
		private int MaxCurrent_ = -1;
        private UnitProvider unitProvider_;

        /// <summary>
        /// チャンネル
        /// </summary>
        public List<ChannelSettingViewModel> ChannelList {
            get { return channelList_; }
            set {
                channelList_ = value;
                RaisePropertyChanged(() => ChannelList);
            }
        }

        /// <summary>
        /// IO_チャンネル
        /// </summary>
        public List<ChannelSettingViewModel> ioChannelList {
            get { return iochannelList_; }
            set {
                iochannelList_ = value;
                RaisePropertyChanged(() => ioChannelList);
            }
        }

        /// <summary>
        /// 測定条件
        /// </summary>
        public MeasurementSettingViewItem Measurement {
            get { return measurement_; }
            set {
                measurement_ = value;
                RaisePropertyChanged(() => Measurement);
            }
        }

        /// <summary>
        /// トリガー設定
        /// </summary>
        public TriggerSettingViewItem Trigger {
            get { return trigger_; }
            set {
                trigger_ = value;
                RaisePropertyChanged(() => Trigger);
            }
        }

        /// <summary>
        /// トリガーターゲット
        /// </summary>
        public MeasuringTargetViewItem TriggerTarget {
            get { 
                // Null while the trigger has no target; otherwise the target's
                // ActualMeasuringTarget.
                return Trigger.Target == null ? null : Trigger.Target.ActualMeasuringTarget; 
            }
        }
        
        /// <summary>
        /// 接続端末
        /// </summary>
        public ConnectingDevice ConnectingDevice {set; get;}

        public UnitProvider UnitProvider {
            get {
                return unitProvider_;
            }
            set {
                unitProvider_ = value;
                // Only waveform channels that already exist are updated; IO channels keep the
                // provider they received in OnInitialize.
                foreach (var ch in ChannelList) {
                    ch.UnitProvider = value;
                }
            }
        }

        /// <summary>
        /// 制御装置から受信した最大速度(r/min)
        /// </summary>
        public double MaxSpeedRPM { get; set; } = -1;

        /// <summary>
        /// 電子ギア比
        /// </summary>
        public float egear { get; set; } = -1;

        /// <summary>
        /// 最大回転数
        /// </summary>
        public int MaxSpeed {
            get{
                return maxSpeed_;
            }
            set {
                maxSpeed_ = value;
                // Forwarded to each existing waveform channel, as RatedTorque and MaxCurrent below
                // also are.
                foreach (var ch in ChannelList) {
                    ch.MaxSpeed = value;
                }
            }
        }

        /// <summary>
        /// 定格トルク
        /// </summary>
        public float RatedTorque
        {
            get
            {
                return ratedTorque_;
            }
            set
            {
                ratedTorque_ = value;
                foreach (var ch in ChannelList)
                {
                    ch.RatedTorque = value;
                }
            }
        }

		/// <summary>
        /// 相電流
        /// </summary>
        public int MaxCurrent
        {
            get
            {
                return MaxCurrent_;
            }
            set
            {
                MaxCurrent_ = value;
                foreach (var ch in ChannelList)
                {
                    ch.MaxCurrent = value;
                }
            }
        }
        

        protected override void OnInitialize(object parameter) {
            // parameter must be the oscilloscope window settings; any other type throws
            // InvalidCastException.
            DataEditingSoftwareWindowSettingsOscilloscope.Oscilloscope oscilloscopeSetting = (DataEditingSoftwareWindowSettingsOscilloscope.Oscilloscope)parameter;
            // 測定条件を初期化する
            foreach (DataEditingSoftwareWindowSettingsOscilloscope.Channel channelSetting in oscilloscopeSetting.ChannelList.ValueList) {
                ChannelSettingViewModel chSettingViewModel = new ChannelSettingViewModel();
                // Each channel copies the current unit provider and limits before its Initialize
                // runs. These properties must therefore be set before this method for the channels
                // to see real values instead of -1.
                chSettingViewModel.UnitProvider = this.UnitProvider;
                chSettingViewModel.MaxSpeed = MaxSpeed;
                chSettingViewModel.RatedTorque = RatedTorque;
                chSettingViewModel.MaxCurrent = MaxCurrent;
                // Every channel starts from the same initial trigger threshold.
                chSettingViewModel.InitTriggerThreshold = oscilloscopeSetting.Trigger.Threshold.InitValue;
                chSettingViewModel.Initialize(channelSetting);
                ChannelList.Add(chSettingViewModel);
            }
            // added code for IO channels
            if (oscilloscopeSetting.IOChannelList != null)
            {
                // IO channels are optional; when the settings have none, ioChannelList stays as it
                // was.
                foreach (DataEditingSoftwareWindowSettingsOscilloscope.Channel channelSetting in oscilloscopeSetting.IOChannelList.ValueList)
                {
                    ChannelSettingViewModel chSettingViewModel = new ChannelSettingViewModel();
                    chSettingViewModel.UnitProvider = this.UnitProvider;
                    chSettingViewModel.MaxSpeed = MaxSpeed;
                    chSettingViewModel.RatedTorque = RatedTorque;
                    chSettingViewModel.MaxCurrent = MaxCurrent;
                    chSettingViewModel.InitTriggerThreshold = oscilloscopeSetting.Trigger.Threshold.InitValue;
                    chSettingViewModel.Initialize(channelSetting);
                    ioChannelList.Add(chSettingViewModel);
                }
            
            }
            // The device is assigned before Measurement.Initialize so that initialization can use
            // it.
            Measurement.ConnectingDevice = ConnectingDevice;
            Measurement.Initialize(oscilloscopeSetting);

            // A new trigger replaces any earlier one and is given this same ChannelList object.
            Trigger = new TriggerSettingViewItem();
            Trigger.ChannelList = ChannelList;
            // Must follow Measurement.Initialize because it reads the measurement time; trigger_
            // here is the new Trigger. Math.Round rounds halves to even, so 2.5 gives 2 and 3.5
            // gives 4.
            trigger_.InitDelayTime = (int)System.Math.Round(Measurement.MeasurementTime.Value);
            Trigger.Initialize(oscilloscopeSetting.Trigger);
        }

        public void CopyChannelListFrom(List<ChannelSettingViewModel> channelList) {
            // Copies position by position, so channelList must have at least as many entries as
            // ChannelList.
            for (int i = 0; i < ChannelList.Count; i++) {
                ChannelList[i].CopyFrom(channelList[i]);
            }

            // 最後に使っていたIO拡張Chの情報をコピー
            ChannelList[3].IsIOExpansion = channelList[3].IsIOExpansion;

            // Together with the IO expansion flag above, channel 3's selected index and eight
            // per-slot selections are copied. Both lists therefore need at least four channels,
            // and both selectedIndexCh collections at least eight entries.
            ChannelList[3].selectedIndex = channelList[3].selectedIndex;
            for (int i = 0; i < 8; i++)
            {
                ChannelList[3].selectedIndexCh[i] = channelList[3].selectedIndexCh[i];
            }
        }


        public static UnitProvider ProvideCommonUnit(ConnectingDevice connection) {
            GlobalVariableSet globalVariableSet = GlobalVariableSet.Instance;
            // The global precision and unit keys are resolved to integers, which form the fallback
            // unit.
            string currentPrecisionKey = globalVariableSet.GetStringValue(GlobalVariableSet.GlobalKeys.CommonPrecision);
            int currentPrecision = 0;
            globalVariableSet.GetCommonPrecisionValue(currentPrecisionKey, out currentPrecision);
            string currentUnitKey = globalVariableSet.GetStringValue(GlobalVariableSet.GlobalKeys.CommonUnit);
            int currentUnit = 0;
            globalVariableSet.GetCommonUnitValue(currentUnitKey, out currentUnit);
            // Fallback code is precision times 100 plus unit times 10; for example, precision 2
            // and unit 1 give 210.
            ZalroRo.Service.UnitSystem.Unit defaultUnit = new Unit(currentPrecision * 100 + currentUnit * 10);
            
            //単位体系取得サービスを取得
            ZalroRo.Service.UnitSystem.IProvideUnitService provideUnitService = ZalroRo.Service.ServiceFactory.Instance.GetService<ZalroRo.Service.UnitSystem.IProvideUnitService>(connection);

            // 単位体系取得サービスから単位体系を取得
            try {
                // A unit received from the device replaces the fallback. A ServiceException is
                // logged and the fallback is kept, while any other exception propagates to the
                // caller.
                defaultUnit = provideUnitService.RecieveUnit();
            }
            catch (ZalroRo.Service.ServiceException ex) {
                Logger.InformationException(LOG_EVENT_ID, ex);
            }

            return new UnitProvider(defaultUnit);
        }
    }
}
