/*
 * Installs a downloaded update. The first step extracts the downloaded zip in the temporary
 * download folder and ends any process using the app's current file. It then finds the installer
 * in the folder named after the zip and hands it to the base class to run with the /qf option. The
 * installer path is kept in the static SetupFilePath, so RunSetupCmdProc must run before
 * SetCmdDataName reads it. When the run ends, CmdExecFinished judges success by exit code alone:
 * success on a run_setup command refreshes the app version in MainForm.ArgData, while failure
 * closes the progress display and shows any code, detail or error text.
 */
using CommonUpdateTool.Const;
using CommonUpdateTool.Utility;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using System.Windows.Forms;
using ZalroRo.Common.Command.Command;

namespace CommonUpdateTool.Command
{
    internal class CommandExecUpdate : CommandExecBase
    {
        //===========================================================
        // プロパティ
        //===========================================================
        private static string SetupFilePath = "";
        /// <summary>
        /// データ配布のアップデート可能に使用
        /// </summary>
        public static bool UpdateEnabled = false;

        public MainForm f_main;
        //===========================================================
        // メソッド
        //===========================================================
        /// <summary>
        /// インストーラーの実行
        /// </summary>
        /// <returns></returns>
        public async Task RunSetupCmdProc()
        {
            Dictionary<string, string> dicCmd = new Dictionary<string, string>();
            var downloadPath = UtilityResources.GetTmpDownloadFolderPath();
            var zipPath = Path.Combine(downloadPath, UtilityUpdate.DownloadFileName);
            // Step1 advances to step2 at once, so repeated calls skip the work. The error step
            // only logs and shows a message.
            switch (CmdStep)
            {
                case (int)ConstCmdInfo.CmdStep.step1:
                    CmdStep = (int)ConstCmdInfo.CmdStep.step2;
                    await Task.Delay(1000);
                    // zipファイルを展開 
                    if (!UtilityGeneral.DecompressZipToFile(zipPath, downloadPath, ""))
                    {
                        // The method re-enters itself in the error step. That case has no await,
                        // so it logs and shows its message before the call returns, and this call
                        // then returns too.
                        CmdStep = (int)ConstCmdInfo.CmdStep.error;
                        RunSetupCmdProc();
                        return;
                    }
                    await Task.Delay(1000);
                    // 別プロセスでファイルをしようしている場合はプロセスを終了させる。
                    MainForm.ArgData.TryGetValue(ConstCmdInfo.key_app_current_file_path, out string appCurrentFilePath);
                    await Task.Run(() => UtilityGeneral.KillProcessByFilePath(appCurrentFilePath));
                    // インストーラーファイルの場所を取得
                    var zipFileFolderPath = Path.Combine(downloadPath, Path.GetFileNameWithoutExtension(zipPath));
                    var setupFileName= UtilityUpdate.GetSetupFileNameInDirectory(zipFileFolderPath);
                    SetupFilePath = Path.Combine(zipFileFolderPath, setupFileName);
                    // File.Exists is false for a directory. So if the lookup yields no file name
                    // and the combined path is just the folder, the error step runs.
                    if (!File.Exists(SetupFilePath))
                    {
                        CmdStep = (int)ConstCmdInfo.CmdStep.error;
                        RunSetupCmdProc();
                        return;
                    }
                    // インストーラー実行
                    UpdateEnabled = true;
                    dicCmd.Add(ConstCmdInfo.key_install_option, "/qf");
                    await SetCommandData(dicCmd);
                    break;
                case (int)ConstCmdInfo.CmdStep.error:
                    SaveLog.AddLogInfo($"RunSetup", $"{zipPath}", $"{SetupFilePath}", "");
                    MessageBox.Show(
                        UtilityResources.GetStringsValue("Msg_RunSetup_Fail"),
                        ConstCommon.AppName,
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Error
                    );
                    break;
                default:
                    break;
            }
        }

        protected override void SetCmdDataName()
        {
            cmdData.Name = SetupFilePath;
            cmdData.WorkingDir = Path.GetDirectoryName(SetupFilePath);
            // the setup runs elevated through the shell, so its output is not captured
            cmdData.Redirect = false;
        }

        protected override void SetCmdDataArguments(Dictionary<string, string> dicCmd)
        {
            dicCmd.TryGetValue(ConstCmdInfo.key_install_option, out string install_option);
            // If the key is absent, TryGetValue leaves install_option null and Arguments is set to
            // null.
            cmdData.Arguments = install_option;
        }

        protected override async Task CmdExecFinished()
        {
            bool bProgressClose = true;
            // The progress display stays open only when DataType is the name of
            // UpdateList.setup_latest; every other type closes it before the result is examined.
            if (DataType == UtilityUpdate.UpdateList.setup_latest.ToString())
            {
                bProgressClose = false;
            }
            if (bProgressClose)
            {
                await f_main.CloseProgress();
            }
            // The parsed output is kept for FailCommandProc, but success depends only on a zero
            // exit code.
            CmdResult = UtilityGeneral.GetDictionaryfromJsonString(cmdData.Output);
            bool bSucceed = true;
            if (cmdData.ExitCode != 0)
            {
                bSucceed = false;
            }
            if (bSucceed)
            {
                await SucceedCommandProc();
            }
            else
            {
                await FailCommandProc();
            }
        }

        private async Task SucceedCommandProc()
        {
            switch (CmdType)
            {
                // Only run_setup commands update the stored version; other command types do
                // nothing on success.
                case (int)ConstCmdInfo.ApiType.run_setup:
                    await Task.Delay(1);
                    UpdateAppVersion();
                    break;
                default:
                    break;
            }
        }

        private async Task FailCommandProc()
        {
            // 失敗時は現在のプログレスバーを閉じてメッセージを表示
            CmdResult.TryGetValue(ConstCmdInfo.res_code, out string code);
            CmdResult.TryGetValue(ConstCmdInfo.res_detail, out string details);
            SaveLog.AddLogInfo($"{cmdData.Arguments}", $"{cmdData.Output}", $"{cmdData.ExitCode}", $"{cmdData.Error}");
            string msg = "";
            await f_main.CloseProgress();
            // The message starts with a blank line only when at least one part exists, then adds
            // each non-empty part on its own line. For example, code E1 alone gives \r\n\r\nCode :
            // E1. With no parts, msg stays empty and no box appears, though the failure is still
            // logged.
            if (!string.IsNullOrEmpty(code) || !string.IsNullOrEmpty(details) || !string.IsNullOrEmpty(cmdData.Error))
            {
                msg += "\r\n";
            }
            if (!string.IsNullOrEmpty(code))
            {
                msg += $"\r\nCode : {code}";
            }
            if (!string.IsNullOrEmpty(details))
            {
                msg += $"\r\n{details}";
            }
            if (!string.IsNullOrEmpty(cmdData.Error))
            {
                msg += $"\r\n{cmdData.Error}";
            }
            if (!string.IsNullOrEmpty(msg))
            {
                MessageBox.Show(
                    $"{msg}",
                    $"{ConstCommon.AppName}",
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Error
                );
            }
        }

        /// <summary>
        /// アプリのバージョン情報の更新
        /// </summary>
        public void UpdateAppVersion()
        {
            MainForm.ArgData.TryGetValue(ConstCmdInfo.key_app_current_file_path, out string file_path);
            var app_ver = UtilityGeneral.GetFileVersion(file_path);
            // The stored version is replaced only when a non-empty version string was read, so a
            // file whose version cannot be read keeps the previous value.
            if (!string.IsNullOrEmpty(app_ver))
            {
                MainForm.ArgData[ConstCmdInfo.key_app_version] = app_ver;
            }
        }
    }
}
