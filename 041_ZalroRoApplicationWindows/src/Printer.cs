/*
 * Builds the printable pages for several editor, measurement and comparison screens and hands them
 * to a PrinterWindow for preview and printing. Most constructors build two parallel lists of
 * UserControl pages. The display list is laid out against a page Size from
 * PrinterWindow.CalcLayoutSize. The document list is built from the row count each display page
 * ended up holding, so both lists split the rows at the same places. Tables are paginated by
 * making a first-page control and then second-page controls from a running row index until every
 * row is placed. PrintOut opens the finished window as a modal dialog.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using ZalroRo.Application.Controls;
using ZalroRo.Application.Data;
using ZalroRo.Common.Graph;
using ZalroRo.Common.Windows;

namespace ZalroRo.Application.Windows
{
    /// <summary>
    /// 帳票出力処理クラス
    /// </summary>
    public class Printer
    {
        /// <summary>
        /// XPSファイル名
        /// </summary>
        private const String XPS_DOCUMENT_FILENAME = "ZalroRoPrint_____.xps";

        /// <summary>
        /// 印刷ウィンドウ
        /// </summary>
        private PrinterWindow printWindow = null;

        /// <summary>
        /// 進捗表示ウィンドウ
        /// </summary>
        private ProgressReportWindow progress = null;
        /// <summary>
        /// 進捗状況を更新
        /// </summary>
        /// <param name="modValue">進捗（-1はインクリメント）</param>
        private void ProgressUp(double modValue = -1)
        {
            // When no progress window has been assigned, the call does nothing.
            if (progress != null)
            {
                // This first assignment shows the value from before the change; the assignment at
                // the end replaces it with the new value.
                progress.ProgressMessagge = progress.Value + "%";
                // -1 is the default and means "step by one": a value of 41 becomes 42 and the
                // message becomes "42%". Any other argument, including other negative numbers, is
                // stored as the new value as it is.
                if (modValue == -1)
                {
                    progress.Value = progress.Value + 1;
                }
                else
                {
                    progress.Value = modValue;
                }
                progress.ProgressMessagge = progress.Value + "%";
            }
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public Printer()
        {
        }

        /// <summary>
        /// コンストラクタ（パラメータ設定エディタ）
        /// </summary>
        public Printer(ParameterSettingDataSet paramData, String strSaveDate, Boolean isAllArea)
        {
            // The parameter editor uses the non-program page layout. The same flag is passed to
            // both CalcLayoutSize and PrinterWindow so that the measured size and the window's
            // layout agree.
            bool isProgram = false;

            // This size is what each display page fills when it decides how many rows fit on it.
            Size size = PrinterWindow.CalcLayoutSize(isProgram);

            List<UserControl> layoutDisps;
            List<UserControl> layoutDocs;

            // On return, both lists hold the same number of pages, with the matching display and
            // document pages at the same index.
            this.CreateParameterPrintPage(paramData, strSaveDate, size, isAllArea, out layoutDisps, out layoutDocs);

            this.printWindow = new PrinterWindow(layoutDisps, layoutDocs, isProgram);
        }

        /// <summary>
        /// コンストラクタ（制御プログラム設定エディタ）
        /// </summary>
        public Printer(ProgramSettingDataSet programData, String strSaveDate, Boolean isAllArea)
        {
            Boolean isProgram = true;

            Size size = PrinterWindow.CalcLayoutSize(isProgram);

            List<UserControl> layoutDisps;
            List<UserControl> layoutDocs;

            this.CreateProgramPrintPage(programData, strSaveDate, size, isAllArea, out layoutDisps, out layoutDocs);

            this.printWindow = new PrinterWindow(layoutDisps, layoutDocs, isProgram);
        }

        /// <summary>
        /// コンストラクタ（非直値出力編集エディタ）
        /// </summary>
        public Printer(IndirectDataSettingDataSet indirectData, String strSaveDate, Boolean isAllArea)
        {
            // The indirect-data editor uses the program-style layout, the same as the control
            // program editor.
            Boolean isProgram = true;

            Size size = PrinterWindow.CalcLayoutSize(isProgram);

            List<UserControl> layoutDisps;
            List<UserControl> layoutDocs;

            this.CreateIndirectDataPrintPage(indirectData, strSaveDate, size, isAllArea, out layoutDisps, out layoutDocs);

            this.printWindow = new PrinterWindow(layoutDisps, layoutDocs, isProgram);
        }

        /// <summary>
        /// コンストラクタ（周波数スペクトルエディタ）
        /// </summary>
        public Printer(FrequencySpectrumDataSet spectrumData, GraphPanel graph, String fileName, String saveDate)
        {
            // The page builder is called twice so that the display and document lists get separate
            // control instances. A WPF element can have only one parent, so one control cannot sit
            // in both lists at the same time.
            List<UserControl> layoutDisps = getFrequencySpectrumPrintPage(spectrumData, graph, fileName, saveDate);
            List<UserControl> layoutDocs = getFrequencySpectrumPrintPage(spectrumData, graph, fileName, saveDate);

            // Graph-based printouts use the non-program layout and are not paginated by rows.
            this.printWindow = new PrinterWindow(layoutDisps, layoutDocs, false);
        }

        /// <summary>
        /// コンストラクタ（周波数応答測定）
        /// </summary>
        public Printer(FrequencyResponseMeasurementDataSet responseData, GraphPanel amplitudeGraph, GraphPanel phaseGraph, String fileName, String saveDate)
        {
            List<UserControl> layoutDisps = getFrequencyResponcePrintPage(responseData, amplitudeGraph, phaseGraph, fileName, saveDate);
            List<UserControl> layoutDocs = getFrequencyResponcePrintPage(responseData, amplitudeGraph, phaseGraph, fileName, saveDate);

            this.printWindow = new PrinterWindow(layoutDisps, layoutDocs, false);
        }

        /// <summary>
        /// コンストラクタ（オシロスコープ）
        /// </summary>
        public Printer(OscilloscopeDataSet oscilloData, GraphPanel oscilloGraph, String fileName, String saveDate)
        {
            // The oscilloscope printout is a single page. The one-list PrinterWindow constructor
            // receives it, and no separate document list is built.
            OscilloscopeDataSet oscillo = oscilloData;

            List<UserControl> layoutDisps = new List<UserControl>();

            OscilloscopePrinterUserControl disp = new OscilloscopePrinterUserControl(oscillo, oscilloGraph);
            disp.FileName = fileName;
            disp.SaveDate = saveDate;

            layoutDisps.Add(disp);

            this.printWindow = new PrinterWindow(layoutDisps);
        }

        /// <summary>
        /// コンストラクタ（自由曲線設定：全体印刷はポイントデータのページを付ける）
        /// </summary>
        public Printer(SetFreeCurvePatternDataSet freeCurveData, GraphPanel graph, String fileName, String saveDate, Boolean isAllArea, WindowBase parentWindow)
        {
            List<UserControl> layoutDisps = new List<UserControl>();

            FreeCurvePatternPrintUserControl disp = new FreeCurvePatternPrintUserControl(freeCurveData, graph);
            disp.FileName = fileName;
            disp.SaveDate = saveDate;
            layoutDisps.Add(disp);

            // For whole-area printing, a second page listing the curve's point data is added after
            // the graph page.
            if (isAllArea)
            {
                layoutDisps.Add(new PointDataPrintUserControl(freeCurveData));
            }

            this.printWindow = new PrinterWindow(layoutDisps);
            // The owner is set so that the print window belongs to the calling editor window.
            this.printWindow.Owner = parentWindow;
        }

        /// <summary>
        /// コンストラクタ（データ比較画面）
        /// </summary>
        public Printer(CompareDataSet compareData, WindowBase parentWindow)
        {
            Boolean isProgram = false;
            // The layout follows the editor that opened the comparison. Program and indirect-data
            // editors use the program layout, and every other parent uses the non-program layout.
            if (parentWindow is ProgramSettingWindow ||
                parentWindow is IndirectDataSettingWindow)
            {
                isProgram = true;
            }
            else
            {
                isProgram = false;
            }
            Size size = PrinterWindow.CalcLayoutSize(isProgram);

            List<UserControl> layoutDisps;
            List<UserControl> layoutDocs;

            // CreateComparePrintPage chooses the page types from the same parentWindow. For a
            // parent type it does not handle, both lists come back empty.
            this.CreateComparePrintPage(compareData, parentWindow, size, out layoutDisps, out layoutDocs);

            this.printWindow = new PrinterWindow(layoutDisps, layoutDocs, isProgram);
        }

        /// <summary>
        /// 印刷プレビュー表示＆印刷実行
        /// </summary>
        /// <param name="window">ウィンドウタブ名</param>
        public void PrintOut(WindowBase window)
        {
            // Only the frequency spectrum, frequency response and compare windows open the
            // preview. For the parameter, program and indirect-data windows, and for any other
            // window type, the call returns without showing anything.
            if (window is ParameterSettingWindow)
            {
            }
            else if (window is ProgramSettingWindow)
            {
            }
            else if (window is IndirectDataSettingWindow)
            {
            }
            else if (window is FrequencySpectrumWindow ||
                     window is FrequencyResponseMeasurementWindow ||
                     window is CompareWindow)
            {
                // ShowDialog blocks until the user closes the print window. Exceptions are not
                // caught here, unlike the overload without arguments.
                this.printWindow.ShowDialog();
            }
        }

        /// <summary>
        /// 印刷プレビュー表示＆印刷実行
        /// </summary>
        public void PrintOut()
        {
            try
            {
                // Any exception raised while the dialog is open is reported to the user as a
                // message box showing only its Message. The exception is not rethrown.
                this.printWindow.ShowDialog();
            }
            catch (Exception e)
            {
                MessageBox.Show(e.Message);
            }
        }

        /// <summary>
        /// パラメータ設定　印刷レイアウト作成
        /// </summary>
        private void CreateParameterPrintPage(ParameterSettingDataSet paramData, String saveDate, Size size, Boolean isAll, out List<UserControl> layoutDisps, out List<UserControl> layoutDocs)
        {
            // Both out lists start empty and only grow, so the caller always gets non-null lists.
            layoutDisps = new List<UserControl>();
            layoutDocs = new List<UserControl>();

            // テーブル範囲が指定されている場合は、全行数DataGridItemList から印刷対象を抽出
            IList<ParameterSettingDataSet.DataGridItem> dataGridItemList
                = this.CreateParameterItemList(paramData.DataGridViewList, isAll);

            // 印刷1ページ目を作成
            ParameterPrintUserControl layDisp = new ParameterPrintUserControl(paramData, dataGridItemList, saveDate, size);
            // The document page is built with the display page's RowCount instead of the size.
            // This makes it take exactly the same rows as its display counterpart.
            ParameterPrintUserControl layDoc = new ParameterPrintUserControl(paramData, dataGridItemList, saveDate, layDisp.RowCount);

            layoutDisps.Add(layDisp);
            layoutDocs.Add(layDoc);

            // The loop starts at the first row that did not fit on page one and moves ahead by
            // however many rows each later page holds. For example, with 100 rows, 30 on page one
            // and room for 40 on later pages, the pages start at rows 30 and 70, and the loop
            // stops at 100. Each later page must hold at least one row or i never advances. When
            // page one already holds all rows, or the list is empty, only page one is produced.
            for (int i = layDisp.RowCount; i < dataGridItemList.Count; )
            {
                // 印刷２ページ目以降を作成
                ParameterPrintSecondpageUserControl layDispSec = new ParameterPrintSecondpageUserControl(paramData, dataGridItemList, i, size);
                // The document page is built from the same start index and the display page's row
                // count, so both pages cover the same rows.
                ParameterPrintSecondpageUserControl layDocSec = new ParameterPrintSecondpageUserControl(paramData, dataGridItemList, i, layDispSec.RowCount);
                i += layDispSec.RowCount;

                layoutDisps.Add(layDispSec);
                layoutDocs.Add(layDocSec);
            }
        }

        /// <summary>
        /// テーブル範囲が指定されている場合は、全行数 srcItemList から印刷対象を抽出して返す
        /// </summary>
        /// <param name="src">全行数DataGridItemList</param>
        /// <param name="isAll">印刷対象（全データ=true/選択データ=false）</param>
        /// <returns>印刷対象テーブル</returns>
        private IList<ParameterSettingDataSet.DataGridItem> CreateParameterItemList(IList<ParameterSettingDataSet.DataGridItem> src, Boolean isAll)
        {
            // A new list is always returned, so callers can use it without touching the source
            // grid list.
            List<ParameterSettingDataSet.DataGridItem> list = new List<ParameterSettingDataSet.DataGridItem>();

            // 全データ印刷
            if (isAll)
            {
                // With isAll, every row is copied in its original order, whether or not it is
                // selected.
                list.AddRange(src);

                return list;
            }

            // 選択データのみ印刷
            foreach (ParameterSettingDataSet.DataGridItem item in src)
            {
                // Only selected rows are kept, in their original order. If nothing is selected,
                // the result is empty and the caller still prints a first page with no rows.
                if (item.IsSelected)
                {
                    list.Add(item);
                }
            }

            return list;
        }

        /// <summary>
        /// 制御プログラム　印刷レイアウト作成
        /// </summary>
        private void CreateProgramPrintPage(ProgramSettingDataSet programData, String saveDate, Size size, Boolean isAll, out List<UserControl> layoutDisps, out List<UserControl> layoutDocs)
        {
            // Both out lists start empty, and the comment pages are appended to them at the end of
            // this method.
            layoutDisps = new List<UserControl>();
            layoutDocs = new List<UserControl>();

            // シーケンスが選択された場合はコマンド行をダンプアウト
            IList<ProgramSettingDataSet.CommandDataGridItem> programItemList
                = this.CreateProgramItemList(programData.DataGridItemList, isAll);

            // 印刷１ページ目を作成
            ProgramPrintUserControl layDisp = new ProgramPrintUserControl(programData, programItemList, saveDate, size);
            // The document page holds exactly the rows that fitted on the display page.
            ProgramPrintUserControl layDoc = new ProgramPrintUserControl(programData, programItemList, saveDate, layDisp.RowCount);

            layoutDisps.Add(layDisp);
            layoutDocs.Add(layDoc);

            // This uses the same pagination as the parameter pages: start after page one's rows
            // and advance by each page's RowCount until every item in the filtered list is placed.
            for (int i = layDisp.RowCount; i < programItemList.Count; )
            {
                // 印刷２ページ目以降を作成
                ProgramPrintSecondpageUserControl layDispSec = new ProgramPrintSecondpageUserControl(programData, programItemList, i, size);
                ProgramPrintSecondpageUserControl layDocSec = new ProgramPrintSecondpageUserControl(programData, programItemList, i, layDispSec.RowCount);
                i += layDispSec.RowCount;

                layoutDisps.Add(layDispSec);
                layoutDocs.Add(layDocSec);
            }

            // The comment pages go after all program pages and cover the same filtered item list.
            // Each list therefore holds the program pages first and then the comment pages.
            this.CreateProgramCommentPrintPage(programData, programItemList, size, ref layoutDisps, ref layoutDocs);
        }

        /// <summary>
        /// Appends comment pages, paginated over itemList, to the existing page lists. The
        /// pagination runs separately from the program pages, so a comment page can hold a
        /// different number of items than a program page. The lists are only appended to, so
        /// earlier pages keep their order.
        /// </summary>
        private void CreateProgramCommentPrintPage(ProgramSettingDataSet programData, IList<ProgramSettingDataSet.CommandDataGridItem> itemList, Size size, ref List<UserControl> layoutDisps, ref List<UserControl> layoutDocs)
        {
            //シーケンス毎のコメントをプログラムとは別に印刷するページ
            ProgramCommentPrintUserControl commLayDisp = new ProgramCommentPrintUserControl(programData, itemList, size);
            // As with the other tables, the document copy is sized by the display page's RowCount
            // so the two stay in step.
            ProgramCommentPrintUserControl commlayDoc = new ProgramCommentPrintUserControl(programData, itemList, commLayDisp.RowCount);

            layoutDisps.Add(commLayDisp);
            layoutDocs.Add(commlayDoc);

            //二ページ目以降
            for (int i = commLayDisp.RowCount; i < itemList.Count; )
            {
                // Each later comment page starts where the previous one stopped. The loop ends
                // once i reaches itemList.Count.
                ProgramCommentPrintSecondpageUserControl commLayDispSec = new ProgramCommentPrintSecondpageUserControl(programData, itemList, i, size);
                ProgramCommentPrintSecondpageUserControl commlayDocSec = new ProgramCommentPrintSecondpageUserControl(programData, itemList, i, commLayDispSec.RowCount);
                i += commLayDispSec.RowCount;

                layoutDisps.Add(commLayDispSec);
                layoutDocs.Add(commlayDocSec);
            }
        }

        /// <summary>
        /// シーケンスが選択された場合はコマンド行をダンプアウト
        /// </summary>
        private IList<ProgramSettingDataSet.CommandDataGridItem> CreateProgramItemList(IList<ProgramSettingDataSet.CommandDataGridItem> src, Boolean isAll)
        {
            // Selection filtering works the same way as for parameter rows: all rows when isAll is
            // set, otherwise only rows with IsSelected, in their original order.
            List<ProgramSettingDataSet.CommandDataGridItem> list = new List<ProgramSettingDataSet.CommandDataGridItem>();

            // 全データ印刷
            if (isAll)
            {
                list.AddRange(src);

                return list;
            }

            // 選択データのみ印刷
            foreach (ProgramSettingDataSet.CommandDataGridItem item in src)
            {
                if (item.IsSelected)
                {
                    list.Add(item);
                }
            }

            return list;
        }

        /// <summary>
        /// 直値出力編集　印刷レイアウト作成
        /// </summary>
        private void CreateIndirectDataPrintPage(IndirectDataSettingDataSet indirectData, String saveDate, Size size, Boolean isAll, out List<UserControl> layoutDisps, out List<UserControl> layoutDocs)
        {
            // The out lists are created fresh here, so any lists the caller held before are
            // replaced.
            layoutDisps = new List<UserControl>();
            layoutDocs = new List<UserControl>();

            // テーブル範囲が指定されている場合は、全行数DataGridItemList から印刷対象を抽出
            List<IndirectDataSettingDataSet.DataGridItem> indirectDataItemList
                = this.CreateIndirectDataItemList(indirectData.DataGridItemList, isAll);

            // 印刷1ページ目を作成
            IndirectDataUserControl layDisp = new IndirectDataUserControl(indirectData, indirectDataItemList, saveDate, size);
            // The document page takes the display page's RowCount so both pages hold the same
            // rows.
            IndirectDataUserControl layDoc = new IndirectDataUserControl(indirectData, indirectDataItemList, saveDate, layDisp.RowCount);

            layoutDisps.Add(layDisp);
            layoutDocs.Add(layDoc);

            // Later pages are created until the filtered list is used up. Each page starts at i
            // and holds RowCount rows.
            for (int i = layDisp.RowCount; i < indirectDataItemList.Count;)
            {
                // 印刷２ページ目以降を作成
                IndirectDataSecondpageUserControl layDispSec = new IndirectDataSecondpageUserControl(indirectData, indirectDataItemList, i, size);
                IndirectDataSecondpageUserControl layDocSec = new IndirectDataSecondpageUserControl(indirectData, indirectDataItemList, i, layDispSec.RowCount);
                i += layDispSec.RowCount;

                layoutDisps.Add(layDispSec);
                layoutDocs.Add(layDocSec);
            }
        }

        /// <summary>
        /// テーブル範囲が指定されている場合は、全行数 srcItemList から印刷対象を抽出して返す
        /// </summary>
        /// <param name="src">全行数DataGridItemList</param>
        /// <param name="isAll">印刷対象（全データ=true/選択データ=false）</param>
        /// <returns>印刷対象テーブル</returns>
        private List<IndirectDataSettingDataSet.DataGridItem> CreateIndirectDataItemList(List<IndirectDataSettingDataSet.DataGridItem> src, Boolean isAll)
        {
            // Returns a new list in every case, so the caller's grid list is never changed by
            // printing.
            List<IndirectDataSettingDataSet.DataGridItem> list = new List<IndirectDataSettingDataSet.DataGridItem>();

            // 全データ印刷
            if (isAll)
            {
                // With isAll, the whole table is copied as it is, and IsSelected is ignored.
                list.AddRange(src);

                return list;
            }

            // 選択データのみ印刷
            foreach (IndirectDataSettingDataSet.DataGridItem item in src)
            {
                // Only rows marked IsSelected are kept, in grid order.
                if (item.IsSelected)
                {
                    list.Add(item);
                }
            }

            return list;
        }

        /// <summary>
        /// 周波数スペクトル　印刷レイアウト作成
        /// </summary>
        private List<UserControl> getFrequencySpectrumPrintPage(FrequencySpectrumDataSet spectrumData, GraphPanel graph, String fileName, String saveDate)
        {
            // The result has two pages: the graph page, carrying the file name and save date,
            // followed by the notch filter page.
            FrequencySpectrumDataSet spectrum = spectrumData;
            
            List<UserControl> layoutDisps = new List<UserControl>();

            FrequencySpectrumPrintUserControl disp = new FrequencySpectrumPrintUserControl(spectrum, graph);
            disp.FileName = fileName;
            disp.SaveDate = saveDate;

            PrintNotchFilterUserControl dispNotch = new PrintNotchFilterUserControl();
            // The notch filter page gets its content only from its DataContext, which is set to
            // the same spectrum data set that feeds the graph page.
            dispNotch.DataContext = spectrumData;
            
            layoutDisps.Add(disp);
            // The order of the pages is fixed: graph first, notch filter second.
            layoutDisps.Add(dispNotch);

            return layoutDisps;
        }

        /// <summary>
        /// 周波数応答測定　印刷レイアウト作成
        /// </summary>
        private List<UserControl> getFrequencyResponcePrintPage(FrequencyResponseMeasurementDataSet responseData, GraphPanel amplitudeGraph, GraphPanel phaseGraph, String fileName, String saveDate)
        {
            FrequencyResponseMeasurementDataSet spectrum = responseData;

            List<UserControl> layoutDisps = new List<UserControl>();

            // Both the amplitude graph and the phase graph go onto one page, together with the
            // file name and save date.
            FrequencyResponsePrintUserControl disp = new FrequencyResponsePrintUserControl(spectrum, amplitudeGraph, phaseGraph);
            disp.FileName = fileName;
            disp.SaveDate = saveDate;

            PrintNotchFilterUserControl dispNotch = new PrintNotchFilterUserControl();
            // The notch filter page is bound to the response data set through its DataContext and
            // printed as the second page.
            dispNotch.DataContext = responseData;

            layoutDisps.Add(disp);
            layoutDisps.Add(dispNotch);

            return layoutDisps;
        }

        /// <summary>
        /// データ比較　印刷レイアウト作成
        /// </summary>
        private void CreateComparePrintPage(CompareDataSet compareData, WindowBase parentWindow, Size size, out List<UserControl> layoutDisps, out List<UserControl> layoutDocs)
        {
            // The lists start empty, so a parent of any other type produces a window with no
            // pages.
            layoutDisps = new List<UserControl>();
            layoutDocs = new List<UserControl>();

            if (parentWindow is ParameterSettingWindow)
            {
                // 親画面モードを取得
                ParameterSettingDataSet paramInfo = (parentWindow as ParameterSettingWindow).GetDataSet() as ParameterSettingDataSet;
                // For a parameter comparison, the page layout depends on the IsMechatroLink3 flag,
                // which is read from the parent editor's current data set.
                Boolean isMechatroLink3 = paramInfo.IsMechatroLink3;

                // The branch helpers assign their own new lists to the out parameters, replacing
                // the empty ones created above.
                CreateCompareParameterPages(compareData, size, isMechatroLink3, out layoutDisps, out layoutDocs);
            }
            else if (parentWindow is ProgramSettingWindow)
            {
                // Program comparisons produce both program pages and comment pages.
                CreateCompareProgramPages(compareData, size, out layoutDisps, out layoutDocs);
            }
            else if (parentWindow is IndirectDataSettingWindow)
            {
                CreateCompareIndirectDataPages(compareData, size, out layoutDisps, out layoutDocs);
            }
        }

        /// <summary>
        /// パラメータ設定データ印刷ページを作成
        /// </summary>
        private void CreateCompareParameterPages(CompareDataSet compareData, Size size, Boolean isMechatroLink3, out List<UserControl> layoutDisps, out List<UserControl> layoutDocs)
        {
            layoutDisps = new List<UserControl>();
            layoutDocs = new List<UserControl>();

            CompareParamDataPrintUserControl layDisp = new CompareParamDataPrintUserControl(compareData, size, isMechatroLink3);
            // The document page is built from the display page's RowCount and the same
            // IsMechatroLink3 flag, so both pages hold the same rows.
            CompareParamDataPrintUserControl layDoc = new CompareParamDataPrintUserControl(compareData, layDisp.RowCount, isMechatroLink3);

            layoutDisps.Add(layDisp);
            layoutDocs.Add(layDoc);

            // Pagination runs over the full compareData.ParamDataGridItemList with no selection
            // filtering. Each later page starts at i and holds as many rows as fit.
            for (int i = layDisp.RowCount; i < compareData.ParamDataGridItemList.Count; )
            {
                CompareParamDataPrintSecondPageUserControl layDispSec = new CompareParamDataPrintSecondPageUserControl(compareData, i, size);
                // The later document page reuses the display page's start index and row count.
                CompareParamDataPrintSecondPageUserControl layDocSec = new CompareParamDataPrintSecondPageUserControl(compareData, i, layDispSec.RowCount);
                i += layDispSec.RowCount;

                layoutDisps.Add(layDispSec);
                layoutDocs.Add(layDocSec);
            }
        }

        /// <summary>
        /// 制御プログラム印刷ページを作成
        /// </summary>
        private void CreateCompareProgramPages(CompareDataSet compareData, Size size, out List<UserControl> layoutDisps, out List<UserControl> layoutDocs)
        {
            layoutDisps = new List<UserControl>();
            layoutDocs = new List<UserControl>();

            CompareProgramDataPrintUserControl layDisp = new CompareProgramDataPrintUserControl(compareData, size);
            // The document page holds exactly the rows that fitted on the display page.
            CompareProgramDataPrintUserControl layDoc = new CompareProgramDataPrintUserControl(compareData, layDisp.RowCount);

            layoutDisps.Add(layDisp);
            layoutDocs.Add(layDoc);

            // Pagination runs over compareData.ProgramDataGridItemList, advancing by each page's
            // RowCount.
            for (int i = layDisp.RowCount; i < compareData.ProgramDataGridItemList.Count;)
            {
                CompareProgramDataPrintSecondPageUserControl layDispSec = new CompareProgramDataPrintSecondPageUserControl(compareData, i, size);
                CompareProgramDataPrintSecondPageUserControl layDocSec = new CompareProgramDataPrintSecondPageUserControl(compareData, i, layDispSec.RowCount);
                i += layDispSec.RowCount;

                layoutDisps.Add(layDispSec);
                layoutDocs.Add(layDocSec);
            }

            // The comment pages are appended after the program pages, into the same two lists.
            this.CreateCompareProgramCommentPages(compareData, size, ref layoutDisps, ref layoutDocs);
        }

        /// <summary>
        /// Appends comment pages for the program comparison to the existing lists. Pagination is
        /// counted against ProgramDataGridItemList, the same list the program pages use, but each
        /// comment page decides its own RowCount.
        /// </summary>
        private void CreateCompareProgramCommentPages(CompareDataSet compareData, Size size, ref List<UserControl> layoutDisps, ref List<UserControl> layoutDocs)
        {
            CompareCommentPrintUserControl layDisp = new CompareCommentPrintUserControl(compareData, size);
            // The document page is built with the display page's RowCount to keep the two lists in
            // step.
            CompareCommentPrintUserControl layDoc = new CompareCommentPrintUserControl(compareData, layDisp.RowCount);

            layoutDisps.Add(layDisp);
            layoutDocs.Add(layDoc);

            // The loop continues until every program row's comment has been placed on a page.
            for (int i = layDisp.RowCount; i < compareData.ProgramDataGridItemList.Count; )
            {
                CompareCommentPrintSecondPageUserControl layDispSec = new CompareCommentPrintSecondPageUserControl(compareData, i, size);
                CompareCommentPrintSecondPageUserControl layDocSec = new CompareCommentPrintSecondPageUserControl(compareData, i, layDispSec.RowCount);
                i += layDispSec.RowCount;

                layoutDisps.Add(layDispSec);
                layoutDocs.Add(layDocSec);
            }
        }

        /// <summary>
        /// 非直値出力編集印刷ページを作成
        /// </summary>
        private void CreateCompareIndirectDataPages(CompareDataSet compareData, Size size, out List<UserControl> layoutDisps, out List<UserControl> layoutDocs)
        {
            layoutDisps = new List<UserControl>();
            layoutDocs = new List<UserControl>();

            CompareIndirectDataPrintUserControl layDisp = new CompareIndirectDataPrintUserControl(compareData, size);
            // The document page takes the rows that fitted on the display page.
            CompareIndirectDataPrintUserControl layDoc = new CompareIndirectDataPrintUserControl(compareData, layDisp.RowCount);

            layoutDisps.Add(layDisp);
            layoutDocs.Add(layDoc);

            // Pagination runs over compareData.IndirectDataGridItemList. Each later pair of pages
            // covers the same rows, starting at i.
            for (int i = layDisp.RowCount; i < compareData.IndirectDataGridItemList.Count; )
            {
                CompareIndirectDataPrintSecondPageUserControl layDispSec = new CompareIndirectDataPrintSecondPageUserControl(compareData, i, size);
                CompareIndirectDataPrintSecondPageUserControl layDocSec = new CompareIndirectDataPrintSecondPageUserControl(compareData, i, layDispSec.RowCount);
                i += layDispSec.RowCount;

                layoutDisps.Add(layDispSec);
                layoutDocs.Add(layDocSec);
            }
        }
    }
}
