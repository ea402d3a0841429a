/*
 * Handles the frequency response measurement window's graph cursors, its display and measurement
 * setting controls, validation of its numeric text boxes, and writing results to files. The cursor
 * methods read the shared ampGraphData and phGraphData series, which are indexed together. They
 * store each cursor in ds.CursorData as [amplitude, phase, frequency], place the drawn cursors on
 * a log10 frequency axis through cursorLocation, and then redraw. The text box handlers run on
 * Enter or on lost focus and pass through the InputCheck overloads; accepted values go into ds and
 * into a valid* field, which restores the text when later input is rejected. GetLogFilePath builds
 * timestamped paths that WriteFreqResFile and WriteCsvFile use for output.
 */
using ZalroRo.Common.Mvvm;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.IO;
using System.Xml;
using ZalroRo.Common.Xml;
using ZalroRo.Common.Windows;
using System.Linq;
using System.Xml.Serialization;
using ZalroRo.Common.Graph.Lib;
using ZalroRo.Application.Data;
using IOData = ZalroRo.DataEditingSoftware.IOData;
namespace ZalroRo.Application.Windows
{
    /// <summary>
    /// 周波数応答測定画面
    /// </summary>
    public partial class AutoFrequencyResponseMeasurementWindow : WindowBase
    {
        /// <summary>
        /// Returns the Y values of points whose X lies in [minFreq, maxFreq], bounds included. For
        /// example, X = 10, 20, 30, 40 with range 15–30 yields the Y values at 20 and 30. Empty
        /// data, or a range that holds no points, gives an empty list.
        /// </summary>
        private List<double> GetRangeList(MultiDeltaData data, double minFreq, double maxFreq)
        {
            List<double> list = new List<double>();
            for (int i = 0; i < data.Count; i++)
            {
                // Scanning stops at the first point above maxFreq, so the result is complete only
                // when data is in ascending X order; later points are never examined.
                if (data[i].X > maxFreq)
                {
                    break;
                }
                if (data[i].X >= minFreq)
                {
                    list.Add(data[i].Y);
                }
            }
            return list;
        }
        /// <summary>
        /// カーソル設定（ 最低領域の最高周波数）
        /// </summary>
        private void SetCursorHighestLowerBoundFrequencyArea()
        {
            // Cursor A goes to the highest amplitude point at or above the notch filter's minimum
            // frequency, and cursor B to the data point at index 1.
            double minFrequency = notchFilterVm_.MinFrequency.Model.Value;
            GraphCursor ampCursor = amplitudePanel.GetCursor(0);
            GraphCursor phCursor = phasePanel.GetCursor(0);
            // The search runs from the index GetIndexFromX gives for minFrequency to the end of
            // the data. The strict comparison keeps the first of several equal maxima.
            int startNo = ampGraphData.GetIndexFromX(minFrequency);
            Point highestPoint = ampGraphData[startNo];
            for (int i = startNo; i < ampGraphData.Count; i++)
            {
                Point p = ampGraphData[i];
                if (highestPoint.Y < p.Y)
                {
                    highestPoint = p;
                }
            }
            // The phase point is looked up by the amplitude peak's frequency, so both panels show
            // the cursor at the same frequency.
            Point highestPH = phGraphData[phGraphData.GetIndexFromX(highestPoint.X)];
            // The slot order amplitude, phase, frequency is the layout moveCursor relies on when
            // it reads slot 2 back as the frequency.
            double[] cursorValue = new double[] { highestPoint.Y, highestPH.Y, highestPoint.X };
            ds.CursorData.CursorSetValues(0, cursorValue);
            ampCursor.Location = cursorLocation(highestPoint);
            phCursor.Location = cursorLocation(highestPH);
            RedrawGraphPanel();
            cursor.SelectSingleAB(true, false);
            // Only cursor B's stored values are set from index 1; its drawn location on the panels
            // is not moved here. This step needs at least two data points.
            highestPoint = ampGraphData[1];
            highestPH = phGraphData[1];
            cursorValue[0] = highestPoint.Y;
            cursorValue[1] = highestPH.Y;
            cursorValue[2] = highestPoint.X;
            ds.CursorData.CursorSetValues(1, cursorValue);
            syncCursorDisplay();
        }

        /// <summary>
        /// カーソル設定（ 最高領域の最高周波数）
        /// </summary>
        private void SetCursorHighestResponseFrequencyArea(double cursorSetFreq = 0)
        {
            // peakAmpList and peakPhList are read after this call and are indexed together, so
            // entry n of each describes the same peak.
            SetPeakAmpList(AT_TUNE_DETECTION_SETTING.peakLevel);

            // With no peaks found, both SelectSingleAB flags are set to false and the cursors are
            // left unchanged.
            if (peakAmpList.Count == 0)
            {
                cursor.SelectSingleAB(false, false);
                return;
            }
            GraphCursor ampCursor = amplitudePanel.GetCursor(0);
            GraphCursor phCursor = phasePanel.GetCursor(0);
            double[] cursorValue = new double[3] { 0, 0, 0 };
            int index = 0;

            // A cursorSetFreq of zero or less selects the first peak, and index stays 0 for the
            // drawn cursors. A positive value selects the peak whose X equals it exactly.
            if (cursorSetFreq <= 0)
            {
                cursorValue[0] = peakAmpList[0].Y;
                cursorValue[1] = peakPhList[0].Y;
                cursorValue[2] = peakAmpList[0].X;
            }
            else
            {
                // Matching uses exact double equality. If no peak has that X, FindIndex returns -1
                // and the list indexer throws ArgumentOutOfRangeException.
                index = peakAmpList.FindIndex(f => f.X == cursorSetFreq);
                cursorValue[0] = peakAmpList[index].Y;
                cursorValue[1] = peakPhList[index].Y;
                cursorValue[2] = peakAmpList[index].X;
            }
            ds.CursorData.CursorSetValues(0, cursorValue);

            // The drawn cursor goes to the same peak as the stored cursor values.
            ampCursor.Location = cursorLocation(peakAmpList[index]);
            phCursor.Location = cursorLocation(peakPhList[index]);
            RedrawGraphPanel();
            cursor.SelectSingleAB(true, false);
            syncCursorDisplay();
        }
        /// <summary>
        /// カーソル設定（ 共振周波数領域）
        /// </summary>
        private void SetCursorResponsefrequencyArea(double phaseMin = -45, double phaseMax = -90)
        {

            // Scans the phase curve from the start. Cursor A goes to the first point at or below
            // phaseMin, and cursor B to the first point at or below phaseMax. responsFreq becomes
            // the midpoint of their frequencies; for example, -45 reached at 100 Hz and -90 at 140
            // Hz give 120.
            GraphCursor ampCursor = amplitudePanel.GetCursor(0);
            GraphCursor phCursor = phasePanel.GetCursor(0);
            GraphCursor ampCursorB = amplitudePanel.GetCursor(1);
            GraphCursor phCursorB = phasePanel.GetCursor(1);
            Point p1 = new Point();
            Point p2 = new Point();
            bool p1Set = false;
            bool p2Set = false;
            for (int i = 0; i < phGraphData.Count; i++)
            {
                Point p = phGraphData[i];
                // Because phaseMin >= p.Y, the test succeeds once the phase has fallen to the
                // threshold or below it, e.g. -50 passes for -45.
                if (phaseMin >= p.Y && p1Set == false)
                {
                    p1 = p;
                    p1Set = true;
                }
                if (phaseMax >= p.Y && p2Set == false)
                {
                    p2 = p;
                    p2Set = true;
                }
                // The scan ends once both points are found. A threshold that is never reached
                // leaves its point at the default (0, 0), which is then looked up as frequency 0.
                if (p1Set & p2Set)
                {
                    break;
                }
            }

            // The amplitude point is taken at the index GetIndexFromX returns for the phase
            // point's X, so its X can differ slightly from p1.X.
            Point highestP1 = ampGraphData[ampGraphData.GetIndexFromX(p1.X)];
            Point highestP2 = ampGraphData[ampGraphData.GetIndexFromX(p2.X)];

            // Each cursor takes its phase from the phase point, and its amplitude and frequency
            // from the matched amplitude point.
            double[] cursorA = new double[] { highestP1.Y, p1.Y, highestP1.X };
            ds.CursorData.CursorSetValues(0, cursorA);

            double[] cursorB = new double[] { highestP2.Y, p2.Y, highestP2.X };
            ds.CursorData.CursorSetValues(1, cursorB);

            ampCursor.Location = cursorLocation(highestP1);
            phCursor.Location = cursorLocation(p1);
            ampCursorB.Location = cursorLocation(highestP2);
            phCursorB.Location = cursorLocation(p2);

            RedrawGraphPanel();
            cursor.SelectSingleAB(true, true);
            // The field is set from the amplitude points' frequencies, not from the phase points'
            // frequencies.
            responsFreq = (highestP1.X + highestP2.X) / 2;
            syncCursorDisplay();
        }
        private double getResponsFreq(double phaseMin = -45, double phaseMax = -90)
        {
            // Uses the same threshold search as SetCursorResponsefrequencyArea, but only returns
            // the midpoint frequency and touches no cursor. The loop bound is ampGraphData.Count
            // while phGraphData is indexed, so both series must have the same length.
            double p1X = 0;
            double p2X = 0;

            bool p1Set = false;
            bool p2Set = false;
            for (int i = 0; i < ampGraphData.Count; i++)
            {

                Point p = phGraphData[i];
                if (phaseMin >= p.Y && p1Set == false)
                {
                    p1X = p.X;
                    p1Set = true;
                }
                if (phaseMax >= p.Y && p2Set == false)
                {
                    p2X = p.X;
                    p2Set = true;
                }
                if (p1Set & p2Set)
                {
                    break;
                }
            }
            // An unreached threshold adds 0 to the sum. For example, p1 at 100 Hz with p2 never
            // reached returns 50.
            return ((p1X + p2X) / 2);
        }
        private double getResponsFreq2(double phaseMin = -45, double phaseMax = -90)
        {
            // Averages the X of every point from the first one at or below phaseMin to the first
            // one at or below phaseMax, inclusive. For example, indices 3 to 5 with X = 100, 110
            // and 120 return 110.
            List<Point> pointList = MultiDeltaDataToPointList(phGraphData);
            int p1 = pointList.FindIndex(p => phaseMin >= p.Y);
            int p2 = pointList.FindIndex(p => phaseMax >= p.Y);
            double responsefreq = 0;
            int count = 0;
            // If either phase threshold is never crossed, FindIndex returns -1 and 0 is returned.
            // The divisor is p2 - p1 + 1, which is zero when p2 is exactly one below
            // p1, giving an infinite or NaN result instead of an exception.
            if (p1 < 0 || p2 < 0)
            {
                return responsefreq;
            }
            // When p2 is below p1 the loop body never runs and the sum stays 0.
            for (int i = p1; i <= p2; i++)
            {
                responsefreq += pointList[i].X;
                count++;
            }
            return (responsefreq / (p2 - p1 + 1));
        }

        /// <summary>
        /// Steps the currently selected cursor (A is slot 0, B is slot 1) by value data points.
        /// With any other selection the method does nothing.
        /// </summary>
        private void moveCursor(int value)
        {
            int cursorNo = 0;
            switch (cursor.SelectedCursor)
            {
                case selectedCursorTypes.selectedCursorA:
                    {
                        cursorNo = 0;
                        break;
                    }
                case selectedCursorTypes.selectedCursorB:
                    {
                        cursorNo = 1;
                        break;
                    }
                default:
                    {
                        return;
                    }
            }

            // Slot 2 holds the cursor frequency, as written by the cursor setters above.
            double freq = ds.CursorData.CursorGetValue(2, cursorNo);

            // The index is moved by value steps and held within the data range. The amplitude and
            // phase data are assumed to share indices.
            int index = ampGraphData.GetIndexFromX(freq);
            // For example, an index of 10 with value -15 becomes 0, and an index one below the
            // last with value +5 becomes Count - 1.
            index = Math.Max(0, Math.Min(index + value, ampGraphData.Count - 1));

            Point ampPoint = ampGraphData[index];
            Point phPoint = phGraphData[index];

            double[] cursorValue = new double[3] { ampPoint.Y, phPoint.Y, ampPoint.X };

            // The same cursor number moves on both panels so that amplitude and phase stay at one
            // frequency.
            amplitudePanel.GetCursor(cursorNo).Location = cursorLocation(ampPoint);
            phasePanel.GetCursor(cursorNo).Location = cursorLocation(phPoint);
            ds.CursorData.CursorSetValues(cursorNo, cursorValue);

            RedrawGraphPanel();
        }

        /// <summary>
        /// Returns the stored data point at the index that GetIndexFromX picks for posX.
        /// </summary>
        private Point getDataPoint(MultiDeltaData graphData, double posX)
        {
            int index = graphData.GetIndexFromX(posX);

            return graphData[index];
        }

        /// <summary>
        /// Maps a data point onto the log10 frequency axis: X = 1000 becomes 3. Any X below 1,
        /// including 0 and negative values, maps to 0, so Math.Log10 never receives them.
        /// </summary>
        private Point cursorLocation(Point dataPoint)
        {
            double posX = dataPoint.X;
            if (posX >= 1)
            {
                posX = Math.Log10(posX);
            }
            else
            {
                posX = 0;
            }
            return new Point(posX, dataPoint.Y);
        }

        /// <summary>
        /// Reverses cursorLocation for a device position. The graph X is raised back to a linear
        /// frequency, e.g. 2.5 becomes about 316.2, while Y is passed through unchanged.
        /// </summary>
        private Point getLinerXPoint(GraphCursor cursor, Point devicePoint)
        {
            Point graphPoint = cursor.GraphPoint(devicePoint);
            return new Point(Math.Pow(10, graphPoint.X), graphPoint.Y);
        }

        /// <summary>
        /// サウンドデータ 描画軸（振幅）コンボボックスの値が変更された時のイベント
        /// </summary>
        /// <param name="sender"> イベントの発生源 </param>
        /// <param name="e">イベント データ</param>
        private void amplitudeSelectionComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // A selected item that is not an int means auto scale. Any other item is used as a
            // fixed scale value.
            ComboBox data = sender as ComboBox;

            if (data.SelectedItem.GetType().Name != "Int32")
            {
                // 0Dbs で オートスケールのとき
                ds.SetIsAutoScale(true);
                return;
            }

            // The order matters here. The scale value is stored first so that ampYScaleSpan uses
            // the new value. The auto flag is then cleared through the NonFire setter before
            // resetAmpGraphScale runs, and SetIsAutoScale(false) is called afterwards.
            ds.SetScaleValue((int)data.SelectedItem);

            ampYScale.Span = ampYScaleSpan();

            ds.SetIsAutoScaleNonFire(false);
            resetAmpGraphScale();
            ds.SetIsAutoScale(false);

        }
        private double ampYScaleSpan()
        {
            // The visible amplitude span is eight times the selected scale value, e.g. 10 gives
            // 80.
            return ds.ScaleValue * 8;
        }

        /// <summary>
        /// サウンドデータ 描画軸（位相）コンボボックスの値が変更された時のイベント
        /// </summary>
        /// <param name="sender"> イベントの発生源 </param>
        /// <param name="e">イベント データ</param>
        private void phaseSelectionComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ComboBox data = sender as ComboBox;
            // A selected item that is not an int means automatic phase scaling. Otherwise the same
            // ordered steps as the amplitude handler are followed.
            if (data.SelectedItem.GetType().Name != "Int32")
            {
                // 0Degs で オートスケールのとき
                ds.SetIsAutoPhase(true);
                return;
            }

            ds.SetPhaseValue((int)data.SelectedItem);

            phYScale.Span = phYScaleSpan();

            ds.SetIsAutoPhaseNonFire(false);
            resetPhGraphScale();
            ds.SetIsAutoPhase(false);

        }
        private double phYScaleSpan()
        {
            // The phase span is twice the selected value, e.g. 90 gives 180.
            return ds.PhaseValue * 2;
        }

        /// <summary>
        /// サウンドデータ 描画線の色コンボボックスの値が変更された時のイベント
        /// </summary>
        /// <param name="sender"> イベントの発生源 </param>
        /// <param name="e">イベント データ</param>
        private void colorSelectionComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Returns while ds is null.
            if (ds == null) { return; }
            ComboBox data = sender as ComboBox;
            int index = data.SelectedIndex;
            // An index outside the color table, including -1 when nothing is selected, falls back
            // to entry 0. Setting SelectedIndex changes the selection, which in WPF raises
            // SelectionChanged again with a valid index.
            if ((index < 0) || DISPLAY_SETTING.lineColor_Value.Length <= index)
            {
                index = 0;
                data.SelectedIndex = 0;
            }
            ds.SetGraphColor(DISPLAY_SETTING.lineColor_Value[index]);
        }

        /// <summary>
        /// サウンドデータ 背景色コンボボックスの値が変更された時のイベント
        /// </summary>
        /// <param name="sender"> イベントの発生源 </param>
        /// <param name="e">イベント データ</param>
        private void backgroundSelectionComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ComboBox data = sender as ComboBox;
            int index = data.SelectedIndex;
            // This uses the same fallback to entry 0 as the line color handler, but with the
            // background color table.
            if ((index < 0) || DISPLAY_SETTING.background_Value.Length <= index)
            {
                index = 0;
                data.SelectedIndex = 0;
            }
            ds.SetGraphAreaColor(DISPLAY_SETTING.background_Value[index]);
        }

        /// <summary>
        /// サウンドデータ 線の太さコンボボックスの値が変更された時のイベント
        /// </summary>
        /// <param name="sender"> イベントの発生源 </param>
        /// <param name="e">イベント データ</param>
        private void thicknessSelectionComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ComboBox data = sender as ComboBox;
            int index = data.SelectedIndex;
            // Any index without a dictionary entry falls back to 0, so key 0 must exist in
            // lineTypeDictionary.
            if (lineTypeDictionary.ContainsKey(index) == false)
            {
                index = 0;
                data.SelectedIndex = 0;
            }
            ds.SetLineType((FrequencyResponseMeasurementDataSet.LineTypes)lineTypeDictionary[index]);
        }

        /// <summary>
        /// サウンドデータ 表示対象コンボボックスの値が変更された時のイベント
        /// </summary>
        /// <param name="sender"> イベントの発生源 </param>
        /// <param name="e">イベント データ</param>
        private void screenSwitchSelectionComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ComboBox data = sender as ComboBox;
            int index = data.SelectedIndex;
            if (graphTypeDictionary.ContainsKey(index) == false)
            {
                index = 0;
                data.SelectedIndex = 0;
            }
            // The graph type is stored and the cursor display is synced before panel visibility
            // changes. Types other than the two checked below get only the sync and
            // peakRangeVisOff.
            ds.SetGraphType((FrequencyResponseMeasurementDataSet.GraphTypes)graphTypeDictionary[index]);
            syncCursorDisplay();
            if (ds.GraphType.Equals(FrequencyResponseMeasurementDataSet.GraphTypes.GraphAmplitude))
            {
                // In amplitude-only mode the phase panel is collapsed and its scale combo box is
                // disabled, so only the amplitude scale is reset.
                phaseDockPanel.Visibility = Visibility.Collapsed;
                phaseSelectionComboBox.IsEnabled = false;
                resetAmpGraphScale();
            }
            else if (ds.GraphType.Equals(FrequencyResponseMeasurementDataSet.GraphTypes.GraphAmplitudePhase))
            {
                phaseDockPanel.Visibility = Visibility.Visible;
                phaseSelectionComboBox.IsEnabled = true;
                resetAmpGraphScale();
                resetPhGraphScale();
            }
            peakRangeVisOff();
        }

        /// <summary>
        /// サウンドデータ ゲイン番号コンボボックスの値が変更された時のイベント
        /// </summary>
        /// <param name="sender"> イベントの発生源 </param>
        /// <param name="e">イベント データ</param>
        private void measureGainNoComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ComboBox data = sender as ComboBox;
            // SelectedIndex is stored as it is, so -1 passes through when nothing is selected.
            ds.GainNo = data.SelectedIndex;
        }

        /// <summary>
        /// サウンドデータ 解析上限周波数コンボボックスの値が変更された時のイベント
        /// </summary>
        /// <param name="sender"> イベントの発生源 </param>
        /// <param name="e">イベント データ</param>
        private void measurementFreqSelectionComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Selections are ignored until isLoadFlg is set and while isEditing is true.
            if (!isLoadFlg) { return; }
            if (isEditing) { return; }

            ComboBox data = sender as ComboBox;
            int index = data.SelectedIndex;
            ChangeMeasurementFreq(data, index);
        }

        private void ChangeMeasurementFreq(ComboBox comboBox, int selctedIndex)
        {

            // An unknown index falls back to 0. comboBox may be null, in which case only the
            // stored values change.
            if (!maxFrequencyDictionary.ContainsKey(selctedIndex))
            {
                selctedIndex = 0;
                if (comboBox != null)
                {
                    comboBox.SelectedIndex = 0;
                }
            }
            // baseTimes and the maximum frequency come from the same index, so baseTimesDictionary
            // needs every key that maxFrequencyDictionary has.
            baseTimes = baseTimesDictionary[selctedIndex];
            ds.SetMaxFrequency(maxFrequencyDictionary[selctedIndex]);

        }

        /// <summary>
        /// サウンドデータ 解析上限周波数コンボボックスのリストを閉じるときのイベント
        /// </summary>
        /// <param name="sender"> イベントの発生源 </param>
        /// <param name="e">イベント データ</param>
        private void measurementFreqSelectionComboBox_DropDownClosed(object sender, EventArgs e)
        {
            // 解析上限周波数をプレビュー中に変更された場合はﾊﾟﾗﾒｰﾀeepromｾｯﾄ
            try
            {
                // Only UsbException is caught and logged here; any other exception propagates out
                // of the event handler.
                CheckAnalysisFrequency();
            }
            catch (ZalroRo.Application.Usb.UsbException ex)
            {
                Logger.ErrorException(LOG_EVENT_ID, ex);
            }
        }

        /// <summary>
        /// 加振速度指示値テキストボックスでEnter Keyを押下した時の動作定義
        /// </summary>
        /// <param name="sender">    イベントの発生源       </param>
        /// <param name="e">          KeyEventArgs           </param>
        private void speedInstructionTextBox_Check(object sender, KeyEventArgs e)
        {
            // Only the Return key triggers validation; every other key returns at once.
            if (e.Key != Key.Return)
            {
                return;
            }
            TextBox textBox = sender as TextBox;
            int value = 0;
            // The digit overload scales the input by 10^digits before the range check. On failure
            // the text box is reset from validAddAmpSpeed, the last value that was accepted.
            if (InputCheck(textBox, ds.MinAddAmpSpeed, ds.MaxAddAmpSpeed, ds.DegitsAddAmpSpeed, out value, true))
            {
                ds.SetAddAmpSpeed(value);
                validAddAmpSpeed = value;
            }
            else
            {
                textBox.Text = Common.Utility.UnitUtility.GetRoundedString(validAddAmpSpeed, ds.DegitsAddAmpSpeed);
            }
        }

        /// <summary>
        /// 加振振幅指示値テキストボックスでEnter Keyを押下した時の動作定義
        /// </summary>
        /// <param name="sender"> イベントの発生源      </param>
        /// <param name="e">          KeyEventArgs         </param>
        private void offSetTextBox_Check(object sender, KeyEventArgs e)
        {
            TextBox textBox = sender as TextBox;
            if (e.Key != Key.Return)
            {
                return;
            }
            int value = 0;
            // This follows the speed handler's flow, using the offset's limits, digits and
            // validAddAmpOffSet.
            if (InputCheck(textBox, ds.MinAddAmpOffset, ds.MaxAddAmpOffset, ds.DegitsAddAmpOffset, out value, true))
            {
                ds.SetAddAmpOffset(value);
                validAddAmpOffSet = value;
            }
            else
            {
                textBox.Text = Common.Utility.UnitUtility.GetRoundedString(validAddAmpOffSet, ds.DegitsAddAmpOffset);
            }
        }

        /// <summary>
        /// 加振時間テキストボックスでEnter Keyを押下した時の動作定義
        /// </summary>
        /// <param name="sender"> イベントの発生源 </param>
        /// <param name="e">          KeyEventArgs         </param>
        private void excitationTimeTextBox_Check(object sender, KeyEventArgs e)
        {
            TextBox textBox = sender as TextBox;
            if (e.Key != Key.Return)
            {
                return;
            }
            int value = 0;
            // Excitation time uses the plain integer overload, so no digit scaling is applied, and
            // a rejected entry shows the last valid integer again.
            if (InputCheck(textBox, ds.MinAddAmpTime, ds.MaxAddAmpTime, out value))
            {
                ds.SetAddAmpTime(value);
                validAddAmpTime = value;
            }
            else
            {
                textBox.Text = validAddAmpTime.ToString();
            }
        }

        /// <summary>
        /// 最大許容振れ幅テキストボックスでEnter Keyを押下した時の動作定義
        /// </summary>
        /// <param name="sender"> イベントの発生源 </param>
        /// <param name="e">          KeyEventArgs         </param>
        private void permissibleMaximumSwingingTextBox_Check(object sender, KeyEventArgs e)
        {
            TextBox textBox = sender as TextBox;
            if (e.Key != Key.Return)
            {
                return;
            }
            int value = 0;
            // The maximum swing uses the plain integer overload; a rejected entry restores
            // validMaxAmp.
            if (InputCheck(textBox, ds.MinMaxAmp, ds.MaxMaxAmp, out value))
            {
                ds.SetMaxAmp(value);
                validMaxAmp = value;
            }
            else
            {
                textBox.Text = validMaxAmp.ToString();
            }
        }

        /// <summary>
        /// 測定回数テキストボックスでEnter Keyを押下した時の動作定義
        /// </summary>
        /// <param name="sender"> イベントの発生源 </param>
        /// <param name="e">          KeyEventArgs         </param>
        private void measurementCountTextBox_Check(object sender, KeyEventArgs e)
        {
            TextBox textBox = sender as TextBox;
            if (e.Key != Key.Return)
            {
                return;
            }
            int value = 0;
            // The measurement count uses the plain integer overload; a rejected entry restores
            // validMeasuringTimes.
            if (InputCheck(textBox, ds.MinMeasuringTimes, ds.MaxMeasuringTimes, out value))
            {
                ds.SetMeasuringTimes(value);
                validMeasuringTimes = value;
            }
            else
            {
                textBox.Text = validMeasuringTimes.ToString();
            }
        }
        /// <summary>
        /// 加振速度指示値テキストボックスのフォーカスが外れる時のイベント
        /// </summary>
        /// <param name="sender"> イベントの発生源 </param>
        /// <param name="e">イベント データ</param>
        private void speedInstructionTextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            TextBox textBox = sender as TextBox;
            int value = 0;
            // This repeats the Enter-key validation on lost focus, so a value is checked whichever
            // way the user leaves the box.
            if (InputCheck(textBox, ds.MinAddAmpSpeed, ds.MaxAddAmpSpeed, ds.DegitsAddAmpSpeed, out value, true))
            {
                ds.SetAddAmpSpeed(value);
                validAddAmpSpeed = value;
            }
            else
            {
                textBox.Text = Common.Utility.UnitUtility.GetRoundedString(validAddAmpSpeed, ds.DegitsAddAmpSpeed);
            }
        }

        /// <summary>
        /// 加振振幅指示値テキストボックスのフォーカスが外れる時のイベント
        /// </summary>
        /// <param name="sender"> イベントの発生源   </param>
        /// <param name="e">          RoutedEventArgs  </param>
        private void offSetTextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            TextBox textBox = sender as TextBox;
            int value = 0;
            if (InputCheck(textBox, ds.MinAddAmpOffset, ds.MaxAddAmpOffset, ds.DegitsAddAmpOffset, out value, true))
            {
                ds.SetAddAmpOffset(value);
                validAddAmpOffSet = value;
            }
            else
            {
                textBox.Text = Common.Utility.UnitUtility.GetRoundedString(validAddAmpOffSet, ds.DegitsAddAmpOffset);
            }
        }

        /// <summary>
        /// 加振時間テキストボックスのフォーカスが外れる時のイベント
        /// </summary>
        /// <param name="sender"> イベントの発生源 </param>
        /// <param name="e">          RoutedEventArgs      </param>
        private void excitationTimeTextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            TextBox textBox = sender as TextBox;
            int value = 0;
            // Lost focus uses the same limits as the Enter handler, so both paths accept the same
            // values.
            if (InputCheck(textBox, ds.MinAddAmpTime, ds.MaxAddAmpTime, out value, true))
            {
                ds.SetAddAmpTime(value);
                validAddAmpTime = value;
            }
            else
            {
                // フォーカスが外れたときには、以前の有効値に戻す
                textBox.Text = validAddAmpTime.ToString();
            }
        }

        /// <summary>
        /// 最大許容振れ幅テキストボックスのフォーカスが外れる時のイベント
        /// </summary>
        /// <param name="sender"> イベントの発生源 </param>
        /// <param name="e">         　RoutedEventArgs    </param>
        private void permissibleMaximumSwingingTextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            TextBox textBox = sender as TextBox;
            int value = 0;
            if (InputCheck(textBox, ds.MinMaxAmp, ds.MaxMaxAmp, out value, true))
            {
                ds.SetMaxAmp(value);
                validMaxAmp = value;
            }
            else
            {
                // フォーカスが外れたときには、以前の有効値に戻す
                textBox.Text = validMaxAmp.ToString();
            }
        }

        /// <summary>
        /// 測定回数テキストボックスのフォーカスが外れる時のイベント
        /// </summary>
        /// <param name="sender"> イベントの発生源    </param>
        /// <param name="e">          RoutedEventArgs   </param>
        private void measurementCountTextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            TextBox textBox = sender as TextBox;
            int value = 0;
            if (InputCheck(textBox, ds.MinMeasuringTimes, ds.MaxMeasuringTimes, out value, true))
            {
                ds.SetMeasuringTimes(value);
                validMeasuringTimes = value;
            }
            else
            {
                // フォーカスが外れたときには、以前の有効値に戻す
                textBox.Text = validMeasuringTimes.ToString();
            }
        }

        /// <summary>
        /// Parses the text as a double, checks it against [min, max] and then rounds it. Because
        /// the range check comes before rounding, with min 1 and max 10 the input "10.4" is
        /// rejected while "9.6" becomes 10. While isEditing is true it returns false with value 0,
        /// shows no message and leaves the text alone.
        /// </summary>
        private bool InputCheck(TextBox textBox, int min, int max, out int value, bool msgFlag = true)
        {
            value = 0;
            if (isEditing == true)
            {
                return false;
            }

            double dataVal;
            // Double.TryParse uses the current culture, so the decimal separator follows the
            // system settings.
            if (!Double.TryParse(textBox.Text, out dataVal))
            {
                if (msgFlag)
                {
                    MessageBox.Show(INTEGER_ERR, COMMON_DIALOGTITLE, MessageBoxButton.OK, MessageBoxImage.Hand);
                }
                return false;
            }
            if ((dataVal > max) || (dataVal < min))
            {
                if (msgFlag)
                {
                    MessageBox.Show(OUT_OF_VALUE_ERR, COMMON_DIALOGTITLE, MessageBoxButton.OK, MessageBoxImage.Hand);
                }
                return false;
            }
            // Math.Round without a mode rounds halves to even, so 2.5 gives 2 and 3.5 gives 4.
            dataVal = Math.Round(dataVal, 0);

            value = (int)dataVal;
            // On success the box shows the accepted integer, so "7.2" is rewritten as "7".
            textBox.Text = value.ToString();
            return true;
        }
        /// <summary>
        /// min and max are given in scaled units. With degits 2, the input "1.234" becomes 123.4,
        /// is checked against the range, and is stored as 123. The text is then redrawn from 123
        /// with two digits through GetRoundedString.
        /// </summary>
        private bool InputCheck(TextBox textBox, int min, int max, int degits, out int value, bool msgFlag = true)
        {
            value = 0;
            if (isEditing == true)
            {
                return false;
            }

            double dataVal;
            if (!Double.TryParse(textBox.Text, out dataVal))
            {
                if (msgFlag)
                {
                    MessageBox.Show(INTEGER_ERR, COMMON_DIALOGTITLE, MessageBoxButton.OK, MessageBoxImage.Hand);
                }
                return false;
            }
            dataVal *= Math.Pow(10, degits);
            if ((dataVal > max) || (dataVal < min))
            {
                if (msgFlag)
                {
                    MessageBox.Show(OUT_OF_VALUE_ERR, COMMON_DIALOGTITLE, MessageBoxButton.OK, MessageBoxImage.Hand);
                }
                return false;
            }
            dataVal = Math.Round(dataVal, 0);

            value = (int)dataVal;
            textBox.Text = Common.Utility.UnitUtility.GetRoundedString(value, degits);
            return true;
        }
        /// <summary>
        /// This double overload checks the range but does no rounding; on success the text is
        /// rewritten with value.ToString().
        /// </summary>
        private bool InputCheck(TextBox textBox, double min, double max, out double value, bool msgFlag = true)
        {
            value = 0;
            if (isEditing == true)
            {
                return false;
            }
            if (!Double.TryParse(textBox.Text, out value))
            {
                if (msgFlag)
                {
                    MessageBox.Show(NUMERICAL_ERR, COMMON_DIALOGTITLE, MessageBoxButton.OK, MessageBoxImage.Hand);
                }
                return false;
            }
            if ((value > max) || (value < min))
            {
                if (msgFlag)
                {
                    MessageBox.Show(OUT_OF_VALUE_ERR, COMMON_DIALOGTITLE, MessageBoxButton.OK, MessageBoxImage.Hand);
                }
                return false;
            }
            textBox.Text = value.ToString();
            return true;
        }
        /// <summary>
        /// Validates all five boxes in a fixed order and returns true only if every one passes.
        /// inputCheck doubles as msgFlag, so only the first failure shows a dialog and later
        /// failures stay silent. While isEditing is true, all checks fail and no dialog appears.
        /// </summary>
        private bool AllInputCheck()
        {
            int value = 0;
            bool inputCheck = true;

            if (InputCheck(speedInstructionTextBox, ds.MinAddAmpSpeed, ds.MaxAddAmpSpeed, ds.DegitsAddAmpSpeed, out value, inputCheck))
            {
                // Accepted values here go into ds only; the valid* fields that restore text are
                // not updated.
                ds.SetAddAmpSpeed(value);
            }
            else
            {
                speedInstructionTextBox.Text = Common.Utility.UnitUtility.GetRoundedString(validAddAmpSpeed, ds.DegitsAddAmpSpeed);
                inputCheck = false;
            }

            if (InputCheck(offSetTextBox, ds.MinAddAmpOffset, ds.MaxAddAmpOffset, ds.DegitsAddAmpOffset, out value, inputCheck))
            {
                ds.SetAddAmpOffset(value);
            }
            else
            {
                offSetTextBox.Text = Common.Utility.UnitUtility.GetRoundedString(validAddAmpOffSet, ds.DegitsAddAmpOffset);
                inputCheck = false;
            }

            if (InputCheck(excitationTimeTextBox, ds.MinAddAmpTime, ds.MaxAddAmpTime, out value, inputCheck))
            {
                ds.SetAddAmpTime(value);
            }
            else
            {
                excitationTimeTextBox.Text = validAddAmpTime.ToString();
                inputCheck = false;
            }

            if (InputCheck(permissibleMaximumSwingingTextBox, ds.MinMaxAmp, ds.MaxMaxAmp, out value, inputCheck))
            {
                ds.SetMaxAmp(value);
            }
            else
            {
                // A rejected maximum swing is restored from ds.MaxAmp, not from validMaxAmp.
                permissibleMaximumSwingingTextBox.Text = ds.MaxAmp.ToString();
                inputCheck = false;
            }

            if (InputCheck(measurementCountTextBox, ds.MinMeasuringTimes, ds.MaxMeasuringTimes, out value, inputCheck))
            {
                ds.SetMeasuringTimes(value);
            }
            else
            {
                measurementCountTextBox.Text = validMeasuringTimes.ToString();
                inputCheck = false;
            }
            return inputCheck;
        }
        /// <summary>
        /// サウンドレベル　振幅レンジスケールのスクロールバーの値が変更された時のイベント
        /// </summary>
        /// <param name="sender"> イベントの発生源 </param>
        /// <param name="e">イベント データ</param>
        private void amplitudeScrollBar_Scroll(object sender, ScrollEventArgs e)
        {
            ScrollBar scrollBar = sender as ScrollBar;
            // The scale start is the negated viewport size minus the scroll value. For example, a
            // viewport of 80 at value 20 gives a start of -100. Only the amplitude graph is
            // redrawn.
            ampYScale.Start = -scrollBar.ViewportSize - (scrollBar.Value);
            drawAmpGraph();
        }
        /// <summary>
        /// サウンドレベル　位相レンジスケールのスクロールバーの値が変更された時のイベント
        /// </summary>
        /// <param name="sender"> イベントの発生源 </param>
        /// <param name="e">イベント データ</param>
        private void phaseScrollBar_Scroll(object sender, ScrollEventArgs e)
        {
            ScrollBar scrollBar = sender as ScrollBar;
            // The phase scale uses the same formula as the amplitude scale, and only the phase
            // graph is redrawn.
            phYScale.Start = -scrollBar.ViewportSize - (scrollBar.Value);
            drawPhGraph();
        }

        /// <summary>
        /// Sets both X spans to the number of decades the log axis needs to reach freqValue. For
        /// example, 20000 is divided four times before the quotient stops exceeding 1, giving 5,
        /// and exactly 10000 gives 4.
        /// </summary>
        private void SyncXScale(double freqValue)
        {
            int decadePlace = 1; //デフォルト１０の位
            while (freqValue / 10 > 1)
            {
                freqValue /= 10;
                decadePlace += 1;
            }
            ampXScale.Span = decadePlace;
            phXScale.Span = decadePlace;
        }

        /// <summary>
        /// ファイル出力
        /// </summary>
        /// <param name="stream">ファイルストリーム</param>
        private void Write_Xmlfile(Stream stream)
        {
            // アプリケーションのバージョン取得
            Version version = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;

            // The document is built line by line: the header, the root element, software and
            // display attributes, the serialized measurement block, one spectrum element per
            // measurement, motor settings, and finally the closing tag.
            StreamWriter writer = new StreamWriter(stream);
            writer.WriteLine(XML_HEADER);

            FrequencyResponseMeasurementDataSet frd = this.Data as FrequencyResponseMeasurementDataSet;

            // サウンドデータ 解析パラメータの編集
            writer.WriteLine("<frequencyresponsedata>");
            writer.WriteLine("  <software_info version=\"" + version.ToString() + "\" />");
            writer.WriteLine("  <disp_condition amplitude=\"" + frd.ScaleString + "\" phase=\"" + frd.PhaseString + "\" line_color=\"" + frd.GraphColor.ToString() + "\" background_color=\"" + frd.GraphAreaColor.ToString() + "\" line_width=\"" + frd.LineType.ToString() + "\" graph_type=\"" + frd.GraphType.ToString() + "\" fftwindow=\"" + frd.FftWindowTypeText + "\" />");
            string[] outMeasLists = null;

            try
            {
                var meas = new IOData.Frequency.Response.FrequencyResponseData();
                meas.MeasurementCondition = CreateMeasurementCondition();
                notchFilterVm_.ToOutputData(ref meas);
                using (StringWriter stringWriter = new StringWriter())
                {
                    XmlSerializer serializer = new XmlSerializer(typeof(IOData.Frequency.Response.FrequencyResponseData));
                    serializer.Serialize(stringWriter, meas);
                    System.Text.RegularExpressions.Regex regex = new System.Text.RegularExpressions.Regex(Environment.NewLine);
                    // The serializer output is split into lines so that its content can be placed
                    // inside frequencyresponsedata.
                    outMeasLists = regex.Split(stringWriter.ToString());
                }
            }
            catch (Exception ex)
            {
                Logger.ErrorException(LOG_EVENT_ID, ex);
                throw;
            }

            for (int i = 2; i < outMeasLists.Length - 1; i++)
            {
                writer.WriteLine(outMeasLists[i]);
            }

            for (int i = 0; i < freqRspMesDataList.Count; i++)
            {
                //measuring_times
                writer.WriteLine("  <spectrum measuring_times=\"" + (i + 1).ToString() +
                //data_count
                "\" data_count=\"" + freqRspMesDataList[i].SpeedCommandValueList.Count +
                //spectrum_data
                "\" >");

                // The feedback list is indexed with the command list's count, so each measurement
                // needs two lists of equal length. measuring_times is numbered from 1.
                for (int j = 0; j < freqRspMesDataList[i].SpeedCommandValueList.Count; j++)
                {
                    writer.WriteLine("    <item speed_command_value=\"" + freqRspMesDataList[i].SpeedCommandValueList[j] +
                                      "\" speed_feedback_value=\"" + freqRspMesDataList[i].SpeedFeedbackValueList[j] + "\" />");
                }
                writer.WriteLine("  </spectrum>");
            }

            writer.WriteLine(GetMotorSettingInfo());
            writer.WriteLine("</frequencyresponsedata>");
            // Closing the StreamWriter flushes its buffer and also closes the stream passed in by
            // the caller.
            writer.Close();
        }

        #region File-Button

        /// <summary>
        /// Builds a log path whose extension is FILE_EXTENTION or .csv. firstName becomes an
        /// optional prefix and lastName an optional suffix around a timestamp, joined by
        /// underscores. For example, "run" and "x" give run_&lt;yyyyMMdd_HHmmss&gt;_x.csv.
        /// </summary>
        private string GetLogFilePath(bool freqResFile, string firstName = null, string lastName = null)
        {
            string ext = (freqResFile == true) ? "." + FILE_EXTENTION : ".csv";

            ZalroRo.Application.Data.ObdeLorData obdeLorData = ZalroRo.Application.Data.ObdeLorData.Instance;

            string directory = string.Empty;

            if (obdeLorData != null)
            {
                directory = obdeLorData.GetLogDirectory + Path.DirectorySeparatorChar + "FreqRes" + Path.DirectorySeparatorChar;
            }
            else
            {
                // Without ObdeLorData, a new timestamped folder is created for each call.
                directory = Directory.GetCurrentDirectory() + Path.DirectorySeparatorChar + "Log" + Path.DirectorySeparatorChar +
                              DateTime.Now.ToString("yyyyMMdd_HHmmss") + "_FreqRes" + Path.DirectorySeparatorChar;
            }

            // The target folder is created when it is missing, so callers can open the returned
            // path directly.
            if (!Directory.Exists(directory))
            {
                Directory.CreateDirectory(directory);
            }
            if (string.IsNullOrEmpty(firstName) && string.IsNullOrEmpty(lastName))
            {
                // The timestamp has one-second resolution, so two calls in the same second with
                // the same names return the same path.
                directory = directory + DateTime.Now.ToString("yyyyMMdd_HHmmss") + ext;
            }
            else if (string.IsNullOrEmpty(lastName))
            {
                directory = directory + string.Format("{0}_" + DateTime.Now.ToString("yyyyMMdd_HHmmss"), firstName) + ext;
            }
            else if (string.IsNullOrEmpty(firstName))
            {
                directory = directory + string.Format(DateTime.Now.ToString("yyyyMMdd_HHmmss") + "_{0}", lastName) + ext;
            }
            else
            {
                directory = directory + string.Format("{0}_" + DateTime.Now.ToString("yyyyMMdd_HHmmss") + "_{1}", firstName, lastName) + ext;
            }

            return directory;
        }

        private void WriteFreqResFile(string filePath)
        {

            try {
                // FileMode.Append adds to an existing file of the same name instead of replacing
                // it.
                using (Stream xmlStream = File.Open(filePath, FileMode.Append)) {
                    Write_Xmlfile(xmlStream);
                } // using
            }
            catch (Exception e) {
                Logger.ErrorException(LOG_EVENT_ID, e);
                string strError = Application.Xml.LanguageXmlSettings.getValue("commonCanNotWriteFileErrorMessage");
                ShowErrorMessage(strError);
            } // try-catch

        }

        private void WriteCsvFile(string filePath)
        {
            // The CSV record gathers the measurement condition, the displayed speed and offset
            // texts, the notch filter settings and the graph points. The writer is disposed by the
            // using block, and exceptions propagate to the caller.
            var condition = CreateMeasurementCondition();
            var data = new IOData.Frequency.Response.OutputFrequencyResponseData
            {
                MeasurementCondition = condition,
                ShakingWidthSpeedDisplayText = ds.AddAmpSpeedText,
                ShakingWidthOffsetDisplayText = ds.AddAmpOffsetText,
                NotchFilters = notchFilterVm_.ToCsvOutputData(),
                GraphPoints = CreateGraphPoints(),
            };
            using (var writer = new IOData.Frequency.Response.FrequencyResponseDataCsvWriter(filePath))
            {
                writer.Write(data);
            }
        }

        #endregion
    }
}
