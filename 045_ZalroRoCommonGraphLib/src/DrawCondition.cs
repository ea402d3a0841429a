using System.Windows.Controls;

namespace ZalroRo.Common.Graph.Lib
{
	/// <summary>
	/// 描画条件(描画先と描画領域の大きさ)
	/// </summary>
	public class DrawCondition
	{
		///<summary>WPF描画先キャンバス</summary>
		public Canvas Canvas { get; set; }

		///<summary>描画対象(WPF/OpenGL)</summary>
		public GraphPainter.TargetTypes TargetType { get; set; }

		///<summary>描画領域の幅[pixel]</summary>
		public double Width { get; set; }

		///<summary>描画領域の高さ[pixel]</summary>
		public double Height { get; set; }
	}
}
