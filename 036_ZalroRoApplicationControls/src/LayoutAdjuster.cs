/*
 * Sizes a host UserControl to a given area, forces a layout pass and reads the DataGrid's inner
 * ScrollViewer to learn how many rows fit; Adjust then removes trailing rows beyond that count.
 * The ScrollViewer is found by position in the grid's visual tree, so the template must already be
 * applied.
 */
using System.Windows.Controls;
using System.Windows;
using System.Windows.Media;

namespace ZalroRo.Application.Controls
{
	/// <summary>
	/// レイアウト調整クラス
	/// くれぐれもMainWindowのLayout更新後に使わぬよう
	/// </summary>
	public class LayoutAdjuster
	{
		/// <summary>
		/// DataGridコントロール内のレイアウトで表示できる行数を計算する
		/// </summary>
		/// <param name="size">制限領域の大きさ</param>
		/// <param name="layout">配置先のレイアウト</param>
		/// <param name="dataGrid">検証元のDataGridインスタンス</param>
		/// <returns>表示可能行数</returns>
		public static int CalcVisibleDataGridRowCount(Size size, UserControl layout, DataGrid dataGrid)
		{
			int visibleItemCount = 0;
			layout.Height = size.Height;
			layout.Width = size.Width;
			// Layout runs now rather than on the dispatcher, so ViewportHeight below reflects the
			// new size.
			layout.Measure(size);
			layout.Arrange(new Rect(new Point(0, 0), size));
			layout.UpdateLayout();

			ScrollViewer scrollViewer = FindScrollViewerFromDataGrid(dataGrid);
			if (scrollViewer == null)
			{
				// Zero here makes Adjust remove every row.
				return visibleItemCount;
			}

			// 表示可能高さで割り切る
			visibleItemCount = (int)scrollViewer.ViewportHeight;
			// With item-based scrolling the viewport counts rows, and the cast drops a partial
			// one: 7.6 becomes 7.
			return visibleItemCount;
		}

		/// <summary>
		/// DataGridのスクロールバーにより表示できない行を削除する
		/// 削除するDataGridはItemsSourceには対応していない
		/// 直接Items属性にアクセスしているObservableCollection<T>ならOK
		/// </summary>
		/// <param name="size">制限領域の大きさ</param>
		/// <param name="layout">配置先のレイアウト</param>
		/// <param name="dataGrid">調整元のDataGridインスタンス</param>
		public static void Adjust(Size size, UserControl layout, ref DataGrid dataGrid)
		{
			// 削除する行カウント選定
			int maxItemCount = CalcVisibleDataGridRowCount(size, layout, dataGrid);

			// 選定された表示可能行数に応じて、行を削除する
			for (int i = dataGrid.Items.Count - 1; maxItemCount <= i; i--)
			{
				// For 10 items and maxItemCount 7, indexes 9, 8 and 7 go and 7 rows remain; with 7
				// or fewer items nothing is removed.
				dataGrid.Items.RemoveAt(i);
			}
		}

		/// <summary>
		/// DataGridの子要素のBorderの中にあるScrollViewerのインスタンスを取得する
		/// </summary>
		/// <param name="dataGrid">DataGridインスタンス</param>
		/// <returns>要素</returns>
		private static ScrollViewer FindScrollViewerFromDataGrid(DataGrid dataGrid)
		{
			// gridはdataGridの下にあるborder（BaseControlのやつ）のなか
			Border border = VisualTreeHelper.GetChild(dataGrid, 0) as Border;
			if (border == null)
			{
				return null;
			}

			// あとScrollViewerとってきて完了
			return VisualTreeHelper.GetChild(border, 0) as ScrollViewer;
		}
	}
}
