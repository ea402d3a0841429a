/*
 * Holds the oscilloscope cursor state shown in the view: one row per configured cursor, derived
 * difference, maximum and minimum rows, and a per-channel selection list. OnInitialize builds all
 * of these from the Oscilloscope settings and the ChannelList property, so ChannelList must be
 * assigned first. The two commands toggle a channel or a cursor, recompute the validity of the
 * derived rows and the selected channel, raise property changes, and then raise
 * UpdateCursorRequest so the view redraws. Update pushes new channel settings and cursor infos
 * into the rows, and ClearCursor switches every cursor off and drops synchronization.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;
using ZalroRo.Common.Mvvm.Interactivity.InteractionRequest;
using ZalroRo.DataEditingSoftware.WindowSettings.OscTest;
using ZalroRo.DeviceValue;
using ZalroRo.Resource;
using ZalroRo.Service.IOData.OscTest;
using Cursor = ZalroRo.DataEditingSoftware.WindowSettings.OscTest.Cursor;

namespace ZalroRo.DataEditingSoftware.ViewModels.OscTest
{
    /// <summary>
    /// カーソルに関するViewModel
    /// </summary>
    public class CursorViewModel : ViewModelBase
    {
        #region メンバー変数

        /// <summary>
        /// Written only through the IsSynchronized setter, which ANDs the requested value with
        /// every cursor's IsValid.
        /// </summary>
        bool isSynchronized_;

        /// <summary>
        /// Starts true, so both selection commands are enabled until CanEditCursor is set to false.
        /// </summary>
        bool canEditCursor_ = true;

        /// <summary>
        /// Filled by CreateCursorList in settings order, so row i lines up with
        /// oscData.CursorInfos[i] in Update.
        /// </summary>
        List<CursorViewItemList> cursorList_ = new List<CursorViewItemList>();

        /// <summary>
        /// Replaced in OnInitialize; UpdateCursorIsValid marks all three rows valid only when every
        /// cursor is valid.
        /// </summary>
        CursorViewItemList cursorDiff_ = new CursorViewItemList();
        CursorViewItemList cursorMax_ = new CursorViewItemList();
        CursorViewItemList cursorMin_ = new CursorViewItemList();

        /// <summary>
        /// One entry per channel in ChannelList order; after SelectCursorChannel at most one entry
        /// has IsValid set.
        /// </summary>
        List<CursorChannelViewItem> cursorChannelList_ = new List<CursorChannelViewItem>();

        /// <summary>
        /// Set in SelectCursorChannel when a channel is switched on and never reset there; as an
        /// int field it starts at 0, so UpdateChannelIsValid targets channel 0 until a channel has
        /// been chosen.
        /// </summary>
        int lastSelectedChIndex_;

        /// <summary>
        /// Set in Update only inside the branch that requires oscData.CursorInfosSpecified, so
        /// Update only ever writes true here.
        /// </summary>
        public bool cursorAttributeSpecified;

        #endregion

        #region コンストラクタ

        public CursorViewModel() { }

        #endregion

        #region プロパティ

        /// <summary>
        /// カーソルの編集可否を指定する値
        /// </summary>
        public bool CanEditCursor
        {
            get { return canEditCursor_; }
            set
            {
                canEditCursor_ = value;
                // Both commands are created lazily, so the null checks skip any command the view
                // has not fetched yet; raising CanExecuteChanged makes bound controls re-query
                // CanSelectCursorChannel and CanSelectCursor, which both return this flag.
                if (onSelectCursorChannelCommand_ != null) onSelectCursorChannelCommand_.RaiseCanExecuteChanged();
                if (onSelectCursorCommand_ != null) onSelectCursorCommand_.RaiseCanExecuteChanged();
            }
        }

        /// <summary>
        /// True as soon as one cursor is valid; an empty CursorList gives false.
        /// </summary>
        public bool IsValid
        {
            get
            {
                foreach (var cursor in CursorList)
                {
                    if (cursor.IsValid)
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// 同期の成立/未成立
        /// </summary>
        public bool IsSynchronized
        {
            get
            {
                return isSynchronized_;
            }
            set
            {
                // The assigned value is only a request: it is ANDed with every cursor's IsValid,
                // so setting true while one cursor is invalid stores false, and an empty list
                // stores the value unchanged.
                var synchro = value;
                foreach (var cursor in CursorList)
                {
                    synchro &= cursor.IsValid;
                }
                isSynchronized_ = synchro;
                RaisePropertyChanged(() => IsSynchronized);
            }
        }

        /// <summary>
        /// カーソルリスト
        /// </summary>
        public List<CursorViewItemList> CursorList
        {
            get { return cursorList_; }
            set { cursorList_ = value; }
        }

        /// <summary>
        /// カーソル差分
        /// </summary>
        public CursorViewItemList CursorDiff
        {
            get { return cursorDiff_; }
            set { cursorDiff_ = value; }
        }

        /// <summary>
        /// カーソル最大
        /// </summary>
        public CursorViewItemList CursorMax
        {
            get { return cursorMax_; }
            set { cursorMax_ = value; }
        }

        /// <summary>
        /// カーソル最小
        /// </summary>
        public CursorViewItemList CursorMin
        {
            get { return cursorMin_; }
            set { cursorMin_ = value; }
        }

        /// <summary>
        /// カーソルチャンネルリスト
        /// </summary>
        public List<CursorChannelViewItem> CursorChannelList
        {
            get { return cursorChannelList_; }
            set { cursorChannelList_ = value; }
        }

        /// <summary>
        /// 選択しているカーソルチャネルインデックス
        /// </summary>
        public int SelectedChIndex
        {
            get
            {
                // Index of the first channel with IsValid set, or -1 when none is set.
                return CursorChannelList.FindIndex(item => item.IsValid);
            }
        }

        /// <summary>
        /// 選択しているカーソルインデックス
        /// </summary>
        public int SelectedCursorIndex
        {
            get
            {
                // Index of the first selected cursor, or -1 when none is selected.
                return CursorList.FindIndex(item => item.IsSelected);
            }
        }

        /// <summary>
        /// 最小時間
        /// </summary>
        public double MinTime
        {
            get
            {
                if (CursorList.Count <= 0)
                {
                    return 0.0;
                }

                // Starting at Double.MaxValue lets the first cursor win the first comparison;
                // cursor times 2.5 and 1.0 give 1.0.
                var time = Double.MaxValue;
                foreach (var cursor in CursorList)
                {
                    time = Math.Min(time, cursor.Time.Value);
                }
                return time;
            }
        }

        /// <summary>
        /// チャンネルリスト
        /// </summary>
        public List<ChannelSettingViewModel> ChannelList { get; set; }

        /// <summary>
        /// OscTestのビューモデル
        /// </summary>
        public OscTestViewModel OscVm { get; set; }

        #endregion

        #region コマンド

        DelegateCommand<int?> onSelectCursorChannelCommand_;
        /// <summary>
        /// カーソルの選択チャンネルを選択するコマンド
        /// </summary>
        public ICommand SelectCursorChannelCommand
        {
            get
            {
                if (onSelectCursorChannelCommand_ == null)
                {
                    // The same instance is returned on every later get, which is what
                    // CanEditCursor's setter relies on when it raises CanExecuteChanged.
                    onSelectCursorChannelCommand_ = new DelegateCommand<int?>(SelectCursorChannel, CanSelectCursorChannel);
                }
                return onSelectCursorChannelCommand_;
            }
        }

        /// <summary>
        /// カーソルの選択チャンネルを選択する
        /// </summary>
        void SelectCursorChannel(int? index)
        {
            if (index == null)
            {
                return;
            }

            var target = CursorChannelList[(int)index];
            // Toggles the clicked channel; switching it on clears every other channel so at most
            // one stays selected, while switching it off leaves none selected and keeps
            // lastSelectedChIndex_ as it was.
            target.IsValid = !target.IsValid;
            if (target.IsValid)
            {
                lastSelectedChIndex_ = (int)index;
                foreach (var channel in CursorChannelList)
                {
                    if (channel != target)
                    {
                        channel.IsValid = false;
                    }
                }
            }

            RaisePropertyChanged(() => CursorChannelList);

            UpdateCursor();
        }

        bool CanSelectCursorChannel(int? index)
        {
            return canEditCursor_;
        }



        DelegateCommand<int?> onSelectCursorCommand_;
        /// <summary>
        /// カーソルの編集カーソルを選択するコマンド
        /// </summary>
        public ICommand SelectCursorCommand
        {
            get
            {
                if (onSelectCursorCommand_ == null)
                {
                    onSelectCursorCommand_ = new DelegateCommand<int?>(SelectCursor, CanSelectCursor);
                }
                return onSelectCursorCommand_;
            }
        }

        /// <summary>
        /// カーソルの編集カーソルを選択する
        /// </summary>
        void SelectCursor(int? index)
        {
            // A null index or a state where OscVm reports no graph leaves everything unchanged.
            if (index == null || !OscVm.ExistsGraph)
            {
                return;
            }

            var target = CursorList[(int)index];
            // Clicking the selected cursor switches it off, unless the cursors are synchronized,
            // in which case the click is ignored; the selection then passes to the first other
            // valid cursor, if there is one.
            if (target.IsSelected)
            {
                if (IsSynchronized)
                {
                    return;
                }
                target.IsValid = false;
                target.IsSelected = false;
                foreach (var cursor in CursorList)
                {
                    if (cursor != target && cursor.IsValid)
                    {
                        cursor.IsSelected = true;
                        break;
                    }
                }
            }
            else
            {
                // Clicking any other cursor makes it valid and selected and deselects every other
                // valid cursor, so one cursor is being edited at a time.
                target.IsValid = true;
                target.IsSelected = true;
                foreach (var cursor in CursorList)
                {
                    if (cursor != target && cursor.IsValid)
                    {
                        cursor.IsSelected = false;
                    }
                }
            }

            // The derived rows and the channel flag are recomputed from the new cursor validity
            // before the view is notified and asked to redraw.
            UpdateCursorIsValid();
            UpdateChannelIsValid();
            RaisePropertyChanged(() => CursorList);
            RaisePropertyChanged(() => IsValid);

            UpdateCursor();
        }

        /// <summary>
        /// Runs the same logic as SelectCursorCommand but skips CanSelectCursor, so it still acts
        /// when CanEditCursor is false.
        /// </summary>
        public void UpdateCursorSelect(int index)
        {
            SelectCursor(index);
        }

        bool CanSelectCursor(int? index)
        {
            return canEditCursor_;
        }

        void UpdateCursorIsValid()
        {
            // Starts true and ANDs in each cursor, so the three derived rows are valid only when
            // every cursor is valid; with no cursors they become valid.
            var isValid = true;
            foreach (var cursor in CursorList)
            {
                isValid &= cursor.IsValid;
            }

            CursorDiff.IsValid = isValid;
            CursorMin.IsValid = isValid;
            CursorMax.IsValid = isValid;

            // The time cells of the min and max rows are marked invalid on every call, whatever
            // the row validity.
            CursorMin.Time.IsValid = false;
            CursorMax.Time.IsValid = false;

            RaisePropertyChanged(() => CursorDiff);
            RaisePropertyChanged(() => CursorMin);
            RaisePropertyChanged(() => CursorMax);
        }

        void UpdateChannelIsValid()
        {
            // The selected channel stays on only while at least one cursor is valid.
            var isValid = CursorList.Exists(c => c.IsValid);
            if (0 <= lastSelectedChIndex_)
            {
                // CursorChannelList must have an entry at this index, or the indexer throws.
                CursorChannelList[lastSelectedChIndex_].IsValid = isValid;
            }
            else if (isValid)
            {
                CursorChannelList[0].IsValid = isValid;
            }

            RaisePropertyChanged(() => CursorChannelList);
        }

        #endregion

        #region インタラクションリクエスト

        /// <summary>
        /// Created only by the UpdateCursorRequest getter; UpdateCursor raises it with a null
        /// notification.
        /// </summary>
        InteractionRequest<InteractionRequestNotification> updateCursorRequest_;
        public IInteractionRequest UpdateCursorRequest
        {
            get
            {
                if (updateCursorRequest_ == null)
                {
                    updateCursorRequest_ = new InteractionRequest<InteractionRequestNotification>();
                }
                return updateCursorRequest_;
            }
        }

        #endregion

        #region メソッド

        protected override void OnInitialize(object parameter)
        {
            // The parameter must be an Oscilloscope settings object. The max and min rows get the
            // translated "oscCursorNoData" text as their invalid display value, while cursor rows
            // and the difference row get an empty string.
            var oscillo = (WindowSettings.OscTest.Oscilloscope)parameter;
            CreateCursorList(oscillo.CursorList, ChannelList);
            CursorDiff = CreateCursor(ChannelList, string.Empty);
            var noData = Application.Xml.LanguageXmlSettings.getValue("oscCursorNoData");
            CursorMax = CreateCursor(ChannelList, noData);
            CursorMin = CreateCursor(ChannelList, noData);
            CreateCursorChannelList(ChannelList);
        }

        /// <summary>
        /// 更新処理
        /// </summary>
        public void Update(List<ChannelSettingViewModel> channelList, OscTestData oscData)
        {
            // Cursor infos are applied only when present. The loop runs over CursorInfos.Count, so
            // CursorList must hold at least that many rows or the indexer throws; the three
            // derived rows are refreshed with the new channel list in every case.
            if (oscData != null && oscData.CursorInfosSpecified)
            {
                cursorAttributeSpecified = oscData.CursorInfosSpecified;
                for (int i = 0; i < oscData.CursorInfos.Count; i++)
                {
                    CursorList[i].Update(channelList);
                    CursorList[i].UpdateCursor(oscData.CursorInfos[i]);
                }
            }
            CursorDiff.Update(channelList);
            CursorMax.Update(channelList);
            CursorMin.Update(channelList);
        }

        /// <summary>
        /// カーソルの消去処理
        /// </summary>
        public void ClearCursor()
        {
            // Every cursor is switched off, so the derived rows become invalid (unless the list is
            // empty) and the channel flag is cleared before IsSynchronized is forced to false.
            foreach (var cursor in CursorList)
            {
                cursor.IsSelected = false;
                cursor.IsValid = false;
            }
            UpdateCursorIsValid();
            UpdateChannelIsValid();
            RaisePropertyChanged(() => CursorList);
            RaisePropertyChanged(() => IsValid);

            IsSynchronized = false;
        }

        /// <summary>
        /// カーソルインデックスの範囲を算出する
        /// </summary>
        public void CalcCursorIndexRange(out int minIndex, out int maxIndex)
        {
            // Seeding with int.MaxValue and -1 makes an empty list yield min greater than max;
            // cursor indexes 30 and 10 give (10, 30).
            minIndex = int.MaxValue;
            maxIndex = -1;
            foreach (var cursor in CursorList)
            {
                var index = cursor.Index;
                minIndex = Math.Min(minIndex, index);
                maxIndex = Math.Max(maxIndex, index);
            }
        }

        /// <summary>
        /// カーソルリストを作成する
        /// </summary>
        void CreateCursorList(List<Cursor> cursorList, List<ChannelSettingViewModel> channelList)
        {
            // Rebuilds the rows in settings order, each row's Id taken from the settings cursor's
            // Type.
            CursorList.Clear();
            foreach (Cursor cursor in cursorList)
            {
                var CursorViewItem = CreateCursor(channelList, string.Empty);
                CursorViewItem.Id = cursor.Type;
                CursorList.Add(CursorViewItem);
            }
        }

        /// <summary>
        /// カーソル表示項目を作成する
        /// </summary>
        CursorViewItemList CreateCursor(List<ChannelSettingViewModel> channelList, string invalidDisplayValue)
        {
            // Every row shares the same channel list instance, and Initialize(null) runs the row's
            // own setup before it is returned.
            var cursor = new CursorViewItemList()
            {
                ChannelList = channelList,
                InvalidDisplayValue = invalidDisplayValue,
            };
            cursor.Initialize(null);
            return cursor;
        }

        /// <summary>
        /// カーソルチャンネルリストを作成する
        /// </summary>
        void CreateCursorChannelList(List<ChannelSettingViewModel> channelList)
        {
            // Every channel starts unselected, so SelectedChIndex is -1 until a channel is chosen.
            CursorChannelList.Clear();
            foreach (var channel in channelList)
            {
                var cursorCh = new CursorChannelViewItem();
                cursorCh.Id = channel.Id;
                cursorCh.IsValid = false;
                CursorChannelList.Add(cursorCh);
            }
        }

        /// <summary>
        /// カーソルの更新リクエスト
        /// </summary>
        void UpdateCursor()
        {
            // The view must have read UpdateCursorRequest before either command runs, because that
            // getter is the only place the request object is created.
            updateCursorRequest_.Raise(null);
        }

        #endregion
    }
}
