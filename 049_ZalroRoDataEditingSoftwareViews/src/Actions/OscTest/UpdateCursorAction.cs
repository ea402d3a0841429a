/*
 * Forwards a trigger to the bound window's UpdateCursor, ignoring the trigger parameter.
 */
using ZalroRo.DataEditingSoftware.Views.OscTest;
using System.Windows;
using System.Windows.Interactivity;

namespace ZalroRo.DataEditingSoftware.Views.Actions.OscTest
{
    public class UpdateCursorAction : TriggerAction<DependencyObject>
    {
        public static readonly DependencyProperty WindowProperty =
        DependencyProperty.Register("Window", typeof(OscTestWindow), typeof(UpdateCursorAction), new PropertyMetadata(null));

        public OscTestWindow Window
        {
            get { return (OscTestWindow)GetValue(WindowProperty); }
            set { SetValue(WindowProperty, value); }
        }

        protected override void Invoke(object parameter)
        {
            // Window must be bound before the trigger fires, as it is used here without a check.
            Window.UpdateCursor();
        }
    }

}
