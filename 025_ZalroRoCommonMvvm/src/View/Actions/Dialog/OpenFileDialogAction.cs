/*
 * Opens files: it creates an OpenFileDialog with a SelectOpenFileNotification as the fallback. It
 * adds three open-only settings to the base class's fallback chain and copies them back after the
 * dialog is accepted. Each override handles its own fields and then defers to the base for the
 * common ones.
 */
using System.Windows.Forms;
using ZalroRo.Common.Mvvm.Interactivity.InteractionRequest;
using DependencyProperty = System.Windows.DependencyProperty;
using UIPropertyMetadata = System.Windows.PropertyMetadata;

namespace ZalroRo.Common.Mvvm.View.Actions.Dialog
{
	/// <summary>
	/// OpenFileDialog を表示する TriggerAction。
	/// </summary>
	public class OpenFileDialogAction : FileDialogAction
	{
		/// <summary>
		/// 複数選択可能かどうかを取得または設定します。
		/// </summary>
		public bool? Multiselect
		{
			get => (bool?) this.GetValue(MultiselectProperty);
			set => this.SetValue(MultiselectProperty, value);
		}

		/// <summary>
		/// 読み取り専用のチェックボックスを確認するかどうかを取得または設定します。
		/// </summary>
		public bool? ReadOnlyChecked
		{
			get => (bool?) this.GetValue(ReadOnlyCheckedProperty);
			set => this.SetValue(ReadOnlyCheckedProperty, value);
		}

		/// <summary>
		/// 読み取り専用のチェックボックスを表示するかどうかを取得または設定します。
		/// </summary>
		public bool? ShowReadOnly
		{
			get => (bool?) this.GetValue(ShowReadOnlyProperty);
			set => this.SetValue(ShowReadOnlyProperty, value);
		}

		/// <summary>
		/// A new dialog is created for each invocation, so no state carries over from one use to
		/// the next.
		/// </summary>
		protected override FileDialog GetFileDialog()
		{
			return new OpenFileDialog();
		}

		protected override SelectFileNotification GetNotification()
		{
			return new SelectOpenFileNotification();
		}

		/// <summary>
		/// If the notification is a plain SelectFileNotification, the null-conditional reads yield
		/// null. The open-only values then come from this action's properties or from the dialog's
		/// defaults. These fields don't overlap with the base fields, so calling base afterwards
		/// changes nothing set here.
		/// </summary>
		protected override void ApplyMessagePropertyeValues(SelectFileNotification n, FileDialog dlg)
		{
			var notification = n as SelectOpenFileNotification;
			var openDlg = dlg as OpenFileDialog;

			openDlg.Multiselect = notification?.Multiselect ?? this.Multiselect ?? openDlg.Multiselect;
			openDlg.ReadOnlyChecked = notification?.ReadOnlyChecked ?? this.ReadOnlyChecked ?? openDlg.ReadOnlyChecked;
			openDlg.ShowReadOnly = notification?.ShowReadOnly ?? this.ShowReadOnly ?? openDlg.ShowReadOnly;
			base.ApplyMessagePropertyeValues(n, dlg);
		}

		protected override void ApplyDialogPropertyValues(SelectFileNotification n, FileDialog dlg)
		{
			var notification = n as SelectOpenFileNotification;
			var openDlg = dlg as OpenFileDialog;
			// The open-only copy-back is skipped when the notification is not the open subtype,
			// but base still copies the common fields.
			if (notification != null)
			{
				notification.Multiselect = openDlg.Multiselect;
				notification.ReadOnlyChecked = openDlg.ReadOnlyChecked;
				notification.ShowReadOnly = openDlg.ShowReadOnly;
			}
			base.ApplyDialogPropertyValues(n, dlg);
		}

		/// <summary>
		/// No default value, so an unset property is null and falls through the fallback chain in
		/// ApplyMessagePropertyeValues.
		/// </summary>
		private static readonly DependencyProperty MultiselectProperty = DependencyProperty.Register("Multiselect", typeof (bool?), typeof (OpenFileDialogAction), new UIPropertyMetadata());
		private static readonly DependencyProperty ReadOnlyCheckedProperty = DependencyProperty.Register("ReadOnlyChecked", typeof (bool?), typeof (OpenFileDialogAction), new UIPropertyMetadata());
		private static readonly DependencyProperty ShowReadOnlyProperty = DependencyProperty.Register("ShowReadOnly", typeof (bool?), typeof (OpenFileDialogAction), new UIPropertyMetadata());
	}
}
