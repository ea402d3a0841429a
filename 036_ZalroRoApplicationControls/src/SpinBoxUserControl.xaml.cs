/*
 * Implements a numeric spin box: a text box with increase and decrease buttons and a unit label,
 * taking decimal or hexadecimal input. The control keeps two numbers: value_ is what the box shows
 * and fixValue_ is the last committed value. The text is black when the two match, red when they
 * differ, and gray when the box is disabled. Enter and both buttons parse the current text through
 * CheckAllowValue (the buttons also add the step) and raise TextBoxChange so subscribers can veto
 * before fixValue_ is updated; losing focus only updates the shown value. Bad or out-of-range
 * typed input shows a localized message box and restores the previous value, while button steps
 * that leave the range are clamped to the bound instead.
 */
using System;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;

using ZalroRo.Application.Xml;
using ZalroRo.Common.Utility;



namespace ZalroRo.Application.Controls {
    /// <summary>
    /// SpinBoxUserControl.xaml の相互作用ロジック
    /// </summary>
    public partial class SpinBoxUserControl : UserControl {

        #region data_member
        //----------------------------------------------------------
        // 定数
        //----------------------------------------------------------
        private static readonly SolidColorBrush COLOR_DISABLE = new SolidColorBrush(Color.FromRgb(0x6D, 0x6D, 0x6D));// グレー

        // メッセージボックスパラメータ
        private readonly string MESSAGE_TITLE = LanguageXmlSettings.getValue("commonDialogTitle");
        /// <summary>
        /// Each instance reads its message strings from LanguageXmlSettings once, when it is
        /// constructed; these readonly fields cannot pick up a later change for an existing
        /// control.
        /// </summary>
        private readonly string INPUT_NO_INTEGER_MESSAGE = LanguageXmlSettings.getValue("commonNotIntegerMessage");
        private readonly string INPUT_OUT_OF_RANGE_MESSAGE = LanguageXmlSettings.getValue("commonOverIntegerScopeMessage");

        //----------------------------------------------------------
        // ルーテッドイベント
        //----------------------------------------------------------
        public enum CardinalNumbers {
            /// <summary>
            /// The numeric value picks the parse and display path in CheckCardinalNumber,
            /// ConvertValue and ConvertValueToCardinalStr; any other value fails the format check
            /// and is reported as non-numeric input.
            /// </summary>
            DecimalDigit = 1,
            HexaDecimal = 2
        }
        public enum InputErrorTypes {
            /// <summary>
            /// CheckAllowValue reports one of these, and ShowInputErrorMessage maps it to a dialog;
            /// CorrectValue produces no dialog.
            /// </summary>
            CorrectValue = 0,
            OutOfRange = 1,
            NoInteger = 2
        }
        /// <summary>
        /// Registers a bubbling routed event under the name TextChanged; the TextChanged accessors
        /// below keep their handlers in the element's routed-event store rather than in a delegate
        /// field.
        /// </summary>
        public static readonly RoutedEvent SpinBoxChangedEvent =
            EventManager.RegisterRoutedEvent(
            "TextChanged", RoutingStrategy.Bubble,
            typeof(RoutedEventHandler), typeof(SpinBoxUserControl)
            );
        public event RoutedEventHandler TextChanged {
            add { AddHandler(SpinBoxChangedEvent, value); }
            remove { RemoveHandler(SpinBoxChangedEvent, value); }
        }
        /// <summary>
        /// Builds args whose old value is the committed value and whose new value is the candidate,
        /// then runs every TextBoxChange subscriber synchronously. It returns the Cancel flag left
        /// on the args after they have run, and callers commit only when that flag comes back
        /// false.
        /// </summary>
        private bool RaiseTextChange(object obj, double oldVal, double newVal) {
            SpinBoxChangeEventArgs args = new SpinBoxChangeEventArgs(oldVal, newVal,ChangeCases.None);
            if (TextBoxChange != null) {
                this.TextBoxChange(obj, args);
            }
            return args.Cancel;
        }
        /// <summary>
        /// This is a plain CLR event, not a routed one, so only handlers attached directly to this
        /// instance are called.
        /// </summary>
        public event SpinBoxChangeEventHandler TextBoxChange;
        
        //----------------------------------------------------------
        // XAMLバインディングされるメンバ変数
        //----------------------------------------------------------

        public static readonly DependencyProperty CardinalNumberProperty = DependencyProperty.
            Register("CardinalNumber", typeof(CardinalNumbers), typeof(SpinBoxUserControl), new PropertyMetadata(CardinalNumbers.DecimalDigit));

        /// <summary>
        /// The default is "0". Setting Text only writes the inner text box: value_ and fixValue_
        /// stay unchanged until the text is parsed on Enter, focus loss or a button click.
        /// </summary>
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register(
            "Text", typeof(string), typeof(SpinBoxUserControl),
            new FrameworkPropertyMetadata
                ("0", FrameworkPropertyMetadataOptions.AffectsRender, new PropertyChangedCallback(OnTextChanged)));

        private static readonly DependencyProperty IsReadOnlyProperty = DependencyProperty.Register(
            "IsReadOnly", typeof(bool), typeof(SpinBoxUserControl),
            new FrameworkPropertyMetadata
                (false, FrameworkPropertyMetadataOptions.AffectsRender, new PropertyChangedCallback(OnIsReadOnlyChanged)));

        public static readonly DependencyProperty UnitProperty = DependencyProperty.Register(
            "Unit", typeof(string), typeof(SpinBoxUserControl),
            new FrameworkPropertyMetadata
                (string.Empty, FrameworkPropertyMetadataOptions.AffectsRender, new PropertyChangedCallback(OnUnitPropertyChanged)));

        public static readonly DependencyProperty UnitWidthProperty = DependencyProperty.Register(
            "UnitWidth", typeof(double), typeof(SpinBoxUserControl),
            new FrameworkPropertyMetadata(35.0, new PropertyChangedCallback(OnUnitWidthPropertyChanged)));

        public static readonly DependencyProperty SpinButtonVisibilityProperty =DependencyProperty.Register(
            "SpinButtonVisibility", typeof(Visibility), typeof(SpinBoxUserControl),
            new FrameworkPropertyMetadata(Visibility.Visible, new PropertyChangedCallback(OnSpinButtonVisibilityPropertyChanged)));


        public CardinalNumbers CardinalNumber {
            get { return (CardinalNumbers)GetValue(CardinalNumberProperty); }
            set { SetValue(CardinalNumberProperty, value); }
        }
        public string Text {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }
        /// <summary>
        /// Writing Text again with the value it already holds does not re-enter this callback,
        /// because a dependency property only notifies on an actual change, so there is no loop.
        /// </summary>
        private static void OnTextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            ((SpinBoxUserControl)d).Text = e.NewValue.ToString();
            ((SpinBoxUserControl)d).SpinBoxTextBox.Text = e.NewValue.ToString();
        }

        public bool IsReadOnly {
            get { return (bool)GetValue(IsReadOnlyProperty); }
            set { SetValue(IsReadOnlyProperty, value); }
        }
        /// <summary>
        /// Reads IsReadOnly back from the control rather than from e.NewValue; both already hold
        /// the new value when the callback runs.
        /// </summary>
        private static void OnIsReadOnlyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            ((SpinBoxUserControl)d).SpinBoxTextBox.IsReadOnly = ((SpinBoxUserControl)d).IsReadOnly;
        }

        public string Unit {
            get { return (string)GetValue(UnitProperty); }
            set { SetValue(UnitProperty, value); }
        }
        private static void OnUnitPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            string newUnit = e.NewValue.ToString();
            ((SpinBoxUserControl)d).unitTextBlock.Text = newUnit;
        }

        public double UnitWidth {
            get { return (double)GetValue(UnitWidthProperty); }
            set { SetValue(UnitWidthProperty, value); }
        }
        private static void OnUnitWidthPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            ((SpinBoxUserControl)d).unitTextBlock.Width = (double)e.NewValue;
        }

        public Visibility SpinButtonVisibility {
            get { return (Visibility)GetValue(SpinButtonVisibilityProperty); }
            set { SetValue(SpinButtonVisibilityProperty, value); }
        }
        /// <summary>
        /// Both spin buttons always receive the same visibility, so they are hidden or shown as a
        /// pair.
        /// </summary>
        private static void OnSpinButtonVisibilityPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            SpinBoxUserControl target = d as SpinBoxUserControl;
            Visibility isVisible = (Visibility)e.NewValue;
            target.increaseButton.Visibility = isVisible;
            target.decreaseButton.Visibility = isVisible;
        }

        /// <summary>
        /// This is a CLR wrapper over the unit label, not a dependency property, so it cannot be
        /// used as a binding target.
        /// </summary>
        public Visibility UnitVisibility {
            get{return unitTextBlock.Visibility;}
            set{unitTextBlock.Visibility = value;}
        }

        /// <summary>
        /// Exposes Value as a scaled integer. With Digits 2 and Value 1.23, the factor is 100 and
        /// the result is 123. Convert.ToInt32 rounds to the nearest integer, ties to even, and
        /// throws OverflowException outside the int range.
        /// </summary>
        public int CarriedValue {
            get {
                double digit = System.Math.Pow(10.0, (double)Digits);
                return Convert.ToInt32(Value * digit);
            }
            // Setting this also commits the value: 123 with Digits 2 gives 1.23 for both Value and
            // fixValue_. UpdateFontColor runs again here because the call inside the Value setter
            // happened before fixValue_ matched.
            set {
                double digit = System.Math.Pow(10.0, (double)Digits);
                Value = value / digit;
                fixValue_ = Value;
                UpdateFontColor();
            }
        }
        public double Value {
            get { return value_; }
            // Sets only the shown value, with no range check and no commit, so the text turns red
            // unless it equals fixValue_.
            set { 
                value_ = value;
                SpinBoxTextBox.Text = ConvertValueToText(value_);
                UpdateFontColor();
            }
        }
        /// <summary>
        /// Digits is read at formatting time; changing it does not reformat the box until Value is
        /// next set or Loaded fires.
        /// </summary>
        public int Digits {
            get { return digits_; }
            set { digits_ = value; }
        }
        public double MaxValue {
            get { return maxValue_; }
            set { maxValue_ = value; }
        }
        /// <summary>
        /// Uses exact double equality between the committed and shown values.
        /// </summary>
        public bool IsFix {
            get { return fixValue_ == value_; }
        }
        public double MinValue {
            get { return minValue_; }
            set { minValue_ = value; }
        }
        public double InDecreaseRate {
            get { return inDecreaseRate_; }
            set { inDecreaseRate_ = value; }
        }
        public double InDecreaseValue {
            set { inDecreaseValue_ = value; }
        }
        /// <summary>
        /// The step applied per click. For example, a gain of 0.5 with a rate of 2 gives a step of
        /// 1.0.
        /// </summary>
        public double CurrentInDecreaseValue {
            get { return inDecreaseValue_ * inDecreaseRate_; }
        }
        /// <summary>
        /// Applied to the text box only in UserControl_Loaded; the default of 0 means no length
        /// limit on a WPF TextBox.
        /// </summary>
        public int TextBoxMaxLength {
            get { return textBoxMaxLength_; }
            set { textBoxMaxLength_ = value; }
        }
        public double TextBoxWidth {
            get { return textBoxWidth_; }
            set {
                textBoxWidth_ = value;
                SpinBoxTextBox.Width = value;
            }
        }

        public double LongPushIncreaseGain {
            get { return longPushIncreaseGain_; }
            set { longPushIncreaseGain_ = value; }
        }

        /// <summary>
        /// The colour is refreshed because UpdateFontColor gives gray priority whenever the box is
        /// disabled.
        /// </summary>
        public bool IsEnabledTextBox {
            get { return SpinBoxTextBox.IsEnabled; }
            set {
                SpinBoxTextBox.IsEnabled = value;
                UpdateFontColor();
            }
        }

        //----------------------------------------------------------
        // メンバ変数
        //----------------------------------------------------------
        private double value_;
        /// <summary>
        /// Last committed value. It is set by Enter, by an accepted button click or by
        /// CarriedValue, and IsFix compares it with value_.
        /// </summary>
        private double fixValue_;
        private int digits_;
        private double maxValue_;
        private double minValue_;
        /// <summary>
        /// Both step factors default to 1, so the step is 1.0 until parameters are set.
        /// </summary>
        private double inDecreaseRate_ = 1.0;
        private double inDecreaseValue_ = 1.0;
        private int textBoxMaxLength_;
        private double textBoxWidth_;
        private double longPushIncreaseGain_;
        #endregion

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public SpinBoxUserControl() {
            InitializeComponent();
        
        }

        /// <summary>
        /// ユーザーコントロールの初期化が終わったときのイベントハンドラメソッド
        /// </summary>
        /// <param name="e"></param>
        protected override void OnInitialized(EventArgs e) {
            base.OnInitialized(e);

        }

        /// <summary>
        /// WPFのレイアウトサイクルが完了した直後に発生するイベントフック. ※XMLから呼び出される
        /// ここでデータバンディングのためのパラメータを設定する
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e) {
            // Formats in fixed-point decimal, or in hexadecimal in hexadecimal mode, and overwrites any
            // Text assigned before loading. Loaded can fire again when the control is re-attached,
            // and it rewrites the box each time.
            SpinBoxTextBox.Text = CardinalNumber == CardinalNumbers.HexaDecimal ? ConvertValueToCardinalStr(value_) : value_.ToString("f" + Digits.ToString());
            unitTextBlock.Text = Unit;
            // A later change to TextBoxMaxLength reaches the text box only on the next Loaded.
            SpinBoxTextBox.MaxLength = textBoxMaxLength_;
        }

        /// <summary>
        /// SpinBoxのTextBoxからフォーカスが移動したときの入力チェック
        /// </summary>
        private void SpinBoxTextBox_LostFocus(object sender, RoutedEventArgs e) {
            // Parses with a zero step, so out-of-range text is an error rather than being clamped.
            // On success only the shown value changes: fixValue_ is untouched and no TextBoxChange
            // is raised, so the text stays red until Enter commits it.
            double converted = 0.0;
            double tempValue = this.Value;
            InputErrorTypes err = InputErrorTypes.CorrectValue;

            if (CheckAllowValue(this.SpinBoxTextBox.Text, 0.0, this.CardinalNumber, out converted, out err)) {
                this.Value = converted;
            } else {
                ShowInputErrorMessage(err);
                // Reformats the box from the value held before the edit, discarding the rejected
                // text.
                this.Value = tempValue;
            }
        }
        /// <summary>
        /// Valueの値を確認し、固定値とフォントの色(赤か黒、黒は灰色)を変える
        /// </summary>
        private void UpdateFontColor() {

            // Black means the committed value is showing and red means an uncommitted edit.
            if (IsFix) {
                this.SpinBoxTextBox.Foreground = Brushes.Black;
            }
            else{
                this.SpinBoxTextBox.Foreground = Brushes.Red;
            }
            // Checked last so that gray overrides both red and black.
            if (!IsEnabledTextBox) {
                this.SpinBoxTextBox.Foreground = COLOR_DISABLE;
            }
        }

        /// <summary>
        /// SpinBoxTextBoxでEnterキーが押された時の処理　実装部分
        /// </summary>
        private void SpinBoxTextBox_KeyDown(object sender, KeyEventArgs e) {
            if (e.Key == Key.Return) {
                // Marking the key handled stops Return from being processed further up the element
                // tree.
                e.Handled = true;

                double converted = 0.0;
                double tempValue = this.Value;
                InputErrorTypes err = InputErrorTypes.CorrectValue;

                if (CheckAllowValue(this.SpinBoxTextBox.Text, 0.0, this.CardinalNumber, out converted, out err)) {
                    // If a subscriber cancels, fixValue_ keeps its old value and the next line
                    // writes that value back. For example, with 5 committed and 7 typed, a cancel
                    // shows 5 in black again.
                    if (RaiseTextChange(this, fixValue_, converted) == false) {
                        fixValue_ = converted;
                    }
                    Value = fixValue_;
                } else {
                    ShowInputErrorMessage(err);
                    Value = tempValue;
                }
            }
        }

        /// <summary>
        /// 増ボタンが押された時の処理
        /// </summary>
        private void increaseButton_Click(object sender, RoutedEventArgs e) {
            double converted = 0.0;
            InputErrorTypes err = InputErrorTypes.CorrectValue;
            // The step is added to the parsed text, not to value_, so an uncommitted edit is what
            // gets stepped: text 4.5 with a step of 1 gives 5.5. Text that fails to parse makes
            // the click do nothing, with no message.
            if (CheckAllowValue(this.SpinBoxTextBox.Text, CurrentInDecreaseValue, this.CardinalNumber, out converted, out err)) {
                // A cancel leaves both the text and fixValue_ as they were.
                if (RaiseTextChange(this, fixValue_, converted) == false) {
                    fixValue_ = converted;
                    this.Value = converted;
                }
            }
        }

        /// <summary>
        /// 減ボタンが押された時の処理 ※xamlから呼び出される
        /// </summary>
        private void decreaseButton_Click(object sender, RoutedEventArgs e) {
            double converted = 0.0;

            InputErrorTypes err = InputErrorTypes.CorrectValue;
            // The same path as the increase button with the step negated; a result below the range
            // is clamped to MinValue.
            if (CheckAllowValue(this.SpinBoxTextBox.Text, -CurrentInDecreaseValue, this.CardinalNumber, out converted, out err)) {
                if (RaiseTextChange(this, fixValue_, converted) == false) {
                    fixValue_ = converted;
                    this.Value = converted;
                }
            }
        }

        /// <summary>
        /// スピンボックスのパラメータをセットする
        /// </summary>
        /// <param name="maxVal">スピンボックスの入力最大値</param>
        /// <param name="minVal">スピンボックスの入力最小値</param>
        /// <param name="digit">小数点以下の桁数</param>
        /// <param name="unit">単位</param>
        /// <param name="gain">値の上下幅</param>
        /// <param name="gainRate">値の上下幅の倍率</param>
        /// <param name="lpushGain">値が早く増減するゲイン設定値</param>
        public void SetSpinBoxParameters(double maxVal, double minVal,
            int digit, string unit, double gain, double gainRate, double lpushGain) {
            // Only stores the values. Unit updates the label through its property callback; the
            // range, digits and step take effect at the next parse or format, and the current text
            // is not reformatted.
            this.MaxValue = maxVal;
            this.MinValue = minVal;
            this.Digits = digit;
            this.Unit = unit;
            this.InDecreaseValue = gain;
            this.InDecreaseRate = gainRate;
            this.LongPushIncreaseGain = lpushGain;
        }

        //----------------------------------------------------------
        //　メソッド
        //----------------------------------------------------------
        /// <summary>
        /// 小数を指定桁数で切り捨てる(0方向)
        /// </summary>
        /// <param name="dValue">小数</param>
        /// <param name="iDigits">切り下げで作る小数点以下の桁数</param>
        /// <returns>切り下げ後の小数</returns>
        private static double ToRoundDown(double dValue, int iDigits) {
            // Truncates toward zero. For 1.239 with 2 digits, Floor(123.9) is 123, giving 1.23;
            // for -1.239, Ceiling(-123.9) is -123, giving -1.23.
            double dCoef = System.Math.Pow(10, iDigits);
            return dValue > 0 ? System.Math.Floor(dValue * dCoef) / dCoef :
                            System.Math.Ceiling(dValue * dCoef) / dCoef;
        }

        /// <summary>
        /// SpinBox内での値増減入力制御処理
        /// 数値の種別、増加減からの値
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        private bool CheckAllowValue(string input, double inDecVal, CardinalNumbers cardinal,out double cnvVal, out InputErrorTypes erroType) {
            bool isPassed = false;
            double spinBoxVal = 0.0;
            erroType = InputErrorTypes.CorrectValue;
            cnvVal = 0.0;

            // The format check runs first, so ConvertValue only sees text that already parsed; its
            // return value is not consulted.
            if (CheckCardinalNumber(input, cardinal)) {
                //入力値の変換
                ConvertValue(input, cardinal, out spinBoxVal);
                //増減値を含めた値を計算
                double checkVal = spinBoxVal + inDecVal;
                //調べた結果を返す
                if (IsInputEnable(checkVal)) {
                    cnvVal = checkVal;
                    isPassed = true;
                } else {
                    // A step that lands outside the range is clamped to the bound it passed: above
                    // the range gives MaxValue and below it gives MinValue. With min 0, max 100 and
                    // text 99.5, a step of +1 gives 100.
                    if (inDecVal != 0.0 && checkVal > maxValue_) {
                        cnvVal = maxValue_;
                        isPassed = true;
                    } else if (inDecVal != 0.0) {
                        cnvVal = minValue_;
                        isPassed = true;
                    } else {
                        // A zero step means typed entry, which is rejected instead of clamped.
                        // With min 0 and max 100, typing 150 gives OutOfRange.
                        erroType = InputErrorTypes.OutOfRange;
                        isPassed = false;
                    }

                }
            } else {
                // Any text that fails the format check for the current base is reported as
                // NoInteger, including decimal text that is not a number.
                erroType = InputErrorTypes.NoInteger;
                isPassed = false;
            }
            return isPassed;
        }

        /// <summary>
        /// 最大値と最小値の間の値かどうかを判定する
        /// </summary>
        /// <param name="val"></param>
        /// <returns></returns>
        private bool IsInputEnable(double val) {
            // Both bounds are inclusive: MinValue and MaxValue themselves pass.
            if (val < MinValue || MaxValue < val) {
                return false;
            } else {
                return true;
            }
        }

        /// <summary>
        /// dobule型の値を文字列型に変換する
        /// 小数点以下の桁数はDigitsに従う
        /// </summary>
        /// <param name="dx">double型の値</param>
        /// <returns>文字列</returns>
        private string CnvrtToStrFrmDbl(double dx) {
            // The fixed-point format rounds rather than truncates and uses the current culture's
            // separator. With Digits 2, 3.14159 becomes "3.14".
            return dx.ToString("f" + Digits.ToString());
        }

        /// <summary>
        /// 数値を文字列に変換する
        /// 基数は16進数か10進数か
        /// </summary>
        /// <param name="val"></param>
        /// <returns></returns>
        private string ConvertValueToCardinalStr(double val) {
            string stra = "";

            // Decimal output uses the default current-culture form; hexadecimal goes through that
            // decimal string and convertDecimalToHexa.
            if (CardinalNumber.Equals(CardinalNumbers.DecimalDigit)) {
                //10進数で表示
                stra = val.ToString();
            } else if (CardinalNumber.Equals(CardinalNumbers.HexaDecimal)) {
                //16進数で表示
                stra = convertDecimalToHexa(val.ToString());
            }
            return stra;
        }

        /// <summary>
        /// 値を文字列に変換
        /// </summary>
        /// <param name="val"></param>
        /// <returns></returns>
        private string ConvertValueToText(double val) {
            string stra = "";
            // When Digits is above zero, the fixed-point decimal format is used even in
            // hexadecimal mode. Digits 0 uses the base-specific form, and a negative Digits leaves
            // the text empty.
            if (Digits > 0) {
                // 小数点以下の桁数を指定する書式指定子
                stra = CnvrtToStrFrmDbl(val);
            } else if (Digits == 0) {
                stra = ConvertValueToCardinalStr(val);
            }
            return stra;
        }

        /// <summary>
        /// DecimalDigitか16進数かをチェック
        /// </summary>
        /// <param name="input"></param>
        /// <param name="cardinal"></param>
        /// <returns></returns>
        private bool CheckCardinalNumber(string input, CardinalNumbers cardinal) {
            bool isInputTypesOk = false;
            // 10進数の場合のチェック
            if (cardinal.Equals(CardinalNumbers.DecimalDigit)) {
                isInputTypesOk = DecimalCheck(input);
            // 16進数の場合のチェック
            } else if (cardinal.Equals(CardinalNumbers.HexaDecimal)) {
                isInputTypesOk = HexCheck(input);
            // 基数が規定格外の場合
            } else {
                isInputTypesOk = false;
            }
            return isInputTypesOk;
        }

        /// <summary>
        /// 入力文字列を基数に応じて数値に変換する
        /// </summary>
        /// <param name="input"></param>
        /// <param name="cardinal"></param>
        /// <param name="cnvVal"></param>
        /// <returns></returns>
        private bool ConvertValue(string input, CardinalNumbers cardinal, out double cnvVal) {
            bool isOkValue = true;
            cnvVal = 0.0;
            int intVal = 0;

            // 10進数の場合の変換
            if (cardinal.Equals(CardinalNumbers.DecimalDigit)) {
                cnvVal = StringManipulations.ToDoubleValue(input, 0.0);
                
                // 16進数の場合の変換
            } else if (cardinal.Equals(CardinalNumbers.HexaDecimal)) {
                // The hexadecimal branch parses the inner text box rather than the input argument;
                // every caller shown here passes that same text.
                if (convertHexaToDecimal(this.SpinBoxTextBox.Text, out intVal)) {
                    cnvVal = (double)intVal;
                } else {
                    isOkValue = false;
                }

                // 基数が規定格外の場合
            } else {
                isOkValue = false;
            }
            return isOkValue;
        }

        /// <summary>
        /// 文字列が10進数で入力されているかチェックする
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        private bool DecimalCheck(string input) {
            bool isGoodValue = false;
            double outVal = 0.0;
            // NumberStyles.Any with the invariant culture takes '.' as the decimal point in every
            // locale and accepts whitespace, a sign, thousands commas, an exponent and
            // parentheses, so "(5)" parses as -5.
            if (double.TryParse(input, System.Globalization.NumberStyles.Any, System.Globalization.NumberFormatInfo.InvariantInfo, out outVal)) {
                isGoodValue = true;
            } else {
                isGoodValue = false;
            }
            return isGoodValue;
        }

        /// <summary>
        /// 文字列が16進数で入力されているかチェックする
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        private bool HexCheck(string input) {
            bool isGoodValue = false;
            int outVal;
            // 入力変換処理
            if (System.Text.RegularExpressions.Regex.IsMatch(input, "^[0-9,a-f,A-F]+$")) {
                if (convertHexaToDecimal(input, out outVal)) {
                    isGoodValue = true;
                } else {
                    isGoodValue = false;
                }
            } else {
                isGoodValue = false;
            }
            return isGoodValue;
        }

        /// <summary>
        /// 16進数from文字列to10進数 変換メソッド
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        private bool convertHexaToDecimal(string input, out int decInt) {
            // 戻り値用変数
            bool isGoodValue;
            // ref渡しの変数初期化
            decInt = 0;
            // 変換処理
            try {
                // Base 16 takes at most eight digits: "FF" gives 255 and "FFFFFFFF" gives -1
                // (two's complement). Longer input throws OverflowException, which is caught and
                // returned as false.
                decInt = Convert.ToInt32(input, 16);
                isGoodValue = true;
            // 変換失敗処理
            } catch {
                isGoodValue = false;
            }
            // 戻り値返却
            return isGoodValue;
        }
        
        /// <summary>
        /// 10進数from文字列to16進数 変換メソッド
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        private string convertDecimalToHexa(string input) {
            string outStr = "";
            int tempInt;
            // Text that is not an integer, such as "2.5", fails TryParse and yields an empty
            // string. 255 becomes "FF" and -1 becomes "FFFFFFFF".
            if (int.TryParse(input, out tempInt)) {
                outStr = Convert.ToString(tempInt, 16).ToUpper();
            }
            return outStr;
        }

        /// <summary>
        /// 数値が間違っている時のメッセージ表示
        /// </summary>
        /// <param name="err">入力エラーの種別</param>
        private void ShowInputErrorMessage(InputErrorTypes err) {
            // The dialog is modal and blocks until OK is pressed; CorrectValue matches no case and
            // shows nothing.
            switch (err) {
                case InputErrorTypes.OutOfRange:
                    MessageBox.Show(INPUT_OUT_OF_RANGE_MESSAGE, this.MESSAGE_TITLE, MessageBoxButton.OK, MessageBoxImage.Error);
                    break;

                case InputErrorTypes.NoInteger:
                    MessageBox.Show(INPUT_NO_INTEGER_MESSAGE, this.MESSAGE_TITLE, MessageBoxButton.OK, MessageBoxImage.Error);
                    break;
            }
        }
    }
}
