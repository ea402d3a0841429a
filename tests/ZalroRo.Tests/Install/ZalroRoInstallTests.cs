/*
 * Runs the ZalroRoInstall custom action against a temporary setup folder and a temporary
 * application folder. The setup folder holds a password-protected Resources.inst archive with one
 * language file. Commit is expected to unpack that archive into the app folder and remove the copy
 * staged under the temp folder, or to unpack the setup archive directly when staging fails.
 * Uninstall removes the Resources and ~Resources folders and keeps other files, and Dispose
 * deletes the root and any staged file.
 */
using ICSharpCode.SharpZipLib.Zip;
using InstallCustomAction;
using System;
using System.Collections;
using System.Configuration.Install;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using Xunit;

namespace ZalroRo.Tests.Install
{
    public class ZalroRoInstallTests : IDisposable
    {
        /// <summary>
        /// Fresh GUIDs keep repeated or parallel runs from sharing folders or staged paths.
        /// </summary>
        private readonly string root = Path.Combine(Path.GetTempPath(), "ZalroRoInstallTests-" + Guid.NewGuid().ToString("N"));
        private readonly string manufacturer = "ZalroRoTest-" + Guid.NewGuid().ToString("N");
        private string SetupDir => Path.Combine(root, "setup");
        private string AppDir => Path.Combine(root, "app");
        /// <summary>
        /// The staged path sits in the temp folder and is named by the manufacturer parameter.
        /// </summary>
        private string Staged => Path.Combine(Path.GetTempPath(), manufacturer);

        public ZalroRoInstallTests()
        {
            Directory.CreateDirectory(SetupDir);
            Directory.CreateDirectory(AppDir);
            // The entry path inside the archive is the one Commit must recreate under the app
            // folder.
            using (var zip = new ZipOutputStream(File.Create(Path.Combine(SetupDir, "Resources.inst"))) { Password = "ZIP_PASSWORD_PLACEHOLDER" })
            {
                byte[] data = Encoding.UTF8.GetBytes("<Resources />");
                zip.PutNextEntry(new ZipEntry("Resources/Language/Resources.xml"));
                zip.Write(data, 0, data.Length);
            }
        }

        public void Dispose()
        {
            Directory.Delete(root, true);
            // The staging-failure test leaves a plain file at this path, which has to be removed
            // as well.
            if (File.Exists(Staged)) File.Delete(Staged);
        }

        private ZalroRoInstall Action()
        {
            // The parameters point the action at its targets: manufacturer names the staged path,
            // dir is the app folder, and cd is the setup folder that holds Resources.inst.
            var action = new ZalroRoInstall { Context = new InstallContext() };
            action.Context.Parameters["manufacturer"] = manufacturer;
            action.Context.Parameters["dir"] = AppDir;
            action.Context.Parameters["cd"] = SetupDir;
            return action;
        }

        // Commit shows a message box on failure; the timeout turns that into a failed test.
        private void InstallAndCommit(ZalroRoInstall action)
        {
            var state = new Hashtable();
            action.Install(state);
            Assert.True(Task.Run(() => action.Commit(state)).Wait(60000), "Commit did not return");
        }

        [Fact]
        public void Commit_UnpacksResourcesIntoDir_AndRemovesStagedCopy()
        {
            InstallAndCommit(Action());

            Assert.Equal("<Resources />", File.ReadAllText(Path.Combine(AppDir, "Resources", "Language", "Resources.xml")));
            Assert.False(Directory.Exists(Staged));
        }

        [Fact]
        public void Uninstall_RemovesResourcesFolders_AndKeepsTheRest()
        {
            Directory.CreateDirectory(Path.Combine(AppDir, "Resources", "Language"));
            Directory.CreateDirectory(Path.Combine(AppDir, "~Resources"));
            File.WriteAllText(Path.Combine(AppDir, "App.exe.config"), "");

            Action().Uninstall(new Hashtable());

            Assert.False(Directory.Exists(Path.Combine(AppDir, "Resources")));
            Assert.False(Directory.Exists(Path.Combine(AppDir, "~Resources")));
            Assert.True(File.Exists(Path.Combine(AppDir, "App.exe.config")));
        }

        [Fact]
        public void Commit_WhenStagingFails_UnpacksTheSetupArchiveDirectly()
        {
            // A plain file already at the staged path makes staging fail, so Commit has to unpack
            // from the setup folder.
            File.WriteAllText(Staged, "");

            InstallAndCommit(Action());

            Assert.True(File.Exists(Path.Combine(AppDir, "Resources", "Language", "Resources.xml")));
        }
    }
}
