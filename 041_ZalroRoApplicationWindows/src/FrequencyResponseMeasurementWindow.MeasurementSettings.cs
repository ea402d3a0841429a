/*
 * Sets up the frequency response window's graphs, prepares an FFT response run over USB, and saves
 * and restores the window's settings. setGraphArea gives a panel a logarithmic frequency axis, a
 * linear value axis, one red data graph and four cursors, and returns the data and scale objects
 * through out parameters. FftResponceSetting sends the drive values held in ds to the device. Only
 * when the device accepts them does it reset the counters, size the read buffer, clear both graphs
 * and create a new data converter. Three Save/Load pairs, told apart by the A, B and C suffixes on
 * their setting keys, copy combo box choices and drive values between the window and Settings, and
 * each Load ends with ds.SetForMeasure.
 */
namespace ZalroRo.Application.Windows
{
    using System.Diagnostics.CodeAnalysis;
    using System.Windows;
    using System.Windows.Interop;
    using System.Windows.Media;
    using System.Windows.Threading;
    using Microsoft.Practices.Prism.Interactivity.InteractionRequest;
    using ZalroRo.Application.Usb;
    using ZalroRo.Common.Config;
    using ZalroRo.Common.Graph;
    using ZalroRo.Common.Graph.Lib;
    using ZalroRo.Common.Mvvm;
    using ZalroRo.Common.Xml;
    using ZalroRo.DataEditingSoftware.IOData;
    using ZalroRo.DataEditingSoftware.WindowSettings;
    using ZalroRo.DeviceControlTask;
    using ZalroRo.GraphDataConverter.FrequencyResponce;
    using ZalroRo.Service.Frequency;
    using ZalroRo.Service.UnitSystem;
    using ZalroRo.Service.IOData;
    using ZalroRo.Service.Parameter;
    using ZalroRo.Service.Status;
    using System.Windows.Controls;

    /// <summary>
    /// FrequencyResponseMeasurementWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class FrequencyResponseMeasurementWindow : WindowBase
    {
        /// <summary>
        /// 周波数軸の表示幅（Hz、自動測定・比較画面と同じ10000）
        /// </summary>
        private const double FREQUENCY_MAXIMUM_SPAN = 10000;

        /// <summary>
        /// 測定グラフエリアの設定処理
        /// </summary>
        /// <param name="graphPanel">各グラフ表示パネル</param>
        /// <param name="grahpData">データポインタ</param>
        /// <param name="xScale">X方向値ポインタ</param>
        /// <param name="yScale">Y方向値ポインタ</param>
        private void setGraphArea(GraphPanel graphPanel, out MultiDeltaData grahpData, out LogScale xScale, out Scale2 yScale)
        {
            // 測定データの設定
            grahpData = new MultiDeltaData();
            // Marks the data as log-spaced in X to match the LogScale created next for the
            // frequency axis.
            grahpData.IsLogX = true;
            xScale = new LogScale();
            // 目盛り数 
            xScale.Div = 10;
            xScale.MaxScaleDiv = 10;
            xScale.MinScaleSpan = 45;
            // 数値表示幅
            xScale.ScaleTextWidth = 28;
            // 単位
            xScale.Label = FREQENCY_HZ;
            // The X range is given in log10 units: Start 0 stands for 10^0, and Span is
            // log10(10000) = 4, so the axis covers four decades up to FREQUENCY_MAXIMUM_SPAN.
            xScale.Start = 0;
            xScale.Span = System.Math.Log10(FREQUENCY_MAXIMUM_SPAN);
            //Y
            yScale = new Scale2();
            // The value axis is linear, with 8 divisions, a start of -2 and a span of 20, and tick
            // calculation switched off.
            yScale.Div = 8;
            yScale.MaxScaleDiv = 8;
            yScale.MinScaleSpan = 0;
            yScale.ScaleTextWidth = 40;
            yScale.Start = -2;
            yScale.Span = 20;
            yScale.DoCalTick = false;
            // Only the amplitude panel hides its last tick label; any other panel passed in keeps
            // it visible.
            yScale.IsLastTickLabelVisible = !ReferenceEquals(graphPanel, this.amplitudePanel);
           
            // The indexes used below depend on this order: graphPanel[0] is the ScrollGroup added
            // here, and graphPanel[0][0] is the DataGraph added to that group.
            graphPanel.Initialize(xScale, yScale);
            var group = new ScrollGroup(xScale, yScale);
            graphPanel.Add(group);
            var dataGraph = new DataGraph(grahpData);
            graphPanel[0].Add(dataGraph);
            // Draws the data graph added above as a solid red line one unit thick.
            graphPanel[0][0].Attribute.Color = Colors.Red;
            graphPanel[0][0].Attribute.Thickness = 1;
            graphPanel[0][0].Attribute.LineType = GraphAttribute.LineTypes.Solid;
            // Yscaleの方向を「↑」に変更し、グラフ画面を反転する。
            yScale.DirectionType = Scale.DirectionTypes.DirectionLEFT;
            //各スケールの最大最小をもとに、各スケールの表示幅を決定します。 一度は実行が必要
            graphPanel.LayoutScale();

            // Four cursors are attached to the first group: two built from the circle symbol and
            // two that share the diamond symbol.
            var symbol = new Symbol(Symbol.SymbolTypes.SymbolCircle);
            symbol.Attribute.Color = Colors.Lime;
            var cursor = new GraphCursor(symbol, graphPanel[0]);
            graphPanel.AddCursor(cursor);

            // The same circle Symbol object is recoloured and reused for the second cursor; no new
            // Symbol is created.
            symbol.Attribute.Color = Colors.Cyan;
            cursor = new GraphCursor(symbol, graphPanel[0]);
            graphPanel.AddCursor(cursor);
            // One diamond symbol is created and passed to both the third and the fourth cursor.
            var async = new Symbol(Symbol.SymbolTypes.SymbolDiamond);
            async.Attribute.Color = Colors.Orange;
            cursor = new GraphCursor(async, graphPanel[0]);
            graphPanel.AddCursor(cursor);
            cursor = new GraphCursor(async, graphPanel[0]);
            graphPanel.AddCursor(cursor);
        }

        /// <summary>
        /// ロック処理できなかったエラーを表示
        /// </summary>
        private void errorInUsbLock()
        {
            // ALREADY_MEASURED is filled with the type name of the object that currently holds the
            // USB lock, so the message names the holder.
            MessageBox.Show(string.Format(ALREADY_MEASURED, this.getLockWindowName()), COMMON_DIALOGTITLE, MessageBoxButton.OK, MessageBoxImage.Hand);
        }

        /// <summary>
        /// ロック取得ウインドウ名を取得する
        /// </summary>
        /// <returns>ロック取得ウインドウ名</returns>
        private string getLockWindowName()
        {
            // Gives the runtime type name of the lock owner, not a title or display text.
            return this.usb.LockObject.GetType().Name;
        }

        /// <summary>
        /// Usbをアンロックする
        /// </summary>
        private void usbUnLock()
        {
            // Passes this window as the owner when the measurement ends, the same object that
            // FftResponceSetting passes when it asks the device to start.
            this.usb.MesureringEnd(this);
        }

        /// <summary>
        /// 測定処理を停止する
        /// </summary>
        private void stopMesurering()
        {
            // Stopping is best effort: a UsbException is swallowed so a failed stop does not
            // interrupt the caller, while any other exception type still propagates.
            try
            {
                this.usb.FftResponceStop();

            }
            catch (UsbException)
            {
                // 何もしない
            }
        }

        /// <summary>
        /// 周波数応答設定送信
        /// </summary>
        private bool FftResponceSetting()
        {
            // 測定用設定送信
            int freq = (int)System.Math.Round(this.ds.MaxFrequency);
            // MaxFrequency is rounded to an int above, e.g. 999.6 becomes 1000. That one int is
            // sent to the device and later used for the sample count and the graph spacing.
            int speed = this.ds.AddAmpSpeed;
            int offset = this.ds.AddAmpOffset;
            int time = this.ds.AddAmpTime;
            int permitAmp = this.ds.MaxAmp;

            try
            {
                // A false return means the request was refused without an exception; it is treated
                // as the USB being locked by another owner. The user is told who holds the lock,
                // and counters, buffers and graphs from any earlier run are left untouched.
                if (!this.usb.FftResponceSetting(this, freq, speed, offset, time, permitAmp))
                {
                    this.errorInUsbLock();
                    return false;
                }
            }
            catch (UsbException e)
            {
                // A non-zero StatusCode shows the ILLEGAL_SPECTRUMDT message, and a zero code
                // shows the general USB_ACCESS_ERR message. In both cases the start/stop button is
                // set back to not running before returning false.
                if (e.StatusCode != 0)
                {
                    MessageBox.Show(ILLEGAL_SPECTRUMDT, COMMON_DIALOGTITLE, MessageBoxButton.OK, MessageBoxImage.Hand);
                }
                else
                {
                    MessageBox.Show(USB_ACCESS_ERR, COMMON_DIALOGTITLE, MessageBoxButton.OK, MessageBoxImage.Hand);
                }
                this.beginningAndStopButton.IsRunning= false;
                return false;
            }

            // 測定状態初期化
            this.numberOfMeasurement = 0;
            // Both counters are cleared only after the device has accepted the settings.
            this.numberOfReceived = 0;

            // Fft測定データ数、送信データ数の算出    
            if (freq < 1 || time < 1)
            {
                // A frequency or time below 1 ends the setup here, with the button and isRun both
                // reset, before FftResponceSampleCount is ever asked for a count.
                this.beginningAndStopButton.IsRunning = false;
                this.isRun = false;
                return false;
            }
          
            // The device layer decides how many samples one run returns for this frequency and
            // time. CalcBufferSize then turns that into the point count used for the graph spacing
            // and the converter.
            this.numberOfdata = this.usb.FftResponceSampleCount(freq, time);

            int sendDataCount;
            this.CalcBufferSize(this.numberOfdata, out sendDataCount);

            // Either count below 1 abandons the setup the same way as the check above.
            if (this.numberOfdata < 1 || sendDataCount < 1)
            {
                this.beginningAndStopButton.IsRunning = false;
                this.isRun = false;
                return false;
            }

            // Holds two int values per sample and is sized from numberOfdata, the raw sample
            // count, not from sendDataCount.
            this.readBuffer = new int[this.numberOfdata, 2];

            this.isFftDataValid = false;

            // グラフ初期化
            this.drawGraph();
            // Both graph data sets are emptied before their spacing is set for the new run.
            this.ampGraphData.Clean();
            this.phGraphData.Clean();

            // Point spacing is the frequency divided by the point count. For example, freq 1000
            // with 3000 samples gives sendDataCount 2048 and DeltaX = 1000 / 2048 ≈ 0.488.
            this.ampGraphData.DeltaX = (double)freq / (double)sendDataCount;
            this.phGraphData.DeltaX = (double)freq / (double)sendDataCount;
            // Both series start one step above zero instead of at 0, a value a logarithmic X axis
            // cannot place.
            this.ampGraphData.StartX = this.ampGraphData.DeltaX;
            this.phGraphData.StartX = this.phGraphData.DeltaX;

            // 測定無効データ数初期化
            this.numberOfNodata = 0;
            // The list is rebuilt with one empty FrequencyResponceMeasurementData per requested
            // measurement, e.g. MeasuringTimes 3 gives three entries; zero or a negative count
            // leaves it empty.
            this.freqRspMesDataList.Clear();
            for (int i = 0; i < this.ds.MeasuringTimes; ++i)
            {
                this.freqRspMesDataList.Add(new FrequencyResponceMeasurementData());
            }

            // A new converter is created for each setup from the current FFT window type and the
            // same sendDataCount used for DeltaX, so the graphs and the converter share one point
            // count.
            this.graphDataConverter_ = FrequencyResponceDataConverter.CreateInstance(this.ds.FftWindowType, sendDataCount);

            return true;
        }

        /// <summary>
        /// バッファサイズ計算
        /// </summary>
        /// <param name="sampleCount">データ数</param>
        /// <param name="bufferSize">送信データ数</param>
        /// <returns>バッファサイズ</returns>
        private int CalcBufferSize(int sampleCount, out int bufferSize)
        {
            // ローカル変数の宣言
            int ret = 0;
            bufferSize = 32767;
            // The search starts at 2^10 = 1024 and doubles until it reaches at least sampleCount,
            // and the result is half of that power of two. Examples: 1000 gives 1024 and then 512;
            // 1025 gives 2048 and then 1024; 3000 gives 4096 and then 2048. Any count up to 1024,
            // including 0 or a negative count, gives 512.
            int size = (int)System.Math.Pow(2, 10);

            while (true)
            {
                if (sampleCount <= size)
                {
                    // This break is the only way out of the loop, so when the method returns,
                    // bufferSize holds half of the power of two that was found.
                    bufferSize = size / 2;
                    break;
                }
                size *= 2;
            }

            return ret;
        }

        /// <summary>
        ///  ウインドウタイトル初期化処理
        /// </summary>
        private void InitializeTitle()
        {
            this.Title = WINDOW_TITLE;
        }

        /// <summary>
        ///  AppConfig保存処理
        /// </summary>
        private void SaveAppconfigVC2()
        {
            // Only keys that already exist in Settings are written. A missing key is skipped and
            // never created, so the set of saved values is fixed by whatever defines the settings.
            if (Settings.ContainsName("SpectrumResponseAmplitudeA"))
            {
                // Combo boxes are stored as their SelectedIndex, which LoadAppconfigVC2 reads back
                // with an int cast.
                Settings.SetValue("SpectrumResponseAmplitudeA", this.amplitudeSelectionComboBox.SelectedIndex, false);
            }

            if (Settings.ContainsName("SpectrumResponsePhaseA"))
            {
                Settings.SetValue("SpectrumResponsePhaseA", this.phaseSelectionComboBox.SelectedIndex, false);
            }

            if (Settings.ContainsName("SpectrumResponseLineColorA"))
            {
                Settings.SetValue("SpectrumResponseLineColorA", this.colorSelectionComboBox.SelectedIndex, false);
            }

            if (Settings.ContainsName("SpectrumResponseGraphAreaColorA"))
            {
                Settings.SetValue("SpectrumResponseGraphAreaColorA", this.backgroundSelectionComboBox.SelectedIndex, false);
            }

            if (Settings.ContainsName("SpectrumResponseLineTypeA"))
            {
                Settings.SetValue("SpectrumResponseLineTypeA", this.thicknessSelectionComboBox.SelectedIndex, false);
            }

            if (Settings.ContainsName("SpectrumResponseGraphTypeA"))
            {
                Settings.SetValue("SpectrumResponseGraphTypeA", this.screenSwitchSelectionComboBox.SelectedIndex, false);
            }

            if (Settings.ContainsName("SpectrumResponseFreqSpectrumA"))
            {
                Settings.SetValue("SpectrumResponseFreqSpectrumA", this.measurementFreqSelectionComboBox.SelectedIndex, false);
            }

            if (Settings.ContainsName("SpectrumResponseSpeedInstructionA"))
            {
                // Text boxes are stored as their raw Text without parsing. LoadAppconfigVC2 parses
                // them back with int.TryParse and ignores text that is not an integer.
                Settings.SetValue("SpectrumResponseSpeedInstructionA", this.speedInstructionTextBox.Text, false);
            }

            if (Settings.ContainsName("SpectrumResponseOffsetA"))
            {
                Settings.SetValue("SpectrumResponseOffsetA", this.offSetTextBox.Text, false);
            }

            if (Settings.ContainsName("SpectrumResponseExcitationTimeA"))
            {
                Settings.SetValue("SpectrumResponseExcitationTimeA", this.excitationTimeTextBox.Text, false);
            }

            if (Settings.ContainsName("SpectrumResponsePermissibleMaxSwingA"))
            {
                Settings.SetValue("SpectrumResponsePermissibleMaxSwingA", this.permissibleMaximumSwingingTextBox.Text, false);
            }

            if (Settings.ContainsName("SpectrumResponseMsurementCountA"))
            {
                Settings.SetValue("SpectrumResponseMsurementCountA", this.measurementCountTextBox.Text, false);
            }
            // All values are set first, and Settings.Save runs once at the end.
            Settings.Save();
        }

        /// <summary>
        /// AppConfig保存処理
        /// </summary>
        private void SaveAppconfigVPS()
        {
            // Same steps as SaveAppconfigVC2 but with keys ending in B. It reads the same
            // controls, so the current screen values are written under the B keys.
            if (Settings.ContainsName("SpectrumResponseAmplitudeB"))
            {
                Settings.SetValue("SpectrumResponseAmplitudeB", this.amplitudeSelectionComboBox.SelectedIndex, false);
            }

            if (Settings.ContainsName("SpectrumResponsePhaseB"))
            {
                Settings.SetValue("SpectrumResponsePhaseB", this.phaseSelectionComboBox.SelectedIndex, false);
            }

            if (Settings.ContainsName("SpectrumResponseLineColorB"))
            {
                Settings.SetValue("SpectrumResponseLineColorB", this.colorSelectionComboBox.SelectedIndex, false);
            }

            if (Settings.ContainsName("SpectrumResponseGraphAreaColorB"))
            {
                Settings.SetValue("SpectrumResponseGraphAreaColorB", this.backgroundSelectionComboBox.SelectedIndex, false);
            }

            if (Settings.ContainsName("SpectrumResponseLineTypeB"))
            {
                Settings.SetValue("SpectrumResponseLineTypeB", this.thicknessSelectionComboBox.SelectedIndex, false);
            }

            if (Settings.ContainsName("SpectrumResponseGraphTypeB"))
            {
                Settings.SetValue("SpectrumResponseGraphTypeB", this.screenSwitchSelectionComboBox.SelectedIndex, false);
            }

            if (Settings.ContainsName("SpectrumResponseFreqSpectrumB"))
            {
                Settings.SetValue("SpectrumResponseFreqSpectrumB", this.measurementFreqSelectionComboBox.SelectedIndex, false);
            }

            if (Settings.ContainsName("SpectrumResponseSpeedInstructionB"))
            {
                Settings.SetValue("SpectrumResponseSpeedInstructionB", this.speedInstructionTextBox.Text, false);
            }

            if (Settings.ContainsName("SpectrumResponseOffsetB"))
            {
                Settings.SetValue("SpectrumResponseOffsetB", this.offSetTextBox.Text, false);
            }

            if (Settings.ContainsName("SpectrumResponseExcitationTimeB"))
            {
                Settings.SetValue("SpectrumResponseExcitationTimeB", this.excitationTimeTextBox.Text, false);
            }

            if (Settings.ContainsName("SpectrumResponsePermissibleMaxSwingB"))
            {
                Settings.SetValue("SpectrumResponsePermissibleMaxSwingB", this.permissibleMaximumSwingingTextBox.Text, false);
            }

            if (Settings.ContainsName("SpectrumResponseMsurementCountB"))
            {
                Settings.SetValue("SpectrumResponseMsurementCountB", this.measurementCountTextBox.Text, false);
            }
            Settings.Save();
        }
        /// <summary>
        ///  AppConfig保存処理
        /// </summary>
        private void SaveAppconfigVPH()
        {
            // Same steps with keys ending in C, except that the five drive values further down
            // come from fields rather than from the text boxes.
            if (Settings.ContainsName("SpectrumResponseAmplitudeC"))
            {
                Settings.SetValue("SpectrumResponseAmplitudeC", this.amplitudeSelectionComboBox.SelectedIndex, false);
            }

            if (Settings.ContainsName("SpectrumResponsePhaseC"))
            {
                Settings.SetValue("SpectrumResponsePhaseC", this.phaseSelectionComboBox.SelectedIndex, false);
            }

            if (Settings.ContainsName("SpectrumResponseLineColorC"))
            {
                Settings.SetValue("SpectrumResponseLineColorC", this.colorSelectionComboBox.SelectedIndex, false);
            }

            if (Settings.ContainsName("SpectrumResponseGraphAreaColorC"))
            {
                Settings.SetValue("SpectrumResponseGraphAreaColorC", this.backgroundSelectionComboBox.SelectedIndex, false);
            }

            if (Settings.ContainsName("SpectrumResponseLineTypeC"))
            {
                Settings.SetValue("SpectrumResponseLineTypeC", this.thicknessSelectionComboBox.SelectedIndex, false);
            }

            if (Settings.ContainsName("SpectrumResponseGraphTypeC"))
            {
                Settings.SetValue("SpectrumResponseGraphTypeC", this.screenSwitchSelectionComboBox.SelectedIndex, false);
            }

            if (Settings.ContainsName("SpectrumResponseFreqSpectrumC"))
            {
                Settings.SetValue("SpectrumResponseFreqSpectrumC", this.measurementFreqSelectionComboBox.SelectedIndex, false);
            }

            if (Settings.ContainsName("SpectrumResponseSpeedInstructionC"))
            {
                // These five values are saved as strings from the validAddAmpSpeed,
                // validAddAmpOffSet, validAddAmpTime, validMaxAmp and validMeasuringTimes fields.
                // What the text boxes currently show does not affect them, and LoadAppconfigVPH
                // sets the same fields when it reads them back.
                Settings.SetValue("SpectrumResponseSpeedInstructionC", this.validAddAmpSpeed.ToString(), false);
            }

            if (Settings.ContainsName("SpectrumResponseOffsetC"))
            {
                Settings.SetValue("SpectrumResponseOffsetC", this.validAddAmpOffSet.ToString(), false);
            }

            if (Settings.ContainsName("SpectrumResponseExcitationTimeC"))
            {
                Settings.SetValue("SpectrumResponseExcitationTimeC", this.validAddAmpTime.ToString(), false);
            }

            if (Settings.ContainsName("SpectrumResponsePermissibleMaxSwingC"))
            {
                Settings.SetValue("SpectrumResponsePermissibleMaxSwingC", this.validMaxAmp.ToString(), false);
            }

            if (Settings.ContainsName("SpectrumResponseMsurementCountC"))
            {
                Settings.SetValue("SpectrumResponseMsurementCountC", this.validMeasuringTimes.ToString(), false);
            }
            Settings.Save();
        }

        /// <summary>
        /// AppConfig読み込み処理
        /// </summary>
        private void LoadAppconfigVC2()
        {
            // -1 is only a starting value; each branch overwrites loadValue before using it.
            int loadValue = -1;
            if (Settings.ContainsName("SpectrumResponseAmplitudeA"))
            {
                // The stored value is unboxed straight to int and applied only when
                // CheckComboBoxIndex accepts it for that combo box. A rejected index leaves the
                // current selection unchanged.
                loadValue = (int)Settings.GetValue("SpectrumResponseAmplitudeA");
                if (CheckComboBoxIndex(this.amplitudeSelectionComboBox, loadValue))
                {
                    this.amplitudeSelectionComboBox.SelectedIndex = loadValue;
                }
            }

            if (Settings.ContainsName("SpectrumResponsePhaseA"))
            {
                loadValue = (int)Settings.GetValue("SpectrumResponsePhaseA");
                if (CheckComboBoxIndex(this.phaseSelectionComboBox, loadValue))
                {
                    this.phaseSelectionComboBox.SelectedIndex = loadValue;
                }
            }

            if (Settings.ContainsName("SpectrumResponseLineColorA"))
            {
                loadValue = (int)Settings.GetValue("SpectrumResponseLineColorA");
                if (CheckComboBoxIndex(this.colorSelectionComboBox, loadValue))
                {
                    this.colorSelectionComboBox.SelectedIndex = loadValue;
                }
            }

            if (Settings.ContainsName("SpectrumResponseGraphAreaColorA"))
            {
                loadValue = (int)Settings.GetValue("SpectrumResponseGraphAreaColorA");
                if (CheckComboBoxIndex(this.backgroundSelectionComboBox, loadValue))
                {
                    this.backgroundSelectionComboBox.SelectedIndex = loadValue;
                }
            }

            if (Settings.ContainsName("SpectrumResponseLineTypeA"))
            {
                loadValue = (int)Settings.GetValue("SpectrumResponseLineTypeA");
                if (CheckComboBoxIndex(this.thicknessSelectionComboBox, loadValue))
                {
                    this.thicknessSelectionComboBox.SelectedIndex = loadValue;
                }
            }

            if (Settings.ContainsName("SpectrumResponseGraphTypeA"))
            {
                loadValue = (int)Settings.GetValue("SpectrumResponseGraphTypeA");
                if (CheckComboBoxIndex(this.screenSwitchSelectionComboBox, loadValue))
                {
                    this.screenSwitchSelectionComboBox.SelectedIndex = loadValue;
                }
            }

            if (Settings.ContainsName("SpectrumResponseFreqSpectrumA"))
            {
                loadValue = (int)Settings.GetValue("SpectrumResponseFreqSpectrumA");
                if (CheckComboBoxIndex(this.measurementFreqSelectionComboBox, loadValue))
                {
                    this.measurementFreqSelectionComboBox.SelectedIndex = loadValue;
                    // Besides selecting the item, ChangeMeasurementFreq is called directly with
                    // the loaded index.
                    this.ChangeMeasurementFreq(measurementFreqSelectionComboBox, loadValue);
                }
            }

            // TryParse both checks and converts: when the stored text is not an integer, the ds
            // field keeps its current value. The cast to string matches SaveAppconfigVC2, which
            // stores these values as text.
            if (Settings.ContainsName("SpectrumResponseSpeedInstructionA") && int.TryParse((string)Settings.GetValue("SpectrumResponseSpeedInstructionA"), out loadValue))
            {
                this.ds.AddAmpSpeed=loadValue;
            }

            if (Settings.ContainsName("SpectrumResponseOffsetA") && int.TryParse((string)Settings.GetValue("SpectrumResponseOffsetA"), out loadValue))
            {
                this.ds.AddAmpOffset = loadValue;
            }

            if (Settings.ContainsName("SpectrumResponseExcitationTimeA") && int.TryParse((string)Settings.GetValue("SpectrumResponseExcitationTimeA"), out loadValue))
            {
                this.ds.AddAmpTime = loadValue;
            }

            if (Settings.ContainsName("SpectrumResponsePermissibleMaxSwingA") && int.TryParse((string)Settings.GetValue("SpectrumResponsePermissibleMaxSwingA"), out loadValue))
            {
                this.ds.MaxAmp=loadValue;
            }

            if (Settings.ContainsName("SpectrumResponseMsurementCountA") && int.TryParse((string)Settings.GetValue("SpectrumResponseMsurementCountA"), out loadValue))
            {
                this.ds.MeasuringTimes =loadValue;
            }
            // SetForMeasure runs once, after every ds field has been assigned, so it sees the
            // complete set of loaded values.
            this.ds.SetForMeasure();
        }

        /// <summary>
        /// AppConfig読み込み処理
        /// </summary>
        private void LoadAppconfigVPS()
        {
            // Same steps as LoadAppconfigVC2 but reading the keys ending in B.
            int loadValue = -1;
            if (Settings.ContainsName("SpectrumResponseAmplitudeB"))
            {
                loadValue = (int)Settings.GetValue("SpectrumResponseAmplitudeB");
                if (CheckComboBoxIndex(this.amplitudeSelectionComboBox, loadValue))
                {
                    this.amplitudeSelectionComboBox.SelectedIndex = loadValue;
                }
            }

            if (Settings.ContainsName("SpectrumResponsePhaseB"))
            {
                loadValue = (int)Settings.GetValue("SpectrumResponsePhaseB");
                if (CheckComboBoxIndex(this.phaseSelectionComboBox, loadValue))
                {
                    this.phaseSelectionComboBox.SelectedIndex = loadValue;
                }
            }

            if (Settings.ContainsName("SpectrumResponseLineColorB"))
            {
                loadValue = (int)Settings.GetValue("SpectrumResponseLineColorB");
                if (CheckComboBoxIndex(this.colorSelectionComboBox, loadValue))
                {
                    this.colorSelectionComboBox.SelectedIndex = loadValue;
                }
            }

            if (Settings.ContainsName("SpectrumResponseGraphAreaColorB"))
            {
                loadValue = (int)Settings.GetValue("SpectrumResponseGraphAreaColorB");
                if (CheckComboBoxIndex(this.backgroundSelectionComboBox, loadValue))
                {
                    this.backgroundSelectionComboBox.SelectedIndex = loadValue;
                }
            }

            if (Settings.ContainsName("SpectrumResponseLineTypeB"))
            {
                loadValue = (int)Settings.GetValue("SpectrumResponseLineTypeB");
                if (CheckComboBoxIndex(this.thicknessSelectionComboBox, loadValue))
                {
                    this.thicknessSelectionComboBox.SelectedIndex = loadValue;
                }
            }

            if (Settings.ContainsName("SpectrumResponseGraphTypeB"))
            {
                loadValue = (int)Settings.GetValue("SpectrumResponseGraphTypeB");
                if (CheckComboBoxIndex(this.screenSwitchSelectionComboBox, loadValue))
                {
                    this.screenSwitchSelectionComboBox.SelectedIndex = loadValue;
                }
            }

            if (Settings.ContainsName("SpectrumResponseFreqSpectrumB"))
            {
                loadValue = (int)Settings.GetValue("SpectrumResponseFreqSpectrumB");
                if (CheckComboBoxIndex(this.measurementFreqSelectionComboBox, loadValue))
                {
                    this.measurementFreqSelectionComboBox.SelectedIndex = loadValue;
                    // As in the other loaders, the measurement frequency change is applied
                    // straight after its index is restored.
                    this.ChangeMeasurementFreq(measurementFreqSelectionComboBox, loadValue);
                }
            }

            if (Settings.ContainsName("SpectrumResponseSpeedInstructionB") && int.TryParse((string)Settings.GetValue("SpectrumResponseSpeedInstructionB"), out loadValue))
            {
                this.ds.AddAmpSpeed = loadValue;
            }

            if (Settings.ContainsName("SpectrumResponseOffsetB") && int.TryParse((string)Settings.GetValue("SpectrumResponseOffsetB"), out loadValue))
            {
                this.ds.AddAmpOffset=loadValue;
            }

            if (Settings.ContainsName("SpectrumResponseExcitationTimeB") && int.TryParse((string)Settings.GetValue("SpectrumResponseExcitationTimeB"), out loadValue))
            {
                this.ds.AddAmpTime=loadValue;
            }

            if (Settings.ContainsName("SpectrumResponsePermissibleMaxSwingB") && int.TryParse((string)Settings.GetValue("SpectrumResponsePermissibleMaxSwingB"), out loadValue))
            {
                this.ds.MaxAmp=loadValue;
            }

            if (Settings.ContainsName("SpectrumResponseMsurementCountB") && int.TryParse((string)Settings.GetValue("SpectrumResponseMsurementCountB"), out loadValue))
            {
                this.ds.MeasuringTimes=loadValue;
            }
            // SetForMeasure again runs only after all B values have been applied.
            this.ds.SetForMeasure();
        }
        /// <summary>
        /// AppConfig読み込み処理
        /// </summary>
        private void LoadAppconfigVPH()
        {
            // Reads the C keys like the other loaders. It also copies each parsed drive value into
            // its matching valid field, so SaveAppconfigVPH writes the same numbers back.
            int loadValue = -1;
            if (Settings.ContainsName("SpectrumResponseAmplitudeC"))
            {
                loadValue = (int)Settings.GetValue("SpectrumResponseAmplitudeC");
                if (CheckComboBoxIndex(this.amplitudeSelectionComboBox, loadValue))
                {
                    this.amplitudeSelectionComboBox.SelectedIndex = loadValue;
                }
            }

            if (Settings.ContainsName("SpectrumResponsePhaseC"))
            {
                loadValue = (int)Settings.GetValue("SpectrumResponsePhaseC");
                if (CheckComboBoxIndex(this.phaseSelectionComboBox, loadValue))
                {
                    this.phaseSelectionComboBox.SelectedIndex = loadValue;
                }
            }

            if (Settings.ContainsName("SpectrumResponseLineColorC"))
            {
                loadValue = (int)Settings.GetValue("SpectrumResponseLineColorC");
                if (CheckComboBoxIndex(this.colorSelectionComboBox, loadValue))
                {
                    this.colorSelectionComboBox.SelectedIndex = loadValue;
                }
            }

            if (Settings.ContainsName("SpectrumResponseGraphAreaColorC"))
            {
                loadValue = (int)Settings.GetValue("SpectrumResponseGraphAreaColorC");
                if (CheckComboBoxIndex(this.backgroundSelectionComboBox, loadValue))
                {
                    this.backgroundSelectionComboBox.SelectedIndex = loadValue;
                }
            }

            if (Settings.ContainsName("SpectrumResponseLineTypeC"))
            {
                loadValue = (int)Settings.GetValue("SpectrumResponseLineTypeC");
                if (CheckComboBoxIndex(this.thicknessSelectionComboBox, loadValue))
                {
                    this.thicknessSelectionComboBox.SelectedIndex = loadValue;
                }
            }

            if (Settings.ContainsName("SpectrumResponseGraphTypeC"))
            {
                loadValue = (int)Settings.GetValue("SpectrumResponseGraphTypeC");
                if (CheckComboBoxIndex(this.screenSwitchSelectionComboBox, loadValue))
                {
                    this.screenSwitchSelectionComboBox.SelectedIndex = loadValue;
                }
            }

            if (Settings.ContainsName("SpectrumResponseFreqSpectrumC"))
            {
                loadValue = (int)Settings.GetValue("SpectrumResponseFreqSpectrumC");
                if (CheckComboBoxIndex(this.measurementFreqSelectionComboBox, loadValue))
                {
                    this.measurementFreqSelectionComboBox.SelectedIndex = loadValue;
                    this.ChangeMeasurementFreq(measurementFreqSelectionComboBox, loadValue);
                }
            }

            if (Settings.ContainsName("SpectrumResponseSpeedInstructionC") && int.TryParse((string)Settings.GetValue("SpectrumResponseSpeedInstructionC"), out loadValue))
            {
                this.ds.AddAmpSpeed=loadValue;
                // The valid field is updated only when parsing succeeds, in step with the ds field
                // set just above.
                this.validAddAmpSpeed = loadValue;
            }

            if (Settings.ContainsName("SpectrumResponseOffsetC") && int.TryParse((string)Settings.GetValue("SpectrumResponseOffsetC"), out loadValue))
            {
                this.ds.AddAmpOffset=loadValue;
                this.validAddAmpOffSet = loadValue;
            }

            if (Settings.ContainsName("SpectrumResponseExcitationTimeC") && int.TryParse((string)Settings.GetValue("SpectrumResponseExcitationTimeC"), out loadValue))
            {
                this.ds.AddAmpTime=loadValue;
                this.validAddAmpTime = loadValue;
            }

            if (Settings.ContainsName("SpectrumResponsePermissibleMaxSwingC") && int.TryParse((string)Settings.GetValue("SpectrumResponsePermissibleMaxSwingC"), out loadValue))
            {
                this.ds.MaxAmp=loadValue;
                this.validMaxAmp = loadValue;
            }

            if (Settings.ContainsName("SpectrumResponseMsurementCountC") && int.TryParse((string)Settings.GetValue("SpectrumResponseMsurementCountC"), out loadValue))
            {
                this.ds.MeasuringTimes=loadValue;
                this.validMeasuringTimes = loadValue;
            }
            // As in the other loaders, SetForMeasure runs last, after both ds and the valid fields
            // hold the loaded values.
            this.ds.SetForMeasure();
        }
    }
}
