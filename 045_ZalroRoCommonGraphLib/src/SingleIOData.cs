/*
 * Holds one evenly spaced series of Y samples, where sample i sits at X = startX + i * deltaX, and
 * turns the part that falls inside a ViewMap into device points for drawing. Callers append
 * samples with Add. TrimByNewStart drops samples from the front and moves startX forward.
 * GetPoints reads the trim count and the remembered befSecondPointStart so that thinned-out points
 * stay on the same index grid after a trim, and MeasureCompletion resets that count. GetPointsLogX
 * walks the samples the same way for a base-10 logarithmic X axis but does no grid thinning.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace ZalroRo.Common.Graph.Lib
{
	/// <summary>
	/// X方向に一定の間隔で連続して、縦線が表現されるデータクラス
	/// </summary>
	public class SingleIOData : IPolyLineData
	{
		/*--------------------------------------------*/
		/* メンバー変数									*/
		/*--------------------------------------------*/

		double startX;
		/// <summary>
		/// Spacing between neighbouring samples on the X axis; every conversion between X positions
		/// and indexes multiplies or divides by it.
		/// </summary>
		double deltaX;
		List<double> dataList;
		/// <summary>
		/// Shift added to each sample's X when it is converted to a device point; GetPoints first
		/// subtracts it from the view range so the range test uses unshifted sample X values.
		/// </summary>
		double offsetX;
		/// <summary>
		/// 削除したデータ数
		/// </summary>
		int trimDeleteCount;
		/// <summary>
		/// 折れ線を描画するために使用する最初の2点目のデータX座標を取得する
		/// </summary>
		int befSecondPointStart;

		/*--------------------------------------------*/
		/* コンストラクタ								*/
		/*--------------------------------------------*/

		public SingleIOData(double deltaX)
		{
			// This constructor leaves startX at 0, so set StartX afterwards to place the series.
			this.deltaX = deltaX;
			dataList = new List<double>();
		} //SingleIOData

		public SingleIOData(MultiIOData multiDeltaGraph, double startX)
		{
			StartX = startX;
			// The spacing is copied from the given MultiIOData once, at construction, as a plain
			// double value.
			deltaX = multiDeltaGraph.DeltaX;
			dataList = new List<double>();
		} // SingleIOData

		/*--------------------------------------------*/
		/* プロパティ									*/
		/*--------------------------------------------*/

		///<summary>デジタル信号1つのデータのX座標の始点</summary>
		public double StartX
		{
			get
			{
				return startX;
			} //get
			set
			{
				startX = value;
			} //set
		} //StartX
		///<summary>デジタル信号1つのデータのX座標の終点</summary>
		public double EndX
		{
			get
			{
				// Example: startX 10, five samples and deltaX 2 give 10 + 4 * 2 = 18. With no
				// samples the result is startX - deltaX, one step before the start.
				return (startX + (dataList.Count - 1) * deltaX);
			} //get
		} //EndX

		///<summary>デジタル信号1つのデータのデータ同士の間隔</summary>
		public double DeltaX
		{
			get
			{
				return deltaX;
			} //get
		} //DeltaX

		///<summary>オフセット値X</summary>
		public double OffsetX
		{
			get
			{
				return offsetX;
			} //get
			set
			{
				offsetX = value;
			} //set
		} //OffsetX

		/*--------------------------------------------*/
		/* メソッド										*/
		/*--------------------------------------------*/

		///<summary>データの追加</summary>
		public void Add(double data)
		{
			dataList.Add(data);
		} //Add

		///<summary>データの数を取得する</summary>
		public int Count
		{
			get
			{
				return dataList.Count;
			} //get
		} //Count

		///<summary>データの参照</summary>
		public Point this[int index]
		{
			get
			{
				// Out-of-range indexes are clamped to the first or last sample, so index -3
				// returns sample 0. On an empty list the index ends at -1 and the list access
				// throws.
				if (index < 0)
				{
					index = 0;
				}
				if (index >= dataList.Count)
				{
					index = dataList.Count -1;
				}
				return(new Point(startX + index * deltaX, dataList[index]));
			} //get
		} //this []

		///<summary>x座標からデータのindexを取得する</summary>
		public int GetIndexFromX(double x)
		{
			// X values outside the series snap to the end indexes; inside it, the nearest sample
			// is found by rounding. Example: startX 0, deltaX 0.5 and x 1.2 give 2.4, which rounds
			// to index 2. Math.Round rounds halves to even, so 2.5 also gives 2.
			if (x <= startX)
			{
				return 0;
			}
			if (x >= this.EndX)
			{
				return dataList.Count - 1;
			}
			else
			{
				return (int)System.Math.Round((x - startX) / deltaX);
			}
		} //GetIndexFromX

		/// <summary>
		/// 指定したViewに描画するデータリストを取得する。
		/// </summary>
		/// <param name="viewConverter">描画するView</param>
		/// <param name="thinOut">表示する点の間引にチェック</param>
		/// <param name="infanticide">点の間引ににチェック</param>
		/// <returns></returns>
		public List<Point> GetPoints(ViewMap viewConverter, bool thinOut, bool infanticide = false)
		{
			/*--------------------------------------------*/
			/* 変数初期化									*/
			/*--------------------------------------------*/
			// 描画するグラフの開始X座標を、オフセットを考慮して設定する
			double viewEndX = viewConverter.EndX - OffsetX;
			// Both view bounds are shifted back by OffsetX, so they can be compared with unshifted
			// sample X values.
			double viewStartX = viewConverter.StartX - OffsetX;
			// Only M11, M22, OffsetX and OffsetY of this graph-to-device matrix are used below,
			// which matches the axis-aligned matrix that ViewMap builds.
			Matrix viewDiviceToGraph = viewConverter.GraphToDiviceMatrix;

			// 描画キューを作成する
			List<Point> retConvertedList = new List<Point>();

			// 間引くためのデータ数を算出する
			int thinOutItv = 1;
			if (thinOut)
			{
				// The step aims at about one drawn sample per device dot. Example: DeltaDotX 5 and
				// deltaX 2 give ceil(2.5) = 3, so every third sample is drawn; a zoomed-in view,
				// where the ratio is below 1, keeps every sample.
				thinOutItv = (int)Math.Ceiling(viewConverter.DeltaDotX / deltaX);
				if (thinOutItv < 1)
				{
					thinOutItv = 1;
				}
			}

			// Work is done only when the view overlaps the series widened by one step on each
			// side; otherwise the returned list is empty.
			if (dataList.Count > 0 && viewEndX >= StartX - deltaX && viewStartX <= EndX + deltaX)
			{
				// These are the first and last sample indexes of the view, rounded outward.
				// Example: startX 0, deltaX 2 and a view from 3 to 9 give floor(1.5) = 1 and
				// ceil(4.5) = 5, which are then clamped to the list.
				int iViewSt = (int)Math.Floor((viewStartX - startX) / deltaX);
				if (iViewSt < 0)
				{
					iViewSt = 0;
				}
				int iViewEd = (int)Math.Ceiling((viewEndX - startX) / deltaX);
				if (iViewEd >= dataList.Count)
				{
					iViewEd = dataList.Count - 1;
				}
				// The first visible sample is always emitted, unthinned, so the line starts at the
				// view edge.
				retConvertedList.Add(new Point(viewDiviceToGraph.M11 * (startX + iViewSt * deltaX + OffsetX) + viewDiviceToGraph.OffsetX,
						    viewDiviceToGraph.M22 * dataList[iViewSt] + viewDiviceToGraph.OffsetY));

				// Without a trim, the second point is the next multiple of the step after iViewSt,
				// so thinned points stay on a fixed index grid and do not jitter while the view
				// scrolls. Example: iViewSt 7 and step 3 give (2 + 1) * 3 = 9.
				int befSecIndex = (iViewSt / thinOutItv + 1) * thinOutItv;
				// After a trim, every index has moved down by trimDeleteCount, so the grid is
				// taken from the previous second point minus that count. Example: previous second
				// point 9, 5 samples removed, step 3 and iViewSt 2 give (2 - 4) % 3 = -2 in C#, so
				// befSecIndex = 2 + 3 + 2 = 7, which stays on the old grid 4, 7, 10.
				if (trimDeleteCount > 0)
				{
					// 切り捨てを行った場合、2点目のデータは切り捨てたデータ数に依存する
					// 初期表示 (trimDeleteCount == 0) のときは以下の処理をしない
					// befSecondPointStart : 描画する最初の2点目が最後に描画していた何点目かを算出する
					// befSecIndex       : 現在の開始点番目から切り捨てたデータ数から間引く回数を算出して開始点の引くことで、何回前に描画していた何点目が開始か算出する
					// ? befSecIndex       : 描画する最初の2データ目の添字
					// : befSecondPointStart : 描画する最初の開始点の添字
					befSecIndex = iViewSt + (thinOutItv - ((iViewSt - (befSecondPointStart - trimDeleteCount)) % thinOutItv));
				}
				// The second point is remembered here so that the next call after a trim can
				// continue the same grid.
				befSecondPointStart = befSecIndex;
				// The loop stops before iViewEd because the last visible sample is appended
				// separately after it.
				for (int i = befSecIndex; i < iViewEd; i += thinOutItv)
				{
					Point tmppoint = new Point(viewDiviceToGraph.M11 * (startX + i * deltaX + OffsetX) + viewDiviceToGraph.OffsetX,
						    viewDiviceToGraph.M22 * dataList[i] + viewDiviceToGraph.OffsetY);
					// When infanticide is set, a point closer than 2 device pixels to the last
					// kept point is dropped, so points that would overlap on screen are not kept.
					if (infanticide && retConvertedList.Count != 0)
					{
						if (Math.Abs(Math.Sqrt((retConvertedList[retConvertedList.Count - 1].X - tmppoint.X) * (retConvertedList[retConvertedList.Count - 1].X - tmppoint.X) + (retConvertedList[retConvertedList.Count - 1].Y - tmppoint.Y) * (retConvertedList[retConvertedList.Count - 1].Y - tmppoint.Y))) < 2.0)
						{
						}
						else
						{
							retConvertedList.Add(tmppoint);
						}
					}
					else
					{
						retConvertedList.Add(tmppoint);
					}
				}
				// The last visible sample is always appended, even when it is close to the
				// previous point. When iViewSt equals iViewEd, the same point is added twice.
				retConvertedList.Add(new Point(viewDiviceToGraph.M11 * (startX + iViewEd * deltaX + OffsetX) + viewDiviceToGraph.OffsetX,
						    viewDiviceToGraph.M22 * dataList[iViewEd] + viewDiviceToGraph.OffsetY));
			}
			return retConvertedList;
		} //GetPoints

		/// <summary>
		/// 指定したViewに描画するデータリストを取得する。横軸のみ対数表示
		/// </summary>
		/// <param name="viewConverter">描画するView</param>
		/// <param name="infanticide">点の間引ににチェック</param>
		/// <returns></returns>
		public List<Point> GetPointsLogX(ViewMap viewConverter, bool infanticide = false)
		{
			double tmpLogValue;
			int iViewSt;
			int iViewEd;


			/*--------------------------------------------*/
			/* 変数初期化									*/
			/*--------------------------------------------*/
			// 描画するグラフの開始X座標を、オフセットを考慮して設定する
			double viewEndX = Math.Pow(10.0, viewConverter.EndX) - OffsetX;
			// The view's X bounds are base-10 exponents, so they are turned into linear X values
			// before the range test. Example: a view from 1 to 3 covers X values 10 to 1000.
			double viewStartX = Math.Pow(10.0, viewConverter.StartX) - OffsetX;
			Matrix viewDiviceToGraph = viewConverter.GraphToDiviceMatrix;

			// 描画キューを作成する
			List<Point> retConvertedList = new List<Point>();

			// 間引くためのデータ数を算出する
			int thinOutItv = 1;

			if (dataList.Count > 0 && viewEndX >= StartX - deltaX && viewStartX <= EndX + deltaX)
			{
				iViewSt = (int)Math.Floor((viewStartX - startX) / deltaX);
				if (iViewSt < 0)
				{
					iViewSt = 0;
				}
				iViewEd = (int)Math.Ceiling((viewEndX - startX) / deltaX);
				if (iViewEd >= dataList.Count)
				{
					iViewEd = dataList.Count - 1;
				}

				// The step stays 1 here, so every sample in range is considered; points are
				// thinned only by the infanticide distance test.
				for (int i = iViewSt; i < iViewEd; i += thinOutItv)
				{
					tmpLogValue = startX + i * deltaX + OffsetX;
					// A sample at X zero or below has no logarithm and is skipped, so a series
					// that starts at 0 loses its first point on this axis.
					if (tmpLogValue > 0)
					{
						tmpLogValue = Math.Log10(tmpLogValue);
						Point tmppoint = new Point(viewDiviceToGraph.M11 * tmpLogValue + viewDiviceToGraph.OffsetX,
								    viewDiviceToGraph.M22 * dataList[i] + viewDiviceToGraph.OffsetY);
						if (infanticide && retConvertedList.Count != 0)
						{
							// On this axis the distance limit is 1 device pixel rather than 2.
							if (Math.Abs(Math.Sqrt((retConvertedList[retConvertedList.Count - 1].X - tmppoint.X) * (retConvertedList[retConvertedList.Count - 1].X - tmppoint.X) + (retConvertedList[retConvertedList.Count - 1].Y - tmppoint.Y) * (retConvertedList[retConvertedList.Count - 1].Y - tmppoint.Y))) < 1.0)
							{
							}
							else
							{
								retConvertedList.Add(tmppoint);
							}
						}
						else
						{
							retConvertedList.Add(tmppoint);
						}
					}
				}
				// The last visible sample is appended after the loop, under the same positive-X
				// rule.
				tmpLogValue = startX + iViewEd * deltaX + OffsetX;
				if (tmpLogValue > 0)
				{
					tmpLogValue = Math.Log10(tmpLogValue);
					retConvertedList.Add(new Point(viewDiviceToGraph.M11 * tmpLogValue + viewDiviceToGraph.OffsetX,
							    viewDiviceToGraph.M22 * dataList[iViewEd] + viewDiviceToGraph.OffsetY));
				}
			}
			return retConvertedList;
		} //GetPointsLogX

		/// <summary>
		/// 最新測定開始位置までのデータを削除する
		/// </summary>
		/// <param name="newStart"></param>
		public void TrimByNewStart(double newStart)
		{
			// 切り捨てるデータの数を算出する
			int trimCount = (int)System.Math.Round((newStart - startX) / deltaX);
			// 1データ以上ある場合は切り捨てを行う。
			if (trimCount > 0)
			{
				// データを削除する
				dataList.RemoveRange(0, trimCount);
				// 削除された先頭のデータを取得する
				startX += trimCount * deltaX;
				// 削除したデータ数の算出
				trimDeleteCount = trimCount;
			}
			else
			{
				// This branch runs when the rounded count is zero or negative, for example when
				// newStart is at or before startX. Nothing is removed and the trim count is
				// cleared, so GetPoints falls back to the plain grid. In the other branch, startX
				// 4, deltaX 2 and newStart 10 drop three samples and set startX to 10. That count
				// must not exceed Count, or RemoveRange throws.
				trimDeleteCount = 0;
			}
		} // TrimByNewStart

		/// <summary>
		/// Dataのリストを得る
		/// </summary>
		/// <returns></returns>
		public List<double> GetDataList()
		{
			// This returns the internal list itself, so changes the caller makes alter this
			// series, and later Add or trim calls show up in the caller's list.
			return dataList;
		} // GetDataList

		/// <summary>
		/// 1測定が完了した
		/// 切り捨てたデータのカウントを0にリセットする
		/// </summary>
		public void  MeasureCompletion()
		{
			// With the count cleared, the next GetPoints uses the plain step grid instead of
			// shifting the grid by the last trim.
			trimDeleteCount = 0;
		} // MeasureCompletion

	} // class SingleIOData;
} // namespace
