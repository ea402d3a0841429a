/*
 * Keeps the oscilloscope cursors, the Diff, Max and Min summary rows and two channel checklists
 * (waveform and IO) consistent with each other as the user toggles them. OnInitialize builds one
 * cursor item per cursor setting, the three summary rows, and one unchecked checklist entry per
 * channel. All of these share the ChannelList and IOChannelList objects, so both lists must be
 * assigned before OnInitialize runs. Each command flips cursor or channel state, then recomputes
 * summary-row visibility and channel checks, raises change notifications and fires
 * UpdateCursorRequest so the view redraws. Update pushes fresh channel data and cursor positions
 * into every row, and CanEditCursor decides whether either command can execute.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;
using ZalroRo.Application.Xml;
using ZalroRo.Common.Mvvm.Interactivity.InteractionRequest;
using ZalroRo.Common.Mvvm.ViewModel;
using DataEditingSofwareWindowSettingsOscilloscope = ZalroRo.DataEditingSoftware.WindowSettings.Oscilloscope;

namespace ZalroRo.DataEditingSoftware.ViewModels.Oscilloscope
{
    /// <summary>
    /// カーソルの 設定とデータを管理するViewModelです。
    /// </summary>
    public class CursorViewModel : ViewModelBase
    {
        #region Private Member

        /// <summary>
        /// Both CanExecute methods return this value; the CanEditCursor setter re-queries both
        /// commands so bound controls enable or disable at once.
        /// </summary>
        private bool canEditCursor_ = true;                                             // カーソル編集中w
        private List<CursorViewItemList> cursorList_ = new List<CursorViewItemList>();  // カーソルリスト
        private CursorViewItemList cursorDiff_ = new CursorViewItemList();              // カーソルDiff
        private CursorViewItemList cursorMax_ = new CursorViewItemList();               // カーソルMax
        private CursorViewItemList cursorMin_ = new CursorViewItemList();               // カーソルMin
        private List<CursorChannelViewItem> cursorChannelList_ = new List<CursorChannelViewItem>(); // CH選択
        private List<CursorChannelViewItem> cursorIOChannelList_ = new List<CursorChannelViewItem>(); // IO_CH選択
        
        /// <summary>
        /// Can only become true if every cursor was valid when the IsSynchronized setter ran; while
        /// it is true, clicking an already selected cursor does nothing.
        /// </summary>
        private bool isSynchronized_ = false;                        // 同期フラグ
        /// <summary>
        /// Index of the last waveform channel checked through SelectCursorChannel.
        /// UpdateChannelIsValid and UpdateIOChannelIsValid use it to restore that check. It starts
        /// at 0, which takes the restore branch in those methods.
        /// </summary>
        private int lastSelectedChIndex_;

        /// <summary>
        /// Update sets this to true when the received data carries cursor information; nothing in
        /// this class sets it back to false.
        /// </summary>
        public bool cursorAttributeSpecified = false;

        #endregion

        #region Property

        /// <summary>
        /// カーソルを編集できるか
        /// </summary>
        public bool CanEditCursor {
            get {
                return canEditCursor_;
            }
            set {
                canEditCursor_ = value;
                // The commands are created lazily, so these fields stay null until something reads
                // SelectCursorChannelCommand or SelectCursorCommand.
                if (onSelectCursorChannelCommand_ != null) onSelectCursorChannelCommand_.RaiseCanExecuteChanged();
                if (onSelectCursorCommand_ != null) onSelectCursorCommand_.RaiseCanExecuteChanged();
            }
        }

        /// <summary>
        /// 有効なカーソルが設定されているか
        /// </summary>
        public bool IsValid {
            get {
                // Example: cursors with IsValid false and true give true; an empty CursorList
                // gives false.
                foreach (CursorViewItemList c in CursorList) {
                    // いずれか１つでも有効ならtrue
                    if (c.IsValid) {
                        return true;
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// 同期フラグを取得します。
        /// </summary>
        public bool IsSynchronized {
            get {
                return isSynchronized_;
            }
            set {
                // The requested value is ANDed with each cursor's IsValid. Example: asking for
                // true with two cursors, one of them hidden, stores false. With no cursors the
                // requested value is stored unchanged.
                bool synchronized = value;
                foreach (CursorViewItemList cursorListMember in CursorList) {
                    // すべてのカーソルの有効フラグをツールバーの同期ボタンの状態で上書きします。
                    synchronized &= cursorListMember.IsValid;
                }
                isSynchronized_ = synchronized;
                // Raised even when the stored value did not change, so a bound toggle that asked
                // for true is reset to the stored false.
                RaisePropertyChanged(() => IsSynchronized);
            }
        }

        /// <summary>
        /// カーソルリスト
        /// </summary>
        public List<CursorViewItemList> CursorList {
            get {
                return cursorList_;
            }
            set {
                cursorList_ = value;
            }
        }

        /// <summary>
        /// カーソルDiff
        /// </summary>
        public CursorViewItemList CursorDiff {
            get {
                return cursorDiff_;
            }
            set {
                cursorDiff_ = value;
            }
        }
        /// <summary>
        /// カーソルMax
        /// </summary>
        /// 
        public CursorViewItemList CursorMax {
            get {
                return cursorMax_;
            }
            set {
                cursorMax_ = value;
            }
        }
        /// <summary>
        /// カーソルMin
        /// </summary>
        public CursorViewItemList CursorMin {
            get {
                return cursorMin_;
            }
            set {
                cursorMin_ = value;
            }
        }

        /// <summary>
        /// 波形CH選択リスト
        /// </summary>
        public List<CursorChannelViewItem> CursorChannelList {
            get {
                return cursorChannelList_;
            }
            set {
                cursorChannelList_ = value;
            }
        }

        /// <summary>
        /// IO_CH選択リスト
        /// </summary>
        public List<CursorChannelViewItem> CursorIOChannelList {
            get {
                return cursorIOChannelList_;
            }
            set {
                cursorIOChannelList_ = value;
            }
        }

        /// <summary>
        /// 選択中のチャンネルインデックス
        /// </summary>
        public int SelectedChIndex {
            get {
                // Index of the first checked waveform channel, or -1 when no channel is checked.
                return CursorChannelList.FindIndex(c => c.IsValid);
            }
        }

        /// <summary>
        /// 選択中のカーソルインデックス
        /// </summary>
        public int SelectedCursorIndex {
            get {
                // Index of the first selected cursor, or -1 when none is selected.
                return CursorList.FindIndex(c => c.IsSelected);
            }
        }

        /// <summary>
        /// カーソルの時間の最小値
        /// </summary>
        public double MinTime {
            get {
                // Example: cursor times 0.8 and 0.3 give 0.3. With no cursors the result is 0
                // rather than double.MaxValue.
                if (0 < CursorList.Count) {
                    double minTime = double.MaxValue;
                    foreach(CursorViewItemList cursor in CursorList) {
                        minTime = Math.Min(minTime, cursor.Time.Value);
                    }
                    return minTime;
                } else {
                    return 0;
                }
            }
        }

        /// <summary>
        /// データ表示に使用するチャンネルのリスト
        /// </summary>
        public List<ChannelSettingViewModel> ChannelList {
            // Must be assigned before OnInitialize, which hands this same list object to every
            // cursor and summary row.
            get;
            set;
        }

        /// <summary>
        /// Must be assigned before OnInitialize, for the same reason as ChannelList; it is also the
        /// source of CursorIOChannelList entries.
        /// </summary>
        public List<ChannelSettingViewModel> IOChannelList {
            get;
            set;
        }

        /// <summary>
        /// OscilloscopeViewModelのインスタンス
        /// </summary>
        public OscilloscopeViewModel OscVm {
            // SelectCursor reads ExistsGraph from this object, so it must be set before the first
            // cursor click.
            get;
            set;
        }

        #endregion

        #region Command

        public ICommand SelectCursorChannelCommand {
            get {
                if (onSelectCursorChannelCommand_ == null) {
                    // The command parameter is an index into CursorChannelList.
                    onSelectCursorChannelCommand_ = new DelegateCommand<int?>(SelectCursorChannel, CanSelectCursorChannel);
                }
                return onSelectCursorChannelCommand_;
            }
        }
        private DelegateCommand<int?> onSelectCursorChannelCommand_ = null;
        private void SelectCursorChannel(int? index) {
            // A null index is ignored; a non-null index must lie within CursorChannelList.
            if (index == null) {
                return;
            }
            var item = CursorChannelList[index.Value];

            // 反転
            item.IsValid = !item.IsValid;

            // 有効にした方のカーソルを保存しておく
            if (item.IsValid) {
                // Checking a channel stores its index and unchecks every other channel, while
                // unchecking leaves all channels off. Example: with channel 1 checked, clicking
                // channel 2 checks 2, unchecks 1 and stores 2.
                lastSelectedChIndex_ = (int)index;
                // 他のCH ignore
                foreach (var cursorItem in CursorChannelList) {
                    if (cursorItem != item) {
                        cursorItem.IsValid = false;
                    }
                }
            }

            // なぜかチェック状態が更新されないので強制的にUIに更新通知を投げる
            RaisePropertyChanged(() => CursorChannelList);


            // Asks the view to redraw the cursors for the new channel choice.
            UpdateCursor();
        }
        private bool CanSelectCursorChannel(int? index) {
            return canEditCursor_;
        }

        public ICommand SelectCursorCommand {
            get {
                if (onSelectCursorCommand_ == null) {
                    // The command parameter is an index into CursorList.
                    onSelectCursorCommand_ = new DelegateCommand<int?>(SelectCursor, CanSelectCursor);
                }
                return onSelectCursorCommand_;
            }
        }
        private DelegateCommand<int?> onSelectCursorCommand_ = null;
        private void SelectCursor(int? index) {
            // Clicks are ignored when there is no index or no graph to place a cursor on.
            if ((index == null) || (OscVm.ExistsGraph == false)) {
                return;
            }

            CursorViewItemList cursor = CursorList[index.Value];
            // Clicking a selected cursor hides it, unless synchronized, and clicking an unselected
            // one shows and selects it. Example: with A selected and B valid, clicking A hides A
            // and selects B, while clicking B selects B and deselects A.
            if (cursor.IsSelected) {
                // 既に選択されていた場合

                if (IsSynchronized) {
                    // 同期中なのでスルー
                    return;
                }

                cursor.IsValid = false;
                cursor.IsSelected = false;

                // 別のカーソル
                foreach (var c in CursorList) {
                    // Only the first other valid cursor takes over the selection; if no other
                    // cursor is valid, nothing stays selected.
                    if ((c != cursor) && (c.IsValid)) {
                        // 一度画面から消した別のカーソルが有効ならば選択状態にする
                        c.IsSelected = true;
                        break;
                    }
                }
            } else {
                // 新しく選択された場合
                cursor.IsValid = true;
                cursor.IsSelected = true;

                foreach (var c in CursorList) {
                    // Leaves a single selected cursor among the valid ones; the other cursors keep
                    // their IsValid state.
                    if ((c != cursor) && (c.IsValid)) {
                        // 他のカーソルの選択状態解除
                        c.IsSelected = false;
                    }
                }
            }

            // The cursor flags are final at this point, so the summary rows and channel checks
            // derived below see the new state. Notifications go out before the redraw request.
            UpdateCursorIsValid();
            UpdateChannelIsValid();
            UpdateIOChannelIsValid();

            RaisePropertyChanged(() => CursorList);
            RaisePropertyChanged(() => IsValid);

            UpdateCursor();
        }


        /// <summary>
        /// IsSelectをtrueにしてください。（マップクリック時用）
        /// </summary>
        /// <param name="index"></param>
        public void UpdateCursorSelect(int index) {
            // Runs the same toggle as the command, including the ExistsGraph and synchronization
            // checks. It bypasses CanSelectCursor, so it acts even while CanEditCursor is false.
            SelectCursor(index);
        }

        private bool CanSelectCursor(int? index) {
            return canEditCursor_;
        }

        /// <summary>
        /// カーソル情報のチェック状態を設定されているカーソルの状態から更新します
        /// </summary>
        private void UpdateCursorIsValid() {
            // Starting at true means an empty CursorList shows the summary rows; a single hidden
            // cursor hides Diff, Min and Max.
            bool isValid = true;
            foreach (var cursor in CursorList) {
                // カーソルが１つでも無効ならチェックを付けない
                isValid &= cursor.IsValid;
            }

            CursorDiff.IsValid = isValid;
            CursorMin.IsValid = isValid;
            CursorMax.IsValid = isValid;

            // The time cells of Min and Max are always hidden, whatever the cursors' state.
            CursorMin.Time.IsValid = false;
            CursorMax.Time.IsValid = false;

            RaisePropertyChanged(() => CursorDiff);
            RaisePropertyChanged(() => CursorMin);
            RaisePropertyChanged(() => CursorMax);
        }
        /// <summary>
        /// カーソル情報に設定されているカーソルの状態からCHリストの状態を更新します
        /// </summary>
        private void UpdateChannelIsValid() {
            // Example: hiding both cursors clears the remembered channel's check, and showing any
            // cursor restores it.
            bool isValid = CursorList.Exists(c => c.IsValid);

            // With no remembered channel, channel 0 is checked once a cursor becomes visible,
            // which needs a non-empty CursorChannelList.
            if (0 <= lastSelectedChIndex_) {
                // 何か選択してきたなら復元
                CursorChannelList[lastSelectedChIndex_].IsValid = isValid;
            } else {
                if (isValid) {
                    // 未選択の場合は0にする
                    CursorChannelList[0].IsValid = isValid;
                }
            }
            RaisePropertyChanged(() => CursorChannelList);
        }

        private void UpdateIOChannelIsValid()
        {
            bool isValid = CursorList.Exists(c => c.IsValid);

            // Reuses the waveform channel index, so CursorIOChannelList must have an entry at that
            // position.
            if (0 <= lastSelectedChIndex_)
            {
                CursorIOChannelList[lastSelectedChIndex_].IsValid = isValid;
            }
            else
            {
                if (isValid)
                {
                    CursorIOChannelList[0].IsValid = isValid;
                }
            }
            RaisePropertyChanged(() => CursorIOChannelList);
        }
        #endregion Command

        #region Interaction

        public IInteractionRequest UpdateCursorRequest {
            get {
                if (updateCursorRequest_ == null) {
                    // Created on first read. UpdateCursor raises through the field directly, so
                    // this getter must have been read (by the view binding) before any command
                    // runs.
                    updateCursorRequest_ = new InteractionRequest<InteractionRequestNotification>();
                }
                return updateCursorRequest_;
            }
        }

        private InteractionRequest<InteractionRequestNotification> updateCursorRequest_ = null;

        #endregion

        #region Constructor

        public CursorViewModel()
        { 
        }

        protected override void OnInitialize(Object parameter) {
            // parameter must be the oscilloscope window settings; any other type throws
            // InvalidCastException.
            DataEditingSofwareWindowSettingsOscilloscope.Oscilloscope oscilloscopeSetting = (DataEditingSofwareWindowSettingsOscilloscope.Oscilloscope)parameter;
            // Cursor items are created in settings order, and each takes its Id from the setting's
            // Type.
            CreateCursorList(oscilloscopeSetting.CursorList, ChannelList, IOChannelList);

            // Diffは値が設定されていないので表示しないようにする
            CursorDiff = CreateCursor(ChannelList, IOChannelList, String.Empty);

            // Max and Min show this language text when they have no value, whereas Diff shows an
            // empty string.
            string invalidDisplayValue = LanguageXmlSettings.getValue("oscCursorNoData");
            CursorMax = CreateCursor(ChannelList, IOChannelList, invalidDisplayValue);
            CursorMin = CreateCursor(ChannelList, IOChannelList, invalidDisplayValue);

            // カーソル表示CH一覧作成
            CreateCursorChannelList(ChannelList);

            // IO_カーソル表示CH一覧作成
            CreateIOCursorChannelList(IOChannelList);

            
        }

        #endregion

        /// <summary>
        /// 別スレッドで更新がされた場合に表示を反映させる
        /// </summary>
        public void Update(List<ChannelSettingViewModel> channelList, ZalroRo.Service.IOData.Oscilloscope.OscilloscopeData oscData) {
            // カーソル位置を表示用データに反映する
            if (oscData != null && oscData.CursorInfosSpecified) {
                // カーソル情報があればそれをもとに更新
                cursorAttributeSpecified = oscData.CursorInfosSpecified;
                // Cursor infos map to CursorList by position, so there must be no more infos than
                // cursors. Cursors beyond the info count receive neither channel data nor a new
                // position in this branch.
                for (int i = 0; i < oscData.CursorInfos.Count; i++) {
                    // Channel data is refreshed before the position is applied.
                    CursorList[i].Update(channelList);
                    CursorList[i].UpdateCursor(oscData.CursorInfos[i]);
                }
            } else {
                // カーソルが0の時の初期表示用
                for (int i = 0; i < CursorList.Count; i++) {
                    CursorList[i].Update(channelList);
                }
            }

            // The summary rows are refreshed in both branches.
            CursorDiff.Update(channelList);
            CursorMax.Update(channelList);
            CursorMin.Update(channelList);
        }

        /// <summary>
        /// Hides and deselects every cursor, then recomputes the summary rows and waveform channel
        /// checks. Afterwards it notifies the view and turns synchronization off.
        /// </summary>
        public void ClearCursor() {
            foreach (CursorViewItemList cursor in CursorList) {
                cursor.IsSelected = false;
                cursor.IsValid = false;
            }

            UpdateCursorIsValid();
            UpdateChannelIsValid();

            RaisePropertyChanged(() => CursorList);
            RaisePropertyChanged(() => IsValid);

            // Done last so the setter's AND sees every cursor already invalid, and the view is
            // notified.
            IsSynchronized = false;
        }

        public void CalcCursorIndexRange(out int minIndex, out int maxIndex) {
            // Example: cursor indices 120 and 40 give 40 and 120. With no cursors the results stay
            // int.MaxValue and -1, which marks an empty range.
            minIndex = int.MaxValue;
            maxIndex = -1;
            foreach (var cursor in CursorList) {
                int i = cursor.Index;
                minIndex = Math.Min(minIndex, i);
                maxIndex = Math.Max(maxIndex, i);
            }
        }


        #region Private Method

        /// <summary>
        /// カーソルリスト作成
        /// </summary>
        /// <param name="cursorList">カーソル数分のリスト</param>
        /// <param name="channelList">データ表示に使用するチャンネル</param>
        private void CreateCursorList(List<DataEditingSofwareWindowSettingsOscilloscope.Cursor> cursorList,
            List<ChannelSettingViewModel> channelList) {

            // Replaces any earlier cursors rather than appending to them.
            CursorList.Clear();
            foreach (DataEditingSofwareWindowSettingsOscilloscope.Cursor c in cursorList) {

                // カーソルオブジェクト作成
                CursorViewItemList cursor = CreateCursor(channelList, string.Empty);
                cursor.Id = c.Type;
                CursorList.Add(cursor);
            }
        }

        /// <summary>
        /// Builds a cursor bound to channelList only; its IOChannelList is left unset.
        /// </summary>
        private CursorViewItemList CreateCursor(List<ChannelSettingViewModel> channelList, string invalidDisplayValue) {
            CursorViewItemList cursor = new CursorViewItemList();
            cursor.ChannelList = channelList;
            cursor.InvalidDisplayValue = invalidDisplayValue;
            // Both properties are assigned before Initialize(null) is called.
            cursor.Initialize(null);

            return cursor;
        }

        private void CreateCursorChannelList(List<ChannelSettingViewModel> channelList) {
            CursorChannelList.Clear();
            foreach (var channel in channelList) {
                CursorChannelViewItem item = new CursorChannelViewItem();
                item.Id = channel.Id;
                // One unchecked entry per channel, in the same order and with the same Id, so a
                // command index equals a channel position.
                item.IsValid = false;

                CursorChannelList.Add(item);
            }
        }
        #region added code for IO channels

        /// <summary>
        /// カーソルリスト作成
        /// </summary>
        /// <param name="cursorList">カーソル数分のリスト</param>
        /// <param name="channelList">データ表示に使用するチャンネル</param>
        private void CreateCursorList(List<DataEditingSofwareWindowSettingsOscilloscope.Cursor> cursorList,
            List<ChannelSettingViewModel> channelList, List<ChannelSettingViewModel> iochannelList)
        {

            CursorList.Clear();
            foreach (DataEditingSofwareWindowSettingsOscilloscope.Cursor c in cursorList)
            {

                // カーソルオブジェクト作成
                CursorViewItemList cursor = CreateCursor(channelList, iochannelList, string.Empty);
                cursor.Id = c.Type;
                CursorList.Add(cursor);
            }
        }

        /// <summary>
        /// Same as the two-list overload but also binds the IO list; OnInitialize uses this one.
        /// </summary>
        private CursorViewItemList CreateCursor(List<ChannelSettingViewModel> channelList, List<ChannelSettingViewModel> iochannelList, string invalidDisplayValue)
        {
            CursorViewItemList cursor = new CursorViewItemList();
            cursor.ChannelList = channelList;
            cursor.IOChannelList = iochannelList;
            cursor.InvalidDisplayValue = invalidDisplayValue;
            cursor.Initialize(null);

            return cursor;
        }
        private void CreateIOCursorChannelList(List<ChannelSettingViewModel> channelList)
        {
            // Mirrors CreateCursorChannelList for the IO channels and likewise replaces earlier
            // entries.
            CursorIOChannelList.Clear();
            foreach (var channel in channelList)
            {
                CursorChannelViewItem item = new CursorChannelViewItem();
                item.Id = channel.Id;
                item.IsValid = false;

                CursorIOChannelList.Add(item);
            }
        }
        #endregion
        private void UpdateCursor() {
            // Raised with null content, so the notification carries no data of its own.
            updateCursorRequest_.Raise(null);
        }
        #endregion
    }
}
