/*
 * Subclass that adds nothing beyond passing the given device connection to the base window's
 * constructor.
 */
using ZalroRo.Service;

namespace ZalroRo.Application.Windows
{
    public class FrequencyResponseMeasurementViewer : FrequencyResponseMeasurementWindow
    {
        public FrequencyResponseMeasurementViewer(ConnectingDevice connection) : base(connection)
        {
        }
    }
}
