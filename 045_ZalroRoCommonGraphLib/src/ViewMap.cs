/*
 * Maps between graph coordinates and device pixels for a rectangular view. The view is stored as a
 * pixel width and height plus a start and a span on each axis. Each setter that changes one of
 * these values recomputes both affine matrices, which keeps the matrices in step with the fields.
 * DivicePoint and GraphPoint apply the matrices; graph Y increases upward while device Y increases
 * downward.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Collections.Generic;

namespace ZalroRo.Common.Graph.Lib
{
	/// <summary>
	/// ビューマップクラス
	/// </summary>
	public class ViewMap
	{
		//==========
		// メンバー変数

		private double width;		//デバイスビュー幅[pixel]
		 				//座標0にwidthが割り振られている

		private double height;		//デバイスビュー高さ[pixel]
						//座標0にheightが割り振られている

		private double startX;		//ビューの開始X座標
		private double spanX;		//ビューのX方向の幅

		private double startY;		//ビューの開始Y座標
		private double spanY;		//ビューのY方向の幅

		/// <summary>
		/// calcMatrix keeps this matrix in sync and sets only its scale and translation terms,
		/// never rotation or shear.
		/// </summary>
		private System.Windows.Media.Matrix graphToDiviceMatrix;	
						//グラフ座標からデバイス座標に変換するための行列

		private System.Windows.Media.Matrix diviceToGraphMatrix;
						//デバイス座標からグラフ座標に変換するための行列
						//graphToDiviceMatrixの逆行列

		//==========
		// コンストラクター

		///<summary>コンストラクター、ストラクチャーで指定された範囲をViewにする</summary>
		public ViewMap(double width, double height, double startX, double spanX, double startY, double spanY)
		{
			this.width = width;
			this.height = height;

			this.startX = startX;
			this.spanX = spanX;

			this.startY = startY;
			this.spanY = spanY;

			this.calcMatrix();
		} //ViewMap(width, height, startX, spanX, startY, spanY)

		///<summary>コンストラクター、ストラクチャーで指定された範囲をViewにする</summary>
		public ViewMap(Scale scaleX, Scale scaleY)
		{
			width = scaleX.Width;
			// The Y scale's Width is used as the view's pixel height.
			this.height = scaleY.Width;

			this.startX = scaleX.Start;
			this.spanX = scaleX.Span;

			this.startY = scaleY.Start;
			this.spanY = scaleY.Span;

			this.calcMatrix();
		} //ViewMap(scaleX, scaleY)

		///<summary>コンストラクター</summary>
		public ViewMap()
		{
			// The default view is 400 by 300 pixels and shows -1 to 1 on both axes.
			width = 400;
			height = 300;
			startX = -1;
			spanX = 2;
			startY = -1;
			spanY = 2;

			this.calcMatrix();
		} //ViewMap()

		//==========
		// プロパティ

		///<summary>横軸の1デバイスドットあたりのX方向の値</summary>
		public double DeltaDotX // : readonly double
		{
			get
			{
				// With a width of zero this falls back to spanX. Otherwise the absolute value
				// keeps the result positive even for a negative span. Example: spanX 2 over 400
				// pixels gives 0.005 per dot.
				if (Width == 0)
				{
					return spanX;
				}
				return Math.Abs(spanX / width);
			} //get
		} //DeltaDotX

		///<summary>デバイスビュー幅[pixel]</summary>
		public double Width // : double
		{
			get
			{
				return width;
			} //get
			set
			{
				// The matrices are rebuilt only when the value actually changes.
				if (width != value)
				{
					width = value;
					this.calcMatrix();
				}
			} //set
		} //Width

		///<summary>デバイスビュー高さ[pixel]</summary>
		public double Height // : double
		{
			get
			{
				return height;
			} //get
			set
			{
				if (height != value)
				{
					height = value;
					this.calcMatrix();
				}
			} //set
		} //Height

		///<summary>ビューの開始X座標</summary>
		public double StartX // : double
		{
			get
			{
				return startX;
			} //get
			set
			{
				if (startX != value)
				{
					startX = value;
					this.calcMatrix();
				}
			} //set
		} //StartX

		///<summary>ビューのX方向の幅</summary>
		public double SpanX // : double
		{
			get
			{
				return spanX;
			} //get
			set
			{
				if (spanX != value)
				{
					spanX = value;
					this.calcMatrix();
				}
			} //set
		} //SpanX

		///<summary>ビューのX方向の終端</summary>
		public double EndX // : readonly double
		{
			get
			{
				return startX + spanX;
			} //get
		} //EndX

		///<summary>ビューの開始Y座標</summary>
		public double StartY // : double
		{
			get
			{
				return startY;
			} //get
			set
			{
				if (startY != value)
				{
					startY = value;
					this.calcMatrix();
				}
			} //set
		} //StartY

		///<summary>ビューのY方向の幅</summary>
		public double SpanY // : double
		{
			get
			{
				return spanY;
			} //get
			set
			{
				if (spanY != value)
				{
					spanY = value;
					this.calcMatrix();
				}
			} //set
		} //SpanY

		///<summary>ビューのY方向の終端</summary>
		public double EndY // : readonly double
		{
			get
			{
				return startY + spanY;
			} //get
		} //EndY

		///<summary>グラフ座標からデバイス座標への変換行列</summary>
		public Matrix GraphToDiviceMatrix // : Matrix
		{
			get
			{
				return graphToDiviceMatrix;
			} //get
		} //GraphToDiviceMatrix

		///<summary>デバイス座標からグラフ座標への変換行列</summary>
		public Matrix DiviceToGraphMatrix // : Matrix
		{
			get
			{
				return diviceToGraphMatrix;
			} //get
		} //DiviceToGraphMatrix

		//==========
		// メソッド

		///<summary>グラフ座標からデバイス座標(ビットマップイメージ)への変換</summary>
		public Point DivicePoint(Point graphPoint)
		{
			// Point.Multiply computes x * M11 + y * M21 + OffsetX and x * M12 + y * M22 + OffsetY;
			// with this class's matrices that reduces to one scale and one shift per axis.
			return(Point.Multiply(graphPoint, graphToDiviceMatrix));
		} //DivicePoint

		///<summary>グラフ座標からデバイス座標(ビットマップイメージ)への変換</summary>
		public List<Point> DivicePointList(List<Point> graphPointList)
		{
			// A new list is built, and the input list is left unchanged.
			List<Point> ret;
			ret = new List<Point>();
			foreach (Point graphPoint in graphPointList)
			{
				ret.Add(DivicePoint(graphPoint));
			}
			return ret;
		} //DivicePoint

		///<summary>デバイス座標からグラフ座標への変換</summary>
		public Point GraphPoint(Point divicePoint)
		{
			return(Point.Multiply(divicePoint, diviceToGraphMatrix));
		} //GraphPoint

		///<summary>2次元アフィン変換行列の計算</summary>
		private void calcMatrix()
		{
			double transFormWidth;		//アフィン変換に使うwidth
			double transFormHeight;		//アフィン変換に使うheight
			double transFormSpanX;
			double transFormSpanY;
			
			// A zero size or span is replaced by these defaults only for the matrix, which avoids
			// division by zero; the fields keep their zero values.
			transFormWidth = 400;
			transFormHeight = 300;
			transFormSpanX = 2; 
			transFormSpanY = 2;
 
			//widthが0のときアフィン変換に使うwidthは400にする
			if (width != 0)
			{
				transFormWidth = width;
			}

			//heightが0のときアフィン変換に使うheightは300にする
			if (height != 0)
			{
				transFormHeight = height;
			}
			if (spanX != 0)
			{
				transFormSpanX = spanX;
			}

			// In the matrices built below, the X scale is width / spanX and the X shift maps
			// startX to pixel 0. The Y scale is -height / spanY, which flips the axis so startY
			// maps to the bottom edge and startY + spanY maps to 0. Example with the defaults: M11
			// 200 and OffsetX 200 send x -1 to 0 and x 1 to 400; M22 -150 and OffsetY 150 send y
			// -1 to 300 and y 1 to 0. The inverse matrix maps device point (0, 0) back to (startX,
			// startY + spanY).
			if (spanY != 0)
			{
				transFormSpanY = spanY;
			}

			// グラフ座標からデバイス座標変換行列
			graphToDiviceMatrix = new Matrix(transFormWidth / transFormSpanX, 0, 0,
						-transFormHeight / transFormSpanY, 
						-transFormWidth * startX    / transFormSpanX, 
						 transFormHeight * (1 + startY   / transFormSpanY));

			// デバイス座標からグラフ座標変換行列
			diviceToGraphMatrix = new Matrix(transFormSpanX / transFormWidth , 0, 0,
						 -transFormSpanY / transFormHeight, 
						 startX, 
						 startY + transFormSpanY);
		} //calcMatrix
	} // class ViewMap;
} // namespacd
