/*
 * Shows a folder browser rooted at the Desktop, starting from the notification's description and
 * path. Result records whether the user pressed OK. SelectedPath is overwritten only in that case.
 */
using System;
using System.Windows.Forms;
using ZalroRo.Common.Mvvm.Interactivity.InteractionRequest;

namespace ZalroRo.Common.Mvvm.View.Actions.Dialog
{
	/// <summary>
	/// FolderDialog を表示する TriggerAction。
	/// </summary>
	public class OpenFolderDialogAction : DispatcherTriggerAction
	{
		protected override void OnInvoked(InteractionRequestNotification n)
		{
			var notification = n as SelectFolderNotification;
			var dlg = new FolderBrowserDialog();
			dlg.Description = notification.Description;
			dlg.RootFolder = Environment.SpecialFolder.Desktop;
			dlg.SelectedPath = notification.SelectedPath;
			dlg.ShowNewFolderButton = true;

			notification.Result = dlg.ShowDialog() == DialogResult.OK ? true : false;
			if (notification.Result) notification.SelectedPath = dlg.SelectedPath;
			// Confirmed is true even after a cancel, so callers must check Result to tell OK from
			// cancel.
			notification.Confirmed = true;
			dlg.Dispose();
		}
	}
}
