using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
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

            // Each copied gain is read and written at its parameter's address in the STD list
            // (banks at device_no + 60 n, WizardViewModel.MakeDataList).
            var prm = new XmlDocument();
            prm.Load(Path.Combine(DataDir, "A001_001", "MergedData", "STD", "settings.xxprm"));
            Assert.All(gains, g =>
            {
                var row = (XmlElement)prm.SelectSingleNode("parameters/parameter[@parameter_no='" + g.GetAttribute("parameter_no") + "']");
                Assert.Equal(row.GetAttribute("device_no"), g.GetAttribute("device_no"));
            });
        }

        [Fact]
        public void ParameterListIsTheShapeTheChunkedReadAndWriteTake()
        {
            // ParameterSettingWindow.ReadDeviceValue / WriteDatasetValue hand 14 words from the
            // first row's address to the next 14 parameter numbers in list order, and look one row
            // ahead past a packed row: every number from P000 in order at R(5000+2n), the rows of
            // one number next to each other, the list ending with a whole-word row.
            var doc = new XmlDocument();
            doc.Load(Path.Combine(DataDir, "A001_001", "MergedData", "STD", "settings.xxprm"));
            var rows = doc.GetElementsByTagName("parameter").Cast<XmlElement>().ToList();
            int n = 0;
            for (int i = 0; i < rows.Count; i++)
            {
                bool packed = rows[i].HasAttribute("start_pos");
                if (i > 0 && !(packed && rows[i - 1].HasAttribute("start_pos") && rows[i].GetAttribute("parameter_no") == rows[i - 1].GetAttribute("parameter_no")))
                {
                    n++;
                }
                Assert.Equal("P" + n.ToString("000") + " R" + (5000 + 2 * n), rows[i].GetAttribute("parameter_no") + " " + rows[i].GetAttribute("device_no"));
            }
            Assert.False(rows.Last().HasAttribute("start_pos"));
        }

        [Fact]
        public void ChunkedReadOfAChoiceRowHoldingACandidateKeepsItsCaption()
        {
            // ParameterSettingWindow.ReadDeviceValue cuts a packed row's digits out of the received
            // word and looks them up through DataGridItem.GetCandidateCaption (the row's candidate
            // and candidate_value); CandidateResults.None keeps the caption, anything else lists the
            // row as invalid. P161 digit 2 is the setting unit, digit 3 the command unit.
            var doc = new XmlDocument();
            doc.Load(Path.Combine(DataDir, "A001_001", "MergedData", "STD", "settings.xxprm"));
            var rows = doc.GetElementsByTagName("parameter").Cast<XmlElement>().Where(p => p.GetAttribute("parameter_no") == "P161").ToList();
            string word = "321";
            var captions = rows.Select(row =>
            {
                int value = StringManipulations.ResolutValue(word, int.Parse(row.GetAttribute("start_pos")), int.Parse(row.GetAttribute("end_pos")));
                Assert.Equal(StringManipulations.CandidateResults.None,
                    StringManipulations.GetCandidateCaption(row.GetAttribute("candidate"), row.GetAttribute("candidate_value"), value, out string caption));
                return caption;
            });
            Assert.Equal(new[] { "m", "0.001" }, captions);
        }

        [Fact]
        public void IoPageReadsTheTerminalSignalsInitialValuesAsTheParameterWindowDoes()
        {
            // The IO page (WizardViewModel.IOsettingInit) reads the STD default parameter list as the
            // program ships it, zipped at build into the main program's output folder.
            string baseDir = AppDomain.CurrentDomain.BaseDirectory;
            string testDir = Path.Combine("tests", "ZalroRo.Tests");
            int at = baseDir.IndexOf(testDir);
            string zip = Path.Combine(baseDir.Substring(0, at) + "060_ZalroRoApplicationSolviNex" + baseDir.Substring(at + testDir.Length),
                "Resources", "A001_001", "MergedData", "STD", "default.xxprm");

            // As the page reads it: 500 lines skipped, then the parameter number in quote field 1
            // and the initial value in quote field 15, inputs P670-P673 and outputs P674-P677.
            string[] inputNames = { "P670", "P671", "P672", "P673" }, outputNames = { "P674", "P675", "P676", "P677" };
            var inputs = new List<string>();
            var outputs = new List<string>();
            using (var reader = new StreamReader(new MemoryStream(ArchiverUtility.DecompressZipToByte(zip, "ZIP_PASSWORD_PLACEHOLDER")), new UTF8Encoding(false)))
            {
                for (int i = 0; i < 500; i++)
                {
                    reader.ReadLine();
                }
                while (!reader.EndOfStream && outputs.Count < 16)
                {
                    string[] values = reader.ReadLine().Split('"');
                    if (inputNames.Contains(values[1]))
                    {
                        inputs.Add(values[15]);
                    }
                    else if (outputNames.Contains(values[1]))
                    {
                        outputs.Add(values[15]);
                    }
                }
            }
            Assert.Equal(16, inputs.Count);
            Assert.Equal(16, outputs.Count);

            // The parameter window reads the same rows' initial values from settings.xxprm.
            var doc = new XmlDocument();
            doc.Load(Path.Combine(DataDir, "A001_001", "MergedData", "STD", "settings.xxprm"));
            var rows = doc.GetElementsByTagName("parameter").Cast<XmlElement>()
                .Where(p => inputNames.Concat(outputNames).Contains(p.GetAttribute("parameter_no")))
                .Select(p => p.GetAttribute("init_value")).ToList();
            Assert.Equal(rows, inputs.Concat(outputs));
            Assert.All(rows, v => int.Parse(v));

            // Each initial value picks its signal's name from the shipped words' candidate list of
            // the device's row (HA is row A), P670.1 for the inputs and P674.1 for the outputs.
            var words = new XmlDocument();
            words.Load(Path.Combine(DataDir, "CommonData", "Strings_en-US.xml"));
            Func<string, int> candidates = key => ((XmlElement)words.SelectSingleNode("strings/string[@name='" + key + "']")).GetAttribute("value").Split('|').Length;
            Assert.All(inputs, v => Assert.InRange(int.Parse(v), 0, candidates("parameter.A_DISC_candidate_P670.1") - 1));
            Assert.All(outputs, v => Assert.InRange(int.Parse(v), 0, candidates("parameter.A_DISC_candidate_P674.1") - 1));
        }
    }
}
