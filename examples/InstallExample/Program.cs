using ICSharpCode.SharpZipLib.Zip;
using InstallCustomAction;
using System;
using System.Collections;
using System.Configuration.Install;
using System.IO;
using System.Text;

// Plays the part of Windows Installer for the ZalroRoInstall custom action, in a temp folder.
class Program
{
    static void Main()
    {
        string root = Path.Combine(Path.GetTempPath(), "InstallExample");
        string setupDir = Path.Combine(root, "setup"), appDir = Path.Combine(root, "app");
        Directory.CreateDirectory(setupDir);
        Directory.CreateDirectory(appDir);

        // The Resources.inst archive that the setup ships beside itself.
        using (var zip = new ZipOutputStream(File.Create(Path.Combine(setupDir, "Resources.inst"))) { Password = "ZIP_PASSWORD_PLACEHOLDER" })
        {
            byte[] data = Encoding.UTF8.GetBytes("<Resources />");
            zip.PutNextEntry(new ZipEntry("Resources/Language/Resources.xml"));
            zip.Write(data, 0, data.Length);
        }

        // The custom action data: [Manufacturer], [TARGETDIR] and the setup folder.
        var context = new InstallContext();
        context.Parameters["manufacturer"] = "ZalroRoExample";
        context.Parameters["dir"] = appDir;
        context.Parameters["cd"] = setupDir;
        var state = new Hashtable();
        var action = new ZalroRoInstall { Context = context };
        action.Install(state);
        action.Commit(state);
        Show("After Commit", appDir);
        action.Uninstall(state);
        Show("After Uninstall", appDir);

        // An install that fails before Commit is rolled back.
        var failed = new ZalroRoInstall { Context = context };
        state = new Hashtable();
        failed.Install(state);
        failed.Rollback(state);
        Show("After Rollback", appDir);
    }

    static void Show(string step, string dir)
    {
        Console.WriteLine(step + ": " + string.Join(", ", Directory.GetFileSystemEntries(dir, "*", SearchOption.AllDirectories)));
    }
}
