/*
 * Device address text and data size read as XML attributes. The parameterless constructor lets
 * XmlSerializer create the object, and the other constructor sets both values.
 */
using System.Xml.Serialization;

namespace ZalroRo.Application.Data.Files.MainToolBarFile
{
  public class DeviceAddress
  {
    public DeviceAddress() { }
    public DeviceAddress(string address, byte size)
    {
      Address = address;
      Size = size;
    }

    [XmlAttribute("device_address")]
    public string Address { get; set; }

    [XmlAttribute("device_size")]
    public byte Size { get; set; }
  }
}
