using System;
using System.Windows.Forms;

namespace ConvertTool_VPHtoVPV
{
    /// <summary>
    /// バージョン情報画面
    /// </summary>
    public class VersionMenu : Form
    {
        private Label VersionLabel;
        private Button OKButton;

        public VersionMenu()
        {
            InitializeComponent();
            StartPosition = FormStartPosition.Manual;
            Location = FunctionCall.InitScreen(Width, Height, "Center");
            //バージョン
            Version ver = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;
            this.Text = FunctionCall.GetLanguage("mainToolBarVersionInfo_mnemonic").Replace("(_V)", "");
            VersionLabel.Text = string.Format("ConvertTool_VPHtoVPV\r\nVer.{0}.{1}.{2}", ver.Major, ver.Minor, ver.Build) + "\r\n" + Properties.Settings.Default.Company;
        }

        private void OKButton_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        private void InitializeComponent()
        {
            this.VersionLabel = new Label();
            this.OKButton = new Button();
            this.SuspendLayout();
            // 
            // VersionLabel
            // 
            this.VersionLabel.Location = new System.Drawing.Point(12, 12);
            this.VersionLabel.Name = "VersionLabel";
            this.VersionLabel.Size = new System.Drawing.Size(260, 60);
            this.VersionLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // OKButton
            // 
            this.OKButton.Location = new System.Drawing.Point(102, 80);
            this.OKButton.Name = "OKButton";
            this.OKButton.Size = new System.Drawing.Size(80, 25);
            this.OKButton.Text = "OK";
            this.OKButton.Click += new EventHandler(this.OKButton_Click);
            // 
            // VersionMenu
            // 
            this.AcceptButton = this.OKButton;
            this.ClientSize = new System.Drawing.Size(284, 117);
            this.Controls.Add(this.VersionLabel);
            this.Controls.Add(this.OKButton);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "VersionMenu";
            this.ShowInTaskbar = false;
            this.ResumeLayout(false);
        }
    }
}
