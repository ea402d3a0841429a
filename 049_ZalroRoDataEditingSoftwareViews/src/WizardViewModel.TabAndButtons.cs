/*
 * Bindable state and page navigation for a multi-page wizard whose pages are numbered 0 to 12. The
 * WizardTabIndex setter decides whether a move happens. First it may restart or reset the USB
 * device, then it asks the user to confirm moves that would discard copy or write work, then it
 * runs the target page's init method. The new index is stored only if every step passes. If a step
 * is refused or fails, the setter returns early: processNo is stepped back to undo the move, or
 * WizardTabIndexUpdateFaile is set when an init fails. Most other properties are plain fields that
 * raise PropertyChanged. The UnitSetting setters (UnitSelectSimple, UnitSelectdetail,
 * UnitMoveUnitIndex) set one another and the text boxes, so that simple and detailed unit modes
 * stay consistent.
 */
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Interactivity;
using Microsoft.Win32;
using ZalroRo.Application.Controls;
using ZalroRo.Application.Data;
using ZalroRo.Application.DeviceControls;
using ZalroRo.Application.Merge;
using ZalroRo.Application.Structure;
using ZalroRo.Application.Usb;
using ZalroRo.Application.Windows;
using ZalroRo.Application.Xml;
using ZalroRo.Common.Config;
using ZalroRo.Common.Controls;
using ZalroRo.Common.Controls.Behaviors;
using ZalroRo.Common.Data;
using ZalroRo.Common.Utility;
using ZalroRo.Common.Windows;
using ZalroRo.Common.Windows.Controls;
using ZalroRo.Common.Windows.Controls.Graph;
using ZalroRo.Common.Windows.Controls.Graph.Control;
using ZalroRo.Common.Windows.ViewModel;
using ZalroRo.Common.Xml;
using ZalroRo.DataEditingSoftware.Attribute;
using ZalroRo.DataEditingSoftware.ViewModels;
using ZalroRo.DataEditingSoftware.WindowSettings;
using ZalroRo.DeviceValue;
using System;
using System.ComponentModel.Design;
using System.Linq.Expressions;
using System.Runtime.Versioning;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media;


namespace ZalroRo.DataEditingSoftware.Views
{
    public partial class WizardViewModel : ZalroRo.DataEditingSoftware.ViewModels.ViewModelBase
    {
        /// <summary>
        /// タブインデックス
        /// <para>取得:現在のタブ位置</para>
        /// </summary>
        public int WizardTabIndex
        {
            get
            {
                return WizardTabIndex_;
            }

            // The setter works through its gates in a fixed order: device restart or reset, then
            // confirmation dialogs, then the Result-page exit checks and window closing, then the
            // target page's init. Nothing is stored until all of them pass, so an early return
            // leaves WizardTabIndex_ at the page being left.
            set
            {
                // WizardTabIndex_ still holds the page being left here. This block runs whenever
                // page 2 is left with a device present, whatever the target, and this includes
                // going back to 0 or 1.
                if (WizardTabIndex_ == 2 && usb.CheckDevice()) // Networkchangeページでされるために、Networkchangeページから移動するたびにチェックする。
                {
                    try // CheckNeedRestartで例外（？）飛んだ場合を想定して
                    {
                        if (usb.IsNeedRestart()) // IsNeedRestart() ：COMの状態から、NDインターフェース切替に再起動が必要かどうか、読み取り専用、初回接続時のみ判定
                        {
                            if (ShowTaskModalMessage(LanguageXmlSettings.getValue("commonDialogWarningReStart"), VPH_COMMON_DIALOGTITLE, MessageBoxButton.OKCancel, MessageBoxImage.Warning) != MessageBoxResult.OK) // OKじゃなかったら何もしない
                            {
                                NiEATlog = "Cancel Restart";
                                // Here the undo direction is decided by the target alone, not by
                                // comparing indexes: targets 3 and 4 decrement processNo, and
                                // every other target (for example 0 or 1) increments it.
                                if (3 == value || 4 == value)
                                {
                                    processNo--;
                                }
                                else
                                {
                                    processNo++;
                                }
                                return;
                            }
                            // If the restart call returns false, the move is abandoned with the
                            // same processNo undo as a cancel. The reopen loop below is not
                            // entered.
                            if (!usb.Restart()) // 再起動
                            {
                                NiEATlog = "Fail Restart";
                                if (3 == value || 4 == value)
                                {
                                    processNo--;
                                }
                                else
                                {
                                    processNo++;
                                }
                                return;
                            }
                            // After a one-second pause, the loop polls ReOpenDevice up to
                            // stopminTime times and sleeps moveminTime after each try, blocking
                            // the calling thread. Exceptions from ReOpenDevice are swallowed, and
                            // successes need not be consecutive. countnum only counts them. Trace:
                            // successes 1 to 11 raise countnum from 0 to 11, and the twelfth
                            // success sees 11 > 10 and breaks.
                            Thread.Sleep(1000);
                            int countnum = 0;
                            for (int i = 0; i < stopminTime; i++)
                            {
                                try
                                {
                                    if (usb.ReOpenDevice())
                                    {
                                        //ReOpenDeviceに成功した状態を10回判定する。
                                        if (countnum > 10)
                                        {
                                            break;
                                        }
                                        else
                                        {
                                            countnum++;
                                        }
                                    }
                                }
                                catch
                                {
                                }
                                Thread.Sleep(moveminTime);
                            }
                            // This log line is written whether the loop broke early or ran all
                            // stopminTime tries without enough successful reopens. Navigation then
                            // continues either way.
                            NiEATlog = "Restart Done";
                        }
                        else if (reflectflag == 1)
                        {
                            // When no restart is needed but reflectflag is 1, the device gets a
                            // signal reset instead. reflectflag is then set to -1, so the reset
                            // happens once until something sets the flag back to 1.
                            NiEATlog = "ResetSignal100ms";
                            usb.ResetSignal();
                            reflectflag = -1;
                        }
                    }
                    catch
                    {
                        // Any exception from the restart-check block lands here. The user sees the
                        // USB open error, processNo is undone the same way as a cancel, and the
                        // index is not changed.
                        ShowTaskModalMessage(USB_OPEN_ERROR, VPH_COMMON_DIALOGTITLE, MessageBoxButton.OK, MessageBoxImage.Hand);
                        if (3 == value || 4 == value)
                        {
                            processNo--;
                        }
                        else
                        {
                            processNo++;
                        }
                        return;
                    }
                }

                // The confirmation dialogs below are shown only while OnCloseflag is false. When
                // it is true, the move goes straight on to the Result checks and the page init.
                if (!OnCloseflag)
                {
                    OnCloseflag = false;
                    if (value == 0) //MainSelectへ戻る際のダイアログ出力
                    {
                        // This reads the current page through the getter. Leaving page 11
                        // (DataCopy_Gain) for page 0 uses a different warning text when
                        // WriteGainEnable is set.
                        if (11 == WizardTabIndex)
                        {
                            string Messageproperty;
                            if (WriteGainEnable)
                            {
                                Messageproperty = LanguageXmlSettings.getValue("WizardDataCopyReturn");
                            }
                            else
                            {
                                Messageproperty = LanguageXmlSettings.getValue("WizardReturnObdeLorMain");

                            }
                            // The dialog defaults to Cancel, and any answer other than OK
                            // (including closing the dialog) aborts. processNo is incremented to
                            // undo a backward move.
                            if (ShowTaskModalMessage(Messageproperty, VPH_COMMON_DIALOGTITLE, MessageBoxButton.OKCancel, MessageBoxImage.Warning, MessageBoxResult.Cancel) != MessageBoxResult.OK)
                            {
                                NiEATlog = "DataCopy_GainBackCancel";
                                processNo++;
                                return;
                            }
                            NiEATlog = "DataCopy_GainBack";

                        }
                        else
                        {
                            // Moving to page 0 from any page other than 11 always asks for
                            // confirmation, unless OnCloseflag is set.
                            string Messageproperty = LanguageXmlSettings.getValue("WizardReturnObdeLorMain");
                            if (ShowTaskModalMessage(Messageproperty, VPH_COMMON_DIALOGTITLE, MessageBoxButton.OKCancel, MessageBoxImage.Warning, MessageBoxResult.Cancel) != MessageBoxResult.OK)
                            {
                                NiEATlog = "Back Cancel";
                                processNo++;
                                return;
                            }
                            NiEATlog = "Back";

                        }
                    }
                    else if (11 == value)
                    {
                        // Moving to page 11 asks first only when a SEL or PLSNET write is enabled.
                        // Otherwise the move goes ahead silently.
                        if (WriteSELEnable || WritePLSNETEnable)
                        {
                            if (ShowTaskModalMessage(LanguageXmlSettings.getValue("WizardDataCopyBack"), VPH_COMMON_DIALOGTITLE, MessageBoxButton.OKCancel, MessageBoxImage.Warning, MessageBoxResult.Cancel) != MessageBoxResult.OK)
                            {
                                NiEATlog = "DataCopy_SELBackCancel";
                                processNo++;
                                return;
                            }
                            NiEATlog = "DataCopy_SELBack";
                        }
                    }
                    else if (12 == value)
                    {
                        // Moving to page 12 asks only when WriteGainEnable is set. A refusal
                        // decrements processNo, because this counts as a forward move.
                        if (WriteGainEnable)
                        {
                            if (ShowTaskModalMessage(LanguageXmlSettings.getValue("WizardDataCopyNext"), VPH_COMMON_DIALOGTITLE, MessageBoxButton.OKCancel, MessageBoxImage.Warning, MessageBoxResult.Cancel) != MessageBoxResult.OK)
                            {
                                NiEATlog = "DataCopy_GainNextCancel";
                                processNo--;
                                return;
                            }
                            NiEATlog = "DataCopy_GainNext";
                        }
                    }
                }

                // These checks run only when leaving page 9. The chart and diff windows below are
                // closed for any target, and this happens before the target's init runs. If that
                // init then fails, the index stays at 9 with the windows already closed.
                if (WizardTabIndex_ == 9)//Resultを表示している場合
                {
                    if (8 == value)
                    {
                        // The restriction check is skipped for switch types HA and HC. For other
                        // types, one word is read from the ROM area with access checking.
                        if (SwitchType != "HA" && SwitchType != "HC")
                        {
                            int CommunicationMode;
                            try
                            {
                                CommunicationMode = this.usb.ReadWordData(Usb.DeviceTypes.Rom, 224, Usb.AccessModeCheck.Check);//通信機能制限モードを取得
                            }
                            catch
                            {
                                // If the read fails, the move back is abandoned with processNo
                                // incremented, and no message is shown to the user.
                                processNo++;
                                return;
                            }
                            if (CommunicationMode == 1)//通信機能制限モード中
                            {
                                ShowTaskModalMessage(LanguageXmlSettings.getValue("commonCommunicationFunctionRestrictionMessage"), VPH_COMMON_DIALOGTITLE, MessageBoxButton.OK, MessageBoxImage.Hand);
                                processNo++;
                                NiEATlog = "CommunicationModeCantBack";
                                return;
                            }

                        }
                        // Because of short-circuit evaluation, the dialog is shown only when
                        // WriteParaEnable is set. This dialog uses Yes/No, so any answer other
                        // than Yes aborts the move back to page 8.
                        if (WriteParaEnable && ShowTaskModalMessage(LanguageXmlSettings.getValue("WizardCheckWriteParadatasBack"), VPH_COMMON_DIALOGTITLE, MessageBoxButton.YesNo, MessageBoxImage.Warning, MessageBoxResult.Cancel) != MessageBoxResult.Yes)//AdjustGainで確認した結果で書き込んでいる場合
                        {
                            NiEATlog = "ResultBackCancel";
                            processNo++;
                            return;
                        }
                        NiEATlog = "Back";


                    }
                    // Each viewer is closed only if its Instance is not null, so leaving page 9
                    // with neither window open does nothing here.
                    ObdeLorChartViewModel nietchart = ObdeLorChartViewModel.Instance;//ObdeLorChart
                    if (nietchart != null)
                    {
                        nietchart.CloseWindow();//ObdeLorChart
                    }
                    ObdeLorParaDiffViewModel nietparadiff = ObdeLorParaDiffViewModel.Instance;
                    if (nietparadiff != null)
                    {
                        nietparadiff.CloseWindow();
                    }

                }


                // Each case logs the page name and runs that page's init. A target outside 0 to 12
                // matches no case and is still stored below.
                switch (value)
                {
                    case 0://MainSelect
                        // Page 0 shows the start panel and hides both step buttons. Through its
                        // setter, StartVisibility also reloads StartTextbox.
                        StartVisibility = true;
                        StepNextVisibility = false;
                        StepBackVisibility = false;
                        NiEATlog = "MainSelect";
                        MainSelectInit();
                        // A full garbage collection is forced each time the wizard returns to page
                        // 0.
                        System.GC.Collect();
                        break;
                    case 1://Networkchange
                        NiEATlog = "Networkchange";
                        NetworkchangeInit();
                        break;
                    case 2://SpecialParameter
                        NiEATlog = "SpecialParameter";
                        // A false return from an init stops the move. WizardTabIndexUpdateFaile is
                        // set and the USB error is shown, but processNo is not touched, unlike the
                        // refusal paths above. Pages 0, 1, 9 and 10 have no failure path in this
                        // switch.
                        if (!SpecialParameterInit())
                        {
                            WizardTabIndexUpdateFaile = true;
                            ShowTaskModalMessage(USB_OPEN_ERROR, VPH_COMMON_DIALOGTITLE, MessageBoxButton.OK, MessageBoxImage.Hand);
                            return;
                        }
                        break;
                    case 3://UnitSetting
                        NiEATlog = "UnitSetting";
                        if (!UnitSettingInit())
                        {
                            WizardTabIndexUpdateFaile = true;
                            ShowTaskModalMessage(USB_OPEN_ERROR, VPH_COMMON_DIALOGTITLE, MessageBoxButton.OK, MessageBoxImage.Hand);
                            return;
                        }
                        break;
                    case 4://UnitSettingHB_HD_HE
                        NiEATlog = "UnitSettingHB_HD_HE";
                        if (!UnitSettingHB_HD_HEInit())
                        {
                            WizardTabIndexUpdateFaile = true;
                            ShowTaskModalMessage(USB_OPEN_ERROR, VPH_COMMON_DIALOGTITLE, MessageBoxButton.OK, MessageBoxImage.Hand);
                            return;
                        }
                        break;
                    case 5://PulseInput
                        NiEATlog = "PulseInput";
                        if (!PulseInputInit())
                        {
                            WizardTabIndexUpdateFaile = true;
                            ShowTaskModalMessage(USB_OPEN_ERROR, VPH_COMMON_DIALOGTITLE, MessageBoxButton.OK, MessageBoxImage.Hand);
                            return;
                        }
                        break;
                    case 6://PulseOutput
                        NiEATlog = "PulseOutput";
                        if (!PulseOutputInit())
                        {
                            WizardTabIndexUpdateFaile = true;
                            ShowTaskModalMessage(USB_OPEN_ERROR, VPH_COMMON_DIALOGTITLE, MessageBoxButton.OK, MessageBoxImage.Hand);
                            return;
                        }
                        break;
                    case 7://IOsetting
                        NiEATlog = "IOsetting";
                        if (!IOsettingInit())
                        {
                            WizardTabIndexUpdateFaile = true;
                            ShowTaskModalMessage(USB_OPEN_ERROR, VPH_COMMON_DIALOGTITLE, MessageBoxButton.OK, MessageBoxImage.Hand);
                            return;
                        }
                        break;
                    case 8://AutoTunings
                        // Entering AutoTunings repeats the restart-or-reset sequence that runs on
                        // leaving page 2. A refusal or failure undoes the move's step of processNo:
                        // it is incremented after a backward move and decremented after a forward one.
                        if (usb.CheckDevice())
                        {
                            try // CheckNeedRestartで例外（？）飛んだ場合を想定して
                            {
                                if (usb.IsNeedRestart()) // IsNeedRestart() ：COMの状態から、NDインターフェース切替に再起動が必要かどうか、読み取り専用、初回接続時のみ判定
                                {
                                    if (ShowTaskModalMessage(LanguageXmlSettings.getValue("commonDialogWarningReStart"), VPH_COMMON_DIALOGTITLE, MessageBoxButton.OKCancel, MessageBoxImage.Warning) != MessageBoxResult.OK) // OKじゃなかったら何もしない
                                    {
                                        NiEATlog = "Cancel Restart";
                                        // Trace: going from 9 back to 8 gives 9 > 8, so processNo
                                        // increases by 1. Going from 7 forward to 8 gives -1.
                                        processNo += (WizardTabIndex_ > value) ? 1 : -1;
                                        return;
                                    }
                                    if (!usb.Restart()) // 再起動
                                    {
                                        NiEATlog = "Fail Restart";
                                        processNo += (WizardTabIndex_ > value) ? 1 : -1;
                                        return;
                                    }
                                    Thread.Sleep(1000);
                                    int countnum = 0;
                                    // This loop has the same bounds as the one for leaving page 2:
                                    // it stops on the twelfth successful reopen or after
                                    // stopminTime tries, whichever comes first.
                                    for (int i = 0; i < stopminTime; i++)
                                    {
                                        try
                                        {
                                            if (usb.ReOpenDevice())
                                            {
                                                //ReOpenDeviceに成功した状態を10回判定する。
                                                if (countnum > 10)
                                                {
                                                    break;
                                                }
                                                else
                                                {
                                                    countnum++;
                                                }
                                            }
                                        }
                                        catch
                                        {
                                        }
                                        Thread.Sleep(moveminTime);
                                    }
                                    NiEATlog = "Restart Done";
                                }
                                else if (reflectflag == 1)
                                {
                                    NiEATlog = "ResetSignal100ms";
                                    usb.ResetSignal();
                                    reflectflag = -1;
                                }
                            }
                            catch
                            {
                                ShowTaskModalMessage(USB_OPEN_ERROR, VPH_COMMON_DIALOGTITLE, MessageBoxButton.OK, MessageBoxImage.Hand);
                                processNo += (WizardTabIndex_ > value) ? 1 : -1;
                                return;
                            }
                        }

                        NiEATlog = "AutoTunings";
                        // AutoTuningsInit runs only after the device step has passed, or when no
                        // device is present.
                        if (!AutoTuningsInit())
                        {
                            WizardTabIndexUpdateFaile = true;
                            ShowTaskModalMessage(USB_OPEN_ERROR, VPH_COMMON_DIALOGTITLE, MessageBoxButton.OK, MessageBoxImage.Hand);
                            return;
                        }
                        break;
                    case 9://Result
                        NiEATlog = "Result";
                        ResultInit();
                        break;
                    case 10://CommonResult
                        NiEATlog = "CommonResult";
                        CommonResultInit();
                        break;
                    case 11://DataCopy_Gain
                        NiEATlog = "DataCopy_Gain";
                        if (!GainDataCopyInit())
                        {
                            WizardTabIndexUpdateFaile = true;
                            ShowTaskModalMessage(USB_OPEN_ERROR, VPH_COMMON_DIALOGTITLE, MessageBoxButton.OK, MessageBoxImage.Hand);
                            return;
                        }
                        break;
                    case 12://DataCopy_SEL
                        NiEATlog = "DataCopy_SEL";
                        if (!SELDataCopyInit())
                        {
                            WizardTabIndexUpdateFaile = true;
                            ShowTaskModalMessage(USB_OPEN_ERROR, VPH_COMMON_DIALOGTITLE, MessageBoxButton.OK, MessageBoxImage.Hand);
                            return;
                        }
                        break;
                }
                // The index is stored and announced only after every gate and the init have
                // succeeded.
                WizardTabIndex_ = value;
                RaisePropertyChanged(() => WizardTabIndex);
            }
        }

        // AutoTuneページのTextBox
        public string AutoTuningsTextBox
        {
            get
            {
                return AutoTuningsTextBox_;
            }

            set
            {
                AutoTuningsTextBox_ = value;
                RaisePropertyChanged(() => AutoTuningsTextBox);
            }
        }
        // AutoTuneのモードボタンに表示されるテキスト
        public string WizardTuneSetting
        {
            get
            {
                return WizardTuneSetting_;
            }

            set
            {
                WizardTuneSetting_ = value;
                RaisePropertyChanged(() => WizardTuneSetting);
            }
        }
        // 次へのボタンを見せるかどうか
        public bool StepNextVisibility
        {
            get
            {
                return StepNextVisibility_;
            }
            set
            {
                StepNextVisibility_ = value;
                RaisePropertyChanged(() => StepNextVisibility);
            }
        }
        // 次へボタンが有効かどうか
        public bool NextbuttonEnable
        {
            get
            {
                return NextbuttonEnable_;
            }
            set
            {
                NextbuttonEnable_ = value;
                RaisePropertyChanged(() => NextbuttonEnable);
            }
        }
        // 戻るボタンを見せるかどうか
        public bool StepBackVisibility
        {
            get
            {
                return StepBackVisibility_;
            }
            set
            {
                StepBackVisibility_ = value;
                RaisePropertyChanged(() => StepBackVisibility);
            }
        }
        // 戻るボタンが有効化どうか
        public bool BackbuttonEnable
        {
            get
            {
                return BackbuttonEnable_;
            }
            set
            {
                BackbuttonEnable_ = value;
                RaisePropertyChanged(() => BackbuttonEnable);
            }
        }
        // 開始ページを見せるかどうか
        public bool StartVisibility
        {
            get
            {
                return StartVisibility_;
            }
            set
            {
                StartVisibility_ = value;
                RaisePropertyChanged(() => StartVisibility);
                // Every assignment, whether true or false, also reloads the start text from the
                // language settings.
                StartTextbox = LanguageXmlSettings.getValue("ObdeLorStart");
            }
        }
        // 開始ページの起動ボタンが有効化どうか
        public bool StartbuttonEnable
        {
            get
            {
                return StartbuttonEnable_;
            }
            set
            {
                StartbuttonEnable_ = value;
                RaisePropertyChanged(() => StartbuttonEnable);
            }
        }
        // 開始ページの説明ボックス
        public string StartTextbox
        {
            get
            {
                return StartTextbox_;
            }
            set
            {
                StartTextbox_ = value;
                RaisePropertyChanged(() => StartTextbox);
            }
        }
        // 開始ページの設定状態UpdateにおいてBackgroundを変更するかどうか
        public bool StartUpdateColor
        {
            get
            {
                return StartUpdateColor_;
            }
            set
            {
                StartUpdateColor_ = value;
                RaisePropertyChanged(() => StartUpdateColor);
            }
        }
        // Closeボタンが有効化どうか
        public bool ClosebuttonEnable
        {
            get
            {
                return ClosebuttonEnable_;
            }
            set
            {
                ClosebuttonEnable_ = value;
                RaisePropertyChanged(() => ClosebuttonEnable);
            }
        }
        // Paradiffボタンを見せるかどうか
        public bool ParadiffVisibility
        {
            get
            {
                return ParadiffVisibility_;
            }
            set
            {
                ParadiffVisibility_ = value;
                RaisePropertyChanged(() => ParadiffVisibility);
            }
        }
        // Paradiffボタンが有効化どうか
        public bool ParadiffbuttonEnable
        {
            get
            {
                return ParadiffbuttonEnable_;
            }
            set
            {
                ParadiffbuttonEnable_ = value;
                RaisePropertyChanged(() => ParadiffbuttonEnable);
            }
        }
        // AdjustGraphボタンを見せるかどうか
        public bool AdjustGraphVisibility
        {
            get
            {
                return AdjustGraphVisibility_;
            }
            set
            {
                AdjustGraphVisibility_ = value;
                RaisePropertyChanged(() => AdjustGraphVisibility);
            }
        }
        // AdjustGraphボタンが有効化どうか
        public bool AdjustGraphbuttonEnable
        {
            get
            {
                return AdjustGraphbuttonEnable_;
            }
            set
            {
                AdjustGraphbuttonEnable_ = value;
                RaisePropertyChanged(() => AdjustGraphbuttonEnable);
            }
        }
        // DataCopyボタンが表示化どうか
        public bool DataCopyVisibility
        {
            get
            {
                return DataCopyVisibility_;
            }
            set
            {
                DataCopyVisibility_ = value;
                RaisePropertyChanged(() => DataCopyVisibility);
            }
        }
        // DataCopyボタンが有効化どうか
        public bool DataCopybuttonEnable
        {
            get
            {
                return DataCopybuttonEnable_;
            }
            set
            {
                DataCopybuttonEnable_ = value;
                RaisePropertyChanged(() => DataCopybuttonEnable);
            }
        }
        // 実行中ページを見せるかどうか
        public bool RunningVisibility
        {
            get
            {
                return RunningVisibility_;
            }
            set
            {
                RunningVisibility_ = value;
                RaisePropertyChanged(() => RunningVisibility);
            }
        }
        // 実行中ページの背景色
        public Brush RunningBackColor
        {
            get
            {
                return RunningBackColor_;
            }
            set
            {
                RunningBackColor_ = value;
                RaisePropertyChanged(() => RunningBackColor);
            }
        }
        // AutoTuneモードにSimpleかDetailどちらかを選択したか取得する。
        public WizardViewModel.tuneselect SelectedMode
        {
            get
            {
                return SelectedMode_;
            }
            set
            {
                SelectedMode_ = value;
                RaisePropertyChanged(() => SelectedMode);
            }
        }
        // UnitSettingページのRunボタンが有効化どうか
        public bool SettingUnitEnable
        {
            get
            {
                return SettingUnitEnable_;
            }
            set
            {
                SettingUnitEnable_ = value;
                RaisePropertyChanged(() => SettingUnitEnable);
            }
        }
        // IOSettingページのRunボタンが有効化どうか
        public bool SettingIOEnable
        {
            get
            {
                return SettingIOEnable_;
            }
            set
            {
                SettingIOEnable_ = value;
                RaisePropertyChanged(() => SettingIOEnable);
            }
        }
        // AutoTune1ページのRunボタンが有効化どうか
        public bool SettingAutotune1Enable
        {
            get
            {
                return SettingAutotune1Enable_;
            }
            set
            {
                SettingAutotune1Enable_ = value;
                RaisePropertyChanged(() => SettingAutotune1Enable);
            }
        }
        // AutoTune2ページのRunボタンが有効化どうか
        public bool SettingAutotune2Enable
        {
            get
            {
                return SettingAutotune2Enable_;
            }
            set
            {
                SettingAutotune2Enable_ = value;
                RaisePropertyChanged(() => SettingAutotune2Enable);
            }
        }
        // AutoTune3ページのRunボタンが有効化どうか
        public bool SettingAutotune3Enable
        {
            get
            {
                return SettingAutotune3Enable_;
            }
            set
            {
                SettingAutotune3Enable_ = value;
                RaisePropertyChanged(() => SettingAutotune3Enable);
            }
        }
        // DataCopyページのRunボタンが有効化どうか
        public bool SettingDataCopyEnable
        {
            get
            {
                return SettingDataCopyEnable_;
            }
            set
            {
                SettingDataCopyEnable_ = value;
                RaisePropertyChanged(() => SettingDataCopyEnable);
            }
        }
        /// <summary>
        /// The array reference is stored as given, and no change notification is raised, so
        /// assigning it does not refresh bindings.
        /// </summary>
        public double[] AdjustWindowsVisibility
        {
            get
            {
                return AdjustWindowsVisibility_;
            }
            set
            {
                AdjustWindowsVisibility_ = value;
            }
        }




        /////////UnitSetting/////////
        //逐次設定を表示（変更不可）しているすべてのパネルのHeight
        public double UnitSimpleHeight
        {
            get
            {
                return UnitSimpleHeight_;
            }
            set
            {
                UnitSimpleHeight_ = value;
                RaisePropertyChanged(() => UnitSimpleHeight);
            }
        }

        //UnitSettingで使用しているチェックボックスここから

        //回転方向反転（CCW/CW）を選択「はい」
        public bool UnitMotorCCWYes
        {
            get
            {
                return UnitMotorCCWYes_;
            }
            set
            {
                // Each change is logged with the bool's text. For example, checking the box logs
                // "UnitMotorCCWYesTrue".
                NiEATlog = "UnitMotorCCWYes" + value.ToString();
                UnitMotorCCWYes_ = value;
                RaisePropertyChanged(() => UnitMotorCCWYes);
            }
        }
        //回転方向反転（CCW/CW）を選択「はい」
        public bool UnitMotorCWYes
        {
            get
            {
                return UnitMotorCWYes_;
            }
            set
            {
                NiEATlog = "UnitMotorCWYes" + value.ToString();
                UnitMotorCWYes_ = value;
                RaisePropertyChanged(() => UnitMotorCWYes);
            }
        }

        //逐次、詳細モードを切り替える変数
        public bool UnitSelectSimple
        {
            get
            {
                return UnitSelectSimple_;
            }
            set
            {
                // The backing field is set before the cascade, so setters called below that read
                // UnitSelectSimple (such as UnitMoveUnitIndex) already see the new value.
                UnitSelectSimple_ = value;


                // Only switching to simple mode runs the checks. Setting false just stores the
                // value and notifies.
                if (value)
                {
                    NiEATlog = "SelectSimple";
                    // diff marks values that simple mode cannot show. For DISC, it is set when the
                    // machine move is not 360 for unit two or not 0 for other units, when the
                    // position range is neither 0 nor (for unit two) 360, when the range switch is
                    // not 0, or when the ratio is not 1/1. double.Parse throws if a box holds text
                    // that is not a number. Example: unit two, machine move 360, range 180 gives
                    // diff true.
                    bool diff = false;
                    if (MotorType == "DISC")
                    {
                        if ((UnitMoveUnitIndex == Settingselectnum.two && double.Parse(machinemoveTextBox) != 360)
                            || (UnitMoveUnitIndex != Settingselectnum.two && double.Parse(machinemoveTextBox) != 0)
                            || (double.Parse(positionrangeTextBox) != 0 && UnitMoveUnitIndex == Settingselectnum.two && double.Parse(positionrangeTextBox) != 360)
                            || double.Parse(positionrangeswitchTextBox) != 0 || double.Parse(numeratorTextBox) != 1 || double.Parse(denominatorTextBox) != 1)
                        {
                            diff = true;
                        }
                        //逐次設定の時に拡張モードだと有効になる十進数以外を設定していたら
                        if (UnitMoveUnitIndex != Settingselectnum.two && (UnitMoveUnitIndex != Settingselectnum.seven || UnitDecimalpointIndex != 0)
                            && (UnitMoveUnitIndex != Settingselectnum.eight || UnitDecimalpointIndex != Settingdecimalnum.four))
                        {
                            diff = true;
                        }
                    }
                    else if (MotorType == "LINER")
                    {
                        // For LINER, every text box must hold its default (0 for the three move
                        // and range boxes, 1/1 for the ratio). The allowed units are three to six,
                        // seven with decimal index 0, and eight with decimal index four.
                        if (double.Parse(machinemoveTextBox) != 0 || double.Parse(positionrangeTextBox) != 0 || double.Parse(positionrangeswitchTextBox) != 0 || double.Parse(numeratorTextBox) != 1 || double.Parse(denominatorTextBox) != 1)
                        {
                            diff = true;
                        }
                        //逐次設定の時に拡張モードだと有効になる十進数以外を設定していたら
                        if (UnitMoveUnitIndex != Settingselectnum.three && UnitMoveUnitIndex != Settingselectnum.four
                            && UnitMoveUnitIndex != Settingselectnum.five && UnitMoveUnitIndex != Settingselectnum.six
                            && (UnitMoveUnitIndex != Settingselectnum.seven || UnitDecimalpointIndex != 0)
                            && (UnitMoveUnitIndex != Settingselectnum.eight || UnitDecimalpointIndex != Settingdecimalnum.four))
                        {
                            diff = true;
                        }
                    }

                    // When nothing differs, simple mode is entered without asking. When something
                    // does, the user must agree to have those values overwritten.
                    if (diff)
                    {
                        string message = string.Format(INVALID_PARAMETERS_INFO, COMMON_SETTING);

                        //ユーザへ逐詳変更の通知
                        if (ShowTaskModalMessage(message, VPH_COMMON_DIALOGTITLE, MessageBoxButton.YesNo, MessageBoxImage.Asterisk) == MessageBoxResult.Yes)
                        {
                            // On Yes, DISC values are rewritten to defaults that simple mode can
                            // show. For LINER, this path only hides the detail panel and leaves
                            // the text boxes as they are.
                            NiEATlog = "SelectSimpleUnitChange";
                            if (MotorType == "DISC")
                            {
                                switch (UnitMoveUnitIndex)
                                {
                                    //1.のみ
                                    case Settingselectnum.two:
                                        //10進数以外を選択していたら10進数の拡張モードを10進数にする。
                                        if (UnitDecimalpointIndex == Settingdecimalnum.eight)
                                        {
                                            // Under unit two, a decimal index of eight is replaced
                                            // by four. Other decimal choices are kept.
                                            UnitDecimalpointIndex = Settingdecimalnum.four;
                                        }
                                        machinemoveTextBox = "360";
                                        if (double.Parse(positionrangeTextBox) == 360)
                                        {
                                            UnitINDXEnableYes = true;
                                        }
                                        else
                                        {
                                            UnitINDXEnableYes = false;
                                        }
                                        UnitINDXEnable = true;
                                        UnitSimplepulse = true;
                                        UnitSimplekpulse = true;
                                        UnitSimpleother = true;
                                        break;
                                    //パルスのみ
                                    case Settingselectnum.seven:
                                        // Unit seven forces decimal index one, zeroes the move and
                                        // range boxes, and shows only the pulse panel.
                                        UnitDecimalpointIndex = Settingdecimalnum.one;
                                        machinemoveTextBox = "0";
                                        positionrangeTextBox = "0";
                                        UnitINDXEnableYes = false;
                                        UnitINDXEnable = false;
                                        UnitSimplepulse = true;
                                        UnitSimplekpulse = false;
                                        UnitSimpleother = false;
                                        break;
                                    //1000パルスのみ
                                    case Settingselectnum.eight:
                                        UnitDecimalpointIndex = Settingdecimalnum.four;
                                        machinemoveTextBox = "0";
                                        positionrangeTextBox = "0";
                                        UnitINDXEnableYes = false;
                                        UnitINDXEnable = false;
                                        UnitSimplepulse = false;
                                        UnitSimplekpulse = true;
                                        UnitSimpleother = false;
                                        break;
                                    //設定なし
                                    default:
                                        // Assigning unit two goes through the UnitMoveUnitIndex
                                        // setter. Since simple mode is already stored, that setter
                                        // also writes "360" and runs LostFocusmachinemove before
                                        // the lines below repeat it.
                                        UnitMoveUnitIndex = Settingselectnum.two;
                                        UnitDecimalpointIndex = Settingdecimalnum.four;
                                        machinemoveTextBox = "360";
                                        if (double.Parse(positionrangeTextBox) == 360)
                                        {
                                            UnitINDXEnableYes = true;
                                        }
                                        else
                                        {
                                            UnitINDXEnableYes = false;
                                        }
                                        UnitINDXEnable = true;
                                        UnitSimplepulse = true;
                                        UnitSimplekpulse = true;
                                        UnitSimpleother = true;
                                        break;
                                }
                                // All DISC branches then reset the range switch to 0 and the ratio
                                // to 1/1. The LostFocus handlers run afterwards so the dependent
                                // values follow the new text.
                                positionrangeswitchTextBox = "0";
                                numeratorTextBox = "1";
                                denominatorTextBox = "1";
                                LostFocusmachinemove();//1回転当たりの機械可動量TextBoxのLostFocusForSimpleと同じ処理
                                LostFocuspositionrange();//UnitINDXが360になる条件を支配する情報を所持しているUnit位置トラッキング範囲TextBoxのLostFocusForSimpleと同じ処理
                                LostFocuspositionrangeswitch();
                            }

                            UnitSelectdegDetail = Visibility.Collapsed;
                        }
                        else
                        {
                            NiEATlog = "SelectSimpleUnitChangeCancel";

                            // On No, assigning UnitSelectdetail sets UnitSelectSimple back to
                            // false through its setter, and that setter raises the notification.
                            // The early return therefore skips the final RaisePropertyChanged, and
                            // the view still updates.
                            UnitSelectdetail = true;
                            UnitSelectdegDetail = Visibility.Visible;
                            return;
                        }

                    }
                    else
                    {
                        // Without a diff, only the panels are adjusted. UnitINDX is available only
                        // for unit two, and it is checked when the range is exactly 360.
                        if (UnitMoveUnitIndex == Settingselectnum.two)
                        {
                            UnitINDXEnable = true;
                            if (double.Parse(positionrangeTextBox) == 360)
                            {
                                UnitINDXEnableYes = true;
                            }
                            else
                            {
                                UnitINDXEnableYes = false;
                            }
                        }
                        else
                        {
                            UnitINDXEnableYes = false;
                            UnitINDXEnable = false;
                            // Every unit other than two and seven lands in the inner else, and
                            // this includes the LINER units three to six. Each of them gets the
                            // layout that shows only the kpulse panel.
                            if (UnitMoveUnitIndex == Settingselectnum.seven)
                            {
                                UnitSimplepulse = true;
                                UnitSimplekpulse = false;
                                UnitSimpleother = false;
                            }
                            else
                            {
                                UnitSimplepulse = false;
                                UnitSimplekpulse = true;
                                UnitSimpleother = false;
                            }
                        }
                        UnitSelectdegDetail = Visibility.Collapsed;
                    }

                    // Simple mode shows only the unit column that matches the motor type, at width
                    // 75. Any other MotorType leaves all three widths unchanged.
                    if (MotorType == "DISC")
                    {
                        UnitMoveUnitnonWidth = 0;
                        UnitMoveUnitdegWidth = 75;
                        UnitMoveUnitlinearWidth = 0;
                        UnitSelectdegSimple = Visibility.Visible;
                    }
                    else if (MotorType == "LINER")
                    {
                        UnitMoveUnitnonWidth = 0;
                        UnitMoveUnitdegWidth = 0;
                        UnitMoveUnitlinearWidth = 75;
                        UnitSelectdegSimple = Visibility.Collapsed;
                    }

                    // A height of 30 shows the read-only simple panels. Detail mode collapses them
                    // to 0.
                    UnitSimpleHeight = 30;
                }
                RaisePropertyChanged(() => UnitSelectSimple);
            }
        }

        //逐次、詳細モードを切り替える変数
        public bool UnitSelectdetail
        {
            get
            {
                return UnitSelectdetail_;
            }
            set
            {
                UnitSelectdetail_ = value;


                // Detail mode opens all three unit columns and all panels. It then clears
                // UnitSelectSimple, which only stores false and notifies, because the false path
                // runs none of the simple-mode checks.
                if (value)
                {
                    NiEATlog = "SelectDetail";
                    UnitMoveUnitnonWidth = 75;
                    UnitMoveUnitdegWidth = 75;
                    UnitMoveUnitlinearWidth = 75;

                    UnitSimplepulse = true;
                    UnitSimplekpulse = true;
                    UnitSimpleother = true;



                    UnitSimpleHeight = 0;
                    UnitSelectSimple = false;

                    UnitSelectdegDetail = Visibility.Visible;

                    LostFocusmachinemove();//逐次設定に"1回転当たりの機械可動量"を表示すると10進数以外の単位は選べないので強制的に10進数に変更する
                    LostFocuspositionrange();//逐次設定に"Unit位置トラッキング範囲"を表示するとUnitINDXは必ずしも存在するとは限らなくて存在しなくなってしまう可能性があるのでそこを補正する。
                    LostFocuspositionrangeswitch();//どちらかは必ず存在する事にする。
                }
                else
                {
                    // Clearing detail mode only hides its panel. UnitSelectSimple is not set back
                    // to true here.
                    UnitSelectdegDetail = Visibility.Collapsed;
                }

                RaisePropertyChanged(() => UnitSelectdetail);
            }
        }


        //逐次設定を表示しているパネルのVisibility
        public Visibility UnitSelectdegSimple
        {
            get
            {
                return UnitSelectdegSimple_;
            }
            set
            {
                UnitSelectdegSimple_ = value;
                RaisePropertyChanged(() => UnitSelectdegSimple);
            }
        }
        //詳細設定を表示しているパネルのVisibility
        public Visibility UnitSelectdegDetail
        {
            get
            {
                return UnitSelectdegDetail_;
            }
            set
            {
                UnitSelectdegDetail_ = value;
                RaisePropertyChanged(() => UnitSelectdegDetail);
            }
        }


        public Settingselectnum UnitMoveUnitIndex
        {
            get
            {
                return UnitMoveUnitIndex_;
            }
            set
            {
                // The log text uses the enum member name. For example, choosing seven logs
                // "UnitMoveUnitIndexseven".
                NiEATlog = "UnitMoveUnitIndex" + value.ToString();
                UnitMoveUnitIndex_ = value;
                // UnitMoveUnitText is indexed by the enum's integer value. While the list is still
                // null, the displayed unit text is not updated.
                if (UnitMoveUnitText != null)
                {

                    UnitMoveUnitTextbox = UnitMoveUnitText[(int)value];
                }
                // The unit choice rewrites panels, decimal point and machine move only in simple
                // mode. In detail mode it is just stored.
                if (UnitSelectSimple)
                {
                    if (value == Settingselectnum.seven)
                    {
                        //10進数のインデックス
                        UnitSimplepulse = true;
                        UnitSimplekpulse = false;
                        UnitSimpleother = false;
                        // In simple mode, unit seven pairs with decimal index one and unit eight
                        // with decimal index four, which are the combinations that the simple-mode
                        // check in UnitSelectSimple accepts.
                        UnitDecimalpointIndex = Settingdecimalnum.one;
                    }
                    else if (value == Settingselectnum.eight)
                    {
                        //1000進数のインデックス
                        UnitSimplepulse = false;
                        UnitSimplekpulse = true;
                        UnitSimpleother = false;
                        UnitDecimalpointIndex = Settingdecimalnum.four;
                    }
                    else
                    {
                        UnitSimplepulse = true;
                        UnitSimplekpulse = true;
                        UnitSimpleother = true;
                    }
                    // Unit two enables UnitINDX and sets the machine move to "360". Every other
                    // unit disables UnitINDX and sets it to "0". In both cases
                    // LostFocusmachinemove then applies the new text.
                    if (value == Settingselectnum.two)
                    {
                        UnitINDXEnable = true;
                        if (UnitSelectSimple)
                        {
                            machinemoveTextBox = "360";
                            LostFocusmachinemove();
                        }
                    }
                    else
                    {
                        UnitINDXEnableYes = false;
                        UnitINDXEnable = false;
                        if (UnitSelectSimple)
                        {
                            machinemoveTextBox = "0";
                            LostFocusmachinemove();
                        }
                    }
                }
                RaisePropertyChanged(() => UnitMoveUnitIndex);
            }
        }
    }
}
