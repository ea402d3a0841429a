/*
 * Holds the zoom entries read from a zoom_list element, with one zoom child per entry.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace ZalroRo.Application.Data.Files.ParameterSetting
{
  public class ParameterDetail
  {
    /// <summary>
    /// ズーム情報
    /// </summary>
    [XmlArray("zoom_list")]
    [XmlArrayItem("zoom")]
    public List<Zoom> ZoomList { get; set; }
  }
}
