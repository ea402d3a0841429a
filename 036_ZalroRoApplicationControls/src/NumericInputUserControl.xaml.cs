/*
 * A WPF input box that holds one integer and shows it in decimal, hexadecimal or binary according
 * to CardinalNumber. Each text change and each loss of focus is checked against the current base
 * by decimalCheck, hexCheck or binaryCheck. A value that parses is stored through CurrentValue,
 * whose setter writes it back into inputTextBox in canonical form. When a check fails and
 * InputValueError has a subscriber, the box is restored from Text, which holds the last accepted
 * string. DataChanged is a bubbling routed event raised on every text change.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace ZalroRo.Application.Controls
{
    /// <summary>
    /// NumericInputUserControl.xaml の相互作用ロジック
    /// </summary>
    public partial class NumericInputUserControl : UserControl
    {

        //カスタムルーテッドイベントの定義
        public static readonly RoutedEvent TextBoxChangedEvent =
            EventManager.RegisterRoutedEvent("DataChanged", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(NumericInputUserControl));

        // 進数のEnum
        public enum CardinalNumbers
        {
            /// <summary>
            /// Values are compared with Equals in the handlers, so each of the three members has
            /// its own branch and its own check method.
            /// </summary>
            BinaryDigit,          // 2進数
            DecimalDigit,       	// 10進数
            HexaDecimal,        	// 16進数
        }

        // カスタムイベントリスナーの宣言
        public event RoutedEventHandler DataChanged
        {
            add
            {
                // Handlers are kept by the routed-event system on this element rather than in a
                // delegate field, so ancestors can also catch the bubbling event with AddHandler.
                AddHandler(TextBoxChangedEvent, value);
            }
            remove
            {
                RemoveHandler(TextBoxChangedEvent, value);
            }
        }

        //カスタムイベントの実行メソッド
        private void RaiseDataChangedEvent()
        {
            // The event starts at this control and bubbles up through its visual ancestors; it
            // carries no data, so listeners read CurrentValue or Text themselves.
            RoutedEventArgs args = new RoutedEventArgs(TextBoxChangedEvent);
            RaiseEvent(args);
        }

        /// <summary>
        /// Holds the last integer accepted by a check method, or 0 after empty input; starts at 0.
        /// </summary>
        private int currentValue;        

        // 数値
        public int CurrentValue
        {
            get { return currentValue; }
            set{
                // The field is stored before the display is rebuilt, because convertCurrentValue
                // reads it back to choose the text.
                currentValue = value;
                // Writing the box here raises TextChanged again, so the check methods run a second
                // time on the canonical text, for example "1.5" in decimal becomes "1".
                convertCurrentValue();                
            }
        }

        /// <summary>
        /// 進数
        /// </summary>
        public static readonly DependencyProperty CardinalNumberProperty =
           DependencyProperty.Register("CardinalNumber", typeof(CardinalNumbers), typeof(NumericInputUserControl),
                                       new FrameworkPropertyMetadata(CardinalNumbers.DecimalDigit,
                                                                     FrameworkPropertyMetadataOptions.AffectsRender,
                                                                     OnCardinalNumberChanged));
        /// <summary>
        /// 依存プロパティのプロパティラッパー
        /// </summary>
        public CardinalNumbers CardinalNumber
        {
            get { return (CardinalNumbers)GetValue(CardinalNumberProperty); }
            set { SetValue(CardinalNumberProperty, value); }
        }

        /// <summary>
        /// CardinalNumberの変更コールバック
        /// </summary>
        private static void OnCardinalNumberChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // 2進数
            if ((d as NumericInputUserControl).CardinalNumber.Equals(CardinalNumbers.BinaryDigit))
            {
                // 現在の数値を表示
                (d as NumericInputUserControl).inputTextBox.Text = Convert.ToString((d as NumericInputUserControl).CurrentValue, 2);                
            }
            // 10進数への切り替え
            else if (e.NewValue.Equals(CardinalNumbers.DecimalDigit))
            {
                // 現在の数値を表示
                (d as NumericInputUserControl).inputTextBox.Text = (d as NumericInputUserControl).CurrentValue.ToString();                
            }
            // 16進数への切り替え
            else if (e.NewValue.Equals(CardinalNumbers.HexaDecimal))
            {
                // 現在の数値を16進数に変換して表示
                (d as NumericInputUserControl).inputTextBox.Text = (d as NumericInputUserControl).convertDecimalToHexa((d as NumericInputUserControl).CurrentValue.ToString());                
            } 
        }

        /// <summary>
        /// 入力内容
        /// </summary>
        public static readonly DependencyProperty TextProperty =
            DependencyProperty.Register("Text", typeof(string), typeof(NumericInputUserControl),
                                        new FrameworkPropertyMetadata("0",
                                                                      FrameworkPropertyMetadataOptions.AffectsRender,
                                                                      OnTextChanged));
        /// <summary>
        /// 依存プロパティのプロパティラッパー
        /// </summary>
        public string Text
        {
            // Text is both the bound value and the rollback copy: the two text handlers write the
            // box back to it when a check fails and a handler is attached, and setting it pushes
            // the string into the box through OnTextChanged.
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        /// <summary>
        /// Textの変更コールバック
        /// </summary>
        private static void OnTextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as NumericInputUserControl).inputTextBox.Text = (e.NewValue as string) ?? "";
        }


        /// <summary>
        /// 読み取り専用かどうか
        /// </summary>
        public static readonly DependencyProperty IsReadOnlyProperty =
            DependencyProperty.Register("IsReadOnly", typeof(bool), typeof(NumericInputUserControl),
                                        new FrameworkPropertyMetadata(false,
                                                                      FrameworkPropertyMetadataOptions.AffectsRender,
                                                                      OnIsReadOnlyChanged));
        /// <summary>
        /// 依存プロパティのプロパティラッパー
        /// </summary>
        public bool IsReadOnly
        {
            get { return (bool)GetValue(IsReadOnlyProperty); }
            // Changes reach the inner TextBox only through OnIsReadOnlyChanged, so the flag is
            // applied whenever the property actually changes value.
            set { SetValue(IsReadOnlyProperty, value); }
        }

        /// <summary>
        /// IsReadOnlyの変更コールバック
        /// </summary>
        private static void OnIsReadOnlyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as NumericInputUserControl).inputTextBox.IsReadOnly = (d as NumericInputUserControl).IsReadOnly;
        }

        private bool set_horizontalAlignment_left = false;

        public bool Set_HorizontalAlignment_Left
        {
            set{
                // The field only records the last choice; the alignment itself is set on the inner
                // TextBox: true gives Left and false gives Right.
                set_horizontalAlignment_left = value;
                if (value)
                {
                    this.inputTextBox.HorizontalContentAlignment = HorizontalAlignment.Left;
                }
                else
                {
                    this.inputTextBox.HorizontalContentAlignment = HorizontalAlignment.Right;
                }
            }
            get { return set_horizontalAlignment_left; }
        }
        
        /// <summary>
        /// Raised with the control as sender on lost focus, but with the inner TextBox as sender on
        /// text change; the handler's EventArgs are passed through unchanged.
        /// </summary>
        public event EventHandler InputValueError;

        public NumericInputUserControl()
        {
            // Only the backing field is reset here; the box keeps the alignment from the XAML
            // until Set_HorizontalAlignment_Left is assigned.
            InitializeComponent();

            // 入力フィールド左寄せ設定の初期化
            set_horizontalAlignment_left = false;
        }

        /// <summary>
        /// テキストボックスからフォーカス
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void inputTextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            // Starts true, so input in a base with no matching branch counts as valid.
            bool check = true;

            // 10進数
            if (CardinalNumber.Equals(CardinalNumbers.DecimalDigit))
            {
                check = decimalCheck(inputTextBox.Text);
                
            }
            // 16進数
            else if (CardinalNumber.Equals(CardinalNumbers.HexaDecimal))
            {
                check = hexCheck(inputTextBox.Text);
            }
            else if (CardinalNumber.Equals(CardinalNumbers.BinaryDigit))
            {
                check = binaryCheck(inputTextBox.Text);
            }

            // エラー処理呼び出し
            if (!check && InputValueError != null)
            {
                // Subscribers run before the rollback, so they still see the rejected text in the
                // box.
                InputValueError(this, e);

                // Restoring the box raises TextChanged again, and that pass validates the restored
                // text.
                inputTextBox.Text = Text;
            }

            // Without an InputValueError subscriber, rejected text is not rolled back and still
            // becomes the new Text.
            Text = inputTextBox.Text;
        }

        /// <summary>
        /// 10進数/16進数の切替え
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void cardinalChange_Click(object sender, RoutedEventArgs e)
        {
            // Always switches to hexadecimal; if the control is already in hex the property does
            // not change, so no callback runs and the box is left as it is.
            CardinalNumber = CardinalNumbers.HexaDecimal;

        }

        /// <summary>
        /// テキスト変更時
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void inputTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Runs on every keystroke and also whenever code rewrites the box, including the
            // rewrites made by CurrentValue and the rollback below.
            bool check = true;

            // 10進数
            if (CardinalNumber.Equals(CardinalNumbers.DecimalDigit))
            {
                check = decimalCheck(inputTextBox.Text);
            }
            // 16進数
            else if (CardinalNumber.Equals(CardinalNumbers.HexaDecimal))
            {
                check = hexCheck(inputTextBox.Text);
            }
            else if (CardinalNumber.Equals(CardinalNumbers.BinaryDigit))
            {
                check = binaryCheck(inputTextBox.Text);
            }
            // カスタムイベントの実行
            RaiseDataChangedEvent();

            // エラー処理呼び出し
            if (!check && InputValueError != null)
            {
                // DataChanged has already been raised at this point, so listeners are notified
                // even for text that is about to be reverted.
                InputValueError(sender, e);

                inputTextBox.Text = Text;
            }

            Text = inputTextBox.Text;
        }

        /// <summary>
        /// 独自コントロールの初期化処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Copies a Text value that was set before loading into the box; the resulting
            // TextChanged parses it in the current base.
            inputTextBox.Text = Text;             

        }

        /// <summary>
        /// 10進数範囲チェック
        /// </summary>
        private bool decimalCheck(string input)
        {
            bool check = true;

            // NumberStyles.Any with the invariant culture also accepts forms such as "1,000"
            // (1000), "1e3" (1000) and "-5" (-5).
            double number = 0;

            // 入力値空
            if (input.Equals(""))
            {

                // Empty input is treated as 0; the setter writes "0" into the box and SelectAll
                // selects it, so the next keystroke replaces it.
                CurrentValue = 0;

                inputTextBox.SelectAll();
            }
            // 数値範囲チェック
            else if (Double.TryParse(input, System.Globalization.NumberStyles.Any,
                                           System.Globalization.NumberFormatInfo.InvariantInfo, out number))
            {
                // The range test runs on the double before the cast, so "3000000000" is rejected
                // instead of wrapping around.
                if (number > int.MaxValue || number < int.MinValue)
                {
                    check = false;
                }
                else
                {
                    // The cast truncates toward zero: "2.9" stores 2 and "-2.9" stores -2, and the
                    // box is then rewritten as the integer.
                    CurrentValue = (int)number;
                }
            }
            else
            {
                check = false;
            }

            return check;
        }

        /// <summary>
        /// 16進数範囲チェック
        /// </summary>
        private bool hexCheck(string input)
        {
            bool check = true;
            // Empty means the hex text did not fit in an int, as reported by convertHexaToDecimal.
            string conversion = "";

            // 入力値空
            if (input.Equals(""))
            {

                CurrentValue = 0;

                inputTextBox.SelectAll();
            }
            // 16進数の文字のみ
            else if (System.Text.RegularExpressions.Regex.IsMatch(input, "^[0-9a-fA-F]+$"))
            {
                // Eight digits are read as a 32-bit two's complement value, so "FFFFFFFF" gives
                // -1; nine or more significant digits overflow and give "".
                conversion = convertHexaToDecimal(input);

                if (conversion != "")
                {
                    // The decimal string produced by convertHexaToDecimal is parsed back, so "ff"
                    // stores 255 and the box becomes "FF".
                    CurrentValue = int.Parse(conversion);
                }
                else
                {
                    check = false;
                }

            }
            else
            {
                check = false;
            }

            return check;
        }


        /// <summary>
        /// 2進数チェック
        /// </summary>
        private bool binaryCheck(string input)
        {
            bool check = true;

            // 入力値空
            if (input.Equals(""))
            {
                CurrentValue = 0;
                inputTextBox.SelectAll();
            }
            // 0と1のみ
            else if (System.Text.RegularExpressions.Regex.IsMatch(input, "^[0-1]+$"))
            {
                // The digits are read as a binary integer, so "0010" gives 2 and the box is
                // rewritten as "10".
                try
                {
                    // Thirty-two ones give -1 as a two's complement value; thirty-three or more
                    // significant digits throw OverflowException.
                    CurrentValue = Convert.ToInt32(input, 2);
                    check = true;
                }
                catch (System.OverflowException)
                {
                    check = false;
                }
            }
            else
            {
                check = false;
            }

            return check;
        }

        /// <summary>
        /// 16進数を10進数に変換
        /// 引数 input:16進数 戻り値:10進数
        /// </summary>
        private string convertHexaToDecimal(string input)
        {

            string result = "";

            try
            {
                // The "d" format writes the parsed int as plain decimal digits with a leading
                // minus sign for negative values.
                result = Convert.ToInt32(input, 16).ToString("d");
            }

            catch (System.OverflowException)
            {
                //変換結果がint.MaxValueとint.MinValueに指定された値の範囲外になる場合に発生
            }

            // Returns "" on overflow; hexCheck reads that as invalid input.
            return result;

        }

        /// <summary>
        /// 10進数を16進数に変換
        /// 引数 input:10進数 戻り値:16進数
        /// </summary>
        private string convertDecimalToHexa(string input)
        {
            int parse_result = 0;

            string result = "";

            // A string that is not an int gives "" instead of throwing.
            if (int.TryParse(input, out parse_result))
            {
                // Negative numbers come out as two's complement, so -1 gives "FFFFFFFF" and 255
                // gives "FF".
                result = Convert.ToString(parse_result, 16).ToUpper();
            }

            return result;

        }

        /// <summary>
        /// 数値を入力した進数に表示
        /// </summary>
        private void convertCurrentValue()
        {
            // The three ifs are independent, but each tests a different enum member, so one branch
            // writes the box for each of the three bases.
            if (CardinalNumber.Equals(CardinalNumbers.HexaDecimal))
            {
                // The hex path goes through the decimal string because convertDecimalToHexa
                // accepts text.
                string dec_string = CurrentValue.ToString();

                inputTextBox.Text = convertDecimalToHexa(dec_string);
            }

            if (CardinalNumber.Equals(CardinalNumbers.DecimalDigit))
            {
                inputTextBox.Text = currentValue.ToString();
            }

            if (CardinalNumber.Equals(CardinalNumbers.BinaryDigit))
            {
                // Binary output has no leading zeros, and negative values show all 32 bits.
                inputTextBox.Text = Convert.ToString(currentValue, 2);
            }
        }

    }
}
