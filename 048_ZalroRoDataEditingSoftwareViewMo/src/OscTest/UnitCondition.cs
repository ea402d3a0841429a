#region Using

#endregion //Using

namespace ZalroRo.DataEditingSoftware.ViewModels.OscTest
{
    /// <summary>
    /// 単位換算条件格納クラス
    /// </summary>
    public class UnitCondition
    {
        /// <summary>
        /// 最大回転数[rpm]
        /// </summary>
        public int MaxSpeed { get; set; }

        /// <summary>
        /// 定格トルク[Nm]
        /// </summary>
        public float RatedTorque { get; set; }

        public MeasurementTypes MeasurementType { get; set; }
        /// <summary>
        /// 単位タイプ
        /// </summary>
        public UnitTypes UnitType { get; set; }

        /// <summary>
        /// 変換精度
        /// </summary>
        public double Precision { get; set; }

        /// <summary>
        /// 変換精度
        /// </summary>
        public double RefPrecision { get; set; }
    }
}
