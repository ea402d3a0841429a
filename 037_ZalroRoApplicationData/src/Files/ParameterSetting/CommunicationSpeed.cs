/*
 * Low-speed and high-speed communication intervals read from the quiet_interval and rush_interval
 * attributes; both are 0 when absent.
 */
using System.Xml.Serialization;

namespace ZalroRo.Application.Data.Files.ParameterSetting
{
  public class CommunicationSpeed
  {
    /// <summary>
    /// 低速通信間隔
    /// </summary>
    [XmlAttribute("quiet_interval")]
    public int quietInterval { get; set; }

    /// <summary>
    /// 高速通信間隔
    /// </summary>
    [XmlAttribute("rush_interval")]
    public int rushInterval { get; set; }
  }
}
