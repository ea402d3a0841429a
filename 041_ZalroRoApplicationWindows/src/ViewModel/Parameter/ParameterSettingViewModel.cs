/*
 * Backs the parameter list window. It exposes the rows of a ParameterSettingDataSet, tracks the
 * selected row and its index, and asks the view to scroll to a row through an interaction request.
 * It also opens and closes the find window. The find view model sits in a static field, so all
 * parameter setting windows share one find window; opening it from another window closes the old
 * one and creates one bound to the caller. The find window calls SelectAndScrollParameter to move
 * the selection.
 */
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Input;

using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;

using ZalroRo.Application.Data;

namespace ZalroRo.Application.Windows.ViewModel.Parameter
{
    /// <summary>
    /// パラメータ設定画面のViewModel
    /// <para>作成日： 2014/10/17</para>
    /// <para>バージョン：5.1.0.014</para>
    /// </summary>
    public class ParameterSettingViewModel : ViewModelBase
    {
        #region Property

        /// <summary>
        /// パラメータ設定一覧のデータソース
        /// </summary>
        private ParameterSettingDataSet paramData_;

        /// <summary>
        /// 選択中のパラメータ設定
        /// </summary>
        private ParameterSettingDataSet.DataGridItem selectedParameter_;

        /// <summary>
        /// パラメータ設定一覧データグリッド情報を作します。
        /// <para>作成日： 2014/10/17</para>
        /// </summary>
        public ObservableCollection<ParameterSettingDataSet.DataGridItem> ParameterItems
        {
            get
            {
                // Read from the data set on every access; no copy is held here.
                return paramData_.DataGridViewList;
            }
        }

        /// <summary>
        /// 選択中のパラメータ設定を取得または設定します。
        /// <para>作成日： 2014/10/21</para>
        /// </summary>
        public ParameterSettingDataSet.DataGridItem SelectedParameter
        {
            get { return selectedParameter_; }
            set
            {
                // The notification is raised even when the same row is assigned again.
                selectedParameter_ = value;
                RaisePropertyChanged(() => SelectedParameter);
            }
        }

        /// <summary>
        /// パラメータ設定一覧での選択中のパラメータ設定インデックスを取得します。
        /// <para>作成日： 2014/10/21</para>
        /// </summary>
        public int SelectedIndex
        {
            get
            {
                // Returns -1 when there is no list or no selection; IndexOf also gives -1 when the
                // selected row is not in the list. The find commands treat -1 as having no
                // selection.
                if (this.ParameterItems == null || SelectedParameter == null)
                {
                    return -1;
                }
                return this.ParameterItems.IndexOf(SelectedParameter);
            }
        }

        /// <summary>
        /// 検索画面を開くための制御用プロパティです。
        /// </summary>
        public IInteractionRequest OpenParamSearchRequest
        {
            get
            {
                if (openParamSearchRequest_ == null)
                {
                    // Created on first read. OpenParameterSearch raises through the field, so this
                    // getter must have been read before the search command runs.
                    openParamSearchRequest_ = new InteractionRequest<Common.Mvvm.Interactivity.InteractionRequest.OpenNewWindowNotification>();
                }
                return openParamSearchRequest_;
            }
        }
        private InteractionRequest<Common.Mvvm.Interactivity.InteractionRequest.OpenNewWindowNotification> openParamSearchRequest_;

        /// <summary>
        /// スクロール要求の制御用プロパティです。
        /// <para>作成日： 2014/10/21</para>
        /// </summary>
        public IInteractionRequest ScrollDataGridRequest
        {
            get
            {
                if (scrollDataGridRequest_ == null)
                {
                    // SelectAndScrollParameter raises through the field as well, so this getter
                    // must have been read before the first search hit.
                    scrollDataGridRequest_ = new InteractionRequest<Common.Mvvm.Interactivity.InteractionRequest.ScrollDataGridNotification>();
                }
                return scrollDataGridRequest_;
            }
        }
        private InteractionRequest<Common.Mvvm.Interactivity.InteractionRequest.ScrollDataGridNotification> scrollDataGridRequest_;

        #endregion

        #region Command

        /// <summary>
        /// 項目名検索画面表示コマンドを取得または設定します。
        /// <para>作成日： 2014/10/21</para>
        /// </summary>
        public ICommand SearchCommand
        {
            get
            {
                if (searchCommand_ == null)
                {
                    searchCommand_ = new DelegateCommand(OpenParameterSearch);
                }
                return searchCommand_;
            }
        }
        private DelegateCommand searchCommand_;

        /// <summary>
        /// 項目名検索画面表示を呼び出します。
        /// <para>作成日： 2014/10/21</para>
        /// </summary>
        private void OpenParameterSearch()
        {
            // 検索画面未生成でアクティブ化での表示したい場合には新規生成
            if (searchVm_ == null)
            {
                // No find window exists yet, so one is created for this window and opened below.
                searchVm_ = new ParameterSearchViewModel(this);
            }
            else if (!searchVm_.IsSameParameter(this))
            {
                // 自分以外の画面の場合には先に閉じてから生成
                searchVm_.CloseCommand.Execute(null);
                // The shared find window belongs to another setting window or has already been
                // uninitialized, so it is closed and replaced by one bound to this window.
                searchVm_ = new ParameterSearchViewModel(this);
            }
            else 
            {
                // 自分の画面の場合にはアクティブ化
                searchVm_.Activate();
                // The find window is already open for this window, so it is only activated and no
                // second window is opened.
                return;
            }

            // The find view model is passed to the view as the notification's DataContext.
            Common.Mvvm.Interactivity.InteractionRequest.OpenNewWindowNotification notification = new Common.Mvvm.Interactivity.InteractionRequest.OpenNewWindowNotification();
            notification.DataContext = searchVm_;
            this.openParamSearchRequest_.Raise(notification);
        }

        /// <summary>
        /// 項目名検索画面終了コマンドを取得または設定します。
        /// <para>作成日： 2014/10/21</para>
        /// </summary>
        public ICommand SearchEndCommand
        {
            get
            {
                if (searchEndCommand_ == null)
                {
                    searchEndCommand_ = new DelegateCommand(CloseParameterSearch);
                }
                return searchEndCommand_;
            }
        }
        private DelegateCommand searchEndCommand_;

        /// <summary>
        /// Static, so every instance of this class shares it; it keeps the last find view model
        /// even after that window has closed.
        /// </summary>
        private static ParameterSearchViewModel searchVm_;

        /// <summary>
        ///  検索画面を閉じます。
        /// <para>作成日： 2014/10/21</para>
        /// </summary>
        private void CloseParameterSearch()
        {
            if (searchVm_ != null)
            {
                // Because the field is shared, this closes the find window no matter which setting
                // window opened it.
                searchVm_.CloseCommand.Execute(null);
            }
        }

        #endregion

        #region Constructor

        /// <summary>
        /// パラメータ設定画面のViewModelクラスの新しいインスタンスを初期化します。
        /// </summary>
        /// <param name="paramData">データソースのパラメータ設定一覧</param>
        public ParameterSettingViewModel(ParameterSettingDataSet paramData)
        {
            paramData_ = paramData;
        }

        #endregion

        #region Method

        /// <summary>
        /// 指定パラメータを選択して、ビューの画面位置を移動します。
        /// <para>作成日： 2014/10/21</para>
        /// </summary>
        /// <param name="item">パラメータ設定一覧 データグリッド情報</param>
        public void SelectAndScrollParameter(ParameterSettingDataSet.DataGridItem item)
        {
            // Setting the property first raises its change notification; the scroll request then
            // carries the same row.
            SelectedParameter = item;

            Common.Mvvm.Interactivity.InteractionRequest.ScrollDataGridNotification notification = new Common.Mvvm.Interactivity.InteractionRequest.ScrollDataGridNotification();
            notification.ToItem = SelectedParameter;
            scrollDataGridRequest_.Raise(notification);
        }
        #endregion
    }
}
