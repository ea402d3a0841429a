/*
 * Shows the alarm and warning list HTML page for the current language and device series in the
 * embedded browser control, and offers keyword search over it. The file path is resolved into url_
 * once, when the window initializes, and both ShowAlarm overloads check that the file exists
 * before navigating. Typing in the word box runs a highlighted search and records the hit count,
 * except while an IME composition is open; imeFlag_ tracks this through TextCompositionManager
 * handlers that are added at initialization and removed on close. The button and the Enter key
 * step forward through hits, or backward with Shift. Any page navigation clears isSearched_, so
 * the next step searches again first.
 */
using System;
using System.IO;
using System.Reflection;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using ZalroRo.Application.Controls;
using ZalroRo.Common.Mvvm.View;
using ZalroRo.Application.Data;
using ZalroRo.Common.Controls;
using ZalroRo.Resource.Language;
using Xml = ZalroRo.Application.Xml;

namespace ZalroRo.Application.Windows.View
{
    /// <summary>
    /// AlarmWarningListWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class AlarmWarningListWindow : ZalroRo.Common.Mvvm.View.WindowBase
    {
        /// <summary>
        /// START_PATH and END_PATH wrap the language and device folders in GetAlarmFilePath.
        /// </summary>
        private const string START_PATH = @"Resources\CommonData";
        private const string END_PATH = @"AlarmWarningList.html";
        /// <summary>
        /// These strings are read from the language XML once, when the instance is constructed, so
        /// a later language change does not reach an open window.
        /// </summary>
        private readonly string TITLE = Xml.LanguageXmlSettings.getValue("softwereName");
        private readonly string TEXT_NOT_FOUND = Xml.LanguageXmlSettings.getValue("AlarmWarningTextNotFoundError");
        private readonly string ALARM_NOT_FOUND = Xml.LanguageXmlSettings.getValue("AlarmWarningAlarmNotFoundError");
        private readonly string FINAL_KEY_WORD = Xml.LanguageXmlSettings.getValue("AlarmWarningFinalKeyWord");
        private readonly string FIRST_KEY_WORD = Xml.LanguageXmlSettings.getValue("AlarmWarningFirstKeyWord");

        /// <summary>
        /// Empty until WindowInitialized runs; File.Exists returns false for an empty path, so
        /// ShowAlarm reports false before then.
        /// </summary>
        private string url_ = "";
        /// <summary>
        /// Trimmed text of the last live search; EnterKeyDown compares it with the current box text
        /// to tell whether hitCount_ still belongs to that text.
        /// </summary>
        private string inputWord_ = "";
        /// <summary>
        /// True while an IME composition is open; TextChanged ignores edits during that time.
        /// </summary>
        private bool imeFlag_ = false;
        /// <summary>
        /// Hit count from the last TextChanged search; SelectPrevKeyword uses it to compute the
        /// index of the last hit when wrapping.
        /// </summary>
        private int hitCount_ = 0;
        /// <summary>
        /// False means the highlights on the current page may not match the box text, so
        /// SelectNextKeyWord and SelectPrevKeyword search again before stepping.
        /// </summary>
        private bool isSearched_ = false;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public AlarmWarningListWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// アラーム確認表の絶対パスを返す
        /// </summary>
        public static string GetAlarmFilePath()
        {
            // The directory of the entry assembly is used, so the resource folder is found next to
            // the executable whatever the working directory is.
            string asemblyPath = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetEntryAssembly().Location);
            // The `as string` cast yields null when the global value is not a string, and
            // Path.Combine throws ArgumentNullException on a null part.
            string device = GlobalVariableSet.Instance.GetValue(
                                     GlobalVariableSet.GlobalKeys.DeviceSeriesEng) as string;
            string currentLanguage = LanguageResource.Instance.CurrentLanguage.ResourceName;
            // The result has the form <exe dir>\Resources\CommonData\<language resource
            // name>\<device series>\AlarmWarningList.html.
            return System.IO.Path.Combine(asemblyPath,
                                       START_PATH,
                                       currentLanguage,
                                       device,
                                       END_PATH);
        }

        private void WindowInitialized(object sender, EventArgs e)
        {
            // Resolved once, so a later change of language or device is not picked up by this
            // window.
            url_ = GetAlarmFilePath();
            // Preview handlers on the word box see composition start, update and commit before
            // TextChanged fires, which keeps imeFlag_ current.
            TextCompositionManager.AddPreviewTextInputHandler(word, OnPreviewTextInput);
            TextCompositionManager.AddPreviewTextInputStartHandler(word, OnPreviewTextInputStart);
            TextCompositionManager.AddPreviewTextInputUpdateHandler(word, OnPreviewTextInputUpdate);
        }

        /// <summary>
        /// 通知されたフラグによってアラーム，ワーニング一覧ウインドウを開く
        /// </summary>
        /// <returns>ファイルが存在するとき「True」
        /// ファイルが存在しないとき「False」</returns>
        public bool ShowAlarm()
        {
            // Cleared so the next step through hits searches the displayed page again.
            isSearched_ = false;
            bool ret = false;

            //HTMLファイルが存在するとき
            if (File.Exists(url_))
            {
                // A hidden window loads the file from the top; a visible one is only brought to
                // the front and keeps its current page.
                if (!IsVisible)
                {
                    browser.Navigate(url_);
                    Show();
                }
                else
                {
                    Activate();
                }
                ret = true;
            }
            return ret;
        }

        /// <summary>
        /// 通知されたフラグ::noに対応する箇所に移動する
        /// </summary>
        /// <param name="no">通算で見たアラーム番号</param>
        public bool ShowAlarm(int no)
        {
            bool ret = false;
            isSearched_ = false;

            //HTMLファイルが存在するとき
            if (File.Exists(url_))
            {
                try
                {
                    // Unlike the parameterless overload, this one navigates even when the window
                    // is visible, so the page moves to the given alarm number, passed as text
                    // together with ALARM_NOT_FOUND and TITLE.
                    browser.Navigate(url_, no.ToString(), ALARM_NOT_FOUND, TITLE);
                    if (!IsVisible)
                    {
                        Show();
                    }
                    else
                    {
                        Activate();
                    }
                }
                catch (Exception e)
                {
                    // An exception from navigating or showing is reported in a message box, and
                    // the method still returns true because the file exists.
                    MessageBox.Show(e.Message);
                }
                ret = true;
            }
            return ret;
        }

        private void textKeyword_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            // OnPreviewTextInput clears the flag before the committed text is inserted, so the
            // commit's own TextChanged does run the search.
            if (imeFlag_)
            {
                return;
            }

            inputWord_ = word.Text.Trim();
            // All occurrences are highlighted in yellow and counted; with 3 hits, index 0 is
            // selected, and with none, any earlier selection is removed.
            hitCount_ =  browser.SearchKeyword(word.Text.Trim(), "YELLOW");
            if (hitCount_ > 0)
            {
                browser.SelectKeyword(0);
            }
            else
            {
                browser.RemoveSelection();
            }
            isSearched_ = true;
        }

        private void ButtonClick(object sender, RoutedEventArgs e)
        {
            // Empty text does nothing; with hits the button steps, and with zero hits it shows the
            // not-found message.
            if (!string.IsNullOrEmpty(word.Text) && hitCount_ > 0)
            {
                // Only a Shift held on its own steps backward; Ctrl+Shift steps forward.
                if (Keyboard.Modifiers == ModifierKeys.Shift)
                {
                    SelectPrevKeyword();
                }
                else
                {
                    SelectNextKeyWord();
                }
            }
            else if (!string.IsNullOrEmpty(word.Text) && hitCount_ == 0)
            {
                MessageBox.Show(TEXT_NOT_FOUND,
                                TITLE,
                                MessageBoxButton.OK,
                                MessageBoxImage.Asterisk);
            }
        }

        private void EnterKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                // The not-found message appears only when the text is unchanged since the last
                // search and that search found nothing; otherwise Enter steps through hits.
                if (!string.IsNullOrEmpty(word.Text) && inputWord_ == word.Text && hitCount_ == 0)
                {
                    MessageBox.Show(TEXT_NOT_FOUND,
                                TITLE,
                                MessageBoxButton.OK,
                                MessageBoxImage.Asterisk);
                }
                else if (Keyboard.Modifiers == ModifierKeys.Shift)
                {
                SelectPrevKeyword();
                }
                else if (Keyboard.Modifiers != ModifierKeys.Shift)
                {
                    SelectNextKeyWord();
                }
            }
        }

        /// <summary>
        /// 次のキーワードを選択する(最後の場合は先頭から選択し直すか確認する)
        /// </summary>
        private void SelectNextKeyWord()
        {
            // 未検索の場合は検索を実行する
            if (!isSearched_)
            {
                // The count from this search is not stored, so hitCount_ still holds the value
                // from the last TextChanged.
                browser.SearchKeyword(word.Text, "YELLOW");
            }

            // A result of -1 means no hit follows the current one; Yes wraps to index 0, and No
            // leaves the selection where it is.
            if (-1 == browser.SelectNextKeyword())
            {
                //次に検索する場所がなければ、「検索結果の終点です。検索を最初からやり直しますか」の
                //「はい」・「いいえ」タスクダイアログを表示する
                if(MessageBoxResult.Yes == MessageBox.Show(FINAL_KEY_WORD,
                                TITLE,
                                MessageBoxButton.YesNo,
                                MessageBoxImage.Question))
                {
                    // 最初から検索
                    browser.SelectKeyword(0);
                }
            }
            isSearched_ = true;
        }

        /// <summary>
        /// 前のキーワードを選択する(先頭の場合は最後から選択し直すか確認する)
        /// </summary>
        private void SelectPrevKeyword()
        {
            // 未検索の場合は検索を実行する
            if (!isSearched_)
            {
                browser.SearchKeyword(word.Text, "YELLOW");
            }

            // A result of -1 means no hit precedes the current one; Yes selects hitCount_-1, for
            // example index 4 when there are 5 hits.
            if (-1 == browser.SelectPrevKeyword())
            {
                //前に検索する場所がなければ、「検索結果の始点です。検索を最後からやり直しますか」の
                //「はい」・「いいえ」タスクダイアログを表示する
                if (MessageBoxResult.Yes == MessageBox.Show(FIRST_KEY_WORD,
                                TITLE,
                                MessageBoxButton.YesNo,
                                MessageBoxImage.Question))
                {
                    // 最後から検索
                    browser.SelectKeyword(hitCount_-1);
                }
            }
            isSearched_ = true;
        }

        private void backButton_Click(object sender, RoutedEventArgs e)
        {
            browser.GoBack();
            // History navigation loads another page without the highlights, so the next step has
            // to search again.
            isSearched_ = false;
        }

        private void ForwordButton_Click(object senser, RoutedEventArgs e)
        {
            browser.GoForword();
            isSearched_ = false;
        }

        private void OnPreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            imeFlag_ = false;
        }

        private void OnPreviewTextInputStart(object sender, TextCompositionEventArgs e)
        {
            // Composition has started, so TextChanged events are skipped until the text is
            // committed or the composition is emptied.
            imeFlag_ = true;
        }

        private void OnPreviewTextInputUpdate(object sender, TextCompositionEventArgs e)
        {
            // IMEの未確定文字が0の場合に変換中ではないと判定する
            if (0 == e.TextComposition.CompositionText.Length)
            {
                // Once every composing character has been deleted, no conversion is in progress,
                // so the next edit is searched even though nothing was committed.
                imeFlag_ = false;
            }
        }

        private void WindowClosed(object sender, EventArgs e)
        {
            // These remove the three handlers added in WindowInitialized.
            TextCompositionManager.RemovePreviewTextInputHandler(word, OnPreviewTextInput);
            TextCompositionManager.RemovePreviewTextInputStartHandler(word, OnPreviewTextInputStart);
            TextCompositionManager.RemovePreviewTextInputUpdateHandler(word, OnPreviewTextInputUpdate);
        }
    }
}
