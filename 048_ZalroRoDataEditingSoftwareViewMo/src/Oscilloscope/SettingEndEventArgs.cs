/*
 * Carries the result of closing the oscilloscope settings: the chosen measurement conditions,
 * whether they were confirmed, and whether the measured graph data should be discarded.
 */
namespace ZalroRo.DataEditingSoftware.ViewModels.Oscilloscope
{
    /// <summary>
    /// オシロスコープ設定終了時の引数クラス
    /// </summary>
    public class SettingEndEventArgs : System.EventArgs
    {
        /// <summary>
        /// 計測条件プロパティ
        /// </summary>
        public MeasurementConditionViewItem Condition { get; set; }

        /// <summary>
        /// 確定フラグプロパティ
        /// </summary>
        public bool IsConfirmed { get; set; }

        /// <summary>
        /// 計測データ破棄フラグ
        /// </summary>
        public bool IsClearGraph { get; set; }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public SettingEndEventArgs(MeasurementConditionViewItem condition, bool isConfirmed, bool isClearGraph)
        {
            // Only assigns the three values; condition is kept by reference.
            this.IsConfirmed = isConfirmed;
            this.Condition = condition;
            this.IsClearGraph = isClearGraph;
        }
    }
}
