/*
 * Builds a continuation page of the parameter data comparison printout: the two value columns are
 * headed with the data set's SrcHeader and TrgHeader, and the rows are parameter items from
 * firstIndex onward, cut to one page. The row count comes from LayoutAdjuster for a page size or
 * from the caller; RowCount reports it.
 */
using System.Windows;
using System.Windows.Controls;
using System.Collections.Generic;
using ZalroRo.Application.Data;

using ZalroRo.Application.Xml;

namespace ZalroRo.Application.Controls
{
    /// <summary>
    /// CompareParamDataPrintSecondPageUserControl.xaml の相互作用ロジック
    /// </summary>
    public partial class CompareParamDataPrintSecondPageUserControl : UserControl

    {
        /// <summary>
        /// 行数
        /// </summary>
        int rowCount_;

        /// <summary>
        /// Items shown on this page; zero after the parameterless constructor.
        /// </summary>
        public int RowCount => rowCount_;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public CompareParamDataPrintSecondPageUserControl()
        {
            InitializeComponent();
        }
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public CompareParamDataPrintSecondPageUserControl(CompareDataSet printData, int firstIndex, Size size)
        {
            InitializeComponent();
            this.ReflectHeader(printData);
            List<CompareDataSet.ParameterDataGridItem> printDataList = printData.CompareParamDataListCopy(printData.ParamDataGridItemList);
            printDataList.RemoveRange(0, firstIndex);
            this.comparePrintDataGrid.DataContext = printDataList;
            // Measured with every remaining item bound; with 40 items, firstIndex 10 and 12
            // fitting rows, items 10 to 21 are kept.
            rowCount_ = LayoutAdjuster.CalcVisibleDataGridRowCount(size, this, this.comparePrintDataGrid);
            printDataList.RemoveRange(rowCount_, printDataList.Count - rowCount_);
            // A new list is bound so the grid drops the removed rows; the same reference would not
            // register as a change.
            this.comparePrintDataGrid.DataContext = new List<CompareDataSet.ParameterDataGridItem>(printDataList);
        }

        public CompareParamDataPrintSecondPageUserControl(CompareDataSet printData, int firstIndex, int rowCount)
        {
            InitializeComponent();
            this.ReflectHeader(printData);
            List<CompareDataSet.ParameterDataGridItem> printDataList = printData.CompareParamDataListCopy(printData.ParamDataGridItemList);
            rowCount_ = rowCount;
            printDataList.RemoveRange(0, firstIndex);
            // Runs after the skip, so rowCount counts from firstIndex and must not exceed the
            // items left, or RemoveRange throws ArgumentException.
            printDataList.RemoveRange(rowCount_, printDataList.Count - rowCount_);
            this.comparePrintDataGrid.DataContext = printDataList;
        }

        /// <summary>
        /// ヘッダーの描画
        /// </summary>
        /// <param name="compareData"></param>
        private void ReflectHeader( CompareDataSet compareData )
        {
            // アプリ上側ファイル名
            this.originalFileDataGridTextColumn.Header = compareData.SrcHeader;

            // Unlike the indirect pages, both headers are always set, with no check of the
            // compared target.
            this.comparedFileDataGridTextColumn.Header = compareData.TrgHeader;
        }


    }
}
