using System;
using System.IO;
using System.Linq;
using System.Xml;
using Xunit;
using ZalroRo.Common.Utility;
using ZalroRo.DataEditingSoftware.WindowSettings.Wizard;

namespace ZalroRo.Tests.ObdeLor
{
    /// <summary>
    /// The files the ObdeLor wizard (048 WizardViewModel) reads at open and on its data copy page,
    /// as shipped with the main program: it names them with the series, function and motor class
    /// "ALL", which the extension definitions' ALL group resolves.
    /// </summary>
    public class WizardDataFilesTests
    {
        private static readonly string DataDir = Path.Combine(ServiceFactory.ShippedApp.DataDir, "Resources");

        private static string AllGroupExtension(string type)
        {
            var doc = new XmlDocument();
            doc.Load(Path.Combine(DataDir, "CommonData", "settings.xxext"));
            var file = doc.SelectSingleNode("/extension/device_serieses[@name='ALL']/files[@type='" + type + "' and @function='ALL']");
            Assert.NotNull(file);
            return file.Attributes["extension_des"].Value;
        }

        [Fact]
        public void WindowSettingAndGainCopyFilesAreShippedUnderTheirAllGroupNamesAndRead()
        {
            string folder = Path.Combine(DataDir, "A001_001", "MergedData", "WindowSettingInformation");

            // WizardViewModel.OnInitialize: the test-run and FB filter values the start writes.
            Wizard wizard = WizardReader.LoadSettingsFile(Path.Combine(folder, "settings." + AllGroupExtension("GUI_ObdeLorTop")));
            Assert.NotNull(wizard.Setting);
            Assert.True(wizard.Setting.TestRunEnableValue > 0);

            // The data copy page: a zip under the wizard's archive password, one DataCopy_Gain
            // element a parameter, read by attribute name.
            XmlDocument copy = ArchiverUtility.DecompressZipToXml(Path.Combine(folder, "settings." + AllGroupExtension("STD_DataCopy")), "ARCHIVE_PASSWORD_PLACEHOLDER");
            var gains = copy.GetElementsByTagName("DataCopy_Gain").Cast<XmlElement>().ToList();
            Assert.NotEmpty(gains);
            Assert.All(gains, g =>
            {
                Assert.NotEqual("", g.GetAttribute("parameter_no"));
                Assert.NotEqual("", g.GetAttribute("device_no"));
            });
        }
    }
}
