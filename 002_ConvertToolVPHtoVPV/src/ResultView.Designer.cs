namespace ConvertTool_VPHtoVPV
{
    partial class ResultView
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ResultView));
            this.helpButton = new System.Windows.Forms.Button();
            this.panel1 = new System.Windows.Forms.Panel();
            this.AllButton = new System.Windows.Forms.RadioButton();
            this.InitButton = new System.Windows.Forms.RadioButton();
            this.ProgramButton = new System.Windows.Forms.RadioButton();
            this.NotValueChangeButton = new System.Windows.Forms.RadioButton();
            this.ValueChangeButton = new System.Windows.Forms.RadioButton();
            this.DeleteButton = new System.Windows.Forms.RadioButton();
            this.DataResultGridView = new System.Windows.Forms.DataGridView();
            this.ValueChangeButton_ToolTip = new System.Windows.Forms.ToolTip(this.components);
            this.NotValueChangeButton_ToolTip = new System.Windows.Forms.ToolTip(this.components);
            this.ProgramButton_ToolTip = new System.Windows.Forms.ToolTip(this.components);
            this.InitButton_ToolTip = new System.Windows.Forms.ToolTip(this.components);
            this.AllButton_ToolTip = new System.Windows.Forms.ToolTip(this.components);
            this.panel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.DataResultGridView)).BeginInit();
            this.SuspendLayout();
            // 
            // helpButton
            // 
            this.helpButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.helpButton.BackColor = System.Drawing.Color.White;
            this.helpButton.Enabled = false;
            this.helpButton.FlatAppearance.BorderSize = 0;
            this.helpButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.helpButton.Image = ((System.Drawing.Image)(resources.GetObject("helpButton.Image")));
            this.helpButton.Location = new System.Drawing.Point(866, 10);
            this.helpButton.Name = "helpButton";
            this.helpButton.Size = new System.Drawing.Size(35, 30);
            this.helpButton.TabIndex = 6;
            this.helpButton.TabStop = false;
            this.helpButton.UseVisualStyleBackColor = false;
            this.helpButton.Visible = false;
            this.helpButton.Click += new System.EventHandler(this.helpButton_Click);
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.AllButton);
            this.panel1.Controls.Add(this.InitButton);
            this.panel1.Controls.Add(this.ProgramButton);
            this.panel1.Controls.Add(this.NotValueChangeButton);
            this.panel1.Controls.Add(this.ValueChangeButton);
            this.panel1.Controls.Add(this.DeleteButton);
            this.panel1.Location = new System.Drawing.Point(0, 0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(648, 40);
            this.panel1.TabIndex = 0;
            // 
            // AllButton
            // 
            this.AllButton.Appearance = System.Windows.Forms.Appearance.Button;
            this.AllButton.BackColor = System.Drawing.SystemColors.Control;
            this.AllButton.FlatAppearance.BorderColor = System.Drawing.Color.Black;
            this.AllButton.FlatAppearance.CheckedBackColor = System.Drawing.Color.LightBlue;
            this.AllButton.FlatAppearance.MouseDownBackColor = System.Drawing.Color.LightBlue;
            this.AllButton.FlatAppearance.MouseOverBackColor = System.Drawing.Color.LightBlue;
            this.AllButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.AllButton.Location = new System.Drawing.Point(516, 0);
            this.AllButton.Name = "AllButton";
            this.AllButton.Size = new System.Drawing.Size(130, 40);
            this.AllButton.TabIndex = 5;
            this.AllButton.Text = "AllButton";
            this.AllButton.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.AllButton.UseVisualStyleBackColor = false;
            this.AllButton.Click += new System.EventHandler(this.AllButton_Click);
            // 
            // InitButton
            // 
            this.InitButton.Appearance = System.Windows.Forms.Appearance.Button;
            this.InitButton.BackColor = System.Drawing.SystemColors.Control;
            this.InitButton.FlatAppearance.BorderColor = System.Drawing.Color.Black;
            this.InitButton.FlatAppearance.CheckedBackColor = System.Drawing.Color.LightBlue;
            this.InitButton.FlatAppearance.MouseDownBackColor = System.Drawing.Color.LightBlue;
            this.InitButton.FlatAppearance.MouseOverBackColor = System.Drawing.Color.LightBlue;
            this.InitButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.InitButton.Location = new System.Drawing.Point(387, 0);
            this.InitButton.Name = "InitButton";
            this.InitButton.Size = new System.Drawing.Size(130, 40);
            this.InitButton.TabIndex = 4;
            this.InitButton.Text = "InitButton";
            this.InitButton.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.InitButton.UseVisualStyleBackColor = false;
            this.InitButton.Click += new System.EventHandler(this.InitButton_Click);
            // 
            // ProgramButton
            // 
            this.ProgramButton.Appearance = System.Windows.Forms.Appearance.Button;
            this.ProgramButton.BackColor = System.Drawing.SystemColors.Control;
            this.ProgramButton.FlatAppearance.BorderColor = System.Drawing.Color.Black;
            this.ProgramButton.FlatAppearance.CheckedBackColor = System.Drawing.Color.LightBlue;
            this.ProgramButton.FlatAppearance.MouseDownBackColor = System.Drawing.Color.LightBlue;
            this.ProgramButton.FlatAppearance.MouseOverBackColor = System.Drawing.Color.LightBlue;
            this.ProgramButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.ProgramButton.Location = new System.Drawing.Point(258, 0);
            this.ProgramButton.Name = "ProgramButton";
            this.ProgramButton.Size = new System.Drawing.Size(130, 40);
            this.ProgramButton.TabIndex = 3;
            this.ProgramButton.Text = "radioButton3";
            this.ProgramButton.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.ProgramButton.UseVisualStyleBackColor = false;
            this.ProgramButton.Click += new System.EventHandler(this.ProgramButton_Click);
            // 
            // NotValueChangeButton
            // 
            this.NotValueChangeButton.Appearance = System.Windows.Forms.Appearance.Button;
            this.NotValueChangeButton.BackColor = System.Drawing.Color.White;
            this.NotValueChangeButton.FlatAppearance.BorderColor = System.Drawing.Color.Black;
            this.NotValueChangeButton.FlatAppearance.CheckedBackColor = System.Drawing.Color.LightBlue;
            this.NotValueChangeButton.FlatAppearance.MouseDownBackColor = System.Drawing.Color.LightBlue;
            this.NotValueChangeButton.FlatAppearance.MouseOverBackColor = System.Drawing.Color.LightBlue;
            this.NotValueChangeButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.NotValueChangeButton.Location = new System.Drawing.Point(0, 0);
            this.NotValueChangeButton.Name = "NotValueChangeButton";
            this.NotValueChangeButton.Size = new System.Drawing.Size(130, 40);
            this.NotValueChangeButton.TabIndex = 1;
            this.NotValueChangeButton.Text = "radioButton1";
            this.NotValueChangeButton.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.NotValueChangeButton.UseVisualStyleBackColor = false;
            this.NotValueChangeButton.Click += new System.EventHandler(this.NotValueChangeButton_Click);
            // 
            // ValueChangeButton
            // 
            this.ValueChangeButton.Appearance = System.Windows.Forms.Appearance.Button;
            this.ValueChangeButton.BackColor = System.Drawing.SystemColors.Control;
            this.ValueChangeButton.FlatAppearance.BorderColor = System.Drawing.Color.Black;
            this.ValueChangeButton.FlatAppearance.CheckedBackColor = System.Drawing.Color.LightBlue;
            this.ValueChangeButton.FlatAppearance.MouseDownBackColor = System.Drawing.Color.LightBlue;
            this.ValueChangeButton.FlatAppearance.MouseOverBackColor = System.Drawing.Color.LightBlue;
            this.ValueChangeButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.ValueChangeButton.Location = new System.Drawing.Point(129, 0);
            this.ValueChangeButton.Name = "ValueChangeButton";
            this.ValueChangeButton.Size = new System.Drawing.Size(130, 40);
            this.ValueChangeButton.TabIndex = 2;
            this.ValueChangeButton.Text = "radioButton2";
            this.ValueChangeButton.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.ValueChangeButton.UseVisualStyleBackColor = false;
            this.ValueChangeButton.Click += new System.EventHandler(this.ValueChangeButton_Click);
            // 
            // DeleteButton
            // 
            this.DeleteButton.Appearance = System.Windows.Forms.Appearance.Button;
            this.DeleteButton.BackColor = System.Drawing.SystemColors.Control;
            this.DeleteButton.Location = new System.Drawing.Point(0, 0);
            this.DeleteButton.Name = "DeleteButton";
            this.DeleteButton.Size = new System.Drawing.Size(130, 40);
            this.DeleteButton.TabIndex = 4;
            this.DeleteButton.TabStop = true;
            this.DeleteButton.Text = "DeleteButton";
            this.DeleteButton.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.DeleteButton.UseVisualStyleBackColor = false;
            // 
            // DataResultGridView
            // 
            this.DataResultGridView.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
            this.DataResultGridView.BackgroundColor = System.Drawing.SystemColors.Control;
            this.DataResultGridView.ColumnHeadersHeight = 25;
            this.DataResultGridView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
            this.DataResultGridView.Location = new System.Drawing.Point(0, 46);
            this.DataResultGridView.Name = "DataResultGridView";
            this.DataResultGridView.RowTemplate.Height = 21;
            this.DataResultGridView.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.DataResultGridView.Size = new System.Drawing.Size(901, 415);
            this.DataResultGridView.TabIndex = 0;
            this.DataResultGridView.TabStop = false;
            // 
            // ResultView
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(901, 461);
            this.Controls.Add(this.DataResultGridView);
            this.Controls.Add(this.helpButton);
            this.Controls.Add(this.panel1);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.KeyPreview = true;
            this.MinimumSize = new System.Drawing.Size(867, 500);
            this.Name = "ResultView";
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "ResultView";
            this.Load += new System.EventHandler(this.ResultView_Load);
            this.Shown += new System.EventHandler(this.ResultView_Shown);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.ResultView_KeyDown);
            this.panel1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.DataResultGridView)).EndInit();
            this.ResumeLayout(false);

        }

        private System.Windows.Forms.Button helpButton;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.RadioButton AllButton;
        private System.Windows.Forms.RadioButton InitButton;
        private System.Windows.Forms.RadioButton ProgramButton;
        private System.Windows.Forms.RadioButton DeleteButton;
        private System.Windows.Forms.RadioButton NotValueChangeButton;
        private System.Windows.Forms.RadioButton ValueChangeButton;
        private System.Windows.Forms.DataGridView DataResultGridView;
        private System.Windows.Forms.ToolTip ValueChangeButton_ToolTip;
        private System.Windows.Forms.ToolTip NotValueChangeButton_ToolTip;
        private System.Windows.Forms.ToolTip ProgramButton_ToolTip;
        private System.Windows.Forms.ToolTip InitButton_ToolTip;
        private System.Windows.Forms.ToolTip AllButton_ToolTip;
    }
}
