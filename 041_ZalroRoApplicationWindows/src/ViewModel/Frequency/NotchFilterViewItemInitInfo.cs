/*
 * Carries what NotchFilterViewItem.Initialize needs: the filter's window configuration, the graph
 * cursor data, the device connection, the messenger, the panel's shared parameters and the
 * read-only flag.
 */
using ZalroRo.Application.Data;
using ZalroRo.DataEditingSoftware.WindowSettings.Frequency;
using ZalroRo.Service;
using ZalroRo.Service.Frequency;
using NotchFilterParameter = ZalroRo.Service.Frequency.NotchFilterParameter;

namespace ZalroRo.Application.Windows.ViewModel.Frequency
{
    public class NotchFilterViewItemInitInfo
    {
        public ZalroRo.DataEditingSoftware.WindowSettings.Frequency.NotchFilter Config { get; set; }
        public GraphCursorData CursorData { get; set; }
        public ConnectingDevice Connection { get; set; }
        public IShowMessage Messenger { get; set; }
        /// <summary>
        /// These two are the panel's shared Model objects, not per-filter copies.
        /// </summary>
        public NotchFilterParameter MinFrequency { get; set; }
        public NotchFilterParameter BandwidhRatio { get; set; }
        public bool IsReadOnly { get; set; }

        public NotchFilterViewItemInitInfo()
        {
        }
    }
}
