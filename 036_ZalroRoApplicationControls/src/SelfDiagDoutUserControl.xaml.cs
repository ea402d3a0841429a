/*
 * Presents eight output buttons as one control and reports every press, release and right click
 * through the single DoutCheckChanged event. Each button has its own down and up handler that sets
 * the shared IsChecked state, copies that button's entry from IndexArray into Index, then calls
 * doCheckChange. Listeners read IsChecked and Index from the sender to learn which slot changed
 * and how. IndexArray position n belongs to button n+1, and the owner fills it before clicks
 * matter. A right click on the control picks the first checked button instead of a clicked one.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace ZalroRo.Application.Controls
{
    /// <summary>
    /// Interaction logic for SelfDiagDoutUserControl.xaml
    /// </summary>
    public partial class SelfDiagDoutUserControl : UserControl 
    {
        /// <summary>
        /// Shared on/off state for the whole control, not per button; defaults to false. Every
        /// handler writes it before raising the event, so listeners see the state of the action
        /// just made.
        /// </summary>
        public static readonly DependencyProperty IsCheckedProperty = DependencyProperty.Register("IsChecked",
            typeof(bool), typeof(SelfDiagDoutUserControl), new PropertyMetadata(false));
        /// <summary>
        /// Raised by doCheckChange with this control as sender, and also attached directly to each
        /// button's CheckChanged in OnInitialized.
        /// </summary>
        public event EventHandler DoutCheckChanged;
        public System.Windows.UIElement[] SignalItem;
        /// <summary>
        /// Maps button position to the value reported in Index. It starts as eight zeros, so until
        /// the owner sets it every button reports 0. It must hold at least eight entries, since the
        /// handlers read positions 0 to 7.
        /// </summary>
        private int[] indexArray =new int[8];
        private int[] resultArray = new int[8];
        private int index;

        public SelfDiagDoutUserControl()
        {
            this.InitializeComponent();
            // The array is sized from the grid's column count but eight slots are filled, so
            // signalGrid must define at least eight columns.
            SignalItem = new UIElement[signalGrid.ColumnDefinitions.Count];
            SignalItem[0] = OutButton1;
            SignalItem[1] = OutButton2;
            SignalItem[2] = OutButton3;
            SignalItem[3] = OutButton4;
            SignalItem[4] = OutButton5;
            SignalItem[5] = OutButton6;
            SignalItem[6] = OutButton7;
            SignalItem[7] = OutButton8;

        }

        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
            OutButton1.Is_Italic = true;
            OutButton2.Is_Italic = true;
            OutButton3.Is_Italic = true;
            OutButton4.Is_Italic = true;
            OutButton5.Is_Italic = true;
            OutButton6.Is_Italic = true;
            OutButton7.Is_Italic = true;
            OutButton8.Is_Italic = true;
            // Adding the event field copies whatever subscribers DoutCheckChanged has when this
            // runs. Handlers subscribed to DoutCheckChanged afterwards are raised by doCheckChange
            // but are not attached to the buttons' own CheckChanged.
            OutButton1.CheckChanged += DoutCheckChanged;
            OutButton2.CheckChanged += DoutCheckChanged;
            OutButton3.CheckChanged += DoutCheckChanged;
            OutButton4.CheckChanged += DoutCheckChanged;
            OutButton5.CheckChanged += DoutCheckChanged;
            OutButton6.CheckChanged += DoutCheckChanged;
            OutButton7.CheckChanged += DoutCheckChanged;
            OutButton8.CheckChanged += DoutCheckChanged;

            OutButton1.PreviewMouseLeftButtonDown += OutButton1_PreviewMouseLeftButtonDown;
            OutButton2.PreviewMouseLeftButtonDown += OutButton2_PreviewMouseLeftButtonDown;
            OutButton3.PreviewMouseLeftButtonDown += OutButton3_PreviewMouseLeftButtonDown;
            OutButton4.PreviewMouseLeftButtonDown += OutButton4_PreviewMouseLeftButtonDown;
            OutButton5.PreviewMouseLeftButtonDown += OutButton5_PreviewMouseLeftButtonDown;
            OutButton6.PreviewMouseLeftButtonDown += OutButton6_PreviewMouseLeftButtonDown;
            OutButton7.PreviewMouseLeftButtonDown += OutButton7_PreviewMouseLeftButtonDown;
            OutButton8.PreviewMouseLeftButtonDown += OutButton8_PreviewMouseLeftButtonDown;

            // Together with the down handlers, one left click raises DoutCheckChanged twice, once
            // on press and once on release.
            OutButton1.PreviewMouseLeftButtonUp += OutButton1_PreviewMouseLeftButtonUp;
            OutButton2.PreviewMouseLeftButtonUp += OutButton2_PreviewMouseLeftButtonUp;
            OutButton3.PreviewMouseLeftButtonUp += OutButton3_PreviewMouseLeftButtonUp;
            OutButton4.PreviewMouseLeftButtonUp += OutButton4_PreviewMouseLeftButtonUp;
            OutButton5.PreviewMouseLeftButtonUp += OutButton5_PreviewMouseLeftButtonUp;
            OutButton6.PreviewMouseLeftButtonUp += OutButton6_PreviewMouseLeftButtonUp;
            OutButton7.PreviewMouseLeftButtonUp += OutButton7_PreviewMouseLeftButtonUp;
            OutButton8.PreviewMouseLeftButtonUp += OutButton8_PreviewMouseLeftButtonUp;
        }

        public bool IsChecked
        {
            get { return (bool)base.GetValue(IsCheckedProperty); }
            set { base.SetValue(IsCheckedProperty, value); }
        }
        /// <summary>
        /// The setter keeps the caller's array reference, so later changes to that array's contents
        /// take effect on the next click.
        /// </summary>
        public int[] IndexArray
        {
            get { return indexArray; }
            set { indexArray = value; }
        }
        public int Index
        {
            get { return index; }
            set { index = value; }
        }
        public int[] ResultArray
        {
            get { return resultArray; }
            set { resultArray = value; }
        }
        /// <summary>
        /// A press toggles IsChecked rather than setting it. From false, a press gives true and the
        /// release gives false. If a right click left IsChecked true, the press makes it false and
        /// both events report false.
        /// </summary>
        private void OutButton1_PreviewMouseLeftButtonDown(object sender, MouseEventArgs e)
        {
          
            IsChecked = !IsChecked;
            index = indexArray[0];
            doCheckChange();
        }

        private void OutButton2_PreviewMouseLeftButtonDown(object sender, MouseEventArgs e)
        {
            IsChecked = !IsChecked;
            index = indexArray[1];
            doCheckChange();
        }

        private void OutButton3_PreviewMouseLeftButtonDown(object sender, MouseEventArgs e)
        {
            IsChecked = !IsChecked;
            index = indexArray[2];
            doCheckChange();
        }

        private void OutButton4_PreviewMouseLeftButtonDown(object sender, MouseEventArgs e)
        {
            IsChecked = !IsChecked;
            index = indexArray[3];
            doCheckChange();
        }

        private void OutButton5_PreviewMouseLeftButtonDown(object sender, MouseEventArgs e)
        {
            IsChecked = !IsChecked;
            index = indexArray[4];
            doCheckChange();
        }

        private void OutButton6_PreviewMouseLeftButtonDown(object sender, MouseEventArgs e)
        {
            IsChecked = !IsChecked;
            index = indexArray[5];
            doCheckChange();
        }

        private void OutButton7_PreviewMouseLeftButtonDown(object sender, MouseEventArgs e)
        {
            IsChecked = !IsChecked;
            index = indexArray[6];
            doCheckChange();
        }

        private void OutButton8_PreviewMouseLeftButtonDown(object sender, MouseEventArgs e)
        {
            IsChecked = !IsChecked;
            index = indexArray[7];
            doCheckChange();
        }
        /// <summary>
        /// A release always clears IsChecked, whatever the press did, and reports the same slot
        /// again. Example: with IndexArray[0] = 12, a click on OutButton1 reports IsChecked true
        /// and Index 12, then IsChecked false and Index 12.
        /// </summary>
        private void OutButton1_PreviewMouseLeftButtonUp(object sender, MouseEventArgs e)
        {
           
            IsChecked =false;
            index = indexArray[0];
            doCheckChange();
        }

        private void OutButton2_PreviewMouseLeftButtonUp(object sender, MouseEventArgs e)
        {
           
            IsChecked = false;
            index = indexArray[1];
            doCheckChange();
        }

        private void OutButton3_PreviewMouseLeftButtonUp(object sender, MouseEventArgs e)
        {
           
            IsChecked = false;
            index = indexArray[2];
            doCheckChange();
        }

        private void OutButton4_PreviewMouseLeftButtonUp(object sender, MouseEventArgs e)
        {
            IsChecked = false;
            index = indexArray[3];
            doCheckChange();
        }

        private void OutButton5_PreviewMouseLeftButtonUp(object sender, MouseEventArgs e)
        {
            IsChecked = false;
            index = indexArray[4];
            doCheckChange();
        }

        private void OutButton6_PreviewMouseLeftButtonUp(object sender, MouseEventArgs e)
        {
            IsChecked = false;
            index = indexArray[5];
            doCheckChange();
        }

        private void OutButton7_PreviewMouseLeftButtonUp(object sender, MouseEventArgs e)
        {
           
            IsChecked = false;
            index = indexArray[6];
            doCheckChange();
        }

        private void OutButton8_PreviewMouseLeftButtonUp(object sender, MouseEventArgs e)
        {
           
            IsChecked = false;
            index = indexArray[7];
            doCheckChange();
        }
        /// <summary>
        /// A right button press that reaches this control toggles the shared IsChecked and reports
        /// the first checked button in order 1 to 8. Example: with buttons 2 and 5 checked, Index
        /// becomes IndexArray[1].
        /// </summary>
        protected override void OnMouseRightButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseRightButtonDown(e);
            IsChecked = !IsChecked;
            if (OutButton1.IsChecked)
            {
                index = indexArray[0];
            }
            else if (OutButton2.IsChecked)
            {
                index = indexArray[1];
            }
            else if (OutButton3.IsChecked)
            {
                index = indexArray[2];
            }
            else if (OutButton4.IsChecked)
            {
                index = indexArray[3];
            }
            else if (OutButton5.IsChecked)
            {
                index = indexArray[4];
            }
            else if (OutButton6.IsChecked)
            {
                index = indexArray[5];
            }
            else if (OutButton7.IsChecked)
            {
                index = indexArray[6];
            }
            else if (OutButton8.IsChecked)
            {
                index = indexArray[7];
            }
            else
            {
                // With no button checked, the result matches button 1's slot.
                index = indexArray[0];
            }

            doCheckChange();
        }

        /// <summary>
        /// Listeners must read IsChecked and Index from the sender. Nothing is raised when there
        /// are no subscribers.
        /// </summary>
        private void doCheckChange()
        {
            if (this.DoutCheckChanged != null)
            {
                this.DoutCheckChanged(this, new RoutedEventArgs());
            }
        }
    }
}
