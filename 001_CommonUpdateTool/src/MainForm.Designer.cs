namespace CommonUpdateTool
{
	partial class MainForm
	{
		/// <summary>
		/// 必要なデザイナー変数です。
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// 使用中のリソースをすべてクリーンアップします。
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// デザイナー サポートに必要なメソッドです。
		/// </summary>
		private void InitializeComponent()
		{
			System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
			System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle2 = new System.Windows.Forms.DataGridViewCellStyle();
			System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle3 = new System.Windows.Forms.DataGridViewCellStyle();
			System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle4 = new System.Windows.Forms.DataGridViewCellStyle();
			System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle5 = new System.Windows.Forms.DataGridViewCellStyle();
			System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle6 = new System.Windows.Forms.DataGridViewCellStyle();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
			this.buttonDebug = new System.Windows.Forms.Button();
			this.panelWindow = new System.Windows.Forms.Panel();
			this.panelUpdateInfo = new System.Windows.Forms.Panel();
			this.panelUpdateData = new System.Windows.Forms.Panel();
			this.groupBoxUpdateData = new System.Windows.Forms.GroupBox();
			this.panelUpdateList_Old = new System.Windows.Forms.Panel();
			this.dataGridViewUpdateList_Old = new System.Windows.Forms.DataGridView();
			this.labelUpdateList_Old = new System.Windows.Forms.Label();
			this.panelUpdateList_Resources = new System.Windows.Forms.Panel();
			this.dataGridViewUpdateList_Resources = new System.Windows.Forms.DataGridView();
			this.labelUpdateList_Resources = new System.Windows.Forms.Label();
			this.panelUpdateList_All = new System.Windows.Forms.Panel();
			this.dataGridViewUpdateList_All = new System.Windows.Forms.DataGridView();
			this.labelUpdateList_All = new System.Windows.Forms.Label();
			this.panelUpdateMethod = new System.Windows.Forms.Panel();
			this.groupBoxUpdateMethod = new System.Windows.Forms.GroupBox();
			this.radioButtonUpdate_Old = new System.Windows.Forms.RadioButton();
			this.radioButtonUpdate_Resources = new System.Windows.Forms.RadioButton();
			this.radioButtonUpdate_All = new System.Windows.Forms.RadioButton();
			this.panelAppInfo = new System.Windows.Forms.Panel();
			this.groupBoxAppInfo = new System.Windows.Forms.GroupBox();
			this.labelAppInfo = new System.Windows.Forms.Label();
			this.panelMessage = new System.Windows.Forms.Panel();
			this.labelMessage = new System.Windows.Forms.Label();
			this.panelButton = new System.Windows.Forms.Panel();
			this.buttonRefresh = new System.Windows.Forms.Button();
			this.buttonUpdateExec = new System.Windows.Forms.Button();
			this.menuStripMain = new System.Windows.Forms.MenuStrip();
			this.panelWindow.SuspendLayout();
			this.panelUpdateInfo.SuspendLayout();
			this.panelUpdateData.SuspendLayout();
			this.groupBoxUpdateData.SuspendLayout();
			this.panelUpdateList_Old.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.dataGridViewUpdateList_Old)).BeginInit();
			this.panelUpdateList_Resources.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.dataGridViewUpdateList_Resources)).BeginInit();
			this.panelUpdateList_All.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.dataGridViewUpdateList_All)).BeginInit();
			this.panelUpdateMethod.SuspendLayout();
			this.groupBoxUpdateMethod.SuspendLayout();
			this.panelAppInfo.SuspendLayout();
			this.groupBoxAppInfo.SuspendLayout();
			this.panelMessage.SuspendLayout();
			this.panelButton.SuspendLayout();
			this.SuspendLayout();
			// 
			// buttonDebug
			// 
			this.buttonDebug.Location = new System.Drawing.Point(227, 10);
			this.buttonDebug.Name = "buttonDebug";
			this.buttonDebug.Size = new System.Drawing.Size(86, 34);
			this.buttonDebug.TabIndex = 0;
			this.buttonDebug.Text = "Debug";
			this.buttonDebug.UseVisualStyleBackColor = true;
			this.buttonDebug.Click += new System.EventHandler(this.buttonDebug_Click);
			// 
			// panelWindow
			// 
			this.panelWindow.Controls.Add(this.panelUpdateInfo);
			this.panelWindow.Controls.Add(this.panelButton);
			this.panelWindow.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panelWindow.Location = new System.Drawing.Point(0, 24);
			this.panelWindow.Name = "panelWindow";
			this.panelWindow.Padding = new System.Windows.Forms.Padding(15);
			this.panelWindow.Size = new System.Drawing.Size(664, 517);
			this.panelWindow.TabIndex = 1;
			// 
			// panelUpdateInfo
			// 
			this.panelUpdateInfo.Controls.Add(this.panelUpdateData);
			this.panelUpdateInfo.Controls.Add(this.panelUpdateMethod);
			this.panelUpdateInfo.Controls.Add(this.panelAppInfo);
			this.panelUpdateInfo.Controls.Add(this.panelMessage);
			this.panelUpdateInfo.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panelUpdateInfo.Location = new System.Drawing.Point(15, 15);
			this.panelUpdateInfo.Name = "panelUpdateInfo";
			this.panelUpdateInfo.Size = new System.Drawing.Size(634, 437);
			this.panelUpdateInfo.TabIndex = 1;
			// 
			// panelUpdateData
			// 
			this.panelUpdateData.Controls.Add(this.groupBoxUpdateData);
			this.panelUpdateData.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panelUpdateData.Location = new System.Drawing.Point(0, 170);
			this.panelUpdateData.Name = "panelUpdateData";
			this.panelUpdateData.Padding = new System.Windows.Forms.Padding(0, 8, 0, 0);
			this.panelUpdateData.Size = new System.Drawing.Size(634, 267);
			this.panelUpdateData.TabIndex = 4;
			// 
			// groupBoxUpdateData
			// 
			this.groupBoxUpdateData.Controls.Add(this.panelUpdateList_Old);
			this.groupBoxUpdateData.Controls.Add(this.panelUpdateList_Resources);
			this.groupBoxUpdateData.Controls.Add(this.panelUpdateList_All);
			this.groupBoxUpdateData.Dock = System.Windows.Forms.DockStyle.Fill;
			this.groupBoxUpdateData.Location = new System.Drawing.Point(0, 8);
			this.groupBoxUpdateData.Name = "groupBoxUpdateData";
			this.groupBoxUpdateData.Padding = new System.Windows.Forms.Padding(10, 2, 10, 10);
			this.groupBoxUpdateData.Size = new System.Drawing.Size(634, 259);
			this.groupBoxUpdateData.TabIndex = 1;
			this.groupBoxUpdateData.TabStop = false;
			this.groupBoxUpdateData.Text = "更新データ";
			// 
			// panelUpdateList_Old
			// 
			this.panelUpdateList_Old.Controls.Add(this.dataGridViewUpdateList_Old);
			this.panelUpdateList_Old.Controls.Add(this.labelUpdateList_Old);
			this.panelUpdateList_Old.Location = new System.Drawing.Point(0, 207);
			this.panelUpdateList_Old.Name = "panelUpdateList_Old";
			this.panelUpdateList_Old.Size = new System.Drawing.Size(634, 40);
			this.panelUpdateList_Old.TabIndex = 3;
			// 
			// dataGridViewUpdateList_Old
			// 
			dataGridViewCellStyle1.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
			dataGridViewCellStyle1.BackColor = System.Drawing.SystemColors.Control;
			dataGridViewCellStyle1.Font = new System.Drawing.Font("MS UI Gothic", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
			dataGridViewCellStyle1.ForeColor = System.Drawing.SystemColors.WindowText;
			dataGridViewCellStyle1.SelectionBackColor = System.Drawing.SystemColors.Highlight;
			dataGridViewCellStyle1.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
			dataGridViewCellStyle1.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
			this.dataGridViewUpdateList_Old.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle1;
			this.dataGridViewUpdateList_Old.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			dataGridViewCellStyle2.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
			dataGridViewCellStyle2.BackColor = System.Drawing.SystemColors.Window;
			dataGridViewCellStyle2.Font = new System.Drawing.Font("MS UI Gothic", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
			dataGridViewCellStyle2.ForeColor = System.Drawing.SystemColors.ControlText;
			dataGridViewCellStyle2.SelectionBackColor = System.Drawing.SystemColors.Highlight;
			dataGridViewCellStyle2.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
			dataGridViewCellStyle2.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
			this.dataGridViewUpdateList_Old.DefaultCellStyle = dataGridViewCellStyle2;
			this.dataGridViewUpdateList_Old.Dock = System.Windows.Forms.DockStyle.Fill;
			this.dataGridViewUpdateList_Old.Location = new System.Drawing.Point(0, 22);
			this.dataGridViewUpdateList_Old.Name = "dataGridViewUpdateList_Old";
			this.dataGridViewUpdateList_Old.RowTemplate.Height = 21;
			this.dataGridViewUpdateList_Old.Size = new System.Drawing.Size(634, 18);
			this.dataGridViewUpdateList_Old.TabIndex = 2;
			// 
			// labelUpdateList_Old
			// 
			this.labelUpdateList_Old.AutoSize = true;
			this.labelUpdateList_Old.Dock = System.Windows.Forms.DockStyle.Top;
			this.labelUpdateList_Old.Location = new System.Drawing.Point(0, 0);
			this.labelUpdateList_Old.Name = "labelUpdateList_Old";
			this.labelUpdateList_Old.Padding = new System.Windows.Forms.Padding(0, 5, 0, 5);
			this.labelUpdateList_Old.Size = new System.Drawing.Size(428, 22);
			this.labelUpdateList_Old.TabIndex = 1;
			this.labelUpdateList_Old.Text = "更新したいセットアップを選択して[更新する]をクリックしてください（ダウンロードのみ行います）";
			// 
			// panelUpdateList_Resources
			// 
			this.panelUpdateList_Resources.Controls.Add(this.dataGridViewUpdateList_Resources);
			this.panelUpdateList_Resources.Controls.Add(this.labelUpdateList_Resources);
			this.panelUpdateList_Resources.Location = new System.Drawing.Point(0, 97);
			this.panelUpdateList_Resources.Name = "panelUpdateList_Resources";
			this.panelUpdateList_Resources.Size = new System.Drawing.Size(634, 80);
			this.panelUpdateList_Resources.TabIndex = 2;
			// 
			// dataGridViewUpdateList_Resources
			// 
			dataGridViewCellStyle3.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
			dataGridViewCellStyle3.BackColor = System.Drawing.SystemColors.Control;
			dataGridViewCellStyle3.Font = new System.Drawing.Font("MS UI Gothic", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
			dataGridViewCellStyle3.ForeColor = System.Drawing.SystemColors.WindowText;
			dataGridViewCellStyle3.SelectionBackColor = System.Drawing.SystemColors.Highlight;
			dataGridViewCellStyle3.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
			dataGridViewCellStyle3.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
			this.dataGridViewUpdateList_Resources.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle3;
			this.dataGridViewUpdateList_Resources.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			dataGridViewCellStyle4.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
			dataGridViewCellStyle4.BackColor = System.Drawing.SystemColors.Window;
			dataGridViewCellStyle4.Font = new System.Drawing.Font("MS UI Gothic", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
			dataGridViewCellStyle4.ForeColor = System.Drawing.SystemColors.ControlText;
			dataGridViewCellStyle4.SelectionBackColor = System.Drawing.SystemColors.Highlight;
			dataGridViewCellStyle4.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
			dataGridViewCellStyle4.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
			this.dataGridViewUpdateList_Resources.DefaultCellStyle = dataGridViewCellStyle4;
			this.dataGridViewUpdateList_Resources.Dock = System.Windows.Forms.DockStyle.Fill;
			this.dataGridViewUpdateList_Resources.Location = new System.Drawing.Point(0, 22);
			this.dataGridViewUpdateList_Resources.Name = "dataGridViewUpdateList_Resources";
			this.dataGridViewUpdateList_Resources.RowTemplate.Height = 21;
			this.dataGridViewUpdateList_Resources.Size = new System.Drawing.Size(634, 58);
			this.dataGridViewUpdateList_Resources.TabIndex = 2;
			// 
			// labelUpdateList_Resources
			// 
			this.labelUpdateList_Resources.AutoSize = true;
			this.labelUpdateList_Resources.Dock = System.Windows.Forms.DockStyle.Top;
			this.labelUpdateList_Resources.Location = new System.Drawing.Point(0, 0);
			this.labelUpdateList_Resources.Name = "labelUpdateList_Resources";
			this.labelUpdateList_Resources.Padding = new System.Windows.Forms.Padding(0, 5, 0, 5);
			this.labelUpdateList_Resources.Size = new System.Drawing.Size(313, 22);
			this.labelUpdateList_Resources.TabIndex = 1;
			this.labelUpdateList_Resources.Text = "更新したいファイルにチェックを入れて[更新する]をクリックしてください";
			// 
			// panelUpdateList_All
			// 
			this.panelUpdateList_All.Controls.Add(this.dataGridViewUpdateList_All);
			this.panelUpdateList_All.Controls.Add(this.labelUpdateList_All);
			this.panelUpdateList_All.Location = new System.Drawing.Point(0, 20);
			this.panelUpdateList_All.Name = "panelUpdateList_All";
			this.panelUpdateList_All.Size = new System.Drawing.Size(634, 62);
			this.panelUpdateList_All.TabIndex = 1;
			// 
			// dataGridViewUpdateList_All
			// 
			dataGridViewCellStyle5.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
			dataGridViewCellStyle5.BackColor = System.Drawing.SystemColors.Control;
			dataGridViewCellStyle5.Font = new System.Drawing.Font("MS UI Gothic", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
			dataGridViewCellStyle5.ForeColor = System.Drawing.SystemColors.WindowText;
			dataGridViewCellStyle5.SelectionBackColor = System.Drawing.SystemColors.Highlight;
			dataGridViewCellStyle5.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
			dataGridViewCellStyle5.WrapMode = System.Windows.Forms.DataGridViewTriState.True;
			this.dataGridViewUpdateList_All.ColumnHeadersDefaultCellStyle = dataGridViewCellStyle5;
			this.dataGridViewUpdateList_All.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			dataGridViewCellStyle6.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
			dataGridViewCellStyle6.BackColor = System.Drawing.SystemColors.Window;
			dataGridViewCellStyle6.Font = new System.Drawing.Font("MS UI Gothic", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
			dataGridViewCellStyle6.ForeColor = System.Drawing.SystemColors.ControlText;
			dataGridViewCellStyle6.SelectionBackColor = System.Drawing.SystemColors.Highlight;
			dataGridViewCellStyle6.SelectionForeColor = System.Drawing.SystemColors.HighlightText;
			dataGridViewCellStyle6.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
			this.dataGridViewUpdateList_All.DefaultCellStyle = dataGridViewCellStyle6;
			this.dataGridViewUpdateList_All.Dock = System.Windows.Forms.DockStyle.Fill;
			this.dataGridViewUpdateList_All.Location = new System.Drawing.Point(0, 22);
			this.dataGridViewUpdateList_All.Name = "dataGridViewUpdateList_All";
			this.dataGridViewUpdateList_All.RowTemplate.Height = 21;
			this.dataGridViewUpdateList_All.Size = new System.Drawing.Size(634, 40);
			this.dataGridViewUpdateList_All.TabIndex = 2;
			// 
			// labelUpdateList_All
			// 
			this.labelUpdateList_All.AutoSize = true;
			this.labelUpdateList_All.Dock = System.Windows.Forms.DockStyle.Top;
			this.labelUpdateList_All.Location = new System.Drawing.Point(0, 0);
			this.labelUpdateList_All.Name = "labelUpdateList_All";
			this.labelUpdateList_All.Padding = new System.Windows.Forms.Padding(0, 5, 0, 5);
			this.labelUpdateList_All.Size = new System.Drawing.Size(299, 22);
			this.labelUpdateList_All.TabIndex = 1;
			this.labelUpdateList_All.Text = "更新したいセットアップを選択して[更新する]をクリックしてください";
			// 
			// panelUpdateMethod
			// 
			this.panelUpdateMethod.Controls.Add(this.groupBoxUpdateMethod);
			this.panelUpdateMethod.Dock = System.Windows.Forms.DockStyle.Top;
			this.panelUpdateMethod.Location = new System.Drawing.Point(0, 80);
			this.panelUpdateMethod.Name = "panelUpdateMethod";
			this.panelUpdateMethod.Padding = new System.Windows.Forms.Padding(0, 8, 0, 0);
			this.panelUpdateMethod.Size = new System.Drawing.Size(634, 90);
			this.panelUpdateMethod.TabIndex = 3;
			// 
			// groupBoxUpdateMethod
			// 
			this.groupBoxUpdateMethod.Controls.Add(this.radioButtonUpdate_Old);
			this.groupBoxUpdateMethod.Controls.Add(this.radioButtonUpdate_Resources);
			this.groupBoxUpdateMethod.Controls.Add(this.radioButtonUpdate_All);
			this.groupBoxUpdateMethod.Dock = System.Windows.Forms.DockStyle.Fill;
			this.groupBoxUpdateMethod.Location = new System.Drawing.Point(0, 8);
			this.groupBoxUpdateMethod.Name = "groupBoxUpdateMethod";
			this.groupBoxUpdateMethod.Padding = new System.Windows.Forms.Padding(5, 2, 5, 2);
			this.groupBoxUpdateMethod.Size = new System.Drawing.Size(634, 82);
			this.groupBoxUpdateMethod.TabIndex = 1;
			this.groupBoxUpdateMethod.TabStop = false;
			this.groupBoxUpdateMethod.Text = "更新方法";
			// 
			// radioButtonUpdate_Old
			// 
			this.radioButtonUpdate_Old.AutoSize = true;
			this.radioButtonUpdate_Old.Dock = System.Windows.Forms.DockStyle.Top;
			this.radioButtonUpdate_Old.Location = new System.Drawing.Point(5, 56);
			this.radioButtonUpdate_Old.Name = "radioButtonUpdate_Old";
			this.radioButtonUpdate_Old.Padding = new System.Windows.Forms.Padding(0, 5, 0, 0);
			this.radioButtonUpdate_Old.Size = new System.Drawing.Size(624, 21);
			this.radioButtonUpdate_Old.TabIndex = 3;
			this.radioButtonUpdate_Old.Text = "radioButton3";
			this.radioButtonUpdate_Old.UseVisualStyleBackColor = true;
			// 
			// radioButtonUpdate_Resources
			// 
			this.radioButtonUpdate_Resources.AutoSize = true;
			this.radioButtonUpdate_Resources.Dock = System.Windows.Forms.DockStyle.Top;
			this.radioButtonUpdate_Resources.Location = new System.Drawing.Point(5, 35);
			this.radioButtonUpdate_Resources.Name = "radioButtonUpdate_Resources";
			this.radioButtonUpdate_Resources.Padding = new System.Windows.Forms.Padding(0, 5, 0, 0);
			this.radioButtonUpdate_Resources.Size = new System.Drawing.Size(624, 21);
			this.radioButtonUpdate_Resources.TabIndex = 2;
			this.radioButtonUpdate_Resources.Text = "radioButton2";
			this.radioButtonUpdate_Resources.UseVisualStyleBackColor = true;
			// 
			// radioButtonUpdate_All
			// 
			this.radioButtonUpdate_All.AutoSize = true;
			this.radioButtonUpdate_All.Dock = System.Windows.Forms.DockStyle.Top;
			this.radioButtonUpdate_All.Location = new System.Drawing.Point(5, 14);
			this.radioButtonUpdate_All.Name = "radioButtonUpdate_All";
			this.radioButtonUpdate_All.Padding = new System.Windows.Forms.Padding(0, 5, 0, 0);
			this.radioButtonUpdate_All.Size = new System.Drawing.Size(624, 21);
			this.radioButtonUpdate_All.TabIndex = 1;
			this.radioButtonUpdate_All.Text = "radioButton1";
			this.radioButtonUpdate_All.UseVisualStyleBackColor = true;
			// 
			// panelAppInfo
			// 
			this.panelAppInfo.Controls.Add(this.groupBoxAppInfo);
			this.panelAppInfo.Dock = System.Windows.Forms.DockStyle.Top;
			this.panelAppInfo.Location = new System.Drawing.Point(0, 35);
			this.panelAppInfo.Name = "panelAppInfo";
			this.panelAppInfo.Padding = new System.Windows.Forms.Padding(0, 8, 0, 0);
			this.panelAppInfo.Size = new System.Drawing.Size(634, 45);
			this.panelAppInfo.TabIndex = 1;
			// 
			// groupBoxAppInfo
			// 
			this.groupBoxAppInfo.Controls.Add(this.labelAppInfo);
			this.groupBoxAppInfo.Dock = System.Windows.Forms.DockStyle.Fill;
			this.groupBoxAppInfo.Location = new System.Drawing.Point(0, 8);
			this.groupBoxAppInfo.Name = "groupBoxAppInfo";
			this.groupBoxAppInfo.Padding = new System.Windows.Forms.Padding(5, 5, 5, 3);
			this.groupBoxAppInfo.Size = new System.Drawing.Size(634, 37);
			this.groupBoxAppInfo.TabIndex = 0;
			this.groupBoxAppInfo.TabStop = false;
			this.groupBoxAppInfo.Text = "更新ソフトウェア";
			// 
			// labelAppInfo
			// 
			this.labelAppInfo.AutoSize = true;
			this.labelAppInfo.Dock = System.Windows.Forms.DockStyle.Top;
			this.labelAppInfo.Location = new System.Drawing.Point(5, 17);
			this.labelAppInfo.Name = "labelAppInfo";
			this.labelAppInfo.Size = new System.Drawing.Size(0, 12);
			this.labelAppInfo.TabIndex = 0;
			// 
			// panelMessage
			// 
			this.panelMessage.Controls.Add(this.labelMessage);
			this.panelMessage.Dock = System.Windows.Forms.DockStyle.Top;
			this.panelMessage.Location = new System.Drawing.Point(0, 0);
			this.panelMessage.Name = "panelMessage";
			this.panelMessage.Size = new System.Drawing.Size(634, 35);
			this.panelMessage.TabIndex = 2;
			// 
			// labelMessage
			// 
			this.labelMessage.AutoSize = true;
			this.labelMessage.Dock = System.Windows.Forms.DockStyle.Top;
			this.labelMessage.Location = new System.Drawing.Point(0, 0);
			this.labelMessage.Name = "labelMessage";
			this.labelMessage.Size = new System.Drawing.Size(316, 12);
			this.labelMessage.TabIndex = 1;
			this.labelMessage.Text = "更新方法を選択後、更新データを選択して更新実行してください。";
			// 
			// panelButton
			// 
			this.panelButton.Controls.Add(this.buttonRefresh);
			this.panelButton.Controls.Add(this.buttonUpdateExec);
			this.panelButton.Controls.Add(this.buttonDebug);
			this.panelButton.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.panelButton.Location = new System.Drawing.Point(15, 452);
			this.panelButton.Name = "panelButton";
			this.panelButton.Padding = new System.Windows.Forms.Padding(0, 10, 0, 0);
			this.panelButton.Size = new System.Drawing.Size(634, 50);
			this.panelButton.TabIndex = 2;
			// 
			// buttonRefresh
			// 
			this.buttonRefresh.Dock = System.Windows.Forms.DockStyle.Left;
			this.buttonRefresh.Location = new System.Drawing.Point(0, 10);
			this.buttonRefresh.Name = "buttonRefresh";
			this.buttonRefresh.Size = new System.Drawing.Size(120, 40);
			this.buttonRefresh.TabIndex = 2;
			this.buttonRefresh.Text = "表示を更新";
			this.buttonRefresh.UseVisualStyleBackColor = true;
			this.buttonRefresh.Click += new System.EventHandler(this.buttonRefresh_Click);
			// 
			// buttonUpdateExec
			// 
			this.buttonUpdateExec.Dock = System.Windows.Forms.DockStyle.Right;
			this.buttonUpdateExec.Location = new System.Drawing.Point(494, 10);
			this.buttonUpdateExec.Name = "buttonUpdateExec";
			this.buttonUpdateExec.Size = new System.Drawing.Size(140, 40);
			this.buttonUpdateExec.TabIndex = 1;
			this.buttonUpdateExec.Text = "更新実行";
			this.buttonUpdateExec.UseVisualStyleBackColor = true;
			this.buttonUpdateExec.Click += new System.EventHandler(this.buttonUpdateExec_Click);
			// 
			// menuStripMain
			// 
			this.menuStripMain.Location = new System.Drawing.Point(0, 0);
			this.menuStripMain.Name = "menuStripMain";
			this.menuStripMain.Size = new System.Drawing.Size(664, 24);
			this.menuStripMain.TabIndex = 4;
			this.menuStripMain.Text = "menuStrip1";
			// 
			// MainForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(664, 541);
			this.Controls.Add(this.panelWindow);
			this.Controls.Add(this.menuStripMain);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MainMenuStrip = this.menuStripMain;
			this.MaximizeBox = false;
			this.Name = "MainForm";
			this.Text = "Form1";
			this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.MainForm_FormClosed);
			this.Shown += new System.EventHandler(this.MainForm_Shown);
			this.panelWindow.ResumeLayout(false);
			this.panelUpdateInfo.ResumeLayout(false);
			this.panelUpdateData.ResumeLayout(false);
			this.groupBoxUpdateData.ResumeLayout(false);
			this.panelUpdateList_Old.ResumeLayout(false);
			this.panelUpdateList_Old.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.dataGridViewUpdateList_Old)).EndInit();
			this.panelUpdateList_Resources.ResumeLayout(false);
			this.panelUpdateList_Resources.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.dataGridViewUpdateList_Resources)).EndInit();
			this.panelUpdateList_All.ResumeLayout(false);
			this.panelUpdateList_All.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.dataGridViewUpdateList_All)).EndInit();
			this.panelUpdateMethod.ResumeLayout(false);
			this.groupBoxUpdateMethod.ResumeLayout(false);
			this.groupBoxUpdateMethod.PerformLayout();
			this.panelAppInfo.ResumeLayout(false);
			this.groupBoxAppInfo.ResumeLayout(false);
			this.groupBoxAppInfo.PerformLayout();
			this.panelMessage.ResumeLayout(false);
			this.panelMessage.PerformLayout();
			this.panelButton.ResumeLayout(false);
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		private System.Windows.Forms.Button buttonDebug;
		private System.Windows.Forms.Panel panelWindow;
		private System.Windows.Forms.Panel panelUpdateInfo;
		private System.Windows.Forms.Panel panelUpdateList_All;
		private System.Windows.Forms.Panel panelButton;
		private System.Windows.Forms.Panel panelMessage;
		private System.Windows.Forms.Panel panelUpdateList_Resources;
		private System.Windows.Forms.DataGridView dataGridViewUpdateList_Resources;
		private System.Windows.Forms.RadioButton radioButtonUpdate_Resources;
		private System.Windows.Forms.Panel panelUpdateList_Old;
		private System.Windows.Forms.DataGridView dataGridViewUpdateList_Old;
		private System.Windows.Forms.RadioButton radioButtonUpdate_Old;
		private System.Windows.Forms.Label labelUpdateList_All;
		private System.Windows.Forms.Label labelUpdateList_Old;
		private System.Windows.Forms.Label labelUpdateList_Resources;
		private System.Windows.Forms.Panel panelUpdateData;
		private System.Windows.Forms.GroupBox groupBoxUpdateData;
		private System.Windows.Forms.Panel panelUpdateMethod;
		private System.Windows.Forms.GroupBox groupBoxUpdateMethod;
		private System.Windows.Forms.Panel panelAppInfo;
		internal System.Windows.Forms.Button buttonUpdateExec;
		private System.Windows.Forms.GroupBox groupBoxAppInfo;
		private System.Windows.Forms.Label labelAppInfo;
		private System.Windows.Forms.Label labelMessage;
		internal System.Windows.Forms.DataGridView dataGridViewUpdateList_All;
		private System.Windows.Forms.MenuStrip menuStripMain;
		public System.Windows.Forms.RadioButton radioButtonUpdate_All;
		internal System.Windows.Forms.Button buttonRefresh;
	}
}
