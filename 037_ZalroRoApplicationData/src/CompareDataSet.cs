/*
 * Converts the rows of the parameter, program and indirect-setting screens into comparison rows,
 * and copies comparison rows into new lists. Each non-default constructor fills only the list for
 * its own kind of source row. The parameter-list constructor also records the data's unit
 * precisions from parameters P302 and P801, and CompareParamDataListCopy records the target's
 * precisions the same way. The nested row types add compare-side values, error flags, header texts
 * and error font styling to their base rows. ParameterDataGridItem decides, for each motor class
 * and motor number, whether a row takes part in a comparison. Header texts, file names, the save
 * date and the kind of compared target are plain string properties stored next to the lists.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Media;

using GlobalVariableSet = ZalroRo.Application.Data.GlobalVariableSet;

namespace ZalroRo.Application.Data
{
    /// <summary>
    /// 比較データセット
    /// </summary>
    public class CompareDataSet : Common.Data.DataSet
    {
        #region メンバ

        #region パラメータ設定画面変換リスト

        /// <summary>
        /// パラメータ設定画面一覧用底副リスト
        /// </summary>
        public System.Collections.Generic.List<CompareDataSet.ParameterDataGridItem> ParamDataGridItemList;

        #endregion

        #region プログラム設定画面変換リスト

        /// <summary>
        /// プログラム設定一覧テーブル用底副リスト
        /// </summary>
        public System.Collections.Generic.List<CompareDataSet.ProgramDataGridItem> ProgramDataGridItemList;

        #endregion

        #region 間接データ設定変換リスト

        /// <summary>
        /// 間接データ設定テーブル用底副リスト
        /// </summary>
        public System.Collections.Generic.List<CompareDataSet.IndirectDataGridItem> IndirectDataGridItemList;

        #endregion

        /// <summary>
        /// ソースのヘッダー
        /// </summary>
        private string srcHeader_ = string.Empty;
        /// <summary>
        /// Header text for the source side. It starts as an empty string and is stored and returned
        /// without change.
        /// </summary>
        public string SrcHeader
        {
            get { return this.srcHeader_; }
            set { this.srcHeader_ = value; }
        }

        /// <summary>
        /// ターゲットのヘッダー
        /// </summary>
        private string trgHeader_ = string.Empty;
        /// <summary>
        /// Header text for the target side. Like SrcHeader, it starts empty and is passed through
        /// unchanged.
        /// </summary>
        public string TrgHeader
        {
            get { return this.trgHeader_; }
            set { this.trgHeader_ = value; }
        }

        /// <summary>
        /// 比較対象
        /// </summary>
        private string comparedTarget = "";
        /// <summary>
        /// Kind of data being compared. Any string is accepted, and nothing in this class checks it
        /// against the three texts returned by ComparedTargetInit, ComparedTargetDevice and
        /// ComparedTargetFile.
        /// </summary>
        public string ComparedTarget
        {
            get { return this.comparedTarget; }
            set  {	this.comparedTarget = value; }
        }

        private const string INITVALUE_DATA = "initValue";
        /// <summary>
        /// Read-only access to the fixed text "initValue", so callers can compare ComparedTarget
        /// against it without repeating the literal. There is no setter.
        /// </summary>
        public string ComparedTargetInit
        {
            get { return INITVALUE_DATA; }
        }

        private const string DEVICE_DATA = "device";
        /// <summary>
        /// Read-only access to the fixed text "device", one of the three compared-target kinds.
        /// </summary>
        public string ComparedTargetDevice
        {
            get { return DEVICE_DATA; }
        }

        private const string FILE_DATA = "file";
        /// <summary>
        /// Read-only access to the fixed text "file", one of the three compared-target kinds.
        /// </summary>
        public string ComparedTargetFile
        {
            get { return FILE_DATA; }
        }

        /// <summary>
        /// 前データファイル名
        /// </summary>
        private string originalFileName = "";
        /// <summary>
        /// File name of the earlier data. It starts empty, and none of the conversion or copy
        /// methods here read or change it.
        /// </summary>
        public string OriginalFileName
        {
            get { return this.originalFileName; }
            set { this.originalFileName = value; }
        }

        /// <summary>
        /// 比較対象のデータファイル名
        /// </summary>
        private string comparedFilename = "";
        /// <summary>
        /// Name of the data file being compared against. It is a plain stored string that starts
        /// empty.
        /// </summary>
        public string ComparedFileName
        {
            get { return this.comparedFilename; }
            set { this.comparedFilename = value; }
        }

        /// <summary>
        /// ファイル名
        /// </summary>
        private string fileName = "";
        /// <summary>
        /// File name, stored as given. It starts empty and is not touched by the conversion
        /// methods.
        /// </summary>
        public string FileName
        {
            get { return this.fileName; }
            set { this.fileName = value; }
        }

        /// <summary>
        /// データ保存日
        /// </summary>
        private string saveDate = "";
        /// <summary>
        /// Save date, kept as text exactly as assigned. No parsing or format check happens here.
        /// </summary>
        public string SaveDate
        {
            get { return this.saveDate; }
            set { this.saveDate = value; }
        }
        /// <summary>
        /// データ内設定単位
        /// </summary>
        private string unitPrecision = "1";
        /// <summary>
        /// Setting unit of the loaded data, kept as text with default "1". The parameter-list
        /// constructor overwrites it with the Value of parameter P302 when the device series is
        /// VC2.
        /// </summary>
        public string UnitPrecision
        {
            get { return this.unitPrecision; }
            set { this.unitPrecision = value; }
        }

        /// <summary>
        /// データ内マスタ設定単位
        /// </summary>
        /// <remarks>データ内原点単位</remarks>
        private string unitMasterPrecision = "1";
        /// <summary>
        /// Master setting unit of the loaded data, default "1". The parameter-list constructor
        /// overwrites it from parameter P801, but only for VC2 devices when the soft-rule check
        /// passes.
        /// </summary>
        public string UnitMasterPrecision
        {
            get { return this.unitMasterPrecision; }
            set { this.unitMasterPrecision = value; }
        }

        /// <summary>
        /// 対象機器設定単位
        /// </summary>
        /// <remarks>対象有線デバイス設定単位</remarks>
        private string targetUnitPrecision = "1";
        /// <summary>
        /// Setting unit of the target device, default "1". CompareParamDataListCopy overwrites it
        /// from parameter P302 on VC2 devices.
        /// </summary>
        public string TargetUnitPrecision
        {
            get { return this.targetUnitPrecision; }
            set { this.targetUnitPrecision = value; }
        }

        /// <summary>
        /// 対象機器マスタ設定単位
        /// </summary>
        /// <remarks>対象有線デバイス内原点単位</remarks>
        private string targetUnitMasterPrecision = "1";
        /// <summary>
        /// Master setting unit of the target device, default "1". CompareParamDataListCopy sets it
        /// from parameter P801 on VC2 devices, but only when the switch type is exactly "C6".
        /// </summary>
        public string TargetUnitMasterPrecision
        {
            get { return this.targetUnitMasterPrecision; }
            set { this.targetUnitMasterPrecision = value; }
        }
        #endregion

        #region コンストラクタ

        /// <summary>
        /// デフォルトコンストラクタ
        /// </summary>
        public CompareDataSet()
            : base()
        {
            // Only this constructor creates all three lists. Each conversion constructor creates
            // just the list it fills, so the other two list fields stay null on instances built
            // that way.
            this.ParamDataGridItemList = new System.Collections.Generic.List<CompareDataSet.ParameterDataGridItem>();
            this.ProgramDataGridItemList = new System.Collections.Generic.List<CompareDataSet.ProgramDataGridItem>();
            this.IndirectDataGridItemList = new System.Collections.Generic.List<CompareDataSet.IndirectDataGridItem>();
        }

        /// <summary>
        /// 変換用共通
        /// </summary>
        /// <param name="dataGridItemList">データリスト</param>
        public CompareDataSet(System.Collections.Generic.List<ParameterSettingDataSet.DataGridItem> dataGridItemList)
            : base()
        {
            // The device series falls back to "VC2" and the switch type to "C1" unless the global
            // variable set holds a string under the matching key; a stored value of another type
            // is ignored rather than converted. The series decides whether precisions are captured
            // at the end of each loop pass, and the switch type is handed to the soft-rule check.
            string deviceSeries = "VC2";
            if (GlobalVariableSet.Instance.Contains(GlobalVariableSet.GlobalKeys.DeviceSeriesEng) && GlobalVariableSet.Instance.GetValueType(GlobalVariableSet.GlobalKeys.DeviceSeriesEng) == typeof(string))
            {
                deviceSeries = GlobalVariableSet.Instance.GetValue(GlobalVariableSet.GlobalKeys.DeviceSeriesEng) as string;
            }
            //ソフトルールチェック用のスイッチタイプ
            string switchType = "C1";
            if (GlobalVariableSet.Instance.Contains(GlobalVariableSet.GlobalKeys.SwicthType) && GlobalVariableSet.Instance.GetValueType(GlobalVariableSet.GlobalKeys.SwicthType) == typeof(string))
            {
                switchType = GlobalVariableSet.Instance.GetValue(GlobalVariableSet.GlobalKeys.SwicthType) as string;
            }
            // A null source list leaves this list empty rather than null.
            this.ParamDataGridItemList = new System.Collections.Generic.List<CompareDataSet.ParameterDataGridItem>();

            if (dataGridItemList != null)
            {
                // Rows are converted in source order, one output row for each input row, so
                // indexes in the source and the result match.
                for (int idx = 0; idx < dataGridItemList.Count; idx++)
                {
                    // Combobox候補
                    string candidate = dataGridItemList[idx].Candidate;
                    // Combobox候補値
                    string candidateValue = dataGridItemList[idx].CandidateValue;
                    // 機器番号
                    string deviceNo = dataGridItemList[idx].DeviceNo;
                    // グループ
                    System.Collections.Generic.List<int> group = dataGridItemList[idx].Group;
                    // 非表示
                    string hidden = dataGridItemList[idx].Hidden;
                    // 初期値
                    string initValue = dataGridItemList[idx].InitValue;
                    // 選択チェックボックス
                    bool isSelected = dataGridItemList[idx].IsSelected;
                    // 設定値
                    double orgValue = dataGridItemList[idx].OrgValue;
                    // 初期値（原点加算後）
                    double orgInitValue = dataGridItemList[idx].OrgInitValue;
                    // 上限値（原点加算後）
                    double orgMaxValue = dataGridItemList[idx].OrgMaxValue;
                    // 下限値（原点加算後）
                    double orgMinValue = dataGridItemList[idx].OrgMinValue;
                    // 上限値
                    string maxValue = dataGridItemList[idx].MaxValue;
                    // 下限値
                    string minValue = dataGridItemList[idx].MinValue;
                    // パラメータ名
                    string name = dataGridItemList[idx].Name;
                    // パラメータインデックス
                    int parameterIndex = dataGridItemList[idx].ParameterIndex;
                    // パラメータ番号
                    string parameterNo = dataGridItemList[idx].ParameterNo;
                    // 開始位置
                    int startPos = dataGridItemList[idx].StartPos;
                    // 終了位置
                    int endPos = dataGridItemList[idx].EndPos;
                    // リファレンス精度
                    string refPrecision = dataGridItemList[idx].RefPrecision;
                    // 精度
                    string precision = dataGridItemList[idx].Precision;
                    // リファレンスポインタ
                    int reflection = dataGridItemList[idx].Reflection;
                    // リファレンス単位
                    string refUnit = dataGridItemList[idx].RefUnit;
                    // 表示
                    System.Windows.Visibility rowVisibility = dataGridItemList[idx].RowVisibility;
                    // 単位
                    string unit = dataGridItemList[idx].Unit;
                    // 表示単位
                    string viewUnit = dataGridItemList[idx].ViewUnit;
                    // 値タイプ
                    string valueType = dataGridItemList[idx].ValueType;
                    // 値
                    string value = dataGridItemList[idx].Value;
                    // 信号種別
                    string signalType = dataGridItemList[idx].SignalType;
                    // 信号論理
                    bool signalLogic = dataGridItemList[idx].SignalLogic;
                    // 信号論理しきい値
                    int signalLogicBoundary = dataGridItemList[idx].SignalLogicBoundary;

                    // 初期値
                    if (valueType == "hex")
                    {
                        // Hex rows drop trailing 'H' characters from both the initial value and
                        // the value, so "1FH" becomes "1F". TrimEnd removes every trailing H, so
                        // "AHH" becomes "A". Rows of other value types keep their text as it is.
                        initValue = initValue.TrimEnd('H');
                        value = value.TrimEnd('H');
                    }

                    // A new row is filled field by field from the locals above. The source's
                    // Reflection is read but not used; CandidateValue, ValueType and the signal
                    // fields are carried over.
                    CompareDataSet.ParameterDataGridItem data = new CompareDataSet.ParameterDataGridItem();
                    // ReadingFile is true while the fields below are assigned and is set back to
                    // false before the rounding step. Assignments placed between these two lines
                    // run with the flag set.
                    data.ReadingFile = true;
                    data.Candidate = candidate;
                    data.CandidateValue = candidateValue;
                    data.DeviceNo = deviceNo;
                    data.Group = group;
                    data.Hidden = hidden;
                    data.InitValue = initValue;
                    data.IsSelected = isSelected;
                    data.OrgInitValue = orgInitValue;
                    data.OrgMaxValue = orgMaxValue;
                    data.OrgMinValue = orgMinValue;
                    data.MaxValue = maxValue;
                    data.MinValue = minValue;
                    data.Name = name;
                    data.ParameterIndex = parameterIndex;
                    data.ParameterNo = parameterNo;
                    data.StartPos = startPos;
                    data.EndPos = endPos;
                    data.RefPrecision = refPrecision;
                    data.Precision = precision;
                    // Reflection is always reset to -1 here instead of taking the source row's
                    // value. CompareParamCopyFrom, by contrast, keeps the source value.
                    data.Reflection = -1;
                    data.RefUnit = refUnit;
                    data.RowVisibility = rowVisibility;
                    data.Unit = unit;
                    data.ViewUnit = viewUnit;
                    data.ValueType = valueType;
                    data.Value = value;
                    data.OrgValue = orgValue;
                    data.SignalType = signalType;
                    data.SignalLogic = signalLogic;
                    data.SignalLogicBoundary = signalLogicBoundary;
                    data.ReadingFile = false;
                    // Only rows with a reference precision get their initial value reformatted. If
                    // either string fails to parse, or is null, the exception is swallowed and
                    // InitValue keeps the text copied above. Parsing uses the current culture.
                    if (!string.IsNullOrEmpty(refPrecision))
                    {
                        try
                        {
                            double initValueD = double.Parse(initValue);
                            double precisionD = double.Parse(precision);

                            int pointIndex = precision.IndexOf('.');
                            string format = "F0";
                            if (pointIndex == -1)
                            {
                                format = "F0";
                            }
                            else
                            {
                                // The number of characters after the first '.' in Precision sets
                                // the decimals. "0.01" gives "F2", "0.001" gives "F3", "10.5"
                                // gives "F1", and a trailing point such as "1." gives "F0".
                                format = "F" + precision.Substring(pointIndex + 1).Length.ToString();
                            }

                            // With format "F2", InitValue "5" becomes "5.00" and "3.14159" becomes
                            // "3.14". With "F0", "7.0" becomes "7". Output follows the current
                            // culture's decimal separator.
                            data.InitValue = initValueD.ToString(format);
                        }
                        catch
                        {
                        }
                    }

                    // The row is added even when reformatting failed, so the list always keeps one
                    // entry for each source row.
                    this.ParamDataGridItemList.Add(data);

                    // 精度取得処理
                    if (deviceSeries == "VC2")
                    {
                        // 精度
                        if (parameterNo == "P302")
                        {
                            // Only VC2 devices capture precisions. Every P302 row overwrites
                            // unitPrecision, so the last one wins. For hex rows it stores the
                            // trimmed value.
                            this.unitPrecision = value;
                        }
                        // 初期値
                        if (Common.Utility.SoftManage.IsSoftRule(this.ToString(), "1", switchType) == true && parameterNo == "P801")
                        {
                            // P801 is taken only when SoftManage.IsSoftRule returns true for this
                            // object's ToString text, "1" and the switch type. As with P302, the
                            // last matching row wins.
                            this.unitMasterPrecision = value;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// プログラム変換用コンストラクタ
        /// </summary>
        /// <param name="dataGridItemList">データリスト</param>
        public CompareDataSet(System.Collections.ObjectModel.ObservableCollection<ProgramSettingDataSet.CommandDataGridItem> dataGridItemList, System.Collections.ObjectModel.ObservableCollection<ProgramSettingDataSet.CommandDataGridItem> dataGridInitList)
        {
            // Builds one program row for each command row, in order. A null command list leaves
            // ProgramDataGridItemList empty. dataGridInitList is read for every row, so it must be
            // non-null whenever dataGridItemList has rows.
            this.ProgramDataGridItemList = new System.Collections.Generic.List<CompareDataSet.ProgramDataGridItem>();
            if (dataGridItemList != null)
            {
                for (int idx = 0; idx < dataGridItemList.Count; idx++)
                {
                    // 行番号
                    int rowIndex = dataGridItemList[idx].CommandAddress;
                    // コマンド
                    string name = dataGridItemList[idx].Name;
                    // 解説
                    string explanation = dataGridItemList[idx].Explanation;
                    // CopyFrom
                    CompareDataSet.ProgramDataGridItem data = new CompareDataSet.ProgramDataGridItem();
                    data.CommandAddress = rowIndex;
                    data.Name = name;
                    // CopyFrom runs after CommandAddress and Name are set, and Explanation is
                    // assigned again after it. The row therefore ends up with the source's
                    // explanation, whatever CopyFrom does to that field.
                    data.CopyFrom(dataGridItemList[idx], false);
                    data.Explanation = explanation;

                    // 初期値
                    this.setInitialValue(dataGridInitList, data);

                    // Rows are appended in the order of the command list, each with a nine-entry
                    // InitValue already set.
                    this.ProgramDataGridItemList.Add(data);
                }
            }
        }

        /// <summary>
        /// 間接設定変換用コンストラクタ
        /// </summary>
        /// <param name="dataGridItemList">データリスト</param>
        public CompareDataSet(System.Collections.Generic.List<IndirectDataSettingDataSet.DataGridItem> dataGridItemList)
        {
            // A null list returns before any list is created, leaving all three list fields null.
            // The default constructor is the one that guarantees non-null lists.
            if (dataGridItemList == null)
            {
                return;
            }

            // Each source row is wrapped by an IndirectDataGridItem constructor with value
            // checking switched on.
            this.IndirectDataGridItemList = new System.Collections.Generic.List<CompareDataSet.IndirectDataGridItem>();
            foreach (IndirectDataSettingDataSet.DataGridItem item in dataGridItemList)
            {
                // item is typed as the base row, so this calls the overload that copies only base
                // data. OriginalValue, CompareValue, CompareComment and the error font fields of
                // the new row are left unset.
                IndirectDataGridItem data = new IndirectDataGridItem(item, true);
                this.IndirectDataGridItemList.Add(data);
            }
        }

        /// <summary>
        /// コマンド引数設定向け
        /// </summary>
        /// <param name="dataGridInitList">制御内容データリスト</param>
        /// <param name="item">設定するデータリスト</param>
        private void setInitialValue(System.Collections.ObjectModel.ObservableCollection<ProgramSettingDataSet.CommandDataGridItem> dataGridInitList, ProgramDataGridItem item)
        {
            // 初期値
            string initArg0 = "";
            // Fills item.InitValue with the nine argument values of the first init row whose Name
            // equals item.Name, compared with case-sensitive string Equals. When no row matches,
            // all nine values are empty strings. The result always has exactly nine entries, which
            // CompareProgramDataListCopy relies on when it reads indexes 0 to 8.
            string initArg1 = "";
            string initArg2 = "";
            string initArg3 = "";
            string initArg4 = "";
            string initArg5 = "";
            string initArg6 = "";
            string initArg7 = "";
            string initArg8 = "";

            // 行数分ループ
            for (int rowIdx = 0; rowIdx < dataGridInitList.Count; rowIdx++)
            {
                // 行番号が同じの場合
                if (item.Name.Equals(dataGridInitList[rowIdx].Name))
                {
                    // 初期値一時保存
                    initArg0 = dataGridInitList[rowIdx].Arg0.Value;
                    // Each argument's Value is taken from the matching init row, so Arg1 through
                    // Arg8 must all be non-null on that row.
                    initArg1 = dataGridInitList[rowIdx].Arg1.Value;
                    initArg2 = dataGridInitList[rowIdx].Arg2.Value;
                    initArg3 = dataGridInitList[rowIdx].Arg3.Value;
                    initArg4 = dataGridInitList[rowIdx].Arg4.Value;
                    initArg5 = dataGridInitList[rowIdx].Arg5.Value;
                    initArg6 = dataGridInitList[rowIdx].Arg6.Value;
                    initArg7 = dataGridInitList[rowIdx].Arg7.Value;
                    initArg8 = dataGridInitList[rowIdx].Arg8.Value;

                    // Stops at the first match, so duplicate command names later in the init list
                    // are never used.
                    break;
                }
            }

            // 初期値
            item.InitValue = new System.Collections.Generic.List<string>();
            // A new list replaces any existing InitValue instead of being appended to. The order
            // Arg0 to Arg8 maps to indexes 0 to 8.
            item.InitValue.Add(initArg0);
            item.InitValue.Add(initArg1);
            item.InitValue.Add(initArg2);
            item.InitValue.Add(initArg3);
            item.InitValue.Add(initArg4);
            item.InitValue.Add(initArg5);
            item.InitValue.Add(initArg6);
            item.InitValue.Add(initArg7);
            item.InitValue.Add(initArg8);
        }

        /// <summary>
        /// DataGridItem項目からParameterDataGridItem項目コピー
        /// </summary>
        /// <param name="item">DataGridItem項目</param>
        /// <returns>ParameterDataGridItem項目</returns>
        public CompareDataSet.ParameterDataGridItem CompareParamCopyFrom(ParameterSettingDataSet.DataGridItem item)
        {
            // Builds a new row from the fields copied below only. CandidateValue, StartPos,
            // EndPos, ValueType, the signal fields, OriginalValue and CompareValue are not set
            // here. Unlike the list constructor, it keeps the source Reflection, does not trim hex
            // values or reformat InitValue, does not toggle ReadingFile, and changes nothing on
            // this object.
            CompareDataSet.ParameterDataGridItem destItem = new CompareDataSet.ParameterDataGridItem();

            ////////////////// データコピー　Start //////////////////
            // Combobox候補
            string candidate = item.Candidate;
            // 機器番号
            string deviceNo = item.DeviceNo;
            // グループ
            System.Collections.Generic.List<int> group = item.Group;
            // 非表示
            string hidden = item.Hidden;
            // 初期値
            string initValue = item.InitValue;
            // 選択チェックボックス
            bool isSelected = item.IsSelected;
            // 設定値
            double orgValue = item.OrgValue;
            // 初期値（原点加算後）
            double orgInitValue = item.OrgInitValue;
            // 上限値（原点加算後）
            double orgMaxValue = item.OrgMaxValue;
            // 下限値（原点加算後）
            double orgMinValue = item.OrgMinValue;
            // 上限値
            string maxValue = item.MaxValue;
            // 下限値
            string minValue = item.MinValue;
            // パラメータ名
            string name = item.Name;
            // パラメータインデックス
            int parameterIndex = item.ParameterIndex;
            // パラメータ番号
            string parameterNo = item.ParameterNo;
            // リファレンス精度
            string refPrecision = item.RefPrecision;
            // 精度
            string precision = item.Precision;
            // リファレンスポインタ
            int reflection = item.Reflection;
            // リファレンス単位
            string refUnit = item.RefUnit;
            // 表示
            System.Windows.Visibility rowVisibility = item.RowVisibility;
            // 単位
            string unit = item.Unit;
            // 表示単位
            string viewUnit = item.ViewUnit;
            // 値
            string value = item.Value;
            ////////////////// データコピー　End //////////////////

            destItem.Candidate = candidate;
            // Field values are assigned straight from the locals read above, one to one, with no
            // conversion.
            destItem.DeviceNo = deviceNo;
            destItem.Group = group;
            destItem.Hidden = hidden;
            destItem.InitValue = initValue;
            destItem.IsSelected = isSelected;
            destItem.OrgValue = orgValue;
            destItem.OrgInitValue = orgInitValue;
            destItem.OrgMaxValue = orgMaxValue;
            destItem.OrgMinValue = orgMinValue;
            destItem.MaxValue = maxValue;
            destItem.MinValue = minValue;
            destItem.Name = name;
            destItem.ParameterIndex = parameterIndex;
            destItem.ParameterNo = parameterNo;
            destItem.RefPrecision = refPrecision;
            destItem.Precision = precision;
            destItem.Reflection = reflection;
            destItem.RefUnit = refUnit;
            destItem.RowVisibility = rowVisibility;
            destItem.Unit = unit;
            destItem.ViewUnit = viewUnit;
            destItem.Value = value;

            return destItem;
        }

        /// <summary>
        /// DataGridItem項目からIndirectDataGridItem項目コピー
        /// </summary>
        /// <param name="item">間接設定データ</param>
        /// <returns>間接設定データ</returns>
        public CompareDataSet.IndirectDataGridItem CompareIndirectCopyFrom(IndirectDataSettingDataSet.DataGridItem item)
        {
            // Copies the listed base fields into a new row. OriginalValue, CompareValue,
            // CompareComment and the error font fields are not set, and this object is not
            // changed.
            CompareDataSet.IndirectDataGridItem destItem = new CompareDataSet.IndirectDataGridItem();

            ////////////////// データコピー　Start //////////////////
            // 選択対象
            string candidate = item.Candidate;
            // 機器番号
            string deviceNo = item.DeviceNo;
            // 初期値
            string initValue = item.InitValue;
            // 選択チェックボックス
            bool isSelected = item.IsSelected;
            // 上限値
            string maxValue = item.MaxValue;
            // 下限値
            string minValue = item.MinValue;
            // パラメータ名
            string name = item.Name;
            // パラメータ番号
            string parameterNo = item.ParameterNo;
            //精度
            string precision = item.Precision;
            // リファレンス精度
            string refPrecision = item.RefPrecision;
            // 単位候補
            string unitCandidate = item.UnitCandidate;
            // 単位候補値
            string unitCandidateValue = item.UnitCandidateValue;
            // リファレンス単位
            string refUnit = item.RefUnit;
            // 単位
            string unit = item.Unit;
            // 値
            string value = item.Value;
            ////////////////// データコピー　End //////////////////

            destItem.Candidate = candidate;
            destItem.DeviceNo = deviceNo;
            destItem.InitValue = initValue;
            destItem.IsSelected = isSelected;
            destItem.MaxValue = maxValue;
            destItem.MinValue = minValue;
            destItem.Name = name;
            destItem.ParameterNo = parameterNo;
            destItem.Precision = precision;
            destItem.RefPrecision = refPrecision;
            destItem.UnitCandidate = unitCandidate;
            destItem.UnitCandidateValue = unitCandidateValue;
            destItem.RefUnit = refUnit;
            // The unit is passed through SetUnit rather than assigned to a property. This happens
            // after RefUnit and the unit candidate fields have been set.
            destItem.SetUnit(unit);
            destItem.Value = value;

            return destItem;
        }

        /// <summary>
        /// ParameterDataGridItemリストコピー
        /// </summary>
        /// <param name="dataGridItemList">リスト</param>
        /// <returns>コピーリスト</returns>
        public System.Collections.Generic.List<CompareDataSet.ParameterDataGridItem> CompareParamDataListCopy
            (System.Collections.Generic.List<CompareDataSet.ParameterDataGridItem> dataGridItemList)
        {
            // Copies comparison rows into a new list. As a side effect, it records the target-side
            // precisions in targetUnitPrecision and TargetUnitMasterPrecision. Series and switch
            // type come from the global variable set with the same fallbacks as the parameter-list
            // constructor.
            string deviceSeries = "VC2";
            if (GlobalVariableSet.Instance.Contains(GlobalVariableSet.GlobalKeys.DeviceSeriesEng) && GlobalVariableSet.Instance.GetValueType(GlobalVariableSet.GlobalKeys.DeviceSeriesEng) == typeof(string))
            {
                deviceSeries = GlobalVariableSet.Instance.GetValue(GlobalVariableSet.GlobalKeys.DeviceSeriesEng) as string;
            }
            //ソフトルールチェック用のスイッチタイプ
            string switchType = "C1";
            if (GlobalVariableSet.Instance.Contains(GlobalVariableSet.GlobalKeys.SwicthType) && GlobalVariableSet.Instance.GetValueType(GlobalVariableSet.GlobalKeys.SwicthType) == typeof(string))
            {
                switchType = GlobalVariableSet.Instance.GetValue(GlobalVariableSet.GlobalKeys.SwicthType) as string;
            }

            // A new list is returned even for null input, so callers never get null back.
            System.Collections.Generic.List<CompareDataSet.ParameterDataGridItem> compareDataGridItemList
                        = new System.Collections.Generic.List<CompareDataSet.ParameterDataGridItem>();

            if (dataGridItemList != null)
            {
                // One copy is made for each input row, in order. Unlike the parameter-list
                // constructor, no hex trimming or InitValue reformatting is done.
                for (int idx = 0; idx < dataGridItemList.Count; idx++)
                {
                    // Combobox候補
                    string candidate = dataGridItemList[idx].Candidate;
                    // Combobox候補値
                    string candidateValue = dataGridItemList[idx].CandidateValue;
                    // 機器番号
                    string deviceNo = dataGridItemList[idx].DeviceNo;
                    // グループ
                    System.Collections.Generic.List<int> group = dataGridItemList[idx].Group;
                    // 非表示
                    string hidden = dataGridItemList[idx].Hidden;
                    // 初期値
                    string initValue = dataGridItemList[idx].InitValue;
                    // 選択チェックボックス
                    bool isSelected = dataGridItemList[idx].IsSelected;
                    // 初期値（原点加算後）
                    double orgInitValue = dataGridItemList[idx].OrgInitValue;
                    // 上限値（原点加算後）
                    double orgMaxValue = dataGridItemList[idx].OrgMaxValue;
                    // 下限値（原点加算後）
                    double orgMinValue = dataGridItemList[idx].OrgMinValue;
                    // 上限値
                    string maxValue = dataGridItemList[idx].MaxValue;
                    // 下限値
                    string minValue = dataGridItemList[idx].MinValue;
                    // パラメータ名
                    string name = dataGridItemList[idx].Name;
                    // パラメータインデックス
                    int parameterIndex = dataGridItemList[idx].ParameterIndex;
                    // パラメータ番号
                    string parameterNo = dataGridItemList[idx].ParameterNo;
                    // 精度
                    string precision = dataGridItemList[idx].Precision;
                    // 開始位置
                    int startPos = dataGridItemList[idx].StartPos;
                    // 終了位置
                    int endPos = dataGridItemList[idx].EndPos;
                    // リファレンスポインタ
                    int reflection = dataGridItemList[idx].Reflection;
                    // リファレンス精度
                    string refPrecision = dataGridItemList[idx].RefPrecision;
                    // リファレンス単位
                    string refUnit = dataGridItemList[idx].RefUnit;
                    // 表示
                    System.Windows.Visibility rowVisibility = dataGridItemList[idx].RowVisibility;
                    // 単位
                    string unit = dataGridItemList[idx].Unit;
                    // 表示単位
                    string viewUnit = dataGridItemList[idx].ViewUnit;
                    // 値
                    string value = dataGridItemList[idx].Value;
                    // 前回値
                    string originalValue = dataGridItemList[idx].OriginalValue;
                    // 比較値
                    string compareValue = dataGridItemList[idx].CompareValue;
                    // 原点加算値
                    double orgValue = dataGridItemList[idx].OrgValue;
                    // 信号種別
                    string signalType = dataGridItemList[idx].SignalType;
                    // 信号論理
                    bool signalLogic = dataGridItemList[idx].SignalLogic;
                    // 信号論理しきい値
                    int signalLogicBoundary = dataGridItemList[idx].SignalLogicBoundary;
                    // ソースのエラー
                    bool isSrcError = dataGridItemList[idx].IsSrcError;
                    // 対象のエラー
                    bool isTrgError = dataGridItemList[idx].IsTrgError;

                    CompareDataSet.ParameterDataGridItem data = new CompareDataSet.ParameterDataGridItem();
                    // ReadingFile brackets the field copies, as in the parameter-list constructor.
                    data.ReadingFile = true;
                    data.Candidate = candidate;
                    data.CandidateValue = candidateValue;
                    data.DeviceNo = deviceNo;
                    data.Group = group;
                    data.Hidden = hidden;
                    data.InitValue = initValue;
                    data.IsSelected = isSelected;
                    data.OrgInitValue = orgInitValue;
                    data.OrgMaxValue = orgMaxValue;
                    data.OrgMinValue = orgMinValue;
                    data.MaxValue = maxValue;
                    data.MinValue = minValue;
                    data.Name = name;
                    data.ParameterIndex = parameterIndex;
                    data.ParameterNo = parameterNo;
                    data.StartPos = startPos;
                    data.EndPos = endPos;
                    data.Precision = precision;
                    // Reflection is reset to -1 on every copy here as well.
                    data.Reflection = -1;
                    data.RefPrecision = refPrecision;
                    data.RefUnit = refUnit;
                    data.RowVisibility = rowVisibility;
                    data.Unit = unit;
                    data.ViewUnit = viewUnit;
                    // A null source Value is not copied, so the copy keeps whatever Value a new
                    // row starts with. The precision capture below still uses the original,
                    // possibly null, text.
                    if (value != null)
                    {
                        data.Value = value;
                    }
                    data.OriginalValue = originalValue;
                    data.CompareValue = compareValue;
                    data.OrgValue = orgValue;
                    data.SignalType = signalType;
                    data.SignalLogic = signalLogic;
                    data.SignalLogicBoundary = signalLogicBoundary;
                    // ReadingFile is cleared before the two error flags are copied, so those two
                    // assignments run with the flag off.
                    data.ReadingFile = false;
                    data.IsSrcError = isSrcError;
                    data.IsTrgError = isTrgError;

                    // The copy also carries OriginalValue, CompareValue and both error flags,
                    // which the constructor path does not set.
                    compareDataGridItemList.Add(data);

                    // 精度取得処理
                    if (deviceSeries == "VC2")
                    {
                        // 精度
                        if (parameterNo == "P302")
                        {
                            // For VC2 only, every P302 row overwrites targetUnitPrecision, so the
                            // last one wins.
                            this.targetUnitPrecision = value;
                        }
                        // 初期値
                        if (switchType == "C6" && parameterNo == "P801")
                        {
                            // P801 is taken only when the switch type is exactly "C6", a direct
                            // string test instead of the soft-rule check the constructor uses. The
                            // value goes through the TargetUnitMasterPrecision property, which
                            // stores it unchanged.
                            this.TargetUnitMasterPrecision = value;
                        }
                    }
                }
            }

            return compareDataGridItemList;
        }

        /// <summary>
        /// ProgramDataGridItemリストコピー
        /// </summary>
        /// <param name="dataGridItemList">リスト</param>
        /// <returns>コピーリスト</returns>
        public System.Collections.Generic.List<CompareDataSet.ProgramDataGridItem> CompareProgramDataListCopy(System.Collections.Generic.List<CompareDataSet.ProgramDataGridItem> dataGridItemList)
        {
            // Copies each program row into a new row and a new list; null input returns an empty
            // list. The brushes are assigned by reference, so copies share the same Brush
            // instances as their sources.
            System.Collections.Generic.List<CompareDataSet.ProgramDataGridItem> compareDataGridItemList = new System.Collections.Generic.List<CompareDataSet.ProgramDataGridItem>();

            if (dataGridItemList != null)
            {
                for (int idx = 0; idx < dataGridItemList.Count; idx++)
                {
                    ////////////////// データコピー　Start //////////////////
                    // 行番号
                    int rowIndex = dataGridItemList[idx].CommandAddress;
                    // コマンド
                    string name = dataGridItemList[idx].Name;
                    // 解説
                    string explanation = dataGridItemList[idx].Explanation;
                    // 初期値
                    string initArg0 = "";
                    string initArg1 = "";
                    string initArg2 = "";
                    string initArg3 = "";
                    string initArg4 = "";
                    string initArg5 = "";
                    string initArg6 = "";
                    string initArg7 = "";
                    string initArg8 = "";
                    // A non-null InitValue must have at least nine entries, as the list built by
                    // setInitialValue does; a shorter list throws ArgumentOutOfRangeException. A
                    // null InitValue becomes nine empty strings.
                    if (dataGridItemList[idx].InitValue != null)
                    {
                        initArg0 = dataGridItemList[idx].InitValue[0];
                        initArg1 = dataGridItemList[idx].InitValue[1];
                        initArg2 = dataGridItemList[idx].InitValue[2];
                        initArg3 = dataGridItemList[idx].InitValue[3];
                        initArg4 = dataGridItemList[idx].InitValue[4];
                        initArg5 = dataGridItemList[idx].InitValue[5];
                        initArg6 = dataGridItemList[idx].InitValue[6];
                        initArg7 = dataGridItemList[idx].InitValue[7];
                        initArg8 = dataGridItemList[idx].InitValue[8];
                    }

                    // 比較コマンド
                    string compareCommand = dataGridItemList[idx].CompareCommand;
                    // 比較コマンド引数1
                    string compareArg0 = dataGridItemList[idx].CompareArg0;
                    // 比較コマンド引数2
                    string compareArg1 = dataGridItemList[idx].CompareArg1;
                    // 比較コマンド引数3
                    string compareArg2 = dataGridItemList[idx].CompareArg2;
                    // 比較コマンド引数4
                    string compareArg3 = dataGridItemList[idx].CompareArg3;
                    // 比較コマンド引数5
                    string compareArg4 = dataGridItemList[idx].CompareArg4;
                    // 比較コマンド引数6
                    string compareArg5 = dataGridItemList[idx].CompareArg5;
                    // 比較コマンド引数7
                    string compareArg6 = dataGridItemList[idx].CompareArg6;
                    // 比較コマンド引数8
                    string compareArg7 = dataGridItemList[idx].CompareArg7;
                    // 比較コマンド引数9
                    string compareArg8 = dataGridItemList[idx].CompareArg8;
                    // コマンド比較コメント
                    string compareComment = dataGridItemList[idx].CompareComment;
                    // ヘッダー項目
                    string headerArg0 = dataGridItemList[idx].HeaderArg0;
                    string headerArg1 = dataGridItemList[idx].HeaderArg1;
                    string headerArg2 = dataGridItemList[idx].HeaderArg2;
                    string headerArg3 = dataGridItemList[idx].HeaderArg3;
                    string headerArg4 = dataGridItemList[idx].HeaderArg4;
                    string headerArg5 = dataGridItemList[idx].HeaderArg5;
                    string headerArg6 = dataGridItemList[idx].HeaderArg6;
                    string headerArg7 = dataGridItemList[idx].HeaderArg7;
                    string headerArg8 = dataGridItemList[idx].HeaderArg8;
                    // エラー項目
                    System.Windows.Media.Brush errorFontCollorCommand = dataGridItemList[idx].ErrorFontCollorCommand;
                    System.Windows.Media.Brush errorFontCollorArg0 = dataGridItemList[idx].ErrorFontCollorArg0;
                    System.Windows.Media.Brush errorFontCollorArg1 = dataGridItemList[idx].ErrorFontCollorArg1;
                    System.Windows.Media.Brush errorFontCollorArg2 = dataGridItemList[idx].ErrorFontCollorArg2;
                    System.Windows.Media.Brush errorFontCollorArg3 = dataGridItemList[idx].ErrorFontCollorArg3;
                    System.Windows.Media.Brush errorFontCollorArg4 = dataGridItemList[idx].ErrorFontCollorArg4;
                    System.Windows.Media.Brush errorFontCollorArg5 = dataGridItemList[idx].ErrorFontCollorArg5;
                    System.Windows.Media.Brush errorFontCollorArg6 = dataGridItemList[idx].ErrorFontCollorArg6;
                    System.Windows.Media.Brush errorFontCollorArg7 = dataGridItemList[idx].ErrorFontCollorArg7;
                    System.Windows.Media.Brush errorFontCollorArg8 = dataGridItemList[idx].ErrorFontCollorArg8;
                    // エラーフォントサイズ
                    double errorFontSizeCommand = dataGridItemList[idx].ErrorFontSizeCommand;
                    double errorFontSizeArg0 = dataGridItemList[idx].ErrorFontSizeArg0;
                    double errorFontSizeArg1 = dataGridItemList[idx].ErrorFontSizeArg1;
                    double errorFontSizeArg2 = dataGridItemList[idx].ErrorFontSizeArg2;
                    double errorFontSizeArg3 = dataGridItemList[idx].ErrorFontSizeArg3;
                    double errorFontSizeArg4 = dataGridItemList[idx].ErrorFontSizeArg4;
                    double errorFontSizeArg5 = dataGridItemList[idx].ErrorFontSizeArg5;
                    double errorFontSizeArg6 = dataGridItemList[idx].ErrorFontSizeArg6;
                    double errorFontSizeArg7 = dataGridItemList[idx].ErrorFontSizeArg7;
                    double errorFontSizeArg8 = dataGridItemList[idx].ErrorFontSizeArg8;
                    ////////////////// データコピー　End //////////////////

                    // CopyFrom
                    CompareDataSet.ProgramDataGridItem data = new CompareDataSet.ProgramDataGridItem();
                    data.CommandAddress = rowIndex;
                    data.Name = name;
                    // CopyFrom runs before the compare fields, headers and error styling are
                    // assigned below. Those explicit assignments overwrite anything CopyFrom set
                    // for them.
                    data.CopyFrom(dataGridItemList[idx], false);
                    data.Explanation = explanation;

                    // 初期値
                    data.InitValue = new System.Collections.Generic.List<string>();
                    // InitValue is rebuilt as a new nine-entry list rather than sharing the
                    // source's list, so editing one row's initial values leaves the other row
                    // unchanged.
                    data.InitValue.Add(initArg0);
                    data.InitValue.Add(initArg1);
                    data.InitValue.Add(initArg2);
                    data.InitValue.Add(initArg3);
                    data.InitValue.Add(initArg4);
                    data.InitValue.Add(initArg5);
                    data.InitValue.Add(initArg6);
                    data.InitValue.Add(initArg7);
                    data.InitValue.Add(initArg8);

                    // 比較コマンド
                    data.CompareCommand = compareCommand;
                    // 比較コマンド引数1
                    data.CompareArg0 = compareArg0;
                    // 比較コマンド引数2
                    data.CompareArg1 = compareArg1;
                    // 比較コマンド引数3
                    data.CompareArg2 = compareArg2;
                    // 比較コマンド引数4
                    data.CompareArg3 = compareArg3;
                    // 比較コマンド引数5
                    data.CompareArg4 = compareArg4;
                    // 比較コマンド引数6
                    data.CompareArg5 = compareArg5;
                    // 比較コマンド引数7
                    data.CompareArg6 = compareArg6;
                    // 比較コマンド引数8
                    data.CompareArg7 = compareArg7;
                    // 比較コマンド引数9
                    data.CompareArg8 = compareArg8;
                    // コマンド比較コメント
                    data.CompareComment = compareComment;
                    // ヘッダー項目
                    data.HeaderArg0 = headerArg0;
                    data.HeaderArg1 = headerArg1;
                    data.HeaderArg2 = headerArg2;
                    data.HeaderArg3 = headerArg3;
                    data.HeaderArg4 = headerArg4;
                    data.HeaderArg5 = headerArg5;
                    data.HeaderArg6 = headerArg6;
                    data.HeaderArg7 = headerArg7;
                    data.HeaderArg8 = headerArg8;
                    // エラー項目
                    data.ErrorFontCollorCommand = errorFontCollorCommand;
                    data.ErrorFontCollorArg0 = errorFontCollorArg0;
                    data.ErrorFontCollorArg1 = errorFontCollorArg1;
                    data.ErrorFontCollorArg2 = errorFontCollorArg2;
                    data.ErrorFontCollorArg3 = errorFontCollorArg3;
                    data.ErrorFontCollorArg4 = errorFontCollorArg4;
                    data.ErrorFontCollorArg5 = errorFontCollorArg5;
                    data.ErrorFontCollorArg6 = errorFontCollorArg6;
                    data.ErrorFontCollorArg7 = errorFontCollorArg7;
                    data.ErrorFontCollorArg8 = errorFontCollorArg8;
                    // エラーフォントサイズ
                    data.ErrorFontSizeCommand = errorFontSizeCommand;
                    data.ErrorFontSizeArg0 = errorFontSizeArg0;
                    data.ErrorFontSizeArg1 = errorFontSizeArg1;
                    data.ErrorFontSizeArg2 = errorFontSizeArg2;
                    data.ErrorFontSizeArg3 = errorFontSizeArg3;
                    data.ErrorFontSizeArg4 = errorFontSizeArg4;
                    data.ErrorFontSizeArg5 = errorFontSizeArg5;
                    data.ErrorFontSizeArg6 = errorFontSizeArg6;
                    data.ErrorFontSizeArg7 = errorFontSizeArg7;
                    data.ErrorFontSizeArg8 = errorFontSizeArg8;

                    compareDataGridItemList.Add(data);
                }
            }

            // The returned list is independent of the input list: adding or removing rows in one
            // does not affect the other.
            return compareDataGridItemList;
        }

        /// <summary>
        /// IndirectDataGridItemリストコピー
        /// </summary>
        /// <param name="dataGridItemList">リスト</param>
        /// <returns>コピーリスト</returns>
        public System.Collections.Generic.List<CompareDataSet.IndirectDataGridItem> CompareIndirectDataListCopy
            (System.Collections.Generic.List<CompareDataSet.IndirectDataGridItem> dataGridItemList, bool isCheckValue = true)
        {
            // Null input returns an empty list rather than null.
            System.Collections.Generic.List<CompareDataSet.IndirectDataGridItem> compareDataGridItemList = new System.Collections.Generic.List<IndirectDataGridItem>();
            if (dataGridItemList == null)
            {
                return compareDataGridItemList;
            }

            foreach (CompareDataSet.IndirectDataGridItem item in dataGridItemList)
            {
                // item is statically an IndirectDataGridItem, so the copy constructor that also
                // copies the compare texts and error font settings is chosen. isCheckValue
                // defaults to true and is passed on to the base copy.
                CompareDataSet.IndirectDataGridItem compareData = new CompareDataSet.IndirectDataGridItem(item, isCheckValue);
                // Every copy gets IsInputDataCheck set to true after construction, whatever value
                // the base copy gave it.
                compareData.IsInputDataCheck = true;
                compareDataGridItemList.Add(compareData);
            }
            return compareDataGridItemList;
        }

        #endregion

        #region 内部クラス

        /// <summary>
        /// パラメータ設定データのデータリストclass
        /// </summary>
        public class ParameterDataGridItem : ParameterSettingDataSet.DataGridItem
        {
            #region バージョンアップ対処
            /// <summary>
            /// 比較前データ
            /// </summary>
            /// <remarks>前データ</remarks>
            public string OriginalValue { get; set; }

            /// <summary>
            /// 比較後データ
            /// </summary>
            public string CompareValue { get; set; }

            /// <summary>
            /// ソースのエラーフラグ
            /// </summary>
            private bool isSrcError_ = false;
            /// <summary>
            /// Source-side error flag. It defaults to false and decides the color returned by
            /// SrcFontCollor.
            /// </summary>
            public bool IsSrcError
            {
                get { return this.isSrcError_; }
                set { this.isSrcError_ = value; }
            }

            /// <summary>
            /// ターゲットのエラーフラグ
            /// </summary>
            private bool isTrgError_ = false;
            /// <summary>
            /// Target-side error flag. It defaults to false and decides the color returned by
            /// TrgFontCollor.
            /// </summary>
            public bool IsTrgError
            {
                get { return this.isTrgError_; }
                set { this.isTrgError_ = value; }
            }

            /// <summary>
            /// ソースのフォント色データ
            /// </summary>
            public System.Windows.Media.Brush SrcFontCollor
            {
                get
                {
                    // Computed on every read from IsSrcError rather than stored, so it always
                    // follows the flag: red when the flag is set, black otherwise.
                    return GetFontColor(this.IsSrcError);
                }
            }

            /// <summary>
            /// ターゲットのフォント色データ
            /// </summary>
            public System.Windows.Media.Brush TrgFontCollor
            {
                get
                {
                    // Computed on every read from IsTrgError, the same way as SrcFontCollor.
                    return GetFontColor(this.IsTrgError);
                }
            }

            /// <summary>
            /// エラーフォントサイズ
            /// </summary>
            public double ErrorFontSize { get; set; }
            #endregion

            /// <summary>
            /// モーター区分によって、非表示、リファレンスの値が異なるものは比較しない
            /// </summary>
            public bool IsComparison(string motorClass, string motorNo)
            {
                // A row is compared unless its hidden status rules it out for this motor. Hidden
                // text that does not parse as an integer becomes 0 and is cast like any other
                // number. Statuses not listed in the switch, including values with no named
                // member, leave the result true.
                bool result = true;
                int hidden = 0;
                Int32.TryParse(this.Hidden, out hidden);
                switch ((ParameterSettingDataSet.DataGridItem.HiddenStatuses)hidden)
                {
                    // Conditionally hidden rows are compared only for the motor numbers in
                    // SPECIAL_MOTOR_NOS; motorClass is not looked at.
                    case ParameterSettingDataSet.DataGridItem.HiddenStatuses.HiddenWithCondition:
                        result = IsSpecialMotor(motorNo);
                        break;
                    case ParameterSettingDataSet.DataGridItem.HiddenStatuses.RotaryOnly:
                        // Motor class tests are exact, case-sensitive string comparisons.
                        // Rotary-only rows need "DISC" or "SM", so "sm" or "DISC " returns false.
                        result = motorClass == "DISC" || motorClass == "SM";
                        break;
                    case ParameterSettingDataSet.DataGridItem.HiddenStatuses.LinearOnly:
                        // Linear-only rows need the class text "LINER" exactly as written here.
                        result = motorClass == "LINER";
                        break;
                    case ParameterSettingDataSet.DataGridItem.HiddenStatuses.ServoCompassOnly:
                        // Servo-compass-only rows need the class text "SERVO COMPASS", including
                        // the single space.
                        result = motorClass == "SERVO COMPASS";
                        break;
                    case ParameterSettingDataSet.DataGridItem.HiddenStatuses.Hidden:
                        // Fully hidden rows are never compared, whatever the motor class or
                        // number.
                        result = false;
                        break;
                }
                return result;
            }

            /// <summary>
            /// VTモーターならリファレンス設定値が異なるので比較しない
            /// </summary>
            public static bool IsSpecialMotor(string motorNo)
            {
                // Exact match against the three listed numbers. "9999" matches, while "09999" or
                // "9999 " do not, and a null motorNo returns false.
                return SPECIAL_MOTOR_NOS.Contains(motorNo);
            }

            /// <summary>
            /// This list must stay declared above INIT_SPECIAL_MOTOR. Static field initializers run
            /// in textual order, and INIT_SPECIAL_MOTOR reads the list's third element, "19999". If
            /// the list were moved below, it would still be null at that point and type
            /// initialization would fail.
            /// </summary>
            private static readonly System.Collections.Generic.List<string> SPECIAL_MOTOR_NOS = new System.Collections.Generic.List<string>()
            {
                "999",
                "9999",
                "19999"
            };
            /// <summary>
            /// 00.MOTOR TYPE初期値からVTモーター？
            /// </summary>
            public static readonly string INIT_SPECIAL_MOTOR = SPECIAL_MOTOR_NOS[2];

            /// <summary>
            /// フォント色を判定する
            /// </summary>
            /// <returns>フォント色</returns>
            private System.Windows.Media.Brush GetFontColor(bool isError)
            {
                // Returns WPF's shared Brushes.Red for an error and Brushes.Black otherwise. These
                // brushes are frozen, so callers cannot modify the returned instance.
                System.Windows.Media.Brush fontColor = Brushes.Black;

                if (isError)
                {
                    fontColor = Brushes.Red;
                }

                return fontColor;
            }
        }

        /// <summary>
        /// プログラム設定データのデータリストclass
        /// </summary>
        public class ProgramDataGridItem : ProgramSettingDataSet.CommandDataGridItem
        {
            #region 項目

            /// <summary>
            /// 初期値
            /// </summary>
            public System.Collections.Generic.List<string> InitValue { get; set; }

            /// <summary>
            /// 比較コマンド
            /// </summary>
            public string CompareCommand { get; set; }

            /// <summary>
            /// コマンドのエラーフォント色
            /// </summary>
            public System.Windows.Media.Brush ErrorFontCollorCommand { get; set; }

            /// <summary>
            /// コマンドのエラーフォントサイズ
            /// </summary>
            public double ErrorFontSizeCommand { get; set; }

            /// <summary>
            /// 比較コマンド引数1
            /// </summary>
            public string CompareArg0 { get; set; }
            /// <summary>
            /// Font color and size for showing a mismatch in the first argument. Each CompareArg
            /// property has its own pair, copied one to one by CompareProgramDataListCopy.
            /// </summary>
            public System.Windows.Media.Brush ErrorFontCollorArg0 { get; set; }
            public double ErrorFontSizeArg0 { get; set; }

            /// <summary>
            /// 比較コマンド引数2
            /// </summary>
            public string CompareArg1 { get; set; }
            public System.Windows.Media.Brush ErrorFontCollorArg1 { get; set; }
            public double ErrorFontSizeArg1 { get; set; }

            /// <summary>
            /// 比較コマンド引数3
            /// </summary>
            public string CompareArg2 { get; set; }
            public System.Windows.Media.Brush ErrorFontCollorArg2 { get; set; }
            public double ErrorFontSizeArg2 { get; set; }

            /// <summary>
            /// 比較コマンド引数4
            /// </summary>
            public string CompareArg3 { get; set; }
            public System.Windows.Media.Brush ErrorFontCollorArg3 { get; set; }
            public double ErrorFontSizeArg3 { get; set; }

            /// <summary>
            /// 比較コマンド引数5
            /// </summary>
            public string CompareArg4 { get; set; }
            public System.Windows.Media.Brush ErrorFontCollorArg4 { get; set; }
            public double ErrorFontSizeArg4 { get; set; }

            /// <summary>
            /// 比較コマンド引数6
            /// </summary>
            public string CompareArg5 { get; set; }
            public System.Windows.Media.Brush ErrorFontCollorArg5 { get; set; }
            public double ErrorFontSizeArg5 { get; set; }

            /// <summary>
            /// 比較コマンド引数7
            /// </summary>
            public string CompareArg6 { get; set; }
            public System.Windows.Media.Brush ErrorFontCollorArg6 { get; set; }
            public double ErrorFontSizeArg6 { get; set; }

            /// <summary>
            /// 比較コマンド引数8
            /// </summary>
            public string CompareArg7 { get; set; }
            public System.Windows.Media.Brush ErrorFontCollorArg7 { get; set; }
            public double ErrorFontSizeArg7 { get; set; }

            /// <summary>
            /// 比較コマンド引数9
            /// </summary>
            public string CompareArg8 { get; set; }
            public System.Windows.Media.Brush ErrorFontCollorArg8 { get; set; }
            public double ErrorFontSizeArg8 { get; set; }

            /// <summary>
            /// コマンド比較コメント
            /// </summary>
            public string CompareComment { get; set; }

            /// <summary>
            /// ヘッダー項目
            /// </summary>
            private string headeArg0;
            /// <summary>
            /// Header texts for the nine argument columns. They are plain stored strings with no
            /// default, so each is null until assigned.
            /// </summary>
            public string HeaderArg0
            {
                get { return this.headeArg0; }
                set { this.headeArg0 = value; }
            }

            private string headerArg1;
            public string HeaderArg1
            {
                get { return this.headerArg1; }
                set { this.headerArg1 = value; }
            }

            private string headerArg2;
            public string HeaderArg2
            {
                get { return this.headerArg2; }
                set { this.headerArg2 = value; }
            }

            private string headerArg3;
            public string HeaderArg3
            {
                get { return this.headerArg3; }
                set { this.headerArg3 = value; }
            }

            private string headerArg4;
            public string HeaderArg4
            {
                get { return this.headerArg4; }
                set { this.headerArg4 = value; }
            }

            private string headerArg5;
            public string HeaderArg5
            {
                get { return this.headerArg5; }
                set { this.headerArg5 = value; }
            }

            private string headerArg6;
            public string HeaderArg6
            {
                get { return this.headerArg6; }
                set { this.headerArg6 = value; }
            }

            private string headerArg7;
            public string HeaderArg7
            {
                get { return this.headerArg7; }
                set { this.headerArg7 = value; }
            }

            private string headerArg8;
            public string HeaderArg8
            {
                get { return this.headerArg8; }
                set { this.headerArg8 = value; }
            }

            #endregion
        }

        /// <summary>
        /// 間接設定データのデータリストclass
        /// </summary>
        public class IndirectDataGridItem : IndirectDataSettingDataSet.DataGridItem
        {
            #region 変数

            /// <summary>
            /// 比較前データ
            /// </summary>
            public string OriginalValue { get; set; }

            /// <summary>
            /// 比較後データ
            /// </summary>
            public string CompareValue { get; set; }

            /// <summary>
            /// 比較コメント
            /// </summary>
            public string CompareComment { get; set; }

            /// <summary>
            /// エラーフォント色
            /// </summary>
            public System.Windows.Media.Brush ErrorFontCollor { get; set; }

            /// <summary>
            /// エラーフォントサイズ
            /// </summary>
            public double ErrorFontSize { get; set; }

            #endregion

            #region コンストラクタ

            /// <summary>
            /// デフォルトコンストラクタ
            /// </summary>
            public IndirectDataGridItem()
                : base()
            { }

            /// <summary>
            /// ディープコピーコンストラクタ
            /// </summary>
            public IndirectDataGridItem(IndirectDataSettingDataSet.DataGridItem src, bool checksData = true)
                : base(src, checksData)
            { }

            /// <summary>
            /// Copy constructor for compare rows: the base constructor copies the base data using
            /// the checksData flag, then the compare texts and error font size are copied here.
            /// </summary>
            public IndirectDataGridItem(IndirectDataGridItem src, bool checksData = true)
                : base(src, checksData)
            {
                this.OriginalValue = src.OriginalValue;
                this.CompareValue = src.CompareValue;
                this.CompareComment = src.CompareComment;
                this.ErrorFontSize = src.ErrorFontSize;

                // A null error brush stays null. Otherwise the brush is cloned, so the copy gets
                // its own modifiable brush instead of sharing the source's instance.
                if (src.ErrorFontCollor != null)
                {
                    this.ErrorFontCollor = src.ErrorFontCollor.Clone();
                }
            }

            #endregion
        }
        #endregion
    }
}
