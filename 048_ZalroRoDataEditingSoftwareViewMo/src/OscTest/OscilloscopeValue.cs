/*
 * Holds one oscilloscope setting as an integer device value with a precision and inclusive lower
 * and upper bounds, and converts between that device value and the number shown to the user. The
 * conversion depends on a UnitCondition. Speed in percent is scaled by the maximum speed, speed in
 * rpm and torque in N go through the reference precision, and torque in N also uses the rated
 * torque. Every other combination uses the plain precision conversion of DeviceValue. Text input
 * is parsed, turned into a device value with the inverse rule, and then range-checked by
 * Update(int), which stores nothing when the value is out of range.
 */
using System;
using ZalroRo.Application.DeviceControls;
using ZalroRo.Service;

namespace ZalroRo.DataEditingSoftware.ViewModels.OscTest
{
    /// <summary>
    /// オシロ用の設定値クラス。
    /// </summary>
    public class OscilloscopeValue : DeviceValue
    {
        /// <summary>
        /// インスタンスを初期化します。
        /// </summary>
        /// <param name="value">値</param>
        /// <param name="precision">精度</param>
        /// <param name="minValue">最小値</param>
        /// <param name="maxValue">最大値</param>
        public OscilloscopeValue(int value, double precision, int minValue, int maxValue)
            : base(value, precision, minValue, maxValue)
        {
        }

        /// <summary>
        /// 自分自身のコピーを返します。
        /// </summary>
        /// <returns>コピー結果</returns>
        public OscilloscopeValue Copy()
        {
            // Builds a separate instance with the same value, precision and bounds, so editing the
            // copy leaves this one unchanged.
            return new OscilloscopeValue(this.Value, this.precision_, this.minValue_, this.maxValue_);
        }

        /// <summary>
        /// デバイス値を設定します。
        /// </summary>
        /// <param name="deviceValue">設定するデバイス値</param>
        /// <returns>設定結果</returns>
        public InputValueResults Update(int deviceValue)
        {
            // Both bounds are inclusive, so minValue_ and maxValue_ themselves succeed. On either
            // failure, Value keeps its previous content.
            if (deviceValue < this.minValue_)
            {
                return InputValueResults.MinOver;
            }

            if (deviceValue > this.maxValue_)
            {
                return InputValueResults.MaxOver;
            }

            this.Value = deviceValue;
            return InputValueResults.Success;
        }

        /// <summary>
        /// 表示値を指定の単位状態で設定し、必要な値を返します。
        /// </summary>
        /// <param name="text">設定する表示文字列</param>
        /// <param name="condition">単位状態設定情報</param>
        /// <returns>設定結果</returns>
        public InputValueResults Update(string text, UnitCondition condition)
        {
            double displayValue = 0;
            // Parsing follows the current culture's number format. Text that does not parse leaves
            // Value unchanged.
            if (!double.TryParse(text, out displayValue))
            {
                // 数値と言えない
                return InputValueResults.NotNumber;
            }

            // The converted value is range-checked, not clamped, so input outside the bounds
            // returns MinOver or MaxOver.
            int deviceValue = ToDeviceValue(displayValue, condition);
            return this.Update(deviceValue);
        }

        /// <summary>
        /// デバイス値を指定の単位状態で表示文字列に変換します。
        /// </summary>
        /// <param name="condition">単位状態設定情報</param>
        /// <returns>変換された表示文字列</returns>
        public string ToDisplayText(UnitCondition condition)
        {
            return this.ToDisplayText(this.Value, condition);
        }

        /// <summary>
        /// デバイス値を指定の単位状態で表示文字列に変換します。
        /// </summary>
        /// <param name="deviceValue">変換するデバイス値</param>
        /// <param name="condition">単位状態設定情報</param>
        /// <returns>変換された表示文字列</returns>
        public string ToDisplayText(int deviceValue, UnitCondition condition)
        {
            // The text is formatted with the display precision of the condition, not with this
            // value's own precision.
            return DeviceValue.DisplayValueToText(this.ToDisplayValue(deviceValue, condition), condition.Precision);
        }

        /// <summary>
        /// デバイス値を指定の単位状態で表示値に変換します。
        /// </summary>
        /// <param name="condition">単位状態設定情報</param>
        /// <returns>変換された表示値</returns>
        public double ToDisplayValue(UnitCondition condition)
        {
            return this.ToDisplayValue(this.Value, condition);
        }

        /// <summary>
        /// デバイス値を指定の単位状態で表示値に変換します。
        /// </summary>
        /// <param name="deviceValue">変換するデバイス値</param>
        /// <param name="condition">単位状態設定情報</param>
        /// <returns>変換された表示値</returns>
        public double ToDisplayValue(int deviceValue, UnitCondition condition)
        {
            // The rpm and N conversions use RefPrecision, while results are rounded to Precision,
            // the display resolution.
            double precision = condition.Precision;
            MeasurementTypes measurementType = condition.MeasurementType;
            UnitTypes unitType = condition.UnitType;
            if (measurementType == MeasurementTypes.Speed)
            {
                if (unitType == UnitTypes.Percent)
                {
                    // Example: device value 1500 with MaxSpeed 3000 gives 1500 * 100 / 3000 = 50
                    // percent. Because the division is done in double, a MaxSpeed of 0 gives
                    // infinity or NaN instead of an exception.
                    return DeviceValue.ToRoundValue(DeviceValueToSpeedPercent(deviceValue, condition.MaxSpeed), condition.Precision);
                }

                if (unitType == UnitTypes.Rpm)
                {
                    return DeviceValue.ToRoundValue(DeviceValueToRpm(deviceValue, condition.RefPrecision), precision);
                }
            }
            else if (measurementType == MeasurementTypes.Torque && unitType == UnitTypes.N)
            {
                return DeviceValue.ToRoundValue(DeviceValueToN(deviceValue, condition.RefPrecision, condition.RatedTorque), precision);
            }

            // Any other type and unit, including torque in percent and a speed with any other
            // unit, falls through to the generic conversion with Precision.
            return DeviceValue.ToDisplayValue(deviceValue, precision);
        }

        /// <summary>
        /// 最小値を指定の単位状態で表示文字列に変換します。
        /// </summary>
        /// <param name="condition">単位状態設定情報</param>
        /// <returns>変換された表示文字列</returns>
        public string DisplayMinValue(UnitCondition condition)
        {
            // Lets the dialog show the lower bound in the unit currently selected; DisplayMaxValue
            // does the same for the upper bound.
            return this.ToDisplayText(this.minValue_, condition);
        }

        /// <summary>
        /// 最大値を指定の単位状態で表示文字列に変換します。
        /// </summary>
        /// <param name="condition">単位状態設定情報</param>
        /// <returns>変換された表示文字列</returns>
        public string DisplayMaxValue(UnitCondition condition)
        {
            return this.ToDisplayText(this.maxValue_, condition);
        }

        /// <summary>
        /// 表示値を指定の単位状態でデバイス値に変換します。
        /// </summary>
        /// <param name="value">変換する表示値</param>
        /// <param name="condition">単位状態設定情報</param>
        /// <returns>変換されたデバイス値</returns>
        private static int ToDeviceValue(double value, UnitCondition condition)
        {
            MeasurementTypes measurementType = condition.MeasurementType;
            UnitTypes unitType = condition.UnitType;
            if (measurementType == MeasurementTypes.Speed)
            {
                if (unitType == UnitTypes.Percent)
                {
                    // Inverse of the percent display: percent times MaxSpeed divided by 100.
                    return SpeedPersentToDeviceValue(value, condition.MaxSpeed);
                }

                if (unitType == UnitTypes.Rpm)
                {
                    return RpmToDeviceValue(value, condition.RefPrecision);
                }
            }
            else if (measurementType == MeasurementTypes.Torque && unitType == UnitTypes.N)
            {
                return NToDeviceValue(value, condition.RatedTorque, condition.RefPrecision);
            }

            // Mirrors the fall-through case of ToDisplayValue, so text input and display use the
            // same rule for every type and unit.
            return DeviceValue.ConvertToDeviceValue(value, condition.Precision);
        }

        /// <summary>
        /// 速度をデバイス値に変換します
        /// </summary>
        /// <param name="speed">変換する速度パーセント値</param>
        /// <param name="precision">変換時の精度</param>
        /// <returns>変換されたデバイス値</returns>
        private static int SpeedToDeviceValue(double speed, double precision)
        {
            return DeviceValue.ConvertToDeviceValue(speed, precision);
        }

        /// <summary>
        /// デバイス値を速度に変換します。
        /// </summary>
        /// <param name="speed">変換するデバイス値</param>
        /// <param name="precision">変換時の精度</param>
        /// <returns>変換された速度</returns>
        private static double DeviceValueToSpeed(int speed, double precision)
        {
            return DeviceValue.ToDisplayValue(speed, precision);
        }

        /// <summary>
        /// 速度パーセント値を最大速度を用いてデバイス値に変換します。
        /// </summary>
        /// <param name="percentValue">変換する速度パーセント値</param>
        /// <param name="maxSpeed">最高速度</param>
        /// <returns>変換結果速度パーセント</returns>
        private static int SpeedPersentToDeviceValue(double percentValue, int maxSpeed)
        {
            // Math.Round without a mode rounds halves to the even integer. Example: 33.33 percent
            // of 3000 is 999.9, which is stored as 1000.
            return (int)Math.Round(percentValue * maxSpeed / 100);
        }

        /// <summary>
        /// デバイス値を速度パーセント値を最大速度を用いて変換します。
        /// </summary>
        /// <param name="value">デバイス値</param>
        /// <param name="maxSpeed">最高速度</param>
        /// <returns>変換結果速度パーセント</returns>
        private static double DeviceValueToSpeedPercent(int value, int maxSpeed)
        {
            // The 100d literal makes the division floating-point, so 1 of 3 gives 33.33… rather
            // than 0.
            return value * 100d / maxSpeed;
        }

        /// <summary>
        /// 回転速度をデバイス値に変換します。
        /// </summary>
        /// <param name="rpmValue">変換する回転速度</param>
        /// <param name="speedPrecision">速度設定時の分解能</param>
        /// <returns>変換されたデバイス値</returns>
        private static int RpmToDeviceValue(double rpmValue, double speedPrecision)
        {
            // Multiplying rpm by 6 gives the speed quantity that is then scaled by the precision.
            // DeviceValueToRpm divides by 6 to undo this, so the two round-trip up to rounding.
            return SpeedToDeviceValue(rpmValue * 6, speedPrecision);
        }

        /// <summary>
        /// デバイス値を回転速度に変換します。
        /// </summary>
        /// <param name="value">変換するデバイス値</param>
        /// <param name="speedPrecision">速度設定時の分解能</param>
        /// <returns>変換された回転速度</returns>
        private static double DeviceValueToRpm(int value, double speedPrecision)
        {
            return DeviceValueToSpeed(value, speedPrecision) / 6;
        }

        /// <summary>
        /// トルクパーセントをデバイス値に変換します。
        /// </summary>
        /// <param name="percent">変換するトルクパーセント</param>
        /// <param name="precision">トルクパーセント設定時の分解能</param>
        /// <returns>変換されたデバイス値</returns>
        private static int TorquePercentToDeviceValue(double percent, double precision)
        {
            return DeviceValue.ConvertToDeviceValue(percent, precision);
        }

        /// <summary>
        /// デバイス値をトルクパーセントに変換します。
        /// </summary>
        /// <param name="value">変換するデバイス値</param>
        /// <param name="precision">トルクパーセント設定時の分解能</param>
        /// <returns>変換されたトルクパーセント</returns>
        private static double DeviceValueToTorquePercent(int value, double precision)
        {
            return DeviceValue.ToDisplayValue(value, precision);
        }

        /// <summary>
        /// トルク（N）をデバイス値に変換します。
        /// </summary>
        /// <param name="n">変換するトルク（N）</param>
        /// <param name="ratedTorque">定格トルク</param>
        /// <param name="percentPrecision">トルクパーセント設定時の分解能</param>
        /// <returns>変換されたデバイス値</returns>
        private static int NToDeviceValue(double n, float ratedTorque, double percentPrecision)
        {
            // Example: 1.5 N with rated torque 3.0 gives 1.5 * 100 / 3.0 = 50 percent, which is
            // then scaled by the percent precision.
            return TorquePercentToDeviceValue(n * 100 / ratedTorque, percentPrecision);
        }

        /// <summary>
        /// デバイス値をトルク（N）に変換します。
        /// </summary>
        /// <param name="value">変換するデバイス値</param>
        /// <param name="percentPrecision">トルクパーセント設定時の分解能</param>
        /// <param name="ratedTorque">定格トルク</param>
        /// <returns>変換されたトルク（N）</returns>
        private static double DeviceValueToN(int value, double percentPrecision, float ratedTorque)
        {
            // Example: a torque of 50 percent with rated torque 3.0 gives 50 * 0.01 * 3.0 = 1.5 N,
            // the inverse of NToDeviceValue.
            return DeviceValueToTorquePercent(value, percentPrecision) * 0.01 * ratedTorque;
        }
    }
}
