/*
 * Runs the automatic tuning test loop for a device reached over USB. Per-cycle methods compare a
 * measured positioning time with targetDiff, change the tuning level by sending repeated writes to
 * a device register, check inertia identification, alarm codes and timeout codes, and decide when
 * to stop. The methods share state through fields such as passCount, passCheckCount, adjustCount,
 * Lvjudge, pastCount, chatcount and the inertia accumulators; DataReset clears only some of these.
 * Stop paths repeat a similar sequence: stop drawing and measuring, stop the device, busy-wait on
 * IsRunningFromDevice until it halts or USB closes, re-enable the controls, save the log and close
 * the check window. The ObdeLorData singleton holds the display text and the wizard step, and the
 * stop paths change that step only when the wizard is outside PhotoStep and HideAndClose is above
 * 1.
 */
using System;
using System.Threading;
using System.Windows;
using System.Windows.Threading;
using ZalroRo.Application.Data;
using ZalroRo.Application.Usb;
using ZalroRo.Application.Xml;
using ZalroRo.Common.Data;
using ZalroRo.Common.Mvvm;
using ZalroRo.DeviceValue;
using ZalroRo.Resource;

namespace ZalroRo.DataEditingSoftware.ViewModels.OscTest
{
    /// <summary>
    /// OscTestﾋﾞｭｰﾓﾃﾞﾙｸﾗｽ
    /// </summary>
    public partial class OscTestViewModel : ViewModelBase
    {
        /// <summary>
        /// AutotuningLevel加算処理
        /// </summary>
        /// <param name="currentDiff">位置決め時間</param>
        /// <returns>現在のゲイン値</returns>
        public int AutoTunigLevelUP(double currentDiff, int chatcount)
        {
            // Shared wizard data; the gain and status text blocks on it are updated as the cycle
            // proceeds.
            var niEATdata = ObdeLorData.Instance;
            // Reads the gain before any write, so the log records the starting value and the pass
            // branch can return it unchanged.
            int SpeedGain = usb.ReadLongData(Usb.DeviceTypes.RAM, SpeedGainDevicenum, Usb.AccessModeCheck.None);

            OscTestlog = DateTime.Now.ToString() + "\t" + "変更前ゲイン値 " + SpeedGain.ToString();

            // A time at or below targetDiff counts as a pass. On the first pass in a row the
            // method still falls through and raises the level once more; from the second pass in a
            // row it returns the gain with no writes. A failing time resets passCount to 0, so
            // CheckPassCount needs five passes in a row.
            if (currentDiff <= targetDiff)
            {
                OscTestlog = DateTime.Now.ToString() + "\t" + currentDiff.ToString("f3") + "sec";
                if (null != niEATdata)
                {
                    niEATdata.ATlvlTextBlock = SpeedGain.ToString();
                }

                passCount++;
                if (1 != passCount)
                {
                    return SpeedGain;
                }
            }
            else
            {
                passCount = 0;
            }

            // Counts every cycle that reaches the level writes and is checked against
            // adjustCountLimit below. DataReset does not clear it.
            adjustCount++;

            // judge is the ratio of measured time to target time. Lvjudge keeps the smallest ratio
            // seen so far. Example: with target 0.100 s, a time of 0.150 s gives 1.5; a later
            // 0.120 s lowers Lvjudge to 1.2; a later 0.180 s leaves it at 1.2.
            double judge = currentDiff / targetDiff;
            if (Lvjudge > judge)
            {
                Lvjudge = judge;
            }

            // The floor of 1 keeps a passing time, whose ratio is below 1, from giving a negative
            // write count in the formula below.
            if (Lvjudge < 1)
            {
                Lvjudge = 1;
            }

            int angvar;
            //数値によってレベル上げ量を変える
            if (500 < SpeedGain)
            {
                // For gains above 500, the write count grows with how far Lvjudge is above 1:
                // ((int)(Lvjudge*100) - 100) * 3 + 2. Example: Lvjudge 1.5 gives (150 - 100) * 3 +
                // 2 = 152.
                angvar = ((int)(Lvjudge * 100) - 100) * 3 + 2;
                // pastCount holds the smallest count used so far, so the count can never rise
                // between cycles. A lower new count replaces pastCount; a higher one is replaced
                // by pastCount.
                if (pastCount > angvar)
                {
                    pastCount = angvar;
                }
                else
                {
                    angvar = pastCount;
                }

                // The adjustments below are applied in order. A gain above 2000 adds 5 writes, the
                // total is then capped at 30, and a nonzero chatcount argument replaces the result
                // with exactly 5. Example: 152 becomes 157 and is then capped to 30.
                if (SpeedGain > 2000)
                {
                    angvar += 5;
                }

                if (angvar > 30)
                {
                    angvar = 30;
                }

                if (chatcount != 0)
                {
                    angvar = 5;
                }

                // Each write sends 120 to the tuning-level SFR. The size of the change is set by
                // how many writes are sent, not by the value written.
                for (int i = 0; i < angvar; i++)
                {
                    WriteDeviceValue(Usb.DeviceTypes.SFR, TuningLvDevicenum, DeviceValueTypes.WORD, 120);
                }
            }
            else if (Lvjudge >= 1.05 || 200 < SpeedGain)
            {
                // Gains of 500 or less where Lvjudge is at least 1.05, or the gain is above 200,
                // get one write of 120. One more write is added for each of the 300 and 400
                // thresholds passed. Example: gain 350 gives two writes.
                WriteDeviceValue(Usb.DeviceTypes.SFR, TuningLvDevicenum, DeviceValueTypes.WORD, 120);
                if (300 < SpeedGain)
                {
                    WriteDeviceValue(Usb.DeviceTypes.SFR, TuningLvDevicenum, DeviceValueTypes.WORD, 120);
                }

                if (400 < SpeedGain)
                {
                    WriteDeviceValue(Usb.DeviceTypes.SFR, TuningLvDevicenum, DeviceValueTypes.WORD, 120);
                }
            }
            else if (Lvjudge >= 1.02)
            {
                // Lvjudge from 1.02 up to below 1.05, with the gain at most 200, gets a single
                // write of 120.
                WriteDeviceValue(Usb.DeviceTypes.SFR, TuningLvDevicenum, DeviceValueTypes.WORD, 120);
            }
            else
            {
                // The remaining case (Lvjudge below 1.02 and gain at most 200) writes 101 instead.
                // The writes add up: one base write, plus one for each threshold passed, with the
                // 150 threshold counting twice. Example: gain 160 gives 2+1+1+1 = 5 writes; gain
                // 40 gives 1.
                if (150 < SpeedGain)
                {
                    WriteDeviceValue(Usb.DeviceTypes.SFR, TuningLvDevicenum, DeviceValueTypes.WORD, 101);
                    WriteDeviceValue(Usb.DeviceTypes.SFR, TuningLvDevicenum, DeviceValueTypes.WORD, 101);
                }

                if (100 < SpeedGain)
                {
                    WriteDeviceValue(Usb.DeviceTypes.SFR, TuningLvDevicenum, DeviceValueTypes.WORD, 101);
                }

                if (50 < SpeedGain)
                {
                    WriteDeviceValue(Usb.DeviceTypes.SFR, TuningLvDevicenum, DeviceValueTypes.WORD, 101);
                }

                WriteDeviceValue(Usb.DeviceTypes.SFR, TuningLvDevicenum, DeviceValueTypes.WORD, 101);
            }

            if (FBupdateflag)
            {
                // While FBupdateflag is set, FBfilterSetting is sent again on every adjusting
                // cycle, after the level writes.
                WriteDeviceValue(Usb.DeviceTypes.SFR, ReqFBfilterDevicenum, DeviceValueTypes.WORD, FBfilterSetting);
            }

            //ログ用の現在ゲイン値確認
            SpeedGain = usb.ReadLongData(Usb.DeviceTypes.RAM, SpeedGainDevicenum, Usb.AccessModeCheck.None);
            // This logged gain is the value read back after the writes, and it is the value the
            // limit checks below use.
            OscTestlog = DateTime.Now.ToString() + "\t" + currentDiff.ToString("f3") + "sec" + "  gain upto " + SpeedGain.ToString();

            // The feedback filter value is read back only for the log.
            var filter = usb.ReadLongData(Usb.DeviceTypes.RAM, FBfilterDevicenum, Usb.AccessModeCheck.None);
            OscTestlog = DateTime.Now.ToString() + "\t" + " FBfilter" + filter.ToString();

            if (null != niEATdata)
            {
                niEATdata.ATlvlTextBlock = SpeedGain.ToString();
            }

            //調整最大回数チェック
            if (adjustCount > niEATdata.adjustCountLimit)
            {
                // Reached when adjustCount exceeds the limit. The count check comes before the
                // gain check. The run stops through StopandDataclear with a cycle stop and a step
                // change, the check window closes, and -1 is returned as the failure marker.
                if (null != niEATdata)
                {
                    niEATdata.StatusTextBlock = LanguageXmlSettings.getValue("WizardCantAdjustSprcifiedTimes");
                }

                OscTestlog = DateTime.Now.ToString() + "\t" + "Unable to make adjustment within the specified number of times.";

                OscTestlog = DateTime.Now.ToString() + "\t" + "adjustCount:" + adjustCount.ToString();
                StopandDataclear(true, true);
                CheckWindowEnd();
                SpeedGain = -1;
                return SpeedGain;
            }

            //ゲイン上限チェック
            if (SpeedGain > niEATdata.GainLimit)
            {
                // Reached when the gain read back exceeds GainLimit. A cycle that overshoots the
                // limit ends the same way as the count check and also returns -1.
                if (null != niEATdata)
                {
                    niEATdata.StatusTextBlock = LanguageXmlSettings.getValue("WizardPosTestGainmuch");
                }

                OscTestlog = DateTime.Now.ToString() + "\t" + "Suspended because setting value exceeded the specified value.";
                StopandDataclear(true, true);
                CheckWindowEnd();
                SpeedGain = -1;
                return SpeedGain;
            }

            // Normal return: the gain as read back after this cycle's writes.
            return SpeedGain;
        }

        /// <summary>
        /// AutotuningLevel速度ゲインを90％に変更する
        /// </summary>
        public void AutotuningLevelDown()
        {
            int SpeedGain = usb.ReadLongData(Usb.DeviceTypes.RAM, SpeedGainDevicenum, Usb.AccessModeCheck.None);
            // The target is 90% of the current gain, truncated. Example: gain 1234 gives target
            // 1110. The loop then runs 13 times and logs 1104. A gain of 0 or below sends no
            // writes.
            int targetgain = (int)(SpeedGain * 0.9);

            OscTestlog = DateTime.Now.ToString() + "\t" + "TargetGain: " + targetgain.ToString();

            // The loop assumes each write of 121 lowers the gain by 10 and never reads
            // the gain back, so the final logged value is computed, not measured.
            while (targetgain < SpeedGain)
            {
                SpeedGain -= 10;
                WriteDeviceValue(Usb.DeviceTypes.SFR, TuningLvDevicenum, DeviceValueTypes.WORD, 121);

                // Waits 10 ms between steps.
                Thread.Sleep(10);
            }

            OscTestlog = DateTime.Now.ToString() + "\t" + "SpeedGain: " + SpeedGain.ToString();
        }

        /// <summary>
        /// pass回数判別
        /// </summary>
        public bool CheckPassCount()
        {
            // Five passes in a row from AutoTunigLevelUP end the tuning. ATEndstep becomes 10, the
            // cycle stops, and the method returns true only after the device reports it has
            // stopped. It returns false if USB closes while waiting.
            if (5 <= passCount)
            {
                //調整終了
                OscTestlog = DateTime.Now.ToString() + "\t" + " End of automatic adjustment";
                ATEndstep = 10;

                CycleStop();

                // Busy-waits with no sleep, polling the device until it stops.
                while (IsRunningFromDevice())
                {
                    if (!usb.IsOpen)
                    {
                        return false;
                    }
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// pass回数が０でないか判別
        /// </summary>
        public bool PassCheckCount()
        {
            // Returns true once PosTimeCheckCount has recorded at least one pass. DataReset never
            // clears passCheckCount.
            if (0 == passCheckCount)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// チェック最終回　位置決め時間内に止まれるか確認
        /// </summary>
        /// <param name="currentDiff">位置決め時間</param>
        /// <returns></returns>
        public bool PosTimeCheckCount(double currentDiff)
        {
            var niEATdata = ObdeLorData.Instance;

            //ログ用の現在ゲイン値確認
            int SpeedGain = usb.ReadLongData(Usb.DeviceTypes.RAM, SpeedGainDevicenum, Usb.AccessModeCheck.None);

            //許容範囲内の時間なら次ステップへ
            if (currentDiff * 0.95 <= targetDiff)
            {
                OscTestlog = DateTime.Now.ToString() + "\t" + currentDiff.ToString("f3") + "sec";
                if (null != niEATdata)
                {
                    niEATdata.ATlvlTextBlock = SpeedGain.ToString();
                }

                passCheckCount++;
                return true;
            }

            //位置決め時間オーバー
            OscTestlog = DateTime.Now.ToString() + "\t" + "Positioning time exceeded at final confirmation";
            // A failed final check stops the run with a cycle stop and a step change, sets the
            // status text, and closes the check window.
            StopandDataclear(true, true);

            if (null != niEATdata)
            {
                niEATdata.StatusTextBlock = LanguageXmlSettings.getValue("WizardStatus11");
            }
            CheckWindowEnd();

            return false;
        }

        /// <summary>
        /// ビビリ振動補正のパス回数が規定値以上か外部から判別する関数
        /// </summary>
        /// <returns></returns>
        public bool CheckPosTimePassCount()
        {
            // Four passes recorded by PosTimeCheckCount complete positioning. The passes do not
            // have to come in a row, because no method here resets passCheckCount, and any failure
            // there ends the run anyway.
            if (4 <= passCheckCount)
            {
                OscTestlog = DateTime.Now.ToString() + "\t" + " Positioning adjustment completed";
                var niEATdata = ObdeLorData.Instance;
                if (null != niEATdata)
                {
                    niEATdata.StatusTextBlock = LanguageXmlSettings.getValue("WizardStatus05");
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// チェック後テスト連続実行
        /// </summary>
        /// <returns></returns>
        public bool EndTestRunStart()
        {
            // Sends a deceleration stop and disables the start control. The while acts as a single
            // check: if the device is still running, the method returns false at once without
            // waiting.
            DecelerationStop();

            beginningEnable = false;
            while (IsRunningFromDevice())
            {
                return false;
            }

            OscTestlog = DateTime.Now.ToString() + "\t" + " Resonance confirmation operation started";
            // Starts the check run, then pauses 200 ms before returning true.
            TestRunforCheck();
            Thread.Sleep(200);
            return true;
        }

        /// <summary>
        /// チェック用テスト前処理
        /// </summary>
        /// <returns></returns>
        public bool CheckTestRunStart()
        {
            // Has the same precondition as EndTestRunStart: it returns false immediately while the
            // device still reports running.
            DecelerationStop();
            beginningEnable = false;
            while (IsRunningFromDevice())
            {
                return false;
            }

            OscTestlog = DateTime.Now.ToString() + "\t" + " Start test operation for operation check";
            var niEATdata = ObdeLorData.Instance;
            var PosTestdata = Data as PositioningTestOperationDataSet;

            //動作時間
            int time = PosTestdata.StopTime * 1000 + DirectionIndex * 10 + 2;
            // time = StopTime*1000 + DirectionIndex*10 + 2. Example: StopTime 1 and DirectionIndex
            // 1 give 1000 + 10 + 2 = 1012.
            usb.WriteLongData(Usb.DeviceTypes.RAM, StoppingTimeDevicenum, time);

            //START位置設定
            if (0 == niEATdata.DirectionIndex)
            {
                //初期位置取得
                int handle = usb.ReadLongData(Usb.DeviceTypes.SFR, 0x2E, Usb.AccessModeCheck.None);//dposdata
                // The difference between the stored accumulated start pulse and the current value
                // read at SFR 0x2E, kept as a long.
                long movestartpos = niEATdata.AccumEncoderPulse - handle;

                int modemove = (int)movestartpos;
                // The long is first narrowed to int, and it is zeroed if its magnitude exceeds
                // int.MaxValue. It is then scaled as pulses / EncoderPulse * 360 * movecorrection
                // * CommandUnitInv / dividendratio and truncated. Example: EncoderPulse 4000 with
                // the other factors 1 turns 2000 pulses into 180.
                if (Math.Abs(movestartpos) > 2147483647)
                {
                    modemove = 0;
                }

                //正送りの時、初期位置に戻る
                modemove = (int)((double)modemove / (double)EncoderPulse * 360 * movecorrection * PosTestdata.CommandUnitInv / dividendratio);

                OscTestlog = DateTime.Now.ToString() + "\t" + "開始位置パルス\t" + niEATdata.AccumEncoderPulse.ToString();
                OscTestlog = DateTime.Now.ToString() + "\t" + "現在位置パルス\t" + handle.ToString();
                OscTestlog = DateTime.Now.ToString() + "\t" + "開始位置への移動pulse\t" + movestartpos.ToString();
                OscTestlog = DateTime.Now.ToString() + "\t" + "動作設定\t" + modemove.ToString();

                OscTestlog = DateTime.Now.ToString() + "\t" + "開始位置移動速度指定" + PosTestdata.Speed.ToString(); 

                // ATEndstep becomes 35 when a nonzero move is written. It becomes 40 when the move
                // is zero or when DirectionIndex is not 0. StartmoveValue later reads this same
                // device back.
                usb.WriteLongData(Usb.DeviceTypes.RAM, StartPosDevicenum, modemove);
                ATEndstep = 35;
                if (modemove == 0)
                {
                    ATEndstep = 40;
                }
            }
            else
            {
                usb.WriteLongData(Usb.DeviceTypes.RAM, StartPosDevicenum, 0);
                ATEndstep = 40;
            }

            //開始位置移動速度
            usb.WriteLongData(Usb.DeviceTypes.RAM, StartPosSpeedDevicenum, PosTestdata.Speed);

            //機械テスト動作開始
            usb.WriteWordData(Usb.DeviceTypes.SFR, 0x3BC, 1);
            // Waits 10 ms after the start write before reading the device flag back.
            Thread.Sleep(10);

            // The start counts as confirmed only when SFR 0x384 reads 1. Then 0 and then 5 are
            // written to 0x385 in that order. Any other value shows the failure status and returns
            // false.
            int readautorun = usb.ReadWordData(Usb.DeviceTypes.SFR, 0x384, Usb.AccessModeCheck.None);
            if (readautorun == 1)
            {
                usb.WriteWordData(Usb.DeviceTypes.SFR, 0x385, 0);
                usb.WriteWordData(Usb.DeviceTypes.SFR, 0x385, 5);
            }
            else
            {
                OscTestlog = DateTime.Now.ToString() + "\t" + " Failed to confirm the positioning operation";
                niEATdata.StatusTextBlock = LanguageXmlSettings.getValue("WizardStatus10");
                return false;
            }

            Thread.Sleep(200);
            return true;
        }

        /// <summary>
        /// Niワイザー終了処理
        /// </summary>
        public void ATEnd()
        {
            // Finishes the tuning. StopandDataclear is called with a cycle stop but no
            // TimeOverStopStep change, so this method can then move the wizard to UserAdjustStep
            // under the same PhotoStep and HideAndClose guard.
            OscTestlog = DateTime.Now.ToString() + "\t" + "completion";

            var niEATdata = ObdeLorData.Instance;
            niEATdata.StatusTextBlock = LanguageXmlSettings.getValue("WizardStatus05");

            StopandDataclear(true, false);

            //終了を通知
            if ((null != niEATdata)
                && (ObdeLorData.step.PhotoStep != niEATdata.NiEATstep)
                && (1 < niEATdata.HideAndClose))
            {
                niEATdata.NiEATstep = ObdeLorData.step.UserAdjustStep;
            }
        }

        /// <summary>
        /// 停止、データクリア
        /// </summary>
        public void StopandDataclear(bool cyclestop = false, bool stepchange = true)
        {
            // Clears the per-run counters first, then stops drawing and disables the start control
            // before the device is stopped.
            DataReset();
            drawTimer_.Stop();
            beginningEnable = false;
            //リサイクルバックするかしないか
            if (cyclestop)
            {
                // Every caller in this file passes cyclestop as true. The default of false gives a
                // deceleration stop instead.
                CycleStop();
            }
            else
            {
                DecelerationStop();
            }

            if (stepchange)
            {
                // The step moves to TimeOverStopStep only when the wizard is not in PhotoStep and
                // HideAndClose is above 1.
                var niEATdata = ObdeLorData.Instance;
                //終了を通知
                if ((null != niEATdata)
                    && (ObdeLorData.step.PhotoStep != niEATdata.NiEATstep)
                    && (1 < niEATdata.HideAndClose))
                {
                    niEATdata.NiEATstep = ObdeLorData.step.TimeOverStopStep;
                }
            }

            StopMeasuring();
            LogSave();

            //念のため方正
            while (IsRunningFromDevice())
            {
                // Ends the busy-wait when USB closes, so the controls below are still re-enabled.
                if (!usb.IsOpen)
                {
                    break;
                }
            }

            // Settings and the start control are re-enabled only after the device has stopped or
            // the link has closed.
            SettinEnable = true;
            beginningEnable = true;
        }

        /// <summary>
        /// 常時停止命令
        /// 運転中も切れる
        /// </summary>
        public void ForceStopandDataclear()
        {
            DataReset();
            drawTimer_.Stop();
            beginningEnable = false;

            // Follows the same sequence as StopandDataclear with a step change, but stops the
            // device through ForceStopExecute.
            ForceStopExecute();

            var niEATdata = ObdeLorData.Instance;
            if ((null != niEATdata)
                && (ObdeLorData.step.PhotoStep != niEATdata.NiEATstep)
                && (1 < niEATdata.HideAndClose))
            {
                niEATdata.NiEATstep = ObdeLorData.step.TimeOverStopStep;
            }

            StopMeasuring();
            LogSave();

            //念のため方正
            while (IsRunningFromDevice())
            {
                if (!usb.IsOpen)
                {
                    break;
                }
            }

            SettinEnable = true;
            beginningEnable = true;
        }

        /// <summary>
        /// 途中終了したら必ず、すべてのデータを初期化
        /// </summary>
        public void DataReset()
        {
            // Clears the pass streak, the frequency tracking, the inertia identification state,
            // the torque averages and ATEndstep. It leaves adjustCount, passCheckCount, Lvjudge,
            // pastCount and chatcount unchanged.
            passCount = 0;
            oldfrequency = 0.0;
            nowfrequency = 0.0;
            endfrequency = 0.0;
            CheckInertiafinish = false;
            CheckInertiastep = 0;
            GetInertiaEnableCount = 0;
            InertiaIdentifydfail = 0;
            InertiaCumulative = 0;
            InertiaCount = 0;
            InertiaAverage = 0.0;
            CheckTrqCount = 0;
            Aveacctrq = 0;
            Avedectrq = 0;
            ATEndstep = 0;
        }

        /// <summary>
        /// 補正： イナーシャ取得し、PosLoopFFを950に変更する
        /// </summary>
        /// <param name="currentDiff">位置決め時間</param>
        /// <returns>イナーシャ補正結果</returns>
        public bool CheckInertia(double currentDiff)
        {
            // A step machine that advances once per call and returns true once finished. After
            // that it returns true at once, without touching the device, until DataReset clears
            // the flag.
            if (!CheckInertiafinish)//正送り後
            {
                DateTime datetime = DateTime.Now;
                OscTestlog = datetime.ToString() + "\t" + currentDiff.ToString("f3") + "sec";
                int handle = 0;
                switch (CheckInertiastep)
                {
                    case 0:
                        // When InertiaIdentify is off, identification is skipped and the method
                        // finishes on the first call.
                        if (!InertiaIdentify)
                        {
                            CheckInertiafinish = true;
                            break;
                        }

                        handle = usb.ReadWordData(Usb.DeviceTypes.SFR, 21021,
                            Usb.AccessModeCheck.None);

                        // Waits for the word at SFR 21021 to reach 4000. After 101 calls below
                        // 4000, identification is abandoned and the method finishes.
                        if (handle < 4000)
                        {
                            GetInertiaEnableCount++;
                            if (GetInertiaEnableCount > 100)
                            {
                                datetime = DateTime.Now;
                                OscTestlog = datetime + "\r\n\t" + "Dont identify inertia\r\n";
                                CheckInertiafinish = true;
                            }
                        }
                        else
                        {
                            CheckInertiastep = 1;
                        }

                        datetime = DateTime.Now;
                        OscTestlog = datetime.ToString() + "\t" + "D21021: " + handle.ToString();
                        break;
                    case 1://イナーシャ取得
                        {
                            //イナーシャ動作同定が未実行であれば、さらにリトライする
                            if (usb.ReadWordData(Usb.DeviceTypes.SFR, 21044, Usb.AccessModeCheck.None) != 1)
                            {
                                // When the word at 21044 is not 1, the call counts as a failure.
                                // The third failure ends identification; earlier failures return
                                // false so the next call retries.
                                InertiaIdentifydfail++;
                                if (InertiaIdentifydfail > 2)
                                {
                                    CheckInertiafinish = true;
                                    datetime = DateTime.Now;
                                    OscTestlog = datetime + "\r\n\t" + "Failed to identify inertia\r\n";
                                }

                                break;
                            }

                            handle = usb.ReadLongData(Usb.DeviceTypes.SFR, 21052, Usb.AccessModeCheck.None);
                            datetime = DateTime.Now;
                            OscTestlog = datetime.ToString() + "\t" + "D21052: " + handle.ToString();

                            var niEATdata = ObdeLorData.Instance;
                            if (null != niEATdata)
                            {
                                // The raw value is scaled by 10 to the power of minus InertiaRange
                                // for display. Example: raw 12345 with InertiaRange 3 shows
                                // 12.345.
                                double tmpIner = handle * Math.Pow(10, -InertiaRange);
                                niEATdata.InertiaTextBlock = tmpIner.ToString();
                            }

                            InertiaCumulative += handle;
                            InertiaCount++;

                            // Five good readings are summed before averaging. Example: readings of
                            // 100, 110, 120, 130 and 140 sum to 600 and average 120, which is then
                            // scaled by InertiaRange.
                            if (InertiaCount < 5)
                            {
                                break;
                            }

                            //平均値確認してイナーシャ補正値取得
                            InertiaAverage = (double)InertiaCumulative / InertiaCount;
                            InertiaAverage *= Math.Pow(10, -InertiaRange);
                            if (null != niEATdata)
                            {
                                niEATdata.InertiaTextBlock = InertiaAverage.ToString();
                            }

                            // Resets the failure and reading counters, then moves to step 2.
                            InertiaIdentifydfail = 0;
                            InertiaCount = 0;
                            CheckInertiastep = 2;
                            datetime = DateTime.Now;
                            OscTestlog = datetime.ToString() + "\t" + "Average: " + InertiaAverage.ToString();
                        }

                        break;
                    case 2://イナーシャ補正値があっているかの確認
                        {
                            // The average is accepted only from half to twice LoadInertia,
                            // inclusive. Example: LoadInertia 10 allows 5 through 20. An average
                            // outside that range writes no inertia and sets viscous friction to 0.
                            double maxLoadInertia = LoadInertia * 2;
                            double minLoadInertia = LoadInertia * 0.5;

                            datetime = DateTime.Now;
                            OscTestlog = datetime.ToString() + "\t" + "LoadMax: " + maxLoadInertia.ToString();
                            datetime = DateTime.Now;
                            OscTestlog = datetime.ToString() + "\t" + "LoadMin: " + minLoadInertia.ToString();
                            datetime = DateTime.Now;
                            OscTestlog = datetime.ToString() + "\t" + "Inertia update";

                            if (InertiaAverage > maxLoadInertia || InertiaAverage < minLoadInertia)
                            {
                                //書き込まない
                                usb.WriteLongData(Usb.DeviceTypes.RAM, ViscousFrictionDevicenum, 0);
                                datetime = DateTime.Now;
                                OscTestlog = datetime.ToString() + "\t" + "Inertia does not update";
                                datetime = DateTime.Now;
                                OscTestlog = datetime.ToString() + "\t" + "Viscous: " + "0";
                            }
                            else
                            {
                                // In range, the latest raw inertia at 21052 is read again, instead
                                // of using the average, and written with the viscous value read at
                                // 21054.
                                handle = usb.ReadLongData(Usb.DeviceTypes.SFR, 21052, Usb.AccessModeCheck.None);
                                int v = usb.ReadLongData(Usb.DeviceTypes.SFR, 21054, Usb.AccessModeCheck.None);

                                datetime = DateTime.Now;
                                OscTestlog = datetime.ToString() + "\t" + "Inertia: " + handle.ToString();
                                datetime = DateTime.Now;
                                OscTestlog = datetime.ToString() + "\t" + "Viscous: " + v.ToString();

                                //イナーシャ補正値書き込み
                                usb.WriteLongData(Usb.DeviceTypes.RAM, LoadInertiaDevicenum, handle);
                                //粘性摩擦補正値書き込み
                                usb.WriteLongData(Usb.DeviceTypes.RAM, ViscousFrictionDevicenum, v);
                            }

                            CheckTrqCount = -1;

                            //イナーシャ・粘性摩擦補正オン
                            handle = 10001000;
                            datetime = DateTime.Now;
                            OscTestlog = datetime.ToString() + "\t" + "FF: " + "100%" + handle.ToString();

                            // Both branches then write the fixed feed-forward word, set
                            // position-loop feed-forward to 950, and finish.
                            usb.WriteLongData(Usb.DeviceTypes.RAM, IneatiaViscousFFDevicenum, handle);
                            usb.WriteLongData(Usb.DeviceTypes.RAM, PosLoopFFDevicenum, 950);

                            CheckInertiafinish = true;
                        }

                        break;
                    default:
                        CheckInertiafinish = true;
                        break;
                }
            }

            return CheckInertiafinish;
        }

        /// <summary>
        /// 異常停止判別
        /// </summary>
        public bool Abnormalystop()
        {
            int handle = 0;

            // A failed USB read ends through UsbErrorEnd and returns false.
            try
            {
                handle = usb.ReadWordData(Usb.DeviceTypes.SFR, 0x458B, Usb.AccessModeCheck.None);//D17803アラーム状態監視
            }
            catch
            {
                UsbErrorEnd();
                return false;
            }

            // Only an alarm word of 11 counts as an abnormal stop. Any other value returns true so
            // the run continues.
            if (11 == handle)
            {
                var niEATdata = ObdeLorData.Instance;
                if ((null != niEATdata)
                    && (ObdeLorData.step.PhotoStep != niEATdata.NiEATstep)
                    && (1 < niEATdata.HideAndClose))
                {
                    niEATdata.NiEATstep = ObdeLorData.step.TimeOverStopStep;
                }

                drawTimer_.Stop();
                StopMeasuring();
                beginningEnable = false;

                if (null != niEATdata)
                {
                    string statustext = "";
                    // Alarm or warning text from the device is used first. An empty string or a
                    // failed lookup falls back to the generic status text.
                    if (GetAlmWngStatus(out statustext))
                    {
                        if (statustext == "")
                        {
                            statustext = LanguageXmlSettings.getValue("WizardStatus09");
                        }

                        niEATdata.StatusTextBlock = statustext;
                    }
                    else
                    {
                        niEATdata.StatusTextBlock = LanguageXmlSettings.getValue("WizardStatus09");
                    }
                }

                OscTestlog = DateTime.Now.ToString() + "Test operation stopped halfway";
                //危険やから止める
                DecelerationStop();

                // Busy-waits for the deceleration stop to finish, or for USB to close, before the
                // controls are re-enabled.
                while (IsRunningFromDevice())
                {
                    if (!usb.IsOpen)
                    {
                        break;
                    }
                }

                beginningEnable = true;

                SettinEnable =
                    true;

                LogSave();

                CheckWindowEnd();
                return false;
            }

            return true;
        }

        /// <summary>
        /// 位置決めタイムアウト停止判別
        /// </summary>
        public bool TimeOutstop()
        {
            int stopcode = usb.ReadWordData(Usb.DeviceTypes.SFR, 21073, Usb.AccessModeCheck.None);

            // Only stop code 2 counts as a timeout. Codes 0 and 1, and every other value, return
            // true.
            switch (stopcode)
            {
                case 0:
                    return true;
                case 1:
                    return true;
                case 2:
                    break;
                default:
                    return true;
            }

            var niEATdata = ObdeLorData.Instance;
            //終了を通知
            if ((null != niEATdata)
                && (ObdeLorData.step.PhotoStep != niEATdata.NiEATstep)
                && (1 < niEATdata.HideAndClose))
            {
                niEATdata.NiEATstep = ObdeLorData.step.TimeOverStopStep;

            }

            // Unlike Abnormalystop, this path stops the device with CycleStop.
            CycleStop();
            drawTimer_.Stop();
            StopMeasuring();
            beginningEnable = false;

            if (null != niEATdata)
            {
                niEATdata.StatusTextBlock = LanguageXmlSettings.getValue("WizardStatus08");
            }

            OscTestlog = DateTime.Now.ToString() + "Positioning timeout stop";

            while (IsRunningFromDevice())
            {
                if (!usb.IsOpen)
                {
                    break;
                }
            }

            beginningEnable = true;

            SettinEnable = true;

            LogSave();

            CheckWindowEnd();
            return false;
        }

        /// <summary>
        /// 待機位置移動量を読み取る
        /// </summary>
        public bool StartmoveValue()
        {
            int startpos = usb.ReadLongData(Usb.DeviceTypes.RAM, StartPosDevicenum, Usb.AccessModeCheck.None);
            OscTestlog = DateTime.Now.ToString() + "Start position movement amount:" + startpos.ToString();
            // Reads back the move that CheckTestRunStart wrote. Zero means no move and returns
            // false.
            if (0 == startpos)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// チャタリング回数追加
        /// </summary>
        public void ReadChatCount()
        {
            int Hungoutcount = usb.ReadWordData(Usb.DeviceTypes.SFR, 21074, Usb.AccessModeCheck.None);
            // Keeps the largest count read since ClearCount, so chatcount never decreases between
            // clears.
            if (chatcount < Hungoutcount)
            {
                chatcount = Hungoutcount;
            }
        }

        /// <summary>
        /// チャタリング回数変更
        /// </summary>
        public void ReflectChatCount()
        {
            var niEATdata = ObdeLorData.Instance;

            // Changes only the last PosDataList entry, and only upward. It expects the list to be
            // non-empty and the last chat value to be integer text.
            if ((null != niEATdata) && (int.Parse(niEATdata.PosDataList[niEATdata.PosDataList.Count - 1].chat) < chatcount))
            {
                OscTestlog = DateTime.Now.ToString() + "chat update:" + niEATdata.PosDataList[niEATdata.PosDataList.Count - 1].chat + "→" + chatcount.ToString();
                niEATdata.PosDataList[niEATdata.PosDataList.Count - 1].chat = chatcount.ToString();
            }
        }

        /// <summary>
        /// チャタリング回数初期化
        /// </summary>
        public void ClearCount()
        {
            chatcount = 0;
        }

        /// <summary>
        /// AutotuningLevelで動作方向が可逆Manualか判定
        /// </summary>
        public bool GetDirection()
        {
            // Returns true for every DirectionIndex except 2.
            if (2 != DirectionIndex)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// トルク最大値取得
        /// </summary>
        public double GetMaxTorque()
        {
            return this.MotorMaxCurrent;
        }

        /// <summary>
        /// トルク最小値取得
        /// </summary>
        public double GetMinTorque()
        {
            return this.MotorMinCurrent;
        }

        /// <summary>
        /// niワイザー中断管理
        /// </summary>
        public bool ObdeLorInterrupt()
        {
            var niEATdata = ObdeLorData.Instance;
            // When the wizard is already at TimeOverStopStep, the test stops with a deceleration
            // stop, without waiting for the device, and false is returned. Otherwise it returns
            // true.
            if ((null != niEATdata) && (ObdeLorData.step.TimeOverStopStep == niEATdata.NiEATstep))
            {
                DecelerationStop();
                drawTimer_.Stop();
                StopMeasuring();
                OscTestlog = DateTime.Now.ToString() + "Interruption Stop";
                beginningEnable = true;//無限ループを抜ける
                SettinEnable = true;//描画を続行
                LogSave();
                CheckWindowEnd();
                return false;
            }

            return true;
        }

        /// <summary>
        /// usbエラー表示処理
        /// </summary>
        private void UsbErrorEnd()
        {
            var niEATdata = ObdeLorData.Instance;

            // Does nothing when OscSaved is set. Otherwise it sets usbError and stops drawing,
            // measuring and logging without sending any device command.
            if (niEATdata != null && niEATdata.OscSaved)
            {
                return;
            }

            OscTestlog = DateTime.Now.ToString() + "USB_Error Stop";
            if (niEATdata != null)
            {
                niEATdata.usbError = true;
            }
            drawTimer_.Stop();
            StopMeasuring();
            beginningEnable = true;//無限ループを抜ける
            SettinEnable = true;//描画を続行
            LogSave();
            CheckWindowEnd();
        }

        /// <summary>
        /// 正常終了処理
        /// </summary>
        /// <returns></returns>
        private bool commonend()
        {
            var niEATdata = ObdeLorData.Instance;

            if ((null != niEATdata)
                && (ObdeLorData.step.PhotoStep != niEATdata.NiEATstep)
                && (1 < niEATdata.HideAndClose))
            {
                niEATdata.NiEATstep = ObdeLorData.step.TimeOverStopStep;
            }

            StopMeasuring();
            drawTimer_.Stop();
            beginningEnable = false;
            // The device stop and the wait are inside the try. A USB failure during them ends
            // through UsbErrorEnd and returns false; a normal finish returns true.
            try
            {
                DecelerationStop();
                while (IsRunningFromDevice())
                {
                    if (!usb.IsOpen)
                    {
                        break;
                    }
                }
            }
            catch
            {
                UsbErrorEnd();
                return false;
            }

            beginningEnable = true;
            SettinEnable = true;
            LogSave();
            CheckWindowEnd();

            return true;
        }
    }
}
