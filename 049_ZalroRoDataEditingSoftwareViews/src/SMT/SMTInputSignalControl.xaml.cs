/*
 * Shows one entry of the shared SMTViewModel's IS_List as a button and passes mouse presses on it
 * back to the view model by index. Each change of the Id dependency property re-reads that entry's
 * Checked, Content, Tips and Is_Italic values into the button's background, text, tooltip and font
 * style. Italic entries get press-and-release handling, while the others react only on press.
 */
using ZalroRo.DataEditingSoftware.ViewModels.SMT;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace ZalroRo.DataEditingSoftware.Views.SMT {
    /// <summary>
    /// SMTInputSignalControl.xaml の相互作用ロジック
    /// </summary>
    public partial class SMTInputSignalControl : UserControl {
        /// <summary>
        /// Set from SMTViewModel.Instance in the constructor, so every instance of this control
        /// reads the same lists.
        /// </summary>
        private SMTViewModel vm;

        public int Id {
            get { return (int)this.GetValue(idProperty); }
            set { this.SetValue(idProperty, value); }
        }

        /// <summary>
        /// The default of -1 marks an unset Id, which OnValueChanged skips. The callback runs on
        /// each change of Id and is the only place the button is refreshed.
        /// </summary>
        public static readonly DependencyProperty idProperty = DependencyProperty.Register(
            "Id", typeof(int), typeof(SMTInputSignalControl),
            new PropertyMetadata(-1, (s, e) => {
                var v = s as SMTInputSignalControl;
                if (v != null) {
                    v.OnValueChanged();
                }
            }
            ));
        private void OnValueChanged() {
            try {
                if (Id == -1) {
                    return;
                }
                if (vm.IS_List[Id].Checked) {
                    btn.Background = Brushes.Yellow;
                } else {
                    btn.Background = Brushes.AliceBlue;
                }
                btn.Content = vm.IS_List[Id].Content;
                btn.ToolTip = vm.IS_List[Id].Tips;
                if (vm.IS_List[Id].Is_Italic) {
                    btn.FontStyle = FontStyles.Italic;
                } else {
                    btn.FontStyle = FontStyles.Normal;
                }
            }
            catch (Exception) {
            }
        }

        public SMTInputSignalControl() {
            this.InitializeComponent();
            vm = SMTViewModel.Instance;
        }

        /// <summary>
        /// On a non-italic entry, a left press calls InRightClick, which is the same call a right
        /// press makes. On an italic entry it calls InLeftClick, paired with InLeftClickUp when the
        /// button is released.
        /// </summary>
        private void Button_MouseLeftButtonDown(object sender, MouseButtonEventArgs e) {
            if (!vm.IS_List[Id].Is_Italic) {
                vm.InRightClick(Id);
            } else {
                vm.InLeftClick(Id);
            }
        }
        private void Button_MouseLeftButtonUp(object sender, MouseButtonEventArgs e) {
            if (vm.IS_List[Id].Is_Italic) {
                vm.InLeftClickUp(Id);
            }
        }
        private void Button_MouseRightButtonDown(object sender, MouseButtonEventArgs e) {
            vm.InRightClick(Id);
        }
    }
}
