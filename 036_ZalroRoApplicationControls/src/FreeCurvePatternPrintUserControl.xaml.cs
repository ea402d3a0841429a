/*
 * Builds a printable page of absolute position correction data: a graph panel, a table of
 * correction settings and one row of serial number, creation date and version. The data
 * constructor hosts the given graph, or a print copy of it, in freeCurveGrid. It then adds a
 * settings row for each field that the data set reports as visible for the "STANDARD" operation
 * type. FileName and SaveDate push their values straight into the header labels. ClearChildren
 * releases the graph's drawing data and empties the grid. The two nested classes are the row
 * objects bound by the two DataGrids.
 */
using System;
using System.Windows;
using ZalroRo.Common.Data;
using System.Windows.Controls;
using ZalroRo.Common.Graph;
using ZalroRo.Application.Data;
using ZalroRo.Application.Xml;

namespace ZalroRo.Application.Controls
{
    /// <summary>
    /// 印刷用コントロール
    /// </summary>
    public partial class FreeCurvePatternPrintUserControl : UserControl
    {
        /// <summary>
        /// Backing field only; the header label is updated by the setter, not by writes to this
        /// field.
        /// </summary>
        private string fileName;
        /// <summary>
        /// ファイル名
        /// </summary>
        public string FileName
        {
            get { return fileName; }
            set
            {
                this.fileName = value;
                // The header shows only values assigned through this setter, and each assignment
                // replaces the last.
                this.header.labelFileName.Text = value;
            }
        }

        private string saveDate;
        /// <summary>
        /// ファイル保存日
        /// </summary>
        public string SaveDate
        {
            get { return saveDate; }
            set
            {
                this.saveDate = value;
                // The save date goes to a Label's Content, while the file name goes to a Text
                // property.
                this.header.labelSaveDate.Content = value;
            }
        }

        /// <summary>
        /// Initializes a new instance of the
        /// <see cref="FreeCurvePatternPrintUserControl"/> class.
        /// </summary>
        public FreeCurvePatternPrintUserControl()
        {
            // Builds the XAML layout only. No graph panel and no table rows are added.
            InitializeComponent();
        }

        /// <summary>グラフパネルの描画データをクリア</summary>
        public void ClearChildren()
        {
            ((GraphPanel)this.freeCurveGrid.Children[0]).ClearWpfDrawData();
            // The line above casts the grid's first child to GraphPanel, so this expects a grid
            // filled by the data constructor. Drawing data is cleared before the panel is
            // detached, while it is still reachable through the grid.
            this.freeCurveGrid.Children.Clear();
        }

        /// <summary>
        /// 絶対位置補正印刷用コントロールを構築する
        /// </summary>
        /// <param name="printData">The print data.</param>
        /// <param name="graph">The graph.</param>
        public FreeCurvePatternPrintUserControl(DataSet printData, GraphPanel graph)
        {
            InitializeComponent();

            // Title text is looked up by key from the language settings, so it follows the
            // selected display language.
            this.header.printName.Text =
                LanguageXmlSettings.getValue("printAbsolutePositionCorrectDataHeader");

            // 表示中のグラフパネルを使用していない場合
            if (graph.Parent == null)
            {
                // A panel with no parent can be hosted directly.
                this.freeCurveGrid.Children.Add(graph);
            }
            else // 表示中のグラフパネルの場合
            {
                // A WPF element can have only one logical parent, so a panel already shown
                // elsewhere is copied with CopyForPrint instead of being moved away from its
                // screen.
                this.freeCurveGrid.Children.Add(graph.CopyForPrint());
            }

            // If printData is not a SetFreeCurvePatternDataSet, the page keeps the graph but both
            // tables stay empty.
            SetFreeCurvePatternDataSet dataSet = printData as SetFreeCurvePatternDataSet;
            if (dataSet != null)
            {
                // Every visibility check below uses this same operation type. Rows are added in
                // this fixed order, and a field that is not visible leaves no gap.
                string operationType = "STANDARD";
                if (dataSet.GetAbsCharControlVisibility(operationType, dataSet.SettingResolutionVisibility) == Visibility.Visible)
                {
                    DataGridItem item = new DataGridItem();
                    item.FreeCurveItem = dataSet.SettingResolutionText;// 補正データ設定 ： 分解能
                    item.FreeCurveSettingValue = dataSet.CycleResolution.ToString();
                    item.FreeCurveUnit = "";// 単位
                    freeCurvePrintDataGrid.Items.Add(item);
                }

                if (dataSet.GetAbsCharControlVisibility(operationType, dataSet.EncoderResolutionVisibility) == Visibility.Visible)
                {
                    DataGridItem item = new DataGridItem();
                    item.FreeCurveItem = dataSet.EncoderResolutionText; // 補正データ設定 ： 絶対エンコーダ分解能
                    // The precision value is turned into a custom numeric format by replacing each
                    // '1' with '0'. For example, a precision of 0.001 gives "0.001", then "0.000",
                    // so the value prints with three decimals. A precision of 1 gives "0", an
                    // integer.
                    item.FreeCurveSettingValue = dataSet.EncoderResolution.ToString(dataSet.EncoderResolutionPrecision.ToString("0.###############").Replace('1', '0'));
                    // Unlike the resolution row, this unit is wrapped in brackets.
                    item.FreeCurveUnit = "[" + dataSet.EncoderResolutionUnit + "]";// 単位
                    freeCurvePrintDataGrid.Items.Add(item);
                }

                if (dataSet.GetAbsCharControlVisibility(operationType, dataSet.MarkerStandardStrokeVisibility) == Visibility.Visible)
                {
                    DataGridItem item = new DataGridItem();
                    item.FreeCurveItem = dataSet.MarkerStandardStrokeText;//補正データ設定 ： 標準ストローク
                    item.FreeCurveSettingValue = dataSet.MarkerStandardStroke.ToString();
                    item.FreeCurveUnit = "[" + dataSet.MarkerStandardStrokeUnit + "]";// 単位
                    freeCurvePrintDataGrid.Items.Add(item);
                }

                if (dataSet.GetAbsCharControlVisibility(operationType, dataSet.CorrectRangeVisibility) == Visibility.Visible)
                {
                    DataGridItem item = new DataGridItem();
                    item.FreeCurveItem = dataSet.CorrectRangeText;//補正データ設定 ： 基準位置補正最大誤差
                    // This uses the same precision-to-format conversion as the encoder resolution.
                    // The unit is taken from MasterSettingUnit as is, without brackets.
                    item.FreeCurveSettingValue = dataSet.CorrectRange.ToString(dataSet.CorrectRangePrecision.ToString("0.###############").Replace('1', '0'));
                    item.FreeCurveUnit = dataSet.MasterSettingUnit;
                    freeCurvePrintDataGrid.Items.Add(item);
                }

                if (dataSet.GetAbsCharControlVisibility(operationType, dataSet.StartingOffsetVisibility) == Visibility.Visible)
                {
                    DataGridItem item = new DataGridItem();
                    item.FreeCurveItem = dataSet.StartingOffsetText;//補正データ設定 ： 開始オフセット
                    item.FreeCurveSettingValue = dataSet.StartingOffset.ToString();
                    item.FreeCurveUnit = "[" + dataSet.StartingOffsetUnit + "]";// 単位
                    freeCurvePrintDataGrid.Items.Add(item);
                }

                if (dataSet.GetAbsCharControlVisibility(operationType, dataSet.MinPositionVisibility) == Visibility.Visible)
                {
                    DataGridItem item = new DataGridItem();
                    // Unlike the rows above, the two displacement rows take their labels from the
                    // language settings rather than from the data set. Their unit is PositionUnit
                    // without brackets.
                    item.FreeCurveItem = LanguageXmlSettings.getValue("printDisplacementMaxMinus"); // 補正データ設定 ：移動量最大(-)
                    item.FreeCurveSettingValue = dataSet.MinPosition.ToString();
                    item.FreeCurveUnit = dataSet.PositionUnit;// 単位
                    freeCurvePrintDataGrid.Items.Add(item);
                }

                if (dataSet.GetAbsCharControlVisibility(operationType, dataSet.MaxPositionVisibility) == Visibility.Visible)
                {
                    DataGridItem item = new DataGridItem();
                    item.FreeCurveItem = LanguageXmlSettings.getValue("printDisplacementMaxPlus");// 補正データ設定 ：移動量最大(+)
                    item.FreeCurveSettingValue = dataSet.MaxPosition.ToString();
                    item.FreeCurveUnit = dataSet.PositionUnit;// 単位
                    freeCurvePrintDataGrid.Items.Add(item);
                }

                // This row is added once, whenever the data set is present, regardless of any
                // visibility setting.
                CorrectionDataItem userParameterItem = new CorrectionDataItem();
                userParameterItem.SerialNumber = dataSet.SerialNumber;//シリアルNo
                userParameterItem.CreateDate = dataSet.CreateDate;//作成年月日
                userParameterItem.Version = dataSet.Version;//バージョン
                this.userParameterDataGrid.Items.Add(userParameterItem);

            }
        }

        /// <summary>
        /// FreeCurvePatternPrintUserControl画面印刷結果DataGridItemクラス
        /// </summary>
        public class DataGridItem
        {
            /// <summary>
            /// Gets or sets the item.
            /// </summary>
            /// <value>The item.</value>
            public string FreeCurveItem
            {
                // Displayed label of a settings row.
                get;
                set;
            }

            /// <summary>
            /// Gets or sets the setting value.
            /// </summary>
            /// <value>The setting value.</value>
            public string FreeCurveSettingValue
            {
                // Value already formatted as text, so the grid applies no further number
                // formatting.
                get;
                set;
            }

            /// <summary>
            /// Gets or sets the unit.
            /// </summary>
            /// <value>The unit.</value>
            public string FreeCurveUnit
            {
                // Unit text, either bracketed or empty, as built by the constructor.
                get;
                set;
            }
        }

        /// <summary>
        /// FreeCurvePatternPrintUserControl画面印刷結果ユーザーパラメーターDataGridItemクラス
        /// </summary>
        public class CorrectionDataItem
        {
            /// <summary>
            /// Gets or sets the SerialNO.
            /// </summary>
            /// <value>The SerialNO.</value>
            public string SerialNumber
            {
                // These values are copied as strings from the data set without formatting.
                get;
                set;
            }

            /// <summary>
            /// Gets or sets the CreateDate.
            /// </summary>
            /// <value>The CreateDate.</value>
            public string CreateDate
            {
                get;
                set;
            }

            /// <summary>
            /// Gets or sets the Version.
            /// </summary>
            /// <value>The Version.</value>
            public string Version
            {
                get;
                set;
            }

        }
    }
}
