using CommonUpdateTool.Const;
using CommonUpdateTool.Utility;
using System.Drawing;
using System.Windows.Forms;

namespace CommonUpdateTool
{
	/// <summary>
	/// バージョン情報フォーム
	/// </summary>
	public class VersionInfoForm : Form
	{
		public VersionInfoForm()
		{
			Label labelInfo = new Label { Location = new Point(12, 12), Size = new Size(296, 60), Text = ConstCommon.AppName + "\r\nVersion " + ConstCommon.SoftwareVersion + "\r\n" + ConstCommon.Copyright };
			Button buttonOk = new Button { Location = new Point(233, 80), Size = new Size(75, 25), Text = "OK", DialogResult = DialogResult.OK };
			this.ClientSize = new Size(320, 116);
			this.Controls.Add(labelInfo);
			this.Controls.Add(buttonOk);
			this.AcceptButton = buttonOk;
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.Text = UtilityResources.GetStringsValue("MainMenu_Version");
		}
	}
}
