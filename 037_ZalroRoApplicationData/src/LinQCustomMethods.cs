using System;
using System.Collections.Generic;
using System.Linq;

namespace ZalroRo.Application.Data
{
    public static class LinQCustomMethods
    {
        /// <summary>
        /// 標準偏差
        /// </summary>
        /// <typeparam name="T">パラメータの型</typeparam>
        /// <param name="src">標準偏差を求める集合</param>
        /// <returns>標準偏差</returns>
        public static double Stdev<T>(this IEnumerable<T> src)
        {
            if (!src.Any())
                throw new InvalidOperationException("Cannot compute stdev for an empty set.");

            //配列に変換すれば、数値のどんな型でも分散の計算はできる
            double[] newArray = src.Select(a => Convert.ToDouble(a)).ToArray();

            double avg = newArray.Average();

            // Computes the mean of squares minus the squared mean: for {1, 3}, 5 − 4 = 1, whose
            // root is 1. Max clamps small negative rounding results to 0.
            return Math.Sqrt(Math.Max(0.0, (newArray.Select(a => a * a).Sum() / newArray.Count()) - (avg * avg)));
        }
    }
}
