/*
 * Handles the SMT screen's user commands: range-checked text input, I/O signal buttons, tab and
 * chart-mode switches, watching start/stop, a timed auto trigger loop and saving of measurement
 * files. Each input field keeps a pre value, and on lost focus that value is restored when the
 * typed text does not parse or falls outside its limits. Signal buttons write one bit of the IO
 * device through the shared usb object, then reread every IO block to refresh the IS_List entries.
 * Measurement rows in AllDatalist are grouped into blocks of cyclecount (or CheckNum) rows, and
 * the draw methods turn those blocks into the CheckPositionList table before calling UpdateList.
 * Saving and the auto trigger run on background tasks, while the saving and autoZSTflag fields
 * tell the rest of the view model what is in progress.
 */
using System;
using System.Windows;
using System.Windows.Input;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;
using ZalroRo.Application.Data;
using ZalroRo.Application.Usb;
using ZalroRo.Application.Windows;
using ZalroRo.Application.Xml;
using ZalroRo.Common.Command;
using ZalroRo.Common.Config;
using ZalroRo.Common.Data;
using ZalroRo.Common.Graph;
using ZalroRo.Common.Graph.Lib;
using ZalroRo.Common.Log;
using ZalroRo.Common.Mvvm;
using ZalroRo.Common.Mvvm.Interactivity.InteractionRequest;
using ZalroRo.Common.Utility;
using ZalroRo.Common.Xml;
using ZalroRo.DataEditingSoftware.WindowSettings.Wizard;
using ZalroRo.DataEditingSoftware.ViewModels.OscTest;
using ZalroRo.Service;
using ZalroRo.Service.IOData;
using ZalroRo.Service.OscTest;
using ZalroRo.Service.Oscilloscope;
using OutputOscilloData = ZalroRo.Service.OscTest.OutputOscilloData;
using ZalroRo.Service.Parameter;
using ZalroRo.Service.Status;
using ZalroRo.Service.UnitSystem;
using System.Collections.Generic;
using ZalroRo.Application.Controls;
using System.IO;
using ZalroRo.Service.DeviceConnection;
using System.Threading;
using System.Windows.Forms.DataVisualization.Charting;
using ZalroRo.DataEditingSoftware.WindowSettings;
using System.Threading.Tasks;
using System.Linq;

namespace ZalroRo.DataEditingSoftware.ViewModels.SMT
{
	/// <summary>
	/// SMT Viewモデルクラスです。
	/// </summary>
	public partial class SMTViewModel : ViewModelBase
	{
		#region Public Prop

		#region Command

		/// <summary>
		/// Each command property builds its DelegateCommand on the first get and caches it in the
		/// matching underscore field, so bindings always receive the same instance. The six
		/// properties here route lost-focus events to the range handlers further down.
		/// </summary>
		public ICommand LostFocusPE1RangeCommand
		{
			get
			{
				if(LostFocusPE1RangeCommand_ == null)
				{
					LostFocusPE1RangeCommand_ = new DelegateCommand(new Action(LostFocusPE1Range));
				}
				return LostFocusPE1RangeCommand_;
			}
		}

		public ICommand LostFocusPNR1RangeCommand
		{
			get
			{
				if(LostFocusPNR1RangeCommand_ == null)
				{
					LostFocusPNR1RangeCommand_ = new DelegateCommand(new Action(LostFocusPNR1Range));
				}
				return LostFocusPNR1RangeCommand_;
			}
		}

		public ICommand LostFocusCheckNumCommand
		{
			get
			{
				if(LostFocusCheckNumCommand_ == null)
				{
					LostFocusCheckNumCommand_ = new DelegateCommand(new Action(LostFocusCheckNum));
				}
				return LostFocusCheckNumCommand_;
			}
		}

		public ICommand LostFocusCheckCountCommand
		{
			get
			{
				if(LostFocusCheckCountCommand_ == null)
				{
					LostFocusCheckCountCommand_ = new DelegateCommand(new Action(LostFocusCheckCount));
				}
				return LostFocusCheckCountCommand_;
			}
		}
		public ICommand LostFocusTrqlevelCommand
		{
			get
			{
				if(LostFocusTrqlevelCommand_ == null)
				{
					LostFocusTrqlevelCommand_ = new DelegateCommand(new Action(LostFocusTrqlevel));
				}
				return LostFocusTrqlevelCommand_;
			}
		}

		public ICommand LostFocusFreqlevelCommand
		{
			get
			{
				if(LostFocusFreqlevelCommand_ == null)
				{
					LostFocusFreqlevelCommand_ = new DelegateCommand(new Action(LostFocusFreqlevel));
				}
				return LostFocusFreqlevelCommand_;
			}
		}

		#endregion

		#endregion

		#region メソッド

		/// <summary>
		/// inputが[min,max]の範囲なら出力する。
		/// </summary>
		private bool CheckInputRange(string value, ref string hiding, ref string pre, double min, double max, string fx = "f0")
		{
			// Input longer than maxLength is rejected at once and neither ref argument is touched.
			// Otherwise hiding takes the raw text, and pre gets the value clamped into [min,max]
			// and formatted with fx only when the text parses. For example, with min 0 and max
			// 100, "150" sets pre to "100", while "abc" leaves pre unchanged and still returns
			// true.
			if(value.Length > maxLength)
			{
				return false;
			}
			hiding = value;
			double vald;
			if(double.TryParse(value, out vald))
			{
				if(vald > max)
				{
					pre = max.ToString(fx);
				}
				else if(vald < min)
				{
					pre = min.ToString(fx);
				}
				else
				{
					pre = vald.ToString(fx);
				}
			}
			return true;
		}

		/// <summary>
		/// propertyのフォーカスが外れたときにビューモデルの値を変更するメソッド。
		/// propertyを[min,max]の範囲に変更する。
		/// </summary>
		private string CheckLostFocusRangeInt(string prop, string pre, int min, int max)
		{
			// Returns the normalized text when it is an integer within [min,max], with both bounds
			// inclusive, and otherwise returns the last accepted value pre. For example, with
			// range 0..10, "007" becomes "7", and "-3" or "x" gives pre back.
			int vald;
			if(!int.TryParse(prop, out vald))
			{
				prop = pre;
			}
			else
			{
				if(vald < min || vald > max)
				{
					prop = pre;
				}
				else
				{
					prop = vald.ToString();
				}
			}
			return prop;
		}
		/// <summary>
		/// propertyのフォーカスが外れたときにビューモデルの値を変更するメソッド。
		/// propertyを[min,max]の範囲に変更する。
		/// </summary>
		private string CheckLostFocusRangeDouble(string prop, string pre, double min, double max, string fx)
		{
			// Follows the same rule as the integer version but formats an accepted value with fx,
			// so "3" with F1 becomes "3.0". Unparsable or out-of-range text returns pre.
			double vald;
			if(!double.TryParse(prop, out vald))
			{
				prop = pre;
			}
			else
			{
				if(vald < min || vald > max)
				{
					prop = pre;
				}
				else
				{
					prop = vald.ToString(fx);
				}
			}
			return prop;
		}

		#endregion

		#region コマンド処理

		/// <summary>
		/// 入力信号クリック
		/// </summary>
		/// <param name="num">ボタン番号　0 ～ 9</param>
		public void InLeftClick(int num)
		{
			// A left press drives the bit on and InLeftClickUp drives it off again, so the signal
			// stays on only while the button is held.
			InSignalChange(num, true);
		}
		/// <summary>
		/// 入力信号クリック
		/// </summary>
		/// <param name="num">ボタン番号　0 ～ 9</param>
		public void InRightClick(int num)
		{
			// A right click toggles the bit from the current checkbox state, so the signal stays
			// latched after release.
			InSignalChange(num, !this.IS_List[num].Checked);
		}
		/// <summary>
		/// 入力信号クリック
		/// </summary>
		/// <param name="num">ボタン番号　0 ～ 9</param>
		public void InLeftClickUp(int num)
		{
			InSignalChange(num, false);
		}
		/// <summary>
		/// Writes the bit mapped by In_Bit[num] and then rereads the inputs. Any failure in the
		/// write or the read is swallowed, leaving the checkboxes as they were.
		/// </summary>
		private void InSignalChange(int num, bool b)
		{
			try
			{
				this.usb.WriteBitData(Usb.DeviceTypes.IO, this.In_Bit[num], b);
				UpdateInputSignal();
			}
			catch
			{ }
		}

		private void UpdateInputSignal()
		{
			// Only IO entries of ReadDataList are read, and each read fetches 32 bits at the
			// entry's No with access mode checking disabled.
			for(int i = 0; i < this.ReadDataList.Count; i++)
			{
				if(this.ReadDataList[i].Type == Usb.DeviceTypes.IO)
				{
					bool[] data = new bool[32];
					this.usb.ReadBitData(this.ReadDataList[i].Type, this.ReadDataList[i].No, 32, data, Usb.AccessModeCheck.Disable);
					for(int curPos = 0; curPos < data.Length; curPos++)
					{
						// A bit position updates the IS_List entry at the index x whose In_Bit
						// equals that position. Positions not listed in In_Bit are ignored, and
						// the first matching x wins.
						for(int x = 0; x < this.In_Bit.Length; x++)
						{
							if(curPos == this.In_Bit[x])
							{
								this.IS_List[x].Checked = data[curPos];
								break;
							}
						}
					}
				}
			}
			UpdateIS_ID();
		}

		/// <summary>
		/// TabTest押下
		/// </summary>
		private void TabTest()
		{
			// SettingEnable is the inverse of IsMeasuring, so settings stay locked while a
			// measurement runs.
			TabIndex = 0;
			SettingEnable = !IsMeasuring;
			// When any of the four edited times differs from its RTD_List value, the user is
			// asked. OK overwrites the edits with the RTD_List values, and Cancel keeps the edits.
			if(Acctime != RTD_List[Acctimeindex].Text || Dectime != RTD_List[Dectimeindex].Text || StimeTwo != RTD_List[StimeTwoindex].Text
				|| StimeOne != RTD_List[StimeOneindex].Text)
			{
				if(MessageBoxResult.OK == base.ShowTaskModalMessage(SMT_TAB_CHANGE_TEST,
				 LanguageXmlSettings.SOFTWARE_NAME,
				 MessageBoxButton.OKCancel,
				 MessageBoxImage.Exclamation))
				{
					Acctime = RTD_List[Acctimeindex].Text;
					Dectime = RTD_List[Dectimeindex].Text;
					StimeTwo = RTD_List[StimeTwoindex].Text;
					StimeOne = RTD_List[StimeOneindex].Text;
				}
			}
		}

		private int SearchIndex(string Pnum)
		{
			// Searches linearly by Parameter_no and returns the first matching index, or -1 when
			// nothing matches or the list is empty.
			for(int i = 0; i < RTD_List.Count; i++)
			{
				if(RTD_List[i].Parameter_no == Pnum)
				{
					return i;
				}
			}
			return -1;
		}

		/// <summary>
		/// TabSwitch押下
		/// </summary>
		private void TabSwitch()
		{
			// When IsEnableStopSelfDiagnosisMode is true, entering this tab needs a confirmed
			// restart of the connection before the switch box controls are enabled.
			if(this.usb.IsEnableStopSelfDiagnosisMode())
			{
				if(MessageBoxResult.OK == base.ShowTaskModalMessage(SMT_TAB_CHANGE_SWITCH,
				 LanguageXmlSettings.SOFTWARE_NAME,
				 MessageBoxButton.OKCancel,
				 MessageBoxImage.Exclamation))
				{
					IDeviceConnectService connect = ServiceFactory.Instance.DeviceConnectService;
					try
					{
						// A failed restart disables both switch box controls and shows the connect
						// error, while a cancelled prompt disables them without a message.
						connect.Restart(this.condition_.ConnectingDevice);
						SwitchBoxEnabled = true;
						SwitchBoxStartEnabled = true;
					}
					catch
					{
						SwitchBoxEnabled = false;
						SwitchBoxStartEnabled = false;
						MessageBox.Show(MESSAGE_CONNECT_ERROR, LanguageXmlSettings.SOFTWARE_NAME, MessageBoxButton.OK, MessageBoxImage.Hand);
					}
				}
				else
				{
					SwitchBoxEnabled = false;
					SwitchBoxStartEnabled = false;
				}
			}
			else
			{
				SwitchBoxEnabled = true;
				SwitchBoxStartEnabled = true;
			}
			// The tab index changes in every branch, including cancel and failure.
			TabIndex = 1;
		}
		/// <summary>
		/// TabReal押下
		/// </summary>
		private void TabReal()
		{
			TabIndex = 2;
			// Assigns the current value back so that the TabRealIndex setter runs again on
			// entering the tab.
			TabRealIndex = TabRealIndex;
		}
		/// <summary>
		/// RadioOscPositioning押下
		/// </summary>
		private void OscPositioning()
		{
			OffsetEnable = true;
			OscPositioningDraw = true;
			OscPosDrawRequest = true;
			PositionSet = true;
			// magicount counts a click sequence. Each radio press, in the order positioning,
			// realtime, evaluation and analysis, advances the next slot only when the previous
			// slot already exceeds 4, and otherwise resets all slots.
			magicount[0]++;
		}
		/// <summary>
		/// RadioOscRealtime押下
		/// </summary>
		private void OscRealtime()
		{
			OffsetEnable = false;
			OscPositioningDraw = false;
			OscPosDrawRequest = true;
			PositionSet = true;
			if(MeasuringDataListPause != null)
			{
				pauseupdate = true;
			}
			// For example, five positioning presses raise magicount[0] to 5, so the next realtime
			// press advances magicount[1]. With four presses or fewer, every slot is zeroed.
			if(magicount[0] > 4)
			{
				magicount[1]++;
			}
			else
			{
				for(int i = 0; i < magicount.Length; i++)
				{
					magicount[i] = 0;
				}
			}
		}

		/// <summary>
		/// RadioDataEvaluation押下
		/// </summary>
		private void DataEvaluation()
		{
			TuningModeVisibility = Visibility.Visible;
			FFTModeVisibility = Visibility.Collapsed;
			if(magicount[1] > 4)
			{
				magicount[2]++;
			}
			else
			{
				for(int i = 0; i < magicount.Length; i++)
				{
					magicount[i] = 0;
				}
			}
		}
		/// <summary>
		/// RadioDataAnalysis押下
		/// </summary>
		private void DataAnalysis()
		{
			TuningModeVisibility = Visibility.Collapsed;
			FFTModeVisibility = Visibility.Visible;
			// ChatteringVisibility becomes visible only once magicount[3] passes 4, which takes
			// more than four analysis presses that each follow a completed earlier stage. It is
			// never hidden again here.
			if(magicount[2] > 4)
			{
				magicount[3]++;
				if(magicount[3] > 4)
				{
					ChatteringVisibility = Visibility.Visible;
				}
			}
			else
			{
				for(int i = 0; i < magicount.Length; i++)
				{
					magicount[i] = 0;
				}
			}
		}

		/// <summary>
		/// StartMeasuringButton押下
		/// </summary>
		private void Start()
		{
			StartMeasuring();
		}

		/// <summary>
		/// CloseandForceStopButton押下
		/// </summary>
		private void CloseandForceStop()
		{
			// The right button serves as both Close and Force stop, and its caption decides which.
			// The stop path sets Stopflag before ForceStopExecute, then stops watching and resets
			// the flags, in that order.
			if(this.RightButton == CLOSE)
			{
				CloseView(false);
			}
			else
			{
				Stopflag = StopMode.ForceStop;
				ForceStopExecute();
				WatchStop();
				Flagreset();
			}
		}

		/// <summary>
		/// WatchButton押下
		/// </summary>
		private void WatchStartStop()
		{
			try
			{
				// When SwitchboxWatchEnable is true, watching is idle and this press starts it.
				// When it is false, watching is running and this press stops it.
				if(SwitchboxWatchEnable)
				{
					// Starting is refused while a file save is in progress.
					if(saving)
					{
						MessageBox.Show(SMT_SAVINGDATA_CANTSTART, LanguageXmlSettings.SOFTWARE_NAME, MessageBoxButton.OK, MessageBoxImage.Hand);
						return;
					}
					Flagreset();
					WatchStart();
					RadioTestrunEnable = false;
				}
				else
				{
					// A test operation still running on the device is stopped before watching
					// stops.
					if(IsRunningFromDevice())
					{
						StopTestOperation();
					}
					WatchStop();
					Flagreset();
				}
			}
			catch
			{
				// Any exception from starting or stopping is reported as a connection error.
				MessageBox.Show(MESSAGE_CONNECT_ERROR, LanguageXmlSettings.SOFTWARE_NAME, MessageBoxButton.OK, MessageBoxImage.Hand);
			}
		}

		/// <summary>
		/// AutoZSTButton押下
		/// </summary>
		private void AutoZST()
		{
			// AutoCheckEnabled takes the flag's value before the toggle, so the check box is
			// disabled while the auto loop runs and enabled again once it stops.
			AutoCheckEnabled = autoZSTflag;
			autoZSTflag = !autoZSTflag;
			if(autoZSTflag)
			{
				AutoZSTContent = COMMON_STOPA;
			}
			else
			{
				AutoZSTContent = STARTA;
				// Stopping only clears autoZSTflag here, and the running task sees the flag and
				// leaves its loop.
				return;
			}

			// Start and end turn zero-based combo indexes into one-based numbers, and ssNo cycles
			// from start to end when AutoloopChecked is set.
			int start = StartIndex + 1;
			int end = EndIndex + 1;

			int ssNo = start;
			bool[] ss = new bool[5];

			try
			{
				if(AutoloopChecked)
				{
					for(int bi = 0; bi < ss.Length; bi++)
					{
						// The five low bits of ssNo become ss, least significant first, and are
						// written to the IO device at bit 16. For example, ssNo 6 gives false,
						// true, true, false, false.
						ss[bi] = (ssNo & (0b1 << bi)) != 0;
					}
					this.usb.WriteBitData(Usb.DeviceTypes.IO, 16, 5, ss);
				}
				// Bit 24 is pulsed on for about 10 ms at the start and again once per period.
				this.usb.WriteBitData(Usb.DeviceTypes.IO, 24, true);
				// The period in milliseconds is the selected Timeitem value times StimeMAX, so an
				// item of "2" with a StimeMAX of 500 gives 1000 ms. A value that does not parse
				// throws here and is caught by the empty catch, so the task is not started.
				var T = (int)(double.Parse(Timeitem[AutotimeIndex]) * StimeMAX);
				TimeSpan term = new System.TimeSpan(0, 0, 0, 0, T);
				Task.Run(async () =>
				{
					// Within 64 ms of the next deadline the loop spins instead of awaiting, which
					// keeps the pulse close to the due time. Further out, it yields with a 1 ms
					// delay.
					TimeSpan minspan = new TimeSpan(0, 0, 0, 0, 64);
					DateTime dateTime = DateTime.Now;
					await Task.Delay(10);
					this.usb.WriteBitData(Usb.DeviceTypes.IO, 24, false);

					// After each pulse the number advances to the next slot, so with start 1 and
					// end 3 the sequence sent is 1, 2, 3, 1 and so on.
					if(AutoloopChecked)
					{
						if(++ssNo > end)
						{
							ssNo = start;
						}
						for(int bi = 0; bi < ss.Length; bi++)
						{
							ss[bi] = (ssNo & (0b1 << bi)) != 0;
						}
						this.usb.WriteBitData(Usb.DeviceTypes.IO, 16, 5, ss);
					}

					// The loop ends when autoZSTflag is cleared or the USB link closes, and then
					// the start caption is restored.
					while(autoZSTflag)
					{
						if(!this.usb.IsOpen)
						{
							break;
						}
						DateTime now = DateTime.Now;
						TimeSpan span = now - dateTime;
						if(span > term)
						{
							this.usb.WriteBitData(Usb.DeviceTypes.IO, 24, true);
							await Task.Delay(10);
							this.usb.WriteBitData(Usb.DeviceTypes.IO, 24, false);
							// dateTime moves forward in whole periods so the deadlines stay on a
							// fixed grid. If several periods have elapsed, only one pulse fires
							// and the missed ones are skipped.
							while(span > term)
							{
								dateTime += term;
								span = now - dateTime;
							}
							if(AutoloopChecked)
							{
								if(++ssNo > end)
								{
									ssNo = start;
								}
								for(int bi = 0; bi < ss.Length; bi++)
								{
									ss[bi] = (ssNo & (0b1 << bi)) != 0;
								}
								this.usb.WriteBitData(Usb.DeviceTypes.IO, 16, 5, ss);
							}
						}
						else if(span + minspan < term)
						{
							await Task.Delay(1);
						}
						else
						{
							Thread.SpinWait(1);
						}
					}
					AutoZSTContent = STARTA;
				});
			}
			catch
			{ }
		}
		#region StartMeasuring

		/// <summary>
		/// 計測用チャートデータの作成・保存
		/// </summary>
		private void SaveChartData()
		{
			try
			{
				// cyclenum comes from CheckNum, and index points at the block for the next
				// Posdata. For example, CheckNum 3 with two Posdata stored reads rows 6 to 8 and
				// needs at least 9 rows; with fewer, nothing is added.
				int cyclenum = int.Parse(this.CheckNum);
				int index = PosDataList.Count * cyclenum;
				if(AllDatalist.Count < index + cyclenum)
				{
					return;
				}
				double sumTime = 0;
				double sumChatter = 0;
				double maxTrq = double.MinValue;
				double maxSwung = double.MinValue;
				// The time and chatter columns, 0 and 3, are averaged over the block. Columns 2
				// and 1 keep their largest absolute value, for Ptrq and Mtrq.
				for(int i = index; i < index + cyclenum; i++)
				{
					sumTime += AllDatalist[i][0];
					sumChatter += AllDatalist[i][3];
					if(maxTrq < Math.Abs(AllDatalist[i][2]))
					{
						maxTrq = Math.Abs(AllDatalist[i][2]);
					}
					if(maxSwung < Math.Abs(AllDatalist[i][1]))
					{
						maxSwung = Math.Abs(AllDatalist[i][1]);
					}
				}
				var pd = new Posdata
				{
					No = (this.PosDataList.Count + 1),
					Time = ((sumTime / cyclenum).ToString(F4)),
					Chat = ((sumChatter / cyclenum).ToString(F1)),
					Ptrq = maxTrq.ToString(F1),
					Mtrq = maxSwung.ToString(F1)
				};
				this.PosDataList.Add(pd);
				ChartDrawRequest = true;
			}
			catch(Exception ex)
			{
				// Any failure, including a CheckNum that does not parse, is rethrown as a
				// ServiceException with the write error key.
				throw new ServiceException(ex, MSG_KEY_WRITE_ERR);
			}
		}

		#region 停止処理

		/// <summary>
		/// SaveButton押下(停止処理周辺)
		/// </summary>
		private async void OscSave()
		{
			// The save dialog is raised synchronously, and its callback fills filePath only when
			// the user confirms. An empty path means the save was cancelled.
			string defaultExt = OscTestViewModel.CreateOscExtention();
			SelectSaveFileNotification info = new SelectSaveFileNotification
			{
				DefaultExt = defaultExt,
				Filter = OscTestViewModel.CreateOscFileFilter(defaultExt),
				InitialDirectory = OscTestViewModel.CreateInitialDirecotyPath(),
				RestoreDirectory = true
			};
			string filePath = string.Empty;
			ProgressValue_ = 0;
			saveFileRequest_.Raise(info,
				n =>
				{
					if(info.Confirmed)
					{
						filePath = info.FileName;
					}
				});
			if(filePath == string.Empty)
			{
				saving = false;
				return;
			}

			// The chosen folder is stored as the currentdirectory setting by removing the file
			// name from the path.
			ZalroRo.Common.Config.Settings.SetValue("currentdirectory", filePath.Replace(Path.GetFileName(filePath), ""), true);

			saving = true;
			SaveVisibility = Visibility.Collapsed;
			ProgressVisibility = Visibility.Visible;
			IOscTestService oscTestService = ServiceFactory.Instance.GetService<IOscTestService>(Connection);
			OutputOscilloData outOscData = CreateOutputOscilloData(filePath);
			// If the output data has no measurement list yet, one retry follows after 10 ms. A
			// second failure restores the buttons and abandons the save.
			if(outOscData.MeasurementDataList == null)
			{
				await Task.Delay(10);
				outOscData = CreateOutputOscilloData(filePath);
			}
			if(outOscData.MeasurementDataList == null)
			{
				SaveVisibility = Visibility.Visible;
				ProgressVisibility = Visibility.Collapsed;
				saving = false;
				return;
			}
			// IO data is cleared so that only the measurement list is written.
			outOscData.MeasurementIODataList = null;
			try
			{
				await Task.Run(() =>
				{
					if(ParaReceive)
					{
						// i is not reset between entries, so temprecievedDataList and the grid
						// items must share the same ascending order of the numbers after their
						// first character. An entry with no match moves i to the end of the grid,
						// so later entries find nothing.
						int i = 0;
						var parainfo = paramsWin.GetDataSet() as ParameterSettingDataSet;
						Dictionary<ParameterSettingDataSet.DataGridItem, string> filterChanges = new Dictionary<ParameterSettingDataSet.DataGridItem, string>();
						foreach(KeyValuePair<string, int> temp in temprecievedDataList)
						{
							int.TryParse(temp.Key.Substring(1), out int tempNo);
							for(; i < parainfo.DataGridItemList.Count; i++)
							{
								int.TryParse(parainfo.DataGridItemList[i].DeviceNo.Substring(1), out int paraNo);
								if(paraNo == tempNo)
								{
									paramsWin.ConvertDeviceDataToGridDataForSMT(parainfo.DataGridItemList, temp, i, filterChanges);
									break;
								}
							}
						}
						// Converted grid values are marked clean before the file is written.
						parainfo.IsDirty = false;
						oscTestService.WriteOscilloDataFile(outOscData);
					}
					else
					{
						oscTestService.WriteOscilloDataFile(outOscData);
					}
				});
			}
			catch
			{
				// A write failure shows a message, and in either case the buttons and the saving
				// flag are restored afterwards.
				MessageBox.Show(COMMON_CANNOT_WRITE_FILE_ERROR, LanguageXmlSettings.SOFTWARE_NAME, MessageBoxButton.OK, MessageBoxImage.Hand);
			}
			SaveVisibility = Visibility.Visible;
			ProgressVisibility = Visibility.Collapsed;
			saving = false;
		}

		#endregion

		/// <summary>
		/// EvaluationComboに使用する要素生成
		/// </summary>
		private void MakeOnetimedrawList()
		{
			// Integer division counts only complete blocks, so 25 rows with a cyclecount of 10
			// offer the items "1" and "2".
			int chartnum = AllDatalist.Count / cyclecount;
			List<string> chartlist = new List<string>();
			for(int i = 0; i < chartnum;)
			{
				chartlist.Add((++i).ToString());
			}
			Evaluationitem = chartlist.ToArray();
			EvaluationIndex = 0;
		}
		/// <summary>
		/// 計測結果チャートで使用するリストの初期化
		/// </summary>
		private void ResetCheckPositionList()
		{
			// Adds one row per position in a block, named from its one-based number with D3, with
			// every cell set to NO_DATA.
			CheckPositionList.Clear();
			CheckPositiondataset y;
			for(int k = 0; k < cyclecount; k++)
			{
				y = new CheckPositiondataset();
				y.name = (k + 1).ToString(D3);
				y.values[0] = NO_DATA;
				y.values[1] = NO_DATA;
				y.values[2] = NO_DATA;
				y.values[3] = NO_DATA;
				CheckPositionList.Add(y);
			}
		}
		/// <summary>
		/// 計測結果チャートで使用するリストに平均行を追加
		/// </summary>
		private void AddAverageCheckPositionList()
		{
			var y = new CheckPositiondataset();
			// The average row always goes last, so code that reads it uses index Count - 1.
			y.name = "Ave.";
			y.values[0] = NO_DATA;
			y.values[1] = NO_DATA;
			y.values[2] = NO_DATA;
			y.values[3] = NO_DATA;
			CheckPositionList.Add(y);
		}
		/// <summary>
		/// 計測結果チャート[１個ごとに確認]表示用リスト作成
		/// </summary>
		private void OneTimeDraw()
		{
			int cyclenum = cyclecount;
			try
			{
				// Any index error, such as an EvaluationIndex beyond the stored blocks, is
				// swallowed, which leaves the table partly filled and skips UpdateList.
				ResetCheckPositionList();
				AddAverageCheckPositionList();
				for(int k = 0; k < cyclenum; k++)
				{
					// EvaluationIndex selects the block, and row k of the table shows row
					// EvaluationIndex * cyclenum + k of AllDatalist.
					CheckPositionList[k].values[0] = (AllDatalist[EvaluationIndex * cyclenum + k][0]).ToString(F4);
					CheckPositionList[k].values[1] = (AllDatalist[EvaluationIndex * cyclenum + k][3]).ToString(F0);
					CheckPositionList[k].values[2] = (AllDatalist[EvaluationIndex * cyclenum + k][1]).ToString(F1) + MARKSWUNGDASH + (AllDatalist[EvaluationIndex * cyclenum + k][2]).ToString(F1);
					CheckPositionList[k].values[3] = (AllDatalist[EvaluationIndex * cyclenum + k][4]).ToString(F2);
				}
				// Columns 0 to 3 are summed and divided by cyclenum, and the sums of columns 1 and
				// 2 are joined with MARKSWUNGDASH.
				double sumt = 0, sumb = 0, maxsw = 0, sumsq = 0, avechat = 0;
				for(int l = 0; l < cyclenum; l++)
				{
					sumt += AllDatalist[EvaluationIndex * cyclenum + l][0];
					avechat += AllDatalist[EvaluationIndex * cyclenum + l][3];
					maxsw += AllDatalist[EvaluationIndex * cyclenum + l][1];
					sumb += AllDatalist[EvaluationIndex * cyclenum + l][2];
					sumsq += AllDatalist[EvaluationIndex * cyclenum + l][4] * AllDatalist[EvaluationIndex * cyclenum + l][4];
				}
				CheckPositionList[CheckPositionList.Count - 1].values[0] = (sumt / cyclenum).ToString(F4);
				CheckPositionList[CheckPositionList.Count - 1].values[1] = (avechat / cyclenum).ToString(F3);
				CheckPositionList[CheckPositionList.Count - 1].values[2] = (maxsw / cyclenum).ToString(F1) + MARKSWUNGDASH + (sumb / cyclenum).ToString(F1);
				// Column 4 is averaged as a root mean square, so values 3 and 4 give sqrt((9 + 16)
				// / 2), about 3.54.
				CheckPositionList[CheckPositionList.Count - 1].values[3] = Math.Sqrt(sumsq / cyclenum).ToString(F2);
				UpdateList();
			}
			catch
			{ }
		}
		/// <summary>
		/// 計測結果チャート[複数個の平均]表示用リスト作成
		/// </summary>
		private void AverageDraw()
		{
			try
			{
				int cyclenum = cyclecount;
				// Only complete blocks are summed, and chartnum counts the same blocks, so a
				// trailing partial block is ignored by both.
				int chartnum = AllDatalist.Count / cyclenum;
				ResetCheckPositionList();
				AddAverageCheckPositionList();
				double[] sumt = new double[cyclenum];
				double[] sumb = new double[cyclenum];
				double[] maxsw = new double[cyclenum];
				double[] avechat = new double[cyclenum];
				double[] _sigmaSum = new double[cyclenum];
				// Position l of every block adds into slot l. For example, with a cyclenum of 2
				// and rows r0 to r3, slot 0 sums r0 and r2, and slot 1 sums r1 and r3.
				for(int p = 0; p + cyclenum <= AllDatalist.Count;)
				{
					for(int l = 0; l < cyclenum; l++)
					{
						sumt[l] += AllDatalist[l + p][0];
						sumb[l] += AllDatalist[l + p][2];
						maxsw[l] += AllDatalist[l + p][1];
						avechat[l] += AllDatalist[l + p][3];
						_sigmaSum[l] += AllDatalist[l + p][4] * AllDatalist[l + p][4];
					}
					p += cyclenum;
				}
				for(int m = 0; m < cyclenum; m++)
				{
					CheckPositionList[m].values[0] = ((sumt[m]) / chartnum).ToString(F4);
					CheckPositionList[m].values[1] = ((avechat[m]) / chartnum).ToString(F3);
					CheckPositionList[m].values[2] = ((maxsw[m]) / chartnum).ToString(F1) + MARKSWUNGDASH + (sumb[m] / chartnum).ToString(F1);
					CheckPositionList[m].values[3] = Math.Sqrt(_sigmaSum[m] / chartnum).ToString(F2);
				}
				double alltime = 0, alltrq = 0, allswung = 0, alllofat = 0, totalsigmaSum = 0;
				for(int m = 0; m < cyclenum; m++)
				{
					alltime += sumt[m];
					alllofat += avechat[m];
					allswung += maxsw[m];
					alltrq += sumb[m];
					totalsigmaSum += _sigmaSum[m];
				}
				// The overall row divides the totals by chartnum * cyclenum. With no complete
				// block, chartnum is 0 and these double divisions give NaN instead of throwing.
				CheckPositionList[CheckPositionList.Count - 1].values[0] = ((alltime) / chartnum / cyclenum).ToString(F4);
				CheckPositionList[CheckPositionList.Count - 1].values[1] = ((alllofat) / chartnum / cyclenum).ToString(F3);
				CheckPositionList[CheckPositionList.Count - 1].values[2] = ((allswung) / chartnum / cyclenum).ToString(F1) + MARKSWUNGDASH + (alltrq / chartnum / cyclenum).ToString(F1);
				CheckPositionList[CheckPositionList.Count - 1].values[3] = Math.Sqrt(totalsigmaSum / chartnum / cyclenum).ToString(F2);
				UpdateList();
			}
			catch
			{ }
		}
		/// <summary>
		/// 計測結果チャート[複数個の最大最小]表示用リスト作成
		/// </summary>
		private void MinMaxDraw()
		{
			try
			{
				int cyclenum = cyclecount;
				int chartnum = AllDatalist.Count / cyclenum;
				// No average row is added here, and each position shows min~max across all
				// complete blocks.
				ResetCheckPositionList();
				double[] maxt = new double[cyclenum];
				double[] mint = new double[cyclenum];
				double[] maxsw = new double[cyclenum];
				double[] minsw = new double[cyclenum];
				double[] maxhc = new double[cyclenum];
				double[] minhc = new double[cyclenum];
				double[] maxsigma = new double[cyclenum];
				double[] maxchat = new double[cyclenum];
				double[] minchat = new double[cyclenum];
				double[] minsigma = new double[cyclenum];
				for(int p = 0; p < cyclenum; p++)
				{
					// The sentinels let the first compared value replace both extremes.
					maxt[p] = double.MinValue;
					mint[p] = double.MaxValue;
					maxsw[p] = double.MinValue;
					minsw[p] = double.MaxValue;
					maxhc[p] = double.MinValue;
					minhc[p] = double.MaxValue;
					maxsigma[p] = double.MinValue;
					maxchat[p] = double.MinValue;
					minchat[p] = double.MaxValue;
					minsigma[p] = double.MaxValue;
				}
				for(int l = 0; l + cyclenum <= AllDatalist.Count;)
				{
					for(int m = 0; m < cyclenum; m++)
					{
						if(maxt[m] < AllDatalist[m + l][0])
						{
							maxt[m] = AllDatalist[m + l][0];
						}
						if(mint[m] > AllDatalist[m + l][0])
						{
							mint[m] = AllDatalist[m + l][0];
						}
						if(maxsw[m] < AllDatalist[m + l][2])
						{
							maxsw[m] = AllDatalist[m + l][2];
						}
						if(minsw[m] > AllDatalist[m + l][2])
						{
							minsw[m] = AllDatalist[m + l][2];
						}
						if(maxhc[m] < AllDatalist[m + l][1])
						{
							maxhc[m] = AllDatalist[m + l][1];
						}
						if(minhc[m] > AllDatalist[m + l][1])
						{
							minhc[m] = AllDatalist[m + l][1];
						}
						if(maxchat[m] < AllDatalist[m + l][3])
						{
							maxchat[m] = AllDatalist[m + l][3];
						}
						if(minchat[m] > AllDatalist[m + l][3])
						{
							minchat[m] = AllDatalist[m + l][3];
						}
						if(maxsigma[m] < AllDatalist[m + l][4])
						{
							maxsigma[m] = AllDatalist[m + l][4];
						}
						if(minsigma[m] > AllDatalist[m + l][4])
						{
							minsigma[m] = AllDatalist[m + l][4];
						}
					}
					l += cyclenum;
				}
				for(int m = 0; m < cyclenum; m++)
				{
					CheckPositionList[m].values[0] = (mint[m]).ToString(F4) + MARKSWUNGDASH + (maxt[m]).ToString(F4);
					CheckPositionList[m].values[1] = (minchat[m]).ToString(F0) + MARKSWUNGDASH + (maxchat[m]).ToString(F0);
					CheckPositionList[m].values[2] = (minhc[m]).ToString(F1) + MARKSWUNGDASH + (maxsw[m]).ToString(F1);
					CheckPositionList[m].values[3] = (minsigma[m]).ToString(F2) + MARKSWUNGDASH + (maxsigma[m]).ToString(F2);
				}
				UpdateList();
			}
			catch
			{ }
		}

		private void RAMtoROMWrite()
		{
			// Writing to ROM requires every pending value to be fixed and a confirmation, while
			// ROMtoRAMWrite only asks for confirmation.
			if(!IsAllFix())
			{
				MessageBox.Show(MESSAGE_PENDING_VALUE, LanguageXmlSettings.SOFTWARE_NAME, MessageBoxButton.OK, MessageBoxImage.Hand);
			}
			else
			{
				var result = MessageBox.Show(MESSAGE_REGISTER_INFO, LanguageXmlSettings.SOFTWARE_NAME, MessageBoxButton.OKCancel, MessageBoxImage.Asterisk);
				if(MessageBoxResult.OK == result)
				{
					WriteRAMorROM(true);
				}
			}
		}
		private void ROMtoRAMWrite()
		{
			var result = MessageBox.Show(MESSAGE_RESET_VALUE, LanguageXmlSettings.SOFTWARE_NAME, MessageBoxButton.OKCancel, MessageBoxImage.Asterisk);
			if(MessageBoxResult.OK == result)
			{
				WriteRAMorROM(false);
			}
		}

		public void ResonanceClear()
		{
			// Clears the resonance entries and drops the linear peak data together.
			Resonance.Clear();
			PeakDatasLinear = null;
		}

		private void LostFocusStartPosition()
		{
			// Each LostFocus handler replaces its field with the checked text or restores its pre
			// value. The upper bounds are int.MaxValue, 2000000000 or the field's MAX constant.
			StartPosition = CheckLostFocusRangeInt(StartPosition, preStartPosition, StartdistanceMIN, int.MaxValue);
		}
		private void LostFocusStartMoveSpeed()
		{
			StartMoveSpeed = CheckLostFocusRangeInt(StartMoveSpeed, preStartMoveSpeed, 0, 2000000000);
		}
		private void LostFocusMoveValue()
		{
			MoveValue = CheckLostFocusRangeInt(MoveValue, preMoveValue, 0, int.MaxValue);
		}
		private void LostFocusSpeedValue()
		{
			SpeedValue = CheckLostFocusRangeInt(SpeedValue, preSpeedValue, 0, 2000000000);
		}
		private void LostFocusStoptime()
		{
			Stoptime = CheckLostFocusRangeDouble(Stoptime, preStoptime, 0, stoptimeMAX, F3);
		}
		private void LostFocusAcctime()
		{
			Acctime = CheckLostFocusRangeDouble(Acctime, preAcctime, 0, AccDecTimeMAX, F1);
		}
		private void LostFocusDectime()
		{
			Dectime = CheckLostFocusRangeDouble(Dectime, preDectime, 0, AccDecTimeMAX, F1);
		}
		private void LostFocusStimeOne()
		{
			StimeOne = CheckLostFocusRangeDouble(StimeOne, preStimeOne, 0, StimeMAX, F1);
		}
		private void LostFocusStimeTwo()
		{
			StimeTwo = CheckLostFocusRangeDouble(StimeTwo, preStimeTwo, 0, StimeMAX, F1);
		}
		private void LostFocusTrqStop()
		{
			TrqStop = CheckLostFocusRangeDouble(TrqStop, preTrqStop, 0, TrqStopMAX, F1);
		}
		private void LostFocusPE1Range()
		{
			PE1Range = CheckLostFocusRangeInt(PE1Range, prePE1Range, 0, PNRangeMAX);
		}
		private void LostFocusPNR1Range()
		{
			PNR1Range = CheckLostFocusRangeInt(PNR1Range, prePNR1Range, 0, int.MaxValue);
		}
		private void LostFocusCheckNum()
		{
			CheckNum = CheckLostFocusRangeInt(CheckNum, preCheckNum, 1, CheckNumMAX);
		}
		private void LostFocusCheckCount()
		{
			CheckCount = CheckLostFocusRangeInt(CheckCount, preCheckCount, 1, CheckCountMAX);
		}
		private void LostFocusTrqlevel()
		{
			Trqlevel = CheckLostFocusRangeDouble(Trqlevel, preTrqlevel, TrqlevelMIN, TrqlevelMAX, F3);
		}
		private void LostFocusFreqlevel()
		{
			// Frequency accepts whole numbers from 50 up to FreqMAX.
			Freqlevel = CheckLostFocusRangeInt(Freqlevel, preFreqlevel, 50, FreqMAX);
		}

		private void WatchStart()
		{
			// Save settings and position data are written before the counters reset and the
			// measurement motion starts.
			MakeSaveSetting();
			WritePosdata();
			TimeCount = 0;
			OscCount = 0;
			trimcount = 0;
			oscclear = true;
			fftclear = true;
			startindexpublic = 0;
			endindexpublic = 0;
			loadcnt = 0;
			loadsum = 0.0;
			// trqmax and trqmin start at opposite extremes, so the first sample sets both.
			trqmax = double.MinValue;
			trqmin = double.MaxValue;
			StartMeasuringMove();
			SettingEnable = false;
			SwitchboxWatchEnable = false;
			OscSaveEnable = false;
			// An active pause goes through OscPause when watching starts, and the pause button is
			// enabled afterwards.
			if(MeasuringDataListPause != null)
			{
				OscPause();
			}
			PauseResumeEnable = true;
		}
		#endregion

		#endregion
	}
}
