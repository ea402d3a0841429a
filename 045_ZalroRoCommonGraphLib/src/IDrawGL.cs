using System;

namespace ZalroRo.Common.Graph.Lib
{
	/// <summary>
	/// OpenGL用のGraphSource
	/// </summary>
	public interface IDrawGL
	{
		// メソッド

		///<summary>描画処理</summary>
		void DrawGL();
	} // interface IDrawGL

	/// <summary>
	/// グラフ波形の中心線となるクラス
	/// </summary>
	public interface IGraphSource
	{
		// メソッド

		///<summary>描画する</summary>
		void Draw(GraphPainter graphPainter);

		// プロパティ

		///<summary>GraphAttribute</summary>
		GraphAttribute Attribute
		{
			get;
		} // Attribute

	} //interface IGraphSource

	/// <summary>
	/// ポリ線を保持するクラス
	/// </summary>
	public interface IPolyLineData
	{
		/// <summary>
		/// Viewに表示する点のリストを取得する
		/// </summary>
		/// <param name="viewMap">表示するView</param>
		/// <param name="thinOut">表示する点の間引にチェック</param>
		/// <returns></returns>
		System.Collections.Generic.List<System.Windows.Point> GetPoints(ViewMap viewMap, bool thinOut, bool infanticide = false);
		/// <summary>
		/// Returns the data point at an index.
		/// </summary>
		System.Windows.Point this[int index]
		{
			get;
		}
		/// <summary>
		/// 指定したx座標の最も近いindexを取得する
		/// </summary>
		/// <param name="x"></param>
		/// <returns></returns>
		int GetIndexFromX(double x);

	} // IPolyLineData
} // namespace ZalroRo.Common.Graph.Lib
