/*
 * Opens a saved frequency-spectrum archive and draws it against a spectrum passed in by the
 * caller, as two curves on one graph with a logarithmic frequency axis, shared A/B cursors and a
 * read-only notch-filter comparison panel. The constructor stores the base dataset, its notch view
 * model and its ready-made linear and log arrays. OnInitialized then reads the window-setting XML
 * into specDataStruct, builds the graph and cursors, attaches handlers and fills the combo boxes.
 * The Loaded handler reads the archive into ds, converts its raw buffer into both compare arrays
 * and draws. Later graph-type and amplitude changes go through ds and come back through
 * OnDataChanged, which re-selects combo entries, builds any missing array and redraws. Clicks,
 * arrow buttons and peak search each read both curves, so every cursor holds a base value and a
 * compared value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;

using ZalroRo.Application.Data;
using ZalroRo.Application.Windows.ViewModel.Frequency;
using ZalroRo.Common.Data;
using ZalroRo.Common.Graph;
using ZalroRo.Common.Graph.Lib;
using ZalroRo.Common.Utility;
using ZalroRo.Common.Xml;
using ZalroRo.GraphDataConverter.FrequencySpectrum;
using ZalroRo.SystemCommon;
using ZalroRo.Application.Xml;
using ZalroRo.DataEditingSoftware.WindowSettings.Frequency;
using ZalroRo.DataEditingSoftware.WindowSettings.Frequency.Spectrum;
using ZalroRo.DataEditingSoftware.IOData.Frequency.Spectrum;

using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Controls;
using System.ComponentModel;

using System.IO;
using static ZalroRo.Application.Windows.WindowManager;

namespace ZalroRo.Application.Windows {
    /// <summary>
    /// 変更前スペクトルウィンドウ
    /// </summary>
    public partial class FrequencySpectrumCompareWindow : WindowBase {

        #region 文字列
        /// <summary>周波数[Hz]</summary>
        private readonly string FREQENCY_HZ = LanguageXmlSettings.getValue("commonFrequencyHz");
        /// <summary>リニア軸トルク表示ラベル</summary>
        private readonly string LINEAR_LABEL_TORQ = LanguageXmlSettings.getValue("frequencySpectrumLinearTorqLabel");
        /// <summary>リニア軸速度表示ラベル</summary>
        private readonly string LINEAR_LABEL_VELOCITY = LanguageXmlSettings.getValue("frequencySpectrumLinearVelocityLabel");
        /// <summary>リニア軸偏差表示ラベル</summary>
        private readonly string LINEAR_LABEL_DEVIATION = LanguageXmlSettings.getValue("frequencySpectrumLinearDeviationLabel");
        /// <summary>リニア軸指示表示ラベル</summary>
        private readonly string LINEAR_LABEL_INH = LanguageXmlSettings.getValue("frequencySpectrumLinearINHLabel");
        /// <summary>
        /// Y-axis label for the linear graph when the opened file and the base dataset measure
        /// different target types; setScaleLabel picks it instead of a per-type label.
        /// </summary>
        private readonly string LINEAR_LABEL_PERCENTE = LanguageXmlSettings.getValue("commonUnitPercent");
        /// <summary>対数軸トルク表示ラベル</summary>
        private readonly string LOG_LABEL_TORQ = LanguageXmlSettings.getValue("frequencySpectrumLogTorqLabel");
        /// <summary>対数軸速度表示ラベル</summary>
        private readonly string LOG_LABEL_VELOCITY = LanguageXmlSettings.getValue("frequencySpectrumLogVelocityLabel");
        /// <summary>対数軸偏差表示ラベル</summary>
        private readonly string LOG_LABEL_DEVIATION = LanguageXmlSettings.getValue("frequencySpectrumLogDeviationLabel");
        /// <summary>対数軸指示表示ラベル</summary>
        private readonly string LOG_LABEL_INH = LanguageXmlSettings.getValue("frequencySpectrumLogINHLabel");
        /// <summary>
        /// Y-axis label for the logarithmic graph when the two target types differ, chosen by
        /// setScaleLabel in the same way as the linear percent label.
        /// </summary>
        private readonly string LOG_LABEL_DECIBEL = LanguageXmlSettings.getValue("commonUnitDecibel");

        /// <summary>変更前[ソース]</summary>
        private readonly string COMPARE_SOURCE = LanguageXmlSettings.getValue("CommonSource");
        /// <summary>変更後[デスティ]</summary>
        private readonly string COMPARE_DESTINATION = LanguageXmlSettings.getValue("CommonDestination");

        /// <summary>ファイルエラー</summary>
        private readonly string OPEN_FILE_ERR = LanguageXmlSettings.getValue("commonOpenFileError");
        /// <summary>必須項目の設定ファイルに不備あり</summary>
        private readonly string COMMON_NO_REQUIRED_ITEM_SETTING_FILE_ERROR = LanguageXmlSettings.getValue("commonNoRequiredItemSettingFileError");
        /// <summary>コントロール設定ファイルに不備あり</summary>
        private readonly string COMMON_CONTROL_SETTING_FILE_ERROR = LanguageXmlSettings.getValue("commonControlSettingFileError");
        /// <summary>一括書込みおよび一括読込み中はこの操作を行えません。</summary>
        private readonly string BULKDATA_SENDRECEIVE = LanguageXmlSettings.getValue("commonCantUseForOpenedBulkDataSendReceive");
        #endregion

        #region 定数
        /// <summary>ログのEventId</summary>
        private const int LOG_EVENT_ID = 2816;

        /// <summary>
        /// Legend model that the Loaded handler binds to graphPanel; only its entries 0 and 2 are
        /// filled, with the base title and the opened file's name.
        /// </summary>
        private GraphLegendsViewItem graphLegends_ = new GraphLegendsViewItem();
        #region "ファイル変更点"
        /// <summary>
        /// Everything ReadWindowSettingFile takes from the window-setting XML. The amplitude and
        /// graph-type combo boxes, the peak-search width and the notch panel are all built from it,
        /// so it must be filled before OnInitialized uses any of them.
        /// </summary>
        private struct SpectrumDataStruct {
            /// <summary>
            /// Values from the graph_setting element. frequencyRange starts at INIT_PEAK_RANGE and
            /// is the half-width, in decades of log10 frequency, of the peak search run on a graph
            /// click.
            /// </summary>
            public GraphSetting graphSetting;
            public DisplaySetting displaySetting;
            public MeasurementSetting measurementSetting;
            public NotchFilters NotchFilter;
        }

        private struct GraphSetting {
            /// <summary>枠カラー</summary>
            public string frameColor;
            public Color frmCol;
            /// <summary>FFT窓</summary>
            public int fftwindow;
            /// <summary>ピーク範囲</summary>
            public double frequencyRange;
        }

        /// <summary>
        /// Choices for the display combo boxes, each parsed from one child of display_setting.
        /// Captions and values are parallel arrays split on '|', so item i of one array belongs to
        /// item i of the other.
        /// </summary>
        private struct DisplaySetting {
            public Amplitude amplitude;
            public LineColor linecolor;
            public BackgroundColor backg;
            public Thickness thick;
            public ScreenSwitch screenswitch;
        }
        /// <summary>
        /// Amplitude combo entries. content_caption[i] is the fixed scale value for caption[i], and
        /// -1 marks the auto-scale entry that setAmplitudeSelectionComboBox and the amplitude
        /// handler search for.
        /// </summary>
        private struct Amplitude {
            /// <summary>取りうる値</summary>
            public int[] content_caption;
            public string[] caption;
            public int init_content_no;
        }
        /// <summary>
        /// Line colours. Each '|' separated value is an 'r,g,b' string, and SetColorRgb turns it
        /// into the matching slot of value_color.
        /// </summary>
        private struct LineColor {
            /// <summary>取りうる値</summary>
            public string[] value;
            public Color[] value_color;
            public string[] caption;
            public int initial_value;
        }
        /// <summary>
        /// Background colours, stored in the same layout and parsed in the same way as LineColor.
        /// </summary>
        private struct BackgroundColor {
            /// <summary>取りうる値</summary>
            public string[] value;
            public Color[] value_color;
            public string[] caption;
            public int initial_value;
        }
        /// <summary>
        /// 厚さ
        /// </summary>
        private struct Thickness {
            /// <summary>取りうる値</summary>
            public int[] content_caption;
            public string[] caption;
            public int init_content_no;
        }
        /// <summary>
        /// Graph-type combo entries. Each content_caption item is read from a 'number,unit' pair,
        /// and the number is looked up in graphTypeDictionary when the entry is selected.
        /// </summary>
        private struct ScreenSwitch {
            /// <summary>取りうる値</summary>
            public int[] content_caption;
            /// <summary>取りうる値単位</summary>
            public string[] content_caption_unit;
            public string[] caption;
            public int init_content_no;
        }

        /// <summary>
        /// Measurement-target choices, plus the frequency list that FrequencySpectrumReader parses
        /// from the same settings text.
        /// </summary>
        private struct MeasurementSetting {
            public MeasurementTarget measurementTarget;
            public List<Frequency> Frequencies;
        }
        private struct MeasurementTarget {
            public int[] content_caption;
            public string[] caption;
            public int init_content_no;
        }
        #endregion

        /// <summary>変更前のG.P.A.LのUIデータ部分XMLのnode名</summary>
        private const string XML_ATTRBT_AMPLITUDE = "amplitude";
        /// <summary>変更前のG.P.A.LのUIデータ部分XMLのnode名</summary>
        private const string XML_ATTRBT_FREQUENCY = "frequency";
        /// <summary>変更前のG.P.A.LのUIデータ部分XMLのnode名</summary>
        private const string XML_ATTRBT_LINECOLOR = "line_color";
        /// <summary>変更前のG.P.A.LのUIデータ部分XMLのnode名</summary>
        private const string XML_ATTRBT_BACKCOLOR = "background_color";
        /// <summary>変更前のG.P.A.LのUIデータ部分XMLのnode名</summary>
        private const string XML_ATTRBT_GRAPH_TYPE = "graph_type";
        /// <summary>変更前のG.P.A.LのUIデータ部分XMLのnode名</summary>
        private const string XML_ATTRBT_FFTWINDOW = "fftwindow";
        /// <summary>変更前のG.P.A.LのUIデータ部分XMLのnode名</summary>
        private const string XML_ATTRBT_TARGET_TYPE = "target_type";
        /// <summary>変更前のG.P.A.LのUIデータ部分XMLのnode名</summary>
        private const string XML_ATTRBT_RATED_VALUE = "rated_value";
        /// <summary>変更前のG.P.A.LのUIデータ部分XMLのnode名</summary>
        private const string XML_ATTRBT_DATA_COUNT = "data_count";
        /// <summary>変更前のG.P.A.LのUIデータ部分XMLのnode名</summary>
        private const string XML_ATTRBT_BASEFREQ = "base_freaquency";
        /// <summary>変更前のG.P.A.LのUIデータ部分XMLのnode名</summary>
        private const string XML_ATTRBT_VALUE = "receive_value";
        /// <summary>変更前のG.P.A.LのUIデータ部分XMLのnode名</summary>
        private const string XML_ATTRBT_SEQNO = "sequence_No";

        /// <summary>表示条件node一致指定用Path</summary>
        private const string NODE_PATH_DISP_CONDITION = "spectrumdata/disp_condition";
        /// <summary>スペクトルデータnode一致指定用Path</summary>
        private const string NODE_PATH_SPECTRUM = "spectrumdata/spectrum";
        /// <summary>アイテムnode一致指定用Path</summary>
        private const string NODE_PATH_Item = "spectrumdata/spectrum/item";

        /// <summary>
        /// Maps a colour name from the archive's disp_condition to a WPF colour. Each colour is
        /// keyed by its Colors.X.ToString() form (the #AARRGGBB text), by a Japanese name and by an
        /// English name, so a file written in any of these forms gives the same colour.
        /// </summary>
        private readonly static Dictionary<string, Color> UseColorDic = new Dictionary<string, Color>() 
        { {Colors.Red.ToString(), Colors.Red}, {"赤", Colors.Red}, {"Red", Colors.Red}
        , {Colors.Green.ToString(), Colors.Green}, {"緑", Colors.Green}, {"Green", Colors.Green}
        , {Colors.Blue.ToString(), Colors.Blue}, {"青", Colors.Blue}, {"Blue", Colors.Blue}
        , {Colors.Yellow.ToString(), Colors.Yellow}, {"黄", Colors.Yellow}, {"Yellow", Colors.Yellow}
        , {Colors.Cyan.ToString(), Colors.Cyan}, {"水", Colors.Cyan}, {"Light Blue", Colors.Cyan}
        , {Colors.Purple.ToString(), Colors.Purple}, {"紫", Colors.Purple}, {"Purple", Colors.Purple}
        , {Colors.Black.ToString(), Colors.Black}, {"黒", Colors.Black}, {"Black", Colors.Black}
        , {Colors.White.ToString(), Colors.White}, {"白", Colors.White}, {"White", Colors.White}
        , {"橙", Colors.Orange}, {"Orange", Colors.Orange}, {Colors.Orange.ToString(), Colors.Orange} };
        /// <summary>
        /// Maps the graph_type attribute to GraphTypes, accepting the enum name as well as the
        /// Japanese and English captions.
        /// </summary>
        private readonly static Dictionary<string, FrequencySpectrumDataSet.GraphTypes> UseGraphTypeDic = new Dictionary<string, FrequencySpectrumDataSet.GraphTypes>()
        { {FrequencySpectrumDataSet.GraphTypes.Linear.ToString(), FrequencySpectrumDataSet.GraphTypes.Linear}, {"リニア", FrequencySpectrumDataSet.GraphTypes.Linear}, {"Linear", FrequencySpectrumDataSet.GraphTypes.Linear}
        , {FrequencySpectrumDataSet.GraphTypes.Logarithm.ToString(), FrequencySpectrumDataSet.GraphTypes.Logarithm}, {"対　数", FrequencySpectrumDataSet.GraphTypes.Logarithm}, {"Logarithm", FrequencySpectrumDataSet.GraphTypes.Logarithm} };
        /// <summary>
        /// Maps the target_type attribute to TargetTypes, accepting the enum names as well as the
        /// Japanese and English captions.
        /// </summary>
        private readonly static Dictionary<string, FrequencySpectrumDataSet.TargetTypes> UseTargetTypeDic = new Dictionary<string, FrequencySpectrumDataSet.TargetTypes>()
        { {FrequencySpectrumDataSet.TargetTypes.Torque.ToString(), FrequencySpectrumDataSet.TargetTypes.Torque}, {"トルク", FrequencySpectrumDataSet.TargetTypes.Torque}, {"Torque", FrequencySpectrumDataSet.TargetTypes.Torque}
        , {FrequencySpectrumDataSet.TargetTypes.Velocity.ToString(), FrequencySpectrumDataSet.TargetTypes.Velocity}, {"速度", FrequencySpectrumDataSet.TargetTypes.Velocity}, {"Speed", FrequencySpectrumDataSet.TargetTypes.Velocity}
        , {FrequencySpectrumDataSet.TargetTypes.Deviation.ToString(), FrequencySpectrumDataSet.TargetTypes.Deviation}, {"偏差", FrequencySpectrumDataSet.TargetTypes.Deviation}, {"Deviation", FrequencySpectrumDataSet.TargetTypes.Deviation}
        , {FrequencySpectrumDataSet.TargetTypes.INH.ToString(), FrequencySpectrumDataSet.TargetTypes.INH}, {"INH", FrequencySpectrumDataSet.TargetTypes.INH} };

        /// <summary>画面スイッチカスタム dictionary</summary>
        private static Dictionary<int, int> graphTypeDictionary = new Dictionary<int, int>()
                                                                        { { (int)FrequencySpectrumDataSet.GraphTypes.Linear, (int)FrequencySpectrumDataSet.GraphTypes.Linear },
                                                                          { (int)FrequencySpectrumDataSet.GraphTypes.Logarithm, (int)FrequencySpectrumDataSet.GraphTypes.Logarithm } };

        /// <summary>ピークの初期範囲</summary>
        private const double INIT_PEAK_RANGE = 0.05;

        #endregion

        #region データ
        /// <summary>
        /// Raw integer spectrum from the opened file; before the file is read it is a 32-element
        /// zero placeholder. The converter turns it into linearGraphData_ and logGraphData_, and
        /// dataChanged uses it again to build a missing array.
        /// </summary>
        private int[] saveBuffer;
        /// <summary>
        /// Set only after Read_Xmlfile has filled saveBuffer and both compare arrays. Until then
        /// drawGraph clears the curves and draws an empty panel.
        /// </summary>
        private bool isfftSumBufferValid;

        /// <summary>
        /// Base curve, series 0 (red), filled by drawGraph from the arrays passed to the
        /// constructor.
        /// </summary>
        private MultiDeltaData graphData;
        /// <summary>
        /// Compared curve, series 1 (green), filled by drawGraph from the arrays converted from the
        /// opened file.
        /// </summary>
        private MultiDeltaData graphDataC;
        /// <summary>
        /// Logarithmic frequency axis. Start and Span are in decades, and SyncXScale sets Span from
        /// the file's maximum frequency.
        /// </summary>
        private LogScale xScale;
        /// <summary>
        /// Amplitude axis. setScrollSpan rescales it, and the scroll bar and the amplitude combo
        /// box move its Start.
        /// </summary>
        private Scale2 yScale;

        /// <summary>
        /// Dataset of the opened file, created in CreateDataSetInstance. Its change notifications
        /// arrive in OnDataChanged, and its GraphType decides which arrays are drawn.
        /// </summary>
        private FrequencySpectrumDataSet ds;
        /// <summary>
        /// Dataset passed in for the base curve. This window reads its base frequency, target type
        /// and unit and does not write to it.
        /// </summary>
        private FrequencySpectrumDataSet baseds;

        /// <summary>
        /// Cursor A/B helper bound to ds.CursorData. Its SelectedCursor decides which graph cursor
        /// a click or an arrow button moves; with no cursor selected, both do nothing.
        /// </summary>
        private GraphCursorControlForPeak cursor;

        /// <summary>
        /// Read-only notch-panel model for the opened file. Read_Xmlfile fills it with comparison
        /// data against notchFilterbaseVm_.
        /// </summary>
        private NotchFilterPanelViewItem notchFilterVm_;
        private NotchFilterPanelViewItem notchFilterbaseVm_;

        #region ファイルオープン用
        /// <summary>
        /// Archive path from the constructor. It is read only in the Loaded handler, so a bad file
        /// closes the window after it has been shown.
        /// </summary>
        private string openXmlFile;
        private string basetitle;
        /// <summary>
        /// Filled by ReadWindowSettingFile at the start of OnInitialized, before any combo box,
        /// handler or peak search reads it.
        /// </summary>
        private SpectrumDataStruct specDataStruct;
        #endregion

        #region GraphDataConverter
        /// <summary>
        /// Created for each file in Read_Xmlfile and disposed in OnClosed through
        /// DisposeGraphDataConverter.
        /// </summary>
        private FrequencySpectrumDataConverter graphDataConverter_ = null;
        #endregion

        #region graph data
        /// <summary>
        /// Compare-curve arrays converted from saveBuffer. They stay null until a file is read, and
        /// dataChanged builds a missing one when the graph type changes.
        /// </summary>
        private double[] linearGraphData_ = null;
        private double[] logGraphData_ = null;

        /// <summary>
        /// Base-curve arrays from the constructor. They are drawn as they are and never converted
        /// here.
        /// </summary>
        private double[] linearGraphbaseData_ = null;
        private double[] logGraphbaseData_ = null;
        #endregion
        #endregion

        /// <summary>
        /// InitializeComponent can raise OnInitialized, which reads these fields through
        /// ReadWindowSettingFile, setGraphArea and the base notch model. That is why every argument
        /// is stored before it is called.
        /// </summary>
        public FrequencySpectrumCompareWindow(FrequencySpectrumDataSet dsbase, NotchFilterPanelViewItem notchbaseVm_, double[] baselineardata_, double[] baselogdata_, string filepath, string baseTitle)
            : base() {
            openXmlFile = filepath;
            basetitle = baseTitle;
            baseds = dsbase;

            notchFilterbaseVm_ = notchbaseVm_;

            linearGraphbaseData_ = baselineardata_;
            logGraphbaseData_ = baselogdata_;

            InitializeComponent();
        }

        #region Overrides of WindowBase
        /// <summary>
        /// Control-visibility file for this window, given as a path relative to the working
        /// directory.
        /// </summary>
        protected override Uri CtrlVisibilityFile {
            get { return new Uri(@"./Visibilities/SampleVisibilities.xml", UriKind.Relative); }
        }

        protected override string getExtWindowKey() {
            return @"extCharForFrequencySpectrum";
        }

        /// <summary>
        /// Creates the dataset for the opened file and the cursor helper bound to its cursor data.
        /// ds and cursor stay null until the base class calls this.
        /// </summary>
        protected override DataSet CreateDataSetInstance() {
            ds = new FrequencySpectrumDataSet();
            cursor = new GraphCursorControlForPeak(ds.CursorData);
            return ds;
        }

        protected override WindowManager.Types WindowType() {
            return WindowManager.Types.FrequencySpectrum;
        }

        /// <summary>
        /// データセットの初期化時の処理
        /// </summary>
        /// <param name="data">該当データセット</param>
        protected override void InitializeDataSet(DataSet data) {
        }

        /// <summary>
        /// データ変更時の処理を記述
        /// </summary>
        /// <param name="data">該当データセット</param>
        /// <param name="chgVar">変更された変数情報</param>
        ///
        protected override void OnDataChanged(DataSet data, Object chgVar) {
            var cd = data as FrequencySpectrumDataSet;
            var chgData = chgVar as DataIndex;
            // Only DataIndex changes are handled; any other change object is ignored.
            if (chgData == null) {
                return;
            }

            // Routes by id. An id with at least one underscore and a 'cursor' prefix refreshes the
            // cursor panel; an id with no underscore goes to dataChanged; other underscored ids
            // are ignored. For example 'cursor_A' goes to cursorDataChanged with subId 'A', and
            // 'GraphType' goes to dataChanged.
            string[] splittedText = chgData.Id.Split('_');
            if (splittedText.Length >= 2) {
                if (splittedText[0] == "cursor") {
                    cursorDataChanged(cd, chgData, splittedText[1]);
                }
            } else {
                dataChanged(cd, chgData);
            }
        }

        private void dataChanged(FrequencySpectrumDataSet cd, DataIndex dataIndex) {
            var id = dataIndex.Id;
            var good = true;
            // An id ending in '2' is handled as the same variable with good set to false. That
            // skips re-selecting the combo box but still redraws, so 'GraphType2' runs the
            // GraphType case without calling setIntComboBox.
            if (id.Substring(id.Length - 1, 1) == "2") {
                good = false;        // GPAL
                id = id.Substring(0, id.Length - 1);
            }
            switch (id) {
                // A new scale string re-selects the matching amplitude combo entry (only when good
                // is set) and then redraws with the new scale.
                case "ScaleString":
                    if (good) {
                        setAmplitudeSelectionComboBox(cd);
                    }
                    drawGraph();
                    break;
                // MaxFrequency, the two colours, LineType and TargetType need no action in this
                // window.
                case "MaxFrequency":
                    break;
                case "GraphColor":
                    break;
                case "GraphAreaColor":
                    break;
                case "GraphType":
                    if (good) {
                        setIntComboBox(screenSwitchSelectionComboBox, graphTypeDictionary, (int)cd.GraphType);
                    }

                    // Builds the array for the new type only if it is still missing. The linear
                    // array is built only when the type is Linear; in every other case the log
                    // array is built if it is absent. Read_Xmlfile already builds both, so this
                    // matters only when one is missing.
                    if ((graphDataConverter_ != null) && (saveBuffer != null)) {
                        if ((linearGraphData_ == null) && (ds.GraphType == FrequencySpectrumDataSet.GraphTypes.Linear)) {
                            graphDataConverter_.ToLinearGraphData(saveBuffer, ref linearGraphData_);
                        }
                        else if (logGraphData_ == null) {
                            graphDataConverter_.ToLogGraphData(saveBuffer, ref logGraphData_);
                        }
                    }

                    // The label is set before drawing so that the redraw already shows the label
                    // for the new graph type.
                    setScaleLabel();
                    drawGraph();
                    break;
                case "LineType":
                    break;
                case "TargetType":
                    break;
            }
        }

        /// <summary>
        /// Selects the amplitude entry that matches ds. Auto scale picks the -1 entry. A fixed
        /// ScaleValue picks the entry with that value; if none matches, it falls back to the -1
        /// entry and turns auto scale back on. Example: content_caption [-1,1,5,10] with ScaleValue
        /// 5 selects index 2, and with ScaleValue 7 it selects index 0 and sets auto. With no -1
        /// entry, the selection is left as it was.
        /// </summary>
        private void setAmplitudeSelectionComboBox(FrequencySpectrumDataSet cd) {
            ComboBox cb = amplitudeSelectionComboBox;
         
            if (cd.IsAutoScale == true) {
                for (int i = 0; i < specDataStruct.displaySetting.amplitude.content_caption.Count(); i++) {
                    if (specDataStruct.displaySetting.amplitude.content_caption[i] == -1) {
                        cb.SelectedIndex = i;
                        break;
                    }
                }
            } else {
                // logFlg is set to 1 once an entry with the fixed scale value has been found,
                // which skips the fallback to auto.
                int logFlg = 0;
                for (int i = 0; i < specDataStruct.displaySetting.amplitude.content_caption.Count(); i++) {
                    if (specDataStruct.displaySetting.amplitude.content_caption[i] == cd.ScaleValue) {
                        cb.SelectedIndex = i;
                        logFlg = 1;
                        break;
                    }
                }
                if (logFlg == 0) {
                    for (int i = 0; i < specDataStruct.displaySetting.amplitude.content_caption.Count(); i++) {
                        if (specDataStruct.displaySetting.amplitude.content_caption[i] == -1) {
                            cb.SelectedIndex = i;
                            cd.SetIsAutoScale(true);
                            break;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// コンボボックスの表示選択
        /// </summary>
        /// <param name="comboBox">ComboBoxのインスタンス</param>
        /// <param name="dic">連想配列</param>
        /// <param name="sel">値</param>
        private void setIntComboBox(System.Windows.Controls.ComboBox comboBox, Dictionary<int, int> dic, int sel) {
            // Each key is used as the combo index and each value as the graph-type number to
            // match. The first key whose value equals sel is selected; if none matches, index 0 is
            // selected.
            foreach (int key in dic.Keys) {
                if (dic[key] == sel) {
                    comboBox.SelectedIndex = key;
                    return;
                }
            }
            comboBox.SelectedIndex = 0;
        }
        private void cursorDataChanged(FrequencySpectrumDataSet cd, DataIndex dataIndex, string subId) {
            // Recolours and refreshes the cursor panel from ds.CursorData, whatever cursor field
            // or subId changed.
            cursor.SetColors();
            cursor.SetValues();
        }
        #endregion
        #region Overrides of WindowBase
        protected override void OnControlChanged(DataSet data, Control chgCtrl) {
        }
        #endregion

        #region ファイルオープン処理
        /// <summary>
        /// スペクトルデータ構造体に読み込みファイルの情報を保存
        /// </summary>
        /// <returns></returns>
        protected int ReadWindowSettingFile() {
            // Result code: 0 on success; -1 when a section had none of its tracked attributes; -2
            // when a value could not be parsed or was out of range; -9 on any exception or a
            // settings-reader error. -1 is set only while ret is still 0, but a later -2 or -9
            // overwrites it. OnInitialized shows a different message for each negative code.
            int ret = 0;
            // Bit set of the attributes found in the element being parsed: 1 content_caption or
            // value, 2 caption, 4 the initial index. It is reset for each element.
            int loadOK = 0;

            try {
                specDataStruct = new SpectrumDataStruct();
                // The same settings text is parsed here into a DOM and again further down by
                // FrequencySpectrumReader.
                string xmldata = getSettingsFile();
                XmlDocument xmldoc = XmlDocuments.GetXmlDocument(xmldata);

                specDataStruct.graphSetting = new GraphSetting();
                specDataStruct.graphSetting.frequencyRange = INIT_PEAK_RANGE;   //xmlにない情報：ピークの範囲


                // Attributes of every graph_setting element overwrite the defaults in turn;
                // unknown attribute names are ignored.
                foreach (XmlNode graphNode in xmldoc.GetElementsByTagName("graph_setting")) {
                    foreach (XmlAttribute graph_attr in graphNode.Attributes) {
                        string str;
                        int num;

                        switch (graph_attr.Name) {
                            case "frameColor":
                                specDataStruct.graphSetting.frameColor = LanguageXmlSettings.getTranslatedValue(graph_attr);
                                // A colour that does not parse marks the file as -2, but the raw
                                // string is still kept in frameColor.
                                if (SetColorRgb(specDataStruct.graphSetting.frameColor, ref specDataStruct.graphSetting.frmCol) < 0) {
                                    ret = -2;
                                }
                                break;

                            case XML_ATTRBT_FFTWINDOW:
                                str = LanguageXmlSettings.getTranslatedValue(graph_attr);
                                // fftwindow must be an integer. It is checked against bounds 0 and
                                // 3 with default 0, and whatever the check returns is stored, even
                                // when the check reports a failure.
                                if (int.TryParse(str, out num)) {
                                    int val = 0;
                                    if (!CheckValue.CheckMinMaxValue(num, 0, 3, 0, out val)) {
                                        ret = -2;
                                    }
                                    specDataStruct.graphSetting.fftwindow = val;
                                }
                                else {
                                    ret = -2;
                                }
                                break;

                            case "frequencyRange":
                                str = LanguageXmlSettings.getTranslatedValue(graph_attr);
                                double value;
                                // frequencyRange must be a double. It is checked against bounds 0
                                // and 100 with default INIT_PEAK_RANGE. A value that is not a
                                // number leaves the default 0.05 in place and marks the file as
                                // -2.
                                if (double.TryParse(str, out value)) {
                                    double checkVal = 0;
                                    if (!CheckValue.CheckMinMaxDoubleValue(value, 0, 100, INIT_PEAK_RANGE,
                                        out checkVal)) {
                                        ret = -2;
                                    }
                                    specDataStruct.graphSetting.frequencyRange = checkVal;
                                }
                                else {
                                    ret = -2;
                                }
                                break;
                            default:
                                break;
                        }
                    }
                    specDataStruct.graphSetting.frmCol = new Color();
                    specDataStruct.graphSetting.frmCol.A = System.Convert.ToByte(255);
                    specDataStruct.graphSetting.frmCol.R = (byte)specDataStruct.graphSetting.frameColor[0];
                    specDataStruct.graphSetting.frmCol.G = (byte)specDataStruct.graphSetting.frameColor[1];
                    specDataStruct.graphSetting.frmCol.B = (byte)specDataStruct.graphSetting.frameColor[2];
                }

                // The display sub-structs are reset even when no display_setting element exists.
                // Their array fields stay null until the matching attribute has been read.
                specDataStruct.displaySetting = new DisplaySetting();
                specDataStruct.displaySetting.amplitude = new Amplitude();
                specDataStruct.displaySetting.linecolor = new LineColor();
                specDataStruct.displaySetting.backg = new BackgroundColor();
                specDataStruct.displaySetting.thick = new Thickness();
                specDataStruct.displaySetting.screenswitch = new ScreenSwitch();

                foreach (XmlNode disptNode in xmldoc.GetElementsByTagName("display_setting")) {
                    // Children are matched by element name. Each case resets loadOK and then
                    // parses content_caption, caption and the initial index for its combo box.
                    foreach (XmlNode node in disptNode.ChildNodes) {
                        switch (node.Name) {
                            case XML_ATTRBT_AMPLITUDE:
                                loadOK = 0;
                                foreach (XmlAttribute amplitude_attr in node.Attributes) {
                                    string str;
                                    string[] strbuf;
                                    int num;

                                    switch (amplitude_attr.Name) {
                                        case "content_caption":
                                            str = LanguageXmlSettings.getTranslatedValue(amplitude_attr);
                                            // Values are separated by '|' and must be integers, so
                                            // '-1|1|5' becomes [-1,1,5]. A slot that is not an
                                            // integer stays 0 and marks the file as -2.
                                            strbuf = str.Split('|');
                                            specDataStruct.displaySetting.amplitude.content_caption = new int[strbuf.Count()];
                                            for (int count = 0; count < strbuf.Count(); count++) {
                                                if (int.TryParse(strbuf[count], out num)) {
                                                    specDataStruct.displaySetting.amplitude.content_caption[count] = num;
                                                }
                                                else {
                                                    ret = -2;
                                                }
                                            }
                                            loadOK |= 1;
                                            break;

                                        case "caption":
                                            str = LanguageXmlSettings.getTranslatedValue(amplitude_attr);
                                            specDataStruct.displaySetting.amplitude.caption = str.Split('|');
                                            loadOK |= 2;
                                            break;

                                        case "init_content_no":
                                            str = LanguageXmlSettings.getTranslatedValue(amplitude_attr);
                                            if (int.TryParse(str, out num)) {
                                                // A negative initial index is stored as 0 and marks
                                                // the file as -2. An index above the caption count
                                                // is not checked here.
                                                if (num >= 0) {
                                                    specDataStruct.displaySetting.amplitude.init_content_no = num;
                                                }
                                                else {
                                                    specDataStruct.displaySetting.amplitude.init_content_no = 0;
                                                    ret = -2;
                                                }
                                            }
                                            else {
                                                ret = -2;
                                            }
                                            loadOK |= 4;
                                            break;
                                    }
                                }
                                // Missing-section check: the result becomes -1 only when none of
                                // the three bits is set and no earlier error was recorded. A
                                // single attribute present is enough to pass.
                                if ((ret == 0) && ((loadOK & 7) == 0)) {
                                    ret = -1;
                                }
                                break;
                            case XML_ATTRBT_LINECOLOR:
                                loadOK = 0;
                                foreach (XmlAttribute line_color_attr in node.Attributes) {
                                    string str;
                                    int num;

                                    switch (line_color_attr.Name) {
                                        case "value":
                                            str = LanguageXmlSettings.getTranslatedValue(line_color_attr);
                                            // Each '|' separated entry is an 'r,g,b' triple, and
                                            // SetColorRgb writes it into the parallel value_color
                                            // array. A bad triple marks the file as -2.
                                            specDataStruct.displaySetting.linecolor.value = str.Split('|');
                                            int maxcount = specDataStruct.displaySetting.linecolor.value.Count();
                                            specDataStruct.displaySetting.linecolor.value_color = new Color[maxcount];
                                            for (int count = 0; count < maxcount; count++) {
                                                if (SetColorRgb(specDataStruct.displaySetting.linecolor.value[count], ref specDataStruct.displaySetting.linecolor.value_color[count]) < 0) {
                                                    ret = -2;
                                                }
                                        }
                                            loadOK |= 1;
                                            break;

                                        case "caption":
                                            str = LanguageXmlSettings.getTranslatedValue(line_color_attr);
                                            specDataStruct.displaySetting.linecolor.caption = str.Split('|');
                                            loadOK |= 2;
                                            break;

                                        case "initial_value":
                                            str = LanguageXmlSettings.getTranslatedValue(line_color_attr);
                                            if (int.TryParse(str, out num)) {
                                                if (num >= 0) {
                                                    specDataStruct.displaySetting.linecolor.initial_value = num;
                                                }
                                                else {
                                                    specDataStruct.displaySetting.linecolor.initial_value = 0;
                                                    ret = -2;
                                                }
                                            }
                                            else {
                                                ret = -2;
                                            }
                                            break;
                                    }
                                }
                                // initial_value sets no bit, so this section's missing check uses
                                // mask 3 (value and caption only).
                                if ((ret == 0) && ((loadOK & 3) == 0)) {
                                    ret = -1;
                                }
                                break;
                            case XML_ATTRBT_BACKCOLOR:
                                loadOK = 0;
                                foreach (XmlAttribute backg_attr in node.Attributes) {
                                    string str;
                                    int num;

                                    switch (backg_attr.Name) {
                                        case "value":
                                            str = LanguageXmlSettings.getTranslatedValue(backg_attr);
                                            // Background colours are parsed like line_color: one
                                            // 'r,g,b' triple per '|' separated entry, converted
                                            // into value_color.
                                            specDataStruct.displaySetting.backg.value = str.Split('|');
                                            int maxcount = specDataStruct.displaySetting.backg.value.Count();
                                            specDataStruct.displaySetting.backg.value_color = new Color[maxcount];
                                            for (int count = 0; count < maxcount; count++) {
                                                if (SetColorRgb(specDataStruct.displaySetting.backg.value[count], ref specDataStruct.displaySetting.backg.value_color[count]) < 0) {
                                                    ret = -2;
                                                }
                                            }
                                            loadOK |= 1;
                                            break;

                                        case "caption":
                                            str = LanguageXmlSettings.getTranslatedValue(backg_attr);
                                            specDataStruct.displaySetting.backg.caption = str.Split('|');
                                            loadOK |= 2;
                                            break;

                                        case "initial_value":
                                            str = LanguageXmlSettings.getTranslatedValue(backg_attr);
                                            if (int.TryParse(str, out num)) {
                                                if (num >= 0) {
                                                    specDataStruct.displaySetting.backg.initial_value = num;
                                                }
                                                else {
                                                    specDataStruct.displaySetting.backg.initial_value = 0;
                                                    ret = -2;
                                                }
                                            }
                                            else {
                                                ret = -2;
                                            }
                                            break;
                                    }
                                }
                                // As with line_color, initial_value sets no bit here, so the check
                                // uses mask 3.
                                if ((ret == 0) && ((loadOK & 3) == 0)) {
                                    ret = -1;
                                }
                                break;
                            case "thickness":
                                loadOK = 0;
                                foreach (XmlAttribute amplitude_attr in node.Attributes) {
                                    string str;
                                    string[] strbuf;
                                    int num;

                                    switch (amplitude_attr.Name) {
                                        case "content_caption":
                                            str = LanguageXmlSettings.getTranslatedValue(amplitude_attr);
                                            // Thickness values are integers separated by '|'. Each
                                            // one is checked against bounds 0 and 2 with default
                                            // 0, and the checked value is stored.
                                            strbuf = str.Split('|');
                                            specDataStruct.displaySetting.thick.content_caption = new int[strbuf.Count()];
                                            for (int count = 0; count < strbuf.Count(); count++) {
                                                if (int.TryParse(strbuf[count], out num)) {
                                                    int val = 0;
                                                    if (!CheckValue.CheckMinMaxValue(num, 0, 2, 0, out val)) {
                                                        ret = -2;
                                                    }
                                                    specDataStruct.displaySetting.thick.content_caption[count] = val;
                                                }
                                                else {
                                                    ret = -2;
                                                }
                                            }
                                            loadOK |= 1;
                                            break;

                                        case "caption":
                                            str = LanguageXmlSettings.getTranslatedValue(amplitude_attr);
                                            specDataStruct.displaySetting.thick.caption = str.Split('|');
                                            loadOK |= 2;
                                            break;

                                        case "init_content_no":
                                            str = LanguageXmlSettings.getTranslatedValue(amplitude_attr);
                                            if (int.TryParse(str, out num)) {
                                                if (num >= 0) {
                                                    specDataStruct.displaySetting.thick.init_content_no = num;
                                                }
                                                else {
                                                    specDataStruct.displaySetting.thick.init_content_no = 0;
                                                    ret = -2;
                                                }
                                            }
                                            else {
                                                ret = -2;
                                            }
                                            loadOK |= 4;
                                            break;
                                    }
                                }
                                if ((ret == 0) && ((loadOK & 7) == 0)) {
                                    ret = -1;
                                }
                                break;
                            case "screen_switch":
                                loadOK = 0;
                                foreach (XmlAttribute amplitude_attr in node.Attributes) {
                                    string str;
                                    string[] strbuf;
                                    int num;

                                    switch (amplitude_attr.Name) {
                                        case "content_caption":
                                            str = LanguageXmlSettings.getTranslatedValue(amplitude_attr);
                                            strbuf = str.Split('|');
                                            specDataStruct.displaySetting.screenswitch.content_caption = new int[strbuf.Count()];
                                            specDataStruct.displaySetting.screenswitch.content_caption_unit = new string[strbuf.Count()];
                                            for (int count = 0; count < strbuf.Count(); count++) {
                                                // Each entry is 'number,unit'. For example '0,a|1,b'
                                                // gives content_caption [0,1] and units ['a','b'].
                                                // An entry without a comma throws on content[1], and
                                                // the outer catch turns that into -9.
                                                string[] content = strbuf[count].Split(',');
                                                if (int.TryParse(content[0], out num)) {
                                                    int val = 0;
                                                    // The number is checked against bounds 0 and 2. It
                                                    // is later used as a graphTypeDictionary key in the
                                                    // graph-type handler.
                                                    if (!CheckValue.CheckMinMaxValue(num, 0, 2, 0, out val)) {
                                                        ret = -2;
                                                    }
                                                    specDataStruct.displaySetting.screenswitch.content_caption[count] = val;
                                                }
                                                else {
                                                    ret = -2;
                                                }
                                                specDataStruct.displaySetting.screenswitch.content_caption_unit[count] = content[1];
                                            }
                                            loadOK |= 1;
                                            break;

                                        case "caption":
                                            str = LanguageXmlSettings.getTranslatedValue(amplitude_attr);
                                            specDataStruct.displaySetting.screenswitch.caption = str.Split('|');
                                            loadOK |= 2;
                                            break;

                                        case "init_content_no":
                                            str = LanguageXmlSettings.getTranslatedValue(amplitude_attr);
                                            if (int.TryParse(str, out num)) {
                                                if (num >= 0) {
                                                    specDataStruct.displaySetting.screenswitch.init_content_no = num;
                                                }
                                                else {
                                                    specDataStruct.displaySetting.screenswitch.init_content_no = 0;
                                                    ret = -2;
                                                }
                                            }
                                            else {
                                                ret = -2;
                                            }
                                            loadOK |= 4;
                                            break;
                                    }
                                }
                                if ((ret == 0) && ((loadOK & 7) == 0)) {
                                    ret = -1;
                                }
                                break;
                        }
                    }
                }

                specDataStruct.measurementSetting = new MeasurementSetting();
                specDataStruct.measurementSetting.measurementTarget = new MeasurementTarget();
                foreach (XmlNode disptNode in xmldoc.GetElementsByTagName("measurement_setting")) {
                    foreach (XmlNode node in disptNode.ChildNodes) {
                        switch (node.Name) {
                            case "measurement_target":
                                loadOK = 0;
                                foreach (XmlAttribute amplitude_attr in node.Attributes) {
                                    string str;
                                    string[] strbuf;
                                    int num;

                                    switch (amplitude_attr.Name) {
                                        case "content_caption":
                                            str = LanguageXmlSettings.getTranslatedValue(amplitude_attr);
                                            // Measurement targets are integers separated by '|',
                                            // each checked against bounds 0 and 3. A value that is
                                            // not an integer marks the file as -2.
                                            strbuf = str.Split('|');
                                            specDataStruct.measurementSetting.measurementTarget.content_caption = new int[strbuf.Count()];
                                            for (int count = 0; count < strbuf.Count(); count++) {
                                                if (int.TryParse(strbuf[count], out num)) {
                                                    int val = 0;
                                                    if (!CheckValue.CheckMinMaxValue(num, 0, 3, 0, out val)) {
                                                        ret = -2;
                                                    }
                                                    specDataStruct.measurementSetting.measurementTarget.content_caption[count] = num;
                                                }
                                                else {
                                                    ret = -2;
                                                }
                                            }
                                            loadOK |= 1;
                                            break;

                                        case "caption":
                                            str = LanguageXmlSettings.getTranslatedValue(amplitude_attr);
                                            specDataStruct.measurementSetting.measurementTarget.caption = str.Split('|');
                                            loadOK |= 2;
                                            break;

                                        case "init_content_no":
                                            str = LanguageXmlSettings.getTranslatedValue(amplitude_attr);
                                            if (int.TryParse(str, out num)) {
                                                if (num >= 0) {
                                                    specDataStruct.measurementSetting.measurementTarget.init_content_no = num;
                                                }
                                                else {
                                                    specDataStruct.measurementSetting.measurementTarget.init_content_no = 0;
                                                    ret = -2;
                                                }
                                            }
                                            else {
                                                ret = -2;
                                            }
                                            loadOK |= 4;
                                            break;
                                    }
                                }
                                // Same missing-section rule as the display elements: -1 only when
                                // none of the three attributes was found and nothing failed
                                // before.
                                if ((ret == 0) && ((loadOK & 7) == 0)) {
                                    ret = -1;
                                }
                                break;
                        }
                    }
                }

                try {
                    // The settings text is parsed a second time by FrequencySpectrumReader to get
                    // the frequency list and the notch-filter configuration. A ZalroRoException
                    // here is logged and turns the result into -9.
                    var fftSettings = FrequencySpectrumReader.LoadSettingsFile(xmldata);
                    specDataStruct.measurementSetting.Frequencies = fftSettings.Condition.FrequencyList;
                    specDataStruct.NotchFilter = fftSettings.NotchFilterList;
                } catch (ZalroRoException ex) {
                    // XMLファイルに不備がある場合は読み込まない
                    Logger.ErrorException(LOG_EVENT_ID, ex);
                    ret = -9;
                }
            } catch {
                // Any other exception gives -9. That includes malformed XML and a colour string
                // with fewer than three parts.
                ret = -9;
            }

            return ret;
        }

        /// <summary>
        /// Parses 'r,g,b' into color_val and always sets alpha to 255. Each part must be an integer
        /// from 0 to 255. A part out of range sets its channel to 0, and a part that is not a
        /// number leaves its channel unchanged; either case returns -1, while the other channels
        /// are still set. Example: '255,0,128' gives R255 G0 B128 and returns 0; '300,0,0' gives R0
        /// and returns -1. A string with fewer than three parts throws.
        /// </summary>
        protected int SetColorRgb(string attr_str, ref Color color_val) {
            int conv_atoi;
            int ret = 0;
            color_val.A = System.Convert.ToByte(255);

            string[] colorStr = attr_str.Split(',');
            if (int.TryParse(colorStr[0], out conv_atoi)) {
                if ((conv_atoi < 0) || (conv_atoi > 255)) {
                    color_val.R = System.Convert.ToByte(0);
                    ret = -1;    //  範囲外
                }
                else {
                    color_val.R = System.Convert.ToByte(conv_atoi);
                }
            }
            else {
                ret = -1;        // 数字でない
            }
            if (int.TryParse(colorStr[1], out conv_atoi)) {
                if ((conv_atoi < 0) || (conv_atoi > 255)) {
                    color_val.G = System.Convert.ToByte(0);
                    ret = -1;    //  範囲外
                }
                else {
                    color_val.G = System.Convert.ToByte(conv_atoi);
                }
            }
            else {
                ret = -1;        // 数字でない
            }
            if (int.TryParse(colorStr[2], out conv_atoi)) {
                if ((conv_atoi < 0) || (conv_atoi > 255)) {
                    color_val.B = System.Convert.ToByte(0);   //  範囲外
                    ret = -1;
                }
                else {
                    color_val.B = System.Convert.ToByte(conv_atoi);
                }
            }
            else {
                ret = -1;        // 数字でない
            }
            return ret;
        }
        #endregion

        protected override void OnInitialized(EventArgs e) {
            base.OnInitialized(e);

            // The settings must load first, because every later step reads specDataStruct. Each
            // failure code shows its own message and closes the window before any handler is
            // attached.
            int ret = ReadWindowSettingFile();
            if (ret == -1) {
                MessageBox.Show(COMMON_NO_REQUIRED_ITEM_SETTING_FILE_ERROR, LanguageXmlSettings.SOFTWARE_NAME, MessageBoxButton.OK, MessageBoxImage.Error);
                Close();
                return;
            }
            if (ret == -2) {
                MessageBox.Show(COMMON_CONTROL_SETTING_FILE_ERROR, LanguageXmlSettings.SOFTWARE_NAME, MessageBoxButton.OK, MessageBoxImage.Error);
                Close();
                return;
            }
            // Any other negative code (-9) is reported as a file-open error.
            if (ret < 0) {
                MessageBox.Show(OPEN_FILE_ERR, LanguageXmlSettings.SOFTWARE_NAME, MessageBoxButton.OK, MessageBoxImage.Error);
                Close();
                return;
            }

            WindowBase.UnQuoteControlHeader(Content as FrameworkElement);

            // Reading the archive waits for Loaded. A failure there shows an error and closes the
            // window.
            this.Loaded += WindowBase_Loaded;

            var cd = Data as FrequencySpectrumDataSet;
            // The dataset's cursor data is initialised and synced before the cursor panel reads
            // it.
            cd.CursorData.CursorInitialize(4);

            cursor.Initialize(cursorGrid, cd.CursorData, 0);

            cd.CursorData.SyncValues();

            graphPanel.GraphMouseLeftDown += new GraphEventHandler(GraphMouseLeftButtonDown);
            try {
                // setGraphArea must run before the combo indices below are set. Their handlers
                // rescale graphData and hide cursors 2 and 3, which it creates. If it throws, the
                // message is shown and Close is called.
                setGraphArea();
            } catch (Exception ex) {
                MessageBox.Show(ex.Message, LanguageXmlSettings.SOFTWARE_NAME, MessageBoxButton.OK, MessageBoxImage.Error);
                Close();
            }

            this.amplitudeSelectionComboBox.SelectionChanged += new SelectionChangedEventHandler(amplitudeSelectionComboBox_SelectionChanged);
            this.screenSwitchSelectionComboBox.SelectionChanged += new SelectionChangedEventHandler(screenSwitchSelectionComboBox_SelectionChanged);

            this.closeButton.Click += new RoutedEventHandler(closeButton_Click);
            this.cursorASelectionButton.Click += new RoutedEventHandler(cursorASelectionButton_Click);
            this.cursorBSelectionButton.Click += new RoutedEventHandler(cursorBSelectionButton_Click);
            this.leftMovementButton.Click += new RoutedEventHandler(leftMovementButton_Click);
            this.rightMovementButton.Click += new RoutedEventHandler(rightMovementButton_Click);
            this.toggleButtonPeakSet.Click += new RoutedEventHandler(toggleButtonPeakSet_Click);

            // 長押し対応
            this.leftMovementButton.Delay = 200;
            // Holding an arrow button repeats its click after 200 ms and then every 1 ms, and each
            // repeat steps the cursor one sample.
            this.rightMovementButton.Delay = 200;
            this.leftMovementButton.Interval = 1;
            this.rightMovementButton.Interval = 1;

            // Items are added after the SelectionChanged handlers are attached, so assigning
            // SelectedIndex runs the amplitude and graph-type handlers. Those handlers put the
            // initial scale and graph type into ds.
            foreach (var comboBoxStr in specDataStruct.displaySetting.amplitude.caption) {
                amplitudeSelectionComboBox.Items.Add(comboBoxStr);
            }
            amplitudeSelectionComboBox.SelectedIndex = specDataStruct.displaySetting.amplitude.init_content_no;

            foreach (var comboBoxStr in specDataStruct.displaySetting.screenswitch.caption) {
                screenSwitchSelectionComboBox.Items.Add(comboBoxStr);
            }
            screenSwitchSelectionComboBox.SelectedIndex = specDataStruct.displaySetting.screenswitch.init_content_no;

            // Peak search on click starts switched on.
            toggleButtonPeakSet.IsChecked = true;

            // The notch panel gets its comparison data, and the placeholder buffer is replaced,
            // when Loaded reads the file.
            InitializeNotchFilter(specDataStruct.NotchFilter);
            InitializeBuffer();

            // The base curve starts at and steps by the base dataset's base frequency. The
            // compared curve gets the file's own base frequency in Read_Xmlfile.
            graphData.StartX = baseds.FreqBase;
            graphData.DeltaX = baseds.FreqBase;

            // Shows the gain number selected in the base notch panel.
            var ss = notchFilterbaseVm_.SelectedGain.No;
            GainNoSource.Text = ss.ToString();

            // The source label shows its caption, and on a second line the base dataset's target
            // type and unit.
            measuringSourceLabel.Content = COMPARE_SOURCE + "\r\n" + baseds.TargetTypeString + "[" + baseds.AmplitudeUnit + "]";
        }

        /// <summary>
        /// Gives ds a zero-filled 32-value spectrum until the file is read. isfftSumBufferValid
        /// stays false, so drawGraph plots nothing from it.
        /// </summary>
        private void InitializeBuffer() {
            var size = 32;
            saveBuffer = new int[size];
            ds.SetSpectrumData(saveBuffer, saveBuffer.GetLength(0));
        }
        private void InitializeNotchFilter(NotchFilters notchFilters) {
            // Builds a read-only panel model from the settings' notch configuration, ds's cursor
            // data and the inherited connection, then binds it to the notch panel.
            notchFilterVm_ = new NotchFilterPanelViewItem(true);
            var info = new NotchFilterPanelViewItemInitInfo() {
                Config = notchFilters,
                CursorData = ds.CursorData,
                Connection = connection_,
                Messenger = this,
                IsReadOnly = true
            };
            notchFilterVm_.InitializeCompare(info);

            this.notchFilterPanel.DataContext = this.notchFilterVm_;
        }

        #region ファイルデータの展開・グラフの描画
        /// <summary>
        /// ファイルデータの展開を行うメソッド
        /// </summary>
        private void WindowBase_Loaded(object sender, RoutedEventArgs e) {
            WindowUtility.WindowPosition(this);

            // Legend names: the base title first, then the opened file's name without its
            // directory.
            string[] strFname = new string[2];
            strFname[0] = basetitle;    //base
            strFname[1] = Path.GetFileName(openXmlFile);
            this.graphPanel.DataContext = this.graphLegends_;
            var graphLegnedsViewItem = this.graphPanel.DataContext as GraphLegendsViewItem;
            int count = 0;
            // i steps by 2, so legends 0 and 2 are filled, taking their colours from series 0 and
            // 1. i=0 gives the base title in red (count 0), and i=2 gives the file name in green
            // (count 1).
            for (int i = 0; i < 2 * 2; i += 2) {
                var drawAttr = new GraphAttribute();
                drawAttr.Visible = true;
                drawAttr.Color = graphPanel[0][count].Attribute.Color;

                graphLegnedsViewItem.Legends[i].Name = strFname[count];
                graphLegnedsViewItem.Legends[i].Supplement = "";
                graphLegnedsViewItem.Legends[i].DrawAttribute = drawAttr;
                count++;
            }

            // Rated values for each target type are registered in ds before the file is read.
            ds.SetRatedValue(FrequencySpectrumDataSet.TargetTypes.Torque, 4096 / Math.Sqrt(2));       //定格トルク
            ds.SetRatedValue(FrequencySpectrumDataSet.TargetTypes.Velocity, 18750 / Math.Sqrt(2));    //定格速度
            ds.SetRatedValue(FrequencySpectrumDataSet.TargetTypes.INH, 100);                         //定格指示
            ds.SetRatedValue(FrequencySpectrumDataSet.TargetTypes.Deviation, 100);                   //定格偏差

            // Any exception while reading, parsing or converting the archive is logged and
            // reported as a file error, and the window closes.
            try {
                this.Read_Xmlfile(openXmlFile);
            } catch (Exception ex) {
                Logger.ErrorException(LOG_EVENT_ID, ex);
                // ファイルエラー
                ShowErrorMessage(OPEN_FILE_ERR);
                Close();
                return;
            }

            Title = Title + @"- "  + basetitle + @"- "+ Path.GetFileName(openXmlFile);
            // The destination label uses the target type and unit that Read_Xmlfile has just put
            // into ds.
            measuringDestinationLabel.Content = COMPARE_DESTINATION + "\r\n" + ds.TargetTypeString + @"[" + ds.AmplitudeUnit + "]"; 
            setScaleLabel();

            closeButton.Focus();

            // Graph cursors A and B are placed at the origin; syncCursorDisplay moves them later
            // from the stored cursor values.
            graphPanel.GetCursor(0).Location = new Point(0, 0);
            graphPanel.GetCursor(1).Location = new Point(0, 0);

            // Registration returns serialNumber_, which OnClosed uses to unregister the window.
            WindowManager.Instance.AddManagedWindow(Types.FrequencySpectrum, new ViewModel.WindowStatus(this), out serialNumber_);
        }

        /// <summary>
        /// Builds the graph in a fixed order. Series 0 is the base curve and series 1 the compared
        /// curve; cursors 0 and 1 are A and B, and cursors 2 and 3 mark the peak range. Every
        /// GetCursor and graphPanel[0][n] index elsewhere depends on this order.
        /// </summary>
        private void setGraphArea() {
            graphData = new MultiDeltaData();
            // Both series use a log X, to match the logarithmic axis on which the cursors are
            // placed in log10 units.
            graphData.IsLogX = true;

            graphDataC = new MultiDeltaData();
            graphDataC.IsLogX = true;

            xScale = new LogScale();
            xScale.Div = 10;
            xScale.MaxScaleDiv = 10;
            xScale.MinScaleSpan = 45;
            xScale.ScaleTextWidth = 28;
            xScale.Label = FREQENCY_HZ;
            xScale.Start = 0;
            // The initial X span is log10(10000) = 4 decades, starting at 10^0. SyncXScale later
            // resets it from the file's maximum frequency.
            xScale.Span = Math.Log10(10000);

            yScale = new Scale2();
            yScale.Div = 10;
            yScale.MaxScaleDiv = 10;
            yScale.MinScaleSpan = 0;
            yScale.ScaleTextWidth = 40;
            yScale.Label = LINEAR_LABEL_TORQ;
            // The initial Y range is -2 to 18 until setScrollSpan rescales it from the data.
            yScale.Start = -2d;
            yScale.Span = 20d;
            yScale.DoCalTick = false;
            yScale.IsLastTickLabelVisible = false;

            graphPanel.Initialize(xScale, yScale);

            var graph = new ScrollGroup(xScale, yScale);
            graphPanel.Add(graph);

            var data = new DataGraph(graphData);
            graphPanel[0].Add(data);
            graphPanel[0][0].Attribute.Color = Colors.Red;
            graphPanel[0][0].Attribute.Thickness = 1;
            graphPanel[0][0].Attribute.LineType = GraphAttribute.LineTypes.Solid;

            var data2 = new DataGraph(graphDataC);
            graphPanel[0].Add(data2);
            graphPanel[0][1].Attribute.Color = Colors.Green;
            graphPanel[0][1].Attribute.Thickness = 1;
            graphPanel[0][1].Attribute.LineType = GraphAttribute.LineTypes.Solid;

            yScale.DirectionType = Scale.DirectionTypes.DirectionLEFT;

            graphPanel.LayoutScale();

            // Cursors 0 and 1 use circle symbols for A and B, and cursors 2 and 3 use plus symbols
            // for the peak-range bounds.
            var symbol1 = new Symbol(Symbol.SymbolTypes.Circle);
            symbol1.Attribute.Color = Colors.Lime; // line symbol color is Lime[ライム色]
            var cursorA = new GraphCursor(symbol1, graphPanel[0]);
            graphPanel.AddCursor(cursorA);
            symbol1.Attribute.Color = Colors.Cyan; // line symbol color is Cyan[水色]
            cursorA = new GraphCursor(symbol1, graphPanel[0]);
            graphPanel.AddCursor(cursorA);

            var symbol2 = new Symbol(Symbol.SymbolTypes.SymbolPlus);
            symbol2.Attribute.Color = Colors.Orange; // peak range symbol color is Orange[橙色]
            var cursorB = new GraphCursor(symbol2, graphPanel[0]);
            graphPanel.AddCursor(cursorB);
            symbol2.Attribute.Color = Colors.Orange; // peak range symbol color is Orange[橙色]
            cursorB = new GraphCursor(symbol2, graphPanel[0]);
            graphPanel.AddCursor(cursorB);
        }

        /// <summary>
        /// スケールラベルの設定を行う
        /// </summary>
        private void setScaleLabel() {
            // Chooses the Y label. When the file and the base measure different target types, the
            // unit label (percent or decibel) is used; otherwise the label for that type under the
            // current graph type. A target type not in the switch keeps the current label.
            string label = yScale.Label;       //現在設定されているラベルをデフォルトにする
            if (ds.GraphType == FrequencySpectrumDataSet.GraphTypes.Linear) {
                //本体のグラフタイプがリニアの場合
                if (ds.TargetType != baseds.TargetType) {
                    label = LINEAR_LABEL_PERCENTE;
                }
                else {
                    switch (ds.TargetType) {
                        case FrequencySpectrumDataSet.TargetTypes.Torque:
                            label = LINEAR_LABEL_TORQ;
                            break;
                        case FrequencySpectrumDataSet.TargetTypes.Velocity:
                            label = LINEAR_LABEL_VELOCITY;
                            break;
                        case FrequencySpectrumDataSet.TargetTypes.Deviation:
                            label = LINEAR_LABEL_DEVIATION;
                            break;
                        case FrequencySpectrumDataSet.TargetTypes.INH:
                            label = LINEAR_LABEL_INH;
                            break;
                    }
                }
            }
            else {
                //本体のグラフタイプが対数の場合
                if (ds.TargetType != baseds.TargetType) {
                    label = LOG_LABEL_DECIBEL;
                }
                else {
                    switch (ds.TargetType) {
                        case FrequencySpectrumDataSet.TargetTypes.Torque:
                            label = LOG_LABEL_TORQ;
                            break;
                        case FrequencySpectrumDataSet.TargetTypes.Velocity:
                            label = LOG_LABEL_VELOCITY;
                            break;
                        case FrequencySpectrumDataSet.TargetTypes.Deviation:
                            label = LOG_LABEL_DEVIATION;
                            break;
                        case FrequencySpectrumDataSet.TargetTypes.INH:
                            label = LOG_LABEL_INH;
                            break;
                    }
                }
            }
            yScale.Label = label;
        }

        /// <summary>
        /// リニアグラフの作成
        /// </summary>
        private void drawGraph() {
            // Nothing is drawn before setGraphArea has created the series.
            if (graphData == null) {
                return;
            }
            graphData.Clean();
            graphDataC.Clean();

            // Both series are cleared first, so without a loaded file the panel is drawn empty.
            if (saveBuffer == null || !isfftSumBufferValid) {
                graphPanel.Draw();
                return;
            }
            double[] graphbase;
            double[] graphchange;
            // The arrays follow ds.GraphType. The base arrays from the constructor go to series 0,
            // and the arrays converted from the file go to series 1.
            if (ds.GraphType == FrequencySpectrumDataSet.GraphTypes.Linear) {
                graphbase = linearGraphbaseData_;
                graphchange = linearGraphData_;
            } else {
                graphbase = logGraphbaseData_;
                graphchange = logGraphData_;
            }
            foreach (var data in graphbase) {
                graphData.Add(data, false);
            }
            foreach (var data in graphchange) {
                graphDataC.Add(data, false);
            }

            // The Y range is recomputed from the new points before the panel draws.
            setScrollSpan();

            // draw the graph
            graphPanel.Draw();
        }

        private void RedrawGraphPanel() {
            graphPanel.Draw();
        }

        private void setScrollSpan() {
            // Finds the Y minimum and maximum over both curves. With no points, min stays 1e20 and
            // max stays -1e20, so span comes out negative.
            double min = 1e20, max = -1e20;
            for (int i = 0; i < graphData.Count; ++i) {
                Point p = graphData[i];
                double val = p.Y;
                if (min > val) {
                    min = val;
                }
                if (max < val) {
                    max = val;
                }
            }
            for (int i = 0; i < graphDataC.Count; ++i) {
                Point p = graphDataC[i];
                double val = p.Y;
                if (min > val) {
                    min = val;
                }
                if (max < val) {
                    max = val;
                }
            }

            var span = max - min;
            // Auto scale pads the range by INIT_PEAK_RANGE of the span on each side, so min 2 and
            // max 12 give 1.5 to 12.5. A span of 0 or less uses min to max directly.
            if (ds.IsAutoScale) {
                if (span <= 0) {
                    yScale.SetScaleAndScroll(min, max, 1, mesurementsScrollBar);
                } else {
                    yScale.SetScaleAndScroll(min - INIT_PEAK_RANGE * span, max + INIT_PEAK_RANGE * span, 1, mesurementsScrollBar);
                }
            } else {
                // With a fixed scale, the padded range is passed with ratio = (ScaleValue*10) /
                // (1.1*span). For example ScaleValue 5 and span 10 give 50/11 ≈ 4.55.
                var actualSpan = 1.1 * span;
                if (actualSpan > 0) {
                    var bottomSpan = yScaleSpan();
                    var ratio = bottomSpan / actualSpan;
                    yScale.SetScaleAndScroll(min - INIT_PEAK_RANGE * span, max + INIT_PEAK_RANGE * span, ratio, mesurementsScrollBar);
                } else {
                    // This can happen if the data is empty
                    mesurementsScrollBar.ViewportSize = 1;
                    mesurementsScrollBar.Minimum = 1;
                    mesurementsScrollBar.Maximum = -1;
                }
            }
        }

        /// <summary>
        /// Counts decades by dividing by 10 while the quotient is still above 1. 5000 goes through
        /// 500, 50 and 5, giving span 4; 1000 gives 3; any value up to 10 gives 1.
        /// </summary>
        private void SyncXScale(double freqValue) {
            int span = 1;
            while (freqValue / 10 > 1) {
                freqValue /= 10;
                span++;
            }
            xScale.Span = span;
        }
        #endregion

        #region GraphData Converter
        private void DisposeGraphDataConverter() {
            // The converter is released once, and the field is set to null so that a later call
            // does nothing.
            if (graphDataConverter_ != null) {
                graphDataConverter_.Dispose();
                graphDataConverter_ = null;
            }
        }
        #endregion

        #region UI
        /// <summary>
        /// 「閉じる」ボタン
        /// </summary>
        private void closeButton_Click(Object sender, RoutedEventArgs e) {
            // myClose runs here and again from OnClosing, which Close raises.
            myClose();
            Close();
        }

        protected override void OnClosing(CancelEventArgs e) {
            // Exceptions from base closing or from unloading the panel are swallowed, so the close
            // goes on.
            try {
                base.OnClosing(e);
                myClose();
            } catch { }
        }

        protected override void OnClosed(EventArgs e) {
            // Unregisters with the serial number from Loaded, then releases the converter.
            WindowManager.Instance.RemoveManagedWindow(Types.FrequencySpectrum, serialNumber_);
            DisposeGraphDataConverter();
            base.OnClosed(e);
        }

        /// <summary>
        /// 閉じる時の処理
        /// </summary>
        private void myClose() {
            graphPanel.UnloadPanel();
        }

        /// <summary>
        /// amplitudeComboBoxの値が変更された時のイベント処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void amplitudeSelectionComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e) {
            ComboBox amplitudeComboBox = sender as ComboBox;
            // An entry value of -1 switches to auto scale. Any other value becomes the fixed
            // ScaleValue: the Y span is set to ten times it and the graph is rescaled before auto
            // scale is turned off. No selection also means auto scale. Example: value 5 gives a Y
            // span of 50.
            if (amplitudeComboBox.SelectedIndex != -1) {
                if (specDataStruct.displaySetting.amplitude.content_caption[amplitudeComboBox.SelectedIndex] == -1) {
                    this.ds.SetIsAutoScale(true);
                } else {
                    this.ds.SetScaleValue(specDataStruct.displaySetting.amplitude.content_caption[amplitudeComboBox.SelectedIndex]);
                    yScale.Span = yScaleSpan();
                    resetGraphScale();
                    this.ds.SetIsAutoScale(false);
                }
            } else {
                this.ds.SetIsAutoScale(true);
            }
        }

        private double yScaleSpan() {
            // Y span for a fixed scale is ten times ScaleValue, so 5 gives 50.
            return this.ds.ScaleValue * 10;
        }

        /// <summary>
        /// データの変化でグラフの大きさを調整する
        /// </summary>
        private void resetGraphScale() {
            // Recomputes the scroll range, then places the axis start from the scroll bar as Start
            // = -ViewportSize - Value. A viewport of 50 and a value of -60 give Start 10.
            setScrollSpan();
            yScale.Start = (-mesurementsScrollBar.ViewportSize - mesurementsScrollBar.Value);
        }

        /// <summary>
        /// スクロールバーのスクロールイベント処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void mesurementsScrollBar_Scroll(object sender, ScrollEventArgs e) {
            ScrollBar scrollBar = sender as ScrollBar;
            // Same placement as resetGraphScale, followed by a full redraw.
            yScale.Start = (-scrollBar.ViewportSize - scrollBar.Value);
            drawGraph();
        }

        /// <summary>
        /// screenSwitchComboBoxの値が変更された時のイベント処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void screenSwitchSelectionComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e) {
            ComboBox screenSwitchComboBox = sender as ComboBox;
            // Maps content_caption[sel] through graphTypeDictionary into ds.GraphType. A value not
            // in the dictionary resets the combo to index 0 and sets Linear. Setting the index
            // here runs this handler again whenever the index changes.
            int sel = screenSwitchComboBox.SelectedIndex;
            if (sel != -1) {
                if (graphTypeDictionary.ContainsKey(specDataStruct.displaySetting.screenswitch.content_caption[sel])) {
                    this.ds.SetGraphType((FrequencySpectrumDataSet.GraphTypes)
                       graphTypeDictionary[specDataStruct.displaySetting.screenswitch.content_caption[sel]]);
                }
                else {
                    //連想配列にキーがない場合
                    screenSwitchComboBox.SelectedIndex = 0;

                    this.ds.SetGraphType(FrequencySpectrumDataSet.GraphTypes.Linear);           //リニア
                }
            }
            else {
                screenSwitchComboBox.SelectedIndex = 0;
                this.ds.SetLineType(FrequencySpectrumDataSet.LineTypes.LineThin);
            }
            // After a type change the scale is reset, the peak-range markers are hidden and the
            // cursors are snapped to the new type's points.
            resetGraphScale();
            peakRangeVisOff();    //カーソル範囲消す
            syncCursorDisplay();
        }
        #endregion

        #region カーソル操作
        /// <summary>
        /// カーソルAの選択が変更された時のイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void cursorASelectionButton_Click(Object sender, RoutedEventArgs e) {
            // Hides the previous click's peak-range markers before switching cursor, then re-snaps
            // the cursors.
            peakRangeVisOff();
            cursor.SelectionChangeA();
            syncCursorDisplay();
        }

        /// <summary>
        /// カーソルBの選択が変更された時のイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void cursorBSelectionButton_Click(Object sender, RoutedEventArgs e) {
            peakRangeVisOff();
            cursor.SelectionChangeB();
            syncCursorDisplay();
        }

        /// <summary>
        /// 左押しボタンのクリックイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void leftMovementButton_Click(object sender, RoutedEventArgs e) {
            peakRangeVisOff();
            // Steps the selected cursor one sample towards lower frequency.
            moveCursor(-1);
        }

        /// <summary>
        /// 右押しボタンのクリックイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void rightMovementButton_Click(object sender, RoutedEventArgs e) {
            peakRangeVisOff();
            // Steps the selected cursor one sample towards higher frequency.
            moveCursor(1);
        }

        /// <summary>
        /// ピークセット機能のON/OFF切り替えボタンのクリックイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void toggleButtonPeakSet_Click(object sender, RoutedEventArgs e) {
            // Toggling peak search clears the previous click's range markers and redraws.
            peakRangeVisOff();
            RedrawGraphPanel();
        }

        /// <summary>
        /// カーソルの範囲描画OFF（左右押しボタンで出てくる範囲を消す）
        /// </summary>
        private void peakRangeVisOff() {
            // Cursors 2 and 3 are the peak-range bounds created in setGraphArea.
            var cursorB1 = graphPanel.GetCursor(2);
            var cursorB2 = graphPanel.GetCursor(3);
            cursorB1.Visible = false;
            cursorB2.Visible = false;
        }

        /// <summary>
        /// グラフをクリックした時のイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void GraphMouseLeftButtonDown(Object sender, GraphEventArgs e) {
            // A click does nothing while the base curve has no points, or when no cursor is
            // selected.
            if (graphData.Count <= 0) {
                return;
            }

            int i = 0;
            switch (cursor.SelectedCursor) {
                case selectedCursorTypes.selectedCursorA:
                    i = 0;
                    break;
                case selectedCursorTypes.selectedCursorB:
                    i = 1;
                    break;
                default:
                    return;
            }

            GraphCursor graphCursor = graphPanel.GetCursor(i);
            // Click position in data units, with X converted back from log10 to Hz.
            Point posP = getLinerXPoint(graphCursor, e.DeviceLocation);
            Point pointA1;
            Point pointA2;

            if (toggleButtonPeakSet.IsChecked == true) {
                // カーソルの指定範囲に描画する
                double range = 0;
                // With peak search on, the search window is ±frequencyRange decades around the
                // click. A range of 0.05 at 1000 Hz gives 10^2.95 ≈ 891 Hz to 10^3.05 ≈ 1122 Hz,
                // and cursors 2 and 3 mark those bounds.
                range = specDataStruct.graphSetting.frequencyRange;

                double logX = Math.Log10(posP.X);

                double logX0 = logX - range;
                double logX1 = logX + range;

                double X0 = Math.Pow(10, logX0);
                double X1 = Math.Pow(10, logX1);

                GraphCursor cursorB1 = graphPanel.GetCursor(2);
                GraphCursor cursorB2 = graphPanel.GetCursor(3);
                cursorB1.Location = cursorLocation(new Point(X0, 0));
                cursorB2.Location = cursorLocation(new Point(X1, 0));
                cursorB1.Visible = true;
                cursorB2.Visible = true;

                // Base-curve points inside the window. When there are none, both curves snap to
                // their point nearest the click.
                Point[] pArray = getRangeDataPoint(X0, X1);
                if (pArray.Count() == 0)
                {
                    pointA1 = graphData[graphData.GetIndexFromX(posP.X)];
                    pointA2 = graphDataC[graphDataC.GetIndexFromX(posP.X)];
                }
                else
                {
                    //ピークの振幅値が最大となる値を検索する
                    double ampMax = pArray[0].Y;
                    // Takes the highest base amplitude in the window. On a tie it takes the point
                    // whose frequency is closest to the click, and among equally close points the
                    // first one.
                    int index = 0;
                    for (int n = 0; n < pArray.Count(); n++)
                    {
                        if (pArray[n].Y > ampMax)
                        {
                            ampMax = pArray[n].Y;
                            index = n;
                        }
                    }

                    //最大値と同じ振幅値を持つ位置を集める
                    var tmpArray = new List<int>();
                    for (int n = 0; n < pArray.Count(); n++)
                    {
                        if (pArray[n].Y == pArray[index].Y)
                        {
                            tmpArray.Add(n);
                        }
                    }

                    //複数ある場合はマウスクリックした周波数に近い周波数を選ぶ
                    if (tmpArray.Count() > 1)
                    {
                        //差が最小を求める
                        var difArray = new List<double>();
                        for (int n = 0; n < tmpArray.Count(); n++)
                        {
                            difArray.Add(Math.Abs(posP.X - pArray[tmpArray[n]].X));
                        }

                        double difMin = difArray[0];
                        int difIndex = 0;
                        for (int n = 0; n < difArray.Count(); n++)
                        {
                            if (difArray[n] < difMin)
                            {
                                difMin = difArray[n];
                                difIndex = n;
                            }
                        }

                        index = tmpArray[difIndex];
                    }

                    // Both cursor points come from the peak's frequency, each curve snapping to
                    // its own nearest point.
                    pointA1 = graphData[graphData.GetIndexFromX(pArray[index].X)];
                    pointA2 = graphDataC[graphDataC.GetIndexFromX(pArray[index].X)];
                }

            }
            else {
                // ズーム範囲に描画する
                pointA1 = graphData[graphData.GetIndexFromX(posP.X)];
                pointA2 = graphDataC[graphDataC.GetIndexFromX(posP.X)];
            }

            // Neither point may lie past the last X that both curves have; a point beyond it is
            // pulled back to the shorter curve's end.
            double maxValue = graphData[graphData.Count - 1].X;
            if (maxValue > graphDataC[graphDataC.Count - 1].X) {
                maxValue = graphDataC[graphDataC.Count - 1].X;
            }
            if (pointA1.X > maxValue) {
                pointA1 = graphData[graphData.GetIndexFromX(maxValue)];
            }
            if (pointA2.X > maxValue) {
                pointA2 = graphDataC[graphDataC.GetIndexFromX(maxValue)];
            }

            // Cursor values are ordered base Y, compared Y, base X, compared X, the same layout
            // syncCursorDisplay reads back.
            double[] cursorValues = new double[4];
            cursorValues[0] = pointA1.Y;
            cursorValues[1] = pointA2.Y;
            cursorValues[2] = pointA1.X;
            cursorValues[3] = pointA2.X;
            ds.CursorData.CursorSetValues(i, cursorValues);
            syncCursorDisplay();
            RedrawGraphPanel();
        }

        /// <summary>
        /// X0からX1の範囲の折れ線配列を返す
        /// </summary>
        /// <param name="minX">X0</param>
        /// <param name="maxX">X1</param>
        /// <returns></returns>
        private Point[] getRangeDataPoint(double minX, double maxX) {
            // Indices from GetIndexFromX are adjusted so that each returned point lies within
            // [minX, maxX]. A start below minX moves right and an end above maxX moves left. When
            // both land on one side of the window, the array is empty.
            int startIndex = graphData.GetIndexFromX(minX);
            if (graphData[startIndex].X < minX) {
                startIndex++;
            }

            int endIndex = graphData.GetIndexFromX(maxX);
            if (graphData[endIndex].X > maxX) {
                endIndex--;
            }
            Point[] rangePointArray = new Point[endIndex - startIndex + 1];
            for (int i = startIndex; i <= endIndex; i++) {
                rangePointArray[i - startIndex] = graphData[i];
            }

            return rangePointArray;
        }

        /// <summary>
        /// カーソルの位置を変更する
        /// </summary>
        private void syncCursorDisplay() {
            // Needs cursor 1, so it does nothing until setGraphArea has run.
            if (graphPanel.GetCursor(1) == null) {
                return;
            }
            // With no base data, both cursors are invalidated and deselected.
            if (graphData.Count <= 0) {
                ds.CursorData.CursorValidA = false;
                ds.CursorData.CursorValidB = false;
                cursor.SelectedCursor = selectedCursorTypes.selectedCursorNone;
                RedrawGraphPanel();
                return;
            }

            var cq = ds.CursorData;
            double[,] c;
            // c[row, cursor]: the rows are base Y, compared Y, base X and compared X, and the
            // columns are A and B.
            cq.CursorGetAllValues(out c);

            Point point;

            graphPanel.GetCursor(0).Visible = cq.CursorValidA;
            if (cq.CursorValidA) {
                // Each valid cursor is re-snapped to the nearest point of each curve using its
                // stored compared X. The stored values then match the drawn points after a data or
                // type change. Only the base point moves the visible cursor.
                point = getDataPoint(graphData, c[3, 0]);
                c[0, 0] = point.Y;
                c[2, 0] = point.X;
                graphPanel.GetCursor(0).Location = cursorLocation(point);

                point = getDataPoint(graphDataC, c[3, 0]);
                c[1, 0] = point.Y;
                c[3, 0] = point.X;
            }

            graphPanel.GetCursor(1).Visible = cq.CursorValidB;
            if (cq.CursorValidB) {
                point = getDataPoint(graphData, c[3, 1]);
                c[0, 1] = point.Y;
                c[2, 1] = point.X;

                graphPanel.GetCursor(1).Location = cursorLocation(point);

                point = getDataPoint(graphDataC, c[3, 1]);
                c[1, 1] = point.Y;
                c[3, 1] = point.X;
            }

            cq.CursorSetAllValues(c);

            RedrawGraphPanel();
        }

        /// <summary>
        /// カーソルを１つ左右に移動する
        /// </summary>
        /// <param name="value"></param>
        private void moveCursor(int value) {
            // Steps the selected cursor one base sample left (-1) or right (+1) from its stored
            // base X, without going past the last X that both curves share.
            int i = 0;
            switch (cursor.SelectedCursor) {
                case selectedCursorTypes.selectedCursorA:
                    i = 0;
                    break;
                case selectedCursorTypes.selectedCursorB:
                    i = 1;
                    break;
                default:
                    return;
            }

            double maxValue = graphData[graphData.Count - 1].X;
            if (maxValue > graphDataC[graphDataC.Count - 1].X) {
                maxValue = graphDataC[graphDataC.Count - 1].X;
            }

            double posX = ds.CursorData.CursorGetValue(2, i);

            int j = graphData.GetIndexFromX(posX) + value;
            if (graphData[j].X > maxValue) {
                j--;
            }
            Point pointA1 = graphData[j];

            // On the compared curve the index also steps when the neighbour in that direction is
            // at least as close to the new base X. Example: base X 100, nearest compared point 95,
            // next point 105 with value +1: both differences are 5, so it moves to 105. It is then
            // clamped to the shared end.
            int j_C = graphDataC.GetIndexFromX(pointA1.X);
            double diff_C1 = Math.Abs(graphDataC[j_C].X - pointA1.X);
            double diff_C2 = Math.Abs(graphDataC[j_C + value].X - pointA1.X);
            if (diff_C1 >= diff_C2) {
                j_C += value;
            }
            if (graphDataC[j_C].X > maxValue) {
                j_C--;
            }
            Point pointA2 = graphDataC[j_C];

            // Same value order as a click, so syncCursorDisplay and the cursor panel read it the
            // same way.
            double[] cursorValues = new double[4];
            cursorValues[0] = pointA1.Y;
            cursorValues[1] = pointA2.Y;
            cursorValues[2] = pointA1.X;
            cursorValues[3] = pointA2.X;
            ds.CursorData.CursorSetValues(i, cursorValues);
            graphPanel.GetCursor(i).Location = cursorLocation(pointA1);
            RedrawGraphPanel();
        }

        /// <summary>
        /// 指定された横軸に対して最も近い値が格納された位置の折れ線を返す
        /// </summary>
        /// <param name="graphdata"></param>
        /// <param name="posX"></param>
        /// <returns></returns>
        private Point getDataPoint(MultiDeltaData graphdata, double posX) {
            // Snaps posX to the sample that GetIndexFromX returns, so each cursor value is an
            // actual data point.
            int j = graphdata.GetIndexFromX(posX);
            return graphdata[j];
        }
        
        /// <summary>
        /// 対数軸から、線形グラフの描画で使用する値を取得する
        /// </summary>
        /// <param name="dataPoint"></param>
        /// <returns></returns>
        private Point cursorLocation(Point dataPoint) {
            // Cursor X is drawn in log10 units, so 100 Hz becomes 2. Frequencies below 1 Hz,
            // including 0, are placed at 0, since log10 would be negative or undefined there.
            double value = dataPoint.X;
            if (value >= 1) {
                value = Math.Log10(value);
            } else {
                value = 0.0;
            }

            return new Point(value, dataPoint.Y);
        }
        /// <summary>
        /// 画面の線形表示座標点のXY値を、線形グラフの座標値に変換する
        /// </summary>
        /// <param name="cursor"></param>
        /// <param name="devicePoint"></param>
        /// <returns></returns>
        private Point getLinerXPoint(GraphCursor cursor, Point devicePoint) {
            // Inverse of cursorLocation: a graph X of 2 becomes 100 Hz, and Y passes through
            // unchanged.
            Point p1 = cursor.GraphPoint(devicePoint); // PointFのXにはlog10(X)が格納されている。
            return new Point(Math.Pow(10, p1.X), p1.Y);
        }

        #endregion
        /// <summary>
        /// Read Xml File
        /// </summary>
        private void Read_Xmlfile(string xmlFilePath) {
            // Fills ds from the archive at xmlFilePath; a null path leaves everything unchanged.
            // Every parse failure throws to the Loaded handler, which closes the window.
            XmlDocument doc = new XmlDocument();
            double basefrequency = 0;

            FrequencySpectrumDataSet cd = this.Data as FrequencySpectrumDataSet;

            if (xmlFilePath != null) {
                // The archive is unpacked straight into an XmlDocument; all nodes below are read
                // from that document.
                doc = ArchiverUtility.DecompressZipToXml(xmlFilePath, "YOUR_ARCHIVE_PASSWORD");

                var dispCondition = doc.SelectSingleNode(NODE_PATH_DISP_CONDITION);
                if (dispCondition != null) {
                    double fv;

                    cd.ScaleString = LanguageXmlSettings.getTranslatedValue(dispCondition.Attributes[XML_ATTRBT_AMPLITUDE]);

                    // A frequency that is not a number aborts the whole read.
                    if (!double.TryParse(LanguageXmlSettings.getTranslatedValue(dispCondition.Attributes[XML_ATTRBT_FREQUENCY]), out fv)) {
                        throw new Exception();
                    }

                    cd.MaxFrequency = fv;


                    // Colour names resolve through UseColorDic. An unknown name takes the first
                    // value the dictionary enumerates.
                    if (UseColorDic.ContainsKey(LanguageXmlSettings.getTranslatedValue(dispCondition.Attributes[XML_ATTRBT_LINECOLOR]))) {
                        cd.GraphColor = UseColorDic[LanguageXmlSettings.getTranslatedValue(dispCondition.Attributes[XML_ATTRBT_LINECOLOR])];
                    }
                    else {
                        foreach (var useColorDicInitValue in UseColorDic.Values) {
                            cd.GraphColor = useColorDicInitValue;
                            break;
                        }
                    }

                    if (UseColorDic.ContainsKey(LanguageXmlSettings.getTranslatedValue(dispCondition.Attributes[XML_ATTRBT_BACKCOLOR]))) {
                        cd.GraphAreaColor = UseColorDic[LanguageXmlSettings.getTranslatedValue(dispCondition.Attributes[XML_ATTRBT_BACKCOLOR])];
                    }
                    else {
                        foreach (var useColorDicInitValue in UseColorDic.Values) {
                            cd.GraphAreaColor = useColorDicInitValue;
                            break;
                        }
                    }

                    // The graph type resolves through UseGraphTypeDic and falls back to its first
                    // value the same way.
                    if (UseGraphTypeDic.ContainsKey(LanguageXmlSettings.getTranslatedValue(dispCondition.Attributes[XML_ATTRBT_GRAPH_TYPE]))) {
                        cd.GraphType = UseGraphTypeDic[LanguageXmlSettings.getTranslatedValue(dispCondition.Attributes[XML_ATTRBT_GRAPH_TYPE])];
                    }
                    else {
                        foreach (var useGraphTypeDicInitValue in UseGraphTypeDic.Values) {
                            cd.GraphType = useGraphTypeDicInitValue;
                            break;
                        }
                    }

                    string fftWindowType = string.Empty;
                    // A missing fftwindow attribute passes an empty string to SetFftWindowType.
                    XmlReaderUtility.GetTargetAttribute(dispCondition, XML_ATTRBT_FFTWINDOW, out fftWindowType, "");
                    ds.SetFftWindowType(fftWindowType);

                    // The target type resolves through UseTargetTypeDic and falls back to its
                    // first value the same way.
                    if (UseTargetTypeDic.ContainsKey(LanguageXmlSettings.getTranslatedValue(dispCondition.Attributes[XML_ATTRBT_TARGET_TYPE]))) {
                        cd.TargetType = UseTargetTypeDic[LanguageXmlSettings.getTranslatedValue(dispCondition.Attributes[XML_ATTRBT_TARGET_TYPE])];
                    }
                    else {
                        foreach (var useTargetTypeDicInitValue in UseTargetTypeDic.Values) {
                            cd.TargetType = useTargetTypeDicInitValue;
                            break;
                        }
                    }
                }

                try {
                    // The whole document is also deserialized as FrequencySpectrumData to fill the
                    // notch comparison. Errors are logged and rethrown.
                    var serializer = new XmlSerializer(typeof(FrequencySpectrumData));
                    using (TextReader textReader = new StringReader(doc.OuterXml)) {
                        var fftSetting = (FrequencySpectrumData)serializer.Deserialize(textReader);
                        this.notchFilterVm_.ReflectForCompareData(fftSetting, this.notchFilterbaseVm_);
                    }
                }
                catch (Exception ex) {
                    Logger.ErrorException(LOG_EVENT_ID, ex);
                    throw;
                }

                var spectrum = doc.SelectSingleNode(NODE_PATH_SPECTRUM);
                if (spectrum != null) {
                    // The rated value and the base frequency come from the spectrum element; a
                    // non-numeric value throws.
                    cd.CurrentRatedValue = double.Parse(LanguageXmlSettings.getTranslatedValue(spectrum.Attributes[XML_ATTRBT_RATED_VALUE]));
                    int.Parse(LanguageXmlSettings.getTranslatedValue(spectrum.Attributes[XML_ATTRBT_DATA_COUNT]));
                    basefrequency = double.Parse(LanguageXmlSettings.getTranslatedValue(spectrum.Attributes[XML_ATTRBT_BASEFREQ]));        //ベース波の周波数
                }


                var item = doc.SelectNodes(NODE_PATH_Item);
                // Without any items, the compared curve stays empty and isfftSumBufferValid stays
                // false.
                if (item.Count > 0) {
                    int[] buffer = new int[item.Count];
                    int seqNo = 0;
                    int value = 0;
                    for (int i = 0; i < item.Count; i++) {
                        var ss = item[i];
                        if (!int.TryParse(LanguageXmlSettings.getTranslatedValue(ss.Attributes[XML_ATTRBT_VALUE]), out value) ||
                             !int.TryParse(LanguageXmlSettings.getTranslatedValue(ss.Attributes[XML_ATTRBT_SEQNO]), out seqNo)) {
                            throw new Exception();
                        }

                        // Each value is stored at its sequence number, so the item order in the
                        // file does not matter. A sequence number outside 0..count-1 throws.
                        buffer[seqNo] = value;
                    }

                    cd.FreqBase = basefrequency;

                    this.saveBuffer = buffer;

                    // Cursor A starts at the base frequency on both curves, with zero amplitude.
                    double[] cursorValues = new double[4];
                    cursorValues[0] = 0;
                    cursorValues[1] = 0;
                    cursorValues[2] = cd.FreqBase;
                    cursorValues[3] = cd.FreqBase;

                    graphDataC.StartX = cd.FreqBase;
                    cd.CursorData.CursorSetValues(0, cursorValues);
                    cd.SetSpectrumData(buffer, buffer.GetLength(0));

                    // The converter gets the FFT window type, half the buffer length and the rated
                    // value, so 1024 items give 512. Both arrays are built now, so switching graph
                    // type needs no conversion.
                    graphDataConverter_ = FrequencySpectrumDataConverter.CreateInstance(ds.FftWindowType, buffer.Length / 2, ds.CurrentRatedValue);
                    graphDataConverter_.ToLinearGraphData(this.saveBuffer, ref linearGraphData_);
                    graphDataConverter_.ToLogGraphData(this.saveBuffer, ref logGraphData_);

                    // X-axis span from the file's maximum frequency; for example 5000 gives 4
                    // decades.
                    SyncXScale(cd.MaxFrequency);

                    graphDataC.DeltaX = cd.FreqBase;     // 前スペデータの開始周波数
                    // Only now does drawGraph plot both curves.
                    isfftSumBufferValid = true;
                    drawGraph();
                }
            }
        }

        #region Overrides of WindowBase
        /// <summary>
        /// 機能種別を返す
        /// </summary>
        /// <returns></returns>
        protected override ResourceUtility.Function getFunction() {
            // Function kind reported to the resource lookup; this window reports ALL.
            return ResourceUtility.Function.ALL;
        }
        
        protected override ResourceUtility.FileType getFileTypeGUI() {
            // Resource file types for this window's GUI settings and visibility settings.
            return ResourceUtility.FileType.GUI_FrequencySpectrum;
        }

        protected override ResourceUtility.FileType getFileTypeVIS() {
            return ResourceUtility.FileType.VIS_FrequencySpectrum;
        }

        #endregion
    }
}
