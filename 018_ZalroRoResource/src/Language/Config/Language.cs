/*
 * Holds one language entry read by XmlSerializer. Number, name, culture, resource name and
 * switch-message key come from attributes, and help settings come from a nested help element.
 */
using System.Xml.Serialization;

namespace ZalroRo.Resource.Language.Config
{
	/// <summary>
	/// Language element of settings.xxlan.
	/// </summary>
	public class Language
	{
		[XmlAttribute("no")]
		public int No { get; set; }

		[XmlAttribute("name")]
		public string Name { get; set; }

		[XmlAttribute("culture")]
		public string Culture { get; set; }

		[XmlAttribute("resource_name")]
		public string ResourceName { get; set; }

		[XmlAttribute("switch_language_message_key")]
		public string SwitchLanguageMessageKey { get; set; }

		[XmlElement("help")]
		public Help Help { get; set; }
	}
}
