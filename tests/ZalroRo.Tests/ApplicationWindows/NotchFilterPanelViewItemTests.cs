/*
 * Builds a notch filter panel from a config of four notch filters and two gains that all share one
 * set of parameter limits. It then checks that reflecting saved spectrum data which names a
 * selected gain but has no notch filter section still moves the panel to that gain and raises
 * PropertyChanged for SelectedGain.
 */
using System.Collections.Generic;
using Xunit;
using ZalroRo.Application.Windows.ViewModel.Frequency;
using ZalroRo.DataEditingSoftware.IOData.Frequency.Spectrum;
using Config = ZalroRo.DataEditingSoftware.WindowSettings.Frequency;

namespace ZalroRo.Tests.ApplicationWindows
{
    public class NotchFilterPanelViewItemTests
    {
        private static Config.NotchFilterParameter Parameter()
        {
            return new Config.NotchFilterParameter { StartDigit = 1, EndDigit = 4, MinValue = 0, MaxValue = 4000, InitValue = 100, Caption = "Frequency" };
        }

        private static Config.NotchFilter Filter()
        {
            // Each part gets its own parameter object from Parameter(), so no two parts share one
            // instance.
            return new Config.NotchFilter { DeviceAddress = "R5472", ParameterNo = "P236", CentralFrequency = Parameter(), BandwidthRatio = Parameter(), Depth = Parameter() };
        }

        private static NotchFilterPanelViewItem Panel()
        {
            var config = new Config.NotchFilters
            {
                NotchFilterList = new List<Config.NotchFilter> { Filter(), Filter(), Filter(), Filter() },
                GainList = new List<Config.Gain>
                {
                    new Config.Gain { No = 0, Caption = "Gain 0", NotchFilter = Filter() },
                    new Config.Gain { No = 1, Caption = "Gain 1", NotchFilter = Filter() },
                },
                MinFrequency = Parameter(),
                BandwidthRatio = Parameter(),
            };
            var panel = new NotchFilterPanelViewItem();
            // Initialize has to run before ReflectFromInputData, because the panel takes its gains
            // from Config.
            panel.Initialize(new NotchFilterPanelViewItemInitInfo { Config = config });
            return panel;
        }

        [Fact]
        public void SavedSpectrumWithASelectedGainButNoNotchFilterSectionNotifiesTheNewGain()
        {
            var panel = Panel();
            var changed = new List<string>();
            // The handler is attached before the reflect call, so the notification that call
            // raises is recorded.
            panel.PropertyChanged += (s, e) => changed.Add(e.PropertyName);

            // Only SelectedGain is set, and every other member of the data is left unset.
            panel.ReflectFromInputData(new FrequencySpectrumData { SelectedGain = new Gain { No = 1 } });

            // Gain No 1 is the second of the two configured gains.
            Assert.Equal(1, panel.SelectedGain.No);
            Assert.Contains("SelectedGain", changed);
        }
    }
}
