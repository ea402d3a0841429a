/*
 * Handles file input and output for the frequency response measurement window. The CSV path packs
 * the current measurement condition, notch filter rows and amplitude/phase graph points into one
 * object for a writer. The XML path restores display settings, the measurement condition and notch
 * filters into the dataset. It then rebuilds the per-measurement speed command and feedback lists,
 * runs them through a frequency response converter and redraws the graphs. The remaining helpers
 * pick, validate and hand off files, and turn stored caption strings and comma- or pipe-separated
 * text into line types, colors, graph types, integers and value ranges.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Xml;
using System.Xml.Serialization;
using ZalroRo.Application.Data;
using ZalroRo.Application.Usb;
using ZalroRo.Common.Data;
using ZalroRo.Common.Utility;
using ZalroRo.Common.Xml;
using ZalroRo.GraphDataConverter.FrequencyResponce;
using ZalroRo.Application.Xml;
using ZalroRo.DataEditingSoftware.IOData;
using ZalroRo.DataEditingSoftware.IOData.Frequency.Response;
using ZalroRo.DataEditingSoftware.WindowSettings;
using ZalroRo.DeviceValue;
using ZalroRo.Service.Frequency;
using ZalroRo.Common.Config;
using ZalroRo.Application.Controls;
using ZalroRo.Resource;
using System.Windows.Forms;
using System.Windows.Interop;
using ZalroRo.Application.DeviceControls;

namespace ZalroRo.Application.Windows
{
    /// <summary>
    /// Interaction logic for FrequencyResponseMeasurementWindow.xaml
    /// </summary>
    public partial class FrequencyResponseMeasurementWindow : WindowBase
    {
        /// <summary>
        /// Writes the CSV file.
        /// </summary>
        /// <param name="filePath">CSVファイルパス。</param>
        private void WriteCsvFile(string filePath)
        {
            // The condition is taken from the dataset's values at the moment of the call, so the
            // CSV records whatever the window currently holds, not what was last loaded.
            var cond = CreateMeasurementCondition();

            // Everything the writer needs goes into one object so that a single Write call
            // produces the whole file. The two display texts are the formatted forms of the
            // shaking width speed and offset, alongside their numeric values in the condition.
            var data = new OutputFrequencyResponseData()
            {
                MeasurementCondition = cond,
                ShakingWidthSpeedDisplayText = ds.AddAmpSpeedText,
                ShakingWidthOffsetDisplayText = ds.AddAmpOffsetText,
                NotchFilters = notchFilterVm_.ToCsvOutputData(),
                GraphPoints = CreateGraphPoints(),
            };

            // The using block makes Dispose run on the writer after Write, including when Write
            // throws.
            using (var writer = new FrequencyResponseDataCsvWriter(filePath))
            {
                writer.Write(data);
            }
        }

        /// <summary>
        /// 測定条件を作成します。
        /// </summary>
        /// <returns></returns>
        private MeasurementCondition CreateMeasurementCondition()
        {
            // Dataset fields are renamed on the way out: MaxFrequency becomes MeasuringFrequency,
            // the AddAmp fields become ShakingWidthSpeed, ShakingWidthOffset and ShakingTime, and
            // MaxAmp becomes AllowableMaxVibrating. Read_Xmlfile maps the same fields back in
            // reverse.
            return new MeasurementCondition()
            {
                GainNo = ds.GainNo,
                MeasuringFrequency = ds.MaxFrequency,
                ShakingWidthSpeed = ds.AddAmpSpeed,
                ShakingWidthOffset = ds.AddAmpOffset,
                ShakingTime = ds.AddAmpTime,
                AllowableMaxVibrating = ds.MaxAmp,
                MeasuringTimes = ds.MeasuringTimes
            };
        }

        /// <summary>
        /// グラフ座標値作成メソッドです。
        /// </summary>
        private List<GraphPoint> CreateGraphPoints()
        {
            // One point is made per amplitude sample, and its Frequency comes from the amplitude X
            // value only. For example, 3 amplitude points give 3 GraphPoints, each pairing
            // amplitude X and Y with the phase Y at the same index.
            var points = new List<GraphPoint>();

            // The loop count comes from ampGraphData alone, and phGraphData is read at the same
            // index. The phase series must therefore hold at least as many points as the amplitude
            // series.
            for (var i = 0; i < ampGraphData.Count; i++)
            {
                var p = new GraphPoint()
                {
                    Frequency = ampGraphData[i].X,
                    Amplitude = ampGraphData[i].Y,
                    Phase = phGraphData[i].Y,
                };
                points.Add(p);
            }

            return points;
        }

        /// <summary>
        /// XMLファイルから周波数応答測定結果データを読みだします。
        /// </summary>
        /// <param name="xmlFilePath">"周波数応答測定結果データXMLファイル絶対パス名"</param>
        private void Read_Xmlfile(string xmlFilePath)
        {
            // These UI changes are applied before the path is checked, so they take effect even
            // when nothing is loaded.
            beginningAndStopButton.Visibility = Visibility.Visible;
            measurementFreqSelectionComboBox.IsEditable = true;
            accelerationGrid.IsEnabled = false;
            XmlDocument xml = new XmlDocument();
            // cnt holds the item count declared by the spectrum node currently being read.
            int cnt = 0;

            // Data must be a FrequencyResponseMeasurementDataSet. The as-cast yields null
            // otherwise, and the first property assignment below would then throw.
            FrequencyResponseMeasurementDataSet fRMesData = this.Data as FrequencyResponseMeasurementDataSet;
            // A null path skips all loading; only the UI state set above changes.
            if (xmlFilePath != null)
            {
                // Load throws on a missing file or malformed XML. Nothing here catches it, so the
                // exception reaches the caller.
                xml.Load(xmlFilePath);

                //【取込み】ソフトウェアバージョン、最終更新日、名称
                XmlNode applicationInfo = xml.SelectSingleNode(NODE_PATH_SOFTWAREINFO);
                // The software information node is optional and is only read when it is present.
                if (applicationInfo != null)
                {
                    string version = LanguageXmlSettings.getTranslatedValue(applicationInfo.Attributes[XML_ATTRBT_VERSION]);
                }
                //【取込み】表示条件
                XmlNode displayCondition = xml.SelectSingleNode(NODE_PATH_DISP_CONDITION);
                // When the display condition node is absent, the dataset keeps its previous scale,
                // phase, color, line and graph type settings.
                if (displayCondition != null)
                {
                    // Attribute values pass through the language settings before use, so the
                    // caption lookups below compare against translated text.
                    fRMesData.ScaleString = LanguageXmlSettings.getTranslatedValue(displayCondition.Attributes[XML_ATTRBT_AMPLITUDE]);
                    fRMesData.PhaseString = LanguageXmlSettings.getTranslatedValue(displayCondition.Attributes[XML_ATTRBT_PHASE]);
                    Color getGraphColor;
                    // The lookup's bool result is not checked. An unrecognised name still assigns
                    // the fallback color, DISPLAY_SETTING.lineColor_Value[0].
                    dictionaryColorFromString(LanguageXmlSettings.getTranslatedValue(displayCondition.Attributes[XML_ATTRBT_LINECOLOR]), out getGraphColor);
                    fRMesData.GraphColor = getGraphColor;
                    // The same out variable is reused for the background color; the line color has
                    // already been copied into the dataset.
                    dictionaryColorFromString(LanguageXmlSettings.getTranslatedValue(displayCondition.Attributes[XML_ATTRBT_BACKCOLOR]), out getGraphColor);
                    fRMesData.GraphAreaColor = getGraphColor;
                    FrequencyResponseMeasurementDataSet.LineTypes getLineType;
                    // An unmatched line type name leaves the value at 0 cast to LineTypes.
                    dictionaryLineTypesFromString(LanguageXmlSettings.getTranslatedValue(displayCondition.Attributes[XML_ATTRBT_LINEWIDTH]), out getLineType);
                    fRMesData.LineType = getLineType;
                    string gType = LanguageXmlSettings.getTranslatedValue(displayCondition.Attributes[XML_ATTRBT_GRAPH_TYPE]);
                    FrequencyResponseMeasurementDataSet.GraphTypes getGraphType;
                    // An unmatched graph type name leaves AmpAndPhase.
                    dictionaryGraphTypeFromString(gType, out getGraphType);
                    fRMesData.GraphType = getGraphType;

                    // fftWindow type
                    var fftWindow = string.Empty;

                    // When the FFT window attribute is missing, the empty default is what gets
                    // passed to SetFftWindowType.
                    XmlReaderUtility.GetTargetAttribute(displayCondition, XML_ATTRBT_FFTWINDOW, out fftWindow, "");
                    ds.SetFftWindowType(fftWindow);
                }

                //【取込み】測定条件
                try
                {
                    // The whole document is read a second time through XmlSerializer, using its
                    // OuterXml as the source. The root element must match what
                    // FrequencyResponseData expects, or Deserialize throws
                    // InvalidOperationException.
                    XmlSerializer xs = new XmlSerializer(typeof(FrequencyResponseData));
                    using (var sr = new StringReader(xml.OuterXml))
                    {
                        var vm = (FrequencyResponseData)xs.Deserialize(sr);

                        // Notch filters are restored from the deserialized object before the
                        // measurement condition is copied.
                        notchFilterVm_.ReflectFromInputData(vm);

                        var cond = vm.MeasurementCondition;
                        fRMesData.GainNo = cond.GainNo;
                        // isEditing is raised only around the MaxFrequency assignment. Code
                        // elsewhere that reads the flag sees it set during this one write and
                        // cleared for every other field.
                        isEditing = true;
                        fRMesData.MaxFrequency = cond.MeasuringFrequency;
                        isEditing = false;
                        fRMesData.AddAmpSpeed = cond.ShakingWidthSpeed;
                        fRMesData.AddAmpOffset = cond.ShakingWidthOffset;
                        fRMesData.AddAmpTime = cond.ShakingTime;
                        fRMesData.MaxAmp = cond.AllowableMaxVibrating;
                        fRMesData.MeasuringTimes = cond.MeasuringTimes;
                    }
                }
                catch (Exception ex)
                {
                    // The failure is logged and rethrown with a bare throw, so the stack trace is
                    // kept. The spectrum section below is then never reached.
                    Logger.ErrorException(LOG_EVENT_ID, ex);
                    throw;
                }

                //【取込み】周波数応答測定結果
                XmlNodeList nodesChild = xml.SelectNodes(NODE_PATH_SPECTRUM);
                // With no spectrum nodes, the existing measurement list and graphs are left as
                // they were.
                if (nodesChild.Count > 0)
                {
                    // The list is cleared and refilled with one empty entry per spectrum node.
                    // Each node then addresses its entry by its 1-based measuring-times attribute,
                    // so nodes may appear in any order. For example, nodes tagged 2 and then 1
                    // fill index 1 first and index 0 second.
                    freqRspMesDataList.Clear();
                    for (int i = 0; i < nodesChild.Count; i++)
                    {
                        freqRspMesDataList.Add(new FrequencyResponceMeasurementData());
                    }
                    for (int j = 0; j < nodesChild.Count; j++)
                    {
                        // int.Parse throws FormatException on a non-numeric attribute. A times
                        // value outside 1..node count makes the list indexer below throw
                        // ArgumentOutOfRangeException.
                        int readingTimes = int.Parse(LanguageXmlSettings.getTranslatedValue(nodesChild[j].Attributes[XML_ATTRBT_MEASURING_TIMES]));
                        cnt = int.Parse(LanguageXmlSettings.getTranslatedValue(nodesChild[j].Attributes[XML_ATTRBT_DATA_COUNT]));

                        // Presetting the capacity to the declared count avoids regrowing the lists
                        // while items are appended.
                        freqRspMesDataList[readingTimes - 1].SpeedCommandValueList.Capacity = cnt;
                        freqRspMesDataList[readingTimes - 1].SpeedFeedbackValueList.Capacity = cnt;

                        // The item loop runs to the declared count rather than to
                        // nodeGrandChild.Count. The data-count attribute must not exceed the
                        // number of item children, because XmlNodeList returns null past its end
                        // and the attribute access on null would throw.
                        XmlNodeList nodeGrandChild = nodesChild[j].SelectNodes(XML_TAG_ITEM);
                        int tmpSrcValue = 0;
                        int tmpDstValue = 0;
                        for (int i = 0; i < cnt; i++)
                        {
                            XmlNode node = nodeGrandChild[i];
                            // Both the speed command and the speed feedback value must parse as
                            // integers. If either fails, a plain Exception aborts the load, and by
                            // then the list has already been cleared.
                            if (!int.TryParse(LanguageXmlSettings.getTranslatedValue(node.Attributes[XML_ATTRBT_SPEED_COMMAND]), out tmpSrcValue) || !int.TryParse(LanguageXmlSettings.getTranslatedValue(node.Attributes[XML_ATTRBT_SPEED_FEEDBACK]), out tmpDstValue))
                            {
                                throw new Exception();
                            }
                            // Values are appended rather than assigned, so two nodes with the same
                            // measuring-times value add their items to the same entry.
                            freqRspMesDataList[readingTimes - 1].SpeedCommandValueList.Add(tmpSrcValue);
                            freqRspMesDataList[readingTimes - 1].SpeedFeedbackValueList.Add(tmpDstValue);
                        }
                    }

                    int bufferSize;
                    // The device helper computes the FFT sample count from the rounded maximum
                    // frequency and the shaking time.
                    int sampleCount = usb.FftResponceSampleCount((int)Math.Round(fRMesData.MaxFrequency), fRMesData.AddAmpTime);

                    // The bin width is the rounded maximum frequency divided by the buffer size.
                    // For example, a MaxFrequency of 1000.4 rounds to 1000, and with a buffer size
                    // of 2048 this gives a DeltaX of 0.48828125.
                    CalcBufferSize(sampleCount, out bufferSize);
                    ampGraphData.DeltaX = Math.Round(fRMesData.MaxFrequency) / bufferSize;
                    phGraphData.DeltaX = Math.Round(fRMesData.MaxFrequency) / bufferSize;

                    // StartX equals DeltaX, so the first plotted point sits one bin above zero
                    // frequency instead of at 0.
                    ampGraphData.StartX = ampGraphData.DeltaX;
                    phGraphData.StartX = phGraphData.DeltaX;

                    // FreqBase is given the same bin width so that other code in the dataset uses
                    // the same spacing as the graphs.
                    fRMesData.FreqBase = ampGraphData.DeltaX;


                    //FFT・Bode線図データ処理クラスのインスタンス生成
                    FrequencyResponceDataConverter converter = FrequencyResponceDataConverter.CreateInstance(ds.FftWindowType, bufferSize);
                    // The input array has bufferSize * 2 rows, with the command value in column 0
                    // and the feedback value in column 1. It is reused for every measurement and
                    // not cleared between them, so rows past a shorter measurement keep the
                    // earlier measurement's values. A measurement with more than bufferSize * 2
                    // values would overrun it.
                    int[,] tmpFftIn = new int[bufferSize * 2, 2];
                    for (int ix = 0; ix < freqRspMesDataList.Count; ix++)
                    {
                        // The measurement number is set 1-based both on the window and on the
                        // converter before each conversion. The same graph buffers are passed by
                        // ref on every pass.
                        numberOfMeasurement = ix + 1;
                        converter.MeasurementCount = numberOfMeasurement;
                        FrequencyResponceMeasurementData freqRspMeasData = freqRspMesDataList[ix];
                        List<int> tmpCommandValList = freqRspMeasData.SpeedCommandValueList;
                        List<int> tmpFeedbackValList = freqRspMeasData.SpeedFeedbackValueList;
                        for (int j = 0; j < tmpCommandValList.Count; j++)
                        {
                            tmpFftIn[j, 0] = tmpCommandValList[j];
                            tmpFftIn[j, 1] = tmpFeedbackValList[j];
                        }
                        converter.ToGraphData(tmpFftIn, ref amplGraphDataBuffer_, ref phaseGraphDataBuffer_);
                    }
                    // The FFT data is marked valid only after every measurement has been
                    // converted. The graph is drawn before the cursor frequency area is set.
                    isFftDataValid = true;
                    this.drawGraph();
                    SetCursorHighestLowerBoundFrequencyArea();
                    // The converter is disposed after drawing and the cursor setup are complete.
                    converter.Dispose();
                    converter = null;
                }
            }
        }

        /// <summary>
        /// ファイル選択ダイアログの表示とファイルの選択を行います
        /// </summary>
        /// <returns>選択された"XMLファイルの絶対パス"を返します。なお、選択が行われなった時はnullを返します。</returns>
        public string SelectFile()
        {
            // selectedFileName stays null when the dialog is cancelled or the chosen file fails
            // validation.
            string selectedFileName = null;
            string currentDirectory = "";//カレントディレクトリ
            string openingFileName = "";//オープンするファイル名
            OpenFileDialog dialog = new OpenFileDialog();

            // The dialog starts in the user's Personal (Documents) folder.
            dialog.InitialDirectory = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);//ダイアログでのフォルダ指定
            dialog.DefaultExt = FILE_EXTENTION;
            // The filter string joins the measurement file filter and the all-files filter with
            // the "|" separator that OpenFileDialog expects between filter pairs.
            dialog.Filter = FILE_FILTER + "|" + ALL_FILE_FILTER;
            // RestoreDirectory makes the dialog reset the process's current directory after it
            // closes.
            dialog.RestoreDirectory = true;
            // OpenDialogの表示
            if (showFileDialog(dialog).Equals(System.Windows.Forms.DialogResult.OK))
            {
                // 読み込むファイルを検証する
                if (CheckInputFile(dialog.FileName))
                {
                    // A file that fails CheckInputFile leaves the result null, and showInfoFlag is
                    // left unchanged in that case.
                    selectedFileName = dialog.FileName;
                    openingFileName = Path.GetFileName(selectedFileName);//オープンするファイル名
                    // The directory is derived by removing the file name from the full path. For
                    // example, C:\data\a.xml yields C:\data\, and that value is stored as the
                    // current directory setting.
                    currentDirectory = selectedFileName.Replace(openingFileName, "");//カレントディレクトリをファイル名から生成
                    Settings.SetValue("currentdirectory", currentDirectory, true);
                }
            }
            else
            {
                // Only a dialog result other than OK clears showInfoFlag.
                this.showInfoFlag = false;
            }

            return selectedFileName;
        }

        /// <summary>
        /// ファイルをドラッグドロップした時のイベント
        /// </summary>
        /// <param name="file">ドラッグドロップされたファイルのパス</param>
        protected override void OnDropFile(string file)
        {
            // A separate viewer window opens the dropped file, leaving this window's own data
            // untouched.
            FrequencyResponseMeasurementViewer fRMesViewer = new FrequencyResponseMeasurementViewer(this.connection_);
            // Both null and empty paths are rejected, and the viewer is never shown for them.
            if (file != null && file != "")
            {
                fRMesViewer.SetFile(file);
                fRMesViewer.Show();
            }
            // A viewer that is not visible, because it was never shown or did not stay open, is
            // closed so it does not linger hidden.
            if (!fRMesViewer.IsVisible) fRMesViewer.Close();
        }

        ///<summary>
        ///コマンドラインで設定されたファイルの入力チェックメソッドです。<para />
        ///コマンドラインから呼び出しfile＝XMLファイルであるかをチェックします。
        ///</summary>
        ///<param name="filePath">検証対象ファイルパス。</param>
        /// <returns>真ならば入力ファイルに問題無い。</returns>
        public override bool CheckInputFile(string filePath)
        {
            // Validation is passed to the base class with this window's model type, function and
            // file type criteria, the common dialog title and this window's error message key.
            return base.CheckInputFile(filePath, this.extCheckModelType, this.extCheckFunction, this.extCheckFileTypes,
                VPH_COMMON_DIALOGTITLE, "commonNonFrequencyResponseFileError", false);
        }

        /// <summary>
        /// 開くXMLファイルを設定します。
        /// </summary>
        /// <param name="xmlFilePath">XMLファイルパス。</param>
        public void SetFile(string xmlFilePath)
        {
            // Only the path is stored here; reading the file happens elsewhere.
            openXmlFile = xmlFilePath;
        }

        /// <summary>
        /// FileOpenメソッドです。<para/>
        /// このメソッドを呼び出す前にSetFile(string)か、SetFileList(List)してください。
        /// </summary>
        public void OpenFile()
        {
        }

        /// <summary>
        /// Suppresses the control in running.
        /// </summary>
        /// <param name="status">if set to <c>true</c> [status].</param>
        private void SuppressControlInRunning(bool status)
        {
            // Passing true enables and false disables the display condition group, the toolbar,
            // the acceleration grid, the close button and the notch filter panel together.
            dispConditionGp.IsEnabled = status;
            frequencyResponse_ToolBar.IsEnabled = status;
            accelerationGrid.IsEnabled = status;
            closeButton.IsEnabled = status;
            notchFilterPanel.IsEnabled = status;
        }

        /// <summary>
        /// Gets the global key value.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <returns></returns>
        public object GetGlobalKeyValue(GlobalVariableSet.GlobalKeys key)
        {
            // The result starts as false and is also what comes back for a missing key or a value
            // that is neither a string nor a bool.
            object result = false;

            if (this.global.Contains(key))
            {
                // The string case is chosen by the key's declared type, while the bool case checks
                // the stored value's runtime type.
                if (this.global.GetValueType(key) == typeof(string))
                {
                    result = this.global.GetValue(key) as string;
                }
                else if (this.global.GetValue(key).GetType() == typeof(bool))
                {
                    result = (bool)this.global.GetValue(key);
                }
            }

            return result;
        }

        #region Converter制御(dictionary)
        /// <summary>
        /// Lines type from string
        /// </summary>
        /// <param name="srcString">The SRC string.</param>
        /// <param name="lineType">Type of the line.</param>
        /// <returns>Result </returns>
        private bool dictionaryLineTypesFromString(string srcString, out FrequencyResponseMeasurementDataSet.LineTypes lineType)
        {
            // The caption loop has no break, so when captions repeat, the last match decides the
            // result.
            bool flag = false;
            // Without a match, the line type stays at 0 cast to LineTypes, and the method returns
            // false.
            lineType = 0;
            for (int i = 0; i < DISPLAY_SETTING.thickness_Caption.Length; i++)
            {
                if (srcString == DISPLAY_SETTING.thickness_Caption[i])
                {
                    // The content caption at the same index as the matched caption supplies the
                    // numeric line type.
                    lineType = (FrequencyResponseMeasurementDataSet.LineTypes)DISPLAY_SETTING.thickness_ContentCaption[i];
                    flag = true;
                }
            }
            if (!flag)
            {
                // When no translated caption matches, the enum member names and the English
                // literals are accepted instead.
                if (srcString == FrequencyResponseMeasurementDataSet.LineTypes.LineThin.ToString() || srcString == "Thin line")
                {
                    lineType = FrequencyResponseMeasurementDataSet.LineTypes.LineThin;
                    flag = true;
                }
                else if (srcString == FrequencyResponseMeasurementDataSet.LineTypes.LineBold.ToString() || srcString == "Bold line")
                {
                    lineType = FrequencyResponseMeasurementDataSet.LineTypes.LineBold;
                    flag = true;
                }
                else if (srcString == FrequencyResponseMeasurementDataSet.LineTypes.LineThick.ToString() || srcString == "Thick yarn line")
                {
                    lineType = FrequencyResponseMeasurementDataSet.LineTypes.LineThick;
                    flag = true;
                }
            }
            return flag;
        }

        /// <summary>
        /// Colors the name of from.
        /// </summary>
        /// <param name="srcString">The SRC string.</param>
        /// <param name="retColor">The ret color.</param>
        /// <returns>Result</returns>
        private bool dictionaryColorFromString(string srcString, out System.Windows.Media.Color retColor)
        {
            bool flag = false;
            // The first line color is the fallback returned with false when nothing matches.
            retColor = DISPLAY_SETTING.lineColor_Value[0];
            //一端、翻訳後の文字列で検索する。
            for (int i = 0; i < DISPLAY_SETTING.lineColor_Caption.Length; i++)
            {
                // Line color captions are searched first, then background captions, then fixed
                // color names. The first hit wins, and the break stops the scan.
                if (srcString == DISPLAY_SETTING.lineColor_Caption[i])
                {
                    retColor = DISPLAY_SETTING.lineColor_Value[i];
                    flag = true;
                    break;
                }
            }
            if (!flag)
            {
                for (int i = 0; i < DISPLAY_SETTING.background_Caption.Length; i++)
                {
                    if (srcString == DISPLAY_SETTING.background_Caption[i])
                    {
                        retColor = DISPLAY_SETTING.background_Value[i];
                        flag = true;
                        break;
                    }
                }
            }
            if (!flag)
            {
                //翻訳後の文字列で検索できない場合は、文字列比較で変換する
                if (srcString == System.Windows.Media.Colors.Red.ToString() || srcString == "Red")
                {
                    retColor = System.Windows.Media.Colors.Red;
                    flag = true;
                }
                else if (srcString == System.Windows.Media.Colors.Green.ToString() || srcString == "Green")
                {
                    retColor = System.Windows.Media.Colors.Green;
                    flag = true;
                }
                else if (srcString == System.Windows.Media.Colors.Blue.ToString() || srcString == "Blue")
                {
                    retColor = System.Windows.Media.Colors.Blue;
                    flag = true;
                }
                else if (srcString == System.Windows.Media.Colors.Yellow.ToString() || srcString == "Yellow")
                {
                    retColor = System.Windows.Media.Colors.Yellow;
                    flag = true;
                }
                else if (srcString == System.Windows.Media.Colors.Cyan.ToString() || srcString == "Cyan")
                {
                    retColor = System.Windows.Media.Colors.Cyan;
                    flag = true;
                }
                else if (srcString == System.Windows.Media.Colors.Purple.ToString() || srcString == "Purple")
                {
                    retColor = System.Windows.Media.Colors.Purple;
                    flag = true;
                }
                else if (srcString == System.Windows.Media.Colors.Black.ToString() || srcString == "Black")
                {
                    retColor = System.Windows.Media.Colors.Black;
                    flag = true;
                }
                else if (srcString == System.Windows.Media.Colors.White.ToString() || srcString == "White")
                {
                    retColor = System.Windows.Media.Colors.White;
                    flag = true;
                }
                else if (srcString == System.Windows.Media.Colors.Orange.ToString() || srcString == "Orange")
                {
                    retColor = System.Windows.Media.Colors.Orange;
                    flag = true;
                }
            }
            return flag;
        }

        /// <summary>
        /// Graph type from string
        /// </summary>
        /// <param name="srcString">The SRC string.</param>
        /// <param name="graphType">Type of the graph.</param>
        /// <returns>Result</returns>
        private bool dictionaryGraphTypeFromString(string srcString, out FrequencyResponseMeasurementDataSet.GraphTypes graphType)
        {
            bool flag = false;

            int retGraphType;
            // AmpAndPhase is the default whenever no lookup succeeds.
            graphType = FrequencyResponseMeasurementDataSet.GraphTypes.AmpAndPhase;
            //一端、翻訳後の文字列で検索する。
            for (int i = 0; i < DISPLAY_SETTING.screenSwitch_Caption.Length; i++)
            {
                // The caption must match, and the paired content caption must start with an
                // integer before its first comma. That integer is cast to GraphTypes.
                if (srcString == DISPLAY_SETTING.screenSwitch_Caption[i]
                    && Int32.TryParse(DISPLAY_SETTING.screenSwitch_ContentCaption[i].Split(',')[0].Trim(), out retGraphType))
                {
                    graphType = (FrequencyResponseMeasurementDataSet.GraphTypes)retGraphType;
                    flag = true;
                    break;
                }
            }
            if (!flag)
            {
                //翻訳後の文字列で検索できない場合は、文字列比較で変換する
                if (srcString == FrequencyResponseMeasurementDataSet.GraphTypes.AmpAndPhase.ToString() || srcString == "Amp&Phase")
                {
                    graphType = FrequencyResponseMeasurementDataSet.GraphTypes.AmpAndPhase;
                }
                else if (srcString == FrequencyResponseMeasurementDataSet.GraphTypes.Amplitude.ToString() || srcString == "Amplitude")
                {
                    graphType = FrequencyResponseMeasurementDataSet.GraphTypes.Amplitude;
                }
            }
            return flag;
        }


        /// <summary>
        /// Units from graph type
        /// </summary>
        /// <param name="graphType">Type of the graph.</param>
        /// <param name="unit">The unit.</param>
        /// <returns>Result</returns>
        private bool dictionaryUnitFromGraphType(FrequencyResponseMeasurementDataSet.GraphTypes graphType, out string unit)
        {
            bool flag = false;
            unit = "";
            // Content captions have the form "number,unit". For example, an entry "0,X" gives the
            // unit X for the graph type with value 0.
            foreach (string content in DISPLAY_SETTING.screenSwitch_ContentCaption)
            {
                string[] str = content.Split(',');
                int gType;
                // Only entries that split into exactly two parts with a numeric first part are
                // considered; others are skipped.
                if (2 == str.Length && Int32.TryParse(str[0], out gType))
                {
                    if (gType == (int)graphType)
                    {
                        unit = str[1];
                        flag = true;
                        break;
                    }
                }
            }
            return flag;
        }
        #endregion

        #region 型とStringの変換メソッド
        /// <summary>
        /// Gets the color from string.
        /// </summary>
        /// <param name="rgbString">The RGB string.</param>
        /// <param name="retColor">The ret color.</param>
        /// <returns>Result</returns>
        private bool getColorFromString(string rgbString, out Color retColor)
        {
            bool flag = true;
            // The input must hold at least three comma-separated parts; any parts after the third
            // are ignored. With fewer parts the method returns black and false.
            string[] colorString = rgbString.Split(',');
            if (colorString.Length < 3)
            {
                retColor = Color.FromRgb(0, 0, 0);
                return false;
            }
            int valueR;
            // Each channel is clamped to 0..255, and a clamp or a parse failure sets the result to
            // false. An unparsable channel stays 0. For example, "300,-5,abc" gives (255,0,0) and
            // returns false.
            if (Int32.TryParse(colorString[0], out valueR))
            {
                if (valueR < 0)
                {
                    valueR = 0;
                    flag = false;
                }
                else if (255 < valueR)
                {
                    valueR = 255;
                    flag = false;
                }
            }
            else
            {
                flag = false;
            }
            int valueG;
            if (Int32.TryParse(colorString[1], out valueG))
            {
                if (valueG < 0)
                {
                    valueG = 0;
                    flag = false;
                }
                else if (255 < valueG)
                {
                    valueG = 255;
                    flag = false;
                }
            }
            else
            {
                flag = false;
            }
            int valueB;
            if (Int32.TryParse(colorString[2], out valueB))
            {
                if (valueB < 0)
                {
                    valueB = 0;
                    flag = false;
                }
                else if (255 < valueB)
                {
                    valueB = 255;
                    flag = false;
                }
            }
            else
            {
                flag = false;
            }
            // A color is still produced when the result is false, built from the clamped or zeroed
            // channels.
            retColor = Color.FromRgb((byte)valueR, (byte)valueG, (byte)valueB);
            return flag;
        }

        /// <summary>
        /// Gets the color list from string.
        /// </summary>
        /// <param name="inString">In string.</param>
        /// <param name="outValues">Out values.</param>
        /// <returns>Result</returns>
        private bool getColorListFromString(string inString, out Color[] outValues)
        {
            bool flag = true;
            // The input is split on "|" into one color per segment. Segments that fail keep the
            // default Color value and make the result false. For example, "255,0,0|bad" gives two
            // entries, the second left at default.
            string[] tmpString = inString.Split('|');
            outValues = new Color[tmpString.Count()];
            int index = 0;
            foreach (string tmp in tmpString)
            {
                Color tmpColor;
                if (getColorFromString(tmp, out tmpColor))
                {
                    outValues.SetValue(tmpColor, index);
                }
                else
                {
                    flag = false;
                }
                index++;
            }
            return flag;
        }

        /// <summary>
        /// Gets the int list from string.
        /// </summary>
        /// <param name="inString">In string.</param>
        /// <param name="outValues">Out values.</param>
        /// <returns>Result</returns>
        private bool getIntListFromString(string inString, out int[] outValues)
        {
            bool flag = true;
            // The input is split on "|" into one integer per segment. Unparsable segments stay 0
            // and make the result false. An empty input yields one segment, which gives [0] and
            // false.
            string[] tmpString = inString.Split('|');
            outValues = new int[tmpString.Count()];
            int index = 0;
            foreach (string tmp in tmpString)
            {
                int retInt;
                if (Int32.TryParse(tmp, out retInt))
                {
                    outValues.SetValue(retInt, index);
                }
                else
                {
                    flag = false;
                }
                index++;
            }
            return flag;
        }

        /// <summary>
        /// XML node include AmpMin,AmpMax,PhaMin,PhaMax
        /// or Min,Max,Degits
        /// </summary>
        /// <param name="node">The node.</param>
        /// <param name="valueRange">The value range.</param>
        /// <param name="minMin">The min min.</param>
        /// <param name="maxMin">The max min.</param>
        /// <param name="defaultMin">The default min.</param>
        /// <param name="minMax">The min max.</param>
        /// <param name="maxMax">The max max.</param>
        /// <param name="defaultMax">The default max.</param>
        /// <param name="minDegits">The min degits.</param>
        /// <param name="maxDegits">The max degits.</param>
        /// <param name="defaultDegits">The default degits.</param>
        /// <returns>Result</returns>
        private bool getValueRangeStruct(
            XmlNode node, out ValueRangeStruct valueRange,
            int minMin, int maxMin, int defaultMin,
            int minMax, int maxMax, int defaultMax,
            int minDegits, int maxDegits, int defaultDegits)
        {
            bool flag = true;

            // min_value, max_value and degits fall back to their defaults when an attribute is
            // empty or an exception occurs. A non-empty unparsable value also falls back but sets
            // the result to false.
            valueRange = new ValueRangeStruct();
            int tmp;
            string getTmpString;
            try
            {
                getTmpString = LanguageXmlSettings.getTranslatedValue(node.Attributes["min_value"]);
                if (Int32.TryParse(getTmpString, out tmp))
                {
                    int ret = 0;
                    // A value outside minMin..maxMin sets the result to false. Whatever
                    // CheckMinMaxValue returns in ret is stored either way.
                    if (!CheckValue.CheckMinMaxValue(tmp, minMin, maxMin, out ret))
                    { flag = false; }
                    valueRange.minValue = ret;
                }
                else
                {
                    if (getTmpString != "") { flag = false; }
                    valueRange.minValue = defaultMin;
                }
            }
            catch (Exception)
            {
                // An exception while reading the attribute falls back to the default without
                // changing the result.
                valueRange.minValue = defaultMin;
            }
            try
            {
                getTmpString = LanguageXmlSettings.getTranslatedValue(node.Attributes["max_value"]);
                if (Int32.TryParse(getTmpString, out tmp))
                {
                    int ret = 0;
                    if (!CheckValue.CheckMinMaxValue(tmp, minMax, maxMax, out ret))
                    { flag = false; }
                    valueRange.maxValue = ret;
                }
                else
                {
                    if (getTmpString != "") { flag = false; }
                    valueRange.maxValue = defaultMax;
                }
            }
            catch (Exception)
            {
                valueRange.maxValue = defaultMax;
            }
            // An inverted range resets both bounds to their defaults and sets the result to false.
            // For example, a min of 10 and a max of 5 become defaultMin and defaultMax.
            if (valueRange.minValue > valueRange.maxValue)
            {
                flag = false;
                valueRange.minValue = defaultMin;
                valueRange.maxValue = defaultMax;
            }

            try
            {
                getTmpString = LanguageXmlSettings.getTranslatedValue(node.Attributes["degits"]);
                if (Int32.TryParse(getTmpString, out tmp))
                {
                    int ret = 0;
                    if (!CheckValue.CheckMinMaxValue(tmp, minDegits, maxDegits, out ret))
                    { flag = false; }
                    valueRange.degits = ret;
                }
                else
                {
                    if (getTmpString != "") { flag = false; }
                    valueRange.degits = defaultDegits;
                }
            }
            catch (Exception)
            {
                valueRange.degits = defaultDegits;
            }

            try
            {
                // init_value is checked against the bounds as finally resolved above, so the range
                // must be settled before this step.
                getTmpString = LanguageXmlSettings.getTranslatedValue(node.Attributes["init_value"]);
                if (Int32.TryParse(getTmpString, out tmp))
                {
                    int ret = 0;
                    if (!CheckValue.CheckMinMaxValue(tmp, valueRange.minValue, valueRange.maxValue, out ret))
                    { flag = false; }
                    valueRange.initValue = ret;
                }
                else
                {
                    // Unlike the other attributes, a non-numeric or empty init_value has no
                    // default and throws, with Source set to "error".
                    throw new Exception() { Source = "error" };
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return flag;
        }
        #endregion

    }
}
