using System.Collections.Generic;
using System.IO;
using Xunit;
using ZalroRo.Application.Data;
using ZalroRo.Application.Data.Files;
using ZalroRo.Application.Data.Files.ExtensionDefinition;
using ZalroRo.Application.Data.Files.SelectMotorEncoderFile;
using ZalroRo.Common.Utility;
using File = System.IO.File;

namespace ZalroRo.Tests.AppData
{
    [Collection("CurrentDirectory")]
    public class DataFileTests
    {
        private static void InDirectory(string dir, System.Action action)
        {
            string cwd = Directory.GetCurrentDirectory();
            try
            {
                Directory.SetCurrentDirectory(dir);
                action();
            }
            finally
            {
                Directory.SetCurrentDirectory(cwd);
            }
        }

        [Fact]
        public void ExtensionManagerResolvesFileNamesFromTheDefinitionAndReportsAMissingFile()
        {
            string root = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            string common = Path.Combine(root, "Resources", "CommonData");
            Directory.CreateDirectory(common);

            var missing = Assert.Throws<ZalroRoException>(() => InDirectory(root, ExtensionManager.Initialize));
            Assert.Equal("commonOpenFileErrorWithFilePath", missing.MessageKey);

            File.WriteAllText(Path.Combine(common, "settings.xxext"),
                "<extension><device_serieses name=\"VPH\">" +
                "<files type=\"Parameter\" function=\"HA\" classification=\"DISC|LINER\" extension_des=\"xxprm\" />" +
                "<files type=\"STD_DeviceInformationLoadDeviceInformation\" function=\"ALL\" classification=\"ALL\" extension_des=\"xxdai\" />" +
                "</device_serieses></extension>");
            InDirectory(root, ExtensionManager.Initialize);

            GlobalVariableSet.Instance.SetValue(GlobalVariableSet.GlobalKeys.DeviceSeriesEng, "VPH");
            GlobalVariableSet.Instance.SetValue(GlobalVariableSet.GlobalKeys.SwicthType, "HA");
            try
            {
                Assert.Equal("settings.xxprm", ExtensionManager.GetFileName(ExtensionManager.FileTypes.Setting,
                    ExtensionManager.DriverSeries.AUTO, "Parameter", ExtensionManager.DriverClassification.AUTO, "LINER"));
                Assert.Equal("default.xxdai", ExtensionManager.GetFileName(ExtensionManager.FileTypes.Default,
                    "VPH", "STD_DeviceInformationLoadDeviceInformation", "ALL", "ALL"));
            }
            finally
            {
                GlobalVariableSet.Instance.SetValue(GlobalVariableSet.GlobalKeys.DeviceSeriesEng, null);
                GlobalVariableSet.Instance.SetValue(GlobalVariableSet.GlobalKeys.SwicthType, null);
            }
            Directory.Delete(root, true);
        }

        [Fact]
        public void ConfigDataFileSavedWithItsInitialDataLoadsBackThroughConfigDataManager()
        {
            string path = Path.GetTempFileName();
            FileOperation.Save<SelectMotorEncoderData>(path);
            ConfigDataManager.Instance.SetConfigData(FileOperation.Load<SelectMotorEncoderData>(path));
            File.Delete(path);

            SelectMotorEncoderData data = ConfigDataManager.Instance.GetConfigData<SelectMotorEncoderData>();
            Assert.Equal(3, data.Encoders.DataList.Count);
            Assert.Equal("_@_selectMotorEncoderSerialABSEncoder", data.Encoders.DataList[2].Button.Caption);
            Assert.Equal(3, data.Motors.DataList.Find(m => m.Image.Path == "LINEAR_NLD-AM.jpg").No);
        }

        [Fact]
        public void AlarmWarningListKeepsTheEntriesOfTheRequestedDisplayType()
        {
            string path = Path.GetTempFileName();
            File.WriteAllText(path,
                "<list><AlarmWarning no=\" 10 \" type=\"A\" name=\"Over current\" seg=\"OC\" disp=\"VPH|VPV\" />" +
                "<AlarmWarning no=\"11\" type=\"W\" name=\"Overload\" seg=\"OL\" disp=\"VPV\" ex_board=\"2\" />" +
                "<AlarmWarning no=\"12\" type=\"A\" name=\"Encoder\" seg=\"EN\" disp=\"VPH\" ex_board=\"1\" ex_board_type=\"3\" /></list>");
            var alarms = new Dictionary<string, AlarmItem>();
            new AlarmWarningListFile().Load(path, "VPH", ref alarms);
            File.Delete(path);

            Assert.Equal(new[] { "10_0_0", "12_1_3" }, new List<string>(alarms.Keys));
            Assert.Equal("Over current", alarms["10_0_0"].Name);
        }
    }
}
