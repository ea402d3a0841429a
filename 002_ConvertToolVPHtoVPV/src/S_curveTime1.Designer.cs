namespace ConvertTool_VPHtoVPV
{
    partial class S_curveTime1
    {
        /// <summary>
        /// 必要なデザイナー変数です。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// 使用中のリソースをすべてクリーンアップします。
        /// </summary>
        /// <param name="disposing">マネージ リソースが破棄される場合は true、破棄されない場合は false です。</param>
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
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(S_curveTime1));
            this.P180Text = new System.Windows.Forms.TextBox();
            this.P180Label = new System.Windows.Forms.Label();
            this.FinBottun = new System.Windows.Forms.Button();
            this.VPHpanel = new System.Windows.Forms.Panel();
            this.P470Button = new System.Windows.Forms.RadioButton();
            this.P522Button = new System.Windows.Forms.RadioButton();
            this.InutButton = new System.Windows.Forms.RadioButton();
            this.VPVpanel = new System.Windows.Forms.Panel();
            this.P180Setting = new System.Windows.Forms.Label();
            this.VPHLabel = new System.Windows.Forms.Label();
            this.VPVlabel = new System.Windows.Forms.Label();
            this.timer_FinBottun = new System.Windows.Forms.Timer(this.components);
            this.label1 = new System.Windows.Forms.Label();
            this.VPHpanel.SuspendLayout();
            this.VPVpanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // P180Text
            // 
            this.P180Text.BackColor = System.Drawing.Color.White;
            this.P180Text.Font = new System.Drawing.Font("MS UI Gothic", 18F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.P180Text.Location = new System.Drawing.Point(12, 258);
            this.P180Text.Multiline = true;
            this.P180Text.Name = "P180Text";
            this.P180Text.ShortcutsEnabled = false;
            this.P180Text.Size = new System.Drawing.Size(831, 112);
            this.P180Text.TabIndex = 3;
            this.P180Text.TabStop = false;
            // 
            // P180Label
            // 
            this.P180Label.Font = new System.Drawing.Font("MS UI Gothic", 18F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.P180Label.Location = new System.Drawing.Point(2, 2);
            this.P180Label.Name = "P180Label";
            this.P180Label.Size = new System.Drawing.Size(314, 35);
            this.P180Label.TabIndex = 5;
            this.P180Label.Text = "Test\r\n";
            // 
            // FinBottun
            // 
            this.FinBottun.Location = new System.Drawing.Point(711, 189);
            this.FinBottun.Name = "FinBottun";
            this.FinBottun.Size = new System.Drawing.Size(132, 63);
            this.FinBottun.TabIndex = 0;
            this.FinBottun.Text = "button1";
            this.FinBottun.UseVisualStyleBackColor = true;
            this.FinBottun.Click += new System.EventHandler(this.FinBottun_Click);
            // 
            // VPHpanel
            // 
            this.VPHpanel.BackColor = System.Drawing.SystemColors.Control;
            this.VPHpanel.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.VPHpanel.Controls.Add(this.P470Button);
            this.VPHpanel.Controls.Add(this.P522Button);
            this.VPHpanel.Controls.Add(this.InutButton);
            this.VPHpanel.Location = new System.Drawing.Point(12, 35);
            this.VPHpanel.Name = "VPHpanel";
            this.VPHpanel.Size = new System.Drawing.Size(368, 210);
            this.VPHpanel.TabIndex = 7;
            // 
            // P470Button
            // 
            this.P470Button.Appearance = System.Windows.Forms.Appearance.Button;
            this.P470Button.FlatAppearance.BorderColor = System.Drawing.Color.Black;
            this.P470Button.FlatAppearance.CheckedBackColor = System.Drawing.Color.Yellow;
            this.P470Button.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.P470Button.Font = new System.Drawing.Font("MS UI Gothic", 18F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.P470Button.Location = new System.Drawing.Point(0, 0);
            this.P470Button.Name = "P470Button";
            this.P470Button.Size = new System.Drawing.Size(366, 70);
            this.P470Button.TabIndex = 1;
            this.P470Button.Text = "P470Button";
            this.P470Button.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.P470Button.UseVisualStyleBackColor = false;
            this.P470Button.Click += new System.EventHandler(this.P470Button_Click);
            // 
            // P522Button
            // 
            this.P522Button.Appearance = System.Windows.Forms.Appearance.Button;
            this.P522Button.FlatAppearance.BorderColor = System.Drawing.Color.Black;
            this.P522Button.FlatAppearance.CheckedBackColor = System.Drawing.Color.Yellow;
            this.P522Button.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.P522Button.Font = new System.Drawing.Font("MS UI Gothic", 18F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.P522Button.Location = new System.Drawing.Point(0, 69);
            this.P522Button.Name = "P522Button";
            this.P522Button.Size = new System.Drawing.Size(366, 70);
            this.P522Button.TabIndex = 2;
            this.P522Button.Text = "P522Button1";
            this.P522Button.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.P522Button.UseVisualStyleBackColor = false;
            this.P522Button.Click += new System.EventHandler(this.P522Button_Click);
            // 
            // InutButton
            // 
            this.InutButton.Appearance = System.Windows.Forms.Appearance.Button;
            this.InutButton.FlatAppearance.BorderColor = System.Drawing.Color.Black;
            this.InutButton.FlatAppearance.CheckedBackColor = System.Drawing.Color.Yellow;
            this.InutButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.InutButton.Font = new System.Drawing.Font("MS UI Gothic", 18F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.InutButton.Location = new System.Drawing.Point(0, 138);
            this.InutButton.Name = "InutButton";
            this.InutButton.Size = new System.Drawing.Size(366, 70);
            this.InutButton.TabIndex = 3;
            this.InutButton.Text = "InutButton";
            this.InutButton.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.InutButton.UseVisualStyleBackColor = false;
            this.InutButton.Click += new System.EventHandler(this.InutButton_Click);
            // 
            // VPVpanel
            // 
            this.VPVpanel.BackColor = System.Drawing.Color.White;
            this.VPVpanel.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.VPVpanel.Controls.Add(this.P180Setting);
            this.VPVpanel.Controls.Add(this.P180Label);
            this.VPVpanel.Location = new System.Drawing.Point(491, 98);
            this.VPVpanel.Name = "VPVpanel";
            this.VPVpanel.Size = new System.Drawing.Size(352, 75);
            this.VPVpanel.TabIndex = 3;
            // 
            // P180Setting
            // 
            this.P180Setting.Font = new System.Drawing.Font("MS UI Gothic", 18F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.P180Setting.Location = new System.Drawing.Point(1, 37);
            this.P180Setting.Name = "P180Setting";
            this.P180Setting.Size = new System.Drawing.Size(314, 35);
            this.P180Setting.TabIndex = 6;
            this.P180Setting.Text = "Test\r\n";
            // 
            // VPHLabel
            // 
            this.VPHLabel.BackColor = System.Drawing.Color.PaleTurquoise;
            this.VPHLabel.Font = new System.Drawing.Font("MS UI Gothic", 18F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.VPHLabel.Location = new System.Drawing.Point(12, 2);
            this.VPHLabel.Name = "VPHLabel";
            this.VPHLabel.Size = new System.Drawing.Size(367, 30);
            this.VPHLabel.TabIndex = 0;
            this.VPHLabel.Text = "VPH";
            this.VPHLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // VPVlabel
            // 
            this.VPVlabel.BackColor = System.Drawing.Color.PaleTurquoise;
            this.VPVlabel.Font = new System.Drawing.Font("MS UI Gothic", 18F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.VPVlabel.Location = new System.Drawing.Point(489, 62);
            this.VPVlabel.Name = "VPVlabel";
            this.VPVlabel.Size = new System.Drawing.Size(349, 33);
            this.VPVlabel.TabIndex = 10;
            this.VPVlabel.Text = "VPV";
            this.VPVlabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // timer_FinBottun
            // 
            this.timer_FinBottun.Interval = 800;
            this.timer_FinBottun.Tick += new System.EventHandler(this.timer_FinBottun_Tick);
            // 
            // label1
            // 
            this.label1.BackColor = System.Drawing.Color.PaleTurquoise;
            this.label1.Font = new System.Drawing.Font("MS UI Gothic", 24F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.label1.Location = new System.Drawing.Point(389, 123);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(99, 33);
            this.label1.TabIndex = 12;
            this.label1.Text = ">>>>>";
            this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // S_curveTime1
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.BackColor = System.Drawing.Color.PaleTurquoise;
            this.ClientSize = new System.Drawing.Size(854, 376);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.VPHLabel);
            this.Controls.Add(this.VPVlabel);
            this.Controls.Add(this.VPVpanel);
            this.Controls.Add(this.VPHpanel);
            this.Controls.Add(this.FinBottun);
            this.Controls.Add(this.P180Text);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.KeyPreview = true;
            this.MaximizeBox = false;
            this.MaximumSize = new System.Drawing.Size(870, 415);
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(870, 415);
            this.Name = "S_curveTime1";
            this.ShowInTaskbar = false;
            this.Text = "S_curveTime1";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.S_curveTime1_FormClosing);
            this.Load += new System.EventHandler(this.S_curveTime1_Load);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.S_curveTime1_KeyDown);
            this.VPHpanel.ResumeLayout(false);
            this.VPVpanel.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
        private System.Windows.Forms.TextBox P180Text;
        private System.Windows.Forms.Label P180Label;
        private System.Windows.Forms.Button FinBottun;
        private System.Windows.Forms.Panel VPHpanel;
        private System.Windows.Forms.Panel VPVpanel;
        private System.Windows.Forms.Label VPVlabel;
        private System.Windows.Forms.Label VPHLabel;
        private System.Windows.Forms.Timer timer_FinBottun;
        private System.Windows.Forms.RadioButton P470Button;
        private System.Windows.Forms.RadioButton P522Button;
        private System.Windows.Forms.RadioButton InutButton;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label P180Setting;
    }
}
