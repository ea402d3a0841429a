using System;

namespace ZalroRo.DataEditingSoftware.ViewModels.Oscilloscope
{
    /// <summary>
    /// 単位判定条件クラス
    /// </summary>
    public class UnitCondition
    {
        /// <summary>
        /// モータ最大回転数プロパティ
        /// [rpm]
        /// </summary>
        public int MaxSpeed
        {
            // This class is a plain holder with no validation; values are stored exactly as given.
            get;
            set;
        }

        /// <summary>
        /// モータ定格トルクプロパティ
        /// [Nm]
        /// </summary>
        public Single RatedTorque
        {
            get;
            set;
        }

        /// <summary>
        /// モータ最大電流プロパティ
        /// [A]
        /// </summary>
        public int MaxCurrent
        {
            get;
            set;
        }

        /// <summary>
        /// 計測対象タイププロパティ
        /// </summary>
        public MeasurementTypes MeasurementType
        {
            get;
            set;
        }

        /// <summary>
        /// 単位タイププロパティ
        /// </summary>
        public UnitTypes UnitType
        {
            get;
            set;
        }

        /// <summary>
        /// 基準単位精度設定プロパティ
        /// </summary>
        public double Precision
        {
            // Precision applies to the base unit itself, RefPrecision to units that refer to the
            // same base unit; the two are kept apart so each can differ.
            get;
            set;
        }

        /// <summary>
        /// 同一基準単位参照精度設定プロパティ
        /// </summary>
        public double RefPrecision
        {
            get;
            set;
        }
    }
}
