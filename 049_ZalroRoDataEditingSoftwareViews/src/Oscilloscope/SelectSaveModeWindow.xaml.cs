/*
 * Code-behind that only builds the window's XAML; the choice itself is bound to its DataContext.
 */
namespace ZalroRo.DataEditingSoftware.Views.Oscilloscope
{
    /// <summary>
    /// 波形の保存範囲（全データ／カーソル間）を選ぶ画面
    /// </summary>
    public partial class SelectSaveModeWindow : ZalroRo.Common.Mvvm.View.WindowBase
    {
        public SelectSaveModeWindow()
        {
            InitializeComponent();
        }
    }
}
