/*
 * Builds the table-only print pages that follow the first page of the indirect-data printout. Both
 * constructors fill the grid through IndirectDataUserControl.AddPrintData starting at firstIndex.
 * One lets LayoutAdjuster fit the rows to a page size, and the other takes a fixed row count.
 * RowCount reports how many rows this page holds, so the caller knows where the next page starts.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using ZalroRo.Application.Data;

namespace ZalroRo.Application.Controls
{
    /// <summary>
    /// 非直値出力編集 印刷2ページ目以降(表のみ)
    /// </summary>
    public partial class IndirectDataSecondpageUserControl : UserControl
    {
        private int rowCount_;

        /// <summary>このページに入った行数</summary>
        public int RowCount
        {
            get { return rowCount_; }
        }

        /// <summary>
        /// firstIndex 行目から印刷サイズに収まる行数で作る
        /// </summary>
        public IndirectDataSecondpageUserControl(IndirectDataSettingDataSet printData, List<IndirectDataSettingDataSet.DataGridItem> itemList,
                                                 int firstIndex, Size size)
        {
            InitializeComponent();
            // All remaining rows from firstIndex are added first; fitting them to the page size is
            // left to Adjust, which receives the grid by ref.
            IndirectDataUserControl.AddPrintData(this.indirectDataPrintDataGrid, itemList, firstIndex, itemList.Count - firstIndex);
            LayoutAdjuster.Adjust(size, this, ref indirectDataPrintDataGrid);
            // Read after Adjust, so this counts the rows left in the grid, not the itemList.Count
            // - firstIndex rows that were added.
            rowCount_ = indirectDataPrintDataGrid.Items.Count;
        }

        /// <summary>
        /// firstIndex 行目から rowCount 行で作る
        /// </summary>
        public IndirectDataSecondpageUserControl(IndirectDataSettingDataSet printData, List<IndirectDataSettingDataSet.DataGridItem> itemList,
                                                 int firstIndex, int rowCount)
        {
            InitializeComponent();
            // Throws ArgumentOutOfRangeException from itemList[i] when firstIndex + rowCount
            // exceeds itemList.Count.
            IndirectDataUserControl.AddPrintData(this.indirectDataPrintDataGrid, itemList, firstIndex, rowCount);
            rowCount_ = rowCount;
        }
    }
}
