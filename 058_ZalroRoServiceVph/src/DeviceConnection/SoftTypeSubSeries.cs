/*
 * Holds one string for ISoftTypeSubSeries callers; the value starts as an empty string and changes
 * only through the SubSeries setter.
 */
using ZalroRo.DeviceControls;
using ZalroRo.DeviceControls.Vph;
using ZalroRo.Service.DeviceConnection;
using ZalroRo.Service.Vph;

namespace ZalroRo.Service.Vph.DeviceConnection
{
    /// <summary>
    /// 引き外し装置タイプのサブシリーズを保持する
    /// </summary>
    public class SoftTypeSubSeries : ISoftTypeSubSeries
    {
        /// <summary>
        /// SubSeries
        /// </summary>
        private string softtypeSubSeries_ = string.Empty;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public SoftTypeSubSeries()
        {
        }

        /// <summary>
        /// SubSeries
        /// </summary>
        public string SubSeries
        {
            // Returns the last assigned text, or empty if none was set.
            get { return this.softtypeSubSeries_; }
            // Stores the value as given with no checks, so a null passes straight through.
            set { this.softtypeSubSeries_ = value; }
        }
    }
}
