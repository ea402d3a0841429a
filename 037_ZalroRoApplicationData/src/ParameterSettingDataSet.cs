/*
 * Holds the rows of a parameter table for a data grid, and filters which rows the grid shows. Each
 * DataGridItem keeps two forms of one parameter: the display text in Value and the raw device
 * number in OrgValue. It converts between them using Precision, a candidate caption list or hex
 * formatting, and checks typed input against the candidates or the Min/Max range, raising events
 * when input is rejected. The outer set keeps every row in DataGridItemList and rebuilds
 * DataGridViewList from it, by group number, Hidden code and motor classification. While
 * ReadingFile is set, validation and rounding are skipped, so values loaded from a file are stored
 * as given.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Media;
using ZalroRo.Common.Graph.Lib;
using ZalroRo.Common.Utility;
using ZalroRo.Common.Xml;
using ZalroRo.Common.Data;
using ZalroRo.Application.Xml;
using System.ComponentModel;
using System.Linq;
using System.Globalization;
using ZalroRo.DeviceValue;

namespace ZalroRo.Application.Data
{
    /// <summary>
    /// Shares the same DataGridItem objects between two lists: DataGridItemList holds every row,
    /// and DataGridViewList is cleared and refilled with a subset of those rows, so edits made
    /// through the grid change the master rows directly.
    /// </summary>
    public class ParameterSettingDataSet : Common.Data.DataSet
    {
        // --- 共通定数 ---
        const string BLANK = "";
        /// <summary>
        /// Separator for every multi-entry string here: Unit alternatives, Candidate captions and
        /// CandidateValue numbers are all split on this character.
        /// </summary>
        private const char PIPE = '|';

        // --- P006,P007共通定数 ---
        private const string NO_P006 = "P006";
        private const string NO_P007 = "P007";
        // --- P146,P147共通定数 ---
        private const string NO_P146 = "P146";
        private const string NO_P147 = "P147";
        // --- P312,P313共通定数 ---
        private const string NO_P312 = "P312";
        private const string NO_P313 = "P313";
        // --- データ内容 ---
        private const string CLASSIFICATION_ENG_DISC = "DISC";
        private const string CLASSIFICATION_ENG_LINER = "LINER";
        private const string CLASSIFICATION_ENG_SM = "SM";
        private const string CLASSIFICATION_ENG_SERVO_COMPASS = "SERVO COMPASS";
        /// <summary>
        /// ChangeDataGridGroup compares this text with the Value of the first row in
        /// DataGridItemList to choose between the two row filters.
        /// </summary>
        private const string SPECIAL_MOTOR = "19999";

        // --- 表示切替対象の hidden 属性 ---
        private const string SP_ONLY_EDITABLE_CONTENT = "2";            //hidden指定だがすべて表示され、readonly解除されるもの
        /// <summary>
        /// Codes compared with each row's Hidden string; they carry the same numbers as
        /// DataGridItem.HiddenStatuses. A row coded "128" matches no branch of either filter, so it
        /// appears only through ShowAllProperties, and "1" rows are shown only by the special-motor
        /// filter.
        /// </summary>
        private const string VISIBLE_CONTENT = "0";
        private const string SP_CONTENT = "1";
        private const string DISC_ONLY_CONTENT = "2";
        private const string LINER_ONLY_CONTENT = "3";
        private const string SERVO_ONLY_CONTENT = "4";
        private const string ABSOLUTE_HIDDEN_CONTENT = "128";

        /// <summary>
        /// One grid row. It implements IEditableObject so the grid brackets an edit with BeginEdit
        /// and then EndEdit or CancelEdit, and it reports changes through PropertyChanged for
        /// bindings and through InputValueChanged only when the stored value really changes.
        /// </summary>
        public class DataGridItem : INotifyPropertyChanged, IEditableObject
        {
            /// <summary>表示形状の定義 </summary>
            public enum HiddenStatuses
            {
                /// <summary>
                /// The numeric values equal the Hidden text codes used by the outer class, so
                /// (int)status.ToString() would match those strings.
                /// </summary>
                Visible = 0,
                HiddenWithCondition = 1,
                RotaryOnly = 2,
                LinearOnly = 3,
                ServoCompassOnly = 4,
                Hidden = 128,
            }
            public enum ValueStatuses
            {
                Valid,
                /// <summary>
                /// OK is an alias with the same underlying value as Valid, so both names compare
                /// equal.
                /// </summary>
                OK = Valid,
                OutOfRange,
                Invalid
            }

            // --- 固定定数 ---
            private const string PARAMETER_DETAIL_PATH = @"ParameterDetails/{0}/{1}/{2}.html";
            private const string SPLIT_PARAMETER_DETAIL_PATH = @"ParameterDetails/{0}/{1}/{2}_{3}.html";
            /// <summary>
            /// Appended to a candidate caption to mark a raw value at or above SignalLogicBoundary;
            /// GetValueStatus strips it again before looking the caption up.
            /// </summary>
            public const string SUFFIX_NEGATIVE = "*";      // 負論理
            const int LOG_EVENT_ID = 10200171;
            /// <summary>
            /// Compared with ValueType; hex values are shown as eight digits followed by "H", for
            /// example "0000001AH".
            /// </summary>
            public const string VALUE_TYPE_HEX = "hex";

            /// <summary>
            /// プロパティ変更通知イベント
            /// </summary>
            public event PropertyChangedEventHandler PropertyChanged;

            /// <summary>
            /// Value変更時に発生するイベント
            /// </summary>
            public event PropertyChangedEventHandler InputValueChanged;

            /// <summary>
            /// 設定値入力値有効範囲外のイベント
            /// </summary>
            // SB-->
            public event PropertyChangedEventHandler InputOutOfValue;
            // SB--<

            /// <summary>
            /// 設定値入力値不正のイベント
            /// </summary>
            public event PropertyChangedEventHandler InputInaccurateValue;

            /// <summary>
            /// MotorTypeが変更された時に発生するイベント
            /// </summary>
            public event PropertyChangedEventHandler MotorTypeChanged;

            #region メンバ
            private string unit = "";                   // 単位
            private string viewUnit;                    // 表示に合った単位
            private string precision = "";              // 丸め区分
            private string refUnit = "";                // 制御値とともに使用する単位
            private string refPrecision = "";           // 制御値とともに使用する丸め区分
            private string minValue = "";
            private string maxValue = "";
            private string candidate = "";
            private string candidateValue = "";
            /// <summary>
            /// Display text bound to the grid; it may be a formatted number, a padded hex string or
            /// a candidate caption, possibly ending with "*".
            /// </summary>
            private string value;
            /// <summary>
            /// Raw value kept alongside the text: the text divided by Precision, a CandidateValue
            /// entry, or the hex number; it is not notified to bindings.
            /// </summary>
            private double orgValue;
            private string initValue;                    // パラメータの初期値
            private Visibility rowVisibility;             // 行の表示状態
            private bool isSelected;                    // 行が選択されているかの状態
            private bool isReadOnly;                    // 行が読み取り専用かの状態
            private Brush background_;                  // 背景色
            private Brush foreground_;                  // 文字色
            private bool isEditMode;                    // 編集可能状態かの状態
            private string signalType = "";             // 信号論理
            private string value_type;                  // パラメータの値の種類
            /// <summary>
            /// Filled by MakeKeyAndValueDictionary from Candidate and CandidateValue;
            /// GetSelectedItem reads it backwards, from a raw number to a caption.
            /// </summary>
            private Dictionary<string, int> candidatePairDic_;  //値：DeviceValue
            /// <summary>
            /// While true, validation always passes and formatString returns text unchanged, so
            /// file values are taken exactly as read.
            /// </summary>
            private bool readingFile;                   // 読み込み中かの状態
            /// <summary>
            /// Picks the branch in UpdateFormatOfValues: true re-rounds the current text, false
            /// rebuilds the text from OrgValue.
            /// </summary>
            private bool isValueUpdate_;
            private string indexNo_ = string.Empty;
            /// <summary>
            /// Snapshot taken in BeginEdit; null means no edit is open, and both EndEdit and
            /// CancelEdit reset it to null.
            /// </summary>
            private string tmpValue;        // 編集完了した項目を編集可能状態にした際、直前の値を保持
            private double tmpOrgValue;     // 編集開始時のOrgValueを保持
            #endregion

            #region プロパティ
            public string Unit
            {
                get
                {
                    return this.unit;
                }
                set
                {
                    this.unit = value;
                    this.FirePropertyChanged("Unit");
                }
            }

            public string ViewUnit
            {
                get
                {
                    return this.viewUnit;
                }
                set
                {
                    this.viewUnit = value;
                    this.FirePropertyChanged("ViewUnit");
                }
            }

            /// <summary>
            /// The setter delegates to SetValue and logs any exception instead of rethrowing it, so
            /// a caller cannot tell from the assignment alone whether the text was accepted.
            /// </summary>
            public string Value
            {
                get
                {
                    return this.value;
                }
                set
                {
                    try
                    {
                        this.SetValue(value);
                    }
                    catch (Exception ex)
                    {
                        // 取得失敗をログに記録
                        Logger.ErrorException(LOG_EVENT_ID, ex);
                    }
                }
            }

            public double OrgValue
            {
                get
                {
                    return this.orgValue;
                }

                set
                {
                    this.orgValue = value;
                }
            }

            /// <summary>
            /// Setting Precision rescales Min, Max, Init and Value through UpdateFormatOfValues;
            /// SetPrecision changes the same field without that reformatting.
            /// </summary>
            public string Precision
            {
                get
                {
                    return this.precision;
                }
                set
                {
                    this.precision = value;
                    this.UpdateFormatOfValues();
                }
            }

            public string InitValue
            {
                get
                {
                    return this.initValue;
                }
                set
                {
                    this.initValue = value;
                    this.FirePropertyChanged("InitValue");
                }
            }

            public Visibility RowVisibility
            {
                get
                {
                    return this.rowVisibility;
                }
                set
                {
                    this.rowVisibility = value;
                    this.FirePropertyChanged("RowVisibility");
                }
            }

            public bool IsSelected
            {
                get
                {
                    return this.isSelected;
                }
                set
                {
                    this.isSelected = value;
                    this.FirePropertyChanged("IsSelected");
                }
            }

            /// <summary>
            /// Swaps the fixed brushes returned by Background and Foreground; no change
            /// notification is raised for those two properties here, so bindings pick up the new
            /// brushes only when they read them again.
            /// </summary>
            public bool IsReadOnly
            {
                get
                {
                    return this.isReadOnly;
                }
                set
                {
                    this.isReadOnly = value;
                    if (this.isReadOnly)
                    {
                        this.background_ = new SolidColorBrush(Color.FromArgb(255, 242, 242, 242));
                        this.foreground_ = new SolidColorBrush(Color.FromArgb(255, 128, 128, 128));
                    }
                    else
                    {
                        this.background_ = Brushes.White;
                        this.foreground_ = Brushes.Black;
                    }
                }
            }

            public Brush Background
            {
                get
                {
                    return background_;
                }
            }

            public Brush Foreground
            {
                get
                {
                    return foreground_;
                }
            }

            public bool IsEditMode
            {
                get
                {
                    return isEditMode;
                }

                set
                {
                    this.isEditMode = value;
                }
            }

            public int ParameterIndex { get; set; }

            public string ParameterNo { get; set; }

            public string DeviceNo { get; set; } // データグリッド用追加

            public string RefUnit
            {
                get
                {
                    return refUnit;
                }
                set
                {
                    refUnit = value;
                }
            }

            public string RefPrecision
            {
                get
                {
                    return refPrecision;
                }
                set
                {
                    refPrecision = value;
                }
            }

            /// <summary>
            /// Setting "hex" pads InitValue, so InitValue has to be assigned before ValueType for
            /// its padding to be applied; setting the type first leaves InitValue as it is.
            /// </summary>
            public string ValueType
            {
                get
                {
                    return value_type;
                }
                set
                {
                    value_type = value;
                    // SB-->
                    // 16進で初期値表示
                    if (value == ParameterSettingDataSet.DataGridItem.VALUE_TYPE_HEX && !string.IsNullOrEmpty(this.InitValue))
                    {
                        this.InitValue = this.hexFormatString(this.InitValue);
                    }
                    // SB--<
                }
            }

            /// <summary>
            /// Display text of the lower bound; IsInRange skips the range check when either bound
            /// is null or empty, and treats a bound it cannot parse as out of range.
            /// </summary>
            public string MinValue
            {
                get
                {
                    return minValue;
                }
                set
                {
                    minValue = value;
                }
            }

            /// <summary>
            /// Raw lower bound used by CheckOrgValueInput and, multiplied by Precision, by
            /// UpdateFormatOfValues; like OrgMaxValue it defaults to 0, so until both are set only
            /// a raw 0 passes CheckOrgValueInput.
            /// </summary>
            public double OrgMinValue
            {
                get;
                set;
            }

            public string MaxValue
            {
                get
                {
                    return maxValue;
                }
                set
                {
                    maxValue = value;
                }
            }

            public double OrgMaxValue
            {
                get;
                set;
            }

            public Dictionary<string, int> CandidatePairDic
            {
                get
                {
                    return candidatePairDic_;
                }

                set
                {
                    this.candidatePairDic_ = value;
                }
            }

            /// <summary>
            /// Pipe-separated captions; a non-empty Candidate switches validation to caption
            /// membership and makes SetValue take OrgValue from the matching CandidateValue entry.
            /// </summary>
            public string Candidate
            {
                get
                {
                    return candidate;
                }
                set
                {
                    candidate = value;
                }
            }

            /// <summary>
            /// Pipe-separated integers paired by position with Candidate, e.g. Candidate "A|B" with
            /// CandidateValue "0|1" maps "B" to 1.
            /// </summary>
            public string CandidateValue
            {
                get
                {
                    return candidateValue;
                }
                set
                {
                    candidateValue = value;
                }
            }

            public string SignalType
            {
                get
                {
                    return signalType;
                }
                set
                {
                    signalType = value;
                }
            }

            /// <summary>
            /// Raw values at or above this number are shown as caption of (value - boundary) plus
            /// "*"; with the default 0, GetCandidateCaptionWithSignalLogic adds the suffix to every
            /// non-negative value.
            /// </summary>
            public int SignalLogicBoundary { get; set; }

            /// <summary>
            /// StartPos and EndPos mark the digit range of a parameter split across several rows;
            /// both 0 means the row covers the whole parameter.
            /// </summary>
            public int StartPos { get; set; }

            public int EndPos { get; set; }

            public string Name { get; set; }

            public double OrgInitValue { get; set; }

            public string Hidden { get; set; }

            public string Editable { get; set; }

            public List<int> Group { get; set; }

            public string GroupAttr { get; set; }

            public string GroupsAttr { get; set; }

            public int Reflection { get; set; }

            public bool SignalLogic { get; set; }

            public bool ReadingFile
            {
                get
                {
                    return readingFile;
                }
                set
                {
                    readingFile = value;
                }
            }

            public bool IsValueUpdate
            {
                get
                {
                    return this.isValueUpdate_;
                }
                set
                {
                    this.isValueUpdate_ = value;
                }
            }

            /// <summary>
            /// デバイスNo
            /// </summary>
            public string IndexNo
            {
                get
                {
                    return this.indexNo_;
                }
                set
                {
                    this.indexNo_ = value;
                }
            }
            #endregion

            #region コンストラクタ
            public DataGridItem()
            {
                // Created here so GetSelectedItem and MakeKeyAndValueDictionary can use the
                // dictionary without a null check.
                this.candidatePairDic_ = new Dictionary<string, int>();
            }
            #endregion

            #region イベントハンドラ
            /// <summary>
            /// プロパティ変更通知
            /// </summary>
            /// <param name="info">設定値を変更した項目</param>
            private void FirePropertyChanged(string info)
            {
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs(info));
                }
            }

            /// <summary>
            /// 設定値変更通知
            /// </summary>
            /// <param name="info">設定値を変更した項目</param>
            private void FireValuePropertyChanged(string info)
            {
                if (this.InputValueChanged != null)
                {
                    this.InputValueChanged(this, new PropertyChangedEventArgs(info));
                }
            }

            /// <summary>
            /// 機種変更通知
            /// </summary>
            /// <param name="info">変更した項目</param>
            private void FireMotorTypeChanged(string info)
            {
                if (this.MotorTypeChanged != null)
                {
                    this.MotorTypeChanged(this, new PropertyChangedEventArgs(info));
                }
            }

            /// <summary>
            /// 範囲外イベント
            /// </summary>
            /// <param name="value">表示箇所</param>
            private void FireInputOutOfValue(string value)
            {
                if (this.InputOutOfValue != null)
                {
                    this.InputOutOfValue(this, new PropertyChangedEventArgs(value));
                }
            }

            /// <summary>
            /// 不正値イベント
            /// </summary>
            /// <param name="value">表示箇所</param>
            private void FireInputInaccurateValue(string value)
            {
                if (this.InputInaccurateValue != null)
                {
                    this.InputInaccurateValue(this, new PropertyChangedEventArgs(value));
                }
            }

            /// <summary>
            /// 編集可能状態になった時のイベント
            /// </summary>
            void IEditableObject.BeginEdit()
            {
                // Both the text and the raw value are saved, so CancelEdit can restore them as a
                // pair.
                this.IsEditMode = true;
                tmpValue = this.value;
                tmpOrgValue = this.orgValue;
            }

            /// <summary>
            /// 編集可能状態の解除（編集オブジェクトのやり直し)のイベント
            /// </summary>
            void IEditableObject.CancelEdit()
            {
                this.IsEditMode = false;

                // A null snapshot means BeginEdit was not called or the edit already ended, so
                // there is nothing to restore.
                if (this.tmpValue != null)
                {
                    // Rows with a Candidate list or the number P000 keep the value chosen during
                    // the edit; all other rows get text and raw value back from the snapshot.
                    if (this.ParameterNo != "P000" && string.IsNullOrEmpty(Candidate))
                    {
                        // P000は拡張オブジェクトを生成する機能なので元に戻さない
                        // Candidateがあるアイテムはコンボボックス表示のため元に戻さない
                        this.value = tmpValue;
                        this.orgValue = tmpOrgValue;
                        this.FirePropertyChanged("Value");
                    }
                    tmpValue = null;
                }
            }

            /// <summary>
            /// 編集可能状態の解除(編集オブジェクトの終了)のイベント
            /// </summary>
            void IEditableObject.EndEdit()
            {
                this.IsEditMode = false;

                const char MINUS = '-';
                const char PLUS = '+';
                const char SPACE = ' ';
                char[] trimValue = {PLUS, MINUS, SPACE};

                // Re-validates the final text; on failure the text returns to the pre-edit
                // snapshot while orgValue is left as it is, and IsValidInputValue has already
                // raised the out-of-range or invalid event.
                if (!this.IsValidInputValue(this.value))
                {
                    this.value = this.tmpValue;
                    this.tmpValue = null;
                }
                else if (!string.IsNullOrEmpty(this.Candidate))
                {
                    tmpValue = null;
                }
                else
                {
                    // TrimEnd removes every trailing plus, minus and space, so "12 -" becomes
                    // "12"; this only runs when the text ends in a sign.
                    if (this.value.EndsWith(PLUS.ToString())
                    || this.value.EndsWith(MINUS.ToString()))
                    {
                        this.value = this.value.TrimEnd(trimValue);
                    }

                    this.value = this.formatString(this.value);

                    // InputValueChanged fires only when the formatted text differs from the
                    // pre-edit snapshot, so reformatting "5" to "5" raises nothing.
                    if (this.tmpValue != this.value && this.tmpValue != null)
                    {
                        this.FireValuePropertyChanged("Value");
                    }
                    tmpValue = null;
                }
            }

            /// <summary>
            /// パラメータ値の丸め
            /// </summary>
            private string formatString(string str)
            {
                double checkVal = 0;

                // Rounding needs both a number and ReadingFile false; otherwise the text is
                // returned unchanged. Without Precision the value is rounded to an integer with
                // Math.Round's default to-even rule, so "2.5" becomes "2" and "3.5" becomes "4".
                if (!this.ReadingFile && Double.TryParse(str, out checkVal))
                {
                    if (!this.Precision.Equals(""))
                    {
                        // With Precision "0.01", "3.14159" becomes "3.14": two decimals from the
                        // precision, then formatted with pattern "0.00".
                        return GetRoundValue(checkVal, this.Precision, false);
                    }
                    return ((int)(checkVal = Math.Round(checkVal))).ToString();
                }

                return str;
            }

            /// <summary>
            /// 16進数型パラメータ値有効判定メソッド(幅制限)
            /// </summary>
            public string hexFormatString(string str)
            {
                string strVal = str;

                // Every "H" is removed and the rest is left-padded with zeros to eight characters,
                // e.g. "1AH" gives "0000001AH"; text already eight or more characters long is not
                // shortened.
                strVal = strVal.Replace("H", "");
                while (strVal.Length < 8)
                {
                    strVal = '0' + strVal;
                }
                strVal = strVal + "H";

                return strVal;
            }
            #endregion

            /// <summary>
            /// 入力値有問題かの有効問題
            /// </summary>
            /// <param id="inputValue">入力値</param>
            /// <returns>真：有問題　偽：無問題</returns>
            private bool IsValidInputValue(string inputValue)
            {
                // Returns true when the input is acceptable, despite the wording of the summary,
                // and raises one event on rejection with a name such as "P001(2-1)=abc".
                bool isValid = true;

                // 読み込み設定値がある場合は検証を行わない
                if (ReadingFile)
                {
                    return isValid;
                }

                ValueStatuses valueStatus = this.GetValueStatus(inputValue);
                string propertyName = GetErrorPropertyName(inputValue);

                switch (valueStatus)
                {
                    case ValueStatuses.OutOfRange:
                        FireInputOutOfValue(propertyName);
                        isValid = false;
                        break;
                    case ValueStatuses.Invalid:
                        FireInputInaccurateValue(propertyName);
                        isValid = false;
                        break;
                    default:
                        break;
                }
                return isValid;
            }

            // 入力値の状態を表す
            public ValueStatuses GetValueStatus(string text)
            {
                ValueStatuses valueStatus = ValueStatuses.Valid;

                // 候補を持つ場合、候補に存在するかのみ確認する
                if (!string.IsNullOrEmpty(Candidate))
                {
                    // 負論理を含む場合はトリムして判定する
                    if (IsValueWithNegativeLogic(text))
                    {
                        // Replace removes every "*", not only the trailing one, before the caption
                        // is looked up.
                        string trimValue = text.Replace(SUFFIX_NEGATIVE, "");
                        if (!ExistsTargetCandidate(this.Candidate, trimValue))
                        {
                            valueStatus = ValueStatuses.OutOfRange;
                        }
                        return valueStatus;
                    }

                    if (!ExistsTargetCandidate(this.Candidate, text))
                    {
                        valueStatus = ValueStatuses.OutOfRange;
                    }
                }
                else
                {
                    double value = 0.0;
                    // Hex text goes through GetHexValue, other text is parsed with the invariant
                    // culture, so "1.5" parses but "1,5" fails as Invalid.
                    if (value_type == VALUE_TYPE_HEX)
                    {
                        if (!GetHexValue(text, out value))
                        {
                            valueStatus = ValueStatuses.Invalid;
                        }
                    }
                    else
                    {
                        if (!Double.TryParse(text, NumberStyles.Float, NumberFormatInfo.InvariantInfo, out value))
                        {
                            valueStatus = ValueStatuses.Invalid;
                        }
                    }

                    // The range test runs only after a successful parse, so unparseable text
                    // reports Invalid rather than OutOfRange.
                    if (valueStatus == ValueStatuses.Valid
                    && !IsInRange(value, this.MinValue, this.MaxValue))
                    {
                        valueStatus = ValueStatuses.OutOfRange;
                    }
                }

                return valueStatus;
            }

            private bool IsValueWithNegativeLogic(string value)
            {
                return value.EndsWith(SUFFIX_NEGATIVE);
            }

            private bool ExistsTargetCandidate(string candidate, string value)
            {
                List<string> candidateCheckList = null;
                // The caption list is split by a StringManipulations helper and compared exactly,
                // so case and spacing must match a caption.
                StringManipulations.ToStringValueList(candidate, out candidateCheckList, '|');
                return candidateCheckList.Exists(c => c == value);
            }

            private bool GetHexValue(string text, out double value)
            {
                // "H" is removed before parsing as an unsigned hex number, so values from 0 to
                // FFFFFFFF parse; on failure value is 0.
                text = text.Replace("H", string.Empty);
                uint hexValue = 0;

                bool isValid = uint.TryParse(
                                            text,
                                            NumberStyles.HexNumber,
                                            NumberFormatInfo.InvariantInfo,
                                            out hexValue);
                value = hexValue;

                return isValid;
            }

            private bool IsInRange(double value, string minValueText, string maxValueText)
            {
                // Missing bounds mean no limit and return true, but a bound that exists and fails
                // to parse returns false. Both ends are inclusive: with min "0" and max "100", 100
                // passes and 100.5 fails.
                if (string.IsNullOrEmpty(minValueText) || string.IsNullOrEmpty(maxValueText))
                {
                    return true;
                }

                double minValue = 0;
                double maxValue = 0;
                bool isValidMinValue = false;
                bool isValidMaxValue = false;

                if (value_type == VALUE_TYPE_HEX)
                {
                    uint hexMinValue = 0;
                    uint hexMaxValue = 0;
                    // For hex rows the bounds are parsed as hex too, so a bound carrying the "H"
                    // suffix does not parse and the range test fails.
                    isValidMinValue = uint.TryParse(minValueText, NumberStyles.HexNumber, NumberFormatInfo.InvariantInfo, out hexMinValue);
                    isValidMaxValue = uint.TryParse(maxValueText, NumberStyles.HexNumber, NumberFormatInfo.InvariantInfo, out hexMaxValue);
                    minValue = hexMinValue;
                    maxValue = hexMaxValue;
                }
                else
                {
                    isValidMinValue = double.TryParse(minValueText, out minValue);
                    isValidMaxValue = double.TryParse(maxValueText, out maxValue);
                }

                return
                        isValidMinValue
                        && isValidMaxValue
                        && (minValue <= value && value <= maxValue);
            }

            /// <summary>
            /// 桁の範囲付きパラメータNoの取得
            /// <returns>"P001(2-1)"のような形式のパラメータ番号</returns>
            /// </summary>
            public string ConvertToParameterNoWithDigit()
            {
                string digit = string.Empty;

                // A suffix is added only when both positions are non-zero, and it is written end
                // first: StartPos 1, EndPos 2 gives "P001(2-1)", and StartPos 3, EndPos 3 gives
                // "P001(3)".
                if (StartPos != 0 && EndPos != 0)
                {
                    if (StartPos == EndPos)
                    {
                        digit = string.Format("({0})", StartPos);
                    }
                    else
                    {
                        digit = string.Format("({0}-{1})", EndPos, StartPos);
                    }
                }

                return string.Format("{0}{1}", ParameterNo, digit);
            }

            /// <summary>
            /// エラーバインドされたプロパティ名
            /// </summary>
            public string GetErrorPropertyName(string value)
            {
                return string.Format("{0}={1}", ConvertToParameterNoWithDigit(), value);
            }

            /// <summary>
            /// Turns display text back into a raw value: numeric text is divided by the item's
            /// Precision when RefPrecision is set, e.g. "1.5" with "0.1" gives 15. For caption rows
            /// it returns the caption's position in Candidate rather than its CandidateValue entry,
            /// and 0 when nothing matches.
            /// </summary>
            private double getOriginalValue(DataGridItem item, string curVal)
            {

                double originalVal = 0;
                double UIRefPrecision = 0;

                if (item.Candidate == "")
                {

                    if (Double.TryParse(curVal, out originalVal))
                    {

                        if (RefPrecision != "" && Double.TryParse(item.Precision, out UIRefPrecision))
                        {
                            originalVal = originalVal / UIRefPrecision;
                        }
                    }
                }
                else
                {

                    string[] candidateList = item.Candidate.Split(PIPE);

                    for (int j = 0; j < candidateList.Length; j++)
                    {
                        if (candidateList[j].Equals(item.Value))
                        {
                            originalVal = j;
                            break;
                        }
                    }
                }

                return originalVal;
            }

            public void SetPrecision(string value)
            {
                this.precision = value;
            }

            /// <summary>
            /// MemberwiseClone copies references, so the copy shares Group, candidatePairDic_ and
            /// the event handler lists with the original.
            /// </summary>
            public DataGridItem ShallowCopy()
            {
                return (DataGridItem)MemberwiseClone();
            }

            /// <summary>
            /// サーボ・コンパスモーターの単位設定処理
            /// </summary>
            /// <param name="motorNo">機種</param>
            /// <param name="motorPoleNo">極数設定値</param>
            public void SetServoCompassUnit(int motorNo, int motorPoleNo)
            {
                //【SC】極数は3の固定（不具合No.127対応）
                if (30 <= motorNo && motorNo <= 34)
                {
                        switch(ParameterNo)
                        {
                            case ParameterSettingDataSet.NO_P006:
                            case ParameterSettingDataSet.NO_P007:
                            case ParameterSettingDataSet.NO_P146:
                            case ParameterSettingDataSet.NO_P147:
                            case ParameterSettingDataSet.NO_P312:
                            case ParameterSettingDataSet.NO_P313:
                                    this.ViewUnit = GetSplitItemValue(Unit, PIPE, 1);
                                break;
                                default:
                                this.ViewUnit = GetSplitItemValue(Unit, PIPE, 0);
                                break;
                        }
                }
                else if (35 <= motorNo && motorNo <= 39)
                {
                        switch(ParameterNo)
                        {
                            case ParameterSettingDataSet.NO_P006:
                            case ParameterSettingDataSet.NO_P007:
                                    this.ViewUnit = GetSplitItemValue(Unit, PIPE, 1);
                                break;
                            case ParameterSettingDataSet.NO_P146:
                            case ParameterSettingDataSet.NO_P147:
                            case ParameterSettingDataSet.NO_P312:
                            case ParameterSettingDataSet.NO_P313:
                                    this.ViewUnit = GetSplitItemValue(Unit, PIPE, 2);
                                break;
                            default:
                                this.ViewUnit = GetSplitItemValue(Unit, PIPE, 0);
                                break;
                        }
                }
                else
                {
                        this.ViewUnit = GetSplitItemValue(Unit, PIPE, 0);
                }
            }

            public string GetSplitItemValue(string value, char splitVal, int index)
            {
                string rtnVal = "";
                // Asking for an index beyond the entries falls back to the first one, so a Unit
                // without separators is always shown whole.
                string[] splitList = value.Split(splitVal);
                
                if (splitList.Length > index)
                {
                    rtnVal = splitList[index];
                }
                else
                {
                    rtnVal = splitList[0];
                }

                return rtnVal;
            }

            public int GetSplitCandidateValeu(string candidate, string candidateValue, int boundary, char splitVal, string strVal)
            {
                // Result -1 means the caption was not found or has no paired value.
                int ret = -1;
                int index = -1;

                var splitCandidate = candidate.Split(splitVal);
                var splitCandidateValue = candidateValue.Split(splitVal);

                // A trailing "*" marks negative logic: it is removed and the boundary is added.
                // Without it the boundary is zeroed. With Candidate "A|B", CandidateValue "0|1"
                // and boundary 16, "B*" gives 17 and "B" gives 1.
                if (strVal.EndsWith("*"))
                {
                    strVal = strVal.Remove(strVal.Length - 1);
                    index = Array.IndexOf(splitCandidate, strVal);
                }
                else
                {
                    boundary = 0;
                }

                index = Array.IndexOf(splitCandidate, strVal);

                if (index >= 0 && index < splitCandidateValue.Length)
                {
                    // int.Parse throws on a non-integer entry; through the Value setter that
                    // exception is logged and swallowed.
                    ret = int.Parse(splitCandidateValue[index]) + boundary;
                }
                else
                {
                    ret = -1;
                }

                return ret;

            }

            /// <summary>
            /// 表示単位切換に伴うUI表示項目の丸め調整
            /// (OrgValue,OrgMinValue,OrgMaxValue,OrgInitValueは更新不可)
            /// </summary>
            public void UpdateFormatOfValues()
            {
                double checkPrecision = 0;
                // Nothing is rescaled unless the precision text parses as a number.
                if (Double.TryParse(precision, out checkPrecision))
                {
                    // Bounds and initial value are rebuilt from their raw forms, e.g. OrgMaxValue
                    // 500 with precision "0.01" shows "5.00". They are set before Value so the new
                    // Value is range-checked against the rescaled bounds.
                    if (string.IsNullOrEmpty(RefPrecision) == false)
                    {  // nullか空白の場合は、該当データ無しのため処理を行わない
                        // 初期値
                        if (this.MinValue != null)
                        {
                            this.MinValue = formatString((this.OrgMinValue * checkPrecision).ToString());
                        }
                        if (this.MaxValue != null)
                        {
                            this.MaxValue = formatString((this.OrgMaxValue * checkPrecision).ToString());
                        }
                        if (this.InitValue != null)
                        {
                            this.InitValue = formatString((this.OrgInitValue * checkPrecision).ToString());
                        }
                    }

                    if (this.Value != null && string.IsNullOrEmpty(RefPrecision) == false)
                    {// nullか空白の場合は、それ以外の処理を行わない
                        // IsValueUpdate keeps the text the user already has and only truncates it
                        // to the new number of decimals; otherwise the text is rebuilt from
                        // OrgValue. Both paths go through the Value setter, so they are validated,
                        // recompute OrgValue and raise events.
                        if (this.IsValueUpdate)
                        {
                            double dVal = 0;
                            if (double.TryParse(this.value, out dVal))
                            {
                                // 設定値
                                // P006, P007はroundで丸める
                                this.Value = GetRoundValue(dVal, this.Precision, true);
                            }
                        }
                        else
                        {
                            // 設定値
                            this.Value = formatString((this.OrgValue * checkPrecision).ToString());
                        }
                    }
                }
            }

            private string GetRoundValue(double val, string prec, bool isTruncation)
            {
                int roundVal = 0;

                // The number of decimals is the count of characters after the '.' in prec, so
                // "0.01" gives 2, and a precision without a point rounds to a whole number.
                int decIndex = prec.IndexOf('.');

                if (decIndex == (-1))
                {
                    // 小数部なしの場合はサイリウスの桁数に合わせる
                    val = Math.Round(val, roundVal);
                }
                else
                {
                    roundVal = prec.Length - decIndex - 1;
                     // Truncation drops digits toward zero instead of rounding. With precision
                     // "0.01", 3.149 becomes 314.9, then 314, then 3.14, and -3.149 becomes -3.14,
                     // because Ceiling is used for negatives. The scale-back multiplies by the
                     // Precision field rather than by prec.
                     if (isTruncation)
                     {
                        // 値×10^(桁数)後に切り捨て、桁数前に戻す
                        val = val * Math.Pow(10, roundVal);
                        if (val >= 0)
                        {
                            val = Math.Floor(val);
                        }
                        else
                        {
                            // 数値がマイナスの場合はFloorの逆を行う。
                            val = Math.Ceiling(val);
                        }

                        val = val * Double.Parse(precision);
                    }
                    else
                    {
                        val = Math.Round(val, roundVal);
                    }

                }
                //単位により小数点以下の表示桁を変える
                string decdis = this.Precision.Replace("1", "0");

                return val.ToString(decdis);
            }

            public string GetParameterDetailsHtmlPath(string lang, string switchType)
            {
                string retVal = "";
                // Whole parameters use one page; split rows get their own page keyed by StartPos.
                // For example, lang "en", switchType "A", P001 and StartPos 2 give
                // "ParameterDetails/en/A/P001_2.html".
                if (this.StartPos == 0)
                {
                    retVal = string.Format(PARAMETER_DETAIL_PATH, lang, switchType, this.ParameterNo);
                }
                else
                {
                    retVal = string.Format(SPLIT_PARAMETER_DETAIL_PATH,
                                       lang,
                                       switchType,
                                       this.ParameterNo,
                                       this.StartPos.ToString());
                }
                return retVal;
            }

            /// <summary>
            /// Takes a raw device number and updates both raw and display forms. It returns false
            /// when the digit slice lies outside OrgMinValue..OrgMaxValue, leaving the row
            /// untouched, or when ValueType is unknown, in which case orgValue has already been
            /// replaced.
            /// </summary>
            public bool UpdateToOrgValue(int orgValue)
            {
                bool retVal = true;
                int tmpValue = 0;

                // For split rows only the digit range StartPos..EndPos of the full number is kept,
                // extracted by StringManipulations.ResolutValue.
                if (this.IsSeparateParameter())
                {
                    // pバイト目からqバイト目を抽出
                    tmpValue = StringManipulations.ResolutValue(orgValue.ToString(), this.StartPos, this.EndPos);
                }
                else
                {
                    tmpValue = orgValue;
                }

                if (this.CheckOrgValueInput(tmpValue))
                {
                    this.orgValue = tmpValue;

                    // Int rows share the double path; string rows write their caption without
                    // validation or events, while the other types go through the Value setter.
                    switch (this.value_type)
                    {
                        case "int":
                            this.ConvertOrgValueToIntType(tmpValue);
                            break;
                        case "double":
                            this.ConvertOrgValueToDoubleType(tmpValue);
                            break;
                        case VALUE_TYPE_HEX:
                            this.ConvertOrgValueToHexType(tmpValue);
                            break;
                        case "string":
                            this.ConvertOrgValueToStringType(tmpValue);
                            break;
                        default:
                            retVal = false;
                            break;
                    }
                }
                else
                {
                    retVal = false;
                }
                return retVal;
            }


            private bool IsSeparateParameter()
            {
                // A row counts as split when either position is non-zero.
                bool result = false;

                if (this.StartPos == 0 && this.EndPos == 0)
                {
                    result = false;
                }
                else
                {
                    result = true;
                }

                return result;
            }

            private void ConvertOrgValueToIntType(int orgVal)
            {
                this.ConvertOrgValueToDoubleType(orgVal);
            }

            private void ConvertOrgValueToDoubleType(int orgVal)
            {
                double val = 1.0;
                // 精度があった場合
                if (Double.TryParse(this.precision, out val))
                {
                    this.Value = (this.orgValue * val).ToString();

                }
                else
                {
                    this.Value = this.orgValue.ToString();
                }
            }

            private void ConvertOrgValueToHexType(int orgValue)
            {
                // Produces unpadded upper-case hex, e.g. 26 gives "1A"; the Value setter pads it
                // to "0000001AH" when it accepts the text.
                this.Value = orgValue.ToString("X");
            }

            private void ConvertOrgValueToStringType(int orgValue)
            {
                int retIdxVal = 0;

                // Writes the field directly, so no validation or change event follows.
                // MakeKeyAndValueDictionary must have run first, or the caption comes back null.
                this.value = GetSelectedItem(orgValue, retIdxVal);

                if (!string.IsNullOrEmpty(this.signalType))
                {
                    // With a signal type, raw values at or above the boundary show the caption of
                    // the remainder plus "*", e.g. boundary 16 and raw 17 show the caption for 1
                    // followed by "*", and SignalLogic becomes false.
                    if (orgValue >= this.SignalLogicBoundary)
                    {
                        this.value = GetSelectedItem((orgValue - this.SignalLogicBoundary), retIdxVal) + ParameterSettingDataSet.DataGridItem.SUFFIX_NEGATIVE;
                        this.SignalLogic = false;
                    }
                    else
                    {
                        this.SignalLogic = true;
                    }
                }
            }

            private bool CheckOrgValueInput(int orgValue)
            {
                bool rtnVal = false;

                // Both limits are inclusive and compare raw numbers, not display text.
                if (this.OrgMaxValue >= orgValue && this.OrgMinValue <= orgValue)
                {
                    rtnVal = true;
                }
                return rtnVal;
            }


            private string GetSelectedItem(int orgVal, int retIdxVal = 0)
            {
                string retVal = "";
                // A raw value with no caption falls back to the caption paired with retIdxVal,
                // which is 0 here. When no pair has that value either, FirstOrDefault yields a
                // default pair whose Key is null.
                if (this.candidatePairDic_.ContainsValue(orgVal))
                {
                    retVal = (from x in this.candidatePairDic_
                              where x.Value == orgVal
                              select x).FirstOrDefault().Key;
                }
                else
                {
                    retVal = (from x in this.candidatePairDic_
                              where x.Value == retIdxVal
                              select x).FirstOrDefault().Key;
                }
                return retVal;
            }

            public void MakeKeyAndValueDictionary()
            {
                // Pairs captions and numbers by position, skipping pairs whose number is not an
                // integer. CandidateValue needs at least as many entries as Candidate, captions
                // must be distinct, and the method must not run twice on one item, because
                // Dictionary.Add throws on a repeated key.
                string[] candidateArray = this.candidate.Split('|');
                string[] candidateValueArray = this.candidateValue.Split('|');
                int i = 0;

                for (int j = 0; j < candidateArray.Length; j++)
                {
                    if (int.TryParse(candidateValueArray[j], out i))
                    {
                        this.candidatePairDic_.Add(candidateArray[j], i);
                    }
                }
            }


            public void SetCandidateCaption(int value)
            {
                string retVal = null;

                // The raw value's own text is passed as the fallback caption, and the result goes
                // through the Value setter, so it is checked against Candidate before it is
                // stored.
                StringManipulations.GetCandidateCaption(this.Candidate, this.CandidateValue, value, out retVal, value.ToString(), -1);
                this.Value = retVal;
            }

            // SB-->
            /// <summary>
            /// 論理値表示設定メソッド
            /// </summary>
            /// <param name="value"></param>
            public void SetSignalLogic(int value)
            {
                // True means positive logic, i.e. the raw value is below the boundary.
                this.SignalLogic = value < this.SignalLogicBoundary ? true : false;
            }
            // SB--<

            public StringManipulations.CandidateResults GetCandidateCaption(int value, out string caption, string defaultCaption = null, int defaultIndex = -1)
            {
                return StringManipulations.GetCandidateCaption(
                        this.Candidate, this.CandidateValue, value, out caption, defaultCaption, defaultIndex);
            }

            public StringManipulations.CandidateResults GetCandidateCaptionWithSignalLogic(int value, out string caption, string defaultCaption = null, int defaultIndex = -1)
            {
                string suffix = string.Empty;
                // Values at or above the boundary are shifted down before lookup and get a "*"
                // suffix, e.g. boundary 16 and value 18 look up 2 and return its caption plus "*".
                if (this.SignalLogicBoundary <= value)
                {
                    value -= this.SignalLogicBoundary;
                    suffix = "*";
                }

                StringManipulations.CandidateResults result =
                GetCandidateCaption(value, out caption, defaultCaption, defaultIndex);

                caption += suffix;
                return result;
            }

            public string GetCaptionWithNegativeLogic(string caption)
            {
                return caption + DataGridItem.SUFFIX_NEGATIVE;
            }

            public string GetDigitRange()
            {
                string retVal = string.Empty;
                // Whole parameters have no range text. Otherwise the localized pattern gets
                // ordinal numbers, end position first, matching the "(end-start)" order of
                // ConvertToParameterNoWithDigit.
                if (this.StartPos == 0 && this.EndPos == 0)
                {
                    return retVal;
                }

                if (this.StartPos == this.EndPos)
                {
                    string format = ZalroRo.Application.Xml.LanguageXmlSettings.getValue("parameterSettingDigitRangeSingle");
                    string startPos = ZalroRo.Application.Xml.LanguageXmlSettings.GetOrdinalNumber(this.StartPos);
                    retVal = String.Format(format, startPos);
                }
                else
                {
                    string format = ZalroRo.Application.Xml.LanguageXmlSettings.getValue("parameterSettingDigitRangeMultiple");
                    string startPos = ZalroRo.Application.Xml.LanguageXmlSettings.GetOrdinalNumber(this.StartPos);
                    string endPos = ZalroRo.Application.Xml.LanguageXmlSettings.GetOrdinalNumber(this.EndPos);
                    retVal = String.Format(format, endPos, startPos);
                }

                return retVal;
            }

            public bool IsCorrectDigitRange()
            {
                // Both positions must be non-negative with start not after end; (0,0), the
                // whole-parameter case, also counts as correct.
                return 0 <= StartPos && 0 <= EndPos && !(StartPos > EndPos);
            }

            /// <summary>
            /// 設定値をセットし設定値変更を通知
            /// </summary>
            /// <param name="value">設定値</param>
            private void SetValue(string value)
            {
                // A null assignment is ignored without raising any event.
                if (value == null)
                {
                    return;
                }

                             
                if (this.IsValidInputValue(value))
                {
                    // Caption rows store the caption as typed and take OrgValue from
                    // CandidateValue plus the boundary when the caption ends in "*"; an unknown
                    // caption gives -1.
                    if (!string.IsNullOrEmpty(this.Candidate))
                    {
                        this.value = value;
                        this.OrgValue = GetSplitCandidateValeu(this.Candidate, this.CandidateValue, this.SignalLogicBoundary, '|', value);
                    }
                    else if(this.value_type == VALUE_TYPE_HEX)
                    {
                        this.value = this.hexFormatString(value);
                        double hexOrgValue = 0;
                        // The parsed unsigned number is reinterpreted as a signed int, so
                        // "FFFFFFFF" gives OrgValue -1 and "7FFFFFFF" gives 2147483647.
                        if (GetHexValue(value, out hexOrgValue))
                        {
                            this.OrgValue = (int)(uint)hexOrgValue;
                        }
                    }
                    else
                    {
                        this.value = formatString(value);

                        if (this.Precision != "")
                        {
                            // The raw value is the rounded text divided by Precision, e.g. "1.25"
                            // with "0.01" gives 125. Only while reading a file with RefPrecision
                            // set is the text taken as the raw value unchanged.
                            if (this.ReadingFile)
                            {
                                if (string.IsNullOrEmpty(this.refPrecision))
                                {
                                    this.OrgValue = Math.Round(Double.Parse(this.value) / Double.Parse(this.Precision));
                                }
                                else
                                {
                                    this.OrgValue = Double.Parse(this.value);
                                }
                            }
                            else
                            {
                                this.OrgValue = Math.Round(Double.Parse(this.value) / Double.Parse(this.Precision));
                            }

                        }
                        else
                        {
                            double setValue = 0;
                            if (Double.TryParse(this.value, out setValue))
                            {
                                this.OrgValue = setValue;
                            }
                        }
                    }

                    if (this.value_type == VALUE_TYPE_HEX)
                    {
                        // 確定した値は16進で入力する
                        this.value = this.hexFormatString(value);
                    }

                    // PropertyChanged updates bindings, and InputValueChanged tells listeners that
                    // the parameter itself changed; both are raised only for accepted input.
                    this.FirePropertyChanged("Value");

                    // 設定値のみ変更を通知する
                    this.FireValuePropertyChanged("Value");
                }

                // Raised even after rejected input, so a binding re-reads the stored text, which
                // is then still the previous value; accepted input therefore raises
                // PropertyChanged twice.
                this.FirePropertyChanged("Value");
                return;
            }
        }
        #region プロパティ
        /// <summary>
        /// DataGridItemList is the master list that lookups read; DataGridViewList is what the grid
        /// binds to and is rebuilt by ChangeDataGridGroup and ShowAllProperties.
        /// </summary>
        public List<DataGridItem> DataGridItemList;
        public ObservableCollection<DataGridItem> DataGridViewList;

        private bool isDirty;
        public bool IsDirty
        {
            get
            {
                return isDirty;
            }
            set
            {
                this.isDirty = value;
            }
        }

        private string noFileName = "";

        private string fileName;
        /// <summary>
        /// While IsDirty is true the getter returns an empty name even though the stored name is
        /// kept, so clearing IsDirty brings the name back.
        /// </summary>
        public string FileName
        {
            get
            {
                if (this.isDirty)
                {
                    return BLANK;
                }

                return this.fileName;
            }
            set
            {
                this.fileName = value;
            }
        }

        /// <summary>
        /// Reads the stored name directly, ignoring IsDirty, and falls back to NoFileName when no
        /// name is set.
        /// </summary>
        public string FileNameInCompare
        {
            get
            {
                if (string.IsNullOrEmpty(this.fileName))
                {
                    return this.noFileName;
                }

                return this.fileName;
            }
        }

        public string NoFileName
        {
            get
            {
                return this.noFileName;
            }
            set
            {
                this.noFileName = value;
            }
        }

        /// <summary>
        /// Plain holders for the group sections; nothing in this class reads them.
        /// </summary>
        private ParameterSettingGroupItem motorSetting;
        public ParameterSettingGroupItem MotorSetting
        {
            get
            {
                return this.motorSetting;
            }
            set
            {
                this.motorSetting = value;
            }
        }

        private ParameterSettingGroupItem ajustment;
        public ParameterSettingGroupItem Adjustment
        {
            get
            {
                return this.ajustment;
            }
            set
            {
                this.ajustment = value;
            }
        }

        private ParameterSettingGroupItem ioSetting;
        public ParameterSettingGroupItem IoSetting
        {
            get
            {
                return this.ioSetting;
            }
            set
            {
                this.ioSetting = value;
            }
        }

        private ParameterSettingGroupItem movementSetting;
        public ParameterSettingGroupItem MovementSetting
        {
            get
            {
                return this.movementSetting;
            }
            set
            {
                this.movementSetting = value;
            }
        }

        private ParameterSettingGroupItem viewAndCommunication;
        public ParameterSettingGroupItem ViewAndCommunication
        {
            get
            {
                return this.viewAndCommunication;
            }
            set
            {
                this.viewAndCommunication = value;
            }
        }

        private ParameterSettingGroupItem systemSetting;
        public ParameterSettingGroupItem SystemSetting
        {
            get
            {
                return this.systemSetting;
            }
            set
            {
                this.systemSetting = value;
            }
        }

        private ParameterSettingGroupItem exclusiveAndSpecial;
        public ParameterSettingGroupItem ExclusiveAndSpecial
        {
            get
            {
                return this.exclusiveAndSpecial;
            }
            set
            {
                this.exclusiveAndSpecial = value;
            }
        }

        private ParameterSettingGroupItem allContent;
        public ParameterSettingGroupItem AllContent
        {
            get
            {
                return this.allContent;
            }
            set
            {
                this.allContent = value;
            }
        }

        private List<ParameterSettingGroupItem> groupItemList;
        public List<ParameterSettingGroupItem> GroupItemList
        {
            get
            {
                return groupItemList;
            }

            set
            {
                groupItemList = value;
            }
        }
        public bool IsMechatroLink3 { get; set; }

        private int printRow;
        public int PrintRow
        {
            get 
            { 
                return printRow; 
            }
            set 
            { 
                printRow = value; 
            }
        }
        #endregion

        #region コンストラクタ
        public ParameterSettingDataSet()
        {
            this.DataGridItemList = new List<DataGridItem>();
            this.DataGridViewList = new ObservableCollection<DataGridItem>();
        }
        #endregion

        #region メソッド
        public void AddDataGridItem(DataGridItem item)
        {
            this.DataGridItemList.Add(item);
        }

        public void ClearDataGridItemList()
        {
            this.DataGridItemList.Clear();
        }

        /// <summary>
        /// All three keys must match, so the defaults find only the whole-parameter row, never a
        /// split row of the same number; the first match wins, and null is returned when none
        /// exists.
        /// </summary>
        public DataGridItem GetDataGridItem(string paramNo, int startPos = 0, int endPos = 0)
        {
            DataGridItem retVal = null;

            foreach (DataGridItem item in this.DataGridItemList)
            {
                if (item.ParameterNo == paramNo && item.StartPos == startPos && item.EndPos == endPos)
                {
                    retVal = item;
                    break;
                }
            }
            return retVal;
        }

        /// <summary>
        /// パラメーターが分割パラメーターの場合は分割パラメーターが格納されているDataGridItemのリストを取得する
        /// </summary>
        /// <param name="paramNo"> パラメーター名 </param>
        /// <returns> 引数のパラメーターが格納されているリスト </returns>
        public List<DataGridItem> GetDataGridItemList(string paramNo)
        {
            List<DataGridItem> retVal = new List<DataGridItem>();
            foreach (DataGridItem item in this.DataGridItemList)
            {
                if (item.ParameterNo == paramNo)
                {
                    retVal.Add(item);
                }
            }
            return retVal;
        }

        /// <summary>
        /// 指定したパラメーターのオリジナル値を取得する。
        /// 通常は分割のDataGridItemが直列で格納されていない前提であるが、分割が存在した場合は
        /// 統合されたオリジナルの値を返す事もできる。
        /// </summary>
        /// <param name="paramNo"></param>
        /// <returns></returns>
        public int GetParameterValue(string paramNo)
        {
            // Rebuilds one raw number from the rows of a parameter. Split rows add OrgValue times
            // 10^(StartPos-1), so rows with StartPos 1 value 3 and StartPos 2 value 4 give 43. A
            // whole row replaces the running sum instead of adding to it, so row order matters. No
            // rows give 0.
            List<DataGridItem> itemList = this.GetDataGridItemList(paramNo);

            int retVal = 0;

            foreach (DataGridItem item in itemList)
            {
                if (item.StartPos != 0)
                {
                    retVal += (int)(item.OrgValue * Math.Pow(10, (item.StartPos - 1)));
                }
                else
                {
                    retVal = (int)item.OrgValue;
                }

            }

            return retVal;
        }



        /// <summary>
        /// グループ毎に表示を切り替える
        /// </summary>
        /// <param name="datagrid">表示を切り替えるデータグリッドビュー</param>
        /// <param name="motCls">機種に含まれる方式</param>
        /// <param name="currentGroup">現在のグループ</param>
        public void ChangeDataGridGroup(object datagrid, string motCls, uint currentGroup)
        {
            GlobalVariableSet uiSettings = GlobalVariableSet.Instance;

            bool isDisc = false;
            bool isLiner = false;
            bool isServo = false;

            // Exactly one flag is set for the known classes. Any other text leaves all three
            // false, so only rows coded "0", plus "1" rows on the special path, are shown.
            switch (motCls)
            {
                case CLASSIFICATION_ENG_DISC:
                case CLASSIFICATION_ENG_SM:
                    isDisc = true;
                    isLiner = false;
                    isServo = false;
                    break;
                case CLASSIFICATION_ENG_LINER:
                    isDisc = false;
                    isLiner = true;
                    isServo = false;
                    break;
                case CLASSIFICATION_ENG_SERVO_COMPASS:
                    isDisc = false;
                    isLiner = false;
                    isServo = true;
                    break;
                default:
                    //上記以外（特殊機種など）は常にtrueで表示すればよい
                    isDisc = false;
                    isLiner = false;
                    isServo = false;
                    break;
            }

            // 特殊機種かで、表示する項目が異なる
            // そのため、一度DataGridViewListを初期化し新たに追加する形にする
            if (datagrid != null)
            {
                this.DataGridViewList.Clear();

                foreach (DataGridItem row in this.DataGridItemList)
                {
                    // Group 0 means every group. Group.Contains is evaluated first, so each row
                    // needs a non-null Group even when currentGroup is 0.
                    if (row.Group.Contains((int)currentGroup) || currentGroup == 0)
                    {
                        // The first row's Value decides the filter, and it is the same for every
                        // row in the loop, so all rows take the same branch.
                        if (this.DataGridItemList[0].Value == SPECIAL_MOTOR)
                        {
                            ChangeDataSpGridGroupView(row, isDisc, isLiner, isServo);
                        }
                        else
                        {
                            ChangeDataGridGroupView(row, isDisc, isLiner, isServo);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 表示状態の属性情報に応じて表示を切り替える(検索対象無しを除く)
        /// </summary>
        private void ChangeDataSpGridGroupView(DataGridItem row, bool isDisc, bool isLiner, bool isServo)
        {
            // Under the special motor, rows with Editable "2" become writable;
            // ChangeDataGridGroupView makes them read-only again, so switching between the two
            // filters toggles these rows back and forth.
            if (row.Editable == SP_ONLY_EDITABLE_CONTENT)
            {
                row.IsReadOnly = false;
            }

            // Hidden must not be null, since Equals is called on it. The non-short-circuit &
            // evaluates both sides but gives the same result as &&.
            if (row.Hidden.Equals(VISIBLE_CONTENT))
            {
                this.DataGridViewList.Add(row);
            }
            else if (row.Hidden.Equals(SP_CONTENT))
            {
                this.DataGridViewList.Add(row);
            }
            else if (row.Hidden.Equals(DISC_ONLY_CONTENT) & isDisc)
            {
                this.DataGridViewList.Add(row);
            }
            else if (row.Hidden.Equals(LINER_ONLY_CONTENT) & isLiner)
            {
                this.DataGridViewList.Add(row);
            }
            else if (row.Hidden.Equals(SERVO_ONLY_CONTENT) & isServo)
            {
                this.DataGridViewList.Add(row);
            }
        }

        /// <summary>
        /// 表示状態の属性情報に応じて表示を切り替える(検索対象無しを除く)
        /// </summary>
        private void ChangeDataGridGroupView(DataGridItem row, bool isDisc, bool isLiner, bool isServo)
        {
            // Outside the special motor, rows with Editable "2" are locked; other rows keep
            // whatever IsReadOnly they already had.
            if (row.Editable == SP_ONLY_EDITABLE_CONTENT)
            {
                row.IsReadOnly = true;
            }

            // Unlike the special filter there is no branch for code "1", so those rows stay out of
            // the grid here.
            if (row.Hidden.Equals(VISIBLE_CONTENT))
            {
                this.DataGridViewList.Add(row);
            }
            else if (row.Hidden.Equals(DISC_ONLY_CONTENT) & isDisc)
            {
                this.DataGridViewList.Add(row);
            }
            else if (row.Hidden.Equals(LINER_ONLY_CONTENT) & isLiner)
            {
                this.DataGridViewList.Add(row);
            }
            else if (row.Hidden.Equals(SERVO_ONLY_CONTENT) & isServo)
            {
                this.DataGridViewList.Add(row);
            }
        }

        public void ShowAllProperties(object datagrid)
        {
            if (datagrid != null)
            {
                // Shows every row, including codes "1" and "128", and leaves IsReadOnly as the
                // last group filter set it.
                this.DataGridViewList.Clear();

                foreach (DataGridItem row in this.DataGridItemList)
                {
                    this.DataGridViewList.Add(row);
                }
            }
        }
        #endregion
    }
}
