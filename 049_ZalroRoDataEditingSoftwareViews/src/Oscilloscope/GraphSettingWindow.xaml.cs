/*
 * Code-behind that only builds the window's XAML; colours and draw order come from bindings to the
 * view model set as its DataContext.
 */
namespace ZalroRo.DataEditingSoftware.Views.Oscilloscope
{
    /// <summary>
    /// 表示設定画面（線の色と描画順。オシロスコープとOscTestの表示設定ViewModelをDataContextにする）
    /// </summary>
    public partial class GraphSettingWindow : ZalroRo.Common.Mvvm.View.WindowBase
    {
        public GraphSettingWindow()
        {
            InitializeComponent();
        }
    }
}
