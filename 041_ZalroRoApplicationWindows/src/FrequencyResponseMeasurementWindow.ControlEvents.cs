/*
 * Handles this window's control events. Clicks and the left and right buttons place cursors A and
 * B on the amplitude and phase graphs. Combo boxes set scale, colour, line width, graph type and
 * measurement frequency in the data set ds, and text boxes pass measurement parameters through
 * InputCheck before storing them. Cursor state is kept twice: as data values (gain, phase,
 * frequency) in ds.CursorData, and as panel locations whose X is log10 of the frequency, built by
 * cursorLocation and undone by getLinerXPoint. Each cursor placement finds a sample index in
 * ampGraphData with GetIndexFromX, reads phase samples at a matching index, then calls
 * RedrawGraphPanel. Write_Xmlfile writes the display settings, the serialized measurement
 * condition and every measured spectrum into one XML document.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using Microsoft.Win32;
using ZalroRo.Application.Data;
using ZalroRo.Common.Graph;
using ZalroRo.Common.Graph.Lib;
using ZalroRo.Common.Controls;
using ZalroRo.Common.Xml;
using ZalroRo.Application.Xml;
using ZalroRo.Common.Utility;
using ZalroRo.DataEditingSoftware.IOData.Frequency.Response;

namespace ZalroRo.Application.Windows
{
    /// <summary>
    /// 周波数特性測定画面
    /// </summary>
    public partial class FrequencyResponseMeasurementWindow : WindowBase
    {
        /// <summary>
        /// 左移動
        /// </summary>
        /// <param name="sender">左に移動</param>
        /// <param name="e"></param>
        private void leftMovementButton_Click(object sender, RoutedEventArgs e)
        {
            // The peak range bounds belong to the last click, so they are hidden before the cursor
            // steps one sample away from that click.
            peakRangeVisOff();
            moveCursor(-1);
        }
        /// <summary>
        /// 右移動
        /// </summary>
        /// <param name="sender">右に移動。</param>
        /// <param name="e"></param>
        private void rightMovementButton_Click(object sender, RoutedEventArgs e)
        {
            peakRangeVisOff();
            moveCursor(1);
        }
        /// <summary>
        /// ピーク範囲ボタンクリックイベント
        /// </summary>
        /// <param name="sender">ピーク範囲ボタン。</param>
        /// <param name="e"></param>
        private void toggleButtonPeakSet_Click(object sender, RoutedEventArgs e)
        {
            // Switching peak mode on or off clears bounds left from an earlier peak click, and the
            // redraw shows this at once.
            peakRangeVisOff();
            RedrawGraphPanel();
        }
        /// <summary>
        /// ピーク範囲の表示をOFFにする
        /// </summary>
        private void peakRangeVisOff()
        {
            // Cursors 2 and 3 of the amplitude panel are the lower and upper bounds of the peak
            // search window that GraphMouseLeftButtonDown places around a click.
            GraphCursor amplitudeCursor = amplitudePanel.GetCursor(2);
            GraphCursor amplitudeCursor2 = amplitudePanel.GetCursor(3);
            amplitudeCursor.Visible = false;
            amplitudeCursor2.Visible = false;
        }
        /// <summary>
        /// ピーク範囲の表示をONにする
        /// </summary>
        private void peakRangeVisOn()
        {
            // Shows both bound cursors without moving them, so they reappear wherever the last
            // peak click left them.
            GraphCursor amplitudeCursor = amplitudePanel.GetCursor(2);
            GraphCursor amplitudeCursor2 = amplitudePanel.GetCursor(3);
            amplitudeCursor.Visible = true;
            amplitudeCursor2.Visible = true;
        }
        /// <summary>
        /// グラフ内にマウスの左ボタンが押下されたイベント
        /// </summary>
        /// <param name="sender">グラフの各軸位置。</param>
        /// <param name="e">イベント データ。</param>
        private void GraphMouseLeftButtonDown(object sender, GraphEventArgs e)
        {
            // sender is the panel that was clicked. Its cursor only converts the mouse position to
            // graph coordinates; the chosen point is then written to both panels.
            GraphPanel panel = sender as GraphPanel;
            // Cursors cannot be placed while a measurement is running.
            if (isRun)
            {
                return;
            }
            //振幅のチャートのデータが一つもない場合、処理を抜ける。
            if (ampGraphData.Count <= 0)
            {
                return;
            }
            //A,B，どのカーソルか選びの変換 
            int selectedCursor = 0;
            // Only cursors A (index 0) and B (index 1) can be placed by clicking. When no cursor
            // is selected the click is ignored.
            switch (cursor.SelectedCursor)
            {
                case selectedCursorTypes.selectedCursorA:
                    selectedCursor = 0;
                    break;
                case selectedCursorTypes.selectedCursorB:
                    selectedCursor = 1;
                    break;
                default:
                    return;
            }
            GraphCursor amplitudeCursor = panel.GetCursor(selectedCursor);
            // point.X is a linear frequency, 10 raised to the graph X, because the panels plot
            // log10 of frequency. Example: a graph X of 2.5 gives about 316.2.
            Point point = this.getLinerXPoint(amplitudeCursor, e.DeviceLocation);
            Point drawAmpPoint = new Point();
            Point drawPhPoint = new Point();
            //ピーク範囲状態をチェックして。ONの場合。
            if (toggleButtonPeakSet.IsChecked == true)
            {
                // The range is a half-width in decades of log10 frequency, not in the units of the
                // data.
                double frameSwitchRange = GRAPH_SETTING.frameSwitch_FrequencyRange;
                //対数を利用して、クリック位置を中心に探索範囲を上下に広げる。
                double baseTenLog = Math.Log10(point.X);
                // The window is symmetric on the log axis. Example: a half-width of 0.1 and a
                // click at 1000 give log 3, so the bounds are 10^2.9 ≈ 794.3 and 10^3.1 ≈ 1258.9.
                double minX = baseTenLog - frameSwitchRange;
                double maxX = baseTenLog + frameSwitchRange;

                double linear_minX = Math.Pow(10, minX);
                double linear_maxX = Math.Pow(10, maxX);

                GraphCursor amplitudeCursor1 = amplitudePanel.GetCursor(2);
                GraphCursor amplitudeCursor2 = amplitudePanel.GetCursor(3);

                // The bounds pass through cursorLocation so their X uses the same log scale as the
                // data cursors.
                amplitudeCursor1.Location = cursorLocation(new Point(linear_minX, 0));
                amplitudeCursor2.Location = cursorLocation(new Point(linear_maxX, 0));
                amplitudeCursor1.Visible = true;
                amplitudeCursor2.Visible = true;

                // 左から右に、ampGraphData　のデータをとる。
                Point[] ranPoints = this.getRangeDataPoint(linear_minX, linear_maxX);
                //データがない場合、処理を抜ける。　
                if (ranPoints.Count() == 0)
                {
                    // When no sample falls inside the window, the bounds stay visible but neither
                    // the cursor nor its stored values change.
                    return;
                }
                //最大ポイントを決める。
                double searchMaxY = ranPoints[0].Y;
                //最大ポイントの添え字
                int maximumArrayNo = 0;
                for (int i = 0; i < ranPoints.Count(); i++)
                {
                    if (ranPoints[i].Y > searchMaxY)
                    {
                        searchMaxY = ranPoints[i].Y;
                        maximumArrayNo = i;
                    }
                }
                //最大値と同じ値を持つ全てのアレイ添え字を覚える。
                List<int> sameValuesMaximumArrayNo = new List<int>();
                // Collects every index whose gain equals the maximum. Exact equality holds here
                // because all the compared values come from the same array.
                for (int i = 0; i < ranPoints.Count(); i++)
                {
                    if (ranPoints[i].Y == ranPoints[maximumArrayNo].Y)
                    {
                        sameValuesMaximumArrayNo.Add(i);
                    }
                }
                //最大値が複数ある場合、クリック位置に一番近いポイントを選ぶ。
                if (sameValuesMaximumArrayNo.Count() > 1)
                {
                    //間隔ポイント
                    List<double> intervalPoints = new List<double>();
                    for (int i = 0; i < sameValuesMaximumArrayNo.Count(); i++)
                    {
                        // Ties are broken by linear distance from the clicked frequency. Example:
                        // equal peaks at 90 and 120 with a click at 100 give distances 10 and 20,
                        // so 90 wins. On equal distances the strict < below keeps the earlier one.
                        double intervalValue = Math.Abs(point.X - ranPoints[sameValuesMaximumArrayNo[i]].X);
                        intervalPoints.Add(intervalValue);
                    }
                    //一個テンポラリーを作成する。
                    double smallestIntervalPoint = intervalPoints[0];
                    //アレイ添え字
                    int SmallestPointArrayNo = 0;
                    for (int i = 0; i < intervalPoints.Count(); i++)
                    {
                        if (intervalPoints[i] < smallestIntervalPoint)
                        {
                            smallestIntervalPoint = intervalPoints[i];
                            SmallestPointArrayNo = i;
                        }
                    }
                    //一番間隔が小さいアレイ数を一番Y大きいポイントにおいて、代入する。
                    maximumArrayNo = sameValuesMaximumArrayNo[SmallestPointArrayNo];
                }
                //findのアレイNで、そのデータポイントをとる  
                drawAmpPoint = ranPoints[maximumArrayNo];
                //ドロードした値のFindアレイ数
                int drawPointArrayNo = ampGraphData.GetIndexFromX(ranPoints[maximumArrayNo].X);
                drawPhPoint = phGraphData[drawPointArrayNo];
            }
            else
            {
                //探したX値の割当
                int foundArrayNo = ampGraphData.GetIndexFromX(point.X);
                drawAmpPoint = ampGraphData[foundArrayNo];
                //探したX値の割当(位相)
                int foundArrayNo2 = ampGraphData.GetIndexFromX(point.X);
                drawPhPoint = phGraphData[foundArrayNo2];
            }
            //見つけたカーソルでグラフのLoaction設定
            amplitudePanel.GetCursor(selectedCursor).Location = this.cursorLocation(drawAmpPoint);
            phasePanel.GetCursor(selectedCursor).Location = this.cursorLocation(drawPhPoint);
            //カーソルの値を設定
            double[] values = new double[3];
            //Ampの配列
            values[0] = drawAmpPoint.Y;
            //phaseの配列
            values[1] = drawPhPoint.Y;
            //周波数
            values[2] = drawAmpPoint.X;
            // The stored frequency is what moveCursor and syncCursorDisplay start from later, so
            // it must match the point shown.
            ds.CursorData.CursorSetValues(selectedCursor, values);
            //グラフ再描画
            RedrawGraphPanel();
        }

        /// <summary>
        /// rangepointsの値を求める
        /// </summary>
        /// <param name="minX">リニア最小値。</param>
        /// <param name="maxX">リニア最大値。</param>
        /// <returns>指定した範囲のポイントを返す。</returns>
        private Point[] getRangeDataPoint(double minX, double maxX)
        {
            //MinXが対応するX値。
            int minIndex = ampGraphData.GetIndexFromX(minX);
            if (ampGraphData[minIndex].X < minX)
            {
                minIndex++;
            }
            //MaxXが対応するX値。
            int maxIndex = ampGraphData.GetIndexFromX(maxX);
            // The upper end works the same way in reverse, so both ends are inclusive indices of
            // samples inside the window.
            if (ampGraphData[maxIndex].X > maxX)
            {
                maxIndex--;
            }
            //MinXからMaxXのポイントを返す。
            Point[] rangePoints = new Point[maxIndex - minIndex + 1];
            for (int i = minIndex; i <= maxIndex; i++)
            {
                rangePoints[i - minIndex] = ampGraphData[i];
            }
            return rangePoints;
        }

        /// <summary>
        /// 上部のボタン押下時のカーソル表示処理。
        /// </summary>
        private void syncCursorDisplay()
        {
            // Nothing is synchronised until both panels have their cursors.
            if (phasePanel.GetCursor(0) == null || amplitudePanel.GetCursor(0) == null)
            {
                return;
            }
            //測定値が何も無い場合。
            if (ampGraphData.Count <= 0)
            {
                // With no data both cursors are invalidated and deselected, so later clicks and
                // arrow moves leave at their selection switch.
                ds.CursorData.CursorValidA = false;
                ds.CursorData.CursorValidB = false;
                this.cursor.SelectedCursor = selectedCursorTypes.selectedCursorNone;
                this.RedrawGraphPanel();
                return;
            }
            double[,] values;
            // values is indexed [row, cursor]: row 0 is gain, 1 is phase and 2 is frequency. Only
            // the frequency row is reused; gain and phase are read again from the current data.
            ds.CursorData.CursorGetAllValues(out values);

            //カーソルA(0)の状態を確認する。
            amplitudePanel.GetCursor(0).Visible = ds.CursorData.CursorValidA;
            //表示位置調整
            Point newDataPoint;
            if (ds.CursorData.CursorValidA)
            {
                // Snaps the stored frequency to a sample of the current data, which may differ
                // after a new measurement, and writes the new gain back into values.
                newDataPoint = this.getDataPoint(ampGraphData, values[2, 0]);
                values[0, 0] = newDataPoint.Y;
                amplitudePanel.GetCursor(0).Location = this.cursorLocation(newDataPoint);
            }
            //カーソルB(1)の状態を確認する。
            amplitudePanel.GetCursor(1).Visible = ds.CursorData.CursorValidB;
            //表示位置調整
            if (ds.CursorData.CursorValidB)
            {
                newDataPoint = this.getDataPoint(ampGraphData, values[2, 1]);
                values[0, 1] = newDataPoint.Y;
                amplitudePanel.GetCursor(1).Location = this.cursorLocation(newDataPoint);
            }
            //カーソルA(0)の状態を確認する。（位相）
            phasePanel.GetCursor(0).Visible = ds.CursorData.CursorValidA;
            //表示位置調整
            if (ds.CursorData.CursorValidA)
            {
                // The phase series gets its own lookup from the same stored frequency, so the
                // phase cursor follows even when the amplitude cursor is hidden.
                newDataPoint = this.getDataPoint(phGraphData, values[2, 0]);
                values[1, 0] = newDataPoint.Y;
                phasePanel.GetCursor(0).Location = this.cursorLocation(newDataPoint);
            }
            //カーソルB(1)の状態を確認する。（位相）
            phasePanel.GetCursor(1).Visible = ds.CursorData.CursorValidB;
            //表示位置調整
            if (ds.CursorData.CursorValidB)
            {
                newDataPoint = this.getDataPoint(phGraphData, values[2, 1]);
                values[1, 1] = newDataPoint.Y;
                phasePanel.GetCursor(1).Location = this.cursorLocation(newDataPoint);
            }
            // Stores the refreshed gain and phase so the cursor readouts agree with the redrawn
            // positions.
            ds.CursorData.CursorSetAllValues(values);
            //グラフ再描画
            this.RedrawGraphPanel();
        }
        /// <summary>
        /// 範囲内測定値の最高値をカーソルにセットする
        /// </summary>
        private void SetCursorHighestLowerBoundFrequencyArea()
        {
            //最低周波数以上の範囲の最高値を探してカーソルにセットする。
            double searchMinFrequency = notchFilterVm_.MinFrequency.Model.Value;
            GraphCursor amplitudeCursor = amplitudePanel.GetCursor(0);
            GraphCursor phaseCursor = phasePanel.GetCursor(0);
            // The search runs from the sample GetIndexFromX returns for the notch filter's minimum
            // frequency through the end of the data, so that sample is always a candidate.
            int foundArrayNo = ampGraphData.GetIndexFromX(searchMinFrequency);            
            Point maxDataPoint = ampGraphData[foundArrayNo];
            Point maxDataPointPh;
            double[] values;
            for (int i = foundArrayNo; i < ampGraphData.Count; i++)
            {
                Point tmpData = ampGraphData[i];
                // The strict comparison keeps the lowest-frequency sample among equal maxima.
                // Example: gains 3, 5, 5 keep the first 5.
                if (maxDataPoint.Y < tmpData.Y)
                {
                    maxDataPoint = tmpData;
                }
            }
            // The phase point is looked up by the chosen frequency in phGraphData's own index.
            maxDataPointPh = phGraphData[phGraphData.GetIndexFromX(maxDataPoint.X)];

            values = new double[3];
            values[0] = maxDataPoint.Y;
            values[1] = maxDataPointPh.Y;
            values[2] = maxDataPoint.X;
            // Cursor A receives the peak found above.
            ds.CursorData.CursorSetValues(0, values);
            //グラフ表示位置調整
            amplitudeCursor.Location = this.cursorLocation(maxDataPoint);
            phaseCursor.Location = this.cursorLocation(maxDataPointPh);

            //グラフ再描画
            this.RedrawGraphPanel();

            // ２つめカーソル追加
            cursor.SelectSingleAB(true, false);
            // Cursor B is placed on the sample at index 1 of both series, whatever the peak is, so
            // this path needs at least two samples.
            maxDataPoint = ampGraphData[1];
            maxDataPointPh = phGraphData[1];
            values[0] = maxDataPoint.Y;
            values[1] = maxDataPointPh.Y;
            values[2] = maxDataPoint.X;
            ds.CursorData.CursorSetValues(1, values);
            // syncCursorDisplay then sets both cursors' visibility from CursorValidA and
            // CursorValidB, snaps them to the data and redraws.
            syncCursorDisplay();
        }
        /// <summary>
        /// カーソル移動処理
        /// </summary>
        /// <param name="value">-1なら左へ、1なら右へ移動</param>
        private void moveCursor(int value)
        {
            //A,B，どのカーソルか選びの変換 
            int selectedCursor = 0;
            switch (cursor.SelectedCursor)
            {
                case selectedCursorTypes.selectedCursorA:
                    selectedCursor = 0;
                    break;
                case selectedCursorTypes.selectedCursorB:
                    selectedCursor = 1;
                    break;
                default:
                    return;
            }
            //選択したカーソルの移動・変数X
            double freqValue = ds.CursorData.CursorGetValue(2, selectedCursor);
            //移動や場所を探すための変数Xに指定した値を足す。
            int searchArrayNo = ampGraphData.GetIndexFromX(freqValue) + value;
            // At either end of the data the press is ignored and the cursor stays on the first or
            // last sample.
            if (searchArrayNo < 0 || searchArrayNo >= ampGraphData.Count)
            {
                return;
            }
            //探した変数の入れる
            Point ampPoint = ampGraphData[searchArrayNo];
            // The phase point is read at the same index, which relies on both series holding
            // samples at the same positions.
            Point phasePoint = phGraphData[searchArrayNo];
            //選択したカーソルがあるパネルを割当＆カーソルの値を格納するための配列を初期化。
            double[] values = new double[3];
            //Ampの配列
            values[0] = ampPoint.Y;
            //phaseの配列
            values[1] = phasePoint.Y;
            //周波数
            values[2] = ampPoint.X;


            //選択したカーソルの移動処理（グラフ）
            amplitudePanel.GetCursor(selectedCursor).Location = this.cursorLocation(ampPoint);
            //選択したカーソルの移動処理（位相グラフ)
            phasePanel.GetCursor(selectedCursor).Location = this.cursorLocation(phasePoint);
            //ゲインと位相の場所情報をセットする。
            ds.CursorData.CursorSetValues(selectedCursor, values);
            //グラフ再描画
            this.RedrawGraphPanel();
        }
        /// <summary>
        /// 探し値
        /// </summary>
        /// <param name="graphData">探すフィールド。</param>
        /// <param name="posX">探すX値。</param>
        /// <returns>X座標。</returns>
        private Point getDataPoint(MultiDeltaData graphData, double posX)
        {
            //X値指定
            int searchArrayNo = graphData.GetIndexFromX(posX);
            //アレイ割当したpointを探す
            Point returnPoint = graphData[searchArrayNo];
            //要求されたアレイX座標”Point型式”return
            return returnPoint;
        }
        /// <summary>
        /// カーソルの場所表示
        /// </summary>
        /// <param name="dataPoint">チャートの座標値。</param>
        /// <returns>X座標。</returns>
        private Point cursorLocation(Point dataPoint)
        {
            //X値の場所を設定
            double fixXval = dataPoint.X;
            //X座標始まりの場所を変更。
            if (fixXval >= 1)
            {
                // Example: 1000 becomes 3 and 1 becomes 0.
                fixXval = Math.Log10(fixXval);
            }
            else
            {
                // Frequencies below 1, including 0 and negatives, are pinned to 0, the same place
                // as a frequency of 1, so Log10 never receives a non-positive value.
                fixXval = 0;
            }
            //X値を対数に調整したポイントとY値をreturn
            return new Point(fixXval, dataPoint.Y);
        }

        /// <summary>
        /// デバイスのポイントをチャートの値に変換
        /// </summary>
        /// <param name="devicePoint">デバイスのポイント</param>
        /// <returns>デバイス座標</returns>
        private Point getLinerXPoint(GraphCursor cursor, Point devicePoint)
        {
            //デバイス座標をX座標に合う場所＆Ｙ座標変換※入力からして(マウスの場所情報) 
            Point calculatedPoint = cursor.GraphPoint(devicePoint);
            return new Point(Math.Pow(10, calculatedPoint.X), calculatedPoint.Y);
        }

        /// <summary>
        /// 振幅方向倍率コンボ選択イベント
        /// </summary>
        /// <param name="sender">振幅方向倍率コンボ。</param>
        /// <param name="e"></param>
        private void amplitudeSelectionComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ComboBox cmbxSelection = sender as ComboBox;
            // Any item that is not an int switches the amplitude axis to automatic scaling and
            // leaves the scale value unchanged.
            if (cmbxSelection.SelectedItem.GetType().Name != "Int32")
            {
                ds.SetIsAutoScale(true);
                return;
            }
            // Fixed-scale order: store the value, set the span from it, clear the auto flag
            // through SetIsAutoScaleNonFire, reset the scale, and only then call
            // SetIsAutoScale(false).
            ds.SetScaleValue((int)cmbxSelection.SelectedItem);
            ampYScale.Span = ampYScaleSpan();
            ds.SetIsAutoScaleNonFire(false);
            resetAmpGraphScale();

            ds.SetIsAutoScale(false);
        }

        /// <summary>
        /// Ampyスケール
        /// </summary>
        /// <returns></returns>
        private double ampYScaleSpan()
        {
            // The span is eight times the selected scale value. Example: 10 gives 80.
            return ds.ScaleValue * 8;
        }

        /// <summary>
        /// 位相方向倍率コンボ選択イベント
        /// </summary>
        /// <param name="sender">位相方向倍率コンボ。</param>
        /// <param name="e"></param>
        private void phaseSelectionComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ComboBox cmbxSelection = sender as ComboBox;
            // Non-int items switch the phase axis to automatic, as the amplitude combo does.
            if (cmbxSelection.SelectedItem.GetType().Name != "Int32")
            {
                ds.SetIsAutoPhase(true);
                return;
            }
            // The steps run in the same order as the amplitude handler, with the phase setters and
            // resetPhGraphScale.
            ds.SetPhaseValue((int)cmbxSelection.SelectedItem);
            phYScale.Span = phYScaleSpan();
            ds.SetIsAutoPhaseNonFire(false);
            resetPhGraphScale();
            ds.SetIsAutoPhase(false);
        }

        /// <summary>
        /// Phasesスケール
        /// </summary>
        /// <returns></returns>
        private double phYScaleSpan()
        {
            // The span is twice the selected phase value. Example: 90 gives 180.
            return ds.PhaseValue * 2;
        }

        /// <summary>
        /// 表示色選択状態変更
        /// </summary>
        /// <param name="sender">表示色選択。</param>
        /// <param name="e"></param>
        private void colorSelectionComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // This handler can run while ds is still null; the selection is then not applied.
            if (ds == null)
            {
                return;
            }
            ComboBox cmbxSelection = sender as ComboBox;
            //選択状態が正常ではない場合、選択状態の戻りを実施する。
            int colorIndex = cmbxSelection.SelectedIndex;
            // An out-of-range index, including -1 for no selection, falls back to the first colour
            // and resets the combo. Setting SelectedIndex raises this handler again with index 0.
            if (colorIndex < 0 || colorIndex >= DISPLAY_SETTING.lineColor_Value.Length)
            {
                colorIndex = 0;
                cmbxSelection.SelectedIndex = 0;
            }
            ds.SetGraphColor(DISPLAY_SETTING.lineColor_Value[colorIndex]);
        }

        /// <summary>
        /// 背景選択状態変更
        /// </summary>
        /// <param name="sender">背景選択。</param>
        /// <param name="e"></param>
        private void backgroundSelectionComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ComboBox cmbxSelection = sender as ComboBox;
            //選択状態が正常ではない場合、選択状態の戻りを実施する。
            int backgroundIndex = cmbxSelection.SelectedIndex;
            // Background uses the same fallback rule as the line colour, against its own value
            // array.
            if (backgroundIndex < 0 || backgroundIndex >= DISPLAY_SETTING.background_Value.Length)
            {
                backgroundIndex = 0;
                cmbxSelection.SelectedIndex = 0;
            }
            ds.SetGraphAreaColor(DISPLAY_SETTING.background_Value[backgroundIndex]);
        }

        /// <summary>
        /// 太さ選択状態変更
        /// </summary>
        /// <param name="sender">太さ選択。</param>
        /// <param name="e"></param>
        private void thicknessSelectionComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ComboBox cmbxSelection = sender as ComboBox;
            //選択状態が正常ではない場合、選択状態の戻りを実施する。
            int thicknessIndex = cmbxSelection.SelectedIndex;
            // lineTypeDictionary maps combo indices to line types. An index not in it falls back
            // to 0 and resets the combo.
            if (!lineTypeDictionary.ContainsKey(thicknessIndex))
            {
                thicknessIndex = 0;
                cmbxSelection.SelectedIndex = 0;
            }
            ds.SetLineType((FrequencyResponseMeasurementDataSet.LineTypes)lineTypeDictionary[thicknessIndex]);
        }
        /// <summary>
        /// 周波数特性表示切り替え状態変更
        /// </summary>
        /// <param name="sender">周波数特性表示切り替え選択。</param>
        /// <param name="e"></param>
        private void screenSwitchSelectionComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ComboBox cmbxSelection = sender as ComboBox;
            //選択状態が正常ではない場合、選択状態の戻りを実施する。
            int graphTypeIndex = cmbxSelection.SelectedIndex;
            // graphTypeDictionary maps combo indices to graph types, with the same fallback to
            // index 0.
            if (!graphTypeDictionary.ContainsKey(graphTypeIndex))
            {
                graphTypeIndex = 0;
                cmbxSelection.SelectedIndex = 0;
            }
            ds.SetGraphType((FrequencyResponseMeasurementDataSet.GraphTypes)graphTypeDictionary[graphTypeIndex]);
            // Cursors are re-synced before the phase panel is shown or hidden, so both panels
            // carry current positions.
            this.syncCursorDisplay();
            if (ds.GraphType.Equals(FrequencyResponseMeasurementDataSet.GraphTypes.GraphAmplitude))
            {
                // Amplitude only: the phase panel is collapsed and its scale combo disabled. Any
                // other graph type leaves these settings as they were.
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
            // 切り替え時にピーク範囲を外す
            peakRangeVisOff();
        }

        /// <summary>
        /// ゲインNO入力状態変更
        /// </summary>
        /// <param name="sender">ゲインNO入力。</param>
        /// <param name="e"></param>
        private void measureGainNoComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ComboBox cmbxSelection = sender as ComboBox;
            // The raw index is stored, which is -1 when nothing is selected.
            ds.GainNo = cmbxSelection.SelectedIndex;
        }

        /// <summary>
        /// 測定周波数の選択状態変更
        /// </summary>
        /// <param name="sender">測定周波数の選択。</param>
        /// <param name="e"></param>
        private void measurementFreqSelectionComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Selection changes before loading finishes are ignored.
            if (!isLoadFlg)
            {
                return;
            }

            // ComboBoxの項目を編集中の場合は処理を実行しない
            if (isEditing)
            {
                return;
            }

            ComboBox cmbxSelection = sender as ComboBox;
            int selctedIndex = cmbxSelection.SelectedIndex;
            ChangeMeasurementFreq(cmbxSelection, selctedIndex);
        }

        /// <summary>
        /// 測定周波数を変更する
        /// </summary>
        /// <param name="comboBox">対象コンボボックス</param>
        /// <param name="selctedIndex">コンボボックスのインデックス</param>
        private void ChangeMeasurementFreq(ComboBox comboBox, int selctedIndex)
        {
            //測定周波数の表示ボックスを戻る
            if (!maxFrequencyDictionary.ContainsKey(selctedIndex))
            {
                selctedIndex = 0;
                if (comboBox != null)
                {
                    comboBox.SelectedIndex = 0;
                }
            }
            // Both dictionaries are read with the same index, so baseTimesDictionary must hold
            // every key that maxFrequencyDictionary holds.
            baseTimes = baseTimesDictionary[selctedIndex];
            ds.SetMaxFrequency(maxFrequencyDictionary[selctedIndex]);
        }
        /// <summary>
        /// 測定周波数選択イベント(抜ける時)
        /// </summary>
        /// <param name="sender">測定周波数。</param>
        /// <param name="e"></param>
        private void measurementFreqSelectionComboBox_DropDownClosed(object sender, EventArgs e)
        {
            try
            {
                //解析周波数チェック
                CheckAnalysisFrequency();
            }
            catch (ZalroRo.Application.Usb.UsbException usbEx)
            {
                Logger.ErrorException(LOG_EVENT_ID, usbEx);
            }
        }

        /// <summary>
        /// 加算指定速度入力内容チェック(検出時)
        /// </summary>
        /// <param name="sender">加算指定速度。</param>
        /// <param name="e"></param>
        private void speedInstructionTextBox_Check(object sender, System.Windows.Input.KeyEventArgs e)
        {
            TextBox txtBx = sender as TextBox;
            // Only Enter commits a value; the LostFocus handlers repeat the same check when the
            // box loses focus.
            if (e.Key != Key.Return)
            {
                return;
            }

            int value;
            // The digits overload stores the value as an integer scaled by 10^digits, and
            // validAddAmpSpeed keeps the last accepted value.
            if (InputCheck(txtBx, ds.MinAddAmpSpeed, ds.MaxAddAmpSpeed, ds.DegitsAddAmpSpeed, out value))
            {
                ds.SetAddAmpSpeed(value);
                validAddAmpSpeed = value;
            }
            else
            {
                // A rejected entry is replaced by the last accepted value, formatted with the same
                // number of decimal digits.
                txtBx.Text = string.Format("{0}", UnitUtility.GetRoundedString(validAddAmpSpeed, ds.DegitsAddAmpSpeed));
            }
        }
        /// <summary>
        /// 加算指定オフセット入力内容チェック(検出時)
        /// </summary>
        /// <param name="sender">加算指定オフセット。</param>
        /// <param name="e"></param>
        private void offSetTextBox_Check(object sender, System.Windows.Input.KeyEventArgs e)
        {
            TextBox txtBx = sender as TextBox;
            if (e.Key != Key.Return)
            {
                return;
            }

            int value;
            // Same commit and restore rule as the speed box, tracked in validAddAmpOffSet.
            if (InputCheck(txtBx, ds.MinAddAmpOffset, ds.MaxAddAmpOffset, ds.DegitsAddAmpOffset, out value))
            {
                ds.SetAddAmpOffset(value);
                validAddAmpOffSet = value;
            }
            else
            {
                txtBx.Text = string.Format("{0}", UnitUtility.GetRoundedString(validAddAmpOffSet, ds.DegitsAddAmpOffset));
            }
        }
        /// <summary>
        /// 加算指定励磁時間入力内容チェック(検出時)
        /// </summary>
        /// <param name="sender">加算指定励磁時間。</param>
        /// <param name="e"></param>
        private void excitationTimeTextBox_Check(object sender, System.Windows.Input.KeyEventArgs e)
        {
            TextBox txtBx = sender as TextBox;
            if (e.Key != Key.Return)
            {
                return;
            }

            int value;
            // The integer overload does no digit scaling, so the text is restored as a plain
            // integer on failure.
            if (InputCheck(txtBx, ds.MinAddAmpTime, ds.MaxAddAmpTime, out value))
            {
                ds.SetAddAmpTime(value);
                validAddAmpTime = value;
            }
            else
            {
                txtBx.Text = string.Format("{0}", validAddAmpTime);
            }
        }
        /// <summary>
        /// 制限最大加算値入力内容チェック(検出時)
        /// </summary>
        /// <param name="sender">制限最大加算値。</param>
        /// <param name="e"></param>
        private void permissibleMaximumSwingingTextBox_Check(object sender, System.Windows.Input.KeyEventArgs e)
        {
            TextBox txtBx = sender as TextBox;

            if (e.Key != Key.Return)
            {
                return;
            }

            int value;
            // Same rule for the maximum amplitude limit, tracked in validMaxAmp.
            if (InputCheck(txtBx, ds.MinMaxAmp, ds.MaxMaxAmp, out value))
            {
                ds.SetMaxAmp(value);
                validMaxAmp = value;
            }
            else
            {
                txtBx.Text = string.Format("{0}", validMaxAmp);
            }
        }
        /// <summary>
        /// 測定回数入力内容チェック(検出時)
        /// </summary>
        /// <param name="sender">測定回数。</param>
        /// <param name="e"></param>
        private void measurementCountTextBox_Check(object sender, System.Windows.Input.KeyEventArgs e)
        {
            TextBox txtBx = sender as TextBox;
            if (e.Key != Key.Return)
            {
                return;
            }

            int value;
            // Same rule for the measurement count, tracked in validMeasuringTimes.
            if (InputCheck(txtBx, ds.MinMeasuringTimes, ds.MaxMeasuringTimes, out value))
            {
                ds.SetMeasuringTimes(value);
                validMeasuringTimes = value;
            }
            else
            {
                txtBx.Text = string.Format("{0}", validMeasuringTimes);
            }
        }

        /// <summary>
        /// 加算指定速度入力内容チェック(フォーカスを失った時)
        /// </summary>
        /// <param name="sender">加算指定速度。</param>
        /// <param name="e"></param>
        private void speedInstructionTextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            TextBox txtBx = sender as TextBox;

            int value;
            // After a successful Enter the text has already been rewritten to the accepted value,
            // so this check on leaving the box passes again without a message.
            if (InputCheck(txtBx, ds.MinAddAmpSpeed, ds.MaxAddAmpSpeed, ds.DegitsAddAmpSpeed, out value))
            {
                ds.SetAddAmpSpeed(value);
                validAddAmpSpeed = value;
            }
            else
            {
                txtBx.Text = string.Format("{0}", UnitUtility.GetRoundedString(validAddAmpSpeed, ds.DegitsAddAmpSpeed));
            }
        }
        /// <summary>
        /// 加算指定オフセット入力内容チェック(フォーカスを失った時)
        /// </summary>
        /// <param name="sender">加算指定オフセット。</param>
        /// <param name="e"></param>
        private void offSetTextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            TextBox txtBx = sender as TextBox;

            int value;
            if (InputCheck(txtBx, ds.MinAddAmpOffset, ds.MaxAddAmpOffset, ds.DegitsAddAmpOffset, out value))
            {
                ds.SetAddAmpOffset(value);
                validAddAmpOffSet = value;
            }
            else
            {
                txtBx.Text = string.Format("{0}", UnitUtility.GetRoundedString(validAddAmpOffSet, ds.DegitsAddAmpOffset));
            }
        }
        /// <summary>
        /// 加算指定励磁時間入力内容チェック(フォーカスを失った時)
        /// </summary>
        /// <param name="sender">加算指定励磁時間。</param>
        /// <param name="e"></param>
        private void excitationTimeTextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            TextBox txtBx = sender as TextBox;

            int value;
            if (InputCheck(txtBx, ds.MinAddAmpTime, ds.MaxAddAmpTime, out value))
            {
                ds.SetAddAmpTime(value);
                validAddAmpTime = value;
            }
            else
            {
                txtBx.Text = string.Format("{0}", validAddAmpTime);
            }
        }
        /// <summary>
        /// 制限最大加算値入力内容チェック(フォーカスを失った時)
        /// </summary>
        /// <param name="sender">制限最大加算値。</param>
        /// <param name="e"></param>
        private void permissibleMaximumSwingingTextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            TextBox txtBx = sender as TextBox;

            int value;
            if (InputCheck(txtBx, ds.MinMaxAmp, ds.MaxMaxAmp, out value))
            {
                ds.SetMaxAmp(value);
                validMaxAmp = value;
            }
            else
            {
                txtBx.Text = string.Format("{0}", validMaxAmp);
            }
        }
        /// <summary>
        /// 測定回数入力内容チェック(フォーカスを失った時)
        /// </summary>
        /// <param name="sender">測定回数。</param>
        /// <param name="e"></param>
        private void measurementCountTextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            TextBox txtBx = sender as TextBox;

            int value;
            if (InputCheck(txtBx, ds.MinMeasuringTimes, ds.MaxMeasuringTimes, out value))
            {
                ds.SetMeasuringTimes(value);
                validMeasuringTimes = value;
            }
            else
            {
                txtBx.Text = string.Format("{0}", validMeasuringTimes);
            }
        }


        /// <summary>
        /// 入力値チェック
        /// </summary>
        /// <param name="textBox">入力値テキストボックス</param>
        /// <param name="min">下限値</param>
        /// <param name="max">上限値</param>
        /// <param name="value">出力値</param>
        /// <param name="msgFlag">メッセージ出力フラグ</param>
        /// <returns></returns>
        private bool InputCheck(TextBox textBox, int min, int max, out int value, bool msgFlag = true)
        {
            // value is 0 on every failure path; callers restore the text from their own last valid
            // value.
            value = 0;

            // ComboBoxの項目を編集中の場合は処理を実行しない
            if (isEditing)
            {
                return false;
            }

            double num;
            // The text is parsed as a double, so input such as "12.0" is accepted and then rounded
            // to an integer.
            if (!double.TryParse(textBox.Text, out num))
            {
                if (msgFlag)
                {
                    MessageBox.Show(INTEGER_ERR, COMMON_DIALOGTITLE, MessageBoxButton.OK, MessageBoxImage.Hand);
                }
                return false;
            }
            // The range check runs before rounding. Example: with max 100, input 100.4 passes and
            // becomes 100, while 100.6 is rejected.
            if (num > max || num < min)
            {
                if (msgFlag)
                {
                    MessageBox.Show(OUT_OF_VALUE_ERR, COMMON_DIALOGTITLE, MessageBoxButton.OK, MessageBoxImage.Hand);
                }
                return false;
            }
            // Math.Round uses banker's rounding by default, so 2.5 becomes 2 and 3.5 becomes 4.
            num = (int)Math.Round(num);
            value = (int)num;
            // The box is rewritten to the integer that was stored, so its text always matches the
            // committed value.
            textBox.Text = value.ToString();

            return true;
        }

        /// <summary>
        /// 入力値チェック
        /// </summary>
        /// <param name="textBox">入力値テキストボックス</param>
        /// <param name="min">下限値</param>
        /// <param name="max">上限値</param>
        /// <param name="degits">小数点以下の桁数</param>
        /// <param name="value">出力値</param>
        /// <param name="msgFlag">メッセージ出力フラグ</param>
        /// <returns></returns>
        private bool InputCheck(TextBox textBox, int min, int max, int degits, out int value, bool msgFlag = true)
        {
            value = 0;

            // ComboBoxの項目を編集中の場合は処理を実行しない
            if (isEditing)
            {
                return false;
            }

            double num;
            if (!double.TryParse(textBox.Text, out num))
            {
                if (msgFlag)
                {
                    MessageBox.Show(INTEGER_ERR, COMMON_DIALOGTITLE, MessageBoxButton.OK, MessageBoxImage.Hand);
                }
                return false;
            }

            // Example: with 1 digit, "12.34" becomes 123.4. That value is range-checked in scaled
            // units, rounded to 123, and shown again as 12.3 through GetRoundedString.
            num = num * Math.Pow(10, degits);

            if (num > max || num < min)
            {
                if (msgFlag)
                {
                    MessageBox.Show(OUT_OF_VALUE_ERR, COMMON_DIALOGTITLE, MessageBoxButton.OK, MessageBoxImage.Hand);
                }
                return false;
            }
            num = (int)Math.Round(num);
            value = (int)num;
            textBox.Text = UnitUtility.GetRoundedString(value, degits);

            return true;
        }

        /// <summary>
        /// 入力値チェック
        /// </summary>
        /// <param name="textBox">入力値テキストボックス</param>
        /// <param name="min">下限値</param>
        /// <param name="max">上限値</param>
        /// <param name="value">出力値</param>
        /// <param name="msgFlag">メッセージ出力フラグ</param>
        /// <returns></returns>
        private bool InputCheck(TextBox textBox, double min, double max, out double value, bool msgFlag = true)
        {
            value = 0;

            // ComboBoxの項目を編集中の場合は処理を実行しない
            if (isEditing)
            {
                return false;
            }

            // This overload keeps the parsed double without rounding and uses NUMERICAL_ERR in
            // place of INTEGER_ERR.
            if (!double.TryParse(textBox.Text, out value))
            {
                if (msgFlag)
                {
                    MessageBox.Show(NUMERICAL_ERR, COMMON_DIALOGTITLE, MessageBoxButton.OK, MessageBoxImage.Hand);
                }
                return false;
            }
            if (value > max || value < min)
            {
                if (msgFlag)
                {
                    MessageBox.Show(OUT_OF_VALUE_ERR, COMMON_DIALOGTITLE, MessageBoxButton.OK, MessageBoxImage.Hand);
                }
                return false;
            }
            textBox.Text = string.Format("{0}", value);

            return true;
        }

        /// <summary>
        /// 入力値チェック
        /// </summary>
        /// <returns>入力された値がすべて正しい範囲の場合、真。それ以外の場合、偽を返します。</returns>
        private bool AllInputCheck()
        {
            // msgFlag is both the message switch and the result. After the first failure it
            // becomes false, so only the first bad box shows a message and gets focus, later bad
            // boxes are reverted silently, and the method returns true only when every box passed.
            int value = 0;
            bool msgFlag = true;
            // Success here stores the value in ds but does not update the valid... fields that the
            // Enter and LostFocus handlers keep.
            if (InputCheck(speedInstructionTextBox, ds.MinAddAmpSpeed, ds.MaxAddAmpSpeed, ds.DegitsAddAmpSpeed, out value, msgFlag))
            {
                ds.SetAddAmpSpeed(value);
            }
            else
            {
                speedInstructionTextBox.Text = string.Format("{0}", UnitUtility.GetRoundedString(validAddAmpSpeed, ds.DegitsAddAmpSpeed));
                if (msgFlag)
                {
                    speedInstructionTextBox.Focus();
                    msgFlag = false;
                }
            }
            if (InputCheck(offSetTextBox, ds.MinAddAmpOffset, ds.MaxAddAmpOffset, ds.DegitsAddAmpOffset, out value, msgFlag))
            {
                ds.SetAddAmpOffset(value);
            }
            else
            {
                offSetTextBox.Text = string.Format("{0}", UnitUtility.GetRoundedString(validAddAmpOffSet, ds.DegitsAddAmpOffset));
                if (msgFlag)
                {
                    offSetTextBox.Focus();
                    msgFlag = false;
                }
            }
            if (InputCheck(excitationTimeTextBox, ds.MinAddAmpTime, ds.MaxAddAmpTime, out value, msgFlag))
            {
                ds.SetAddAmpTime(value);
            }
            else
            {
                excitationTimeTextBox.Text = string.Format("{0}", validAddAmpTime);
                if (msgFlag)
                {
                    excitationTimeTextBox.Focus();
                    msgFlag = false;
                }
            }
            if (InputCheck(permissibleMaximumSwingingTextBox, ds.MinMaxAmp, ds.MaxMaxAmp, out value, msgFlag))
            {
                ds.SetMaxAmp(value);
            }
            else
            {
                permissibleMaximumSwingingTextBox.Text = string.Format("{0}", ds.MaxAmp);
                if (msgFlag)
                {
                    permissibleMaximumSwingingTextBox.Focus();
                    msgFlag = false;
                }
            }
            if (InputCheck(measurementCountTextBox, ds.MinMeasuringTimes, ds.MaxMeasuringTimes, out value, msgFlag))
            {
                ds.SetMeasuringTimes(value);
            }
            else
            {
                measurementCountTextBox.Text = string.Format("{0}", validMeasuringTimes);
                if (msgFlag)
                {
                    measurementCountTextBox.Focus();
                    msgFlag = false;
                }
            }
            return msgFlag;
        }

        /// <summary>
        /// スクロールバー利用方法振幅
        /// </summary>
        /// <param name="sender">スクロールバー</param>
        /// <param name="e"></param>
        private void amplitudeScrollBar_Scroll(object sender, System.Windows.Controls.Primitives.ScrollEventArgs e)
        {
            System.Windows.Controls.Primitives.ScrollBar scrollBar = sender as System.Windows.Controls.Primitives.ScrollBar;
            //対象チャートの値を変更
            ampYScale.Start = -scrollBar.ViewportSize - scrollBar.Value;
            drawAmpGraph();
        }

        /// <summary>
        /// スクロールバー利用方法phase
        /// </summary>
        /// <param name="sender">スクロールバー</param>
        /// <param name="e"></param>
        private void phaseScrollBar_Scroll(object sender, System.Windows.Controls.Primitives.ScrollEventArgs e)
        {
            System.Windows.Controls.Primitives.ScrollBar scrollBar = sender as System.Windows.Controls.Primitives.ScrollBar;
            //対象チャートの値を変更
            phYScale.Start = -scrollBar.ViewportSize - scrollBar.Value;
            drawPhGraph();
        }

        /// <summary>
        /// Xスタンドを調整
        /// </summary>
        /// <param name="freqValue"></param>
        private void SyncXScale(double freqValue)
        {
            // Counts decades up to freqValue. Example: 20000 goes 2000, 200, 20, 2, giving 5;
            // exactly 10000 stops at 10 with 4; anything up to 10 gives 1.
            int ampMax = 1;         // 最大値の10の指数
            while ((freqValue / 10) > 1.0)
            {
                freqValue = freqValue / 10;
                ampMax++;
            }
            // Both X axes get the same span in decades, so amplitude and phase stay aligned.
            this.ampXScale.Span = ampMax;
            this.phXScale.Span = ampMax;
        }

        /// <summary>
        /// xmlファイルの書き込み。
        /// </summary>
        /// <param name="stream">書き込むデータ。</param>
        private void Write_Xmlfile(Stream stream)
        {
            Version version = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;
            // StreamWriter defaults to UTF-8, and the Close at the end also closes the stream
            // passed in.
            StreamWriter sw = new StreamWriter(stream);

            sw.WriteLine(XML_HEADER);
            FrequencyResponseMeasurementDataSet data = this.Data as FrequencyResponseMeasurementDataSet; 
            // frequencyresponsedataの記載
            sw.WriteLine("<frequencyresponsedata>");
            // 　software_infoの記載
            sw.WriteLine("  <software_info version=\"" + version.ToString() + "\" />");
            // disp_conditionの記載
            sw.WriteLine("  <disp_condition " +
                            "amplitude=\"" + data.ScaleString + "\" " +          // 振幅方向倍率
                            "phase=\"" + data.PhaseString + "\" " +              // 位相方向倍率(180dep)
                            "line_color=\"" + data.GraphColor.ToString() + "\" " +           // 線の色
                            "background_color=\"" + data.GraphAreaColor.ToString() + "\" " + // 背景
                            "line_width=\"" + data.LineType.ToString() + "\" " +             // 線の太さ
                            "graph_type=\"" + data.GraphType.ToString() + "\" " +            // 周波数特性グラフ表示形態
                            "fftwindow=\"" + data.FftWindowTypeText + "\" " +  // FFT窓
                            "/>");
            // MeasurementConditionの記載
            string[] StrConditionArr = null;
            try
            {                
                var outputData = new FrequencyResponseData();
                // The measurement condition and the notch filter settings go into one
                // FrequencyResponseData object so that XmlSerializer writes them together.
                outputData.MeasurementCondition = this.CreateMeasurementCondition();
                this.notchFilterVm_.ToOutputData(ref outputData);

                using (StringWriter strWriter = new StringWriter())
                {
                    System.Xml.Serialization.XmlSerializer xmlSerializer
                        = new System.Xml.Serialization.XmlSerializer(typeof(FrequencyResponseData));
                    xmlSerializer.Serialize(strWriter, outputData);

                    Regex regex = new Regex(Environment.NewLine);
                    // The serialized text is split into lines so that its framing lines can be
                    // dropped and the rest written inside this document's root element.
                    StrConditionArr = regex.Split(strWriter.ToString());
                }
            }
            catch (Exception filterEx)
            {
                Logger.ErrorException(LOG_EVENT_ID, filterEx);
                // The error is logged and rethrown, so the file is not completed.
                throw;
            }

            // 先頭行(<?xml version="1.0" encoding="utf-8"?>)と開始タグ(FrequencyResponseData)と最終行は捨てる。
            for (int i = 2; i < StrConditionArr.Length - 1; i++)
            {
                sw.WriteLine(StrConditionArr[i]);
            }

            // Spectrumの記載
            for (int i = 0; i < freqRspMesDataList.Count; i++)
            {
                // One spectrum element per stored measurement. measuring_times is 1-based, and
                // data_count is the number of command samples.
                sw.WriteLine("  <spectrum " +
                                "measuring_times=\"" + (i + 1).ToString() + "\" " +       // 測定回数
                                "data_count=\"" + freqRspMesDataList[i].SpeedCommandValueList.Count.ToString() + "\" >");        // データ数    
                for (int j = 0; j < freqRspMesDataList[i].SpeedCommandValueList.Count; j++)
                {
                    // Command and feedback values are paired by index, so each feedback list must
                    // be at least as long as its command list.
                    sw.WriteLine("    <item " +
                                           "speed_command_value=\"" + freqRspMesDataList[i].SpeedCommandValueList[j].ToString() + "\" " +     // 速度方向指令値
                                           "speed_feedback_value=\"" + freqRspMesDataList[i].SpeedFeedbackValueList[j].ToString() + "\" " +   // 速度方向応答値
                                           "/>");
                }
                sw.WriteLine("  </spectrum>");
            }

            // モータの設定情報(標準設定か否か)の記載
            sw.WriteLine(GetMotorSettingInfo());

            sw.WriteLine("</frequencyresponsedata>");
            sw.Close();
        }
    }
}
