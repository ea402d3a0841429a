/*
 * Runs LanguageResource.Initialize against a temp folder twice. The first run has no settings file
 * and expects a ResourceException and no instance. The second has a settings file listing two
 * languages but a strings file for English only, so it expects the default language to be used.
 */
using System;
using System.IO;
using Xunit;
using ZalroRo.Application.Xml;
using ZalroRo.Resource;
using ZalroRo.Resource.Language;

namespace ZalroRo.Tests.Common
{
    public class LanguageResourceTests
    {
        [Fact]
        public void LoadsTheLanguageFolder_FallsBackToTheDefaultWords_AndReportsAMissingConfig()
        {
            // Settings must be bound before SetValue can store the culture.
            TestSettings.EnsureInitialized();
            ZalroRo.Common.Config.Settings.SetValue("CurrentCulture", "ja-JP");
            string dir = Path.Combine(Path.GetTempPath(), "ZalroRoLang-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);

            // No settings.xxlan yet: the load error names the file and nothing is initialized.
            var ex = Assert.Throws<ResourceException>(() => LanguageResource.Initialize(dir, out _));
            Assert.Contains("settings.xxlan", ex.MessageKey);
            // A failed load leaves the static instance unset.
            Assert.Null(LanguageResource.Instance);

            File.WriteAllText(Path.Combine(dir, "settings.xxlan"),
                "<languages default_language_no=\"1\">" +
                "<language no=\"1\" name=\"English\" culture=\"en\" resource_name=\"English\"><help file_name=\"help.chm\" /></language>" +
                "<language no=\"2\" name=\"Japanese\" culture=\"ja\" resource_name=\"Japanese\"><help file_name=\"help.chm\" /></language>" +
                "</languages>");
            File.WriteAllText(Path.Combine(dir, "Strings_English.xml"), "<strings><string name=\"greeting\" value=\"Hello\" /></strings>");

            // ja-JP matches "ja" through its parent culture, but its words file is missing.
            LanguageResource.Initialize(dir, out bool usesDefault);

            Assert.True(usesDefault);
            Assert.Equal(2, LanguageResource.Instance.Languages.Count);
            Assert.Equal("English", LanguageResource.Instance.CurrentLanguage.Name);
            // The help path joins the language folder, the language's resource_name and the help
            // file_name.
            Assert.Equal(Path.Combine(dir, "English", "help.chm"), LanguageResource.Instance.CurrentLanguage.HelpFilePath);
            // The words come from the English file loaded as the fallback.
            Assert.Equal("Hello", LanguageXmlSettings.getValue("greeting"));
        }
    }
}
