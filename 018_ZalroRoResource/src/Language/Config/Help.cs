/*
 * Maps the file_name XML attribute naming a language's help file.
 */
using System.Xml.Serialization;

namespace ZalroRo.Resource.Language.Config
{
	public class Help
	{
		[XmlAttribute("file_name")]
		public string FileName { get; set; }
	}
}
