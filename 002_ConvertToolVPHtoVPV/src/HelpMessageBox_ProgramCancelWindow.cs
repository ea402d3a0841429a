/*
 * Two fixed-size WinForms dialogs that share a pattern: each builds its controls in
 * InitializeComponent, centres itself with FunctionCall.InitScreen, takes its title and texts from
 * FunctionCall.GetLanguage, and shows the Windows stock help icon fetched through
 * SHGetStockIconInfo. HelpMessageBox joins localized button names and help paragraphs into one
 * label and only closes on OK. ProgramCancelWindow offers three cancel choices and records which
 * one was pressed by writing 1, 2 or 3 into the shared static FunctionCall.ProCancelFlag before
 * closing.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using Microsoft.VisualBasic;
using System.Runtime.InteropServices;    //アイコン表示

namespace ConvertTool_VPHtoVPV
{
    //ヘルプメッセージボックスクラスの作成
    public class HelpMessageBox : System.Windows.Forms.Form
    {
        //アイコンライブラリ
        private const uint SHGSI_SMALLICON = 1U;
        /// <summary>
        /// Large is flag value 0, so OR-ing it in leaves only SHGSI_ICON; the small size is chosen
        /// by adding bit 1.
        /// </summary>
        private const uint SHGSI_LARGEICON = 0U;
        private const uint SHGSI_ICON = 256U;
        private const uint SIID_HELP = 23U;
        private const uint SIID_SHIELD = 77U;
        private const int MAX_PATH = 260;
        /// <summary>
        /// Returns an HRESULT, where 0 is S_OK; the struct is filled in through the ref parameter.
        /// </summary>
        [DllImport("shell32.dll")]
        private static extern int SHGetStockIconInfo(uint siid, uint uFlags, ref SHSTOCKICONINFO sii);

        /// <summary>
        /// Field order and Unicode marshalling must match the native SHSTOCKICONINFO, or the shell
        /// writes hIcon and szPath to the wrong offsets.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct SHSTOCKICONINFO
        {
            /// <summary>
            /// Must be set to the marshalled struct size before the call, as GetIcon does.
            /// </summary>
            public uint cbSize;
            /// <summary>
            /// Filled only when SHGSI_ICON is among the flags.
            /// </summary>
            public IntPtr hIcon;
            public int iSysIconIndex;
            public int iIcon;
            /// <summary>
            /// Fixed inline buffer of MAX_PATH (260) characters, as the native struct declares.
            /// </summary>
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = MAX_PATH)]
            public string szPath;
        };

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Panel TextPanel;
        private System.Windows.Forms.Panel ButtonPanel;
        private Label TextBox;
        private Label ImageLabel;
        private Button OKButton;

        public HelpMessageBox()
        {
            InitializeComponent();

            // Manual placement keeps the computed Location; it is computed after
            // InitializeComponent so Width and Height already reflect the designer size.
            StartPosition = FormStartPosition.Manual;
            Location = FunctionCall.InitScreen(this.Width, this.Height, "Center");    //フォームの位置
            MaximizeBox = false;
            MinimizeBox = false;
            FormBorderStyle = FormBorderStyle.FixedSingle;
            this.Font = new System.Drawing.Font("Yu Gothic UI", 9);
            this.Text = FunctionCall.GetLanguage("Convert_MessageTitle");    //タイトル
            // Replaces the designer placeholder text "button1".
            OKButton.Text = "OK";
            //表示テキスト
            this.TextBox.Text = FunctionCall.GetLanguage("Convert_ResultViewButton1") + "\r\n"
                                         + FunctionCall.GetLanguage("Convert_ResultViewHelpText1") + "\r\n\r\n"
                                         + FunctionCall.GetLanguage("Convert_ResultViewButton2") + "\r\n"
                                         + FunctionCall.GetLanguage("Convert_ResultViewHelpText2") + "\r\n\r\n"
                                         + FunctionCall.GetLanguage("Convert_ResultViewButton3") + "\r\n"
                                         + FunctionCall.GetLanguage("Convert_ResultViewHelpText3") + "\r\n\r\n"
                                         + FunctionCall.GetLanguage("compareInitData") + "\r\n"
                                         + FunctionCall.GetLanguage("Convert_ResultViewHelpText4") + "\r\n\r\n"
                                         + FunctionCall.GetLanguage("parameterSettingAllContents") + "\r\n"
                                         + FunctionCall.GetLanguage("Convert_ResultViewHelpText5") + "\r\n\r\n";
            //アイコン画像を設定
            Bitmap bitMap = GetIcon(false)?.ToBitmap();
            // GetIcon may return null on older systems, and the ?. then leaves the label with no
            // image instead of throwing.
            this.ImageLabel.Image = bitMap;
        }

        /// <summary>
        /// Returns null unless the OS is NT-based with major version 6 or higher, the range where
        /// this shell call exists. Flags trace: smallSize true gives 256|1 = 257, false gives 256|0
        /// = 256. It always asks for SIID_HELP.
        /// </summary>
        public static Icon GetIcon(bool smallSize)
        {
            if (Environment.OSVersion.Platform != PlatformID.Win32NT
                || Environment.OSVersion.Version.Major < 6)
            {
                return null;
            }
            SHSTOCKICONINFO sii = new SHSTOCKICONINFO
            {
                cbSize = (uint)Marshal.SizeOf(typeof(SHSTOCKICONINFO))
            };
            int r = SHGetStockIconInfo(
                SIID_HELP,
                SHGSI_ICON | (smallSize ? SHGSI_SMALLICON : SHGSI_LARGEICON),
                ref sii);
            // ThrowExceptionForHR throws only for failure codes, so a non-zero success code falls
            // through and the icon is still returned.
            if (r != 0)  //S_OK以外は、Win32例外
            {
                Marshal.ThrowExceptionForHR(r);
            }
            // The constructor turns the result into a Bitmap at once, and the label keeps only
            // that Bitmap.
            return Icon.FromHandle(sii.hIcon);
        }

        //OKボタン押下時
        private void OKButton_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        //フォーム終了直前自動呼出し
        protected override void Dispose(bool disposing)
        {
            // The designer code here never creates a components container, so this stays null and
            // only the base disposal runs.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows フォーム デザイナで生成されたコード

        /// <summary>
        /// TextPanel is docked to the top at 260 px and ButtonPanel to the bottom at 30 px,
        /// together filling the 434x291 client area with a 1 px gap.
        /// </summary>
        private void InitializeComponent()
        {
            this.TextPanel = new System.Windows.Forms.Panel();
            this.TextBox = new Label();
            this.ImageLabel = new Label();
            this.ButtonPanel = new System.Windows.Forms.Panel();
            this.OKButton = new Button();
            this.TextPanel.SuspendLayout();
            this.ButtonPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // TextPanel
            // 
            this.TextPanel.BackColor = System.Drawing.Color.White;
            this.TextPanel.Controls.Add(this.TextBox);
            this.TextPanel.Controls.Add(this.ImageLabel);
            this.TextPanel.Dock = System.Windows.Forms.DockStyle.Top;
            this.TextPanel.Location = new System.Drawing.Point(0, 0);
            this.TextPanel.Name = "TextPanel";
            this.TextPanel.Size = new System.Drawing.Size(434, 260);
            this.TextPanel.TabIndex = 0;
            // 
            // TextBox
            // 
            this.TextBox.Location = new System.Drawing.Point(80, 8);
            this.TextBox.Name = "TextBox";
            this.TextBox.Size = new System.Drawing.Size(342, 254);
            this.TextBox.TabIndex = 1;
            // 
            // ImageLabel
            // 
            this.ImageLabel.Location = new System.Drawing.Point(10, 95);
            this.ImageLabel.Name = "ImageLabel";
            this.ImageLabel.Size = new System.Drawing.Size(69, 60);
            this.ImageLabel.TabIndex = 0;
            // 
            // ButtonPanel
            // 
            this.ButtonPanel.Controls.Add(this.OKButton);
            this.ButtonPanel.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.ButtonPanel.Location = new System.Drawing.Point(0, 261);
            this.ButtonPanel.Name = "ButtonPanel";
            this.ButtonPanel.Size = new System.Drawing.Size(434, 30);
            this.ButtonPanel.TabIndex = 1;
            // 
            // OKButton
            // 
            this.OKButton.Location = new System.Drawing.Point(346, 4);
            this.OKButton.Name = "OKButton";
            this.OKButton.Size = new System.Drawing.Size(75, 23);
            this.OKButton.TabIndex = 0;
            this.OKButton.Text = "button1";
            this.OKButton.UseVisualStyleBackColor = true;
            this.OKButton.Click += new System.EventHandler(this.OKButton_Click);
            // 
            // HelpMessageBox
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(434, 291);
            this.Controls.Add(this.ButtonPanel);
            this.Controls.Add(this.TextPanel);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "HelpMessageBox";
            this.ShowIcon = false;
            this.Text = "HelpMessage";
            this.TextPanel.ResumeLayout(false);
            this.ButtonPanel.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion
    }

    /// <summary>
    /// Has no control box, so pressing one of its three buttons is the only way out, and each
    /// button leaves its choice in FunctionCall.ProCancelFlag.
    /// </summary>
    public class ProgramCancelWindow : System.Windows.Forms.Form
    {
        //アイコンライブラリ
        private const uint SHGSI_SMALLICON = 1U;
        private const uint SHGSI_LARGEICON = 0U;
        private const uint SHGSI_ICON = 256U;
        private const uint SIID_HELP = 23U;
        private const uint SIID_SHIELD = 77U;
        private const int MAX_PATH = 260;
        [DllImport("shell32.dll")]
        private static extern int SHGetStockIconInfo(uint siid, uint uFlags, ref SHSTOCKICONINFO sii);

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct SHSTOCKICONINFO
        {
            public uint cbSize;
            public IntPtr hIcon;
            public int iSysIconIndex;
            public int iIcon;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = MAX_PATH)]
            public string szPath;
        };

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Button ProCancelButton;
        private System.Windows.Forms.Button AllCancelButton;
        /// <summary>
        /// This field hides the inherited Form.CancelButton property, so inside this class that
        /// name refers to the button and not to the form's Esc-key binding.
        /// </summary>
        private System.Windows.Forms.Button CancelButton;
        private System.Windows.Forms.Label CancelText;
        private System.Windows.Forms.Panel ButtonPanel;
        private Label ImageLabel;
        private System.Windows.Forms.Panel TextPanel;

        public ProgramCancelWindow()
        {
            InitializeComponent();

            StartPosition = FormStartPosition.Manual;
            Location = FunctionCall.InitScreen(this.Width, this.Height, "Center");    //フォームの位置
            MaximizeBox = false;
            MinimizeBox = false;
            FormBorderStyle = FormBorderStyle.FixedSingle;
            this.Font = new System.Drawing.Font("Yu Gothic UI", 9);
            this.Text = FunctionCall.GetLanguage("Convert_MessageTitle");    //タイトル
            AllCancelButton.Text = FunctionCall.GetLanguage("Convert_ProgramClose3");    //キャンセルボタン
            ProCancelButton.Text = FunctionCall.GetLanguage("Convert_ProgramClose4");    //キャンセルボタン
            CancelButton.Text = FunctionCall.GetLanguage("Convert_ProgramClose5");    //キャンセルボタン
            CancelText.Text = FunctionCall.GetLanguage("Convert_ProgramClose2");    //テキスト
            //アイコン画像を設定
            Bitmap bitMap = GetIcon(false)?.ToBitmap();
            this.ImageLabel.Image = bitMap;
        }

        /// <summary>
        /// Runs once when the window first appears and asks for focus on the text panel, so focus
        /// does not stay on AllCancelButton, which is first in tab order.
        /// </summary>
        private void ProgramCancelWindow_Shown(object sender, EventArgs e)
        {
            this.TextPanel.Focus();
        }

        /// <summary>
        /// Same logic as HelpMessageBox.GetIcon: null before NT 6, an exception on a failing
        /// HRESULT, and otherwise the large or small help icon.
        /// </summary>
        public static Icon GetIcon(bool smallSize)
        {
            if (Environment.OSVersion.Platform != PlatformID.Win32NT
                || Environment.OSVersion.Version.Major < 6)
            {
                return null;
            }
            SHSTOCKICONINFO sii = new SHSTOCKICONINFO
            {
                cbSize = (uint)Marshal.SizeOf(typeof(SHSTOCKICONINFO))
            };
            int r = SHGetStockIconInfo(
                SIID_HELP,
                SHGSI_ICON | (smallSize ? SHGSI_SMALLICON : SHGSI_LARGEICON),
                ref sii);
            if (r != 0)  //S_OK以外は、Win32例外
            {
                Marshal.ThrowExceptionForHR(r);
            }
            return Icon.FromHandle(sii.hIcon);
        }

        //すべてキャンセルボタン押下時、フォーム終了
        private void AllCancelButton_Click(object sender, EventArgs e)
        {
            // 1 means cancel everything, 2 cancel per program, 3 plain cancel; the dialog itself
            // returns no other result.
            FunctionCall.ProCancelFlag = 1;
            this.Close();
        }

        //プログラム単位キャンセルボタン押下時、フォーム終了
        private void ProCancelButton_Click(object sender, EventArgs e)
        {
            FunctionCall.ProCancelFlag = 2;
            this.Close();
        }

        //キャンセルボタン押下時、フォーム終了
        private void CancelButton_Click(object sender, EventArgs e)
        {
            FunctionCall.ProCancelFlag = 3;
            this.Close();
        }

        //フォーム終了時、自動的に呼び出される
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows フォーム デザイナで生成されたコード

        /// <summary>
        /// MinimumSize and MaximumSize are both 450x210, which fixes the window size, and
        /// ControlBox false removes the title-bar close button.
        /// </summary>
        private void InitializeComponent()
        {
            this.ProCancelButton = new System.Windows.Forms.Button();
            this.AllCancelButton = new System.Windows.Forms.Button();
            this.CancelButton = new System.Windows.Forms.Button();
            this.CancelText = new System.Windows.Forms.Label();
            this.ButtonPanel = new System.Windows.Forms.Panel();
            this.ImageLabel = new Label();
            this.TextPanel = new System.Windows.Forms.Panel();
            this.ButtonPanel.SuspendLayout();
            this.TextPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // ProCancelButton
            // 
            this.ProCancelButton.Location = new System.Drawing.Point(151, 3);
            this.ProCancelButton.Name = "ProCancelButton";
            this.ProCancelButton.Size = new System.Drawing.Size(130, 50);
            this.ProCancelButton.TabIndex = 2;
            this.ProCancelButton.Text = "pro";
            this.ProCancelButton.UseVisualStyleBackColor = true;
            this.ProCancelButton.Click += new System.EventHandler(this.ProCancelButton_Click);
            // 
            // AllCancelButton
            // 
            this.AllCancelButton.Location = new System.Drawing.Point(12, 3);
            this.AllCancelButton.Name = "AllCancelButton";
            this.AllCancelButton.Size = new System.Drawing.Size(130, 50);
            this.AllCancelButton.TabIndex = 1;
            this.AllCancelButton.Text = "all";
            this.AllCancelButton.UseVisualStyleBackColor = true;
            this.AllCancelButton.Click += new System.EventHandler(this.AllCancelButton_Click);
            // 
            // CancelButton
            // 
            this.CancelButton.Location = new System.Drawing.Point(292, 3);
            this.CancelButton.Name = "CancelButton";
            this.CancelButton.Size = new System.Drawing.Size(130, 50);
            this.CancelButton.TabIndex = 3;
            this.CancelButton.Text = "キャンセル";
            this.CancelButton.UseVisualStyleBackColor = true;
            this.CancelButton.Click += new System.EventHandler(this.CancelButton_Click);
            // 
            // CancelText
            // 
            this.CancelText.Location = new System.Drawing.Point(80, 8);
            this.CancelText.Name = "CancelText";
            this.CancelText.Size = new System.Drawing.Size(342, 98);
            this.CancelText.TabIndex = 3;
            this.CancelText.Text = "Text";
            this.CancelText.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // ButtonPanel
            // 
            this.ButtonPanel.BackColor = System.Drawing.SystemColors.Control;
            this.ButtonPanel.Controls.Add(this.ProCancelButton);
            this.ButtonPanel.Controls.Add(this.AllCancelButton);
            this.ButtonPanel.Controls.Add(this.CancelButton);
            this.ButtonPanel.Location = new System.Drawing.Point(0, 113);
            this.ButtonPanel.Name = "ButtonPanel";
            this.ButtonPanel.Size = new System.Drawing.Size(433, 57);
            this.ButtonPanel.TabIndex = 0;
            // 
            // ImageLabel
            // 
            this.ImageLabel.Location = new System.Drawing.Point(10, 3);
            this.ImageLabel.Name = "ImageLabel";
            this.ImageLabel.Size = new System.Drawing.Size(69, 60);
            this.ImageLabel.TabIndex = 5;
            this.ImageLabel.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // TextPanel
            // 
            this.TextPanel.Controls.Add(this.ImageLabel);
            this.TextPanel.Controls.Add(this.CancelText);
            this.TextPanel.Location = new System.Drawing.Point(0, 2);
            this.TextPanel.Name = "TextPanel";
            this.TextPanel.Size = new System.Drawing.Size(433, 108);
            this.TextPanel.TabIndex = 6;
            // 
            // ProgramCancelWindow
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(434, 171);
            this.ControlBox = false;
            this.Controls.Add(this.TextPanel);
            this.Controls.Add(this.ButtonPanel);
            this.MaximumSize = new System.Drawing.Size(450, 210);
            this.MinimumSize = new System.Drawing.Size(450, 210);
            this.Name = "ProgramCancelWindow";
            this.ShowInTaskbar = false;
            this.Text = "ProgramCancelWindow";
            this.Shown += new System.EventHandler(this.ProgramCancelWindow_Shown);
            this.ButtonPanel.ResumeLayout(false);
            this.TextPanel.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion
    }
}
