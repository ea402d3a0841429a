using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using Xunit;
using ZalroRo.Application.Data;
using ZalroRo.Application.Data.Files;
using ZalroRo.Application.Windows.Model;

namespace ZalroRo.Tests.AppStart
{
    /// <summary>
    /// The real-time gain windows (041 RealTimeGainAdjustmentWindow from the main tool bar,
    /// AutoRealTimeGainAdjustmentWindow from the auto frequency response run) list one gain per
    /// group of their settings file and index the auto tuning level items of the same file by it.
    /// A parameter row takes its address, limits and candidates from the parameter file's row of its
    /// number and start position (GetParameterItem).
    /// </summary>
    [Collection("CurrentDirectory")]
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

            ServiceFactory.ShippedApp.Run(RowsResolveToParametersOfTheirOwn);
        }

        private static void RowsResolveToParametersOfTheirOwn()
        {
            var rtg = new XmlDocument();
            rtg.Load(Path.Combine("Resources", "A001_001", "MergedData", "WindowSettingInformation", "settings.xxrtg"));
            var prm = new XmlDocument();
            prm.Load(Path.Combine("Resources", "A001_001", "MergedData", "STD", "settings.xxprm"));
            RealTimeServoAdjustmentModel model = RealTimeServoAdjustmentModel.Instance;
            RealTimeGainItem Row(string step, int row) => model.GetInitRealTimeGainItem(rtg.SelectSingleNode("//step[@no='" + step + "']").ChildNodes[row]);
            XmlElement Found(RealTimeGainItem item) => prm.SelectNodes("parameters/parameter[@parameter_no='" + item.ParameterNo + "']").Cast<XmlElement>()
                .FirstOrDefault(p => item.StartPos == 0 || p.GetAttribute("start_pos") == item.StartPos.ToString());

            // The Step1 -> Step3 sync (SynchronizeRAM, rows 0-5) takes two rows of one parameter number
            // as one packed word split at the Step3 row's start position.
            for (int row = 0; row <= 5; row++)
            {
                RealTimeGainItem step1 = Row("1", row), step3 = Row("3", row);
                Assert.True(Found(step1) != null && Found(step3) != null && step1.ParameterNo != step3.ParameterNo,
                    string.Format("row {0}: Step1 '{1}', Step3 '{2}'", row, step1.ParameterNo, step3.ParameterNo));
            }

            // The ATLv FB filter order combo lists the candidates of row 6.
            XmlElement order = Found(Row("0", 6));
            Assert.True(order != null && order.GetAttribute("candidate") != "", "FB filter order has no candidates");
            Assert.Equal(order.GetAttribute("candidate").Split('|').Length, order.GetAttribute("candidate_value").Split('|').Length);
        }
    }
}
