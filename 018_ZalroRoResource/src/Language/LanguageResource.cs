/*
 * Singleton that reads the language settings file, picks a current and a default language, and
 * loads the current language's words file. Initialize must run before Instance is used, and only
 * its first call does any work. OnInitialize builds the Language list, matches the culture against
 * it, and falls back to the default language if no culture matches or the words file fails to
 * load. SwtichLanguage later reloads the words file for another language.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Xml.Serialization;
using ZalroRo.Application.Xml;
using ZalroRo.Common.Utility;
using ZalroRo.Common.Config;
using ZalroRo.Resource.Language.Config;
using ZalroRo.SystemCommon;

namespace ZalroRo.Resource.Language
{
	public class LanguageResource
	{
		#region メンバ

		private const int LOG_EVENT_ID = 3612;
		private static LanguageResource instance_ = null;

		private Language currentLanguage_;

		private Language defaultLanguage_;

		private System.Collections.Generic.IList<Language> languages_;
		#endregion

		#region プロパティ
		public static LanguageResource Instance
		{
			get
			{
				return instance_;
			}
		}

		public Language CurrentLanguage
		{
			get
			{
				return this.currentLanguage_;
			}
		}

		public Language DefaultLanguage
		{
			get
			{
				return this.defaultLanguage_;
			}
		}

		public System.Collections.Generic.IList<Language> Languages
		{
			get
			{
				return this.languages_;
			}
		}


        #endregion

        #region コンストラクタ
        private LanguageResource()
		{
		}
        #endregion

        #region メソッド
        /// <summary>
        /// The instance is published only after OnInitialize returns, so if it throws, Instance
        /// stays null and a later call tries again. usesDefaultForError reports whether the default
        /// language replaced the chosen one because its words file failed.
        /// </summary>
        public static void Initialize(string configFilePath, out bool usesDefaultForError)
		{
			usesDefaultForError = false;

			if (instance_ != null)
			{
				return;
			}

			var instance = new LanguageResource();

			instance.OnInitialize(configFilePath, out usesDefaultForError);

			instance_ = instance;
		}

		/// <summary>
		/// Words are loaded before the current language changes, so if loading throws, the previous
		/// language stays current. Passing the current language again does nothing.
		/// </summary>
		public void SwtichLanguage(Language language)
		{
            if (this.currentLanguage_ == language)
            {
                return;
            }

			this.LoadWordsFile(language);

			this.currentLanguage_ = language;
		}

		private void OnInitialize(string commonDataPath, out bool usesDefaultForError)
		{
			usesDefaultForError = false;

			// The settings file sits in commonDataPath, and its folder is also the base for every
			// language's resource paths.
			var filePath = System.IO.Path.Combine(commonDataPath, "settings.xxlan");
            
			var culture = System.Threading.Thread.CurrentThread.CurrentCulture;
			// A non-empty CurrentCulture setting overrides the thread culture.
			var cultureName = Common.Config.Settings.GetValue("CurrentCulture") as string;
			if (!string.IsNullOrEmpty(cultureName))
			{
				culture = new CultureInfo(cultureName);
			}

			var settings = this.LoadConfigXml<LanguageConfig>(filePath);
			var resourceFolderPath = System.IO.Path.GetDirectoryName(filePath);

			this.InitializeLanguages(settings, resourceFolderPath);
			this.InitializeCurrentLanguage(languages_, culture);
			// Null if no language has DefaultLanguageNo.
			this.defaultLanguage_ = languages_.FirstOrDefault(l => l.No == settings.DefaultLanguageNo);

            if (this.currentLanguage_ == null)
            {
                this.currentLanguage_ = this.defaultLanguage_;
            }

            try
            {
                // Only a ZalroRoException is handled. A failure while loading the default
                // language's words is not caught and propagates to Initialize.
                this.LoadWordsFile(this.currentLanguage_);
            }
            catch (ZalroRo.SystemCommon.ZalroRoException ex)
            {
                Logger.ErrorException(LOG_EVENT_ID, ex);

                this.LoadWordsFile(this.defaultLanguage_);
                this.currentLanguage_ = this.defaultLanguage_;

                usesDefaultForError = true;
            }
		}

		/// <summary>
		/// A null language passes an empty path.
		/// </summary>
		private void LoadWordsFile(Language language)
		{
			var path = string.Empty;
			if (language != null)
			{
				path = language.WordsFilePath;
			}

			LanguageXmlSettings.Initialize(path);
		}

		/// <summary>
		/// Any read or deserialize failure is rethrown as ResourceException with the file path in
		/// its message.
		/// </summary>
		private T LoadConfigXml<T>(string filePath)
		{
			try
			{
				var serializer = new XmlSerializer(typeof(T));

				using (var sr = new StreamReader(filePath, new UTF8Encoding(false)))
				{
					return (T)serializer.Deserialize(sr);
				}
			}
			catch (Exception ex)
			{
				var msg = $"It failed to open the following files.\r\nfile path:{filePath}";
				throw new ResourceException(ex, msg);
			}
		}

		private void InitializeLanguages(LanguageConfig setting, string resourcesFolderPath)
		{
			this.languages_ = new System.Collections.Generic.List<Language>();

			foreach (var l in setting.Languages)
			{
				this.languages_.Add(new Language(l, resourcesFolderPath));
			}
		}

		/// <summary>
		/// Walks from the culture up its parents and compares names case-insensitively. For example
		/// "ja-JP" tries "ja-jp", then "ja". The loop stops at the invariant culture, whose name is
		/// empty. If nothing matches, currentLanguage_ is left unchanged.
		/// </summary>
		private void InitializeCurrentLanguage(System.Collections.Generic.IList<Language> languages, CultureInfo culture)
		{
			var tmpCulture = culture;
			while (tmpCulture != null && !string.IsNullOrEmpty(tmpCulture.Name))
			{
				var language = languages.FirstOrDefault(l => l.Culture.ToLower() == tmpCulture.Name.ToLower());
				if (language != null)
				{
					this.currentLanguage_ = language;
					return;
				}

				tmpCulture = tmpCulture.Parent;
			}
		}
		#endregion
	}
}
