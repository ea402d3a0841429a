/*
 * A WPF trigger action that, when a Prism interaction request fires, copies the request's
 * Confirmation.Confirmed flag onto a bound window's DialogResult and then invokes the request's
 * callback.
 */
namespace ZalroRo.Application.Windows
{
  using System.Windows;
  using System.Windows.Interactivity;
  using Microsoft.Practices.Prism.Interactivity.InteractionRequest;

  internal class SetDialogResultAction : TriggerAction<DependencyObject>
  {
    /// <summary>
    /// The target window is optional; when it is unset, Invoke assigns no dialog result but still
    /// runs the callback.
    /// </summary>
    public static readonly DependencyProperty TargetWindowProperty = DependencyProperty.Register(
        "TargetWindow", typeof(Window), typeof(SetDialogResultAction), new PropertyMetadata(null));

    public static readonly DependencyProperty DialogResultProperty = DependencyProperty.Register(
        "DialogResult", typeof(bool), typeof(SetDialogResultAction), new PropertyMetadata(false));

    public Window TargetWindow
    {
      get { return (Window)this.GetValue(TargetWindowProperty); }
      set { this.SetValue(TargetWindowProperty, value); }
    }

    public bool DialogResult
    {
      get { return (bool)this.GetValue(DialogResultProperty); }
      set { this.SetValue(DialogResultProperty, value); }
    }

    protected override void Invoke(object parameter)
    {
      var args = parameter as InteractionRequestedEventArgs;
      var confirmation = args.Context as Confirmation;

      if (this.TargetWindow != null)
      {
        this.TargetWindow.DialogResult = confirmation.Confirmed;
      }

      // This runs after the result is assigned, so the requester's callback follows the dialog
      // outcome.
      args.Callback();
    }
  }
}
