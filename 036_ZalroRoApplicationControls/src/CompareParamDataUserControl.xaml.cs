/*
 * Shows a comparison grid of parameter rows that is either bound at construction or rebuilt later
 * through DataGridRedraw with new rows and column headers. Depending on which side it serves, the
 * two-argument constructor either fills each row's displayed original value or binds the rows to
 * the grid.
 */
using ZalroRo.Application.Data;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace ZalroRo.Application.Controls
{
    /// <summary>
    /// CompareParamDataUserControl.xaml の相互作用ロジック
    /// </summary>
    public partial class CompareParamDataUserControl : UserControl
    {
        #region フィールド
        /// <summary>
        /// Set only by the two-argument constructor; DataGridRedraw does not read or change it.
        /// </summary>
        private CompareDataSet paramData;

        private const string INITVALUE_DATA = "initValue";
        private const string DEVICE_DATA    = "device";
        private const string FILE_DATA = "file";
        public const string ROM_AND_RAM_DATA = "romAndRam";

        /// <summary>
        /// These read-only accessors return the fixed comparison-target keys, while
        /// ROM_AND_RAM_DATA is exposed directly as a public constant.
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
        #endregion

        #region コンストラクタ
        public CompareParamDataUserControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// SR検査画面比較用
        /// </summary>
        /// <param name="data">データソース</param>
        /// <param name="isFirst">isFirst=True:左側(修正前,比較元)データ比較用、False:右側(修正後,比較先)データ比較用</param>
        public CompareParamDataUserControl(CompareDataSet data,bool isFirst)
        {
            InitializeComponent();
            paramData = data;

            // For the source side no DataContext is set here; instead each row's OrgValue is
            // turned into text and stored in OriginalValue, so 1 becomes "1".
            if (isFirst)
            {
                for (int i = 0; i < paramData.ParamDataGridItemList.Count; i++)
                {
                    string orgValue = paramData.ParamDataGridItemList[i].OrgValue.ToString();
                    //DataGridの値（１か０）を表示
                    //文字列
                    paramData.ParamDataGridItemList[i].OriginalValue = orgValue;
                }
            }
            else
            {
                this.comparedDataGrid.DataContext = paramData.ParamDataGridItemList;
            }
        }
        #endregion
        /// <summary>
        ///ComparedUserControlの横軸ヘッダクリック時、データグリッド再描画
        /// </summary>
        /// <param name="dataGridItemList"></param>
        /// <param name="srcHeader"></param>
        /// <param name="trgHeader"></param>
        public void DataGridRedraw(List<CompareDataSet.ParameterDataGridItem> dataGridItemList
                                                , string srcHeader, string trgHeader)
        {
            string srcHeaderCopy = srcHeader;
            string trgHeaderCopy = trgHeader;
            // A single underscore in a WPF header can be taken as an access-key marker and hidden,
            // so each one is doubled to show a literal underscore; for example, "A_B" becomes
            // "A__B" and displays as "A_B". Null headers throw at IndexOf.
            if (srcHeader.IndexOf("_") >= 0)
            {
                srcHeaderCopy = srcHeader.Replace("_", "__");
            }

            if (trgHeader.IndexOf("_") >= 0)
            {
                trgHeaderCopy = trgHeader.Replace("_", "__");
            }


            this.originalFileDataGridTextColumn.Header = srcHeaderCopy;
            this.comparedFileDataGridTextColumn.Header = trgHeaderCopy;
            this.comparedDataGrid.DataContext = dataGridItemList;
        }
    }
}
