/*
 * Writes oscilloscope data in two forms. The first is XML files that wrap the serialized
 * OscTestData around one measurementitem line per sample; the second is CSV files of DEF and DAT
 * records. MakeMeasurementInfo serializes the conditions and splits the text at the measurements
 * element into header_ and footer_, which start and end every XML file. For live logging, the
 * five-argument constructor sets a directory, a file prefix and a per-file duration. WriteData
 * opens a numbered file on first use, appends samples with computed times, and closes the file
 * with the footer once it covers storageTimePerFile_. WriteOscFile and WriteCsvFile write one
 * whole data set to a given path.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Xml.Serialization;
using System.Text.RegularExpressions;
using ZalroRo.Common.Utility;
using ZalroRo.Application.Xml;
using ZalroRo.Service;
using ZalroRo.Service.IOData.OscTest;

namespace ZalroRo.Service.OscTest.Implementation
{
    /// <summary>オシロファイル保存クラス</summary>
    public class MeasurementDataWriter : IDisposable
    {
        /// <summary>計測データリストのタグ名</summary>
        private const string MEASUREMENT_LIST_TAG_NAME = "measurements";
        /// <summary>計測データのタグ名</summary>
        private const string MEASUREMENT_ITEM_TAG_NAME = "measurementitem";
        /// <summary>計測データリストのクローズタグ</summary>
        private const string DATA_CLOSE_TAG = "  </measurements>";
        /// <summary>計測データのフォーマット</summary>
        private const string ITEM_TAG_FORMAT =
            "    <" + MEASUREMENT_ITEM_TAG_NAME + 
            " time=\"{0}\" CH_1=\"{1}\" CH_2=\"{2}\" CH_3=\"{3}\" CH_4=\"{4}\"/>";
        /// <summary>項番ありの計測データのフォーマット</summary>
        private const string ITEM_IO_TAG_FORMAT =
            "    <" + MEASUREMENT_ITEM_TAG_NAME +
            " time=\"{0}\" CH_1=\"{1}\" CH_2=\"{2}\" CH_3=\"{3}\" CH_4=\"{4}\" " +
            "CH_5=\"{5}\" CH_6=\"{6}\" CH_7=\"{7}\" CH_8=\"{8}\" CH_9=\"{9}\" " +
            "CH_10=\"{10}\" CH_11=\"{11}\" CH_12=\"{12}\"/>";
        /// <summary>計測データのファイルパスのフォーマット</summary>
        private const string FILE_PATH_FORMAT = "{0}_{1:D4}{2}";
        /// <summary>書き込みエラーのメッセージキー</summary>
        private const string MSG_KEY_WRITE_ERR = "commonCanNotWriteFileErrorMessage";
        /// <summary>ログファイルアクセスエラーのメッセージキー</summary>
        private const string MSG_KEY_LOG_FILE_ACCESS_ERROR = "oscLogFileAccessError";
        /// <summary>CSVの定義レコードのタグ</summary>
        private const string CSV_HEADER_DEF = "DEF";
        /// <summary>CSVのスケール項番</summary>
        private const int CSV_SCALE_NO = 290;

        /// <summary>保存用に使用している変数</summary>
        private OscTestData oscData_;
        /// <summary>現在のファイルに保存しているオシロ波形の数</summary>
        private int dataCount_;
        /// <summary>保存したファイルの数</summary>
        private int fileCount_;
        /// <summary>1つのオシロ波形ファイルに保存する時間</summary>
        private double storageTimePerFile_;
        /// <summary>ファイルストリーム</summary>
        private StreamWriter logFileWriter_;
        /// <summary>記録停止フラグ</summary>
        public bool IsLoggingStopped { get; set; }
        /// <summary>書き込み先のディレクトリ</summary>
        private string dirPath_ = string.Empty;
        /// <summary>ファイルのプレフィクス</summary>
        private string filePrefix_ = string.Empty;
        /// <summary>ファイルの拡張子</summary>
        private string fileExt_ = string.Empty;
        /// <summary>ヘッダー部</summary>
        private string header_ = string.Empty;
        /// <summary>フッター部</summary>
        private string footer_ = string.Empty;
        /// <summary>ファイルの番号</summary>
        private int fileNum_ = 1;

        /// <summary>MeasurementsタグのXML上のみマッチするための正規表現</summary>
        private Regex reMeasurements_ = new Regex(@"(\<" + MEASUREMENT_LIST_TAG_NAME + @" .*?/\>)");

        /// <summary>コンストラクタ</summary>
        public MeasurementDataWriter()
        {
        }

        /// <summary>コンストラクタ</summary>
        public MeasurementDataWriter(OscTestData oscData, string dirPath, string filePrefix, string fileExt, double storageTimePerFile)
        {
            oscData_ = oscData;
            dirPath_ = dirPath;
            filePrefix_ = filePrefix;
            fileExt_ = fileExt;
            storageTimePerFile_ = storageTimePerFile;
            IsLoggingStopped = true;
            // header_ and footer_ are built here so that OpenLogFile can write the header as soon
            // as the first sample arrives.
            MakeMeasurementInfo(oscData);
        }

        /// <summary>デストラクタ</summary>
        public void Dispose()
        {
            // Closing writes the current footer_. A caller that wants updated status in the last
            // file must call UpdateFooter before disposing, as OscilloLogger does.
            CloseLogFile();
        }

        /// <summary>計測データをファイルに保存する。</summary>
        /// <param name="data">計測データ</param>
        public void WriteData(short[] data)
        {
            // 未オープンなら開く
            if (null == logFileWriter_)
            {
                // The first sample after construction, or after a rollover closed the previous
                // file, opens the next free numbered file and writes header_.
                OpenLogFile();
            }

            // 時間を計算
            double dataResolution = oscData_.Condition.DataResolution * 0.001;
            // Example: DataResolution 500 gives 0.5 per sample. With dataCount_ 3,
            // storageTimePerFile_ 10 and fileCount_ 2, the time is 1.5 + 20 = 21.5. The offset
            // counts each earlier file as exactly storageTimePerFile_ long.
            double timeScaleIntervalMillisec = dataResolution * dataCount_; 
            // Rounding to 8 decimals strips binary error, such as 0.1 * 3 giving
            // 0.30000000000000004, so the written times stay short.
            double time = timeScaleIntervalMillisec + storageTimePerFile_ * fileCount_;
            // 総数誤差を最低限補正
            time = Math.Round(time, 8); // 8桁まで端数をシカト
            
            // 1行書く
            logFileWriter_.WriteLine(string.Format(ITEM_TAG_FORMAT, time, data[0], data[1], data[2], data[3]));
            // The count rises after the line is written, so the test below measures the time
            // covered by the samples already in the file.
            dataCount_++;
            
            // 1つのファイルに保存する指定時間が経過したら閉じる
            if(Math.Round(dataResolution * dataCount_, 8) >= Math.Round(storageTimePerFile_, 8))
            {
                // With resolution 0.5 and 10 per file, the 20th sample gives 0.5 * 20 = 10 >= 10
                // and closes the file. Both sides are rounded so a product with float noise still
                // reaches the limit.
                CloseLogFile();
            }
        }

        /// <summary>計測データをファイルに保存する。</summary>
        /// <param name="data">計測データ</param>
        /// <param name="ioData">項番(8バイト分)</param>
        public void WriteData(short[] data, short[] ioData)
        {
            // 未オープンなら開く
            if (null == logFileWriter_)
            {
                // Same timing and file-rollover rules as the four-channel overload; ioData must
                // hold at least eight values.
                OpenLogFile();
            }

            // 時間を計算
            double dataResolution = oscData_.Condition.DataResolution * 0.001;
            double timeScaleIntervalMillisec = dataResolution * dataCount_;
            double time = timeScaleIntervalMillisec + storageTimePerFile_ * fileCount_;
            // 総数誤差を最低限補正
            time = Math.Round(time, 8); // 8桁まで端数をシカト

            // 1行書く
            logFileWriter_.WriteLine(
            string.Format(ITEM_IO_TAG_FORMAT, time, data[0], data[1], data[2], data[3], ioData[0], ioData[1], ioData[2],
                ioData[3], ioData[4], ioData[5], ioData[6], ioData[7]));
            dataCount_++;
            
            // 1つのファイルに保存する指定時間が経過したら閉じる
            if (Math.Round(dataResolution * dataCount_, 8) >= Math.Round(storageTimePerFile_, 8))
            {
                CloseLogFile();
            }
        }

        /// <summary>
        /// 機器状態を更新する
        /// </summary>
        /// <param name="oscData">オシロ波形情報</param>
        public void UpdateFooter(OscTestData oscData)
        {
            // Rebuilds both header_ and footer_. A file already open keeps the header it has
            // written, and only its footer changes; files opened later get both.
            MakeMeasurementInfo(oscData);
        }

        /// <summary>
        /// オシロ波形ファイルを保存する
        /// </summary>
        /// <param name="outOscData">出力オシロ波形情報</param>
        public void WriteOscFile(OutputOscilloData outOscData)
        {
            OscTestData oscData = outOscData.OscData;
            // The header and footer come from the output data itself, so a writer made with the
            // parameterless constructor is enough for this method.
            MakeMeasurementInfo(oscData);
            try
            {
                // The file is overwritten. Encoding.UTF8 writes a byte order mark, and the
                // StreamReader constructor used by MeasurementDataReader detects it.
                using (StreamWriter writer = new StreamWriter(outOscData.FilePath, false, Encoding.UTF8)) //送信ファイルオープン
                {
                    writer.WriteLine(header_);
                    WriteMeasurementData(writer, outOscData);
                    writer.WriteLine(footer_);
                }
            }
            catch (IOException ext)
            {
                // Only IOException is mapped; an exception from MakeMeasurementInfo happens before
                // the try and passes through unchanged.
                throw new ServiceException(ext, MSG_KEY_WRITE_ERR);
            }
        }

        /// <summary>Csvファイルを保存する</summary>
        /// <param name="outOscData">出力オシロ波形情報</param>
        /// <param name="conveterList">変換用リスト</param>
        public void WriteCsvFile(OutputOscilloData outOscData, List<DeviceValueToCsvValue> conveterList)
        {
            OscTestData oscData = outOscData.OscData;
            try
            {
                // Records go in a fixed order: the file name, the channel-valid mask, one row per
                // channel, the resolution, the scale rows, then one DAT row per sample. header_
                // and footer_ play no part in CSV output.
                using (CsvWriter writer = new CsvWriter(outOscData.FilePath))
                {
                    writer.WriteRecord("NAME", Path.GetFileNameWithoutExtension(outOscData.FilePath));
                    WriteCsvFileChValid(writer, oscData);
                    WriteCsvFileChSetting(writer, oscData);
                    WriteCsvFileDataResolution(writer, oscData);
                    WriteCsvFileScale(writer, oscData);
                    WriteCsvFileMeasurementData(writer, outOscData, conveterList);
                }
            }
            catch (IOException ext)
            {
                throw new ServiceException(ext, MSG_KEY_WRITE_ERR);
            }
        }

        /// <summary>ファイルストリームを初期化して開く</summary>
        private void OpenLogFile()
        {
            // ファイルを開く
            var filePath = MakeLogFilePath();
            // The header is written at once, so each log file becomes a complete XML document when
            // CloseLogFile adds the footer.
            logFileWriter_ = new StreamWriter(filePath, false, Encoding.UTF8);
            logFileWriter_.WriteLine(header_);
        }

        /// <summary>ファイルストリームが開いていたら閉じる</summary>
        private void CloseLogFile()
        {
            // 念のための未オープン抑止
            if (null == logFileWriter_)
            {
                // Lets Dispose run when no file is open, for example right after a rollover closed
                // the last file.
                return;
            }
            try
            {
                // If writing the footer throws, the counters keep their values. The finally block
                // still disposes and clears the writer, so the next WriteData opens a new file.
                logFileWriter_.WriteLine(footer_);
                // ファイルストリームを閉じたら、データのカウントをリセットしてファイルナンバー+1
                fileCount_++;
                // Resetting dataCount_ restarts the in-file time. The fileCount_ increment moves
                // the time offset on by storageTimePerFile_.
                dataCount_ = 0;
            }
            finally
            {
                logFileWriter_.Dispose();
                logFileWriter_ = null;
            }            
        }

        /// <summary>ファイルパスを作る</summary>
        /// <returns>ファイルパス</returns>
        private string MakeLogFilePath()
        {
            bool fileExist = true;
            string path = string.Empty;
            while (fileExist)
            {
                // Example: prefix "log", extension ".xml" and fileNum_ 1 give "log_0001.xml"; if
                // that exists, "log_0002.xml" is tried, and so on. fileNum_ is kept between calls,
                // so after a file is closed the search starts at that file's number, finds it
                // taken and moves on. D4 pads to four digits, and larger numbers print in full.
                var filename = string.Format(FILE_PATH_FORMAT, filePrefix_, fileNum_, fileExt_);
                path = Path.Combine(dirPath_, filename);
                if (File.Exists(path))
                {
                    fileNum_++;
                    fileExist = true;
                }
                else
                {
                    fileExist = false;
                }
            }

            return path;
        }

        /// <summary>オシロメタ情報を作る</summary>
        /// <param name="oscData">オシロ条件情報</param>
        private void MakeMeasurementInfo(OscTestData oscData)
        {
            string xmlData = string.Empty;
            using (var txtWriter = new StringWriterUTF8())
            {
                var serializer = new XmlSerializer(typeof(OscTestData));
                var serializerNamespaces = new XmlSerializerNamespaces();

                // ここでやればxmlnsまで書かれない
                serializerNamespaces.Add("", "");
                serializer.Serialize(txtWriter, oscData, serializerNamespaces);
                xmlData = txtWriter.ToString();
            }

            
            // シリアライズ結果から専用タグの部分をピックアップして、分割する
            var match = reMeasurements_.Match(xmlData);
            // The pattern needs a space after the tag name and a closing "/>", so it matches a
            // measurements element written with attributes and no content. Turning "/>" into ">"
            // makes it a start tag. The serialized data must contain such an element.
            var matched = match.Groups[1].Value.Replace("/>", ">");
            // Because the pattern has a capture group, Regex.Split also returns the captured tag:
            // [0] is the text before, [1] the tag and [2] the text after. Example:
            // "<a><measurements x="1" /></a>" gives the header "<a><measurements x="1" >" and the
            // footer "  </measurements></a>".
            var matchResult = reMeasurements_.Split(xmlData);

            // 専用タグでシリアライズした結果を、開始部と終了部に分割して格納
            header_ = matchResult[0] + matched;
            // The footer starts with DATA_CLOSE_TAG, so it closes the element that header_ leaves
            // open.
            footer_ = DATA_CLOSE_TAG + matchResult[2];
        }

        /// <summary>計測データの記録処理の共通部</summary>
        /// <param name="time">計測時間</param>
        /// <param name="oscData">オシロデータ</param>
        /// <returns></returns>
        private string MakeMeasurementData(double time, short[] oscData)
        {
            // Writes the first four values of the array, one per CH_1 to CH_4 placeholder.
            return string.Format(ITEM_TAG_FORMAT, time, oscData[0], oscData[1], oscData[2], oscData[3]);
        }

        /// <summary>計測データの記録処理の共通部</summary>
        /// <param name="time">計測時間</param>
        /// <param name="oscData">オシロデータ</param>
        /// <param name="oscIOData">項番(8バイト分)</param>
        /// <returns></returns>
        private string MakeMeasurementData(double time, short[] oscData, short[] oscIOData)
        {
            // Uses the first four channel values and the first eight IO values, filling the
            // thirteen placeholders of ITEM_IO_TAG_FORMAT.
            return string.Format(ITEM_IO_TAG_FORMAT, time, oscData[0], oscData[1], oscData[2], oscData[3], oscIOData[0], oscIOData[1],
                oscIOData[2], oscIOData[3],oscIOData[4],oscIOData[5],oscIOData[6],oscIOData[7]);
        }

        /// <summary>計測データを書き込む</summary>
        /// <param name="writer">ライタ</param>
        /// <param name="outOscData">出力オシロ波形情報</param>
        private void WriteMeasurementData(StreamWriter writer, OutputOscilloData outOscData)
        {
            // 計測単位はミリ秒
            double dataResolution = outOscData.OscData.Condition.DataResolution * 0.001;
            var dataList = outOscData.MeasurementDataList;
            var dataIOList = outOscData.MeasurementIODataList;
            if (null == dataList)
            {
              // With no data list, nothing goes between the header and footer, so the file holds
              // an empty measurements element.
              return;
            }
            
            // The IO format is chosen whenever an IO list is present. That list needs at least as
            // many entries as dataList, paired by index.
            if (null == dataIOList)
            {
                for (int i = 0; i < dataList.Count; i++)
                {
                    var data = dataList[i].ChannelDataList;
                    // Times start from StartTime, not zero, so a file that was read back and saved
                    // keeps its original time axis.
                    double time = CalculateTime(outOscData.StartTime, dataResolution, i);
                    writer.WriteLine(MakeMeasurementData(time, data));
                }
            }
            else
            {
                for (int i = 0; i < dataList.Count; i++)
                {
                    var data = dataList[i].ChannelDataList;
                    var dataIO = dataIOList[i].ChannelDataList;
                    double time = CalculateTime(outOscData.StartTime, dataResolution, i);
                    writer.WriteLine(MakeMeasurementData(time, data, dataIO));
                }
            }
        }

        /// <summary>時刻を計算</summary>
        /// <param name="startTime">計測開始時刻</param>
        /// <param name="dataResolution">データ計測間隔</param>
        /// <param name="index">何個目のデータか示すインデックス</param>
        /// <returns>指定された時刻に計測したデータ</returns>
        private static double CalculateTime(double startTime, double dataResolution, int index)
        {
            // Example: start 2.0, resolution 0.5 and index 3 give 2.0 + 1.5 = 3.5; rounding to 8
            // decimals removes float noise.
            return Math.Round(startTime + dataResolution * index, 8);
        }
        
        /// <summary>CSVファイルのCHANNEL有効 を書き込む</summary>
        /// <param name="writer">ライタ</param>
        /// <param name="oscData">オシロ波形情報</param>
        private void WriteCsvFileChValid(CsvWriter writer, OscTestData oscData)
        {
            int chNo = 0;

            // CHを総当たり判定
            int chNow = 1;
            // Each channel owns one doubled bit in list order: 1 for the first, 2 for the second,
            // 4 for the third. With the first and third valid, the value is 5.
            foreach (var ch in oscData.Channels)
            {
                if (ch.IsValid)
                {
                    chNo += chNow;
                }
                chNow *= 2;
            }
            // 項名を取得
            var name = LanguageXmlSettings.getValue("oscSettingChannel");
            // 出力
            writer.WriteRecord(CSV_HEADER_DEF, chNo, string.Empty, string.Empty, name);
        }

        /// <summary>CSVファイルのCHANNEL設定 を書き込む</summary>
        /// <param name="writer">ライタ</param>
        /// <param name="oscData">オシロ波形情報</param>
        private void WriteCsvFileChSetting(CsvWriter writer, OscTestData oscData)
        {
            foreach (var ch in oscData.Channels)
            {
                var measuringTargetItemNo = ch.MeasuringTargetItemNo;
                var maxDeviceValue = ch.MaxDeviceValue.ToString();
                var offset = string.Empty;
                var deviceAddress = string.Empty;
                var name = ch.Caption;
                // HasDeviceType is checked first. A device channel gets its address and keeps its
                // maximum, a signal channel blanks the maximum and writes its offset with the
                // percent text, and other channels leave offset and address empty.
                if (ch.HasDeviceType)
                {
                    deviceAddress = ch.DeviceAddress;
                }
                else if (ch.IsSignal)
                {
                    maxDeviceValue = string.Empty;
                    offset = ch.Offset.ToString() + LanguageXmlSettings.getValue("commonPercent");
                }
                writer.WriteRecord(CSV_HEADER_DEF, measuringTargetItemNo, maxDeviceValue, offset, deviceAddress, name);
            }
        }

        /// <summary>CSVファイルのデータ計測分解能 を書き込む</summary>
        /// <param name="writer">ライタ</param>
        /// <param name="oscData">オシロ波形情報</param>
        private void WriteCsvFileDataResolution(CsvWriter writer, OscTestData oscData)
        {
            // 数値をねりまーす
            var scaleStr = 
                oscData.Condition.DataResolution.ToString()
                + LanguageXmlSettings.getValue("settings.common_unit_msec");

            // The resolution goes into the second column as text with the localized millisecond
            // label appended, using the current culture's number format.
            var name = LanguageXmlSettings.getValue("oscDataResolution");
            // 出力
            writer.WriteRecord(CSV_HEADER_DEF, scaleStr, string.Empty, string.Empty, name);
        }

        /// <summary>CSVファイルのスケール を書き込む</summary>
        /// <param name="writer">ライタ</param>
        /// <param name="oscData">オシロ波形情報</param>
        private void WriteCsvFileScale(CsvWriter writer, OscTestData oscData)
        {
            // 時間軸
            writer.WriteRecord(CSV_HEADER_DEF
                , CSV_SCALE_NO
                , string.Empty
                , oscData.TimeScaleIndex
                , string.Empty
                , oscData.TimeScaleInitIndex);

            // CH軸
            foreach (var ch in oscData.Channels)
            {
                // The time-axis row above uses number 290, and each channel row uses 290 plus the
                // channel No, so channel 1 gets 291.
                var scaleIdx = ch.ScaleIndex;
                var scaleInitIdx = ch.ScaleInitIndex;
                if (ch.IsSignal)
                {
                    // Signal channels write their offset indexes in the scale columns.
                    scaleIdx = ch.OffsetIndex;
                    scaleInitIdx = ch.OffsetInitIndex;
                }
                var no = CSV_SCALE_NO + ch.No;
                writer.WriteRecord(CSV_HEADER_DEF
                ,no
                , string.Empty
                , scaleIdx
                , string.Empty
                , scaleInitIdx);
            }
        }

        /// <summary>CSVファイルの計測データ を書き込む</summary>
        /// <param name="writer">ライタ</param>
        /// <param name="outOscData">出力オシロ波形情報</param>
        /// <param name="conveterList">変換用リスト</param>
        private void WriteCsvFileMeasurementData(CsvWriter writer, OutputOscilloData outOscData, List<DeviceValueToCsvValue> conveterList)
        {
            // 計測単位はミリ秒
            double dataResolution = outOscData.OscData.Condition.DataResolution * 0.001;
            var dataList = outOscData.MeasurementDataList;
            // conveterList needs at least four entries, applied to channels 1 to 4 in order. When
            // either list is null, no DAT rows are written, but the DEF rows are already in the
            // file.
            if (null == dataList || null == conveterList)
            {
                return;
            }

            // Rows are written from first to last, so the times rise as in the XML file.
            for (int idx = 0; idx < dataList.Count; ++idx)
            {
                var data = dataList[idx].ChannelDataList;
                // Only the channel values pass through the converters; the time is written as
                // computed.
                double time = CalculateTime(outOscData.StartTime, dataResolution, idx);
                // タグとtimeはそのまま入れて、ch1~ch4の計測値は変換して出力
                writer.WriteRecord("DAT", time
                    , conveterList[0].Invoke(data[0])
                    , conveterList[1].Invoke(data[1])
                    , conveterList[2].Invoke(data[2])
                    , conveterList[3].Invoke(data[3]));
            }
        }
    }
}
