/*
 * Declares a viewer window with no members of its own, so all its behavior comes from
 * AutoFrequencyResponseMeasurementWindow.
 */
namespace ZalroRo.Application.Windows
{
    /// <summary>
    /// 周波数特性自動測定ビューア
    /// </summary>
    public class AutoFrequencyResponseMeasurementViewer :
        AutoFrequencyResponseMeasurementWindow
    {
        /// <summary>
        /// Passes the device connection and status provider unchanged to the base constructor and
        /// adds no setup.
        /// </summary>
        public AutoFrequencyResponseMeasurementViewer(
                                                    ZalroRo.Service.ConnectingDevice connection,
                                                    ZalroRo.Service.IStatusProvider statusProvider)
            : base(connection, statusProvider)
        {
        }
    }
}
