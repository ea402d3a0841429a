/*
 * Common base type required by FileBase.Load<T> for deserialized settings.
 */
using System.Xml.Serialization;
using ZalroRo.Application.Xml;
using ZalroRo.Common.Utility;

namespace ZalroRo.Application.Data.Files
{
    public class ConfigBase
    {
    }
}
