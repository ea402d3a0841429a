/*
 * Runs the data side of an automatic frequency-response measurement window. A timer tick pulls FFT
 * response samples over USB on a background task and stores each run's speed command and feedback
 * values. It then converts the samples to gain and phase graph data, redraws, and restarts
 * acquisition until the configured number of runs is reached. Mouse clicks place cursor A or B on
 * the nearest sample or, in peak mode, on the highest gain inside a log-frequency window around
 * the click. Peak detection fills peakAmpList and peakPhList, then derives and logs phase
 * inversion frequency, a multi-inertia count, response frequency, top peaks and gain statistics.
 * All these paths share window state such as isRun, numberOfReceived, readBuffer and the gain and
 * phase data series.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using ZalroRo.Application.Data;
using ZalroRo.Application.Usb;
using ZalroRo.Application.Xml;
using ZalroRo.Common.Graph;
using ZalroRo.Common.Graph.Lib;
using ZalroRo.Common.Utility;
using ZalroRo.Common.Windows;
using ZalroRo.Service;
using ZalroRo.Service.Frequency;
using ZalroRo.Service.Parameter;
using ZalroRo.Service.UnitSystem;
using System.Printing;
using Dp2 = System.Windows.Point;
using System.Collections.Generic;
using ZalroRo.Application.Windows.ViewModel;
using ZalroRo.DataEditingSoftware.IOData;
using System.Threading.Tasks;
using System.Windows.Controls.Primitives;

namespace ZalroRo.Application.Windows
{
    /// <summary>
    /// GainFrequencyMeasurementWindow the logic of.
    /// </summary>
    /// <remarks>
    /// ゲイン周波数測定ウインドウ。
    /// </remarks>
    public partial class AutoFrequencyResponseMeasurementWindow : WindowBase
    {
        #region private変数

        /// <summary>
        /// FFT応答の自己診断ステータスのデバイス番号（D902、手動の周波数応答測定と同じ）
        /// </summary>
        private enum MOTORMAIN_ADDRS { FFT_PROC_STAT = 902 }

        /// <summary>
        /// 受信データ取得
        /// </summary>
        /// <returns>
        /// FFT応答自己診断ステータスの値</returns>
        private async Task<int> FftDataReceive(IProgress<string> progress)
        {
            // ret holds the flag word returned by each receive call, and it is reused for the
            // final status word read once all samples are in.
            int ret;
            int selfDiagStatus;
            int result;
            int count;
            int delayCount;

            // Limits how many outer polling passes may end short of numberOfdata samples; using
            // them all up makes the method return 11.
            const int MAX_COUNT = 10000;

            count = 0;
            delayCount = 0;
            // Each outer pass first reads the device status word and then makes up to 100 receive
            // calls; count advances only when a pass ends with fewer than numberOfdata samples
            // received.
            while (count != MAX_COUNT)
            {
                // 自己診断ステータス
                selfDiagStatus = usb.ReadWordData(Usb.Usb.DeviceTypes.DeviceD, (int)MOTORMAIN_ADDRS.FFT_PROC_STAT, Usb.Usb.AccessModeCheck.Normal);
                // A status of 3 or more ends the run at once: isRun is cleared here and the status
                // is passed back, where the timer tick's own check of 3 or more stops the
                // measurement.
                if (selfDiagStatus >= 3)
                {
                    isRun = false;
                    return selfDiagStatus;
                }

                for(var i = 0; i < 100; i++)
                {
                    // FFT応答データ取得＋ステータス

                    // 受取成功
                    ret = usb.FftResponceReceive(ref numberOfReceived, numberOfdata - 1, readBuffer);
                    // FftResponceReceive updates numberOfReceived by reference and writes into
                    // readBuffer. A set 16 bit in its result logs the counters and returns
                    // BUFFA_OVER without reading further.
                    if ((ret & 16) != 0)
                    {
                        progress.Report(String.Format("FftDataReceive()\t受信データ数 = {0}/{1}\tLoop回数 = {2}\tDelay回数 = {3}\t自己診断ステータス = {4}\tFFTステータス = {5}", numberOfReceived, numberOfdata, count, delayCount, selfDiagStatus, ret));

                        result = BUFFA_OVER;
                        return result;
                    }
                    else if ((ret & 32) != 0)
                    {
                        // A set 32 bit means no data this call; such replies accumulate in
                        // numberOfNodata across passes, and reaching maxOfNodata returns TIME_OUT.
                        numberOfNodata++;
                        if (numberOfNodata >= maxOfNodata)
                        {
                            progress.Report(String.Format("FftDataReceive()\t受信データ数 = {0}/{1}\tLoop回数 = {2}\tDelay回数 = {3}\t自己診断ステータス = {4}\tFFTステータス = {5}", numberOfReceived, numberOfdata, count, delayCount, selfDiagStatus, ret));

                            result = TIME_OUT;
                            return result;
                        }
                        delayCount++;

                        // Waits 10 ms before polling again; the break leaves the inner burst so
                        // the next outer pass rereads the status word before receiving more.
                        await Task.Delay(10);
                        break;
                    }
                    else
                    {
                        // Any reply carrying data resets the no-data counter, so TIME_OUT needs
                        // maxOfNodata no-data replies in a row.
                        numberOfNodata = 0;
                    }
                }
                // Example: with numberOfdata 4096 and 1000 samples received, count goes up by one
                // and polling goes on; once numberOfReceived reaches 4096 the status word is
                // returned instead.
                if (numberOfReceived < numberOfdata)
                {
                    count++;
                }
                else
                {
                    progress.Report(String.Format("FftDataReceive()\t受信データ数 = {0}/{1}\tLoop回数 = {2}\tDelay回数 = {3}", numberOfReceived, numberOfdata, count, delayCount));
                    // The status word is read again after collection so the caller sees the device
                    // state at completion; a value of 3 or more still makes the caller stop.
                    ret = usb.ReadWordData(Usb.Usb.DeviceTypes.DeviceD, (int)MOTORMAIN_ADDRS.FFT_PROC_STAT, Usb.Usb.AccessModeCheck.Normal);
                    return ret;
                }
            }
            // Reached after MAX_COUNT incomplete passes; the returned 11 passes the caller's check
            // of 3 or more, so the measurement is stopped like a failing status.
            progress.Report(String.Format("FftDataReceive()\t受信データ数 = {0}/{1}\tLoop回数 = {2}\tDelay回数 = {3}", numberOfReceived, numberOfdata, count, delayCount));
            return 11;
        }

        /// <summary>
        /// データ受取タイマー実行
        /// </summary>
        /// <param name="sender">オブジェクト</param>
        /// <param name="e">引数</param>
        private async void DataReceptionTimerTick(object sender, EventArgs e)
        {
            // windowのタイマー無効化
            DataReceptionTimer.Stop();

            // A Progress<string> created here on the UI thread posts each report back to that
            // thread through writeLog2, so the background receive loop can write to the log text
            // box.
            Progress<string> progress = new Progress<string>(writeLog2);

            WindowManager wm = WindowManager.Instance;
            // If the real-time adjustment window is open, its timer is paused while data is
            // received and turned back on afterwards, also in the exception path while a run is
            // active.
            WindowStatus win = wm.GetManagedWindow(WindowManager.Types.AutoRealTimeServoAdjustment);// 0単独起動
            try
            {
                // パラメータ調整画面は停止中でないと繊細値などが変わる可能性
                //（syncCursorDisplay()内でGetAvgCursorFrequency()が呼ばれた際に例外となる可能性がある）
                if (win != null)
                {
                    ((AutoRealTimeGainAdjustmentWindow)win.ManagedWindow).SetTimerEnable = false;
                }

                writeLog("FftDataReceive()\tStart", true);

                // Receiving runs on a thread-pool task so the window stays responsive; the data
                // timer stays stopped until this tick restarts it.
                fftStatus = await Task.Run( () => FftDataReceive(progress) );

                if (win != null)
                {
                    ((AutoRealTimeGainAdjustmentWindow)win.ManagedWindow).SetTimerEnable = true;
                }
            }
            catch (Exception)
            {
                // Any exception during receiving stops FFT response, calls
                // SuppressControlInRunning(true) and clears isRun, but only if the run was still
                // active; the timer is not restarted either way.
                writeLog("fftDataReceive()にて停止又は通信エラー発生", true);
                if (isRun)
                {
                    FftResponceStop();
                    SuppressControlInRunning(true);
                    isRun = false;
                    if (win != null)
                    {
                        ((AutoRealTimeGainAdjustmentWindow)win.ManagedWindow).SetTimerEnable = true;
                    }
                }
                return;
            }

            // 測定データ取得に失敗している場合はFFT応答系制御用パラメータをリセットして通信復旧を促す
            writeLog(String.Format("fftStatus={0}", fftStatus), true);

            // A status of 3 or more, including the 11 from exhausted polling, stops the
            // measurement before any sample is stored.
            if (fftStatus >= 3)
            {
                // 3以上
                FftResponceStop();
                SuppressControlInRunning(true);
                isRun = false;
                return;
            }

            // isRun false here means the run was ended elsewhere, so the only step left is
            // releasing the USB lock.
            if (!isRun)
            {
                // 測定前後に表示を非表示化するのでここでUSBロック解除
                usbUnLock();
                return;
            }

            // Marks the buffers as valid so drawAmpGraph and drawPhGraph plot data instead of
            // drawing empty panels.
            isFftDataValid = true;

            // 測定回数インクリメント
            numberOfMeasurement++;

            // データ受取が途中であれば停止
            stopMesurering();

            // BUFFA_OVER and TIME_OUT return after the run counter was raised and stopMesurering
            // ran, so the failed run is counted and the timer is not restarted.
            if (fftStatus == BUFFA_OVER || fftStatus == TIME_OUT)
            {
                return;
            }
            if (numberOfdata < 1)
            {
                // データ数不正
                return;
            }

            // 応答測定用のデータ格納
            {
                // Run n, counted from 1, is stored in list slot n - 1, so the list needs an entry
                // for every run up to ds.MeasuringTimes or the indexer throws.
                FrequencyResponceMeasurementData freqRspMesData = freqRspMesDataList[numberOfMeasurement - 1];
                List<int> speedCommand = freqRspMesData.SpeedCommandValueList;
                List<int> speedFeedback = freqRspMesData.SpeedFeedbackValueList;
                // Capacity is set before appending so the lists do not regrow during the copy;
                // column 0 of readBuffer becomes speed command and column 1 speed feedback.
                speedCommand.Capacity = numberOfdata;
                speedFeedback.Capacity = numberOfdata;
                for (var i = 0; i < numberOfdata; ++i)
                {
                    speedCommand.Add(readBuffer[i, 0]);
                    speedFeedback.Add(readBuffer[i, 1]);
                }
            }

            // The converter gets the current run number before turning readBuffer into the gain
            // and phase buffers that drawGraph copies into the panel series.
            graphDataConverter_.MeasurementCount = numberOfMeasurement;
            graphDataConverter_.ToGraphData(readBuffer, ref amplGraphDataBuffer_, ref phaseGraphDataBuffer_);
            drawGraph();

            // Blocks the UI thread for 200 ms after drawing, before the next run is started or the
            // measurement is ended.
            System.Threading.Thread.Sleep(200);

            // After the last configured run FFT response is stopped and the timer stays off;
            // otherwise the counters and data flag are reset and acquisition starts again.
            if (numberOfMeasurement == ds.MeasuringTimes)
            {
                usb.DebugLogging("drawGraph " + numberOfMeasurement.ToString());
                FftResponceStop();
            } 
            else
            {
                usb.DebugLogging("Re Measure " + numberOfMeasurement.ToString());
                // 変数初期化
                numberOfReceived = 0;
                // These must be zeroed before restarting because FftDataReceive adds to
                // numberOfReceived and numberOfNodata rather than setting them.
                numberOfNodata = 0;
                usb.FftResponceDataFlg = 0;

                // FFT応答開始
                try
                {
                    // If the restart fails with a USB exception, an error box is shown and the
                    // window closes, leaving the timer stopped.
                    usb.FftResponceStart(Usb.Usb.SeriesTypes.VPH);
                }
                catch (UsbException)
                {
                    usb.DebugLogging("測定再開失敗 " + numberOfMeasurement.ToString());
                    MessageBoxW(IntPtr.Zero, MEASUREMENT_END, COMMON_DIALOGTITLE, 0x00000010U | 0x00002000U);
                    myClose();
                    return;
                }

                // windowのタイマー有効化(DataReceptionTimerTick引っかかるので)
                DataReceptionTimer.Start();
            }
        }

        /// <summary>
        /// ログ出力(テキストボックス＆ファイル)
        /// </summary>
        /// <param name="text">出力文字列</param>
        /// <param name="textBoxOutput">ログのテキストボックスへの表示ON/OFF</param>
        private void writeLog(String text, bool textBoxOutput = true)
        {
            // Each entry is timestamped; the text box shows it only when textBoxOutput is true,
            // while logData always collects it.
            if (textBoxOutput)
            {
                logSet.Text += DateTime.Now.ToString() + "\t" + text + "\r\n";
                logSet.ScrollToEnd();
            }
            logData += DateTime.Now.ToString() + "\t" + text + "\r\n";
        }

        /// <summary>
        /// Same as writeLog with text box output always on; its single string parameter matches the
        /// Progress&lt;string&gt; callback used by the timer tick.
        /// </summary>
        private void writeLog2(String text)
        {
            logSet.Text += DateTime.Now.ToString() + "\t" + text + "\r\n";
            logSet.ScrollToEnd();
            logData += DateTime.Now.ToString() + "\t" + text + "\r\n";
        }

        /// <summary>
        /// ログ画面クリア
        /// </summary>
        private void logClear()
        {
            // Clears only the visible text; logData keeps every entry.
            logSet.Text = "";
        }

        /// <summary>
        /// コマンドフィードバックの分析周波数チェック
        /// </summary>
        /// <returns>結果
        /// 　true :処理続行
        /// 　false:処理中断
        /// </returns>
        private bool CheckDeviceInformation()
        {
            bool bRet;

            bRet = false;

            try
            {
                // Processing continues only if both the device's analysis frequency and motor type
                // match the window's values; a USB exception counts as a match, so a communication
                // error does not block processing.
                if (analysisFreq == usb.ReciveAnalysisFrequency() &&
                    motorType == usb.MotorType(Usb.Usb.SeriesTypes.VPH))
                {
                    bRet = true;
                }
                else
                {
                    bRet = false;
                }
            }
            catch (UsbException)
            {
                // USB通信エラーの時は処理を続ける
                bRet = true;
            }
            return bRet;
        }

        /// <summary>
        /// 分析周波数チェック
        /// </summary>
        /// <returns>結果
        /// 　true :処理続行
        /// 　false:処理中断
        /// </returns>
        private bool CheckAnalysisFrequency()
        {
            int freq;
            freq = usb.ReciveAnalysisFrequency();
            // A matching frequency lets the caller proceed; a mismatch asks the user first, and
            // Cancel stops with no change.
            if (freq == analysisFreq)
            {
                // 分析周波数が同じ
                return true;
            }
            else
            {
                // 分析周波数が異なる
                // 測定周波数レンジのコンボボックスを修正
                if (ShowMessage(CHECK_MEASURING_FREQ_WARNING, MessageBoxButton.OKCancel, MessageBoxImage.Exclamation) == MessageBoxResult.Cancel)
                {
                    // 処理中断
                    return false;
                }
                // After OK the window adopts the device frequency, rebuilds the frequency range
                // combo box and clears the graphs, yet still returns false so the caller stops
                // this time.
                analysisFreq = freq;
                CreateMeasurementFrequencyComboBox(freq);
                ClearGraph();
                return false;
            }
        }

        /// <summary>
        /// グラフを初期化する。
        /// </summary>
        private void ClearGraph()
        {
            // グラフのデータを消す
            ampGraphData.Clean();
            phGraphData.Clean();
            numberOfNodata = 0;
            // Clearing the per-run list empties the slots that the timer tick fills by run number.
            freqRspMesDataList.Clear();

            // カーソルの表示を消す
            bool cursorVisible = false;
            // Both cursors are hidden in the data set and on both panels, so syncCursorDisplay and
            // redraws do not show old positions.
            ds.CursorData.CursorValidA = cursorVisible;
            amplitudePanel.GetCursor(0).Visible = cursorVisible;
            phasePanel.GetCursor(0).Visible = cursorVisible;
            ds.CursorData.CursorValidB = cursorVisible;
            amplitudePanel.GetCursor(1).Visible = cursorVisible;
            phasePanel.GetCursor(1).Visible = cursorVisible;

            // 画面を再描画する
            drawGraph();
        }

        /// <summary>
        /// グラフ描画
        /// </summary>
        private void drawGraph()
        {
            drawAmpGraph();
            // The phase panel is only refreshed in gain-and-phase mode; otherwise its series keeps
            // whatever it last held.
            if (ds.GraphType == FrequencyResponseMeasurementDataSet.GraphTypes.GraphAmplitudePhase)
            {
                drawPhGraph();
            }
        }

        /// <summary>
        /// ゲイン線図描画
        /// </summary>
        private void drawAmpGraph()
        {
            if (ampGraphData == null)
            {
                return;
            }
            // The series is emptied before refilling so each draw shows only the current buffer.
            ampGraphData.Clean();

            // Without a buffer, or before the first valid FFT data, the panel is drawn empty and
            // the scale is left untouched.
            if ((amplGraphDataBuffer_ == null) || (!isFftDataValid))
            {
                amplitudePanel.Draw();
                return;
            }

            // After copying, the Y scale and scroll bar are computed from the new points.
            foreach (double val in amplGraphDataBuffer_)
            {
                ampGraphData.Add(val);
            }

            // スクロールバー設定
            setAmpScrollSpan();

            // ゲイン線図描画
            amplitudePanel.Draw();
        }

        /// <summary>
        /// 位相線図描画
        /// </summary>
        private void drawPhGraph()
        {
            if (phGraphData == null)
            {
                return;
            }
            // The phase series is rebuilt the same way as the gain series, then scaled by
            // setPhScrollSpan.
            phGraphData.Clean();

            if ((phaseGraphDataBuffer_ == null) || (!isFftDataValid))
            {
                phasePanel.Draw();
                return;
            }

            foreach (double val in phaseGraphDataBuffer_)
            {
                phGraphData.Add(val);
            }

            // スクロールバーの設定
            setPhScrollSpan();

            // 位相線図
            phasePanel.Draw();
        }

        /// <summary>
        /// グラフパネル再描画
        /// </summary>
        private void RedrawGraphPanel()
        {
            // Redraws panels without reloading data; cursor changes use this so the converted
            // buffers are not copied again.
            amplitudePanel.Draw();
            if (ds.GraphType == FrequencyResponseMeasurementDataSet.GraphTypes.GraphAmplitudePhase)
            {
                phasePanel.Draw();
            }
        }

        /// <summary>
        /// ゲイン線図のスケールとスクロールバーを設定する。
        /// </summary>
        private void setAmpScrollSpan()
        {
            // Start values chosen so the first compared point replaces both bounds.
            double minVal = 1e+20;
            double maxVal = -1e+20;

            // The scan begins at index 1, so the first point's gain never affects the range; with
            // fewer than two points the bounds stay at their start values and the range is
            // negative.
            for (int i = 1; i < ampGraphData.Count; i++)
            {
                double val = ampGraphData[i].Y;
                if (minVal > val)
                {
                    minVal = val;
                }
                if (maxVal < val)
                {
                    maxVal = val;
                }
            }
            double range = maxVal - minVal;

            // Auto scale widens each side by INIT_PEAK_RANGE times the range at ratio 1.0; e.g.
            // min -20, max 10 gives range 30, and the sides grow by 30 times INIT_PEAK_RANGE. A
            // flat curve keeps the exact min and max.
            if (ds.IsAutoScale)
            {
                if (range <= 0.0)
                {
                    ampYScale.SetScaleAndScroll(minVal, maxVal, 1.0, amplitudeScrollBar);
                    return;
                }
                ampYScale.SetScaleAndScroll(minVal - INIT_PEAK_RANGE * range, maxVal + INIT_PEAK_RANGE * range, 1.0, amplitudeScrollBar);
                return;
            }

            // Manual scale uses ampYScaleSpan() divided by 1.1 times the range as the ratio; e.g.
            // a span value of 66 and range 30 gives 66 / 33 = 2.0.
            double span = 1.1 * range;
            if (span > 0.0)
            {
                double ratio = ampYScaleSpan() / span;
                ampYScale.SetScaleAndScroll(minVal - INIT_PEAK_RANGE * range, maxVal + INIT_PEAK_RANGE * range, ratio, amplitudeScrollBar);
                return;
            }

            // スクロール無効
            amplitudeScrollBar.ViewportSize = 1.0;
            // Reached when the range is zero or negative, for example with one point; the scroll
            // bar gets a viewport of 1 and a minimum above its maximum.
            amplitudeScrollBar.Minimum = 1.0;
            amplitudeScrollBar.Maximum = -1.0;
        }

        /// <summary>
        /// 位相線図のスケールとスクロールバーを設定する。
        /// </summary>
        private void setPhScrollSpan()
        {
            if (ds.IsAutoPhase)
            {
                // Auto phase always shows -180 to 180 degrees at ratio 1.
                phYScale.SetScaleAndScroll(-180.0, 180.0, 1.0, phaseScrollBar);
                return;
            }

            // The ratio is phYScaleSpan() over the full 360 degrees times 4; e.g. 90 gives 90 /
            // 360 = 0.25, times 4 = 1.0.
            double ratio = phYScaleSpan() / 360.0;
            ratio *= 4.0;
            phYScale.SetScaleAndScroll(-180.0, 180.0, ratio, phaseScrollBar);
        }

        /// <summary>
        /// グラフデータ最大値を参照しスケールを再設定する。
        /// </summary>
        private void resetAmpGraphScale()
        {
            setAmpScrollSpan();
        }

        /// <summary>
        /// グラフデータの最大値を参照して位相線図のスケールを再設定する。
        /// </summary>
        private void resetPhGraphScale()
        {
            setPhScrollSpan();
        }

        /// <summary>
        /// GraphDataConverterのオブジェクトを解放する。
        /// </summary>
        private void DisposeGraphDataConverter()
        {
            // The field is set to null after Dispose so a later call does nothing.
            if (graphDataConverter_ != null)
            {
                graphDataConverter_.Dispose();
                graphDataConverter_ = null;
            }
        }
        #endregion

        #region イベントハンドラ

        /// <summary>
        ///  カーソルAを設定対象にする
        /// </summary>
        /// <param name="sender">オブジェクト</param>
        /// <param name="e">引数</param>
        private void cursorASelectionButton_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // The peak-range lines (gain cursors 2 and 3) are hidden before switching, and
            // syncCursorDisplay then repositions A and B from their stored frequencies.
            peakRangeVisOff();

            cursor.SelectionChangeA();
            syncCursorDisplay();
        }

        /// <summary>
        /// カーソルBを設定対象にする
        /// </summary>
        /// <param name="sender">オブジェクト</param>
        /// <param name="e">引数</param>
        private void cursorBSelectionButton_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            peakRangeVisOff();

            cursor.SelectionChangeB();
            syncCursorDisplay();
        }

        /// <summary>
        /// カーソルを1データ分左に動かす。
        /// </summary>
        /// <param name="sender">オブジェクト</param>
        /// <param name="e">引数</param>
        private void leftMovementButton_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            peakRangeVisOff();

            moveCursor(-1);
        }

        /// <summary>
        /// カーソルを1データ分右に動かす。
        /// </summary>
        /// <param name="sender">オブジェクト</param>
        /// <param name="e">引数</param>
        private void rightMovementButton_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            peakRangeVisOff();

            moveCursor(1);
        }

        /// <summary>
        /// ゲイン線図のデータを位相線図の表示切替
        /// </summary>
        /// <param name="sender">オブジェクト</param>
        /// <param name="e">引数</param>
        private void toggleButtonPeakSet_Click(object sender, RoutedEventArgs e)
        {
            peakRangeVisOff();
            // Only hides the range lines and redraws; the button's checked state is read later,
            // when GraphMouseLeftButtonDown handles a click.
            RedrawGraphPanel();
        }

        /// <summary>
        /// カーソル表示を非表示
        /// </summary>
        private void peakRangeVisOff()
        {
            // Gain panel cursors 2 and 3 mark the lower and upper edges of the peak search window.
            GraphCursor minLine = amplitudePanel.GetCursor(2);
            GraphCursor maxLine = amplitudePanel.GetCursor(3);

            minLine.Visible = false;
            maxLine.Visible = false;
        }

        /// <summary>
        /// カーソル表示
        /// </summary>
        private void peakRangeVisOn()
        {
            GraphCursor minLine = amplitudePanel.GetCursor(2);
            GraphCursor maxLine = amplitudePanel.GetCursor(3);

            minLine.Visible = true;
            maxLine.Visible = true;

        }

        #region Graph

        /// <summary>
        /// グラフ左クリック発生時のイベントハンドラ
        /// </summary>
        /// <param name="sender">イベントを発生させたオブジェクト</param>
        /// <param name="e">イベントで渡された引数</param>
        private void GraphMouseLeftButtonDown(object sender, GraphEventArgs e)
        {
            GraphPanel graph = sender as GraphPanel;

            // Clicks are ignored while a measurement is running or before any gain data exists.
            if (isRun)
            {
                return;
            }
            if (ampGraphData.Count <= 0)
            {
                return;
            }

            // 伝達関数の
            // カーソルAが選択されていたら0（ゲイン線図の0番目）
            // カーソルBが選択されていたら1（ゲイン線図の1番目）
            int cursorIndex = 0;
            // Only cursor A (index 0) or B (index 1) can be placed; with no cursor selected the
            // click does nothing.
            switch (cursor.SelectedCursor)
            {
                case selectedCursorTypes.selectedCursorA:
                    cursorIndex = 0;
                    break;
                case selectedCursorTypes.selectedCursorB:
                    cursorIndex = 1;
                    break;
                default:
                    return;
            }

            // クリックした位置に一番近い設定周波数の値をそのカーソルの値とする
            GraphCursor ca = graph.GetCursor(cursorIndex);
            Dp2 clickedPoint = getLinerXPoint(ca, e.DeviceLocation);

            Dp2 fd = new Dp2();//amp
            Dp2 fd2 = new Dp2();//phase

            // Peak mode searches frameSwitch_FrequencyRange decades on each side of the clicked
            // frequency; e.g. a click at 100 Hz with 0.1 gives 10^1.9 ≈ 79.4 Hz to 10^2.1 ≈ 125.9
            // Hz.
            if (toggleButtonPeakSet.IsChecked == true)
            {
                double rangeDataLog = GRAPH_SETTING.frameSwitch_FrequencyRange;

                double wkLog = Math.Log10(clickedPoint.X);
                double minXlog = wkLog - rangeDataLog;
                double maxXlog = wkLog + rangeDataLog;

                double minX = Math.Pow(10, minXlog);
                double maxX = Math.Pow(10, maxXlog);

                GraphCursor minLine = amplitudePanel.GetCursor(2);
                GraphCursor maxLine = amplitudePanel.GetCursor(3);
                minLine.Location = cursorLocation(new Dp2(minX, 0));
                maxLine.Location = cursorLocation(new Dp2(maxX, 0));
                minLine.Visible = true;
                maxLine.Visible = true;

                Dp2[] rangeData = getRangeDataPoint(minX, maxX);

                // If no sample lies in the window, the cursors stay where they were while the
                // range lines remain shown.
                if (rangeData.Count() == 0)
                {
                    return;
                }
                // Finds the first index holding the greatest gain in the window.
                double rangeMaxVal = rangeData[0].Y;
                int rangeMaxValIndex = 0;
                for (int j = 0; j < rangeData.Count(); j++)
                {
                    if (rangeData[j].Y > rangeMaxVal)
                    {
                        rangeMaxVal = rangeData[j].Y;
                        rangeMaxValIndex = j;
                    }
                }

                //最大振幅値と同じ値（本来起こりうるのか）のindexのみ取得
                List<int> maxValIndex = new List<int>();
                // Collects every index whose gain equals that maximum exactly.
                for (int j = 0; j < rangeData.Count(); j++)
                {
                    if (rangeData[j].Y == rangeData[rangeMaxValIndex].Y)
                    {
                        maxValIndex.Add(j);
                    }
                }

                //indexの数が1より大きかったら、xの差が一番小さいものを最大ピークとすする
                if (maxValIndex.Count() > 1)
                {
                    // Ties are broken by the smallest frequency distance from the click; on equal
                    // distance the earlier sample wins because only a strictly smaller distance
                    // replaces it.
                    List<double> xDist = new List<double>();
                    for (int j = 0; j < maxValIndex.Count(); j++)
                    {
                        xDist.Add(Math.Abs(clickedPoint.X - rangeData[maxValIndex[j]].X));
                    }
                    double xDistMinVal = xDist[0];
                    int minValIndex = 0;
                    for (int j = 0; j < xDist.Count(); j++)
                    {
                        if (xDist[j] < xDistMinVal)
                        {
                            xDistMinVal = xDist[j];
                            minValIndex = j;
                        }
                    }
                    rangeMaxValIndex = maxValIndex[minValIndex];
                }



                //取得したindexから番目のYの値を取得
                fd = rangeData[rangeMaxValIndex];
                // The phase point is taken at the same frequency index so both panels' cursors
                // share one frequency.
                int idIndex = ampGraphData.GetIndexFromX(rangeData[rangeMaxValIndex].X);
                fd2 = phGraphData[idIndex];
            }
            else
            {
                // 一致する点のインデックスを調べる
                int index = ampGraphData.GetIndexFromX(clickedPoint.X);
                // Normal mode snaps to the sample that GetIndexFromX returns for the clicked X,
                // and the phase cursor uses that same index.
                fd = ampGraphData[index];

                // 位相線図に格納された値の取得
                int index2 = ampGraphData.GetIndexFromX(clickedPoint.X);
                fd2 = phGraphData[index2];
            }

            // 新しいxの値に更新する
            amplitudePanel.GetCursor(cursorIndex).Location = cursorLocation(fd);

            // 位相線図に格納された値を取得する
            phasePanel.GetCursor(cursorIndex).Location = cursorLocation(fd2);

            // 画面に表示更新 
            double[] cursorPosition = new double[3];
            // Values are stored as gain, phase, frequency; syncCursorDisplay later reads the
            // frequency back from row 2 of this layout.
            cursorPosition[0] = fd.Y;
            cursorPosition[1] = fd2.Y;
            cursorPosition[2] = fd.X;
            ds.CursorData.CursorSetValues(cursorIndex, cursorPosition);

            // 再描画する
            RedrawGraphPanel();
        }

        private Dp2[] getRangeDataPoint(double minX, double maxX)
        {
            // The indices from GetIndexFromX are moved inward so every returned point lies inside
            // [minX, maxX]: a start below minX steps up by one and an end above maxX steps down by
            // one.
            int minIndex = ampGraphData.GetIndexFromX(minX);
            if (ampGraphData[minIndex].X < minX)
            {
                minIndex++;
            }
            int maxIndex = ampGraphData.GetIndexFromX(maxX);
            if (ampGraphData[maxIndex].X > maxX)
            {
                maxIndex--;
            }

            // The array length is maxIndex - minIndex + 1; e.g. indices 12 to 17 give 6 points, in
            // ascending order.
            Dp2[] point = new Dp2[maxIndex + 1 - minIndex];

            for (int i = minIndex; i <= maxIndex; i++)
            {
                point[i - minIndex] = ampGraphData[i];
            }
            return point;
        }


        /// <summary>
        /// カーソルの設定変更操作直後などのイベントハンドラ
        /// </summary>
        private void syncCursorDisplay()
        {
            //グラフが初期化されたら呼ばれなくておｋ
            if (phasePanel.GetCursor(0) == null || amplitudePanel.GetCursor(0) == null)
            {
                return;
            }

            // With no gain data both cursors are invalidated and the selection cleared, so later
            // clicks are ignored until data arrives.
            if (ampGraphData.Count <= 0)
            {
                // ゲイン線図がなければカーソルを非表示
                ds.CursorData.CursorValidA = false;
                ds.CursorData.CursorValidB = false;
                cursor.SelectedCursor = selectedCursorTypes.selectedCursorNone;
                RedrawGraphPanel();
                return;
            }

            // カーソルの位置を取得
            double[,] cursorPosition;
            // Rows hold gain, phase and frequency; columns 0 and 1 are cursors A and B.
            ds.CursorData.CursorGetAllValues(out cursorPosition);

            // カーソルの表示・非表示
            amplitudePanel.GetCursor(0).Visible = ds.CursorData.CursorValidA;

            // カーソルAの周波数からカーソルの値を求める
            Dp2 fd;

            if (ds.CursorData.CursorValidA)
            {
                // The gain is recomputed from the stored frequency so the cursor follows newly
                // drawn data rather than an old value.
                fd = getDataPoint(ampGraphData, cursorPosition[2, 0]);
                cursorPosition[0, 0] = fd.Y;
                amplitudePanel.GetCursor(0).Location = cursorLocation(fd);
            }

            amplitudePanel.GetCursor(1).Visible = ds.CursorData.CursorValidB;
            if (ds.CursorData.CursorValidB)
            {
                fd = getDataPoint(ampGraphData, cursorPosition[2, 1]);
                cursorPosition[0, 1] = fd.Y;
                amplitudePanel.GetCursor(1).Location = cursorLocation(fd);
            }
            phasePanel.GetCursor(0).Visible = ds.CursorData.CursorValidA;
            if (ds.CursorData.CursorValidA)
            {
                //log型からデータポイントです。
                fd = getDataPoint(phGraphData, cursorPosition[2, 0]);
                // Phase values are looked up from the same stored frequency, keeping both panels
                // aligned.
                cursorPosition[1, 0] = fd.Y;
                phasePanel.GetCursor(0).Location = cursorLocation(fd);
            }
            phasePanel.GetCursor(1).Visible = ds.CursorData.CursorValidB;
            if (ds.CursorData.CursorValidB)
            {
                fd = getDataPoint(phGraphData, cursorPosition[2, 1]);
                cursorPosition[1, 1] = fd.Y;
                phasePanel.GetCursor(1).Location = cursorLocation(fd);
            }

            // The updated gain and phase values are written back so the displayed cursor readings
            // match the current curves.
            ds.CursorData.CursorSetAllValues(cursorPosition);

            RedrawGraphPanel();
        }
        #endregion

        #region ピーク検知

        /// <summary>
        /// MultiDeltaDataをPointリストに変換
        /// </summary>
        /// <param name="multiDeltaData">MultiDeltaData</param>
        /// <returns>Pointリスト</returns>
        private List<Dp2> MultiDeltaDataToPointList(MultiDeltaData multiDeltaData)
        {
            // Copies each element by index into a new list; the source series is not changed.
            List<Dp2> result = new List<Dp2>();

            for (int i = 0; i < multiDeltaData.Count; ++i)
            {
                result.Add(multiDeltaData[i]);
            }

            return result;
        }

        #region SetMultiPeakAmpList関連

        /// <summary>
        /// SetMultiPeakAmpList:閾値法
        /// </summary>
        /// <param name="peakStdLevel">取得するピークの基準レベル</param>
        private void SetStdMultiPeakAmpList(double peakStdLevel = 0)
        {
            // ピーク安定度を超えるデータの出力
            writeLog("ピーク基準レベルを超えるデータ", false);

            // ピーク基準レベルを超えるデータのみ格納
            for (int i = 0; i < ampGraphData.Count; i++)
            {
                // Every sample above the level is appended, not just local maxima; gain and phase
                // entries share one index, and the lists must already be cleared by the caller.
                if (ampGraphData[i].Y > peakStdLevel)
                {
                    peakAmpList.Add(ampGraphData[i]);
                    peakPhList.Add(phGraphData[i]);
                    writeLog(ampGraphData[i].X.ToString("0.000") + "[Hz]," + ampGraphData[i].Y.ToString("0.000") + "[dB]," + phGraphData[i].Y.ToString("0.000") + "[deg]", false);
                }
            }
        }

        /// <summary>
        /// SetMultiPeakAmpList:平滑化微分法
        /// </summary>
        /// <param name="peakStdLevel">取得するピークの基準レベル</param> 
        private void SetSDMultiPeakAmpList(double peakStdLevel = 0)
        {
            // q sets both the derivative window and the neighbourhood searched for the largest
            // sample around a turning point.
            int q = AT_TUNE_DETECTION_SETTING.q;

            if (ampGraphData.Count < q)
            {
                return;
            }

            // 一回前の微分値の符号
            int signTempZ = -1; // -1:マイナス 1:プラス 0:0
            // 微分値が0の個数
            int doublingTempC = 0;// 0:0になったことがない,それ以外：0になった個数

            writeLog("ピークデータ（平滑化微分）", false);


            // (a-1)からa=1-q-Lの微分値までが取得可能
            for (int i = q - 1; i < ampGraphData.Count - q; i++)
            {
                // The derivative estimate sums j times (y[i+j] - y[i-j]) for j from 0 to q-1; e.g.
                // q = 3 gives (y[i+1] - y[i-1]) + 2(y[i+2] - y[i-2]). Starting at q-1 and stopping
                // before Count - q keeps every index in range.
                double tempDiff = 0; // 計算中の微分値
                int j;
                for (j = 0; j < q; ++j)
                {
                    // 微分値の計算
                    tempDiff += (ampGraphData[i + j].Y - ampGraphData[i - j].Y) * j;
                }

                // 微分値の符号
                var signTemp = signTempZ; // 一つ前の微分値の記憶
                // The previous sign is kept so a change from rising or flat to falling can be
                // found.
                signTempZ = Math.Sign(tempDiff);

                // 微分値が0以外のとき単純に大きい値を格納
                if (signTempZ == 1)
                {
                    // Rising resets the flat-run count.
                    doublingTempC = 0;
                }
                else if (signTempZ == 0)
                {
                    // Each flat derivative extends the flat run used to place a peak in its
                    // middle.
                    doublingTempC++;
                }
                // 符号がマイナスから
                else if (signTemp == -1)// 負からプラス or 負から0
                {
                    // Falling after falling is no peak. Falling after rising sets the candidate at
                    // i - 1, and falling after a flat run sets it mid-run; e.g. 4 flat values seen
                    // at i = 20 give 20 - 2 - 2 = 16.
                    doublingTempC = 0;
                }
                else
                {
                    // 一つ前の微分値が0のとき
                    if (signTemp == 0)
                    {
                        // 微分値が0になった真ん中の値の位置*
                        j = i - 2 - doublingTempC / 2;

                    }
                    // プラス同士
                    else
                    {
                        // 一個前の値の位置*
                        j = i - 1;
                    }

                    //ピーク値の判定と格納*
                    //ピークのインデックス
                    int peakIndex = Math.Max(j, 0);

                    // peakIndex前後q個のうち最大値をピークとする
                    for (int k = Math.Max(0, j - q); k <= (j + q); ++k)
                    {
                        // The candidate moves to the highest sample within q on each side, clamped
                        // at 0 below; after the level test i jumps ahead by q so one peak is not
                        // reported twice.
                        if (ampGraphData[k].Y > ampGraphData[peakIndex].Y)
                        {
                            peakIndex = k;
                        }
                    }


                    // ピーク値の判定
                    if (ampGraphData[peakIndex].Y > peakStdLevel)
                    {
                        // ピーク値格納
                        peakAmpList.Add(ampGraphData[peakIndex]);
                        // The phase entry is taken at the same index so the gain and phase peak
                        // lists stay paired.
                        peakPhList.Add(phGraphData[peakIndex]);
                        writeLog(ampGraphData[peakIndex].X.ToString("0.000") + "[Hz]," + ampGraphData[peakIndex].Y.ToString("0.000") + "[dB]," + phGraphData[peakIndex].Y.ToString("0.000") + "[deg]", false);
                    }

                    // (a+1)+q-Lまで早送り
                    i += q;
                }
            }
        }

        /// <summary>
        /// SetMultiPeakAmpList:極値取得関数
        /// </summary>
        /// <param name="peakStdLevel">取得するピークの基準レベル</param>
        private void SetPeakAmpList(double peakStdLevel = 0)
        {
            // ピックアップしたピークグラフデータをクリア
            peakAmpList.Clear();
            // Both lists are cleared because the detection methods only append.
            peakPhList.Clear();

            //初期値かそうじゃないか
            if (ampGraphData.Count == 0)
            {
                // With no gain data the derived values below keep their previous contents.
                return;
            }

            // 微分平滑化法
            // 閾値法
            switch (AT_TUNE_DETECTION_SETTING.value)
            {
                // Setting 0 selects the threshold method; any other value selects smoothed
                // derivative, which is called without peakStdLevel and so uses its default of 0.
                case 0:
                    SetStdMultiPeakAmpList(peakStdLevel);
                    break;
                case 1:
                default:
                    SetSDMultiPeakAmpList();
                    break;
            }


            //位相反転周波数
            phaseInversionFreq = GetPhaseInversionFreq(phGraphData);

            //多慣性系の係数
            multiInertiaCount = GetMultiInertiaSystem(phGraphData, INVALID_JUDGMENT_RANGE, phaseInversionFreq);
            // The inertia count is logged to the text box, while the full peak lists are only
            // written to logData.
            writeLog("多慣性系の系数:" + multiInertiaCount, true);

            //応答周波数
            responsFreq = getResponsFreq2(-45.0, -90.0);
            writeLog("応答周波数:" + responsFreq + "[Hz]", true);
            writeLog("位相反転周波数:" + phaseInversionFreq + "[Hz]",true);

            //ピーク有効周波数を低い方から数えて抜き出す関数
            GetPeakList(GetMinFreq(ampGraphData, -10.0), 10000.0, 5, INIT_PEAK_RANGE);//(算出開始周波数からのtop5)

            //位相一定判断周波数時点のゲインの平均値と標準偏差
            double ampPhaseConFreqAvg = GetMinFreq(phGraphData, -45.0);
            // Gain mean and standard deviation cover 0 Hz up to the first frequency where phase is
            // -45 degrees or below; GetMinFreq returns 0 when phase never gets there.
            List<double> tmpList = GetRangeList(ampGraphData, 0.0, ampPhaseConFreqAvg);
            ampAverage = tmpList.Average();
            ampStdev = tmpList.Stdev();
            writeLog("平均値:" + ampAverage + "[dB]", false);
            writeLog("標準偏差:" + ampStdev + "[dB]", false);
        }

        /// <summary>
        /// 対数での±の周波数を取得
        /// </summary>
        /// <param name="centerFreq">基準周波数</param>
        /// <param name="minFreq">下限周波数</param>
        /// <param name="maxFreq">上限周波数</param>
        /// <param name="logRnage">上下に算出する周波数の範囲</param>
        private void GetLogRangeFreq(double centerFreq, out double minFreq, out double maxFreq, double logRnage = 0.01)
        {
            // Example: centre 100 Hz with logRnage 0.05 gives 10^1.95 ≈ 89.1 Hz and 10^2.05 ≈
            // 112.2 Hz.
            double centerFreqLog = Math.Log10(centerFreq);
            double minFreqLog = centerFreqLog - logRnage;
            double maxFreqLog = centerFreqLog + logRnage;

            minFreq = Math.Pow(10, minFreqLog);
            maxFreq = Math.Pow(10, maxFreqLog);
        }

        /// <summary>
        /// 同じ方向性のピークを除去しデータ数を減らす
        /// </summary>
        private void GetPeakList(double searchMinFreq = 0, double searchMaxFreq = 10000.0, int topCount = 5, double invalidLogRange = 0.05)
        {
            // tempList starts as the same list object as peakAmpList, so the next removals change
            // peakAmpList until tempList is replaced by the sorted copy. The last detected peak is
            // removed first, then points outside the search range.
            List<Dp2> tempList = peakAmpList;
            List<Dp2> tempPeakList = new List<Dp2>();
            List<Dp2> tempPhList = new List<Dp2>();

            if (peakAmpList.Count == 0)
            {
                return;
            }

            // 最終行を削除(==0)
            tempList.Remove(peakAmpList[peakAmpList.Count - 1]);

            // muの内側にあるものだけ残す
            tempList.RemoveAll((Dp2 f) => { return f.X < searchMinFreq || searchMaxFreq < f.X; });

            // ゲインの高い順に並び替え
            tempList = tempList.OrderByDescending(p => p.Y).ToList();

            // 並び替えのチェック
            writeLog("ゲインが高い順のデータ", false);
            // The phase partner is found by exact frequency match in peakPhList; with no match
            // Find gives a default point whose Y is 0.
            for (int i = 0; i < tempList.Count; ++i)
            {
                Dp2 tempP = peakPhList.Find((p) => p.X == tempList[i].X);
                writeLog(tempList[i].X.ToString("0.000") + "[Hz]," + tempList[i].Y.ToString("0.000") + "[dB]," + tempP.Y.ToString("0.000") + "[deg]", false);
            }

            // ループ終了条件：listの要素なしになったらループを抜ける
            while (tempList.Count != 0)
            {
                // ゲインが高いのを一個送る(代表データとして)
                tempPeakList.Add(tempList[0]);

                // 代表データから+-invalidLogRange分の値を算出(=無効範囲)
                double invalidFreqMin;
                // The highest remaining peak is kept and every point within invalidLogRange
                // decades of it, itself included, is removed; e.g. keeping 100 Hz with 0.05 drops
                // 89.1 to 112.2 Hz. The loop ends because each pass removes at least the kept
                // point.
                double invalidFreqMax;
                GetLogRangeFreq(tempList[0].X, out invalidFreqMin, out invalidFreqMax, invalidLogRange);

                // 無効範囲を削除( RemoveAll function = 条件で一気に削除)
                tempList.RemoveAll((Dp2 f) => { return invalidFreqMin <= f.X && f.X <= invalidFreqMax; });
            }

            tempList = new List<Dp2>(tempPeakList);
            tempPeakList.Clear();
            writeLog("上位のデータ", true);
            // tempCount caps the output at topCount; e.g. 8 kept peaks and topCount 5 give the
            // first 5 in descending gain order.
            int tempCount = topCount < tempList.Count ? topCount : tempList.Count;
            for (int i = 0; i < tempList.Count; ++i)
            {
                Dp2 tempP = peakPhList.Find((p) => p.X == tempList[i].X);
                tempPeakList.Add(tempList[i]);
                tempPhList.Add(tempP);

                writeLog(tempPeakList[i].X.ToString("0.000") + "[Hz]," + tempPeakList[i].Y.ToString("0.000") + "[dB]," + tempPhList[i].Y.ToString("0.000") + "[deg]", true);

                // topCount行で終了

                --tempCount;
                if (tempCount == 0)
                {
                    break;
                }
            }

            // The new lists replace the peak lists, paired by index, with gain in descending
            // order.
            peakAmpList.Clear();
            peakPhList.Clear();
            peakAmpList = tempPeakList;
            peakPhList = tempPhList;
        }

        /// <summary>
        /// 位相が0を超えた一番最初のゲインを抽出(defaultで-3dB)
        /// </summary>
        /// <param name="list">位相データ</param>
        /// <returns>周波数を返却</returns>
        private double GetMinAmpFreq(List<Dp2> list, double minVal = -3)
        {
            // Returns the frequency of the first point at or below minVal, scanning from the
            // lowest index, or -1 if no point qualifies.
            for (int i = 0; i < list.Count; ++i)
            {
                if (list[i].Y <= minVal)
                {
                    return list[i].X;
                }
            }
            return -1;
        }

        /// <summary>
        /// 負荷係数からやって欲しくないステップアップ数を算定
        /// </summary>
        /// <param name="lv">負荷係数</param>
        /// <param name="fbFilterOrder">フィードバックフィルタ次数</param>
        /// <param name="fbFilterFreq">フィードバックフィルタ周波数</param>
        /// <returns>やって欲しくないステップアップ数</returns>
        private int GetLvUpVal(int lv, int fbFilterOrder, int fbFilterFreq)
        {
            int gmOrder = 0;
            // tempVal is lv / (2 × fbFilterFreq) when the filter order equals 0, else lv /
            // fbFilterFreq; e.g. lv 50, order 1, freq 1000 gives 0.05.
            var tempVal = ((fbFilterOrder == gmOrder) ? (double)lv / (fbFilterFreq * 2) : (double)lv / fbFilterFreq);
            int result;
            int[] gmFil = { 200, 100, REFLECTION_WAIT_TIME, 10 };
            // Bands pick a multiplier: up to 0.01 uses 200, up to 0.1 uses 100, up to 1 uses
            // REFLECTION_WAIT_TIME, larger uses 10; e.g. 0.05 × 100 = 5.
            if (tempVal <= 0.01)
            {
                result = (int)UnitUtility.ToRoundUp(tempVal * gmFil[0], 0);
            }
            else if (tempVal <= 0.1)
            {
                result = (int)UnitUtility.ToRoundUp(tempVal * gmFil[1], 0);
            }
            else if (tempVal <= 1)
            {
                result = (int)UnitUtility.ToRoundUp(tempVal * gmFil[2], 0);
            }
            else
            {
                result = (int)UnitUtility.ToRoundUp(tempVal * gmFil[3], 0);
            }

            // The result never goes below 1.
            if (result < 1)
            {
                result = 1;
            }

            return result;
        }

        /// <summary>
        /// judgmentValより下の値の時の一番初めの周波数取得
        /// </summary>
        /// <param name="data">グラフデータ</param>
        /// <param name="judgmentVal">判定値はAmp線図を参照すること</param>
        /// <returns>一番初めの周波数</returns>
        private double GetMinFreq(MultiDeltaData data, double judgmentVal)
        {
            // The series is copied into a point list so LINQ First can search it.
            List<Dp2> pointList = new List<Dp2>();
            for (int i = 0; i < data.Count; ++i)
            {
                Dp2 data2 = new Dp2(data[i].X, data[i].Y);
                pointList.Add(data2);
            }

            Dp2 point = new Dp2();
            try
            {
                // First throws when no point is at or below judgmentVal; that is caught and 0 is
                // returned, so 0 means not found.
                point = pointList.First((Dp2 p) => { return p.Y <= judgmentVal; });
            }
            catch (Exception)
            {
                return 0;
            }

            return point.X;
        }

        /// <summary>
        /// 多慣性系の判定
        /// </summary>
        /// <param name="phList">位相リスト</param>
        /// <param name="invalidPercentWidth">判定無効範囲[%]</param>
        /// <param name="phaseInversionFreq">位相反転周波数</param>
        /// <returns>多慣性系の系数</returns>
        private int GetMultiInertiaSystem(MultiDeltaData phList, double invalidPercentWidth, double phaseInversionFreq)
        {
            // The count starts at 1 and rises by one for each phase jump found.
            int multiInertiaCount = 1;
            int multiStartIndex = int.MinValue;
            double multiEndPh = -45.0;
            double multiInertialPh = 180.0;
            double invalidRange = double.MinValue;
            // Scanning stops below phaseInversionFreq reduced by invalidPercentWidth percent; e.g.
            // 500 Hz with 10 gives 450 Hz.
            double poleDecisionInhibitionRange = phaseInversionFreq * ((100.0 - invalidPercentWidth) * 0.01);
            // multiInertiaFreq is rebuilt on each call and gets the frequency of every detected
            // jump.
            multiInertiaFreq = new List<double>();

            for (int i = 0; i < phList.Count; ++i)
            {
                //極の判別を行わない領域は行わない
                if (phList[i].X >= poleDecisionInhibitionRange)
                {
                    // Returns the running count once the scan reaches the cut-off frequency.
                    return multiInertiaCount;
                }

                //判定無効の範囲
                if (!(phList[i].X < invalidRange))
                {
                    //判定部
                    //多慣性系のみ位相が大きく変化
                    //位相が-45を最初に下回ったときを判断材料
                    //位相が何かの拍子に-45下回った時の事も考慮
                    //現在のデータが-45を下回ったとき
                    if (multiEndPh > phList[i].Y)
                    {
                        // A sample below -45 degrees arms the next index; if the phase then
                        // changes by 180 degrees or more, the jump is counted and points up to
                        // invalidPercentWidth percent above it are skipped, e.g. 200 Hz with 10
                        // skips below 220 Hz.
                        multiStartIndex = i + 1;
                    }
                    //最初に-45を下回った要素番号の後の要素番号かつ現在のデータが
                    //「前のデータとの差」が180度以上か
                    if (i == multiStartIndex)
                    {
                        if (Math.Abs(phList[i].Y - phList[i - 1].Y) >= multiInertialPh)
                        {
                            multiInertiaFreq.Add(phList[i].X);

                            //無効の範囲をここから更に広げて次の更新を行う
                            invalidRange = phList[i].X * ((invalidPercentWidth + 100.0) * 0.01);

                            //データ件数の更新
                            ++multiInertiaCount;

                            writeLog("前回値：" + phList[i - 1].Y + "[deg]", false);
                            writeLog("今回値：" + phList[i].Y + "[deg]", false);
                            writeLog(multiInertiaCount + "慣性：" + phList[i].X + "[Hz]", true);
                        }
                    }
                }
            }

            // Reached only when no point reaches the cut-off frequency.
            return 0;
        }

        /// <summary>
        /// 位相反転周波数
        /// </summary>
        /// <param name="phList">Phaseリスト</param>
        /// <returns>位相が反転したときの最初の周波数</returns>
        private double GetPhaseInversionFreq(MultiDeltaData phList)
        {
            // A sample in [-180, -170] arms the next index; if that next sample lies in [150, 180]
            // the phase has wrapped and its frequency is returned, e.g. -175 at 300 Hz then 170 at
            // 310 Hz returns 310.
            double lout_deg = -180; // 位相の反転判定 下限
            double upper_deg = -170; // 位相の反転判定 上限
            double phaseBorderMin = 150; // 位相判定 下限
            double phaseBorderMax = 180; // 位相判定 上限

            // 位相判定土台が有効かどうか//フラグ
            int jdJiaseStart = int.MinValue;

            for (int i = 0; i < phList.Count; ++i)
            {
                // 判定土台の有効判
                if (lout_deg <= phList[i].Y)
                {
                    if (phList[i].Y <= upper_deg)
                    {
                        // 判定土台
                        jdJiaseStart = i + 1;
                    }
                }
                if (i == jdJiaseStart)
                {
                    // 判定部
                    if (phaseBorderMin <= phList[i].Y)
                    {
                        if (phList[i].Y <= phaseBorderMax)
                        {
                            return phList[i].X;
                        }
                    }
                }
            }
            // 0 means no wrap was found anywhere in the series.
            return 0;
        }

        #endregion

        #endregion

        #endregion
    }
}
