/*
 * Shows a Windows Forms file dialog when the action fires, and returns the user's choice through
 * the notification that triggered it. Each dialog setting is resolved by a fallback chain: the
 * notification's value first, then this action's bindable property, then the dialog's own value.
 * Subclasses supply the concrete dialog and a fallback notification. OnInvoked configures the
 * dialog, shows it, and on acceptance copies the dialog's final state back into the notification.
 * The nullable property types let an unset value fall through to the next source in the chain.
 */
using System.Windows.Forms;
using ZalroRo.Common.Mvvm.Interactivity.InteractionRequest;
using DependencyProperty = System.Windows.DependencyProperty;
using UIPropertyMetadata = System.Windows.PropertyMetadata;

namespace ZalroRo.Common.Mvvm.View.Actions.Dialog
{
	/// <summary>
	/// ファイルダイアログを表示する TriggerAction の基本クラス。
	/// </summary>
	public abstract class FileDialogAction : DispatcherTriggerAction
	{
		/// <summary>
		/// 対象ファイルを取得するためのダイアログを取得します。
		/// </summary>
		/// <returns>ファイルダイアログ。</returns>
		protected abstract FileDialog GetFileDialog();

		/// <summary>
		/// Supplies the notification used when the invoking notification is not a
		/// SelectFileNotification; settings and results then go into this new object rather than
		/// into the caller's notification.
		/// </summary>
		protected abstract SelectFileNotification GetNotification();

		/// <summary>
		/// ダイアログのタイトルを取得または設定します。
		/// </summary>
		public string Title
		{
			get => (string) this.GetValue(TitleProperty);
			set => this.SetValue(TitleProperty, value);
		}

		/// <summary>
		/// ユーザーが拡張子を指定しないときのダイアログボックスの動作を示す値が有効かどうかを取得または設定します。
		/// </summary>
		public bool? AddExtension
		{
			// Null means "not set", so the value from the notification or the dialog's own default
			// is used instead; the other nullable properties below behave the same way.
			get => (bool?) this.GetValue(AddExtensionProperty);
			set => this.SetValue(AddExtensionProperty, value);
		}

		/// <summary>
		/// ダイアログボックスが存在しないファイル名が指定されたときに、警告を表示するかどうかを取得または設定します。
		/// </summary>
		public bool? CheckFileExists
		{
			get => (bool?) this.GetValue(CheckFileExistsProperty);
			set => this.SetValue(CheckFileExistsProperty, value);
		}

		/// <summary>
		/// ダイアログボックスが存在しないパスが指定されたときに、警告を表示するかどうかを取得または設定します。
		/// </summary>
		public bool? CheckPathExists
		{
			get => (bool?) this.GetValue(CheckPathExistsProperty);
			set => this.SetValue(CheckPathExistsProperty, value);
		}

		/// <summary>
		/// ユーザーがファイル名のなかに拡張子を指定していない場合にダイアログボックスで使用される規定値の拡張子を取得または設定します。
		/// </summary>
		public string DefaultExt
		{
			get => (string) this.GetValue(DefaultExtProperty);
			set => this.SetValue(DefaultExtProperty, value);
		}

		/// <summary>
		/// ダイアログ ボックスがショートカットの参照先を返すかどうかを示す値を取得または設定します。
		/// </summary>
		public bool? DereferenceLinks
		{
			get => (bool?) this.GetValue(DereferenceLinksProperty);
			set => this.SetValue(DereferenceLinksProperty, value);
		}

		/// <summary>
		/// ユーザーが選択したファイルの完全なパスを含む文字列のファイル名を取得または設定します。
		/// </summary>
		public string FileName
		{
			get => (string) this.GetValue(FileNameProperty);
			set => this.SetValue(FileNameProperty, value);
		}

		/// <summary>
		/// ダイアログのすべての選択したファイルのファイル名を指定する文字列の配列を取得または設定します。
		/// </summary>
		public string[] FileNames
		{
			get => (string[]) this.GetValue(FileNamesProperty);
			set => this.SetValue(FileNamesProperty, value);
		}

		/// <summary>
		/// 現在の Fileter の設定を取得または設定します。
		/// </summary>
		public string Fileter
		{
			// Feeds the dialog's Filter property, but only when the notification's Filter is null;
			// XAML must use the name Fileter.
			get => (string) this.GetValue(FileterProperty);
			set => this.SetValue(FileterProperty, value);
		}

		/// <summary>
		/// ダイアログボックスのファイルフィルタで現在選択されているフィルタのインデックスを取得または設定します。
		/// </summary>
		public int? FilterIndex
		{
			get => (int?) this.GetValue(FilterIndexProperty);
			set => this.SetValue(FilterIndexProperty, value);
		}

		/// <summary>
		/// ダイアログボックスで最初に表示されるディレクトリを取得または設定します。
		/// </summary>
		public string InitialDirectory
		{
			get => (string) this.GetValue(InitialDirectoryProperty);
			set => this.SetValue(InitialDirectoryProperty, value);
		}

		/// <summary>
		/// ダイアログボックスを開く前に現在のフォルダを復元するかどうかを示す値を取得または設定します。
		/// </summary>
		public bool? RestoreDirectory
		{
			get => (bool?) this.GetValue(RestoreDirectoryProperty);
			set => this.SetValue(RestoreDirectoryProperty, value);
		}

		/// <summary>
		/// ダイアログ ボックスにファイル名の入力を求められたときにエラー メッセージを表示するかどうかを示す値を取得または設定します。
		/// </summary>
		public bool? ValidateNames
		{
			get => (bool?) this.GetValue(ValidateNamesProperty);
			set => this.SetValue(ValidateNamesProperty, value);
		}

		/// <summary>
		/// ダイアログのタグを取得または設定します。
		/// </summary>
		public object Tag
		{
			get => this.GetValue(TagProperty);
			set => this.SetValue(TagProperty, value);
		}

		/// <summary>
		/// Settings must be applied before ShowDialog, because the modal call blocks until the user
		/// closes the dialog. Copy-back happens only after the dialog closes.
		/// </summary>
		protected override void OnInvoked(InteractionRequestNotification n)
		{
			// A notification of the wrong type is replaced by the subclass's fallback, so the
			// later steps still have an object to read from and write to.
			var notification = n as SelectFileNotification ?? this.GetNotification();
			var dlg = this.GetFileDialog();

			this.ApplyMessagePropertyeValues(notification, dlg);

			// Only Cancel counts as a rejection; any other result, such as OK, is treated as
			// accepted and its values are copied back.
			if (dlg.ShowDialog() == DialogResult.Cancel)
			{
				// A cancelled dialog leaves the notification's other values as they were before
				// the dialog opened.
				if (notification != null) notification.Confirmed = false;
				return;
			}

			// Confirmed is set before the copy-back, so the requester sees true together with the
			// selected file names.
			notification.Confirmed = true;
			this.ApplyDialogPropertyValues(notification, dlg);
		}

		/// <summary>
		/// For each setting, a non-null notification value wins, then this action's property, and
		/// otherwise the dialog keeps its current value. Example: n.CheckFileExists is null and
		/// this.CheckFileExists is false, so the dialog gets false even if its default is true. If
		/// n.CheckFileExists is true, it gets true whatever the action says.
		/// </summary>
		protected virtual void ApplyMessagePropertyeValues(SelectFileNotification n, FileDialog dlg)
		{
			dlg.Title = n.Title ?? this.Title ?? dlg.Title;
			dlg.AddExtension = n.AddExtension ?? this.AddExtension ?? dlg.AddExtension;
			dlg.CheckFileExists = n.CheckFileExists ?? this.CheckFileExists ?? dlg.CheckFileExists;
			dlg.CheckPathExists = n.CheckPathExists ?? this.CheckPathExists ?? dlg.CheckPathExists;
			dlg.DefaultExt = n.DefaultExt ?? this.DefaultExt ?? dlg.DefaultExt;
			dlg.DereferenceLinks = n.DereferenceLinks ?? this.DereferenceLinks ?? dlg.DereferenceLinks;
			dlg.Filter = n.Filter ?? this.Fileter ?? dlg.Filter;
			dlg.FilterIndex = n.FilterIndex ?? this.FilterIndex ?? dlg.FilterIndex;
			dlg.InitialDirectory = n.InitialDirectory ?? this.InitialDirectory ?? dlg.InitialDirectory;
			dlg.RestoreDirectory = n.RestoreDirectory ?? this.RestoreDirectory ?? dlg.RestoreDirectory;
			dlg.ValidateNames = n.ValidateNames ?? this.ValidateNames ?? dlg.ValidateNames;
			dlg.Tag = n.Tag ?? this.Tag ?? dlg.Tag;
			// The file name comes only from the notification, and only when it is non-empty;
			// otherwise the dialog keeps its default file name.
			if (!string.IsNullOrEmpty(n.FileName)) dlg.FileName = n.FileName;
		}

		/// <summary>
		/// Copies every setting back, including FileName and FileNames, so the requester can read
		/// both the chosen files and any settings the dialog changed. Subclass overrides add their
		/// own fields and then call this method.
		/// </summary>
		protected virtual void ApplyDialogPropertyValues(SelectFileNotification n, FileDialog dlg)
		{
			if (n != null)
			{
				n.AddExtension = dlg.AddExtension;
				n.CheckFileExists = dlg.CheckFileExists;
				n.CheckPathExists = dlg.CheckPathExists;
				n.DefaultExt = dlg.DefaultExt;
				n.DereferenceLinks = dlg.DereferenceLinks;
				n.FileName = dlg.FileName;
				n.FileNames = dlg.FileNames;
				n.Filter = dlg.Filter;
				n.FilterIndex = dlg.FilterIndex;
				n.InitialDirectory = dlg.InitialDirectory;
				n.RestoreDirectory = dlg.RestoreDirectory;
				n.Tag = dlg.Tag;
				n.Title = dlg.Title;
				n.ValidateNames = dlg.ValidateNames;
			}
		}

		/// <summary>
		/// Registered with no default value, so GetValue returns null until the property is set,
		/// which is what lets the fallback chain skip it.
		/// </summary>
		private static readonly DependencyProperty TitleProperty = DependencyProperty.Register("Title", typeof (string), typeof (FileDialogAction), new UIPropertyMetadata());
		private static readonly DependencyProperty AddExtensionProperty = DependencyProperty.Register("AddExtension", typeof (bool?), typeof (FileDialogAction), new UIPropertyMetadata());
		private static readonly DependencyProperty CheckFileExistsProperty = DependencyProperty.Register("CheckFileExists", typeof (bool?), typeof (FileDialogAction), new UIPropertyMetadata());
		private static readonly DependencyProperty CheckPathExistsProperty = DependencyProperty.Register("CheckPathExists", typeof (bool?), typeof (FileDialogAction), new UIPropertyMetadata());
		private static readonly DependencyProperty DefaultExtProperty = DependencyProperty.Register("DefaultExt", typeof (string), typeof (FileDialogAction), new UIPropertyMetadata());
		private static readonly DependencyProperty DereferenceLinksProperty = DependencyProperty.Register("DereferenceLinks", typeof (bool?), typeof (FileDialogAction), new UIPropertyMetadata());
		private static readonly DependencyProperty FileNameProperty = DependencyProperty.Register("FileName", typeof (string), typeof (FileDialogAction), new UIPropertyMetadata());
		private static readonly DependencyProperty FileNamesProperty = DependencyProperty.Register("FileNames", typeof (string[]), typeof (FileDialogAction), new UIPropertyMetadata());
		/// <summary>
		/// Registered under the name Fileter, which is the name that bindings must use.
		/// </summary>
		private static readonly DependencyProperty FileterProperty = DependencyProperty.Register("Fileter", typeof (string), typeof (FileDialogAction), new UIPropertyMetadata());
		private static readonly DependencyProperty FilterIndexProperty = DependencyProperty.Register("FilterIndex", typeof (int?), typeof (FileDialogAction), new UIPropertyMetadata());
		private static readonly DependencyProperty InitialDirectoryProperty = DependencyProperty.Register("InitialDirectory", typeof (string), typeof (FileDialogAction), new UIPropertyMetadata());
		private static readonly DependencyProperty RestoreDirectoryProperty = DependencyProperty.Register("RestoreDirectory", typeof (bool?), typeof (FileDialogAction), new UIPropertyMetadata());
		private static readonly DependencyProperty ValidateNamesProperty = DependencyProperty.Register("ValidateNames", typeof (bool?), typeof (FileDialogAction), new UIPropertyMetadata());
		private static readonly DependencyProperty TagProperty = DependencyProperty.Register("Tag", typeof (object), typeof (FileDialogAction), new UIPropertyMetadata());
	}
}
