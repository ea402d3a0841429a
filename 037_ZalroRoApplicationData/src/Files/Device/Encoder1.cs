/*
 * Describes one motor-and-encoder combination as XML attributes. Three key strings tie the entry
 * to a motor, an encoder and a magnetic pole sensor, next to two integer visibility flags and
 * parameter values kept as raw text under their parameter-number attribute names. Only the encoder
 * resolution has a numeric view, converted from its text on each read. Entries are collected by
 * Encoder1Config.
 */
using System.Xml.Serialization;
using ZalroRo.Common.Utility;

namespace ZalroRo.Application.Data.Files.Device
{
  public class Encoder1
  {
    /// <summary>
    /// モータキー
    /// </summary>
    [XmlAttribute("Mot-Key")]
    public string MotorKey
    {
      get { return motorKey_; }
      set { motorKey_ = value; }
    }

    /// <summary>
    /// エンコーダキー
    /// </summary>
    [XmlAttribute("Enc-Key")]
    public string EncoderKey
    {
      get { return encoderKey_; }
      set { encoderKey_ = value; }
    }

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
    /// エンコーダ分解能(可視状態情報)
    /// </summary>
    [XmlAttribute("resolution_vis")]
    public int EncoderResolutionVisibility
    {
      get { return encoderResolutionVisibility_; }
      set { encoderResolutionVisibility_ = value; }
    }

    /// <summary>
    /// 磁極センサパラメータ(可視状態情報)
    /// </summary>
    [XmlAttribute("pole_sensor_vis")]
    public int MagneticPoleSensorVisibility
    {
      get { return magneticPoleSensorVisibility_; }
      set { magneticPoleSensorVisibility_ = value; }
    }

    /// <summary>
    /// エンコーダ分解能
    /// </summary>
    [XmlAttribute("P061")]
    public string EncoderResolutionText
    {
      // Kept as text, so the attribute is held exactly as written, including an empty or
      // non-numeric value.
      get { return encoderResolutionText_; }
      set { encoderResolutionText_ = value; }
    }

    /// <summary>
    /// エンコーダ分解能
    /// </summary>
    [XmlIgnore]
    public int? EncoderResolution
    {
      // Converted on every read from the P061 text through StringManipulations.ToIntValue and
      // never stored. XmlIgnore keeps it out of the XML, so changing the resolution means setting
      // EncoderResolutionText.
      get { return StringManipulations.ToIntValue(encoderResolutionText_); }
    }

    /// <summary>
    /// 磁極センサ デフォルトオフセット
    /// </summary>
    [XmlAttribute("P062")]
    public string P062
    {
      get { return p062_; }
      set { p062_ = value; }
    }

    /// <summary>
    /// 磁極センサ 制限オフセット幅
    /// </summary>
    [XmlAttribute("P063")]
    public string P063
    {
      get { return p063_; }
      set { p063_ = value; }
    }

    /// <summary>
    /// 磁極センサ CW/CCW判定電気角
    /// </summary>
    [XmlAttribute("P064")]
    public string P064
    {
      get { return p064_; }
      set { p064_ = value; }
    }

    /// <summary>
    /// 磁極センサ CW/CCW判定回数
    /// </summary>
    [XmlAttribute("P065")]
    public string P065
    {
      get { return p065_; }
      set { p065_ = value; }
    }

    /// <summary>
    /// 磁極センサ 判定ポーズ数
    /// </summary>
    [XmlAttribute("P066")]
    public string P066
    {
      get { return p066_; }
      set { p066_ = value; }
    }

    /// <summary>
    /// 磁極センサ 平均取得回数
    /// </summary>
    [XmlAttribute("P067")]
    public string P067
    {
      get { return p067_; }
      set { p067_ = value; }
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

    /// <summary>
    /// Strings default to empty rather than null, so an entry whose attribute is missing from the
    /// XML still yields an empty string to callers.
    /// </summary>
    private string motorKey_ = string.Empty;
    private string encoderKey_ = string.Empty;
    private string magneticPoleSensorKey_ = string.Empty;
    /// <summary>
    /// Both visibility flags start at -1 and keep that value when the resolution_vis or
    /// pole_sensor_vis attribute is absent; a value read from the file replaces it.
    /// </summary>
    private int encoderResolutionVisibility_ = -1;
    private int magneticPoleSensorVisibility_ = -1;
    private string encoderResolutionText_ = string.Empty;
    private string p062_ = string.Empty;
    private string p063_ = string.Empty;
    private string p064_ = string.Empty;
    private string p065_ = string.Empty;
    private string p066_ = string.Empty;
    private string p067_ = string.Empty;
    private string p069_ = string.Empty;
  }
}
