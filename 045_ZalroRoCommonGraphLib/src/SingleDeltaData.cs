/*
 * Stores y values sampled at a fixed x step, so sample i sits at x = startX + i * deltaX, and
 * turns the samples inside a ViewMap's x range into device points for a polyline. OffsetX shifts
 * samples only when drawn; the range test moves the view back by it instead. GetPoints can keep
 * every step-th sample and drop points too close to the last kept one. GetPointsLogX does the same
 * range work on a log10 x axis. TrimByNewStart removes leading samples and records how many, so
 * later GetPoints calls keep the thinning phase in line with befSecondPointStart until
 * MeasureCompletion clears the count.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace ZalroRo.Common.Graph.Lib
{
    /// <summary>
    /// LineGraphで使用するデータ点
    /// </summary>
    public class SingleDeltaData : IPolyLineData
    {
        /// <summary>
        /// Stays 0 unless it is set through StartX or the second constructor. TrimByNewStart moves
        /// it forward as leading samples are removed.
        /// </summary>
        private double startX;
        private double deltaX;

        /// <summary>
        /// Only y values are stored. Each x is derived from its index, so list order is x order.
        /// </summary>
        private List<double> dataList;

        // X方向のシフト
        private double offsetX;

        // トリムで削除した数
        private int trimDeleteCount;
        /// <summary>
        /// 計測範囲開始（フル版基準）
        /// </summary>
        private int befSecondPointStart;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="deltaX">x増減分</param>
        public SingleDeltaData(double deltaX)
        {
            this.deltaX = deltaX;

            this.dataList = new List<double>();
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="multiDeltaGraph"></param>
        /// <param name="startX"></param>
        public SingleDeltaData(MultiDeltaData multiDeltaGraph, double startX)
        {
            this.StartX = startX;
            this.deltaX = multiDeltaGraph.DeltaX;
            this.dataList = new List<double>();
        }

        /// <summary>
        /// 開始点
        /// </summary>
        public double StartX
        {
            get
            {
                return this.startX;
            }

            set
            {
                startX = value;
            }
        }

        /// <summary>
        /// 終了点
        /// </summary>
        public double EndX
        {
            get
            {
                // Example: startX 10, deltaX 0.5 and 5 samples give 10 + 4 * 0.5 = 12; an empty
                // list gives startX - deltaX.
                return this.startX + (this.dataList.Count - 1) * this.deltaX;
            }
        }

        /// <summary>
        /// x増減分
        /// </summary>
        public double DeltaX
        {
            get
            {
                return this.deltaX;
            }
        }

        /// <summary>
        /// 表示する時に使うX方向のシフト量
        /// </summary>
        public double OffsetX
        {
            get
            {
                return offsetX;
            }

            set
            {
                offsetX = value;
            }
        }

        /// <summary>
        /// 追加する
        /// </summary>
        /// <param name="data">y</param>
        public void Add(double data)
        {
            this.dataList.Add(data);
        }

        /// <summary>
        /// 数
        /// </summary>
        public int Count
        {
            get
            {
                return this.dataList.Count;
            }
        }

        /// <summary>
        /// 省略時使用のインデクサー
        /// </summary>
        /// <param name="index">インデックス</param>
        /// <returns></returns>
        public Point this[int index]
        {
            get
            {
                // Indexes are clamped to the first and last sample instead of throwing; on an
                // empty list the clamp gives -1 and the list access throws.
                if (index < 0)
                {
                    index = 0;
                }
                if (index >= this.dataList.Count)
                {
                    index = this.dataList.Count - 1;
                }
                return new Point(this.startX + index * this.deltaX, this.dataList[index]);
            }
        }

        /// <summary>
        /// 指定したx座標の位置に最も近いインデクスを返す
        /// </summary>
        /// <param name="x">x</param>
        /// <returns>インデクス</returns>
        public int GetIndexFromX(double x)
        {
            if (x <= this.startX)
            {
                return 0;
            }
            else if (x >= this.EndX)
            {
                return this.dataList.Count - 1;
            }

            // Math.Round rounds halves to even: with startX 0 and deltaX 2, x 3 gives 1.5 and
            // index 2, and x 5 gives 2.5 and also index 2.
            return (int)Math.Round((x - this.startX) / this.deltaX);
        }

        /// <summary>
        /// グラフ描画座標のリストを返す
        /// </summary>
        /// <param name="viewConverter">表示座標への変換機</param>
        /// <param name="thinOut">間引きするかどうか</param>
        /// <returns>グラフ描画座標のリスト</returns>
        public List<Point> GetPoints(ViewMap viewConverter, bool thinOut, bool infanticide = false)
        {
            // 実際の点位置からオフセット量を引いたところに実際の点があると考え、範囲判定を行う
            double end = viewConverter.EndX - this.OffsetX;
            double start = viewConverter.StartX - this.OffsetX;

            // Only M11, M22, OffsetX and OffsetY are used below, so each axis is scaled and
            // translated on its own.
            Matrix matrix = viewConverter.GraphToDiviceMatrix;

            List<Point> list = new List<Point>();

            int step = 1;
            if (thinOut)
            {
                // Example: DeltaDotX 0.35 over deltaX 0.1 is 3.5, rounded up to 4, so every fourth
                // sample is kept; a ratio of zero or less falls back to 1.
                step = (int)Math.Ceiling(viewConverter.DeltaDotX / this.deltaX);
                if (step < 1)
                {
                    step = 1;
                }
            }

            // One step of margin on each side keeps the samples just outside the view, so the line
            // reaches both edges.
            if (this.dataList.Count > 0 && end >= this.StartX - this.deltaX && start <= this.EndX + this.deltaX)
            {
                // 左右両端は対応する表示座標を算出
                int i1 = (int)Math.Floor((start - this.startX) / this.deltaX);
                if (i1 < 0)
                {
                    i1 = 0;
                }
                int i2 = (int)Math.Ceiling((end - this.startX) / this.deltaX);
                if (i2 >= this.dataList.Count)
                {
                    i2 = this.dataList.Count - 1;
                }
                list.Add(new Point(matrix.M11 * (this.startX + i1 * this.deltaX + this.OffsetX) + matrix.OffsetX, matrix.M22 * this.dataList[i1] + matrix.OffsetY));


                // Without a trim, scStep is the first multiple of step above i1: i1 7 with step 4
                // gives (1 + 1) * 4 = 8, and i1 8 gives 12. Using multiples keeps the same samples
                // chosen as the view scrolls.
                int scStep = ((int)((double)i1 / (double)step) + 1) * step;
                if (this.trimDeleteCount > 0)
                {
                    // befSecondPointStart - trimDeleteCount is the previous first inner index in
                    // the shortened list, and scStep is the next index above i1 in step with it.
                    // Example: 12 before, 5 trimmed gives 7; i1 9 and step 4 give 9 + (4 - 2) =
                    // 11, which is 7 + 4.
                    scStep = (i1 + (step - (i1 - (this.befSecondPointStart - this.trimDeleteCount)) % step));
                }
                this.befSecondPointStart = scStep;


                // 左右両端の間はその集合の折れ線求める。このとき間引きを行う
                for (int i = scStep; i < i2; i += step)
                {
                    Point p = new Point(matrix.M11 * (this.startX + i * this.deltaX + this.OffsetX) + matrix.OffsetX, matrix.M22 * this.dataList[i] + matrix.OffsetY);
                    // A point less than 2 device units from the last kept point is dropped, so the
                    // distance is measured from the last kept point, not from the previous sample.
                    if (infanticide == true && list.Count != 0)
                    {
                        if (Math.Abs(Math.Sqrt((list[list.Count - 1].X - p.X) * (list[list.Count - 1].X - p.X) + (list[list.Count - 1].Y - p.Y) * (list[list.Count - 1].Y - p.Y))) < 2)
                        {
                            continue;
                        }
                    }
                    list.Add(p);
                }
                // The last edge point is always added; when i1 equals i2 the loop is skipped and
                // the list holds the same point twice.
                list.Add(new Point(matrix.M11 * (this.startX + i2 * this.deltaX + this.OffsetX) + matrix.OffsetX, matrix.M22 * this.dataList[i2] + matrix.OffsetY));
            }

            return list;
        }

        /// <summary>
        /// グラフ描画座標のリストを返す（X軸対数）
        /// </summary>
        /// <param name="viewConverter">表示座標への変換機</param>
        /// <returns>グラフ描画座標のリスト</returns>
        public List<Point> GetPointsLogX(ViewMap viewConverter, bool infanticide = false)
        {
            // 実際の点位置からオフセット量を引いたところに実際の点があると考え、範囲判定を行う
            double end = Math.Pow(10, viewConverter.EndX) - this.OffsetX;
            // The view's x range is held as log10 values, so raising 10 to it gives sample
            // coordinates before the offset is taken off.
            double start = Math.Pow(10, viewConverter.StartX) - this.OffsetX;

            Matrix matrix = viewConverter.GraphToDiviceMatrix;

            List<Point> list = new List<Point>();

            int step = 1;

            if (this.dataList.Count > 0 && end >= this.StartX - this.deltaX && start <= this.EndX + this.deltaX)
            {
                // 左右両端は対応する表示座標を算出
                int i1 = (int)Math.Floor((start - this.startX) / this.deltaX);
                if (i1 < 0)
                {
                    i1 = 0;
                }
                int i2 = (int)Math.Ceiling((end - this.startX) / this.deltaX);
                if (i2 >= this.dataList.Count)
                {
                    i2 = this.dataList.Count - 1;
                }

                // 左右両端の間はその集合の折れ線求める。
                double x;
                // There is no step thinning on this axis, and the loop starts at i1, so the first
                // edge point can be skipped like any other.
                for (int i = i1; i < i2; i += step)
                {
                    x = this.startX + i * this.deltaX + this.OffsetX;
                    // log10 is undefined at zero and below, so those samples are left out.
                    if (x <= 0)
                    {
                        continue;
                    }
                    x = Math.Log10(x);
                    Point p = new Point(matrix.M11 * x + matrix.OffsetX, matrix.M22 * this.dataList[i] + matrix.OffsetY);

                    if (infanticide == true && list.Count != 0)
                    {
                        // The drop distance here is 1 device unit, half that of GetPoints.
                        if (Math.Abs(Math.Sqrt((list[list.Count - 1].X - p.X) * (list[list.Count - 1].X - p.X) + (list[list.Count - 1].Y - p.Y) * (list[list.Count - 1].Y - p.Y))) < 1)
                        {
                            continue;
                        }
                    }

                    list.Add(p);
                }

                x = this.startX + i2 * this.deltaX + this.OffsetX;
                if (x > 0)
                {
                    x = Math.Log10(x);
                    list.Add(new Point(matrix.M11 * x + matrix.OffsetX, matrix.M22 * this.dataList[i2] + matrix.OffsetY));
                }
            }

            return list;
        }


        /// <summary>
        /// 指定したX座標値を新たに開始値としてトリムし残りを削除する
        /// 
        /// このクラスはstartXをoffsetXにして表示を制御している。
        /// トリム処理を行うとオフセット量は多く取らなくてはならなくなる。（表示点の値が大きくなる）
        /// そうでないと前の表示点より後ろにきてしまう。
        /// 
        /// プロッタが進み、終了時に全体再描画することを考えると、オフセットを取るより
        /// 実際削れた点を削除したほうが簡単にできる。
        /// </summary>
        /// <param name="newStart">新たな開始</param>
        public void TrimByNewStart(double newStart)
        {
            // Example: startX 0, deltaX 0.5 and newStart 2.2 give 4.4, so 4 samples are removed
            // and startX becomes 2. A count of 0 or less removes nothing and clears
            // trimDeleteCount, so GetPoints goes back to the plain phase.
            int deleteCount = (int)Math.Round((newStart - this.startX) / this.deltaX);
            if (deleteCount <= 0)
            {
                this.trimDeleteCount = 0;
                return;
            }
            // RemoveRange throws if deleteCount exceeds the number of samples.
            this.dataList.RemoveRange(0, deleteCount);
            // startX moves by whole steps, so the remaining samples keep their x positions.
            this.startX = this.startX + deleteCount * this.deltaX;
            this.trimDeleteCount = deleteCount;
        }

        /// <summary>
        /// Yデータのリストを返す
        /// </summary>
        /// <returns></returns>
        public List<double> GetDataList()
        {
            // The internal list itself is returned, so a caller's changes alter this object's
            // samples.
            return this.dataList;
        }

        /// <summary>
        /// 1CHの切り出し完了
        /// </summary>
        public void MeasureCompletion()
        {
            // With the count cleared, GetPoints places inner points on multiples of step again.
            this.trimDeleteCount = 0;
        }

    }
}
