/*
 * Converts the free-curve pattern held by the window to and from files. It can write the pattern
 * three ways: as an XML document built from strings, as a DEF/POINT text file laid out in code, or
 * as a CSV whose DEF rows are copied from a standard settings file with current values put in. It
 * can also read the XML form back one section at a time. Helpers build evenly spaced pattern
 * points from integer amounts, turn precision factors into fixed decimal text, and translate unit
 * fields. The writers take curve points from Data cast to SetFreeCurvePatternDataSet and most
 * settings from ds, and they close the given stream once they finish writing.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Text;
using System.Windows;
using System.Xml;
using ZalroRo.Application.Data;
using ZalroRo.Application.Data.Files;
using ZalroRo.Application.Data.Files.ApcDataCreateFile;
using ZalroRo.Application.Xml;
using ZalroRo.Common.Data;
using ZalroRo.Common.Xml;

namespace ZalroRo.Application.Windows
{
    public partial class SetFreeCurvePatternWindow : WindowBase
    {
        /// <summary>
        /// Returns a scale factor chosen by comparing inputUnit with the unit constants: 1000 for
        /// UNIT_MM, 0.001 for UNIT_NM, and 1 for UNIT_UM. For example, a value of 3 multiplied by
        /// the factor for UNIT_MM becomes 3000, and 3 with UNIT_NM becomes 0.003.
        /// </summary>
        private double ConvertMicrometerToInputUnit(string inputUnit)
        {
            var convertMicrometer = 1d;
            if (inputUnit == UNIT_UM)
            {
                convertMicrometer = 1d;
            }
            else if (inputUnit == UNIT_MM)
            {
                convertMicrometer = 1000d;
            }
            else if (inputUnit == UNIT_NM)
            {
                convertMicrometer = 0.001d;
            }
            else
            {
                // Any other string, including null, falls back to the same factor as UNIT_UM
                // instead of failing, so callers never receive zero and a division by the factor
                // cannot divide by zero.
                convertMicrometer = 1d;
            }
            return convertMicrometer;
        }

        /// <summary>
        /// Appends points to the end of absPosComDataList without clearing it: first the before
        /// values, then one point with amount zero, then the after values. Master positions step by
        /// ds.MeasurementInterval for each value, and the zero point does not count as a step.
        /// Example with interval 10, before {5,3} and after {-2,-4}: masters 0 and 10, a zero point
        /// at 15, then masters 20 and 30.
        /// </summary>
        private void CreateAbsPosComDataList(ObservableCollection<SetFreeCurvePatternDataSet.PatternData> absPosComDataList, List<int> beforeZeroValues, List<int> afterZeroValues)
        {
            var moveRange = 0d;
            SetFreeCurvePatternDataSet.PatternData zeroValue1;
            foreach (var value in beforeZeroValues)
            {
                var data = CreateAbsPosComData(moveRange, value);
                absPosComDataList.Add(data);
                // The step is added after each point is built, so once the loop ends moveRange
                // equals count × interval. That is the master position the first after-zero value
                // will take.
                moveRange += ds.MeasurementInterval;
            }

            // The zero point sits halfway between the last before point and the first after point.
            // With an empty before list, moveRange is still 0, so the zero point lands at minus
            // half an interval, for example -5 for interval 10.
            var zeroValueRange = moveRange - ds.MeasurementInterval * 0.5;
            zeroValue1 = CreateAbsPosComData(zeroValueRange, 0);
            absPosComDataList.Add(zeroValue1);

            // moveRange carries on from where the before loop stopped, so the after points keep
            // the same spacing as if the zero point were not there.
            foreach (var value in afterZeroValues)
            {
                var data = CreateAbsPosComData(moveRange, value);
                absPosComDataList.Add(data);
                moveRange += ds.MeasurementInterval;
            }
        }

        /// <summary>
        /// Appends one point per value, the i-th at master position interval × i. For example,
        /// {7,8,9} with interval 2 gives masters 0, 2 and 4 carrying slave amounts 7, 8 and 9. An
        /// empty list adds nothing, and existing entries stay in place.
        /// </summary>
        private void CreateAbsPosComDataList(ObservableCollection<SetFreeCurvePatternDataSet.PatternData> absPosComDataList, List<int> values)
        {
            for (int i = 0; i < values.Count; i++)
            {
                var data = CreateAbsPosComData(ds.MeasurementInterval * i, values[i]);
                absPosComDataList.Add(data);
            }
        }

        /// <summary>
        /// Builds one pattern point. Its master position is comRange and its slave position is
        /// comAmount, both turned into strings by ToString under the current culture. Contact
        /// points are "0", and the interpolation type is derived from the code "1" through the
        /// shared interpolation candidate list and initial index.
        /// </summary>
        private SetFreeCurvePatternDataSet.PatternData CreateAbsPosComData(double comRange, int comAmount)
        {
            var result = new SetFreeCurvePatternDataSet.PatternData(ds, INTERPOLATION_SETTING.InterpolationCandidate);
            result.SetMasterPosition(comRange.ToString());
            result.SlavePosition = comAmount.ToString();
            result.ContactPoints = "0";
            result.InterpolationType = SetFreeCurvePatternDataSet.ConvertInterpolationType("1",  INTERPOLATION_SETTING.InterpolationCandidate, INTERPOLATION_SETTING.InitIndex);

            return result;
        }

        #region IWindowProperties メンバー

        public void SetFile(string xmlFilePath)
        {
            // Only stores the path in filePath; no file is opened or read here.
            this.filePath = xmlFilePath;
        }
        public void OpenFile()
        {
        }
        public DataSet GetDataSet()
        {
            return this.Data;
        }

        #endregion

        /// <summary>
        /// Writes the XML sections in a fixed order: software_info, condition, commons, masters,
        /// slaves, graph_colors, curves. Read_Xmlfile reads back the sections after software_info.
        /// Every value goes in through ToString under the current culture, so reading must parse
        /// with the same culture to get the same numbers.
        /// </summary>
        void Write_Xmlfile(Stream stream)
        {
            var writer = new StreamWriter(stream);
            var version = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;
            writer.WriteLine(XML_HEADER);
            // The cast uses as, so if Data is not a SetFreeCurvePatternDataSet, dataSet is null
            // and the first property read on it throws before any element after freecurvedata is
            // written.
            var dataSet = this.Data as SetFreeCurvePatternDataSet;

            writer.WriteLine("<freecurvedata>");
            writer.WriteLine("  <software_info version=\"" + version.ToString() + "\" />");
            // The appended Environment.NewLine plus WriteLine's own line break leaves a blank line
            // after the condition element.
            writer.WriteLine("  <condition font_size=\"" + dataSet.FontSize.ToString() + "\" />" + Environment.NewLine);
            // In the elements that follow, the masters values are written as stored, while every
            // slaves limit is divided by ds.CommandUnit. For example, MaxPosition 5000 with
            // CommandUnit 10 is written as 500. The graph_colors entries write the Value of each
            // colour binding.
            writer.WriteLine("  <commons resolution_per_cycle=\"" + dataSet.CycleResolution.ToString() + "\" time_per_cycle=\"" + dataSet.CycleTime.ToString() + "\" />");
            //MASTER情報
            writer.WriteLine("  <masters convertmovment_per_cycle=\"" +
                             dataSet.IntMasterMovingValueRate.ToString() + "\" convertpulse_per_cycle=\"" +
                             dataSet.MasterMovingPulseRate.ToString() + "\" resolution_per_cycle=\"" +
                             dataSet.IntMasterCycleMovingValue.ToString() + "\" standard_pos1=\"" +
                             dataSet.IntMasterBasePosition_1.ToString() + "\" standard_pos2=\"" +
                             dataSet.IntMasterBasePosition_2.ToString() + "\" standard_pos3=\"" +
                             dataSet.IntMasterBasePosition_3.ToString() + "\" />");
            //SLAVE情報
            writer.WriteLine("  <slaves displacement_max_upper=\"" + (dataSet.MaxPosition / ds.CommandUnit).ToString() +
                             "\" displacement_max_lower=\"" + (dataSet.MinPosition / ds.CommandUnit).ToString() +
                             "\" speed_max_upper=\"" + (dataSet.MaxVelocity / ds.CommandUnit).ToString() +
                             "\" speed_max_lower=\"" + (dataSet.MinVelocity / ds.CommandUnit).ToString() +
                             "\" acceleration_max_upper=\"" + (dataSet.MaxAcceleration / ds.CommandUnit).ToString() +
                             "\" acceleration_max_lower=\"" + (dataSet.MinAcceleration / ds.CommandUnit).ToString() +
                             "\" throb_max_upper=\"" + (dataSet.MaxJerk / ds.CommandUnit).ToString() +
                             "\" throb_max_lower=\"" + (dataSet.MinJerk / ds.CommandUnit).ToString() + "\" />");
            //色指定
            writer.WriteLine("  <graph_colors slave_pos=\"" + dataSet.Position_ColorBind.Value.ToString() +
                             "\" slave_pos_complement=\"" + dataSet.Interpolation_ColorBind.Value.ToString() +
                             "\" slave_speed=\"" + dataSet.Velocity_ColorBind.Value.ToString() +
                             "\" slave_acceleration=\"" + dataSet.Acceleration_ColorBind.Value.ToString() +
                             "\" slave_throb=\"" + dataSet.Jerk_ColorBind.Value.ToString() + "\" />");
            //CurveT情報
            writer.Write("  <curves>" + Environment.NewLine);

            // Writes one curve_item per PatternDataList entry, in list order, with master, slave,
            // contact and interpolation values. An empty list yields an empty curves element.
            for (int i = 0; i < dataSet.PatternDataList.Count; i++)
            {
                writer.WriteLine("       <curve_item " +
                                 "master_pos=\"" + dataSet.PatternDataList[i].MasterPosition.ToString() + "\" " +
                                 "slave_pos=\"" +
                                 dataSet.PatternDataList[i].SlavePosition.ToString() + "\" " +
                                 "contact_pos=\"" + dataSet.PatternDataList[i].ContactPoints.ToString() + "\" " +
                                 "interpolation_type=\"" + dataSet.PatternDataList[i].InterpolationType.ToString() + "\" " +
                                 "/>");
            }
            // The closing tags use Write with a leading newline instead of WriteLine, so the
            // document ends without a trailing line break.
            writer.Write("  </curves>");
            writer.Write(Environment.NewLine + "</freecurvedata>");

            // Closing the writer flushes buffered text and also closes the underlying stream, so
            // the caller cannot write to it afterwards.
            writer.Close();
        }

        /// <summary>
        /// StreamにAbsデータファイルフォーマットの形で書き込む
        /// </summary>
        /// <param name="stream"></param>
        /// <param name="fileName">ディレクトリ情報の入っていない、拡張子も含まない、ファイル名</param>
        void Write_AbsDataFile(System.IO.Stream stream, string fileName)
        {

            // Writes a NAME line, nineteen DEF rows A000 to A018, and one POINT row per pattern
            // point. Each DEF row has the layout DEF,code,,unit,min:max,value,explanation. Its
            // unit and explanation come from the ABS_DATA_CAHRCTOR entry whose index matches the
            // code's number.
            var dataSet = this.Data as SetFreeCurvePatternDataSet;

            string unit = "";
            double precision = 1;
            string explanation = "";

            System.IO.StreamWriter writer = new System.IO.StreamWriter(stream);

            // GetFileNameWithoutExtension strips any directory and extension from fileName before
            // it becomes the NAME value.
            writer.WriteLine("NAME," + System.IO.Path.GetFileNameWithoutExtension(fileName));

            //CycleReso
            unit = ABS_DATA_CAHRCTOR[0].unit;
            // precision is reset to 1 for each row so a factor from an earlier row never carries
            // over. It changes only when the table entry reports a precision.
            precision = 1;

            // When a precision applies, the unit gains "=" plus the precision text and the value
            // is divided by it. For example, precision 0.01 turns a value of 36 into about 3600,
            // subject to floating-point rounding.
            if (ABS_DATA_CAHRCTOR[0].HasPrecision())
            {
                unit += ("=" + GetPrecisionStr(ABS_DATA_CAHRCTOR[0].precision, false));
                precision = ABS_DATA_CAHRCTOR[0].precision;
            }

            explanation = ABS_DATA_CAHRCTOR[0].Explanation;

            // For A000 only the current value is divided by precision; the
            // SettingResolutionMin:Max bounds are written unscaled. Its unit comes straight from
            // the table, without the language-key lookup used by the rows after it.
            writer.WriteLine("DEF,A000,," + unit + ","
                     + ds.SettingResolutionMin.ToString() + ":"
                     + ds.SettingResolutionMax.ToString() + ","
                     + (ds.CycleResolution / precision).ToString() + ","
                     + explanation);

            //EncReso
            unit = LanguageXmlSettings.GetKey(ds.EncoderResolutionUnit, "settings.");
            // The unit is a language key looked up for the encoder unit. An empty result falls
            // back to the table's unit; otherwise the key is written behind a "_@_" prefix before
            // any precision suffix is added.
            precision = 1;

            if (string.IsNullOrEmpty(unit))
            {
                unit = ABS_DATA_CAHRCTOR[1].unit;
            }
            else
            {
                unit = "_@_" + unit;
            }

            if (ABS_DATA_CAHRCTOR[1].HasPrecision())
            {
                unit += ("=" + GetPrecisionStr(ABS_DATA_CAHRCTOR[1].precision, false));
                precision = ABS_DATA_CAHRCTOR[1].precision;
            }

            explanation = ABS_DATA_CAHRCTOR[1].Explanation;

            // In this row the min:max bounds are divided by precision as well as the value.
            writer.WriteLine("DEF,A001,," + unit + ","
                     + (ds.EncoderResolutionMin / precision).ToString() + ":"
                     + (ds.EncoderResolutionMax / precision).ToString() + ","
                     + (ds.EncoderResolution / precision).ToString() + ","
                     + explanation);

            //STDStroke
            unit = LanguageXmlSettings.GetKey(ds.MarkerStandardStrokeUnit, "settings.");
            precision = 1;

            if (string.IsNullOrEmpty(unit))
            {
                unit = ABS_DATA_CAHRCTOR[2].unit;
            }
            else
            {
                unit = "_@_" + unit;
            }

            // Here precision applies only when the table value is neither 0 nor 1. The min:max
            // bounds stay unscaled and only MarkerStandardStroke is divided.
            if (ABS_DATA_CAHRCTOR[2].precision != 0 && ABS_DATA_CAHRCTOR[2].precision != 1)
            {
                unit += ("=" + GetPrecisionStr(ABS_DATA_CAHRCTOR[2].precision, false));
                precision = ABS_DATA_CAHRCTOR[2].precision;
            }

            explanation = ABS_DATA_CAHRCTOR[2].Explanation;

            writer.WriteLine("DEF,A002,," + unit + ","
                     + ds.MarkerStandardStrokeMin.ToString() + ":"
                     + ds.MarkerStandardStrokeMax.ToString() + ","
                     + (ds.MarkerStandardStroke / precision).ToString() + ","
                     + explanation);

            //CorrectRange
            unit = LanguageXmlSettings.GetKey(ds.CorrectRangeUnit, "settings.");
            precision = 1;

            if (string.IsNullOrEmpty(unit))
            {
                unit = ABS_DATA_CAHRCTOR[3].unit;
            }
            else
            {
                unit = "_@_" + unit;
            }

            if (ABS_DATA_CAHRCTOR[3].HasPrecision())
            {
                unit += ("=" + GetPrecisionStr(ABS_DATA_CAHRCTOR[3].precision, false));
                precision = ABS_DATA_CAHRCTOR[3].precision;
            }

            explanation = ABS_DATA_CAHRCTOR[3].Explanation;

            // CorrectRange bounds and value are all divided by the same precision.
            writer.WriteLine("DEF,A003,," + unit + ","
                     + (ds.CorrectRangeMin / precision).ToString() + ":"
                     + (ds.CorrectRangeMax / precision).ToString() + ","
                     + (ds.CorrectRange / precision).ToString() + ","
                     + explanation);

            //StartingOffset
            unit = LanguageXmlSettings.GetKey(ds.StartingOffsetUnit, "settings.");
            precision = 1;

            if (string.IsNullOrEmpty(unit))
            {
                unit = ABS_DATA_CAHRCTOR[4].unit;
            }
            else
            {
                unit = "_@_" + unit;
            }

            // Here any non-zero precision, including 1, appends "=" and the precision text. With
            // 1, GetPrecisionStr gives "1.0" and the division leaves the value unchanged. The
            // StartingOffset bounds are written unscaled.
            if (ABS_DATA_CAHRCTOR[4].precision != 0)
            {
                unit += ("=" + GetPrecisionStr(ABS_DATA_CAHRCTOR[4].precision, false));
                precision = ABS_DATA_CAHRCTOR[4].precision;
            }

            explanation = ABS_DATA_CAHRCTOR[4].Explanation;

            writer.WriteLine("DEF,A004,," + unit + ","
                     + (ds.StartingOffsetMin).ToString() + ":"
                     + (ds.StartingOffsetMax).ToString() + ","
                     + (ds.StartingOffset / precision).ToString() + ","
                     + explanation);

            //MinPosition
            unit = LanguageXmlSettings.GetKey(ABS_INFO1.displacement_unit1, "settings.");
            // A005 and A006 both take their unit key from ABS_INFO1.displacement_unit1, and both
            // scale bounds and value by their own table precision.
            precision = 1;

            if (string.IsNullOrEmpty(unit))
            {
                unit = ABS_DATA_CAHRCTOR[5].unit;
            }
            else
            {
                unit = "_@_" + unit;
            }

            if (ABS_DATA_CAHRCTOR[5].HasPrecision())
            {
                unit += ("=" + GetPrecisionStr(ABS_DATA_CAHRCTOR[5].precision, false));
                precision = ABS_DATA_CAHRCTOR[5].precision;
            }

            explanation = ABS_DATA_CAHRCTOR[5].Explanation;

            writer.WriteLine("DEF,A005,," + unit + ","
                     + (ds.MinPositionMin / precision).ToString() + ":"
                     + (ds.MinPositionMax / precision).ToString() + ","
                     + (ds.MinPosition / precision).ToString() + ","
                     + explanation);

            //MaxPosition
            unit = LanguageXmlSettings.GetKey(ABS_INFO1.displacement_unit1, "settings.");
            precision = 1;

            if (string.IsNullOrEmpty(unit))
            {
                unit = ABS_DATA_CAHRCTOR[6].unit;
            }
            else
            {
                unit = "_@_" + unit;
            }

            if (ABS_DATA_CAHRCTOR[6].HasPrecision())
            {
                unit += ("=" + GetPrecisionStr(ABS_DATA_CAHRCTOR[6].precision, false));
                precision = ABS_DATA_CAHRCTOR[6].precision;
            }

            explanation = ABS_DATA_CAHRCTOR[6].Explanation;

            writer.WriteLine("DEF,A006,," + unit + ","
                     + (ds.MaxPositionMin / precision).ToString() + ":"
                     + (ds.MaxPositionMax / precision).ToString() + ","
                     + (ds.MaxPosition / precision).ToString() + ","
                     + explanation);

            //MinVelocity
            explanation = ABS_DATA_CAHRCTOR[7].Explanation;
            // Rows A007 to A018 have an empty unit field, the fixed range -99999999:99999999 and
            // value 0. Only their explanation comes from the table; the data set's velocity,
            // acceleration, jerk and colour values are not written in these rows.
            writer.WriteLine("DEF,A007,,," +
                             "-" + 99999999 + ":" +
                             99999999 + "," +
                             "0" + "," +
                             explanation);

            //MaxVelocity
            explanation = ABS_DATA_CAHRCTOR[8].Explanation;
            writer.WriteLine("DEF,A008,,," +
                             "-" + 99999999 + ":" +
                             99999999 + "," +
                             "0" + "," +
                             explanation);

            //MinAcceleration
            explanation = ABS_DATA_CAHRCTOR[9].Explanation;
            writer.WriteLine("DEF,A009,,," +
                             "-" + 99999999 + ":" +
                             99999999 + "," +
                             "0" + "," +
                             explanation);

            //MaxAcceleration
            explanation = ABS_DATA_CAHRCTOR[10].Explanation;
            writer.WriteLine("DEF,A010,,," +
                             "-" + 99999999 + ":" +
                             99999999 + "," +
                             "0" + "," +
                             explanation);

            //MinJerk
            explanation = ABS_DATA_CAHRCTOR[11].Explanation;
            writer.WriteLine("DEF,A011,,," +
                             "-" + 99999999 + ":" +
                             99999999 + "," +
                             "0" + "," +
                             explanation);

            //MaxJerk
            explanation = ABS_DATA_CAHRCTOR[12].Explanation;
            writer.WriteLine("DEF,A012,,," +
                             "-" + 99999999 + ":" +
                             99999999 + "," +
                             "0" + "," +
                             explanation);

            //PositionColor
            explanation = ABS_DATA_CAHRCTOR[13].Explanation;
            writer.WriteLine("DEF,A013,,," +
                             "-" + 99999999 + ":" +
                             99999999 + "," +
                             "0" + "," +
                             explanation);

            //Interpolation_ColorBind
            explanation = ABS_DATA_CAHRCTOR[14].Explanation;
            writer.WriteLine("DEF,A014,,," +
                             "-" + 99999999 + ":" +
                             99999999 + "," +
                             "0" + "," +
                             explanation);

            //Velocity_ColorBind
            explanation = ABS_DATA_CAHRCTOR[15].Explanation;
            writer.WriteLine("DEF,A015,,," +
                             "-" + 99999999 + ":" +
                             99999999 + "," +
                             "0" + "," +
                             explanation);

            //Accel_ColorBind
            explanation = ABS_DATA_CAHRCTOR[16].Explanation;
            writer.WriteLine("DEF,A016,,," +
                             "-" + 99999999 + ":" +
                             99999999 + "," +
                             "0" + "," +
                             explanation);

            //Jerk_ColorBind
            explanation = ABS_DATA_CAHRCTOR[17].Explanation;
            writer.WriteLine("DEF,A017,,," +
                             "-" + 99999999 + ":" +
                             99999999 + "," +
                             "0" + "," +
                             explanation);

            //WhatsThisTmpDisableType
            explanation = ABS_DATA_CAHRCTOR[18].Explanation;
            writer.WriteLine("DEF,A018,,," +
                             "-" + 99999999 + ":" +
                             99999999 + "," +
                             "0" + "," +
                             explanation);

            //CommandPosition
            for (int i = 0; i < dataSet.PatternDataList.Count; i++)
            {
                // Each POINT row is POINT,master,slave,,flag with an empty fourth field. The flag
                // is 1 when InterpolationValue is 0 and 0 for any other value, so a stored 0
                // becomes 1, and a stored 2 or 1 becomes 0.
                var interpolationFlag = 0;
                if (dataSet.PatternDataList[i].InterpolationValue == 0)
                {
                    interpolationFlag = 1;
                }
                else
                {
                    interpolationFlag = 0;
                }
                writer.WriteLine("POINT," + dataSet.PatternDataList[i].MasterPosition + "," + dataSet.PatternDataList[i].SlavePosition + ",," + interpolationFlag.ToString());
            }

            // Closes the writer and with it the stream passed in.
            writer.Close();

        }

        /// <summary>
        /// StreamにAbsデータファイルフォーマットの形で書き込む(csv)
        /// </summary>
        /// <param name="stream"></param>
        /// <param name="fileName">ディレクトリ情報の入っていない、拡張子も含まない、ファイル名</param>
        void Write_AbsDataFileCsv(System.IO.Stream stream, string fileName)
        {
            // Instead of building DEF rows, this CSV variant copies them from the standard
            // settings file and replaces only the value field of the first seven. The encoding
            // chosen from the language setting is used both to read that file and to write the
            // output stream.
            var dataSet = this.Data as SetFreeCurvePatternDataSet;

            // 標準データのパス作成
            string stdPath = GlobalVariableSet.getMergedSTDRelativePath(GlobalVariableSet.getDataVersion());
            // 標準データの拡張子取得
            string typeName = ResourceUtility.GetExtension("VPH", funcType.ToString(),
                ResourceUtility.FileType.STD_AbsolutePositionCorrectData, ResourceUtility.MOTORCLS_ALL, "", true);
            // 標準データの拡張子リスト取得
            var extList = ResourceUtility.GetExtensionOld("VPH", ResourceUtility.TYPE_STD, typeName);
            // 標準データ（絶対位置補正データ）のパス取得
            string filePath = System.IO.Path.Combine(stdPath, "settings." + extList[0]);
            var enc = LanguageXmlSettings.GetOldEncoding(gvs.GetValue(GlobalVariableSet.GlobalKeys.Language) as string);

            var headerList = new List<string>();
            string readLine = "";

            // If the standard file is missing, an error dialog is shown and the method returns
            // before writing anything, leaving the stream open for the caller.
            if (!System.IO.File.Exists(filePath))
            {
                MessageBox.Show(LanguageXmlSettings.getValue("commonOpenFileError"),
                    DIALOG_TITLE, MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }


            // Fileを読み込み追記する、ファイルハンドラ
            var writer = new StreamReader(filePath, Encoding.GetEncoding(enc));

            // Collects DEF lines in file order and stops at the first POINT line, so DEF lines
            // after any POINT are ignored. Lines are split on commas; blank lines and other record
            // types are skipped.
            while ((readLine = writer.ReadLine()) != null)
            {
                string[] values = readLine.Split(',');

                if (values[0].Equals("DEF"))
                {
                    headerList.Add(readLine);
                }
                if (values[0].Equals("POINT"))
                {
                    break;
                }
            }
            writer.Close();

            // The code below reads headerList[0] to headerList[18] by position. The standard file
            // therefore needs at least nineteen DEF lines before its first POINT, otherwise the
            // list indexer throws partway through writing the output.
            string[] unitconvert;
            double precision = 1;
            var streamout = new StreamWriter(stream, Encoding.GetEncoding(enc));


            streamout.WriteLine("NAME," + System.IO.Path.GetFileNameWithoutExtension(fileName));

            //CycleReso
            precision = 1;

            // Precision applies only when the table value is neither 0 nor 1, and here it only
            // divides the value. No "=" suffix is added, because the unit text comes from the
            // standard file.
            if (ABS_DATA_CAHRCTOR[0].precision != 0 && ABS_DATA_CAHRCTOR[0].precision != 1)
            {
                precision = ABS_DATA_CAHRCTOR[0].precision;
            }
            // Each field of the copied row passes through unit translation. Then index 5, the
            // value field in the DEF,code,,unit,min:max,value,explanation layout, is overwritten
            // with the current setting. For example, DEF,A000,,u,1:9,4,text with CycleResolution 6
            // and no precision becomes DEF,A000,,u',1:9,6,text', where the primes mark the
            // translated fields.
            unitconvert = headerList[0].Split(',');
            for (int i = 0; i < unitconvert.Count(); i++)
            {
                unitconvert[i] = Write_AbsDataFileCsvConvertUnit(unitconvert[i]);
            }
            unitconvert[5] = (ds.CycleResolution / precision).ToString() ;
            streamout.WriteLine(String.Join(",", unitconvert));

            //EncReso
            precision = 1;

            if (ABS_DATA_CAHRCTOR[1].precision != 0 && ABS_DATA_CAHRCTOR[1].precision != 1)
            {
                precision = ABS_DATA_CAHRCTOR[1].precision;
            }
            unitconvert = headerList[1].Split(',');
            for (int i = 0; i < unitconvert.Count(); i++)
            {
                unitconvert[i] = Write_AbsDataFileCsvConvertUnit(unitconvert[i]);
            }
            unitconvert[5] = (ds.EncoderResolution / precision).ToString() ;
            streamout.WriteLine(String.Join(",", unitconvert));

            //STDStroke
            precision = 1;

            if (ABS_DATA_CAHRCTOR[2].precision != 0 && ABS_DATA_CAHRCTOR[2].precision != 1)
            {
                precision = ABS_DATA_CAHRCTOR[2].precision;
            }
            unitconvert = headerList[2].Split(',');
            for (int i = 0; i < unitconvert.Count(); i++)
            {
                unitconvert[i] = Write_AbsDataFileCsvConvertUnit(unitconvert[i]);
            }
            unitconvert[5] = (ds.MarkerStandardStroke / precision).ToString() ;
            streamout.WriteLine(String.Join(",", unitconvert));

            //CorrectRange
            precision = 1;

            if (ABS_DATA_CAHRCTOR[3].precision != 0 && ABS_DATA_CAHRCTOR[3].precision != 1)
            {
                precision = ABS_DATA_CAHRCTOR[3].precision;
            }
            unitconvert = headerList[3].Split(',');
            for (int i = 0; i < unitconvert.Count(); i++)
            {
                unitconvert[i] = Write_AbsDataFileCsvConvertUnit(unitconvert[i]);
            }
            unitconvert[5] = (ds.CorrectRange / precision).ToString() ;
            streamout.WriteLine(String.Join(",", unitconvert));

            //StartingOffset
            precision = 1;

            if (ABS_DATA_CAHRCTOR[4].precision != 0 && ABS_DATA_CAHRCTOR[4].precision != 1)
            {
                precision = ABS_DATA_CAHRCTOR[4].precision;
            }
            unitconvert = headerList[4].Split(',');
            for (int i = 0; i < unitconvert.Count(); i++)
            {
                unitconvert[i] = Write_AbsDataFileCsvConvertUnit(unitconvert[i]);
            }
            unitconvert[5] = (ds.StartingOffset / precision).ToString() ;
            streamout.WriteLine(String.Join(",", unitconvert));

            //MinPosition
            precision = 1;

            if (ABS_DATA_CAHRCTOR[5].precision != 0 && ABS_DATA_CAHRCTOR[5].precision != 1)
            {
                precision = ABS_DATA_CAHRCTOR[5].precision;
            }
            unitconvert = headerList[5].Split(',');
            for (int i = 0; i < unitconvert.Count(); i++)
            {
                unitconvert[i] = Write_AbsDataFileCsvConvertUnit(unitconvert[i]);
            }
            unitconvert[5] = (ds.MinPosition / precision).ToString() ;
            streamout.WriteLine(String.Join(",", unitconvert));

            //MaxPosition
            precision = 1;

            if (ABS_DATA_CAHRCTOR[6].precision != 0 && ABS_DATA_CAHRCTOR[6].precision != 1)
            {
                precision = ABS_DATA_CAHRCTOR[6].precision;
            }
            unitconvert = headerList[6].Split(',');
            for (int i = 0; i < unitconvert.Count(); i++)
            {
                unitconvert[i] = Write_AbsDataFileCsvConvertUnit(unitconvert[i]);
            }
            unitconvert[5] = (ds.MaxPosition / precision).ToString() ;
            streamout.WriteLine(String.Join(",", unitconvert));

            //MinVelocity
            unitconvert = headerList[7].Split(',');
            for (int i = 0; i < unitconvert.Count(); i++)
            {
                unitconvert[i] = Write_AbsDataFileCsvConvertUnit(unitconvert[i]);
            }
            streamout.WriteLine(String.Join(",", unitconvert));

            //MaxVelocity
            unitconvert = headerList[8].Split(',');
            for (int i = 0; i < unitconvert.Count(); i++)
            {
                unitconvert[i] = Write_AbsDataFileCsvConvertUnit(unitconvert[i]);
            }
            streamout.WriteLine(String.Join(",", unitconvert));

            //MinAcceleration
            unitconvert = headerList[9].Split(',');
            for (int i = 0; i < unitconvert.Count(); i++)
            {
                unitconvert[i] = Write_AbsDataFileCsvConvertUnit(unitconvert[i]);
            }
            streamout.WriteLine(String.Join(",", unitconvert));

            //MaxAcceleration
            unitconvert = headerList[10].Split(',');
            for (int i = 0; i < unitconvert.Count(); i++)
            {
                unitconvert[i] = Write_AbsDataFileCsvConvertUnit(unitconvert[i]);
            }
            streamout.WriteLine(String.Join(",", unitconvert));

            //MinJerk
            unitconvert = headerList[11].Split(',');
            for (int i = 0; i < unitconvert.Count(); i++)
            {
                unitconvert[i] = Write_AbsDataFileCsvConvertUnit(unitconvert[i]);
            }
            streamout.WriteLine(String.Join(",", unitconvert));

            //MaxJerk
            unitconvert = headerList[12].Split(',');
            for (int i = 0; i < unitconvert.Count(); i++)
            {
                unitconvert[i] = Write_AbsDataFileCsvConvertUnit(unitconvert[i]);
            }
            streamout.WriteLine(String.Join(",", unitconvert));

            //PositionColor
            unitconvert = headerList[13].Split(',');
            for (int i = 0; i < unitconvert.Count(); i++)
            {
                unitconvert[i] = Write_AbsDataFileCsvConvertUnit(unitconvert[i]);
            }
            streamout.WriteLine(String.Join(",", unitconvert));

            //Interpolation_ColorBind
            unitconvert = headerList[14].Split(',');
            for (int i = 0; i < unitconvert.Count(); i++)
            {
                unitconvert[i] = Write_AbsDataFileCsvConvertUnit(unitconvert[i]);
            }
            streamout.WriteLine(String.Join(",", unitconvert));

            //Velocity_ColorBind
            unitconvert = headerList[15].Split(',');
            for (int i = 0; i < unitconvert.Count(); i++)
            {
                unitconvert[i] = Write_AbsDataFileCsvConvertUnit(unitconvert[i]);
            }
            streamout.WriteLine(String.Join(",", unitconvert));

            //Accel_ColorBind
            unitconvert = headerList[16].Split(',');
            for (int i = 0; i < unitconvert.Count(); i++)
            {
                unitconvert[i] = Write_AbsDataFileCsvConvertUnit(unitconvert[i]);
            }
            streamout.WriteLine(String.Join(",", unitconvert));

            //Jerk_ColorBind
            unitconvert = headerList[17].Split(',');
            for (int i = 0; i < unitconvert.Count(); i++)
            {
                unitconvert[i] = Write_AbsDataFileCsvConvertUnit(unitconvert[i]);
            }
            streamout.WriteLine(String.Join(",", unitconvert));

            //WhatsThisTmpDisableType
            unitconvert = headerList[18].Split(',');
            for (int i = 0; i < unitconvert.Count(); i++)
            {
                unitconvert[i] = Write_AbsDataFileCsvConvertUnit(unitconvert[i]);
            }
            streamout.WriteLine(String.Join(",", unitconvert));

            //CommandPosition
            for (int i = 0; i < dataSet.PatternDataList.Count; i++)
            {
                // Same POINT layout and flag inversion as Write_AbsDataFile: 1 when
                // InterpolationValue is 0, otherwise 0.
                var interpolationFlag = 0;
                if (dataSet.PatternDataList[i].InterpolationValue == 0)
                {
                    interpolationFlag = 1;
                }
                else
                {
                    interpolationFlag = 0;
                }
                streamout.WriteLine("POINT," + dataSet.PatternDataList[i].MasterPosition + "," + dataSet.PatternDataList[i].SlavePosition + ",," + interpolationFlag.ToString());
            }

            // Closing the writer flushes the encoded text and closes the stream.
            streamout.Close();

        }
        /// <summary>
        /// 離散AbsDataのcsv出力用ユニット変換
        /// </summary>
        /// <param name="convUnit"></param>
        /// <returns></returns>
        private string Write_AbsDataFileCsvConvertUnit(string convUnit)
        {
            // When the field holds exactly one '=', only the text before it is translated and the
            // parts are rejoined; the whole result is then translated once more. A field with no
            // '=', or with several, is translated as a whole. For example, "u=0.01" becomes
            // "t=0.01" after the first step if "u" translates to "t", and then "t=0.01" goes
            // through translation again.
            string[] convUnitArray = convUnit.Split('=');
            if (convUnitArray.Count() == 2)
            {
                convUnitArray[0] = LanguageXmlSettings.getTranslatedValue(convUnitArray[0]);
                convUnit = String.Join("=", convUnitArray);
            }
            return LanguageXmlSettings.getTranslatedValue(convUnit);
        }

        /// <summary>
        /// With isCsvFile true, a fixed marker string is returned whatever the precision. Otherwise
        /// powers of ten from 1 down to 0.0000001 map to fixed decimal text, with 1 written as
        /// "1.0". double.ToString would print 0.00001 and smaller as exponent forms such as 1E-05.
        /// The checks use exact double equality, so any other value, or one off by rounding, falls
        /// through to ToString under the current culture.
        /// </summary>
        private string GetPrecisionStr(double precision, bool isCsvFile)
        {
            if (isCsvFile)
            {
                return "P800";
            }

            string precisionStr = precision.ToString();
            if (precision == 1)
            {
                precisionStr = "1.0";
            }
            else if (precision == 0.1)
            {
                precisionStr = "0.1";
            }
            else if (precision == 0.01)
            {
                precisionStr = "0.01";
            }
            else if (precision == 0.001)
            {
                precisionStr = "0.001";
            }
            else if (precision == 0.0001)
            {
                precisionStr = "0.0001";
            }
            else if (precision == 0.00001)
            {
                precisionStr = "0.00001";
            }
            else if (precision == 0.000001)
            {
                precisionStr = "0.000001";
            }
            else if (precision == 0.0000001)
            {
                precisionStr = "0.0000001";
            }

            return precisionStr;
        }


        /// <summary>
        /// Loads the XML file and hands each known section to its reader. A null path does nothing,
        /// and a load failure is swallowed, leaving the current data unchanged. Setting XmlResolver
        /// to null stops the document from fetching external resources such as DTDs or entities
        /// during Load.
        /// </summary>
        void Read_Xmlfile(string xmlFilePath)
        {
            try
            {
                var reader = new XmlDocument();
                reader.XmlResolver = null;
                var model = this.Data;

                if (xmlFilePath != null)
                {
                    reader.Load(xmlFilePath);

                    // Each section is read inside its own try, so a missing or malformed section
                    // is skipped and the sections after it are still read. A reader that throws
                    // midway keeps whatever it assigned before throwing.
                    XmlNode softwareInfoNode = reader.SelectSingleNode(NODE_PATH_SOFTWAREINFO);
                    if (softwareInfoNode != null)
                    {
                        try
                        {
                            readSoftwareInfoNode(softwareInfoNode);
                        }
                        catch
                        {
                        }
                    }
                    XmlNode conditionNode = reader.SelectSingleNode(NODE_PATH_CONDITION);
                    if (conditionNode != null)
                    {
                        try
                        {
                            readConditionNode(conditionNode);
                        }
                        catch
                        {
                        }
                    }

                    XmlNode commonsNode = reader.SelectSingleNode(NODE_PATH_COMMONS);
                    if (commonsNode != null)
                    {
                        try
                        {
                            readCommonNode(commonsNode);
                        }
                        catch
                        {
                        }
                    }

                    XmlNode mastersNode = reader.SelectSingleNode(NODE_PATH_MASTERS);
                    if (mastersNode != null)
                    {
                        try
                        {
                            readMasterNode(mastersNode);
                        }
                        catch
                        {
                        }
                    }

                    XmlNode slavesNode = reader.SelectSingleNode(NODE_PATH_SLAVES);
                    if (slavesNode != null)
                    {
                        try
                        {
                            readSlavesNode(slavesNode);
                        }
                        catch
                        {
                        }
                    }

                    XmlNode graphcolorsNode = reader.SelectSingleNode(NODE_PATH_GRAPHCOLORS);
                    if (graphcolorsNode != null)
                    {
                        try
                        {
                            readGraphcolorNode(graphcolorsNode);
                        }
                        catch
                        {
                        }
                    }

                    // Curve items are read only when the curves node exists and holds at least one
                    // item. The item count is passed along with the list.
                    if (reader.SelectSingleNode(NODE_PATH_CURVES) != null)
                    {
                        XmlNodeList curveItemNodeList = reader.SelectNodes(NODE_PATH_CURVE_ITEM);
                        try
                        {
                            if (curveItemNodeList != null && curveItemNodeList.Count > 0)
                            {
                                readCurveNodeList(curveItemNodeList, curveItemNodeList.Count);
                            }
                        }
                        catch
                        {
                        }
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Loads ApcDataCreate data from path into apcDataCreate_. It returns true only when the
        /// load gives a non-null object; a null result or any exception gives false. After an
        /// exception the field keeps its previous value, while a null result overwrites it with
        /// null.
        /// </summary>
        private bool ReadAbsoluteCorrectDataGenerationInfo(string path)
        {
            bool result = true;

            try
            {
                apcDataCreate_ = ZalroRo.Application.Data.Files.FileOperation.Load<ZalroRo.Application.Data.Files.ApcDataCreateFile.ApcDataCreate>(path);

                if (apcDataCreate_ != null)
                {
                    result = true;
                }
                else
                {
                    result = false;
                }
            }
            catch
            {
                result = false;
            }


            return result;
        }


        private void readSoftwareInfoNode(XmlNode softwareInfoNode)
        {
            LanguageXmlSettings.getTranslatedValue(softwareInfoNode.Attributes[XML_ATTRBT_VERSION]);
        }

        /// <summary>
        /// The font size attribute goes through translation and then Int32.TryParse. A non-integer
        /// raises an exception, so Read_Xmlfile's handler skips the section and ds.FontSize keeps
        /// its old value.
        /// </summary>
        private void readConditionNode(XmlNode conditionNode)
        {
            var val = 0;
            if (!Int32.TryParse(LanguageXmlSettings.getTranslatedValue(conditionNode.Attributes[XML_ATTRBT_FONTSIZE]), out val))
            {
                throw new Exception();
            }

            ds.FontSize = val;
        }

        /// <summary>
        /// Parses resolution_per_cycle as an int and the time per cycle as a double, storing each
        /// in ds as soon as it parses. Because CycleResolution is assigned before CycleTime is
        /// parsed, a bad cycle time still leaves the new resolution in place. Double.TryParse uses
        /// the current culture, the same culture Write_Xmlfile's ToString used to write the value.
        /// </summary>
        private void readCommonNode(XmlNode commonsNode)
        {
            var saikaisu = 0;
            var cycleTime = 0.0;
            if (!Int32.TryParse(LanguageXmlSettings.getTranslatedValue(commonsNode.Attributes["resolution_per_cycle"]), out saikaisu))
            {
                throw new Exception();
            }
            ds.CycleResolution = saikaisu;

            if (!Double.TryParse(LanguageXmlSettings.getTranslatedValue(commonsNode.Attributes[XML_ATTRBT_TIME_PERCYCLE]), out cycleTime))
            {
                throw new Exception();
            }
            ds.CycleTime = cycleTime;
        }
    }
}
