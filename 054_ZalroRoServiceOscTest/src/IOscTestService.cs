using ZalroRo.DeviceValue;
using ZalroRo.Service.Oscilloscope;
using System.Collections.Generic;

namespace ZalroRo.Service.OscTest
{
    /// <summary>
    /// オシロテスト 計測サービス
    /// </summary>
    public interface IOscTestService : IService
    {
        /// <summary>
        /// 計測条件取得
        /// </summary>
        MeasurementCondition Condition { get; }

        /// <summary>
        /// 計測タスク作成
        /// </summary>
        /// <param name="servoAmplifierNo">サーボアンプ番号</param>
        /// <param name="uNo">ユニット番号</param>
        IOscTestscope CreateTask(int servoAmplifierNo, int uNo);

        /// <summary>
        /// ロガー作成
        /// </summary>
        IOscilloLogger CreateLogger();

        /// <summary>
        /// オシロファイル読込
        /// </summary>
        InputOscilloData ReadOscilloDataFile(string filePath);

        /// <summary>
        /// オシロファイル読込（計測条件のみ）
        /// </summary>
        InputOscilloData ReadConditionFromOscilloDataFile(string filePath);

        /// <summary>
        /// オシロファイル出力
        /// </summary>
        void WriteOscilloDataFile(OutputOscilloData outOscData);

        /// <summary>
        /// csvファイル出力
        /// </summary>
        void WriteCsvFile(OutputOscilloData outOscData, List<DeviceValueToCsvValue> conveterList);

        /// <summary>
        /// 最小データ取得周期を受信する
        /// </summary>
        int ReceiveMinDataCycle();

        /// <summary>
        /// 計算上の最小データ取得周期を算出する
        /// </summary>
        int CalcMinDataCycle(int oscFrequency);

        /// <summary>
        /// 最大速度を取得する
        /// </summary>
        int RecieveMaxSpeed();

        /// <summary>
        /// 最大速度(r/min)を取得する
        /// </summary>
        int RecieveMaxSpeedRPM();

        /// <summary>
        /// 電子ギア比を取得する
        /// </summary>
        float RecieveEgearratio();

        /// <summary>
        /// 定格トルクを取得する
        /// </summary>
        float RecieveRatedTorque();

        /// <summary>
        /// 定格トルクが同じか判定する
        /// </summary>
        bool IsSameRatedTorque(float src, float dst);

        /// <summary>
        /// 計測可能な対象かどうかの判定
        /// </summary>
        bool IsSupportedMeasuringTarget(MemoryRange range, int digit);
    }
}
