using ZalroRo.Common.Mvvm.ViewModel;
using ZalroRo.Service.DeviceConnection;

namespace ZalroRo.DataEditingSoftware.ViewModels.SelectDevice
{
    /// <summary>
    /// 定格入力
    /// </summary>
    public class DriverPowerInputViewItem : DynamicViewModel<IDriverPowerInput>
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="input">定格入力</param>
        public DriverPowerInputViewItem(IDriverPowerInput input)
            : base(input)
        {
            // 無し
        }
    }
}
