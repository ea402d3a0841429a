/*
 * Builds one printable page of a parameter comparison: a header with file name, save date and a
 * title chosen from global settings, above a grid of compared parameter rows. Each constructor
 * binds a copy of the data set's rows, decides how many rows the page holds, cuts the copy down to
 * that many, and records that count for RowCount. One constructor measures how many rows fit a
 * given size; the other takes the count from its caller.
 */
using ZalroRo.Application.Data;
using ZalroRo.Application.Xml;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace ZalroRo.Application.Controls
{
    /// <summary>
    /// CompareParamDataPrintUserControl.xaml の相互作用ロジック
    /// </summary>
    public partial class CompareParamDataPrintUserControl : UserControl
    {
        /// <summary>
        /// Number of rows kept on this page; it is set once by a constructor and exposed through
        /// RowCount.
        /// </summary>
        private int rowCount_;

        /// <summary>
        /// 印刷データ行数
        /// </summary>
        public int RowCount
        {
            get
            {
                return rowCount_;
            }
        }

        public CompareParamDataPrintUserControl()
        {
            InitializeComponent();
        }
        #region public CompareParamDataPrintUserControl(CompareDataSet printData, Size size, bool isMechatroLink3 = false)
        /// <summary>
        /// 指定されたサイズに印刷
        /// </summary>
        /// <param name="printData">印刷データ</param>
        /// <param name="size">指定サイズ</param>
        /// <param name="isMechatroLink3">MTLinkⅢ判定結果印刷(true:MTLinkⅢ);</param>
        public CompareParamDataPrintUserControl(CompareDataSet printData, Size size,bool isMechatroLink3=false)
        {
            InitializeComponent();
            ReflectHeader(printData, isMechatroLink3);
            List<CompareDataSet.ParameterDataGridItem> printParameterDataGridItemList
                     = printData.CompareParamDataListCopy(printData.ParamDataGridItemList);

            comparePrintDataGrid.DataContext = printParameterDataGridItemList;

            //印刷行数を取得
            rowCount_ = LayoutAdjuster.CalcVisibleDataGridRowCount(size, this, comparePrintDataGrid);

            // Keeps only the first rowCount_ rows by removing everything after them; for example,
            // with 50 rows and 20 fitting, 30 rows are removed starting at index 20. A count
            // larger than the list gives RemoveRange a negative length, and it throws.
            printParameterDataGridItemList.RemoveRange(rowCount_,
                printParameterDataGridItemList.Count - rowCount_);
            // A new list object is assigned because setting DataContext to the reference it
            // already holds is not a change, so the grid would not rebind to the trimmed rows.
            comparePrintDataGrid.DataContext = new List<CompareDataSet.ParameterDataGridItem>(printParameterDataGridItemList);
        }
        #endregion

        #region public CompareParamDataPrintUserControl(CompareDataSet printData, int rowCount, bool isMechatroLink3 = false)
        /// <summary>
        /// 指定された行数に印刷
        /// </summary>
        /// <param name="printData">印刷データ</param>
        /// <param name="rowCount">印刷データ行数</param>
        /// <param name="isMechatroLink3">MTLinkⅢ判定結果印刷(true:MTLinkⅢ);</param>
        public CompareParamDataPrintUserControl(CompareDataSet printData, int rowCount,bool isMechatroLink3=false)
        {
            InitializeComponent();
            ReflectHeader(printData, isMechatroLink3);
            List<CompareDataSet.ParameterDataGridItem> printParameterDataGridItemList
                     = printData.CompareParamDataListCopy(printData.ParamDataGridItemList);

            // The caller chooses the row count instead of it being measured, and it must not
            // exceed the number of rows in the data set.
            rowCount_ = rowCount;

            printParameterDataGridItemList.RemoveRange(rowCount_,
                printParameterDataGridItemList.Count - rowCount_);

            // The list is bound only after trimming, so this grid needs no second assignment.
            comparePrintDataGrid.DataContext = printParameterDataGridItemList;
        }
        #endregion

        #region ヘッダ情報反映 ReflectHeader(CompareDataSet compareData, bool isMechatroLink3 = false)
        /// <summary>
        ///ヘッダ情報反映
        /// </summary>
        /// <param name="isMechatroLink3">MTLinkⅢ判定結果印刷(true:MTLinkⅢ);</param>
        private void ReflectHeader(CompareDataSet compareData,bool isMechatroLink3=false)
        {
            header.labelFileName.Text = compareData.FileName;
            header.labelSaveDate.Content = compareData.SaveDate;

            // The title parts come from the shared global settings, and the casts require the
            // firmware version and ECU software number to be stored as strings.
            GlobalVariableSet var = GlobalVariableSet.Instance;
            
            string fwVersion = (string)var.GetValue(GlobalVariableSet.GlobalKeys.CurrentFwVersion);
            string ecuSoftwareNo = (string)var.GetValue((GlobalVariableSet.GlobalKeys.CurrentECUSoftwareNumber));
            string srExamPrint = var.GetValue(GlobalVariableSet.GlobalKeys.CurrentSrExamPrint) as string;
            // The title is the fixed MechatroLink III heading when the flag is set; otherwise the
            // ECU and firmware numbers are formatted in, plus the SR exam text when it is not
            // empty. srExamPrint is read with 'as', so a missing or non-string value becomes null
            // and its Length check throws.
            if(isMechatroLink3==true)
            {
                header.printName.Text = LanguageXmlSettings.getValue("printCompareDataMechatroLink3ParameterHeader");
            }
            else if (srExamPrint.Length == 0)
            {
                header.printName.Text = string.Format(LanguageXmlSettings.getValue("printCompareDataParameter")
                                                    , ecuSoftwareNo, fwVersion);
            }
            else
            {
                header.printName.Text = string.Format(LanguageXmlSettings.getValue("printCompareDataParameterSpecial")
                                                    , ecuSoftwareNo, fwVersion, srExamPrint);
            }
            // The column headers show the source and target names held by the data set.
            originalFileDataGridTextColumn.Header = compareData.SrcHeader;
            comparedFileDataGridTextColumn.Header = compareData.TrgHeader;
        }
        #endregion
    }
}
