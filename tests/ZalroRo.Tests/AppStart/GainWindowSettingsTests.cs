using System.Collections.Generic;
using System.IO;
using System.Xml;
using Xunit;
using ZalroRo.Application.Data.Files;

namespace ZalroRo.Tests.AppStart
{
    /// <summary>
    /// The real-time gain windows (041 RealTimeGainAdjustmentWindow from the main tool bar,
    /// AutoRealTimeGainAdjustmentWindow from the auto frequency response run) list one gain per
    /// group of their settings file and index the auto tuning level items of the same file by it.
    /// </summary>
    public class GainWindowSettingsTests
    {
        [Fact]
        public void ShippedGainSettingsHoldAnAutoTuningLevelItemForEveryGainGroup()
        {
            string path = Path.Combine(ServiceFactory.ShippedApp.DataDir, "Resources", "A001_001", "MergedData",
                "WindowSettingInformation", "settings.xxrtg");

            new AutoTuningLevelSettingFile().Load(path, out List<AutoTuningLevelSettingFile.ItemStruct> items);

            var doc = new XmlDocument();
            doc.Load(path);
            int groups = doc.GetElementsByTagName("group").Count;
            Assert.True(groups > 0 && items.Count >= groups, string.Format("{0} gain groups, {1} tuning items", groups, items.Count));
        }
    }
}
