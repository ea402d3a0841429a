/*
 * A continuation-page table of program lines, built into programPrintDataGrid, where each row
 * shows a command's address, its name and the values of its seven arguments. The Size constructor
 * loads every item from firstIndex to the end. It lets LayoutAdjuster.Adjust trim rows until the
 * control fits the size, then records how many survived as RowCount. The rowCount constructor
 * loads exactly that many rows and skips the fitting. The public AddPrintData overload always
 * starts at index 0 and serves as the entry point when this control is used as the table of the
 * first page.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using ZalroRo.Application.Data;

namespace ZalroRo.Application.Controls
{
    /// <summary>
    /// ProgramPrintSecondpageUserControl.xaml の相互作用ロジック
    /// </summary>
    public partial class ProgramPrintSecondpageUserControl : UserControl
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
        public ProgramPrintSecondpageUserControl()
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
        public ProgramPrintSecondpageUserControl(ProgramSettingDataSet printData,
            IList<ProgramSettingDataSet.CommandDataGridItem> itemList, int firstIndex, Size size)
        {
            InitializeComponent();

            // Example: with 80 items and firstIndex 45, 35 rows are loaded; if Adjust keeps 30,
            // the page uses items 45 to 74. A firstIndex equal to Count loads no rows.
            this.AddPrintData(itemList, firstIndex, itemList.Count - firstIndex);

            // 行数が固定の入れ物にいれても、入れ物のサイズを超過していた場合、
            // この関数の中で、入れ物に収まるまで行数を減らして、
            // 入れ物に入れるコントローラに反映させる。
            LayoutAdjuster.Adjust(size, this,
                ref this.programPrintDataGrid);
            // Read after Adjust, so it counts the trimmed rows, not the loaded ones.
            this.rowCount_ = this.programPrintDataGrid.Items.Count;
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="printData">プログラムデータのデータセット</param>
        /// <param name="itemList">プログラムの行のデータリスト</param>
        /// <param name="firstIndex">先頭行として使用するitemListのリストのインデックス</param>
        /// <param name="rowCount">プログラムの行数</param>
        public ProgramPrintSecondpageUserControl(ProgramSettingDataSet printData,
            IList<ProgramSettingDataSet.CommandDataGridItem> itemList, int firstIndex, int rowCount)
        {
            InitializeComponent();

            this.AddPrintData(itemList, firstIndex, rowCount);
            // Taken as given; no size check is done on this path.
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
            // Begins at the list's first item, for callers filling a table from the start.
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
            // Rows are appended to any already in the grid; firstIndex + i must stay within
            // itemList, or the list indexer throws.
            for (int i = 0; i < rowCount; ++i)
            {
                ProgramSettingDataSet.CommandDataGridItem item = itemList[firstIndex + i];
                PrintProgramViewItem printItem = new PrintProgramViewItem();
                // The address is printed through ToString, and the command name is copied
                // directly.
                printItem.Address = item.CommandAddress.ToString();
                printItem.Command = item.Name;
                // Arg0 to Arg6 map one to one onto Program1 to Program7, with each column taking
                // the argument's Value string.
                printItem.Program1 = item.Arg0.Value;
                printItem.Program2 = item.Arg1.Value;
                printItem.Program3 = item.Arg2.Value;
                printItem.Program4 = item.Arg3.Value;
                printItem.Program5 = item.Arg4.Value;
                printItem.Program6 = item.Arg5.Value;
                printItem.Program7 = item.Arg6.Value;
                this.programPrintDataGrid.Items.Add(printItem);
            }
        }

        #endregion // パブリックメソッド
    }
}
