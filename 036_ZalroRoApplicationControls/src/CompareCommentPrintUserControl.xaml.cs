/*
 * Builds the first page of the comment comparison printout: a header naming the compared target
 * and the original file, then the program data items from the start of the list, cut to what fits.
 * Either the page size decides the row count through LayoutAdjuster or the caller passes it, and
 * RowCount reports the result. Grid and header text live in the nested table element.
 */
using System.Windows;
using System.Windows.Controls;
using System.Collections.Generic;
using ZalroRo.Application.Data;

using ZalroRo.Application.Xml;

namespace ZalroRo.Application.Controls
{
    /// <summary>
    /// CompareCommentPrintUserControl.xaml の相互作用ロジック
    /// </summary>
    public partial class CompareCommentPrintUserControl : UserControl
    {
        /// <summary>
        /// 行数
        /// </summary>
        int rowCount_;

        /// <summary>
        /// How many items this first page holds; zero when the parameterless constructor was used.
        /// </summary>
        public int RowCount => rowCount_;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public CompareCommentPrintUserControl()
        {
            InitializeComponent();
        }
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public CompareCommentPrintUserControl(CompareDataSet printData, Size size)
        {
            InitializeComponent();
            this.ReflectHeader(printData);
            List<CompareDataSet.ProgramDataGridItem> printDataList = printData.CompareProgramDataListCopy(printData.ProgramDataGridItemList);
            this.table.commentPrintDataGrid.DataContext = printDataList;
            // Measured while the grid holds the whole list; with 80 items and 30 fitting rows, the
            // next line removes 50 and keeps items 0 to 29.
            rowCount_ = LayoutAdjuster.CalcVisibleDataGridRowCount(size, this, this.table.commentPrintDataGrid);
            printDataList.RemoveRange(rowCount_, printDataList.Count - rowCount_);
            // A fresh list is bound because reassigning the same reference would not count as a
            // DataContext change, so the trimmed contents would not show.
            this.table.commentPrintDataGrid.DataContext = new List<CompareDataSet.ProgramDataGridItem>(printDataList);
        }
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public CompareCommentPrintUserControl(CompareDataSet printData, int rowCount)
        {
            InitializeComponent();
            this.ReflectHeader(printData);
            List<CompareDataSet.ProgramDataGridItem> printDataList = printData.CompareProgramDataListCopy(printData.ProgramDataGridItemList);
            rowCount_ = rowCount;
            // rowCount must not exceed the list length, or RemoveRange throws ArgumentException.
            printDataList.RemoveRange(rowCount_, printDataList.Count - rowCount_);
            this.table.commentPrintDataGrid.DataContext = printDataList;
        }

        /// <summary>
        /// ヘッダーの描画
        /// </summary>
        /// <param name="comparePrintData"></param>
        private void ReflectHeader( CompareDataSet comparePrintData )
        {
            // 比較対象
            if ( comparePrintData.ComparedTarget.Equals( comparePrintData.ComparedTargetDevice ) )
            {
                // Comparison against a device shows a localized header, a file shows its name, and
                // any other target shows the localized initial-value text.
                this.table.compareFileNameText.Text = LanguageXmlSettings.getValue( "compareDeviceHeader" );
            }
            else if ( comparePrintData.ComparedTarget.Equals( comparePrintData.ComparedTargetFile ) )
            {
                this.table.compareFileNameText.Text = comparePrintData.ComparedFileName;
            }
            else
            {
                this.table.compareFileNameText.Text = LanguageXmlSettings.getValue( "commonInitialValue" );
            }

            // 元ファイル
            this.table.originalFileNameText.Text = comparePrintData.OriginalFileName;
        }
    }
}
