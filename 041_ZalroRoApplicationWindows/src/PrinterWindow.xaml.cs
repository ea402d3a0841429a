/*
 * Builds a print preview from WPF user controls, one numbered fixed page per control, or, when an
 * XPS file path is given, from that file plus one extra page made from the first control.
 * Window_Loaded lays each control onto an A4 page (8.27 by 11.69 inches at 96 pixels per inch) and
 * hands the resulting fixed documents to the viewers. printPages feeds a second, separately
 * printed document built the same way. CalcPageSize and CalcLayoutSize supply the page and content
 * sizes that getPageContent uses. A progress window is shown during loading when ProgressWinValue
 * is set beforehand, and Window_Closing closes the XPS package and deletes its file.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Xps.Packaging;
using ZalroRo.Common.Utility;
using ZalroRo.Common.Windows;


namespace ZalroRo.Application.Windows
{
    /// <summary>
    /// PrinterWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class PrinterWindow : Window
    {
        /// <summary>
        /// displays supplies the pages of the preview document; printPages, when non-empty,
        /// supplies a parallel set for separate printing and is read at the same indexes as
        /// displays.
        /// </summary>
        private List<UserControl> displays = new List<UserControl>(), printPages = new List<UserControl>();
        /// <summary>
        /// Opened only in the XPS branch of Window_Loaded and kept open until Window_Closing,
        /// because documentViewer3 reads its pages from it.
        /// </summary>
        private XpsDocument xpsDoc2;
        /// <summary>
        /// Empty selects the control-only preview; otherwise it names the XPS file that is shown
        /// and then deleted when the window closes.
        /// </summary>
        private string XspPath = "";
        private DataEditSoftLog desLog = DataEditSoftLog.Instance;
        /// <summary>
        /// Set only by the landscape constructor; the other constructors leave it false, so their
        /// pages are portrait.
        /// </summary>
        private bool isLandscapeMode;
        /// <summary>
        /// Exists only while Window_Loaded runs, and only when ProgressWinValue is not -1.
        /// </summary>
        private ProgressReportWindow progress;
        /// <summary>
        /// Progressのバーをうごかす
        /// </summary>
        /// <param name="modValue"></param>
        private void ProgressUp(double modValue = -1)
        {
            if (this.progress != null)
            {
                // The message is written before and after the change, so it ends up matching the
                // new value.
                progress.ProgressMessagge = progress.Value.ToString() + "%";
                // -1 is the default and means step by one, so the bar can't be set to -1
                // explicitly; e.g. at 85 a call with no argument moves it to 86.
                if (modValue == -1)
                {
                    progress.Value = progress.Value + 1;
                }
                else
                {
                    progress.Value = modValue;
                }
                progress.ProgressMessagge = progress.Value.ToString() + "%";
            }
        }

        /// <summary>
        /// -1以外のときProgressWindowを出す
        /// </summary>
        private double progressWinValue = -1;
        /// <summary>
        /// Must be set before the window loads to take effect; its value becomes the bar's starting
        /// position.
        /// </summary>
        public double ProgressWinValue
        {
            get { return progressWinValue; }
            set { progressWinValue = value; }
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public PrinterWindow()
        {
            InitializeComponent();
        }
        /// <summary>
        /// 印刷専用画面コンストラクタ
        /// </summary>
        /// <param name="printDisplays"></param>
        public PrinterWindow(List<UserControl> printDisplays)
        {
            InitializeComponent();

            // printPages stays empty here, so no separate print document is built.
            displays.AddRange(printDisplays);
        }
        /// <summary>
        /// 印刷専用画面コンストラクタ
        /// </summary>
        /// <param name="displays"></param>
        /// <param name="isLandscape"></param>
        public PrinterWindow(List<UserControl> displays, List<UserControl> printPages, bool isLandscape = false)
        {
            // Assigned before InitializeComponent; getPageContent reads it for every page size.
            isLandscapeMode = isLandscape;
            InitializeComponent();
            this.documentViewer1.IsLandscapeMode = isLandscape;
            this.displays.AddRange(displays);
            this.printPages.AddRange(printPages);
        }
        /// <summary>
        /// 印刷専用画面コンストラクタ
        /// </summary>
        /// <param name="displays"></param>
        /// <param name="printPages"></param>
        /// <param name="xpsPath"></param>
        public PrinterWindow(List<UserControl> displays, List<UserControl> printPages, string xpsPath)
        {
            InitializeComponent();

            this.displays.AddRange(displays);
            this.printPages.AddRange(printPages);
            // isLandscapeMode stays false here, so the XPS preview pages are portrait.
            XspPath = xpsPath;
        }



        /// <summary>
        /// プリントする紙の余白を含んだサイズを調整する
        /// </summary>
        /// <param name="isLandscape">ランドスケープ</param>
        public static Size CalcLayoutSize(bool isLandscape)
        {
            //ページサイズの取得
            Size size = CalcPageSize(isLandscape);
            // Margin in pixels on every side; in portrait the 793.92 by 1122.24 page leaves 613.92
            // by 942.24 for content.
            double margin = 90;

            //余白をけずってサイズを作る
            return new Size(size.Width - (margin * 2), size.Height - (margin * 2));
        }
        /// <summary>
        /// WindowLoaded
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            if (progressWinValue != -1)
            { 
                progress = new ProgressReportWindow(this, Visibility.Visible);
                this.ProgressUp(progressWinValue);
                progress.Topmost = true;
                progress.Show(); 
            }
            // With no XPS path every control becomes one numbered page; otherwise only the first
            // control is used.
            if (string.IsNullOrEmpty(XspPath))
            {
                FixedDocument fixedDoc = new FixedDocument();

                //印刷設定のランドスケープを適用
                for (int count = 0; count < displays.Count; count++)
                {
                    // A new one-page document each iteration; each is passed to SetDocList, so
                    // documentViewer1 receives one paginator per page.
                    FixedDocument fixedDocSeparate = new FixedDocument();
                    fixedDoc.DocumentPaginator.PageSize = CalcPageSize(isLandscapeMode);

                    // Page numbers count against displays.Count, e.g. the third of five controls
                    // is labeled 3/5.
                    PageContent pageContent = getPageContent(count, displays, displays.Count);

                    fixedDoc.Pages.Add(pageContent);

                    if (printPages != null && printPages.Count > 0)
                    {
                        // Indexed with the same count as displays, so printPages needs at least as
                        // many entries as displays whenever it is non-empty.
                        PageContent separatePageContent = getPageContent(count, printPages, printPages.Count);
                        fixedDocSeparate.Pages.Add(separatePageContent);
                        documentViewer1.SetDocList(fixedDocSeparate.DocumentPaginator);
                    }
                }

                documentViewer1.Document = fixedDoc;
                documentViewer1.FitToWidth();
                documentViewer1.FixedDoc = fixedDoc;
            }
            else
            {
                FixedDocument fixedDoc = new FixedDocument();
                FixedDocument printSeparateFixedDoc = new FixedDocument();

                fixedDoc.DocumentPaginator.PageSize = CalcPageSize(isLandscapeMode);

                // FileAccess.Read opens the existing package without writing to it; the file stays
                // in use until Window_Closing closes it.
                xpsDoc2 = new XpsDocument(this.XspPath, FileAccess.Read);
                // Jumps the bar to 85 once the package is open; each later ProgressUp call without
                // an argument adds one.
                ProgressUp(85);

                // Only displays[0] is used, and its label counts the XPS pages plus this one, e.g.
                // a three-page file gives 1/4.
                PageContent pageContent = getPageContent(0, displays, xpsDoc2.GetFixedDocumentSequence().DocumentPaginator.PageCount + 1);

                fixedDoc.Pages.Add(pageContent);
                ProgressUp();

                //printPageにページがAddされていれば、別印刷ページで印刷できるようにAddしておく
                if (printPages != null && printPages.Count > 0)
                {
                    PageContent separatePageContent = getPageContent(0, printPages, xpsDoc2.GetFixedDocumentSequence().DocumentPaginator.PageCount + 1);

                    printSeparateFixedDoc.Pages.Add(separatePageContent);

                    //ユーザー設定の別印刷で印刷するページ設定ドキュメントページに作成したものを適用する
                    documentViewer2.SetDocList(printSeparateFixedDoc.DocumentPaginator);
                }

                documentViewer2.Document = fixedDoc;
                ProgressUp();
                documentViewer2.FitToWidth();
                //印刷設定ウィンドウでページ印刷する際に利用する
                documentViewer2.FixedDoc = fixedDoc;
                // The package stays open while the viewer shows the sequence; Window_Closing
                // closes it.
                documentViewer3.Document = xpsDoc2.GetFixedDocumentSequence();
                documentViewer3.XpsFilePath = this.XspPath;
                documentViewer3.FitToWidth();
                ProgressUp();
                // In this branch the preview lives in documentViewer2 and documentViewer3, so the
                // first viewer is hidden and separateDocumentTab is shown.
                documentViewer1.Visibility = Visibility.Collapsed;
                separateDocumentTab.Visibility = Visibility.Visible;
                ProgressUp(100);
                GC.Collect();
                ProgressUp(100);
            }

            // Closes the progress window after either branch finishes and clears the field, so
            // later ProgressUp calls do nothing.
            if (this.progress != null)
            {
                progress.Close();
                progress = null;
            }
        }
        /// <summary>
        /// ページを取得する
        /// </summary>
        /// <param name="nPage">何枚目か</param>
        /// <param name="pages">ページ</param>
        /// <param name="pageCount">ページ数</param>
        /// <returns>PageContent</returns>
        private PageContent getPageContent(int nPage, List<UserControl> pages, int pageCount)
        {
            PageContent pageContent = new PageContent();
            FixedPage fixedPage = new FixedPage();

            // The grid spans the whole page while the control gets the smaller layout size; with
            // the grid's default stretch alignment an explicitly sized child is centered, which
            // leaves the 90-pixel margin on each side.
            Grid pageGrid = new Grid();
            Size pageSize = CalcPageSize(isLandscapeMode);

            Size layoutSize = CalcLayoutSize(isLandscapeMode);
            double pageWidth = pageSize.Width;
            double pageHeight = pageSize.Height;

            fixedPage.Width = pageWidth;
            fixedPage.Height = pageHeight;

            pageGrid.Width = pageWidth;
            pageGrid.Height = pageHeight;

            pages[nPage].Width = layoutSize.Width;
            pages[nPage].Height = layoutSize.Height;

            FixedPage.SetLeft(pageGrid, 0);
            FixedPage.SetTop(pageGrid, 0);

            pageGrid.Background = Brushes.Transparent;

            //UIElemsentのレイアウトArrangeを指示かけて、上下左右サイズ確定
            Size pageElementSize = new Size(pageWidth, pageHeight);

            // Measure and Arrange run on the empty page before any children are added, sizing it
            // to the full page.
            fixedPage.Measure(pageElementSize);
            fixedPage.Arrange(new Rect(new Point(0, 0), pageElementSize));

            //ページを追加

            pageGrid.Children.Add(pages[nPage]);

            //ページ番号

            Label documentPage = new Label();
            // Centered near the bottom, 45 pixels above the page edge, so it sits inside the
            // 90-pixel bottom margin.
            documentPage.Content = (nPage + 1) + "/" + pageCount;
            documentPage.Margin = new Thickness(0, 0, 0, 45);//下
            documentPage.VerticalAlignment = System.Windows.VerticalAlignment.Bottom;
            documentPage.HorizontalAlignment = System.Windows.HorizontalAlignment.Center;
            pageGrid.Children.Add(documentPage);


            fixedPage.Children.Add(pageGrid);
            ((IAddChild)pageContent).AddChild(fixedPage);

            return pageContent;
        }

        private static Size CalcPageSize(bool isLandscape)
        {
            // WPF units are 1/96 inch, so 8.27 and 11.69 inches (A4) become about 793.92 and
            // 1122.24.
            double pixel_per_inch = 96.0;
            double longLength = pixel_per_inch * 11.69;
            double shortLength = pixel_per_inch * 8.27;
            Size size;

            // Landscape swaps the sides so the long edge becomes the width.
            if (isLandscape)
            {
                size = new Size(longLength, shortLength);
            }
            else
            {
                size = new Size(shortLength, longLength);
            }

            return size;
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            try
            {
                displays.Clear();
                printPages.Clear();

                // The package is closed before File.Delete, because the open package keeps the
                // file in use.
                if (xpsDoc2 != null)
                {
                    xpsDoc2.Close();
                }

                // The XPS path passed to the constructor is removed once the window closes, so
                // callers can't reuse that file afterwards.
                if (File.Exists(this.XspPath))
                {
                    File.Delete(this.XspPath);
                }

            }
            catch (Exception ex)
            {
                // Errors are only shown to the user; the close itself is not cancelled.
                MessageBox.Show(ex.Message);
            }
            finally
            {
                // Reset in every case, so a repeated close finds nothing to close or delete.
                xpsDoc2 = null;
                XspPath = "";
            }
        }
    }
}
