/*
 * Shows a document in a viewer whose print command opens a print dialog, optionally set to
 * landscape, and prints either everything or a chosen range of per-page paginators. Printing
 * everything sends either the bound Document or the XPS file at XpsFilePath. Range printing picks
 * entries from docList, which callers fill through SetDocList in page order. When the range
 * includes the first entry, the first element on FixedDoc's first page is lent to a temporary
 * one-page document and then put back.
 */
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows;
using ZalroRo.Application.Xml;
using System.Windows.Xps;
using System.Windows.Xps.Packaging;
using System.IO.Packaging;
using System.Windows.Markup;
using System.Printing;

namespace ZalroRo.Application.Windows
{
    public class DocumentViewerForPrinter : DocumentViewer
    {
        /// <summary>
        /// These localized texts are read once per instance. PAGE_ERROR is a format string whose
        /// {0} receives the number of entries in docList.
        /// </summary>
        private readonly string DIALOG_TITLE = LanguageXmlSettings.getValue("commonDialogTitle");
        private readonly string PAGE_ERROR = LanguageXmlSettings.getValue("printPageError");
        private List<DocumentPaginator> docList;
        public FixedDocument FixedDoc { get; set; }
        public string XpsFilePath { get; set; }
        public bool IsLandscapeMode { get; set; }

        public DocumentViewerForPrinter() : base()
        {
            this.docList = new List<DocumentPaginator>();
            XpsFilePath = "";
        }

        protected override void OnPrintCommand()
        {
            PrintDialog printDialog = new PrintDialog();
            printDialog.PageRangeSelection = PageRangeSelection.AllPages;
            if (IsLandscapeMode)
            {
                printDialog.PrintTicket.PageOrientation = PageOrientation.Landscape;
            }
            // A custom range is offered only when there is more than one page to choose from.
            if (docList.Count > 1)
            {
                printDialog.UserPageRangeEnabled = true;
            }
            bool? result = printDialog.ShowDialog();
            bool loopFlg = false;
            int fromNum = 0;
            int toNum = 0;
            // The dialog repeats until the range fits docList or the user cancels. For example,
            // with 3 entries a range of 1–4 gives toNum 3, which is not below 3, so the error is
            // shown and the dialog reopens.
            while (loopFlg == false)
            {
                if (printDialog.PageRangeSelection == PageRangeSelection.UserPages)
                {
                    fromNum = printDialog.PageRange.PageFrom - 1;
                    toNum = printDialog.PageRange.PageTo - 1;
                    if (fromNum < 0 || toNum >= docList.Count)
                    {
                        loopFlg = false;
                        MessageBox.Show(string.Format(PAGE_ERROR, docList.Count), DIALOG_TITLE, MessageBoxButton.OK, MessageBoxImage.Error);
                        result = printDialog.ShowDialog();
                        if (result == false)
                        {
                            loopFlg = true;
                        }
                        continue;
                    }
                    else
                    {
                        loopFlg = true;
                    }
                }
                else
                {
                    loopFlg = true;
                }
            }
            if (result == true)
            {
                if (printDialog.PageRangeSelection == PageRangeSelection.AllPages)
                {
                    // An empty path, which the constructor sets, means the viewer's bound document
                    // is printed.
                    if (XpsFilePath == "")
                    {
                        //binding先の文書をプリント
                        printDialog.PrintDocument(Document.DocumentPaginator, "");
                    }
                    else
                    {
                        PrintQueue printQueue = printDialog.PrintQueue;
                        XpsDocumentWriter xpsDocumentWriter = PrintQueue.CreateXpsDocumentWriter(printQueue);
                        xpsDocumentWriter.Write(XpsFilePath);
                    }


                }
                else
                {
                    // A WPF element can have only one parent, so the first child of FixedDoc's
                    // first page is detached and hosted in a new one-page FixedDocument. That
                    // document's paginator then replaces docList[0].
                    FixedDocument fixDoc = new FixedDocument();
                    PageContent pageCon = new PageContent();
                    FixedPage fixP = new FixedPage();
                    var node = this.FixedDoc.Pages[0].Child.Children[0];
                    this.FixedDoc.Pages[0].Child.Children.RemoveAt(0);
                    fixP.Children.Add(node);
                    pageCon.Child = fixP;
                    fixDoc.Pages.Add(pageCon);
                    this.docList[0] = fixDoc.DocumentPaginator;
                    // Each entry is printed as a separate job. Once index 0 has printed, the
                    // element is moved back to its original position in FixedDoc.
                    for (int i = fromNum; i <= toNum; i++)
                    {
                        printDialog.PrintDocument(docList[i], "");
                        if (i == 0)
                        {
                            fixDoc.Pages[0].Child.Children.RemoveAt(0);
                            this.FixedDoc.Pages[0].Child.Children.Insert(0, node);
                        }
                    }
                    // When the range starts after the first entry, index 0 is never printed in the
                    // loop, so the element is restored here instead. For example, pages 2–3 give
                    // fromNum 1 and print only docList[1] and docList[2].
                    if (fromNum != 0)
                    {
                        fixDoc.Pages[0].Child.Children.RemoveAt(0);
                        this.FixedDoc.Pages[0].Child.Children.Insert(0, node);
                    }
                }
            }
        }

        /// <summary>
        /// Entries are appended, so pages must be added in print order.
        /// </summary>
        public void SetDocList(DocumentPaginator doc)
        {
            this.docList.Add(doc);
        }
    }
}
