/*
 * One device mode entry serialized as a device_mode element: a mode number with an icon path and a
 * tooltip key as attributes. MainToolBarWindowData builds the default list.
 */
using System.Xml.Serialization;

namespace ZalroRo.Application.Data.Files.MainToolBarFile
{
  /// <summary>
  /// デバイスモード
  /// </summary>
  [XmlType("device_mode")]
  public class DeviceMode
  {
    #region ■ メソッド

    /// <summary>
    /// Needed by XmlSerializer; it leaves No at 0 and both strings null.
    /// </summary>
    public DeviceMode() { }

    /// <summary>
    /// 引数付きコンストラクタ
    /// </summary>
    /// <param name="no">番号</param>
    /// <param name="path">パス</param>
    /// <param name="tooltip">ツールチップ</param>
    public DeviceMode(int no, string path=null, string tooltip=null)
    {
      // Path and tooltip default to null, and XmlSerializer leaves out attributes whose string
      // value is null.
      this.no_ = no;
      this.path_ = path;
      this.tooltip_ = tooltip;
    }

    #endregion ■ メソッド

    #region ■ プロパティ

    /// <summary>
    /// デバイスモード番号
    /// </summary>
    [XmlAttribute("no")]
    public int No
    {
      get { return no_; }
      set { no_ = value; }
    }
    
    /// <summary>
    /// パス
    /// </summary>
    [XmlAttribute("icon")]
    public string Path
    {
      get { return path_; }
      set { path_ = value; }
    }

    /// <summary>
    /// ツールチップ
    /// </summary>
    [XmlAttribute("tooltip")]
    public string Tooltip
    {
      get { return tooltip_; }
      set { tooltip_ = value; }
    }
    #endregion プロパティ

    #region ■ フィールド

    private int no_;
    private string path_;
    private string tooltip_;
    #endregion フィールド
  }
}
