/*
 * Scrolls a DataGrid to an item named by a ScrollDataGridNotification and makes a cell in that row
 * current. The grid and optional column come from dependency properties. Any other notification
 * type, or a missing grid or item, leaves everything unchanged.
 */
using System.Windows;
using System.Windows.Controls;
using System;
using ZalroRo.Common.Mvvm.Interactivity.InteractionRequest;
using ZalroRo.Common.Utility;

namespace ZalroRo.Common.Mvvm.View.Actions
{
    /// <summary>
    /// DataGridのスクロールを制御
    /// </summary>
    public class ScrollDataGridAction : DispatcherTriggerAction
    {
        /// <summary>
        /// The event id passed to the logger with the exception caught below.
        /// </summary>
        private const int LOG_EVENT_ID = 373123;

        private static readonly DependencyProperty TargetDataGridProperty =
            DependencyProperty.Register(nameof(TargetDataGrid), typeof(DataGrid), typeof(ScrollDataGridAction),
                new PropertyMetadata(null));
        private static readonly DependencyProperty TargetColumnProperty =
            DependencyProperty.Register(nameof(TargetColumn), typeof(DataGridColumn), typeof(ScrollDataGridAction),
                new PropertyMetadata(null));

        /// <summary>
        /// 表示対象のデータグリッド
        /// </summary>
        public DataGrid TargetDataGrid
        {
            get => (DataGrid)GetValue(TargetDataGridProperty);
            set => SetValue(TargetDataGridProperty, value);
        }

        /// <summary>
        /// 表示対象の列
        /// </summary>
        public DataGridColumn TargetColumn
        {
            get => (DataGridColumn)GetValue(TargetColumnProperty);
            set => SetValue(TargetColumnProperty, value);
        }

        protected override void OnInvoked(InteractionRequestNotification n)
        {
            if (TargetDataGrid == null) return;
            // Only ScrollDataGridNotification carries ToItem, so other notification types are
            // ignored.
            if (!(n is ScrollDataGridNotification notification)) return;
            if (notification.ToItem == null) return;

            var targetItem = notification.ToItem;
            // The grid is focused before it scrolls, so the current cell set below belongs to the
            // focused grid.
            TargetDataGrid.Focus();
            // スクロール
            TargetDataGrid.ScrollIntoView(targetItem);
            // TargetColumn wins. Otherwise the grid's current column is reused, and with neither
            // of them the action stops after scrolling, without moving the current cell.
            var column = TargetColumn ?? TargetDataGrid.CurrentColumn;
            if (column == null) return;
            try
            {
                // カレント位置変更（同じグリッドのみ）
                TargetDataGrid.CurrentCell = new DataGridCellInfo(targetItem, column);
            }
            catch (ArgumentOutOfRangeException e)
            {
                // An item or column that the grid rejects is logged and swallowed. The grid stays
                // scrolled, but its current cell is unchanged.
                Logger.ErrorException(LOG_EVENT_ID, e);
            }
        }
    }
}
