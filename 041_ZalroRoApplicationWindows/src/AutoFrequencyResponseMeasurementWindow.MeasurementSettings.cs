/*
 * Builds the logarithmic frequency graphs, prepares and stops a frequency-response measurement
 * over the USB link, and saves or restores the window's inputs in application settings.
 * setGraphArea gives a panel fixed axes, a red trace and four cursors, and hands back the data and
 * scale objects through out parameters. FftResponceSetting sends the conditions held in ds to usb,
 * sizes the read buffer and the plotting step with CalcBufferSize, and resets the counters, graph
 * data, measurement list and converter that the rest of the class shares. The save and load
 * methods read and write one set of keys for each of the suffixes A, B and C. SaveAppconfigVPH and
 * LoadAppconfigVPH also go through the valid* fields rather than only the text boxes.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using ZalroRo.Application.Data;
using ZalroRo.Application.Usb;
using ZalroRo.Common.Config;
using ZalroRo.Common.Graph.Lib;
using ZalroRo.Common.Mvvm;
using ZalroRo.GraphDataConverter;
using ZalroRo.GraphDataConverter.FrequencyResponce;
using ZalroRo.Service.Status;
using ZalroRo.Service.UnitSystem;
using System.IO.Ports;
using System.Windows.Threading;
using System.Windows.Forms;
using Button = System.Windows.Controls.Button;
using ZalroRo.Resource;
using System.Windows.Media.TextFormatting;
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;
using ZalroRo.DeviceControlTask;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Interactivity;
using System.Windows.Interop;
using System.Windows.Media.Media3D;
using ZalroRo.Common.Windows;

namespace ZalroRo.Application.Windows
{
    /// <summary>
    /// AutoFrequencyResponseMeasurementWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class AutoFrequencyResponseMeasurementWindow : WindowBase
    {
        /// <summary>
        /// グラフエリアの設定
        /// </summary>
        /// <param name="graphPanel">対象グラフエリア</param>
        /// <param name="grahpData">out:表示グラフのデータ</param>
        /// <param name="xScale">out:表示グラフのX軸</param>
        /// <param name="yScale">out:表示グラフのY軸</param>
        private void setGraphArea(ZalroRo.Common.Graph.GraphPanel graphPanel, out MultiDeltaData grahpData,
                                  out LogScale xScale, out Scale2 yScale)
        {
            // 表示グラフの作成
            grahpData = new MultiDeltaData();
            // The data is flagged as logarithmic in X so that it lines up with the LogScale
            // created below.
            grahpData.IsLogX = true;

            // X軸の作成
            xScale = new LogScale();
            xScale.Div = 10;                         // 表示分割数
            xScale.MaxScaleDiv = 10;                 // メモリ(大)の分割数
            xScale.MinScaleSpan = 45d;               // メモリ(中)の最小表示間隔
            xScale.ScaleTextWidth = 28d;             // メモリの文字列表示幅
            xScale.Label = FREQENCY_HZ;      // メモリラベル
            xScale.Start = 0d;                       // 開始表示値
            // Math.Log10(10000) = 4, so the axis is four decades wide in log units. Start is given
            // in the same log units.
            xScale.Span = Math.Log10(10000d);        // 表示幅：対数メモリの場合は対数値で設定

            // Y軸の作成
            yScale = new Scale2();
            yScale.Div = 8;                          // 表示分割数
            yScale.MaxScaleDiv = 8;                  // メモリ(大)の分割数
            yScale.MinScaleSpan = 0d;                // メモリ(中)の最小表示間隔
            yScale.ScaleTextWidth = 40d;             // メモリの文字列表示幅
            // With Start -2, Span 20 and 8 divisions, the Y axis runs from -2 to 18 in steps of 20
            // / 8 = 2.5.
            yScale.Start = -2d;                      // 開始表示値
            yScale.Span = 20d;                       // 表示幅：
            // Tick calculation is turned off so the fixed 8 divisions and the 2.5 step set above
            // are kept.
            yScale.DoCalTick = false;                // 目盛間隔の変更を禁止
            // Only the panel that is the same object as the amplitudePanel field hides its last
            // tick label. Every other panel passed in shows it.
            yScale.IsLastTickLabelVisible = (graphPanel != amplitudePanel);  // 最後の目盛の表示

            // グラフエリアの初期化
            graphPanel.Initialize(xScale, yScale);

            // スクロール範囲を作成し、グラフエリアに追加
            ScrollGroup scroll = new ScrollGroup(xScale, yScale);
            // The scroll group shares the same X and Y scale objects that are returned to the
            // caller, so later changes to those scales apply to this group.
            graphPanel.Add(scroll);

            // グラフを作成、グラフエリアに追加
            DataGraph dataGraph = new DataGraph(grahpData);
            // The DataGraph wraps the grahpData instance handed back through the out parameter.
            // The caller fills that object to change what is plotted.
            graphPanel[0].Add(dataGraph);

            // 線属性の設定
            graphPanel[0][0].Attribute.Color = Colors.Red;
            // These line attributes apply to graphPanel[0][0], which is the DataGraph added just
            // above.
            graphPanel[0][0].Attribute.Thickness = 1d;
            graphPanel[0][0].Attribute.LineType = GraphAttribute.LineTypes.Solid;

            // 値表示の設定(Y軸は値表示を負数コードにて表示させるため)
            yScale.DirectionType = Scale2.DirectionTypes.DirectionLEFT;

            // 表示のリフレッシュ
            graphPanel.LayoutScale();

            // カーソルを追加
            // Spot1カーソルの作成
            Symbol symbol = new Symbol(Symbol.SymbolTypes.SymbolCircle) { Attribute = { Color = Colors.Lime } };
            // Cursors are added in the order Spot1, Spot2, Peak, Dip, and each one is bound to the
            // first group of the panel.
            GraphCursor graphCursor = new GraphCursor(symbol, graphPanel[0]);
            graphPanel.AddCursor(graphCursor);
            // Spot2カーソルの作成
            symbol.Attribute.Color = Colors.Cyan;
            graphCursor = new GraphCursor(symbol, graphPanel[0]);
            graphPanel.AddCursor(graphCursor);

            // Peakカーソルの作成
            Symbol symbol2 = new Symbol(Symbol.SymbolTypes.SymbolSquare) { Attribute = { Color = Colors.Orange } };
            // Peak and Dip use a square marker in place of the Spot cursors' circle.
            graphCursor = new GraphCursor(symbol2, graphPanel[0]);
            graphPanel.AddCursor(graphCursor);
            // Dipカーソルの作成
            graphCursor = new GraphCursor(symbol2, graphPanel[0]);
            graphPanel.AddCursor(graphCursor);
        }


        #region 測定関連処理
        
        /// <summary>
        /// USB通信でロックしているオブジェクトの名前を表示する
        /// </summary>
        private void errorInUsbLock()
        {
            // Shows a modal error with the lock owner's class name inserted into ALREADY_MEASURED.
            // getLockWindowName reads usb.LockObject, so usb and its lock object must both be set
            // when this runs.
            System.Windows.MessageBox.Show(
                string.Format(ALREADY_MEASURED, getLockWindowName()), 
                COMMON_DIALOGTITLE,
                System.Windows.MessageBoxButton.OK, 
                System.Windows.MessageBoxImage.Hand);
        }

        /// <summary>
        /// ロック中のオブジェクト名を取得する
        /// </summary>
        /// <returns>ロック中のオブジェクト名</returns>
        private string getLockWindowName()
        {
            // ロック中のオブジェクト名
            return usb.LockObject.GetType().Name;
        }

        /// <summary>
        /// USBのロックを解除する
        /// </summary>
        private void usbUnLock()
        {
            // The null check lets this run even when no USB object was ever assigned. This window
            // passes itself as the owner that is ending its measurement.
            if (usb != null)
            {
                usb.MesureringEnd(this);
            }
        }

        /// <summary>
        /// 周波数応答測定終了
        /// </summary>
        private void stopMesurering()
        {
            // Any exception from the stop request is swallowed, so stopping is best-effort and
            // never reaches the caller.
            try
            {
                if (usb != null)
                {
                    usb.FftResponceStop();
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// 測定条件を指定する
        /// </summary>
        /// <returns>処理結果</returns>
        private bool FftResponceSetting()
        {
            // Math.Round uses round-half-to-even by default. For example, 2.5 becomes 2 and 3.5
            // becomes 4 before the value is sent to the device.
            int maxFrequency = (int)Math.Round(ds.MaxFrequency);
            int addAmpSpeed = ds.AddAmpSpeed;
            int addAmpOffset = ds.AddAmpOffset;
            int addAmpTime = ds.AddAmpTime;
            int maxAmp = ds.MaxAmp;

            try
            {
                // A false result means another owner holds the USB lock. The user is told which
                // class holds it, and nothing on the screen is reset.
                if (!usb.FftResponceSetting(this, maxFrequency, addAmpSpeed, addAmpOffset, addAmpTime, maxAmp))
                {
                    //他のオーナーがロックしたため処理中止
                    errorInUsbLock();
                    return false;
                }
            }
            catch (UsbException ex)
            {
                // A nonzero status code gets the invalid-setting message and a zero code gets the
                // generic access error. In both cases the toggle button is released and false is
                // returned.
                if (ex.StatusCode != 0)
                {
                    System.Windows.MessageBox.Show(
                        ILLEGAL_SPECTRUMDT, 
                        COMMON_DIALOGTITLE, 
                        System.Windows.MessageBoxButton.OK, 
                        System.Windows.MessageBoxImage.Hand);
                }
                else
                {
                    System.Windows.MessageBox.Show(USB_ACCESS_ERR, COMMON_DIALOGTITLE, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Hand);
                }
                // トグルボタンの解除
                beginningAndStopButton.IsRunning = false;
                return false;
            }

            //ドライバの受信カウントのリセット
            numberOfMeasurement = 0;
            numberOfReceived = 0;

            // データ取得に失敗した場合は測定中止
            if ((maxFrequency < 1) || (addAmpTime < 1))
            {
                beginningAndStopButton.IsRunning = false;
                isRun = false;
                return false;
            }

            //データ数の取得
            numberOfdata = usb.FftResponceSampleCount(maxFrequency, addAmpTime);

            //xdataバッファサイズの計算
            int bufferSize;
            // The error code returned by CalcBufferSize is ignored. Only the bufferSize out value
            // is used.
            CalcBufferSize(numberOfdata, out bufferSize);

            // データ取得に失敗した場合は測定中止
            if ((numberOfdata < 1) || (bufferSize < 1))
            {
                beginningAndStopButton.IsRunning = false;
                isRun = false;
                return false;
            }

            //データ数でバッファ取得
            readBuffer = new int[numberOfdata, 2];

            //測定の有効データは無し
            isFftDataValid = false;

            //表示データ再描画
            drawGraph();

            //表示データ消去
            ampGraphData.Clean();
            phGraphData.Clean();

            // X軸目盛刻みの設定
            ampGraphData.DeltaX = (double)maxFrequency / (double)bufferSize;
            phGraphData.DeltaX = (double)maxFrequency / (double)bufferSize;
            //X軸描画開始位置の設定
            ampGraphData.StartX = ampGraphData.DeltaX;
            phGraphData.StartX = phGraphData.DeltaX;

            //無効なデータの件数リセット
            numberOfNodata = 0;

            //グラフに描画した測定条件のリスト
            freqRspMesDataList.Clear();
            // One empty entry is added for each measurement repetition. A MeasuringTimes of zero
            // or less leaves the list empty.
            for (int i = 0; i < ds.MeasuringTimes; i++)
            {
                freqRspMesDataList.Add(new FrequencyResponceMeasurementData());
            }

            // グラフ表示形式
            graphDataConverter_ = FrequencyResponceDataConverter.CreateInstance(ds.FftWindowType, bufferSize);

            return true;
        }

        /// <summary>
        /// 補間用バッファの配列数計算
        /// </summary>
        /// <param name="sampleCount">サンプル数</param>
        /// <param name="bufferSize">バッファサイズ</param>
        /// <returns>エラーコード</returns>
        private int CalcBufferSize(int sampleCount, out int bufferSize)
        {
            // The error code is never changed, so the method always returns 0.
            int errorCode = 0;
            
            // The 32767 starting value is overwritten when the loop breaks. The result is half of
            // the smallest power of two that is at least 1024 and at least sampleCount.
            bufferSize = 32767;
            int tempSampleCount = (int)(Math.Pow(2, 10));
            while (true)
            {
                // For a sampleCount of 3000, the loop tries 1024, then 2048, then 4096. 4096 is
                // the first value that fits, so bufferSize becomes 2048. Any sampleCount of 1024
                // or less gives 512.
                if (sampleCount <= tempSampleCount)
                {
                    bufferSize = tempSampleCount / 2;
                    break;
                }
                tempSampleCount *= 2;
            }
            return errorCode;
        }

        #endregion

        private void InitializeTitle()
        {
            // The title comes from the WINDOW_TITLE constant instead of the XAML.
            Title = WINDOW_TITLE;
        }
        #region 必要情報の使い回し処理
        /// <summary>
        /// VC2の入力内容を使い回す
        /// </summary>
        private void SaveAppconfigVC2()
        {
            // Each key is written only if it already exists in Settings, so this method never
            // creates new keys. Combo boxes are stored as their SelectedIndex, and text boxes as
            // their raw, unparsed Text.
            if (Settings.ContainsName("SpectrumResponseAmplitudeA"))
            {
                Settings.SetValue("SpectrumResponseAmplitudeA", amplitudeSelectionComboBox.SelectedIndex, false);
            }
            if (Settings.ContainsName("SpectrumResponsePhaseA"))
            {
                Settings.SetValue("SpectrumResponsePhaseA", phaseSelectionComboBox.SelectedIndex, false);
            }
            if (Settings.ContainsName("SpectrumResponseLineColorA"))
            {
                Settings.SetValue("SpectrumResponseLineColorA", colorSelectionComboBox.SelectedIndex, false);
            }
            if (Settings.ContainsName("SpectrumResponseGraphAreaColorA"))
            {
                Settings.SetValue("SpectrumResponseGraphAreaColorA", backgroundSelectionComboBox.SelectedIndex, false);
            }
            if (Settings.ContainsName("SpectrumResponseLineTypeA"))
            {
                Settings.SetValue("SpectrumResponseLineTypeA", thicknessSelectionComboBox.SelectedIndex, false);
            }
            if (Settings.ContainsName("SpectrumResponseGraphTypeA"))
            {
                Settings.SetValue("SpectrumResponseGraphTypeA", screenSwitchSelectionComboBox.SelectedIndex, false);
            }
            if (Settings.ContainsName("SpectrumResponseFreqSpectrumA"))
            {
                Settings.SetValue("SpectrumResponseFreqSpectrumA", measurementFreqSelectionComboBox.SelectedIndex, false);
            }
            if (Settings.ContainsName("SpectrumResponseSpeedInstructionA"))
            {
                Settings.SetValue("SpectrumResponseSpeedInstructionA", speedInstructionTextBox.Text, false);
            }
            if (Settings.ContainsName("SpectrumResponseOffsetA"))
            {
                Settings.SetValue("SpectrumResponseOffsetA", offSetTextBox.Text, false);
            }
            if (Settings.ContainsName("SpectrumResponseExcitationTimeA"))
            {
                Settings.SetValue("SpectrumResponseExcitationTimeA", excitationTimeTextBox.Text, false);
            }
            if (Settings.ContainsName("SpectrumResponsePermissibleMaxSwingA"))
            {
                Settings.SetValue("SpectrumResponsePermissibleMaxSwingA", permissibleMaximumSwingingTextBox.Text, false);
            }
            if (Settings.ContainsName("SpectrumResponseMsurementCountA"))
            {
                Settings.SetValue("SpectrumResponseMsurementCountA", measurementCountTextBox.Text, false);
            }
            // Save runs even if none of the keys existed, and persists all the values assigned
            // above at once.
            Settings.Save();
        }

        /// <summary>
        /// VPSの入力内容を使い回す
        /// </summary>
        private void SaveAppconfigVPS()
        {
            // This does the same as SaveAppconfigVC2 but uses the keys ending in B.
            if (Settings.ContainsName("SpectrumResponseAmplitudeB"))
            {
                Settings.SetValue("SpectrumResponseAmplitudeB", amplitudeSelectionComboBox.SelectedIndex, false);
            }
            if (Settings.ContainsName("SpectrumResponsePhaseB"))
            {
                Settings.SetValue("SpectrumResponsePhaseB", phaseSelectionComboBox.SelectedIndex, false);
            }
            if (Settings.ContainsName("SpectrumResponseLineColorB"))
            {
                Settings.SetValue("SpectrumResponseLineColorB", colorSelectionComboBox.SelectedIndex, false);
            }
            if (Settings.ContainsName("SpectrumResponseGraphAreaColorB"))
            {
                Settings.SetValue("SpectrumResponseGraphAreaColorB", backgroundSelectionComboBox.SelectedIndex, false);
            }
            if (Settings.ContainsName("SpectrumResponseLineTypeB"))
            {
                Settings.SetValue("SpectrumResponseLineTypeB", thicknessSelectionComboBox.SelectedIndex, false);
            }
            if (Settings.ContainsName("SpectrumResponseGraphTypeB"))
            {
                Settings.SetValue("SpectrumResponseGraphTypeB", screenSwitchSelectionComboBox.SelectedIndex, false);
            }
            if (Settings.ContainsName("SpectrumResponseFreqSpectrumB"))
            {
                Settings.SetValue("SpectrumResponseFreqSpectrumB", measurementFreqSelectionComboBox.SelectedIndex, false);
            }
            if (Settings.ContainsName("SpectrumResponseSpeedInstructionB"))
            {
                Settings.SetValue("SpectrumResponseSpeedInstructionB", speedInstructionTextBox.Text, false);
            }
            if (Settings.ContainsName("SpectrumResponseOffsetB"))
            {
                Settings.SetValue("SpectrumResponseOffsetB", offSetTextBox.Text, false);
            }
            if (Settings.ContainsName("SpectrumResponseExcitationTimeB"))
            {
                Settings.SetValue("SpectrumResponseExcitationTimeB", excitationTimeTextBox.Text, false);
            }
            if (Settings.ContainsName("SpectrumResponsePermissibleMaxSwingB"))
            {
                Settings.SetValue("SpectrumResponsePermissibleMaxSwingB", permissibleMaximumSwingingTextBox.Text, false);
            }
            if (Settings.ContainsName("SpectrumResponseMsurementCountB"))
            {
                Settings.SetValue("SpectrumResponseMsurementCountB", measurementCountTextBox.Text, false);
            }
            Settings.Save();
        }

        /// <summary>
        /// VPHの入力内容を使い回す
        /// </summary>
        private void SaveAppconfigVPH()
        {
            // The keys end in C. The combo box indices come from the controls just as in the A and
            // B versions.
            if (Settings.ContainsName("SpectrumResponseAmplitudeC"))
            {
                Settings.SetValue("SpectrumResponseAmplitudeC", amplitudeSelectionComboBox.SelectedIndex, false);
            }
            if (Settings.ContainsName("SpectrumResponsePhaseC"))
            {
                Settings.SetValue("SpectrumResponsePhaseC", phaseSelectionComboBox.SelectedIndex, false);
            }
            if (Settings.ContainsName("SpectrumResponseLineColorC"))
            {
                Settings.SetValue("SpectrumResponseLineColorC", colorSelectionComboBox.SelectedIndex, false);
            }
            if (Settings.ContainsName("SpectrumResponseGraphAreaColorC"))
            {
                Settings.SetValue("SpectrumResponseGraphAreaColorC", backgroundSelectionComboBox.SelectedIndex, false);
            }
            if (Settings.ContainsName("SpectrumResponseLineTypeC"))
            {
                Settings.SetValue("SpectrumResponseLineTypeC", thicknessSelectionComboBox.SelectedIndex, false);
            }
            if (Settings.ContainsName("SpectrumResponseGraphTypeC"))
            {
                Settings.SetValue("SpectrumResponseGraphTypeC", screenSwitchSelectionComboBox.SelectedIndex, false);
            }
            if (Settings.ContainsName("SpectrumResponseFreqSpectrumC"))
            {
                Settings.SetValue("SpectrumResponseFreqSpectrumC", measurementFreqSelectionComboBox.SelectedIndex, false);
            }
            if (Settings.ContainsName("SpectrumResponseSpeedInstructionC"))
            {
                // Unlike the A and B versions, the numeric fields here are stored from the valid*
                // fields converted to strings, not from the text boxes.
                Settings.SetValue("SpectrumResponseSpeedInstructionC", validAddAmpSpeed.ToString(), false);
            }
            if (Settings.ContainsName("SpectrumResponseOffsetC"))
            {
                Settings.SetValue("SpectrumResponseOffsetC", validAddAmpOffSet.ToString(), false);
            }
            if (Settings.ContainsName("SpectrumResponseExcitationTimeC"))
            {
                Settings.SetValue("SpectrumResponseExcitationTimeC", validAddAmpTime.ToString(), false);
            }
            if (Settings.ContainsName("SpectrumResponsePermissibleMaxSwingC"))
            {
                Settings.SetValue("SpectrumResponsePermissibleMaxSwingC", validMaxAmp.ToString(), false);
            }
            if (Settings.ContainsName("SpectrumResponseMsurementCountC"))
            {
                Settings.SetValue("SpectrumResponseMsurementCountC", validMeasuringTimes.ToString(), false);
            }
            // All the C keys that were written are persisted together.
            Settings.Save();
        }

        /// <summary>
        /// VC2の入力内容を使い回す
        /// </summary>
        private void LoadAppconfigVC2()
        {
            // Each combo index is read with a direct (int) cast, so the stored object must be a
            // boxed int or the cast throws. The index is applied only when CheckComboBoxIndex
            // accepts it for that combo box.
            int index = -1;
            if (Settings.ContainsName("SpectrumResponseAmplitudeA"))
            {
                index = (int)Settings.GetValue("SpectrumResponseAmplitudeA");
                if (CheckComboBoxIndex(amplitudeSelectionComboBox, index))
                {
                    amplitudeSelectionComboBox.SelectedIndex = index;
                }
            }
            if (Settings.ContainsName("SpectrumResponsePhaseA"))
            {
                index = (int)Settings.GetValue("SpectrumResponsePhaseA");
                if (CheckComboBoxIndex(phaseSelectionComboBox, index))
                {
                    phaseSelectionComboBox.SelectedIndex = index;
                }
            }
            if (Settings.ContainsName("SpectrumResponseLineColorA"))
            {
                index = (int)Settings.GetValue("SpectrumResponseLineColorA");
                if (CheckComboBoxIndex(colorSelectionComboBox, index))
                {
                    colorSelectionComboBox.SelectedIndex = index;
                }
            }
            if (Settings.ContainsName("SpectrumResponseGraphAreaColorA"))
            {
                index = (int)Settings.GetValue("SpectrumResponseGraphAreaColorA");
                if (CheckComboBoxIndex(backgroundSelectionComboBox, index))
                {
                    backgroundSelectionComboBox.SelectedIndex = index;
                }
            }
            if (Settings.ContainsName("SpectrumResponseLineTypeA"))
            {
                index = (int)Settings.GetValue("SpectrumResponseLineTypeA");
                if (CheckComboBoxIndex(thicknessSelectionComboBox, index))
                {
                    thicknessSelectionComboBox.SelectedIndex = index;
                }
            }
            if (Settings.ContainsName("SpectrumResponseGraphTypeA"))
            {
                index = (int)Settings.GetValue("SpectrumResponseGraphTypeA");
                if (CheckComboBoxIndex(screenSwitchSelectionComboBox, index))
                {
                    screenSwitchSelectionComboBox.SelectedIndex = index;
                }
            }
            if (Settings.ContainsName("SpectrumResponseFreqSpectrumA"))
            {
                index = (int)Settings.GetValue("SpectrumResponseFreqSpectrumA");
                if (CheckComboBoxIndex(measurementFreqSelectionComboBox, index))
                {
                    // Only the frequency combo also calls ChangeMeasurementFreq, after its index
                    // is set, so that the dependent state follows the restored choice.
                    measurementFreqSelectionComboBox.SelectedIndex = index;
                    ChangeMeasurementFreq(measurementFreqSelectionComboBox, index);
                }
            }
            // The text values are cast to string and parsed with int.TryParse. A missing key or
            // text that does not parse leaves the matching ds field unchanged. index is reused as
            // the out target, but ds is assigned only on a successful parse.
            if (Settings.ContainsName("SpectrumResponseSpeedInstructionA") 
                && int.TryParse((string)Settings.GetValue("SpectrumResponseSpeedInstructionA"), out index))
            {
                ds.AddAmpSpeed = index;
            }
            if (Settings.ContainsName("SpectrumResponseOffsetA")
                && int.TryParse((string)Settings.GetValue("SpectrumResponseOffsetA"), out index))
            {
                ds.AddAmpOffset = index;
            }
            if (Settings.ContainsName("SpectrumResponseExcitationTimeA")
                && int.TryParse((string)Settings.GetValue("SpectrumResponseExcitationTimeA"), out index))
            {
                ds.AddAmpTime = index;
            }
            if (Settings.ContainsName("SpectrumResponsePermissibleMaxSwingA")
                && int.TryParse((string)Settings.GetValue("SpectrumResponsePermissibleMaxSwingA"), out index))
            {
                ds.MaxAmp = index;
            }
            if (Settings.ContainsName("SpectrumResponseMsurementCountA")
                && int.TryParse((string)Settings.GetValue("SpectrumResponseMsurementCountA"), out index))
            {
                ds.MeasuringTimes = index;
            }
            // SetForMeasure runs after every field has been assigned, even when no key was found
            // or parsed.
            ds.SetForMeasure();
        }

        /// <summary>
        /// VPSの入力内容を使い回す
        /// </summary>
        private void LoadAppconfigVPS()
        {
            // This does the same as LoadAppconfigVC2 but reads the keys ending in B.
            int index = -1;
            if (Settings.ContainsName("SpectrumResponseAmplitudeB"))
            {
                index = (int)Settings.GetValue("SpectrumResponseAmplitudeB");
                if (CheckComboBoxIndex(amplitudeSelectionComboBox, index))
                {
                    amplitudeSelectionComboBox.SelectedIndex = index;
                }
            }
            if (Settings.ContainsName("SpectrumResponsePhaseB"))
            {
                index = (int)Settings.GetValue("SpectrumResponsePhaseB");
                if (CheckComboBoxIndex(phaseSelectionComboBox, index))
                {
                    phaseSelectionComboBox.SelectedIndex = index;
                }
            }
            if (Settings.ContainsName("SpectrumResponseLineColorB"))
            {
                index = (int)Settings.GetValue("SpectrumResponseLineColorB");
                if (CheckComboBoxIndex(colorSelectionComboBox, index))
                {
                    colorSelectionComboBox.SelectedIndex = index;
                }
            }
            if (Settings.ContainsName("SpectrumResponseGraphAreaColorB"))
            {
                index = (int)Settings.GetValue("SpectrumResponseGraphAreaColorB");
                if (CheckComboBoxIndex(backgroundSelectionComboBox, index))
                {
                    backgroundSelectionComboBox.SelectedIndex = index;
                }
            }
            if (Settings.ContainsName("SpectrumResponseLineTypeB"))
            {
                index = (int)Settings.GetValue("SpectrumResponseLineTypeB");
                if (CheckComboBoxIndex(thicknessSelectionComboBox, index))
                {
                    thicknessSelectionComboBox.SelectedIndex = index;
                }
            }
            if (Settings.ContainsName("SpectrumResponseGraphTypeB"))
            {
                index = (int)Settings.GetValue("SpectrumResponseGraphTypeB");
                if (CheckComboBoxIndex(screenSwitchSelectionComboBox, index))
                {
                    screenSwitchSelectionComboBox.SelectedIndex = index;
                }
            }
            if (Settings.ContainsName("SpectrumResponseFreqSpectrumB"))
            {
                index = (int)Settings.GetValue("SpectrumResponseFreqSpectrumB");
                if (CheckComboBoxIndex(measurementFreqSelectionComboBox, index))
                {
                    measurementFreqSelectionComboBox.SelectedIndex = index;
                    ChangeMeasurementFreq(measurementFreqSelectionComboBox, index);
                }
            }
            if (Settings.ContainsName("SpectrumResponseSpeedInstructionB")
                && int.TryParse((string)Settings.GetValue("SpectrumResponseSpeedInstructionB"), out index))
            {
                ds.AddAmpSpeed = index;
            }
            if (Settings.ContainsName("SpectrumResponseOffsetB")
                && int.TryParse((string)Settings.GetValue("SpectrumResponseOffsetB"), out index))
            {
                ds.AddAmpOffset = index;
            }
            if (Settings.ContainsName("SpectrumResponseExcitationTimeB")
                && int.TryParse((string)Settings.GetValue("SpectrumResponseExcitationTimeB"), out index))
            {
                ds.AddAmpTime = index;
            }
            if (Settings.ContainsName("SpectrumResponsePermissibleMaxSwingB")
                && int.TryParse((string)Settings.GetValue("SpectrumResponsePermissibleMaxSwingB"), out index))
            {
                ds.MaxAmp = index;
            }
            if (Settings.ContainsName("SpectrumResponseMsurementCountB")
                && int.TryParse((string)Settings.GetValue("SpectrumResponseMsurementCountB"), out index))
            {
                ds.MeasuringTimes = index;
            }
            // As in the A version, SetForMeasure runs once after all the B values have been
            // applied.
            ds.SetForMeasure();
        }

        /// <summary>
        /// VPHの入力内容を使い回す
        /// </summary>
        private void LoadAppconfigVPH()
        {
            // This reads the keys ending in C. Each numeric value that parses is also copied into
            // its valid* field.
            int index = -1;
            if (Settings.ContainsName("SpectrumResponseAmplitudeC"))
            {
                index = (int)Settings.GetValue("SpectrumResponseAmplitudeC");
                if (CheckComboBoxIndex(amplitudeSelectionComboBox, index))
                {
                    amplitudeSelectionComboBox.SelectedIndex = index;
                }
            }
            if (Settings.ContainsName("SpectrumResponsePhaseC"))
            {
                index = (int)Settings.GetValue("SpectrumResponsePhaseC");
                if (CheckComboBoxIndex(phaseSelectionComboBox, index))
                {
                    phaseSelectionComboBox.SelectedIndex = index;
                }
            }
            if (Settings.ContainsName("SpectrumResponseLineColorC"))
            {
                index = (int)Settings.GetValue("SpectrumResponseLineColorC");
                if (CheckComboBoxIndex(colorSelectionComboBox, index))
                {
                    colorSelectionComboBox.SelectedIndex = index;
                }
            }
            if (Settings.ContainsName("SpectrumResponseGraphAreaColorC"))
            {
                index = (int)Settings.GetValue("SpectrumResponseGraphAreaColorC");
                if (CheckComboBoxIndex(backgroundSelectionComboBox, index))
                {
                    backgroundSelectionComboBox.SelectedIndex = index;
                }
            }
            if (Settings.ContainsName("SpectrumResponseLineTypeC"))
            {
                index = (int)Settings.GetValue("SpectrumResponseLineTypeC");
                if (CheckComboBoxIndex(thicknessSelectionComboBox, index))
                {
                    thicknessSelectionComboBox.SelectedIndex = index;
                }
            }
            if (Settings.ContainsName("SpectrumResponseGraphTypeC"))
            {
                index = (int)Settings.GetValue("SpectrumResponseGraphTypeC");
                if (CheckComboBoxIndex(screenSwitchSelectionComboBox, index))
                {
                    screenSwitchSelectionComboBox.SelectedIndex = index;
                }
            }
            if (Settings.ContainsName("SpectrumResponseFreqSpectrumC"))
            {
                index = (int)Settings.GetValue("SpectrumResponseFreqSpectrumC");
                if (CheckComboBoxIndex(measurementFreqSelectionComboBox, index))
                {
                    measurementFreqSelectionComboBox.SelectedIndex = index;
                    ChangeMeasurementFreq(measurementFreqSelectionComboBox, index);
                }
            }
            if (Settings.ContainsName("SpectrumResponseSpeedInstructionC")
                && int.TryParse((string)Settings.GetValue("SpectrumResponseSpeedInstructionC"), out index))
            {
                // Keeping validAddAmpSpeed equal to ds.AddAmpSpeed means a later SaveAppconfigVPH
                // writes back the value loaded here unless the field changes in between.
                ds.AddAmpSpeed = index;
                validAddAmpSpeed = index;
            }
            if (Settings.ContainsName("SpectrumResponseOffsetC")
                && int.TryParse((string)Settings.GetValue("SpectrumResponseOffsetC"), out index))
            {
                ds.AddAmpOffset = index;
                validAddAmpOffSet = index;
            }
            if (Settings.ContainsName("SpectrumResponseExcitationTimeC")
                && int.TryParse((string)Settings.GetValue("SpectrumResponseExcitationTimeC"), out index))
            {
                ds.AddAmpTime = index;
                validAddAmpTime = index;
            }
            if (Settings.ContainsName("SpectrumResponsePermissibleMaxSwingC")
                && int.TryParse((string)Settings.GetValue("SpectrumResponsePermissibleMaxSwingC"), out index))
            {
                ds.MaxAmp = index;
                validMaxAmp = index;
            }
            if (Settings.ContainsName("SpectrumResponseMsurementCountC")
                && int.TryParse((string)Settings.GetValue("SpectrumResponseMsurementCountC"), out index))
            {
                ds.MeasuringTimes = index;
                // The measurement count is mirrored into validMeasuringTimes in the same way as
                // the other C values.
                validMeasuringTimes = index;
            }
            // SetForMeasure runs once, after both ds and the valid* fields have been updated.
            ds.SetForMeasure();
        }
        #endregion
    }
}
