/*
 * One function entry read from XML attributes: an integer value, an English name exposed as
 * DriverClassificationKey, and an integer kind.
 */
using System.Xml.Serialization;

namespace ZalroRo.Application.Data.Files.Device
{
  /// <summary>
  /// 機能設定クラス
  /// </summary>
  public class Function
  {
    /// <summary>
    /// ファンクションバリュー
    /// </summary>
    [XmlAttribute("function_value")]
    public int FunctionValue
    {
      get { return functionValue_; }
      set { functionValue_ = value; }
    }

    /// <summary>
    /// 機能名英名
    /// </summary>
    [XmlAttribute("function_en")]
    public string DriverClassificationKey
    {
      get { return driverClassificationkey_; }
      set { driverClassificationkey_ = value; }
    }

    /// <summary>
    /// ファンクション種別
    /// </summary>
    [XmlAttribute("function_kind")]
    public int FunctionKind
    {
      get { return functionKind_; }
      set { functionKind_ = value; }
    }

    /// <summary>
    /// Both integers start at -1 and keep that value when function_value or function_kind is
    /// absent. The name starts empty.
    /// </summary>
    private int functionValue_ = -1;
    private string driverClassificationkey_ = string.Empty;
    private int functionKind_ = -1;
  }
}
