/*
 * Fires the oscilloscope window's UpdateGraphOrigin and ignores the trigger parameter; Window has
 * no default value, so it must be set first, or Invoke throws NullReferenceException.
 */
using ZalroRo.DataEditingSoftware.Views.Oscilloscope;
using System.Windows;
using System.Windows.Interactivity;

namespace ZalroRo.DataEditingSoftware.Views.Actions.Oscilloscope
{
    public class UpdateGraphOriginAction : TriggerAction<DependencyObject>
    {
        public static readonly DependencyProperty WindowProperty =
            DependencyProperty.Register("Window", typeof(OscilloscopeWindow), typeof(UpdateGraphOriginAction));
        public OscilloscopeWindow Window
        {
            set { SetValue(WindowProperty, value); }
            get { return (OscilloscopeWindow)GetValue(WindowProperty); }
        }
        protected override void Invoke(object parameter)
        {
            Window.UpdateGraphOrigin();
        }
    }
}
