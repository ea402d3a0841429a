/*
 * Builds log-axis ticks: a line at each 1 to 9 multiple of every decade inside the visible range,
 * with labels only at powers of ten. Label text is 10 raised to the tick value.
 */
using System;
using System.Collections.Generic;

namespace ZalroRo.Common.Graph.Lib
{
    /// <summary>
    /// 対数軸スケール。Start、Span は常用対数の値(0 は 1、4 は 10000)
    /// </summary>
    public class LogScale : Scale
    {
        public override bool IsLogScale { get { return true; } }

        public override Scale CopyForPrint()
        {
            Scale copy = new LogScale();
            this.CopyMembers(ref copy);
            return copy;
        }

        /// <summary>
        /// 各桁の 1～9 倍に目盛線を引き、10 のべき乗にラベルを付ける
        /// </summary>
        public override void SetScale()
        {
            tickMarkList = new List<tickMark>();
            double end = start + span;
            // k is pixels per decade, and a zero span puts every tick at Loc 0. Example: start
            // 0.5, span 1.5 and width 300 give k 200, so tick value 1, labelled 10, lands at 100
            // pixels.
            double k = (span != 0) ? width / span : 0;
            for (int n = (int)Math.Floor(start); n <= end; n++)
            {
                for (int m = 1; m < 10; m++)
                {
                    double value = n + Math.Log10(m);
                    if (value < start || value > end)
                    {
                        continue;
                    }
                    tickMarkList.Add(new tickMark { Value = value, Loc = (value - start) * k, IsLined = true, IsLabeled = (m == 1) });
                }
            }
        }

        /// <summary>
        /// 目盛の値は指数なので 10 のべき乗を表示する
        /// </summary>
        protected override string tickStrig(double value, double delta, string option)
        {
            return Math.Pow(10, value).ToString("G");
        }
    }
}
