/*
 * Implements the measurement window's commands: saving results as CSV or XML, the close sequence,
 * printing, clipboard capture, starting and stopping a frequency-response measurement from the
 * button or from the manual path, and the one-second auto-adjustment loop. Most operations set the
 * window's safety status to false on entry and back to true on each exit they reach, so other code
 * sees the window as busy while it talks to the device. isRun is the shared running flag: the
 * start paths set it, and FftResponceStop, myClose and the stop branches clear it. Closing runs
 * OnClosing first, which may stop the measurement and call myClose to release the USB lock, motor
 * and panels, and then OnClosed, which stops timers, closes the child window and disposes the
 * graph converter.
 */
using ZalroRo.Application.Controls;
using ZalroRo.Application.Data;
using ZalroRo.Application.Usb;
using ZalroRo.Application.Xml;
using ZalroRo.Common.Graph;
using ZalroRo.Common.Utility;
using ZalroRo.Common.Windows;
using ZalroRo.GraphDataConverter;
using ZalroRo.Resource;
using ZalroRo.Service;
using ZalroRo.SystemCommon;
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

// ***************************************************************
// ■重要■
// スライダの操作はPreviewMouseLeftButtonUpイベントでに行い、ValueChangedでは行っていない理由は、
// ・マウスダウン中にValueChangedを発生させると、ゲインの変更を伴う場合に、CreatevData()を悪影響が発生する
// ・有効な変更をした後で、スライダに触ってまったく同じ値をセットしても、そのセットに意味がなく適用する予定がないため
// ***************************************************************

namespace ZalroRo.Application.Windows
{
    /// <summary>
    /// 自動周波数特性測定ウィンドウ。
    /// </summary>
    public partial class AutoFrequencyResponseMeasurementWindow : WindowBase
    {
        /// <summary>
        /// 名前をつけて保存ボタンを押したとき
        /// </summary>
        private void saveAsButton_Click(object sender, RoutedEventArgs e)
        {
            // These two locals are filled only after a successful write, to turn the saved full
            // path into the folder stored as the current directory.
            string fileName = "";
            string path = "";

            /* ファイル保存ダイアログのインスタンスを取得 */
            SaveFileDialog sdlg = new System.Windows.Forms.SaveFileDialog();

            /* デフォルトの拡張子を設定 */
            sdlg.DefaultExt = FILE_EXTENTION;

            /* ファイルの種類を設定 */
            sdlg.Filter = SAVE_FILE_FILTER;

            //保存先ディレクトリの変更
            sdlg.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);

            /* ダイアログを開く前に現在のディレクトリを復元するかどうかを設定 */
            sdlg.RestoreDirectory = true;

            /* ファイル保存ダイアログを表示 */
            if (!showFileDialog(sdlg).Equals(System.Windows.Forms.DialogResult.OK))
            {
                /* 「保存」ボタンが押されなかったら何もせず帰る */
                return;
            }
            /* 「保存」ボタンが押されたら */
            // 選択されたファイル名をフルパスで取得
            string strFileName = sdlg.FileName;
            // ファイルの拡張子を小文字で取得
            string extension = Path.GetExtension(strFileName).ToLower();
            // csv拡張子ならtrue、それ以外はfalse
            bool isCsvFileFlag = string.Format(".{0}", CreateCsvExtention()) == extension;

            // The lower-cased extension picks the format. For example, "result.CSV" becomes ".csv"
            // and goes to WriteCsvFile when it equals "." plus CreateCsvExtention(); any other
            // extension is written as XML.
            try
            {
                if (isCsvFileFlag)
                {
                    // WriteCsvFile gets the path and opens the file itself, while the XML branch
                    // writes to the stream that the dialog opens.
                    WriteCsvFile(strFileName);
                }
                else
                {
                    // The using block disposes the dialog's stream even when Write_Xmlfile throws,
                    // so the file handle is released before the catch shows its message.
                    using (Stream stream = sdlg.OpenFile())
                    {
                        Write_Xmlfile(stream);
                    }
                }
            }
            catch (System.Exception ex)
            {
                //ファイルが何らかの原因により書き込む事が出来ない場合
                Logger.ErrorException(LOG_EVENT_ID, ex);
                // Any write failure ends the method here, so savedFilePath, the title, isDirty and
                // the stored current directory keep their previous values.
                string message = LanguageXmlSettings.getValue("commonCanNotWriteFileErrorMessage");
                ShowErrorMessage(message);
                return;
            }
            // 保存されたファイルのフルパスを保持
            this.savedFilePath = sdlg.FileName;
            // タイトルにファイル名を表示
            Title = WINDOW_TITLE + " -" + Path.GetFileName(this.savedFilePath);
            // ファイルが修正されていないことにする。
            isDirty = false;

            // savedFilePath holds the full name that was just written, and GetFileName takes its
            // last segment.
            fileName = System.IO.Path.GetFileName(savedFilePath);
            // Removing the name text leaves the folder with its trailing separator; for example, a
            // path ending in "\result.xml" becomes the same path ending in "\".
            path = savedFilePath.Replace(fileName, "");
            // The folder is stored under the "currentdirectory" setting only after a save
            // succeeds.
            Common.Config.Settings.SetValue("currentdirectory", path, true);
        }

        /// <summary>
        /// 閉じるボタンが押された時の処理
        /// </summary>
        private void closeButton_Click(object sender, RoutedEventArgs e)
        {
            // 測定中に閉じるボタンを押されたら警告を表示する
            if (isRun)
            {
                // While a measurement runs, the warning offers OK and Cancel. OK returns without
                // closing, and only Cancel reaches Close. When nothing is running, the window
                // closes at once.
                if (System.Windows.MessageBox.Show(ONCLOSING_ERR2, COMMON_DIALOGTITLE,
                    MessageBoxButton.OKCancel, MessageBoxImage.Warning).Equals(MessageBoxResult.OK))
                {
                    //OKボタン押下時は閉じない。
                    return;
                }
            }

            // Close raises OnClosing, which does its own running check and can still cancel the
            // close.
            this.Close();
        }

        /// <summary>
        /// ウインドウが閉じる瞬間に発生。
        /// </summary>
        /// <param name="e"></param>
        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            // Without a USB connection there is no device state to release, so the base handler
            // runs and the close goes ahead without myClose.
            if (usb == null)
            {
                base.OnClosing(e);
                return;
            }

            // Instances of AutoFrequencyResponseMeasurementViewer take the same short path as a
            // missing connection and skip the device stop, safety status and myClose.
            if (this is AutoFrequencyResponseMeasurementViewer)
            {
                base.OnClosing(e);
                return;
            }

            // The catch swallows every exception. e.Cancel keeps whatever value it had when the
            // exception happened, so a failure before either Cancel assignment lets the window
            // close.
            try
            {
                // When the shared ObdeLorData step is fftStop, FftResponceStop stops the
                // measurement and sets isRun to false. The isRun check below then only blocks a
                // close if the measurement is still running.
                var niEATdata = ObdeLorData.Instance;
                if ((niEATdata != null) && (niEATdata.NiEATstep == ObdeLorData.step.fftStop))
                {
                    //自動周波数特性測定中は停止 
                    this.FftResponceStop();
                }

                // A running measurement blocks the close. A message is shown and the close is
                // cancelled, leaving the safety status unchanged.
                if (isRun == true)
                {
                    //閉じる前の処理
                    System.Windows.MessageBox.Show(ONCLOSING_ERR, COMMON_DIALOGTITLE,
                        MessageBoxButton.OK, MessageBoxImage.Stop);
                    e.Cancel = true;
                    return;
                }

                // 安全ステータスフラグを更新する。
                GlobalVariableSet.SetSafetyStatus(GlobalVariableSet.WindowType.AutoFrequencyResponseMeasurementWindow, false);

                // When showInfoFlag is set, VC2 and VPS show a series-specific information
                // message. VPH only calls IsEnableStopSelfDiagnosisMode on the device, and any
                // other series does nothing.
                if (this.showInfoFlag == true)
                {
                    switch (series)
                    {
                        case "VC2":
                            System.Windows.MessageBox.Show(CLOSING_MESSAGE_VC2, COMMON_DIALOGTITLE,
                        MessageBoxButton.OK, MessageBoxImage.Information);
                            break;
                        case "VPS":
                            System.Windows.MessageBox.Show(CLOSING_MESSAGE_VPS, COMMON_DIALOGTITLE,
                        MessageBoxButton.OK, MessageBoxImage.Information);
                            break;
                        case "VPH":
                            //確認メッセージはなく、処理が行うのみ
                            usb.IsEnableStopSelfDiagnosisMode();
                            break;
                    }
                }


                // The base handler runs before the device cleanup. If myClose returns false the
                // close is cancelled, and otherwise the safety status is released.
                base.OnClosing(e);
                if (!this.myClose())
                {
                    e.Cancel = true;
                    return;
                }

                GlobalVariableSet.SetSafetyStatus(GlobalVariableSet.WindowType.AutoFrequencyResponseMeasurementWindow, true);
            }
            catch
            {
            }
        }

        /// <summary>
        /// ウインドウが閉じた直後に発生。
        /// </summary>
        /// <param name="e"></param>
        protected override void OnClosed(System.EventArgs e)
        {
            // Stopping aTimer and detaching its handler keeps aTimer_Tick and the adjustment work
            // from running against a closed window.
            if (aTimer != null)
            {
                aTimer.Stop();
                aTimer.Tick -= new EventHandler(this.aTimer_Tick);
            }
            // Setting usb to null makes the null checks in this class, such as the one in myClose,
            // treat the window as disconnected.
            if (usb != null)
            {
                usb = null;
            }

            // The child window held in rTGAWindow is closed together with this one.
            if (rTGAWindow != null)
            {
                rTGAWindow.Close();
            }
            // Only the measurement window, not the viewer subclass, is removed from WindowManager
            // under the FrequencyResponse type and serialNumber_.
            if (!(this is AutoFrequencyResponseMeasurementViewer))
            {
                WindowManager.Instance.RemoveManagedWindow(WindowManager.Types.FrequencyResponse, serialNumber_);
            }
            // The converter is disposed on every close, in addition to the disposal in
            // FftResponceStop.
            DisposeGraphDataConverter();
            base.OnClosed(e);
        }

        /// <summary>
        /// 共通ステータスを解除
        /// </summary>
        /// <return>成功:true 失敗:false</return>
        private bool myClose()
        {
            // isExit is never changed after this line, so every path returns true.
            bool isExit = true;

            // With no connection the method returns before UnloadPanel, so the panels are unloaded
            // only when usb is set.
            if (null == usb)
            {
                return isExit;
            }

            // isRun is cleared first, so the running checks elsewhere treat the measurement as
            // finished even if a later step throws.
            isRun = false;

            // Stopping DataReceptionTimer ends the polling of measurement data before the device
            // is stopped.
            if (null != DataReceptionTimer)
            {
                DataReceptionTimer.Stop();
            }
            if (null != usb)
            {
                // Only the window that holds usb.LockObject stops the measurement and unlocks the
                // device, so a lock held by another owner is left alone. stopMesurering runs only
                // while the port is open.
                if (this == usb.LockObject)
                {
                    if (true == usb.IsOpen)
                    {
                        stopMesurering();
                    }
                    this.usbUnLock();
                }
                // StopMortor runs whether or not this window held the lock.
                this.StopMortor();

                // 測定機能の安全ステータスを解除する。
                GlobalVariableSet.SetSafetyStatus(GlobalVariableSet.WindowType.AutoFrequencyResponseMeasurementWindow, true);
                usb.FlushDebugLog();
            }

            //パネルGL解放
            this.amplitudePanel.UnloadPanel();
            // Both graph panels release their GL resources, after which the window cannot draw
            // graphs.
            this.phasePanel.UnloadPanel();
            return isExit;
        }

        /// <summary>
        /// 印刷ボタンが押された時の処理
        /// </summary>
        private void printButton_Click(object sender, RoutedEventArgs e)
        {
            // For printing, both panels leave OpenGL mode and both graph data sets switch
            // IsPointInfancide on before a redraw. The end of the method reverses these four
            // settings and redraws again.
            amplitudePanel.IsOpenGL = false;
            ampGraphData.IsPointInfancide = true;
            phasePanel.IsOpenGL = false;
            phGraphData.IsPointInfancide = true;
            drawGraph();

            // ファイル名とファイル日付をここで取得
            string fileName = "";
            string date = "";
            // Peak-range marks are hidden while printing and shown again by peakRangeVisOn after
            // PrintOut returns.
            peakRangeVisOff();
            //ファイル出力、印刷前提のDataSetのスレッド間での共有問題を対策するための画面表示のパネルのコピー
            var ampPanel = this.amplitudePanel.CopyForPrint();
            ampPanel.GraphBackground = System.Windows.Media.Colors.White;
            var phPanel = this.phasePanel.CopyForPrint();
            phPanel.GraphBackground = System.Windows.Media.Colors.White;

            // The header takes the saved file when it exists and is unmodified, otherwise the
            // opened XML file, otherwise empty strings. savedFilePath must not be null here,
            // because Equals is called on it.
            if (!savedFilePath.Equals("") && isDirty == false)
            {
                fileName = Path.GetFileName(savedFilePath);
                date = File.GetLastWriteTime(savedFilePath).ToString();
            }
            else if (openXmlFile != null)
            {
                fileName = Path.GetFileName(openXmlFile);
                date = File.GetLastWriteTime(openXmlFile).ToString();
            }

            // 不具合(16890)
            var notchFilterItems = ds.PrintNotchItems;
            // The notch items from ds.PrintNotchItems are passed by ref to notchFilterVm_, which
            // fills them for the printout.
            notchFilterVm_.ToPrintData(ref notchFilterItems);

            // Printer takes the data set, the two print copies and the header name and date, and
            // PrintOut uses this window as its owner.
            Printer printer = new Printer(ds, ampPanel, phPanel, fileName, date);

            // 引数追加（ファイル名、出力日）
            printer.PrintOut(this);
            // Printing is done, so the marks, OpenGL mode and normal point drawing are restored in
            // reverse order, followed by a redraw.
            peakRangeVisOn();
            this.amplitudePanel.IsOpenGL = true;
            ampGraphData.IsPointInfancide = false;
            this.phasePanel.IsOpenGL = true;
            phGraphData.IsPointInfancide = false;
            drawGraph();
        }

        /// <summary>
        /// ハードコピーボタンが押された時の処理
        /// </summary>
        private void captureButton_Click(object sender, RoutedEventArgs e)
        {
            // An amplitude-only graph is copied by its own panel. An amplitude-and-phase graph is
            // captured as the whole grid through a deferred timer, and other graph types copy
            // nothing.
            if (ds.GraphType.Equals(FrequencyResponseMeasurementDataSet.GraphTypes.GraphAmplitude))
            {
                amplitudePanel.HardCopy();
            }
            else if (ds.GraphType.Equals(FrequencyResponseMeasurementDataSet.GraphTypes.GraphAmplitudePhase))
            {
                // captureBusy blocks a second capture until DispatcherTimerTick clears it, so only
                // one capture timer is pending at a time.
                if (captureBusy) { return; }
                captureBusy = true;
                // Both panels leave OpenGL mode and redraw, so the grid is rendered from the
                // redrawn content when the bitmap is taken.
                amplitudePanel.IsOpenGL = false;
                phasePanel.IsOpenGL = false;
                amplitudePanel.Draw();
                phasePanel.Draw();

                // A new timer with a zero interval defers the capture to a later dispatcher pass,
                // after the redraw above has been processed.
                hcopyTimer = new DispatcherTimer();
                hcopyTimer.Tick += new EventHandler(DispatcherTimerTick);
                hcopyTimer.Interval = new TimeSpan(0, 0, 0, 0, 0);
                hcopyTimer.Start();
            }
        }

        /// <summary>
        /// Dispatcher timer tick method
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void DispatcherTimerTick(object sender, EventArgs e)
        {
            // The timer is stopped first, so the capture runs once per button press.
            hcopyTimer.Stop();
            // The bitmap matches the grid's actual size at 96 dpi, one pixel per
            // device-independent unit; for example, a 800.6 by 600 grid becomes 800 by 600 pixels
            // because the int cast truncates.
            RenderTargetBitmap bmp = new RenderTargetBitmap((int)this.panelUniformgrid.ActualWidth, (int)this.panelUniformgrid.ActualHeight, 96d, 96d, System.Windows.Media.PixelFormats.Pbgra32);
            bmp.Render(panelUniformgrid);
            // The captured image replaces the clipboard contents before OpenGL mode and
            // captureBusy are restored.
            System.Windows.Clipboard.SetImage(bmp);
            amplitudePanel.IsOpenGL = true;
            phasePanel.IsOpenGL = true;
            captureBusy = false;
        }

        /// <summary>
        /// 測定開始・測定停止ボタンが押された時の処理
        /// </summary>
        private void beginningAndStopButton_Click(object sender, EventArgs e)
        {
            // The handler runs with the safety status set to false, and each early return below
            // sets it back to true and resets the button's IsRunning.
            peakRangeVisOff();

            // 安全ステータスフラグを更新する。
            GlobalVariableSet.SetSafetyStatus(GlobalVariableSet.WindowType.AutoFrequencyResponseMeasurementWindow, false);
            // sender must be a SwitchingButtonUserControl, because btn is written on the failure
            // paths and read when a measurement starts.
            SwitchingButtonUserControl btn = sender as SwitchingButtonUserControl;

            // 派生クラス用処理
            if (!this.AllInputCheck())
            {
                // 安全ステータスフラグを更新する。
                GlobalVariableSet.SetSafetyStatus(GlobalVariableSet.WindowType.AutoFrequencyResponseMeasurementWindow, true);
                // 派生クラス用処理　インプットダイアログでのエラーの場合
                btn.IsRunning = false;
                // An input check that fails ends the handler before any device access.
                return;
            }

            //全画面が通信中止になったら起動失敗
            if (!usb.IsOpen)
            {
                // Only DIFFSERIESMODEL gets its own message. ILLEGALCOMMUNICATIONMODEL and any
                // other reason share USB_ACCESS_ERR, shown through the native MessageBoxW without
                // an owner window.
                var reason = usb.IsOpenReason;
                if (reason == Usb.Usb.USBCloseReason.ILLEGALCOMMUNICATIONMODEL)
                {
                    MessageBoxW(System.IntPtr.Zero, USB_ACCESS_ERR, COMMON_DIALOGTITLE, 8208u);
                }
                else if (reason == Usb.Usb.USBCloseReason.DIFFSERIESMODEL)
                {
                    MessageBoxW(System.IntPtr.Zero, COMMON_DIFF_SERIES_ERROR, COMMON_DIALOGTITLE, 8208u);
                }
                else
                {
                    MessageBoxW(System.IntPtr.Zero, USB_ACCESS_ERR, COMMON_DIALOGTITLE, 8208u);
                }

                btn.IsRunning = false;
                // 安全ステータスフラグを更新する。
                GlobalVariableSet.SetSafetyStatus(GlobalVariableSet.WindowType.AutoFrequencyResponseMeasurementWindow, true);
                return;
            }

            // VPS VPH機種確認
            if (series == "VPS")
            {
                // A VPS unit whose reported soft version is below 10 is refused before the series
                // check.
                if (usb.VPSSoftVersion() < 10)
                {
                    System.Windows.MessageBox.Show(DEVICE_UNSUPPORTED, COMMON_DIALOGTITLE, MessageBoxButton.OK,  System.Windows.MessageBoxImage.Stop);
                    btn.IsRunning = false;
                    // 安全ステータスフラグを更新する。
                    GlobalVariableSet.SetSafetyStatus(GlobalVariableSet.WindowType.AutoFrequencyResponseMeasurementWindow, true);
                    return;
                }
            }

            // Any exception during the series and device checks shows USB_ACCESS_ERR, releases the
            // safety status and resets the button.
            try
            {
                // 機種チェック
                Usb.Usb.SeriesTypes seriesType = usb.SeriesType(Usb.Usb.AccessModeCheck.CHECK);

                // If no series is stored globally, the handler returns silently with the button
                // reset.
                if (global.Contains(GlobalVariableSet.GlobalKeys.series))
                {
                    string series_global = global.GetValue(GlobalVariableSet.GlobalKeys.series) as string;

                    // VC2 and VPS take this branch only when the stored series matches the
                    // connected model.
                    if ((series_global == "VC2" && seriesType == Usb.Usb.SeriesTypes.VC2)
                        || (series_global == "VPS" && seriesType == Usb.Usb.SeriesTypes.VPS))
                    {
                        //FPIQによってRAMで取得情報を更新
                        if (!CheckDeviceInformation())
                        {
                            // freq starts as VPH_EEPROM_TO_RAM_OFFSET and the board as the
                            // extensionBoard field. For VC2, both are replaced by the word read
                            // from device D 4110 and the current board type.
                            int freq = VPH_EEPROM_TO_RAM_OFFSET;
                            Usb.Usb.ExtensionBordTypes extensionBoards = extensionBoard;
                            if (series == "VC2")
                            {
                                freq = usb.ReadWordData(Usb.Usb.DeviceTypes.DeviceD, 4110, Usb.Usb.AccessModeCheck.CHECK);
                                extensionBoards = usb.ExtensionBordType();
                            }

                            // A zero freq with an SSCNETIII board stops the start with an error. A
                            // zero freq with any other board skips the restriction check, and a
                            // non-zero freq runs it, where an empty result means no restriction.
                            if (freq == 0)
                            {
                                if (extensionBoards == Usb.Usb.ExtensionBordTypes.SSCNETIII)
                                {
                                    System.Windows.MessageBox.Show(MESSAGE_SSCNET3_CONNECT_ERROR, COMMON_DIALOGTITLE, MessageBoxButton.OK, MessageBoxImage.Error);
                                    btn.IsRunning = false;
                                    // 安全ステータスフラグを更新する。
                                    GlobalVariableSet.SetSafetyStatus(GlobalVariableSet.WindowType.AutoFrequencyResponseMeasurementWindow, true);
                                    return;
                                }
                            }
                            else
                            {
                                //機能制限
                                string func = usb.CheckFunctionRestriction(this.ToString());
                                if (func != "")
                                {
                                    System.Windows.MessageBox.Show(string.Format(MESSAGE_COMMON_EXTENTION_BOARD_CONNECT_ERROR
                                                                        , LanguageXmlSettings.getTranslatedValue(func)),
                                       COMMON_DIALOGTITLE
                                       , MessageBoxButton.OK, MessageBoxImage.Error);
                                    btn.IsRunning = false;
                                    // 安全ステータスフラグを更新する。
                                    GlobalVariableSet.SetSafetyStatus(GlobalVariableSet.WindowType.AutoFrequencyResponseMeasurementWindow, true);
                                    return;
                                }
                            }

                            //実行機能制御
                            if (1 == MessageBoxW(System.IntPtr.Zero
                            , CHECK_MEASURING_FREQ_WARNING, COMMON_DIALOGTITLE, 8241u))
                            {
                                // Reached only when the confirmation returns 1. VC2 keeps the
                                // board, motor type and frequency just read, and VPS takes its
                                // motor type and VPH_EEPROM_TO_RAM_OFFSET as the analysis
                                // frequency.
                                if (series == "VC2")
                                {
                                    extensionBoard = extensionBoards;
                                    motorType = usb.MotorType(Usb.Usb.SeriesTypes.VC2);
                                    analysisFreq = freq;
                                }
                                else
                                {
                                    motorType = usb.MotorType(Usb.Usb.SeriesTypes.VPS);
                                    analysisFreq = VPH_EEPROM_TO_RAM_OFFSET;
                                }

                                // After the device info is reloaded, both graphs are cleared and
                                // the no-data counter starts again from 0.
                                getDeviceInfomation();
                                ampGraphData.Clean();
                                phGraphData.Clean();//データのクリアを行う
                                this.numberOfNodata = 0;

                                // Initialize the cursor value. If analysis frequency is changed, must set cursor
                                // invalid
                                ds.CursorData.CursorValidA = false;
                                // Both cursors are hidden on both panels, because their positions
                                // belong to the previous analysis frequency.
                                amplitudePanel.GetCursor(0).Visible = ds.CursorData.CursorValidA;
                                phasePanel.GetCursor(0).Visible = ds.CursorData.CursorValidA;
                                ds.CursorData.CursorValidB = false;
                                amplitudePanel.GetCursor(1).Visible = ds.CursorData.CursorValidB;
                                phasePanel.GetCursor(1).Visible = ds.CursorData.CursorValidB;
                                drawGraph();
                            }

                            // This branch always ends here, confirmed or not. A measurement
                            // therefore starts only when CheckDeviceInformation returned true.
                            btn.IsRunning = false;
                            // 安全ステータスフラグを更新する。
                            GlobalVariableSet.SetSafetyStatus(GlobalVariableSet.WindowType.AutoFrequencyResponseMeasurementWindow, true);
                            return;
                        }
                    }
                    else if (series_global == "VPH" && seriesType == Usb.Usb.SeriesTypes.VPH)
                    {
                        //機能制限
                        if (!this.CheckFunctionRestrictionVPH(usb, WINDOW_TITLE))
                        {
                            // 安全ステータスフラグを更新する。
                            GlobalVariableSet.SetSafetyStatus(GlobalVariableSet.WindowType.AutoFrequencyResponseMeasurementWindow, true);
                            // For VPH, a failed restriction check closes the whole window, which
                            // runs OnClosing and myClose.
                            this.Close();
                            return;
                        }
                        //解析周波数確認
                        if (!CheckAnalysisFrequency())
                        {
                            // If CheckAnalysisFrequency fails, the handler ends without starting
                            // and the window stays open.
                            btn.IsRunning = false;
                            // 安全ステータスフラグを更新する。
                            GlobalVariableSet.SetSafetyStatus(GlobalVariableSet.WindowType.AutoFrequencyResponseMeasurementWindow, true);
                            return;
                        }
                    }
                    else
                    {
                        // Any other pairing of stored series and connected model counts as a
                        // series mismatch.
                        System.Windows.MessageBox.Show(COMMON_DIFF_SERIES_ERROR, COMMON_DIALOGTITLE, MessageBoxButton.OK, MessageBoxImage.Error);
                        btn.IsRunning = false;
                        // 安全ステータスフラグを更新する。
                        GlobalVariableSet.SetSafetyStatus(GlobalVariableSet.WindowType.AutoFrequencyResponseMeasurementWindow, true);
                        return;
                    }
                }
                else
                {
                    btn.IsRunning = false;
                    // 安全ステータスフラグを更新する。
                    GlobalVariableSet.SetSafetyStatus(GlobalVariableSet.WindowType.AutoFrequencyResponseMeasurementWindow, true);
                    return;
                }
            }
            catch
            {
                System.Windows.MessageBox.Show(USB_ACCESS_ERR, COMMON_DIALOGTITLE, MessageBoxButton.OK, MessageBoxImage.Error);
                // 安全ステータスフラグを更新する。
                GlobalVariableSet.SetSafetyStatus(GlobalVariableSet.WindowType.AutoFrequencyResponseMeasurementWindow, true);
                btn.IsRunning = false;
                return;
            }                     

            // isRun decides the action. false starts a measurement and true runs the stop branch.
            if (isRun == false) //測定スタート条件
            {
                //全画面が通信中止になったら起動要求しない。
                if (!usb.IsOpen)
                {
                    // The open state is read again before the start request. The reason-to-message
                    // mapping is the same as above, but with WPF message boxes.
                    var reason = usb.IsOpenReason;
                    if (reason == Usb.Usb.USBCloseReason.ILLEGALCOMMUNICATIONMODEL)
                    {
                        System.Windows.MessageBox.Show(USB_ACCESS_ERR, COMMON_DIALOGTITLE, MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                    else if (reason == Usb.Usb.USBCloseReason.DIFFSERIESMODEL)
                    {
                        System.Windows.MessageBox.Show(COMMON_DIFF_SERIES_ERROR, COMMON_DIALOGTITLE, MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                    else
                    {
                        System.Windows.MessageBox.Show(USB_ACCESS_ERR, COMMON_DIALOGTITLE, MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                    // 安全ステータスフラグを更新する。
                    GlobalVariableSet.SetSafetyStatus(GlobalVariableSet.WindowType.AutoFrequencyResponseMeasurementWindow, true);

                    btn.IsRunning = false;
                    return;
                }

                // The start continues only when the confirmation returns 1. Any other result goes
                // to the cancel branch, which resets the button and logs the cancel.
                if (1 == MessageBoxW(System.IntPtr.Zero
                , BIGINNING_WNG_MESSEGE, COMMON_DIALOGTITLE, 8497u))
                {
                    // isRun copies the button state, so the start goes on only while the button
                    // shows running.
                    isRun = btn.IsRunning;
                    //測定回転数設定該当なし 
                    //測定中となるための解析設定
                    if (isRun)
                    {
                        //データロギング
                        usb.DebugLogging("Start");
                        // SetForMeasure prepares the data set before FftResponceSetting. If the
                        // setting returns false, the else branch leaves the measurement stopped.
                        ds.SetForMeasure();
                        if (FftResponceSetting()) //周波数特性計測，動作指令設定
                        {
                            InitializeTitle();
                            this.SuppressControlInRunning(false);
                            isDirty = true;

                            // The combo text must parse as a double; for example, "200" gives
                            // 200.0, which SyncXScale uses to set the graph's X scale before the
                            // device starts.
                            double measurementFreq = double.Parse(measurementFreqSelectionComboBox.Text);
                            SyncXScale(measurementFreq);
                            //自動周波数特性測定開始
                            try
                            {
                                // Each series gets its own start command. VPH first writes the
                                // gain value that the selected combo index picks from
                                // measurementGainNo_ContentValue, so the index must be within that
                                // array.
                                if (series == "VC2")
                                {
                                    usb.FftResponceStart(Usb.Usb.SeriesTypes.VC2);
                                }
                                else if (series == "VPS")
                                {
                                    usb.FftResponceStart(Usb.Usb.SeriesTypes.VPS);
                                }
                                else if (series == "VPH")
                                {
                                    //測定ゲイン番号書き込み
                                    int gainNo = MEASUREMENT_CONDITION.measurementGainNo_ContentValue[measureGainNoComboBox.SelectedIndex];
                                    usb.WriteWordData(MEASUREMENT_CONDITION.measurementGainNo_DeviceType, MEASUREMENT_CONDITION.measurementGainNo_DeviceNo, gainNo);
                                    usb.FftResponceStart(Usb.Usb.SeriesTypes.VPH);
                                    writeLog("測定開始", true);
                                }
                            }
                            catch (UsbException)
                            {
                                // If the start command fails, myClose stops the reception timer,
                                // releases the lock and motor and unloads the panels, and the
                                // handler returns without starting the timer.
                                usb.DebugLogging("測定開始の失敗");
                                writeLog("測定開始の失敗", true);
                                SimpleDialog.Show(COMMON_DIALOGTITLE, MEASUREMENT_END);
                                this.myClose();
                                return;
                            }

                            // isRun is set again, and only then does DataReceptionTimer start
                            // receiving data.
                            isRun = true;

                            //Timerスタート           1ms
                            usb.DebugLogging("DataReceptionTimer.Start");
                            DataReceptionTimer.Start();
                        }
                        else //測定スタートできないパターン
                        {
                            btn.IsRunning = false;
                            isRun = btn.IsRunning;
                            // 安全ステータスフラグを更新する。
                            GlobalVariableSet.SetSafetyStatus(GlobalVariableSet.WindowType.AutoFrequencyResponseMeasurementWindow, true);
                        }
                    }
                }
                else
                {
                    //既に開始しているので、停止ボタンの画像に変更しているが、開始できないので元に戻す
                    btn.IsRunning = false;
                    isRun = btn.IsRunning;
                    // 安全ステータスフラグを更新する。
                    GlobalVariableSet.SetSafetyStatus(GlobalVariableSet.WindowType.AutoFrequencyResponseMeasurementWindow, true);

                    // On cancel, the button image that already showed running is reset and the
                    // cancel is logged.
                    writeLog("キャンセル", true);
                    return;//キャンセルの場合は戻る
                }
            }
            else //測定ストップ条件
            {
                //データロギング
                usb.DebugLogging("FftResponceStop");
                //Timer停止
                DataReceptionTimer.Stop();
                //測定条件ストップ
                this.FftResponceStop();
                //フラグをfalseに
                isRun = false;

                // The reception timer stops before FftResponceStop, so no data is read while the
                // device stops. The motor is stopped after the measurement.
                this.StopMortor();

                usb.DebugLogging("FftResponceStop_END");

                writeLog("測定停止", true);

                // Controls blocked during the run are enabled again before the safety status is
                // released.
                this.SuppressControlInRunning(true);

                // 安全ステータスフラグを更新する。
                GlobalVariableSet.SetSafetyStatus(GlobalVariableSet.WindowType.AutoFrequencyResponseMeasurementWindow, true);

                // スコープ要求フラグクリア
                usb.WriteWordData(Usb.Usb.DeviceTypes.DeviceD, 901, 0);
            }
        }

        /// <summary>
        /// 手動モード
        /// 測定開始指令
        /// </summary>
        private void FftResponceStart()
        {
            // Manual start follows the button handler without a button or start confirmation, and
            // it accepts only a VPH unit whose stored series is VPH.
            this.peakRangeVisOff();

            // 安全ステータスフラグを更新する。
            GlobalVariableSet.SetSafetyStatus(GlobalVariableSet.WindowType.AutoFrequencyResponseMeasurementWindow, false);

            //派生クラス用処理
            if (!this.AllInputCheck())
            {
                // 安全ステータスフラグを更新する。
                GlobalVariableSet.SetSafetyStatus(GlobalVariableSet.WindowType.AutoFrequencyResponseMeasurementWindow, true);

                //派生クラス用処理　インプットダイアログでのエラーの場合
                return;
            }

            //全画面が通信中止になったら起動失敗
            if (!usb.IsOpen)
            {
                // Unlike the button handler, ILLEGALCOMMUNICATIONMODEL shows no message here. The
                // safety status is still released.
                if (usb.IsOpenReason != Usb.Usb.USBCloseReason.ILLEGALCOMMUNICATIONMODEL)
                {
                    if (usb.IsOpenReason == Usb.Usb.USBCloseReason.DIFFSERIESMODEL)
                    {
                        MessageBoxW(System.IntPtr.Zero, COMMON_DIFF_SERIES_ERROR, COMMON_DIALOGTITLE, 8208u);
                    }
                    else
                    {
                        MessageBoxW(System.IntPtr.Zero, USB_ACCESS_ERR, COMMON_DIALOGTITLE, 8208u);
                    }
                }

                // 安全ステータスフラグを更新する。
                GlobalVariableSet.SetSafetyStatus(GlobalVariableSet.WindowType.AutoFrequencyResponseMeasurementWindow, true);

                return;
            }

            try
            {
                //機種チェック
                Usb.Usb.SeriesTypes seriesType = usb.SeriesType(Usb.Usb.AccessModeCheck.CHECK);

                if (global.Contains(GlobalVariableSet.GlobalKeys.series))
                {
                    string series_global = global.GetValue(GlobalVariableSet.GlobalKeys.series) as string;

                    // Any other series, or a mismatch with the connected model, gives the series
                    // error. A missing stored series returns silently.
                    if (series_global == "VPH" && seriesType == Usb.Usb.SeriesTypes.VPH)
                    {
                        //機能制限
                        if (!this.CheckFunctionRestrictionVPH(usb, WINDOW_TITLE))
                        {
                            // 安全ステータスフラグを更新する。
                            GlobalVariableSet.SetSafetyStatus(GlobalVariableSet.WindowType.AutoFrequencyResponseMeasurementWindow, true);

                            // A failed VPH restriction check closes the window, as in the button
                            // handler.
                            this.Close();
                            return;
                        }
                        //解析周波数確認
                        if (!CheckAnalysisFrequency())
                        {
                            // 安全ステータスフラグを更新する。
                            GlobalVariableSet.SetSafetyStatus(GlobalVariableSet.WindowType.AutoFrequencyResponseMeasurementWindow, true);

                            return;
                        }
                    }
                    else
                    {
                        System.Windows.MessageBox.Show(COMMON_DIFF_SERIES_ERROR, COMMON_DIALOGTITLE, MessageBoxButton.OK, MessageBoxImage.Error);

                        // 安全ステータスフラグを更新する。
                        GlobalVariableSet.SetSafetyStatus(GlobalVariableSet.WindowType.AutoFrequencyResponseMeasurementWindow, true);

                        return;
                    }
                }
                else
                {
                    // 安全ステータスフラグを更新する。
                    GlobalVariableSet.SetSafetyStatus(GlobalVariableSet.WindowType.AutoFrequencyResponseMeasurementWindow, true);

                    return;
                }
            }
            catch
            {
                // 安全ステータスフラグを更新する。
                GlobalVariableSet.SetSafetyStatus(GlobalVariableSet.WindowType.AutoFrequencyResponseMeasurementWindow, true);

                return;
            }

            if (isRun == false) //測定スタート条件
            {
                //全画面が通信中止になったら起動要求しない。
                if (!usb.IsOpen)
                {
                    if (usb.IsOpenReason != Usb.Usb.USBCloseReason.ILLEGALCOMMUNICATIONMODEL)
                    {
                        if (usb.IsOpenReason == Usb.Usb.USBCloseReason.DIFFSERIESMODEL)
                        {
                            System.Windows.MessageBox.Show(COMMON_DIFF_SERIES_ERROR, COMMON_DIALOGTITLE, MessageBoxButton.OK, MessageBoxImage.Error);
                        }
                        else
                        {
                            System.Windows.MessageBox.Show(USB_ACCESS_ERR, COMMON_DIALOGTITLE, MessageBoxButton.OK, MessageBoxImage.Error);
                        }
                    }

                    // 安全ステータスフラグを更新する。
                    GlobalVariableSet.SetSafetyStatus(GlobalVariableSet.WindowType.AutoFrequencyResponseMeasurementWindow, true);

                    return;
                }

                // isRun is set before the setting, so the check that follows always passes. It
                // goes back to false if the setting fails, or through myClose if the start command
                // throws.
                isRun = true;

                //測定中となるための解析設定
                if (isRun)
                {
                    //データロギング
                    usb.DebugLogging("Start");
                    ds.SetForMeasure();
                    if (FftResponceSetting()) //周波数特性計測，動作指令設定
                    {
                        InitializeTitle();
                        this.SuppressControlInRunning(false);
                        isDirty = true;

                        // As in the button path, the combo text must parse as a double before the
                        // X scale is synced.
                        double measurementFreq = double.Parse(measurementFreqSelectionComboBox.Text);
                        SyncXScale(measurementFreq);
                        //自動周波数特性測定開始
                        try
                        {
                            if (series == "VC2")
                            {
                                usb.FftResponceStart(Usb.Usb.SeriesTypes.VC2);
                            }
                            else if (series == "VPS")
                            {
                                usb.FftResponceStart(Usb.Usb.SeriesTypes.VPS);
                            }
                            else if (series == "VPH")
                            {
                                //測定ゲイン番号書き込み
                                int gainNo = MEASUREMENT_CONDITION.measurementGainNo_ContentValue[measureGainNoComboBox.SelectedIndex];
                                usb.WriteWordData(MEASUREMENT_CONDITION.measurementGainNo_DeviceType, MEASUREMENT_CONDITION.measurementGainNo_DeviceNo, gainNo);
                                // Unlike the button path, a 1 is written to device D 956 between
                                // the gain write and the VPH start command.
                                usb.WriteWordData(Usb.Usb.DeviceTypes.DeviceD, 956, 1);
                                writeLog("FftResponceStart()\tFftResponceStart", true);
                                usb.FftResponceStart(Usb.Usb.SeriesTypes.VPH);
                            }
                        }
                        catch (UsbException)
                        {
                            usb.DebugLogging("測定開始の失敗");
                            writeLog("測定開始の失敗", true);
                            SimpleDialog.Show(COMMON_DIALOGTITLE, MEASUREMENT_END);
                            this.myClose();
                            return;
                        }

                        isRun = true;
                        //Timerスタート           1ms
                        usb.DebugLogging("DataReceptionTimer.Start");
                        DataReceptionTimer.Start();
                    }
                    else //測定スタートできないパターン
                    {
                        // A failed setting leaves the measurement stopped, with isRun cleared and
                        // the safety status released.
                        isRun = false;
                        // 安全ステータスフラグを更新する。
                        GlobalVariableSet.SetSafetyStatus(GlobalVariableSet.WindowType.AutoFrequencyResponseMeasurementWindow, true);
                    }
                }
            }
            else //測定ストップ条件
            {
                //データロギング
                usb.DebugLogging("FftResponceStop");
                //Timer停止
                DataReceptionTimer.Stop();
                //測定条件ストップ
                this.FftResponceStop();
                //フラグをfalseに
                isRun = false;

                // The stop order matches the button handler: reception timer, measurement stop,
                // motor, log, controls, safety status and finally the device word clear.
                this.StopMortor();

                usb.DebugLogging("FftResponceStop_END");

                writeLog("測定停止", true);

                this.SuppressControlInRunning(true);

                // 安全ステータスフラグを更新する。
                GlobalVariableSet.SetSafetyStatus(GlobalVariableSet.WindowType.AutoFrequencyResponseMeasurementWindow, true);

                // スコープ要求フラグクリア
                usb.WriteWordData(Usb.Usb.DeviceTypes.DeviceD, 901, 0);
            }
        }

        /// <summary>
        /// 測定終了指令
        /// </summary>
        private void FftResponceStop()
        {
            //周波数特性測定停止
            stopMesurering();
            // The measurement is stopped before the USB lock is released. Called from OnClosing
            // and from the stop branches, this also sets the start button's image back.
            usbUnLock();
            //ボタン画像元に戻す
            isRun = false;
            beginningAndStopButton.IsRunning = isRun; //測定完了時の測定ボタンを元に戻す

            // The controls are enabled again, and the amplitude graph's DeltaX is kept in
            // ds.FreqBase for a later restart.
            this.SuppressControlInRunning(true);

            //自動測定再起動時のため、X軸周波数を記憶
            ds.FreqBase = ampGraphData.DeltaX;

            // 安全ステータスフラグを更新する。
            GlobalVariableSet.SetSafetyStatus(GlobalVariableSet.WindowType.AutoFrequencyResponseMeasurementWindow, true);

            // ウィンドウ終了時に値解放がないことが分かったので、その対応を行う。
            DisposeGraphDataConverter();
        }

        /// <summary>
        /// 自動調整用1000msタイマースタート
        /// </summary>
        private void SetTimer()
        {
            // A new timer is created on each call with the timeSpan1000ms_ interval.
            // AutoAdjustmentStart calls this only while no measurement is running.
            aTimer = new DispatcherTimer();
            aTimer.Tick += new EventHandler(aTimer_Tick);
            aTimer.Interval = timeSpan1000ms_;
            aTimer.Start();
        }

        /// <summary>
        /// 自動調整用1000msタイマー(OnTimer時刻により自動調整モード移行により物理値の計算をする)
        /// </summary>
        private void aTimer_Tick(object sender, EventArgs e)
        {
            // The timer is stopped while a step runs, so a step longer than the interval cannot
            // overlap the next tick.
            aTimer.Stop();

            this.atimer_work();

            // The loop restarts after each step until the mode is Done or Failure. A failure in
            // atimer_work sets Failure, so the loop ends.
            if ((CurrentMode == AdjustmentMode.Done) ||
                (CurrentMode == AdjustmentMode.Failure))
            {
                aTimer.Stop();
            }
            else
            {
                aTimer.Start();
            }
        }

        public void atimer_work()
        {
            // AdjustmentProc advances CurrentMode, and any non-empty status counts as a failure.
            string status = null;
            try
            {
                // An exception's message is taken as the status, so it counts as a failure.
                AdjustmentProc(CurrentMode, out status);
            }
            catch (Exception ex)
            {
                status = ex.Message;
            }
            if (!string.IsNullOrEmpty(status))
            {
                // The status is logged and, when the shared data exists, shown in its status text.
                writeLog(status, true);
                var niEATdata = ObdeLorData.Instance;
                // niEATdata may be null, so the status text is only set when an instance exists.
                if (niEATdata != null)
                {
                    niEATdata.StatusTextBlock = status;
                }
                // The mode is logged before it is overwritten, so the log names the mode where the
                // failure happened.
                writeLog("\r\n" + "@最終モード" + CurrentMode.ToString(), true);
                // From here on, CurrentMode is Failure, which ends the timer loop and goes into
                // the log file name below.
                CurrentMode = AdjustmentMode.Failure;
                //初期ゲインに戻して、変更画面を閉じる(失敗した時、初期ゲインに戻して、測定ゲイン変更画面を閉じる)
                if (niEATdata != null)
                {
                    // The step becomes fftStop unless auto-tuning already stopped. OnClosing then
                    // calls FftResponceStop for this window.
                    if (niEATdata.NiEATstep != ObdeLorData.step.autoTuneStop)
                    {
                        niEATdata.NiEATstep = ObdeLorData.step.fftStop;
                    }
                    // With onlyFilter set, the start gain is written back. Otherwise the gain is
                    // lowered to the auto-tuning initial level in RAM.
                    if (niEATdata.onlyFilter == true)
                    {
                        //↑ここでインスタンスがない時の想定は、ユーザ設定値を設定していないため、0の値に戻ることになる
                        WriteStartLvData(ds.GainNo); //開始時のゲインに戻す
                        writeLog("開始時のゲインに戻す", true);
                    }
                    else
                    {
                        //↑ここでインスタンスがない時の想定は、ユーザ設定値を設定していないため、0の値に戻ることになる        
                        WriteInitLvData(ds.GainNo); //オートチューニング初期Lvまで下げて設定(RAM)
                        writeLog("オートチューニング初期Lvまで下げて設定(RAM)", true);
                    }

                    writeLog("\r\n" + "@調整失敗", true);

                    //デバッグ機能で有効な場合には、Logファイルをデフォルトの出力フォルダ固定で出力
                    string outputFilePath = GetLogFilePath(false, "FreqRes", CurrentMode.ToString());
                    writeLog(string.Format("Logファイル出力:{0}", System.IO.Path.GetFileName(outputFilePath)), true);
                    this.WriteCsvFile2(outputFilePath, true);

                    // onlyFilter is cleared before Close, so the flag does not carry over once
                    // this window closes after a failed filter-only run.
                    if (niEATdata.onlyFilter == true)
                    {
                        niEATdata.onlyFilter = false;
                        this.Close();
                    }
                }
            }
        }

        /// <summary>
        /// 自動調整起動ボタン押下
        /// </summary>
        private void AutoAdjustmentStart()
        {
            // Auto-adjustment starts only while no measurement runs, and its button stays disabled
            // from then on.
            if (isRun == false)
            {
                //自動調整ボタンを無効にする
                autoTuneSet.IsEnabled = false;
                this.SetTimer();
            }
        }

        /// <summary>
        /// 自動リアルタイムゲイン調整ウィンドウを起動する。
        /// </summary>
        /// <param name="window">自動リアルタイムゲイン調整のウィンドウ</param>
        /// <returns>true 起動成功, false 起動失敗</returns>
        private bool AutoGainAdjustmentWindow(out AutoRealTimeGainAdjustmentWindow window)
        {
            // The out parameter is set before Show, so the caller gets the instance even when Show
            // throws. In that case the window has already been closed and the method returns
            // false.
            var warningWindow = new AutoRealTimeGainAdjustmentWindow(connection_, statusProvider_);
            window = warningWindow;
            try
            {
                warningWindow.Show();
            }
            catch (System.Exception)
            {
                warningWindow.Close();
                return false;
            }
            return true;
        }

        /// <summary>
        /// 自動調整開始時の変数の初期化
        /// </summary>
        private void AdjustmentStartInit()
        {
            // Every adjustment flag, counter and remembered frequency goes back to its start
            // value, so a new run does not see results from an earlier one.
            adjustmentCompFlag = false;
            oldRun = false;
            lvDownFlag = false;
            responsDownFlag = false;
            old_ResponsFreq = 0.0;
            old_PhaseInversionFreq = 0.0;
            responsUpCount = 0;
            responsDownCount = 0;
            fftStatus = 0; //ステータスR確認後に現れる処理
            errMsgFlag = false;   // エラー表示のフラグをリセット

            //ゲインと測定周波数
            measurementFreqSelectionComboBox.SelectedIndex = 3;   //200Hz
            //指令回転数
            speedInstructionTextBox.Text = "1.00";                //1.00rPS
            //調整値 オフセット
            offSetTextBox.Text = "0.00";                          //0.00dB
            //加振時間
            excitationTimeTextBox.Text = "3000";                  //3000ms
            //許容最大振れ幅
            permissibleMaximumSwingingTextBox.Text = "0";         //0A
            //FFT回数
            measurementCountTextBox.Text = "1";                   //1回

            // The first-stage torque-command filter flag is set and the other cleared before
            // SetTrqCmdFilter writes 0 to the first stage.
            trqCmdFilter1stFlag = true; //0,1としては、分子を0%,分子を100%とする。
            trqCmdFilterFlag = false; //0,1としては、分子を0%,分子を100%とする。
            SetTrqCmdFilter(0, TrqCmdOrder.First);

            // The frequency text is read after SelectedIndex was set, so the list gains that
            // item's value, for example 200.0. Each call appends, so repeated starts add the value
            // again.
            notchInvalidFreqList.Add(double.Parse(measurementFreqSelectionComboBox.Text));
            // The notch filter's minimum frequency is set to 1 for the new run.
            notchFilterVm_.MinFrequency.Model.Value = 1;
        }
    }
}
