/*
 * Replaces the running tool with a newly downloaded copy. It writes a batch file that force-ends
 * this process by its ID, waits, copies the downloaded folder over the target folder with xcopy,
 * waits again and restarts the executable with the original arguments, logging each step.
 * ReplaceUpdateToolCmdProc writes that batch and hands a command dictionary to the base class.
 * SetCmdDataName points the command at the batch file, and SetCmdDataArguments turns the
 * dictionary into one quoted JSON argument. CmdExecFinished then judges the run from its output,
 * exit code and error text.
 */
using CommonUpdateTool.Const;
using CommonUpdateTool.Utility;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using ZalroRo.Common.Command.Command;

namespace CommonUpdateTool.Command
{
    internal class CommandExecReplace : CommandExecBase
    {
        public async Task ReplaceUpdateToolCmdProc(string sourceFolderPath, string copyFolderPath)
        {
            try
            {
                if (Directory.Exists(UtilityResources.GetBatchExecFolderPath()) == false)
                {
                    Directory.CreateDirectory(UtilityResources.GetBatchExecFolderPath());
                }
                Dictionary<string, string> dicCmd = new Dictionary<string, string>();
                // Only the step1 state does any work. Moving to step2 first means a second call
                // does nothing, even if writing the batch or SetCommandData later throws.
                if (CmdStep == (int) ConstCmdInfo.CmdStep.step1)
                {
                    CmdStep = (int)ConstCmdInfo.CmdStep.step2;
                    dicCmd.Add(ConstCmdInfo.key_api, ConstCmdInfo.api_replace_update_tool);
                    // バッチファイルの作成
                    var batchContent = GetReplaceUpdateToolBatchContent(sourceFolderPath, copyFolderPath);
                    File.WriteAllText(UtilityResources.GetReplaceBatchFilePath(), batchContent);
                    await Task.Delay(100);
                    await SetCommandData(dicCmd);
                }
            }
            catch (Exception ex)
            {
                // A failure such as an I/O error while writing the batch is logged and reported as
                // a failed result instead of being rethrown.
                SaveLog.AddLogInfo($"ReplaceUpdateToolCmdProc", $"Exception", "", $"{ex.Message}");
                cmdData.Result = false;
            }
        }

        /// <summary>
        /// アップデートツールの置換用バッチファイルの内容取得
        /// </summary>
        /// <returns></returns>
        private string GetReplaceUpdateToolBatchContent(string sourceFolderPath, string copyFolderPath)
        {
            // 更新ツールの置換に必要な項目を事前取得
            var currentProcessID = UtilityResources.GetCurrentProcessID();
            var currentExecutablePath = UtilityResources.GetCurrentExecutablePath();
            var logFilePath = UtilityResources.GetReplaceLogFilePath();
            var error_msg = "Update failed. Please check your security settings and try again.";
            // The original arguments are escaped because the restart line passes them back inside
            // double quotes.
            string args = EscapeBatchArgument(MainForm.OriginalArg);

            // Each doubled quote in the verbatim string comes out as one double quote, so paths
            // with spaces stay one token. Unlike the copy and start steps, a taskkill failure only
            // logs and exits, with no message box.
            return $@"
@echo off

rem ログファイルへの保存設定（これをしないと実行が途中で止まってしまう）
set LOGFILE=""{logFilePath}""
echo Logging started > %LOGFILE%

rem 実行中のアプリケーションを終了(エラーが起きた場合、アプリ終了前はアプリ内でメッセージ表示)
taskkill /F /PID ""{currentProcessID}"" >nul 2>&1
if %ERRORLEVEL% neq 0 (
    echo taskkill fail : error code %ERRORLEVEL% >&2 >> %LOGFILE% 2>&1
    exit /b %ERRORLEVEL%
) else (
    echo taskkill succeed >> %LOGFILE% 2>&1
)

rem 数秒待機してプロセスが完全に終了するのを待つ
timeout /t 2 /nobreak >nul 2>&1

rem ダウンロードしたフォルダ内の全てのデータをコピー
xcopy ""{sourceFolderPath}"" ""{copyFolderPath}"" /E /V /R /Y /Z >nul 2>&1
if %ERRORLEVEL% neq 0 (
    echo xcopy fail : error code %ERRORLEVEL% >&2 >> %LOGFILE% 2>&1
    powershell -command ""Add-Type -AssemblyName PresentationFramework; [System.Windows.MessageBox]::Show('{error_msg} (Copy: %ERRORLEVEL%)', '{ConstCommon.AppName}', 'OK', 'Error')""
    exit /b %ERRORLEVEL%
) else (
    echo xcopy succeed >> %LOGFILE% 2>&1
)

rem 数秒待機してプロセスが完全に終了するのを待つ
timeout /t 2 /nobreak >nul 2>&1

rem アプリケーションを再起動
start """" ""{currentExecutablePath}"" ""{args}"" >nul 2>&1
if %ERRORLEVEL% neq 0 (
    echo start fail : error code %ERRORLEVEL% >&2 >> %LOGFILE% 2>&1
    powershell -command ""Add-Type -AssemblyName PresentationFramework; [System.Windows.MessageBox]::Show('{error_msg} (Start: %ERRORLEVEL%)', '{ConstCommon.AppName}', 'OK', 'Error')""
    exit /b %ERRORLEVEL%
) else (
    echo start succeed >> %LOGFILE% 2>&1
)
            ";
        }

        /// <summary>
        /// バッチファイル内の引用符付き引数として埋め込む文字列のエスケープ
        /// </summary>
        private static string EscapeBatchArgument(string value)
        {
            var sb = new StringBuilder();
            // Scanning starts as if inside quotes, since the result sits within the quoted
            // argument. Each double quote toggles that state, and only characters outside quotes
            // get a caret. Example: a"b&c"d gives a"b^&c"d, because the first quote leaves the
            // quoted region before the & is read.
            bool inQuotes = true;
            foreach (char c in value)
            {
                // CR and LF are dropped because a line break would end the batch command early.
                if (c == '\r' || c == '\n')
                {
                    continue;
                }
                // A percent sign is doubled both inside and outside quotes, so the batch does not
                // read it as the start of a variable reference.
                if (c == '%')
                {
                    sb.Append("%%");
                    continue;
                }
                if (c == '"')
                {
                    inQuotes = !inQuotes;
                }
                else if (!inQuotes && (c == '&' || c == '|' || c == '<' || c == '>' || c == '^'))
                {
                    sb.Append('^');
                }
                sb.Append(c);
            }
            return sb.ToString();
        }

        protected override void SetCmdDataName()
        {
            cmdData.Name = UtilityResources.GetReplaceBatchFilePath();
        }

        protected override void SetCmdDataArguments(Dictionary<string, string> dicCmd)
        {
            // The dictionary becomes JSON, unicode escapes in it are turned back into characters,
            // and the whole text is wrapped in one pair of double quotes to form the argument
            // string.
            var strJson = UtilityGeneral.GetJsonStringfromDictionary(dicCmd);
            strJson = UtilityGeneral.DecodeUnicodeEscapes(strJson);
            strJson = $"\"{strJson}\"";
            var byteArray = Encoding.UTF8.GetBytes(strJson);
            cmdData.Arguments = Encoding.UTF8.GetString(byteArray);
        }

        protected override async Task CmdExecFinished()
        {
            // ファイルサーバーからプロセスの戻り値が取得できない為、出力にて対応する。
            // 実行コマンド終了後の待機時間
            await Task.Delay(100);
            // 実行バッチの出力と、プロセスエラーで判定する。
            bool bSucceed = false;
            // Success needs the word succeed somewhere in the captured output, so empty output
            // always counts as failure. A nonzero exit code or any error text then overrides it to
            // failure.
            if (string.IsNullOrEmpty(cmdData.Output) == false && cmdData.Output.Contains(ConstCmdInfo.res_succeed))
            {
                bSucceed = true;
            }
            if (cmdData.ExitCode != 0 || string.IsNullOrEmpty(cmdData.Error) == false)
            {
                bSucceed = false;
            }
            // 成功時と失敗時の処理
            if (true == bSucceed)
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
            cmdData.Result = true;
            await Task.Delay(5);
        }
        private async Task FailCommandProc()
        {
            cmdData.Result = false;
            await Task.Delay(5);
            // Arguments, output, exit code and error text of the failed run are logged.
            SaveLog.AddLogInfo($"{cmdData.Arguments}", $"{cmdData.Output}", $"{cmdData.ExitCode}", $"{cmdData.Error}");
        }
    }
}
