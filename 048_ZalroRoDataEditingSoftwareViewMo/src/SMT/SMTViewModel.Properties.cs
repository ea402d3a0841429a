/*
 * Bindable properties and window lifecycle hooks for the SMT screen, which covers test-run,
 * switch-box, real-time gain and oscilloscope settings. Most setters store a backing field and
 * raise PropertyChanged. Some setters do more: they write to the device through `usb`, set
 * `OscPosDrawRequest`, or keep related properties consistent, such as the tab visibilities and the
 * StartIndex/EndIndex pair. OnInitialize loads oscilloscope settings and must leave `condition_`
 * with at least two channels. OnClosing can refuse to close, offer to write real-time gain
 * differences, and restart the device before EndWindow. OnConnectionError reacts only to the
 * measuring task.
 */
using System;
using System.Windows;
using System.Windows.Threading;
using System.Xml.XPath;
using System.Collections.Generic;
using ZalroRo.Common.Mvvm;
using ZalroRo.Application.Windows;
using ZalroRo.Service;
using ZalroRo.Common.Graph.Lib;
using ZalroRo.Service.Status;
using ZalroRo.Application.Xml;
using ZalroRo.Common.Graph;
using ZalroRo.Common.Utility;
using System.Windows.Interactivity;
using ZalroRo.DataEditingSoftware.WindowSettings.OscTest;
using ZalroRo.Service.Oscilloscope;
using ZalroRo.Service.Parameter;
using System.Threading;
using ZalroRo.SystemCommon;
using ZalroRo.DeviceControlTask;
using DeviceTypes = ZalroRo.Application.Usb.Usb.DeviceTypes;

namespace ZalroRo.DataEditingSoftware.ViewModels.SMT
{
    public partial class SMTViewModel : ViewModelBase
    {
        #region 画面

        #region 選択項目関連

        public string RightButton
        {
            get => RightButton_;
            set
            {
                RightButton_ = value;
                RaisePropertyChanged(() => RightButton);
            }
        }

        /// <summary>
        /// Besides direct assignment, the TabIndex setter also sets this property each time the tab
        /// changes.
        /// </summary>
        public Visibility TabSettingVisibility
        {
            get => TabSettingVisibility_;
            set
            {
                TabSettingVisibility_ = value;
                RaisePropertyChanged(() => TabSettingVisibility);
            }
        }

        /// <summary>
        /// The TabIndex setter drives this property, and it is Visible only on tab 0.
        /// </summary>
        public Visibility TestRunButtonsVisible
        {
            get => TestRunButtonsVisible_;
            set
            {
                TestRunButtonsVisible_ = value;
                RaisePropertyChanged(() => TestRunButtonsVisible);
            }
        }

        /// <summary>
        /// The TabIndex setter drives this property, and it is Visible only on tab 1.
        /// </summary>
        public Visibility SwithBoxStartButtonVisible
        {
            get => SwithBoxStartButtonVisible_;
            set
            {
                SwithBoxStartButtonVisible_ = value;
                RaisePropertyChanged(() => SwithBoxStartButtonVisible);
            }
        }

        public bool NotchSetClearChecked
        {
            get => NotchSetClearChecked_;
            set
            {
                NotchSetClearChecked_ = value;
                RaisePropertyChanged(() => NotchSetClearChecked);
            }
        }

        public bool SettingEnable
        {
            get => SettingEnable_;
            set
            {
                SettingEnable_ = value;
                RaisePropertyChanged(() => SettingEnable);
            }
        }

        public bool DisPlaySettingEnable
        {
            get => DisPlaySettingEnable_;
            set
            {
                DisPlaySettingEnable_ = value;
                RaisePropertyChanged(() => DisPlaySettingEnable);
            }
        }

        /// <summary>
        /// This public auto-property is the backing store for Evaluationitem. Assigning to it
        /// directly changes the list without raising PropertyChanged, so bound views are not
        /// updated.
        /// </summary>
        public string[] Evaluationitem_ { get; set; }
        public string[] Evaluationitem
        {
            get => Evaluationitem_;
            set
            {
                Evaluationitem_ = value;
                RaisePropertyChanged(() => Evaluationitem);
            }
        }
        public int EvaluationIndex
        {
            get => EvaluationIndex_;
            set
            {
                EvaluationIndex_ = value;
                RaisePropertyChanged(() => EvaluationIndex);
            }
        }
        /// <summary>
        /// These three are plain auto-properties that raise no notification. TimeIndex parses
        /// Timeswitch entries with double.Parse, so each entry must be a numeric string in the
        /// current culture, or the setter throws.
        /// </summary>
        public string[] Scaleswitch { get; set; }
        public string[] Timeswitch { get; set; }
        public string[] Offsetswitch { get; set; }

        /// <summary>
        /// This setter only stores the index and sets OscPosDrawRequest. It raises no
        /// PropertyChanged, so bound views are not told of the change by this setter. TrqIndex,
        /// DevIndex and OffsetIndex follow the same pattern.
        /// </summary>
        public int SpdIndex
        {
            get => spdIndex_;
            set
            {
                spdIndex_ = value;
                OscPosDrawRequest = true;
            }
        }
        public int TrqIndex
        {
            get => trqIndex_;
            set
            {
                trqIndex_ = value;
                OscPosDrawRequest = true;
            }
        }
        public int DevIndex
        {
            get => devIndex_;
            set
            {
                devIndex_ = value;
                OscPosDrawRequest = true;
            }
        }
        public int TimeIndex
        {
            get => timeIndex_;
            set
            {
                // Unless positionCalcStop is set, this keeps currentPosition plus the Timeswitch
                // value at the selected index constant across the change. For example, with
                // currentPosition 0, an old entry "10" and a new entry "5": cur = 10, newPosition
                // = 10 - 5 = 5, and currentPosition becomes 5.
                if (positionCalcStop == false)
                {
                    // This line reads the old index from timeIndex_, so the field must not be
                    // overwritten before this calculation. An index outside Timeswitch throws here
                    // before anything is stored.
                    double cur = currentPosition + double.Parse(Timeswitch[timeIndex_]);
                    newPosition = cur - double.Parse(Timeswitch[value]);
                    currentPosition = newPosition;
                }
                timeIndex_ = value;
                OscPosDrawRequest = true;
                RaisePropertyChanged(() => TimeIndex);
            }
        }
        public int OffsetIndex
        {
            get => OffsetIndex_;
            set
            {
                OffsetIndex_ = value;
                OscPosDrawRequest = true;
            }
        }

        public bool OffsetEnable
        {
            get => OffsetEnable_;
            set
            {
                OffsetEnable_ = value;
                RaisePropertyChanged(() => OffsetEnable);
            }
        }

        public string TargetDeviation
        {
            get => TargetDeviation_;
            set
            {
                TargetDeviation_ = value;
                RaisePropertyChanged(() => TargetDeviation);
            }
        }

        public string PauseResume
        {
            get => PauseResume_;
            set
            {
                PauseResume_ = value;
                RaisePropertyChanged(() => PauseResume);
            }
        }

        public bool PauseResumeEnable
        {
            get => PauseResumeEnable_;
            set
            {
                PauseResumeEnable_ = value;
                RaisePropertyChanged(() => PauseResumeEnable);
            }
        }

        public bool OscSaveEnable
        {
            get => OscSaveEnable_;
            set
            {
                OscSaveEnable_ = value;
                RaisePropertyChanged(() => OscSaveEnable);
            }
        }

        public Visibility SaveVisibility
        {
            get => SaveVisibility_;
            set
            {
                SaveVisibility_ = value;
                RaisePropertyChanged(() => SaveVisibility);
            }
        }

        public Visibility ProgressVisibility
        {
            get => ProgressVisibility_;
            set
            {
                ProgressVisibility_ = value;
                RaisePropertyChanged(() => ProgressVisibility);
            }
        }

        /// <summary>
        /// This property is read-only and never raises PropertyChanged, so a change to ProgressMax_
        /// is not pushed to bindings.
        /// </summary>
        public double ProgressMax => ProgressMax_;

        public double ProgressValue
        {
            get => ProgressValue_;
            set
            {
                ProgressValue_ = value;
                RaisePropertyChanged(() => ProgressValue);
            }
        }

        public int TabIndex
        {
            get => TabIndex_;
            set
            {
                // Tab 0 shows the settings panel and the test-run buttons. Tab 1 shows the
                // settings panel and the switch-box start button. Any other value, including
                // negative ones, hides all three. The visibilities are updated before TabIndex_ is
                // stored and notified.
                if (value == 0)//TestRun
                {
                    TabSettingVisibility = Visibility.Visible;
                    TestRunButtonsVisible = Visibility.Visible;
                    SwithBoxStartButtonVisible = Visibility.Collapsed;
                }
                else if (value == 1)//SwitchBox
                {
                    TabSettingVisibility = Visibility.Visible;
                    TestRunButtonsVisible = Visibility.Collapsed;
                    SwithBoxStartButtonVisible = Visibility.Visible;
                }
                else
                {
                    TabSettingVisibility = Visibility.Collapsed;
                    TestRunButtonsVisible = Visibility.Collapsed;
                    SwithBoxStartButtonVisible = Visibility.Collapsed;
                }
                TabIndex_ = value;
                RaisePropertyChanged(() => TabIndex);
            }
        }

        public int TabRealIndex
        {
            get => TabRealIndex_;
            set
            {
                // The field is stored and notified before the device work, so the TabRealIndex
                // reads inside the try already see the new tab.
                TabRealIndex_ = value;
                RaisePropertyChanged(() => TabRealIndex);
                try
                {
                    if (TabRealIndex == 0)//URT
                    {
                        // Only on tab 0, a value derived from the gain selection is written to the
                        // Controller at TuningLvDevicenum. For example, RealTimeGainSelectIndex 2
                        // adds 8 to FB_FILTER_RECIEVED_INTERVAL.
                        usb.WriteLongData(DeviceTypes.Controller, TuningLvDevicenum, FB_FILTER_RECIEVED_INTERVAL + 4 * RealTimeGainSelectIndex);
                    }
                    ReadRAMdata();
                    // Assigning FBselect to itself re-runs its setter. That writes the current
                    // selection back to the device and refreshes the filter rows after the RAM
                    // reload. The FBselect setter catches its own failures and shows a modal
                    // message.
                    FBselect = FBselect;
                    // This check runs after ReadRAMdata, so it uses the freshly read Enable flag
                    // of the ATLvindex row. The message is queued with BeginInvoke at Background
                    // priority, so the setter returns before the dialog appears.
                    if (TabRealIndex == 0 && !RTD_List[ATLvindex].Enable)//URT
                    {
                        System.Windows.Application.Current.Dispatcher.BeginInvoke(new Action(() => System.Windows.MessageBox.Show(SMT_ATLV_SETTING_OPERATE_ERROR, LanguageXmlSettings.SOFTWARE_NAME, MessageBoxButton.OK, MessageBoxImage.Error)),DispatcherPriority.Background);
                    }
                }
                catch//Connect Error
                {
                    System.Windows.Application.Current.Dispatcher.BeginInvoke(new Action(() => System.Windows.MessageBox.Show(MESSAGE_CONNECT_ERROR, LanguageXmlSettings.SOFTWARE_NAME, MessageBoxButton.OK, MessageBoxImage.Error)), DispatcherPriority.Background);
                }
                // The list view is refreshed whether the device work succeeded or failed.
                UpdateRTD_ListView();
            }
        }

        public bool RadioTestrunEnable
        {
            get => RadioTestrunEnable_;
            set
            {
                // While Communicatioflag is set, every assignment is forced to false. The
                // requested value is not remembered, so it has to be assigned again after the flag
                // clears.
                if (Communicatioflag) value = false;
                RadioTestrunEnable_ = value;
                RaisePropertyChanged(() => RadioTestrunEnable);
            }
        }

        public bool RadioSwitchBoxEnable
        {
            get => RadioSwitchBoxEnable_;
            set
            {
                RadioSwitchBoxEnable_ = value;
                RaisePropertyChanged(() => RadioSwitchBoxEnable);
            }
        }

        public bool RadioTabSwitchChecked
        {
            get => RadioTabSwitchChecked_;
            set
            {
                RadioTabSwitchChecked_ = value;
                RaisePropertyChanged(() => RadioTabSwitchChecked);
            }
        }

        public bool RadioTabRealChecked
        {
            get => RadioTabRealChecked_;
            set
            {
                RadioTabRealChecked_ = value;
                RaisePropertyChanged(() => RadioTabRealChecked);
            }
        }

        public bool SwitchBoxTabEnabled
        {
            get => SwitchBoxTabEnabled_;
            set
            {
                SwitchBoxTabEnabled_ = value;
                RaisePropertyChanged(() => SwitchBoxTabEnabled);
            }
        }

        public bool SwitchBoxEnabled
        {
            get => SwitchBoxEnabled_;
            set
            {
                // This works the same way as RadioTestrunEnable: while Communicatioflag is set,
                // the switch box stays disabled whatever is assigned.
                if (Communicatioflag) value = false;
                SwitchBoxEnabled_ = value;
                RaisePropertyChanged(() => SwitchBoxEnabled);
            }
        }

        public bool SwitchBoxStartEnabled
        {
            get => SwitchBoxStartEnabled_;
            set
            {
                SwitchBoxStartEnabled_ = value;
                RaisePropertyChanged(() => SwitchBoxStartEnabled);
            }
        }
        public string[] SSitem_ { get; set; }
        public string[] SSitem
        {
            get => SSitem_;
            set
            {
                SSitem_ = value;
                RaisePropertyChanged(() => SSitem);
            }
        }
        public int StartIndex
        {
            get => StartIndex_;
            set
            {
                // StartIndex_ is stored before the cross-check so that the nested EndIndex setter
                // sees the new start and stops. For example, setting StartIndex to 5 while
                // EndIndex is 3 sets EndIndex to 5. The check 5 < 5 there is false, so there is no
                // further recursion.
                StartIndex_ = value;
                if (value > EndIndex)
                {
                    EndIndex = value;
                }
                RaisePropertyChanged(() => StartIndex);
            }
        }
        public int EndIndex
        {
            get => EndIndex_;
            set
            {
                // This mirrors StartIndex and keeps StartIndex <= EndIndex by pulling the start
                // down. For example, setting EndIndex to 2 while StartIndex is 4 makes StartIndex
                // 2.
                EndIndex_ = value;
                if (value < StartIndex)
                {
                    StartIndex = value;
                }
                RaisePropertyChanged(() => EndIndex);
            }
        }
        public bool AutoloopChecked
        {
            get => AutoloopChecked_;
            set
            {
                AutoloopChecked_ = value;
                // The enabled state follows the check directly, without looking at
                // AutoCheckEnabled.
                AutoloopEnabled = value;
                RaisePropertyChanged(() => AutoloopChecked);
            }
        }
        public bool AutoZSTChecked
        {
            get => AutoZSTChecked_;
            set
            {
                // Checking also drives both the enabled state and the command's enabled state.
                // Only AutoZSTEnabled is later adjusted by AutoCheckEnabled.
                AutoZSTChecked_ = value;
                AutoZSTEnabled = value;
                AutoZSTCommandEnabled = value;
                RaisePropertyChanged(() => AutoZSTChecked);
            }
        }
        public bool AutoCheckEnabled
        {
            get => AutoCheckEnabled_;
            set
            {
                AutoCheckEnabled_ = value;
                // Disabling turns off both auto options. Enabling turns back on only those whose
                // check box is set, and an unchecked option keeps its current enabled state.
                // AutoZSTCommandEnabled is never touched here.
                if (value == false)
                {
                    AutoloopEnabled = value;
                    AutoZSTEnabled = value;
                }
                else
                {
                    if (AutoloopChecked == true)
                    {
                        AutoloopEnabled = value;
                    }
                    if (AutoZSTChecked == true)
                    {
                        AutoZSTEnabled = value;
                    }
                }
                RaisePropertyChanged(() => AutoCheckEnabled);
            }
        }
        public bool AutoloopEnabled
        {
            get => AutoloopEnabled_;
            set
            {
                AutoloopEnabled_ = value;
                RaisePropertyChanged(() => AutoloopEnabled);
            }
        }
        public bool AutoZSTEnabled
        {
            get => AutoZSTEnabled_;
            set
            {
                AutoZSTEnabled_ = value;
                RaisePropertyChanged(() => AutoZSTEnabled);
            }
        }
        public bool AutoZSTCommandEnabled
        {
            get => AutoZSTCommandEnabled_;
            set
            {
                AutoZSTCommandEnabled_ = value;
                RaisePropertyChanged(() => AutoZSTCommandEnabled);
            }
        }
        public string AutoZSTContent
        {
            get => AutoZSTContent_;
            set
            {
                AutoZSTContent_ = value;
                RaisePropertyChanged(() => AutoZSTContent);
            }
        }
        public string[] Timeitem_ { get; set; }
        public string[] Timeitem
        {
            get => Timeitem_;
            set
            {
                Timeitem_ = value;
                RaisePropertyChanged(() => Timeitem);
            }
        }
        /// <summary>
        /// This is a public backing auto-property, so writing it directly skips the AutotimeIndex
        /// notification.
        /// </summary>
        public int AutotimeIndex_ { get; set; }
        public int AutotimeIndex
        {
            get => AutotimeIndex_;
            set
            {
                AutotimeIndex_ = value;
                RaisePropertyChanged(() => AutotimeIndex);
            }
        }

        public bool SwitchboxWatchEnable
        {
            get => SwitchboxWatchEnable_;
            set
            {
                // The label is set before the watch flag is stored: START when watching is
                // enabled, COMMON_STOP otherwise.
                if (value) AutoStartStopContent = START;
                else AutoStartStopContent = COMMON_STOP;
                SwitchboxWatchEnable_ = value;
                RaisePropertyChanged(() => SwitchboxWatchEnable);
            }
        }

        public string AutoStartStopContent
        {
            get => AutoStartStopContent_;
            set
            {
                AutoStartStopContent_ = value;
                RaisePropertyChanged(() => AutoStartStopContent);
            }
        }
        #endregion

        #region RealTime
        public string FBtext { get; set; }
        /// <summary>
        /// FBselect uses FBdata.Type and FBdata.RAM_no. If FBdata is null when FBselect is
        /// assigned, the resulting exception is caught there and reported as a connection error.
        /// </summary>
        public RealTimeData FBdata { get; set; }
        public bool OneTimeChecked
        {
            get => OneTimeChecked_;
            set
            {
                OneTimeChecked_ = value;
                RaisePropertyChanged(() => OneTimeChecked);
            }
        }
        public bool TenTimeChecked
        {
            get => TenTimeChecked_;
            set
            {
                TenTimeChecked_ = value;
                RaisePropertyChanged(() => TenTimeChecked);
            }
        }
        public bool SynchroChecked
        {
            get => SynchroChecked_;
            set
            {
                // Turning the option on first calls UpdateSynchropara, and a false result forces
                // the check off. The change is still notified, so a bound check box reverts.
                // Turning it off calls nothing.
                if (value && !UpdateSynchropara())
                {
                    value = false;
                }
                SynchroChecked_ = value;
                RaisePropertyChanged(() => SynchroChecked);
            }
        }

        public string[] FBsettingitem { get; set; }

        public int FBselect
        {
            get => FBselect_;
            set
            {
                // The selection is stored before the device write, so the field holds the new
                // value even if the write fails.
                FBselect_ = value;
                try
                {
                    usb.WriteWordData(FBdata.Type, FBdata.RAM_no, value);
                    // Selection 0 only writes to the device and enables the filter controls. Any
                    // other value disables them and waits for the device to clear the word back to
                    // 0.
                    if (value == 0)//Disable
                    {
                        FBEnabled = true;
                    }
                    else
                    {
                        FBEnabled = false;
                        int i = 0;
                        // Each poll blocks the calling thread for FB_FILTER_RECIEVED_INTERVAL
                        // milliseconds and adds that to i. Once i exceeds FB_FILTER_TIMEOUT, a
                        // message is shown and waiting stops, but the row refresh below still
                        // runs.
                        while (usb.ReadWordData(FBdata.Type, FBdata.RAM_no) != 0)
                        {
                            Thread.Sleep(FB_FILTER_RECIEVED_INTERVAL);
                            i += FB_FILTER_RECIEVED_INTERVAL;
                            if (FB_FILTER_TIMEOUT < i)
                            {
                                System.Windows.MessageBox.Show(MESSAGE_FBFILTER_TIMEOUT, LanguageXmlSettings.SOFTWARE_NAME, MessageBoxButton.OK, MessageBoxImage.Error);
                                break;
                            }
                        }
                        // Every row whose Parameter_no equals FBFilter_PNum is reloaded from the
                        // Driver. Other rows keep their previous values.
                        for (int x = 0; x < RTD_List.Count; x++)
                        {
                            if (RTD_List[x].Parameter_no == FBFilter_PNum)
                            {
                                int val = usb.ReadLongData(DeviceTypes.Driver, RTD_List[x].RAM_no);
                                // A nonzero Start_pos keeps only the decimal digits from Start_pos
                                // to End_pos, counted from 1 at the least significant digit. For
                                // example, val 12345 with Start_pos 2 and End_pos 3 gives 12345 %
                                // 1000 = 345, then 345 / 10 = 34. Start_pos 0 keeps the whole
                                // value.
                                if (RTD_List[x].Start_pos != 0)
                                {
                                    int dec = 1;
                                    for (int n = 0; n < RTD_List[x].End_pos; n++)
                                    {
                                        dec *= 10;
                                    }
                                    val %= dec;
                                    dec = 1;
                                    for (int n = 1; n < RTD_List[x].Start_pos; n++)
                                    {
                                        dec *= 10;
                                    }
                                    val /= dec;
                                }
                                RTD_List[x].Value = val;
                                // The display text is the raw value scaled by Decimal and
                                // formatted with the Digit format string. Pretext is set to the
                                // same text.
                                RTD_List[x].Text = (RTD_List[x].Value * RTD_List[x].Decimal).ToString(RTD_List[x].Digit);
                                RTD_List[x].Pretext = RTD_List[x].Text;
                            }
                        }
                        UpdateRTD_ListView();
                    }
                }
                catch//Connect Error
                {
                    // This message is shown synchronously, unlike the deferred messages in
                    // TabRealIndex. The notification below is raised on both paths.
                    System.Windows.MessageBox.Show(MESSAGE_CONNECT_ERROR, LanguageXmlSettings.SOFTWARE_NAME, MessageBoxButton.OK, MessageBoxImage.Error);
                }
                RaisePropertyChanged(() => FBselect);
            }
        }
        public bool FBEnabled
        {
            get => FBEnabled_;
            set
            {
                FBEnabled_ = value;
                RaisePropertyChanged(() => FBEnabled);
            }
        }

        public string[] Filtersettingitem { get; set; }

        public int FBFilterselect
        {
            get => FBFilterselect_;
            set
            {
                FBFilterselect_ = value;
                RaisePropertyChanged(() => FBFilterselect);
            }
        }
        public int TrqFilterselect
        {
            get => TrqFilterselect_;
            set
            {
                TrqFilterselect_ = value;
                RaisePropertyChanged(() => TrqFilterselect);
            }
        }
        public string[] RealTimeGainSelect { get; set; }
        public int RealTimeGainSelectIndex
        {
            get => RealTimeGainSelectIndex_;
            set
            {
                RealTimeGainSelectIndex_ = value;
                try
                {
                    // This follows the same device sequence as TabRealIndex but without re-running
                    // FBselect. Its messages are modal and synchronous, and the list is refreshed
                    // before the index is notified.
                    if (TabRealIndex == 0)//URT
                    {
                        usb.WriteLongData(DeviceTypes.Controller, TuningLvDevicenum, FB_FILTER_RECIEVED_INTERVAL + 4 * RealTimeGainSelectIndex);
                    }
                    ReadRAMdata();
                    if (TabRealIndex == 0 && !RTD_List[ATLvindex].Enable)//URT
                    {
                        System.Windows.MessageBox.Show(SMT_ATLV_SETTING_OPERATE_ERROR, LanguageXmlSettings.SOFTWARE_NAME, MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                }
                catch//Connect Error
                {
                    System.Windows.MessageBox.Show(MESSAGE_CONNECT_ERROR, LanguageXmlSettings.SOFTWARE_NAME, MessageBoxButton.OK, MessageBoxImage.Error);
                }
                UpdateRTD_ListView();
                RaisePropertyChanged(() => RealTimeGainSelectIndex);
            }
        }

        public string CurrentGainNumber
        {
            get => CurrentGainNumber_;
            set
            {
                CurrentGainNumber_ = value;
                RaisePropertyChanged(() => CurrentGainNumber);
            }
        }

        public Visibility TuningModeVisibility
        {
            get => TuningModeVisibility_;
            set
            {
                TuningModeVisibility_ = value;
                RaisePropertyChanged(() => TuningModeVisibility);
            }
        }

        public Visibility FFTModeVisibility
        {
            get => FFTModeVisibility_;
            set
            {
                FFTModeVisibility_ = value;
                RaisePropertyChanged(() => FFTModeVisibility);
            }
        }

        public Visibility ChatteringVisibility
        {
            get => ChatteringVisibility_;
            set
            {
                ChatteringVisibility_ = value;
                RaisePropertyChanged(() => ChatteringVisibility);
            }
        }
        public string[] WindowSizeitem_ { get; set; }
        public string[] WindowSizeitem
        {
            get => WindowSizeitem_;
            set
            {
                WindowSizeitem_ = value;
                RaisePropertyChanged(() => WindowSizeitem);
            }
        }
        public int WindowSizeIndex
        {
            get => WindowSizeIndex_;
            set
            {
                // The integer is cast to WindowSize. Any value without a named case takes the
                // default branch, which gives the same size as XS. M is 850 by 1200 and S is 700
                // by 1200 (height by width).
                switch ((WindowSize)value)
                {
                    case WindowSize.XS:
                        WindowHeight = 700;
                        WindowWidth = FB_FILTER_TIMEOUT;
                        break;
                    case WindowSize.S:
                        WindowHeight = 700;
                        WindowWidth = 1200;
                        break;
                    case WindowSize.M:
                        WindowHeight = 850;
                        WindowWidth = 1200;
                        break;
                    case WindowSize.L:
                        WindowHeight = FB_FILTER_TIMEOUT;
                        WindowWidth = 1500;
                        break;
                    default:
                        WindowHeight = 700;
                        WindowWidth = FB_FILTER_TIMEOUT;
                        break;
                }
                WindowSizeIndex_ = value;
                RaisePropertyChanged(() => WindowSizeIndex);
            }
        }
        public string Trqlevel
        {
            get => Trqlevel_;
            set
            {
                // CheckInputRange receives the backing and previous-value fields by ref along with
                // the limits and format. Only on a true result is TrqLevel parsed from
                // preTrqlevel, not from the raw input, and the Resonance collection cleared. On
                // false, this setter raises no notification.
                if (CheckInputRange(value, ref Trqlevel_, ref preTrqlevel, TrqlevelMIN, TrqlevelMAX, F3))
                {
                    TrqLevel = double.Parse(preTrqlevel);
                    Resonance.Clear();
                    RaisePropertyChanged(() => Trqlevel);
                }
            }
        }
        public string Freqlevel
        {
            get => Freqlevel_;
            set
            {
                // This works the same way as Trqlevel, but the range is fixed at 50 to 2000 and
                // uses the F0 format.
                if (CheckInputRange(value, ref Freqlevel_, ref preFreqlevel, 50d, 2000d, F0))
                {
                    FreqLevel = double.Parse(preFreqlevel);
                    Resonance.Clear();
                    RaisePropertyChanged(() => Freqlevel);
                }
            }
        }
        #endregion

        #endregion

        #region  機能
        #region 初期化
        protected override void OnInitialize(object parameter)
        {
            // The order matters here. The settings file is loaded into OscData and the parameter
            // window is created before OscConditionIni. The TrqStop read then indexes
            // ChannelList[1], so condition_ must hold at least two channels by that point.
            string SettingFile = MakeSettingFilePath();
            OscData = OscilloscopeReader.LoadSettingsFile(SettingFile);
            paramsWin = new ParameterSettingWindow(base.Connection, false, false, false, false, false);
            OscConditionIni();
            TrqStop = condition_.ChannelList[1].MeasuringTarget.DisplayMaxValueText;
            usb.SelfDiagnosisCountUp();
        }
        #endregion

        #region 終了
        protected override bool OnClosing()
        {
            // Returning false keeps the window open. Closing is refused while a measurement runs
            // or data is being saved.
            if (IsMeasuring)
            {
                System.Windows.MessageBox.Show(CANT_CLOSE, LanguageXmlSettings.SOFTWARE_NAME, MessageBoxButton.OK, MessageBoxImage.Error);
                return false;
            }
            if (this.saving)
            {
                System.Windows.MessageBox.Show(SMT_SAVINGDATA_CANTCLOSE, LanguageXmlSettings.SOFTWARE_NAME, MessageBoxButton.OK, MessageBoxImage.Error);
                return false;
            }
            //Realtime gain diff
            Dictionary<int, int> Diff;
            try
            {
                // If the ROM/RAM comparison throws, the window ends and closes at once. No gain or
                // self-diagnosis prompts are shown in that case.
                Diff = CheckROMRAMdiff();
            }
            catch
            {
                EndWindow();
                return true;
            }
            // A null Diff means there is nothing to confirm, and the gain prompt is skipped.
            if (Diff != null)
            {
                var result = System.Windows.MessageBox.Show(MESSAGE_CHANGE_CONFIRMATION_REAL_TIME_GAIN, LanguageXmlSettings.SOFTWARE_NAME, MessageBoxButton.YesNoCancel, MessageBoxImage.Warning);
                if (MessageBoxResult.Yes == result || MessageBoxResult.No == result)
                {
                    try
                    {
                        // Yes writes the list built with the first flag true, then stores FBselect
                        // + 1 to the Driver at FBselectNum. For example, selection 0 writes 1. No
                        // writes the list built with the first flag false and leaves FBselectNum
                        // alone.
                        if (MessageBoxResult.Yes == result)//Save
                        {                           
                            List<(int, int)> WriteroLamdatalist = GetWriteList(Diff, true, true);
                            WriteLongDatas(WriteroLamdatalist);

                            int FBsave = FBselect + 1;
                            usb.WriteWordData(DeviceTypes.Driver, FBselectNum, FBsave);
                        }
                        else if (MessageBoxResult.No == result)//No Save
                        {
                            List<(int, int)> WriteroLamdatalist = GetWriteList(Diff, false, true);
                            WriteLongDatas(WriteroLamdatalist);
                        }
                    }
                    catch//Connect Error
                    {
                        // A failed write keeps the window open so that the user can retry the
                        // close.
                        System.Windows.MessageBox.Show(MESSAGE_CONNECT_ERROR, LanguageXmlSettings.SOFTWARE_NAME, MessageBoxButton.OK, MessageBoxImage.Error);
                        return false;
                    }
                }
                else//Cansel or Close
                {
                    // Cancel, or closing the dialog without choosing, keeps the window open.
                    return false;
                }
            }
            //Self
            if (usb.IsEnableStopSelfDiagnosisMode())
            {
                // TITLE is formatted into the message. Anything but OK cancels the close, and a
                // failed restart also keeps the window open. A successful restart falls through to
                // EndWindow.
                string mes = string.Format(MESSAGE_SWITCH_NORMAL_MODE, TITLE);
                if (System.Windows.MessageBoxResult.OK != System.Windows.MessageBox.Show(mes, LanguageXmlSettings.SOFTWARE_NAME, MessageBoxButton.OKCancel, MessageBoxImage.Warning))
                {
                    return false;
                }
                try
                {
                    Service.ServiceFactory.Instance.DeviceConnectService.Restart(condition_.ConnectingDevice);
                }
                catch//Connect Error
                {
                    System.Windows.MessageBox.Show(MESSAGE_CONNECT_ERROR, LanguageXmlSettings.SOFTWARE_NAME, MessageBoxButton.OK, MessageBoxImage.Error);
                    return false;
                }
            }
            EndWindow();
            return true;
        }
        #endregion

        public override void OnConnectionError(object sender, ConnectionErrorEventArgs e)
        {
            // Errors from tasks other than the measuring task are ignored here. For the measuring
            // task, Stop is always set, but the message is shown only by the first handler that
            // finds IsReported false on these event args.
            if (e.Task != measuringTask_) return;
            e.Stop = true;
            if (e.IsReported) return;
            e.IsReported = true;
            System.Windows.MessageBox.Show(MESSAGE_CONNECT_ERROR, LanguageXmlSettings.SOFTWARE_NAME, MessageBoxButton.OK, MessageBoxImage.Error);
        }
        #endregion    
    }
}
