/*
 * Wraps one oscilloscope measuring-target setting in a bindable item that holds the selected unit,
 * device type, device number, display maximum and trigger threshold, with the maximum and
 * threshold kept as device values. A target may hold child targets built from its setting, and
 * ActualMeasuringTarget follows the selected Target chain down to the leaf whose values are in
 * use. Raw short samples are scaled by the display maximum over 32767 for graphs, CSV output and
 * trigger checks. ToOutputData and the UpdateFromInputData overloads move settings to and from a
 * Channel, and the checked overloads collect the names of fields they could not apply. Ratings
 * such as maximum speed, rated torque and maximum current come through ChannelVM, so it has to be
 * set before initialization for them to take effect.
 */
using ZalroRo.Application.Xml;
using ZalroRo.Common.Mvvm.ViewModel;
using ZalroRo.Common.Utility;
using ZalroRo.DataEditingSoftware.WindowSettings.Oscilloscope;
using ZalroRo.DeviceValue;
using ZalroRo.Service;
using ZalroRo.Service.IOData.Oscilloscope;
using System;
using System.Collections.Generic;
using DeviceAddress = ZalroRo.DeviceValue.DeviceAddress;
using MeasuringTarget = ZalroRo.DataEditingSoftware.WindowSettings.Oscilloscope.MeasuringTarget;
using SupportFlag = ZalroRo.DataEditingSoftware.WindowSettings.SupportFlag;
using Unit = ZalroRo.DataEditingSoftware.WindowSettings.Oscilloscope.Unit;
using Units = ZalroRo.DataEditingSoftware.WindowSettings.Oscilloscope.Units;
using Channel = ZalroRo.Service.IOData.Oscilloscope.Channel;

namespace ZalroRo.DataEditingSoftware.ViewModels.Oscilloscope {
	/// <summary>
	/// 計測対象データのビューモデルクラスです。
	/// </summary>
	public class MeasuringTargetViewItem : ViewModel {
		/// <summary>定義ファイルの有効値項目が65535超えのエラーメッセージKEYです。</summary>
		private const string MSG_KEY_OUT_OF_RANGE = "commonOverIntegerScopeMessage_Limit";
		/// <summary>定義ファイルの有効値項目が整数値でないエラーメッセージKEYです。</summary>
		private const string MSG_KEY_NOT_NUMBER = "commonNotIntegerMessage";
		/// <summary>基準値</summary>
		public const int NORMALIZATION_VALUE = 32767;
		/// <summary>ログ出力のイベントIDです。</summary>
		private const int LOG_EVENT_ID = 101010221;

		/// <summary>表示最大値の表示対象の測定対象のリストです</summary>
		private static readonly List<MeasurementTypes> NO_DISPLAY_VALUE_MEASUREMENT_TYPES = new List<MeasurementTypes>()
			{
				MeasurementTypes.Signal,
				MeasurementTypes.Invalid
			};

		/// <summary>計測対象の設定データです。</summary>
		private ZalroRo.DataEditingSoftware.WindowSettings.Oscilloscope.MeasuringTarget measuringTarget_ = null;
		/// <summary>計測対象の設定に依存する計測対象です。</summary>
		private MeasuringTargetViewItem target_;
		/// <summary>表示最大値の単位付きの値です。</summary>
		private OscilloscopeValue displayMaxValue_;
		/// <summary>デバイス番号の表示値です。</summary>
		private DeviceValue deviceNo_;
		/// <summary>トリガ閾値の単位付きの値です。</summary>
		private OscilloscopeValue triggerThreshold_;
		/// <summary>計測対象のリストです。</summary>
		private List<MeasuringTargetViewItem> targetList_ = new List<MeasuringTargetViewItem>();
		/// <summary>デバイスの単位です。</summary>
		private UnitViewItem unit_ = new UnitViewItem();
		/// <summary>単位のリストです。</summary>
		private List<UnitViewItem> unitList_ = new List<UnitViewItem>();
		/// <summary>デバイス種別です。</summary>
		private DeviceTypeViewItem deviceType_ = new DeviceTypeViewItem();
		/// <summary>デバイス種別のリストです。</summary>
		private List<DeviceTypeViewItem> deviceTypeList_ = new List<DeviceTypeViewItem>();
		/// <summary>デバイス名称です。</summary>
		private string deviceName_ = string.Empty;
		/// <summary>チャンネル表示画面の初期値です。</summary>
		private int initValue_;
		/// <summary>計測対象の設定削除用の単位データのキャッシュインスタンスです。</summary>
		private UnitCondition unitCondition_ = new UnitCondition();
		/// <summary>チャンネル設定画面のビューモデルです。</summary>
		private ZalroRo.DataEditingSoftware.ViewModels.Oscilloscope.ChannelSettingViewModel channelVM_;

		/// <summary>
		/// オブジェクトを初期化します。
		/// </summary>
		public MeasuringTargetViewItem() {
		}

		/// <summary>
		/// ビューアイテムを初期化します。
		/// </summary>
		/// <param name="parameter">初期化パラメータ(計測対象モデルクラス)</param>
		protected override void OnInitialize(object parameter) {
			// The parameter must be a MeasuringTarget setting, and any other type throws an
			// InvalidCastException here. The steps below run in a fixed order: units and devices
			// come first so that Unit and DeviceType exist, then MeasurementType, which
			// ConvertToInitDisplayMaxValue reads.
			measuringTarget_ = (MeasuringTarget)parameter;

			// Starts with the address from the setting. CreateDeviceList replaces it when one of
			// the listed device types is marked as the initial one.
			DeviceAddress = measuringTarget_.DeviceAddress;

			// CreateUnitList selects Unit from the initial number of the setting, and
			// Unit.Precision is read below only after it has run.
			var units = GetUnits();
			CreateUnitList(units, UnitProvider);
			CreateDeviceList(measuringTarget_.DeviceAddressList);
			// Each child target receives this item's ChannelVM before its own initialization, so
			// it sees the same ratings.
			CreateMeasuringTargetList(measuringTarget_.MeasuringTargetList);

			Caption = LanguageXmlSettings.getTranslatedValue(measuringTarget_.Caption);
			// This must be set before the next line because ConvertToInitDisplayMaxValue chooses
			// its value by measurement type.
			MeasurementType = (MeasurementTypes)measuringTarget_.Type;

			// Example: a Speed target with an initial value of 1000 and a MaxSpeed of 3000 from
			// the ChannelVM starts at 3000. Without a ChannelVM, MaxSpeed is -1 and 1000 is kept.
			initValue_ = ConvertToInitDisplayMaxValue(measuringTarget_.InitValue);

			int minValue = measuringTarget_.MinValue;
			int maxValue = measuringTarget_.MaxValue;
			var precision = Unit.Precision;
			// The display maximum is bounded by the setting's minimum and maximum. The trigger
			// threshold is bounded symmetrically by the initial value, so 3000 allows -3000 to
			// 3000, until UpdateTrrigerThresholdRange resets the range from the current maximum.
			displayMaxValue_ = new OscilloscopeValue(initValue_, precision, minValue, maxValue);
			triggerThreshold_ = new OscilloscopeValue(initValue_, precision, -initValue_, initValue_);
		}

		#region プロパティ
		/// <summary>
		/// 計測対象のIDを取得します。
		/// </summary>
		public int Id {
			// Returns -1 until a setting is assigned. UpdateTargetFromInputData matches this value
			// against a channel's saved item number.
			get {
				if (measuringTarget_ == null) {
					return -1;
				}
				return measuringTarget_.No;
			}
		}

		/// <summary>
		/// 信号反転設定の有無を取得します。
		/// </summary>
		public bool IsSignalLogicInversion {
			get { return measuringTarget_ != null && measuringTarget_.IsInversion; }
		}

		/// <summary>
		/// ワードアクセス対象の設定の有無を取得します。
		/// </summary>
		public bool IsWordAccess {
			get { return measuringTarget_ != null && measuringTarget_.IsWordAccess; }
		}

		/// <summary>
		/// 負荷率を計算対象の設定の有無を取得します。
		/// </summary>
		public bool CanCalculateLoadFactor {
			get { return measuringTarget_ != null && measuringTarget_.CanCalculateLoadFactor; }
		}

		/// <summary>
		/// 計測対象を取得または設定します。
		/// </summary>
		public MeasuringTargetViewItem Target {
			get { return target_; }
			set {
				// Notifies CanSelectTarget as well and lets the channel settings react.
				// ReflectToMeasuringTarget writes the field directly and so does not reach that
				// callback.
				target_ = value;
				RaisePropertyChanged(() => Target);
				RaisePropertyChanged(() => CanSelectTarget);
				if (ChannelVM != null) {
					ChannelVM.ChangeMeasuringTarget();
				}
			}
		}

		/// <summary>
		/// 実際の計測対象を取得します。
		/// </summary>
		public MeasuringTargetViewItem ActualMeasuringTarget {
			get {
				// Follows Target links down to the first item with no Target, so with no selection
				// this item itself is returned. The chain must end, because a cycle would loop
				// here forever.
				MeasuringTargetViewItem actual = this;
				while (actual.Target != null) {
					actual = actual.Target;
				}
				return actual;
			}
		}

		/// <summary>
		/// 計測対象の選択用のリストを取得または設定します。
		/// </summary>
		public List<MeasuringTargetViewItem> TargetList {
			get { return targetList_; }
			set {
				targetList_ = value;
				RaisePropertyChanged(() => TargetList);
			}
		}

		/// <summary>
		/// 表示最大値の単位で表示用の値を取得または設定します。
		/// </summary>
		public string DisplayMaxValueText {
			// Formats the stored device value with the current unit condition, so changing Unit
			// changes this text without changing the device value.
			get { return displayMaxValue_.ToDisplayText(GetUnitCondition()); }
			set {
				// The old device value is kept so that a successful edit which really changes the
				// maximum can invalidate the trigger when this channel is the trigger target. An
				// edit that parses to the same device value leaves the trigger alone.
				var oldDeviceValue = displayMaxValue_.Value;
				InputValueResults result = displayMaxValue_.Update(value, GetUnitCondition());
				RaisePropertyChanged(() => DisplayMaxValueText);
				// The trigger range is updated from the maximum even when the update failed. A
				// failure shows an error through the setting view model when one exists.
				UpdateTrrigerThresholdRange();
				ValueChanged(result, displayMaxValue_);

				var newDeviceValue = displayMaxValue_.Value;
				if (result == InputValueResults.Success && oldDeviceValue != newDeviceValue && IsTriggerTarget()) {
					SettingVM.ToTriggerInValid();
				}
			}
		}

		/// <summary>
		/// 表示最大値のデバイス値を取得または設定します。
		/// </summary>
		public int DeviceValue {
			// Setting this raises no property change here. UpdateDisplayMaxValue raises
			// DisplayMaxValueText itself after assigning it.
			get { return displayMaxValue_.Value; }
			set { displayMaxValue_.Value = value; }
		}

		/// <summary>
		/// 表示最大値の単位での表示データを取得します。
		/// </summary>
		public double DisplayMaxValue {
			get { return displayMaxValue_.ToDisplayValue(GetUnitCondition()); }
		}

		/// <summary>
		/// 計測対象の表示用の名称を取得します。
		/// </summary>
		public string Caption { get; set; }

		/// <summary>
		/// 入力が有効かを取得または設定します。
		/// </summary>
		public bool IsValid { get; set; }

		/// <summary>
		/// 計測対象の設定の測定タイプを取得または設定します。
		/// </summary>
		public MeasurementTypes MeasurementType { get; set; }

		/// <summary>
		/// 単位の表示項目を取得または設定します。
		/// </summary>
		public UnitViewItem Unit {
			get { return unit_; }
			set {
				// The maximum and threshold texts depend on the unit, so both are notified along
				// with Unit.
				unit_ = value;
				RaisePropertyChanged(() => Unit);
				RaisePropertyChanged(() => DisplayMaxValueText);
				RaisePropertyChanged(() => TriggerThreshold);
			}
		}

		/// <summary>
		/// 単位のリストを取得または設定します。
		/// </summary>
		public List<UnitViewItem> UnitList {
			get { return unitList_; }
			set { unitList_ = value; }
		}

		/// <summary>
		/// 単位の選択番号を取得します。
		/// </summary>
		public int UnitIndex {
			// The comparison is by reference, so the result is -1 when Unit is not one of the
			// list's instances. An example is the empty item set at construction, which stays
			// selected when no unit matched the initial number.
			get { return UnitList.FindIndex(u => u == Unit); }
		}

		/// <summary>
		/// 単位の選択を可能かを取得します。
		/// </summary>
		public bool CanSelectUnit {
			// A single unit offers nothing to choose, so at least two are required.
			get { return UnitList.Count >= 2; }
		}

		/// <summary>
		/// 単位の変更可能かを取得します。
		/// </summary>
		public bool CanChangeUnit {
			get {
				// A speed unit can change only with a positive maximum speed, and a torque unit
				// only with a positive rated torque. Without a ChannelVM both ratings are -1, so
				// this returns false.
				return (MeasurementType == MeasurementTypes.Speed && MaxSpeed > 0)
					|| (MeasurementType == MeasurementTypes.Torque && RatedTorque > 0);
			}
		}

		/// <summary>
		/// 計測対象に単位が存在するかを取得します。
		/// </summary>
		public bool HasUnit {
			get { return !string.IsNullOrEmpty(Unit.Caption); }
		}

		/// <summary>
		/// 計測対象の選択が可能かを取得します。
		/// </summary>
		public bool CanSelectTarget {
			get { return TargetList.Count > 0; }
		}

		/// <summary>
		/// 表示最大値の変更可否を取得します。
		/// </summary>
		public bool CanChangeDisplayVaue {
			// Signal and Invalid targets have no adjustable display maximum. The same test selects
			// the trigger rule in IsTrigger.
			get { return !NO_DISPLAY_VALUE_MEASUREMENT_TYPES.Contains(MeasurementType); }
		}

		/// <summary>
		/// デバイス種別の表示項目を取得または設定します。
		/// </summary>
		public DeviceTypeViewItem DeviceType {
			get { return deviceType_; }
			set {
				deviceType_ = value;
				RaisePropertyChanged(() => DeviceType);
				// deviceNo_ exists only when the device list had an initial entry or the item was
				// copied. In that case the number is re-ranged to the new type and the address is
				// rebuilt from the type and the number.
				if (deviceNo_ != null) {
					deviceNo_.MinValue = deviceType_.MinValue;
					deviceNo_.MaxValue = deviceType_.MaxValue;
					RaisePropertyChanged(() => DeviceNo);
					DeviceAddress = ZalroRo.DeviceValue.DeviceAddress.GetAddress(DeviceType.Type, deviceNo_.Value);
				}
			}
		}

		/// <summary>
		/// デバイス種別のリストを取得または設定します。
		/// </summary>
		public List<DeviceTypeViewItem> DeviceTypeList {
			get { return deviceTypeList_; }
			set { deviceTypeList_ = value; }
		}

		/// <summary>
		/// デバイス種別の選択番号を取得します。
		/// </summary>
		public int DeviceTypeIndex {
			get { return DeviceTypeList.FindIndex(d => d == DeviceType); }
		}

		/// <summary>
		/// デバイス種別の選択を可能かを取得します。
		/// </summary>
		public bool CanSelectDeviceType {
			get { return DeviceTypeList.Count >= 1; }
		}

		/// <summary>
		/// デバイスNo.の表示用の値を取得または設定します。
		/// </summary>
		public string DeviceNo {
			get {
				if (deviceNo_ == null) {
					return string.Empty;
				}
				return deviceNo_.DisplayText;
			}
			set {
				// Unlike the getter, this requires deviceNo_ to exist. DeviceNoChanged rebuilds
				// the address only on success and otherwise shows an error.
				var result = deviceNo_.Update(value);
				RaisePropertyChanged(() => DeviceNo);
				DeviceNoChanged(result);
			}
		}

		/// <summary>
		/// デバイスNo.のデバイス値を取得または設定します。
		/// </summary>
		public int DeviceNoValue {
			get {
				// Returns -1 when there is no device number, and the setter below does nothing in
				// that case.
				if (deviceNo_ == null) {
					return -1;
				}
				return deviceNo_.Value;
			}
			set {
				if (deviceNo_ == null) {
					return;
				}
				deviceNo_.Value = value;
				// Keeps DeviceAddress in step with the number. UpdateDeviceNoFromInputData assigns
				// this property to itself to run this line.
				DeviceAddress = ZalroRo.DeviceValue.DeviceAddress.GetAddress(DeviceType.Type, deviceNo_.Value);
			}
		}

		/// <summary>
		/// デバイス番号を取得します。
		/// </summary>
		public string DeviceAddress { get; private set; }

		/// <summary>
		/// デバイス名称を取得または設定します。
		/// </summary>
		public string DeviceName {
			get { return deviceName_; }
			set {
				deviceName_ = value;
				RaisePropertyChanged(() => DeviceName);
			}
		}

		/// <summary>
		/// トリガ閾値の表示用の値を取得または設定します。
		/// </summary>
		public string TriggerThreshold {
			// Uses the same unit condition as the display maximum, so the threshold is shown in
			// the selected unit.
			get { return triggerThreshold_.ToDisplayText(GetUnitCondition()); }
			set {
				var result = triggerThreshold_.Update(value, GetUnitCondition());
				RaisePropertyChanged(() => TriggerThreshold);
				// Unlike DisplayMaxValueText, a threshold edit does not change the trigger range
				// or the trigger's validity. It only reports a failed input.
				ValueChanged(result, triggerThreshold_);
			}
		}

		/// <summary>
		/// トリガ閾値のデバイス値です。
		/// </summary>
		public int TriggerThresoldDeviceValue {
			get { return triggerThreshold_.Value; }
			set { triggerThreshold_.Value = value; }
		}

		/// <summary>
		/// トリガ閾値の単位付きの値を取得します。
		/// </summary>
		public double TriggerThresoldValue {
			get { return triggerThreshold_.ToDisplayValue(GetUnitCondition()); }
		}

		/// <summary>
		/// チャンネル設定画面のビューモデルを取得または設定します。
		/// </summary>
		public ChannelSettingViewModel ChannelVM {
			get { return channelVM_; }
			set {
				channelVM_ = value;
				RaisePropertyChanged(() => ChannelVM);
			}
		}

		/// <summary>
		/// オシロ設定画面のビューモデルを取得します。
		/// </summary>
		public OscilloscopeSettingViewModel SettingVM {
			get {
				// SettingVM, UnitProvider and the ratings below are all reached through ChannelVM.
				// Without it they return null, -1 or 0, and the greater-than-zero tests in this
				// class exclude those values.
				if (ChannelVM != null) {
					return ChannelVM.SettingVM;
				}
				return null;
			}
		}

		/// <summary>
		/// 工程能力表示の単位(最大)設定を取得します
		/// </summary>
		public UnitProvider UnitProvider {
			get {
				if (ChannelVM != null) {
					return ChannelVM.UnitProvider;
				}
				return null;
			}
		}

		/// <summary>
		/// 最大速度を取得します。
		/// </summary>
		public int MaxSpeed {
			get {
				if (ChannelVM != null) {
					return ChannelVM.MaxSpeed;
				}
				return -1;
			}
		}

		/// <summary>
		/// 定格トルクを取得します。
		/// </summary>
		public float RatedTorque {
			get {
				if (ChannelVM != null) {
					return ChannelVM.RatedTorque;
				}
				return -1;
			}
		}

		/// <summary>
		/// 最大電流を取得します。
		/// </summary>
		public int MaxCurrent {
			get {
				if (ChannelVM != null) {
					return ChannelVM.MaxCurrent;
				}
				return -1;
			}
		}

		/// <summary>
		/// 初期閾値を取得します。
		/// </summary>
		public int InitTriggerThreshold {
			get {
				if (ChannelVM != null) {
					return ChannelVM.InitTriggerThreshold;
				}
				return 0;
			}
		}
		#endregion

		#region public メソッド
		// ☆[Pattern] Entity
		/// <summary>
		/// 指定されたオブジェクトが、現在のオブジェクトと等しいかどうかを判断します。
		/// </summary>
		/// <param name="obj">現在のオブジェクトと比較するオブジェクト</param>
		/// <returns>指定されたオブジェクトが現在のオブジェクトと等しい場合は true。それ以外の場合は false。 </returns>
		public override bool Equals(object obj) {
			var compare = obj as MeasuringTargetViewItem;
			if (compare == null) {
				return false;
			}
			// この比較はざっくり。
			if (compare.measuringTarget_ == this.measuringTarget_
				&& compare.Caption == this.Caption
				&& compare.DeviceAddress == this.DeviceAddress
				&& compare.IsValid == this.IsValid
				&& compare.MeasurementType == this.MeasurementType) {
				// Each nested reference counts as equal when both sides are the same instance, or
				// when the left one is not null and equals the right by value. Target is compared
				// recursively down its own chain.
				if (compare.Target == this.Target || (compare.Target != null && compare.Target.Equals(this.Target))) {
					if (compare.triggerThreshold_ == this.triggerThreshold_ || (compare.triggerThreshold_ != null && compare.triggerThreshold_.Equals(this.triggerThreshold_))) {
						if (compare.displayMaxValue_ == this.displayMaxValue_ || (compare.displayMaxValue_ != null && compare.displayMaxValue_.Equals(this.displayMaxValue_))) {
							if (compare.DeviceType == this.DeviceType || (compare.DeviceType != null && compare.DeviceType.Equals(this.DeviceType))) {
								if (compare.deviceNo_ == this.deviceNo_ || (compare.deviceNo_ != null && compare.deviceNo_.Equals(this.deviceNo_))) {
									return compare.DeviceName == this.DeviceName;
								}
							}
						}
					}
				}
			}
			return false;
		}

		/// <summary>
		/// ハッシュ値を取得します。
		/// </summary>
		/// <returns>ハッシュ値</returns>
		public override int GetHashCode() {
			return base.GetHashCode();
		}

		/// <summary>
		/// 計測対象の表示項目のインスタンスを複製して取得します。
		/// </summary>
		/// <param name="channelVM">オシロ設定画面のビューモデル</param>
		/// <returns>計測対象の表示項目</returns>
		public MeasuringTargetViewItem Copy(ChannelSettingViewModel channelVM) {
			// Builds a deep copy bound to a new channel view model. The value holders, the unit
			// and device lists and the child targets are copied, while the setting object itself
			// is shared.
			MeasuringTargetViewItem item = new MeasuringTargetViewItem();
			item.measuringTarget_ = this.measuringTarget_;

			// ChannelVM is set first so that the recursive child copies and the Target setter see
			// the new channel.
			item.ChannelVM = channelVM;
			item.Caption = this.Caption;
			item.DeviceAddress = this.DeviceAddress;
			item.deviceName_ = this.DeviceName;
			// Requires an initialized source, because displayMaxValue_ and triggerThreshold_ are
			// created only in OnInitialize.
			item.displayMaxValue_ = this.displayMaxValue_.Copy();
			item.initValue_ = this.initValue_;
			item.MeasurementType = this.MeasurementType;
			item.IsValid = this.IsValid;
			item.triggerThreshold_ = this.triggerThreshold_.Copy();
			// The helpers rebuild each selection by matching instances, so the copy's Unit,
			// DeviceType and Target point into its own new lists.
			CopyUnitTo(item);
			CopyDeviceTo(item);
			CopyMeasuringTargetTo(item, channelVM);
			if (this.deviceNo_ != null) {
				item.deviceNo_ = this.deviceNo_.Copy();
			}

			return item;
		}

		/// <summary>
		/// 計測対象の表示項目のインスタンスをコピーします。
		/// </summary>
		/// <param name="src">コピー元のインスタンス</param>
		public void CopyFrom(MeasuringTargetViewItem src) {
			// Copies values into this item's existing objects instead of replacing them, so the
			// objects this item already references stay the same instances. The lists must line up
			// element by element with the source.
			measuringTarget_ = src.measuringTarget_;

			Caption = src.Caption;
			DeviceAddress = src.DeviceAddress;
			deviceName_ = src.DeviceName;
			if (displayMaxValue_ != null) {
				displayMaxValue_.CopyFrom(src.displayMaxValue_);
			}
			initValue_ = src.initValue_;
			MeasurementType = src.MeasurementType;
			IsValid = src.IsValid;
			if (triggerThreshold_ != null) {
				triggerThreshold_.CopyFrom(src.triggerThreshold_);
			}
			// Selections are restored by position in this item's own lists, and the fields are
			// written directly, so no property changes are raised for Unit, DeviceType or Target.
			CopyUnitFrom(src);
			CopyDeviceFrom(src);
			CopyMeasuringTargetFrom(src);
			// When this item has no device number of its own, the source's device number is not
			// copied.
			if (deviceNo_ != null) {
				deviceNo_.CopyFrom(src.deviceNo_);
			}
		}

		/// <summary>
		/// 計測対象ビューアイテムの値を単位付きの値に変換して取得します。
		/// </summary>
		/// <param name="deviceValue">デバイス値</param>
		/// <returns>単位付きの値</returns>
		public double ToGraphValue(short deviceValue) {
			// Passes the selected unit's type, so the lookup in the overload finds Unit itself.
			return ToGraphValue(deviceValue, Unit.UnitType);
		}

		/// <summary>
		/// 計測対象の単位へ計測データの値を変換して取得します。
		/// </summary>
		/// <param name="deviceValue">デバイス値</param>
		/// <param name="unitType">単位の種別</param>
		/// <returns>グラフデータの値</returns>
		public double ToGraphValue(short deviceValue, UnitTypes unitType) {
			// A requested unit type is used only when several units are selectable and one of them
			// has that type. Otherwise the selected Unit is used.
			UnitViewItem selectedUnit = Unit;
			if (CanSelectUnit) {
				selectedUnit = UnitList.Find(u => u.UnitType == unitType);
				if (selectedUnit == null) {
					selectedUnit = Unit;
				}
			}
			// Signal samples are not scaled. With inversion, a raw 1 gives 0 and every other
			// value, including 0, gives 1. Without inversion the raw value passes through
			// unchanged.
			if (MeasurementType == MeasurementTypes.Signal) {
				if (IsSignalLogicInversion) {
					if (deviceValue == 0x0001) {
						return 0;
					}
					return 1;
				}
				return deviceValue;
			} else {
				// Scales linearly so that 32767 maps to the display maximum in the chosen unit.
				// Example: a maximum shown as 3000 and a sample of 16384 give 16384 * 3000 /
				// 32767, about 1500.05. Negative samples give negative values.
				UnitCondition condition = GetUnitCondition(selectedUnit);
				double maxValue = displayMaxValue_.ToDisplayValue(condition);
				return (deviceValue * maxValue) / NORMALIZATION_VALUE;
			}
		}

		/// <summary>
		/// 計測対象ビューアイテムの値を文字列で取得します。
		/// </summary>
		/// <param name="deviceValue">デバイス値</param>
		/// <returns>単位付きの値</returns>
		public string ToCsvValue(short deviceValue) {
			double displayValue = ToGraphValue(deviceValue);
			double precision = Unit.Precision;
			// A precision that rounds to 1 is formatted through DisplayValueToText with that
			// precision. Any other precision writes the full default double text.
			if (Math.Round(precision) == 1) {// 整数を指定していたら整数表示
				return ZalroRo.DataEditingSoftware.ViewModels.DeviceValue.DisplayValueToText(displayValue, precision);
			}
			return displayValue.ToString();
		}

		/// <summary>
		/// 計測対象ビューアイテムの値を計測対象データクラスのデータに変換します。
		/// </summary>
		/// <param name="channel">計測対象データクラス</param>
		public void ToOutputData(Channel channel) {
			// Writes the settings into the Channel for saving. UpdateFromInputData reads them back
			// in the same shape.
			channel.DeviceAddress = DeviceAddress;
			// When no name is set, DeviceNameSpecified stays as the channel already had it.
			if (!string.IsNullOrEmpty(DeviceName)) {
				channel.DeviceNameSpecified = true;
				channel.DeviceName = DeviceName;
			}

			// HasDeviceType records whether this target offered any device type to choose.
			channel.HasDeviceType = this.DeviceTypeList.Count > 0;
			channel.IsSignal = MeasurementType == MeasurementTypes.Signal;
			channel.IsValid = IsValid;
			double maxValue = DisplayMaxValue;
			UnitViewItem unit = Unit;
			// Signal channels always save a maximum of 0. Speed channels that have a speed unit
			// always save the maximum converted to the speed unit, whatever unit is selected.
			if (channel.IsSignal) {
				maxValue = 0;
			} else if (MeasurementType == MeasurementTypes.Speed && GetSpeedUnit() != null) {
				unit = GetSpeedUnit();
				maxValue = GetSpeedValue();
				channel.SelectedUnitSpecified = true;
			}
			channel.MaxValue = maxValue;
			// MaxDeviceValue is the unscaled stored maximum and does not depend on the unit chosen
			// above.
			channel.MaxDeviceValue = DeviceValue;
			channel.MeasuringTargetItemNo = Id;
			channel.Unit = unit.ToOutputData();
			// UnitIndex is -1 when Unit is not in UnitList, and it is marked as specified only
			// when there was a choice. CsvUnit takes the caption of the selected unit, which for
			// speed can differ from the unit the maximum was saved in.
			channel.UnitIndex = UnitIndex;
			channel.UnitIndexSpecified = UnitList.Count >= 2;
			if (UnitIndex >= 0) {
				channel.CsvUnit = UnitList[UnitIndex].Caption;
			}
		}

		/// <summary>
		/// 計測対象ビューアイテムの値を計測対象データクラスのデータから入力された値に変更します。
		/// </summary>
		/// <param name="channel">計測対象データクラス</param>
		public void UpdateFromInputData(Channel channel) {
			// First selects the child target that matches the channel, then applies the unit,
			// device and maximum to the leaf of the target chain.
			UpdateTargetFromInputData(channel);
			MeasuringTargetViewItem actual = this.ActualMeasuringTarget;
			string maxValue = channel.MaxValue.ToString();
			// A speed maximum is saved in the speed unit, as ToOutputData writes it. The speed
			// unit is therefore selected before the text is parsed, and the saved unit index is
			// applied only afterwards.
			if (actual.MeasurementType == MeasurementTypes.Speed) {
				var speed = actual.GetSpeedUnit();
				if (speed != null) {
					actual.Unit = speed;
					actual.DisplayMaxValueText = maxValue;
					actual.UpdateUnitFromInputData(channel);
					actual.UpdateDeviceAddressFromInputData(channel);
					return;
				}
			}
			// For every other case the saved unit is applied first, so the maximum text is read in
			// that unit.
			actual.UpdateUnitFromInputData(channel);
			actual.UpdateDeviceAddressFromInputData(channel);
			actual.DisplayMaxValueText = channel.MaxValue.ToString();
		}

		/// <summary>
		/// 計測対象ビューアイテムの表示最大値をデバイス値から計算して更新します。
		/// </summary>
		/// <param name="condition">オシロ機器情報のキャッシュ</param>
		/// <param name="channel">計測対象データクラス</param>
		/// <param name="outOfRangeList">表示範囲外の項目名リスト</param>
		public void UpdateFromInputData(MeasurementResult condition, Channel channel, ref List<string> outOfRangeList) {
			// Unlike the other overload, each field that cannot be applied adds its name to
			// outOfRangeList. Speed, Torque and Current have their own paths, and other types fall
			// through to unit, device and then maximum.
			UpdateTargetFromInputData(channel);
			MeasuringTargetViewItem actual = this.ActualMeasuringTarget;
			string maxValue = channel.MaxValue.ToString();
			if (actual.MeasurementType == MeasurementTypes.Speed) {
				UpdateFromInputDataForSpeed(condition, channel, ref outOfRangeList);
				return;
			} else if (actual.MeasurementType == MeasurementTypes.Torque || actual.MeasurementType == MeasurementTypes.Current) {
				UpdateFromInputDataForTorque(condition, channel, ref outOfRangeList);
				return;
			}
			actual.UpdateUnitFromInputData(channel, ref outOfRangeList);
			actual.UpdateDeviceAddressFromInputData(channel, ref outOfRangeList);
			actual.UpdateDisplayMaxValueFromInputData(condition, maxValue, ref outOfRangeList);
		}

		/// <summary>
		/// 計測対象ビューアイテムのトリガ閾値を入力された値に変更します。
		/// </summary>
		/// <param name="channel">計測対象データクラス</param>
		/// <param name="condition">オシロ機器情報のキャッシュデータ</param>
		/// <param name="threshold">トリガ閾値の文字列</param>
		/// <param name="outOfRangeList">表示範囲外の項目名リスト</param>
		public void UpdateTriggerThresholdFromInputData(Channel channel, MeasurementResult condition, string threshold, ref List<string> outOfRangeList) {
			// When the saved unit does not fit the current one, the threshold caption is reported
			// and the threshold is left untouched. This relies on the unit having been applied
			// earlier, which UpdateFromInputData does.
			string captionKey = "oscTriggerThreshold";
			string caption = LanguageXmlSettings.getValue(captionKey);
			if (!CanConvertTriggerThreshold(channel, condition)) {
				outOfRangeList.Add(caption);
				return;
			}
			// A parse or range failure also reports the caption. The range is the one derived from
			// the current display maximum.
			InputValueResults result = triggerThreshold_.Update(threshold, GetUnitCondition());
			if (result != InputValueResults.Success) {
				outOfRangeList.Add(caption);
				return;
			}
			RaisePropertyChanged(() => TriggerThreshold);
		}

		/// <summary>
		/// 表示最大値の初期値を設定します。
		/// </summary>
		public void InitializeDisplayMaxValue() {
			// Recomputes the start value from the latest ratings, so a maximum speed or current
			// known only after initialization replaces the configured value.
			int initValue = ConvertToInitDisplayMaxValue(initValue_);
			// Torque and current maxima are rounded up to a multiple of their leading power of
			// ten, so a MaxCurrent of 1234 gives 2000.
			if (MeasurementType == MeasurementTypes.Torque || MeasurementType == MeasurementTypes.Current) {
				UpdateDisplayMaxValue(initValue, true);
				return;
			}
			UpdateDisplayMaxValue(initValue);
		}

		/// <summary>
		/// 単位項目表示の更新を行います。
		/// </summary>
		public void UpdateUnit() {
			// The index is kept instead of the instance because CreateUnitList builds new
			// UnitViewItem objects. The old choice is restored only when it is still in range;
			// otherwise the list's initial unit stays selected.
			int beforeUnitIndex = UnitIndex;
			var units = GetUnits();
			CreateUnitList(units, UnitProvider);
			RaisePropertyChanged(() => UnitList);
			RaisePropertyChanged(() => CanChangeUnit);
			if (0 <= beforeUnitIndex && beforeUnitIndex < UnitList.Count) {
				Unit = UnitList[beforeUnitIndex];
			}

			// Each child holds its own unit list, so the children are rebuilt as well.
			foreach (MeasuringTargetViewItem target in TargetList) {
				target.UpdateUnit();
			}
		}

		/// <summary>
		/// 表示最大値の下限に従いトリガ閾値の下限を更新します。
		/// </summary>
		public void UpdateTrrigerThresholdRange() {
			// Limits the threshold to plus or minus the display maximum, so a maximum of 3000
			// allows -3000 to 3000.
			int max = displayMaxValue_.Value;
			triggerThreshold_.MinValue = -max;
			triggerThreshold_.MaxValue = max;
			RaisePropertyChanged(() => TriggerThreshold);
		}

		/// <summary>
		/// 単位選択表示の変更前の状態への更新を行います。
		/// </summary>
		public void CheckInvalidUnit() {
			UnitViewItem selectedUnit = this.Unit;
			// A speed target whose ratings no longer allow a non-speed unit falls back to its
			// speed unit.
			if (CanSelectUnit && !CanChangeUnit && MeasurementType == MeasurementTypes.Speed && selectedUnit.UnitType != UnitTypes.Speed) {
				Unit = GetSpeedUnit();
			}
		}

		/// <summary>
		/// オシロスコープ機能の対応状況を取得します。
		/// </summary>
		/// <param name="connectingDevice">通信先の機器</param>
		/// <returns>サポートしていればtrue</returns>
		public bool IsSupported(ConnectingDevice connectingDevice) {
			// A target without a support flag counts as supported. A ServiceException is logged
			// and counts as unsupported.
			SupportFlag supportFlag = this.GetSupportFlag();
			if (supportFlag == null) {
				return true;
			}

			try {
				return StatusProvider.IsSupported(connectingDevice, supportFlag);
			} catch (ServiceException e) {
				Logger.ErrorException(LOG_EVENT_ID, e);
				return false;
			}
		}

		/// <summary>
		/// 追加の絶対エンコーダ位置情報のサポートしているかどうか取得する。
		/// </summary>
		/// <param name="connectingDevice">通信先の種別</param>
		/// <returns>追加の絶対エンコーダ位置情報が対応していればtrue、対応していなければfalse</returns>
		public bool IsAddIOSupported(ConnectingDevice connectingDevice) {
			// Uses this fixed flag instead of the setting's own flag, with the same exception
			// handling as IsSupported.
			SupportFlag supportFlag = new SupportFlag {
				DeviceAddress = "D977",
				Bit = 3,
				DeviceDataSizeValue = 1
			};
			if (supportFlag == null) {
				return true;
			}

			try {
				return StatusProvider.IsSupported(connectingDevice, supportFlag);
			} catch (ServiceException e) {
				Logger.ErrorException(LOG_EVENT_ID, e);
				return false;
			}

		}

		/// <summary>
		/// 定義ファイルのデータがWord設定のモニタ対象として表示可能かを判定します。
		/// </summary>
		/// <param name="channel">定義ファイルのデータ</param>
		/// <returns>表示可能であればtrue、それ以外はfalse</returns>
		public bool IsWordDeviceMonitor(Channel channel) {
			CreateUnit(channel.Unit);
			// Converts the saved maximum to a device value at the current unit's precision. The
			// target is accepted only if it has device types, uses word access and that value lies
			// within its display range.
			var deviceValue = ZalroRo.DataEditingSoftware.ViewModels.DeviceValue.ConvertToDeviceValue(channel.MaxValue, Unit.Precision);
			return DeviceTypeList.Count > 0
				&& IsWordAccess
				&& deviceValue >= displayMaxValue_.MinValue
				&& deviceValue <= displayMaxValue_.MaxValue;
		}

		/// <summary>
		/// 速度情報の更新時のトリガ設定の有効値の更新を行います
		/// </summary>
		/// <param name="prevMaxSpeed">定格回転速度</param>
		/// <param name="prevUnitValue">回転速度データ</param>
		/// <param name="trigger">トリガ設定の表示項目</param>
		public void CheckSpeedValue(int prevMaxSpeed, int prevUnitValue, TriggerSettingViewItem trigger) {
			// Only Speed targets react. TargetSelect targets pass the call to their children, so
			// the whole target tree is visited.
			if (MeasurementType == MeasurementTypes.Speed) {
				// When the maximum speed or the provider's unit value has changed and a maximum
				// speed is known, the display maximum becomes that speed without rounding.
				// IsSameSpeed needs a UnitProvider, so a ChannelVM must be set.
				if (!IsSameSpeed(prevMaxSpeed, prevUnitValue) && MaxSpeed > 0) {
					UpdateDisplayMaxValue(MaxSpeed);
					// trigger.Target must be set. Comparing the leaf of its chain with this item
					// tells whether the trigger uses this channel.
					if (trigger.Target.ActualMeasuringTarget == this) {
						trigger.IsValid = false;
					}
				}

				foreach (MeasuringTargetViewItem target in TargetList) {
					target.CheckSpeedValue(prevMaxSpeed, prevUnitValue, trigger);
				}
			} else if (MeasurementType == MeasurementTypes.TargetSelect) {
				foreach (MeasuringTargetViewItem target in TargetList) {
					target.CheckSpeedValue(prevMaxSpeed, prevUnitValue, trigger);
				}
			}
		}

		/// <summary>
		/// トルク情報⼜は電流情報の更新時のトリガ設定の有効値の更新を行います
		/// </summary>
		/// <param name="prevMaxCurrent">最大電流値</param>
		/// <param name="trigger">トリガ設定の表示項目</param>
		public void CheckMaxCurrentValue(int prevMaxCurrent, TriggerSettingViewItem trigger) {
			if (MeasurementType == MeasurementTypes.Torque || MeasurementType == MeasurementTypes.Current) {
				// Follows the same pattern for Torque and Current, but the new maximum is rounded
				// as in InitializeDisplayMaxValue.
				if (prevMaxCurrent != MaxCurrent && MaxCurrent > 0) {
					UpdateDisplayMaxValue(MaxCurrent, true);
					if (trigger.Target.ActualMeasuringTarget == this) {
						trigger.IsValid = false;
					}
				}

				foreach (MeasuringTargetViewItem target in TargetList) {
					target.CheckMaxCurrentValue(prevMaxCurrent, trigger);
				}
			} else if (MeasurementType == MeasurementTypes.TargetSelect) {
				foreach (MeasuringTargetViewItem target in TargetList) {
					target.CheckMaxCurrentValue(prevMaxCurrent, trigger);
				}
			}
		}

		/// <summary>
		/// 定格トルク情報の更新時のトリガ設定の有効値の更新を行います
		/// </summary>
		/// <param name="isSameRatedTorque">前回の定格トルクが同じか</param>
		/// <param name="trigger">トリガ設定の表示項目</param>
		public void CheckTorqueValue(bool isSameRatedTorque, TriggerSettingViewItem trigger) {
			if (MeasurementType == MeasurementTypes.Torque) {
				// A change of rated torque is acted on only while the N unit is selected. The
				// maximum itself is left as it is, and only the trigger is invalidated.
				if (!isSameRatedTorque && Unit.UnitType == UnitTypes.N && RatedTorque > 0) {
					if (trigger.Target.ActualMeasuringTarget == this) {
						trigger.IsValid = false;
					}
				}

				foreach (MeasuringTargetViewItem target in TargetList) {
					target.CheckTorqueValue(isSameRatedTorque, trigger);
				}
			} else if (MeasurementType == MeasurementTypes.TargetSelect) {
				foreach (MeasuringTargetViewItem target in TargetList) {
					target.CheckTorqueValue(isSameRatedTorque, trigger);
				}
			}
		}

		/// <summary>
		/// トリガ閾値の表示値とデフォルトの表示値の大小関係を取得します。
		/// </summary>
		/// <param name="src">トリガ閾値</param>
		/// <returns>大小関係</returns>
		public int CompareTriggerThreshold(short src) {
			// Converts the raw sample with ToGraphValue and compares it with the threshold in
			// display units, passing the unit precision to CompareDisplayValue.
			var displayValue = ToGraphValue(src);
			var condition = GetUnitCondition();
			return ZalroRo.DataEditingSoftware.ViewModels.DeviceValue.CompareDisplayValue(displayValue, TriggerThresoldValue, condition.Precision);
		}

		/// <summary>
		/// オシロスコープのトリガが発生するか
		/// </summary>
		/// <param name="value">現在値</param>
		/// <param name="prevValue">前回値</param>
		/// <param name="isTimingOn">極性がT.on</param>
		/// <param name="isPrevValueEqualThreshold">前回値がトリガ閾値と等しいか</param>
		/// <returns>トリガ発生フラグ</returns>
		public bool IsTrigger(short value, short prevValue, bool isTimingOn, out bool isPrevValueEqualThreshold) {
			// A negative result is read as below the threshold, zero as equal and a positive
			// result as above.
			var result = CompareTriggerThreshold(value);
			var prevResult = CompareTriggerThreshold(prevValue);
			isPrevValueEqualThreshold = prevResult == 0;

			bool isTrigger = false;
			// On a rising edge, targets with an adjustable maximum fire when the value moves from
			// at or below the threshold to strictly above it. Signal and Invalid targets fire when
			// moving from strictly below to at or above, so with a threshold of 1 a signal going
			// from 0 to 1 fires. Falling edges use one rule for both: from at or above to strictly
			// below.
			if (CanChangeDisplayVaue) {// 表示傾向あり
				isTrigger = (isTimingOn && prevResult <= 0 && result > 0)
					|| (!isTimingOn && result < 0 && prevResult >= 0);
			} else {//表示傾向なし
				isTrigger = (isTimingOn && prevResult < 0 && result >= 0)
					|| (!isTimingOn && result < 0 && prevResult >= 0);
			}
			return isTrigger;
		}
		#endregion

		#region private メソッド
		/// <summary>
		/// 単位のリストを作成します。
		/// </summary>
		/// <param name="units">計測対象の設定の元データ</param>
		/// <param name="unitProvider">単位制御のモデルクラス</param>
		private void CreateUnitList(Units units, UnitProvider unitProvider) {
			// A null unit setting keeps the current list and selection.
			if (units == null) {
				return;
			}
			UnitList = new List<UnitViewItem>();
			foreach (Unit unit in units.ValueList) {
				var dispCondition = unit.DisplayConditionList;
				// A unit without display conditions is always listed. Any other unit is listed
				// only when CanDisplayUnit matches it against the provider, which must then not be
				// null.
				if (dispCondition.Count <= 0 || CanDisplayUnit(unitProvider, dispCondition)) {
					UnitViewItem item = null;
					// A unit with a reference precision is built together with the unit provider.
					if (string.IsNullOrEmpty(unit.RefPrecision)) {
						item = new UnitViewItem(unit);
					} else {
						item = new UnitViewItem(unit, unitProvider, true);
					}
					UnitList.Add(item);
					// The unit whose number equals the initial number becomes Unit. If none
					// matches, the previous Unit instance stays selected even though it is not in
					// the new list.
					if (unit.No == units.InitNo) {
						Unit = item;
					}
				}
			}
		}

		/// <summary>
		/// 単位を表示できるか判定する
		/// </summary>
		/// <param name="unitProvider">単位制御のモデルクラス</param>
		/// <param name="conditionList">単位表示判定条件リスト</param>
		/// <returns>UnitItemを表示出来ればtrue、出来なければfalse</returns>
		private bool CanDisplayUnit(UnitProvider unitProvider, List<DisplayCondition> conditionList) {
			var displayFlag = false;

			// Translated captions are compared, so the provider and a condition match when they
			// translate to the same text. The first match is enough.
			var commonCaption = LanguageXmlSettings.getTranslatedValue(unitProvider.Caption);
			foreach (DisplayCondition condition in conditionList) {
				var unitCaption = LanguageXmlSettings.getTranslatedValue(condition.RefUnitCaption);
				if (commonCaption == unitCaption) {
					displayFlag = true;
					break;
				}

			}
			return displayFlag;
		}

		/// <summary>
		/// デバイス選択のリストを作成します。
		/// </summary>
		/// <param name="deviceAddresses">デバイス選択設定</param>
		private void CreateDeviceList(DeviceAddresses deviceAddresses) {
			// The list is appended to and not cleared. Only the entry with the initial number
			// creates deviceNo_, from its initial value and the type's range, and sets the
			// address. Without such an entry the device number stays null.
			if (deviceAddresses == null) {
				return;
			}
			foreach (ZalroRo.DataEditingSoftware.WindowSettings.Oscilloscope.DeviceAddress deviceAddress in deviceAddresses.ValueList) {
				DeviceTypeViewItem item = new DeviceTypeViewItem();
				item.Initialize(deviceAddress);
				DeviceTypeList.Add(item);
				if (deviceAddress.No == deviceAddresses.InitNo) {
					DeviceType = item;
					this.deviceNo_ = new DeviceValue(deviceAddress.InitValue, 1, item.MinValue, item.MaxValue);
					DeviceAddress = ZalroRo.DeviceValue.DeviceAddress.GetAddress(DeviceType.Type, deviceNo_.Value);
				}
			}
		}

		/// <summary>
		/// 計測対象のリストを作成します。
		/// </summary>
		/// <param name="measuringTargets">計測対象表示の設定情報</param>
		private void CreateMeasuringTargetList(MeasuringTargets measuringTargets) {
			if (measuringTargets == null || measuringTargets.ValueList == null) {
				return;
			}
			foreach (ZalroRo.DataEditingSoftware.WindowSettings.Oscilloscope.MeasuringTarget measuringTarget in measuringTargets.ValueList) {
				// Settings marked invalid are skipped, so list positions can differ from the order
				// of the settings.
				if (measuringTarget.IsValid) {
					MeasuringTargetViewItem item = new MeasuringTargetViewItem();
					item.ChannelVM = this.ChannelVM;
					item.Initialize(measuringTarget);
					TargetList.Add(item);
					if (measuringTarget.No == measuringTargets.InitNo) {
						// Assigning Target notifies ChannelVM when one is set, even during
						// initialization.
						Target = item;
					}
				}
			}
		}

		/// <summary>
		/// 単位の項目の複製を行います。
		/// </summary>
		/// <param name="item">複製先の計測対象の表示項目</param>
		private void CopyUnitTo(MeasuringTargetViewItem item) {
			// The unit copies are added to the new item's existing list, so the copy must start
			// with an empty list, as a new item does.
			foreach (UnitViewItem unit in UnitList) {
				var newUnit = unit.Copy();
				item.UnitList.Add(newUnit);
				if (unit == Unit) {
					item.Unit = newUnit;
				}
			}
		}

		/// <summary>
		/// 単位の項目のコピーを行います。
		/// </summary>
		/// <param name="src">コピー元の計測対象の表示項目</param>
		private void CopyUnitFrom(MeasuringTargetViewItem src) {
			var srcList = src.UnitList;
			// Copies element by element by position. srcList needs at least as many entries as
			// this item's list, and any extra source entries are ignored.
			for (int i = 0; i < unitList_.Count; i++) {
				unitList_[i].CopyFrom(srcList[i]);
			}
			// The source's selection is found by reference, and this item's element at the same
			// position becomes the selection. A selection that is not in the source list leaves
			// unit_ unchanged.
			int index = src.UnitList.FindIndex(u => u == src.Unit);
			if (0 <= index && index < unitList_.Count) {
				unit_ = unitList_[index];
			}
		}

		/// <summary>
		/// デバイス種別の項目の複製を行います。
		/// </summary>
		/// <param name="item">複製先の計測対象の表示項目</param>
		private void CopyDeviceTo(MeasuringTargetViewItem item) {
			foreach (DeviceTypeViewItem deviceType in DeviceTypeList) {
				var newDeviceType = deviceType.Copy();
				item.DeviceTypeList.Add(newDeviceType);
				if (deviceType == DeviceType) {
					item.DeviceType = newDeviceType;
				}
			}
		}

		/// <summary>
		/// デバイス種別の項目のコピーを行います。
		/// </summary>
		/// <param name="src">コピー元の計測対象の表示項目</param>
		private void CopyDeviceFrom(MeasuringTargetViewItem src) {
			var srcList = src.DeviceTypeList;
			// Uses the same positional copy as CopyUnitFrom, applied to device types.
			for (int i = 0; i < deviceTypeList_.Count; i++) {
				deviceTypeList_[i].CopyFrom(srcList[i]);
			}
			var deviceTypeIndex = srcList.FindIndex(d => d == src.DeviceType);
			if (0 <= deviceTypeIndex && deviceTypeIndex < deviceTypeList_.Count) {
				deviceType_ = deviceTypeList_[deviceTypeIndex];
			}
		}

		/// <summary>
		/// 計測対象の項目の複製を行います。
		/// </summary>
		/// <param name="item">複製先の計測対象の表示項目</param>
		/// <param name="channelVM">チャンネル設定の計測対象の表示データ</param>
		private void CopyMeasuringTargetTo(MeasuringTargetViewItem item, ChannelSettingViewModel channelVM) {
			foreach (MeasuringTargetViewItem newItem in TargetList) {
				// Each child copy is deep and bound to the new channel view model. The selected
				// child is matched by reference.
				var newMeasuringTarget = newItem.Copy(channelVM);
				item.TargetList.Add(newMeasuringTarget);
				if (newItem == Target) {
					item.Target = newMeasuringTarget;
				}
			}
		}

		/// <summary>
		/// 計測対象の項目のコピーを行います。
		/// </summary>
		/// <param name="src">コピー元の計測対象の表示項目</param>
		private void CopyMeasuringTargetFrom(MeasuringTargetViewItem src) {
			var srcList = src.TargetList;
			// Calls CopyFrom on each child by position, so the copy recurses through the whole
			// target tree.
			for (int i = 0; i < targetList_.Count; i++) {
				targetList_[i].CopyFrom(srcList[i]);
			}
			var newTargetIndex = srcList.FindIndex(t => t == src.Target);
			if (0 <= newTargetIndex && newTargetIndex < targetList_.Count) {
				target_ = targetList_[newTargetIndex];
			}
		}

		/// <summary>
		/// 定義ファイルから入力された値が変更された際の動作を行います。
		/// </summary>
		/// <param name="result">入力チェックの結果</param>
		/// <param name="oscValue">入力された単位付きの値</param>
		private void ValueChanged(InputValueResults result, OscilloscopeValue oscValue) {
			// Without a setting view model there is nowhere to show an error, so failures are not
			// reported.
			if (SettingVM == null) {
				return;
			}
			if (result == InputValueResults.Success) {
				return;
			}

			var key = string.Empty;
			var args = new object[] { };
			// A range failure shows the limits in display units, maximum first and then minimum.
			// Any other failure shows the not-an-integer message with no arguments.
			if (result == InputValueResults.MaxOver || result == InputValueResults.MinOver) {
				var max = oscValue.DisplayMaxValue(GetUnitCondition());
				var min = oscValue.DisplayMinValue(GetUnitCondition());
				key = MSG_KEY_OUT_OF_RANGE;
				args = new object[]{
					max,
					min
				};
			} else {
				key = MSG_KEY_NOT_NUMBER;
			}

			SettingVM.ShowErrorMessage(key, args);
		}

		/// <summary>
		/// デバイスNo.の表示用の値が変更された際の動作を行います。
		/// </summary>
		/// <param name="result">入力チェックの結果</param>
		private void DeviceNoChanged(InputValueResults result) {
			// A valid number rebuilds the address even without a setting view model, while error
			// messages need one.
			if (result == InputValueResults.Success) {
				DeviceAddress = ZalroRo.DeviceValue.DeviceAddress.GetAddress(DeviceType.Type, deviceNo_.Value);
				return;
			}
			if (SettingVM == null) {
				return;
			}
			var key = string.Empty;
			var args = new object[] { };
			if (result == InputValueResults.MaxOver || result == InputValueResults.MinOver) {
				key = MSG_KEY_OUT_OF_RANGE;
				args = new object[]{
					deviceNo_.DisplayMaxValue,
					deviceNo_.DisplayMinValue
				};
			} else {
				key = MSG_KEY_NOT_NUMBER;
			}
			SettingVM.ShowErrorMessage(key, args);
		}

		/// <summary>
		/// Chooses the start value of the display maximum. Speed targets use a known maximum speed,
		/// Torque and Current targets a known maximum current, and any other case keeps the given
		/// value. The -1 ratings returned without a ChannelVM count as unknown.
		/// </summary>
		private int ConvertToInitDisplayMaxValue(int initValue) {
			if (MeasurementType == MeasurementTypes.Speed && MaxSpeed > 0) {
				initValue = MaxSpeed;
			}
			if (MeasurementType == MeasurementTypes.Torque || MeasurementType == MeasurementTypes.Current) {
				if (MaxCurrent > 0) {
					initValue = MaxCurrent;
				}
			}
			return initValue;
		}

		/// <summary>
		/// Builds a fresh condition from a MeasurementResult, whose speed and torque take the place
		/// of the ChannelVM ratings while a file is read. MaxCurrent is not set here, and a null
		/// unit returns null.
		/// </summary>
		private UnitCondition CreateUnitCondition(MeasurementResult result, UnitViewItem unit) {
			if (unit == null) return null;

			return new UnitCondition()
			{
				MaxSpeed = result.MaxSpeed,
				RatedTorque = result.RatedTorque,
				MeasurementType = this.MeasurementType,
				UnitType = unit.UnitType,
				Precision = unit.Precision,
				RefPrecision = CalculateUnitRefPrecision(MeasurementType, UnitList, unit),
			};
		}

		/// <summary>
		/// Speed targets use the precision of their speed unit. Other targets use the unit whose No
		/// equals the given unit's RefUnitNo. When no such unit exists, the reference precision is
		/// 1.
		/// </summary>
		private static double CalculateUnitRefPrecision(MeasurementTypes measurementType, List<UnitViewItem> unitList, UnitViewItem unit) {
			double refPrecition = 1;
			if (measurementType == MeasurementTypes.Speed) {
				var speedUnit = FindSpeedUnit(unitList);
				if (speedUnit != null) {
					refPrecition = speedUnit.Precision;
				}
			} else {
				var refUnit = unitList.Find(u => u.No == unit.RefUnitNo);
				if (refUnit != null) {
					refPrecition = refUnit.Precision;
				}
			}
			return refPrecition;
		}

		private UnitCondition GetUnitCondition() {
			return GetUnitCondition(this.Unit);
		}

		/// <summary>
		/// Returns the single cached UnitCondition, which is overwritten on every call, so each
		/// result should be used before the next call. A null unit returns the cache unchanged.
		/// </summary>
		private UnitCondition GetUnitCondition(UnitViewItem unit) {
			if (unit == null) {
				return unitCondition_;
			}
			unitCondition_.MaxSpeed = MaxSpeed;
			unitCondition_.RatedTorque = RatedTorque;
			unitCondition_.MaxCurrent = MaxCurrent;
			unitCondition_.MeasurementType = MeasurementType;
			unitCondition_.UnitType = unit.UnitType;
			unitCondition_.Precision = unit.Precision;
			unitCondition_.RefPrecision = CalculateUnitRefPrecision(MeasurementType, UnitList, this.Unit);
			return unitCondition_;
		}

		/// <summary>
		/// Converts the stored maximum into the speed unit using a private condition whose
		/// reference precision is the speed unit's own. The caller must make sure a speed unit
		/// exists.
		/// </summary>
		private double GetSpeedValue() {
			UnitViewItem unit = GetSpeedUnit();
			UnitCondition condition = new UnitCondition();
			condition.MaxSpeed = MaxSpeed;
			condition.MeasurementType = MeasurementType;
			condition.UnitType = unit.UnitType;
			condition.Precision = unit.Precision;
			condition.RefPrecision = unit.Precision;
			return displayMaxValue_.ToDisplayValue(condition);
		}

		/// <summary>
		/// Returns the first unit of the Speed type in the given list, or null if there is none.
		/// </summary>
		private static UnitViewItem FindSpeedUnit(List<UnitViewItem> unitList) {
			return unitList.Find(u => u.UnitType == UnitTypes.Speed);
		}

		private UnitViewItem GetSpeedUnit() {
			return FindSpeedUnit(UnitList);
		}

		/// <summary>
		/// 定義ファイルの値から計測対象を更新を行います。
		/// </summary>
		/// <param name="channel">定義ファイルのデータ</param>
		private void UpdateTargetFromInputData(Channel channel) {
			// With no children there is nothing to select. Otherwise the saved item number is
			// tried first, then a word-access child that can show the saved maximum, then the
			// first child with device types and no word access. If all three fail, the selection
			// becomes null.
			if (TargetList.Count == 0) {
				return;
			}
			var item = TargetList.Find(t => t.Id == channel.MeasuringTargetItemNo);
			if (item == null) {
				item = TargetList.Find(t => t.IsWordDeviceMonitor(channel));
			}
			if (item == null) {
				item = TargetList.Find(t => t.DeviceTypeList.Count > 0 && !t.IsWordAccess);
			}
			ReflectToMeasuringTarget(item);
		}

		/// <summary>
		/// 定義ファイルから表示最大値を更新します。
		/// </summary>
		/// <param name="condition">オシロ機器情報のキャッシュデータ</param>
		/// <param name="text">表示最大値の文字列</param>
		/// <param name="outOfRangeList">表示範囲外の項目名リスト</param>
		private void UpdateDisplayMaxValueFromInputData(MeasurementResult condition, string text, ref List<string> outOfRangeList) {
			// Parses the text into a temporary value with precision 1 and the full int range,
			// converting it through a condition built from the file's MeasurementResult. The
			// resulting device value is then applied to the real maximum, where the range check
			// happens.
			OscilloscopeValue maxValue = new OscilloscopeValue(0, 1, int.MinValue, int.MaxValue);
			maxValue.Update(text, CreateUnitCondition(condition, Unit));
			InputValueResults result = displayMaxValue_.Update(maxValue.Value);
			// An out-of-range value adds the display maximum caption. On success the text and the
			// trigger range are refreshed.
			if (result != InputValueResults.Success) {
				outOfRangeList.Add(LanguageXmlSettings.getValue("oscDisplayMaxValue"));
				return;
			}
			RaisePropertyChanged(() => DisplayMaxValueText);
			UpdateTrrigerThresholdRange();
		}

		/// <summary>
		/// 定義ファイルから単位を更新します。
		/// </summary>
		/// <param name="channel">定義ファイルのデータ</param>
		private void UpdateUnitFromInputData(Channel channel) {
			string unit = channel.Unit;
			int unitIndex= channel.UnitIndex;
			// A saved index within the list selects that unit. Failing that, the literal P161 with
			// a provider updates the current unit in place from the provider's caption and
			// precision. Any other text replaces the whole list with a single unit parsed by
			// CreateUnit.
			if (channel.HasUnitIndex && UnitList.Count > 0
					&& 0 <= unitIndex && unitIndex < UnitList.Count) {
				Unit = UnitList[unitIndex];
			} else if (unit == "P161" && UnitProvider != null) {
				Unit.Update(UnitProvider.Caption, UnitProvider.Precision);
			} else {
				var item = CreateUnit(unit);
				UnitList.Clear();
				UnitList.Add(item);
				Unit = item;
			}
		}

		/// <summary>
		/// 定義ファイルから単位を更新し、表示可能か判定を行います。
		/// </summary>
		/// <param name="channel">定義ファイルのデータ</param>
		/// <param name="outOfRangeList">表示範囲外の項目名リスト</param>
		private void UpdateUnitFromInputData(Channel channel, ref List<string> outOfRangeList) {
			bool canConvertUnit = false;
			UpdateUnitFromInputData(channel, out canConvertUnit, ref outOfRangeList);
		}

		/// <summary>
		/// 定義ファイルから単位を更新し、表示可能か判定を行います。
		/// </summary>
		/// <param name="channel">定義ファイルのデータ</param>
		/// <param name="canConvertUnit">単位の表示可能フラグ</param>
		/// <param name="outOfRangeList">表示範囲外の項目名リスト</param>
		private void UpdateUnitFromInputData(Channel channel, out bool canConvertUnit, ref List<string> outOfRangeList) {
			canConvertUnit = false;
			// Without a saved index or any units, nothing is reported and canConvertUnit stays
			// false.
			if (!channel.HasUnitIndex || UnitList.Count == 0) {
				return;
			}
			int selectUnitIndex = channel.UnitIndex;
			UnitViewItem unit = null;
			if (0 <= selectUnitIndex && selectUnitIndex < UnitList.Count) {
				unit = UnitList[selectUnitIndex];
			}
			// An index outside the list, or a unit the ratings cannot convert to, adds the unit
			// caption and keeps the current Unit.
			if (unit != null && CanConvertUnit(this.MeasurementType, unit.UnitType)) {
				canConvertUnit = true;
				Unit = unit;
				return;
			}
			outOfRangeList.Add(LanguageXmlSettings.getValue("commonUnit"));
		}

		/// <summary>
		/// 引数で設定された単位に単位設定を変更可能かどうか判定する
		/// </summary>
		/// <param name="measurementType">測定種別</param>
		/// <param name="unitType">単位種別</param>
		/// <returns>単位設定の変更が可能であればTrue、出来なければfalse</returns>
		private bool CanConvertUnit(MeasurementTypes measurementType, UnitTypes unitType) {
			// Speed always accepts its own unit and accepts other units only with a positive
			// maximum speed. Torque always accepts percent and accepts other units only with a
			// positive rated torque. Every other type accepts any unit.
			if (measurementType == MeasurementTypes.Speed) {
				return unitType == UnitTypes.Speed || MaxSpeed > 0;
			}
			if (measurementType == MeasurementTypes.Torque) {
				return unitType == UnitTypes.Percent || RatedTorque > 0;
			}
			return true;
		}

		/// <summary>
		/// 文字からUnitViewModelを作る
		/// </summary>
		/// <param name="unit">単位の文字列</param>
		/// <returns>UnitViewModel</returns>
		private UnitViewItem CreateUnit(string unit) {
			UnitViewItem item = new UnitViewItem();
			// Text of the form caption=number sets both, so "A=0.1" gives caption A and precision
			// 0.1. Any other form, including more than one '=' or a number that does not parse in
			// the current culture, becomes the caption as a whole.
			var splits = unit.Split('=');
			var precision = 1d;
			if (splits.Length == 2 && double.TryParse(splits[1], out precision)) {
				item.Caption = splits[0];
				item.Precision = precision;
			} else {
				item.Caption = unit;
			}
			return item;
		}

		/// <summary>
		/// 定義ファイルに記載されたデバイス情報から更新するか判定し、更新を行います。
		/// </summary>
		/// <param name="channel">定義ファイルのデータ</param>
		private void UpdateDeviceAddressFromInputData(Channel channel) {
			// A channel whose access type is neither Long nor Word is skipped when this target
			// offers no device types.
			if ((channel.AccessType != "Long" && channel.AccessType != "Word") && CanSelectDeviceType == false) {
				return;
			}
			DeviceAddress address = new DeviceAddress(channel.DeviceAddress);
			// An unknown type becomes a new item captioned with its type name. Either way, the
			// list is replaced by that single entry.
			var item = DeviceTypeList.Find(d => d.Type == address.DeviceType);
			if (item == null) {
				item = new DeviceTypeViewItem();
				item.Type = address.DeviceType;
				item.Caption = item.Type.ToString();
			}

			DeviceTypeList.Clear();
			DeviceTypeList.Add(item);
			DeviceType = item;
			// Goes through the DeviceNo setter, so the number is range-checked against the new
			// type and a failure shows an error. deviceNo_ must exist.
			DeviceNo = address.DeviceNo.ToString();
			DeviceName = channel.DeviceName;
		}

		/// <summary>
		/// 定義ファイルに記載されたデバイス情報から更新し,表示可能か判定を行います。
		/// </summary>
		/// <param name="channel">定義ファイルのデータ</param>
		/// <param name="outOfRangeList">表示範囲外の項目名リスト</param>
		private void UpdateDeviceAddressFromInputData(Channel channel, ref List<string> outOfRangeList) {
			if ((channel.AccessType != "Long" && channel.AccessType != "Word") && !CanSelectDeviceType) {
				return;
			}
			DeviceAddress address = new DeviceAddress(channel.DeviceAddress);
			// Unlike the overload above, the list is kept. An unknown type is reported, and the
			// number is then checked against the type already selected.
			var item = DeviceTypeList.Find(d => d.Type == address.DeviceType);
			if (item != null) {
				DeviceType = item;
			} else {
				outOfRangeList.Add(LanguageXmlSettings.getValue("commonDeviceType"));
			}

			UpdateDeviceNoFromInputData(address.DeviceNo.ToString(), ref outOfRangeList);

			DeviceName = channel.DeviceName;
		}

		/// <summary>
		/// 定義ファイルに記載されたデバイスNo.の記載を更新し,表示可能か判定を行います。
		/// </summary>
		/// <param name="deviceNo">定義ファイルの元データデバイスNo.の文字列</param>
		/// <param name="outOfRangeList">表示範囲外の項目名リスト</param>
		private void UpdateDeviceNoFromInputData(string deviceNo, ref List<string> outOfRangeList) {
			// deviceNo_ must exist here. A rejected number is reported and leaves the address as
			// it was.
			InputValueResults result = this.deviceNo_.Update(deviceNo);
			if (result != InputValueResults.Success) {
				outOfRangeList.Add(LanguageXmlSettings.getValue("commonDeviceNo"));
				return;
			}
			// Assigning the property to itself runs its setter, which rebuilds DeviceAddress from
			// the type and the new number.
			DeviceNoValue = DeviceNoValue;
			RaisePropertyChanged(() => DeviceNo);
		}

		/// <summary>
		/// 実計測対象であるかを判定を行います。
		/// </summary>
		/// <returns>実計測対象であればtrue、違ければfalse</returns>
		private bool IsTriggerTarget() {
			return ChannelVM != null && ChannelVM.IsTriggerTarget;
		}

		/// <summary>
		/// 単位のリストを取得します。
		/// </summary>
		/// <returns>単位の設定データ</returns>
		private Units GetUnits() {
			if (measuringTarget_ == null) {
				return null;
			}
			return measuringTarget_.UnitList;
		}

		/// <summary>
		/// 対応状況を取得します。
		/// </summary>
		/// <returns>対応状況の設定データ</returns>
		private SupportFlag GetSupportFlag() {
			if (measuringTarget_ == null) {
				return null;
			}
			return measuringTarget_.SupportFlag;
		}

		/// <summary>
		/// 速度の更新確認用の比較処理を行います
		/// </summary>
		/// <param name="prevMaxSpeed">定格回転速度</param>
		/// <param name="prevUnitValue">回転速度データ</param>
		/// <returns>判定結果</returns>
		private bool IsSameSpeed(int prevMaxSpeed, int prevUnitValue) {
			// Needs a UnitProvider, so it is valid only when ChannelVM is set.
			return prevMaxSpeed == MaxSpeed && prevUnitValue == UnitProvider.DeviceValue;
		}

		/// <summary>
		/// トリガ閾値とチャンネル表示の定格のデバイス情報を更新します。
		/// </summary>
		/// <param name="deviceValue">デバイス情報</param>
		/// <param name="round">丸めを行うか(トルク・電流用)</param>
		private void UpdateDisplayMaxValue(int deviceValue, bool round = false) {
			var newDeviceValue = deviceValue;
			if (round) {
				// Rounds the value up to the next multiple of its leading power of ten, for
				// example 1234 gives digit 1000 and (1234 + 999) / 1000 * 1000 = 2000, while 3000
				// stays 3000. The trigger threshold is set to the unrounded value further below,
				// so only the display maximum is rounded.
				var digit = (int)Math.Pow(10, newDeviceValue.ToString().Length - 1);
				newDeviceValue = ((newDeviceValue + digit - 1) / digit) * digit;
			}
			// The unrounded input is compared with the limits, and a limit it exceeds replaces the
			// value. A MaxValue of 0 disables the upper clamp, so with limits of 0 and 0 a value
			// of 5000 is kept.
			if (deviceValue > displayMaxValue_.MaxValue && displayMaxValue_.MaxValue != 0) {
				newDeviceValue = displayMaxValue_.MaxValue;
			} else if (deviceValue < displayMaxValue_.MinValue) {
				newDeviceValue = displayMaxValue_.MinValue;
			}
			this.DeviceValue = newDeviceValue;
			this.RaisePropertyChanged(() => DisplayMaxValueText);
			// The trigger range is widened after the new maximum is stored. In the non-rounding
			// path the threshold is reset to that maximum, in the rounding path to the unrounded
			// value, kept within that maximum.
			UpdateTrrigerThresholdRange();
			TriggerThresoldDeviceValue = round ? Math.Min(deviceValue, newDeviceValue) : newDeviceValue;
			this.RaisePropertyChanged(() => TriggerThreshold);
		}

		/// <summary>
		/// 計測対象を反映します。
		/// </summary>
		/// <param name="item">計測対象</param>
		private void ReflectToMeasuringTarget(MeasuringTargetViewItem item) {
			// Writes the field directly, so unlike the Target setter it does not call
			// ChannelVM.ChangeMeasuringTarget. The leaf-related properties are notified because
			// the chain has changed.
			this.target_ = item;
			RaisePropertyChanged(() => Target);
			RaisePropertyChanged(() => CanSelectTarget);

			RaisePropertyChanged(() => ActualMeasuringTarget);
			RaisePropertyChanged(() => ActualMeasuringTarget.HasUnit);
		}

		/// <summary>
		/// 定義ファイルからモニタ速度⽤の表示最⼤値を更新します。
		/// </summary>
		/// <param name="condition">オシロ機器情報のキャッシュデータ</param>
		/// <param name="channel">計測対象データクラス</param>
		/// <param name="outOfRangeList">表示範囲外の項目名リスト</param>
		private void UpdateFromInputDataForSpeed(MeasurementResult condition, Channel channel, ref List<string> outOfRangeList) {
			// A speed target without a speed unit cannot read the saved maximum, so both the unit
			// and the maximum are reported.
			MeasuringTargetViewItem actual = this.ActualMeasuringTarget;
			UnitViewItem speedUnit = actual.GetSpeedUnit();
			if (speedUnit == null) {
				outOfRangeList.Add(LanguageXmlSettings.getValue("commonUnit"));
				outOfRangeList.Add(LanguageXmlSettings.getValue("oscDisplayMaxValue"));
				return;
			}
			// A speed unit that refers to the common unit needs the file's common unit settings to
			// equal the provider's. If they differ, the maximum is reported, and the unit is
			// reported too when a saved index names a unit other than the speed unit.
			if (speedUnit.IsReference && !IsSameCommonUnit(condition)) {
				if (channel.HasUnitIndex) {
					int speedIndex = UnitList.FindIndex(u => u == speedUnit);
					if (channel.UnitIndex != speedIndex) {
						outOfRangeList.Add(LanguageXmlSettings.getValue("commonUnit"));
					}
				}
				outOfRangeList.Add(LanguageXmlSettings.getValue("oscDisplayMaxValue"));
				return;
			}
			string maxValue = channel.MaxValue.ToString();
			// The speed unit is selected before parsing, matching how ToOutputData saves speed
			// maxima. The saved unit index is applied only afterwards.
			actual.Unit = speedUnit;
			actual.UpdateDisplayMaxValueFromInputData(condition, maxValue, ref outOfRangeList);
			actual.UpdateUnitFromInputData(channel, ref outOfRangeList);
			actual.UpdateDeviceAddressFromInputData(channel, ref outOfRangeList);
		}

		/// <summary>
		/// 定義ファイルからトルク⼜は電流⽤の表示最⼤値を更新します。
		/// </summary>
		/// <param name="condition">オシロ機器情報のキャッシュデータ</param>
		/// <param name="channel">計測対象データクラス</param>
		/// <param name="outOfRangeList">表示範囲外の項目名リスト</param>
		private void UpdateFromInputDataForTorque(MeasurementResult condition, Channel channel, ref List<string> outOfRangeList) {
			MeasuringTargetViewItem actual = this.ActualMeasuringTarget;
			string maxValue = channel.MaxValue.ToString();
			bool canConvertUnit = false;
			// The unit and device are applied first. The maximum is read only when the saved unit
			// can be converted, and otherwise it is reported.
			actual.UpdateUnitFromInputData(channel, out canConvertUnit, ref outOfRangeList);
			actual.UpdateDeviceAddressFromInputData(channel, ref outOfRangeList);
			if (!canConvertUnit) {
				outOfRangeList.Add(LanguageXmlSettings.getValue("oscDisplayMaxValue"));
				return;
			}
			actual.UpdateDisplayMaxValueFromInputData(condition, maxValue, ref outOfRangeList);
		}

		/// <summary>
		/// 定義ファイルの単位名・精度が現在設定されている単位名・単位精度と同⼀であるかを判定します。
		/// </summary>
		/// <param name="condition">オシロ機器情報のキャッシュデータ</param>
		/// <returns>単位名・精度が同⼀であればtrue、異なればfalse</returns>
		private bool IsSameCommonUnit(MeasurementResult condition) {
			// Requires a UnitProvider. Compares the file's unit and precision indexes with the
			// provider's current values.
			return condition.UnitIndex == UnitProvider.CaptionValue
							   && condition.PrecisionIndex == UnitProvider.PrecisionValue;
		}

		/// <summary>
		/// 定義ファイルから読み込んだトリガ閾値が変更できるか判定します。
		/// </summary>
		/// <param name="channel">定義ファイルのデータ</param>
		/// <param name="condition">オシロ機器情報のキャッシュデータ</param>
		/// <returns>単位の表示可能フラグ</returns>
		private bool CanConvertTriggerThreshold(Channel channel, MeasurementResult condition) {
			// A saved unit index must point at the Unit already selected. UpdateFromInputData sets
			// that unit, so this check has to follow it.
			if (channel.HasUnitIndex && UnitList.Count > 0) {
				int selectUnitIndex = channel.UnitIndex;
				if (selectUnitIndex < 0 || UnitList.Count <= selectUnitIndex) {
					return false;
				}
				if (UnitList[selectUnitIndex] != Unit) {
					return false;
				}
			}
			if (!CanConvertUnit(MeasurementType, Unit.UnitType)) {
				return false;
			}
			// A reference unit also needs matching common unit settings, as in
			// UpdateFromInputDataForSpeed.
			if (Unit.IsReference && !IsSameCommonUnit(condition)) {
				return false;
			}
			return true;
		}
		#endregion
	}
}
