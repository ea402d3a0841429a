/*
 * Integer central frequency and bandwidth ratio returned by CalculateNotchFilter.
 */
namespace ZalroRo.Service.Frequency
{
    public class NotchFilterCalculateResult
    {
        public int CentralFrequency { get; set; }

        public int BandwidthRatio { get; set; }
    }
}
