/*
 * Handles the device side of the parameter settings window: checking and writing the FB filter
 * choice, turning grid rows into device words, sending and reading parameters as background tasks,
 * and applying changes by reset or restart. Send and read follow the same pattern. A task is built
 * with one memory range per run of rows sharing a DeviceNo, its events are subscribed, a progress
 * window is shown and its owner disabled, and then the task starts. Progress and stop handlers
 * post their UI work to the window's dispatcher. The stop handler does the follow-up work,
 * unsubscribes the task and re-enables the owner. The handlers share usb, progress, the task
 * fields, the parameter counters, reflectionStatus, errorItemDic and the OutRangeRead and
 * messageFlg flags.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Interop;
using Microsoft.Win32;
using ZalroRo.Common.Windows;
using ZalroRo.Application.Usb;
using ZalroRo.Common.Graph;
using ZalroRo.Service;
using ZalroRo.Service.Status;
using ZalroRo.Service.Parameter;
using ZalroRo.Application.Data;
using ZalroRo.Application.Data.Files.ParameterSetting;
using ZalroRo.Application.Xml;
using ZalroRo.Common.Utility;
using static ZalroRo.Application.Data.Const.Status;
using DeviceTypes = ZalroRo.Application.Usb.Usb.DeviceTypes;

namespace ZalroRo.Application.Windows
{
    /// <summary>
    /// パラメータ設定ウインドウ
    /// </summary>
    public partial class ParameterSettingWindow : WindowBase, ICreateWithNewFile
    {
        /// <summary>
        /// FB Filterパラメータの設定値を装置に書き込みます
        /// </summary>
        /// <returns></returns>
        private bool WriteFBFilterToRomRam()
        {
            // A selection of 0 means no FB filter is chosen, so nothing is checked or written and
            // the caller may go on.
            if (0 == FBFilterSettingSelection)
            {
                return true;
            }

            // 920でFB Filterが選択ずみの場合、920から書き込んでいるのでコピーしない
            int fbFilterSelected = usb.ReadWordData(DeviceTypes.RAM, 7518);
            // The user is asked only when the device's current selection differs from the one
            // chosen in the window.
            if (FBFilterSettingSelection != fbFilterSelected)
            {
                // The candidate list is split on '|', and both selection values are used directly
                // as indexes into it to build the two captions in the prompt.
                string[] texts = FB_FILTER_SETTING_CANDIDATE.Split('|');
                MessageBoxResult result = System.Windows.MessageBox.Show(string.Format(SEND_DIFFERENT_FB_FILTER, texts[fbFilterSelected], texts[FBFilterSettingSelection]),
                DIALOG_TITLE, MessageBoxButton.YesNoCancel, MessageBoxImage.Question);
                // Yes writes the chosen value to both RAM and ROM. No leaves the device unchanged
                // but still returns true, so the caller goes on. Cancel alone returns false.
                if (result == MessageBoxResult.Yes)
                {
                    // RAM、ROM両方に書いておく
                    usb.WriteWordData(DeviceTypes.RAM, 7518, FBFilterSettingSelection);
                    usb.WriteWordData(DeviceTypes.ROM, 978, FBFilterSettingSelection);
                }
                else if (result == MessageBoxResult.Cancel)
                {
                    return false;
                }
            }
            return true;
        }

        // 420から821に指示位置補正が変更されているかどうか
        private bool CheckParaAbsPosCorrection(ParameterSettingDataSet paramDs)
        {
            // Only the first row whose DeviceNo is "R0208" is checked. It counts as changed when
            // its Value differs from its InitValue, and false is returned when no such row exists.
            for (int i = 0; i < paramDs.DataGridItemList.Count; i++)
            {
                ParameterSettingDataSet.DataGridItem item = paramDs.DataGridItemList[i];
                if ("R0208" == item.DeviceNo)
                {
                    if (item.Value == item.InitValue)
                    {
                        return false;
                    }
                    return true;
                }
            }
            return false;
        }

        // 既知のＡＢＳのエンコーダＮｏ製品を繋いでいるか
        private bool CheckABSEncoder()
        {
            // The long word read from RAM is compared with three fixed codes, and any of them
            // gives true.
            switch (usb.ReadLongData(DeviceTypes.RAM, 120))
            {
                case 10:
                case 13:
                case 18:
                    {
                        return true;
                    }
            }

            return false;
        }

        // VPH初期励磁済みかどうか
        private bool CheckVPHAbsPosSet()
        {
            // A nonzero long word at this ROM location is taken as already set.
            if (0 == usb.ReadLongData(DeviceTypes.ROM, 442))
            {
                return false;
            }

            return true;
        }

        // モータ初期励磁済みかどうか
        private bool CheckMotorAbsPosSet()
        {
            // Same test as CheckVPHAbsPosSet, on a different ROM location.
            if (0 == usb.ReadLongData(DeviceTypes.ROM, 486))
            {
                return false;
            }

            return true;
        }

        // 無効なデータをグリッドから取る
        private void ValidABSPosCorrection(ParameterSettingDataSet paramDs)
        {
            // Resets the first "R0208" row to the caption at candidate index 1. It also sets
            // reflectionStatus to RESTART_SIGNAL, so that ExecuteParameterReflect later takes the
            // restart path.
            for (int i = 0; i < paramDs.DataGridItemList.Count; i++)
            {
                ParameterSettingDataSet.DataGridItem item = paramDs.DataGridItemList[i];
                if ("R0208" == item.DeviceNo)
                {
                    string candidate = string.Empty;
                    item.GetCandidateCaption(1, out candidate);
                    item.Value = candidate;
                    reflectionStatus = RESTART_SIGNAL;
                    break;
                }
            }
        }

        /// <summary>
        /// パラメータを装置に書き込む際のタスクを作成する
        /// </summary>
        private ISendParameterTask CreateSendParameterTask()
        {
            ParameterSettingDataSet paramDs = this.Data as ParameterSettingDataSet;
            Service.UnitSystem.IProvideUnitService unitProvider = ServiceFactory.Instance.GetService<Service.UnitSystem.IProvideUnitService>(connection_);
            List<DeviceValue.MemoryRange> ranges = new List<DeviceValue.MemoryRange>();
            string tempDeviceNo = "";
            // Rows that share a DeviceNo and sit next to each other collapse into one long-word
            // range. For example, rows R0100, R0100, R0101 give two ranges. Only adjacent
            // duplicates collapse.
            for (int i = 0; i < paramDs.DataGridItemList.Count; i++)
            {
                ParameterSettingDataSet.DataGridItem item = paramDs.DataGridItemList[i];
                if (item.DeviceNo != tempDeviceNo)
                {
                    DeviceValue.MemoryRange address = new DeviceValue.MemoryRange(
                        new DeviceValue.DeviceAddress(item.DeviceNo), DeviceValue.DeviceValueTypes.Long);
                    ranges.Add(address);
                    tempDeviceNo = item.DeviceNo;
                    // totalSendParameterNum is the divisor for the progress bar in LongStatusSend.
                    // It grows here and goes back to zero only in ResetSendMembar, so it must be
                    // reset before the next task is created.
                    totalSendParameterNum++;
                }
            }
            Service.Parameter.ISendParameterService sendParameterService = ServiceFactory.Instance.GetService<Service.Parameter.ISendParameterService>(connection_);
            int quiet = 0;
            int rush = 0;
            // Without a communication speed setting, both intervals default to 0.
            if (configData_.CommunicationSpeend != null)
            {
                quiet = configData_.CommunicationSpeend.quietInterval;
                rush = configData_.CommunicationSpeend.rushInterval;
            }
            // The range count passed in always matches the ranges list built above.
            return sendParameterService.CreateTask(quiet, rush, ranges.Count, unitProvider.CreateUnitMemory(), ranges);
        }

        /// <summary>
        /// グリッド上に入力したデータを装置データに変換する
        /// </summary>
        public List<int> ConvertGridDataToDeviceData()
        {
            double writeValue = 0.0;
            double tmpPrecision = 0.0;
            // Produces one int per device word, in grid order. Rows that share a ParameterNo and
            // carry digit positions are merged into a single value.
            ParameterSettingDataSet paramDs = this.Data as ParameterSettingDataSet;
            int writeCnt = 0;
            List<int> writeValues = new List<int>();
            DeviceTypes deviceType = new DeviceTypes();
            int deviceAddress = 0;

            try
            {
                // The window stays disabled during the conversion, and the finally block
                // re-enables it on every path, including the error path.
                this.IsEnabled = false;

                while (paramDs.DataGridItemList.Count > writeCnt)
                {
                    // For a DeviceNo such as "R0208", Remove(1, 4) leaves the type letter "R".
                    // Remove(0, 1) leaves "0208", which parses to 208. A non-numeric tail throws,
                    // and the catch below reports it.
                    string tmpDeviceType = paramDs.DataGridItemList[writeCnt].DeviceNo.Remove(1, 4);

                    // 装置データを文字列から数値へ変換
                    if (!int.TryParse(paramDs.DataGridItemList[writeCnt].DeviceNo.Remove(0, 1), out int deviceNo))
                    {
                        // This exception only serves to reach the catch block, which reports the
                        // last converted device type and address.
                        throw new Exception();
                    }

                    Usb.Usb.ConvertDeviceCode(tmpDeviceType, deviceNo, out deviceType, out deviceAddress);

                    // デバイスバイト位置
                    int startPos = paramDs.DataGridItemList[writeCnt].StartPos;
                    int endPos = paramDs.DataGridItemList[writeCnt].EndPos;
                    // This may fill in StartPos and EndPos for a manufacturing-condition row. The
                    // new values are written back to the row, so SplitParam, which reads the
                    // stored values, sees them too.
                    CompensateStartPosEndPos(paramDs, ref startPos, ref endPos, writeCnt);

                    // VPHのX測位NG自動継続の有効バイト数指定はバイト飛びで指定できないため別途設定
                    if (startPos != 0 && endPos != 0)
                    {
                        // 同じParameterNoのコンテンツを検索
                        // XmlがしっかりしていればEvenに飛ぶことはない
                        int repitPar = 0;
                        // SplitParam consumes this row and every following row with the same
                        // ParameterNo. repitPar returns how many extra rows it used, and these are
                        // skipped here.
                        writeValue = SplitParam(paramDs, writeCnt, ref repitPar, startPos, endPos);
                        writeCnt += repitPar;
                    }
                    else
                    {
                        // OneParam returns the 0 passed in when no candidate caption matches.
                        writeValue = OneParam(paramDs, 0, tmpPrecision, writeCnt);
                    }

                    // The cast to int truncates any fractional part that is left after rounding.
                    writeValues.Add((int)writeValue);
                    writeCnt++;
                }

                // On success the list has one entry per device word processed.
                return writeValues;
            }
            catch
            {
                // On failure the partial list collected so far is returned. The caller cannot tell
                // this from a full result by the return value alone.
                string text = string.Format(LanguageXmlSettings.getValue("parameterSettingWarnning_FailDataSet"), deviceType, deviceAddress);
                ShowTaskModalMessage(text, DIALOG_TITLE, (uint)MessageBoxImage.Stop);
                return writeValues;
            }
            finally
            {
                this.IsEnabled = true;
            }
        }

        /// <summary>
        /// 有効バイト数の補正
        /// 上下限、初期値が同値の場合製造条件値とみなして装置桁数分の有効バイト数とする
        /// </summary>
        private void CompensateStartPosEndPos(ParameterSettingDataSet paramDs, ref int start_pos, ref int end_pos, int writeCnt)
        {
            // 下限上限が設定されていない場合は装置桁数分の有効バイト数を取得
            if ((start_pos == 0 && end_pos == 0) &&
                (paramDs.DataGridItemList.Count > (writeCnt + 1)) &&
                (paramDs.DataGridItemList[writeCnt].ParameterNo == paramDs.DataGridItemList[writeCnt + 1].ParameterNo))
            {
                // Digit counts come from the limits with their decimal points removed. For
                // example, MinValue "1.00" becomes 100, which is 3 digits, and MaxValue "99.9"
                // becomes 999, which is also 3. A limit that fails to parse becomes 0 and counts
                // as 1 digit.
                int.TryParse(paramDs.DataGridItemList[writeCnt].MinValue.Replace(".", ""), out int minValue);
                int.TryParse(paramDs.DataGridItemList[writeCnt].MaxValue.Replace(".", ""), out int maxValue);

                int strDeviceValue = minValue.ToString().Length;
                int endDeviceValue = maxValue.ToString().Length;
                start_pos = strDeviceValue;
                // Writing back to the row makes the change last between calls and lets
                // SplitParam's loop condition see nonzero positions.
                paramDs.DataGridItemList[writeCnt].StartPos = start_pos;
                end_pos = endDeviceValue;
                paramDs.DataGridItemList[writeCnt].EndPos = end_pos;
            }
        }

        /// <summary>
        /// 1パラメータ分のデータを装置データへ変換（パラメータ毎）
        /// </summary>
        private double SplitParam(ParameterSettingDataSet paramDs, int writeCnt, ref int repitPar, int start_pos, int end_pos)
        {
            // counts ends up as the number of rows used after the first one.
            int counts = 0;
            double writeValue = 0.0;
            // 同じParameterNoのコンテンツを検索
            // XmlがしっかりしていればEvenに飛ぶことはない
            for (int currentcounts = writeCnt; paramDs.DataGridItemList[currentcounts].StartPos != 0 && paramDs.DataGridItemList[currentcounts].EndPos != 0; currentcounts++)
            {
                // An empty Candidate string marks a free-input row. Any other value marks a
                // selection row.
                if (paramDs.DataGridItemList[currentcounts].Candidate.Equals(""))
                {
                    // 入力式のデータ型
                    SplitParamInputType(paramDs, currentcounts, ref writeValue);
                }
                else
                {
                    // 選択型のデータ型
                    SplitParamSelectType(paramDs, currentcounts, ref writeValue);
                }

                // The group ends at the last row of the list or when the next row's ParameterNo
                // differs. This keeps the index within range.
                if (currentcounts + 1 == paramDs.DataGridItemList.Count ||
                    paramDs.DataGridItemList[currentcounts].ParameterNo !=
                    paramDs.DataGridItemList[currentcounts + 1].ParameterNo)
                {
                    break;
                }
                counts++;
            }
            // repitPar is added to rather than assigned, so the caller must pass in 0.
            repitPar = repitPar + counts;

            return writeValue;
        }

        /// <summary>
        /// 入力式のデータ型
        /// </summary>
        private double SplitParamInputType(ParameterSettingDataSet paramDs, int currentcounts, ref double writeValue)
        {
            double tmpPrecision = 0.0;
            double tmpWriteValue;
            string value = paramDs.DataGridItemList[currentcounts].Value;

            // When Precision parses, the input is first scaled into device units and rounded. For
            // example, 1.5 with precision 0.1 gives 15, and at StartPos 2 this adds 150.
            if (double.TryParse(value, out tmpWriteValue))
            {
                // 精度がある場合
                if (double.TryParse(paramDs.DataGridItemList[currentcounts].Precision, out tmpPrecision))
                {
                    writeValue += Math.Round(tmpWriteValue / tmpPrecision) * Math.Pow(10, paramDs.DataGridItemList[currentcounts].StartPos - 1);
                }
                else
                {
                    // Without a usable precision, the raw value is shifted but not rounded, so
                    // fractions carry into the sum.
                    writeValue += tmpWriteValue * Math.Pow(10, paramDs.DataGridItemList[currentcounts].StartPos - 1);
                }
            }
            else
            {
                writeValue = tmpWriteValue;
            }

            return writeValue;
        }

        /// <summary>
        /// 選択型のデータ型
        /// </summary>
        private double SplitParamSelectType(ParameterSettingDataSet paramDs, int currentcounts, ref double writeValue)
        {
            int tmpCandidateValue = 0;
            int deviceValue = 0;
            bool setNormal = false;
            // The candidate captions and CandidateValue are parallel '|' lists, so caption index i
            // selects value i.
            string value = paramDs.DataGridItemList[currentcounts].Value;
            int startPos = paramDs.DataGridItemList[currentcounts].StartPos;
            string[] candidates = paramDs.DataGridItemList[currentcounts].Candidate.Split('|');

            // 正規
            for (int i = 0; i < candidates.Length; i++)
            {
                // The first pass looks for an exact caption match and uses the candidate value as
                // it stands.
                if (candidates[i].Equals(value))
                {
                    if (!int.TryParse(paramDs.DataGridItemList[currentcounts].CandidateValue.Split('|')[i], out tmpCandidateValue))
                    {
                        break;
                    }
                    deviceValue = tmpCandidateValue;
                    setNormal = true;
                    break;
                }
            }

            if (!setNormal)
            {
                // The second pass runs only without an exact match. It strips trailing '*'
                // characters from the entered value before matching again.
                string tmpValue = value.TrimEnd('*');
                for (int i = 0; i < candidates.Length; i++)
                {
                    if (candidates[i].Equals(tmpValue))
                    {
                        if (!int.TryParse(paramDs.DataGridItemList[currentcounts].CandidateValue.Split('|')[i], out tmpCandidateValue))
                        {
                            break;
                        }

                        // When SignalLogic is true, the candidate value is used unchanged.
                        // Otherwise SignalLogicBoundary is added. For example, value 2 with
                        // boundary 100 gives 102.
                        if (paramDs.DataGridItemList[currentcounts].SignalLogic)
                        //正論理
                        {
                            deviceValue = tmpCandidateValue;
                        }
                        else
                        //負論理
                        {
                            deviceValue = tmpCandidateValue + paramDs.DataGridItemList[currentcounts].SignalLogicBoundary;
                        }
                        break;
                    }
                }
            }
            // When neither pass matches, or the matched CandidateValue does not parse, deviceValue
            // stays 0 and the call adds nothing to the sum.
            writeValue += Math.Pow(10, startPos - 1) * deviceValue;

            return writeValue;
        }

        /// <summary>
        /// 装置データへ変換
        /// </summary>
        private double OneParam(ParameterSettingDataSet paramDs, double deviceValue, double tmpPrecision, int writeCnt)
        {
            // Free-input rows must parse as a number, and the thrown exception is caught by
            // ConvertGridDataToDeviceData. With a precision, the value is rounded to device units.
            // For example, 12.34 with precision 0.01 gives 1234.
            if (paramDs.DataGridItemList[writeCnt].Candidate.Equals(""))
            {
                // 数値入力の修正
                if (!double.TryParse(paramDs.DataGridItemList[writeCnt].Value, out deviceValue))
                {
                    throw new Exception();
                }

                if (double.TryParse(paramDs.DataGridItemList[writeCnt].Precision, out tmpPrecision))
                {
                    deviceValue = Math.Round(deviceValue / tmpPrecision);
                }
            }
            else
            {
                // Selection rows map the caption to its value at the same index in CandidateValue.
                // The first matching caption wins.
                string[] candidates = paramDs.DataGridItemList[writeCnt].Candidate.Split('|');     // 表示用
                string value = paramDs.DataGridItemList[writeCnt].Value;
                for (int i = 0; i < candidates.Length; i++)
                {
                    if (candidates[i].Equals(value))
                    {
                        if (!int.TryParse(paramDs.DataGridItemList[writeCnt].CandidateValue.Split('|')[i], out int tmpCandidateValue))
                        {
                            break;
                        }

                        deviceValue = tmpCandidateValue;
                        break;
                    }
                }
            }

            return deviceValue;
        }

        private void LongStatusSend(object sender, LongStatusSendEventArgs args)
        {
            // The event arrives from the send task. Progress is scaled to the bar, so with a
            // Maximum of 100, 30 words sent out of 120 shows 25.
            int sendNum = args.sendStatusNum;
            // BeginInvoke posts the update to the window's dispatcher thread, because WPF controls
            // may only be changed on that thread.
            this.Dispatcher.BeginInvoke(new System.Action(() => {
                progress.Value = sendNum * progress.Maximum / totalSendParameterNum;
            }));
        }

        private void SendTaskStopped(object sender, DeviceControlTask.TaskStoppedEventArgs e)
        {
            this.Dispatcher.BeginInvoke(new System.Action(() => {
                // The order matters. Parameter names are saved first, then changes are applied to
                // the device, and only after that is the device reselected and the global motor
                // and encoder values refreshed.
                progress.Close();

                try
                {
                    // パラメータ名を更新
                    SaveParameterNameToDevice();

                    // 変更されたパラメータを装置に反映させる
                    ExecuteParameterReflect();

                    // 装置を選択しなおす
                    // SelectedWithFileで実行された場合は装置選択変更がなく更新も不要であるためスルー
                    if (!(selWithFileCheckFlg && motorEncCheckFlg))
                    {
                        this.ShowTaskModalMessage(SENT_PARAMETER_MESSAGE, DIALOG_TITLE, (uint)MessageBoxImage.Information);

                        if (!DeviceMotorReSelect())
                        {
                            this.ShowTaskModalMessage(CANT_CHANGE_SELECTION_MESSAGE, DIALOG_TITLE, (uint)MessageBoxImage.Warning);
                        }

                        UpdateGlobalMotorEncoderParameters();
                    }
                }
                catch
                {
                    // Xmlから設定値を取ってくるので最後に一応検出できるようにする
                    this.ShowTaskModalMessage(USB_ACCESS_ERROR, DIALOG_TITLE, (uint)MessageBoxImage.Stop);
                }

                // Cleanup runs whether or not the block above threw. It unsubscribes the task,
                // releases the communication state and re-enables the owner window.
                ResetSendMembar();
                ReleaseCommunicationState();
                IsWriting = false;
                messageFlg = true;
                progress.Owner.IsEnabled = true;
            }));
        }

        private void SendTaskError(object sender, DeviceControlTask.ConnectionErrorEventArgs args)
        {
            // Setting Stop ends the task. The handlers are detached here on the calling thread,
            // before the UI work is posted.
            args.Stop = true;
            ResetSendMembar();

            this.Dispatcher.BeginInvoke(new System.Action(() => {
                progress.Close();
                this.ShowTaskModalMessage(USB_ACCESS_ERROR, DIALOG_TITLE, (uint)MessageBoxImage.Stop);
                ReleaseCommunicationState();
                IsWriting = false;
                messageFlg = true;
                progress.Owner.IsEnabled = true;
            }));
        }

        private void ResetSendMembar()
        {
            // Every handler attached for the send must be removed here before the reference is
            // cleared. Otherwise the handlers would stay attached to the old task.
            sendParameterTask_.LongStatusSend -= LongStatusSend;
            sendParameterTask_.ConnectionError -= SendTaskError;
            sendParameterTask_.TaskStopped -= SendTaskStopped;
            sendParameterTask_ = null;

            totalSendParameterNum = 0;
        }

        private void ExecuteParameterReflect()
        {
            try
            {
                // Communication mode is queried only on devices whose global NetworkFunction
                // setting is Yes. Otherwise mode stays NoUsed and the direct reset or restart path
                // below is used.
                var netfunc = (NetworkFunction)@global.GetValue(GlobalVariableSet.GlobalKeys.NetworkFunction);
                Usb.Usb.NetworkModes mode = Usb.Usb.NetworkModes.NoUsed;
                bool isCommunicateType = false;

                // 通信機能付きの装置である場合、通信モードを取得
                if (NetworkFunction.Yes == netfunc)
                {
                    mode = usb.GetFunctionMode();
                    if (Usb.Usb.NetworkModes.Communicating == mode)
                    {
                        isCommunicateType = true;
                    }
                }

                // 通信機能付きの装置であり、かつ、通信モード中の場合
                if (isCommunicateType)
                {
                    // In communication mode, the reset or restart flag is set before any check or
                    // prompt. Any other reflectionStatus ends the method without action.
                    if (RESET_SIGNAL == reflectionStatus)
                    {
                        usb.SetResetFlag();
                    }
                    else if (RESTART_SIGNAL == reflectionStatus)
                    {
                        usb.SetRestartFlag();
                    }
                    else
                    {
                        //処理しない
                        return;
                    }

                    // 再投入不可の機種は対象外とする
                    if (!ShowUnabailableRebootMessage(reflectionStatus))
                    {
                        Logger.Debug(LOG_EVENT_ID, "通信モード/電源再投入(RST信号入力)不可メッセージ表示");
                        return;
                    }

                    string text = GetParameterReflectionMessage(reflectionStatus);
                    if (MessageBoxResult.Cancel ==
                        System.Windows.MessageBox.Show(text, COMMON_DIALOGTITLE,
                                        MessageBoxButton.OKCancel, MessageBoxImage.Exclamation))
                    {
                        Logger.Debug(LOG_EVENT_ID, "通信モード/電源再投入(RST信号入力)確認メッセージ表示");
                        return;
                    }

                    // 再投入不可の機種は対象外とする
                    if (!ShowUnabailableRebootMessageOnCommunicating(reflectionStatus))
                    {
                        Logger.Debug(LOG_EVENT_ID, "通信モード/実行時電源再投入(RST信号入力)不可メッセージ表示");
                        return;
                    }

                    // 通信モードフラグを動作モードへ変更
                    ServiceFactory.Instance.DeviceConnectService.SwitchToCommunicationMode(connection_);
                }
                else
                {
                    if (RESET_SIGNAL == reflectionStatus)
                    {
                        SendRSTSignal();
                    }
                    else if (RESTART_SIGNAL == reflectionStatus)
                    {
                        ExecuteRestart();
                    }
                }
            }
            finally
            {
                // reflectionStatus goes back to OTHER on every path, including early returns, so a
                // pending reset or restart is applied once at most.
                reflectionStatus = OTHER;
            }
        }

        /// <summary>
        /// 電源再投入が必要なパラメータが存在し、実行時電源再投入を確認したのでRST信号を出力
        /// </summary>
        private void SendRSTSignal()
        {
            // The reset flag is set before the MTON check, so it is set even when the RST signal
            // is then refused.
            usb.SetResetFlag();
            if (usb.IsMTONSignalOn())
            {
                this.ShowTaskModalMessage(PARAMETERS_CHANGED_CANT_SEND_RST_SIGNAL_MESSAGE, DIALOG_TITLE, (uint)MessageBoxImage.Warning);
                return;
            }

            // 実行時電源再投入OKのメッセージ表示
            if (1 == this.ShowTaskModalMessage(WARNING_RST, DIALOG_TITLE, (uint)MessageBoxImage.Warning | (uint)MessageBoxButton.OKCancel))
            {
                // 実行時電源投入/再投入OKのメッセージ中にパルス信号出力中になった場合を想定
                if (usb.IsMTONSignalOn())
                {
                    this.ShowTaskModalMessage(CANT_SEND_RST_SIGNAL_MESSAGE, DIALOG_TITLE, (uint)MessageBoxImage.Warning);
                    return;
                }

                usb.ResetSignal();
            }
        }

        /// <summary>
        /// 再起動が必要なパラメータが存在し、実行時再起動を確認したのでRE_START指令を送信
        /// </summary>
        private void ExecuteRestart()
        {
            // Follows the same order as SendRSTSignal: set the flag, check MTON, confirm, and
            // check MTON again. CheckDeviceRestart must also pass before the restart command is
            // sent.
            usb.SetRestartFlag();
            if (usb.IsMTONSignalOn())
            {
                this.ShowTaskModalMessage(CANT_SEND_RE_START_MESSAGE, DIALOG_TITLE, (uint)MessageBoxImage.Warning);
                return;
            }
            // 実行時再起動OKのメッセージ表示
            else
            {
                if (1 != this.ShowTaskModalMessage(WARNING_RE_START, DIALOG_TITLE, (uint)MessageBoxImage.Warning | (uint)MessageBoxButton.OKCancel))
                {
                    return;
                }
            }

            // 実行時再起動OKのメッセージ中にパルス信号出力中になった場合を想定
            if (usb.IsMTONSignalOn())
            {
                this.ShowTaskModalMessage(CANT_SEND_RE_START_MESSAGE2, DIALOG_TITLE, (uint)MessageBoxImage.Warning);
                return;
            }

            if (!this.CheckDeviceRestart(Usb.Usb.ParameterStatus.Reflect))
            {
                return;
            }

            ServiceFactory.Instance.DeviceConnectService.Restart(connection_);
        }

        /// <summary>
        /// 電源再投入不可の場合メッセージ表示
        /// </summary>
        /// <param name="reflect">メッセージ種別</param>
        /// <returns>true:メッセージ非表示、false:メッセージ表示</returns>
        private bool ShowUnabailableRebootMessage(int reflect)
        {
            // Returns true when the device can reboot and nothing is shown. Otherwise the reset or
            // restart text is chosen from reflect, shown, and false is returned.
            if (!usb.IsAvailableReboot())
            {
                // 本文
                string text = UNAVAILABLE_CANT_RESTART_MESSAGE;
                if (RESET_SIGNAL == reflect)
                {
                    text = UNAVAILABLE_CANT_RESET_MESSAGE;
                }

                System.Windows.MessageBox.Show(
                    text, VPH_COMMON_DIALOGTITLE,
                    MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return false;
            }
            return true;
        }

        // 通信中電源再投入
        private bool ShowUnabailableRebootMessageOnCommunicating(int reflect)
        {
            // Same as ShowUnabailableRebootMessage, but with the communicating-mode texts and the
            // common dialog title.
            if (!usb.IsAvailableReboot())
            {
                // 本文
                string text = COMMUNICATING_CANT_RESTART_MESSAGE;
                if (RESET_SIGNAL == reflect)
                {
                    text = COMMUNICATING_CANT_RESET_MESSAGE;
                }

                System.Windows.MessageBox.Show(
                    text, COMMON_DIALOGTITLE,
                    MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return false;
            }

            return true;
        }

        private string GetParameterReflectionMessage(int reflection)
        {
            string text = string.Empty;
            // Any value other than RESET_SIGNAL gets the restart warning text.
            if (reflection == RESET_SIGNAL)
            {
                text = RST_PARAMETER_CHANGED_MESSAGE;
            }
            else
            {
                text = WARNING_RE_START;
            }
            return text;
        }

        /// <summary>
        /// MessageBoxが閉じられた後のキー操作でウインドウが閉じるのを抑制
        /// </summary>
        private static IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            const int WM_SYSCOMMAND = 0x0112;
            // Marking every WM_SYSCOMMAND as handled blocks system-menu commands such as close or
            // move while the hook is active. The hook is active from the start of a read until
            // ReadTaskStopped removes it.
            if (msg == WM_SYSCOMMAND)
            {
                handled = true;
            }

            return IntPtr.Zero;
        }

        private void HookWndProc(bool hook)
        {
            // This needs the window's handle to exist already, so the window must have been shown
            // before it is called.
            var source = HwndSource.FromHwnd(new WindowInteropHelper(this).Handle);
            if (hook)
            {
                source.AddHook(WndProc);
            }
            else
            {
                if (!hook)
                {
                    source.RemoveHook(WndProc);
                }
            }
        }

        #region 装置から読み込む
        private void readFromDeviceButton_Click(object sender, RoutedEventArgs e)
        {
            ReadFromDeviceValue(this);
        }

        /// <summary>
        /// 装置からパラメータを読み込む
        /// </summary>
        /// <param name="win">起動元の画面</param>
        /// <returns>エラーであるか</returns>
        public bool ReadFromDeviceValue(Window win, bool showMessage = true)
        {
            // Each step below can return false before anything is started: reopening USB, the
            // exclusive check, the switch type check, the send/receive check for the device name,
            // and the optional confirmation. true means the read task was started.
            usb = Usb.Usb.GetUsbObjet();

            if (!usbReOpen())
            {
                return false;
            }

            // 装置選択中などの排他チェック
            string message = ExclusiveCheck(1);
            if (!string.IsNullOrEmpty(message))
            {
                System.Windows.MessageBox.Show(message, DIALOG_TITLE, MessageBoxButton.OK, MessageBoxImage.Stop);
                return false;
            }

            if (!checkSwitchType())
            {
                return false;
            }
            if (!CheckSendAndReceive(GetGlobalKeyValue(GlobalVariableSet.GlobalKeys.deviceName) as string))
            {
                return false;
            }

            if (showMessage)
            {
                int result = 1;
                // A result of 1 is OK, and any other answer cancels the read.
                result = this.ShowTaskModalMessage(READ_FROM_DEVICE, DIALOG_TITLE, (uint)MessageBoxImage.Question | (uint)MessageBoxButton.OKCancel);
                if (1 != result)
                {
                    return false;
                }
            }

            SetCommunicationState();
            messageFlg = false;
            // タスクをつくる
            readParameterTask_ = CreateReadParameterTask();
            // Handlers are attached before Start, so no event from the task is missed.
            readParameterTask_.ConnectionError += ReadTaskError;
            readParameterTask_.LongStatusRecieved += LongStatusRecieved;
            readParameterTask_.TaskStopped += ReadTaskStopped;

            // ダイアログ表示
            progress = new ProgressReportWindow(win, Visibility.Collapsed);
            progress.ProgressMessagge = "";
            progress.Value = 0.0;
            progress.Show();
            // The owner is disabled until ReadTaskStopped re-enables it.
            progress.Owner.IsEnabled = false;

            HookWndProc(true);

            // 受信開始
            readParameterTask_.Start();
            return true;
        }

        private IReadParameterTask CreateReadParameterTask()
        {
            ParameterSettingDataSet paramDs = this.Data as ParameterSettingDataSet;
            ZalroRo.Service.UnitSystem.IProvideUnitService unitProvider = ServiceFactory.Instance.GetService<Service.UnitSystem.IProvideUnitService>(connection_);
            List<DeviceValue.MemoryRange> ranges = new List<DeviceValue.MemoryRange>();

            string tempDeviceNo = "";
            // Ranges are built the same way as in CreateSendParameterTask.
            // totalReceivedParameterNum gives the progress divisor, and ResetReadMembar resets it.
            for (int i = 0; i < paramDs.DataGridItemList.Count; i++)
            {
                ParameterSettingDataSet.DataGridItem item = paramDs.DataGridItemList[i];
                if (item.DeviceNo != tempDeviceNo)
                {
                    DeviceValue.MemoryRange address = new DeviceValue.MemoryRange(
                        new DeviceValue.DeviceAddress(item.DeviceNo),
                        DeviceValue.DeviceValueTypes.Long);
                    ranges.Add(address);
                    tempDeviceNo = item.DeviceNo;
                    totalReceivedParameterNum++;
                }
            }

            IReadParameterService readParameterService = ServiceFactory.Instance.GetService<IReadParameterService>(connection_);
            int quiet = 0;
            int rush = 0;
            if (configData_.CommunicationSpeend != null)
            {
                quiet = configData_.CommunicationSpeend.quietInterval;
                rush = configData_.CommunicationSpeend.rushInterval;
            }
            return readParameterService.CreateTask(quiet, rush, ranges.Count, unitProvider.CreateUnitMemory(), ranges);
        }

        private void LongStatusRecieved(object sender, StatusRecievedEventArgs<int> args)
        {
            Dictionary<string, int> differenceList = new Dictionary<string, int>();
            ParameterSettingDataSet paramDs = this.Data as ParameterSettingDataSet;

            for (int j = 0; j < args.statusList.Count; j++)
            {
                string deviceNo = args.addressList[j].Address;
                int receiveData = args.statusList[j];
                // recievedDataList keeps every word received so far and drives the progress count.
                // differenceList holds only this batch and is matched against the grid below.
                recievedDataList.Add(deviceNo, receiveData);
                differenceList.Add(deviceNo, receiveData);

            }

            int recievedParameterNum = recievedDataList.Count;
            this.Dispatcher.BeginInvoke(new System.Action(() => {
                progress.Value = recievedParameterNum * progress.Maximum / totalReceivedParameterNum;
            }));

            foreach (KeyValuePair<string, int> receivedResult in differenceList)
            {
                // Matching uses only the numeric part after the first character, so "R0208"
                // matches any grid row whose number is 208.
                int.TryParse(receivedResult.Key.Substring(1), out int recievedDeviceno);
                for (int i = 0; i < paramDs.DataGridItemList.Count; i++)
                {
                    int.TryParse(paramDs.DataGridItemList[i].DeviceNo.Substring(1), out int gridDeviceno);
                    if (gridDeviceno == recievedDeviceno)
                    {
                        // Conversion stops at the first grid row with the same number. Rows that
                        // cannot be converted are collected in errorItemDic.
                        ConvertDeviceDataToGridData(paramDs.DataGridItemList, receivedResult, i, errorItemDic);
                        // OutRangeRead latches after the first error, so the task is suspended and
                        // the user asked only once per read.
                        if (errorItemDic.Count > 0 && !OutRangeRead)
                        {
                            OutRangeRead = true;
                            readParameterTask_.Suspend();
                            // 送信のダイアログ表示後に処理
                            this.Dispatcher.BeginInvoke(new System.Action(() => {
                                string text = "commonReceiveDataOutofRangeContinueQuestion";
                                // Yes resumes the suspended task. No clears the collected errors,
                                // stops the task and reports the stop. The prompt is posted at
                                // Background priority so it runs after the pending progress
                                // updates.
                                if ((int)MessageBoxResult.Yes == ShowTaskModalMessage(this, text, (uint)MessageBoxImage.Warning | (uint)MessageBoxButton.YesNo))
                                {
                                    readParameterTask_.Start();
                                    return;
                                }

                                errorItemDic.Clear();
                                readParameterTask_.Stop();
                                text = "commonStopedReceiveParameterData";
                                ShowTaskModalMessage(this, text, (uint)MessageBoxImage.Stop);
                                return;

                            }), System.Windows.Threading.DispatcherPriority.Background, null);
                        }
                        break;
                    }
                }
            }
        }

        private void ReadTaskStopped(object sender, DeviceControlTask.TaskStoppedEventArgs e)
        {
            this.Dispatcher.BeginInvoke(new System.Action(() => {
                ParameterSettingDataSet paramDs = this.Data as ParameterSettingDataSet;
                // The read values are treated as unsaved edits. Each row is also copied into the
                // global settings before the device checks below.
                paramDs.IsDirty = true;
                foreach (ParameterSettingDataSet.DataGridItem item in paramDs.DataGridItemList)
                {
                    setGlobalVariableSettings(item, true);
                }

                // パラメータ名はRAMからの読み出しなのでここで装置から読み込む
                LoadParameterNameFromDevice();

                // モータ未設定かどうか
                if (usb.GetMotorNo(Usb.Usb.AccessModeCheck.FlagOff) == UNSETUP_MOTOR)
                {
                    unsetupMotorFlg_ = true;
                    this.ShowTaskModalMessage(RECEIVE_UNSETUP_MOTOR_MESSAGE, DIALOG_TITLE, (uint)MessageBoxImage.Warning);
                }
                else
                {
                    unsetupMotorFlg_ = false;
                    if (!CheckMotorEncoderParameters() &&
                        (int)MessageBoxResult.Yes == this.ShowTaskModalMessage(RECEIVE_PARAMETER_DIFFERENCE_MESSAGE, DIALOG_TITLE, (uint)MessageBoxImage.Question | (uint)MessageBoxButton.YesNo))
                    {
                        try
                        {
                            // 装置を選択しなおす
                            if (!DeviceMotorReSelect())
                            {
                                this.ShowTaskModalMessage(CANT_CHANGE_SELECTION_MESSAGE, DIALOG_TITLE, (uint)MessageBoxImage.Warning);
                            }

                            UpdateGlobalMotorEncoderParameters();
                        }
                        catch
                        {
                            // Xmlから設定値を取ってくるので最後に一応検出できるようにする
                            this.ShowTaskModalMessage(USB_ACCESS_ERROR, DIALOG_TITLE, (uint)MessageBoxImage.Stop);
                        }
                    }
                }

                // 終了処理
                ResetReadMembar();
                // Out-of-range rows are reported first and then recovered. This happens after
                // ResetReadMembar has cleared the received data.
                if (errorItemDic.Count > 0)
                {
                    InputInvalidDataMessage(errorItemDic);
                    InputInvalidDataRecovery(errorItemDic);
                }
                ReleaseCommunicationState();
                progress.Close();

                Activate();
                errorItemDic.Clear();
                OutRangeRead = false;
                messageFlg = true;
                progress.Owner.IsEnabled = true;

                // The system command hook added in ReadFromDeviceValue is removed last, after the
                // owner is enabled again.
                HookWndProc(false);
            }));
        }

        private void ResetReadMembar()
        {
            // Detaching all three handlers stops a finished task from calling back into this
            // window. Clearing the received list and the total makes the progress for the next
            // read start from zero.
            readParameterTask_.ConnectionError -= ReadTaskError;
            readParameterTask_.LongStatusRecieved -= LongStatusRecieved;
            readParameterTask_.TaskStopped -= ReadTaskStopped;

            recievedDataList.Clear();

            totalReceivedParameterNum = 0;
        }
        #endregion
    }

}
