using System;
using ZalroRo.DataEditingSoftware.ViewModels.ObdeLor;

namespace ZalroRo.DataEditingSoftware.Views.ObdeLor
{
    /// <summary>
    /// NiEATパラメータ差分画面（ObdeLorParaDiffViewModelの一覧を表示する）
    /// </summary>
    public partial class ObdeLorParaDiff : WindowBase
    {
        private ObdeLorParaDiffViewModel vm;

        public ObdeLorParaDiff()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The title is bound here, after the opening action has set the window's own values.
        /// </summary>
        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);
            vm = DataContext as ObdeLorParaDiffViewModel;
            SetBinding(TitleProperty, nameof(ObdeLorParaDiffViewModel.ParadiffTitle));
        }

        /// <summary>
        /// Closing by the title bar releases the shared view model, as its CloseWindow does, so the
        /// wizard's next check opens a new list instead of activating this closed window.
        /// </summary>
        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
            if (vm != null && ObdeLorParaDiffViewModel.Instance == vm)
            {
                ObdeLorParaDiffViewModel.DestroyInstance();
            }
        }
    }
}
