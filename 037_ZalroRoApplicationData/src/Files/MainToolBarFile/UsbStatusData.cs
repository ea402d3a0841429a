/*
 * Holds the initial tooltip display time for the USB status screen as an XML attribute.
 */
using System.Xml.Serialization;

namespace ZalroRo.Application.Data.Files.MainToolBarFile
{
  public class UsbStatusData
  {
    public UsbStatusData() { }

    public UsbStatusData(int toolTipInitShowTime)
    {
      toolTipInitShowTime_ = toolTipInitShowTime;
    }

    /// <summary>
    /// Usbステータス表示画面ツールチップ初期表示時間
    /// </summary>
    [XmlAttribute("tool_tip_init_show_time")]
    public int ToolTipInitShowTime
    {
      get { return toolTipInitShowTime_; }
      set { toolTipInitShowTime_ = value; }
    }

    /// <summary>
    /// 5000 remains when the parameterless constructor is used and the attribute is absent.
    /// </summary>
    private int toolTipInitShowTime_ = 5000;
  }
}
