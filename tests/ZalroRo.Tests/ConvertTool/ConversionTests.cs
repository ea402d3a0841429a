using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;
using ConvertTool_VPHtoVPV;
using Xunit;

namespace ZalroRo.Tests.ConvertTool
{
    [Collection("CurrentDirectory")]
    public class ConversionTests
    {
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
            var data = new DataObject(DataFormats.FileDrop, new[] { path });
            UiRunner.Call(form, "FunctionCall_DragDrop", form, new DragEventArgs(data, 0, 0, 0, DragDropEffects.Copy, DragDropEffects.Copy));
            UiRunner.Pump(() => form.AllowDrop);
        }

        private static string TempFile(string name, string content)
        {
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
            string vpv = Path.ChangeExtension(vph, ".e0pa0");
            UiRunner.Run(messages =>
            {
                var form = new FunctionCall();
                form.Show();
                Drop(form, vph);
                Assert.Equal(vph, UiRunner.Field<TextBox>(form, "VPHParaPath").Text);

                // Convert: the save dialog is accepted with its default name beside the VPH file.
                UiRunner.Field<Button>(form, "ConversionButton").PerformClick();
                Assert.Equal(vpv, UiRunner.Field<TextBox>(form, "VPVParaPath").Text);
                form.Close();
            });

            XElement root = ZipRead.DecompressZipToXElement(vpv, "");
            string Value(string no, string pos) => root.Elements("parameter")
                .Single(p => (string)p.Attribute("parameter_no") == no && (string)p.Attribute("start_pos") == pos).Attribute("value").Value;
            Assert.Equal("50", Value("P100", "0"));    // rule 1: copied
            Assert.Equal("15", Value("P101", "0"));    // rule 5: 20→15
            Assert.Equal("2500", Value("P103", "0"));  // rule 6: P102 → P103
            Assert.Equal("6", Value("P161", "2"));     // rule 4: unit forced to 6
            Assert.Equal("10.0", Value("P180", "0"));  // rule 7: default S-curve time
            Assert.Equal("0.400", root.Element("device_motor_info").Attribute("capacity").Value);
        }

        [Fact]
        public void FileThatIsNoParameterFileIsReportedAndNotLoaded()
        {
            string bad = TempFile("broken.c0pa0", "this is not a VPH parameter file");
            var messages = UiRunner.Run(m =>
            {
                var form = new FunctionCall();
                form.Show();
                Drop(form, bad);
                Assert.Equal("", UiRunner.Field<TextBox>(form, "VPHParaPath").Text);
                form.Close();
            });
            Assert.Contains(messages, m => m.Contains(FunctionCall.GetLanguage("commonNonParameterFileError")) && m.Contains("broken.c0pa0"));
        }
    }
}
