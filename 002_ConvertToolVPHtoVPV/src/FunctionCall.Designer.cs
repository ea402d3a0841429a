namespace ConvertTool_VPHtoVPV
{
    partial class FunctionCall
    {
        /// <summary>
        /// 必要なデザイナー変数です。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// 使用中のリソースをすべてクリーンアップします。
        /// </summary>
        /// <param name="disposing">マネージド リソースを破棄する場合は true を指定し、その他の場合は false を指定します。</param>
        protected override void Dispose(bool disposing) {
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FunctionCall));
			this.VPHParaButton = new System.Windows.Forms.Button();
			this.VPVParaPath = new System.Windows.Forms.TextBox();
			this.OutputFolder = new System.Windows.Forms.Label();
			this.textBox_Process = new System.Windows.Forms.TextBox();
			this.LanguageButton = new System.Windows.Forms.ComboBox();
			this.ConversionResultButton = new System.Windows.Forms.Button();
			this.ConversionButton = new System.Windows.Forms.Button();
			this.VPHParaPath = new System.Windows.Forms.TextBox();
			this.ReadVPHFolder = new System.Windows.Forms.Label();
			this.ParameterBar = new System.Windows.Forms.ProgressBar();
			this.VPHProPath = new System.Windows.Forms.TextBox();
			this.ReadVPHProFolder = new System.Windows.Forms.Label();
			this.VPHProButton = new System.Windows.Forms.Button();
			this.ProgramBar = new System.Windows.Forms.ProgressBar();
			this.MainPanel = new System.Windows.Forms.Panel();
			this.ProResetButton = new System.Windows.Forms.Button();
			this.ToolPanel = new System.Windows.Forms.Panel();
			this.timer_ResultButton = new System.Windows.Forms.Timer(this.components);
			this.timer_ConversionButton = new System.Windows.Forms.Timer(this.components);
			this.HelpStrip = new System.Windows.Forms.MenuStrip();
			this.helpToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.helpMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.versionMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.LanPanel = new System.Windows.Forms.Panel();
			this.LanButton = new System.Windows.Forms.Button();
			this.MainPanel.SuspendLayout();
			this.ToolPanel.SuspendLayout();
			this.HelpStrip.SuspendLayout();
			this.LanPanel.SuspendLayout();
			this.SuspendLayout();
			// 
			// VPHParaButton
			// 
			this.VPHParaButton.FlatAppearance.MouseOverBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(128)))), ((int)(((byte)(255)))), ((int)(((byte)(255)))));
			resources.ApplyResources(this.VPHParaButton, "VPHParaButton");
			this.VPHParaButton.Name = "VPHParaButton";
			this.VPHParaButton.UseVisualStyleBackColor = true;
			this.VPHParaButton.Click += new System.EventHandler(this.VPHParaButton_Click);
			// 
			// VPVParaPath
			// 
			resources.ApplyResources(this.VPVParaPath, "VPVParaPath");
			this.VPVParaPath.Name = "VPVParaPath";
			this.VPVParaPath.ShortcutsEnabled = false;
			this.VPVParaPath.TabStop = false;
			// 
			// OutputFolder
			// 
			resources.ApplyResources(this.OutputFolder, "OutputFolder");
			this.OutputFolder.Name = "OutputFolder";
			// 
			// textBox_Process
			// 
			resources.ApplyResources(this.textBox_Process, "textBox_Process");
			this.textBox_Process.Name = "textBox_Process";
			this.textBox_Process.ShortcutsEnabled = false;
			this.textBox_Process.TabStop = false;
			// 
			// LanguageButton
			// 
			this.LanguageButton.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.LanguageButton.FormattingEnabled = true;
			resources.ApplyResources(this.LanguageButton, "LanguageButton");
			this.LanguageButton.Name = "LanguageButton";
			this.LanguageButton.TabStop = false;
			this.LanguageButton.SelectedIndexChanged += new System.EventHandler(this.LanguageButton_SelectedIndexChanged);
			this.LanguageButton.SelectionChangeCommitted += new System.EventHandler(this.LanguageButton_SelectionChangeCommitted);
			// 
			// ConversionResultButton
			// 
			resources.ApplyResources(this.ConversionResultButton, "ConversionResultButton");
			this.ConversionResultButton.Name = "ConversionResultButton";
			this.ConversionResultButton.UseVisualStyleBackColor = true;
			this.ConversionResultButton.Click += new System.EventHandler(this.ConversionResultButton_Click);
			// 
			// ConversionButton
			// 
			resources.ApplyResources(this.ConversionButton, "ConversionButton");
			this.ConversionButton.Name = "ConversionButton";
			this.ConversionButton.UseVisualStyleBackColor = true;
			this.ConversionButton.Click += new System.EventHandler(this.ConversionButton_Click);
			// 
			// VPHParaPath
			// 
			resources.ApplyResources(this.VPHParaPath, "VPHParaPath");
			this.VPHParaPath.Name = "VPHParaPath";
			this.VPHParaPath.ShortcutsEnabled = false;
			this.VPHParaPath.TabStop = false;
			// 
			// ReadVPHFolder
			// 
			resources.ApplyResources(this.ReadVPHFolder, "ReadVPHFolder");
			this.ReadVPHFolder.Name = "ReadVPHFolder";
			// 
			// ParameterBar
			// 
			resources.ApplyResources(this.ParameterBar, "ParameterBar");
			this.ParameterBar.Name = "ParameterBar";
			// 
			// VPHProPath
			// 
			this.VPHProPath.BackColor = System.Drawing.Color.White;
			resources.ApplyResources(this.VPHProPath, "VPHProPath");
			this.VPHProPath.Name = "VPHProPath";
			this.VPHProPath.ShortcutsEnabled = false;
			this.VPHProPath.TabStop = false;
			// 
			// ReadVPHProFolder
			// 
			resources.ApplyResources(this.ReadVPHProFolder, "ReadVPHProFolder");
			this.ReadVPHProFolder.Name = "ReadVPHProFolder";
			// 
			// VPHProButton
			// 
			resources.ApplyResources(this.VPHProButton, "VPHProButton");
			this.VPHProButton.Name = "VPHProButton";
			this.VPHProButton.UseVisualStyleBackColor = true;
			this.VPHProButton.Click += new System.EventHandler(this.VPHProButton_Click);
			// 
			// ProgramBar
			// 
			resources.ApplyResources(this.ProgramBar, "ProgramBar");
			this.ProgramBar.Name = "ProgramBar";
			// 
			// MainPanel
			// 
			this.MainPanel.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.MainPanel.Controls.Add(this.ProResetButton);
			this.MainPanel.Controls.Add(this.ReadVPHFolder);
			this.MainPanel.Controls.Add(this.ProgramBar);
			this.MainPanel.Controls.Add(this.ReadVPHProFolder);
			this.MainPanel.Controls.Add(this.VPHProButton);
			this.MainPanel.Controls.Add(this.VPHProPath);
			this.MainPanel.Controls.Add(this.ParameterBar);
			this.MainPanel.Controls.Add(this.VPHParaPath);
			this.MainPanel.Controls.Add(this.OutputFolder);
			this.MainPanel.Controls.Add(this.VPVParaPath);
			this.MainPanel.Controls.Add(this.VPHParaButton);
			resources.ApplyResources(this.MainPanel, "MainPanel");
			this.MainPanel.Name = "MainPanel";
			// 
			// ProResetButton
			// 
			resources.ApplyResources(this.ProResetButton, "ProResetButton");
			this.ProResetButton.Name = "ProResetButton";
			this.ProResetButton.UseVisualStyleBackColor = true;
			this.ProResetButton.Click += new System.EventHandler(this.ProResetButton_Click);
			// 
			// ToolPanel
			// 
			this.ToolPanel.Controls.Add(this.ConversionButton);
			this.ToolPanel.Controls.Add(this.textBox_Process);
			this.ToolPanel.Controls.Add(this.ConversionResultButton);
			resources.ApplyResources(this.ToolPanel, "ToolPanel");
			this.ToolPanel.Name = "ToolPanel";
			// 
			// timer_ResultButton
			// 
			this.timer_ResultButton.Interval = 800;
			this.timer_ResultButton.Tick += new System.EventHandler(this.timer_ResultButton_Tick);
			// 
			// timer_ConversionButton
			// 
			this.timer_ConversionButton.Interval = 800;
			this.timer_ConversionButton.Tick += new System.EventHandler(this.timer_ConversionButton_Tick);
			// 
			// HelpStrip
			// 
			this.HelpStrip.BackColor = System.Drawing.Color.PaleTurquoise;
			resources.ApplyResources(this.HelpStrip, "HelpStrip");
			this.HelpStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.helpToolStripMenuItem});
			this.HelpStrip.Name = "HelpStrip";
			// 
			// helpToolStripMenuItem
			// 
			this.helpToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.helpMenuItem,
            this.versionMenuItem});
			this.helpToolStripMenuItem.Name = "helpToolStripMenuItem";
			resources.ApplyResources(this.helpToolStripMenuItem, "helpToolStripMenuItem");
			// 
			// helpMenuItem
			// 
			this.helpMenuItem.Name = "helpMenuItem";
			resources.ApplyResources(this.helpMenuItem, "helpMenuItem");
			this.helpMenuItem.Click += new System.EventHandler(this.helpMenuItem_Click);
			// 
			// versionMenuItem
			// 
			this.versionMenuItem.Name = "versionMenuItem";
			resources.ApplyResources(this.versionMenuItem, "versionMenuItem");
			this.versionMenuItem.Click += new System.EventHandler(this.versionMenuItem_Click);
			// 
			// LanPanel
			// 
			this.LanPanel.Controls.Add(this.LanButton);
			this.LanPanel.Controls.Add(this.LanguageButton);
			resources.ApplyResources(this.LanPanel, "LanPanel");
			this.LanPanel.Name = "LanPanel";
			// 
			// LanButton
			// 
			resources.ApplyResources(this.LanButton, "LanButton");
			this.LanButton.Name = "LanButton";
			this.LanButton.UseVisualStyleBackColor = true;
			this.LanButton.Click += new System.EventHandler(this.LanButton_Click);
			// 
			// FunctionCall
			// 
			this.AllowDrop = true;
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
			this.BackColor = System.Drawing.Color.PaleTurquoise;
			resources.ApplyResources(this, "$this");
			this.Controls.Add(this.ToolPanel);
			this.Controls.Add(this.MainPanel);
			this.Controls.Add(this.HelpStrip);
			this.Controls.Add(this.LanPanel);
			this.KeyPreview = true;
			this.MainMenuStrip = this.HelpStrip;
			this.Name = "FunctionCall";
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FunctionCall_FormClosing);
			this.Load += new System.EventHandler(this.FunctionCall_Load);
			this.Shown += new System.EventHandler(this.FunctionCall_Shown);
			this.DragDrop += new System.Windows.Forms.DragEventHandler(this.FunctionCall_DragDrop);
			this.DragEnter += new System.Windows.Forms.DragEventHandler(this.FunctionCall_DragEnter);
			this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.FunctionCall_KeyDown);
			this.MainPanel.ResumeLayout(false);
			this.MainPanel.PerformLayout();
			this.ToolPanel.ResumeLayout(false);
			this.ToolPanel.PerformLayout();
			this.HelpStrip.ResumeLayout(false);
			this.HelpStrip.PerformLayout();
			this.LanPanel.ResumeLayout(false);
			this.ResumeLayout(false);
			this.PerformLayout();
        }
        #endregion
		private System.Windows.Forms.Button VPHParaButton;
		private System.Windows.Forms.TextBox VPVParaPath;
		private System.Windows.Forms.Label OutputFolder;
		private System.Windows.Forms.TextBox textBox_Process;
		private System.Windows.Forms.ComboBox LanguageButton;
		private System.Windows.Forms.Button ConversionResultButton;
		private System.Windows.Forms.Button ConversionButton;
		private System.Windows.Forms.TextBox VPHParaPath;
		private System.Windows.Forms.Label ReadVPHFolder;
		private System.Windows.Forms.ProgressBar ParameterBar;
		private System.Windows.Forms.TextBox VPHProPath;
		private System.Windows.Forms.Label ReadVPHProFolder;
		private System.Windows.Forms.Button VPHProButton;
		private System.Windows.Forms.ProgressBar ProgramBar;
		private System.Windows.Forms.Panel MainPanel;
		private System.Windows.Forms.Panel ToolPanel;
		private System.Windows.Forms.Timer timer_ResultButton;
		private System.Windows.Forms.Timer timer_ConversionButton;
		private System.Windows.Forms.Button ProResetButton;
		private System.Windows.Forms.MenuStrip HelpStrip;
		private System.Windows.Forms.ToolStripMenuItem helpToolStripMenuItem;
		private System.Windows.Forms.ToolStripMenuItem helpMenuItem;
		private System.Windows.Forms.ToolStripMenuItem versionMenuItem;
		private System.Windows.Forms.Panel LanPanel;
		private System.Windows.Forms.Button LanButton;
    }
}
