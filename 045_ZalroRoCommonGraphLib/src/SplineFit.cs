/*
 * Fits a piecewise cubic through a list of points and answers the curve's value, its first
 * derivative, and the sampled shape and range of its second and third derivatives. Every fitting
 * path fills one coefficient table, coef, with one row per point: the knot x, the knot y, and the
 * dx, dx² and dx³ coefficients of that segment's cubic, where dx = x − knot x. The last row holds
 * only the final point. With no straight sections the fit is a cyclic spline solved on second
 * derivatives. When straight sections are marked, each curved run becomes a spline clamped to the
 * slopes of its neighbouring straight segments, solved on first derivatives. The public evaluators
 * locate a segment in coef and scale derivatives by the X factor vx.
 */
using System.Collections.Generic;
using System.Windows;

// GL を使用しない
// スプライン関数フィティングクラス Splineクラスとして再実装


namespace ZalroRo.Common.Graph.Lib
{
    public class SplineFit
    {
        /// <summary>
        /// One row per input point, in input order, so s(x) = c1 + dx·(c2 + dx·(c3 + dx·c4)). The
        /// final row carries only the last point, with zero coefficients.
        /// </summary>
        double[,] coef;         // スプライン関数パラメータ
        /// <summary>
        /// Scales the first, second and third derivatives by vx, vx² and vx³. The curve value
        /// itself is never scaled.
        /// </summary>
        double vx = 1.0f;       // X 軸方向倍率

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="pointList">スプラインを求めるための座標点</param>
        public SplineFit(List<Point> pointList)
        {
            CalSpline(pointList, out coef);
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="pointList">スプラインを求めるための座標点</param>
        /// <param name="isLineList">直線区間の情報</param>
        public SplineFit(List<Point> pointList, List<bool> isLineList)
        {
            // Takes the straight-section path only when at least one segment is marked as a line;
            // otherwise it fits exactly as the single-argument constructor does.
            CalSplineEx(pointList, isLineList, out coef);
        }

        /// <summary>
        /// スプラインを求めるために座標点をセットする
        /// </summary>
        /// <param name="pointList">スプラインを求めるための座標点</param>
        public void SetPoint(List<Point> pointList)
        {
            // Replaces coef with a fresh fit that has no straight sections; vx keeps its current
            // value.
            CalSpline(pointList, out coef);
        }

        /// <summary>
        /// X 軸方向の倍率プロパティ
        /// </summary>
        public double VelocityX {
            get { return vx; }
            set { vx = value; }
        }

        /// <summary>
        /// スプライン関数の値を求める
        /// </summary>
        /// <param name="x">X座標の値</param>
        /// <returns>スプライン関数の値</returns>
        public double SplineValue(double x)
        {
            // vx is passed but the value formula does not use it.
            return SplineValue(coef, vx, x);
        }
        /// <summary>
        /// Returns the minimum and maximum of the curve value over the knot span as Vector(min,
        /// max).
        /// </summary>
        public Vector SplineRange()
        {
            return SplineRange(coef, vx);
        }

        private static Vector SplineRange(double[,] coef, double vx)
        {
            int N = coef.GetLength(0);
            
            // Seeding with the first knot's y is harmless, because the first sample lands on that
            // knot.
            double sMin = coef[0,1];
            double sMax = sMin; 
            double x,s;

            
            // P = 100 gives 101 samples with both ends included, so the result is the extreme of
            // those samples rather than of the exact curve.
            int P = 100;

            double x0 = coef[0, 0];
            // With a single row, h is 0 and every sample sits on that one knot.
            double h = (coef[N-1, 0]- x0) / P;

            for (int i = 0; i <= P; i++)
            {
                x = x0 + h * i;
                s =SplineValue(coef, vx, x);
                if (s < sMin)
                {
                    sMin = s;
                }
                if (s > sMax)
                {
                    sMax = s;
                }
            }

            return new Vector(sMin, sMax);
        }

        /// <summary>
        /// スプライン関数一次微分値を求める
        /// </summary>
        /// <param name="x">X座標の値</param>
        /// <returns>スプライン関数一次微分値</returns>
        public double SplineD1Value(double x)
        {
            // The derivative is multiplied by vx inside the static overload.
            return SplineD1Value(coef, vx, x);
        }

        /// <summary>
        /// スプライン一次微分関数の最大と最小の値を求める
        /// </summary>
        /// <returns>スプライン一次微分関数の最大と最小の値</returns>
        public Vector SplineD1Range()
        {
            return SplineD1Range(coef, vx);
        }            
 
        /// <summary>
        /// スプライン関数二次微分関数の座標点を求める
        /// </summary>
        public List<Point> SplineD2Points()
        {
            return SplineD2Points(coef, vx);
        }

        /// <summary>
        /// スプライン関数二次微分関数の最大値と最小値を求める
        /// </summary>
        public Vector SplineD2Range()
        {
            return SplineD2Range(coef, vx);
        }

        /// <summary>
        /// スプライン関数三次微分関数の座標点を求める
        /// </summary>
        public List<Point> SplineD3Points()
        {
            return SplineD3Points(coef, vx);
        }

        /// <summary>
        /// スプライン関数三次微分関数の最大値、最小値
        /// </summary>
        public Vector SplineD3Range()
        {
            return SplineD3Range(coef, vx);
        }

        #region 内部関数

        /// <summary>
        /// Picks the segment holding x and evaluates its cubic. With knots 0, 1, 2, 3 and x = 1.5,
        /// the loop breaks at j = 2 and steps back to j = 1, giving dx = 0.5. An x of −1 breaks at
        /// j = 0 and is clamped to segment 0 with dx = −1. An x of 5 ends at j = 3 and falls back
        /// to the last segment (j = 2), so values outside the span are extrapolated.
        /// </summary>
        private static double SplineValue(double[,] coef, double vx, double x)
        {
            int n = coef.GetLength(0);
            int j = 0;
            double dx;

            for (j = 0; j < n - 1; j++ )
            {
                if (coef[j, 0] > x)
                {
                    break;
                }
            }
            // The loop stops one past the segment that starts at or before x. An x exactly on a
            // knot lands on the segment starting there, with dx = 0.
            j--;
            if (j < 0)
            {
                j = 0;
            }
            dx = x - coef[j, 0];
            // Horner form of c1 + c2·dx + c3·dx² + c4·dx³.
            return coef[j, 1] + dx * (coef[j, 2] + dx * (coef[j, 3] + dx * coef[j, 4]));
        }

        private static double SplineD1Value(double[,] coef, double vx, double x)
        {
            int n = coef.GetLength(0);
            int j = 0;
            double dx;

            for (j = 0; j < n - 1; j++)
            {
                if (coef[j, 0] > x)
                {
                    break;
                }
            }
            j--;
            if (j < 0)
            {
                j = 0;
            }
            dx = x - coef[j, 0];
            // Derivative of the segment cubic, c2 + 2·c3·dx + 3·c4·dx², then times vx.
            return vx * (coef[j, 2] + dx * (2.0 * coef[j, 3] + dx * 3.0 * coef[j, 4]));
        }

        /// <summary>
        /// The derivative of each segment is a parabola. Its extremes therefore lie at the
        /// segment's start, at its vertex when the vertex falls inside the segment, or at the
        /// span's end. All three are collected unscaled, and vx is applied once at the end.
        /// </summary>
        private static Vector SplineD1Range(double[,] coef, double vx)
        {
            int n = coef.GetLength(0);
            if (n <= 0)
            {
                // An empty table yields (1, −1), with min greater than max.
                return new Vector(1.0, -1.0);
            }
            double d1Min = coef[0, 2];
            double d1Max = d1Min;
            double dx, d1;
            int j = 0;
            for (j = 0; j < n - 1; j++)
            {
                if (d1Min > coef[j, 2])
                {
                    d1Min = coef[j, 2];
                }
                else if (d1Max < coef[j, 2])
                {
                    d1Max = coef[j, 2];
                }
                if (coef[j, 4] != 0.0)
                {
                    // Vertex of the derivative parabola, where 2·c3 + 6·c4·dx = 0. A zero c4 means
                    // the derivative is linear and has no interior vertex.
                    dx = -coef[j, 3] / (3.0 * coef[j, 4]);
                    // Only a vertex strictly inside (0, segment width) is counted.
                    if (0.0 < dx && dx < coef[j + 1, 0] - coef[j, 0])
                    {
                        d1 = coef[j, 2] + dx * (2.0 * coef[j, 3] + dx * 3.0 * coef[j, 4]);
                        if (d1Min > d1)
                        {
                            d1Min = d1;
                        }
                        else if (d1Max < d1)
                        {
                            d1Max = d1;
                        }
                    }
                }
            }
            // After the loop j = n − 1, so this evaluates the last segment's derivative at the
            // final knot. vx = 1 is used because scaling happens on return.
            d1 = SplineD1Value(coef, 1.0, coef[j, 0]);
            if (d1Min > d1)
            {
                d1Min = d1;
            }
            else if (d1Max < d1)
            {
                d1Max = d1;
            }
            return new Vector(d1Min * vx, d1Max * vx);
        }

        /// <summary>
        /// The second derivative is linear within a segment, 2·(c3 + 3·c4·dx). Each segment
        /// therefore contributes a start point and an end point, two points per segment. Adjacent
        /// segments share an x, which lets a jump show as a vertical step.
        /// </summary>
        private static List<Point> SplineD2Points(double[,] coef, double vx)
        {
            List<Point> retList = new List<Point>();
            int n = coef.GetLength(0);
            int j = 0;
            // The factor 2 comes from differentiating c3·dx², and vx² from the X scaling.
            double d2 = 2.0f * vx * vx;
            for (j = 0; j < n - 1; j++)
            {
                retList.Add(new Point(coef[j, 0], d2 * coef[j, 3]));
                retList.Add(new Point(coef[j + 1, 0], d2 * (coef[j, 3] + 3.0 * coef[j, 4] 
                    * (coef[j + 1, 0] - coef[j, 0]))));
            }
            return retList;
        }

        private static Vector SplineD2Range(double[,] coef, double vx)
        {
            int n = coef.GetLength(0);
            if (n <= 0)
            {
                return new Vector(1.0, -1.0);
            }
            // Seeds with the first segment's start value. The loop then takes, for segments 1 to n
            // − 2, the start value c3 and the end value c3 + 3·c4·h, which are half the second
            // derivative.
            double d2Min = coef[0, 3];
            double d2Max = d2Min;
            int j;
            for (j = 1; j < n - 1; j++)
            {
                if (d2Min > coef[j, 3])
                {
                    d2Min = coef[j, 3];
                }
                else if (d2Max < coef[j, 3])
                {
                    d2Max = coef[j, 3];
                }
                double d2 = coef[j, 3] + 3.0 * coef[j, 4] * (coef[j + 1, 0] - coef[j, 0]);
                if (d2Min > d2)
                {
                    d2Min = d2;
                }
                else if (d2Max < d2)
                {
                    d2Max = d2;
                }
            }
            // Restores the factor 2 and applies the vx² scaling to both bounds.
            double kVx = 2.0 * vx * vx;
            return new Vector(d2Min * kVx, d2Max * kVx);
        }

        private static List<Point> SplineD3Points(double[,] coef, double vx)
        {
            List<Point> retList = new List<Point>();
            int n = coef.GetLength(0);
            int j = 0;
            // The third derivative is the constant 6·c4 on each segment, scaled by vx³.
            double d3 = 6.0 * vx * vx * vx;
            for (j = 0; j < n - 1; j++)
            {
                retList.Add(new Point(coef[j, 0], d3 * coef[j, 4]));
            }
            // After the loop j = n − 1, so a closing point at the last knot with value 0 ends the
            // list.
            retList.Add(new Point(coef[j, 0], 0.0)); 
            return retList;
        }

        private static Vector SplineD3Range(double[,] coef, double vx)
        {
            int n = coef.GetLength(0);
            if (n <= 0)
            {
                return new Vector(1, -1);
            }
            double d3Min = coef[0, 4];
            double d3Max = d3Min;
            // The range covers the constant third derivative of segments 0 to n − 2. The loop
            // starts at 1 because segment 0 seeded both bounds.
            for (int j = 1; j < n - 1; j++)
            {
                if (d3Min > coef[j, 4])
                {
                    d3Min = coef[j, 4];
                }
                else if (d3Max < coef[j, 4])
                {
                    d3Max = coef[j, 4];
                }
            }
            double d3 = 6.0 * vx * vx * vx;
            return new Vector(d3Min * d3, d3Max * d3);
        }

        #endregion 内部関数

  
        /// <summary>
        /// y = ax * x *  x + b * x + c パラメータ式　の　a b c　を求める
        /// </summary>
        /// <param name="pointList">座標点</param>
        /// <param name="isLineList">直線区間の情報</param>
        /// <param name="coef">x**2の項を求め直した座標配列</param>
        private static bool CalSplineEx(List<Point> pointList,List<bool> isLineList, out double[,] coef)
        {
            int n = pointList.Count - 1;
            coef = new double[n + 1, 5];
            bool isComplex = false;
            if (isLineList != null)
            {
                // Only segment flags 0 to Count − 2 are inspected, so the last list entry cannot
                // by itself switch to the straight-section path.
                for (int i = 0; i < isLineList.Count-1; i++)
                {
                    if (isLineList[i])
                    {
                        isComplex = true;
                        break;
                    }
                }
            }
            if (!isComplex)
            {
                // 直線区間がない場合 → 従来法を使用
                return CalSpline(pointList,out coef);
            }
            else
            {
                // 直線区間がある場合は、直線区間とスプライン区間に分けてスプライン計算を行う
                return CalSplineWithLineSections(pointList, isLineList, out coef);
            }
        }

        /// <summary>
        /// isLineList[i] marks the segment from point i to point i + 1 as straight. Straight runs
        /// get slope-only rows. Each curved run gets a clamped spline whose end slopes copy the
        /// adjacent straight segments, so the joins are tangent. Curved runs at the start and end
        /// are treated as one run across the wrap from the last point back to the first.
        /// </summary>
        private static bool CalSplineWithLineSections(List<Point> pointList,List<bool> isLineList, out double[,] coef)
        {
            List<Point> W = pointList;
            int NN = W.Count;
            coef = new double[NN, 5];

            List<Point> Ws = new List<Point>();
            double[,] coefS = new double[NN, 5];
            List<int> termIndex = new List<int>();
            bool isLine = false;
            // termIndex collects the first segment index of every run of equal flags, starting
            // from curved. For example, flags F, T, T, F, F on six points give termIndex 1, 3,
            // then 5 from the next line.
            for (int i = 0; i < NN-1; i++)
            {
                if (isLineList[i] != isLine)
                {
                    termIndex.Add(i);
                    isLine = isLineList[i];
                }
            }
            termIndex.Add(NN-1);
            int iStart =0;
            int iEnd = termIndex.Count-1;
            // p0 starts at the first straight segment; p1 is the first segment of the final run.
            int p0 = termIndex[0];
            int p1 = termIndex[iEnd-1];
            double[] slant = new double[2];
            // When the final run is straight, no wrap is needed and the main loop walks every run
            // from point 0.
            if (isLineList[p1] )
            {
                // 始点区間が直線区間→始点区間の最後からスプライン計算を開始する
                p0 = 0;
                p1 = NN-1;
            }
            else
            {
                // 始点区間がスプライン区間→終点区間の最初とつながるようにスプライン計算を開始する
                iEnd--;

                // Final curved run, through the last point.
                for (int i = p1; i < NN; i++)
                {
                    Ws.Add(W[i]);
                }
                int l = Ws.Count;
                // v shifts the leading curved run, points 1 to p0, so that point 0 coincides with
                // the last point. This lets one spline pass from the final run into the leading
                // one.
                Vector v = W[NN-1] - W[0];
                for (int i = 1; i <= p0; i++)
                {
                    Ws.Add(new Point(W[i].X + v.X, W[i].Y + v.Y));
                }

                int m = Ws.Count;
                // When a leading curved run exists it is fitted here, so the main loop starts at
                // the second run boundary.
                if (m != l)
                {
                    iStart = 1;
                }

                // The joined spline is clamped to the slope of the straight segment before p1 and
                // the straight segment starting at p0. In the six-point example these are segments
                // 2 and 1.
                slant[0] = (W[p1].Y - W[p1 - 1].Y) / (W[p1].X - W[p1 - 1].X);
                slant[1] = (W[p0 + 1].Y - W[p0].Y) / (W[p0 + 1].X - W[p0].X);
                CalNSpline(Ws, slant, coefS);

                // The rows of the final run go back to their own positions, starting at p1.
                for (int i = 0; i < l-1; i++)
                {
                    for (int j = 0; j < 5; j++)
                    {
                        coef[p1 + i, j] = coefS[i, j];
                    }
                }
                // The wrapped rows belong to the leading run. Translating a cubic changes only its
                // knot x and y, so the slope coefficients are copied unchanged. In the example,
                // coefS row 2 becomes coef row 0 at W[0].
                for (int i = l-1; i < m-1; i++)
                {
                    coef[i-l+1, 0] = coefS[i, 0] - v.X;
                    coef[i-l+1, 1] = coefS[i, 1] - v.Y;
                    coef[i-l+1, 2] = coefS[i, 2];
                    coef[i-l+1, 3] = coefS[i, 3];
                    coef[i-l+1, 4] = coefS[i, 4];
                }
            }
            for (int i = iStart; i <= iEnd; i++)
            {
                int p2 = termIndex[i];
                if (isLineList[p0])
                {
                    // A straight run stores each segment's chord slope with zero curvature terms.
                    for (int j = p0; j < p2; j++)
                    {
                        coef[j, 0] = W[j].X;
                        coef[j, 1] = W[j].Y;
                        coef[j, 2] = (W[j + 1].Y - W[j].Y) / (W[j + 1].X - W[j].X);
                        coef[j, 3] = 0.0;
                        coef[j, 4] = 0.0;
                    }
                }
                else
                {
                    Ws.Clear();
                    for (int j = p0; j <= p2; j++)
                    {
                        Ws.Add(W[j]);
                    }
                    int l = Ws.Count;
                    // A curved run starting at point 0 takes its incoming slope from the last
                    // segment, as if the points wrap around.
                    if (p0 == 0)
                    {
                        slant[0] = (W[NN - 1].Y - W[NN - 2].Y) / (W[NN - 1].X - W[NN - 2].X);
                        slant[1] = (W[p2 + 1].Y - W[p2].Y) / (W[p2 + 1].X - W[p2].X);
                    }
                    else
                    {
                        slant[0] = (W[p0].Y - W[p0 - 1].Y) / (W[p0].X - W[p0 - 1].X);
                        slant[1] = (W[p2 + 1].Y - W[p2].Y) / (W[p2 + 1].X - W[p2].X);
                    }
                    // The spline covers points p0 to p2 inclusive, but only its l − 1 segment rows
                    // are copied. Row p2 then belongs to the next run.
                    CalNSpline(Ws, slant, coefS);
                    for (int j = 0; j < l - 1; j++)
                    {
                        for (int k = 0; k < 5; k++)
                        {
                            coef[p0 + j, k] = coefS[j, k];
                        }
                    }
                }
                // The next run starts where this one ended.
                p0 = p2;
            }
            // The final row carries only the last point, as in every fitting path.
            int pe = NN - 1;
            coef[pe, 0] = W[pe].X;
            coef[pe, 1] = W[pe].Y;
            coef[pe,2] = 0.0;
            coef[pe,3] = 0.0;
            coef[pe,4] = 0.0;
            return true;
        }


        /// <summary>
        /// y = ax * x *  x + b * x + c パラメータ式　の　a b c　を求める
        /// </summary>
        /// <param name="slant">始点と終点における微分値</param>
        /// <param name="coef">x**2の項を求め直した座標配列</param>
        private static bool CalNSpline(List<Point> pointList, double[] slant, double[,] coef)
        {
            // Clamped cubic spline on first derivatives, with end slopes slant[0] and slant[1].
            // The tridiagonal system solves for the interior slopes, and each segment is then
            // built in Hermite form. For example, points (0,0), (1,1) with both slants 1 give c3 =
            // c4 = 0, a straight line.
            List<Point> W = pointList;
            int NN = W.Count;

            double[] C = new double[NN - 1];
            double[] D = new double[NN - 2];
            double[] E = new double[NN - 2];
            double[] U = new double[NN];
            double[] Delta = new double[NN - 1];
            double[] F = new double[NN - 1];

            for (int i = 0; i < NN - 1; i++)
            {
                Delta[i] = W[i + 1].X - W[i].X;
            }
            for (int i = 0; i < NN - 1; i++)
            {
                F[i] = (W[i + 1].Y - W[i].Y) / Delta[i];
                C[i] = Delta[i];
            }

            // Two points leave no interior slope, so the Hermite cubic is written directly from
            // both end slopes.
            if (NN == 2)
            {
                coef[0, 0] = W[0].X;
                coef[0, 1] = W[0].Y;
                coef[0, 2] = slant[0];
                coef[0, 3] = (3.0 * F[0] - 2.0 * slant[0] - slant[1]) / Delta[0];
                coef[0, 4] = (slant[0] + slant[1] - 2.0 * F[0]) / (Delta[0] * Delta[0]);

                int i = NN - 1;
                coef[i, 0] = pointList[i].X;
                coef[i, 1] = pointList[i].Y;
                coef[i, 2] = 0.0;
                coef[i, 3] = 0.0;
                coef[i, 4] = 0.0;

                return true;
            }
            for (int i = 0; i < NN - 2; i++)
            {
                // Row i is the equation for the slope at point i + 1: Δ[i+1]·m[i] +
                // 2(Δ[i]+Δ[i+1])·m[i+1] + Δ[i]·m[i+2] = 3(Δ[i+1]·F[i] + Δ[i]·F[i+1]).
                D[i] = 2.0 * (Delta[i] + Delta[i + 1]);
                E[i] = 3.0 * (Delta[i + 1] * F[i] + Delta[i] * F[i + 1]);
            }
            // The known end slopes move to the right-hand side of the first and last equations.
            E[0] -= Delta[1] * slant[0];
            E[NN - 3] -= Delta[NN - 3] * slant[1];
            // The solver reads C[i+2] below the diagonal and C[i] above it, matching the row
            // equation.
            solvDiag3A2(C, D, E, U, NN - 2);
            // The solver wrote slopes for points 1 to NN − 2 into U[0..NN−3]. Shifting them up one
            // place frees U[0] and U[NN−1] for the given end slopes.
            for (int i = NN-2; i > 0; i-- )
            {
                U[i] = U[i-1];
            }
            U[0] = slant[0];
            U[NN-1] = slant[1];
            for (int i = 0; i < NN - 1; i++)
            {
                coef[i, 0] = W[i].X;
                coef[i, 1] = W[i].Y;
                coef[i, 2] = U[i];
                // Hermite coefficients from the end values and the end slopes U[i], U[i+1] of
                // segment i.
                coef[i, 3] = 3.0 * (W[i + 1].Y - W[i].Y) / (Delta[i] * Delta[i]) - (2.0 * U[i] + U[i + 1]) / Delta[i];
                coef[i, 4] = (U[i + 1] + U[i]) / (Delta[i] * Delta[i]) + 2.0 * (W[i].Y - W[i + 1].Y) / (Delta[i] * Delta[i] * Delta[i]);
            }
            int j = NN - 1;
            coef[j, 0] = pointList[j].X;
            coef[j, 1] = pointList[j].Y;
            coef[j, 2] = 0.0;
            coef[j, 3] = 0.0;
            coef[j, 4] = 0.0;
            return true;
        }


        /// <summary>
        /// Builds the sub-diagonal as a[i+2] and passes a itself as the super-diagonal. Row i
        /// therefore has a[i+1] to its left and a[i] to its right.
        /// </summary>
        private static bool solvDiag3A2(double[] a, double[] b, double[] r, double[] u, int n)
        {
            double[] c = new double[n - 1];
            for (int i = 0; i < n-1; i++)
            {
                c[i] = a[i + 2];
            }
            return solvDiag3A2(c, b, a, r, u, n);
        }

        /// <summary>
        /// Tridiagonal elimination without pivoting. a is the sub-diagonal, b the diagonal and c
        /// the super-diagonal; a and b are copied, so the callers' arrays stay unchanged. The call
        /// returns false if a pivot is zero.
        /// </summary>
        private static bool solvDiag3A2(double[] a, double[] b, double[] c, double[] r, double[] u, int n)
        {
            double[] p = new double[n - 1];
            double[] d = new double[n];
            int i = 0;
            for (; i < n-1; i++)
            {
                p[i] = a[i];
                d[i] = b[i];
            }
            d[i] = b[i];

            // p[i] becomes the row multiplier, and d[i+1] the updated pivot.
            for (i = 0; i < n - 1; i++)
            {
                p[i] /= d[i];
                d[i + 1] -= p[i] * c[i];
                if (d[i] == 0.0f)
                {
                    return false;
                }
            }

            double[] rr = new double[n];

            // Forward substitution with the stored multipliers, then back substitution using the
            // original super-diagonal c.
            rr[0] = r[0];
            for (i = 1; i < n; i++)
            {
                rr[i] = r[i] - p[i - 1] * rr[i - 1];
            }
            u[n-1] = rr[n-1] / d[n-1];
            for (i = n - 2; i >= 0; i--)
            {
                u[i] = (rr[i] - c[i] * u[i + 1]) / d[i];
            }
            return true;
        
        }

        /// <summary>
        /// Dense LU solve of a tridiagonal system whose row i has a[i−1] left of the diagonal and
        /// a[i+2] right of it. a therefore needs n + 1 entries.
        /// </summary>
        private static bool solvDiag3A(double[] a, double[] b, double[] r, double[] u, int n)
        {
            double[,] aa = new double[n, n];

            for (int i = 0; i < n; i++)
            {
                for (int j = 0; j < n; j++)
                {
                    aa[i, j] = 0.0;
                }
            }
            for (int i = 0; i < n; i++)
            {
                aa[i, i] = b[i];
            }
            for (int i = 1; i < n; i++)
            {
                aa[i, i - 1] = a[i - 1];
                aa[i - 1, i] = a[i + 1];
            }
            if (!luDecompsition(aa))
            {
                return false;
            }

            double[] rr = new double[n];
            for (int i = 0; i < n; i++)
            {
                rr[i] = r[i];
                for (int j = 0; j <= i - 1; j++)
                {
                    rr[i] -= aa[i, j] * rr[j];
                }
            }
            for (int i = n - 1; i >= 0; i--)
            {
                u[i] = rr[i];
                for (int j = n - 1; j >= i + 1; j--)
                {
                    u[i] -= aa[i, j] * u[j];
                }
                u[i] /= aa[i, i];
            }
            return true;
        }

        /// <summary>
        /// y = ax * x *  x + b * x + c パラメータ式　の　a b c　を求める
        /// </summary>
        /// <param name="pointList">座標点</param>
        /// <param name="coef">x**2の項を求め直した座標配列</param>
        private static bool CalSpline(List<Point> pointList,out double[,] coef)
        {
            // Fits the cyclic spline for two or more points. One interval is a straight line:
            // points (0,1), (2,5) give row 0 = (0, 1, 2, 0, 0), so x = 1 evaluates to 3.
            List<Point> W = pointList;
            int n = W.Count - 1;

            coef = new double[n + 1, 5];       // ここに振り分ける

            int i = 0;
            bool ret = true;

            if (n == 1)
            {
                coef[i, 0] = W[i].X;
                coef[i, 1] = W[i].Y;
                coef[i, 2] = (W[i + 1].Y - W[i].Y) / (W[i + 1].X - W[i].X);
                coef[i, 3] = 0.0f;
                coef[i, 4] = 0.0f;
            }
            else if (n == 2)
            {
                // Delta[0] is the second interval width and Delta[1] the first; the formulas below
                // follow that order.
                double[] Delta = new double[2];
                Delta[0] = W[2].X - W[1].X;
                Delta[1] = W[1].X - W[0].X;

                double[] f = new double[2];
                f[0] = (W[1].Y - W[0].Y) / Delta[1];
                f[1] = (W[2].Y - W[1].Y) / Delta[0];
                // b is the second derivative at point 1, and −b the one at points 0 and 2. This is
                // what the cyclic equations give for two intervals. The coefficients below are the
                // usual ones built from those second derivatives.
                double b = 6.0f * (f[1] - f[0]) / (W[2].X - W[0].X);

                i = 0;
                coef[i, 0] = W[i].X;
                coef[i, 1] = W[i].Y;
                coef[i, 2] = f[i] + 1.0 / 6.0 * Delta[1] * b;
                coef[i, 3] = -1.0f / 2.0f * b;
                coef[i, 4] = 2.0f * b / (6 * Delta[1]);
                i++;
                coef[i, 0] = W[i].X;
                coef[i, 1] = W[i].Y;
                coef[i, 2] = f[i] - 1.0 / 6.0 * Delta[0] * b;
                coef[i, 3] = 1.0f / 2.0f * b;
                coef[i, 4] = -2.0f * b / (6 * Delta[0]);
            }
            else
            {
                // Three or more intervals go to the general cyclic solver.
                ret = CalSplineSub(pointList, coef);
            }
            // Every branch ends with the last point's row, with zero coefficients.
            i = n;
            coef[i, 0] = W[i].X;
            coef[i,1] = W[i].Y;
            coef[i,2] = 0.0f; 
            coef[i,3] = 0.0f; 
            coef[i,4] = 0.0f; 

            return ret ;
        }

        /// <summary>
        /// y = ax * x *  x + b * x 　または　y=ax*x
        ///     + qx * x + rx + s パラメータ式　の　a b c　を求める
        /// </summary>
        /// <param name="pointList">座標点</param>
        /// <param name="coef">x**2の項を求め直した座標配列</param>
        private static bool CalSplineSub(List<Point> pointList, double[,] coef)
        {
            // Cyclic spline on second derivatives u. Point 0 is preceded by the last interval, and
            // the last segment ends with u[0]. Row i solves Δ[i−1]·u[i−1] + 2(Δ[i−1]+Δ[i])·u[i] +
            // Δ[i]·u[i+1] = 6(f[i] − f[i−1]), with indices wrapping.
            List<Point> pxx = pointList;
            int n = pointList.Count - 1;
            if (n <= 2)
            {
                return false;
            }


            // separate is the slope of the chord from the first to the last point.
            double separate = (pxx[n].Y - pxx[0].Y) / (pxx[n].X - pxx[0].X);

            double[] a = new double[n];
            double[] d = new double[n];
            double[] r = new double[n];
            double[] u = new double[n];


            double[] Delta = new double[n + 2];
            double[] f = new double[n + 1];


            // Delta[0] is the width of the last interval, so Delta[i] is the interval before point
            // i and Delta[i+1] the interval after it.
            Delta[0] = pxx[n].X - pxx[n - 1].X;
            double w = 6 * (-separate + ((pxx[n].Y - pxx[n - 1].Y) / (pxx[n].X - pxx[n - 1].X)));

            int i;
            for (i = 0; i < n; i++)
            {
                Delta[i + 1] = pxx[i + 1].X - pxx[i].X;      // Δxi = xi+1 - xi;

                a[i] = Delta[i];
                // Each r[i] subtracts the previous w from the current one. The chord slope in both
                // w terms therefore cancels algebraically, leaving r[i] = 6(f[i] − f[i−1]), where
                // f[−1] is the last interval's slope.
                r[i] = -w;
                f[i] = (pxx[i + 1].Y - pxx[i].Y) / Delta[i + 1];
                w = 6 * (f[i] - separate);
                r[i] += w;
                d[i] = 2 * (Delta[i] + Delta[i + 1]);
            }
            // a[i] couples point i to point i − 1, and a[0] couples point 0 to the last point.
            solvDiag3C3(a, d, r, u, n);

            for (i = 0; i < n - 1; i++)
            {
                coef[i, 0] = pxx[i].X;                                                              // xa i
                coef[i, 1] = pxx[i].Y;                                                              // ya i
                // Coefficients from the second derivatives: slope f − Δ/6·(2u[i] + u[i+1]),
                // curvature u[i]/2, cubic term (u[i+1] − u[i])/(6Δ).
                coef[i, 2] = f[i] - 1.0 / 6.0 * Delta[i + 1] * (2.0f * u[i] + u[i + 1]);            // ai 
                coef[i, 3] = 1.0f / 2.0f * u[i];                                                    // bi
                coef[i, 4] = (u[i + 1] - u[i]) / (6.0f * Delta[i + 1]);                             // ci
            }
            // The last segment closes the cycle, using u[0] as its end second derivative.
            coef[i, 0] = pxx[i].X;                                                              // xa i
            coef[i, 1] = pxx[i].Y;                                                              // ya i
            coef[i, 2] = f[i] - 1.0 / 6.0 * Delta[i + 1] * (2.0f * u[i] + u[0]);                // ai 
            coef[i, 3] = 1.0f / 2.0f * u[i];                                                    // bi
            coef[i, 4] = (u[0] - u[i]) / (6.0f * Delta[i + 1]);

            return true;
        }


        /// <summary>
        /// Cyclic tridiagonal solver. n of 1 and 2 are handled directly; larger n goes to the
        /// bordered elimination.
        /// </summary>
        private static bool solvDiag3C3(double[] a, double[] b, double[] r, double[] u, int n)
        {
            if (n == 1)
            {
                u[0] = r[0] / b[0];
                return true;
            }
            if (n == 2)
            {
                return solvDiag3C(a, b, r, u, n);
            }

            // a0 and c both take the couplings between neighbours i and i + 1, so the matrix is
            // symmetric.
            double[] a0 = new double[n - 1];
            double[] b0 = new double[n];
            double[] c = new double[n - 1];
            double[] d = new double[n-2];
            double[] e = new double[n-2];

            for (int i = 0; i < n-1; i++)
            {
                a0[i] = a[i + 1];
                b0[i] = b[i];
                c[i] = a[i + 1];
            }
            b0[n-1] = b[n - 1];
            for (int i = 0; i < n-2; i++)
            {
                d[i] = 0;
                e[i] = 0;
            }

            // d holds the bottom-row entries left of the tridiagonal band and e the last-column
            // entries above it. Only the wrap coupling a[0] in the first column and first row is
            // nonzero at the start.
            d[0] = a[0];
            e[0] = a[0];

            return solvDiag3C3X(a0, b0, c, d, e, r, u, n);
        }

        /// <summary>
        /// Gaussian elimination without pivoting on a tridiagonal matrix bordered by row d and
        /// column e, which covers a cyclic system. The call returns false only if one of the first
        /// n − 3 pivots is zero.
        /// </summary>
        private static bool solvDiag3C3X(double[] a, double[] b, double[] c, double[] d, double[] e, double[] r, double[] u, int n)
        {
            int k = 0;
            // Each step eliminates row k + 1 and the bottom row with the pivot row k. Fill-in from
            // e spreads down the last column, and d spreads along the bottom row.
            for (k = 0; k < n - 3; k++)
            {
                if (b[k] == 0.0)
                {
                    return false;
                }
                a[k] = a[k] / b[k];
                b[k + 1] = b[k + 1] - a[k] * c[k];
                e[k + 1] = e[k + 1] - a[k] * e[k];
                d[k] = d[k] / b[k];
                d[k + 1] = d[k + 1] - d[k] * c[k];
                b[n - 1] = b[n - 1] - d[k] * e[k];
            }

            // At k = n − 3 the border column meets the super-diagonal of row n − 2, and the border
            // row meets the sub-diagonal of row n − 1. The fill-in is therefore merged into c and
            // a instead of e and d.
            a[k] = a[k] / b[k];
            b[k + 1] = b[k + 1] - a[k] * c[k];
            c[k + 1] = c[k + 1] - a[k] * e[k];
            d[k] = d[k] / b[k];
            a[k + 1] = a[k + 1] - d[k] * c[k];
            b[n - 1] = b[n - 1] - d[k] * e[k];
            k++;
            a[k] = a[k] / b[k];
            b[n - 1] = b[n - 1] - a[k] * c[k];

            // Forward substitution applies the band multipliers, then the bottom-row multipliers d
            // to rr[n−1]. Earlier rr values do not depend on it.
            double[] rr = new double[n];
            rr[0] = r[0];
            for (k = 1; k < n; k++)
            {
                rr[k] = r[k] - a[k - 1] * rr[k - 1];
            }
            for (int i = 0; i < n - 2; i++)
            {
                rr[n - 1] = rr[n - 1] - d[i] * rr[i];
            }

            // Back substitution: the last two unknowns need no border term because it was merged
            // into c[n−2]. Every earlier row also subtracts its last-column entry e[k]·u[n−1].
            k = n - 1;
            u[k] = rr[k] / b[k];
            k--;
            u[k] = (rr[k] - c[k] * u[k + 1]) / b[k];

            for (k = n - 3; k >= 0; k--)
            {
                u[k] = (rr[k] - c[k] * u[k + 1] - e[k] * u[n - 1]) / b[k];
            }
            return true;
        }

        /// <summary>
        /// Dense solve of a small cyclic system: diagonal b, neighbour couplings a[i], and a[0] in
        /// both corners.
        /// </summary>
        private static bool solvDiag3C(double[] a, double[] b, double[] r, double[] u, int n)
        {
            double[,] aa = new double[n, n];

            for (int i = 0; i < n; i++)
            {
                for (int j = 0; j < n; j++)
                {
                    aa[i, j] = 0.0f;
                }
            }
            for (int i = 0; i < n; i++)
            {
                aa[i, i] = b[i];
            }
            // For n = 2 the loop below writes the same off-diagonal cells, so a[1] is what remains
            // there.
            aa[0, n - 1] = a[0];
            aa[n - 1, 0] = a[0];
            for (int i = 1; i < n; i++)
            {
                aa[i - 1, i] = a[i];
                aa[i, i - 1] = a[i];
            }
            if (!luDecompsition(aa))            // ピボット選択なし
            {
                return false;
            }

            // Forward substitution with the unit lower factor, whose diagonal is not stored.
            double[] rr = new double[n];
            for (int i = 0; i < n; i++)
            {
                rr[i] = r[i];
                for (int j = 0; j <= i - 1; j++)
                {
                    rr[i] -= aa[i, j] * rr[j];
                }
            }
            // Back substitution with the upper factor.
            for (int i = n - 1; i >= 0; i--)
            {
                u[i] = rr[i];
                for (int j = n - 1; j >= i + 1; j--)
                {
                    u[i] -= aa[i, j] * u[j];
                }
                u[i] /= aa[i, i];
            }
            return true;
        }


        /// <summary>
        /// 行列の左半分かっこいい形になる
        /// </summary>
        private static bool luDecompsition(double[,] aa)
        {
            // In-place LU factorisation: multipliers go below the diagonal and the upper factor on
            // and above it. A zero pivot stops it with false. The last pivot is not checked here,
            // so a zero there shows up as a division in the back substitution.
            int n = aa.GetLength(0);
            int i;
            int j, k;
            for (k = 0; k < n - 1; k++)
            {
                if (aa[k, k] == 0)
                {
                    return false;
                }
                for (i = k + 1; i < n; i++)
                {
                    aa[i, k] /= aa[k, k];
                    for (j = k + 1; j < n; j++)
                    {
                        aa[i, j] = aa[i, j] - aa[i, k] * aa[k, j];
                    }
                }
            }
            return true;
        }
    }
}
