/*
 * Builds and maintains the window's free-curve graph and handles its buttons, closing and
 * printing. setGraphArea creates a points graph, a hidden read graph, a SplineFit over the points
 * and five spline graphs sharing that fit, plus one x scale and four y scales for position,
 * velocity, acceleration and jerk, grouped into four scroll groups on graphPanel. Pattern rows in
 * ds feed SetPointGraph and setPointGraphRaw, and setInterPolations rebuilds the fit and writes
 * symmetric display ranges back into ds. Draw does nothing while the shared noDraw flag is set,
 * which is why rebuilds raise it first. Closing checks a safety status, asks for confirmation when
 * data is dirty, unhooks LostFocus handlers and closes the data table window through myClose.
 */
using Microsoft.Win32;
using ZalroRo.Application.Data;
using ZalroRo.Application.Data.Files;
using ZalroRo.Application.Usb;
using ZalroRo.Application.Xml;
using ZalroRo.Common.Command;
using ZalroRo.Common.Config;
using ZalroRo.Common.Graph;
using ZalroRo.Common.Graph.Lib;
using ZalroRo.Common.Log;
using ZalroRo.Common.Mvvm;
using ZalroRo.Common.Utility;
using ZalroRo.Common.Windows;
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Security;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using WF = System.Windows.Forms;

namespace ZalroRo.Application.Windows
{
    /// <summary>
    /// SetFreeCurvePattern.xaml の相互作用ロジック
    /// </summary>
    public partial class SetFreeCurvePatternWindow : WindowBase
    {
        /// <summary>
        /// 初期化
        /// </summary>
        private void setGraphArea()
        {
            // Suppresses Draw while the graph objects are replaced; it is cleared at the end of
            // this method, after SetPointGraph has loaded the pattern points.
            noDraw = true;

            ds.ClearData();

            double thickness = GRAPH_SETTING.lineThickness;

            // The two starting points draw a flat line from 0 to MasterCycleMovingValue.
            // SetPointGraph at the end of this method cleans them and loads ds.PatternDataList
            // instead.
            pointsGraph = new PointsGraph();                 // ポイントグラフ作成
            pointsGraph.Add(new Point(0, 0));
            pointsGraph.Add(new Point(ds.MasterCycleMovingValue, 0));
            pointsGraph.Attribute.Thickness = thickness;
            pointsGraph.Attribute.Color = ds.Position_LineColorList[GRAPH_COLORS.slavePos_initialValue].Value;
            pointsGraph.Attribute.LineType = (GraphAttribute.LineTypes)GRAPH_SETTING.pointsGraph_lineType;

            readGraph = new PointsGraph();               // 読込みデータ表示用グラフ作成
            readGraph.Attribute.Visible = false;
            readGraph.Attribute.Thickness = thickness;
            readGraph.Attribute.Color = GRAPH_SETTING.readGraph_lineColor;
            readGraph.Attribute.LineType = (GraphAttribute.LineTypes)GRAPH_SETTING.readGraph_lineType;

            // The fit reads pointsGraph's point and line-flag lists. VelocityX is master travel
            // per cycle time, e.g. 360 / 2 = 180. setInterPolations later replaces this instance
            // after refilling the points.
            splineFit = new SplineFit(pointsGraph.PointList, pointsGraph.IsLineList); // spline補間用
            splineFit.VelocityX = ds.MasterCycleMovingValue / ds.CycleTime;

            // One range per y scale, index 0 position, 1 velocity, 2 acceleration, 3 jerk, each
            // bound scaled by ds.CommandUnit.
            Vector[] vRanges = new Vector[4];                 // 表示数値範囲
            for (int i = 0; i < 4; i++)
            {
                switch (i)
                {
                    case 0:                               // スレーブポジション
                        vRanges[i] = new Vector(SLAVES.displacement_lowerValue * ds.CommandUnit, SLAVES.displacement_upperValue * ds.CommandUnit);
                        break;
                    case 1:                               // スレーブ速度
                        vRanges[i] = new Vector(SLAVES.speed_lowerValue * ds.CommandUnit, SLAVES.speed_upperValue * ds.CommandUnit);
                        break;
                    case 2:                               // スレーブ加速度
                        // With a non-zero StartingOffset each displacement bound is scaled by
                        // CommandUnit and EncoderResolution and divided by the offset, e.g. 10 ×
                        // 0.001 × 1000 / 2 = 5. A zero offset skips the division so no
                        // divide-by-zero reaches the range.
                        if (ds.StartingOffset != 0)
                        {
                            //加速度
                            double spd = (SLAVES.displacement_upperValue * ds.CommandUnit * ds.EncoderResolution / ds.StartingOffset);
                            double spd2 = (SLAVES.displacement_lowerValue * ds.CommandUnit * ds.EncoderResolution / ds.StartingOffset);
                            vRanges[i] = new Vector(spd2, spd);
                        }
                        else
                        {
                            vRanges[i] = new Vector(SLAVES.displacement_lowerValue * ds.CommandUnit * ds.EncoderResolution, SLAVES.displacement_upperValue * ds.CommandUnit * ds.EncoderResolution);
                        }
                        break;
                    case 3:                               // スレーブ加加速度
                        vRanges[i] = new Vector(SLAVES.throb_lowerValue * ds.CommandUnit, SLAVES.throb_upperValue * ds.CommandUnit);
                        break;
                }
            }

            // All five spline graphs share the one SplineFit; the axis index passed to SetGraph
            // equals the array index, with rate 1.
            splineGraphs = new SplineGraph[5];
            for (int axis = 0; axis < 5; axis++)
            {
                splineGraphs[axis] = new SplineGraph();
                splineGraphs[axis].SetGraph(splineFit, axis, 1);
                splineGraphs[axis].Attribute.Thickness = thickness;

            }
            // Only entries 0 and 4 start visible; entries 1 to 3 are toggled later by
            // visibleMenueItem_Click.
            splineGraphs[0].Attribute.Visible = true;
            splineGraphs[0].Attribute.Color = ds.Interpolation_Color;
            splineGraphs[0].Attribute.LineType = (GraphAttribute.LineTypes)GRAPH_SETTING.readGraph_lineType;

            splineGraphs[1].Attribute.Visible = false;
            splineGraphs[1].Attribute.Color = ds.Velocity_Color;
            splineGraphs[1].Attribute.LineType = (GraphAttribute.LineTypes)GRAPH_SETTING.splineGraphs_velocityLineType;

            splineGraphs[2].Attribute.Visible = false;
            splineGraphs[2].Attribute.Color = ds.Acceleration_Color;
            splineGraphs[2].Attribute.LineType = (GraphAttribute.LineTypes)GRAPH_SETTING.splineGraphs_accelerationLineType;

            splineGraphs[3].Attribute.Visible = false;
            splineGraphs[3].Attribute.Color = ds.Jerk_Color;
            splineGraphs[3].Attribute.LineType = (GraphAttribute.LineTypes)GRAPH_SETTING.splineGraphs_jerkLineType;

            splineGraphs[4].Attribute.Visible = true;
            splineGraphs[4].Attribute.Color = GRAPH_SETTING.readGraph_lineColor;
            splineGraphs[4].Attribute.LineType = (GraphAttribute.LineTypes)GRAPH_SETTING.readGraph_lineType;

            // The single x scale spans one master cycle and is shared by every scroll group; its
            // decimal places come from CalcFractionLength of MasterCommandUnit.
            xScale = new Scale();
            xScale.Div = 10;
            xScale.MaxScaleDiv = 10;
            xScale.MinScaleSpan = THICKNESS_MAX;
            xScale.DoCalTick = false;
            xScale.ScaleTextWidth = 28d;
            xScale.Label = LABEL_CORRECT_RANGE + " " + ds.MasterSettingUnit;
            xScale.TickStringNum = 10;
            xScale.TickStringType = Scale.TickStringTypes.TickStringNormal;
            xScale.DecimalPointNum = CalcFractionLength(ds.MasterCommandUnit);

            xScale.SetRange(new Vector(0, ds.MasterCycleMovingValue));

            yDummyScale = new Scale();
            yDummyScale.Div = 20;
            yDummyScale.MaxScaleDiv = 10;
            yDummyScale.MinScaleSpan = 45d;
            yDummyScale.ScaleTextWidth = 28d;

            yDummyScale.Label = "Y Test Label";
            yDummyScale.Start = 0;
            yDummyScale.Span = THICKNESS_MAX;
            yDummyScale.DirectionType = Scale.DirectionTypes.DirectionLEFT;

            // Each y scale gets its own range from vRanges and 0 decimals; the acceleration scale
            // is given its own precision below from EncoderResolutionView.
            yScales = new Scale[4];
            for (int i = 0; i < 4; i++)
            {
                yScales[i] = new Scale();
                yScales[i].Div = 20;
                yScales[i].MinScaleSpan = 45d;
                yScales[i].ScaleTextWidth = 28d;
                yScales[i].SetRange(vRanges[i]);
                yScales[i].DoCalTick = false;
                yScales[i].TickStringNum = 10;
                yScales[i].TickStringType = Scale.TickStringTypes.TickStringNormal;
                yScales[i].DecimalPointNum = 0;
            }
            // Position and velocity scales sit on the left, acceleration and jerk on the right.
            yScales[0].Label = LABEL_CORRECT_QUENT + " " + ds.PositionUnit;      // スレーブポジションの単位
            yScales[0].DirectionType = Scale.DirectionTypes.DirectionLEFT;

            yScales[1].Label = SLAVE_VELOCITY + " " + ds.VelocityUnit;      // スレーブ速度の単位
            yScales[1].DirectionType = Scale.DirectionTypes.DirectionLEFT;

            yScales[2].Label = LABEL_CORRECT_QUENT + " " + ds.AccelerationUnit;      // スレーブ加速度の単位
            yScales[2].DirectionType = Scale.DirectionTypes.DirectionRIGHT;

            yScales[3].Label = SLAVE_JERK + " " + ds.JerkUnit;      // スレーブ加加速度の単位
            yScales[3].DirectionType = Scale.DirectionTypes.DirectionRIGHT;

            yScales[2].DecimalPointNum = UnitUtility.GetPrecisionLength(ds.EncoderResolutionView);

            // Each group pairs the shared x scale with its own y scale. Group g gets
            // splineGraphs[g], so splineGraphs[4] is not placed in any group here.
            scrollGroups = new ScrollGroup[4];
            for (int i = 0; i < scrollGroups.Length; i++)
            {
                scrollGroups[i] = new ScrollGroup(xScale, yScales[i]);
            }

            for (int g = 0; g < scrollGroups.Length; g++)
                scrollGroups[g].Add(splineGraphs[g]);

            // Group 0 holds four non-symbol items in this order: splineGraphs[0], pointsGraph,
            // readGraph and the cursor. SetPointGraph relies on that count when it calls
            // RemoveTail(4).
            scrollGroups[0].Add(pointsGraph);       // ポイントグラフ
            scrollGroups[0].Add(readGraph);         // 読込みデータグラフ

            // The cross cursor starts hidden; Draw moves it to ds.SelectedLocation and shows it
            // only while a table row is selected.
            cursor = new Symbol(Symbol.SymbolTypes.SymbolCross, new Point(-1.8, -0.15));
            cursor.Radius = 7;
            cursor.Attribute.Color = ds.Position_Color;

            cursor.Attribute.Thickness = 1;
            cursor.Attribute.Visible = false;
            cursor.Location = new Point(0, 0);

            scrollGroups[0].Add(cursor);
            // Groups are added velocity first, then position, acceleration and jerk; the indexed
            // graphPanel[0] and graphPanel[3] accesses below address the panel's own entries
            // rather than scrollGroups[0] and [3] directly.
            graphPanel.Add(scrollGroups[1]);        // 速度
            graphPanel.Add(scrollGroups[0]);        // 位置
            graphPanel.Add(scrollGroups[2]);        // 加速度
            graphPanel.Add(scrollGroups[3]);        // 加加速度
            graphPanel.Initialize(xScale, yScales[0]);
            graphPanel.LayoutScale();
            graphPanel.FrameColor = GRAPH_SETTING.frameColor;

            // The scroll range extends half a span on each side of the position scale start, with
            // the viewport equal to one span. For example, start −10 and span 20 give minimum −20,
            // maximum 0 and value −10.
            posScrollBar.Value = yScales[0].Start;
            posScrollBar.ViewportSize = yScales[0].Span;
            posScrollBar.Minimum = yScales[0].Start - 0.5f * yScales[0].Span;
            posScrollBar.Maximum = yScales[0].Start + 0.5f * yScales[0].Span;

            graphPanel.SetGraphName(0, LABEL_CORRECT_QUENT);
            graphPanel.SetGraphName(1, SLAVE_VELOCITY);
            graphPanel.SetGraphName(2, SLAVE_ACCELERATION);
            graphPanel.SetGraphName(3, SLAVE_JERK);

            // The loop then maps panel slots 0 to 3 onto splineGraphs[0] to [3] and colours y
            // scales 0 to 3 with ds.LineColor(1) to (4). Its first pass calls slot 0 again, after
            // the call above.
            graphPanel.SetGraphLineInfo(0, splineGraphs[4].Attribute);
            for (int i = 1; i < 5; i++)
            {
                graphPanel.SetGraphLineInfo(i - 1, splineGraphs[i - 1].Attribute);
                yScales[i - 1].StringColor = ds.LineColor(i);
            }

            graphPanel[0][0].Attribute.Visible = false;
            graphPanel[0].YScale.Visible = false;
            graphPanel[3][0].Attribute.Visible = false;
            graphPanel[3].YScale.Visible = false;
            // Loads the real pattern points and plot symbols while drawing is still suppressed.
            SetPointGraph();
            noDraw = false;
        }

        /// <summary>
        /// 0以上値の小数点桁数計算
        /// </summary>
        /// <param name="inValue"></param>
        /// <returns></returns>
        private int CalcFractionLength(double inValue)
        {
            // Values whose integer part is at least 1 return 0 decimals straight away.
            int type = 0;
            if (Math.Floor(Math.Abs(inValue)) > 0)
            {
                return type;
            }
            // "#.######" rounds to six fraction digits and drops the leading zero, so 0.001
            // becomes ".001". A value that rounds to zero at six places has no '.', so it returns
            // 0.
            string svalue = Math.Abs(inValue).ToString("#.######");
            int index = svalue.IndexOf('.');
            if (index < 0)
            {
                return type;
            }
            // Counts fraction digits up to and including the first non-zero one: ".001" gives 3
            // and ".5" gives 1.
            for (int i = index + 1; i < svalue.Length; i++)
            {
                type++;
                if (svalue[i] != '0')
                {
                    break;
                }
            }
            // Capped at 5, so ".000001" (6) yields 5.
            if (type > 5)
            {
                type = 5;
            }
            return type;
        }

        /// <summary>
        /// 設定値を元にポイントを設定する
        /// </summary>
        public void SetPointGraph()
        {
            // Rebuilds the points and their circle symbols from ds.PatternDataList. Unlike
            // setPointGraphRaw, it does not resolve InterpolationValue from InterpolationSelect.
            pointsGraph.Clean();
            // The 4 matches the four non-symbol items that setGraphArea adds to group 0 before any
            // plot symbols.
            scrollGroups[0].RemoveTail(4);
            scrollGroups[0].InfanticideSymbol = true;

            foreach (var patternData in ds.PatternDataList)
            {
                var p = new Point(patternData.X, patternData.Y);

                // 補間方法によって区別する
                if (0 == patternData.InterpolationValue)
                {
                    // Only interpolation value 0 adds the point with its line flag true; 1 and
                    // every other value add it as false.
                    pointsGraph.Add(p, true);
                }
                else if (1 == patternData.InterpolationValue)
                {
                    pointsGraph.Add(p, false);
                }
                else
                {
                    pointsGraph.Add(p, false);
                }

                // Each pattern point also gets a circle symbol of radius 3 in group 0, so the
                // symbols follow the table rows.
                var plotPoint = new Symbol(Symbol.SymbolTypes.SymbolCircle, p);
                plotPoint.Radius = 3;
                cursor.Attribute.Color = GRAPH_SETTING.pointsGraph_lineColor;
                scrollGroups[0].Add(plotPoint);
            }
        }

        /// <summary>
        /// 設定値を元にポイントを設定する
        /// </summary>
        private void setPointGraphRaw()
        {
            // Refills only pointsGraph, with no symbols, after first resolving each row's
            // InterpolationValue.
            pointsGraph.Clean();
            foreach (var patternData in ds.PatternDataList)
            {
                if (null != patternData.InterpolationSelect)
                {
                    // Sets the value to the index whose candidate equals InterpolationType. If
                    // several match, the last one wins; if none match, the previous value is kept.
                    for (int i = 0; i < patternData.InterpolationSelect.Length; i++)
                    {
                        if (patternData.InterpolationSelect[i] == patternData.InterpolationType)
                        {
                            patternData.InterpolationValue = i;
                        }
                    }
                }
                else
                {
                    // Rows with no candidate list get the default candidates and value 1, which
                    // the branch below adds with a false line flag.
                    patternData.InterpolationSelect = INTERPOLATION_SETTING.InterpolationCandidate;
                    patternData.InterpolationValue = 1;
                }

                var p = new System.Windows.Point(patternData.X, patternData.Y);

                // 補間方法によって区別する
                if (0 == patternData.InterpolationValue)
                {
                    pointsGraph.Add(p, true);
                }
                else if (1 == patternData.InterpolationValue)
                {
                    pointsGraph.Add(p, false);
                }
                else
                {
                    pointsGraph.Add(p, false);
                }
            }
        }

        private void setInterPolations()
        {
            // Read data is cleared and the points are refilled before the new fit is built,
            // because SplineFit takes the point lists at construction.
            clearReadData();
            setPointGraphRaw();

            splineFit = new SplineFit(pointsGraph.PointList, pointsGraph.IsLineList); // spline補間用
            splineFit.VelocityX = ds.MasterCycleMovingValue / ds.CycleTime;

            Vector[] vRanges = new Vector[4];                 // 表示数値範囲
            // The ranges come from the fitted curve and its first three derivatives. They replace
            // the configured ranges used by setGraphArea.
            vRanges[0] = splineFit.SplineRange();
            vRanges[1] = splineFit.SplineD1Range();
            vRanges[2] = splineFit.SplineD2Range();  // 加速度データ
            vRanges[3] = splineFit.SplineD3Range();  // 加加速度データ

            // 更新を抑制する
            noDraw = true;

            for (int i = 0; i < 4; i++)
            {
                // Each range is made symmetric around zero: the larger absolute bound is rounded
                // up by CeiledMax, e.g. (−3, 7) becomes (−c, c) with c = CeiledMax(7).
                double max = Math.Max(
                    Math.Abs(vRanges[i].X),
                    Math.Abs(vRanges[i].Y));
                max = CeiledMax(max);

                vRanges[i].X = -1 * max;
                vRanges[i].Y = max;

                // A collapsed range (both bounds within 1e-07, i.e. max 0) is skipped, so the ds
                // minimum and maximum keep their earlier values.
                if (Math.Abs(vRanges[i].X - vRanges[i].Y) > 1e-07)
                {
                    // All four quantities are clamped to the same ds.MinPositionMin and
                    // MinPositionMax bounds before being stored.
                    if (vRanges[i].X < ds.MinPositionMin)
                    {
                        vRanges[i].X = ds.MinPositionMin;
                    }
                    if (vRanges[i].Y > ds.MinPositionMax)
                    {
                        vRanges[i].Y = ds.MinPositionMax;
                    }
                    if (0 == i)
                    {
                        if (vRanges[i].X < ds.MinPositionMin)
                        {
                            vRanges[i].X = ds.MinPositionMin;
                        }
                        if (vRanges[i].Y > ds.MinPositionMax)
                        {
                            vRanges[i].Y = ds.MinPositionMax;
                        }

                        // The clamped bounds are saved in ds per quantity; the position pair is
                        // read back below to set the initial y scale.
                        ds.MinPosition = vRanges[i].X;
                        ds.MaxPosition = vRanges[i].Y;
                    }
                    else if (1 == i)
                    {
                        ds.MinVelocity = vRanges[i].X;
                        ds.MaxVelocity = vRanges[i].Y;
                    }
                    else if (2 == i)
                    {
                        ds.MinAcceleration = vRanges[i].X;
                        ds.MaxAcceleration = vRanges[i].Y;
                    }
                    else if (3 == i)
                    {
                        ds.MinJerk = vRanges[i].X;
                        ds.MaxJerk = vRanges[i].Y;
                    }
                }
            }
            // 更新を抑制する（のを解除する）
            noDraw = false;

            // Rebinds spline graphs 0 to 3 to the new fit. Until this runs they still draw from
            // the previous SplineFit instance.
            splineGraphs[0].SetGraph(splineFit, 0, 1d);
            for (int i = 1; i < 4; i++)
            {
                double rate = 1;
                splineGraphs[i].SetGraph(splineFit, i, rate);
            }

            // 初期の全体表示範囲設定
            yScales[0].SetScaleAndScroll(ds.MinPosition, ds.MaxPosition, 1, null);
        }

        /// <summary>
        /// 切り上げ
        /// </summary>
        /// <param name="tmpMax"></param>
        /// <returns></returns>
        private double CeiledMax(double tmpMax)
        {
            // Writing T for THICKNESS_MAX, the loop divides until the quotient drops below 1,
            // counting k steps. One step is then undone, so ret lies in [1, T) and k−1 steps
            // remain. The value is rounded up to a whole multiple of T^(k−1), keeping one leading
            // base-T digit. For example, 2.3·T² gives k = 3, ceiling 3, result 3·T².
            int tens = 0;
            double ret = tmpMax;
            while ((ret / THICKNESS_MAX) >= 1.0d)
            {
                ret /= THICKNESS_MAX;
                tens++;
            }
            // When the input is already below 1 no step is undone, and Math.Ceiling gives 1 for a
            // positive value and 0 for zero.
            if (0 < tens)
            {
                ret *= THICKNESS_MAX;
                tens--;
            }

            // 切り上げ
            ret = Math.Ceiling(ret);

            for (int i = 0; i < tens; i++)
            {
                ret *= THICKNESS_MAX;
            }

            return ret;
        }

        /// <summary>
        /// グラフ再描画
        /// </summary>
        public void Draw()
        {
            // Skipped while graphs are being rebuilt, or before setGraphArea has created the panel
            // content and cursor.
            if (noDraw)
            {
                return;
            }

            if (graphPanel == null)
            {
                return;
            }

            if (cursor == null)
            {
                return;
            }

            // A full garbage collection runs before and after each panel redraw.
            GC.Collect();

            // The cursor follows the row selected in the data table and is hidden when no row is
            // selected.
            if (ds.TableRowSelected)
            {
                cursor.Location = ds.SelectedLocation;
                cursor.Attribute.Visible = true;
            }
            else
            {
                cursor.Attribute.Visible = false;
            }

            graphPanel.Draw();

            GC.Collect();
        }

        /// <summary>
        /// 設定タブ展開時
        /// </summary>
        private void configExPander_Expanded(object sender, System.Windows.RoutedEventArgs e)
        {
            // Refreshes the cycle time text with two decimals, e.g. 1.5 shows as "1.50", guarding
            // against the event firing before the controls or ds exist.
            if (null != cycleTime_TextBox && null != ds)
            {
                // サイクルタイムの表示更新をしておく
                cycleTime_TextBox.Text = ds.CycleTime.ToString("F2");
            }
        }

        /// <summary>
        /// 設定タブ折りたたみ時
        /// </summary>
        private void configExPander_Collapsed(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// タブ表示変更
        /// </summary>
        private void TabItem_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Resizes the window by the change in tab control height since the last call, e.g. 200
            // to 260 adds 60. lastTabControlHeight must match the layout before the first change.
            Height += configTabControl.ActualHeight - lastTabControlHeight;
            lastTabControlHeight = configTabControl.ActualHeight;
        }

        /// <summary>
        /// クローズボタン
        /// </summary>
        private void closeButton_Click(object sender, RoutedEventArgs e)
        {
            // The window is not closed while the global safety status for this window type is
            // false.
            if (!GlobalVariableSet.GetSafetyStatus(GlobalVariableSet.WindowType.SetFreeCurvePatternWindow))
            {
                return;
            }

            // myClose runs here and again from OnClosing during Close. The second run finds
            // dataWindow already null.
            this.myClose();
            this.Close();
        }

        /// <summary>
        /// ウィンドウクローズ時
        /// </summary>
        protected override void OnClosing(CancelEventArgs e)
        {
            // Refuses to close while the safety status is false, before any communication state is
            // taken.
            if (!GlobalVariableSet.GetSafetyStatus(GlobalVariableSet.WindowType.SetFreeCurvePatternWindow))
            {
                e.Cancel = true;
                return;
            }

            try
            {
                // Paired with ReleaseCommunicationState in the finally block, which runs on every
                // path after this, including the cancel return.
                SetCommunicationState();

                // Skipped for forced quits, because ForcedQuit has already asked the user and set
                // isForcedQuit_.
                if (Visibility.Visible == this.Visibility && !isForcedQuit_) // 強制終了でない場合のみ確認を行う
                {
                    // Either dirty flag triggers the prompt; any answer other than OK cancels the
                    // close.
                    if (ds.IsDirty || vm_.IsDirty)
                    {
                        // MB_OKCANCEL | MB_ICONEXCLAMATION | MB_TASKMODAL、IDOK(1)以外はキャンセル
                        if (1 != MessageBoxW(IntPtr.Zero, WINDOW_CLOSE_MESSAGE, DIALOG_TITLE, 0x2031u))
                        {
                            e.Cancel = true;
                            ReleaseCommunicationState();
                            return;
                        }
                    }
                }

                // ロストフォーカスイベントの解除
                cycleTime_TextBox.LostFocus -= new RoutedEventHandler(cycleTime_TextBox_LostFocus);
                // The LostFocus handlers are unhooked before the panel is unloaded, so no focus
                // change during teardown runs the handlers.
                standardStrokeTextBox.LostFocus -= new RoutedEventHandler(standardStrokeTextBox_LostFocus);
                correctingRangeTextBox.LostFocus -= new RoutedEventHandler(correctingRangeTextBox_LostFocus);
                encoderResolutionTextBox.LostFocus -= new RoutedEventHandler(encoderResolutionTextBox_LostFocus);
                ipuMagnificationTextBox.LostFocus -= new RoutedEventHandler(ipuMagnificationTextBox_LostFocus);
                maxtTansitionFromTextBox.LostFocus -= new RoutedEventHandler(slaveTextBox_LostFocus);
                maxtTansitionToTextBox.LostFocus -= new RoutedEventHandler(slaveTextBox_LostFocus);
                no_TextBox.LostFocus -= new RoutedEventHandler(no_TextBox_LostFocus);

                graphPanel.UnloadPanel();

                // Exceptions during teardown are logged and the close is not cancelled.
                base.OnClosing(e);

                this.myClose();
            }
            catch (Exception ex)
            {
                Logger.ErrorException(LOG_EVENT_ID, ex);
            }
            finally
            {
                ReleaseCommunicationState();
            }
        }

        /// <summary>
        /// ウィンドウクローズ後処理
        /// </summary>
        protected override void OnClosed(EventArgs e)
        {
            // Deregisters the window before base handling; isClosed_ is set only after
            // base.OnClosed returns.
            RemoveManagedWindow();
            base.OnClosed(e);

            isClosed_ = true;
        }

        // Closingイベントに関しての個別処理
        private void myClose()
        {
            // 最新ログ保存
            if (null != usb)
            {
                // Flushes the USB debug log on every close path that reaches this method.
                usb.FlushDebugLog();
            }

            if (null != dataWindow)
            {
                // The field is cleared before Close so that any re-entry during the data window's
                // closing sees null.
                DataTableWindow tmp = dataWindow;
                dataWindow = null;
                tmp.Close();
            }

            dataWindow = null;
        }

        /// <summary>
        /// 強制終了時の処理
        /// </summary>
        /// <returns>false:終了中止 true:終了継続</returns>
        public override bool ForcedQuit()
        {
            // Asks with a standard OK/Cancel box. Cancel brings the window to the front and
            // returns false to stop the quit.
            if (ds.IsDirty || vm_.IsDirty)
            {
                if (MessageBoxResult.Cancel == MessageBox.Show(WINDOW_CLOSE_MESSAGE, DIALOG_TITLE, MessageBoxButton.OKCancel, MessageBoxImage.Exclamation))
                {
                    Activate();
                    return false;
                }
                // Only ds.IsDirty is cleared here; isForcedQuit_ then makes OnClosing skip its own
                // confirmation.
                ds.IsDirty = false;
            }
            isForcedQuit_ = true;
            return true;
        }

        /// <summary>
        /// 新規作成
        /// </summary>
        private void newButton_Click(object sender, RoutedEventArgs e)
        {
            // Unless CheckTabDatas succeeds, nothing happens.
            if (!CheckTabDatas())
            {
                return;
            }

            // Opens a separate window in Standard mode with the same motor settings; this window's
            // data is left as is (newFreeCurve resets in place).
            SetFreeCurvePatternWindow window = new SetFreeCurvePatternWindow(this.MotorClassificationEng, this.MotorEncoder, ExeModes.Standard);
            window.Show();
        }

        /// <summary>
        /// 新規作成
        /// </summary>
        private void newFreeCurve()
        {
            // Resets in place: the x range is set from MasterCycleMovingValue and read data and ds
            // are cleared. The grid is synced, then SetPointGraph rebuilds the symbols before
            // setInterPolations refits. dataWindow must already exist.
            xScale.SetRange(new Vector(0, ds.MasterCycleMovingValue));
            clearReadData();

            ds.ClearData();
            dataWindow.SyncDataGrid(1);

            SetPointGraph();
            setInterPolations();
        }

        /// <summary>
        /// 再作成
        /// </summary>
        private void renewFreeCurve()
        {
            // Same as newFreeCurve but keeps ds's pattern data, so the curve is rebuilt from the
            // current rows.
            xScale.SetRange(new Vector(0, ds.MasterCycleMovingValue));
            clearReadData();

            dataWindow.SyncDataGrid(1);

            SetPointGraph();
            setInterPolations();
        }

        /// <summary>
        /// 開く
        /// </summary>
        private void openButton_Click(object sender, RoutedEventArgs e)
        {
            if (!CheckTabDatas())
            {
                return;
            }

            // ファイル開くダイアログを開いて参照
            SetFreeCurvePatternWindow window = new SetFreeCurvePatternWindow(this.MotorClassificationEng, this.MotorEncoder, ExeModes.Standard);
            // A fresh window shows the file selection; it is shown with the file loaded, or closed
            // when no path comes back.
            String filePath = window.SelectAbsoluteFile();

            if (!String.IsNullOrEmpty(filePath))
            {
                window.SetFile(filePath);
                window.Show();
            }
            else
            {
                window.Close();
            }
        }

        /// <summary>
        /// 上書き保存
        /// </summary>
        private void saveButton_Click(object sender, RoutedEventArgs e)
        {
            if (!CheckTabDatas())
            {
                return;
            }

            // Without a current file path this falls through to the Save As dialog.
            if (null != filePath)
            {
                // すでにファイル読込済みの場合は上書き保存を行う
                if (MessageBoxResult.OK == MessageBox.Show(SAVE_MESSAGE, DIALOG_TITLE, MessageBoxButton.OKCancel, MessageBoxImage.Question))
                {
                    // 保存先ファイルの指定
                    Stream stream;

                    WF.SaveFileDialog saveFileDialog = new WF.SaveFileDialog();

                    // Only the two recognised file types are overwritten in place; any other type
                    // goes to Save As.
                    AbsPosCompensationDataFileType type = ABSPosCompensationDataFile.GetFileType(filePath);
                    if (type == AbsPosCompensationDataFileType.AbsPosCompensationDataFile || type == AbsPosCompensationDataFileType.CsvFile)
                    {
                        // The dialog is never shown: FileName is set to the loaded path and
                        // OpenFile opens that file for writing.
                        saveFileDialog.FileName = filePath;
                        if (string.IsNullOrEmpty(saveFileDialog.FileName))
                        {
                            Save();
                            return;
                        }
                        stream = saveFileDialog.OpenFile();
                        if (null != stream)
                        {
                            // The format is chosen from the file name: CSV names get the CSV
                            // writer, all others the legacy writer.
                            if (ZalroRo.Application.Data.Files.ABSPosCompensationDataFile.IsCsvFile(saveFileDialog.FileName))
                            {
                                Write_AbsDataFileCsv(stream, saveFileDialog.FileName);
                            }
                            else
                            {
                                Write_AbsDataFile(stream, saveFileDialog.FileName);
                            }
                            stream.Close();

                            // After the stream is closed, the view model is given the same file
                            // name, the title is updated and ds is marked clean. Cancelling the
                            // confirmation leaves everything unchanged.
                            vm_.WriteCorrectionData(saveFileDialog.FileName, true);
                            this.Title = WINDOW_TITLE + Path.GetFileName(filePath);
                            ds.IsDirty = false;
                        }
                    }
                    else
                    {
                        Save();
                    }

                }
            }
            else
            {
                Save();
            }
        }

        /// <summary>
        /// 名前を付けて保存する
        /// </summary>
        private void saveAsButton_Click(object sender, RoutedEventArgs e)
        {
            if (!CheckTabDatas())
            {
                return;
            }
            this.Save();
        }


        /// <summary>
        /// 名前を付けて保存処理
        /// </summary>
        private void Save()
        {
            Stream stream;
            string filename = "";
            string dire = "";

            WF.SaveFileDialog saveFileDialog = new WF.SaveFileDialog();

            // The default extension comes from ResourceUtility for the current device series.
            string ext = ResourceUtility.GetExtension(currentDeviceSeries, ResourceUtility.FUNCTION_ALL, ResourceUtility.FileType.DAT_AbsolutePositionCorrectData, ResourceUtility.MOTORCLS_ALL, "", true);
            string motorCls = MotorClassificationEng;

            // Each series sets a base filter, which is replaced when the motor class is ROTARY,
            // DISC or LINEAR. Any other series leaves DefaultExt and Filter unset.
            if (currentDeviceSeries == "VC2")
            {
                saveFileDialog.DefaultExt = "*." + ext;
                saveFileDialog.Filter = LanguageXmlSettings.getValue("AbsoluteDataFileSaveFilterVC2");

                if (motorCls == "ROTARY")
                {
                    saveFileDialog.Filter = LanguageXmlSettings.getValue("AbsoluteDataFileSaveFilterVC2_ROTARY");
                }
                else if (motorCls == "DISC")
                {
                    saveFileDialog.Filter = LanguageXmlSettings.getValue("AbsoluteDataFileSaveFilterVC2_DISC");
                }
                else if (motorCls == "LINEAR")
                {
                    saveFileDialog.Filter = LanguageXmlSettings.getValue("AbsoluteDataFileSaveFilterVC2_LINEAR");
                }
            }
            else if (currentDeviceSeries == "VPS")
            {
                saveFileDialog.DefaultExt = "*." + ext;
                saveFileDialog.Filter = LanguageXmlSettings.getValue("AbsoluteDataFileSaveFilterVPS");

                if (motorCls == "ROTARY")
                {
                    saveFileDialog.Filter = LanguageXmlSettings.getValue("AbsoluteDataFileSaveFilterVPS_ROTARY");
                }
                else if (motorCls == "DISC")
                {
                    saveFileDialog.Filter = LanguageXmlSettings.getValue("AbsoluteDataFileSaveFilterVPS_DISC");
                }
                else if (motorCls == "LINEAR")
                {
                    saveFileDialog.Filter = LanguageXmlSettings.getValue("AbsoluteDataFileSaveFilterVPS_LINEAR");
                }
            }
            else if (currentDeviceSeries == "VPH")
            {
                saveFileDialog.DefaultExt = "*." + ext;
                saveFileDialog.Filter = LanguageXmlSettings.getValue("AbsoluteDataFileSaveFilterVPH");
                if (motorCls == "ROTARY")
                {
                    saveFileDialog.Filter = LanguageXmlSettings.getValue("AbsoluteDataFileSaveFilterVPH_ROTARY");
                }
                else if (motorCls == "DISC")
                {
                    saveFileDialog.Filter = LanguageXmlSettings.getValue("AbsoluteDataFileSaveFilterVPH_DISC");
                }
                else if (motorCls == "LINEAR")
                {
                    saveFileDialog.Filter = LanguageXmlSettings.getValue("AbsoluteDataFileSaveFilterVPH_LINEAR");
                }
            }


            saveFileDialog.InitialDirectory =
                Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            saveFileDialog.RestoreDirectory = true;

            // A cancelled dialog leaves filePath, the title and the dirty flag untouched.
            if (showFileDialog(saveFileDialog).Equals(WF.DialogResult.OK))
            {
                stream = saveFileDialog.OpenFile();
                if (null != stream)
                {
                    if (ZalroRo.Application.Data.Files.ABSPosCompensationDataFile.IsCsvFile(saveFileDialog.FileName))
                    {
                        // 新規ファイル形式csvへの保存
                        Write_AbsDataFileCsv(stream, saveFileDialog.FileName);
                        stream.Close();
                    }
                    else
                    {
                        // 旧形式ファイルへの保存
                        Write_AbsDataFile(stream, saveFileDialog.FileName);
                        stream.Close();
                    }

                    vm_.WriteCorrectionData(saveFileDialog.FileName, true);
                    // The chosen name becomes the current file, so later overwrite saves reuse it.
                    this.filePath = saveFileDialog.FileName;
                    this.Title = WINDOW_TITLE + Path.GetFileName(filePath);

                    ds.IsDirty = false;
                    filename = Path.GetFileName(filePath);

                    // ファイル保存ディレクトリを保持しておく
                    dire = filePath.Replace(filename, "");
                    Settings.SetValue("currentdirectory", dire, true);
                }
            }
        }

        /// <summary>
        /// 印刷ボタン
        /// </summary>
        private void printButton_Click(object sender, RoutedEventArgs e)
        {
            if (!CheckTabDatas())
            {
                return;
            }

            // OpenGL is switched off so the redraw below produces WPF drawing data for
            // CopyForPrint; it is switched back on at the end.
            graphPanel.IsOpenGL = false;

            // 印刷イメージを作る為に再描画する
            Draw();

            string loadedFilePath = "";
            string loadedFileWriteTime = "";
            GraphPanel printPanel = graphPanel.CopyForPrint();
            printPanel.GraphBackground = System.Windows.Media.Colors.White;

            // The file name and last write time are printed only for a saved file with no unsaved
            // changes; otherwise both stay empty.
            if (null != filePath && !ds.IsDirty)
            {
                // 保存済みで変更のない状態
                loadedFilePath = Path.GetFileName(filePath);
                loadedFileWriteTime = File.GetLastWriteTime(filePath).ToString();
            }

            PrinterModeSelectionWindow modeSelection = new PrinterModeSelectionWindow();
            modeSelection.SetRadioButtonAllAreaCaption(LanguageXmlSettings.getValue("printFreeCurveAllPrint"));
            modeSelection.SetRadioButtonSelectAreaCaption(LanguageXmlSettings.getValue("printFreeCurveGraphPrint"));
            // Only an accepted mode dialog prints. The all-area radio button selects the true flag
            // passed to Printer.
            if (true == modeSelection.ShowDialog())
            {
                Mouse.OverrideCursor = Cursors.Wait;    // 印刷時にカーソルを違う形状に変更

                try
                {
                    // Serial number, creation date and version from the view model are copied into
                    // ds before the printer reads it.
                    ds.SetUserParameterDatas(vm_.SerialNumberText, vm_.DisplayCreateDate, vm_.VersionText);

                    if (true == modeSelection.RadioButtonAllAreaIsChecked())
                    {
                        Printer printer = new Printer(ds, printPanel, loadedFilePath, loadedFileWriteTime, true, this);
                        Mouse.OverrideCursor = null;
                        printer.PrintOut();
                    }
                    else
                    {
                        Printer printer = new Printer(ds, printPanel, loadedFilePath, loadedFileWriteTime, false, this);
                        Mouse.OverrideCursor = null;
                        printer.PrintOut();
                    }
                }
                catch (Exception err)
                {
                    // Print errors are shown as a message box, and the wait cursor is reset on
                    // both paths.
                    Mouse.OverrideCursor = null;
                    MessageBox.Show(err.Message,
                                      DIALOG_TITLE,
                                      MessageBoxButton.OK,
                                      MessageBoxImage.Error);
                }
                Mouse.OverrideCursor = null;
            }

            // The temporary WPF drawing data is released from both panels before OpenGL is
            // restored and the graph is redrawn.
            graphPanel.ClearWpfDrawData();
            printPanel.ClearWpfDrawData();

            graphPanel.IsOpenGL = true;
            Draw();
            GC.Collect();
        }

        /// <summary>
        /// キャプチャボタン
        /// </summary>
        private void captureButton_Click(object sender, RoutedEventArgs e)
        {
            graphPanel.HardCopy();
        }

        /// <summary>
        /// グラフ表示切替メニュー選択処理
        /// </summary>
        private void visibleMenueItem_Click(object sender, RoutedEventArgs e)
        {
            // Visibility cannot be toggled while read data is valid.
            if (this.isReadDataValid)
            {
                return;
            }

            var item = sender as MenuItem;
            // The index is the number after '_' in the menu item name, e.g. a name ending "_2"
            // toggles GraphSettingList[2] and splineGraphs[1], so indices start at 1. A name
            // without '_' would throw.
            var index = int.Parse(item.Name.Split('_')[1]);

            ds.GraphSettingList[index].Visible = !ds.GraphSettingList[index].Visible;
            item.IsChecked = ds.GraphSettingList[index].Visible;
            splineGraphs[index - 1].Attribute.Visible = item.IsChecked;
            Draw();
        }

        /// <summary>
        /// データテーブル表示
        /// </summary>
        private void dataTableButton_Click(object sender, RoutedEventArgs e)
        {
            // Keeps a single data table window; myClose clears the field when this window closes,
            // so a later click creates a new one.
            if (null == dataWindow)
            {
                dataWindow = new DataTableWindow(this.ds, this);
                dataWindow.Show();
            }
            else
            {
                dataWindow.Show();
                dataWindow.Activate();
            }
        }

        /// <summary>
        /// 描画ボタン
        /// </summary>
        private void drawButton_Click(object sender, RoutedEventArgs e)
        {
            DrawCurve();
        }

        private void DrawCurve()
        {
            // Refits and redraws, then resets the slave axis slider to 1.
            setInterPolations();

            Draw();
            slaveAxisRate_Slider.Value = 1;
        }

        /// <summary>
        /// 書込みボタン
        /// </summary>
        private void writeButton_Click(object sender, RoutedEventArgs e)
        {
            // A non-empty message from ExclusiveCheck(0) blocks the write and is shown as an
            // error.
            string message = ExclusiveCheck(0);
            if (!String.IsNullOrEmpty(message))
            {
                MessageBox.Show(message,
                                  DIALOG_TITLE,
                                  MessageBoxButton.OK,
                                  MessageBoxImage.Error);
                return;
            }
            // Without an open USB connection the write stops with the USB error message.
            if (!usb.IsOpen)
            {
                ShowUsbErrorMessage();
                return;
            }

            try
            {
                // IsWritable can stop the write silently. Only UsbException is caught and logged;
                // other exceptions propagate to the caller.
                if (!IsWritable())
                {
                    return;
                }

                writeDevice();
            }
            catch (UsbException err)
            {
                Logger.ErrorException(LOG_EVENT_ID, err);       // ログを記録
                ShowUsbErrorMessage();
            }
        }

        /// <summary>読込みボタン
        /// </summary>
        private void readButton_Click(object sender, RoutedEventArgs e)
        {
            // Reading is delegated entirely to ReadFromDeviceValue with this window and true.
            ReadFromDeviceValue(this, true);
        }
    }
}
