/*
 * Feeds synthetic sine data through the spectrum and response converters and checks the graph
 * arrays they return. The spectrum's reference level is chosen so that the sine reads 100 on the
 * linear scale and 0 on the log scale. The response is the gain and phase of feedback over
 * command, averaged across two measurement passes.
 */
using System;
using System.Linq;
using Xunit;
using ZalroRo.GraphDataConverter;
using ZalroRo.GraphDataConverter.FrequencyResponce;
using ZalroRo.GraphDataConverter.FrequencySpectrum;

namespace ZalroRo.Tests.GraphDataConverter
{
    public class GraphDataConverterTests
    {
        [Fact]
        public void SpectrumPeaksAtTheSineBinWithItsRatedLevel()
        {
            // 256 samples, sine of full-scale amplitude 4096 at bin 20: graph index 19.
            int[] buffer = new int[256];
            for (int i = 0; i < buffer.Length; i++)
            {
                // Twenty whole cycles over 256 samples, so the energy falls in bin 20.
                buffer[i] = (int)Math.Round(4096 * Math.Sin(2 * Math.PI * 20 * i / 256.0));
            }
            double[] linear = null, log = null;
            // 4096/√2 is the RMS value of a sine with amplitude 4096, which is why the peak reads
            // 100. The graph length of 128 is passed here as well.
            using (var converter = FrequencySpectrumDataConverter.CreateInstance(FftWindowTypes.FftWindowHanning, 128, 4096 / Math.Sqrt(2)))
            {
                converter.ToLinearGraphData(buffer, ref linear);
                converter.ToLogGraphData(buffer, ref log);
            }

            Assert.Equal(128, linear.Length);
            Assert.Equal(19, Array.IndexOf(linear, linear.Max()));
            Assert.Equal(100.0, linear[19], 1);
            Assert.Equal(0.0, log[19], 1);
            // The Hanning window spreads the sine into the next bin at half its level.
            Assert.Equal(50.0, linear[18], 0);
        }

        [Fact]
        public void ResponseIsFeedbackOverCommandAveragedOverMeasurements()
        {
            // Feedback lags the command by 90 degrees; gain 1 in pass 1 and 1/4 in pass 2.
            double[] ampl = null, phase = null;
            using (var converter = FrequencyResponceDataConverter.CreateInstance(FftWindowTypes.FftWindowHanning, 64))
            {
                foreach (int pass in new[] { 1, 2 })
                {
                    int[,] buffer = new int[128, 2];
                    for (int i = 0; i < 128; i++)
                    {
                        // Eight cycles over 128 samples put the tone at bin 8, which is graph
                        // index 7.
                        double t = 2 * Math.PI * 8 * i / 128.0;
                        buffer[i, 0] = (int)Math.Round(8000 * Math.Sin(t));
                        // Feedback is the command shifted back by a quarter period, with amplitude
                        // 8000 in pass 1 and 2000 in pass 2.
                        buffer[i, 1] = (int)Math.Round((pass == 1 ? 8000 : 2000) * Math.Sin(t - Math.PI / 2));
                    }
                    // The count follows the pass number, so pass 2 combines its data with pass 1.
                    converter.MeasurementCount = pass;
                    converter.ToGraphData(buffer, ref ampl, ref phase);
                }
            }

            // -6.02 dB is the mean of pass 1's 0 dB and pass 2's 20·log10(1/4) = -12.04 dB.
            Assert.Equal(-6.02, ampl[7], 1);
            Assert.Equal(-90.0, phase[7], 1);
        }
    }
}
