/*
 * Loads a saved frequency-response XML file into the window's data set and graph buffers, and
 * writes measurement results and the log to CSV. Read_Xmlfile restores display and measurement
 * settings, rebuilds the per-measurement speed command and feedback samples, and feeds them one
 * measurement at a time through a FrequencyResponceDataConverter into the amplitude and phase
 * buffers. It then draws the graph, logs the lowest frequency at or below a dB threshold, and
 * saves a CSV through WriteCsvFile2. The rest of the file is support code: inertia helpers, file
 * selection and drop handling, and string-to-setting converters for display captions, colors and
 * integer lists. It also parses value ranges and auto-tune settings from parameter XML nodes, and
 * reads the real-time gain setting file into the data set.
 */
namespace ZalroRo.Application.Windows
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Windows;
    using System.Windows.Forms;
    using System.Windows.Media;
    using System.Xml;
    using System.Xml.Serialization;
    using ZalroRo.Application.Data;
    using ZalroRo.Application.Usb;
    using ZalroRo.Application.Xml;
    using ZalroRo.Common.Utility;
    using ZalroRo.Common.Xml;
    using ZalroRo.DataEditingSoftware.IOData.Frequency.Response;
    using ZalroRo.GraphDataConverter.FrequencyResponce;
    using Global = ZalroRo.Application.Data.GlobalVariableSet;
    using GlVarsKeys = ZalroRo.Application.Data.GlobalVariableSet.GlobalKeys;

    /// <summary>
    /// AutoFrequencyResponseMeasurementWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class AutoFrequencyResponseMeasurementWindow : ZalroRo.Application.Windows.WindowBase
    {
        /// <summary>
        /// Save Graph2(PositionGraph)csv.
        /// </summary>
        private void WriteCsvFile2(string filePath, bool logOnly = false)
        {
            // The condition is rebuilt from the current data set on every save, so the CSV
            // reflects the values in effect at the moment of writing, not those at measurement
            // time.
            MeasurementCondition measurementCondition = CreateMeasurementCondition();

            // The full data object is built even when logOnly is true. In that case it is
            // discarded without being written.
            var data = new OutputFrequencyResponseData
            {
                MeasurementCondition = measurementCondition,

                ShakingWidthSpeedDisplayText = this.ds.AddAmpSpeedText,
                ShakingWidthOffsetDisplayText = this.ds.AddAmpOffsetText,

                NotchFilters = this.notchFilterVm_.ToCsvOutputData(),
                GraphPoints = CreateGraphPoints()
            };

            // Both writes share one writer, and the using block disposes it after the log is
            // written. An exception from either write leaves the saved flag below unset.
            using (var writer = new FrequencyResponseDataCsvWriter(filePath))
            {
                // With logOnly set, the file receives only the log section. Otherwise the
                // condition, notch filters and graph points come first.
                if (!logOnly)
                {
                    writer.Write(data);
                }

                // The log is written in both modes, always after the measurement data when both
                // are present.
                writer.Write(this.logData);
            }

            // Reached only when both writes completed without throwing, so the singleton flag
            // marks a successful save.
            ObdeLorData.Instance.FreqSaved = true;
        }

        /// <summary>
        /// Create Measurement Condition.
        /// </summary>
        /// <returns>The Frequency Response Data Of Measurement Condition.</returns>
        private MeasurementCondition CreateMeasurementCondition()
        {
            return new MeasurementCondition
            {
                GainNo = this.ds.GainNo,
                MeasuringFrequency = this.ds.MaxFrequency,
                ShakingWidthSpeed = this.ds.AddAmpSpeed,
                ShakingWidthOffset = this.ds.AddAmpOffset,
                ShakingTime = this.ds.AddAmpTime,
                AllowableMaxVibrating = this.ds.MaxAmp,
                MeasuringTimes = this.ds.MeasuringTimes
            };
        }

        /// <summary>
        /// Pairs each amplitude point with the phase point at the same index into one row with
        /// frequency, amplitude and phase. The phase series must hold at least as many points as
        /// the amplitude series.
        /// </summary>
        private List<GraphPoint> CreateGraphPoints()
        {
            List<GraphPoint> points = new List<GraphPoint>();

            // The amplitude series sets the row count, so an empty amplitude series yields an
            // empty list. The frequency is taken from the amplitude X value only.
            for (int i = 0; i < this.ampGraphData.Count; i++)
            {
                GraphPoint point = new GraphPoint
                {
                    Frequency = this.ampGraphData[i].X,
                    Amplitude = this.ampGraphData[i].Y,
                    Phase = this.phGraphData[i].Y
                };

                points.Add(point);
            }

            return points;
        }

        /// <summary>
        /// Switches the window into a viewing mode before reading: the start/stop button is hidden,
        /// the frequency selector becomes editable and FB correction is disabled. A null path
        /// applies only these UI changes and reads nothing.
        /// </summary>
        private void Read_Xmlfile(string xmlFilePath)
        {
            // Button beginningAndStopButton_
            this.beginningAndStopButton.Visibility = System.Windows.Visibility.Hidden;

            // Frequency point select combox
            this.measurementFreqSelectionComboBox.IsEditable = true;

            // FB correction
            this.accelerationGrid.IsEnabled = false;

            //============================================================
            // Start ReadXmlFile
            //------------------------------------------------------------
            XmlDocument xmlDoc = new XmlDocument();

            // Updated for each spectrum node to that node's declared sample count.
            int numberOfDataToRead = 0;

            FrequencyResponseMeasurementDataSet data = this.Data as FrequencyResponseMeasurementDataSet;

            if (xmlFilePath != null)
            {
                // Load throws for a missing or malformed file. Nothing in this method catches it,
                // so the caller sees the exception before any data is changed.
                xmlDoc.Load(xmlFilePath);

                // 読み込み元ソフトウェアのバージョン情報
                XmlNode softInfo = xmlDoc.SelectSingleNode(AutoFrequencyResponseMeasurementWindow.NODE_PATH_SOFTWAREINFO);
                if (softInfo != null)
                {
                    string tmp = LanguageXmlSettings.getTranslatedValue(softInfo.Attributes[AutoFrequencyResponseMeasurementWindow.XML_ATTRBT_VERSION]);
                }

                // 表示条件
                XmlNode dispCondition = xmlDoc.SelectSingleNode(AutoFrequencyResponseMeasurementWindow.NODE_PATH_DISP_CONDITION);
                // The display-condition node is optional. When it is absent, every display setting
                // in the data set keeps its previous value.
                if (null != dispCondition)
                {
                    // 縦軸レンジを取得+展開+設定保持
                    data.ScaleString = LanguageXmlSettings.getTranslatedValue(dispCondition.Attributes[XML_ATTRBT_AMPLITUDE]);

                    // 縦軸レンジを取得+展開+設定保持
                    data.PhaseString = LanguageXmlSettings.getTranslatedValue(dispCondition.Attributes[XML_ATTRBT_PHASE]);

                    // 線の色
                    Color color;
                    // The converter's success result is ignored. An unknown color string falls
                    // back to the first line color instead of failing the load.
                    dictionaryColorFromString(LanguageXmlSettings.getTranslatedValue(dispCondition.Attributes[XML_ATTRBT_LINECOLOR]), out color);
                    data.GraphColor = color;

                    // 背景の色
                    dictionaryColorFromString(LanguageXmlSettings.getTranslatedValue(dispCondition.Attributes[XML_ATTRBT_BACKCOLOR]), out color);
                    // The same converter serves both colors, so a background value can match
                    // either a line-color caption or a background caption.
                    data.GraphAreaColor = color;

                    // 線の太さ
                    FrequencyResponseMeasurementDataSet.LineTypes lineType;
                    // An unrecognised line-width string yields Thin.
                    dictionaryLineTypesFromString(LanguageXmlSettings.getTranslatedValue(dispCondition.Attributes[XML_ATTRBT_LINEWIDTH]), out lineType);
                    data.LineType = lineType;

                    // 画面切替
                    string gt = LanguageXmlSettings.getTranslatedValue(dispCondition.Attributes[XML_ATTRBT_GRAPH_TYPE]);
                    FrequencyResponseMeasurementDataSet.GraphTypes gt2;
                    // An unrecognised graph-type string yields AmpAndPhase.
                    dictionaryGraphTypeFromString(gt, out gt2);
                    data.GraphType = gt2;

                    // 窓関数種別
                    string fftWindowType = string.Empty;

                    // An empty string is passed as the default value for the FFT window type
                    // attribute.
                    XmlReaderUtility.GetTargetAttribute(
                         dispCondition,
                        XML_ATTRBT_FFTWINDOW,
                        out fftWindowType,
                        string.Empty);
                    // The window type must be stored before the converter is created further down,
                    // because CreateInstance reads it back from this.ds.FftWindowType.
                    this.ds.SetFftWindowType(fftWindowType);
                }

                #region Data binding

                // The whole document is parsed a second time, here as a FrequencyResponseData
                // object, to obtain the notch filter settings and the measurement condition. A
                // failure is logged and rethrown with the original stack, so the load stops.
                try
                {
                    // ここでXMLをデシリアライズ
                    //////////////////////////
                    // Deserialize XML Data //
                    //////////////////////////
                    XmlSerializer serializer = new XmlSerializer(typeof(FrequencyResponseData));

                    // Cast stream of Reader.
                    using (StringReader reader = new StringReader(xmlDoc.OuterXml))
                    {
                        // Deserializes from the already loaded document's OuterXml, so the file on
                        // disk is not read a second time.
                        FrequencyResponseData response = (FrequencyResponseData)serializer.Deserialize(reader);

                        // ノッチフィルタ設定の反映
                        //----------------------------
                        this.notchFilterVm_.ReflectFromInputData(response);
                        //----------------------------

                        // でシリアライズしたデータを保存しておく
                        var mc = response.MeasurementCondition;

                        // 周波数計測条件の設定
                        data.GainNo = mc.GainNo;
                        // isEditing is raised only while MaxFrequency is assigned. Any code that
                        // checks this flag sees that single assignment as an edit in progress, and
                        // the other condition fields are set with the flag cleared.
                        this.isEditing = true;
                        data.MaxFrequency = mc.MeasuringFrequency;
                        this.isEditing = false;
                        data.AddAmpSpeed = mc.ShakingWidthSpeed;
                        data.AddAmpOffset = mc.ShakingWidthOffset;
                        data.AddAmpTime = mc.ShakingTime;
                        data.MaxAmp = mc.AllowableMaxVibrating;
                        data.MeasuringTimes = mc.MeasuringTimes;
                    }
                }
                catch (Exception ex)
                {
                    Logger.ErrorException(LOG_EVENT_ID, ex);
                    throw;
                }
                #endregion

                // The graph is rebuilt only when at least one spectrum node exists. Without
                // spectrum data, the sample list, graph buffers, log and CSV are all left
                // untouched.
                XmlNodeList spectrumNodes = xmlDoc.SelectNodes(NODE_PATH_SPECTRUM);
                if (0 < spectrumNodes.Count)
                {
                    // The list is refilled with one empty entry per spectrum node, so each node
                    // can fill the entry named by its 1-based measuring-times id, whatever the
                    // node order.
                    this.freqRspMesDataList.Clear();

                    for (int i = 0; i < spectrumNodes.Count; i++)
                    {
                        this.freqRspMesDataList.Add(new FrequencyResponceMeasurementData());
                    }

                    for (int s = 0; s < spectrumNodes.Count; s++)
                    {
                        // int.Parse throws when the attribute is missing or not numeric, which
                        // aborts the load part way through.
                        int id = int.Parse(LanguageXmlSettings.getTranslatedValue(spectrumNodes[s].Attributes[XML_ATTRBT_MEASURING_TIMES]));
                        numberOfDataToRead = int.Parse(LanguageXmlSettings.getTranslatedValue(spectrumNodes[s].Attributes[XML_ATTRBT_DATA_COUNT]));

                        XmlNodeList itemList = spectrumNodes[s].SelectNodes(XML_TAG_ITEM);
                        // Rejects an id outside 1..node count, a negative sample count, or fewer
                        // item nodes than declared. For example, with 3 spectrum nodes an id of 4
                        // fails, and so does a declared count of 10 with 8 items. The bare
                        // Exception propagates to the caller.
                        if (id < 1 || this.freqRspMesDataList.Count < id
                            || numberOfDataToRead < 0 || itemList.Count < numberOfDataToRead)
                        {
                            throw new Exception();
                        }

                        // The capacity is preset to the declared count because exactly that many
                        // samples are appended below.
                        this.freqRspMesDataList[id - 1].SpeedCommandValueList.Capacity = numberOfDataToRead;
                        this.freqRspMesDataList[id - 1].SpeedFeedbackValueList.Capacity = numberOfDataToRead;

                        int speedCommand = 0;
                        int speedFeedback = 0;

                        // Only the first declared number of items is read. Any extra item nodes
                        // are ignored.
                        for (int i = 0; i < numberOfDataToRead; i++)
                        {
                            XmlNode item = itemList[i];

                            // Both attributes must parse as integers, otherwise the whole load is
                            // abandoned with an exception.
                            if (!int.TryParse(LanguageXmlSettings.getTranslatedValue(item.Attributes[XML_ATTRBT_SPEED_COMMAND]), out speedCommand)
                                || !int.TryParse(LanguageXmlSettings.getTranslatedValue(item.Attributes[XML_ATTRBT_SPEED_FEEDBACK]), out speedFeedback))
                            {
                                throw new Exception();
                            }

                            // Command and feedback values are appended together, so the two lists
                            // always have equal length. Two nodes with the same id append to the
                            // same entry and leave another entry empty.
                            this.freqRspMesDataList[id - 1].SpeedCommandValueList.Add(speedCommand);
                            this.freqRspMesDataList[id - 1].SpeedFeedbackValueList.Add(speedFeedback);
                        }
                    }

                    // 周波数変換パラメータを設定します
                    int lastIndex;
                    // The FFT sample count is derived from the rounded maximum frequency and the
                    // shaking time. CalcBufferSize turns it into lastIndex, the number of
                    // frequency bins.
                    this.CalcBufferSize(this.usb.FftResponceSampleCount((int)Math.Round(data.MaxFrequency), data.AddAmpTime), out lastIndex);
                    // The bin width is the rounded maximum frequency divided by the bin count. For
                    // example, a maximum of 1999.6 Hz rounds to 2000, and with lastIndex 1000 each
                    // bin is 2 Hz wide.
                    this.ampGraphData.DeltaX = Math.Round(data.MaxFrequency) / lastIndex;
                    this.phGraphData.DeltaX = Math.Round(data.MaxFrequency) / lastIndex;
                    // The first plotted point sits one bin width above zero (2 Hz in the example
                    // above), not at 0 Hz.
                    this.ampGraphData.StartX = this.ampGraphData.DeltaX;
                    this.phGraphData.StartX = this.phGraphData.DeltaX;
                    // The same bin width is kept in the data set as FreqBase for later use.
                    data.FreqBase = ampGraphData.DeltaX;

                    // The converter is created once for all measurements, using the window type
                    // restored from the file and the computed bin count.
                    FrequencyResponceDataConverter frequencyResponseConvert = FrequencyResponceDataConverter.CreateInstance(this.ds.FftWindowType, lastIndex);

                    // One row per sample, column 0 for speed command and column 1 for speed
                    // feedback, sized at twice the bin count. The array is reused for every
                    // measurement, so a measurement must not hold more samples than it has rows,
                    // and rows a shorter measurement does not reach keep the previous
                    // measurement's values.
                    int[,] freqRspMesDataLists = new int[lastIndex * 2, 2];

                    for (int k = 0; k < this.freqRspMesDataList.Count; k++)
                    {
                        // Both the window field and the converter receive the 1-based number of
                        // the measurement being fed. After the loop the field equals the number of
                        // measurements loaded.
                        this.numberOfMeasurement = k + 1;
                        frequencyResponseConvert.MeasurementCount = this.numberOfMeasurement;

                        FrequencyResponceMeasurementData frequencyResponceMeasurementData = this.freqRspMesDataList[k];
                        List<int> speedCommandValueList = frequencyResponceMeasurementData.SpeedCommandValueList;
                        List<int> speedFeedbackValueList = frequencyResponceMeasurementData.SpeedFeedbackValueList;

                        // Loops over the command list length, which equals the feedback length
                        // because both lists are filled in pairs.
                        for (int i = 0; i < speedCommandValueList.Count; i++)
                        {
                            freqRspMesDataLists[i, 0] = speedCommandValueList[i];
                            freqRspMesDataLists[i, 1] = speedFeedbackValueList[i];
                        }

                        // The amplitude and phase buffers are passed by ref on every pass, so the
                        // converter updates the same window buffers for each measurement in turn.
                        frequencyResponseConvert.ToGraphData(freqRspMesDataLists, ref this.amplGraphDataBuffer_, ref this.phaseGraphDataBuffer_);
                    }

                    // Marks the buffers as holding converted data before the graph is drawn from
                    // them.
                    this.isFftDataValid = true;

                    // 画面に周波数応答を表示させます
                    this.drawGraph();
                    SetCursorHighestResponseFrequencyArea(0.0);

                    // log offset once
                    logSet.Text = "";
                    // Both the log box and the stored log are cleared here, so the log written
                    // below and saved to CSV holds only entries produced by this load.
                    logData = null;

                    // log save
                    double LowestFreqTargetVal = -5;
                    /* EATLOG */
                    writeLog(String.Format("{0}dB以下の最低周波数：{1}[Hz]", LowestFreqTargetVal, GetMinFreq(ampGraphData, LowestFreqTargetVal)), true);
                    /* EATLOG */

                    SetPeakAmpList(AT_TUNE_DETECTION_SETTING.peakLevel);

                    // Every successful load writes a full CSV, measurement data and log together,
                    // to the path that GetLogFilePath returns for the "FileOpen" case.
                    // WriteCsvFile2 also sets the saved flag.
                    string fName = GetLogFilePath(false, null, "FileOpen");
                    this.WriteCsvFile2(fName, false);

                    // The converter is released only after the last conversion, the drawing and
                    // the CSV write have finished.
                    frequencyResponseConvert.Dispose();
                    frequencyResponseConvert = null;
                }
            }
        }

        #region 各種計算メソッド
        /// <summary>
        /// Get Special Inertia VALUE if Scope port is air-bearing.
        /// </summary>
        /// <returns>Special Inertia VALUE</returns>
        private string GetSpecialInertiaValue()
        {
            // The device code string is passed unchanged to Usb.SplitDeviceCode, which yields the
            // device type and address to read.
            string specialInertiaValue = "R058"; // Scope port air-bearing = "R058"    

            try
            {
                Usb.DeviceTypes device;
                int adrNum;
                Usb.SplitDeviceCode(specialInertiaValue, out device, out adrNum);

                // The raw long value is scaled by 1e-05 and formatted with five decimals. For
                // example, a raw 123456 becomes 1.23456 and is returned as "1.23456".
                double inertia = usb.ReadLongData(device, adrNum, Usb.AccessModeCheck.READ) * 1e-05;
                return inertia.ToString("F5");
            }
            catch (Exception)
            {
                // Any failure, whether in splitting the code or in the USB read, is reported as
                // null instead of an exception.
                return null;
            }
        }

        /// <summary>
        /// イナーシャを取得
        /// </summary>
        /// <param name="rInertiaF">フロントイナーシャ</param>
        /// <param name="rInertiaL">リアイナーシャ</param>
        /// <returns></returns>
        private string GetInertiaValue(string rInertiaF, string rInertiaL)
        {
            // When neither front nor rear inertia was entered, the value is read from the device
            // instead.
            if (string.IsNullOrEmpty(rInertiaF) && string.IsNullOrEmpty(rInertiaL))
            {
                return this.GetSpecialInertiaValue();
            }

            // 両方入力されていた場合
            if (!string.IsNullOrEmpty(rInertiaF) && !string.IsNullOrEmpty(rInertiaL))
            {
                // When both are given, their mean is returned with five decimals. An unparsable
                // entry counts as 0, so "1.5" and "2.5" give "2.00000", while "2.0" and "abc" give
                // "1.00000".
                double f = 0;
                double.TryParse(rInertiaF, out f);

                double l = 0;
                double.TryParse(rInertiaL, out l);

                return ((f + l) / 2).ToString("F5");
            }

            // When only one side is given, that string is returned exactly as entered, without
            // parsing or reformatting.
            if (string.IsNullOrEmpty(rInertiaF))
            {
                return rInertiaL;
            }

            if (string.IsNullOrEmpty(rInertiaL))
            {
                return rInertiaF;
            }

            return null;
        }

        /// <summary>
        /// Get Inertia Ratio (Auto tuning Inertia / Machine ewxternal inertia)
        /// </summary>
        /// <param name="atInertia">Inertia calculated in auto tuning</param>
        /// <param name="rInertia">External inertia input in auto tuning</param>
        /// <returns>Inertia Ratio</returns>
        private double GetInertiaRatio(string atInertia, string rInertia)
        {
            // Returns the relative difference (atInertia - rInertia) / rInertia. For example, 3
            // and 2 give 0.5. Either input failing to parse gives 0.
            double dat = 0;
            if (!double.TryParse(atInertia, out dat))
            {
                return 0;
            }

            double dr = 0;
            if (!double.TryParse(rInertia, out dr))
            {
                return 0;
            }

            // No zero check is made, so an rInertia of 0 yields Infinity, or NaN when atInertia is
            // also 0, by the rules of double division.
            return ((dat - dr) / dr);
        }
        #endregion

        /// <summary>
        /// Select InputFile.
        /// </summary>
        /// <returns>filePath procceed the file selection</returns>
        public string SelectFile()
        {
            // Returns null when the dialog is cancelled or the chosen file fails CheckInputFile.
            // Only cancellation also clears showInfoFlag.
            string filePath = null;

            // 対象のファイルを取得
            string fileName = "";
            string pathName = "";

            OpenFileDialog openFileDialog = new OpenFileDialog();
            // The dialog opens in the user's Personal folder. RestoreDirectory makes it restore
            // the process working directory after it closes.
            openFileDialog.InitialDirectory = System.Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            openFileDialog.DefaultExt = this.FILE_EXTENTION;

            // The filter string joins this window's file filter with the all-files filter, so the
            // user can still pick any file, which CheckInputFile then vets.
            openFileDialog.Filter = this.FILE_FILTER + "|" + ALL_FILE_FILTER;
            openFileDialog.RestoreDirectory = true;

            if (this.showFileDialog(openFileDialog).Equals(System.Windows.Forms.DialogResult.OK))
            {
                if (this.CheckInputFile(openFileDialog.FileName))
                {
                    filePath = openFileDialog.FileName;
                    fileName = System.IO.Path.GetFileName(filePath);
                    // The directory part of the accepted file is stored in the "currentdirectory"
                    // setting so it can be persisted.
                    pathName = filePath.Replace(fileName, "");

                    ZalroRo.Common.Config.Settings.SetValue("currentdirectory", pathName, true);
                }
            }
            else
            {
                // キャンセルされた場合は処理を行わない
                this.showInfoFlag = false;
                return null;
            }

            return filePath;
        }

        /// <summary>
        /// File Drop時のイベント
        /// </summary>
        /// <param name="file"></param>
        protected override void OnDropFile(string file)
        {
            // A new viewer window is created for every drop and shares this window's connection
            // and status provider.
            AutoFrequencyResponseMeasurementViewer win = new AutoFrequencyResponseMeasurementViewer(this.connection_, this.statusProvider_);
            if (file != null && file != "")
            {
                // SetFile only stores the path on the viewer. The file itself is read by the
                // viewer later.
                win.SetFile(file);

                win.Show();
            }

            // For a null or empty path the viewer is never shown, so it is closed here instead of
            // being left alive and hidden.
            if (!win.IsVisible)
            {
                win.Close();
            }

        }

        /// <summary>
        ///  parameterが正しいファイルかチェックする。
        /// </summary>
        /// <param name="filePath">ファイルパス</param>
        /// <returns>正しいファイルかどうか</returns>
        public override bool CheckInputFile(string filePath)
        {
            // Delegates to the base overload with this window's model, function and file-type
            // checks. The last two arguments are the dialog title and the message key used when
            // the file is not a frequency-response file.
            return CheckInputFile(filePath,
                            extCheckModelType,
                            extCheckFunction,
                            extCheckFileTypes,
                            VPH_COMMON_DIALOGTITLE, "commonNonFrequencyResponseFileError", false);
        }

        /// <summary>
        /// ファイルをオープンする
        /// </summary>
        /// <param name="xmlFilePath"></param>
        public void SetFile(string xmlFilePath)
        {
            // Only records the path. Reading happens later, when other code passes openXmlFile to
            // the reading routine.
            this.openXmlFile = xmlFilePath;
        }

        /// <summary>
        /// ファイルをオープンする
        /// </summary>
        public void OpenFile()
        {
        }

        /// <summary>
        /// Suppress various control in running.
        /// </summary>
        private void SuppressControlInRunning(bool status)
        {
            // The parameter is the enabled state itself: false disables the display conditions,
            // toolbar, FB correction grid, close button and notch filter panel, and true restores
            // them.
            this.dispConditionGp.IsEnabled = status;
            this.frequencyResponse_ToolBar.IsEnabled = status;
            this.accelerationGrid.IsEnabled = status;
            this.closeButton.IsEnabled = status;

            // ノッチフィルタを使用状態不可に
            this.notchFilterPanel.IsEnabled = status;
        }

        /// <summary>
        /// Get Global Variable
        /// </summary>
        /// <param name="key">GlobalVariableSet Key</param>
        /// <returns>Global Variable value</returns>
        public object GetGlobalKeyValue(GlVarsKeys key)
        {
            // The result is false when the key is missing or its value is neither a string nor a
            // bool. Callers therefore get a string, a bool, or false.
            object retVal = false;

            if (this.@global.Contains(key))
            {
                // string type
                if (this.@global.GetValueType(key) == typeof(string))
                {
                    retVal = this.@global.GetValue(key) as string;
                }
                // bool type
                else if (this.@global.GetValue(key).GetType() == typeof(bool))
                {
                    retVal = (bool)this.@global.GetValue(key);
                }
            }

            return retVal;
        }

        #region string -- Value convert
        // 線の太さ
        private bool dictionaryLineTypesFromString(string srcString, out FrequencyResponseMeasurementDataSet.LineTypes lineType)
        {
            // Thin is the default output. The caller in Read_Xmlfile ignores the returned flag and
            // keeps that default.
            bool retVal = false;
            lineType = FrequencyResponseMeasurementDataSet.LineTypes.Thin;

            // XMLから取得した文字列から、FrequencyResponseMeasurementDataSet.LineTypesに該当する文字列に変換
            for (int i = 0; i < DISPLAY_SETTING.thickness_Caption.Length; i++)
            {
                // The loop does not break, so when several captions match, the last one decides
                // the line type.
                if (srcString == DISPLAY_SETTING.thickness_Caption[i])
                {
                    lineType = (FrequencyResponseMeasurementDataSet.LineTypes)DISPLAY_SETTING.thickness_ContentCaption[i];
                    retVal = true;
                }
            }

            if (!retVal)
            {
                // As a fallback, either the enum name or a fixed English caption is accepted.
                // "Thick yarn line" maps to LineThick.
                if (srcString == FrequencyResponseMeasurementDataSet.LineTypes.Thin.ToString()
                    || srcString == "Thin line")
                {
                    lineType = FrequencyResponseMeasurementDataSet.LineTypes.Thin;
                    retVal = true;
                }
                else if (srcString == FrequencyResponseMeasurementDataSet.LineTypes.LineBold.ToString()
                    || srcString == "Bold line")
                {
                    lineType = FrequencyResponseMeasurementDataSet.LineTypes.LineBold;
                    retVal = true;
                }
                else if (srcString == FrequencyResponseMeasurementDataSet.LineTypes.LineThick.ToString()
                    || srcString == "Thick yarn line")
                {
                    lineType = FrequencyResponseMeasurementDataSet.LineTypes.LineThick;
                    retVal = true;
                }

            }

            return retVal;
        }

        // 色
        private bool dictionaryColorFromString(string srcString, out Color retColor)
        {
            bool retVal = false;
            // The first line color is the fallback output when nothing matches.
            retColor = DISPLAY_SETTING.lineColor_Value[0];

            // LineColor
            for (int i = 0; i < DISPLAY_SETTING.lineColor_Caption.Length; i++)
            {
                // Line-color captions are searched first, then background captions, then the fixed
                // color names, and the first match wins.
                if (srcString == DISPLAY_SETTING.lineColor_Caption[i])
                {
                    retColor = DISPLAY_SETTING.lineColor_Value[i];
                    retVal = true;
                    break;
                }
            }

            if (!retVal)
            {
                // Background
                for (int i = 0; i < DISPLAY_SETTING.background_Caption.Length; i++)
                {
                    if (srcString == DISPLAY_SETTING.background_Caption[i])
                    {
                        retColor = DISPLAY_SETTING.background_Value[i];
                        retVal = true;
                        break;
                    }
                }
            }

            if (!retVal)
            {
                // Window Color
                if (srcString == Colors.Red.ToString() || srcString == "Red")
                {
                    retColor = Colors.Red;
                    retVal = true;
                }
                else if (srcString == Colors.Green.ToString() || srcString == "Green")
                {
                    retColor = Colors.Green;
                    retVal = true;
                }
                else if (srcString == Colors.Blue.ToString() || srcString == "Blue")
                {
                    retColor = Colors.Blue;
                    retVal = true;
                }
                else if (srcString == Colors.Yellow.ToString() || srcString == "Yellow")
                {
                    retColor = Colors.Yellow;
                    retVal = true;
                }
                else if (srcString == Colors.Cyan.ToString() || srcString == "Cyan")
                {
                    retColor = Colors.Cyan;
                    retVal = true;
                }
                else if (srcString == Colors.Purple.ToString() || srcString == "Purple")
                {
                    retColor = Colors.Purple;
                    retVal = true;
                }
                else if (srcString == Colors.Black.ToString() || srcString == "Black")
                {
                    retColor = Colors.Black;
                    retVal = true;
                }
                else if (srcString == Colors.White.ToString() || srcString == "White")
                {
                    retColor = Colors.White;
                    retVal = true;
                }
                else if (srcString == Colors.Orange.ToString() || srcString == "Orange")
                {
                    retColor = Colors.Orange;
                    retVal = true;
                }
            }

            return retVal;
        }

        // グラフタイプ
        private bool dictionaryGraphTypeFromString(string srcString, out FrequencyResponseMeasurementDataSet.GraphTypes graphType)
        {
            // AmpAndPhase is the default output when nothing matches.
            bool retVal = false;
            int ival;
            graphType = FrequencyResponseMeasurementDataSet.GraphTypes.AmpAndPhase;

            // XMLから取得した文字列から、FrequencyResponseMeasurementDataSet.GraphTypesに該当する文字列に変換
            for (int i = 0; i < DISPLAY_SETTING.screenSwitch_Caption.Length; i++)
            {
                if (srcString == DISPLAY_SETTING.screenSwitch_Caption[i])
                {
                    // Each content caption is a comma-separated entry whose first field is the
                    // numeric graph-type value. Only that field is used here.
                    string[] val = DISPLAY_SETTING.screenSwitch_ContentCaption[i].Split(',');

                    if (int.TryParse(val[0].Trim(), out ival))
                    {
                        graphType = (FrequencyResponseMeasurementDataSet.GraphTypes)ival;
                        retVal = true;
                        break;
                    }
                }
            }

            if (!retVal)
            {
                // These fallback matches set the graph type but leave the returned flag false.
                if (srcString == FrequencyResponseMeasurementDataSet.GraphTypes.AmpAndPhase.ToString()
                    || srcString == "Amp&Phase")
                {
                    graphType = FrequencyResponseMeasurementDataSet.GraphTypes.AmpAndPhase;
                }
                else if (srcString == FrequencyResponseMeasurementDataSet.GraphTypes.Amplitude.ToString()
                    || srcString == "Amplitude")
                {
                    graphType = FrequencyResponseMeasurementDataSet.GraphTypes.Amplitude;
                }
            }

            return retVal;
        }

        // グラフタイプ→単位
        private bool dictionaryUnitFromGraphType(FrequencyResponseMeasurementDataSet.GraphTypes graphType, out string unit)
        {
            bool retVal = false;
            unit = "";

            // Finds the content entry with exactly two comma fields whose first field equals the
            // enum's integer value, and returns the second field untrimmed. For example, an entry
            // "1,dB" gives "dB" for graph type 1.
            foreach (string param in DISPLAY_SETTING.screenSwitch_ContentCaption)
            {
                string[] sp = param.Split(',');
                int val;

                if (2 == sp.Length
                    && int.TryParse(sp[0], out val)
                    && val == (int)graphType)
                {
                    unit = sp[1];
                    retVal = true;
                    break;
                }
            }

            return retVal;
        }
        #endregion

        #region パラメータファイルのruleから設定値を取得する
        /// <summary>
        /// red,green,blueの数値をbyteに丸めで入れて返す
        /// </summary>
        /// <param name="rgbString">入力データ</param>
        /// <param name="retColor">返却値</param>
        /// <returns>falseは終了値で設定</returns>
        private bool getColorFromString(string rgbString, out Color retColor)
        {
            bool retVal = true;
            // The input must be "r,g,b". Fields beyond the third are ignored, and a null input
            // throws on Split.
            string[] rgb = rgbString.Split(',');

            // With fewer than three fields the result is opaque black and false.
            if (rgb.Length < 3)
            {
                retColor = Color.FromRgb(0x00, 0x00, 0x00);
                return false;
            }

            // red
            int red;

            // Each channel is clamped to 0..255 and clears the flag when clamped. An unparsable
            // channel is left at the 0 that TryParse sets and also clears the flag. For example,
            // "300,-5,x" gives (255,0,0) and false.
            if (int.TryParse(rgb[0], out red))
            {
                if (red < 0)
                {
                    red = 0x00;
                    retVal = false;
                }
                else if (0xff < red)
                {
                    red = 0xff;
                    retVal = false;
                }
            }
            else
            {
                retVal = false;
            }

            // green
            int green;

            if (int.TryParse(rgb[1], out green))
            {
                if (green < 0)
                {
                    green = 0x00;
                    retVal = false;
                }
                else if (0xff < green)
                {
                    green = 0xff;
                    retVal = false;
                }
            }
            else
            {
                retVal = false;
            }

            // blue
            int blue;

            if (int.TryParse(rgb[2], out blue))
            {
                if (blue < 0)
                {
                    blue = 0x00;
                    retVal = false;
                }
                else if (0xff < blue)
                {
                    blue = 0xff;
                    retVal = false;
                }
            }
            else
            {
                retVal = false;
            }

            // The casts cannot wrap because every channel has already been clamped into byte
            // range.
            retColor = Color.FromRgb((byte)red, (byte)green, (byte)blue);

            return retVal;
        }

        /// <summary>
        /// 複数の設定値を刻んだ文字列から各値のカラー配列を返す
        /// </summary>
        /// <param name="inString">複数の設定値を刻んだ文字列（ピッチは｜）</param>
        /// <param name="outValues">カラー配列</param>
        /// <returns>falseは終了値で設定</returns>
        private bool getColorListFromString(string inString, out Color[] outValues)
        {
            bool retVal = true;

            // Entries are separated by '|'. The array length equals the entry count, including
            // empty entries.
            string[] enums = inString.Split('|');
            outValues = new Color[enums.Count<string>()];
            int index = 0;

            foreach (string value in enums)
            {
                Color cut;

                // A color is stored only when it was read without any correction. Otherwise the
                // slot keeps the default Color value and the clamped color is dropped. For
                // example, "0,0,255|bad" gives [blue, default] and false.
                if (this.getColorFromString(value, out cut))
                {
                    outValues.SetValue(cut, index);
                }
                else
                {
                    retVal = false;
                }

                index++;
            }

            return retVal;
        }

        /// <summary>
        /// 複数の予測数値を刻んだ文字列からint配列を返す
        /// </summary>
        /// <param name="inString">複数の設定値を刻んだ文字列（ピッチは｜）</param>
        /// <param name="outValues">int配列</param>
        /// <returns>falseは終了値で設定</returns>
        private bool getIntListFromString(string inString, out int[] outValues)
        {
            bool retVal = true;
            // Entries are separated by '|'. An entry that fails to parse leaves 0 in its slot and
            // makes the method return false, though later entries are still read.
            string[] enums = inString.Split('|');

            outValues = new int[enums.Count<string>()];
            int index = 0;

            foreach (string value in enums)
            {
                int cut;
                if (int.TryParse(value, out cut))
                {
                    outValues.SetValue(cut, index);
                }
                else
                {
                    retVal = false;
                }
                index++;
            }

            return retVal;
        }

        /// <summary>
        /// XML内の読み込み設定を保存する
        /// </summary>
        /// <param name="valueRange"></param>
        /// <param name="minMin"></param>
        /// <param name="maxMin"></param>
        /// <param name="defaultMin"></param>
        /// <param name="minMax"></param>
        /// <param name="maxMax"></param>
        /// <param name="defaultMax"></param>
        /// <param name="minDegits"></param>
        /// <param name="maxDegits"></param>
        /// <param name="defaultDegits"></param>
        /// <returns></returns>
        private bool getValueRangeStruct(
            XmlNode node,
            out ValueRangeStruct valueRange,
            int minMin, int maxMin, int defaultMin,
            int minMax, int maxMax, int defaultMax,
            int minDegits, int maxDegits, int defaultDegits)
        {
            // valid becomes false when any value is out of its bounds, non-empty but unparsable,
            // or the resolved min exceeds the resolved max. An empty value silently takes its
            // default.
            bool valid = true;
            valueRange = new ValueRangeStruct();

            try
            {
                int ret;
                string tmp = LanguageXmlSettings.getTranslatedValue(node.Attributes[AutoFrequencyResponseMeasurementWindow.XML_ATTRIBUTE_MIN_VALUE]);
                if (int.TryParse(tmp, out ret))
                {
                    int retVal = 0;
                    // CheckMinMaxValue judges the value against this attribute's bounds, and its
                    // output value is what gets stored, whether the check passes or fails.
                    if (!CheckValue.CheckMinMaxValue(ret, minMin, maxMin, out retVal))
                    {
                        valid = false;
                    }
                    valueRange.minValue = retVal;
                }
                else
                {
                    if ("" != tmp)
                    {
                        valid = false;
                    }
                    valueRange.minValue = defaultMin;
                }
            }
            catch (Exception)
            {
                // An exception while reading the attribute falls back to the default without
                // marking the result invalid.
                valueRange.minValue = defaultMin;
            }

            try
            {
                int ret;
                string tmp = LanguageXmlSettings.getTranslatedValue(node.Attributes[AutoFrequencyResponseMeasurementWindow.XML_ATTRIBUTE_MAX_VALUE]);
                if (int.TryParse(tmp, out ret))
                {
                    int retVal = 0;
                    if (!CheckValue.CheckMinMaxValue(ret, minMax, maxMax, out retVal))
                    {
                        valid = false;
                    }
                    valueRange.maxValue = retVal;
                }
                else
                {
                    if ("" != tmp)
                    {
                        valid = false;
                    }
                    valueRange.maxValue = defaultMax;
                }
            }
            catch (Exception)
            {
                valueRange.maxValue = defaultMax;
            }

            // An inverted range is discarded as a whole: both ends revert to their defaults.
            if (valueRange.minValue > valueRange.maxValue)
            {
                valid = false;
                valueRange.minValue = defaultMin;
                valueRange.maxValue = defaultMax;
            }

            try
            {
                int ret;
                // The digit count is handled like min and max but uses a literal attribute name.
                string tmp = LanguageXmlSettings.getTranslatedValue(node.Attributes["degits"]);
                if (int.TryParse(tmp, out ret))
                {
                    int retVal = 0;
                    if (!CheckValue.CheckMinMaxValue(ret, minDegits, maxDegits, out retVal))
                    {
                        valid = false;
                    }
                    valueRange.degits = retVal;
                }
                else
                {
                    if ("" != tmp)
                    {
                        valid = false;
                    }
                    valueRange.degits = defaultDegits;
                }
            }
            catch (Exception)
            {
                valueRange.degits = defaultDegits;
            }

            try
            {
                int ret;
                // The initial value is checked against the min and max resolved above, so it must
                // be read last.
                string tmp = LanguageXmlSettings.getTranslatedValue(node.Attributes[AutoFrequencyResponseMeasurementWindow.XML_ATTRIBUTE_INIT_VALUE]);
                if (int.TryParse(tmp, out ret))
                {
                    int retVal = 0;
                    if (!CheckValue.CheckMinMaxValue(ret, valueRange.minValue, valueRange.maxValue, out retVal))
                    {
                        valid = false;
                    }
                    valueRange.initValue = retVal;
                }
                else
                {
                    // The initial value is mandatory. When it is missing or unparsable, an
                    // exception with Source "error" propagates to the caller.
                    Exception ex = new Exception();
                    ex.Source = "error";
                    throw ex;
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return valid;
        }

        /// <summary>
        /// 自動調整ゲインの設定ファイル読み込み
        /// </summary>
        /// <param name="node"></param>
        /// <returns></returns>
        private bool getAutoTuneLvRestoreSetting(XmlNode node)
        {
            string attribute;

            // 通信先アドレスおよび速度帯制御ゲイン0番の設定値
            // 復元用速度帯制御ゲイン0番の初期値
            int[] initData = new int[4];

            // Returns false at the first missing or unparsable attribute. Values already stored
            // before that point, such as the device address, keep their new values.
            attribute = LanguageXmlSettings.getTranslatedValue(node.Attributes[AutoFrequencyResponseMeasurementWindow.XML_ATTRIBUTE_RESTORE_DEVICE_ADDRESS]);
            if (string.IsNullOrEmpty(attribute))
            {
                return false;
            }
            AT_TUNE_LV_RESTORE_SETTING.devAddress = attribute;

            attribute = LanguageXmlSettings.getTranslatedValue(node.Attributes[AutoFrequencyResponseMeasurementWindow.XML_ATTRIBUTE_GAIN0_INIT_LV_DATA]);
            // The four gain initial values are collected into a local array and published
            // together, so a failure among them leaves gainInitLvData unchanged.
            if (!int.TryParse(attribute, out initData[0]))
            {
                return false;
            }

            attribute = LanguageXmlSettings.getTranslatedValue(node.Attributes[AutoFrequencyResponseMeasurementWindow.XML_ATTRIBUTE_GAIN1_INIT_LV_DATA]);
            if (!int.TryParse(attribute, out initData[1]))
            {
                return false;
            }

            attribute = LanguageXmlSettings.getTranslatedValue(node.Attributes[AutoFrequencyResponseMeasurementWindow.XML_ATTRIBUTE_GAIN2_INIT_LV_DATA]);
            if (!int.TryParse(attribute, out initData[2]))
            {
                return false;
            }

            attribute = LanguageXmlSettings.getTranslatedValue(node.Attributes[AutoFrequencyResponseMeasurementWindow.XML_ATTRIBUTE_GAIN3_INIT_LV_DATA]);
            if (!int.TryParse(attribute, out initData[3]))
            {
                return false;
            }

            AT_TUNE_LV_RESTORE_SETTING.gainInitLvData = initData;

            // ゲイン0番の基準速度帯データ
            attribute = LanguageXmlSettings.getTranslatedValue(node.Attributes[AutoFrequencyResponseMeasurementWindow.XML_ATTRIBUTE_GAIN0_REF_LV_DATA]);
            int refLvData;
            if (!int.TryParse(attribute, out refLvData))
            {
                return false;
            }
            // When the reference value fails to parse, the address and gain initial values have
            // already been replaced.
            AT_TUNE_LV_RESTORE_SETTING.gainLvRefresh = refLvData;

            return true;
        }

        /// <summary>
        /// ピーク検出設定の設定ファイル読み込み
        /// </summary>
        /// <param name="node"></param>
        /// <returns></returns>
        private bool getAutoTuneDetectionSetting(XmlNode node)
        {
            string attribute;

            // VALUE
            attribute = LanguageXmlSettings.getTranslatedValue(node.Attributes[AutoFrequencyResponseMeasurementWindow.XML_ATTRIBUTE_VALUE]);
            // value, peak level and q are all parsed before anything is stored, so a false result
            // leaves AT_TUNE_DETECTION_SETTING untouched.
            if (string.IsNullOrEmpty(attribute))
            {
                return false;
            }
            int value;
            if (!int.TryParse(attribute, out value))
            {
                return false;
            }

            // Peak_Level
            attribute = LanguageXmlSettings.getTranslatedValue(node.Attributes[AutoFrequencyResponseMeasurementWindow.XML_ATTRIBUTE_PEAK_LV]);
            if (string.IsNullOrEmpty(attribute))
            {
                return false;
            }
            int peak_Level;
            if (!int.TryParse(attribute, out peak_Level))
            {
                return false;
            }

            attribute = LanguageXmlSettings.getTranslatedValue(node.Attributes["q"]);

            if (string.IsNullOrEmpty(attribute))
            {
                return false;
            }
            int q;
            if (!int.TryParse(attribute, out q))
            {
                return false;
            }

            // The peak level stored here is the one Read_Xmlfile later passes to SetPeakAmpList.
            AT_TUNE_DETECTION_SETTING.value = value;
            AT_TUNE_DETECTION_SETTING.peakLevel = peak_Level;
            AT_TUNE_DETECTION_SETTING.q = q;
            // The accepted values are also written to the log.
            writeLog(String.Format("value={0} peak_level={1}dB q={2}", value, peak_Level, q), true);

            return true;
        }

        #endregion

        public bool trqCmdFilter1stFlag { get; set; }

        /// <summary>
        /// リアルタイムゲインチューニングの設定ファイルを読み込む
        /// </summary>
        private void ReadSettingFile()
        {
            Global global = Global.Instance;
            object func = global.GetValue(GlVarsKeys.DeviceFunction);
            object model = global.GetValue(GlVarsKeys.ModelType);

            // The real-time gain setting file named by rtgFileName is loaded through the
            // XmlDocuments helper.
            XmlDocument xmlDoc = XmlDocuments.GetXmlDocument(this.rtgFileName);

            // グループの取得
            XmlNodeList groupNodes = xmlDoc.GetElementsByTagName(XML_TAG_GROUP);

            List<RealTimeGainGroupItem> groupItemList = new List<RealTimeGainGroupItem>(groupNodes.Count);
            // Every group element, at any depth in the document, becomes one group item carrying
            // its caption plus the step and AT level lists that ReadStepNodes builds.
            foreach (XmlNode groupNode in groupNodes)
            {
                XmlAttributeCollection gAttributes = groupNode.Attributes;

                RealTimeGainGroupItem group = new RealTimeGainGroupItem();

                foreach (XmlAttribute gAttribute in gAttributes)
                {
                    // Only the caption attribute is taken. A group without one keeps the item's
                    // default caption.
                    if (gAttribute.Name == XML_ATTRIBUTE_CAPTION)
                    {
                        // 初期値を取得
                        group.Caption = LanguageXmlSettings.getTranslatedValue(gAttribute);
                    }
                }

                // ステップデータを取得
                List<RealTimeServoStep> stepList = new List<RealTimeServoStep>();
                List<RealTimeGainItem> alList = new List<RealTimeGainItem>();

                this.ReadStepNodes(groupNode, out stepList, out alList);

                group.ATLvList = alList;
                group.StepList = stepList;
                groupItemList.Add(group);
            }

            // The group list replaces the previous item data as a whole, even when the file has no
            // groups.
            dataSet_.ItemData = groupItemList;

            // FB補正 設定 関連情報設定
            // FBフィルタ設定
            XmlNodeList fbFilterSetNodes = xmlDoc.GetElementsByTagName(XML_TAG_FB_FILTER_SETTING);
            // Only the first FB filter setting element is used. When there is none, the previous
            // FB filter setting is kept.
            if (0 < fbFilterSetNodes.Count)
            {
                this.dataSet_.FBFiliterSettingItem = this.model_.ReadFBFilterSettingData(fbFilterSetNodes[0]);
            }
        }

    }
}
