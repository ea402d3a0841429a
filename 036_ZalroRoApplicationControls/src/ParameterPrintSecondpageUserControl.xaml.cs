/*
 * Builds a follow-on page of the parameter print, with no header, that lists parameter rows
 * starting at firstIndex in itemList. One constructor adds every remaining row, runs
 * LayoutAdjuster.Adjust for the page size and then reads RowCount from the grid, so the count
 * reflects the grid after layout. The other constructor adds exactly rowCount rows and reports
 * that number.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using ZalroRo.Application.Xml;
using ZalroRo.Application.Data;

namespace ZalroRo.Application.Controls
{
    /// <summary>
    /// ParameterPrintSecondpageUserControl.xaml の相互作用ロジック
    /// </summary>
    public partial class ParameterPrintSecondpageUserControl : UserControl
    {
        /// <summary>
        /// デフォルトコンストラクタ。
        /// </summary>
        public ParameterPrintSecondpageUserControl()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Set once in a constructor; it stays 0 when the default constructor is used.
        /// </summary>
        private int rowCount_;
        /// <summary>
        /// RowCountプロパティ値の取得を行う
        /// </summary>
        public int RowCount
        {
            get
            {
                return rowCount_;
            }
        }

        /// <summary>
        /// 各値で初期化するコンストラクタ
        /// </summary>
        /// <param name="printData">印刷用パラメータ</param>
        /// <param name="firstIndex">初期データ位置</param>
        public ParameterPrintSecondpageUserControl(ParameterSettingDataSet printData, IList<ParameterSettingDataSet.DataGridItem> itemList,
                                                   int firstIndex, Size size)
        {
            //各データを追加
            InitializeComponent();

            // Adds all items from firstIndex to the end, for example 50 items with firstIndex 30
            // give rows 30 to 49.
            AddPrintData(itemList, firstIndex, itemList.Count - firstIndex);
            LayoutAdjuster.Adjust(size, this, ref parameterPrintDataGrid);

            // The count is read only after Adjust has run, because Adjust receives the grid by
            // reference.
            rowCount_ = parameterPrintDataGrid.Items.Count;
        }

        /// <summary>
        /// 各値で初期化するコンストラクタ
        /// </summary>
        /// <param name="printData">印刷用パラメータ</param>
        /// <param name="firstIndex">初期データ位置</param>
        public ParameterPrintSecondpageUserControl(ParameterSettingDataSet printData, IList<ParameterSettingDataSet.DataGridItem> itemList,
                                                   int firstIndex, int rowCount)
        {
            //各データを追加
            InitializeComponent();

            // itemList must hold at least firstIndex + rowCount items, or the indexer fails
            // partway through.
            AddPrintData(itemList, firstIndex, rowCount);

            // Reports the number that was requested rather than measuring the grid.
            this.rowCount_ = rowCount;
        }

        /// <summary>
        /// データグリッドへの行追加
        /// </summary>
        /// <param name="itemList">アイテムリスト</param>
        /// <param name="firstIndex">初期データ位置</param>
        /// <param name="rowCount">行数</param>
        private void AddPrintData(IList<ParameterSettingDataSet.DataGridItem> itemList, int firstIndex, int rowCount)
        {
            for (int i = 0; i < rowCount; i++)
            {
                // アイテムからの印刷パラメータ用データ作成
                PrintParameterViewItem item = new PrintParameterViewItem(itemList[firstIndex + i]);

                this.parameterPrintDataGrid.Items.Add(item);
            }
        }
    }
}
