/*
 * Inputs for CalculateNotchFilter; the two frequencies are nullable and may be absent.
 */
namespace ZalroRo.Service.Frequency
{
    public class NotchFilterCalculateParameter
    {
        public int InitBandwidthRatio { get; set; }

        public int MaxBandWidthRatio { get; set; }

        public double? FrequencyA { get; set; }

        public double? FrequencyB { get; set; }
    }
}
