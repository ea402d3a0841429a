/*
 * Wraps one language's XML settings and builds the paths to its help file and words file under a
 * resources folder.
 */
using System.IO;
using ZalroRo.Resource.Language.Config;

namespace ZalroRo.Resource.Language
{
	public class Language
	{
		/// <summary>
		/// XML settings for this language; every property except the two paths reads through to it.
		/// </summary>
		private Config.Language settings_;

		private string wordsFilePath_ = string.Empty;
		private string helpFilePath_ = string.Empty;

		public int No
		{
			get
			{
				return this.settings_.No;
			}
		}

		public string Name
		{
			get
			{
				return this.settings_.Name;
			}
		}

		public string Culture
		{
			get
			{
				return this.settings_.Culture;
			}
		}

		public string ResourceName
		{
			get
			{
				return this.settings_.ResourceName;
			}
		}

		public string WordsFilePath
		{
			get
			{
				return this.wordsFilePath_;
			}
		}

		public string HelpFilePath
		{
			get
			{
				return this.helpFilePath_;
			}
		}

		public string SwitchLanguageMessageKey
		{
			get
			{
				return this.settings_.SwitchLanguageMessageKey;
			}
		}

		/// <summary>
		/// The paths are built once here. With ResourceName "ja", help is
		/// resourcesFolderPath/ja/&lt;help file name&gt; and words is
		/// resourcesFolderPath/Strings_ja.xml.
		/// </summary>
		public Language(Config.Language settings, string resourcesFolderPath)
		{
			this.settings_ = settings;
			var resourcesFolder = settings.ResourceName;

			this.helpFilePath_ = System.IO.Path.Combine(resourcesFolderPath, resourcesFolder, settings.Help.FileName);
			this.wordsFilePath_ = System.IO.Path.Combine(resourcesFolderPath, $"Strings_{resourcesFolder}.xml");
		}
	}
}
