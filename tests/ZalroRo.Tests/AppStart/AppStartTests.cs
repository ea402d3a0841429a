using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml;
using Xunit;
using ZalroRo.Application.Data;
using ZalroRo.Application.Data.Files;
using ZalroRo.Application.Data.Files.ExtensionDefinition;
using ZalroRo.Application.Merge;
using ZalroRo.Application.Windows;
using ZalroRo.Application.Xml;
using ZalroRo.Resource.Language;
using ZalroRo.Service;
using ZalroRo.Service.Vph;
using File = System.IO.File;

namespace ZalroRo.Tests.AppStart
{
    /// <summary>
    /// The main program's start (060 App.Application_Startup) without its WPF parts, on the data files
    /// the program ships (060_ZalroRoApplicationSolviNex/data, the layout beside the exe). It runs in a
    /// fresh AppDomain, as the start runs in a fresh process: the language resource, the settings
    /// store and the service factory are set once per domain.
    /// </summary>
    [Collection("CurrentDirectory")]
    public class AppStartTests
    {
        private static readonly string DataDir = ServiceFactory.ShippedApp.DataDir;

        [Fact]
        public void StartStepsLoadTheShippedFilesAndEveryDataFileTypeTheExtensionsNameIsShipped()
        {
            string cwd = Directory.GetCurrentDirectory();
            AppDomain domain = AppDomain.CreateDomain("AppStart", null, new AppDomainSetup { ApplicationBase = AppDomain.CurrentDomain.BaseDirectory });
            try
            {
                // The program runs with its own folder as working directory; the relative data paths resolve there.
                Directory.SetCurrentDirectory(DataDir);
                var start = (StartSteps)domain.CreateInstanceAndUnwrap(typeof(StartSteps).Assembly.FullName, typeof(StartSteps).FullName);
                Dictionary<string, string> result = start.Run(DataDir);

                Assert.False(result.ContainsKey("error"), result.ContainsKey("error") ? result["error"] : null);
                Assert.Equal("English|False", result["language"]);
                Assert.Equal("VPH", result["series"]);
                Assert.Equal("True|True", result["styles+words"]);
                Assert.Equal("A001_001", result["version"]);
                Assert.Equal("HA", result["driverFunctions"]);
                Assert.Equal("True|True|True", result["std+visibility"]);
                Assert.Equal("", result["missing"]);
                Assert.Equal("", result["screenFilesMissing"]);
                Assert.Equal("csv|csv|xxd09", result["csv+log"]);
                Assert.Equal("", result["badFilters"]);
                Assert.Equal("3|3|3|0", result["wizardRanges"]);
                Assert.Equal("True|True|True", result["smtLists"]);
                Assert.Equal("True|", result["viewWords"]);
            }
            finally
            {
                Directory.SetCurrentDirectory(cwd);
                AppDomain.Unload(domain);
            }
        }

        public class StartSteps : MarshalByRefObject
        {
            public Dictionary<string, string> Run(string dataDir)
            {
                var result = new Dictionary<string, string>();
                try
                {
                    Steps(dataDir, result);
                }
                catch (Exception ex)
                {
                    // Exceptions of the libraries do not cross the domain boundary; their text does.
                    result["error"] = ex.ToString();
                }
                return result;
            }

            private static void Steps(string dataDir, Dictionary<string, string> result)
            {
                ZalroRo.Tests.Common.TestSettings.EnsureInitialized();
                string commonData = Path.Combine(dataDir, GlobalVariableSet.getCommonDataRelativePath());

                // A start after the first: the selection window stored the chosen language's resource name as CurrentCulture.
                var languages = new XmlDocument();
                languages.Load(Path.Combine(commonData, "settings.xxlan"));
                ZalroRo.Common.Config.Settings.SetValue("CurrentCulture", languages.SelectSingleNode("languages/language/@resource_name").Value);
                LanguageResource.Initialize(commonData, out bool usesDefault);
                Language language = LanguageResource.Instance.CurrentLanguage;
                result["language"] = language.Name + "|" + usesDefault;
                // The App reads Styles.xaml from the language's folder and the words file by its name, both under the common data folder.
                result["styles+words"] = File.Exists(Path.Combine(commonData, language.ResourceName, "Styles.xaml")) + "|" +
                    File.Exists(Path.Combine(commonData, Path.GetFileName(language.WordsFilePath)));

                new ManageXml();
                GlobalVariableSet globals = GlobalVariableSet.Instance;
                globals.SetValue(GlobalVariableSet.GlobalKeys.DeviceSeries, LanguageXmlSettings.getValue("settings.xxmci_series_VPH"));
                globals.SetValue(GlobalVariableSet.GlobalKeys.DeviceSeriesEng, "VPH");
                globals.SetValue(GlobalVariableSet.GlobalKeys.StandardDataVersion, ManageXml.getLatestVersion());
                result["series"] = globals.GetStringValue(GlobalVariableSet.GlobalKeys.DeviceSeries);
                result["version"] = GlobalVariableSet.getDataVersion();

                ExtensionManager.Initialize();
                VphServiceFactory.Initialize(new VphServiceInitInfo { ImageDir = GlobalVariableSet.getImageRelativePath(), ResourceManager = new ServiceFactory.ShippedApp.AppResources() });
                result["driverFunctions"] = string.Join(",", ZalroRo.Service.ServiceFactory.Instance.DeviceConnectService.EnumSoftTypeDriverFunction().Select(f => f.DriverFunction));

                // The STD file the App's resource manager reads for a HA driver with a DISC motor, and the
                // visibility files the splash and the device/motor selection check before they show.
                string std = Path.Combine(GlobalVariableSet.getMergedSTDRelativePath(GlobalVariableSet.getDataVersion()),
                    ResourceUtility.GetFileName(ResourceUtility.FileName.Setting, "VPH", "HA", ResourceUtility.FileType.STD_Parameter, "DISC", "", false));
                var doc = new XmlDocument();
                doc.Load(std);
                string splash = Path.Combine(GlobalVariableSet.getMergedVisibilitiesRelativePath(GlobalVariableSet.getDataVersion()),
                    ResourceUtility.GetFileName(ResourceUtility.FileName.Visibility, "VPH", "ALL", ResourceUtility.FileType.VIS_Splash, "ALL", "", true));
                result["std+visibility"] = (doc.SelectSingleNode("parameters/parameter[@parameter_no='P066']") != null) + "|" +
                    File.Exists(splash) + "|" + File.Exists(new ServiceFactory.ShippedApp.AppResources().SelectDeviceVisibilityPath);

                // Every data file type the shipped extension definitions name (all but the DAT_ types, which
                // name the user's own files) resolves through ExtensionManager, for its series, function and each
                // motor classification it lists, to a shipped file in one of the folders the screens read.
                var definitions = FileBase.Load<ExtensionDefinitionConfig>(Path.Combine(commonData, "settings.xxext"));
                string version = GlobalVariableSet.getDataVersion();
                string[] folders = { GlobalVariableSet.getCommonDataRelativePath(), GlobalVariableSet.getMergedSTDRelativePath(version),
                    GlobalVariableSet.getMergedWindowSettingInformationRelativePath(version), GlobalVariableSet.getMergedVisibilitiesRelativePath(version) };
                var kinds = new[] { ExtensionManager.FileTypes.Setting, ExtensionManager.FileTypes.Default, ExtensionManager.FileTypes.Std, ExtensionManager.FileTypes.Visibility };
                result["missing"] = string.Join(", ",
                    from series in definitions.DriverSerieses
                    from entry in series.Files
                    where !entry.Key.StartsWith("DAT_")
                    from classification in entry.MotorClassification.Split('|')
                    where !kinds.Any(kind => folders.Any(folder => File.Exists(Path.Combine(dataDir, folder,
                        ExtensionManager.GetFileName(kind, series.Name, entry.Key, entry.DriverClassification, classification)))))
                    select series.Name + "/" + entry.Key + "/" + entry.DriverClassification + "/" + classification);

                // The names the screens build at open with the selected driver function (HA) and motor classification
                // (DISC) resolve to a shipped file: the visibility files of the screens that ask with the driver function
                // and the status window settings 041 DeviceStatus reads under the driver sub series.
                var lookups = new[] {
                    (ResourceUtility.FileName.Visibility, "VPH", ResourceUtility.FileType.VIS_StateDisplay, "ALL"),
                    (ResourceUtility.FileName.Visibility, "VPH", ResourceUtility.FileType.VIS_Oscilloscope, "ALL"),
                    (ResourceUtility.FileName.Visibility, "VPH", ResourceUtility.FileType.VIS_OscPosTest, "ALL"),
                    (ResourceUtility.FileName.Visibility, "VPH", ResourceUtility.FileType.VIS_MainToolBar, "ALL"),
                    (ResourceUtility.FileName.Setting, "VPH-H", ResourceUtility.FileType.GUI_StateDisplay, "DISC"),
                };
                result["screenFilesMissing"] = string.Join(", ",
                    from lookup in lookups
                    let name = ResourceUtility.GetFileName(lookup.Item1, lookup.Item2, "HA", lookup.Item3, lookup.Item4)
                    let extension = Path.GetExtension(name)
                    where extension.Length < 2 || !new[] { "settings", "default", "visibility" }.Any(baseName =>
                        folders.Any(folder => File.Exists(Path.Combine(dataDir, folder, baseName + extension))))
                    select lookup.Item3 + "=" + name);

                // The CSV save branches (oscilloscope, OscTest, position check, frequency response) and the
                // oscilloscope log file dialog take their extensions under the series the start set.
                string seriesKey = globals.GetStringValue(GlobalVariableSet.GlobalKeys.DriverSeriesKey);
                result["csv+log"] = string.Join("|", new[] { ResourceUtility.FileType.DAT_OscilloscopeCsv, ResourceUtility.FileType.DAT_FrequencyResponseCsv, ResourceUtility.FileType.DAT_OscilloscopeLog }
                    .Select(type => ResourceUtility.GetExtension(seriesKey, ResourceUtility.FUNCTION_ALL, type, ResourceUtility.MOTORCLS_ALL, string.Empty, true)));

                // The words the reached screens hand to a file dialog, formatted with the arguments their readers
                // pass, are description|pattern pairs; the description-only ones get "(*.x)|*.x" appended.
                Func<string, string> word = LanguageXmlSettings.getValue;
                var filters = new Dictionary<string, string>
                {
                    ["selectDeviceParameterAllFileFilterVPH"] = word("selectDeviceParameterAllFileFilterVPH"),
                    ["mergeSelectFiles"] = word("mergeSelectFiles"),
                    ["commonCSVFileFilter"] = word("commonCSVFileFilter"),
                    ["WizardQueryDataFile"] = word("WizardQueryDataFile"),
                    ["mainToolBarExtFilterAdb"] = string.Format(word("mainToolBarExtFilterAdb"), "HA", "xxd07", "xxd07"),
                    ["mainToolBarExtFilterAdbWild"] = string.Format(word("mainToolBarExtFilterAdbWild"), "HA", "xxd07", "xxd07"),
                    ["parameterSettingSaveFileFilter"] = string.Format(word("parameterSettingSaveFileFilter"), "VPH", "HA", "xxd00", ""),
                    ["parameterSettingFileFilter"] = string.Format(word("parameterSettingFileFilter"), "VPH", "HA", "xxd00", word("SpecialParaExcelExtension")),
                    ["programSettingSaveFilter"] = string.Format(word("programSettingSaveFilter"), "VPH", "HA", "xxd01", ""),
                    ["programSettingFilter"] = string.Format(word("programSettingFilter"), "VPH", "HA", "xxd01"),
                    ["indirectDataSaveFileFilter"] = string.Format(word("indirectDataSaveFileFilter"), "VPH", "HA", "xxd02", ""),
                    ["indirectDataFileFilter"] = string.Format(word("indirectDataFileFilter"), "VPH", "HA", "xxd02"),
                    ["frequencySpectrumSaveFileFilterVPH"] = string.Format(word("frequencySpectrumSaveFileFilterVPH"), "", ""),
                    ["frequencySpectrumLoadFileFilterVPH"] = word("frequencySpectrumLoadFileFilterVPH"),
                    ["frequencyResponseSaveFileFilterVPH"] = string.Format(word("frequencyResponseSaveFileFilterVPH"), "csv", "csv"),
                    ["frequencyResponseLoadFileFilterVPH"] = word("frequencyResponseLoadFileFilterVPH"),
                    ["oscDataFileFilter"] = string.Format(word("oscDataFileFilter"), "csv", "csv"),
                    ["oscLogFileFilter"] = string.Format(word("oscLogFileFilter"), "xxd09", "xxd09"),
                    ["WizardCheckDataFileFilter"] = string.Format(word("WizardCheckDataFileFilter"), "csv", "csv"),
                };
                foreach (string description in new[] { "commonAllFileFilter", "oldParameterSettingFileFilter", "programSettingOldFilter", "indirectDataOldFileFilter" })
                {
                    filters[description] = word(description) + "(*.x)|*.x";
                }
                result["badFilters"] = string.Join(", ", filters.Where(f => f.Value.Contains("![key:") || f.Value.Split('|').Length % 2 != 0).Select(f => f.Key));

                // The ObdeLor wizard's constructor splits its range words into min|separator|max and later parses
                // the maximum speed's minimum; the SMT window parses its scale and time lists without their unit
                // words (the time list without its first entry) at the indexes it starts on (16, 6 and 18).
                result["wizardRanges"] = string.Join("|", new[] { "NiEATstartDisatanceRange", "NiEATdisatanceRange", "NiEATmaxspeedRange" }
                    .Select(key => word(key).Split('|').Length)) + "|" + int.Parse(word("NiEATmaxspeedRange").Split('|')[0]);
                string time = word("WizardMeasurementTimeCombo");
                double[] scales = word("WizardMeasurementScaleCombo").Replace(word("commonPercent"), "").Split('|').Select(double.Parse).ToArray();
                double[] times = time.Substring(time.IndexOf('|') + 1).Replace(word("commonSec"), "").Split('|').Select(double.Parse).ToArray();
                double[] autoTimes = word("SMTAutoZSTtimeCombo").Split('|').Select(double.Parse).ToArray();
                result["smtLists"] = (scales.Length > 16) + "|" + (times.Length > 6) + "|" + (autoTimes.Length > 18);

                // Every key a LanguageString names in the views of 041 and 049 has a word; a missing one
                // would show as the bare key.
                string root = Path.GetFullPath(Path.Combine(dataDir, "..", ".."));
                string[] viewKeys = (
                    from part in new[] { "041_ZalroRoApplicationWindows", "049_ZalroRoDataEditingSoftwareViews" }
                    from xaml in Directory.GetFiles(Path.Combine(root, part, "src"), "*.xaml", SearchOption.AllDirectories)
                    from Match use in Regex.Matches(File.ReadAllText(xaml), @"\{lang:LanguageString ([^,}\s]+)")
                    select use.Groups[1].Value).Distinct().ToArray();
                result["viewWords"] = (viewKeys.Length > 0) + "|" + string.Join(", ", viewKeys.Where(key => word(key).StartsWith("![key:")));
            }
        }
    }
}
