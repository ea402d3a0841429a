/*
 * Builds the first page of the indirect-data printout: a header with the title, the save date and
 * a localized report name, followed by a table of setting rows. The page-fitting constructor adds
 * every item and lets LayoutAdjuster trim the grid to the page size, while the other constructor
 * adds exactly rowCount rows. RowCount then tells the caller where a following
 * IndirectDataSecondpageUserControl should start. AddPrintData is shared with those later pages.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using ZalroRo.Application.Data;
using ZalroRo.Application.Xml;

namespace ZalroRo.Application.Controls
{
    /// <summary>
    /// 非直値出力編集 印刷1ページ目(ヘッダーと表)
    /// </summary>
    public partial class IndirectDataUserControl : UserControl
    {
        private int rowCount_;

        /// <summary>このページに入った行数</summary>
        public int RowCount
        {
            get { return rowCount_; }
        }

        /// <summary>
        /// 印刷サイズに収まる行数で作る
        /// </summary>
        public IndirectDataUserControl(IndirectDataSettingDataSet printData, List<IndirectDataSettingDataSet.DataGridItem> itemList,
                                       string saveDate, Size size)
        {
            InitializeComponent();
            ReflectHeader(printData, saveDate);
            AddPrintData(this.indirectDataPrintDataGrid, itemList, 0, itemList.Count);
            LayoutAdjuster.Adjust(size, this, ref indirectDataPrintDataGrid);
            // Taken from the grid after Adjust, so a caller can pass this value as firstIndex for
            // the next page.
            rowCount_ = indirectDataPrintDataGrid.Items.Count;
        }

        /// <summary>
        /// 行数を指定して作る
        /// </summary>
        public IndirectDataUserControl(IndirectDataSettingDataSet printData, List<IndirectDataSettingDataSet.DataGridItem> itemList,
                                       string saveDate, int rowCount)
        {
            InitializeComponent();
            ReflectHeader(printData, saveDate);
            AddPrintData(this.indirectDataPrintDataGrid, itemList, 0, rowCount);
            rowCount_ = rowCount;
        }

        /// <summary>
        /// ヘッダー(ファイル名、保存日、帳票名)
        /// </summary>
        private void ReflectHeader(IndirectDataSettingDataSet printData, string saveDate)
        {
            header.labelFileName.Text = printData.Title;
            header.labelSaveDate.Content = saveDate;

            GlobalVariableSet gvs = GlobalVariableSet.Instance;
            // The localized format string receives the global mask name as {0} and the part number
            // as {1}; the GetValue results are passed as objects and formatted by string.Format.
            header.printName.Text = string.Format(LanguageXmlSettings.getValue("printIndirectDataHeader"),
                gvs.GetValue(GlobalVariableSet.GlobalKeys.MaskName), gvs.GetValue(GlobalVariableSet.GlobalKeys.PartNumber));
        }

        /// <summary>
        /// 表に firstIndex から rowCount 行を追加(番号は1から)
        /// </summary>
        internal static void AddPrintData(DataGrid dataGrid, List<IndirectDataSettingDataSet.DataGridItem> itemList, int firstIndex, int rowCount)
        {
            // Runs rowCount times starting at firstIndex; a zero or negative rowCount adds
            // nothing, and an end past itemList.Count throws from the indexer.
            for (int i = firstIndex; i < firstIndex + rowCount; i++)
            {
                IndirectDataSettingDataSet.DataGridItem src = itemList[i];
                // Number is the absolute list position plus one, so the 31st item prints as 31
                // even when it is the first row of a later page.
                dataGrid.Items.Add(new PrintIndirectDataViewItem
                {
                    Number = (i + 1).ToString(),
                    Name = src.Name,
                    SettingValue = src.Value,
                    Unit = src.Unit,
                    Comment = src.Comment,
                });
            }
        }
    }
}
