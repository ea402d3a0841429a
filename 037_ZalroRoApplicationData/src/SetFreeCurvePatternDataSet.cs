/*
 * Holds the editing state for a free-curve pattern screen: a bindable, ordered list of
 * master/slave point rows, the axis command units that decide how values are rounded and
 * formatted, display units, limits, graph line colors and font settings. Rows of the nested
 * PatternData class keep a back reference to the owning data set; they read its TableIndex,
 * precision strings and slave limits, and set its IsDirty and GraphDataChanged flags as cells are
 * edited. Changes leave through two channels: PropertyChanged for bound controls, and
 * FireDataChanged, which wraps an id and optional indexes in a DataIndex and hands it to the base
 * DataSet event. A row's EndEdit raises "PatternDataChange" only when the highlighted row is the
 * final row and graph data has changed. UpdatePatternDataList rebuilds every row from integer
 * samples, after first widening the symmetric MinPosition/MaxPosition range to cover them.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Collections.Generic;
using ZalroRo.Common.Data;
using System.ComponentModel;
using System.Collections.ObjectModel;

namespace ZalroRo.Application.Data
{
    /// <summary>
    /// SetFreeCurvePattern用データ
    /// </summary>
    public class SetFreeCurvePatternDataSet : DataSet, IFireDataChanged, INotifyPropertyChanged
    {
        #region 定数定義

        /// <summary>
        /// One entry per graph series, created in the constructor in the order Position,
        /// Interpolation, Velocity, Acceleration, Jerk, which is the same order as the indexes 0 to
        /// 4 that LineColor maps to series colors.
        /// </summary>
        private List<GraphSetting> graphSettingList;
        private bool readDataTableFile;
        /// <summary>
        /// The table rows. PatternData reaches into this list directly, both to compare its
        /// neighbours' X values and to find the final row in EndEdit, so the list order is the
        /// order the table shows.
        /// </summary>
        private ObservableCollection<PatternData> patternDataList;

        /// <summary>
        /// Slave axis step. Only the CommandUnit setter keeps precisionExp and precisionString in
        /// step with it; the defaults 0.01, 2 and "f2" already agree, and writing this field
        /// directly would leave the format stale.
        /// </summary>
        private double commandUnit = 0.01;
        private int precisionExp = 2;
        /// <summary>
        /// Format string that PatternData.Y uses to rebuild each row's slave text.
        /// </summary>
        private string precisionString = "f2";

        /// <summary>
        /// マスタ軸コマンド単位
        /// </summary>
        private double masterCommandUnit = 0.01;
        /// <summary>
        /// Decimal count and format string derived from masterCommandUnit by the MasterCommandUnit
        /// setter; PatternData.X formats master text with masterPrecisionString.
        /// </summary>
        private int masterPrecisionExp = 2;
        private string masterPrecisionString = "f2";

        /// <summary>
        /// Backing field of CycleResolution, whose setter also sets PointDataSize to this value
        /// plus one.
        /// </summary>
        private int cycleResolution;
        private double cycleTime;
        /// <summary>
        /// These master values are stored in axis units; their Int... properties expose the same
        /// value as a whole number of MasterCommandUnit steps.
        /// </summary>
        private double masterMovingValueRate;
        private int masterMovingPulseRate;
        private double masterCycleMovingValue;
        private double masterBasePosition_1;
        private double masterBasePosition_2;
        private double masterBasePosition_3;

        /// <summary>
        /// Unit labels start empty; their setters raise PropertyChanged so bound captions refresh.
        /// </summary>
        private string masterSettingUnit = string.Empty;
        private string positionUnit = string.Empty;
        private string velocityUnit = string.Empty;
        private string accelerationUnit = string.Empty;
        private string jerkUnit = string.Empty;

        private int makerStandardStroke;
        private double correctRange;
        private string correctRangeViewString;
        private double encoderResolution;
        /// <summary>
        /// Kept equal to encoderResolution by both the EncoderResolution and EncoderResolutionView
        /// setters.
        /// </summary>
        private double encoderResolutionView_;
        /// <summary>
        /// Holds the last text assigned to EncoderResolutionViewString; that property's getter
        /// formats encoderResolutionView_ and does not read this field.
        /// </summary>
        private string encoderResolutionViewString;
        private string encoderResolutionUnit = "";
        private string markerStandardStrokeUnit = "";
        private string correctRangeUnit = "";
        private string startingOffsetUnit_ = "";
        /// <summary>
        /// Visibility modes are kept as strings that default to "1"; in GetAbsCharControlVisibility
        /// a mode of "1" gives Visible.
        /// </summary>
        private string settingResolutionVisibility = "1";
        private string makerStandardStrokeVisibility = "1";
        private string correctRangeVisibility = "1";
        private string encoderResolutionVisibility = "1";
        /// <summary>
        /// Starts at 1, while startingOffsetView_ starts at 0 until StartingOffsetView is assigned.
        /// </summary>
        private int startingOffset_ = 1;
        private string startingOffsetVisibility_ = "1";

        /// <summary>
        /// MeasurementInterval is the master spacing between consecutive rows built by
        /// UpdatePatternDataList.
        /// </summary>
        private double measurementStroke;
        private double measurementInterval;

        /// <summary>
        /// Both stay null until a list is assigned through their properties.
        /// </summary>
        private List<double> targetsValues;
        private List<double> deviationsValues;

        private MarkerPositions markerPosition;
        private EncoderTypes encoderType;

        /// <summary>
        /// Range limits. The Min/MaxPosition setters raise data-changed events and mark the data
        /// dirty, and RecalcMinMaxPosition rewrites both position limits.
        /// </summary>
        private double maxPosition;
        private double minPosition;
        private double maxVelocity;
        private double minVelocity;
        private double maxAcceleration;
        private double minAcceleration;
        private double maxJerk;
        private double minJerk;

        /// <summary>
        /// Read-only outside this class; set together only through SetUserParameterDatas.
        /// </summary>
        private string serialNumber_;
        private string createDate_;
        private string version_;

        /// <summary>
        /// Created empty in the constructor and filled by callers through the read-only list
        /// properties; SelectCursorColor falls back to element 0, so a list must hold at least one
        /// item before it is searched.
        /// </summary>
        private List<ColorComboItem> position_LineColorList;
        private List<ColorComboItem> interpolation_LineColorList;
        private List<ColorComboItem> velocity_LineColorList;
        private List<ColorComboItem> acceleration_LineColorList;
        private List<ColorComboItem> jerk_LineColorList;
        /// <summary>
        /// Currently selected color item per series; each matching *_Color property reads this
        /// item's Value.
        /// </summary>
        private ColorComboItem position_ColorBind;
        private ColorComboItem interpolation_ColorBind;
        private ColorComboItem velocity_ColorBind;
        private ColorComboItem acceleration_ColorBind;
        private ColorComboItem jerk_ColorBind;

        /// <summary>
        /// Created empty in the constructor.
        /// </summary>
        private List<int> fontSizeList;
        private int fontSize;

        /// <summary>
        /// The number and its text are kept in step by both setters, except that text which does
        /// not parse as a number leaves patternNo unchanged.
        /// </summary>
        private int patternNo;
        private string patternNoString;
        #endregion

        #region プロパテイ
        #region 定数定義
        /// <summary>
        /// Settings for one graph series: its name, whether it is shown (true when created) and a
        /// line color that stays unset until assigned.
        /// </summary>
        public class GraphSetting
        {
            public GraphSetting(string name)
            {
                this.Name = name;
                this.Visible = true;
            }
            public string Name { get; set; }
            public bool Visible { get; set; }
            public ColorComboItem LineColor { get; set; }
        }

        /// <summary>
        /// One table row. It pairs a master value X with its display text and a slave value Y with
        /// its display text; setting X or Y regenerates the text from the owning data set's
        /// precision strings, while the text setters parse, validate and then set the number, so
        /// the owning data set must be in place before either is assigned.
        /// </summary>
        public class PatternData : INotifyPropertyChanged, IEditableObject
        {
            public event PropertyChangedEventHandler PropertyChanged;
            /// <summary>
            /// Owning data set, used for precision strings, limits, TableIndex and the dirty and
            /// graph-changed flags.
            /// </summary>
            private SetFreeCurvePatternDataSet ds;
            /// <summary>
            /// Display text for X; normally produced from x by the X setter, but the MasterPosition
            /// setter stores raw text here before validating it.
            /// </summary>
            private string masterPosition;
            private double x;
            private string slavePosition;
            private double y;
            private string contactPoints;
            private string interpolationType = "";
            /// <summary>
            /// The two interpolation names that InterpolationValue picks from by index 0 or 1;
            /// replaced by the array passed to the constructor.
            /// </summary>
            private string[] interpolationSelect = new string[2];
            private int interpolationValue;

            /// <summary>
            /// Creates a row at the origin.
            /// </summary>
            public PatternData(SetFreeCurvePatternDataSet ds, string[] interSelect)
            {
                this.initPatternData(ds, 0, 0, interSelect);
            }

            public PatternData(SetFreeCurvePatternDataSet ds, double x, double y, string[] interSelect)
            {
                this.initPatternData(ds, x, y, interSelect);
            }

            public PatternData(SetFreeCurvePatternDataSet ds, Point pos, string[] interSelect)
            {
                this.initPatternData(ds, pos.X, pos.Y, interSelect);
            }

            /// <summary>
            /// The initial interpolation value is applied after initPatternData so that
            /// interpolationSelect is already set when the InterpolationValue setter indexes it.
            /// </summary>
            public PatternData(SetFreeCurvePatternDataSet ds, Point pos, string[] interSelect, int initInterVal)
            {
                this.initPatternData(ds, pos.X, pos.Y, interSelect);
                this.InterpolationValue = initInterVal;
            }

            /// <summary>
            /// ds is assigned first because the X and Y setters format with ds's precision strings.
            /// Setting ContactPoints here marks ds dirty, so building any row through any
            /// constructor sets IsDirty on the data set.
            /// </summary>
            private void initPatternData(SetFreeCurvePatternDataSet ds, double x, double y, string[] interSelect)
            {
                this.ds = ds;
                this.X = x;
                this.Y = y;
                this.ContactPoints = "";
                this.interpolationSelect = interSelect;
            }

            /// <summary>
            /// Within the row, only the ContactPoints setter raises this event; X, Y and the text
            /// setters do not.
            /// </summary>
            private void FirePropertyChanged(String info)
            {
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs(info));
                }
            }

            /// <summary>
            /// BeginEdit and CancelEdit do nothing: setters apply edits immediately, so cancelling
            /// a row edit does not restore earlier values.
            /// </summary>
            void IEditableObject.BeginEdit()
            {
            }

            void IEditableObject.CancelEdit()
            {
            }

            /// <summary>
            /// Row commit hook. It raises "PatternDataChange" with TableIndex only when the
            /// highlighted row is the final row and GraphDataChanged is set, then clears the flag
            /// so a repeated commit does not fire again. With 5 rows, TableIndex 4 fires the event;
            /// TableIndex 2 fires nothing and leaves GraphDataChanged set, so a later commit on the
            /// final row picks it up.
            /// </summary>
            void IEditableObject.EndEdit()
            {
                // The index comes from the data set's highlighted row, not from this row's own
                // position in the list.
                int highLightTargetRowIndex = ds.TableIndex;
                int patternDataListFinalRowIndex = ds.patternDataList.Count - 1;
                bool isTargetRowIndexFinalRow = (highLightTargetRowIndex == patternDataListFinalRowIndex);
                if (isTargetRowIndexFinalRow && ds.GraphDataChanged)
                {
                    ds.GraphDataChanged = false;
                    ds.FireDataChanged("PatternDataChange", ds.TableIndex);
                }
            }

            /// <summary>
            /// Sets X from text, using 0 when the text does not parse. Unlike the MasterPosition
            /// setter, it does not strip a leading backspace, skips the neighbour check and leaves
            /// IsDirty and GraphDataChanged untouched; UpdatePatternDataList uses it while building
            /// rows.
            /// </summary>
            public void SetMasterPosition(string value)
            {
                double val;
                if (!double.TryParse(value, out val))
                {
                    val = 0;
                }
                this.X = val;
            }
            /// <summary>
            /// Edited master text. The raw text is stored first; when parsing fails or the value
            /// falls outside its neighbours, the setter returns, so this property then shows the
            /// typed text while X keeps its old value.
            /// </summary>
            public string MasterPosition
            {
                get
                {
                    return masterPosition;
                }
                set
                {
                    Double val;
                    masterPosition = value;
                    bool isSuccess = double.TryParse(this.trimBS(value), out val);
                    if (isSuccess)
                    {

                        // Only interior rows are checked, and the value must lie strictly between
                        // the previous and next rows' X. With neighbours at 10 and 20, 15 is
                        // accepted but 10 or 25 is rejected. The check relies on ds.TableIndex
                        // being this row's index in the list.
                        if (ds.TableIndex != 0 && ds.TableIndex != (ds.PatternDataList.Count - 1))
                        {
                            double prev = ds.PatternDataList[ds.TableIndex - 1].X;
                            double next = ds.PatternDataList[ds.TableIndex + 1].X;

                            if (val <= prev || val >= next)
                            {
                                return;
                            }
                        }

                        // The X setter overwrites the raw text with the formatted value, so an
                        // accepted "15" shows as "15.00" under "f2".
                        this.X = val;
                    }
                    else
                    {
                        return;
                    }

                    // The flags are set only once a value has been accepted.
                    ds.GraphDataChanged = true;
                    ds.IsDirty = true;
                }
            }
            /// <summary>
            /// Master value. Setting it rewrites the master text with masterPrecisionString, for
            /// example 12.5 becomes "12.50" under "f2".
            /// </summary>
            public double X
            {
                get
                {
                    return x;
                }
                set
                {
                    x = value;
                    masterPosition = value.ToString(ds.masterPrecisionString);
                }
            }
            /// <summary>
            /// Sets Y from text after trimBS, ignoring unparsable text. There is no clamping to the
            /// limits and no flag changes, unlike the SlavePosition setter.
            /// </summary>
            public void SetSlavePosition(string value)
            {
                Double val;
                bool isSuccess = double.TryParse(this.trimBS(value), out val);
                if (!isSuccess)
                {
                    return;
                }

                this.Y = val;
            }
            /// <summary>
            /// Edited slave text. Unparsable text is ignored and the previous text is kept;
            /// otherwise the value is clamped by RectifySlaveValue, Y is set (which reformats the
            /// text), the data set is flagged and PropertyChanged is raised on the data set, not on
            /// the row. With MinPositionMin -100 and MaxPositionMax 100, "150" becomes Y 100 and
            /// text "100.00" under "f2".
            /// </summary>
            public string SlavePosition
            {
                get
                {
                    return slavePosition;
                }
                set
                {
                    double val;
                    double retVal = 0;
                    bool isSuccess = double.TryParse(this.trimBS(value), out val);
                    if (!isSuccess)
                    {
                        return;
                    }
                    this.RectifySlaveValue(val, out retVal);
                    this.Y = retVal;
                    ds.GraphDataChanged = true;
                    ds.IsDirty = true;
                    ds.FirePropertyChanged("SlavePosition");
                }
            }
            /// <summary>
            /// Trims whitespace, then drops one leading backspace character (\x8) if present. Trim
            /// does not treat backspace as whitespace, so " \b12 " becomes "\b12" and then "12".
            /// The input must not be null.
            /// </summary>
            private string trimBS(string value)
            {
                string ret = value.Trim();
                if (ret.Length > 0 &&
                    ret.Substring(0, 1) == "\x8")
                {
                    return ret.Substring(1);
                }
                return ret;
            }
            /// <summary>
            /// Slave value. Setting it rewrites the slave text with the data set's precisionString.
            /// </summary>
            public double Y
            {
                get
                {
                    return y;
                }
                set
                {
                    y = value;
                    slavePosition = value.ToString(ds.precisionString);
                }
            }
            /// <summary>
            /// Contact points as a string of binary digits. The setter marks the data set dirty and
            /// raises the row's PropertyChanged, even when called during construction.
            /// </summary>
            public string ContactPoints
            {
                get
                {
                    return contactPoints;
                }
                set
                {
                    contactPoints = value;
                    ds.IsDirty = true;
                    FirePropertyChanged("ContactPoints");
                }
            }
            /// <summary>
            /// Integer value of the contact digits, read with the most significant digit first, so
            /// "101" gives 5.
            /// </summary>
            public int IntContactPoints
            {
                get
                {
                    return BinStringToInt(contactPoints);
                }
            }
            /// <summary>
            /// Plain store. The InterpolationValue setter also writes this field, but setting it
            /// here does not change interpolationValue.
            /// </summary>
            public string InterpolationType
            {
                get
                {
                    return interpolationType;
                }
                set
                {
                    interpolationType = value;
                }
            }
            public string[] InterpolationSelect
            {
                get
                {
                    return interpolationSelect;
                }
                set
                {
                    interpolationSelect = value;
                }
            }
            /// <summary>
            /// Any value other than 0 is stored as 1. For example, 5 is stored as 1 and takes the
            /// name at interpolationSelect[1].
            /// </summary>
            public int InterpolationValue
            {
                get
                {
                    return interpolationValue;
                }
                set
                {
                    if (value == 0)
                    {
                        interpolationValue = 0;
                        interpolationType = interpolationSelect[0];
                    }
                    else if (value == 1)
                    {
                        interpolationValue = 1;
                        interpolationType = interpolationSelect[1];
                    }
                    else
                    {
                        interpolationValue = 1;
                        interpolationType = interpolationSelect[1];
                    }
                }
            }
            /// <summary>
            /// Clamps inputVal into [MinPositionMin, MaxPositionMax] and returns false when
            /// clamping happened. With bounds -100 and 100, an input of -130 gives -100 and false,
            /// and an input of 40 gives 40 and true.
            /// </summary>
            private bool RectifySlaveValue(double inputVal, out double retVal)
            {
                bool isSuccess = true;

                if (inputVal < ds.MinPositionMin)
                {
                    retVal = ds.MinPositionMin;
                    isSuccess = false;
                }
                else if (inputVal > ds.MaxPositionMax)
                {
                    retVal = ds.MaxPositionMax;
                    isSuccess = false;
                }
                else
                {
                    retVal = inputVal;
                    isSuccess = true;
                }

                return isSuccess;
            }
        }
        #endregion

        /// <summary>
        /// データの内容に変更があったときにtrueになる
        /// </summary>
        public bool IsDirty { get; set; }

        /// <summary>
        /// グラフ表示に使用しているデータテーブルに変更があったときにtrueになる
        /// </summary>
        public bool GraphDataChanged { get; set; }
        /// <summary>
        /// Returns the live list, so callers change series visibility and colors on these entries
        /// directly.
        /// </summary>
        public List<GraphSetting> GraphSettingList
        {
            get
            {
                return this.graphSettingList;
            }
        }

        /// <summary>
        /// Not allocated by this class; it stays null until assigned.
        /// </summary>
        public DeviceData[] DeviceDataArray { get; set; }
        #region プロパテイ定義
        public bool ReadDataTableFile
        {
            get
            {
                return readDataTableFile;
            }
            set
            {
                readDataTableFile = value;
            }
        }
        /// <summary>
        /// The same collection instance for the data set's lifetime; ClearData and
        /// UpdatePatternDataList refill it in place, so bound views follow its CollectionChanged
        /// notifications.
        /// </summary>
        public ObservableCollection<PatternData> PatternDataList
        {
            get
            {
                return this.patternDataList;
            }
        }

        #region メソッド定義
        /// <summary>
        /// Default state of a device entry: position valid with value 0, output invalid with value
        /// 0.
        /// </summary>
        public class DeviceData
        {
            public DeviceData()
            {
                this.PosValid = true;
                this.OutValid = false;
                this.Pos = 0;
                this.Out = 0;
            }
            public int Pos { get; set; }
            public int Out { get; set; }
            public bool PosValid { get; set; }
            public bool OutValid { get; set; }
        }
        #endregion
        #region events

        // INotifyPropertyChanged
        public event PropertyChangedEventHandler PropertyChanged;
        #endregion
        #endregion
        public enum EncoderTypes { INC, ABS };
        public enum MarkerPositions { Start, Middle, End };
        #endregion

        #region メソッド定義
        /// <summary>
        /// The constructor leaves the pattern list, font sizes and color lists empty, and the
        /// selected color items unset; ClearData or UpdatePatternDataList must fill the rows before
        /// the table is used.
        /// </summary>
        public SetFreeCurvePatternDataSet()
        {
            this.ReadDataTableFile = true;

            this.IsDirty = false;
            position_LineColorList = new List<ColorComboItem>();
            interpolation_LineColorList = new List<ColorComboItem>();
            velocity_LineColorList = new List<ColorComboItem>();
            acceleration_LineColorList = new List<ColorComboItem>();
            jerk_LineColorList = new List<ColorComboItem>();

            graphSettingList = new List<GraphSetting>();
            graphSettingList.Add(new GraphSetting("Position"));
            graphSettingList.Add(new GraphSetting("Interpolation"));
            graphSettingList.Add(new GraphSetting("Velocity"));
            graphSettingList.Add(new GraphSetting("Acceleration"));
            graphSettingList.Add(new GraphSetting("Jerk"));

            patternDataList = new ObservableCollection<PatternData>();
            fontSizeList = new List<int>();
            this.GraphDataChanged = false;
        }

        // INotifyPropertyChanged
        private void FirePropertyChanged(String info)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }

        #region IFireDataChanged メンバ

        /// <summary>
        /// The three overloads differ only in how many indexes travel with the id inside the
        /// DataIndex. In this class the single index is the series number 0 to 4 for color changes,
        /// 1 for MaxPosition and -1 for MinPosition and the min/max rate limits.
        /// </summary>
        public void FireDataChanged(String id)
        {
            base.FireDataChangedEvent(new DataIndex(id));
        }

        public void FireDataChanged(String id, Int32 ix1)
        {
            base.FireDataChangedEvent(new DataIndex(id, ix1));
        }

        public void FireDataChanged(String id, Int32 ix1, Int32 ix2)
        {
            base.FireDataChangedEvent(new DataIndex(id, ix1, ix2));
        }

        #endregion
        #endregion
        /// <summary>
        /// FrmWithSFC（パターン編集テーブル全消去後に呼び出し、シーケンス1と2を１行づつ設定する）
        /// </summary>
        public void ClearData()
        {
            // Resets the table to its two endpoint rows, at X 0 and X MasterCycleMovingValue, both
            // with Y 0. Two rows is also the floor that RemoveFromBack keeps. Each new row marks
            // the data set dirty through its ContactPoints setter.
            patternDataList.Clear();
            patternDataList.Add(new PatternData(this, 0, 0, null));
            patternDataList.Add(new PatternData(this, MasterCycleMovingValue, 0, null));
        }

        /// <summary>
        /// FrmWithSFC（bin形式文字列からUShortに変換）
        /// </summary>
        static int BinStringToInt(string binString)
        {
            // Reads digits most significant first, doubling the total and adding 1 for each "1";
            // any other character counts as 0. "1101" gives 1, 3, 6, then 13.
            int value = 0;
            for (int p = 0; p < binString.Length; p++)
            {
                value *= 2;
                if (binString.Substring(p, 1) == "1")
                {
                    value++;
                }
            }
            return value;
        }

        /// <summary>
        /// FrmWithSFC（UShortからbin形式文字列に変換）
        /// </summary>
        static string ToBinString(int value, int nbit)
        {
            // Tests bits from the lowest upward and prepends each one, so the result has exactly
            // nbit characters with the highest bit first. 5 with nbit 4 gives "0101", and 18 with
            // nbit 4 gives "0010" because higher bits are dropped.
            int mask = 1;
            string retStr = "";
            for (int i = 0; i < nbit; i++)
            {
                if ((value & mask) == 0)
                {
                    retStr = "0" + retStr;
                }
                else
                {
                    retStr = "1" + retStr;
                }
                mask = mask << 1;
            }

            return retStr;
        }
        /// <summary>
        /// FrmWithSFC（DataTable操作インデックス）
        /// </summary>
        public int TableIndex { get; set; }
        /// <summary>
        /// False for any index outside 0..Count-1, including -1 and any index on an empty list.
        /// </summary>
        public bool TableRowSelected
        {
            get
            {
                if (TableIndex < 0 ||
                    TableIndex >= this.patternDataList.Count)
                {
                    return false;
                }
                return true;
            }
        }
        /// <summary>
        /// Returns (0, 0) when no row is selected, which a caller cannot tell apart from a selected
        /// row at the origin.
        /// </summary>
        public Point SelectedLocation
        {
            get
            {
                if (TableRowSelected)
                {
                    PatternData pattern = patternDataList[TableIndex];
                    return new Point(pattern.X, pattern.Y);
                }
                return new Point(0, 0);
            }
        }

        /// <summary>
        /// Snaps to the nearest multiple of the master command unit: 1.236 with unit 0.01 gives
        /// 123.6, rounded to 124, then about 1.24. Math.Round sends exact halves to the even
        /// neighbour.
        /// </summary>
        public double MasterLocation(double inputY)
        {
            return (Int32)Math.Round(inputY / this.masterCommandUnit) * masterCommandUnit;
        }

        /// <summary>
        /// Same snapping as MasterLocation, using the slave commandUnit.
        /// </summary>
        public double SlaveLocation(double inputY)
        {
            return (Int32)Math.Round(inputY / this.commandUnit) * commandUnit;
        }


        /// <summary>
        /// True only when the row count equals cnt and the final row's X and Y equal the given
        /// values exactly, with no tolerance on the double comparison.
        /// </summary>
        public bool CheckPatterData(int cnt,double xVal,double yVal)
        {
            if(this.PatternDataList.Count == cnt &&
               this.PatternDataList[this.PatternDataList.Count-1].X == xVal &&
               this.PatternDataList[this.PatternDataList.Count-1].Y == yVal)
            {
                return true;
            }
            
            return false;
        }

        /// <summary>
        /// Removes up to deletedCount rows from the end but stops at two rows. With 5 rows and
        /// deletedCount 10, only 3 are removed.
        /// </summary>
        public void RemoveFromBack(int deletedCount)
        {
            for (int i = 0; i < deletedCount; i++)
            {
                if (this.patternDataList.Count <= 2)
                {
                    break;
                }
                this.patternDataList.RemoveAt(this.patternDataList.Count - 1);
            }
        }
        #region プロパテイ定義
        /// <summary>
        /// Derives the decimal count as -floor(log10(unit)): 0.01 gives 2 and "f2", 0.005 gives
        /// floor(-2.3) = -3 and "f3", while 1 or 10 give "f0". The unit is expected to be positive.
        /// Rows already built keep their old text until their Y is set again.
        /// </summary>
        public double CommandUnit
        {
            get
            {
                return this.commandUnit;
            }
            set
            {
                this.commandUnit = value;
                this.precisionExp = -(Int32)Math.Floor(Math.Log10(value));
                if (this.precisionExp <= 0)
                {
                    this.precisionString = "f0";
                }
                else
                {
                    this.precisionString = "f" + precisionExp.ToString();
                }
            }
        }

        /// <summary>
        /// Same derivation as CommandUnit for the master axis; existing rows' master text is
        /// reformatted only when their X is next set.
        /// </summary>
        public double MasterCommandUnit
        {
            get
            {
                return this.masterCommandUnit;
            }
            set
            {
                this.masterCommandUnit = value;
                this.masterPrecisionExp = -(Int32)Math.Floor(Math.Log10(value));
                if (this.masterPrecisionExp <= 0)
                {
                    this.masterPrecisionString = "f0";
                }
                else
                {
                    this.masterPrecisionString = "f" + masterPrecisionExp.ToString();
                }
            }
        }

        /// <summary>
        /// The unit setters below only store the value and raise PropertyChanged under the
        /// property's own name.
        /// </summary>
        public string MasterSettingUnit
        {
            get
            {
                return this.masterSettingUnit;
            }
            set
            {
                this.masterSettingUnit = value;
                this.FirePropertyChanged("MasterSettingUnit");
            }
        }

        public string PositionUnit
        {
            get
            {
                return this.positionUnit;
            }
            set
            {
                this.positionUnit = value;
                this.FirePropertyChanged("PositionUnit");
            }
        }

        public string VelocityUnit
        {
            get
            {
                return this.velocityUnit;
            }
            set
            {
                this.velocityUnit = value;
                this.FirePropertyChanged("VelocityUnit");
            }
        }

        public string AccelerationUnit
        {
            get
            {
                return this.accelerationUnit;
            }
            set
            {
                this.accelerationUnit = value;
                this.FirePropertyChanged("AccelerationUnit");
            }
        }

        public string JerkUnit
        {
            get
            {
                return this.jerkUnit;
            }
            set
            {
                this.jerkUnit = value;
                this.FirePropertyChanged("JerkUnit");
            }
        }
        /// <summary>
        /// Also builds the bracketed caption, so "mm" gives "[mm]"; the ...UnitView properties
        /// raise no change notification of their own.
        /// </summary>
        public string EncoderResolutionUnit
        {
            get
            {
                return this.encoderResolutionUnit;
            }
            set
            {
                this.encoderResolutionUnit = value;
                this.EncoderResolutionUnitView = "[" + this.encoderResolutionUnit + "]";
            }
        }
        public string EncoderResolutionUnitView { get; set; }

        public string MarkerStandardStrokeUnit
        {
            get
            {
                return this.markerStandardStrokeUnit;
            }
            set
            {
                this.markerStandardStrokeUnit = value;
                this.MarkerStandardStrokeUnitView = "[" + this.markerStandardStrokeUnit + "]";
            }
        }
        public string MarkerStandardStrokeUnitView { get; set; }

        public string CorrectRangeUnit
        {
            get
            {
                return this.correctRangeUnit;
            }
            set
            {
                this.correctRangeUnit = value;
                this.CorrectRangeUnitView = "[" + this.correctRangeUnit + "]";
            }
        }
        public string CorrectRangeUnitView { get; set; }

        public string StartingOffsetUnit
        {
            get
            {
                return this.startingOffsetUnit_;
            }
            set
            {
                this.startingOffsetUnit_ = value;
                this.StartingOffsetUnitView = "[" + this.startingOffsetUnit_ + "]";
            }
        }
        public string StartingOffsetUnitView { get; set; }

        /// <summary>
        /// PointDataSize counts both ends of the cycle, so a resolution of 360 gives 361 points.
        /// UpdatePatternDataList also uses this value for the closing row's X.
        /// </summary>
        public int CycleResolution
        {
            get
            {
                return this.cycleResolution;
            }
            set
            {
                this.cycleResolution = value;
                this.PointDataSize = value + 1;
                this.FireDataChanged("CycleResolution");
                this.FirePropertyChanged("CycleResolution");
            }
        }
        /// <summary>
        /// Stored only; nothing in this class checks CycleResolution against these bounds.
        /// </summary>
        public int SettingResolutionMin { get; set; }
        public int SettingResolutionMax { get; set; }
        public string SettingResolutionVisibility
        {
            get
            {
                return settingResolutionVisibility;
            }
            set
            {
                this.settingResolutionVisibility = value;
                this.FireDataChanged("SettingResolutionVisibility");
            }
        }
        public string SettingResolutionText { get; set; }
        /// <summary>
        /// Set by CycleResolution but also publicly settable, which lets the two drift apart if it
        /// is written directly.
        /// </summary>
        public int PointDataSize { get; set; }

        public double CycleTime
        {
            get
            {
                return this.cycleTime;
            }
            set
            {
                this.cycleTime = value;
                this.FireDataChanged("CycleTime");
                this.FirePropertyChanged("CycleTime");
            }
        }
        /// <summary>
        /// Whole-step view of MasterMovingValueRate: a rate of 1.5 with unit 0.01 reads as 150, and
        /// writing 150 stores 150 × 0.01. The conversion depends on MasterCommandUnit at the moment
        /// of each call.
        /// </summary>
        public int IntMasterMovingValueRate
        {
            get
            {
                return (int)Math.Round(this.MasterMovingValueRate / this.MasterCommandUnit);
            }
            set
            {
                this.MasterMovingValueRate = value * this.MasterCommandUnit;
            }
        }
        public double MasterMovingValueRate
        {
            get
            {
                return this.masterMovingValueRate;
            }
            set
            {
                this.masterMovingValueRate = value;
                this.FirePropertyChanged("MasterMovingValueRate");
            }
        }

        public int MasterMovingPulseRate
        {
            get
            {
                return this.masterMovingPulseRate;
            }
            set
            {
                this.masterMovingPulseRate = value;
                this.FirePropertyChanged("MasterMovingPulseRate");
            }
        }

        /// <summary>
        /// The same step conversion as IntMasterMovingValueRate, applied to the cycle moving value;
        /// ClearData places the final endpoint row at the double value.
        /// </summary>
        public int IntMasterCycleMovingValue
        {
            get
            {
                return (int)Math.Round(this.MasterCycleMovingValue / this.MasterCommandUnit);
            }
            set
            {
                this.MasterCycleMovingValue = value * this.MasterCommandUnit;
            }
        }
        public double MasterCycleMovingValue
        {
            get
            {
                return this.masterCycleMovingValue;
            }
            set
            {
                this.masterCycleMovingValue = value;
                this.FirePropertyChanged("MasterCycleMovingValue");
            }
        }

        /// <summary>
        /// The three base position pairs follow the same step conversion; each double setter raises
        /// PropertyChanged, and the integer setter reaches it through the double property.
        /// </summary>
        public int IntMasterBasePosition_1
        {
            get
            {
                return (int)Math.Round(this.MasterBasePosition_1 / this.MasterCommandUnit);
            }
            set
            {
                this.MasterBasePosition_1 = value * this.MasterCommandUnit;
            }
        }
        public double MasterBasePosition_1
        {
            get
            {
                return this.masterBasePosition_1;
            }
            set
            {
                this.masterBasePosition_1 = value;
                this.FirePropertyChanged("MasterBasePosition_1");
            }
        }
        public int IntMasterBasePosition_2
        {
            get
            {
                return (int)Math.Round(this.MasterBasePosition_2 / this.MasterCommandUnit);
            }
            set
            {
                this.MasterBasePosition_2 = value * this.MasterCommandUnit;
            }
        }
        public double MasterBasePosition_2
        {
            get
            {
                return this.masterBasePosition_2;
            }
            set
            {
                this.masterBasePosition_2 = value;
                this.FirePropertyChanged("MasterBasePosition_2");
            }
        }

        public int IntMasterBasePosition_3
        {
            get
            {
                return (int)Math.Round(this.MasterBasePosition_3 / this.MasterCommandUnit);
            }
            set
            {
                this.MasterBasePosition_3 = value * this.MasterCommandUnit;
            }
        }
        public double MasterBasePosition_3
        {
            get
            {
                return this.masterBasePosition_3;
            }
            set
            {
                this.masterBasePosition_3 = value;
                this.FirePropertyChanged("MasterBasePosition_3");
            }
        }
        /// <summary>
        /// Marks the data dirty without a range check; IsInRangeMarkerStandardStroke is the
        /// separate test against the Min and Max bounds.
        /// </summary>
        public int MarkerStandardStroke
        {
            get
            {
                return this.makerStandardStroke;
            }
            set
            {
                this.makerStandardStroke = value;
                this.IsDirty = true;
                this.FirePropertyChanged("MarkerStandardStroke");
            }
        }
        public int MarkerStandardStrokeMin { get; set; }
        public int MarkerStandardStrokeMax { get; set; }
        public string MarkerStandardStrokeVisibility
        {
            get
            {
                return makerStandardStrokeVisibility;
            }
            set
            {
                this.makerStandardStrokeVisibility = value;
                this.FireDataChanged("MarkerStandardStrokeVisibility");
            }
        }
        public string MarkerStandardStrokeText { get; set; }
        /// <summary>
        /// Assigning the current value returns early, so it neither marks the data dirty nor raises
        /// "CorrectRange".
        /// </summary>
        public double CorrectRange
        {
            get
            {
                return this.correctRange;
            }
            set
            {
                if (this.correctRange == value)
                {
                    return;
                }
                this.correctRange = value;
                this.IsDirty = true;
                this.FireDataChanged("CorrectRange");
            }
        }
        public double CorrectRangeMin { get; set; }
        public double CorrectRangeMax { get; set; }
        public double CorrectRangePrecision { get; set; }
        /// <summary>
        /// Stored as given; this text is not parsed into CorrectRange.
        /// </summary>
        public string CorrectRangeViewString
        {
            get
            {
                return this.correctRangeViewString;
            }
            set
            {
                this.correctRangeViewString = value;
                this.FireDataChanged("CorrectRangeViewString");
                this.FirePropertyChanged("CorrectRangeViewString");
            }
        }
        public string CorrectRangeVisibility
        {
            get
            {
                return correctRangeVisibility;
            }
            set
            {
                this.correctRangeVisibility = value;
                this.FireDataChanged("CorrectRangeVisibility");
            }
        }
        public string CorrectRangeText { get; set; }
        /// <summary>
        /// Updates the value and its view copy together and marks the data dirty, without raising
        /// any event.
        /// </summary>
        public double EncoderResolution
        {
            get
            {
                return this.encoderResolution;
            }
            set
            {
                this.encoderResolution = value;
                this.encoderResolutionView_ = value;
                this.IsDirty = true;
            }
        }
        public double EncoderResolutionMin { get; set; }
        public double EncoderResolutionMax { get; set; }
        public double EncoderResolutionPrecision { get; set; }
        /// <summary>
        /// Writes both fields but raises PropertyChanged under "EncoderResolutionViewString", so
        /// bound text refreshes from the formatted getter. It does not mark the data dirty.
        /// </summary>
        public double EncoderResolutionView
        {
            get
            {
                return encoderResolutionView_;
            }
            set
            {
                this.encoderResolutionView_ = value;
                this.encoderResolution = value;
                this.FirePropertyChanged("EncoderResolutionViewString");
            }
        }
        public string EncoderResolutionViewString
        {
            get
            {
                // The precision is turned into a custom format by replacing the digit 1 with 0:
                // 0.001 gives "0.000", so 2.5 shows as "2.500", and a precision of 1 gives "0", an
                // integer display. Only the digit 1 is replaced, so this yields a pure digit
                // pattern only for powers of ten.
                String precisionStr = EncoderResolutionPrecision.ToString("0.###############").Replace('1', '0');

                return encoderResolutionView_.ToString(precisionStr);
            }
            set
            {
                this.encoderResolutionViewString = value;
                // When Double.Parse throws, the exception is swallowed and the stored value stays.
                // The assignment through EncoderResolution is what marks the data dirty, because
                // the EncoderResolutionView setter does not.
                try
                {
                    this.EncoderResolutionView = Double.Parse(encoderResolutionViewString);
                    this.EncoderResolution = this.EncoderResolutionView;
                }
                catch
                {
                }
                // Raised even after a failed parse, so the bound text reverts to the formatted
                // stored value.
                this.FirePropertyChanged("EncoderResolutionViewString");
            }
        }

        public string EncoderResolutionVisibility
        {
            get
            {
                return encoderResolutionVisibility;
            }
            set
            {
                this.encoderResolutionVisibility = value;
                this.FireDataChanged("EncoderResolutionVisibility");
            }
        }
        public string EncoderResolutionText { get; set; }

        /// <summary>
        /// Marks the data dirty without raising any event; StartingOffsetView is the setter that
        /// notifies.
        /// </summary>
        public int StartingOffset
        {
            get
            {
                return startingOffset_;
            }
            set
            {
                this.startingOffset_ = value;
                this.IsDirty = true;
            }
        }
        public int StartingOffsetMin { get; set; }
        public int StartingOffsetMax { get; set; }
        /// <summary>
        /// Copies the value into StartingOffset (marking the data dirty), then raises a
        /// data-changed event with id "StartingOffset" and PropertyChanged with
        /// "StartingOffsetView".
        /// </summary>
        public int StartingOffsetView
        {
            get
            {
                return startingOffsetView_;
            }
            set
            {
                this.startingOffsetView_ = value;
                this.StartingOffset = this.startingOffsetView_;
                this.FireDataChanged("StartingOffset");
                this.FirePropertyChanged("StartingOffsetView");
            }
        }

        public string StartingOffsetVisibility
        {
            get
            {
                return startingOffsetVisibility_;
            }
            set
            {
                this.startingOffsetVisibility_ = value;
                this.FireDataChanged("StartingOffsetVisibility");
            }
        }
        public string StartingOffsetText { get; set; }
        private int startingOffsetView_;
        /// <summary>
        /// MeasurementStroke and MeasurementInterval are plain stores with no events;
        /// MeasurementInterval sets the master spacing in UpdatePatternDataList.
        /// </summary>
        public double MeasurementStroke
        {
            get
            {
                return measurementStroke;
            }
            set
            {
                this.measurementStroke = value;
            }
        }
        public double MeasurementInterval
        {
            get
            {
                return measurementInterval;
            }
            set
            {
                this.measurementInterval = value;
            }
        }
        /// <summary>
        /// The setter stores the caller's list reference, so later changes to that list show
        /// through this property.
        /// </summary>
        public List<double> TargetsValues
        {
            get
            {
                return targetsValues;
            }
            set
            {
                this.targetsValues = value;
            }
        }

        public List<double> DeviationsValues
        {
            get
            {
                return deviationsValues;
            }
            set
            {
                this.deviationsValues = value;
            }
        }
        /// <summary>
        /// Plain stores with no events or dirty marking.
        /// </summary>
        public MarkerPositions MarkerPosition { get => markerPosition; set => markerPosition = value; }
        public EncoderTypes EncoderType { get => encoderType; set => encoderType = value; }

        /// <summary>
        /// Raises its events before setting IsDirty, so handlers still see the previous dirty
        /// state. MaxPosition carries index 1 and MinPosition index -1, which lets a handler tell
        /// the two bounds apart under their separate ids.
        /// </summary>
        public double MaxPosition
        {
            get
            {
                return this.maxPosition;
            }
            set
            {
                this.maxPosition = value;
                this.FireDataChanged("MaxPosition", 1);
                this.FirePropertyChanged("MaxPosition");
                this.IsDirty = true;
            }
        }
        public double MinPosition
        {
            get
            {
                return this.minPosition;
            }
            set
            {
                this.minPosition = value;
                this.FireDataChanged("MinPosition", -1);
                this.FirePropertyChanged("MinPosition");
                this.IsDirty = true;
            }
        }
        /// <summary>
        /// Slave entries are clamped to MinPositionMin and MaxPositionMax; nothing in this class
        /// enforces the other three.
        /// </summary>
        public double MinPositionMin { get; set; }
        public double MinPositionMax { get; set; }
        public double MaxPositionMin { get; set; }
        public double MaxPositionMax { get; set; }
        public string MinPositionVisibility { get; set; }
        public string MaxPositionVisibility { get; set; }
        /// <summary>
        /// Both velocity bounds share the id "MinMaxVelocityChange" with index -1, and likewise for
        /// acceleration and jerk, so a handler cannot tell which bound changed from the event
        /// alone. None of these six setters marks the data dirty.
        /// </summary>
        public double MaxVelocity
        {
            get
            {
                return this.maxVelocity;
            }
            set
            {
                this.maxVelocity = value;
                this.FireDataChanged("MinMaxVelocityChange", -1);
                this.FirePropertyChanged("MaxVelocity");
            }
        }
        public double MinVelocity
        {
            get
            {
                return this.minVelocity;
            }
            set
            {
                this.minVelocity = value;
                this.FireDataChanged("MinMaxVelocityChange", -1);
                this.FirePropertyChanged("MinVelocity");
            }
        }
        public double MaxAcceleration
        {
            get
            {
                return this.maxAcceleration;
            }
            set
            {
                this.maxAcceleration = value;
                this.FireDataChanged("MinMaxAccelerationChange", -1);
                this.FirePropertyChanged("MaxAcceleration");
            }
        }
        public double MinAcceleration
        {
            get
            {
                return this.minAcceleration;
            }
            set
            {
                this.minAcceleration = value;
                this.FireDataChanged("MinMaxAccelerationChange", -1);
                this.FirePropertyChanged("MinAcceleration");
            }
        }
        public double MaxJerk
        {
            get
            {
                return this.maxJerk;
            }
            set
            {
                this.maxJerk = value;
                this.FireDataChanged("MinMaxJerkChange", -1);
                this.FirePropertyChanged("MaxJerk");
            }
        }
        public double MinJerk
        {
            get
            {
                return this.minJerk;
            }
            set
            {
                this.minJerk = value;
                this.FireDataChanged("MinMaxJerkChange", -1);
                this.FirePropertyChanged("MinJerk");
            }
        }

        public string OpenFileNameForTitle { get; set; }
        #region ユーザーパラメータ表示用プロパティ

        /// <summary>
        /// シリアル番号
        /// </summary>
        public string SerialNumber
        {
            get
            {
                return this.serialNumber_;
            }
        }

        /// <summary>
        /// 作成日
        /// </summary>
        public string CreateDate
        {
            get
            {
                return this.createDate_;
            }
        }

        /// <summary>
        /// バージョン
        /// </summary>
        public string Version
        {
            get
            {
                return this.version_;
            }
        }

        /// <summary>
        /// The only way to set the serial, date and version strings, which are exposed read-only.
        /// </summary>
        public void SetUserParameterDatas(String serial,
                                          String date,
                                          String version)
        {
            this.serialNumber_ = serial;
            this.createDate_ = date;
            this.version_ = version;
        }
        #endregion

        #region メソッド定義
        /// <summary>
        /// Maps a mode string to a WPF Visibility: "0" gives Hidden, "1" gives Visible, "2" shows
        /// only when the encoder is exactly "STANDARD", "3" shows only when it is exactly "IPU",
        /// and any other mode, including null, gives Visible. Hidden still reserves layout space,
        /// unlike Collapsed.
        /// </summary>
        public Visibility GetAbsCharControlVisibility(String currentEncoder,
                                                      String visibilityMode)
        {
            Visibility retVisibility = Visibility.Visible;
            if (visibilityMode == "0")
            {
                retVisibility = Visibility.Hidden;
            }
            else if (visibilityMode == "1")
            {
                retVisibility = Visibility.Visible;
            }
            else if (visibilityMode == "2")
            {
                if (currentEncoder == "STANDARD")
                {
                    retVisibility = Visibility.Visible;
                }
                else
                {
                    retVisibility = Visibility.Hidden;
                }
            }
            else if (visibilityMode == "3")
            {
                if (currentEncoder == "IPU")
                {
                    retVisibility = Visibility.Visible;
                }
                else
                {
                    retVisibility = Visibility.Hidden;
                }
            }
            else
            {
                retVisibility = Visibility.Visible;
            }

            return retVisibility;
        }
        #endregion

        #region プロパテイ定義
        /// <summary>
        /// Each getter returns the live list, and callers fill these lists to populate the color
        /// pickers.
        /// </summary>
        public List<ColorComboItem> Position_LineColorList
        {
            get
            {
                return position_LineColorList;
            }
        }
        public List<ColorComboItem> Interpolation_LineColorList
        {
            get
            {
                return interpolation_LineColorList;
            }
        }
        public List<ColorComboItem> Velocity_LineColorList
        {
            get
            {
                return velocity_LineColorList;
            }
        }
        public List<ColorComboItem> Acceleration_LineColorList
        {
            get
            {
                return acceleration_LineColorList;
            }
        }
        public List<ColorComboItem> Jerk_LineColorList
        {
            get
            {
                return jerk_LineColorList;
            }
        }

        /// <summary>
        /// Index 0 to 4 selects Position, Interpolation, Velocity, Acceleration and Jerk; any other
        /// index falls back to the Position color.
        /// </summary>
        public Color LineColor(int index)
        {
            switch (index)
            {
                case 0:
                    return Position_Color;
                case 1:
                    return Interpolation_Color;
                case 2:
                    return Velocity_Color;
                case 3:
                    return Acceleration_Color;
                case 4:
                    return Jerk_Color;
                default:
                    return Position_Color;
            }
        }
        /// <summary>
        /// Reads the Value of the selected item, so the bind must be assigned before this is read.
        /// </summary>
        public Color Position_Color
        {
            get
            {
                return this.Position_ColorBind.Value;
            }
        }
        /// <summary>
        /// The index passed with the data-changed event is the same one LineColor uses for this
        /// series (0), and the other *_ColorBind setters follow the same pattern with 1 to 4.
        /// </summary>
        public ColorComboItem Position_ColorBind
        {
            get
            {
                return position_ColorBind;
            }
            set
            {
                position_ColorBind = value;
                this.FireDataChanged("Position_ColorBind", 0);
                this.FirePropertyChanged("Position_ColorBind");
            }
        }
        public Color Interpolation_Color
        {
            get
            {
                return this.Interpolation_ColorBind.Value;
            }
        }
        public ColorComboItem Interpolation_ColorBind
        {
            get
            {
                return interpolation_ColorBind;
            }
            set
            {
                interpolation_ColorBind = value;
                this.FireDataChanged("Interpolation_ColorBind", 1);
                this.FirePropertyChanged("Interpolation_ColorBind");
            }
        }
        public Color Velocity_Color
        {
            get
            {
                return this.Velocity_ColorBind.Value;
            }
        }
        public ColorComboItem Velocity_ColorBind
        {
            get
            {
                return velocity_ColorBind;
            }
            set
            {
                velocity_ColorBind = value;
                this.FireDataChanged("Velocity_ColorBind", 2);
                this.FirePropertyChanged("Velocity_ColorBind");
            }
        }
        public Color Acceleration_Color
        {
            get
            {
                return this.Acceleration_ColorBind.Value;
            }
        }
        public ColorComboItem Acceleration_ColorBind
        {
            get
            {
                return acceleration_ColorBind;
            }
            set
            {
                acceleration_ColorBind = value;
                this.FireDataChanged("Acceleration_ColorBind", 3);
                this.FirePropertyChanged("Acceleration_ColorBind");
            }
        }
        public Color Jerk_Color
        {
            get
            {
                return this.Jerk_ColorBind.Value;
            }
        }
        public ColorComboItem Jerk_ColorBind
        {
            get
            {
                return jerk_ColorBind;
            }
            set
            {
                jerk_ColorBind = value;
                this.FireDataChanged("Jerk_ColorBind", 4);
                this.FirePropertyChanged("Jerk_ColorBind");
            }
        }

        #endregion
        #region メソッド定義
        /// <summary>
        /// リストから値が一致するオブジェクトを返却する
        /// 一致するオブジェクトが無い場合は先頭のオブジェクトを返却する
        /// </summary>
        public ColorComboItem SelectCursorColor(String value, List<ColorComboItem> lineColorList)
        {
            // Compares value against each item's Value.ToString(), so value must use that same
            // text form; items whose Value or ToString throws are skipped. With no match, element
            // 0 is returned, and an empty list makes that indexer throw
            // ArgumentOutOfRangeException.
            foreach (ColorComboItem item in lineColorList)
            {
                String color;
                try
                {
                    color = item.Value.ToString();
                }
                catch (Exception)
                {
                    continue;
                }

                if (color == value)
                {
                    return item;
                }
            }
            return lineColorList[0];
        }
        #endregion

        #region プロパテイ定義
        /// <summary>
        /// The setter raises only a data-changed event, not PropertyChanged.
        /// </summary>
        public List<int> FontSizeList
        {
            get
            {
                return this.fontSizeList;
            }
            set
            {
                this.fontSizeList = value;
                this.FireDataChanged("FontSizeList");
            }
        }
        /// <summary>
        /// Raises PropertyChanged first, then the data-changed event.
        /// </summary>
        public int FontSize
        {
            get
            {
                return this.fontSize;
            }
            set
            {
                this.fontSize = value;
                this.FirePropertyChanged("FontSize");
                this.FireDataChanged("FontSize");
            }
        }

        /// <summary>
        /// Keeps patternNoString in step; the reverse setter below raises no notification.
        /// </summary>
        public int PatternNo
        {
            get
            {
                return this.patternNo;
            }
            set
            {
                this.patternNo = value;
                this.patternNoString = value.ToString();
                this.FirePropertyChanged("PatternNo");
            }
        }
        /// <summary>
        /// "3" gives 3. "2.6" fails the integer parse and rounds to 3, while "2.5" rounds to the
        /// even value 2. Non-numeric text is stored while patternNo keeps its old value, and a
        /// number beyond the Int32 range makes Convert.ToInt32 throw OverflowException after the
        /// text has already been stored.
        /// </summary>
        public String PatternNoString
        {
            get
            {
                return this.patternNoString;
            }
            set
            {
                this.patternNoString = value;
                double valD = 0;
                bool isDouble = double.TryParse(value, out valD);
                if (isDouble)
                {
                    int patternNo = 0;
                    bool isInt32 = Int32.TryParse(value, out patternNo);
                    if (!isInt32)
                    {
                        valD = Math.Round(valD, 0);
                        patternNo = Convert.ToInt32(valD);
                    }

                    this.patternNo = patternNo;
                }
            }
        }

        /// <summary>
        /// ユーザが指定したパターン番号の文字列が整数変換可能か判定する
        /// </summary>
        /// <returns>整数変換出来る場合true、変換できない場合はfalse</returns>
        public bool PatternNoIsInt
        {
            // Tests only whether the text parses as a double, so "2.5" returns true and null or
            // non-numeric text returns false.
            get
            {
                double valD = 0;
                bool isDouble = Double.TryParse(this.patternNoString, out valD);
                if (isDouble)
                {
                    return true;
                }
                return false;
            }
        }
        #endregion
        #region メソッド定義
        /// <summary>
        /// Rebuilds the table from integer samples. Row i gets X = MeasurementInterval × i, Y = the
        /// sample (clamped by the SlavePosition setter to MinPositionMin..MaxPositionMax), contacts
        /// "0" and the name at candidate index 0. When isLinear is false, a closing row repeats the
        /// first sample at X = MeasurementInterval × CycleResolution. With 4 samples, interval 90
        /// and resolution 4, X runs 0, 90, 180, 270, then 360. An empty array makes Max() throw
        /// InvalidOperationException.
        /// </summary>
        public void UpdatePatternDataList(int[] absData,
                                          string[] interporationCandidate,
                                          int initIndex,
                                          bool isLinear)
        {
            this.patternDataList.Clear();

            // Widens MinPosition and MaxPosition before any rows exist; the per-row clamping still
            // uses MinPositionMin and MaxPositionMax, which this call leaves unchanged.
            this.RecalcMinMaxPosition(absData);
            for (int i = 0; i < absData.Length; i++)
            {
                PatternData val = new PatternData(this, interporationCandidate);
                this.patternDataList.Add(val);
                this.patternDataList[i].SetMasterPosition((this.MeasurementInterval * i).ToString());
                // Going through the SlavePosition setter marks the data dirty, sets
                // GraphDataChanged and raises PropertyChanged once per row.
                this.patternDataList[i].SlavePosition = absData[i].ToString();
                this.patternDataList[i].ContactPoints = "0";
                // ConvertInterpolationType maps "1" to candidate index 0.
                this.patternDataList[i].InterpolationType = ConvertInterpolationType("1", interporationCandidate, initIndex);
            }

            if (!isLinear)
            {
                this.patternDataList.Add(new PatternData(this, interporationCandidate));
                int finalIndex = this.patternDataList.Count - 1;
                this.patternDataList[finalIndex].SetMasterPosition((this.MeasurementInterval * this.CycleResolution).ToString());
                this.patternDataList[finalIndex].SlavePosition = absData[0].ToString();
                this.patternDataList[finalIndex].ContactPoints = "0";
                this.patternDataList[finalIndex].InterpolationType = ConvertInterpolationType("1", interporationCandidate, initIndex);
            }
        }

        /// <summary>
        /// Computes one symmetric bound from the larger magnitude of the largest and smallest
        /// sample and the ceiling of the larger current |MaxPosition| or |MinPosition|. Samples
        /// {-250, 120} with limits -180 and 200 give max(250, 200) = 250, so the range becomes
        /// -250..250. Int32.MinValue is replaced by MinValue+1 before Math.Abs, which throws on
        /// MinValue itself.
        /// </summary>
        private void RecalcMinMaxPosition(int[] absData)
        {
            int dMaxMaxValue = Math.Abs(absData.Max());
            int dMinMinValue;

            int result = absData.Min();
            if (result <= Int32.MinValue)
            {
                dMinMinValue = Math.Abs(Int32.MinValue + 1);
            }
            else
            {
                dMinMinValue = Math.Abs(result);
            }

            int currentMaxValue = Math.Max(dMaxMaxValue, dMinMinValue);

            double masterMaxPosition = Math.Abs(this.MaxPosition);
            double masterMinPosition = Math.Abs(this.MinPosition);
            int iceMaxPosition = (Int32)Math.Ceiling(Math.Max(masterMaxPosition, masterMinPosition));

            int newMaxMinPosition = Math.Max(currentMaxValue, iceMaxPosition);

            // MinPosition is set before MaxPosition; each setter raises its own events and marks
            // the data dirty.
            this.MinPosition = (-1) * newMaxMinPosition;
            this.MaxPosition = newMaxMinPosition;
        }

        /// <summary>
        /// Swaps the stored code to a candidate index: "0" maps to index 1, while "1" and any other
        /// integer map to index 0. Text that is not an integer returns an empty string. With
        /// candidates {"A", "B"}, "0" gives "B" and "1" gives "A". The initIndex and [1] branches
        /// apply only when the chosen index lies past the array's end.
        /// </summary>
        public static String ConvertInterpolationType(String value,
                                                      String[] interporationCandidate,
                                                      int initIndex)
        {
            String ret = String.Empty;

            int valInt = -1;
            if (!Int32.TryParse(value, out valInt))
            {
                return ret;
            }

            if (valInt == 0)
            {
                valInt = 1;
            }
            else if (valInt == 1)
            {
                valInt = 0;
            }
            else
            {
                valInt = 0;
            }

            if (valInt < interporationCandidate.Length)
            {
                ret = interporationCandidate[valInt];
            }
            else if (initIndex < interporationCandidate.Length)
            {
                ret = interporationCandidate[initIndex];
            }
            else
            {
                ret = interporationCandidate[1];
            }

            return ret;
        }
        #endregion
        /// <summary>
        /// Inclusive at both ends: with Min 10 and Max 100, 10 and 100 pass and 101 fails.
        /// </summary>
        public bool IsInRangeMarkerStandardStroke(int value)
        {
            return value >= this.MarkerStandardStrokeMin && value <= this.MarkerStandardStrokeMax;
        }
    }
    #endregion

}
