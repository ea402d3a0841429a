/*
 * Code-behind that only builds the window's XAML; all measurement settings come from bindings to
 * the view model in its DataContext.
 */
namespace ZalroRo.DataEditingSoftware.Views.Oscilloscope
{
    /// <summary>
    /// 計測設定画面（オシロスコープとOscTestの設定ViewModelをDataContextにする）
    /// </summary>
    public partial class OscilloscopeSettingWindow : ZalroRo.Common.Mvvm.View.WindowBase
    {
        public OscilloscopeSettingWindow()
        {
            InitializeComponent();
        }
    }
}
