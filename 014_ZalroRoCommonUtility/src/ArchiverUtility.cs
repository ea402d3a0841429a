using ICSharpCode.SharpZipLib.Zip;
using System.IO;
using System.Xml;

namespace ZalroRo.Common.Utility
{
    /// <summary>
    /// Reads and writes the zip archives (optionally password protected) that hold the program's data files.
    /// </summary>
    public static class ArchiverUtility
    {
        private const string ARCHIVE_PASSWORD = "ARCHIVE_PASSWORD_PLACEHOLDER";

        /// <summary>
        /// Zips every file under folderPath into "zipBasePath.zip".
        /// </summary>
        public static bool FolderToZip(string folderPath, string zipBasePath, bool orgDirectoryDelete, bool password)
        {
            try
            {
                // Trailing separators are trimmed so that "out\" gives "out.zip" rather than
                // "out\.zip".
                string zipPath = zipBasePath.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + ".zip";
                // Subfolders are included and a null filter takes every file; with password false
                // the archive is not encrypted.
                new FastZip { Password = password ? ARCHIVE_PASSWORD : null }.CreateZip(zipPath, folderPath, true, null);
                // The folder is deleted only after the zip was written without an exception.
                if (orgDirectoryDelete)
                {
                    Directory.Delete(folderPath, true);
                }
                return true;
            }
            catch (IOException)
            {
                // Only IO failures become false; other exceptions, such as access denied, reach
                // the caller.
                return false;
            }
        }

        /// <summary>
        /// Zips one file into zipPath under its own name.
        /// </summary>
        public static bool CompressFileToZip(string zipPath, string filePath, bool orgFileDelete, bool password)
        {
            try
            {
                // The using block closes the zip stream, which completes the archive, before the
                // source file may be deleted below.
                using (var zip = new ZipOutputStream(File.Create(zipPath)))
                {
                    zip.Password = password ? ARCHIVE_PASSWORD : null;
                    // The entry holds only the file name, so no folder path is stored in the
                    // archive.
                    zip.PutNextEntry(new ZipEntry(Path.GetFileName(filePath)));
                    using (var src = File.OpenRead(filePath))
                    {
                        src.CopyTo(zip);
                    }
                }
                if (orgFileDelete)
                {
                    File.Delete(filePath);
                }
                return true;
            }
            catch (IOException)
            {
                return false;
            }
        }

        /// <summary>
        /// Plain file written before it is zipped into filePath.
        /// </summary>
        public static string GetTempSavePath(string filePath)
        {
            // Only the file name is kept, so targets with the same name in different folders share
            // one temp path.
            return Path.Combine(Path.GetTempPath(), Path.GetFileName(filePath));
        }

        public static void FileDelete(string folderPath)
        {
            if (Directory.Exists(folderPath))
            {
                Directory.Delete(folderPath, true);
            }
        }

        public static void DecompressZipToFile(string zipPath, string extractDirPath, string password)
        {
            new FastZip { Password = password }.ExtractZip(zipPath, extractDirPath, null);
        }

        /// <summary>
        /// Content of the archive's first file.
        /// </summary>
        public static byte[] DecompressZipToByte(string zipPath, string password)
        {
            using (var zip = new ZipFile(zipPath) { Password = password })
            using (var ms = new MemoryStream())
            {
                // Folder entries are skipped and only the first file entry is read; an archive
                // with no file yields an empty array.
                foreach (ZipEntry entry in zip)
                {
                    if (entry.IsFile)
                    {
                        using (var s = zip.GetInputStream(entry))
                        {
                            s.CopyTo(ms);
                        }
                        break;
                    }
                }
                return ms.ToArray();
            }
        }

        public static XmlDocument DecompressZipToXml(string zipPath, string password)
        {
            var doc = new XmlDocument();
            using (var ms = new MemoryStream(DecompressZipToByte(zipPath, password)))
            {
                // An empty or non-XML first file makes Load throw.
                doc.Load(ms);
            }
            return doc;
        }
    }
}
