/*
 * Holds the settings and display state of an oscilloscope view: four channel rows, the trigger,
 * cursor colors, time span, logging, and the combo-box candidate lists the UI binds to. Changes
 * reach listeners in two ways. FirePropertyChanged raises INotifyPropertyChanged for bindings.
 * FireDataChanged raises the base DataSet event with a DataIndex built from a string id and
 * optional indices. Each nested ChSetting reports its own data changes through the owning set,
 * tagged with its channel index. The per-channel candidate arrays exist only after their Init
 * methods run, and UpdateStatusbarInfo rebuilds the status-bar texts, tooltip and backgrounds from
 * the current values and the configuration held in oscdataStruct.
 */
using ZalroRo.Common.Data;
using ZalroRo.Common.Graph.Lib;
using ZalroRo.Application.Xml;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Text.RegularExpressions;
using System.IO;

namespace ZalroRo.Application.Data
{
	/// <summary>
	/// Extends DataSet for its data-changed event and implements IFireDataChanged, so nested
	/// ChSetting objects can report their changes through this instance.
	/// </summary>
	public class OscilloscopeDataSet : DataSet, IFireDataChanged, INotifyPropertyChanged {
		//コンストラクタ.
		public OscilloscopeDataSet()
		{
			//CH設定を作る.
			chSettingList = new List<ChSetting>();
			// Four channel rows are created with indices 0 to 3. Each keeps this set as its
			// IFireDataChanged target, so its data-changed ids arrive tagged with that index, and
			// the status bar indexes this list with GetTriggerTargetCh().
			chSettingList.Add(new ChSetting(this, 0));
			chSettingList.Add(new ChSetting(this, 1));
			chSettingList.Add(new ChSetting(this, 2));
			chSettingList.Add(new ChSetting(this, 3));
			triggerTarget = new List<StringComboItem>();
			// Three cursor color lists, indexed 0 to 2 by the cursor number passed to
			// SelectCursorColor. They start empty and must be filled before a Select call, because
			// element 0 is the fallback.
			cursor_ItemList = new List<ColorComboItem>[3];
			for (int i = 0; i < 3; i++) {
				cursor_ItemList[i] = new List<ColorComboItem>();
			}
			timeSpanList = new List<string>();
			graphCursorData = new GraphCursorData(this, 0);
			expandItemList = new List<ExpandItem>();
			timeMeasurementItemList = new List<object>();
			cursolColor = new System.Windows.Media.Color();
			// -1 marks no measurement time chosen yet. UpdateStatusbarValues indexes the caption
			// array with this value, so a real position must be set before the status bar is
			// updated.
			this.TimeMeasurementSelectIndex = -1;
			resolveList = new List<string>();
			displayOrderStr = new ObservableCollection<string>();
			// Editing defaults are a setting unit of mm and a command unit of 0.01.
			this.SettingUnit = "mm";
			this.CommandUnit = 0.01;
			unitAndPrecisionDic = new Dictionary<string, string>();
		}
		#region fireProperyChanged

			//プロパティを通知
			#region プロパティ変更通知処理

			/// <summary>
			/// プロパティ値が変更されたときに発生します。
			/// </summary>
			public event PropertyChangedEventHandler PropertyChanged;

			/// <summary>
			/// プロパティ値の変更を通知します。
			/// </summary>
			/// <param name="info">値が変更されたプロパティ</param>
			private void FirePropertyChanged(String info)
			{
				//プロパティ値が変更されたことを通知する.
				if (PropertyChanged != null) {
					// Raised only when a handler is attached. The name passed must match the bound
					// property name for a binding to refresh.
					PropertyChanged(this, new PropertyChangedEventArgs(info));
				}
			}
			#endregion
		#endregion

		#region 初期化部分
		private bool isInitializing;
		public bool IsInitializing
		{
			get { return isInitializing; }
			set { isInitializing = value; }

		}

		private bool isUnitChangeEnabled;
		public bool IsUnitChangeEnabled
		{
			get { return isUnitChangeEnabled; }
			set { isUnitChangeEnabled = value; }
		}

		private double inputPreTriggerDelayTime;
		public double InputPreTriggerDelayTime
		{
			get { return inputPreTriggerDelayTime; }
			set { inputPreTriggerDelayTime = value; }
		}

		private Dictionary<String, String> unitAndPrecisionDic;
		public void AddUnitAndPrec(string unit, string prec)
		{
			// Dictionary.Add throws ArgumentException when the unit is already present, so each
			// unit can be registered only once.
			unitAndPrecisionDic.Add(unit, prec);
		}

		public double GetPrecision(string unit)
		{
			// Starts at 1, so an unknown unit yields a neutral precision. When the unit exists but
			// its text does not parse, TryParse overwrites precision with 0. Example: stored
			// "0.01" returns 0.01.
			double precision = 1;
			if (unitAndPrecisionDic.ContainsKey(unit)) {
				Double.TryParse(unitAndPrecisionDic[unit], out precision);
			}
			return precision;
		}

		public string GetUnitFormat(string unit)
		{
			int decimalLength = 0;
			if (unitAndPrecisionDic.ContainsKey(unit)) {
				string precision = unitAndPrecisionDic[unit];
				// Counts the characters after the first '.' in the stored precision text. Example:
				// "0.01" gives dPos 1 and length 4, so 4 - 1 - 1 = 2 and the result is "F2". "1"
				// has no '.', so the count is forced to 0 and the result is "F0".
				int dPos = precision.IndexOf('.');
				decimalLength = precision.Length - dPos - 1;
				if (dPos == -1) {
					decimalLength = 0;
				}
			}//if (unitAndPrecisionDic.ContainsKey(unit)) {
			else{
				decimalLength = 0;
			}
			// The result is a fixed-point format string for double.ToString; an unregistered unit
			// also gets "F0".
			return "F" + decimalLength.ToString();
		}

		#endregion

		/// <summary>
		/// The three overloads wrap the id and zero, one or two indices into a DataIndex and raise
		/// the base DataSet change event. ChSetting uses the one-index form with its channel
		/// number.
		/// </summary>
		public void FireDataChanged(String id)
		{
			base.FireDataChangedEvent(new DataIndex(id));
		}
		public void FireDataChanged(String id, int ix1)
		{
			base.FireDataChangedEvent(new DataIndex(id, ix1));
		}
		public void FireDataChanged(String id, int ix1, int ix2)
		{
			base.FireDataChangedEvent(new DataIndex(id, ix1, ix2));
		}

		//DataList用.
		public MultiDeltaDataList DataList { get; set; }

		private bool isDirtySetting;
		public bool IsDirtySetting {
			get { return this.isDirtySetting; }
			set { this.isDirtySetting = value; }
		}

		private string openXmlFile;
		public string OpenXmlFile {
			get { return this.openXmlFile; }
			set { this.openXmlFile = value; }
		}
		
		//ch設定の情報全体
		private List<ChSetting> chSettingList;
		/// <summary>
		/// Exposes the list reference read-only. Its four entries from the constructor are the
		/// channel rows that the rest of the class indexes.
		/// </summary>
		public List<ChSetting> ChSettingList {
			get { return this.chSettingList; }
		}
		private double dataResolve;
		public double DataResolve {
			get {
				return this.dataResolve;
			}
			set {
				// The previous value is saved into lastDataResolve only when the new value differs
				// from lastDataResolve. Example: with current 1 and last 0.5, setting 2 gives last
				// 1 and current 2; setting 1 next matches last, so last stays 1. PropertyChanged
				// fires in both branches.
				if (lastDataResolve == value) {
					this.dataResolve = value;
					FirePropertyChanged("DataResolve");
				}else{
					lastDataResolve = this.dataResolve;
					this.dataResolve = value;
					FirePropertyChanged("DataResolve");
				}
			}
		}
		
		private int dataResolveIndex;
		//とりあえず追加
		public int DataResolveIndex {
			get {
				return this.dataResolveIndex;
			}
			set {
				// Notifies under the name DataResolve, not DataResolveIndex, so bindings on
				// DataResolve re-read when the index changes.
				this.dataResolveIndex = value;
				this.FirePropertyChanged("DataResolve");
			}
		}

		private double lastDataResolve;
		public double LastDataResolve {
			get {
				return this.lastDataResolve;
			}
			set {
				this.lastDataResolve = value;
			}
		}
		
		//設定から見たデバイスの値
		public string MeasuredDataResolve { get; set; }

		/// <summary>
		/// In the status bar, index 0 selects the infinite measurement-time text and any other
		/// index the timed text.
		/// </summary>
		public int TimeMeasurementSelectIndex { get; set; }
		
		public String MeasuredTimeMeasurement { get; set; }
		
		private List<object> timeMeasurementItemList;
		public List<object> TimeMeasurementItemList {
			get {
				return this.timeMeasurementItemList;
			}
		}

		/// <summary>
		/// Returns the list entry that matches a numeric text, for use as a binding selection.
		/// Non-numeric text returns element 0. Otherwise the first boxed double equal to the parsed
		/// value is returned, with element 0 as the fallback, so the list must hold at least one
		/// entry.
		/// </summary>
		public object SelectTimeMeasurementForBind(string value)
		{
			double target = 0;
			bool isNumerable = Double.TryParse(value, out target);
			if (!isNumerable) {
				return this.timeMeasurementItemList[0];
			}else{
				foreach (object o in this.timeMeasurementItemList)
				{
					double d = 0;
					try{
						// An unboxing cast needs exactly double, so a boxed int or any other type
						// throws here and the entry is skipped.
						d = (double)o;
					}catch(Exception){
						continue;
					}
					if (d == target) {
						return o;
					}
				}
				return this.timeMeasurementItemList[0];
			}
		}
		
		private bool isValidLogging;
		public bool IsValidLogging {
			get { return isValidLogging; }
			set {
				isValidLogging = value;
				this.FirePropertyChanged("IsValidLogging");
			}
		}
				
		private double timeSpan;
		public double TimeSpan {
			get { return this.timeSpan; }
			set {
				// Raises the DataSet id TimeSpanChanged before the property notification, so both
				// data listeners and bindings see the new span.
				this.timeSpan = value;
				FireDataChanged("TimeSpanChanged");
				this.FirePropertyChanged("TimeSpan");
			}
		}
		
		private List<String> timeSpanList;
		public List<String> TimeSpanList {
			get { return timeSpanList; }
		}

		private ColorComboItem cursorAColor;
		
		public ColorComboItem CursorAColor {
			get {
				return this.cursorAColor;
			}
			set {
				this.cursorAColor = value;
				FirePropertyChanged("CursorAColor");
			}
		}
		
		private ColorComboItem cursorBColor;
		public ColorComboItem CursorBColor {
			get {
				return this.cursorBColor;
			}
			set {
				this.cursorBColor = value;
				FirePropertyChanged("CursorBColor");
			}
		}
		
		private ColorComboItem cursorTriggerColor;
		public ColorComboItem CursorTriggerColor {
			get {
				return this.cursorTriggerColor;
			}
			set {
				this.cursorTriggerColor = value;
				FirePropertyChanged("CursorTriggerColor");
			}
		}

		private List<ColorComboItem>[] cursor_ItemList;
		public List<ColorComboItem>[] Cursor_ItemList {
			get { return cursor_ItemList; }
		}
		/// <summary>
		/// Finds the color item of the given cursor whose Value text equals value. Items whose
		/// Value.ToString throws are skipped, and the first item of that cursor's list is the
		/// fallback, so the list must not be empty.
		/// </summary>
		public ColorComboItem SelectCursorColor(int cursorNo, string value) {
			foreach (ColorComboItem colorItem in this.cursor_ItemList[cursorNo])
			{
				String str = "";
				try{
					str = colorItem. Value.ToString();
				}catch(Exception){
					continue;
				}
				if (str == value) {
					return colorItem;
				}
			}
			return this.cursor_ItemList[cursorNo][0];
		}
		/// <summary>
		/// Index-based pick with fallbacks. A cursor number at or beyond the array length resets
		/// both numbers to 0, and an index outside the chosen list resets only the index to 0.
		/// Example: with three lists of five items, (1, 7) returns list 1 item 0, and (5, 2)
		/// returns list 0 item 0.
		/// </summary>
		public ColorComboItem SelectCursorColor(int cursorNo, int index){
			if (this.cursor_ItemList.Count()> cursorNo) {
				if (this.cursor_ItemList[cursorNo].Count() > index && index >= 0) {
					return this.cursor_ItemList[cursorNo][index];
				}
				index = 0;
			}else{
				cursorNo = 0;
				index = 0;
			}
			return this.cursor_ItemList[cursorNo][index];
		}

		private bool isTriggerValid;
		public bool IsTriggerValid {
			get { return isTriggerValid; }
			set {
				isTriggerValid = value;
				this.FirePropertyChanged("IsTriggerValid");
			}
		}

		private String triggerTargetCh;

		public String TriggerTargetCh {
			get { return triggerTargetCh; }
			set {
				triggerTargetCh = value;
				this.FirePropertyChanged("TriggerTargetCh");
			}
		}

		private int triggerTargetChIndex;
		public int TriggerTargetChIndex  {
			get { return triggerTargetChIndex; }
			set { triggerTargetChIndex = value; }
		}

		public int TriggerTargetChDataType { get; set; }

		/// <summary>
		/// Converts the trigger channel text into a zero-based channel index by parsing everything
		/// after its first two characters and subtracting one. Example: a tail of "3" gives 2. If
		/// the tail does not parse, TryParse sets index to 0, so the method returns 0 rather than
		/// -1. The result indexes ChSettingList in UpdateStatusbarValues.
		/// </summary>
		public int GetTriggerTargetCh()
		{
			int index = -1;
			if (Int32.TryParse(this.triggerTargetCh.Substring(2),out index)) {
				index--;
			}
			return index;
		}

		private string triggerThresholdDecimal_;
		/// <summary>
		/// Formats the threshold with the string set through the write-only
		/// TriggerThresholdDecimal. With no format set, double.ToString uses general formatting.
		/// </summary>
		public string TriggerThresholdStr {
			get { return this.triggerThreshold.ToString(triggerThresholdDecimal_); }
		}

		public string TriggerThresholdDecimal{
			set {triggerThresholdDecimal_ = value;}
		}

		private double triggerThreshold;
		public double TriggerThreshold
		{
			get {
				return this.triggerThreshold;
			}
			set {
				// TriggerThresholdStr is also notified because its text is derived from this
				// value.
				this.triggerThreshold = value;
				FireDataChanged("TriggerThresholdChanged");
				FirePropertyChanged("TriggerThreshold");
				FirePropertyChanged("TriggerThresholdStr");
			}
		}

		private double triggerThresholdProp;
		public double TriggerThresholdProp
		{
			// The stored value is one hundredth of what was assigned, so setting 50 reads back
			// 0.5.
			get { return triggerThresholdProp; }
			set {
				triggerThresholdProp = value * 0.01;
			}
		}

		private double triggerDelayTime;
		public double TriggerDelayTime {
			get { return this.triggerDelayTime; }
			set {
				this.triggerDelayTime = value;
				//ここでデバイスに送る.
				FireDataChanged("TriggerDelayTimeChanged");
				this.FirePropertyChanged("TriggerDelayTime");
			}
		}

		/// <summary>
		/// Writes the same field as TriggerDelayTime but raises no data or property change, so a
		/// value can be loaded without notifying listeners.
		/// </summary>
		public double TriggerDelayTimeNotFire {
			get { return this.triggerDelayTime; }
			set {
				this.triggerDelayTime = value;
			}
		}

		private List<OrderItem> orderList;
		public List<OrderItem> OrderList {
			get { return orderList; }
			set {
				orderList = value ;
				// Replacing the whole list notifies bindings; adding to or removing from the
				// current list does not.
				this.FirePropertyChanged("OrderList");
			}
		}
		
		private List<string> resolveList;
		public List<string> ResolveList {
			get { return resolveList; }
			set { resolveList = value; }
		}
		
		//ch行を増やした時.
		private List<DoubleComboItem>[] scaleCh_ItemList;
		public List<DoubleComboItem>[] ScaleCh_ItemList {
			get { return scaleCh_ItemList; }
		}
		/// <summary>
		/// The scale, offset, line color, standard item and max device number arrays are created
		/// only by their Init methods, not by the constructor. Each Init replaces the whole array
		/// with size empty lists, dropping any items already added. The Get and Select methods need
		/// Init to have run first.
		/// </summary>
		public void InitScaleCh_ItemList(int size) {
			this.scaleCh_ItemList = new List<DoubleComboItem>[ size];
			for (int i = 0; i < size; i++) {
				scaleCh_ItemList[i] = new List<DoubleComboItem>();
			}
		}

		public List<DoubleComboItem> GetScaleCh_ItemList(int index)
		{
			return this.scaleCh_ItemList[index];
		}

		/// <summary>
		/// Returns the scale item whose Value equals value exactly as a double. A value that
		/// differs only by rounding falls back to the first item of that channel's list.
		/// </summary>
		public DoubleComboItem SelectScale(int index, double value)
		{
			foreach (DoubleComboItem scaleItem in this.scaleCh_ItemList[index])
			{
				double doub = 0;
				try{
					doub = scaleItem.Value;
				}catch(Exception){
					continue;
				}
				if (doub == value) {
					return scaleItem;
				}
			}
			return this.scaleCh_ItemList[index][0];
		}
		
		//ch行を増やした時.
		private List<DoubleComboItem>[] offsetCh_ItemList;
		public List<DoubleComboItem>[] OffsetCh_ItemList{
			get { return offsetCh_ItemList; }
		}
		
		//Chの行数によるコンテナ生成.
		public void InitOffsetCh_ItemList(int size)
		{
			// size is the number of channel rows; the Get methods then take a channel index below
			// it.
			this.offsetCh_ItemList = new List<DoubleComboItem>[ size];
			for (int i = 0; i < size; i++) {
				offsetCh_ItemList[i] = new List<DoubleComboItem>();
			}
		}
		//Index指定をしてOffsetコレクションを返す.
		public List<DoubleComboItem> GetOffsetCh_ItemList(int index)
		{
			return this.offsetCh_ItemList[index];
		}

		//ch行を増やした時.
		private List<ColorComboItem>[] lineColorCh_ItemList;
		public List<ColorComboItem>[] LineColorCh_ItemList
		{
			get { return lineColorCh_ItemList; }
		}
		//Chの行数コレクションを作る
		public void InitLineColorCh_ItemList(int size)
		{
			this.lineColorCh_ItemList = new List<ColorComboItem>[ size];
			for (int i = 0; i < size; i++) {
				lineColorCh_ItemList[i] = new List<ColorComboItem>();
			}
		}
		//Indexを基にコレクション返却
		public List<ColorComboItem> GetLineColorCh_ItemList(int index)
		{
			return this.lineColorCh_ItemList[index];
		}
		
		/// <summary>
		/// Uses the same text matching and first-item fallback as SelectCursorColor, applied to the
		/// line color list of the given channel.
		/// </summary>
		public ColorComboItem SelectlineColor(int index, string value)
		{
			foreach (ColorComboItem colorItem in this.lineColorCh_ItemList[index])
			{
				String str = "";
				try{
					str = colorItem. Value.ToString();
				}catch(Exception){
					continue;
				}
				if (str == value) {
					return colorItem;
				}
			}
			return this.lineColorCh_ItemList[index][0];
		}
		
		/// <summary>
		/// A channel number at or beyond the array length resets both numbers to 0. Otherwise an
		/// index outside that channel's list, including a negative one, resets only the index to 0.
		/// </summary>
		public ColorComboItem SelectlineColor(int chNo, int index)
		{
			if (this.lineColorCh_ItemList.Count() > chNo) {
				if (this.lineColorCh_ItemList[chNo].Count() <= index || index < 0) {
					index = 0;
				}
			}else {
				chNo = 0;
				index = 0;
			}
			return this.lineColorCh_ItemList[chNo][index];
		}

		private List<StringComboItem> triggerTarget;
		public List<StringComboItem> TriggerTarget {
			get { return this.triggerTarget; }
		}

		private List<StandardItem>[] standardItemList;
		
		/// <summary>
		/// Unlike the other candidate arrays this one has no property; it is reachable only through
		/// GetStandardItemList after this call.
		/// </summary>
		public void InitStandardItemList(int size) {
			this.standardItemList = new List<StandardItem>[size];
			for (int i = 0; i < size; i++) {
				standardItemList[i] = new List<StandardItem>();
			}
		}

		public List<StandardItem> GetStandardItemList(int index){
			return this.standardItemList[index];
		}
		
		private List<ExpandItem> expandItemList;
		public List<ExpandItem> ExpandItemList
		{
			get { return this.expandItemList; }
		}
		
		private List<MaxDeviceNoItem>[] maxDeviceNoItemList;
		public List<MaxDeviceNoItem>[] MaxDeviceNoItemList{
			get { return this.maxDeviceNoItemList; }
		}

		//Chの行数コレクションを作る.
		public void InitMaxDeviceNoItemList(int size)
		{
			this.maxDeviceNoItemList = new List<MaxDeviceNoItem>[ size];
			for (int i = 0; i < size; i++) {
				maxDeviceNoItemList[i] = new List<MaxDeviceNoItem>();
			}
		}
		//Indexを基にコレクション返却.
		public List<MaxDeviceNoItem> GetMaxDeviceNoItemList(int index)
		{
			return this.maxDeviceNoItemList[index];
		}

		/// <summary>
		/// Starts with a fixed default directory. The setter notifies so bound path fields refresh,
		/// while LogFileName and LogInitialFileName do not notify.
		/// </summary>
		private String logFilePath = "C:\\Documents and Settings\\user\\My Documents";
		
		public String LogFilePath
		{
			get {
				return logFilePath;
			}
			set {
				logFilePath = value;
				this.FirePropertyChanged("LogFilePath");
			}
		}
		
		private String logFileName;
		public String LogFileName
		{
			get {
				return logFileName;
			}
			set {
				logFileName = value;
			}
		}
		
		//保存ファイルの初期値
		private String logInitialFileName;
		public String LogInitialFileName {
			get {
				return this.logInitialFileName;
			}
			set {
				logInitialFileName = value;
			}
		}
		
		//すでに存在しているログファイル群を得る
		public static List<string> ExistLogFiles(string baseFilePath)
		{
			List<string> logFileList = new List<string>();
			string fname = Path.GetFileNameWithoutExtension(baseFilePath);
			string ext = Path.GetExtension(baseFilePath);
			string searchPattern = fname + "_????" + ext;
			string[] files = Directory.GetFiles(Path.GetDirectoryName(baseFilePath), searchPattern);
			//最後の桁がすべて数字のものだけが対象
			string checkPattern = fname + @"_\d\d\d\d";
			foreach (string file in files) {
				if (Regex.IsMatch(Path.GetFileNameWithoutExtension(file), checkPattern)) {
					logFileList.Add(file);
				}
			}
			return logFileList;
		}
		
		private bool triggerTimingOn = true;

		public bool TriggerTimingOn {
			get { return this.triggerTimingOn; }
			set {
				this.triggerTimingOn = value;
				this.FirePropertyChanged("TriggerTimingOn");
			}
		}
		
		/// <summary>
		/// Both properties share triggerTimingOn. Each setter notifies only its own name, so a
		/// binding on the other property is not told of the change.
		/// </summary>
		public bool TriggerTimingOff {
			get { return !this.triggerTimingOn; }
			set {
				this.triggerTimingOn =! value;
				this.FirePropertyChanged("TriggerTimingOff");
			}
		}

		private BitmapSource triggerOnImage;
		public BitmapSource TriggerOnImage{
			get { return triggerOnImage; }
			set {
				triggerOnImage = value;
				this.FirePropertyChanged("TriggerOnImage");
			}
		}

		private BitmapSource triggerOffImage;
		public BitmapSource TriggerOffImage {
			get { return triggerOffImage; }
			set {
				triggerOffImage = value;
				this.FirePropertyChanged("TriggerOffImage");
			}
		}

		private string oscilloSettingTooltip;
		public string OscilloSettingTooltip {
			get { return this.oscilloSettingTooltip; }
			set {
				this.oscilloSettingTooltip = value;
				this.FirePropertyChanged("OscilloSettingTooltip");
			}
		}

		/// <summary>
		/// Relative image paths, one of which UpdateStatusbarValues assigns to TriggerImageStatus
		/// according to TriggerTimingOn.
		/// </summary>
		private const String ON_STATUS_IMAGE = @"../img/OnStatus.PNG";
		private const String OFF_STATUS_IMAGE = @"../img/OffStatus.PNG";

		//ステータスバー表示用文字列.
		private readonly String DATA_RESOLVE_STATUS = LanguageXmlSettings.getValue("oscilloscopeDataResolveStatus");
		/// <summary>
		/// These texts are read from the language settings once per instance, at construction.
		/// UpdateStatusbar uses them as composite format strings for string.Format, passing one or
		/// two arguments to each. STATUS_SPRIT_STRING is the separator that joins the tooltip
		/// parts.
		/// </summary>
		private readonly String MEASUREMENT_TIME_INFINITY_STATUS = LanguageXmlSettings.getValue("oscilloscopeMeasurementTimeInfinityStatus");
		private readonly String MEASUREMENT_TIME_STATUS = LanguageXmlSettings.getValue("oscilloscopeMeasurementTimeStatus");
		private readonly String LOGGING_STATUS = LanguageXmlSettings.getValue("oscilloscopeLoggingStatus");
		private readonly String TRIGGER_STATUS = LanguageXmlSettings.getValue("oscilloscopeTriggerStatus");
		private readonly String TRIGGER_CH_STATUS = LanguageXmlSettings.getValue("oscilloscopeTriggerChStatus");
		private readonly String THRESHOLD_UNIT_NONE_STATUS = LanguageXmlSettings.getValue("oscilloscopeThresholdUnitNoneStatus");
		private readonly String THRESHOLD_STATUS = LanguageXmlSettings.getValue("oscilloscopeThresholdStatus");
		private readonly String DELAY_TIME_STATUS = LanguageXmlSettings.getValue("oscilloscopeDelayTimeStatus");
		private readonly String STATUS_ON = LanguageXmlSettings.getValue("oscilloscopON");
		private readonly String STATUS_OFF = LanguageXmlSettings.getValue("oscilloscopOFF");
		private readonly String STATUS_SPRIT_STRING = LanguageXmlSettings.getValue("oscilloscopeStatusToolTipSplitString");
		private readonly String UNIT_MSEC = LanguageXmlSettings.getValue("settings.common_unit_msec");
		private readonly String UNIT_SEC = LanguageXmlSettings.getValue("settings.common_unit_sec");
		private readonly String STATUS_AVAILABILITY = LanguageXmlSettings.getValue("commonAvailability");
		private readonly String STATUS_INVALID = LanguageXmlSettings.getValue("settings.common_invalid");

		/// <summary>
		/// Configuration read by UpdateStatusbarValues. Because it is a struct held in a public
		/// field, its nested fields can be assigned in place, while copies made from it still share
		/// its arrays.
		/// </summary>
		public OscdataStruct oscdataStruct;

		private String dataResolveStatus;
		public String DataResolveStatus {
			get { return this.dataResolveStatus; }
			set {
				this.dataResolveStatus = value;
				this.FirePropertyChanged("DataResolveStatus");
			}
		}
		
		private String dataResolveToolTip;
		public String DataResolveToolTip {
			get { return this.dataResolveToolTip; }
			set {
				this.dataResolveToolTip = value;
				this.FirePropertyChanged("DataResolveToolTip");
			}
		}

		/// <summary>
		/// The value and unit status properties hold the raw pieces that UpdateStatusbar formats.
		/// Some of their setters notify and others do not, so bindings should use the formatted
		/// status texts.
		/// </summary>
		private string dataResolveValueStatus;
		public String DataResolveValueStatus {
			get { return this.dataResolveValueStatus; }
			set { this.dataResolveValueStatus = value; }
		}

		private string dataResolveUnitStatus;
		public String DataResolveUnitStatus {
			get { return this.dataResolveUnitStatus; }
			set { this.dataResolveUnitStatus = value; }
		}

		private String measurementTimeStatus;
		public String MeasurementTimeStatus {
			get { return this.measurementTimeStatus; }
			set {
				this.measurementTimeStatus = value;
				this.FirePropertyChanged("MeasurementTimeStatus");
			}
		}

		private string measurementTimeValueStatus;
		public String MeasurementTimeValueStatus {
			get { return this.measurementTimeValueStatus; }
			set {
				this.measurementTimeValueStatus = value;
				this.FirePropertyChanged("MeasurementTimeValueStatus");
			}
		}

		private string measurementTimeUnitStatus;
		public String MeasurementTimeUnitStatus {
			get { return this.measurementTimeUnitStatus; }
			set {
				this.measurementTimeUnitStatus = value;
				this.FirePropertyChanged("MeasurementTimeUnitStatus");
			}
		}

		private String loggingStatus;
		public String LoggingStatus {
			get { return this.loggingStatus; }
			set {
				this.loggingStatus = value;
				this.FirePropertyChanged("LoggingStatus");
			}
		}

		private string loggingValueStatus;
		public String LoggingValueStatus {
			get { return this.loggingValueStatus; }
			set { this.loggingValueStatus = value; }
		}

		private String triggerStatus;
		public String TriggerStatus {
			get { return this.triggerStatus; }
			set {
				this.triggerStatus = value;
				this.FirePropertyChanged("TriggerStatus");
			}
		}

		private string triggerValueStatus;
		public String TriggerValueStatus {
			get { return this.triggerValueStatus; }
			set { this.triggerValueStatus = value; }
		}

		private string triggerChStatus;
		public String TriggerChStatus {
			get { return this.triggerChStatus; }
			set {
				this.triggerChStatus = value;
				this.FirePropertyChanged("TriggerChStatus");
			}
		}

		private string triggerChValueStatus;
		public String TriggerChValueStatus {
			get { return this.triggerChValueStatus; }
			set { this.triggerChValueStatus = value; }
		}

		private String triggerImageStatus;
		public String TriggerImageStatus {
			get { return this.triggerImageStatus; }
			set {
				this.triggerImageStatus = value;
				this.FirePropertyChanged("TriggerImageStatus");
			}
		}

		private String triggerImageToolTip;
		public String TriggerImageToolTip {
			get { return this.triggerImageToolTip; }
			set {
				this.triggerImageToolTip = value;
				this.FirePropertyChanged("TriggerImageToolTip");
			}
		}
		
		private String thresholdStatus;
		public String ThresholdStatus {
			get { return this.thresholdStatus; }
			set {
				this.thresholdStatus = value;
				this.FirePropertyChanged("ThresholdStatus");
			}
		}

		private string thresholdValueStatus;
		public String ThresholdValueStatus {
			get { return this.thresholdValueStatus; }
			set { this.thresholdValueStatus = value; }
		}

		private string thresholdUnitStatus;
		public String ThresholdUnitStatus {
			get { return this.thresholdUnitStatus; }
			set {
				this.thresholdUnitStatus = value;
				this.FirePropertyChanged("ThresholdUnitStatus");
			}
		}

		private String delayTimeStatus;
		public String DelayTimeStatus {
			get { return this.delayTimeStatus; }
			set {
				this.delayTimeStatus = value;
				this.FirePropertyChanged("DelayTimeStatus");
			}
		}

		private string delayTimeValueStatus;
		public String DelayTimeValueStatus {
			get { return this.delayTimeValueStatus; }
			set { this.delayTimeValueStatus = value; }
		}

		private string delayTimeUnitStatus;
		public String DelayTimeUnitStatus {
			get { return this.delayTimeUnitStatus; }
			set { this.delayTimeUnitStatus = value; }
		}

		/// <summary>
		/// These brush setters raise no notification. UpdateStatusBarBackground assigns them on
		/// each status-bar update.
		/// </summary>
		private System.Windows.Media.SolidColorBrush loggingBackground_;
		public System.Windows.Media.SolidColorBrush LoggingBackground {
			get { return loggingBackground_; }
			set { loggingBackground_ = value; }
		}

		private System.Windows.Media.SolidColorBrush triggerBackground_;
		public System.Windows.Media.SolidColorBrush TriggerBackground {
			get { return triggerBackground_; }
			set { triggerBackground_ = value; }
		}
		
		//ステータスバーを更新する.
		public void UpdateStatusbarInfo()
		{
			//値を格納する.
			UpdateStatusbarValues();
			//実表示.
			UpdateStatusbar();
			//ツールチップ.
			UpdateStatusbarTooltip();
			//背景色.
			UpdateStatusBarBackground();
			
		}
		
		#region ステータスバー関連.
		//値を格納する.
		private void UpdateStatusbarValues()
		{
			
			//データ分解能
			DataResolveValueStatus = DataResolve.ToString();
			
			//データ分解能単位
			DataResolveUnitStatus = UNIT_MSEC;
			
			//測定時間
			MeasurementTimeValueStatus =
				oscdataStruct.measurement_setting.measurement_time.candidate_caption[this.TimeMeasurementSelectIndex];
			
			//測定時間単位
			MeasurementTimeUnitStatus = UNIT_SEC;
			
			//ロギング
			if (IsValidLogging) {
				// The measurement time caption has already been read from oscdataStruct at
				// TimeMeasurementSelectIndex. That index must therefore be a valid position in
				// candidate_caption, not the constructor's -1, and the configuration must be
				// loaded. Logging and trigger each show the localized available or invalid word.
				LoggingValueStatus = STATUS_AVAILABILITY;
			}else {
				LoggingValueStatus = STATUS_INVALID;
			}

			if (IsTriggerValid) {
				TriggerValueStatus = STATUS_AVAILABILITY;
			}else{
				TriggerValueStatus = STATUS_INVALID;
			}
			
			//トリガch
			TriggerChValueStatus = TriggerTargetCh;
			
			//トリガされる？
			if (TriggerTimingOn) {
				// The image path follows TriggerTimingOn, and UpdateStatusbarTooltip picks the on
				// or off word from the same flag.
				TriggerImageStatus = ON_STATUS_IMAGE;
			}else {
				TriggerImageStatus = OFF_STATUS_IMAGE;
			}
			
			//しきい値
			ThresholdValueStatus = TriggerThreshold.ToString();
			
			//しきい値単位
			ThresholdUnitStatus = ChSettingList[GetTriggerTargetCh()].UnitString;

			//遅延溜時間
			DelayTimeValueStatus = TriggerDelayTime.ToString();

			//遅延時間単位
			DelayTimeUnitStatus = UNIT_SEC;

		}
		
		//値をもとにStringを作成する
		private void UpdateStatusbar()
		{
			
			//データ分解能
			DataResolveStatus = string.Format(DATA_RESOLVE_STATUS, DataResolveValueStatus, DataResolveUnitStatus);
			//測定時間(無限)
			if (TimeMeasurementSelectIndex == 0) {
				// Index 0 uses the infinity text, which takes only the caption; any other index
				// also passes the seconds unit. UpdateStatusbarValues must run first, because
				// these formats read the pieces it stores.
				MeasurementTimeStatus = string.Format(MEASUREMENT_TIME_INFINITY_STATUS, MeasurementTimeValueStatus);
			}else {
				MeasurementTimeStatus = string.Format(MEASUREMENT_TIME_STATUS, MeasurementTimeValueStatus, MeasurementTimeUnitStatus);	
			}
			//ロギング
			LoggingStatus = string.Format(LOGGING_STATUS, LoggingValueStatus);
			//トリガ
			TriggerStatus = string.Format(TRIGGER_STATUS, TriggerValueStatus);
			//トリガch
			TriggerChStatus = string.Format(TRIGGER_CH_STATUS, TriggerChValueStatus);
			//しきい値
			if (string.IsNullOrEmpty(ThresholdUnitStatus)) {
				// The unit comes from the trigger channel's UnitString; when it is null or empty,
				// the unit-less format is used. The number shown is TriggerThresholdStr, so it
				// follows the format set through TriggerThresholdDecimal rather than
				// ThresholdValueStatus.
				ThresholdStatus = string.Format(THRESHOLD_UNIT_NONE_STATUS, TriggerThresholdStr);
			}else {
				ThresholdStatus = string.Format(THRESHOLD_STATUS, TriggerThresholdStr, ThresholdUnitStatus);	
			}
			//遅延時間
			DelayTimeStatus = string.Format(DELAY_TIME_STATUS, DelayTimeValueStatus, DelayTimeUnitStatus);
		}

		//ツールチップ
		private void UpdateStatusbarTooltip()
		{
			//トリガ時タイミングのツールチップ
			if (TriggerTimingOn) {
				// The tooltip joins the formatted texts built by UpdateStatusbar, so it must be
				// rebuilt after them. UpdateStatusbarInfo runs values, texts, tooltip and
				// backgrounds in that order.
				TriggerImageToolTip = STATUS_ON;
			}else {
				TriggerImageToolTip = STATUS_OFF;
			}
			
			//ツールチップ
			OscilloSettingTooltip = DataResolveStatus + STATUS_SPRIT_STRING +
				MeasurementTimeStatus + STATUS_SPRIT_STRING +
				LoggingStatus + STATUS_SPRIT_STRING +
				TriggerStatus + STATUS_SPRIT_STRING +
				TriggerChStatus + STATUS_SPRIT_STRING +
				TriggerImageToolTip + STATUS_SPRIT_STRING +
				ThresholdStatus + STATUS_SPRIT_STRING +
				DelayTimeStatus;
		}
		
		//背景色
		private void UpdateStatusBarBackground()
		{
			//ロギング状態
			if (IsValidLogging) {
				// Valid logging or trigger gets a yellow background. Invalid logging sets the
				// brush to null, while an invalid trigger uses Transparent.
				LoggingBackground = System.Windows.Media.Brushes.Yellow;
			}else {
				LoggingBackground = null;
			}
			
			//トリガ状態
			if (IsTriggerValid) {
				TriggerBackground = System.Windows.Media.Brushes.Yellow;
			}else{
				TriggerBackground = System.Windows.Media.Brushes.Transparent;
			}
		}
		#endregion
		#region コンバートXML用データ

		//規定回転数(表示用)
		private int ratedSpeedRpmViewer = -1;
		/// <summary>
		/// Each of these viewer numbers defaults to -1, which is not a valid list position, until a
		/// converted configuration sets it.
		/// </summary>
		public int RatedSpeedRpmViewer {
			get { return this.ratedSpeedRpmViewer; }
			set { this.ratedSpeedRpmViewer = value; }
		}

		//パルス指令X方向移動単位(表示用)
		private int machinMoveStrViewer = -1;
		public int MachinMoveStrViewer {
			get { return this.machinMoveStrViewer; }
			set { this.machinMoveStrViewer = value; }
		}
		
		//設定単位(表示用)
		private int settingUnitStrViewer = -1;
		public int SettingUnitStrViewer {
			get { return this.settingUnitStrViewer; }
			set { this.settingUnitStrViewer = value; }
		}
		
		//指令単位(表示用)
		private int commandUnitStrViewer_ = -1;
		public int CommandUnitStrViewer {
			get { return this.commandUnitStrViewer_; }
			set { this.commandUnitStrViewer_ = value; }
		}
		
		//使用モータ機種(表示用)
		private int motorTypeStrViewer = -1;
		public int MotorTypeStrViewer {
			get { return this.motorTypeStrViewer; }
			set { this.motorTypeStrViewer = value; }
		}

		//使用VPS機種(表示用)
		private int vpsTypeStrViewer = -1;
		public int VpsTypeStrViewer {
			get { return this.vpsTypeStrViewer; }
			set { this.vpsTypeStrViewer = value; }
		}

		//使用VPH機種(表示用)
		private int vphTypeStrViewer = -1;
		public int VphTypeStrViewer {
			get { return this.vphTypeStrViewer; }
			set { this.vphTypeStrViewer = value; }
		}

		//モータ規定回転数(表示用)
		private int baseRatedSpeedStrViewer = -1;
		public int BaseRatedSpeedStrViewer {
			get { return this.baseRatedSpeedStrViewer; }
			set { this.baseRatedSpeedStrViewer = value; }
		}

		//最大移動速度1(表示用)
		private int maxspeed1StrViewer = -1;
		public int Maxspeed1StrViewer {
			get { return this.maxspeed1StrViewer; }
			set { this.maxspeed1StrViewer = value; }
		}
		#endregion
		#region 編集用プロパティ
		//設定単位
		public String SettingUnit {get;set;}
		//指令単位
		public double CommandUnit {get;set;}
		public String CommandUnitText {
			get {
				// Shows up to eight decimals with trailing zeros dropped: 0.01 shows as 0.01 and 1
				// as 1.
				return CommandUnit.ToString("0.########");
			}
		}
		#endregion
		#region カーソルデータ
		//カーソルデータ
		private GraphCursorData graphCursorData;
		public GraphCursorData CursorData{
			get { return this.graphCursorData; }
		}
		#endregion
		#region グラフの色変更
		//枠
		private System.Windows.Media.Color cursolColor;
		public System.Windows.Media.Color CursolColor
		{
			get {
				return this.cursolColor;
			}
			set {
				this.cursolColor = value;
				// The setter and SetCursolColor store the same field but raise different ids,
				// CursolColor and CursolColor2, so data listeners can tell the two paths apart.
				FireDataChanged("CursolColor");
			}
		}

		//固定用
		public void SetCursolColor(System.Windows.Media.Color cursolColor)
		{
			this.cursolColor = cursolColor;
			FireDataChanged("CursolColor2");
		}

		#endregion
		#region AtoBの範囲選択用
		private string[] cursorAtoBMinArray;
		public string[] CursorAtoBMinArray
		{
			get { return this.cursorAtoBMinArray; }
			set { this.cursorAtoBMinArray = value; }
		}
		private string[] cursorAtoBMaxArray;
		public string[] CursorAtoBMaxArray
		{
			get { return this.cursorAtoBMaxArray; }
			set { this.cursorAtoBMaxArray = value; }
		}
		#endregion
		private string loadFactorUnit_;
		public string LoadFactorUnit
		{
			get { return this.loadFactorUnit_; }
			set { this.loadFactorUnit_ = value; }
		}
		private string loadFactorValue_;
		public string LoadFactorValue{
			get { return this.loadFactorValue_; }
			set { this.loadFactorValue_ = value; }
		}
		private int extensionBoard;
		public int ExtensionBoard
		{
			get { return this.extensionBoard; }
			set { this.extensionBoard = value; }
		}
		private double clockBaseTime;
		public double ClockBaseTime
		{
			get {return this.clockBaseTime;}
			set {this.clockBaseTime = value;}
		}

		//表示順
		private int[] displayOrder;
		public int[] DisplayOrder
		{
			get { return this.displayOrder; }
			set { this.displayOrder = value; }
		}
		private ObservableCollection<string> displayOrderStr;
		public ObservableCollection<string> DisplayOrderStr
		{
			get { return this.displayOrderStr; }
			// Replacing the collection notifies bindings; edits inside the current collection are
			// reported by ObservableCollection itself.
			set {
				this.displayOrderStr = value;
				this.FirePropertyChanged("DisplayOrderStr");
			}
		}

		//class定義部分.
		/*・準標準化機能情報*/
		public class StandardItem
		{
			#region プロパティ変更通知処理
			/// <summary>
			/// プロパティ値が変更されたときに発生します。
			/// </summary>
			public event PropertyChangedEventHandler PropertyChanged;
			/// <summary>
			/// プロパティ値の変更を通知します。
			/// </summary>
			/// <param name="info">値が変更されたプロパティ</param>
			private void FirePropertyChanged(String info)
			{
				//プロパティ値が変更されたことを通知する.
				if (PropertyChanged != null) {
					PropertyChanged(this, new PropertyChangedEventArgs(info));
				}
			}
			#endregion
			public String Device { get; set;}                //デバイス
			public String Access { get;set; }                // Access
			private String UnitString;
			/// <summary>
			/// Besides storing the text, the setter derives DecimalNum from the digits after the
			/// '.' in the part that follows the first '='. Example: "mm=0.01" yields "0.01", with
			/// dPos 1 and length 4, so DecimalNum is "F2". "mm=1" gives "F0", and text with no '='
			/// also gives "F0".
			/// </summary>
			public string unit {
				get { return this.UnitString; }
				set {
					if (value.Contains("=")) {
						int index = value.IndexOf("=");
						String recipro = value.Substring(index + 1);
						int dPos = recipro.IndexOf('.');
						int decimalLength = recipro.Length - dPos - 1;
						if (dPos == -1) {
							decimalLength = 0;
						}
						DecimalNum = "F" + decimalLength.ToString();
					}else{
						DecimalNum = "F0";
					}
					this.UnitString = value;
				}
			}
			public String DecimalNum {get;set; }
			public int UnitType { get; set; }
			public int Min_value { get; set; }
			public int Max_value { get; set; }
			public int Initial_value { get; set; }
			public String Caption { get; set; }
			public String SignalName { get; set; }
			public int Data_Type { get; set; }
			public bool Is_valid { get; set; }
			public bool Is_Negative_Logic { get; set; }
			private bool bitValue;
			/// <summary>
			/// Notifies under the name Value rather than BitValue.
			/// </summary>
			public bool BitValue {
				get { return this.bitValue; }
				set {
					this.bitValue = value;
					FirePropertyChanged("Value");
				}
			}
			/// <summary>
			/// Scales the raw integer limit by the factor chosen in GetMatchSettingUnit. Example:
			/// Min_value 5 with unit "mm=0.01" and Data_Type 0 gives 0.05.
			/// </summary>
			public double getMin_Value_Double(int unit){
				return Min_value * GetMatchSettingUnit(unit);
			}
			public double getMax_Value_Double(int unit){
				return Max_value * GetMatchSettingUnit(unit);
			}
			private double GetMatchSettingUnit(int unit)
			{
				double unitValue = 1;
				// For Data_Type 1 the factor applies only when UnitType equals the requested unit;
				// otherwise 1 is used. Any other Data_Type always applies the factor.
				if (this.Data_Type == 1 && this.UnitType == unit) {
					unitValue = CalcUnit();
				}else if (this.Data_Type == 1) {
					unitValue = 1;
				}else {
					unitValue = CalcUnit();
				}
				return unitValue;
			}
			/// <summary>
			/// Always applies the factor from the unit text, whatever the Data_Type.
			/// </summary>
			public double getInitial_Value_Double(){
				return Initial_value * CalcUnit();
			}
			//単位文字からユニット係数を演算
			private double CalcUnit()
			{
				double unitValue = 1;
				if (this.unit.Contains("=")){
					int index = this.unit.IndexOf("=");
					unitValue = System.Convert.ToDouble(this.unit.Substring(index + 1, this.unit.Length - index - 1));
				}
				return unitValue;
			}
			/// <summary>
			/// Splits the unit text into its label and its factor. Example: "%=1" gives "%" and 1.
			/// Text with no '=' returns the whole text as the label and 1 as the factor.
			/// </summary>
			public void CalcUnit(out double unitValue, out string unitChar)
			{
				unitValue = 1;
				unitChar = unit;
				if (this.unit.Contains("=")){
					int index = this.unit.IndexOf("=");
					unitChar = this.unit.Substring(0, index);
					unitValue = System.Convert.ToDouble(this.unit.Substring(index + 1, this.unit.Length - index - 1));
					return ;
				}
			}
		}
		//拡張定義行情報
		public class ExpandItem
		{
			public int No { get; set; }         //No
			public String Devce { get; set; }   // Devce
			public String Access { get; set; }  // Access
			public int Min_value { get; set; }  // 最小値
			public int Max_value { get; set; }  // 最大値
			public int Initial_value { get; set; }                        // 初期値
			public String Caption { get; set; }                           // キャプション
			public bool Is_valid { get; set; }  // 有効
		}
		
		public class MaxDeviceNoItem
		{
			/// <summary>
			/// One candidate device type with its initial, minimum and maximum number;
			/// ChSetting.DevTypeSelect holds one of these.
			/// </summary>
			public String Device_type { get; set; }                       // 使用可能デバイス番号(機種名)
			public int InitialValue { get; set; }                          // No.5
			public int MinValue { get; set; }                              // No.6
			public int MaxValue { get; set; }                              // No.7
		}
		
		//ch設定用クラス
		public class ChSetting : INotifyPropertyChanged{
			#region プロパティ変更通知処理
			/// <summary>
			/// プロパティ値が変更されたときに発生します。
			/// </summary>
			public event PropertyChangedEventHandler PropertyChanged;
			/// <summary>
			/// プロパティ値の変更を通知します。
			/// </summary>
			/// <param name="info">値が変更されたプロパティ</param>
			private void FirePropertyChanged(String info)
			{
				//プロパティ値が変更されたことを通知する.
				if (PropertyChanged != null) {
					PropertyChanged(this, new PropertyChangedEventArgs(info));
				}
			}
			#endregion
			/// <summary>
			/// The ids ChSetting actually raises are built in myFireDataChanged with the prefix
			/// chSetting_.
			/// </summary>
			public const String DataId = "chSetting";
			//IDを固定.
			private IFireDataChanged dataSetForFire;
			
			/// <summary>
			/// Localized percent text, read once per channel object; GetDefaultUnitIndex compares
			/// the unit label against it.
			/// </summary>
			private readonly String UNIT_PERCENT = LanguageXmlSettings.getValue("commonPercent");
			
			//配列の添字を格納する.
			private int index;
			public ChSetting(IFireDataChanged dataSetForFire, int ix)
			{
				// IsValid starts true. The notification raised here reaches no handler, since none
				// can be attached during construction.
				this.IsValid = true;
				this.dataSetForFire = dataSetForFire;
				this.index = ix;
			}

			//ID部分
			private void myFireDataChanged(String id){
				// Prefixes the id with chSetting_ and passes this channel's index. For example,
				// the third channel's offset change arrives at the owning set as
				// chSetting_OffSetChanged with index 2.
				dataSetForFire.FireDataChanged("chSetting_" + id, index);
			}
		
			//プロパティ値
			//カーソルでの制御をバインド出来ているか.
			private bool isCursorBinded;
			public bool IsCursorBinded
			{
				get { return isCursorBinded; }
				set { isCursorBinded = value; this.FirePropertyChanged("IsCursorBinded"); }
			}
			//現在扱っている基底クラスがあるか.
			private bool isValid;
			
			public bool IsValid
			{
				get { return isValid; }
				set { isValid = value; this.FirePropertyChanged("IsValid"); }
			}
			//プロパティ値
			private StandardItem devSelect;
			//現在選択されている情報
			public StandardItem DevSelect{
				get { return this.devSelect; }
				set {
					//データが以前選択してあったものと同一か.
					if (this.lastDevSelect == value) {
						this.devSelect = value;
						this.FirePropertyChanged("DevSelect");
					}else {
						//新規に値が挿入されたと認識出来るようなロジックを追加
						lastDevSelect = this.devSelect;
						this.devSelect = value;
						this.myFireDataChanged("DevSelectChanged");
						this.FirePropertyChanged("DevSelect");
					}
				}
			}
			//文字列取得
			public string MeasuringTargetCaption{
				get {
					// Both the caption and the device address return an empty string when nothing
					// is selected.
					if (DevSelect == null) {
						return String.Empty;
					}
					return DevSelect.Caption;
				}
			}
			//デバイス文字列取得
			public string MeasuringTargetDeviceAddress{
				get {
					if (DevSelect == null) {
						return String.Empty;
					}
					return DevSelect.Device;
				}
			}
			private StandardItem lastDevSelect;
			//前回のマウント取得・設定
			public StandardItem LastDevSelect{
				get {
					return this.lastDevSelect;
				}
				set {
					this.lastDevSelect = value;
				}
			}
			private string unitString;
			public string UnitString {
				get { return this.unitString; }
				set {
					this.unitString = value;
					this.FirePropertyChanged("UnitString");
				}
			}
			//スケーリング用
			public double UnitDecimal{
				get {
					// Reads the factor from the part after the first '=' in the selected item's
					// unit text. It is 1 when there is no selection, no '=', or the part does not
					// parse. Example: "mm=0.01" gives 0.01.
					if (DevSelect != null) {
						string[] units = DevSelect.unit.Split('=');
						if (units.Length >= 2) {
							double decimalValue;
							if (!double.TryParse(units[1], out decimalValue)) {
								decimalValue = 1;
							}
							return decimalValue;
						}
						return 1;
					}
					return 1;
				}
			}
			public string UnitFormat{
				get {
					// The number of decimal places is minus the rounded base-10 logarithm of the
					// factor, clamped at 0. Example: 0.01 gives log -2 and "f2"; 10 gives -1,
					// clamped to "f0"; 0.25 gives about -0.6, rounded to -1, so "f1".
					int decimalLength = -(int)Math.Round(Math.Log10(this.UnitDecimal));
					if (decimalLength < 0) {
						decimalLength = 0;
					}
					return "f" + decimalLength.ToString();
				}
			}
			
			private string chMaxValue;
			public String ChMaxValue {
				get { return this.chMaxValue; }
				set {
					this.chMaxValue = value;
					this.FirePropertyChanged("ChMaxValue");
				}
			}
			//文字から値へ
			public double DoubleMaxValue {
				get {
					double d;
					// Max value text that does not parse counts as 0.
					if (!double.TryParse(chMaxValue, out d)) {
						d = 0;
					}
					return d;
				}
			}
			//int値へは信号単位を考慮して取得
			public int IntMaxValue {
				get {
					//一応入ってきた数値は非負整数である
					if (this.UnitDecimal > 0) {
						return (int)Math.Round(this.DoubleMaxValue/this.UnitDecimal);
					}
					return (int)Math.Round(this.DoubleMaxValue);
				}
			}
			public int GetIntMaxValue(int unitIndex, double prec)
			{
				int outputValue = 0;
				//信号単位がデバイス側と一緒ならそのまま値を入れる
				if (this.DevSelect.Data_Type == unitIndex) {
					outputValue = IntMaxValue;
				}else{
					//信号単位が異なるならスケールする
					outputValue = (int)Math.Round(DoubleMaxValue/ prec);
				}
				return outputValue;
			}

			//選択されている単位、コンボボックス
			private int selectedUnit;
			public int SelectedUnit {
				get { return this.selectedUnit; }
				set {
					this.selectedUnit = value;
				}
			}
			
			//選択されている単位, ロード時の情報用
			private int orgSelUnit;
			public int OrgSelUnit {
				get { return this.orgSelUnit; }
				set { this.orgSelUnit = value; }
			}

			//scale
			private DoubleComboItem scale;
			public DoubleComboItem Scale {
				get { return scale; }
				set { scale = value; this.FirePropertyChanged("Scale");}
			}

			//offset
			private DoubleComboItem offset;
			public DoubleComboItem Offset {
				get { return offset; }
				set {
					offset = value;
					// An offset change also raises chSetting_OffSetChanged with this channel's
					// index, whereas Scale only notifies bindings.
					myFireDataChanged("OffSetChanged");
					this.FirePropertyChanged("Offset");
				}
			}
			
			//line color
			public Brush LineColor { get; set; }
			
			//デバイス型
			private MaxDeviceNoItem devTypeSelect;
			public MaxDeviceNoItem DevTypeSelect {
				get { return this.devTypeSelect; }
				set {
					this.devTypeSelect = value;
					// Raises chSetting_DevTypeChanged and notifies under the name DevType, not
					// DevTypeSelect.
					myFireDataChanged("DevTypeChanged");
					this.FirePropertyChanged("DevType");
				}
			}
			
			//デバイスNo.
			private int devNo;
			public int DevNo {
				get { return devNo; }
				set {
					devNo = value;
					this.FirePropertyChanged("DevNo");
				}
			}

			//信号単位変更時に使ってる変数.
			private double changedStartY;
			public double ChangedStartY {
				get { return changedStartY; }
				set { changedStartY = value; }
			}
			
			private string changedUnit;
			public string ChangedUnit {
				get { return changedUnit; }
				set { changedUnit = value; }
			}

			//デフォルト部分.
			public int GetDefaultUnitIndex()
			{
				int unitIndex = 0;
				double unitValue;
				string unitChar;
				// Needs DevSelect to be set. An empty label or the localized percent label maps to
				// index 0, and any other label maps to 1. Example: "mm=0.01" gives label mm and
				// index 1.
				DevSelect.CalcUnit(out unitValue, out unitChar);
				if (String.IsNullOrEmpty(unitChar)) {
					unitIndex = 0;
				}else if(unitChar == UNIT_PERCENT){
					unitIndex = 0;
				}else{
					unitIndex = 1;
				}
				return unitIndex;
			}
		}//public class ChSetting
		
		public class OrderItem
		{
			public int OrderNo { get; set;}
			public String Chanel { get; set;}
		}
		//各構造体部分.
		public struct ChDeviceTypeStruct
		{
			public DeviceItemsStruct[] device_item;
		}

		public struct ChDisplaySettingStruct
		{
			public ScaleStruct scale;
			public OffsetStruct offset;
			public LineColorStruct lineColor;
		}

		public struct ChMeasurementSettingStruct
		{
			public DisplayItemsStruct[] displayItems;
		}

		public struct ChannelSettingsStruct
		{
			public String caption;                             // キャプション
			public int ch_type;                                // CH種類選択
			public bool is_valid;                              // CH有効無効フラグ
			public int init_display_item_no;                   // 測定項目No選択
			public ChMeasurementSettingStruct chMeasureSetting;
			public ChDisplaySettingStruct chDisplaySetting;
			public ChDeviceTypeStruct chDeviceType;
		}

		public struct CursorColorSettingStruct
		{
			public CursorColorsStruct[] cursorColor;
		}

		public struct CursorColorsStruct
		{
			public String type;                                  // タイプ
			public String[] candidate_caption;                   // リストキャプション
			public String[] candidate_value_str;                 // リスト値ストリング
			public System.Windows.Media.Color[] candidate_value; // リスト値
			public int initial_value;                            // 初期値選択
			
		}
		
		public struct DataResolveStruct
		{
			public String[] candidate_caption;                   // リストキャプション
			public double[] candidate_value;                     // リスト値
			public int initial_value;                            // 初期値選択
			
		}

		public struct DeviceItemsStruct
		{
			public String device_type;                         // 使用可能デバイス番号
			public int min_value;                              // 最小値
			public int max_value;                              // 最大値
			public int initial_value;                          // 初期値
		}

		public struct DisplayItemsStruct
		{
			public int no;                                     // No
			public String device;                              // デバイス
			public String access;                              // Access
			public String unit;                                // 表示単位
			public int min_value;                              // 最小値
			public int max_value;                              // 最大値
			public int initial_value;                          // 初期値
			public String caption;                             // キャプション
			public String signal_name;                         // 信号名
			public int data_type;                              // 表示単位種別
			public bool is_valid;                              // 有効
			public int inversion;                              // 信号反転
		}

		public struct DisplaySettingStruct
		{
			public String[] candidate_caption;                   // リストキャプション
			public double[] candidate_value;                     // リスト値
			public int initial_value;                            // 初期値選択
		}

		public struct GraphSettingStruct
		{
			public String framecolor;
			public System.Windows.Media.Color frmCol;
		}
		
		public struct LineColorStruct
		{
			public String[] candidate_caption;                   // リストキャプション
			public String[] candidate_value_str;                 // リスト値ストリング
			public System.Windows.Media.Color[] candidate_value; // リスト値
			public int initial_value;                            // 初期値選択
		}

		public struct LoggingSettingStruct
		{
			public bool is_valid;
			public string logging_path;
		}

		public struct MeasurementSettingStruct
		{
			public DataResolveStruct data_resolve;
			public MeasurementTimeStruct measurement_time;
			public LoggingSettingStruct logging_setting;
		}

		public struct MeasurementTimeStruct
		{
			public String[] candidate_caption;                   // リストキャプション
			public double[] candidate_value;                     // リスト値
			public int initial_value;                            // 初期値選択
		}

		public struct OffsetStruct
		{
			public String[] candidate_caption;                   // リストキャプション
			public double[] candidate_value;                     // リスト値
			public int initial_value;                            // 初期値選択
		}

		/// <summary>
		/// Root of the configuration held in the oscdataStruct field. Within this class, only
		/// measurement_setting.measurement_time.candidate_caption is read, by
		/// UpdateStatusbarValues.
		/// </summary>
		public struct OscdataStruct
		{
			public GraphSettingStruct graphSetting;
			public ChannelSettingsStruct[] channelSettings;
			public CursorColorSettingStruct cursorColorSetting;
			public MeasurementSettingStruct measurement_setting;
			public DisplaySettingStruct displaySetting;
			public TriggerSettingStruct triggerSetting;
			public List<OscilloscopeDeviceStatus> DeviceStatusSetting;
		}

		public struct ScaleStruct
		{
			public String[] candidate_caption;                   // リストキャプション
			public double[] candidate_value;                     // リスト値
			public int initial_value;                            // 初期値選択
		}

		public struct TriggerBeginningStruct
		{
			public bool is_valid;
		}

		public struct TriggerDelaytimeStruct
		{
			public double value;
		}

		public struct TriggerEffectStruct
		{
			public bool is_valid;
		}

		public struct TriggerSettingStruct
		{
			public TriggerEffectStruct triggerEffect;
			public TriggerTargetStruct triggerTarget;
			public TriggerThresholdStruct triggerThreshold;
			public TriggerDelaytimeStruct triggerDelaytime;
			public TriggerBeginningStruct triggerBeginning;
			public CursorColorSettingStruct triggerColorSetting;
			public double thickness;
		}

		public struct TriggerTargetStruct
		{
			public String[] candidate_caption;                   // リストキャプション
			/// <summary>
			/// Candidate values here are integers, unlike the double lists of the other candidate
			/// structures.
			/// </summary>
			public int[] candidate_value;                        // リスト値
			public int initial_value;                            // 初期値選択
		}

		public struct TriggerThresholdStruct
		{
			/// <summary>
			/// The threshold is held here as an integer, whereas TriggerThreshold on the set is a
			/// double.
			/// </summary>
			public int value;
		}
	}//public class OscilloscopeDataSet
}//namespace ZalroRo.Application.Data
