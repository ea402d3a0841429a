using System;
using System.Windows.Controls;
using System.Windows.Input;
using ZalroRo.Application.Controls;
using ZalroRo.DataEditingSoftware.ViewModels.ObdeLor;
using ZalroRo.DataEditingSoftware.WindowSettings;

namespace ZalroRo.DataEditingSoftware.Views.ObdeLor
{
    public partial class ObdeLorCheckPositioning : WindowBase
    {

        private ObdeLorCheckPositionViewModel vm;

        public ObdeLorCheckPositioning()
        {
            this.InitializeComponent();
        }

        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);
            vm = this.DataContext as ObdeLorCheckPositionViewModel;
            // The column's visibility is copied from the view model here and again on each grid
            // mouse press, so it only follows ChatteringVisibility at those moments. This needs
            // DataContext to already be a ObdeLorCheckPositionViewModel; otherwise vm is null and
            // this throws.
            datagridhidecontent.Visibility = vm.ChatteringVisibility;
            Datagrid.MouseDown += Datagrid_MouseDown;
            // Bound here, after the opening action has set the window's own title.
            SetBinding(TitleProperty, nameof(ObdeLorCheckPositionViewModel.NiEATCHPTitle));
        }

        void Datagrid_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            datagridhidecontent.Visibility = vm.ChatteringVisibility;
        }

        protected override void OnClosed(EventArgs e)
        {
            // Detaching the handler pairs with the subscription made in OnSourceInitialized.
            Datagrid.MouseDown -= Datagrid_MouseDown;
            GC.Collect();
            base.OnClosed(e);
        }
    }
}
