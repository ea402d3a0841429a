using ZalroRo.Common.Mvvm.ViewModel;
using ZalroRo.Service.DeviceConnection;

namespace ZalroRo.DataEditingSoftware.ViewModels.SelectDevice
{
    /// <summary>
    /// 主回路定格情報
    /// </summary>
    public class DriverMainPowerViewItem : DynamicViewModel<IDriverMainPower>
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="mainPower">主回路定格情報</param>
        public DriverMainPowerViewItem(IDriverMainPower mainPower)
            : base(mainPower)
        {
            // 無し
        }
    }
}
