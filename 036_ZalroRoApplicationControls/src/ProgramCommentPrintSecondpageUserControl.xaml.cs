/*
 * A continuation-page table of program comments, where each row pairs a command's address with its
 * explanation, built into commentPrintDataGrid from a slice of the command list. The Size
 * constructor loads every item from firstIndex to the end. It then lets LayoutAdjuster.Adjust trim
 * the grid until the control fits the size. Finally it records the surviving row count in
 * RowCount, which is how many list items this page used. The rowCount constructor loads exactly
 * that many rows and does no fitting. The public AddPrintData overload fills rows starting from
 * index 0 of the list.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using ZalroRo.Application.Data;

namespace ZalroRo.Application.Controls
{
    /// <summary>
    /// ProgramCommentPrintSecondpageUserControl.xaml の相互作用ロジック
    /// </summary>
    public partial class ProgramCommentPrintSecondpageUserControl : UserControl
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
        public ProgramCommentPrintSecondpageUserControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="printData">プログラムデータのデータセット</param>
        /// <param name="itemList">プログラムの行のデータリスト</param>
        /// <param name="firstIndex">先頭行として使用するitemListのリストのインデックス</param>
        /// <param name="size">入れ物のサイズ</param>
        public ProgramCommentPrintSecondpageUserControl(ProgramSettingDataSet printData,
            IList<ProgramSettingDataSet.CommandDataGridItem> itemList, int firstIndex, Size size)
        {
            InitializeComponent();

            // Example: with 50 items and firstIndex 30, 20 rows are loaded; if only 12 fit,
            // RowCount ends as 12. A firstIndex equal to Count loads no rows.
            this.AddPrintData(itemList, firstIndex, itemList.Count - firstIndex);

            // 行数が固定の入れ物にいれても、入れ物のサイズを超過していた場合、
            // この関数の中で、入れ物に収まるまで行数を減らして、
            // 入れ物に入れるコントローラに反映させる。
            LayoutAdjuster.Adjust(size, this,
                ref this.commentPrintDataGrid);
            // Read after Adjust, so it counts the rows left after trimming, not the rows loaded.
            this.rowCount_ = this.commentPrintDataGrid.Items.Count;
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="printData">プログラムデータのデータセット</param>
        /// <param name="itemList">プログラムの行のデータリスト</param>
        /// <param name="firstIndex">先頭行として使用するitemListのリストのインデックス</param>
        /// <param name="rowCount">プログラムの行数</param>
        public ProgramCommentPrintSecondpageUserControl(ProgramSettingDataSet printData,
            IList<ProgramSettingDataSet.CommandDataGridItem> itemList, int firstIndex, int rowCount)
        {
            InitializeComponent();

            this.AddPrintData(itemList, firstIndex, rowCount);
            // Stored as given; this path measures nothing against a page size.
            this.rowCount_ = rowCount;
        }
        #endregion // コンストラクタ

        #region パブリックメソッド

        /// <summary>
        /// コマンド行のデータを追加する
        /// </summary>
        /// <param name="itemList">コマンド行のデータリスト</param>
        /// <param name="rowCount">行数</param>
        public void AddPrintData(IList<ProgramSettingDataSet.CommandDataGridItem> itemList,
            int rowCount)
        {
            // Starts at the first item of the list, for callers that begin a table from index 0.
            AddPrintData(itemList, 0, rowCount);
        }

        /// <summary>
        /// コマンド行のデータを追加する
        /// </summary>
        /// <param name="itemList">コマンド行のデータリスト</param>
        /// <param name="firstIndex">先頭行として使用する
        /// itemListのリストのインデックス</param>
        /// <param name="rowCount">行数</param>
        private void AddPrintData(IList<ProgramSettingDataSet.CommandDataGridItem> itemList,
            int firstIndex, int rowCount)
        {
            // Appends to whatever rows the grid already holds; each firstIndex + i must be a valid
            // index of itemList, or the list indexer throws.
            for (int i = 0; i < rowCount; ++i)
            {
                ProgramSettingDataSet.CommandDataGridItem item = itemList[firstIndex + i];
                PrintProgramCommentViewItem printItem = new PrintProgramCommentViewItem();
                // The address is printed through ToString, and the explanation text is copied as
                // is.
                printItem.Address = item.CommandAddress.ToString();
                printItem.Comment = item.Explanation;
                this.commentPrintDataGrid.Items.Add(printItem);
            }
        }

        #endregion // パブリックメソッド
    }
}
