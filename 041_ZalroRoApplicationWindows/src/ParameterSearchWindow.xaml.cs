/*
 * Code-behind for the parameter item-name search window; it only loads the XAML layout.
 */
namespace ZalroRo.Application.Windows
{
    /// <summary>
    /// パラメータ設定 項目名検索画面（DataContext：ParameterSearchViewModel）
    /// </summary>
    public partial class ParameterSearchWindow
    {
        public ParameterSearchWindow()
        {
            InitializeComponent();
        }
    }
}
