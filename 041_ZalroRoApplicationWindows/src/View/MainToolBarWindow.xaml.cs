/*
 * Publishes the most recently constructed toolbar window through a static field and, once the
 * window has loaded, passes itself to its view model when the DataContext is a
 * MainToolBarViewModel.
 */
namespace ZalroRo.Application.Windows.View
{
    using ZalroRo.Application.Windows.ViewModel;
    using ZalroRo.Common.Mvvm.View;
    using System.Windows;

    /// <summary>
    /// MainToolBarWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class MainToolBarWindow : WindowBase
    {
        /// <summary>
        /// 表示中のメインツールバー
        /// </summary>
        public static MainToolBarWindow MainToolBarWindow_;

        public MainToolBarWindow()
        {
            InitializeComponent();
            MainToolBarWindow_ = this;
            UnQuoteControlHeader(this.Content as FrameworkElement);
            this.Loaded += MainToolBarWindow_Loaded;
        }

        void MainToolBarWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // When the DataContext is null or of another type, no window reference is passed on.
            var viewModel = this.DataContext as MainToolBarViewModel;
            if (viewModel != null)
            {
                viewModel.WindowInstance = this;
            }
        }
    }
}
