/*
 * Shows a read-only window that overlays two frequency responses, gain and phase against log
 * frequency. One response is passed in by the caller as gain and phase buffers plus notch filter
 * data; the other is decoded from a zip-packed XML file. OnInitialized reads the GUI setting file
 * into the three setting structs and builds both graph panels, each with a primary series and a
 * compare series. The Loaded handler applies defaults, then Read_Xmlfile turns the file's raw
 * speed samples into gain and phase through an FFT converter and draws. Cursor A and B clicks or
 * steps pick matching points on both series and store eight values per cursor in CursorData, which
 * feeds the cursor grid.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using ZalroRo.Common.Graph;
using ZalroRo.Common.Graph.Lib;
using ZalroRo.Common.Data;
using ZalroRo.Common.Utility;
using ZalroRo.Common.Windows;
using ZalroRo.Common.Xml;
using ZalroRo.Application.Xml;
using ZalroRo.Application.Data;
using ZalroRo.Common.Mvvm;
using ZalroRo.Application.Windows.ViewModel;
using ZalroRo.Application.Windows.ViewModel.Frequency;
using ZalroRo.GraphDataConverter;
using ZalroRo.GraphDataConverter.FrequencyResponce;
using IOData = ZalroRo.DataEditingSoftware.IOData.Frequency.Response;
using WindowSettings = ZalroRo.DataEditingSoftware.WindowSettings.Frequency;
using ZalroRo.Application.Usb;

namespace ZalroRo.Application.Windows
{
	/// <summary>
	/// FrequencyResponseCompareWindow.xaml の相互作用ロジック
	/// </summary>
	public partial class FrequencyResponseCompareWindow : WindowBase
	{
		#region Enum

		/// <summary>
		/// Maps the screen-switch combo index to a GraphTypes value: index 0 shows gain and phase,
		/// index 1 shows gain only. screenSwitchSelectionComboBox_SelectionChanged reads it forward
		/// and setIntComboBox searches it by value, so its keys have to match the order in which
		/// OnInitialized adds the combo items.
		/// </summary>
		private static Dictionary<int, int> graphTypeDictionary = new Dictionary<int, int>()
		{
			{ 0, (int)FrequencyResponseMeasurementDataSet.GraphTypes.AmpPhase },
			{ 1, (int)FrequencyResponseMeasurementDataSet.GraphTypes.Amplitude },
		};

		#endregion

		#region 測定データ

		/// <summary>測定データ</summary>
		private class FrequencyResponceMeasurementData
		{
			/// <summary>速度指令値リスト</summary>
			public List<int> SpeedCommandValueList
			{
				get { return speedCommandValueList_; }
			}

			/// <summary>速度フィードバック値リスト</summary>
			public List<int> SpeedFeedbackValueList
			{
				get { return speedFeedbackValueList_; }
			}

			/// <summary>
			/// Each stored measurement keeps its command and feedback samples in two parallel
			/// lists. Read_Xmlfile appends to both in the same step and the FFT step reads index j
			/// from both, so their counts stay equal.
			/// </summary>
			private List<int> speedCommandValueList_ = new List<int>();
			private List<int> speedFeedbackValueList_ = new List<int>();
		}

		#endregion

		#region SettingXmlElement Struct

		/// <summary>表示設定Xml要素用構造体</summary>
		private struct DisplaySettingStruct
		{
			/// <summary>Y軸スケールリスト（表示用）</summary>
			public string[] amplitude_ContentCaption;
			/// <summary>Y軸スケール初期値(cbIndex)</summary>
			public int amplitude_InitContentNo;
			/// <summary>位相表示リスト（表示用）</summary>
			public string[] phase_ContentCaption;
			/// <summary>位相表示初期値(cbIndex)</summary>
			public int phase_InitContentNo;
			/// <summary>表示色リスト</summary>
			public Color[] lineColor_Value;
			/// <summary>表示色リスト（表示用）</summary>
			public string[] lineColor_Caption;
			/// <summary>表示色初期値</summary>
			public int lineColor_InitialValue;
			/// <summary>背景色リスト</summary>
			public Color[] background_Value;
			/// <summary>背景色リスト（表示用）</summary>
			public string[] background_Caption;
			/// <summary>背景色初期値</summary>
			public int background_InitialValue;
			/// <summary>線太さリスト</summary>
			public int[] thickness_ContentCaption;
			/// <summary>線太さリスト（表示用）</summary>
			public string[] thickness_Caption;
			/// <summary>線太さ初期値(cbIndex)</summary>
			public int thickness_InitContentNo;
			/// <summary>画面切替リスト</summary>
			public string[] screenSwitch_ContentCaption;
			/// <summary>画面切替リスト（表示用）</summary>
			public string[] screenSwitch_Caption;
			/// <summary>画面切替初期値(cbIndex)</summary>
			public int screenSwitch_InitContentNo;
		}

		/// <summary>グラフ設定Xml要素用構造体</summary>
		private struct GraphSettingStruct
		{
			/// <summary>振幅周波数グラフ枠色</summary>
			public Color frameSwitch_FrameColorAmplitudePhase;
			/// <summary>周波数振幅グラフ枠色</summary>
			public Color frameSwitch_FrameColorAmplitude;
			/// <summary>窓関数(ContentValue)</summary>
			public int frameSwitch_ContentValue;
			/// <summary>ノッチフィルター再現周波数幅</summary>
			public double frameSwitch_FrequencyRange;
		}

		/// <summary>測定条件設定Xml要素用構造体</summary>
		private struct MeasurementContidionStruct
		{
			/// <summary>測定ゲイン番号リスト（表示用）</summary>
			public int[] measurementGainNo_ContentCaption;
			/// <summary>測定ゲイン番号リスト（値）</summary>
			public int[] measurementGainNo_ContentValue;
			/// <summary>測定ゲイン番号初期値(cbIndex)</summary>
			public int measurementGainNo_InitContentNo;
			/// <summary>ボードタイプ</summary>
			public Usb.Usb.DeviceTypes measurementGainNo_DeviceType;
			/// <summary>ボードナンバー</summary>
			public int measurementGainNo_DeviceNo;
			/// <summary>測定周波数リスト（表示用）</summary>
			public int[] measurementFrequency_ContentCaption;
			/// <summary>測定周波数初期値(cbIndex)</summary>
			public int measurementFrequency_InitContentNo;
			/// <summary>速度指令加算量設定</summary>
			public ValueRangeStruct speedInstructionAmount;
			/// <summary>オフセット量設定</summary>
			public ValueRangeStruct offsetAmount;
			/// <summary>加振時間設定</summary>
			public ValueRangeStruct excitationTime;
			/// <summary>最大振れ回り量許容値設定</summary>
			public ValueRangeStruct maxSwingingPermit;
			/// <summary>測定回数設定</summary>
			public ValueRangeStruct measurementFreq;
		}


		/// <summary>数値設定Xml要素用構造体</summary>
		private struct ValueRangeStruct
		{
			/// <summary>最小値</summary>
			public int minValue;
			/// <summary>最大値</summary>
			public int maxValue;
			/// <summary>初期値</summary>
			public int initValue;
			/// <summary>桁数</summary>
			public int degits;
		}
		#endregion

		#region フィールド

		/// <summary>共通データ</summary>
		private GlobalVariableSet @global;
		/// <summary>ログイベントID</summary>
		private const int LOG_EVENT_ID = 20813;
		/// <summary>周波数応答該当範囲の初期化値</summary>
		private const double INIT_PEAK_RANGE = 0.05;
		/// <summary>各種設定格納用</summary>
		private GraphSettingStruct GRAPH_SETTING;
		/// <summary>各種設定格納用</summary>
		private DisplaySettingStruct DISPLAY_SETTING;
		/// <summary>各種設定格納用</summary>
		private MeasurementContidionStruct MEASUREMENT_CONDITION;
		/// <summary>ノッチフィルタ設定</summary>
		private WindowSettings.NotchFilters notchFilter_;
		/// <summary>設定ファイルパス</summary>
		private readonly string SETTING_FILE = "";
		/// <summary>シリーズ</summary>
		private string series;
		/// <summary>設定ファイルエラー文言</summary>
		private readonly string SETTING_FILE_ERROR = LanguageXmlSettings.getValue("commonControlSettingFileError");
		/// <summary>設定ファイル必須部分エラー文言</summary>
		private readonly string SETTING_FILE_ERROR_CRITICAL = LanguageXmlSettings.getValue("commonNoRequiredItemSettingFileError");
		/// <summary>Hz</summary>
		private readonly string FREQENCY_HZ = LanguageXmlSettings.getValue("commonFrequencyHz");
		/// <summary>測定回数</summary>
		private int numberOfMeasurement;
		/// <summary>FFTデータ有効フラグ</summary>
		private bool isFftDataValid;
		/// <summary>測定データリスト</summary>
		private List<FrequencyResponceMeasurementData> freqRspMesDataList = new List<FrequencyResponceMeasurementData>();
		/// <summary>カーソル</summary>
		private GraphCursorControl cursor;
		/// <summary>ノッチフィルタVM</summary>
		private NotchFilterPanelViewItem notchFilterVm_;
		/// <summary>比較ノッチフィルタVM</summary>
		private NotchFilterPanelViewItem notchFilterbaseVm_;
		/// <summary>Amplitudeグラフデータ</summary>
		private MultiDeltaData ampGraphData;
		/// <summary>Amplitudeグラフデータ(比較用)</summary>
		private MultiDeltaData ampGraphDataC;
		/// <summary>AmplitudeX軸</summary>
		private LogScale ampXScale;
		/// <summary>AmplitudeY軸</summary>
		private Scale2 ampYScale;
		/// <summary>Phaseグラフデータ</summary>
		private MultiDeltaData phGraphData;
		/// <summary>Phaseグラフデータ(比較用)</summary>
		private MultiDeltaData phGraphDataC;
		/// <summary>PhaseX軸</summary>
		private LogScale phXScale;
		/// <summary>PhaseY軸</summary>
		private Scale2 phYScale;
		/// <summary>グラフ凡例</summary>
		private GraphLegendsViewItem graphLegends_ = new GraphLegendsViewItem();
		
		/// <summary>周波数応答測定画面データ</summary>
		private FrequencyResponseMeasurementDataSet ds;
		/// <summary>周波数応答測定画面データ</summary>
		private FrequencyResponseMeasurementDataSet baseds;
		/// <summary>×ｍｌファイルパス</summary>
		private string openXmlFile;
		/// <summary>比較元タイトル</summary>
		private string basetitle;
		/// <summary>グラフデータコンバータ</summary>
		private FrequencyResponceDataConverter graphDataConverter_;
		/// <summary>ゲイングラフデータバッファ</summary>
		private double[] amplGraphDataBuffer_;
		/// <summary>ゲイングラフデータバッファ(比較用)</summary>
		private double[] amplGraphDataCBuffer_;
		/// <summary>位相グラフデータバッファ</summary>
		private double[] phaseGraphDataBuffer_;
		/// <summary>位相グラフデータバッファ(比較用)</summary>
		private double[] phaseGraphDataCBuffer_;

		/// <summary>Xml属性名：振幅</summary>
		private const string XML_ATTRBT_AMPLITUDE = "amplitude";
		/// <summary>Xml属性名：位相</summary>
		private const string XML_ATTRBT_PHASE = "phase";
		/// <summary>Xml属性名：線色</summary>
		private const string XML_ATTRBT_LINECOLOR = "line_color";
		/// <summary>Xml属性名：背景色</summary>
		private const string XML_ATTRBT_BACKCOLOR = "background_color";
		/// <summary>Xml属性名：線太さ</summary>
		private const string XML_ATTRBT_LINEWIDTH = "line_width";
		/// <summary>Xml属性名：グラフ種類</summary>
		private const string XML_ATTRBT_GRAPH_TYPE = "graph_type";
		/// <summary>Xml属性名：窓関数</summary>
		private const string XML_ATTRBT_FFTWINDOW = "fftwindow";
		/// <summary>Xml属性名：測定回数</summary>
		private const string XML_ATTRBT_MEASURING_TIMES = "measuring_times";
		/// <summary>Xml属性名：データ数</summary>
		private const string XML_ATTRBT_DATA_COUNT = "data_count";
		/// <summary>Xml属性名：速度指令値</summary>
		private const string XML_ATTRBT_SPEED_COMMAND = "speed_command_value";
		/// <summary>Xml属性名：速度フィードバック値</summary>
		private const string XML_ATTRBT_SPEED_FEEDBACK = "speed_feedback_value";
		/// <summary>Xmlノードパス：表示条件</summary>
		private const string NODE_PATH_DISP_CONDITION = "frequencyresponsedata/disp_condition";
		/// <summary>比較データ（zip）のパスワード。周波数スペクトル比較画面と同じ値</summary>
		private const string MergeDataName = "YOUR_ARCHIVE_PASSWORD";
		/// <summary>Xmlノードパス：スペクトル</summary>
		private const string NODE_PATH_SPECTRUM = "frequencyresponsedata/spectrum";
		#endregion
		
		/// <summary>
		/// Keeps references to the caller's data set, notch filter view model and gain and phase
		/// arrays; the arrays become the red primary series. The setting file path is built from
		/// the series key and the merged data version folder. OnInitialized reads baseds and these
		/// buffers, so they are assigned before InitializeComponent.
		/// </summary>
		public FrequencyResponseCompareWindow(FrequencyResponseMeasurementDataSet dsbase, NotchFilterPanelViewItem notchbaseVm_, double[] baseamplBuffer_, double[] basephaseBuffer_, string filepath, string baseTitle)
		{
			//共通データ作成
			@global = GlobalVariableSet.Instance;
			// GetGlobalKeyValue returns a boxed false when the key is missing or not a string, and
			// the as-cast then leaves series null.
			series = GetGlobalKeyValue(GlobalVariableSet.GlobalKeys.SERIES) as string;

            //設定ファイルパス作成
            var dataPath = GlobalVariableSet.getMergedWindowSettingInformationRelativePath(GlobalVariableSet.getDataVersion());
            SETTING_FILE = Path.Combine(dataPath, ResourceUtility.GetFileName(ResourceUtility.FileName.Setting, series, ResourceUtility.FUNCTION_ALL, ResourceUtility.FileType.GUI_FrequencyResponse, ResourceUtility.MOTORCLS_ALL, "", true));

			baseds = dsbase;
			notchFilterbaseVm_ = notchbaseVm_;
			amplGraphDataBuffer_ = baseamplBuffer_;
			phaseGraphDataBuffer_ = basephaseBuffer_;
			openXmlFile = filepath;
			basetitle = baseTitle;
			InitializeComponent();
		}

		/// <summary>ウィンドウキーの取得</summary>
		protected override string getExtWindowKey()
		{
			return "extCharForFrequencyResponce";
		}
		
		#region 使用しない物
		protected override Uri CtrlVisibilityFile
		{
			get { return new Uri("./Visibilities/SampleVisibilities.xml", UriKind.Relative); }
		}
		#endregion

		#region オーバーライド：データセット制御
		/// <summary>
		/// Creates the data set and binds the cursor controller to its CursorData in the same step,
		/// so cursor exists whenever ds does; OnInitialized, the click handlers and the notch
		/// filter setup all rely on both.
		/// </summary>
		protected override DataSet CreateDataSetInstance()
		{
			ds = new FrequencyResponseMeasurementDataSet();
			cursor = new GraphCursorControl(ds.CursorData);
			return ds;
		}
		
		protected override void InitializeDataSet(DataSet data)
		{
		}
		
		/// <summary>
		/// Routes change notifications by splitting the DataIndex id on underscores. An id of the
		/// form cursor_&lt;name&gt; goes to cursorDataChanged with the second part, any other id
		/// with two or more parts is dropped, and a single-part id goes to dataChanged.
		/// Notifications without a DataIndex are ignored.
		/// </summary>
		protected override void OnDataChanged(DataSet data, object chgVar)
		{
			FrequencyResponseMeasurementDataSet cd = data as FrequencyResponseMeasurementDataSet;
			DataIndex dataIndex = chgVar as DataIndex;
			if (dataIndex == null)
			{
				return;
			}

			string[] views = dataIndex.Id.Split('_');

			if (views.Length >= 2)
			{
				if (views[0] == "cursor")
				{
					cursorDataChanged(cd, dataIndex, views[1]);
				}
			}
			else
			{
				dataChanged(cd, dataIndex);
			}
		}

		/// <summary>データ変更時の処理</summary>
		private void dataChanged(FrequencyResponseMeasurementDataSet cd, DataIndex dataIndex)
		{
			string id = dataIndex.Id;
			bool isControl1 = true;
			
			// A trailing 2 marks the second control of a pair. For example, ScaleString2 becomes
			// ScaleString with isControl1 false, so the graph is redrawn but the combo box is not
			// resynced from the data set.
			if (id.Substring(id.Length - 1, 1) == "2")
			{
				isControl1 = false;
				id = id.Substring(0, id.Length - 1);
			}

			switch (id)
			{
				case "ScaleString":
					{
						if (isControl1)
						{
							setAmplitudeSelectionComboBox(cd);
						}
						drawGraph();
						break;
					}
				case "PhaseString":
					{
						if (isControl1)
						{
							setPhaseSelectionComboBox(cd);
						}
						drawGraph();
						break;
					}
				case "GraphType":
					{
						if (isControl1)
						{
							setIntComboBox(screenSwitchSelectionComboBox, graphTypeDictionary, (int)cd.GraphType);
						}
						drawGraph();
						break;
					}
				// Line type, color and measurement condition changes need no action in this
				// window.
				case "LineType":
					break;
				case "GraphColor":
				case "GraphAreaColor":
				case "MaxFrequency":
				case "AddAmpSpeed":
				case "AddAmpOffset":
				case "AddAmpTime":
				case "MaxAmp":
				case "MeasuringTimes":
				case "GainNo":
					//ここは以後処理なし
					break;
				default:
					break;
			}
		}
		/// <summary>グラフ上の線を動かした際の処理</summary>
		private void cursorDataChanged(FrequencyResponseMeasurementDataSet cd, DataIndex dataIndex, string subId)
		{
			// Any cursor field change refreshes both the colors and the values of the cursor grid;
			// dataIndex and subId are not consulted.
			cursor.SetColors();
			cursor.SetValues();
		}

		protected override void OnControlChanged(DataSet data, Control chgCtrl)
		{
		}
		#endregion

		#region オーバーライド：読込ファイル制御

		protected override ResourceUtility.Function getFunction()
		{
			return ResourceUtility.Function.ALL;
		}

		protected override ResourceUtility.FileType getFileTypeGUI()
		{
			return ResourceUtility.FileType.GUI_FrequencyResponse;
		}

		protected override ResourceUtility.FileType getFileTypeDAT()
		{
			return ResourceUtility.FileType.DAT_FrequencyResponse;
		}

		protected override ResourceUtility.FileType getFileTypeVIS()
		{
			return ResourceUtility.FileType.VIS_FrequencyResponse;
		}

		protected override ResourceUtility.FileType getFileTypeSTD()
		{
			return ResourceUtility.FileType.Unknown;//使用しない
		}

		#endregion

		#region 設定ファイルの読み込み

		/// <summary>
		/// The setting file must load first because the combo items, frame colors and axis units
		/// set up below all come from DISPLAY_SETTING and GRAPH_SETTING. If it fails, the window
		/// closes before any handler is attached.
		/// </summary>
		protected override void OnInitialized(EventArgs e)
		{
			base.OnInitialized(e);

			//設定ファイルの読み込み
			if (readSettingFile() == false)
			{
				Close();
				return;
			}

			//ヘッダからクオートを除去
			UnQuoteControlHeader(this.Content as FrameworkElement);

			Loaded += new RoutedEventHandler(WindowBase_Loaded);
			amplitudePanel.GraphMouseLeftDown += new GraphEventHandler(GraphMouseLeftButtonDown);
			phasePanel.GraphMouseLeftDown += new GraphEventHandler(GraphMouseLeftButtonDown);
			amplitudeSelectionComboBox.SelectionChanged += new SelectionChangedEventHandler(amplitudeSelectionComboBox_SelectionChanged);
			phaseSelectionComboBox.SelectionChanged += new SelectionChangedEventHandler(phaseSelectionComboBox_SelectionChanged);
			screenSwitchSelectionComboBox.SelectionChanged += new SelectionChangedEventHandler(screenSwitchSelectionComboBox_SelectionChanged);
			closeButton.Click += new RoutedEventHandler(closeButton_Click);
			cursorASelectionButton.Click += new RoutedEventHandler(cursorASelectionButton_Click);
			cursorBSelectionButton.Click += new RoutedEventHandler(cursorBSelectionButton_Click);
			leftMovementButton.Click += new RoutedEventHandler(leftMovementButton_Click);
			rightMovementButton.Click += new RoutedEventHandler(rightMovementButton_Click);
            toggleButtonPeakSet.Click += new RoutedEventHandler(toggleButtonPeakSet_Click);

			// Both step buttons get the same Delay of 200 and Interval of 1, so left and right
			// stepping behave alike.
			leftMovementButton.Delay = 200;
			rightMovementButton.Delay = 200;
			leftMovementButton.Interval = 1;
			rightMovementButton.Interval = 1;
			
			// Captions that parse as integers are added as int items and the rest as strings. The
			// selection handler treats any non-Int32 item as auto scale, so the item type, not its
			// text, decides between fixed and automatic scaling; the phase list below follows the
			// same rule.
			foreach (var s in DISPLAY_SETTING.amplitude_ContentCaption)
			{
				int r;
				if (Int32.TryParse(s, out r))
				{
					amplitudeSelectionComboBox.Items.Add(r);
				}
				else
				{
					amplitudeSelectionComboBox.Items.Add(s);
				} 
			}
			foreach (var s in DISPLAY_SETTING.phase_ContentCaption)
			{
				int r;
				if (Int32.TryParse(s, out r))
				{
					phaseSelectionComboBox.Items.Add(r);
				}
				else
				{
					phaseSelectionComboBox.Items.Add(s);
				}
			}
			
			FrequencyResponseMeasurementDataSet cd = this.Data as FrequencyResponseMeasurementDataSet;
			
			// Eight value slots per cursor match the results array built by the click and step
			// handlers: base and compare gain, their difference, base and compare phase, their
			// difference, then base and compare frequency in hertz.
			cd.CursorData.CursorInitialize(8);
			cursor.Initialize(cursorGrid, cd.CursorData, 0);
			cd.CursorData.SyncValues();
			
			try
			{
				//グラフ表示領域のセットアップ
				setGraphArea(amplitudePanel, out ampGraphData, out ampXScale, out ampYScale);
				// setGraphArea creates series 0 in red and the four cursors; the compare series is
				// then appended as series 1 in green. Index 0 therefore holds the caller's data
				// and index 1 the file's data throughout the window.
				ampGraphDataC = new MultiDeltaData();
				ampGraphDataC.IsLogX = true;

				DataGraph ampCGraph = new DataGraph(ampGraphDataC);
				amplitudePanel[0].Add(ampCGraph);
				amplitudePanel[0][1].Attribute.Color = Colors.Green;
				amplitudePanel[0][1].Attribute.Thickness = 1;
				amplitudePanel[0][1].Attribute.LineType = (GraphAttribute.LineTypes)(-1);
				//単位設定
				string unit;
				if (dictionaryUnitFromGraphType(FrequencyResponseMeasurementDataSet.GraphTypes.AmpPhase, out unit))
				{
					ampYScale.Label = unit;
				}
				amplitudePanel.FrameColor = GRAPH_SETTING.frameSwitch_FrameColorAmplitudePhase;

				setGraphArea(phasePanel, out phGraphData, out phXScale, out phYScale);
				phGraphDataC = new MultiDeltaData();
				phGraphDataC.IsLogX = true;

				DataGraph phCGraph = new DataGraph(phGraphDataC);
				phasePanel[0].Add(phCGraph);
				phasePanel[0][1].Attribute.Color = Colors.Green;
				phasePanel[0][1].Attribute.Thickness = 1;
				phasePanel[0][1].Attribute.LineType = (GraphAttribute.LineTypes)(-1);
				
				int bufferSize;
				// The base series X spacing comes from the caller's measurement conditions.
				// Example: MaxFrequency 1000 and AddAmpTime 1000 give 2000 samples, a buffer size
				// of 1024 and a spacing of 1000/1024, about 0.98. The same value is used as the
				// first X, so no point sits at 0 on the log axis.
				CalcBufferSize(FftResponceSampleCount((int)Math.Round(baseds.MaxFrequency), baseds.AddAmpTime), out bufferSize);
				double xs = Math.Round(baseds.MaxFrequency) / bufferSize;

				ampGraphData.DeltaX = xs;
				phGraphData.DeltaX = xs;
				ampGraphData.StartX = xs;
				phGraphData.StartX = xs;

				GainNoSource.Text = baseds.GainNo.ToString();
				
				//単位設定
				string unit1;
				if (dictionaryUnitFromGraphType(FrequencyResponseMeasurementDataSet.GraphTypes.Amplitude, out unit1))
				{
					phYScale.Label = unit1;
				}

			}
			catch (Exception ex)
			{
				// Any failure while building the panels shows the exception text and closes the
				// window; the code after this block still runs on the closing window.
				MessageBox.Show(ex.Message, LanguageXmlSettings.SOFTWARE_NAME, MessageBoxButton.OK, MessageBoxImage.Error);
				Close();
			}

			//画面切替選択用アイテム追加
			for (int contentValue = 0; contentValue < DISPLAY_SETTING.screenSwitch_ContentCaption.Length; contentValue++)
			{
				// Adds the screen-switch captions in the order of the number before the first
				// comma of each content entry, not in file order. Example: content entries 1,x and
				// 0,y add the second entry's caption first. An entry whose number is unparsable,
				// negative or not below the entry count is never added, so the combo can hold
				// fewer items than captions.
				for (int i = 0; i < DISPLAY_SETTING.screenSwitch_ContentCaption.Length; i++)
				{
					int value;
					if (Int32.TryParse(DISPLAY_SETTING.screenSwitch_ContentCaption[i].Split(',')[0], out value) && contentValue == value)
					{
						screenSwitchSelectionComboBox.Items.Add(DISPLAY_SETTING.screenSwitch_Caption[i]);
						break;
					}
				}
			}
			// The initial index is applied only if that many items were added; otherwise the combo
			// stays unselected.
			if (DISPLAY_SETTING.screenSwitch_InitContentNo < screenSwitchSelectionComboBox.Items.Count)
			{
				screenSwitchSelectionComboBox.SelectedIndex = DISPLAY_SETTING.screenSwitch_InitContentNo;
			}

			//位相表示１周分を表示
			phYScale.Start = -180;
			// The phase axis opens on one full turn, from -180 to 180 degrees, and the scroll bar
			// is sized to that span.
			phYScale.Span = 360;
			phaseScrollBar.ViewportSize = phYScale.Span;
			phaseScrollBar.Minimum = -180;
			phaseScrollBar.Maximum = -180;
			phaseScrollBar.Value = phaseScrollBar.Minimum;
			phasePanel.FrameColor = GRAPH_SETTING.frameSwitch_FrameColorAmplitude;
			// Peak search starts enabled, so the first click on a graph snaps to the highest gain
			// near the click.
			toggleButtonPeakSet.IsChecked = true;
		}

		/// <summary>ノッチフィルタ初期化：ベース画面からデータ取得</summary>
		private void InitializeNotchFilter(WindowSettings.NotchFilters notchFilters)
		{
			// Builds a read-only notch filter view model tied to this window's cursor data and
			// connection and binds it to the notch filter grid. Read_Xmlfile later fills it from
			// the file and the caller's view model. It is called from readSettingFile and uses
			// ds.CursorData, so the data set must already exist.
			notchFilterVm_ = new NotchFilterPanelViewItem(true);	//受けとる側の中身を外側と合わせる
			NotchFilterPanelViewItemInitInfo initInfo = new NotchFilterPanelViewItemInitInfo
			{
				Config = notchFilters,
				CursorData = ds.CursorData,
				Connection = this.connection_,
				Messenger = this,
				IsReadOnly = true,
			};
			notchFilterVm_.InitializeCompare(initInfo);	//Frequency Characteristicと同じ内容
			notchFilterGrid.DataContext = notchFilterVm_;
		}

		/// <summary>設定色ファイルリード</summary>
		private bool readSettingFile()
		{
			// Reads the setting file in three stages. If the node lookup fails, the load stops
			// with the critical message. The display and measurement settings are required: any
			// exception returns false, with the softer message if a parse error was flagged or
			// getValueRangeStruct set the exception Source to error. The frame and initial color
			// settings are optional, each in its own try with a default. Soft errors only set
			// hasPareseError, which shows one warning at the end while still returning true.
			bool hasPareseError = false;

			//ファイルからノードの取得
			XmlNode node_Frame;
			XmlNode node_Amp;
			XmlNode node_Phase;
			XmlNode node_lineColor;
			XmlNode node_Background;
			XmlNode node_Thickness;
			XmlNode node_screenSwitch;
			XmlNode node_measurement_gain_no;
			XmlNode node_measurement_freq;
			XmlNode node_speed_instruction_amount;
			XmlNode node_offset_amount;
			XmlNode node_excitation_time;
			XmlNode node_max_swinging_permit;
			XmlNode node_measurement_frequency;

			try
			{
				// SelectSingleNode returns null for a missing path instead of throwing. A missing
				// node therefore surfaces only in the next stage, when its Attributes are read and
				// that throws.
				XmlDocument document = XmlDocuments.GetXmlDocument(SETTING_FILE);

				node_Frame = document.SelectSingleNode("spectrumresponsedata/graph_setting/frame_switch");
				node_Amp = document.SelectSingleNode("spectrumresponsedata/display_setting/amplitude");
				node_Phase = document.SelectSingleNode("spectrumresponsedata/display_setting/phase");
				node_lineColor = document.SelectSingleNode("spectrumresponsedata/display_setting/line_color");
				node_Background = document.SelectSingleNode("spectrumresponsedata/display_setting/background");
				node_Thickness = document.SelectSingleNode("spectrumresponsedata/display_setting/thickness");
				node_screenSwitch = document.SelectSingleNode("spectrumresponsedata/display_setting/screen_switch");
				node_measurement_gain_no = document.SelectSingleNode("spectrumresponsedata/measurement_condition/measurement_gain_number");
				node_measurement_freq = document.SelectSingleNode("spectrumresponsedata/measurement_condition/measurement_frequency");
				node_speed_instruction_amount = document.SelectSingleNode("spectrumresponsedata/measurement_condition/speed_instruction_amount");
				node_offset_amount = document.SelectSingleNode("spectrumresponsedata/measurement_condition/offset_amount");
				node_excitation_time = document.SelectSingleNode("spectrumresponsedata/measurement_condition/excitation_time");
				node_max_swinging_permit = document.SelectSingleNode("spectrumresponsedata/measurement_condition/max_swinging_permit");
				node_measurement_frequency = document.SelectSingleNode("spectrumresponsedata/measurement_condition/measurement_freq");
			}
			catch (Exception)
			{
				MessageBox.Show(SETTING_FILE_ERROR_CRITICAL, LanguageXmlSettings.SOFTWARE_NAME, MessageBoxButton.OK, MessageBoxImage.Error);
				return false;//初期化失敗
			}

			//表示設定部分読込
			try
			{
				//・表示部からのみ使用
				string tmp;
				Color col;
				int i;
				int[] rInt32Array;
				Color[] colArray;
				List<int> rList = new List<int>();

				// Captions are split on the bar character. An empty first caption throws, which
				// ends the whole load because these lists are required.
				tmp = LanguageXmlSettings.getTranslatedValue(node_Amp.Attributes["content_caption"]);
				DISPLAY_SETTING.amplitude_ContentCaption = tmp.Split('|');
				if (DISPLAY_SETTING.amplitude_ContentCaption.Length < 1 || DISPLAY_SETTING.amplitude_ContentCaption[0] == "")
				{
					throw new Exception();
				}
				// The initial index is clamped into the caption list and flagged as a soft error.
				// With three captions, -1 becomes 0, 5 becomes 2, and non-numeric text becomes 0.
				tmp = LanguageXmlSettings.getTranslatedValue(node_Amp.Attributes["init_content_no"]);
				if (Int32.TryParse(tmp, out i))
				{
					if (0 <= i && i < DISPLAY_SETTING.amplitude_ContentCaption.Length)
					{
						DISPLAY_SETTING.amplitude_InitContentNo = i;
					}
					else if (i < 0)
					{
						hasPareseError = true;
						DISPLAY_SETTING.amplitude_InitContentNo = 0;
					}
					else
					{
						hasPareseError = true;
						DISPLAY_SETTING.amplitude_InitContentNo = DISPLAY_SETTING.amplitude_ContentCaption.Length - 1;//リストは０始まりのためLength-1
					}
				}
				else
				{
					hasPareseError = true;
					DISPLAY_SETTING.amplitude_InitContentNo = 0;
				}

				tmp = LanguageXmlSettings.getTranslatedValue(node_Phase.Attributes["content_caption"]);
				DISPLAY_SETTING.phase_ContentCaption = tmp.Split('|');
				if (DISPLAY_SETTING.phase_ContentCaption.Length < 1 || DISPLAY_SETTING.phase_ContentCaption[0] == "")
				{
					throw new Exception();
				}
				tmp = LanguageXmlSettings.getTranslatedValue(node_Phase.Attributes["init_content_no"]);
				if (Int32.TryParse(tmp, out i))
				{
					if (0 <= i && i < DISPLAY_SETTING.phase_ContentCaption.Length)
					{
						DISPLAY_SETTING.phase_InitContentNo = i;
					}
					else if (i < 0)
					{
						hasPareseError = true;
						DISPLAY_SETTING.phase_InitContentNo = 0;
					}
					else
					{
						hasPareseError = true;
						DISPLAY_SETTING.phase_InitContentNo = DISPLAY_SETTING.phase_ContentCaption.Length - 1;//リストは０始まりのためLength-1
					}
				}
				else
				{
					hasPareseError = true;
					DISPLAY_SETTING.phase_InitContentNo = 0;
				}
				// Every line color must parse, and there must be at least as many colors as
				// captions, because dictionaryColorFromString indexes lineColor_Value by caption
				// position. More colors than captions is accepted.
				tmp = LanguageXmlSettings.getTranslatedValue(node_lineColor.Attributes["value"]);
				if (getColorListFromString(tmp, out colArray))
				{
					DISPLAY_SETTING.lineColor_Value = colArray;
				}
				else
				{
					hasPareseError = true;
					throw new Exception();
				}
				tmp = LanguageXmlSettings.getTranslatedValue(node_lineColor.Attributes["caption"]);
				DISPLAY_SETTING.lineColor_Caption = tmp.Split('|');
				if (DISPLAY_SETTING.lineColor_Caption.Length < 1 || DISPLAY_SETTING.lineColor_Caption[0] == "")
				{
					throw new Exception();
				}
				if (DISPLAY_SETTING.lineColor_Value.Length < DISPLAY_SETTING.lineColor_Caption.Length)
				{
					hasPareseError = true;
					throw new Exception();
				}
				tmp = LanguageXmlSettings.getTranslatedValue(node_Background.Attributes["value"]);
				if (getColorListFromString(tmp, out colArray))
				{
					DISPLAY_SETTING.background_Value = colArray;
				}
				else
				{
					throw new Exception();
				}
				tmp = LanguageXmlSettings.getTranslatedValue(node_Background.Attributes["caption"]);
				DISPLAY_SETTING.background_Caption = tmp.Split('|');
				if (DISPLAY_SETTING.background_Caption.Length < 1 || DISPLAY_SETTING.background_Caption[0] == "")
				{
					throw new Exception();
				}
				// Background colors and captions should match in count. Extra colors only flag a
				// soft error, while fewer colors than captions stop the load.
				if (DISPLAY_SETTING.background_Value.Length != DISPLAY_SETTING.background_Caption.Length)
				{
					hasPareseError = true;
					if (DISPLAY_SETTING.background_Value.Length < DISPLAY_SETTING.background_Caption.Length)
					{
						throw new Exception();
					}
				}
				tmp = LanguageXmlSettings.getTranslatedValue(node_Thickness.Attributes["content_caption"]);
				if (getIntListFromString(tmp, out rInt32Array))
				{
					DISPLAY_SETTING.thickness_ContentCaption = rInt32Array;
				}
				else
				{
					throw new Exception();
				}
				tmp = LanguageXmlSettings.getTranslatedValue(node_Thickness.Attributes["caption"]);
				DISPLAY_SETTING.thickness_Caption = tmp.Split('|');
				if (DISPLAY_SETTING.thickness_Caption.Length < 1 || DISPLAY_SETTING.thickness_Caption[0] == "")
				{
					throw new Exception();
				}
				// Thickness values and captions must match one to one, because
				// dictionaryLineTypesFromString casts the value at the matching caption index to a
				// line type.
				if (DISPLAY_SETTING.thickness_ContentCaption.Length != DISPLAY_SETTING.thickness_Caption.Length)
				{
					hasPareseError = true;
					throw new Exception();
				}
				tmp = LanguageXmlSettings.getTranslatedValue(node_Thickness.Attributes["init_content_no"]);
				if (Int32.TryParse(tmp, out i))
				{
					if (0 <= i && i < DISPLAY_SETTING.thickness_ContentCaption.Length)
					{
						DISPLAY_SETTING.thickness_InitContentNo = i;
					}
					else if (i < 0)
					{
						hasPareseError = true;
						DISPLAY_SETTING.thickness_InitContentNo = 0;
					}
					else
					{
						hasPareseError = true;
						DISPLAY_SETTING.thickness_InitContentNo = DISPLAY_SETTING.thickness_ContentCaption.Length - 1;//リストは０始まりのためLength-1
					}
				}
				else
				{
					hasPareseError = true;
					DISPLAY_SETTING.thickness_InitContentNo = 0;
				}
				// Each screen-switch content entry starts with a graph type number and may carry
				// an axis unit after a comma. OnInitialized, dictionaryGraphTypeFromString and
				// dictionaryUnitFromGraphType all read it that way.
				tmp = LanguageXmlSettings.getTranslatedValue(node_screenSwitch.Attributes["content_caption"]);
				DISPLAY_SETTING.screenSwitch_ContentCaption = tmp.Split('|');
				if (DISPLAY_SETTING.screenSwitch_ContentCaption.Length < 1 || DISPLAY_SETTING.screenSwitch_ContentCaption[0] == "")
				{
					throw new Exception();
				}
				tmp = LanguageXmlSettings.getTranslatedValue(node_screenSwitch.Attributes["caption"]);
				DISPLAY_SETTING.screenSwitch_Caption = tmp.Split('|');
				if (DISPLAY_SETTING.screenSwitch_Caption.Length < 1 || DISPLAY_SETTING.screenSwitch_Caption[0] == "")
				{
					throw new Exception();
				}
				if (DISPLAY_SETTING.screenSwitch_ContentCaption.Length != DISPLAY_SETTING.screenSwitch_Caption.Length)
				{
					hasPareseError = true;
					throw new Exception();
				}
				tmp = LanguageXmlSettings.getTranslatedValue(node_screenSwitch.Attributes["init_content_no"]);
				if (Int32.TryParse(tmp, out i))
				{
					if (0 <= i && i < DISPLAY_SETTING.screenSwitch_Caption.Length)
					{
						DISPLAY_SETTING.screenSwitch_InitContentNo = i;
					}
					else if (i < 0)
					{
						hasPareseError = true;
						DISPLAY_SETTING.screenSwitch_InitContentNo = 0;
					}
					else
					{
						hasPareseError = true;
						DISPLAY_SETTING.screenSwitch_InitContentNo = DISPLAY_SETTING.screenSwitch_Caption.Length - 1;//リストは０始まりのためLength-1
					}
				}
				else
				{
					hasPareseError = true;
					DISPLAY_SETTING.screenSwitch_InitContentNo = 0;
				}


				//測定条件設定部分読込
				rList.Clear();
				// Gain number captions and values are bar-separated integer lists; a parse failure
				// in either list stops the load.
				tmp = LanguageXmlSettings.getTranslatedValue(node_measurement_gain_no.Attributes["content_caption"]);
				if (StringManipulations.ToIntValueList(tmp, out rList, '|'))
				{
					MEASUREMENT_CONDITION.measurementGainNo_ContentCaption = rList.ToArray();
				}
				else
				{
					hasPareseError = true;
					throw new Exception();
				}

				rList.Clear();
				tmp = LanguageXmlSettings.getTranslatedValue(node_measurement_gain_no.Attributes["content_value"]);
				if (StringManipulations.ToIntValueList(tmp, out rList, '|'))
				{
					MEASUREMENT_CONDITION.measurementGainNo_ContentValue = rList.ToArray();
				}
				else
				{
					hasPareseError = true;
					throw new Exception();
				}

				tmp = LanguageXmlSettings.getTranslatedValue(node_measurement_gain_no.Attributes["init_content_no"]);
				if (Int32.TryParse(tmp, out i))
				{
					if (0 <= i && i < MEASUREMENT_CONDITION.measurementGainNo_ContentCaption.Length)
					{
						MEASUREMENT_CONDITION.measurementGainNo_InitContentNo = i;
					}
					else if (i < 0)
					{
						hasPareseError = true;
						MEASUREMENT_CONDITION.measurementGainNo_InitContentNo = 0;
					}
					else
					{
						hasPareseError = true;
						MEASUREMENT_CONDITION.measurementGainNo_InitContentNo = MEASUREMENT_CONDITION.measurementGainNo_ContentCaption.Length - 1;
					}
				}
				else
				{
					hasPareseError = true;
					MEASUREMENT_CONDITION.measurementFrequency_InitContentNo = 0;
				}

				//２．ボードタイプ読込
				tmp = LanguageXmlSettings.getTranslatedValue(node_measurement_gain_no.Attributes["device_no"]);
				// The device code is split into a board type and a board number; a code that
				// cannot be split stops the load.
				if (!Usb.Usb.SplitDeviceCode(tmp, out MEASUREMENT_CONDITION.measurementGainNo_DeviceType, out MEASUREMENT_CONDITION.measurementGainNo_DeviceNo))
				{
					hasPareseError = true;
					throw new Exception();
				}

				tmp = LanguageXmlSettings.getTranslatedValue(node_measurement_freq.Attributes["content_caption"]);
				if (getIntListFromString(tmp, out rInt32Array))
				{
					MEASUREMENT_CONDITION.measurementFrequency_ContentCaption = rInt32Array;
				}
				else
				{
					hasPareseError = true;
					throw new Exception();
				}

				tmp = LanguageXmlSettings.getTranslatedValue(node_measurement_freq.Attributes["init_content_no"]);
				if (Int32.TryParse(tmp, out i))
				{
					if (0 <= i && i < MEASUREMENT_CONDITION.measurementFrequency_ContentCaption.Length)
					{
						MEASUREMENT_CONDITION.measurementFrequency_InitContentNo = i;
					}
					else if (i < 0)
					{
						hasPareseError = true;
						MEASUREMENT_CONDITION.measurementFrequency_InitContentNo = 0;
					}
					else
					{
						hasPareseError = true;
						MEASUREMENT_CONDITION.measurementFrequency_InitContentNo = MEASUREMENT_CONDITION.measurementFrequency_ContentCaption.Length - 1;
					}
				}
				else
				{
					hasPareseError = true;
					MEASUREMENT_CONDITION.measurementFrequency_InitContentNo = 0;
				}

				// Each numeric range is read with its own fallbacks; for example, the speed
				// addition range falls back to 1 to 2000 with 0 digits. A false result only flags
				// a soft error, but a missing or non-numeric init_value throws inside
				// getValueRangeStruct and stops the load.
				if (!getValueRangeStruct(node_speed_instruction_amount, out MEASUREMENT_CONDITION.speedInstructionAmount, Int32.MinValue, Int32.MaxValue, 1, Int32.MinValue, Int32.MaxValue, 2000, 0, Int32.MaxValue, 0))
				{
					hasPareseError = true;
				}
				if (!getValueRangeStruct(node_offset_amount, out MEASUREMENT_CONDITION.offsetAmount, Int32.MinValue, Int32.MaxValue, -100, Int32.MinValue, Int32.MaxValue, 100, 0, Int32.MaxValue, 0))
				{
					hasPareseError = true;
				}
				if (!getValueRangeStruct(node_excitation_time, out MEASUREMENT_CONDITION.excitationTime, Int32.MinValue, Int32.MaxValue, 500, Int32.MinValue, Int32.MaxValue, 5000, 0, Int32.MaxValue, 0))
				{
					hasPareseError = true;
				}
				if (!getValueRangeStruct(node_max_swinging_permit, out MEASUREMENT_CONDITION.maxSwingingPermit, Int32.MinValue, Int32.MaxValue, 0, Int32.MinValue, Int32.MaxValue, 999999, 0, Int32.MaxValue, 0))
				{
					hasPareseError = true;
				}
				if (!getValueRangeStruct(node_measurement_frequency, out MEASUREMENT_CONDITION.measurementFreq, Int32.MinValue, Int32.MaxValue, 1, Int32.MinValue, Int32.MaxValue, 100, 0, Int32.MaxValue, 0))
				{
					hasPareseError = true;
				}
				// The same file is read again through the typed settings reader for its notch
				// filter block, which builds the compare notch filter view model.
				WindowSettings.Response.FrequencyResponse config = WindowSettings.Response.FrequencyResponseReader.LoadSettingsFile(SETTING_FILE);
				notchFilter_ = config.NotchFilters;
				InitializeNotchFilter(notchFilter_);
			}
			catch (ZalroRoException)
			{
				// A ZalroRoException shows the general setting file error message.
				MessageBox.Show(SETTING_FILE_ERROR, LanguageXmlSettings.SOFTWARE_NAME, MessageBoxButton.OK, MessageBoxImage.Error);
				return false;
			}
			catch (Exception ex)
			{
				Logger.ErrorException(LOG_EVENT_ID, ex);
				// Source equal to error marks the missing init_value case raised in
				// getValueRangeStruct. That case, or any flagged parse error, selects the general
				// message; otherwise the message for a missing required item is shown.
				if (hasPareseError || ex.Source == "error")
				{
					MessageBox.Show(SETTING_FILE_ERROR, LanguageXmlSettings.SOFTWARE_NAME, MessageBoxButton.OK, MessageBoxImage.Error);
				}
				else
				{
					MessageBox.Show(SETTING_FILE_ERROR_CRITICAL, LanguageXmlSettings.SOFTWARE_NAME, MessageBoxButton.OK, MessageBoxImage.Error);
				}
				return false;
			}

			//描画設定部分読込
			try
			{
				string tmp;
				Color col;
				Int32 i;
				double d;

				// Frame colors are read as R,G,B text. A bad value flags a soft error, while an
				// empty one silently falls back to 192,255,255. An exception here, such as one
				// from a missing frame node, also falls back without flagging.
				tmp = LanguageXmlSettings.getTranslatedValue(node_Frame.Attributes["framecolor_amplitude_phase"]);
				if (getColorFromString(tmp, out col))
				{
					GRAPH_SETTING.frameSwitch_FrameColorAmplitudePhase = col;
				}
				else
				{
					if (tmp != "")
					{
						hasPareseError = true;
					}
					GRAPH_SETTING.frameSwitch_FrameColorAmplitudePhase = Color.FromRgb(192, 255, 255);
				}
			}
			catch (Exception)
			{
				GRAPH_SETTING.frameSwitch_FrameColorAmplitudePhase = Color.FromRgb(192, 255, 255);
			}
			try
			{
				string tmp;
				Color col;
				Int32 i;
				double d;

				tmp = LanguageXmlSettings.getTranslatedValue(node_Frame.Attributes["framecolor_amplitude"]);
				if (getColorFromString(tmp, out col))
				{
					GRAPH_SETTING.frameSwitch_FrameColorAmplitude = col;
				}
				else
				{
					if (tmp != "")
					{
						hasPareseError = true;
					}
					GRAPH_SETTING.frameSwitch_FrameColorAmplitude = Color.FromRgb(192, 255, 255);
				}
			}
			catch (Exception)
			{
				GRAPH_SETTING.frameSwitch_FrameColorAmplitude = Color.FromRgb(192, 255, 255);
			}
			try
			{
				string tmp;
				Color col;
				Int32 i;
				double d;

				// The FFT window type number defaults to 0 when it is missing or not an integer;
				// setDefault later casts it to FftWindowTypes.
				tmp = LanguageXmlSettings.getTranslatedValue(node_Frame.Attributes["content_value"]);
				if (Int32.TryParse(tmp, out i))
				{
					GRAPH_SETTING.frameSwitch_ContentValue = i;
				}
				else
				{
					if (tmp != "")
					{
						hasPareseError = true;
					}
					GRAPH_SETTING.frameSwitch_ContentValue = 0;
				}
			}
			catch (Exception)
			{
				GRAPH_SETTING.frameSwitch_ContentValue = 0;
			}
			try
			{
				string tmp;
				Color col;
				Int32 i;
				double d;

				// This is the peak search half-width in decades of frequency, used by
				// GraphMouseLeftButtonDown. It defaults to INIT_PEAK_RANGE, 0.05 decades, which is
				// about 11 percent below and 12 percent above the click.
				tmp = LanguageXmlSettings.getTranslatedValue(node_Frame.Attributes["frequency_range"]);
				if (Double.TryParse(tmp, out d))
				{
					GRAPH_SETTING.frameSwitch_FrequencyRange = d;
				}
				else
				{
					if (tmp != "")
					{
						hasPareseError = true;
					}
					GRAPH_SETTING.frameSwitch_FrequencyRange = INIT_PEAK_RANGE;
				}
			}
			catch (Exception)
			{
				GRAPH_SETTING.frameSwitch_FrequencyRange = INIT_PEAK_RANGE;
			}
			try
			{
				string tmp;
				Color col;
				Int32 i;
				double d;
				// The initial line and background color indices are clamped into their color
				// arrays, because setDefault uses them directly as array indices.
				tmp = LanguageXmlSettings.getTranslatedValue(node_lineColor.Attributes["initial_value"]);
				if (Int32.TryParse(tmp, out i))
				{
					if (0 <= i && i < DISPLAY_SETTING.lineColor_Value.Length)
					{
						DISPLAY_SETTING.lineColor_InitialValue = i;
					}
					else if (i < 0)
					{
						hasPareseError = true;
						DISPLAY_SETTING.lineColor_InitialValue = 0;
					}
					else
					{
						hasPareseError = true;
						DISPLAY_SETTING.lineColor_InitialValue = DISPLAY_SETTING.lineColor_Value.Length - 1;
					}
				}
				else
				{
					if (tmp != "")
					{
						hasPareseError = true;
					}
					DISPLAY_SETTING.lineColor_InitialValue = 0;
				}
			}
			catch (Exception)
			{
				DISPLAY_SETTING.lineColor_InitialValue = 0;
			}
			try
			{
				string tmp;
				Color col;
				Int32 i;
				double d;

				tmp = LanguageXmlSettings.getTranslatedValue(node_Background.Attributes["initial_value"]);
				if (Int32.TryParse(tmp, out i))
				{
					if (0 <= i && i < DISPLAY_SETTING.background_Value.Length)
					{
						DISPLAY_SETTING.background_InitialValue = i;
					}
					else if (i < 0)
					{
						hasPareseError = true;
						DISPLAY_SETTING.background_InitialValue = 0;
					}
					else
					{
						hasPareseError = true;
						DISPLAY_SETTING.background_InitialValue = DISPLAY_SETTING.background_Value.Length - 1;
					}
				}
				else
				{
					if (tmp != "")
					{
						hasPareseError = true;
					}
					DISPLAY_SETTING.background_InitialValue = 0;
				}
			}
			catch (Exception)
			{
				DISPLAY_SETTING.background_InitialValue = 0;
			}
			// Soft errors show one warning, but the window still opens with the clamped or default
			// values.
			if (hasPareseError == true)
			{
				MessageBox.Show(SETTING_FILE_ERROR, LanguageXmlSettings.SOFTWARE_NAME, MessageBoxButton.OK, MessageBoxImage.Error);
			}
			return true;
		}

		#endregion

		#region Window and Button制御
		/// <summary>Window完成時処理</summary>
		void WindowBase_Loaded(object sender, RoutedEventArgs e)
		{
			// Runs once the window is loaded. It sets up the legends, applies the setting defaults
			// and then reads the compare file, whose display attributes replace those defaults. A
			// read failure is logged, shows an open-file error and closes the window.
			WindowUtility.WindowPosition(this);

			string[] titles = { basetitle, Path.GetFileName(openXmlFile) };

			//グラフ凡例
			amplitudePanel.DataContext = graphLegends_;
			GraphLegendsViewItem data = amplitudePanel.DataContext as GraphLegendsViewItem;

			int c = 0;

			// Fills legend slots 0 and 2 with the caller's title and the compare file name and
			// with the colors of series 0 and 1; i steps by two while c counts the series.
			for (var i = 0; i < 4; i += 2)
			{
				GraphAttribute o1 = new GraphAttribute();
				o1.Visible = true;
				o1.Color = amplitudePanel[0][c].Attribute.Color;
				data.Legends[i].Name = titles[c];
				data.Legends[i].Supplement = "";
				data.Legends[i].DrawAttribute = o1;
				c++;
			}

			// Defaults are applied before the file is read, so any display attribute the file
			// provides overrides them.
			setDefault();
			try
			{
				Read_Xmlfile(openXmlFile);
			}
			catch (Exception ex)
			{
				Logger.ErrorException(LOG_EVENT_ID, ex);
				string mes = LanguageXmlSettings.getValue("commonOpenFileError");
				ShowErrorMessage(mes);
				Close();
				return;
			}

			Title = Title + "- " + basetitle + "- " + Path.GetFileName(openXmlFile);

			// ボタンが選択済状態にならないよう、はじめに closeButton に focus をあてておく
			this.closeButton.Focus();

			//位相グラフスクロール初期化
			try
			{
				// 10000 gives four decades, so both X axes span 10^0 to 10^4 on the log scale.
				SyncXScale(10000);
			}
			catch
			{
			}
			ds.SetMeasurePrepare();

			double p = 0;
			
			// All four A and B cursors start at X 0, the log position of 1 Hz.
			amplitudePanel.GetCursor(0).Location = new Point(p, 0);
			amplitudePanel.GetCursor(1).Location = new Point(p, 0);
			phasePanel.GetCursor(0).Location = new Point(p, 0);
			phasePanel.GetCursor(1).Location = new Point(p, 0);
		}

		/// <summary>コモンの設定ファイルから取得した初期値を各データにセットする</summary>
		private void setDefault()
		{
			// Index 0 of the amplitude and phase caption lists stands for automatic scaling and is
			// stored as the text Auto; any other index stores its caption text.
			if (DISPLAY_SETTING.amplitude_InitContentNo == 0)
			{
				ds.ScaleString = "Auto";
			}
			else
			{
				ds.ScaleString = DISPLAY_SETTING.amplitude_ContentCaption[DISPLAY_SETTING.amplitude_InitContentNo];
			}

			if (DISPLAY_SETTING.phase_InitContentNo == 0)
			{
				ds.PhaseString = "Auto";
			}
			else
			{
				ds.PhaseString = DISPLAY_SETTING.phase_ContentCaption[DISPLAY_SETTING.phase_InitContentNo];
			}

			// Colors, line type and FFT window come from the clamped initial indices, and the
			// graph always starts in gain-and-phase mode.
			ds.GraphColor = DISPLAY_SETTING.lineColor_Value[DISPLAY_SETTING.lineColor_InitialValue];
			ds.GraphAreaColor = DISPLAY_SETTING.background_Value[DISPLAY_SETTING.background_InitialValue];
			ds.LineType = (FrequencyResponseMeasurementDataSet.LineTypes)DISPLAY_SETTING.thickness_InitContentNo;
			ds.GraphType = FrequencyResponseMeasurementDataSet.GraphTypes.AmpPhase;
			ds.FftWindowType = (FftWindowTypes)GRAPH_SETTING.frameSwitch_ContentValue;

			ds.MinAddAmpSpeed = MEASUREMENT_CONDITION.speedInstructionAmount.minValue;
			ds.MaxAddAmpSpeed = MEASUREMENT_CONDITION.speedInstructionAmount.maxValue;
			ds.DegitsAddAmpSpeed = MEASUREMENT_CONDITION.speedInstructionAmount.degits;
			ds.MinAddAmpOffset = MEASUREMENT_CONDITION.offsetAmount.minValue;
			ds.MaxAddAmpOffset = MEASUREMENT_CONDITION.offsetAmount.maxValue;
			ds.DegitsAddAmpOffset = MEASUREMENT_CONDITION.offsetAmount.degits;
			ds.MinAddAmpTime = MEASUREMENT_CONDITION.excitationTime.minValue;
			ds.MaxAddAmpTime = MEASUREMENT_CONDITION.excitationTime.maxValue;
			ds.MinMaxAmp = MEASUREMENT_CONDITION.maxSwingingPermit.minValue;
			ds.MaxMaxAmp = MEASUREMENT_CONDITION.maxSwingingPermit.maxValue;
			ds.MinMeasuringTimes = MEASUREMENT_CONDITION.measurementFreq.minValue;
			ds.MaxMeasuringTimes = MEASUREMENT_CONDITION.measurementFreq.maxValue;

			ds.MaxAmp = MEASUREMENT_CONDITION.maxSwingingPermit.initValue;				//初期値セット
			ds.SetMaxAmp(ds.MaxAmp);
			ds.MeasuringTimes = MEASUREMENT_CONDITION.measurementFreq.initValue;			//初期値セット
			ds.SetMeasuringTimes(ds.MeasuringTimes);
			ds.AddAmpSpeed = MEASUREMENT_CONDITION.speedInstructionAmount.initValue;		//初期値セット
			ds.SetAddAmpSpeed(ds.AddAmpSpeed);
			ds.AddAmpOffset = MEASUREMENT_CONDITION.offsetAmount.initValue;				//初期値セット
			ds.SetAddAmpOffset(ds.AddAmpOffset);
			ds.AddAmpTime = MEASUREMENT_CONDITION.excitationTime.initValue;               //初期値セット
			ds.SetAddAmpTime(ds.AddAmpTime);
		}

		/// <summary>
		/// Resyncs the combo from the data set. Auto scale selects item 0; otherwise the scale
		/// value is written as the combo text. If that text matches no item the selection stays -1,
		/// so the combo falls back to item 0 and the data set is switched back to auto.
		/// </summary>
		private void setAmplitudeSelectionComboBox(FrequencyResponseMeasurementDataSet cd)
		{
			var cb1 = amplitudeSelectionComboBox;

			if (cd.IsAutoScale == true)
			{
				cb1.SelectedIndex = 0;
			}
			else
			{
				cb1.Text = cd.ScaleValue.ToString();
				if (cb1.SelectedIndex == -1)
				{
					cb1.SelectedIndex = 0;
					cd.SetIsAutoScale(true);
				}
			}
		}

		/// <summary>
		/// Same rule as the amplitude combo, using the phase text and the auto phase flag.
		/// </summary>
		private void setPhaseSelectionComboBox(FrequencyResponseMeasurementDataSet cd)
		{
			var cb1 = phaseSelectionComboBox;

			if (cd.IsAutoPhase == true)
			{
				cb1.SelectedIndex = 0;
			}
			else
			{
				cb1.Text = cd.PhaseString.ToString();
				if (cb1.SelectedIndex == -1)
				{
					cb1.SelectedIndex = 0;
					cd.SetIsAutoPhase(true);
				}
			}
		}

		/// <summary>
		/// Selects the combo index whose dictionary value equals sel, searching by value; with
		/// graphTypeDictionary, Amplitude selects index 1. A value not in the dictionary selects
		/// index 0.
		/// </summary>
		private void setIntComboBox(ComboBox comboBox, Dictionary<int, int> dic, int sel)
		{
			foreach (int key in dic.Keys)
			{
				if (dic[key] == sel)
				{
					comboBox.SelectedIndex = key;
					return;
				}
			}
			comboBox.SelectedIndex = 0;
		}

		/// <summary>グラフ表示領域のセットアップ</summary>
		private void setGraphArea(GraphPanel graphPanel, out MultiDeltaData graphData, out LogScale xScale, out Scale2 yScale)
		{
			// Builds one panel. It holds a log-X data series, an X axis spanning four decades from
			// 1 Hz, and a left Y axis of eight divisions starting at -2 with a span of 20. It also
			// holds series 0 in red and four cursors: squares for 0 and 1, the A and B markers,
			// and circles for 2 and 3, the peak-search bounds.
			graphData = new MultiDeltaData();
			graphData.IsLogX = true;

			xScale = new LogScale();
			xScale.Div = 10;
			xScale.MaxScaleDiv = 10;		//２つ目以降の枠を対数値にするために表示レベルを上げる 
			xScale.MinScaleSpan = 45;
			xScale.ScaleTextWidth = 28;
			xScale.Label = FREQENCY_HZ;
			xScale.Start = 0;
			xScale.Span = Math.Log10(10000);

			yScale = new Scale2();
			yScale.Div = 8;
			yScale.MaxScaleDiv = 8;
			yScale.MinScaleSpan = 0;				//可変
			yScale.ScaleTextWidth = 40;
			yScale.Start = -2;
			yScale.Span = 20;
			yScale.DoCalTick = false;
			// The last tick label on the Y axis is hidden on the amplitude panel only.
			yScale.IsLastTickLabelVisible = (graphPanel != amplitudePanel);

			graphPanel.Initialize(xScale, yScale);
			ScrollGroup group = new ScrollGroup(xScale, yScale);
			graphPanel.Add(group);
			DataGraph dataGraph = new DataGraph(graphData);
			graphPanel[0].Add(dataGraph);
			graphPanel[0][0].Attribute.Color = Colors.Red;
			graphPanel[0][0].Attribute.Thickness = 1;
			graphPanel[0][0].Attribute.LineType = (GraphAttribute.LineTypes)(-1);

			yScale.DirectionType = Scale.DirectionTypes.DirectionLEFT;
			graphPanel.LayoutScale();

			//ﾍﾟｰｼﾞ描画
			//シンボルを作る
			Symbol s1 = new Symbol(Symbol.SymbolTypes.SymbolSquare);//ﾎﾞｯｸｽｸﾛｽ
			s1.Attribute.Color = Colors.Lime;
			GraphCursor dc = new GraphCursor(s1, graphPanel[0]);
			graphPanel.AddCursor(dc);
			s1.Attribute.Color = Colors.Cyan;
			dc = new GraphCursor(s1, graphPanel[0]);
			graphPanel.AddCursor(dc);
			//シンボルを作る
			Symbol s2 = new Symbol(Symbol.SymbolTypes.SymbolCircle);//円
			s2.Attribute.Color = Colors.Orange;
			dc = new GraphCursor(s2, graphPanel[0]);
			graphPanel.AddCursor(dc);
			dc = new GraphCursor(s2, graphPanel[0]);
			graphPanel.AddCursor(dc);
		}
		#endregion

		#region ボタン制御
		/// <summary>閉じるボタンクリック</summary>
		private void closeButton_Click(object sender, RoutedEventArgs e)
		{
			Close();
		}

		/// <summary>
		/// Releases the graph converter, unbinds the notch filter grid and detaches each handler
		/// attached in OnInitialized and the Loaded handler. It then clears this window's
		/// references to the caller's data set and notch filter view model.
		/// </summary>
		protected override void OnClosed(EventArgs e)
		{
			//描画クラスの棄却
			DisposeGraphDataConverter();

			notchFilterGrid.DataContext = null;
			Loaded -= new RoutedEventHandler(WindowBase_Loaded);
			amplitudePanel.GraphMouseLeftDown -= new GraphEventHandler(GraphMouseLeftButtonDown);
			phasePanel.GraphMouseLeftDown -= new GraphEventHandler(GraphMouseLeftButtonDown);
			amplitudeSelectionComboBox.SelectionChanged -= new SelectionChangedEventHandler(amplitudeSelectionComboBox_SelectionChanged);
			phaseSelectionComboBox.SelectionChanged -= new SelectionChangedEventHandler(phaseSelectionComboBox_SelectionChanged);
			screenSwitchSelectionComboBox.SelectionChanged -= new SelectionChangedEventHandler(screenSwitchSelectionComboBox_SelectionChanged);
			closeButton.Click -= new RoutedEventHandler(closeButton_Click);
			
			cursorASelectionButton.Click -= new RoutedEventHandler(cursorASelectionButton_Click);
			cursorBSelectionButton.Click -= new RoutedEventHandler(cursorBSelectionButton_Click);
			leftMovementButton.Click -= new RoutedEventHandler(leftMovementButton_Click);
			rightMovementButton.Click -= new RoutedEventHandler(rightMovementButton_Click);
            toggleButtonPeakSet.Click -= new RoutedEventHandler(toggleButtonPeakSet_Click);

			//baseのみの参照データは参照しなくなった時点で消去しておく
			baseds = null;
			notchFilterbaseVm_ = null;

			base.OnClosed(e);
		}
		#endregion

		#region グラフ描画
		/// <summary>グラフの描画</summary>
		private void drawGraph()
		{
			// Always redraws gain, and redraws phase only in gain-and-phase mode, since the phase
			// panel is collapsed otherwise.
			drawAmpGraph();
			if (ds.GraphType == FrequencyResponseMeasurementDataSet.GraphTypes.AmpPhase)
			{
				drawPhGraph();
			}
		}

		/// <summary>ゲインのグラフ描画</summary>
		private void drawAmpGraph()
		{
			if (ampGraphData == null) return;

			ampGraphData.Clean();
			ampGraphDataC.Clean();

			// Until Read_Xmlfile has converted the file's data, isFftDataValid is false and the
			// panel is drawn empty.
			if (amplGraphDataBuffer_ == null || isFftDataValid == false)
			{
				//データ空ならば、ペインを書き直して終わり
				amplitudePanel.Draw();
				return;
			}

			// Both series are rebuilt from scratch on every draw: first from the caller's buffer,
			// then from the compare buffer.
			foreach (double d in amplGraphDataBuffer_)
			{
				ampGraphData.Add(d, false);
			}

			foreach (double d in amplGraphDataCBuffer_)
			{
				ampGraphDataC.Add(d, false);
			}

			setAmpScrollSpan();
			amplitudePanel.Draw();
		}

		/// <summary>位相のグラフ描画</summary>
		private void drawPhGraph()
		{
			if (phGraphData == null) return;

			phGraphData.Clean();
			phGraphDataC.Clean();

			if (phaseGraphDataBuffer_ == null || isFftDataValid == false)
			{
				//データ空ならば、ペインを書き直して終わり
				phasePanel.Draw();
				return;
			}

			foreach (double d in phaseGraphDataBuffer_)
			{
				phGraphData.Add(d, false);
			}

			foreach (double d in phaseGraphDataCBuffer_)
			{
				phGraphDataC.Add(d, false);
			}

			setPhScrollSpan();
			phasePanel.Draw();
		}

		/// <summary>グラフの描き直し</summary>
		private void RedrawGraphPanel()
		{
			amplitudePanel.Draw();

			if (ds.GraphType == FrequencyResponseMeasurementDataSet.GraphTypes.AmpPhase)
			{
				phasePanel.Draw();
			}
		}

		/// <summary>ゲイングラフの表示領域設定</summary>
		private void setAmpScrollSpan()
		{
			// Finds the Y range over both series, skipping index 0 of each.
			double minVal = 1e20;
			double maxVal = -1e20;
			double val;

			for (int i = 1; i < ampGraphData.Count; i++)
			{
				val = ampGraphData[i].Y;
				if (minVal > val) minVal = val;
				if (maxVal < val) maxVal = val;
			}

			for (int i = 1; i < ampGraphDataC.Count; i++)
			{
				val = ampGraphDataC[i].Y;
				if (minVal > val) minVal = val;
				if (maxVal < val) maxVal = val;
			}

			double diffVal = maxVal - minVal;

			// Auto scale pads the range by INIT_PEAK_RANGE of its height on each side, so a range
			// of -20 to 10 becomes -21.5 to 11.5. A flat range is passed without padding.
			if (ds.IsAutoScale == true)
			{
				if (diffVal <= 0)
				{
					ampYScale.SetScaleAndScroll(minVal, maxVal, 1, amplitudeScrollBar);
				}
				else
				{
					ampYScale.SetScaleAndScroll(minVal - INIT_PEAK_RANGE * diffVal, maxVal + INIT_PEAK_RANGE * diffVal, 1, amplitudeScrollBar);
				}
			}
			else
			{
				// Fixed scale passes the ratio of the chosen visible span, eight times the scale
				// value, to the data height plus 10 percent. Example: a scale value of 5 and a
				// height of 30 give 40 / 33, about 1.21.
				double rangeSpan = 1.1 * diffVal;

				if (rangeSpan > 0)
				{
					double count = ampYScaleSpan() / rangeSpan;
					ampYScale.SetScaleAndScroll(minVal - INIT_PEAK_RANGE * diffVal, maxVal + INIT_PEAK_RANGE * diffVal, count, amplitudeScrollBar);
				}
				else
				{
					amplitudeScrollBar.ViewportSize = 1;
					amplitudeScrollBar.Minimum = 1;
					amplitudeScrollBar.Maximum = -1;
				}
			}
		}

		/// <summary>位相グラフの表示領域設定</summary>
		private void setPhScrollSpan()
		{
			// Phase always scrolls within -180 to 180. In fixed mode the count is four times the
			// visible span over 360, so a phase value of 45 gives a span of 90 and a count of 1.
			if (ds.IsAutoPhase == true)
			{
				phYScale.SetScaleAndScroll(-180, 180, 1, phaseScrollBar);
			}
			else
			{
				double count = phYScaleSpan() / 360;
				count *= 4;
				phYScale.SetScaleAndScroll(-180, 180, count, phaseScrollBar);
			}
		}

		/// <summary>ゲインのグラフ表示倍率再設定</summary>
		private void resetAmpGraphScale()
		{
			setAmpScrollSpan();
		}

		/// <summary>位相のグラフ表示倍率再設定</summary>
		private void resetPhGraphScale()
		{
			setPhScrollSpan();
		}

		/// <summary>グラフ描画クラス破棄処理</summary>
		private void DisposeGraphDataConverter()
		{
			if (graphDataConverter_ != null)
			{
				graphDataConverter_.Dispose();
				graphDataConverter_ = null;
			}
		}
		#endregion

		#region カーソル制御

		/// <summary>カーソルＡ選択時のクリックイベント</summary>
		private void cursorASelectionButton_Click(object sender, RoutedEventArgs e)
		{
			// Hides the peak bounds and switches the selected cursor. It then recomputes both
			// cursors from their stored frequencies so the displayed values match the current
			// series.
			peakRangeVisOff();
			cursor.SelectionChangeA();
			syncCursorDisplay();
		}

		/// <summary>カーソルＢ選択時のクリックイベント</summary>
		private void cursorBSelectionButton_Click(object sender, RoutedEventArgs e)
		{
			peakRangeVisOff();
			cursor.SelectionChangeB();
			syncCursorDisplay();
		}

		/// <summary>左にカーソル移動クリックイベント</summary>
		private void leftMovementButton_Click(object sender, RoutedEventArgs e)
		{
			peakRangeVisOff();
			moveCursor(-1);
		}

		/// <summary>右にカーソル移動クリックイベント</summary>
		private void rightMovementButton_Click(object sender, RoutedEventArgs e)
		{
			peakRangeVisOff();
			moveCursor(1);
		}

		private void toggleButtonPeakSet_Click(object sender, RoutedEventArgs e)
		{
			peakRangeVisOff();
			RedrawGraphPanel();
		}

		/// <summary>ピーク検索範囲カーソルを非表示にする</summary>
		private void peakRangeVisOff()
		{
			// Cursors 2 and 3 of the amplitude panel mark the peak-search window and are hidden
			// whenever the cursor is selected, stepped or the peak toggle changes.
			GraphCursor cursor3 = amplitudePanel.GetCursor(2);
			GraphCursor cursor4 = amplitudePanel.GetCursor(3);
			cursor3.Visible = false;
			cursor4.Visible = false;
		}

		/// <summary>グラフ左クリックイベント</summary>
		private void GraphMouseLeftButtonDown(object sender, GraphEventArgs e)
		{
			// Places the selected cursor on both panels from a click on either panel; with no
			// cursor selected, the click is ignored.
			GraphPanel a = sender as GraphPanel;
			int i = 0;

			//カーソルの選択によるカーソル位置（ポイント）のセット
			switch (cursor.SelectedCursor)
			{
			case selectedCursorTypes.selectedCursorA:
				i = 0;
				break;

			case selectedCursorTypes.selectedCursorB:
				i = 1;
				break;

			default:
				return;
			}

			//カーソルをクリックした所の位置にｾｯﾄ
			GraphCursor cursor1 = a.GetCursor(i);
			// The device point is turned into graph coordinates and its log X back into hertz, so
			// the searches below work in linear frequency.
			Point point = getLinerXPoint(cursor1, e.DeviceLocation);

			double bandwidthMargin_;
			double minFreq_;
			double maxFreq_;
			Point pointGain;
			Point pointPhase;
			Point cursorResult1;
			Point pointPhase2;

			// Peak search spans frameSwitch_FrequencyRange decades on each side of the click. A
			// click at 100 Hz with 0.05 gives log 2 ± 0.05, about 89.1 to 112.2 Hz. The bounds are
			// shown as cursors 2 and 3, and the highest base gain inside them is chosen.
			if (toggleButtonPeakSet.IsChecked == true)
			{
				bandwidthMargin_ = GRAPH_SETTING.frameSwitch_FrequencyRange;
				minFreq_ = Math.Log10(point.X) - bandwidthMargin_;
				maxFreq_ = Math.Log10(point.X) + bandwidthMargin_;
				double freqGainNumber_ = Math.Pow(10, minFreq_);
				double freqGainNumberR_ = Math.Pow(10, maxFreq_);
				GraphCursor startFrequency = amplitudePanel.GetCursor(2);
				GraphCursor lastFrequency = amplitudePanel.GetCursor(3);
				startFrequency.Location = cursorLocation(new Point(freqGainNumber_, 0));
				lastFrequency.Location = cursorLocation(new Point(freqGainNumberR_, 0));
				startFrequency.Visible = true;
				lastFrequency.Visible = true;

				//該当周波数間のポイントを検索
				Point[] range = getRangeDataPoint(freqGainNumber_, freqGainNumberR_);
				// With no base point inside the window, the point GetIndexFromX returns for the
				// click is used, as it is without peak search.
				if (range.Count() == 0)
				{
					//該当なし時はクリック位置のポイントを使用
					int index = ampGraphData.GetIndexFromX(point.X);
					pointGain = ampGraphData[index];
					pointPhase = phGraphData[index];
					index = ampGraphDataC.GetIndexFromX(point.X);
					cursorResult1 = ampGraphDataC[index];
					pointPhase2 = phGraphDataC[index];
				}
				else
				{
					//該当しているポイント中から最大ゲインポイントを検索
					double maxValue = range[0].Y;
					int maxPointIndex = 0;
					for (Int32 j = 0; j < range.Count(); j++)
					{
						if (range[j].Y > maxValue)
						{
							maxValue = range[j].Y;
							maxPointIndex = j;
						}
					}
					//もし、該当しているポイント中にピークが複数存在していて、その中に指定した周波数と同等のものがあったら採用する。
					List<int> count = new List<int>();
					// Ties for the top gain go to the point closest in hertz to the click; for
					// example, equal peaks at 95 and 104 Hz with a click at 100 Hz pick 104 Hz.
					for (int j = 0; j < range.Count(); j++)
					{
						if (range[j].Y == range[maxPointIndex].Y) //　同じゲインのコレクションを作る
						{
							count.Add(j);
						}
					}
					if (count.Count() > 1)	//　同じゲインが複数ある
					{										//　クリックした位置とゲインのポイントの誤差が小さい方を採用する
						List<double> test = new List<double>();
						for (int j = 0; j < count.Count(); j++)
						{
							test.Add(Math.Abs(point.X - range[count[j]].X));
						}
						double minTest = test[0];
						int minTestIndex = 0;
						for (int j = 0; j < test.Count(); j++)
						{
							if (test[j] < minTest)
							{
								minTest = test[j];
								minTestIndex = j;
							}
						}
						maxPointIndex = count[minTestIndex];
					}

					pointGain = range[maxPointIndex];
					// Phase and compare values are read at the index matching the chosen base
					// peak's frequency. The compare series is therefore sampled at the base peak,
					// not searched for a peak of its own.
					int index = ampGraphData.GetIndexFromX(range[maxPointIndex].X);
					pointPhase = phGraphData[index];
					index = ampGraphDataC.GetIndexFromX(range[maxPointIndex].X);
					cursorResult1 = ampGraphDataC[index];
					pointPhase2 = phGraphDataC[index];
				}
			}
			else
			{
				int index = ampGraphData.GetIndexFromX(point.X);
				pointGain = ampGraphData[index];
				pointPhase = phGraphData[index];
				index = ampGraphDataC.GetIndexFromX(point.X);
				cursorResult1 = ampGraphDataC[index];
				pointPhase2 = phGraphDataC[index];
			}

			//グラフ上のマイナス領域の対応
			{
				// The two series can end at different frequencies. max1 is the lower of the two
				// last X values, and a point beyond it is pulled back to that frequency so both
				// readings come from where both series have data.
				double max1 = ampGraphData[ampGraphData.Count - 1].X;
				if (max1 > ampGraphDataC[ampGraphDataC.Count - 1].X)
				{
					max1 = ampGraphDataC[ampGraphDataC.Count - 1].X;
				}
				if (pointGain.X > max1)
				{
					int index = ampGraphData.GetIndexFromX(max1);
					pointGain = ampGraphData[index];
					pointPhase = phGraphData[index];
				}

				if (cursorResult1.X > max1)
				{
					int index = ampGraphDataC.GetIndexFromX(max1);
					cursorResult1 = ampGraphDataC[index];
					pointPhase2 = phGraphDataC[index];
				}
			}

			// Cursor locations are in log-X space, while the results row keeps linear hertz in
			// slots 6 and 7, which syncCursorDisplay and moveCursor read back.
			amplitudePanel.GetCursor(i).Location = cursorLocation(pointGain);
			phasePanel.GetCursor(i).Location = cursorLocation(pointPhase);
			double[] results = new double[8];
			results[0] = pointGain.Y;
			results[1] = cursorResult1.Y;
			results[2] = cursorResult1.Y - pointGain.Y;
			results[3] = pointPhase.Y;
			results[4] = pointPhase2.Y;
			results[5] = pointPhase2.Y - pointPhase.Y;
			results[6] = pointGain.X;
			results[7] = cursorResult1.X;
			ds.CursorData.CursorSetValues(i, results);

			RedrawGraphPanel();
		}

		/// <summary>該当周波数間のポイントを検索</summary>
		/// <param name="minX">下限値</param>
		/// <param name="maxX">上限値</param>
		private Point[] getRangeDataPoint(double minX, double maxX)
		{
			// Narrows the indices returned for the bounds so both ends lie inside minX to maxX. If
			// no point lies inside, lastIndex ends one below startIndex and the array is empty.
			int startIndex = ampGraphData.GetIndexFromX(minX);
			if (ampGraphData[startIndex].X < minX)
			{
				startIndex++;
			}
			int lastIndex = ampGraphData.GetIndexFromX(maxX);
			if (ampGraphData[lastIndex].X > maxX)
			{
				lastIndex--;
			}
			Point[] pGains = new Point[lastIndex - startIndex + 1];
			for (Int32 i = startIndex; i <= lastIndex; i++)
			{
				pGains[i - startIndex] = ampGraphData[i];
			}
			return pGains;
		}

		private void syncCursorDisplay()
		{
			// For each valid cursor, recomputes the eight values from its stored frequencies,
			// snapping them to the current series, and then redraws. With an empty base series,
			// both cursors are invalidated and deselected instead.
			if (phasePanel.GetCursor(0) == null || amplitudePanel.GetCursor(0) == null)
			{
				return;
			}

			if (ampGraphData.Count <= 0)
			{
				ds.CursorData.CursorValidA = false;
				ds.CursorData.CursorValidB = false;
				cursor.SelectedCursor = selectedCursorTypes.selectedCursorNone;

				RedrawGraphPanel();
				return;
			}

			double[,] values;
			ds.CursorData.CursorGetAllValues(out values);

			//ゲイン
			amplitudePanel.GetCursor(0).Visible = ds.CursorData.CursorValidA;
			Point sampleP;

			// Cursor A reads base and compare gain at slot 6, the base frequency, and stores the X
			// values actually found into slots 6 and 7. The difference slots hold compare minus
			// base.
			if (ds.CursorData.CursorValidA)
			{
				sampleP = getDataPoint(ampGraphData, values[6, 0]);
				values[0, 0] = sampleP.Y;
				values[6, 0] = sampleP.X;
				amplitudePanel.GetCursor(0).Location = cursorLocation(sampleP);

				sampleP = getDataPoint(ampGraphDataC, values[6, 0]);
				values[1, 0] = sampleP.Y;
				values[7, 0] = sampleP.X;
				values[2, 0] = values[1, 0] - values[0, 0];
			}

			amplitudePanel.GetCursor(1).Visible = ds.CursorData.CursorValidB;

			if (ds.CursorData.CursorValidB)
			{
				sampleP = getDataPoint(ampGraphData, values[6, 1]);
				values[0, 1] = sampleP.Y;
				values[6, 1] = sampleP.X;
				amplitudePanel.GetCursor(1).Location = cursorLocation(sampleP);

				// For cursor B, the compare gain is looked up at its stored compare frequency in
				// slot 7.
				sampleP = getDataPoint(ampGraphDataC, values[7, 1]);
				values[1, 1] = sampleP.Y;
				values[7, 1] = sampleP.X;
				values[2, 1] = values[1, 1] - values[0, 1];
			}

			//位相
			phasePanel.GetCursor(0).Visible = ds.CursorData.CursorValidA;

			// For the phase values, cursor A uses slot 6 for the base series and slot 7, just
			// updated above, for the compare series.
			if (ds.CursorData.CursorValidA)
			{
				sampleP = getDataPoint(phGraphData, values[6, 0]);
				values[3, 0] = sampleP.Y;
				phasePanel.GetCursor(0).Location = cursorLocation(sampleP);

				sampleP = getDataPoint(phGraphDataC, values[7, 0]);
				values[4, 0] = sampleP.Y;
				values[5, 0] = values[4, 0] - values[3, 0];
			}

			phasePanel.GetCursor(1).Visible = ds.CursorData.CursorValidB;

			if (ds.CursorData.CursorValidB)
			{
				sampleP = getDataPoint(phGraphData, values[6, 1]);
				values[3, 1] = sampleP.Y;
				phasePanel.GetCursor(1).Location = cursorLocation(sampleP);

				sampleP = getDataPoint(phGraphDataC, values[7, 1]);
				values[4, 1] = sampleP.Y;
				values[5, 1] = values[4, 1] - values[3, 1];
			}

			ds.CursorData.CursorSetAllValues(values);

			RedrawGraphPanel();
		}

		/// <summary>カーソルを左右に移動する</summary>
		/// <param name="value">移動数値</param>
		private void moveCursor(int value)
		{
			// Steps the selected cursor by value points along the base series, clamped to its ends
			// and to max1. It then takes the compare point nearer in frequency of the index found
			// for that frequency and its neighbour in the step direction, with ties going to the
			// neighbour. Example: if the found index is at 9.8 Hz, the neighbour is at 10.3 Hz and
			// the base is at 10.0 Hz, the distances 0.2 and 0.3 keep 9.8 Hz.
			int cursorIndex_ = 0;

			switch (cursor.SelectedCursor)
			{
			case selectedCursorTypes.selectedCursorA:
				cursorIndex_ = 0;
				break;

			case selectedCursorTypes.selectedCursorB:
				cursorIndex_ = 1;
				break;

			default:
				return;
			}

			double max1 = ampGraphData[ampGraphData.Count - 1].X;

			if (max1 > ampGraphDataC[ampGraphDataC.Count - 1].X)
			{
				max1 = ampGraphDataC[ampGraphDataC.Count - 1].X;
			}

			double x = ds.CursorData.CursorGetValue(6, cursorIndex_);
			int index = ampGraphData.GetIndexFromX(x) + value;
			index = Math.Max(0, Math.Min(index, ampGraphData.Count - 1));

			if (ampGraphData[index].X > max1)
			{
				index--;
			}
			Point pointGain = ampGraphData[index];
			Point pointPhase = phGraphData[index];
		
			index = ampGraphDataC.GetIndexFromX(pointGain.X);
			double d1 = Math.Abs(ampGraphDataC[index].X - pointGain.X);
			// The neighbour is considered only when it exists; otherwise its distance is MaxValue
			// and the first index is kept.
			double d2 = (index + value >= 0 && index + value < ampGraphDataC.Count) ? Math.Abs(ampGraphDataC[index + value].X - pointGain.X) : double.MaxValue;

			if (d1 >= d2)
			{
				index += value;
			}
			if (ampGraphDataC[index].X > max1)
			{
				index--;
			}
			Point cursorResult = ampGraphDataC[index];
			Point pointPhase2 = phGraphDataC[index];

			double[] results = new double[8];
			results[0] = pointGain.Y;
			results[1] = cursorResult.Y;
			results[2] = cursorResult.Y - pointGain.Y;
			results[3] = pointPhase.Y;
			results[4] = pointPhase2.Y;
			results[5] = pointPhase2.Y - pointPhase.Y;
			results[6] = pointGain.X;
			results[7] = cursorResult.X;
			amplitudePanel.GetCursor(cursorIndex_).Location = cursorLocation(pointGain);
			phasePanel.GetCursor(cursorIndex_).Location = cursorLocation(pointPhase);

			ds.CursorData.CursorSetValues(cursorIndex_, results);

			RedrawGraphPanel();
		}

		/// <summary>指定点に合致するデータポイントを取得する</summary>
		/// <param name="graphData">検索するグラフデータ</param>
		/// <param name="posX">X座標</param>
		private Point getDataPoint(MultiDeltaData graphData, double posX)
		{
			// Snaps posX to a stored point of the given series through GetIndexFromX.
			int index = graphData.GetIndexFromX(posX);
			return graphData[index];
		}

		/// <summary>カーソル位置を取得する</summary>
		/// <param name="dataPoint">データポイント</param>
		private Point cursorLocation(Point dataPoint)
		{
			// Converts hertz to the log axis. Any X below 1, including 0 and negative values, maps
			// to 0, so Log10 never receives a non-positive value. Example: 1000 Hz gives 3.
			double r = dataPoint.X;

			if (r >= 1)
			{
				r = Math.Log10(r);
			}
			else
			{
				r = 0;
			}
			return new Point(r, dataPoint.Y);
		}

		/// <summary>選択したポイントの座標値を取得する</summary>
		/// <param name="cursor">カーソル</param>
		/// <param name="devicePoint">カーソルの位置</param>
		private Point getLinerXPoint(GraphCursor cursor, Point devicePoint)
		{
			// Inverse of cursorLocation: a graph X of 2.5 becomes 10^2.5, about 316 Hz.
			Point p = cursor.GraphPoint(devicePoint);
			return new Point(Math.Pow(10, p.X), p.Y);
		}

		/// <summary>ゲイン表示切替</summary>
		private void amplitudeSelectionComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			// Non-integer items switch to auto scale. An integer item sets the scale value and
			// resizes the Y span to eight divisions of it. SetIsAutoScaleNonFire(false) runs
			// before resetAmpGraphScale, so setAmpScrollSpan takes the fixed-scale branch;
			// SetIsAutoScale(false) follows.
			var cb1 = sender as ComboBox;
			
			if (cb1.SelectedItem.GetType().Name != "Int32")
			{
				ds.SetIsAutoScale(true);
			}
			else
			{
				ds.SetScaleValue((int)cb1.SelectedItem);
				ampYScale.Span = ampYScaleSpan();

				ds.SetIsAutoScaleNonFire(false);	//値の変更
				resetAmpGraphScale();	//ゲイングラフ表示領域再設定
				ds.SetIsAutoScale(false);
			}
		}

		/// <summary>ゲイングラフのスケール</summary>
		private double ampYScaleSpan()
		{
			// Eight times the scale value, matching the eight Y divisions set in setGraphArea; a
			// scale value of 5 gives a span of 40.
			return ds.ScaleValue * 8;
		}

		/// <summary>位相表示切替</summary>
		private void phaseSelectionComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			var cb1 = sender as ComboBox;

			if (cb1.SelectedItem.GetType().Name != "Int32")
			{
				ds.SetIsAutoPhase(true);
			}
			else
			{
				ds.SetPhaseValue((int)cb1.SelectedItem);
				phYScale.Span = phYScaleSpan();

				ds.SetIsAutoPhaseNonFire(false);	//値の変更
				resetPhGraphScale();	//位相グラフ表示領域再設定
				ds.SetIsAutoPhase(false);
			}
		}

		/// <summary>位相グラフのスケール</summary>
		private double phYScaleSpan()
		{
			// Twice the phase value; 90 gives a visible span of 180 degrees.
			return ds.PhaseValue * 2;
		}

		/// <summary>表示切替</summary>
		private void screenSwitchSelectionComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			// Maps the combo index to a graph type, falling back to index 0 for any index not in
			// graphTypeDictionary, including -1. Cursor values are then resynced, the phase panel
			// and its combo are hidden or shown to match, and the scales of the visible panels are
			// reset.
			var cb1 = sender as ComboBox;
			int value = cb1.SelectedIndex;

			if (!graphTypeDictionary.ContainsKey(value))
			{
				//辞書に存在しないものが選択された際は０番目を選択したことにする(Closeされる際に１番目を選択されるとこの処理が呼ばれる。backup済でこの処理を行うと落ちる。)
				value = 0;
				cb1.SelectedIndex = 0;
			}
			ds.SetGraphType((FrequencyResponseMeasurementDataSet.GraphTypes)graphTypeDictionary[value]);

			//位相・ゲインカーソル位置を表示する値を変更する
			syncCursorDisplay();

			if (ds.GraphType.Equals(FrequencyResponseMeasurementDataSet.GraphTypes.Amplitude))
			{
				phaseDockPanel.Visibility = Visibility.Collapsed;
				phaseSelectionComboBox.IsEnabled = false;

				//リサイズ
				resetAmpGraphScale();
			}
			else if (ds.GraphType.Equals(FrequencyResponseMeasurementDataSet.GraphTypes.AmpPhase))
			{
				phaseDockPanel.Visibility = Visibility.Visible;
				phaseSelectionComboBox.IsEnabled = true;

				//リサイズ
				resetAmpGraphScale();
				resetPhGraphScale();
			}
			peakRangeVisOff();
		}

		/// <summary>スクロールバーを動かしたときの処理（縦位置動く）</summary>
		private void amplitudeScrollBar_Scroll(object sender, ScrollEventArgs e)
		{
			ScrollBar a = sender as ScrollBar;
			// The Y start is derived as minus the viewport size minus the scroll value; a viewport
			// of 40 and a value of -20 give a start of -20.
			ampYScale.Start = -a.ViewportSize - a.Value;
			drawAmpGraph();
		}

		/// <summary>スクロールバーを動かしたときの処理（縦位置動く）</summary>
		private void phaseScrollBar_Scroll(object sender, ScrollEventArgs e)
		{
			ScrollBar a = sender as ScrollBar;
			phYScale.Start = -a.ViewportSize - a.Value;
			drawPhGraph();
		}

		/// <summary>グラフの表示X軸のスケール調整</summary>
		private void SyncXScale(double freqValue)
		{
			// Counts decades by dividing by 10 while the quotient stays above 1: 10000 gives 4,
			// 5000 gives 4, and 10 gives 1.
			int count = 1;
			while (freqValue / 10 > 1)
			{
				freqValue /= 10;
				count++;
			}
			ampXScale.Span = count;
			phXScale.Span = count;
		}

		#endregion

		#region　Xmlファイルリード
		/// <summary>
		/// Decodes the compare file. The zip is unpacked to XML using MergeDataName as the archive
		/// password. Then come the display attributes, the serialized conditions and notch filters,
		/// and the raw speed samples, which are run through the FFT converter into the compare
		/// buffers before drawing. A null path leaves everything unchanged.
		/// </summary>
		private void Read_Xmlfile(string xmlFilePath)
		{
			XmlDocument dataXml = new XmlDocument();
			var measuringTimes = 0;

			FrequencyResponseMeasurementDataSet cd = (FrequencyResponseMeasurementDataSet)this.Data;

			if (xmlFilePath != null)
			{
				dataXml = ArchiverUtility.DecompressZipToXml(xmlFilePath, MergeDataName);

				// 表示条件部の読み込み
				XmlNode dispNode = dataXml.SelectSingleNode(NODE_PATH_DISP_CONDITION);
				// Without a display condition node, the values from setDefault stay. Unknown
				// color, line or graph type text takes the lookup default, because the lookup
				// results are not checked here.
				if (dispNode != null)
				{
					// XMLから値を取得して表示部分に設定
					cd.ScaleString = LanguageXmlSettings.getTranslatedValue(dispNode.Attributes[XML_ATTRBT_AMPLITUDE]);
					cd.PhaseString = LanguageXmlSettings.getTranslatedValue(dispNode.Attributes[XML_ATTRBT_PHASE]);

					Color outColor;
					dictionaryColorFromString(LanguageXmlSettings.getTranslatedValue(dispNode.Attributes[XML_ATTRBT_LINECOLOR]), out outColor);
					cd.GraphColor = outColor;
					dictionaryColorFromString(LanguageXmlSettings.getTranslatedValue(dispNode.Attributes[XML_ATTRBT_BACKCOLOR]), out outColor);
					cd.GraphAreaColor = outColor;

					FrequencyResponseMeasurementDataSet.LineTypes outLineType;
					dictionaryLineTypesFromString(LanguageXmlSettings.getTranslatedValue(dispNode.Attributes[XML_ATTRBT_LINEWIDTH]), out outLineType);
					cd.LineType = outLineType;

					string graphTypeString = LanguageXmlSettings.getTranslatedValue(dispNode.Attributes[XML_ATTRBT_GRAPH_TYPE]);
					FrequencyResponseMeasurementDataSet.GraphTypes outType;
					dictionaryGraphTypeFromString(graphTypeString, out outType);
					cd.GraphType = outType;

					string fftWindow = string.Empty;
					XmlReaderUtility.GetTargetAttribute(dispNode, XML_ATTRBT_FFTWINDOW, out fftWindow, "");
					ds.SetFftWindowType(fftWindow);
				}

				// 周波数応答条件部分の読み込み
				try
				{
					// The whole document is deserialized again as FrequencyResponseData for the
					// notch filters and measurement conditions. A failure is logged and rethrown,
					// so WindowBase_Loaded closes the window.
					XmlSerializer serializer = new XmlSerializer(typeof(IOData.FrequencyResponseData));
					using (StringReader reader = new StringReader(dataXml.OuterXml))
					{
						IOData.FrequencyResponseData data = (IOData.FrequencyResponseData)serializer.Deserialize(reader);

						//ノッチフィルタ
						notchFilterVm_.ReflectForCompareData(data, notchFilterbaseVm_);     //Frequency characteristics から持参したファイルのデータを表示する物
						
						// 測定条件
						IOData.MeasurementCondition cnd = data.MeasurementCondition;
						cd.GainNo = cnd.GainNo;
						cd.MaxFrequency = cnd.MeasuringFrequency;
						cd.AddAmpSpeed = cnd.ShakingWidthSpeed;
						cd.AddAmpOffset = cnd.ShakingWidthOffset;
						cd.AddAmpTime = cnd.ShakingTime;
						cd.MaxAmp = cnd.AllowableMaxVibrating;
						cd.MeasuringTimes = cnd.MeasuringTimes;
					}
				}
				catch (Exception ex)
				{
					Logger.ErrorException(LOG_EVENT_ID, ex);
					throw;
				}

				// スペクトル部分の読み込み
				XmlNodeList spcNodes = dataXml.SelectNodes(NODE_PATH_SPECTRUM);
				// One measurement slot is created per spectrum node, and each node names its
				// 1-based slot in measuring_times and its sample count in data_count. The load
				// throws for a slot outside the node count, a negative count, more samples than
				// item elements, or a non-integer sample. Two nodes naming the same slot append
				// into the same lists.
				if (spcNodes.Count > 0)
				{
					freqRspMesDataList.Clear();
					for (int i = 0; i < spcNodes.Count; i++)
					{
						freqRspMesDataList.Add(new FrequencyResponceMeasurementData());
					}

					for (int j = 0; j < spcNodes.Count; j++)
					{
						int times = int.Parse(LanguageXmlSettings.getTranslatedValue(spcNodes[j].Attributes[XML_ATTRBT_MEASURING_TIMES]));
						measuringTimes = int.Parse(LanguageXmlSettings.getTranslatedValue(spcNodes[j].Attributes[XML_ATTRBT_DATA_COUNT]));

						XmlNodeList itemNodes = spcNodes[j].SelectNodes("item");

						if (times < 1 || times > freqRspMesDataList.Count || measuringTimes < 0 || measuringTimes > itemNodes.Count)
						{
							throw new Exception();
						}

						freqRspMesDataList[times - 1].SpeedCommandValueList.Capacity = measuringTimes;
						freqRspMesDataList[times - 1].SpeedFeedbackValueList.Capacity = measuringTimes;

						int speedCommandValue = 0;
						int speedFeedbackValue = 0;
						for (int i = 0; i < measuringTimes; i++)
						{
							XmlNode node = itemNodes[i];
							if (!int.TryParse(LanguageXmlSettings.getTranslatedValue(node.Attributes[XML_ATTRBT_SPEED_COMMAND]), out speedCommandValue)
								|| !int.TryParse(LanguageXmlSettings.getTranslatedValue(node.Attributes[XML_ATTRBT_SPEED_FEEDBACK]), out speedFeedbackValue))
							{
								throw new Exception();
							}
							freqRspMesDataList[times - 1].SpeedCommandValueList.Add(speedCommandValue);
							freqRspMesDataList[times - 1].SpeedFeedbackValueList.Add(speedFeedbackValue);
						}
					}

					int bufferSize;
					// The compare series spacing is computed as for the base series in
					// OnInitialized, but from the file's own conditions, so the two spacings can
					// differ; FreqBase records it on the data set.
					CalcBufferSize(FftResponceSampleCount((int)Math.Round(cd.MaxFrequency), cd.AddAmpTime), out bufferSize);
					double xscale = Math.Round(cd.MaxFrequency) / bufferSize;

					ampGraphDataC.DeltaX = xscale;
					phGraphDataC.DeltaX = xscale;
					ampGraphDataC.StartX = xscale;
					phGraphDataC.StartX = xscale;
					//ここで表示したものののセット
					cd.FreqBase = xscale;
					GainNoDestination.Text = cd.GainNo.ToString();

					// The converter is sized by bufferSize and the file's FFT window. Samples are
					// copied into rows of a bufferSize*2 by 2 array, with command in column 0 and
					// feedback in column 1, and a measurement with more samples than rows throws.
					// MeasurementCount is set to i + 1 before each call, and the converter writes
					// into the compare gain and phase buffers by ref.
					FrequencyResponceDataConverter converter = FrequencyResponceDataConverter.CreateInstance(ds.FftWindowType, bufferSize);
					int[,] cdata = new int[bufferSize * 2, 2];
					for (int i = 0; i < freqRspMesDataList.Count; i++)
					{
						numberOfMeasurement = i + 1;
						converter.MeasurementCount = numberOfMeasurement;
						FrequencyResponceMeasurementData freqRspMesData = freqRspMesDataList[i];
						List<int> spdCmdValues = freqRspMesData.SpeedCommandValueList;
						List<int> spdFbValues = freqRspMesData.SpeedFeedbackValueList;
						if (spdCmdValues.Count > cdata.GetLength(0))
						{
							throw new Exception();
						}
						for (int j = 0; j < spdCmdValues.Count; j++)
						{
							cdata[j, 0] = spdCmdValues[j];
							cdata[j, 1] = spdFbValues[j];
						}
						converter.ToGraphData(cdata, ref amplGraphDataCBuffer_, ref phaseGraphDataCBuffer_);
					}
					// The FFT data is marked valid only after every measurement is converted; that
					// flag lets drawAmpGraph and drawPhGraph fill their series.
					isFftDataValid = true;
					drawGraph();
					converter.Dispose();
					converter = null;
				}
			}
		}

		/// <summary>FFTのサンプル数</summary>
		public int FftResponceSampleCount(int freqency, int analisysTime)
		{
			// The sample period in microseconds is 1e6 divided by the frequency, halved, and the
			// count is analysis time times 1000 over that period. Example: 1000 and 1000 give a
			// period of 500 and 2000 samples. A freqency of 0 makes the period infinite and the
			// count 0.
			double load = 1000000.0 / freqency / 2;
			return (int)Math.Round(analisysTime * 1000 / load);
		}

		/// <summary>バッファサイズから収集データ数取得</summary>
		private int CalcBufferSize(int sampleCount, out int bufferSize)
		{
			// Finds the smallest power of two, starting from 1024, that is at least sampleCount
			// and returns half of it in bufferSize. For example, 2000 samples give 2048 and a
			// buffer size of 1024, while any count up to 1024, including 0, gives 512. The return
			// value itself is always 0.
			int ret = 0;
			bufferSize = 32767;

			int checkBufferSize = (int)Math.Pow(2, 10);
			while (true)
			{
				if (sampleCount <= checkBufferSize)
				{
					bufferSize = checkBufferSize / 2;
					break;
				}
				checkBufferSize *= 2;
			}
			return ret;
		}

		#endregion

		#region データ簡易チェック&ユーティリティ

		/// <summary>共通データ取得</summary>
		public Object GetGlobalKeyValue(GlobalVariableSet.GlobalKeys key)
		{
			// Returns a boxed false for a missing key or a value that is neither string nor bool;
			// a string value is returned as a string and a bool as a bool. The string test uses
			// the declared value type, and the bool test uses the runtime type of the value.
			Object ret = false;
			if (@global.Contains(key))
			{
				if (@global.GetValueType(key) == typeof(String))
				{
					ret = @global.GetValue(key) as string;
				}
				else if (@global.GetValue(key).GetType() == typeof(bool))
				{
					ret = (bool)@global.GetValue(key);
				}
			}
			return ret;
		}

		/// <summary>文字列から辞書検索して線太さの値を返す</summary>
		/// <returns>値検索結果（一致時true）</returns>
		private bool dictionaryLineTypesFromString(string srcString, out FrequencyResponseMeasurementDataSet.LineTypes lineType)
		{
			// Matches the thickness captions first and casts the matching value to LineTypes; the
			// loop does not stop, so the last match wins. Otherwise it accepts the enum names or
			// fixed English captions. Unmatched text returns false with THIN.
			bool ret = false;
			lineType = FrequencyResponseMeasurementDataSet.LineTypes.THIN;

			//設定リストの物と一致するか
			for (int i = 0; i < DISPLAY_SETTING.thickness_Caption.Length; i++)
			{
				if (srcString == DISPLAY_SETTING.thickness_Caption[i])
				{
					lineType = (FrequencyResponseMeasurementDataSet.LineTypes)DISPLAY_SETTING.thickness_ContentCaption[i];
					ret = true;
				}
			}
			//設定リストに無い物かチェック
			if (ret == false)
			{
				if ( srcString == FrequencyResponseMeasurementDataSet.LineTypes.THIN.ToString() || srcString == "Thin line")
				{
					lineType = FrequencyResponseMeasurementDataSet.LineTypes.THIN;
					ret = true;
				}
				else if ( srcString == FrequencyResponseMeasurementDataSet.LineTypes.LineBold.ToString() || srcString == "Bold line")
				{
					lineType = FrequencyResponseMeasurementDataSet.LineTypes.LineBold;
					ret = true;
				}
				else if ( srcString == FrequencyResponseMeasurementDataSet.LineTypes.LineThick.ToString() || srcString == "Thick yarn line")
				{
					lineType = FrequencyResponseMeasurementDataSet.LineTypes.LineThick;
					ret = true;
				}
			}
			return ret;
		}

		/// <summary>文字列から辞書検索して色の値を返す</summary>
		/// <returns>値検索結果（一致時true）</returns>
		private bool dictionaryColorFromString(string srcString, out Color retColor)
		{
			// Tries line captions, then background captions, then a fixed set of color names or
			// their ToString forms. Unmatched text returns false with the first line color, which
			// Read_Xmlfile uses either way.
			bool ret = false;

			retColor = DISPLAY_SETTING.lineColor_Value[0];

			//色指定文字列が設定リストと一致するか
			for (int i = 0; i < DISPLAY_SETTING.lineColor_Caption.Length; i++)
			{
				if (srcString == DISPLAY_SETTING.lineColor_Caption[i])
				{
					retColor = DISPLAY_SETTING.lineColor_Value[i];
					ret = true;
					break;
				}
			}
			//色指定文字列が設定リストと一致しなかったため、背景リストと一致するかチェック
			if (ret == false)
			{
				for (int i = 0; i < DISPLAY_SETTING.background_Caption.Length; i++)
				{
					if (srcString == DISPLAY_SETTING.background_Caption[i])
					{
						retColor = DISPLAY_SETTING.background_Value[i];
						ret = true;
						break;
					}
				}
			}
			//色指定文字列が設定リストにも背景リストにも一致しなかったため、設定リストにない物かチェック
			if (ret == false)
			{
				if ( srcString == Colors.Red.ToString() || srcString == "Red")
				{
					retColor = Colors.Red;
					ret = true;
				}
				else if ( srcString == Colors.Green.ToString() || srcString == "Green")
				{
					retColor = Colors.Green;
					ret = true;
				}
				else if ( srcString == Colors.Blue.ToString() || srcString == "Blue")
				{
					retColor = Colors.Blue;
					ret = true;
				}
				else if ( srcString == Colors.Yellow.ToString() || srcString == "Yellow")
				{
					retColor = Colors.Yellow;
					ret = true;
				}
				else if ( srcString == Colors.Cyan.ToString() || srcString == "Cyan")
				{
					retColor = Colors.Cyan;
					ret = true;
				}
				else if ( srcString == Colors.Purple.ToString() || srcString == "Purple")
				{
					retColor = Colors.Purple;
					ret = true;
				}
				else if ( srcString == Colors.Black.ToString() || srcString == "Black")
				{
					retColor = Colors.Black;
					ret = true;
				}
				else if ( srcString == Colors.White.ToString() || srcString == "White")
				{
					retColor = Colors.White;
					ret = true;
				}
				else if ( srcString == Colors.Orange.ToString() || srcString == "Orange")
				{
					retColor = Colors.Orange;
					ret = true;
				}
			}
			return ret;
		}

		/// <summary>文字列から辞書検索してグラフの表示形式を返す</summary>
		/// <returns>値検索結果（選択肢リストと一致時true）</returns>
		private bool dictionaryGraphTypeFromString(string srcString, out FrequencyResponseMeasurementDataSet.GraphTypes graphType)
		{
			// A caption match parses the type number before the first comma of the content entry
			// at the same index. The fallback names set graphType but still return false, so the
			// result only reports a caption match.
			bool ret = false;
			graphType = FrequencyResponseMeasurementDataSet.GraphTypes.AmpPhase;

			//グラフ種類の選択肢リストと読み込んだ物が一致するか
			for (int i = 0; i < DISPLAY_SETTING.screenSwitch_Caption.Length; i++)
			{
				int value;
				if (srcString == DISPLAY_SETTING.screenSwitch_Caption[i] && Int32.TryParse(DISPLAY_SETTING.screenSwitch_ContentCaption[i].Split(',')[0].Trim(), out value))
				{
					graphType = (FrequencyResponseMeasurementDataSet.GraphTypes)value;
					ret = true;
					break;
				}
			}
			//グラフ種類の選択肢リストに無い物かチェック
			if (ret == false)
			{
				if ( srcString == FrequencyResponseMeasurementDataSet.GraphTypes.AmpPhase.ToString() || srcString == "Amp&Phase" )
				{
					graphType = FrequencyResponseMeasurementDataSet.GraphTypes.AmpPhase;
				}
				else if ( srcString == FrequencyResponseMeasurementDataSet.GraphTypes.Amplitude.ToString() || srcString == "Amplitude" )
				{
					graphType = FrequencyResponseMeasurementDataSet.GraphTypes.Amplitude;
				}
			}
			return ret;
		}

		/// <summary>文字列から辞書検索して単位を返す</summary>
		/// <returns>値検索結果（一致時true）</returns>
		private bool dictionaryUnitFromGraphType(FrequencyResponseMeasurementDataSet.GraphTypes graphType, out string unit)
		{
			// Finds the content entry with exactly two comma fields whose number equals the graph
			// type and returns its second field as the Y axis unit; entries without a unit are
			// skipped.
			bool ret = false;
			unit = "";

			foreach (var s in DISPLAY_SETTING.screenSwitch_ContentCaption)
			{
				var a = s.Split(',');
				int i;
				if (2 == a.Length && int.TryParse(a[0], out i) && i == (int)graphType)
				{
					unit = a[1];
					ret = true;
					break;
				}
			}
			return ret;
		}

		/// <summary>文字列からカラー情報の取得用 "R,G,B"に限る</summary>
		/// <returns>値検索結果（変換成功時true）</returns>
		private bool getColorFromString(string rgbString, out Color retColor)
		{
			// Needs at least three comma fields, and extra fields are ignored. Each channel is
			// clamped to 0 to 255, and any clamped or unparsable channel returns false while still
			// building a color, so 300,-5,abc yields 255,0,0. Fewer than three fields yield black
			// and false.
			bool ret = true;
			string[] sorce = rgbString.Split(',');

			if (sorce.Length < 3)
			{
				retColor = Color.FromRgb(0, 0, 0);
				return false;
			}
			else
			{
				int valR;
				if (Int32.TryParse(sorce[0], out valR))
				{
					if (valR < 0)
					{
						valR = 0;
						ret = false;
					}
					else if (255 < valR)
					{
						valR = 255;
						ret = false;
					}
				}
				else
				{
					ret = false;
				}
				int valG;
				if (Int32.TryParse(sorce[1], out valG))
				{
					if (valG < 0)
					{
						valG = 0;
						ret = false;
					}
					else if (255 < valG)
					{
						valG = 255;
						ret = false;
					}
				}
				else
				{
					ret = false;
				}
				int valB;
				if (Int32.TryParse(sorce[2], out valB))
				{
					if (valB < 0)
					{
						valB = 0;
						ret = false;
					}
					else if (255 < valB)
					{
						valB = 255;
						ret = false;
					}
				}
				else
				{
					ret = false;
				}
				retColor = Color.FromRgb((byte)valR, (byte)valG, (byte)valB);
			}
			return ret;
		}

		/// <summary>文字列からカラー情報の取得用 "R,G,B|R,G,B|R,G,B"に限る</summary>
		/// <returns>値検索結果（全て変換成功時true）</returns>
		private bool getColorListFromString(string inString, out Color[] outValues)
		{
			// Converts each bar-separated entry. An entry that is clamped or fails leaves its slot
			// at the default Color and makes the result false, while the array length always
			// equals the entry count.
			bool ret = true;
			string[] sorceStr = inString.Split('|');
			outValues = new Color[sorceStr.Count()];
			int index = 0;
			Color col;
			foreach (var value in sorceStr)
			{
				if (getColorFromString(value, out col) == true)
				{
					outValues.SetValue(col, index);
				}
				else
				{
					ret = false;
				}
				index++;
			}
			return ret;
		}

		/// <summary>文字列からINTリスト作成用 "R|R|R"に限る</summary>
		/// <returns>値検索結果（全て変換成功時true）</returns>
		private bool getIntListFromString(string inString, out int[] outValues)
		{
			// Same pattern for integers: a failed entry keeps 0 in its slot and makes the result
			// false, and an empty string gives one entry, which fails.
			bool ret = true;
			string[] sorceStr = inString.Split('|');
			outValues = new int[sorceStr.Count()];
			int index = 0;

			foreach (var value in sorceStr)
			{
				int val;
				if (Int32.TryParse(value, out val))
				{
					outValues.SetValue(val, index);
				}
				else
				{
					ret = false;
				}
				index++;
			}
			return ret;
		}

		/// <summary>値設定用構造体要素をリードする</summary>
		private bool getValueRangeStruct(XmlNode node, out ValueRangeStruct valueRange, 
									int minMin, int maxMin, int defaultMin, 
									int minMax, int maxMax, int defaultMax, 
									int minDegits, int maxDegits, int defaultDegits)
		{
			// Reads the min, max and digits of one range node. Each of these three is stored as
			// the value CheckValue.CheckMinMaxValue returns for its allowed bounds, and a false
			// result from that check marks an error. An empty attribute, or an exception such as
			// one from a null node, takes the default. The initial value is required and checked
			// against the final min and max; if it is missing or non-numeric, the method throws
			// with Source error, which readSettingFile uses to choose its message.
			bool ret = true;
			int readValue;
			int checkValue;
			string str;
			valueRange = new ValueRangeStruct();

			//MinValue
			try
			{
				str = LanguageXmlSettings.getTranslatedValue(node.Attributes["min_value"]);
				if (Int32.TryParse(str, out readValue))
				{
					if (CheckValue.CheckMinMaxValue(readValue, minMin, maxMin, out checkValue) == false)
					{
						ret = false;
					}
					valueRange.minValue = checkValue;
				}
				else
				{
					if (str != "")
					{
						ret = false;
					}
					valueRange.minValue = defaultMin;
				}
			}
			catch (Exception)
			{
				valueRange.minValue = defaultMin;
			}

			//MaxValue
			try
			{
				str = LanguageXmlSettings.getTranslatedValue(node.Attributes["max_value"]);
				if (Int32.TryParse(str, out readValue))
				{
					if (CheckValue.CheckMinMaxValue(readValue, minMax, maxMax, out checkValue) == false)
					{
						ret = false;
					}
					valueRange.maxValue = checkValue;
				}
				else
				{
					if (str != "")
					{
						ret = false;
					}
					valueRange.maxValue = defaultMax;
				}
			}
			catch (Exception)
			{
				valueRange.maxValue = defaultMax;
			}

			//Min&Max大小比較
			if (valueRange.minValue > valueRange.maxValue)
			{
				// If min ends above max, both return to their defaults. Example: the excitation
				// time defaults are 500 and 5000, so a file giving 6000 and 5000 resets the range
				// to 500 and 5000 and the method returns false.
				ret = false;
				valueRange.minValue = defaultMin;
				valueRange.maxValue = defaultMax;
			}

			//Degits
			try
			{
				str = LanguageXmlSettings.getTranslatedValue(node.Attributes["degits"]);
				if (Int32.TryParse(str, out readValue))
				{
					if (CheckValue.CheckMinMaxValue(readValue, minDegits, maxDegits, out checkValue) == false)
					{
						ret = false;
					}
					valueRange.degits = checkValue;
				}
				else
				{
					if (str != "")
					{
						ret = false;
					}
					valueRange.degits = defaultDegits;
				}
			}
			catch (Exception)
			{
				valueRange.degits = defaultDegits;
			}

			//InitValue
			try
			{
				str = LanguageXmlSettings.getTranslatedValue(node.Attributes["init_value"]);
				if (Int32.TryParse(str, out readValue))
				{
					if ( CheckValue.CheckMinMaxValue(readValue, valueRange.minValue, valueRange.maxValue, out checkValue) == false)
					{
						ret = false;
					}
					valueRange.initValue = checkValue;
				}
				else
				{
					throw new Exception() { Source = "error" };
				}
			}
			catch (Exception ex)
			{
				throw ex;
			}
			return ret;
		}

		#endregion
	}
}
