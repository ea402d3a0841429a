/*
 * Sends requests to a remote service by writing each request as JSON, passing it as one quoted
 * command-line argument to an external connection tool, and reading the tool's output. Each public
 * Proc method acts only when the static CmdStep is 1, advances it, and hands a request dictionary
 * to SetCommandData. SetCommandData checks CmdType and CmdStep, resets the shared static cmdData
 * and runs ExecuteCommand on a thread-pool task. ExecuteCommand holds a named mutex, waits up to a
 * timeout and raises CmdFinished. The handler wired in the constructor parses the JSON output and
 * routes to success handling, which deletes uploaded log files, or to failure logging.
 */
using ZalroRo.Common.Command.Utility;
using ZalroRo.Common.Command.Properties;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using ZalroRo.Application.Xml;

namespace ZalroRo.Common.Command
{
    /// <summary>
    /// Only the event belongs to each instance; command type, step, data type, result and command
    /// data are static, so every instance reads and overwrites the same values.
    /// </summary>
    public class CommandExec
    {
        #region constants

        /////////////////////////////////////////////////////////////////////////
        // Constants:
        /////////////////////////////////////////////////////////////////////////
        private const int CmdTimeOutStd = 30000;           //30sec
        /// <summary>
        /// 30 * 60000 ms = 1,800,000 ms; InitCommandData uses it only for the two long-running
        /// command types.
        /// </summary>
        private const int CmdTimeOutLong = 30 * 60000;     //30min
        /// <summary>
        /// Every run of ExecuteCommand opens a mutex with this name, so only one tool run holds it
        /// at a time.
        /// </summary>
        private const string CmdMutex = "CmdMutex_APE";


        /// <summary>
        /// Both texts are read once, when the class is first used, and shown only in the message
        /// box for a mutex conflict.
        /// </summary>
        private static readonly string SoftwareName = LanguageXmlSettings.getTranslatedValue("_@_softwareName");
        private static readonly string MessageMutexFailed = LanguageXmlSettings.getTranslatedValue("_@_cloudMutexFailed");

        #endregion


        #region properties

        // Properties:
        /////////////////////////////////////////////////////////////////////////
        // Member Variables and Constants:
        /////////////////////////////////////////////////////////////////////////
        public static int CmdType;                                  //コマンドタイプ
        public static string DataType;                              //送信データタイプ
        public static int CmdStep;                                  //コマンド実行ステップ
        /// <summary>
        /// InitCommandData clears this before each run, and the finished handler replaces it with
        /// the parsed tool output.
        /// </summary>
        public static Dictionary<string, string> CmdResult = new Dictionary<string, string>();  //コマンド送信により、取得したデータを保存する

        /// <summary>
        /// ExecuteCommand raises this on the thread-pool thread, so handlers do not run on the UI
        /// thread.
        /// </summary>
        public event EventHandler CmdFinished;

        /// <summary>
        /// Because CmdData is a struct stored in a static field, the field assignments in this
        /// class change the shared value in place.
        /// </summary>
        public static CmdData cmdData;
        #endregion


        public CommandExec()
        {
            // Subscribing here means every run, whether finished, timed out, refused by the mutex
            // or failed with an exception, is classified as success or failure.
            CmdFinished += CmdExec_Finished;
        }


        /// Method get current date time from server
        public async Task GetCurrentDateTimeProc()
        {
            // For any CmdStep other than 1 the method returns without sending; incrementing before
            // the call means a repeat call with the same step does nothing.
            Dictionary<string, string> dicCmd = new();
            // STEP-1
            if (CmdStep == 1)
            {
                //次のステップに進む
                CmdStep++;
                dicCmd.Add("api", "get_date_time");
                await SetCommandData(dicCmd);
            }
            else
                return;
        }
        /// Method check app ID from server
        public async Task CheckAppIDCmdProc()
        {
            Dictionary<string, string> dicCmd = new ();
            // STEP-1
            if (CmdStep == 1)
            {
                //次のステップに進む
                CmdStep++;
                dicCmd.Add("api", "check_appid");
                dicCmd.Add("id", "YOUR-APP-ID");

                await SetCommandData(dicCmd);
            }
            else
                return;
        }
        /// Method for check GUID from server
        public async Task CheckGUIDCmdProc()
        {
            Dictionary<string, string> dicCmd = new ();
            switch (CmdStep)
            {
                // STEP-1
                case 1:
                    //次のステップに進む
                    CmdStep++;
                    dicCmd.Add("api", "check_guid");

                    await SetCommandData(dicCmd);
                    break;
                default:
                    break;
            }
        }
        /// Method for get OTP from server
        public async Task GetCertCodeCmdProc(string mailAddress, string language)
        {
            Dictionary<string, string> dicCmd = new ();
            switch (CmdStep)
            {
                // STEP-1
                case 1:
                    //次のステップに進む
                    CmdStep++;
                    dicCmd.Add("api", "get_cert_code");
                    dicCmd.Add("mail_address", mailAddress);
                    dicCmd.Add("language", language);
                    // The OS edition name is sent with the mail address and language.
                    dicCmd.Add("os_edition", UtilityGeneral.GetOSEditionName());
                    await SetCommandData(dicCmd);
                    break;
                default:
                    break;
            }
        }
        /// Method for check OTP from server
        public async Task CheckCertCodeCmdProc(string mailAddress, string certCode)
        {
            Dictionary<string, string> dicCmd = new ();
            switch (CmdStep)
            {
                // STEP-1
                case 1:
                    //次のステップに進む
                    CmdStep++;
                    dicCmd.Add("api", "check_cert_code");
                    dicCmd.Add("mail_address", mailAddress);
                    dicCmd.Add("cert_code", certCode);

                    await SetCommandData(dicCmd);
                    break;
                default:
                    break;
            }

        }
        //コンテンツ情報取得
        public async Task GetContentCmdProc(string seriese, string folderPath, string motorType,string motorSerial)
        {
            Dictionary<string, string> dicCmd = new();
            switch (CmdStep)
            {
                // STEP-1 : Absデータ抽出
                case 1:
                    //次のステップに進む
                    CmdStep++;

                    // The request asks for absolute data with a fixed user access level and app
                    // type.
                    dicCmd.Add("api", "get_content");
                    dicCmd.Add("content_type", "AbsData");
                    dicCmd.Add("series", seriese);
                    dicCmd.Add("folder_path", folderPath);
                    dicCmd.Add("motor_type", motorType);
                    dicCmd.Add("motor_serial", motorSerial);
                    dicCmd.Add("access_level", "user");
                    dicCmd.Add("app_type", "VPV_APE");
                    await SetCommandData(dicCmd);
                    break;
                default:
                    break;
            }

        }

        //ログをアップロードする
        public async Task SetLogCmdProc()
        {
            //ログファイル作成(送信失敗のログを統合ログに書き込む)
            SaveLog.SaveLogInfo();
            //ログ登録先のファイルがなければ、終了
            if (SaveLog.ReadLogInfo().Item2 == false)
                return;
            // Pending log entries are saved first; if ReadLogInfo reports false, the method
            // returns before CmdStep is checked or changed.
            Dictionary<string, string> dicCmd = new();
            switch (CmdStep)
            {
                // STEP-1
                case 1:
                    //次のステップに進む
                    CmdStep++;

                    dicCmd.Add("api", "set_content");
                    dicCmd.Add("content_type", "LogData");
                    // The tool receives the log folder, not a list of files; SucceedCommandProc
                    // later deletes the files ReadLogInfo returns.
                    dicCmd.Add("folder_path", SaveLog.FolderPathLog); //Logファイルが置かれたフォルダパスを渡す
                    dicCmd.Add("app_type", "VPV_APE");
                    await SetCommandData(dicCmd);
                    break;
                default:
                    break;
            }

        }

        private void CmdExec_Finished(Object sender, EventArgs e)
        {
            // Result ( { "result" : "succeed" })
            CmdResult = UtilityGeneral.GetDictionaryfromJsonString(cmdData.Output);

            // Success needs both conditions: output {"result":"succeed"} with exit code 1 still
            // counts as a failure, and exit code 0 without that key also fails.
            bool flagSuccess = false;

            if (CmdResult.ContainsKey("result") && (CmdResult["result"] == "succeed"))
            {
                flagSuccess = true;
            }

            // Timeouts, mutex conflicts and exceptions all leave ExitCode at -1, so those runs
            // always take the failure path.
            if (cmdData.ExitCode != 0)
            {
                flagSuccess = false;
            }

            //コマンド送信成功時の後続処理
            if (flagSuccess == true)
            {
                SucceedCommandProc();
            }
            else
            {
                FailCommandProc();
            }

        }

        /// <summary>
        /// 正常終了時の処理
        /// </summary>
        private void SucceedCommandProc()
        {
            switch (DataType)
            {
                //ログファイル送信の場合、送信したログファイルをすべて削除する
                case "LogData":
                    (IEnumerable<string> pathArray, bool result) = SaveLog.ReadLogInfo();
                    if (result == false)
                        return;

                    foreach (string path in pathArray)
                    {
                        try
                        {
                            // A file that cannot be deleted is reported to the console and the
                            // loop goes on with the rest.
                            File.Delete(path);
                        }
                        catch (Exception ex)
                        {
                            System.Console.WriteLine(ex.Message);
                        }
                    }

                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// 異常終了時の処理
        /// </summary>
        private void FailCommandProc()
        {
            // The failed request, its output, exit code and error text are added to the log so
            // they can be uploaded later with the log data.
            SaveLog.AddLogInfo(cmdData.Arguments, cmdData.Output, cmdData.ExitCode.ToString(), cmdData.Error);
        }

        #region method for Command Exec
        //コマンド実行用データをセットして、コマンド実行
        private async Task SetCommandData(Dictionary<string,string> dicCmd)
        {
            // These checks return without running anything, after the caller has already advanced
            // CmdStep.
            if (CmdType <= (int)CmdTypeKind.NONE || CmdType >= (int)CmdTypeKind.MAX)
                return;

            // The step must lie strictly between the begin and end values of the step enum.
            if (CmdStep <= (int)Const.ConstCmdInfo.CmdStep.begin || CmdStep >= (int)Const.ConstCmdInfo.CmdStep.end)
                return;

            //初期化
            InitCommandData();

            // parse to Json Text for command, and convert string for special character
            string arguments = UtilityGeneral.GetJsonStringfromDictionary(dicCmd);
            // Unicode escapes from JSON serialization are turned back into the literal characters
            // before quoting.
            arguments = UtilityGeneral.DecodeUnicodeEscapes(arguments);
            // Quoting makes the whole JSON text reach the tool as a single argument, with its
            // inner quotes intact.
            arguments = QuoteArgument(arguments);

            // Round-tripping through UTF-8 leaves well-formed text unchanged; a lone surrogate
            // character becomes U+FFFD.
            cmdData.Arguments = Encoding.UTF8.GetString(Encoding.UTF8.GetBytes(arguments));

            // execute command
            await Task.Run(() =>
            {
                // The blocking wait for the tool runs on the thread pool, so the awaiting caller's
                // thread stays free.
                ExecuteCommand();
            });
        }


        /// <summary>
        /// 1つのコマンドライン引数として渡せるように、引用符とバックスラッシュをエスケープして囲む
        /// </summary>
        private static string QuoteArgument(string value)
        {
            StringBuilder sb = new StringBuilder("\"");
            int backslashes = 0;
            foreach (char c in value)
            {
                if (c == '\\')
                {
                    backslashes++;
                    continue;
                }
                // This follows the Windows argument rules: backslashes stay literal unless a quote
                // follows. For a\"b the one pending backslash becomes three before the quote,
                // giving a\\\"b, which parses back to a\"b.
                sb.Append('\\', c == '"' ? backslashes * 2 + 1 : backslashes);
                sb.Append(c);
                backslashes = 0;
            }
            // Trailing backslashes are doubled so the closing quote is not escaped: a\ becomes
            // "a\\".
            sb.Append('\\', backslashes * 2);
            sb.Append('"');
            return sb.ToString();
        }


        /// <summary>
        /// CmdData初期化
        /// </summary>
        private void InitCommandData()
        {
            //キューブのpythonコードファイル取得
            cmdData.Name = UtilityResources.GetConnectToolFilePath();

            // ExitCode starts at -1 so a run that never records a real exit code is treated as
            // failed.
            cmdData.Output = "";
            cmdData.Error = "";
            cmdData.ExitCode = -1;
            cmdData.Result = false;
            CmdResult.Clear();

            //タイムアウト時間のセット
            switch (CmdType)
            {
                // Content and log upload commands get the 30-minute limit; all other types get 30
                // seconds.
                case (int)CmdTypeKind.SET_CONTENTS_INFO:
                case (int)CmdTypeKind.SET_LOG_PV_ACQUISITION:
                    cmdData.TimeOut = CmdTimeOutLong;
                    break;
                default:
                    cmdData.TimeOut = CmdTimeOutStd;
                    break;
            }
        }


        /// <summary>
        /// Command Executing
        /// </summary>
        private void ExecuteCommand()
        {
            try
            {
                
                using (Process process = new Process())
                {
                    Task<string> outputTask = null;
                    Task<string> errorTask = null;
                    bool createdNew;
                    // Passing true requests initial ownership; createdNew is false when a mutex
                    // with this name already exists, which marks another command as running.
                    using (Mutex mutex = new Mutex(true, CmdMutex, out createdNew))
                    {

                        if (createdNew == false)
                        {
                            // すでにCLOUD処理実行中
                            if (this.CmdFinished != null)
                            {
                                // The event is raised with empty output and ExitCode -1, so the
                                // handler routes this case to failure logging.
                                MessageBox.Show(MessageMutexFailed, SoftwareName, MessageBoxButton.OK, MessageBoxImage.Hand);
                                this.CmdFinished(this, new EventArgs());
                                return;
                            }

                        }

                        // queryの呼び出し設定
                        process.StartInfo.FileName = cmdData.Name;
                        process.StartInfo.Arguments = cmdData.Arguments;

                        // 出力のリダイレクト
                        process.StartInfo.CreateNoWindow = true;
                        process.StartInfo.UseShellExecute = false;
                        process.StartInfo.RedirectStandardOutput = true;
                        process.StartInfo.RedirectStandardInput = false;
                        process.StartInfo.RedirectStandardError = true;

                        // 呼び出し開始を行う
                        process.Start();
                        // Both streams start being read before the wait begins.
                        outputTask = process.StandardOutput.ReadToEndAsync();
                        errorTask = process.StandardError.ReadToEndAsync();

                        // 呼び出しの完了まで実行
                        if (cmdData.TimeOut >= 0)
                        {
                            process.WaitForExit(cmdData.TimeOut);
                        }
                        else
                        {
                            process.WaitForExit();
                        }

                    }
                    // プロセスが終了したか
                    if (process.HasExited)
                    {
                        // Output and error are read while the tool runs, so a large output cannot
                        // fill the pipe and block the tool before it exits.
                        cmdData.Output = outputTask.Result;
                        cmdData.Error = errorTask.Result;
                        cmdData.ExitCode = process.ExitCode;
                        if (this.CmdFinished != null)
                        {
                            this.CmdFinished(this, new EventArgs());
                        }
                    }
                    else
                    {
                        // On timeout the tool is killed and Output stays empty, so the handler
                        // records a failure.
                        cmdData.ExitCode = -1;
                        process.Kill();
                        // 異常終了時
                        if (this.CmdFinished != null)
                        {
                            this.CmdFinished(this, new EventArgs());
                        }
                    }

                }

            }
            catch (Exception ex)
            {
                // The exception is saved to the log file at once. Raising the event afterwards
                // adds a second failure entry through FailCommandProc.
                SaveLog.AddLogInfo("ExecuteCommand", "", "", ex.Message);
                SaveLog.SaveLogInfo();
                cmdData.ExitCode = -1;
                if (this.CmdFinished != null)
                {
                    this.CmdFinished(this, new EventArgs());
                }
            }

        }

        #endregion

        /// <summary>
        /// コマンド名と、渡す引数を取り扱う構造体
        /// </summary>
        public struct CmdData
        {
            public string Name;		//コマンド名
            public string Arguments;//Cubeに送信するJSONデータ
            public string Output;   //プログラム終了後の標準出力データ
            public string Error;    //プログラム終了後のエラー標準出力データ
            /// <summary>
            /// ExecuteCommand treats a negative value as no limit.
            /// </summary>
            public int TimeOut;		//実行(引数の)のコマンド実行のタイムアウト時間[ms]
            public int ExitCode;	//プログラムの戻り値。未実行・タイムアウト・例外時は-1。
            public bool Result;		//コマンド実行結果
            public bool Repeat;		//コマンド繰り返し実行フラグ
        }
    }
}
