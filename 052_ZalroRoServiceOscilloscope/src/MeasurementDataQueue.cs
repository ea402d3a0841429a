namespace ZalroRo.Service.Oscilloscope
{
    /// <summary>
    /// MeasurementData型のデータを扱うRecycleQueue
    /// </summary>
    public class MeasurementDataQueue : RecycleQueue<MeasurementData>
    {
        /// <summary>
        ///　メンバ変数 計測対象の時間が無限か
        /// </summary>
        bool isInfinityMeasuring_;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        /// <param name="storableMaxSize">キューの長さ</param>
        /// <param name="isInfinityMeasuring">計測対象の時間が無限か</param>
        public MeasurementDataQueue(int storableMaxSize, bool isInfinityMeasuring)
            : base(storableMaxSize)
        {
            isInfinityMeasuring_ = isInfinityMeasuring;
        }

        /// <summary>
        /// リングバッファが満杯かどうかを確認する。_isInfinityMeasuringがtrueの場合は、新規データとして受け付ける。
        /// 逆に_isInfinityMeasuringがfalseであれば、満杯かどうかを規定の処理に則って結果を返す
        /// </summary>
        public override bool IsFull
        {
            get
            {
                // In infinite mode the queue never reports full. Ring slots get reused, so the
                // oldest samples are overwritten instead of new ones being refused.
                return !isInfinityMeasuring_ && base.IsFull;
            }
        }

        /// <summary>
        /// MeasurementDataの作成処理
        /// </summary>
        /// <param name="data">データ</param>
        /// <param name="param">作成するデータ</param>
        public override void InitializeData(MeasurementData data, MeasurementData param)
        {
            // Slots are reused, so the parameter's values are copied into the existing object
            // instead of storing param itself.
            data.CopyChannelDataListFrom(param);
        }
    }
}
