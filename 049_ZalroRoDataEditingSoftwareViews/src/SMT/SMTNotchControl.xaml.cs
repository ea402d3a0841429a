/*
 * Edits one notch filter entry of the shared SMTViewModel's Notch_List through three text boxes
 * for frequency, width and depth. Setting Id loads that entry's strings into the boxes and into
 * the Pre* fields. Typing clamps the remembered value, and leaving a box validates its text,
 * writes it back into the entry and recolors the box. When the entry has a NotchNo, each value is
 * compared with the matching Notchfilters element and shown in red where they differ.
 */
using ZalroRo.DataEditingSoftware.ViewModels.SMT;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace ZalroRo.DataEditingSoftware.Views.SMT
{
    /// <summary>
    /// SMTNotchControl.xaml の相互作用ロジック
    /// </summary>
    public partial class SMTNotchControl : UserControl
    {
        /// <summary>
        /// These are inclusive upper bounds used by both validators. With MinValue of 0, frequency
        /// accepts 0..9999, width 0..200 and depth 0..99.
        /// </summary>
        private const int MaxFilterHz = 9999;
        private const int MaxFilterWidth = 200;
        private const int MaxFilterDepth = 99;
        private const int MinValue = 0;

        private SMTViewModel vm;
        /// <summary>
        /// Holds the last accepted text for each box, used as the fallback when a box loses focus
        /// with unusable text. OnValueChanged seeds these values and the KeyUp handlers move them.
        /// </summary>
        private string Prefreq;
        private string Prewidth;
        private string Predepth;

        public int Id
        {
            get { return (int)this.GetValue(idProperty); }
            set { this.SetValue(idProperty, value); }
        }

        /// <summary>
        /// The default of -1 marks an unset Id, which OnValueChanged skips. Any exception while
        /// loading is caught and ignored.
        /// </summary>
        public static readonly DependencyProperty idProperty = DependencyProperty.Register(
            "Id", typeof(int), typeof(SMTNotchControl),
            new PropertyMetadata(-1, (s, e) => {
                var v = s as SMTNotchControl;
                if (v != null) {
                    v.OnValueChanged();
                }
            }
            ));
        private void OnValueChanged()
        {
            try {
                if (Id == -1) { return; }
                NotchFreq.Text =
                    Prefreq = vm.Notch_List[Id].Freq;
                NotchWidth.Text =
                    Prewidth = vm.Notch_List[Id].Width;
                NotchDepth.Text =
                    Predepth = vm.Notch_List[Id].Depth;
                // A NotchNo of -1 gives a blank number label and black text with no comparison.
                // Otherwise the label shows NotchNo + 1, so 0 appears as 1, and each box is
                // compared with Notchfilters[NotchNo].
                if (vm.Notch_List[Id].NotchNo == -1) {
                    NotchNo.Content = "";
                    NotchFreq.Foreground = Brushes.Black;
                    NotchWidth.Foreground = Brushes.Black;
                    NotchDepth.Foreground = Brushes.Black;
                } else {
                    NotchNo.Content = vm.Notch_List[Id].NotchNo + 1;
                    UpdateNotchFreqColor(vm.Notch_List[Id].NotchNo);
                    UpdateNotchWidthColor(vm.Notch_List[Id].NotchNo);
                    UpdateNotchDepthColor(vm.Notch_List[Id].NotchNo);
                }
            } catch (Exception) {
            }
        }

        public SMTNotchControl()
        {
            this.InitializeComponent();
            vm = SMTViewModel.Instance;
        }


        /// <summary>
        /// Returns the normalized text when it parses as an integer within min..max, and otherwise
        /// returns pre unchanged. With max 9999, "0042" becomes "42", while "abc" or "12000" give
        /// pre.
        /// </summary>
        private string Common_LostFocus(string text, string pre, int min, int max) {
            int val;
            if (!int.TryParse(text, out val)) {
                return pre;
            }
            if (val < min || val > max) {
                return pre;
            }
            return val.ToString("f0");
        }
        /// <summary>
        /// Unlike the focus check, out-of-range integers are clamped rather than rejected. With
        /// 0..9999, "12000" yields "9999" and "-5" yields "0", while unparsable text keeps pre.
        /// </summary>
        private string Common_KeyUp(string text, string pre, int min, int max) {
            int val;
            if (!int.TryParse(text, out val)) {
                return pre;
            }
            if (val > max) {
                return max.ToString("f0");
            }
            if (val < min) {
                return min.ToString("f0");
            }
            return val.ToString("f0");
        }
        /// <summary>
        /// Parses the entry's current Freq with int.Parse and compares it with the CentralFrequency
        /// of the filter at index i. Width and depth below follow the same pattern with
        /// BandwidthRatio and Depth.
        /// </summary>
        private void UpdateNotchFreqColor(int i) {
            if (int.Parse(vm.Notch_List[Id].Freq) != vm.Notchfilters[i].CentralFrequency) {
                NotchFreq.Foreground = Brushes.Red;
            } else {
                NotchFreq.Foreground = Brushes.Black;
            }
        }
        private void UpdateNotchWidthColor(int i) {
            if (int.Parse(vm.Notch_List[Id].Width) != vm.Notchfilters[i].BandwidthRatio) {
                NotchWidth.Foreground = Brushes.Red;
            } else {
                NotchWidth.Foreground = Brushes.Black;
            }
        }
        private void UpdateNotchDepthColor(int i) {
            if (int.Parse(vm.Notch_List[Id].Depth) != vm.Notchfilters[i].Depth) {
                NotchDepth.Foreground = Brushes.Red;
            } else {
                NotchDepth.Foreground = Brushes.Black;
            }
        }

        private void NotchFreq_KeyUp(object sender, KeyEventArgs e)
        {
            // Only the fallback is updated here, not the box. Typing "12000" sets Prefreq to
            // "9999", so the later focus check rejects 12000 and puts "9999" in the box.
            Prefreq = Common_KeyUp(NotchFreq.Text, Prefreq, MinValue, MaxFilterHz);
        }

        private void NotchWidth_KeyUp(object sender, KeyEventArgs e)
        {
            Prewidth = Common_KeyUp(NotchWidth.Text, Prewidth, MinValue, MaxFilterWidth);
        }

        private void NotchDepth_KeyUp(object sender, KeyEventArgs e)
        {
            Predepth = Common_KeyUp(NotchDepth.Text, Predepth, MinValue, MaxFilterDepth);
        }

        private void Freq_LostFocus(object sender, RoutedEventArgs e)
        {
            NotchFreq.Text = Common_LostFocus(NotchFreq.Text, Prefreq, MinValue, MaxFilterHz);
            // The entry is written before recoloring because UpdateNotchFreqColor reads the value
            // from Notch_List, not from the box.
            vm.Notch_List[Id].Freq = NotchFreq.Text;
            if (vm.Notch_List[Id].NotchNo != -1) {
                UpdateNotchFreqColor(vm.Notch_List[Id].NotchNo);
            }
        }

        private void Width_LostFocus(object sender, RoutedEventArgs e)
        {
            NotchWidth.Text = Common_LostFocus(NotchWidth.Text, Prewidth, MinValue, MaxFilterWidth);
            vm.Notch_List[Id].Width = NotchWidth.Text;
            if (vm.Notch_List[Id].NotchNo != -1) {
                UpdateNotchWidthColor(vm.Notch_List[Id].NotchNo);
            }
        }

        private void Depth_LostFocus(object sender, RoutedEventArgs e)
        {
            NotchDepth.Text = Common_LostFocus(NotchDepth.Text, Predepth, MinValue, MaxFilterDepth);
            vm.Notch_List[Id].Depth = NotchDepth.Text;
            if (vm.Notch_List[Id].NotchNo != -1) {
                UpdateNotchDepthColor(vm.Notch_List[Id].NotchNo);
            }
        }

        private void Set_Click(object sender, RoutedEventArgs e)
        {
            vm.SetNotchFilter(Id);   //ノッチフィルタ設定
        }

        private void Reset_Click(object sender, RoutedEventArgs e)
        {
            vm.ResetNotchFilter(Id);   //ノッチフィルタリセット
        }

        private void Clear_Click(object sender, RoutedEventArgs e)
        {
            vm.ClearNotchFilter(Id);  //ノッチフィルタクリア
        }
    }
}
