/*
 * Loads an HTML page from a zip archive, which may have a password, and hands it to subscribers
 * through the ParameterGuideLoaded event. Open attaches the archive. LoadParameterGuid reads the
 * page text on a background task, then loads it into a WebBrowser-derived object on the caller's
 * synchronization context. When the page has no img elements, the event carries the text.
 * Otherwise a second background task extracts the page and its images into a temporary folder, and
 * the event carries the file URI. currentHtmlPath_ marks the request that is still wanted; results
 * for any other path are dropped.
 */
using ICSharpCode.SharpZipLib.Zip;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace ZalroRo.Common.Utility
{
    /// <summary>
    /// At most one of DocumentText and DocumentUrl is set. DocumentText is used when the page has
    /// no img elements, and DocumentUrl (a file URI) when images were extracted. Both are null when
    /// reading or extraction fails.
    /// </summary>
    public class ParameterGuideLoadedEventArgs : EventArgs
    {
        public string DocumentText;
        public Uri DocumentUrl;
        /// <summary>
        /// DocumentPath and DocumentType repeat the htmlPath and fileType of the request being
        /// answered.
        /// </summary>
        public string DocumentPath;
        public int DocumentType;

        public ParameterGuideLoadedEventArgs()
        {
        }
    }

    public class ParameterGuideFileLoader : IDisposable
    {
        public delegate void ParameterGuideLoadedEventHandler(object sender, ParameterGuideLoadedEventArgs e);

        private const int LOG_EVENT_ID = 777;

        /// <summary>
        /// zipFile_ stays null until Open succeeds. tmpDir_ is an absolute folder under the temp
        /// path that receives the extracted files.
        /// </summary>
        private ZipFile zipFile_;
        private string tmpDir_;

        /// <summary>
        /// unzipTask_ is the background read or extraction currently running. currentHtmlPath_ and
        /// currentFileType_ describe the latest request and are reset when the event is raised.
        /// </summary>
        private Task unzipTask_;
        private string currentHtmlPath_;
        private int currentFileType_;

        /// <summary>
        /// Decodes the HTML entry; it applies to reads started after it is set.
        /// </summary>
        private Encoding encoding_ = Encoding.UTF8;
        public Encoding Encoding
        {
            get { return this.encoding_; }
            set { this.encoding_ = value; }
        }

        public event ParameterGuideLoadedEventHandler ParameterGuideLoaded;

        public ParameterGuideFileLoader(string tmpDirName)
        {
            this.tmpDir_ = Path.Combine(Path.GetTempPath(), tmpDirName);
        }

        /// <summary>
        /// Closes the archive and deletes the temporary folder with its extracted files. Both
        /// happen only when an archive is open, and a failed delete is ignored.
        /// </summary>
        public void Dispose()
        {
            if (this.zipFile_ != null)
            {
                this.zipFile_.Close();
                this.zipFile_ = null;

                try
                {
                    Directory.Delete(this.tmpDir_, true);
                }
                catch
                {
                    //do_nothing
                }
            }
        }

        public bool Open(string zipPath, string password)
        {
            // Closing any earlier archive first also deletes its extracted files, so ExractFile's
            // already-exists check never reuses files from a different archive.
            this.Dispose();

            try
            {
                this.zipFile_ = new ZipFile(zipPath) { Password = password };
                Logger.Debug(LOG_EVENT_ID, "ParameterGuideFileLoader.Open({0})", zipPath);
            }
            catch (Exception e)
            {
                if (Logger.IsOutputDebugLog)
                {
                    Logger.Debug(LOG_EVENT_ID, "ParameterGuideFileLoader.Open({0}) - failed", zipPath);
                    Logger.InformationException(LOG_EVENT_ID, e);
                }
                // zipFile_ was never assigned, so it stays null, HasZipFile returns false and
                // LoadParameterGuid returns early.
                return false;
            }

            return true;
        }

        public void LoadParameterGuid(string htmlPath, int fileType)
        {
            Logger.Debug(LOG_EVENT_ID, "LoadParameterGuid({0}, {1})", htmlPath, fileType);

            if (this.zipFile_ == null)
            {
                return;
            }

            // Blocks the caller until the task recorded in unzipTask_, if any, has finished,
            // before another one is started.
            if (this.unzipTask_ != null)
            {
                this.unzipTask_.Wait();
            }

            // Recording the request here lets the continuation and DocumentCompleted recognise
            // results of an older call and drop them.
            this.currentHtmlPath_ = htmlPath;
            this.currentFileType_ = fileType;

            string documentText = null;

            CancellationTokenSource tokenSource = new CancellationTokenSource();
            // Both lambdas capture documentText. The background task writes it, and the
            // continuation reads it only after the task completes. A read error is logged and
            // leaves documentText null.
            this.unzipTask_ = Task.Factory.StartNew(() =>
            {
                LocalLogger logger = new LocalLogger();
                logger.Initialize("LoadParameterGuidTraceSource");
                try
                {
                    documentText = this.ReadParameterGuidFile(htmlPath);
                    logger.Debug(LOG_EVENT_ID, "LoadParameterGuid({0}, {1}) - done", htmlPath, fileType);
                }
                catch (Exception e)
                {
                    logger.ErrorException(LOG_EVENT_ID, e);
                }
                finally
                {
                    logger.Uninitialize();
                }
            }, tokenSource.Token);
            // The continuation runs on the synchronization context that is current when this
            // method is called, which is where the WebBrowser is created and used.
            // FromCurrentSynchronizationContext throws if the calling thread has no context.
            this.unzipTask_.ContinueWith(
                (Task task) =>
                {
                    // A missing entry or read failure is reported before the staleness check, so
                    // it raises the event with both values null even for a request that a newer
                    // call has replaced.
                    if (documentText == null)
                    {
                        Logger.Debug(LOG_EVENT_ID, "LoadParameterGuid({0}, {1}) - documentText = null", htmlPath, fileType);
                        this.RaiseParameterGuideLoaded(null, null);
                        return;
                    }

                    // A newer call has changed currentHtmlPath_, so this result is discarded
                    // without raising the event.
                    if (htmlPath != this.currentHtmlPath_)
                    {
                        Logger.Debug(LOG_EVENT_ID, "LoadParameterGuid({0}, {1}) - cancelled", htmlPath, fileType);
                        return;
                    }

                    this.unzipTask_ = null;

                    // AnalyzeHtmlPath tags the browser with its request so the handler can check
                    // that the request is still current. Setting DocumentText last starts the
                    // load, and DocumentCompleted fires later on this thread.
                    HtmlAnalyzer browser = new HtmlAnalyzer();
                    browser.AnalyzeHtmlPath = htmlPath;
                    browser.DocumentCompleted += this.HtmlAnalyzer_DocumentCompleted;
                    // Script errors in the page do not show dialogs.
                    browser.ScriptErrorsSuppressed = true;
                    browser.DocumentText = documentText;
                    Logger.Debug(LOG_EVENT_ID, "LoadParameterGuid({0}, {1}) - analyze", htmlPath, fileType);
                },
                TaskScheduler.FromCurrentSynchronizationContext());
        }

        public bool HasZipFile()
        {
            if (this.zipFile_ != null)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns null when the entry does not exist. Stream errors propagate to the caller, which
        /// logs them in LoadParameterGuid.
        /// </summary>
        protected string ReadParameterGuidFile(string htmlPath)
        {
            string documentText = null;
            ZipEntry htmlEntry = this.zipFile_.GetEntry(htmlPath);
            if (htmlEntry != null)
            {
                using (Stream stream = this.zipFile_.GetInputStream(htmlEntry))
                using (StreamReader sr = new StreamReader(stream, this.encoding_))
                {
                    documentText = sr.ReadToEnd();
                }
            }

            return documentText;
        }

        /// <summary>
        /// Takes a copy of the request's path and type before resetting them, so the event reports
        /// the finished request and the loader is ready for a new one.
        /// </summary>
        protected void RaiseParameterGuideLoaded(string text, Uri url)
        {
            Logger.Debug(LOG_EVENT_ID, "RaiseParameterGuideLoaded() : {0}", this.currentHtmlPath_);

            this.unzipTask_ = null;
            string path = this.currentHtmlPath_;
            int type = this.currentFileType_;

            this.unzipTask_ = null;
            this.currentHtmlPath_ = null;
            this.currentFileType_ = 0;

            if (this.ParameterGuideLoaded != null)
            {
                this.ParameterGuideLoaded(this,
                    new ParameterGuideLoadedEventArgs
                    {
                        DocumentText = text,
                        DocumentUrl = url,
                        DocumentPath = path,
                        DocumentType  = type
                    });
            }
        }

        /// <summary>
        /// Extracts the page and every image it references into the temp folder and returns the
        /// page's file URI. This overload reads src from live HtmlElement objects, so it has to run
        /// on the browser's thread.
        /// </summary>
        protected Uri ExtractRefFiles(string htmlPath, HtmlElementCollection imgList)
        {
            // tmpDir_ is already a rooted path, so Path.Combine returns it unchanged.
            string outDir = Path.Combine(Path.GetTempPath(), this.tmpDir_);
            ExractFile(this.zipFile_, outDir, htmlPath);

            string htmlDir = Path.GetDirectoryName(htmlPath);
            htmlDir = htmlDir.Replace("\\", "/");

            foreach (HtmlElement img in imgList)
            {
                string path = GetImgSrcPath(htmlDir, img);
                ExractFile(this.zipFile_, outDir, path);
            }

            // The absolute path built here is turned into a file URI by the Uri constructor.
            return new Uri(Path.Combine(outDir, htmlPath));
        }

        /// <summary>
        /// Works like the overload above, but uses src strings copied beforehand, so it can run on
        /// a background task.
        /// </summary>
        private Uri ExtractRefFiles(string htmlPath, List<string> srcList)
        {
            string outDir = Path.Combine(Path.GetTempPath(), this.tmpDir_);
            ExractFile(this.zipFile_, outDir, htmlPath);

            string htmlDir = Path.GetDirectoryName(htmlPath).Replace("\\", "/");
            foreach (string src in srcList)
            {
                // Removes the about: prefix the src value can carry, then resolves the rest
                // against the page's folder. For example, htmlDir guide/p with src ../img/a.png
                // gives guide/img/a.png.
                ExractFile(this.zipFile_, outDir, GetAbsolutePath(htmlDir, src.Replace("about:", string.Empty)));
            }

            return new Uri(Path.Combine(outDir, htmlPath));
        }

        // zip内の指定ファイルを指定フォルダに解凍
        private static void ExractFile(ZipFile zf, string outRootDir, string filePath)
        {
            // Writes one archive entry to outRootDir/filePath. It skips paths that resolve outside
            // outRootDir, files that already exist and names not found in the archive.
            Logger.Debug(LOG_EVENT_ID, "ExractFile({0})", filePath);

            // The trailing separator stops a sibling folder whose name starts with the root's
            // name, such as guide2 next to guide, from passing the StartsWith test.
            string rootDir = Path.GetFullPath(outRootDir).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            string outPath = Path.GetFullPath(Path.Combine(outRootDir, filePath));

            // 展開先フォルダの外を指すパスは処理しない
            if (outPath.StartsWith(rootDir, StringComparison.OrdinalIgnoreCase) == false)
            {
                Logger.Debug(LOG_EVENT_ID, "ExractFile({0}) - out of directory", filePath);
                return;
            }

            // 展開先に同名のファイルが存在していたら処理終了
            if (File.Exists(outPath) == true)
            {
                // An existing file is kept as it is, so repeated loads reuse earlier extractions
                // until Dispose deletes the folder.
                Logger.Debug(LOG_EVENT_ID, "ExractFile({0}) - file exist", filePath);
                return;
            }

            ZipEntry ze = zf.GetEntry(filePath);
            if (ze != null)
            {
                // Creates any intermediate folders for entries stored in subdirectories.
                Directory.CreateDirectory(Path.GetDirectoryName(outPath));
                using (Stream zfStream = zf.GetInputStream(ze))
                using (Stream wStream = new FileStream(outPath, FileMode.Create, FileAccess.Write))
                {
                    // 読み込みバッファ
                    byte[] buff = new byte[2048];
                    // Copies in 2048-byte chunks until Read returns 0 at the end of the stream.
                    int len;

                    // ストリームから読み込んでループ
                    while ((len = zfStream.Read(buff, 0, buff.Length)) > 0)
                    {
                        // 読み込んだ分を展開先ファイルに書き込む
                        wStream.Write(buff, 0, len);
                    }
                }
            }
        }

        /// <summary>
        /// Reads the src attribute and resolves it the same way as the string-based overload.
        /// </summary>
        private static string GetImgSrcPath(string htmlDir, HtmlElement imgElement)
        {
            string path = imgElement.GetAttribute("src");

            // aboutプロトコルの文字列を削除
            path = path.Replace("about:", string.Empty);

            return GetAbsolutePath(htmlDir, path);
        }

        /// <summary>
        /// Resolves relativePath against a slash-separated basePath. Each leading ../ drops one
        /// trailing folder, ./ is removed, and a leading / keeps only the root. An empty basePath
        /// returns relativePath untouched. A ../ with no folder left to drop throws
        /// ArgumentException, which the extraction task logs.
        /// </summary>
        private static string GetAbsolutePath(string basePath, string relativePath)
        {
            if (basePath == null || basePath.Length <= 0)
            {
                return relativePath;
            }

            if (relativePath == null || relativePath.Length <= 0)
            {
                return basePath;
            }

            basePath = basePath.TrimEnd('/');

            if (relativePath.StartsWith("../"))
            {
                int pos = basePath.LastIndexOf('/');
                if (pos < 0)
                {
                    throw new ArgumentException("パス指定が不正です", "IMG.src");
                }
                basePath = basePath.Remove(pos);
                relativePath = relativePath.Substring("../".Length);

                return GetAbsolutePath(basePath, relativePath);
            }
            else if (relativePath.StartsWith("./"))
            {
                relativePath = relativePath.Substring("./".Length);

                return GetAbsolutePath(basePath, relativePath);
            }
            else if (relativePath.StartsWith("/"))
            {
                // For a relative basePath the root is an empty string, so the result keeps its
                // leading slash.
                basePath = Path.GetPathRoot(basePath);
                basePath = basePath.TrimEnd('/');
                relativePath = relativePath.Substring("/".Length);
            }

            return (basePath + "/" + relativePath);
        }

        private void HtmlAnalyzer_DocumentCompleted(object sender, WebBrowserDocumentCompletedEventArgs e)
        {
            HtmlAnalyzer browser = (HtmlAnalyzer)sender;
            // Unsubscribes at once, so any later DocumentCompleted from the same browser is not
            // handled again.
            browser.DocumentCompleted -= this.HtmlAnalyzer_DocumentCompleted;

            if (browser.AnalyzeHtmlPath != this.currentHtmlPath_)
            {
                Logger.Debug(LOG_EVENT_ID, "HtmlAnalyzer_DocumentCompleted({0}) - cancelled", this.currentHtmlPath_);
                return;
            }

            string docText = browser.DocumentText;
            string analyzeHtmlPath = browser.AnalyzeHtmlPath;
            // The img collection is read here on the browser's thread, and its src values are
            // copied to strings before any background work starts.
            HtmlElementCollection imgList = browser.Document.GetElementsByTagName("img");

            browser = null;

            // A page without images needs no files on disk, so its text is delivered directly.
            if (imgList.Count == 0)
            {
                this.RaiseParameterGuideLoaded(docText, null);
                return;
            }

            Uri extractedHtmlPath = null;

            List<string> imgSrcList = new List<string>();
            foreach (HtmlElement img in imgList)
            {
                imgSrcList.Add(img.GetAttribute("src"));
            }

            CancellationTokenSource tokenSource = new CancellationTokenSource();
            // Extraction runs on the thread pool. A failure is logged and leaves extractedHtmlPath
            // null, and that null is then raised as the URL.
            this.unzipTask_ = Task.Factory.StartNew(() =>
            {
                LocalLogger logger = new LocalLogger();
                logger.Initialize("ParameterGuideUnzipTraceSource");

                try
                {
                    extractedHtmlPath = this.ExtractRefFiles(analyzeHtmlPath, imgSrcList);
                }
                catch (Exception ex)
                {
                    if (logger.IsOutputDebugLog)
                    {
                        logger.Debug(LOG_EVENT_ID, "ExtractRefFiles() - failed");
                        logger.ErrorException(LOG_EVENT_ID, ex);
                    }
                }
                finally
                {
                    logger.Uninitialize();
                }
            }, tokenSource.Token, TaskCreationOptions.AttachedToParent, TaskScheduler.Default);
            this.unzipTask_.ContinueWith(
                (Task task) =>
                {
                    // Raises the event only if no newer request has replaced this one during
                    // extraction.
                    if (analyzeHtmlPath == this.currentHtmlPath_)
                    {
                        this.RaiseParameterGuideLoaded(null, extractedHtmlPath);
                    }
                },
                TaskScheduler.FromCurrentSynchronizationContext());
        }

        /// <summary>
        /// WebBrowser that also records which htmlPath it was loaded for.
        /// </summary>
        private class HtmlAnalyzer : WebBrowser
        {
            public string AnalyzeHtmlPath;
        }
    }
}
