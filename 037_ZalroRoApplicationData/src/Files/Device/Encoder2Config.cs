/*
 * Root enc_keys: each repeated enc-key child becomes one Encoder2 in Encoders, in file order,
 * without a wrapper element.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace ZalroRo.Application.Data.Files.Device
{
  [XmlRoot("enc_keys")]
  public class Encoder2Config : ConfigBase
  {
    [XmlElement("enc-key")]
    public List<Encoder2> Encoders
    {
      get { return encoders_; }
      set { encoders_ = value; }
    }

    private List<Encoder2> encoders_;
  }
}
