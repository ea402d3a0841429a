/*
 * Runs the update tool's requests to an external connect tool as small step machines, one method
 * per kind of request, each driven by the shared CmdStep counter. Step 1 of a method packs an api
 * name and its arguments into a string dictionary and passes it to SetCommandData. When the
 * command finishes, CmdExecFinished parses its JSON output into CmdResult and judges success, and
 * SucceedCommandProc or FailCommandProc dispatches on CmdType (and on DataType for downloads) back
 * into the same method. That method then runs step 2, because step 1 already advanced CmdStep.
 * Jobs with several items walk the static DataList with DataCount and recurse until the index
 * passes the end of the list. State passes between requests through static fields,
 * MainForm.ArgData, CmdResult and cmdData, so order matters: for example, the update tool check
 * must run before the update tool download.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Forms;
using CommonUpdateTool.Const;
using CommonUpdateTool.Utility;
using ZalroRo.Common.Command.Command;
using static CommonUpdateTool.Utility.UtilityGeneral;

namespace CommonUpdateTool.Command
{
    /// <summary>
    /// Fields reached as CommandExecBase.DataList, DataCount, DataType and FailList are static, so
    /// a value written by one request is read by a later request even on another instance.
    /// </summary>
    internal class CommandExecConnect : CommandExecBase
    {
        /// <summary>
        /// Set in step 2 of CheckUpdateToolCmdProc from the KeyID reply; nothing in this class
        /// reads it back.
        /// </summary>
        public static string  updateToolAvailable;
        /// <summary>
        /// Filled by CheckUpdateToolCmdProc and sent as content_version by GetUpdateToolCmdProc; if
        /// the check has not run, this is still null and null is what gets sent.
        /// </summary>
        public static string  updateToolLatest;

        /// <summary>
        /// The constructor leaves this null, so whoever creates the instance must assign it before
        /// any path that calls CloseProgress, or that call throws NullReferenceException.
        /// </summary>
        public MainForm f_main;

        public CommandExecConnect() { /*nop*/}


        /*******************************************************************************
        * チェック：AppID確認
        *******************************************************************************/
        public async Task CheckAppIDCmdProc()
        {
            // Only step 1 sends anything, and it advances CmdStep, so calling again afterwards
            // does nothing.
            Dictionary<string, string> dicCmd = [];

            if (CmdStep == 1)
            {
                CmdStep++;
                dicCmd.Add("api", "check_appid");
                dicCmd.Add("id", "YOUR_APP_ID");//AppID
                await SetCommandData(dicCmd);
            }
        }

        /*******************************************************************************
         * チェック：UpdateTool更新確認
         *******************************************************************************/
        public async Task CheckUpdateToolCmdProc()
        {
            Dictionary<string, string> dicCmd = [];
            // The empty start value does not survive: TryGetValue in step 2 overwrites it, with
            // null when the key is missing.
            string   keyID = "";

            switch (CmdStep)
            {
                case 1:
                    CmdStep++;
                    // 更新管理：最新バージョン確認
                    dicCmd.Add("api", "check_update_list");
                    // Asks about the update tool's own app type, not the app type given on the
                    // command line.
                    dicCmd.Add("app_type", UtilityConst.UpdateToolAppTypeName);
                    await SetCommandData(dicCmd);
                    break;

                case 2:
                    CmdStep++;
                    // KeyIDから、更新有無を確認する
                    _ = CmdResult.TryGetValue("KeyID", out keyID);
                    // Both lookups receive the same KeyID; when the reply has no KeyID, both get
                    // null.
                    updateToolAvailable = UtilityUpdate.CheckUpdateAvailable(UtilityConst.UpdateToolAppTypeName, keyID);
                    updateToolLatest = UtilityUpdate.SearchUpdateVersionLatest(UtilityConst.UpdateListSoftware, keyID);
                    break;
            }
        }


        /*******************************************************************************
        * チェック：UpdateToolダウンロード
        *******************************************************************************/
        public async Task GetUpdateToolCmdProc()
        {
            Dictionary<string, string> dicCmd = [];
            // Recomputed on every call, so the recursive entry into the error step still sees the
            // same folder.
            string folderPath = UtilityResources.GetTmpDownloadFolderPath();
            string filePath = "";

            switch (CmdStep)
            {
                case 1:
                    CmdStep++;
                    // 更新管理：データ獲得
                    _ = MainForm.ArgData.TryGetValue(UtilityConst.ArgAppType, out string? appType);
                    _ = MainForm.ArgData.TryGetValue(UtilityConst.ArgAccessLevel, out string? accessLevel);
                    dicCmd.Add("api", "get_content");
                    dicCmd.Add("content_type", UtilityConst.ArgTypeUpdateData);
                    // appType and accessLevel come from the launch arguments; when a key is absent
                    // the value is null, and Add stores that null.
                    dicCmd.Add(UtilityConst.ArgAppType, appType!);
                    dicCmd.Add("content_app_type", UtilityConst.UpdateToolAppTypeName);
                    // Depends on CheckUpdateToolCmdProc having set updateToolLatest earlier in the
                    // run.
                    dicCmd.Add("content_version", updateToolLatest);
                    dicCmd.Add("update_data_type", UtilityConst.UpdateListSoftware);
                    dicCmd.Add("update_method", UtilityConst.UpdateMethodUpdateTool);
                    dicCmd.Add(UtilityConst.ArgAccessLevel, accessLevel!);
                    dicCmd.Add(UtilityConst.ArgFolderPath, folderPath);
                    await SetCommandData(dicCmd);
                    break;

                case 2:
                    CmdStep++;
                    // The file name field holds pipe-separated parts, and only the first part is
                    // used: "a.zip|x" gives "a.zip".
                    _ = CmdResult.TryGetValue(UtilityConst.ArgFileName, out string? fileKeyInfo);
                    // Stored on UtilityUpdate, not locally, so the error step can log it after a
                    // recursive entry that rebuilds all locals.
                    UtilityUpdate.DownloadFileName = GetSplitString(fileKeyInfo!, spliterPipe, 0);
                    filePath = Path.Combine(folderPath, UtilityUpdate.DownloadFileName);
                    // If extraction fails, this jumps to the error step and re-enters the method so the
                    // failure is logged and shown in one place.
                    if (!UtilityGeneral.DecompressZipToFile(filePath, folderPath, ""))
                    {
                        CmdStep = (int)ConstCmdInfo.CmdStep.error;
                        await this.GetUpdateToolCmdProc();
                        break;
                    }

                    // Folder the archive is expected to unpack into: the download folder plus the
                    // file name without its extension, so folder\Tool.zip gives folder\Tool.
                    string zipPath = Path.Combine(folderPath, Path.GetFileNameWithoutExtension(filePath));
                    // CmdType becomes the replace type and CmdStep goes back to 1 before the
                    // handoff; SucceedCommandProc has no replace case, so a later completion is
                    // not routed back into this download.
                    CmdType = UtilityConst.CmdTypeReplace;
                    CmdStep = 1;//コマンド番号初期化
                    // A separate CommandExecReplace instance gets the unpacked folder as source
                    // and the running program's base directory as target.
                    CommandExecReplace execReplace = new();
                    await execReplace.ReplaceUpdateToolCmdProc(zipPath, AppDomain.CurrentDomain.BaseDirectory);
                    // Closes the progress display before either message box, on both the success
                    // and the failure route.
                    await f_main.CloseProgress();
                    if (!cmdData.Result)
                    {
                        CmdStep = (int)ConstCmdInfo.CmdStep.error;
                        await this.GetUpdateToolCmdProc();
                        break;
                    }
                    _ = MessageBox.Show(UtilityResources.GetStringsValue("Msg_GetUpdateTool_Succeed"), ConstCommon.AppName, MessageBoxButtons.OK);
                    break;

                // The error step is the shared failure exit. filePath is empty here when entered by
                // recursion, because each call rebuilds its locals.
                case (int)ConstCmdInfo.CmdStep.error:
                    // Logs the method name with whatever filePath holds and the download file name
                    // kept in UtilityUpdate, then shows the failure message.
                    SaveLog.AddLogInfo("GetUpdateToolCmdProc", filePath, UtilityUpdate.DownloadFileName, "");
                    _ = MessageBox.Show(UtilityResources.GetStringsValue("Msg_GetUpdateTool_Fail"), ConstCommon.AppName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    break;
            }
        }

        /*******************************************************************************
         * チェック：更新有無をチェック
         *******************************************************************************/
        public async Task CheckUpdateListCmdProc()
        {
            Dictionary<string, string> dicCmd = [];
            string appType = "";
            string keyID = "";
            string date = "";

            switch (CmdStep)
            {
                case 1:
                    CmdStep++;
                    // The app type is read from the launch arguments, so this checks the calling
                    // application rather than the update tool.
                    _ = MainForm.ArgData.TryGetValue(UtilityConst.ArgAppType, out appType!);
                    dicCmd.Add("api", "check_update_list");
                    dicCmd.Add(UtilityConst.ArgAppType, appType!);
                    await SetCommandData(dicCmd);
                    break;

                case 2:
                    CmdStep++;
                    // Locals are fresh on each call, so step 2 reads the app type again instead of
                    // reusing the value from step 1.
                    _ = MainForm.ArgData.TryGetValue(UtilityConst.ArgAppType, out appType!);
                    _ = CmdResult.TryGetValue("KeyID", out keyID!);
                    _ = CmdResult.TryGetValue("FirstUploadDateTime", out date!);

                    // Availability is judged locally from the app type and the returned KeyID; the
                    // result string is passed back unchanged as update_available.
                    string result = UtilityUpdate.CheckUpdateAvailable(appType!, keyID!);
                    // The answer goes back through the reply data and the program then closes, so
                    // this request ends the run.
                    UtilityGeneral.SetReplyData("result", "succeed");
                    UtilityGeneral.SetReplyData("update_available", result);
                    UtilityGeneral.SetReplyData("KeyID", keyID!);
                    UtilityGeneral.SetReplyData("FirstUploadDateTime", date!);
                    await UtilityGeneral.OutputReplyData();
                    MainForm.CloseApp();
                    break;
            }
        }

        /*******************************************************************************
         * コマンド処理：更新情報取得
         *******************************************************************************/
        public async Task GetUpdateListCmdProc()
        {
            Dictionary<string, string> dicCmd = [];
            string appType = "";
            string keyID = "";
            string date = "";

            switch (CmdStep)
            {
                case 1:
                    CmdStep++;
                    _ = MainForm.ArgData.TryGetValue(UtilityConst.ArgAppType, out appType!);
                    dicCmd.Add("api", "check_update_list");
                    dicCmd.Add(UtilityConst.ArgAppType, appType!);
                    await SetCommandData(dicCmd);
                    break;

                case 2:
                    CmdStep++;
                    // A missing KeyID or FirstUploadDateTime leaves null in the out variable, and
                    // that null is what gets stored below.
                    _ = CmdResult.TryGetValue("KeyID", out keyID!);
                    _ = CmdResult.TryGetValue("FirstUploadDateTime", out date!);

                    // KeyIDを保存しておく
                    MainForm.ArgData[ConstCommon.KeyKeyID] = keyID;
                    // The indexer overwrites earlier values instead of throwing on a duplicate key
                    // as Add would, so the list can be fetched more than once in a run.
                    MainForm.ArgData[ConstCommon.KeyFirstUploadDateTime] = date;
                    break;
            }
        }

        /*******************************************************************************
         * コマンド処理：更新内容取得
         *******************************************************************************/
        public async Task GetUpdateDetailsCmdProc()
        {
            Dictionary<string, string> dicCmd = [];
            // Loop guard: with three entries and DataCount 0, the chain requests entries 0, 1 and
            // 2. After the third reply DataCount is 3, this check forces step 3 and the recursion
            // stops. A negative DataCount or an empty list stops it before any request is made.
            if ( (CommandExecBase.DataCount < 0) || (CommandExecBase.DataCount >= CommandExecBase.DataList.Count) )
            {
                CmdStep = 3;
            }
            switch (CmdStep)
            {
                case 1:
                    CmdStep++;
                    dicCmd.Add("api", "get_update_details");
                    // Only when the index is in range is a KeyID sent; the guard above already
                    // forces step 3 otherwise.
                    if ((DataList.Count > 0) && (CommandExecBase.DataCount >= 0) && (CommandExecBase.DataCount < CommandExecBase.DataList.Count))
                    {
                        dicCmd.Add("KeyID", DataList[CommandExecBase.DataCount]);
                    }
                    await SetCommandData(dicCmd);
                    break;

                case 2:
                    // Goes back to step 1 instead of advancing, so the recursive call below
                    // requests the next entry.
                    CmdStep = 1;
                    CmdResult.TryGetValue("DataVersion", out string? version);
                    CmdResult.TryGetValue("FirstUploadDateTime", out string? date);
                    // The details text is read under a key chosen by
                    // UtilityUpdate.GetKey_UpdateDetailsLanguage.
                    CmdResult.TryGetValue(UtilityUpdate.GetKey_UpdateDetailsLanguage(), out string? details);
                    // FailCommandProc sets cmdData.Result to false and re-enters here. The row is
                    // still added, with the version from field 2 of the KeyID entry, an empty date
                    // and a failure text, so one failed entry does not stop the loop.
                    if (!cmdData.Result)
                    {
                        version = GetSplitString(DataList[CommandExecBase.DataCount], spliterSemicolon, 2);
                        date = "";
                        details = UtilityResources.GetStringsValue("UpdateDetails_Get_Fail");
                    }
                    UpdateDetailsForm.AddUpdateDetails(version!, date!, details!);
                    CommandExecBase.DataCount++;
                    // Each entry adds one level of recursion; the chain unwinds only after the
                    // last entry reaches step 3.
                    await GetUpdateDetailsCmdProc();
                    break;

                case 3:
                    break;
            }
        }


        /*******************************************************************************
        * 最新セットアップダウンロード
        *******************************************************************************/
        public async Task GetLatestSetupCmdProc()
        {
            Dictionary<string, string> dicCmd = [];
            string downloadPath = UtilityResources.GetTmpDownloadFolderPath();

            switch (CmdStep)
            {
                case 1:
                    CmdStep++;
                    _ = MainForm.ArgData.TryGetValue(UtilityConst.ArgAppCurrentFilePath, out string? filePath);
                    // Runs KillProcessByFilePath on the app's current file path in a worker task,
                    // so the UI thread is not blocked while waiting; its return value is
                    // discarded.
                    _ = await Task.Run(() =>
                    {
                        return KillProcessByFilePath(filePath!);
                    });
                    string appToolName = "";
                    string updateDataType = "";
                    string version = "";
                    // Uses only the first DataList entry, split on semicolons into app tool name,
                    // data type and version. With an empty list all three are sent as empty
                    // strings.
                    if (DataList.Count > 0)
                    {
                        appToolName = GetSplitString(DataList[0], spliterSemicolon, 0);
                        updateDataType = GetSplitString(DataList[0], spliterSemicolon, 1);
                        version = GetSplitString(DataList[0], spliterSemicolon, 2);
                    }
                    _ = MainForm.ArgData.TryGetValue(UtilityConst.ArgAppType, out string? appType);
                    _ = MainForm.ArgData.TryGetValue(UtilityConst.ArgAccessLevel, out string? accessLevel);
                    dicCmd.Add("api", "get_content");
                    dicCmd.Add("content_type", UtilityConst.ArgTypeUpdateData);
                    dicCmd.Add(UtilityConst.ArgAppType, appType!);
                    dicCmd.Add("content_app_type", appToolName);
                    dicCmd.Add("content_version", version);
                    dicCmd.Add("update_data_type", updateDataType);
                    dicCmd.Add("update_method", UtilityConst.UpdateMethodNewSetup);
                    dicCmd.Add(UtilityConst.ArgAccessLevel, accessLevel!);
                    dicCmd.Add(UtilityConst.ArgFolderPath, downloadPath);
                    await SetCommandData(dicCmd);
                    break;

                case 2:
                    // Step 2 only records the downloaded file name in UtilityUpdate; nothing here
                    // runs or installs the file.
                    CmdStep++;
                    _ = CmdResult.TryGetValue(UtilityConst.ArgFileName, out string? fileKeyInfo);
                    UtilityUpdate.DownloadFileName = GetSplitString(fileKeyInfo!, spliterPipe, 0);
                    break;
            }
        }

        /*******************************************************************************
         * データダウンロード
         *******************************************************************************/
        public async Task GetResourcesCmdProc()
        {
            Dictionary<string, string> dicCmd = [];
            string folderPath = UtilityResources.GetTmpDownloadFolderPath();
            string appToolName = "";
            string updateDataType = "";
            string version = "";

            // Same index guard as GetUpdateDetailsCmdProc: once DataCount passes the last entry,
            // the method jumps to the summary in step 3.
            if ( (CommandExecBase.DataCount < 0) || (CommandExecBase.DataCount >= CommandExecBase.DataList.Count) )
            {
                CmdStep = 3;
            }

            switch (CmdStep)
            {
                case 1:
                    CmdStep++;
                    // Each pass downloads the entry at DataCount, using field 0 as app tool name,
                    // field 1 as data type and field 2 as version.
                    if ((DataList.Count > 0) && (CommandExecBase.DataCount >= 0) && (CommandExecBase.DataCount < CommandExecBase.DataList.Count))
                    {
                        appToolName = GetSplitString(DataList[CommandExecBase.DataCount], spliterSemicolon, 0);
                        updateDataType = GetSplitString(DataList[CommandExecBase.DataCount], spliterSemicolon, 1);
                        version = GetSplitString(DataList[CommandExecBase.DataCount], spliterSemicolon, 2);
                    }
                    _ = MainForm.ArgData.TryGetValue(UtilityConst.ArgAppType, out string? appType);
                    _ = MainForm.ArgData.TryGetValue(UtilityConst.ArgAccessLevel, out string? accessLevel);
                    dicCmd.Add("api", "get_content");
                    dicCmd.Add("content_type", UtilityConst.ArgTypeUpdateData);
                    dicCmd.Add(UtilityConst.ArgAppType, appType!);
                    dicCmd.Add("content_app_type", appToolName);
                    dicCmd.Add("content_version", version);
                    dicCmd.Add("update_data_type", updateDataType);
                    dicCmd.Add("update_method", UtilityConst.UpdateMethodResources);
                    dicCmd.Add(UtilityConst.ArgAccessLevel, accessLevel!);
                    dicCmd.Add(UtilityConst.ArgFolderPath, folderPath);
                    await SetCommandData(dicCmd);
                    break;

                case 2:
                    // Goes back to step 1 so the recursive call below fetches the next entry.
                    CmdStep = 1;
                    if((DataList.Count > 0) && (CommandExecBase.DataCount >= 0) && (CommandExecBase.DataCount < CommandExecBase.DataList.Count))
                    {
                        // Locals are rebuilt on each call, so the data type is split out of the
                        // current entry again to pick where the file is copied.
                        updateDataType = GetSplitString(DataList[CommandExecBase.DataCount], spliterSemicolon, 1);
                    }
                    string copyPath = UtilityUpdate.GetDataTypeSavePath(updateDataType);
                    _ = CmdResult.TryGetValue(UtilityConst.ArgFileName, out string? fileName);
                    _ = CmdResult.TryGetValue(UtilityConst.ArgFileSize, out string? fileSize);
                    // The copy runs only if the size check passes, and either failure marks the
                    // entry as failed.
                    bool ret = CheckFileSizeInDirectory(folderPath, fileName!, fileSize!);
                    if (ret)
                    {
                        ret = CopySpecifiedFile(folderPath, fileName!, copyPath);
                    }
                    if (!ret)
                    {
                        // Each failure adds a line of the form "・" plus the data type and CRLF.
                        // Nothing in this class clears FailList or DataCount, so their start
                        // values come from the caller.
                        CommandExecBase.FailList += "・" + UtilityUpdate.GetDataTypefromKeyID(DataList[DataCount]) + "\r\n";
                    }
                    CommandExecBase.DataCount++;
                    // Recurses even after a failure, so the remaining entries are still tried.
                    await GetResourcesCmdProc();
                    break;

                case 3:
                    // Reached once after the last entry. A non-empty FailList gives a warning that
                    // lists the failed types; otherwise a plain success message is shown.
                    await f_main.CloseProgress();
                    if (!string.IsNullOrEmpty(CommandExecBase.FailList))
                    {
                        _ = MessageBox.Show(string.Format(UtilityResources.GetStringsValue("Msg_Update_Mixed"), CommandExecBase.FailList), ConstCommon.AppName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    }
                    else
                    {
                        _ = MessageBox.Show(UtilityResources.GetStringsValue("Msg_Update_Succeed"), ConstCommon.AppName, MessageBoxButtons.OK);
                    }
                    break;
            }
        }

        /*******************************************************************************
         * 旧バージョンセットアップファイル
         *******************************************************************************/
        public async Task GetOldSetupCmdProc(string downloadPath = "")
        {
            Dictionary<string, string> dicCmd = [];
            switch (CmdStep)
            {
                case 1:
                    CmdStep++;
                    // 旧バージョン：データ獲得
                    string appToolName = "";
                    string updateDataType = "";
                    string version = "";
                    // Like the latest setup, only the first DataList entry is used, and an empty
                    // list sends empty fields.
                    if (DataList.Count > 0)
                    {
                        appToolName = GetSplitString(DataList[0], spliterSemicolon, 0);
                        updateDataType = GetSplitString(DataList[0], spliterSemicolon, 1);
                        version = GetSplitString(DataList[0], spliterSemicolon, 2);
                    }
                    _ = MainForm.ArgData.TryGetValue(UtilityConst.ArgAppType, out string? appType);
                    _ = MainForm.ArgData.TryGetValue(UtilityConst.ArgAccessLevel, out string? accessLevel);
                    dicCmd.Add("api", "get_content");
                    dicCmd.Add("content_type", UtilityConst.ArgTypeUpdateData);
                    dicCmd.Add(UtilityConst.ArgAppType, appType!);
                    dicCmd.Add("content_app_type", appToolName);
                    dicCmd.Add("content_version", version);
                    dicCmd.Add("update_data_type", updateDataType);
                    dicCmd.Add("update_method", UtilityConst.UpdateMethodOldSetup);
                    dicCmd.Add(UtilityConst.ArgAccessLevel, accessLevel!);
                    // The empty default is sent as the target folder unless the caller supplies
                    // one; SucceedCommandProc passes "" only to reach step 2, which ignores the
                    // path.
                    dicCmd.Add(UtilityConst.ArgFolderPath, downloadPath);
                    await SetCommandData(dicCmd);
                    break;

                case 2:
                    CmdStep++;
                    // Success message only; nothing else is done with the downloaded file here.
                    MessageBox.Show(UtilityResources.GetStringsValue("Msg_Download_Succeed"), ConstCommon.AppName, MessageBoxButtons.OK);
                    break;
            }
        }

        /*******************************************************************************
         * ログデータをアップロード
         *******************************************************************************/
        public async Task SetLogCmdProc()
        {
            // The current log is saved first. When Item2 of ReadLogInfo is false, the method
            // returns before any step runs and leaves CmdStep unchanged.
            SaveLog.SaveLogInfo();
            if (!SaveLog.ReadLogInfo().Item2)
            {
                return;
            }

            Dictionary<string, string> dicCmd = [];
            switch (CmdStep)
            {
                case 1:
                    CmdStep++;
                    _ = MainForm.ArgData.TryGetValue(UtilityConst.ArgAppType, out string? appType);
                    dicCmd.Add("api", "set_content");
                    dicCmd.Add("content_type", UtilityConst.ArgTypeLogData);
                    dicCmd.Add(UtilityConst.ArgFolderPath, SaveLog.FolderPathLog);
                    // The uploader is named from two parts: app type "App" gives "App_" followed
                    // by the update tool's app type name.
                    dicCmd.Add(UtilityConst.ArgAppType, appType + "_" + UtilityConst.UpdateToolAppTypeName);
                    await SetCommandData(dicCmd);
                    break;

                // Does nothing; the log files are deleted in SucceedCommandProc once the upload
                // has succeeded.
                case 2:
                    break;
            }
        }

        /*******************************************************************************
        *
        * 各コマンド
        *
        *******************************************************************************/
        protected override void SetCmdDataName()
        {
            // ファイル名設定
            cmdData.Name = UtilityResources.GetConnectToolFilePath();
            // Downloads and log uploads get the base's long timeout; the base picks it by its own
            // ApiType numbers, which are not this tool's.
            if (CmdType == UtilityConst.CmdTypeGetData || CmdType == UtilityConst.CmdTypeSetLog)
            {
                cmdData.TimeOut = CmdTimeOutLong;
            }
        }

        /// <summary>
        /// Builds the command line from the request dictionary: JSON text, Unicode escapes passed
        /// through DecodeUnicodeEscapes, then the whole text wrapped in double quotes as one quoted
        /// argument.
        /// </summary>
        protected override void SetCmdDataArguments(Dictionary<string, string> dicCmd)
        {
            // Arguments 設定
            string args = GetJsonStringfromDictionary(dicCmd);
            args = DecodeUnicodeEscapes(args);
            args = "\"" + args + "\"";
            // The UTF-8 round trip returns the same text, except that an unpaired surrogate
            // becomes U+FFFD.
            cmdData.Arguments = Encoding.UTF8.GetString(Encoding.UTF8.GetBytes(args));
        }

        /// <summary>
        /// Runs after each command: it first decides whether to close the progress display, then
        /// parses the output and routes to the success or failure handler.
        /// </summary>
        protected override async Task CmdExecFinished()
        {
            //プログレス表示非表示
            bool closeProg = true;

            switch (CmdType)
            {
                // The details loop runs one command per entry, so closing the progress here would
                // close it between entries.
                case UtilityConst.CmdTypeGetDetails:
                    // 更新内容取得の場合は閉じない
                    closeProg = false;
                    break;
                case UtilityConst.CmdTypeGetData:
                    // The latest setup shows 100% with a half-second pause and leaves the progress
                    // open.
                    if (CommandExecBase.DataType == UtilityUpdate.UpdateList.setup_latest.ToString())
                    {
                        closeProg = false;
                        await MainForm.Instance.UpdateProgress(100);
                        await Task.Delay(500);
                    }
                    else if (CommandExecBase.DataType == UtilityUpdate.UpdateList.resources.ToString())
                    {
                        // Resources stay open until step 3 of GetResourcesCmdProc closes the
                        // progress after the last entry.
                        closeProg = false;
                    }
                    else if (CommandExecBase.DataType == UtilityUpdate.UpdateList.setup_old.ToString())
                    {
                        // The old setup and the update tool show 100%, pause, then close below
                        // because closeProg stays true.
                        await MainForm.Instance.UpdateProgress(100);
                        await Task.Delay(500);
                    }
                    else if (CommandExecBase.DataType == UtilityUpdate.UpdateList.update_tool.ToString())
                    {
                        await MainForm.Instance.UpdateProgress(100);
                        await Task.Delay(500);
                    }
                    break;
            }

            if (closeProg)
            {
                await f_main.CloseProgress();
            }

            // The reply is parsed before dispatch, so every step handler and FailCommandProc read
            // this command's CmdResult.
            CmdResult = GetDictionaryfromJsonString(cmdData.Output);
            await Task.Delay(100);

            bool result = false;
            // Success needs both a "result" of exactly "succeed" and exit code 0: a "succeed"
            // reply with exit code 1 still counts as a failure.
            if (CmdResult.ContainsKey("result") && (CmdResult["result"] == "succeed"))
            {
                result = true;
            }
            if (cmdData.ExitCode != 0) { result = false; }

            if (result)
            {
                await SucceedCommandProc();
            }
            else
            {
                await FailCommandProc();
            }
        }

        /// <summary>
        /// Sets Result to true before dispatch, because step handlers such as the details loop
        /// branch on cmdData.Result.
        /// </summary>
        private async Task SucceedCommandProc()
        {
            cmdData.Result = true;

            switch (CmdType)
            {
                // Both the update tool check and the update tool info request continue in
                // CheckUpdateToolCmdProc.
                case UtilityConst.CmdTypeCheckUpdateTool:
                case UtilityConst.CmdTypeGetUpdateToolInfo:
                    await CheckUpdateToolCmdProc();
                    break;
                case UtilityConst.CmdTypeCheckUpdateList:
                    await CheckUpdateListCmdProc();
                    break;
                case UtilityConst.CmdTypeGetList:
                    await GetUpdateListCmdProc();
                    break;
                case UtilityConst.CmdTypeGetDetails:
                    await GetUpdateDetailsCmdProc();
                    break;
                case UtilityConst.CmdTypeGetData:
                    // A DataType that matches none of the four kinds leaves the download without a
                    // step 2.
                    if (CommandExecBase.DataType == UtilityUpdate.UpdateList.update_tool.ToString())
                    {
                        await GetUpdateToolCmdProc();
                    }
                    else if (CommandExecBase.DataType == UtilityUpdate.UpdateList.setup_latest.ToString())
                    {
                        await GetLatestSetupCmdProc();
                    }
                    else if (CommandExecBase.DataType == UtilityUpdate.UpdateList.resources.ToString())
                    {
                        await GetResourcesCmdProc();
                    }
                    else if (CommandExecBase.DataType == UtilityUpdate.UpdateList.setup_old.ToString())
                    {
                        await GetOldSetupCmdProc("");
                    }
                    break;
                case UtilityConst.CmdTypeSetLog:
                    // Log files are deleted only after an upload of log data has succeeded.
                    if (CommandExecBase.DataType == UtilityConst.ArgTypeLogData)
                    {
                        // ログファイル削除
                        _ = DeleteFilesInDirectory(SaveLog.FolderPathLog);
                    }
                    break;
            }
        }

        /// <summary>
        /// Sets Result to false, logs the raw command, then either recovers quietly, keeps a loop
        /// going, or builds an error message.
        /// </summary>
        private async Task FailCommandProc()
        {
            string msg = "";
            cmdData.Result = false;

            string code = "";
            string details = "";
            string removeCode = "";
            // Missing keys leave null in these variables; the comparisons and IsNullOrEmpty checks
            // below treat null like an absent value.
            _ = CmdResult.TryGetValue("response_code", out code);
            _ = CmdResult.TryGetValue("detail", out details);
            _ = CmdResult.TryGetValue("remove_code", out removeCode);
            SaveLog.AddLogInfo(cmdData.Arguments, cmdData.Output, cmdData.ExitCode.ToString(), cmdData.Error);

            switch (CmdType)
            {
                // The update tool check fails silently apart from closing the progress.
                case UtilityConst.CmdTypeCheckUpdateTool:
                    await f_main.CloseProgress();
                    return;
                case UtilityConst.CmdTypeGetUpdateToolInfo:
                    // No update info is treated as a normal outcome and not shown. CmdExecFinished
                    // has already closed the progress for this type.
                    if (code == "ERROR_DB_NO_UPDATE_INFO") { return; }
                    msg = UtilityResources.GetStringsValue("Msg_GetDetails_Fail");
                    break;
                case UtilityConst.CmdTypeCheckUpdateList:
                    // The failure goes back to the caller in the same reply format as a success,
                    // then the program closes.
                    UtilityGeneral.SetReplyData("result", "fail");
                    if (!string.IsNullOrEmpty(code)) { UtilityGeneral.SetReplyData("response_code", code); }
                    if (!string.IsNullOrEmpty(details)) { UtilityGeneral.SetReplyData("detail", details); }
                    await UtilityGeneral.OutputReplyData();
                    MainForm.CloseApp();
                    break;
                case UtilityConst.CmdTypeGetList:
                    if (code == "ERROR_DB_NO_UPDATE_INFO") { return; }
                    msg = UtilityResources.GetStringsValue("Msg_GetList_Fail");
                    break;
                case UtilityConst.CmdTypeGetDetails:
                    // Re-enters the details loop, whose step 2 adds a fallback row and moves on.
                    await GetUpdateDetailsCmdProc();
                    return;
                case UtilityConst.CmdTypeGetData:
                    // These ID and registry codes stop the download with a specific message; any
                    // other code falls through to default.
                    switch (code)
                    {
                        case "ERROR_REG_GET_VALUE_FAILED":
                        case "ERROR_REG_GET_EXCEPTION":
                        case "ERROR_COM_NO_ID":
                            msg = UtilityResources.GetStringsValue("Msg_Download_ID_Invalid");
                            break;
                        case "ERROR_COM_LIMIT_ID":
                            // The limit message is formatted with the reply's remove_code.
                            msg = string.Format(UtilityResources.GetStringsValue("Msg_Download_ID_Limit"), removeCode);
                            break;
                        default:
                            // For resources, an ordinary failure is recorded in FailList and the
                            // loop moves on to the next entry instead of stopping.
                            if (CommandExecBase.DataType == UtilityUpdate.UpdateList.resources.ToString())
                            {
                                CommandExecBase.FailList += "・" + UtilityUpdate.GetDataTypefromKeyID(DataList[DataCount]) + "\r\n";
                                CmdStep = 1;
                                CommandExecBase.DataCount++;
                                await GetResourcesCmdProc();
                                return;
                            }
                            msg = UtilityResources.GetStringsValue("Msg_Download_Fail");
                            break;
                    }
                    break;
                case UtilityConst.CmdTypeSetLog:
                    // A failed log upload is not shown, and the log files are kept.
                    if (CommandExecBase.DataType == UtilityConst.ArgTypeLogData)
                    {
                        return;
                    }
                    break;
                default:
                    msg = "Undefined error:" + CmdType.ToString();
                    break;
            }

            await f_main.CloseProgress();

            // Example: msg "Failed", code "X", with no detail and no error, becomes "Failed", a
            // blank line, then "Code : X".
            if (!string.IsNullOrEmpty(code) || !string.IsNullOrEmpty(details) || !string.IsNullOrEmpty(cmdData.Error))
            {
                msg += "\r\n";
            }
            if (!string.IsNullOrEmpty(code))
            {
                msg += "\r\nCode : " + code;
            }
            if (!string.IsNullOrEmpty(details))
            {
                msg += "\r\n" + details;
            }
            if (!string.IsNullOrEmpty(cmdData.Error))
            {
                msg += "\r\n" + cmdData.Error;
            }
            _ = MessageBox.Show(msg, ConstCommon.AppName, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        /// <summary>
        /// Reports the Result of the last command handled on this instance: true after
        /// SucceedCommandProc, false after FailCommandProc.
        /// </summary>
        public bool GetCmdResult()
        {
            return cmdData.Result;
        }
    }
}
