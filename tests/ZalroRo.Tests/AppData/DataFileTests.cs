/*
 * Tests the data-file layer against temporary files and against the shipped data. It covers the
 * extension definition that maps file types to file names, a config file saved and loaded through
 * ConfigDataManager, the alarm/warning list filter, and the indirect-data and positioning test-run
 * settings. Tests that change the process's current directory do it through InDirectory. Tests
 * that set GlobalVariableSet keys clear them to null in a finally block, since that singleton is
 * shared by every test in the process. The last two tests read the files under
 * ServiceFactory.ShippedApp.DataDir, so they check those files as much as the code.
 */
using System.Collections.Generic;
using System.IO;
using Xunit;
using ZalroRo.Application.Data;
using ZalroRo.Application.Data.Files;
using ZalroRo.Application.Data.Files.ExtensionDefinition;
using ZalroRo.Application.Data.Files.SelectMotorEncoderFile;
using ZalroRo.Application.Data.Files.TestOperation;
using ZalroRo.Common.Utility;
using File = System.IO.File;
using XmlDocument = System.Xml.XmlDocument;
using XmlElement = System.Xml.XmlElement;

namespace ZalroRo.Tests.AppData
{
    /// <summary>
    /// The current directory belongs to the whole process, so a test that changes it must be in
    /// this collection, whose tests xUnit runs one at a time.
    /// </summary>
    [Collection("CurrentDirectory")]
    public class DataFileTests
    {
        /// <summary>
        /// Runs action with dir as the current directory and restores the previous one in finally,
        /// also when action throws; the first test lays out Resources\CommonData under its root and
        /// runs ExtensionManager.Initialize from there.
        /// </summary>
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
            // A random folder name under the temp path keeps runs apart; CommonData is created
            // empty, so the first Initialize finds no settings.xxext.
            string root = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            string common = Path.Combine(root, "Resources", "CommonData");
            Directory.CreateDirectory(common);

            // With the definition missing, Initialize is expected to throw ZalroRoException
            // carrying the message key for a file that cannot be opened; Assert.Throws also
            // requires that exact type.
            var missing = Assert.Throws<ZalroRoException>(() => InDirectory(root, ExtensionManager.Initialize));
            Assert.Equal("commonOpenFileErrorWithFilePath", missing.MessageKey);

            // The definition for series VPH has a Parameter row for function HA whose
            // classifications DISC and LINER are joined by '|', and an ALL row for the
            // device-information file.
            File.WriteAllText(Path.Combine(common, "settings.xxext"),
                "<extension><device_serieses name=\"VPH\">" +
                "<files type=\"Parameter\" function=\"HA\" classification=\"DISC|LINER\" extension_des=\"xxprm\" />" +
                "<files type=\"STD_DeviceInformationLoadDeviceInformation\" function=\"ALL\" classification=\"ALL\" extension_des=\"xxdai\" />" +
                "</device_serieses></extension>");
            InDirectory(root, ExtensionManager.Initialize);

            // The first lookup passes AUTO for series and classification, so these globals are set
            // to the definition's VPH and HA first; finally resets them to null for later tests.
            GlobalVariableSet.Instance.SetValue(GlobalVariableSet.GlobalKeys.DeviceSeriesEng, "VPH");
            GlobalVariableSet.Instance.SetValue(GlobalVariableSet.GlobalKeys.SwicthType, "HA");
            try
            {
                // Setting gives the stem "settings" with the extension_des of the matching row:
                // LINER is one of the HA Parameter row's '|'-separated classifications, so the
                // expected name is settings.xxprm.
                Assert.Equal("settings.xxprm", ExtensionManager.GetFileName(ExtensionManager.FileTypes.Setting,
                    ExtensionManager.DriverSeries.AUTO, "Parameter", ExtensionManager.DriverClassification.AUTO, "LINER"));
                // Default keeps the row's extension but gives the stem "default", so the ALL row
                // yields default.xxdai.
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
            // Save with no data object is expected to write SelectMotorEncoderData's initial data.
            // The file is deleted before the reads, so the asserts see only what ConfigDataManager
            // holds.
            string path = Path.GetTempFileName();
            FileOperation.Save<SelectMotorEncoderData>(path);
            ConfigDataManager.Instance.SetConfigData(FileOperation.Load<SelectMotorEncoderData>(path));
            File.Delete(path);

            SelectMotorEncoderData data = ConfigDataManager.Instance.GetConfigData<SelectMotorEncoderData>();
            // The expected initial data has three encoders, the third (index 2) with the ABS
            // encoder caption key, and motor No 3 for the image LINEAR_NLD-AM.jpg. Find gives null
            // when no motor has that image, and reading No then throws.
            Assert.Equal(3, data.Encoders.DataList.Count);
            Assert.Equal("_@_selectMotorEncoderSerialABSEncoder", data.Encoders.DataList[2].Button.Caption);
            Assert.Equal(3, data.Motors.DataList.Find(m => m.Image.Path == "LINEAR_NLD-AM.jpg").No);
        }

        [Fact]
        public void AlarmWarningListKeepsTheEntriesOfTheRequestedDisplayType()
        {
            string path = Path.GetTempFileName();
            // Entry 10 has its number padded with spaces and shows on VPH and VPV. Entry 11 shows
            // only on VPV. Entry 12 shows on VPH with ex_board 1 and ex_board_type 3.
            File.WriteAllText(path,
                "<list><AlarmWarning no=\" 10 \" type=\"A\" name=\"Over current\" seg=\"OC\" disp=\"VPH|VPV\" />" +
                "<AlarmWarning no=\"11\" type=\"W\" name=\"Overload\" seg=\"OL\" disp=\"VPV\" ex_board=\"2\" />" +
                "<AlarmWarning no=\"12\" type=\"A\" name=\"Encoder\" seg=\"EN\" disp=\"VPH\" ex_board=\"1\" ex_board_type=\"3\" /></list>");
            var alarms = new Dictionary<string, AlarmItem>();
            new AlarmWarningListFile().Load(path, "VPH", ref alarms);
            File.Delete(path);

            // Keys are number_exboard_exboardtype, with 0 for a missing attribute: " 10 " with
            // neither attribute gives 10_0_0 with the spaces dropped, 12 gives 12_1_3, and 11 is
            // left out because its disp lacks VPH. Comparing the key list also checks the order.
            Assert.Equal(new[] { "10_0_0", "12_1_3" }, new List<string>(alarms.Keys));
            Assert.Equal("Over current", alarms["10_0_0"].Name);
        }

        [Fact]
        public void AlarmWarningListGoesOnAfterADuplicateNumber()
        {
            string path = Path.GetTempFileName();
            // Two entries share number 10 and differ only in name.
            File.WriteAllText(path,
                "<list><AlarmWarning no=\"10\" type=\"A\" name=\"Overcurrent\" seg=\"OC\" disp=\"VPH\" />" +
                "<AlarmWarning no=\"10\" type=\"A\" name=\"Overcurrent 2\" seg=\"OC\" disp=\"VPH\" />" +
                "<AlarmWarning no=\"12\" type=\"A\" name=\"Encoder\" seg=\"EN\" disp=\"VPH\" /></list>");
            var alarms = new Dictionary<string, AlarmItem>();
            new AlarmWarningListFile().Load(path, "VPH", ref alarms);
            File.Delete(path);

            // The first entry of a number is kept and the later one dropped, and loading goes on
            // to entry 12 instead of stopping.
            Assert.Equal(new[] { "10_0_0", "12_0_0" }, new List<string>(alarms.Keys));
            Assert.Equal("Overcurrent", alarms["10_0_0"].Name);
        }

        [Fact]
        public void ShippedIndirectRowsFillTheUnitWordsAndTheTestRunStartWordSharesOneDevice()
        {
            // Reads the shipped A001_001 files, so a change to those files can fail this test.
            string merged = Path.Combine(ServiceFactory.ShippedApp.DataDir, "Resources", "A001_001", "MergedData");
            var ind = new XmlDocument();
            ind.Load(Path.Combine(merged, "STD", "settings.xxind"));
            var indDs = new IndirectDataSettingDataSet();
            var words = new List<int>();
            // Each row becomes a grid item with units "mm" and "1" and no input check, carrying
            // its value, precision "1" and unit_address_pos.
            foreach (XmlElement row in ind.GetElementsByTagName("parameter"))
            {
                indDs.AddDataGridItem(new IndirectDataSettingDataSet.DataGridItem("mm", "1")
                    { IsInputDataCheck = false, Value = row.GetAttribute("value"), Precision = "1", UnitAddressPos = int.Parse(row.GetAttribute("unit_address_pos")) });
                // The window sends the rows' longs in blocks from a block's first row, so they follow on.
                int no = int.Parse(row.GetAttribute("device_no").Substring(1));
                // device_no loses its one-character prefix. For example, rows at 100 and then 102
                // pass, since the first long takes words 100 and 101; a row at 104 after 100
                // fails.
                Assert.True(words.Count == 0 || no == words[words.Count - 1] + 1);
                words.AddRange(new[] { no, no + 1 });
            }
            // The 13 unit words go to row 0's unit address.
            int unitAddress = int.Parse(((XmlElement)ind.GetElementsByTagName("parameter")[0]).GetAttribute("unit_address").Substring(1));
            // unit_address also loses one prefix character; the loop adds its 13 words,
            // unitAddress to unitAddress + 12.
            for (int i = 0; i < 13; i++)
            {
                words.Add(unitAddress + i);
            }
            // GetValuesAndUnits is expected to give exactly 13 units, the count the loop above
            // assumes.
            indDs.GetValuesAndUnits(out _, out List<int> units);
            Assert.Equal(13, units.Count);
            // A HashSet of the same size means no word appears twice, so no row's long overlaps
            // another row or the unit words; no word may lie in 5000-6399 either.
            Assert.Equal(words.Count, new HashSet<int>(words).Count);
            Assert.DoesNotContain(words, w => 5000 <= w && w <= 6399);

            // Start writes stop time x 1000 + SEL x 100 + direction x 10 + start position to one long.
            var op = new TestOperationStruct();
            // Load fills op by ref from the shipped positioning test-run settings.
            new PositioningTestOperationFile().Load(Path.Combine(merged, "WindowSettingInformation", "settings.xxpos"), ref op);
            // Start position, direction, SEL and both stop times go to one device, and the start
            // positions' address is "R" plus the direction's number.
            Assert.Equal("R" + op.OperationDirection.device_number, op.StartPositions.DeviceAddress);
            Assert.All(new[] { op.SELSelection.device_number, op.StopTime.device_number, op.OldStopTime.device_number },
                n => Assert.Equal(op.OperationDirection.device_number, n));
            // Digits count from 1 at the ones place: start position is digit 1, direction 2, SEL
            // 3, and stop time starts at 4. For example, stop time 2, SEL 1, direction 0 and start
            // position 3 give 2 x 1000 + 1 x 100 + 0 x 10 + 3 = 2103.
            Assert.Equal(new[] { 1, 1, 2, 2, 3, 3, 4, 4 }, new int[] { op.StartPositions.StartDigit, op.StartPositions.EndDigit,
                op.OperationDirection.start_pos, op.OperationDirection.end_pos, op.SELSelection.start_pos, op.SELSelection.end_pos,
                op.StopTime.start_pos, op.OldStopTime.start_pos });
        }

        [Fact]
        public void NewIndirectDataSavedAndOpenedAgainKeepsItsUnitsAndRows()
        {
            string std = Path.Combine(ServiceFactory.ShippedApp.DataDir, "Resources", "A001_001", "MergedData", "STD");
            var prm = new XmlDocument();
            prm.Load(Path.Combine(std, "settings.xxprm"));
            var global = GlobalVariableSet.Instance;
            var unitLists = new List<List<string>>();
            try
            {
                // A New parameter window stores P161's setting unit (digit 2) and command unit (digit 3) texts;
                // the indirect window lists their candidates and reads the units back for its rows and Save.
                foreach (XmlElement p in prm.GetElementsByTagName("parameter"))
                {
                    // Only P161 rows count. The row at start_pos 2 sets deviceMode and the other
                    // sets deviceSigrip, each to the candidate text at the row's value index.
                    // unitLists keeps the lists in file order, and the test reads index 0 as the
                    // setting-unit list and 1 as the command-unit list, so the start_pos 2 row
                    // must come first.
                    if (p.GetAttribute("parameter_no") != "P161") continue;
                    StringManipulations.ToStringValueList(p.GetAttribute("candidate"), out List<string> list, '|');
                    unitLists.Add(list);
                    global.SetValue(p.GetAttribute("start_pos") == "2" ? GlobalVariableSet.GlobalKeys.deviceMode : GlobalVariableSet.GlobalKeys.deviceSigrip,
                        list[int.Parse(p.GetAttribute("value"))]);
                }
                // "as string" gives null when a key holds no string, and IndexOf below then gives
                // -1.
                string settingUnit = global.GetValue(GlobalVariableSet.GlobalKeys.SettingUnit) as string;
                string commandUnit = global.GetValue(GlobalVariableSet.GlobalKeys.CommandUnit) as string;

                // New rows from the STD file, one edited; Save writes the unit indexes and each row's unit and raw value.
                var saved = new XmlDocument();
                // unit_data stores list indexes, not texts: command_unit is the index in the
                // second list, setting_unit the index in the first.
                saved.LoadXml(string.Format("<parameters><unit_data command_unit=\"{0}\" setting_unit=\"{1}\" /></parameters>",
                    unitLists[1].IndexOf(commandUnit), unitLists[0].IndexOf(settingUnit)));
                var ind = new XmlDocument();
                ind.Load(Path.Combine(std, "settings.xxind"));
                var rows = new List<IndirectDataSettingDataSet.DataGridItem>();
                foreach (XmlElement row in ind.GetElementsByTagName("parameter"))
                {
                    var item = IndirectRow(row, settingUnit, commandUnit);
                    // Only the second row (index 1) is edited, to 25, so the checks cover a
                    // changed value as well as shipped ones.
                    item.Value = rows.Count == 1 ? "25" : item.Value;
                    rows.Add(item);
                    // ImportNode with deep false copies the row's attributes but no children; unit
                    // and value then replace the shipped ones with the item's unit value and raw
                    // value.
                    var written = (XmlElement)saved.DocumentElement.AppendChild(saved.ImportNode(row, false));
                    written.SetAttribute("unit", item.UnitValue.ToString());
                    written.SetAttribute("value", item.GetRawValue().ToString());
                }

                // Open takes the units from unit_data and reads the rows with them.
                System.Xml.XmlNode unitData = saved.SelectSingleNode("//parameters/unit_data");
                // Both indexes must be read, with -1 passed as the default, and must name deg and
                // 0.01, the units the shipped P161 values select.
                Assert.True(ZalroRo.Common.Xml.XmlReaderUtility.GetTargetAttribute(unitData, "setting_unit", out int settingIndex, -1));
                Assert.True(ZalroRo.Common.Xml.XmlReaderUtility.GetTargetAttribute(unitData, "command_unit", out int commandIndex, -1));
                Assert.Equal(new[] { "deg", "0.01" }, new[] { unitLists[0][settingIndex], unitLists[1][commandIndex] });
                var opened = saved.GetElementsByTagName("parameter");
                Assert.Equal(rows.Count, opened.Count);
                for (int i = 0; i < rows.Count; i++)
                {
                    // Each saved row, read again with the reopened units, must give the same
                    // parameter number, unit text and value as before Save; this shows the unit
                    // value and the raw value round-trip.
                    var item = IndirectRow((XmlElement)opened[i], unitLists[0][settingIndex], unitLists[1][commandIndex]);
                    Assert.Equal(new[] { rows[i].ParameterNo, rows[i].Unit, rows[i].Value }, new[] { item.ParameterNo, item.Unit, item.Value });
                }
                // The edited row shows deg, the setting unit, with the value 25 it was given.
                Assert.Equal(new[] { "deg", "25" }, new[] { rows[1].Unit, rows[1].Value });
            }
            finally
            {
                // Resets the two unit globals to null so later tests start without them.
                global.SetValue(GlobalVariableSet.GlobalKeys.SettingUnit, null);
                global.SetValue(GlobalVariableSet.GlobalKeys.CommandUnit, null);
            }
        }

        // A row as the indirect window reads it: its unit is the entry of unit_candidate at the file's unit
        // value, with P161 standing for the setting unit.
        private static IndirectDataSettingDataSet.DataGridItem IndirectRow(XmlElement row, string settingUnit, string commandUnit)
        {
            var item = new IndirectDataSettingDataSet.DataGridItem(settingUnit, commandUnit)
            {
                ParameterNo = row.GetAttribute("indirect_no"), UnitCandidate = row.GetAttribute("unit_candidate"),
                UnitCandidateValue = row.GetAttribute("unit_candidate_value"), PrecisionCandidate = row.GetAttribute("precision_candidate"),
                MinValue = row.GetAttribute("min_value"), MaxValue = row.GetAttribute("max_value"),
            };
            // The unit is the position of the file's unit attribute in unit_candidate_value, and
            // the text at that position of ViewUnitCandidate becomes the unit. For example, values
            // "0|1" with unit "1" pick the second view candidate. A unit not in the list gives -1,
            // and indexing with it throws, which fails the test.
            int unit = System.Array.IndexOf(item.UnitCandidateValue.Split('|'), row.GetAttribute("unit"));
            item.SetUnit(item.ViewUnitCandidate.Split('|')[unit]);
            item.Value = row.GetAttribute("value");
            return item;
        }
    }
}
