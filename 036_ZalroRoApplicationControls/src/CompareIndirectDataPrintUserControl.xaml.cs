/*
 * Builds the first page of the indirect data comparison printout. ReflectHeader fills the page
 * header with file name, save date and a print title built from global variables, and names the
 * two value columns after the original file and the compared target. The grid then receives
 * indirect data items from the start of the list, cut either to the rows LayoutAdjuster finds will
 * fit the page size or to a count the caller gives. RowCount reports how many items were kept.
 */
using System.Windows;
using System.Windows.Controls;
using System.Collections.Generic;
using ZalroRo.Application.Data;

using ZalroRo.Application.Xml;

namespace ZalroRo.Application.Controls
{
    /// <summary>
    /// CompareIndirectDataPrintUserControl.xaml の相互作用ロジック
    /// </summary>
    public partial class CompareIndirectDataPrintUserControl : UserControl
    {
        /// <summary>
        /// 行数
        /// </summary>
        int rowCount_;

        /// <summary>
        /// Items on this page; zero after the parameterless constructor.
        /// </summary>
        public int RowCount => rowCount_;
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public CompareIndirectDataPrintUserControl()
        {
            InitializeComponent();
        }
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public CompareIndirectDataPrintUserControl(CompareDataSet printData, Size size)
        {
            InitializeComponent();
            this.ReflectHeader(printData);
            List<CompareDataSet.IndirectDataGridItem> printDataList = printData.CompareIndirectDataListCopy(printData.IndirectDataGridItemList, true);
            this.comparePrintDataGrid.DataContext = printDataList;
            // Measured while every item is bound; with 50 items and 22 fitting rows, the next line
            // removes 28, keeping items 0 to 21.
            rowCount_ = LayoutAdjuster.CalcVisibleDataGridRowCount(size, this, this.comparePrintDataGrid);
            printDataList.RemoveRange(rowCount_, printDataList.Count - rowCount_);
            // A new list is bound because the same reference would not count as a DataContext
            // change and the grid would still show the removed rows.
            this.comparePrintDataGrid.DataContext = new List<CompareDataSet.IndirectDataGridItem>(printDataList);
        }
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public CompareIndirectDataPrintUserControl(CompareDataSet printData, int rowCount)
        {
            InitializeComponent();
            this.ReflectHeader(printData);
            List<CompareDataSet.IndirectDataGridItem> printDataList = printData.CompareIndirectDataListCopy(printData.IndirectDataGridItemList, true);
            rowCount_ = rowCount;
            // rowCount must not exceed the list length, or RemoveRange throws ArgumentException.
            printDataList.RemoveRange(rowCount_, printDataList.Count - rowCount_);
            this.comparePrintDataGrid.DataContext = printDataList;
        }

        /// <summary>
        /// ヘッダーの描画
        /// </summary>
        /// <param name="compareData"></param>
        private void ReflectHeader( CompareDataSet compareData )
        {
            // ファイル名
            header.labelFileName.Text = compareData.FileName;

            // 保存日時
            header.labelSaveDate.Content = compareData.SaveDate;

            // プリント名
            GlobalVariableSet gvs = GlobalVariableSet.Instance;
            // romType is read from the PicSerialLower key and romMaker from PicSerialUpper; both
            // are cast straight to string.
            string romType = (string)gvs.GetValue( GlobalVariableSet.GlobalKeys.PicSerialLower );
            string romMaker = (string)gvs.GetValue( GlobalVariableSet.GlobalKeys.PicSerialUpper );
            string masterFileName = gvs.GetValue( GlobalVariableSet.GlobalKeys.MasterFilePath ) as string;
            // An empty master file path picks the plain title format with romMaker then romType as
            // arguments; any other path picks the special format with the path as a third
            // argument.
            if ( masterFileName.Length == 0 )
            {
                header.printName.Text = string.Format( LanguageXmlSettings.getValue( "printCompareDataIndirect" ), romMaker, romType );
            }
            else
            {
                header.printName.Text = string.Format( LanguageXmlSettings.getValue( "printCompareDataIndirectSpecial" ), romMaker, romType, masterFileName );
            }

            // アプリ上側ファイル名
            this.originalFileDataGridTextColumn.Header = compareData.OriginalFileName;

            // 比較対象
            if ( !compareData.ComparedTarget.Equals( compareData.ComparedTargetInit ) )
            {
                // Only runs for a non-initial target; for one that is neither device nor file, the
                // compared column keeps its existing header.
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
