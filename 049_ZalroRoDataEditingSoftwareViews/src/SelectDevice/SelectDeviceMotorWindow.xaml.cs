/*
 * Code-behind for the motor device-selection dialog: it sets the window title and language on
 * load, runs the import flow from the import button, and restarts the application through
 * MergeUtility when elevation or a language switch is needed. With administrator rights, the
 * import button unpacks a chosen package into a Documents subfolder and runs VersionManage on it
 * under a progress window, then closes or reboots through the view model. Without those rights,
 * RestartForImport hides the window and starts a separate process, and ImportEnded acts on that
 * process's exit code. The language combo handler uses the handleSelection_ flag to ignore the
 * selection events its own reverts cause. The handlers expect the DataContext to be a
 * SelectDeviceMotorViewModel.
 */
using ZalroRo.Application.Controls;
using ZalroRo.Application.Data;
using ZalroRo.Application.Merge;
using ZalroRo.Application.Windows;
using ZalroRo.Application.Xml;
using ZalroRo.Common.Utility;
using ZalroRo.Common.Windows;
using ZalroRo.DataEditingSoftware.ViewModels.SelectDevice;
using ZalroRo.SystemCommon;
using ZalroRoException = ZalroRo.SystemCommon.ZalroRoException;
using System;
using System.Reflection;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.Windows.Data;

namespace ZalroRo.DataEditingSoftware.Views.SelectDevice
{
    /// <summary>
    /// 「デバイス選択（モータ）」ダイアログのViewクラスです。
    /// </summary>
    public partial class SelectDeviceMotorWindow : WindowBase
    {

        /// <summary>
        /// ログイベントIDの定数
        /// </summary>
        private const int LOG_EVENT_ID = 31231;

        /// <summary>
        /// These message strings are looked up once, when the window instance is constructed, so a
        /// later change of display language is not reflected in them until a new instance is
        /// created.
        /// </summary>
        private readonly string MESSAGE_TITLE = LanguageXmlSettings.getValue("softwereNameInfomation");
        private readonly string MESSAGE_RESTART_BY_ADMINISTRATOR = LanguageXmlSettings.getValue("mergeRestartByAdministrator");
        private readonly string MESSAGE_START_DIRECTORY = LanguageXmlSettings.getValue("mergeStartDirectory");
        private readonly string MESSAGE_SELECT_FILES = LanguageXmlSettings.getValue("mergeSelectFiles");
        private readonly string MESSAGE_SELECT_TITLE = LanguageXmlSettings.getValue("mergeSelectTitle");
        private readonly string MESSAGE_END_WARNING = LanguageXmlSettings.getValue("mergeEndWarning");
        private readonly string MESSAGE_FAILE_IMPORT = LanguageXmlSettings.getValue("mergeImportFailedError");
        private readonly string COMMON_DIALOGTITLE = LanguageXmlSettings.getValue("commonDialogTitle");
        private readonly string HELP_FILE_IS_OPENED_MESSAGE = LanguageXmlSettings.getValue("selectDeviceMotorHelpFileIsOpened");


        /// <summary>
        /// 表示言語を切り替える操作を処理する場合True
        /// </summary>
        private bool handleSelection_ = true;

        /// <summary>
        /// 「デバイス選択（モータ）」ダイアログの新しいインスタンスを初期化します。
        /// </summary>
        public SelectDeviceMotorWindow()
        {
            // ResourceUtilityインスタンスのメソッド呼出し
            cm_.SetFunction(ResourceUtility.Function.ALL);
            cm_.SetFileTypeGUI(ResourceUtility.FileType.GUI_SelectDeviceMotor);
            cm_.SetFileTypeVIS(ResourceUtility.FileType.VIS_SelectDeviceMotor);
            this.InitializeComponent();
        }

        /// <summary>
        /// ウィンドウがロードされた時に実行される処理で、タイトルと選択言語を初期化します。
        /// </summary>
        /// <param name="sender">イベント発生元のオブジェクト</param>
        /// <param name="e">イベント引数</param>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // ロード時のバージョン情報
            Version version = Assembly.GetEntryAssembly().GetName().Version;
            this.Title = string.Format(
                "{0}{1}.{2}.{3}{4}",
                LanguageXmlSettings.getValue("selectDeviceTitle1"),
                version.Major,
                version.Minor,
                version.Build,
                LanguageXmlSettings.getValue("selectDeviceTitle2"));

            // A soft cast is used so the load still succeeds if no view model is attached; the
            // language combo is then left as it is.
            SelectDeviceMotorViewModel vm = DataContext as SelectDeviceMotorViewModel;
            if (vm != null)
            {
                // Setting SelectedItem here raises languageSelectComboBox_SelectionChanged; if the
                // combo was cleared during construction, RemovedItems is empty and IsLoaded is
                // already true, so neither branch runs and no restart prompt appears.
                this.languageSelectComboBox.SelectedItem = vm.SwitchLangVm.SelectedLanguage;
            }
        }

        /// <summary>
        /// リストア操作ボタンのクリック時に投げられるイベントの処理を実装します。
        /// </summary>
        /// <param name="sender">イベント発生元のオブジェクト</param>
        /// <param name="e">イベント引数</param>
        private void imoportButton_Click(object sender, RoutedEventArgs e)
        {
            // ボタンの二重押し防止
            if (this.imoportButton.IsEnabled == false)
            { return; }

            // A hard cast is used, so any other DataContext makes this handler throw
            // InvalidCastException.
            SelectDeviceMotorViewModel vm = (SelectDeviceMotorViewModel)this.DataContext;

            // CtrlキーとImportボタンを押した場合にモデルデータ生成へ遷移する
            if (Keyboard.IsKeyDown(Key.LeftCtrl) ||
                Keyboard.IsKeyDown(Key.RightCtrl))
            {
                // The Ctrl shortcut returns before the button is disabled, so it only switches
                // mode and starts no import.
                vm.SwitchImportModeCommand.Execute(null);
                return;
            }

            // The button is disabled before the long-running work; together with the IsEnabled
            // check above, this stops a second click from starting another import, and every
            // return path below re-enables it.
            this.imoportButton.IsEnabled = false;

            // 管理者権限で実行しているかどうか
            if (MergeUtility.IsAdministrator())
            {
                // ヘルプファイルが開いているかを確認
                if (HelpControl.IsRunningHelp())
                {
                    // While the help file is running the import is refused, and the button is
                    // re-enabled because this path returns before the common re-enable at the end.
                    MessageBox.Show(this,
                        HELP_FILE_IS_OPENED_MESSAGE,
                        COMMON_DIALOGTITLE,
                        MessageBoxButton.OK,
                        MessageBoxImage.Warning);
                    this.imoportButton.IsEnabled = true;
                    return;
                }

                // モデルデータ生成モードの場合はマージ処理を実行しない
                if (vm.IsModelDataImportMode)
                {
                    // In model-data mode the view model's command performs the import, so the file
                    // dialog and package handling below are skipped.
                    vm.ImportModelDataCommand.Execute(null);
                    this.imoportButton.IsEnabled = true;
                    return;
                }


                // プログレスバーの宣言
                ProgressReportWindow prw = null;
                try
                {
                    // The device-series selection is cleared before importing, so no series choice
                    // remains selected once the imported data replaces it.
                    controlUnitSeriesComboBox.SelectedIndex = -1;


                    // ファイルオープンダイアログの宣言
                    System.Windows.Forms.OpenFileDialog openFileDialog = new System.Windows.Forms.OpenFileDialog();

                    // ダイアログ設定
                    openFileDialog.InitialDirectory = MESSAGE_START_DIRECTORY;
                    // The filter, start directory and title all come from the language settings,
                    // so their format must follow the OpenFileDialog filter syntax.
                    openFileDialog.Filter = MESSAGE_SELECT_FILES;
                    openFileDialog.Title = MESSAGE_SELECT_TITLE;
                    openFileDialog.RestoreDirectory = true;

                    // ダイアログを開く
                    if (openFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                    {
                        // The wait cursor is reset to null on every later exit from this block
                        // (failure, success and exception), so the window's default cursor comes
                        // back.
                        this.Cursor = Cursors.Wait;

                        if (this.controlUnitSeriesComboBox.SelectedIndex != -1)
                        {
                            this.controlUnitSeriesComboBox.SelectedIndex = -1;
                        }

                        // 取込みファイルパスの取得
                        string file = openFileDialog.FileName;
                        // The package is unpacked under Documents\ZalroRo. This folder is deleted
                        // after both success and failure of the version routine.
                        string temp = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                        // The extraction folder is Documents\ZalroRo, and VersionManage receives
                        // it together with the process's current directory.
                        temp = System.IO.Path.Combine(temp, "ZalroRo");

                        // バージョン取り込みクラスの実行
                        VersionManage version = new VersionManage(System.IO.Directory.GetCurrentDirectory(), temp);


                        // 解凍
                        if (System.IO.Path.GetExtension(file).ToLower().IndexOf("impt") > 0)
                        {
                            // The extension decides both the archive password and whether run or
                            // runInst is used: ".impt" gives IndexOf 1, which is greater than 0,
                            // while ".zip" gives -1 and takes the else branch.
                            ArchiverUtility.DecompressZipToFile(
                            file, temp, "<IMPT_ARCHIVE_PASSWORD>");
                        }
                        else
                        {
                            ArchiverUtility.DecompressZipToFile(
                            file, temp, "<ARCHIVE_PASSWORD>");
                        }

                        // The progress window is created only after decompression, so extraction
                        // runs with just the wait cursor showing.
                        prw = new ProgressReportWindow(this, Visibility.Visible);

                        // インポートの為、プログレスバーの表示領域を変更
                        prw.MaxWidth = prw.MaxWidth * 1.5;
                        // The width and its maximum are both scaled by 1.5, so the widened width
                        // is not clipped by the old maximum.
                        prw.Width = prw.Width * 1.5;

                        // 取込みファイルパスが.imptの場合
                        if (System.IO.Path.GetExtension(file).ToLower().IndexOf("impt") > 0)
                        {

                            // A false result from run undoes the UI state (cursor, progress
                            // window, button), deletes the extraction folder and shows the
                            // import-failed message before returning.
                            if (version.run(prw) == false)
                            {
                                this.Cursor = null;
                                prw.Close();
                                this.imoportButton.IsEnabled = true;
                                version.DeleteDirectory(temp);
                                MessageBox.Show(MESSAGE_FAILE_IMPORT,
                                                MESSAGE_TITLE,
                                                MessageBoxButton.OK,
                                                MessageBoxImage.Error);
                                return;
                            }
                        }
                        // 取込みファイルパスが.impt以外
                        else
                        {

                            // Same failure handling as the .impt branch, but runInst is used for
                            // archives of any other extension.
                            if (version.runInst(prw) == false)
                            {
                                this.Cursor = null;
                                prw.Close();
                                this.imoportButton.IsEnabled = true;
                                version.DeleteDirectory(temp);
                                MessageBox.Show(MESSAGE_FAILE_IMPORT,
                                                MESSAGE_TITLE,
                                                MessageBoxButton.OK,
                                                MessageBoxImage.Error);
                                return;
                            }
                        }

                        this.Cursor = null;
                        // The progress window is closed before the completion message so the
                        // message is not hidden behind it.
                        prw.Close();

                        MessageBox.Show(MESSAGE_END_WARNING,
                                        MESSAGE_TITLE,
                                        MessageBoxButton.OK,
                                        MessageBoxImage.Asterisk);

                        // The extraction folder is deleted only after the user has acknowledged
                        // the completion message.
                        version.DeleteDirectory(temp);

                        // 有効化直後のインポートはHTML表示言語切替を事前実行する
                        if ((GlobalVariableSet.Instance.GetValue(GlobalVariableSet.GlobalKeys.ImportMode) as ImportModes?) == ImportModes.RegularImport)
                        {
                            // The mode is changed to RegularImportInitial before closing, so the
                            // next start sees that this first import has already run.
                            GlobalVariableSet.Instance.SetValue(GlobalVariableSet.GlobalKeys.ImportMode, ImportModes.RegularImportInitial);

                            // 選択言語を反映する為アプリケーションを強制終了させる
                            vm.Close();
                        }
                        else
                        {
                            // IMPORT実施後はIMPORTに失敗していた場合でも再起動処理を行う
                            vm.RebootApplication(string.Empty);
                        }

                    }
                }
                catch (Exception ex)
                {
                    // The progress window may not exist yet if the dialog, decompression or
                    // VersionManage construction threw, so it is closed only when it was created.
                    if (prw != null)
                    {
                        prw.Close();
                    }
                    this.Cursor = null;
                    // Any exception from the import steps is only shown to the user; the
                    // extraction folder is not deleted on this path.
                    MessageBox.Show(ex.Message,
                                    MESSAGE_TITLE,
                                    MessageBoxButton.OK,
                                    MessageBoxImage.Error);
                }
            }
            else
            {
                // Without administrator rights the import runs in a restarted, elevated process,
                // and this window stays hidden until ImportEnded handles the outcome.
                this.RestartForImport(vm);
            }
            // This point is reached after success, cancel, exceptions and the non-administrator
            // path alike, so the button is always re-enabled and focused here.
            this.imoportButton.IsEnabled = true;
            this.imoportButton.Focus();
            e.Handled = true;
        }

        /// <summary>
        /// インポート処理を行うために、再起動を実施します（管理者権限に切り替え）。
        /// </summary>
        /// <param name="vm">対象ViewModelです。</param>
        private void RestartForImport(SelectDeviceMotorViewModel vm)
        {
            // The leading space on the option is needed because MergeUtility receives options as
            // one string; model-data mode swaps in both the prompt text and the "/MODEL_IMPORT"
            // option.
            string options = " /IMPORT";
            string messageKey = MESSAGE_RESTART_BY_ADMINISTRATOR;
            if (vm.IsModelDataImportMode)
            {
                messageKey = LanguageXmlSettings.getValue("restartForModelImportMessage");
                options = " /MODEL_IMPORT";
            }

            // Any answer other than OK leaves the dialog unchanged and starts nothing.
            if (MessageBox.Show(
                messageKey,
                MESSAGE_TITLE,
                MessageBoxButton.OKCancel,
                MessageBoxImage.Warning) != MessageBoxResult.OK)
            {
                return;
            }

            // The series selection is cleared before the window hides, as the in-process import
            // also does.
            this.controlUnitSeriesComboBox.SelectedIndex = -1;

            try
            {
                // 自身のウィンドウを非表示
                Hide();

                // ImportEnded is passed as the callback for the started process's end, and the
                // window is hidden before the process starts so it is not used meanwhile.
                MergeUtility.BeginImport(this, ImportEnded, options);
            }
            catch (ZalroRoException ndExp)
            {
                // ログ出力
                Logger.ErrorException(LOG_EVENT_ID, ndExp);
                // エラーを通知
                MessageBox.Show(ndExp.MessageKey);
                // アプリケーションを終了
                vm.Close();

                // On failure the application is closed and this return skips unloading the help
                // host.
                return;
            }

            // ヘルプファイルも閉じる
            this.HelpHost.Unload();
        }

        /// <summary>
        /// インポート中に表示言語を切り替える場合に呼び出されます。
        /// </summary>
        /// <param name="importMode">インポートモード</param>
        private void RestartForSwitchLanguageDuringImport(ImportModes importMode)
        {
            // A hard cast is used; this method runs only from ImportEnded, after the dialog has
            // been in use.
            var vm = (SelectDeviceMotorViewModel)this.DataContext;

            // アプリケーションが終了するまでは設定値を保存しない
            vm.SwitchLangVm.CanSaveUserConfig = false;

            // オプションを指定
            string options = "/SWITCH_LANG";
            // The options build up from "/SWITCH_LANG": RegularImport gives "/SWITCH_LANG
            // /IMPORT", ModelDataImport gives "/SWITCH_LANG /MODEL_IMPORT", and any other mode
            // passes "/SWITCH_LANG" alone.
            if (importMode == ImportModes.RegularImport)
            {
                options += " /IMPORT";
            }
            else if (importMode == ImportModes.ModelDataImport)
            {
                options += " /MODEL_IMPORT";
            }

            // ImportEnded is registered again, so the exit codes of the restarted process are
            // handled by the same dispatch, possibly repeating this method.
            try
            {
                // プロセスの起動
                MergeUtility.BeginImport(this, ImportEnded, options);
            }
            catch (ZalroRoException ndExp)
            {
                // ログ出力
                Logger.ErrorException(LOG_EVENT_ID, ndExp);
                // エラーを通知
                MessageBox.Show(ndExp.MessageKey);
                // アプリケーションを終了
                vm.Close();
            }
        }

        /// <summary>
        /// インポート処理が終了したときに呼ばれます。
        /// </summary>
        /// <param name="sender">System.Diagnostics.Process オブジェクト</param>
        /// <param name="e">イベント引数</param>
        private void ImportEnded(object sender, EventArgs e)
        {
            // The sender is cast directly to Process, so this handler must be attached only to a
            // process's end notification.
            var proc = (System.Diagnostics.Process)sender;

            // UIスレッドで実行
            Dispatcher.BeginInvoke(new Action<int>(exitCode =>
            {
                // This lambda runs on the UI thread via the Dispatcher, which is required because
                // it touches the view model and may show message boxes.
                var vm = (SelectDeviceMotorViewModel)this.DataContext;

                // アプリケーションを再起動しているのでそのまま終了
                if (exitCode == 20000)
                {
                    // Exit code 20000 reboots, 20010 and 20011 restart for a language switch in
                    // regular or model-data import mode, and any other code closes the
                    // application.
                    vm.RebootApplication(string.Empty);
                }
                else if (exitCode == 20010)
                {
                    this.RestartForSwitchLanguageDuringImport(ImportModes.RegularImport);
                }
                else if (exitCode == 20011)
                {
                    this.RestartForSwitchLanguageDuringImport(ImportModes.ModelDataImport);
                }
                else
                {
                    vm.Close();
                }
            }), proc.ExitCode);

            // The exit code is read as the BeginInvoke argument before this Dispose, so the queued
            // lambda never touches the disposed process.
            proc.Dispose();
        }

        /// <summary>
        /// 表示言語の切り替えが行われたときのハンドラです。
        /// </summary>
        private void languageSelectComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // A null view model, such as early in construction, leaves the selection change
            // unhandled and skips resetting the flag.
            SelectDeviceMotorViewModel vm = this.DataContext as SelectDeviceMotorViewModel;
            if (vm == null)
            {
                return;
            }
            // handleSelection_ is false only during the nested event raised by this handler's own
            // SelectedItem assignment, so that event is ignored and its own final line sets the
            // flag back to true.
            if (this.handleSelection_ && (e.AddedItems.Count > 0))
            {
                // Only the first added item is used, since the combo allows a single selection.
                object selectedItem = e.AddedItems[0];

                // 初期化の際を除いてこの条件は常にTrueになるはず
                if (selectedItem != null && e.RemovedItems.Count > 0)
                {
                    // 再起動の確認メッセージを表示
                    string message = LanguageXmlSettings.getValue("selectMotorEncoderRebootSoft");
                    string messageTitle = LanguageXmlSettings.getValue("softwereNameInfomation");
                    // Cancel restores the previous item; the nested event it raises is skipped
                    // because the flag is false, and this early return leaves resetting the flag
                    // to that nested call.
                    if (MessageBox.Show(
                        message, messageTitle,
                        MessageBoxButton.OKCancel, MessageBoxImage.Question) == MessageBoxResult.Cancel)
                    {
                        // OKが押されない場合は選択言語を変更しない
                        ComboBox cb = (ComboBox)sender;
                        this.handleSelection_ = false;
                        cb.SelectedItem = e.RemovedItems.Count > 0 ? e.RemovedItems[0] : null;
                        return;
                    }

                    // The command receives the newly selected item only after the user has
                    // accepted the restart prompt.
                    vm.ChangeDisplayLanguageCommand.Execute(selectedItem);
                }
                // 生成直後の場合は、SelectedItemの初期値を設定してもOKボタンを押さない限り記録しない
                else if (!this.IsLoaded)
                {
                    // An initial selection made before the window loads has no previous item;
                    // clearing it means a value is recorded only when the user later picks one and
                    // confirms.
                    ComboBox cb = (ComboBox)sender;
                    this.handleSelection_ = false;
                    cb.SelectedItem = null;
                }
            }
            this.handleSelection_ = true;
        }

        /// <summary>
        ///  入力チェックエラー時の処理
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void TextBox_ValidationError(object sender, ValidationErrorEventArgs e)
        {
            // Only newly added errors are acted on; removed errors need no work.
            if (e.Action == ValidationErrorEventAction.Added)
            {
                // Errors that do not come from a BindingExpression, such as a MultiBinding, are
                // ignored by the soft cast.
                BindingExpression be = e.Error.BindingInError as BindingExpression;
                if (be != null)
                {
                    // bindingのtargetを更新してキャンセルボタンを押下時のチェック解除を防ぐ
                    be.UpdateTarget();
                }
            }
        }

    }
}
