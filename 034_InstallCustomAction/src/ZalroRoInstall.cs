/*
 * Runs as an installer custom action that, on commit, unpacks a password-protected zip archive of
 * resources into the application directory, and on uninstall deletes the unpacked resource
 * folders. Commit builds a per-manufacturer temp folder, and CopyResourcesProc tries to copy the
 * archive there and extract that copy. Whenever a step returns a non-empty error string, it falls
 * back to extracting the archive that sits beside the setup file. The zipPath, targetdir and
 * deleteFile fields carry state from Commit to its finally block and to Rollback. Helpers report
 * failure as a message string, with "" meaning success.
 */
using ICSharpCode.SharpZipLib.Zip;
using System;
using System.Collections;
using System.Configuration.Install;
using System.IO;
using System.Windows.Forms;


namespace InstallCustomAction
{
    [System.ComponentModel.RunInstaller(true)]
    public class ZalroRoInstall : Installer
    {
        /// <summary>
        /// Path of the temp copy of the archive, set in Commit; while it is still "", DeleteFile
        /// skips it.
        /// </summary>
        private string zipPath = "";
        /// <summary>
        /// Per-manufacturer folder under the temp path; CopyTempResources creates it, and Commit's
        /// cleanup or Rollback removes it.
        /// </summary>
        private string targetdir = "";
        /// <summary>
        /// Cleared by ExtractResourcesFromInstaller so the temp archive is kept once the fallback
        /// path has run; Commit resets it to true on every call.
        /// </summary>
        private bool deleteFile = true;
        /// <summary>
        /// Archive file name, used both beside the setup file and inside the temp folder.
        /// </summary>
        private const string ResourcesFile = "Resources.inst";
        /// <summary>
        /// Password applied to the zip stream before any entry is read.
        /// </summary>
        private const string ZipPassword = "ZIP_PASSWORD_PLACEHOLDER";

        /// <summary>
        /// Performs the actions corresponding to the Install transaction between the application that specifies the setup action 
        /// and the Installer instance.
        /// </summary>
        /// <param name="stateSaver">An <see cref="T:System.Collections.IDictionary"></see> that is used to restore the installation to its preinstallation state.</param>
        public override void Install(IDictionary stateSaver)
        {
            // Install adds nothing of its own; all unpacking happens in Commit.
            base.Install(stateSaver);
        }

        /// <summary>
        /// Performs the actions corresponding to the Commit transaction between the application that specifies the setup action and the Installer instance.
        /// </summary>
        /// <param name="savedState">An <see cref="T:System.Collections.IDictionary"></see> that has the contents of the 
        /// application configuration file that was saved when Install was called.</param>
        public override void Commit(IDictionary savedState)
        {
            base.Commit(savedState);

            try
            {
                // 復号化したファイルのある場所を作る
                deleteFile = true;
                string result = "";
                
                // The temp path is tried first, and local application data is used only if that
                // folder does not exist.
                string tempdir = Path.GetTempPath();
                if (!Directory.Exists(tempdir))
                {
                    tempdir = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
                }
                // With temp "C:\Temp\" and manufacturer "Vendor", targetdir is C:\Temp\Vendor and
                // zipPath is C:\Temp\Vendor\Resources.inst. If the parameter is missing,
                // Path.Combine throws and the catch below reports it.
                string manufacturer = Context.Parameters["manufacturer"];
                targetdir = Path.Combine(tempdir, manufacturer);
                zipPath = Path.Combine(targetdir, ResourcesFile);
                // Installation directory the resources are unpacked into; its Resources subfolder
                // is replaced on each extraction.
                string exeDir = Context.Parameters["dir"];

                result = CopyResourcesProc(zipPath, exeDir, ResourcesFile);
                // The helpers return errors as strings, so a non-empty result is rethrown here to
                // reach the message box below.
                if (!string.IsNullOrEmpty(result))
                {
                    throw new Exception(result);
                }
            }
            catch (Exception e)
            {
                // The user sees the underlying error text, while the thrown InstallException makes
                // the setup treat the commit as failed.
                MessageBox.Show("Install Error : " + e.Message);
                throw new InstallException("Commit Error");
            }
            finally
            {
                // Cleanup runs after both success and failure; DeleteFile honours deleteFile, and
                // errors from either helper come back as strings that are ignored here.
                try
                {
                    DeleteFile(zipPath, deleteFile);
                    DeleteDirectory(targetdir);
                }
                catch (Exception e)
                {
                    Console.WriteLine(e.Message);
                }
            }
        }

        /// <summary>
        /// Performs the actions corresponding to the Rollback  transaction between the application that specifies the setup action 
        /// and the Installer instance.
        /// </summary>
        /// <param name="savedState">An <see cref="T:System.Collections.IDictionary"></see> that has the contents of the 
        /// application configuration file that was saved when Install was called.</param>
        public override void Rollback(IDictionary savedState)
        {
            base.Rollback(savedState);

            // Reuses the paths recorded by Commit; if Commit never set them on this instance they
            // are "", and both helpers do nothing.
            DeleteFile(zipPath, deleteFile);
            DeleteDirectory(targetdir);
        }

        /// <summary>
        /// Performs the actions corresponding to the Uninstall transaction between the application that specifies the setup action 
        /// and the Installer instance.
        /// </summary>
        /// <param name="savedState">An <see cref="T:System.Collections.IDictionary"></see> that has the contents of the application 
        /// configuration file that was saved when Install was called.</param>
        public override void Uninstall(IDictionary savedState)
        {
            try
            {
                // Removes the Resources and ~Resources folders before base.Uninstall runs. Since
                // DeleteDirectory returns its errors as strings, only exceptions such as those
                // from a missing dir parameter reach the catch.
                string exeDir = Context.Parameters["dir"];
                DeleteDirectory(Path.Combine(exeDir, "Resources"));
                DeleteDirectory(Path.Combine(exeDir, "~Resources"));

                base.Uninstall(savedState);
            }
            catch (Exception)
            {
                // Any failure is reported with this fixed message; the original exception text is
                // not included.
                throw new InstallException("DataEditingSoftware Uninstall Error : Delete Data Files or Directries");
            }
        }
        /// <summary>
        /// Deletes any stale temp copy, copies the archive from the cd folder into the temp folder,
        /// then extracts that copy. A failure at any of the three steps switches to extracting the
        /// cd archive directly, and that result is returned. The method returns "" on success or
        /// the last error message.
        /// </summary>
        private string CopyResourcesProc(string sourceFilePath, string extractDir, string resourcesName)
        {
            // The cd parameter names the folder holding the setup's Resources.inst.
            string exeResources = Path.Combine(Context.Parameters["cd"], resourcesName);

            // Tempフォルダにあるファイルを削除する
            string result = DeleteFile(sourceFilePath, true);
            // 削除できない場合は，ファイルを直接展開する
            if (!string.IsNullOrEmpty(result))
            {
                result = ExtractResourcesFromInstaller(exeResources, extractDir);
                return result;
            }

            // exeファイルと同じ場所にResources.instがあればそれをコピーする
            result = CopyTempResources(exeResources, sourceFilePath);
            // コピーに失敗した場合は
            if (!string.IsNullOrEmpty(result))
            {
                // exeファイルと同じ場所のResources.instを直接展開する
                result = ExtractResourcesFromInstaller(exeResources, extractDir);
                return result;
            }
            // Tempフォルダにあるファイルを展開できるかチェックする。
            result = DecompressZipToFile(sourceFilePath, extractDir, ZipPassword);
            if (!string.IsNullOrEmpty(result))
            {
                // exeファイルと同じ場所のResources.instを直接展開する
                result = ExtractResourcesFromInstaller(exeResources, extractDir);
                return result;
            }

            return result;
        }

        /// <summary>
        /// Creates targetdir if needed and copies the archive over any existing temp copy. If the
        /// source archive is absent, nothing is copied and "" is still returned, so the later
        /// extraction of the temp path fails and the fallback runs.
        /// </summary>
        private string CopyTempResources(string sourceFilePath, string tempFilePath)
        {
            try
            {
                if (!Directory.Exists(targetdir))
                {
                    Directory.CreateDirectory(targetdir);
                }
                if (File.Exists(sourceFilePath) && Directory.Exists(targetdir))
                {
                    File.Copy(sourceFilePath, tempFilePath, true);
                    // ファイルコピー後は待ち時間を設定する。
                    System.Threading.Thread.Sleep(500);
                }
            }
            catch (Exception ex)
            {
                // An empty exception message becomes "Unknown error", so callers never read a
                // failure as success.
                string result = ex.Message;
                if (string.IsNullOrEmpty(result))
                {
                    result = "Unknown error";
                }
                return result;
            }
            return "";
        }

        private string ExtractResourcesFromInstaller(string sourceFilePath, string extractDir)
        {
            // Marks the temp archive so that neither Commit's finally block nor Rollback deletes
            // it.
            deleteFile = false;
            return DecompressZipToFile(sourceFilePath, extractDir, ZipPassword);
        }

        /// <summary>
        /// Reads entries in order from the password-protected stream and writes each file under
        /// extractDir, keeping the entry's folder structure.
        /// </summary>
        private string DecompressZipToFile(string zipPath, string extractDir, string zipPassword)
        {
            try
            {
                // もし，存在していれば，Resourcesのディレクトリは削除する
                string resourcesDir = Path.Combine(extractDir, "Resources");
                // Removes any earlier Resources folder so no old files stay beside the new ones;
                // extraction still goes ahead if this delete fails.
                DeleteDirectory(resourcesDir);

                using (var str = new FileStream(zipPath, FileMode.Open, FileAccess.Read))
                {
                    using (var zipFile = new ZipInputStream(str))
                    {
                        zipFile.Password = zipPassword;
                        ZipEntry item;
                        while ((item = zipFile.GetNextEntry()) != null)
                        {
                            if (item.IsDirectory)
                            {
                                // A directory entry's name ends with a separator, so
                                // GetDirectoryName yields the folder itself; for example,
                                // "Resources/img/" gives "Resources\img".
                                string entryDir = Path.Combine(extractDir, Path.GetDirectoryName(item.Name));
                                // Each resolved path must stay inside extractDir; an entry such as
                                // "..\x.dll" throws and ends extraction with that message, leaving
                                // any files already written in place.
                                if (!IsInsideDirectory(extractDir, entryDir))
                                {
                                    throw new IOException("Invalid entry path: " + item.Name);
                                }
                                Directory.CreateDirectory(entryDir);
                                continue;
                            }
                            string fileName = Path.GetFileName(item.Name);
                            string saveDir = Path.Combine(extractDir, Path.GetDirectoryName(item.Name));
                            string savePath = Path.Combine(saveDir, fileName);
                            if (!IsInsideDirectory(extractDir, savePath))
                            {
                                throw new IOException("Invalid entry path: " + item.Name);
                            }
                            Directory.CreateDirectory(saveDir);

                            // FileMode.Create overwrites a file left by an earlier extraction.
                            using (var output = new FileStream(savePath, FileMode.Create, FileAccess.Write))
                            {
                                // Copies the data 2048 bytes at a time; Read returns 0 at the end
                                // of the current entry, and the outer loop then moves to the next
                                // entry.
                                byte[] block = new byte[2048];
                                int len;

                                while ((len = zipFile.Read(block, 0, block.Length)) > 0)
                                {
                                    output.Write(block, 0, len);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                string result = ex.Message;
                if (string.IsNullOrEmpty(result))
                {
                    result = "Unknown error";
                }
                return result;
            }
            return "";
        }

        /// <summary>
        /// Compares full paths case-insensitively after trimming trailing separators. The required
        /// separator after the root stops a sibling such as C:\AppX from matching the base C:\App,
        /// while the base itself still matches.
        /// </summary>
        private static bool IsInsideDirectory(string baseDir, string path)
        {
            string root = Path.GetFullPath(baseDir).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
            string full = Path.GetFullPath(path).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
            return string.Equals(full, root, StringComparison.OrdinalIgnoreCase) ||
                   full.StartsWith(root + Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// A disabled delete, an empty path or a missing file all count as success.
        /// </summary>
        private string DeleteFile(string filePath, bool deleteEnabled)
        {
            try
            {
                if (deleteEnabled && !string.IsNullOrEmpty(filePath) &&
                    File.Exists(filePath))
                {
                    // The read-only attribute is cleared first because File.Delete fails on
                    // read-only files.
                    File.SetAttributes(filePath, FileAttributes.Normal);
                    File.Delete(filePath);
                }
            }
            catch (Exception ex)
            {
                string result = ex.Message;
                if (string.IsNullOrEmpty(result))
                {
                    result = "Unknown error";
                }
                return result;
            }
            return "";
        }

        /// <summary>
        /// Deletes the folder and everything in it, and returns "" when the folder does not exist.
        /// </summary>
        private string DeleteDirectory(string folderPath)
        {
            try
            {
                if (!string.IsNullOrEmpty(folderPath) &&
                    Directory.Exists(folderPath))
                {
                    File.SetAttributes(folderPath, FileAttributes.Normal);
                    Directory.Delete(folderPath, true);
                }
            }
            catch (Exception ex)
            {
                string result = ex.Message;
                if (string.IsNullOrEmpty(result))
                {
                    result = "Unknown error";
                }
                return result;

            }
            return "";
        }
    }
}
