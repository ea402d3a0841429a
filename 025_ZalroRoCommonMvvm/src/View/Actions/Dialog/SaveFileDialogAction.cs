/*
 * Saves files: it creates a SaveFileDialog with a SelectSaveFileNotification as the fallback. Its
 * only extra setting, OverwritePrompt, is taken from the notification alone, because this action
 * has no property for it.
 */
using System.Windows.Forms;
using ZalroRo.Common.Mvvm.Interactivity.InteractionRequest;

namespace ZalroRo.Common.Mvvm.View.Actions.Dialog
{
	/// <summary>
	/// SaveFileDialog を表示する TriggerAction。
	/// </summary>
	public class SaveFileDialogAction : FileDialogAction
	{
		protected override FileDialog GetFileDialog()
		{
			return new SaveFileDialog();
		}

		protected override SelectFileNotification GetNotification()
		{
			return new SelectSaveFileNotification();
		}

		protected override void ApplyMessagePropertyeValues(SelectFileNotification n, FileDialog dlg)
		{
			var notification = n as SelectSaveFileNotification;
			var saveDlg = dlg as SaveFileDialog;
			// Applied only when the notification is the save subtype and its value is set;
			// otherwise the dialog's default prompt setting stays.
			if (notification?.OverwritePrompt != null) saveDlg.OverwritePrompt = notification.OverwritePrompt.Value;
			base.ApplyMessagePropertyeValues(n, dlg);
		}

		/// <summary>
		/// Adds nothing to the copy-back, so OverwritePrompt is not written back to the
		/// notification.
		/// </summary>
		protected override void ApplyDialogPropertyValues(SelectFileNotification n, FileDialog dlg)
		{
			base.ApplyDialogPropertyValues(n, dlg);
		}
	}
}
