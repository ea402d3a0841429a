/*
 * Groups a device address with three digit-field parameters and packs them into one device
 * integer. Copies are deep, and updates pass across only values that fit the target's range.
 */
namespace ZalroRo.Service.Frequency
{
    public class NotchFilter
    {
        /// <summary>
        /// Sums the three packed fields, so 4500 + 30 + 2 gives 4532 when their digit spans do not
        /// overlap; all three parameters must be set.
        /// </summary>
        public int DeviceValue 
        {
            get
            {
                return CentralFrequency.DeviceValue + BandwidthRatio.DeviceValue + Depth.DeviceValue;
            }
        }

        public string DeviceAddress { get; set; }

        public NotchFilterParameter CentralFrequency { get; set; }

        public NotchFilterParameter BandwidthRatio { get; set; }

        public NotchFilterParameter Depth { get; set; }

        public NotchFilter()
        {
        }

        public NotchFilter(NotchFilter src)
        {
            this.DeviceAddress = src.DeviceAddress;

            if (src.CentralFrequency != null)
            {
                this.CentralFrequency = new NotchFilterParameter(src.CentralFrequency);
            }

            if (src.BandwidthRatio != null)
            {
                this.BandwidthRatio = new NotchFilterParameter(src.BandwidthRatio);
            }

            if (src.Depth != null)
            {
                this.Depth = new NotchFilterParameter(src.Depth);
            }
        }

        /// <summary>
        /// Copies only Value from each source parameter. A null on either side, or a value outside
        /// this filter's own Min/Max, leaves that target unchanged and reports no error.
        /// </summary>
        public void UpdateParameterValues(NotchFilter src)
        {
            UpdateValue(src.CentralFrequency, CentralFrequency);
            UpdateValue(src.BandwidthRatio, BandwidthRatio);
            UpdateValue(src.Depth, Depth);
        }

        private void UpdateValue(NotchFilterParameter src, NotchFilterParameter dst)
        {
            if (src == null || dst == null)
            {
                return;
            }

            var value = src.Value;
            if (!dst.IsInRange(value))
            {
                return;
            }

            dst.Value = value;
        }
    }
}
