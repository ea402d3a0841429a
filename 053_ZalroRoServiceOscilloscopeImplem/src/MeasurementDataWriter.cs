/*
 * Writes waveform data in three ways. As a streaming logger, the parameterized constructor
 * prepares header and footer text. Each WriteData call then appends one sample line, opening a
 * numbered file on demand and closing it with the footer once that file spans the configured
 * storage time; Dispose closes the last file. WriteOscFile writes one complete XML file from lists
 * held in memory, and WriteCsvFile writes setting rows followed by converted data rows. Header and
 * footer come from serializing the settings object and cutting the XML around its measurements
 * element, so sample lines land inside that element.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml.Serialization;
using ZalroRo.Application.Xml;
using ZalroRo.Common.Utility;
using ZalroRo.Service.IOData.Oscilloscope;
using ZalroRo.Service;

namespace ZalroRo.Service.Oscilloscope.Implementation
{
    /// <summary>
    /// One instance serves either a log series or exports. The parameterless constructor is used
    /// for exports, where each call rebuilds header and footer from its own argument.
    /// </summary>
    public class MeasurementDataWriter : IDisposable
    {
        /// <summary>
        /// ファイル末尾のdata終了タグ文字列
        /// </summary>
        const string DATA_CLOSE_TAG = "  </measurements>";

        /// <summary>
        /// 計測データを格納する<measurementitems>タグの文字列（フォーマット用）
        /// </summary>
        const string ITEM_TAG_FORMAT = "    <measurementitem time=\"{0}\" CH_1=\"{1}\" CH_2=\"{2}\" CH_3=\"{3}\" CH_4=\"{4}\"/>";

        /// <summary>
        /// 計測IOデータを格納する<measurementitems>タグの文字列（フォーマット用）
        /// </summary>
        const string ITEM_IO_TAG_FORMAT = "    <measurementitem time=\"{0}\" CH_1=\"{1}\" CH_2=\"{2}\" CH_3=\"{3}\" CH_4=\"{4}\" CH_5=\"{5}\" CH_6=\"{6}\" CH_7=\"{7}\" CH_8=\"{8}\" CH_9=\"{9}\" CH_10=\"{10}\" CH_11=\"{11}\" CH_12=\"{12}\"/>";

        /// <summary>
        /// ログファイル名フォーマット文字列
        /// </summary>
        const string FILE_PATH_FORMAT = "{0}_{1:D4}{2}";

        // サービスメッセージキー定義
        const string MSG_KEY_WRITE_ERR = "commonCanNotWriteFileErrorMessage";			//「ファイルの書き込みに失敗しました。<s>」
        const string MSG_KEY_LOG_FILE_ACCESS_ERROR = "oscLogFileAccessError";           // 「ログの保存中にエラーが発生しました。<s>他のアプリケーションがファイルにアクセスしている場合は<s>終了して下さい。<s>ログ保存を中断しました。」
        // CSVファイル生成処理で使用する定数・メッセージ定義
        const string CSV_HEADER_DEF = "DEF";
        /// <summary>
        /// Key written on the time axis scale row; each channel's scale row uses this value plus
        /// the channel number.
        /// </summary>
        const int CSV_SCALE_NO = 290;

        public bool IsLoggingStopped { get; set; }

        /// <summary>
        /// フォルダパス
        /// </summary>
        string dirPath_ = string.Empty;

        /// <summary>
        /// ファイル接頭辞
        /// </summary>
        string filePrefix_ = string.Empty;

        /// <summary>
        /// ファイル拡張子
        /// </summary>
        string fileExt_ = string.Empty;

        /// <summary>
        /// ログファイルのヘッダ文字列
        /// </summary>
        string header_ = string.Empty;

        /// <summary>
        /// ログファイルのフッター文字列
        /// </summary>
        string footer_ = string.Empty;

        /// <summary>
        /// オシロデータ
        /// </summary>
        OscilloscopeData oscData_;

        /// <summary>
        /// 1ファイル内でのログ済みデータ数
        /// </summary>
        int dataCount_;

        /// <summary>
        /// 出力したファイル数
        /// </summary>
        int fileCount_;

        /// <summary>
        /// ログファイル1ファイル辺りのデータ保存時間[msec]
        /// </summary>
        double storageTimePerFile_;

        /// <summary>
        /// ログファイルのナンバリング（先番の名前を書き換えないようにするための番号）
        /// </summary>
        int fileNum_ = 1;


        /// <summary>
        /// ログファイルの書込みStreamWriterインスタンス
        /// </summary>
        StreamWriter logFileWriter_;

        /// <summary>
        /// Captures the first self-closing measurements element that has something after its name.
        /// Split with a capture group returns the text before it, the element itself and the text
        /// after it, which MakeMeasurementInfo reads as items 0, 1 and 2.
        /// </summary>
        Regex reMeasurements_ = new Regex( @"(\<measurements .*?/\>)" );

        /// <summary>
        /// ファイル書き込み
        /// </summary>
        public MeasurementDataWriter()
        {
        }

        /// <summary>
        /// ログ書込みクラス
        /// </summary>
        /// <param name="oscData">オシロ波形データ</param>
        /// <param name="dirPath">計測保存場所</param>
        /// <param name="filePrefix">ログファイルの頭につける名前</param>
        /// <param name="fileExt">ログファイルの拡張子</param>
        /// <param name="storageTimePerFile">分割ファイル１つあたりの計測時間[msec]。</param>
        public MeasurementDataWriter(OscilloscopeData oscData, string dirPath, string filePrefix, string fileExt, double storageTimePerFile)
        {
            oscData_ = oscData;
            dirPath_ = dirPath;
            filePrefix_ = filePrefix;
            fileExt_ = fileExt;
            storageTimePerFile_ = storageTimePerFile;
            IsLoggingStopped = true;

            // Header and footer must exist before the first WriteData, because OpenLogFile writes
            // the header as soon as it creates a file.
            MakeMeasurementInfo( oscData );
        }

        /// <summary>
        /// 資源開放　ファイル使用のクローズのため
        /// </summary>
        public void Dispose()
        {
            // Closes the file still open at the end, writing its footer.
            CloseLogFile();
        }

        /// <summary>
        /// ログ書込み
        /// </summary>
        public void WriteData(short[] data)
        {
            // No open file means this is the first sample, or the previous file was closed by the
            // split check, so a new numbered file starts here.
            if (logFileWriter_ == null)
            {
                OpenLogFile();
            }

            // DataResolution times 0.001 gives the sample period in the unit of
            // storageTimePerFile_; a DataResolution of 500 gives 0.5.
            double resolutionMsec = oscData_.Condition.DataResolution * 0.001;
            // Time restarts at the file's offset. With a 0.5 period, 1000 per file, two files
            // closed and three samples written, time is 0.5 * 3 + 1000 * 2 = 2001.5.
            double time = (resolutionMsec * dataCount_) + (storageTimePerFile_ * fileCount_);    //浮動小数点の誤差は四捨五入して吸収
            time = Math.Round( time, 8 );
            logFileWriter_.WriteLine( string.Format( ITEM_TAG_FORMAT, time, data[0], data[1], data[2], data[3] ) );
            dataCount_++;
            
            // 小数点以下誤差発生するのですべて四捨五入してから判定
            if (Math.Round( resolutionMsec * dataCount_, 8 ) >= Math.Round( storageTimePerFile_, 8 ))
            {
                CloseLogFile();
            }
        }

        /// <summary>
        /// ログ書込み(IOデータ有り)
        /// </summary>
        public void WriteData( short[] data, short[] ioData )
        {
            if (logFileWriter_ == null)
            {
                OpenLogFile();
            }

            double resolutionMsec = oscData_.Condition.DataResolution * 0.001;
            double time = ( resolutionMsec * dataCount_ ) + ( storageTimePerFile_ * fileCount_ );    //浮動小数点の誤差は四捨五入して吸収
            time = Math.Round( time, 8 );
            // data needs four items and ioData eight; the line follows the same time and split
            // rules as the channel-only overload.
            logFileWriter_.WriteLine( string.Format( ITEM_IO_TAG_FORMAT,
                                                     time,
                                                     data[0],
                                                     data[1],
                                                     data[2],
                                                     data[3],
                                                     ioData[0],
                                                     ioData[1],
                                                     ioData[2],
                                                     ioData[3],
                                                     ioData[4],
                                                     ioData[5],
                                                     ioData[6],
                                                     ioData[7] ) );
            dataCount_++;

            // 小数点以下誤差発生するのですべて四捨五入してから判定
            if (Math.Round( resolutionMsec * dataCount_, 8 ) >= Math.Round( storageTimePerFile_, 8 ))
            {
                CloseLogFile();
            }
        }

        /// <summary>
        /// ログ情報更新
        /// ログ終了時、フッターにデバイスやモータの稼働状態の部分を付加するため
        /// </summary>
        public void UpdateFooter(OscilloscopeData oscData)
        {
            // Both header and footer are rebuilt. The open file's header is already written, so
            // the change shows in its footer when it closes, and in the header of any later file.
            MakeMeasurementInfo( oscData );
        }

        #region XML形式データの記録

        /// <summary>
        /// 計測データをオシロデータファイルへ書き込む
        /// </summary>
        public void WriteOscFile(OutputOscilloData outOscData, ref double progressValue)
        {
            OscilloscopeData oscData = outOscData.OscData;
            // Header and footer are rebuilt from this export's own settings, so one instance can
            // write different files.
            MakeMeasurementInfo( oscData );

            try
            {
                // The file is overwritten. Encoding.UTF8 writes a byte order mark, which the
                // reader's StreamReader detects and skips.
                using (StreamWriter sw = new StreamWriter( outOscData.FilePath, false, Encoding.UTF8 ))
                {
                    // Sample lines go between header and footer, inside the measurements element
                    // that the header opened.
                    sw.WriteLine( header_ );
                    WriteMeasurementData( sw, outOscData, ref progressValue );
                    sw.WriteLine( footer_ );
                }
            }
            catch (IOException e)
            {
                // Only IOException is mapped to the write error key; other exceptions pass
                // through.
                throw new ServiceException( e, MSG_KEY_WRITE_ERR );
            }
        }

        /// <summary>
        /// ログ情報作成
        /// ヘッダ部はログ開始時に計測条件から生成し、フッター部は現状の状態を取得して作成する
        /// </summary>
        private void MakeMeasurementInfo(OscilloscopeData oscData)
        {
            //XMLエレメントの作成 
            string oscDataXml = string.Empty;
            using (var stringWriter = new StringWriterUTF8())
            {
                var xmlSerializer = new XmlSerializer( typeof( OscilloscopeData ) );

                // 属性部以外の名前空間を消去
                var sn = new XmlSerializerNamespaces();
                // An empty prefix bound to an empty namespace keeps the serializer from adding its
                // default xsi and xsd declarations to the root element.
                sn.Add(string.Empty, string.Empty);

                xmlSerializer.Serialize( stringWriter, oscData, sn );
                oscDataXml = stringWriter.ToString();
            }

            // Turns the self-closing element into an opening tag, so <measurements a="1" />
            // becomes <measurements a="1" >, letting sample lines follow it.
            string measurements = reMeasurements_.Match(oscDataXml).Groups[1].Value.Replace(@"/>", ">");
            // The serialized text must contain the element; with none, splits has one item and the
            // index 2 below throws.
            string[] splits = reMeasurements_.Split(oscDataXml);

            // The header is everything up to and including the opened tag; the footer closes the
            // element and carries every later part of the settings.
            header_ = splits[0] + measurements;
            footer_ = DATA_CLOSE_TAG + splits[2];
        }

        /// <summary>
        /// Same line format as the channel-only WriteData, used for whole-file export.
        /// </summary>
        private string MakeMeasurementData(double time, short[] oscData)
        {
            return string.Format( ITEM_TAG_FORMAT, time, oscData[0], oscData[1], oscData[2], oscData[3] );
        }
        private string MakeMeasurementData(double time, short[] oscData, short[] oscIOData)
        {
            return string.Format( ITEM_IO_TAG_FORMAT, time, oscData[0], oscData[1], oscData[2], oscData[3],
                                                           oscIOData[0], oscIOData[1], oscIOData[2], oscIOData[3], oscIOData[4], oscIOData[5], oscIOData[6], oscIOData[7] );
        }

        private void WriteMeasurementData(StreamWriter writer, OutputOscilloData outOscData, ref double progressValue)
        {
            //サンプリング周期[msec]
            double dataResolution = outOscData.OscData.Condition.DataResolution * 0.001;

            List<MeasurementData> measurementDataList = outOscData.MeasurementDataList;
            List<MeasurementIOData> measurementIODataList = outOscData.MeasurementIODataList;

            // Without channel data only the header and footer are written, leaving an empty
            // measurements element.
            if (measurementDataList == null)
            {
                return;
            }

            // A null IO list selects the four-channel format; otherwise the IO list must have at
            // least as many entries as the channel list.
            if (measurementIODataList == null )
            {
                for (int i = 0; i < measurementDataList.Count; i++)
                {
                    short[] data = measurementDataList[i].ChannelDataList;
                    double time = CalculateTime( outOscData.StartTime, dataResolution, i );
                    writer.WriteLine( MakeMeasurementData( time, data ) );
                    // Progress uses the index before the row is counted, so four rows report 0,
                    // 25, 50 and 75 and never reach 100 here.
                    progressValue = (((double)i) / measurementDataList.Count) * 100;
                }
            }
            else
            {
                for (int i = 0; i < measurementDataList.Count; i++)
                {
                    short[] channelData = measurementDataList[i].ChannelDataList;
                    short[] ioData = measurementIODataList[i].ChannelDataList;
                    double time = CalculateTime( outOscData.StartTime, dataResolution, i );
                    writer.WriteLine( MakeMeasurementData( time, channelData, ioData ) );
                    progressValue = ( ( (double)i ) / measurementDataList.Count ) * 100;
                }
            }
        }
        #endregion

        /// <summary>
        /// 計測データのインデックスから計測時刻を取得する
        /// </summary>
        private static double CalculateTime(double startTime, double dataResolution, int index)
        {
            // Each time is computed from its own index, so error does not add up across rows.
            // Start 10, period 0.5 and index 3 give 11.5, rounded to eight places.
            return Math.Round( startTime + dataResolution * index, 8);
        }

        #region CSVファイル出力
        /// <summary>
        /// CSVファイルへ出力する
        /// </summary>
        /// <param name="outOscData">オシロ波形データ</param>
        /// <param name="conveterList">変換クラスリスト</param>
        /// <param name="progressValue">進捗値</param>
        public void WriteCsvFile(OutputOscilloData outOscData, List<DeviceValueToCsvValue> conveterList, ref double progressValue)
        {
            OscilloscopeData oscData = outOscData.OscData;

            try
            {
                // Rows go out in a fixed order: name, channel flags, channel settings, sampling
                // period, scales, then data.
                using (CsvWriter writer = new CsvWriter( outOscData.FilePath ))
                {
                    // ファイル名行
                    writer.WriteRecord( new object[] { "NAME", Path.GetFileNameWithoutExtension( outOscData.FilePath ) } );
                    WriteCsvFileChValid( writer, oscData );
                    WriteCsvFileChSetting( writer, oscData );
                    WriteCsvFileDataResolution( writer, oscData );
                    WriteCsvFileScale( writer, oscData );
                    // Data rows come last and update progressValue as they go.
                    WriteCsvFileMeasurementData( writer, outOscData, conveterList, ref progressValue );
                }
            }
            catch (IOException e)
            {
                throw new ServiceException( e, MSG_KEY_WRITE_ERR );
            }
        }

        /// <summary>
        /// CSVファイルのチャンネル有効フラグ行出力
        /// </summary>
        /// <param name="writer">CSV出力用ライター</param>
        /// <param name="oscData">オシロ波形データ</param>
        void WriteCsvFileChValid(CsvWriter writer, OscilloscopeData oscData)
        {
            int chNum = 0;
            int chFactor = 1;  // 2のn乗を計算する(フラグをビットで表現する関係上2のn乗になる)
            string text = string.Empty;

            // チャンネル分のフラグを取得
            foreach (Channel ch in oscData.Channels)
            {
                if (ch.IsValid)
                {
                    // Each channel adds its bit by iteration order: valid, invalid, valid, valid
                    // gives 1 + 4 + 8 = 13.
                    chNum += chFactor;
                }
                chFactor *= 2;
            }

            // フラグ出力行の文言取得
            text = LanguageXmlSettings.getValue( "oscSettingChannel" );

            // フラグ情報をCSV出力
            writer.WriteRecord( new object[] { CSV_HEADER_DEF, chNum, string.Empty, string.Empty, text } );
        }

        /// <summary>
        /// CSVファイルのチャンネル設定行出力
        /// </summary>
        /// <param name="writer">CSV出力用ライター</param>
        /// <param name="oscData">オシロ波形データ</param>
        void WriteCsvFileChSetting(CsvWriter writer, OscilloscopeData oscData)
        {
            foreach (Channel ch in oscData.Channels)
            {
                // One row per channel holds number, max device value, percent, device address,
                // caption and unit; columns that do not apply stay empty.
                int checkNoMale = ch.MeasuringTargetItemNo;
                string emax = ch.MaxDeviceValue.ToString();
                string percent = string.Empty;
                string addrs = string.Empty;
                string measureTarget = ch.Caption;
                string unit = "";
                // The bracket is added when Unit is not empty; its content is CsvUnit.
                if ( ch.Unit != "" )
                {
                    unit = "[" + ch.CsvUnit + "]";
                }

                // A device type takes precedence, so a channel that is both a device and a signal
                // keeps its max value and gets an address.
                if (ch.HasDeviceType)
                {
                    // センサがデバイスの場合
                    addrs = ch.DeviceAddress;
                }
                else if (ch.IsSignal)
                {
                    // 演算値＆ストローク切替機能を設定した場合
                    emax = string.Empty;
                    // Signal channels show the offset with the localized percent text instead of a
                    // max value.
                    percent = ch.Offset.ToString() + LanguageXmlSettings.getValue( "commonPercent" );
                }
                writer.WriteRecord( new object[] { CSV_HEADER_DEF, checkNoMale, emax, percent, addrs, measureTarget, unit } );
            }
            
            // IO拡張チャンネルが有るもののみ
            if ( oscData.IOChannels != null )
            {
                foreach ( IOChannel io in oscData.IOChannels )
                {
                    // IO channels have no max value, percent or address, so those columns stay
                    // empty.
                    int checkNoMale = io.MeasuringTargetItemNo;
                    string emax = string.Empty;
                    string percent = string.Empty;
                    string addrs = string.Empty;
                    string measureTarget = io.MeasuringTargetName;

                    writer.WriteRecord( new object[] { CSV_HEADER_DEF, checkNoMale, emax, percent, addrs, measureTarget } );
                }
            }

        }

        /// <summary>
        /// CSVファイルの取込間隔行出力
        /// </summary>
        /// <param name="writer">CSV出力用ライター</param>
        /// <param name="oscData">オシロ波形データ</param>
        void WriteCsvFileDataResolution(CsvWriter writer, OscilloscopeData oscData)
        {
            // DataResolution is written unscaled, followed by the localized millisecond text.
            string sampling = oscData.Condition.DataResolution.ToString() + LanguageXmlSettings.getValue("settings.common_unit_msec");
            string comment = LanguageXmlSettings.getValue("oscDataResolution");

            writer.WriteRecord(new object[]{ CSV_HEADER_DEF, sampling, string.Empty, string.Empty, comment});
        }

        /// <summary>
        /// CSVファイルのスケール行出力
        /// </summary>
        /// <param name="writer">CSV出力用ライター</param>
        /// <param name="oscData">オシロ波形データ</param>
        void WriteCsvFileScale(CsvWriter writer, OscilloscopeData oscData)
        {
            // 時間軸設定行
            writer.WriteRecord( new object[] { CSV_HEADER_DEF, CSV_SCALE_NO, string.Empty, oscData.TimeScaleIndex, string.Empty, oscData.TimeScaleInitIndex } );
            // チャンネル設定行
            foreach (Channel ch in oscData.Channels)
            {
                // 表示スケール(ストロークの場合オフセット)
                int scale = ch.ScaleIndex;
                int init = ch.ScaleInitIndex;
                // Signal channels put their offset indexes in the scale columns.
                if( ch.IsSignal ){
                    scale = ch.OffsetIndex;
                    init = ch.OffsetInitIndex;
                }

                // 出力
                int keyNo = CSV_SCALE_NO + ch.No;
                // Channel number 2 gives key 292; the time axis row above uses 290 itself.
                writer.WriteRecord( new object[] { CSV_HEADER_DEF, keyNo, string.Empty, scale, string.Empty, init } );

            }
        }

        /// <summary>
        /// CSVファイルの波形データ行出力
        /// </summary>
        /// <param name="writer">CSV出力用ライター</param>
        /// <param name="outOscData">オシロ波形データ</param>
        /// <param name="conveterList">変換クラスリスト</param>
        /// <param name="progressValue">進捗値</param>
        void WriteCsvFileMeasurementData(CsvWriter writer, OutputOscilloData outOscData, List<DeviceValueToCsvValue> conveterList, ref double progressValue)
        {
            //サンプリング周期[msec]
            double dataResolution = outOscData.OscData.Condition.DataResolution * 0.001;
            List<MeasurementData> measurementDataList = outOscData.MeasurementDataList;
            List<MeasurementIOData> measurementIODataList = outOscData.MeasurementIODataList;

            // A null converter list writes no data rows, though the setting rows are already in
            // the file.
            if (measurementDataList == null || conveterList == null)
            {
                return;
            }

            if ( measurementIODataList == null )
            {
                // Rows are written from the first sample to the last, so the CSV lists time in
                // ascending order as the XML file does; progress reaches 100 on the last row.
                for (int i = 0; i < measurementDataList.Count; i++)
                {
                    // Each of the four converters turns one channel's raw value into its CSV
                    // value, so the list needs at least four entries.
                    short[] data = measurementDataList[i].ChannelDataList;
                    double time = CalculateTime( outOscData.StartTime, dataResolution, i );

                    // １回の処理で全chのデータを出力
                    writer.WriteRecords( new object[] { "DAT", time, conveterList[0]( data[0] ), conveterList[1]( data[1] ), conveterList[2]( data[2] ), conveterList[3]( data[3] ) } );
                    progressValue = (((double)(i + 1)) / measurementDataList.Count) * 100;
                }
            }
            else
            {
                for (int i = 0; i < measurementDataList.Count; i++)
                {
                    short[] channelData = measurementDataList[i].ChannelDataList;
                    // IO values are written as raw shorts without conversion.
                    short[] ioData = measurementIODataList[i].ChannelDataList;
                    double time = CalculateTime( outOscData.StartTime, dataResolution, i );

                    // １回の処理で全chのデータを出力
                    writer.WriteRecords( new object[] { "DAT", time, conveterList[0]( channelData[0] ), conveterList[1]( channelData[1] ), conveterList[2]( channelData[2] ), conveterList[3]( channelData[3] )
                                                              , ioData[0], ioData[1], ioData[2], ioData[3], ioData[4], ioData[5], ioData[6], ioData[7]});
                    progressValue = ( ( (double)(i + 1) ) / measurementDataList.Count ) * 100;
                }
            }
        }
        #endregion

        #region ログファイルOPEN／CLOSE、書き込み情報作成　

        /// <summary>
        /// ログファイルOPEN処理
        /// </summary>
        private void OpenLogFile()
        {
            // The chosen path does not exist yet, so creating it does not overwrite an earlier
            // log; the header is written before any sample.
            string filePath = MakeLogFilePath();
            logFileWriter_ = new StreamWriter( filePath, false, Encoding.UTF8 );

            // ヘッダ行の出力
            logFileWriter_.WriteLine( header_ );
        }

        /// <summary>
        ///  ログファイルCLOSE処理
        /// </summary>
        private void CloseLogFile()
        {
            // A null writer means the split check already closed the file, so Dispose then does
            // nothing.
            if (logFileWriter_ == null)
            {
                return;
            }

            try
            {
                // フッタ行の出力
                logFileWriter_.WriteLine( footer_ );

                // The counters advance only after the footer is written. This moves the next
                // file's time offset on by one storage period and restarts its sample count.
                fileCount_++;
                dataCount_ = 0;
            }
            finally
            {
                // The writer is disposed and cleared even when the footer write throws, so the
                // next WriteData opens a new file.
                logFileWriter_.Dispose();
                logFileWriter_ = null;
            }
        }

        /// <summary>
        ///  ログファイル作成用のファイルパスを取得する
        /// </summary>
        private string MakeLogFilePath()
        {
            //ファイル作成ループ
            bool loop = true;
            string newFilePath = string.Empty;     //生成されたログファイルのフルパス
            while (loop)
            {
                // fileNum_ is kept between files and only grows. If run_0001 exists, run_0002 is
                // tried, and the next file's search starts from the number last used.
                string fileName = string.Format( FILE_PATH_FORMAT, filePrefix_, fileNum_, fileExt_ );
                newFilePath = Path.Combine( dirPath_, fileName );
                if (File.Exists( newFilePath ))
                {
                    //ファイルが存在する場合、番号を増やして試行する。
                    fileNum_++;
                    loop = true;
                }
                else
                {
                    //パスを決定し、ループを終了する。
                    loop = false;
                }
            }
            return newFilePath;
        }
        #endregion
    }
}
