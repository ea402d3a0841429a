/*
 * Describes one magnetic pole sensor as XML attributes: key, caption, an offset visibility flag,
 * and the P068, P002 and P069 parameter values kept as text. MagneticPoleSensorType converts the
 * P068 text to a nullable integer on each read.
 */
using System.Xml.Serialization;
using ZalroRo.Common.Utility;

namespace ZalroRo.Application.Data.Files.Device
{
  /// <summary>
  /// 磁極センサ
  /// </summary>
  public class MagneticPoleSensor
  {
    /// <summary>
    /// 磁極センサキー
    /// </summary>
    [XmlAttribute("Pole-Key")]
    public string MagneticPoleSensorKey
    {
      get { return magneticPoleSensorKey_; }
      set { magneticPoleSensorKey_ = value; }
    }

    /// <summary>
    /// 磁極センサ名称
    /// </summary>
    [XmlAttribute("caption")]
    public string MagneticPoleSensorCaption
    {
      get { return magneticPoleSensorCaption_; }
      set { magneticPoleSensorCaption_ = value; }
    }

    /// <summary>
    /// 磁極センサオフセット選択(可視状態情報)
    /// </summary>
    [XmlAttribute("offset_vis")]
    public int OffsetVisibility
    {
      get { return offsetVisibility_; }
      set { offsetVisibility_ = value; }
    }

    /// <summary>
    /// 磁極センサ 磁極センサ種別
    /// </summary>
    [XmlAttribute("P068")]
    public string MagneticPoleSensorTypeText
    {      
      get { return magneticPoleSensorTypeText_; }
      set { magneticPoleSensorTypeText_ = value; }
    }

    /// <summary>
    /// 磁極センサ 磁極センサ種別
    /// </summary>
    [XmlIgnore]
    public int? MagneticPoleSensorType
    {
      // Not stored and not serialized. It is computed from the P068 text through
      // StringManipulations.ToIntValue every time it is read, so setting
      // MagneticPoleSensorTypeText changes it.
      get { return StringManipulations.ToIntValue(magneticPoleSensorTypeText_); }
    }

    /// <summary>
    /// 磁極センサなし
    /// </summary>
    [XmlAttribute("P002")]
    public string P002
    {
      get { return p002_; }
      set { p002_ = value; }
    }

    /// <summary>
    /// 磁極センサ 磁極センサ値
    /// </summary>
    [XmlAttribute("P069")]
    public string P069
    {
      get { return p069_; }
      set { p069_ = value; }
    }

    private string magneticPoleSensorKey_ = string.Empty;
    private string magneticPoleSensorCaption_ = string.Empty;
    /// <summary>
    /// Starts at -1 and keeps that value when offset_vis is missing. The string fields start empty,
    /// so absent attributes read back as empty strings rather than null.
    /// </summary>
    private int offsetVisibility_ = -1;
    private string magneticPoleSensorTypeText_ = string.Empty;
    private string p002_ = string.Empty;
    private string p069_ = string.Empty;
  }
}
