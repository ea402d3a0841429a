/*
 * Runs a frequency response measurement on a servo device over USB and handles saving, printing,
 * copying and closing for that window. The start/stop button checks inputs, the device series and
 * the analysis frequency, asks the user to confirm, sets up and starts the FFT response, and then
 * starts DataReceptionTimer. Each tick polls the device, fills readBuffer, stores each finished
 * run in freqRspMesDataList, converts it into amplitude and phase buffers and redraws, repeating
 * until ds.MeasuringTimes runs are done. isRun, usb and the global safety status are shared across
 * handlers: most handlers set the status false on entry and true on every exit. Closing goes
 * through OnClosing, then myClose (stop, unlock, restart the device, save settings), then OnClosed
 * (unregister the window and dispose the converter).
 */
#region Using Directive

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

using ZalroRo.Application.Controls;
using ZalroRo.Application.Data;
using ZalroRo.Application.Usb;
using ZalroRo.Application.Xml;
using ZalroRo.Common.Config;
using ZalroRo.Common.Graph;
using ZalroRo.Common.Utility;
using ZalroRo.Common.Windows;
using ZalroRo.Application.Merge;

using MessageBox = System.Windows.MessageBox;
using Path = System.IO.Path;
using SaveFileDialog = System.Windows.Forms.SaveFileDialog;
#endregion

namespace ZalroRo.Application.Windows
{
	using Usb = ZalroRo.Application.Usb.Usb;

	/// <summary>
	/// Interaction logic for FrequencyResponseMeasurementWindow.xaml
	/// </summary>
	public partial class FrequencyResponseMeasurementWindow: WindowBase
	{
		#region Event Handler

		/// <summary>
		/// Handles the Click event of the saveAsButton control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
		private void saveAsButton_Click(object sender, RoutedEventArgs e)
		{
			// Both are filled only after a successful save, to store the folder of the saved file
			// as the current directory.
			string fileName = "";
			string directoryName = "";

			var saveFileDialog = new SaveFileDialog()
											   {
												   DefaultExt = FILE_EXTENTION,
												   Filter = SAVE_FILE_FILTER,
												   InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal),
												   RestoreDirectory = true
											   };
			// Cancelling the dialog leaves the title, savedFilePath and isDirty unchanged.
			if (!(showFileDialog(saveFileDialog).Equals(System.Windows.Forms.DialogResult.OK)))
			{
				return;
			}
			string filePath = saveFileDialog.FileName;
			//拡張子End
			string currentExtention = Path.GetExtension(filePath).ToLower();

			//拡張子
			string CsvExtention = CreateCsvExtention();

			// The comparison is case-insensitive on the chosen file only. If CreateCsvExtention
			// returned "csv", then "Data.CSV" gives ".csv" and goes to the CSV writer. Any other
			// extension, including the default one, is written as XML.
			bool FilterCondition = string.Format(".{0}", CsvExtention).Equals(currentExtention);

			try
			{
				// The CSV writer opens the file by path, while the XML writer gets the stream the
				// dialog opened, which the using block disposes.
				if (FilterCondition)
				{
					//ファイル保存処理
					WriteCsvFile(filePath);
				}
				else
				{
					//ファイル保存処理  
					using (Stream stream = saveFileDialog.OpenFile())
					{
						Write_Xmlfile(stream);
					}
				}
			}
			catch (Exception error)
			{
				// Returning here skips the title and isDirty updates, so a failed save still
				// leaves the window marked as unsaved.
				Logger.ErrorException(LOG_EVENT_ID, error);
				string errorMessage = LanguageXmlSettings.getValue("commonCanNotWriteFileErrorMessage");
				ShowErrorMessage(errorMessage);
				return;
			}

			// savedFilePath is what printButton_Click later uses for the file name and last-write
			// time.
			savedFilePath = saveFileDialog.FileName;
			Title = WINDOW_TITLE + " -" + Path.GetFileName(savedFilePath);
			isDirty = false;

			fileName = Path.GetFileName(savedFilePath);
			// Removes the file name from the full path to get the folder, e.g. "C:\Data\a.xml"
			// becomes "C:\Data\".
			directoryName = savedFilePath.Replace(fileName, "");
			Settings.SetValue("currentdirectory", directoryName, true);
		}

		/// <summary>
		/// Handles the Click event of the closeButton control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
		private void closeButton_Click(object sender, RoutedEventArgs e)
		{
			// While a measurement runs, pressing OK in the warning returns without closing. Any
			// other answer goes on to Close, where OnClosing checks isRun again.
			if (isRun)
			{
				if (MessageBox.Show(ONCLOSING_ERR2, COMMON_DIALOGTITLE, MessageBoxButton.OKCancel, MessageBoxImage.Warning).Equals(MessageBoxResult.OK))
				{
					return;
				}
			}

			Close();
		}

		/// <summary>
		/// Raises the Closing event.
		/// </summary>
		/// <param name="e">The <see cref="System.ComponentModel.CancelEventArgs"/> instance containing the event data.</param>
		protected override void OnClosing(CancelEventArgs e)
		{
			// When showInfoFlag is set, invalid input blocks closing before any device work is
			// done.
			if (showInfoFlag && !AllInputCheck())
			{
				e.Cancel = true;
				return;
			}

			// Without a USB connection there is nothing to stop or restart, so the window closes
			// normally.
			if (usb == null)
			{
				base.OnClosing(e);
				return;
			}

			// The viewer subclass only shows stored data and never shuts down the device.
			if (this is FrequencyResponseMeasurementViewer)
			{
				base.OnClosing(e);
				return;
			}

			try
			{
				// A running measurement must be stopped with the start/stop button first, so
				// closing is refused here.
				if (isRun)
				{
					MessageBox.Show(ONCLOSING_ERR, COMMON_DIALOGTITLE, MessageBoxButton.OK, MessageBoxImage.Error);
					e.Cancel = true;
					return;
				}
				// The status stays false during the shutdown and is set back to true only after
				// myClose succeeds.
				GlobalVariableSet.SetSafetyStatus(GlobalVariableSet.WindowType.FrequencyResponseMeasurementWindow, false);

				if (showInfoFlag)
				{
					// VC2 and VPS show an information message only. VPH asks for confirmation only
					// when the device reports IsEnableStopSelfDiagnosisMode, and Cancel keeps the
					// window open. Other series show nothing.
					switch (series)
					{
						case "VC2":
							MessageBox.Show(CLOSING_MESSAGE_VC2, COMMON_DIALOGTITLE, MessageBoxButton.OK, MessageBoxImage.Information);
							break;

						case "VPS":
							MessageBox.Show(CLOSING_MESSAGE_VPS, COMMON_DIALOGTITLE, MessageBoxButton.OK, MessageBoxImage.Information);
							break;

						case "VPH":
							if (usb.IsEnableStopSelfDiagnosisMode())
							{
								string ClosingMessageVPH = string.Format(CLOSING_MESSAGE_VPH, WINDOW_TITLE);
								if (MessageBoxResult.OK != MessageBox.Show(ClosingMessageVPH, COMMON_DIALOGTITLE, MessageBoxButton.OKCancel, MessageBoxImage.Warning))
								{
									e.Cancel = true;
									return;
								}
							}
							break;
					}
				}

				base.OnClosing(e);

				// myClose returns false only when the user declines the device restart, which
				// cancels the close.
				if (!myClose())
				{
					e.Cancel = true;
					return;
				}
				GlobalVariableSet.SetSafetyStatus(GlobalVariableSet.WindowType.FrequencyResponseMeasurementWindow, true);
			}
			catch
			{
				//エラーは握りつぶして閉じる
			}
		}

		/// <summary>
		/// Raises the Closed event.
		/// </summary>
		/// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
		protected override void OnClosed(EventArgs e)
		{
			// The self-diagnosis countdown is sent only by the measuring window, not by the
			// viewer. The reference is then dropped so later handlers see usb as null.
			if (usb != null)
			{
				if (!(this is FrequencyResponseMeasurementViewer))
				{
					usb.SelfDiagnosisCountDown();
				}
				usb = null;
			}

			if (!(this is FrequencyResponseMeasurementViewer))
			{
				// The window is registered under its serial number, so it is removed by the same
				// key.
				WindowManager.Instance.RemoveManagedWindow(WindowManager.Types.FrequencyResponse, serialNumber_);
			}

			// This is harmless if FftResponceStop already disposed the converter, because the null
			// check makes a second call do nothing.
			DisposeGraphDataConverter();

			base.OnClosed(e);
		}

		/// <summary>
		/// Mycloses this instance.
		/// </summary>
		/// <returns></returns>
		private bool myClose()
		{
			// Stays true unless RestartDevice refuses, so OnClosing cancels only in that case.
			bool retval = true;

			if (usb == null)
			{
				return retval;
			}

			// Clearing isRun and stopping the timer first keeps a pending tick from reading the
			// device during shutdown.
			isRun = false;
			if (DataReceptionTimer != null)
			{
				DataReceptionTimer.Stop();
			}

			if (usb != null)
			{
				// Only the window that holds the USB lock stops the measurement and releases the
				// lock.
				if (usb.LockObject == this)
				{
					if (usb.IsOpen)
					{
						stopMesurering();
					}
					usbUnLock();
				}

				// StopMortor writes to the device only for the VPH series.
				StopMortor();

				if (!RestartDevice())
				{
					return false;
				}
				GlobalVariableSet.SetSafetyStatus(GlobalVariableSet.WindowType.FrequencyResponseMeasurementWindow, true);
				usb.FlushDebugLog();
			}

			// Any series other than VC2 or VPS has its settings saved as VPH.
			if (!(this is FrequencyResponseMeasurementViewer))
			{
				if (series == "VC2")
				{
					SaveAppconfigVC2();
				}
				else if (series == "VPS")
				{
					SaveAppconfigVPS();
				}
				else
				{
					SaveAppconfigVPH();
				}
			}

			amplitudePanel.UnloadPanel();
			phasePanel.UnloadPanel();

			return retval;
		}

		/// <summary>
		/// Handles the Click event of the printButton control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
		private void printButton_Click(object sender, RoutedEventArgs e)
		{
			// OpenGL is turned off and point markers are turned on so the printed copy is drawn
			// the ordinary way. Both settings are restored after printing.
			amplitudePanel.IsOpenGL = false;
			ampGraphData.IsPointInfancide = true;
			phasePanel.IsOpenGL = false;
			phGraphData.IsPointInfancide = true;
			drawGraph();

			string fileName = "";
			string updateDate = "";

			// The peak range is hidden before the panels are copied and shown again after
			// printing.
			peakRangeVisOff();
			GraphPanel amplitudeGraphPanel = amplitudePanel.CopyForPrint();
			amplitudeGraphPanel.GraphBackground = Colors.White;
			GraphPanel phaseGraphPanel = phasePanel.CopyForPrint();
			phaseGraphPanel.GraphBackground = Colors.White;

			// The file info comes from the saved file only when nothing has changed since saving.
			// Otherwise it comes from the opened XML file, and if there is neither, both strings
			// stay empty.
			if (!savedFilePath.Equals("") && !isDirty)
			{
				fileName = Path.GetFileName(savedFilePath);
				updateDate = File.GetLastWriteTime(savedFilePath).ToString();
			}
			else if (openXmlFile != null)  //openから新規保存しない場合の処理
			{
				fileName = Path.GetFileName(openXmlFile);
				updateDate = File.GetLastWriteTime(openXmlFile).ToString();
			}

			// The notch filter view model fills the dataset's print items in place before the
			// Printer reads ds.
			PrintNotchFilterItem[] printNotchItem = ds.PrintNotchItems;
			notchFilterVm_.ToPrintData(ref printNotchItem);
			Printer printer = new Printer(ds, amplitudeGraphPanel, phaseGraphPanel, fileName, updateDate);
			printer.PrintOut(this);

			peakRangeVisOn();
			amplitudePanel.IsOpenGL = true;
			ampGraphData.IsPointInfancide = false;
			phasePanel.IsOpenGL = true;
			phGraphData.IsPointInfancide = false;
			drawGraph();
		}

		/// <summary>
		/// Handles the Click event of the captureButton control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
		private void captureButton_Click(object sender, RoutedEventArgs e)
		{
			// Amplitude graphs copy a single panel. Bode graphs copy the whole grid that holds
			// both panels. Other graph types do nothing.
			if (ds.GraphType.Equals(FrequencyResponseMeasurementDataSet.GraphTypes.Amplitude))
			{
				amplitudePanel.HardCopy();
				return;
			}
			if (ds.GraphType.Equals(FrequencyResponseMeasurementDataSet.GraphTypes.Bode))
			{
				// captureBusy ignores further clicks until DispatcherTimerTick has finished the
				// copy.
				if (captureBusy) { return; }
				captureBusy = true;
				amplitudePanel.IsOpenGL = false;
				phasePanel.IsOpenGL = false;
				amplitudePanel.Draw();
				phasePanel.Draw();
				// A zero-interval DispatcherTimer moves the render to a later dispatcher pass, so
				// the panels redrawn without OpenGL are laid out before they are captured.
				hcopyTimer = new DispatcherTimer();
				hcopyTimer.Tick += DispatcherTimerTick;
				hcopyTimer.Interval = new TimeSpan(0, 0, 0, 0, 0);
				hcopyTimer.Start();
				return;
			}
		}

		/// <summary>
		/// DispatcherTimers the tick.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
		private void DispatcherTimerTick(object sender, EventArgs e)
		{
			// Stopping first makes the tick run only once per capture.
			hcopyTimer.Stop();
			// The bitmap size is the grid's ActualWidth and ActualHeight cut down to whole pixels,
			// at 96 DPI.
			RenderTargetBitmap bmpCopied = new RenderTargetBitmap((int)panelUniformgrid.ActualWidth, (int)panelUniformgrid.ActualHeight, 96, 96, PixelFormats.Pbgra32);
			bmpCopied.Render(panelUniformgrid);
			Clipboard.SetImage(bmpCopied);
			amplitudePanel.IsOpenGL = true;
			phasePanel.IsOpenGL = true;
			captureBusy = false;
		}

		/// <summary>
		/// Handles the Click event of the beginningAndStopButton control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
		private void beginningAndStopButton_Click(object sender, EventArgs e)
		{
			// From here on, every early return sets the safety status back to true and resets
			// button.IsRunning.
			peakRangeVisOff();
			GlobalVariableSet.SetSafetyStatus(GlobalVariableSet.WindowType.FrequencyResponseMeasurementWindow, false);
			SwitchingButtonUserControl button = sender as SwitchingButtonUserControl;
			if (!AllInputCheck())
			{
				GlobalVariableSet.SetSafetyStatus(GlobalVariableSet.WindowType.FrequencyResponseMeasurementWindow, true);
				button.IsRunning = false;
				return;
			}
			// SERIAL_DIFF shows the different-series error; every other close reason shows the USB
			// access error.
			if (!usb.IsOpen)
			{
				if (usb.IsOpenReason == Usb.USBCloseReason.UsbAccessNG)
				{
					MessageBoxW(System.IntPtr.Zero, USB_ACCESS_ERR, COMMON_DIALOGTITLE, 0x2000 + (int)MessageBoxButton.OK + (int)MessageBoxImage.Error);
				}
				else if (usb.IsOpenReason == Usb.USBCloseReason.SERIAL_DIFF)
				{
					MessageBoxW(System.IntPtr.Zero, COMMON_DIFF_SERIES_ERROR, COMMON_DIALOGTITLE, 0x2000 + (int)MessageBoxButton.OK + (int)MessageBoxImage.Error);
				}
				else
				{
					MessageBoxW(System.IntPtr.Zero, USB_ACCESS_ERR, COMMON_DIALOGTITLE, 0x2000 + (int)MessageBoxButton.OK + (int)MessageBoxImage.Error);
				}

				button.IsRunning = false;
				GlobalVariableSet.SetSafetyStatus(GlobalVariableSet.WindowType.FrequencyResponseMeasurementWindow, true);
				return;
			}

			if (series == "VPS" && usb.VPSSoftVersion() < 10)
			{
				//サーボ本体のソフトバージョンが10未満の場合
				MessageBox.Show(DEVICE_UNSUPPORTED, COMMON_DIALOGTITLE, MessageBoxButton.OK, MessageBoxImage.Error);
				button.IsRunning = false;
				GlobalVariableSet.SetSafetyStatus(GlobalVariableSet.WindowType.FrequencyResponseMeasurementWindow, true);
				return;
			}

			try
			{
				// The connected device's series must match the series stored in the global
				// settings. If none is stored, the click just ends.
				Usb.SeriesTypes findDevice = usb.SeriesType(Usb.AccessModeCheck.ERROR);

				//デバイス情報が取得できていない場合のチェック
				if (@global.Contains(GlobalVariableSet.GlobalKeys.DeviceSeries))
				{
					string currentSeries = @global.GetValue(GlobalVariableSet.GlobalKeys.DeviceSeries) as string;

					if ((currentSeries == "VC2" && findDevice == Usb.SeriesTypes.VC2) || (currentSeries == "VPS" && findDevice == Usb.SeriesTypes.VPS))
					{
						// For VC2 and VPS, a mismatch in the stored device information makes this
						// click refresh that information instead of starting a measurement.
						if (!CheckDeviceInformation())
						{
							// VPS keeps 5000 and the current board type. VC2 reads the peak
							// frequency from the device and reads its extension board.
							int PeakFreq = 5000;
							Usb.ExtensionBordTypes extensionBoardType = extensionBoard;
							if (series == "VC2")
							{
								PeakFreq = usb.ReadWordData(Usb.DeviceTypes.PRM_R, 4110, Usb.AccessModeCheck.ERROR);
								extensionBoardType = usb.ExtensionBordType();
							}

							// A zero peak frequency blocks only with an SSCNET3 board. Otherwise
							// the device's function restriction check blocks when it returns a
							// non-empty message key.
							if (PeakFreq == 0)
							{
								//機能拡張端子：メッセージ表示
								if (extensionBoardType == Usb.ExtensionBordTypes.SSCNET3)
								{
									MessageBox.Show(MESSAGE_SSCNET3_CONNECT_ERROR, COMMON_DIALOGTITLE, MessageBoxButton.OK, MessageBoxImage.Error);
									button.IsRunning = false;
									GlobalVariableSet.SetSafetyStatus(GlobalVariableSet.WindowType.FrequencyResponseMeasurementWindow, true);
									return;
								}
							}
							else
							{
								string errorMessage = usb.CheckFunctionRestriction(ToString());
								if (errorMessage != "")
								{
									var msg = string.Format(MESSAGE_COMMON_EXTENTION_BOARD_CONNECT_ERROR, LanguageXmlSettings.getTranslatedValue(errorMessage));
									MessageBox.Show(msg, COMMON_DIALOGTITLE, MessageBoxButton.OK, MessageBoxImage.Error);
									button.IsRunning = false;
									GlobalVariableSet.SetSafetyStatus(GlobalVariableSet.WindowType.FrequencyResponseMeasurementWindow, true);
									return;
								}
							}

							// A result of 1 is the OK button. On OK the stored device information
							// is updated and the graph and cursors are cleared. Either way the
							// click ends here, so the user must press the button again to measure.
							if (1 == MessageBoxW(System.IntPtr.Zero, CHECK_MEASURING_FREQ_WARNING, COMMON_DIALOGTITLE, 0x2000 + (int)MessageBoxButton.OKCancel + (int)MessageBoxImage.Warning))
							{
								//サーボ本体の情報を更新
								if (series == "VC2")
								{
									extensionBoard = extensionBoardType;
									motorType = usb.MotorType(Usb.SeriesTypes.VC2);
									analysisFreq = PeakFreq;
								}
								else
								{
									motorType = usb.MotorType(Usb.SeriesTypes.VPS);
									analysisFreq = 5000;
								}
								getDeviceInfomation();

								//グラフエリアクリア
								ampGraphData.Clean();
								phGraphData.Clean();
								numberOfNodata = 0;

								//カーソル非表示
								ds.CursorData.CursorValidA = false;
								amplitudePanel.GetCursor(0).Visible = ds.CursorData.CursorValidA;
								phasePanel.GetCursor(0).Visible = ds.CursorData.CursorValidA;
								ds.CursorData.CursorValidB = false;
								amplitudePanel.GetCursor(1).Visible = ds.CursorData.CursorValidB;
								phasePanel.GetCursor(1).Visible = ds.CursorData.CursorValidB;

								//グラフ更新
								drawGraph();
							}

							button.IsRunning = false;
							GlobalVariableSet.SetSafetyStatus(GlobalVariableSet.WindowType.FrequencyResponseMeasurementWindow, true);
							return;
						}
					}
					else if (currentSeries == "VPH" && findDevice == Usb.SeriesTypes.VPH)
					{
						// For VPH, failing the function restriction check closes the whole window.
						if (!CheckFunctionRestrictionVPH(usb, WINDOW_TITLE))
						{
							GlobalVariableSet.SetSafetyStatus(GlobalVariableSet.WindowType.FrequencyResponseMeasurementWindow, true);
							Close();
							return;
						}

						// CheckAnalysisFrequency returns true only when the frequency is
						// unchanged. A change ends this click even after the user accepts it.
						if (!CheckAnalysisFrequency())
						{
							button.IsRunning = false;
							GlobalVariableSet.SetSafetyStatus(GlobalVariableSet.WindowType.FrequencyResponseMeasurementWindow, true);
							return;
						}
					}
					else
					{
						MessageBox.Show(COMMON_DIFF_SERIES_ERROR, COMMON_DIALOGTITLE, MessageBoxButton.OK, MessageBoxImage.Error);
						button.IsRunning = false;
						GlobalVariableSet.SetSafetyStatus(GlobalVariableSet.WindowType.FrequencyResponseMeasurementWindow, true);
						return;
					}
				}
				else
				{
					button.IsRunning = false;
					GlobalVariableSet.SetSafetyStatus(GlobalVariableSet.WindowType.FrequencyResponseMeasurementWindow, true);
					return;
				}
			}
			catch
			{
				// Any exception during the device checks is reported as a USB access error.
				MessageBox.Show(USB_ACCESS_ERR, COMMON_DIALOGTITLE, MessageBoxButton.OK, MessageBoxImage.Error);
				GlobalVariableSet.SetSafetyStatus(GlobalVariableSet.WindowType.FrequencyResponseMeasurementWindow, true);
				button.IsRunning = false;
				return;
			}
			// An idle window starts a measurement; a running one stops it.
			if (!isRun)
			{
				//測定開始処理
				if (!(usb.IsOpen))
				{
					if (usb.IsOpenReason == Usb.USBCloseReason.UsbAccessNG)
					{
						MessageBox.Show(USB_ACCESS_ERR, COMMON_DIALOGTITLE, MessageBoxButton.OK, MessageBoxImage.Error);
					}
					else if (usb.IsOpenReason == Usb.USBCloseReason.SERIAL_DIFF)
					{
						MessageBox.Show(COMMON_DIFF_SERIES_ERROR, COMMON_DIALOGTITLE, MessageBoxButton.OK, MessageBoxImage.Error);
					}
					else
					{
						MessageBox.Show(USB_ACCESS_ERR, COMMON_DIALOGTITLE, MessageBoxButton.OK, MessageBoxImage.Error);
					}
					GlobalVariableSet.SetSafetyStatus(GlobalVariableSet.WindowType.FrequencyResponseMeasurementWindow, true);
					button.IsRunning = false;
					return;
				}
				if (1 == MessageBoxW(System.IntPtr.Zero, BIGINNING_WNG_MESSEGE, COMMON_DIALOGTITLE, 0x2000 + 0x100 + (int)MessageBoxImage.Warning + (int)MessageBoxButton.OKCancel))
				{
					// isRun copies the button's current state, and the start continues only when
					// that state is running.
					isRun = button.IsRunning;
					if (isRun)
					{
						usb.DebugLogging("Start");
						// データセットに設計
						ds.SetForMeasure();

						// Fftチューニング用レスポンス分析指令の設定
						if (FftResponceSetting())
						{
							this.InitializeTitle();
							SuppressControlInRunning(false);

							// The results change as soon as a measurement starts, so the window
							// counts as unsaved.
							isDirty = true;

							// 測定終点
							double measurementEndFrequency = double.Parse(measurementFreqSelectionComboBox.Text);
							// 横軸の設定
							this.SyncXScale(measurementEndFrequency);

							try
							{
								// Fftチューニング用レスポンス分析開始の発行
								if (series == "VC2")
								{
									usb.FftResponceStart(Usb.SeriesTypes.VC2);
								}
								else if (series == "VPS")
								{
									usb.FftResponceStart(Usb.SeriesTypes.VPS);
								}
								else if (series == "VPH")
								{
									// ゲイン番号設定
									int meLevel = MEASUREMENT_CONDITION.measurementGainNo_ContentValue[measureGainNoComboBox.SelectedIndex];
									// For VPH, the gain number chosen in the combo box is written
									// to the device before the start command.
									usb.WriteWordData(MEASUREMENT_CONDITION.measurementGainNo_DeviceType, MEASUREMENT_CONDITION.measurementGainNo_DeviceNo, meLevel);

									// Fftチューニング用レスポンス分析開始の発行
									usb.FftResponceStart(Usb.SeriesTypes.VPH);
								}
							}
							catch (UsbException error)
							{
								// A failed start runs myClose's shutdown steps, but the window
								// itself stays open.
								usb.DebugLogging("測定開始の失敗");
								SimpleDialog.Show(COMMON_DIALOGTITLE, MEASUREMENT_END);
								myClose();
								return;
							}

							// From here on, DataReceptionTimerTick drives the measurement until it
							// finishes or fails.
							isRun = true;
							usb.DebugLogging("DataReceptionTimer.Start");
							DataReceptionTimer.Start();
						}
						else
						{
							button.IsRunning = false;
							isRun = button.IsRunning;
							GlobalVariableSet.SetSafetyStatus(GlobalVariableSet.WindowType.FrequencyResponseMeasurementWindow, true);
						}
					}
				}
				else
				{
					button.IsRunning = false;
					isRun = button.IsRunning;
					GlobalVariableSet.SetSafetyStatus(GlobalVariableSet.WindowType.FrequencyResponseMeasurementWindow, true);
				}
			}

			else
			{
				//測定停止処理
				usb.DebugLogging("FftResponceStop");
				// The timer is stopped before FftResponceStop so no tick reads the device while it
				// is being stopped.
				DataReceptionTimer.Stop();
				FftResponceStop();
				isRun = false;
				StopMortor();
				usb.DebugLogging("FftResponceStop_END");
				SuppressControlInRunning(true);
				GlobalVariableSet.SetSafetyStatus(GlobalVariableSet.WindowType.FrequencyResponseMeasurementWindow, true);
			}
		}

		#endregion

		#region Method

		/// <summary>
		/// Ffts the responce stop.
		/// </summary>
		private void FftResponceStop()
		{
			// Also called from the timer tick on completion or error, so it resets the button and
			// controls itself instead of relying on the click handler.
			stopMesurering();
			usbUnLock();

			isRun = false;
			beginningAndStopButton.IsRunning = isRun;
			SuppressControlInRunning(true);

			// The frequency step of the amplitude data is kept in the dataset, and the cursor
			// limits are set from it.
			ds.FreqBase = ampGraphData.DeltaX;
			SetCursorHighestLowerBoundFrequencyArea();
			GlobalVariableSet.SetSafetyStatus(GlobalVariableSet.WindowType.FrequencyResponseMeasurementWindow, true);

			DisposeGraphDataConverter();
		}

		/// <summary>
		/// Errors from the device write are ignored so that stopping or closing can go on.
		/// </summary>
		private void StopMortor()
		{
			try
			{
				if ((series == "VPH") && (usb != null))
				{
					usb.WriteWordData(Usb.DeviceTypes.PRM_R, 901, 0);
				}
			}
			catch (UsbException)
			{
				if (usb.IsOpen) { }
			}
		}

		/// <summary>
		/// Restarts the device.
		/// </summary>
		/// <returns></returns>
		private bool RestartDevice()
		{
			// A closed device needs no restart, so closing goes on.
			if (!(usb.IsOpen))
			{
				return true;
			}

			try
			{
				// A restart happens only when the device reports 1 here and the user accepts the
				// restart prompt. Declining returns false, which cancels closing.
				if (1 == usb.ReadWordData(Usb.DeviceTypes.PRM_R, 900, Usb.AccessModeCheck.ERROR))
				{
					if (!CheckDeviceRestart(ZalroRo.Application.Usb.Usb.ParameterStatus.Restart))
					{
						return false;
					}
					Service.ServiceFactory.Instance.DeviceConnectService.Restart(connection_);
				}
			}
			catch (UsbException error)
			{
				// USB and restart errors are logged and shown, but true is still returned so the
				// window can close.
				Logger.ErrorException(LOG_EVENT_ID, error);
				ShowUsbErrorMessage(usb, true);
			}
			catch (ZalroRo.Service.RestartException error)
			{
				Logger.ErrorException(LOG_EVENT_ID, error);
				ShowUsbErrorMessage(usb, true);
			}
			return true;
		}

		/// <summary>
		/// Datas the reception timer tick.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
		private void DataReceptionTimerTick(object sender, EventArgs e)
		{
			// Stopping the timer at the start keeps ticks from overlapping while the device is
			// read and message boxes are open. It is restarted only at the points below that
			// continue the measurement.
			DataReceptionTimer.Stop();

			try
			{
				int resultReadLong;

				resultReadLong = usb.ReadLongData(Usb.DeviceTypes.PRM_R, 902, Usb.AccessModeCheck.ERROR);
				// A status of 3 shows the first response error, and any higher status shows the
				// second. Both end the measurement.
				if (resultReadLong >= 0x0003)
				{
					if (resultReadLong == 0x0003)
					{
						MessageBoxW(System.IntPtr.Zero, RESPONSE_ERR1, COMMON_DIALOGTITLE, 0x2000 + (int)MessageBoxImage.Error);
						FftResponceStop();
						SuppressControlInRunning(true);
						isRun = false;
						return;
					}
					else
					{
						MessageBoxW(System.IntPtr.Zero, RESPONSE_ERR2, COMMON_DIALOGTITLE, 0x2000 + (int)MessageBoxImage.Error);
						FftResponceStop();
						SuppressControlInRunning(true);
						isRun = false;
						return;
					}
				}

				// A tick makes up to 40 receive calls. Each one adds rows to readBuffer and
				// advances numberOfReceived through the ref parameter.
				for (int i = 0; i < 40; i++)
				{
					resultReadLong = usb.FftResponceReceive(ref numberOfReceived, numberOfdata - 1, readBuffer);
					if ((resultReadLong & 0x10) != 0)
					{
						// バッファオーバー
						MessageBoxW(System.IntPtr.Zero, BUFFEROVER_ERR, COMMON_DIALOGTITLE, 0x2000 + (int)MessageBoxImage.Error);
						FftResponceStop();
						return;
					}

					// An empty receive ends this tick's loop. numberOfNodata counts empty receives
					// until the next receive with data resets it. Reaching maxOfNodata stops the
					// measurement.
					if ((resultReadLong & 0x20) != 0)
					{
						// 受信なし
						++numberOfNodata;
						if (numberOfNodata >= maxOfNodata)
						{
							MessageBoxW(System.IntPtr.Zero, NON_RESPONSE_DATA, COMMON_DIALOGTITLE, 0x2000 + (int)MessageBoxImage.Error);
							FftResponceStop();
							return;
						}

						break;
					}
					numberOfNodata = 0;
				}
			}
			catch (UsbException error)
			{
				MessageBoxW(System.IntPtr.Zero, USB_ACCESS_ERR, COMMON_DIALOGTITLE, 0x2000 + (int)MessageBoxImage.Error);
				FftResponceStop();
				SuppressControlInRunning(true);
				isRun = false;
				return;
			}

			// If the measurement was stopped during the tick, the lock is released and polling
			// ends.
			if (!isRun)
			{
				usbUnLock();
				return;
			}

			// With data still missing, the next tick carries on from numberOfReceived.
			if (numberOfReceived < numberOfdata)
			{
				DataReceptionTimer.Start();
				return;
			}

			// The count is increased before the checks below, so the first finished run is number
			// 1.
			isFftDataValid = true;
			numberOfMeasurement++;

			// 受信完了してたら
			stopMesurering();

			if (numberOfdata < 1)
			{
				return;
			}

			// Run n is stored in list element n-1, so the list must hold an entry for each run up
			// to ds.MeasuringTimes. Column 0 of readBuffer is the speed command and column 1 is
			// the speed feedback.
			FrequencyResponceMeasurementData freqRspMesData = freqRspMesDataList[numberOfMeasurement - 1];
			List<int> voltageOutList = freqRspMesData.SpeedCommandValueList;
			List<int> moterSpeedList = freqRspMesData.SpeedFeedbackValueList;
			voltageOutList.Capacity = numberOfdata;
			moterSpeedList.Capacity = numberOfdata;
			for (int i = 0; i < numberOfdata; ++i)
			{
				voltageOutList.Add(readBuffer[i, 0]);
				moterSpeedList.Add(readBuffer[i, 1]);
			}

			// The converter writes the amplitude and phase buffers that drawGraph reads.
			graphDataConverter_.MeasurementCount = numberOfMeasurement;
			graphDataConverter_.ToGraphData(readBuffer, ref amplGraphDataBuffer_, ref phaseGraphDataBuffer_);
			drawGraph();

			// Blocks the UI thread for 200 ms before the next run or the stop.
			Thread.Sleep(200);

			// ゲイン調整有の場合で測定が終了した場合
			if (numberOfMeasurement == ds.MeasuringTimes)
			{
				usb.DebugLogging("drawGraph " + numberOfMeasurement.ToString());
				FftResponceStop();
				return;
			}

			// ゲイン調整無もしくは測定終了まで回数がある場合
			usb.DebugLogging("Re Measure " + numberOfMeasurement.ToString());

			// Fftチューニング用レスポンス分析指令の設定
			numberOfReceived = 0;
			numberOfNodata = 0;
			// The counters and the device data flag are reset so the next run starts receiving
			// from row 0.
			usb.FftResponceDataFlg = 0;

			try
			{
				// Fftチューニング用レスポンス分析開始の発行
				if (series == "VC2")
				{
					usb.FftResponceStart(Usb.SeriesTypes.VC2);
				}
				else if (series == "VPS")
				{
					usb.FftResponceStart(Usb.SeriesTypes.VPS);
				}
				else if (series == "VPH")
				{
					usb.FftResponceStart(Usb.SeriesTypes.VPH);
				}
			}
			catch (UsbException error)
			{
				usb.DebugLogging("測定再開失敗 " + numberOfMeasurement.ToString());
				MessageBoxW(System.IntPtr.Zero, MEASUREMENT_END, COMMON_DIALOGTITLE, 0x2000 + (int)MessageBoxImage.Error);
				// A failed restart of the device runs the same shutdown as closing.
				myClose();
				return;
			}

			DataReceptionTimer.Start();
		}

		/// <summary>
		/// Checks the device information.
		/// </summary>
		/// <returns></returns>
		private bool CheckDeviceInformation()
		{
			bool ret = false;
			try
			{
				// Returns true only when both the stored analysis frequency and the motor type
				// match what the device reports.
				if ((analysisFreq == usb.ReciveAnalysisFrequency()) && (motorType == usb.MotorType(Usb.SeriesTypes.VPH)))
				{
					ret = true;
				}
				else
				{
					ret = false;
				}
			}
			catch (UsbException error)
			{
				// A USB error counts as a match, so the caller goes on to start the measurement.
				ret = true;
			}

			return ret;
		}

		/// <summary>
		/// Checks the analysis frequency.
		/// </summary>
		/// <returns></returns>
		private bool CheckAnalysisFrequency()
		{
			int PeakFreq = usb.ReciveAnalysisFrequency();

			if (PeakFreq == analysisFreq)
			{
				return true;
			}

			// On OK the new frequency is stored, the frequency list is rebuilt and the graph is
			// cleared. It still returns false so the caller does not start.
			if (ShowMessage(CHECK_MEASURING_FREQ_WARNING, MessageBoxButton.OKCancel, MessageBoxImage.Warning) == MessageBoxResult.Cancel)
			{
				return false;
			}

			analysisFreq = PeakFreq;
			CreateMeasurementFrequencyComboBox(PeakFreq);
			ClearGraph();

			return false;
		}

		private void ClearGraph()
		{
			//グラフエリアクリア
			ampGraphData.Clean();
			phGraphData.Clean();
			numberOfNodata = 0;
			// Unlike the clearing done inline in the start handler, this also removes all stored
			// measurement runs.
			freqRspMesDataList.Clear();


			//カーソル非表示
			bool CursorValid = false;
			ds.CursorData.CursorValidA = CursorValid;
			amplitudePanel.GetCursor(0).Visible = CursorValid;
			phasePanel.GetCursor(0).Visible = CursorValid;
			ds.CursorData.CursorValidB = CursorValid;
			amplitudePanel.GetCursor(1).Visible = CursorValid;
			phasePanel.GetCursor(1).Visible = CursorValid;

			//グラフ更新
			drawGraph();
		}

		/// <summary>
		/// Draws the graph.
		/// </summary>
		private void drawGraph()
		{
			drawAmpGraph();
			// The phase graph is drawn only in Bode mode; the amplitude graph is always drawn.
			if (ds.GraphType == FrequencyResponseMeasurementDataSet.GraphTypes.Bode)
			{
				drawPhGraph();
			}
		}

		/// <summary>
		/// Draws the amp graph.
		/// </summary>
		private void drawAmpGraph()
		{
			if (ampGraphData == null) { return; }

			// The series is always cleared first, so without valid FFT data the panel is redrawn
			// empty.
			ampGraphData.Clean();
			if (amplGraphDataBuffer_ == null || !isFftDataValid)
			{
				amplitudePanel.Draw();
				return;
			}
			foreach (double value in amplGraphDataBuffer_)
			{
				ampGraphData.Add(value);
			}
			// The scale is computed after the points are added, because it reads them back from
			// ampGraphData.
			setAmpScrollSpan();
			amplitudePanel.Draw();
		}

		/// <summary>
		/// Draws the ph graph.
		/// </summary>
		private void drawPhGraph()
		{
			if (phGraphData == null) { return; }

			phGraphData.Clean();
			if (phaseGraphDataBuffer_ == null || !isFftDataValid)
			{
				phasePanel.Draw();
				return;
			}
			foreach (double value in phaseGraphDataBuffer_)
			{
				phGraphData.Add(value);
			}
			setPhScrollSpan();
			phasePanel.Draw();
		}

		/// <summary>
		/// Redraws the graph panel.
		/// </summary>
		private void RedrawGraphPanel()
		{
			amplitudePanel.Draw();
			if (ds.GraphType == FrequencyResponseMeasurementDataSet.GraphTypes.Bode)
			{
				phasePanel.Draw();
			}
		}

		/// <summary>
		/// Sets the amp scroll span.
		/// </summary>
		private void setAmpScrollSpan()
		{
			double min = 1e+20;
			double max = -1e+20;
			double tmp;
			double span;
			int index;
			// Starts at index 1, so the first point never affects the scale. For Y values -20, -10
			// and 5 this gives min -10, max 5 and span 15.
			for (index = 1; index < ampGraphData.Count; ++index)
			{
				Point drawPoint = ampGraphData[index];
				tmp = drawPoint.Y;
				if (min > tmp)
				{
					min = tmp;
				}
				if (max < tmp)
				{
					max = tmp;
				}
			}
			span = max - min;

			// Auto scale pads the range by INIT_PEAK_RANGE times the span on each side. A flat
			// curve (span 0) is set to exactly min to max.
			if (ds.IsAutoScale)
			{
				if (span <= 0.0)
				{
					ampYScale.SetScaleAndScroll(min, max, 1.0, amplitudeScrollBar);
				}
				else
				{
					ampYScale.SetScaleAndScroll(min - INIT_PEAK_RANGE * span, max + INIT_PEAK_RANGE * span, 1.0, amplitudeScrollBar);
				}
			}
			else
			{
				// 1.1倍に縦の最小スケールを変更する
				double magnify = 1.1 * span;

				// 100%以上の表示をしなければ処理を抜ける
				if (0.0 < magnify)
				{
					// 縦スケールの比率
					double magnification = ampYScaleSpan() / magnify;
					ampYScale.SetScaleAndScroll(min - INIT_PEAK_RANGE * span, max + INIT_PEAK_RANGE * span, magnification, amplitudeScrollBar);
				}
				else
				{
					// A flat curve in manual mode gets a scroll range with Minimum above Maximum.
					amplitudeScrollBar.ViewportSize = 1;
					amplitudeScrollBar.Minimum = 1;
					amplitudeScrollBar.Maximum = -1;
				}
			}
		}

		/// <summary>
		/// Sets the ph scroll span.
		/// </summary>
		private void setPhScrollSpan()
		{
			if (ds.IsAutoPhase)
			{
				// The phase range is always -180 to 180 degrees; only the zoom depends on the
				// mode.
				phYScale.SetScaleAndScroll(-180.0, 180.0, 1.0, phaseScrollBar);
			}
			else
			{
				// In manual mode the zoom is four times the visible share of 360 degrees. For
				// example, a visible span of 90 gives 90 / 360 × 4 = 1.0.
				double magnify = phYScaleSpan() / 360.0;

				// 4倍の表示
				magnify *= 4.0;

				phYScale.SetScaleAndScroll(-180.0, 180.0, magnify, phaseScrollBar);
			}
		}


		/// <summary>
		/// Resets the amp graph scale.
		/// </summary>
		private void resetAmpGraphScale()
		{
			setAmpScrollSpan();
		}

		/// <summary>
		/// Resets the ph graph scale.
		/// </summary>
		private void resetPhGraphScale()
		{
			setPhScrollSpan();
		}

		private void DisposeGraphDataConverter()
		{
			if (graphDataConverter_ != null)
			{
				// Setting the field to null makes repeated calls do nothing.
				graphDataConverter_.Dispose();
				graphDataConverter_ = null;
			}
		}
		#endregion

		#region カーソルボタンイベントハンドラ

		/// <summary>
		/// Cursors the A selection button_ click.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
		private void cursorASelectionButton_Click(object sender, RoutedEventArgs e)
		{
			// The peak range is hidden before the cursor selection changes, and the cursor display
			// is then synced to the new selection.
			peakRangeVisOff();
			cursor.SelectionChangeA();
			syncCursorDisplay();
		}

		/// <summary>
		/// Cursors the B selection button_ click.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
		private void cursorBSelectionButton_Click(object sender, RoutedEventArgs e)
		{
			// Same steps as the A button, for cursor B.
			peakRangeVisOff();
			cursor.SelectionChangeB();
			syncCursorDisplay();
		}
		#endregion
	}
}
