/*
 * One file entry within a drive series, read from XML attributes: a type key, a drive
 * classification, a '|'-separated list of motor classifications and the extension to use. Equals
 * decides whether the entry serves a given request and is the matcher that
 * ExtensionDefinitionConfig.GetExtension uses.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using ZalroRo.Common.Utility;

namespace ZalroRo.Application.Data.Files.ExtensionDefinition
{
  /// <summary>
  /// ドライブシリーズ内のファイル情報クラス
  /// </summary>
  public class File
  {
    /// <summary>
    /// ファイルタイプキー
    /// </summary>
    [XmlAttribute("type")]
    public string Key
    {
      get { return key_; }
      set { key_ = value; }
    }

    /// <summary>
    /// ドライブ機種
    /// </summary>
    [XmlAttribute("function")]
    public string DriverClassification
    {
      get { return driverClassification_; }
      set { driverClassification_ = value; }
    }

    /// <summary>
    ///  モータ機種
    /// </summary>
    [XmlAttribute("classification")]
    public string MotorClassification
    {
      get { return motorClassification_; }
      set { motorClassification_ = value; }
    }

    /// <summary>
    ///  拡張子
    /// </summary>
    [XmlAttribute("extension_des")]
    public string Extension
    {
      get { return extension_; }
      set { extension_ = value; }
    }

    /// <summary>
    /// ファイル情報を比較する
    /// </summary>
    /// <param name="key">ファイルタイプキー</param>
    /// <param name="driverClassification">ドライブ機種</param>
    /// <param name="motorClassification">モータ機種</param>
    /// <returns>true:一致, false:不一致</returns>
    public bool Equals(string key, string driverClassification, string motorClassification)
    {
      // Key and drive classification must equal the arguments exactly, case included, with no
      // wildcard for ALL or AUTO. The motor classification only has to be one of the listed
      // values.
      return Key == key && DriverClassification == driverClassification && ContainsMotorClassification(motorClassification);
    }

    /// <summary>
    /// モータ機種を含むかどうか
    /// </summary>
    /// <param name="motorClassification">モータ機種</param>
    /// <returns>true:含む, false:含まない</returns>
    private bool ContainsMotorClassification(string motorClassification)
    {
      List<string> list = null;
      // The list is rebuilt from MotorClassification on each call and split on '|', so an entry of
      // DISC|LINER accepts DISC or LINER.
      StringManipulations.ToStringValueList(MotorClassification, out list, '|');
      return list.Contains(motorClassification);
    }

    private string key_ = string.Empty;
    private string driverClassification_ = string.Empty;
    private string motorClassification_ = string.Empty;
    private string extension_ = string.Empty;
  }
}
