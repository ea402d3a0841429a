/*
 * Holds a device address definition read from XML with a settings root: a list of parameter
 * entries and a list of function entries, each filled by XmlSerializer through the public setters.
 * GetParameter looks up one entry by its ParameterName in the loaded list.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace ZalroRo.Application.Data.Files.Device
{
  /// <summary>
  /// デバイスアドレスソース管理クラス
  /// </summary>
  [XmlRoot("settings")]
  public class DeviceAddressConfig : ConfigBase
  {
    #region ■ プロパティ
    /// <summary>
    /// パラメータリスト
    /// </summary>
    [XmlArray("parameters")]
    [XmlArrayItem("parameter")]
    public List<Parameter> Parameters
    {
      get { return this.parameters_; }
      set { this.parameters_ = value; }
    }

    /// <summary>
    /// 機能リスト
    /// </summary>
    [XmlArray("functions")]
    [XmlArrayItem("function")]
    public List<Function> Functions
    {
      get { return functions_; }
      set { functions_ = value; }
    }

    #endregion プロパティ
    #region ■ メソッド

    public DeviceAddressConfig() { }

    #endregion ■ メソッド

    #region ■ メソッド

    /// <summary>
    /// 名称をもとにパラメータ情報を取得する
    /// </summary>
    /// <param name="name">パラメータ名称</param>
    /// <returns>パラメータ情報</returns>
    public Parameter GetParameter(string name)
    {
      // List.Find returns the first entry whose ParameterName equals name exactly, case included,
      // or null when none matches. It reads the Parameters list, so a list must have been loaded
      // or assigned first.
      return Parameters.Find(p => p.ParameterName == name);
    }
    #endregion メソッド

    #region ■ フィールド

    /// <summary>
    /// パラメータリスト
    /// </summary>
    private List<Parameter> parameters_;

    private List<Function> functions_;

    #endregion フィールド
  }
}
