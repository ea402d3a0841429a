/*
 * Drives the VPH-to-VPV conversion window end to end. Each test writes a VPH parameter file, and
 * sometimes a program file, to a fresh temp folder and drops it on the FunctionCall form through
 * its private drag-drop handler. It then presses Convert, reads the saved VPV file back as XML and
 * checks the converted parameters. UiRunner runs each body on an STA thread in the tool's output
 * folder and clicks the default button of each modal dialog, which also accepts the save dialog.
 * VphFile is a template the tests adapt with exact string replacements.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Xml.Linq;
using ConvertTool_VPHtoVPV;
using Xunit;

namespace ZalroRo.Tests.ConvertTool
{
    /// <summary>
    /// Shares the collection with the data-reading tests because UiRunner switches the process's
    /// working directory.
    /// </summary>
    [Collection("CurrentDirectory")]
    public class ConversionTests
    {
        /// <summary>
        /// The Replace calls below match exact runs of these attributes, so changing their order or
        /// spacing here makes those replacements do nothing.
        /// </summary>
        internal const string VphFile = @"<?xml version=""1.0"" encoding=""utf-8""?>
<vph>
  <device_motor_info sub_series_en=""A"" function=""HA"" capacity=""0.400"" voltage=""200"" power_type=""3φ"" motor_no=""12"" classification=""STD"" motor_type=""R"" encoder_val=""1"" encoder_resolution=""17"" motor_max_speed=""6000"" pole_sensor=""0"" />
  <parameter parameter_no=""P160"" start_pos=""1"" unit="""" min_value=""0"" max_value=""7"" value=""0"" name=""Decimals"" init_value=""0"" hidden=""0"" precision=""1"" />
  <parameter parameter_no=""P161"" start_pos=""2"" unit="""" min_value=""0"" max_value=""6"" value=""1"" name=""Unit"" init_value=""0"" hidden=""0"" precision=""1"" />
  <parameter parameter_no=""P161"" start_pos=""3"" unit="""" min_value=""0"" max_value=""7"" value=""0"" name=""Decimals"" init_value=""0"" hidden=""0"" precision=""1"" />
  <parameter parameter_no=""P100"" start_pos=""0"" unit="""" min_value=""0"" max_value=""1000"" value=""50"" name=""Gain"" init_value=""10"" hidden=""0"" precision=""1"" />
  <parameter parameter_no=""P101"" start_pos=""0"" unit="""" min_value=""0"" max_value=""100"" value=""20"" name=""Range"" init_value=""0"" hidden=""0"" precision=""1"" />
  <parameter parameter_no=""P102"" start_pos=""0"" unit="""" min_value=""0"" max_value=""5000"" value=""2500"" name=""Limit"" init_value=""3000"" hidden=""0"" precision=""1"" />
  <parameter parameter_no=""P110"" start_pos=""0"" unit="""" min_value=""0"" max_value=""2"" value=""1"" name=""Brake"" init_value=""0"" hidden=""0"" candidate=""Off|On|Auto"" candidate_value=""0|1|2"" precision=""1"" />
  <parameter parameter_no=""P300"" start_pos=""0"" unit=""%"" min_value=""0"" max_value=""300"" value=""200"" name=""Torque"" init_value=""300"" hidden=""0"" precision=""1"" />
  <parameter parameter_no=""P470"" start_pos=""0"" unit=""ms"" min_value=""-9"" max_value=""100"" value=""5.0"" name=""S1"" init_value=""5.0"" hidden=""0"" precision=""0.1"" />
  <parameter parameter_no=""P522"" start_pos=""0"" unit=""ms"" min_value=""-9"" max_value=""100"" value=""5.0"" name=""S2"" init_value=""5.0"" hidden=""0"" precision=""0.1"" />
  <parameter parameter_no=""P200"" start_pos=""0"" unit="""" min_value=""0"" max_value=""9"" value=""0"" name=""Old"" init_value=""0"" hidden=""0"" precision=""1"" />
</vph>";

        /// <summary>Drops a file on the window as a user would and pumps until loading ends.</summary>
        private static void Drop(FunctionCall form, string path)
        {
            // The drop carries the path in the FileDrop format, as a dragged file would.
            var data = new DataObject(DataFormats.FileDrop, new[] { path });
            // The handler is private, so it is invoked by reflection with the form as sender.
            UiRunner.Call(form, "FunctionCall_DragDrop", form, new DragEventArgs(data, 0, 0, 0, DragDropEffects.Copy, DragDropEffects.Copy));
            // Loading counts as done once AllowDrop reads true again. Pump gives up after 20
            // seconds.
            UiRunner.Pump(() => form.AllowDrop);
        }

        private static string TempFile(string name, string content)
        {
            // A new folder for each file lets every test use the same file names and keeps the
            // derived files beside their source.
            string dir = Path.Combine(Path.GetTempPath(), "cvt" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            string path = Path.Combine(dir, name);
            File.WriteAllText(path, content);
            return path;
        }

        [Fact]
        public void DroppedVphFileConvertsAndSavesVpvFile()
        {
            string vph = TempFile("sample.c0pa0", VphFile);
            // The expected output takes the VPH file's name with the .e0pa0 extension, in the same
            // folder.
            string vpv = Path.ChangeExtension(vph, ".e0pa0");
            // Run returns only after the body has finished on its own thread, so the file checks
            // below see the saved output.
            UiRunner.Run(messages =>
            {
                var form = new FunctionCall();
                form.Show();
                Drop(form, vph);
                // The path box shows the dropped file only once it has loaded as a parameter file.
                Assert.Equal(vph, UiRunner.Field<TextBox>(form, "VPHParaPath").Text);

                // Convert: the save dialog is accepted with its default name beside the VPH file.
                UiRunner.Field<Button>(form, "ConversionButton").PerformClick();
                Assert.Equal(vpv, UiRunner.Field<TextBox>(form, "VPVParaPath").Text);
                form.Close();
            });

            XElement root = ZipRead.DecompressZipToXElement(vpv, "");
            // Single throws when the parameter number and start position match no element or more
            // than one, so a missing or doubled entry fails the test.
            string Value(string no, string pos) => root.Elements("parameter")
                .Single(p => (string)p.Attribute("parameter_no") == no && (string)p.Attribute("start_pos") == pos).Attribute("value").Value;
            Assert.Equal("50", Value("P100", "0"));    // rule 1: copied
            Assert.Equal("15", Value("P101", "0"));    // rule 5: 20→15
            Assert.Equal("2500", Value("P103", "0"));  // rule 6: P102 → P103
            Assert.Equal("6", Value("P161", "2"));     // rule 4: unit forced to 6
            Assert.Equal("10.0", Value("P180", "0"));  // rule 7: default S-curve time
            // The motor info is carried over with the capacity text unchanged, trailing zeros
            // included.
            Assert.Equal("0.400", root.Element("device_motor_info").Attribute("capacity").Value);
        }

        [Fact]
        public void ValueWithMoreDecimalsThanTheVpvPrecisionIsCutToTheVpvDecimals()
        {
            // P100 (rule 1) at 0.01 in the VPH file, at 1 in the VPV template.
            string vph = TempFile("sample.c0pa0", VphFile.Replace(@"value=""50"" name=""Gain"" init_value=""10"" hidden=""0"" precision=""1""", @"value=""5.05"" name=""Gain"" init_value=""10"" hidden=""0"" precision=""0.01"""));
            string vpv = Path.ChangeExtension(vph, ".e0pa0");
            UiRunner.Run(messages =>
            {
                var form = new FunctionCall();
                form.Show();
                Drop(form, vph);
                UiRunner.Field<Button>(form, "ConversionButton").PerformClick();
                Assert.Equal(vpv, UiRunner.Field<TextBox>(form, "VPVParaPath").Text);
                form.Close();
            });

            XElement root = ZipRead.DecompressZipToXElement(vpv, "");
            // With the template's precision of 1, 5.05 is expected as "5".
            Assert.Equal("5", root.Elements("parameter").Single(p => (string)p.Attribute("parameter_no") == "P100").Attribute("value").Value);
        }

        /// <summary>
        /// A VPH program of 256 steps: HOME, POS and INDX, the rest NOP. Values are in 0.01
        /// units (commandUnit), the parameter file's P161.3 = 2.
        /// </summary>
        private static string ProgramFile()
        {
            // Every argument is given as a direct value.
            string Arg(string name, string value) => $"<argument name=\"{name}\" value=\"{value}\" value_type=\"direct\" />";
            var text = new StringBuilder("<program><device_info settingUnit=\"1\" commandUnit=\"0.01\" />");
            // HOME, POS and INDX sit at steps 000 to 002, so they are rows 0, 1 and 2 of the VPH
            // grid that DragRow presses later.
            text.Append("<command name=\"HOME\" address=\"000\">" + Arg("DIR", "1") + Arg("F", "50000") + Arg("OUT", "") + Arg("TYPE", "1") + Arg("SEL", "0") + Arg("UPDN", "0") + "</command>");
            text.Append("<command name=\"POS\" address=\"001\">" + Arg("POS", "-2500") + Arg("F", "150000") + Arg("TRG", "0") + Arg("OUT", "") + Arg("A/I", "1") + Arg("SEL", "1") + Arg("UPDN", "0") + "</command>");
            text.Append("<command name=\"INDX\" address=\"002\">" + Arg("POS", "3000") + Arg("F", "20000") + Arg("OUT", "") + Arg("DIR", "2") + Arg("SEL", "0") + Arg("UPDN", "0") + "</command>");
            // Steps 003 to 255 are NOP, filling out the 256 steps.
            for (int i = 3; i < 256; i++)
            {
                text.Append($"<command name=\"NOP\" address=\"{i:000}\" />");
            }
            return text.Append("</program>").ToString();
        }

        /// <summary>Presses a VPH program row and drops it on a row of a VPV grid of the program window.</summary>
        private static void DragRow(Form window, int vphRow, string target, int targetRow)
        {
            var vph = UiRunner.Field<DataGridView>(window, "VPHPro_GridView");
            var grid = UiRunner.Field<DataGridView>(window, target);
            // The press lands just inside the cell of column 1 in the chosen VPH row.
            Rectangle from = vph.GetCellDisplayRectangle(1, vphRow, false);
            // The Escape is queued before the mouse-down, so the drag the press starts ends at
            // once instead of waiting for a real mouse release.
            UiRunner.QueueEscape(vph);
            UiRunner.Call(window, "VPHPro_GridView_MouseDown", vph, new MouseEventArgs(MouseButtons.Left, 1, from.X + 2, from.Y + 2, 0));
            Rectangle to = grid.GetCellDisplayRectangle(1, targetRow, false);
            // DragEventArgs carries screen coordinates, so the target cell's corner is converted
            // from grid coordinates.
            Point drop = grid.PointToScreen(new Point(to.X + 2, to.Y + 2));
            // The drop handler is named after the target grid and invoked by reflection, with a
            // data object holding the text "Convert".
            UiRunner.Call(window, target + "_DragDrop", grid, new DragEventArgs(new DataObject("Convert"), 0, drop.X, drop.Y, DragDropEffects.Copy, DragDropEffects.Copy));
        }

        [Fact]
        public void ProgramRowsDroppedInTheProgramWindowAreWrittenIntoTheVpvFileOnOk()
        {
            // Gain slots 0 and 1 (rule 10): acceleration, gain number, deceleration.
            string slots = @"
  <parameter parameter_no=""P520"" start_pos=""0"" unit=""ms"" min_value=""-1"" max_value=""10000"" value=""200.0"" name=""ACC0"" init_value=""100.0"" hidden=""0"" precision=""0.1"" />
  <parameter parameter_no=""P520"" start_pos=""2"" unit="""" min_value=""0"" max_value=""7"" value=""0"" name=""Gain0"" init_value=""0"" hidden=""0"" precision=""1"" />
  <parameter parameter_no=""P521"" start_pos=""0"" unit=""ms"" min_value=""-1"" max_value=""10000"" value=""300.0"" name=""DCC0"" init_value=""100.0"" hidden=""0"" precision=""0.1"" />
  <parameter parameter_no=""P527"" start_pos=""0"" unit=""ms"" min_value=""-1"" max_value=""10000"" value=""150.0"" name=""ACC1"" init_value=""100.0"" hidden=""0"" precision=""0.1"" />
  <parameter parameter_no=""P527"" start_pos=""2"" unit="""" min_value=""0"" max_value=""7"" value=""3"" name=""Gain1"" init_value=""0"" hidden=""0"" precision=""1"" />
  <parameter parameter_no=""P528"" start_pos=""0"" unit=""ms"" min_value=""-1"" max_value=""10000"" value=""250.0"" name=""DCC1"" init_value=""100.0"" hidden=""0"" precision=""0.1"" />
</vph>";
            // P161.3 = 2: two decimals, as the program's commandUnit 0.01.
            string vph = TempFile("sample.c0pa0", VphFile.Replace(@"start_pos=""3"" unit="""" min_value=""0"" max_value=""7"" value=""0""", @"start_pos=""3"" unit="""" min_value=""0"" max_value=""7"" value=""2""").Replace("</vph>", slots));
            // The program file sits beside the parameter file under the same base name.
            string program = Path.Combine(Path.GetDirectoryName(vph), "sample.c0pro");
            File.WriteAllText(program, ProgramFile());
            string vpv = Path.ChangeExtension(vph, ".e0pa0");
            UiRunner.Run(messages =>
            {
                var form = new FunctionCall();
                form.Show();
                Drop(form, vph);
                Drop(form, program);
                // The program path box confirms that the second drop was taken as a program.
                Assert.Equal(program, UiRunner.Field<TextBox>(form, "VPHProPath").Text);

                // Convert opens the program window; the user drags HOME to the home row, POS to
                // program 1 and INDX to programs 2 to 20, then presses OK.
                var timer = new System.Windows.Forms.Timer { Interval = 200 };
                timer.Tick += (s, e) =>
                {
                    Form window = System.Windows.Forms.Application.OpenForms.OfType<Program_VPH>().FirstOrDefault(w => w.Visible);
                    // Ticks that come before the program window is visible do nothing.
                    if (window == null)
                    {
                        return;
                    }
                    // Stopping first keeps the drags and OK from running again on a later tick.
                    timer.Stop();
                    DragRow(window, 0, "VPVHome_GridView", 0);
                    DragRow(window, 1, "VPVPro_GridView", 0);
                    // Rows 1 to 19 of the VPV program grid receive INDX, which the asserts read as
                    // programs 2 to 20.
                    for (int row = 1; row < 20; row++)
                    {
                        DragRow(window, 2, "VPVPro_GridView", row);
                    }
                    UiRunner.Field<Button>(window, "completion").PerformClick();
                };
                timer.Start();
                UiRunner.Field<Button>(form, "ConversionButton").PerformClick();
                timer.Dispose();
                Assert.Equal(vpv, UiRunner.Field<TextBox>(form, "VPVParaPath").Text);
                form.Close();
            });

            XElement root = ZipRead.DecompressZipToXElement(vpv, "");
            string Value(string no, string pos) => root.Elements("parameter")
                .Single(p => (string)p.Attribute("parameter_no") == no && (string)p.Attribute("start_pos") == pos).Attribute("value").Value;
            // Home: type Dog+Z, direction -, slot 0's times, speed 500.00 in 0.01 units.
            Assert.Equal(new[] { "1", "1", "200.0", "300.0", "50000" }, new[] { Value("P477", "0"), Value("P478", "4"), Value("P479", "0"), Value("P480", "0"), Value("P481", "0") });
            // Program 1: POS-INC with slot 1 (gain number 3 and its times).
            Assert.Equal(new[] { "2", "3", "150.0", "250.0", "150000", "-2500" }, new[] { Value("P500", "1"), Value("P500", "2"), Value("P501", "0"), Value("P502", "0"), Value("P503", "0"), Value("P504", "0") });
            // Programs 2 to 20: INDX-Shortest with slot 0.
            for (int no = 505; no < 600; no += 5)
            {
                // Each program takes five parameter numbers, so program n starts at P(495 + 5n):
                // program 2 at P505 and program 20 at P595, the loop's last value.
                Assert.Equal(new[] { "5", "0", "200.0", "300.0", "20000", "3000" }, new[] { Value("P" + no, "1"), Value("P" + no, "2"), Value("P" + (no + 1), "0"), Value("P" + (no + 2), "0"), Value("P" + (no + 3), "0"), Value("P" + (no + 4), "0") });
            }
        }

        [Fact]
        public void FileThatIsNoParameterFileIsReportedAndNotLoaded()
        {
            // Plain text under a parameter-file extension.
            string bad = TempFile("broken.c0pa0", "this is not a VPH parameter file");
            // Run hands back the texts of the dialogs it answered.
            var messages = UiRunner.Run(m =>
            {
                var form = new FunctionCall();
                form.Show();
                Drop(form, bad);
                // The rejected file leaves the path box empty.
                Assert.Equal("", UiRunner.Field<TextBox>(form, "VPHParaPath").Text);
                form.Close();
            });
            // The expected text comes from the tool's own language lookup, and the dialog text
            // must also name the file.
            Assert.Contains(messages, m => m.Contains(FunctionCall.GetLanguage("commonNonParameterFileError")) && m.Contains("broken.c0pa0"));
        }
    }
}
