/*
 * Backs one oscilloscope channel in the settings screen. OnInitialize turns the input channel data
 * into scale and offset pickers and into a list of the valid measuring targets, with one of them
 * selected. The selected target's ActualMeasuringTarget drives the output conversion in
 * ToOutputData, the access type and the UsesScale flag, and the UpdateFromInputData overloads find
 * a target again from saved channel data. When SettingVM is set, MaxSpeed, RatedTorque and
 * UnitProvider are read from it. Changing the target also makes that parent refresh speed, torque,
 * units and the trigger, but only once it is initialized and not opening a file.
 */
using ZalroRo.Application.Xml;
using ZalroRo.Common.Utility;
using ZalroRo.DataEditingSoftware.WindowSettings.OscTest;
using ZalroRo.Service.IOData.OscTest;
using ZalroRo.SystemCommon;
using System.Collections.Generic;
using OutputChannel = ZalroRo.Service.IOData.OscTest.Channel; // 出力用のChannelデータ
using InputChannel = ZalroRo.DataEditingSoftware.WindowSettings.OscTest.Channel; // 入力用のChannelデータ
using ZalroRoException = ZalroRo.SystemCommon.ZalroRoException;

namespace ZalroRo.DataEditingSoftware.ViewModels.OscTest
{
  /// <summary>
  /// チャンネルビューモデル
  /// </summary>
  public class ChannelSettingViewModel : ViewModelBase
  {
    // 旧クラス：OscilloscopeUserControl.xaml.cs 対応

    /// <summary>
    /// イベント番号
    /// </summary>
    private const int LOG_EVENT_ID = 132;

    /// <summary>
    /// 計測ターゲット
    /// </summary>
    private MeasuringTargetViewItem measuringTarget_;

    /// <summary>
    /// 単位オブジェクトプロバイダ
    /// </summary>
    private UnitProvider unitProvider_;

    /// <summary>
    /// ラインカラー
    /// </summary>
    private ViewItemColor lineColor_;


    //----- ビューアイテム用プロパティ -----//

    /// <summary>
    /// 識別子
    /// </summary>
    public int Id { get; set; }

    /// <summary>
    /// 名称
    /// </summary>
    public string ChannelNo { get; set; }

    /// <summary>
    /// IsValidフラグ
    /// </summary>
    public bool IsValid
    {
      get { return isValid_; }
      set
      {
        isValid_ = value;
        // The setter raises a notification every time it is called, even when the value has not
        // changed.
        RaisePropertyChanged(() => IsValid);
      }
    }
    /// <summary>
    /// A new channel starts as valid until OnInitialize, Copy or an input update sets the flag.
    /// </summary>
    private bool isValid_ = true;

    /// <summary>
    /// 計測ターゲットリスト
    /// </summary>
    public List<MeasuringTargetViewItem> MeasuringTargetList
    {
      get { return measuringTargetList_; }
      set { measuringTargetList_ = value; }
    }
    /// <summary>
    /// Holds only targets whose data was valid, so list positions need not match the data's No
    /// values.
    /// </summary>
    private List<MeasuringTargetViewItem> measuringTargetList_ = new List<MeasuringTargetViewItem>();

    /// <summary>
    /// 計測ターゲット
    /// </summary>
    public MeasuringTargetViewItem MeasuringTarget
    {
      get { return measuringTarget_; }
      set
      {
        // The field must be stored before ChangeMeasuringTarget runs, because that method reads
        // ActualMeasuringTarget through this field. ChangeMeasuringTarget runs even when the same
        // target is assigned again.
        measuringTarget_ = value;
        RaisePropertyChanged(() => MeasuringTarget); // 設定変更通知
        ChangeMeasuringTarget();
      }
    }

    /// <summary>
    /// 実計測ターゲット
    /// </summary>
    public MeasuringTargetViewItem ActualMeasuringTarget
    {
      // This is null whenever no target is selected, and most callers below dereference it without
      // checking.
      get { return MeasuringTarget?.ActualMeasuringTarget; }
    }

    /// <summary>
    /// 選択した対象のインデックス
    /// </summary>
    public int[] selectedIndexCh { get; set; }

    /// <summary>
    /// スケール
    /// </summary>
    public ChannelScaleViewItem Scale { get; set; }

    /// <summary>
    /// オフセット
    /// </summary>
    public ChannelScaleViewItem Offset { get; set; }

    /// <summary>
    /// スケール・オフセットの使用可否取得
    /// </summary>
    public bool UsesScale
    {
      // Scale and offset are usable unless the selected target measures a Signal. With no target
      // selected, they count as usable.
      get { return ActualMeasuringTarget == null || ActualMeasuringTarget.MeasurementType != MeasurementTypes.Signal; }
    }

    /// <summary>
    /// オシロスコープ設定ビューモデル
    /// </summary>
    public OscilloscopeSettingViewModel SettingVM { get; set; }

    /// <summary>
    /// 更新フラグ
    /// </summary>
    public bool IsFileOpen { get; set; }

    /// <summary>
    /// 単位オブジェクトプロバイダ
    /// </summary>
    public UnitProvider UnitProvider
    {
      // A parent view model takes precedence, so a value given to the setter is only returned
      // while SettingVM is null.
      get
      {
        // OscilloscopeSettingViewModelが設定されている場合はそちらを返す
        if (SettingVM != null)
        {
          return SettingVM.UnitProvider;
        }

        return unitProvider_;
      }
      // The setter always stores the local field and then asks every target to refresh its unit.
      set
      {
        // UnitProviderを更新
        unitProvider_ = value;
        foreach (var target in MeasuringTargetList)
        {
          target.UpdateUnit();
        }
      }
    }

    /// <summary>
    /// 最大回転数
    /// </summary>
    public int MaxSpeed
    {
      get
      {
        // OscilloscopeSettingViewModelが設定されている場合はそちら返す
        if (SettingVM != null)
        {
          return SettingVM.MaxSpeed;
        }

        return maxSpeed_;
      }
      set { maxSpeed_ = value; }
    }
    /// <summary>
    /// -1 is what MaxSpeed returns until a value is assigned, as long as SettingVM is null.
    /// </summary>
    private int maxSpeed_ = -1;

    /// <summary>
    /// 定格トルク
    /// </summary>
    public float RatedTorque
    {
      get
      {
        // OscilloscopeSettingViewModelが設定されている場合はそちら返す
        if (SettingVM != null)
        {
          return SettingVM.RatedTorque;
        }

        return ratedTorque_;
      }
      set { ratedTorque_ = value; }
    }
    /// <summary>
    /// As with maxSpeed_, -1 is returned only until a value is assigned and while there is no
    /// parent.
    /// </summary>
    private float ratedTorque_ = -1;

    /// <summary>
    /// トリガ値初期値
    /// </summary>
    public int InitTriggerThreshold { get; set; }

    /// <summary>
    /// トリガ対象判定
    /// </summary>
    public bool IsTriggerTarget
    {
      // Returns true only when a parent exists, its trigger exists and is valid, and the trigger's
      // Target is this exact instance. The check uses ==, which is reference equality here, not
      // the overridden Equals, so a copy with equal values does not count.
      get
      {
        // オシロのビューモデルがあるか？
        if (SettingVM == null)
        {
          return false;
        }

        var trigger = SettingVM.Trigger;
        if (trigger == null || !trigger.IsValid)
        {
          return false;
        }

        // 自チャンネルはトリガーに設定されているか？
        return trigger.Target == this;
      }
    }


    //----- ビューアイテム用プロパティ（ここまで）-----//


    /// <summary>
    /// ラインカラー
    /// </summary>
    public ViewItemColor LineColor
    {
      get { return lineColor_; }
      set
      {
        lineColor_ = value;
        RaisePropertyChanged(() => LineColor);
      }
    }


    //----- メソッド -----//
    /// <summary>
    /// コンストラクタ
    /// </summary>
    public ChannelSettingViewModel()
    {
      // 配列要素のチェックボックス状態初期化
      selectedIndexCh = new int[8];
    }

    /// <summary>
    /// 初期化
    /// </summary>
    /// <param name="parameter">パラメータ</param>
    protected override void OnInitialize(object parameter)
    {
      // 入力データから情報を作成
      var inputData = (InputChannel)parameter;
      // The parameter must be an InputChannel; anything else makes the cast throw.
      var graph = inputData.Graph;

      // スケール・オフセット作成
      Scale = new ChannelScaleViewItem(inputData.Caption, graph.ScaleList);
      // Both pickers get the channel caption. Each one preselects the entry whose No equals its
      // list's InitNo.
      Offset = new ChannelScaleViewItem(inputData.Caption, graph.OffsetList);

      // 計測ターゲットを作成
      CreateMeasuringTargetList(inputData.MeasuringTargetList);

      // その他の情報をコピー
      ChannelNo = inputData.Caption;
      // Id keeps the input No unchanged; ToOutputData adds one when writing it back. For example,
      // No 2 here becomes No 3 in the output.
      Id = inputData.No;
      // Goes through the setter, so the view gets a notification for IsValid.
      IsValid = inputData.IsValid;
    }

    /// <summary>
    /// 計測ターゲットのリストを作成
    /// </summary>
    /// <param name="measuringTargets">計測ターゲットリスト</param>
    private void CreateMeasuringTargetList(MeasuringTargets measuringTargets)
    {
      // Invalid target entries are skipped entirely. If the InitNo entry is invalid or absent,
      // MeasuringTarget stays null.
      foreach (var measuringTargetData in measuringTargets.ValueList)
      {
        if (measuringTargetData.IsValid)
        {
          var measuringTarget = new MeasuringTargetViewItem();
          // The back-reference is in place before Initialize runs on the item.
          measuringTarget.ChannelVM = this;
          measuringTarget.Initialize(measuringTargetData);
          MeasuringTargetList.Add(measuringTarget);

          // 初期値の場合はチャンネルの計測ターゲットに設定
          if (measuringTargetData.No == measuringTargets.InitNo)
          {
            // Goes through the property setter, so ChangeMeasuringTarget runs. Its parent updates
            // only happen if SettingVM is already set and initialized.
            MeasuringTarget = measuringTarget;
          }
        }
      }
    }

    /// <summary>
    /// 等価演算
    /// </summary>
    /// <param name="obj">比較対象オブジェクト</param>
    /// <returns>true=等しい, false=等しくない</returns>
    public override bool Equals(object obj)
    {
      var dstVm = obj as ChannelSettingViewModel;
      if (dstVm == null)
      {
        return false;
      }

      // Equality needs the same ChannelNo and Id, and actual targets that compare equal through
      // their own Equals.
      return dstVm.ChannelNo == ChannelNo && dstVm.Id == Id && dstVm.ActualMeasuringTarget.Equals(ActualMeasuringTarget);
    }

    /// <summary>
    /// ハッシュ値を取得
    /// </summary>
    /// <returns>ハッシュ値</returns>
    public override int GetHashCode()
    {
      return base.GetHashCode();
    }

    /// <summary>
    /// コピー
    /// </summary>
    /// <param name="settingVM">オシロスコープ設定ビューモデル</param>
    /// <returns>チャンネルビューモデル</returns>
    public ChannelSettingViewModel Copy(OscilloscopeSettingViewModel settingVM)
    {
      // The copy is not passed through OnInitialize; its fields are filled one by one. settingVM
      // must not be null, because its IsFileOpen is read.
      var copyVM = new ChannelSettingViewModel();
      copyVM.IsValid = IsValid;
      copyVM.Id = Id;
      copyVM.ChannelNo = ChannelNo;
      // Scale and Offset are assigned by reference, so the original and the copy share the same
      // picker objects.
      copyVM.Scale = Scale;
      copyVM.Offset = Offset;
      // At this point the copy's target list is still empty, so the setter's unit refresh loop
      // does nothing.
      copyVM.UnitProvider = UnitProvider;
      copyVM.SettingVM = settingVM; //設定データを格納する親のオシロスコープ設定ビューモデル（Windowと紐づているVM）
      // SettingVM was assigned just above, so the copy's MaxSpeed and RatedTorque getters return
      // the parent's values. The values stored here are only used if SettingVM is cleared.
      copyVM.MaxSpeed = MaxSpeed;
      copyVM.RatedTorque = RatedTorque;
      copyVM.IsFileOpen = settingVM.IsFileOpen;
      copyVM.InitTriggerThreshold = InitTriggerThreshold;

      // Targets are copied last. Selecting the copied target runs the copy's ChangeMeasuringTarget
      // with SettingVM already set.
      CopyMeasuringTargetTo(copyVM);

      return copyVM;
    }

    /// <summary>
    /// コピー
    /// </summary>
    /// <param name="channel">コピー元オブジェクト</param>
    public void CopyFrom(ChannelSettingViewModel channel)
    {
      // Writes backing fields directly, so there are no notifications and ChangeMeasuringTarget
      // does not run. Values read through the source's getters may come from its parent.
      isValid_ = channel.IsValid;
      CopyMeasuringTargetListFrom(channel); // FromViewItem()内で実計測対象用を計算するので、先に行っておく
      maxSpeed_ = channel.MaxSpeed;
      ratedTorque_ = channel.RatedTorque;
      unitProvider_ = channel.UnitProvider;
    }

    /// <summary>
    /// 計測ターゲットリストをコピー
    /// </summary>
    /// <param name="src">計測ターゲットリスト</param>
    public void CopyMeasuringTargetListFrom(ChannelSettingViewModel src)
    {
      // Pairs targets by position, so the source list must have at least as many items as this
      // one.
      var srcList = src.MeasuringTargetList;
      for (var i = 0; i < measuringTargetList_.Count; i++)
      {
        measuringTargetList_[i].CopyFrom(srcList[i]);
      }

      // 計測ターゲット更新
      var no = srcList.FindIndex(t => t == src.MeasuringTarget);
      // The selection is matched by index. If the source selected its third item, this channel
      // selects its own third item. If the source's selection is not in its list (index -1), the
      // current selection is kept. The field is written without a notification.
      if (0 <= no && no < srcList.Count)
      {
        measuringTarget_ = measuringTargetList_[no];
      }
    }

    /// <summary>
    /// 計測ターゲットリストをコピー先へ複製
    /// </summary>
    /// <param name="vm">コピー先チャンネルビューモデル</param>
    private void CopyMeasuringTargetTo(ChannelSettingViewModel vm)
    {
      // A fresh list keeps the copy from sharing the list object. Each target copy is created with
      // vm as its owner.
      vm.MeasuringTargetList = new List<MeasuringTargetViewItem>();
      foreach (var target in MeasuringTargetList)
      {
        var copyTarget = target.Copy(vm);
        copyTarget.CheckInvalidUnit();
        vm.MeasuringTargetList.Add(copyTarget);

        // 選択中の計測ターゲットならコピー先でも選択
        if (target == MeasuringTarget)
        {
          // Matches by reference to the current selection. This goes through vm's setter, so vm's
          // ChangeMeasuringTarget runs for the selected copy.
          vm.MeasuringTarget = copyTarget;
        }
      }
    }

    /// <summary>
    /// 画面から出力用のChannel型へコンバート
    /// </summary>
    /// <returns>出力データ</returns>
    public OutputChannel ToOutputData()
    {
      // 出力データ作成
      var outputData = new OutputChannel();

      // 実計測ターゲットをOutputChannel型へキャスト
      var target = ActualMeasuringTarget;
      // An actual target must be selected. ChannelNo "1" and target caption "Speed" give
      // "1:Speed".
      outputData.Caption = $"{ChannelNo}:{target.Caption}";
      target.ToOutputData(outputData);

      // その他のデータをセット
      outputData.AccessType = ConvertToAccessType();
      outputData.IsValid = IsValid;
      outputData.No = Id + 1; // INIファイルのナンバーが1からはじまるため
      // Offset and scale values come from the currently selected picker entries. Their indexes are
      // -1 if the selection is not in the list.
      outputData.Offset = Offset.Scale.Value;
      outputData.OffsetIndex = Offset.ScaleIndex;
      outputData.Scale = Scale.Scale.Value;
      outputData.ScaleIndex = Scale.ScaleIndex;

      return outputData;
    }

    /// <summary>
    /// 実計測ターゲットからアクセス種別へコンバート
    /// </summary>
    /// <returns>アクセス種別</returns>
    private string ConvertToAccessType()
    {
      // Checks run in priority order. Word access wins even for a Signal target. A Signal gives
      // Bit, any device types give Long, and anything else is Normal.
      if (ActualMeasuringTarget.IsWordAccess)
      {
        // ワード
        return "Word";
      }

      if (ActualMeasuringTarget.MeasurementType == MeasurementTypes.Signal)
      {
        // ビット
        return "Bit";
      }

      if (0 < ActualMeasuringTarget.DeviceTypeList.Count)
      {
        // ロング
        return "Long";
      }

      // 通常
      return "Normal";
    }

    /// <summary>
    /// 入力データから更新
    /// </summary>
    /// <param name="channel">チャンネルデータ</param>
    public void UpdateFromInputData(OutputChannel channel)
    {
      //Nullの場合は、エラーとして返す
      var measuringTarget = FindMeasuringTarget(channel);
      // In this overload a missing target is fatal. The error is logged and then thrown with a
      // message key.
      if (measuringTarget == null)
      {
        Logger.Error(LOG_EVENT_ID, "ChannelSettingViewModel/FindMeasuringTarget is null");
        throw new ZalroRoException("commonOpenFileError");
      }


      // 計測ターゲットを更新
      measuringTarget.UpdateFromInputData(channel);
      // Uses the setter, so ChangeMeasuringTarget runs its parent updates unless the parent is
      // opening a file.
      MeasuringTarget = measuringTarget;

      // その他の値をセット
      IsValid = channel.IsValid;
      // Picker entries are matched by exact double equality. A value with no match leaves the
      // current selection unchanged.
      Scale.UpdateFromInputData(channel.Scale);
      Offset.UpdateFromInputData(channel.Offset);
    }

    /// <summary>
    /// 入力データから更新
    /// </summary>
    /// <param name="condition">計測条件をもった入力データ</param>
    /// <param name="channel">チャンネルデータ（nullの場合はOutOfRangeリストに記録）</param>
    /// <param name="outOfRangeList">OutOfRangeAttributeビューアイテム有効フラグ名リスト</param>
    public void UpdateFromInputData(MeasurementResult condition, OutputChannel channel, ref List<string> outOfRangeList)
    {
      //チャンネルかconditionがnullの場合は、OutOfRangeリストに記録して抜ける。
      if (channel == null || condition == null)
      {
        // A missing channel or missing condition is recorded under the bare channel number, and
        // nothing else is updated.
        outOfRangeList.Add(ChannelNo);
        return;
      }

      // 旧クラス：OscDataLocationType.cs、OscDataLocationTypes.cs 対応


      // 計測ターゲットを取得
      var measuringTarget = FindMeasuringTarget(channel);

      // 取得できなかったら・・・エラー
      if (measuringTarget == null)
      {
        // I/Fデータ取り込み時、INIと出力データの表示対象に相違がある場合
        var displayItemTag = LanguageXmlSettings.getValue("oscDisplayItem");
        // The label for the unmatched item comes from the language settings and is prefixed with
        // the channel number.
        var fullName = $"{ChannelNo}/{displayItemTag}";
        outOfRangeList.Add(fullName);

        return;
      }

      // 計測ターゲットを更新
      var channelOutOfRangeList = new List<string>();
      // Uses a separate list so each entry can be prefixed with the channel. An entry "A" from
      // channel "2" becomes "2/A".
      measuringTarget.UpdateFromInputData(condition, channel, ref channelOutOfRangeList);
      // Selects the target without going through the setter, so no parent updates run on this
      // path. This overload leaves Scale and Offset as they are.
      ReflectToMeasuringTarget(measuringTarget);

      // その他の値をセット
      IsValid = channel.IsValid;

      //相違があった場合は、OutOfRangeリストに記録
      foreach (var item in channelOutOfRangeList)
      {
        var fullName = $"{ChannelNo}/{item}";
        outOfRangeList.Add(fullName);
      }
    }

    /// <summary>
    /// 入力データに対応する計測ターゲットを検索
    /// </summary>
    /// <param name="channel">チャンネルデータ</param>
    /// <returns>MeasuringTargetViewItem</returns>
    private MeasuringTargetViewItem FindMeasuringTarget(OutputChannel channel)
    {
      // 計測ターゲットを取得
      var itemNo = channel.MeasuringTargetItemNo;

      //①対象の識別子をMeasuringTargetViewItem.Id、MeasuringTargetViewItem.TargetListから取得し、
      //  防振制御追加で「idx=3:モータ2回転子位置⇒ロジック渡しは10なので取得できない」

      var item = MeasuringTargetList.Find(t => t.Id == itemNo || t.TargetList.Exists(t2 => t2.Id == itemNo));

      // ②対象が取得できない場合はデバイス情報での対象検索
      //   Word：強制Word対象はデバイス0xFFF0がモータ2回転目小数位置
      //   　　  強制Busy対象はデバイス0xFFF1が回転パターン種別
      //   　　  強制φA対象はデバイス0xFFF3がモータ2回転子位置
      //   Normal or Long：対象と合致
      if (item == null)
        item = MeasuringTargetList.Find(t => t.IsWordDeviceMonitor(channel));
      // The last fallback takes the first target that has device types and is not word access.
      if (item == null)
        item = MeasuringTargetList.Find(t => 0 < t.DeviceTypeList.Count && !t.IsWordAccess); //Nullの場合はWordOfsetなどが引っかかる

      // Null means all three searches failed. The callers above handle that by throwing or by
      // recording the miss.
      return item;
    }

    /// <summary>
    /// ItemをMeasuringTargetViewItemのReflectToMeasuringTargetに反映
    /// </summary>
    /// <param name="item">反映させるItem</param>
    private void ReflectToMeasuringTarget(MeasuringTargetViewItem item)
    {
      //item設定。これで全部のソースバインディングに対して変更通知がもらえるため
      //各々行う必要がなる。（setterをコールした場合）
      measuringTarget_ = item;
      // The field was written directly, so each dependent property has to be notified by hand.
      RaisePropertyChanged(() => MeasuringTarget);
      RaisePropertyChanged(() => ActualMeasuringTarget);

      //スケールの表示が違うため、操作パネルからの単位変更とロジックが違うので注意。
      //setterやReflectUnitを通すと、falseで単位が表示されるので設定が違う、通したくない場合は
      //以下をそのまま記載するしかなさそうでした。
      RaisePropertyChanged(() => ActualMeasuringTarget.HasUnit);
    }

    /// <summary>
    /// 計測ターゲット変更時
    /// </summary>
    public void ChangeMeasuringTarget()
    {
      // 初期化済みかつファイル読み込み中でない場合
      if (SettingVM != null && SettingVM.IsInitialized && !SettingVM.IsFileOpen)
      {
        // 計測ターゲットリストに紐づく最大回転数の更新
        SettingVM.UpdateMaxSpeed();
        // 計測ターゲットリストに紐づく定格トルクの更新
        SettingVM.UpdateRatedTorque();
        // 計測ターゲットリストに紐づく単位の更新
        SettingVM.UpdateUnit();

        //トリガ設定の単位更新・変更が必要か検証し変化あれば通知
        SettingVM.ReflectUnit();

        // ターゲット対象のトリガーなら無効化
        if (IsTriggerTarget)
        {
          // A channel that stops being the trigger target under its new target has its trigger
          // turned off.
          SettingVM.ToTriggerInValid();
        }

        // 最大値の初期化
        ActualMeasuringTarget?.InitializeDisplayMaxValue();
      }

      // These notifications are raised whether or not the parent updates above ran.
      RaisePropertyChanged(() => ActualMeasuringTarget);
      RaisePropertyChanged(() => ActualMeasuringTarget.HasUnit);
    }

    /// <summary>
    /// 設定内容を反映
    /// </summary>
    public void ReflectSetting()
    {
      // 各種更新
      RaisePropertyChanged(() => IsValid);
      // Only raises notifications. It pairs with paths that write backing fields directly, such as
      // CopyFrom.
      RaisePropertyChanged(() => ActualMeasuringTarget);
      RaisePropertyChanged(() => UsesScale);
    }

    /// <summary>
    /// 計測ターゲット対象の単位設定に更新
    /// </summary>
    public void UpdateUnit()
    {
      //各計測ターゲットの単位
      foreach (var target in MeasuringTargetList)
      {
        target.UpdateUnit();
      }

      // Notifies on the list as a whole, since each target's unit may have changed inside it.
      RaisePropertyChanged(() => MeasuringTargetList);
    }

    /// <summary>
    /// 計測可能な最大回転数に関しての更新元の現在値をチェック。有効な範囲に収める。
    /// </summary>
    public void CheckSpeedValue(int prevMaxSpeed, int prevUnitValue, TriggerSettingViewItem trigger)
    {
      foreach (var target in MeasuringTargetList)
      {
        // [Ru:332] MaxSpeedの更新で、最大値をチェックして値を変更しなければならないのは、計測ターゲットの種類にかかわらず目盛り単位が時計/反時計の場合のみ
        target.UpdateUnit();

        // Each target's unit is refreshed first. The target then receives the previous max speed,
        // the previous unit value and the trigger so it can keep its values in range.
        target.CheckSpeedValue(prevMaxSpeed, prevUnitValue, trigger);
      }
    }

    /// <summary>
    /// トルクの更新時の現在値をチェック。有効な範囲に収める。
    /// </summary>
    /// <param name="isSameRatedTorque">変更前のトルク値と変更後のトルク値が同等ならtrue</param>
    public void CheckTorqueValue(bool isSameRatedTorque, TriggerSettingViewItem trigger)
    {
      foreach (var target in MeasuringTargetList)
      {
        // [Ru:332] RatedTorqueの更新で、最大値をチェックして値を変更しなければならないのは、計測ターゲットの種類にかかわらず目盛り単位が時計/反時計の場合のみ
        target.UpdateUnit();

        // Follows the same order as CheckSpeedValue, refreshing the unit first and then passing
        // the torque comparison flag and the trigger to each target.
        target.CheckTorqueValue(isSameRatedTorque, trigger);
      }
    }
  }
}
