/*
 * Holds the line style a GraphPainter draws with: visibility, color, thickness in pixels and line
 * type. A new instance is a visible, 1-pixel, solid black line.
 */
using System.Windows.Media;

namespace ZalroRo.Common.Graph.Lib
{
	/// <summary>
	/// グラフ線の属性(表示、色、太さ、線種)
	/// </summary>
	public class GraphAttribute
	{
		///<summary>線種</summary>
		public enum LineTypes
		{
			///<summary>実線</summary>
			Solid
		}

		///<summary>コンストラクター</summary>
		public GraphAttribute()
		{
			Visible = true;
			Color = Colors.Black;
			Thickness = 1.0;
			LineType = LineTypes.Solid;
		}

		///<summary>コピーコンストラクター</summary>
		public GraphAttribute(GraphAttribute attribute)
		{
			// Copies all four properties; Color is a struct, so the copy's color can change
			// without touching the source.
			Visible = attribute.Visible;
			Color = attribute.Color;
			Thickness = attribute.Thickness;
			LineType = attribute.LineType;
		}

		///<summary>表示するか</summary>
		public bool Visible { get; set; }

		///<summary>線の色</summary>
		public Color Color { get; set; }

		///<summary>線の太さ[pixel]</summary>
		public double Thickness { get; set; }

		///<summary>線種</summary>
		public LineTypes LineType { get; set; }
	}
}
