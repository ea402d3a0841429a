/*
 * A WPF input control that shows one of several editors (a string TextBox, a number TextBox or a
 * ComboBox) next to a pair of positive/negative logic radio buttons. Dependency property callbacks
 * choose what is visible: a nonempty Candidate string is split on '|' into ComboBox items and
 * shows the ComboBox, an empty one shows the string box, and an empty SignalType hides the radio
 * buttons. The BindContent and SignalLogic setters attach the given Binding straight to the inner
 * controls. On Loaded, focus goes to the visible editor and First_text is written into the string
 * box. Checked events from the radio buttons are passed on through CheckedHandler.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

namespace ZalroRo.Application.Controls
{
    /// <summary>
    /// MultiInputUserControl.xaml 的交互逻辑
    /// </summary>
    public partial class MultiInputUserControl : UserControl
    {
        /// <summary>
        /// Raised with the radio button as sender whenever CheckedEventHandler runs; having no
        /// subscribers is allowed.
        /// </summary>
        public event EventHandler CheckedHandler;

        public MultiInputUserControl()
        {
            InitializeComponent();

            // 文字列&數値入力ボックスの初期表示値
            this.First_text_KeyInFlg = false;
        }

        /// <summary>
        /// ReadOnly対応(StringTextBoxは未実装。)
        /// </summary>
        public static readonly DependencyProperty ReadOnlyProperty =
            DependencyProperty.Register("IsReadOnlyUser",
                                        typeof(bool),
                                        typeof(MultiInputUserControl),
                                        new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.AffectsRender, new PropertyChangedCallback(OnIsReadOnlyChanged)));
        /// <summary>
        /// The change callback copies this value only to the ComboBox, reading it back through the
        /// property rather than from the event arguments.
        /// </summary>
        public bool IsReadOnlyUser
        {
            get
            {
                return (bool)GetValue(ReadOnlyProperty);
            }
            set
            {
                SetValue(ReadOnlyProperty, value);
            }
        }
        private static void OnIsReadOnlyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as MultiInputUserControl).MultiInputComboBox.IsReadOnly = (d as MultiInputUserControl).IsReadOnlyUser;
        }

        /// <summary>
        /// BindContent属性
        /// </summary>
        public static readonly DependencyProperty BindContentProperty =
            DependencyProperty.Register(nameof(BindContent), typeof(Binding), typeof(TextBox), new PropertyMetadata(null));

        /// <summary>
        /// The inner controls get the binding only inside this setter, since the registered
        /// property has no change callback; the same Binding drives both text boxes' Text and the
        /// ComboBox's SelectedItem.
        /// </summary>
        public Binding BindContent
        {
            get
            {
                return (Binding)GetValue(BindContentProperty);
            }
            set
            {
                SetValue(BindContentProperty, value);
                //バインディングする値を設定
                Binding binding = value;
                MultiInputStringTextBox.SetBinding(TextBox.TextProperty, binding);
                MultiInputNumberTextBox.SetBinding(TextBox.TextProperty, binding);
                MultiInputComboBox.SetBinding(ComboBox.SelectedItemProperty, binding);
            }
        }

        /// <summary>
        /// ComboBoxのItem属性
        /// </summary>
        public static readonly DependencyProperty ComboBoxItemsAtrProperty =
            DependencyProperty.Register("ComboBoxItemsAtr",
                                        typeof(string),
                                        typeof(MultiInputUserControl),
                                        new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender, new PropertyChangedCallback(OnItemChanged)));
        /// <summary>
        /// Write-only wrapper; its callback splits the value on '|' and appends each piece to the
        /// ComboBox exactly as a nonempty Candidate does, so setting both appends both lists.
        /// </summary>
        public string ComboBoxItemsAtr
        {
            set { SetValue(ComboBoxItemsAtrProperty, value); }
        }
        private static void OnItemChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            //コンボボックスに表示するアイテムを分割
            int count = 0;
            // For "A|B|C" three items A, B and C are added; "A||B" adds an empty middle item, and
            // items already in the ComboBox stay.
            string[] candidateList = e.NewValue.ToString().Split('|');
            foreach (string value in candidateList)
            {
                (d as MultiInputUserControl).MultiInputComboBox.Items.Add(candidateList[count]);
                count++;
            }
        }
        /// <summary>
        /// 信号の種類属性
        /// </summary>
        public static readonly DependencyProperty SingalTypeProperty =
            DependencyProperty.Register("SignalType",
                                        typeof(string),
                                        typeof(MultiInputUserControl),
                                        new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender, new PropertyChangedCallback(OnSignalTypeChanged)));
        public string SignalType
        {
            get
            {
                return (string)GetValue(SingalTypeProperty);
            }
            set
            {
                SetValue(SingalTypeProperty, value);
            }
        }
        /// <summary>
        /// Hidden, not Collapsed, keeps the radio buttons' space in the layout, so the editor does
        /// not shift when SignalType changes.
        /// </summary>
        private static void OnSignalTypeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            //信号[SignalType]が空白の場合はRadiobutton非表示
            if (e.NewValue.ToString() == "")
            {
                (d as MultiInputUserControl).MultiInputPositiveLogicRadioButton.Visibility = Visibility.Hidden;
                (d as MultiInputUserControl).MultiInputNegativeLogicRadioButton.Visibility = Visibility.Hidden;
            }
            else
            {
                (d as MultiInputUserControl).MultiInputPositiveLogicRadioButton.Visibility = Visibility.Visible;
                (d as MultiInputUserControl).MultiInputNegativeLogicRadioButton.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// 信号の正負属性
        /// </summary>
        public static readonly DependencyProperty SignalLogicProperty =
            DependencyProperty.Register("SignalLogic",
                                        typeof(Binding),
                                        typeof(RadioButton),
                                        new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender, new PropertyChangedCallback(OnSignalLogicChanged)));
        public Binding SignalLogic
        {
            get
            {
                return (Binding)GetValue(SignalLogicProperty);
            }
            set
            {
                SetValue(SignalLogicProperty, value);
                //バインディングする値を設定
                Binding binding = value;
                // The negative button is then set to the opposite of the positive one, so the pair
                // always starts with exactly one checked.
                MultiInputPositiveLogicRadioButton.SetBinding(RadioButton.IsCheckedProperty, binding);
                if (MultiInputPositiveLogicRadioButton.IsChecked.Value)
                {
                    MultiInputNegativeLogicRadioButton.IsChecked = false;
                }
                else
                {
                    MultiInputNegativeLogicRadioButton.IsChecked = true;
                }
            }
        }
        private static void OnSignalLogicChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            bool switchFlg;
            // TryParse accepts only "True" or "False" in any letter case; any other text leaves
            // switchFlg false and checks the negative button.
            bool.TryParse(e.NewValue.ToString(), out switchFlg);
            if (switchFlg)
            {
                (d as MultiInputUserControl).MultiInputPositiveLogicRadioButton.IsChecked = true;
            }
            else
            {
                (d as MultiInputUserControl).MultiInputNegativeLogicRadioButton.IsChecked = true;
            }
        }

        /// <summary>
        ///候補列属性
        /// </summary>
        public static readonly DependencyProperty CandidateProperty =
            DependencyProperty.Register("Candidate",
                                        typeof(string),
                                        typeof(MultiInputUserControl),
                                        new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.AffectsRender, new PropertyChangedCallback(OnCandidateChanged)));
        /// <summary>
        /// A null value changes nothing; the empty string and a nonempty list are handled below.
        /// </summary>
        public string Candidate
        {
            get
            {
                return (string)GetValue(CandidateProperty);
            }
            set
            {
                SetValue(CandidateProperty, value);
            }
        }
        private static void OnCandidateChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            //候補列が空白の場合はテキストボックス表示
            if (e.NewValue != null)
            {
                // Neither branch makes the number box visible; it is hidden in both.
                if (e.NewValue.ToString().Equals(""))
                {
                    (d as MultiInputUserControl).MultiInputStringTextBox.Visibility = Visibility.Visible;
                    (d as MultiInputUserControl).MultiInputNumberTextBox.Visibility = Visibility.Hidden;
                    (d as MultiInputUserControl).MultiInputComboBox.Visibility = Visibility.Hidden;
                }
              //コンボボックスの表示
                if (!e.NewValue.ToString().Equals(""))
                {
                    (d as MultiInputUserControl).MultiInputStringTextBox.Visibility = Visibility.Hidden;
                    (d as MultiInputUserControl).MultiInputNumberTextBox.Visibility = Visibility.Hidden;
                    (d as MultiInputUserControl).MultiInputComboBox.Visibility = Visibility.Visible;

                    //コンボボックスに表示するアイテムを分割
                    int count = 0;
                    // Items are appended to whatever the ComboBox already holds, so each nonempty
                    // change adds its list after the previous ones.
                    string[] candidateList = e.NewValue.ToString().Split('|');
                    foreach (string value in candidateList)
                    {
                        (d as MultiInputUserControl).MultiInputComboBox.Items.Add(candidateList[count]);
                        count++;
                    }
                }
            }
        }

        /// <summary>
        /// 数値入力の最大値属性
        /// </summary>
        public static readonly DependencyProperty MaxValueProperty =
            DependencyProperty.Register("MaxValue",
                                        typeof(string),
                                        typeof(MultiInputUserControl),
                                        new PropertyMetadata(null));
        public string MaxValue
        {
            get
            {
                return (string)GetValue(MaxValueProperty);
            }
            set
            {
                SetValue(MaxValueProperty, value);
            }
        }

        /// <summary>
        /// 数値入力の最小値属性
        /// </summary>
        public static readonly DependencyProperty MinValueProperty =
            DependencyProperty.Register("MinValue",
                                        typeof(string),
                                        typeof(MultiInputUserControl),
                                        new PropertyMetadata(null));
        public string MinValue
        {
            get
            {
                return (string)GetValue(MinValueProperty);
            }
            set
            {
                SetValue(MinValueProperty, value);
            }
        }

        /// <summary>
        /// 数値入力の小数点属性
        /// </summary>
        public static readonly DependencyProperty PrecisionProperty =
            DependencyProperty.Register("Precision",
                                        typeof(string),
                                        typeof(MultiInputUserControl),
                                        new PropertyMetadata(null));
        public string Precision
        {
            get
            {
                return (string)GetValue(PrecisionProperty);
            }
            set
            {
                SetValue(PrecisionProperty, value);
            }
        }

        //文字列&数値入力ボックスデフォルト値
        private string first_text;
        /// <summary>
        /// Read only in UserControl_Loaded, so it has to be set before the control loads to take
        /// effect.
        /// </summary>
        public string First_text
        {
            get { return this.first_text; }
            set { this.first_text = value; }
        }

        //文字列&数値入力ボックスデフォルト値の有無
        public bool First_text_KeyInFlg { get; set; }

        /// <summary>
        /// Holds the string box's text as it was at load time, before First_text replaces it.
        /// </summary>
        private string pastText = "";

        /// <summary>
        /// Runs once the control is loaded, after the dependency property callbacks have already
        /// decided which editor is visible.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            //入力データ変化チェックの初期値を取得
            pastText = MultiInputStringTextBox.Text;

            //文字列入力ボックス表示の場合
            if (MultiInputStringTextBox.Visibility == Visibility.Visible)
            {
                // Focusing raises MultiInputStringTextBox_GotFocus, which selects all text, so by
                // default typing replaces the whole value.
                this.MultiInputStringTextBox.Focus();
                //入力ボックスの値がデフォルト値と異なる場合
                if (MultiInputStringTextBox.Text != this.First_text)
                {
                    //入力ボックスに表示
                    this.MultiInputStringTextBox.Text = this.First_text;
                }
                //編集データの再入力を可能にする、カーソルを末尾に移動する
                if (this.First_text_KeyInFlg)
                {
                    // With the flag set, the caret goes after the last character with nothing
                    // selected, overriding the select-all; clearing the flag makes this happen
                    // only on the first load that sees it.
                    MultiInputStringTextBox.Select(MultiInputStringTextBox.Text.Length, 0); //末尾に移動
                    this.First_text_KeyInFlg = false; //再入力を可能にするフラグ
                }
            }
            else
            {
                this.MultiInputComboBox.Focus();
            }
            
            // Radioボタンの列表示が出ない不具合のため、幅を狭めることにより回避する 23/02/25
            if (MultiInputPositiveLogicRadioButton.Visibility == Visibility.Visible)
            {
                // Only applies while the radio buttons are shown; the combo and the inputColumn
                // grid column both get a floor of 120.
                MultiInputComboBox.MinWidth = 120;
                inputColumn.MinWidth = 120;
            }
        }

        /// <summary>
        /// Opening the drop-down depends on which keys are held at the moment focus arrives: focus
        /// reached with F2, Tab or Return opens the list, while focus from a mouse click leaves it
        /// closed here.
        /// </summary>
        private void MultiInputComboBox_GotFocus(object sender, RoutedEventArgs e)
        {
            bool isOpen = this.MultiInputComboBox.IsDropDownOpen;
            KeyStates f2State = System.Windows.Input.Keyboard.GetKeyStates(Key.F2);
            KeyStates tabState = System.Windows.Input.Keyboard.GetKeyStates(Key.Tab);
            KeyStates returnState = System.Windows.Input.Keyboard.GetKeyStates(Key.Return);
            //F2、Tab、Returnキーが押されているときはコンボボックスを開く
            if (((f2State & KeyStates.Down) == KeyStates.Down) ||
                ((tabState & KeyStates.Down) == KeyStates.Down) ||
                ((returnState & KeyStates.Down) == KeyStates.Down))
            {
                this.MultiInputComboBox.IsDropDownOpen = true;
            }
        }

        private void MultiInputComboBox_LostFocus(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Runs on every selection change, including those made by the arrow-key handler below.
        /// </summary>
        private void MultiInputComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            //コンボボックスの表示されるとき
            if (MultiInputComboBox.IsDropDownOpen &&
                MultiInputComboBox.SelectedValue != null)
            {
                MultiInputComboBox.SelectedValue.ToString();
            }
            //選択項目が[正論理]のとき、[正論理][負論理]Radioボタンをもとにもどす
            if (!string.IsNullOrEmpty(SignalType))
            {
                // With a signal type set, picking the first item checks the positive button and
                // hides the negative one; any other item (or no selection, index -1) shows the
                // negative button again.
                if (MultiInputComboBox.SelectedIndex == 0)
                {
                    MultiInputPositiveLogicRadioButton.IsChecked = true;
                    MultiInputNegativeLogicRadioButton.Visibility = Visibility.Hidden;
                }
                else
                {
                    MultiInputNegativeLogicRadioButton.Visibility = Visibility.Visible;
                }
            }
        }

        /// <summary>
        /// コンボボックスで値を選択
        ///上下矢印でコンボボックスの項目を選択できるようにする
        /// </summary>
        private void MultiInputComboBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            //下矢印の時
            if (e.Key == Key.Down)
            {
                //最下行でない時
                if (MultiInputComboBox.SelectedIndex < MultiInputComboBox.Items.Count - 1)
                {
                    // With 3 items at index 2, Count - 1 is 2, so Down leaves the selection on the
                    // last item; from no selection (-1) Down selects index 0.
                    MultiInputComboBox.SelectedIndex++;
                }
            }
            //上矢印の時
            else if (e.Key == Key.Up)
            {
                //最上行でない時
                if (MultiInputComboBox.SelectedIndex > 0)
                {
                    // From no selection (-1) Up does nothing, because only indexes above 0 move.
                    MultiInputComboBox.SelectedIndex--;
                }
            }
            // Only the arrows are marked handled, so the ComboBox's own handling of them never
            // runs; Up and Down move one step and stop at the first and last item.
            e.Handled = (e.Key == Key.Down || e.Key == Key.Up);
        }

        /// <summary>
        /// Combined with the Focus call in UserControl_Loaded, this is what makes the loaded text
        /// fully selected unless First_text_KeyInFlg moves the caret afterwards.
        /// </summary>
        private void MultiInputStringTextBox_GotFocus(object sender, RoutedEventArgs e)
        {
            // テキストボックスにフォーカスがあたったとき全文字選択する
            this.MultiInputStringTextBox.SelectAll();
        }

        /// <summary>
        /// Radiobutton押下イベント
        /// </summary>
        private void CheckedEventHandler(object sender, RoutedEventArgs e)
        {
            // Copying to a local is skipped, so the event is read twice; with no subscribers the
            // Checked event simply ends here.
            if (CheckedHandler != null)
            {
                CheckedHandler(sender, e);
            }
        }

        /// <summary>
        /// Items added by this control are strings from Split, so the cast matches them; with
        /// nothing selected the result is null.
        /// </summary>
        public string GetMultiInputComboboxItemValue()
        {
            return (string)MultiInputComboBox.SelectedValue;
        }
    }
}
