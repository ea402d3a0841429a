/*
 * Provides the oscilloscope test service. It reads single device values through DeviceAccesser and
 * the inherited scheduler_, and turns them into a receive cycle, a gear ratio, rated torque and
 * support flags. It also hands out measurement tasks and loggers. CreateTask gives each
 * OscilloscopeTask this service's own MeasurementCondition instance. File reads go to
 * MeasurementDataReader, and each file write uses a fresh MeasurementDataWriter.
 */
using System;
using System.Collections.Generic;
using System.Text;
using ZalroRo.Service;
using ZalroRo.Service.OscTest;
using ZalroRo.Service.IOData;
using ZalroRo.DeviceValue;
using ZalroRo.Service.DeviceAccess;

namespace ZalroRo.Service.OscTest.Implementation
{
    /// <summary>オシロテスト 計測サービスを提供するクラス。</summary>
    public class OscTestService : ServiceBase, IOscTestService
    {
        /// <summary>オシロ計測周波数のアドレス</summary>
        private const string ADRS_OSC_FREQUENCY = "D0942";
        /// <summary>最大回転数のアドレス</summary>
        private const string ADRS_MAX_SPEED = "D0948";
        /// <summary>機種定格トルクのアドレス</summary>
        private const string ADRS_RATED_TORQUE = "D2110";
        /// <summary>電子ギア比 分子のアドレス</summary>
        private const string ADRS_EGEAR_NUMERATOR = "R5324";
        /// <summary>電子ギア比 分母のアドレス</summary>
        private const string ADRS_EGEAR_DENOMINATOR = "R5326";

        /// <summary>計測条件</summary>
        private MeasurementCondition condition_ = new MeasurementCondition();

        /// <summary>
        /// 受信頻度を要求する
        /// </summary>
        /// <returns>受信頻度</returns>
        public int ReceiveMinDataCycle()
        {
            //オシロ計測周波数を要求
            int oscFrequency = DeviceAccesser.RecieveLongData(scheduler_, ADRS_OSC_FREQUENCY);
            return CalcMinDataCycle(oscFrequency);
        }

        /// <summary>受信頻度を算出する</summary>
        /// <param name="oscFrequency">オシロ計測周波数</param>
        /// <returns>受信頻度</returns>
        public int CalcMinDataCycle(int oscFrequency)
        {
            // Example: frequency 4000 gives 10^6 / 4000 = 250, and 3000 gives 333.33, which rounds
            // to 333.
            return (int)(System.Math.Round(System.Math.Pow(10, 6) / oscFrequency));
        }

        /// <summary>最大回転数を要求する</summary>
        /// <returns>最大回転数</returns>
        public int RecieveMaxSpeed()
        {
            return DeviceAccesser.RecieveLongData(scheduler_, ADRS_MAX_SPEED);
        }

        /// <summary>最大速度(r/min)を要求する</summary>
        /// <returns>最大速度(r/min)：最大回転数</returns>
        public int RecieveMaxSpeedRPM()
        {
            // Reads the same address as RecieveMaxSpeed and returns its value unchanged.
            return RecieveMaxSpeed();
        }

        /// <summary>電子ギア比を要求する</summary>
        /// <returns>電子ギア比(分子/分母)</returns>
        public float RecieveEgearratio()
        {
            // The numerator is cast to float before dividing, so 3 and 2 give 1.5 rather than the
            // integer 1. The two values come from separate reads.
            return (float)DeviceAccesser.RecieveLongData(scheduler_, ADRS_EGEAR_NUMERATOR) / DeviceAccesser.RecieveLongData(scheduler_, ADRS_EGEAR_DENOMINATOR);
        }

        /// <summary>機種定格トルクを要求する</summary>
        /// <returns>機種定格トルク</returns>
        public float RecieveRatedTorque()
        {
            var buff = DeviceAccesser.RecieveLongData(scheduler_, ADRS_RATED_TORQUE);
            // int型ではなくfloat型として受信する
            return BitConverter.ToSingle(BitConverter.GetBytes(buff), 0);
        }

        /// <summary>2つの機種定格トルクが等しいかを判定する</summary>
        /// <param name="src">機種定格トルク</param>
        /// <param name="dst">比較対象の機種定格トルク</param>
        /// <returns>同じならtrue</returns>
        public bool IsSameRatedTorque(float src, float dst)
        {
            var srcByte = BitConverter.GetBytes(src);
            var dstByte = BitConverter.GetBytes(dst);
            // Compares bit patterns rather than using ==, so 0.0 and -0.0 differ and two identical
            // NaN patterns count as equal.
            return BitConverter.ToInt32(srcByte, 0) == BitConverter.ToInt32(dstByte, 0);
        }

        /// <summary>サポートしている計測項目かを判定する</summary>
        /// <param name="range">計測項目情報</param>
        /// <param name="digit">判定するフラグの桁位置</param>
        /// <returns>サポートしていたらtrue</returns>
        public bool IsSupportedMeasuringTarget(MemoryRange range, int digit)
        {
            var isSupportFlagOn = 0;
            var adress = range.InitialAddress.Address;
            // WORD ranges are read as a word and all other types as a long.
            if (range.DataType == DeviceValueTypes.WORD)
            {
                isSupportFlagOn = DeviceAccesser.RecieveWordData(scheduler_, adress);
            }
            else
            {
                isSupportFlagOn = DeviceAccesser.RecieveLongData(scheduler_, adress);
            }

            // フラグがONならサポート, OFFならサポートしていない
            if (((isSupportFlagOn >> (digit - 1)) & 0x0001) == 0x0001)
            {
                return true;
            }
            return false;
        }

        /// <summary>計測条件情報</summary>
        public MeasurementCondition Condition
        {
            get { return condition_; }
        }

        /// <summary>オシロテスト計測タスクを作成する</summary>
        /// <param name="servoAmplifierNo">サーボアンプ番号</param>
        /// <param name="uNo">ユニット番号</param>
        /// <returns>オシロテスト計測タスク</returns>
        public IOscTestscope CreateTask(int servoAmplifierNo, int uNo)
        {
            // The service measures the one amplifier of its connection, so both numbers select
            // nothing further. The task returns its own wait after each pass; with the default
            // intervals it polls again at once after a batch. It is registered with the scheduler
            // before it is returned.
            var osc = new OscilloscopeTask(ZalroRo.DeviceControlTask.TaskBase.TASK_INTERVAL_DEFAULT, ZalroRo.DeviceControlTask.TaskBase.TASK_INTERVAL_DEFAULT, Condition);
            this.scheduler_.RegisterTask(osc);
            return osc;
        }

        /// <summary>オシロログ収集サービスを作成する</summary>
        /// <returns>オシログラフ記録サービス</returns>
        public IOscilloLogger CreateLogger()
        {
            // Each call returns a new logger with no state shared with earlier ones.
            return new OscilloLogger();
        }
        /// <summary>
        /// 計測データを読み込む
        /// </summary>
        /// <param name="filePath">読み込みファイルパス</param>
        /// <returns>オシロファイルの情報を返す</returns>
        public InputOscilloData ReadOscilloDataFile(string filePath)
        {
            return MeasurementDataReader.ReadOscFile(filePath);
        }

        /// <summary>
        /// オシロスコープデータから条件を読み込む
        /// </summary>
        /// <param name="filePath">ファイルパス</param>
        /// <returns>条件のみのオシロファイル情報</returns>
        public InputOscilloData ReadConditionFromOscilloDataFile(string filePath)
        {
            // Same path as ReadOscilloDataFile, but it stops after the conditions are
            // deserialized.
            return MeasurementDataReader.ReadOscFile(filePath, true);
        }
        /// <summary>
        /// オシロスコープデータを保存する
        /// </summary>
        /// <param name="outOscData">出力オシロ波形情報</param>
        public void WriteOscilloDataFile(OutputOscilloData outOscData)
        {
            var dataWriter = new MeasurementDataWriter();
            // The parameterless constructor is enough because WriteOscFile builds the header and
            // footer from outOscData.
            dataWriter.WriteOscFile(outOscData);
        }

        /// <summary>Csvファイルを書き込む</summary>
        /// <param name="outOscData">出力オシロ波形情報</param>
        /// <param name="conveterList">変換用リスト</param>
        public void WriteCsvFile(OutputOscilloData outOscData, List<DeviceValueToCsvValue> conveterList)
        {
            var dataWriter = new MeasurementDataWriter();
            dataWriter.WriteCsvFile(outOscData, conveterList);
        }
    }
}
