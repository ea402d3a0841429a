/*
 * Implements the wizard's button actions against a device reached through `usb`: choosing a tuning
 * mode, starting the wizard, writing test-drive values, checking for restarts, comparing
 * parameters, opening side windows and copying query data. The Select methods set `SelectedMode`
 * and the page enable flags. On the main page, `Start` checks the device, stores its serial
 * through `GetSerialNum`, builds `AdjustWindows` from those flags in `MakeAdjustWindows`, and
 * calls `Next`. On the tuning setting tabs, `Start` instead checks the serial again with
 * `CheckSerialNum`. `Paradiffini` reads the device words in blocks, maps them onto grid items
 * through `ConvertDeviceDataToGridData`, and sets `ReadP161_2` and `StartAdjustdataSet`, which
 * `Paradiffiniwindow` and `Paradiff` then read.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Threading;
using ZalroRo.Application.Data;
using ZalroRo.Application.Usb;
using ZalroRo.Application.Windows;
using ZalroRo.Application.Xml;
using ZalroRo.Common.Config;
using ZalroRo.Common.Mvvm.ViewModel;
using ZalroRo.Common.Utility;
using ZalroRo.Resource;
using DialogResult = System.Windows.Forms.DialogResult;
using SaveFileDialog = System.Windows.Forms.SaveFileDialog;

namespace ZalroRo.DataEditingSoftware.ViewModels.ObdeLor
{
	/// <summary>
	/// ウィザード画面のViewModelです
	/// </summary>
	public partial class WizardViewModel : ViewModelBase
	{
		/// <summary>
		/// AI試運転設定変更書き込み
		/// </summary>
		private bool WriteAITestDriveSetting()
		{
			double Totaltime;
			int RampTime;
			// The waveform totals come back through the out parameters but are not used below; the
			// 32 ms sleep only delays the device access that follows.
			CalcWaveform(out Totaltime, out RampTime);
			System.Threading.Thread.Sleep(32);

			// These parses sit outside the try, so non-numeric text throws to the caller instead
			// of returning false. The cast truncates. For example, stop time "1.5", direction 1
			// and start position 2 give 1,500,000 + 10 + 2 = 1,500,012. The two indexes keep to
			// separate digits only while each stays below 10.
			int P604 = (int)(double.Parse(stoptimeTextBox) * 1000d * 1000d) + DirectionIndex * 10 + StartPositionIndex;
			int P605 = (int)double.Parse(StartdistanceTextBox);
			int P608 = (int)double.Parse(StartMovementSpeedTextBox);
			// Truncated scaling: an acceleration time of 10 gives 25, and an S-curve time of 4
			// gives 60. Only an upper cap is applied on the next lines.
			int Tacc = (int)(AccelerationTime * 2.5);
			int Tscurv = ScurveTime * 15;

			if (Tacc > AccDecMax) { Tacc = AccDecMax; }
			if (Tscurv > ScurveMax) { Tscurv = ScurveMax; }

			try
			{
				bool outflag = false;
				// Every current value is read before any write, except P823, which is read only on
				// VD units. A value is written only when it differs from what the device holds, so
				// unchanged settings cause no write.
				int P604_Old = usb.ReadLongData(Usb.DeviceTypes.PGMR, 1208);
				int P605_Old = usb.ReadLongData(Usb.DeviceTypes.PGMR, 1210);
				int P608_Old = usb.ReadLongData(Usb.DeviceTypes.PGMR, 1216);
				int P609_Old = usb.ReadLongData(Usb.DeviceTypes.PGMR, 1218);
				int P610_Old = usb.ReadLongData(Usb.DeviceTypes.PGMR, 1220);

				// The values for 358 and 360 are compared with the same `Tscurv`, just as 1218 and
				// 1220 both take `Tacc`.
				int P179_Old = usb.ReadLongData(Usb.DeviceTypes.PGMR, 358);
				int P180_Old = usb.ReadLongData(Usb.DeviceTypes.PGMR, 360);

				if (P604_Old != P604)
				{
					usb.WriteLongData(Usb.DeviceTypes.PGMR, 1208, P604);
					NiEATlog = "WriteP604" + P604.ToString();
					outflag = true;
				}
				if (P605_Old != P605)
				{
					usb.WriteLongData(Usb.DeviceTypes.PGMR, 1210, P605);
					NiEATlog = "WriteP605" + P605.ToString();
					outflag = true;
				}
				if (P608_Old != P608)
				{
					usb.WriteLongData(Usb.DeviceTypes.PGMR, 1216, P608);
					NiEATlog = "WriteP608" + P608.ToString();
					outflag = true;
				}
				if (P609_Old != Tacc)
				{
					usb.WriteLongData(Usb.DeviceTypes.PGMR, 1218, Tacc);
					NiEATlog = "P609Devicenum" + Tacc.ToString();
					outflag = true;
				}
				if (P610_Old != Tacc)
				{
					usb.WriteLongData(Usb.DeviceTypes.PGMR, 1220, Tacc);
					NiEATlog = "P610Devicenum" + Tacc.ToString();
					outflag = true;
				}
				// The same S-curve value goes into P179 and P180, and into P823 on VD units only.
				if (P179_Old != Tscurv)
				{
					usb.WriteLongData(Usb.DeviceTypes.PGMR, 358, Tscurv);
					NiEATlog = "P179Devicenum" + Tscurv.ToString();
					outflag = true;
				}
				if (P180_Old != Tscurv)
				{
					usb.WriteLongData(Usb.DeviceTypes.PGMR, 360, Tscurv);
					NiEATlog = "P180Devicenum" + Tscurv.ToString();
					outflag = true;
				}
				//VD時のみ書き込み
				if (SwitchType == switchtype.VD)
				{
					int P823_Old = usb.ReadLongData(Usb.DeviceTypes.PGMR, 1646);
					if (P823_Old != Tscurv)
					{

						usb.WriteLongData(Usb.DeviceTypes.PGMR, 1646, Tscurv);
						NiEATlog = "P823Devicenum" + Tscurv.ToString();
						outflag = true;
					}
				}
				// Parameter names are saved only when at least one write happened.
				if (outflag)
				{
					SaveParameterNameToDevice();
				}
				NiEATlog = "WriteAITestDriveSetting_Done";
				return true;
			}
			catch
			{
				NiEATlog = "WriteAITestDriveSetting_USB_ERROR";
				return false;
			}
		}
		/// <summary>
		/// 再立ち上げが必要か確認し、必要な場合再立ち上げします。
		/// </summary>
		private bool IsNeedRestart()
		{
			try
			{
				// A restart is needed if either program number, ObdeLor or ObdeLor_V2, has its restart
				// flag set.
				if (usb.GetObdeLorRestartFlag((int)Restartflag.Start) || usb.GetObdeLorRestartFlag((int)Restartflag.Adjust) )
				{
					// Anything other than OK in the prompt cancels, and the caller receives false.
					if (ShowTaskModalMessage(COMMON_DIALOG_WARNING_RESTART, SOFTWARE_NAME, MessageBoxButton.OKCancel, MessageBoxImage.Warning) != MessageBoxResult.OK)
					{
						NiEATlog = "IsNeedRestartCancel";
						return false;
					}

					if (!usb.Restart())
					{
						NiEATlog = "IsNeedRestart_USB_ERROR";
						return false;
					}
				}
				return true;
			}
			catch
			{
				return false;
			}
		}

		/// <summary>
		/// START 開始
		/// </summary>
		private void Start()
		{
			int UNITTYPE;
			NiEATlog = "Start_Call";

			// Setting tabs path: this is pressed inside the wizard, so the serial stored when the
			// wizard began must still match the connected unit before `SwitchStartInterrupt` runs.
			if (WizardTabIndex == (int)tabselect.ObdeLorSetting ||
				WizardTabIndex == (int)tabselect.NiEATAISetting)
			{
				NiEATlog = "ObdeLorSetting";
				if (usb == null || !usb.CheckDevice())
				{
					NiEATlog = "Start_USB_ERROR";
					ShowTaskModalMessageUSB_Error();
					return;
				}
				NiEATlog = GetIOStatus();
				// Units other than VE are read for their mode word. When that word equals the
				// communication network mode, the tuning is refused.
				if (SwitchType != switchtype.VE)
				{
					UNITTYPE = 0;
					try
					{
						UNITTYPE = usb.ReadWordData(Usb.DeviceTypes.SYSTEM, 224);
					}
					catch
					{
						NiEATlog = "Start_USB_ERROR";
						ShowTaskModalMessageUSB_Error();
						return;
					}
					if (UNITTYPE == (int)Usb.NetworkModes.Communication)
					{
						NiEATlog = "network_Error";
						ShowTaskModalMessage_OK_Hand(COMMON_COMMUNICATION_FUNCTION_RESTRICTION_MESSAGE);
						return;
					}
				}
				if (CheckSerialNum() == false)
				{
					return;
				}
				ResultEndSMTVisibility = true;
				SwitchStartInterrupt();
				return;
			}


			// Main page path: this runs the checks once, builds the page list, and moves to the
			// first page.
			NiEATlog = "MainSelect";
			if (usb == null || !usb.CheckDevice())
			{
				NiEATlog = "Start_USB_ERROR";
				ShowTaskModalMessageUSB_Error();
				return;
			}
			// Stores the serial that `CheckSerialNum` compares against on later pages. Failing
			// here stops the start.
			if (!GetSerialNum())
			{
				NiEATlog = "GetSerialNum_USB_ERROR";
				ShowTaskModalMessageUSB_Error();
				return;
			}
			bool OptionBoard;
			try
			{
				// The option board result is kept for the AI check further down.
				OptionBoard = usb.ExtensionBordType() != Usb.ExtensionBordTypes.ExtensionBordNoUnit;
			}
			catch
			{
				NiEATlog = "GetFunctionalLimitations_USB_ERROR";
				ShowTaskModalMessageUSB_Error();
				return;
			}
			if (SelectedMode == tuneselect.ObdeLor || SelectedMode == tuneselect.ObdeLor_AI || SelectedMode == tuneselect.FrequencyResponse || SelectedMode == tuneselect.Positioning || SelectedMode == tuneselect.Sweep_FrequencyResponse)
			{
				if (CheckSpecialParaSetting() == false)
				{
					NiEATlog = "CheckSpecialParaSetting_Error";
					return;
				}
			}
			if (CheckMTONisON())
			{
				return;
			}
			if (SelectedMode != tuneselect.Data && SelectedMode != tuneselect.AllAdjust)
			{
				if (SelectedMode == tuneselect.Positioning || SelectedMode == tuneselect.FrequencyResponse)
				{
					// `CheckInertiasetting` returns 0 to continue and 2 for a USB failure. Any
					// other value stops the start and only writes a log entry here.
					int ret = CheckInertiasetting(false);
					if (ret != 0)
					{
						if (ret == 2)
						{
							NiEATlog = "CheckInertiasetting_USB_ERROR";
							ShowTaskModalMessageUSB_Error();
						}
						else
						{
							NiEATlog = "CheckInertiasetting_Error";
						}
						return;
					}
				}
			}
			if (SelectedMode == tuneselect.AllAdjust || SelectedMode == tuneselect.ObdeLor_AI)
			{
				// Without the option board, AI tuning is disabled. In AllAdjust mode the wizard
				// still continues without the AI pages; in ObdeLor_AI mode it stops.
				if (OptionBoard == false)
				{
					SettingAutotune4Enable = false;
					SettingAutotune5Enable = false;
					ShowTaskModalMessage(WIZARD_UNSUPPORTED_AI, SOFTWARE_NAME, MessageBoxButton.OK, MessageBoxImage.Warning);
					if (SelectedMode == tuneselect.ObdeLor_AI)
					{
						return;
					}
				}
			}
			NiEATlog = "MainSelect";

			// The device is checked a second time because the dialogs above may have waited on the
			// user.
			if (usb == null || !usb.CheckDevice())
			{
				NiEATlog = "Start_USB_ERROR";
				ShowTaskModalMessageUSB_Error();
				return;
			}

			ResultEndSMTVisibility = false;
			MakeAdjustWindows();
			StepBackVisibility = true;

			// Resets the page cursor so that `Next` begins at the start of the newly built list.
			processNo = 0;
			try
			{
				UpdateAdjustCount();
			}
			catch
			{
				// A failure here shows the USB error but does not stop the wizard; `Next` still
				// runs.
				NiEATlog = "GetFunctionalLimitations_USB_ERROR";
				ShowTaskModalMessageUSB_Error();
			}

			Next();
		}
		/// <summary>
		/// シリアルNo．取得
		/// </summary>
		private bool GetSerialNum()
		{
			// Both halves are stored as decimal text, so `CheckSerialNum` compares strings.
			try
			{
				HighSerial = usb.ReadLongData(Usb.DeviceTypes.PGMR, HighSerialDevicenum).ToString();
				LowSerial = usb.ReadLongData(Usb.DeviceTypes.PGMR, LowSerialDevicenum).ToString();
			}
			catch
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// シリアルNo．比較
		/// </summary>
		private bool CheckSerialNum()
		{
			try
			{
				// The connected unit counts as the same unit only when both halves match what
				// `GetSerialNum` stored.
				if (HighSerial == usb.ReadLongData(Usb.DeviceTypes.PGMR, HighSerialDevicenum).ToString() &&
					LowSerial == usb.ReadLongData(Usb.DeviceTypes.PGMR, LowSerialDevicenum).ToString())
				{
					return true;
				}
				else
				{
					ShowTaskModalMessage(WIZARD_SN_MISMATCH, SOFTWARE_NAME, MessageBoxButton.OK, MessageBoxImage.Error);
					NiEATlog = "CheckSerialNum_Error";
					return false;
				}
			}
			catch
			{
				// On a read failure, the USB error dialog is shown only when the current page is
				// the data-copy page or the next page is not `ObdeLorResult`. The method returns
				// false in every case.
				if ((AdjustWindows[processNo] == tabselect.DataCopy_Gain) || (AdjustWindows[processNo + 1] != tabselect.ObdeLorResult))
				{
					ShowTaskModalMessageUSB_Error();
				}
				NiEATlog = "CheckSerialNum_USB_ERROR";
			}
			return false;
		}

		/// <summary>
		/// 調整画面のリストを作成します。
		/// </summary>
		private void MakeAdjustWindows()
		{
			// Builds, in a fixed order, the pages `Next` steps through. Each page also has a fixed
			// slot in `AdjustWindowsVisibility`, where 110 marks it as included and 0 as excluded.
			// Slot 13 is written, so the array needs at least 14 entries. For example, a VE unit
			// in AllAdjust with unit, I/O and autotune 1 to 4 enabled gives MainSelect,
			// UnitSetting, IOsetting, ObdeLorSetting, ObdeLorResult, NiEATAISetting,
			// NiEATAIResult, CommonResult.
			bool isNetwork = false;               //ネットワークカードあり
			AdjustWindows.Clear();
			// Clears every slot first, so pages from a previous mode do not stay marked.
			for (int i = 0; i < AdjustWindowsVisibility.Count(); i++)
			{
				AdjustWindowsVisibility[i] = 0;
			}
			if (SwitchType != switchtype.VE)
			{
				isNetwork = true;
			}
			AdjustWindows.Add(tabselect.MainSelect);
			AdjustWindowsVisibility[0] = 110;
			if (!SettingDataCopyEnable)
			{
				if (isNetwork)
				{
					AdjustWindows.Add(tabselect.Networkchange);
					AdjustWindowsVisibility[1] = 110;
				}
				if (SpecialModeEnable)
				{
					// The `>= tuneselect.File` test depends on the declaration order of the enum
					// members.
					if ((SelectedMode == tuneselect.AllAdjust) || (SelectedMode >= tuneselect.File))
					{
						AdjustWindows.Add(tabselect.SpecialParameter);
						AdjustWindowsVisibility[2] = 110;
					}
				}
				if (SettingUnitEnable)
				{
					if (isNetwork) //VB/VD/VE2
					{
						AdjustWindows.Add(tabselect.UnitSettingVB_VD_VE);
						AdjustWindowsVisibility[4] = 110;
					}
					else
					{
						AdjustWindows.Add(tabselect.UnitSetting);
						AdjustWindowsVisibility[3] = 110;
					}
				}
				if (PulseInputEnable)
				{
					if ((SelectedMode == tuneselect.AllAdjust) || (SelectedMode >= tuneselect.File))
					{
						AdjustWindows.Add(tabselect.PulseInput);
						AdjustWindowsVisibility[5] = 110;
					}
				}
				if (PulseOutputEnable)
				{
					if ((SelectedMode == tuneselect.AllAdjust) || (SelectedMode >= tuneselect.File))
					{
						AdjustWindows.Add(tabselect.PulseOutput);
						AdjustWindowsVisibility[6] = 110;
					}
				}
				if (SettingIOEnable)
				{
					AdjustWindows.Add(tabselect.IOsetting);
					AdjustWindowsVisibility[7] = 110;
				}
				// Any of autotune 1 to 3 adds the same pair of pages. `SelectAutotune2` therefore
				// still gets `ObdeLorSetting` and `ObdeLorResult`.
				if (SettingAutotune1Enable || SettingAutotune2Enable || SettingAutotune3Enable)
				{
					AdjustWindows.Add(tabselect.ObdeLorSetting);
					AdjustWindowsVisibility[8] = 110;
					AdjustWindows.Add(tabselect.ObdeLorResult);
					AdjustWindowsVisibility[9] = 110;
				}
				if (SettingAutotune4Enable)
				{
					AdjustWindows.Add(tabselect.NiEATAISetting);
					AdjustWindowsVisibility[10] = 110;
					AdjustWindows.Add(tabselect.NiEATAIResult);
					AdjustWindowsVisibility[11] = 110;
				}
				AdjustWindows.Add(tabselect.CommonResult);
				AdjustWindowsVisibility[12] = 110;
			}
			else
			{
				// In data-copy mode the list holds only the main page and the data-copy page.
				AdjustWindows.Add(tabselect.DataCopy_Gain);
				AdjustWindowsVisibility[13] = 110;
			}
			// The slots are changed in place, so the property change is raised by hand to refresh
			// bindings.
			RaisePropertyChanged(() => AdjustWindowsVisibility);
		}

		/// <summary>
		/// パラメータチェックボタンの使用可不可を変更する
		/// </summary>
		/// <param name="enable">使用可否</param>
		private void EnableButtonParadiff(bool enable = true)
		{
			// All five buttons are switched together so that no other action can start while
			// `Paradiffini` reads the device.
			StartbuttonEnable = enable;
			ParadiffinibuttonEnable = enable;
			PredictiveLogbuttonEnable = enable;
			CheckPositionbuttonEnable = enable;
			ClosebuttonEnable = enable;
		}

		/// <summary>
		/// パラメータチェック
		/// </summary>
		private void Paradiffini()
		{
			// Only one comparison window at a time: an open one is brought forward instead.
			var viewModel = ObdeLorParaDiffViewModel.Instance;
			if (viewModel != null)
			{
				viewModel.Activate();
				return;
			}

			EnableButtonParadiff(false);

			//P161を読み込んでおく(1：mm、2：inch)
			try
			{
				ReadP161 = usb.ReadLongData(Usb.DeviceTypes.PGMR, P161Devicenum);
				// Keeps the tens digit. For example, 120 gives 12 % 10 = 2, and
				// `Paradiffiniwindow` uses that digit as the index into each '|'-separated unit
				// list.
				ReadP161_2 = ((ReadP161 / 10) % 10);
			}
			catch
			{
				ShowTaskModalMessage_OK_Hand(USB_ACCESS_ERROR);
				EnableButtonParadiff(true);
				return;
			}

			if (paramsWin == null)
			{
				paramsWin = new ParameterSettingWindow(Connection, false, false, false, false, false);
			}

			// dataの受取り先が生成が必要だが、Dataは不要
			Dispatcher_ = Dispatcher.CurrentDispatcher;

			var dataSet = paramsWin.GetDataSet() as ParameterSettingDataSet;
			Dictionary<string, int> deviceNoToValueDic = new Dictionary<string, int>();
			int[] DeviceDatas = new int[15];
			int itemIndex = 0;
			int deviceNo;
			int itemDeviceNo;
			Dictionary<ParameterSettingDataSet.DataGridItem, string> errorItemDic = new Dictionary<ParameterSettingDataSet.DataGridItem, string>();
			bool isOutRangeLogged = false;

			int i;
			try
			{
				// `i` takes the values 0, 15, …, 990, giving 67 reads of 15 words. Word k is read
				// at address k*2 and stored under key "R" + k*2. For example, i = 15 and j = 3
				// give "R36".
				for (i = 0; i < 999; i += 15) // 0-998
				{
					usb.ReadLongData(Usb.DeviceTypes.PGMR, i * 2, 15, DeviceDatas);

					for (int j = 0; j < DeviceDatas.Length; j++)
					{
						string key = "R" + ((i + j) * 2).ToString();
						int value = DeviceDatas[j];
						deviceNoToValueDic.Add(key, value);
					}
				}

				// 読み込んだ値を一覧の項目へ反映
				foreach (KeyValuePair<string, int> devicePair in deviceNoToValueDic)
				{
					int.TryParse(devicePair.Key.Substring(1), out deviceNo);
					// `itemIndex` is not reset, so the search for each device starts where the
					// last match was found rather than at the top of the grid list.
					for (; itemIndex < dataSet.DataGridItemList.Count; itemIndex++)
					{
						int.TryParse(dataSet.DataGridItemList[itemIndex].DeviceNo.Substring(1), out itemDeviceNo);
						if (itemDeviceNo == deviceNo)
						{
							ConvertDeviceDataToGridData(dataSet.DataGridItemList, devicePair.Value, itemIndex, errorItemDic);
							if (errorItemDic.Count > 0 && !isOutRangeLogged)
							{
								isOutRangeLogged = true;
								NiEATlog = "ParadiffiniOutRangeRead";
							}
							break;
						}
					}
				}

				// The filled data set becomes the baseline that `Paradiffiniwindow` and `Paradiff`
				// read.
				StartAdjustdataSet = paramsWin.GetDataSet() as ParameterSettingDataSet;
				Paradiffiniwindow();
			}
			catch
			{
				ShowTaskModalMessage_OK_Hand(WIZARD_PARADIFF_FAIL);
			}

			// Runs on both success and failure: the freshly loaded grid is marked unchanged and
			// the buttons are re-enabled.
			dataSet.IsDirty = false;
			EnableButtonParadiff(true);
		}

		/// <summary>
		/// デバイスの値を一覧の項目へ変換します。
		/// </summary>
		public void ConvertDeviceDataToGridData(List<ParameterSettingDataSet.DataGridItem> ParameterItemList, int pair, int firstIndex, Dictionary<ParameterSettingDataSet.DataGridItem, string> errorItemDic)
		{
			double viewValue;
			string caption;
			ParameterSettingDataSet.DataGridItem firstItem = ParameterItemList[firstIndex];
			int startPos = firstItem.StartPos;
			int endPos = firstItem.EndPos;

			// A non-zero `StartPos` and `EndPos` mean the device value is shared by several
			// consecutive items with the same `DeviceNo`, each covering its own positions.
			// `ResolutValue` takes each item's part from the decimal text of `pair`.
			if (startPos != 0 && endPos != 0)
			{
				// 同じデバイスを桁ごとに分けた項目
				int offset = 0;
				string deviceNo = firstItem.DeviceNo;
				string nextDeviceNo;
				do
				{
					ParameterSettingDataSet.DataGridItem item = ParameterItemList[firstIndex + offset];
					int partValue = StringManipulations.ResolutValue(pair.ToString(), item.StartPos, item.EndPos);
					if (!string.IsNullOrEmpty(item.Candidate))
					{
						if (item.SignalLogicBoundary != 0)
						{
							item.SetSignalLogic(partValue);
						}
						// Parts at or above a non-zero boundary are shown as the caption of the
						// offset plus "*". For example, boundary 100 and part 103 show the caption
						// for 3 followed by "*".
						if (partValue >= item.SignalLogicBoundary && item.SignalLogicBoundary != 0)
						{
							item.Value = GetCoiceItem(item, partValue - item.SignalLogicBoundary, errorItemDic) + "*";
						}
						else
						{
							caption = GetCoiceItem(item, partValue, errorItemDic);
							// An empty caption means the lookup failed and was recorded. The item
							// keeps its previous value.
							if (caption != "")
							{
								item.Value = caption;
							}
						}
					}
					else
					{
						if (!string.IsNullOrEmpty(item.Precision))
						{
							double precision = 0d;
							// An unparsable precision returns from the whole method, so the
							// remaining items of the group are left unset.
							if (!double.TryParse(item.Precision, out precision))
							{
								return;
							}
							// Scaled display value: for example, a part of 1500 with precision
							// "0.01" gives 15.
							viewValue = partValue * precision;
						}
						else
						{
							viewValue = partValue;
						}
						SetDeviceValueToItem(item, viewValue.ToString(), partValue, errorItemDic);
					}
					// This reads one item past the current one; at the end of the list the loop stops.
					nextDeviceNo = (firstIndex + offset + 1 < ParameterItemList.Count)
						? ParameterItemList[firstIndex + offset + 1].DeviceNo : null;
					offset++;
				} while (deviceNo == nextDeviceNo);
				return;
			}

			// Single-item device with a precision: the scaled value is validated and stored, and
			// no candidate lookup follows.
			if (!string.IsNullOrEmpty(firstItem.Precision))
			{
				double precision = 0d;
				if (!double.TryParse(firstItem.Precision, out precision))
				{
					return;
				}
				viewValue = pair * precision;
				SetDeviceValueToItem(firstItem, viewValue.ToString(), pair, errorItemDic);
				return;
			}

			if (firstItem.ValueType == "hex")
			{
				// For example, 255 becomes "FF". `Value` is assigned before validation, so it
				// keeps the hex text even when `SetDeviceValueToItem` records an error.
				string hexValue = pair.ToString("X");
				if (firstItem.Value != hexValue)
				{
					firstItem.Value = hexValue;
					SetDeviceValueToItem(firstItem, hexValue, pair, errorItemDic);
				}
			}
			else if (firstItem.CandidatePairDic.Count == 0)
			{
				SetDeviceValueToItem(firstItem, pair.ToString(), pair, errorItemDic);
			}

			// Candidate captions are applied after the steps above, so they override the text set
			// there whenever candidates exist.
			if (firstItem.CandidatePairDic.Count != 0)
			{
				if (firstItem.SignalLogicBoundary != 0)
				{
					firstItem.SetSignalLogic(pair);
				}
				if (pair >= firstItem.SignalLogicBoundary && firstItem.SignalLogicBoundary != 0)
				{
					firstItem.Value = GetCoiceItem(firstItem, pair - firstItem.SignalLogicBoundary, errorItemDic) + "*";
					return;
				}
				caption = GetCoiceItem(firstItem, pair, errorItemDic);
				if (caption != "")
				{
					firstItem.Value = caption;
				}
			}
		}

		/// <summary>
		/// 選択肢の表示文字列を取得します。取得できない場合はエラー一覧へ追加します。
		/// </summary>
		private string GetCoiceItem(ParameterSettingDataSet.DataGridItem item, int value, Dictionary<ParameterSettingDataSet.DataGridItem, string> errorItemDic)
		{
			// Returns "" when no caption matches. Adding the same item to `errorItemDic` a second
			// time throws `ArgumentException`, which in `Paradiffini` ends up in its catch.
			string result = "";
			string caption = string.Empty;
			if (item.GetCandidateCaption(value, out caption, null, -1) == StringManipulations.CandidateResults.Success)
			{
				result = caption;
			}
			else
			{
				errorItemDic.Add(item, value.ToString());
			}
			return result;
		}

		/// <summary>
		/// 値を項目へ設定します。範囲外の場合はエラー一覧へ追加します。
		/// </summary>
		private static void SetDeviceValueToItem(ParameterSettingDataSet.DataGridItem item, string value, int deviceValue, Dictionary<ParameterSettingDataSet.DataGridItem, string> errorItemDic)
		{
			// Only valid text is stored; otherwise the raw device value is recorded against the
			// item and its display is unchanged.
			if (item.GetValueStatus(value) == ParameterSettingDataSet.DataGridItem.ValueStatuses.Valid)
			{
				item.Value = value;
				return;
			}
			errorItemDic.Add(item, deviceValue.ToString());
		}

		/// <summary>
		/// 一番最初のスタート前のパラメータ取得
		/// </summary>
		private void Paradiffiniwindow()
		{
			// Requires `Paradiffini` to have run, because it reads `ReadP161_2` and
			// `StartAdjustdataSet`.
			List<string[]> errordata = new List<string[]>();
			if (StartAdjustdataSet == null)
			{
				return;
			}

			for (int i = 0; i < StartAdjustdataSet.DataGridViewList.Count; i++)
			{
				// Rows hidden as key or hidden parameters are skipped. A row is listed when its
				// current value differs from its initial value.
				if ((StartAdjustdataSet.DataGridViewList[i].Hidden != ParameterKey) && (StartAdjustdataSet.DataGridViewList[i].Hidden != ParameterHyde) && (StartAdjustdataSet.DataGridViewList[i].Value != StartAdjustdataSet.DataGridViewList[i].InitValue))
				{
					if (StartAdjustdataSet.DataGridViewList[i].RefUnit != "")
					{
						StartAdjustdataSet.DataGridViewList[i].ViewUnit = StartAdjustdataSet.DataGridViewList[i].Unit.Split('|')[ReadP161_2];
					}
					// Row layout: parameter number, name, current value, initial value, unit.
					string[] errortemp = new string[] {
						StartAdjustdataSet.DataGridViewList[i].ParameterNo,
						StartAdjustdataSet.DataGridViewList[i].Name,
						StartAdjustdataSet.DataGridViewList[i].Value,
						StartAdjustdataSet.DataGridViewList[i].InitValue,
						StartAdjustdataSet.DataGridViewList[i].ViewUnit
					};
					errordata.Add(errortemp);
				}
			}
			if (errordata.Count != 0)
			{
				ParadiffiniWindowExecute(errordata);
			}
			else
			{//差異なし
				NiEATlog = "ParadiffiniwindowBLANK";
				ShowTaskModalMessage(COMPARE_NO_DIFFERENCE_DIALOGTEXT, SOFTWARE_NAME, MessageBoxButton.OK, MessageBoxImage.Information);
			}
		}
		/// <summary>
		/// スタート前と後のパラメータチェック
		/// </summary>
		private void Paradiff()
		{
			// `DiffParaindexList` holds row indexes that must be valid in both the start and the
			// end data sets.
			if (DiffParaindexList.Count == 0)
			{
				NiEATlog = "ParadiffBLANK";
				ShowTaskModalMessage(WIZARD_PARA_NO_DIFF, SOFTWARE_NAME, MessageBoxButton.OK, MessageBoxImage.Information);
				return;
			}

			List<string[]> errordata = new List<string[]>();
			foreach (int index in DiffParaindexList)
			{
				// Row layout: parameter number, name, value before the run, value after the run,
				// and the unit taken from the start set.
				string[] errortemp = new string[] {
					StartAdjustdataSet.DataGridViewList[index].ParameterNo,
					StartAdjustdataSet.DataGridViewList[index].Name,
					StartAdjustdataSet.DataGridViewList[index].Value,
					EndAdjustdataSet.DataGridViewList[index].Value,
					StartAdjustdataSet.DataGridViewList[index].ViewUnit
				};
				errordata.Add(errortemp);
			}
			ParadiffWindowExecute(errordata);

		}

		/// <summary>
		/// 予兆診断履歴表示
		/// </summary>
		private void PredictiveLog()
		{
			// As with the other side windows, an open instance is activated instead of opening a
			// second one.
			ObdeLorPredictiveHistoryViewModel viewModel = ObdeLorPredictiveHistoryViewModel.Instance;
			if (viewModel != null)
			{
				viewModel.Activate();
				return;
			}
			OpenObdeLorPredictiveHistoryWindowRequest();
		}

		private void CheckPosition()
		{
			// This window is refused while `CheckMTONisON` reports true; the same check guards
			// `CollisionStop`.
			if (CheckMTONisON())
			{
				return;
			}
			var viewModel = ObdeLorCheckPositionViewModel.Instance;
			if (viewModel != null)
			{
				viewModel.Activate();
				return;
			}
			OpenObdeLorCheckPositionWindowRequest("");
		}

		private void CollisionStop()
		{
			if (CheckMTONisON())
			{
				return;
			}
			var viewModel = ObdeLorCollisionStopViewModel.Instance;
			if (viewModel != null)
			{
				viewModel.Activate();
				return;
			}

			OpenObdeLorCollisionStopWindowRequest();
		}
		/// <summary>
		/// [データコピー] ボタン押下
		/// </summary>
		private void DataCopy()
		{
			// The source zip is checked before the save dialog opens, so the user is not asked for
			// a target when there is nothing to copy.
			if (!File.Exists(nd.GetLogDirectory + ZipExtension))
			{
				NiEATlog = "DataCopy_Error";
				ShowTaskModalMessage_OK_Warning(WIZARD_SAVED_QUERY_DATA_FAIL);
				return;
			}

			string saveFile = FileSaveDialog();
			if (saveFile != null)
			{
				try
				{
					//クエリデータzipコピー
					File.Copy(nd.GetLogDirectory + ZipExtension, saveFile, true);
					NiEATlog = "DataCopy_Done";
					ShowTaskModalMessage(WIZARD_SAVED_QUERY_DATA, SOFTWARE_NAME, MessageBoxButton.OK, MessageBoxImage.Information);
				}
				catch
				{
					NiEATlog = "DataCopy_Error";
					ShowTaskModalMessage_OK_Warning(WIZARD_SAVED_QUERY_DATA_FAIL);
				}
			}
		}
		/// <summary>
		/// ファイル保存ダイヤログ表示
		/// </summary>
		string FileSaveDialog()
		{
			string saveFile = null;
			// The default name is the log date folder name with `WIZARD` removed, plus the query
			// data extension. `ShowFileDialog` replaces the Personal folder set here with any
			// stored directory.
			SaveFileDialog saveFileDialog = new SaveFileDialog
			{
				InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal),
				FileName = nd.LogDateFolderName.Replace(WIZARD, string.Empty) + QUERY_DATA_EXT,
				DefaultExt = QUERY_DATA_EXT,
				Filter = QUERY_DATA_FILE,
				RestoreDirectory = true
			};
			if (ShowFileDialog(saveFileDialog) == DialogResult.OK)
			{
				// The lower-cased extension must equal "." + `DefaultExt`. Otherwise an error box
				// is shown and null is returned.
				if (Path.GetExtension(saveFileDialog.FileName).ToLower() != string.Format(".{0}", saveFileDialog.DefaultExt))
				{
					MessageBox.Show(COMMON_DIALOG_ERROR_READ_XML, LanguageXmlSettings.SOFTWARE_NAME, MessageBoxButton.OK, MessageBoxImage.Error);
					return null;
				}
				saveFile = saveFileDialog.FileName;
				string SelectFileName = Path.GetFileName(saveFile);                                         //selectファイル
				// Strips the file name from the path, and the remaining directory is stored so the
				// next dialog opens there.
				string directoryFilePath = saveFile.Replace(SelectFileName, "");                            //selectファイルディレクトリ
				Settings.SetValue(CURRENT_DIRECTORY, directoryFilePath, true);
			}
			return saveFile;
		}

		/// <summary>
		/// ダイアログ返却
		/// </summary>
		protected DialogResult ShowFileDialog(System.Windows.Forms.FileDialog fd)
		{
			// A stored directory takes precedence over the `InitialDirectory` set by the caller.
			string value = Settings.GetValue(CURRENT_DIRECTORY).ToString();
			if (value != null)
			{
				fd.InitialDirectory = value;
				fd.RestoreDirectory = true;
			}
			return fd.ShowDialog();
		}

		/// <summary>
		/// 選択 全調整
		/// </summary>
		private void SelectAllAdjust()
		{
			// Each Select method sets the mode and every page flag, so switching modes never
			// leaves flags from the previous choice. Autotune 1 to 3 add the `ObdeLor` pages and
			// autotune 4 adds the AI pages in `MakeAdjustWindows`.
			NiEATlog = "SelectAllAdjust_Call";
			SelectedMode = tuneselect.AllAdjust;
			WizardTuneSetting = WIZARD_TUNE_SETTING;
			SettingUnitEnable = true;                                   //単位系設定使用 = 可
			SettingIOEnable = true;                                     //I/O設定使用 = 可
			SettingAutotune1Enable = true;
			SettingAutotune1EnableUI = true;
			SettingAutotune2Enable = true;
			SettingAutotune3Enable = true;
			SettingAutotune4Enable = true;
			SettingAutotune5Enable = false;                            //応答性向上パラメータ取得 = 不可
			SettingDataCopyEnable = false;
			PredictiveDataEnable = true;                               //予兆診断使用
			PredictiveDataCheckChangeEnable = true;                    //予兆診断 診断有無チェック 変更 可
		}

		/// <summary>
		/// 選択 初期化
		/// </summary>
		private void SelectInitialize()
		{
			// `WizardTuneSetting` is not assigned here, so it keeps the value from the previous
			// selection. With every autotune flag off, only the setup pages and `CommonResult`
			// follow the main page.
			NiEATlog = "SelectInitialize_Call";
			SelectedMode = tuneselect.InitSetting;
			SettingUnitEnable = true;                                   //単位系設定使用 = 可
			SettingIOEnable = true;                                     //I/O設定使用 = 可
			SettingAutotune1Enable = false;
			SettingAutotune1EnableUI = false;
			SettingAutotune2Enable = false;
			SettingAutotune3Enable = false;
			SettingAutotune4Enable = false;
			SettingAutotune5Enable = false;
			SettingDataCopyEnable = false;
			PredictiveDataEnable = false;                              //予兆診断使用
			PredictiveDataCheckChangeEnable = false;                   //予兆診断 診断有無チェック 変更 不可
		}

		/// <summary>
		/// 選択 ObdeLor-AIチューン
		/// </summary>
		private void SelectNiEATAI()
		{
			// Unit and I/O pages are off, so only the AI pages follow unless `Start` turns
			// autotune 4 off because there is no option board.
			NiEATlog = "SelectNiEATAI_Call";
			SelectedMode = tuneselect.ObdeLor_AI;
			WizardTuneSetting = WIZARD_AITUNE_SETTING;
			SettingUnitEnable = false;                                  //単位系設定使用 = 不可
			SettingIOEnable = false;                                    //I/O設定使用 = 不可
			SettingAutotune1Enable = false;
			SettingAutotune1EnableUI = true;
			SettingAutotune2Enable = false;
			SettingAutotune3Enable = false;
			SettingAutotune4Enable = true;
			SettingAutotune5Enable = true;                             //応答性向上パラメータ取得 = 可
			SettingDataCopyEnable = false;
			PredictiveDataEnable = true;                               //予兆診断使用
			PredictiveDataCheckChangeEnable = true;                    //予兆診断 診断有無チェック 変更 可
		}

		/// <summary>
		/// 選択 ObdeLor-AI試運転
		/// </summary>
		private void SelectObdeLor()
		{
			NiEATlog = "SelectObdeLor_Call";
			SelectedMode = tuneselect.ObdeLor;
			WizardTuneSetting = WIZARD_TUNE_SETTING;
			SettingUnitEnable = false;                                 //単位系設定使用 = 不可
			SettingIOEnable = false;                                   //I/O設定使用 = 不可
			SettingAutotune1Enable = true;
			SettingAutotune1EnableUI = true;
			SettingAutotune2Enable = true;
			SettingAutotune3Enable = true;
			SettingAutotune4Enable = false;
			SettingAutotune5Enable = false;
			SettingDataCopyEnable = false;
			PredictiveDataEnable = true;                               //予兆診断使用
			PredictiveDataCheckChangeEnable = true;                    //予兆診断 診断有無チェック 変更 可
		}

		/// <summary>
		/// 選択 Lite-YES
		/// </summary>
		private void SelectSimple()
		{
			NiEATlog = "SelectSimple_Call";
			// Of the autotune flags only 1 and 2 are on, which still adds the `ObdeLorSetting` and
			// `ObdeLorResult` pages.
			SelectedMode = tuneselect.Sweep_FrequencyResponse;
			WizardTuneSetting = WIZARD_TUNE_SETTING;
			SettingUnitEnable = false;                                  //単位系設定使用 = 不可
			SettingIOEnable = false;                                    //I/O設定使用 = 不可
			SettingAutotune1Enable = true;
			SettingAutotune1EnableUI = true;
			SettingAutotune2Enable = true;
			SettingAutotune3Enable = false;
			SettingAutotune4Enable = false;
			SettingAutotune5Enable = false;
			SettingDataCopyEnable = false;
			PredictiveDataEnable = true;                               //予兆診断使用
			PredictiveDataCheckChangeEnable = true;                    //予兆診断 診断有無チェック 変更 可
		}

		/// <summary>
		/// 選択 AUTOTUNE2
		/// </summary>
		private void SelectAutotune2()
		{
			NiEATlog = "SelectAutotune2_Call";
			// `FrequencyResponse` is one of the modes for which `Start` runs the inertia check
			// before building the pages.
			SelectedMode = tuneselect.FrequencyResponse;
			WizardTuneSetting = WIZARD_FILTER_TUNE_SETTING;
			SettingUnitEnable = false;                                 //単位系設定使用 = 不可
			SettingIOEnable = false;                                   //I/O設定使用 = 不可
			SettingAutotune1Enable = false;
			SettingAutotune1EnableUI = false;
			SettingAutotune2Enable = true;
			SettingAutotune3Enable = false;
			SettingAutotune4Enable = false;
			SettingAutotune5Enable = false;
			SettingDataCopyEnable = false;
			PredictiveDataEnable = true;                               //予兆診断使用
			PredictiveDataCheckChangeEnable = true;                    //予兆診断 診断有無チェック 変更 可
		}
	}
}
