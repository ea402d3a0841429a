/*
 * Builds a continuation page of a printed program comparison. Each constructor takes the
 * comparison rows from the list copy, drops the first firstIndex rows that earlier pages already
 * printed, and keeps at most one page's worth of rows. The size-based constructor measures how
 * many rows fit through LayoutAdjuster and reports that number through RowCount, so the caller can
 * advance firstIndex for the next page. The count-based constructor takes the count as given.
 * ReflectHeader fills in the compared and original file names.
 */
using ZalroRo.Application.Data;
using ZalroRo.Application.Xml;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace ZalroRo.Application.Controls
{
    /// <summary>
    /// CompareProgramDataPrintSecondPageUserControl.xaml の相互作用ロジック
    /// </summary>
    public partial class CompareProgramDataPrintSecondPageUserControl : UserControl
    {
        private int rowCount_ = 0;
        public int RowCount
        {
            get { return rowCount_; }
        }
        public CompareProgramDataPrintSecondPageUserControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The grid is measured while it is bound to every remaining row, and then trimmed to the
        /// measured count.
        /// </summary>
        public CompareProgramDataPrintSecondPageUserControl(CompareDataSet printData, int firstIndex, Size size)
        {
            InitializeComponent();
            ReflectHeader(printData);
            List<CompareDataSet.ProgramDataGridItem> items = printData.CompareProgramDataListCopy(printData.ProgramDataGridItemList);
            // 1ページ目で出力できなかったデータを指定して出力できるようにデータ指定した行を削除する。
            items.RemoveRange(0, firstIndex);
            this.comparePrintDataGrid.DataContext = items;
            rowCount_ = LayoutAdjuster.CalcVisibleDataGridRowCount(size, this, comparePrintDataGrid);
            // Example: 50 rows with firstIndex 20 leave 30 rows; if 25 fit, RemoveRange drops 5
            // and this page shows rows 20 to 44. A count larger than the remaining rows makes
            // RemoveRange throw.
            items.RemoveRange(rowCount_, items.Count - rowCount_);
            // A new list object is assigned so that DataContext actually changes and the grid
            // rebinds to the trimmed rows instead of keeping the reference it already holds.
            this.comparePrintDataGrid.DataContext = new List<CompareDataSet.ProgramDataGridItem>(items);
        }

        public CompareProgramDataPrintSecondPageUserControl (CompareDataSet printData, int firstIndex, int rowCount)
        {
            InitializeComponent();
            ReflectHeader(printData);
            List<CompareDataSet.ProgramDataGridItem> items = printData.CompareProgramDataListCopy(printData.ProgramDataGridItemList);
            rowCount_ = rowCount;

            // 1ページ目で出力できなかったデータを指定して出力できるようにデータ指定した行を削除する。
            items.RemoveRange(0, firstIndex);
            // rowCount must lie between 0 and the number of rows left after firstIndex, or
            // RemoveRange throws.
            items.RemoveRange(rowCount_, items.Count - rowCount_);

            this.comparePrintDataGrid.DataContext = items;
        }

        /// <summary>
        /// ヘッダ情報を描画する
        /// </summary>
        /// <param name="compareData"></param>
        private void ReflectHeader(CompareDataSet compareData)
        {
            // Shows the localized device caption or the compared file name, depending on the
            // target. When the target matches neither, it shows the initial-value text.
            if (compareData.ComparedTarget.Equals(compareData.ComparedTargetDevice))
            {
                compareFileNameText.Text = LanguageXmlSettings.getValue("compareDeviceHeader");
            }
            else if (compareData.ComparedTarget.Equals(compareData.ComparedTargetFile))
            {
                compareFileNameText.Text = compareData.ComparedFileName;
            }
            else
            {
                compareFileNameText.Text = LanguageXmlSettings.getValue("commonInitialValue");
            }
            originalFileNameText.Text = compareData.OriginalFileName;
        }
    }
}
