/*
 * Reads an oscilloscope file that mixes an XML-serialized OscTestData document with one
 * measurementitem line per sample. ReadOscFile passes every line to DevideMeasurementData, which
 * puts sample lines into a list and all other lines into a text buffer. XmlSerializer turns that
 * buffer into the conditions. Unless only the conditions are wanted, StoreMeasurementData then
 * parses each sample line with ParseMeasurementData and takes the first line's time as the start
 * time. Read errors, XML errors and running out of memory surface as ServiceException with a
 * message key.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Xml.Serialization;
using System.Text.RegularExpressions;
using System.Globalization;
using ZalroRo.Service;
using ZalroRo.Service.IOData.OscTest;

namespace ZalroRo.Service.OscTest.Implementation
{
    /// <summary>入力計測データ</summary>
    public class InputMeasurementData
    {
        /// <summary>計測時間</summary>
        public double Time { get; set; }

        /// <summary>計測データ</summary>
        public MeasurementData MeasurementData { get { return measurementData_; } }
        private MeasurementData measurementData_ = new MeasurementData();
    }

    /// <summary>
    /// オシロファイルを読み込むクラス
    /// </summary>
    public static class MeasurementDataReader
    {
        /// <summary>計測データリストのタグ名(終了タグも計測データリストの)</summary>
        private const string MEASUREMENT_LIST_TAG_NAME = "measurements";
        /// <summary>計測データのタグ名(終了タグは計測データリストのを使用)</summary>
        private const string MEASUREMENT_ITEM_TAG_NAME = "measurementitem";

        /// <summary>計測データの数</summary>
        private const int CHANNEL_DATA_COUNT = 5;

        /// <summary>オシロファイルを読み込む</summary>
        /// <param name="filePath">オシロファイルのパス</param>
        /// <param name="isOnlyCondition">条件取得のみならtrue</param>
        /// <returns>読み込んだオシロファイルの情報OK</returns>
        public static InputOscilloData ReadOscFile(string filePath, bool isOnlyCondition = false)
        {
            // The outer try converts only OutOfMemoryException, so the ServiceExceptions thrown by
            // the inner blocks pass through it unchanged.
            try
            {
                var retVal = new InputOscilloData();
                var serializer = new XmlSerializer(typeof(OscTestData));
                var xmlData = new StringBuilder();
                var measurementDataList = new List<string>();
                try
                {
                    // The whole file is split before any parsing, so every sample line is held in
                    // memory as a string until StoreMeasurementData runs.
                    using (var reader = new StreamReader(filePath, new UTF8Encoding(false)))
                    {
                        while (!reader.EndOfStream)
                        {
                            // 読み込んだ行からシリアライズデータと計測データを分離
                            DevideMeasurementData(reader.ReadLine(), xmlData, measurementDataList);
                        }
                    }
                }
                catch (IOException ex)
                {
                    // ファイル読み込みエラー
                    throw new ServiceException(ex, "commonNonOscilloFileError", filePath);
                }
                
                try
                {
                    // XmlSerializer reports malformed or mismatched XML as
                    // InvalidOperationException, and that is the only exception mapped to the XML
                    // error key here.
                    using (var xmlReader = new StringReader(xmlData.ToString()))
                    {
                        retVal.OscData = (OscTestData)serializer.Deserialize(xmlReader);
                    }
                }
                catch (InvalidOperationException ex)
                {
                    // XMLファイル不正エラー
                    throw new ServiceException(ex, "commonDialogErrorReadXml");
                }

                // 条件取得のみならここでおしまいout
                if (isOnlyCondition)
                {
                    // MeasurementDataList and StartTime are not filled on this path.
                    return retVal;
                }

                // 計測データ解析
                StoreMeasurementData(measurementDataList, retVal);
                return retVal;
            }
            catch (OutOfMemoryException ex)
            {
                // システム起因
                throw new ServiceException(ex, "commonOutOfMemoryExceptionMessage");
            }
        }

        /// <summary>読み込んだ行を分類</summary>
        /// <param name="line">読み込んだ行</param>
        /// <param name="xmlData">シリアライズデータ格納用のStringBuilder</param>
        /// <param name="measurementDataList">計測データの行を追加するList</param>
        private static void DevideMeasurementData(string line, StringBuilder xmlData, List<string> measurementDataList)
        {
            // Classification is by substring, so any line that contains "measurementitem" anywhere
            // is taken as a sample line and kept out of the XML.
            if (line.Contains(MEASUREMENT_ITEM_TAG_NAME))
            {
                // 計測データ格納
                measurementDataList.Add(line);
            }
            else
            {
                // それ以外はシリアライズで使用するので、専用xmlタグを置換
                line = line.Replace("True", "true").Replace("False", "false");
                // The boolean rewrite above lets XmlSerializer, which accepts only lowercase
                // xs:boolean text, read values written as True or False. It applies to the whole
                // line, text values included.
                if (line.Contains(MEASUREMENT_LIST_TAG_NAME))
                {
                    // Example: the start tag <measurements a="1"> becomes <measurements a="1"/>,
                    // an empty element. The end tag line is dropped, so the XML stays well formed
                    // without the sample lines that were between them. Every ">" on the line is
                    // replaced.
                    if (line.Contains("</"))
                    {
                        // 終了タグの場合、無視
                        return;
                    }
                    // 開始タグの場合、計測データを示すタグに置換してバッファに格納
                    line = line.Replace(">", "/>");
                }
                // Lines are appended without a line break, so the serializer sees the document
                // joined into one line.
                xmlData.Append(line);
            }
        }

        /// <summary>読み込んだ計測データを整列させて保存</summary>
        /// <param name="xmlList">計測データ文字列</param>
        /// <param name="inputData">オシログラフ入力データ</param>
        private static void StoreMeasurementData(List<string> xmlList, InputOscilloData inputData)
        {
            // 計測データの読み込み
            inputData.MeasurementDataList = new List<MeasurementData>();
            // Only the first sample's time becomes StartTime. Later times are parsed but dropped,
            // because the list keeps only channel values in file order. With no sample lines,
            // StartTime is not set and the list stays empty.
            bool isCheckedTimeData = false;
            foreach (var xml in xmlList)
            {
                var meddata = ParseMeasurementData(xml);
                // 最初の計測データに記載されている計測時刻を記録
                if (!isCheckedTimeData)
                {
                    inputData.StartTime = meddata.Time;
                    isCheckedTimeData = true;
                }
                inputData.MeasurementDataList.Add(meddata.MeasurementData);
            }
        }

        /// <summary>読み込んだ計測値をパース</summary>
        private static readonly Regex reMeasurementData_ = new Regex("=\"(.+?)\"");
        
        /// <summary>計測データを解析する</summary>
        /// <param name="line">計測データが書かれた行。もちろん先頭はタグの開始"measurementitem"。
        /// 中に入っているデータの順番はtime, CH_1, CH_2, CH_3, CH_4の順</param>
        /// <returns>計測時刻と計測データを格納したオブジェクト</returns>
        private static InputMeasurementData ParseMeasurementData(string line)
        {
            InputMeasurementData retVal  = new InputMeasurementData();
            // Index 0 must be the time and indexes 1 to 4 the channels, so the line needs at least
            // five quoted values. Extra values, such as CH_5 to CH_12 written by the IO format,
            // are ignored.
            var matches = reMeasurementData_.Matches(line);
            double time = 0;
            // An unparsable time is left at 0 without error. The invariant culture is tried first,
            // so "0.5" reads the same in every locale; a time written under a comma decimal
            // culture ("0,5") is then read with the current culture.
            if (!double.TryParse(matches[0].Groups[1].Value, NumberStyles.Float, CultureInfo.InvariantCulture, out time))
            {
                double.TryParse(matches[0].Groups[1].Value, out time);
            }
            retVal.Time = time;
            
            // i runs from 1 to 4 because CHANNEL_DATA_COUNT counts the time as well, which fills
            // channel slots 0 to 3. A value that is not a valid short, such as 40000, leaves 0,
            // because TryParse sets its out value to 0 on failure.
            for (int i = 1; i < CHANNEL_DATA_COUNT; ++i)
            {
                short data = 0;
                short.TryParse(matches[i].Groups[1].Value, out data);
                retVal.MeasurementData.ChannelDataList[i - 1] = data;
            }
            return retVal;
        }

        /// <summary>計測データを複写</summary>
        /// <param name="from">複写元</param>
        /// <param name="to">複写先</param>
        private static void CopyData(MeasurementData from, MeasurementData to)
        {
            to.CopyChannelDataListFrom(from);
        }
    }
}
