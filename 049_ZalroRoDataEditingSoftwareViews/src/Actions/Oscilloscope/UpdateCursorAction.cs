/*
 * Forwards each firing to the oscilloscope window's UpdateCursor and ignores the parameter; Window
 * has no default value, so it must be set before the trigger fires.
 */
using ZalroRo.DataEditingSoftware.Views.Oscilloscope;
using System.Windows;
using System.Windows.Interactivity;

namespace ZalroRo.DataEditingSoftware.Views.Actions.Oscilloscope
{
    public class UpdateCursorAction : TriggerAction<DependencyObject>
    {
        public static readonly DependencyProperty WindowProperty =
            DependencyProperty.Register("Window", typeof(OscilloscopeWindow), typeof(UpdateCursorAction));

        public OscilloscopeWindow Window
        {
            set { SetValue(WindowProperty, value); }
            get { return (OscilloscopeWindow)GetValue(WindowProperty); }
        }
        protected override void Invoke(object parameter)
        {
            Window.UpdateCursor();
        }
    }
}
