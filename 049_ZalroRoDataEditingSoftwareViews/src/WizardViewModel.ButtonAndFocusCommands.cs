/*
 * Starts the tuning wizard, builds its ordered page list, and handles the wizard's button and
 * text-box focus commands. Start checks the USB device and serial number and runs the checks each
 * mode needs, then calls MakeAdjustWindows and Next. The Select* handlers set SelectedMode and the
 * Setting*Enable flags, and MakeAdjustWindows reads those flags later, so a mode must be selected
 * before Start builds the pages. LostFocus handlers parse text boxes and either restore the
 * matching pre* text or rewrite the value in a normalized format. GotFocus handlers fill the
 * explanation panel. NiEATlog is given a step tag at most branches.
 */
using Microsoft.Practices.Prism.Commands;
using ZalroRo.Application.Data;
using ZalroRo.Application.Usb;
using ZalroRo.Application.Xml;
using ZalroRo.Common.Config;
using ZalroRo.DataEditingSoftware.ViewModels;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;
namespace ZalroRo.DataEditingSoftware.Views
{
	public partial class WizardViewModel : ViewModelBase
	{
		/// <summary>
		/// Takes one of two paths based on WizardTabIndex. On tab 8, it checks the device, the
		/// communication mode and the serial number, and calls SwitchStartInterrupt only if the
		/// serial number still matches. On any other tab, it reads the serial number, runs the
		/// mode-dependent checks, then builds the page list and moves to the first page. Every
		/// failed check returns early, and only some of them show a message.
		/// </summary>
		private void Start()
		{
			NiEATlog = "Start";
			if (WizardTabIndex == 8)
			{
				NiEATlog = "AutoTunings";
				if (usb == null || !usb.CheckDevice())
				{
					NiEATlog = "USBError";
					base.ShowTaskModalMessage(USB_OPEN_ERROR, VPH_COMMON_DIALOGTITLE, MessageBoxButton.OK, MessageBoxImage.Hand);
				}
				else
				{
					NiEATlog = this.GetIOStatus();
					// Only switch types other than HA and HC get this check. They read the word at
					// 224 from devh. A read that throws is reported as a USB error, and a value of
					// exactly 1 stops with the communication-restriction message.
					if (SwitchType != "HA" && SwitchType != "HC")
					{
						int dataLength = 0;
						try
						{
							dataLength = usb.ReadWordData(Usb.DeviceTypes.devh, 224, Usb.AccessModeCheck.RomType);
						}
						catch
						{
							NiEATlog = "NetCheckUSBError";
							base.ShowTaskModalMessage(USB_OPEN_ERROR, VPH_COMMON_DIALOGTITLE, MessageBoxButton.OK, MessageBoxImage.Hand);
							return;
						}
						if (dataLength == 1)
						{
							NiEATlog = "CommunicationModeError";
							base.ShowTaskModalMessage(LanguageXmlSettings.getValue("commonCommunicationFunctionRestrictionMessage"), VPH_COMMON_DIALOGTITLE, MessageBoxButton.OK, MessageBoxImage.Hand);
							return;
						}
					}
					// Compares the device against the HighSerial and LowSerial values that
					// GetSerialNum stored on the main-selection path. On a mismatch,
					// CheckSerialNum has already shown its message, so nothing more happens here.
					if (this.CheckSerialNum())
					{
						SwitchStartInterrupt();
						return;
					}
				}
			}
			else
			{
				NiEATlog = "MainSelect";
				if (usb == null || !usb.CheckDevice())
				{
					NiEATlog = "USBError";
					base.ShowTaskModalMessage(USB_OPEN_ERROR, VPH_COMMON_DIALOGTITLE, MessageBoxButton.OK, MessageBoxImage.Hand);
					return;
				}
				// A failed serial read only sets the log tag, with no message, and nothing else
				// runs for this call.
				if (!this.GetSerialNum())
				{
					NiEATlog = "GetSerialNumError";
				}
				else
				{
					// The special-parameter check applies only to All, FrequencyResponse,
					// Positioning and Sweep_FrequencyResponse. A failure returns without a
					// message.
					if ((SelectedMode == tuneselect.All || SelectedMode == tuneselect.FrequencyResponse || SelectedMode == tuneselect.Positioning || SelectedMode == tuneselect.Sweep_FrequencyResponse) && !this.CheckSpecialParaSetting())
					{
						NiEATlog = "CheckSpecialParaSetting Fail";
						return;
					}
					// When checkMTONisON returns true, the start is abandoned and only the log tag
					// is set.
					if (checkMTONisON())
					{
						NiEATlog = "checkMTONisON Fail";
					}
					else
					{
						// Data mode and the mode with numeric value 0 skip the ROM version,
						// inertia and P523 checks and go straight to building the pages.
						if (SelectedMode != tuneselect.Data && (int)SelectedMode != 0)
						{
							// CheckRomVer result codes: 2 is reported as a USB error, 1 as
							// unsupported, and any other value continues.
							int num = this.CheckRomVer();
							if (num == 2)
							{
								NiEATlog = "CheckRomVerUSBError";
								base.ShowTaskModalMessage(USB_OPEN_ERROR, VPH_COMMON_DIALOGTITLE, MessageBoxButton.OK, MessageBoxImage.Hand);
								return;
							}
							if (num == 1)
							{
								NiEATlog = "CheckRomVerUNSUPPORTED";
								base.ShowTaskModalMessage(MESSAGE_UNSUPPORTED_ERROR, VPH_COMMON_DIALOGTITLE, MessageBoxButton.OK, MessageBoxImage.Hand);
								return;
							}
							if (SelectedMode == tuneselect.Positioning || SelectedMode == tuneselect.FrequencyResponse)
							{
								// checkInertiasetting returns 0 to continue. A result of 2 shows
								// the USB error, and any other nonzero value stops with only a log
								// tag.
								num = this.checkInertiasetting();
								if (num != 0)
								{
									if (num == 2)
									{
										NiEATlog = "checkInertiasettingUSBError";
										base.ShowTaskModalMessage(USB_OPEN_ERROR, VPH_COMMON_DIALOGTITLE, MessageBoxButton.OK, MessageBoxImage.Hand);
									}
									else
									{
										NiEATlog = "checkInertiasettingError";
									}
									return;
								}
							}
							// For AllAdjust, All and Positioning, a negative long read at
							// P523Devicenum stops the start. The message names P523 by its
							// language label.
							if (SelectedMode == tuneselect.AllAdjust || SelectedMode == tuneselect.All || SelectedMode == tuneselect.Positioning)
							{
								int dataLength2 = -1;
								try
								{
									dataLength2 = usb.ReadLongData(Usb.DeviceTypes.dev, P523Devicenum, Usb.AccessModeCheck.RomType);
								}
								catch
								{
									NiEATlog = "checkInertiasettingUSBError";
									base.ShowTaskModalMessage(USB_OPEN_ERROR, VPH_COMMON_DIALOGTITLE, MessageBoxButton.OK, MessageBoxImage.Hand);
									return;
								}
								if (dataLength2 < 0)
								{
									NiEATlog = "WizardIndirectSettingError";
									string value = LanguageXmlSettings.getValue("WizardIndirectSetting");
									value = value + "\r\nP523:" + LanguageXmlSettings.getValue("settings.HA_name_P523");
									base.ShowTaskModalMessage(value, VPH_COMMON_DIALOGTITLE, MessageBoxButton.OK, MessageBoxImage.Hand);
									return;
								}
							}
						}
						// The page list must exist before Next runs. processNo is reset to 0 so
						// that Next starts from the first entry of the newly built AdjustWindows.
						MakeAdjustWindows();
						StepBackVisibility = true;
						processNo = 0;
						Next();
					}
				}
			}
		}

		/// <summary>
		/// Reads the long values at 14200 and 14202 and stores them as strings for CheckSerialNum
		/// to compare later. If the second read throws, HighSerial has already been replaced and
		/// false is returned.
		/// </summary>
		private bool GetSerialNum()
		{
			try
			{
				HighSerial = usb.ReadLongData(Usb.DeviceTypes.dev, 14200, Usb.AccessModeCheck.RomType).ToString();
				LowSerial = usb.ReadLongData(Usb.DeviceTypes.dev, 14202, Usb.AccessModeCheck.RomType).ToString();
			}
			catch
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Reads the same two addresses again and compares them as strings with the stored values.
		/// The second address is read only when the high part matches. Any mismatch shows
		/// WIZARD_SN_MISMATCH and returns false.
		/// </summary>
		private bool CheckSerialNum()
		{
			try
			{
				string str = usb.ReadLongData(Usb.DeviceTypes.dev, 14200, Usb.AccessModeCheck.RomType).ToString();
				if (HighSerial == str)
				{
					string str2 = usb.ReadLongData(Usb.DeviceTypes.dev, 14202, Usb.AccessModeCheck.RomType).ToString();
					if (LowSerial == str2)
					{
						return true;
					}
				}
				base.ShowTaskModalMessage(WIZARD_SN_MISMATCH, VPH_COMMON_DIALOGTITLE, MessageBoxButton.OK, MessageBoxImage.Hand);
				NiEATlog = "SerialNumMISMATCH";
			}
			catch
			{
				// On a read failure, the USB error message is shown when the current page is
				// DataCopy_SEL or the page after it is not Result. Otherwise only the log tag is
				// set.
				if (AdjustWindows[processNo] == tabselect.DataCopy_SEL || AdjustWindows[processNo + 1] != tabselect.Result)
				{
					base.ShowTaskModalMessage(USB_OPEN_ERROR, VPH_COMMON_DIALOGTITLE, MessageBoxButton.OK, MessageBoxImage.Hand);
				}
				NiEATlog = "SerialNumUSBError";
			}
			return false;
		}

		/// <summary>
		/// Rebuilds the page sequence from the mode flags. AdjustWindows gets the pages in display
		/// order. AdjustWindowsVisibility is indexed by a fixed slot per page kind, set to 110.0
		/// for each included page and 0.0 for the rest, whatever the page's position in the list.
		/// Example: switch type HA after SelectAllAdjust, with the special, pulse-input and
		/// pulse-output flags false, gives MainSelect, UnitSetting, IOsetting, AutoTunings, Result
		/// and CommonResult, and fills slots 0, 3, 7, 8, 9 and 10.
		/// </summary>
		private void MakeAdjustWindows()
		{
			bool flag = false;
			AdjustWindows.Clear();
			for (int i = 0; i < AdjustWindowsVisibility.Count(); i++)
			{
				AdjustWindowsVisibility[i] = 0.0;
			}
			// flag is true for switch types other than HA and HC. It adds the Networkchange page
			// and selects UnitSettingHB_HD_HE (slot 4) instead of UnitSetting (slot 3).
			if (SwitchType != "HA" && SwitchType != "HC")
			{
				flag = true;
			}
			AdjustWindows.Add(tabselect.MainSelect);
			AdjustWindowsVisibility[0] = 110.0;
			if (!SettingDataCopyEnable)
			{
				if (flag)
				{
					AdjustWindows.Add(tabselect.Networkchange);
					AdjustWindowsVisibility[1] = 110.0;
				}
				// The special-parameter, pulse-input and pulse-output pages are added only when
				// SelectedMode's numeric value is 0 or greater than 4, as well as their own enable
				// flag.
				if (SpecialModeEnable && ((int)SelectedMode == 0 || (int)SelectedMode > 4))
				{
					AdjustWindows.Add(tabselect.SpecialParameter);
					AdjustWindowsVisibility[2] = 110.0;
				}
				if (SettingUnitEnable)
				{
					if (flag)
					{
						AdjustWindows.Add(tabselect.UnitSettingHB_HD_HE);
						AdjustWindowsVisibility[4] = 110.0;
					}
					else
					{
						AdjustWindows.Add(tabselect.UnitSetting);
						AdjustWindowsVisibility[3] = 110.0;
					}
				}
				if (PulseInputEnable && ((int)SelectedMode == 0 || (int)SelectedMode > 4))
				{
					AdjustWindows.Add(tabselect.PulseInput);
					AdjustWindowsVisibility[5] = 110.0;
				}
				if (PulseOutputEnable && ((int)SelectedMode == 0 || (int)SelectedMode > 4))
				{
					AdjustWindows.Add(tabselect.PulseOutput);
					AdjustWindowsVisibility[6] = 110.0;
				}
				if (SettingIOEnable)
				{
					AdjustWindows.Add(tabselect.IOsetting);
					AdjustWindowsVisibility[7] = 110.0;
				}
				// On this path CommonResult is the last page in both branches. AutoTunings and
				// Result appear only when at least one autotune flag is set.
				if (SettingAutotune1Enable || SettingAutotune2Enable || SettingAutotune3Enable)
				{
					AdjustWindows.Add(tabselect.AutoTunings);
					AdjustWindowsVisibility[8] = 110.0;
					AdjustWindows.Add(tabselect.Result);
					AdjustWindowsVisibility[9] = 110.0;
					AdjustWindows.Add(tabselect.CommonResult);
					AdjustWindowsVisibility[10] = 110.0;
				}
				else
				{
					AdjustWindows.Add(tabselect.CommonResult);
					AdjustWindowsVisibility[10] = 110.0;
				}
			}
			else
			{
				// The data-copy path yields only MainSelect, DataCopy_Gain and DataCopy_SEL, and
				// reuses slots 1 and 2.
				AdjustWindows.Add(tabselect.DataCopy_Gain);
				AdjustWindowsVisibility[1] = 110.0;
				AdjustWindows.Add(tabselect.DataCopy_SEL);
				AdjustWindowsVisibility[2] = 110.0;
			}
			// The element writes above are followed by a single change notification for the whole
			// property, so bindings read the slots again.
			RaisePropertyChanged(() => AdjustWindowsVisibility);
		}

		/// <summary>
		/// Created on first get and cached in the backing field, so every binding receives the same
		/// instance. The other command properties below follow the same pattern.
		/// </summary>
		public ICommand ButtonParadiffCommand
		{
			get
			{
				if (ButtonParadiffCommand_ == null)
				{
					ButtonParadiffCommand_ = new DelegateCommand(Paradiff);
				}
				return ButtonParadiffCommand_;
			}
		}

		/// <summary>
		/// Pairs the start and end parameter sets by list index and collects a row of parameter
		/// number, name, start value, end value and unit for each changed entry, skipping R1208,
		/// R1212 and R1214. Indexing the end list with the start list's index requires the two
		/// lists to have matching order and length.
		/// </summary>
		private void Paradiff()
		{
			List<string[]> list = new List<string[]>();
			// If either set is missing, the method returns silently with no message.
			if (StartAdjustdataSet == null || EndAdjustdataSet == null)
			{
				return;
			}
			// When both references point to the same set, no rows are collected and the "no
			// difference" message is shown.
			if (StartAdjustdataSet != EndAdjustdataSet)
			{
				for (int i = 0; i < StartAdjustdataSet.DataGridViewList.Count; i++)
				{
					if (StartAdjustdataSet.DataGridViewList[i].Value != EndAdjustdataSet.DataGridViewList[i].Value && !(StartAdjustdataSet.DataGridViewList[i].DeviceNo == "R1208") && !(StartAdjustdataSet.DataGridViewList[i].DeviceNo == "R1212") && !(StartAdjustdataSet.DataGridViewList[i].DeviceNo == "R1214"))
					{
						string[] item = new string[5]
						{
							StartAdjustdataSet.DataGridViewList[i].ParameterNo,
							StartAdjustdataSet.DataGridViewList[i].Name,
							StartAdjustdataSet.DataGridViewList[i].Value,
							EndAdjustdataSet.DataGridViewList[i].Value,
							StartAdjustdataSet.DataGridViewList[i].ViewUnit
						};
						list.Add(item);
					}
				}
			}
			if (list.Count != 0)
			{
				NiEATlog = "Paradiff Open";
				ParadiffWindowExecute(list);
			}
			else
			{
				NiEATlog = "Paradiff NoData DontOpen";
				base.ShowTaskModalMessage(LanguageXmlSettings.getValue("WizardParaNodiff"), VPH_COMMON_DIALOGTITLE, MessageBoxButton.OK, MessageBoxImage.Asterisk);
			}
		}

		public ICommand ButtonAdjustGraphCommand
		{
			get
			{
				if (ButtonAdjustGraphCommand_ == null)
				{
					ButtonAdjustGraphCommand_ = new DelegateCommand(AdjustGraph);
				}
				return ButtonAdjustGraphCommand_;
			}
		}

		public ICommand ButtonDataCopyCommand
		{
			get
			{
				if (ButtonDataCopyCommand_ == null)
				{
					ButtonDataCopyCommand_ = new DelegateCommand(DataCopy);
				}
				return ButtonDataCopyCommand_;
			}
		}

		/// <summary>
		/// Copies the zip named after the log directory to a path the user chooses. A missing zip
		/// shows the failure message before any dialog opens. Cancelling the dialog returns null,
		/// and then nothing is shown.
		/// </summary>
		private void DataCopy()
		{
			ObdeLorData instance = ObdeLorData.Instance;
			if (!File.Exists(instance.GetLogDirectory + ".zip"))
			{
				NiEATlog = "DataCopy NotExist Data";
				base.ShowTaskModalMessage(LanguageXmlSettings.getValue("WizardSavedQueryDataFail"), VPH_COMMON_DIALOGTITLE, MessageBoxButton.OK, MessageBoxImage.Exclamation);
				return;
			}
			string text = fileSaveDialog();
			if (text != null)
			{
				try
				{
					// overwrite is true, so an existing file at the chosen path is replaced. Any
					// exception from the copy shows the failure message.
					File.Copy(instance.GetLogDirectory + ".zip", text, overwrite: true);
					NiEATlog = "DataCopy Done";
					base.ShowTaskModalMessage(LanguageXmlSettings.getValue("WizardSavedQueryData"), VPH_COMMON_DIALOGTITLE, MessageBoxButton.OK, MessageBoxImage.Asterisk);
				}
				catch
				{
					NiEATlog = "DataCopy Fail";
					base.ShowTaskModalMessage(LanguageXmlSettings.getValue("WizardSavedQueryDataFail"), VPH_COMMON_DIALOGTITLE, MessageBoxButton.OK, MessageBoxImage.Exclamation);
				}
			}
		}

		/// <summary>
		/// Suggests LogDateFolderName plus QUERY_DATA_EXT in the Personal folder, but
		/// showFileDialog replaces the folder with the stored "currentdirectory" setting when one
		/// exists. On OK, the chosen folder is saved back. For example, C:\data\log.zip is split
		/// into log.zip and C:\data\, and C:\data\ is stored. Returns null when the dialog is not
		/// confirmed.
		/// </summary>
		private string fileSaveDialog()
		{
			string result = null;
			string text = "";
			string text2 = "";
			ObdeLorData instance = ObdeLorData.Instance;
			System.Windows.Forms.SaveFileDialog saveFileDialog = new System.Windows.Forms.SaveFileDialog();
			saveFileDialog.InitialDirectory = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
			saveFileDialog.FileName = instance.LogDateFolderName + QUERY_DATA_EXT;
			saveFileDialog.DefaultExt = QUERY_DATA_EXT;
			saveFileDialog.Filter = QUERY_DATA_FILE;
			saveFileDialog.RestoreDirectory = true;
			if (showFileDialog(saveFileDialog) == System.Windows.Forms.DialogResult.OK)
			{
				result = saveFileDialog.FileName;
				text = Path.GetFileName(result);
				text2 = result.Replace(text, "");
				Settings.SetValue("currentdirectory", text2, true);
			}
			return result;
		}

		/// <summary>
		/// Applies the last-used directory, if the setting holds one, before showing the given
		/// dialog, and returns the dialog's result unchanged.
		/// </summary>
		protected System.Windows.Forms.DialogResult showFileDialog(System.Windows.Forms.FileDialog fd)
		{
			string currentText = Settings.GetValue("currentdirectory")?.ToString();
			if (currentText != null)
			{
				fd.InitialDirectory = currentText;
				fd.RestoreDirectory = true;
			}
			return fd.ShowDialog();
		}

		public ICommand SelectAllAdjustCommand
		{
			get
			{
				if (SelectAllAdjustCommand_ == null)
				{
					SelectAllAdjustCommand_ = new DelegateCommand(SelectAllAdjust);
				}
				return SelectAllAdjustCommand_;
			}
		}

		/// <summary>
		/// Each Select* handler sets SelectedMode and the enable flags that MakeAdjustWindows
		/// reads. This one enables the unit, IO and all three autotune pages. WizardTuneSetting is
		/// set here and in SelectAllAutotune, SelectAutotune2 and SelectAutotune3.
		/// SelectInitialize, SelectAutotune1 and SelectData leave its previous value.
		/// </summary>
		private void SelectAllAdjust()
		{
			NiEATlog = "SelectAllAdjust";
			SelectedMode = tuneselect.AllAdjust;
			WizardTuneSetting = WIZARD_TUNE_SETTING;
			SettingUnitEnable = true;
			SettingIOEnable = true;
			SettingAutotune1Enable = true;
			SettingAutotune2Enable = true;
			SettingAutotune3Enable = true;
			SettingDataCopyEnable = false;
			SettingDataCopyEnable = false;
		}

		public ICommand SelectInitializeCommand
		{
			get
			{
				if (SelectInitializeCommand_ == null)
				{
					SelectInitializeCommand_ = new DelegateCommand(SelectInitialize);
				}
				return SelectInitializeCommand_;
			}
		}

		/// <summary>
		/// Initial-settings mode shows the unit and IO pages without any autotune pages.
		/// </summary>
		private void SelectInitialize()
		{
			NiEATlog = "SelectInitialize";
			SelectedMode = tuneselect.InitSetting;
			SettingUnitEnable = true;
			SettingIOEnable = true;
			SettingAutotune1Enable = false;
			SettingAutotune2Enable = false;
			SettingAutotune3Enable = false;
			SettingDataCopyEnable = false;
		}

		public ICommand SelectAllAutotuneCommand
		{
			get
			{
				if (SelectAllAutotuneCommand_ == null)
				{
					SelectAllAutotuneCommand_ = new DelegateCommand(SelectAllAutotune);
				}
				return SelectAllAutotuneCommand_;
			}
		}

		private void SelectAllAutotune()
		{
			NiEATlog = "SelectAllAutotune";
			SelectedMode = tuneselect.All;
			WizardTuneSetting = WIZARD_TUNE_SETTING;
			SettingUnitEnable = false;
			SettingIOEnable = false;
			SettingAutotune1Enable = true;
			SettingAutotune2Enable = true;
			SettingAutotune3Enable = true;
			SettingDataCopyEnable = false;
		}

		public ICommand SelectAutotune1Command
		{
			get
			{
				if (SelectAutotune1Command_ == null)
				{
					SelectAutotune1Command_ = new DelegateCommand(SelectAutotune1);
				}
				return SelectAutotune1Command_;
			}
		}

		/// <summary>
		/// Sweep_FrequencyResponse enables the first two autotune flags. Since any autotune flag
		/// adds AutoTunings, Result and CommonResult, the page list is the same as for any other
		/// autotune selection without unit or IO pages.
		/// </summary>
		private void SelectAutotune1()
		{
			NiEATlog = "SelectAutotune1";
			SelectedMode = tuneselect.Sweep_FrequencyResponse;
			SettingUnitEnable = false;
			SettingIOEnable = false;
			SettingAutotune1Enable = true;
			SettingAutotune2Enable = true;
			SettingAutotune3Enable = false;
			SettingDataCopyEnable = false;
		}

		public ICommand SelectAutotune2Command
		{
			get
			{
				if (SelectAutotune2Command_ == null)
				{
					SelectAutotune2Command_ = new DelegateCommand(SelectAutotune2);
				}
				return SelectAutotune2Command_;
			}
		}

		private void SelectAutotune2()
		{
			NiEATlog = "SelectAutotune2";
			SelectedMode = tuneselect.FrequencyResponse;
			WizardTuneSetting = WIZARD_FILTER_TUNE_SETTING;
			SettingUnitEnable = false;
			SettingIOEnable = false;
			SettingAutotune1Enable = false;
			SettingAutotune2Enable = true;
			SettingAutotune3Enable = false;
			SettingDataCopyEnable = false;
		}

		public ICommand SelectAutotune3Command
		{
			get
			{
				if (SelectAutotune3Command_ == null)
				{
					SelectAutotune3Command_ = new DelegateCommand(SelectAutotune3);
				}
				return SelectAutotune3Command_;
			}
		}

		private void SelectAutotune3()
		{
			NiEATlog = "SelectAutotune3";
			SelectedMode = tuneselect.Positioning;
			WizardTuneSetting = WIZARD_POS_TUNE_SETTING;
			SettingUnitEnable = false;
			SettingIOEnable = false;
			SettingAutotune1Enable = false;
			SettingAutotune2Enable = false;
			SettingAutotune3Enable = true;
			SettingDataCopyEnable = false;
		}

		public ICommand SelectDataCommand
		{
			get
			{
				if (SelectDataCommand_ == null)
				{
					SelectDataCommand_ = new DelegateCommand(SelectData);
				}
				return SelectDataCommand_;
			}
		}

		/// <summary>
		/// Setting SettingDataCopyEnable makes MakeAdjustWindows take its data-copy path, which
		/// ignores every other flag.
		/// </summary>
		private void SelectData()
		{
			NiEATlog = "SelectData";
			SelectedMode = tuneselect.Data;
			SettingUnitEnable = false;
			SettingIOEnable = false;
			SettingAutotune1Enable = false;
			SettingAutotune2Enable = false;
			SettingAutotune3Enable = false;
			SettingDataCopyEnable = true;
		}

		public ICommand LostFocusmachinemoveCommand
		{
			get
			{
				if (LostFocusmachinemoveCommand_ == null)
				{
					LostFocusmachinemoveCommand_ = new DelegateCommand(LostFocusmachinemove);
				}
				return LostFocusmachinemoveCommand_;
			}
		}

		/// <summary>
		/// Restores premachinemoveText if the text is not a number. The digit count is
		/// |log10(CommandUnit)|, so CommandUnit 0.001 gives "f3". The value is formatted to that
		/// many places with the point removed, then parsed as an int, so the value must fit in an
		/// int and be non-negative when scaled to command units. Example: 12.5 gives "12.500", then
		/// 12500, which is accepted. -1 gives -1000, so the previous value is restored and
		/// reformatted.
		/// </summary>
		private void LostFocusmachinemove()
		{
			double result = 0.0;
			if (!double.TryParse(machinemoveTextBox, out result))
			{
				machinemoveTextBox = premachinemoveText;
				return;
			}
			string format = "f" + Math.Abs(Math.Log10(CommandUnit));
			string s = result.ToString(format).Replace(".", "");
			int result2 = 0;
			if (!int.TryParse(s, out result2))
			{
				machinemoveTextBox = double.Parse(premachinemoveText).ToString(format);
			}
			else if (result2 < 0)
			{
				machinemoveTextBox = double.Parse(premachinemoveText).ToString(format);
			}
			else
			{
				machinemoveTextBox = result.ToString(format);
			}
		}

		public ICommand LostFocuspositionrangeCommand
		{
			get
			{
				if (LostFocuspositionrangeCommand_ == null)
				{
					LostFocuspositionrangeCommand_ = new DelegateCommand(LostFocuspositionrange);
				}
				return LostFocuspositionrangeCommand_;
			}
		}

		/// <summary>
		/// Same parse, format and int-range check as LostFocusmachinemove, except that negative
		/// values are kept.
		/// </summary>
		private void LostFocuspositionrange()
		{
			double result = 0.0;
			if (!double.TryParse(positionrangeTextBox, out result))
			{
				positionrangeTextBox = prepositionrangeText;
				return;
			}
			string format = "f" + Math.Abs(Math.Log10(CommandUnit));
			string s = result.ToString(format).Replace(".", "");
			int result2 = 0;
			if (!int.TryParse(s, out result2))
			{
				positionrangeTextBox = double.Parse(prepositionrangeText).ToString(format);
			}
			else
			{
				positionrangeTextBox = result.ToString(format);
			}
		}

		public ICommand LostFocuspositionrangeswitchCommand
		{
			get
			{
				if (LostFocuspositionrangeswitchCommand_ == null)
				{
					LostFocuspositionrangeswitchCommand_ = new DelegateCommand(LostFocuspositionrangeswitch);
				}
				return LostFocuspositionrangeswitchCommand_;
			}
		}

		/// <summary>
		/// Same rules as LostFocuspositionrange: the text must parse, the scaled value must fit in
		/// an int, and negative values are allowed.
		/// </summary>
		private void LostFocuspositionrangeswitch()
		{
			double result = 0.0;
			if (!double.TryParse(positionrangeswitchTextBox, out result))
			{
				positionrangeswitchTextBox = prepositionrangeswitchText;
				return;
			}
			string format = "f" + Math.Abs(Math.Log10(CommandUnit));
			string s = result.ToString(format).Replace(".", "");
			int result2 = 0;
			if (!int.TryParse(s, out result2))
			{
				positionrangeswitchTextBox = double.Parse(prepositionrangeswitchText).ToString(format);
			}
			else
			{
				positionrangeswitchTextBox = result.ToString(format);
			}
		}

		public ICommand LostFocusnumeratorCommand
		{
			get
			{
				if (LostFocusnumeratorCommand_ == null)
				{
					LostFocusnumeratorCommand_ = new DelegateCommand(LostFocusnumerator);
				}
				return LostFocusnumeratorCommand_;
			}
		}

		/// <summary>
		/// Accepts only integers from 1 to max99999999 inclusive, and restores prenumeratorText
		/// otherwise. Accepted text is rewritten in plain form, so "+007" becomes "7".
		/// </summary>
		private void LostFocusnumerator()
		{
			int result = 0;
			if (!int.TryParse(numeratorTextBox, out result))
			{
				numeratorTextBox = prenumeratorText;
			}
			else if (result < 1 || result > max99999999)
			{
				numeratorTextBox = prenumeratorText;
			}
			else
			{
				numeratorTextBox = result.ToString("f0");
			}
		}

		public ICommand LostFocusdenominatorCommand
		{
			get
			{
				if (LostFocusdenominatorCommand_ == null)
				{
					LostFocusdenominatorCommand_ = new DelegateCommand(LostFocusdenominator);
				}
				return LostFocusdenominatorCommand_;
			}
		}

		/// <summary>
		/// Same range and rewrite rules as LostFocusnumerator, applied to the denominator box.
		/// </summary>
		private void LostFocusdenominator()
		{
			int result = 0;
			if (!int.TryParse(denominatorTextBox, out result))
			{
				denominatorTextBox = predenominatorText;
			}
			else if (result < 1 || result > max99999999)
			{
				denominatorTextBox = predenominatorText;
			}
			else
			{
				denominatorTextBox = result.ToString("f0");
			}
		}

		public ICommand GotFocusDirectionCommand
		{
			get
			{
				if (GotFocusDirectionCommand_ == null)
				{
					GotFocusDirectionCommand_ = new DelegateCommand(GotFocusDirection);
				}
				return GotFocusDirectionCommand_;
			}
		}

		/// <summary>
		/// Fills the explanation panel's title and body from language keys. The other GotFocus
		/// handlers differ only in the keys they use.
		/// </summary>
		private void GotFocusDirection()
		{
			ExplainSettingTitleTextBlock = LanguageXmlSettings.getValue("testOperationDirectionofOperation");
			ExplainSettingTextBlock = LanguageXmlSettings.getValue("WizardExplainDirection");
		}

		public ICommand GotFocusDistanceCommand
		{
			get
			{
				if (GotFocusDistanceCommand_ == null)
				{
					GotFocusDistanceCommand_ = new DelegateCommand(GotFocusDistance);
				}
				return GotFocusDistanceCommand_;
			}
		}

		private void GotFocusDistance()
		{
			ExplainSettingTitleTextBlock = LanguageXmlSettings.getValue("ObdeLorPositioningAmount");
			ExplainSettingTextBlock = LanguageXmlSettings.getValue("WizardExplainDistance");
		}

		public ICommand LostFocusDistanceNumCommand
		{
			get
			{
				if (LostFocusDistanceNumCommand_ == null)
				{
					LostFocusDistanceNumCommand_ = new DelegateCommand(LostFocusDistanceNum);
				}
				return LostFocusDistanceNumCommand_;
			}
		}

		/// <summary>
		/// Clamps the distance. The lower bound is compared in command units through
		/// CommandUnitInv, and the upper bound in display units. Example: with CommandUnit 0.001,
		/// CommandUnitInv 1000 and PermitAdjust 10, entering 0.005 gives 5, which is below 10, so
		/// the text becomes "0.010".
		/// </summary>
		private void LostFocusDistanceNum()
		{
			double result = 0.0;
			if (!double.TryParse(distanceTextBox, out result))
			{
				distanceTextBox = predistanceText;
				return;
			}
			string format = "f" + Math.Abs(Math.Log10(CommandUnit));
			if (result * CommandUnitInv < PermitAdjust)
			{
				distanceTextBox = (PermitAdjust * CommandUnit).ToString(format);
			}
			else if (result > PermitDistanceMax)
			{
				distanceTextBox = PermitDistanceMax.ToString(format);
			}
			else
			{
				distanceTextBox = result.ToString(format);
			}
			// These three calls run after every successful parse, whether or not the value
			// changed, and they see the clamped text.
			networkvalueupdate();
			checkrotormove();
			SetUpdateflag();
		}

		public ICommand GotFocusMovetimeCommand
		{
			get
			{
				if (GotFocusMovetimeCommand_ == null)
				{
					GotFocusMovetimeCommand_ = new DelegateCommand(GotFocusMovetime);
				}
				return GotFocusMovetimeCommand_;
			}
		}

		private void GotFocusMovetime()
		{
			ExplainSettingTitleTextBlock = LanguageXmlSettings.getValue("ObdeLorPositioningTargetTime");
			ExplainSettingTextBlock = LanguageXmlSettings.getValue("WizardExplainTargetTime");
		}

		public ICommand LostFocusMovetimeCommand
		{
			get
			{
				if (LostFocusMovetimeCommand_ == null)
				{
					LostFocusMovetimeCommand_ = new DelegateCommand(LostFocusMovetime);
				}
				return LostFocusMovetimeCommand_;
			}
		}

		/// <summary>
		/// Converts seconds to whole milliseconds by truncation and checks the result against
		/// moveminTime and maxTime, restoring premovetimeText when it falls outside. Example:
		/// "0.1234" becomes 123 ms and is rewritten as "0.123". SetUpdateflag runs only when the
		/// typed text needed rewriting and the rewritten text also differs from the previous value.
		/// </summary>
		private void LostFocusMovetime()
		{
			string text = movetimeTextBox;
			double result = 0.0;
			if (!double.TryParse(text, out result))
			{
				movetimeTextBox = premovetimeText;
				return;
			}
			result *= 1000.0;
			int num = (int)result;
			if (num < moveminTime || num > maxTime)
			{
				movetimeTextBox = premovetimeText;
				return;
			}
			result = (double)num / 1000.0;
			text = result.ToString("F3");
			if (movetimeTextBox != text)
			{
				if (premovetimeText != text)
				{
					SetUpdateflag();
				}
				movetimeTextBox = text;
			}
		}

		public ICommand GotFocusSettlingtimeCommand
		{
			get
			{
				if (GotFocusSettlingtimeCommand_ == null)
				{
					GotFocusSettlingtimeCommand_ = new DelegateCommand(GotFocusSettlingtime);
				}
				return GotFocusSettlingtimeCommand_;
			}
		}

		private void GotFocusSettlingtime()
		{
			ExplainSettingTitleTextBlock = LanguageXmlSettings.getValue("ObdeLorPositioningSettlingTime");
			ExplainSettingTextBlock = LanguageXmlSettings.getValue("WizardExplainSettlingTime");
		}

		public ICommand LostFocusSettlingtimeCommand
		{
			get
			{
				if (LostFocusSettlingtimeCommand_ == null)
				{
					LostFocusSettlingtimeCommand_ = new DelegateCommand(LostFocusSettlingtime);
				}
				return LostFocusSettlingtimeCommand_;
			}
		}

		/// <summary>
		/// Same conversion as LostFocusMovetime with a lower bound of 0 ms. For example, "2"
		/// becomes 2000 ms, is rewritten as "2.000", and sets the update flag if the previous text
		/// was something else.
		/// </summary>
		private void LostFocusSettlingtime()
		{
			string text = settlingtimeTextBox;
			double result = 0.0;
			if (!double.TryParse(text, out result))
			{
				settlingtimeTextBox = presettlingtimeText;
				return;
			}
			result *= 1000.0;
			int num = (int)result;
			if (num < 0 || num > maxTime)
			{
				settlingtimeTextBox = presettlingtimeText;
				return;
			}
			result = (double)num / 1000.0;
			text = result.ToString("F3");
			if (settlingtimeTextBox != text)
			{
				if (presettlingtimeText != text)
				{
					SetUpdateflag();
				}
				settlingtimeTextBox = text;
			}
		}

		public ICommand GotFocusStoptimeCommand
		{
			get
			{
				if (GotFocusStoptimeCommand_ == null)
				{
					GotFocusStoptimeCommand_ = new DelegateCommand(GotFocusStoptime);
				}
				return GotFocusStoptimeCommand_;
			}
		}

		/// <summary>
		/// Shows the stop-time title and explanation text while that field has focus.
		/// </summary>
		private void GotFocusStoptime()
		{
			ExplainSettingTitleTextBlock = LanguageXmlSettings.getValue("ObdeLorStoppingTime");
			ExplainSettingTextBlock = LanguageXmlSettings.getValue("WizardExplainStopTime");
		}
	}
}
