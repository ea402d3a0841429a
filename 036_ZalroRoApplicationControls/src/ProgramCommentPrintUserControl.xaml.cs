/*
 * The first page of the program comment printout, wrapping an inner table control that owns
 * commentPrintDataGrid. The Size constructor fills the table with the whole list from its start.
 * It has LayoutAdjuster.Adjust remove rows until this whole control fits the size, and keeps the
 * remaining count as RowCount. The rowCount constructor fills exactly that many rows without
 * fitting.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using ZalroRo.Application.Data;

namespace ZalroRo.Application.Controls
{
    /// <summary>
    /// ProgramCommentPrintUserControl.xaml の相互作用ロジック
    /// </summary>
    public partial class ProgramCommentPrintUserControl : UserControl
    {
        #region プロパティ

        /// <summary>
        /// 行数
        /// </summary>
        private int rowCount_ = 0;

        /// <summary>
        /// 行数
        /// </summary>
        public int RowCount
        {
            get { return this.rowCount_; }
        }

        #endregion // プロパティ

        #region コンストラクタ

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public ProgramCommentPrintUserControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="printData">プログラムデータのデータセット</param>
        /// <param name="itemList">プログラムの行のデータリスト</param>
        /// <param name="size">入れ物のサイズ</param>
        public ProgramCommentPrintUserControl(ProgramSettingDataSet printData,
            IList<ProgramSettingDataSet.CommandDataGridItem> itemList, Size size)
        {
            InitializeComponent();

            // Every item is loaded first, so the fitting step can only reduce the row count, never
            // add rows.
            this.table.AddPrintData(itemList, itemList.Count);

            // 行数が固定の入れ物にいれても、入れ物のサイズを超過していた場合、
            // この関数の中で、入れ物に収まるまで行数を減らして、
            // 入れ物に入れるコントローラに反映させる。
            DataGrid dataGrid = this.table.commentPrintDataGrid;
            LayoutAdjuster.Adjust(size, this,
                ref dataGrid);
            // Example: with 100 items where 35 fit, RowCount becomes 35, which is the number of
            // items this page used.
            this.rowCount_ = dataGrid.Items.Count;
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="printData">プログラムデータのデータセット</param>
        /// <param name="itemList">プログラムの行のデータリスト</param>
        /// <param name="rowCount">プログラムの行数</param>
        public ProgramCommentPrintUserControl(ProgramSettingDataSet printData,
            IList<ProgramSettingDataSet.CommandDataGridItem> itemList, int rowCount)
        {
            InitializeComponent();

            this.table.AddPrintData(itemList, rowCount);
            // Stored as given, without measuring the page.
            this.rowCount_ = rowCount;
        }
        #endregion // コンストラクタ
    }
}
