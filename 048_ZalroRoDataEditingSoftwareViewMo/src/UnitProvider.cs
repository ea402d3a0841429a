/*
 * Wraps a unit value and exposes its device, caption and precision codes. Through the global
 * variable set, it translates the caption code into display text and the precision code into a
 * numeric precision.
 */
using ZalroRo.Application.Data;
using ZalroRo.Service.UnitSystem;

namespace ZalroRo.DataEditingSoftware.ViewModels
{
    public class UnitProvider
    {
        private Unit unit_;

        public int DeviceValue
        {
            get
            {
                return unit_.DeviceValue;
            }
        }

        public string Caption
        {
            get
            {
                string caption = string.Empty;
                // An unknown caption code yields an empty string instead of failing.
                if (!GlobalVariableSet.Instance.GetCommonUnit(unit_.CaptionValue, out caption))
                {
                    caption = string.Empty;
                }
                return caption;
            }
        }

        public int CaptionValue
        {
            get
            {
                return unit_.CaptionValue;
            }
        }

        public double Precision
        {
            get
            {
                double precision = 0;
                // An unknown precision code yields 0.
                if (!GlobalVariableSet.Instance.GetCommonPrecision(unit_.PrecisionValue, out precision))
                {
                    precision = 0;
                }
                return precision;
            }
        }

        public int PrecisionValue
        {
            get
            {
                return unit_.PrecisionValue;
            }
        }

        public UnitProvider(Unit unit)
        {
            unit_ = unit;
        }

        /// <summary>
        /// Changes the device unit. Caption and Precision are looked up again on every get, so they
        /// reflect the held unit's current codes.
        /// </summary>
        public void Update(int deviceValue)
        {
            unit_.Update(deviceValue);
        }
    }
}
