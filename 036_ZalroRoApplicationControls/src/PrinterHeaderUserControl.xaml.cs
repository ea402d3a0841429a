/*
 * A print header control that stamps the time it was built, uses a new PrinterProperties as its
 * data context, and limits the memo text box by encoded byte length rather than by character
 * count. On each text change the handler encodes the text with a code page chosen from the current
 * culture. It compares the byte count with a limit that depends on IsLandscape. It then either
 * saves the text in the box's Tag as the last accepted value or restores that saved value. The IME
 * preview handlers set and clear a flag so that no check runs while a conversion is in progress,
 * and a second flag skips the text change that the restore itself raises.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace ZalroRo.Application.Controls
{
    /// <summary>
    /// PrinterHeaderUserControl.xaml の相互作用ロジック
    /// </summary>
    public partial class PrinterHeaderUserControl : UserControl
    {
        /// <summary>
        /// Registered with a default of false, so a header that never sets it uses the portrait
        /// limit of 80 bytes.
        /// </summary>
        public static readonly DependencyProperty IsLandscapeProperty =
        DependencyProperty.Register(
                "IsLandscape",
                typeof(bool),
                typeof(PrinterHeaderUserControl),
                new PropertyMetadata(false)
        );

        /// <summary>
        /// 印刷するのが横向きなら true, 縦向きなら false.
        /// デフォは縦向き.
        /// </summary>
        public bool IsLandscape
        {
            get { return (bool)GetValue(IsLandscapeProperty); }
            set{ SetValue(IsLandscapeProperty, value); }
        }


        /// <summary>
        /// Maps culture names to Windows code pages, which are used only to count bytes; a culture
        /// that is not listed falls back to 1252 in the handler.
        /// </summary>
        private static Dictionary<string, int> CultureEncodeDictionary = new Dictionary<string, int>()
        {
            { "ja-JP", 932 },
            { "zh-CN", 936 },{ "zh-Hans", 936 },{ "zh-SG", 936 },
            { "ko-KR", 949 },
            { "zh-HK", 950 },{ "zh-MO", 950 },{ "zh-TW", 950 },{ "zh-Hant", 950 },
            { "en-US", 1252 }

        };

        /// <summary>
        /// Byte limits, not character limits: 125 bytes when printing in landscape and 80 in
        /// portrait.
        /// </summary>
        private const int HORIZON_MEMO_MAX_SIZE = 125;
        private const int VERTICAL_MEMO_MAX_SIZE = 80;
        /// <summary>
        /// Set when a composition starts, and cleared by committed text input or by a composition
        /// update with empty text.
        /// </summary>
        private bool isImeInput = false;
        /// <summary>
        /// Set just before the handler writes the saved text back, so the text change raised by
        /// that write returns at once and clears the flag again.
        /// </summary>
        private bool isTextChanged = false;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public PrinterHeaderUserControl()
        {
            InitializeComponent();
            // The time is captured once, in the constructor, so the header shows when it was
            // created, not when the page is sent to the printer.
            this.printDateTextBlock.Text = " " + DateTime.Now.ToString();
            PrinterProperties title = new PrinterProperties();
            // Each header gets its own PrinterProperties, so memo values are not shared between
            // header instances.
            this.DataContext = title;
        }

        /// <summary>
        /// ビットサイズ制御付きTextBoxのテキストが変更された時に呼ばれる
        /// </summary>
        /// <param name="sender">ビットサイズ制御付きTextBox</param>
        /// <param name="e">イベント発生時のイベント引数</param>
        private void MemoTextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            // IMEでの入力時は処理しない
            if (isImeInput)
            {
                // While converting, the box holds unconverted composition text, so measuring it
                // could roll back input that is not yet final.
                return;
            }
            // 文字数削除により、テキストのみを書き換えた場合は処理しない
            if (isTextChanged)
            {
                isTextChanged = false;
                return;
            }
            TextBox SizeCheckbleTextBox = sender as TextBox;
            if (SizeCheckbleTextBox != null)
            {
                // Example: under ja-JP the code page is 932, where a double-byte character counts
                // as 2 bytes, so 40 such characters fill the portrait limit of 80; under en-US,
                // code page 1252, each Latin letter counts as 1.
                string cultureName = System.Globalization.CultureInfo.CurrentCulture.Name;
                int codePage = 1252;
                if (CultureEncodeDictionary.ContainsKey(cultureName))
                {
                    codePage = CultureEncodeDictionary[cultureName];
                }
                int strSize =
                    System.Text.Encoding.GetEncoding(codePage).GetBytes(
                    SizeCheckbleTextBox.Text).Length;
                int memoMaxSize = VERTICAL_MEMO_MAX_SIZE;
                if (this.IsLandscape)
                {
                    memoMaxSize = HORIZON_MEMO_MAX_SIZE;
                }
                // The limit is inclusive, so text of exactly 80 bytes still passes in portrait.
                if (strSize <= memoMaxSize)
                {
                    // 現在の文字列を一時退避
                    SizeCheckbleTextBox.Tag = SizeCheckbleTextBox.Text;
                }
                else
                {
                    // バイト数が制限を超えた場合
                    isTextChanged = true;
                    // Rolls back to the last text that fit, then puts the caret at its end with
                    // nothing selected.
                    SizeCheckbleTextBox.Text = SizeCheckbleTextBox.Tag as string;
                    SizeCheckbleTextBox.Select(SizeCheckbleTextBox.Text.Length, 0);
                }
            }
        }

        /// <summary>
        /// MemoTextBoxのキーが押された場合にIME変換の入力が終了する
        /// </summary>
        /// <param name="sender">イベント発生元</param>
        /// <param name="e">イベント発生時のイベント引数</param>
        private void TextBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Any committed text input ends the composition state, so the next text change is
            // measured.
            isImeInput = false;
        }

        /// <summary>
        /// MemoTextBoxでIME変換の入力が開始される時に呼ばれる
        /// </summary>
        /// <param name="sender">イベント発生元</param>
        /// <param name="e">イベント発生時のイベント引数</param>
        private void TextBox_PreviewTextInputStart(object sender, TextCompositionEventArgs e)
        {
            isImeInput = true;
        }

        /// <summary>
        /// MemoTextBoxのIME変換入力処理中に呼ばれる
        /// </summary>
        /// <param name="sender">イベント発生元</param>
        /// <param name="e">イベント発生時のイベント引数</param>
        private void TextBox_PreviewTextInputUpdate(object sender, TextCompositionEventArgs e)
        {
            // 文字が入力されてない場合、IME変換入力が終了
            if (e.TextComposition.CompositionText.Length == 0)
            {
                // An update whose composition text is empty means nothing is left to convert, so
                // byte checks resume.
                isImeInput = false;
            }
        }
    }

}
