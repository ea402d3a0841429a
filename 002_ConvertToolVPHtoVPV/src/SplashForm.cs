/*
 * Shows a borderless splash panel, centred on screen, with the assembly version, a company text
 * from settings, an embedded logo image and a progress bar. The constructor strips the frame and
 * the Load handler fills in the content.
 */
using System;
using System.Windows.Forms;
using System.IO;

namespace ConvertTool_VPHtoVPV
{
    public partial class SplashForm : Form
    {
        private static FunctionCall FunctionCall = new FunctionCall();

        public SplashForm()
        {
            InitializeComponent();
            ControlBox = false;
            this.FormBorderStyle = FormBorderStyle.None;
        }

        private void ProgressBar_Load(object sender, EventArgs e)
        {
            StartPosition = FormStartPosition.Manual;
            Location = ConvertTool_VPHtoVPV.FunctionCall.InitScreen(Width, Height, "Center");

            // Repaints at once, so the form appears before the version text and the image are
            // loaded.
            Refresh();
            //バージョン
            System.Reflection.Assembly myAssembly = System.Reflection.Assembly.GetExecutingAssembly();
            Version ver = myAssembly.GetName().Version;
            this.Text = string.Format("ConvertTool_VPHtoVPV Ver.{0}.{1}.{2}", ver.Major, ver.Minor, ver.Build);
            SplashLabel.Text = string.Format("ConvertTool_VPHtoVPV\r\nVer.{0}.{1}.{2}", ver.Major, ver.Minor, ver.Build) + "(Jan.06.2025)\r\n";
            SplashLabel.Text += (ConvertTool_VPHtoVPV.Properties.Settings.Default.Company);

                //画像設置
                System.IO.Stream strm = System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream("ConvertTool_VPHtoVPV.ConvertTool_VPHtoVPV.Resource.lannoza_logo.png");
                // The manifest resource name has to match the embedded name exactly for the stream
                // to be found.
                System.Drawing.Bitmap imgBit = new System.Drawing.Bitmap(strm);
                this.SplashPicture.Image = imgBit;
            // The bar is set straight to 100 with no steps in between.
            SplashBar.Value = 100;

            // Forces pending paint before Load returns, so the filled content is drawn at once.
            this.Update();

            
        }
    }
}
