/*
 * Gathers the oscilloscope screen's measurement condition: one channel view model per configured
 * channel, the measurement settings and the trigger settings, plus device limits pushed down to
 * the channels. Initialization builds the channels with the current unit provider, speed limit and
 * rated torque. It then initializes the measurement settings with the connecting device. Finally
 * it creates a new trigger that shares the same channel list and takes its initial delay from the
 * selected measurement time. ProvideCommonUnit separately builds a unit provider, taking the unit
 * from the device when it answers and from stored global settings otherwise.
 */
using System;
using System.Collections.Generic;
using ZalroRo.Common.Mvvm.ViewModel;
using OSC = ZalroRo.DataEditingSoftware.WindowSettings.OscTest.Oscilloscope;
using MC = ZalroRo.Service.IOData.OscTest.MeasurementCondition;
using ZalroRo.Service;
using ZalroRo.Application.Data;
using ZalroRo.Service.UnitSystem;

namespace ZalroRo.DataEditingSoftware.ViewModels.OscTest
{
    public class MeasurementConditionViewItem : ViewModel
    {
        /// <summary>
        /// LOG EVENT ID
        /// </summary>
        private const int LOG_EVENT_ID = 101010316;

        private List<ChannelSettingViewModel> channelList_ = new List<ChannelSettingViewModel>();
        /// <summary>
        /// チャネルデータ
        /// </summary>
        public List<ChannelSettingViewModel> ChannelList
        {
            get
            {
                return channelList_;
            }
            set
            {
                channelList_ = value;
                RaisePropertyChanged(() => ChannelList);
            }
        }

        private MeasurementSettingViewItem measurement_ = new MeasurementSettingViewItem();
        /// <summary>
        /// 計測設定
        /// </summary>
        public MeasurementSettingViewItem Measurement
        {
            get
            {
                return measurement_;
            }
            set
            {
                measurement_ = value;
                RaisePropertyChanged(() => Measurement);
            }
        }

        private TriggerSettingViewItem trigger_ = new TriggerSettingViewItem();
        /// <summary>
        /// トリガ設定
        /// </summary>
        public TriggerSettingViewItem Trigger
        {
            get
            {
                return trigger_;
            }
            set
            {
                trigger_ = value;
                RaisePropertyChanged(() => Trigger);
            }
        }

        /// <summary>
        /// トリガ設定チャネル
        /// </summary>
        public MeasuringTargetViewItem TriggerTarget
        {
            // Returns null when no trigger target is chosen, otherwise that target's
            // ActualMeasuringTarget.
            get
            {
                if (Trigger.Target != null)
                {
                    return Trigger.Target.ActualMeasuringTarget;
                }

                return null;
            }
        }

        /// <summary>
        /// 接続
        /// </summary>
        public ConnectingDevice ConnectingDevice { get; set; }

        private UnitProvider unitProvider_;
        /// <summary>
        /// 単位系
        /// </summary>
        public UnitProvider UnitProvider
        {
            get
            {
                return unitProvider_;
            }
            // Pushes the provider to every channel already in ChannelList. Channels created during
            // initialization copy the current value instead, so setting it before or after
            // initialization reaches all channels.
            set
            {
                unitProvider_ = value;

                foreach(ChannelSettingViewModel c in this.ChannelList)
                {
                    c.UnitProvider = value;
                }
            }
        }

        /// <summary>
        /// Starts at -1 until a limit is assigned. Like UnitProvider, the setter copies the value
        /// to every existing channel.
        /// </summary>
        private int maxSpeed_ = -1;
        /// <summary>
        /// 最大許容回転数
        /// </summary>
        public int MaxSpeed
        {
            get
            {
                return maxSpeed_;
            }
            set
            {
                maxSpeed_ = value;

                foreach (ChannelSettingViewModel c in this.ChannelList)
                {
                    c.MaxSpeed = value;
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
        /// Starts at -1 and, like MaxSpeed, is copied to every existing channel when set.
        /// </summary>
        private float ratedTorque_ = -1.0f;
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

                foreach (ChannelSettingViewModel c in this.ChannelList)
                {
                    c.RatedTorque = value;
                }
            }
        }

        public MeasurementConditionViewItem()
            : base()
        {
        }

        #region ViewModel

        protected override void OnInitialize(object parameter)
        {
            // The parameter must be an oscilloscope settings object. Channels are appended to
            // ChannelList without clearing it first.
            OSC osc = (OSC)parameter;

            //　チャンネルリスト作成
            foreach (WindowSettings.OscTest.Channel ch in osc.ChannelList.ValueList)
            {
                ChannelSettingViewModel channelViewItem = new ChannelSettingViewModel();
                channelViewItem.UnitProvider = this.UnitProvider;
                channelViewItem.MaxSpeed = this.MaxSpeed;
                channelViewItem.RatedTorque = this.RatedTorque;
                // Each channel receives the initial trigger threshold from the settings before its
                // own Initialize runs.
                channelViewItem.InitTriggerThreshold = osc.Trigger.Threshold.InitValue;

                channelViewItem.Initialize(ch);
                this.ChannelList.Add(channelViewItem);
            }

            //計測設定
            Measurement.ConnectingDevice = this.ConnectingDevice;
            // ConnectingDevice is assigned first because the measurement settings use it to reach
            // the oscilloscope service.
            Measurement.Initialize(osc);

            //トリガ設定
            Trigger = new TriggerSettingViewItem();
            // The trigger receives the same list instance, not a copy, so it works on this
            // object's channels.
            Trigger.ChannelList = this.ChannelList;
            // The measurement time is read only after the measurement settings were initialized.
            // Math.Round uses banker's rounding by default, so 2.5 gives 2 and 3.5 gives 4.
            trigger_.InitDelayTime = (int)Math.Round(Measurement.MeasurementTime.Value);
            Trigger.Initialize(osc.Trigger);
        }

        #endregion

        /// <summary>
        /// チャンネルのEnableや単位を計測条件から更新する
        /// </summary>
        /// <param name="channelList"></param>
        public void CopyChannelListFrom(List<ChannelSettingViewModel> channelList)
        {
            // Copies index by index over this object's channels. The argument needs at least as
            // many entries, and any extra entries are ignored.
            for(int i = 0; i < this.ChannelList.Count; i++)
            {
                this.ChannelList[i].CopyFrom(channelList[i]);
            }
        }

        /// <summary>
        /// 業務情報の単位系またはMasterUtilitiesから取得する
        /// </summary>
        /// <param name="connection"></param>
        /// <returns></returns>
        public static UnitProvider ProvideCommonUnit(ConnectingDevice connection)
        {
            // The fallback unit is coded from the stored precision and unit values as precision *
            // 100 + unit * 10; for example, precision 2 and unit 3 give 230.
            GlobalVariableSet global = GlobalVariableSet.Instance;
            string precisionKey = global.GetStringValue(GlobalVariableSet.GlobalKeys.PrecisionKey);
            int precisionValue = 0;
            global.GetCommonPrecisionValue(precisionKey, out precisionValue);
            string unitKey = global.GetStringValue(GlobalVariableSet.GlobalKeys.UnitKey);
            int unitValue = 0;
            global.GetCommonUnitValue(unitKey, out unitValue);
            Unit defaultUnit = new Unit(precisionValue * 100 + unitValue * 10);

            IProvideUnitService service = ServiceFactory.Instance.GetService<IProvideUnitService>(connection);
            try
            {
                // A unit reported by the device replaces the fallback. A ServiceException is
                // logged at information level and the fallback is kept, while other exceptions
                // propagate.
                defaultUnit = service.RecieveUnit();
            }
            catch(ServiceException e)
            {
                Logger.InformationException(LOG_EVENT_ID, e);
            }

            return new UnitProvider(defaultUnit);
        }
    }
}
