using CommonUpdateTool.Const;
using System;
using System.Drawing;
using System.Windows.Forms;

namespace CommonUpdateTool
{
	/// <summary>
	/// 進捗ウィンドウ
	/// </summary>
	public class ProgressWindow : Form
	{
		private Label labelMessage;
		private Panel panelProgressBar;
		private ProgressBar progressBar;
		private Label labelProgressValue;
		private Button buttonClose;

		public ProgressWindow()
		{
			InitializeComponent();
		}

		public string LabelMessage { set { labelMessage.Text = value; } }
		public bool PanelProgressBar { set { panelProgressBar.Visible = value; } }
		public bool ProgressValueVisible { set { labelProgressValue.Visible = value; } }
		public ProgressBarStyle ProgressBarStyle { set { progressBar.Style = value; } }
		public string ButtonText { set { buttonClose.Text = value; } }
		public bool ButtonVisible { set { buttonClose.Visible = value; } }

		/// <summary>
		/// 進捗率[%]
		/// </summary>
		public int ProgressValueText
		{
			set
			{
				progressBar.Value = value;
				labelProgressValue.Text = value + " %";
			}
		}

		private void InitializeComponent()
		{
			this.labelMessage = new Label { Location = new Point(12, 12), Size = new Size(336, 36) };
			this.progressBar = new ProgressBar { Location = new Point(0, 0), Size = new Size(280, 20), MarqueeAnimationSpeed = 30 };
			this.labelProgressValue = new Label { Location = new Point(286, 3), Size = new Size(50, 18) };
			this.panelProgressBar = new Panel { Location = new Point(12, 52), Size = new Size(336, 24) };
			this.panelProgressBar.Controls.Add(this.progressBar);
			this.panelProgressBar.Controls.Add(this.labelProgressValue);
			this.buttonClose = new Button { Location = new Point(273, 84), Size = new Size(75, 25) };
			// The button closes the window through MainForm.CloseProgress, which lets the window go
			// so the next ShowProgress opens a new one.
			this.buttonClose.Click += async (sender, e) => await MainForm.Instance.CloseProgress();
			this.ClientSize = new Size(360, 118);
			this.Controls.Add(this.labelMessage);
			this.Controls.Add(this.panelProgressBar);
			this.Controls.Add(this.buttonClose);
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.ControlBox = false;
			this.ShowInTaskbar = false;
			this.Text = ConstCommon.AppName;
		}
	}
}
