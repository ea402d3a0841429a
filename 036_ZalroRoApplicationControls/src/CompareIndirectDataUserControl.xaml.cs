/*
 * Displays indirect data items in a comparison grid and can switch between showing only the
 * original values and showing them beside a compared column. The three-argument constructor either
 * seeds every item's OriginalValue and CompareValue from its Value and InitValue or binds the grid
 * to the item list at once. DataGridReDraw later sets the column headers from the stored file
 * name, ComparedFileName and a target kind, shows the compared column and rebinds the grid.
 * SetCommentVisibility toggles the comment column on its own.
 */
using System.Collections.Generic;
using System.Windows.Controls;

using ZalroRo.Application.Data;
using ZalroRo.Application.Xml;

namespace ZalroRo.Application.Controls
{
    /// <summary>
    /// CompareIndirectDataUserControl.xaml の相互作用ロジック
    /// </summary>
    public partial class CompareIndirectDataUserControl : UserControl
    {
        /// <summary>
        /// 比較対象ファイル名
        /// </summary>
        private string comparedFileName = "";
        /// <summary>
        /// Data set passed to the constructor; its IndirectDataGridItemList supplies and receives
        /// the per-item values.
        /// </summary>
        private ZalroRo.Application.Data.CompareDataSet comapreData;
        /// <summary>
        /// Original file name given to the constructor, used as the original column header in
        /// DataGridReDraw.
        /// </summary>
        private string fileName;

        /// <summary>
        /// Compared file name used as that column's header when DataGridReDraw gets the file
        /// target; it starts as an empty string.
        /// </summary>
        public string ComparedFileName
        {
            get { return comparedFileName; }
            set { comparedFileName = value; }
        }

        /// <summary>
        /// 比較対象の種類:初期値
        /// </summary>
        private const string INITVALUE_DATA = "initValue";

        /// <summary>
        /// 比較対象の種類:デバイス
        /// </summary>
        private const string DEVICE_DATA = "device";

        /// <summary>
        /// 比較対象の種類:ファイル
        /// </summary>
        private const string FILE_DATA = "file";

        /// <summary>
        /// These three properties expose the target kinds that DataGridReDraw compares its
        /// comparedTarget argument against.
        /// </summary>
        public string ComparedTargetInit
        {
            get { return INITVALUE_DATA; }
        }

        public string ComparedTargetDevice
        {
            get { return DEVICE_DATA; }
        }

        public string ComparedTargetFile
        {
            get { return FILE_DATA; }
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public CompareIndirectDataUserControl()
        {
            InitializeComponent();


        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public CompareIndirectDataUserControl( CompareDataSet data, string name, bool isFirst )
        {
            InitializeComponent();
            comapreData = data;
            fileName = name;
            // The compared column starts hidden and is shown only once DataGridReDraw runs.
            this.comparedFileDataGridTextColumn.Visibility = System.Windows.Visibility.Hidden;

            // On the first call each item's OriginalValue takes its Value and CompareValue takes
            // its InitValue, so the initial comparison is against init values; the grid is not
            // bound in this branch.
            if (isFirst)
            {
                for(int i=0;i< comapreData.IndirectDataGridItemList.Count;i++)
                {
                    string val = comapreData.IndirectDataGridItemList[i].Value;
                    comapreData.IndirectDataGridItemList[i].OriginalValue = val;
                    string comparedVal = comapreData.IndirectDataGridItemList[i].InitValue;
                    comapreData.IndirectDataGridItemList[i].CompareValue = comparedVal;
                }
            }
            else
            {
                // Later calls skip the seeding and bind the grid straight to the data set's item
                // list.
                comparedDataGrid.DataContext = comapreData.IndirectDataGridItemList;
            }
        }

        /// <summary>
        /// データグリッドの再描画
        /// </summary>
        /// <param name="dataGridItemList"></param>
        /// <param name="comparedTarget"></param>
        public void DataGridReDraw( List<ZalroRo.Application.Data.CompareDataSet.IndirectDataGridItem> dataGridItemList, string comparedTarget )
        {
            string orignalEditFileName = fileName;
            string comparedEditFileName = comparedFileName;

            // Each underscore in a name is doubled before it becomes a header, so "a_b.hex" is
            // shown as the text "a__b.hex".
            if (fileName.IndexOf("_") >= 0) orignalEditFileName = fileName.Replace("_", "__");
            if (comparedFileName.IndexOf("_") >= 0) comparedEditFileName = comparedFileName.Replace("_", "__");
             
            this.originalFileDataGridTextColumn.Header = orignalEditFileName;
            // The compared column becomes visible whatever the target; with "initValue" or any
            // other unmatched kind its header is left as it was.
            this.comparedFileDataGridTextColumn.Visibility = System.Windows.Visibility.Visible;
            if (comparedTarget.Equals(DEVICE_DATA))
            {
                this.comparedFileDataGridTextColumn.Header = ZalroRo.Application.Xml.LanguageXmlSettings.getValue("compareDeviceHeader");
            }
            else if (comparedTarget.Equals(FILE_DATA))
            {
                this.comparedFileDataGridTextColumn.Header = comparedEditFileName;
            }
            // The grid is bound to the list passed in, not to the data set stored by the
            // constructor.
            comparedDataGrid.DataContext = dataGridItemList;

        }

        /// <summary>
        /// Visible shows the comment column; otherwise Collapsed removes it from layout so it takes
        /// no width.
        /// </summary>
        public void SetCommentVisibility( bool IsVisible )
        {
            if ( IsVisible )
            {
                this.commentTextcolumn.Visibility = System.Windows.Visibility.Visible;
            }
            else
            {
                this.commentTextcolumn.Visibility = System.Windows.Visibility.Collapsed;
            }
        }
    }
}
