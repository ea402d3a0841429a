using System.Windows;
using System.Windows.Controls;

namespace ZalroRo.DataEditingSoftware.Views.Import
{
  /// <summary>
  /// ImportModelDataWindow.xaml の相互作用ロジック
  /// </summary>
  public partial class ImportModelDataWindow : WindowBase
  {
    /// <summary>
    /// コンストラクタ
    /// </summary>
    public ImportModelDataWindow()
    {
      // Loads the markup, which creates the password box; named elements are null before this
      // call.
      this.InitializeComponent();
    }
  }
}
