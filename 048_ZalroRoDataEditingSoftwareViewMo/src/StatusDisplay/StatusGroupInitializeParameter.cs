/*
 * Bundles what a group view model receives in Initialize: its settings group, whether it starts
 * monitoring, and any saved user choices.
 */
using ZalroRo.DataEditingSoftware.WindowSettings.StatusDisplay;

namespace ZalroRo.DataEditingSoftware.ViewModels.StatusDisplay
{
    public class StatusGroupInitializeParameter
    {
        public Group Group { get; set; }
        public bool StartsMonitor { get; set; }
        public StatusDisplayRestoreInfo RestoreInfo { get; set; }
    }
}
