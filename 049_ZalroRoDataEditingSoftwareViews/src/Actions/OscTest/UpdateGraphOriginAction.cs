/*
 * Fires the oscilloscope-test window's UpdateGraphOrigin and ignores the trigger parameter; Window
 * has no default value, so it must be set first, or Invoke throws NullReferenceException.
 */
using ZalroRo.DataEditingSoftware.Views.OscTest;
using System.Windows;
using System.Windows.Interactivity;

namespace ZalroRo.DataEditingSoftware.Views.Actions.OscTest
{
    public class UpdateGraphOriginAction : TriggerAction<DependencyObject>
    {
        public static readonly DependencyProperty WindowProperty =
            DependencyProperty.Register("Window", typeof(OscTestWindow), typeof(UpdateGraphOriginAction));
        public OscTestWindow Window
        {
            set { SetValue(WindowProperty, value); }
            get { return (OscTestWindow)GetValue(WindowProperty); }
        }
        protected override void Invoke(object parameter)
        {
            Window.UpdateGraphOrigin();
        }
    }
}
