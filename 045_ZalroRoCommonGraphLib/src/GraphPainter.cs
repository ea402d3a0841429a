/*
 * Draws lines already in device coordinates, either as a WPF Path added to a Canvas or as
 * immediate-mode OpenGL lines, chosen by TargetType; the constructor sets TargetType to OpenGL.
 * PolyLine, Lines and Circle all build a point list and hand it to draw. Because draw reads color
 * and thickness from GraphAttribute, that property must be set before any of them is called.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using OpenGL;

namespace ZalroRo.Common.Graph.Lib
{
	/// <summary>
	/// デバイス座標の線をWPF(キャンバスにPath)またはOpenGLで描く
	/// </summary>
	public class GraphPainter
	{
		///<summary>描画対象</summary>
		public enum TargetTypes
		{
			///<summary>WPF(印刷用のコピーもこちら)</summary>
			TypeWpf,
			///<summary>OpenGL</summary>
			TypeOpenGL
		}

		///<summary>円を近似する折れ線の分割数</summary>
		private const int CIRCLE_DIV = 36;

		///<summary>コンストラクター</summary>
		public GraphPainter(Canvas canvas, ViewMap viewMap)
		{
			Canvas = canvas;
			ViewMap = viewMap;
			TargetType = TargetTypes.TypeOpenGL;
		}

		///<summary>描画対象</summary>
		public TargetTypes TargetType { get; set; }

		///<summary>WPF描画先キャンバス</summary>
		public Canvas Canvas { get; set; }

		///<summary>グラフ座標からデバイス座標への変換</summary>
		public ViewMap ViewMap { get; set; }

		///<summary>描画に使う属性</summary>
		public GraphAttribute GraphAttribute { get; set; }

		///<summary>折れ線を描く</summary>
		public void PolyLine(List<Point> points)
		{
			draw(points, false);
		}

		///<summary>2点ずつの線分を描く</summary>
		public void Lines(List<Point> points)
		{
			draw(points, true);
		}

		///<summary>円を描く</summary>
		public void Circle(Point center, double radius)
		{
			List<Point> points = new List<Point>();
			// The loop runs CIRCLE_DIV + 1 times, giving 37 points, so the last point at angle 2π
			// meets the first and closes the circle.
			for (int i = 0; i <= CIRCLE_DIV; i++)
			{
				double angle = 2 * Math.PI * i / CIRCLE_DIV;
				points.Add(new Point(center.X + radius * Math.Cos(angle), center.Y + radius * Math.Sin(angle)));
			}
			draw(points, false);
		}

		///<summary>OpenGLの背景色を塗る</summary>
		public static void ReflectBackColorGL(Color color)
		{
			GL.ClearColor(color.R / 255.0f, color.G / 255.0f, color.B / 255.0f, color.A / 255.0f);
			GL.Clear(GL.GL_COLOR_BUFFER_BIT);
		}

		private void draw(List<Point> points, bool isPairs)
		{
			// An empty list or a single point draws nothing.
			if (points.Count < 2)
			{
				return;
			}
			Color color = GraphAttribute.Color;
			if (TargetType == TargetTypes.TypeOpenGL)
			{
				// Only RGB is sent to OpenGL, so the color's alpha is not used on this path.
				GL.Color3f(color.R / 255.0f, color.G / 255.0f, color.B / 255.0f);
				GL.LineWidth((float)GraphAttribute.Thickness);
				GL.Disable(GL.LINE_STIPPLE);
				GL.Begin(GL.LINES);
				// Both modes emit GL.LINES. For a polyline the step is 1, so points 0-1, 1-2 and
				// 2-3 become separate segments and n points give n-1 segments. For pairs the step
				// is 2, and an odd last point is dropped.
				for (int i = 0; i + 1 < points.Count; i += isPairs ? 2 : 1)
				{
					GL.Vertex2f((float)points[i].X, (float)points[i].Y);
					GL.Vertex2f((float)points[i + 1].X, (float)points[i + 1].Y);
				}
				GL.End();
				return;
			}

			// GraphBase.ClearWpfDrawData clears each child's StreamGeometry, so only Paths with an
			// unfrozen StreamGeometry are added to the canvas.
			StreamGeometry geometry = new StreamGeometry();
			using (StreamGeometryContext context = geometry.Open())
			{
				if (isPairs)
				{
					for (int i = 0; i + 1 < points.Count; i += 2)
					{
						context.BeginFigure(points[i], false, false);
						context.LineTo(points[i + 1], true, false);
					}
				}
				else
				{
					context.BeginFigure(points[0], false, false);
					context.PolyLineTo(points.GetRange(1, points.Count - 1), true, false);
				}
			}
			Canvas.Children.Add(new Path
			{
				Data = geometry,
				Stroke = new SolidColorBrush(color),
				StrokeThickness = GraphAttribute.Thickness
			});
		}
	}
}
