/*
 * Root extension: holds every drive series entry read from XML. It resolves a file extension by
 * series name, file type key, drive classification and motor classification.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace ZalroRo.Application.Data.Files.ExtensionDefinition
{
  /// <summary>
  /// 拡張子リストソース管理クラス
  /// </summary>
  [XmlRoot("extension")]
  public class ExtensionDefinitionConfig : ConfigBase
  {
    /// <summary>
    /// ドライブシリーズ一覧
    /// </summary>
    [XmlElement("device_serieses")]
    public List<DriverSeries> DriverSerieses
    {
      get { return driverSerieses_; }
      set { driverSerieses_ = value; }
    }

    /// <summary>
    /// 拡張子取得
    /// </summary>
    /// <param name="driverSeries">ドライブシリーズ</param>
    /// <param name="key">タイプ</param>
    /// <param name="driverClassification">ドライブ機種</param>
    /// <param name="motorClassification">モータ機種</param>
    /// <returns>拡張子</returns>
    public string GetExtension(string driverSeries, string key, string driverClassification, string motorClassification)
    {
      string result = string.Empty;
      // Series with the same name are checked in file order, and the first matching file entry in
      // any of them wins. An empty string comes back when none matches.
      foreach (DriverSeries ds in DriverSerieses.FindAll(d => d.Name == driverSeries))
      {
        File fl = ds.Files.Find(f => f.Equals(key, driverClassification, motorClassification));
        if (fl != null)
        {
          result = fl.Extension;
          break;
        }
      }
      return result;
    }
    
    private List<DriverSeries> driverSerieses_;
  }
}
