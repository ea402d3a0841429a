/*
 * Runs an automated test sequence on sampled measurement data. Each notification drains the data
 * queue and the IO queue into the window's measurement lists. A mode read from
 * Window.CheckEndflag() then picks one step of a multi-stage state machine: stopper check,
 * resonance and notch loops, gain stepping and positioning-time checks. Progress lives in instance
 * fields such as finishcount and waitdispdata, which persist between notifications, so each call
 * resumes where the last one stopped and scans only the newly appended samples. Steps hand over by
 * calling CheckEndflag with the number of another case, and the window object does all hardware,
 * logging and display work.
 */
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;
using ZalroRo.Common.Graph.Lib;
using ZalroRo.Common.Utility;
using ZalroRo.DataEditingSoftware.ViewModels.OscTest;
using ZalroRo.DataEditingSoftware.Views.OscTest;
using System;
using System.Windows;
using System.Windows.Interactivity;

namespace ZalroRo.DataEditingSoftware.Views.Actions.OscTest
{
    /// <summary>
    /// Attached from XAML as a trigger action, and one instance holds all sequence state, so every
    /// notification of a run has to reach the same instance.
    /// </summary>
    public class DrawAction : TriggerAction<DependencyObject>
    {
        /// <summary>
        /// Counts trigger-channel runs that have ended since cursor A was set, starting at 1, so
        /// the value minus one is the number of completed runs passed on to the window.
        /// </summary>
        private int PNfallcount = 1;
        /// <summary>
        /// Gain level last read from the window and passed to OscPosUpdateCursor; in case 5 it is
        /// replaced by the result of AutoTunigLevelUP.
        /// </summary>
        private int gainlv = 25;

        private const int LOG_EVENT_ID = 101030111;

        /// <summary>
        /// Holds the length in samples of the current unbroken run of 1s on the trigger channel,
        /// set back to 0 whenever the channel reads anything else.
        /// </summary>
        private int ch4datacount = 0; //ch4を監視するカウント数
        private int dummycount = 0;//ch4ON時に1となるカウント数
        /// <summary>
        /// Accumulates across calls, and only samples where the trigger channel reads 0 add to it,
        /// so the 5000 limit can span many notifications.
        /// </summary>
        private int ch4datamovejudgecount = 0;//ch4ON時に移動判定をするカウント数
        /// <summary>
        /// Phase number inside cases 1, 5 and 40; in case 5 negative values mark calls whose data
        /// is discarded, and in cases 5 and 40 values above 2 count calls made after positioning
        /// was found.
        /// </summary>
        private int waitdispdata = 0;//描画同期カウント

        /// <summary>
        /// Start cursor: the sample just before the stopper or PN rising edge.
        /// </summary>
        private int CursorAindex = 0;
        /// <summary>
        /// End cursor: the sample where positioning is judged complete.
        /// </summary>
        private int CursorBindex = 0;

        /// <summary>
        /// Step counter for the loops of cases 0, 10 and 20: -3 backs up parameters (case 10 only),
        /// -2 restarts the run, -1 clears data, 0 to 20 counts passing checks, above 30 stalls the
        /// case, and -100 halts those cases for good.
        /// </summary>
        private int finishcount = 0;
        /// <summary>
        /// Retry index handed to NotchSettingStart, NotchSetting and LowGainSetting.
        /// </summary>
        private int finishretry = 0;

        /// <summary>
        /// Largest and smallest torque seen while the stopper holds in phase 3 of case 1, later
        /// replaced by the limit returned from ChangeMaxTorque or ChangeMaxTorqueMinus.
        /// </summary>
        private double checktorqueP;
        private double checktorqueN;

        /// <summary>
        /// Abort limits at 90% of the window's maximum torque and of the negated minimum, e.g. a
        /// maximum of 100 and a minimum of 80 give 90 and -72.
        /// </summary>
        private double stop90torqueP;
        private double stop90torqueN;

        /// <summary>
        /// Drive direction read at the start of case 1; true checks the positive torque limit,
        /// false the negative one.
        /// </summary>
        private bool Direction = false;

        public static readonly DependencyProperty TimeScaleProperty =
        DependencyProperty.Register("TimeScale", typeof(double), typeof(DrawAction), new PropertyMetadata(0.0));

        public static readonly DependencyProperty TimeRangeProperty =
        DependencyProperty.Register("TimeRange", typeof(double), typeof(DrawAction), new PropertyMetadata(0.0));

        public double TimeScale
        {
            get { return (double)GetValue(TimeScaleProperty); }
            set { SetValue(TimeScaleProperty, value); }
        }

        public double TimeRange
        {
            get { return (double)GetValue(TimeRangeProperty); }
            set { SetValue(TimeRangeProperty, value); }
        }

        public static readonly DependencyProperty WindowProperty =
        DependencyProperty.Register("Window", typeof(OscTestWindow), typeof(DrawAction), new PropertyMetadata(null));

        /// <summary>
        /// Every step goes through this window, so it has to be bound before the trigger fires.
        /// </summary>
        public OscTestWindow Window
        {
            get { return (OscTestWindow)GetValue(WindowProperty); }
            set { SetValue(WindowProperty, value); }
        }

        /// <summary>
        /// The parameter must be InteractionRequestedEventArgs whose Context is a DrawNotification;
        /// any other type makes this cast throw before the try block in Draw is reached.
        /// </summary>
        protected override void Invoke(object parameter)
        {
            var notification = (ViewModels.Interactivity.InteractionRequest.OscTest.DrawNotification)((InteractionRequestedEventArgs)parameter).Context;
            Draw(notification);
        }

        private void Draw(ViewModels.Interactivity.InteractionRequest.OscTest.DrawNotification notification)
        {
            // An exception anywhere in the pass is caught and discarded, so the call just ends and
            // the fields keep whatever values they had reached.
            try
            {
                Window.CurrentPulse();

                // A false result here ends the call before anything is dequeued from either queue.
                if (Window.ObdeLorInterrupt() == false) return;

                GraphDataQueue queue = notification.GraphDataQueue;
                int dataCount = queue.DataCount;

                MultiDeltaDataList measuringDataList = Window.MeasuringDataList;
                GraphIODataQueue ioqueue = notification.GraphIODataQueue;
                MultiIODataList measuringIODataList = Window.MeasuringIODataList;
                double[] channelData = null;
                int now_ignore = Window.ignoreCount;

                // With no new samples channelData would stay null, so returning here keeps the
                // later uses of channelData.Length valid.
                if (dataCount == 0) return;
                // Samples are appended channel by channel in arrival order, and channelData is
                // left holding the last one, whose length serves as the channel count below.
                for (int i = 0; i < dataCount; ++i)
                {
                    channelData = queue.Dequeue().ChannelDataList;

                    for (int ch = 0; ch < channelData.Length; ch++)
                    {
                        measuringDataList[ch].Add(channelData[ch]);
                    }
                }
                // The IO queue is drained by the same count, so IO index i and measurement index i
                // refer to the same sample.
                for (int ii = 0; ii < dataCount; ++ii)
                {
                    double[] channelIOData = ioqueue.Dequeue().ChannelDataList;

                    for (int ch = 0; ch < channelIOData.Length; ch++)
                    {
                        measuringIODataList[ch].Add(channelIOData[ch]);
                    }
                }

                int triggerChannel = channelData.Length - 1; // トリガーチャネルはデータ配列の最後
                int callInterval = 1;

                // Total stored samples, e.g. 900 already stored plus 100 new gives 1000, and the
                // scans below start at 1000 - 100 = 900, the first new sample.
                int dataCount2 = measuringDataList[triggerChannel].Count;//count4 が接触検知を含めた何千個
                int dataCountnow = dataCount2;

                // These guards run after the data is appended, so a false result skips the step
                // but keeps the samples.
                if (Window.Abnormalystop() == false) return;

                if (Window.TimeOutstop() == false) return;

                Window.ReadChatCount();

                Window.logwrite("datacount - dataCount\t" + (dataCountnow - dataCount));

                // The value returned here picks the step; steps move on by calling CheckEndflag
                // with 5, 20, 30 or 40, which match the case labels below.
                switch (Window.CheckEndflag())
                {

                    // Initial resonance loop: from finishcount 0, each passing check cleans the
                    // lists and adds 1, and above 20 TestRunStart is called on each further call
                    // until the 30 guard stops the case.
                    case 0:
                        if (finishcount == -100)
                        {
                            return;
                        }

                        if (finishcount > 30)//30回以上パラメータを書き込むとエラー
                        {
                            return;
                        }

                        if (finishcount == -2)
                        {
                            if (Window.EndTestRunStart() == false) return;
                            finishcount++;
                        }
                        else if (finishcount == -1)
                        {
                            Window.MeasuringDataList.Clean();
                            finishcount++;
                        }
                        else
                        {
                            if (Window.CheckNotchResonance(dataCount) == false)
                            {
                                // Setting -3 and then adding 1 at the end gives -2, so the
                                // following calls run EndTestRunStart and a clean before checking
                                // again; if NotchSettingStart returns false the value stays at -3
                                // and the next call goes to the check branch.
                                finishcount = -3;
                                if (Window.NotchSettingStart(finishretry++) == false) return;
                            }
                            else if (finishcount > 20)//20回チェックが終わったらテストを開始
                            {
                                if (Window.TestRunStart() == false) return;
                            }
                            Window.MeasuringDataList.Clean();
                            Window.MeasuringIODataList.Clean();
                            finishcount++;
                        }
                        break;
                    // Stopper check in waitdispdata phases 0 to 5, all sharing ii: a phase that
                    // finds its event breaks with ii still on that sample, so the next phase
                    // starts there in the same call; otherwise the next call continues with the
                    // new samples.
                    case 1:
                        if (Window.CheckResonance_Start(dataCount, dataCountnow) == false) return;

                        int ii = dataCountnow - dataCount;

                        if (waitdispdata == 0)//負荷分類を行ないPN信号が来るまで待機
                        {
                            Direction = Window.GetDirection();
                            // The limits are computed once per cycle, in phase 0 only, and a
                            // negative positive limit triggers TorqueCheckNGForceStop before phase
                            // 1 is entered.
                            stop90torqueP = Window.GetMaxTorque() * 0.9;
                            stop90torqueN = -Window.GetMinTorque() * 0.9;

                            Window.logwrite("Direction\t" + Direction);
                            Window.logwrite("90torqueP\t" + stop90torqueP);
                            Window.logwrite("90torqueN\t" + stop90torqueN);

                            if (stop90torqueP < 0)
                            {
                                Window.TorqueCheckNGForceStop();
                            }

                            waitdispdata = 1;
                        }
                        // Phase 1 waits for the PN signal on IO channel 0; until it arrives,
                        // torque on channel 1 outside the 90% band stops the test.
                        if (waitdispdata == 1)
                        {
                            for (; ii < dataCountnow; ii++)
                            {
                                dummycount++;
                                if (measuringIODataList[0].GetMeasureData(ii) == 1)
                                {
                                    waitdispdata = 2;
                                    Window.logwrite("PN信号確認");
                                    Window.logwrite(DateTime.Now.ToString() + "." + DateTime.Now.Millisecond.ToString());
                                    break;
                                }
                                double a = measuringDataList[1].GetMeasureData(ii);
                                if (a >= stop90torqueP || a <= stop90torqueN)
                                {
                                    Window.logwrite("開始直後で異常");
                                    Window.TorqueCheckNGForceStop();
                                    return;
                                }
                            }
                        }
                        if (waitdispdata == 2)
                        {
                            for (; ii < dataCountnow; ii++)
                            {
                                // Phase 2 looks for a rising edge on IO channel 1, this sample 1
                                // and the previous one 0, and puts cursor A on that last 0 sample.
                                if ((measuringIODataList[callInterval].GetMeasureData(ii) == 1) && (measuringIODataList[callInterval].GetMeasureData(ii - 1) == 0))
                                {
                                    Window.logwrite("ストッパーの信号立上り確認");
                                    CursorAindex = ii - 1;
                                    waitdispdata = 3;
                                    PNfallcount = 1;
                                    // Sentinel values, so the first held sample sets both
                                    // extremes.
                                    checktorqueP = Double.MinValue;
                                    checktorqueN = Double.MaxValue;
                                    break;
                                }
                                double a = measuringDataList[1].GetMeasureData(ii);
                                if (a >= stop90torqueP || a <= stop90torqueN)
                                {
                                    Window.TorqueCheckNGForceStop();
                                    return;
                                }
                            }
                        }
                        if (waitdispdata == 3)
                        {
                            for (; ii < dataCountnow; ii++)
                            {
                                // Only samples with the trigger channel at 0 feed the torque
                                // extremes and the 5000 count, and each is still checked against
                                // the 90% band.
                                if (measuringDataList[triggerChannel].GetMeasureData(ii) == 0)
                                {
                                    ch4datamovejudgecount++;
                                    double torque = measuringDataList[1].GetMeasureData(ii);
                                    if (torque >= stop90torqueP || torque <= stop90torqueN)
                                    {
                                        Window.TorqueCheckNGForceStop();
                                        return;
                                    }
                                    if (checktorqueP < torque) checktorqueP = torque;
                                    if (checktorqueN > torque) checktorqueN = torque;
                                }
                                if (ch4datamovejudgecount > 5000) //500ms止まると始動前ストッパー停止を判定する
                                {
                                    Window.logwrite("加速トルクの確認、書換実行");
                                    waitdispdata = 4;

                                    Window.logwrite("checktorquePbase:\t" + checktorqueP);
                                    Window.logwrite("checktorqueNbase:\t" + checktorqueN);

                                    // Only the extreme in the drive direction becomes a new limit;
                                    // the other keeps its observed value and is not used in phase
                                    // 4.
                                    if (Direction)
                                    {
                                        checktorqueP = Window.ChangeMaxTorque(checktorqueP);
                                        Window.logwrite("checktorqueP:\t" + checktorqueP);
                                    }
                                    else
                                    {
                                        checktorqueN = Window.ChangeMaxTorqueMinus(checktorqueN);
                                        Window.logwrite("checktorqueN:\t" + checktorqueN);
                                    }
                                    break;
                                }
                            }
                        }
                        if (waitdispdata == 4)
                        {
                            // Phase 4 calls ClearCount on every call that enters it.
                            Window.ClearCount();
                            for (; ii < dataCountnow; ii++)
                            {
                                if (Direction)
                                {
                                    // Torque past the rewritten limit in the drive direction stops
                                    // the stopper test.
                                    if (measuringDataList[1].GetMeasureData(ii) > checktorqueP)
                                    {
                                        Window.logwrite("torque:\t" + measuringDataList[1].GetMeasureData(ii));
                                        Window.StopperForceStop();
                                        return;
                                    }
                                }
                                else
                                {
                                    if (measuringDataList[1].GetMeasureData(ii) < checktorqueN)
                                    {
                                        Window.logwrite("torque:\t" + measuringDataList[1].GetMeasureData(ii));
                                        Window.StopperForceStop();
                                        return;
                                    }
                                }

                                // A run of 1s on the trigger channel grows ch4datacount, and when
                                // it ends PNfallcount rises by one; once PNfallcount has reached
                                // CompleteCount, the first sample of the next run becomes cursor
                                // B.
                                if (measuringDataList[triggerChannel].GetMeasureData(ii) == 1)//ホールドonで
                                {
                                    ch4datacount++;
                                    if (PNfallcount >= Window.CompleteCount)
                                    {
                                        CursorBindex = ii;
                                        waitdispdata = 5;
                                        Window.logwrite("位置決め確認1");
                                        break;
                                    }
                                }
                                else
                                {
                                    if (ch4datacount != 0)
                                    {
                                        PNfallcount++;
                                    }
                                    ch4datacount = 0;
                                }

                                // A run longer than CompleteCheckTime also ends the search, with
                                // cursor B on its first sample, e.g. ii 1250 and a count of 51
                                // give 1250 - 51 + 1 = 1200.
                                if (ch4datacount > Window.CompleteCheckTime)
                                {
                                    CursorBindex = ii - ch4datacount + 1;//何番目のPNかだけ覚えておく
                                    waitdispdata = 5;
                                    Window.logwrite("位置決め確認2");
                                    break;
                                }
                            }
                        }
                        // FinishDraw runs on the last notification whatever phase was reached.
                        if (notification.IsEnd)
                        {
                            Window.FinishDraw();
                        }

                        // Phase 5 resets the counters, snapshots the data, updates the cursors and
                        // moves on to case 5.
                        if (waitdispdata == 5)
                        {
                            Window.logwrite("ストッパーがないことを確認できた");

                            Window.WriteRAMfromBackupData();

                            ch4datacount = 0; //ch4を監視するカウント数
                            dummycount = 0;//ch4ON時に1となるカウント数
                            ch4datamovejudgecount = 0;//ch4ON時に移動判定をするカウント数
                            waitdispdata = 0;

                            gainlv = Window.GetGainLv();
                            // A rising edge on the very first stored sample leaves cursor A at -1,
                            // which is clamped here.
                            if (CursorAindex < 0) CursorAindex = 0;//スタート時にPN信号が来ていると故障なので０にする

                            Window.MeasuringDataListbackup.Clean();
                            // Copies every stored sample of every channel into the backup list in
                            // index order before the live lists are cleaned; the channel count
                            // comes from the last dequeued sample.
                            for (int j = 0; j < measuringDataList[0].Count; j++)
                            {
                                for (int i = 0; i < channelData.Length; i++)
                                {
                                    Window.MeasuringDataListbackup[i].Add(Window.MeasuringDataList[i].GetMeasureData(j));
                                }
                            }

                            // PNfallcount - 1 because the counter starts at 1.
                            Window.OscPosUpdateCursor(CursorAindex, CursorBindex, PNfallcount - 1, gainlv);//トルク波形表示、カーソル表示、自動調整
                            Window.MeasuringDataList.Clean();
                            Window.MeasuringIODataList.Clean();
                            Window.CheckEndflag(5);
                        }
                        break;

                    #region//ストッパーがない線
                    // Stopper check skipped: if StartmoveValue is true, case 5 follows only once a
                    // new sample shows IO channel 1 at 1, otherwise it follows at once. ii is the
                    // variable declared in case 1, since all switch sections share one scope.
                    case 2:
                        gainlv = Window.GetGainLv();
                        Window.logwrite("ストッパーチェックしない");
                        if (Window.StartmoveValue())
                        {
                            ii = dataCountnow - dataCount;

                            if (waitdispdata == 0)
                            {
                                for (; ii < dataCountnow; ii++)
                                {

                                    if (measuringIODataList[1].GetMeasureData(ii) == 1)//PN信号が来たらそこがタイミングは百個のデータ数に対して一個分ずれるので端数切捨て
                                    {
                                        Window.CheckEndflag(5);
                                        break;
                                    }
                                }
                            }
                        }
                        else
                        {
                            Window.CheckEndflag(5);
                        }
                        break;
                    #endregion
                    #region//完了確認からAT機能指示
                    // Resonance and positioning step with gain stepping; CheckResonance runs on
                    // every call except in phase 1, -1 ends the call and 1 sets waitdispdata to
                    // -2.
                    case 5:
                        if (waitdispdata != 1)
                        {
                            int result = Window.CheckResonance(dataCount, dataCountnow, false);
                            if (result == -1) return;
                            if (result == 1)
                            {
                                waitdispdata = -2;
                            };
                        }

                        // Negative phases discard the data and end the call: -2 becomes -1 on this
                        // call, and on the next call -1 becomes 0 unless CheckResonance returns 1
                        // again, so at least two calls of data are dropped.
                        if (waitdispdata < 0)
                        {
                            waitdispdata++;
                            Window.MeasuringDataList.Clean();
                            Window.MeasuringIODataList.Clean();
                            return;
                        }

                        ii = dataCountnow - dataCount;

                        if (waitdispdata == 0)
                        {
                            for (; ii < dataCountnow; ii++)
                            {
                                // A 0 to 1 edge is required: a 1 whose predecessor is also 1 ends
                                // the search for this call, and index 0 is never taken because it
                                // has no predecessor.
                                if (measuringIODataList[1].GetMeasureData(ii) == 1 && ii != 0)//PN信号が来たらそこがタイミングは百個のデータ数に対して一個分ずれるので端数切捨て
                                {
                                    if (measuringIODataList[1].GetMeasureData(ii - 1) != 0) break;
                                    CursorAindex = ii - 1;
                                    waitdispdata = 1;
                                    PNfallcount = 1;
                                    break;
                                }
                            }
                        }
                        // Phase 1 waits for IO channel 1 to fall back to 0, then calls
                        // ReflectChatCount.
                        if (waitdispdata == 1)
                        {
                            for (; ii < dataCountnow; ii++)
                            {
                                if (measuringIODataList[1].GetMeasureData(ii) == 0)
                                {
                                    waitdispdata = 2;
                                    Window.ReflectChatCount();
                                    break;
                                }
                            }
                        }
                        // Same run counting as phase 4 of case 1, without torque limits.
                        if (waitdispdata == 2)
                        {
                            Window.ClearCount();
                            for (; ii < dataCountnow; ii++)
                            {
                                if (measuringDataList[triggerChannel].GetMeasureData(ii) == 1)
                                {
                                    ch4datacount++;
                                    if (PNfallcount >= Window.CompleteCount)
                                    {
                                        CursorBindex = ii;
                                        waitdispdata = 3;
                                        break;
                                    }
                                }
                                else
                                {
                                    if (ch4datacount != 0)
                                    {
                                        PNfallcount++;
                                    }
                                    ch4datacount = 0;
                                }

                                if (ch4datacount > Window.CompleteCheckTime)
                                {
                                    CursorBindex = ii - ch4datacount + 1;
                                    waitdispdata = 3;
                                    break;
                                }
                            }
                        }
                        // After positioning, waitdispdata counts calls: the finding call leaves it
                        // at 4 and each later call adds 1, so with GetOsctimernum at 10 the result
                        // is processed on the seventh call after that; CheckResonance still runs
                        // on each of those calls.
                        if (waitdispdata > 2)
                        {
                            waitdispdata++;
                        }
                        if (notification.IsEnd)
                        {
                            Window.FinishDraw();
                        }
                        // The state is reset and the backup copy and cursor update are done before
                        // the checks, so a check that returns false ends the call with the next
                        // cycle already set to begin at phase 0.
                        if (waitdispdata > Window.GetOsctimernum)
                        {

                            ch4datacount = 0; //ch4を監視するカウント数
                            dummycount = 0;//ch4ON時に1となるカウント数
                            ch4datamovejudgecount = 0;//ch4ON時に移動判定をするカウント数
                            waitdispdata = 0;
                            if (CursorAindex < 0) CursorAindex = 0;//カーソルが振り切れたら0で固定する。5月14日の議事録でここが０固定と電流値は100ｍｓでチェックと書いてあるので注釈を入れる。電流値は実際時間に直して前の100ms足すと200ms間のデータで判定ができる。200でDraw内部部分と別処理で信号取らないと500Hzが１番上がったところで止まる
                            Window.MeasuringDataListbackup.Clean();
                            for (int j = 0; j < measuringDataList[0].Count; j++)
                            {
                                for (int i = 0; i < channelData.Length; i++)
                                {
                                    Window.MeasuringDataListbackup[i].Add(Window.MeasuringDataList[i].GetMeasureData(j));
                                }
                            }
                            Window.OscPosUpdateCursor(CursorAindex, CursorBindex, PNfallcount - 1, gainlv);//トルク波形表示、カーソル表示、自動調整

                            Window.UpdateIgnoreTime();

                            // A false result here returns before the live lists are cleaned.
                            if (Window.CheckCycleLoad(CursorAindex, CursorBindex) == false)
                            {
                                return;
                            }

                            Window.MeasuringDataList.Clean();
                            Window.MeasuringIODataList.Clean();
                            if (Window.CheckTorqueValuestep1() == false)
                            {
                                return;
                            }
                            if (Window.CheckInertia() == false)
                            {
                                return;
                            }
                            if (Window.CheckTorqueValue() == false)
                            {
                                return;
                            }
                            // -1 from AutoTunigLevelUP ends the call before CheckPassCount is
                            // asked.
                            gainlv = Window.AutoTunigLevelUP(PNfallcount - 1);
                            if (gainlv == -1)
                            {
                                return;
                            }
                            if (Window.CheckPassCount())
                            {
                                // Primes finishcount at -3, the value that makes case 10 back up
                                // RAM first.
                                finishcount = -3;
                                finishretry = 0;
                            }
                        }

                        break;
                    #endregion
                    #region//データ取り直し
                    // Resonance loop after parameters are written: -3 backs up RAM and returns, -2
                    // restarts the run, -1 clears data, and then up to 20 passing checks follow.
                    case 10:
                        if (finishcount == -100)
                        {
                            return;
                        }

                        if (finishcount > 30)//30回以上パラメータを書き込むとエラー
                        {
                            return;
                        }
                        //パラメータを一次取得して保存しておく
                        if (finishcount == -3)
                        {
                            Window.RAMtoBackup();
                            Window.MeasuringDataList.Clean();
                            Window.MeasuringIODataList.Clean();
                            finishcount++;
                            return;
                        }

                        if (finishcount == -2)
                        {
                            if (Window.EndTestRunStart() == false) return;
                            finishcount++;
                        }
                        else if (finishcount == -1)
                        {
                            Window.MeasuringDataList.Clean();
                            Window.MeasuringIODataList.Clean();
                            finishcount++;
                        }
                        else
                        {
                            if (Window.CheckNotchResonance(dataCount) == false)
                            {
                                // Both outcomes below hand over to case 20 with finishcount -2, so
                                // case 20 restarts the run first; finishretry becomes 1 after a
                                // resonance failure and 0 after more than 20 passes.
                                finishcount = -3;
                                if (Window.NotchSetting(finishretry) == false) Window.LowGainSetting(finishretry);
                                Window.CheckEndflag(20); //加速度確認
                                finishcount = -2;
                                finishretry = 1;
                            }
                            else if (finishcount > 20)//20回チェックが終わったらテストを開始
                            {
                                Window.CheckEndflag(20); //加速度確認
                                finishcount = -2;
                                finishretry = 0;
                            }
                            else
                            {
                                Window.MeasuringDataList.Clean();
                                Window.MeasuringIODataList.Clean();
                                finishcount++;
                            }
                        }
                        break;
                    #endregion
                    #region//加速度確認
                    // Final resonance loop: on failure, -3 plus the increment at the end gives -2
                    // and the loop restarts with finishretry one higher; after more than 20
                    // passes, the backed-up parameters are written back and case 30 follows.
                    case 20:

                        if (finishcount == -100)
                        {
                            return;
                        }

                        if (finishcount > 30)//30回以上パラメータを書き込むとエラー
                        {
                            return;
                        }

                        if (finishcount == -2)
                        {
                            if (Window.EndTestRunStart() == false) return;
                            Window.MeasuringDataList.Clean();
                            Window.MeasuringIODataList.Clean();
                            finishcount++;
                        }
                        else if (finishcount == -1)
                        {
                            Window.MeasuringDataList.Clean();
                            Window.MeasuringIODataList.Clean();
                            finishcount++;
                        }
                        else
                        {

                            if (Window.CheckfinishResonance(dataCount) == false)
                            {
                                finishcount = -3;
                                // LowGainSetting runs only when NotchSetting returns false, and
                                // -100 makes cases 0, 10 and 20 return at once on every later
                                // call.
                                if (Window.NotchSetting(finishretry) == false && Window.LowGainSetting(finishretry) == false)
                                {
                                    finishcount = -100;
                                    finishretry = 0;
                                    return;
                                }
                                finishretry++;
                            }
                            else if (finishcount > 20)//20回チェックが終わったらテストを開始
                            {
                                Window.WriteRAMfromBackup();
                                Window.CheckEndflag(30); //移動時間測定へ
                            }
                            Window.MeasuringDataList.Clean();
                            Window.MeasuringIODataList.Clean();
                            finishcount++;
                        }
                        break;
                    #endregion
                    #region//テスト再始動
                    // Retries CheckTestRunStart on each call until it succeeds, then resets
                    // waitdispdata so the phases of case 40 begin at 0.
                    case 30:
                        Window.ClearCount();
                        if (Window.CheckTestRunStart() == false)
                        {
                            return;
                        }
                        waitdispdata = 0;
                        break;
                    #endregion
                    #region//迅速性判定
                    // Same as case 2, but leads to case 40.
                    case 35:
                        if (Window.StartmoveValue())
                        {
                            ii = dataCountnow - dataCount;

                            for (; ii < dataCountnow; ii++)
                            {

                                if (measuringIODataList[1].GetMeasureData(ii) == 1)//PN信号が来たらそこがタイミングは百個のデータ数に対して一個分ずれるので端数切捨て
                                {
                                    Window.CheckEndflag(40);
                                    break;
                                }
                            }
                        }
                        else
                        {
                            Window.CheckEndflag(40);
                        }

                        break;
                    // Positioning-time check with the phases of case 5; here a CheckResonance
                    // result of 1 is ignored, and a false PassCheckCount skips ReflectChatCount
                    // while phase 2 still runs.
                    case 40:
                        if (waitdispdata != 1)
                        {
                            if (Window.CheckResonance(dataCount, dataCountnow, true) == -1) return;
                        }
                        ii = dataCountnow - dataCount;

                        if (waitdispdata == 0)
                        {
                            for (; ii < dataCountnow; ii++)
                            {
                                if (measuringIODataList[1].GetMeasureData(ii) == 1 && ii != 0)//PN信号が来たらそこがタイミングは百個のデータ数に対して一個分ずれるので端数切捨て
                                {
                                    if (measuringIODataList[1].GetMeasureData(ii - 1) != 0) break;
                                    CursorAindex = ii - 1;
                                    waitdispdata = 1;
                                    PNfallcount = 1;
                                    break;
                                }
                            }
                        }
                        if (waitdispdata == 1)
                        {
                            for (; ii < dataCountnow; ii++)
                            {
                                if (measuringIODataList[1].GetMeasureData(ii) == 0)
                                {
                                    waitdispdata = 2;
                                    if (Window.PassCheckCount() == false) break;
                                    Window.ReflectChatCount();
                                    break;
                                }
                            }
                        }
                        if (waitdispdata == 2)
                        {
                            Window.ClearCount();
                            for (; ii < dataCountnow; ii++)
                            {
                                if (measuringDataList[triggerChannel].GetMeasureData(ii) == 1)
                                {
                                    ch4datacount++;
                                    if (PNfallcount >= Window.CompleteCount)
                                    {
                                        CursorBindex = ii;
                                        waitdispdata = 3;
                                        break;
                                    }
                                }
                                else
                                {
                                    if (ch4datacount != 0)
                                    {
                                        PNfallcount++;
                                    }
                                    ch4datacount = 0;
                                }

                                if (ch4datacount > Window.CompleteCheckTime)
                                {
                                    CursorBindex = ii - ch4datacount + 1;
                                    waitdispdata = 3;
                                    break;
                                }
                            }
                        }
                        if (waitdispdata > 2)
                        {
                            waitdispdata++;
                        }
                        if (notification.IsEnd)
                        {
                            Window.FinishDraw();
                        }
                        // Unlike case 5 there is no ignore-time update and no gain step;
                        // PosTimeCheckCount must pass, and a true CheckPosTimePassCount ends the
                        // sequence through ATEnd and CheckWindowEnd.
                        if (waitdispdata > Window.GetOsctimernum)
                        {
                            ch4datacount = 0; //ch4を監視するカウント数
                            dummycount = 0;//ch4ON時に1となるカウント数
                            ch4datamovejudgecount = 0;//ch4ON時に移動判定をするカウント数
                            waitdispdata = 0;
                            if (CursorAindex < 0) CursorAindex = 0;//カーソルが振り切れたら0で固定する。5月14日の議事録でここが０固定と電流値は100ｍｓでチェックと書いてあるので注釈を入れる。電流値は実際時間に直して前の100ms足すと200ms間のデータで判定ができる。200でDraw内部部分と別処理で信号取らないと500Hzが１番上がったところで止まる
                            Window.MeasuringDataListbackup.Clean();
                            for (int j = 0; j < measuringDataList[0].Count; j++)
                            {
                                for (int i = 0; i < channelData.Length; i++)
                                {
                                    Window.MeasuringDataListbackup[i].Add(Window.MeasuringDataList[i].GetMeasureData(j));
                                }
                            }
                            Window.OscPosUpdateCursor(CursorAindex, CursorBindex, PNfallcount - 1, gainlv);//トルク波形表示、カーソル表示、自動調整
                            if (Window.CheckCycleLoad(CursorAindex, CursorBindex) == false)
                            {
                                return;
                            }
                            Window.MeasuringDataList.Clean();
                            Window.MeasuringIODataList.Clean();
                            if (Window.PosTimeCheckCount() == false)
                            {
                                return;
                            }
                            if (Window.CheckPosTimePassCount())
                            {
                                Window.ATEnd();
                                Window.CheckWindowEnd();
                            }
                        }
                        break;
                        #endregion
                }
            }
            catch(Exception) { }
        }
    }

}
