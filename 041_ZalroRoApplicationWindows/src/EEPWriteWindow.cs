/*
 * Asks for a whole number, prefilled with a current value, and on OK validates it and stores it in
 * write_no before closing. Text that parses as a decimal within int range is rounded to an
 * integer. Anything else shows a native task-modal error box and puts input_pre_value back in the
 * box. Callers read IsOKButtonSelect and write_no after the window closes.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Runtime.InteropServices;
using ZalroRo.Application.Xml;

namespace ZalroRo.Application.Windows
{
    /// <summary>
    /// EEPWriteWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class EEPWriteWindow : Window
    {
        [DllImport("User32.dll", EntryPoint = "MessageBoxW", CharSet = CharSet.Unicode)]
        static extern int MessageBoxW(
          IntPtr hWnd, // ウィンドウのハンドル
          string lpText, // メッセージ
          string lpCaption, // ダイアログ ボックスのタイトル
          uint uType // ボックスのスタイル
        );

        /// <summary>
        /// These Win32 MessageBox flags are combined to give an OK button, an error icon and
        /// task-modal behaviour with no owner window.
        /// </summary>
        const uint MB_OK = 0x00;
        const uint MB_ICONERROR = 0x00000010;
        const uint MB_TASKMODAL = 0x00002000;

        private readonly string DIALOG_TITLE = LanguageXmlSettings.getValue("commonDialogTitle");
        private readonly string OUTOFVALUE_MSG = LanguageXmlSettings.getValue("commonOverIntegerScopeMessage");
        private readonly string FORBIDDEN_STR_MSG = LanguageXmlSettings.getValue("commonNotIntegerMessage");

        private int textValue;
        public int write_no;
        public bool IsOKButtonSelect;
        private string captionStr = "";

        public EEPWriteWindow()
        {
            InitializeComponent();
        }
        /// <summary>
        /// The fields are set before InitializeComponent so they are ready when OnInitialized
        /// copies them into the controls.
        /// </summary>
        public EEPWriteWindow(string labelName, int nowValue)
        {
            captionStr = labelName;
            this.textValue = nowValue;
            InitializeComponent();
        }

        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
            OKButton.Click += OKButton_Click;
            CancelButton.Click += CancelButton_Click;

            explanatLabel.Text = captionStr;
            inputTextBox.Text = textValue.ToString();
            inputTextBox.SelectAll();
        }

        /// <summary>
        /// Holds the last accepted value. It starts at 0 and only InputCheck updates it, so until
        /// an entry succeeds, empty or rejected input is replaced with 0 rather than the initial
        /// value.
        /// </summary>
        private int input_pre_value;

        private void OKButton_Click(object sender, EventArgs e)
        {
            // This is set before validation, so it stays true even when the input is rejected and
            // the window remains open.
            this.IsOKButtonSelect = true;
            if (string.IsNullOrEmpty(inputTextBox.Text))
            {
                inputTextBox.Text = input_pre_value.ToString();
                return;
            }
            bool is_judged_decimal = false;
            bool is_integer_string = false;
            decimal and_convert_decimal;
            if (decimal.TryParse(this.inputTextBox.Text, out and_convert_decimal))
            {
                is_judged_decimal = true;
            }
            else
            {
                is_judged_decimal = false;
            }
            int judgeResult;
            if (int.TryParse(this.inputTextBox.Text, out judgeResult))
            {
                is_integer_string = true;
            }
            else
            {
                is_integer_string = false;
            }
            // Decimal parsing accepts fractional text such as "12.6", which int parsing rejects.
            // Math.Round's default banker's rounding turns that value into 13, while "2.5" would
            // become 2.
            if (is_judged_decimal == true)
            {
                // For example, "3000000000" parses as a decimal but exceeds int.MaxValue, so it is
                // rejected here.
                if (and_convert_decimal < int.MinValue || and_convert_decimal > int.MaxValue)
                {
                    MessageBoxW(IntPtr.Zero, OUTOFVALUE_MSG, DIALOG_TITLE, MB_OK | MB_ICONERROR | MB_TASKMODAL);
                    inputTextBox.Text = input_pre_value.ToString();
                    return;
                }
                if (is_integer_string == false)
                {
                    and_convert_decimal = Math.Round(and_convert_decimal, 0);
                    judgeResult = (int)and_convert_decimal;
                }
                inputTextBox.Text = judgeResult.ToString(); 
                InputCheck(judgeResult);
                return;
            }
            MessageBoxW(IntPtr.Zero, FORBIDDEN_STR_MSG, DIALOG_TITLE, MB_OK | MB_ICONERROR | MB_TASKMODAL);
            inputTextBox.Text = input_pre_value.ToString();
            return;
        }

        /// <summary>
        /// Records the accepted value for the caller and closes the window.
        /// </summary>
        private void InputCheck(int input_value)
        {
             this.write_no = input_value;
             input_pre_value = input_value;
             this.Close();
        }

        void CancelButton_Click(object sender, EventArgs e)
        {
            this.IsOKButtonSelect = false;
            this.Close();
        }


        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
        }
    }
}
