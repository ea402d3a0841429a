/*
 * Builds a temporary program folder from copies of the shipped resources, makes it the working
 * directory and runs Runner in a fresh application domain, so the provider's process-wide lookups
 * start from nothing in each case. Runner sets the global keys, installs a Services factory and
 * seeds an OscilloDevice's memory. It then hands the StatusProvider's memory lists to an OscTest
 * task, measures until the task stops and turns each status group of the stopped data into one
 * line of text. Only strings cross back to the test, and an "error" entry carries any exception's
 * text.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Xunit;
using ZalroRo.Application.Data;
using ZalroRo.DataEditingSoftware.ViewModels;
using ZalroRo.DeviceControlTask;
using ZalroRo.DeviceControls;
using ZalroRo.DeviceValue;
using ZalroRo.Service;
using ZalroRo.Service.IOData;
using ZalroRo.Service.Oscilloscope;
using ZalroRo.Service.OscTest;
using ZalroRo.Service.DeviceConnection;
using ZalroRo.Service.OscTest.Implementation;
using ZalroRo.Service.Status.Implementation;
using ZalroRo.Tests.Oscilloscope;

namespace ZalroRo.Tests.Services
{
    /// <summary>
    /// The 048 StatusProvider as SMT and the ObdeLor check position use it around an OscTest
    /// measurement, on the status window settings and alarm list the main program ships. Each case
    /// runs in its own application domain: the provider's file names come from process-wide state
    /// (the extension table read from the working folder at first use, the global keys, the
    /// service factory).
    /// </summary>
    [Collection("CurrentDirectory")]
    public class StatusProviderTests
    {
        private static readonly string DataDir = Path.Combine(ServiceFactory.ShippedApp.DataDir, "Resources");

        /// <summary>
        /// The program folder as the provider reads it: the extension definitions, the status window
        /// settings and the alarm list under the names 060 ships them (the alarm list as default).
        /// </summary>
        private static Dictionary<string, string> Run()
        {
            // A new folder per run, so cases never see each other's files and the finally block
            // can delete the whole tree.
            string root = Path.Combine(Path.GetTempPath(), "status-" + Guid.NewGuid().ToString("N"));
            string common = Path.Combine(root, "Resources", "CommonData");
            string merged = Path.Combine(root, "Resources", "A001_001", "MergedData");
            Directory.CreateDirectory(common);
            Directory.CreateDirectory(Path.Combine(merged, "WindowSettingInformation"));
            Directory.CreateDirectory(Path.Combine(merged, "STD"));
            File.Copy(Path.Combine(DataDir, "CommonData", "settings.xxext"), Path.Combine(common, "settings.xxext"));
            // The shipped alarm list is copied from settings.xxalw to default.xxalw.
            File.Copy(Path.Combine(DataDir, "A001_001", "MergedData", "STD", "settings.xxalw"), Path.Combine(merged, "STD", "default.xxalw"));
            File.Copy(Path.Combine(DataDir, "A001_001", "MergedData", "WindowSettingInformation", "default.xxsts"),
                Path.Combine(merged, "WindowSettingInformation", "default.xxsts"));

            string cwd = Directory.GetCurrentDirectory();
            // The base directory is the current one, so the new domain can load this test assembly
            // and create Runner from it.
            AppDomain domain = AppDomain.CreateDomain("StatusProvider", null, new AppDomainSetup { ApplicationBase = AppDomain.CurrentDomain.BaseDirectory });
            try
            {
                // The working directory belongs to the whole process, so it must be changed before
                // Runner is created; the provider then reads root's Resources folder when it first
                // looks up a file.
                Directory.SetCurrentDirectory(root);
                // Runner is a MarshalByRefObject, so this is a proxy: Run executes inside the
                // other domain, and only its returned dictionary comes back to this one.
                var runner = (Runner)domain.CreateInstanceAndUnwrap(typeof(Runner).Assembly.FullName, typeof(Runner).FullName);
                Dictionary<string, string> result = runner.Run();
                // The message is the exception's text, so a failure inside the domain shows its
                // own stack.
                Assert.False(result.ContainsKey("error"), result.ContainsKey("error") ? result["error"] : null);
                return result;
            }
            finally
            {
                // Restored first, so root is no longer the working directory when it is deleted
                // two lines below.
                Directory.SetCurrentDirectory(cwd);
                AppDomain.Unload(domain);
                Directory.Delete(root, true);
            }
        }

        [Fact]
        public void MeasurementStopConvertsTheStatusGroupsTheShippedSettingsDefine()
        {
            Dictionary<string, string> result = Run();

            // The seeded values 1234, 10, 11, 1201 and 400 come back under their labels; entries
            // whose addresses were never seeded read as 0.
            Assert.Equal("speed=1234,C002=0,C107=0,C106=0,C108=0", result["statusInfo"]);
            Assert.Equal("AL=10 Overcurrent", result["alarm"]);
            Assert.Equal("FL=11 Overload", result["warning"]);
            Assert.Equal("SJNO=1201,CAP=400,VOLT=0", result["device"]);
        }

        /// <summary>
        /// The factory's services for one connection, the implementations VphServiceFactory maps
        /// (its own start needs the model files of a device selection).
        /// </summary>
        private class Services : ZalroRo.Service.ServiceFactory
        {
            /// <summary>
            /// One instance per requested interface type, created on first request and returned on
            /// every later one.
            /// </summary>
            private readonly Dictionary<Type, IService> services_ = new Dictionary<Type, IService>();

            /// <summary>
            /// Setting instance_ makes this object what ServiceFactory.Instance returns, which both
            /// the provider and Steps rely on.
            /// </summary>
            public Services() { instance_ = this; }

            public override IDeviceConnectService DeviceConnectService { get { return null; } }

            public override T GetService<T>(ConnectingDevice connectingDevice)
            {
                IService service;
                if (!services_.TryGetValue(typeof(T), out service))
                {
                    // Every requested type other than IOscTestService is served by a
                    // MonitorStatusService.
                    var created = typeof(T) == typeof(IOscTestService) ? (ServiceBase)new OscTestService() : new MonitorStatusService();
                    // Initialized with the connection's scheduler, so the service's device reads
                    // go through the TaskScheduler that Steps creates.
                    created.Initialize(connectingDevice.DeviceControlTaskScheduler, null);
                    services_[typeof(T)] = service = (IService)created;
                }
                return (T)service;
            }

            public override void UnInitialize(ConnectingDevice connectingDevice) { }
        }

        /// <summary>
        /// Public and MarshalByRefObject so the other domain can create it by type name and hand
        /// back a proxy.
        /// </summary>
        public class Runner : MarshalByRefObject
        {
            public Dictionary<string, string> Run()
            {
                var result = new Dictionary<string, string>();
                try
                {
                    // Any exception is caught here, so the caller always receives a dictionary.
                    Steps(result);
                }
                catch (Exception ex)
                {
                    // Exceptions of the libraries do not cross the domain boundary; their text does.
                    result["error"] = ex.ToString();
                }
                return result;
            }

            private static string Text(List<AlarmWarningStatus> list)
            {
                // A null list prints as "null", so a group that was never read shows up in the
                // assertion instead of throwing.
                return list == null ? "null" : string.Join(",", list.Select(s => s.Label + "=" + s.AlarmNo + " " + s.Data));
            }

            private static string Text(List<DeviceStatus> list)
            {
                return list == null ? "null" : string.Join(",", list.Select(s => s.Label + "=" + s.Data));
            }

            private static void Steps(Dictionary<string, string> result)
            {
                // The global keys are set before the factory and the provider exist, because the
                // provider's file names are built from them.
                ZalroRo.Tests.Common.TestSettings.EnsureInitialized();
                GlobalVariableSet globals = GlobalVariableSet.Instance;
                globals.SetValue(GlobalVariableSet.GlobalKeys.DeviceSeries, "VPH");
                globals.SetValue(GlobalVariableSet.GlobalKeys.SwicthType, "HA");
                globals.SetValue(GlobalVariableSet.GlobalKeys.MotorClassification, "DISC");
                globals.SetValue(GlobalVariableSet.GlobalKeys.StandardDataVersion, "A001_001");
                new Services();

                // Memory is seeded before the connection opens, so the measurement reads these
                // values; any address not set here reads as 0.
                var device = new OscilloDevice(1);
                device.Memory["R6500"] = 1234;
                device.Memory["D600"] = 10;
                device.Memory["D602"] = 11;
                device.Memory["D420"] = 1201;
                device.Memory["R14000"] = 400;
                var connection = new DeviceConnection(device);
                connection.Connect();
                var scheduler = new TaskScheduler(connection);
                // ConnectingDevice ties the connection to the scheduler, and the factory reads
                // that scheduler back from it.
                var connecting = new ConnectingDevice(connection, scheduler, null);
                try
                {
                    var provider = new StatusProvider(connecting);
                    // The provider must be initialized before it is asked for any memory list or
                    // support memory.
                    provider.Initialize();
                    // SMTViewModel.InitializeMeasuringTask
                    IOscTestService service = ZalroRo.Service.ServiceFactory.Instance.GetService<IOscTestService>(connecting);
                    service.Condition.DataResolution = 250;
                    service.Condition.MaxStorageTime = 100;
                    IOscTestscope task = service.CreateTask(servoAmplifierNo: 0, uNo: 0);
                    task.UnitMemory = new MemoryRange(new ZalroRo.DeviceValue.DeviceAddress("D100"), DeviceValueTypes.Word);
                    // Each status group gets its memory list and its support memory from the same
                    // provider, so the stopped data pairs each group's values with its support
                    // flag.
                    task.StatusInfoMemoryList = provider.CreateStatusMemoryList();
                    task.DeviceStatusMemoryList = provider.CreateDeviceMemoryList();
                    task.AlarmStatusMemoryList = provider.CreateAlarmMemoryList();
                    task.WarningStatusMemoryList = provider.CreateWarningMemoryList();
                    task.NotificationStatusMemoryList = provider.CreateNotificationMemoryList();
                    task.EncoderStatusMemoryList = provider.CreateEncoderMemoryList();
                    task.MotorStatusMemoryList = provider.CreateMotorMemoryList();
                    task.StatusSupportMemory = provider.CreateStatusSupportMemory();
                    task.DeviceSupportMemory = provider.CreateDeviceSupportMemory();
                    task.AlarmSupportMemory = provider.CreateAlarmSupportMemory();
                    task.WarningSupportMemory = provider.CreateWarningSupportMemory();
                    task.NotificationSupportMemory = provider.CreateNotificationSupportMemory();
                    task.EncoderSupportMemory = provider.CreateEncoderSupportMemory();
                    task.MotorSupportMemory = provider.CreateMotorSupportMemory();
                    // TaskStopped may fire on another thread; the event lets this thread wait up
                    // to ten seconds for it.
                    var stopped = new ManualResetEvent(false);
                    task.TaskStopped += (sender, e) => stopped.Set();
                    // Measure drives the task on the given scheduler against the seeded device
                    // until the task stops.
                    OscilloscopeServiceTests.Measure(scheduler, task, device);
                    Assert.True(stopped.WaitOne(10000));

                    // SMTViewModel.UpdateStatus
                    OscilloStoppedData data = task.StoppedData;
                    // Only the status info and device status conversions take the unit value;
                    // alarm and warning use their support flag and list alone.
                    result["statusInfo"] = Text(provider.CreateStatusInfo(data.UnitValue, data.StatusSupportFlag, data.StatusInfoList));
                    result["device"] = Text(provider.CreateDeviceStatus(data.UnitValue, data.DeviceSupportFlag, data.DeviceStatusList));
                    result["alarm"] = Text(provider.CreateAlarmStatus(data.AlarmSupportFlag, data.AlarmStatusList));
                    result["warning"] = Text(provider.CreateWarningStatus(data.WarningSupportFlag, data.WarningStatusList));
                }
                finally
                {
                    // The scheduler stops before the connection closes, and both happen even when
                    // a step throws.
                    scheduler.Stop();
                    connection.Disconnect();
                }
            }
        }
    }
}
