/*
 * Holds the measurement settings for one oscilloscope run and turns times into sample counts.
 * Channel conditions live in two lists, this class's typed list and the inherited
 * ChannelConditions collection, so adding and clearing go through the methods here to keep the two
 * equal. Every size method funnels into CalculateDataSize, which divides a time by DataResolution.
 * GetWaitInterval picks the polling interval either from that same resolution or from
 * EmptyInterval.
 */
using ZalroRo.DeviceCommunication;
using ZalroRo.DeviceControls;
using System;
using System.Collections.Generic;

namespace ZalroRo.Service.Oscilloscope
{
    /// <summary>
    /// 計測条件を含むクラス。
    /// </summary>
    public class MeasurementCondition : OscilloCondition
    {
        /// <summary>
        /// 取得 計測条件のリスト
        /// </summary>
        public List<ChannelMeasurmentCondition> ChannelList
        {
            get
            {
                // Returns the live list, so callers that add to it directly bypass the inherited
                // ChannelConditions collection.
                return chConditions_;
            }
        }

        /// <summary>
        /// 取得・設定 データ分解レート
        /// </summary>
        public double DataResolution
        {
            get;
            set;
        }

        /// <summary>
        /// 取得・設定 記録時間(MaxStrackTime)
        /// </summary>
        public double MaxStorageTime
        {
            get;
            set;
        }

        /// <summary>
        /// 取得・設定 計測時間
        /// </summary>
        public double MeasuringTime
        {
            get;
            set;
        }

        /// <summary>
        /// 取得・設定 計測時間軸
        /// </summary>
        public int TimeScale
        {
            get;
            set;
        }

        /// <summary>
        /// 取得・設定 トリガ計測条件
        /// </summary>
        public TriggerCondition Trigger
        {
            get;
            set;
        }

        /// <summary>
        /// 取得・設定 記録時間内で計測を無限回繰り返すか。記録時間は上流から指示される
        /// </summary>
        public bool IsInfinityMeasuring
        {
            get;
            set;
        }

        /// <summary>
        /// 取得・設定 Quiet Interval 算出用係数。実際の算出には「最大8ch」を掛ける。
        /// </summary>
        public double WaitIntervalCoefficient
        {
            get;
            set;
        }

        /// <summary>
        /// 取得・設定 I/Oモニター中の空き時間
        /// </summary>
        public int EmptyInterval
        {
            get;
            set;
        }

        /// <summary>
        /// 取得・設定 0x0~0x0Fのいずれか
        /// </summary>
        public int CH4bit
        {
            get;
            set;
        }

        /// <summary>
        /// IOチャンネルのデバイス（先頭がCH4のアドレス、次が0xA0、残りは0）
        /// </summary>
        public List<int> IOchdevice { get; } = new List<int>();

        /// <summary>
        /// メンバ変数 計測条件のリスト
        /// </summary>
        private List<ChannelMeasurmentCondition> chConditions_ = new List<ChannelMeasurmentCondition>();

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public MeasurementCondition()
        {
            Trigger = new TriggerCondition();
        }

        /// <summary>
        /// 計測条件設定
        /// </summary>
        /// <param name="chMeasurementCondition">計測条件</param>
        public void AddChannelCondition(ChannelMeasurmentCondition chMeasurementCondition)
        {
            // Both lists receive the same instance in the same order, so an index into ChannelList
            // matches the same index in ChannelConditions.
            chConditions_.Add(chMeasurementCondition);
            ChannelConditions.Add(chMeasurementCondition);
        }

        /// <summary>
        /// 計測条件クリア
        /// </summary>
        public void ClearChannelCondition()
        {
            chConditions_.Clear();
            ChannelConditions.Clear();
        }

        /// <summary>
        /// 記録時間無しの場合のデータサイズを算出
        /// </summary>
        public int CalculateInfinityStorableSize()
        {
            // Sizes the whole storage window: with MaxStorageTime 1000 and DataResolution 250 this
            // gives 1000*1000/250 = 4000 samples.
            return CalculateDataSize(MaxStorageTime);
        }

        /// <summary>
        /// 受信し得るデータの最大値サイズを算出
        /// </summary>
        public int CalculateMaxRecievedDataSize()
        {
            // 記録時間無し計測の場合は、最大値サイズも記録時間無しにする
            double recievedTime = MeasuringTime;
            // Infinite runs are bounded by the storage window rather than the single measuring
            // time, so the receive size must cover MaxStorageTime.
            if (IsInfinityMeasuring)
            {
                recievedTime = MaxStorageTime;
            }
            return CalculateDataSize(recievedTime);
        }

        /// <summary>
        /// 計測時間から計測間隔ns単位のデータ長を意味する、計測データサイズを算出する。
        /// </summary>
        public int CaluculateMeasurementDataSize()
        {
            return CalculateDataSize(MeasuringTime);
        }

        /// <summary>
        /// トリガディレイから計測間隔ns単位のデータ長を意味する、トリガディレイサイズを算出
        /// </summary>
        public int CalculateTriggerDelayDataSize()
        {
            return CalculateDataSize(Trigger.DelayTime);
        }

        /// <summary>
        /// 計測時間＋トリガディレイから計測間隔ns単位のデータ長を意味する、トリガ有効時の計測時間サイズを算出
        /// </summary>
        public int CalculateTriggerDataSize()
        {
            // Each part is rounded on its own before adding, so the sum can differ by one from
            // rounding the combined time.
            return CaluculateMeasurementDataSize() + CalculateTriggerDelayDataSize();
        }

        /// <summary>
        /// Quiet Intervalを計算して取得する。
        /// </summary>
        /// <param name="canRedraw">描画からの呼び出しか否か</param>
        /// <returns>Quiet Interval</returns>
        public int GetWaitInterval(bool canRedraw)
        {
            // Drawing calls scale the resolution: DataResolution 125 with coefficient 0.5 gives
            // 62.5, and Math.Round's default to-even rule returns 62. Other callers get
            // EmptyInterval unchanged.
            if (canRedraw)
            {
                return (int)Math.Round(DataResolution * WaitIntervalCoefficient);
            }
            else
            {
                return EmptyInterval;
            }
        }

        /// <summary>
        /// 編集検証実行のための仮サイズ算出処理。
        /// </summary>
        /// <param name="time">時間</param>
        /// <returns>計算したサイズ</returns>
        private int CalculateDataSize(double time)
        {
            // Time is scaled by 1000 before dividing by DataResolution: with DataResolution 250, a
            // 10 ms delay gives 10000/250 = 40 samples. A result of 2.5 rounds away from zero to
            // 3, unlike the to-even rounding in GetWaitInterval.
            return (int)Math.Round(time * 1000 / DataResolution, MidpointRounding.AwayFromZero);
        }
    }
}
