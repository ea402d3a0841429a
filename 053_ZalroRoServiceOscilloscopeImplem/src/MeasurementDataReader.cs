/*
 * Loads a waveform file by splitting its lines into two streams. Sample lines that carry the item
 * tag are kept raw in a list, and every other line is adjusted and appended to one XML string.
 * That string is deserialized into the settings object first. Then, unless only the condition is
 * wanted, each sample line is parsed by taking its quoted attribute values in order. The first
 * parsed line sets the start time, and each line adds one channel record and one IO record to two
 * parallel lists. IO and XML failures are rethrown as service exceptions with message keys.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml.Serialization;
using ZalroRo.Service.IOData.Oscilloscope;

namespace ZalroRo.Service.Oscilloscope.Implementation
{
    public static class MeasurementDataReader
    {
        /// <summary>
        /// Captures each quoted attribute value lazily, in document order, so time="0.5" CH_1="12"
        /// yields the groups "0.5" and "12". The parser relies on position, not on attribute names.
        /// </summary>
        static Regex reMeasurementData_ = new Regex( "=\"(.+?)\"" );

        private const string MEASUREMENT_LIST_TAG_NAME = "measurements";
        private const string MEASUREMENT_ITEM_TAG_NAME = "measurementitem";

        /// <summary>
        /// Time plus four channel values: matches 1 to 4 are channels, and a line with more than
        /// five matches is taken to carry IO values.
        /// </summary>
        private const int CHANNEL_DATA_COUNT = 5;
        /// <summary>
        /// Loop bound for the IO values, which read matches 5 to 12, eight in all, into IO slots 0
        /// to 7.
        /// </summary>
        private const int CHANNEL_IODATA_COUNT = 9;

        public static InputOscilloData ReadOscFile(string filePath, bool isOnlyCondition = false)
        {
            try
            {
                InputOscilloData data = new InputOscilloData();
                XmlSerializer xmlSerializer = new XmlSerializer(typeof(OscilloscopeData));
                StringBuilder result = new StringBuilder();
                var measurementDataList = new List<string>();

                try
                {
                    // 波形ファイルは大きい可能性があるのでデシリアライズメソッドに与えるストリームを直接ファイルから得るようにする
                    using (StreamReader sr = new StreamReader(filePath, new UTF8Encoding(false)))
                    {
                        while (!sr.EndOfStream)
                        {
                            // Every line passes through the splitter, so the whole file is held in
                            // memory at once: sample lines in the list and the rest in the
                            // builder.
                            DevideMeasurementData(sr.ReadLine(), result, measurementDataList);
                        }
                    }
                }
                catch (IOException e)
                {
                    //「選択されたファイル<s>はデータファイルではありません。」
                    throw new ServiceException( e, "commonNonOscilloFileError", filePath );
                }

                try
                {
                    //XML部のデシリアライズ
                    using (var reader = new StringReader(result.ToString()))
                    {
                        // Only the non-sample lines are deserialized; XmlSerializer reports
                        // unreadable XML as InvalidOperationException, which gets the read error
                        // key.
                        data.OscData = (OscilloscopeData)xmlSerializer.Deserialize( reader );
                    }
                }
                catch (InvalidOperationException e)
                {
                    throw new ServiceException( e, "commonDialogErrorReadXml" );
                }

                // With isOnlyCondition true the sample lines are still read and kept but not
                // parsed, so the lists and start time on the result stay unset.
                if (isOnlyCondition == false)
                {
                    StoreMeasurementData( measurementDataList, data );
                }

                return data;
            }
            catch (OutOfMemoryException ex)
            {
                // Out-of-memory from reading, deserializing or parsing a large file is surfaced as
                // a service exception instead of reaching the caller raw.
                throw new ServiceException(ex, "commonOutOfMemoryExceptionMessage");
            }
        }

        /// <summary>
        /// 波形ファイルの行を、XML部と計測データに分ける
        /// </summary>
        static void DevideMeasurementData(string line, StringBuilder xmlData, List<string> measurementDataList)
        {
            //行が計測データを含む行なら、measurementDataListに格納する
            if (line.Contains( MEASUREMENT_ITEM_TAG_NAME ))
            {
                // Sample lines skip the True/False rewrite and never reach the XML text.
                measurementDataList.Add( line );
                return;
            }

            //XMLPerserでBool値の大文字小文字を区別出来ないので、事前に小文字に変換しておく
            line = line.Replace( "True", "true" );
            // The replacement is case-sensitive and applies anywhere on the line, including inside
            // attribute values.
            line = line.Replace( "False", "false" );

            // The list element's children have been moved to the sample list. Its opening-tag line
            // therefore becomes self-closing by rewriting every '>' on it, and its closing-tag
            // line is dropped. Keeping either line unchanged would leave an unbalanced element.
            if (line.Contains( MEASUREMENT_LIST_TAG_NAME ))
            {
                //終了タグの行は取り込まない
                if (line.Contains( "</" ))
                {
                    return;
                }

                // 空のタグに変更
                line = line.Replace( ">", "/>" );
            }

            // Lines are appended without a separator, so line breaks vanish from the XML text.
            xmlData.Append( line );
        }


        /// <summary>
        /// 計測データ（XML形式）を、読み込んで構造体に格納する
        /// </summary>
        static void StoreMeasurementData(List<string> xmlList, InputOscilloData inputData)
        {
            // Capacity is the sample line count, since each line adds exactly one entry to each
            // list.
            inputData.MeasurementDataList = new List<MeasurementData>( xmlList.Count );
            inputData.MeasurementIODataList = new List<MeasurementIOData>( xmlList.Count );
            // Only the first parsed line sets StartTime; with no sample lines StartTime is never
            // assigned and both lists stay empty.
            bool isTopItem = false;

            foreach (string line in xmlList)
            {
                //計測データの1行分を解析する
                InputMeasurementData inputMeasurementData = ParseMeasurementData( line );

                //開始時間を格納する
                if (isTopItem == false)
                {
                    inputData.StartTime = inputMeasurementData.Time;
                    isTopItem = true;
                }

                inputData.MeasurementDataList.Add( inputMeasurementData.MeasurementData );
                inputData.MeasurementIODataList.Add( inputMeasurementData.MeasurementIOData);
            }
        }

        /// <summary>
        /// 計測データを項目ごとに解析、
        /// </summary>
        static InputMeasurementData ParseMeasurementData(string line)
        {
            InputMeasurementData inMeasurementData = new InputMeasurementData();
            // Each line must yield at least five matches; with fewer, indexing the collection
            // throws ArgumentOutOfRangeException.
            MatchCollection matches = reMeasurementData_.Matches( line );

            //時間
            double time = 0.0;
            // A failed parse leaves 0, so a malformed value turns silently into a zero time or
            // sample. The invariant culture is tried first, so "0.5" reads the same in every
            // locale; a time written under a comma decimal culture ("0,5") is then read with the
            // current culture.
            if (!double.TryParse( matches[0].Groups[1].Value, NumberStyles.Float, CultureInfo.InvariantCulture, out time ))
            {
                double.TryParse( matches[0].Groups[1].Value, out time );
            }
            inMeasurementData.Time = time;

            //計測波形
            for (int i = 1; i < CHANNEL_DATA_COUNT; i++)
            {
                short data = 0;
                // A value outside the short range, or not a number, fails TryParse and is stored
                // as 0.
                short.TryParse( matches[i].Groups[1].Value, out data );
                inMeasurementData.MeasurementData.ChannelDataList[i - 1] = data;
            }

            // With the IO format a line has 13 matches: time, four channels and eight IO values.
            if (matches.Count > CHANNEL_DATA_COUNT)         //IO拡張対応機種はIOデータが8データ続く
            {
                //計測IOデータ
                for (int i = 1; i < CHANNEL_IODATA_COUNT; i++)
                {
                    short data = 0;
                    // Offset 4 skips time and the four channels, so i = 1 reads match 5 into IO
                    // slot 0 and i = 8 reads match 12 into slot 7.
                    short.TryParse( matches[i + (CHANNEL_DATA_COUNT - 1)].Groups[1].Value, out data );
                    inMeasurementData.MeasurementIOData.ChannelDataList[i - 1] = data;
                }
            }
            else
            {
                // Lines with only four channels mark the IO record with -1 in its first slot and
                // leave the other slots as constructed.
                inMeasurementData.MeasurementIOData.ChannelDataList[0] = -1;
            }

            return inMeasurementData;
        }

        /// <summary>
        /// データのコピー
        /// </summary>
        static void CopyData(MeasurementData from, MeasurementData to)
        {
            to.CopyChannelDataListFrom( from );
        }

    }
}
