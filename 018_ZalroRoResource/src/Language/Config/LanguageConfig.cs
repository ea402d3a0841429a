/*
 * XML root of the language settings file: the default language number and the list of language
 * entries.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace ZalroRo.Resource.Language.Config
{
	[XmlRoot("languages")]
	public class LanguageConfig
	{
		[XmlAttribute("default_language_no")]
		public int DefaultLanguageNo { get; set; }

		[XmlElement("language")]
		public List<Language> Languages { get; set; }
	}
}
