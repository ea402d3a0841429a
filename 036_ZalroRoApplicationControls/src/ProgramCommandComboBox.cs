/*
 * A ComboBox for picking a command on the program settings screen; it keeps a string Value
 * dependency property in step with its Text and its selection. Setting Value pushes the new string
 * into both SelectedValue and Text through OnValueChanged. Closing the drop-down works the other
 * way: it settles Text from the typed text, the selected item and the current Value, then writes
 * the selection back into Value when they differ. The OnSelectionChanged override does not call
 * the base method, so the base handling, including raising SelectionChanged, is skipped. Candidate
 * and CandidateVisibility are stored as dependency properties but are not read anywhere in this
 * class.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

namespace ZalroRo.Application.Controls
{
    /// <summary>
    /// プログラム設定画面用コマンドコンボボックス
    /// </summary>
    public class ProgramCommandComboBox : ComboBox
    {
        /// <summary>
        /// 文字入力の値(DependencyProperty)
        /// </summary>
        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register("Value", typeof(string), typeof(ProgramCommandComboBox),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender, OnValueChanged));

        /// <summary>
        /// 入力可能な候補リスト(DependencyProperty)
        /// </summary>
        public static readonly DependencyProperty CandidateProperty =
            DependencyProperty.Register("Candidate", typeof(List<string>), typeof(ProgramCommandComboBox));

        /// <summary>
        /// 入力可能な候補に対する表示可否のリスト(DependencyProperty)
        /// </summary>
        public static readonly DependencyProperty CandidateVisibilityProperty =
            DependencyProperty.Register("CandidateVisibility", typeof(List<bool>), typeof(ProgramCommandComboBox));

        /// <summary>
        /// 入力可能な候補に対する番号の辞書
        /// </summary>
        private Dictionary<string, string> commandNumberDictionary = new Dictionary<string, string>();

        /// <summary>
        /// Value値が変更されたときのコールバック
        /// </summary>
        /// <param name="d">属性を持つオブジェクト</param>
        /// <param name="e">属性の値</param>
        private static void OnValueChanged(System.Windows.DependencyObject d,
              System.Windows.DependencyPropertyChangedEventArgs e)
        {
            // The cast of d is sound because the property is registered only on
            // ProgramCommandComboBox; the same string goes to both SelectedValue and Text.
            String Value = (String)e.NewValue;
            (d as ProgramCommandComboBox).SelectedValue = Value;
            (d as ProgramCommandComboBox).Text = Value;
        }

        /// <summary>
        /// 文字入力の値(CLR)
        /// </summary>
        public string Value
        {
            get { return (string)GetValue(ValueProperty); }
            set
            {
                SetValue(ValueProperty, value);
            }
        }

        /// <summary>
        /// 入力可能な候補リスト(CLR)
        /// </summary>
        public List<string> Candidate
        {
            get { return (List<string>)GetValue(CandidateProperty); }
            set
            {
                SetValue(CandidateProperty, value);
            }
        }

        /// <summary>
        /// 入力可能な候補に対する表示可否のリスト(CLR)
        /// </summary>
        public List<bool> CandidateVisibility
        {
            get { return (List<bool>)GetValue(CandidateVisibilityProperty); }
            set
            {
                SetValue(CandidateVisibilityProperty, value);
            }
        }

        /// <summary>
        /// デフォルトコンストラクタ
        /// </summary>
        public ProgramCommandComboBox()
        {
        }

        /// <summary>
        /// 初期化時処理
        /// </summary>
        /// <param name="e">イベント発生時のイベント引数</param>
        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
        }

        /// <summary>
        /// 選択項目変更時に呼ばれる
        /// </summary>
        /// <param name="e">イベント発生時のイベント引数</param>
        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            // 未使用引数警告回避
            e = null;
        }

        /// <summary>
        /// コンボボックスの値変更完了時に呼ばれる
        /// </summary>
        /// <param name="e">イベント発生時のイベント引数</param>
        protected override void OnDropDownClosed(EventArgs e)
        {
            // Text is decided before the base method runs, then Value is synced from the selection
            // afterwards.
            this.Text = DecideCurrentValue(Text, ToStringObject(this.SelectedValue), this.Value);
            base.OnDropDownClosed(e);
            // The SelectedIndex guard keeps ToString off a null SelectedValue when nothing is
            // selected. Assigning Value here fires OnValueChanged, which sets SelectedValue and
            // Text to that same string.
            if (this.SelectedIndex >= 0 && this.Value != this.SelectedValue.ToString())
                this.Value = this.SelectedValue.ToString();
        }

        /// <summary>
        /// 現在値を決定する
        /// </summary>
        /// <param name="text">Textプロパティ</param>
        /// <param name="selectedValue">SelectionChangedイベントの引数</param>
        /// <param name="value">ValueプロパティまたはDevice.Valueプロパティ</param>
        /// <returns>決定した値</returns>
        private string DecideCurrentValue(string text, string selectedValue, string value)
        {
            // The result equals selectedValue only when a selection exists and text still equals
            // value; every other path returns text.
            string newValue = "";
            if (selectedValue == null)
            {
                // この場合、textはコンボボックスの横のテキストエリア
                newValue = text;
            }
            else
            {
                if (text == value) // 候補からの選択ではない
                {
                    // Example: Value "A", Text "A", selected "B": the text was never edited, so
                    // the selected item "B" wins.
                    newValue = selectedValue;
                }
                else if (selectedValue == value)
                {
                    // Example: Value "A", selected "A", Text "C": the selection did not move, so
                    // the typed "C" is kept.
                    newValue = text;
                }
                else // どれとも当てはまらない場合は、Textプロパティと同一とする
                {
                    newValue = text;
                }
            }
            return newValue;
        }

        /// <summary>
        /// 文字列化した場合、null参照にならないようにする。
        /// </summary>
        /// <param name="obj">文字列化したいオブジェクト</param>
        /// <returns>文字列化したオブジェクト</returns>
        private string ToStringObject(object obj)
        {
            // A missing selection comes back as null rather than throwing, which sends
            // DecideCurrentValue into its first branch.
            if (obj == null)
            {
                return null;
            }
            return obj.ToString();
        }
    }
}
