/*
 * Modal message boxes: every public Show overload calls the private ShowDialog. ShowDialog builds
 * a SimpleDialog, centres it on the owner or the screen, and shows and makes default the buttons
 * that the SimpleDialogType needs. It then blocks until Button_Click stores the pressed button in
 * Result and closes the window. The Result is copied into the return value; a window closed
 * without a button keeps Result at its default, None.
 */
using System.Windows;

namespace ZalroRo.Common.Windows
{
    /// <summary>
    /// Each value chooses which buttons appear; the first one listed becomes the Enter default.
    /// </summary>
    public enum SimpleDialogType
    {
        OK, OkCancel, YesNo, YesNoCancel, RetryCancel
    }
    /// <summary>
    /// None means the dialog closed without any button being pressed.
    /// </summary>
    public enum SimpleDialogResult
    {
        None, OK, Cancel, Yes, No, Retry
    }
    /// <summary>
    /// SimpleDialog.xaml の相互作用ロジック
    /// </summary>
    public partial class SimpleDialog : Window
    {
        /// <summary>
        /// A private constructor means dialogs can only be created through the static Show methods.
        /// </summary>
        private SimpleDialog()
        {
            InitializeComponent();
        }
        private static SimpleDialogResult ShowDialog(Window owner, string title, string message, SimpleDialogType type)
        {
            var dlg = new SimpleDialog();
            // With no owner there is nothing to centre on, so the dialog is placed in the middle
            // of the screen.
            if (owner != null)
            {
                dlg.Owner = owner;
                dlg.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            }
            else
            {
                dlg.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            }

            // A null title or message keeps the text already given in XAML.
            if (title != null)
                dlg.Title = title;
            if (message != null)
                dlg.MainText.Text = message;

            // This switch only makes buttons visible and never hides one. A type value outside the
            // enum shows no button and sets no default.
            switch (type)
            {
                case SimpleDialogType.OK:
                    dlg.OkBtn.Visibility = Visibility.Visible;
                    // IsDefault lets the Enter key press this button.
                    dlg.OkBtn.IsDefault = true;
                    break;
                case SimpleDialogType.OkCancel:
                    dlg.OkBtn.Visibility = Visibility.Visible;
                    dlg.CancelBtn.Visibility = Visibility.Visible;
                    dlg.OkBtn.IsDefault = true;
                    break;
                case SimpleDialogType.RetryCancel:
                    dlg.RetryBtn.Visibility = Visibility.Visible;
                    dlg.CancelBtn.Visibility = Visibility.Visible;
                    dlg.RetryBtn.IsDefault = true;
                    break;
                case SimpleDialogType.YesNo:
                    dlg.YesBtn.Visibility = Visibility.Visible;
                    dlg.NoBtn.Visibility = Visibility.Visible;
                    dlg.YesBtn.IsDefault = true;
                    break;
                case SimpleDialogType.YesNoCancel:
                    dlg.YesBtn.Visibility = Visibility.Visible;
                    dlg.NoBtn.Visibility = Visibility.Visible;
                    dlg.CancelBtn.Visibility = Visibility.Visible;
                    dlg.YesBtn.IsDefault = true;
                    break;
            }

            // Any Result besides the five buttons maps to None; for example, closing from the
            // title bar returns None.
            var res = SimpleDialogResult.None;
            // This call blocks until Button_Click or the user closes the window.
            dlg.ShowDialog();
            if (dlg.Result == SimpleDialogResult.OK)
                res = SimpleDialogResult.OK;
            else if (dlg.Result == SimpleDialogResult.Yes)
                res = SimpleDialogResult.Yes;
            else if (dlg.Result == SimpleDialogResult.No)
                res = SimpleDialogResult.No;
            else if (dlg.Result == SimpleDialogResult.Cancel)
                res = SimpleDialogResult.Cancel;
            else if (dlg.Result == SimpleDialogResult.Retry)
                res = SimpleDialogResult.Retry;

            return res;
        }

        /// <summary>
        /// The overloads that take no type use a single OK button.
        /// </summary>
        public static SimpleDialogResult Show(string message)
        {
            return ShowDialog(null, null, message, SimpleDialogType.OK);
        }
        public static SimpleDialogResult Show(string message, Window owner)
        {
            return ShowDialog(owner, null, message, SimpleDialogType.OK);
        }
        public static SimpleDialogResult Show(string title, string message)
        {
            return ShowDialog(null, title, message, SimpleDialogType.OK);
        }
        public static SimpleDialogResult Show(string title, string message, Window owner)
        {
            return ShowDialog(owner, title, message, SimpleDialogType.OK);
        }
        public static SimpleDialogResult Show(string title, string message, SimpleDialogType type)
        {
            return ShowDialog(null, title, message, type);
        }
        public static SimpleDialogResult Show(string title, string message, SimpleDialogType type, Window owner)
        {
            return ShowDialog(owner, title, message, type);
        }

        /// <summary>
        /// Only Button_Click sets this, so it stays None unless a button was pressed.
        /// </summary>
        public SimpleDialogResult Result { get; private set; }

        /// <summary>
        /// One handler serves all five buttons and tells them apart by comparing sender with each
        /// button field.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            var res = SimpleDialogResult.None;
            if (sender == this.OkBtn)
                res = SimpleDialogResult.OK;
            else if (sender == this.YesBtn)
                res = SimpleDialogResult.Yes;
            else if (sender == this.NoBtn)
                res = SimpleDialogResult.No;
            else if (sender == this.CancelBtn)
                res = SimpleDialogResult.Cancel;
            else if (sender == this.RetryBtn)
                res = SimpleDialogResult.Retry;
            // Result is set before Close so it is already in place when ShowDialog returns.
            this.Result = res;
            this.Close();
        }
    }
}
