/*
 * Sends one request from the main software to the connect tool and checks the tool's JSON reply.
 * SetDataCollectAgreeInfoCmdProc builds the api/agree pair at step1 and hands it to
 * SetCommandData. SetCmdDataName points the command at the tool's file path. CmdExecFinished
 * parses the output into CmdResult, logs a failed reply and marks the command finished.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using ZalroRo.Common.Command.Const;
using ZalroRo.Common.Command.Utility;

namespace ZalroRo.Common.Command.Command
{
    /// <summary>
    /// 本体ソフトから接続ツールへ要求を送る
    /// </summary>
    public class CommandExecConnect : CommandExecBase
    {
        /*******************************************************************************
        * 登録：データ収集同意情報
        *******************************************************************************/
        public async Task SetDataCollectAgreeInfoCmdProc(bool isAgree)
        {
            Dictionary<string, string> dicCmd = new Dictionary<string, string>();

            if (CmdStep == (int)ConstCmdInfo.CmdStep.step1)
            {
                // The step is advanced before the await, so a second call made while the send is
                // running no longer matches step1 and does not send again.
                CmdStep++;
                dicCmd.Add("api", "set_collect_agree_info");
                dicCmd.Add("agree", isAgree ? "1" : "0");
                await SetCommandData(dicCmd);
            }
        }

        protected override void SetCmdDataName()
        {
            // ファイル名設定
            cmdData.Name = UtilityResources.GetConnectToolFilePath();
        }

        protected override Task CmdExecFinished()
        {
            // 成功は "result" が "succeed" かつ終了コード 0 のとき。失敗はログに残す
            CmdResult = UtilityGeneral.GetDictionaryfromJsonString(cmdData.Output);
            // A missing "result" key is tested first, so the indexer is never reached for an
            // absent key; a missing key counts as a failure and is logged.
            if (!CmdResult.ContainsKey("result") || CmdResult["result"] != "succeed" || cmdData.ExitCode != 0)
            {
                SaveLog.AddLogInfo(cmdData.Arguments, cmdData.Output, cmdData.ExitCode.ToString(), cmdData.Error);
            }
            // This is set on success and on failure alike; only the log entry tells the two apart.
            IsCmdFinished = true;
            return Task.FromResult(0);
        }
    }
}
