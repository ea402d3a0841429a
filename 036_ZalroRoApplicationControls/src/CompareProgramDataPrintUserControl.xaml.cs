/*
 * Builds the first printed page of a program comparison, which has a page header above a table of
 * comparison rows. The size-based constructor binds every row, asks LayoutAdjuster how many fit,
 * trims the rest and exposes that count through RowCount. A caller can then use RowCount as
 * firstIndex for CompareProgramDataPrintSecondPageUserControl to print the rows that follow. The
 * count-based constructor trims to a count that is already known. ReflectHeader builds the title
 * from device, program and serial values held in GlobalVariableSet, and fills in the file names
 * shown above the table.
 */
using ZalroRo.Application.Data;
using ZalroRo.Application.Xml;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace ZalroRo.Application.Controls
{
    /// <summary>
    /// CompareProgramDataPrintUserControl.xaml の相互作用ロジック
    /// </summary>
    public partial class CompareProgramDataPrintUserControl : UserControl
    {
        private int rowCount_ = 0;
        public int RowCount
        {
            get { return rowCount_; }
        }
        public CompareProgramDataPrintUserControl()
        {
            InitializeComponent();
        }

        public CompareProgramDataPrintUserControl(CompareDataSet printData, Size size)
        {
            InitializeComponent();
            ReflectHeader(printData);
            List<CompareDataSet.ProgramDataGridItem> items = printData.CompareProgramDataListCopy(printData.ProgramDataGridItemList);
            this.table.comparePrintDataGrid.DataContext = items;
            // Rows are measured while all of them are bound, so the count reflects the height left
            // on the page after this header and table layout.
            rowCount_ = LayoutAdjuster.CalcVisibleDataGridRowCount(size, this, table.comparePrintDataGrid);
            // Example: with 40 rows of which 28 fit, rows 28 to 39 are removed. The count must not
            // exceed items.Count, or RemoveRange throws.
            items.RemoveRange(rowCount_, items.Count - rowCount_);
            // A new list instance is assigned so that the DataContext change is seen and the grid
            // rebinds to the shorter list.
            this.table.comparePrintDataGrid.DataContext = new List<CompareDataSet.ProgramDataGridItem>(items);
        }

        public CompareProgramDataPrintUserControl(CompareDataSet printData, int rowCount)
        {
            InitializeComponent();
            ReflectHeader(printData);
            List<CompareDataSet.ProgramDataGridItem> items = printData.CompareProgramDataListCopy(printData.ProgramDataGridItemList);
            rowCount_ = rowCount;

            // Trims the same way without measuring; rowCount must lie between 0 and the number of
            // rows.
            items.RemoveRange(rowCount_, items.Count - rowCount_);

            this.table.comparePrintDataGrid.DataContext = items;
        }

        /// <summary>
        /// ヘッダ情報を描画する
        /// </summary>
        /// <param name="compareData"></param>
        private void ReflectHeader(CompareDataSet compareData)
        {
            header.labelFileName.Text = compareData.FileName;
            header.labelSaveDate.Content = compareData.SaveDate;
            GlobalVariableSet globalVariableSet = GlobalVariableSet.Instance;
            string nextDeviceName = (string)globalVariableSet.GetValue(GlobalVariableSet.GlobalKeys.NEXT_DEVICE_NAME);
            string nextProgramName = (string)globalVariableSet.GetValue(GlobalVariableSet.GlobalKeys.NEXT_PROGRAM_NAME);
            // The "as" cast gives null for a non-string value, and the Length check below needs a
            // non-null string, so this key must hold a string.
            string serialNumberForPrint = globalVariableSet.GetValue(GlobalVariableSet.GlobalKeys.SERIALNUMBER_FOR_PRINT) as string;
            // An empty serial number selects the two-argument title format. Otherwise the special
            // format adds the serial number after the program and device names.
            if (serialNumberForPrint.Length == 0)
            {
                header.printName.Text = string.Format(LanguageXmlSettings.getValue("printCompareDataProgram"),
                    nextProgramName, nextDeviceName);
            }
            else
            {
                header.printName.Text = string.Format(LanguageXmlSettings.getValue("printCompareDataProgramSpecial"),
                    nextProgramName, nextDeviceName, serialNumberForPrint);
            }
            // Chooses the table caption by target in the same way as the continuation page.
            if (compareData.ComparedTarget.Equals(compareData.ComparedTargetDevice))
            {
                table.compareFileNameText.Text = LanguageXmlSettings.getValue("compareDeviceHeader");
            }
            else if (compareData.ComparedTarget.Equals(compareData.ComparedTargetFile))
            {
                table.compareFileNameText.Text = compareData.ComparedFileName;
            }
            else
            {
                table.compareFileNameText.Text = LanguageXmlSettings.getValue("commonInitialValue");
            }
            table.originalFileNameText.Text = compareData.OriginalFileName;
        }
    }
}
