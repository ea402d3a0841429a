/*
 * Shows a program and its comparison result side by side in an interactive grid. The constructor
 * keeps the data set and the original file name. On first display it fills each row's compare-side
 * fields from the row's own values and leaves the grid unbound; otherwise it binds the rows at
 * once. DataGridReDraw then sets both file-name captions and binds the result rows. It reads
 * ComparedFileName, so that property should be set before the call. Selecting a row relabels the
 * argument column headers from the selected item, so the columns describe that command.
 */
using ZalroRo.Application.Data;
using ZalroRo.Application.Xml;
using System.Windows;
using System.Windows.Controls;

namespace ZalroRo.Application.Controls
{
    /// <summary>
    /// CompareProgramDataUserControl.xaml の相互作用ロジック
    /// </summary>
    public partial class CompareProgramDataUserControl : UserControl
    {
        /// <summary>
        /// Caption that DataGridReDraw uses when the comparison target is a file; unlike the print
        /// controls, it is not read from the data set.
        /// </summary>
        public string ComparedFileName
        {
            get { return comparedFileName; }
            set { comparedFileName = value; }
        }
        private string comparedFileName = "";

        /// <summary>
        /// Data set given to the constructor. The first-display branch writes its compare fields in
        /// place, so the caller's rows are modified.
        /// </summary>
        private CompareDataSet compareData;
        private string fileName;

        /// <summary>
        /// Unit index passed to GetHeader when argument column headers are rebuilt on selection.
        /// </summary>
        private int srcUnitIndex_;

        public CompareProgramDataUserControl()
        {
            InitializeComponent();
        }

        public CompareProgramDataUserControl(CompareDataSet data, string name, bool isFirst, int srcUnitIndex)
        {
            this.srcUnitIndex_ = srcUnitIndex;
            InitializeComponent();
            compareData = data;
            fileName = name;
            if (isFirst)
            {
                // On first display each row is compared with itself: its own command, arguments
                // and comment are copied into the compare side. The grid stays unbound here until
                // DataGridReDraw.
                for (int i = 0; i < compareData.ProgramDataGridItemList.Count; i++)
                {
                    string tempCommand = compareData.ProgramDataGridItemList[i].Name;
                    string tempArg0 = compareData.ProgramDataGridItemList[i].Arg0.Value;
                    string tempArg1 = compareData.ProgramDataGridItemList[i].Arg1.Value;
                    string tempArg2 = compareData.ProgramDataGridItemList[i].Arg2.Value;
                    string tempArg3 = compareData.ProgramDataGridItemList[i].Arg3.Value;
                    string tempArg4 = compareData.ProgramDataGridItemList[i].Arg4.Value;
                    string tempArg5 = compareData.ProgramDataGridItemList[i].Arg5.Value;
                    string tempArg6 = compareData.ProgramDataGridItemList[i].Arg6.Value;
                    string tempArg7 = compareData.ProgramDataGridItemList[i].Arg7.Value;
                    string tempArg8 = compareData.ProgramDataGridItemList[i].Arg8.Value;
                    string tempComment = compareData.ProgramDataGridItemList[i].Explanation;
                    compareData.ProgramDataGridItemList[i].CompareCommand = tempCommand;
                    compareData.ProgramDataGridItemList[i].CompareArg0 = tempArg0;
                    compareData.ProgramDataGridItemList[i].CompareArg1 = tempArg1;
                    compareData.ProgramDataGridItemList[i].CompareArg2 = tempArg2;
                    compareData.ProgramDataGridItemList[i].CompareArg3 = tempArg3;
                    compareData.ProgramDataGridItemList[i].CompareArg4 = tempArg4;
                    compareData.ProgramDataGridItemList[i].CompareArg5 = tempArg5;
                    compareData.ProgramDataGridItemList[i].CompareArg6 = tempArg6;
                    compareData.ProgramDataGridItemList[i].CompareArg7 = tempArg7;
                    compareData.ProgramDataGridItemList[i].CompareArg8 = tempArg8;
                    compareData.ProgramDataGridItemList[i].CompareComment = tempComment;
                }
            }
            else
            {
                // On later displays the rows are bound straight away, and the compare-side fields
                // set by an earlier comparison are left unchanged.
                comparedDataGrid.DataContext = compareData.ProgramDataGridItemList;
            }
        }

        /// <summary>
        /// データグリッドを配置する。
        /// </summary>
        /// <param name="resultData"></param>
        public void DataGridReDraw(CompareDataSet resultData)
        {
            // The original caption always comes from the name given to the constructor, not from
            // resultData.
            originalFileNameText.Text = fileName;

            //比較先がレコーダ、比較先がファイル、比較先が初期値（ファイルを開いていない、開いかつ比較ファイルがない）
            if (resultData.ComparedTarget.Equals(resultData.ComparedTargetDevice))
            {
                compareFileNameText.Text = LanguageXmlSettings.getValue("compareDeviceHeader");
            }
            else if (resultData.ComparedTarget.Equals(resultData.ComparedTargetFile))
            {
                compareFileNameText.Text = this.comparedFileName;
            }
            else
            {
                compareFileNameText.Text = LanguageXmlSettings.getValue("commonInitialValue");
            }
            // Binding here is what fills the grid on first display, because the constructor leaves
            // it unbound in that case.
            comparedDataGrid.DataContext = resultData.ProgramDataGridItemList;
        }

        /// <summary>
        /// データグリッドのヘッダ情報を変更する
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void comparedDataGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // A selection change that adds no items leaves the headers unchanged, and only the
            // first added item is used.
            if (e.AddedItems.Count > 0)
            {
                CompareDataSet.ProgramDataGridItem compareProgramDataGridItem = e.AddedItems[0] as CompareDataSet.ProgramDataGridItem;
                // Headers are relabelled only when the selected item is also a
                // CommandDataGridItem; otherwise this cast gives null and nothing changes.
                ProgramSettingDataSet.CommandDataGridItem item = e.AddedItems[0] as ProgramSettingDataSet.CommandDataGridItem;
                if (item != null)
                {
                    // Argument i labels column i + 2, and the last argument is skipped. For
                    // example, with 9 arguments, arguments 0 to 7 label columns 2 to 9.
                    for (int i = 0; i < item.Arguments.Count - 1; i++)
                    {
                        comparedDataGrid.Columns[i + 2].Header = item.Arguments[i].GetHeader(srcUnitIndex_);
                    }
                    // Columns 12 to 19 hold the compare-side arguments and take headers 0 to 7
                    // from the selected row; columns 10 and 11 are not changed here.
                    comparedDataGrid.Columns[12].Header = compareProgramDataGridItem.HeaderArg0;
                    comparedDataGrid.Columns[13].Header = compareProgramDataGridItem.HeaderArg1;
                    comparedDataGrid.Columns[14].Header = compareProgramDataGridItem.HeaderArg2;
                    comparedDataGrid.Columns[15].Header = compareProgramDataGridItem.HeaderArg3;
                    comparedDataGrid.Columns[16].Header = compareProgramDataGridItem.HeaderArg4;
                    comparedDataGrid.Columns[17].Header = compareProgramDataGridItem.HeaderArg5;
                    comparedDataGrid.Columns[18].Header = compareProgramDataGridItem.HeaderArg6;
                    comparedDataGrid.Columns[19].Header = compareProgramDataGridItem.HeaderArg7;
                }
            }
        }
    }
}
