/*
 * Holds the bindable state of the wizard's initial settings window and runs its page-change logic.
 * Setting WizardTabIndex is the central path. It may ask for confirmation before a return to the
 * start page, reads the device state over USB when leaving a result page, and closes the chart and
 * parameter difference windows tied to the page being left. It then runs the Init of the target
 * page and only after that stores the new index. Any refusal sets WizardTabIndexUpdateFaile and
 * returns first. Most other setters store a backing field and raise a change notification, some
 * after logging, redrawing or recomputing the I/O logic enable flags.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

using ZalroRo.Application.Data;
using ZalroRo.Application.DeviceControls;
using ZalroRo.Application.Usb;
using ZalroRo.Application.Windows;
using ZalroRo.Common.Config;
using ZalroRo.Common.Data;
using ZalroRo.Common.Graph;
using ZalroRo.Common.Graph.Lib;
using ZalroRo.Common.Mvvm;
using ZalroRo.Common.Utility;
using ZalroRo.DataEditingSoftware.WindowSettings.Wizard;
using ZalroRo.Service;
using ZalroRo.Service.IOData;
using ZalroRo.Service.Oscilloscope;
using ZalroRo.Service.OscTest;
using ZalroRo.Service.Parameter;
using ZalroRo.Service.Status;
using ZalroRo.Service.UnitSystem;
using ZalroRo.SystemCommon;

namespace ZalroRo.DataEditingSoftware.ViewModels.ObdeLor
    {
    /// <summary>
    /// ウィザード機能初期設定ウィンドウのViewModel
    /// </summary>
    public partial class WizardViewModel : ViewModelBase
        {
        #region property

        /// <summary>
        /// Only this class can replace the wizard data object, and replacing it raises no change
        /// notification.
        /// </summary>
        public WindowSettings.Wizard.Wizard WizData { get; private set; }

        /// <summary>
        /// ウィンドウタイトル
        /// </summary>
        public string WindowTitle
            {
            get { return windowTitle_; }
            set
                {
                windowTitle_ = value;
                this.RaisePropertyChanged(() => this.WindowTitle);
                }
            }

        /// <summary>
        /// アイドル／実行中判定
        /// </summary>
        public bool IsRunning
            {
            // Read-only view of runflag; this getter raises no notification, so a binding sees a
            // new runflag value only if a change for IsRunning is raised somewhere.
            get { return runflag; }
            }

        /// <summary>
        /// The selected wizard page as an int that is cast to tabselect. A set runs in four stages:
        /// a confirmation when going back to the start page, checks and window cleanup based on the
        /// page being left, the Init of the target page, then the store and notification. A refusal
        /// at any stage sets WizardTabIndexUpdateFaile to true and returns, so the backing field
        /// and the binding keep the old page. This setter never sets that flag back to false.
        /// </summary>
        public int WizardTabIndex
            {
            get { return WizardTabIndex_; }
            set{

                // Casting to tabselect and concatenating gives the enum member name. For example,
                // a value equal to tabselect.UseNW logs "WizardTabIndex_SetUseNW", and a value
                // with no matching member is logged as its number.
                NiEATlog = "WizardTabIndex_Set" + (tabselect)value;

                //×ボタンによる中断判定
                if (!OnCloseflag && value == (int)tabselect.StartWindow)
                    {
                    //リセット時のみかつ、開いてあるならば
                    if ((int)tabselect.DataCopy_Gain == WizardTabIndex)
                        {
                        // Reached only when OnCloseflag is false, the target is the start page and
                        // the current page is DataCopy_Gain. The WizardTabIndex getter here still
                        // returns the old page, because the backing field is assigned only at the
                        // end of this setter.
                        string returnmessage;

                        // With WriteGainEnable set, the warning is the data copy return message;
                        // otherwise it is the same main-return message used from every other page.
                        if (WriteGainEnable)
                            {
                            returnmessage = WIZARD_DATA_COPY_RETURN;
                            }
                        else
                            {
                            returnmessage = WIZARD_RETURN_OBDELOR_MAIN;
                            }

                        // Only an OK answer lets the move to the start page go on. Cancel, which
                        // is also the default result passed in, refuses it.
                        if (ShowTaskModalMessage(returnmessage, SOFTWARE_NAME, MessageBoxButton.OKCancel, MessageBoxImage.Warning, MessageBoxResult.Cancel) == MessageBoxResult.Cancel)
                            {
                            // This log marker names the page being left, while the other cancel
                            // branch logs the target page name.
                            NiEATlog = "DataCopy_GainCancel";

                            // Marks the requested page change as refused. Returning before the
                            // final assignment also means no PropertyChanged is raised for
                            // WizardTabIndex.
                            WizardTabIndexUpdateFaile = true;

                            return;
                            }
                        }
                    else
                        {
                        // From any page other than DataCopy_Gain, a return to the start page
                        // always uses the main-return warning.
                        string returnmessage = WIZARD_RETURN_OBDELOR_MAIN;

                        if (ShowTaskModalMessage(returnmessage, SOFTWARE_NAME, MessageBoxButton.OKCancel, MessageBoxImage.Warning, MessageBoxResult.Cancel) == MessageBoxResult.Cancel)
                            {
                            // The value here is always the start page, so the marker reads
                            // "StartWindowCancel".
                            NiEATlog = (tabselect)value + "Cancel";

                            WizardTabIndexUpdateFaile = true;

                            return;
                            }
                        }
                    }

                //NiEAT通信指令開始前に黄色いウィンドウが開いている可能性がある場合
                if (WizardTabIndex_ == (int)tabselect.StartWindow)
                    {
                    // Leaving the start page closes the parameter difference window. Instance may
                    // be null, so CloseWindow is called only on an existing window.
                    ObdeLorParaDiffViewModel paradiff_window = ObdeLorParaDiffViewModel.Instance;
                    if (paradiff_window != null)
                        {
                        paradiff_window.CloseWindow();
                        }
                    }
                //NiEAT調整終了後に黄色いウィンドウが開いている可能性がある場合
                else if (WizardTabIndex_ == (int)tabselect.ObdeLorResult)
                    {
                    // Going back from the results page to the tuning settings page is the only
                    // move from ObdeLorResult that needs these checks. A move to the AI settings
                    // page is handled in the next branch.
                    if((int)tabselect.ObdeLorSetting == value)
                        {
                        // The device state is read only when a switch type is selected. With
                        // switchtype.NONE, no USB access happens and the move goes ahead.
                        if (SwitchType != switchtype.NONE)
                            {
                            // AIstate stays 0 unless the read succeeds, and only the value 1
                            // blocks the move.
                            int AIstate = 0;

                            //USB稼働状態チェック
                            try
                                {

                                // Reads word 224 of the ObdeLor device in Nomal access mode. Any
                                // exception from this read is handled as a USB error.
                                AIstate = usb.ReadWordData(ZalroRo.Application.Usb.Usb.DeviceTypes.ObdeLor, 224, ZalroRo.Application.Usb.Usb.AccessModeCheck.Nomal);
                                }
                            catch
                                {
                                // A failed read shows the USB error dialog, logs the target name
                                // with USBERROR appended, and refuses the page change.
                                ShowTaskModalMessageUSB_Error();

                                NiEATlog = (tabselect)value + USBERROR;

                                WizardTabIndexUpdateFaile = true;

                                return;
                                }

                            // A value of 1 shows the communication restriction message and refuses
                            // the move. Any other value, 0 included, lets the move continue.
                            if (AIstate == 1)
                                {
                                ShowTaskModalMessage_OK_Hand(COMMON_COMMUNICATION_FUNCTION_RESTRICTION_MESSAGE);

                                WizardTabIndexUpdateFaile = true;

                                NiEATlog = (tabselect)value + ERROR;

                                return;
                                }
                            }

                        // Short-circuit evaluation shows the Yes/No confirmation only when
                        // WriteParaEnable is true. No, which is also the default result, refuses
                        // the move, and Yes lets it go on.
                        if (WriteParaEnable && ShowTaskModalMessage(WIZARD_CHECK_WRITE_PARADATAS_BACK, SOFTWARE_NAME, MessageBoxButton.YesNo, MessageBoxImage.Warning, MessageBoxResult.No) == MessageBoxResult.No)
                            {
                            NiEATlog = (tabselect)value + "No";

                            WizardTabIndexUpdateFaile = true;

                            return;
                            }

                        // This text is assigned before ObdeLorSettingInit runs in the switch
                        // below, so it stays changed even if that Init fails and the page change
                        // is refused.
                        WizardTuneSetting = WIZARD_TUNE_SETTING;
                        }
                    else if ((int)tabselect.NiEATAISetting == value)
                        {
                        // This repeats the same device check as the ObdeLorSetting branch above. The
                        // only difference is which setting text is applied afterwards.
                        if (SwitchType != switchtype.NONE)
                            {
                            int AIstate = 0;

                            //USB稼働状態チェック
                            try
                                {

                                AIstate = usb.ReadWordData(ZalroRo.Application.Usb.Usb.DeviceTypes.ObdeLor, 224, ZalroRo.Application.Usb.Usb.AccessModeCheck.Nomal);
                                }
                            catch
                                {
                                ShowTaskModalMessageUSB_Error();

                                NiEATlog = (tabselect)value + USBERROR;

                                WizardTabIndexUpdateFaile = true;

                                return;
                                }

                            if (AIstate == 1)
                                {
                                ShowTaskModalMessage_OK_Hand(COMMON_COMMUNICATION_FUNCTION_RESTRICTION_MESSAGE);

                                WizardTabIndexUpdateFaile = true;

                                NiEATlog = (tabselect)value + ERROR;

                                return;
                                }
                            }

                        // No write-back confirmation is asked on this path, unlike the
                        // ObdeLorSetting path above.
                        WizardTuneSetting = WIZARD_AITUNE_ONLY_SETTING;
                        }

                    // Every move away from ObdeLorResult that gets this far closes the chart
                    // window and then the parameter difference window, whatever page was
                    // requested. The target checks above only decide whether the move may go
                    // ahead.
                    ObdeLorChartViewModel window = ObdeLorChartViewModel.Instance;
                    if (window != null)
                        {
                        window.CloseWindow();
                        }

                    ObdeLorParaDiffViewModel paradiff_window = ObdeLorParaDiffViewModel.Instance;
                    if (paradiff_window != null)
                        {
                        paradiff_window.CloseWindow();
                        }
                    }
                else if (WizardTabIndex_ == (int)tabselect.NiEATAIResult)
                    {
                    // From the AI result page only a move to the AI setting page is checked. It
                    // uses the same device read and write-back confirmation as above, but
                    // WizardTuneSetting is left unchanged.
                    if ((int)tabselect.NiEATAISetting == value)
                        {
                        if (SwitchType != switchtype.NONE)
                            {
                            // A move from here to any page other than NiEATAISetting skips this
                            // device read entirely.
                            int AIstate = 0;

                            //USB稼働状態チェック
                            try
                                {

                                AIstate = usb.ReadWordData(ZalroRo.Application.Usb.Usb.DeviceTypes.ObdeLor, 224, ZalroRo.Application.Usb.Usb.AccessModeCheck.Nomal);
                                }
                            catch
                                {
                                ShowTaskModalMessageUSB_Error();

                                NiEATlog = (tabselect)value + USBERROR;

                                WizardTabIndexUpdateFaile = true;

                                return;
                                }

                            if (AIstate == 1)
                                {
                                ShowTaskModalMessage_OK_Hand(COMMON_COMMUNICATION_FUNCTION_RESTRICTION_MESSAGE);

                                WizardTabIndexUpdateFaile = true;

                                NiEATlog = (tabselect)value + ERROR;

                                return;
                                }
                            }

                        // Same Yes/No rule as the ObdeLorSetting branch: the dialog appears only
                        // when WriteParaEnable is true, and No refuses the move.
                        if (WriteParaEnable && ShowTaskModalMessage(WIZARD_CHECK_WRITE_PARADATAS_BACK, SOFTWARE_NAME, MessageBoxButton.YesNo, MessageBoxImage.Warning, MessageBoxResult.No) == MessageBoxResult.No)
                            {
                            NiEATlog = (tabselect)value + "No";

                            WizardTabIndexUpdateFaile = true;

                            return;
                            }
                        }

                    // As on the result page, every accepted move from the AI result page closes
                    // both windows, the chart window first.
                    ObdeLorChartViewModel AIwindow = ObdeLorChartViewModel.Instance;
                    if (AIwindow != null)
                        {
                        AIwindow.CloseWindow();
                        }

                    ObdeLorParaDiffViewModel AIparadiff_window = ObdeLorParaDiffViewModel.Instance;
                    if (AIparadiff_window != null)
                        {
                        AIparadiff_window.CloseWindow();
                        }
                    }

                // The target page is initialised before the index is stored. If an Init returns
                // false, the USB error dialog is shown and the move is refused, which leaves the
                // old page, the yellow boxes and the drop-down state as they were.
                switch ((tabselect)value)
                    {
                    case tabselect.StartWindow:
                        // The start page shows the start button and hides the next and back
                        // buttons. The StartVisibility setter also resets StartTextbox.
                        StartVisibility = true;
                        StepNextVisibility = false;
                        StepBackVisibility = false;

                        NiEATlog = "MainSelect";
                        MainSelectInit();

                        // GC.Collect runs synchronously on the calling thread, so each return to
                        // the start page waits for a full collection after MainSelectInit.
                        GC.Collect();
                        break;
                    // NetworkchangeInit is called without any result check, so entering this page
                    // is never refused here.
                    case tabselect.UseNW:
                        NiEATlog = "Networkchange";
                        NetworkchangeInit();
                        break;
                    case tabselect.OscPlus:
                        NiEATlog = "SpecialParameter";
                        // OscPlus, UnitSetting, UnitSetting_VBVDVE, PulseIn, PulseOut, IOPort,
                        // ObdeLorSetting, NiEATAISetting and DataCopy_Gain share one pattern: log,
                        // run Init, and refuse the move with the USB error dialog if Init returns
                        // false.
                        if (!SpecialParameterInit())
                            {
                            WizardTabIndexUpdateFaile = true;
                            ShowTaskModalMessageUSB_Error();

                            return;
                            }
                        break;
                    case tabselect.UnitSetting:
                        NiEATlog = "UnitSetting";
                        if (!UnitSettingInit())
                            {
                            WizardTabIndexUpdateFaile = true;
                            ShowTaskModalMessageUSB_Error();

                            return;
                            }
                        break;
                    case tabselect.UnitSetting_VBVDVE:
                        NiEATlog = "UnitSettingVB_VD_VE";
                        if (!UnitSettingVB_VD_VEInit())
                            {
                            WizardTabIndexUpdateFaile = true;
                            ShowTaskModalMessageUSB_Error();

                            return;
                            }
                        break;
                    case tabselect.PulseIn:
                        NiEATlog = "PulseInput";
                        if (!PulseInputInit())
                            {
                            WizardTabIndexUpdateFaile = true;
                            ShowTaskModalMessageUSB_Error();

                            return;
                            }
                        break;
                    case tabselect.PulseOut:
                        NiEATlog = "PulseOutput";
                        if (!PulseOutputInit())
                            {
                            WizardTabIndexUpdateFaile = true;
                            ShowTaskModalMessageUSB_Error();

                            return;
                            }
                        break;
                    case tabselect.IOPort:
                        NiEATlog = "IOsetting";
                        if (!IOsettingInit())
                            {
                            WizardTabIndexUpdateFaile = true;
                            ShowTaskModalMessageUSB_Error();

                            return;
                            }
                        break;
                    case tabselect.ObdeLorSetting:
                        NiEATlog = "ObdeLorSetting";
                        if (!ObdeLorSettingInit())
                            {
                            WizardTabIndexUpdateFaile = true;
                            ShowTaskModalMessageUSB_Error();

                            return;
                            }
                        break;
                    // ObdeLorResult, NiEATAIResult and Result call their Init without a result
                    // check, so entering a result page is never refused in this switch.
                    case tabselect.ObdeLorResult:
                        NiEATlog = "ObdeLorResult";
                        ObdeLorResultInit();
                        break;
                    case tabselect.NiEATAISetting:
                        NiEATlog = "NiEATAISetting";
                        if (!NiEATAISettingInit())
                            {
                            WizardTabIndexUpdateFaile = true;
                            ShowTaskModalMessageUSB_Error();

                            return;
                            }
                        break;
                    case tabselect.NiEATAIResult:
                        NiEATlog = "NiEATAIResult";
                        NiEATAIResultInit();
                        break;
                    case tabselect.Result:
                        NiEATlog = "CommonResult";
                        CommonResultInit();
                        break;
                    case tabselect.DataCopy_Gain:
                        NiEATlog = "DataCopy_Gain";
                        // GainDataCopyInit runs on entering DataCopy_Gain. The confirmation for
                        // leaving this page back to the start page is at the top of this setter.
                        if (!GainDataCopyInit())
                            {
                            WizardTabIndexUpdateFaile = true;
                            ShowTaskModalMessageUSB_Error();

                            return;
                            }
                        break;
                    // A value that matches no listed tabselect member runs no Init and still falls
                    // through to the store below.
                    default:
                        break;
                    }

                // 0 is the start page. Every other page, once its Init has succeeded, hides the
                // yellow start and predictive log boxes and locks the main drop-down list.
                // Returning to page 0 does not restore them here; MainSelectInit is responsible
                // for that.
                if (value != 0)
                    {
                    ParadiffiniVisibility = false;
                    PredictiveLogVisibility = false;
                    MainDropEnable = false;
                    }

                // The backing field changes only here, after every check and Init has passed. The
                // notification that follows is raised even when the value equals the old index.
                WizardTabIndex_ = value;

                this.RaisePropertyChanged(() => this.WizardTabIndex);
                }
            }

        /// <summary>
        /// 意見表示用文字列
        /// </summary>
        public string AutoTuningsTextBox
            {
            get { return AutoTuningsTextBox_; }
            set
                {
                AutoTuningsTextBox_ = value;
                this.RaisePropertyChanged(() => this.AutoTuningsTextBox);
                }
            }

        /// <summary>
        /// ウィザード機能作成に伴う設定の追加
        /// </summary>
        public string WizardTuneSetting
            {
            get { return WizardTuneSetting_; }
            set
                {
                WizardTuneSetting_ = value;
                this.RaisePropertyChanged(() => this.WizardTuneSetting);
                }
            }

        #region"futureUI追加"
        /// <summary>
        /// 次へボタン
        /// </summary>
        public bool StepNextVisibility
            {
            get { return StepNextVisibility_; }
            set
                {
                StepNextVisibility_ = value;
                this.RaisePropertyChanged(() => this.StepNextVisibility);
                }
            }

        /// <summary>
        /// 次へボタンのイベント
        /// </summary>
        public bool NextbuttonEnable
            {
            get { return NextbuttonEnable_; }
            set
                {
                NextbuttonEnable_ = value;
                this.RaisePropertyChanged(() => this.NextbuttonEnable);
                }
            }

        /// <summary>
        /// 戻るボタン
        /// </summary>
        public bool StepBackVisibility
            {
            get { return StepBackVisibility_; }
            set
                {
                StepBackVisibility_ = value;
                this.RaisePropertyChanged(() => this.StepBackVisibility);
                }
            }

        /// <summary>
        /// 戻るボタンのイベント
        /// </summary>
        public bool BackbuttonEnable
            {
            get { return BackbuttonEnable_; }
            set
                {
                BackbuttonEnable_ = value;
                this.RaisePropertyChanged(() => this.BackbuttonEnable);
                }
            }

        /// <summary>
        /// 開始ボタン（黄ボタン表示）
        /// </summary>
        public bool StartVisibility
            {
            get { return StartVisibility_; }
            set
                {
                StartVisibility_ = value;
                this.RaisePropertyChanged(() => this.StartVisibility);

                // Every write to StartVisibility, true or false, also resets the start button text
                // to OBDELOR_START. Any text set earlier through StartTextbox is therefore
                // replaced.
                StartTextbox = OBDELOR_START;
                }
            }

        /// <summary>
        /// 開始ボタンのイベント
        /// </summary>
        public bool StartbuttonEnable
            {
            get { return StartbuttonEnable_; }
            set
                {
                StartbuttonEnable_ = value;
                this.RaisePropertyChanged(() => this.StartbuttonEnable);
                }
            }

        /// <summary>
        /// 黄ボックスの中にある開始ボタンのイベント
        /// </summary>
        public bool ParadiffinibuttonEnable
            {
            get { return ParadiffinibuttonEnable_; }
            set
                {
                ParadiffinibuttonEnable_ = value;
                this.RaisePropertyChanged(() => this.ParadiffinibuttonEnable);
                }
            }

        /// <summary>
        /// 黄ボックスの中にある予見ログ用読み込みボタンのイベント
        /// </summary>
        public bool PredictiveLogbuttonEnable
            {
            get { return PredictiveLogbuttonEnable_; }
            set
                {
                PredictiveLogbuttonEnable_ = value;
                this.RaisePropertyChanged(() => this.PredictiveLogbuttonEnable);
                }
            }

        /// <summary>
        /// 黄ボックスの中にある位置確認ボタンのイベント
        /// </summary>
        public bool CheckPositionbuttonEnable
            {
            get { return CheckPositionbuttonEnable_; }
            set
                {
                CheckPositionbuttonEnable_ = value;
                this.RaisePropertyChanged(() => this.CheckPositionbuttonEnable);
                }
            }

        /// <summary>
        /// 黄ボックスの中にあるスタートボタン変更用
        /// </summary>
        public string StartTextbox
            {
            get { return StartTextbox_; }
            set
                {
                StartTextbox_ = value;
                this.RaisePropertyChanged(() => this.StartTextbox);
                }
            }

        /// <summary>
        /// ブレンドゲインの変更時色を変える
        /// </summary>
        public bool StartUpdateColor
            {
            get { return StartUpdateColor_; }
            set
                {
                StartUpdateColor_ = value;
                this.RaisePropertyChanged(() => this.StartUpdateColor);
                }
            }

        /// <summary>
        /// 右上×のイベント
        /// </summary>
        public bool ClosebuttonEnable
            {
            get { return ClosebuttonEnable_; }
            set
                {
                ClosebuttonEnable_ = value;
                this.RaisePropertyChanged(() => this.ClosebuttonEnable);
                }
            }

        /// <summary>
        /// 黄ボックス表示（開始）
        /// </summary>
        public bool ParadiffiniVisibility
            {
            get { return ParadiffiniVisibility_; }
            set
                {
                ParadiffiniVisibility_ = value;
                this.RaisePropertyChanged(() => this.ParadiffiniVisibility);
                }
            }

        /// <summary>
        /// 動作中表示ボックス
        /// </summary>
        public bool RunningVisibility
            {
            get { return RunningVisibility_; }
            set
                {
                RunningVisibility_ = value;
                this.RaisePropertyChanged(() => this.RunningVisibility);
                }
            }

        /// <summary>
        /// 動作中時の背景色を変える
        /// </summary>
        public Brush RunningBackColor
            {
            get { return RunningBackColor_; }
            set
                {
                RunningBackColor_ = value;
                this.RaisePropertyChanged(() => this.RunningBackColor);
                }
            }

        /// <summary>
        /// 黄ボックス表示（切り替え）
        /// </summary>
        public bool ParadiffVisibility
            {
            get { return ParadiffVisibility_; }
            set
                {
                ParadiffVisibility_ = value;
                this.RaisePropertyChanged(() => this.ParadiffVisibility);
                }
            }

        /// <summary>
        /// 黄ボックスの中にある切り替えボタン
        /// </summary>
        public bool ParadiffbuttonEnable
            {
            get { return ParadiffbuttonEnable_; }
            set
                {
                ParadiffbuttonEnable_ = value;
                this.RaisePropertyChanged(() => this.ParadiffbuttonEnable);
                }
            }

        /// <summary>
        /// 黄ボックス表示（予見ログ読み込み）
        /// </summary>
        public bool PredictiveLogVisibility
            {
            get { return PredictiveLogVisibility_; }
            set
                {
                PredictiveLogVisibility_ = value;
                this.RaisePropertyChanged(() => this.PredictiveLogVisibility);
                }
            }

        /// <summary>
        /// 黄ボックス表示（差分グラフ調整値表示）
        /// </summary>
        public bool AdjustGraphVisibility
            {
            get { return AdjustGraphVisibility_; }
            set
                {
                AdjustGraphVisibility_ = value;
                this.RaisePropertyChanged(() => this.AdjustGraphVisibility);
                }
            }

        /// <summary>
        /// 黄ボックスの調整値表示で右下の確認ボタン
        /// </summary>
        public bool AdjustGraphbuttonEnable
            {
            get { return AdjustGraphbuttonEnable_; }
            set
                {
                AdjustGraphbuttonEnable_ = value;
                this.RaisePropertyChanged(() => this.AdjustGraphbuttonEnable);
                }
            }

        /// <summary>
        /// 黄ボックス表示（データコピー選択）
        /// </summary>
        public bool DataCopyVisibility
            {
            get { return DataCopyVisibility_; }
            set
                {
                DataCopyVisibility_ = value;
                this.RaisePropertyChanged(() => this.DataCopyVisibility);
                }
            }

        /// <summary>
        /// 黄ボックスの中にあるデータコピー更新ボタン
        /// </summary>
        public bool DataCopybuttonEnable
            {
            get { return DataCopybuttonEnable_; }
            set
                {
                DataCopybuttonEnable_ = value;
                this.RaisePropertyChanged(() => this.DataCopybuttonEnable);
                }
            }

        /// <summary>
        /// 調整動特性のどれか
        /// </summary>
        public tuneselect SelectedMode
            {
            get { return SelectedMode_; }
            set
                {
                SelectedMode_ = value;
                this.RaisePropertyChanged(() => this.SelectedMode);
                }
            }

        /// <summary>
        /// 基本単位の設定の編集可否
        /// </summary>
        public bool SettingUnitEnable
            {
            get { return SettingUnitEnable_; }
            set
                {
                SettingUnitEnable_ = value;
                this.RaisePropertyChanged(() => this.SettingUnitEnable);
                }
            }

        /// <summary>
        /// I/O設定の編集可否
        /// </summary>
        public bool SettingIOEnable
            {
            get { return SettingIOEnable_; }
            set
                {
                SettingIOEnable_ = value;
                this.RaisePropertyChanged(() => this.SettingIOEnable);
                }
            }

        /// <summary>
        /// 英文調整フレームの編集可否（調整タブ）
        /// </summary>
        public bool SettingAutotune1Enable
            {
            get { return SettingAutotune1Enable_; }
            set
                {
                SettingAutotune1Enable_ = value;
                this.RaisePropertyChanged(() => this.SettingAutotune1Enable);
                }
            }


        /// <summary>
        /// 英文調整フレームの編集可否(UI上の制限)
        /// </summary>
        public bool SettingAutotune1EnableUI
            {
            get { return SettingAutotune1EnableUI_; }
            set
                {
                SettingAutotune1EnableUI_ = value;
                this.RaisePropertyChanged(() => this.SettingAutotune1EnableUI);
                }
            }

        /// <summary>
        /// サーボゲイン調整フレームの編集可否
        /// </summary>
        public bool SettingAutotune2Enable
            {
            get { return SettingAutotune2Enable_; }
            set
                {
                SettingAutotune2Enable_ = value;
                this.RaisePropertyChanged(() => this.SettingAutotune2Enable);
                }
            }

        /// <summary>
        /// 英文予見フレームの編集可否
        /// </summary>
        public bool SettingAutotune3Enable
            {
            get { return SettingAutotune3Enable_; }
            set
                {
                SettingAutotune3Enable_ = value;
                this.RaisePropertyChanged(() => this.SettingAutotune3Enable);
                }
            }

        /// <summary>
        /// ピーク指定フレームの編集可否
        /// </summary>
        public bool SettingAutotune4Enable
            {
            get { return SettingAutotune4Enable_; }
            set
                {
                SettingAutotune4Enable_ = value;
                this.RaisePropertyChanged(() => this.SettingAutotune4Enable);
                }
            }

        /// <summary>
        /// 自動微調整フレームの編集可否
        /// </summary>
        public bool SettingAutotune5Enable
            {
            get { return SettingAutotune5Enable_; }
            set
                {
                SettingAutotune5Enable_ = value;
                this.RaisePropertyChanged(() => this.SettingAutotune5Enable);
                }
            }

        /// <summary>
        /// データコピーの編集可否
        /// </summary>
        public bool SettingDataCopyEnable
            {
            get { return SettingDataCopyEnable_; }
            set
                {
                SettingDataCopyEnable_ = value;
                this.RaisePropertyChanged(() => this.SettingDataCopyEnable);
                }
            }

        /// <summary>
        /// 予見データの編集可否（基本的にはUI上から編集不可にしてあるが現状つけておく）
        /// </summary>
        public bool PredictiveDataEnable
            {
            get { return PredictiveDataEnable_; }
            set
                {
                PredictiveDataEnable_ = value;
                // Copies the value into RLDataNeed before notifying, so the two stay equal
                // whenever they are changed through this setter.
                RLDataNeed = value;

                this.RaisePropertyChanged(() => this.PredictiveDataEnable);
                }
            }

        /// <summary>
        /// 新規予見データ作成の際に予見ONのチェック可否
        /// </summary>
        public bool PredictiveDataCheckChangeEnable
            {
            get { return PredictiveDataCheckChangeEnable_; }
            set
                {
                PredictiveDataCheckChangeEnable_ = value;
                this.RaisePropertyChanged(() => this.PredictiveDataCheckChangeEnable);
                }
            }

        /// <summary>
        /// Exposes the array itself and raises no change notification. Replacing it or changing its
        /// elements is not reported to bindings.
        /// </summary>
        public double[] AdjustWindowsVisibility
            {
            get { return AdjustWindowsVisibility_; }
            set { AdjustWindowsVisibility_ = value; }
            }

        /// <summary>
        /// ドロップレットダウンリスト制御用
        /// </summary>
        public bool MainDropEnable
            {
            get { return MainDropEnable_; }
            set
                {
                MainDropEnable_ = value;
                this.RaisePropertyChanged(() => this.MainDropEnable);
                }
            }

        /// <summary>
        /// モータ回転方向-オプション有効ビットYES（CCW・CW）
        /// </summary>
        public bool UnitMotorCCWYes
            {
            get { return UnitMotorCCWYes_; }
            set
                {
                // The new value is logged before it is stored, as "UnitMotorCCWYes" followed by
                // True or False.
                NiEATlog = "UnitMotorCCWYes" + value;

                UnitMotorCCWYes_ = value;

                // The redraw runs after the new value is stored and before the notification, so
                // the drawing already uses it when bindings update.
                DrawUpdate();

                this.RaisePropertyChanged(() => this.UnitMotorCCWYes);
                }
            }

        /// <summary>
        /// モータ回転方向-オプション有効ビットYES（CCW・CW）
        /// </summary>
        public bool UnitMotorCWYes
            {
            get { return UnitMotorCWYes_; }
            set
                {
                // Stored independently of UnitMotorCCWYes; this setter does not change the CCW
                // flag, but it logs, stores and redraws in the same order.
                NiEATlog = "UnitMotorCWYes" + value;

                UnitMotorCWYes_ = value;

                DrawUpdate();

                this.RaisePropertyChanged(() => this.UnitMotorCWYes);
                }
            }

        #region 基本単位設定

        /// <summary>
        /// 機械の移動量（UNLINKXの単位）
        /// </summary>
        public string UnitTextbox
            {
            get { return UnitTextbox_; }
            set
                {
                UnitTextbox_ = value;

                this.RaisePropertyChanged(() => this.UnitTextbox);
                }
            }

        /// <summary>
        /// 機械の移動量（MQの単位）
        /// </summary>
        public string machinemoveTextBox
            {
            get { return machinemoveTextBox_; }
            set
                {
                // The raw text is logged before validation, so rejected input also appears in the
                // log.
                NiEATlog = "machinemoveTextBox" + value;

                // CheckInputRange gets the new text, plus the backing field and the previous
                // accepted text by reference. It also gets the range 0 to 2147483647
                // (int.MaxValue) and F0. The notification is raised only when it returns true;
                // what the two fields hold after a rejected input is decided inside
                // CheckInputRange.
                if (CheckInputRange(value, ref machinemoveTextBox_, ref premachinemoveText, 0, 2147483647, F0))
                {
                    this.RaisePropertyChanged(() => this.machinemoveTextBox);
                }
                }
            }

        /// <summary>
        /// 最大表示範囲
        /// </summary>
        public string positionrangeTextBox
            {
            get { return positionrangeTextBox_; }
            set
                {
                NiEATlog = "positionrangeTextBox" + value;

                // The accepted range is -2147483647 to 2147483647, symmetric around zero. On
                // acceptance the drawing is updated before the notification, so it uses the new
                // range.
                if (CheckInputRange(value, ref positionrangeTextBox_, ref prepositionrangeText, -2147483647, 2147483647, F0))
                {
                    DrawUpdate();

                    this.RaisePropertyChanged(() => this.positionrangeTextBox);
                }
                }
            }

        /// <summary>
        /// 最大表示範囲（切替時）
        /// </summary>
        public string positionrangeswitchTextBox
            {
            get { return positionrangeswitchTextBox_; }
            set
                {
                NiEATlog = "positionrangeswitchTextBox" + value;

                // Same range and redraw order as positionrangeTextBox, with its own backing field
                // and previous-text field.
                if (CheckInputRange(value, ref positionrangeswitchTextBox_, ref prepositionrangeswitchText, -2147483647, 2147483647, F0))
                {
                    DrawUpdate();

                    this.RaisePropertyChanged(() => this.positionrangeswitchTextBox);
                }
                }
            }

        /// <summary>
        /// 分子
        /// </summary>
        public string numeratorTextBox
            {
            get { return numeratorTextBox_; }
            set
                {
                NiEATlog = "numeratorTextBox" + value;

                // Numerator and denominator both accept 1 to 99999999, so zero and negative input
                // fail the range given to CheckInputRange.
                if (CheckInputRange(value, ref numeratorTextBox_, ref prenumeratorText, 1, 99999999, F0))
                {
                    this.RaisePropertyChanged(() => this.numeratorTextBox);
                }
                }
            }

        /// <summary>
        /// 分母
        /// </summary>
        public string denominatorTextBox
            {
            get { return denominatorTextBox_; }
            set
                {
                NiEATlog = "denominatorTextBox" + value;

                // The lower bound of 1 keeps zero out of the denominator range checked here.
                if (CheckInputRange(value, ref denominatorTextBox_, ref predenominatorText, 1, 99999999, F0))
                {
                    this.RaisePropertyChanged(() => this.denominatorTextBox);
                }
                }
            }

        /// <summary>
        /// 理論値
        /// </summary>
        public string UnitAboutNetworkTextbox
            {
            get { return UnitAboutNetworkTextbox_; }
            set
                {
                UnitAboutNetworkTextbox_ = value;
                this.RaisePropertyChanged(() => this.UnitAboutNetworkTextbox);
                }
            }

        /// <summary>
        /// ABSオプションでの伝達パルス取得方法プルダウンリスト
        /// </summary>
        public bool UnitABSEncoderVisible
            {
            get { return UnitABSEncoderVisible_; }
            set
                {
                UnitABSEncoderVisible_ = value;
                this.RaisePropertyChanged(() => this.UnitABSEncoderVisible);
                }
            }

        /// <summary>
        /// 逆転オフセットパルス補正ビットYES（ABSオプション時のみ）
        /// </summary>
        public bool UnitUseOneRoundYes
            {
            get { return UnitUseOneRoundYes_; }
            set
                {
                // Setting this flag does not touch UnitUseOneRoundNo; the Yes and No flags are
                // stored independently in this class.
                NiEATlog = "UnitUseOneRoundYes" + value;

                UnitUseOneRoundYes_ = value;

                this.RaisePropertyChanged(() => this.UnitUseOneRoundYes);
                }
            }

        /// <summary>
        /// なしは逆転オフセットパルス補正ビットNO（ABSオプション時のみ）
        /// </summary>
        public bool UnitUseOneRoundNo
            {
            get { return UnitUseOneRoundNo_; }
            set
                {
                // Like the Yes flag, this setter logs and stores only its own value.
                NiEATlog = "UnitUseOneRoundNo" + value;

                UnitUseOneRoundNo_ = value;

                this.RaisePropertyChanged(() => this.UnitUseOneRoundNo);
                }
            }

        //以降はPCからは変更しないUI上で編集不可にしてある項目（ウィザード機能の状態にかかわらず内部で制限してあるもの）

        /// <summary>
        /// エンコード生値
        /// </summary>
        public string UnitSettingEncoderTextbox
            {
            get { return UnitSettingEncoderTextbox_; }
            set
                {
                UnitSettingEncoderTextbox_ = value;
                this.RaisePropertyChanged(() => this.UnitSettingEncoderTextbox);
                }
            }

        /// <summary>
        /// 機械の移動量（NiEATUIの単位）
        /// </summary>
        public string UnitMachineMoveTextbox
            {
            get { return UnitMachineMoveTextbox_; }
            set
                {
                UnitMachineMoveTextbox_ = value;
                this.RaisePropertyChanged(() => this.UnitMachineMoveTextbox);
                }
            }

        public ObservableCollection<Canvas> Children
            {
            // Replacing the whole collection raises a notification here. Adding or removing
            // canvases is reported by ObservableCollection itself.
            get { return children_; }
            set
                {
                children_ = value;
                this.RaisePropertyChanged(() => this.Children);
                }
            }
        #endregion

        #region I/O設定
        /// <summary>
        /// I/O設定未設定なら非表示
        /// </summary>
        public bool IOSettingYes
            {
            get { return IOSettingYes_; }
            set
                {
                // Switching I/O settings on or off rewrites the enable flag of every logic
                // checkbox, then announces all four logic arrays.
                NiEATlog = "IOSettingYes" + value;

                IOSettingYes_ = value;

                // For each input slot, signal number 0 forces both the enable flag and the logic
                // value to false, and any other number takes its enable flag from the new value.
                // Example: value true with signal numbers {3, 0} gives enable {true, false} and
                // clears logic slot 1. The loop uses the length of IOinputNegativeEnable to index
                // iOinputSignalNum and IOinputNegative, so those arrays must be at least that
                // long.
                for (var i = 0; i < IOinputNegativeEnable.Length; i++)
                    {
                    if (iOinputSignalNum[i] == 0)
                        {
                        IOinputNegativeEnable[i] = false;
                        IOinputNegative[i] = false;
                        }
                    else
                        {
                        IOinputNegativeEnable[i] = value;
                        }
                    }
                // Same rule for outputs, with IOoutputNegativeEnable setting the loop length for
                // iOoutputSignalNum and IOoutputNegative.
                for (var i = 0; i < IOoutputNegativeEnable.Length; i++)
                    {
                    if (iOoutputSignalNum[i] == 0)
                        {
                        IOoutputNegativeEnable[i] = false;
                        IOoutputNegative[i] = false;
                        }
                    else
                        {
                        IOoutputNegativeEnable[i] = value;
                        }
                    }

                // Changing array elements raises nothing by itself, so each array is announced
                // explicitly after both loops have finished.
                this.RaisePropertyChanged(() => this.IOSettingYes);
                this.RaisePropertyChanged(() => this.IOinputNegative);
                this.RaisePropertyChanged(() => this.IOinputNegativeEnable);
                this.RaisePropertyChanged(() => this.IOoutputNegative);
                this.RaisePropertyChanged(() => this.IOoutputNegativeEnable);
                }
            }

        /// <summary>
        /// 入力信号名称の初期値
        /// </summary>
        public string[] IOinputInitial { get; set; }

        /// <summary>
        /// 入力信号名称
        /// </summary>
        public string[] IOinputSignal { get; set; }

        /// <summary>
        /// 入力信号番号
        /// </summary>
        public int[] IOinputSignalNum
            {
            get
                {
                // Every read of this getter recomputes the input enable flags. Signal 0 disables
                // and clears its slot, and any other number enables its slot whatever IOSettingYes
                // holds. It then raises notifications for both logic arrays before returning the
                // array, so each binding read also triggers those updates.
                for (int num = 0; num < iOinputSignalNum.Length; num++)
                    {
                    if (iOinputSignalNum[num] == 0)
                        {
                        IOinputNegativeEnable[num] = false;
                        IOinputNegative[num] = false;
                        }
                    else
                        {
                        IOinputNegativeEnable[num] = true;
                        }
                    }
                this.RaisePropertyChanged(() => this.IOinputNegative);
                this.RaisePropertyChanged(() => this.IOinputNegativeEnable);
                return iOinputSignalNum;
                }
            set
                {
                // Replacing the array neither recomputes the enable flags nor raises a
                // notification; the recompute happens on the next read of the getter.
                iOinputSignalNum = value;
                }
            }

        /// <summary>
        /// 入力論理
        /// </summary>
        public bool[] IOinputNegative { get; set; }

        /// <summary>
        /// 入力論理の編集可否
        /// </summary>
        public bool[] IOinputNegativeEnable { get; set; }

        /// <summary>
        /// 出力信号名称の初期値
        /// </summary>
        public string[] IOoutputInitial { get; set; }

        /// <summary>
        /// 出力信号名称
        /// </summary>
        public string[] IOoutputSignal { get; set; }

        /// <summary>
        /// 出力信号番号
        /// </summary>
        public int[] IOoutputSignalNum
            {
            get
                {
                // Output counterpart of the IOinputSignalNum getter, with the same recompute and
                // notifications on each read.
                for (int num = 0; num < iOoutputSignalNum.Length; num++)
                    {
                    if (iOoutputSignalNum[num] == 0)
                        {
                        IOoutputNegativeEnable[num] = false;
                        IOoutputNegative[num] = false;
                        }
                    else
                        {
                        IOoutputNegativeEnable[num] = true;
                        }
                    }
                this.RaisePropertyChanged(() => this.IOoutputNegative);
                this.RaisePropertyChanged(() => this.IOoutputNegativeEnable);
                return iOoutputSignalNum;
                }
            set
                {
                // As with inputs, assigning a new array raises nothing until the getter is read
                // again.
                iOoutputSignalNum = value;
                }
            }

        /// <summary>
        /// 出力論理
        /// </summary>
        public bool[] IOoutputNegative { get; set; }

        /// <summary>
        /// 出力論理の編集可否
        /// </summary>
        public bool[] IOoutputNegativeEnable { get; set; }

        /// <summary>
        /// The visibility flags for input slots 5 to 8 each raise their own notification and change
        /// no other state.
        /// </summary>
        public bool IOinput5Visibility
            {
            get { return IOinput5Visibility_; }
            set
                {
                IOinput5Visibility_ = value;
                this.RaisePropertyChanged(() => this.IOinput5Visibility);
                }
            }

        public bool IOinput6Visibility
            {
            get { return IOinput6Visibility_; }
            set
                {
                IOinput6Visibility_ = value;
                this.RaisePropertyChanged(() => this.IOinput6Visibility);
                }
            }

        public bool IOinput7Visibility
            {
            get { return IOinput7Visibility_; }
            set
                {
                IOinput7Visibility_ = value;
                this.RaisePropertyChanged(() => this.IOinput7Visibility);
                }
            }

        public bool IOinput8Visibility
            {
            get { return IOinput8Visibility_; }
            set
                {
                IOinput8Visibility_ = value;
                this.RaisePropertyChanged(() => this.IOinput8Visibility);
                }
            }
        #endregion
        #endregion
        #endregion
        }
    }
