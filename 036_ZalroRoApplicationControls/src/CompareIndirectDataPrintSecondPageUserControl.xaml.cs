/*
 * Builds a continuation page of the indirect data comparison printout: the grid's column headers
 * name the original file and the compared target, and the rows are the indirect data items from
 * firstIndex onward, cut to one page. The page size constructor asks LayoutAdjuster how many rows
 * fit; the other constructor takes the count directly. RowCount gives the number of items this
 * page shows.
 */
using System.Windows;
using System.Windows.Controls;
using System.Collections.Generic;
using ZalroRo.Application.Data;

using ZalroRo.Application.Xml;

namespace ZalroRo.Application.Controls
{
    /// <summary>
    /// CompareIndirectDataPrintSecondPageUserControl.xaml の相互作用ロジック
    /// </summary>
    public partial class CompareIndirectDataPrintSecondPageUserControl : UserControl
    {
        /// <summary>
        /// 行数
        /// </summary>
        int rowCount_;

        /// <summary>
        /// Items shown on this page after trimming; zero after the parameterless constructor.
        /// </summary>
        public int RowCount => rowCount_;
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public CompareIndirectDataPrintSecondPageUserControl()
        {
            InitializeComponent();
        }
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public CompareIndirectDataPrintSecondPageUserControl(CompareDataSet printData, int firstIndex, Size size)
        {
            InitializeComponent();
            this.ReflectHeader(printData);
            List<CompareDataSet.IndirectDataGridItem> printDataList = printData.CompareIndirectDataListCopy( printData.IndirectDataGridItemList, true );
            // Skips items printed on earlier pages; with 60 items and firstIndex 20, items 20 to
            // 59 stay.
            printDataList.RemoveRange(0, firstIndex);
            this.comparePrintDataGrid.DataContext = printDataList;
            // Measured with all remaining items bound; if 18 fit, the next line keeps items 20 to
            // 37 of the original 60.
            rowCount_ = LayoutAdjuster.CalcVisibleDataGridRowCount(size, this, this.comparePrintDataGrid);
            printDataList.RemoveRange(rowCount_, printDataList.Count - rowCount_);
            // Rebinding to a new list makes the grid drop the removed rows, since the same
            // reference would not register as a change.
            this.comparePrintDataGrid.DataContext = new List<CompareDataSet.IndirectDataGridItem>(printDataList);
        }

        public CompareIndirectDataPrintSecondPageUserControl(CompareDataSet printData, int firstIndex, int rowCount)
        {
            InitializeComponent();
            this.ReflectHeader(printData);
            List<CompareDataSet.IndirectDataGridItem> printDataList = printData.CompareIndirectDataListCopy(printData.IndirectDataGridItemList, true);
            printDataList.RemoveRange(0, firstIndex);
            rowCount_ = rowCount;
            // Both counts must fit: firstIndex at most the item count, rowCount at most what
            // remains, or RemoveRange throws ArgumentException.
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
            this.originalFileDataGridTextColumn.Header = compareData.OriginalFileName;

            // 比較対象
            if ( !compareData.ComparedTarget.Equals( compareData.ComparedTargetInit ) )
            {
                // Reached only when the target differs from the initial value; a target that is
                // neither device nor file leaves the compared column header as it was.
                if ( compareData.ComparedTarget.Equals( compareData.ComparedTargetDevice ) )
                {
                    this.comparedFileDataGridTextColumn.Header = LanguageXmlSettings.getValue( "compareDeviceHeader" );
                }
                else if ( compareData.ComparedTarget.Equals( compareData.ComparedTargetFile ) )
                {
                    this.comparedFileDataGridTextColumn.Header = compareData.ComparedFileName;
                }
            }
        }

        
    }
}
