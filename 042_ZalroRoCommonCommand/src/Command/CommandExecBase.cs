using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using ZalroRo.Application.Xml;
using ZalroRo.Common.Command.Const;
using ZalroRo.Common.Command.Utility;

namespace ZalroRo.Common.Command.Command
{
    /// <summary>
    /// Common Command
    /// </summary>
    public abstract class CommandExecBase
    {
        #region Parameter define

        //default TimeOut value 30S
        protected const int CmdTimeOutStd = 30 * 1000;

        //mini TimeOut value is 5S
        public const int CmdTimeOutMini = 5 * 1000;

        //short TimeOut value is 10S
        public const int CmdTimeOutShort = 10 * 1000;

        //Maximum TimeOut value
        protected const int CmdTimeOutLong = 30 * 60 * 1000;

        // define Cmd Mutex, avoid multi-start
        protected const string CmdMutex = "CmdMutex_DES";

        /// <summary>
        /// Current Command Type
        /// </summary>
        public static int CmdType;

        /// <summary>
        /// Current reserved
        /// </summary>
        public static string DataType;

        /// <summary>
        /// Current command step
        /// </summary>
        public static int CmdStep;

        /// <summary>
        /// command execute result, exit is true, error is false
        /// </summary>
        public static bool IsCmdFinished; 

        /// <summary>
        /// auto update is check
        /// </summary>
        public static bool AutoUpdate;

        /// <summary>
        /// Keys of the entries a command works through, the index of the current one, and the
        /// entries that failed
        /// </summary>
        public static List<string> DataList = new List<string>();
        public static int DataCount;
        public static string FailList = "";

        #endregion


        #region Struct define

        /// <summary>
        /// Cmd Data
        /// </summary>
        protected struct CmdData
        {
            //Exe File Name
            public string Name;

            //input cmd arguments
            public string Arguments;

            //return output
            public string Output;

            //return error
            public string Error;

            //CmdMutex 
            public string Mutex;

            //timeout value
            public int TimeOut;

            //return exitCode
            public int ExitCode;

            //return result
            public bool Result;

            //Is Redirect output And error
            public bool Redirect;

            //working directory
            public string WorkingDir;
        }

        #endregion


        #region Variables

        /// <summary>
        /// Set by the output handler when the null end-of-stream line arrives; the redirect branch
        /// waits on it before reading the builder. It is never reset, so a second run on the same
        /// instance can see it already signalled.
        /// </summary>
        private AutoResetEvent outputWaitHandle = new AutoResetEvent(false);
        /// <summary>
        /// Same role as outputWaitHandle for standard error, signalled on the null end-of-stream
        /// line.
        /// </summary>
        private AutoResetEvent errorWaitHandle = new AutoResetEvent(false);

        /// <summary>
        /// return Cmd exec Parameters
        /// </summary>
        protected static Dictionary<string, string> CmdResult = new Dictionary<string, string>();

        /// <summary>
        /// Static struct shared by every subclass and instance, so only one command's data is held
        /// at a time; a new call overwrites the previous fields.
        /// </summary>
        protected static CmdData cmdData;

        #endregion


        #region Protected method define


        /// <summary>
        ///  set upload Cmd Data name
        /// </summary>
        protected abstract void SetCmdDataName();

        /// <summary>
        ///  set Cmd Data arguments, a subclass may replace the JSON argument
        /// </summary>
        protected virtual void SetCmdDataArguments(Dictionary<string, string> dicCmd)
        {
        }

        /// <summary>
        /// CmdExec is finished to do,must async
        /// </summary>
        protected abstract Task CmdExecFinished();

        /// <summary>
        /// Call n-DiscCli.exe Command
        /// </summary>
        /// <param name="dicCmd"></param>
        protected async Task SetCommandData(Dictionary<string, string> dicCmd)
        {
            // Begin and end are sentinels, so only values strictly between them are real APIs;
            // anything else shows a warning and nothing runs.
            if (CmdType <= (int)ConstCmdInfo.ApiType.begin || CmdType >= (int)ConstCmdInfo.ApiType.end)
            {
                MessageBox.Show(@"Undefined API", LanguageXmlSettings.SOFTWARE_NAME, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            // An out-of-range step returns silently with no message and no log entry, and
            // CmdExecFinished is not called.
            if (CmdStep <= (int)ConstCmdInfo.CmdStep.begin || CmdStep >= (int)ConstCmdInfo.CmdStep.end)
            {
                return;
            }
            
            // Resetting must come before SetCmdDataName so the subclass sees cleared results and
            // the timeout for this CmdType.
            InitCommandData();

            SetCmdDataName();

            // The dictionary is turned into JSON, escaped unicode is turned back into plain
            // characters, and the whole text is wrapped in double quotes so it reaches the helper
            // as one argument.
            var arg = UtilityGeneral.GetJsonStringfromDictionary(dicCmd);
            arg = UtilityGeneral.DecodeUnicodeEscapes(arg);
            arg = "\"" + arg + "\"";
            // Encoding to UTF-8 and decoding again gives back the same text for valid strings;
            // unpaired surrogates become replacement characters.
            cmdData.Arguments = Encoding.UTF8.GetString(Encoding.UTF8.GetBytes(arg));
            SetCmdDataArguments(dicCmd);

            // A missing helper file is only logged; no message is shown and CmdExecFinished is not
            // called, so IsCmdFinished keeps the false set above.
            if (!File.Exists(cmdData.Name))
            {
                //cmd execute file is no exists
                SaveLog.AddLogInfo(cmdData.Arguments, "", "", @"CmdFile_NotExists");
                return;
            }

            // The argument always holds at least the two added quotes here, so this branch cannot
            // run on the current path.
            if (string.IsNullOrEmpty(cmdData.Arguments))
            {
                SaveLog.AddLogInfo(cmdData.Arguments, "", "", @"Command_Blank");
                MessageBox.Show(LanguageXmlSettings.getValue("Cloud_Msg_Command_Blank"), LanguageXmlSettings.SOFTWARE_NAME, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            // Runs the process off the calling thread so waiting for the helper does not block the
            // UI.
            await Task.Run(() => { return ExecuteCommand(); });

        }

        /// <summary>
        /// Init CommandData
        /// </summary>
        private void InitCommandData()
        {
            //init CommandData
            cmdData.Output = "";
            cmdData.Error = "";
            // -1 marks "no exit code yet"; the same value is used for timeout and exception.
            cmdData.ExitCode = -1;
            cmdData.Result = false;
            cmdData.Redirect = true;
            cmdData.WorkingDir = "";
            cmdData.Mutex = CmdMutex;
            
            IsCmdFinished = false;
            CmdResult.Clear();
            
            // Content transfers get 30 minutes, quick checks get 10 seconds, update-list display
            // or download waits with no limit (-1), and anything else gets 30 seconds.
            switch (CmdType)
            {
                case (int)ConstCmdInfo.ApiType.get_content:
                case (int)ConstCmdInfo.ApiType.set_content:
                    cmdData.TimeOut = CmdTimeOutLong;
                    break;

                case (int)ConstCmdInfo.ApiType.get_date_time:
                case (int)ConstCmdInfo.ApiType.check_appid:
                case (int)ConstCmdInfo.ApiType.check_update_list:
                case (int)ConstCmdInfo.ApiType.set_collect_agree_info:
                    cmdData.TimeOut = CmdTimeOutShort;
                    break;

                case (int)ConstCmdInfo.ApiType.show_update_list:
                case (int)ConstCmdInfo.ApiType.get_update_list:
                    //timeout value
                    cmdData.TimeOut = -1;
                    break;

                default:
                    //common timeout value
                    cmdData.TimeOut = CmdTimeOutStd;
                    break;
            }
        }

        /// <summary>
        ///  execute Command 
        /// </summary>
        protected virtual async Task ExecuteCommand()
        {
            try
            {
                var outputBuilder = new StringBuilder();
                var errorBuilder = new StringBuilder();

                using (var cmdProcess = new Process())
                {
                    // The mutex is requested as initially owned; a second run with the same name
                    // is stopped when hasCreatedMutex is false.
                    using (var mutex = new Mutex(true, cmdData.Mutex, out var hasCreatedMutex))
                    {
                        // Another command already holds the mutex, so this run is not started.
                        if (!hasCreatedMutex)
                        {
                            SaveLog.AddLogInfo(cmdData.Arguments, "", "", @"Cmd_AlreadyRunning");
                            cmdData.ExitCode = -1;
                            await (CmdExecFinished());
                            return;
                        }

                        //Setting ProcessInfo
                        cmdProcess.StartInfo.FileName = cmdData.Name;
                        cmdProcess.StartInfo.Arguments = cmdData.Arguments;
                        cmdProcess.StartInfo.WorkingDirectory = cmdData.WorkingDir;
                        cmdProcess.StartInfo.CreateNoWindow = true;
                        
                        // is not redirect,cmd window isn't hidden
                        cmdProcess.StartInfo.RedirectStandardInput = false;

                        //not use system shell
                        cmdProcess.StartInfo.UseShellExecute = !cmdData.Redirect;

                        //Redirect output And error
                        cmdProcess.StartInfo.RedirectStandardOutput = cmdData.Redirect;
                        cmdProcess.StartInfo.RedirectStandardError = cmdData.Redirect;
                        // Exit events are enabled, but only the WaitForExit calls below decide
                        // when the process is finished.
                        cmdProcess.EnableRaisingEvents = true;

                        // Output can only be redirected when the shell is not used, and "RunAs"
                        // elevation only works through the shell, so a run is either captured or
                        // elevated, never both.
                        if (cmdData.Redirect)
                        {
                            //redriect,need set encoding
                            cmdProcess.StartInfo.StandardOutputEncoding = Encoding.UTF8;
                            cmdProcess.StartInfo.StandardErrorEncoding = Encoding.UTF8;
                        }
                        else
                        {
                            //Administrator privileges
                            cmdProcess.StartInfo.Verb = "RunAs";
                        }

                        //add output receive event
                        cmdProcess.OutputDataReceived += delegate (object sender, DataReceivedEventArgs e)
                        {
                            if (e.Data == null)
                            {
                                outputWaitHandle.Set();
                            }
                            else
                            {
                                outputBuilder.AppendLine(e.Data);
                            }
                        };

                        //add error receive event
                        cmdProcess.ErrorDataReceived += delegate (object sender, DataReceivedEventArgs e)
                        {
                            if (e.Data == null)
                            {
                                errorWaitHandle.Set();
                            }
                            else
                            {
                                errorBuilder.AppendLine(e.Data);
                            }
                        };
                        
                        // Start Process
                        cmdProcess.Start();

                        // Asynchronous reading has to start after Start and before the wait,
                        // otherwise a full output pipe can stall the helper until the timeout.
                        if (cmdData.Redirect)
                        {
                            //start receive Redirect
                            cmdProcess.BeginOutputReadLine();
                            cmdProcess.BeginErrorReadLine();
                        }

                        //wait for process exit
                        if (cmdData.TimeOut >= 0)
                        {
                            //waiting to finish within regulated time
                            cmdProcess.WaitForExit(cmdData.TimeOut);
                        }
                        else
                        {
                            //waiting to finish 
                            cmdProcess.WaitForExit();
                        }

                        // Releasing and disposing here frees the name before the result is handled;
                        // the using block disposes it again, which has no further effect.
                        mutex.ReleaseMutex();
                        mutex.Dispose();

                        // After a timed wait, HasExited tells a normal exit from a timeout; on
                        // timeout the process is killed and the exit code stays -1.
                        if (cmdProcess.HasExited)
                        {
                            //get process exit code
                            cmdData.ExitCode = cmdProcess.ExitCode;
                        }
                        else
                        {
                            //cmd execute time-out
                            cmdData.ExitCode = -1;
                            cmdProcess.Kill();
                        }

                        // Wait for the Redirect output and error to be completed.
                        if (cmdData.Redirect)
                        {
                            // Waits until both streams have sent their null line, so the builders
                            // hold every line before they are read. After a kill the pipes close,
                            // which should still let both handles be set.
                            await Task.Run(() =>
                            {
                                outputWaitHandle.WaitOne();
                                errorWaitHandle.WaitOne();
                            });
                            cmdData.Output = outputBuilder.ToString();
                            cmdData.Error = errorBuilder.ToString();
                        }

                        // Subclasses read cmdData and fill CmdResult here; this is called on both
                        // success and exception paths.
                        await (CmdExecFinished());
                    }
                }
            }
            catch (Exception e)
            {
                // Start fails with an exception when the user declines the elevation prompt, which
                // ends up here with exit code -1.
                SaveLog.AddLogInfo(cmdData.Arguments, "", "", $@"{e.Message}");
                cmdData.ExitCode = -1;
                await (CmdExecFinished());
            }
        }

        #endregion
    }
}
