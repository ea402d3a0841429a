/*
 * Holds one integer device value with a precision and min/max limits from DeviceValue, and
 * converts between that value and display values under a UnitCondition. Speed can be shown as a
 * percent of max speed or in rpm, and torque in N relative to rated torque. Every other case uses
 * the base precision conversion. Update parses and converts user input to a device value, then
 * range-checks it, and stores it only when it is within the limits.
 */
using System;

namespace ZalroRo.DataEditingSoftware.ViewModels.Oscilloscope
{
    /// <summary>
    /// オシロスコープ機能による入居した値を取得、及びに計測器に設定する値を提供するクラスです。
    /// </summary>
    public class OscilloscopeValue : DeviceValue
    {
        /// <summary>
        /// 初期化を行います。
        /// </summary>
        /// <param name="value">計測器に設定する値</param>
        /// <param name="precision">計測器に設定する値に対する、表示用の値の有効桁数</param>
        /// <param name="minValue">最小限界値</param>
        /// <param name="maxValue">最大限界値</param>
        public OscilloscopeValue(int value, double precision, int minValue, int maxValue)
            : base(value, precision, minValue, maxValue) { }

        /// <summary>
        /// コピーを生成する。
        /// </summary>
        /// <returns>自インスタンスのコピー</returns>
        public OscilloscopeValue Copy()
        {
            // The copy carries the same value, precision and limits.
            return new OscilloscopeValue(Value, precision_, minValue_, maxValue_);
        }

        /// <summary>
        /// 値を更新する。
        /// </summary>
        /// <param name="deviceValue">計測器に設定する値</param>
        /// <returns>生成した値を使用して、入力判定を行った結果が返却される</returns>
        public InputValueResults Update(int deviceValue)
        {
            //入力値の判定
            if (deviceValue < minValue_)
            {
                // A value below the minimum is rejected, and the stored value stays unchanged.
                return InputValueResults.MinOver;
            }

            // A maximum of 0 means no upper limit. For example, with max 0, the value 5000 is
            // accepted.
            if ((maxValue_ < deviceValue) && (maxValue_ != 0))
            {
                return InputValueResults.MaxOver;
            }

            //入力値の設定
            this.Value = deviceValue;

            return InputValueResults.Success;
        }

        public InputValueResults Update(string text, UnitCondition condition)
        {
            double tmpDouble = 0;
            // Parsing uses the current culture. Text that does not parse leaves the value
            // unchanged.
            if (!double.TryParse(text, out tmpDouble))
            {
                return InputValueResults.NotNumber;
            }
            // The converted device value goes through the same range check as direct input.
            var deviceValue = ToDeviceValue(tmpDouble, condition);
            return Update(deviceValue);
        }

        public string ToDisplayText(UnitCondition condition)
        {
            return ToDisplayText(this.Value, condition);
        }

        public string ToDisplayText(int deviceValue, UnitCondition condition)
        {
            // Converts to a display value, then formats it with the condition's precision.
            return DisplayValueToText(ToDisplayValue(deviceValue, condition), condition.Precision);
        }

        public double ToDisplayValue(UnitCondition condition)
        {
            return ToDisplayValue(this.Value, condition);
        }

        /// <summary>
        /// Speed in percent or rpm and torque in N have their own conversions. Speed in other
        /// units, and every other type, fall through to the base precision conversion.
        /// </summary>
        public double ToDisplayValue(int deviceValue, UnitCondition condition)
        {
            double precision = condition.Precision;
            MeasurementTypes type = condition.MeasurementType;
            UnitTypes unitType = condition.UnitType;
            if (type == MeasurementTypes.Speed)
            {
                if (unitType == UnitTypes.Percent)
                {
                    // For example, device value 1500 with max speed 3000 gives 50.0, which is then
                    // rounded to the precision.
                    return ToRoundValue((DeviceValueToSpeedPercent(deviceValue, condition.MaxSpeed)), condition.Precision);
                }
                else if (unitType == UnitTypes.Rpm)
                {
                    // RefPrecision drives the conversion, while Precision only rounds the result.
                    return ToRoundValue((DeviceValueToRpm(deviceValue, condition.RefPrecision)), precision);
                }
            }
            else if (type == MeasurementTypes.Torque && unitType == UnitTypes.N)
            {
                return ToRoundValue((DeviceValueToN(deviceValue, condition.RefPrecision, condition.RatedTorque)), precision);
            }

            return ToDisplayValue(deviceValue, precision);
        }

        public string DisplayMinValue(UnitCondition condition)
        {
            return ToDisplayText(this.minValue_, condition);
        }

        public string DisplayMaxValue(UnitCondition condition)
        {
            return ToDisplayText(this.maxValue_, condition);
        }

        private static int ToDeviceValue(double value, UnitCondition condition)
        {
            MeasurementTypes type = condition.MeasurementType;
            UnitTypes unitType = condition.UnitType;

            if (type == MeasurementTypes.Speed)
            {
                if (unitType == UnitTypes.Percent)
                {
                    return OscilloscopeValue.SpeedPersentToDeviceValue(value, condition.MaxSpeed);
                }
                else if (unitType == UnitTypes.Rpm)
                {
                    return OscilloscopeValue.RpmToDeviceValue(value, condition.RefPrecision);
                }
            }
            else if (type == MeasurementTypes.Torque && unitType == UnitTypes.N)
            {
                return OscilloscopeValue.NToDeviceValue(value, condition.RatedTorque, condition.RefPrecision);
            }

            return OscilloscopeValue.ConvertToDeviceValue(value, condition.Precision);
        }

        private static int SpeedToDeviceValue(double speed, double precision)
        {
            return OscilloscopeValue.ConvertToDeviceValue(speed, precision);
        }

        /// <summary>
        /// 速度値を表示値に変更する。
        /// </summary>
        private static double DeviceValueToSpeed(int speed, double precision)
        {
            return OscilloscopeValue.ToDisplayValue(speed, precision);
        }

        /// <summary> 
        /// パーセント値からデバイス値に変更する。。
        /// </summary>
        private static int SpeedPersentToDeviceValue(double percentValue, int maxSpeed)
        {
            // For example, 50% of max speed 3000 gives 1500. Math.Round uses banker's rounding by
            // default, so 2.5 becomes 2.
            return (int)Math.Round(percentValue * maxSpeed / 100);
        }

        /// <summary>
        /// デバイス値をパーセント値に変更する。
        /// </summary>
        private static double DeviceValueToSpeedPercent(int value, int maxSpeed)
        {
            // The arithmetic is in double, so a max speed of 0 yields infinity or NaN instead of
            // an exception. For example, value 1 with max 30000 gives about 0.0033, which is
            // raised to 0.01.
            double percent = value * 100.0 / maxSpeed;
            // Positive values below 0.01% are raised to 0.01, so a nonzero speed is not shown
            // as 0.
            if (percent > 0 && percent < 0.01)     //0.01以下だと0になる
            {
                percent = 0.01;
            }
            return percent;
        }

        /// <summary>
        /// 指定の値をデバイス値に変更する。
        /// </summary>
        private static int RpmToDeviceValue(double rpmValue, double speedPrecision)
        {
            // The rpm value is multiplied by 6 before the precision conversion, the inverse of
            // DeviceValueToRpm. For example, 100 rpm becomes 600, which is then converted.
            return OscilloscopeValue.SpeedToDeviceValue(rpmValue * 6, speedPrecision);
        }

        /// <summary>
        /// デバイス値をRpm値に変更する。
        /// </summary>
        private static double DeviceValueToRpm(int value, double speedPrecision)
        {
            // Divides the precision-converted value by 6, undoing RpmToDeviceValue.
            double rpm = OscilloscopeValue.DeviceValueToSpeed(value, speedPrecision) / 6;
            // Like the percent case, positive results below 0.01 are shown as 0.01.
            if(rpm > 0 && rpm < 0.01)  //0.01以下だと0になる
            {
                rpm = 0.01;
            }
            return rpm;
        }
        
        /// <summary>
        /// 理論最大回転数に対するトルクの割合（ ％） をデバイス値に変更する。
        /// </summary>
        private static int TorquePercentToDeviceValue(double percent, double precision)
        {
            return OscilloscopeValue.ConvertToDeviceValue(percent, precision);
        }

        /// <summary>
        /// デバイス値を理論最大回転数に対するトルクの割合（ ％） に変更する。
        /// </summary>
        private static double DeviceValueToTorquePercent(int value, double precision)
        {
            return OscilloscopeValue.ToDisplayValue(value, precision);
        }

        /// <summary>
        /// 指定の値をデバイス値に変更する。
        /// </summary>
        private static int NToDeviceValue(double n, float ratedTorque, double percentPrecision)
        {
            // Converts N to a percent of rated torque first. For example, 5 N with a rated torque
            // of 20 gives 25%, which is then converted with the precision.
            return OscilloscopeValue.TorquePercentToDeviceValue(n * 100 / ratedTorque, percentPrecision);
        }

        /// <summary>
        /// デバイス値をN値に変更する。
        /// </summary>
        private static double DeviceValueToN(int value, double percentPrecision, float ratedTorque)
        {
            // Inverse of NToDeviceValue. For example, 25% of a rated torque of 20 gives 5 N.
            return OscilloscopeValue.DeviceValueToTorquePercent(value, percentPrecision) * 0.01 * ratedTorque;
        }
    }
}
