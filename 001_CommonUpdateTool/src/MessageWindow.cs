using CommonUpdateTool.Const;
using CommonUpdateTool.Properties;
using CommonUpdateTool.Utility;
using System.Drawing;
using System.Windows.Forms;

namespace CommonUpdateTool
{
	/// <summary>
	/// チェックボックス付きメッセージウィンドウ: チェックの状態は設定(UpdateCheckDisabled)に保存する
	/// </summary>
	public class MessageWindow : Form
	{
		public enum MessageButtonType
		{
			YesNo,
		}

		private MessageWindow(string title, string message, string checkText, bool isChecked)
		{
			Label labelMessage = new Label { Location = new Point(12, 12), Size = new Size(376, 60), Text = message };
			CheckBox checkBox = new CheckBox { Location = new Point(12, 76), Size = new Size(376, 24), Text = checkText, Checked = isChecked };
			Button buttonYes = new Button { Location = new Point(232, 108), Size = new Size(75, 25), Text = UtilityResources.GetStringsValue("Func_Yes"), DialogResult = DialogResult.Yes };
			Button buttonNo = new Button { Location = new Point(313, 108), Size = new Size(75, 25), Text = UtilityResources.GetStringsValue("Func_No"), DialogResult = DialogResult.No };
			this.FormClosed += (sender, e) =>
			{
				Settings.Default.UpdateCheckDisabled = checkBox.Checked;
				Settings.Default.Save();
			};
			this.ClientSize = new Size(400, 145);
			this.Controls.AddRange(new Control[] { labelMessage, checkBox, buttonYes, buttonNo });
			this.AcceptButton = buttonYes;
			this.CancelButton = buttonNo;
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.Text = string.IsNullOrEmpty(title) ? ConstCommon.AppName : title;
		}

		public static DialogResult Show(IWin32Window owner, MessageButtonType buttonType, string title, string message, string checkText, bool isChecked)
		{
			using (MessageWindow window = new MessageWindow(title, message, checkText, isChecked))
			{
				return window.ShowDialog(owner);
			}
		}
	}
}
