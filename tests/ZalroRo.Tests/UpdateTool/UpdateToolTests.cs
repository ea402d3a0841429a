using CommonUpdateTool;
using CommonUpdateTool.Command;
using CommonUpdateTool.Const;
using CommonUpdateTool.Utility;
using ICSharpCode.SharpZipLib.Zip;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;
using System.Runtime.Serialization;
using System.Threading;
using System.Threading.Tasks;
using Xunit;
using ZalroRo.Common.Command.Command;
using CommandExecConnect = CommonUpdateTool.Command.CommandExecConnect;

namespace ZalroRo.Tests.UpdateTool
{
    /// <summary>
    /// The update tool's commands against the stand-in client (Resources/1_0/CCT_D), which answers
    /// from a temporary server folder named by NDISC_SERVER_FOLDER.
    /// </summary>
    public class UpdateToolTests : IDisposable
    {
        private readonly string temp = Path.Combine(Path.GetTempPath(), "updatetool-" + Guid.NewGuid().ToString("N"));
        private readonly string server;

        public UpdateToolTests()
        {
            server = Path.Combine(temp, "server");
            Directory.CreateDirectory(server);
            Environment.SetEnvironmentVariable("NDISC_SERVER_FOLDER", server);
        }

        public void Dispose()
        {
            Directory.Delete(temp, true);
        }

        private MainForm StartTool(string appCurrentFilePath = "")
        {
            // The constructor names the window after the entry assembly, which the test runner's
            // domain lacks; the commands use the form only as f_main and MainForm.Instance.
            var form = (MainForm)FormatterServices.GetUninitializedObject(typeof(MainForm));
            GC.SuppressFinalize(form);
            typeof(MainForm).GetField("instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, form);
            MainForm.ArgData = new Dictionary<string, string> { ["api"] = "get_update_list", ["app_type"] = "DES", ["app_version"] = "1.0.0", ["app_current_file_path"] = appCurrentFilePath };
            UtilityResources.ReadManageFile();
            // Download, Command and Log folders go under the temporary folder
            ConstCommon.AppName = temp;
            ConstCommon.SoftwareVersion = "1.0.0";
            return form;
        }

        private string AddUpdate(string appType, string dataType, string version, string fileName)
        {
            string folder = Path.Combine(server, appType, dataType, version);
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, fileName), version);
            return Path.Combine(folder, fileName);
        }

        /// <summary>
        /// Stops the client process this test starts, for the given time once it runs, as a slow
        /// server would hold it. The watch runs on its own thread until the returned function
        /// ends it; that function tells whether a client was held.
        /// </summary>
        private static Func<bool> HoldClient(int milliseconds)
        {
            string self = Process.GetCurrentProcess().Id.ToString();
            bool held = false;
            var stop = new ManualResetEventSlim();
            var watcher = new Thread(() =>
            {
                while (!held && !stop.Wait(5))
                {
                    foreach (string proc in Directory.GetDirectories("/proc").Where(dir => Path.GetFileName(dir).All(char.IsDigit)))
                    {
                        try
                        {
                            string stat = File.ReadAllText(Path.Combine(proc, "stat"));
                            string parent = stat.Substring(stat.LastIndexOf(')') + 2).Split(' ')[1];
                            if (parent == self && File.ReadAllText(Path.Combine(proc, "cmdline")).Contains("CCT_D"))
                            {
                                string pid = Path.GetFileName(proc);
                                Process.Start("kill", "-STOP " + pid).WaitForExit();
                                Thread.Sleep(milliseconds);
                                Process.Start("kill", "-CONT " + pid).WaitForExit();
                                held = true;
                                break;
                            }
                        }
                        catch (IOException)
                        {
                            // a process that ended meanwhile
                        }
                    }
                }
            });
            watcher.Start();
            return () =>
            {
                stop.Set();
                watcher.Join();
                return held;
            };
        }

        private async Task<CommandExecConnect> CheckUpdateTool()
        {
            // as MainForm.CheckUpdateToolBeginProc(true)
            var cmd = new CommandExecConnect { f_main = StartTool() };
            CommandExecConnect.updateToolAvailable = "";
            CommandExecConnect.updateToolLatest = "";
            CommandExecBase.CmdType = UtilityConst.CmdTypeCheckUpdateTool;
            CommandExecBase.CmdStep = 1;
            await cmd.CheckUpdateToolCmdProc();
            return cmd;
        }

        [Fact]
        public async Task UpdateCheckFindsNewerVersion()
        {
            AddUpdate("UpdateTool", "Software", "1.0.0", "a.zip");
            AddUpdate("UpdateTool", "Software", "1.2.0", "b.zip");
            await CheckUpdateTool();
            Assert.Equal("true", CommandExecConnect.updateToolAvailable);
            Assert.Equal("1.2.0", CommandExecConnect.updateToolLatest);
        }

        [Fact]
        public void JapaneseWordsFileHoldsTheEnglishKeys()
        {
            // MainForm reads the words file of the language the argument or the OS locale picks.
            UtilityResources.ReadManageFile();
            Func<string, List<string>> keys = language =>
            {
                UtilityResources.SelectedLanguage = language;
                return System.Xml.Linq.XDocument.Load(UtilityResources.GetStringsFilePath()).Root.Elements("string").Select(e => (string)e.Attribute("name")).ToList();
            };
            Assert.Equal(keys("en-US"), keys("ja-JP"));
        }

        [Fact]
        public async Task FailingClientIsLoggedWithItsReply()
        {
            // no update tool on the server: the client answers fail and exits with 1
            CommandExecConnect cmd = await CheckUpdateTool();
            Assert.False(cmd.GetCmdResult());
            Assert.Equal("", CommandExecConnect.updateToolAvailable);
            SaveLog.SaveLogInfo();
            string log = File.ReadAllText(SaveLog.ReadLogInfo().Item1.Single());
            Assert.Contains("ERROR_DB_NO_UPDATE_INFO", log);
            Assert.Contains("\"1\"", log);
        }

        // A client stopped before it answers is reported in a message box, which nothing here
        // closes; the time limit fails the test instead.
        [Fact(Timeout = 60000)]
        public async Task LatestSetupIsDownloadedUnpackedAndRun()
        {
            // DES_Setup_1.1.0.zip holds DES_Setup_1.1.0/setup.exe, a program that exits with 0
            string zipSource = Path.Combine(temp, "zip");
            Directory.CreateDirectory(Path.Combine(zipSource, "DES_Setup_1.1.0"));
            AssemblyBuilder setup = AppDomain.CurrentDomain.DefineDynamicAssembly(new AssemblyName("setup"), AssemblyBuilderAccess.Save, Path.Combine(zipSource, "DES_Setup_1.1.0"));
            TypeBuilder type = setup.DefineDynamicModule("setup", "setup.exe").DefineType("Setup");
            MethodBuilder main = type.DefineMethod("Main", MethodAttributes.Static | MethodAttributes.Public, typeof(int), new[] { typeof(string[]) });
            main.GetILGenerator().Emit(OpCodes.Ldc_I4_0);
            main.GetILGenerator().Emit(OpCodes.Ret);
            type.CreateType();
            setup.SetEntryPoint(main);
            setup.Save("setup.exe");
            string zip = AddUpdate("DES", "Setup", "1.1.0", "DES_Setup_1.1.0.zip");
            new FastZip().CreateZip(zip, zipSource, true, null);

            // the installed application: a file with a file version
            string app = typeof(FastZip).Assembly.Location;
            MainForm form = StartTool(app);
            string unpacked = Path.Combine(UtilityResources.GetTmpDownloadFolderPath(), "DES_Setup_1.1.0");
            Directory.CreateDirectory(unpacked);
            File.WriteAllText(Path.Combine(unpacked, "stale.txt"), "");

            // as MainForm.UpdateExecCmdProc for the latest setup, with its command numbers
            CommandExecBase.DataType = UtilityUpdate.UpdateList.setup_latest.ToString();
            CommandExecBase.DataList.Clear();
            CommandExecBase.DataList.Add("DES;Setup;1.1.0");
            CommandExecBase.CmdType = 8;
            CommandExecBase.CmdStep = 1;
            var connect = new CommandExecConnect { f_main = form };
            Func<bool> held = HoldClient(12000);
            await connect.GetLatestSetupCmdProc();
            Assert.True(held());
            Assert.True(connect.GetCmdResult());
            CommandExecBase.CmdType = 10;
            CommandExecBase.CmdStep = 1;
            await new CommandExecUpdate { f_main = form }.RunSetupCmdProc();

            Assert.False(File.Exists(Path.Combine(unpacked, "stale.txt")));
            Assert.True(File.Exists(Path.Combine(unpacked, "setup.exe")));
            // the version is read again from the application once the setup exited with 0
            Assert.Equal(UtilityGeneral.GetFileVersion(app), MainForm.ArgData["app_version"]);
        }
    }
}
