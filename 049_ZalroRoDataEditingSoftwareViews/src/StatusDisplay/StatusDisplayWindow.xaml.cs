/*
 * Code-behind for a WPF status display window that keeps at most one alarm/warning list window in
 * alw_, creating it on demand and forgetting it when it closes. Both a right-click on a grid row
 * and a list button open that window, and a missing alarm file leads to an error message box. Tab
 * radio buttons and tab selection push the chosen group into the StatusDisplayViewModel, and a
 * user-custom grid mirrors its multi-selection into its view model's SelectedItemList.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ZalroRo.Application.Controls;
using ZalroRo.Application.Windows.View;
using ZalroRo.DataEditingSoftware.ViewModels.StatusDisplay;
using ZalroRo.Application.Xml;

namespace ZalroRo.DataEditingSoftware.Views.StatusDisplay
{
    /// <summary>
    /// StatusDisplayWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class StatusDisplayWindow : WindowBase, IStatusDisplayWindow
    {
        #region Fields
        /// <summary>
        /// Null means no list window is open; CloseAlarmWarningListWindow resets it to null, so the
        /// next request builds a fresh window.
        /// </summary>
        private AlarmWarningListWindow alw_ = null;
        #endregion

        #region Constructor
        public StatusDisplayWindow()
        {
            // These settings are applied before InitializeComponent, so they are already set when
            // the XAML content is loaded.
            this.cm_.SetFunction(ZalroRo.Application.Windows.ResourceUtility.Function.AutoFunction);
            this.cm_.SetFileTypeGUI(ZalroRo.Application.Windows.ResourceUtility.FileType.GUI_StateDisplay);
            this.cm_.SetFileTypeVIS(ZalroRo.Application.Windows.ResourceUtility.FileType.VIS_StateDisplay);

            InitializeComponent();
        }

        /// <summary>
        /// Windowがアクティブになったときの処理
        /// </summary>
        private void StatusWindow_Activated(object sender, System.EventArgs e)
        {
            // Activating a minimized window brings it back to normal size.
            if (this.WindowState == WindowState.Minimized)
            {
                this.WindowState = WindowState.Normal;
            }
        }
        #endregion

        #region Event Handler
        /// <summary>
        /// DataGridで右クリックされたときに、「Alarm Warning List」の表示を行う
        /// </summary>
        public void DataGrid_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            var dataGrid = sender as DataGrid;
            var statusViewModel = DataContext as StatusDisplayViewModel;
            // Nothing happens unless the sender is a DataGrid, the DataContext is a
            // StatusDisplayViewModel and the list button is visible, so a hidden or collapsed
            // button also disables the right-click path.
            if (dataGrid == null || statusViewModel == null || this.listViewButton.Visibility != Visibility.Visible)
            {
                return;
            }

            // IndexOf gives -1 when the grid has no current item; the range check below rejects
            // that.
            var currentItem = dataGrid.Items.IndexOf(dataGrid.CurrentItem);

            if (this.alw_ == null)
            {
                this.alw_ = new AlarmWarningListWindow();
                this.alw_.Closed += this.CloseAlarmWarningListWindow;
            }

            bool result = false;
            var infoList = statusViewModel.AlarmGroup.ItemList.ItemList;
            // The grid row index is used directly as an index into ItemList; for example, with 3
            // items, indexes 0 to 2 pass and 3 returns.
            if ((currentItem < 0) || (infoList.Count <= currentItem))
            {
                return;
            }

            var item = infoList[currentItem] as AlarmInfoViewItem;
            var alarmNoValue = item.AlarmNoValue;
            // A nonzero alarm number goes to ShowAlarm(alarmNoValue); zero uses the parameterless
            // overload.
            if (alarmNoValue != 0)
            {
                result = this.alw_.ShowAlarm(alarmNoValue);
            }
            else
            {
                result = this.alw_.ShowAlarm();
            }

            // アラーム情報ファイルの読み込めなかった場合はエラーメッセージを表示し、
            // Alarm Warning List を閉じる。
            if (result == false)
            {
                this.ShowAlarmFileNotFoundErrorMessage();
                // When the window raises Closed, the handler subscribed at creation clears alw_.
                this.alw_.Close();
            }
        }

        /// <summary>
        /// グループ切り替えのタブがチェックされた際の処理
        /// </summary>
        /// <param name="sender">イベント発生側</param>
        /// <param name="e">イベント引数</param>
        private void TabRadioButton_Checked(object sender, RoutedEventArgs e)
        {
            // The hard cast assumes the handler is only attached to RadioButtons; the button's
            // DataContext is the item selected in dynamicTab.
            var radioButton = (RadioButton)sender;
            this.dynamicTab.SelectedItem = radioButton.DataContext;
        }

        /// <summary>
        /// 上部タブの切替え時
        /// </summary>
        /// <param name="sender">呼出し元</param>
        /// <param name="e">イベント情報</param>
        private void SelectTab_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // 切替後（追加タブ）がない場合は何もしない。
            if (e.AddedItems.Count <= 0) return;

            // Only the first added item is considered, and it must be a TabItem container; other
            // item types are ignored.
            var item = e.AddedItems[0] as TabItem;
            if (item == null) return;

            // vm is only dereferenced when the tab's DataContext is a StatusGroupViewModel.
            var vm = this.DataContext as StatusDisplayViewModel;
            var statusGroup = item.DataContext as StatusGroupViewModel;
            if (statusGroup != null)
            {
                vm.SelectedGroup = statusGroup;
            }
        }

        /// <summary>
        /// UserCustomDataGridの選択項目が変更されたときの処理
        /// </summary>
        /// <param name="sender">呼出し元</param>
        /// <param name="e">イベント情報</param>
        private void UserCustomDataGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var dataGrid = sender as DataGrid;
            var userCustomViewModel = dataGrid.DataContext as StatusUserCustomViewModel;

            if (userCustomViewModel == null) return;

            // 選択項目の追加
            if (0 < e.AddedItems.Count)
            {
                // Added and removed rows are applied to SelectedItemList in that order. For
                // example, selecting rows A and B and then deselecting A leaves only B in the
                // list. Entries that are not StatusInfoViewItem are skipped.
                foreach (var item in e.AddedItems)
                {
                    var infoViewItem = item as StatusInfoViewItem;
                    if (infoViewItem != null)
                    {
                        userCustomViewModel.SelectedItemList.Add(infoViewItem);
                    }
                }
            }

            // 選択項目の削除
            if (0 < e.RemovedItems.Count)
            {
                foreach (var item in e.RemovedItems)
                {
                    var infoViewItem = item as StatusInfoViewItem;
                    if (infoViewItem != null)
                    {
                        userCustomViewModel.SelectedItemList.Remove(infoViewItem);
                    }
                }
            }
        }
        #endregion

        #region Event handler
        // Status Displayの終了
        protected override void OnClosed(System.EventArgs e)
        {
            // The static view model instance is cleared after the base close handling has run.
            base.OnClosed(e);

            // インスタンスを削除する
            StatusDisplayViewModel.ClearInstance();
        }

        /// <summary>
        /// Alarm Warning List Windowを表示する
        /// </summary>
        private void ShowAlarmWarningList(object sender, RoutedEventArgs e)
        {
            // The alarm file's existence is checked only when a new window must be created; an
            // existing window just gets ShowAlarm again, and its result is not checked here.
            if (this.alw_ == null)
            {
                // アラーム情報ファイルが存在しない場合はエラーメッセージを表示し、中止。
                if (System.IO.File.Exists(AlarmWarningListWindow.GetAlarmFilePath()) == false)
                {
                    this.ShowAlarmFileNotFoundErrorMessage();
                    return;
                }

                this.alw_ = new AlarmWarningListWindow();
                this.alw_.Closed += this.CloseAlarmWarningListWindow;
            }

            this.alw_.ShowAlarm();
        }

        // AlarmWarningListWindowの終了
        private void CloseAlarmWarningListWindow(object sender, System.EventArgs e)
        {
            // The handler is unsubscribed before the reference is dropped, so the closed window no
            // longer refers back to this one.
            this.alw_.Closed -= this.CloseAlarmWarningListWindow;
            this.alw_ = null;
        }
        #endregion

        #region Privite
        private void ShowAlarmFileNotFoundErrorMessage()
        {
            // Text and caption come from LanguageXmlSettings by key, and the box is owned by this
            // window.
            string message = LanguageXmlSettings.getValue("AlarmWarningNotExistsAlarmFile");
            string caption = LanguageXmlSettings.getValue("softwereName");

            MessageBox.Show(
                this,
                message,
                caption,
                MessageBoxButton.OK,
                MessageBoxImage.Error);
        }
        #endregion
    }
}
