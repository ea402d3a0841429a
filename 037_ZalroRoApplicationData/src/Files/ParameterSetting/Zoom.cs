/*
 * A zoom choice with a display caption and a size, read as XML attributes. The parameterless
 * constructor is the one XmlSerializer calls.
 */
using System.Xml.Serialization;

namespace ZalroRo.Application.Data.Files.ParameterSetting
{
  public class Zoom
  {
    public Zoom() { }
    public Zoom(string caption, int size)
    {
      this.Caption = caption;
      this.Size = size;
    }

    /// <summary>
    /// 表示名
    /// </summary>
    [XmlAttribute("caption")]
    public string Caption { get; set; }

    /// <summary>
    /// サイズ
    /// </summary>
    [XmlAttribute("size")]
    public int Size { get; set; }
  }
}
