/*
 * Places a Symbol at a graph-coordinate location and draws it through a GraphPainter built on the
 * current ScrollGroup's ViewMap. Swapping ScrollGroup therefore changes both where the cursor
 * draws and how GraphPoint and DevicePoint convert.
 */
using System.Windows;

namespace ZalroRo.Common.Graph.Lib
{
	/// <summary>
	/// スクロールグループの座標系に置くシンボルのカーソル
	/// </summary>
	public class GraphCursor
	{
		private Symbol symbol;
		private ScrollGroup scrollGroup;
		private bool visible;

		///<summary>コンストラクター、シンボルは複製して持つ</summary>
		public GraphCursor(Symbol symbol, ScrollGroup scrollGroup)
		{
			// The cursor keeps a Symbol made by the copy constructor rather than the caller's
			// instance; Symbol and Location work on this copy.
			this.symbol = new Symbol(symbol);
			this.scrollGroup = scrollGroup;
			visible = true;
		}

		///<summary>シンボル</summary>
		public Symbol Symbol
		{
			get { return symbol; }
		}

		///<summary>座標系とするスクロールグループ</summary>
		public ScrollGroup ScrollGroup
		{
			get { return scrollGroup; }
			set { scrollGroup = value; }
		}

		///<summary>表示するか</summary>
		public bool Visible
		{
			get { return visible; }
			set { visible = value; }
		}

		///<summary>位置(グラフ座標)</summary>
		public Point Location
		{
			get { return symbol.Location; }
			set { symbol.Location = value; }
		}

		///<summary>デバイス座標からグラフ座標への変換</summary>
		public Point GraphPoint(Point devicePoint)
		{
			return scrollGroup.MyViewMap.GraphPoint(devicePoint);
		}

		///<summary>グラフ座標からデバイス座標への変換</summary>
		public Point DevicePoint(Point graphPoint)
		{
			return scrollGroup.MyViewMap.DivicePoint(graphPoint);
		}

		///<summary>描画</summary>
		///<param name="drawCondition">描画条件</param>
		///<param name="forceDraw">true:非表示でも描画する</param>
		public void Draw(DrawCondition drawCondition, bool forceDraw)
		{
			if (!visible && !forceDraw)
			{
				return;
			}
			// A new painter is made on each call from the canvas and target type in drawCondition;
			// the hidden check above is skipped when forceDraw is true.
			GraphPainter graphPainter = new GraphPainter(drawCondition.Canvas, scrollGroup.MyViewMap);
			graphPainter.TargetType = drawCondition.TargetType;
			symbol.Draw(graphPainter);
		}
	}
}
