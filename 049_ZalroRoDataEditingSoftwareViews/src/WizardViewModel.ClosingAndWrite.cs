/*
 * Handles the wizard's close request, its Back and Next page navigation, and writing the
 * unit-setting page to the device. OnClosing decides by the current tab: only the main-select tab
 * can let the window close, after device checks, confirmation dialogs and possibly a connection
 * restart or a device write; every other tab asks the user and, on OK, returns the wizard to tab 0
 * while keeping the window open. Next runs CheckSerialNum and WriteChangeData before moving
 * processNo forward through AdjustWindows, while Back moves it backward. Both undo the step when
 * WizardTabIndexUpdateFaile is raised, then call ChangeButton. WriteUnitSetting writes only
 * changed values and sets reflectflag to 1, which later triggers usb.ResetSignal in
 * WriteChangeData or OnClosing.
 */
using System;
using System.Threading;
using System.Windows;
using System.Windows.Input;
using Microsoft.Practices.Prism.Commands;
using ZalroRo.Application.Data;
using ZalroRo.Application.Usb;
using ZalroRo.Application.Xml;
using ZalroRo.Common.Utility;
using ZalroRo.DataEditingSoftware.ViewModels;
using ZalroRo.Service;

namespace ZalroRo.DataEditingSoftware.Views
{
    /// <summary>
    /// A view model for the wizard view.
    /// </summary>
    public partial class WizardViewModel : ViewModelBase
    {
        /// <summary>
        /// 処理を閉じる
        /// </summary>
        /// <returns></returns>
        protected override bool OnClosing()
        {
            // Returning true lets the window close and false keeps it open. Only the main-select
            // branch can return true; every other branch returns false and at most switches the
            // wizard back to tab 0.
            NiEATlog = "OnClosing";

            string message;
            MessageBoxResult result;

            // ClosingCheck
            if (WizardTabIndex == (int)tabselect.MainSelect)
            {
                // With no device attached, the device reads and restarts are skipped and only the
                // single OK/Cancel confirmation further down is shown.
                if (usb.CheckDevice())
                {

                    // Switch types "HA" and "HC" skip the word read below and go straight to the
                    // confirmation chosen by self-diagnosis mode.
                    if (SwitchType != "HA" && SwitchType != "HC" )
                    {
                        // Stays 0 if the read throws and the user presses OK, so the code then
                        // falls into the riding_check == 0 branch and shows a second, mode-based
                        // confirmation.
                        int riding_check = 0;
                        try
                        {
                            // The value read picks one of three paths: 1 gives a plain
                            // confirmation, 0 gives a mode-based confirmation, and any other
                            // value, for example 2, gives a Yes/No/Cancel dialog.
                            riding_check = usb.ReadWordData(Usb.DeviceTypes.Device2, 224, Usb.AccessModeCheck.ROMAccessModeOnly);
                        }
                        catch
                        {
                            // A failed read is not fatal: the user is asked to confirm and closing
                            // continues on OK.
                            message = LanguageXmlSettings.getValue("WizardObdeLorEndCheck");
                            result = ShowTaskModalMessage(message, VPH_COMMON_DIALOGTITLE, MessageBoxButton.OKCancel, MessageBoxImage.Warning,
                            MessageBoxResult.Cancel);

                            // If the value of is not MessageBoxResult.OK.
                            if (result != MessageBoxResult.OK)
                            {

                                // Stop the process of closing automatically.
                                NiEATlog = "OnClosing Cancel";
                                return false;
                            }

                        }

                        // 搭乗確認
                        if (riding_check == 1)
                        {
                            // For a value of 1 only confirmation is needed; no restart or write is
                            // done before closing.
                            message = LanguageXmlSettings.getValue("WizardObdeLorEndCheck");
                            result = ShowTaskModalMessage(message, VPH_COMMON_DIALOGTITLE, MessageBoxButton.OKCancel, MessageBoxImage.Warning,
                            MessageBoxResult.Cancel);

                            // If the value of is not MessageBoxResult.OK.
                            if (result != MessageBoxResult.OK)
                            {

                                // Stop the process of closing automatically.
                                NiEATlog = "OnClosing Cancel";
                                return false;
                            }
                        }
                        else if (riding_check == 0)
                        {
                            // 選択モードの確認
                            if (usb.SelfDiagnosisMode == Usb.SelfDiagnosisModes.OutputMonitor)
                            {
                                // In OutputMonitor mode the close only needs confirmation, with no
                                // connection restart.
                                message = LanguageXmlSettings.getValue("WizardObdeLorEndCheck");
                                result = ShowTaskModalMessage(message, VPH_COMMON_DIALOGTITLE, MessageBoxButton.OKCancel, MessageBoxImage.Warning,
                                MessageBoxResult.Cancel);

                                // If the value of is not MessageBoxResult.OK.
                                if (result != MessageBoxResult.OK)
                                {

                                    // Stop the process of closing automatically.
                                    NiEATlog = "OnClosing Cancel";
                                    return false;
                                }
                            }
                            else
                            {
                                // In any other self-diagnosis mode, confirming with OK also
                                // restarts the device connection before the window closes.
                                message = LanguageXmlSettings.getValue("WizardObdeLorEndCheckSelfMode");
                                result = ShowTaskModalMessage(message, VPH_COMMON_DIALOGTITLE, MessageBoxButton.OKCancel, MessageBoxImage.Warning,
                                MessageBoxResult.Cancel);

                                // If the value of is not MessageBoxResult.OK.
                                if (result != MessageBoxResult.OK)
                                {

                                    // Stop the process of closing automatically.
                                    NiEATlog = "OnClosing Cancel";
                                    return false;
                                }
                                try
                                {
                                    // Only RestartException is caught and logged, so a failed
                                    // restart still lets the window close; any other exception
                                    // type leaves this method.
                                    ServiceFactory.Instance.DeviceConnectService.Restart(Connection);
                                }
                                catch (RestartException e)
                                {                                  
                                    Logger.ErrorException(LOG_EVENT_ID, e);
                                }
                            }
                        }
                        else
                        {
                            // 選択モードの確認
                            if (usb.SelfDiagnosisMode == Usb.SelfDiagnosisModes.OutputMonitor)
                            {
                                // For values other than 0 and 1 the user gets three choices:
                                // Cancel keeps the window open, Yes writes 4 to TuningLvDevicenum
                                // on Device2, and No closes without writing.
                                message = LanguageXmlSettings.getValue("WizardObdeLorEndCheckMACMode");
                                result = ShowTaskModalMessage(message, VPH_COMMON_DIALOGTITLE, MessageBoxButton.YesNoCancel, MessageBoxImage.Warning,
                                MessageBoxResult.Cancel);

                                // If the value of is Cancel
                                if (result == MessageBoxResult.Cancel)
                                {
                                    // Stop the process of closing automatically.
                                    NiEATlog = "OnClosing Cancel";
                                    return false;

                                }
                                if (result == MessageBoxResult.Yes)
                                {
                                    try
                                    {
                                        // Only RestartException is caught here; it is logged and
                                        // closing continues.
                                        usb.WriteLongData(Usb.DeviceTypes.Device2, TuningLvDevicenum, 4);

                                    }
                                    catch (RestartException e)
                                    {
                                        Logger.ErrorException(LOG_EVENT_ID, e);
                                    }

                                }
                            }
                            else
                            {
                                // Outside OutputMonitor mode, Yes writes 4 without restarting,
                                // while No restarts the connection instead; Cancel keeps the
                                // window open.
                                message = LanguageXmlSettings.getValue("WizardObdeLorEndCheckSelfModeMACMode");
                                result = ShowTaskModalMessage(message, VPH_COMMON_DIALOGTITLE, MessageBoxButton.YesNoCancel, MessageBoxImage.Warning,
                                MessageBoxResult.Cancel);

                                // If the value of is Cancel
                                if (result == MessageBoxResult.Cancel)
                                {

                                    // Stop the process of closing automatically.
                                    NiEATlog = "OnClosing Cancel";
                                    return false;
                                }
                                if (result == MessageBoxResult.Yes)
                                {
                                    try
                                    {
                                        usb.WriteLongData(Usb.DeviceTypes.Device2, TuningLvDevicenum, 4);

                                    }
                                    catch (RestartException e)
                                    {
                                        Logger.ErrorException(LOG_EVENT_ID, e);
                                    }
                                   
                                }
                                else
                                {
                                
                                    try
                                    {
                                        // Reached only when the user answered No: the connection
                                        // is restarted rather than writing the value.
                                        ServiceFactory.Instance.DeviceConnectService.Restart(Connection);
                                    }
                                    catch (RestartException e)
                                    {
                                        Logger.ErrorException(LOG_EVENT_ID, e);
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        // 選択モードの確認
                        if (usb.SelfDiagnosisMode == Usb.SelfDiagnosisModes.OutputMonitor)
                        {
                            // The HA/HC path follows the same rules as riding_check == 0:
                            // OutputMonitor needs only confirmation, other modes also restart the
                            // connection after OK.
                            message = LanguageXmlSettings.getValue("WizardObdeLorEndCheck");
                            result = ShowTaskModalMessage(message, VPH_COMMON_DIALOGTITLE, MessageBoxButton.OKCancel, MessageBoxImage.Warning,
                            MessageBoxResult.Cancel);

                            // If the value of is not MessageBoxResult.OK.
                            if (result != MessageBoxResult.OK)
                            {

                                // Stop the process of closing automatically.
                                NiEATlog = "OnClosing Cancel";
                                return false;
                            }
                        }
                        else
                        {
                            message = LanguageXmlSettings.getValue("WizardObdeLorEndCheckSelfMode");
                            result = ShowTaskModalMessage(message, VPH_COMMON_DIALOGTITLE, MessageBoxButton.OKCancel, MessageBoxImage.Warning,
                            MessageBoxResult.Cancel);

                            // If the value of is not MessageBoxResult.OK.
                            if (result != MessageBoxResult.OK)
                            {

                                // Stop the process of closing automatically.
                                NiEATlog = "OnClosing Cancel";
                                return false;
                            }
                            try
                            {
                                ServiceFactory.Instance.DeviceConnectService.Restart(Connection);
                            }
                            catch (RestartException e)
                            {
                                Logger.ErrorException(LOG_EVENT_ID, e);
                            }
                        }
                    }
                }
                else
                {
                    // Without a device, one OK/Cancel confirmation decides whether the window
                    // closes.
                    message = LanguageXmlSettings.getValue("WizardObdeLorEndCheck");
                    result = ShowTaskModalMessage(message, VPH_COMMON_DIALOGTITLE, MessageBoxButton.OKCancel, MessageBoxImage.Warning,
                    MessageBoxResult.Cancel);

                    // If the value of is not MessageBoxResult.OK.
                    if (result != MessageBoxResult.OK)
                    {

                        // Stop the process of closing automatically.
                        NiEATlog = "OnClosing Cancel";
                        return false;
                    }
                }
                // All main-select paths that were not cancelled end here and allow the close.
                NiEATlog = "OnClosing Close";
                // LogDateFolderName is assigned before LogSave runs; it takes the form of eight
                // date digits, an underscore, six time digits, then "_Wizard_Close".
                ObdeLorData.Instance.LogDateFolderName = DateTime.Now.ToString("yyyyMMdd_HHmmss") + "_Wizard_Close";
                LogSave();
                return true;
            }

            // 90%結果の離脱
            if ((int)tabselect.Result == WizardTabIndex)
            {
                // On the Result tab the message depends on whether WroteParameters is set; either
                // way the window stays open.
                if (WroteParameters == true)
                {
                    message = LanguageXmlSettings.getValue("WizardReturnObdeLorMain");
                }
                else
                {
                    message = LanguageXmlSettings.getValue("WizardInterruptResultToMain");
                }
                result = ShowTaskModalMessage(message, VPH_COMMON_DIALOGTITLE, MessageBoxButton.OKCancel, MessageBoxImage.Warning,
                                MessageBoxResult.Cancel);
                // OnCloseflag is held true only while WizardTabIndex is set to 0 and is cleared
                // straight after; the same three-step pattern is used by every tab-return branch
                // below.
                if (result == MessageBoxResult.OK)
                {
                    OnCloseflag = true;
                    WizardTabIndex = 0;
                    OnCloseflag = false;
                }
                return false;
            }
            // データコピーの離脱
            if ((int)tabselect.DataCopy_Gain == WizardTabIndex)
            {
                // The message on the gain data-copy tab depends on whether WriteGainEnable is set.
                if (WriteGainEnable == true)
                {
                    message = LanguageXmlSettings.getValue("WizardDataCopyReturn");
                }
                else
                {
                    message = LanguageXmlSettings.getValue("WizardReturnObdeLorMain");
                }
                result = ShowTaskModalMessage(message, VPH_COMMON_DIALOGTITLE, MessageBoxButton.OKCancel, MessageBoxImage.Warning,
                                MessageBoxResult.Cancel);
                if (result == MessageBoxResult.OK)
                {
                    OnCloseflag = true;
                    WizardTabIndex = 0;
                    OnCloseflag = false;
                }
                return false;
            }
            // SELデータコピーの離脱
            if ((int)tabselect.DataCopy_SEL == WizardTabIndex)
            {
                // The data-copy return message is shown if either the SEL or the PLSNET write is
                // enabled.
                if (WriteSELEnable == true || WritePLSNETEnable == true )
                {
                    message = LanguageXmlSettings.getValue("WizardDataCopyReturn");
                }
                else
                {
                    message = LanguageXmlSettings.getValue("WizardReturnObdeLorMain");
                }
                result = ShowTaskModalMessage(message, VPH_COMMON_DIALOGTITLE, MessageBoxButton.OKCancel, MessageBoxImage.Warning,
                                MessageBoxResult.Cancel);
                if (result == MessageBoxResult.OK)
                {
                    OnCloseflag = true;
                    WizardTabIndex = 0;
                    OnCloseflag = false;
                }
                return false;
            }
            // かんたん自動調整の離脱
            if ((int)tabselect.AutoTunings == WizardTabIndex)
            {

                    // The auto-tuning tab always shows the same return message, whatever state it
                    // is in.
                    message = LanguageXmlSettings.getValue("WizardReturnObdeLorMain");


                result = ShowTaskModalMessage(message, VPH_COMMON_DIALOGTITLE, MessageBoxButton.OKCancel, MessageBoxImage.Warning,
                                MessageBoxResult.Cancel);
                if (result == MessageBoxResult.OK)
                {
                    OnCloseflag = true;
                    WizardTabIndex = 0;
                    OnCloseflag = false;
                }
                return false;
            }


            // End Dialog
            if (WizardTabIndex_ == (int)tabselect.UnitSetting)
            {
                // This block is entered when WizardTabIndex_, not WizardTabIndex, equals
                // UnitSetting. With a device attached, the device is either restarted or has its
                // signal reset before the user is asked; any exception in that work shows
                // USB_OPEN_ERROR and keeps the window open.
                if (usb.CheckDevice())
                {
                    try
                    {
                        // 機能設定Ver.の場合自動再起動
                        if (usb.IsNeedRestart())
                        {
                            // Declining the restart warning cancels the close and leaves the
                            // device unrestarted.
                            if (ShowTaskModalMessage(LanguageXmlSettings.getValue("commonDialogWarningReStart"), VPH_COMMON_DIALOGTITLE, MessageBoxButton.OKCancel, MessageBoxImage.Warning)
                                        != MessageBoxResult.OK)
                            {
                                NiEATlog = "Cancel Restart";
                                return false;
                            }

                           
                            // A false return from usb.Restart keeps the window open without
                            // polling the device.
                            if (!usb.Restart())
                            {
                                NiEATlog = "Fail Restart";
                                return false;
                            }


                            // 再起動完了要求を受けた後からUSBの再開を始めます。
                            Thread.Sleep(1000);
                            // 再起動完了を確認するためにUSBの再起動して確認します。
                            int OpenCount = 0;
                            // After a fixed 1000 ms wait, the device is reopened up to 50 times
                            // with moveminTime between tries. OpenCount rises on each successful
                            // reopen, and the loop breaks on the twelfth success, when OpenCount
                            // is already 11. Failures and exceptions only use up a try, so the
                            // loop ends after 50 tries at most.
                            for (int timeout = 0; timeout < 50; timeout++)
                            {
                  
                                try
                                {
                                    // Exceptions from ReOpenDevice are swallowed so that a device
                                    // still restarting just costs one try.
                                    if (usb.ReOpenDevice())
                                    {
                                        if (OpenCount > 10)
                                        {
                                            break;
                                        }
                                        OpenCount++;
                                    }
                                }
                                catch
                                {
                                }




                                Thread.Sleep(moveminTime);
                            }
                            // Set once the loop ends, whether it broke on the success count or ran
                            // through all 50 tries.
                            NiEATlog = "Restart Done";
                        }
                        else if( reflectflag == 1 )
                        {
                            // reflectflag == 1 means unit parameters were written and the signal
                            // has not yet been reset. Setting it to -1 afterwards keeps the reset
                            // from being repeated.
                            NiEATlog = "ResetSignal100ms";
                            usb.ResetSignal();
                            reflectflag = -1;
                        }

                    }
                    catch
                    {
                        // Any exception from the restart or the reset shows the USB error and
                        // cancels the close.
                        ShowTaskModalMessage(USB_OPEN_ERROR, VPH_COMMON_DIALOGTITLE, MessageBoxButton.OK, MessageBoxImage.Error);
                        return false;
                    }
                }
                 // Reached after the device work, or when no device is attached; OK only returns
                 // the wizard to tab 0.
                 message = LanguageXmlSettings.getValue("WizardInterruptObdeLorMain");

                result = ShowTaskModalMessage(message, VPH_COMMON_DIALOGTITLE, MessageBoxButton.OKCancel, MessageBoxImage.Warning,
                                                MessageBoxResult.Cancel);
                if (result == MessageBoxResult.OK)
                {
                    OnCloseflag = true;
                    WizardTabIndex = 0;
                    OnCloseflag = false;
                }
                return false;
            }
            else
            {

                // Every tab not handled above gets the same interrupt confirmation and stays open.
                message = LanguageXmlSettings.getValue("WizardInterruptObdeLorMain");
                result = ShowTaskModalMessage(message, VPH_COMMON_DIALOGTITLE, MessageBoxButton.OKCancel, MessageBoxImage.Warning,
                                                MessageBoxResult.Cancel);
                if (result == MessageBoxResult.OK)
                {
                    OnCloseflag = true;
                    WizardTabIndex = 0;
                    OnCloseflag = false;
                }
                return false;

            }
        }


      
        
        /// <summary>
        ///Uninitialize and remove the window.
        /// </summary>
        /// <param name="parameter">
        /// The argument for the command.
        /// </param>
        protected override void OnUninitialize(object parameter)
        {
          // All modal dialog window to remove.
          RemoveManagedWindow();
        }


        #region commands
        /// <summary>
        /// Gets the command that displays a previous page(or a restart page).
        /// </summary>
        /// <value>
        /// The command that displays a previous page(or a restart page).
        /// </value>
        public ICommand ButtonBackCommand
        {
            get
            {
                // The command is created on first access and the same instance is returned
                // afterwards.
                if (ButtonBackCommand_ == null)
                {
                    ButtonBackCommand_ = new DelegateCommand(Back);
                }

                return ButtonBackCommand_;
            }
        }

        
        /// <summary>
        /// previouse tab
        /// </summary>
        private void Back()
        {

            NiEATlog = "BackCommand";
            // Going back requires a connected device; otherwise the USB error is shown and the
            // page does not change.
            if (usb.CheckDevice())
            {
                // processNo is decremented first and then indexes AdjustWindows, so from processNo
                // 3 the page at index 2 is shown.
                WizardTabIndex = (int)AdjustWindows[--processNo];
                // If the tab change was refused, the flag is cleared and processNo is restored so
                // it still matches the page on screen, which ChangeButton relies on.
                if (WizardTabIndexUpdateFaile)
                {
                    WizardTabIndexUpdateFaile = false;
                    processNo++;
                }
                ChangeButton();
            }
            else
            {
                ShowTaskModalMessage(USB_OPEN_ERROR, VPH_COMMON_DIALOGTITLE, MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

        }



        /// <summary>
        /// Gets the command that displays a next page.
        /// </summary>
        /// <value>
        /// The command that displays a next page.
        /// </value>
        public ICommand ButtonNextCommand
        {
            get
            {
                // Like ButtonBackCommand, the command is built once and reused.
                if (ButtonNextCommand_ == null)
                {
                    ButtonNextCommand_ = new DelegateCommand(Next);
                }

                return ButtonNextCommand_;
            }
        }

        /// <summary>
        /// next tab
        /// </summary>
        private void Next()
        {

            NiEATlog = "NextCommand";


            // When CheckSerialNum fails, nothing is written; the wizard advances only when the
            // next page is Result, so the result page can still be reached.
            if ( !CheckSerialNum() )
            {
                // Result only jump
                if (tabselect.Result == AdjustWindows[processNo + 1])
                {
                    WizardTabIndex = (int)AdjustWindows[++processNo];
                    ChangeButton();
                }

                return;
            }

            // The data of the page being left is written before advancing; a failed write keeps
            // the user on the current page.
            if (!WriteChangeData())
            {
                return;
            }
            // processNo is incremented before indexing. As in Back, a refused tab change rolls
            // processNo back to match the shown page.
            WizardTabIndex = (int)AdjustWindows[++processNo];
            if (WizardTabIndexUpdateFaile)
            {
                WizardTabIndexUpdateFaile = false;
                processNo--;
            }
            ChangeButton();
        }

        /// <summary>
        /// change buton state
        /// </summary>
        private void ChangeButton()
        {
            // Button states follow AdjustWindows[processNo] rather than WizardTabIndex, so
            // processNo must be kept in step with the displayed tab. A tab that is not listed
            // leaves all visibilities unchanged.
            switch (AdjustWindows[processNo])
            {
                // The main-select page shows only the start button.
                case tabselect.MainSelect:
                    StartVisibility = true;
                    StepNextVisibility = false;
                    StepBackVisibility = false;

                    break;

                case tabselect.Networkchange:
                case tabselect.SpecialParameter:
                case tabselect.PulseInput:
                case tabselect.PulseOutput:
                case tabselect.IOsetting:
                case tabselect.Result:
                    StartVisibility = false;
                    StepNextVisibility = true;
                    StepBackVisibility = true;
                    break;

                // Only the unit-setting pages also set NextbuttonEnable to true.
                case tabselect.UnitSetting:
                case tabselect.UnitSettingHB_HD_HE:

                    StartVisibility = false;
                    StepNextVisibility = true;
                    StepBackVisibility = true;
                    NextbuttonEnable = true;
                    break;
                case tabselect.AutoTunings:
                  
                    // Auto tuning shows the start and back buttons, but not Next.
                    StartVisibility = true;
                    StepNextVisibility = false;
                    StepBackVisibility = true;
                    break;
                // The common result and SEL data-copy pages are end pages, with only Back visible.
                case tabselect.CommonResult:
                    StartVisibility = false;
                    StepNextVisibility = false;
                    StepBackVisibility = true;
                    break;
                case tabselect.DataCopy_Gain:
                    StartVisibility = false;
                    StepNextVisibility = true;
                    StepBackVisibility = true;
                    break;
                case tabselect.DataCopy_SEL:
                    StartVisibility = false;
                    StepNextVisibility = false;
                    StepBackVisibility = true;
                    break;


            }
        }
        #endregion

        #region private function

        /// <summary>
        /// the data of each screen are saved in the device
        /// </summary>
        private bool WriteChangeData()
        {
            // result is never reassigned, so the method returns true unless a case returns false
            // early.
            bool result = true;
            // This is the page being left, because Next calls this before incrementing processNo.
            tabselect tabflg = AdjustWindows[processNo];
            switch (tabflg)
            {
                case tabselect.SpecialParameter:
                    // The special-parameter page is only checked here, not written; a failed check
                    // blocks advancing.
                    if (!CheckDriverSpecialPara())
                    {
                        return false;
                    }

                    break;
                case tabselect.PulseInput:
                    // SEL折れ線設定データを設定する
                    if (!WritePulseInputSetting())
                    {
                        return false;
                    }
                    break;
                case tabselect.PulseOutput:
                    if (!WritePulseOutputSetting())
                    {
                        return false;
                    }
                    break;
                case tabselect.UnitSetting:
                    // After the unit values are written, a pending signal reset is done at once so
                    // OnClosing does not repeat it. A failed reset returns false even though the
                    // values were already written.
                    if (!WriteUnitSetting())
                        return false;

                    // Is need to tell the Service DLL to reset
                    // the signal.
                    if (reflectflag == 1)
                    {
                        try
                        {
                            // Reset the signal, because the encoder
                            // resolution has changed.
                            usb.ResetSignal();
                            reflectflag = -1;
                        }
                        catch
                        {
                            return false;
                        }

                    }
                    break;
                case tabselect.UnitSettingHB_HD_HE:
                    // The network unit page follows the same write-then-reset pattern as
                    // UnitSetting.
                    if (!WriteNetUnitSetting())
                        return false;

                    // Is need to tell the Service DLL to reset
                    // the signal.
                    if (reflectflag == 1)
                    {
                        try
                        {
                            // Reset the signal, because the encoder
                            // resolution has changed.
                            usb.ResetSignal();
                            reflectflag = -1;
                        }
                        catch
                        {
                            return false;
                        }

                    }
                    break;
                case tabselect.IOsetting:
                    // The IO page also resets the signal when reflectflag is 1 after its write.
                    if (!WriteIOSetting())
                        return false;
                    // Is need to tell the Service DLL to reset
                    // the signal.
                    if (reflectflag == 1)
                    {
                        try
                        {
                            // Reset the signal, because the encoder
                            // resolution has changed.
                            usb.ResetSignal();
                            reflectflag = -1;
                        }
                        catch
                        {
                            return false;
                        }
                    }

                    break;
                case tabselect.Result:
                    // Leaving the Result page writes the adjustment data.
                    if (!WriteAdjustData())
                    {
                        return false;
                    }
                    break;
                // These pages have nothing to write and always allow advancing.
                case tabselect.MainSelect:
                case tabselect.DataCopy_Gain:
                default:
                    break;

            }


            return result;
        }

        /// <summary>
        /// ユニット設定データを書き込む
        /// </summary>
        /// <returns>成否</returns>
        private bool WriteUnitSetting()
        {
            // P161_Cal packs three choices into decimal digits. The ones digit is 0 when
            // UnitMotorCCWYes is set and 1 otherwise, the tens digit is UnitMoveUnitIndex, and the
            // hundreds digit is UnitDecimalpointIndex. Example: not CCW, unit index 2, decimal
            // index 3 gives 1 + 20 + 300 = 321. The packing holds only while both indices stay
            // below 10.
            int P161_Cal;
            if (UnitMotorCCWYes)
            {
                P161_Cal = 0;
            }
            else
            {
                P161_Cal = 1;
            }
            P161_Cal += (int)UnitMoveUnitIndex * 10;
            P161_Cal += (int)UnitDecimalpointIndex * 100;
            int P162_Cal, P163_Cal;
            if (UnitSelectdetail)
            {
                // These are parsed only when the detailed ratio is selected; otherwise the ratio
                // is fixed at 1/1. A non-numeric entry makes this method return false.
                if (!Int32.TryParse(numeratorTextBox, out P162_Cal))
                    return false;
                if (!Int32.TryParse(denominatorTextBox, out P163_Cal))
                    return false;
            }
            else
            {
                // Without the detailed ratio, numerator and denominator are both fixed at 1.
                P162_Cal = 1;
                P163_Cal = 1;
            }
            // The decimal point is removed before parsing, so "12.5" is written as 125. The device
            // value therefore depends on how many digits follow the point in the text box. Text
            // that is empty or not numeric makes this method return false before anything is
            // written.
            int P164_Cal, P165_Cal, P166_Cal;
            if (!Int32.TryParse(machinemoveTextBox.Replace(".", ""), out P164_Cal))
                return false;
            if (!Int32.TryParse(positionrangeTextBox.Replace(".", ""), out P165_Cal))
                return false;
            if (!Int32.TryParse(positionrangeswitchTextBox.Replace(".", ""), out P166_Cal))
                return false;

            // Stays empty unless P161 changes; a non-empty value triggers the warning dialog at
            // the end.
            string writealert = "";
            try
            {
                // Each parameter is written only when it differs from its cached ReadP value. The
                // cache is updated after each write, so pressing Next again without edits writes
                // nothing. Any write sets reflectflag to 1.
                if (ReadP161 != P161_Cal)
                {
                    usb.WriteLongData(Usb.DeviceTypes.Device1, 322, P161_Cal);
                    // Only the hundreds digit, the decimal-point index, is passed in its old and
                    // new form. For example, a cached 321 gives 321 / 100 % 10 = 3.
                    writealert = WriteUnitChangePara(ReadP161 / 100 % 10, P161_Cal / 100 % 10);
                    ReadP161 = P161_Cal;
                    reflectflag = 1;
                    // The global display strings are updated only when the stored value differs
                    // from the newly selected text. DisplayMoveUnitString takes
                    // UnitMoveUnitTextbox, while P106UnitMoveUnitString takes the indexed
                    // UnitMoveUnitText entry.
                    if (global.GetValue(GlobalVariableSet.GlobalKeys.DisplayMoveUnitString) as string != UnitMoveUnitText[(int)UnitMoveUnitIndex])
                    {
                        global.SetValue(GlobalVariableSet.GlobalKeys.DisplayMoveUnitString, UnitMoveUnitTextbox);
                        global.SetValue(GlobalVariableSet.GlobalKeys.P106UnitMoveUnitString, UnitMoveUnitText[(int)UnitMoveUnitIndex]);
                    }
                    if (global.GetValue(GlobalVariableSet.GlobalKeys.P002UnitDecimalpointString) as string != UnitDecimalpointText[(int)UnitDecimalpointIndex])
                    {
                        
                        global.SetValue(GlobalVariableSet.GlobalKeys.P002UnitDecimalpointString, UnitDecimalpointText[(int)UnitDecimalpointIndex]);
                        
                    }
                    
                }
                if (ReadP162 != P162_Cal)
                {
                    // The numerator, denominator and three numeric fields follow the same compare,
                    // write, cache and flag pattern, each at its own address.
                    usb.WriteLongData(Usb.DeviceTypes.Device1, 324, P162_Cal);
                    NiEATlog = "WriteP162:" + P162_Cal.ToString();
                    ReadP162 = P162_Cal;
                    reflectflag = 1;
                }
                if (ReadP163 != P163_Cal)
                {
                    usb.WriteLongData(Usb.DeviceTypes.Device1, 326, P163_Cal);
                    NiEATlog = "WriteP163:" + P163_Cal.ToString();
                    ReadP163 = P163_Cal;
                    reflectflag = 1;
                }
                if (ReadP164 != P164_Cal)
                {
                    usb.WriteLongData(Usb.DeviceTypes.Device1, 328, P164_Cal);
                    NiEATlog = "WriteP164:" + P164_Cal.ToString();
                    ReadP164 = P164_Cal;
                    reflectflag = 1;
                }
                if (ReadP165 != P165_Cal)
                {
                    usb.WriteLongData(Usb.DeviceTypes.Device1, 330, P165_Cal);
                    NiEATlog = "WriteP165:" + P165_Cal.ToString();
                    ReadP165 = P165_Cal;
                    reflectflag = 1;
                }
                if (ReadP166 != P166_Cal)
                {
                    usb.WriteLongData(Usb.DeviceTypes.Device1, 332, P166_Cal);
                    NiEATlog = "WriteP166:" + P166_Cal.ToString();
                    ReadP166 = P166_Cal;
                    reflectflag = 1;
                }

                // Make the flag to "ON" or "OFF".
                if (UnitSelectdetail)
                {
                    // The detail flag is written on every call, changed or not, and does not set
                    // reflectflag.
                    usb.WriteLongData(Usb.DeviceTypes.Device1, 6, 1);
                    NiEATlog = "WriteP003:" + 1.ToString();
                }
                else
                {
                    usb.WriteLongData(Usb.DeviceTypes.Device1, 6, 0);
                    NiEATlog = "WriteP003:" + 0.ToString();
                }


                try
                {
                    // The unit settings are read back from the device after writing. A failure
                    // returns false even though the writes have already happened.
                    ReceiveDeviceCommandSettingUnit();
                }
                catch
                {
                    return false;
                }

             
                // Only when at least one parameter changed are parameter names saved to the device
                // and operation parameters read back.
                if (reflectflag == 1)
                {
                    SaveParameterNameToDevice();
                    try
                    {
                        ReceiveOperationParameters();
                    }
                    catch
                    {
                        return false;
                    }
                }
                
                // The text from WriteUnitChangePara is appended to the localized warning text.
                if (writealert != "")
                {
                    //Display the alert of write the P_ini
                    ShowTaskModalMessage(LanguageXmlSettings.getValue("WizardUnitChangeWriteIniPara") + writealert,
                        VPH_COMMON_DIALOGTITLE, MessageBoxButton.OK, MessageBoxImage.Warning);
                }
                return true;
            }
            catch
            {
                // Any exception from the writes returns false. Values written before the exception
                // stay on the device, and their ReadP caches stay updated.
                return false;
            }
        }
        #endregion
    }
}
