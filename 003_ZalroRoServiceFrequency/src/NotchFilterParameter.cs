/*
 * Maps one parameter onto a decimal digit span of a device integer, from StartDigit (1 = ones) to
 * EndDigit, and range-checks it against MinValue..MaxValue.
 */
using System;

namespace ZalroRo.Service.Frequency
{
    public class NotchFilterParameter
    {
        public int StartDigit { get; set; }

        public int EndDigit { get; set; }

        public int MinValue { get; set; }

        public int MaxValue { get; set; }

        public int Value { get; set; }

        public int DeviceValue 
        { 
            get 
            {
                // Shifts Value left by StartDigit-1 decimal places, so Value 45 with StartDigit 3
                // gives 4500.
                return Value * (int)Math.Pow(10, StartDigit - 1);
            } 
        }

        public NotchFilterParameter() 
        {
        }

        public NotchFilterParameter(NotchFilterParameter src)
        {
            CopyFrom(src);
        }

        public void CopyFrom(NotchFilterParameter src)
        {
            if (src == null)
            {
                return;
            }

            this.StartDigit = src.StartDigit;
            this.EndDigit = src.EndDigit;
            this.MinValue = src.MinValue;
            this.MaxValue = src.MaxValue;
            this.Value = src.Value;
        }

        public bool IsInRange(int value)
        {
            return MinValue <= value && value <= MaxValue;
        }

        /// <summary>
        /// Extracts the field and stores it only when it is in range; the extracted value is passed
        /// out even when the check fails.
        /// </summary>
        public bool TrySetValue(int deviceValue, out int value)
        {
            value = ConvertToValue(deviceValue);
            if (!IsInRange(value))
            {
                return false;
            }

            Value = value;
            return true;
        }

        public int ConvertToValue(int deviceValue)
        {
            // Keeps the digits up to EndDigit, then drops those below StartDigit: 123456 with
            // StartDigit 3 and EndDigit 4 gives 3456 / 100 = 34.
            return (deviceValue % (int)Math.Pow(10, EndDigit)) / (int)Math.Pow(10, StartDigit - 1);
        }
    }
}
