/*
 * Stores evenly spaced Y samples as a list of SingleDeltaData sections and exposes them through
 * one running index. Each new section starts on the same X grid, one DeltaX after the previous
 * section's end. OffsetX and StartX shifts are pushed down to every section, and LastXisZero
 * re-shifts everything after each Add so the newest point sits at X=0. MultiDataList applies
 * spacing, offset and LastXisZero to a set of channels and runs clearing, trimming and origin
 * moves on all of them.
 */
using System;
using System.Collections.Generic;
using System.Windows;

namespace ZalroRo.Common.Graph.Lib
{
    /// <summary>
    /// X方向に一定間隔のデータを、1つ以上の SingleDeltaData の区間に分けて持つ。
    /// インデックスは全区間を通した通し番号。
    /// </summary>
    public class MultiDeltaData : IPolyLineData
    {
        private List<SingleDeltaData> deltaDataList = new List<SingleDeltaData>();
        private double deltaX = 1;
        private double startX;
        private double offsetX;

        /// <summary>X増減分(以後に作る区間に使う)</summary>
        public double DeltaX
        {
            get { return deltaX; }
            set { deltaX = value; }
        }

        /// <summary>開始点。設定すると全区間を平行移動する</summary>
        public double StartX
        {
            get { return (deltaDataList.Count == 0) ? startX : deltaDataList[0].StartX; }
            // Shifts by the difference from the current start; for example, setting StartX from 2
            // to 5 moves every section by +3.
            set { ShiftX(value - StartX); }
        }

        /// <summary>終了点(データが無い時は StartX - DeltaX)</summary>
        public double EndX
        {
            // The empty value is chosen so that EndX + DeltaX equals StartX, which is where Add
            // places the first point.
            get { return (deltaDataList.Count == 0) ? startX - deltaX : deltaDataList[deltaDataList.Count - 1].EndX; }
        }

        /// <summary>表示する時に使うX方向のシフト量</summary>
        public double OffsetX
        {
            get { return offsetX; }
            set
            {
                offsetX = value;
                foreach (SingleDeltaData data in deltaDataList)
                {
                    data.OffsetX = value;
                }
            }
        }

        /// <summary>X軸を対数表示するか</summary>
        public bool IsLogX { get; set; }

        /// <summary>描画時に近接点を間引くか</summary>
        public bool IsPointInfancide { get; set; }

        /// <summary>true:追加の度に最後の点が X=0 になるよう全体をずらす</summary>
        public bool LastXisZero { get; set; }

        /// <summary>全区間の点数</summary>
        public int Count
        {
            get
            {
                int count = 0;
                foreach (SingleDeltaData data in deltaDataList)
                {
                    count += data.Count;
                }
                return count;
            }
        }

        /// <summary>
        /// 追加する
        /// </summary>
        /// <param name="data">y</param>
        /// <param name="isNewSection">true:前の点と線でつながない新しい区間を始める</param>
        public void Add(double data, bool isNewSection = false)
        {
            if (isNewSection || deltaDataList.Count == 0)
            {
                // A new section begins at startX when there are no sections; otherwise it begins
                // one DeltaX past the current end. For example, EndX 3 with DeltaX 0.5 gives 3.5,
                // so the X spacing continues across the break.
                SingleDeltaData section = new SingleDeltaData(this, (deltaDataList.Count == 0) ? startX : EndX + deltaX);
                section.OffsetX = offsetX;
                deltaDataList.Add(section);
            }
            deltaDataList[deltaDataList.Count - 1].Add(data);
            if (LastXisZero)
            {
                // Shifting by -EndX after every Add puts the newest point at X=0 and earlier
                // points at -DeltaX, -2·DeltaX and so on.
                ShiftX(-EndX);
            }
        }

        /// <summary>全点削除</summary>
        public void Clean()
        {
            // Only the sections are removed; startX keeps its value, so the next Add starts from
            // it.
            deltaDataList.Clear();
        }

        /// <summary>通し番号の点(範囲外は先頭/末尾の点)</summary>
        public Point this[int index]
        {
            get
            {
                SingleDeltaData section = FindSection(ref index);
                return section[index];
            }
        }

        /// <summary>通し番号の点のY値</summary>
        public double GetMeasureData(int index)
        {
            return this[index].Y;
        }

        /// <summary>指定したx座標の位置に最も近い通し番号を返す</summary>
        public int GetIndexFromX(double x)
        {
            int baseIndex = 0;
            for (int i = 0; i < deltaDataList.Count; i++)
            {
                SingleDeltaData section = deltaDataList[i];
                // Searches the first section whose EndX is at or past x, and lets the last section
                // take any x beyond all ends. An x in a gap between sections goes to the later
                // section, and an empty list returns 0.
                if (x <= section.EndX || i == deltaDataList.Count - 1)
                {
                    return baseIndex + section.GetIndexFromX(x);
                }
                baseIndex += section.Count;
            }
            return 0;
        }

        /// <summary>2つの通し番号の間(両端を含む)の最小値と最大値</summary>
        public void GetMinMaxValue(int index1, int index2, out double min, out double max)
        {
            min = double.MaxValue;
            max = double.MinValue;
            // The two indexes may come in either order; each one goes through the clamping
            // indexer.
            for (int i = Math.Min(index1, index2); i <= Math.Max(index1, index2); i++)
            {
                double value = GetMeasureData(i);
                min = Math.Min(min, value);
                max = Math.Max(max, value);
            }
        }

        /// <summary>グラフ描画座標のリストを返す(全区間)</summary>
        public List<Point> GetPoints(ViewMap viewMap, bool thinOut, bool infanticide = false)
        {
            List<Point> list = new List<Point>();
            foreach (SingleDeltaData section in deltaDataList)
            {
                list.AddRange(section.GetPoints(viewMap, thinOut, infanticide));
            }
            return list;
        }

        /// <summary>グラフ描画座標のリストを返す(全区間、X軸対数)</summary>
        public List<Point> GetPointsLogX(ViewMap viewMap, bool infanticide = false)
        {
            List<Point> list = new List<Point>();
            foreach (SingleDeltaData section in deltaDataList)
            {
                list.AddRange(section.GetPointsLogX(viewMap, infanticide));
            }
            return list;
        }

        /// <summary>区間の計測完了(トリム後の間引き位置の引継ぎを終える)</summary>
        public void MeasureCompletion(int sectionIndex)
        {
            deltaDataList[sectionIndex].MeasureCompletion();
        }

        /// <summary>通し番号 index の点が X=0 になるよう全体をずらす(未追加の番号も可)</summary>
        internal void SetOriginX(int index)
        {
            // The X of index is StartX + index * DeltaX, using the current DeltaX. For example,
            // StartX 2, DeltaX 0.5 and index 4 shift everything by -4.
            ShiftX(-(StartX + index * deltaX));
        }

        /// <summary>最後の点から range より前のデータを削除する</summary>
        internal void TrimOld(double range)
        {
            // Example: EndX 10 and range 3 give newStart 7. Whole leading sections ending before 7
            // are dropped, but at least one section is kept, and the first remaining one is
            // trimmed inside.
            double newStart = EndX - range;
            while (deltaDataList.Count > 1 && deltaDataList[0].EndX < newStart)
            {
                deltaDataList.RemoveAt(0);
            }
            if (deltaDataList.Count > 0)
            {
                deltaDataList[0].TrimByNewStart(newStart);
            }
        }

        private void ShiftX(double dx)
        {
            // startX moves with the sections, so it stays in step while the list is empty or after
            // Clean.
            startX += dx;
            foreach (SingleDeltaData section in deltaDataList)
            {
                section.StartX += dx;
            }
        }

        private SingleDeltaData FindSection(ref int index)
        {
            // Example: with sections of 3 and 4 points, index 5 is not below 3, so 3 is subtracted
            // and index 2 of the second section is returned.
            index = Math.Max(0, Math.Min(index, Count - 1));
            foreach (SingleDeltaData section in deltaDataList)
            {
                if (index < section.Count)
                {
                    return section;
                }
                index -= section.Count;
            }
            return null;
        }
    }

    /// <summary>
    /// デジタル信号(0/1)のデータ。点の扱いは MultiDeltaData と同じ
    /// </summary>
    public class MultiIOData : MultiDeltaData
    {
    }

    /// <summary>
    /// チャンネルごとのデータのリスト。間隔、オフセット等を全チャンネルに揃えて設定する
    /// </summary>
    public class MultiDataList<T> where T : MultiDeltaData
    {
        private List<T> dataList = new List<T>();
        private double deltaX = 1;
        private double offsetX;
        private bool lastXisZero;

        public T this[int index]
        {
            get { return dataList[index]; }
        }

        public int Count
        {
            get { return dataList.Count; }
        }

        public double DeltaX
        {
            get { return deltaX; }
            // The setter sets the field and then every current channel; channels added later get
            // the value in Add.
            set { deltaX = value; dataList.ForEach(data => data.DeltaX = value); }
        }

        public double OffsetX
        {
            get { return offsetX; }
            set { offsetX = value; dataList.ForEach(data => data.OffsetX = value); }
        }

        public bool LastXisZero
        {
            get { return lastXisZero; }
            set { lastXisZero = value; dataList.ForEach(data => data.LastXisZero = value); }
        }

        /// <summary>追加したデータにはリストの間隔、オフセット等を設定する</summary>
        public void Add(T data)
        {
            // Adding a channel overwrites its DeltaX, OffsetX and LastXisZero with the list's
            // values.
            data.DeltaX = deltaX;
            data.OffsetX = offsetX;
            data.LastXisZero = lastXisZero;
            dataList.Add(data);
        }

        /// <summary>全チャンネルの点を削除(チャンネルは残す)</summary>
        public void Clean()
        {
            dataList.ForEach(data => data.Clean());
        }

        /// <summary>全チャンネルの、最後の点から range より前を削除</summary>
        public void TrimOld(double range)
        {
            // Each channel trims against its own last point, so channels with different end X keep
            // different ranges.
            dataList.ForEach(data => data.TrimOld(range));
        }

        /// <summary>全チャンネルで、通し番号 index の点を X=0 にする</summary>
        public void SetOriginX(int index)
        {
            dataList.ForEach(data => data.SetOriginX(index));
        }
    }

    public class MultiDeltaDataList : MultiDataList<MultiDeltaData>
    {
    }

    public class MultiIODataList : MultiDataList<MultiIOData>
    {
    }
}
