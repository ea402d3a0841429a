/*
 * Specialises the recycling queue to fill MeasurementData slots straight from device OscilloData,
 * and lets an infinite run keep accepting data past capacity.
 */
using ZalroRo.DeviceCommunication;

namespace ZalroRo.Service.Oscilloscope
{
    /// <summary>
    /// MeasurementData型のデータを扱うRecycleQueue
    /// </summary>
    public class MeasurementDataQueueOsc : RecycleQueue<MeasurementData, OscilloData>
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
        public MeasurementDataQueueOsc(int storableMaxSize, bool isInfinityMeasuring)
            : base(storableMaxSize)
        {
            // Fixed at construction, so the flag stays the same for the life of the queue.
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
                // For an infinite run this is false whatever the fill level; otherwise the base
                // class decides.
                return !isInfinityMeasuring_ && base.IsFull;
            }
        }

        /// <summary>
        /// MeasurementDataの作成処理
        /// </summary>
        /// <param name="data">データ</param>
        /// <param name="param">作成するデータ</param>
        public override void InitializeData(MeasurementData data, OscilloData param)
        {
            // Copies the four channel values into the slot that is passed in rather than building
            // a new object.
            data.CopyChannelDataListFrom(param);
        }
    }
}
