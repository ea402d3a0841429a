using System;
using System.IO;
using System.Xml.Linq;
using ICSharpCode.SharpZipLib.Zip;

namespace ConvertTool_VPHtoVPV
{
    /// <summary>
    /// Zip形式のデータファイル（XML 1件を格納）の読み書き
    /// </summary>
    public static class ZipRead
    {
        /// <summary>
        /// Zipファイルの最初のエントリをXMLとして読み込む（エントリが無い場合はnull）
        /// </summary>
        public static XElement DecompressZipToXElement(string zipPath, string zipPassword)
        {
            using (var fs = new FileStream(zipPath, FileMode.Open, FileAccess.Read))
            using (var zis = new ZipInputStream(fs))
            {
                zis.Password = zipPassword;
                if (zis.GetNextEntry() == null)
                {
                    return null;
                }
                return XElement.Load(zis);
            }
        }

        /// <summary>
        /// 圧縮前のXMLを書き出す一時ファイルのパス
        /// </summary>
        public static string GetTempSavePath(string savePath)
        {
            return Path.Combine(Path.GetTempPath(), Path.GetFileNameWithoutExtension(savePath) + "_" + Guid.NewGuid().ToString("N") + ".xml");
        }

        /// <summary>
        /// ファイルをZipに格納する（エントリ名はZip名＋".xml"、append時は既存Zipへ追加）
        /// </summary>
        public static bool CompressFileToZip(string zipPath, string filePath, bool deleteFile, bool append)
        {
            try
            {
                string entryName = Path.GetFileNameWithoutExtension(zipPath) + ".xml";
                if (append && File.Exists(zipPath))
                {
                    using (var zip = new ZipFile(zipPath))
                    {
                        zip.BeginUpdate();
                        zip.Add(filePath, entryName);
                        zip.CommitUpdate();
                    }
                }
                else
                {
                    using (var zos = new ZipOutputStream(File.Create(zipPath)))
                    using (var fs = File.OpenRead(filePath))
                    {
                        zos.PutNextEntry(new ZipEntry(entryName) { DateTime = DateTime.Now });
                        fs.CopyTo(zos);
                        zos.CloseEntry();
                    }
                }
                if (deleteFile)
                {
                    File.Delete(filePath);
                }
                return true;
            }
            catch
            {
                return false;
            }
        }
    }
}
