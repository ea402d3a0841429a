using ZalroRo.Common.Mvvm.ViewModel;
using ZalroRo.Service.DeviceConnection;

namespace ZalroRo.DataEditingSoftware.ViewModels.SelectDevice
{
    /// <summary>
    /// 出力容量
    /// </summary>
    public class DriverOutputCapacityViewItem : DynamicViewModel<IDriverOutputCapacity>
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="outputCapacity">出力容量</param>
        public DriverOutputCapacityViewItem(IDriverOutputCapacity outputCapacity)
            : base(outputCapacity)
        {
            // 無し
        }
    }
}
