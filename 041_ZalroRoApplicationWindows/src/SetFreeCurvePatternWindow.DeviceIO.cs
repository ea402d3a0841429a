/*
 * Moves free-curve pattern data and absolute-position correction data between the editor's data
 * set ds and the connected device over usb, and checks whether writing is allowed. Pattern
 * transfers split the CycleResolution + 1 entries into 7-entry blocks. doWriteDevice packs entries
 * through writeBlock, then starts a flash write and polls it, while doReadDevice rebuilds
 * ds.DeviceDataArray through readBlock. Absolute correction data takes a separate path that picks
 * linear or disc device addresses; readDevice runs that read on a worker task and updates the
 * graph on the UI thread in a continuation. readDeviceParameters and checkParameters compare the
 * device's unit and master settings with the edited ones, and IsWritable, CheckRegisteredEncoder
 * and checkPatternNo gate these operations with messages to the user.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Printing;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using ZalroRo.Application.Data;
using ZalroRo.Application.Data.Files;
using ZalroRo.Application.Data.Files.MainToolBarFile;
using ZalroRo.Application.Data.Files.MotorDeviceFile;
using ZalroRo.Application.DeviceOperation;
using ZalroRo.Application.Usb;
using ZalroRo.Application.Xml;
using ZalroRo.Application.Windows.ViewModel;
using ZalroRo.Common.Graph;
using ZalroRo.Common.Log;
using ZalroRo.Common.Utility;
using ZalroRo.Common.Windows;
using ZalroRo.Common.Mvvm;
using Microsoft.Win32;
using ZalroRo.Common.Graph.Lib;

namespace ZalroRo.Application.Windows
{
    /// <summary>
    /// 対象軸のパターン編集画面。
    /// </summary>
    public partial class SetFreeCurvePatternWindow : WindowBase
    {
        #region Device関連

        /// <summary>
        /// 実パターン書き込み処理をします。
        /// </summary>
        public bool doWriteDevice(ProgressReportWindow progress)
        {
            // Sends ds.DeviceDataArray for the current PatternNo in blocks, then asks the device
            // to commit it and waits for the commit to finish. Every failure shows its own message
            // and returns false.
            usb.DebugLogging("++doWriteDevice enter");

            // One entry more than CycleResolution is sent, which matches the array size
            // doReadDevice allocates; for example, CycleResolution 360 gives len 361.
            int len = ds.CycleResolution + 1;     // ポジ＋アウトで 1 line。CommnadUnit 数分ループ
            usb.DebugLogging("++doWriteDevice start trans");
            // Each entry takes 4 address units and the patterns sit back to back, so PatternNo 2
            // with len 361 starts at 1 * 361 * 4 = 1444.
            int pno = (ds.PatternNo - 1) * len * 4;  // 通信データ位置
            int unitLength = 7;                        // 7unit単位で転送
            // Number of full 7-entry blocks. With len 361 this is 51 blocks covering 357 entries,
            // leaving 4 entries for the remainder write below.
            int swmax = len / unitLength;               // 29 * 32;
            // Progress is refreshed once every swcount blocks, which gives about 64 updates over
            // the transfer, but no more often than every 4th block. For example, 51 blocks give 51
            // / 64 = 0, which is raised to 4.
            int swcount = swmax / 64;
            if (swcount < 4)
            {
                swcount = 4;
            }

            int check = 0;
            for (int w = 0; w < swmax; w++)
            {
                check++;
                if (check >= swcount)
                {
                    check = 0;
                    // The block transfer fills 0–90% of the bar; the last 10% is left for the
                    // flash write that follows.
                    progress.Value = 90.0 * (w * unitLength) / len;     // 転送が90％。
                }

                if (!writeBlock(w * unitLength, pno, unitLength))
                {
                    // The write stops at the first failed block, and blocks already sent stay on
                    // the device. Access errors reported by the USB layer get a dedicated message;
                    // every other failure gets the send error.
                    if (usb.DeviceErrorCode == ZalroRo.Common.Usb.UsbDevice.ErrorTypes.ErrorAccess)
                    {
                        MessageBoxW(IntPtr.Zero, USB_ACCESS_ERR, DIALOG_TITLE, 0x2010);
                    }
                    else
                    {
                        MessageBoxW(IntPtr.Zero, SEND_DATA_ERROR, DIALOG_TITLE, 0x2010);
                    }
                    return false;
                }
                // Moves past the 7 entries just sent: 7 * 4 = 28 address units.
                pno += unitLength * 4;       // データの n + 1 は 4バイト後にある
            }
            // 残りデータ
            int ruling = len - swmax * unitLength;
            // ruling is the number of entries left after the full blocks (0–6). When len is a
            // multiple of 7, nothing more is sent.
            if (ruling > 0)
            {
                if (!writeBlock(swmax * unitLength, pno, ruling))
                {
                    if (usb.DeviceErrorCode == ZalroRo.Common.Usb.UsbDevice.ErrorTypes.ErrorAccess)
                    {
                        MessageBoxW(IntPtr.Zero, USB_ACCESS_ERR, DIALOG_TITLE, 0x2010);
                    }
                    else
                    {
                        MessageBoxW(IntPtr.Zero, SEND_DATA_ERROR, DIALOG_TITLE, 0x2010);
                    }
                    return false;
                }
            }
            // All pattern data is in place before the flash write is requested.
            progress.Value = 90;

            // Flush Write要求データを送信する
            try
            {
                // Writing 1 to word 3625 asks the device to commit the transferred pattern. A
                // UsbException here ends the operation before any polling starts.
                usb.WriteWordData(Usb.Usb.DeviceTypes.Rw, 3625, 1);
            }
            catch (UsbException)
            {
                MessageBoxW(IntPtr.Zero, WRITE_FLASH_MEMORY_ERROR, DIALOG_TITLE, 0x2010);
                usb.DebugLogging("--doWriteDevice Flush Write Start Error");
                return false;
            }


            // Flush Writeの書込み終了を検知し、進捗計算および終了応答拒否の条件とする
            int noProgressCounter = 0;
            // prevCntFlashWrite starts at 0, so a counter that is still 0 on the first polls
            // counts as no progress.
            int prevCntFlashWrite = 0;
            while (true)
            {
                // Polls every 50 ms. With the 200-poll limit below, a counter that stops changing
                // ends the wait after about 10 seconds plus read time.
                Thread.Sleep(50);

                // 書込み中カウンタをリード
                int cntFlashWrite;
                try
                {
                    // The word at 3626 is treated as a counter that rises during the write;
                    // reaching RESOLUTION_MIN is taken as completion.
                    cntFlashWrite = usb.ReadWordData(Usb.Usb.DeviceTypes.Rw, 3626, Usb.Usb.AccessModeCheck.CheckOff);
                }
                catch (UsbException)
                {
                    MessageBoxW(IntPtr.Zero, WRITE_FLASH_MEMORY_ERROR, DIALOG_TITLE, 0x2010);
                    usb.DebugLogging("--doWriteDevice Flush Write Responce Error");
                    return false;
                }

                // RESOLUTION_MIN以上になっていれば終了
                if (cntFlashWrite >= RESOLUTION_MIN)
                {
                    progress.Value = 100.0;
                    break;
                }

                // 終了していなければプログレスバーを更新し続ける
                noProgressCounter++;
                if (prevCntFlashWrite != cntFlashWrite)
                {
                    // Each counter step adds 0.1% on top of the 90% reached by the block transfer.
                    progress.Value = 90 + 0.1 * cntFlashWrite;       // 96 ～ 98 ％を割り当て
                    usb.DebugLogging("--doWriteDevice Flush Write = " + progress.Value.ToString());
                    prevCntFlashWrite = cntFlashWrite;
                    // Any change in the counter resets the stall count, so a timeout needs 200
                    // consecutive unchanged polls, not a fixed total time.
                    noProgressCounter = 0;
                }

                // 一定回数以上カウンタにプログレスが無いものは終了
                if (200 <= noProgressCounter)
                {
                    MessageBoxW(IntPtr.Zero, WRITE_FLASH_MEMORY_ERROR, DIALOG_TITLE, 0x2010);
                    usb.DebugLogging("--doWriteDevice Flush Write Time out Error");
                    return false;
                }
            }


            progress.Value = 100;
            usb.DebugLogging("--doWriteDevice exit");
            return true;
        }

        /// <summary>
        /// ブロック指令。
        /// </summary>
        /// <param name="masterPos"></param>
        /// <param name="pno"></param>
        /// <param name="n"></param>
        private bool writeBlock(int masterPos, int pno, int n)
        {
            // Uses two ints per entry: the position first, then the output word carrying the flag
            // bits.
            int[] data = new int[n * 2];
            for (int i = 0; i < n; i++)
            {
                int masterindex = masterPos + i;
                uint outTmp = (uint)ds.DeviceDataArray[masterindex].Out;
                if (ds.DeviceDataArray[masterindex].PosValid)
                {
                    // Bit 31 marks a valid position and bit 30 a valid output. For example, Out 5
                    // with both flags set is sent as 0xC0000005; readBlock decodes the same bits.
                    outTmp |= 0x80000000;
                }
                if (ds.DeviceDataArray[masterindex].OutValid)
                {
                    outTmp |= 0x40000000;
                }
                data[i * 2 + 0] = ds.DeviceDataArray[masterindex].Pos;
                data[i * 2 + 1] = (int)outTmp;
            }
            try
            {
                // Only a UsbException becomes false; the caller then reads usb.DeviceErrorCode to
                // choose the message.
                usb.WriteLongData(Usb.Usb.DeviceTypes.Ry, pno, n * 2, data);
            }
            catch (UsbException)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 装置に絶対位置補正データを書き込む。
        /// </summary>
        /// <returns></returns>
        public bool doWriteDeviceForAbsolute()
        {
            // Linear and disc axes follow the same order: the resolution first, then
            // CycleResolution positions from ds.DeviceDataArray. They differ only in device
            // addresses. An axis that is neither writes nothing and still returns true.
            try
            {
                if (IsLinear())
                {
                    // リニアの場合
                    int length = ds.CycleResolution;
                    int[] writeAbsData = new int[length];
                    int[] writeResolution = new int[1];

                    usb.DebugLogging("装置に絶対位置補正データを書き込む (実行)");
                    
                    // The resolution sent to the device is the edited MarkerStandardStroke, passed
                    // as a one-element array.
                    writeResolution[0] = ds.MarkerStandardStroke;
                    // 設定分解能の書き込み
                    if (!usb.AbsolutePositiondDataResolveWrite(Usb.Usb.SeriesTypes.VPH, "rw032000", writeResolution))
                    {
                        throw new ZalroRoException("AbsoluteDataEditWindowErrorResolutionWriteToDevice", ExceptionTypes.MESSAGE_ERROR);
                    }

                    usb.DebugLogging("設定分解能の書き込み END");

                    // Only the Pos values at indices 0 to CycleResolution - 1 are sent, so
                    // ds.DeviceDataArray must hold at least that many entries.
                    for (int i = 0; i < writeAbsData.Length; i++)
                    {
                        writeAbsData[i] = ds.DeviceDataArray[i].Pos;
                    }

                    // 絶対位置補正データの書き込み
                    if (!usb.AbsolutePositionCorrectionDataWrite(Usb.Usb.SeriesTypes.VPH, "rw000000", writeAbsData))
                    {
                        throw new ZalroRoException("AbsoluteDataEditWindowErrorAbsDataWriteToDevice", ExceptionTypes.MESSAGE_ERROR);
                    }

                    usb.DebugLogging("絶対位置補正データの書き込み END");
                }
                else if (IsDisc())
                {
                    // ディスクの場合

                    int[] writeResolution = new int[1];
                    writeResolution[0] = ds.MarkerStandardStroke;
                    // 設定分解能の書き込み
                    if (!usb.AbsolutePositiondDataResolveWrite(Usb.Usb.SeriesTypes.VPH, "R008800", writeResolution))
                    {
                        throw new ZalroRoException("AbsoluteDataEditWindowErrorResolutionWriteToDevice", ExceptionTypes.MESSAGE_ERROR);
                    }

                    // 絶対位置補正データの書き込み
                    int[] writeAbsData = new int[ds.CycleResolution];
                    for (int i = 0; i < writeAbsData.Length; i++)
                    {
                        writeAbsData[i] = ds.DeviceDataArray[i].Pos;
                    }
                    if (!usb.AbsolutePositionCorrectionDataWrite(Usb.Usb.SeriesTypes.VPH, "R007800", writeAbsData))
                    {
                        throw new ZalroRoException("AbsoluteDataEditWindowErrorAbsDataWriteToDevice", ExceptionTypes.MESSAGE_ERROR);
                    }
                }
            }
            catch
            {
                // Every failure inside the try becomes this one exception key, including the
                // resolution error thrown above and any USB exception. Callers therefore see
                // either true or this exception.
                throw new ZalroRoException("AbsoluteDataEditWindowErrorAbsDataWriteToDevice", ExceptionTypes.MESSAGE_ERROR);
            }
            return true;
        }

        /// <summary>
        /// 装置から絶対位置補正データの読み込みを要求する。
        /// </summary>
        private void WriteCorrectionDataRequest()
        {
            // The status long at 968 is cleared before request code 1 is written to 966. This
            // keeps a status left over from an earlier request from being read as this request's
            // answer.
            usb.WriteLongData(Usb.Usb.DeviceTypes.Rw, 968, 0);
            usb.WriteLongData(Usb.Usb.DeviceTypes.Rw, 966, 1);

            // isTimeOut becomes true only when status 1 arrives; the check after the loop throws
            // while it is still false.
            var isTimeOut = false;

            // タイムアウトの計測用に Stopwatch インスタンスを生成する
            System.Diagnostics.Stopwatch timeOutCounter = new System.Diagnostics.Stopwatch();
            // 計測を開始する
            timeOutCounter.Start();

            // The overall limit is 60 s, and each waiting poll sleeps 10 ms.
            int timeOut = 60000;

            // タイムアウトまでループして応答を調べる。
            while (timeOutCounter.ElapsedMilliseconds <= timeOut)
            {
                int aMessage = usb.ReadLongData(Usb.Usb.DeviceTypes.Rw, 968, Usb.Usb.AccessModeCheck.CheckOff);

                // Status 1 ends the wait successfully, and 0 and -1 keep polling. Statuses 2, 3
                // and 6 each raise their own message key; any other value raises the generic
                // transfer error.
                if (aMessage == 1)
                {
                    isTimeOut = true;
                    break;
                }
                else if (aMessage == 0)
                {
                    System.Threading.Thread.Sleep(10);
                }
                else if(aMessage == -1)
                {
                    System.Threading.Thread.Sleep(10);
                }
                else if (aMessage == 2)
                {
                    throw new ZalroRoException("AbsoluteDataEditWindowErrorAbsDataWriteToDevice2", ExceptionTypes.MESSAGE_ERROR);
                }
                else if (aMessage == 3)
                {
                    throw new ZalroRoException("AbsoluteDataEditWindowErrorAbsDataWriteToDevice3", ExceptionTypes.MESSAGE_ERROR);
                }
                else if (aMessage == 6)
                {
                    throw new ZalroRoException("AbsoluteDataEditWindowErrorAbsDataWriteToDevice6", ExceptionTypes.MESSAGE_ERROR);
                }
                else
                {
                    throw new ZalroRoException("AbsoluteDataEditWindowErrorAbsDataTransToDevice", ExceptionTypes.MESSAGE_ERROR);
                }
            }

            // Reached when 60 s pass without status 1.
            if (!isTimeOut)
            {
                throw new ZalroRoException("AbsoluteDataEditWindowErrorAbsDataTransToDevice", ExceptionTypes.MESSAGE_ERROR);
            }
            usb.DebugLogging("絶対位置補正データの書き込み要求 END");

        }

        /// <summary>
        /// 比較対象の絶対位置補正データを装置から読み込むように装置に対して要求を行う。
        /// </summary>
        private void ComparisonCorrectionDataRequest()
        {


            // Runs only when absDataCmpFlg is set and the global SelectedAbsDataEditFrom equals 1;
            // otherwise it returns without touching the device.
            if (absDataCmpFlg)
            {
                if ((int)gvs.GetValue(GlobalVariableSet.GlobalKeys.SelectedAbsDataEditFrom) == 1)
                {
                    usb.WriteLongData(Usb.Usb.DeviceTypes.Rw, 968, 0);
                    // Uses the same handshake as WriteCorrectionDataRequest, but with request code
                    // 4 and its own error statuses 4 and 5.
                    usb.WriteLongData(Usb.Usb.DeviceTypes.Rw, 966, 4);

                    var isTimeOut = false;

                    // タイムアウトの計測用に Stopwatch インスタンスを生成する
                    System.Diagnostics.Stopwatch timeOutCounter = new System.Diagnostics.Stopwatch();
                    // 計測を開始する
                    timeOutCounter.Start();

                    int timeOut = 60000;

                    // Polls every 10 ms for up to 60 s. Status 1 succeeds, 0 or -1 keep waiting,
                    // and anything else throws at once.
                    while (timeOutCounter.ElapsedMilliseconds <= timeOut)
                    {
                        int aMessage = usb.ReadLongData(Usb.Usb.DeviceTypes.Rw, 968, Usb.Usb.AccessModeCheck.CheckOff);

                        if (aMessage == 1)
                        {
                            isTimeOut = true;
                            break;
                        }
                        else if (aMessage == 0)
                        {
                            System.Threading.Thread.Sleep(10);
                        }
                        else if (aMessage == -1)
                        {
                            System.Threading.Thread.Sleep(10);
                        }
                        else if (aMessage == 4)
                        {
                            throw new ZalroRoException("AbsoluteDataEditWindowErrorAbsDataCompareToDevice4", ExceptionTypes.MESSAGE_ERROR);
                        }
                        else if (aMessage == 5)
                        {
                            throw new ZalroRoException("AbsoluteDataEditWindowErrorAbsDataCompareToDevice5", ExceptionTypes.MESSAGE_ERROR);
                        }
                        else
                        {
                            throw new ZalroRoException("AbsoluteDataEditWindowErrorAbsDataCompareToDevice", ExceptionTypes.MESSAGE_ERROR);
                        }
                    }
                    if (!isTimeOut)
                    {
                        throw new ZalroRoException("AbsoluteDataEditWindowErrorAbsDataCompareToDevice", ExceptionTypes.MESSAGE_ERROR);
                    }
                    usb.DebugLogging("絶対位置補正データの比較要求 END");
                }
            }
        }

        #region 自己診断モードON

        /// <summary>
        /// 自己診断モードに切り替えます。
        /// </summary>
        /// <returns>自己診断モードに切り替わったらtrue、そうでなければfalse</returns>
        private bool SwitchToSelfDiagnosisMode()
        {
            var factory = DeviceOperationFactory.Instance;
            var deviceMonitoring = factory.GetInstance<DeviceMonitoring>();

            // If the device is already in the mode, no restart is requested.
            if (deviceMonitoring.IsSelfDiagnosisMode())
            {
                return true;
            }

            var deviceRestarter = factory.GetInstance<DeviceRestarter>();
            deviceRestarter.SwitchToSelfDiagnosisMode();

            // ほんの少し待ち時間を確保しないと反映されない
            System.Threading.Thread.Sleep(10);

            // The result is whatever the device reports after the short wait, so false means the
            // switch had not taken effect by then.
            return deviceMonitoring.IsSelfDiagnosisMode();
        }

        #endregion 自己診断モードON

        /// <summary>
        /// パターンデータを装置から読み込みます。
        /// </summary>
        private void readDevice(Window win, bool showMessage = true)
        {
            // The window stays disabled until the continuation at the end re-enables it; the
            // cancel path below re-enables it directly.
            this.IsEnabled = false;

            int ret = 1;
            // When showMessage is false the confirmation is skipped and ret stays 1, so the read
            // always goes ahead.
            if (showMessage)
            {
                ret = MessageBoxW(IntPtr.Zero, LanguageXmlSettings.getValue("AbsoluteDataEditWindowReadDeviceMessage"), DIALOG_TITLE, 0x2021);
            }

            // A prompt result of 2 abandons the read before any device access.
            if (ret == 2)
            {
                this.IsEnabled = true;
                return;
            }

            renewFreeCurve();        // 指令パターンの書き込み

            Draw();

            // SetCommunicationState here is paired with ReleaseCommunicationState in the
            // continuation.
            SetCommunicationState();
            var progressReport = new ProgressReportWindow(
                win,
                Visibility.Collapsed);

            progressReport.Show();

            #region 結果格納変数

            UserParameterViewModel vm = this.vm_;

            var length = ds.CycleResolution;             // 装置から取得する測定点数
            int[] readAbsData = new int[length];

            // These locals are filled on the worker thread through out arguments; the continuation
            // reads them only after the task has finished.
            int correctionRange = 0;
            int scaleResolution = 0;
            int startPointOffset = 0;

            bool absDataRecvResult = true;
            bool isAbsDataOutOfRange = false;
            bool correctionRecvResult = true;

            var message = string.Empty;
            #endregion

            var cancellationTokenSource = new CancellationTokenSource();
            // The device reads run off the UI thread. Only ZalroRoException is caught, and it
            // marks both results as failed with its message as the key.
            Task.Factory.StartNew(() =>
            {
                try
                {
                    // false here means the device's resolution value failed the range check, not a
                    // transfer error; USB failures arrive as a ZalroRoException.
                    isAbsDataOutOfRange = !doReadDeviceForAbsolute(out readAbsData);
                    correctionRecvResult = vm.CorrectionDataReadDevice(out correctionRange, out scaleResolution, out startPointOffset, out message);

                    // If the correction read gave no message of its own, a range failure still
                    // gets a message key to display.
                    if (isAbsDataOutOfRange && string.IsNullOrEmpty(message))
                    {
                        message = "userParameterIllegalValueReceived";
                    }
                }
                catch (ZalroRoException e)
                {
                    message = e.Message;
                    absDataRecvResult = false;
                    correctionRecvResult = false;
                }
            }, cancellationTokenSource.Token).ContinueWith(task =>
            {
                #region 絶対位置補正データによるスケール設定
                // The continuation runs on the synchronization context captured when readDevice
                // ran, so ds and the graph are updated on the UI thread. Because no continuation
                // options are given, it runs whether the task succeeded or faulted.
                if (absDataRecvResult)
                {
                    if (IsLinear())
                    {
                        ds.CorrectRangeViewString = UnitUtility.GetRoundedString(correctionRange * ds.CorrectRangePrecision, ds.CorrectRangePrecision);
                        ds.EncoderResolutionView = scaleResolution * ds.EncoderResolutionPrecision;
                        ds.StartingOffsetView = startPointOffset;
                        // Linear divides the master cycle by length - 1 and disc divides it by
                        // length. For example, 11 points over 100 give 10 on linear, and 360
                        // points over 360 give 1 on disc.
                        ds.MeasurementInterval = ds.MasterCycleMovingValue / (length - 1);
                    }
                    else
                    {
                        ds.MeasurementInterval = ds.MasterCycleMovingValue / length;
                    }

                    // The pattern list, interpolations and point graph are rebuilt from the new
                    // data in this order, before the final Draw.
                    ds.UpdatePatternDataList(readAbsData, INTERPOLATION_SETTING.InterpolationCandidate, INTERPOLATION_SETTING.InitIndex, IsLinear());

                    setInterPolations();

                    SetPointGraph();

                    Draw();
                }
                #endregion

                progressReport.Close();

                // message holds a language key and is looked up only here, when some step failed.
                if (isAbsDataOutOfRange || !absDataRecvResult || !correctionRecvResult)
                {
                    MessageBoxW(IntPtr.Zero, LanguageXmlSettings.getValue(message), DIALOG_TITLE, 0x2010);
                }

                // Communication state is released and the window re-enabled only after the
                // progress window has closed and any error has been shown.
                ReleaseCommunicationState();

                this.IsEnabled = true;

            }, TaskScheduler.FromCurrentSynchronizationContext());
        }

        /// <summary>
        /// 実パターン読込み（取り出し）処理をします。
        /// </summary>
        public bool doReadDevice(ProgressReportWindow progress)
        {
            usb.DebugLogging("++doReadDevice enter");

            // Uses the same layout and addressing as doWriteDevice. The array is replaced before
            // reading, so after a failure, entries not yet read keep their default value.
            int len = ds.CycleResolution + 1;     // ポジ＋アウトで 1 line。CommnadUnit 数分ループ
            ds.DeviceDataArray = new SetFreeCurvePatternDataSet.DeviceData[len];
            usb.DebugLogging("++doReadDevice start trans");
            int pno = (ds.PatternNo - 1) * len * 4;  // 通信データ位置。１件= 32Bit * 2：4byte
            int unitLength = 7;                        // 7unit単位で転送
            int swmax = len / unitLength;               // 29 * 32;

            int check = 0;
            // Uses the same progress throttle as the write, about 64 updates and at most every 4th
            // block, but here the transfer fills the full 100%.
            int swcount = swmax / 64;
            if (swcount < 4)
            {
                swcount = 4;
            }

            for (int w = 0; w < swmax ; w++)
            {
                check++;
                if (check >= swcount)
                {
                    check = 0;
                    progress.Value = 100.0 * (w * unitLength) / len;     // 転送が100％。
                }
                if (!readBlock(w * unitLength, pno, unitLength))
                {
                    // Reading stops at the first failed block. The message depends on whether the
                    // USB layer reports an access error.
                    if (usb.DeviceErrorCode == ZalroRo.Common.Usb.UsbDevice.ErrorTypes.ErrorAccess)
                    {
                        MessageBoxW(IntPtr.Zero, USB_ACCESS_ERR, DIALOG_TITLE, 0x2010);
                    }
                    else
                    {
                        MessageBoxW(IntPtr.Zero, RECEIVE_DATA_ERROR, DIALOG_TITLE, 0x2010);
                    }
                    return false;
                }
                pno += unitLength * 4;       // データの n + 1 は 4バイト後にある
            }
            // 残りデータ
            int ruling = len - swmax * unitLength;
            // Reads the 0–6 entries left after the full blocks.
            if (ruling > 0)
            {
                if (!readBlock(swmax * unitLength, pno, ruling))
                {
                    if (usb.DeviceErrorCode == ZalroRo.Common.Usb.UsbDevice.ErrorTypes.ErrorAccess)
                    {
                        MessageBoxW(IntPtr.Zero, USB_ACCESS_ERR, DIALOG_TITLE, 0x2010);
                    }
                    else
                    {
                        MessageBoxW(IntPtr.Zero, RECEIVE_DATA_ERROR, DIALOG_TITLE, 0x2010);
                    }
                    return false;
                }
            }

            progress.Value = 100;
            usb.DebugLogging("--doReadDevice exit");
            return true;
        }

        /// <summary>
        /// ブロック指令。
        /// </summary>
        /// <param name="masterPos"></param>
        /// <param name="pno"></param>
        /// <param name="n"></param>
        private bool readBlock(int masterPos, int pno, int n)
        {
            int[] data = new int[n * 2];
            try
            {
                // Reads n pairs in one request. On a UsbException, nothing in ds changes for this
                // block.
                usb.ReadLongData(Usb.Usb.DeviceTypes.Ry, pno, n * 2, data, Usb.Usb.AccessModeCheck.CheckOff);
            }
            catch (UsbException)
            {
                return false;
            }

            for (int i = 0; i < n; i++)
            {
                int masterindex = masterPos + i;
                ds.DeviceDataArray[masterindex] = new SetFreeCurvePatternDataSet.DeviceData();
                ds.DeviceDataArray[masterindex].Pos = data[i * 2 + 0];
                // Out keeps the raw word, including flag bits 31 and 30, while the two flags are
                // also split out into PosValid and OutValid.
                ds.DeviceDataArray[masterindex].Out = data[i * 2 + 1];

                uint outTmp = (uint)data[i * 2 + 1];
                ds.DeviceDataArray[masterindex].PosValid = ((outTmp & 0x80000000) != 0) ? true : false;
                ds.DeviceDataArray[masterindex].OutValid = ((outTmp & 0x40000000) != 0) ? true : false;
            }
            return true;
        }

        /// <summary>
        /// 装置から絶対位置補正データを読み込みを行う。
        /// </summary>
        /// <returns></returns>
        public bool doReadDeviceForAbsolute(out int[] readAbsData)
        {
            // readAbsData is a zero array of CycleResolution entries until a helper replaces it.
            // An axis that is neither linear nor disc returns true with that zero array.
            int length = ds.CycleResolution;
            readAbsData = new int[length];

            try
            {
                if (IsLinear())
                {
                    // false means the device's resolution value was out of range; read failures
                    // throw instead.
                    if (!GetAbsCorrectionDataOnLINEAR(out readAbsData, length))
                    {
                        return false;
                    }
                }
                else if (IsDisc())
                {
                    if (!GetAbsCorrectionDataOnDISC(out readAbsData, length))
                    {
                        return false;
                    }
                }
            }
            catch (UsbException)
            {
                // Only UsbException is turned into the generic access key; a ZalroRoException
                // thrown by the helpers passes through unchanged.
                throw new ZalroRoException("commonUsbAccessError", ExceptionTypes.MESSAGE_ERROR);
            }
            return true;
        }

        /// <summary>
        /// 装置から絶対位置補正データを読み込む（リニア軸用）
        /// </summary>
        private bool GetAbsCorrectionDataOnLINEAR(out int[] absData, int length)
        {
            // absData is allocated here and filled in place by the correction read.
            absData = new int[length];

            int[] readResolution = new int[1];
            // 設定分解能の読み込み
            if (!usb.AbsolutePositiondDataResolveRead(Usb.Usb.SeriesTypes.VPH, "r032000", readResolution))
            {
                throw new ZalroRoException("AbsoluteDataEditWindowErrorAbsDataReadToDevice", ExceptionTypes.MESSAGE_ERROR);
            }

            //取得した目盛りの値を格納する。
            int result = readResolution[0];

            //目盛りデータの妥当性チェック。
            if (!ds.IsInRangeMarkerStandardStroke(result))
            {
                return false; //正しくない値はFalseを返す。
            }
            else
            {
                // ds.MarkerStandardStroke changes only after the range check passes, so a rejected
                // value leaves the previous value in ds.
                ds.MarkerStandardStroke = result;
            }

            // 絶対位置補正データの読み込み
            if (!usb.AbsolutePositionCorrectionDataRead(Usb.Usb.SeriesTypes.VPH, ds.CycleResolution, "r000000", absData))
            {
                throw new ZalroRoException("AbsoluteDataEditWindowErrorAbsDataReadToDevice", ExceptionTypes.MESSAGE_ERROR);
            }

            return true;
        }

        /// <summary>
        /// 装置から絶対位置補正データを読み込む（ディスク軸用）
        /// </summary>
        private bool GetAbsCorrectionDataOnDISC(out int[] absData, int length)
        {
            // Mirrors the linear reader with the disc device addresses, keeping the same order:
            // read resolution, range check, store, read data.
            absData = new int[length];

            int[] readResolution = new int[1];
            // 設定分解能の読み込み
            if (!usb.AbsolutePositiondDataResolveRead(Usb.Usb.SeriesTypes.VPH, "R008800", readResolution))
            {
                throw new ZalroRoException("AbsoluteDataEditWindowErrorAbsDataReadToDevice", ExceptionTypes.MESSAGE_ERROR);
            }

            //取得した目盛りの値を格納する。
            int result = readResolution[0];

            //目盛りデータの妥当性チェック。
            if (!ds.IsInRangeMarkerStandardStroke(result))
            {
                return false; //正しくない値はFalseを返す。
            }
            else
            {
                ds.MarkerStandardStroke = result;
            }

            // ディスク絶対位置補正データの読み込み
            if (!usb.AbsolutePositionCorrectionDataRead(Usb.Usb.SeriesTypes.VPH, ds.CycleResolution, "R007800", absData))
            {
                throw new ZalroRoException("AbsoluteDataEditWindowErrorAbsDataReadToDevice", ExceptionTypes.MESSAGE_ERROR);
            }

            return true;
        }

        /// <summary>
        /// 絶対位置データを描画します。
        /// </summary>
        private void displayReadData()
        {
            // Old points are removed first, so repeated calls don't pile up.
            readGraph.Clean();
            readGraph.Attribute.Visible = true;
            // x advances by MasterCycleMovingValue / CycleResolution per entry, and y is Pos
            // scaled by CommandUnit. For example, with 360 over 360 and CycleResolution + 1
            // entries, x runs from 0 to 360.
            double timeUnit = ds.MasterCycleMovingValue / ds.CycleResolution;
            for (int i = 0; i < ds.DeviceDataArray.Length; i++)
            {
                readGraph.Add(new Point(i * timeUnit, ds.DeviceDataArray[i].Pos * ds.CommandUnit));
            }

            Draw();
        }

        /// <summary>
        /// 絶対位置データを消去します。
        /// </summary>
        private void clearReadData()
        {
            // The flag is reset before the null check, so the data counts as invalid even when the
            // graph has not been set up.
            isReadDataValid = false;

            // スクロールグループが初期化されていない場合はnullなので抜ける
            if (scrollGroups == null)
            {
                return;
            }

            readGraph.Clean();
            readGraph.Attribute.Visible = false;
        }

        #region パターン書き込みチェック関連

        /// <summary>
        /// パターン番号をチェックします。
        /// </summary>
        private bool checkPatternNo()
        {
            // A non-integer entry is rejected with the input-string error before any range check.
            if (!ds.PatternNoIsInt)
            {
                MessageBox.Show(
                    INPUT_STRING_ERROR,
                    DIALOG_TITLE,
                    MessageBoxButton.OK,
                    MessageBoxImage.Hand);
                return false;
            }
            // The upper bound is the smaller of PATTERN_NO_MAX and the number of
            // CycleResolution-sized patterns that fit in RESOLUTION_MAX. For example, if that
            // quotient is 8 and PATTERN_NO_MAX is larger, numbers 1 to 8 are accepted.
            int max = Math.Min(
                PATTERN_NO_MAX,
                RESOLUTION_MAX / ds.CycleResolution
                );
            if (ds.PatternNo < 1 ||
                ds.PatternNo > max)
            {
                MessageBox.Show(
                    INPUT_VALUE_ERROR,
                    DIALOG_TITLE,
                    MessageBoxButton.OK,
                    MessageBoxImage.Hand);
                return false;
            }
            return true;
        }

        #endregion パターン書き込みチェック関連

        /// <summary>
        /// イベント処理を行います。
        /// </summary>
        private void myDoEvents()
        {
            // Pushes a nested dispatcher loop and queues a Background-priority callback,
            // myExitFrames, that ends it. Pending work queued at higher priority, such as input
            // and rendering, runs before this method returns.
            DispatcherFrame frame = new DispatcherFrame();
            Dispatcher.CurrentDispatcher.BeginInvoke(
                DispatcherPriority.Background,
                new DispatcherOperationCallback(myExitFrames),
                frame
                );
            Dispatcher.PushFrame(frame);
        }

        /// <summary>
        /// メッセージキューがなくなるまで表示されているメッセージをクリアします。
        /// </summary>
        private object myExitFrames(object objFrame)
        {
            ((DispatcherFrame)objFrame).Continue = false;
            return null;
        }
        
        /// <summary>
        /// 装置からパラメータを取得します。
        /// </summary>
        private bool readDeviceParameters(ref SetFreeCurvePatternDataSet devDs)
        {
            // data is shared by the three reads and not cleared between them, so each group of
            // indices is valid only right after its own read.
            int d = 0;
            int[] data = new int[20];

            // Rx302 から装置パラメータ
            try
            {
                // Rx302 supplies two longs: an index into the position-unit names and an index
                // into the command-unit table.
                usb.ReadLongData(Usb.Usb.DeviceTypes.Rx, 302,
                    2, data, Usb.Usb.AccessModeCheck.CheckOff);
            }
            catch (UsbException)
            {
                MessageBoxW(IntPtr.Zero, RECEIVE_PARAMETER_ERROR, DIALOG_TITLE, 0x2010);
                return false;
            }
            try
            {
                // An index outside 0–2 throws and is caught, leaving an empty unit text; for
                // example, 1 gives "[deg]".
                devDs.PositionUnit = "[" + "mm|deg|inch".Split('|')[data[d]] + "]";
            }
            catch (Exception)
            {
                devDs.PositionUnit = "";
            }
            d++;       // 位置単位
            try
            {
                // An index from 0 to 7 picks a step size, for example 2 gives 0.001; any other
                // index sets 0.
                devDs.CommandUnit = double.Parse("0.00001|0.0001|0.001|0.01|0.1|1|0.000001|0.0000001".Split('|')[data[d]]);
            }
            catch (Exception)
            {
                devDs.CommandUnit = 0;
            }

            // Rx600 から装置パラメータ
            try
            {
                // Rx600 supplies six longs, used in order: master unit index, master command unit
                // index, cycle resolution, the two master rates, and the cycle moving value.
                usb.ReadLongData(Usb.Usb.DeviceTypes.Rx, 600,
                    6, data, Usb.Usb.AccessModeCheck.CheckOff);
            }
            catch (UsbException)
            {
                MessageBoxW(IntPtr.Zero, RECEIVE_PARAMETER_ERROR, DIALOG_TITLE, 0x2010);
                return false;
            }
            d = 0;
            try
            {
                devDs.MasterSettingUnit = "[" + "mm|deg|inch".Split('|')[data[d]] + "]";
            }
            catch (Exception)
            {
                devDs.MasterSettingUnit = "";
            }
            d++;       // マスタ　設定単位
            try
            {
                devDs.MasterCommandUnit = double.Parse("0.00001|0.0001|0.001|0.01|0.1|1|0.000001|0.0000001".Split('|')[data[d]]);
            }
            catch (Exception)
            {
                devDs.MasterCommandUnit = 0;
            }
            d++;       // マスタ　指令単位
            // These four are stored as raw device values with no range check.
            devDs.CycleResolution = data[d]; d++;       // サイクル分解能
            devDs.IntMasterMovingValueRate = data[d]; d++;  // マスタ　移動量比
            devDs.MasterMovingPulseRate = data[d]; d++;  // マスタ　移動量パルス比
            devDs.IntMasterCycleMovingValue = data[d]; d++;       // マスタサイクル移動量
            // Rx660 から装置パラメータ
            try
            {
                // Of the eleven longs from Rx660, only indices 0, 5 and 10 are used, as base
                // positions 1 to 3.
                usb.ReadLongData(Usb.Usb.DeviceTypes.Rx, 660,
                    11, data, Usb.Usb.AccessModeCheck.CheckOff);
            }
            catch (UsbException)
            {
                MessageBoxW(IntPtr.Zero, RECEIVE_PARAMETER_ERROR, DIALOG_TITLE, 0x2010);
                return false;
            }
            devDs.IntMasterBasePosition_1 = data[0];           // マスタ　基準位置1
            devDs.IntMasterBasePosition_2 = data[5];           // マスタ　基準位置2
            devDs.IntMasterBasePosition_3 = data[10];           // マスタ　基準位置3
            // Every failed read shows the same message and returns false; devDs then holds
            // whatever was filled in before the failure.
            return true;
        }

        /// <summary>
        /// パラメータをチェックします。
        /// </summary>
        private bool checkParameters(SetFreeCurvePatternDataSet myDs, SetFreeCurvePatternDataSet devDs)
        {
            // Each mismatched field appends its message constant, so several differences are
            // reported together in one box.
            string message = "";
            if (myDs.PositionUnit != devDs.PositionUnit)
            {
                message += SETTING_UNIT_ERROR;
            }
            if (myDs.CommandUnit != devDs.CommandUnit)
            {
                message += COMMAND_UNIT_ERROR;
            }
            if (myDs.MasterSettingUnit != devDs.MasterSettingUnit)
            {
                message += MASTER_SETTING_UNIT_ERROR;
            }
            if (myDs.MasterCommandUnit != devDs.MasterCommandUnit)
            {
                message += MASTER_COMMAND_UNIT_ERROR;
            }
            if (myDs.CycleResolution != devDs.CycleResolution)
            {
                message += CYCLE_RESOLUTION_ERROR;
            }
            if (myDs.IntMasterMovingValueRate != devDs.IntMasterMovingValueRate)
            {
                message += MASTER_MOVING_VALUE_RATE_ERROR;
            }
            if (myDs.MasterMovingPulseRate != devDs.MasterMovingPulseRate)
            {
                message += MASTER_MOVING_PULSE_RATE_ERROR;
            }
            if (myDs.IntMasterCycleMovingValue != devDs.IntMasterCycleMovingValue)
            {
                message += MASTER_CYCLE_MOVING_VALUE_ERROR;
            }
            if (myDs.IntMasterBasePosition_1 != devDs.IntMasterBasePosition_1)
            {
                message += MASTER_BASE_POSITION_1_ERROR;
            }
            if (myDs.IntMasterBasePosition_2 != devDs.IntMasterBasePosition_2)
            {
                message += MASTER_BASE_POSITION_2_ERROR;
            }
            if (myDs.IntMasterBasePosition_3 != devDs.IntMasterBasePosition_3)
            {
                message += MASTER_BASE_POSITION_3_ERROR;
            }
            if (message != "")
            {
                // The final character of the joined text is dropped before display. The text is
                // non-empty here, so Substring never gets a negative length.
                message = message.Substring(0, message.Length - 1);

                MessageBoxW(IntPtr.Zero, message, DIALOG_TITLE, 0x2010);
                return false;
            }
            return true;
        }
        #endregion Device関連

        #region ...通信状態...
        /// <summary>
        /// 通信可能かチェックする。
        /// </summary>
        private bool IsWritable()
        {
            var factory = DeviceOperationFactory.Instance;
            // The function-mode check applies only on Ethernet; the MTON signal check below
            // applies to every network type.
            if (Function.NetworkTypes.Ethernet == MainToolBarModel.Instance.NetworkType)
            {
                var switchController = factory.GetInstance<FunctionModeSwitching>();
                var mainToolBarData = ConfigDataManager.Instance.GetConfigData<MainToolBarData>();
                var functionMode = switchController.GetFunctionMode(mainToolBarData.FunctionMode.ModeDevice);
                if (FunctionModeSwitching.FunctionModes.Communication == functionMode)
                {
                    // 通信中は書き込みできない。
                    ShowErrorMessage(NOT_WRITABLE_BY_COMMUNICATION_MESSAGE);
                    return false;
                }
            }

            //MTON信号ON中はメッセージを表示して処理を抜ける
            if (factory.GetInstance<DeviceMonitoring>().IsMTONSignalOn())
            {
                ShowErrorMessage(NOT_WRITABLE_BY_MTON_SIGNAL_ON_MESSAGE);
                return false;
            }

            // Returns true only when neither condition blocks writing.
            return true;
        }

        /// <summary>
        /// An unknown encoder asks the user whether to continue, with Cancel as the default.
        /// Choosing OK returns true while encoderType is still null, so callers must handle a null
        /// type.
        /// </summary>
        private bool CheckRegisteredEncoder(out EncoderType encoderType)
        {
            encoderType = SearchEncoderType();
            if (encoderType == null)
            {
                var result = ShowTaskModalMessage(
                    "selectMotorEncoderNotSupportMessage",
                    MessageBoxButton.OKCancel,
                    MessageBoxImage.Exclamation,
                    MessageBoxResult.Cancel
                    );

                return (result == MessageBoxResult.OK);
            }

            return true;
        }

        /// <summary>
        /// エンコーダタイプを取得する
        /// </summary>
        private EncoderType SearchEncoderType()
        {
            EncoderTypeList encoderTypeList = ConfigDataManager.Instance
                .GetConfigData<MotorDeviceData>().EncderTypes;

            // The device address and its access size come from the motor configuration data.
            string deviceAddress = encoderTypeList.DeviceAddress;

            Usb.Usb.DeviceTypes deviceType;
            int deviceAddressIndex;
            // SplitDeviceCode turns the configured address text into the device type and index
            // used by the read below.
            Usb.Usb.SplitDeviceCode(deviceAddress, out deviceType, out deviceAddressIndex);

            // Stays -1 for any size other than Word or Long, so in that case only an entry whose
            // DeviceValue is -1 could match.
            int getDeviceValue = -1;
            switch (encoderTypeList.DeviceSize)
            {
                case ConfigDataBase.DeviceSizes.Word:
                    getDeviceValue = usb.ReadWordData(deviceType, deviceAddressIndex, Usb.Usb.AccessModeCheck.CheckOff);
                    break;
                case ConfigDataBase.DeviceSizes.Long:
                    getDeviceValue = usb.ReadLongData(deviceType, deviceAddressIndex, Usb.Usb.AccessModeCheck.CheckOff);
                    break;
            }

            // Find returns the first entry whose DeviceValue equals the value read, or null when
            // none does; CheckRegisteredEncoder treats null as unsupported.
            return encoderTypeList.TypeList.Find(t => t.DeviceValue == getDeviceValue);
        }

        #endregion ...通信状態...
    }
}
