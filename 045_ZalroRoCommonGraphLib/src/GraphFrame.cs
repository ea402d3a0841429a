/*
 * Draws the grid of a graph area from two Scale objects, either as WPF shapes on a Canvas or as
 * OpenGL lines. Each scale adds its own lines and takes the other scale's Width as the line
 * length, so the X scale draws vertical lines across the Y extent and the Y scale draws horizontal
 * lines across the X extent.
 */
using System.Windows.Controls;
using System.Windows.Media;

namespace ZalroRo.Common.Graph.Lib
{
	/// <summary>
	/// グラフ領域の枠と目盛線
	/// </summary>
	public class GraphFrame
	{
		///<summary>目盛線の線種</summary>
		public enum LineTypes
		{
			///<summary>実線</summary>
			Solid,
			///<summary>破線</summary>
			Segment
		}

		///<summary>破線のWPF/OpenGLパターン</summary>
		private const double WPF_DASH = 2;
		private const short GL_DASH = 0x3333;
		private const short GL_SOLID = -1;

		private Scale scaleX;
		private Scale scaleY;

		///<summary>コンストラクター</summary>
		public GraphFrame(Scale scaleX, Scale scaleY, Color lineColor, LineTypes lineType)
		{
			this.scaleX = scaleX;
			this.scaleY = scaleY;
			LineColor = lineColor;
			LineType = lineType;
		}

		///<summary>線の色</summary>
		public Color LineColor { get; set; }

		///<summary>目盛線の線種</summary>
		public LineTypes LineType { get; set; }

		///<summary>WPFで描画</summary>
		///<param name="canvas">描画先</param>
		///<param name="clear">true:前回の描画を消してから描く</param>
		public void Draw(Canvas canvas, bool clear)
		{
			if (clear)
			{
				// Clearing removes every child of the canvas, not only the earlier grid lines.
				canvas.Children.Clear();
			}
			Brush brush = new SolidColorBrush(LineColor);
			DoubleCollection dashArray = (LineType == LineTypes.Segment) ? new DoubleCollection { WPF_DASH } : null;
			scaleX.AddWpfVerticalLines(canvas, brush, scaleY.Width, dashArray);
			scaleY.AddWpfHorizontalLines(canvas, brush, scaleX.Width, dashArray);
		}

		///<summary>OpenGLで描画</summary>
		public void DrawGridGL()
		{
			// Only the Segment line type gets a dash pattern; Solid passes GL_SOLID, just as the
			// WPF path passes a null dash array.
			short dashPattern = (LineType == LineTypes.Segment) ? GL_DASH : GL_SOLID;
			scaleX.AddGlVerticalLines(LineColor, scaleY.Width, dashPattern);
			scaleY.AddGlHorizontalLines(LineColor, scaleX.Width, dashPattern);
		}
	}
}
