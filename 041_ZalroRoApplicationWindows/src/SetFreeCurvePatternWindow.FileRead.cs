/*
 * Loads the window's settings and curve points into ds from four sources: XML setting nodes,
 * numbered log rows, comma-separated absolute correction files, and a workbook opened through
 * ExcelUtility. The XML readers parse one attribute at a time through
 * LanguageXmlSettings.getTranslatedValue and throw on the first value that fails to parse, while
 * SetOldValue skips values that fail to parse. readCurveNodeList and both correction-file readers
 * rebuild ds.PatternDataList and then call SetPointGraph followed by graphPanel.Draw.
 * ReadAbsoluteCorrectData reads its file twice: a DEF pass fills ABS_DATA_CAHRCTOR and scalar
 * settings, then a POINT pass adds points and widens the position limits.
 * ReadTauDISCAbsCorrectData takes its sheet and cell references from apcDataCreate_.XlsTauDisc,
 * releases each COM object as it goes and quits Excel in a finally block, and ReadStdFile hands a
 * built path to ReadAbsoluteCorrectDataStd.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Shapes;
using System.IO;
using System.Globalization;
using System.Xml;

using ZalroRo.Common.Config;
using ZalroRo.Common.Graph.Lib;
using ZalroRo.Common.Graph;
using ZalroRo.Common.Utility;
using ZalroRo.Application.Data;
using ZalroRo.Application.Xml;
using ZalroRo.Application.Windows.ViewModel;
using ZalroRo.Application.Data.Files;
using ApcDataCreateFile = ZalroRo.Application.Data.Files.ApcDataCreateFile;

namespace ZalroRo.Application.Windows
{
    /// <summary>
    /// Interaction logic for SetFreeCurvePattern.xaml
    /// </summary>
    public partial class SetFreeCurvePatternWindow : WindowBase
    {
        #region XMLファイルを利用した値の設定メソッド

        /// <summary>XMLのMasterノードの値から初期値をセットします。</summary>
        /// <param name="masterNode">Master ノード</param>
        private void readMasterNode(XmlNode masterNode)
        {
            // These locals only receive TryParse's out value. When a parse fails the method throws
            // before the assignment, so a failed value never reaches ds.
            int intConvertMovmentOfMassive = 0;
            int intConvertMovmentOfEncoder = 0;
            int intConvertMovmentPerCycle = 0;
            int intCyclePos1 = 0;
            int intCyclePos2 = 0;
            int intCyclePos3 = 0;

            // Each attribute must parse as an integer, otherwise a bare Exception is thrown and
            // handling is left to the caller. Values assigned before the failing attribute stay in
            // ds.
            if (!int.TryParse(LanguageXmlSettings.getTranslatedValue(masterNode.Attributes[XML_ATTRBT_CONVMOVMENT_PERCYCLE]),
                out intConvertMovmentOfMassive))
            {
                throw new Exception();
            }
            // Each property is written straight after its own check, in attribute order. If a
            // later attribute fails, the properties already written here keep their new values
            // while the rest keep the old ones.
            ds.IntMasterMovingValueRate = intConvertMovmentOfMassive;

            if (!int.TryParse(LanguageXmlSettings.getTranslatedValue(masterNode.Attributes[XML_ATTRBT_CONVPULSE_PERCYCLE]),
                out intConvertMovmentOfEncoder))
            {
                throw new Exception();
            }
            ds.MasterMovingPulseRate = intConvertMovmentOfEncoder;

            // This attribute is looked up by the literal key "resolution_per_cycle" instead of a
            // named constant, and its integer goes into IntMasterCycleMovingValue. The log reader
            // fills the same property from row 3.
            if (!int.TryParse(LanguageXmlSettings.getTranslatedValue(masterNode.Attributes["resolution_per_cycle"]),
                out intConvertMovmentPerCycle))
            {
                throw new Exception();
            }
            ds.IntMasterCycleMovingValue = intConvertMovmentPerCycle;

            // The three base positions are stored in the Int properties here, whereas SetOldValue
            // rows 16 to 18 write the MasterBasePosition_1 to _3 properties from double values.
            if (!int.TryParse(LanguageXmlSettings.getTranslatedValue(masterNode.Attributes[XML_ATTRBT_STANDARD_POS1]),
                out intCyclePos1))
            {
                throw new Exception();
            }
            ds.IntMasterBasePosition_1 = intCyclePos1;

            if (!int.TryParse(LanguageXmlSettings.getTranslatedValue(masterNode.Attributes[XML_ATTRBT_STANDARD_POS2]),
                out intCyclePos2))
            {
                throw new Exception();
            }
            ds.IntMasterBasePosition_2 = intCyclePos2;

            if (!int.TryParse(LanguageXmlSettings.getTranslatedValue(masterNode.Attributes[XML_ATTRBT_STANDARD_POS3]),
                out intCyclePos3))
            {
                throw new Exception();
            }
            ds.IntMasterBasePosition_3 = intCyclePos3;
        }

        /// <summary>XMLのSlaveノードの値から初期値をセットします。</summary>
        /// <param name="slaveNode">Slave ノード</param>
        private void readSlavesNode(XmlNode slaveNode)
        {
            // double.TryParse is called without a format provider, so it uses the current
            // culture's decimal separator. ReadEncoderResolution parses with the invariant culture
            // instead.
            double doPositionUpper = 0.0d;
            double doPositionLower = 0.0d;
            double doVelocityUpper = 0.0d;
            double doVelocityLower = 0.0d;
            double doAccelerationUpper = 0.0d;
            double doAccelerationLower = 0.0d;
            double doThrobUpper = 0.0d;
            double doThrobLower = 0.0d;

            // Each pair is read upper first and then lower, and each value is stored as soon as it
            // parses. An upper limit can therefore already be scaled and stored when the matching
            // lower attribute fails and throws.
            if (!double.TryParse(LanguageXmlSettings.getTranslatedValue(slaveNode.Attributes[XML_ATTRBT_DISPLACE_MAXUPPER]),
                out doPositionUpper))
            {
                throw new Exception();
            }
            // Limits from the settings file are scaled by CommandUnit before they are stored, so
            // CommandUnit must already be set when this runs.
            ds.MaxPosition = doPositionUpper * ds.CommandUnit;

            if (!double.TryParse(LanguageXmlSettings.getTranslatedValue(slaveNode.Attributes[XML_ATTRBT_DISPLACE_MAXLOWER]),
                out doPositionLower))
            {
                throw new Exception();
            }
            // Worked example: a lower limit of -5 with CommandUnit 1000 is stored as MinPosition
            // -5000. A CommandUnit of 0 would turn every limit into 0.
            ds.MinPosition = doPositionLower * ds.CommandUnit;

            if (!double.TryParse(LanguageXmlSettings.getTranslatedValue(slaveNode.Attributes[XML_ATTRBT_SPEED_MAXUPPER]),
                out doVelocityUpper))
            {
                throw new Exception();
            }
            // Velocity, acceleration and jerk limits follow the same parse, scale and store
            // pattern as the position limits above, so changing CommandUnit changes all eight
            // stored limits in proportion.
            ds.MaxVelocity = doVelocityUpper * ds.CommandUnit;

            if (!double.TryParse(LanguageXmlSettings.getTranslatedValue(slaveNode.Attributes[XML_ATTRBT_SPEED_MAXLOWER]),
                out doVelocityLower))
            {
                throw new Exception();
            }
            ds.MinVelocity = doVelocityLower * ds.CommandUnit;

            if (!double.TryParse(LanguageXmlSettings.getTranslatedValue(slaveNode.Attributes[XML_ATTRBT_ACCL_MAXUPPER]),
                out doAccelerationUpper))
            {
                throw new Exception();
            }
            ds.MaxAcceleration = doAccelerationUpper * ds.CommandUnit;

            if (!double.TryParse(LanguageXmlSettings.getTranslatedValue(slaveNode.Attributes[XML_ATTRBT_ACCL_MAXLOWER]),
                out doAccelerationLower))
            {
                throw new Exception();
            }
            ds.MinAcceleration = doAccelerationLower * ds.CommandUnit;

            if (!double.TryParse(LanguageXmlSettings.getTranslatedValue(slaveNode.Attributes[XML_ATTRBT_THROB_MAXUPPER]),
                out doThrobUpper))
            {
                throw new Exception();
            }
            // Jerk limits are read from the THROB attributes and stored in MaxJerk and MinJerk.
            // SetOldValue fills the same properties from rows 12 and 11.
            ds.MaxJerk = doThrobUpper * ds.CommandUnit;

            if (!double.TryParse(LanguageXmlSettings.getTranslatedValue(slaveNode.Attributes[XML_ATTRBT_THROB_MAXLOWER]),
                out doThrobLower))
            {
                throw new Exception();
            }
            ds.MinJerk = doThrobLower * ds.CommandUnit;
        }

        /// <summary>XMLのGraphColorノードの値から初期値をセットします。</summary>
        /// <param name="graphcolorNode">GraphColor ノード</param>
        private void readGraphcolorNode(XmlNode graphcolorNode)
        {
            //--- スレーブ軸ピッチ & 補正量 ---//
            ds.Position_ColorBind =
                ds.SelectCursorColor(LanguageXmlSettings.getTranslatedValue(graphcolorNode.Attributes["slave_pos"]),
                    ds.Position_LineColorList);
            // Each colour is chosen by passing the attribute text together with its own colour
            // list to ds.SelectCursorColor. The position line uses the "slave_pos" key, the same
            // key readCurveNodeList reads for each point's slave position, but here it is looked
            // up on the GraphColor node.
            ds.Interpolation_ColorBind =
                ds.SelectCursorColor(LanguageXmlSettings.getTranslatedValue(graphcolorNode.Attributes[XML_ATTRBT_SLV_POS_CMPLMNT]),
                    ds.Interpolation_LineColorList);

            //--- 速度, 加速度, スロ ---//
            ds.Velocity_ColorBind =
                ds.SelectCursorColor(LanguageXmlSettings.getTranslatedValue(graphcolorNode.Attributes[XML_ATTRBT_SLV_SPEED]),
                    ds.Velocity_LineColorList);
            // Acceleration and jerk colours are resolved in the same way, each against its own
            // line colour list, so the same text can map to different entries in different lists.
            ds.Acceleration_ColorBind =
                ds.SelectCursorColor(LanguageXmlSettings.getTranslatedValue(graphcolorNode.Attributes[XML_ATTRBT_SLV_ACCLRTN]),
                    ds.Acceleration_LineColorList);
            // None of these colour lookups parses or checks anything, so this method does not
            // throw as the master and slave readers do.
            ds.Jerk_ColorBind =
                ds.SelectCursorColor(LanguageXmlSettings.getTranslatedValue(graphcolorNode.Attributes[XML_ATTRBT_SLV_THROB]),
                    ds.Jerk_LineColorList);

        }

        /// <summary>XMLのCurveNodeListから値をセットし、グラフを描画します。</summary>
        /// <param name="curveNodeList">Curve ノードの集合</param>
        private void readCurveNodeList(XmlNodeList curveNodeList, int dataCount)
        {
            //--- データの初期化 ---//
            this.newFreeCurve();
            // TableIndex -1 means no row is selected after the list is rebuilt.
            ds.TableIndex = -1;
            // The list is emptied after newFreeCurve runs, so the loop below starts from index 0.
            // Because exactly one item is added on each pass, PatternDataList[i] is always the
            // item just created.
            ds.PatternDataList.Clear();

            //--- XMLから値をセット ---//
            for (int i = 0; i < dataCount; i++)
            {
                //--- PatternDataの生成・追加 ---//
                SetFreeCurvePatternDataSet.PatternData data =
                    new SetFreeCurvePatternDataSet.PatternData(ds, INTERPOLATION_SETTING.InterpolationCandidate);
                // dataCount, not curveNodeList.Count, limits the loop. XmlNodeList returns null
                // for an index past its end, so a dataCount larger than the node list makes the
                // Attributes access throw.
                ds.PatternDataList.Add(data);

                // The master position goes through SetMasterPosition, while the slave position,
                // contact points and interpolation type are assigned through their properties, all
                // as the translated attribute text.
                ds.PatternDataList[i].SetMasterPosition(
                    LanguageXmlSettings.getTranslatedValue(curveNodeList[i].Attributes[XML_ATTRBT_CURVE_MASTERPOS]));
                ds.PatternDataList[i].SlavePosition =
                    LanguageXmlSettings.getTranslatedValue(curveNodeList[i].Attributes["slave_pos"]);
                ds.PatternDataList[i].ContactPoints =
                    LanguageXmlSettings.getTranslatedValue(curveNodeList[i].Attributes[XML_ATTRBT_CURVE_CONTACTPOS]);
                // Only the exact text "Line" maps to InterpolationValue 0. Any other text,
                // including "line", an empty string or an unknown type, maps to 1.
                ds.PatternDataList[i].InterpolationType =
                    LanguageXmlSettings.getTranslatedValue(curveNodeList[i].Attributes[XML_ATTRBT_CURVE_INTRPLTNPOS]);

                //--- 以下、COMBOBOXへの直接XML値を設定すると画面表示が一致しなくなるため、以下の処理 ---//
                if (ds.PatternDataList[i].InterpolationType == "Line")
                {
                    //-->ライン補間 の場合
                    ds.PatternDataList[i].InterpolationValue = 0;
                }
                else
                {
                    //-->放物線補間 の場合
                    ds.PatternDataList[i].InterpolationValue = 1;
                }
            }

            // グラフを描く際にXMLを用いて補正位置データを作成
            SetPointGraph();

            //--- グラフの描画 ---//
            graphPanel.Draw();
        }
        #endregion

        /// <summary>
        /// ログファイルを読込み
        /// </summary>
        /// <remarks>
        /// 入力可能チェックは実施しない。
        /// ※ログファイルの内容はMAX255Byteで制限しており、初期値0の数値に変換されるため。
        /// </remarks>
        private void SetOldValue(string value, int rowcount)
        {
            // num and dblValue are shared by all cases. A failed TryParse sets them to 0 but skips
            // the assignment, so 0 is never written because of bad input.
            int num = 0;
            double dblValue = 0.0;

            // The row number selects the field; rows 4, 13, 14 and anything above 18 are ignored.
            // A row that fails to parse leaves the field as it was. Limit rows are scaled by
            // CommandUnit, while the cycle time and base-position rows are not.
            try
            {
                // Worked example: rowcount 6 with value "12.5" and CommandUnit 1000 sets
                // MaxPosition to 12500, while rowcount 4 with any value changes nothing. The empty
                // catch discards any exception thrown by a ds setter, so the caller just goes on
                // to its next row.
                switch (rowcount)
                {
                    // Row 0 sets CycleResolution. ReadAbsoluteCorrectData later compares this
                    // value with the resolution in a .csv file, or overwrites it when the file is
                    // of another type.
                    case 0:
                        if (Int32.TryParse(value, out num))
                        {
                            ds.CycleResolution = num;
                        }
                        break;

                    case 1:
                        if (Int32.TryParse(value, out num))
                        {
                            ds.IntMasterMovingValueRate = num;
                        }
                        break;

                    case 2:
                        if (Int32.TryParse(value, out num))
                        {
                            ds.MasterMovingPulseRate = num;
                        }
                        break;

                    case 3:
                        if (Int32.TryParse(value, out num))
                        {
                            ds.IntMasterCycleMovingValue = num;
                        }
                        break;

                    // In the log the lower limit of each pair comes first: rows 5, 7, 9 and 11 are
                    // minimums and rows 6, 8, 10 and 12 are maximums. This is the reverse of the
                    // XML reader's upper-then-lower order.
                    case 5:
                        if (Double.TryParse(value, out dblValue))
                        {
                            ds.MinPosition = dblValue * ds.CommandUnit;
                        }
                        break;
                    case 6:
                        if (Double.TryParse(value, out dblValue))
                        {
                            ds.MaxPosition = dblValue * ds.CommandUnit;
                        }
                        break;

                    case 7:
                        if (Double.TryParse(value, out dblValue))
                        {
                            ds.MinVelocity = dblValue * ds.CommandUnit;
                        }
                        break;
                    case 8:
                        if (Double.TryParse(value, out dblValue))
                        {
                            ds.MaxVelocity = dblValue * ds.CommandUnit;
                        }
                        break;

                    case 9:
                        if (Double.TryParse(value, out dblValue))
                        {
                            ds.MinAcceleration = dblValue * ds.CommandUnit;
                        }
                        break;
                    case 10:
                        if (Double.TryParse(value, out dblValue))
                        {
                            ds.MaxAcceleration = dblValue * ds.CommandUnit;
                        }
                        break;

                    case 11:
                        if (Double.TryParse(value, out dblValue))
                        {
                            ds.MinJerk = dblValue * ds.CommandUnit;
                        }
                        break;
                    case 12:
                        if (Double.TryParse(value, out dblValue))
                        {
                            ds.MaxJerk = dblValue * ds.CommandUnit;
                        }
                        break;

                    // The cycle time is stored as parsed, with no CommandUnit scaling.
                    case 15:
                        if (Double.TryParse(value, out dblValue))
                        {
                            ds.CycleTime = dblValue;
                        }
                        break;

                    // Rows 16 to 18 fill the double MasterBasePosition properties, not the Int
                    // versions that readMasterNode sets, and they are likewise not scaled.
                    case 16:
                        if (Double.TryParse(value, out dblValue))
                        {
                            ds.MasterBasePosition_1 = dblValue;
                        }
                        break;
                    case 17:
                        if (Double.TryParse(value, out dblValue))
                        {
                            ds.MasterBasePosition_2 = dblValue;
                        }
                        break;
                    case 18:
                        if (Double.TryParse(value, out dblValue))
                        {
                            ds.MasterBasePosition_3 = dblValue;
                        }
                        break;

                    // Rows 4, 13, 14 and any row number outside 0 to 18, including negative ones,
                    // fall through here without effect.
                    default:
                        break;
                }
            }
            catch { }
        }

        /// <summary>
        /// 絶対位置補正データ（.csvファイル）を読み込む
        /// </summary>
        /// <param name="filePath">絶対位置補正データファイルのフルパス</param>
        /// <returns>異常があればfalseを戻す</returns>
        private bool ReadAbsoluteCorrectData(string filePath)
        {
            // The START and END log entries come in pairs, but an early return skips the matching
            // END entries and the Flush near the end of the try block, so only a full successful
            // read flushes the log.
            desLog.LogWrite("ReadAbsoluteCorrectData START");

            // .csvファイルのチェック
            if (string.IsNullOrEmpty(filePath))
                return false;
            // An empty path or a missing file returns false without any message, unlike the other
            // failures in this method, which show an error before returning.
            if (!File.Exists(filePath))
                return false;
            // isCsv is checked once here and used only in the A000 branch, where it decides
            // whether the file's resolution must match CycleResolution or replaces it.
            bool isCsv = ABSPosCompensationDataFile.IsCsvFile(filePath);

            try
            {
                desLog.LogWrite("ReadAbsoluteCorrectData DEF READ START");

                // 旧エンコードによる読み取り
                string encode = LanguageXmlSettings.GetOldEncoding(gvs.GetValue(GlobalVariableSet.GlobalKeys.Encode) as string);
                // The encoding name comes from the global Encode setting through GetOldEncoding.
                // Encoding.GetEncoding throws for a name it does not know, and the outer catch
                // turns that into the read-error message.
                using (var fs = new StreamReader(filePath, Encoding.GetEncoding(encode)))
                {
                    // i counts recognised DEF codes in file order and is the only index into
                    // ABS_DATA_CAHRCTOR in this pass, so each slot holds the settings of the n-th
                    // recognised DEF row.
                    int i = 0;
                    string line;
                    while ((line = fs.ReadLine()) != null)
                    {
                        // The split is a plain comma split with no quoting, so a comma inside a
                        // field shifts every later column index.
                        string[] data = line.Split(',');
                        // Only DEF rows are handled in this pass, and every DEF row is assumed to
                        // have at least six columns. A shorter row throws, and the outer catch
                        // turns that into a read-error message.
                        if (data[0] != "DEF") continue;
                        // data[1] carries the item code. Each recognised case parses a precision
                        // from column 3 in the form text=number and a value from column 5.
                        switch (data[1])
                        {
                            case "A000":

                                // 分解能
                                // ※ data[x] の x は .csvファイルの項目番号に対応
                                double bufPr0 = 1.0;
                                // The precision field must split into exactly two parts. "x=0.1"
                                // gives 0.1, while "x" or "a=b=c" gives another count and stores
                                // precision 0.0.
                                string[] tempData0 = data[3].Split('=');
                                if (tempData0.Length == 2)
                                {
                                    if (double.TryParse(tempData0[1], out bufPr0))
                                    {
                                        ABS_DATA_CAHRCTOR[i].precision = bufPr0;
                                    }
                                }
                                else
                                {
                                    ABS_DATA_CAHRCTOR[i].precision = 0.0;
                                }

                                // データ
                                int temp;
                                // int.TryParse rejects decimal text, so a resolution written as
                                // "2048.0" leaves CycleResolution untouched and skips the .csv
                                // comparison too.
                                if (int.TryParse(data[5], out temp))
                                {
                                    if (isCsv)
                                    {
                                        // Only a .csv file must match the resolution already in
                                        // ds; any other file type takes over the resolution from
                                        // the file instead.
                                        if (ds.CycleResolution != temp)
                                        {
                                            // 分解能が一致しない
                                            fs.Close();
                                            string errorMessage =
                                                LanguageXmlSettings.getValue("AbsoluteDataEditWindowErrorAbsDataReadResolveUnmach");
                                            // Returning here happens before the second pass clears
                                            // PatternDataList, so the list and graph keep their
                                            // previous contents. The using block still disposes
                                            // the reader.
                                            ShowErrorMessage(errorMessage);
                                            return false;
                                        }
                                    }
                                    else
                                    {
                                        // For a file that is not .csv, CycleResolution simply
                                        // takes the file's value. For example, a column-5 value of
                                        // 4096 replaces whatever resolution row 0 of the log had
                                        // set.
                                        ds.CycleResolution = temp;
                                    }
                                }
                                // i indexes ABS_DATA_CAHRCTOR in DEF-row order, so it advances for
                                // every recognised code. An unrecognised code leaves i unchanged
                                // and shifts nothing.
                                i++;
                                break;
                            case "A001":

                                // ピッチ
                                double bufPr1 = 1.0;
                                string[] tempData1 = data[3].Split('=');
                                if (tempData1.Length == 2)
                                {
                                    if (double.TryParse(tempData1[1], out bufPr1))
                                    {
                                        ABS_DATA_CAHRCTOR[i].precision = bufPr1;
                                    }
                                    // The value is read back from the table rather than kept as
                                    // parsed. If the text after '=' fails to parse, the factor
                                    // falls back to the previously stored precision and not to
                                    // 1.0.
                                    bufPr1 = ABS_DATA_CAHRCTOR[i].precision;
                                }
                                else
                                {
                                    ABS_DATA_CAHRCTOR[i].precision = 0.0;
                                }

                                // データ
                                double tempDouble;
                                if (double.TryParse(data[5], out tempDouble))
                                {
                                    // The encoder resolution is the raw column-5 value scaled by
                                    // this row's precision factor. For example, 2500 with "=0.1"
                                    // gives 250.
                                    ds.EncoderResolution = tempDouble * bufPr1;
                                }
                                i++;
                                break;
                            // The stop-position row records its precision in the table but does
                            // not apply it: MarkerStandardStroke receives the raw integer from
                            // column 5.
                            case "A002":

                                // 停止位置
                                double bufPr2 = 1.0;
                                string[] tempData2 = data[3].Split('=');
                                if (tempData2.Length == 2)
                                {
                                    if (double.TryParse(tempData2[1], out bufPr2))
                                    {
                                        ABS_DATA_CAHRCTOR[i].precision = bufPr2;
                                    }
                                }
                                else
                                {
                                    ABS_DATA_CAHRCTOR[i].precision = 0.0;
                                }

                                // データ
                                int temp02;
                                // A non-integer value here leaves MarkerStandardStroke unchanged,
                                // while i still advances so the following codes keep their table
                                // slots.
                                if (int.TryParse(data[5], out temp02))
                                {
                                    ds.MarkerStandardStroke = temp02;
                                }
                                i++;
                                break;
                            case "A003":

                                // 補正範囲
                                double bufPr3 = 1.0;
                                string[] tempData3 = data[3].Split('=');
                                if (tempData3.Length == 2)
                                {
                                    if (double.TryParse(tempData3[1], out bufPr3))
                                    {
                                        ABS_DATA_CAHRCTOR[i].precision = bufPr3;
                                    }
                                    bufPr3 = ABS_DATA_CAHRCTOR[i].precision;
                                }
                                else
                                {
                                    ABS_DATA_CAHRCTOR[i].precision = 0.0;
                                }

                                // データ
                                double tempCorrectRangeValue;
                                // Worked example: a column-5 value of 3600 with a precision entry
                                // "=0.1" gives CorrectRange 360. ReadTauDISCAbsCorrectData later
                                // uses CorrectRange as the upper bound for master positions.
                                if (double.TryParse(data[5], out tempCorrectRangeValue))
                                {
                                    ds.CorrectRange = tempCorrectRangeValue * bufPr3;
                                }
                                i++;
                                break;
                            case "A004":

                                // 開始オフセット
                                double bufPr4 = 1.0;
                                string[] tempData4 = data[3].Split('=');
                                if (tempData4.Length == 2)
                                {
                                    if (double.TryParse(tempData4[1], out bufPr4))
                                    {
                                        ABS_DATA_CAHRCTOR[i].precision = bufPr4;
                                    }
                                }
                                else
                                {
                                    ABS_DATA_CAHRCTOR[i].precision = 0.0;
                                }

                                // データ
                                int temp4;
                                // As with A002, the precision is stored but not applied, and
                                // StartingOffset takes the raw integer.
                                if (int.TryParse(data[5], out temp4))
                                {
                                    ds.StartingOffset = temp4;
                                }
                                i++;
                                break;
                            case "A005":

                                // ダイヤルゲージ位置MIN
                                double bufPr5 = 1.0;
                                string[] tempData5 = data[3].Split('=');
                                if (tempData5.Length == 2)
                                {
                                    if (double.TryParse(tempData5[1], out bufPr5))
                                    {
                                        ABS_DATA_CAHRCTOR[i].precision = bufPr5;
                                    }
                                    // For A005 and A006 there is no else branch, so a precision
                                    // entry without '=' keeps its old value and is still used as
                                    // the scale factor.
                                    bufPr5 = ABS_DATA_CAHRCTOR[i].precision;
                                }

                                // データ
                                double tempMin;
                                // The A005 and A006 limits are scaled by the row's precision and
                                // not by CommandUnit, unlike the XML and log readers. They replace
                                // any earlier MinPosition and MaxPosition and become the starting
                                // limits that the POINT pass widens.
                                if (double.TryParse(data[5], out tempMin))
                                {
                                    ds.MinPosition = tempMin * bufPr5;
                                }
                                i++;
                                break;
                            case "A006":

                                // ダイヤルゲージ位置MAX
                                double bufPr6 = 1.0;
                                string[] tempData6 = data[3].Split('=');
                                if (tempData6.Length == 2)
                                {
                                    if (double.TryParse(tempData6[1], out bufPr6))
                                    {
                                        ABS_DATA_CAHRCTOR[i].precision = bufPr6;
                                    }
                                    bufPr6 = ABS_DATA_CAHRCTOR[i].precision;
                                }

                                // データ
                                double tempMax;
                                if (double.TryParse(data[5], out tempMax))
                                {
                                    ds.MaxPosition = tempMax * bufPr6;

                                }
                                i++;
                                break;

                            case "A015":

                                // 検出位置点数
                                double bufPr15 = 1.0;
                                // Only the precision entry of this code is recorded; its column-5
                                // value is not read.
                                string[] tempData15 = data[3].Split('=');
                                if (tempData15.Length == 2)
                                {
                                    if (double.TryParse(tempData15[1], out bufPr15))
                                    {
                                        ABS_DATA_CAHRCTOR[i].precision = bufPr15;
                                    }
                                }
                                else
                                {
                                    ABS_DATA_CAHRCTOR[i].precision = 0.0;
                                }
                                i++;
                                break;

                            case "A007":
                            case "A008":
                            case "A009":
                            case "A010":
                            case "A011":
                            case "A012":
                            case "A013":
                            case "A014":
                            case "A016":
                            case "A017":
                            case "A018":
                                // These codes carry no data that this window uses; only their
                                // table slot is reset.
                                this.ABS_DATA_CAHRCTOR[i].unit = "";
                                // These codes are the only ones that clear unit. The recognised
                                // data codes above leave unit as it was.
                                this.ABS_DATA_CAHRCTOR[i].precision = 0;
                                i++;
                                break;
                        }
                    }
                    fs.Close();
                }

                desLog.LogWrite("ReadAbsoluteCorrectData DEF READ END");

                //--- データの初期化 ---//
                this.newFreeCurve();
                // Clearing happens only after the DEF pass has succeeded, so a resolution mismatch
                // or an exception in that pass keeps the old point list.
                ds.PatternDataList.Clear();

                desLog.LogWrite("ReadAbsoluteCorrectData POINT READ START");

                //--- ファイル読み込み ---//
                using (var fs = new StreamReader(filePath, Encoding.GetEncoding(encode)))
                {
                    // A new i counts POINT rows in this second pass and indexes PatternDataList,
                    // which was just emptied.
                    int i = 0;
                    string oldMasterPosition = String.Empty;
                    // The limits are collected in locals and written back only after the whole
                    // file has been read. An early return on a duplicate position therefore leaves
                    // MaxPosition and MinPosition as set by the DEF pass.
                    double tempPosMax = ds.MaxPosition;
                    double tempPosMin = ds.MinPosition;

                    string one_line_data;
                    while ((one_line_data = fs.ReadLine()) != null)
                    {
                        string[] data = one_line_data.Split(',');
                        // The second pass handles only rows whose first column is POINT. DEF rows
                        // and any other rows are passed over.
                        switch (data[0])
                        {
                            case "POINT":

                                // MAX,MIN設定
                                double tempValue;
                                // Limits widen from the slave position in column 2. A slave value
                                // that does not parse changes no limit, but its point is still
                                // added below.
                                if (double.TryParse(data[2], out tempValue))
                                {
                                    // The else-if means one value can widen only one side. Later
                                    // points compare against the already rounded tempPosMax, so
                                    // 123.4 followed by 125 keeps 130.
                                    if (tempValue > tempPosMax)
                                    {
                                        // Rounds the new upper limit up to the next multiple of 10
                                        // so the graph axis gets a margin. For example, 123.4 →
                                        // Ceiling 124 → 124/10 = 12 → remainder 4, so 13 → 130. An
                                        // exact 120 stays 120.
                                        int temp = (int)Math.Ceiling(tempValue);
                                        int temp1 = temp / 10;
                                        if (Math.Abs(temp % 10) > 0)
                                        {
                                            temp1 = temp1 + 1;
                                        }
                                        temp1 = temp1 * 10;
                                        tempPosMax = (double)(temp1);
                                    }
                                    else if (tempValue < tempPosMin)
                                    {
                                        // Integer division truncates toward zero, so for negatives
                                        // the quotient is already the upper step and the extra
                                        // decrement moves it down. For example, -123.4 → Floor
                                        // -124 → -124/10 = -12 → remainder -4, Abs > 0, so -13 →
                                        // -130, and -120.5 → Floor -121 → -130. Without Math.Abs
                                        // a negative remainder would never trigger the step.
                                        int temp = (int)Math.Floor(tempValue);
                                        int temp1 = temp / 10;
                                        if (Math.Abs(temp % 10) > 0)
                                        {
                                            temp1 = temp1 - 1;
                                        }
                                        temp1 = temp1 * 10;
                                        tempPosMin = (double)(temp1);
                                    }
                                }

                                // PatternDataの生成・追加
                                SetFreeCurvePatternDataSet.PatternData data2 = new SetFreeCurvePatternDataSet.PatternData(ds, INTERPOLATION_SETTING.InterpolationCandidate);
                                // Like readCurveNodeList, each pass adds one item and then fills
                                // it through index i, which matches the position of the new item.
                                ds.PatternDataList.Add(data2);

                                // データ加工
                                ds.PatternDataList[i].SetMasterPosition(data[1]);
                                // Here the slave position goes through SetSlavePosition, while
                                // readCurveNodeList and the workbook reader assign the
                                // SlavePosition property instead.
                                ds.PatternDataList[i].SetSlavePosition(data[2]);
                                // An empty contact-point column is stored as "0".
                                if (string.IsNullOrEmpty(data[3])) data[3] = "0"; // [3]が空文字列の場合、nullになるため値をセットしておく
                                ds.PatternDataList[i].ContactPoints = data[3];
                                // Column 4 is converted with the candidate list and InitIndex as
                                // inputs. A POINT row with fewer than five columns throws at this
                                // point and is reported by the outer catch as a read error.
                                ds.PatternDataList[i].InterpolationType = SetFreeCurvePatternDataSet.ConvertInterpolationType(data[4],
                                    INTERPOLATION_SETTING.InterpolationCandidate, INTERPOLATION_SETTING.InitIndex);
                                // Duplicates are found only between neighbouring rows. Because the
                                // file order is kept, a repeated position that is not adjacent to
                                // its twin is not rejected. The first row compares against
                                // String.Empty, so it passes unless its MasterPosition is empty.
                                if (oldMasterPosition == ds.PatternDataList[i].MasterPosition)
                                {
                                    // The early return leaves PatternDataList holding every row up
                                    // to and including the duplicate, and the graph is not
                                    // redrawn.
                                    ShowDuplicateCorrectionPosErrorMessage();
                                    return false;
                                }
                                oldMasterPosition = ds.PatternDataList[i].MasterPosition;
                                i++;
                                break;
                        }
                    }

                    fs.Close();

                    // MAX,MIN設定
                    ds.MaxPosition = tempPosMax;
                    // The widened limits are written back here only after all rows are read. For
                    // example, DEF limits of -100 and 100 with slave values up to 123.4 end as
                    // -100 and 130.
                    ds.MinPosition = tempPosMin;
                }

                // The file must hold between 1 and PointDataSize points; anything else is reported
                // as a read error.
                if (ds.PatternDataList.Count == 0)
                {
                    // An empty list means no POINT row was found, even if the DEF rows were read
                    // and their settings already changed ds.
                    ShowApcDataFileReadErrorMessage();
                    return false;
                }
                else if (ds.PatternDataList.Count > ds.PointDataSize)
                {
                    // An oversized point list is rejected only after all its points are already in
                    // PatternDataList and the limits have been widened.
                    ShowApcDataFileReadErrorMessage();
                    return false;
                }

                desLog.LogWrite("ReadAbsoluteCorrectData POINT READ END");

                desLog.LogWrite("ReadAbsoluteCorrectData DRAW_GRAPH START");

                //--- グラフの描画 ---//
                this.SetPointGraph();
                graphPanel.Draw();

                desLog.LogWrite("ReadAbsoluteCorrectData DRAW_GRAPH END");

                desLog.Flush();
            }
            catch
            {
                // Any exception in either pass, such as a short row, a bad encoding or an I/O
                // error, ends up here. Changes already made to ds and PatternDataList are kept.
                this.ShowApcDataFileReadErrorMessage();
                return false;
            }
            // True is returned only after both passes, the point-count checks and the graph
            // drawing have all succeeded.
            return true;

        }

        /// <summary>
        /// TAUDISC絶対位置補正データ(.csvファイル)を読み込む
        /// </summary>
        /// <param name="filePath">絶対位置補正データファイルのフルパス</param>
        /// <returns>異常があればfalseを戻す</returns>
        private bool ReadTauDISCAbsCorrectData(string filePath)
        {
            // The COM handles are declared outside the try block so that the finally block can
            // release whichever ones are still held on every exit path.
            ExcelUtility excelUtility = null;
            object excelWorkbook = null;
            object xlsSheets = null;
            object xlsSheet = null;
            object xlsRange = null;
            object xlsMasterCell = null;
            object xlsCell = null;



            
            #region Excelファイル読込み

            try
            {
                // If the constructor throws, excelUtility stays null and the finally block skips
                // all cleanup.
                excelUtility = new ExcelUtility(false);
                excelUtility.DisplayAlerts = false;
                // Alerts are turned off before the workbook opens, so Excel does not stop on its
                // own dialogs while the file is read.
                excelWorkbook = excelUtility.OpenFile(filePath);

                ApcDataCreateFile.FileCheck checkRef;
                checkRef = this.apcDataCreate_
                    .XlsTauDisc
                    .FileCheckReference;

                xlsSheets = excelUtility.GetWorksheets(excelWorkbook);
                xlsSheet = excelUtility.GetSheet(xlsSheets, checkRef.SheetName);
                // xlsRange is kept until the finally block; only the sheet is released after the
                // check.
                xlsRange = excelUtility.GetRange(xlsSheet, checkRef.CellPosition);
                // The workbook is accepted only if the check cell holds the configured marker
                // text.
                if ((string)excelUtility.GetCellText(xlsRange) != checkRef.CheckValue)
                {
                    // This return, like the other early returns inside the try block, still runs
                    // the finally block, so Excel is quit on the way out.
                    ShowNotAbsDataMessage();
                    return false;
                }
                // xlsSheet is reused for each sheet in turn and released before the next fetch.
                // The finally block releases whichever sheet was fetched last.
                excelUtility.ReleaseComObject(xlsSheet);

              

                #region レゾリューション取得
                ApcDataCreateFile.EncoderResolution encoderReference;
                encoderReference = this.apcDataCreate_
                    .XlsTauDisc
                    .EncoderResolutionReference;

                xlsSheet = excelUtility.GetSheet(xlsSheets, encoderReference.SheetName);

                int encRes = 0;
                // A resolution that is missing or out of range does not stop the import.
                // MarkerStandardStroke is set to 0, and the message at the end of the method lists
                // the field.
                bool encResApply
                    = this.ReadEncoderResolution(excelUtility, xlsSheet, out encRes);
                excelUtility.ReleaseComObject(xlsSheet);
                // The resolution is written before the serial number and the point columns are
                // read, so it stays changed even if a later step returns false.
                this.ds.MarkerStandardStroke = encRes;

                #endregion

                #region シリアル番号取得

                ApcDataCreateFile.SheetAndCellReference serialRef;
                serialRef = this.apcDataCreate_
                    .XlsTauDisc
                    .SerialNumberCell;

                xlsSheet = excelUtility.GetSheet(xlsSheets, serialRef.SheetName);

                string serialNo = string.Empty;
                bool isReadSerialNo
                    = this.ReadSerialNumber(excelUtility, xlsSheet, out serialNo);
                excelUtility.ReleaseComObject(xlsSheet);

                // serialApply starts false, so a missing serial number is reported in the final
                // message instead of stopping the import.
                bool serialApply = false;

                if (isReadSerialNo)
                {
                    // serialApply stays false when the cell is empty, so an empty serial number is
                    // also reported as an invalid value.
                    serialApply = this.vm_.UpdateSerialNumber(serialNo);
                }
                #endregion

                #region マスター指令値取得

                ApcDataCreateFile.SheetAndCellReference masterRef;
                masterRef = this.apcDataCreate_
                    .XlsTauDisc
                    .MasterPosDataCell;

                xlsSheet = excelUtility.GetSheet(xlsSheets, masterRef.SheetName);

                string masterColCellPos = masterRef.CellPosition;
                string masterColmn = "";
                int masterRoww = -1;
                // SplitExcelPos returns its parts through out parameters, and the loop below
                // rebuilds addresses as column text followed by row number. With column "B" and
                // row 5 it reads B5, B6 and so on.
                ExcelUtility.SplitExcelPos(masterColCellPos, out masterColmn, out masterRoww);

                // An empty column or a row of -1 from the split means the configured address was
                // unusable, and the import stops with a read error.
                if (masterColmn == "" || masterRoww == -1)
                {
                    ShowApcDataFileReadErrorMessage();
                    return false;
                }

                //マスター指令値列を読込む
                List<string> masterColValues = new List<string>();
                // The column ends at the first cell whose value is null or at the first numeric
                // value above CorrectRange, whichever comes first.
                while (true)
                {
                    string cellPos = masterColmn + masterRoww.ToString();

                    // The previous cell is released before the next one is fetched. The last cell
                    // is released in the finally block.
                    excelUtility.ReleaseComObject(xlsMasterCell);
                    xlsMasterCell = excelUtility.GetRange(xlsSheet, cellPos);
                    object cellVal = excelUtility.GetCellValue(xlsMasterCell);
                    if (cellVal == null)
                    {
                        break;
                    }
                    // The cell value object is released once it has served as the end-of-column
                    // test; the text is then read from the range itself.
                    excelUtility.ReleaseComObject(cellVal);

                    string cellTxt = (string)excelUtility.GetCellText(xlsMasterCell);
                    double tmpVal = 0.0d;
                    // Only an upper bound applies: every value at or below CorrectRange passes,
                    // negative values included, so a value equal to CorrectRange is kept.
                    // Non-numeric text is stored as "0.0" and never ends the column.
                    if (double.TryParse(cellTxt, out tmpVal))
                    {
                        //※補正位置は補正範囲（正/負方向）以内。
                        if (!(tmpVal <= this.ds.CorrectRange))
                        {
                            break;
                        }
                        // The original cell text is stored, not the parsed double, so the point
                        // takes the value exactly as the cell shows it.
                        masterColValues.Add(cellTxt);
                    }
                    else
                    {
                        masterColValues.Add("0.0");
                    }
                    ++masterRoww;
                }
                excelUtility.ReleaseComObject(xlsSheet);

                #endregion


                #region スレーブ指令値取得

                ApcDataCreateFile.SheetAndCellReference slaveRef;
                slaveRef = this.apcDataCreate_
                    .XlsTauDisc
                    .ApcDataCell;

                xlsSheet = excelUtility.GetSheet(xlsSheets, slaveRef.SheetName);

                string slaveColCellPos = slaveRef.CellPosition;
                string slaveColmn = "";
                int slaveRoww = -1;
                // The slave column uses its own configured sheet and start cell, split and checked
                // in the same way as the master column.
                ExcelUtility.SplitExcelPos(slaveColCellPos, out slaveColmn, out slaveRoww);

                if (slaveColmn == "" || slaveRoww == -1)
                {
                    ShowApcDataFileReadErrorMessage();
                    return false;
                }

                //マスター指令値の個数まで、スレーブ指令値を格納する
                List<string> slaveColValues = new List<string>();
                while (true)
                {
                    string cellPos = slaveColmn + slaveRoww.ToString();

                    // As in the master loop, the previous cell is released before the next one is
                    // fetched, and the last cell stays for the finally block.
                    excelUtility.ReleaseComObject(xlsCell);
                    xlsCell = excelUtility.GetRange(xlsSheet, cellPos);
                    object cellVal = excelUtility.GetCellValue(xlsCell);
                    if (cellVal == null)
                    {
                        break;
                    }
                    excelUtility.ReleaseComObject(cellVal);

                    string cellTxt = (string)excelUtility.GetCellText(xlsCell);
                    double tmpVal = 0.0d;
                    if (double.TryParse(cellTxt, out tmpVal))
                    {
                        // Slave text is kept only after it parses as a number; otherwise "0.0"
                        // takes its place so the slave list stays aligned with the master list.
                        slaveColValues.Add(cellTxt);
                    }
                    else
                    {
                        slaveColValues.Add("0.0");
                    }
                    // Slave values are read only as far as the number of master rows, so the two
                    // lists line up by index. An empty slave cell ends the loop early, and the
                    // count check below reports that as a read error.
                    if (masterColValues.Count == slaveColValues.Count)
                    {
                        break;
                    }
                    ++slaveRoww;
                }
                // If both columns are empty at their first cell, both counts are 0. The checks
                // then pass and the import goes on with an empty point list.
                if (masterColValues.Count != slaveColValues.Count)
                {
                    ShowApcDataFileReadErrorMessage();
                    return false;
                }
                // The size limit is checked before PatternDataList is cleared, so a file with too
                // many points leaves the existing points untouched.
                if (masterColValues.Count > this.ds.PointDataSize)
                {
                    ShowApcDataFileReadErrorMessage();
                    return false;
                }
                excelUtility.ReleaseComObject(xlsSheet);

                #endregion



                #region PatternDataList更新（描画データ）

                //--- データの初期化 ---//
                this.ds.PatternDataList.Clear();

                // oldMasterPosition starts empty, so the first point is compared with the empty
                // string and is rejected only if its MasterPosition is empty.
                string oldMasterPosition = string.Empty;
                for (int i = 0; i < masterColValues.Count; i++)
                {
                    //一時的に読込んで保持していた、マスター・スレーブ指令値
                    string mValue = masterColValues[i];
                    string sValue = slaveColValues[i];
                    double tempValue;
                    // Only slave values that parse widen the limits. Because the slave list holds
                    // only parsed text or "0.0", every value reaches this test.
                    if (double.TryParse(sValue, out tempValue))
                    {
                        #region 最大値と最小値の変更を試す
                        if (tempValue > this.ds.MaxPosition)
                        {
                            // Same round-up-to-10 as the text-file reader, applied directly to
                            // ds.MaxPosition, so later points compare against the widened limit.
                            // Here the remainder test has no Math.Abs, so a negative value above
                            // the current maximum does not get the extra step. For example, -3.5 →
                            // Ceiling -3 → -3/10 = 0 → remainder -3 fails the test → 0.
                            int temp = (int)Math.Ceiling(tempValue);
                            int temp1 = temp / 10;
                            if (temp % 10 > 0) temp1++;
                            temp1 *= 10;
                            ds.MaxPosition = (double)(temp1);
                        }
                        else if (tempValue < this.ds.MinPosition)
                        {
                            // Rounds down to a multiple of 10. For example, -57.2 → -58 → -5 →
                            // remainder -8, so -6 → -60.
                            int temp = (int)Math.Floor(tempValue);
                            int temp1 = temp / 10;
                            if (Math.Abs(temp % 10) > 0) temp1--;
                            temp1 *= 10;
                            this.ds.MinPosition = (double)(temp1);
                        }
                        #endregion
                    }

                    // PatternDataの生成・追加
                    var data = new SetFreeCurvePatternDataSet.PatternData(
                        this.ds, this.INTERPOLATION_SETTING.InterpolationCandidate
                    );
                    // The new item is added before its fields are set, so PatternDataList[i]
                    // refers to it because the list was cleared above.
                    this.ds.PatternDataList.Add(data);

                    // データ加工
                    this.ds.PatternDataList[i].SetMasterPosition(mValue);
                    // Slave text goes in through the property, and contact points are left empty,
                    // whereas the text-file reader stores "0" for an empty contact-point column.
                    this.ds.PatternDataList[i].SlavePosition = sValue;
                    this.ds.PatternDataList[i].ContactPoints = "";
                    // Workbook points have no interpolation column, so each one gets the type that
                    // the fixed code "1" converts to.
                    this.ds.PatternDataList[i].InterpolationType =
                        SetFreeCurvePatternDataSet.ConvertInterpolationType(
                            "1",
                            this.INTERPOLATION_SETTING.InterpolationCandidate,
                            this.INTERPOLATION_SETTING.InitIndex
                        );

                    //マスター指令値の重複チェック
                    if (oldMasterPosition == ds.PatternDataList[i].MasterPosition)
                    {
                        // Everything changed earlier stays as it is on this return:
                        // MarkerStandardStroke, the UpdateSerialNumber call, the widened limits
                        // and the partial point list. Only the graph is left unredrawn.
                        ShowDuplicateCorrectionPosErrorMessage();
                        return false;
                    }
                    oldMasterPosition = ds.PatternDataList[i].MasterPosition;
                }

                #endregion


                #region UI反映
                //MasterSettingUnitに[mm],角度  
                this.ds.MasterSettingUnit = "[" + this.ds.CorrectRangeUnit + "]";
                //ラベル表記更新
                xScale.Label = LABEL_CORRECT_RANGE + ds.MasterSettingUnit;

                //--- グラフの描画 ---//
                this.SetPointGraph();
                // MasterSettingUnit wraps CorrectRangeUnit in brackets, so "mm" becomes "[mm]" on
                // the x-axis label. The graph is drawn before any warning, so the imported points
                // show even when a field is reported as invalid.
                graphPanel.Draw();

                #endregion


                //不正なコントロール値判定
                if (!encResApply || !serialApply)
                {
                    // When both the resolution and the serial number fail, the two captions are
                    // joined by a newline and inserted into a single formatted message.
                    string errLog = string.Empty;
                    if (!encResApply)
                    {
                        //エンコーダPULSE数の編集項目
                        errLog = LanguageXmlSettings.getValue("settings.common_encoderPulseNum");
                    }

                    if (!serialApply)
                    {
                        if (!string.IsNullOrEmpty(errLog))
                        {
                            errLog += System.Environment.NewLine;
                        }

                        //シリアル番号の編集項目
                        errLog += LanguageXmlSettings.getValue("userParameterWindowSerialNumberCaption");
                    }

                    //<エンコーダPULSE数></シリアル番号>(規定内に無い)値が取り込まれています。
                    string msg = string.Format(
                        LanguageXmlSettings.getValue("AbsoluteDataEditWindowReadInvalidError"),
                        errLog
                    );
                    // This warning does not change the outcome: the method still returns true
                    // after showing it.
                    this.ShowDelayMessage(msg,
                        MessageBoxButton.OK,
                        MessageBoxImage.Hand);
                }

            }
            catch
            {
                // Any COM or conversion exception is reported as a read error, and the finally
                // block still releases the COM objects and quits Excel.
                this.ShowApcDataFileReadErrorMessage();
                return false;
            }
            finally
            {
                //EXCEL解放
                if (excelUtility != null)
                {
                    // The release calls run in the same order on every path, and Quit comes last,
                    // after all the held objects have been released.
                    excelUtility.ReleaseComObject(excelWorkbook);
                    excelUtility.ReleaseComObject(xlsSheets);
                    excelUtility.ReleaseComObject(xlsSheet);
                    excelUtility.ReleaseComObject(xlsRange);
                    excelUtility.ReleaseComObject(xlsMasterCell);
                    excelUtility.ReleaseComObject(xlsCell);
                    excelUtility.Quit();
                }
            }
            #endregion
            // True is returned even when the resolution or the serial number could not be applied,
            // since those are only reported by message.
            return true;
        }
     
        /// <summary>
        /// The caller must pass the sheet named by EncoderResolutionReference.SheetName, because
        /// the cell addresses read here come from that same reference and are applied to the given
        /// sheet.
        /// </summary>
        private bool ReadEncoderResolution(ExcelUtility excelUtl, object xlsSheet, out int encoderResolutionValue)
        {
            ApcDataCreateFile.EncoderResolution encoderExcelReference
                = this.apcDataCreate_.XlsTauDisc.EncoderResolutionReference;
            object encoderRange = excelUtl.GetRange(xlsSheet, encoderExcelReference.CellPosition);
            // 値取得(String)
            string encoderValueStr = excelUtl.GetCellText(encoderRange) as string;
            // The range is released right after its text is read, and the auxiliary cell below is
            // fetched as a new range.
            excelUtl.ReleaseComObject(encoderRange);

            // 空の場合は、補助セル取得
            if (String.IsNullOrEmpty(encoderValueStr))
            {
                // 補助セル取得
                encoderRange = excelUtl.GetRange(xlsSheet, encoderExcelReference.AuxiliaryCellPosition);
                // When the value cell is empty, the formula is read instead of the displayed text,
                // because the digits come from the formula itself.
                string auxiliaryFormula = excelUtl.GetCellFormula(encoderRange) as string;
                excelUtl.ReleaseComObject(encoderRange);
                if (String.IsNullOrEmpty(auxiliaryFormula))
                {
                    encoderResolutionValue = 0;
                    return false;
                }
                encoderValueStr = string.Empty;
                // When the value cell is empty, the resolution is taken from the auxiliary cell's
                // formula: the digits between the leading '=' and the first '/'. For example,
                // "=2048/4" gives "2048". A formula like "=/4" gives an empty string, which the
                // length check below rejects.
                Match match = Regex.Match(auxiliaryFormula, "=[0-9]*/");
                // The pattern is not anchored and needs digits directly between '=' and '/'.
                // "=A1/4" and "=2048*2/4" both fail to match and return false with 0.
                if (!match.Success)
                {
                    encoderResolutionValue = 0;
                    return false;
                }
                string matchStr = match.Value;
                // Substring drops the leading '=' and the trailing '/', keeping only the digits
                // between them.
                encoderValueStr = matchStr.Substring(1, matchStr.Length - 2);
            }

            // 範囲、フォーマットチェック
            int encoderValueInt = 0;
            // The value must be non-empty, parse as an invariant-culture integer, and lie in the
            // range MarkerStandardStroke accepts. Otherwise 0 is returned with false.
            if (encoderValueStr.Length == 0
                || !Int32.TryParse(
                    encoderValueStr, NumberStyles.Number, CultureInfo.InvariantCulture, out encoderValueInt)
                || !this.ds.IsInRangeMarkerStandardStroke(encoderValueInt))
            {
                // NumberStyles.Number lets thousands separators through, so "2,048" parses as 2048
                // before the range check. A value outside MarkerStandardStroke's range returns 0
                // with false.
                encoderResolutionValue = 0;
                return false;
            }
            else
            {
                // The out value is set on every path, either to 0 on failure or to the checked
                // value here.
                encoderResolutionValue = encoderValueInt;
            }
            return true;
        }
        /// <summary>
        /// Looks up its cell through apcDataCreate_.XlsTauDisc.SerialNumberCell on the sheet passed
        /// in, which the caller fetches by the same reference's SheetName.
        /// </summary>
        private bool ReadSerialNumber(ExcelUtility excelUtl, object xlsSheet, out string serialNumber)
        {
            // The out parameter is set to empty first, so callers get empty text whenever false is
            // returned.
            serialNumber = string.Empty;
            ApcDataCreateFile.SheetAndCellReference serialNoRef
                = this.apcDataCreate_.XlsTauDisc.SerialNumberCell;

            object serialNoRange
                = excelUtl.GetRange(xlsSheet, serialNoRef.CellPosition);
            // 値取得(String)
            string serialNoValue = excelUtl.GetCellText(serialNoRange) as string;
            // The range is released before the text is checked, so neither return path keeps a COM
            // reference.
            excelUtl.ReleaseComObject(serialNoRange);
            if (string.IsNullOrEmpty(serialNoValue))
            {
                // An empty cell is treated as no serial number; any non-empty text is returned
                // without further checks.
                return false;
            }
            else
            {
                // Surrounding spaces and any other characters are passed through unchanged;
                // checking the text is left to UpdateSerialNumber in the caller.
                serialNumber = serialNoValue;
            }
            return true;
        }

        /// <summary>基準機絶対位置補正DATAファイルを読み込む</summary>
        private bool ReadStdFile()
        {
            // ファイルパス取得
            string machineDataDir = GlobalVariableSet.getMergedSTDRelativePath(GlobalVariableSet.getDataVersion());

            // ファイル名を取得
            string fileName = ResourceUtility.GetFileName(
                ResourceUtility.FileName.Setting,
                this.currentDeviceSeries,
                ResourceUtility.ConvFunctionString(this.getFunction()),
                ResourceUtility.FileType.STD_AbsolutePositionCorrectData,
                ResourceUtility.MOTORCLS_ALL,
                string.Empty,  // 実行順　＝　なし        
                true       // 安全認証用DATA版 ＝ あり
            );

            // 読込むファイルが格納されているフォルダ + ファイル名
            string readFile = System.IO.Path.Combine(machineDataDir, fileName);

            // The returned bool comes straight from ReadAbsoluteCorrectDataStd; this method adds
            // no checks of its own. The path is the merged standard-data folder for the current
            // data version, combined with a name built for the current device series and function,
            // all motor classes, no run order, and the safety-certified data variant.
            return ReadAbsoluteCorrectDataStd(readFile);
        }

    }
}
