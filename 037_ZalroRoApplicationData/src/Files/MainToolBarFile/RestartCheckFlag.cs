/*
 * A device address that also carries the value before a restart, the value meaning success, and
 * the check interval in milliseconds. Address and Size come from DeviceAddress and serialize as
 * attributes alongside these.
 */
using System.Xml.Serialization;

namespace ZalroRo.Application.Data.Files.MainToolBarFile
{
  /// <summary>
  /// 再起動チェックフラグ
  /// </summary>
  public class RestartCheckFlag : DeviceAddress
  {
    public RestartCheckFlag() { }

    /// <summary>
    /// 再起動前の値
    /// </summary>
    [XmlAttribute("previous_restart_value")]
    public int PreviousRestartValue { get; set; }
    
    /// <summary>
    /// 再起動成功値
    /// </summary>
    [XmlAttribute("restart_success_value")]
    public int RestartSuccessValue { get; set; }
    
    /// <summary>
    /// 再起動チェック間隔(ms)
    /// </summary>
    [XmlAttribute("check_interval")]
    public int CheckIntervel { get; set; }
  }
}
