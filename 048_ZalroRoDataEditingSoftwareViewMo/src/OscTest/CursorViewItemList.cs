/*
 * Groups one cursor's time value with one value per channel. OnInitialize builds a channel value
 * per entry of ChannelList, each taking its precision from that channel's actual target unit, plus
 * a time value with fixed precision. Setting IsValid pushes the flag to the time and to every
 * channel value, so Time must already exist. Update refreshes the precisions by position, and
 * UpdateCursor sets the time from cursor info.
 */
using ZalroRo.Application.Windows.ViewModel;
using ZalroRo.Service.IOData.OscTest;
using System.Collections.Generic;

namespace ZalroRo.DataEditingSoftware.ViewModels.OscTest
{
  /// <summary>
  /// カーソル情報ビューアイテムクラス（時刻＋各チャンネル）
  /// </summary>
  public class CursorViewItemList : ViewModelBase
  {
    //--------------------
    // プロパティ（ビュー用）
    //--------------------
    /// <summary>
    /// 識別子
    /// </summary>
    public int Id { get; set; }

    /// <summary>
    /// IsValidフラグ
    /// </summary>
    public bool IsValid
    {
      get { return isValid_; }
      set
      {
        isValid_ = value;
        RaisePropertyChanged(() => IsValid);

        // 時刻・各チャンネル値の有効状態も更新
        Time.IsValid = IsValid;
        foreach (var item in ChannelValueList)
        {
          item.IsValid = IsValid;
        }
      }
    }
    private bool isValid_;

    // 選択フラグ
    public bool IsSelected
    {
      get { return isSelected_; }
      set
      {
        isSelected_ = value;
        RaisePropertyChanged(() => IsSelected);
      }
    }
    private bool isSelected_;

    /// <summary>
    /// キャプション
    /// </summary>
    public string Caption { get; set; }

    /// <summary>
    /// 値リスト
    /// </summary>
    public List<CursorViewItem> ChannelValueList
    {
      get { return channelValueList_; }
      set { channelValueList_ = value; }
    }
    private List<CursorViewItem> channelValueList_ = new List<CursorViewItem>();

    /// <summary>
    /// 時刻
    /// </summary>
    public CursorViewItem Time { get; set; }

    /// <summary>
    /// チャンネルリスト
    /// </summary>
    public List<ChannelSettingViewModel> ChannelList { get; set; }

    /// <summary>
    /// 無効時の表示文字列
    /// </summary>
    public string InvalidDisplayValue { get; set; }

    /// <summary>
    /// カーソル番号
    /// </summary>
    public int Index { get; set; }


    //--------------------
    // メソッド
    //--------------------
    /// <summary>
    /// コンストラクタ
    /// </summary>
    public CursorViewItemList()
    {
    }

    /// <summary>
    /// 初期化
    /// </summary>
    /// <param name="parameter">パラメータ</param>
    protected override void OnInitialize(object parameter)
    {
      // ChannelList must be assigned before initialization, and each channel must have an actual
      // measuring target with a unit.
      base.OnInitialize(parameter);

      // カーソル値ビューアイテム作成
      CreateChannelValueList(ChannelList);

      // 時刻作成
      Time = new CursorViewItem()
      {
        Precision = 0.0001, // 固定
        InvalidDisplayValue = InvalidDisplayValue,
      };
    }

    /// <summary>
    /// カーソルビューアイテムを更新
    /// </summary>
    /// <param name="channelList">チャンネルリスト</param>
    public void Update(List<ChannelSettingViewModel> channelList)
    {
      for (var ch = 0; ch < channelList.Count; ch++)
      {
        // Matches by position, relying on ChannelValueList having been built from a list in the
        // same order with at least as many items.
        ChannelValueList[ch].Precision = channelList[ch].ActualMeasuringTarget.Unit.Precision;
      }
    }

    /// <summary>
    /// カーソル情報の更新
    /// </summary>
    /// <param name="cursorInfo">カーソル情報</param>
    public void UpdateCursor(CursorInfo cursorInfo)
    {
      // Only the time entry is updated from cursor info; channel values are left untouched.
      Time.IsValid = cursorInfo.visible;
      Time.Value = cursorInfo.time;
    }

    //--------------------
    // プライベートメソッド
    //--------------------
    /// <summary>
    /// カーソル値ビューアイテムリスト作成
    /// </summary>
    /// <param name="channelList">チャンネルリスト</param>
    private void CreateChannelValueList(List<ChannelSettingViewModel> channelList)
    {
      // Clearing first means a repeated call rebuilds the list instead of appending to it.
      ChannelValueList.Clear();
      foreach (var channel in channelList)
      {
        var cursorValue = new CursorViewItem()
        {
          Precision = channel.ActualMeasuringTarget.Unit.Precision,
          InvalidDisplayValue = InvalidDisplayValue,
        };
        ChannelValueList.Add(cursorValue);
      }
    }
  }
}
