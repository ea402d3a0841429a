/*
 * Sets up the correction-pattern window and loads its point data. OnInitialized reads the settings
 * files and a generation-info file, then wires controls, menus and events and binds settings for
 * the start mode; any failure clears IsDirty and closes the window. WindowBase_Loaded runs
 * afterwards: it fixes the tab heights, then either opens the file in filePath with a reader
 * chosen by its type or applies default slider positions, and finally refreshes the display
 * strings and queues a redraw. ReadAbsoluteCorrectDataStd reads one comma-separated file twice.
 * The first pass uses DEF rows to fill ranges and the shared ABS_DATA_CAHRCTOR table; the second
 * uses POINT rows to rebuild ds.PatternDataList.
 */
using System;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.IO;

using ZalroRo.Common.Graph;
using ZalroRo.Common.Graph.Lib;
using ZalroRo.Application.Data;
using ZalroRo.Application.Data.Files;
using ZalroRo.Application.Xml;
using ZalroRo.Application.Windows.ViewModel;

namespace ZalroRo.Application.Windows
{
    /// <summary>
    /// 01_絶対位置補正データ-SetFreeCurvePatternWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class SetFreeCurvePatternWindow : WindowBase
    {
        /// <summary>
        /// 絶対位置情報ファイル値取得処理
        /// </summary>
        /// <param name="stdFilePath">絶対位置情報ファイルパス</param>
        /// <returns>[ true ]正常 [ false ]ファイル読込異常</returns>
        /// <remarks></remarks>
        private bool ReadAbsoluteCorrectDataStd(string stdFilePath)
        {
            // retVal is false on every early exit and is set to true only after both passes and
            // the graph redraw have finished.
            bool retVal = false;

            // ファイルパスがnullならエラー
            if (string.IsNullOrEmpty(stdFilePath))
            {
                ShowErrorMessage(SETTING_FILE_ERROR);
                return retVal;
            }

            // A missing file gets the same message as an empty path, so callers cannot tell the
            // two apart.
            if (!File.Exists(stdFilePath))
            {
                ShowErrorMessage(SETTING_FILE_ERROR);
                return retVal;
            }

            try
            {

                // The first pass decodes the file with an encoding name that GetOldEncoding
                // derives from the CSV_ENCODING global. Encoding.GetEncoding throws on a name it
                // does not know, and that exception lands in the catch below as a read error.
                string enc = LanguageXmlSettings.GetOldEncoding(gvs.GetValue(GlobalVariableSet.GlobalKeys.CSV_ENCODING) as string);
                using (StreamReader stdFile = new StreamReader(stdFilePath, System.Text.Encoding.GetEncoding(enc)))
                {
                    string readLine;
                    // Each recognised DEF code advances this counter by one, so the Nth recognised
                    // row writes ABS_DATA_CAHRCTOR[N]. Row order in the file therefore decides
                    // which table entry each code uses. A DEF row whose code is in none of the
                    // lists below leaves the counter unchanged.
                    int charctorDataCnt = 0;

                    while ((readLine = stdFile.ReadLine()) != null)
                    {
                        // Splitting is plain comma splitting with no quote handling. Rows A000 to
                        // A006 read fields up to index 7 and the other codes up to index 6, so a
                        // shorter row throws IndexOutOfRangeException, which the catch reports as
                        // a read error.
                        string[] line = readLine.Split(',');

                        // This pass looks only at DEF rows; it skips POINT rows, which the second
                        // pass reads.
                        if (line[0] == "DEF")
                        {
                            if (line[1] == "A000")
                            {
                                // The locals start from the current ds values because the helper
                                // assigns a value, minimum or maximum only when its field parses.
                                // A field that does not parse therefore keeps its previous value.
                                int cycleResolution = ds.CycleResolution;
                                int settingResolutionMin = ds.SettingResolutionMin;
                                int settingResolutionMax = ds.SettingResolutionMax;

                                ReadAbsoluteCorrectDataTypeInt(line, charctorDataCnt, ref cycleResolution, ref settingResolutionMin, ref settingResolutionMax);

                                ds.CycleResolution = cycleResolution;
                                ds.SettingResolutionMin = settingResolutionMin;
                                ds.SettingResolutionMax = settingResolutionMax;

                                // Column 7 is stored as raw text with no parsing.
                                ds.SettingResolutionVisibility = line[7];
                                // The helper has just written column 6 into the table entry, so
                                // this text is the translation of that column.
                                ds.SettingResolutionText = ZalroRo.Application.Xml.LanguageXmlSettings.getTranslatedValue(ABS_DATA_CAHRCTOR[charctorDataCnt].Explanation);
                                charctorDataCnt++;
                            }
                            if (line[1] == "A001")
                            {
                                double encoderResolution = ds.EncoderResolution;
                                double encoderResolutionMin = ds.EncoderResolutionMin;
                                double encoderResolutionMax = ds.EncoderResolutionMax;

                                ReadAbsoluteCorrectDataTypeDouble(line, charctorDataCnt, ref encoderResolution, ref encoderResolutionMin, ref encoderResolutionMax);

                                ds.EncoderResolution = encoderResolution;
                                ds.EncoderResolutionMin = encoderResolutionMin;
                                ds.EncoderResolutionMax = encoderResolutionMax;

                                // Precision is read back from the table after the double helper
                                // ran. When column 3 has no "=" part, that helper leaves precision
                                // as it was, so the earlier value of this entry is used.
                                ds.EncoderResolutionPrecision = ABS_DATA_CAHRCTOR[charctorDataCnt].precision;
                                ds.EncoderResolutionUnit = ZalroRo.Application.Xml.LanguageXmlSettings.getTranslatedValue(ABS_DATA_CAHRCTOR[charctorDataCnt].unit);

                                ds.EncoderResolutionVisibility = line[7];
                                ds.EncoderResolutionText = ZalroRo.Application.Xml.LanguageXmlSettings.getTranslatedValue(ABS_DATA_CAHRCTOR[charctorDataCnt].Explanation);
                                charctorDataCnt++;
                            }
                            if (line[1] == "A002")
                            {
                                // The int helper stores a precision but never scales these integer
                                // values by it.
                                int markerStdStroke = ds.MarkerStandardStroke;
                                int markerStdStrokeMin = ds.MarkerStandardStrokeMin;
                                int markerStdStrokeMax = ds.MarkerStandardStrokeMax;

                                ReadAbsoluteCorrectDataTypeInt(line, charctorDataCnt, ref markerStdStroke, ref markerStdStrokeMin, ref markerStdStrokeMax);

                                ds.MarkerStandardStroke = markerStdStroke;
                                ds.MarkerStandardStrokeMin = markerStdStrokeMin;
                                ds.MarkerStandardStrokeMax = markerStdStrokeMax;

                                ds.MarkerStandardStrokeUnit = ZalroRo.Application.Xml.LanguageXmlSettings.getTranslatedValue(ABS_DATA_CAHRCTOR[charctorDataCnt].unit);

                                ds.MarkerStandardStrokeVisibility = line[7];
                                ds.MarkerStandardStrokeText = ZalroRo.Application.Xml.LanguageXmlSettings.getTranslatedValue(ABS_DATA_CAHRCTOR[charctorDataCnt].Explanation);
                                charctorDataCnt++;
                            }
                            if (line[1] == "A003")
                            {
                                double correctRange = ds.CorrectRange;
                                double correctRangeMin = ds.CorrectRangeMin;
                                double correctRangeMax = ds.CorrectRangeMax;

                                ReadAbsoluteCorrectDataTypeDouble(line, charctorDataCnt, ref correctRange, ref correctRangeMin, ref correctRangeMax);

                                ds.CorrectRange = correctRange;
                                ds.CorrectRangeMin = correctRangeMin;
                                ds.CorrectRangeMax = correctRangeMax;

                                ds.CorrectRangePrecision = ABS_DATA_CAHRCTOR [charctorDataCnt] .precision;
                                ds.CorrectRangeUnit = ZalroRo.Application.Xml.LanguageXmlSettings.getTranslatedValue(ABS_DATA_CAHRCTOR[charctorDataCnt].unit);

                                ds.CorrectRangeVisibility = line[7];
                                ds.CorrectRangeText = ZalroRo.Application.Xml.LanguageXmlSettings.getTranslatedValue(ABS_DATA_CAHRCTOR[charctorDataCnt].Explanation);
                                charctorDataCnt++;
                            }
                            if (line[1] == "A004")
                            {
                                int startingOffset = ds.StartingOffset;
                                int startingOffsetMin = ds.StartingOffsetMin;
                                int startingOffsetMax = ds.StartingOffsetMax;

                                ReadAbsoluteCorrectDataTypeInt(line, charctorDataCnt, ref startingOffset, ref startingOffsetMin, ref startingOffsetMax);

                                ds.StartingOffset = startingOffset;
                                ds.StartingOffsetMin = startingOffsetMin;
                                ds.StartingOffsetMax = startingOffsetMax;

                                ds.StartingOffsetUnit = ZalroRo.Application.Xml.LanguageXmlSettings.getTranslatedValue(ABS_DATA_CAHRCTOR[charctorDataCnt].unit);

                                ds.StartingOffsetVisibility = line[7];
                                ds.StartingOffsetText = ZalroRo.Application.Xml.LanguageXmlSettings.getTranslatedValue(ABS_DATA_CAHRCTOR[charctorDataCnt].Explanation);
                                charctorDataCnt++;

                            }
                            if (line[1] == "A005")
                            {
                                // Min and max positions set only the range and visibility. They
                                // get no unit or explanation text, although the counter still
                                // advances so later codes use the next table entries.
                                double minPosition = ds.MinPosition;
                                double minPositionMin = ds.MinPositionMin;
                                double minPositionMax = ds.MinPositionMax;

                                ReadAbsoluteCorrectDataTypeDouble(line, charctorDataCnt, ref minPosition, ref minPositionMin, ref minPositionMax);

                                ds.MinPosition = minPosition;
                                ds.MinPositionMin = minPositionMin;
                                ds.MinPositionMax = minPositionMax;

                                ds.MinPositionVisibility = line[7];
                                charctorDataCnt++;

                            }
                            if (line[1] == "A006")
                            {
                                // Values read here are the starting range that the POINT pass
                                // below may widen.
                                double maxPosition = ds.MaxPosition;
                                double maxPositionMin = ds.MaxPositionMin;
                                double maxPositionMax = ds.MaxPositionMax;

                                ReadAbsoluteCorrectDataTypeDouble(line, charctorDataCnt, ref maxPosition, ref maxPositionMin, ref maxPositionMax);

                                ds.MaxPosition = maxPosition;
                                ds.MaxPositionMin = maxPositionMin;
                                ds.MaxPositionMax = maxPositionMax;

                                ds.MaxPositionVisibility = line[7];
                                charctorDataCnt++;

                            }
                            if (line[1] == "A015")
                            {

                                // A015 fills only table metadata and writes no ds value.
                                // double.Parse throws on a precision that is not numeric, which
                                // ends the whole read in the catch.
                                string[] unitPrecision = line[3].Split('=');
                                ABS_DATA_CAHRCTOR[charctorDataCnt].unit = unitPrecision[0];
                                if (unitPrecision.Length == 2)
                                {
                                    ABS_DATA_CAHRCTOR[charctorDataCnt].precision = double.Parse(unitPrecision[1]);
                                }
                                else
                                {
                                    ABS_DATA_CAHRCTOR[charctorDataCnt].precision = 0;
                                }
                                ABS_DATA_CAHRCTOR[charctorDataCnt].Explanation = line[6];
                                charctorDataCnt++;
                            }
                            // These codes carry only an explanation: the unit is cleared and
                            // precision set to 0, and each one still takes its own table entry.
                            if (line[1] == "A007" ||
                                line[1] == "A008" ||
                                line[1] == "A009" ||
                                line[1] == "A010" ||
                                line[1] == "A011" ||
                                line[1] == "A012" ||
                                line[1] == "A013" ||
                                line[1] == "A014" ||
                                line[1] == "A016" ||
                                line[1] == "A017" ||
                                line[1] == "A018")
                            {
                                ABS_DATA_CAHRCTOR[charctorDataCnt].unit = string.Empty;
                                ABS_DATA_CAHRCTOR[charctorDataCnt].precision = 0;
                                ABS_DATA_CAHRCTOR[charctorDataCnt].Explanation = line[6];
                                charctorDataCnt++;
                            }
                        }
                    }
                    stdFile.Close();
                }
                // The free curve is reset and the point list emptied before the second pass, so
                // the list holds only points from this file.
                this.newFreeCurve();
                ds.PatternDataList.Clear();

                // The second pass decodes with a fixed Shift_JIS encoding instead of the
                // configured one used above.
                using (StreamReader stdFile = new StreamReader(stdFilePath, System.Text.Encoding.GetEncoding("Shift_JIS")))
                {
                    int correctDataCount = 0;
                    string readLine;
                    // tmpPos holds the previous row's master position, so only back-to-back
                    // duplicates are caught. For example, master positions 10, 20, 10 pass the
                    // check.
                    string tmpPos = string.Empty;

                    while ((readLine = stdFile.ReadLine()) != null)
                    {
                        string[] line = readLine.Split(',');

                        // POINT columns are: 1 master position, 2 slave position, 3 contact
                        // points, 4 interpolation type.
                        if (line[0] == "POINT")
                        {
                            double positionSupportPos;
                            // A slave position outside the current range widens the range outward
                            // to a multiple of 10. A value that does not parse leaves the range
                            // unchanged, but the point is still added with its raw text.
                            if (double.TryParse(line[2], out positionSupportPos))
                            {
                                if (positionSupportPos > ds.MaxPosition)
                                {
                                    // Example: 23.4 above the maximum gives ceiling 24, quotient 2
                                    // with remainder 4, raised to 3, so MaxPosition becomes 30. A
                                    // value of exactly 40 gives 40.
                                    int iTemp = (int)Math.Ceiling(positionSupportPos);
                                    int quotient = iTemp / 10;
                                    if ((iTemp % 10) > 0)
                                    {
                                        quotient++;
                                    }
                                    quotient *= 10;
                                    ds.MaxPosition = (double)quotient;
                                }
                                else if (positionSupportPos < ds.MinPosition)
                                {
                                    // Integer division truncates toward zero, so a negative
                                    // remainder needs the extra decrement. Example: -23.4 gives
                                    // floor -24, quotient -2, remainder -4, lowered to -3, so
                                    // MinPosition becomes -30. A value of exactly -20 stays -20.
                                    int iTemp = (int)Math.Floor(positionSupportPos);
                                    int quotient = iTemp / 10;
                                    if (Math.Abs(iTemp % 10) > 0)
                                    {
                                        quotient--;
                                    }
                                    quotient *= 10;
                                    ds.MinPosition = (double)quotient;
                                }
                            }

                            SetFreeCurvePatternDataSet.PatternData centerPoint = new SetFreeCurvePatternDataSet.PatternData(ds, INTERPOLATION_SETTING.InterpolationCandidate);

                            ds.PatternDataList.Add(centerPoint);
                            // The list was cleared and each POINT row adds exactly one entry, so
                            // correctDataCount always indexes the entry just added.
                            ds.PatternDataList[correctDataCount].SetMasterPosition(line[1]);
                            ds.PatternDataList[correctDataCount].SlavePosition = line[2];
                            if (string.IsNullOrEmpty(line[3]))
                            {
                                line[3] = "0";//既存データが空文字である場合があるので、その場合は0に変換する
                            }
                            ds.PatternDataList[correctDataCount].ContactPoints = line[3];
                            
                            // The text in column 4 is mapped onto the interpolation candidates,
                            // with InitIndex passed for the mapping.
                            ds.PatternDataList[correctDataCount].InterpolationType = SetFreeCurvePatternDataSet.ConvertInterpolationType(line[4], INTERPOLATION_SETTING.InterpolationCandidate, INTERPOLATION_SETTING.InitIndex);

                            // The comparison uses the MasterPosition property as set by
                            // SetMasterPosition, not the raw column text. On a duplicate the
                            // method returns false and the points read so far stay in the list.
                            if (tmpPos == ds.PatternDataList[correctDataCount].MasterPosition)
                            {
                                ShowDuplicateCorrectionPosErrorMessage();
                                return false;
                            }

                            tmpPos = ds.PatternDataList[correctDataCount].MasterPosition;
                            correctDataCount++;
                        }
                    }
                    stdFile.Close();

                    // 1行も読み込みに成功しなかった場合エラー
                    if (ds.PatternDataList.Count == 0)
                    {
                        // A file with DEF rows but no POINT rows ends here as a settings-file
                        // error.
                        ShowErrorMessage(SETTING_FILE_ERROR);
                        return false;
                    }

                    // The correct-range unit from the DEF pass becomes the bracketed master unit
                    // and the x-axis label suffix. For example, unit mm gives "[mm]".
                    ds.MasterSettingUnit = "[" + ds.CorrectRangeUnit + "]";
                    xScale.Label = LABEL_CORRECT_RANGE + ds.MasterSettingUnit;
                }

                // The graph points are rebuilt from the new list before the panel is redrawn.
                this.SetPointGraph();
                graphPanel.Draw();

                retVal = true;

            }
            catch
            {
                // Every exception from either pass ends here, including parse, index and encoding
                // failures, and is shown as one read-error message.
                ShowApcDataFileReadErrorMessage();
                retVal = false;
            }
            return retVal;
        }

        /// <summary>
        /// Reads one DEF row in this layout: column 3 is "unit=precision", column 4 is "min:max",
        /// column 5 is the value and column 6 is the explanation. For example, "mm=0.01" stores
        /// unit mm and precision 0.01. Column 3 with no "=" stores precision 0.
        /// </summary>
        private void ReadAbsoluteCorrectDataTypeInt(string[] rowInfo, int charctorDataCnt, ref int value, ref int minValue, ref int maxValue)
        {
            string[] unitPrecision = rowInfo[3].Split('=');
            ABS_DATA_CAHRCTOR[charctorDataCnt].unit = unitPrecision[0];

            if (unitPrecision.Length == 2)
            {
                ABS_DATA_CAHRCTOR[charctorDataCnt].precision = double.Parse(unitPrecision[1]);
            }
            else
            {
                ABS_DATA_CAHRCTOR[charctorDataCnt].precision = 0;
            }

            // Column 4 needs a ":"; without one, minMax has a single element and reading minMax[1]
            // throws.
            string[] minMax = rowInfo[4].Split(':');
            int intValue;
            if (int.TryParse(minMax[0], out intValue))
            {
                minValue = intValue;
            }

            if (int.TryParse(minMax[1], out intValue))
            {
                maxValue = intValue;
            }

            if (int.TryParse(rowInfo[5], out intValue))
            {
                value = intValue;
            }

            ABS_DATA_CAHRCTOR[charctorDataCnt].Explanation = rowInfo[6];
        }

        private void ReadAbsoluteCorrectDataTypeDouble(string[] rowInfo, int charctorDataCnt, ref double value, ref double minValue, ref double maxValue)
        {
            // Precision defaults to 1 so the values are left unscaled when column 3 has no "="
            // part. In that case the table's precision entry is also left as it was.
            double tmpPrecision = 1;
            string[] unitPrecision = rowInfo[3].Split('=');
            ABS_DATA_CAHRCTOR[charctorDataCnt].unit = unitPrecision[0];
            if (unitPrecision.Length == 2)
            {
                ABS_DATA_CAHRCTOR[charctorDataCnt].precision = double.Parse(unitPrecision[1]);
                tmpPrecision = ABS_DATA_CAHRCTOR[charctorDataCnt].precision;
            }

            // The minimum, maximum and value are all multiplied by the precision. For example,
            // "mm=0.001" with "0:5000" and value "1000" gives a minimum of 0, a maximum of about 5
            // and a value of about 1.
            string[] minMax = rowInfo[4].Split(':');
            double dValue;
            if (double.TryParse(minMax[0], out dValue))
            {
                minValue = dValue * tmpPrecision;
            }

            if (double.TryParse(minMax[1], out dValue))
            {
                maxValue = dValue * tmpPrecision;
            }

            if (double.TryParse(rowInfo[5], out dValue))
            {
                value = dValue * tmpPrecision;
            }

            ABS_DATA_CAHRCTOR[charctorDataCnt].Explanation = rowInfo[6];
        }

        /// <summary>
        /// Initializes the window.
        /// </summary>
        /// <param name="e">The E.</param>
        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);

            // Both sliders step through these four values.
            SLIDER_MASTER = new int[] { 1, 2, 5, 10 };
            SLIDER_SLAVE = new int[] { 1, 2, 5, 10 };

            // The view model's settings are read only when readSettingFile succeeds; otherwise the
            // result stays false and the window closes below.
            bool setSettingsFileResult = readSettingFile();
            // ユーザー設定ファイルの読み込みができなかったら、そのまま終了
            if (setSettingsFileResult)
            {
                setSettingsFileResult = vm_.ReadSettingFile(SETTING_FILE);
            }

            // This is assigned even when reading failed, before the close check.
            vm_.MotorClassificationEng = MotorClassificationEng;

            if (!setSettingsFileResult)
            {
                // Each failure path clears IsDirty before Close, so the window shuts down with no
                // data marked as changed.
                this.ds.IsDirty = false;
                this.Close();
                return;
            }

            // The table is initialised before the generation-info file is read, and the DEF
            // parsing above later overwrites entries in it.
            InitAbsDataCaractor();

            // The file path is built from the merged standard path for the current data version
            // plus a resource file name for the device series.
            string absolutePositionPath = System.IO.Path.Combine(GlobalVariableSet.getMergedSTDRelativePath(GlobalVariableSet.getDataVersion()),
                ResourceUtility.GetFileName(ResourceUtility.FileName.Setting, currentDeviceSeries, ResourceUtility.FUNCTION_ALL, ResourceUtility.FileType.STD_AbsolutePositionCorrectDataCreate, ResourceUtility.MOTORCLS_ALL, "", true));
            if (!ReadAbsoluteCorrectDataGenerationInfo(absolutePositionPath))
            {
                System.Windows.MessageBox.Show(SETTING_FILE_ERROR, DIALOG_TITLE, MessageBoxButton.OK, MessageBoxImage.Error);
                this.ds.IsDirty = false;
                this.Close();
                return;
            }


            // gvs is assigned only here, so code that reads it, such as the encoding lookup in
            // ReadAbsoluteCorrectDataStd, has to run after this point.
            this.gvs = GlobalVariableSet.Instance;

            this.usb = ZalroRo.Application.Usb.Usb.GetUsbObjet();

            this.initializeControl();

            // Controls bind to ds from here on.
            this.DataContext = this.ds;

            // WindowBase_Loaded opens the file or applies defaults later, once the window has
            // loaded.
            this.Loaded += new RoutedEventHandler(WindowBase_Loaded);
            graphPanel.GraphMouseLeftDoubleClick += new GraphEventHandler(GraphMouseLeftButtonDoubleClick);

            // The four menu items bind to GraphSettingList entries 1 to 4; entry 0 has no menu
            // item.
            visibleMenuItems = new MenuItem[4];
            visibleMenuItems[0] = graphInf_1_VisibleMenueItem;
            visibleMenuItems[1] = graphInf_2_VisibleMenueItem;
            visibleMenuItems[2] = graphInf_3_VisibleMenueItem;
            visibleMenuItems[3] = graphInf_4_VisibleMenueItem;
            // イベント登録
            for (int i = 0; i < 4; i++)
            {
                visibleMenuItems[i].Click += new RoutedEventHandler(visibleMenueItem_Click);
                visibleMenuItems[i].DataContext = this.ds.GraphSettingList[i + 1];
            }
            // メニュー初期化
            this.ds.GraphSettingList[1].Visible = true;
            // Only the first graph starts visible, and each menu check mark mirrors its entry's
            // Visible flag.
            visibleMenuItems[0].IsChecked = this.ds.GraphSettingList[1].Visible;
            this.ds.GraphSettingList[2].Visible = false;
            visibleMenuItems[1].IsChecked = this.ds.GraphSettingList[2].Visible;
            this.ds.GraphSettingList[3].Visible = false;
            visibleMenuItems[2].IsChecked = this.ds.GraphSettingList[3].Visible;
            this.ds.GraphSettingList[4].Visible = false;
            visibleMenuItems[3].IsChecked = this.ds.GraphSettingList[4].Visible;
            // ボタンのイベント登録
            newButton.Click += new RoutedEventHandler(newButton_Click);
            // Each toolbar button is wired to its own click handler.
            openButton.Click += new RoutedEventHandler(openButton_Click);
            saveButton.Click += new RoutedEventHandler(saveButton_Click);
            saveAsButton.Click += new RoutedEventHandler(saveAsButton_Click);
            printButton.Click += new RoutedEventHandler(printButton_Click);
            dataTableButton.Click += new RoutedEventHandler(dataTableButton_Click);
            drawButton.Click += new RoutedEventHandler(drawButton_Click);
            writeButton.Click += new RoutedEventHandler(writeButton_Click);
            readButton.Click += new RoutedEventHandler(readButton_Click);
            closeButton.Click += new RoutedEventHandler(closeButton_Click);
            // The two scroll bars and the two sliders are wired to their own handlers.
            posScrollBar.Scroll += new System.Windows.Controls.Primitives.ScrollEventHandler(posScrollBar_Scroll);
            xScrollBar.Scroll += new System.Windows.Controls.Primitives.ScrollEventHandler(xScrollBar_Scroll);
            masterAxisRate_Slider.ValueChanged += new RoutedPropertyChangedEventHandler<double>(masterAxisRate_Slider_ValueChanged);
            slaveAxisRate_Slider.ValueChanged += new RoutedPropertyChangedEventHandler<double>(slaveAxisRate_Slider_ValueChanged);

            
            // 起動モード別の処理

            // Unit毎の設定読込
            if (mode == ExeModes.Standard)
            {
                // Standard mode binds with false and every other mode binds with true. A failed
                // bind closes the window.
                if (!this.Bind(false))
                {
                    this.ds.IsDirty = false;
                    this.Close();
                    return;
                }
            }
            else
            {
                if (!this.Bind(true))
                {
                    this.ds.IsDirty = false;
                    this.Close();
                    return;
                }
            }

            try
            {
                // Any exception while laying out the graph area is shown as a message box and the
                // window is closed.
                this.setGraphArea();
            }
            catch (Exception se)
            {
                System.Windows.MessageBox.Show(se.Message, DIALOG_TITLE, MessageBoxButton.OK, MessageBoxImage.Error);
                this.ds.IsDirty = false;
                this.Close();
            }

            // データテーブルの初期化
            this.dataWindow = new DataTableWindow(this.ds, this);

            // All the setup above leaves ds marked unchanged.
            this.ds.IsDirty = false;

            // When no data-table file is to be read, the method returns here and skips
            // AddManagedWindow.
            if (!ds.ReadDataTableFile)
            {
                return;
            }

            // A failed standard-file read closes the window without registering it.
            if (!this.ReadStdFile())
            {
                this.Close();
                return;
            }

            this.AddManagedWindow();
        }

        /// <summary>
        /// initializes the control.
        /// </summary>
        private void initializeControl()
        {
            // Only the pattern number is initialised, taken from DISPLAY_SETTING.
            ds.PatternNo = DISPLAY_SETTING.patternNo;
        }

        #region ボタンの初期化
        public enum ExeModes
        {
            Standard = 0,
            ReadFile = 2
        }

        /// <summary>
        /// ボタンの初期化
        /// </summary>
        /// <param name="openMode">Form Select</param>
        /// <remarks></remarks>
        public void InitializeButton(ExeModes openMode = ExeModes.Standard)
        {

            // Standard shows the new, open and read buttons and ReadFile collapses them; any other
            // value leaves them as they are.
            switch (openMode)
            {
                case ExeModes.Standard:
                    {
                        newButton.Visibility = Visibility.Visible;
                        openButton.Visibility = Visibility.Visible;
                        readButton.Visibility = Visibility.Visible;
                        break;
                    }

                case ExeModes.ReadFile:
                    {
                        newButton.Visibility = Visibility.Collapsed;
                        openButton.Visibility = Visibility.Collapsed;
                        readButton.Visibility = Visibility.Collapsed;
                        break;
                    }
            }
        }
        #endregion


        /// <summary>
        /// データ読込部
        /// </summary>
        /// <remarks></remarks>
        #region Loadイベント
        private void WindowBase_Loaded(object sender, RoutedEventArgs e)
        {
            // 拡大時の作業性を確保するため、Grid内のActualHeightを取得してからGridの高さ制限を解除する。
            System.Windows.Controls.Grid configGrid = common_TabGrid;
            // The height is captured before any tab change, and every tab grid is then pinned to
            // it.
            double gridActualHeight = configGrid.ActualHeight;

            // The first tab is selected before the height is applied, so every tab's grid gets the
            // same captured height.
            this.configTabControl.SelectedIndex = 0;

            // タブが表示されると、高さが増えるため、タブによってGridの高さが変わる。
            // 問題を避けるためにすべてのタブのGridの高さを固定する
            common_TabGrid.Height = gridActualHeight;
            master_TabGrid.Height = gridActualHeight;
            slave_TabGrid.Height = gridActualHeight;
            graphColor_TabGrid.Height = gridActualHeight;

            // The expander is collapsed only after the height has been captured.
            this.configExPander.IsExpanded = false;

            String motor_type = this.MotorClassificationEng;
            // With a file path, the file type picks the reader. If opening fails, or the type is
            // not recognised, the window is closed.
            if (this.filePath != null)
            {
                AbsPosCompensationDataFileType fileType = ABSPosCompensationDataFile.GetFileType(this.filePath);
                bool isOpenSuccess = false;
                if (fileType == AbsPosCompensationDataFileType.AbsPosCompensationDataFile ||
                   fileType == AbsPosCompensationDataFileType.CsvFile)
                {
                    Mouse.OverrideCursor = Cursors.Wait;
                    // The wait cursor stays on through both reads. The view model's correction
                    // data is read only when ReadAbsoluteCorrectData succeeds, and the cursor is
                    // reset afterwards either way.
                    isOpenSuccess = this.ReadAbsoluteCorrectData(this.filePath);

                    if (isOpenSuccess)
                    {
                        isOpenSuccess = vm_.ReadCorrectionData(this.filePath);
                    }
                    Mouse.OverrideCursor = null;

                }
                else if (fileType == AbsPosCompensationDataFileType.RenishawFile)
                {
                    isOpenSuccess = this.MakeProtPointFromRenishawFile();
                }
                else if (fileType == AbsPosCompensationDataFileType.TauDiscFile)
                {
                    isOpenSuccess = this.ReadTauDISCAbsCorrectData(this.filePath);
                }
                else
                {
                    // An unrecognised type shows a message and leaves isOpenSuccess false, so the
                    // window closes below.
                    this.ShowNotAbsDataMessage();
                }

                if (isOpenSuccess)
                {
                    this.Title = WINDOW_TITLE + Path.GetFileName(this.filePath);
                    this.ds.OpenFileNameForTitle = Path.GetFileName(this.filePath);
                }
                else
                {
                    this.ds.IsDirty = false;
                    // The forced-quit flag is set together with IsDirty before closing.
                    this.isForcedQuit_ = true;
                    this.Close();
                    return;
                }

            }
            else
            {
                // With no file, default slider positions are applied and the title uses the
                // placeholder name with the data extension and suffix.
                this.setDefault();

                string dataExtension = ResourceUtility.GetExtension(currentDeviceSeries, funcType.ToString(), ResourceUtility.FileType.DAT_AbsolutePositionCorrectData, ResourceUtility.MOTORCLS_ALL, "", true);
                this.Title = WINDOW_TITLE + FILE_TITLE_NONE + "." + dataExtension + this.dataFileSuffix;
                this.ds.OpenFileNameForTitle = FILE_TITLE_NONE + "." + dataExtension + this.dataFileSuffix;
            }

            this.setScaleTickFontSize(this.ds.FontSize);
            
            // 再度描画
            this.Dispatcher.BeginInvoke(new dispatch(() =>
            {
                this.Draw();
                return;
            }), System.Windows.Threading.DispatcherPriority.Loaded);

            // Calling both slider handlers with null arguments applies the current slider values.
            masterAxisRate_Slider_ValueChanged(this, null);
            slaveAxisRate_Slider_ValueChanged(this, null);

            ds.StartingOffsetView = ds.StartingOffset;
            // The format string is built from the precision with every 1 replaced by 0. For
            // example, precision 0.01 gives "0.01", then "0.00", so 3.14159 shows as "3.14".
            // Precision 1 gives "0", which shows an integer.
            ds.EncoderResolutionViewString = ds.EncoderResolution.ToString(ds.EncoderResolutionPrecision.ToString("0.###############").Replace('1', '0'));
            ds.CorrectRangeViewString = ds.CorrectRange.ToString(ds.CorrectRangePrecision.ToString("0.###############").Replace('1', '0'));
            // For any motor class other than LINEAR, the first series of graph 2 and its Y scale
            // are hidden.
            if (motor_type != "LINEAR")
            {
                this.graphPanel[2][0].Attribute.Visible = false;
                this.graphPanel[2].YScale.Visible = false;
            }
            // IsDirty is cleared last, so the loading and drawing above leave the data marked
            // unchanged.
            ds.IsDirty = false;
        }

        private void setDefault()
        {
            // The sliders are set to the positions stored in DISPLAY_SETTING.
            masterAxisRate_Slider.Value = (double)DISPLAY_SETTING.sliderPosMasterAxis;
            slaveAxisRate_Slider.Value = (double)DISPLAY_SETTING.sliderPosSlavePositional;
        }


        private void getDeviceInfomation()
        {
        }

        #endregion

    }
}
