using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using ZalroRo.Application.Windows.ViewModel;
using ZalroRo.Common.Mvvm.Interactivity.InteractionRequest;

namespace ZalroRo.Application.Windows
{
    /// <summary>
    /// 単位と電子ギア設定画面。DataContext の UnitAndElectronicGearSettingViewModel の
    /// 閉じる要求とメッセージ表示要求をこの画面で処理する。
    /// </summary>
    public partial class UnitAndElectronicGearSettingWindow
    {
        public UnitAndElectronicGearSettingWindow()
        {
            InitializeComponent();
            this.DataContextChanged += (sender, e) =>
            {
                var vm = e.NewValue as UnitAndElectronicGearSettingViewModel;
                if (vm == null)
                {
                    return;
                }
                vm.CloseRequest.Raised += (s, args) => this.Close();
                vm.ShowMessageRequest.Raised += (s, args) =>
                {
                    var n = (ShowMessageNotification)args.Context;
                    n.Result = MessageBox.Show(this, n.Message, this.Title, n.ButtonStyle ?? MessageBoxButton.OK,
                        n.IconStyle ?? MessageBoxImage.None, n.DefaultButton ?? MessageBoxResult.None);
                };
            };
        }

        /// <summary>
        /// 設定モード・設定単位・指令単位の選択肢をクリックした後、その組の選択肢を ViewModel の値で表示し直す。
        /// </summary>
        private void Choice_Click(object sender, RoutedEventArgs e)
        {
            // A choice the view model refuses (a cancelled confirmation or a failed check) leaves
            // its value as it was and raises no change, so each choice of the group is read back.
            foreach (UIElement choice in ((Panel)sender).Children)
            {
                BindingOperations.GetBindingExpression(choice, ToggleButton.IsCheckedProperty)?.UpdateTarget();
            }
        }
    }
}
