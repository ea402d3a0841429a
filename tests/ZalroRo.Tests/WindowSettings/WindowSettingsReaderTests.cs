using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;
using ZalroRo.DataEditingSoftware.WindowSettings;
using ZalroRo.DataEditingSoftware.WindowSettings.OscTest;
using ZalroRo.DataEditingSoftware.WindowSettings.StatusDisplay;
using ZalroRo.SystemCommon;
using Osc = ZalroRo.DataEditingSoftware.WindowSettings.Oscilloscope;

namespace ZalroRo.Tests.WindowSettings
{
    public class WindowSettingsReaderTests
    {
        private static string WriteFile(string xml)
        {
            string path = Path.Combine(Path.GetTempPath(), "ws_" + Path.GetRandomFileName() + ".xml");
            File.WriteAllText(path, xml);
            return path;
        }

        [Fact]
        public void MalformedOrMissingFileGivesTheSettingFileError()
        {
            string path = WriteFile("<status_display><group no=\"1\"></status_display>");
            try
            {
                var ex = Assert.Throws<ZalroRoException>(() => WindowSettingsReader.LoadSettingsFile<StatusDisplay>(path));
                Assert.Equal("commonControlSettingFileError", ex.MessageKey);
                Assert.Throws<ZalroRoException>(() => StatusDisplayReader.LoadSettingsFile(path + ".none"));
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public void StatusDisplaySubGroupsInheritWhatTheyLeaveOut()
        {
            string path = WriteFile(
                "<status_display><group no=\"1\" quiet_interval=\"200\" rush_interval=\"20\">" +
                "<items><item label=\"speed\" caption=\"Speed\" device_address=\"0x10\" /></items>" +
                "<groups init_no=\"2\"><group no=\"2\" rush_interval=\"50\"><items /></group></groups>" +
                "</group></status_display>");
            try
            {
                StatusDisplay settings = StatusDisplayReader.LoadSettingsFile(path);

                Group sub = settings.GroupList[0].SubGroups.GroupList[0];
                Assert.Equal(200, sub.QuietInterval);
                Assert.Equal(50, sub.RushInterval);
                Assert.Equal("0x10", Assert.Single(sub.ItemList).DeviceAddress);
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public void ShippedSwitchBoxModesAreFoundByTheirTabNamesAndTheirCandidatesSplit()
        {
            // 041 SwitchBoxWindowVPH keeps one ModeData per <mode> under its mode_ctrl_id, looks each
            // up by its tab's name (Set, button registration), splits the candidates on '|' and writes
            // a number as device_data_length X bits; Create_D_AccessArray places even D addresses only.
            var doc = new System.Xml.XmlDocument();
            doc.Load(Path.Combine(ServiceFactory.ShippedApp.DataDir, "Resources", "A001_001", "MergedData", "WindowSettingInformation", "settings.xxrmo"));
            var data = new ZalroRo.Application.Data.SwitchBoxVPHDataSet { ModeDataList = new List<ZalroRo.Application.Data.ModeData>() };
            foreach (System.Xml.XmlElement mode in doc.GetElementsByTagName("mode"))
            {
                var combo = (System.Xml.XmlElement)mode.SelectSingleNode("combobox");
                data.ModeDataList.Add(new ZalroRo.Application.Data.ModeData
                {
                    Ctl_id = mode.GetAttribute("mode_ctrl_id"),
                    Device_d_address = mode.GetAttribute("device_d_address"),
                    CommoData = new ZalroRo.Application.Data.CommboBoxData { Candidate = combo.GetAttribute("candidate_caption"), Device_data_Length = int.Parse(combo.GetAttribute("device_data_length")) },
                });
            }

            foreach (string tab in new[] { "mode1TabItem", "mode2TabItem", "mode3TabItem", "mode4TabItem" })
            {
                ZalroRo.Application.Data.ModeData mode = data.GetModeData(tab);
                Assert.True(mode != null, tab);
                Assert.All(mode.CommoData.Candidate.Split('|'), c => Assert.InRange(int.Parse(c), 0, (1 << mode.CommoData.Device_data_Length) - 1));
                ZalroRo.Application.Usb.Usb.SplitDeviceCode(mode.Device_d_address, out _, out int readNo);
                Assert.True(readNo % 2 == 0, tab + " reads " + mode.Device_d_address);
            }
        }

        [Fact]
        public void OscilloscopeChannelsTakeTheSharedScalesColoursAndTargetUnits()
        {
            string path = WriteFile(
                "<oscilloscope>" +
                "<line_colors><line_color no=\"1\" color_r=\"255\" caption=\"Red\" /></line_colors>" +
                "<measuring_targets><measuring_target no=\"5\" caption=\"Speed\"><units /></measuring_target>" +
                "<units><unit no=\"1\" caption=\"rpm\" /></units><device_addresses /></measuring_targets>" +
                "<channels><channel no=\"1\"><graph><scales><scale no=\"2\" caption=\"own\" /></scales><offsets /><line_colors /></graph>" +
                "<measuring_targets><measuring_target no=\"5\" /></measuring_targets></channel>" +
                "<scales init_no=\"2\"><scale no=\"2\" value=\"10\" caption=\"10\" /></scales><offsets><offset no=\"1\" /></offsets></channels>" +
                "<cursors><cursor type=\"1\"><line_colors /></cursor></cursors>" +
                "<trigger><threshold><line_colors /></threshold></trigger>" +
                "</oscilloscope>");
            try
            {
                var osc = OscilloscopeReader.LoadSettingsFile(path);

                var graph = osc.ChannelList.ValueList[0].Graph;
                Assert.Equal(2, graph.ScaleList.InitNo);
                Assert.Equal(10, graph.ScaleList.ValueList[0].Value);
                Assert.Equal("own", graph.ScaleList.ValueList[0].Caption);
                Assert.Equal(255, graph.LineColorList.ValueList[0].ColorR);
                Assert.Equal("Red", osc.CursorList[0].LineColorList.ValueList[0].Caption);
                MeasuringTarget target = osc.ChannelList.ValueList[0].MeasuringTargetList.ValueList[0];
                Assert.Equal("Speed", target.Caption);
                Assert.Equal("rpm", target.UnitList.ValueList[0].Caption);
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public void ShippedOscilloscopeAndOscTestChannelsAreNumberedAndTargetedAsTheWindowsReadThem()
        {
            string folder = Path.Combine(ServiceFactory.ShippedApp.DataDir, "Resources", "A001_001", "MergedData", "WindowSettingInformation");
            var osc = Osc.OscilloscopeReader.LoadSettingsFile(Path.Combine(folder, "settings.xxosc"), Path.Combine(folder, "default.xxosc"));
            var opt = OscilloscopeReader.LoadSettingsFile(Path.Combine(folder, "settings.xxopt"));

            AssertNumberedAsIndexed(osc.ChannelList.ValueList.Select(c => (c.No, c.Caption, c.Graph.ScaleList.ValueList.Count, c.Graph.ScaleList.InitIndex, c.Graph.OffsetList.ValueList.Count, c.Graph.OffsetList.InitIndex)).ToList(),
                osc.Trigger.TargetChannelList.InitNo, osc.Trigger.TargetChannelList.ValueList.Select(t => (t.No, t.Caption)).Single(), osc.TimeScaleList.ValueList.Count, osc.TimeScaleList.InitIndex);
            AssertNumberedAsIndexed(opt.ChannelList.ValueList.Select(c => (c.No, c.Caption, c.Graph.ScaleList.ValueList.Count, c.Graph.ScaleList.InitIndex, c.Graph.OffsetList.ValueList.Count, c.Graph.OffsetList.InitIndex)).ToList(),
                opt.Trigger.TargetChannelList.InitNo, opt.Trigger.TargetChannelList.ValueList.Select(t => (t.No, t.Caption)).Single(), opt.TimeScaleList.ValueList.Count, opt.TimeScaleList.InitIndex);

            // The oscilloscope's channel view model takes a channel's first two targets as its input
            // and output targets, and its setting dialog names CH4's IO lines after the sub-targets
            // of those two; the default target measures at a device address.
            foreach (var channel in osc.ChannelList.ValueList.Concat(osc.IOChannelList.ValueList))
            {
                Osc.MeasuringTargets targets = channel.MeasuringTargetList;
                Assert.True(targets.ValueList.Count >= 2, channel.Caption);
                Assert.Equal(targets.InitNo, targets.ValueList[0].No);
                Assert.False(string.IsNullOrEmpty(Measured(targets).DeviceAddress), channel.Caption);
            }
            Assert.All(osc.ChannelList.ValueList[3].MeasuringTargetList.ValueList.Take(2), t => Assert.NotEmpty(t.MeasuringTargetList.ValueList));

            // The target view models take the address from a target's device address list when it
            // has one, so a target at its own address lists none. The ObdeLor collision stop sets a
            // device number on CH1-CH3's one-word device target (No 99); SMT and the CheckPosition
            // screen read CH4's default sub-target address as a letter and hex digits.
            Assert.All(osc.ChannelList.ValueList.Concat(osc.IOChannelList.ValueList).SelectMany(c => c.MeasuringTargetList.ValueList)
                .Where(t => !string.IsNullOrEmpty(t.DeviceAddress)), t => Assert.Null(t.DeviceAddressList));
            Assert.All(opt.ChannelList.ValueList.SelectMany(c => c.MeasuringTargetList.ValueList)
                .Where(t => !string.IsNullOrEmpty(t.DeviceAddress)), t => Assert.Null(t.DeviceAddressList));
            // The FFT window tells CH1-CH3's target by address: [0] speed, [1] or [3] current, [2]
            // the one-word device.
            Assert.All(osc.ChannelList.ValueList.Take(3), c =>
            {
                Osc.MeasuringTarget word = c.MeasuringTargetList.ValueList[2];
                Assert.Equal(99, word.No);
                Assert.True(word.IsWordAccess);
                Assert.Contains(word.DeviceAddressList.ValueList, d => d.No == word.DeviceAddressList.InitNo);
                Assert.NotEqual(c.MeasuringTargetList.ValueList[0].DeviceAddress, c.MeasuringTargetList.ValueList[3].DeviceAddress);
            });
            // A sample is drawn as sample x full scale (init value) / 32767 for every target but a signal (type 2).
            Assert.All(osc.ChannelList.ValueList.SelectMany(c => c.MeasuringTargetList.ValueList).Where(t => t.Type != 2), t => Assert.True(t.InitValue > 0, t.Caption));
            Assert.All(opt.ChannelList.ValueList.SelectMany(c => c.MeasuringTargetList.ValueList).Where(t => t.Type != 2), t => Assert.True(t.InitValue > 0, t.Caption));
            // SMT measures CH3's first target as the position deviation; the check-position Start
            // records CH3's third as the position, a long at one R address, and reads CH4's seventh
            // sub-target as the in-position input, which SMT looks up by No 207.
            List<MeasuringTarget> ch3 = opt.ChannelList.ValueList[2].MeasuringTargetList.ValueList;
            Assert.Equal("Position deviation", ch3[0].Caption);
            Assert.True(ZalroRo.Application.Usb.Usb.SplitDeviceCode(ch3[2].DeviceAddress, out var type, out _) && type == ZalroRo.Application.Usb.Usb.DeviceTypes.DeviceR, ch3[2].DeviceAddress);
            Assert.True(ch3[2].DeviceAddressList == null && !ch3[2].IsWordAccess);
            MeasuringTargets ch4 = opt.ChannelList.ValueList[3].MeasuringTargetList;
            MeasuringTargets ch4Sub = ch4.ValueList.Single(t => t.No == ch4.InitNo).MeasuringTargetList;
            Assert.Contains(ch4Sub.ValueList, t => t.No == 207);
            foreach (string ioAddress in new[] { ch4Sub.ValueList.Single(t => t.No == ch4Sub.InitNo).DeviceAddress, ch4Sub.ValueList[6].DeviceAddress })
            {
                Assert.StartsWith("X", ioAddress);
                Assert.True(int.TryParse(ioAddress.Substring(1), System.Globalization.NumberStyles.HexNumber, null, out _), ioAddress);
            }
        }

        /// <summary>
        /// The target a channel measures by default: its init target, or that target's init sub-target.
        /// </summary>
        private static Osc.MeasuringTarget Measured(Osc.MeasuringTargets targets)
        {
            Osc.MeasuringTarget target = targets.ValueList.Single(t => t.No == targets.InitNo);
            return target.MeasuringTargetList == null ? target : Measured(target.MeasuringTargetList);
        }

        /// <summary>
        /// Both windows index their channel list and channel scales by the channel no (048
        /// ChannelSettingViewModel.Id) and take as trigger target the channel whose Id is the target
        /// no; the channel selectors offer the graph's scales and offsets, the time scale box the time scales.
        /// </summary>
        private static void AssertNumberedAsIndexed(List<(byte No, string Caption, int Scales, int ScaleInit, int Offsets, int OffsetInit)> channels,
            byte targetInitNo, (byte No, string Caption) target, int timeScales, int timeScaleInit)
        {
            Assert.Equal(Enumerable.Range(0, channels.Count), channels.Select(c => (int)c.No));
            Assert.All(channels, c => Assert.True(c.Scales > 1 && c.ScaleInit >= 0 && c.Offsets > 1 && c.OffsetInit >= 0, c.Caption));
            Assert.Equal(targetInitNo, target.No);
            Assert.Equal(target.Caption, channels[target.No].Caption);
            Assert.True(timeScales > 1 && timeScaleInit >= 0);
        }
    }
}
