/*
 * Root element motor_keys: each repeated motor_encoder child becomes one Encoder1 in Encoders, in
 * file order, with no wrapper element.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace ZalroRo.Application.Data.Files.Device
{
  /// <summary>
  /// エンコーダ1Configクラス
  /// </summary>
  [XmlRoot("motor_keys")]
  public class Encoder1Config : ConfigBase
  {
    /// <summary>
    /// エンコーダ1格納部屋
    /// </summary>
    [XmlElement("motor_encoder")]
    public List<Encoder1> Encoders
    {
      get { return encoders_; }
      set { encoders_ = value; }
    }

    private List<Encoder1> encoders_;
  }
}
