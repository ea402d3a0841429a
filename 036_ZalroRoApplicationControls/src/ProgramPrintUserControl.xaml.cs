/*
 * The first page of the program printout: a header filled from the program data and global device
 * settings, over an inner table that holds programPrintDataGrid. Both constructors call
 * ReflectHeader before adding rows. The Size constructor loads the whole list, has
 * LayoutAdjuster.Adjust trim rows until this control, header included, fits the size, and keeps
 * the remaining count as RowCount. The rowCount constructor loads exactly that many rows without
 * fitting.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using ZalroRo.Application.Data;

namespace ZalroRo.Application.Controls
{
    /// <summary>
    /// ProgramPrintUserControl.xaml の相互作用ロジック
    /// </summary>
    public partial class ProgramPrintUserControl : UserControl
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
        public ProgramPrintUserControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="printData">プログラムデータのデータセット</param>
        /// <param name="itemList">プログラムの行のデータリスト</param>
        /// <param name="saveDate">保存日付</param>
        /// <param name="size">入れ物のサイズ</param>
        public ProgramPrintUserControl(ProgramSettingDataSet printData,
            IList<ProgramSettingDataSet.CommandDataGridItem> itemList, string saveDate, Size size)
        {
            InitializeComponent();

            this.ReflectHeader(printData, saveDate);
            // Every item is loaded first, so fitting only removes rows; the header's height is
            // part of what is measured, because this whole control is passed in.
            this.table.AddPrintData(itemList, itemList.Count);

            // 行数が固定の入れ物にいれても、入れ物のサイズを超過していた場合、
            // この関数の中で、入れ物に収まるまで行数を減らして、
            // 入れ物に入れるコントローラに反映させる。
            DataGrid dataGrid = this.table.programPrintDataGrid;
            LayoutAdjuster.Adjust(size, this,
                ref dataGrid);
            this.rowCount_ = dataGrid.Items.Count;
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="printData">プログラムデータのデータセット</param>
        /// <param name="itemList">プログラムの行のデータリスト</param>
        /// <param name="saveDate">保存日付</param>
        /// <param name="rowCount">プログラムの行数</param>
        public ProgramPrintUserControl(ProgramSettingDataSet printData,
            IList<ProgramSettingDataSet.CommandDataGridItem> itemList, string saveDate, int rowCount)
        {
            InitializeComponent();

            // The header is filled before the rows, the same as in the Size constructor.
            this.ReflectHeader(printData, saveDate);
            this.table.AddPrintData(itemList, rowCount);
            this.rowCount_ = rowCount;
        }

        /// <summary>
        /// 印刷ヘッダーの項目をセットする
        /// </summary>
        /// <param name="programData">プログラムデータのデータセット</param>
        /// <param name="saveDate">保存日付</param>
        private void ReflectHeader(ProgramSettingDataSet programData, string saveDate)
        {
            // The file name comes from the data set's Title; the save date is shown exactly as the
            // caller formatted it.
            this.header.labelFileName.Text = programData.Title;
            this.header.labelSaveDate.Content = saveDate;

            // 印刷ヘッダに写す表示文字列
            GlobalVariableSet gValues = GlobalVariableSet.Instance;
            // Device name and version are read from the global settings singleton and cast
            // directly to string.
            string deviceName = (string)gValues.GetValue(GlobalVariableSet.GlobalKeys.DeviceName);
            string deviceVersion = (string)gValues.GetValue(GlobalVariableSet.GlobalKeys.DeviceVersion);
            string programFileName = gValues.GetValue(GlobalVariableSet.GlobalKeys.ProgramFileName) as string;

            // An empty program file name selects the template that takes two arguments; otherwise
            // the file name is passed as a third argument, {2}, after version {0} and device name
            // {1}.
            if (programFileName.Length == 0)
            {
                this.header.printName.Text = string.Format(
                    Xml.LanguageXmlSettings.getValue("printProgramHeader"), deviceVersion, deviceName);

            }
            else
            {
                this.header.printName.Text = string.Format(
                    Xml.LanguageXmlSettings.getValue("printProgramHeaderSpecial"), deviceVersion, deviceName, programFileName);
            }
        }
        #endregion // コンストラクタ
    }
}
