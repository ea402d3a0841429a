/*
 * Runs the automatic frequency-response adjustment as a step-by-step state machine. The caller
 * invokes AdjustmentProc repeatedly, and each call handles only the current AdjustmentMode before
 * setting CurrentMode for the next call. A false return stops the sequence, and errStr then holds
 * the message. The normal path is Start, WindowWait, CheckLv, AdjustmentLv, AdjustmentFilter,
 * CheckFilter and SetTrqCmdFilter, ending in Done, Stop or Failure, which write a log CSV and
 * return to None. State carried between calls includes the isRun/oldRun measurement flags,
 * peakAmpList, notchInvalidFreqList, the response up/down counters and adjustmentCompFlag. The
 * helpers below read and write device parameters over usb and change notch filters through the
 * commands of the notch filter view model.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Windows;
using ZalroRo.Application.Usb;
using ZalroRo.Application.Data;
using ZalroRo.Application.Xml;
using ZalroRo.Application.Windows.ViewModel;
using ZalroRo.Application.Windows.ViewModel.Frequency;
using ZalroRo.DataEditingSoftware.WindowSettings.Frequency;
using ZalroRo.Service.Status;
using ZalroRo.Common.Utility;

namespace ZalroRo.Application.Windows
{
    /// <summary>
    /// 周波数応答波形測定（Response Data Measurement）の自動調整
    /// </summary>
    public partial class AutoFrequencyResponseMeasurementWindow
    {

#region 処理

        /// <summary>
        /// 周波数応答波形測定（Response Data Measurement）の調整処理
        /// </summary>
        /// <param name="adjustmentMode">調整モード</param>
        /// <param name="errStr">エラーメッセージ</param>
        /// <returns>処理を継続する場合はtrue</returns>
        bool AdjustmentProc(AdjustmentMode adjustmentMode, out string errStr)
        {

            /// CSVファイル名＋パス（実行ファイルから相対）
            string responseCsvFileName = GetLogFilePath(true, null, responsUpCount.ToString());

            /// Logファイル名＋パス（実行ファイルから相対）
            string logCsvFileName = string.Empty;

            /// ゲインの同定開始周波数
            double identifyFreqMin = 100;

            /// ゲインの同定終了周波数
            double identifyFreqMax = 3000;

            // 無し
            errStr = "";

            // The shared ObdeLorData singleton is checked before the USB state, so an abort
            // request from the main sequence takes precedence over a closed USB connection.
            ObdeLorData dt = ObdeLorData.Instance;
            // NiEATの調整が中止された。
            if (dt != null && dt.NiEATstep == ObdeLorData.step.ObdeLorAbortReq)
            {
                // The running frequency-response measurement is stopped before leaving, so no
                // measurement keeps going after the abort.
                FftResponceStop();
                // errMsgFlag records that an earlier path already put an error message into
                // errStr. The generic abort message is used only when no such message exists.
                if (this.errMsgFlag == false)
                {
                    // NiEAT中止
                    errStr = LanguageXmlSettings.getValue("WizardStatus20");
                }
                return false;
            }

            // ＵＳＢがクローズした場合は終了する
            if (usb.IsOpen == false)
            {
                // A closed connection ends the adjustment and marks the shared data with a USB
                // error so the main sequence can react to it.
                errStr = LanguageXmlSettings.getValue("WizardStatus14");
                this.errMsgFlag = true;
                dt.usbError = true;
                return false;
            }

            WindowManager wm = WindowManager.Instance;
            // Only one case runs per call. The mode assigned inside a case decides what the next
            // call does.
            switch (adjustmentMode)
            {
                case AdjustmentMode.None:
                    // A Yes answer moves to Start and clears the log. A No answer leaves the mode
                    // at None, so the next call asks the same question again.
                    if (MessageBox.Show(ZalroRo.Application.Xml.LanguageXmlSettings.getValue("WizardAFRreAdjust"), MESSAGE_TITLE, MessageBoxButton.YesNo) == MessageBoxResult.Yes)
                    {
                        this.CurrentMode = AdjustmentMode.Start;

                        logClear();
                    }
                    break;
                case AdjustmentMode.Start:
                    // Start prepares the run: it shows a status on the main screen, resets the
                    // graphs and the saved flag, and opens the gain adjustment window.
                    writeLog("\r\n@測定開始処理", true);
                    // NiEATメイン画面にステータスを表示
                    if (dt != null) 
                    {
                        dt.StatusTextBlock = LanguageXmlSettings.getValue("WizardStatus02");//調整(周波数特性中…
                    }

                    // グラフクリア
                    double initInertiaval = 0;
                    // AdjustmentStartInit is called at the beginning of every new run, before the
                    // gain window is requested.
                    AdjustmentStartInit();

                    // FreqSaved is reset so that results of an earlier run are not treated as
                    // saved for this run.
                    dt.FreqSaved = false;

                    // ゲイン調整画面を開く
                    if ((rTGAWindow == null) &&
                        (AutoGainAdjustmentWindow(out rTGAWindow) == false))
                    {
                        // Because of short-circuit evaluation, AutoGainAdjustmentWindow is called
                        // only when rTGAWindow is still null. An already opened window is reused.
                        writeLog("ゲイン調整画面の表示失敗", true);
                        errStr = LanguageXmlSettings.getValue("WizardAFRFailedDataSeting");
                        this.errMsgFlag = true;
                        return false;
                    }
                    // The window may not be registered with WindowManager yet, so its inertia is
                    // read in the following WindowWait calls.
                    this.CurrentMode = AdjustmentMode.WindowWait;
                    break;

                // WindowWait polls WindowManager until the gain adjustment window is registered,
                // then reads the auto-tuning inertia from it.
                case AdjustmentMode.WindowWait:
                    // ゲイン調整画面を開くのを待つ
                    if (wm.HasManagedWindow(WindowManager.Types.AutoRealTimeServoAdjustment, 0) == true)
                    {
                        // ゲイン調整画面から、AT時ローターイナーシャを取得
                        initInertiaval = ((AutoRealTimeGainAdjustmentWindow)wm.GetManagedWindow(WindowManager.Types.AutoRealTimeServoAdjustment, 0).ManagedWindow).GetInertiaValue();

                        // A zero or negative inertia from the gain window means the auto-tuning
                        // value is unusable, so the adjustment stops here.
                        if (initInertiaval <= 0)
                        {
                            errStr = LanguageXmlSettings.getValue("WizardAFROperateError");
                            this.errMsgFlag = true;
                            return false;
                        }
                    }
                    else
                    {
                        // windowRetry counts calls that did not find the window. Once it has
                        // reached 5, the next miss ends the run with a timeout-style status
                        // message.
                        if (windowRetry == 5)
                        {
                            errStr = LanguageXmlSettings.getValue("WizardStatus23");
                            this.errMsgFlag = true;
                            return false;
                        }
                        windowRetry++;
                        // The break keeps the mode at WindowWait, so the next call checks for the
                        // window again.
                        writeLog(string.Format("画面起動待ち回数={0}",windowRetry),true);
                        break;
                    }
                    // フランジ付き
                    string inertiaFlange = global.GetValue(GlobalVariableSet.GlobalKeys.RotorInertiaF) as string;
                    // フランジ無し
                    string inertiaNoFlange = global.GetValue(GlobalVariableSet.GlobalKeys.RotorInertiaL) as string;

                    // The flange and flangeless rotor inertia strings from the global settings are
                    // combined into the single rotor inertia used for the ratio.
                    string rotorInertia = GetInertiaValue(inertiaFlange, inertiaNoFlange);

                    // inertiaRatio is compared with JUDGE_INERTIA_RATIO later in CheckLv to decide
                    // whether a torque command filter should be tried.
                    inertiaRatio = GetInertiaRatio(initInertiaval.ToString(), rotorInertia);
                    writeLog(string.Format(
                        "ロータイナーシャ(フランジ付){0}\r\n\t\t\tローターイナーシャ(フランジレス){1}\r\n\t\t\tATイナーシャ{2}\r\n\t\t\tイナーシャ比{3}",
                        inertiaFlange,
                        inertiaNoFlange,
                        initInertiaval,
                        inertiaRatio.ToString("F1")),
                        true
                        );

                    // A rotor inertia that is zero or less ends the adjustment, because the
                    // inertia ratio computed from it cannot be used.
                    if (double.Parse(rotorInertia) <= 0)
                    {
                        // ロータイナーシャが正常に計測されていません調整を終了します。
                        errStr = LanguageXmlSettings.getValue("WizardSATP29NotSetting");
                        this.errMsgFlag = true;
                        return false;
                    }

                    // 空いているノッチフィルタの数と次に使うノッチフィルタの番号を調べる
                    this.initNotchCount = GetFreeNotchFilterCount(out this.nextNotchNo);

                    // initNotchCount holds the number of free notch filters before this run sets
                    // any notch. The onlyFilter path in CheckLv compares against this baseline.
                    this.CurrentMode = AdjustmentMode.CheckLv;

                    break;

                // AdjustmentLv changes the auto-tuning level in the gain window by lvUpVal steps,
                // upward or downward, then starts a new measurement.
                case AdjustmentMode.AdjustmentLv:
                    writeLog("\r\n@レベル調整処理", true);
                    // If the gain window is no longer registered, the level change is skipped, but
                    // the mode still moves on below.
                    if (wm.HasManagedWindow(WindowManager.Types.AutoRealTimeServoAdjustment, 0) == true)
                    {
                        WindowStatus ws = wm.GetManagedWindow(WindowManager.Types.AutoRealTimeServoAdjustment, 0);
                        List<RealTimeGainItem> lvList;
                        if (((AutoRealTimeGainAdjustmentWindow)ws.ManagedWindow).GetATLvList(out lvList))
                        {
                            // Index 0 of the level list is the current level, and indexes 6 and 7
                            // are the first feedback filter's order and frequency. The order is
                            // stored zero-based, so the log shows it plus one.
                            int oldlvval = lvList[0].DeviceValue;
                            int FBFilter1stOrder = lvList[6].DeviceValue;
                            int FBFilter1stFrq = lvList[7].DeviceValue;
                            writeLog(string.Format("FBフィルタ:{0}次{1}[Hz]", FBFilter1stOrder + 1, FBFilter1stFrq), true);
                            // The step size is derived from the current level and the feedback
                            // filter settings.
                            lvUpVal = GetLvUpVal(oldlvval, FBFilter1stOrder, FBFilter1stFrq);

                            // The step is forced to at least 1, so every pass through this case
                            // actually changes the level.
                            if (lvUpVal < 1)
                            {
                                //2012/02/20 Lv変更無効対策
                                lvUpVal = 1;
                            }
                            int delta = lvUpVal;
                            // lvDownFlag turns the step into a decrease. For example, level 10
                            // with a step of 3 becomes 13 normally and 7 after a downward
                            // decision.
                            if (lvDownFlag == true)
                            {
                                delta *= -1;
                            }

                            // SetATLv receives the relative change, not the target level, which is
                            // why the log shows old plus delta.
                            if (((AutoRealTimeGainAdjustmentWindow)ws.ManagedWindow).SetATLv(delta) == true)
                            {
                                writeLog(string.Format("Lvを変更({0}=>{1})", oldlvval, oldlvval + delta), true);
                            }
                            else
                            {
                                errStr = LanguageXmlSettings.getValue("WizardAFRFailedDataSeting");
                                this.errMsgFlag = true;
                                writeLog(errStr, true);
                                return false;
                            }
                        }
                    }
                    // With a torque command filter active, each level change first recomputes and
                    // rewrites that filter from the current response frequency before measuring
                    // again.
                    if (this.trqCmdFilterFlag)
                    {
                        this.CurrentMode = AdjustmentMode.SetTrqCmdFilter;
                    }
                    else
                    {
                        this.CurrentMode = AdjustmentMode.CheckLv;
                    }
                    break;

                // CheckLv uses isRun, which reflects whether a measurement is running, together
                // with oldRun, which is set here. The four combinations mean: start a measurement,
                // wait for it, collect its result, or an impossible state.
                case AdjustmentMode.CheckLv:
                    if ((this.isRun == false) && (this.oldRun == false))
                    {
                        writeLog("\r\n@振幅レベル確認処理", true);

                        // 波形測定（ＦＦＴ）
                        writeLog("周波数応答測定", true);

                        // oldRun is set right after starting, so the following calls wait until
                        // isRun reports that the measurement has finished.
                        FftResponceStart();
                        this.oldRun = true;
                    }
                    else if ((this.isRun == true) && (this.oldRun == true))
                    {
                        // 応答が終わるまで放置
                        this.CurrentMode = AdjustmentMode.CheckLv;
                    }
                    else if ((this.isRun == false) && (this.oldRun == true))
                    {
                        //応答が終わったのでデータを回収
                        this.oldRun = false;
                        // A non-empty message from the measurement status ends the run. A null or
                        // empty message means the data can be used.
                        errStr = GetFftErrMsg();
                        if (!string.IsNullOrEmpty(errStr))
                        {
                            this.errMsgFlag = true;
                            writeLog(errStr, true);
                            return false;
                        }
                        // The peak list is rebuilt from the new measurement using the detection
                        // threshold. Both the notch choice and the peak-count checks below depend
                        // on it.
                        SetPeakAmpList(AT_TUNE_DETECTION_SETTING.peakLevel);

                        // CSV出力
                        WriteFreqResFile(responseCsvFileName);
                        // The response CSV name was built from responsUpCount at the top of the
                        // call, so each level increase writes to a new file.
                        writeLog(string.Format("出力ファイル名:{0}", System.IO.Path.GetFileName(responseCsvFileName)), true);

                        // 調整が完了しているならば、終了する
                        if (this.adjustmentCompFlag == true)
                        {
                            this.CurrentMode = AdjustmentMode.Done;
                        }
                        else
                        {
                            // 防振比が最大の値と周波数を求める
                            double _defFreq = 0;
                            // _defFreq is used only to test whether any peak between 100 and 3000
                            // Hz, and outside the excluded frequencies, is left to notch.
                            GetUseNotchFilterFreq(peakAmpList, notchInvalidFreqList, identifyFreqMin, identifyFreqMax, out _defFreq);

                            // This branch is taken when no peak is left to notch. The response
                            // frequency is then compared with the previous one to decide whether
                            // to raise the level again or to finish.
                            if (this.peakAmpList.Count == 0 || _defFreq == 0)
                            {   // 応答が出なくなるか、ノッチ周波数が取得できなかった
                                // A higher response frequency is recorded as the new reference,
                                // the up counter advances, and any pending downward decision is
                                // cancelled before the level is raised.
                                if (this.old_ResponsFreq < this.responsFreq)
                                {
                                    writeLog(
                                        string.Format("応答が上がった({0}=>{1}[Hz]", this.old_ResponsFreq, this.responsFreq),
                                        true);

                                    this.old_ResponsFreq = this.responsFreq;
                                    this.old_PhaseInversionFreq = this.phaseInversionFreq;

                                    this.responsUpCount++;
                                    this.responsDownFlag = false;

                                    this.CurrentMode = AdjustmentMode.AdjustmentLv;
                                }
                                else
                                {
                                    // Each drop counts, and the first drop only sets
                                    // responsDownFlag and measures again. Example: drop, then drop
                                    // again, finishes on the second pass. Drop, rise, drop starts
                                    // the check over, and the third drop in total sets the flag at
                                    // once.
                                    this.responsDownCount++;

                                    writeLog(
                                        string.Format("応答が下がった({0}=>{1}[Hz]", this.old_ResponsFreq, this.responsFreq),
                                        true);
                                    writeLog(
                                        string.Format("応答が下がった回数:{0}", this.responsDownCount),
                                        true);

                                    if (this.responsDownCount == 3)
                                    {
                                        this.responsDownFlag = true;
                                    }

                                    // To finish, the level is lowered by one step and
                                    // adjustmentCompFlag is set. AdjustmentLv then returns to
                                    // CheckLv, whose next result goes straight to Done.
                                    if (this.responsDownFlag == true)
                                    {
                                        // Undoing the last increment keeps responsUpCount at the
                                        // level from the last successful rise.
                                        this.responsUpCount--;  //まわりくどいのは、成功で終了する為。
                                        this.lvDownFlag = true;
                                        this.adjustmentCompFlag = true;
                                        this.CurrentMode = AdjustmentMode.AdjustmentLv;
                                        break;
                                    }
                                    else if (this.adjustmentCompFlag == true)
                                    {
                                        this.CurrentMode = AdjustmentMode.Done;
                                        break;
                                    }
                                    else
                                    {
                                        // The flag makes the next measured drop finish the
                                        // adjustment, unless a rise in between clears it.
                                        this.responsDownFlag = true;

                                        this.CurrentMode = AdjustmentMode.CheckLv;
                                    }
                                }

                                // 応答の有無にかかわらず
                                // カスタマイズから呼び出された場合
                                if (dt.onlyFilter)
                                {
                                    // In the filter-only mode the mode chosen above is kept.
                                    // Otherwise execution continues into the checks below, which
                                    // may assign CurrentMode again.
                                    break;
                                }

                            }

                            //2012/02/20 Lv変更無効対策
#region Lv変更無効対策
                            int nonNotchNum = 0;
                            // The free notch count is recounted, and nextNotchNo is refreshed to
                            // the first free slot, because the last pass may have set or cleared a
                            // notch.
                            nonNotchNum = GetFreeNotchFilterCount(out this.nextNotchNo);
                            int maxNonNotchNum = 2;
                            if (dt.onlyFilter)
                            {
                                // In the filter-only mode, one notch set during this run, so that
                                // fewer slots are free than at the start, is enough to finish.
                                maxNonNotchNum = this.initNotchCount;
                                if (nonNotchNum < maxNonNotchNum)
                                {
                                    writeLog("フィルタ調整でノッチフィルタを1つ設定したため終了", true);
                                    this.adjustmentCompFlag = true;
                                    this.CurrentMode = AdjustmentMode.AdjustmentLv;
                                    break;
                                }
                            }
                            else
                            {
                                // With two or fewer free slots left, no further notch is set. The
                                // level is stepped down and the run is marked complete. The log
                                // text computes 4 - 2 = 2 notches used.
                                if (nonNotchNum <= 2)
                                {
                                    writeLog("ノッチフィルタを" + (4 - maxNonNotchNum).ToString() + "つ使っても共振が取れない", true);
                                    this.responsUpCount--;
                                    this.lvDownFlag = true;
                                    this.adjustmentCompFlag = true;
                                    this.CurrentMode = AdjustmentMode.AdjustmentLv;
                                    break;
                                }
                            }
#endregion

                            // 調整が完了しているならば、終了する
                            if (this.adjustmentCompFlag == true)
                            {
                                // The completion flag may have been set by an earlier pass, so
                                // Done is reached after the final measurement.
                                this.CurrentMode = AdjustmentMode.Done;
                            }
                            else if (this.peakAmpList.Count > 3 &&
                                    this.inertiaRatio >= AutoFrequencyResponseMeasurementWindow.JUDGE_INERTIA_RATIO &&
                                    this.trqCmdFilterFlag == false)
                            {
                                // 4個以上のピークが表示されていた時は、トルク指令フィルタを入れるか確認
                                this.CurrentMode = AdjustmentMode.SetTrqCmdFilter;
                            }
                            else
                            {
                                // トルク指令フィルタが入っているのに、ノッチフィルタを入れる箇所が無い
                                if (this.trqCmdFilterFlag == true &&
                                    this.peakAmpList.Count > 4)
                                {
                                    // If a torque command filter is already active and more than
                                    // four peaks remain, the run ends because nothing more can be
                                    // suppressed.
                                    errStr = LanguageXmlSettings.getValue("WizardAFRCantSuppress");
                                    this.errMsgFlag = true;
                                    writeLog("トルク指令フィルタを入れても振幅を抑制できなかった。", true);
                                    return false;
                                }
                                // These point lists snapshot the amplitude and phase before the
                                // notch is applied. CheckFilter reads the before value from
                                // ampPointList.
                                this.ampPointList = this.MultiDeltaDataToPointList(this.ampGraphData);
                                this.phPointList = this.MultiDeltaDataToPointList(this.phGraphData);

                                // ノッチフィルタを入れる周波数を求める（なるべくデフォルト周波数に近い値がいい）
                                GetUseNotchFilterFreq(peakAmpList, notchInvalidFreqList, identifyFreqMin, identifyFreqMax, out this.nextNotchFreq);

                                // カーソルを合わせる
                                SetCursorHighestResponseFrequencyArea(this.nextNotchFreq);

                                // AdjustmentFilter follows only in the filter-only mode. Otherwise
                                // the notch frequency is chosen and the cursor placed, but the run
                                // goes to Done without sending the notch.
                                this.CurrentMode = AdjustmentMode.AdjustmentFilter;
                                // ノッチフィルタのみの設定でなければ、ここで終了する
                                if (!dt.onlyFilter)
                                {
                                    this.CurrentMode = AdjustmentMode.Done;
                                }
                            }
                        }
                    }
                    else
                    {
                        errStr = LanguageXmlSettings.getValue("WizardDataError");
                        this.errMsgFlag = true;
                        writeLog("\r\n@ありえない状態 isRun == true && oldRun == false", true);
                        return false;
                    }
                    break;

                // The notch is sent to slot nextNotchNo at the cursor position, which requires a
                // valid cursor A and an executable send command.
                case AdjustmentMode.AdjustmentFilter:
                    writeLog("\r\n@ノッチフィルタ設定処理", true);
                    //ノッチフィルタを入れる
                    if (cursor.GetValidCursorA() == true &&
                        this.notchFilterVm_.NotchFilters[this.nextNotchNo].SendNotchFilterCommand.CanExecute(null) == true)
                    {
                        // After sending, CheckFilter measures again to judge whether the notch
                        // helped.
                        this.notchFilterVm_.NotchFilters[this.nextNotchNo].SendNotchFilterCommand.Execute(null);
                        this.CurrentMode = AdjustmentMode.CheckFilter;
                    }
                    else
                    {
                        errStr = LanguageXmlSettings.getValue("WizardAFRFailedNotchSet");
                        this.errMsgFlag = true;
                        writeLog(errStr, true);
                        return false;
                    }
                    break;

                // CheckFilter follows the same isRun/oldRun pattern as CheckLv, but afterwards
                // compares the amplitudes at the notch frequency.
                case AdjustmentMode.CheckFilter:
                    if ((this.isRun == false) && (this.oldRun == false))
                    {
                        writeLog("\r\n@ノッチフィルタチェック処理", true);

                        // 波形測定（ＦＦＴ）
                        writeLog("周波数応答測定", true);

                        FftResponceStart();
                        this.oldRun = true;
                    }
                    else if ((this.isRun == true) && (this.oldRun == true))
                    {
                        // 応答が終わるまで放置
                        this.CurrentMode = AdjustmentMode.CheckFilter;
                    }
                    else if ((this.isRun == false) && (this.oldRun == true))
                    {
                        //応答が終わったのでデータを回収
                        this.oldRun = false;
                        errStr = GetFftErrMsg();
                        if (!string.IsNullOrEmpty(errStr))
                        {
                            this.errMsgFlag = true;
                            writeLog(errStr, true);
                            return false;
                        }
                        SetPeakAmpList(AT_TUNE_DETECTION_SETTING.peakLevel);

                        // CSV出力
                        WriteFreqResFile(responseCsvFileName);
                        writeLog(string.Format("出力ファイル名:{0}", System.IO.Path.GetFileName(responseCsvFileName)), true);

                        // ノッチフィルタを入れる前より振幅が大きいときは、反応がないと判断する。

                        double beforeAmp = 0;
                        // List.Find returns a default Point when no X equals nextNotchFreq
                        // exactly, so the amplitude read then is 0.
                        beforeAmp = ampPointList.Find(f => f.X == nextNotchFreq).Y;
                        double afterAmp = 0;
                        // The after value comes from the fresh measurement, converted the same way
                        // as the snapshot, so the two can be compared at the same X.
                        afterAmp = MultiDeltaDataToPointList(ampGraphData).Find(f => f.X == nextNotchFreq).Y;
                        //ノッチ前より3dB振幅が改善されているか
                        if (afterAmp > 0 || beforeAmp < afterAmp + 3)
                        {
                            // The notch is rejected when the amplitude after it is above 0 dB or
                            // dropped by less than 3 dB. Example: before 5 and after -1 keeps it,
                            // while before 1 and after -1 rejects it, because 1 is less than 2.
                            notchInvalidFreqList.Add(nextNotchFreq);
                            writeLog(string.Format("ノッチ無効周波数:{0}Hz", nextNotchFreq), true);
                            // The rejected frequency goes on the exclusion list so
                            // GetUseNotchFilterFreq skips it, and the slot is cleared for reuse.
                            NotchFilterClear(nextNotchNo);
                            this.CurrentMode = AdjustmentMode.CheckLv;
                        }
                        else
                        {
                            // 調整を再度行う
                            this.CurrentMode = AdjustmentMode.CheckLv;
                        }
                    }
                    else
                    {
                        errStr = LanguageXmlSettings.getValue("WizardDataError");
                        this.errMsgFlag = true;
                        writeLog("\r\n@ありえない状態 isRun == true && oldRun == false", true);
                        return false;
                    }
                    break;

                // The torque command filter frequency is set to ten times the response frequency,
                // for example 120 Hz gives 1200 Hz. It is updated only while the gain window
                // supplies its level list.
                case AdjustmentMode.SetTrqCmdFilter:
                    writeLog("\r\n@トルク指令フィルタ設定処理", true);
                    //ゲインリアルタイム自動調整画面が開いている時は、トルク指令フィルタの周波数を応答周波数から求める
                    if (wm.HasManagedWindow(WindowManager.Types.AutoRealTimeServoAdjustment, 0) == true)
                    {
                        WindowStatus ws = wm.GetManagedWindow(WindowManager.Types.AutoRealTimeServoAdjustment, 0);
                        List<RealTimeGainItem> lvList;
                        if (((AutoRealTimeGainAdjustmentWindow)ws.ManagedWindow).GetATLvList(out lvList))
                        {
                            this.lowPassFilterFreq = (int)(responsFreq * 10);
                        }
                    }

                    //トルク指令フィルタを入れる
                    if (SetTrqCmdFilter((int)this.lowPassFilterFreq, TrqCmdOrder.First) == false)
                    {
                        // A failed write returns false with errStr still empty and errMsgFlag
                        // unchanged.
                        return false;
                    }

                    writeLog(string.Format("トルク指令フィルタ:{0}次{1}Hz", (int)TrqCmdOrder.First + 1, this.lowPassFilterFreq), true);

                    // TrqFilter1stFlag triggers a one-time clearing of all notches when the torque
                    // filter is first applied. Setting trqCmdFilterFlag stops CheckLv from
                    // requesting it again.
                    if (TrqFilter1stFlag == true)
                    {
                        NotchFilterAllClear();
                        TrqFilter1stFlag = false;
                        this.trqCmdFilterFlag = true;
                    }

                    // 調整する
                    this.CurrentMode = AdjustmentMode.CheckLv;
                    break;

                // Stop writes the session log named after the mode, re-enables the auto-tune
                // control and returns to None.
                case AdjustmentMode.Stop:
                    writeLog("\r\n@調整中止", true);

                    // Logファイル名＋パス（実行ファイルから相対）
                    logCsvFileName = GetLogFilePath(false, "FreqRes", adjustmentMode.ToString());
                    writeLog(string.Format("Logファイル出力:{0}", System.IO.Path.GetFileName(logCsvFileName)), true);

                    WriteCsvFile2(logCsvFileName, true);

                    this.autoTuneSet.IsEnabled = true;
                    this.CurrentMode = AdjustmentMode.None;
                    break;

                // Done stores the final level. In the filter-only mode the starting level is
                // restored; otherwise the initial auto-tuning level is written and the gain
                // window's feedback filter is updated.
                case AdjustmentMode.Done:
                    writeLog("\r\n@調整完了", true);
                    try
                    {
                        if (dt.onlyFilter)
                        {
                            if (this.WriteStartLvData(ds.GainNo) == false)
                            {
                                // The failed restore is turned into an exception so it shares the
                                // catch path and its message with the other storage failures.
                                throw new UsbException(usb);
                            }
                        }
                        else 
                        {
                            this.WriteInitLvData(ds.GainNo);

                            // ゲイン調整画面を開いているならば、LVをAT時最小ゲインに下げて保存する
                            if (wm.HasManagedWindow(WindowManager.Types.AutoRealTimeServoAdjustment, 0) == true)
                            {
                                WindowStatus ws = wm.GetManagedWindow(WindowManager.Types.AutoRealTimeServoAdjustment, 0);
                                List<RealTimeGainItem> lvList_;
                                if (((AutoRealTimeGainAdjustmentWindow)ws.ManagedWindow).GetATLvList(out lvList_))
                                {
                                    int lvval = lvList_[0].DeviceValue;
                                    // The level read back after the initial level is written is
                                    // logged before the feedback filter update in the gain window.
                                    writeLog(string.Format("オートチューニング初期Lvまで下げて設定(RAM)\r\n最終Lv{0}", lvval), true);

                                    ((AutoRealTimeGainAdjustmentWindow)ws.ManagedWindow).FbFilterUpdate();
                                }
                            }
                        }
                    }
                    catch
                    {
                        //共振周波数の自動測定を完了しました。ところが、測定結果（調整したパラメータ）のうち一部をＲＡＭからＲＯＭへ保存できませんでした。
                        errStr = LanguageXmlSettings.getValue("WizardAFRFailedDataSeting");
                        // Any exception from the storage steps ends the run with the data-setting
                        // failure message.
                        this.errMsgFlag = true;
                        writeLog("\r\n@最終パラメータの設定に失敗しました", true);
                        return false;
                    }

                    // Logファイル名＋パス（実行ファイルから相対）
                    logCsvFileName = GetLogFilePath(false, "FreqRes", adjustmentMode.ToString());
                    writeLog(string.Format("Logファイル出力:{0}", System.IO.Path.GetFileName(logCsvFileName)), true);

                    WriteCsvFile2(logCsvFileName, true);

                    this.autoTuneSet.IsEnabled = true;
                    this.CurrentMode = AdjustmentMode.None;
                    if (dt != null) 
                    {
                        dt.StatusTextBlock = LanguageXmlSettings.getValue("WizardStatus03");//調整完了
                        // Completing the frequency-response step advances the main sequence to its
                        // next stage.
                        if (dt.NiEATstep == ObdeLorData.step.FreqRes) 
                        {
                            dt.NiEATstep = ObdeLorData.step.FreqMainpas; 
                        }
                        // ノッチフィルタのみの設定ならば終了する
                        if (dt.onlyFilter)
                        {
                            dt.NiEATstep = ObdeLorData.step.FreqMainpas;
                            dt.onlyFilter = false;
                            // The filter-only run resets its flag and closes this window once the
                            // main sequence has been set to continue.
                            this.Close();
                        }
                        //外乱抑制ＯＮＯＦＦ-計測結果調整後の共振抑制OK
 
                        if (dt.NiEATstep == ObdeLorData.step.AllEstimate)
                        {
                            // A completed run within the estimation step moves the main sequence
                            // to its response check.
                            dt.NiEATstep = ObdeLorData.step.DisturbInhibitCheckResponse;
                        }

                    }

                    break;

                // Failure writes the log and resets the mode like Stop, and may also request an
                // abort of the main sequence.
                case AdjustmentMode.Failure:
                    writeLog("\r\n@調整失敗", true);

                    // Logファイル名＋パス（実行ファイルから相対）
                    logCsvFileName = GetLogFilePath(false, "FreqRes", adjustmentMode.ToString());
                    writeLog(string.Format("Logファイル出力:{0}", System.IO.Path.GetFileName(logCsvFileName)), true);

                    WriteCsvFile2(logCsvFileName, true);

                    this.autoTuneSet.IsEnabled = true;
                    this.CurrentMode = AdjustmentMode.None;
                    if (dt != null)
                    {
                        // Outside the main ObdeLor run, a failure here requests an abort of the
                        // whole sequence.
                        if (dt.NiEATstep != ObdeLorData.step.ObdeLorRunningMain)
                        {
                            //オートチューニングが失敗
                            dt.NiEATstep = ObdeLorData.step.ObdeLorAbortReq;
                        }
                    }
                    break;
            }
            // A true return tells the caller to call again for the mode now stored in CurrentMode.
            return true;
        }
#endregion

#region 無効コード
        /// <summary>
        /// デバック用メソッド
        /// </summary>
        /// <returns></returns>
        debugFlag DebugProc()
        {
            // デバックフラグ
            int debugFlagUsbNo = 998;
            // A debug flag word is read from the VP device. Values 0 and 1 are returned as they
            // are, 2 is returned once and then written back as 1, and any other value or a USB
            // error gives none.
            int res = 0;
            try
            {
                res = usb.ReadWordData(Usb.Usb.DeviceTypes.ＶＰ, debugFlagUsbNo);
                switch (res)
                {
                    case 0:
                    case 1:
                        return (debugFlag)res;
                    case 2:
                        //共振検出のみの処理が選択されている
                        usb.WriteWordData(Usb.Usb.DeviceTypes.ＶＰ, debugFlagUsbNo, 1);
                        // Writing 1 back means the next read yields 1, so the value 2 takes effect
                        // only once.
                        return (debugFlag)res;
                    default:
                        return debugFlag.none;
                }
            }
            catch (UsbException)
            {
                return debugFlag.none;
            }
        }
#endregion

#region 補助処理
        /// <summary>
        /// 周波数応答測定のエラーメッセージを取得する
        /// </summary>
        /// <returns>エラーメッセージ（エラーが無い場合はnull）</returns>
        string GetFftErrMsg()
        {
            // fftStatus values 3, 4 and 5 map to fixed messages, and 0 to 2 mean no error (null).
            // Any other value asks GetAlmWngStatus for an alarm or warning message and returns
            // null if it reports none.
            string errMsg = null;
            switch (fftStatus)
            {
                case 3:
                    errMsg = RESPONSE_ERR1;
                    break;
                case 4:
                    errMsg = OBDELOR_DATA_BUFFER_OVER;
                    break;
                case 5:
                    errMsg = OBDELOR_DATA_TIMEOUT;
                    break;
                case 0:
                case 1:
                case 2:
                    break;
                default:
                    string almWngMsg;
                    if (GetAlmWngStatus(out almWngMsg))
                    {
                        errMsg = almWngMsg;
                    }
                    break;
            }
            return errMsg;
        }

        /// <summary>
        /// トルク指令フィルタを設定する
        /// </summary>
        /// <param name="filterFreq">フィルタ周波数</param>
        /// <param name="trqCmdOrder">フィルタ次数</param>
        /// <returns>成功した場合はtrue</returns>
        bool SetTrqCmdFilter(int filterFreq, TrqCmdOrder trqCmdOrder)
        {
            // トルク指令フィルタ
            int trqCmdFilterUsbNo = 660;
            // Frequencies outside 0 to 9999 are rejected before anything is written.
            int minFreq = 0;
            int maxFreq = 9999;
            if (minFreq > filterFreq || filterFreq > maxFreq)
            {
                return false;
            }

            // Frequency and order are packed into one value: frequency times ten plus the order
            // value. For example, 1200 Hz with order value k becomes 12000 + k.
            int filterData = filterFreq * 10 + (int)trqCmdOrder;
            try
            {
                // Any USB failure during the write is reported as false instead of an exception.
                usb.WriteLongData(Usb.Usb.DeviceTypes.DeviceR, trqCmdFilterUsbNo, filterData);
            }
            catch (UsbException)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// オートチューニング初期Lvを書き込む
        /// </summary>
        /// <param name="gainIndex">ゲイン番号</param>
        /// <returns>成功した場合はtrue</returns>
        bool WriteInitLvData(int gainIndex)
        {
            // The device address string from the restore settings is split into a device type and
            // a number. The level written comes from the per-gain table at gainIndex.
            string devAddress = AT_TUNE_LV_RESTORE_SETTING.devAddress;
            Usb.Usb.DeviceTypes deviceType = Usb.Usb.DeviceTypes.ＶＰ;
            int usbNo = 0;
            int lvData = AT_TUNE_LV_RESTORE_SETTING.gainInitLvData[gainIndex];

            // An address that cannot be split ends the method with false before any USB access.
            if (Usb.Usb.SplitDeviceCode(devAddress, out deviceType, out usbNo) == false)
            {
                return false;
            }

            try
            {
                usb.WriteLongData(deviceType, usbNo, lvData);
            }
            catch (UsbException)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 開始時のLvに戻す
        /// </summary>
        /// <param name="gainIndex">ゲイン番号</param>
        /// <returns>成功した場合はtrue</returns>
        bool WriteStartLvData(int gainIndex)
        {
            try
            {
                // The gain window must be registered. If it is missing or the reset throws, the
                // catch turns that into false.
                bool result = ((AutoRealTimeGainAdjustmentWindow)WindowManager.Instance.GetManagedWindow(WindowManager.Types.AutoRealTimeServoAdjustment, 0).ManagedWindow).ResetGainParaProc();
                writeLog(string.Format("開始のレベルを設定する。{0}", result), true);
                if (result == false)
                {
                    return false;
                }
            }
            catch
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// ノッチフィルタを設定する
        /// </summary>
        /// <param name="notchNo">ノッチフィルタ番号</param>
        /// <returns>成功した場合はtrue</returns>
        bool SetNotchFilter(int notchNo)
        {
            // An index outside the notch filter list returns false without touching the view
            // model.
            if (notchNo < 0 || this.notchFilterVm_.NotchFilters.Count <= notchNo)
            {
                return false;
            }

            try
            {
                // The notch is sent only with cursor A valid, cursor B invalid and an executable
                // command. Any other combination returns false.
                if (cursor.GetValidCursorA() == true &&
                    cursor.GetValidCursorB() == false &&
                    this.notchFilterVm_.NotchFilters[notchNo].SendNotchFilterCommand.CanExecute(null) == true)
                {
                    this.notchFilterVm_.NotchFilters[notchNo].SendNotchFilterCommand.Execute(null);
                }
                else
                {
                    return false;
                }
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 空いているノッチフィルタの数を取得する
        /// </summary>
        /// <param name="notchNo">最初に空いているノッチフィルタの番号</param>
        /// <returns>空いているノッチフィルタの数</returns>
        int GetFreeNotchFilterCount(out int notchNo)
        {
            // A notch slot counts as free when its central frequency text parses to 0. notchNo is
            // the first free index and stays 0 when none is free, so callers must check the count.
            // Example: frequencies 500, 0, 0, 800 give a count of 2 and notchNo 1.
            int freeCount = 0;
            notchNo = 0;
            for (int index = 0; index < this.notchFilterVm_.NotchFilters.Count; index++)
            {
                if (int.Parse(this.notchFilterVm_.NotchFilters[index].CentralFrequency.Value) == 0)
                {
                    if (freeCount == 0)
                    {
                        notchNo = index;
                    }
                    freeCount++;
                }
            }
            return freeCount;
        }

        /// <summary>
        /// 同じ周波数のノッチフィルタが設定されているか調べる
        /// </summary>
        /// <param name="freq">周波数</param>
        /// <param name="logRange">同じとみなす範囲</param>
        /// <returns>設定されている場合はtrue</returns>
        bool SameNotchFilterFreq(int freq, double logRange = 0.005)
        {
            // GetLogRangeFreq turns freq and logRange into a window of frequencies. Any notch
            // whose central frequency falls inside it counts as the same.
            double minFreq;
            double maxFreq;
            GetLogRangeFreq(freq, out minFreq, out maxFreq, logRange);
            for (int index = 0; index < this.notchFilterVm_.NotchFilters.Count; index++)
            {
                double centralFreq = double.Parse(this.notchFilterVm_.NotchFilters[index].CentralFrequency.Value);
                if (minFreq <= centralFreq && centralFreq <= maxFreq)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// ノッチフィルタをクリアする
        /// </summary>
        /// <param name="notchNo">ノッチフィルタ番号</param>
        /// <returns>成功した場合はtrue</returns>
        bool NotchFilterClear(int notchNo)
        {
            // Clearing requires a valid index and an executable clear command. Exceptions from the
            // command are turned into false.
            if (notchNo < 0 || this.notchFilterVm_.NotchFilters.Count <= notchNo)
            {
                return false;
            }

            try
            {
                if (this.notchFilterVm_.NotchFilters[notchNo].ClearNotchFilterCommand.CanExecute(null) == true)
                {
                    this.notchFilterVm_.NotchFilters[notchNo].ClearNotchFilterCommand.Execute(null);
                }
                else
                {
                    return false;
                }
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 全てのノッチフィルタをクリアする
        /// </summary>
        /// <returns>成功した場合はtrue</returns>
        bool NotchFilterAllClear()
        {
            // The loop stops at the first slot that cannot be cleared, and the selected gain's
            // notch filter is then not cleared.
            for (int index = 0; index < this.notchFilterVm_.NotchFilters.Count; index++)
            {
                if (NotchFilterClear(index) == false)
                {
                    return false;
                }
            }
            // Besides the individual slots, the notch filter of the selected gain is cleared as
            // well.
            this.notchFilterVm_.SelectedGain.NotchFilter.ClearNotchFilterCommand.Execute(null);
            return true;
        }

        /// <summary>
        /// ノッチフィルタの設定を保存する
        /// </summary>
        /// <returns>成功した場合はtrue</returns>
        bool NotchFilterRegister()
        {
            // Each notch filter address is copied in order, and then the address of the selected
            // gain's notch filter. The first failure returns false and skips the rest.
            string devAddress = null;
            for (int index = 0; index < this.notchFilter_.NotchFilterList.Count; index++)
            {
                devAddress = this.notchFilter_.NotchFilterList[index].DeviceAddress;
                if (WriteRAMtoROM(devAddress) == false)
                {
                    return false;
                }
            }

            devAddress = this.notchFilter_.GainList[ds.GainNo].NotchFilter.DeviceAddress;
            if (WriteRAMtoROM(devAddress) == false)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// パラメータをRAMからROMへ書き込む
        /// </summary>
        /// <param name="devAddress">デバイスアドレス</param>
        /// <returns>成功した場合はtrue</returns>
        bool WriteRAMtoROM(string devAddress)
        {
            // The parameter at the given number is read and written to that number minus
            // VPH_EEPROM_TO_RAM_OFFSET. Numbers below the offset return false.
            Usb.Usb.DeviceTypes deviceType = Usb.Usb.DeviceTypes.DeviceR;
            int usbNo = 0;
            int paramData = 0;

            if (Usb.Usb.SplitDeviceCode(devAddress, out deviceType, out usbNo) == false)
            {
                return false;
            }

            if (usbNo >= VPH_EEPROM_TO_RAM_OFFSET)
            {
                try
                {
                    paramData = usb.ReadLongData(deviceType, usbNo);
                    usb.WriteLongData(deviceType, usbNo - VPH_EEPROM_TO_RAM_OFFSET, paramData);
                }
                catch (UsbException)
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// ノッチフィルタを入れる周波数を求める
        /// </summary>
        /// <param name="ampList">ピーク振幅のリスト</param>
        /// <param name="invalidFreqList">ノッチ無効周波数のリスト</param>
        /// <param name="validMinFreq">有効な最小周波数</param>
        /// <param name="validMaxFreq">有効な最大周波数</param>
        /// <param name="notchFreq">ノッチフィルタを入れる周波数</param>
        /// <param name="invalidRange">無効周波数とみなす範囲</param>
        /// <returns>見つかった場合はtrue</returns>
        bool GetUseNotchFilterFreq(List<Point> ampList, List<double> invalidFreqList, double validMinFreq, double validMaxFreq, out double notchFreq, double invalidRange = 0.005)
        {
            // 振幅の大きい順に並べる
            List<Point> sortedAmpList = ampList.OrderByDescending(a => a.Y).ToList();
            // Peaks are tried from the largest amplitude down. The first peak inside the valid
            // range and not within invalidRange of an excluded frequency wins. Example: with peaks
            // at 4000, 1200 and 500 Hz and 1200 excluded, 500 is chosen.
            double min = 0;
            double max = 0;
            notchFreq = 0;

            for (int index = 0; index < sortedAmpList.Count; index++)
            {
                if (sortedAmpList[index].X < validMinFreq || validMaxFreq < sortedAmpList[index].X)
                {
                    continue;
                }

                GetLogRangeFreq(sortedAmpList[index].X, out min, out max, invalidRange);
                if (invalidFreqList.Count(f => min <= f && f <= max) == 0)
                {
                    notchFreq = sortedAmpList[index].X;
                    return true;
                }
            }
            // When no peak qualifies, false is returned and notchFreq stays 0. CheckLv treats that
            // 0 as no usable notch frequency.
            return false;
        }

        /// <summary>
        /// モーターを停止する
        /// </summary>
        void StopMortor()
        {
            try
            {
                // The stop command, 0 written to VP 900+1, is sent only for the VPH series with a
                // USB object present. USB errors are ignored.
                if (series == "VPH" && usb != null)
                {
                    usb.WriteWordData(Usb.Usb.DeviceTypes.ＶＰ, 901, 0);
                }
            }
            catch (UsbException)
            {
            }
        }

        /// <summary>
        /// 機器を再起動する
        /// </summary>
        /// <returns>再起動を中止した場合はfalse</returns>
        bool RestartDevice()
        {
            // A closed connection, or a VP 900 value other than 1, means no restart is needed, and
            // true is returned.
            if (usb.IsOpen == false)
            {
                return true;
            }

            try
            {
                if (usb.ReadWordData(Usb.Usb.DeviceTypes.ＶＰ, 900) != 1)
                {
                    return true;
                }

                // false is returned only when CheckDeviceRestart declines the restart.
                if (CheckDeviceRestart(Usb.Usb.ParameterStatus.None) == false)
                {
                    return false;
                }

                ZalroRo.Service.ServiceFactory.Instance.DeviceConnectService.Restart(connection_);
            }
            catch (UsbException ex)
            {
                // USB and restart failures are logged and shown to the user, but the method still
                // returns true.
                Logger.ErrorException(LOG_EVENT_ID, ex);
                ShowUsbErrorMessage(usb, true);
            }
            catch (ZalroRo.Service.RestartException ex)
            {
                Logger.ErrorException(LOG_EVENT_ID, ex);
                ShowUsbErrorMessage(usb, true);
            }
            return true;
        }
#endregion
    }
}
