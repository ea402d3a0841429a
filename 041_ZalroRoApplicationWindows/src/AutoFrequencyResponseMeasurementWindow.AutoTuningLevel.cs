/*
 * Drives auto tuning level (ATLv) adjustment for one gain group at a time and builds the window's
 * controls in code. Step XML nodes are parsed into step and gain item lists, with parameter
 * limits, precision and candidates filled in from the parameter definition lookup.
 * ReadAutoTuningLevelSettingFile fills atlList_ and gives levelData one slot per entry, and the up
 * and down writes index both by gain number, so it must run first. SetATLv steps the level over
 * usb, re-reading entry 0 of the gain's ATLv list after every write to confirm progress. It hands
 * the full item and FB filter refresh to a delayed updater. Other methods restore a gain's
 * parameter block through the offset address area and report alarm or warning status.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Xml;
using ZalroRo.Application.Controls;
using ZalroRo.Application.Data;
using ZalroRo.Application.Data.Const;
using ZalroRo.Application.Data.Files;
using ZalroRo.Application.Usb;
using ZalroRo.Application.Windows.Device;
using ZalroRo.Application.Windows.Model;
using ZalroRo.Application.Xml;
using ZalroRo.Common.Graph;
using ZalroRo.Common.Utility;
using ZalroRo.Common.Xml;


namespace ZalroRo.Application.Windows
{
    /// <summary>
    /// Interaction logic for AutoFrequencyResponseMeasurementWindow.xaml
    /// </summary>
    public partial class AutoFrequencyResponseMeasurementWindow : WindowBase
    {
        /// <summary>
        /// 周波数あたりの基本波数を求める辞書
        /// </summary>
        private static Dictionary<int, int> maxFrequencyDictionary = new Dictionary<int, int>();

        /// <summary>
        /// 周波数あたりの基本波数を求める辞書
        /// </summary>
        private static Dictionary<int, int> baseTimesDictionary = new Dictionary<int, int> { };

        #region グラフの色、線の太さなどに設定する値と、実際に反映する値の辞書

        /// <summary>
        /// グラフの色を辞書
        /// </summary>
        private static Dictionary<int, System.Windows.Media.Color> graphColorDictionary = new Dictionary<int, System.Windows.Media.Color>()
                                                                          {
                                                                              {0, Colors.Red},
                                                                              {1, Colors.Green},
                                                                              {2, Colors.Blue},
                                                                              {3, Colors.Yellow},
                                                                              {4, Colors.Cyan},
                                                                              {5, Colors.Magenta}
                                                                          };

        /// <summary>
        /// 面の色を辞書
        /// </summary>
        private static Dictionary<int, System.Windows.Media.Color> graphAreaColorDictionary = new Dictionary<int, System.Windows.Media.Color>()
                                                                              {
                                                                                  {0, Colors.White},
                                                                                  {1, Colors.Black}
                                                                              };

        /// <summary>
        /// 線の種類を辞書
        /// </summary>
        private static Dictionary<int, int> lineTypeDictionary = new Dictionary<int, int>()
                                               {
                                                   {0, 0}, //細線
                                                   {1, 1}, //中線
                                                   {2, 2}  //太線
                                               };

        /// <summary>
        /// プロットを結ぶ線の表示、非表示を辞書
        /// </summary>
        private static Dictionary<int, int> graphTypeDictionary = new Dictionary<int, int>() { { 0, 0 }, { 1, 1 } };

        #endregion


        /// <summary>
        /// 周波数応答自動測定のデータ
        /// </summary>
        private class FrequencyResponceMeasurementData
        {

            /// <summary>
            /// 速度指令の値
            /// </summary>
            public List<int> SpeedCommandValueList { get { return speedCommandValueList_; } }
            /// <summary>
            /// Allocated with the instance and exposed only through a getter, so callers can add to
            /// this list but cannot replace the reference.
            /// </summary>
            private List<int> speedCommandValueList_ = new List<int>();

            /// <summary>
            /// 速度帰還の値
            /// </summary>
            public List<int> SpeedFeedbackValueList { get { return speedFeedbackValueList_; } }
            /// <summary>
            /// Same arrangement as the command list: created once, reachable only through the
            /// property, and never reassigned.
            /// </summary>
            private List<int> speedFeedbackValueList_ = new List<int>();
        }

        #region 画面コントロール

        /// <summary>
        /// InitializeComponent below assigns each of these fields, so code that reads them before
        /// it runs sees null.
        /// </summary>
        internal HelpControl helpHost;
        internal ToolBar frequencyResponse_ToolBar;
        internal Button saveAsButton;
        internal Button printButton;
        internal Button captureButton;
        internal GroupBox dispConditionGp;
        internal ComboBox amplitudeSelectionComboBox;
        internal ComboBox phaseSelectionComboBox;
        internal ComboBox colorSelectionComboBox;
        internal ComboBox backgroundSelectionComboBox;
        internal ComboBox thicknessSelectionComboBox;
        internal ComboBox screenSwitchSelectionComboBox;
        internal SwitchingButtonUserControl beginningAndStopButton;
        internal Button closeButton;
        internal StackPanel notchFilterPanel;
        internal Grid accelerationGrid;
        /// <summary>
        /// Its SelectionChanged handler is attached when the control is created, so selection
        /// changes made during InitializeComponent itself happen before any items exist.
        /// </summary>
        internal ComboBox measureGainNoComboBox;
        /// <summary>
        /// Only DropDownClosed is hooked here, so changing the selection with the keyboard while
        /// the list is closed does not reach measurementFreqSelectionComboBox_DropDownClosed.
        /// </summary>
        internal ComboBox measurementFreqSelectionComboBox;
        internal TextBox speedInstructionTextBox;
        internal TextBox offSetTextBox;
        internal TextBox excitationTimeTextBox;
        internal TextBox permissibleMaximumSwingingTextBox;
        internal TextBox measurementCountTextBox;
        internal TextBlock frequencyAddAmplitudeSpeedRange;
        internal TextBlock frequencyResponseAddAmplitudeOffSetRange;
        internal TextBlock frequencyResponseAddAmplitudeTimeRange;
        internal TextBlock frequencyResponseMaxAmplitudeRange;
        internal TextBlock frequencyResponseMeasuringTimesRange;
        internal Grid notchFilterGrid;
        internal ToggleButton toggleButtonPeakSet;
        internal StackPanel cursorMove;
        internal RepeatButton leftMovementButton;
        internal RepeatButton rightMovementButton;
        internal Grid cursorGrid;
        internal TextBlock master;
        internal Button cursorASelectionButton;
        internal Button cursorBSelectionButton;
        internal Label amplitudeTextBlock;
        internal Label amplitudeATextBox;
        internal Label amplitudeBTextBox;
        internal Label amplitudeDifferenceTextBox;
        internal Label phaseLabel;
        internal Label phaseATextBox;
        internal Label phaseBTextBox;
        internal Label phaseDifferenceTextBox;
        internal Label freqATextBox;
        internal Label freqBTextBox;
        internal Label freqDifferenceTextBox;
        internal Grid testGrid;
        internal Label logLabel;
        internal Button autoButton;
        internal CheckBox autoTuneSet;
        internal TextBox logSet;
        /// <summary>
        /// With Rows set to 2 and two children, UniformGrid lays out one column, so the amplitude
        /// panel, added first, takes the upper half and the phase panel the lower half.
        /// </summary>
        internal UniformGrid panelUniformgrid;
        internal DockPanel ampDockPanel;
        /// <summary>
        /// Scroll is hooked to amplitudeScrollBar_Scroll when the controls are built; the phase
        /// scroll bar gets its own handler in the same way.
        /// </summary>
        internal ScrollBar amplitudeScrollBar;
        internal GraphPanel amplitudePanel;
        internal DockPanel phaseDockPanel;
        internal ScrollBar phaseScrollBar;
        internal GraphPanel phasePanel;

        /// <summary>
        /// 画面のコントロールを生成する
        /// </summary>
        public void InitializeComponent()
        {
            helpHost = new HelpControl();

            // ツールバー
            frequencyResponse_ToolBar = new ToolBar();
            saveAsButton = new Button { Content = "Save as" };
            printButton = new Button { Content = "Print" };
            captureButton = new Button { Content = "Capture" };
            frequencyResponse_ToolBar.Items.Add(saveAsButton);
            frequencyResponse_ToolBar.Items.Add(printButton);
            frequencyResponse_ToolBar.Items.Add(captureButton);

            // 表示条件
            dispConditionGp = new GroupBox { Header = "Display condition" };
            amplitudeSelectionComboBox = new ComboBox();
            phaseSelectionComboBox = new ComboBox();
            colorSelectionComboBox = new ComboBox();
            backgroundSelectionComboBox = new ComboBox();
            thicknessSelectionComboBox = new ComboBox();
            screenSwitchSelectionComboBox = new ComboBox();
            StackPanel dispConditionPanel = new StackPanel();
            dispConditionPanel.Children.Add(amplitudeSelectionComboBox);
            dispConditionPanel.Children.Add(phaseSelectionComboBox);
            dispConditionPanel.Children.Add(colorSelectionComboBox);
            dispConditionPanel.Children.Add(backgroundSelectionComboBox);
            dispConditionPanel.Children.Add(thicknessSelectionComboBox);
            dispConditionPanel.Children.Add(screenSwitchSelectionComboBox);
            dispConditionGp.Content = dispConditionPanel;

            beginningAndStopButton = new SwitchingButtonUserControl();
            closeButton = new Button { Content = "Close" };

            // 測定条件
            accelerationGrid = new Grid();
            measureGainNoComboBox = new ComboBox();
            measureGainNoComboBox.SelectionChanged += measureGainNoComboBox_SelectionChanged;
            measurementFreqSelectionComboBox = new ComboBox();
            measurementFreqSelectionComboBox.DropDownClosed += measurementFreqSelectionComboBox_DropDownClosed;
            speedInstructionTextBox = new TextBox();
            offSetTextBox = new TextBox();
            excitationTimeTextBox = new TextBox();
            permissibleMaximumSwingingTextBox = new TextBox();
            measurementCountTextBox = new TextBox();
            frequencyAddAmplitudeSpeedRange = new TextBlock();
            frequencyResponseAddAmplitudeOffSetRange = new TextBlock();
            frequencyResponseAddAmplitudeTimeRange = new TextBlock();
            frequencyResponseMaxAmplitudeRange = new TextBlock();
            frequencyResponseMeasuringTimesRange = new TextBlock();
            AddGridRow(accelerationGrid, measureGainNoComboBox);
            AddGridRow(accelerationGrid, measurementFreqSelectionComboBox);
            AddGridRow(accelerationGrid, speedInstructionTextBox, frequencyAddAmplitudeSpeedRange);
            AddGridRow(accelerationGrid, offSetTextBox, frequencyResponseAddAmplitudeOffSetRange);
            AddGridRow(accelerationGrid, excitationTimeTextBox, frequencyResponseAddAmplitudeTimeRange);
            AddGridRow(accelerationGrid, permissibleMaximumSwingingTextBox, frequencyResponseMaxAmplitudeRange);
            AddGridRow(accelerationGrid, measurementCountTextBox, frequencyResponseMeasuringTimesRange);

            // ピーク設定
            notchFilterGrid = new Grid();
            toggleButtonPeakSet = new ToggleButton { Content = "Peak" };
            AddGridRow(notchFilterGrid, toggleButtonPeakSet);

            // カーソル移動
            cursorMove = new StackPanel { Orientation = Orientation.Horizontal };
            leftMovementButton = new RepeatButton { Content = "◀" };
            rightMovementButton = new RepeatButton { Content = "▶" };
            cursorMove.Children.Add(leftMovementButton);
            cursorMove.Children.Add(rightMovementButton);

            // カーソル値
            cursorGrid = new Grid();
            master = new TextBlock { Text = "Cursor" };
            cursorASelectionButton = new Button { Content = "A" };
            cursorBSelectionButton = new Button { Content = "B" };
            amplitudeTextBlock = new Label { Content = "Amplitude" };
            amplitudeATextBox = new Label();
            amplitudeBTextBox = new Label();
            amplitudeDifferenceTextBox = new Label();
            phaseLabel = new Label { Content = "Phase" };
            phaseATextBox = new Label();
            phaseBTextBox = new Label();
            phaseDifferenceTextBox = new Label();
            freqATextBox = new Label();
            freqBTextBox = new Label();
            freqDifferenceTextBox = new Label();
            AddGridRow(cursorGrid, master, cursorASelectionButton, cursorBSelectionButton);
            AddGridRow(cursorGrid, amplitudeTextBlock, amplitudeATextBox, amplitudeBTextBox, amplitudeDifferenceTextBox);
            AddGridRow(cursorGrid, phaseLabel, phaseATextBox, phaseBTextBox, phaseDifferenceTextBox);
            AddGridRow(cursorGrid, new Label { Content = "Frequency" }, freqATextBox, freqBTextBox, freqDifferenceTextBox);

            // 自動調整
            testGrid = new Grid();
            logLabel = new Label { Content = "Log" };
            autoButton = new Button { Content = "Adjust" };
            autoTuneSet = new CheckBox { Content = "Auto adjustment" };
            logSet = new TextBox();
            AddGridRow(testGrid, logLabel, autoButton, autoTuneSet);
            AddGridRow(testGrid, logSet);

            notchFilterPanel = new StackPanel();
            notchFilterPanel.Children.Add(accelerationGrid);
            notchFilterPanel.Children.Add(notchFilterGrid);
            notchFilterPanel.Children.Add(cursorMove);
            notchFilterPanel.Children.Add(cursorGrid);
            notchFilterPanel.Children.Add(testGrid);

            // グラフ
            ampDockPanel = new DockPanel();
            amplitudeScrollBar = new ScrollBar();
            amplitudeScrollBar.Scroll += amplitudeScrollBar_Scroll;
            amplitudePanel = new GraphPanel();
            ampDockPanel.Children.Add(amplitudeScrollBar);
            ampDockPanel.Children.Add(amplitudePanel);

            phaseDockPanel = new DockPanel();
            phaseScrollBar = new ScrollBar();
            phaseScrollBar.Scroll += phaseScrollBar_Scroll;
            phasePanel = new GraphPanel();
            phaseDockPanel.Children.Add(phaseScrollBar);
            phaseDockPanel.Children.Add(phasePanel);

            panelUniformgrid = new UniformGrid { Rows = 2 };
            panelUniformgrid.Children.Add(ampDockPanel);
            panelUniformgrid.Children.Add(phaseDockPanel);

            // 画面全体
            StackPanel settingPanel = new StackPanel();
            settingPanel.Children.Add(dispConditionGp);
            settingPanel.Children.Add(beginningAndStopButton);
            settingPanel.Children.Add(closeButton);
            settingPanel.Children.Add(notchFilterPanel);

            DockPanel rootPanel = new DockPanel();
            DockPanel.SetDock(helpHost, Dock.Top);
            rootPanel.Children.Add(helpHost);
            DockPanel.SetDock(frequencyResponse_ToolBar, Dock.Top);
            rootPanel.Children.Add(frequencyResponse_ToolBar);
            DockPanel.SetDock(settingPanel, Dock.Left);
            rootPanel.Children.Add(settingPanel);
            rootPanel.Children.Add(panelUniformgrid);

            Content = rootPanel;
        }

        /// <summary>
        /// グリッドに一行追加し、要素を列順に配置する
        /// </summary>
        /// <param name="grid">配置先のグリッド</param>
        /// <param name="elements">配置する要素</param>
        private static void AddGridRow(Grid grid, params UIElement[] elements)
        {
            // The new row's index is the current row count, so rows appear in call order; the
            // third call on a fresh grid places its elements in row 2.
            int row = grid.RowDefinitions.Count;
            // Auto height sizes the row to its tallest element instead of splitting the grid
            // height evenly between rows.
            grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            // An element's position in the argument list becomes its column index; calling with no
            // elements still adds an empty auto-height row.
            for (int column = 0; column < elements.Length; column++)
            {
                // Columns are created on demand and shared by all rows: after a four-element row,
                // a later one-element row adds no columns and sits in column 0 of a four-column
                // grid.
                while (grid.ColumnDefinitions.Count <= column)
                {
                    // A ColumnDefinition with default settings takes one star share, so every
                    // column in the grid gets the same width.
                    grid.ColumnDefinitions.Add(new ColumnDefinition());
                }
                Grid.SetRow(elements[column], row);
                Grid.SetColumn(elements[column], column);
                // WPF throws when an element that already has a parent is added to another panel,
                // so each control can be placed by this helper only once.
                grid.Children.Add(elements[column]);
            }
        }

        #endregion

        #region xmlタグ属性解析用メソッド
        /// <summary>
        /// ATLv調整画像ファイル読み込み情報解析:ステップ内のノードを読み込む
        /// </summary>
        /// <param name="node">解析対象の子ノード</param>
        /// <param name="stepList">ステップ</param>
        /// <param name="atlvList">ATLv</param>
        private void ReadStepNodes(XmlNode node, out List<RealTimeServoStep> stepList, out List<RealTimeGainItem> atlvList)
        {
            // Both out lists start empty, so a node with no children yields no steps and an empty
            // ATLv list rather than null.
            stepList = new List<RealTimeServoStep>();
            atlvList = new List<RealTimeGainItem>();

            // Each child node is one step: model_ builds the step header from it, and
            // ReadStepChildNodes turns its own children into gain items.
            foreach (XmlNode childNode in node.ChildNodes)
            {

                RealTimeServoStep step = model_.GetInitRealTimeServoStep(childNode);

                //ステップノード内の情報を解析し、リアルタイム応答サーボ調整画像データを作成
                List<RealTimeGainItem> stepItemList = ReadStepChildNodes(childNode);

                //0番目のステップはATLv固定のため、ATLvリストに追加
                if (step.No == 0)
                {
                    // The ATLv list is replaced, not merged: if several steps are numbered 0, the
                    // last one read supplies the items and the earlier ones are dropped.
                    atlvList = stepItemList;
                }
                else
                {
                    // Steps other than 0 keep their items and are appended in document order, so
                    // stepList follows the order of the XML.
                    step.ItemList = stepItemList;
                    stepList.Add(step);
                }
            }

        }

        /// <summary>
        /// ATLv調整画像ファイル読み込み情報解析:ステップ内の子ノードを読み込む
        /// </summary>
        /// <param name="node">解析対象の子ノード</param>
        private List<RealTimeGainItem> ReadStepChildNodes(XmlNode node)
        {
            List<RealTimeGainItem> stepItemList = new List<RealTimeGainItem>();

            // Every child node, of any kind, produces exactly one item, so the returned list has
            // as many entries as the node has children.
            foreach (XmlNode childNode in node.ChildNodes)
            {
                RealTimeGainItem item = ReadStepChildNode(childNode);

                stepItemList.Add(item);
            }

            return stepItemList;
        }

        /// <summary>
        /// ATLv調整画像ファイル読み込み情報解析:ステップ内の子ノードを読み込む
        /// </summary>
        /// <param name="node">解析対象の子ノード</param>
        private RealTimeGainItem ReadStepChildNode(XmlNode node)
        {
            // Starting from a blank item means a tag matching neither case still returns a
            // non-null, default-valued item rather than null.
            RealTimeGainItem item = new RealTimeGainItem();

            switch (node.Name)
            {
                case XML_TAG_PARAMETER:
                    // ReadParameterNode builds a new item from the node, so the blank item is
                    // discarded on this branch.
                    item = ReadParameterNode(node);
                    break;
                case XML_TAG_AUTO_TUNING_LEVEL:
                    // The auto tuning level branch fills the blank item in place from the node's
                    // attributes and returns that same object.
                    item = ReadAutoTuningLevelSettingData(item, node);
                    break;
                default:
                    break;
            }

            return item;
        }

        /// <summary>
        /// ATLv調整画像ファイル読み込み情報解析:パラメータノード内を解析し、リアルタイム応答サーボ調整画像データを更新
        /// </summary>
        /// <param name="node">解析対象ノード</param>
        private RealTimeGainItem ReadParameterNode(XmlNode node)
        {
            // model_ builds the base item from the node; its ParameterNo and StartPos then pick
            // the definition looked up below.
            RealTimeGainItem item = model_.GetInitRealTimeGainItem(node);

            GlobalVariableSet gv = GlobalVariableSet.Instance;
            // Device series and motor class are read from the global settings; the as cast yields
            // null when a stored value is not a string, and that null is passed on to the lookup.
            string deviceSeries = gv.GetValue(GlobalVariableSet.GlobalKeys.DeviceSeries) as string;
            string motorCls = gv.GetValue(GlobalVariableSet.GlobalKeys.MotorCls) as string;
            item = GetParameterItem(item, deviceSeries, motorCls, item.ParameterNo, item.StartPos);

            return item;
        }

        /// <summary>
        /// XML定義ファイルからパラメータ属性読み出し
        /// </summary>
        /// <param name="item">編集対象項目</param>
        /// <param name="deviceSeries">号機種</param>
        /// <param name="motorCls">モータ種</param>
        /// <param name="parameterNo">パラメータ名</param>
        /// <param name="startPos">アドレス</param>
        private RealTimeGainItem GetParameterItem(RealTimeGainItem item, string deviceSeries, string motorCls, string parameterNo, int startPos)
        {
            // The address is passed as its decimal string; if no definition matches, every branch
            // below is skipped and the item comes back unchanged.
            XmlNode parameterNode = ParameterSettingWindow.GetParameterNode(deviceSeries, motorCls, parameterNo, null, null, startPos.ToString());

            // convertValue and translatedValue are reused for each attribute; a numeric field is
            // overwritten only when its text parses as a double, so a missing or malformed
            // attribute keeps the value the item already had.
            double convertValue = 0;
            string translatedValue = "";
            if (parameterNode != null)
            {
                translatedValue = LanguageXmlSettings.getTranslatedValue(parameterNode.Attributes[XML_ATTRIBUTE_MIN_VALUE]);
                if (!string.IsNullOrEmpty(translatedValue))
                {
                    //空文字列でないときのみ
                    if (double.TryParse(translatedValue, out convertValue))
                    {
                        item.MinValue = convertValue;
                    }
                }
                translatedValue = LanguageXmlSettings.getTranslatedValue(parameterNode.Attributes[XML_ATTRIBUTE_MAX_VALUE]);
                if (!string.IsNullOrEmpty(translatedValue))
                {
                    //空文字列でないときのみ
                    if (double.TryParse(translatedValue, out convertValue))
                    {
                        item.MaxValue = convertValue;
                    }
                }
                item.DeviceNo = LanguageXmlSettings.getTranslatedValue(parameterNode.Attributes[XML_ATTRIBUTE_DEVICE_NO]);

                #region 反映用号機番号
                Usb.Usb.DeviceTypes deviceTypes = Usb.Usb.DeviceTypes.Eeprom;
                int deviceAddress = 0;
                // SplitDeviceCode assigns both out values, so the initial Eeprom and 0 are only
                // placeholders for the declarations.
                Usb.Usb.SplitDeviceCode(item.DeviceNo, out deviceTypes, out deviceAddress);
                // For example, a device number whose address part is 100 yields the same device
                // type at 100 plus VPH_EEPROM_TO_RAM_OFFSET, which DeviceString turns back into a
                // device number string.
                deviceAddress += VPH_EEPROM_TO_RAM_OFFSET;
                // Ram上の号機番号を保持
                item.Ram_device_no = Usb.Usb.DeviceString(deviceTypes, deviceAddress);
                #endregion

                item.Unit = LanguageXmlSettings.getTranslatedValue(parameterNode.Attributes[XML_ATTRIBUTE_UNIT]);
                translatedValue = LanguageXmlSettings.getTranslatedValue(parameterNode.Attributes[XML_ATTRIBUTE_PRECISION]);
                if (!string.IsNullOrEmpty(translatedValue))
                {
                    //空文字列でないときのみ
                    if (double.TryParse(translatedValue, out convertValue))
                    {
                        item.Precision = convertValue;
                    }
                }
                translatedValue = LanguageXmlSettings.getTranslatedValue(parameterNode.Attributes[XML_ATTRIBUTE_INIT_VALUE]);
                if (!string.IsNullOrEmpty(translatedValue))
                {
                    //空文字列でないときのみ
                    if (double.TryParse(translatedValue, out convertValue))
                    {
                        item.Init_value = convertValue;
                    }
                }
                translatedValue = LanguageXmlSettings.getTranslatedValue(parameterNode.Attributes[XML_ATTRIBUTE_REF_PRECISION]);
                if (!string.IsNullOrEmpty(translatedValue))
                {
                    // The referenced definition is resolved with the same series, motor class and
                    // address as this parameter, and HasRefPrecision records that ParamData was
                    // filled.
                    item.ParamData = GetRefPrecisionData(deviceSeries, motorCls, translatedValue, startPos);
                    item.HasRefPrecision = true;
                }

                // 候補値を読み込み
                translatedValue = LanguageXmlSettings.getTranslatedValue(parameterNode.Attributes[XML_ATTRIBUTE_CANDIDATE]);
                // Candidates are split on '|', so "A|B|C" gives three entries and text without a
                // separator gives a one-entry list.
                List<string> canList = new List<string>(translatedValue.Split('|'));
                item.Candidate = canList;
                translatedValue = LanguageXmlSettings.getTranslatedValue(parameterNode.Attributes[XML_ATTRIBUTE_CANDIDATE_VALUE]);
                // CandidateValue keeps the translated text as it is; only the Candidate text is
                // split into a list.
                item.CandidateValue = translatedValue;

            }
            return item;
        }

        /// <summary>
        /// xmlからRefPrecisionを載せたParameterNodeData収得する
        /// </summary>
        /// <param name="deviceSeries">号機種</param>
        /// <param name="motorCls">モータ種</param>
        /// <param name="refPricision">参照する精度のパラメータ名</param>
        /// <param name="startPos">アドレス</param>
        /// <returns>refPrecision情報を載せたデータ</returns>
        private ParameterSettingFile.ParameterNodeData GetRefPrecisionData(string deviceSeries, string motorCls, string refPricision, int startPos)
        {
            // Looks up the referenced parameter's definition by name at the same address and lets
            // model_ convert the node into parameter data.
            XmlNode node = ParameterSettingWindow.GetParameterNode(deviceSeries, motorCls, refPricision, null, null, startPos.ToString());
            return model_.ConvertNodeToData(node);
        }

        /// <summary>
        /// ATLv調整画像ファイル読み込み情報解析:オートチューニングレベル設定情報ノード内を解析し、リアルタイム応答サーボ調整画像データを更新
        /// </summary>
        /// <param name="gainItem">更新対象項目</param>
        /// <param name="node">解析対象ノード</param>
        private RealTimeGainItem ReadAutoTuningLevelSettingData(RealTimeGainItem gainItem, XmlNode node)
        {
            // Attributes are handled in document order; names other than the device number and
            // caption are ignored.
            foreach (XmlAttribute attribute in node.Attributes)
            {
                string translatedValue = null;
                switch (attribute.Name)
                {
                    case XML_ATTRIBUTE_DEVICE_NO:
                        // 号機番号
                        translatedValue = LanguageXmlSettings.getTranslatedValue(attribute);
                        if (!string.IsNullOrEmpty(translatedValue))
                        {
                            // 空文字列でないときのみ
                            gainItem.DeviceNo = translatedValue;
                            // The same device number is used for both the device and RAM numbers,
                            // with no offset applied as in GetParameterItem, and the limits are
                            // set to the widest range a double can express.
                            gainItem.Ram_device_no = translatedValue;
                            gainItem.MaxValue = double.MaxValue;
                            gainItem.MinValue = double.MinValue;
                        }
                        break;
                    case XML_ATTRIBUTE_CAPTION:
                        //設定対象(タイトル)
                        translatedValue = LanguageXmlSettings.getTranslatedValue(attribute);
                        // Caption is assigned whatever the translation returns, unlike the device
                        // number, which is kept only when non-empty.
                        gainItem.Caption = translatedValue;
                        break;
                    default:
                        break;
                }
            }

            return gainItem;
        }

        #endregion

        #region ATLv調整用メソッド：初期化

        /// <summary>
        /// <paramref name="path"/>から得られたxmlファイルに記述されたツールチップを設定する。
        /// </summary>
        /// <param name="path">xmlファイルへのパス</param>
        private void UpdateTooltip(string path)
        {
            // Each window_info/controls/item node names a control and may carry a tooltip
            // attribute.
            XmlNodeList list = XmlDocuments.GetXmlDocument(path).SelectNodes("window_info/controls/item");
            foreach (XmlNode node in list)
            {
                // The try wraps a single node, so a node whose processing throws is skipped and
                // the remaining nodes are still handled.
                try
                {
                    string toolTip = "";
                    var name = LanguageXmlSettings.getTranslatedValue(node.Attributes["name"]);

                    // SetTooltips runs only when the tooltip attribute lookup reports success.
                    if (LanguageXmlSettings.GetTargetAttributeValue(node, "tooltip", out toolTip))
                    {
                        SetTooltips(name, toolTip);
                    }
                }
                catch (Exception)
                {
                    continue;
                }
            }
        }

        /// <summary>
        /// ATLv自動測定設定ファイル読み込み
        /// </summary>
        private void ReadAutoTuningLevelSettingFile()
        {
            try
            {
                // Load assigns atlList_ through its out parameter; if it throws before doing so,
                // this empty list stays and the loop below adds nothing.
                atlList_ = new List<AutoTuningLevelSettingFile.ItemStruct>();

                new AutoTuningLevelSettingFile().Load(rtgFileName, out atlList_);
            }
            catch (ZalroRo.Common.Utility.ZalroRoException ex)
            {
                // After the error message, execution continues to the loop below with whatever
                // atlList_ holds.
                MessageBox.Show(LanguageXmlSettings.getValue(ex.MessageKey), MESSAGE_TITLE,
                                MessageBoxButton.OK, MessageBoxImage.Hand);
            }

            // One -1 per loaded entry keeps levelData's indexes aligned with atlList_; -1 marks
            // that no starting level has been saved yet. Calling this again appends a second set
            // instead of resetting.
            for (int index = 0; index < atlList_.Count; index++)
            {
                levelData.Add(-1);
            }
        }

        /// <summary>
        /// 入力項目の反映値をデバイス値から取得し、値を格納する
        /// </summary>
        /// <param name="gainIndex"></param>
        private void SetATLvItemDeviceValues(int gainIndex)
        {
            // Resolves the gain index to that gain's ATLv list and defers to the list overload.
            SetATLvItemDeviceValues(dataSet_.ItemData[gainIndex].ATLvList);
        }

        /// <summary>
        /// 入力項目の反映値をデバイス値から取得し、値を格納する
        /// </summary>
        /// <param name="itemList"></param>
        private void SetATLvItemDeviceValues(List<RealTimeGainItem> itemList)
        {
            // With no USB connection nothing is read, and the items keep their current values.
            if (!model_.IsUSBOpen)
            {
                return;
            }

            // インデックスは制限値格納要素分、スキップする
            for (int index = 1; index <= 5; index++)
            {
                // Only entries 1 to 5 are refreshed: entry 0 is updated by SetATLvDeviceValue and
                // entries 6 and 7 by ReadFBFilterOrderAndFrequency. The list must hold at least
                // six items or this indexing throws.
                SetItemDeviceValue(itemList[index]);
            }
        }

        /// <summary>
        /// 入力項目の反映値をデバイス値から取得し、値を格納する
        /// </summary>
        /// <param name="gainIndex"></param>
        private void SetStepItemDeviceValues(int gainIndex)
        {
            // Resolves the gain index to that gain's step list and defers to the list overload.
            SetStepItemDeviceValues(dataSet_.ItemData[gainIndex].StepList);
        }

        /// <summary>
        /// 入力項目の反映値をデバイス値から取得し、値を格納する
        /// </summary>
        /// <param name="stepList"></param>
        private void SetStepItemDeviceValues(List<RealTimeServoStep> stepList)
        {
            // As with the ATLv overload, a closed USB connection leaves every step item untouched.
            if (!model_.IsUSBOpen)
            {
                return;
            }

            foreach (var step in stepList)
            {
                foreach (var item in step.ItemList)
                {
                    // Unlike the ATLv overload, every item of every step is refreshed, in step
                    // order.
                    SetItemDeviceValue(item);
                }
            }
        }

        /// <summary>
        /// 引数の入力項目に対応した号機番号を持つデバイス値を設定する
        /// </summary>
        /// <param name="item"></param>
        private void SetItemDeviceValue(RealTimeGainItem item)
        {
            // 4byteの値から取得する
            int deviceValue = model_.GetLongDeviceEditValue(item, true);

            // 号機アドレス(16進文字列)の反映値を格納
            dataSet_.SetItemDataDeviceValue(item, deviceValue);
        }

        /// <summary>
        /// 全ての入力項目に初期値を設定する
        /// </summary>
        private void SetItemInitValues()
        {
            try
            {
                // Walks every gain group, first its ATLv items and then each step's items, setting
                // each from its Init_value without any USB access.
                foreach (var groupItem in dataSet_.ItemData)
                {
                    foreach (var atlvItem in groupItem.ATLvList)
                    {
                        SetItemInitValue(atlvItem);
                    }

                    foreach (var step in groupItem.StepList)
                    {
                        foreach (var stepItem in step.ItemList)
                        {
                            SetItemInitValue(stepItem);
                        }
                    }
                }
            }
            catch (InvalidCastException ex)
            {
                // An InvalidCastException from any item stops the whole pass; items already
                // handled keep their new values, and the window is closed after logging.
                Logger.ErrorException(0, ex);
                Close();
            }
        }

        /// <summary>
        /// 入力項目の初期値を精度に合わせて格納する
        /// </summary>
        /// <param name="item"></param>
        private void SetItemInitValue(RealTimeGainItem item)
        {
            // The value returned by ConvertPrecision is used as the power of ten that scales the
            // initial value into an integer.
            int precision = model_.ConvertPrecision(item);
            // Example: precision 2 with Init_value 1.5 stores 1.5 * 100 = 150, because the value is
            // scaled before it is converted to int.
            int magnification = (int)Math.Pow(10, precision);
            int initValue = (int)Math.Round(item.Init_value * magnification);

            // Math.Round defaults to banker's rounding, so a midpoint such as 0.25 at precision 1
            // scales to 2.5 and is stored as 2, not 3.
            dataSet_.SetItemDataDeviceValue(item, initValue);
        }

        #region FB_フィルタ設定値読み込み

        /// <summary>
        /// FBフィルタが使用可能か確認し、使用できなければ手動に戻す
        /// </summary>
        private void CheckAvailableFBFilter()
        {
            // When the device reports the FB filter as unavailable, the selection is forced back
            // to Manual.
            if (!model_.IsAvailableFBFilter())
            {
                // The error appears only if a non-manual setting was selected, so repeating the
                // check while already on Manual stays silent.
                if (!IsFBFilterSettingManual())
                {
                    string message = LanguageXmlSettings.getValue("realTimeServoFBFilterRecievedErrorMessage");
                    ShowErrorMessage(message);
                }

                // This changes only fBFilterIndex, so the IsFBFilterSettingManual checks that
                // follow see Manual.
                SetFBFilterSettingComboBox(ZalroRo.Application.Data.Const.Status.FBFilterSetting.Manual);
            }
        }

        /// <summary>
        /// 初期化
        /// </summary>
        private void ReadFBFilterInit()
        {
            // The availability check runs first, so an unavailable filter is switched to Manual
            // before the order and frequency values are read; those values are read either way.
            CheckAvailableFBFilter();

            // 周波数の取得
            ReadFBFilterOrderAndFrequency();
        }

        /// <summary>
        /// FB_フィルタ設定値読み込み
        /// </summary>
        private void ReadFBFilter()
        {
            // The setting is captured before the overload runs its availability check; if that
            // check forces Manual, the Manual test inside skips execution and the captured value
            // goes unused.
            ZalroRo.Application.Data.Const.Status.FBFilterSetting fbFilterSetting = GetSelectedFBFilterSetting();
            
            ReadFBFilter(fbFilterSetting);
        }

        /// <summary>
        /// FBフィルタ設定の読み込み
        /// </summary>
        private void ReadFBFilter(ZalroRo.Application.Data.Const.Status.FBFilterSetting fbFilterSetting)
        {
            CheckAvailableFBFilter();

            // FBフィルタ：手動であれば、何もしない。
            if (!IsFBFilterSettingManual())
            {
                // A false return is reported as a timeout, but the order and frequency are still
                // re-read below.
                if (!model_.ExecuteFBFilter(dataSet_.FBFiliterSettingItem, fbFilterSetting))
                {
                    MessageBox.Show(LanguageXmlSettings.getValue("realTimeServoFBFilterTimeoutErrorMessage"), MESSAGE_TITLE,
                                MessageBoxButton.OK, MessageBoxImage.Hand);
                }

                // Re-reading only happens after a non-manual execution attempt, so in Manual mode
                // entries 6 and 7 keep their previous values.
                ReadFBFilterOrderAndFrequency();
            }
        }

        /// <summary>
        /// FBフィルタ次数、周波数情報を取得して表示。
        /// </summary>
        private void ReadFBFilterOrderAndFrequency()
        {
            // 周波数、次数の取得
            int[] itemIndexes = new int[]{
                6,
                7,
            };

            // For every gain group, not only the current one, ATLv entries 6 and 7 are refreshed
            // from the device, so each ATLv list must hold at least eight items.
            foreach (var item in dataSet_.ItemData)
            {
                foreach (var index in itemIndexes)
                {
                    SetItemDeviceValue(item.ATLvList[index]);
                }
            }
        }

        /// <summary>
        /// FBフィルタ設定のコンボボックスを見直す
        /// </summary>
        /// <param name="fbFilterSetting">表示を合わせたいFBフィルタ設定</param>
        private void SetFBFilterSettingComboBox(ZalroRo.Application.Data.Const.Status.FBFilterSetting fbFilterSetting)
        {
            int intFBFilterSetting = (int)fbFilterSetting;

            // The enum's integer value is mapped to the index of the candidate with that value;
            // only fBFilterIndex changes here.
            fBFilterIndex = dataSet_.FBFiliterSettingItem.GetIndexFromCandidateValue(intFBFilterSetting);
        }

        /// <summary>
        /// FBフィルタ設定が手動か判定する
        /// </summary>
        /// <returns></returns>
        private bool IsFBFilterSettingManual()
        {
            return GetSelectedFBFilterSetting() == ZalroRo.Application.Data.Const.Status.FBFilterSetting.Manual;
        }

        /// <summary>
        /// 選択しているFBフィルタ設定を取得
        /// </summary>
        /// <returns>FBフィルタ設定の項目</returns>
        private ZalroRo.Application.Data.Const.Status.FBFilterSetting GetSelectedFBFilterSetting()
        {
            var fbFilterSetting = dataSet_.FBFiliterSettingItem.GetCandidateValueInt(fBFilterIndex);
            // The selected index is mapped back to its candidate integer and cast to the enum, the
            // reverse of SetFBFilterSettingComboBox, so the two round-trip through fBFilterIndex.
            return (ZalroRo.Application.Data.Const.Status.FBFilterSetting)fbFilterSetting;
        }

        #endregion 

        #endregion

        #region ATLv調整用メソッド：メインループ
        /// <summary>
        /// ATLv調整画像用
        /// </summary>
        /// <param name="gainNo">画像ナンバー</param>
        /// <param name="list">ATLvリストのアウト指定引数</param>
        /// <returns></returns>
        public bool GetATLvList(int gainNo,out List<RealTimeGainItem> list)
        {
            // list is given a fresh empty list first so the out parameter is assigned on the
            // failure path; callers should rely on the return value, not on the list.
            list = new List<RealTimeGainItem>();

            // resList is the live list held by dataSet_, so on success the caller receives the
            // same list the refresh just updated.
            List<RealTimeGainItem> resList = dataSet_.ItemData[gainNo].ATLvList;
            try
            {
                // デバイスの値の更新をする
                SetATLvItemDeviceValues(resList);
            }
            catch (Exception)
            {
                // Any exception during the refresh, USB-related or not, becomes a false return.
                return false;
            }

            list = resList;

            return true;
        }

        /// <summary>
        /// ATLvをカウントアップ、カウントダウンして設定する
        /// </summary>
        /// <param name="gainNo">画像ナンバー</param>
        /// <param name="lv">レベル値</param>
        /// <returns>自動設定の成否</returns>
        public bool SetATLv(int gainNo, int lv)
        {
            // サーボソフトウェアバージョンによりATLvを10づつ上げる
            const int up = 10;
            // ATLvを1づつ上げる
            const int down = 1;
            // 範囲判定値
            const int rangeValue = 25;

            // パラメータ最大値
            const int clampedValue = 99999;

            List<RealTimeGainItem> atLvList;
            // The first refresh also provides the starting level in entry 0, which each step is
            // compared against.
            if (!GetATLvList(gainNo, out atLvList))
            {
                return false;
            }

            //range判定値と比較用数値
            int comp = atLvList[0].DeviceValue;

            int setting = lv;
            if (setting == 0)
            {
                // A request of zero is reported as failure rather than as a successful no-op.
                return false;
            }

            //サーボソフトウェアバージョン判定
            bool gainVersionFlag = usb.GetDeviceVersionFromD976();

            // The branch chosen only decides how much of lv one call consumes; how far the device
            // level moves per call is chosen by dataSet_.GainRate inside GainAdjustUpValue and
            // GainAdjustDownValue.
            do
            {
                //ATLv設定値UP
                if ((setting >= up) && (gainVersionFlag))
                {
                    // Trace for lv = 23 with the version flag set: 23 to 13 to 3 in tens, then 2,
                    // 1 and 0 in ones, five AtLvUp calls in all; without the flag the same request
                    // takes 23 calls.
                    AtLvUp(gainNo);

                    setting = setting - up;
                }
                //ATLv設定値DOWN
                else if ((setting <= -up) && (gainVersionFlag))
                {
                    // Negative requests mirror the upward case: -12 becomes -2 after one ten-sized
                    // call, then -1 and 0.
                    AtLvDown(gainNo);

                    setting = setting + up;
                }
                //ATLv設定値UP
                else if (setting >= down)
                {
                    AtLvUp(gainNo);

                    setting = setting - down;
                }
                //ATLv設定値DOWN
                else if (setting <= -down)
                {
                    AtLvDown(gainNo);

                    setting = setting + down;
                }

                // Re-reading after every step lets the loop compare the level before and after
                // each write.
                if (!GetATLvList(gainNo, out atLvList))
                {
                    return false;
                }

                //Lv値が変化していない場合は失敗扱いでreturn
                if (comp == atLvList[0].DeviceValue)
                {
                    // A step that leaves entry 0 unchanged ends the run with false, even after
                    // earlier successful steps, whose writes stay on the device.
                    return false;
                }
                //range判定値
                if ((atLvList[0].DeviceValue == rangeValue) | (atLvList[0].DeviceValue == clampedValue))
                {
                    // 範囲判定値またはパラメータ最大値のときはbreakして終了
                    break;
                }
                //Lv値を格納
                comp = atLvList[0].DeviceValue;

                // Reaching 25 or 99999 ends the loop early with true even if part of lv is
                // unconsumed; otherwise the new level becomes the comparison base and the loop
                // pauses 1 ms before the next step.
                System.Threading.Thread.Sleep(1);
            } while (setting != 0);

            // true means lv was fully consumed or the level reached one of the two stop values.
            return true;
        }

        /// <summary>
        /// ATLvをカウントダウン処理
        /// </summary>
        private void AtLvDown(int gainNo)
        {
            // ゲインアップ ダウン 値の取得
            int value = dataSet_.ItemData[gainNo].ATLvList[0].DeviceValue;

            // value is the level currently held in entry 0; GainAdjustDownValue uses it only to
            // save the starting level the first time this gain is adjusted.
            try
            {
                // リアルタイムデバイスの設定値の更新
                GainAdjustDownValue(gainNo, value, dataSet_.GainRate);

                SetItemDeviceValuesForGainAdjust(gainNo);
            }
            catch (UsbException)
            {
                // A UsbException reaching here is shown as a connection error and not rethrown, so
                // SetATLv's unchanged-level check decides whether the run continues.
                ShowErrorMessage(MESSAGE_CONNECT_ERROR);
            }


        }

        /// <summary>
        /// ATLvをカウントアップ処理
        /// </summary>
        private void AtLvUp(int gainNo)
        {
            // ゲインアップ ダウン 値の取得
            int value = dataSet_.ItemData[gainNo].ATLvList[0].DeviceValue;

            // Same flow as AtLvDown, with GainAdjustUpValue doing the write.
            try
            {
                // リアルタイムデバイスの設定値の更新
                GainAdjustUpValue(gainNo, value, dataSet_.GainRate);

                SetItemDeviceValuesForGainAdjust(gainNo);
            }
            catch (UsbException)
            {
                // As in AtLvDown, the error is shown and not rethrown.
                ShowErrorMessage(MESSAGE_CONNECT_ERROR);
            }
        }

        /// <summary>
        /// ゲイン調整に割り当てたパラメータの設定値を更新する
        /// </summary>
        private void SetItemDeviceValuesForGainAdjust(int index)
        {
            // Lv値のみ個別に受信して格納
            SetATLvDeviceValue(atlList_[index]);
            // Entry 0 is read at once so SetATLv can compare it immediately, while the full
            // refresh of the FB filter and all items goes to
            // stepItemDeviceValuesUpdater_.DelayUpdate with a delay argument of 1000 instead of
            // running on every step.
            stepItemDeviceValuesUpdater_.DelayUpdate(() =>
            {
                try
                {
                    // ATLv調整があったことをログへ保存
                    RealTimeServoAdjustmentModel.OutputOperationToLog("ATLv調整");
                    // FB_フィルタ設定
                    ReadFBFilter();
                    
                    // ReadFBFilter runs first, refreshing entries 6 and 7 when it executes, then
                    // entries 1 to 5 and all step items for this gain are refreshed.
                    SetATLvItemDeviceValues(index);
                    SetStepItemDeviceValues(index);
                }
                catch (UsbException)
                {
                    // Only UsbException is caught inside the delayed action; it is shown as a
                    // connection error.
                    ShowErrorMessage(MESSAGE_CONNECT_ERROR);
                }
            }, 1000);
        }
        /// <summary>
        /// ATLvの数値を入力項目値にする
        /// </summary>
        /// <param name="atlvItem"></param>
        private void SetATLvDeviceValue(AutoTuningLevelSettingFile.ItemStruct atlvItem)
        {
            try
            {
                // The atlvItem argument chooses the device address read, and the result is stored
                // in entry 0 of the group selected by ds.GainNo.
                int value = usb.ReadLongData(atlvItem.deviceTypeLevel, atlvItem.deviceNoLevel, Usb.Usb.AccessModeCheck.AccessForce);
                
                // A UsbException skips the assignment and leaves entry 0 at its previous value,
                // which SetATLv then treats as an unchanged level.
                int gainIndex = ds.GainNo;
                dataSet_.ItemData[gainIndex].ATLvList[0].DeviceValue = value;
            }
            catch (UsbException)
            {
            }
        }


        /// <summary>
        /// Lvをカウントダウン処理
        /// </summary>
        /// <param name="gainIndex">インデックス</param>
        /// <param name="value">値</param>
        /// <param name="gainRate">値変更時の倍率変更フラグ</param>
        private void GainAdjustDownValue(int gainIndex, int value, RealTimeGainAdjustmentDataSet.GainRates gainRate)
        {
            // levelData keeps the level seen before the first adjustment of each gain; once the
            // slot is no longer -1, later calls leave it alone, so it holds the starting level.
            if (levelData[gainIndex] == -1)
            {
                // 設定値Lvを退避させる
                levelData[gainIndex] = value;
            }

            // GainRate, not the branch taken in SetATLv, chooses between downValue and downValue10
            // from the settings entry; both are written to the same setting device address.
            try
            {
                // ゲインの倍率が一倍であれば、
                if (gainRate == RealTimeGainAdjustmentDataSet.GainRates.Single)
                {
                    //(-1)書き込み
                    usb.WriteLongData(atlList_[gainIndex].deviceTypeSetting, atlList_[gainIndex].deviceNoSetting, atlList_[gainIndex].downValue);
                }
                else
                {
                    //(-10)書き込み
                    usb.WriteLongData(atlList_[gainIndex].deviceTypeSetting, atlList_[gainIndex].deviceNoSetting, atlList_[gainIndex].downValue10);
                }
            }
            catch (UsbException)
            {
            }

            // The wait runs even when the write failed and its UsbException was swallowed, giving
            // the device REFLECTION_WAIT_TIME before the level is read back.
            System.Threading.Thread.Sleep(REFLECTION_WAIT_TIME);
        }

        /// <summary>
        /// Lvをカウントアップ処理
        /// </summary>
        /// <param name="gainIndex">インデックス</param>
        /// <param name="value">値</param>
        /// <param name="gainRate">値変更時の倍率変更フラグ</param>
        private void GainAdjustUpValue(int gainIndex, int value, RealTimeGainAdjustmentDataSet.GainRates gainRate)
        {
            // Same saving rule as GainAdjustDownValue: the first adjustment in either direction
            // records the starting level.
            if (levelData[gainIndex] == -1)
            {
                // 設定値Lvを退避させる
                levelData[gainIndex] = value;
            }

            // upValue and upValue10 come from this gain's settings entry and are written to its
            // setting device address.
            try
            {
                // ゲインの倍率が一倍であれば、
                if (gainRate == RealTimeGainAdjustmentDataSet.GainRates.Single)
                {
                    //(+1)書き込み
                    usb.WriteLongData(atlList_[gainIndex].deviceTypeSetting, atlList_[gainIndex].deviceNoSetting, atlList_[gainIndex].upValue);
                }
                else
                {
                    //(+10)書き込み
                    usb.WriteLongData(atlList_[gainIndex].deviceTypeSetting, atlList_[gainIndex].deviceNoSetting, atlList_[gainIndex].upValue10);
                }
            }
            catch (UsbException)
            {
            }

            // Waits REFLECTION_WAIT_TIME whether or not the write succeeded.
            System.Threading.Thread.Sleep(REFLECTION_WAIT_TIME);
        }

        #endregion

        #region ATLv調整用メソッド：後処理
        /// <summary>
        /// ゲインのパラメータをバックアップ領域から戻す
        /// </summary>
        /// <param name="gainNo">インデックス</param>
        private bool GainNoParameterROM2RAM(int gainNo)
        {
            // okCount counts parameters already transferred and doubles as the array offset; the
            // device address advances by two per value.
            int okCount = 0;
            int sendCount = 15;
            int writeCount = 14;
            int pos_DVCP = 22;
            // gainParaData is a field sized from gainParaCount for this gain, so it still holds
            // the parameters after the method returns.
            gainParaData = new int[gainParaCount[gainNo]];
            int[] sendItem;
            do
            {
                try
                {
                    // Trace for 40 parameters: reads of 15, 15 and then 10 once fewer than 15
                    // remain; the next pass computes 0 and the loop ends.
                    if (gainParaData.Length - okCount < sendCount)
                    {
                        sendCount = gainParaData.Length - okCount;
                    }
                    if (sendCount > 0)
                    {
                        //ゲインパラメーター
                        sendItem = new int[sendCount];
                        //"EEPROMのゲインパラメーターをゲインパラメーターワークへコピーする"
                        usb.ReadLongData(Usb.Usb.DeviceTypes.Eeprom, gainParaStartAddress[gainNo] + okCount * 2, sendCount, sendItem);
                        // Each chunk lands at the same offset in gainParaData as its position in
                        // the device block.
                        Array.Copy(sendItem, 0, gainParaData, okCount, sendCount);
                        okCount += sendCount;
                    }
                }
                catch
                {
                    // Any failure while reading returns false before anything is written back.
                    return false;
                }
            } while (sendCount != 0);

            //DVCPはゲインパラメーターワークのDVCP位置バックアップ値から設定する
            int valueDVCP = usb.ReadLongData(Usb.Usb.DeviceTypes.Eeprom, VPH_EEPROM_TO_RAM_OFFSET + gainParaStartAddress[gainNo] + pos_DVCP * 2);
            // Position 22 is replaced by the value read at the offset address, so the block
            // written below carries that value instead of the one from the EEPROM block; this read
            // is outside any try, so its failure propagates to the caller.
            gainParaData[pos_DVCP] = valueDVCP;

            // Reset so the write loop walks the array again from the start.
            okCount = 0;

            do
            {
                try
                {
                    // Same chunking as the read loop, but 14 values at a time: 40 parameters go
                    // out as 14, 14 and 12.
                    if (gainParaData.Length - okCount < writeCount)
                    {
                        writeCount = gainParaData.Length - okCount;
                    }
                    if (writeCount > 0)
                    {
                        sendItem = new int[writeCount];
                        //ゲインパラメーターを"RAMのゲインパラメータ領域へコピーする"
                        Array.Copy(gainParaData, okCount, sendItem, 0, writeCount);
                        //ゲインパラメーターワーク値の送信
                        usb.WriteLongData(Usb.Usb.DeviceTypes.Eeprom, VPH_EEPROM_TO_RAM_OFFSET + gainParaStartAddress[gainNo] + okCount * 2, writeCount, sendItem);
                        // Writes go to the offset address area, starting at the same relative
                        // position that was read.
                        okCount += writeCount;
                    }
                }
                catch
                {
                    // A failed write returns false after earlier chunks have already been written.
                    return false;
                }
            } while (writeCount != 0);

            return true;
        }

        /// <summary>
        /// 警告・アラーム状態の確認を行う
        /// </summary>
        /// <param name="almWngStatus">警告・アラーム状態の文字列</param>
        /// <returns>状態の確認</returns>
        private bool GetAlmWngStatus(out string almWngStatus)
        {
            GlobalVariableSet gv =GlobalVariableSet.Instance;

            // DeviceStatus reads the alarm and warning logs over the same usb connection.
            DeviceStatus deviceStatus = new DeviceStatus(usb, gv);

            // The status stays empty unless an alarm or warning is found.
            almWngStatus = "";
            string almCause, almMonitor, almCode;
            almCause = almMonitor = almCode = "";
            int almCount = 0;

            try
            {
                //Almログ情報の取得
                deviceStatus.GetDeviceAlarm("AL", out almCause, out almMonitor, out almCode, out almCount);
            }
            catch (Exception)
            {
                // A failed alarm read returns false with an empty status, and the warning log is
                // not read.
                return false;
            }

            string wngCause, wngMonitor, wngCode;
            wngCause = wngMonitor = wngCode = "";
            int wngCount = 0;

            try
            {
                //Wngログ情報の取得
                deviceStatus.GetDeviceAlarm("FL", out wngCause, out wngMonitor, out wngCode, out wngCount);
            }
            catch (Exception)
            {
                return false;
            }

            //警告・アラーム判定
            if (almCount != 0)
            {
                // Alarms take priority: when both counts are non-zero, only the alarm text is
                // reported.
                almWngStatus = LanguageXmlSettings.getValue("WizardStatus09") + string.Format(ALARM_TOOLTIP, almCode, almMonitor);
            }
            else if (wngCount != 0)
            {
                // Warning text is built only when no alarm was counted.
                almWngStatus = LanguageXmlSettings.getValue("WizardStatus22") + string.Format(WARNING_TOOLTIP, wngCode, wngMonitor);
            }

            // true means both logs were read; whether anything was found is shown by almWngStatus
            // being non-empty.
            return true;
        }

        #endregion
    }
}
