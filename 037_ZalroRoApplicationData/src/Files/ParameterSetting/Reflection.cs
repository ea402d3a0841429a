/*
 * Pairs a setting value with a caption key and keeps the translated caption next to it.
 */
using System.Xml.Serialization;
using ZalroRo.Application.Xml;
using ZalroRo.Common;

namespace ZalroRo.Application.Data.Files.ParameterSetting
{
  public class Reflection
  {
    public Reflection() { }
    public Reflection(int value, string captionKey)
    {
      Value = value;
      CaptionKey = captionKey;
    }

    /// <summary>
    /// 設定反映値
    /// </summary>
    [XmlAttribute("value")]
    public int Value { get; set; }

    /// <summary>
    /// 表示名キー
    /// </summary>
    [XmlAttribute("caption")]
    public string CaptionKey
    {
      get { return captionKey_; }
      set
      {
        captionKey_ = value;
        // Translation happens here, once per assignment, including when XmlSerializer sets the
        // attribute. Caption keeps that text until the key is set again.
        caption_ = LanguageXmlSettings.getTranslatedValue(value);
      }
    }
    
    /// <summary>
    /// 表示名
    /// </summary>
    [XmlIgnore]
    public string Caption
    {
      get { return caption_; }
    }

    private string captionKey_ = string.Empty;
    private string caption_ = string.Empty;
    
  }
}
