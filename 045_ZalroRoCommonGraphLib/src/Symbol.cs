/*
 * Draws one marker at a graph-coordinate location through a GraphPainter. The location is mapped
 * to device pixels by the painter's ViewMap, and then a set of strokes, a closed outline or a
 * circle of the chosen kind is built around it. The crosshair and the horizontal and vertical
 * lines span the view's width or height instead of using the radius. The overload that takes a
 * previous location skips drawing when the two markers would lie within one radius of each other
 * on screen, which lets callers thin out dense markers.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Collections.Generic;

namespace ZalroRo.Common.Graph.Lib
{
	// シンボル描画クラス
	public class Symbol : IGraphSource
	{
		//==========
		// 定数

		///<summary>シンボルの種類</summary>
		public enum SymbolTypes
		{
			///<summary>+と-</summary>
			SymbolCross,
			///<summary>横線</summary>
			SymbolHLine,
			///<summary>縦線</summary>
			SymbolVLine,
			///<summary>+</summary>
			SymbolPlus,
			///<summary>X</summary>
			SymbolX,
			///<summary>丸</summary>
			SymbolCircle,
			///<summary>四角</summary>
			SymbolSquare,
			///<summary>菱形</summary>
			SymbolDiamond
			// Time cursors are vertical lines (BarX in the analog panel, BarY in the IO panel); trigger marks are circles.
			, Circle = SymbolCircle, BarX = SymbolVLine, BarY = SymbolVLine, Cursor = SymbolVLine, TriggerCursor = SymbolCircle
		} // SymbolTypes;

		//==========
		// メンバー変数

		///<summary>属性</summary>
		private GraphAttribute attribute;

		///<summary>シンボルの種類、初期値SymbolPlus</summary>
		private SymbolTypes symbolType;

		///<summary>シンボルの半径、初期値8</summary>
		private double radius;

		///<summary>位置、初期値(0, 0)</summary>
		private Point location;

		//==========
		// コンストラクター

		///<summary>コンストラクター</summary>
		public Symbol()
		{
			// The default marker is a plus with a radius of 8 device pixels at the graph origin.
			attribute = new GraphAttribute();
			symbolType = SymbolTypes.SymbolPlus;
			radius = 8.0;
			location = new Point(0.0, 0.0);
		} // Symbol()

		///<summary>コピーコンストラクター</summary>
		public Symbol(Symbol symbol)
		{
			// The copy gets its own GraphAttribute object built from the source's attribute rather
			// than a shared reference; Point is a struct, so the location is copied by value.
			attribute = new GraphAttribute(symbol.attribute);
			symbolType = symbol.symbolType;
			radius = symbol.radius;
			location = symbol.location;
		} // Symbol(symbol)

		///<summary>コンストラクター</summary>
		public Symbol(SymbolTypes symbolType)
		{
			attribute = new GraphAttribute();
			this.symbolType = symbolType;
			radius = 8.0;
			location = new Point(0.0, 0.0);
		} // Symbol(symbolType)

		///<summary>コンストラクター</summary>
		public Symbol(SymbolTypes symbolType, Point location)
		{
			attribute = new GraphAttribute();
			this.symbolType = symbolType;
			radius = 8.0;
			this.location = location;
		} //Symbol(symbolType, location)

		//==========
		// プロパティ

		///<summary>属性</summary>
		public GraphAttribute Attribute
		{
			get { return attribute; }
		} //Attribute

		///<summary>シンボルの種類</summary>
		public SymbolTypes SymbolType
		{
			get { return symbolType; }
			set { symbolType = value; }
		} // SymbolType

		///<summary>シンボルの半径</summary>
		public double Radius
		{
			get { return radius; }
			set { radius = value; }
		} // Radius

		///<summary>位置</summary>
		public Point Location
		{
			get { return location; }
			set { location = value; }
		} // Location

		//==========
		// public関数

		///<summary>Drawのキャンセル判定付き描画</summary>
		///<returns>true:描画した</returns>
		public bool Draw(GraphPainter graphPainter, Point beforeLocation)
		{
			Point pointBmp;
			Point pointBeforeBmp;

			pointBmp = graphPainter.ViewMap.DivicePoint(location);
			pointBeforeBmp = graphPainter.ViewMap.DivicePoint(beforeLocation);
			// Both positions are compared in device pixels, so the result depends on the zoom.
			// Example: with radius 8, markers 5 pixels apart return false without drawing, while
			// markers 10 pixels apart are drawn.
			if (Math.Abs(Math.Sqrt((pointBmp.X-pointBeforeBmp.X)*(pointBmp.X-pointBeforeBmp.X)+(pointBmp.Y-pointBeforeBmp.Y)*(pointBmp.Y-pointBeforeBmp.Y))) < radius)
			{
				return(false);
			}
			Draw(graphPainter);
			return (true);
		}// Draw

		///<summary>描画</summary>
		public void Draw(GraphPainter graphPainter)
		{
			double divWidth;
			double divHeight;
			Point pointBmp;
			Color a_color;
			List<Point> polyLine;

			// A hidden symbol returns before any painter state is changed.
			if (!attribute.Visible)
			{
				return;
			}

			pointBmp = graphPainter.ViewMap.DivicePoint(location);

			divWidth = graphPainter.ViewMap.Width;
			divHeight = graphPainter.ViewMap.Height;
			double r = radius;

			// A marker more than one radius outside the view horizontally is skipped. The
			// crosshair and the horizontal line are exempt because their horizontal stroke spans
			// the full width. There is no vertical culling.
			if (symbolType != SymbolTypes.SymbolCross && symbolType != SymbolTypes.SymbolHLine)
			{
				if (pointBmp.X < -r || pointBmp.X > graphPainter.ViewMap.Width + r)
				{
					return;
				}
			}

			// 属性を描画クラスにセットする
			graphPainter.GraphAttribute = attribute;
			// The symbol's attribute is handed to the painter, and its colour's alpha is then set
			// to 175 of 255, so markers are drawn partly transparent.
			a_color = graphPainter.GraphAttribute.Color;
			a_color.A = 175;
			graphPainter.GraphAttribute.Color = a_color;

			// ポリラインの配列を設定する
			polyLine = new List<Point>();
			// Alias members such as BarX or TriggerCursor share their values with the original
			// kinds, so they reach the matching case here; a value outside the enum draws nothing.
			switch (symbolType)
			{
			case SymbolTypes.SymbolCross: // +と-

					// The vertical stroke's X is capped at width - 1 so that a crosshair at or
					// past the right edge stays visible. The four points form two strokes,
					// vertical then horizontal.
					double xt = Math.Min(pointBmp.X,divWidth -1);
					polyLine.Add(new Point(xt,           divHeight));
					polyLine.Add(new Point(xt,           0));
					polyLine.Add(new Point(0,            pointBmp.Y));
					polyLine.Add(new Point(divWidth,     pointBmp.Y));
					graphPainter.Lines(polyLine);
					break;

			case SymbolTypes.SymbolHLine: // 横線
					polyLine.Add(new Point(0,            pointBmp.Y));
					polyLine.Add(new Point(divWidth,     pointBmp.Y));
					graphPainter.Lines(polyLine);
					break;

			case SymbolTypes.SymbolVLine: // 縦線
					polyLine.Add(new Point(pointBmp.X,       divHeight));
					polyLine.Add(new Point(pointBmp.X,       0));
					graphPainter.Lines(polyLine);
					break;

			// The plus, the X and the line kinds list their points as start and end pairs, one
			// pair per stroke, for Lines.
			case SymbolTypes.SymbolPlus: // +
					polyLine.Add(new Point(pointBmp.X,       pointBmp.Y - r));
					polyLine.Add(new Point(pointBmp.X,       pointBmp.Y + r));
					polyLine.Add(new Point(pointBmp.X - r,   pointBmp.Y));
					polyLine.Add(new Point(pointBmp.X + r,   pointBmp.Y));
					graphPainter.Lines(polyLine);
					break;

			case SymbolTypes.SymbolX:
					polyLine.Add(new Point(pointBmp.X - r,   pointBmp.Y - r));
					polyLine.Add(new Point(pointBmp.X + r,   pointBmp.Y + r));
					polyLine.Add(new Point(pointBmp.X - r,   pointBmp.Y + r));
					polyLine.Add(new Point(pointBmp.X + r,   pointBmp.Y - r));
					graphPainter.Lines(polyLine);
					break;

			case SymbolTypes.SymbolCircle:
					graphPainter.Circle(pointBmp, r);
					break;

			// The square and the diamond repeat their first corner at the end so that PolyLine
			// closes the outline.
			case SymbolTypes.SymbolSquare:
					polyLine.Add(new Point(pointBmp.X - r,   pointBmp.Y - r));
					polyLine.Add(new Point(pointBmp.X + r,   pointBmp.Y - r));
					polyLine.Add(new Point(pointBmp.X + r,   pointBmp.Y + r));
					polyLine.Add(new Point(pointBmp.X - r,   pointBmp.Y + r));
					polyLine.Add(new Point(pointBmp.X - r,   pointBmp.Y - r));
					graphPainter.PolyLine(polyLine);
					break;

			case SymbolTypes.SymbolDiamond:
					polyLine.Add(new Point(pointBmp.X,       pointBmp.Y - r));
					polyLine.Add(new Point(pointBmp.X + r,   pointBmp.Y));
					polyLine.Add(new Point(pointBmp.X,       pointBmp.Y + r));
					polyLine.Add(new Point(pointBmp.X - r,   pointBmp.Y));
					polyLine.Add(new Point(pointBmp.X,       pointBmp.Y - r));
					graphPainter.PolyLine(polyLine);
					break;
			}
		} // Draw

	} // class Symbol
} // namespace ZalroRo.Common.Graph.Lib
