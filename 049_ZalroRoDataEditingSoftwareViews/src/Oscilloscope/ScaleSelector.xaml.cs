/*
 * Turns selection changes in the scale and offset combo boxes into the control's own bubbling
 * routed events, so parent elements can react without reaching into its children. Each handler
 * copies the removed and added items into new arguments tagged with the matching event.
 */
using System.Windows;
using System.Windows.Controls;

namespace ZalroRo.DataEditingSoftware.Views.Oscilloscope
{
  /// <summary>
  /// ScaleSelector.xaml の相互作用ロジック
  /// </summary>
  public partial class ScaleSelector : UserControl
  {
    /// <summary>
    /// Bubble routing lets any ancestor element handle the change.
    /// </summary>
    public static readonly RoutedEvent ScaleSelectionCangedEvent =
      EventManager.RegisterRoutedEvent("ScaleSelectionCanged", RoutingStrategy.Bubble,
      typeof(SelectionChangedEventHandler), typeof(ScaleSelector));

    public event SelectionChangedEventHandler ScaleSelectionCanged
    {
      add { this.AddHandler(ScaleSelectionCangedEvent, value); }
      remove { this.RemoveHandler(ScaleSelectionCangedEvent, value); }
    }

    private void ScaleComboBoxSelectionChanged(object sender, SelectionChangedEventArgs e)
    {
      // New arguments are built so the notification routes as ScaleSelectionCanged instead of the
      // combo box's own SelectionChanged.
      var args = new SelectionChangedEventArgs(ScaleSelectionCangedEvent, 
        e.RemovedItems, e.AddedItems);

      RaiseEvent(args);
    }

    public static readonly RoutedEvent OffsetSelectionCangedEvent =
      EventManager.RegisterRoutedEvent("OffsetSelectionCanged", RoutingStrategy.Bubble,
      typeof(SelectionChangedEventHandler), typeof(ScaleSelector));

    public event SelectionChangedEventHandler OffsetSelectionCanged
    {
      add { this.AddHandler(OffsetSelectionCangedEvent, value); }
      remove { this.RemoveHandler(OffsetSelectionCangedEvent, value); }
    }

    private void OffsetComboBoxSelectionChanged(object sender, SelectionChangedEventArgs e)
    {
      // Keeps offset changes under a separate event, so listeners can tell them apart from scale
      // changes.
      var args = new SelectionChangedEventArgs(OffsetSelectionCangedEvent, 
        e.RemovedItems, e.AddedItems);

      RaiseEvent(args);
    }
 
    public ScaleSelector()
    {
      this.InitializeComponent();
    }
  }
}
