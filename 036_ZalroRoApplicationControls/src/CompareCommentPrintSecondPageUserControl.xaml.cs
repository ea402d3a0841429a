/*
 * Builds one continuation page of the comment comparison printout: a header with the compared
 * target and original file name, then a slice of the program data items that starts at firstIndex.
 * One constructor measures how many rows fit a page size, the other takes a fixed count; both trim
 * the item list to that slice before binding it to the grid.
 */
using System.Windows;
using System.Windows.Controls;
using System.Collections.Generic;
using ZalroRo.Application.Data;

using ZalroRo.Application.Xml;

namespace ZalroRo.Application.Controls
{
    /// <summary>
    /// CompareCommentPrintSecondPageUserControl.xaml の相互作用ロジック
    /// </summary>
    public partial class CompareCommentPrintSecondPageUserControl : UserControl
    {
        /// <summary>
        /// 行数
        /// </summary>
        int rowCount_;

        /// <summary>
        /// Number of items placed on this page, set by whichever constructor ran; it stays zero
        /// after the parameterless one.
        /// </summary>
        public int RowCount => rowCount_;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public CompareCommentPrintSecondPageUserControl()
        {
            InitializeComponent();

        }
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public CompareCommentPrintSecondPageUserControl(CompareDataSet printData, int firstIndex, Size size)
        {
            InitializeComponent();
            this.ReflectHeader(printData);
            List<CompareDataSet.ProgramDataGridItem> printDataList = printData.CompareProgramDataListCopy(printData.ProgramDataGridItemList);
            // Items before firstIndex belong to earlier pages; with 100 items and firstIndex 30,
            // items 30 to 99 remain.
            printDataList.RemoveRange(0, firstIndex);
            this.commentPrintDataGrid.DataContext = printDataList;
            // The grid is bound to every remaining item first so the layout can be measured; if 25
            // rows fit, the next line keeps 25 of the 70 and drops 45.
            rowCount_ = LayoutAdjuster.CalcVisibleDataGridRowCount(size, this, this.commentPrintDataGrid);
            printDataList.RemoveRange(rowCount_, printDataList.Count - rowCount_);
            // A new list is assigned because setting DataContext to the same reference is no
            // change, and List<T> gives no notice of the removal.
            this.commentPrintDataGrid.DataContext = new List<CompareDataSet.ProgramDataGridItem>(printDataList);
        }
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public CompareCommentPrintSecondPageUserControl(CompareDataSet printData, int firstIndex, int rowCount)
        {
            InitializeComponent();
            this.ReflectHeader(printData);
            List<CompareDataSet.ProgramDataGridItem> printDataList = printData.CompareProgramDataListCopy(printData.ProgramDataGridItemList);
            printDataList.RemoveRange(0, firstIndex);
            rowCount_ = rowCount;
            // rowCount must not exceed the items left after the skip, or RemoveRange throws
            // ArgumentException.
            printDataList.RemoveRange(rowCount, printDataList.Count - rowCount);
            this.commentPrintDataGrid.DataContext = printDataList;
        }

        /// <summary>
        /// ヘッダーの描画
        /// </summary>
        /// <param name="compareData"></param>
        private void ReflectHeader( CompareDataSet compareData )
        {
            // 比較対象
            if ( compareData.ComparedTarget.Equals( compareData.ComparedTargetDevice ) )
            {
                // A target matching neither device nor file falls to the localized initial-value
                // text below.
                this.compareFileNameText.Text = LanguageXmlSettings.getValue( "compareDeviceHeader" );
            }
            else if ( compareData.ComparedTarget.Equals( compareData.ComparedTargetFile ) )
            {
                this.compareFileNameText.Text = compareData.ComparedFileName;
            }
            else
            {
                this.compareFileNameText.Text = LanguageXmlSettings.getValue( "commonInitialValue" );
            }

            // 元ファイル
            this.originalFileNameText.Text = compareData.OriginalFileName;
        }
    }
}
