/*
 * Builds a printable page for an oscilloscope capture from an OscilloscopeDataSet and a
 * GraphPanel. The header title is formatted from language resources and values in the
 * GlobalVariableSet singleton. The channel legend entries are bound to the channel settings, and
 * the graph is hosted in oscilloGrid. Four grids are then filled: a cursor table with a time row
 * and four channel rows, a two-row condition table, a one-row load-factor table, and a
 * display-settings table in which SetChannels decides per channel whether a scale or an offset is
 * shown. The code assumes four channels throughout, and DataGridItem serves as the row type for
 * three of the grids.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using ZalroRo.Application.Data;
using ZalroRo.Common.Data;
using ZalroRo.Common.Graph;
using ZalroRo.Application.Xml;

namespace ZalroRo.Application.Controls
{
    /// <summary>
    /// OscilloPrintUserControl の動作ロジック
    /// </summary>
    public partial class OscilloscopePrinterUserControl : UserControl
    {
        //chSetting.DevSelect.Data_Type値がOFFSET_DATA_TYPESに含まれていればDisplayOffSet、そうでなければDisplayScaleが設定される
        private static readonly List<int> OFFSET_DATA_TYPES = new List<int> { 2, 9 };

        /// <summary>
        /// Backs FileName; the setter also copies the value into the header's file name label.
        /// </summary>
        private string fileName;
        /// <summary>
        /// Fileプロパティ値の取得および設定を行います。
        /// </summary>
        public string FileName
        {
            get { return fileName; }
            set
            {
                fileName = value;
                this.header.labelFileName.Text = value;
            }
        }

        /// <summary>
        /// Backs SaveDate; the string is shown in the header exactly as given.
        /// </summary>
        private string saveDate;
        /// <summary>
        /// SaveDateプロパティ値の取得および設定を行います。
        /// </summary>
        public string SaveDate
        {
            get { return saveDate; }
            set
            {
                saveDate = value;
                this.header.labelSaveDate.Content = value;
            }
        }

        /// <summary>
        /// デフォルトコンストラクタ。
        /// </summary>
        public OscilloscopePrinterUserControl()
        {
            // 初期化処理
            InitializeComponent();
        }

        /// <summary>
        /// 各項目を表示する値で初期化するコンストラクタ
        /// </summary>
        /// <param name="printData">印刷データモデル</param>
        /// <param name="graph">印刷対象のオシロスコープ画面GraphPanelのインスタンス</param>
        public OscilloscopePrinterUserControl(DataSet printData, GraphPanel graph)
        {
            // 初期化処理
            InitializeComponent();

            // 型の取得
            GlobalVariableSet gvs = GlobalVariableSet.Instance;

            // All three values are read from the GlobalVariableSet singleton.
            string partNumber = (string)gvs.GetValue(GlobalVariableSet.GlobalKeys.PartNumber);
            string mask = (string)gvs.GetValue(GlobalVariableSet.GlobalKeys.MaskName);
            string dlType = gvs.GetValue(GlobalVariableSet.GlobalKeys.DsMask) as string;
            
            // DLTypeを指定するかどうか
            if (dlType.Length == 0)
            {
                // Mask and partNumber are the first two format arguments; the "Special" template
                // below takes dlType as a third argument.
                header.printName.Text = string.Format(LanguageXmlSettings.getValue("printOscilloscopeHeader"), mask, partNumber);
            }
            else
            {
                header.printName.Text = string.Format(LanguageXmlSettings.getValue("printOscilloscopeHeaderSpecial"), mask, partNumber, dlType);
            }
            
            OscilloscopeDataSet oscilloData = printData as OscilloscopeDataSet;
            // The channel list is read before the null test below, so printData must be an
            // OscilloscopeDataSet here.
            List<OscilloscopeDataSet.ChSetting> chSettingList = oscilloData.ChSettingList;

            // Legend children are matched to channel settings by position, so legendGrid must have
            // at least as many children as chSettingList has entries.
            for (int i = 0; i < chSettingList.Count; i++)
            {
                ((Control)legendGrid.Children[i]).DataContext = chSettingList[i];
            }

            // The panel becomes a child of oscilloGrid; WPF lets an element have only one parent,
            // so it must not already belong to another container.
            this.oscilloGrid.Children.Add(graph);
            
            if (oscilloData != null)
            {                
                // データグリッド1行分のデータ
                DataGridItem[] cursorItems = new DataGridItem[5];
                // Row 0 is time and rows 1 to 4 are CH1 to CH4, matching the five entries the
                // cursor arrays are indexed with.
                for (int i = 0; i < cursorItems.Length; i++)
                {
                    cursorItems[i] = new DataGridItem();
                }

                // カーソルA/B/Aカーソル
                cursorItems[0].CursorItem = LanguageXmlSettings.getValue("commonTime");
                // CursorA, CursorB and CursorDifference are indexed with time at 0 and channels at
                // 1 to 4, while the AtoB arrays and chSettingList start with CH1 at 0, so row n
                // reads index n-1 from them.
                cursorItems[0].CursorA = oscilloData.CursorData.CursorA()[0];
                cursorItems[0].CursorB = oscilloData.CursorData.CursorB()[0];
                cursorItems[0].CursorDifference = oscilloData.CursorData.CursorDifference()[0];
                // The time row has no A-to-B minimum or maximum, so a dash is shown instead.
                cursorItems[0].AtoBMin = "-";
                cursorItems[0].AtoBMax = "-";
                cursorItems[0].CursorUnit = LanguageXmlSettings.getValue("settings.common_unit_sec");

                cursorItems[1].CursorItem = LanguageXmlSettings.getValue("commonCH1");
                cursorItems[1].CursorA = oscilloData.CursorData.CursorA()[1];
                cursorItems[1].CursorB = oscilloData.CursorData.CursorB()[1];
                cursorItems[1].CursorDifference = oscilloData.CursorData.CursorDifference()[1];
                cursorItems[1].AtoBMin = oscilloData.CursorAtoBMinArray[0];
                cursorItems[1].AtoBMax = oscilloData.CursorAtoBMaxArray[0];
                cursorItems[1].CursorUnit = chSettingList[0].UnitString;

                cursorItems[2].CursorItem = LanguageXmlSettings.getValue("commonCH2");
                cursorItems[2].CursorA = oscilloData.CursorData.CursorA()[2];
                cursorItems[2].CursorB = oscilloData.CursorData.CursorB()[2];
                cursorItems[2].CursorDifference = oscilloData.CursorData.CursorDifference()[2];
                cursorItems[2].AtoBMin = oscilloData.CursorAtoBMinArray[1];
                cursorItems[2].AtoBMax = oscilloData.CursorAtoBMaxArray[1];
                cursorItems[2].CursorUnit = chSettingList[1].UnitString;

                cursorItems[3].CursorItem = LanguageXmlSettings.getValue("commonCH3");
                cursorItems[3].CursorA = oscilloData.CursorData.CursorA()[3];
                cursorItems[3].CursorB = oscilloData.CursorData.CursorB()[3];
                cursorItems[3].CursorDifference = oscilloData.CursorData.CursorDifference()[3];
                cursorItems[3].AtoBMin = oscilloData.CursorAtoBMinArray[2];
                cursorItems[3].AtoBMax = oscilloData.CursorAtoBMaxArray[2];
                cursorItems[3].CursorUnit = chSettingList[2].UnitString;

                cursorItems[4].CursorItem = LanguageXmlSettings.getValue("commonCH4");
                cursorItems[4].CursorA = oscilloData.CursorData.CursorA()[4];
                cursorItems[4].CursorB = oscilloData.CursorData.CursorB()[4];
                cursorItems[4].CursorDifference = oscilloData.CursorData.CursorDifference()[4];
                cursorItems[4].AtoBMin = oscilloData.CursorAtoBMinArray[3];
                cursorItems[4].AtoBMax = oscilloData.CursorAtoBMaxArray[3];
                cursorItems[4].CursorUnit = chSettingList[3].UnitString;

                // Rows are added in array order, so the printed order is time, CH1, CH2, CH3, CH4.
                for (int i = 0; i < cursorItems.Length; i++)
                {
                    cursorDataGrid.Items.Add(cursorItems[i]);
                }
                
                // データグリッド1行分のデータ
                DataGridItem dataResolution = new DataGridItem();
                // Resolution is labelled in milliseconds and measurement time in seconds; both
                // values are shown as stored in the data set.
                dataResolution.ConditionItem = LanguageXmlSettings.getValue("printDataResolution");
                dataResolution.ConditionSettingValue = oscilloData.MeasuredDataResolve;
                dataResolution.ConditionUnit = LanguageXmlSettings.getValue("commonMilliSecond");

                DataGridItem measureTime = new DataGridItem();
                measureTime.ConditionItem = LanguageXmlSettings.getValue("printMeasureTime");
                measureTime.ConditionSettingValue = oscilloData.MeasuredTimeMeasurement;
                measureTime.ConditionUnit = LanguageXmlSettings.getValue("settings.common_unit_sec");

                conditionDataGrid.Items.Add(dataResolution);
                conditionDataGrid.Items.Add(measureTime);

                // The load-factor table has one row, and its unit comes from the data rather than
                // from language resources.
                LoadFactorItem loadFactorItem = new LoadFactorItem();
                loadFactorItem.ItemName = LanguageXmlSettings.getValue("printLoadFactorItemValue");
                loadFactorItem.LoadFactorValue = oscilloData.LoadFactorValue;
                loadFactorItem.Unit = oscilloData.LoadFactorUnit;
                loadFactorDataGrid.Items.Add(loadFactorItem);

                // データグリッド1行分のデータ
                DataGridItem[] displayItems = new DataGridItem[5];
                for (int i = 0; i < displayItems.Length; i++)
                {
                    displayItems[i] = new DataGridItem();
                }

                // 時間レンジのみ設定
                displayItems[0].DisplayItem = LanguageXmlSettings.getValue("commonTime");
                // The time row shows only the time span as its scale; its maximum and offset are
                // blank.
                displayItems[0].DisplayMax = "";
                displayItems[0].DisplayScale = oscilloData.TimeSpan.ToString();
                displayItems[0].DisplayOffSet = "";

                // チャンネルの情報を設定
                SetChannels(oscilloData, displayItems);

                // Display rows use the same order as the cursor table: time first, then the four
                // channels.
                for (int i = 0; i < displayItems.Length; i++)
                {
                    displaySettingDataGrid.Items.Add(displayItems[i]);
                }
            }
        }

        /// <summary>
        /// Fills display rows 1 to 4 from ChSettingList entries 0 to 3, so the list must hold at
        /// least four settings and displayItems at least five rows. A channel whose Data_Type is 2
        /// or 9 shows only its offset caption; any other type shows its scale caption and maximum.
        /// For example, i = 2 fills row 3 with the label from key "commonCH3".
        /// </summary>
        private void SetChannels(OscilloscopeDataSet oscilloData, DataGridItem[] displayItems)
        {
            // チャンネル用の情報を設定
            for (int i = 0; i < 4; i++)
            {
                OscilloscopeDataSet.ChSetting chSetting = oscilloData.ChSettingList[i];

                // インデックスは時間を含めて設定するため+1
                int carIndex = i + 1;

                DataGridItem displayItem = displayItems[carIndex];
                displayItem.DisplayItem = LanguageXmlSettings.getValue("commonCH" + carIndex.ToString());

                int type = chSetting.DevSelect.Data_Type;                
                if (OFFSET_DATA_TYPES.Contains(type))
                {
                    // オフセット値だけ出力
                    displayItem.DisplayScale = string.Empty;
                    displayItem.DisplayOffSet = chSetting.Offset.Caption;
                    displayItem.DisplayMax = string.Empty;
                }
                else
                {
                    // スケール値だけ出力
                    displayItem.DisplayScale = chSetting.Scale.Caption;
                    displayItem.DisplayOffSet = string.Empty;
                    // The maximum is printed only together with the scale, never in the offset
                    // case.
                    displayItem.DisplayMax = chSetting.ChMaxValue;
                }
            }
        }

        /// <summary>
        /// カーソルテーブル用モデルクラスの定義
        /// </summary>
        public class DataGridItem
        {
        	public DataGridItem()
        	{
        	}

            /// <summary>
            /// Cursor table columns, left null in rows of the other two grids.
            /// </summary>
            public string CursorItem { get; set; }
            public string CursorA { get; set; }
            public string CursorB { get; set; }
            public string CursorDifference { get; set; }
            public string AtoBMin { get; set; }
            public string AtoBMax { get; set; }
            public string CursorUnit { get; set; }

            /// <summary>
            /// Condition table columns.
            /// </summary>
            public string ConditionItem { get; set; }
            public string ConditionSettingValue { get; set; }
            public string ConditionUnit { get; set; }

            /// <summary>
            /// Display-settings columns; the time row fills only DisplayItem and DisplayScale with
            /// text.
            /// </summary>
            public string DisplayItem { get; set; }
            public string DisplayMax { get; set; }
            public string DisplayScale { get; set; }
            public string DisplayOffSet { get; set; }            
        }

        /// <summary>
        /// 負荷率テーブル
        /// </summary>
        public class LoadFactorItem
        {
        	public LoadFactorItem()
        	{
        	}
            /// <summary>
            /// One row of the load-factor table; the value and unit are copied as strings from the
            /// data set.
            /// </summary>
            public string ItemName { get; set; }
            public string LoadFactorValue { get; set; }
            public string Unit { get; set; }
        }
    }
}
