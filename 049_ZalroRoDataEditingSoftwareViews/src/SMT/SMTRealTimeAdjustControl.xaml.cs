/*
 * Shows one row of the shared SMTViewModel's RTD_List: parameter number, caption, value text,
 * unit, step buttons and an optional choice list. Setting Id copies the entry's strings,
 * visibility and enable flags into the controls. Edits go back through the view model's WriteData,
 * LostFocus and EnterKeydown. These return the text to display and report a flag through a ref
 * bool, which decides the text color.
 */
using ZalroRo.DataEditingSoftware.ViewModels.SMT;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace ZalroRo.DataEditingSoftware.Views.SMT {
    /// <summary>
    /// SMTRealTimeAdjustControl.xaml の相互作用ロジック
    /// </summary>
    public partial class SMTRealTimeAdjustControl : UserControl {
        private SMTViewModel vm;
        /// <summary>
        /// Cleared while OnValueChanged sets the combo selection, so the resulting SelectionChanged
        /// does not call WriteData for a value that only came from the list.
        /// </summary>
        private bool update = true;

        public int Id {
            get { return (int)this.GetValue(idProperty); }
            set { this.SetValue(idProperty, value); }
        }

        /// <summary>
        /// The default of -1 marks an unset Id. Any exception while loading is swallowed, which can
        /// leave the row partly filled.
        /// </summary>
        public static readonly DependencyProperty idProperty = DependencyProperty.Register(
            "Id", typeof(int), typeof(SMTRealTimeAdjustControl),
            new PropertyMetadata(-1, (s, e) => {
                var v = s as SMTRealTimeAdjustControl;
                if (v != null) {
                    v.OnValueChanged(v);
                }
            }
            ));
        private void OnValueChanged(object sender) {
            try {
                if (Id == -1) {
                    return;
                }
                PNo.Text = vm.RTD_List[Id].PNo;
                name.Text = vm.RTD_List[Id].Caption;
                Text.Text = vm.RTD_List[Id].Text;
                Text.IsReadOnly = vm.RTD_List[Id].Read_only;
                Text.Visibility = vm.RTD_List[Id].Text_Visible;
                Unit.Text = vm.RTD_List[Id].Unit;
                Dnbt.Visibility = vm.RTD_List[Id].Button_Visible;
                Dnbt.IsEnabled = vm.RTD_List[Id].Enable;
                Upbt.Visibility = vm.RTD_List[Id].Button_Visible;
                Upbt.IsEnabled = vm.RTD_List[Id].Enable;
                comb.Visibility = vm.RTD_List[Id].Combo_Visible;
                Text.Foreground = Brushes.Black;
                if (vm.RTD_List[Id].Combo) {
                    // Items are added only while the combo is empty, so reloading the same control
                    // does not duplicate them. A Candidate of "A|B|C" gives three items, and the
                    // entry's Value is used as the selected index.
                    if (comb.Items.Count == 0) {
                        foreach (var s in vm.RTD_List[Id].Candidate.Split('|')) {
                            comb.Items.Add(s);
                        }
                    }
                    update = false;
                    comb.SelectedIndex = vm.RTD_List[Id].Value;
                    update = true;
                }
            } catch (Exception) {
            }
        }

        public SMTRealTimeAdjustControl() {
            this.InitializeComponent();
            vm = SMTViewModel.Instance;
        }

        private void Down_Click(object sender, RoutedEventArgs e) {
            var check = false;
            // Passes false here and true in Up_Click. The returned text replaces the box, and a
            // true flag resets the color to black; otherwise the color stays as it was.
            Text.Text = vm.WriteData(Text.Text, Id, false, ref check);
            if (check) {
                Text.Foreground = Brushes.Black;
            }
        }

        private void Up_Click(object sender, RoutedEventArgs e) {
            var check = false;
            Text.Text = vm.WriteData(Text.Text, Id, true, ref check);
            if (check) {
                Text.Foreground = Brushes.Black;
            }
        }
        private void Comb_SelectionChanged(object sender, SelectionChangedEventArgs e) {
            var check = false;
            if (update) {
                // The selected index is sent as text and the returned text is parsed back into an
                // index. If that index differs, the assignment raises SelectionChanged again while
                // update is still true.
                comb.SelectedIndex = int.Parse(vm.WriteData(comb.SelectedIndex.ToString(), Id, true, ref check));
            }
        }

        private void Text_LostFocus(object sender, RoutedEventArgs e) {
            var check = false;
            Text.Text = vm.LostFocus(Text.Text, Id, ref check);
            // Here a true flag means red, which is the opposite of the Enter handler, where a
            // false flag gives red.
            if (check) {
                Text.Foreground = Brushes.Red;
            } else {
                Text.Foreground = Brushes.Black;
            }
        }

        private void Text_KeyDown(object sender, KeyEventArgs e) {
            var check = false;
            if (e.Key == Key.Enter) {
                Text.Text = vm.EnterKeydown(Text.Text, Id, ref check);
                // The color changes only for editable boxes. Read-only boxes keep their color,
                // although their text is still replaced.
                if (!Text.IsReadOnly) {
                    if (!check) {
                        Text.Foreground = Brushes.Red;
                    } else {
                        Text.Foreground = Brushes.Black;
                    }
                }
            }
        }
    }
}
