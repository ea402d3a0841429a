/*
 * Part of the SMT view model that turns buffered measurement samples into chart series and tallies
 * per-cycle results. UpdateOscData chooses the live or paused sample list and finds a window start
 * from either the cycle indices or the scroll position. It thins samples with CalcCountUp, fills
 * the FastLine series, and returns scale factors plus a position clamped by PositionLimit.
 * Checkseq walks new samples through a state machine driven by two I/O channels, collecting load
 * squares, torque extremes and deviation ranges, and hands each finished cycle to CalcLoad and
 * SetData. TrimmingData keeps every stored index valid when old samples are dropped. The file also
 * declares localized captions and the nested data and enum types.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Forms.DataVisualization.Charting;
using System.Windows.Media;
using System.Linq;
using System.Collections.ObjectModel;
using ZalroRo.Application.Xml;
using ZalroRo.Application.Windows;
using ZalroRo.Application.Windows.ViewModel;
using ZalroRo.Application.Usb;
using ZalroRo.Common.Utility;
using ZalroRo.Common.Mvvm;
using ZalroRo.Common.Command;
using ZalroRo.Common.Graph;
using ZalroRo.Common.Data;
using ZalroRo.Common.Xml;
using ZalroRo.Service;
using ZalroRo.Service.IOData;
using ZalroRo.Service.UnitSystem;
using ZalroRo.Service.OscTest;
using ZalroRo.Service.Oscilloscope;
using ZalroRo.Service.Status;
using ZalroRo.SystemCommon;
using ZalroRo.Common.Graph.Lib;
using ZalroRo.Application.Data;
using ZalroRo.DataEditingSoftware.WindowSettings;
using ZalroRo.DataEditingSoftware.WindowSettings.Wizard;
using ZalroRo.DeviceControlTask;
using ZalroRo.GraphDataConverter;
using ZalroRo.DeviceControls;
using ZalroRo.Service.Parameter;

namespace ZalroRo.DataEditingSoftware.ViewModels.SMT
{
    /// <summary>
    /// SMTViewModelクラス
    /// </summary>
    public partial class SMTViewModel : ViewModelBase
    {
        /// <summary>
        /// 画面更新処理
        /// </summary>
        /// <param name="series"></param>
        /// <param name="oscpos"></param>
        /// <returns></returns>
        public double[] UpdateOscData(Series[] series, double oscpos)
        {
            // Scratch value, reused first for an offset counted in samples and then for each
            // point's X coordinate in time units.
            double simpleposcalc;
            // Visible time span parsed from the selected time option. For example, "0.5" with
            // DataResolution 0.001 makes size 500 below.
            double zoomRange = double.Parse(Timeswitch[TimeIndex]);
            // Each scale is the selected full-scale value divided by TrqlevelMAX, converting raw
            // levels to units of that axis.
            double speedscale = double.Parse(Scaleswitch[SpdIndex]) / TrqlevelMAX;
            double trqscale = double.Parse(Scaleswitch[TrqIndex]) / TrqlevelMAX;
            double Devscale = double.Parse(Scaleswitch[DevIndex]) / TrqlevelMAX;

            // ch2scale multiplies the third data channel. It starts as the second ChannelList
            // entry's display maximum over MaxDeviation, then is multiplied by trqscale /
            // Devscale, which puts that channel on the torque axis it shares with series 1.
            double ch2scale = ChannelList[1].ActualMeasuringTarget.DisplayMaxValue / MaxDeviation;
            ch2scale = trqscale / Devscale * ch2scale;

            // Number of samples that fit the visible span. CalcCountUp turns it into the stride
            // used to thin them.
            int size = (int)(zoomRange / DataResolution);
            int count = CalcCountUp(size);
            MultiDeltaDataList Dataarray;

            //draw波形捨象用
            
            for (int x = 0; x < series.Length; x++)
            {
                // New Series objects replace whatever the caller's array held, so earlier points
                // are discarded. The array needs at least three entries, and four in positioning
                // mode, where series[3] receives the end marker.
                series[x] = new Series();
                series[x].ChartType = SeriesChartType.FastLine;
                series[x].Color = OscColors[x];
            }
            // Series 1 and 2 (torque and the rescaled third channel) use the secondary Y axis.
            // Series 0 and 3 stay on the primary axis.
            series[1].YAxisType = AxisType.Secondary;
            series[2].YAxisType = AxisType.Secondary;

            // trimcount grows by the number of samples TrimmingData removes from the front of the
            // live list. The paused snapshot carries its own count.
            long trimcounttemp = trimcount;
            
            // While paused, drawing uses the frozen MeasuringDataListPause snapshot instead of the
            // live list.
            if (MeasuringDataListPause == null)
            {
                Dataarray = MeasuringDataList;
            }
            else
            {
                Dataarray = MeasuringDataListPause;
                trimcounttemp = pausetrimcount;
            }

            // Positioning mode draws one cycle, with X measured from that cycle's start index. The
            // else branch draws the time axis, with X taken from absolute sample times.
            if (OscPositioningDraw)
            {
                // A pending clear request, or no completed cycle yet, leaves the series empty for
                // this pass and consumes the clear flag.
                if (oscclear||AllDatalist.Count==0)
                {
                    oscclear = false;
                }
                else
                {
                    int tempstart = startindexpublic;
                    int tempend = endindexpublic;

                    // A pausestartindex other than -1 means a paused cycle range was recorded, and
                    // that range replaces the live one.
                    if (pausestartindex != -1)
                    {
                        tempstart = pausestartindex;
                        tempend = pauseendindex;
                    }

                    // Caps the window so it never spans more samples than the list holds.
                    if (Dataarray[0].Count <= size) { size = Dataarray[0].Count - 1; }

                    int opcount = 0;
                    int oscstartindex;

                    // While measuring live, the view follows the end of the current cycle.
                    // Otherwise the requested scroll position picks the start.
                    if (IsMeasuring && MeasuringDataListPause == null)
                    {
                        //wizard計測中で一時停止でない場合
                        if (OffsetIndex!=0)
                        {
                            // OffsetIndex moves the window back from the cycle end in quarter-span
                            // steps. Example: zoomRange 0.4, OffsetIndex 2 and resolution 0.001
                            // give 200 samples, so drawing starts 200 samples before tempend and
                            // opcount is the cycle length minus 200.
                            simpleposcalc=zoomRange*OffsetIndex/4d/ DataResolution; //最終位置から表示しているデータの最大範囲まで
                            oscstartindex = tempend - (int)simpleposcalc;
                            opcount = (int)(tempend -tempstart+1- simpleposcalc);
                            // If the shift reaches past the buffer start, drawing begins at sample
                            // 0. opcount becomes -tempstart so X is still measured from the cycle
                            // start.
                            if (oscstartindex <= 0)
                            {
                                oscstartindex = 0;
                                opcount = -tempstart;
                            }
                        }
                        else
                        {
                            // With no offset, drawing starts at the cycle start and opcount stays
                            // 0.
                            oscstartindex = tempstart;
                        }
                    }
                    else
                    {
                        // PositionSet forces the view back to the cycle start, and a negative
                        // position is also pulled up to zero. PositionLimit then clamps the upper
                        // end.
                        if (PositionSet)
                        {
                            oscpos = 0;
                        }
                        else if (oscpos < 0)
                        {
                            oscpos = 0;
                        }

                        oscpos = PositionLimit(oscpos);

                        // Converts the time offset into a sample offset from the cycle start. For
                        // example, 0.25 at resolution 0.001 starts 250 samples after tempstart.
                        opcount = (int)(oscpos / DataResolution);
                        oscstartindex = tempstart+opcount; //首描き開始位置
                    }

                    int oscendindex = oscstartindex + size;
                    int modulus;

                    // When thinning, the start snaps down to a multiple of the stride and then
                    // moves back by trimcount mod stride. The drawn samples therefore stay on the
                    // same absolute positions after trimming. Example: stride 4, trim 6, start 103
                    // gives 100, then 98, and absolute index 98 + 6 = 104 is a multiple of 4.
                    if (count != 1)
                    {
                        modulus = 0;
                        if (trimcounttemp != 0)
                        {
                            modulus = (int)(trimcounttemp % (count));
                        }
                        oscstartindex = oscstartindex / count * (count);
                        oscstartindex -= modulus;
                    }

                    // Two extra strides past the window carry the line to the right edge. The end
                    // is then capped at the sample count.
                    oscendindex += count * 2;
                    if (oscendindex > Dataarray[0].Count)
                    {
                        oscendindex = Dataarray[0].Count;
                    }

                    // Each point advances the sample index and opcount by the same stride, so X
                    // grows by DataResolution * count per point.
                    for (int x = oscstartindex; x < oscendindex; x += count)
                    {
                        simpleposcalc = DataResolution * opcount;
                        series[0].Points.AddXY(simpleposcalc, Dataarray[0].GetMeasureData(x));
                        series[1].Points.AddXY(simpleposcalc, Dataarray[1].GetMeasureData(x));
                        series[2].Points.AddXY(simpleposcalc, Dataarray[2].GetMeasureData(x) * ch2scale);
                        opcount += count;
                    }

                    // X of the cycle's last sample. It places the end marker and the follow
                    // position.
                    simpleposcalc = (tempend - tempstart + 1) * DataResolution;

                    // Skipped while the end index is still 0. Otherwise a vertical line is drawn
                    // through two points at the int extremes times speedscale, so it spans the
                    // axis.
                    if (tempend != 0)
                    {//波形の終わりを示す、赤ライン
                        series[3].Points.AddXY(simpleposcalc, int.MaxValue * speedscale);
                        series[3].Points.AddXY(simpleposcalc, int.MinValue * speedscale);
                    }
                    // While measuring live, the returned position is the start of the offset
                    // window, or 0 when OffsetIndex is 0, and PositionLimit is not applied.
                    if (IsMeasuring && MeasuringDataListPause == null)
                    {
                        double tempval = 0;
                        if (OffsetIndex != 0)
                        {
                            tempval = simpleposcalc-zoomRange*OffsetIndex/4d;
                        }
                        oscpos = tempval;
                    }
                    else
                    {
                        oscpos = PositionLimit(oscpos);
                    }
                }
                // Consumes the redraw request that Checkseq raises when a cycle completes.
                OscPosDrawRequest = false;
            }
            else
            {//時間軸試験車画面取得

                // In time-axis mode, a clear request or a missing list leaves the series empty.
                if (oscclear|| Dataarray==null)
                {
                    oscclear = false;
                }
                else
                {
                    // dataCount starts as the full count and may be narrowed to the window end
                    // below.
                    int dataCount = Dataarray[0].Count;
                    // Since && binds tighter than ||, this is true for live or PositionSet while
                    // not paused, or for a pending pauseupdate alone. In those cases the newest
                    // size samples are shown.
                    if ((IsMeasuring || PositionSet)&& MeasuringDataListPause==null || pauseupdate)
                    {
                        OscCount = (int)((long)(Dataarray[0].Count - size)); //開始位置は最後から
                        if (OscCount < 0)
                        {
                            OscCount = 0;
                        }
                    }
                    else
                    {
                        // The scroll time becomes an absolute sample number, and subtracting
                        // trimmed samples gives the buffer index. Example: 12.0 s at resolution
                        // 0.01 with trimcount 300 gives 1200 - 300 = 900.
                        long startCount = (long)(oscpos / DataResolution);//数える
                        startCount -= trimcounttemp;
                        // A window that would run past the newest sample slides back so that it
                        // ends there.
                        if (startCount + size > dataCount)
                        {//終わり位置から求めた開始位置が配列吹き飛ぶ場合
                            startCount = dataCount - size;
                        }
                        OscCount = (int)startCount;
                        if (OscCount < 0)
                        {
                            OscCount = 0;
                        }
                        // Here dataCount becomes the window end rather than the whole list.
                        dataCount = OscCount + size;
                    }

                    // Same stride alignment as in positioning mode, so the thinned points do not
                    // shift as the trim count changes.
                    if (count != 1)
                    {
                        int modulus = 0;
                        if (trimcounttemp != 0)
                        {
                            modulus = (int)(trimcounttemp % count);
                        }
                        OscCount = OscCount / count * count;
                        OscCount -= modulus;
                    }

                    // Extends two strides past the window, capped at the list length.
                    dataCount += count*2;
                    if (dataCount > Dataarray[0].Count)
                    {
                        dataCount = Dataarray[0].Count;
                    }
                    // Adding the trim count back makes X the sample's position counted from before
                    // any trimming, so the time axis does not jump when old data is removed.
                    TimeCount = OscCount + trimcounttemp;
                    while (OscCount < dataCount)
                    {
                        simpleposcalc = DataResolution * (TimeCount);
                        series[0].Points.AddXY(simpleposcalc, Dataarray[0].GetMeasureData(OscCount));
                        series[1].Points.AddXY(simpleposcalc, Dataarray[1].GetMeasureData(OscCount));
                        series[2].Points.AddXY(simpleposcalc, Dataarray[2].GetMeasureData(OscCount) * ch2scale);

                        TimeCount += count;
                        OscCount += count;
                    }
                   
                    // In follow mode the position is pushed to the largest allowed value, and both
                    // pauseupdate and the redraw request are consumed.
                    if ((IsMeasuring || PositionSet)&& MeasuringDataListPause==null || pauseupdate)
                    {
                        oscpos = PositionLimit(double.MaxValue);
                        pauseupdate = false;
                        OscPosDrawRequest = false;
                    }
                    else
                    {
                        oscpos = PositionLimit(oscpos);
                    }
                }
            }

            // An empty result still gets one origin point on series 0 to 2.
            if (series[0].Points.Count == 0)
            {
                series[0].Points.AddXY(0, 0);
                series[1].Points.AddXY(0, 0);
                series[2].Points.AddXY(0, 0);
            }

            // PositionSet acts once and is cleared on every call.
            PositionSet = false;
            // Returned in this order: ch2scale, clamped position, speed scale, torque scale.
            // Callers read the values by index.
            return (new double[] { ch2scale, oscpos, speedscale, trqscale });
        }

        /// <summary>
        /// 実データ数から間引きに必要な数を求める
        /// </summary>
        /// <param name="size">実データ数</param>
        /// <returns>間引き目安　1で切り捨て無し</returns>
        private int CalcCountUp(int size)
        {
            // Samples are not thinned unless size exceeds EEPROM_TO_RAM_OFFSET. Above that,
            // integer division by 2500 sets the stride; for example, size 10000 gives 4, drawing
            // about 2500 points.
            int count = 1;
            if (size > EEPROM_TO_RAM_OFFSET)
            {
                count = size / 2500;
            }
            return (count);
        }

        /// <summary>
        /// OscPositionをリミット
        /// </summary>
        /// <param name="position">希望位置</param>
        /// <returns></returns>
        public double PositionLimit(double position)
        {
            // Without a live list, 0 is returned and currentPosition is left unchanged.
            if (MeasuringDataList == null)
            {
                return 0;
            }

            MultiDeltaDataList Dataarray;
            long trimcounttemp = trimcount;
            int starttemp = startindexpublic;
            // A paused snapshot supplies its own trim count and cycle start.
            if (MeasuringDataListPause == null)
            {
                Dataarray = MeasuringDataList;
            }
            else
            {
                Dataarray = MeasuringDataListPause;
                trimcounttemp = pausetrimcount;
                starttemp = pausestartindex;
            }

            double timesec = double.Parse(Timeswitch[TimeIndex]);
            double DRes = DataResolution;

            // Positioning mode allows from 0 up to the time from the cycle start to the buffer end
            // minus one span. Example: 3000 samples, start 1000, resolution 0.001 and span 0.5
            // give a maximum of 1.5.
            if (OscPositioningDraw)
            {
                double overx = ((Dataarray[0].Count) - starttemp) * DRes;
                double minx = 0;

                if (position < minx)
                {
                    position = minx;
                }
                else if (overx - timesec < position)
                {
                    position = overx - timesec;
                    // A buffer shorter than one span after the cycle start would give a negative
                    // bound, so it collapses to 0.
                    if (position < 0)
                    {
                        position = 0;
                    }
                }
                // With no completed cycle, the position is always 0.
                if (AllDatalist.Count==0)
                {
                    position = 0;
                }
            }
            else
            {
                // In time-axis mode, overx is the end time of the newest sample counting trimmed
                // ones, and the upper bound is overx minus the span.
                double overx = DRes * (Dataarray[0].Count + trimcounttemp);
                double minx = overx - timesec;

                // Once data exceeds one span, the lower bound becomes overx minus TrqStopMAX, but
                // not below 0. Otherwise it stays overx minus the span, which is then zero or
                // negative. Example: overx 20, span 0.5, TrqStopMAX 10 gives the range 10 to 19.5.
                if (minx > 0)
                {
                    minx = overx - TrqStopMAX;
                    if (minx < 0)
                    {
                        minx = 0;
                    }
                }

                // The upper bound is checked first, so if the bounds cross, the position ends at
                // the upper bound.
                if (overx - timesec < position)
                {
                    position = overx - timesec;
                }
                else if (position < minx)
                {
                    position = minx;
                }
            }

            // Rounded to four decimals, half away from zero, and stored in currentPosition as well
            // as returned.
            currentPosition = Math.Round(position, 4, MidpointRounding.AwayFromZero);
            
            return (currentPosition);
            
        }

        /// <summary>
        /// バーの動く割合を求める
        /// </summary>
        /// <param name="axis"></param>
        /// <returns></returns>
        public double CalcRate(Axis axis)
        {
            // Axis units per pixel across the current view. For example, a 0.5 s view over 250
            // pixels gives 0.002.
            double min = axis.ScaleView.ViewMinimum;
            double max = axis.ScaleView.ViewMaximum;
            double minpix = axis.ValueToPixelPosition(min);
            double maxpix = axis.ValueToPixelPosition(max);
            double width = max - min;
            return (width / (maxpix - minpix));
        }

        /// <summary>
        /// 外部から停止が入ったときのために計測停止処理をする
        /// </summary>
        private void CheckStopMeasurement()
        {
            // When this condition holds, the cycle state is reset, the measurement status is
            // turned off, settings and tabs are re-enabled, the watch is stopped, and the stopped
            // handler runs with null arguments.
            if ((this.measuringTask_ != null && this.measuringTask_.IsRunning) || !usb.IsOpen)
            {
                buttonselect = -1;
                Flagreset();//完了判定用のフラグリセット
                MeasurementStatusToOff();
                SettingEnable = true;
                SwitchBoxTabEnabled = true;
                WatchStop();
                OnMeasuringStopped(null, null);
            }
        }

        /// <summary>
        /// アラーム内容のキャプションを設定する
        /// </summary>
        /// <returns></returns>
        private string AbnormalStopCaption()
        {
            // Reads one word from value RAM at address 600. Zero yields an empty caption.
            int noalram = usb.ReadWordData(Usb.DeviceTypes.VALUE_RAM, 600);
            string abnoItem;
            if (noalram == 0)
            {
                abnoItem = "";
            }
            else
            {
                // Codes up to 999 print as three decimal digits, so 16 becomes "AL.016". Larger
                // codes print in hex with a dot before the last digit, so 1000 (3E8) becomes
                // "AL.3E.8".
                if (noalram <= 999)
                {
                    abnoItem = noalram.ToString("000");
                }
                else
                {
                    abnoItem = noalram.ToString("X");
                    abnoItem = abnoItem.Insert(abnoItem.Length - 1, ".");

                }
                abnoItem = "AL." + abnoItem;
            }
            return (abnoItem);
        }

        /// <summary>
        /// 負荷計算に必要なトルク二乗の加算に使用するPVPチェック
        /// </summary>
        /// <param name="trq"></param>
        private void UpDateLoadSum(double trq)
        {
            // Squares the channel-1 sample at the shared index, which is the same sample every
            // caller passes. CalcLoad later turns loadsum / loadcnt into an RMS value.
            trq = MeasuringDataList[1].GetMeasureData(index);
            loadsum += (trq * trq);
            loadcnt++;
        }

        /// <summary>
        /// 最大最小トルク取得
        /// </summary>
        /// <param name="trq"></param>
        private void UpDateTrqMaxMin(double trq)
        {
            // SetData resets trqmax to double.MinValue and trqmin to double.MaxValue, so the first
            // sample after a reset sets both.
            if (trq > trqmax)
            {
                trqmax = trq;
            }
            if (trq < trqmin)
            {
                trqmin = trq;
            }
        }

        /// <summary>
        /// MoveDown用トルク取得
        /// </summary>
        /// <param name="trq"></param>
        private void UpDateLoadSumMaxMin(double trq)
        {
            // Used in the two moving states, where each sample counts toward both the RMS sum and
            // the torque range.
            UpDateLoadSum(trq);
            UpDateTrqMaxMin(trq);
        }

        /// <summary>
        /// 計測データのシーケンスを判定し、負荷・トルク・動座回数を集計する
        /// </summary>
        private void Checkseq()
        {
            // Resumes from the saved index and seq on each call, so only samples added since the
            // last call are processed. Each inner loop either consumes samples or changes seq and
            // breaks; the outer loop ends when index reaches the sample count. An early return
            // happens only when SetData reports the end of the run.
            while (index < MeasuringDataList[0].Count)
            {
                switch (seq)
                {
                    case 0://AWorktime
                        while (index < MeasuringDataList[0].Count)
                        {
                            // State 0 collects load until I/O channel 1 reads 0. It then moves to
                            // state 1 without consuming that sample.
                            if (MeasuringIODataList[1].GetMeasureData(index) == 0)
                            {//開始待ち
                                seq++;
                                break;
                            }
                            UpDateLoadSum(MeasuringDataList[1].GetMeasureData(index));
                            index++;
                        }
                        break;

                    case 1://AdownTiming
                        while (index < MeasuringDataList[0].Count)
                        {
                            // When I/O channel 1 returns to 1, a cycle starts here. The previous
                            // cycle's load is closed by CalcLoad, and if lastdata is set, SetData
                            // finishes the run and returns false.
                            if (MeasuringIODataList[1].GetMeasureData(index) == 1)
                            {
                                startindex = index;
                                CalcLoad();
                                if (lastdata)
                                {
                                    if (!SetData())//最終データ処理
                                    {
                                        return;
                                    }
                                }
                                wareflag = false;
                                // In positioning mode a redraw is requested for the new cycle,
                                // unless paused or no cycle exists yet.
                                if (OscPositioningDraw)
                                {
                                    if (AllDatalist.Count != 0 && MeasuringDataListPause == null)
                                    {
                                        OscPosDrawRequest = true;
                                    }
                                }
                                seq++;
                                break;
                            }
                            // Each fall of I/O channel 0 to 0 adds one to waretimes. wareflag
                            // stays set until channel 0 returns to 1, so one low stretch counts
                            // once; for example, the sequence 1,0,0,1,0 counts 2.
                            if (!wareflag)
                            {
                                if (MeasuringIODataList[0].GetMeasureData(index) == 0)
                                {//ワーク間開始
                                    wareflag = true;
                                    waretimes++;
                                }
                            }
                            else
                            {
                                if (MeasuringIODataList[0].GetMeasureData(index) == 1)
                                {//ダウン中帰還
                                    wareflag = false;
                                }
                            }
                            // The third channel's extremes form the range shown next to waretimes.
                            // They reset to int.MinValue and int.MaxValue when state 3 ends a
                            // cycle.
                            double PD = MeasuringDataList[2].GetMeasureData(index);
                            if (PD > posdevmax)
                            {
                                posdevmax = PD;
                            }
                            if (PD < posdevmin)
                            {
                                posdevmin = PD;
                            }
                            UpDateLoadSum(MeasuringDataList[1].GetMeasureData(index));
                            index++;
                        }
                        break;

                    case 2://ADownMove
                        while (index < MeasuringDataList[0].Count)
                        {
                            // State 2 ends when I/O channel 0 drops to 0, moving to state 3.
                            // Before the first full cycle, channel 1 going to 0 sends the machine
                            // to state 50 instead.
                            if (MeasuringIODataList[0].GetMeasureData(index) == 0)
                            {
                                seq++;
                                break;
                            }
                            if (!firstflag && MeasuringIODataList[1].GetMeasureData(index) == 0)
                            {
                                seq = 50;
                                break;
                            }
                            UpDateLoadSumMaxMin(MeasuringDataList[1].GetMeasureData(index));
                            index++;
                        }
                        break;

                    case 3://ADowndo
                        while (index < MeasuringDataList[0].Count)
                        {
                            if (MeasuringIODataList[0].GetMeasureData(index) == 1)
                            {
                                // State 3 ends when channel 0 returns to 1. The cycle bounds are
                                // published for drawing and that sample's torque is counted.
                                endindex = index;
                                startindexpublic = startindex;
                                endindexpublic = endindex;
                                UpDateTrqMaxMin(MeasuringDataList[1].GetMeasureData(index));
                                // The first completed cycle only sets firstflag, so its data never
                                // reaches SetData.
                                if (!firstflag) { firstflag = true; }
                                else
                                {
                                    if (!SetData())//最初のデータは捨てる
                                    {
                                        return;
                                    }
                                }
                                // Returns to state 0 with the per-cycle counters cleared. index is
                                // not advanced, so state 0 re-examines this same sample.
                                seq = 0;
                                waretimes = 0;
                                posdevmax = int.MinValue;
                                posdevmin = int.MaxValue;
                                break;
                            }
                            UpDateLoadSumMaxMin(MeasuringDataList[1].GetMeasureData(index));
                            index++;
                        }
                        break;

                    case 50://AWorkwait
                        while (index < MeasuringDataList[0].Count)
                        {
                            if (MeasuringIODataList[1].GetMeasureData(index) == 1)
                            {
                                // State 50 waits for channel 1 to return to 1, then restarts at
                                // state 2 with firstflag set, so the next state 3 end does call
                                // SetData.
                                startindex = index;
                                firstflag = true;
                                seq = 2;
                                break;
                            }
                            UpDateLoadSum(MeasuringDataList[1].GetMeasureData(index));
                            index++;
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// 一定の個数を超えた古いデータを削除する
        /// </summary>
        private void TrimmingData()
        {
            // Both lists are trimmed with OscDataMaxCount, but only the change in
            // MeasuringDataList's channel-0 count is measured. That negative change shifts every
            // stored index so each keeps pointing at the same sample; any new index field must be
            // shifted here too.
            int oldCount = MeasuringDataList[0].Count;

            MeasuringDataList.TrimOld(OscDataMaxCount);
            MeasuringIODataList.TrimOld(OscDataMaxCount);

            int addCount = MeasuringDataList[0].Count;
            addCount -= oldCount;

            startindex += addCount;  //計測開始位置
            endindex += addCount; //計測終了位置
            index += addCount; //データ歯抜き際数
            startindexpublic += addCount; //グラフ画面側復帰時位置
            endindexpublic += addCount; //グラフ画面側復帰終了位置
            OscCount += addCount;
            // trimcount moves the opposite way. For example, dropping 500 samples lowers index
            // from 2000 to 1500 and raises trimcount by 500.
            trimcount -= addCount; //グラフ画面側捨て数
        }

        /// <summary>
        /// 負荷デベの計算(SD)
        /// </summary>
        private void CalcLoad()
        {
            // The load belongs to the previous check position. When currentIndex is 0 it wraps to
            // the last row (CheckNum - 1).
            int tempIndex = currentIndex - 1;
            if (tempIndex < 0)
            {
                tempIndex = int.Parse(CheckNum) - 1;

                double temp;
                // If that wrapped row's first value does not parse as a number, the sums are
                // discarded and no load is recorded.
                if (!double.TryParse(CheckPositionList[tempIndex].values[0], out temp))
                {//位置データが更新されていない時は計算しない
                    loadcnt = 0;
                    loadsum = 0;
                    return;
                }
            }
            // RMS torque since the last reset. For example, samples 3 and -4 give sqrt(25 / 2) ≈
            // 3.54. The value is appended to the newest AllDatalist row and shown with F2 in
            // column 3.
            double tempval = Math.Sqrt(loadsum / loadcnt);
            AllDatalist[AllDatalist.Count - 1].Add(tempval);
            CheckPositionList[tempIndex].values[3] = tempval.ToString(F2);//負荷デベ
            loadcnt = 0;
            loadsum = 0;
            UpdateList();
        }

        /// <summary>
        /// 画面更新用
        /// </summary>
        private void UpdateList()
        {
            // Reassigns the same collection through null, so the CheckPositionList setter runs
            // twice. Edits to values inside rows do not change the collection itself.
            ObservableCollection<CheckPositiondataset> temp;
            temp = CheckPositionList;
            CheckPositionList = null;
            CheckPositionList = temp;
        }

        /// <summary>
        /// 動座量の描画( Set Displaying the amount of give)
        /// </summary>
        /// <returns></returns>
        private bool SetData()
        {
            // First finishes the newest row, if one exists, and ends the run when lastdata is set.
            // It then starts a new row for the cycle just ended.
            List<double> tempDatalist = new List<double>();
            if (AllDatalist.Count != 0)
            {
                // The newest row normally holds time, trqmin, trqmax and the CalcLoad result, so
                // inserting waretimes at 3 gives time, min, max, count, load. Column 1 shows the
                // count with the deviation range in brackets. Any exception here is ignored and
                // the new row is still added.
                try
                {
                    //動座回数の挿入
                    AllDatalist[AllDatalist.Count - 1].Insert(3, waretimes);
                    int tempIndex = currentIndex - 1;
                    if (tempIndex < 0)
                    {
                        tempIndex = int.Parse(CheckNum) - 1;
                    }
                    CheckPositionList[tempIndex].values[1] = waretimes.ToString(F0) + "(" + posdevmax.ToString() + " ~ " + posdevmin.ToString() + ")";//動座回数
                    SaveChartData();//グラフは最後にロードしているワーク間まで
                    if (lastdata)
                    {
                        // On the last cycle: the button selection is released, display settings
                        // are re-enabled, the one-time draw list is built, a device-run test and
                        // the watch are stopped, and false makes Checkseq return.
                        buttonselect = -1;//最終だからボタン解放
                        lastdata = false;

                        DisPlaySettingEnable = true;
                        MakeOnetimedrawList();
                        UpdateList();

                        if(IsRunningFromDevice())
                        {
                            StopTestOperation();
                        }
                        WatchStop();
                        return false;
                    }
                }
                catch
                {
                    //何もしない
                }
            }
            //以下、初回でない場合は移動量の幅を求める計算
            tempDatalist.Add((endindex - startindex + 1) * DataResolution);//移動格納
            // Movement time counts both end samples. For example, start 100, end 349 at resolution
            // 0.001 gives 0.25, shown with F4 in column 0.
            CheckPositionList[currentIndex].values[0] = tempDatalist[0].ToString(F4);//移動時間

            tempDatalist.Add(trqmin);
            tempDatalist.Add(trqmax);
            // Column 2 shows the torque range as min, the localized dash, then max, each with F1.
            CheckPositionList[currentIndex].values[2] = trqmin.ToString(F1) + MARKSWUNGDASH + trqmax.ToString(F1);//トルク範囲

            AllDatalist.Add(tempDatalist);
            // Clears the extremes so the next cycle starts fresh.
            trqmax = double.MinValue;
            trqmin = double.MaxValue;
            UpdateList();
            currentIndex++;
            // currentIndex cycles through CheckNum rows, and each full pass raises loopcount. When
            // loopcount reaches CheckCount, lastdata is set. For example, CheckNum 3 with
            // CheckCount 2 sets it after the sixth row, and the following cycle start ends the
            // run.
            if (currentIndex == int.Parse(CheckNum))
            {
                currentIndex = 0;
                loopcount++;
                if (loopcount >= int.Parse(CheckCount))
                {
                    loopcount = StartdistanceMIN;
                    lastdata = true;
                }
            }
            return true;
        }

        /// <summary>
        /// トルクストップ検出
        /// </summary>
        public void CheckTrqStop()
        {
            // Requires measuring, the check enabled and at least fftdata samples. Otherwise the
            // armed flag is cleared.
            if (!IsMeasuring || !IsCheckTrqStop || MeasuringDataList == null || MeasuringDataList[0].Count < fftdata)
            {
                trqstopflag = false;
                return;
            }
            // Examines only the newest fftdata samples of channel 1.
            int start = MeasuringDataList[0].Count - fftdata;
            int end = MeasuringDataList[0].Count - 1;

            // TrqStop is refreshed from preTrqStop before parsing, so the threshold used is the
            // value last stored there.
            TrqStop = preTrqStop;

            double stop = double.Parse(TrqStop);
            double tmp;

            int cnt = 0;

            for (int x = start; x <= end; x++)
            {
                tmp = MeasuringDataList[1].GetMeasureData(x);

                // Counts samples whose magnitude reaches the threshold in either direction. With
                // threshold 50, both 50 and -60 count, but 49 does not.
                if (tmp >= stop || tmp <= -stop)
                {
                    cnt++;
                }
            }

            // The first call over the filter width only arms trqstopflag. A second consecutive one
            // force-stops a device-run test. Any call at or under the width disarms it.
            if (cnt > DefFilterWidth)
            {
                if (trqstopflag)
                {
                    if (IsRunningFromDevice())
                    {
                        trqstopflag = false;
                        Stopflag = StopMode.ForceStop;
                        ForceStopExecute();
                        WatchStop();
                    }
                }
                else
                {

                    trqstopflag = true;
                }
            }
            else
            {
                trqstopflag = false;
            }
        }

        /// <summary>
        /// 終了時の、計測停止処理と、強制停止が完了してから閉じる処理
        /// </summary>
        private async void EndWindow()
        {
            // Sets endWindow and polls every 10 ms, yielding the UI thread, until other code
            // clears it. Only then are the instance, the USB countdown and the parameter window
            // released.
            endWindow = true;

            while (endWindow)
            {
                await System.Threading.Tasks.Task.Delay(10);
            }

            DestroyInstance();
            if (usb != null)
            {
                usb.SelfDiagnosisCountDown();
                usb = null;
            }

            //クローズした時に記憶しているパラメータウインドウを閉じる
            if (paramsWin != null)
            {
                paramsWin.Close();
                paramsWin = null;
            }
        }

        /// <summary>
        /// 指定回数終わったらリセットする処理たち
        /// </summary>
        private void Flagreset()
        {
            // Returns the sequence to its start. Accumulators such as loadsum, trqmax and
            // posdevmax are not changed here.
            index = 0;
            currentIndex = 0;
            loopcount = 0;
            startindex = 0;
            endindex = 0;
            seq = 0;
            lastdata = false;
            firstflag = false;
        }

        /// <summary>
        /// ウィザードチェック中HCPオフ時エラーチェック
        /// </summary>
        /// <returns></returns>
        private bool CheckHcp()
        {
            // Checked only when the HCP box is ticked and StartPosIndex is 1. In all other cases
            // the check passes.
            if (!IsCheckedHCP || StartPosIndex != 1)//チェックボックスを押して、指令位置INCを選んだ時のみチェック。
            {
                return true;
            }
            else
            {
                // Because >> binds tighter than &, this tests bit 3 of the word at PNID in value
                // RAM. A clear bit shows an error and blocks the run.
                if ((usb.ReadWordData(Usb.DeviceTypes.VALUE_RAM, PNID) >> 3 & 1) == 0)
                {
                    ShowErrorMessage("WizardCheckCantRunBecauseHCPOff");
                    return false;
                }
                return true;
            }
        }

        /// <summary>
        /// Raises change notifications for both resonance candidate properties so that bindings
        /// read them again.
        /// </summary>
        public void UpdateResonance()
        {
            RaisePropertyChanged(() => ResonanceCandidate);
            RaisePropertyChanged(() => ResonanceTrqCandidate);
        }

        #region const

        /// <summary>
        /// These captions are read once, when the class is initialized, so a later change to the
        /// language settings does not reach them.
        /// </summary>
        private static readonly string TITLE = LanguageXmlSettings.getValue("commonSMTWindow");

        /// <summary>Startボタンのキャプション</summary>
        private static readonly string START = LanguageXmlSettings.getValue("commonStart");

        /// <summary>Stopボタンのキャプション</summary>
        private static readonly string COMMON_STOP = LanguageXmlSettings.getValue("commonStop");

        /// <summary>開始アイコンボタンのキャプション</summary>
        private static readonly string STARTA = LanguageXmlSettings.getValue("commonStartA");

        /// <summary>停止アイコンボタンのキャプション</summary>
        private static readonly string COMMON_STOPA = LanguageXmlSettings.getValue("commonStopA");

        /// <summary>サイクル停止要求時に表示する文字</summary>
        private static readonly string CYCLE_STOP = LanguageXmlSettings.getValue("WizardCheckCycleStopRequest");

        /// <summary>減速停止要求時に表示する文字</summary>
        private static readonly string DECELERATION_STOP = LanguageXmlSettings.getValue("WizardCheckDeceleration");

        /// <summary>強制停止要求時に表示する文字</summary>
        private static readonly string FORCE_STOP = LanguageXmlSettings.getValue("WizardCheckForced");

        /// <summary>Closeボタンのキャプション</summary>
        private static readonly string CLOSE = LanguageXmlSettings.getValue("commonCloseX");

        /// <summary>テスト動作稼働中</summary>
        private static readonly string RUNNING = LanguageXmlSettings.getValue("testOperationStatusRunning");

        /// <summary>テスト動作サイクル停止稼働中</summary>
        private static readonly string CYCLE_RUNNING = LanguageXmlSettings.getValue("testOperationStatusCycleStopRunning");

        /// <summary>テスト動作サイクル停止</summary>
        private static readonly string CYCLE_STOPPED = LanguageXmlSettings.getValue("testOperationStatusCycleStopped");

        /// <summary>テスト動作停止(減速停止)</summary>
        private static readonly string STOP = LanguageXmlSettings.getValue("testOperationStatusStop");

        /// <summary>テスト動作停止要求</summary>
        private static readonly string FORCE_STOPPED = LanguageXmlSettings.getValue("testOperationStatusForcedStop");

        /// <summary>テスト動作USB中断</summary>
        private static readonly string USB_CLOSE = LanguageXmlSettings.getValue("testOperationStatusUsbClose");
        
        /// <summary>
        /// Placed between the minimum and maximum in the torque-range text that SetData writes.
        /// </summary>
        private static readonly string MARKSWUNGDASH = LanguageXmlSettings.getValue("commonMarkSwungDash");

        /// <summary>ノーマルモード直行済み警告メッセージ</summary>
        private static readonly string MESSAGE_SWITCH_NORMAL_MODE = LanguageXmlSettings.getValue("commonSwitchingNormalModeMessage");

        private static readonly string REALTIMEGAIN_SEPARATOR = LanguageXmlSettings.getValue("realTimeGain_Separator");

        private static readonly string SMT_AUTOZST_SS_COMBO = LanguageXmlSettings.getValue("SMTAutoZSTssCombo");
        private static readonly string SMT_AUTOZST_TIME_COMBO = LanguageXmlSettings.getValue("SMTAutoZSTtimeCombo");

        private static readonly string SMT_WINDOW_SIZE_COMBO = LanguageXmlSettings.getValue("SMTWindowSizeCombo");

        private static readonly string MM = LanguageXmlSettings.getValue("settings.common_unit_mm");
        private static readonly string DEG = LanguageXmlSettings.getValue("settings.common_unit_deg");
        private static readonly string PER = LanguageXmlSettings.getValue("commonPercent");
        private static readonly string SEC = LanguageXmlSettings.getValue("commonSec");

        private static readonly string SMT_DEVIATION = LanguageXmlSettings.getValue("SMTDeviation");
        private static readonly string SMT_TARGET_DEVIATION = LanguageXmlSettings.getValue("SMTTargetDeviation");

        private static readonly string SPECIAL_MOTOR_STRING = LanguageXmlSettings.getValue("settings.xxmti_series_specialmotor");

        private static readonly string LINER = "LINER";

        private static readonly string SMT_PAUSE = LanguageXmlSettings.getValue("SMTPause");
        private static readonly string SMT_RESUME = LanguageXmlSettings.getValue("SMTResume");

        private static readonly string WIZARDSEL_SELECT = "WizardSEL_Select";

        private static readonly string COMMON_CANNOT_WRITE_FILE_ERROR = LanguageXmlSettings.getValue("commonCanNotWriteFileErrorMessage");

        private static readonly string SAVE_FILTER_FORMAT = LanguageXmlSettings.getValue("parameterSettingSaveFileFilter");

        /// <summary>
        /// Unlike the entries above, these are plain literals and are not passed through
        /// LanguageXmlSettings here.
        /// </summary>
        private static readonly string P342_1_CANDIDATE = "parameter.A_DISC_candidate_P342.1";
        private static readonly string P604_1_CANDIDATE = "parameter.A_DISC_candidate_P604.1";
        private static readonly string P604_2_CANDIDATE = "parameter.A_DISC_candidate_P604.2";
        private static readonly string SMT_NET_SEL_SCURVE_COMBO = "SMTNetSelScurveCombo";

        #endregion

        /// <summary>
        /// このインスタンスを保持します。
        /// </summary>
        public static SMTViewModel Instance = null;

        #region SMTViewModel独自の型

        public class IOData
        {
            public string Caption { get; set; }
            public string Tooltip { get; set; }
            public string Device_d_address { get; set; }
            public int Read_bit { get; set; }
            public bool Is_Italic { get; set; }
        }

        public class RealTimeData
        {
            public string Caption { get; set; }
            public string Parameter_no { get; set; }
            public int Para_num { get; set; }
            public string PNo { get; set; }
            public bool Updates_fb_filter { get; set; }
            public bool Read_only { get; set; }
            public bool Combo { get; set; }
            public bool Useless { get; set; }
            public bool CheckSync { get; set; }
            public bool LowGain { get; set; }
            public bool Not_gain { get; set; }
            public Visibility Text_Visible { get; set; }
            public Visibility Button_Visible { get; set; }
            public int Start_pos { get; set; }
            public int End_pos { get; set; }
            public double Def_val { get; set; }
            public double Max_val { get; set; }
            public double Min_val { get; set; }
            public double Decimal { get; set; }
            public int DigitNo { get; set; }
            public int DigitNo_start { get; set; }
            public int DigitNo_end { get; set; }
            public int ROM_no { get; set; }
            public int RAM_no { get; set; }
            public int Value { get; set; }
            public int Max_value { get; set; }
            public int Min_value { get; set; }
            public string Unit { get; set; } = "";
            public string Text { get; set; } = "";
            public string Pretext { get; set; } = "";
            public string Candidate { get; set; } = "";
            public bool Enable { get; set; } = true;
            public bool Fix { get; set; } = true;
            public Visibility Combo_Visible { get; set; } = Visibility.Collapsed;
            public Usb.DeviceTypes Type { get; set; }
            public string Message { get; set; }
            public string Digit { get; set; } = "";
        }

        public class InputSignal
        {
            public string Content { get; set; }
            public string Tips { get; set; }
            public bool Checked { get; set; }
            public bool Is_Italic { get; set; }
        }

        public class Posdata
        {
            public int No { get; set; }
            public string Time { get; set; }
            public string Chat { get; set; }
            public string Ptrq { get; set; }
            public string Mtrq { get; set; }
        }

        private class Readdata
        {
            public string Device { get; set; }
            public Usb.DeviceTypes Type { get; set; }
            public int No { get; set; }
            public int Data { get; set; }
        }

        public class Notchdata
        {
            public string Freq { get; set; } = "0";
            public string Width { get; set; } = "0";
            public string Depth { get; set; } = "0";
            public int NotchNo { get; set; } = -1;
        }

        public class NotchFilters
        {
            /// <summary>
            /// NFlockのNo
            /// </summary>
            public int Num { get; set; } = -1;

            /// <summary>
            /// 中心周波数
            /// </summary>
			public int CentralFrequency { get; set; }
            /// <summary>
            /// 帯域幅比
            /// </summary>
            public int BandwidthRatio { get; set; }

            /// <summary>
            /// ノッチ深さ
            /// </summary>
            public int Depth { get; set; }

            /// <summary>
            /// タイプ
            /// </summary>
            public Usb.DeviceTypes DeviceTypes { get; set; }

            /// <summary>
            /// アドレス
            /// </summary>
            public int DeviceAddress { get; set; }

            private int SetParameter_;

            /// <summary>
            /// 設定値を取得、設定
            /// </summary>
            public int SetParameter
            {
                get { return SetParameter_; }
                // Storing the raw value also splits its decimal text into three fields through
                // ResolutValue, using ranges 1 to 4, 5 to 7 and 8 to 9. Setting those fields
                // directly does not update the raw value.
                set
                {
                    SetParameter_ = value;
                    CentralFrequency = StringManipulations.ResolutValue(value.ToString(), 1, 4);
                    BandwidthRatio = StringManipulations.ResolutValue(value.ToString(), 5, 7);
                    Depth = StringManipulations.ResolutValue(value.ToString(), 8, 9);
                }
            }
        }
        #region 試験の動作

        /// <summary>
        /// 計測から強制停止までの流れを表します。
        /// </summary>
        public enum SelfStatus
        {
            /// <summary>
            /// 実行中ではない
            /// </summary>
            NotExecute = 0,

            /// <summary>
            /// 実行中
            /// </summary>
            Run = 1,

            /// <summary>
            /// 停止
            /// </summary>
            Stop = 2,

            /// <summary>
            /// 途中停止
            /// </summary>
            MidwayStop = 11,
        }
        /// <summary>
        /// 試験のストップの流れを表します。
        /// </summary>
        public enum SelfOperation
        {
            /// <summary>
            /// 強制停止
            /// </summary>
            ForceStop = 0,

            /// <summary>
            /// 試験動作中
            /// </summary>
            TestRun = 5,

            /// <summary>
            ///サイクル停止
            /// </summary>
            CycleStop = 998,

            /// <summary>
            ///減速停止
            /// </summary>
            DecelerationStop = 999
        }
        #endregion

        /// <summary>
        /// 開始ボタンの処理状態（再開か新規スタートか）を表します
        /// </summary>
        public enum Restartflag
        {
            /// <summary>
            /// 測定スタート（新規）
            /// </summary>
            Start,

            /// <summary>
            /// パラメータOSC設定の再開
            /// </summary>
            NetStart,

            /// <summary>
            /// パラメータOSC試験車試験後計測ボタン
            /// </summary>
            NetObdeLor,

            /// <summary>
            /// 波形表示域の調整
            /// </summary>
            Adjust,

            /// <summary>
            /// 画面が閉じられた
            /// </summary>
            Close
        }

        /// <summary>
        /// ストップ列挙型
        /// </summary>
        public enum StopMode
        {
            /// <summary>
            /// 減速停止
            /// </summary>
            DecelerationStop = 0,

            /// <summary>
            /// サイクル停止
            /// </summary>
            CycleStop = 1,

            /// <summary>
            /// 強制停止
            /// </summary>
            ForceStop = 2,

            /// <summary>
            /// ストップボタンが押されていない
            /// </summary>
            Nothing = 3
        }

        public enum WindowSize
        {
            /// <summary>
            /// Only XS is given explicitly as 0, so S, M and L follow as 1, 2 and 3.
            /// </summary>
            XS = 0,
            S,
            M,
            L
        }
        #endregion
    }
}
