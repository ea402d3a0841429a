/*
 * Drives the find window that belongs to one parameter setting view model. The previous and next
 * commands walk that view model's ParameterItems in a circle from the current selection. The first
 * row whose normalized name contains the normalized search text is selected, scrolled into view,
 * and this window is activated; if no row matches, an information message is shown. OnUninitialize
 * drops the reference to the setting view model, after which IsSameParameter is false for any
 * non-null argument.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Input;

using Microsoft.Practices.Prism.Commands;

using ZalroRo.Application.Data;
using ZalroRo.Common.Mvvm.Interactivity.InteractionRequest;
using ZalroRo.Common.Mvvm.ViewModel;
using ZalroRo.Resource.Language;

namespace ZalroRo.Application.Windows.ViewModel.Parameter
{
    /// <summary>
    /// パラメータ設定 検索画面のViewModel
    /// <para>作成日： 2014/10/21</para>
    /// <para>バージョン：5.1.0.014</para>
    /// </summary>
    public class ParameterSearchViewModel : ViewModelBase
    {
        #region Property

        /// <summary>
        /// パラメータ設定画面のViewModel
        /// </summary>
        private ParameterSettingViewModel paramVm_;

        #endregion

        /// <summary>
        /// 検索テキストを前に移動コマンドを取得または設定します。
        /// <para>作成日： 2014/10/21</para>
        /// <para>バージョン：5.1.0.014</para>
        /// </summary>
        public ICommand SearchPreviousCommand
        {
            get
            {
                if (searchPreviousCommand_ == null)
                {
                    searchPreviousCommand_ = new DelegateCommand<string>(SearchPrevious);
                }
                return searchPreviousCommand_;
            }
        }
        private DelegateCommand<string> searchPreviousCommand_;

        /// <summary>
        /// 前に移動させます。
        /// <para>作成日： 2014/10/21</para>
        /// </summary>
        /// <param name="text">項目名検索テキスト</param>
        private void SearchPrevious(string text)
        {
            // Searches backwards with wrap-around: first the rows above the selection, then from
            // the last row down to the selection itself. With 5 rows and row 2 selected, the order
            // is 1, 0, 4, 3, 2.
            ObservableCollection<ParameterSettingDataSet.DataGridItem> paramList = paramVm_.ParameterItems;
            int selectedIndex = paramVm_.SelectedIndex;
            // With no selection (-1), the first loop is empty and the second loop scans every row
            // from the last to the first.
            if (selectedIndex < 0) selectedIndex = 0;

            // 選択している行以前を検索
            for (int i = selectedIndex - 1; 0 <= i; i--)
            {
                // MatchParameter selects the row itself when it matches, so all that is left is to
                // stop.
                if (MatchParameter(paramList[i], text)) return;
            }

            // 以降を検索
            for (int i = paramList.Count - 1; selectedIndex <= i; i--)
            {
                if (MatchParameter(paramList[i], text)) return;
            }

            // 見つからなかったことをメッセージで通知
            ShowNotFoundMessage();
        }

        /// <summary>
        /// 検索テキストを次に移動コマンドを取得または設定します。
        /// <para>作成日： 2014/10/21</para>
        /// <para>バージョン：5.1.0.014</para>
        /// </summary>
        public ICommand SearchNextCommand
        {
            get
            {
                if (searchNextCommand_ == null)
                {
                    searchNextCommand_ = new DelegateCommand<string>(SearchNext);
                }
                return searchNextCommand_;
            }
        }
        private DelegateCommand<string> searchNextCommand_;

        /// <summary>
        /// 次に移動させます。
        /// <para>作成日： 2014/10/21</para>
        /// </summary>
        /// <param name="text">項目名検索テキスト</param>
        private void SearchNext(string text)
        {
            ObservableCollection<ParameterSettingDataSet.DataGridItem> paramList = paramVm_.ParameterItems;
            // With 5 rows and row 2 selected, the order is 3, 4, 0, 1, 2. With no selection (-1),
            // the first loop scans all rows and the second loop is empty.
            int selectedIndex = paramVm_.SelectedIndex;

            // 次以降を検索
            for (int i = selectedIndex + 1; i < paramList.Count; i++)
            {
                if (MatchParameter(paramList[i], text)) return;
            }

            // 先頭以前を検索
            for (int i = 0; i <= selectedIndex; i++)
            {
                // The selected row is checked last, so it is found again only when no other row
                // matches.
                if (MatchParameter(paramList[i], text)) return;
            }

            // 見つからなかったことをメッセージで通知
            ShowNotFoundMessage();
        }

        #region Constructor

        /// <summary>
        /// パラメータ設定 検索画面のViewModelクラスの新しいインスタンスを初期化します。
        /// </summary>
        /// <param name="paramVm">パラメータ設定画面のViewModel</param>
        public ParameterSearchViewModel(ParameterSettingViewModel paramVm)
        {
            paramVm_ = paramVm;
        }
        #endregion

        #region Method

        /// <summary>
        /// 終了時の処理を行います。
        /// </summary>
        /// <param name="parameter">画面クローズ</param>
        protected override void OnUninitialize(object parameter)
        {
            base.OnUninitialize(parameter);
            // 終了時にパラメータ設定画面のViewModelへの参照を消す
            this.paramVm_ = null;
        }

        /// <summary>
        /// 検索画面自体が引数のパラメータ設定画面用であるかどうかを判定します
        /// <para>作成日： 2014/10/21</para>
        /// </summary>
        /// <param name="paramVm">パラメータ設定画面のViewModel</param>
        /// <returns>検索画面自体が引数のパラメータ設定画面用であるかの判定結果</returns>
        public bool IsSameParameter(ParameterSettingViewModel paramVm)
        {
            // Compares references. ParameterSettingViewModel uses the result to decide between
            // activating this window and replacing it.
            return (this.paramVm_ == paramVm);
        }

        /// <summary>
        /// 指定のパラメータが検索テキストにヒットしているかを判定します
        /// <para>作成日： 2014/10/21</para>
        /// </summary>
        /// <param name="item">パラメータ設定一覧 データグリッド情報</param>
        /// <param name="text">項目名検索テキスト</param>
        /// <returns>指定のパラメータが検索テキストにヒットしているかの判定結果</returns>
        private bool MatchParameter(ParameterSettingDataSet.DataGridItem item,string text)
        {
            // Both sides go through the same normalization, so the comparison ignores case,
            // leading and trailing whitespace, and line breaks inside the name.
            string paramName = ConvertToComparativeName(item.Name);
            text = ConvertToComparativeName(text);
            // An empty search text matches only rows whose normalized name is also empty.
            // Otherwise the normalized text may occur anywhere in the normalized name, so "gain"
            // matches "Position Loop Gain".
            bool isEmptyText = string.IsNullOrEmpty(text);

            // 比較項目が共通しているか
            bool isMatched = ((isEmptyText && string.IsNullOrEmpty(paramName))
                           || (!isEmptyText && paramName.Contains(text)));
            if (isMatched)
            {
                // 項目が一致した場合、その項目を選択して画面をアクティブに
                this.paramVm_.SelectAndScrollParameter(item);
                // Activation comes after the row has been selected and scrolled in the setting
                // window.
                this.Activate();
            }

            return isMatched;
        }

        /// <summary>
        /// 比較のために名称を変換します
        /// </summary>
        /// <param name="paramName">変換するパラメータ名</param>
        /// <returns>変換後データ</returns>
        private string ConvertToComparativeName(string paramName)
        {
            // Each line break (Environment.NewLine), together with any whitespace around it, is
            // replaced by one space for en-US and removed for other languages. For example, "Speed
            // \r\n Gain" becomes "speed gain" for en-US and "speedgain" otherwise.
            string valueSeparator = string.Empty;
            // 英語の場合、文中の不連続スペースを一つに統合する（名称に合わせて特殊処理）
            if (LanguageResource.Instance.CurrentLanguage.ResourceName == "en-US")
            {
                valueSeparator = " ";
            }
            // Whitespace that is not next to a line break is kept, so a double space inside one
            // line must also appear in the search text.
            var match = new Regex(string.Format(@"\s*{0}\s*", Environment.NewLine));
            return match.Replace(paramName.ToLower().Trim(), valueSeparator);    // 優先度下位：全角・半角・タブ・改行入りの文字列を統合して検索値を取る
        }
        
        /// <summary>
        /// 見つからなかったことをメッセージで通知します
        /// </summary>
        private void ShowNotFoundMessage()
        {
            // Uses the ViewModelBase overload, which looks the text up by key and shows it with an
            // OK button and an information icon.
            ShowMessage(MessageBoxButton.OK, MessageBoxImage.Information, "paramSearchNotFoundMessage");
        }

        #endregion
    }
}
