using ZalroRo.DataEditingSoftware.WindowSettings.OscTest;
using System.Collections.Generic;

namespace ZalroRo.DataEditingSoftware.ViewModels.OscTest
{
  /// <summary>
  /// チャンネルのスケール＆オフセットビュー情報
  /// </summary>
  public class ChannelScaleViewItem
  {
    /// <summary>
    /// ビューアイテムのキャプション
    /// </summary>
    public string Caption { get; set; }

    /// <summary>
    /// スケール
    /// </summary>
    public ScaleViewItem Scale { get; set; }

    /// <summary>
    /// スケールリスト
    /// </summary>
    public List<ScaleViewItem> ScaleList
    {
      get { return scaleList_; }
      set { scaleList_ = value; }
    }
    private List<ScaleViewItem> scaleList_ = new List<ScaleViewItem>();

    /// <summary>
    /// スケール番号
    /// </summary>
    public int ScaleIndex
    {
      // Returns -1 when Scale is null or is not one of the ScaleList entries; matching is by
      // reference, not by value.
      get { return ScaleList.FindIndex(s => s == Scale); }
    }

    //----- メソッド -----//
    /// <summary>
    /// コンストラクタ
    /// </summary>
    /// <param name="caption">キャプション</param>
    /// <param name="scales">スケールデータリスト</param>
    public ChannelScaleViewItem(string caption, Scales scales)
    {
      // キャプション作成
      Caption = caption;

      // スケールリスト作成
      CreateScaleList(scales);
    }
    /// <summary>
    /// コンストラクタ
    /// </summary>
    /// <param name="caption">キャプション</param>
    /// <param name="offsets">オフセットデータリスト</param>
    public ChannelScaleViewItem(string caption, Offsets offsets)
    {
      // キャプション作成
      Caption = caption;

      // スケールリスト作成
      CreateScaleList(offsets);
    }

    /// <summary>
    /// 入力データから更新
    /// </summary>
    /// <param name="scale">スケール</param>
    public void UpdateFromInputData(double scale)
    {
      // Exact double comparison, so a loaded value must match a list entry exactly. When nothing
      // matches, the current Scale is left unchanged rather than cleared.
      var scaleItem = ScaleList.Find(s => s.Value == scale);
      if (scaleItem != null)
      {
        Scale = scaleItem;
      }
    }

    /// <summary>
    /// スケールリストを作成
    /// </summary>
    /// <param name="scales">スケールデータリスト</param>
    private void CreateScaleList(Scales scales)
    {
      foreach (var scaleData in scales.ValueList)
      {
        var scale = new ScaleViewItem(scaleData.Caption, scaleData.Value);
        ScaleList.Add(scale);
        // When no entry matches InitNo, Scale stays null and ScaleIndex reports -1. When several
        // entries match, the last one wins.
        if (scaleData.No == scales.InitNo)
        {
          Scale = scale;
        }
      }
    }

    /// <summary>
    /// スケールリストを作成
    /// </summary>
    /// <param name="offsets">オフセットデータリスト</param>
    private void CreateScaleList(Offsets offsets)
    {
      // Offsets reuse the same ScaleViewItem type, so ScaleIndex and UpdateFromInputData behave
      // the same way for offsets.
      foreach (var offsetData in offsets.ValueList)
      {
        var scale = new ScaleViewItem(offsetData.Caption, offsetData.Value);
        ScaleList.Add(scale);
        if (offsetData.No == offsets.InitNo)
        {
          Scale = scale;
        }
      }
    }
  }
}
