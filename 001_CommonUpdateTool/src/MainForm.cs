/*
 * Runs the main window of an update tool. The constructor parses the first command-line argument
 * as JSON into ArgData, picks the UI language, loads the string files and sets up the controls;
 * once the form is shown, it waits for the pending app-id check, may check for a newer update
 * tool, then acts on the "api" argument. Each network or update step is driven through the shared
 * static CommandExecBase fields (CmdType, CmdStep, DataType, DataList and counters), which must be
 * set before the matching cmdExecCCT or cmdExecUpdate call. A begin step opens the single shared
 * progress window and disables panelWindow; the matching end step re-enables the panel and closes
 * the window.
 */
using CommonUpdateTool.Command;
using CommonUpdateTool.Const;
using CommonUpdateTool.Properties;
using CommonUpdateTool.Utility;
using System;
using System.Collections.Generic;
using System.Data.SqlTypes;
using System.Drawing;
using System.Reflection;
using System.Text.Json;
using System.Threading.Tasks;
using System.Windows.Forms;
using ZalroRo.Common.Command.Command;
using static CommonUpdateTool.Utility.UtilityUpdate;

namespace CommonUpdateTool
{
	/// <summary>
	/// メインフォーム
	/// </summary>
	public partial class MainForm : Form
	{
		// グローバル変数
		public static string OriginalArg;							// コマンド引数
		/// <summary>
		/// Keys read in this file are language, api, app_type and app_version; SetArgsData replaces
		/// the whole dictionary when an argument is present rather than filling the existing one.
		/// </summary>
		public static Dictionary<string, string> ArgData = new();	// モデルデータ

		/// <summary>
		/// Pairs each update-method radio button with its grid; InitSetting rebuilds it and
		/// RefreshUpdateListProc uses it to enable only the grid whose radio button is checked.
		/// </summary>
		public static Dictionary<RadioButton, DataGridView> dataGroup = new();

		/// <summary>
		/// The one progress dialog shared by all steps; null means none is open, and CloseProgress
		/// sets it back to null so the next ShowProgress builds a new one.
		/// </summary>
		private static ProgressWindow progressWin = null;
		/// <summary>
		/// Non-null only while ShowUpdateDetailsForm has a details dialog open; a call made in that
		/// time refreshes the open dialog's data instead of opening a second one.
		/// </summary>
		private static UpdateDetailsForm detailsForm = null;
		private static VersionInfoForm versionForm = null;

		/// <summary>
		/// Set by the constructor and exposed through Instance.
		/// </summary>
		private static MainForm instance = null;
		/// <summary>
		/// Both command objects get this form as f_main in the constructor, before InitSetting may
		/// start a command.
		/// </summary>
		private CommandExecConnect cmdExecCCT = new CommandExecConnect();
		private CommandExecUpdate cmdExecUpdate = new CommandExecUpdate();
		/// <summary>
		/// Starts as an already completed task, so the await in MainForm_Shown returns at once
		/// unless InitSetting replaced it with a running app-id check.
		/// </summary>
		private Task checkAppID = Task.CompletedTask;

		/// <summary>
		/// メインフォーム初期化
		/// </summary>
		public MainForm(string[] args)
		{
			// Arguments are parsed first because the language choice below reads ArgData.
			SetArgsData(args);

			string langCode;
			ArgData.TryGetValue("language", out langCode);

			// Language is chosen in this order: the language argument as given, else ja-JP when
			// the OS locale is ja-JP, else en-US.
			if (!string.IsNullOrEmpty(langCode))
			{
				UtilityResources.SelectedLanguage = langCode;
			}
			else if (UtilityGeneral.GetOSLocaleInfo() == "ja-JP")
			{
				UtilityResources.SelectedLanguage = "ja-JP";
			}
			else
			{
				UtilityResources.SelectedLanguage = "en-US";
			}

			// The string files must be loaded before InitSetting, which fills every caption from
			// GetStringsValue.
			UtilityResources.ReadManageFile();
			UtilityResources.ReadStringsFile(UtilityResources.GetStringsFilePath());

			InitializeComponent();

			cmdExecCCT.f_main = this;
			cmdExecUpdate.f_main = this;
			instance = this;

			InitSetting();
		}
		public static MainForm Instance
		{
			get { return instance; }
		}

		/// <summary>
		/// [MainForm] メインフォームが表示された後に行う処理
		/// </summary>
		private async void MainForm_Shown(object sender, EventArgs e)
		{
			try
			{
				// The app-id check started by InitSetting ends (its reply handled) before any
				// other command or progress window starts.
				await checkAppID;
				bool updateCheckDisabled = Settings.Default.UpdateCheckDisabled;
				string api;
				ArgData.TryGetValue("api", out api);
				// The update-tool check is skipped when it is turned off in settings, or in
				// check_update_list mode, where the window starts minimized and out of the
				// taskbar.
				if (!updateCheckDisabled && api != "check_update_list")
				{
					await CheckUpdateToolBeginProc(true);
				}

				await AutoModeExec();

				Activate();
				BringToFront();

				// Runs even when the check above was skipped; it works only from
				// CommandExecBase.CmdType and CommandExecConnect.updateToolAvailable as the
				// earlier steps left them.
				await CheckUpdateToolEndProc();
			}
			catch (Exception ex)
			{
				// Failures are only logged; the form stays open.
				SaveLog.AddLogInfo("MainForm_Shown", "Exception", "", ex.Message);
			}
		}

		/// <summary>
		/// [MainForm] メインフォームが閉じられた後に行う処理
		/// </summary>
		private void MainForm_FormClosed(object sender, FormClosedEventArgs e)
		{
			try
			{
				SaveLog.SaveLogInfo();
			}
			catch (Exception ex)
			{

				// If saving the log fails during close, an error is shown and CloseApp calls
				// SaveLogInfo once more before Environment.Exit(0).
				MessageBox.Show("Close failed\r\n\r\n*" + ex.Message, ConstCommon.AppName, MessageBoxButtons.OK, MessageBoxIcon.Error);
				MainForm.CloseApp();
			}
		}

		/// <summary>
		/// [更新する] 更新実行
		/// </summary>
		private void buttonUpdateExec_Click(object sender, EventArgs e)
		{
			// The returned task is not awaited, so the handler returns at the first await inside
			// UpdateExecCmdProc and the rest runs later on the UI thread.
			UpdateExecCmdProc();
		}

		/// <summary>
		/// [表示を更新] 更新リスト再表示
		/// </summary>
		private void buttonRefresh_Click(object sender, EventArgs e)
		{
			// The app version is refreshed before the lists are rebuilt from it.
			cmdExecUpdate.UpdateAppVersion();
			RefreshUpdateListProc();
		}

		/// <summary>
		/// [DataGridView] 更新リスト内にある「詳細」有効部分のクリック
		/// </summary>
		private void DataGridView_CellContentClick(object sender, DataGridViewCellEventArgs eventArgs)
		{
			// Every cell content click in the three grids arrives here; ShowUpdateDetailsCmdProc
			// itself decides whether the clicked column is the details column.
			ShowUpdateDetailsCmdProc(eventArgs.RowIndex, eventArgs.ColumnIndex);
		}

		/// <summary>
		/// [メインメニュー] ファイル > 終了
		/// </summary>
		private void MainMenu_Close_Click(object sender, EventArgs e)
		{
			Close();
		}

		/// <summary>
		/// [メインメニュー] ヘルプ > 更新ツールの更新確認
		/// </summary>
		private void MainMenu_Update_Click(object sender, EventArgs e)
		{
			CheckUpdateToolConfirm();
		}

		/// <summary>
		/// [メインメニュー] ヘルプ > バージョン情報
		/// </summary>
		private void MainMenu_Version_Click(object sender, EventArgs e)
		{
			// ShowDialog blocks until the window closes and it is then disposed, so each later
			// menu click creates a fresh window; the else branch only activates an existing,
			// undisposed one.
			if (versionForm == null || versionForm.IsDisposed)
			{
				versionForm = new VersionInfoForm();
				versionForm.Owner = this;
				versionForm.ShowDialog();
				versionForm.Dispose();
			}
			else
			{
				versionForm.Activate();
			}
		}

		/// <summary>
		/// メインフォーム初期設定
		/// </summary>
		private void InitSetting()
		{
			string api;
			ArgData.TryGetValue("api", out api);
			// In check_update_list mode the window stays minimized and hidden from the taskbar;
			// every other mode shows it normally.
			if (api == "check_update_list")
			{
				this.WindowState = FormWindowState.Minimized;
				this.ShowInTaskbar = false;
			}
			else
			{
				this.WindowState = FormWindowState.Normal;
				this.ShowInTaskbar = true;
			}

			// Clears command replies left in UtilityGeneral.CmdReply before any command runs.
			UtilityGeneral.CmdReply.Clear();
			dataGroup.Clear();
			dataGroup[radioButtonUpdate_All] = dataGridViewUpdateList_All;
			dataGroup[radioButtonUpdate_Resources] = dataGridViewUpdateList_Resources;
			dataGroup[radioButtonUpdate_Old] = dataGridViewUpdateList_Old;
			// Moves each list panel entirely above the visible area at Y = -(height + 10); for
			// example, the All panel, 62 high, goes to Y = -72, so no list is visible at this
			// point.
			panelUpdateList_All.Location = new Point(0, 0 - panelUpdateList_All.Height - 10);
			panelUpdateList_Resources.Location = new Point(0, 0 - panelUpdateList_Resources.Height - 10);
			panelUpdateList_Old.Location = new Point(0, 0 - panelUpdateList_Old.Height - 10);

			// Captions come from the loaded string file; the designer texts are only placeholders.
			groupBoxAppInfo.Text = UtilityResources.GetStringsValue("AppGroup_Title");
			groupBoxUpdateMethod.Text = UtilityResources.GetStringsValue("DataGroup_Title");
			groupBoxUpdateData.Text = UtilityResources.GetStringsValue("UpdateList_Title");
			radioButtonUpdate_All.Text = UtilityResources.GetStringsValue("DataGroup_All");
			radioButtonUpdate_Resources.Text = UtilityResources.GetStringsValue("DataGroup_Resources");
			radioButtonUpdate_Old.Text = UtilityResources.GetStringsValue("DataGroup_Old");

			labelUpdateList_All.Text = UtilityResources.GetStringsValue("DataExplain_All");
			labelUpdateList_Resources.Text = UtilityResources.GetStringsValue("DataExplain_Resources");
			labelUpdateList_Old.Text = UtilityResources.GetStringsValue("DataExplain_Old");
			buttonUpdateExec.Text = UtilityResources.GetStringsValue("Func_UpdateExec");
			buttonRefresh.Text = UtilityResources.GetStringsValue("Func_Refresh");
			SetMainMenuStrip();
			// Also sets ConstCommon.AppName, which later message boxes use as their caption.
			GetAssemblyInfo();

			panelUpdateInfo.AutoScroll = true;
			// Resets the shared command state so no step starts from values left by earlier work.
			CommandExecBase.CmdType = 0;
			CommandExecBase.CmdStep = 0;
			CommandExecBase.DataType = "";

			// デバッグ用
			buttonDebug.Visible = false;

			// ヘルプから「更新の確認」の場合は[リストの取得]で対応
			if (!string.IsNullOrEmpty("YOUR_HELP_API_KEY") && api == "show_update_list")
			{
				// Sets the shared state for step 1 of check_appid and starts the check; the
				// constructor cannot await, so the task is kept in checkAppID for MainForm_Shown
				// to await.
				CommandExecBase.CmdType = (int)ConstCmdInfo.ApiType.check_appid;
				CommandExecBase.CmdStep = 1;
				checkAppID = cmdExecCCT.CheckAppIDCmdProc();
			}

			// Clears the batch execution folder at every start.
			UtilityGeneral.DeleteFilesAndDirectory(UtilityResources.GetBatchExecFolderPath());
		}

		/// <summary>
		/// 引数データ設定
		/// </summary>
		private void SetArgsData(string[] args)
		{
			// Resets both values so that a missing or empty argument leaves OriginalArg empty and
			// ArgData with no entries.
			OriginalArg = "";
			ArgData.Clear();

			if (args != null && args.Length != 0 && !string.IsNullOrEmpty(args[0]))
			{
				OriginalArg = args[0];
				// Only OriginalArg gets its double quotes escaped, e.g. {"api":"x"} becomes
				// {\"api\":\"x\"}; ArgData is parsed from the unescaped args[0].
				OriginalArg = OriginalArg.Replace("\"", "\\\"");
				ArgData = UtilityGeneral.GetDictionaryfromJsonString(args[0]);
			}
		}

		/// <summary>
		/// メインメニュー表示
		/// </summary>
		private void SetMainMenuStrip()
		{
			// The menu is built here in code, with texts from the string file and handlers wired
			// to the menu methods above.
			ToolStripMenuItem fileMenu = new ToolStripMenuItem(UtilityResources.GetStringsValue("MainMenu_File"));
			ToolStripMenuItem closeItem = new ToolStripMenuItem(UtilityResources.GetStringsValue("MainMenu_Close"));

			ToolStripMenuItem helpMenu = new ToolStripMenuItem(UtilityResources.GetStringsValue("MainMenu_Help"));
			ToolStripMenuItem updateItem = new ToolStripMenuItem(UtilityResources.GetStringsValue("MainMenu_Update"));
			ToolStripMenuItem versionItem = new ToolStripMenuItem(UtilityResources.GetStringsValue("MainMenu_Version"));

			closeItem.Click += new EventHandler(MainMenu_Close_Click);
			updateItem.Click += new EventHandler(MainMenu_Update_Click);
			versionItem.Click += new EventHandler(MainMenu_Version_Click);

			fileMenu.DropDownItems.Add(closeItem);
			helpMenu.DropDownItems.Add(updateItem);
			helpMenu.DropDownItems.Add(versionItem);
			menuStripMain.Items.Add(fileMenu);
			menuStripMain.Items.Add(helpMenu);
		}

		/// <summary>
		/// アプリケーション情報取得
		/// </summary>
		private void GetAssemblyInfo()
		{
			Assembly assembly = Assembly.GetEntryAssembly();
			this.Text = assembly.GetName().Name;
			ConstCommon.AppName = this.Text;

			Version ver = assembly.GetName().Version;
			ConstCommon.SoftwareVersion = string.Format("{0}.{1}.{2}", ver.Major, ver.Minor, ver.Build);

			object[] attributes = assembly.GetCustomAttributes(typeof(AssemblyCopyrightAttribute), false);
			if (attributes.Length >= 1)
			{
				ConstCommon.Copyright = ((AssemblyCopyrightAttribute)attributes[0]).Copyright;
			}
		}

		/// <summary>
		/// ステータス表示（標準）
		/// </summary>
		public void ShowProgress(string message, bool progBarVisible = true, bool progValueVisible = false, string buttonText = "")
		{
			// An open window is reused and only its properties change; a new one is created and
			// owned by this form.
			bool newWin = false;
			if (progressWin == null)
			{
				progressWin = new ProgressWindow();
				progressWin.Owner = this;
				newWin = true;
			}

			progressWin.LabelMessage = message;
			progressWin.PanelProgressBar = progBarVisible;
			progressWin.ProgressValueVisible = progValueVisible;
			// A shown percentage uses a Blocks bar that UpdateProgress fills; otherwise the bar is
			// Marquee.
			if (progValueVisible)
			{
				progressWin.ProgressBarStyle = ProgressBarStyle.Blocks;
			}
			else
			{
				progressWin.ProgressBarStyle = ProgressBarStyle.Marquee;
			}

			// An empty buttonText hides the window's button.
			if (!string.IsNullOrEmpty(buttonText))
			{
				progressWin.ButtonText = buttonText;
				progressWin.ButtonVisible = true;
			}
			else
			{
				progressWin.ButtonVisible = false;
			}

			// Re-centers over the main form on every call, for reused windows too.
			UtilityGeneral.CenterForm(this, progressWin);

			if (newWin)
			{
				// The new window's ShowDialog is posted through Task.Run and Invoke, so it runs on
				// the UI thread while ShowProgress returns at once; the pool thread stays blocked
				// in Invoke until the dialog closes.
				Task.Run(() => this.Invoke(new Action(() =>
				{
					progressWin.ShowDialog(this);
				})));
			}
		}

		/// <summary>
		/// 進捗率更新
		/// </summary>
		public async Task UpdateProgress(int progressValue)
		{
			if (progressWin != null && !progressWin.IsDisposed)
			{
				// Values above 100 are cut to 100, e.g. 130 shows as 100; lower values are passed
				// on unchanged.
				if (progressValue > 100)
				{
					progressValue = 100;
				}

				await Task.Run(() =>
				{
					// The value is set on the window's own thread, through Invoke when the caller
					// is on another one.
					if (progressWin.InvokeRequired)
					{
						progressWin.Invoke(new Action(() => { progressWin.ProgressValueText = progressValue; }));
					}
					else
					{
						progressWin.ProgressValueText = progressValue;
					}
				});
			}
		}

		/// <summary>
		/// ステータス解除（標準）
		/// </summary>
		public async Task CloseProgress()
		{
			if (progressWin != null && !progressWin.IsDisposed)
			{
				// Closing the window ends the ShowDialog started by ShowProgress, which frees the
				// pool thread waiting in Invoke.
				await Task.Run(() =>
				{
					if (progressWin.InvokeRequired)
					{
						progressWin.Invoke(new Action(() => { progressWin.Close(); }));
					}
					else
					{
						progressWin.Close();
					}
				});

				// Cleared only after the close has run, so the next ShowProgress builds a new
				// window.
				progressWin = null;
			}
		}

		public void ShowUpdateDetailsForm()
		{
			if (detailsForm == null)
			{
				detailsForm = new UpdateDetailsForm();
				detailsForm.Owner = this;
				UtilityGeneral.CenterForm(this, detailsForm);
				// SetUpdateDetailsData returns whether there is anything to show; if it returns
				// false, the form is disposed without being shown.
				bool showDetails = detailsForm.SetUpdateDetailsData();
				if (showDetails)
				{
					this.Invoke(new Action(() =>
					{
						detailsForm.ShowDialog(this);
					}));
				}

				// Runs after the modal dialog closes, so detailsForm is non-null only while it is
				// open.
				detailsForm.Dispose();
				detailsForm = null;
			}
			else
			{
				detailsForm.SetUpdateDetailsData();
			}
		}

		/// <summary>
		/// [共通ウィンドウ] アプリケーションを終了
		/// </summary>
		public static void CloseApp()
		{
			// Saves the log, then ends the process with exit code 0 without going through the
			// normal close path.
			SaveLog.SaveLogInfo();
			Environment.Exit(0);
		}

		/// <summary>
		/// ↓↓ 更新リスト関連処理 ↓↓
		/// </summary>
		private void ShowUpdateListProc()
		{
			// The panel is hidden while the lists are rebuilt and shown again afterwards.
			panelUpdateInfo.Visible = false;

			InitUpdateListProc();
			RefreshUpdateListProc();

			panelUpdateInfo.Visible = true;
		}
		/// <summary>
		/// 更新リスト初期化
		/// </summary>
		private void InitUpdateListProc()
		{
			// Loads update data, sets up the method radio buttons and adds the cell-click handler
			// to all three grids; each call to this method adds the handler once more.
			UtilityUpdate.SetUpdateInfoCloud();
			UtilityUpdate.SetDataGroupSetting(radioButtonUpdate_All, radioButtonUpdate_Resources, radioButtonUpdate_Old);

			dataGridViewUpdateList_All.CellContentClick += DataGridView_CellContentClick;
			dataGridViewUpdateList_Resources.CellContentClick += DataGridView_CellContentClick;
			dataGridViewUpdateList_Old.CellContentClick += DataGridView_CellContentClick;
			labelMessage.Text = UtilityResources.GetStringsValue("Func_Message");
		}

		/// <summary>
		/// 更新リスト反映
		/// </summary>
		private void RefreshUpdateListProc()
		{
			panelUpdateInfo.Visible = false;

			// Fills the three grids; each explanation label is shown only when its grid shows
			// column headers.
			UtilityUpdate.SetUpdateListData(UtilityUpdate.UpdateListindex.UpdateListIndex_All, dataGridViewUpdateList_All);
			UtilityUpdate.SetUpdateListData(UtilityUpdate.UpdateListindex.UpdateListIndex_Resources, dataGridViewUpdateList_Resources);
			UtilityUpdate.SetUpdateListData(UtilityUpdate.UpdateListindex.UpdateListIndex_Old, dataGridViewUpdateList_Old);
			labelUpdateList_All.Visible = dataGridViewUpdateList_All.ColumnHeadersVisible;
			labelUpdateList_Resources.Visible = dataGridViewUpdateList_Resources.ColumnHeadersVisible;
			labelUpdateList_Old.Visible = dataGridViewUpdateList_Old.ColumnHeadersVisible;

			// The All and Old lists work by selected row, so the first row is selected when a list
			// has rows but no selection; the Resources list works by check boxes and is left
			// alone.
			if (dataGridViewUpdateList_All.ColumnHeadersVisible && dataGridViewUpdateList_All.Rows.Count > 0 && dataGridViewUpdateList_All.SelectedRows.Count <= 0)
			{
				dataGridViewUpdateList_All.Rows[0].Selected = true;
			}
			if (dataGridViewUpdateList_Old.ColumnHeadersVisible && dataGridViewUpdateList_Old.Rows.Count > 0 && dataGridViewUpdateList_Old.SelectedRows.Count <= 0)
			{
				dataGridViewUpdateList_Old.Rows[0].Selected = true;
			}

			// Enables only the grid that belongs to the checked radio button.
			UtilityUpdate.SetUpdateListEnabled(dataGroup[radioButtonUpdate_All], radioButtonUpdate_All.Checked);
			UtilityUpdate.SetUpdateListEnabled(dataGroup[radioButtonUpdate_Resources], radioButtonUpdate_Resources.Checked);
			UtilityUpdate.SetUpdateListEnabled(dataGroup[radioButtonUpdate_Old], radioButtonUpdate_Old.Checked);

			ShowAppInfo();

			panelUpdateInfo.Visible = true;
		}

		/// <summary>
		/// アプリケーション情報表示
		/// </summary>
		private void ShowAppInfo()
		{
			string appType;
			ArgData.TryGetValue("app_type", out appType);
			string appVersion;
			ArgData.TryGetValue("app_version", out appVersion);

			// Both values are needed; e.g. app_type "X" with app_version "1.0" shows "X (" + the
			// AppGroup_Version string + "1.0)".
			if (appType == null || appVersion == null)
			{
				labelAppInfo.Text = "";
			}
			else
			{
				labelAppInfo.Text = appType + " (" + UtilityResources.GetStringsValue("AppGroup_Version") + appVersion + ")";
			}
		}

		/// <summary>
		/// [更新する] ボタン使用の有無
		/// </summary>
		public void SetUpdateButtonEnabled(bool enabled)
		{
			buttonUpdateExec.Enabled = enabled;
		}

		/// <summary>
		/// ↓↓ 自動更新処理周り ↓↓
		/// </summary>
		private async Task CheckUpdateToolConfirm()
		{
			try
			{
				// A manual check asks first; the check box in the dialog starts from the
				// UpdateCheckDisabled setting.
				string msgTextConfirm = UtilityResources.GetStringsValue("Msg_CheckUpdateTool_Manual");
				string checkText = UtilityResources.GetStringsValue("Msg_CheckUpdateTool_Enabled");
				bool isChecked = Settings.Default.UpdateCheckDisabled;

				DialogResult result = MessageWindow.Show(this, MessageWindow.MessageButtonType.YesNo, "", msgTextConfirm, checkText, isChecked);
				if (result == DialogResult.Yes)
				{
					await CheckUpdateToolBeginProc(false);
					await CheckUpdateToolEndProc();
				}
			}
			catch (Exception ex)
			{
				SaveLog.AddLogInfo("CheckUpdateToolConfirm", "Exception", "", ex.Message);
			}
		}
		private async Task CheckUpdateToolBeginProc(bool autoUpdate)
		{
			try
			{
				// Results are cleared before the check so that a value left from an earlier check
				// cannot trigger the offer in CheckUpdateToolEndProc.
				CommandExecConnect.updateToolAvailable = "";
				CommandExecConnect.updateToolLatest = "";

				await UpdateExecBeginProc(UtilityResources.GetStringsValue("Msg_CheckUpdateTool_Progress"), true, false, "");
				// The automatic and manual checks use different command types;
				// CheckUpdateToolEndProc reads this to decide whether to report that no update
				// exists.
				if (autoUpdate)
				{
					CommandExecBase.CmdType = UtilityConst.CmdTypeCheckUpdateTool;
				}
				else
				{
					CommandExecBase.CmdType = UtilityConst.CmdTypeGetUpdateToolInfo;
				}
				CommandExecBase.CmdStep = 1;
				await cmdExecCCT.CheckUpdateToolCmdProc();
			}
			catch (Exception ex)
			{
				SaveLog.AddLogInfo("CheckUpdateToolAutoBeginProc", "Exception", "", ex.Message);
			}
		}
		private async Task CheckUpdateToolEndProc()
		{
			try
			{
				string msgTextAvailable = UtilityResources.GetStringsValue("Msg_CheckUpdateTool_Exist");
				string checkText = UtilityResources.GetStringsValue("Msg_CheckUpdateTool_Enabled");
				string msgTextNotAvailable = "";
				bool isChecked = Settings.Default.UpdateCheckDisabled;

				// Only the manual type gets the "not exist" message; after an automatic check,
				// nothing is shown when no update is found.
				int cmdType = CommandExecBase.CmdType;
				if (cmdType == UtilityConst.CmdTypeCheckUpdateTool)
				{
					// do nothing
				}
				else if (cmdType == UtilityConst.CmdTypeGetUpdateToolInfo)
				{
					msgTextNotAvailable = UtilityResources.GetStringsValue("Msg_CheckUpdateTool_NotExist");
				}

				// Only the exact string "true" leads to the download offer.
				if (CommandExecConnect.updateToolAvailable == "true")
				{
					DialogResult result = MessageWindow.Show(this, MessageWindow.MessageButtonType.YesNo, "", msgTextAvailable, checkText, isChecked);
					if (result == DialogResult.Yes)
					{
						await GetUpdateToolBeginProc();
					}
				}
				else if (!string.IsNullOrEmpty(msgTextNotAvailable))
				{
					MessageBox.Show(UtilityResources.GetStringsValue("Msg_CheckUpdateTool_NotExist"), ConstCommon.AppName, MessageBoxButtons.OK, MessageBoxIcon.Information);
				}
			}
			catch (Exception ex)
			{
				SaveLog.AddLogInfo("CheckUpdateToolEndProc", "Exception", "", ex.Message);
			}
			finally
			{
				// Runs even after an exception, so the window is always usable again and the
				// progress window is closed.
				panelWindow.Enabled = true;
				CloseProgress();
			}
		}

		private async Task GetUpdateToolBeginProc()
		{
			try
			{
				await UpdateExecBeginProc(UtilityResources.GetStringsValue("Msg_Download_Progress"), true, true, "");
				// The temp download and batch folders are cleared both before the download and in
				// finally, so no partial files remain either way.
				UtilityGeneral.DeleteFilesAndDirectory(UtilityResources.GetTmpDownloadFolderPath());
				UtilityGeneral.DeleteFilesAndDirectory(UtilityResources.GetBatchExecFolderPath());

				CommandExecBase.CmdType = UtilityConst.CmdTypeGetData;
				CommandExecBase.CmdStep = 1;
				// DataType update_tool tells the shared command state what kind of data is being
				// fetched.
				CommandExecBase.DataType = UpdateList.update_tool.ToString();
				await cmdExecCCT.GetUpdateToolCmdProc();
			}
			catch (Exception ex)
			{
				SaveLog.AddLogInfo("GetUpdateToolBeginProc", "Exception", "", ex.Message);
			}
			finally
			{
				UtilityGeneral.DeleteFilesAndDirectory(UtilityResources.GetTmpDownloadFolderPath());
				UtilityGeneral.DeleteFilesAndDirectory(UtilityResources.GetBatchExecFolderPath());

				panelWindow.Enabled = true;
				CloseProgress();
			}
		}
		private async Task AutoModeExec()
		{
			try
			{
				string api = "";
				ArgData.TryGetValue("api", out api);
				// check_update_list only checks; show_update_list shows the lists; get_update_list
				// fetches the list first and then shows it; any other value, including a missing
				// one, shows a warning and exits.
				if (api == "check_update_list")
				{
					CommandExecBase.CmdType = UtilityConst.CmdTypeCheckUpdateList;
					CommandExecBase.CmdStep = 1;
					await cmdExecCCT.CheckUpdateListCmdProc();
				}
				else if (api == "show_update_list")
				{
					ShowUpdateListProc();
				}
				else if (api == "get_update_list")
				{
					await UpdateExecBeginProc(UtilityResources.GetStringsValue("Msg_GetList_Progress"), true, false, "");
					CommandExecBase.CmdType = UtilityConst.CmdTypeGetList;
					CommandExecBase.CmdStep = 1;
					await cmdExecCCT.GetUpdateListCmdProc();
					ShowUpdateListProc();
				}
				else
				{
					MessageBox.Show(UtilityResources.GetStringsValue("Msg_Api_Invalid"), ConstCommon.AppName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
					CloseApp();
				}
			}
			catch (Exception ex)
			{
				// The log entry is labelled UpdateExecCmdProc although it comes from this method.
				SaveLog.AddLogInfo("UpdateExecCmdProc", "Exception", "", ex.Message);
			}
			finally
			{
				panelWindow.Enabled = true;
				CloseProgress();
			}
		}

		/// <summary>
		/// ↓↓ 更新実行処理周り ↓↓
		/// </summary>
		private async Task UpdateExecCmdProc()
		{
			// GetSelectedUpdateList also sets DataType, and SetSelectedUpdateData fills DataList;
			// the branches below depend on both.
			DataGridView selectedDataGridView = GetSelectedUpdateList();
			SetSelectedUpdateData(selectedDataGridView);
			// If the input check fails, the method returns before any shared state is reset or any
			// command starts.
			if (!UtilityUpdate.CheckInputUpdateList(selectedDataGridView))
			{
				return;
			}
			// No checked file or selected row means there is nothing to update.
			if (CommandExecBase.DataList.Count <= 0)
			{
				MessageBox.Show(UtilityResources.GetStringsValue("Msg_CheckInput_Invalid"), ConstCommon.AppName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return;
			}

			// 更新実行処理
			CommandExecBase.DataCount = 0;
			// Resets the counters and the failure list that the download commands fill.
			CommandExecBase.FailList = "";
			CommandExecBase.CmdType = UtilityConst.CmdTypeGetData;
			CommandExecBase.CmdStep = 1;
			// Stays false unless a command sets it; the finally block runs UpdateExecEndProc only
			// while it is still false.
			CommandExecUpdate.UpdateEnabled = false;

			// The download folder is cleared first so only files from this run are in it.
			string downloadFolder = UtilityResources.GetTmpDownloadFolderPath();

			try
			{
				// 共通ダウンロード先フォルダをクリア
				UtilityGeneral.DeleteFilesAndDirectory(downloadFolder);

				// Branches on the DataType set by GetSelectedUpdateList: latest setup, resource
				// files or an older setup.
				if (CommandExecBase.DataType == UpdateList.setup_latest.ToString())
				{
					// セットアップ更新
					await UpdateExecBeginProc(UtilityResources.GetStringsValue("Msg_Download_Progress"), true, true, "");
					await cmdExecCCT.GetLatestSetupCmdProc();
					// On download failure it returns, but finally still runs UpdateExecEndProc.
					if (!cmdExecCCT.GetCmdResult())
					{
						return;
					}

					// Switches the progress window to a message with a close button and no bar,
					// then runs the setup as the run_setup command at step 1.
					ShowProgress(UtilityResources.GetStringsValue("Msg_RunSetup_Begin"), false, false, UtilityResources.GetStringsValue("Func_Close"));
					CommandExecBase.CmdType = (int)ConstCmdInfo.ApiType.run_setup;
					CommandExecBase.CmdStep = 1;
					await cmdExecUpdate.RunSetupCmdProc();
				}
				else if (CommandExecBase.DataType == UpdateList.resources.ToString())
				{
					// リソース更新
					await UpdateExecBeginProc(UtilityResources.GetStringsValue("Msg_Download_Progress"), true, false, "");
					await cmdExecCCT.GetResourcesCmdProc();
				}
				else if (CommandExecBase.DataType == UpdateList.setup_old.ToString())
				{
					// 過去のセットアップ更新
					string folderPath = UtilityGeneral.SelectFolderProc();
					if (string.IsNullOrEmpty(folderPath))
					{
						return;
					}

					// Brings the main form back to the front after the folder dialog, before the
					// progress window opens.
					Activate();
					await UpdateExecBeginProc(UtilityResources.GetStringsValue("Msg_Download_Progress"), true, true, "");
					await cmdExecCCT.GetOldSetupCmdProc(folderPath);
				}
			}
			catch (Exception ex)
			{
				// Logs, closes the progress window and reports the error; finally then still runs
				// the end step.
				SaveLog.AddLogInfo("UpdateExecCmdProc", "Exception", "", ex.Message);
				await CloseProgress();
				MessageBox.Show(UtilityResources.GetStringsValue("Msg_Update_Exception"), ConstCommon.AppName, MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
			finally
			{
				if (!CommandExecUpdate.UpdateEnabled)
				{
					await UpdateExecEndProc();
				}
			}
		}
		/// <summary>
		/// Requests the progress window, yields 100 ms, then disables the main panel until the
		/// matching end step.
		/// </summary>
		private async Task UpdateExecBeginProc(string message, bool progBarVisible = true, bool progValueVisible = false, string buttonText = "")
		{
			ShowProgress(message, progBarVisible, progValueVisible, buttonText);
			await Task.Delay(100);
			panelWindow.Enabled = false;
		}
		public async Task UpdateExecEndProc()
		{
			// Sends the log as the SetLog command with DataType "LogData" while a progress window
			// without a bar is open.
			CommandExecBase.CmdType = UtilityConst.CmdTypeSetLog;
			CommandExecBase.CmdStep = 1;
			CommandExecBase.DataType = "LogData";
			await UpdateExecBeginProc(UtilityResources.GetStringsValue("Msg_Update_Progress"), false, false, "");
			await cmdExecCCT.SetLogCmdProc();

			// After a latest-setup update, the app version is refreshed; temp downloads are kept
			// for the All and Old methods and deleted otherwise; the lists are rebuilt unless Old
			// was used.
			if (radioButtonUpdate_All.Checked)
			{
				cmdExecUpdate.UpdateAppVersion();
			}
			if (!(radioButtonUpdate_All.Checked || radioButtonUpdate_Old.Checked))
			{
				UtilityGeneral.DeleteFilesAndDirectory(UtilityResources.GetTmpDownloadFolderPath());
			}
			if (!radioButtonUpdate_Old.Checked)
			{
				RefreshUpdateListProc();
			}

			panelWindow.Enabled = true;
			CloseProgress();
		}

		/// <summary>
		/// ↓↓ 更新実行処理周り（共通処理） ↓↓
		/// </summary>
		/// <returns></returns>
		private DataGridView GetSelectedUpdateList()
		{
			// DataType is reset first, so with no radio button checked the method returns null and
			// DataType stays empty.
			DataGridView dataGridView = null;
			CommandExecBase.DataType = "";
			if (radioButtonUpdate_All.Checked)
			{
				dataGridView = dataGridViewUpdateList_All;
				CommandExecBase.DataType = UpdateList.setup_latest.ToString();
			}
			else if (radioButtonUpdate_Resources.Checked)
			{
				dataGridView = dataGridViewUpdateList_Resources;
				CommandExecBase.DataType = UpdateList.resources.ToString();
			}
			else if (radioButtonUpdate_Old.Checked)
			{
				dataGridView = dataGridViewUpdateList_Old;
				CommandExecBase.DataType = UpdateList.setup_old.ToString();
			}

			return dataGridView;
		}
		private void SetSelectedUpdateData(DataGridView dataGridView)
		{
			// DataList is cleared, then holds the KeyID of the first selected row for the All and
			// Old lists, or the KeyIDs of checked rows in the column named by the
			// UpdateList_Selection string for the Resources list.
			CommandExecBase.DataList.Clear();
			if (dataGridView == dataGridViewUpdateList_All || dataGridView == dataGridViewUpdateList_Old)
			{
				if (dataGridView.SelectedRows.Count > 0)
				{
					CommandExecBase.DataList.Add(dataGridView.SelectedRows[0].Cells["KeyID"].Value.ToString());
				}
			}
			else if (dataGridView == dataGridViewUpdateList_Resources)
			{
				CommandExecBase.DataList = UtilityGeneral.GetCheckBoxCheckedDataGridView(dataGridView, UtilityResources.GetStringsValue("UpdateList_Selection"), "KeyID");
			}
		}

		/// <summary>
		/// ↓↓ 更新詳細処理周り ↓↓
		/// </summary>
		private async Task ShowUpdateDetailsCmdProc(int clickedRowIndex, int clickedColumnIndex)
		{
			try
			{
				DataGridView dataGridView = GetSelectedUpdateList();
				// A header or invalid click gives a negative index, e.g. RowIndex -1, and shows
				// the failure message.
				if (dataGridView == null || clickedRowIndex < 0 || clickedColumnIndex < 0)
				{
					MessageBox.Show(UtilityResources.GetStringsValue("Msg_ShowDetails_Fail"), ConstCommon.AppName, MessageBoxButtons.OK, MessageBoxIcon.Error);
					return;
				}
				// Only clicks in the column named by the UpdateList_Info string open details; any
				// other column is ignored silently.
				if (dataGridView.Columns[clickedColumnIndex].Name != UtilityResources.GetStringsValue("UpdateList_Info"))
				{
					return;
				}

				// Fills DataList with the keys whose details are fetched.
				SetTargetUpdateDetails(dataGridView, clickedRowIndex, clickedColumnIndex);

				// 更新詳細処理
				UpdateDetailsForm.InitUpdateDetails();
				// Resets the counters and sets CmdTypeGetDetails step 1 before the fetch.
				CommandExecBase.DataCount = 0;
				CommandExecBase.FailList = "";
				CommandExecBase.CmdType = UtilityConst.CmdTypeGetDetails;
				CommandExecBase.CmdStep = 1;


				// 更新詳細取得処理
				await ShowUpdateDetailsBeginProc(UtilityResources.GetStringsValue("Msg_GetList_Progress"));
				await cmdExecCCT.GetUpdateDetailsCmdProc();

				// 更新詳細表示
				await CloseProgress();
				// The progress window is closed before the details dialog opens.
				ShowUpdateDetailsForm();
			}
			catch (Exception ex)
			{
				SaveLog.AddLogInfo("ShowUpdateDetailsCmdProc", "Exception", "", ex.Message);
			}
			finally
			{
				// Runs on every exit, including the early returns above, re-enabling the panel;
				// CloseProgress does nothing when no window is open.
				ShowUpdateDetailsEndProc();
			}
		}
		/// <summary>
		/// 更新詳細取得処理開始
		/// </summary>
		private async Task ShowUpdateDetailsBeginProc(string message)
		{
			ShowProgress(message);
			await Task.Delay(100);
			panelWindow.Enabled = false;
		}
		public void ShowUpdateDetailsEndProc()
		{
			panelWindow.Enabled = true;
			CloseProgress();
		}
		private void SetTargetUpdateDetails(DataGridView dataGridView, int clickedRowIndex, int clickedColumnIndex)
		{
			CommandExecBase.DataList.Clear();

			string selectedRow = "";
			// Out-of-range rows leave selectedRow empty.
			if (clickedRowIndex >= 0 && clickedRowIndex < dataGridView.Rows.Count)
			{
				selectedRow = dataGridView.Rows[clickedRowIndex].Cells["KeyID"].Value.ToString();
			}

			string[] selectRowData;
			if (dataGridView == dataGridViewUpdateList_All || dataGridView == dataGridViewUpdateList_Resources)
			{
				// For the All and Resources lists, the KeyID is split on semicolons and the second
				// part is searched, e.g. "a;b" searches "b" and adds every KeyID found; with fewer
				// than two parts DataList stays empty.
				selectRowData = selectedRow.Split(UtilityGeneral.spliterSemicolon);
				if (selectRowData.Length > 1)
				{
					List<UtilityUpdate.UpdateInfo> updateInfos = UtilityUpdate.SearchUpdateInfoNewer(selectRowData[1]);
					foreach (UtilityUpdate.UpdateInfo updateInfo in updateInfos)
					{
						CommandExecBase.DataList.Add(updateInfo.KeyID);
					}
				}
			}
			else if (dataGridView == dataGridViewUpdateList_Old)
			{
				// For the Old list, the row's KeyID is used as is, unless it is empty.
				if (!string.IsNullOrEmpty(selectedRow))
				{
					CommandExecBase.DataList.Add(selectedRow);
				}
			}
		}

		private void buttonDebug_Click(object sender, EventArgs e)
		{
			DebugExec();
		}
		private async Task DebugExec()
		{
		}
	}
}
