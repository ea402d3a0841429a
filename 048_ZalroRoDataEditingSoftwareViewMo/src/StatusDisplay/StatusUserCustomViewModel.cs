/*
 * Lets the user shape a custom status-monitoring list by removing selected rows, moving a row up
 * or down, and returning to the starting order, while keeping the monitoring task and confirm
 * messages in step with the rows that remain. OnInitialize snapshots the list the base built into
 * initItemList_ before applying any saved order, so ToInitState and most change checks compare
 * against that snapshot. Rows hidden by support flags are parked in invisibleItemIndexDic_ with
 * their former position. AddVisibleItems puts them back when the list is rebuilt, or when
 * CreateRestoreInfo collects labels to save. The command objects are created lazily by their
 * property getters, and the CanExecute refreshes in this class use the fields directly, so those
 * getters must have been read first.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using ZalroRo.Common.Mvvm.Interactivity.InteractionRequest;
using ZalroRo.Common.Mvvm.ViewModel;
using ZalroRo.Common.Utility;
using ZalroRo.DataEditingSoftware.WindowSettings.StatusDisplay;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;

namespace ZalroRo.DataEditingSoftware.ViewModels.StatusDisplay
{
    /// <summary>
    /// ユーザーカスタム状態監視のViewModelクラス。
    /// </summary>
    public class StatusUserCustomViewModel : StatusGroupViewModel
    {
        #region DebugLogEventID
            /// <summary>
            /// Event ID passed with each Logger.Debug call in this class.
            /// </summary>
            private const int LOD_EVENT_ID = 11156;
        #endregion

        #region フィールド

        /// <summary>
        /// 状態監視対象項目リストの選択項目
        /// </summary>
        private ObservableCollection<StatusInfoViewItem> selectedItemList = new ObservableCollection<StatusInfoViewItem>();

        /// <summary>
        /// 選択項目
        /// </summary>
        private StatusInfoViewItem selectedItem_;

        /// <summary>
        /// 初期状態の状態監視対象項目のリスト
        /// </summary>
        private ObservableCollection<StatusInfoViewItem> initItemList_;

        /// <summary>
        /// 状態監視対象項目が変更済みかどうかのフラグ
        /// </summary>
        private bool isChanged_;

        /// <summary>
        /// スクロールを指示するInteractionRequest
        /// </summary>
        private InteractionRequest<ScrollDataGridNotification> scrollDataGridRequest_;

        /// <summary>
        /// 以下の機能にデリゲートする各処理
        /// </summary>
        private DelegateCommand removeMonitoringTargetCommand_;

        /// <summary>
        /// Like the other command fields, this stays null until its property getter first runs.
        /// </summary>
        private DelegateCommand toInitStateCommand_;

        /// <summary>
        /// Takes the selected row index; a null index disables the command through CanMoveUp.
        /// </summary>
        private DelegateCommand<int?> moveUpCommand_;

        private DelegateCommand<int?> moveDownCommand_;

        /// <summary>
        /// 非表示項目とそのインデックスのディクショナリ
        /// </summary>
        private Dictionary<StatusInfoViewItem, int> invisibleItemIndexDic_ = new Dictionary<StatusInfoViewItem, int>();

        #endregion

        #region プロパティ

        /// <summary>
        /// 状態監視対象項目リストの選択項目
        /// </summary>
        /// <value>
        /// 状態監視対象項目リストの選択項目
        /// </value>
        public ObservableCollection<StatusInfoViewItem> SelectedItemList
        {
            get
            {
                return selectedItemList;
            }
            set
            {
                selectedItemList = value;
                RaisePropertyChanged(() => SelectedItemList);
            }
        }

        /// <summary>
        /// 選択項目
        /// </summary>
        /// <value>
        /// 選択項目
        /// </value>
        public StatusInfoViewItem SelectedItem
        {
            get
            {
                return selectedItem_;
            }
            set
            {
                selectedItem_ = value;
                RaisePropertyChanged(() => SelectedItem);
            }
        }

        /// <summary>
        /// スクロールを指示するInteractionRequest
        /// </summary>
        /// <value>
        /// スクロールを指示するInteractionRequest
        /// </value>
        public IInteractionRequest ScrollDataGridRequest
        {
            get
            {
                if (scrollDataGridRequest_ == null)
                {
                    scrollDataGridRequest_ = new InteractionRequest<ScrollDataGridNotification>();
                }
                return scrollDataGridRequest_;
            }
        }

        /// <summary>
        /// 選択している状態監視対象項目をはずすコマンド
        /// </summary>
        /// <value>
        /// 選択している状態監視対象項目をはずすコマンド
        /// </value>
        public System.Windows.Input.ICommand RemoveMonitoringTargetCommand
        {
            get
            {
                if (removeMonitoringTargetCommand_ == null)
                {
                    removeMonitoringTargetCommand_ = new DelegateCommand(RemoveMonitoringTarget, CanRemoveMonitoringTarget);
                }
                return removeMonitoringTargetCommand_;
            }
        }

        /// <summary>
        /// 初期状態に戻すコマンド
        /// </summary>
        /// <value>
        /// 初期状態に戻すコマンド
        /// </value>
        public System.Windows.Input.ICommand ToInitStateCommand
        {
            get
            {
                if (toInitStateCommand_ == null)
                {
                    toInitStateCommand_ = new DelegateCommand(ToInitState, CanToInitState);
                }
                return toInitStateCommand_;
            }
        }

        /// <summary>
        /// Upのコマンド
        /// </summary>
        /// <value>
        /// Upのコマンド
        /// </value>
        public System.Windows.Input.ICommand MoveUpCommand
        {
            get
            {
                if (moveUpCommand_ == null)
                {
                    moveUpCommand_ = new DelegateCommand<int?>(MoveUp, CanMoveUp);
                }
                return moveUpCommand_;
            }
        }

        /// <summary>
        /// Downのコマンド
        /// </summary>
        /// <value>
        /// Downのコマンド
        /// </value>
        public System.Windows.Input.ICommand MoveDownCommand
        {
            get
            {
                if (moveDownCommand_ == null)
                {
                    moveDownCommand_ = new DelegateCommand<int?>(MoveDown, CanMoveDown);
                }
                return moveDownCommand_;
            }
        }

        #endregion

        #region メソッド

        /// <summary>
        /// 選択している状態監視対象項目をはずす
        /// </summary>
        private void RemoveMonitoringTarget()
        {
            // Copies the selection before any removal, so every Contains check below sees the
            // selection as it was when the command ran.
            var selectedItems = new List<StatusInfoViewItem>(SelectedItemList);

            // フォーカスを任せたい項目を決定する：
            //   選択していた項目の下に非選択項目があればその項目
            //   ない場合は、選択していた項目の上に非選択項目があればその項目
            ObservableCollection<StatusInfoViewItem> itemList = ItemList.ItemList;
            StatusInfoViewItem nextSelectItem = null;
            StatusInfoViewItem prevItem = null;
            bool removed = false;
            // Walks from the bottom so that removing row i does not shift rows still to be
            // visited. prevItem is the nearest unselected row below; at the lowest selected row it
            // becomes the next focus, and if there is none, the first unselected row found above
            // takes over. Example: with A,B,C,D and B selected, C is picked; with only D selected,
            // D finds no prevItem, so C is picked on the way up.
            for (int i = itemList.Count - 1; 0 <= i; i--)
            {
                StatusInfoViewItem item = itemList[i];
                if (!selectedItems.Contains(item))
                {
                    prevItem = item;
                    if (removed && nextSelectItem == null)
                    {
                        nextSelectItem = prevItem;
                    }
                }
                else
                {
                    itemList.Remove(item);
                    if (nextSelectItem == null)
                    {
                        nextSelectItem = prevItem;
                    }
                    removed = true;
                }
            }

            // clearConfirmMessageを反映
            List<Item> settingItemList = new List<Item>(setting_.ItemList);
            // Keeps only setting items whose label still appears in the list. IsRemoveTarget is
            // true when no row has the label, so emptying the list drops every setting item.
            settingItemList.RemoveAll((Item i) => { return IsRemoveTarget(itemList, i.Label); });
            ReflectClearConfirmMessage(settingItemList);

            // Monitoring is restarted unconditionally with the reduced settings, and the list is
            // marked changed without comparing it to the starting order.
            StopMonitoring();
            monitorStatus_ = CreateMonitorStatusTask(settingItemList);
            monitorStatus_.Start();
            ReflectOperationStaus(true);

            // nextSelectItem is null when every row was removed; in that case the selection is
            // cleared and ScrollTo receives null.
            SelectedItem = nextSelectItem;
            ScrollTo(nextSelectItem);

            Logger.Debug(LOD_EVENT_ID, "RemoveMonitoringTarget");
        }

        /// <summary>
        /// 削除してしまうかどうかを判定します。
        /// </summary>
        /// <param name="itemList">現在の項目リスト</param>
        /// <param name="label">ラベル</param>
        /// <returns>削除する場合にtrue</returns>
        private bool IsRemoveTarget(IList<StatusInfoViewItem> itemList, string label)
        {
            // Linear label search that returns true only when no row carries the label, so an
            // empty list makes every label a removal target.
            foreach (StatusInfoViewItem item in itemList)
            {
                if (item.Label == label)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// 選択している状態監視対象項目をはずせる
        /// </summary>
        /// <returns>選択している状態監視対象項目をはずせるならtrue</returns>
        private bool CanRemoveMonitoringTarget()
        {
            // Enabled only while at least one row is selected; SelectedItemList_CollectionChanged
            // re-queries it when the selection changes.
            return SelectedItemList != null && 0 < SelectedItemList.Count;
        }

        /// <summary>
        /// 初期状態に戻す
        /// </summary>
        private void ToInitState()
        {
            ObservableCollection<StatusInfoViewItem> itemList = ItemList.ItemList;
            // Refills the same collection instance rather than replacing it. The order used is the
            // one captured in OnInitialize, before any saved order was applied.
            itemList.Clear();
            foreach (StatusInfoViewItem initItem in initItemList_)
            {
                itemList.Add(initItem);
            }

            // 非表示項目のインデックスも戻す
            for (int i = 0; i < orgItemList_.Count; i++)
            {
                StatusInfoViewItem orgItem = orgItemList_[i];
                if (invisibleItemIndexDic_.ContainsKey(orgItem))
                {
                    invisibleItemIndexDic_[orgItem] = i;
                }
            }

            // Uses the full setting list, so every item's confirm message and monitoring entry
            // return, then marks the state unchanged.
            ReflectClearConfirmMessage(setting_.ItemList);
            StopMonitoring();
            monitorStatus_ = CreateMonitorStatusTask(setting_.ItemList);
            monitorStatus_.Start();
            ReflectOperationStaus(false);

            Logger.Debug(LOD_EVENT_ID, "ToInitState");
        }

        /// <summary>
        /// 初期状態に戻せる
        /// </summary>
        /// <returns>初期状態に戻せるならtrue</returns>
        private bool CanToInitState()
        {
            // Reads the flag kept by ReflectOperationStaus, ReflectOperationStausForMove and
            // RestoreSetting; it is not recomputed here.
            return isChanged_;
        }

        /// <summary>
        /// Upコマンドのメソッド
        /// </summary>
        /// <param name="selectedIndex">先頭行なら０</param>
        private void MoveUp(int? selectedIndex)
        {
            // Reads Value without a check, relying on CanMoveUp having allowed the call. Example:
            // index 2 moves to 1, and the view scrolls to row 1, which now holds the moved item.
            int id = selectedIndex.Value;
            int destId = id - 1;
            ItemList.ItemList.Move(id, destId);
            ScrollTo(ItemList.ItemList[destId]);

            ReflectOperationStausForMove();
        }

        /// <summary>
        /// Upコマンドのメソッド
        /// </summary>
        /// <param name="selectedIndex">先頭行なら０</param>
        /// <returns>Upできる場合にtrue</returns>
        private bool CanMoveUp(int? selectedIndex)
        {
            if (!selectedIndex.HasValue)
            {
                return false;
            }
            int index = selectedIndex.Value;
            // Allows indexes 1 to Count-1: row 0 cannot move up, and an index past the end is
            // refused.
            return 0 < index && index < ItemList.ItemList.Count;
        }

        /// <summary>
        /// Downコマンドのメソッド
        /// </summary>
        /// <param name="selectedIndex">先頭行なら０</param>
        private void MoveDown(int? selectedIndex)
        {
            // Mirrors MoveUp in the other direction; in a three-row list, index 0 moves to 1.
            int id = selectedIndex.Value;
            int destId = id + 1;
            ItemList.ItemList.Move(id, destId);
            ScrollTo(ItemList.ItemList[destId]);

            ReflectOperationStausForMove();
        }

        /// <summary>
        /// Downコマンドのメソッド
        /// </summary>
        /// <param name="selectedIndex">先頭行なら０</param>
        /// <returns>Downできる場合にtrue</returns>
        private bool CanMoveDown(int? selectedIndex)
        {
            if (!selectedIndex.HasValue)
            {
                return false;
            }
            int index = selectedIndex.Value;
            // Allows indexes 0 to Count-2, so the last row cannot move down; with an empty list
            // the bound is -1 and no index passes.
            return 0 <= index && index < ItemList.ItemList.Count - 1;
        }

        /// <summary>
        /// 初期化
        /// </summary>
        /// <param name="parameter">
        /// 初期化時のパラメータ
        /// </param>
        protected override void OnInitialize(object parameter)
        {
            // Base initialization runs first, so ItemList is already filled when the snapshot
            // below is taken.
            base.OnInitialize(parameter);
            SelectedItemList.CollectionChanged += SelectedItemList_CollectionChanged;

            // Snapshot of the base-built order, taken before RestoreSetting, so a reset returns to
            // this order and not to the saved one.
            initItemList_ = new ObservableCollection<StatusInfoViewItem>(ItemList.ItemList);

            // Direct cast: a parameter of another type throws InvalidCastException, and a null
            // parameter throws at the RestoreInfo access.
            StatusGroupInitializeParameter param = (StatusGroupInitializeParameter)parameter;
            StatusDisplayRestoreInfo restoreInfo = param.RestoreInfo;
            if (restoreInfo != null)
            {
                // 以前に保存した状態に従った設定に変更
                RestoreSetting(restoreInfo.UserCustomList);
            }
        }

        /// <summary>
        /// 終端化
        /// </summary>
        /// <param name="parameter">
        /// 終端化時のパラメータ
        /// </param>
        protected override void OnUninitialize(object parameter)
        {
            // Unsubscribes before base teardown, the reverse of the order in OnInitialize.
            SelectedItemList.CollectionChanged -= SelectedItemList_CollectionChanged;
            base.OnUninitialize(parameter);
        }

        /// <summary>
        /// 状態監視対象項目リストを再生成し、再設定します。
        /// </summary>
        /// <param name="supportFlags">
        /// サポートフラグを保持したディクショナリー
        /// </param>
        protected override void ReflectItemList(Dictionary<string, bool> supportFlags)
        {
            // The base rebuilds the list from initItemList_ and the support flags; the steps below
            // then move rows absent from initItemList_ into the hidden dictionary.
            RecreateItemList(initItemList_, supportFlags);

            // 非表示項目はインデックスを補正して追加
            ObservableCollection<StatusInfoViewItem> itemList = ItemList.ItemList;
            // Iterates a copy so rows can be removed from itemList. origIndex comes from the copy,
            // so it is the row's position in the rebuilt list before any removal; a row already in
            // the dictionary keeps its first recorded index.
            List<StatusInfoViewItem> orgList = new List<StatusInfoViewItem>(itemList);
            foreach (StatusInfoViewItem item in orgList)
            {
                if (!initItemList_.Contains(item))
                {
                    int origIndex = orgList.IndexOf(item);
                    itemList.Remove(item);
                    if (!invisibleItemIndexDic_.ContainsKey(item))
                    {
                        invisibleItemIndexDic_.Add(item, origIndex);
                    }
                }
            }
            // Puts hidden rows that belong to initItemList_ back at their recorded positions.
            AddVisibleItems(itemList, initItemList_, invisibleItemIndexDic_);

            // いま追加したものは不可視項目Dicから削除
            foreach (StatusInfoViewItem item in itemList)
            {
                // Rows that are visible again leave the dictionary, so a later rebuild or
                // CreateRestoreInfo does not insert them a second time.
                if (invisibleItemIndexDic_.ContainsKey(item))
                {
                    invisibleItemIndexDic_.Remove(item);
                }
            }

            ItemList.Reflect();
        }

        /// <summary>
        /// 状態監視対象項目リストに対するラベルの受信対象判定処理
        /// </summary>
        /// <param name="supportFlags">
        /// サポートフラグを保持したディクショナリー
        /// </param>
        /// <param name="label">
        /// ラベル
        /// </param>
        /// <returns>
        /// 受信対象の場合はtrue
        /// </returns>
        protected override bool IsReciveTarget(Dictionary<string, bool> supportFlags, string label)
        {
            // A label is received only if a row still shows it and the base also accepts it, so
            // removed rows stop receiving data.
            return !IsRemoveTarget(ItemList.ItemList, label)
                && base.IsReciveTarget(supportFlags, label);
        }

        /// <summary>
        /// ItemListを反映させたときに呼ばれる処理
        /// </summary>
        /// <param name="supportFlags">
        /// サポートフラグを保持したディクショナリー
        /// </param>
        protected override void OnReflected(Dictionary<string, bool> supportFlags)
        {
            // Compares against initItemList_ position by position, so a rebuild that keeps the
            // starting order leaves reset disabled.
            bool isChanged = IsChanged(initItemList_, ItemList.ItemList);
            ReflectOperationStaus(isChanged);
        }

        /// <summary>
        /// 選択項目リストの選択コレクションに変更があった場合に発生します。
        /// </summary>
        /// <param name="sender">
        /// イベントの発生源を指定します。
        /// </param>
        /// <param name="e">
        /// イベント データを指定します。
        /// </param>
        private void SelectedItemList_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Refreshes only the commands that depend on the selection; the fields exist only
            // after their property getters have run.
            removeMonitoringTargetCommand_.RaiseCanExecuteChanged();
            moveUpCommand_.RaiseCanExecuteChanged();
            moveDownCommand_.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// 監視状態リストの最新情報を生成
        /// </summary>
        /// <returns>ラベルのリスト</returns>
        public List<string> CreateRestoreInfo()
        {
            List<string> restoreInfo = new List<string>();
            // Works on a copy, so reinserting hidden rows for saving leaves the displayed list
            // unchanged; hidden rows are placed against orgItemList_ at their recorded indexes.
            ObservableCollection<StatusInfoViewItem> itemList = new ObservableCollection<StatusInfoViewItem>(ItemList.ItemList);
            AddVisibleItems(itemList, orgItemList_, invisibleItemIndexDic_);

            foreach (StatusInfoViewItem item in itemList)
            {
                // Only labels are saved; RestoreSetting later matches rows back by these labels.
                restoreInfo.Add(item.Label);
            }
            return restoreInfo;
        }

        /// <summary>
        /// 各種コマンドの状態を再反映します。
        /// </summary>
        /// <param name="isChanged">設定に変更があったらtrue</param>
        private void ReflectOperationStaus(bool isChanged)
        {
            // Remove and reset pass true or false here without comparing lists; moves use
            // ReflectOperationStausForMove instead.
            isChanged_ = isChanged;
            toInitStateCommand_.RaiseCanExecuteChanged();

            removeMonitoringTargetCommand_.RaiseCanExecuteChanged();
            moveUpCommand_.RaiseCanExecuteChanged();
            moveDownCommand_.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// 各種コマンドの状態を再反映します。
        /// </summary>
        private void ReflectOperationStausForMove()
        {
            // 監視状態リストの順番が変更されたらなので、能動的に変更を判定しisChanged_を更新
            isChanged_ = IsChanged(initItemList_, ItemList.ItemList);

            // 入れるのはMove項目だけ（※ほかの入れると無限ループで動かないので注意）
            toInitStateCommand_.RaiseCanExecuteChanged();
            moveUpCommand_.RaiseCanExecuteChanged();
            moveDownCommand_.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// 状態監視対象の設定をバックアップ済みの情報を使って復元
        /// </summary>
        /// <param name="backupList">復元に使用するラベルのリスト</param>
        private void RestoreSetting(List<string> backupList)
        {
            // Null means nothing was saved, so the current order and change flag are left as they
            // are.
            if (backupList == null)
            {
                return;
            }
            ObservableCollection<StatusInfoViewItem> itemList = ItemList.ItemList;
            // Rows are matched by label against the list as it stood. Labels with no row are
            // skipped, rows whose labels were not saved are dropped, and for duplicate labels Find
            // takes the first row.
            List<StatusInfoViewItem> preList = new List<StatusInfoViewItem>(itemList);
            itemList.Clear();

            foreach (string label in backupList)
            {
                StatusInfoViewItem item = preList.Find((StatusInfoViewItem i) => { return i.Label == label; });
                if (item != null)
                {
                    itemList.Add(item);
                }
            }

            // clearConfirmMessageを反映
            List<Item> settingItemList = new List<Item>(setting_.ItemList);
            // Setting items are kept only if their label was saved, mirroring the row filter
            // above.
            settingItemList.RemoveAll((Item i) => { return !backupList.Contains(i.Label); });
            ReflectClearConfirmMessage(settingItemList);

            // The new task is created in every case; stopping and starting each depend on
            // IsMonitoring at that point.
            if (IsMonitoring)
            {
                StopMonitoring();
            }
            monitorStatus_ = CreateMonitorStatusTask(settingItemList);
            if (IsMonitoring)
            {
                monitorStatus_.Start();
            }

            // 以下はReflect時には変更検出を行う（別メソッドを呼ぶ）必要、Reflect時はSettingの変更処理もあるため
            isChanged_ = IsChanged(preList, itemList);
        }

        /// <summary>
        /// Reports a change when the counts differ, or when any position holds a different item
        /// under the != operator. Example: [A,B] against [B,A] differs at index 0 and returns true,
        /// while two empty lists return false.
        /// </summary>
        private bool IsChanged(IList<StatusInfoViewItem> beforeItemList, IList<StatusInfoViewItem> afterItemList)
        {
            // 件数比較
            if (afterItemList.Count != beforeItemList.Count)
            {
                return true;
            }

            // 内容比較
            for (int i = 0; i < afterItemList.Count; i++)
            {
                if (afterItemList[i] != beforeItemList[i])
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// データグリッド上で項目を表示して強調表示する
        /// </summary>
        /// <param name="item">表示する項目</param>
        private void ScrollTo(StatusInfoViewItem item)
        {
            // Hands the item to the view through the interaction request. This uses the field,
            // which exists only after the ScrollDataGridRequest getter has been read.
            ScrollDataGridNotification notification = new ScrollDataGridNotification();
            notification.ToItem = item;
            scrollDataGridRequest_.Raise(notification);
        }

        /// <summary>
        /// 非表示されている項目を表示する
        /// </summary>
        /// <param name="itemList">基準リストに含まれるOCの切り替え対象リスト</param>
        /// <param name="baseItemList">基準リスト</param>
        /// <param name="invisibleItemDic">非表示のOC</param>
        private void AddVisibleItems(ObservableCollection<StatusInfoViewItem> itemList, ObservableCollection<StatusInfoViewItem> baseItemList, Dictionary<StatusInfoViewItem, int> invisibleItemDic)
        {
            // Works on a copy so items can be crossed off without changing the caller's
            // dictionary; the stored index itself is read from invisibleItemIndexDic_.
            Dictionary<StatusInfoViewItem, int> notVisibleDic = new Dictionary<StatusInfoViewItem, int>(invisibleItemDic);
            foreach (StatusInfoViewItem item in baseItemList)
            {
                // 切り替え対象リスト内にある場合はすでに検討済みなのでスキップ、非表示項目じゃないならスキップ
                if (itemList.Contains(item) || !notVisibleDic.ContainsKey(item))
                {
                    continue;
                }

                // 非表示時のインデックスを基に表示項目内に挿入、表示したので非表示Dicから削除
                int index = invisibleItemIndexDic_[item];
                // An index equal to or past the end cannot be used yet, so the item is left for
                // the append pass. Example: [A,B] with C at 1 and D at 5 gives [A,C,B], and D
                // waits.
                if (index < itemList.Count)
                {
                    itemList.Insert(index, item);
                    notVisibleDic.Remove(item);
                }
            }

            // 上記の処理で追加できなかった項目はIndexが小さい順に末尾へ入れていく
            List<int> indexList = notVisibleDic.Values.Distinct().ToList();
            indexList.Sort();
            foreach (int index in indexList)
            {
                foreach (var pair in notVisibleDic)
                {
                    StatusInfoViewItem targetItem = pair.Key;
                    // インデックスが一致しない、または基準リストにない項目はスキップ
                    if (index != pair.Value || !baseItemList.Contains(targetItem))
                    {
                        continue;
                    }
                    itemList.Add(targetItem);
                }
            }
        }

        #endregion
    }
}
