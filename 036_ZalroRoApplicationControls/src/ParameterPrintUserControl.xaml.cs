/*
 * Builds the first page of the parameter print: a header with file name, save date and a title,
 * then parameter rows taken from the start of itemList. The title is formatted from language
 * resources and values in the GlobalVariableSet singleton, with separate templates for
 * MECHATROLINK-III data and for a non-empty DsMask value. As with the follow-on page, one
 * constructor adds every item and lets LayoutAdjuster.Adjust fit the grid to the page size before
 * RowCount is read, and the other adds a fixed number of rows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using ZalroRo.Application.Data;
using ZalroRo.Application.Usb;
using ZalroRo.Application.Xml;

namespace ZalroRo.Application.Controls
{
    /// <summary>
    /// ParameterPrintUserControl.xaml の相互作用ロジック
    /// </summary>
    public partial class ParameterPrintUserControl : UserControl
    {
        /// <summary>
        /// デフォルトコンストラクタ。
        /// </summary>
        public ParameterPrintUserControl()
        {
            // 初期化処理
            this.InitializeComponent();
        }

        /// <summary>
        /// Set once in a constructor; it stays 0 when the default constructor is used.
        /// </summary>
        private int rowCount_;
        /// <summary>
        /// RowCountプロパティ値の取得を行う。
        /// </summary>
        public int RowCount
        {
            get
            {
                return rowCount_;
            }
        }

        /// <summary>
        /// 印刷Userコントロールを各値で初期化するコンストラクタ
        /// </summary>
        /// <param name="printData">印刷用パラメータ</param>
        /// <param name="itemList">表示行項目</param>
        /// <param name="saveDate">保存日</param>
        /// <param name="size">印刷サイズ（ピクセル単位）</param>
        public ParameterPrintUserControl(ParameterSettingDataSet printData, IList<ParameterSettingDataSet.DataGridItem> itemList,
                                         string saveDate, Size size)
        {
            // The header is filled before rows are added, so the layout pass that follows measures
            // the complete page.
            InitializeComponent();
            //印刷データを取得
            ReflectHeader(printData, saveDate);
            // Every item is added starting from index 0.
            AddPrintData(itemList, itemList.Count);
            //指定サイズでレイアウトを行い、描画後に実際のサイズを取得
            LayoutAdjuster.Adjust(size,this,ref parameterPrintDataGrid);

            // RowCount is read after Adjust, so it reflects the grid as the layout pass left it.
            this.rowCount_ = parameterPrintDataGrid.Items.Count;
        }

        /// <summary>
        /// 印刷Userコントロールを各値で初期化するコンストラクタ
        /// </summary>
        /// <param name="printData">印刷用パラメータ</param>
        /// <param name="itemList">表示行項目</param>
        /// <param name="saveDate">保存日</param>
        /// <param name="rowCount">行数</param>
        public ParameterPrintUserControl(ParameterSettingDataSet printData, IList<ParameterSettingDataSet.DataGridItem> itemList,
                                         string saveDate, int rowCount)
        {
            // ユーザコントロールの初期化
            InitializeComponent();

            // 印刷データを取得
            ReflectHeader(printData, saveDate);
            AddPrintData(itemList, rowCount);
            // Reports the requested count; itemList must hold at least rowCount items.
            this.rowCount_ = rowCount;
        }

        /// <summary>
        /// ヘッダー部分のセット
        /// </summary>
        /// <param name="paramData">パラメータデータ</param>
        /// <param name="saveDate">保存日（"年月日時分秒"）</param>
        private void ReflectHeader(ParameterSettingDataSet paramData, string saveDate)
        {
            header.labelFileName.Text = paramData.FileName;
            // The save date is shown as passed in; this method does not format it.
            header.labelSaveDate.Content = saveDate;

            // Part number, mask name and DsMask are all read from the GlobalVariableSet singleton.
            GlobalVariableSet gvs = GlobalVariableSet.Instance;

            // PartNumberの取得
            string partNumber = (string)gvs.GetValue(GlobalVariableSet.GlobalKeys.PartNumber);

            // MaskCaptionの取得
            string mask = (string)gvs.GetValue(GlobalVariableSet.GlobalKeys.MaskName);

            // ドッキング確認画面からのDL種別の取得
            string dlType = gvs.GetValue(GlobalVariableSet.GlobalKeys.DsMask) as string;


            // The MECHATROLINK-III flag is tested first and its title uses no format arguments;
            // otherwise an empty DsMask selects the two-argument template and any other value the
            // three-argument one.
            if (paramData.IsMechatroLink3)
            {
                // ML3専用のヘッダータイトル
                header.printName.Text = LanguageXmlSettings.getValue("printMechatroLink3ParameterHeader");
            }
            else if (dlType.Length == 0)
            {
                // パラメータ一覧ヘッダータイトル
                header.printName.Text = string.Format(LanguageXmlSettings.getValue("printParameterHeader"), mask, partNumber);
            }
            else
            {
                // パラメータ一覧ヘッダータイトル
                header.printName.Text = string.Format(LanguageXmlSettings.getValue("printParameterHeaderSpecial"), mask, partNumber, dlType);
            }
        }

        /// <summary>
        /// データグリッドへの行追加
        /// </summary>
        /// <param name="itemList">表示行項目</param>
        /// <param name="rowCount">表示する行数</param>
        private void AddPrintData(IList<ParameterSettingDataSet.DataGridItem> itemList, int rowCount)
        {
            // Rows come from the start of the list, so they are indices 0 to rowCount - 1.
            for (int i = 0; i < rowCount; i++)
            {
                PrintParameterViewItem item = new PrintParameterViewItem(itemList[i]);

                this.parameterPrintDataGrid.Items.Add(item);
            }
        }
    }
}
