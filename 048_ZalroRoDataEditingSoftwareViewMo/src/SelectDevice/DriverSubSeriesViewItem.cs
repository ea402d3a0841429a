using ZalroRo.Common.Mvvm.ViewModel;
using ZalroRo.Service.DeviceConnection;

namespace ZalroRo.DataEditingSoftware.ViewModels.SelectDevice
{
    /// <summary>
    /// ドライバ系列サブ情報
    /// </summary>
    public class DriverSubSeriesViewItem : DynamicViewModel<IDriverSubSeries>
    {
        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="subSeries">系列サブ情報</param>
        public DriverSubSeriesViewItem(IDriverSubSeries subSeries)
            : base(subSeries)
        {
            // 無し
        }
    }
}
