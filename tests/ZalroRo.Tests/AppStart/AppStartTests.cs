using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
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
            }
        }
    }
}
