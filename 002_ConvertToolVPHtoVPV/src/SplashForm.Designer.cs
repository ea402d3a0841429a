namespace ConvertTool_VPHtoVPV
{
    partial class SplashForm
    {
        /// <summary>
        /// 必要なデザイナー変数です。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        private System.Windows.Forms.PictureBox SplashPicture;
        private System.Windows.Forms.Label SplashLabel;
        private System.Windows.Forms.Panel panel1;
        public System.Windows.Forms.ProgressBar SplashBar;
        /// <summary>
        /// 使用中のリソースをすべてクリーンアップします。
        /// </summary>
        /// <param name="disposing">マネージ リソースを破棄する場合は true、破棄しない場合は false です。</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows フォーム デザイナーで生成されたコード

        /// <summary>
        /// デザイナー サポートに必要なメソッドです。このメソッドの内容を
        /// コード エディターで変更しないでください。
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SplashForm));
            this.SplashPicture = new System.Windows.Forms.PictureBox();
            this.SplashLabel = new System.Windows.Forms.Label();
            this.panel1 = new System.Windows.Forms.Panel();
            this.SplashBar = new System.Windows.Forms.ProgressBar();
            ((System.ComponentModel.ISupportInitialize)(this.SplashPicture)).BeginInit();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // SplashPicture
            // 
            this.SplashPicture.Dock = System.Windows.Forms.DockStyle.Top;
            this.SplashPicture.Location = new System.Drawing.Point(0, 0);
            this.SplashPicture.Name = "SplashPicture";
            this.SplashPicture.Size = new System.Drawing.Size(230, 96);
            this.SplashPicture.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.SplashPicture.TabIndex = 0;
            this.SplashPicture.TabStop = false;
            // 
            // SplashLabel
            // 
            this.SplashLabel.Location = new System.Drawing.Point(3, 77);
            this.SplashLabel.Name = "SplashLabel";
            this.SplashLabel.Size = new System.Drawing.Size(224, 48);
            this.SplashLabel.TabIndex = 3;
            this.SplashLabel.Text = "test\r\ntest";
            this.SplashLabel.TextAlign = System.Drawing.ContentAlignment.TopCenter;
            // 
            // panel1
            // 
            this.panel1.BackColor = System.Drawing.Color.White;
            this.panel1.Controls.Add(this.SplashBar);
            this.panel1.Controls.Add(this.SplashLabel);
            this.panel1.Controls.Add(this.SplashPicture);
            this.panel1.Location = new System.Drawing.Point(1, 1);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(230, 150);
            this.panel1.TabIndex = 2;
            // 
            // SplashBar
            // 
            this.SplashBar.Location = new System.Drawing.Point(3, 118);
            this.SplashBar.Name = "SplashBar";
            this.SplashBar.Size = new System.Drawing.Size(224, 26);
            this.SplashBar.TabIndex = 4;
            // 
            // SplashForm
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.BackColor = System.Drawing.SystemColors.Desktop;
            this.ClientSize = new System.Drawing.Size(232, 152);
            this.Controls.Add(this.panel1);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "SplashForm";
            this.Text = "SplashForm";
            this.Load += new System.EventHandler(this.ProgressBar_Load);
            ((System.ComponentModel.ISupportInitialize)(this.SplashPicture)).EndInit();
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion
    }
}
