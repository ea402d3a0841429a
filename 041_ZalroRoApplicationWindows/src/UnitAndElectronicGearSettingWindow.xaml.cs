using System.Windows;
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
    }
}
