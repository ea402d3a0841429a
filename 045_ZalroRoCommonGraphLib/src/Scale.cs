/*
 * Computes the tick marks of a linear axis and draws them. A full data range (minStart, maxSpan)
 * and a zoom rate give the visible window (start, span), which SetScaleAndScroll derives and
 * mirrors into an optional ScrollBar. SetScale then turns that window and the pixel length width
 * into tickMarkList, picking a rounded step and deciding which ticks carry labels. The draw
 * methods read only that list through Count, Value, Loc and IsLabeled, so SetScale must run again
 * after any range, width or direction change. DirectionType sets the unit vectors e and e2 and the
 * LocationType that every placement depends on.
 */
using System;
using System.Globalization;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Shapes;
using OpenGL;

namespace ZalroRo.Common.Graph.Lib
{
    /// <summary>
    /// Keeps three ranges apart: minStart..minStart+maxSpan is the whole data range,
    /// start..start+span is the visible window, and width is the pixel length that window is drawn
    /// over.
    /// </summary>
    public class Scale
    {
        // DirectionTypes 値の意味と仮想座標系x, y軸の方向に仮想座標系x, y軸方向に正のSpan を与えた時に表示される目盛の方向
        // DirectionNormal DirectionRight DirectionLeft DirectionReverse
        //   |          |         |            |
        //   | ---->  x |        y|            | <----y
        //   |     <-- x | x <--   |      y --->| y
        //  x|        y|   |       |
        public enum DirectionTypes
        {
            /// <summary>
            /// setDirection maps each value to a tick vector e, an axis vector e2 and a
            /// LocationType. DirectionLeftSide matches DirectionLEFT there and differs only in
            /// DrawLabel placement and in getTickStringMatrix.
            /// </summary>
            DirectionRIGHT = -1,  DirectionNORMAL = 0, DirectionLEFT = 1, DirectionREVERSE = 2, DirectionLeftSide = 3
        }
        public enum LocationTypes
        {
            /// <summary>
            /// With NORMAL, tick positions run along x from the start point. With REVERSE they run
            /// along y and are flipped as width - Loc, so larger values sit higher on the canvas.
            /// </summary>
            LocationNORMAL = 0, LocationREVERSE = 1
        }
        public enum TickStringTypes
        {
            /// <summary>
            /// DrawScaleLabel formats by this value. Normal uses three decimals, RoundInt uses
            /// none, Auto and OrderDecimalPoint use DecimalPointNum (only Auto has it recomputed by
            /// SetScale), and OnOff writes text only for 0 and 1. The aliases share numeric values,
            /// so each alias hits the same switch case as its target.
            /// </summary>
            TickStringNormal, TickStringAuto, TickStringRoundInt, TickStringOrderDecimalPoint, TickStringOnOff
            // Decimal ticks, fixed three-decimal ticks, and the 0/1 bit scale.
            , Float = TickStringAuto, Complex = TickStringAuto, Integer1 = TickStringNormal, Same = TickStringNormal, OnOff = TickStringOnOff, Simple = TickStringOnOff
        }
        /// <summary>
        /// Used in two roles: as the minimum pixel gap between labels in HasLabelSpace, and as the
        /// base 10 in the Math.Pow calls of CalTick and RangeRoundUp.
        /// </summary>
        private const double MIN_SPAN = 10;
        protected double start;             // 目盛を切る範囲の開始値
        protected double span;              // 目盛を切る範囲(start - start + span)
        protected double width;             // 目盛線の長さ
        protected double minStart;          // 倍率変更前の目盛を切る範囲の最小値
        protected double maxSpan;           // 倍率変更前の目盛を切る範囲
        protected string label;
        protected DirectionTypes directionType;// 目盛開始点から目盛方向に dir値を入れれば目盛線方向が得られる
        protected Vector e;                 // x,y 目盛方向単位ベクトル、目盛線方向に正
        protected Vector e2;                // x,y 目盛線方向単位ベクトル、e2xe = 1
        /// <summary>
        /// Stores half of ScaleTextWidth; the property getter doubles it and the setter halves it.
        /// </summary>
        protected double w;                 // x 目盛文字位置調整
        protected double h;                 // y 目盛文字表示位置調整 (高さ)
        protected Point startPoint;         // 目盛開始地点
        protected Brush lineBrush;
        protected Brush stringBrush;
        protected Color stringColor;
        protected DoubleCollection dashArray;
        protected int decimalPointNum;      // 目盛の小数点以下の桁数
        private TickStringTypes tickStringType;
        protected int tickStringNum;        // 目盛(数字)のラベル数(これでMAXとするラベル数を決める)
        protected double tickFontSize = 12; // 目盛文字のフォントサイズ
        /// <summary>
        /// Window size relative to the full range. SetScaleAndScroll sets span = maxSpan * rate, so
        /// 1 shows everything, below 1 zooms in and above 1 shows margins around the data.
        /// </summary>
        protected double rate = 1;          // レンジスケール倍率　現在の開始、終了、最小をすべて考慮して
        protected bool doCalTick = true;    // true:細分化して目盛表示　false:細分化せずに目盛表示
        private bool visible = true;

        /// <summary>
        /// One tick. Value is in data units and Loc is its pixel offset from the window start along
        /// the axis, before any REVERSE flip. IsLabeled and IsLined tell the draw methods whether
        /// to print a label and a grid line.
        /// </summary>
        protected class tickMark
        {
            private double value;
            private double loc;
            private bool isLabeled;
            private bool isLined;

            // Constructor
            public tickMark()
            {
                value = 0;
                loc = 0;
                isLabeled = false;
                isLined = false;
            }
            /// <summary>
            /// Tick marks are mutable, so CopyMembers clones each one to keep the copy's labels
            /// independent of this scale.
            /// </summary>
            public tickMark Clone()
            {
                tickMark myClone = new tickMark
                {
                    value = value,
                    loc = loc,
                    isLabeled = isLabeled,
                    isLined = isLined
                };
                return myClone;
            }
            // Accessor
            public double Value
            {
                get { return value; }
                set { this.value = value; }
            }
            public double Loc
            {
                get { return loc; }
                set { loc = value; }
            }
            public bool IsLabeled
            {
                get { return isLabeled; }
                set { isLabeled = value; }
            }
            public bool IsLined
            {
                get { return isLined; }
                set { isLined = value; }
            }
        };
        /// <summary>
        /// Replaced wholesale by each SetScale call; it is empty until SetScale first runs.
        /// </summary>
        protected List<tickMark> tickMarkList;

        protected LocationTypes locationMode;

        /// <summary>
        /// Target number of divisions: SetScale divides span by this before rounding the step.
        /// </summary>
        protected int div;         // 目盛数
        /// <summary>
        /// SetScale aims for about this many labels across the window when it picks how many steps
        /// lie between labels.
        /// </summary>
        protected int maxScaleDiv; // 目盛数の最大値
        /// <summary>
        /// Set by CalTick to 1, 2 or 5 (or -1 for a non-positive step), and to 1 when doCalTick is
        /// false; calScalDiv picks its multiplier list from it.
        /// </summary>
        protected int divType;     // 1 2 5
        /// <summary>
        /// Minimum pixel distance between labelled ticks; SetScale widens the label interval until
        /// it is met.
        /// </summary>
        protected double minScaleSpanDot; // 目盛表示される間隔の最小値
        /// <summary>
        /// Data distance between labelled ticks (delta * calScalCnt), passed to the tick string
        /// formatters.
        /// </summary>
        protected double labeldTickSpanValue;//ラベルが付いている目盛の、一つあたりの値

        /// <summary>
        /// グラフ描画領域上に小数点があると、データを表示する領域が削られるので、それを防ぐために、floatを invisibleにして、領域をつくる用のスケール
        /// </summary>
        public int DecimalPointNum { get => decimalPointNum; set => decimalPointNum = value; }
        public bool Visible { get => visible; set => visible = value; }
        public TickStringTypes TickStringType { get => tickStringType; set => tickStringType = value; }

        /// <summary>
        /// もし、ラベル数を制限しない場合は 0
        /// </summary>
        public int TickStringNum { get => tickStringNum; set => tickStringNum = value; }

        /// <summary>
        /// 最終目盛ラベルを表示するか(グラフ表示領域全体にスケールが設定されている場合はtrue推奨)
        /// </summary>
        public bool IsLastTickLabelVisible { get => isLastTickLabelVisible_; set => isLastTickLabelVisible_ = value; }

        private bool isLastTickLabelVisible_ = true;
        /// <summary>
        /// Defaults to a -1..1 range with 4 divisions. Width stays 0 until set, so a SetScale
        /// before that puts every tick at Loc 0.
        /// </summary>
        public Scale()
        {
            start = -1.0;
            span = 2.0;
            minStart = -1.0;
            maxSpan = 2.0;
            label = null;
            // Goes through the property so setDirection fills e, e2 and LocationType; assigning
            // the field alone would leave the vectors zero.
            DirectionType = DirectionTypes.DirectionNORMAL;
            w = 15;
            h = 5;
            startPoint = new Point(0, 0);
            lineBrush = Brushes.Blue;
            stringBrush = Brushes.Blue;
            dashArray = new DoubleCollection();
            // A one-entry WPF dash array gives equal dashes and gaps of 2 stroke widths.
            dashArray.Add((double)(2));
            tickMarkList = new List<tickMark>();
            minScaleSpanDot = 0;
            div = 4;
            maxScaleDiv = div;

            locationMode = LocationTypes.LocationNORMAL;
        }

        /// <summary>
        /// Builds a plain Scale and fills it through CopyMembers.
        /// </summary>
        public virtual Scale CopyForPrint()
        {
            Scale copy = new Scale();
            // Shares brushes and dashArray with the original but deep-copies the tick list.
            // decimalPointNum, tickStringNum and isLastTickLabelVisible_ are copied as well.
            this.CopyMembers(ref copy);
            return copy;
        }

        // Copy members
        protected void CopyMembers(ref Scale copy)
        {
            copy.Start = this.Start;
            copy.Span = this.Span;
            copy.width = this.width;
            copy.minStart = this.minStart;
            copy.maxSpan = this.maxSpan;
            copy.Label = this.Label;
            // The DirectionType setter reruns setDirection, which resets e, e2 and locationMode;
            // those are copied again below, so the source's values win. Moving the locationMode
            // line above this one would lose the source's LocationType.
            copy.DirectionType = this.DirectionType;
            copy.e = this.e;    // x,y 目盛方向単位ベクトル、目盛線方向に正
            copy.e2 = this.e2;// x,y 目盛線方向単位ベクトル、e2xe = 1
            copy.w = this.w;    // x 目盛文字位置調整
            copy.h = this.h;    // y 目盛文字表示位置調整 (高さ)
            copy.startPoint = this.startPoint;    // 目盛開始地点
            copy.lineBrush = this.lineBrush;
            copy.stringBrush = this.stringBrush;
            copy.stringColor = this.stringColor;
            copy.dashArray = this.dashArray;
            copy.tickFontSize = this.tickFontSize;
            copy.rate = this.rate;
            copy.tickStringType = this.tickStringType;
            copy.decimalPointNum = this.decimalPointNum;
            copy.tickStringNum = this.tickStringNum;
            copy.isLastTickLabelVisible_ = this.isLastTickLabelVisible_;
            copy.tickMarkList = new List<tickMark>();
            for (int i = 0; i < this.tickMarkList.Count; i++)
            {
                copy.tickMarkList.Add(tickMarkList[i].Clone());
            }
            copy.locationMode = this.locationMode;

            copy.div = this.div;
            copy.maxScaleDiv = this.maxScaleDiv;
            copy.divType = this.divType;
            copy.minScaleSpanDot = this.minScaleSpanDot;
            copy.labeldTickSpanValue = this.labeldTickSpanValue;
            copy.visible = this.visible;
            copy.doCalTick = this.doCalTick;
        }
        // 伝えられた(目盛幅、目盛数、データ値、[目盛表示形式])
        // 目盛文字列の作成
        protected virtual string tickStrig(double value, double delta, string option)
        {
            return value.ToString(option);
        }
        /// <summary>
        /// Derives the decimal count from the step: delta 0.25 gives log10 = -0.60, floor -1, so
        /// format "F1".
        /// </summary>
        protected virtual string tickStrigAuto(double value, double delta, string option)
        {
            string fomat = "F" + calcFractionLength(delta).ToString();
            return (1.0 * value).ToString(fomat);
        }
        /// <summary>
        /// Treats values within 0.01 of 0 or 1 as Off or On. Any other value returns an empty
        /// string, so its label stays blank.
        /// </summary>
        protected virtual string tickStrigOnOff(double value, double delta, string option)
        {
            string tickStr = "";
            if (Math.Abs(value) < 0.01)
            {
                tickStr = "Off";
            }
            else if (Math.Abs(value - 1.0) < 0.01)
            {
                tickStr = "On";
            }
            return tickStr;
        }
        /// <summary>
        /// Decimal places needed to show a step. For delta 0.05, log10 = -1.30, floor -2, so 2;
        /// delta 20 gives -1, clamped to 0; delta 0 keeps the default 2.
        /// </summary>
        public static int calcFractionLength(double delta)
        {
            int length = 2;
            delta = Math.Abs(delta);
            if (delta > 0)
            {
                length = 0 - (int)Math.Floor(Math.Log10(delta));
                if (length < 0)
                    length = 0;
            }
            return length;
        }
        /// <summary>
        /// range.X is the minimum and range.Y the maximum; the current rate is kept.
        /// </summary>
        public virtual void SetRange(Vector range)
        {
            SetScaleAndScroll(range.X, range.Y, rate, null);
        }
        public virtual void SetRange(Vector range, ScrollBar scrollBar)
        {
            SetScaleAndScroll(range.X, range.Y, rate, scrollBar);
        }
        /// <summary>
        /// Builds a full range one rounded-up width long with the data roughly centred. For range
        /// (3,17), k=1: delta = RangeRoundUp(14) = 20, start rounds down to 2, end up to 18, 8
        /// tenths are used, n = 1, so the range becomes 0..20. k below 1 widens the range; k = 0
        /// acts as 1.
        /// </summary>
        public virtual void SetRange(Vector range, double k)
        {
            double delta = 1;
            if (k != 0)
            {
                delta = 1 / k;
            }

            delta = RangeRoundUp(delta * (range.Y - range.X));
            double start = RoundDownValue(range.X, delta * 0.1);
            double end = RoundUpValue(range.Y, delta * 0.1);
            // Integer division halves the unused tenths of delta, giving how many to put below the
            // data.
            int n = (10 - (int)Math.Floor((end - start) / (delta * 0.1))) / 2;
            start -= n * delta * 0.1;
            SetScaleAndScroll(start, start + delta, rate, null);
        }
        /// <summary>
        /// Rebuilds tickMarkList from start, span, width, div, MaxScaleDiv and minScaleSpanDot.
        /// Call it after any of these change and before drawing.
        /// </summary>
        public virtual void SetScale()
        {
            //目盛表示の細分化計算
            tickMarkList = new List<tickMark>();
            double delta = 0;
            if (doCalTick)
            {
                // CalTick snaps span/div to 1, 2 or 5 × 10^n. For span 2 and div 4 the raw 0.5
                // becomes step 0.5 with divType 5.
                delta = CalTick(span / div, out divType);
            }
            else
            {
                delta = span / div;
                divType = 1;
            }

            double end = start + span;
            // Ticks sit on integer multiples of delta inside the window. Start -1, end 1 and delta
            // 0.5 give indexes -2..2, values -1, -0.5, 0, 0.5, 1.
            int firstScale = (int)Math.Ceiling(start / delta);
            int endScale = (int)Math.Floor(end / delta);
            // IsDirectionVertical is false for LEFT, RIGHT and LeftSide. For those, when the
            // window reaches the end of the full range (within 1e-6), one more tick is added and
            // clamped below to that end, so the top of the range always gets a tick.
            if (!IsDirectionVertical())
            {
                if (minStart + maxSpan - end < 0.000001)
                    endScale = (int)Math.Ceiling(end / delta);
                else
                    endScale = (int)Math.Floor(end / delta);
            }

            double k = 0;
            // Pixels per data unit. A zero span leaves k at 0, so every tick lands at Loc 0.
            if (span != 0)
                k = width / span;
            // Makes Loc = (value - start) * k, so the window start is at pixel 0.
            double offset = -k * start;

            //目盛表示数制限による表示形式指定部
            int scaleDiv = (int)Math.Round(span / MaxScaleDiv / delta);
            if (scaleDiv < 1)
                scaleDiv = 1;
            // Enforces the pixel gap: if a step is 8 px and minScaleSpanDot is 20, scaleDiv
            // becomes ceil(2.5) = 3.
            if (scaleDiv * delta * k < minScaleSpanDot)
            {
                scaleDiv = (int)Math.Ceiling(minScaleSpanDot / (delta * k));
            }
            // Rounds the interval up to a value that keeps labels on round numbers; with divType 5
            // an interval of 3 becomes 4, i.e. labels every 2.0.
            int calScalCnt = calScalDiv(scaleDiv, divType);
            for (int i = firstScale; i <= endScale; i += 1)
            {
                tickMark mark = new tickMark();
                double value = i * delta;
                if (!IsDirectionVertical())
                {
                    // Clamps the extra tick added for LEFT/RIGHT/LeftSide onto the end of the full
                    // range.
                    value = Math.Min(value, minStart + maxSpan);
                }
                mark.Value = value;
                mark.Loc = value * k + offset;
                // Every tick built here gets a grid line; only labels are thinned below.
                mark.IsLined = true;
                tickMarkList.Add(mark);
            }

            // The OnOff branch labels only ticks whose value is exactly 0 or 1. It leaves
            // labeldTickSpanValue from the previous run and does not update DecimalPointNum.
            if (TickStringType == TickStringTypes.TickStringOnOff)
            {
                //ON OFFのラベル強制設定
                foreach (tickMark mark in tickMarkList)
                {
                    if (mark.Value == 0)
                    {
                        mark.IsLabeled = true;
                    }

                    if (mark.Value == 1)
                    {
                        mark.IsLabeled = true;
                    }
                }
            }
            else
            {
                //ON OFF以外のラベル強制設定
                labeldTickSpanValue = delta * calScalCnt;
                // First tick number that is a multiple of the label interval, so labels fall on
                // multiples of delta*calScalCnt. For start -1, delta 0.5 and interval 4 this is 0,
                // i.e. value 0.
                int calStart = calScalCnt * (int)Math.Ceiling(start / (delta * calScalCnt));
                // When one label interval covers every tick, or no multiple falls in range, only
                // the middle tick (index Count/2, e.g. 2 of 5) is labelled. The early return also
                // skips the DecimalPointNum update below.
                if (calScalCnt >= endScale - firstScale || calStart > endScale)
                {
                    //スケールの細分化が目盛間隔より大きいので一つだけ表示
                    if (tickMarkList.Count > 0)
                    {
                        int middleIndex = tickMarkList.Count / 2;
                        tickMarkList[middleIndex].IsLabeled = true;
                    }
                    return;
                }
                else if (LocationType == LocationTypes.LocationNORMAL)
                {
                    SetIsLabeled(tickMarkList, firstScale, endScale, calScalCnt, calStart);
                }
                else
                {
                    if (TickStringNum == 0)
                    {
                        SetIsLabeled(tickMarkList, firstScale, endScale, calScalCnt, calStart);
                    }
                    else
                    {
                        // Even split by list position: 21 ticks with TickStringNum 5 give an
                        // interval of 4, so indexes 0, 4, 8 and so on are tried.
                        int labelInterval = tickMarkList.Count() / TickStringNum;
                        if (labelInterval < 1)
                            labelInterval = 1;
                        int index = 0;
                        while (index < tickMarkList.Count())
                        {
                            SetIsLabeled(tickMarkList, index, index + labelInterval);
                            index += labelInterval;
                        }
                    }

                }
            }

            // 自動小数点追加
            if (tickStringType == TickStringTypes.TickStringAuto)
            {
                // Auto mode sizes the decimals from the tick values across the whole range, not
                // just the window, so labels keep one format while scrolling. Value(0) returns 0
                // for an empty list.
                DecimalPointNum = MaxDisplayFloat(Value(0), minStart, minStart + maxSpan, delta);
            }

            return;
        }
        /// <summary>
        /// インデックス一つ置きにラベルの Visibilityを設定
        /// </summary>
        /// <param name="tickMarkList">目盛り</param>
        /// <param name="firstIndex">ラベルを設定するインデックスの最初の値</param>
        /// <param name="lastIndex">ラベルを設定するインデックスの最後の値</param>
        /// <param name="interval">ラベルを設定する目盛りの間隔</param>
        /// <param name="scaleIndex">最初の目盛りのID</param>
        private void SetIsLabeled(List<tickMark> tickMarkList, int firstIndex, int lastIndex, int interval, int scaleIndex)
        {
            for (int Index = (scaleIndex - firstIndex); Index <= (lastIndex - firstIndex); Index += interval)
            {
                SetIsLabeled(tickMarkList, Index, Index + interval);
            }
        }
        /// <summary>
        /// ラベルを追加できるか
        /// </summary>
        /// <param name="tickMarkList">目盛り</param>
        /// <param name="index">現在のインデックス</param>
        /// <param name="nextIndex">次ラベルを表示するインデックス</param>
        private void SetIsLabeled(List<tickMark> tickMarkList, int index, int nextIndex)
        {
            int lastIndex = tickMarkList.Count - 1;
            if (index < 0 || lastIndex <= index || nextIndex < 0)
                return;
            var current = tickMarkList[index];

            if (lastIndex < nextIndex)
            {
                current.IsLabeled = true;
                return;
            }

            var next = tickMarkList[nextIndex];
            var displayNext = HasLabelSpace(current.Loc, next.Loc, MIN_SPAN);
            if (nextIndex < lastIndex)
            {
                current.IsLabeled = displayNext;
                return;
            }
            if (nextIndex == lastIndex)
            {
                current.IsLabeled = true;
                next.IsLabeled = displayNext || IsLastTickLabelVisible;
            }

        }
        /// <summary>
        /// ラベルを表示できる軸の向きか
        /// </summary>
        /// <returns></returns>
        private bool IsDirectionVertical()
        {
            if (DirectionType == DirectionTypes.DirectionNORMAL || directionType == DirectionTypes.DirectionREVERSE)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 目盛り間に、ラベルを表示するのに十分な領域があるか
        /// </summary>
        /// <param name="currentPos">位置</param>
        /// <param name="nextPos">表示したい位置</param>
        /// <param name="span">ラベルを表示するのに最低限必要な領域</param>
        /// <returns></returns>
        private bool HasLabelSpace(double currentPos, double nextPos, double span)
        {
            bool hasLabelSpace = true;
            double pixOnScale = Math.Abs(currentPos - nextPos);
            if (span > pixOnScale) hasLabelSpace = false;
            return hasLabelSpace;

        }
        /// <summary>
        /// The loop bodies are empty; the iterator measures pos before stepping it. The first loop
        /// walks from posOrg down to posMin and the second from posOrg+delta up to posMax. Both
        /// stop early once 5 decimals are reached, which is the cap.
        /// </summary>
        private static int MaxDisplayFloat(double posOrg, double posMin, double posMax, double delta)
        {
            int maxFloatPoint = 0;
            //	Valueの表示値を仮想座標系の左から取得し右で終了する。途中で最大小数点数が
            //	5桁になった場合はループを抜ける。（他の似たループも同様）

            double pos;
            for (pos = posOrg; (pos >= posMin) && (maxFloatPoint < 5); maxFloatPoint = Math.Max(maxFloatPoint, GetDisplayFloat(pos, 5, 1)), pos -= delta)
            {
            }

            for (pos = posOrg + delta; (pos <= posMax) && (maxFloatPoint < 5); maxFloatPoint = Math.Max(maxFloatPoint, GetDisplayFloat(pos, 5, 1)), pos += delta)
            {
            }

            return maxFloatPoint;
        }
        /// <summary>
        /// Formats with floatPoint1 decimals when |value| &lt; 1, otherwise floatPoint2, then
        /// strips trailing zeros to count the decimals that matter. With the (5,1) used above: 0.25
        /// → "0.25000" → 2; 2.5 → "2.5" → 1; 3 → "3.0" → 0.
        /// </summary>
        private static int GetDisplayFloat(double value,
                        int floatPoint1, // 1.0 <= |value| < 10.0 の場合に有効な小数点位置
                        int floatPoint2 // 1.0 <= |value| < 10.0 の場合に無効な小数点位置
                       )
        {
            int pointNum = Math.Abs(value) < 1.0 ? floatPoint1 : floatPoint2;
            string valueStr = value.ToString("F" + pointNum.ToString());

            int strEndId = valueStr.Length;
            int floatPoint = pointNum;
            for (int pointId = 0; pointId < pointNum; pointId++)
            {
                if (valueStr[strEndId - pointId - 1] != '0')
                    break;
                floatPoint--;
            }
            return floatPoint;
        }

        //============================================================
        // Accessor
        //============================================================
        public virtual bool IsLogScale { get { return false; } }
        public double Start
        {
            get { return start; }
            set { start = value; }
        }
        public double Span
        {
            get { return span; }
            set { span = value; }
        }
        public double Width
        {
            get { return width; }
            set { width = value; }
        }
        public double MinStart
        {
            get { return minStart; }
            set { minStart = value; }
        }
        public double MaxSpan
        {
            get { return maxSpan; }
            set { maxSpan = value; }
        }
        /// <summary>
        /// End of the full range (minStart + maxSpan), despite the name.
        /// </summary>
        public double MaxStart
        {
            get { return minStart + maxSpan; }
        }
        public string Label
        {
            get { return label; }
            set { label = value; }
        }
        /// <summary>
        /// There is no setter; setting StringColor replaces the brush with a new SolidColorBrush.
        /// </summary>
        public Brush StringBrush
        {
            get { return stringBrush; }
        }
        public Color StringColor
        {
            get { return stringColor; }
            set { stringColor = value; stringBrush = new SolidColorBrush(stringColor); }
        }
        /// <summary>
        /// The setter reruns setDirection, which also resets LocationType, so a custom LocationType
        /// must be set after DirectionType.
        /// </summary>
        public DirectionTypes DirectionType
        {
            get { return directionType; }
            set { directionType = value; setDirection(); }
        }
        public double TickFontSize
        {
            get { return tickFontSize; }
            set { tickFontSize = value; }
        }
        public double ScaleTextWidth
        {
            get { return w * 2.0; }
            // setDirection also runs here, which resets e, e2 and LocationType from the current
            // direction.
            set { w = value * 0.5; setDirection(); }
        }
        public double ScaleTextHightOffset
        {
            get { return h; }
            set { h = value; setDirection(); }
        }
        public bool DoCalTick
        {
            get { return doCalTick; }
            set { doCalTick = value; }
        }
        //============================================================
        // Method  Wpf用
        //============================================================
        public void SetPosition(double x, double y)
        {
            startPoint = new Point(x, y);
        }

        /// <summary>
        /// Adds one TextBlock per labelled tick. It sits at startPoint shifted along x (NORMAL) or
        /// y (REVERSE, already flipped by Loc), then gets a direction-specific RenderTransform that
        /// centres or rotates it about that point.
        /// </summary>
        public void DrawScaleLabel(Canvas canvas)
        {
            int nCnt = Count;
            for (int i = 0; i < nCnt; i++)
            {
                if (IsLabeled(i))
                {
                    // 目盛文字列の作成
                    string valueStr = "";

                    switch (tickStringType)
                    {
                        // Normal always uses three decimals. Auto and OrderDecimalPoint share the
                        // DecimalPointNum format, but only Auto has it recomputed by SetScale.
                        case TickStringTypes.TickStringNormal: valueStr = tickStrig(Value(i), labeldTickSpanValue, "F" + 3); break;
                        case TickStringTypes.TickStringRoundInt: valueStr = tickStrig(Value(i), labeldTickSpanValue, "F" + 0); break;
                        case TickStringTypes.TickStringAuto: valueStr = tickStrig(Value(i), labeldTickSpanValue, "F" + DecimalPointNum.ToString()); break;
                        case TickStringTypes.TickStringOrderDecimalPoint: valueStr = tickStrig(Value(i), labeldTickSpanValue, "F" + DecimalPointNum.ToString()); break;
                        case TickStringTypes.TickStringOnOff: valueStr = tickStrigOnOff(Value(i), labeldTickSpanValue, ""); break;
                    }

                    double Location = Loc(i);

                    //描画先端位置の作成
                    TextBlock tickString = new TextBlock();
                    tickString.Text = valueStr;

                    if (visible)
                    {
                        tickString.Foreground = stringBrush;
                    }
                    else
                    {
                        // When hidden, the text still goes on the canvas with the TextBlock's own
                        // background as foreground, so it keeps its space without showing.
                        tickString.Foreground = tickString.Background;
                    }

                    tickString.FontSize = tickFontSize;

                    canvas.Children.Add(tickString);

                    //描画位置の設定
                    if (LocationType == LocationTypes.LocationNORMAL)
                    {
                        Canvas.SetTop(tickString, startPoint.Y);
                        Canvas.SetLeft(tickString, startPoint.X + Location);
                    }
                    else
                    {
                        Canvas.SetTop(tickString, startPoint.Y + Location);
                        Canvas.SetLeft(tickString, startPoint.X);
                    }

                    // The transform measures the text, so it must be set after Text and FontSize.
                    tickString.RenderTransform = getTickStringMatrix(tickString);
                }
            }
        }
        /// <summary>
        /// Does nothing when label is null. LeftSide places the label at x = 5, 25 px above the
        /// start point, without a transform. Other directions place it at the axis midpoint, 15 px
        /// opposite the tick direction e, so it sits on the far side from the tick marks.
        /// </summary>
        public void DrawLabel(Canvas canvas)
        {
            if (label == null)
                return;

            TextBlock scaleLabel = new TextBlock();
            scaleLabel.Text = label;

            if (visible)
            {
                scaleLabel.Foreground = stringBrush;
            }
            else
            {
                scaleLabel.Foreground = scaleLabel.Background;
            }

            canvas.Children.Add(scaleLabel);

            if (directionType == DirectionTypes.DirectionLeftSide)
            {
                Canvas.SetTop(scaleLabel, (startPoint.Y - 25.0));
                Canvas.SetLeft(scaleLabel, (5.0));
            }
            else
            {
                //描画上の真ん中に来るべき位置ベクトルを移動
                Point labelVec = Vector.Add(CenterVector(), (startPoint));

                Canvas.SetTop(scaleLabel, (labelVec.Y - e.Y * 15.0));
                Canvas.SetLeft(scaleLabel, (labelVec.X - e.X * 15.0));

                scaleLabel.RenderTransform = getTickStringMatrix(scaleLabel);
            }
        }
        /// <summary>
        /// Draws the dashed axis from startPoint along e2 for Width pixels; a hidden scale paints
        /// it with the canvas background.
        /// </summary>
        public void DrawScaleLine(Canvas canvas)
        {
            Line canvasLine = new Line();
            canvasLine.X1 = ChopLocationX(startPoint.X);
            canvasLine.Y1 = ChopLocationY(startPoint.Y);
            canvasLine.X2 = ChopLocationX((startPoint.X + e2.X * Width));
            canvasLine.Y2 = ChopLocationY((startPoint.Y + e2.Y * Width));

            if (visible)
            {
                canvasLine.Stroke = lineBrush;
            }
            else
            {
                canvasLine.Stroke = canvas.Background;
            }

            canvasLine.StrokeThickness = 1;
            canvasLine.StrokeDashArray = dashArray;
            SetLineRectangle(canvasLine);
            canvas.Children.Add(canvasLine);
        }
        /// <summary>
        /// Each tick runs from its point on the axis along e: 7 px when labelled, 3 px otherwise.
        /// </summary>
        public void DrawScaleTick(Canvas canvas)
        {
            int nCnt = Count;
            double t1 = 7;      // 長い目盛
            double t2 = 3;      // 短い目盛
            for (int i = 0; i < nCnt; i++)
            {
                Line canvasLine = new Line();

                Point s = Vector.Add(OffsetVector(i), (startPoint));
                canvasLine.X1 = ChopLocationX(s.X);
                canvasLine.Y1 = ChopLocationY(s.Y);
                if (visible)
                {
                    canvasLine.Stroke = lineBrush;
                }
                else
                {
                    canvasLine.Stroke = canvas.Background;
                }
                canvasLine.StrokeThickness = 1;
                if (IsLabeled(i))
                {
                    canvasLine.X2 = ChopLocationX((s.X + e.X * t1));
                    canvasLine.Y2 = ChopLocationY((s.Y + e.Y * t1));
                }
                else
                {
                    canvasLine.X2 = ChopLocationX((s.X + e.X * t2));
                    canvasLine.Y2 = ChopLocationY((s.Y + e.Y * t2));
                }
                SetLineRectangle(canvasLine);
                canvas.Children.Add(canvasLine);
            }
        }

        /// <summary>
        /// Later children render on top, so labels are drawn over the line and ticks.
        /// </summary>
        public void DrawScale(Canvas canvas)
        {
            DrawScaleLine(canvas);
            DrawScaleTick(canvas);
            DrawScaleLabel(canvas);
            DrawLabel(canvas);
        }

        /// <summary>
        /// On the WPF canvas y grows downward. NORMAL puts the axis along +x with ticks pointing
        /// up, and REVERSE points them down. LEFT and LeftSide put the axis along +y with ticks
        /// pointing right, and RIGHT points them left. Axes along y get LocationREVERSE so values
        /// increase upward.
        /// </summary>
        protected void setDirection()
        {
            switch (directionType)
            {
                case DirectionTypes.DirectionLeftSide: e = new Vector(1, 0); e2 = new Vector(0, 1); LocationType = LocationTypes.LocationREVERSE; break;
                case DirectionTypes.DirectionLEFT: e = new Vector(1, 0); e2 = new Vector(0, 1); LocationType = LocationTypes.LocationREVERSE; break;
                case DirectionTypes.DirectionREVERSE: e = new Vector(0, 1); e2 = new Vector(1, 0); LocationType = LocationTypes.LocationNORMAL; break;
                case DirectionTypes.DirectionRIGHT: e = new Vector(-1, 0); e2 = new Vector(0, 1); LocationType = LocationTypes.LocationREVERSE; break;
                default: e = new Vector(0, -1); e2 = new Vector(1, 0); LocationType = LocationTypes.LocationNORMAL; break;
            }
        }

        /// <summary>
        /// Identity transform.
        /// </summary>
        protected MatrixTransform getUintTransform()
        {
            return new MatrixTransform(new Matrix(1, 0, 0, 1, 0, 0));
        }

        /// <summary>
        /// changeOffset is half the measured text width. The WPF Matrix is (m11, m12, m21, m22,
        /// offsetX, offsetY), applied about the TextBlock's top-left corner. The default centres
        /// the text and drops it h below the point, and LeftSide shifts it a full width left and 2h
        /// up. REVERSE turns it 180°, LEFT rotates it 90° clockwise and RIGHT 90°
        /// counter-clockwise, each with small fixed pixel nudges.
        /// </summary>
        protected MatrixTransform getTickStringMatrix(TextBlock text)
        {
            Matrix mTransform;
            double changeOffset;

            changeOffset = 0.5 * MeasureTextBlock(text).Width;
            switch (directionType)
            {
                case DirectionTypes.DirectionLeftSide: mTransform = new Matrix(1, 0, 0, 1, -2 * changeOffset, -2 * h); break;
                case DirectionTypes.DirectionLEFT: mTransform = new Matrix(0, 1, -1, 0, -h, -changeOffset - 2); break;
                case DirectionTypes.DirectionREVERSE: mTransform = new Matrix(-1, 0, 0, -1, changeOffset, -h); break;
                case DirectionTypes.DirectionRIGHT: mTransform = new Matrix(0, -1, 1, 0, h, changeOffset - 3); break;
                default: mTransform = new Matrix(1, 0, 0, 1, -changeOffset, h); break;
            }
            return new MatrixTransform(mTransform);
        }

        /// <summary>
        /// Gives the Line an explicit size reaching its farthest endpoint, never negative.
        /// </summary>
        protected static void SetLineRectangle(Line line)
        {
            double max = Math.Max(line.X2, line.X1);
            double may = Math.Max(line.Y2, line.Y1);
            line.Width = max > 0.0 ? max : 0.0;
            line.Height = may > 0.0 ? may : 0.0;
        }

        // v <= value <= v + 1 を満たす最大の v+0.5 を求める
        protected static double ChopLocationY(double value)
        {
            return Math.Floor(value) + 0.5;
        }
        protected static double ChopLocationX(double value)
        {
            return Math.Floor(value) + 0.5;
        }

        //============================================================
        // Method 仮想座標系のスケールを書く関数
        //============================================================
        public int Div
        {
            get { return div; }
            set { div = value; }
        }
        public int MaxScaleDiv
        {
            get { return maxScaleDiv; }
            set { maxScaleDiv = value; }
        }
        public double MinScaleSpan
        {
            get { return minScaleSpanDot; }
            set { minScaleSpanDot = value; }
        }
        /// <summary>
        /// setDirection overwrites this whenever DirectionType, ScaleTextWidth or
        /// ScaleTextHightOffset is set.
        /// </summary>
        public LocationTypes LocationType
        {
            get { return locationMode; }
            set { locationMode = value; }
        }
        /// <summary>
        /// Zero when the list is null; the index accessors below return defaults for indexes out of
        /// range.
        /// </summary>
        public int Count
        {
            get
            {
                if (tickMarkList == null)
                    return 0;
                return tickMarkList.Count;
            }
        }
        public double Value(int index)
        {
            if (index < 0 || index >= tickMarkList.Count)
                return 0;

            return tickMarkList[index].Value;
        }
        /// <summary>
        /// In REVERSE mode the position is flipped: with width 200, a tick at Loc 50 is 150 px from
        /// the start point, putting the window start at the bottom.
        /// </summary>
        public double Loc(int index)
        {
            if (index < 0 || index >= tickMarkList.Count)
                return 0;

            if (LocationType == LocationTypes.LocationNORMAL)
            {
                return tickMarkList[index].Loc;
            }

            return width - tickMarkList[index].Loc;
        }
        /// <summary>
        /// Same flip as Loc, but as a vector along x for NORMAL or along y for REVERSE.
        /// </summary>
        public Vector OffsetVector(int index)
        {
            if (index < 0 || index >= tickMarkList.Count)
                return new Vector(0, 0);

            if (LocationType == LocationTypes.LocationNORMAL)
            {
                return new Vector(tickMarkList[index].Loc, 0);
            }

            return new Vector(0, width - tickMarkList[index].Loc);
        }
        public Vector CenterVector()
        {
            if (LocationType == LocationTypes.LocationNORMAL)
            {
                return new Vector(0.5 * width, 0);
            }

            return new Vector(0, 0.5 * width);
        }
        public bool IsLabeled(int index)
        {
            if (index < 0 || index >= tickMarkList.Count)
                return false;

            return tickMarkList[index].IsLabeled;
        }

        /// <summary>
        /// Uses the raw, unflipped Loc as x and skips ticks whose snapped x is negative. Each lined
        /// tick gets a dashed line over the full height. Every tick also gets a solid 5-px mark
        /// rising from y = length, and solid border lines are drawn at x = 0 and x = width.
        /// </summary>
        public void AddWpfVerticalLines(Canvas canvas, Brush brush, double length, DoubleCollection dashArray)
        {
            for (int i = 0; i < tickMarkList.Count; i++)
            {
                double x = ChopLocationX(tickMarkList[i].Loc);
                if (x < 0) continue;
                Line Line;
                if (tickMarkList[i].IsLined)
                {
                    Line = new Line();
                    Line.X1 = x;
                    Line.X2 = Line.X1;
                    Line.Y1 = length;
                    Line.Y2 = 0;

                    Line.Stroke = brush;
                    Line.StrokeDashArray = dashArray;
                    Line.StrokeThickness = 1;

                    SetLineRectangle(Line);
                    canvas.Children.Add(Line);
                }

                Line = new Line();
                Line.X1 = x;
                Line.X2 = Line.X1;
                Line.Y1 = length;
                Line.Y2 = length - 5;

                Line.Stroke = brush;
                Line.StrokeThickness = 1;

                SetLineRectangle(Line);
                canvas.Children.Add(Line);
            }

            //左端線描写
            Line Line2 = new Line();
            Line2.X1 = ChopLocationX(0);
            Line2.X2 = Line2.X1;
            Line2.Y1 = ChopLocationY(length);
            Line2.Y2 = ChopLocationY(0);

            Line2.Stroke = brush;
            Line2.StrokeThickness = 1;

            SetLineRectangle(Line2);
            canvas.Children.Add(Line2);

            //右端線描写
            Line Line3 = new Line();
            Line3.X1 = ChopLocationX(width);
            Line3.X2 = Line3.X1;
            Line3.Y1 = ChopLocationY(length);
            Line3.Y2 = ChopLocationY(0);

            Line3.Stroke = brush;
            Line3.StrokeThickness = 1;

            SetLineRectangle(Line3);
            canvas.Children.Add(Line3);
        }
        /// <summary>
        /// Uses y = width - Loc so larger values sit higher, with dashed lines spanning 0..length.
        /// Solid border lines are drawn at y = 0 and y = width; no short tick marks are drawn here.
        /// </summary>
        public void AddWpfHorizontalLines(Canvas canvas, Brush brush, double length, DoubleCollection dashArray)
        {
            for (int i = 0; i < tickMarkList.Count; i++)
            {
                if (tickMarkList[i].IsLined)
                {
                    Line Line = new Line();
                    Line.X1 = 0;
                    Line.X2 = length;
                    Line.Y1 = ChopLocationY(width - tickMarkList[i].Loc);
                    Line.Y2 = Line.Y1;

                    Line.Stroke = brush;
                    Line.StrokeDashArray = dashArray;
                    Line.StrokeThickness = 1;

                    SetLineRectangle(Line);
                    canvas.Children.Add(Line);
                }
            }

            //上端線描写
            Line Line2 = new Line();
            Line2.X1 = ChopLocationX(0);
            Line2.X2 = ChopLocationX(length);
            Line2.Y1 = ChopLocationY(0);
            Line2.Y2 = Line2.Y1;

            Line2.Stroke = brush;
            Line2.StrokeThickness = 1;

            SetLineRectangle(Line2);
            canvas.Children.Add(Line2);

            //下端線描写
            Line Line3 = new Line();
            Line3.X1 = ChopLocationX(0);
            Line3.X2 = ChopLocationX(length);
            Line3.Y1 = ChopLocationY(width);
            Line3.Y2 = Line3.Y1;

            Line3.Stroke = brush;
            Line3.StrokeThickness = 1;

            SetLineRectangle(Line3);
            canvas.Children.Add(Line3);
        }

        /// <summary>
        /// Issues legacy fixed-function OpenGL calls, so a GL context must be current. Lined ticks
        /// get stippled lines from 0 to length. Solid marks follow: 7 units for labelled ticks, 2
        /// for lined ones and 5 otherwise; ticks built by SetScale are always lined, so their
        /// unlabelled marks are 2. Border lines go at x = 0.5 and width - 1.
        /// </summary>
        public void AddGlVerticalLines(Color color, double length, short dashPattern)
        {
            SetGlColor(color);
            GL.LineWidth(1);
            GL.Enable(GL.LINE_STIPPLE);
            GL.Disable(GL.LINE_SMOOTH);
            // Stippling only takes effect because LINE_STIPPLE is enabled just above.
            setGlDash(dashPattern);

            GL.Begin(GL.LINES);

            for (int i = 0; i < tickMarkList.Count; i++)
            {
                float x = (float)tickMarkList[i].Loc;
                if (tickMarkList[i].IsLined)
                {
                    GL.Vertex2f(x, (float)length);
                    GL.Vertex2f(x, 0);
                }
            }
            GL.End();

            // Draw tick mark
            GL.Disable(GL.LINE_STIPPLE);
            GL.Begin(GL.LINES);
            for (int i = 0; i < tickMarkList.Count; i++)
            {
                float x = (float)tickMarkList[i].Loc;
                double val = 5;
                if (tickMarkList[i].IsLabeled)
                {
                    val = 7;
                }
                else if (tickMarkList[i].IsLined)
                {
                    val = 2;
                }
                if (val > 0)
                {
                    GL.Vertex2f(x, (float)length);
                    GL.Vertex2f(x, (float)(length - val));
                }
            }
            GL.End();

            //左端線描写
            GL.Begin(GL.LINES);
            GL.Vertex2f(0.5f, (float)length);
            GL.Vertex2f(0.5f, 0);

            //右端線描写
            GL.Vertex2f((float)width - 1.0f, (float)length);
            GL.Vertex2f((float)width - 1.0f, 0);

            GL.End();
        }
        /// <summary>
        /// Draws stippled lines at y = width - Loc for lined ticks, then solid border lines at y =
        /// 0.5 and width - 0.5. LINE_STIPPLE is left disabled afterwards.
        /// </summary>
        public void AddGlHorizontalLines(Color color, double length, short dashPattern)
        {
            SetGlColor(color);
            GL.LineWidth(1);
            GL.Enable(GL.LINE_STIPPLE);
            GL.Disable(GL.LINE_SMOOTH);
            setGlDash(dashPattern);

            // Draw tick mark lines
            GL.Begin(GL.LINES);
            for (int i = 0; i < tickMarkList.Count; i++)
            {
                if (tickMarkList[i].IsLined)
                {
                    float y = (float)(width - tickMarkList[i].Loc);
                    GL.Vertex2f(0, y);
                    GL.Vertex2f((float)length, y);
                }
            }
            GL.End();

            // Draw axis lines
            GL.Disable(GL.LINE_STIPPLE);
            GL.Begin(GL.LINES);
            //上端線描写
            GL.Vertex2f(0.0f, (float)(width - 0.5));
            GL.Vertex2f((float)length, (float)(width - 0.5));
            //下端線描写
            GL.Vertex2f(0.0f, 0.5f);
            GL.Vertex2f((float)length, 0.5f);
            GL.End();
        }

        /// <summary>
        /// Sets the full range first. A max not above min gives a non-positive maxSpan, which makes
        /// the next overload store rate and return without changing the window.
        /// </summary>
        public void SetScaleAndScroll(double minValue, double maxValue, double rate, ScrollBar scrollBar)
        {
            minStart = minValue;
            maxSpan = maxValue - minValue;
            SetScaleAndScroll(rate, scrollBar);
        }
        /// <summary>
        /// Ticks are not rebuilt here; SetScale must follow. With rate above 1 the window is
        /// centred on the full range: minStart 0, maxSpan 10, rate 2 → span 20, start -5. Otherwise
        /// the current centre is kept and the window is clamped inside the range: start 2, span 4,
        /// rate 0.5 → span 5, start 1.5.
        /// </summary>
        public void SetScaleAndScroll(double rate, ScrollBar scrollBar)
        {
            this.rate = rate;
            if (rate <= 0 || MaxSpan <= 0)
                return;

            double oneSpan = Span;
            double newSpan = MaxSpan * rate;
            double newStart;
            if (rate > 1)
            {
                newStart = minStart - 0.5 * MaxSpan * (rate - 1);
            }
            else
            {
                newStart = Start + 0.5 * oneSpan - 0.5 * newSpan;
                if (newStart < minStart)
                {
                    newStart = minStart;
                }
                else if (newStart > MaxStart - newSpan)
                {
                    newStart = MaxStart - newSpan;
                }
            }

            Span = newSpan;
            Start = newStart;
            if (scrollBar != null)
            {
                // Large steps are half a window and small steps a twentieth; ViewportSize equals
                // the window so the thumb shows the visible share.
                scrollBar.LargeChange = newSpan / 2;
                scrollBar.SmallChange = newSpan / 20;
                scrollBar.ViewportSize = newSpan;
                if (locationMode == LocationTypes.LocationNORMAL)
                {
                    scrollBar.Minimum = minStart;
                    scrollBar.Maximum = MaxStart - newSpan;
                    scrollBar.Value = newStart;
                }
                else
                {
                    // REVERSE negates the range so that increasing the scroll value moves toward
                    // lower data. With range 0..10, span 5 and start 1.5: Minimum -10, Maximum -5,
                    // Value -6.5.
                    scrollBar.Minimum = -MaxStart;
                    scrollBar.Maximum = -(minStart + newSpan);
                    scrollBar.Value = -(newStart + newSpan);
                }
            }
        }

        /// <summary>
        /// Moves only start, keeping span, and does not rebuild ticks or write back to the
        /// scrollbar.
        /// </summary>
        public void ScrollBySmallChange(ScrollBar scrollBar)
        {
            double small = scrollBar.SmallChange;
            double value = scrollBar.Value;
            if (small != 0)
            {
                //値の表示の連続性を出す為、スモールチェンジの単位で
                //最も近い表示数値を表示させる
                value = small * Math.Round(value / small);
            }

            if (locationMode == LocationTypes.LocationNORMAL)
            {
                start = value;
            }
            else
            {
                // Undoes the negation in SetScaleAndScroll: value -6.5 with viewport 5 gives start
                // 1.5.
                start = -(value + scrollBar.ViewportSize);
            }
        }

        /// <summary>
        /// Converts 0..255 channels to 0..1 floats; alpha is ignored.
        /// </summary>
        protected static void SetGlColor(Color color)
        {
            GL.Color3f(color.R / 255.0f, color.G / 255.0f, color.B / 255.0f);
        }

        /// <summary>
        /// Factor 1, so each bit of the 16-bit pattern covers one pixel.
        /// </summary>
        protected static void setGlDash(short dashPattern)
        {
            GL.LineStipple(1, dashPattern);
        }

        //============================================================
        // Method 目盛数の制限する関数
        //============================================================
        protected static int calScalDiv(int n, int divType)
        {
            if (n <= 1) return 1;

            int[] num;
            switch (divType)
            {
                case 1: num = new int[] { 2, 5, 10, 20, 50, 100 }; break;
                case 2: num = new int[] { 5, 10, 25, 50, 100 }; break;
                default: num = new int[] { 2, 4, 10, 20, 40, 100 }; break;
            }

            for (int i = 0; i < num.Length; i++)
            {
                if (n <= num[i]) return num[i];
            }
            return 200;
        }

        //============================================================
        // Method 目盛幅を一次式の結果による幅にそろえる関数
        //============================================================
        protected static double CalTick(double value, out int type)
        {
            if (value <= 0)
            {
                type = -1;
                return 1;
            }

            int n = (int)Math.Floor(Math.Log10(value));

            double a = 10.0 / 11.0 * value * Math.Pow(MIN_SPAN, -n);
            if (a <= 1)
            {
                type = 1;
            }
            else if (a <= 2)
            {
                type = 2;
            }
            else if (a <= 5)
            {
                type = 5;
            }
            else
            {
                type = 1;
                n += 1;
            }

            return type * Math.Pow(MIN_SPAN, n);
        }
        /// <summary>
        /// Rounds up to one significant digit: 14 → ceil(1.4) × 10 = 20, and 0.032 → ceil(3.2) ×
        /// 0.01 = 0.04. A non-positive value gives 1.
        /// </summary>
        protected static double RangeRoundUp(double value)
        {
            if (value <= 0)
            {
                return 1;
            }

            int n = (int)(Math.Floor(Math.Log10(value)));

            return Math.Ceiling(value * Math.Pow(MIN_SPAN, -n)) * Math.Pow(MIN_SPAN, n);
        }

        /// <summary>
        /// Rounds up to a multiple of baseValue; a non-positive base returns 1 rather than the
        /// value.
        /// </summary>
        protected static double RoundUpValue(double value, double baseValue)
        {
            if (baseValue <= 0)
                return 1;
            return (Math.Ceiling(value / baseValue)) * baseValue;
        }
        protected static double RoundDownValue(double value, double baseValue)
        {
            if (baseValue <= 0)
                return 1;
            return (Math.Floor(value / baseValue)) * baseValue;
        }

        //============================================================
        // Wpfの文字列の長さを取る関数
        //============================================================
        protected static Size MeasureTextBlock(TextBlock text)
        {
            return MeasureString(text.Text, text.FontSize, text.FontFamily.ToString());
        }
        protected static Size MeasureString(string text, double fontSize, string typeFace)
        {
            // The brush passed here does not affect the measured width or height.
            FormattedText formattedText = new FormattedText(
                text,
                CultureInfo.CurrentCulture,
                System.Windows.FlowDirection.LeftToRight,
                new Typeface(typeFace),
                fontSize, /*declare font size */
                Brushes.White /*declare font color*/);

            return (new Size(formattedText.Width, formattedText.Height));
        }
    }
}
