/*
 * Specializes RecycleQueue for GraphIOData rows: a slot is filled by copying a passed row into an
 * existing instance through CopyFrom. When built for infinite measuring, the queue never reports
 * itself full.
 */
using ZalroRo.Service;

namespace ZalroRo.DataEditingSoftware.ViewModels.Oscilloscope
{
    /// <summary>
    /// GraphIOData配列を参照するキュー構造のデータクラス
    /// </summary>
    public class GraphIODataQueue : RecycleQueue<GraphIOData>
    {
        /// <summary> 無限計測の判定 </summary>
        private bool isInfinityMeasuring_ = false;

        /// <summary>
        /// オーバーライドプロパティ
        /// </summary>
        public override bool IsFull
        {
            get
            {
                // With infinite measuring on, IsFull is false whatever the base count says;
                // otherwise the base rule applies.
                return !isInfinityMeasuring_ && base.IsFull;
            }
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="storableMaxSize">格納可能な数</param>
        public GraphIODataQueue(int storableMaxSize, bool isInfinityMeasuring) : base(storableMaxSize)
        {
            isInfinityMeasuring_ = isInfinityMeasuring;
        }

        /// <summary>
        /// データの初期化処理.
        /// </summary>
        /// <param name="data">データ</param>
        /// <param name="param">初期化用のパラメータ</param>
        public override void InitializeData(GraphIOData data, GraphIOData param)
        {
            System.Diagnostics.Debug.Assert(param != null);
            // Values are copied into the slot object instead of storing param itself, so the slot
            // holds no reference to param and the caller may reuse it.
            data.CopyFrom(param);
        }
    }
}
