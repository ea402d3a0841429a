/*
 * Serves oscilloscope features from one place. It creates device tasks that share one measurement
 * condition and registers them with the inherited scheduler, and it creates loggers. It passes
 * file reads and exports to the reader and writer, and reads device values through the scheduler
 * by address. The file calls and the device reads share no state beyond the scheduler.
 */
using System;
using System.Collections.Generic;
using ZalroRo.DeviceControlTask;
using ZalroRo.Service;
using ZalroRo.Service.Oscilloscope.Implementation;
using ZalroRo.Service.IOData.Oscilloscope;

using ZalroRo.Service.DeviceAccess;
using ZalroRo.DeviceValue;

namespace ZalroRo.Service.Oscilloscope.Implementation
{
	public class OscilloscopeService : ServiceBase, IOscilloscopeService
	{
		private MeasurementCondition condition_ = new MeasurementCondition();
		/// <summary>
		/// オシロ計測条件
		/// </summary>
		public MeasurementCondition Condition
		{
			get { return condition_; }
		}

		public OscilloscopeService()
		{
		}

		/// <summary>
		/// オシロスコープタスク生成
		/// </summary>
		public IOscilloscope CreateTask(int quietInterval, int rushInterval)
		{
			// Every task gets the same condition_ object, so a change to Condition is seen by all
			// tasks built from this service.
			OscilloscopeTask task = new OscilloscopeTask( quietInterval, rushInterval, Condition );
			scheduler_.RegisterTask( task );
			return task;
		}

		/// <summary>
		/// ロガー生成
		/// </summary>
		public IOscilloLogger CreateLogger()
		{
			return new OscilloLogger();
		}

		/// <summary>
		/// オシロデータファイルからデータを取得
		/// </summary>
		public InputOscilloData ReadOscilloDataFile( string filePath ){
			return MeasurementDataReader.ReadOscFile( filePath );
		}

		/// <summary>
		/// オシロデータファイルから条件データのみを取得
		/// </summary>
		public InputOscilloData ReadConditionFromOscilloDataFile( string filePath )
		{
			// The true flag reads settings only; the sample lists in the result stay unset.
			return MeasurementDataReader.ReadOscFile( filePath, true );
		}

		/// <summary>
		/// オシロデータファイルへデータを書き込む
		/// </summary>
		public void WriteOscilloDataFile(OutputOscilloData outOscData, ref double progressValue)
		{
			// Each call uses a new parameterless writer; the export builds its own header and
			// footer.
			MeasurementDataWriter setter = new MeasurementDataWriter();

			setter.WriteOscFile( outOscData, ref progressValue );
		}

        /// <summary>
        /// CSVファイルへ出力する
        /// </summary>
        /// <param name="outOscData">波形情報</param>
		/// <param name="conveterList">出力変換クラスリスト</param>
		/// <param name="progressValue">進捗値</param>
		public void WriteCsvFile( OutputOscilloData outOscData, List<DeviceValueToCsvValue> conveterList, ref double progressValue )
        {
            MeasurementDataWriter setter = new MeasurementDataWriter();

            setter.WriteCsvFile( outOscData, conveterList, ref progressValue );
        }

		/// <summary>
		/// 装置から計測周期を受信する
		/// </summary>
		public int ReceiveMinDataCycle()
		{
			//recieveD0942データ取得周期データの取得
			int oscFrequency = DeviceAccesser.RecieveLongData( scheduler_, "D0942");

			//サンプリング周期[msec] = 10の6乗[us]） / データ取得周期[us]
			return CalcMinDataCycle(oscFrequency);
		}

		/// <summary>
		/// サンプリング周期(インターバル時間)を計算する
		/// </summary>
		/// <remarks>オシロ取込み周期[us] = サンプリング周期(インターバル時間)[msec] / 1000 </remarks>
		public int CalcMinDataCycle(int oscFrequency)
		{
			// Rounds 10^6 divided by the input: 2000 gives 500 and 3000 gives 333. Zero divides to
			// infinity before the cast.
			return (int)( Math.Round( Math.Pow( 10, 6 ) / oscFrequency ) );
		}

        /// <summary>
        /// 対象機種の最大回転数を読み込む
		/// </summary>
		/// <returns>最大回転数</returns>
        public int RecieveMaxSpeed()
        {
            //最大回転数の取得
            return DeviceAccesser.RecieveLongData( scheduler_, "D0948" );
        }

        /// <summary>
        /// 対象機種の定格トルクを読み込んで、float型のトルク値を返す
		/// </summary>
        /// <returns>定格トルク</returns>
        public float RecieveRatedTorque()
        {
            //定格トルクの取得
            return BitConverter.ToSingle( BitConverter.GetBytes( DeviceAccesser.RecieveLongData( scheduler_, "D2110" ) ), 0 );
        }

		/// <summary>
		/// 対象機種の最大電流を読み込む
		/// </summary>
		/// <returns>最大電流</returns>
        public int RecieveMaxCurrent()
        {
			//最大電流値の取得
			return DeviceAccesser.RecieveLongData( scheduler_, "R5026" ) * 10;
        }

        /// <summary>
        /// 定格トルクの値が同じかを判別する
				/// </summary>
				/// <returns>定格トルクの値が同じかの結果</returns>
        public bool IsSameRatedTorque( float src, float dst )
        {
            // Comparing bit patterns instead of float values means 0.0 and -0.0 differ, while NaNs
            // with equal bits match.
            byte[] srcTorque = BitConverter.GetBytes( src );
            byte[] dstTorque = BitConverter.GetBytes( dst );
            //ビッグエンディアンに入っているため、単純に浮動小数で比較できない
            return ( BitConverter.ToInt32( srcTorque, 0 ) == BitConverter.ToInt32( dstTorque, 0 ) );
        }

        /// <summary>
        /// 対象項目に指定した値が対応しているかどうかを調べます。
        /// メモリレンジのイニシャルアドレスをもとに、計測が対応する値かどうかを判断します。[D0930～D0935]
        /// </summary>
        /// <param name="range">メモリレンジ</param>
        /// <param name="digit">指定した桁数</param>
        public bool IsSupportedMeasuringTarget( MemoryRange range, int digit )
        {
            int data = 0;
            string initialAddress = range.InitialAddress.Address;
            // データタイプが2ワード
            if (range.DataType == DeviceValueTypes.Address2)
            {
                // Two-word ranges are read as word data, and anything else as long data.
                data = DeviceAccesser.RecieveWordData( scheduler_, initialAddress );
            }
            else
            {   // データタイプが4ワード
                data = DeviceAccesser.RecieveLongData( scheduler_, initialAddress );
            }

            //指定した桁数のデータが１の場合は、true。０の場合は、falseを返す
            if (((data >> digit - 1) & 1) == 1)
            {
                // digit is 1-based because subtraction binds tighter than the shift, so digit 3
                // tests bit 2; data 4 with digit 3 returns true.
                return true;
            }

            return false;
        }
	}
}
