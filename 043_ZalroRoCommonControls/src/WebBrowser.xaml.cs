/*
 * Wraps the WPF browser with its own back/forward history, keyword highlighting and jumps to named
 * anchors. historyUrl_ and historyIndex_ hold the history, and AddHistory, GoBack and GoForward
 * change them and save each page's scroll offsets. Browser_LoadCompleted adds an entry or restores
 * offsets once a load ends. isProcessed_ marks loads started by Navigate, GoBack or GoForward, and
 * isOutsideLoad_ marks the anchor overload of Navigate, so the handlers pick the right path.
 * SearchKeyword highlights every hit and records original colours, whose count the next/previous
 * selection methods use as the hit count.
 */
using mshtml;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Navigation;

namespace ZalroRo.Common.Controls
{
    /// <summary>
    /// ブラウザコントロール
    /// </summary>
    /// <remarks>UIとは別スレッドから操作を行う場合は、Dispatcherから呼ぶなどの制御を行う様にして下さい。</remarks>
    public partial class WebBrowser : UserControl
    {
        #region 定義

        /// <summary>
        /// 履歴
        /// </summary>
        private class HistoryUrl
        {
            /// <summary>
            /// 履歴URL
            /// </summary>
            private Uri urlUri_;

            /// <summary>
            /// 履歴URL
            /// </summary>
            public Uri UrlUri
            {
                get
                {
                    return this.urlUri_;
                }
            }

            /// <summary>
            /// スクロール左位置
            /// </summary>
            public int ScrollLeft
            {
                get;
                private set;
            }

            /// <summary>
            /// スクロール上位置
            /// </summary>
            public int ScrollTop
            {
                get;
                private set;
            }

            /// <summary>
            /// コンストラクタ
            /// </summary>
            /// <param name="url">URL</param>
            public HistoryUrl(string url)
            {
                // A relative or malformed string throws here, so AddHistory adds no entry and does
                // not move the index.
                this.urlUri_ = new Uri(url);
            }

            /// <summary>
            /// スクロール位置を設定する
            /// </summary>
            /// <param name="scrollLeft">左のスクロール位置</param>
            /// <param name="scrollTop">上のスクロール位置</param>
            public void SetScrollPos(int scrollLeft, int scrollTop)
            {
                // Scroll values start at 0,0, so a fresh entry restores to the top of the page.
                this.ScrollLeft = scrollLeft;
                this.ScrollTop = scrollTop;
            }
        }

        #endregion

        #region フィールド

        /// <summary>
        /// 検索キーワード
        /// </summary>
        private string searchKeyword_;

        /// <summary>
        /// 検索処理中フラグ
        /// </summary>
        private bool isProcessed_ = false;

        /// <summary>
        /// 外部からの読込み中フラグ
        /// </summary>
        private bool isOutsideLoad_ = false;

        /// <summary>
        /// 検索状態保持
        /// </summary>
        private List<string> originalBackgroundColors_ = new List<string>();

        /// <summary>
        /// 検索選択キーワードインデックス
        /// </summary>
        private int selectedKeyword_ = -1;

        /// <summary>
        /// 履歴URL
        /// </summary>
        private List<HistoryUrl> historyUrl_ = new List<HistoryUrl>();

        /// <summary>
        /// 履歴インデックス
        /// </summary>
        private int historyIndex_ = -1;

        /// <summary>
        /// ドキュメントパス
        /// </summary>
        private string documentPath_ = "";

        /// <summary>
        /// リンク名
        /// </summary>
        private string linkName_ = "";

        /// <summary>
        /// 見つからなかったとき用の文字列
        /// </summary>
        private string ALARM_NOT_FOUND = "";

        /// <summary>
        /// タイトル用
        /// </summary>
        private string TITLE = "";
        #endregion

        #region プロパティ
        /// <summary>
        /// 戻る可能か否かを取得、設定する
        /// </summary>
        public bool CanGoBack
        {
            get
            {
                // Computed from the history, not read from the dependency property; the setter
                // only feeds bindings through CanGoBackProperty.
                return this.historyIndex_ > 0;
            }
            set
            {
                SetValue(CanGoBackProperty, value);
            }
        }

        /// <summary>
        /// 次へ可能か否かを取得、設定する
        /// </summary>
        public bool CanGoForward
        {
            get
            {
                // With empty history both sides are -1, so this is false; with 3 entries at index
                // 1 both this and CanGoBack are true.
                return this.historyIndex_ != this.historyUrl_.Count - 1;
            }
            set
            {
                SetValue(CanGoForwardProperty, value);
            }
        }

        /// <summary>
        /// 「戻る」可能か否かの依存関係プロパティ
        /// </summary>
        public static readonly DependencyProperty CanGoBackProperty =
            DependencyProperty.Register("CanGoBack", typeof(bool), typeof(WebBrowser), new PropertyMetadata(false));

        /// <summary>
        /// 「次へ」可能か否かの依存関係プロパティ
        /// </summary>
        public static readonly DependencyProperty CanGoForwardProperty =
            DependencyProperty.Register("CanGoForward", typeof(bool), typeof(WebBrowser), new PropertyMetadata(false));
        #endregion

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public WebBrowser()
        {
            InitializeComponent();
        }

        #region イベントハンドラ
        /// <summary>
        /// ブラウザの読み込み完了イベント
        /// </summary>
        /// <param name="sender">イベント発生オブジェクト</param>
        /// <param name="e">ナビゲーションイベント引数</param>
        private void Browser_LoadCompleted(object sender, NavigationEventArgs e)
        {
            // Anchor jump from the second Navigate overload: history is added only if an anchor
            // with the wanted name exists.
            if (isOutsideLoad_)
            {
                // i counts anchors checked, so it equals links.length only when the loop ends
                // without a match; with 5 anchors and no "_3", i reaches 5.
                int i = 0;
                IHTMLElementCollection links = (Browser.Document as HTMLDocument).getElementsByTagName("a");
                foreach (IHTMLElement link in links)
                {
                    if ((string)link.getAttribute("name") == linkName_)
                    {
                        AddHistory(documentPath_ + "#" + linkName_);
                        break;
                    }
                    i++;
                }
                if (i == links.length)
                {
                    MessageBox.Show(ALARM_NOT_FOUND, TITLE, MessageBoxButton.OK, MessageBoxImage.Asterisk);
                    RemoveSelection();
                    ScrollToTop();
                }
                isOutsideLoad_ = false;
            }
            else if (!isProcessed_)
            {
                // Loads not started by this control's methods, such as link clicks inside the
                // page, are recorded here.
                AddHistory(Browser.Source.ToString());
            }
            else
            {
                if (0 < historyUrl_.Count)
                {
                    // GoBack and GoForward have already moved historyIndex_ after starting the
                    // navigation, so this restores the offsets saved for the page being shown;
                    // Navigate(string) restores its new entry's 0,0.
                    HistoryUrl history = historyUrl_[historyIndex_];
                    BrowserScroll(history.ScrollLeft, history.ScrollTop);
                }
                // Clearing the flag lets the next user-driven load add history again.
                isProcessed_ = false;
            }

            UpdateCanGoProperty();
        }

        /// <summary>
        /// 画面キー押下時イベントハンドラ
        /// </summary>
        /// <param name="sender">イベント発生オブジェクト</param>
        /// <param name="e">キーイベント引数</param>
        /// <remarks>PreviewKeyDownイベント用</remarks>
        private void Browser_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Control plus one of these keys is marked handled in the tunnelling preview so it
            // never reaches the hosted page; all other keys pass through.
            if ((Keyboard.Modifiers & ModifierKeys.Control) != 0)
            {
                switch (e.Key)
                {
                    case Key.N:
                    case Key.O:
                    case Key.P:
                    case Key.F:
                    case Key.Back:
                        e.Handled = true;
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// ブラウザのナビゲーション処理中イベント
        /// </summary>
        /// <param name="sender">イベント発生オブジェクト</param>
        /// <param name="e">ナビゲーションイベント引数</param>
        private void Browser_Navigating(object sender, NavigatingCancelEventArgs e)
        {
            // For a navigation the control did not start, saves the outgoing page's scroll into
            // its entry; its own methods save it themselves before setting isProcessed_.
            if (0 < historyUrl_.Count && !isProcessed_)
            {
                SetScrollPos(historyUrl_[historyIndex_]);
            }
        }
        #endregion

        #region メソッド
        /// <summary>
        /// ドキュメントのパスからWebページを開く
        /// </summary>
        /// <param name="documentPath">ドキュメントのパス</param>
        public void Navigate(string documentPath)
        {
            if (!string.IsNullOrEmpty(documentPath))
            {
                try
                {
                    // A path that is not an absolute URI throws here, before the history changes,
                    // and is skipped.
                    Uri documentUri = new Uri(documentPath);
                    // History is added before the flag is set, so LoadCompleted does not add a
                    // second entry and only restores the new entry's scroll.
                    AddHistory(documentPath);
                    isProcessed_ = true;
                    Browser.Navigate(documentUri);
                }
                catch
                {
                    // 処理継続
                }
            }
        }

        /// <summary>
        /// ドキュメントのパスからWebページを開く
        /// </summary>
        /// <param name="documentPath">ドキュメントのパス</param>
        /// <param name="number">スクロール(selectIndex)</param>
        public void Navigate(string documentPath, string number, string message, string title)
        {
            isOutsideLoad_ = true;
            ALARM_NOT_FOUND = message;
            TITLE = title;
            documentPath_ = documentPath;
            // Example: number "3" gives the link name "_3" and the target URL documentPath#_3;
            // LoadCompleted compares anchor names with this value.
            linkName_ = "_" + number;

            if (!string.IsNullOrEmpty(documentPath))
            {
                try
                {
                    // History is not touched here; Browser_LoadCompleted adds it only when the
                    // anchor is found.
                    Browser.Navigate(new Uri(documentPath + "#_" + number));
                }
                catch
                {
                    // 処理継続
                }
            }
        }

        /// <summary>
        /// 検索キーワード
        /// </summary>
        /// <param name="keyword">検索キーワード</param>
        /// <param name="color">背景色</param>
        /// <returns>検索ヒット数</returns>
        public int SearchKeyword(string keyword, string color = "YELLOW")
        {
            // Earlier highlights are undone first, using the colours stored by the previous
            // search.
            RestoreBackgroundColor(searchKeyword_);
            this.selectedKeyword_ = -1;

            if (string.IsNullOrEmpty(keyword))
            {
                return 0;
            }
            int i = 0; // 検索ヒット数

            IHTMLDocument2 doc2 = Browser.Document as IHTMLDocument2;
            if (doc2 == null)
            {
                return 0;
            }
            IHTMLBodyElement body = (IHTMLBodyElement)doc2.body;
            IHTMLTxtRange textRange = body.createTextRange();
            // Each pass finds the next hit after the range, which the collapse below moves to the
            // end of the previous hit.
            while (textRange.findText(keyword, 1))
            {
                // One colour is stored per hit in document order, so RestoreBackgroundColor can
                // put them back by position.
                IHTMLElement2 element = (IHTMLElement2)textRange.parentElement();
                // 検索ハイライトの状態保持
                originalBackgroundColors_.Add(element.currentStyle.backgroundColor);
                // 検索キーワードの背景色指定
                textRange.execCommand("BackColor", false, color);
                // Collapsing to the end makes the next findText start after this hit; without it
                // the same text would be found again.
                textRange.collapse(false);

                i++;
            }
            this.searchKeyword_ = keyword;
            return i;
        }

        /// <summary>
        /// 次へ進める
        /// </summary>
        public void GoForword()
        {
            // Saves the current page's scroll, starts the load, then moves the index; if the
            // navigation throws, the index stays and the flag is cleared.
            if (CanGoForward)
            {
                isProcessed_ = true;
                try
                {
                    SetScrollPos(historyUrl_[historyIndex_]);
                    Browser.Navigate(historyUrl_[historyIndex_ + 1].UrlUri);
                    historyIndex_++;
                }
                catch
                {
                    isProcessed_ = false;
                }
            }
        }

        /// <summary>
        /// 前へ戻る
        /// </summary>
        public void GoBack()
        {
            if (CanGoBack)
            {
                // Set before navigating so Browser_Navigating does not save over the offsets and
                // Browser_LoadCompleted restores them.
                isProcessed_ = true;
                try
                {
                    SetScrollPos(historyUrl_[historyIndex_]);
                    Browser.Navigate(historyUrl_[historyIndex_ - 1].UrlUri);
                    historyIndex_--;
                }
                catch
                {
                    isProcessed_ = false;
                }
            }
        }

        /// <summary>
        /// 検索キーワードを背景色を戻す
        /// </summary>
        /// <param name="keyword"></param>
        private void RestoreBackgroundColor(string keyword)
        {
            IHTMLDocument2 document = Browser.Document as IHTMLDocument2;
            if (document == null)
            {
                originalBackgroundColors_.Clear();
                return;
            }
            IHTMLBodyElement body = (IHTMLBodyElement)document.body;
            IHTMLTxtRange textRange = body.createTextRange();
            int i = 0;
            // The count check comes first, so with nothing stored findText is never called, even
            // with a null keyword; colour i goes back to hit i.
            while (i < originalBackgroundColors_.Count && textRange.findText(keyword, 1))
            {
                textRange.parentElement();

                textRange.execCommand("BackColor", false, originalBackgroundColors_[i]);

                textRange.collapse(false);
                i++;
            }
            // Cleared in every case, so a later search starts with an empty list.
            originalBackgroundColors_.Clear();
        }

        /// <summary>
        /// 履歴を追加する
        /// </summary>
        /// <param name="documentPath">ドキュメントのパス</param>
        private void AddHistory(string documentPath)
        {
            if (historyUrl_.Count != 0)
            {
                // Drops entries after the current one before appending. With 4 entries at index 1,
                // cutCount is 2, entries 2 and 3 go, the new one lands at 2.
                int cutCount = historyUrl_.Count - (historyIndex_ + 1);
                if (cutCount != 0)
                {
                    historyUrl_.RemoveRange((historyIndex_ + 1), cutCount);
                }
            }

            historyUrl_.Add(new HistoryUrl(documentPath));
            // Starting from -1, the first entry gets index 0, and the index always ends on the
            // appended entry.
            historyIndex_++;
        }

        /// <summary>
        /// 履歴の戻る/次へ移動可能判定を行い、プロパティを更新する
        /// </summary>
        private void UpdateCanGoProperty()
        {
            // Pushes the computed values into the dependency properties so bound controls refresh.
            CanGoBack = (historyIndex_ > 0);
            CanGoForward = (historyIndex_ != historyUrl_.Count - 1);
        }

        /// <summary>
        /// 検索キーワードの選択
        /// </summary>
        /// <param name="selectIndex">選択するキーワードのインデックス</param>
        /// <returns>選択したキーワードのインデックス</returns>
        public int SelectKeyword(int selectIndex)
        {
            if (string.IsNullOrEmpty(searchKeyword_))
            {
                return this.selectedKeyword_;
            }
            IHTMLBodyElement body = (IHTMLBodyElement)((IHTMLDocument2)Browser.Document).body;
            this.selectedKeyword_ = -1;

            int i = 0;
            IHTMLTxtRange textRange = body.createTextRange();

            // Hits are counted from the document start; if selectIndex is beyond the last hit,
            // nothing is selected and -1 is returned.
            while (textRange.findText(searchKeyword_, 1))
            {
                if (i == selectIndex)
                {
                    textRange.select();
                    textRange.scrollIntoView(false);
                    this.selectedKeyword_ = selectIndex;
                    break;
                }
                textRange.collapse(false);
                i++;
            }
            return this.selectedKeyword_;
        }

        /// <summary>
        /// 次の検索ヒットを選択する
        /// </summary>
        /// <returns>選択したキーワードのインデックス</returns>
        public int SelectNextKeyword()
        {
            int selectIndex = 0;
            // The stored colour count stands in for the hit count. With 3 hits, successive calls
            // select 0, 1, 2, then return -1 and keep the last selection.
            if (selectedKeyword_ < originalBackgroundColors_.Count - 1)
            {
                if (selectedKeyword_ < 0)
                {
                    // 新規検索の場合最初を選択
                    selectIndex = 0;
                }
                else
                {
                    selectIndex = selectedKeyword_ + 1;
                }
            }
            else
            {
                // 最後まで検索されている場合は選択しない
                return -1;
            }
            return SelectKeyword(selectIndex);
        }

        /// <summary>
        /// 前の検索ヒットを選択する
        /// </summary>
        /// <returns>選択したキーワードのインデックス</returns>
        public int SelectPrevKeyword()
        {
            int selectIndex = 0;
            // With 3 hits a fresh search starts at 2; from 0 it returns -1 without changing the
            // selection.
            if (0 <= selectedKeyword_)
            {
                if (selectedKeyword_ == 0)
                {
                    return -1;
                }
                selectIndex = selectedKeyword_ - 1;
            }
            else
            {
                // 新規検索の場合最後を選択
                selectIndex = originalBackgroundColors_.Count - 1;
            }
            return SelectKeyword(selectIndex);
        }

        /// <summary>
        /// キーワードの選択を解除
        /// </summary>
        public void RemoveSelection()
        {
            IHTMLBodyElement body = (IHTMLBodyElement)((IHTMLDocument2)Browser.Document).body;

            IHTMLTxtRange textRange = body.createTextRange();
            // The range spanning the body is collapsed to its end and selected, leaving an empty
            // selection.
            textRange.collapse(false);
            textRange.select();
        }

        /// <summary>
        /// ドキュメントの上部にスクロールを移動する
        /// </summary>
        private void ScrollToTop()
        {
            IHTMLBodyElement body = (IHTMLBodyElement)((IHTMLDocument2)Browser.Document).body;

            // Aligns the start of the body's text range with the top of the window.
            body.createTextRange().scrollIntoView(true);
        }

        /// <summary>
        /// スクロール位置の取得
        /// </summary>
        /// <param name="historyUrl">ブラウザ履歴</param>
        private void SetScrollPos(HistoryUrl historyUrl)
        {
            IHTMLDocument2 document = Browser.Document as IHTMLDocument2;
            if (document != null)
            {
                // Without a document or a usable body, the entry keeps its previous offsets.
                IHTMLElement2 element = document.body as IHTMLElement2;
                if (element != null)
                {
                    historyUrl.SetScrollPos(element.scrollLeft, element.scrollTop);
                }
            }
        }

        /// <summary>
        /// ブラウザのスクロール位置を設定
        /// </summary>
        /// <param name="x">左のスクロール位置</param>
        /// <param name="y">上のスクロール位置</param>
        private void BrowserScroll(int x, int y)
        {
            IHTMLDocument2 document = Browser.Document as IHTMLDocument2;
            if (document != null)
            {
                IHTMLWindow2 window = document.parentWindow;
                if (window != null)
                {
                    // Scrolls to the absolute offsets saved by SetScrollPos.
                    window.scrollTo(x, y);
                }
            }
        }
        #endregion
    }

}
