/*
 * One drive series read from XML: its name attribute and the file entries listed under it, which
 * ExtensionDefinitionConfig searches when resolving an extension.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace ZalroRo.Application.Data.Files.ExtensionDefinition
{
  /// <summary>
  /// ドライブシリーズ機能固有クラス
  /// </summary>
  public class DriverSeries
  {
    [XmlElement("files")]
    public List < File> Files
    {
      get { return files_; }
      set { files_ = value; }
    }

    /// <summary>
    /// ドライブシリーズ名称
    /// </summary>
    [XmlAttribute("name")]
    public string Name
    {
      get { return name_; }
      set { name_ = value; }
    }

    private List< File> files_;
    private string name_ = string.Empty;
  }
}
