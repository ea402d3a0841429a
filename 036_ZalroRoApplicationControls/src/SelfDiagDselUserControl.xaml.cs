/*
 * Wraps two jog buttons into one control that reports presses, releases and right clicks through
 * DselCheckChanged. IsChecked gives the state and Index gives the slot, with fjogButton mapped to
 * IndexArray[1] and rjogButton to IndexArray[0].
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;


namespace ZalroRo.Application.Controls
{
    /// <summary>
    /// Interaction logic for SelfDiagDselUserControl.xaml
    /// </summary>
    public partial class SelfDiagDselUserControl : UserControl
    {
        public static readonly DependencyProperty IsCheckedProperty = DependencyProperty.Register("IsChecked",
              typeof(bool), typeof(SelfDiagDselUserControl), new PropertyMetadata(false));

        public event EventHandler DselCheckChanged;
        public UIElement[] SignalItem;
        /// <summary>
        /// Two entries: slot 0 belongs to rjogButton and slot 1 to fjogButton. Both start at zero.
        /// </summary>
        private int[] indexArray = new int[2];
        private int index;

        public SelfDiagDselUserControl()
        {
            this.InitializeComponent();
            // Each child goes into the slot of its Grid.Column, which is 0 for a child with none
            // set. Children sharing a column overwrite each other so the last one wins, and a
            // column with no child leaves its slot null.
            SignalItem = new UIElement[signalGrid.ColumnDefinitions.Count];
            foreach(UIElement element in signalGrid.Children)
            {
                int columnNo = Grid.GetColumn(element);
                SignalItem[columnNo] = element;
            }
        }

        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
            // This copies DselCheckChanged's subscribers at the time it runs. Handlers subscribed
            // later receive only doCheckChange's events.
            fjogButton.CheckChanged += DselCheckChanged;
            rjogButton.CheckChanged += DselCheckChanged;
            fjogButton.PreviewMouseLeftButtonDown += FjogButton_PreviewMouseLeftButtonDown;
            rjogButton.PreviewMouseLeftButtonDown += RjogButton_PreviewMouseLeftButtonDown;
            fjogButton.PreviewMouseLeftButtonUp += FjogButton_PreviewMouseLeftButtonUp;
            rjogButton.PreviewMouseLeftButtonUp += RjogButton_PreviewMouseLeftButtonUp;
            fjogButton.Is_Italic = true;
            rjogButton.Is_Italic = true;
        }

        public bool IsChecked
        {
            get { return (bool)base.GetValue(IsCheckedProperty); }
            set { base.SetValue(IsCheckedProperty, value); }

        }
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

        /// <summary>
        /// A press sets IsChecked true rather than toggling it, so each left click reports true and
        /// then false.
        /// </summary>
        private void FjogButton_PreviewMouseLeftButtonDown(object sender, EventArgs e)
        {
            IsChecked = true;
            index = indexArray[1];
            doCheckChange();
        }

        private void FjogButton_PreviewMouseLeftButtonUp(object sender, MouseEventArgs e)
        {
            IsChecked = false;
            index = indexArray[1];
            doCheckChange();

        }

        private void RjogButton_PreviewMouseLeftButtonDown(object sender, EventArgs e)
        {
            IsChecked = true;
            index = indexArray[0];
            doCheckChange();

        }

        private void RjogButton_PreviewMouseLeftButtonUp(object sender, MouseEventArgs e)
        {
            IsChecked = false;
            index = indexArray[0];
            doCheckChange();

        }
        /// <summary>
        /// A right click toggles IsChecked and reports fjogButton's slot if that button is checked.
        /// Otherwise it reports rjogButton's slot, including when neither button is checked.
        /// </summary>
        protected override void OnMouseRightButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseRightButtonDown(e);
            IsChecked = !IsChecked;
            if (fjogButton.IsChecked)
            {
                index = indexArray[1];
            }
            else
            {
                index = indexArray[0];
            }

            doCheckChange();
        }

        /// <summary>
        /// The sender is this control, and nothing is raised when there are no subscribers.
        /// </summary>
        private void doCheckChange()
        {
            if (this.DselCheckChanged != null)
            {
                this.DselCheckChanged(this, new RoutedEventArgs());
            }
        }
    }
}
