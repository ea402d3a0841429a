/*
 * Holds one selectable measuring target of an oscilloscope channel for data binding. It wraps a
 * MeasuringTarget settings record and exposes the target's maximum display amount, trigger
 * threshold, unit, device type and device number. OnInitialize builds the unit, device type and
 * child target lists from that record. Child targets form a tree: Target points to the chosen
 * child, and ActualMeasuringTarget walks down to the leaf, which most input-data updates act on.
 * Amounts are stored as integer device values in OscilloscopeValue objects and turned into text
 * through a UnitCondition filled from the channel's max speed, rated torque and selected unit.
 * Saved channel data comes in through the UpdateFromInputData overloads and goes out through
 * ToOutputData, and sampled short values are scaled for graphs, CSV output and trigger detection.
 */
using System;
using System.Collections.Generic;
using ZalroRo.DataEditingSoftware.WindowSettings.OscTest;
using ZalroRo.Application.Xml;
using ZalroRo.Common.Mvvm.ViewModel;
using ZalroRo.DeviceValue;
using ZalroRo.Service;
using ZalroRo.Service.OscTest;
using ZalroRo.Service.IOData.OscTest;
using ZalroRo.DataEditingSoftware.WindowSettings;
using ZalroRo.Common.Utility;

namespace ZalroRo.DataEditingSoftware.ViewModels.OscTest
{
    /// <summary>
    /// 測定対象（表示用）
    /// </summary>
    public class MeasuringTargetViewItem : ViewModel
    {
        #region Const
        /// <summary>
        /// 測定対象表示範囲エラー(量がプラスかマイナスのどちらかがオーバー）メッセージキー
        /// </summary>
        private const string MSG_KEY_OUT_OF_RANGE = "commonOverIntegerScopeMessage_Limit";

        /// <summary>
        /// 測定対象 入力値が数値ではないエラーメッセージキー
        /// </summary>
        private const string MSG_KEY_NOT_NUMBER = "commonNotIntegerMessage";

        /// <summary>
        /// グラフの最大値、最小値
        /// </summary>
        public const int NORMALIZATION_VALUE = 32767;

        /// <summary>
        /// 測定対象の表示用デバイス値に変更がない場合
        /// </summary>
        private static readonly List<MeasurementTypes> NO_DISPLAY_VALUE_MEASUREMENT_TYPES = new List<MeasurementTypes>
            { MeasurementTypes.Signal, MeasurementTypes.Invalid };
        #endregion

        #region フィールド
        /// <summary>
        /// ロギングイベントID、測定対象に入力不正：処理なし
        /// </summary>
        private const int LOG_EVENT_ID = 101010221;

        /// <summary>
        /// 測定対象
        /// </summary>
        private MeasuringTarget measuringTarget_;

        /// <summary>
        /// 測定対象（表示用）
        /// </summary>
        private MeasuringTargetViewItem target_;

        /// <summary>
        /// 測定対象量（表示用）
        /// </summary>
        private OscilloscopeValue displayMaxValue_;

        /// <summary>
        /// リストにない場合のデバイスNo
        /// </summary>
        private DeviceValue deviceNo_;

        /// <summary>
        /// トリガー値
        /// </summary>
        private OscilloscopeValue triggerThreshold_;

        /// <summary>
        /// チャンネル設定
        /// </summary>
        private ChannelSettingViewModel channelVM_;

        /// <summary>
        /// 初期表示値
        /// </summary>
        private int initValue_ = 0;
        #endregion

        #region プロパティ
        /// <summary>
        /// ID
        /// </summary>
        public int Id
        {
            get
            {
                // Before OnInitialize or CopyFrom has set the record, the id is -1. ToOutputData
                // writes this id as MeasuringTargetItemNo, and UpdateTargetFromInputData matches
                // child targets against it.
                if(this.measuringTarget_ == null)
                {
                    return -1;
                }
                return this.measuringTarget_.No;
            }
        }
        
        /// <summary>
        /// 信号論理反転
        /// </summary>
        public bool IsSignalLogicInversion
        {
            get
            {
                // These record-backed flags fall back to false while no MeasuringTarget record is
                // attached, so an uninitialised item never counts as inverted.
                if (this.measuringTarget_ == null)
                {
                    return false;
                }
                return this.measuringTarget_.IsInversion;
            }
        }

        /// <summary>
        /// WORDアクセスが有効かどうか
        /// </summary>
        public bool IsWordAccess
        {
            get
            {
                // IsWordDeviceMonitor and the long-device fallback in UpdateTargetFromInputData
                // both read this flag. With no record attached it is false, so such an item never
                // matches as a word monitor.
                if (this.measuringTarget_ == null)
                {
                    return false;
                }
                return this.measuringTarget_.IsWordAccess;
            }
        }

        /// <summary>
        /// 負荷率算出可否
        /// </summary>
        public bool CanCalculateLoadFactor
        {
            get
            {
                if (this.measuringTarget_ == null)
                {
                    return false;
                }
                return this.measuringTarget_.CanCalculateLoadFactor;
            }
        }

        /// <summary>
        /// 選択中の測定対象（表示用）
        /// </summary>
        public MeasuringTargetViewItem Target
        {
            get
            {
                return this.target_;
            }
            set
            {
                // The backing field is written before the notifications, so listeners and
                // ChannelVM read the new child. CanSelectTarget is raised here along with Target.
                this.target_ = value;
                this.RaisePropertyChanged(() => this.Target);
                this.RaisePropertyChanged(() => this.CanSelectTarget);

                // チャンネル表示更新
                if (this.ChannelVM != null)
                {
                    // ChannelVM refreshes its display from this item, so it is called last, after
                    // target_ holds the new value. Copy sets ChannelVM before copying child
                    // targets so that this call can happen during a copy.
                    this.ChannelVM.ChangeMeasuringTarget();
                }
            }
        }

        /// <summary>
        /// 選択中の測定対象（表示用）の先頭
        /// </summary>
        public MeasuringTargetViewItem ActualMeasuringTarget
        {
            get
            {
                // Starts at this item and follows Target links down to the leaf. For example, with
                // root→A→B it returns B, and with no selected child it returns the item itself.
                MeasuringTargetViewItem item = this;

                while (item.Target != null)
                {
                    item = item.Target;
                }

                return item;
            }
        }

        /// <summary>
        /// 測定ターゲットのリスト
        /// </summary>
        public List<MeasuringTargetViewItem> TargetList
        {
            get
            {
                return this.targetList_;
            }
            set
            {
                // Replaces the whole child list and notifies. CanSelectTarget is not raised here,
                // only in the Target setter and in ReflectToMeasuringTarget.
                this.targetList_ = value;
                this.RaisePropertyChanged(() => this.TargetList);
            }
        }

        /// <summary>
        /// 測定対象量
        /// </summary>
        public string DisplayMaxValueText
        {
            get
            {
                // The text is computed on each read from the stored device value and the current
                // unit condition. Changing Unit therefore changes this text without touching the
                // stored value.
                return this.displayMaxValue_.ToDisplayText(this.GetUnitCondition());
            }
            set
            {
                // The device value is captured before parsing so the setter can tell whether a
                // successful input really changed the amount.
                int prevValue = this.displayMaxValue_.Value;

                // The text is parsed under the current unit condition. The result reports success,
                // an overflow on either side, or an input that is not a number.
                InputValueResults result = this.displayMaxValue_.Update(value, this.GetUnitCondition());
                this.RaisePropertyChanged(() => this.DisplayMaxValueText);

                // The trigger bounds follow the stored amount and are recomputed whether or not
                // the parse succeeded. For example, an amount of 3000 gives a range of
                // -3000..3000.
                this.UpdateTrrigerThresholdRange();

                // This shows an error through SettingVM only for a non-OK result. A successful
                // input produces no message.
                this.ValueChanged(result, this.displayMaxValue_);

                int newValue = this.displayMaxValue_.Value;
                // 新しい量で波形表示可能なのでトリガー設定無効
                if (result == InputValueResults.OK && prevValue != newValue && this.IsTriggerTarget())
                {
                    this.SettingVM.ToTriggerInValid();
                }
            }
        }

        /// <summary>
        /// デバイス値
        /// </summary>
        public int DeviceValue
        {
            get
            {
                // This is the raw integer amount with no unit conversion applied. ToOutputData
                // writes it out as MaxDeviceValue.
                return this.displayMaxValue_.Value;
            }
            set
            {
                // This setter writes the value straight through, with no parsing or notification.
                // UpdateDisplayMaxValue clamps the value first and raises DisplayMaxValueText
                // itself.
                this.displayMaxValue_.Value = value;
            }
        }
        
        /// <summary>
        /// 測定対象量
        /// </summary>
        public double DisplayMaxValue
        {
            get
            {
                // This is the numeric form of DisplayMaxValueText in the selected unit.
                // ToOutputData writes it out as MaxValue, except for speed and signal targets.
                return this.displayMaxValue_.ToDisplayValue(this.GetUnitCondition());
            }
        }

        /// <summary>
        /// 名称
        /// </summary>
        public string Caption
        {
            get;
            set;
        }

        /// <summary>
        /// 測定対象が有効かどうか
        /// </summary>
        public bool IsValid
        {
            get;
            set;
        }

        /// <summary>
        /// 測定対象の種別
        /// </summary>
        public MeasurementTypes MeasurementType
        {
            get;
            set;
        }

        /// <summary>
        /// 単位
        /// </summary>
        public UnitViewItem Unit
        {
            get
            {
                return this.unit_;
            }
            set 
            {
                // Both the amount text and the trigger text are rendered with the unit, so they
                // are raised as well, even though their stored device values are unchanged.
                this.unit_ = value;
                this.RaisePropertyChanged(() => this.Unit);
                this.RaisePropertyChanged(() => this.DisplayMaxValueText);
                this.RaisePropertyChanged(() => this.TriggerThreshold);
            }
        }
        
        /// <summary>
        /// 単位のリスト
        /// </summary>
        public List<UnitViewItem> UnitList
        {
            get
            {
                return this.unitList_;
            }
            set
            {
                this.unitList_ = value;
            }
        }
        
        /// <summary>
        /// 単位の選択インデックス
        /// </summary>
        public int UnitIndex
        {
            get
            {
                // This is the position of Unit within UnitList, or -1 when no entry matches. That
                // happens, for example, while Unit is still the default instance created with the
                // field.
                return this.UnitList.FindIndex(u => u == this.Unit);
            }
        }

        /// <summary>
        /// 単位が複数かどうか
        /// </summary>
        public bool CanSelectUnit
        {
            get
            {
                // A unit choice is only offered when at least two units survived the
                // display-condition filter in CreateUnitList.
                return 2 <= this.UnitList.Count;
            }
        }

        /// <summary>
        /// 単位変更可能かどうか
        /// </summary>
        public bool CanChangeUnit
        {
            get
            {
                // Only speed and torque targets can switch units, and only when the channel
                // supplies a positive max speed or rated torque. The -1 returned when ChannelVM is
                // missing keeps this false.
                bool canChange = false;
                if (this.MeasurementType == MeasurementTypes.Speed && 0 < this.MaxSpeed)
                {
                    canChange = true;
                }
                else if (this.MeasurementType == MeasurementTypes.Torque && 0 < this.RatedTorque)
                {
                    canChange = true;
                }

                return canChange;
            }
        }

        /// <summary>
        /// 単位があるかどうか
        /// </summary>
        public bool HasUnit
        {
            get
            {
                // A null or empty caption counts as having no unit.
                return (!string.IsNullOrEmpty(this.Unit.Caption));
            }
        }

        /// <summary>
        /// ターゲットが複数かどうか
        /// </summary>
        public bool CanSelectTarget
        {
            get
            {
                // This becomes true as soon as one child target exists.
                return 0 < this.TargetList.Count;
            }
        }

        /// <summary>
        /// デバイス値変更可能かどうか
        /// </summary>
        public bool CanChangeDisplayVaue
        {
            get
            {
                // Signal and Invalid targets have a fixed amount. The same flag also picks the
                // signal-style comparison in IsTrigger.
                return (!NO_DISPLAY_VALUE_MEASUREMENT_TYPES.Contains(this.MeasurementType));
            }
        }

        /// <summary>
        /// 測定対象デバイス種別
        /// </summary>
        public DeviceTypeViewItem DeviceType
        {
            get
            {
                return this.deviceType_;
            }
            set
            {
                // Assigning a device type narrows the allowed range of the device number and
                // recomputes the address from the type and the current number.
                this.deviceType_ = value;
                this.RaisePropertyChanged(() => this.DeviceType);

                // 選択したデバイス種類に応じてデバイスNoの最大値最小値を更新する。
                if (this.deviceNo_ != null)
                {
                    // The number's bounds are replaced, but its current value is not re-checked
                    // here. When deviceNo_ is still null, as during the first assignment in
                    // CreateDeviceList, this block is skipped.
                    this.deviceNo_.MinValue = this.deviceType_.MinValue;
                    this.deviceNo_.MaxValue = this.deviceType_.MaxValue;
                    this.RaisePropertyChanged(() => this.DeviceNo);

                    // This recomputes the address from the new type and the existing number, so
                    // the address always follows the pair.
                    this.DeviceAddress = ZalroRo.DeviceValue.DeviceAddress.GetAddress(this.DeviceType.Type, this.deviceNo_.Value);
                }
            }
        }

        /// <summary>
        /// 測定対象デバイス種別リスト
        /// </summary>
        public List<DeviceTypeViewItem> DeviceTypeList
        {
            get
            {
                return this.deviceTypeList_;
            }
            set
            {
                this.deviceTypeList_ = value;
            }
        }

        /// <summary>
        /// リストの選択インデックス
        /// </summary>
        public int DeviceTypeIndex
        {
            get
            {
                return this.DeviceTypeList.FindIndex(d => d == this.DeviceType);
            }
        }

        /// <summary>
        /// デバイス種別のリストが有効かどうか
        /// </summary>
        public bool CanSelectDeviceType
        {
            get
            {
                return 1 <= this.DeviceTypeList.Count;
            }
        }

        /// <summary>
        /// デバイスNo（リストにない場合）
        /// </summary>
        public string DeviceNo
        {
            get
            {
                // An empty string is shown while no device number exists, which is the case when
                // no device type entry matched InitNo.
                if (this.deviceNo_ == null)
                {
                    return string.Empty;
                }
                
                return this.deviceNo_.DisplayText;
            }
            set
            {
                // The input is parsed against the bounds set by the current device type.
                // DeviceNoChanged then updates the address on success or reports the error.
                InputValueResults result = this.deviceNo_.Update(value);
                this.RaisePropertyChanged(() => this.DeviceNo);

                this.DeviceNoChanged(result);
            }
        }

        /// <summary>
        /// デバイスNoの値
        /// </summary>
        public int DeviceNoValue
        {
            get
            {
                // This returns -1 when there is no device number, so callers can tell that state
                // apart from a real number.
                if (this.deviceNo_ == null)
                {
                    return -1;
                }

                return this.deviceNo_.Value;
            }
            set
            {
                // Without a device number, the assignment is ignored.
                if (this.deviceNo_ == null)
                {
                    return;
                }

                // The raw value goes in without a range check, and the address is then rebuilt
                // from it so that the address matches the stored number.
                this.deviceNo_.Value = value;
                // 変更値が不正の場合、計測結果にNULLを渡すため、アドレスを直接更新する
                this.DeviceAddress = ZalroRo.DeviceValue.DeviceAddress.GetAddress(this.DeviceType.Type, this.deviceNo_.Value);
            }
        }

        /// <summary>
        /// デバイスアドレス
        /// </summary>
        public string DeviceAddress
        {
            // The address is only written from inside this class: during initialisation, copying,
            // and whenever the device type or number changes.
            get;
            private set;
        }

        /// <summary>
        /// デバイス器材名
        /// </summary>
        public string DeviceName
        {
            get
            {
                return this.deviceName_;
            }
            set
            {
                this.deviceName_ = value;
                this.RaisePropertyChanged(() => this.DeviceName);
            }
        }

        /// <summary>
        /// トリガー値
        /// </summary>
        public string TriggerThreshold
        {
            get
            {
                // This renders the trigger device value in the current unit, in the same way as
                // DisplayMaxValueText.
                return this.triggerThreshold_.ToDisplayText(this.GetUnitCondition());
            }
            set
            {
                // The trigger text is checked against bounds that UpdateTrrigerThresholdRange
                // keeps at plus or minus the current amount.
                InputValueResults result = this.triggerThreshold_.Update(value, this.GetUnitCondition());
                this.RaisePropertyChanged(() => this.TriggerThreshold);

                // An input outside those bounds, or one that is not a number, is reported through
                // SettingVM with the bounds in the current unit.
                this.ValueChanged(result, this.triggerThreshold_);
            }
        }

        /// <summary>
        /// デバイス値 トリガー値
        /// </summary>
        public int TriggerThresoldDeviceValue
        {
            get
            {
                // These are the raw trigger device value accessors. The setter does no checks and
                // raises no notification.
                return this.triggerThreshold_.Value;
            }
            set
            {
                this.triggerThreshold_.Value = value;
            }
        }
        
        /// <summary>
        /// トリガー値（プログラムで使用する値、精度適用済み））
        /// </summary>
        public double TriggerThresoldValue
        {
            get
            {
                // This is the trigger in the selected unit and precision. CompareTriggerThreshold
                // compares graph values against it.
                return this.triggerThreshold_.ToDisplayValue(this.GetUnitCondition());
            }
        }

        /// <summary>
        /// チャンネル表示用クラス
        /// </summary>
        public ChannelSettingViewModel ChannelVM
        {
            get
            {
                return this.channelVM_;
            }
            set
            {
                this.channelVM_ = value;
                this.RaisePropertyChanged(() => this.ChannelVM);
            }
        }

        /// <summary>
        /// グラフ測定条件表示用クラス
        /// </summary>
        public OscilloscopeSettingViewModel SettingVM
        {
            get
            {
                // The setting view model is reached through the channel. With no channel attached,
                // null is returned, and ValueChanged then shows no message.
                if (this.ChannelVM == null)
                {
                    return null;
                }

                return this.ChannelVM.SettingVM;
            }
        }

        /// <summary>
        /// 単位管理クラス
        /// </summary>
        public UnitProvider UnitProvider
        {
            get
            {
                // The unit provider also comes from the channel. CreateUnitList hands it to units
                // with a reference precision, and IsSameSpeed and IsSameCommonUnit read it.
                if (this.ChannelVM == null)
                {
                    return null;
                }

                return this.ChannelVM.UnitProvider;
            }
        }

        /// <summary>
        /// 最大速度
        /// </summary>
        public int MaxSpeed
        {
            get
            {
                if (this.ChannelVM == null)
                {
                    // -1 stands for an unknown max speed. Every caller tests 0 < MaxSpeed, so -1
                    // disables the speed-based paths.
                    return -1;
                }

                return this.ChannelVM.MaxSpeed;
            }
        }

        /// <summary>
        /// 定格トルク
        /// </summary>
        public float RatedTorque
        {
            get
            {
                if (this.ChannelVM == null)
                {
                    // Rated torque also falls back to -1, which makes the 0 < RatedTorque checks
                    // in CanChangeUnit, CanConvertUnit and CheckTorqueValue fail.
                    return -1;
                }

                return this.ChannelVM.RatedTorque;
            }
        }

        /// <summary>
        /// トリガー設定初期値
        /// </summary>
        public int InitTriggerThreshold
        {
            get
            {
                if (this.ChannelVM == null)
                {
                    // This is the channel's initial trigger value, with 0 used when no channel is
                    // attached.
                    return 0;
                }

                return this.ChannelVM.InitTriggerThreshold;
            }
        }

        #endregion

        #region 初期化
        /// <summary>
        /// 測定ターゲットのリスト
        /// </summary>
        private List<MeasuringTargetViewItem> targetList_ = new List<MeasuringTargetViewItem>();

        /// <summary>
        /// 単位
        /// </summary>
        private UnitViewItem unit_ = new UnitViewItem();

        /// <summary>
        /// 量の単位のリスト
        /// </summary>
        private List<UnitViewItem> unitList_ = new List<UnitViewItem>();

        /// <summary>
        /// リストにない場合のデバイス種別
        /// </summary>
        private DeviceTypeViewItem deviceType_ = new DeviceTypeViewItem();

        /// <summary>
        /// 測定対象デバイス種別のリスト
        /// </summary>
        private List<DeviceTypeViewItem> deviceTypeList_ = new List<DeviceTypeViewItem>();

        /// <summary>
        /// リストにない場合のデバイス器材名
        /// </summary>
        private string deviceName_ = string.Empty;

        /// <summary>
        /// 表示単位指定用設定値
        /// </summary>
        private UnitCondition unitCondition_ = new UnitCondition();

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public MeasuringTargetViewItem()
        {
        }

        /// <summary>
        /// 初期化
        /// </summary>
        protected override void OnInitialize(object parameter)
        {
            // The parameter must be a MeasuringTarget, or the cast throws. ChannelVM should
            // already be set, because UnitProvider and MaxSpeed come from it, and
            // CreateMeasuringTargetList sets ChannelVM before it initialises each child.
            this.measuringTarget_ = (MeasuringTarget)parameter;
            // This first address comes from the record. CreateDeviceList overwrites it when a
            // device type entry matches InitNo.
            this.DeviceAddress = measuringTarget_.DeviceAddress;

            // The unit list is built before the amounts because the precision read below comes
            // from the Unit that CreateUnitList selects.
            var units = this.GetUnits();
            this.CreateUnitList(units, this.UnitProvider);
            this.CreateDeviceList(measuringTarget_.DeviceAddressList);
            // Child targets are initialised recursively here, each one sharing this item's
            // ChannelVM.
            this.CreateMeasuringTargetList(measuringTarget_.MeasuringTargetList);

            this.Caption = LanguageXmlSettings.getTranslatedValue(measuringTarget_.Caption);
            // MeasurementType must be set before ConvertToInitDisplayMaxValue, because that method
            // checks for Speed.
            this.MeasurementType = (MeasurementTypes)measuringTarget_.Type;
            // For a speed target with a positive max speed, the record's initial value is
            // replaced. With MaxSpeed 3000, for example, initValue_ becomes 3000.
            this.initValue_ = this.ConvertToInitDisplayMaxValue(measuringTarget_.InitValue);

            int minValue = measuringTarget_.MinValue;
            int maxValue = measuringTarget_.MaxValue;
            // If no unit matched InitNo, this precision comes from the default UnitViewItem
            // created with the field.
            double precision = this.Unit.Precision;
            this.displayMaxValue_ = new OscilloscopeValue(this.initValue_, precision, minValue, maxValue);
            // The trigger starts at the initial amount and is bounded symmetrically by it. This
            // matches the range that UpdateTrrigerThresholdRange computes later.
            this.triggerThreshold_ = new OscilloscopeValue(this.initValue_, precision, -this.initValue_, this.initValue_);
        }

        /// <summary>
        /// 値が同じかどうか
        /// </summary>
        /// <param name="obj">本モデルの比較対象クラス</param>
        /// <returns>同じインスタンスの場合、真</returns>
        public override bool Equals(object obj)
        {
            // Any object that is not a MeasuringTargetViewItem, including null, is unequal.
            MeasuringTargetViewItem t = obj as MeasuringTargetViewItem;
            if (t == null)
            {
                return false;
            }

            // This is a field-by-field comparison. The settings record must be the same reference,
            // the child selection is compared recursively through Target.Equals, and the value
            // objects are compared by reference or by their own Equals.
            return (t.measuringTarget_ == this.measuringTarget_
                && t.Caption == this.Caption
                && t.DeviceAddress == this.DeviceAddress
                && t.IsValid == this.IsValid
                && t.MeasurementType == this.MeasurementType
                && (t.Target == this.Target || (t.Target != null && t.Target.Equals(this.Target)))
                && (t.triggerThreshold_ == this.triggerThreshold_ || (t.triggerThreshold_ != null && t.triggerThreshold_.Equals(this.triggerThreshold_)))
                && (t.displayMaxValue_ == this.displayMaxValue_ || (t.displayMaxValue_ != null && t.displayMaxValue_.Equals(this.displayMaxValue_)))
                && (t.DeviceType == this.DeviceType || (t.DeviceType != null && t.DeviceType.Equals(this.DeviceType)))
                && (t.deviceNo_ == this.deviceNo_ || (t.deviceNo_ != null && t.deviceNo_.Equals(this.deviceNo_)))
                && t.DeviceName == this.DeviceName);
        }

        /// <summary>
        /// ハッシュを返す
        /// </summary>
        /// <returns>ハッシュ値</returns>
        public override int GetHashCode()
        {
            // The hash is the base object hash and does not combine the fields compared in Equals.
            return base.GetHashCode();
        }

        /// <summary>
        /// コピーして生成
        /// </summary>
        /// <param name="channelVM">チャンネル設定</param>
        /// <returns>本モデルの複製クラス</returns>
        public MeasuringTargetViewItem Copy(ChannelSettingViewModel channelVM)
        {
            // A fresh item is filled field by field instead of through OnInitialize. The settings
            // record is shared, while the value objects and lists are copied.
            var item = new MeasuringTargetViewItem();
            item.measuringTarget_ = this.measuringTarget_;
            // ChannelVM has to be set before CopyMeasuringTargetTo runs, because assigning
            // item.Target there calls ChannelVM.ChangeMeasuringTarget.
            item.ChannelVM = channelVM;
            item.Caption = this.Caption;
            item.DeviceAddress = this.DeviceAddress;
            // The backing field is written directly here, so no DeviceName change notification is
            // raised on the copy.
            item.deviceName_ = this.DeviceName;
            item.displayMaxValue_ = this.displayMaxValue_.Copy();
            item.initValue_ = this.initValue_;
            item.MeasurementType = this.MeasurementType;
            item.IsValid = this.IsValid;
            item.triggerThreshold_ = this.triggerThreshold_.Copy();

            // Units, device types and children are copied in that order. Each helper maps the
            // source's selection to the copy by matching position.
            this.CopyUnitTo(item);
            this.CopyDeviceTo(item);
            // Child targets are copied recursively with the new channel. The whole subtree
            // therefore belongs to the given channelVM.
            this.CopyMeasuringTargetTo(item, channelVM);

            // The copy only gets a device number when the source has one. Otherwise it keeps null,
            // like a target without a matching device type.
            if (this.deviceNo_ != null)
            {
                item.deviceNo_ = this.deviceNo_.Copy();
            }

            return item;
        }

        /// <summary>
        /// コピーを行う
        /// </summary>
        /// <param name="src">コピー元</param>
        public void CopyFrom(MeasuringTargetViewItem src)
        {
            // This copies into the existing objects rather than replacing them, so any bound value
            // objects and list entries keep their identity.
            this.measuringTarget_ = src.measuringTarget_;
            this.Caption = src.Caption;
            this.DeviceAddress = src.DeviceAddress;
            this.deviceName_ = src.DeviceName;
            // The value objects are only filled when they already exist, that is, after this item
            // was initialised or copied.
            if (this.displayMaxValue_ != null)
            {
                this.displayMaxValue_.CopyFrom(src.displayMaxValue_);
            }
            this.initValue_ = src.initValue_;
            this.MeasurementType = src.MeasurementType;
            this.IsValid = src.IsValid;
            if (this.triggerThreshold_ != null)
            {
                this.triggerThreshold_.CopyFrom(src.triggerThreshold_);
            }

            // The list helpers index the source lists by this item's positions. The source lists
            // must be at least as long as this item's lists.
            this.CopyUnitFrom(src);
            this.CopyDeviceFrom(src);
            this.CopyMeasuringTargetFrom(src);

            if (this.deviceNo_ != null)
            {
                // src.deviceNo_ is passed as it is and may be null when this item has a device
                // number but the source does not.
                this.deviceNo_.CopyFrom(src.deviceNo_);
            }
        }
        #endregion

        /// <summary>
        /// グラフのデバイス値に変換する
        /// </summary>
        /// <param name="deviceValue">計測結果デバイス値</param>
        public double ToGraphValue(short deviceValue)
        {
            // This converts using the currently selected unit type.
            return this.ToGraphValue(deviceValue, this.Unit.UnitType);
        }

        /// <summary>
        /// グラフのデバイス値に変換する
        /// </summary>
        /// <param name="deviceValue">計測結果デバイス値</param>
        /// <param name="unitType">単位種別</param>
        public double ToGraphValue(short deviceValue, UnitTypes unitType)
        {
            // With only one unit, or none, the unitType argument is ignored and the selected unit
            // is used.
            UnitViewItem unit = this.Unit;
            if (this.CanSelectUnit)
            {
                unit = this.UnitList.Find(u => u.UnitType == unitType);
                if (unit == null)
                {
                    // 万一指定した単位がない場合は選択中のを使う
                    unit = this.Unit;
                }
            }

            // Non-signal samples are scaled linearly, so that the short range ±32767 maps to
            // ±DisplayMaxValue in the chosen unit. For example, 16384 with an amount of 3000 gives
            // 16384*3000/32767 ≈ 1500.05.
            if (this.MeasurementType != MeasurementTypes.Signal)
            {
                // 単位を選択している場合、単位に応じた量とデバイス値に変更する。

                var unitCondition = this.GetUnitCondition(unit);
                double displayMaxValue = this.displayMaxValue_.ToDisplayValue(unitCondition);
                return deviceValue * displayMaxValue / NORMALIZATION_VALUE;
            }
            else if (this.IsSignalLogicInversion == false)
            {
                // Signal samples are returned unchanged when the logic is not inverted.
                return deviceValue;
            }
            else
            {
                // Under inversion, only the value 1 maps to 0. Every other sample, including 0 and
                // any stray value such as 2, maps to 1.
                if (deviceValue == 1)
                {
                    return 0;
                }

                return 1;
            }
        }

        /// <summary>
        /// CSVに出力するデバイス値
        /// </summary>
        /// <param name="deviceValue">計測結果デバイス値</param>
        /// <returns>CSV出力用デバイス値</returns>
        public string ToCsvValue(short deviceValue)
        {
            // The value written to CSV is the graph value, so scaling and signal inversion are
            // already applied.
            double graphValue = this.ToGraphValue(deviceValue);
            double precision = this.Unit.Precision;
            // Precisions that round to 1 (from 0.5 up to just under 1.5) go through
            // DisplayValueToText. Any other precision, such as 0.1, uses the default double
            // formatting.
            if((int)Math.Round(precision) == 1)
            {
                return ZalroRo.DataEditingSoftware.ViewModels.DeviceValue.DisplayValueToText(graphValue, precision);
            }

            return graphValue.ToString();
        }

        /// <summary>
        /// 出力値に変換する
        /// </summary>
        /// <param name="channel">チャンネル用出力データ</param>
        public void ToOutputData(ZalroRo.Service.IOData.OscTest.Channel channel)
        {
            // This writes this item's own settings. A caller that wants the selected leaf's
            // settings has to call it on ActualMeasuringTarget.
            channel.DeviceAddress = this.DeviceAddress;
            // The device name is only flagged as specified when it is non-empty, so an empty name
            // leaves the channel's DeviceName untouched.
            if (!string.IsNullOrEmpty(this.DeviceName))
            {
                channel.DeviceNameSpecified = true;
                channel.DeviceName = this.DeviceName;
            }
            channel.HasDeviceType = (0 < this.DeviceTypeList.Count);
            channel.IsSignal = (this.MeasurementType == MeasurementTypes.Signal);
            channel.IsValid = this.IsValid;
            double displayMaxValue = this.DisplayMaxValue;
            UnitViewItem unit = this.Unit;
            // Signal channels always store a maximum of 0, whatever amount is held.
            if (channel.IsSignal)
            {
                displayMaxValue = 0;
            }
            else if (this.MeasurementType == MeasurementTypes.Speed)
            {
                // Speed targets are saved in the speed-type unit with the amount converted to it,
                // whichever unit is displayed. SelectedUnitSpecified marks that the chosen unit is
                // written separately, through UnitIndex.
                unit = this.GetSpeedUnit();
                displayMaxValue = this.GetSpeedValue();
                channel.SelectedUnitSpecified = true;
            }
            channel.MaxValue = displayMaxValue;
            channel.MaxDeviceValue = this.DeviceValue;
            // This is -1 when no settings record is attached, as Id shows.
            channel.MeasuringTargetItemNo = this.Id;
            channel.Unit = unit.ToOutputData();
            channel.UnitIndex = this.UnitIndex;
            // The unit index is only meaningful when there was a real choice, that is, at least
            // two units.
            channel.UnitIndexSpecified = (2 <= this.UnitList.Count);
        }

        /// <summary>
        /// 入力値に変換する
        /// </summary>
        /// <param name="channel">チャンネル用計測結果</param>
        public void UpdateFromInputData(ZalroRo.Service.IOData.OscTest.Channel channel)
        {
            // The child selection is matched to the saved channel first. Everything below then
            // applies to the selected leaf, or to this item when no child matched.
            this.UpdateTargetFromInputData(channel);

            var actual = this.ActualMeasuringTarget;
            string maxValue = channel.MaxValue.ToString();

            // For speed, the amount text is parsed in the speed unit first. The saved unit index
            // is applied only afterwards, so the stored device value is the saved speed value and
            // only its display changes.
            if (actual.MeasurementType == MeasurementTypes.Speed)
            {
                // 速度は選択した単位によって値が異なる
                UnitViewItem unit = actual.GetSpeedUnit();
                if (unit != null)
                {
                    actual.Unit = unit;
                    actual.DisplayMaxValueText = maxValue;
                    // UpdateUnitFromInputData may switch Unit to the saved index. It may also
                    // replace the unit list with a single unit parsed from the channel's unit
                    // string.
                    actual.UpdateUnitFromInputData(channel);
                    actual.UpdateDeviceAddressFromInputData(channel);
                    // This return keeps the general path below from applying the amount a second
                    // time in the newly chosen unit.
                    return;
                }
            }

            // For other types, and for speed targets without a speed-type unit, the unit and
            // address are set first. The amount is then parsed in the final unit.
            actual.UpdateUnitFromInputData(channel);
            actual.UpdateDeviceAddressFromInputData(channel);
            actual.DisplayMaxValueText = channel.MaxValue.ToString();
        }

        /// <summary>
        /// 入力値に変換する
        /// </summary>
        /// <param name="condition">ログ点グラフ条件用計測結果</param>
        /// <param name="channel">チャンネル用計測結果</param>
        /// <param name="outOfRangeList">設定に失敗した位置情報のリスト</param>
        public void UpdateFromInputData(MeasurementResult condition, ZalroRo.Service.IOData.OscTest.Channel channel, ref List<string> outOfRangeList)
        {
            // Unlike the other overload, this one does not force values in. Each part that cannot
            // be applied adds a localised item name to outOfRangeList and leaves the current value
            // unchanged.
            this.UpdateTargetFromInputData(channel);

            var actual = this.ActualMeasuringTarget;
            string maxValue = channel.MaxValue.ToString();
            // Speed and torque have their own rules, because their units depend on the max speed
            // or rated torque at load time.
            if (actual.MeasurementType == MeasurementTypes.Speed)
            {
                this.UpdateFromInputDataForSpeed(condition, channel, ref outOfRangeList);
                return;
            }
            if (actual.MeasurementType == MeasurementTypes.Torque)
            {
                this.UpdateFromInputDataForTorque(condition, channel, ref outOfRangeList);
                return;
            }

            // The unit is applied before the amount, so the saved text is interpreted in that unit
            // by UpdateDisplayMaxValueFromInputData.
            actual.UpdateUnitFromInputData(channel, ref outOfRangeList);
            actual.UpdateDeviceAddressFromInputData(channel, ref outOfRangeList);
            actual.UpdateDisplayMaxValueFromInputData(condition, maxValue, ref outOfRangeList);
        }

        /// <summary>
        /// トリガー値を変換する
        /// </summary>
        /// <param name="channel">チャンネル用計測結果</param>
        /// <param name="condition">ログ点グラフ条件用計測結果</param>
        /// <param name="threshold">トリガー値</param>
        /// <param name="outOfRangeList">設定に失敗した位置情報のリスト</param>
        public void UpdateTriggerThresholdFromInputData(ZalroRo.Service.IOData.OscTest.Channel channel, MeasurementResult condition, string threshold, ref List<string> outOfRangeList)
        {
            // The localised name of the trigger item is fetched first. Both failure paths report
            // it under that same name.
            string item = LanguageXmlSettings.getValue("oscTriggerThreshold");
            // When the saved unit cannot be matched to the current one, the saved threshold text
            // cannot be interpreted, so it is rejected without parsing.
            if (this.CanConvertTriggerThreshold(channel, condition) == false)
            {
                outOfRangeList.Add(item);
                return;
            }

            // The text is parsed against bounds of plus or minus the current amount. Because of
            // that, the amount must be loaded before the trigger.
            if (this.triggerThreshold_.Update(threshold, this.GetUnitCondition()) != InputValueResults.OK)
            {
                outOfRangeList.Add(item);
                return;
            }
            
            // A notification is only raised when the parse succeeded.
            this.RaisePropertyChanged(() => this.TriggerThreshold);
        }
        #region ファクトリーメソッド
        /// <summary>
        /// 測定対象量を初期化する
        /// </summary>
        public void InitializeDisplayMaxValue()
        {
            // initValue_ already went through this conversion in OnInitialize. Converting again
            // picks up the channel's current MaxSpeed for speed targets.
            int deviceValue = this.ConvertToInitDisplayMaxValue(this.initValue_);
            // This clamps the value, resets the trigger to it, and notifies.
            this.UpdateDisplayMaxValue(deviceValue);
        }

        /// <summary>
        /// 単位の情報を刷新する
        /// </summary>
        public void UpdateUnit()
        {
            // The selection is remembered by position, because CreateUnitList builds new
            // UnitViewItem instances.
            var prevIndex = this.UnitIndex;
            var units = this.GetUnits();
            // If the record has no unit list, CreateUnitList returns early. The old list then
            // stays, and the notifications below still fire.
            this.CreateUnitList(units, this.UnitProvider);
            this.RaisePropertyChanged(() => this.UnitList);
            this.RaisePropertyChanged(() => this.CanChangeUnit);
            
            // When the old position still exists, it overrides the InitNo selection made by
            // CreateUnitList. Otherwise the InitNo choice, or the earlier Unit, remains.
            if(0 <= prevIndex && prevIndex < UnitList.Count)
            {
                this.Unit = this.UnitList[prevIndex];
            }

            // The refresh runs recursively through every child target, whether or not it is
            // selected.
            foreach(var target in this.TargetList)
            {
                target.UpdateUnit();
            }
        }
        #endregion

        /// <summary>
        /// トリガー設定の範囲を更新する
        /// </summary>
        public void UpdateTrrigerThresholdRange()
        {
            // The trigger range is always symmetric about zero. Only the bounds change here, and
            // the trigger value itself is not reassigned.
            var displayMaxValue = this.displayMaxValue_.Value;

            this.triggerThreshold_.MinValue = -displayMaxValue;
            this.triggerThreshold_.MaxValue = displayMaxValue;

            this.RaisePropertyChanged(() => this.TriggerThreshold);
        }

        /// <summary>
        /// 無効な単位を初期値にする
        /// </summary>
        public void CheckInvalidUnit()
        {
            UnitViewItem unit = this.Unit;
            // A unit is invalid when units can be chosen but not changed, the target is speed, and
            // the selected unit is not the None type. This happens, for example, after the max
            // speed drops to 0.
            bool isInvalidUnit = (this.CanSelectUnit && !this.CanChangeUnit && this.MeasurementType == MeasurementTypes.Speed && unit.UnitType != UnitTypes.None);

            // 最大速度の変更により、速度以外の単位が表示されていたら、速度にする。
            if (isInvalidUnit)
            {
                // GetSpeedUnit may return null when no speed-type unit is listed.
                this.Unit = this.GetSpeedUnit();
            }
        }

        /// <summary>
        /// ステータスを参照して対応するかどうか
        /// </summary>
        /// <param name="connectingDevice">対象デバイス</param>
        /// <returns>対応する場合、真</returns>
        public bool IsSupported(ConnectingDevice connectingDevice)
        {
            // The support flag comes from the settings record. It is null when no record is
            // attached or the record has no flag.
            SupportFlag flag = this.GetSupportFlag();

            // ステータスフラグの指定がない場合は常に対応する
            if (flag == null)
            {
                return true;
            }

            // A ServiceException from the status lookup is logged under LOG_EVENT_ID and treated
            // as unsupported. Any other exception propagates.
            try
            {
                return StatusProvider.IsSupported(connectingDevice, flag);
            }
            catch (ServiceException ecp)
            {
                Logger.ErrorException(LOG_EVENT_ID, ecp);

                return false;
            }
        }

        /// <summary>
        /// ワードアクセスデバイスモニターかどうか
        /// </summary>
        /// <param name="channel">計測点</param>
        /// <returns>ワードアクセスデバイスモニターの場合、真</returns>
        public bool IsWordDeviceMonitor(ZalroRo.Service.IOData.OscTest.Channel channel)
        {
            // The saved maximum is converted to a device value with the selected unit's precision,
            // so that it can be range-checked against this target's bounds.
            this.CreateUnit(channel.Unit);
            int maxDeviceValue = ZalroRo.DataEditingSoftware.ViewModels.DeviceValue.ConvertToDeviceValue(channel.MaxValue, this.Unit.Precision);
            // A child is a word device monitor when it has device types, uses word access, and the
            // saved maximum fits its amount bounds. UpdateTargetFromInputData uses this as the
            // second way to pick a child.
            return (0 < this.DeviceTypeList.Count
                && this.IsWordAccess == true
                && this.displayMaxValue_.MinValue <= maxDeviceValue
                && maxDeviceValue <= this.displayMaxValue_.MaxValue);
        }

        /// <summary>
        /// 速度系の値を調整する
        /// </summary>
        /// <param name="prevMaxSpeed">更新前の最高速度rpm</param>
        /// <param name="prevUnitValue">更新前のDEVICE VALUE</param>
        /// <param name="trigger">トリガー設定</param>
        public void CheckSpeedValue(int prevMaxSpeed, int prevUnitValue, TriggerSettingViewItem trigger)
        {
            // Only speed targets adjust their amount. TargetSelect nodes just pass the check on to
            // their children, and all other types ignore it.
            if (this.MeasurementType == MeasurementTypes.Speed)
            {
                // 表示単位が行数の場合、最高速度で値を{表示単位}/sに変換するため、変更前と一致している場合以外は変更
                if (!this.IsSameSpeed(prevMaxSpeed, prevUnitValue) && 0 < MaxSpeed)
                {
                    this.UpdateDisplayMaxValue(this.MaxSpeed);

                    // The trigger is invalidated only when its selected leaf is this exact item,
                    // because only then does the trigger value depend on the reset amount.
                    if (trigger.Target.ActualMeasuringTarget == this)
                    {
                        trigger.IsValid = false;
                    }
                }

                // 分岐のターゲット選択もチェック
                foreach (MeasuringTargetViewItem item in this.TargetList)
                {
                    item.CheckSpeedValue(prevMaxSpeed, prevUnitValue, trigger);
                }
            }
            else if (this.MeasurementType == MeasurementTypes.TargetSelect)
            {
                // 子も全部チェクする
                foreach (MeasuringTargetViewItem item in this.TargetList)
                {
                    item.CheckSpeedValue(prevMaxSpeed, prevUnitValue, trigger);
                }
            }
        }

        /// <summary>
        /// トルク系の値を調整する
        /// </summary>
        /// <param name="isSameRatedTorque">最大速度が一致しているかどうか</param>
        /// <param name="trigger">トリガー設定</param>
        public void CheckTorqueValue(bool isSameRatedTorque, TriggerSettingViewItem trigger)
        {
            // This mirrors CheckSpeedValue for torque, but the amount is never changed. Only the
            // trigger is invalidated.
            if (this.MeasurementType == MeasurementTypes.Torque)
            {
                // 定格トルク変更で[N]はトリガー無効
                if (!isSameRatedTorque && this.Unit.UnitType == UnitTypes.N && 0 < this.RatedTorque)
                {
                    if (trigger.Target.ActualMeasuringTarget == this)
                    {
                        trigger.IsValid = false;
                    }
                }

                // 分岐のターゲット選択もチェック
                foreach (MeasuringTargetViewItem item in this.TargetList)
                {
                    item.CheckTorqueValue(isSameRatedTorque, trigger);
                }
            }
            else if (this.MeasurementType == MeasurementTypes.TargetSelect)
            {
                // 子も全部チェクする
                foreach (MeasuringTargetViewItem item in this.TargetList)
                {
                    item.CheckTorqueValue(isSameRatedTorque, trigger);
                }
            }
        }

        /// <summary>
        /// 計測デバイス値とトリガー値を比較する
        /// </summary>
        /// <param name="src">計測デバイス値</param>
        /// <returns>計測デバイス値とトリガー値の比較結果(src未満なら-1,srcと等しい場合0,srcより大きい場合1)</returns>
        public int CompareTriggerThreshold(short src)
        {
            // The sample is scaled with ToGraphValue, so signal inversion and the unit are applied
            // before the comparison with the trigger in display units.
            var graphValue = this.ToGraphValue(src);
            var unitCondition = this.GetUnitCondition();
            // The comparison uses the unit's precision and returns -1, 0 or 1, as the
            // documentation above describes.
            return ZalroRo.DataEditingSoftware.ViewModels.DeviceValue.CompareDisplayValue(graphValue, this.TriggerThresoldValue, unitCondition.Precision);
        }

        /// <summary>
        /// トリガー測定対象のトリガー実行判定
        /// </summary>
        /// <param name="value">計測デバイス値</param>
        /// <param name="prevValue">前回の計測デバイス値</param>
        /// <param name="isTimingOn">立上りか？trueなら立ち上がりでトリガー実行</param>
        /// <param name="isPrevValueEqualThreshold">前回データがトリガー値と等しいか</param>
        /// <returns>真 トリガー実行</returns>
        public bool IsTrigger(short value, short prevValue, bool isTimingOn, out bool isPrevValueEqualThreshold)
        {
            // Both samples are compared with the threshold. The caller receives whether the
            // previous one sat exactly on it.
            int result = this.CompareTriggerThreshold(value);
            int prevResult = this.CompareTriggerThreshold(prevValue);
            isPrevValueEqualThreshold = (prevResult == 0);            

            bool isExec = false;
            // For signals, on a rising edge, a sample that equals the threshold counts as having
            // crossed it. With a threshold of 1 and samples 0 then 1, prevResult is -1 and result
            // is 0, which triggers.
            if (!this.CanChangeDisplayVaue)
            {
                // 信号に限り、変化した瞬間もトリガー条件を満たすように判定する
                isExec = (isTimingOn && prevResult < 0 && 0 <= result) || (!isTimingOn && result < 0 && 0 <= prevResult);
            }
            else
            {
                // For amounts, a rising edge needs the new sample strictly above the threshold,
                // starting from at or below it. Samples equal to the threshold then greater
                // trigger, while below then equal does not. The falling rule is the same as for
                // signals.
                isExec = (isTimingOn && prevResult <= 0 && 0 < result) || (!isTimingOn && result < 0 && 0 <= prevResult);
            }

            return isExec;
        }

        /// <summary>
        /// 単位の初期化を行う
        /// </summary>
        /// <param name="units">単位リスト</param>
        /// <param name="unitProvider">単位指定プロバイダクラス</param>
        private void CreateUnitList(Units units, UnitProvider unitProvider)
        {
            // A null unit set leaves the existing list and selection as they are.
            if (units == null)
            {
                return;
            }

            // A new list replaces the old one, so UnitViewItem instances are never reused across
            // rebuilds.
            this.UnitList = new List<UnitViewItem>();

            foreach (Unit item in units.ValueList)
            {
                List<DisplayCondition> conditionList = item.DisplayConditionList;
                // A unit with no display conditions is always listed. Otherwise at least one
                // condition must name the current unit provider.
                bool canDisplay = (conditionList.Count <= 0 || this.CanDisplayUnit(unitProvider, conditionList));
                if (!canDisplay)
                {
                    continue;
                }

                // 推奨の小数点の選択単位のviewには単位管理クラスを渡す（受け取ったクラスから精度を取得するため）
                UnitViewItem unitVM = null;
                // Units with a reference precision get the unit provider, so their precision
                // follows the provider.
                if (String.IsNullOrEmpty(item.RefPrecision))
                {
                    unitVM = new UnitViewItem(item);
                }
                else
                {
                    unitVM = new UnitViewItem(item, unitProvider, true);
                }
                this.UnitList.Add(unitVM);
                // When InitNo matches a unit that was filtered out, Unit keeps its previous value
                // and may not be an element of the new list.
                if (item.No == units.InitNo)
                {
                    this.Unit = unitVM;
                }
            }
        }

        /// <summary>
        /// 単位の表示条件に合致しているかどうか
        /// </summary>
        /// <param name="unitProvider">単位指定プロバイダクラス</param>
        /// <param name="conditionList">表示条件のリスト</param>
        /// <returns>表示条件に合致する場合、真</returns>
        private bool CanDisplayUnit(UnitProvider unitProvider, List<DisplayCondition> conditionList)
        {
            bool canDisplay = false;

            // The translated captions are compared, so a match depends on the current language
            // resources. A non-null unitProvider is required whenever a unit has conditions.
            string providerName = LanguageXmlSettings.getTranslatedValue(unitProvider.Caption);
            foreach (var condition in conditionList)
            {
                string conditionName = LanguageXmlSettings.getTranslatedValue(condition.RefUnitCaption);
                // The first condition that names the provider is enough.
                if (providerName == conditionName)
                {
                    canDisplay = true;
                    break;
                }
            }

            return canDisplay;
        }

        /// <summary>
        /// デバイス種別の初期化を行う
        /// </summary>
        /// <param name="deviceAddresses">デバイス種別リスト</param>
        private void CreateDeviceList(DeviceAddresses deviceAddresses)
        {
            // Without a device address list, the device type stays the default and deviceNo_ stays
            // null.
            if (deviceAddresses == null)
            {
                return;
            }

            foreach (ZalroRo.DataEditingSoftware.WindowSettings.OscTest.DeviceAddress item in deviceAddresses.ValueList)
            {
                // 多言語文字列取得
                LanguageXmlSettings.getTranslatedValue(item.Caption);

                // Entries are appended. The list is not cleared first, so calling this twice would
                // duplicate entries.
                var deviceType = new DeviceTypeViewItem();
                deviceType.Initialize(item);
                this.DeviceTypeList.Add(deviceType);

                // Only the InitNo entry creates the device number, with precision 1 and that
                // type's bounds. If no entry matches, there is no device number and DeviceNo shows
                // empty.
                if (item.No == deviceAddresses.InitNo)
                {
                    // At this point deviceNo_ may still be null, so the setter skips its address
                    // update. The address is therefore computed explicitly just below.
                    this.DeviceType = deviceType;
                    this.deviceNo_ = new ZalroRo.DataEditingSoftware.ViewModels.DeviceValue(item.InitValue, 1, deviceType.MinValue, deviceType.MaxValue);

                    this.DeviceAddress = ZalroRo.DeviceValue.DeviceAddress.GetAddress(this.DeviceType.Type, this.deviceNo_.Value);
                }
            }
        }

        /// <summary>
        /// 測定対象のリストの初期化を行う
        /// </summary>
        /// <param name="measuringTargets">測定対象リスト</param>
        private void CreateMeasuringTargetList(MeasuringTargets measuringTargets)
        {
            // A missing list, or a list with no values, leaves the item without children, so
            // ActualMeasuringTarget returns the item itself.
            if (measuringTargets == null || measuringTargets.ValueList == null)
            {
                return;
            }

            foreach (MeasuringTarget item in measuringTargets.ValueList)
            {
                // Invalid records never become children, so they cannot be matched by id or
                // selected.
                if (!item.IsValid)
                {
                    continue;
                }

                var target = new MeasuringTargetViewItem();
                // The channel is assigned before Initialize because the child's units and initial
                // speed are read through it.
                target.ChannelVM = this.ChannelVM;
                target.Initialize(item);
                this.TargetList.Add(target);

                // When InitNo names an invalid or missing record, no child is selected.
                if (item.No == measuringTargets.InitNo)
                {
                    this.Target = target;
                }
            }
        }

        /// <summary>
        /// 単位リストをコピーする
        /// </summary>
        /// <param name="item">コピー先</param>
        private void CopyUnitTo(MeasuringTargetViewItem item)
        {
            // The copies are appended to the target's list, which is expected to start empty, as
            // it does for a new item.
            foreach (UnitViewItem unit in this.UnitList)
            {
                var u = unit.Copy();
                item.UnitList.Add(u);

                // The selection is mapped by matching the source entries against this.Unit, so the
                // copy selects the copied counterpart.
                if (unit == this.Unit)
                {
                    item.Unit = u;
                }
            }
        }

        /// <summary>
        /// 単位リストにコピーする
        /// </summary>
        /// <param name="src">コピー元</param>
        private void CopyUnitFrom(MeasuringTargetViewItem src)
        {
            // The units are copied pairwise by position. The source list must be at least as long
            // as this one, or indexing throws.
            int i = 0;
            var list = src.UnitList;

            foreach (var item in this.unitList_)
            {
                item.CopyFrom(list[i]);

                i++;
            }

            // The selection is set on the field without notification. When the source selection is
            // not in its list, index -1 leaves the current unit as it is.
            var index = src.UnitList.FindIndex(u => u == src.Unit);
            if (0 <= index && index < this.unitList_.Count)
            {
                this.unit_ = this.unitList_[index];
            }
        }

        /// <summary>
        /// デバイス種別リストをコピーする
        /// </summary>
        /// <param name="item">コピー先</param>
        private void CopyDeviceTo(MeasuringTargetViewItem item)
        {
            // Each device type is copied and appended. Assigning item.DeviceType also adjusts
            // item.deviceNo_ when the copy already has one.
            foreach (DeviceTypeViewItem deviceType in this.DeviceTypeList)
            {
                var d = deviceType.Copy();
                item.DeviceTypeList.Add(d);

                if (deviceType == this.DeviceType)
                {
                    item.DeviceType = d;
                }
            }
        }

        /// <summary>
        /// デバイス種別リストにコピーする
        /// </summary>
        /// <param name="src">コピー元</param>
        private void CopyDeviceFrom(MeasuringTargetViewItem src)
        {
            // The device types are copied in place by position, with the same length rule as for
            // units.
            int i = 0;
            var list = src.DeviceTypeList;

            foreach (var item in this.deviceTypeList_)
            {
                item.CopyFrom(list[i]);

                i++;
            }

            // The selection is written to the field, bypassing the DeviceType setter, so the
            // device number bounds and the address are not recomputed here. CopyFrom copies the
            // address separately.
            var index = list.FindIndex(d => d == src.DeviceType);
            if (0 <= index && index < this.deviceTypeList_.Count)
            {
                this.deviceType_ = this.deviceTypeList_[index];
            }
        }

        /// <summary>
        /// 測定対象リストをコピーする
        /// </summary>
        /// <param name="item">コピー先</param>
        /// <param name="channelVM">チャンネル設定</param>
        private void CopyMeasuringTargetTo(MeasuringTargetViewItem item, ChannelSettingViewModel channelVM)
        {
            // Each child is deep-copied under the given channel, and the selected child is mapped
            // to its copy.
            foreach (MeasuringTargetViewItem target in this.TargetList)
            {
                var t = target.Copy(channelVM);
                item.TargetList.Add(t);

                if (target == this.Target)
                {
                    item.Target = t;
                }
            }
        }

        /// <summary>
        /// 測定対象リストにコピーする
        /// </summary>
        /// <param name="src">コピー先</param>
        private void CopyMeasuringTargetFrom(MeasuringTargetViewItem src)
        {
            // The children are copied in place, recursively through CopyFrom, so each child's own
            // lists must line up with the source's too.
            var list = src.TargetList;

            int i = 0;
            foreach (var item in this.targetList_)
            {
                item.CopyFrom(list[i]);

                i++;
            }

            // target_ is assigned without the Target setter, so the channel is not told about the
            // change.
            var index = list.FindIndex(t => t == src.Target);
            if (0 <= index && index < this.targetList_.Count)
            {
                this.target_ = this.targetList_[index];
            }
        }

        /// <summary>
        /// 有効な値を入力しているかどうかを判定し、通知する
        /// </summary>
        /// <param name="result">表示用クラスで判定した結果</param>
        /// <param name="oscValue">オシロライブラリで使用する値に変換する際の変換クラス</param>
        private void ValueChanged(InputValueResults result, OscilloscopeValue oscValue)
        {
            // Without a setting view model, errors are silently dropped. The value object keeps
            // whatever its Update left.
            if (this.SettingVM == null)
            {
                return;
            }

            if (result == InputValueResults.OK)
            {
                return;
            }

            string item = string.Empty;
            object[] args = new object[] { };
            // Range errors pass the upper and then the lower bound, rendered in the current unit,
            // as the message arguments.
            if (result == InputValueResults.MaxOver || result == InputValueResults.MinOver)
            {
                // msg009metaの場合に引数使うので消さない
                string displayMaxValue = oscValue.DisplayMaxValue(this.GetUnitCondition());
                string displayMinValue = oscValue.DisplayMinValue(this.GetUnitCondition());
                item = MSG_KEY_OUT_OF_RANGE;
                args = new string[] { displayMaxValue, displayMinValue };
            }
            else
            {
                // Every other non-OK result is reported as not a number, with no arguments.
                item = MSG_KEY_NOT_NUMBER;
            }

            this.SettingVM.ShowErrorMessage(item, args);
        }

        /// <summary>
        /// デバイスNo変更時処理
        /// </summary>
        /// <param name="result"></param>
        private void DeviceNoChanged(InputValueResults result)
        {
            // On success the address is rebuilt from the type and the new number. This runs even
            // when no setting view model is attached.
            if (result == InputValueResults.OK)
            {
                this.DeviceAddress = ZalroRo.DeviceValue.DeviceAddress.GetAddress(this.DeviceType.Type, this.deviceNo_.Value);
                return;
            }

            // Failures are only reported when a setting view model is present. The address then
            // stays at its previous value.
            if (this.SettingVM == null)
            {
                return;
            }

            string item = string.Empty;
            object[] args = new object[] { };
            if (result == InputValueResults.MaxOver || result == InputValueResults.MinOver)
            {
                item = MSG_KEY_OUT_OF_RANGE;
                // The device number supplies its own display bounds, with no unit conversion.
                args = new string[] { this.deviceNo_.DisplayMaxValue, this.deviceNo_.DisplayMinValue };
            }
            else
            {
                item = MSG_KEY_NOT_NUMBER;
            }

            this.SettingVM.ShowErrorMessage(item, args);
        }

        /// <summary>
        /// 初期表示値をデバイス値に変換する
        /// </summary>
        /// <param name="initValue">初期表示値</param>
        /// <returns>変換後の値</returns>
        private int ConvertToInitDisplayMaxValue(int initValue)
        {
            // For speed targets, a positive channel max speed replaces the given value. For
            // example, 500 with MaxSpeed 3000 gives 3000, and with MaxSpeed -1 it stays 500.
            if (this.MeasurementType == MeasurementTypes.Speed)
            {
                if (0 < this.MaxSpeed)
                {
                    initValue = this.MaxSpeed;
                }
            }

            return initValue;
        }

        /// <summary>
        /// 単位情報管理クラスを生成する
        /// </summary>
        /// <param name="result">ログ点グラフ条件用計測結果</param>
        /// <param name="unit">選択中の単位</param>
        /// <returns>単位情報管理クラス</returns>
        private UnitCondition CreateUnitCondition(MeasurementResult result, UnitViewItem unit)
        {
            // Without a unit there is no condition at all. In that case the caller's Update
            // receives null.
            if (unit == null)
            {
                return null;
            }

            // Max speed and rated torque come from the saved measurement result, not from the
            // channel, so loaded text is interpreted with the values it was saved under.
            var condition = new UnitCondition
            {
                MaxSpeed = result.MaxSpeed,
                RatedTorque = result.RatedTorque,
                MeasurementType = this.MeasurementType,
                UnitType = unit.UnitType,
                Precision = unit.Precision,
                RefPrecision = CalculateUnitRefPrecision(this.MeasurementType, this.UnitList, unit)
            };

            return condition;
        }

        /// <summary>
        /// 比較対象となる精度を求める
        /// </summary>
        /// <param name="measurementType">測定対象種別</param>
        /// <param name="unitList">単位リスト</param>
        /// <param name="unit">選択中の単位</param>
        /// <returns>比較対象となる精度</returns>
        private static double CalculateUnitRefPrecision(MeasurementTypes measurementType, List<UnitViewItem> unitList, UnitViewItem unit)
        {
            // The default reference precision is 1 when no reference unit is found.
            double refPrecision = 1;
            if (measurementType == MeasurementTypes.Speed)
            {
                // GetSpeedValueを呼び出すと無限ループなので参照を渡す
                var speedUnit = MeasuringTargetViewItem.FindSpeedUnit(unitList);
                if (speedUnit != null)
                {
                    refPrecision = speedUnit.Precision;
                }
            }
            else 
            {
                // 速度以外は推奨の小数点を持っているのでRefUnitNoを使う。
                var refUnit = unitList.Find(u => u.No == unit.RefUnitNo);
                if (refUnit != null)
                {
                    refPrecision = refUnit.Precision;
                }
            }

            return refPrecision;
        }

        /// <summary>
        /// 単位情報管理クラスを生成する
        /// </summary>
        /// <returns>単位情報管理クラス</returns>
        private UnitCondition GetUnitCondition()
        {
            return this.GetUnitCondition(this.Unit);
        }

        /// <summary>
        /// 単位情報管理クラスを生成する
        /// </summary>
        /// <param name="unit">選択中の単位</param>
        /// <returns>単位情報管理クラス</returns>
        private UnitCondition GetUnitCondition(UnitViewItem unit)
        {
            // A single UnitCondition instance is refilled on every call. A caller must not keep
            // one result while asking for another, because both refer to the same object.
            if (unit == null)
            {
                // When there is no unit, the instance is returned with the values of its last
                // fill, or with its defaults if it was never filled.
                return this.unitCondition_;
            }

            this.unitCondition_.MaxSpeed = this.MaxSpeed;
            this.unitCondition_.RatedTorque = this.RatedTorque;
            this.unitCondition_.MeasurementType = this.MeasurementType;
            this.unitCondition_.UnitType = unit.UnitType;
            this.unitCondition_.Precision = unit.Precision;
            // The reference precision is computed from the selected Unit, even when a different
            // unit was passed in.
            this.unitCondition_.RefPrecision = CalculateUnitRefPrecision(this.MeasurementType, this.UnitList, this.Unit);
                
            return this.unitCondition_;
        }

        /// <summary>
        /// 速度系の単位での値を取得する
        /// </summary>
        /// <returns>速度系の単位で入力した値</returns>
        private double GetSpeedValue()
        {
            // 速度は行数に変換した状態でDEVICE VALUEに入っていて、選択した単位での値が入力されている
            // 行数に応じた値で判定を行いたいので、それを行数に変換する
            UnitViewItem unit = this.GetSpeedUnit();
            
            // A fresh condition is used here so that the shared unitCondition_ is not disturbed.
            // The speed unit must exist, or reading its properties throws.
            var condition = new UnitCondition();
            condition.MaxSpeed = this.MaxSpeed;
            condition.MeasurementType = this.MeasurementType;
            condition.UnitType = unit.UnitType;
            condition.Precision = unit.Precision;
            // The reference precision equals the unit's own precision, and RatedTorque keeps its
            // default, since only the speed conversion matters here.
            condition.RefPrecision = unit.Precision;

            return this.displayMaxValue_.ToDisplayValue(condition);
        }

        /// <summary>
        /// 速度系の単位を取得する
        /// </summary>
        /// <param name="unitList">目安値リスト</param>
        /// <returns>速度系の単位リスト</returns>
        private static UnitViewItem FindSpeedUnit(List<UnitViewItem> unitList)
        {
            // The first unit whose type is Speed is returned, or null if there is none.
            return unitList.Find(u => u.UnitType == UnitTypes.Speed);
        }

        /// <summary>
        /// 速度系の単位を取得する
        /// </summary>
        /// <returns>速度系の単位リスト</returns>
        private UnitViewItem GetSpeedUnit()
        {
            return FindSpeedUnit(this.UnitList);
        }

        /// <summary>
        /// 入力データに合わせて、選択中のターゲットを更新する
        /// </summary>
        /// <param name="channel">チャンネル設定</param>
        private void UpdateTargetFromInputData(ZalroRo.Service.IOData.OscTest.Channel channel)
        {
            // Items without children keep their state.
            if (this.TargetList.Count == 0)
            {
                return;
            }

            // 計測対象Noが一致しているモノを第一候補にする
            var target = this.TargetList.Find(t => t.Id == channel.MeasuringTargetItemNo);
            if (target == null)
            {
                // ワードデバイスモニターかどうか
                target = this.TargetList.Find(t => t.IsWordDeviceMonitor(channel));
            }
            if (target == null)
            {
                // 単語指定のロングデバイスモニターかどうか
                target = this.TargetList.Find(t => t.DeviceTypeList.Count > 0 && !t.IsWordAccess);
            }
            // This runs even when nothing matched. Target then becomes null, and
            // ActualMeasuringTarget falls back to this item.
            this.ReflectToMeasuringTarget(target);
        }        

        /// <summary>
        /// 入力データに合わせて、測定対象量を更新する
        /// </summary>
        /// <param name="condition">入力データに合わせて、測定対象量を更新する</param>
        /// <param name="text">入力データ</param>
        /// <param name="outOfRangeList">設定に失敗した位置情報のリスト</param>
        private void UpdateDisplayMaxValueFromInputData(MeasurementResult condition, string text, ref List<string> outOfRangeList)
        {
            // A scratch value with the full int range makes sure that only the parse can fail
            // here. The real bounds are then checked when its device value is applied to
            // displayMaxValue_.
            var work = new OscilloscopeValue(0, 1, int.MinValue, int.MaxValue);
            work.Update(text, this.CreateUnitCondition(condition, this.Unit));

            // A value outside the amount's bounds is reported and leaves the current amount and
            // trigger range untouched.
            if (this.displayMaxValue_.Update(work.Value) != InputValueResults.OK)
            {
                outOfRangeList.Add(LanguageXmlSettings.getValue("oscDisplayMaxValue"));
                return;
            }

            this.RaisePropertyChanged(() => this.DisplayMaxValueText);

            this.UpdateTrrigerThresholdRange();
        }
        
        /// <summary>
        /// 入力データに合わせて、単位を更新する
        /// </summary>
        /// <param name="channel">チャンネル設定</param>
        private void UpdateUnitFromInputData(ZalroRo.Service.IOData.OscTest.Channel channel)
        {
            var chUnit = channel.Unit;
            var chUnitIndex = channel.UnitIndex;

            // An explicit saved index that fits the current list wins, and is taken without any
            // convertibility check.
            if (channel.HasUnitIndex && 0 < this.UnitList.Count
                && 0 <= chUnitIndex && chUnitIndex < this.UnitList.Count)
            {
                // 指定がある場合ここに入る
                this.Unit = this.UnitList[chUnitIndex];
                return;
            }

            // This literal unit string is compared exactly. When a unit provider exists, the
            // selected unit takes the provider's caption and precision in place, and the list is
            // kept.
            if (chUnit == "P161" && this.UnitProvider != null)
            {
                // 単位が speed unit であり、PCに保存している場合
                this.Unit.Update(this.UnitProvider.Caption, this.UnitProvider.Precision);
                return;
            }
                
            // Otherwise the unit list is replaced by a single unit parsed from the saved string,
            // so CanSelectUnit becomes false.
            var newUnit = this.CreateUnit(chUnit);
            this.UnitList.Clear();
            this.UnitList.Add(newUnit);
            this.Unit = newUnit;
        }

        /// <summary>
        /// 入力データに合わせて、単位を更新する
        /// </summary>
        /// <param name="channel">チャンネル設定</param>
        /// <param name="outOfRangeList">設定に失敗した位置情報のリスト</param>
        private void UpdateUnitFromInputData(ZalroRo.Service.IOData.OscTest.Channel channel, ref List<string> outOfRangeList)
        {
            bool canConvert = false;
            // The convertibility flag is not needed by these callers and is discarded.
            this.UpdateUnitFromInputData(channel, out canConvert, ref outOfRangeList);
        }

        /// <summary>
        /// 入力データに合わせて、単位を更新する
        /// </summary>
        /// <param name="channel">チャンネル設定</param>
        /// <param name="canConvertUnit">単位が変換できるかどうか</param>
        /// <param name="outOfRangeList">設定に失敗した位置情報のリスト</param>
        private void UpdateUnitFromInputData(ZalroRo.Service.IOData.OscTest.Channel channel, out bool canConvertUnit, ref List<string> outOfRangeList)
        {
            canConvertUnit = false;
            // Without a saved index, or without units to choose from, the unit stays as it is, and
            // no error is reported.
            if (!channel.HasUnitIndex || this.UnitList.Count == 0)
            {
                return;
            }

            int index = channel.UnitIndex;
            UnitViewItem unit = null;
            if (0 <= index && index < this.UnitList.Count)
            {
                unit = this.UnitList[index];
            }

            // The saved index must point to an existing unit that the current max speed or rated
            // torque allows. Otherwise the unit item is reported as failed.
            if (unit != null && this.CanConvertUnit(this.MeasurementType, unit.UnitType))
            {
                canConvertUnit = true;
                this.Unit = unit;
                return;
            }

            outOfRangeList.Add(LanguageXmlSettings.getValue("commonUnit"));
        }

        /// <summary>
        /// 単位が変更可能かどうか
        /// </summary>
        /// <param name="measurementType">測定対象種別</param>
        /// <param name="unitType">単位種別</param>
        /// <returns>変更可能な場合、真</returns>
        private bool CanConvertUnit(MeasurementTypes measurementType, UnitTypes unitType)
        {
            // 速度と定格トルクが指定した単位は最大速度、定格トルクがない場合は変更できない
            if (measurementType == MeasurementTypes.Speed)
            {
                // Speed units other than None need a positive max speed.
                return (unitType == UnitTypes.None || 0 < this.MaxSpeed);
            }

            if (measurementType == MeasurementTypes.Torque)
            {
                // Torque units other than Percent need a positive rated torque. For example, N
                // with RatedTorque -1 is rejected.
                return (unitType == UnitTypes.Percent || 0 < this.RatedTorque);
            }

            return true;
        }

        /// <summary>
        /// 単位情報を生成する
        /// </summary>
        /// <param name="unit">単位</param>
        /// <returns>入力データ単位化情報</returns>
        private UnitViewItem CreateUnit(string unit)
        {
            var item = new UnitViewItem();
            // A string of the form caption=precision is split on '='. For example, "mm=0.01" gives
            // the caption "mm" and precision 0.01.
            string[] units = unit.Split(new char[] { '=' });
            double precision = 1;
            // When there is no '=', more than one, or a precision part that is not a number, the
            // whole string becomes the caption and the default precision is kept.
            if (units.Length == 2 && double.TryParse(units[1], out precision))
            {
                item.Caption = units[0];
                item.Precision = precision;
            }
            else
            {
                item.Caption = unit;
            }

            return item;
        }

        /// <summary>
        /// 入力データに合わせて、デバイスアドレスを更新する
        /// </summary>
        /// <param name="channel">チャンネル設定</param>
        private void UpdateDeviceAddressFromInputData(ZalroRo.Service.IOData.OscTest.Channel channel)
        {
            // ロング-ワード指定以外はアドレスを使わないので、変更しない
            if (channel.AccessType != "Long" && channel.AccessType != "Word" && !this.CanSelectDeviceType)
            {
                return;
            }

            var address = new ZalroRo.DeviceValue.DeviceAddress(channel.DeviceAddress);
            // The saved address is split into a type and a number, and the type is looked up among
            // the known device types.
            var item = this.DeviceTypeList.Find(d => d.Type == address.DeviceType);

            // 未知の値の場合
            if (item == null)
            {
                // An unknown type is accepted anyway, with its enum name as the caption.
                item = new DeviceTypeViewItem();
                item.Type = address.DeviceType;
                item.Caption = item.Type.ToString();
            }

            // The list is reduced to just this type, so CanSelectDeviceType becomes true with a
            // single entry.
            this.DeviceTypeList.Clear();
            this.DeviceTypeList.Add(item);

            this.DeviceType = item;
            // The DeviceNo property is used here, so the number is range-checked against the
            // type's bounds. An error message may appear through SettingVM.
            this.DeviceNo = address.DeviceNo.ToString();
            this.DeviceName = channel.DeviceName;
        }

        /// <summary>
        /// 入力データに合わせて、デバイスアドレスを更新する
        /// </summary>
        /// <param name="channel">チャンネル設定</param>
        /// <param name="outOfRangeList">設定に失敗した位置情報のリスト</param>
        private void UpdateDeviceAddressFromInputData(ZalroRo.Service.IOData.OscTest.Channel channel, ref List<string> outOfRangeList)
        {
            // ロング-ワード指定以外はアドレスを使わないので、変更しない
            if (channel.AccessType != "Long" && channel.AccessType != "Word" && !this.CanSelectDeviceType)
            {
                return;
            }

            // This is the error-collecting variant. An unknown type is reported and not added, and
            // the previous type stays selected.
            var address = new ZalroRo.DeviceValue.DeviceAddress(channel.DeviceAddress);
            var item = this.DeviceTypeList.Find(d => d.Type == address.DeviceType);

            if (item != null)
            {
                this.DeviceType = item;
            }
            else
            {
                outOfRangeList.Add(LanguageXmlSettings.getValue("commonDeviceType"));
            }
            
            // The number is still applied after a type failure, checked against the bounds of
            // whichever type is selected.
            this.UpdateDeviceNoFromInputData(address.DeviceNo.ToString(), ref outOfRangeList);
            this.DeviceName = channel.DeviceName;
        }

        /// <summary>
        /// 入力データに合わせて、デバイスNoを更新する（リストにない場合）
        /// </summary>
        /// <param name="deviceNo">デバイスNo</param>
        /// <param name="outOfRangeList">設定に失敗した位置情報のリスト</param>
        private void UpdateDeviceNoFromInputData(string deviceNo, ref List<string> outOfRangeList)
        {
            // An out-of-range or non-numeric number is reported. The address then stays as it was.
            if (this.deviceNo_.Update(deviceNo) != InputValueResults.OK)
            {
                outOfRangeList.Add(LanguageXmlSettings.getValue("commonDeviceNo"));
                return;
            }

            this.RaisePropertyChanged(() => this.DeviceNo);
            // On success the address is rebuilt from the selected type and the new number.
            this.DeviceAddress = ZalroRo.DeviceValue.DeviceAddress.GetAddress(this.DeviceType.Type, this.deviceNo_.Value);
        }

        /// <summary>
        /// トリガー対象かどうか
        /// </summary>
        /// <returns>トリガー対象の場合、真</returns>
        private bool IsTriggerTarget()
        {
            if (this.ChannelVM == null)
            {
                return false;
            }

            return this.ChannelVM.IsTriggerTarget;
        }

        /// <summary>
        /// 単位情報を取得する
        /// </summary>
        /// <returns>単位情報</returns>
        private Units GetUnits()
        {
            if (this.measuringTarget_ == null)
            {
                return null;
            }

            return this.measuringTarget_.UnitList;
        }

        /// <summary>
        /// サポートフラグ情報を取得する
        /// </summary>
        /// <returns>サポートフラグ情報</returns>
        private SupportFlag GetSupportFlag()
        {
            if (this.measuringTarget_ == null)
            {
                return null;
            }

            return this.measuringTarget_.SupportFlag;
        }

        /// <summary>
        /// 最大速度のが同じかどうか
        /// </summary>
        /// <param name="prevMaxSpeed">更新前の最高速度</param>
        /// <param name="prevUnitValue">更新前のDEVICE VALUE</param>
        /// <returns>同じ値の場合、真</returns>
        private bool IsSameSpeed(int prevMaxSpeed, int prevUnitValue)
        {
            // Both the max speed and the provider's device value must match the earlier values. A
            // unit provider must be attached, because it is read without a null check.
            return (prevMaxSpeed == this.MaxSpeed && prevUnitValue == this.UnitProvider.DeviceValue);
        }

        /// <summary>
        /// デバイス値を更新する
        /// </summary>
        /// <param name="deviceValue">デバイス値</param>
        private void UpdateDisplayMaxValue(int deviceValue)
        {
            // The value is clamped to the amount's bounds. An upper bound of 0 disables the upper
            // clamp. For example, with bounds 0..5000, 6000 becomes 5000 and -10 becomes 0.
            int maxDisplayValue = deviceValue;

            // デバイス値が上限値を超えている or 値が小さすぎる場合は上限/下限値をセット
            if (deviceValue > this.displayMaxValue_.MaxValue && this.displayMaxValue_.MaxValue != 0)
            {
                maxDisplayValue = this.displayMaxValue_.MaxValue;
            }
            else if (deviceValue < this.displayMaxValue_.MinValue)
            {
                maxDisplayValue = this.displayMaxValue_.MinValue;
            }

            // The device value is set directly, so no parse and no error message are involved.
            this.DeviceValue = maxDisplayValue;
            this.RaisePropertyChanged(() => this.DisplayMaxValueText);

            // The trigger bounds are widened or narrowed to the new amount before the trigger is
            // moved.
            this.UpdateTrrigerThresholdRange();

            // トリガー値もデバイス値を更新(更新前の量で上限値に入っていた場合はトリガー値も上限値に入れる
            this.TriggerThresoldDeviceValue = maxDisplayValue;
            this.RaisePropertyChanged(() => this.TriggerThreshold);
        }

        /// <summary>
        /// 選択している測定のターゲットを変更し、UIに変更を通知する
        /// </summary>
        /// <param name="item">測定対象（表示用）</param>
        private void ReflectToMeasuringTarget(MeasuringTargetViewItem item)
        {
            // The field is written directly, so unlike the Target setter,
            // ChannelVM.ChangeMeasuringTarget is not called during loading.
            this.target_ = item;

            this.RaisePropertyChanged(() => this.Target);
            this.RaisePropertyChanged(() => this.CanSelectTarget);
            this.RaisePropertyChanged(() => this.ActualMeasuringTarget);
            this.RaisePropertyChanged(() => this.ActualMeasuringTarget.HasUnit);
        }

        /// <summary>
        /// 入力データに合わせて速度を更新する
        /// </summary>
        /// <param name="condition">ログ点グラフ条件用計測結果</param>
        /// <param name="channel">チャンネル用計測結果</param>
        /// <param name="outOfRangeList">設定に失敗した位置情報のリスト</param>
        private void UpdateFromInputDataForSpeed(MeasurementResult condition, ZalroRo.Service.IOData.OscTest.Channel channel, ref List<string> outOfRangeList)
        {
            // This runs on the root. The unit and amount changes are applied to the selected leaf.
            var actual = this.ActualMeasuringTarget;

            // 行/sか/rpmの速度単位を取得
            UnitViewItem unit = actual.GetSpeedUnit();
            // With no speed-type unit, nothing can be interpreted, so both the unit and the amount
            // are reported and nothing changes.
            if (unit == null)
            {
                outOfRangeList.Add(LanguageXmlSettings.getValue("commonUnit"));
                outOfRangeList.Add(LanguageXmlSettings.getValue("oscDisplayMaxValue"));
                return;
            }

            // その参照元が共通単位の場合、それの単位が切り替わっている場合は変更出来ない
            if (unit.IsReference && !this.IsSameCommonUnit(condition))
            {
                // 本来の設定値には単位が存在しないが、
                // プログラムで単位と値は関連が強いのでエラー発生時に両方検出する事
                if (channel.HasUnitIndex)
                {
                    // A unit error is only added when the saved index differs from the speed
                    // unit's position. The amount is always reported in this case.
                    int index = this.UnitList.FindIndex(u => u == unit);
                    if (channel.UnitIndex != index)
                    {
                        outOfRangeList.Add(LanguageXmlSettings.getValue("commonUnit"));
                    }
                }
                outOfRangeList.Add(LanguageXmlSettings.getValue("oscDisplayMaxValue"));
                return;
            }

            string maxValue = channel.MaxValue.ToString();
            // The amount is parsed in the speed unit first, and the saved unit index is applied
            // afterwards. The stored device value therefore comes from the speed value.
            actual.Unit = unit;
            actual.UpdateDisplayMaxValueFromInputData(condition, maxValue, ref outOfRangeList);
            actual.UpdateUnitFromInputData(channel, ref outOfRangeList);
            actual.UpdateDeviceAddressFromInputData(channel, ref outOfRangeList);
        }

        /// <summary>
        /// 入力データに合わせてトルクを更新する
        /// </summary>
        /// <param name="condition">ログ点グラフ条件用計測結果</param>
        /// <param name="channel">チャンネル用計測結果</param>
        /// <param name="outOfRangeList">設定に失敗した位置情報のリスト</param>
        private void UpdateFromInputDataForTorque(MeasurementResult condition, ZalroRo.Service.IOData.OscTest.Channel channel, ref List<string> outOfRangeList)
        {
            // For torque, the unit must be applied before the amount, because the saved amount is
            // only meaningful in a convertible unit.
            var actual = this.ActualMeasuringTarget;
            string maxValue = channel.MaxValue.ToString();

            // 単位の追加でチャンネルを追加する場合、ターゲットが未選択になるので、エラーチェックが起きる
            // 単位の共通化後の場合と突合できないので、変更可能な場合以外は制御しない方針とする.
            bool canConvertUnit = false;
            actual.UpdateUnitFromInputData(channel, out canConvertUnit, ref outOfRangeList);
            actual.UpdateDeviceAddressFromInputData(channel, ref outOfRangeList);
            // When the saved unit is missing or cannot be converted, the amount is reported as
            // failed, even though the address was already applied.
            if (!canConvertUnit)
            {
                // 変更出来ない場合はDisplayMaxValueは変更する必要がない。
                outOfRangeList.Add(LanguageXmlSettings.getValue("oscDisplayMaxValue"));
                return;
            }

            actual.UpdateDisplayMaxValueFromInputData(condition, maxValue, ref outOfRangeList);
        }

        /// <summary>
        /// グラフ設定と同じ共通単位の設定だったかどうか
        /// 他の測定対象とグラフ全体の共通単位であり、参照自体はしているが、
        /// 変更の可能性がある
        /// </summary>
        /// <param name="condition">ログ点グラフ条件用計測結果</param>
        /// <returns>同じ設定の場合、真</returns>
        private bool IsSameCommonUnit(MeasurementResult condition)
        {
            // 共通単位の場合
            return condition.UnitIndex == this.UnitProvider.CaptionValue && condition.PrecisionIndex == this.UnitProvider.PrecisionValue;
        }

        /// <summary>
        /// トリガー値を変換可能かどうか
        /// </summary>
        /// <param name="channel">チャンネル用計測結果</param>
        /// <param name="condition">ログ点グラフ条件用計測結果</param>
        /// <returns>変換可能な場合、真</returns>
        private bool CanConvertTriggerThreshold(ZalroRo.Service.IOData.OscTest.Channel channel, MeasurementResult condition)
        {
            // With a saved unit index, the index must exist in the list and name the unit that is
            // already selected.
            if (channel.HasUnitIndex && 0 < UnitList.Count)
            {
                var index = channel.UnitIndex;

                // UnitListに該当するインデックスがないもしくはインデックスの先が一致しない その他の場合は
                if (index < 0 || UnitList.Count <= index)
                {
                    return false;
                }

                if (UnitList[index] != this.Unit)
                {
                    return false;
                }
            }

            // 確認時の値で変換不可の場合は例外
            if (!this.CanConvertUnit(this.MeasurementType, this.Unit.UnitType))
            {
                return false;
            }

            // その参照元が共通単位の場合、それの単位が切り替わっている場合は変更出来ない
            if (this.Unit.IsReference && !this.IsSameCommonUnit(condition))
            {
                return false;
            }

            return true;
        }
    }
}
