/*
 * Runs the wizard's start sequence for a tuning run. It checks the connected drive over USB, asks
 * the user to confirm, clears filters, resets save flags, waits for a parameter status and then
 * opens the tuning window for the chosen step. SwitchStartSequence drives the whole path:
 * SwitchStartSequenceBeforeStartMessage sets nd.NiEATstep through ChangeMode and gets clearflag
 * from SwitchStartCheckStartCondition, then MakeAdjustmentMessage builds the dialog text, and
 * CountUpSelect and SwitchStartTuningStart finish the run. State is shared through nd, usb,
 * WizardTabIndex, runflag and StartbuttonEnable. A failed check ends in Interrupt, which resets
 * the step and re-enables start, or in USBError, which flags a communication error, disables start
 * and moves on with Next.
 */
using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using ZalroRo.Application.Data;
using ZalroRo.Application.Merge;
using ZalroRo.Application.Usb;
using ZalroRo.Application.Windows;
using ZalroRo.Application.Xml;
using ZalroRo.Common.Command;
using ZalroRo.Common.Graph;
using ZalroRo.Common.Mvvm;
using ZalroRo.Common.Utility;
using ZalroRo.Common.Xml;
using ZalroRo.DataEditingSoftware.WindowSettings;
using ZalroRo.SystemCommon;
using ZalroRo.Service.IOData;

namespace ZalroRo.DataEditingSoftware.ViewModels.ObdeLor
{
    /// <summary>
    /// 本调整的WizardViewModel
    /// </summary>
    public partial class WizardViewModel : ViewModelBase
    {
        #region SwitchStart(按钮选择)
        /// <summary>
        /// SwitchStart功能
        /// </summary>
        private async Task SwitchStartSequence()
        {
            //NowClearSelect：是否清除Notch Filter的判定
            int NowClearSelect = 0;
            //切换状态模式(判定是何种模式，并且对DEVICE写入参数)
            int clearflag = 0;
            // Runs every check that must pass before the confirmation dialog. NowClearSelect is
            // passed as gainNo. clearflag comes back as 0 (nothing cleared), 1 (NotchClearbyflag)
            // or 2 (torque filter written 0 and all notch RAM cleared), and the clear step below
            // uses it.
            if(!SwitchStartSequenceBeforeStartMessage(NowClearSelect, ref clearflag))
            {
                // On false the helper has already shown any message and reset state where it does
                // so; its tab-switch exits return with no reset at all.
                return;
            }
            #region 开始确认
            // The appended text depends on nd.NiEATstep, so it must be built after the helper
            // above has set the step.
            string mesaddition = MakeAdjustmentMessage();
            //ShowTaskModalMessage文言
            MessageBoxResult messres;
            //模式选择——「调整判断」执行时，预测调整选择YesNo
            if (RLDataNeed)
            {
                // With RLDataNeed the box offers Yes (start with predictive tuning), No (start
                // without it) and Cancel. The Yes result is checked again after setup to open the
                // predictive window.
                messres = ShowTaskModalMessage(WIZARD_PREDICTIVE_RUN + mesaddition, SOFTWARE_NAME,
                MessageBoxButton.YesNoCancel, MessageBoxImage.Exclamation, MessageBoxResult.Cancel);
            }else{
                // An OKCancel box returns only OK or Cancel, so the later Yes branch is never
                // taken on this path.
                messres = ShowTaskModalMessage(OBDELOR_STARTADJUST + mesaddition, SOFTWARE_NAME,
                MessageBoxButton.OKCancel, MessageBoxImage.Exclamation, MessageBoxResult.Cancel);
            }
            //確認画面でタブを切り替えていればリターン
            if (WizardTabIndex == 9 || WizardTabIndex == 11)
            {
                // Returns without Interrupt, so nd.NiEATstep and the start button keep the state
                // they had when the tab changed during the dialog.
                return;
            }
            // Only Cancel aborts; OK, Yes and No all continue to the start steps.
            if (messres == MessageBoxResult.Cancel)
            { 
				NiEATlog = "SwitchStartInterruptCancel";
                Interrupt();
                return;
            }
            #endregion
            #region スタートボタン後
            //モデルのリスタート禁止を解除
            try
            {
                // Each block of device access here is preceded by SetObdeLorRestartFlag and
                // SetRestartFlag with argument 4; ValidABSPosCorrection uses 3 before its own
                // write.
                usb.SetObdeLorRestartFlag(4);
                usb.SetRestartFlag();
                // Writes 0 to two Common words before the run. A USB exception anywhere in this
                // block ends the sequence through USBError.
                usb.WriteWordData(Usb.DeviceTypes.Common, 800, 0);
                usb.WriteWordData(Usb.DeviceTypes.Common, 801, 0);
            }
            catch
            {
                USBError();
                return;
            }
            //モデルに再起動禁止を設定
            System.Threading.Thread.Sleep(32);
            // Holds the word read from Common address 216 after the 32 ms pause above. The pause
            // blocks the calling thread instead of awaiting.
            int checkstop;
            try
            {
                usb.SetObdeLorRestartFlag(4);
                usb.SetRestartFlag();
                //アクチュエータが動作中の場合エラー文を表示する
                checkstop = usb.ReadLongData(Usb.DeviceTypes.Common, 216);
            }
            catch
            {
                USBError();
                return;
            }
            // The run is refused only when the home move is in use and the read value is nonzero;
            // without the home move a nonzero value is ignored.
            if (nd.Homeflag && checkstop != 0)
            {
                // The refusal shows a message and then resets through Interrupt, so the start
                // button is usable again.
                ShowTaskModalMessage(Wizard_SS_Operate_Error, SOFTWARE_NAME, MessageBoxButton.OK
                , MessageBoxImage.Exclamation);
                Interrupt();
                return;
            }
            //ランダムスイープの場合はNotchFilter,FBfilterを事前にクリア
            if (clearflag == 1) {
                // clearflag 0 skips both branches, and nothing is cleared before the feedback
                // filter is sent.
                if (!NotchClearbyflag())
                {
                    USBError();
                    return;
                }
            }else if(clearflag == 2){
                // For clearflag 2 the torque filter is written 0 first, and then all notch RAM is
                // cleared with NowClearSelect, which is 0 here. If the first step fails, the
                // second is skipped.
                if (!SetTorquefilter(0))
                {
                    USBError();
                    return;
                }

                if (!AllNotchRAMClear(NowClearSelect))
                {
                    USBError();
                    return;
                }
            }
            // The feedback filter setting from WizData is sent for every step, after any clearing.
            // On failure the log is also saved.
            if (!SendFBSetting())
            {
                USBError();
                LogSave();
                return;
            }

            // Clears position data and list rows left from a previous run, then binds
            // ListViewDataContext to the now empty list.
            nd.PosDataList.Clear();
            ListViewDatas.Clear();
            ListViewDataContext = ListViewDatas;
            //パラメータ書込みフラグ初期化
            WroteParameters = false;
            //update状態のクリア
            nd.SweepSaved = true;
            nd.FreqSaved = true;
            nd.OscSaved = true;
            nd.AISaved = true;
            // With all four save flags just set true, the first four waits in Check_Savestatus
            // pass at once. The wait below therefore depends only on nd.ParaStatus.
            nd.PredictiveSaveRequest = 0;
            //調整ステータスを実行中に更新し、データ編集の開始ボタンを押下できなくする
            runflag = true;
            // runflag is set before the change is raised, so bound views read the running state.
            RaiseIsMeasuringChanged();
            // The folder name joins the current time formatted with DATE_TIME, an underscore, the
            // step's enum name and WIZARD. For the Positioning step it is the time text, then
            // "_Positioning", then WIZARD.
            nd.LogDateFolderName = System.DateTime.Now.ToString(DATE_TIME) + "_" + nd.NiEATstep.ToString() + WIZARD;
            SettingPanelEnable = false;
            //RL調整開始
            startAdjustflag = true;
            // nd.ParaStatus is set to waiting, so the wait ends only when it becomes ended or
            // interrupted, the USB link closes, or the 20 second limit in Check_Savestatus passes.
            // startAdjustflag is true only during this wait.
            nd.ParaStatus = ObdeLorData.pStatus.waiting;
            await ParaCheckDelay(false);
            startAdjustflag = false;
            // Any status other than ended means the wait failed and ParaCheckDelay has already
            // called USBError. This check stops the sequence and saves the log.
            if (nd.ParaStatus != ObdeLorData.pStatus.ended)
            {
                LogSave();
                return;
            }
            //取得した実測RL値をnd._SetRslt1に取り込む
            try
            {
                // The start position is read from Common address 40 and kept as text, and the
                // accumulated encoder pulse is read from address 46 as a number. Both reads share
                // one try, so a failure of either stops the run.
                nd.StartPosTextBlock = usb.ReadLongData(Usb.DeviceTypes.Common, 40).ToString(); //ウィザード開始位置を記録する
                nd.AccumEncoderPulse = usb.ReadLongData(Usb.DeviceTypes.Common, 46);
            }
            catch
            {
                USBError();
                LogSave();  //エラーが出たので改めてLogSaveする
                return; //エラーが出たのでreturnする
            }
            ResetUpdateflag();
            #region 调整中设定
            // From here the run is active: the close button, graph redraw and step-back controls
            // are disabled or hidden, and the start button text becomes OSC_STOP.
            ClosebuttonEnable = false;
            StartTextbox = OSC_STOP;
            GraphredrawVisibility = false;
            StepBackVisibility = false;
            #endregion
            #endregion
            // 预测设定(Yes:进行预测调整  no:不进行预测调整)
            if (messres == MessageBoxResult.Yes)
            {
                // Reached only when the RLDataNeed dialog returned Yes. If the predictive window
                // request fails, the run ends much like USBError, but it shows WIZARD_STATUS25,
                // leaves nd.usbError unset and forces a garbage collection.
                if (!OpenObdeLorPredictiveWindowRequest())
                {
                    NiEATlog = "OpenObdeLorPredictiveWindowRequest_Error";
                    nd.StatusTextBlock = WIZARD_STATUS25;
                    StatusTextBlock = nd.StatusTextBlock;
                    StartbuttonEnable = false;
                    Next();
                    runflag = false;
                    RaiseIsMeasuringChanged();
                    LogSave();
                    GC.Collect();
                    return;
                }
                // USB 从SWEEP RAM中向RL值的RAM传输数据
                if (!SaveRLResult())
                {
                    // SaveRLResult runs only after the predictive window request succeeded. Its
                    // failure is treated as a communication error and stops the run before the
                    // counter and the tuning window.
                    USBError();
                    LogSave();
                    return;
                }
            }
            // 选择计数器的+1设置
            CountUpSelect();
            // 调整开始注册
            SwitchStartTuningStart();
        }
        /// <summary>
        /// 选择计数器的+1设置
        /// </summary>
        private void CountUpSelect()
        {
            // Each selection has its own Sweep counter address. None and unlisted values return at
            // once, without touching the device or resetting the selection.
            int SelectCountNo = 0;
            switch (nd.ObdeLorSelect)
            {
                case ObdeLorData.Select.Sweep_FrequencyResponse:
                    SelectCountNo = 7538;
                    break;
                case ObdeLorData.Select.FrequencyResponse:
                    SelectCountNo = 7539;
                    break;
                case ObdeLorData.Select.Positioning:
                    SelectCountNo = 7540;
                    break;
                case ObdeLorData.Select.ObdeLor:
                    SelectCountNo = 7541;
                    break;
                case ObdeLorData.Select.ObdeLor_AI:
                    SelectCountNo = 7542;
                    break;
                case ObdeLorData.Select.Auto:
                    SelectCountNo = 7543;
                    break;
                case ObdeLorData.Select.None:
                default:
                    return;
            }
            if (nd.ObdeLorSelect != ObdeLorData.Select.None)
            {   //初めてアプリを立ち上げた時はNoneとなっているので0に初期化する
                // The selection is reset to None before the device access, so a later start does
                // not count again unless the selection is set anew. Read and write errors are
                // ignored.
                nd.ObdeLorSelect = ObdeLorData.Select.None;
                try
                {
                    // The count is raised before it is written back: a stored count of 5 is read
                    // and 6 is written.
                    int countNum = usb.ReadWordData(Usb.DeviceTypes.Sweep, SelectCountNo);
                    usb.WriteWordData(Usb.DeviceTypes.Sweep, SelectCountNo, ++countNum);
                }
                catch { }
            }
        }
        /// <summary>
        /// 切换处理开始前的执行确认
        /// </summary>
        private bool SwitchStartSequenceBeforeStartMessage(int gainNo, ref int clearflag)
        {
            // Checks run in a fixed order and stop at the first failure: device presence, the P029
            // condition, step selection, AI instance, drive settings, absolute position, restart,
            // inertia, filter reads and the step-specific start condition. Returns true only if
            // all of them pass, and only the last check sets clearflag.
            UpdateStatus_Datas(1);
            if (!usb.CheckDevice())
            {
                USBError();
                return false;
            }
            if (!CheckSpecialParaP029()) return false;
            // The step chosen here is stored in nd.NiEATstep and read by every later helper,
            // including MakeAdjustmentMessage and SwitchStartTuningStart.
            nd.NiEATstep = ChangeMode();
            //AI Auto Tuning调整时，作为其他对应提取AI Auto Tuning Status
            if(nd.NiEATstep == ObdeLorData.step.NiEATAI || nd.NiEATstep == ObdeLorData.step.AutoNiEATAI)
            {
                try{
                    // Only the two AI steps create the AI instance from Connection. An exception
                    // is reported as a USB error.
                    ObdeLor_AI_Instance = WizardNiEATAI.CreateInstance(Connection);
                }catch{
                    USBError();
                    return false;
                }
            }
            // The Sweep-FR and FR steps skip the move time, test drive, home and AI drive
            // settings.
            if (nd.NiEATstep != ObdeLorData.step.SweepFR && nd.NiEATstep != ObdeLorData.step.FrequencyResponse)
            {   //移动完了时间的确认
                // A failed move-time check ends with Interrupt rather than USBError, so the start
                // button is re-enabled.
                if (!Checkmovetime())
                {
                    Interrupt();
                    return false;
                }
                //测试驱动设定(Move，Return)
                if (!WriteTestDriveSetting())
                {
                    USBError();
                    return false;
                }
                // Home 选择地址设定
                nd.Homeflag = this.HomeVisibility == Visibility.Visible;
                if (nd.Homeflag)
                {
                    // HOME在7.8mm(无效)时，会显示无效警告消息并返回
                    if (HomeTypeIndex == 4 || HomeTypeIndex == 5)
                    {
                        // HomeTypeIndex 4 and 5 are refused before any home setting is written.
                        this.ShowTaskModalMessage(WIZARD_EXPLAIN_HOME_INVALID, SOFTWARE_NAME, MessageBoxButton.OK
                        , MessageBoxImage.Exclamation);
                        Interrupt();
                        return false;
                    }
                    if (!WriteHomeMoveSetting())
                    {
                        USBError();
                        return false;
                    }
                }
                if (nd.NiEATstep == ObdeLorData.step.NiEATAI || nd.NiEATstep == ObdeLorData.step.AutoNiEATAI)
                {
                    // NiEATAI测试驱动设定
                    if (!WriteAITestDriveSetting())
                    {
                        USBError();
                        return false;
                    }
                }
            }
            // Runs for every step. It returns false only on a USB exception, not when the user
            // declines the correction.
            if (!CheckAbsPosCorrection())
            {
                USBError();
                return false;
            }
            //该Tab切换后退出，防止显示确认提示框
            if (WizardTabIndex == 9)
            {
                // Tab 9 is checked both before and after IsNeedRestart. Either exit returns false
                // without Interrupt or USBError.
                return false;
            }
            //根据数据进行了更改是否重新启动
            if (!IsNeedRestart())
            {
                Interrupt();
                return false;
            }
            if (WizardTabIndex == 9)
            {
                return false;
            }
            //惯性确认
            int tmpi = CheckInertiasetting(true);
            // CheckInertiasetting(true) also stores the formatted inertia in nd.InertiaSelect.
            // INT_2 means a read threw. INT_1, inertia equal to VALEU_0, is passed on so each step
            // can decide.
            if (tmpi == INT_2)
            {
                USBError();
                return false;
            }
            if (!GetTorquefilter())
            {
                USBError();
                return false;
            }
            if (!GetPredictiveSaveDevice())
            {
                USBError();
                return false;
            }
            // tmpi and gainNo are passed on unchanged, and only this call can set clearflag.
            if (!SwitchStartCheckStartCondition(tmpi, gainNo, ref clearflag))
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Decides from the step, the inertia result and the notch status whether the run may start
        /// and how filters are cleared. When no case sets clearflag, it keeps the caller's 0. Each
        /// refusal calls Interrupt or USBError, or for a tab-9 exit just returns false.
        /// </summary>
        private bool SwitchStartCheckStartCondition(int tmpi, int gainNo, ref int clearflag)
        {
            MessageBoxResult messres;
            //NotchFilter的最新设定
            int notchUseCount;
            // notchUseCount is filled here and used only by the Positioning case. The status
            // chooses the other branches and is also logged as text.
            NotchStatus commonnotchsts = CheckAllNotchUseStatus(gainNo, out notchUseCount); // NotchFilter
            NiEATlog = "NotchStatus" + commonnotchsts.ToString();
            if (commonnotchsts == NotchStatus.USBError || commonnotchsts == NotchStatus.Error)
            {
                USBError();  //USB对话失败
                return false;
            }
            // nd.NotchSelect gets one entry per common notch filter, copied from its SetParameter.
            // nd.NotchClearflag gets the same length with every entry false.
            nd.NotchSelect = new int[CommonNotchFilters.Length];
            for (int i = 0; i < CommonNotchFilters.Length; i++)
            {
                nd.NotchSelect[i] = CommonNotchFilters[i].SetParameter;
            }
            // Only the first gain-number notch filter's setting is kept.
            nd.NotchGain0Select = GainNoNotchFilters[0].SetParameter;
            nd.NotchClearflag = new bool[CommonNotchFilters.Length];
            switch (nd.NiEATstep)
            {   //sweep・FR一体調整开始确认
                case ObdeLorData.step.SweepFR:
                    // Sweep-FR always asks. OK gives clearflag 2; any other answer, or a tab-9
                    // switch, refuses.
                    messres = ShowTaskModalMessage(OBDELOR_SELECT_STARTEASY + NEW_LINE + OBDELOR_SELECT_IS_OK,
                                                SOFTWARE_NAME, MessageBoxButton.OKCancel, MessageBoxImage.Exclamation, MessageBoxResult.Cancel);
                    if (WizardTabIndex == 9)
                    {
                        return false;
                    }
                    if (messres != MessageBoxResult.OK)
                    {
                        NiEATlog = "SwitchStartInterruptCancel";
                        Interrupt();
                        return false;
                    }
                    clearflag = 2;   //sweep・FR一体调整
                    break;
                case ObdeLorData.step.Positioning:
                    // The Positioning, FR and AI steps each refuse with their own message when the
                    // inertia check returned INT_1.
                    if (tmpi == INT_1)
                    {
                        ShowTaskModalMessage_OK_Hand(MESSAGE_POS_OPERATE_ERROR);
                        Interrupt();
                        NiEATlog = "SwitchStartInterruptCheckInertiasetting_Error";
                        return false;   //停止执行函数
                    }
                    // With more than two notch filters in use, the select window must open and
                    // clearflag becomes 1. With two or fewer nothing is cleared, and the torque
                    // check runs in both cases.
                    if (notchUseCount > 2)
                    {   //NiEAT画面开启,选择设定
                        if (!OpenObdeLorSelectWindowRequest())
                        {
                            Interrupt();
                            return false;
                        }
                        clearflag = 1;
                    }
                    if (!Checktorque())
                    {
                        Interrupt();
                        return false;
                    }
                    if (WizardTabIndex == 9)
                    {
                        return false;
                    }
                    break;
                case ObdeLorData.step.FrequencyResponse:
                    if (tmpi == INT_1)
                    {
                        ShowTaskModalMessage_OK_Hand(MESSAGE_AFR_OPERATE_ERROR);
                        NiEATlog = "SwitchStartInterruptCheckInertiasetting_Error";
                        Interrupt();
                        return false;   //停止执行函数
                    }
                    // FR opens the select window only for the three using statuses. Any other
                    // status starts with clearflag 0.
                    switch (commonnotchsts)
                    {   //执行要素未使用则不显示NiEAT画面
                        case NotchStatus.CommonUsing:   //共通未启用
                        case NotchStatus.AllUsing:  //全部启用
                        case NotchStatus.AllUsingBoth:  //下记两者已启用
                            if (!OpenObdeLorSelectWindowRequest())
                            {
                                Interrupt();
                                return false;
                            }
                            clearflag = 1;   //共同清除
                            break;
                        default:
                            break;
                    }
                    break;
                case ObdeLorData.step.NiEATAI:
                    if (tmpi == INT_1)
                    {
                        ShowTaskModalMessage_OK_Hand(MESSAGE_AI_OPERATE_ERROR);
                        Interrupt();
                        NiEATlog = "SwitchStartInterruptCheckInertiasetting_Error";
                        return false;   //停止执行函数
                    }
                    if (WizardTabIndex == 9)
                    {
                        return false;
                    }
                    // The ObdeLor AI step never offers predictive tuning, so the confirmation in
                    // SwitchStartSequence uses the OKCancel box.
                    RLDataNeed = false;
                    break;
                default:
                    // For the remaining steps, inertia not equal to VALEU_0 (INT_0) opens the
                    // select window without a question. INT_1 goes to the notch-status
                    // confirmation instead.
                    if (tmpi == INT_0)
                    {   //NiEAT画面开启、选择设定
                        if (!OpenObdeLorSelectWindowRequest())
                        {
                            Interrupt();
                            return false;
                        }
                        // ObdeLor, AutoNiEATAI and ObdeLorNiEATAIRL clear fully with clearflag 2.
                        // Any other step here clears with 1 and must also pass the torque check.
                        if (nd.NiEATstep == ObdeLorData.step.ObdeLor || nd.NiEATstep == ObdeLorData.step.AutoNiEATAI || nd.NiEATstep == ObdeLorData.step.ObdeLorNiEATAIRL)
                        {
                            clearflag = 2;
                        }
                        else
                        {   //清除共同的Notch Filter
                            clearflag = 1;   //共同清除
                            if (!Checktorque())
                            {
                                Interrupt();
                                return false;
                            }
                            if (WizardTabIndex == 9)
                            {
                                return false;
                            }
                        }
                    }
                    else
                    {
                        // With INT_1 inertia, only a using notch status asks for confirmation, and
                        // OK gives clearflag 2. Other statuses start with clearflag 0 and no
                        // prompt.
                        switch (commonnotchsts)
                        {   //Notch->NiEAT调整启动确认
                            case NotchStatus.CommonUsing:   //共通未启用
                            case NotchStatus.AllUsing:  //全部启用
                            case NotchStatus.AllUsingBoth:  //下记两者已启用
                                messres = ShowTaskModalMessage(OBDELOR_SELECT_STARTALL + NEW_LINE + OBDELOR_SELECT_IS_OK,
                                    SOFTWARE_NAME, MessageBoxButton.OKCancel, MessageBoxImage.Exclamation, MessageBoxResult.Cancel);
                                if (WizardTabIndex == 9)
                                {
                                    return false;
                                }
                                if (messres != MessageBoxResult.OK)
                                {
                                    NiEATlog = "SwitchStartInterruptCancel";
                                    Interrupt();
                                    return false;
                                }
                                // NiEAT画面开启、选择设定
                                clearflag = 2;   //通常調整完全クリア
                                break;
                            default:    //NiEAT调整启动确认(不显示)
                                break;
                        }
                    }
                    break;
            }   //for switch nd.NiEATstep
            return true;
        }
        /// <summary>
        /// 切换状态命令开启调整处理
        /// </summary>
        private void SwitchStartTuningStart()
        {
            // SweepFR and FR open their windows directly. Every other step first runs
            // StopperCheckEnable and UpdateInputDatasToObdeLorData, and a step not listed in the
            // inner switch, such as NoStep, opens nothing.
            switch (nd.NiEATstep)
            {
                case ObdeLorData.step.SweepFR:    //Mode = 1 sweepFR一体调整
                    // Only Sweep-FR copies the view's DirectionIndex into nd before its window
                    // opens.
                    nd.DirectionIndex = DirectionIndex;
                    NiEATlog = "SwitchStartInterruptAutoAdjustmentWindowExecute";
                    nd.StatusTextBlock = WIZARD_STATUS18;
                    AutoAdjustmentWindowExecute();
                    break;
                case ObdeLorData.step.FrequencyResponse:  //Mode = 13 FR调整
                    NiEATlog = "SwitchStartInterruptAutoFrequencyResponseWindowExecute";
                    nd.StatusTextBlock = WIZARD_STATUS21;
                    AutoFrequencyResponseWindowExecute();
                    break;
                default:
                    StopperCheckEnable();
                    UpdateInputDatasToObdeLorData();
                    switch (nd.NiEATstep)
                    {
                        case ObdeLorData.step.Positioning: //Mode 4 定位调整
                        case ObdeLorData.step.PositioningNiEATAIRL:   //Mode 20 ObdeLor AI&ObdeLor 定位调整
                        case ObdeLorData.step.NiEATAIPositioning: //Mode 30 定位调整（仅NiEAT AI：只接收不上传）
                            NiEATlog = "SwitchStartInterruptOpenOscTestWindow";
                            ExplainPanelEnable = false;
                            nd.StatusTextBlock = WIZARD_STATUS04;
                            OpenOscTestWindow();
                            break;
                        case ObdeLorData.step.ObdeLor:  //Mode = 5 NiEAT调整
                        case ObdeLorData.step.ObdeLorNiEATAIRL: //Mode = 25 ObdeLor/ObdeLor AI调整
                        case ObdeLorData.step.AutoNiEATAI:    //自动调整NiEAT/ObdeLor AI调整
                            NiEATlog = "SwitchStartInterruptAutoAdjustmentWindowExecute";
                            nd.StatusTextBlock = MAINTOOLBAR_AUTOADJUSTMENT_TEXTTOOLTIP;
                            AutoAdjustmentWindowExecute();
                            break;
                        case ObdeLorData.step.AdvancedTuning:   //Mode = 6 高级调整
                        case ObdeLorData.step.NiEATRL:   //Mode = 15 调整判断
                        case ObdeLorData.step.AutoFrequencyResponse: //auto FR调整
                            NiEATlog = "SwitchStartInterruptAutoFrequencyResponseWindowExecute";
                            nd.StatusTextBlock = WIZARD_STATUS21;
                            AutoFrequencyResponseWindowExecute();
                            break;
                        case ObdeLorData.step.NiEATAI: //Mode = 33 ObdeLor-AI
                            NiEATlog = "SwitchStartInterruptStartNiEATAI";
                            nd.StatusTextBlock = MAINTOOLBAR_AUTOADJUSTMENT_TEXTTOOLTIP;
                            StartNiEATAI();
                            break;
                    }
                    break;
            }   //for switch nd.NiEATstep
            // The start button is enabled on every path after the window call returns.
            StartbuttonEnable = true;
        }
        /// <summary>
        /// Order设定按下时的说明文消息（切换开始前）
        /// </summary>
        /// <returns></returns>
        private string MakeAdjustmentMessage()
        {
            // The text begins with two CRLF pairs and WIZARD_ADJUST_EXPLAIN, then adds per-step
            // lines, each after NEW_LINE. For example, NiEATRL with home in use gives FILTER, PRE,
            // RESTART, HOME and NIEATAIPOS in that order; without home, RESTART and HOME are left
            // out. Steps not listed add nothing past the header.
            StringBuilder message = new StringBuilder();
            message.Append("\r\n\r\n" + WIZARD_ADJUST_EXPLAIN);
            switch (nd.NiEATstep)
            {
                case ObdeLorData.step.SweepFR:    //Mode = 1
                    message.Append(NEW_LINE + WIZARD_ADJUST_EXPLAIN_SIMPLE);
                    break;
                case ObdeLorData.step.FrequencyResponse:  //Mode = 13
                    message.Append(NEW_LINE + WIZARD_ADJUST_EXPLAIN_FILTER);
                    break;
                case ObdeLorData.step.Positioning:    //Mode 4
                    message.Append(NEW_LINE + WIZARD_ADJUST_EXPLAIN_NIEATPOS);
                    break;
                case ObdeLorData.step.PositioningNiEATAIRL:   //Mode 20
                    message.Append(NEW_LINE + WIZARD_ADJUST_EXPLAIN_PRE);
                    if (nd.Homeflag)
                    {
                        message.Append(NEW_LINE + WIZARD_ADJUST_EXPLAIN_RESTART);
                        message.Append(NEW_LINE + WIZARD_ADJUST_EXPLAIN_HOME);
                    }
                    message.Append(NEW_LINE + WIZARD_ADJUST_EXPLAIN_NIEATAIPOS);
                    break;
                case ObdeLorData.step.NiEATAIPositioning: //Mode 30
                    message.Append(NEW_LINE + WIZARD_ADJUST_EXPLAIN_NIEATPOS);
                    break;
                case ObdeLorData.step.ObdeLor:  //Mode = 5
                    message.Append(NEW_LINE + WIZARD_ADJUST_EXPLAIN_SIMPLE);
                    message.Append(NEW_LINE + WIZARD_ADJUST_EXPLAIN_NIEATPOS);
                    break;
                case ObdeLorData.step.AutoNiEATAI:
                    message.Append(NEW_LINE + WIZARD_ADJUST_EXPLAIN_SIMPLE);
                    message.Append(NEW_LINE + WIZARD_ADJUST_EXPLAIN_PRE);
                    if (nd.Homeflag)
                    {
                        message.Append(NEW_LINE + WIZARD_ADJUST_EXPLAIN_RESTART);
                        message.Append(NEW_LINE + WIZARD_ADJUST_EXPLAIN_HOME);
                    }
                    message.Append(NEW_LINE + WIZARD_ADJUST_EXPLAIN_NIEATAIPOS);
                    break;
                case ObdeLorData.step.ObdeLorNiEATAIRL: //Mode = 25
                    message.Append(NEW_LINE + WIZARD_ADJUST_EXPLAIN_SIMPLE);
                    message.Append(NEW_LINE + WIZARD_ADJUST_EXPLAIN_NIEATPOS);
                    break;
                case ObdeLorData.step.AdvancedTuning:   //Mode = 6
                    message.Append(NEW_LINE + WIZARD_ADJUST_EXPLAIN_FILTER);
                    message.Append(NEW_LINE + WIZARD_ADJUST_EXPLAIN_NIEATPOS);
                    break;
                case ObdeLorData.step.NiEATRL:   //Mode = 15
                    message.Append(NEW_LINE + WIZARD_ADJUST_EXPLAIN_FILTER);
                    message.Append(NEW_LINE + WIZARD_ADJUST_EXPLAIN_PRE);
                    if (nd.Homeflag)
                    {
                        message.Append(NEW_LINE + WIZARD_ADJUST_EXPLAIN_RESTART);
                        message.Append(NEW_LINE + WIZARD_ADJUST_EXPLAIN_HOME);
                    }
                    message.Append(NEW_LINE + WIZARD_ADJUST_EXPLAIN_NIEATAIPOS);
                    break;
                case ObdeLorData.step.AutoFrequencyResponse:
                    message.Append(NEW_LINE + WIZARD_ADJUST_EXPLAIN_FILTER);
                    message.Append(NEW_LINE + WIZARD_ADJUST_EXPLAIN_NIEATPOS);
                    break;
                case ObdeLorData.step.NiEATAI:    //Mode = 33
                    // For the ObdeLor AI step, the restart note is added only when the drive is not
                    // in normal self-diagnosis mode. The other home-using steps always add it.
                    if (nd.Homeflag)
                    {
                        if (usb.SelfDiagnosisMode != Usb.SelfDiagnosisModes.Normal)
                        {
                            message.Append(NEW_LINE + WIZARD_ADJUST_EXPLAIN_RESTART);
                        }
                        message.Append(NEW_LINE + WIZARD_ADJUST_EXPLAIN_HOME);
                    }
                    message.Append(NEW_LINE + WIZARD_ADJUST_EXPLAIN_NIEATAIPOS);
                    break;
                default:
                    break;
            }
            return message.ToString();
        }
        /// <summary>
        /// 切换调整的中止
        /// </summary>
        private void Interrupt()
        {
            //执行停止
            StartbuttonEnable = true;
            //nd.NiEATstep设为0(nd.NiEATstep是用来记忆执行模式的变量，设为0可以防止被误读)
            nd.NiEATstep = ObdeLorData.step.NoStep;
            //NiEATstepMatch()会用nd.NiEATstep的值对nd.Modenum进行转换，所以必须nd.Modenum在下面才调用它进行更新
            nd.NiEATstepMatch();
        }
        #endregion

        #region SwitchStart & StopperCheck 共通处理
        /// <summary>
        /// 通信异常时的处理
        /// </summary>
        private void USBError()
        {
            // Unlike Interrupt, this leaves nd.NiEATstep alone and disables the start button. It
            // marks nd.usbError, shows WIZARD_STATUS14 in both nd and the view, moves on with Next
            // and clears runflag.
            NiEATlog = "USBError_USB_ERROR";
            nd.StatusTextBlock = WIZARD_STATUS14;
            nd.usbError = true;
            StatusTextBlock = nd.StatusTextBlock;
            StartbuttonEnable = false;
            Next();
            runflag = false;
            RaiseIsMeasuringChanged();
        }
        /// <summary>
        /// On success with savewait true it logs the I/O status, saves the log and shows the
        /// result. With savewait false, as SwitchStartSequence passes, success does nothing.
        /// Failure always calls USBError.
        /// </summary>
        private async Task ParaCheckDelay(bool savewait = true)
        {
            if (await Check_Savestatus())
            {
                if (savewait)
                {
                    NiEATlog = GetIOStatus();
                    LogSave();
                    ShowResult();
                }
            }
            else
            {   //超时错误
                USBError();
            }
        }
        /// <summary>
        /// 验证存储完成=时间过长时强制迁移到画面结果（有停止的意思）
        /// </summary>
        /// <returns></returns>
        private async Task<bool> Check_Savestatus()
        {
            // One 20 second budget, measured from this start time, is shared by all five waits, so
            // a slow stage shortens the rest. Each wait polls every 10 ms and stops once elapsed
            // time exceeds 20 s. If SweepSaved turns true after 15 s, the later stages have about
            // 5 s left.
            TimeSpan ts = new TimeSpan(0, 0, 20);
            DateTime time = DateTime.Now;
            do
            {
                if (nd.SweepSaved)
                {
                    break;
                }
                await Task.Delay(10);
            } while ((DateTime.Now - time) > ts ? false : true);
            // A flag still false after its loop means the shared time ran out.
            if (!nd.SweepSaved)
            {
                return false;
            }
            do
            {
                if (nd.FreqSaved)
                {
                    break;
                }
                await Task.Delay(10);
            } while ((DateTime.Now - time) > ts ? false : true);
            if (!nd.FreqSaved)
            {
                return false;
            }
            do
            {
                if (nd.OscSaved)
                {
                    break;
                }
                await Task.Delay(10);
            } while ((DateTime.Now - time) > ts ? false : true);
            if (!nd.OscSaved)
            {
                return false;
            }
            do
            {
                if (nd.AISaved)
                {
                    break;
                }
                await Task.Delay(10);
            } while ((DateTime.Now - time) > ts ? false : true);
            if (!nd.AISaved)
            {
                return false;
            }
            // The last wait returns true only on ended. Interrupted or a closed USB link returns
            // false at once, and running out of time also returns false.
            do
            {
                if (nd.ParaStatus == ObdeLorData.pStatus.ended)
                {
                    return true;
                }
                else if (nd.ParaStatus == ObdeLorData.pStatus.interrupted)
                {
                    return false;
                }
                //NiEAT调整中如果断开USB，在中断
                else if (!usb.IsOpen)
                {
                    return false;
                }
                await Task.Delay(10);
            } while ((DateTime.Now - time) > ts ? false : true);
            return false;
        }
        #endregion
        #region CheckSpecialParaP029：P029状况确认
        /// <summary>
        /// P029状况确认
        /// </summary>
        private bool CheckSpecialParaP029()
        {
            try
            {
                // Refuses the run only when P000 reads VALEU_19999 and P029 reads VALEU_0
                // together. The start button is re-enabled but Interrupt is not called; ChangeMode
                // has not yet set nd.NiEATstep at this point.
                if (usb.ReadLongData(Usb.DeviceTypes.Sweep, P000Devicenum) == VALEU_19999
                    && usb.ReadLongData(Usb.DeviceTypes.Sweep, P029Devicenum) == VALEU_0)
                {
                    NiEATlog = "CheckSpecialParaP029_Error";
                    ShowTaskModalMessage_OK_Hand(WIZARD_SPECIAL_PARA_P029);
                    StartbuttonEnable = true;
                    return false;
                }
            }
            catch
            {
                // A read exception is reported as a USB error, which disables the start button.
                USBError();
                return false;                
            }
            return true;
        }
        #endregion
        #region ChangeMode：模式切换处理
        /// <summary>
        /// 模式切换处理
        /// </summary>
        private ObdeLorData.step ChangeMode()
        {
            // Unlisted modes map to NoStep, for which SwitchStartTuningStart opens no window.
            switch (SelectedMode)
            {
                case tuneselect.AllAdjust:  //全部一起调整
                    // For all-at-once tuning the step depends on the tab. On tab 8 it is the
                    // combined ObdeLor and ObdeLor AI RL step, otherwise AI only.
                    if (8 == WizardTabIndex) return ObdeLorData.step.ObdeLorNiEATAIRL;  //Order设定做了变更时
                    else return ObdeLorData.step.NiEATAI; //通常
                case tuneselect.ObdeLor_AI:  //ObdeLor AI
                    return ObdeLorData.step.AutoNiEATAI;  //调整判断&ObdeLor AI学习
                case tuneselect.ObdeLor:  //ObdeLor
                    return ObdeLorData.step.ObdeLor;
                case tuneselect.Positioning:    // 定位
                    return ObdeLorData.step.Positioning;
                case tuneselect.Sweep_FrequencyResponse:    // Sweep · FR
                    return ObdeLorData.step.SweepFR;
                case tuneselect.FrequencyResponse:  // FrequencyResponse
                    return ObdeLorData.step.FrequencyResponse;
                default:
                    return ObdeLorData.step.NoStep;
            }
        }
        #endregion
        #region SettingFile路径生成処理
        /// <summary>
        /// SettingFile路径生成
        /// </summary>
        /// <returns>窗口设定信息文件的路径</returns>
        private static string MakeSettingFilePath()
        {
            // The window setting and copy files are common to all series, functions and motor
            // classes. The parameter file is the connected series' and motor class's default list,
            // with the auto function, and sits under the STD path instead.
            var fileName = ResourceUtility.GetFileName(ResourceUtility.FileName.Setting, ResourceUtility.MODEL_TYPE_ALL, "ALL", ResourceUtility.FileType.GUI_ObdeLorTop, "ALL");
            // The file name comes from ResourceUtility with all-series keys and is joined to the
            // merged window-setting path for the current data version.
            return Path.Combine(GlobalVariableSet.getMergedWindowSettingInformationRelativePath(GlobalVariableSet.getDataVersion()), fileName);
        }
        /// <summary>
        /// 用SettingFile路径生成设定值文件路径
        /// </summary>
        /// <returns>设定值文件的路径</returns>
        private static string MakeSettingParameterFilePath()
        {
            // Reads the stored driver series and motor class keys, so the resulting path changes
            // with the connected drive.
            GlobalVariableSet global = GlobalVariableSet.Instance;
            string driverSeriesKey = global.GetStringValue(GlobalVariableSet.GlobalKeys.DriverSeriesKey);
            string motorClassificationKey = global.GetStringValue(GlobalVariableSet.GlobalKeys.MotorClassificationKey);
            var fileName = ResourceUtility.GetFileName(ResourceUtility.FileName.Default, driverSeriesKey, ResourceUtility.FUNCTION_AUTO, ResourceUtility.FileType.STD_AutoParameter, motorClassificationKey);
            return Path.Combine(GlobalVariableSet.getMergedSTDRelativePath(GlobalVariableSet.getDataVersion()), fileName);
        }
        /// <summary>
        /// 用路径生成窗口設定ファイル保存路径
        /// </summary>
        /// <returns>窗口设定副本文件的路径</returns>
        private static string MakeSettingDataCopyFilePath()
        {
            // Same folder as MakeSettingFilePath; only the file type differs, STD_DataCopy.
            var fileName = ResourceUtility.GetFileName(ResourceUtility.FileName.Setting, ResourceUtility.MODEL_TYPE_ALL, "ALL", ResourceUtility.FileType.STD_DataCopy, "ALL");
            return Path.Combine(GlobalVariableSet.getMergedWindowSettingInformationRelativePath(GlobalVariableSet.getDataVersion()), fileName);
        }
        #endregion
        #region CheckAbsPosCorrection：判断是否绝对位置修正的ABS编码器(INC编码器情况下进行確認)
        /// <summary>
        /// Looks further only when P208 reads 0. The encoder type from P120 then picks which Common
        /// address must be nonzero before the user is asked: 486 for the listed encoder values, 442
        /// otherwise. Declining leaves the drive unchanged and still returns true. Any USB
        /// exception logs and returns false, and the caller reports a USB error.
        /// </summary>
        private bool CheckAbsPosCorrection()
        {
            try
            {
                bool ret = CheckParaAbsPosCorrection();   // 编码器绝对位置修正参数
                if (!ret)
                {   // MO电机编码器设定参数
                    // P120 values VALEU_10, VALEU_13 and 18 take the motor check; any other value
                    // takes the address 442 check.
                    ret = CheckABSEncoder();
                    if (ret)
                    {
                        ret = CheckMotorAbsPosSet();
                    }
                    else
                    {
                        ret = CheckVPVAbsPosSet();
                    }
                    if (ret)
                    {
                        if (ShowTaskModalMessage(ASK_APCData_CHANGE, SOFTWARE_NAME, MessageBoxButton.YesNo, MessageBoxImage.Question)
                            == MessageBoxResult.Yes)
                        {
                            ValidABSPosCorrection();
                        }
                    }
                }
                return true;
            }
            catch
            {
                NiEATlog = "CheckAbsPosCorrection_USB_ERROR";
                return false;
            }
        }
        private bool CheckParaAbsPosCorrection()
        {
            int nowSetting = usb.ReadLongData(Usb.DeviceTypes.Sweep, (int)Usb.DeviceNoSWEEP.P208);
            // A zero P208 means the correction parameter is off, which lets CheckAbsPosCorrection
            // go on to the encoder checks.
            if (nowSetting == 0)
            {
                return false;
            }
            return true;
        }
        private bool CheckABSEncoder()
        {
            int nowSetting = usb.ReadLongData(Usb.DeviceTypes.Sweep, (int)Usb.DeviceNoSWEEP.P120);
            switch (nowSetting)
            {
                case VALEU_10:
                case VALEU_13:
                case 18:
                    return true;
                default:
                    return false;
            }
        }
        private bool CheckVPVAbsPosSet()
        {
            int nowSetting = usb.ReadLongData(Usb.DeviceTypes.Common, 442);
            if (nowSetting == 0)
            {
                return false;
            }
            return true;
        }
        private bool CheckMotorAbsPosSet()
        {
            int nowSetting = usb.ReadLongData(Usb.DeviceTypes.Common, 486);
            if (nowSetting == 0)
            {
                return false;
            }
            return true;
        }
        private void ValidABSPosCorrection()
        {
            // Writes VALEU_1 to P208 after the restart flags. Exceptions here reach
            // CheckAbsPosCorrection's catch.
            usb.SetObdeLorRestartFlag(3);
            usb.SetRestartFlag();
            usb.WriteLongData(Usb.DeviceTypes.Sweep, (int)Usb.DeviceNoSWEEP.P208, VALEU_1);
        }
        #endregion
        #region 滤波器设定值【追加】设定
        /// <summary>
        /// The select word takes FBfilterSetting, and the Sweep submode word takes FBfilterSetting
        /// plus INT_1. The base frequency P342 is written only when the setting equals INT_0. Any
        /// failed write returns false, and earlier writes are not undone.
        /// </summary>
        private bool SendFBSetting()
        {
            try
            {   //Common->使用的FBfilter选择（0：不使用  1：使用）
                usb.WriteWordData(Usb.DeviceTypes.Common, ReqFBfilterDevicenum, WizData.Setting.FBfilterSetting);
                //FBfilter设定submode（0：预设设定  1：Auto  2：预测 3：上锁）
                usb.WriteWordData(Usb.DeviceTypes.Sweep, FBfilterSettingDevicenum, WizData.Setting.FBfilterSetting + INT_1);
                if (WizData.Setting.FBfilterSetting == INT_0)
                {
                    //Prest FBfilter base wavelength
                    usb.WriteLongData(Usb.DeviceTypes.Sweep, P342Devicenum, WizData.Setting.FBfilterFreq);
                }
                return true;
            }
            catch
            {
                return false;
            }
        }
        /// <summary>
        /// Fixed values mark the filter as used and the submode as Auto, whatever WizData holds.
        /// </summary>
        private bool SendFBAutoSetting()
        {
            try
            {   //common->使用的FBfilter选择（1:使用）
                usb.WriteWordData(Usb.DeviceTypes.Common, ReqFBfilterDevicenum, VALEU_1);
                //FBfilter设定submode（2：Auto）
                usb.WriteWordData(Usb.DeviceTypes.Sweep, FBfilterSettingDevicenum, VALEU_2);
                return true;
            }
            catch
            {
                return false;
            }
        }
        #endregion
        #region 惯性确认
        /// <summary>
        /// 惯性的确认
        /// </summary>
        private int CheckInertiasetting(bool reflect = false)
        {
            // Returns INT_2 when any read throws, INT_1 when P231 equals VALEU_0, and INT_0
            // otherwise. With reflect, P160 gives the decimal places: P231 12345 with P160 2 gives
            // format f2 and the text 123.45.
            int inertia;
            try
            {
                inertia = usb.ReadLongData(Usb.DeviceTypes.Sweep, P231Devicenum);
                if (reflect)
                {//获取小数点位置
                    int tmpp = usb.ReadLongData(Usb.DeviceTypes.Sweep, P160Devicenum);
                    string format = "f" + tmpp.ToString();
                    nd.InertiaSelect = (inertia * Math.Pow(10, -tmpp)).ToString(format);
                }
            }
            catch
            {
                return INT_2;
            }
            // nd.InertiaSelect is written before this test, so it is updated even when INT_1 is
            // returned.
            if (inertia == VALEU_0)
            {   //惯性力矩为0
                return INT_1;
            }
            return INT_0;
        }
        #endregion
	}
}
