/*
 * Runs each test job in a new AppDomain after repeating the program's startup there, so each job
 * begins with fresh singletons. Run points the process's working directory at the shipped data
 * folder, passes the job to the domain as named data, runs StartAndRun there and reads back an
 * error string. It then restores the directory and unloads the domain. Connect, Disconnect and
 * AppResources give jobs the connection and resources the startup would.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Xml;
using ZalroRo.Application.Data;
using ZalroRo.Application.Data.Files.ExtensionDefinition;
using ZalroRo.Application.Merge;
using ZalroRo.Application.Windows;
using ZalroRo.Application.Xml;
using ZalroRo.Resource.Language;
using ZalroRo.Service;
using ZalroRo.Service.DeviceConnection;
using ZalroRo.Service.Vph;

namespace ZalroRo.Tests.ServiceFactory
{
    /// <summary>
    /// Runs a job after the main program's start (060 App.Application_Startup without its WPF parts)
    /// on the data the program ships (060_ZalroRoApplicationSolviNex/data, the working directory),
    /// against the simulated driver behind the USB host stand-in. Each job gets a fresh AppDomain, as
    /// the program a fresh process: the language resource, the settings store, the service factory
    /// and the simulated driver are set once per domain. A failure in the domain comes back as its text.
    /// </summary>
    internal static class ShippedApp
    {
        /// <summary>
        /// Cuts the base directory just before its tests/ZalroRo.Tests segment to reach the
        /// repository root. The test output path must contain that segment: otherwise IndexOf gives
        /// -1 and Substring throws.
        /// </summary>
        internal static readonly string DataDir = Path.Combine(
            AppDomain.CurrentDomain.BaseDirectory.Substring(0, AppDomain.CurrentDomain.BaseDirectory.IndexOf(Path.Combine("tests", "ZalroRo.Tests"))),
            "060_ZalroRoApplicationSolviNex", "data");

        public static void Run(CrossAppDomainDelegate job)
        {
            string cwd = Directory.GetCurrentDirectory();
            AppDomain domain = AppDomain.CreateDomain("App", null, new AppDomainSetup { ApplicationBase = AppDomain.CurrentDomain.BaseDirectory });
            try
            {
                // The working directory belongs to the process, not the domain, so the new domain
                // also resolves relative data paths against the data folder.
                Directory.SetCurrentDirectory(DataDir);
                // DoCallBack takes only a parameterless delegate, so the job travels as domain
                // data that StartAndRun fetches.
                domain.SetData("job", job);
                domain.DoCallBack(StartAndRun);
                // A null error means the startup and the job both finished; otherwise the
                // exception text becomes the assertion message.
                string error = (string)domain.GetData("error");
                Xunit.Assert.True(error == null, error);
            }
            finally
            {
                // The directory is restored even when the job failed, so later tests keep their
                // own working directory.
                Directory.SetCurrentDirectory(cwd);
                AppDomain.Unload(domain);
            }
        }

        private static void StartAndRun()
        {
            try
            {
                // The steps run in a fixed order: the service factory is initialized last, and the
                // job is called only after it.
                ZalroRo.Tests.Common.TestSettings.EnsureInitialized();
                LanguageResource.Initialize(GlobalVariableSet.COMMON_DATA_PATH, out _);
                new ManageXml();
                GlobalVariableSet globals = GlobalVariableSet.Instance;
                // The series caption comes from the language settings, while the English series
                // key is fixed to VPH.
                globals.SetValue(GlobalVariableSet.GlobalKeys.DeviceSeries, LanguageXmlSettings.getValue("settings.xxmci_series_VPH"));
                globals.SetValue(GlobalVariableSet.GlobalKeys.DeviceSeriesEng, "VPH");
                globals.SetValue(GlobalVariableSet.GlobalKeys.StandardDataVersion, ManageXml.getLatestVersion());
                ExtensionManager.Initialize();
                VphServiceFactory.Initialize(new VphServiceInitInfo { ImageDir = GlobalVariableSet.getImageRelativePath(), ResourceManager = new AppResources() });
                ((CrossAppDomainDelegate)AppDomain.CurrentDomain.GetData("job"))();
            }
            catch (Exception ex)
            {
                // A failure in any startup step or in the job is stored as text under "error" for
                // Run to read after DoCallBack returns.
                AppDomain.CurrentDomain.SetData("error", ex.ToString());
            }
        }

        /// <summary>
        /// A connection as the device/motor selection makes it, with the device's setting read first.
        /// </summary>
        public static ConnectingDevice Connect()
        {
            IDeviceConnectService service = ZalroRo.Service.ServiceFactory.Instance.DeviceConnectService;
            // The setting read for 0 is passed straight back to ConnectDevice with the same 0.
            return service.ConnectDevice(0, service.ReadDeviceMotorSetting(0));
        }

        public static void Disconnect(ConnectingDevice connection)
        {
            ZalroRo.Service.ServiceFactory.Instance.DeviceConnectService.DisconnectDevice(connection);
            // The connection is closed through the connect service before the factory is
            // uninitialized for it.
            ZalroRo.Service.ServiceFactory.Instance.UnInitialize(connection);
        }

        /// <summary>
        /// The App's resource manager (App.cs): its file paths, and the parameters of the merged STD
        /// file of the series, function and motor classification asked for.
        /// </summary>
        internal class AppResources : IResourceManager
        {
            /// <summary>
            /// Builds a common-data path whose file name uses the all-models, all-functions and
            /// all-motor-classes values. The name defaults to the settings file; only
            /// SelectDeviceVisibilityPath passes the visibility file.
            /// </summary>
            private static string Common(ResourceUtility.FileType type, ResourceUtility.FileName name = ResourceUtility.FileName.Setting) => Path.Combine(GlobalVariableSet.getCommonDataRelativePath(),
                ResourceUtility.GetFileName(name, ResourceUtility.MODEL_TYPE_ALL, ResourceUtility.FUNCTION_ALL, type, ResourceUtility.MOTORCLS_ALL, "", true));
            public string DeviceXmlPath => Common(ResourceUtility.FileType.STD_DeviceInformation);
            public string MotorXmlPath => Common(ResourceUtility.FileType.STD_MotorInformation);
            public string Encoder1XmlPath => Common(ResourceUtility.FileType.STD_Encoder1Information);
            public string Encoder2XmlPath => Common(ResourceUtility.FileType.STD_Encoder2Information);
            public string MagneticPoleSensorXmlPath => Common(ResourceUtility.FileType.STD_PoleSensorInformation);
            public string SelectDeviceVisibilityPath => Common(ResourceUtility.FileType.VIS_SelectDeviceMotor, ResourceUtility.FileName.Visibility);
            public string SelectDeviceWindowSettingPath => Common(ResourceUtility.FileType.GUI_SelectDeviceMotor);
            /// <summary>
            /// Unlike the other paths, this file name comes from ExtensionManager, for the VPH
            /// series with "ALL" in two of its arguments.
            /// </summary>
            public string DeviceAddressXmlPath => Path.Combine(GlobalVariableSet.getCommonDataRelativePath(),
                ExtensionManager.GetFileName(ExtensionManager.FileTypes.Std, "VPH", "STD_DeviceInformationLoadDeviceInformation", "ALL", "ALL", string.Empty));
            public string ImageDir => GlobalVariableSet.getImageRelativePath();
            public string TranslateString(string src) => LanguageXmlSettings.getTranslatedValue(src);

            /// <summary>
            /// Takes the first matching parameter. When none matches, it returns a new parameter
            /// with only the number and the default set.
            /// </summary>
            public DeviceParameter<T> GetDeviceParameter<T>(string paramNo, string series, string classfication, string function, T defaultValue = default(T))
                => GetDeviceParameters(paramNo, series, classfication, function, defaultValue).FirstOrDefault() ?? new DeviceParameter<T> { ParameterNo = paramNo, Value = defaultValue };

            public IList<DeviceParameter<T>> GetDeviceParameters<T>(string paramNo, string series, string classfication, string function, T defaultValue = default(T))
            {
                var doc = new XmlDocument();
                // Each call loads the merged STD parameter file of the current data version anew.
                // A null function falls back to FUNCTION_AUTO in the file name.
                doc.Load(Path.Combine(GlobalVariableSet.getMergedSTDRelativePath(GlobalVariableSet.getDataVersion()),
                    ResourceUtility.GetFileName(ResourceUtility.FileName.Setting, series, function ?? ResourceUtility.FUNCTION_AUTO, ResourceUtility.FileType.STD_Parameter, classfication, "")));
                // Text converts through the type converter registered for T; DeviceParameter<int>,
                // for example, uses the int converter.
                Func<string, T> convert = text => (T)TypeDescriptor.GetConverter(typeof(T)).ConvertFromString(text);
                // Selects every parameter element whose parameter_no equals paramNo. Candidate
                // values and captions split on '|' with empty parts dropped, so an element without
                // those attributes gives empty lists.
                return doc.SelectNodes(string.Format("parameters/parameter[@parameter_no='{0}']", paramNo)).Cast<XmlElement>().Select(e => new DeviceParameter<T>
                {
                    ParameterNo = paramNo,
                    DeviceNo = e.GetAttribute("device_no"),
                    Value = convert(e.GetAttribute("value")),
                    CandidateValue = e.GetAttribute("candidate_value").Split(new[] { '|' }, StringSplitOptions.RemoveEmptyEntries).Select(convert).ToList(),
                    CandidateCaption = e.GetAttribute("candidate").Split(new[] { '|' }, StringSplitOptions.RemoveEmptyEntries).ToList(),
                }).ToList();
            }
        }
    }
}
