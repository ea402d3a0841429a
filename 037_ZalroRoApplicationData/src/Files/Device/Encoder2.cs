/*
 * Describes one encoder type as XML attributes: its key and caption, four integer visibility flags
 * for the direction and scale settings, a change message, and the P001 and P060 parameter values
 * kept as text. EncoderNo gives the P001 text as a nullable integer, converted on each read.
 * Entries are collected by Encoder2Config.
 */
using System.Xml.Serialization;
using ZalroRo.Common.Utility;

namespace ZalroRo.Application.Data.Files.Device
{
  public class Encoder2
  {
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
    /// エンコーダ名称
    /// </summary>
    [XmlAttribute("caption")]
    public string EncoderCaption
    {
      get { return encoderCaption_; }
      set { encoderCaption_ = value; }
    }

    /// <summary>
    /// 回転方向(可視状態)
    /// </summary>
    [XmlAttribute("input_direction_vis")]
    public int InputDirectionVisibility
    {
      get { return inputDirectionVisibility_; }
      set { inputDirectionVisibility_ = value; }
    }

    /// <summary>
    /// スケール分解能(可視状態情報)
    /// </summary>
    [XmlAttribute("scale_resolution_vis")]
    public int ScaleResolutionVisibility
    {
      get { return scaleResolutionVisibility_; }
      set { scaleResolutionVisibility_ = value; }
    }

    /// <summary>
    /// スケールピッチパラメータ (可視状態情報)
    /// </summary>
    [XmlAttribute("pitch_vis")]
    public int ScalePitchVisibility
    {
      get { return scalePitchVisibility_; }
      set { scalePitchVisibility_ = value; }
    }

    /// <summary>
    /// スケールピッチ分解能 (可視状態情報)
    /// </summary>
    [XmlAttribute("pitch_pulse_vis")]
    public int PulsePerScalePitchVisibility
    {
      get { return pulsePerScalePitchVisibility_; }
      set { pulsePerScalePitchVisibility_ = value; }
    }

    /// <summary>
    /// エンコーダ変更メッセージ
    /// </summary>
    [XmlAttribute("message")]
    public string EncoderChangeMessage
    {
      get { return encoderChangemessage_; }
      set { encoderChangemessage_ = value; }
    }

    /// <summary>
    /// エンコーダ種別
    /// </summary>
    [XmlAttribute("P001")]
    public string EncoderNoText
    {
      // Stored as text; set this, not EncoderNo, to change the encoder type.
      get { return encoderNoText_; }
      set { encoderNoText_ = value; }
    }

    /// <summary>
    /// エンコーダ種別
    /// </summary>
    public int? EncoderNo
    {
      // Has no XmlIgnore, but as a get-only property XmlSerializer neither writes nor reads it.
      // The value always comes from converting the P001 text with StringManipulations.ToIntValue.
      get { return StringManipulations.ToIntValue(encoderNoText_); }
    }

    /// <summary>
    /// スケールピッチ分解能
    /// </summary>
    [XmlAttribute("P060")]
    public string P060
    {
      get { return p060_; }
      set { p060_ = value; }
    }

    /// <summary>
    /// Strings start empty, so a missing attribute reads back as an empty string.
    /// </summary>
    private string encoderKey_ = string.Empty;
    private string encoderCaption_ = string.Empty;
    /// <summary>
    /// Each visibility flag starts at -1 and keeps that value when its attribute is missing from
    /// the file.
    /// </summary>
    private int inputDirectionVisibility_ = -1;
    private int scaleResolutionVisibility_ = -1;
    private int scalePitchVisibility_ = -1;
    private int pulsePerScalePitchVisibility_ = -1;
    private string encoderChangemessage_ = string.Empty;
    private string encoderNoText_ = string.Empty;
    private string p060_ = string.Empty;
  }
}
