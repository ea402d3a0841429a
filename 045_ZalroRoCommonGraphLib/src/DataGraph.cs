/*
 * Draws one IPolyLineData as a polyline through a GraphPainter, using this graph's own
 * GraphAttribute. When the data is a MultiDeltaData, its IsPointInfancide flag is passed on as
 * infanticide, and with IsLogX its points are taken in log X coordinates.
 */
namespace ZalroRo.Common.Graph.Lib
{
	/// <summary>
	/// IPolyLineData を折れ線で描くグラフ
	/// </summary>
	public class DataGraph : IGraphSource
	{
		private IPolyLineData data;
		private GraphAttribute attribute;

		///<summary>コンストラクター</summary>
		public DataGraph(IPolyLineData data)
		{
			this.data = data;
			attribute = new GraphAttribute();
		}

		///<summary>属性</summary>
		public GraphAttribute Attribute
		{
			get { return attribute; }
		}

		///<summary>描画、対数X軸のデータは対数座標で点を取る</summary>
		public void Draw(GraphPainter graphPainter)
		{
			if (!attribute.Visible)
			{
				return;
			}
			graphPainter.GraphAttribute = attribute;
			MultiDeltaData multiData = data as MultiDeltaData;
			bool infanticide = (multiData != null) && multiData.IsPointInfancide;
			if (multiData != null && multiData.IsLogX)
			{
				graphPainter.PolyLine(multiData.GetPointsLogX(graphPainter.ViewMap, infanticide));
			}
			else
			{
				// Sources that are not a MultiDeltaData always get thinOut true and infanticide
				// false here.
				graphPainter.PolyLine(data.GetPoints(graphPainter.ViewMap, true, infanticide));
			}
		}
	}
}
