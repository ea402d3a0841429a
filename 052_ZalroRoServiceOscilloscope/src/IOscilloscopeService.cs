using ZalroRo.DeviceValue;
using System.Collections.Generic;

namespace ZalroRo.Service.Oscilloscope
{
    /// <summary>
    /// オシロスコープサービス
    /// </summary>
    public interface IOscilloscopeService : IService
    {
        /// <summary>
        /// 計測条件取得
        /// </summary>
        MeasurementCondition Condition
        {
            // Get-only. Callers change the returned instance directly instead of replacing it.
            get;
        }

        /// <summary>
        /// 計測タスク作成
        /// </summary>
        /// <param name="quietInterval">計測間隔</param>
        /// <param name="rushInterval">計測間隔</param>
        IOscilloscope CreateTask(int quietInterval, int rushInterval);

        /// <summary>
        /// ロガー作成
        /// </summary>
        IOscilloLogger CreateLogger();

        /// <summary>
        /// オシロファイル読込
        /// </summary>
        /// <param name="filePath">オシロファイルパス</param>
        InputOscilloData ReadOscilloDataFile(string filePath);

        /// <summary>
        /// オシロファイル読込（計測条件のみ）
        /// </summary>
        /// <param name="filePath">オシロファイルパス</param>
        InputOscilloData ReadConditionFromOscilloDataFile(string filePath);

        /// <summary>
        /// オシロファイル（本家フォーマット）出力
        /// </summary>
        /// <param name="outOscData">出力データ</param>
        /// <param name="progressValue">進捗率</param>
        void WriteOscilloDataFile(OutputOscilloData outOscData, ref double progressValue);

        /// <summary>
        /// csvファイル出力
        /// </summary>
        /// <param name="outOscData">出力データ</param>
        /// <param name="progressValue">進捗率</param>
        void WriteCsvFile(OutputOscilloData outOscData, List<DeviceValueToCsvValue> conveterList, ref double progressValue);

        /// <summary>
        /// 最小データ取得周期を受信する
        /// </summary>
        int ReceiveMinDataCycle();

        /// <summary>
        /// 計算上の最小データ取得周期を算出する
        /// </summary>
        /// <param name="oscFrequency">オシロスコープの計測周波数</param>
        /// <returns></returns>
        int CalcMinDataCycle(int oscFrequency);

        /// <summary>
        /// 最大速度を取得する
        /// </summary>
        /// <returns>最大速度</returns>
        int RecieveMaxSpeed();

        /// <summary>
        /// 定格トルクを取得する
        /// </summary>
        /// <returns>定格トルク</returns>
        float RecieveRatedTorque();

        /// <summary>
        /// 最大電流を取得する
        /// </summary>
        /// <returns>最大電流</returns>
        int RecieveMaxCurrent();

        /// <summary>
        /// 計測用の定格トルクかを判定確認
        /// </summary>
        /// <param name="src">比較元</param>
        /// <param name="dst">比較先</param>
        /// <returns></returns>
        bool IsSameRatedTorque(float src, float dst);

        /// <summary>
        /// 計測可能な対象かどうかの判定（最上位のメモリレンジ）
        /// </summary>
        /// <param name="range">メモリレンジ</param>
        /// <param name="digit">小数桁数</param>
        /// <returns></returns>
        bool IsSupportedMeasuringTarget(MemoryRange range, int digit);
    }
}
