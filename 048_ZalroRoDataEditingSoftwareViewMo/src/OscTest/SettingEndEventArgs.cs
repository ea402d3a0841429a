/*
 * Event data that carries a measurement condition together with whether the setting was confirmed
 * and whether the graph should be cleared; the constructor sets all three and they stay writable.
 */
#region Using

using ZalroRo.Common.Mvvm;
#endregion //Using

namespace ZalroRo.DataEditingSoftware.ViewModels.OscTest
{
    public class SettingEndEventArgs : System.EventArgs
    {
        public MeasurementConditionViewItem Condition { get; set; }

        public bool IsConfirmed { get; set; }

        public bool IsClearGraph { get; set; }

        public SettingEndEventArgs(MeasurementConditionViewItem condition, bool isConfirmed, bool isClearGraph)
        {
            Condition = condition;
            IsConfirmed = isConfirmed;
            IsClearGraph = isClearGraph;
        }
    }
}
