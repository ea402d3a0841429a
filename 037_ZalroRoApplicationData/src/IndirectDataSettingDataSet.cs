/*
 * Backs an editable grid of parameter rows and converts them between on-screen text and raw
 * integers. Each DataGridItem validates input against a '|' separated candidate list or a numeric
 * range, formats numbers to its precision, raises events on rejected input, and supports
 * BeginEdit, CancelEdit and EndEdit from a binding grid. A row's unit is one caption of a
 * candidate list mapped to a 4-bit code, and four consecutive rows share one integer of unit
 * codes, each in the nibble its UnitAddressPos selects. SetValuesAndUnits decodes raw values and
 * unit words into the rows, GetValuesAndUnits encodes them back, and CreateList must run first so
 * unit codes resolve to positions.
 */
using ZalroRo.Common.Data;
using ZalroRo.Common.Utility;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Text;

namespace ZalroRo.Application.Data
{
    /// <summary>
    /// 間接データ設定データセットクラス
    /// （画面ウィンドウのデータのみ取扱う為EventHandlerは走らない）
    /// </summary>
    public class IndirectDataSettingDataSet : DataSet
    {
        const string BLANK = "";
        /// <summary>
        /// CheckInputLength measures these limits in code page 932 bytes, so 45 allows 45
        /// single-byte characters but fewer double-byte ones.
        /// </summary>
        const int NAME_MAX_LENGTH = 45;
        const int COMMENT_MAX_LENGTH = 45;
        // 時間単位
        const string P161_UNIT = "P161";
        const string P161_PER_SEC = "P161/s";
        const string P161_PER_M_SEC = "P161/ms";
        const string P161_PER_U_SEC = "P161/us";

        /// <summary>
        /// Filled by CreateList from '|' separated strings and passed into each row's UpdateUnit.
        /// While unitValueList_ is empty, every row falls back to its first unit caption.
        /// </summary>
        private List<string> unitList_ = new List<string>();
        private List<int> unitValueList_ = new List<int>();
        private List<string> precisionList_ = new List<string>();
        /// <summary>
        /// Row order matters: SetValuesAndUnits takes row i's unit word from index i / 4, and
        /// CheckUnits compares only against the first row.
        /// </summary>
        public List<DataGridItem> DataGridItemList;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public IndirectDataSettingDataSet()
        {
            DataGridItemList = new List<DataGridItem>();
        }
     
        /// <summary>
        /// 未保存フラグ
        /// </summary>
        private bool isDirty;
        /// <summary>
        /// While true, Title reads as empty even though the stored name is kept.
        /// </summary>
        public bool IsDirty { get { return isDirty; } set { isDirty = value; } }

        /// <summary>
        /// ファイル名
        /// </summary>
        private string title = BLANK;
        public string Title
        {
            get
            {
                // Only Title is blanked while dirty; FileNameInCompare reads the field directly
                // and is not affected.
                if (isDirty)
                {
                    return string.Empty;
                }

                return title;
            }
            set
            {
                title = value;
            }
        }
        /// <summary>
        /// 比較ヘッダファイル名
        /// </summary>
        public string FileNameInCompare
        {
            get
            {
                // Falls back to NoFileName when no name has been set, so a comparison header still
                // has a label.
                if (string.IsNullOrEmpty(title))
                {
                    return this.noFileName;
                }
                return title;
            }
        }
        private string noFileName = BLANK;
        /// <summary>
        /// ファイル無しの設定
        /// </summary>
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
        /// データグリッドアイテム
        /// </summary>
        public class DataGridItem : INotifyPropertyChanged, IEditableObject
        {
            #region 変数宣言
            private string settingUnit_;        // パラメータ設定単位
            private string commandUnit_;        // 指令単位
            /// <summary>
            /// Snapshot taken by BeginEdit and restored by CancelEdit, or by EndEdit on invalid
            /// input.
            /// </summary>
            private string tmpValue = "";       // 編集前の値
            #endregion

            /// <summary>
            /// PropertyChanged fires on every Name, Comment and Value assignment, even when the
            /// input is rejected, so a bound view re-reads the kept value. InputValueChanged fires
            /// for Value only when it is accepted, but fires for Name and Comment every time.
            /// InputOutOfValue reports range and length failures, and InputForbiddenValue reports
            /// candidate mismatches and non-numeric text.
            /// </summary>
            public event PropertyChangedEventHandler PropertyChanged;
            public event PropertyChangedEventHandler InputValueChanged;
            public event PropertyChangedEventHandler InputOutOfValue;
            public event PropertyChangedEventHandler InputForbiddenValue;

            /// <summary>
            /// Constructor
            /// </summary>
            public DataGridItem() { }


            /// <summary>
            /// Constructor
            /// Blank
            /// </summary>
            public DataGridItem(string settingUnit, string commandUnit)
            {
                // Fields are assigned directly, bypassing validation and events. Every text member
                // starts as an empty string, so the Candidate.Equals calls in the Value setter and
                // EndEdit have a non-null string to work on.
                this.name = BLANK;
                this.unit = BLANK;
                this.value = BLANK;
                this.comment = BLANK;
                this.ParameterNo = BLANK;
                this.DeviceNo = BLANK;
                this.RefUnit = BLANK;
                this.Precision = BLANK;
                this.RefPrecision = BLANK;
                this.MinValue = BLANK;
                this.MaxValue = BLANK;
                this.Candidate = BLANK;
                this.InitValue = BLANK;
                this.settingUnit_ = settingUnit;
                this.commandUnit_ = commandUnit;
            }

            /// <summary>
            /// Constructor
            /// Instance
            /// </summary>
            /// <param name="src"></param>
            public DataGridItem(DataGridItem src, bool checksData = true)
            {
                // IsInputDataCheck is copied first, so the Value assignment below is checked and
                // formatted under the chosen setting. Passing false copies the value verbatim.
                this.IsInputDataCheck = checksData;
                this.Candidate = src.Candidate;
                this.DeviceNo = src.DeviceNo;
                this.InitValue = src.InitValue;
                this.isSelected = src.IsSelected;
                this.MaxValue = src.MaxValue;
                this.MinValue = src.MinValue;
                this.OrgMaxValue = src.OrgMaxValue;
                this.OrgMinValue = src.OrgMinValue;
                this.name = src.Name;
                this.ParameterNo = src.ParameterNo;
                // Precision, the name and the selection state go straight to their fields, so no
                // length check runs and no event fires.
                this.precision = src.Precision;
                this.RefPrecision = src.RefPrecision;
                this.unitCandidate = src.UnitCandidate;
                this.unitCandidateValue = src.UnitCandidateValue;
                this.RefUnit = src.RefUnit;
                this.settingUnit_ = src.SettingUnit;
                this.commandUnit_ = src.CommandUnit;

                // 単位の設定（Setter時のみPrecisionが変わる）
                this.SetUnit(src.Unit);

                // PrecisionCandidate is not copied, so the SetUnit call above only looks up
                // unitValue_ and leaves the copied Precision in place. Value is assigned after the
                // bounds and precision so its check and format use them. No handlers are attached
                // yet, so a rejected value is dropped silently and the field stays null.
                this.Value = src.Value;
                this.Comment = src.Comment;
            }

            /// <summary>
            /// パラメータ設定単位
            /// </summary>            
            public string SettingUnit
            {
                get
                {
                    return settingUnit_;
                }
                set
                {
                    // A new setting unit changes the captions that ViewUnitCandidate builds, so
                    // UpdateUnitView looks up the caption for the current unit code again. For
                    // example, with candidates "P161|P161/s" and setting unit "mm", the captions
                    // become "mm|mm/s".
                    settingUnit_ = value;
                    this.UpdateUnitView();
                }
            }

            /// <summary>
            /// 指令単位
            /// </summary>
            public string CommandUnit
            {
                get
                {
                    return commandUnit_;
                }
                set
                {
                    // Only stored; it takes effect the next time PrecisionCandidateView is read,
                    // and no view refresh runs.
                    commandUnit_ = value;
                }
            }


            /// <summary>
            /// 名称
            /// </summary>
            private string name;
            public string Name
            {
                get
                {
                    return this.name;
                }
                set
                {
                    // An over-long name is rejected and the old name kept, yet both change events
                    // still fire.
                    if (CheckInputLength(value, NAME_MAX_LENGTH))
                    {
                        this.name = value;
                    }
                    FirePropertyChanged("Name");
                    FireValuePropertyChanged("Name");
                }
            }

            /// <summary>
            /// 単位候補値
            /// </summary>
            private string unitCandidate;
            public string UnitCandidate
            {
                get { return unitCandidate; }
                set { unitCandidate = value; }
            }

            /// <summary>
            /// 単位候補値（P161を設定単位に置き換えた文字列）
            /// </summary>
            public string ViewUnitCandidate
            {
                get
                {
                    // unitCandidate must be set before this is read; a null value throws.
                    return unitCandidate.Replace(P161_UNIT, settingUnit_);
                }
            }

            /// <summary>
            /// 単位候補値
            /// </summary>
            private string unitCandidateValue;
            public string UnitCandidateValue
            {
                get { return unitCandidateValue; }
                set { unitCandidateValue = value; }
            }

            /// <summary>
            /// 単位
            /// </summary>
            private string unit;
            public string Unit
            {
                get
                {
                    return this.unit;
                }
                set
                {
                    // Assigning through the property also recomputes Precision and rescales Value,
                    // MinValue and MaxValue when precision candidates exist.
                    this.SetUnit(value, true);
                }
            }

            /// <summary>
            /// 単位設定
            /// </summary>
            /// <param name="value">単位</param>
            public void SetUnit(string value)
            {
                // Used where the unit must be restored without rescaling the value, as in the copy
                // constructor and UpdateUnitView.
                this.SetUnit(value, false);
            }

            /// <summary>
            /// 単位設定
            /// </summary>
            /// <param name="value">単位</param>
            /// <param name="isConvertPrecision">単位変換フラグ</param>
            private void SetUnit(string value, bool isConvertPrecision)
            {
                int index = -1;
                // Resolves the caption to its 4-bit unit code and to its position in the caption
                // list.
                int? addValue = this.GetUnitValue(value, out index);

                if (!addValue.HasValue)
                {
                    // A caption not in the list leaves unit, code, precision and value untouched
                    // and raises no event.
                    return;
                }
                this.unit = value;
                this.unitValue_ = addValue.Value;

                // 単位候補に対応する値から単位を決める
                // 以降の処理にある単位変換にも影響するため、初期値を設定しておく。
                if (!string.IsNullOrEmpty(this.PrecisionCandidate))
                {
                    List<String> precisionValueList = new List<string>();
                    // The precision list is indexed by the caption's position, so both lists must
                    // share their order and hold at least as many precisions as captions. For
                    // captions "mm|mm/s" and precisions "0.1|0.01", choosing "mm/s" sets Precision
                    // to "0.01".
                    StringManipulations.ToStringValueList(this.PrecisionCandidateView, out precisionValueList, '|');
                    this.Precision = precisionValueList[index];   // 精度

                    // The new Precision text is then parsed as the scaling factor for the bounds
                    // and the value.
                    if (isConvertPrecision)
                    {
                        // 指令単位変更時のみ呼ぶ
                        this.ConvertCommandUnit(this.Precision);    // フォーマットとStepの値を変換
                    }
                }

                // Both events fire only when the caption was found.
                this.FirePropertyChanged("Unit");
                this.FireValuePropertyChanged("Unit");
            }

            /// <summary>
            /// 単位値
            /// </summary>
            private int unitValue_;
            /// <summary>
            /// Read-only from outside. It is changed only by SetUnit and is packed into unit words
            /// by GetUnitValues.
            /// </summary>
            public int UnitValue
            {
                get
                {
                    return this.unitValue_;
                }
            }

            /// <summary>
            /// 精度候補値
            /// </summary>
            private string precisionCandidate_;
            public string PrecisionCandidate
            {
                get
                {
                    return this.precisionCandidate_;
                }
                set
                {
                    this.precisionCandidate_ = value;
                }
            }

            /// <summary>
            /// 精度候補値（P161を指令単位に置き換えた文字列）
            /// </summary>
            public string PrecisionCandidateView
            {
                // precisionCandidate_ must be set before this is read; a null value throws.
                get { return precisionCandidate_.Replace(P161_UNIT, commandUnit_); }
            }

            /// <summary>
            /// 単位アドレス
            /// </summary>
            private string unitAddress_;
            public string UnitAddress
            {
                get { return this.unitAddress_; }
                set { this.unitAddress_ = value; }
            }

            /// <summary>
            /// 単位アドレス位置(1～4)
            /// </summary>
            private int unitAddressPos_;
            /// <summary>
            /// Position 1 selects bits 0–3 of the shared unit word, 2 selects bits 4–7, 3 selects
            /// bits 8–11 and 4 selects bits 12–15.
            /// </summary>
            public int UnitAddressPos
            {
                get { return this.unitAddressPos_; }
                set { this.unitAddressPos_ = value; }
            }
            
            /// <summary>
            /// 値
            /// </summary>
            private string value;
            public string Value
            {
                get
                {
                    return this.value;
                }
                set
                {
                    // A rejected value leaves the field as it was. The PropertyChanged below still
                    // fires, so a bound cell shows the kept value again.
                    if (this.checkInputValue(value))
                    {
                        // Candidate rows store the text exactly as typed, since it matched a
                        // candidate. Numeric rows are reformatted to the current precision.
                        if (!this.Candidate.Equals(""))
                        {
                            this.value = value;
                        }
                        else
                        {
                            this.value = this.formatString(value);
                        }

                        FireValuePropertyChanged("Value");
                    }
                    FirePropertyChanged("Value");
                }
            }
            
            /// <summary>
            /// 精度
            /// </summary>
            private string precision;
            public string Precision
            {
                get
                {
                    return this.precision;
                }
                set
                {
                    // Plain store; SetPrecision is the route that also rescales the value.
                    this.precision = value;
                }
            }

            /// <summary>
            /// コメント
            /// </summary>
            private string comment;
            public string Comment
            {
                get
                {
                    return this.comment;
                }
                set
                {
                    // Checked against the same 45-byte limit as Name.
                    if (CheckInputLength(value, NAME_MAX_LENGTH))
                    {
                        this.comment = value;
                    }
                    FirePropertyChanged("Comment");
                    FireValuePropertyChanged("Comment");
                }
            }

            /// <summary>
            /// 選択状態
            /// </summary>
            private bool isSelected;
            public bool IsSelected
            {
                get
                {
                    return this.isSelected;
                }
                set
                {
                    this.isSelected = value;
                }
            }

            /// <summary>
            /// 編集中状態
            /// </summary>
            private bool isEditMode;
            public bool IsEditMode
            {
                get
                {
                    return this.isEditMode;
                }
                set
                {
                    this.isEditMode = value;
                }
            }
            /// <summary>
            /// FileName
            /// </summary>
            public string FileName { get; set; }

            /// <summary>
            /// ParameterNo
            /// </summary>
            public string ParameterNo { get; set; }

            /// <summary>
            /// DeviceNo
            /// </summary>
            public string DeviceNo { get; set; }

            /// <summary>
            /// RefUnit
            /// </summary>
            public string RefUnit { get; set; }

            /// <summary>
            /// RefPrecision
            /// </summary>
            public string RefPrecision { get; set; }

            /// <summary>
            /// OrgMinValue
            /// </summary>
            public string OrgMinValue { get; set; }

            /// <summary>
            /// MinValue
            /// </summary>
            public string MinValue { get; set; }

            /// <summary>
            /// OrgMaxValue
            /// </summary>
            public string OrgMaxValue { get; set; }

            /// <summary>
            /// MaxValue
            /// </summary>
            public string MaxValue { get; set; }

            /// <summary>
            /// Candidate
            /// </summary>
            public string Candidate { get; set; }

            /// <summary>
            /// InitValue
            /// </summary>
            public string InitValue { get; set; }

            /// <summary>
            /// 入力チェックを行うか
            /// </summary>
            private bool isInputDataCheck = true;
            /// <summary>
            /// When false, checkInputValue accepts anything and formatString returns its input
            /// unchanged.
            /// </summary>
            public bool IsInputDataCheck
            {
                get
                {
                    return isInputDataCheck;
                }
                set
                {
                    isInputDataCheck = value;
                }
            }

            /// <summary>
            /// 単位変換で範囲外になり、変換できなかった値の設定
            /// </summary>
            public bool ConvertedToOutOfRangeValueFlg { get; set; }

            /// <summary>
            /// 変換前の値
            /// </summary>
            public string PastValue { get; set; }

            #region イベント発火メソッド

            /// <summary>
            /// PropertyChangedイベント
            /// </summary>
            /// <param name="info"></param>          
            private void FirePropertyChanged(string info)
            {
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs(info));
                }
            }

            /// <summary>
            /// InputTextValueChangedイベント
            /// </summary>
            /// <param name="info"></param>
            private void FireValuePropertyChanged(string info)
            {
                if (InputValueChanged != null)
                {
                    InputValueChanged(this, new PropertyChangedEventArgs(info));
                }
            }

            /// <summary>
            /// InputOutOfValueイベント
            /// </summary>
            /// <param name="info"></param>
            private void FireInputOutOfValue(string info)
            {
                if (InputOutOfValue != null)
                {
                    InputOutOfValue(this, new PropertyChangedEventArgs(info));
                }
            }

            /// <summary>
            /// InputForbiddenValue
            /// </summary>
            /// <param name="info"></param>
            private void FireInputForbiddenValue(string info)
            {
                if (InputForbiddenValue != null)
                {
                    InputForbiddenValue(this, new PropertyChangedEventArgs(info));
                }
            }

            #endregion   

            #region IEditableObjectイベント
            /// <summary>
            /// Takes the snapshot from the field as it stands, replacing any earlier snapshot.
            /// </summary>
            void IEditableObject.BeginEdit()
            {
                // 編集前のデータを上書き
                this.tmpValue = this.value;
                this.IsEditMode = true;  //データを編集状態にする。
            }

            /// <summary>
            /// Restores the field directly without firing PropertyChanged. tmpValue is then
            /// cleared, so a second CancelEdit without a new BeginEdit keeps the current value.
            /// </summary>
            void IEditableObject.CancelEdit()
            {
                // 編集前のデータを戻す
                if (this.tmpValue != null)
                {
                    this.value = this.tmpValue;
                    this.tmpValue = null;
                }
                this.IsEditMode = false; //データを戻す。
            }

            /// <summary>
            /// Re-checks the value on commit. A failed check fires the rejection events again and
            /// restores the snapshot; candidate rows keep their text; numeric rows are reformatted
            /// to the current precision.
            /// </summary>
            void IEditableObject.EndEdit() 
            {
                if(!this.checkInputValue(this.value))
                {
                    this.value = this.tmpValue; //不正入力の場合編集前に戻す。
                    this.tmpValue = null;
                }
                else if (!this.Candidate.Equals(""))
                {
                    //value は変更しないが、BeginEditで降ろしていた値を解放します。
                    this.tmpValue = null;
                }
                else
                {
                    this.value = this.formatString(this.value);
                }
                // Clearing here covers the formatting branch as well, so no stale snapshot
                // survives into the next edit.
                this.tmpValue = null;
                this.IsEditMode = false;
            }

            #endregion

            #region 入力チェック
            /// <summary>
            /// How to set input value
            /// </summary>
            /// <param name="str">value wants to set</param>   
            /// <returns>formatted string</returns>
            public string formatString(string str)
            {
                // 入力制限がかかってない時には、とおす
                if (!this.IsInputDataCheck)
                {
                    // Unchecked rows skip the backspace strip and the sign trimming too.
                    return str;
                }

                // Text that does not parse as a number comes back as an empty string.
                string targetString = string.Empty;
                double val;
                char[] chars = { '+', '-', ' ' };

                // A leading backspace character is dropped before parsing.
                if (str.StartsWith("\b"))
                {
                    str = str.Substring(1);
                }

                // TrimEnd removes every trailing plus, minus and space, so "12+-" becomes "12"; a
                // sign at the start is kept.
                if (str.EndsWith("+") | str.EndsWith("-"))
                {
                    //変数名末尾に詰まった＋，－文字を取り除く
                    str = str.TrimEnd(chars);
                }

                //setStepしたときの精度で表示。setStep値が無ければ、整数で表示(struProがない場合0でも問題ない）
                if (double.TryParse(str, out val))
                {
                    // With a precision, the digit count comes from UnitUtility and the value is
                    // cut to that many decimals. Without one, Math.Round rounds half to even, so
                    // 2.5 gives "2" and 3.5 gives "4". This parse uses the current culture, while
                    // checkInputValue parses with the invariant culture.
                    if (!this.Precision.Equals(""))
                    {
                        int pointIndex = this.Precision.IndexOf('.');
                        int precisionLen = UnitUtility.GetPrecisionLength(double.Parse(this.Precision));

                        targetString = UnitUtility.GetTruncateString(val, precisionLen);
                    }
                    else
                    {
                        //精度不明時は整数に丸める
                        targetString = ((int)Math.Round(val, 0)).ToString();
                    }
                }

                return targetString;
            }

            /// <summary>
            /// 値入力チェック
            /// </summary>
            /// <param name="inputValue">入力値</param>
            /// <returns>true:正常アスキー文字列 false:入力値がアスキー文字範囲外</returns>
            private bool checkInputValue(string inputValue)
            {
                // 入力制限がかかってない時には、とおす
                if (!this.IsInputDataCheck)
                {
                    // Rows with checks off accept any text, and no rejection event fires.
                    return true;
                }

                // Check Ascii
                bool retValue = true;
                if (inputValue.StartsWith("\b"))
                {
                    inputValue = inputValue.Substring(1);
                }

                // The candidate list is matched exactly, ignoring case or spaces.
                // InputForbiddenValue fires once, only when no candidate matches.
                if (!this.Candidate.Equals(""))
                {
                    // 候補値に値が入っていたら、リストの入力値と一致してるか
                    // Prp:更新、追加画面でも、FireInputForbiddenValueを行いたい関係上入力禁止文字も使えるようにしてある。

                    List<String> candidates = null;
                    // Matching uses string.Equals, an ordinal comparison that respects case and
                    // spaces, so "On" does not match "on".
                    StringManipulations.ToStringValueList(this.Candidate, out candidates, '|');
                    retValue = false;
                    foreach (string s in candidates)
                    {
                        if (inputValue.Equals(s))
                        {
                            retValue = true;
                            break;
                        }
                    }
                    // Fires once, only after every candidate has been tried.
                    if (!retValue)
                    {
                        // 一致していなかったら、入力禁止文字にしている
                        this.FireInputForbiddenValue(inputValue);
                    }
                }
                else
                {
                    double val;
                    // NumberStyles.Float with the invariant culture accepts signs, a point as the
                    // decimal mark and exponents, but no group separators. So "1,000" is reported
                    // as forbidden while "1e3" parses to 1000.
                    if (double.TryParse(inputValue, NumberStyles.Float, CultureInfo.InvariantCulture.NumberFormat, out val))
                    {
                        // The bounds are inclusive and are parsed on every call. MinValue and
                        // MaxValue must hold numeric text, or double.Parse throws.
                        if (double.Parse(this.MinValue) > val || double.Parse(this.MaxValue) < val)
                        {
                            this.FireInputOutOfValue(inputValue);
                            retValue = false;
                        }
                    }
                    else
                    {
                        // Non-numeric text on a numeric row is reported as forbidden, not as out
                        // of range.
                        this.FireInputForbiddenValue(inputValue);
                        retValue = false;
                    }
                }

                return retValue;
            }

            /// <summary>
            /// 名称コメント文字(Shift-JIS基準で最大Byte数）
            /// </summary>
            /// <param name="inputValue"></param>
            /// <param name="length"></param>
            /// <returns></returns>
            private bool CheckInputLength(string inputValue, int length)
            {
                bool retValue = true;

                // In code page 932, ASCII characters take one byte and full-width characters two,
                // so 45 bytes fit 45 ASCII or 22 full-width characters.
                int value = Encoding.GetEncoding(932).GetBytes(inputValue).Length;


                if (value <= length)
                {
                    retValue = true;
                }
                else
                {
                    // Length failures use the same event as numeric range failures.
                    this.FireInputOutOfValue(inputValue);
                    retValue = false;
                }

                return retValue;
            }
            #endregion

            /// <summary>
            /// 単位変換
            /// </summary>
            /// <param name="SettingUnit">パラメータの設定単位</param>
            /// <param name="CommandUnit">処理の実行単位</param>
            /// <returns>true:成功 false:失敗</returns>
            public bool ConvertSettingAndCommandUnit(string settingUnit, string commandUnit, out string pastValue)
            {
                bool retValue = true;
                // The unit type looked up next comes from the raw UnitCandidate, which still
                // contains the P161 token, so the time-unit test does not depend on the setting
                // unit.
                pastValue = "";

                // 単位が時間P161の場合、変換を行う
                // "P161","P161/s","P161/ms", "P161/us"
                string convUnit = this.GetUnitType(this.UnitValue);

                // Assigning SettingUnit refreshes the unit caption through UpdateUnitView before
                // any rescaling.
                this.SettingUnit = settingUnit;
                this.CommandUnit = commandUnit;

                // Rows with other units only take the new unit strings; their values are not
                // touched.
                if (convUnit == P161_UNIT || convUnit == P161_PER_SEC ||
                    convUnit == P161_PER_M_SEC || convUnit == P161_PER_U_SEC)
                {
                    // コード生成時の実行単位に変更
                    this.ConvertCommandUnit(commandUnit);
                    // ConvertCommandUnit sets this flag when the value fell outside the rescaled
                    // range. It is reset after its PastValue is handed out, so
                    // CheckConvertedToOutOfRangeValue does not report the same failure again.
                    if (this.ConvertedToOutOfRangeValueFlg)
                    {
                        pastValue = this.PastValue;
                        this.ConvertedToOutOfRangeValueFlg = false;
                        retValue = false;
                    }
                }

                return retValue;
            }

            /// <summary>
            /// 単位のView更新
            /// </summary>
            private void UpdateUnitView()
            {
                // An unknown code yields an empty caption, which SetUnit then ignores.
                string unitName = this.GetUnitCaption(this.unitValue_);
                this.SetUnit(unitName);
            }

            /// <summary>
            /// 精度設定
            /// </summary>
            /// <param name="precision">精度</param>
            public void SetPrecision(string precision)
            {
                // Stores the new precision, then rescales the range, the precision text and the
                // value to it.
                this.precision = precision;
                this.ConvertCommandUnit(precision);
            }

            /// <summary>
            /// 指令単位の変更
            /// </summary>
            /// <param name="commandUnit">指令単位</param>
            private void ConvertCommandUnit(string commandUnit)
            {
                // Value, InitValue, OrgMinValue, OrgMaxValue and the factor must all be numeric
                // text, or double.Parse throws. The range is rebuilt from the original bounds
                // times the factor, while the current value is kept unscaled and only checked
                // against the new range. Example: bounds 0 and 1000 with factor 0.01 give a range
                // of 0 to 10. A value of 25 falls outside it, so it is replaced by InitValue times
                // 0.01 and PastValue keeps "25".
                string parameterNo = ParameterNo;
                string strVal = Value;
                double val = double.Parse(Value);
                double initVal = double.Parse(InitValue);
                double min = double.Parse(OrgMinValue);
                double max = double.Parse(OrgMaxValue);
                double unitDbl = double.Parse(commandUnit);
                double dispVal = val;
                double initDispVal = initVal * unitDbl;
                double dispMin = min * unitDbl;
                double dispMax = max * unitDbl;
                string setStr = "";
                // The same digit count drives the display of the value, the bounds and the
                // precision.
                int lenPrecision = UnitUtility.GetPrecisionLength(unitDbl);

                // 範囲チェック： 変換後の範囲外の値はデフォルト値を設定する。
                if (dispMin > dispVal || dispMax < dispVal)
                {
                    // Out-of-range values fall back to the scaled initial value.
                    setStr = UnitUtility.GetTruncateString(initDispVal, lenPrecision);
                    // 変換前の値を保持する
                    this.ConvertedToOutOfRangeValueFlg = true;
                    this.PastValue = strVal;
                }
                else
                {
                    // 範囲チェックを通過しても指定された精度で表示
                    setStr = UnitUtility.GetTruncateString(dispVal, lenPrecision);
                }

                // The bounds are written before Value, so the Value setter checks against the new
                // range.
                MinValue = UnitUtility.GetTruncateString(dispMin, lenPrecision);
                MaxValue = UnitUtility.GetTruncateString(dispMax, lenPrecision);
                Precision = UnitUtility.GetTruncateString(unitDbl, lenPrecision);
                Value = setStr;
            }

            /// <summary>
            /// 単位選択
            /// </summary>
            /// <param name="unitList">単位リスト</param>
            /// <param name="unitValueList">単位value</param>
            public void UpdateUnit(string settingUnit, int unitValue, List<string> unitList, List<int> unitValueList)
            {
                // パラメータ単位の取得
                int unitCodeValue = 0;
                // Picks this row's 4-bit code from the shared word. Position 2 shifts by 4, so a
                // word of 0x0321 yields (0x0321 >> 4) & 0x0F = 2.
                int shiftValue = 4 * (this.UnitAddressPos - 1);
                unitCodeValue = (unitValue >> shiftValue) & 0x0F;
                
                // A code missing from the list falls back to index 0, the first caption. The list
                // filled by CreateList must follow the same order as this row's captions, because
                // its index is used on them.
                int index = 0;
                if (unitValueList.Contains(unitCodeValue))
                {
                    index = unitValueList.IndexOf(unitCodeValue);
                }

                //  単位文字列配列を作成
                List<string> unitCaptionList = null;
                StringManipulations.ToStringValueList(this.ViewUnitCandidate, out unitCaptionList, '|');
                if (0 <= index && index < unitCaptionList.Count)
                {
                    // Applied with rescaling, so the precision, bounds and value follow the new
                    // unit.
                    this.SetUnit(unitCaptionList[index], true);
                }
            }

            /// <summary>
            /// 単位の値を取得
            /// </summary>
            /// <param name="unit">単位</param>
            /// <param name="index">インデックス</param>
            /// <returns></returns>
            public int? GetUnitValue(string unit, out int index)
            {
                // index is written on every path: -1 when the caption is missing, or its position
                // even when the code list is too short, in which case null is returned. Example:
                // with UnitCandidate "P161|P161/s", UnitCandidateValue "6|7" and setting unit
                // "mm", "mm/s" is at index 1 and returns 7.
                index = -1;

                //  単位ビットの値を配列にする
                //  例   候補 = "0|1|2"  Value = "6|7|A" の場合 
                //  変更単位が1の場合  unitValueCandidates = (6,7,A)
                //                     unitCaptions         = (0,1,2)
                List<int> unitValueCandidates = null;
                StringManipulations.ToIntValueList(this.UnitCandidateValue, out unitValueCandidates, '|');

                //  単位文字列配列を作成
                List<string> unitCaptions = null;
                StringManipulations.ToStringValueList(this.ViewUnitCandidate, out unitCaptions, '|');

                // indexを取得
                index = unitCaptions.IndexOf(unit);

                if (0 <= index && index < unitValueCandidates.Count)
                {
                    return unitValueCandidates[index];
                }

                return null;
            }

            /// <summary>
            /// 単位文字列を取得
            /// </summary>
            /// <param name="deviceValue">単位ビット</param>
            /// <returns>単位文字列</returns>
            private string GetUnitCaption(int deviceValue)
            {
                // Reverse of GetUnitValue: finds the first caption whose code equals deviceValue,
                // so duplicate codes map to the earlier caption. An unknown code gives an empty
                // string.
                int index = -1;
                
                //  単位ビットの値を配列にする
                //  例   候補 = "0|1|2"  Value = "6|7|A" の場合 
                //  変更単位が1の場合  unitValueCandidates = (6,7,A)
                //                     unitCaptions         = (0,1,2)
                List<int> unitValueCandidates = null;
                StringManipulations.ToIntValueList(this.UnitCandidateValue, out unitValueCandidates, '|');

                //  単位文字列配列を作成
                List<string> unitCaptions = null;
                StringManipulations.ToStringValueList(this.ViewUnitCandidate, out unitCaptions, '|');

                index = unitValueCandidates.IndexOf(deviceValue);

                if (0 <= index && index < unitValueCandidates.Count)
                {
                    return unitCaptions[index];
                }

                return string.Empty;
            }

            /// <summary>
            /// 単位文字列を取得
            /// </summary>
            /// <param name="deviceValue">単位ビット</param>
            /// <returns>単位文字列</returns>
            private string GetUnitType(int deviceValue)
            {
                // Like GetUnitCaption, but reads the raw UnitCandidate and returns forms such as
                // "P161/s" for the time-unit test.
                int index = -1;

                //  単位ビットの値を配列にする
                //  例   候補 = "0|1|2"  Value = "6|7|A" の場合 
                //  変更単位が1の場合  unitValueCandidates = (6,7,A)
                //                     unitCaptions         = (0,1,2)
                List<int> unitValueCandidates = null;
                StringManipulations.ToIntValueList(this.UnitCandidateValue, out unitValueCandidates, '|');

                //  単位文字列配列を作成
                List<string> unitCaptions = null;
                StringManipulations.ToStringValueList(this.UnitCandidate, out unitCaptions, '|');

                index = unitValueCandidates.IndexOf(deviceValue);

                if (0 <= index && index < unitValueCandidates.Count)
                {
                    return unitCaptions[index];
                }

                return string.Empty;
            }

            /// <summary>
            /// Rawデータ取得
            /// </summary>
            /// <returns></returns>
            public int GetRawValue()
            {
                // Candidate rows have no numeric raw value and always give 0.
                int retValue = 0;

                double doubleVal = 0;
                double doubleUnit = 0;

                if (this.Candidate.Equals(""))
                {
                    // A non-numeric value on a numeric row throws, which stops GetValuesAndUnits
                    // for the whole set.
                    if (!double.TryParse(this.Value, out doubleVal))
                    {
                        // 数値変換できない場合、終了（例外で対応）
                        throw new Exception();
                    }

                    // A precision that does not parse leaves the raw value at 0. Example: Value
                    // "1.5" with Precision "0.5" gives 3.
                    if (double.TryParse(this.Precision, out doubleUnit))
                    {
                        // 値を計算
                        retValue = this.CalcValue(doubleVal, doubleUnit);
                    }
                }

                return retValue;
            }


            /// <summary>
            /// 値を計算
            /// </summary>
            /// <param name="tmpDoubleVal">double型の値</param>
            /// <param name="commandUnit">指令単位</param>
            /// <returns>int型の値</returns>
            private int CalcValue(double tmpDoubleVal, double commandUnit)
            {
                // Example: 1.235 with a factor of 0.01 is shifted to 123.5 and rounds to 124. The
                // loop scales a factor below 1 by tens until it is at least 1, and the value is
                // divided by what the factor became (1 for 0.01, 5 for 0.5), so 1.5 with a factor
                // of 0.5 gives 3.
                int retValue = 0;

                // src keeps the truncated value before rounding. comp becomes 0.1 raised to diggit
                // + 1, a tolerance just below the halfway point.
                int src = 0;
                double valueDiggit = tmpDoubleVal;
                int diggit = 0;
                double comp = 0.1;

                //分解能が1以下なら、分解能を1以上にして、それを小数点以下何桁文ずらすか
                if (commandUnit < 1)
                {
                    int count = 0;
                    // Multiplying by ten until the factor reaches 1 counts the decimal places to
                    // shift; 0.01 takes two steps, so diggit becomes 2.
                    while (commandUnit < 1)
                    {
                        commandUnit = commandUnit * 10;
                        count++;
                    }
                    diggit = count;
                    // A factor that is not a power of ten ends above 1 (0.5 becomes 5); the value
                    // is divided by it.
                    valueDiggit = valueDiggit / commandUnit;
                }
                else
                {
                    // Factors of 1 or more apply plain rounding to the value as given.
                    diggit = 0;
                }

                //【小数点数点】分解能は1以下の場合、所定の桁数文値をずらす
                for (int i = 0; i < diggit; i++)
                {
                    valueDiggit = valueDiggit * 10;
                    comp = comp * 0.1;
                }

                //四捨五入する前に0.5または-0.5を足す処理
                src = (int)valueDiggit;

                // Adding 0.5 before truncating rounds half away from zero, so 2.5 gives 3 and -2.5
                // gives -3.
                if (valueDiggit > 0)
                {
                    valueDiggit = valueDiggit + 0.5;
                }
                else
                {
                    valueDiggit = valueDiggit - 0.5;
                }

                //【四捨五入】
                retValue = (int)valueDiggit;

                // With no decimal shift, the rounded value is final.
                if (0 == diggit)
                {
                    return retValue;
                }

                //(値が正の場合)分解能は1以下、かつ下位桁が0より大きい場合、四捨五入して返却する
                //           (値が負の場合)分解能は1以下、かつ下位桁が0より小さい場合、四捨五入して返却する
                if ((retValue - src) > 0)
                {
                    // Positive values that moved to the next integer were rounded up and are done.
                    // For negative values retValue never exceeds src, so this branch is skipped.
                    return retValue;
                }

                //■srcとリターンの差がcompより大きいなら、繰り上げ
                if ((int)(valueDiggit - retValue + comp) > 0)
                {
                    // A positive value whose fraction lies within comp below one half still rounds
                    // up. With diggit 2, 123.4995 becomes 123.9995; 0.9995 plus 0.001 truncates to
                    // 1, giving 124. Negative values always fall through to the plain result.
                    return retValue + 1;
                }

                //    上記以外（少数値下位桁が0）
                return retValue;
            }
        }
        /// <summary>
        /// 全体データグリッドアイテムを登録
        /// </summary>
        /// <param name="item"></param>
        public void AddDataGridItem(DataGridItem item)
        {
            // Items are appended in call order, which later decides each row's unit word.
            this.DataGridItemList.Add(item);
        }

        public void ClearDataGridItemList()
        {
            // After clearing, CheckUnits throws until a row is added again.
            this.DataGridItemList.Clear();
        }

        /// <summary>
        /// Compares the given units with those of the first row only; an empty list throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public bool CheckUnits(string settingUnit, string commandUnit)
        {
            return UnitUtility.CompareUnits(settingUnit, commandUnit,
                                            this.DataGridItemList[0].SettingUnit, this.DataGridItemList[0].CommandUnit);
        }

        /// <summary>
        /// Every row is converted, even after a failure. Each failing row adds "ParameterNo=old
        /// value" to errorDatas and makes the result false.
        /// </summary>
        public bool ConvertSettingAndCommandUnit(string settingUnit, string commandUnit, out List<string> errorDatas)
        {
            bool retValue = true;
            errorDatas = new List<string>();

            foreach (DataGridItem item in DataGridItemList)
            {
                string pastValue = "";
                if (!item.ConvertSettingAndCommandUnit(settingUnit, commandUnit, out pastValue))
                {
                    errorDatas.Add(item.ParameterNo + "=" + pastValue);
                    retValue = false;
                }
            }
            return retValue;
        }

        /// <summary>
        /// Each list is parsed only while it is empty, so later calls with different strings leave
        /// the first lists in place. The out argument replaces the list object.
        /// </summary>
        public void CreateList(string unitCandidate, string unitCandidateValue, string precisionCandidate)
        {
            if (this.unitList_.Count == 0)
            {
                StringManipulations.ToStringValueList(unitCandidate, out this.unitList_, '|');
            }

            if (this.unitValueList_.Count == 0)
            {
                StringManipulations.ToIntValueList(unitCandidateValue, out this.unitValueList_, '|');
            }

            if (this.precisionList_.Count == 0)
            {
                StringManipulations.ToStringValueList(precisionCandidate, out this.precisionList_, '|');
            }
        }

        /// <summary>
        /// values holds one raw number per row, and units holds one word per four rows: rows 0–3
        /// read units[0] and rows 4–7 read units[1]. The unit is applied first because it can
        /// change Precision, which the raw value is then multiplied by; raw 150 with precision
        /// "0.01" gives 1.5.
        /// </summary>
        public void SetValuesAndUnits(List<int> values, List<int> units, string settingUnit)
        {
            double precision = 0;

            for (int i = 0; i < this.DataGridItemList.Count; i++)
            {
                DataGridItem item = this.DataGridItemList[i];
                int index = i / 4;

                // 単位
                item.UpdateUnit(settingUnit, units[index], this.unitList_, this.unitValueList_);

                // 値
                if (string.IsNullOrEmpty(item.Candidate))
                {
                    double value = 0;
                    // A precision that does not parse leaves the value at 0.
                    if (double.TryParse(item.Precision, out precision))
                    {
                        value = values[i] * precision;
                    }

                    // The text comparison keeps an unchanged value out of the setter and its
                    // events. value.ToString uses the current culture.
                    if (item.Value != value.ToString())
                    {
                        item.Value = value.ToString();
                    }
                }
            }
        }


        /// <summary>
        /// Inverse of SetValuesAndUnits: one raw integer per row, with unit codes packed four rows
        /// to a word.
        /// </summary>
        public void GetValuesAndUnits(out List<int> values, out List<int> units)
        {
            GetRawValues(out values);
            GetUnitValues(out units);
        }

        #region private methods

        private void GetRawValues(out List<int> rawValueList)
        {
            rawValueList = new List<int>();
            for (int index = 0; index < this.DataGridItemList.Count; index++)
            {
                // Throws on the first row whose value is not numeric, so no partial list comes
                // back.
                rawValueList.Add(this.DataGridItemList[index].GetRawValue());
            }
        }

        private void GetUnitValues(out List<int> unitValueList)
        {
            unitValueList = new List<int>();
            // Starts true, so an empty grid still yields one word of 0.
            bool isSet = true;  // 前セルの値を保持
            int unit = 0;
            int pos = 0;

            for (int index = 0; index < this.DataGridItemList.Count; index++)
            {
                int shift = this.DataGridItemList[index].UnitValue;
                pos = 4 * (this.DataGridItemList[index].UnitAddressPos - 1);
                // Example: positions 1 to 4 with codes 6, 7, 1 and 2 give 6 + (7 << 4) + (1 << 8)
                // + (2 << 12) = 0x2176.
                unit = unit + (shift << pos);


                // Position 4 closes the word; positions outside 1–4 leave isSet as it was.
                switch (this.DataGridItemList[index].UnitAddressPos)
                {
                    case 1:
                    case 2:
                    case 3:
                        isSet = true;   // 前セルの値を保持
                        break;
                    case 4:
                        unitValueList.Add(unit);
                        unit = 0;
                        isSet = false;  // 前セルの値を保持しない
                        break;
                }
            }

            // A trailing group that does not end at position 4 is still emitted.
            if (isSet)
            {
                unitValueList.Add(unit);
            }
        }

        #endregion

        /// <summary>
        /// 単位変換で範囲外になり、変換できなかった値のチェック
        /// </summary>
        /// <returns>true:範囲外の値なし false:範囲外の値あり</returns>
        public bool CheckConvertedToOutOfRangeValue(ref List<string> errorDatas)
        {
            // errorDatas must already exist; it is appended to, not cleared. Every row's flag and
            // PastValue are reset, so a second call reports nothing.
            bool retValue = true;

            // 保持したグリッドアイテムから取得
            foreach (DataGridItem item in this.DataGridItemList)
            {
                if (item.ConvertedToOutOfRangeValueFlg)
                {
                    retValue = false;
                    // パラメータNo="元画面の値"形式で値を保持
                    errorDatas.Add(item.ParameterNo + "=" + item.PastValue);
                }
                item.ConvertedToOutOfRangeValueFlg = false;
                item.PastValue = "";
            }

            return retValue;
        }
    }
}
