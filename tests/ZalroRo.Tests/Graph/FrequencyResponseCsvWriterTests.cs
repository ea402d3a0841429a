/*
 * Writes one response data set, with one notch filter and one graph point, to a uniquely named
 * temporary CSV file. It then checks the row layout: a NAME row from the file name, DEF rows for
 * the conditions and filters, and a DAT row for the point, 14 lines in all. The file is deleted
 * even when an assertion fails.
 */
using System.Collections.Generic;
using System.IO;
using Xunit;
using ZalroRo.DataEditingSoftware.IOData.Frequency;
using ZalroRo.DataEditingSoftware.IOData.Frequency.Response;

namespace ZalroRo.Tests.Graph
{
    public class FrequencyResponseCsvWriterTests
    {
        [Fact]
        public void WritesNameConditionNotchAndPointRowsAsCsv()
        {
            string path = Path.Combine(Path.GetTempPath(), "resp_" + Path.GetRandomFileName() + ".csv");
            var data = new OutputFrequencyResponseData
            {
                MeasurementCondition = new MeasurementCondition { GainNo = 3, MeasuringFrequency = 2000 },
                ShakingWidthSpeedDisplayText = "1.5",
                ShakingWidthOffsetDisplayText = "0.0",
                NotchFilters = new List<OutputNotchFilterParameter> { new OutputNotchFilterParameter { Caption = "Notch, 1", Value = 500, Unit = "Hz" } },
                GraphPoints = new List<GraphPoint> { new GraphPoint { Frequency = 100, Amplitude = -3.5, Phase = 45 } },
            };
            try
            {
                // The file is read only after the writer is disposed at the end of the using
                // block.
                using (var writer = new FrequencyResponseDataCsvWriter(path))
                {
                    writer.Write(data);
                }
                string[] lines = File.ReadAllLines(path);

                Assert.Equal("NAME," + Path.GetFileNameWithoutExtension(path), lines[0]);
                Assert.StartsWith("DEF,", lines[2]);
                Assert.EndsWith(",3", lines[2]);
                // A caption holding a comma is quoted, so the row keeps its four fields.
                Assert.Equal("DEF,\"Notch, 1\",500,Hz", lines[10]);
                // The single graph point is the last row, as frequency, amplitude and phase.
                Assert.Equal("DAT,100,-3.5,45", lines[lines.Length - 1]);
                Assert.Equal(14, lines.Length);
            }
            finally
            {
                File.Delete(path);
            }
        }
    }
}
