/*
 * Shows a dialog that asks the user to type a numeric code and checks it against the code given to
 * the constructor. The OK handler accepts a number from 10 to 9999, rounds entries that are not
 * whole numbers, and passes the whole number to InputCheck. InputCheck sets isSuccess and closes
 * the window on a match, and also on a mismatch once the user presses OK on the error box. Cancel
 * closes without checking and clears IsOKButtonSelect, so the two public flags together show how
 * the dialog ended.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace ZalroRo.Application.Windows
{
    using ZalroRo.Application.Xml;
    public partial class DesignatedCodeWindow : Window
    {
        /// <summary>
        /// Calls the Win32 MessageBox directly with no owner window. MB_TASKMODAL makes the box
        /// block the thread's other top-level windows until it is dismissed.
        /// </summary>
        [DllImport("User32.dll", EntryPoint = "MessageBox")]
        extern static int MessageBox(IntPtr hWnd, String lpText, String lpCaption, uint uType);
        const uint MB_OK = 0x00000000;
        const uint MB_ICONERROR = 0x00000010;
        const uint MB_TASKMODAL = 0x00002000;

        private string title_name = "";
        readonly private string DIALOG_TITLE = LanguageXmlSettings.getValue("commonDialogTitle");
        readonly private string CODE_ERROR_MSG = LanguageXmlSettings.getValue("selfDiagnosisErrorCode");
        readonly private string OUTOFVALUE_MSG = LanguageXmlSettings.getValue("commonOverIntegerScopeMessage");
        readonly private string FORBIDDEN_STR_MSG = LanguageXmlSettings.getValue("commonNotIntegerMessage");

        private int desi_code;
        public bool isSuccess;
        public bool IsOKButtonSelect;

        /// <summary>
        /// This value is written back into the text box after rejected input. It starts at 0 and
        /// changes only at the end of InputCheck.
        /// </summary>
        private int input_pre_value;
        public DesignatedCodeWindow()
        {
            this.InitializeComponent();
        }
        public DesignatedCodeWindow(int para_code,string para_title)
        {
            this.desi_code = para_code;
            this.title_name = para_title;
            this.InitializeComponent();
        }

        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
            OKButton.Click += new RoutedEventHandler(OKButton_Click);
            CancelButton.Click += new RoutedEventHandler(CancelButton_Click);
            this.Title = title_name;
            // The text starts at "0", which is below the accepted range, so pressing OK without
            // typing shows the out-of-range message. SelectAll lets the first keystroke replace
            // the text.
            this.inputTextBox.Text = "0";
            this.inputTextBox.SelectAll();
        }

        private void OKButton_Click(object sender, EventArgs e)
        {
            IsOKButtonSelect = true;
            if (string.IsNullOrEmpty(this.inputTextBox.Text))
            {
                // Empty input is not treated as an error: the previous value is put back and the
                // dialog stays open with no message.
                inputTextBox.Text = input_pre_value.ToString();
                return;
            }
            bool istru = false;
            bool istrn = false;
            decimal num;
            // The decimal parse decides whether the text is numeric at all; the int parse below
            // only decides whether rounding is needed.
            if (decimal.TryParse(inputTextBox.Text, out num)) 
            {
                istru = true;
            }
            else
            {
                istru = false;
            }
            int rn;
            if (int.TryParse(inputTextBox.Text, out rn))
            {
                istrn = true;
            }
            else {
                istrn = false;
            }

            if (istru)
            {
                // The range is inclusive and is checked on the unrounded decimal, so 9.6 is
                // rejected even though it would round to 10.
                if (num < 10 || num > 9999)
                {
                    MessageBox(IntPtr.Zero, OUTOFVALUE_MSG, DIALOG_TITLE, MB_ICONERROR | MB_TASKMODAL);
                    isSuccess = false;
                    inputTextBox.Text = input_pre_value.ToString();
                }
                else
                {
                    if (!istrn) 
                    {
                        // Math.Round without a mode rounds halves to even, so 12.6 becomes 13,
                        // 12.5 becomes 12 and 13.5 becomes 14.
                        num = Math.Round(num, 0);
                        rn = (int)num;
                    }
                    inputTextBox.Text = rn.ToString();
                    this.InputCheck(rn);
                }
            }
            else 
            {
                MessageBox(IntPtr.Zero, FORBIDDEN_STR_MSG, DIALOG_TITLE, MB_ICONERROR | MB_TASKMODAL);
                isSuccess = false;
                inputTextBox.Text = input_pre_value.ToString();
            }
        }

        private void InputCheck(int input_value) {
            if (input_value == this.desi_code)
            {
                this.isSuccess = true;
                this.Close();
                
            }
            else
            {
                // This box offers only an OK button, so after a wrong code the user cannot retry
                // and the dialog closes with isSuccess false.
                MessageBoxResult m1 = System.Windows.MessageBox.Show(CODE_ERROR_MSG, DIALOG_TITLE, MessageBoxButton.OK, MessageBoxImage.Hand);
                if (m1.Equals(MessageBoxResult.OK))
                {
                    this.isSuccess = false;
                    this.Close();
                }
                else
                {
                    this.inputTextBox.Text = input_pre_value.ToString();
                    return;
                }
            }
            input_pre_value = input_value;
        }

        private void CancelButton_Click(object sender, EventArgs e) {
            IsOKButtonSelect = false;
            this.Close();
        }

        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
        }
    }
}
