using ZalroRo.Common.Mvvm.ViewModel;
using ZalroRo.Service.DeviceConnection;

namespace ZalroRo.DataEditingSoftware.ViewModels.SelectDevice
{
    /// <summary>
    /// ドライバ系列情報
    /// </summary>
    public class DriverSeriesViewItem : DynamicViewModel<IDriverSeries>
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="series">系列情報</param>
        public DriverSeriesViewItem(IDriverSeries series)
            : base(series)
        {
            // 無し
        }
    }
}
