/*
 * Runs the wizard's step state machine (held in nd.NiEATstep), opens its auxiliary windows through
 * interaction requests, and reads drive parameters over USB to fill the screen fields. Most window
 * openers follow one pattern: get a singleton view model from CreateInstance, attach Connection,
 * call Initialize, and on an exception destroy the instance and report; otherwise raise an
 * OpenNewWindowNotification with the view model as DataContext. State is shared through nd (step,
 * parameter status, status texts, cancel flag) and the USB object, and each stage writes a marker
 * into NiEATlog. ReceiveOperationParameters derives the scaling used for the distance and speed
 * limits from P164/P061 and P162/P163, then calls CheckUseHome, which may call
 * ReflectHomeParameters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;
using System.Windows.Controls;
using ZalroRo.Application.Windows;
using ZalroRo.Application.Merge;
using ZalroRo;
using ZalroRo.Application.Data;
using ZalroRo.Common.Graph.Lib;
using ZalroRo.DataEditingSoftware.ViewModels.Interactivity.InteractionRequest;
using ZalroRo.Common.Mvvm.Interactivity.InteractionRequest;
using OpenNewWindowNotification = ZalroRo.Common.Mvvm.Interactivity.InteractionRequest.OpenNewWindowNotification;
using ZalroRo.DeviceControls;
using ZalroRo.GraphDataConverter; //追加
using ZalroRo.Application.DeviceControls;
using ZalroRo.DataEditingSoftware.ViewModels.OscTest;
using ZalroRo.DataEditingSoftware.ViewModels.ObdeLor; //追加
using ZalroRo.Application.Usb;
using static ZalroRo.Application.Usb.Usb;
using System.Runtime.CompilerServices;

namespace ZalroRo.DataEditingSoftware.ViewModels.ObdeLor
{
    /// <summary>
    /// WizardView用ViewModel
    /// </summary>
    public partial class WizardViewModel : ViewModelBase
    {
        /// <summary>
        /// OSCテストウィンドウのActivate呼出し。
        /// ステートマシンにより、OSCテストを再開する。
        /// </summary>
        public void StartStep2OscTest()
        {
            // Only the three Ready steps move to their InProgress step and open the OSC test
            // window. Any other step does nothing, so a second call after the step has advanced
            // does not open the window again.
            if (nd.NiEATstep == ObdeLorData.step.step3MeasurementReady)
            {
                nd.NiEATstep = ObdeLorData.step.step3MeasurementInProgress;
                NiEATlog = "StartStep2OscTestMode3step3Ready";
                OpenOscTestWindow();
            }
            else if (nd.NiEATstep == ObdeLorData.step.step3Measurement2Ready)
            {
                nd.NiEATstep = ObdeLorData.step.step3Measurement2InProgress;
                NiEATlog = "StartStep2OscTestMode6step3Ready";
                OpenOscTestWindow();
            }
            else if (nd.NiEATstep == ObdeLorData.step.setVred)
            {
                nd.NiEATstep = ObdeLorData.step.setVredInProgress;
                NiEATlog = "StartStep2OscTestMode5step3Ready";
                OpenOscTestWindow();
            }
        }

        /// <summary>
        /// Raises change notification for IsRunning and for close-ability together, so the view
        /// refreshes both after the measuring state changes.
        /// </summary>
        private void RaiseIsMeasuringChanged()
        {
            RaisePropertyChanged(() => IsRunning);
            RaiseCanCloseChanged();
        }
        private void InterruptObdeLor()
        {
            // Clears the run flag, disables the start button and shows the interrupted status. On
            // the AI tab it also sets the AI instance's end flag. The step becomes finished unless
            // it is still before, so an interrupt before any step started leaves the state machine
            // at its initial state.
            NiEATlog = "InterruptObdeLor_Call";
            runflag = false;
            StartbuttonEnable = false;
            RaiseIsMeasuringChanged();
            //WIZARD_STATUS20	InterruptMeasurement
            nd.StatusTextBlock = WIZARD_STATUS20;
            StatusTextBlock = nd.StatusTextBlock;
            if (WizardTabIndex == (int)WizardTabNumber.TabItemNiEATAI)
            {
                ObdeLor_AI_Instance.NiEATAI_end = true;
            }
            if (nd.NiEATstep != ObdeLorData.step.before) { nd.NiEATstep = ObdeLorData.step.finished; }            
        }

        /// <summary>
        /// 「パラメータ取得」ボタンクリック、パラメータImport。
        /// NiEAT調整パラメータ(P601,P604,P605,P608)を読み込む。
        /// ステートマシンをパラメータ転送状態にして、周期チェックでの結果を監視する。
        /// </summary>
        public async void ParaReceiveWait()
        {
            // Acts only on the two NiEAT tabs. It copies the GET-side values into
            // P601/P604/P605/P608 first. If the device is present and the parameter status is idle
            // (checkStatus, done or before), it sets readStart; a status already in progress is
            // left alone. ParaCheckDelay is awaited even when the device check fails. The method
            // is async void, so callers do not wait for it.
            if (WizardTabIndex == (int)WizardTabNumber.TabItemNiEATTU ||
                WizardTabIndex == (int)WizardTabNumber.TabItemNiEATAI)
            {
                ObdeLorAdjustParaReturn();
                if (usb.CheckDevice())
                {
                    if (nd.ParaStatus == ObdeLorData.pStatus.checkStatus || nd.ParaStatus == ObdeLorData.pStatus.done ||
                    nd.ParaStatus == ObdeLorData.pStatus.before)
                    {
                        nd.ParaStatus = ObdeLorData.pStatus.readStart;
                    }
                }
                await ParaCheckDelay(true);
            }
        }

        /// <summary>
        /// 「結果を見る」ボタンクリック、結果表示シーケンス開始
        /// </summary>
        public void ShowResult()
        {
            // Both tab branches differ only in the log text. SaveOtherResult runs before Next only
            // when predictive data is enabled. On any other tab nothing happens.
            if (WizardTabIndex == (int)WizardTabNumber.TabItemNiEATTU)
            {
                //通常調整.
                NiEATlog = "ShowResultObdeLorSetting";
                if (PredictiveDataEnable)
                {
                    SaveOtherResult();
                }
                Next();                
            }
            else if (WizardTabIndex == (int)WizardTabNumber.TabItemNiEATAI)
            {
                //AI調整.
                NiEATlog = "ShowResultNiEATAISetting";
                if (PredictiveDataEnable)
                {
                    SaveOtherResult();
                }
                Next();                
            }
        }
        /// <summary>
        /// NiEAT調整パラメータ(P601,P604,P605,P608)をGET系パラメータから取得し、書き込む
        /// </summary>
        private void ObdeLorAdjustParaReturn(bool forai = false)
        {
            // Reads d1202, d1208, d1210 and d1216 in access mode g and writes them as P601, P604,
            // P605 and P608 in one WriteLongDatas call. All reads finish before the write, so a
            // read that throws means nothing is written. The catch only logs and the caller is not
            // told.
            List<(int index, int value)> ObdeLorAdjustOutList = new List<(int index, int value)>();
            try
            {
                ObdeLorAdjustOutList.Add((P601Devicenum, usb.ReadLongData(DeviceTypes.d, 1202, AccessModeCheck.g)));
                if (forai)
                {
                    ObdeLorAdjustOutList.Add((P604Devicenum, usb.ReadLongData(DeviceTypes.d, 1208, AccessModeCheck.g)));
                }                
                else                
                {
                    //1の位を切り捨てた値にする。
                    ObdeLorAdjustOutList.Add((P604Devicenum, (usb.ReadLongData(DeviceTypes.d, 1208, AccessModeCheck.g) / 10) * 10));
                }
                ObdeLorAdjustOutList.Add((P605Devicenum, usb.ReadLongData(DeviceTypes.d, 1210, AccessModeCheck.g)));
                ObdeLorAdjustOutList.Add((P608Devicenum, usb.ReadLongData(DeviceTypes.d, 1216, AccessModeCheck.g)));
                WriteLongDatas(DeviceTypes.d, ObdeLorAdjustOutList);
                NiEATlog = "ObdeLorAdjustParaReturn_Done";
            }
            catch
            {
                //例外処理
                NiEATlog = "ObdeLorAdjustParaReturn_USB_ERROR";
            }            
        }
        /// <summary>
        /// USBに書き込んだパラメータを取得し、差分がないか比較し、ImportするかUSB書き込みのパラメータに加工する
        /// </summary>
        private bool CheckWriteParameter()
        {
            // Returns true when no checked parameter differs. WriteParaindexList and
            // DiffParaindexList are cleared first so indices from an earlier call never remain. If
            // either data set is null, the method returns true with both lists empty.
            bool ret = true;
            WriteParaindexList.Clear();
            DiffParaindexList.Clear();
            //GET系読み込みチェックに入る前のキャンセル押下で、nullになることがあるため回避
            if (StartAdjustdataSet == null || EndAdjustdataSet == null)
            {
                return ret;
            }
            // This is a reference comparison; when both names refer to the same object, no rows
            // are compared and the result is true.
            if (StartAdjustdataSet != EndAdjustdataSet)
            {
                int CheckParaDevListCounter = 0;
                // Rows are matched against CheckParaDevList in order: a row counts only if its
                // DeviceNo equals the next expected entry. For example, with a list [601, 604] and
                // rows 600, 601, 602, 604, WriteParaindexList becomes [1, 3]. The list must
                // therefore follow the grid's row order. Values are compared at the same index in
                // EndAdjustdataSet, so both grids must line up row for row.
                for (int i = 0; i < StartAdjustdataSet.DataGridViewList.Count(); i++)
                {
                    if (StartAdjustdataSet.DataGridViewList[i].DeviceNo == CheckParaDevList[CheckParaDevListCounter])
                    {
                        WriteParaindexList.Add(i);
                        if (StartAdjustdataSet.DataGridViewList[i].Value != EndAdjustdataSet.DataGridViewList[i].Value)
                        {
                            ret = false;
                            DiffParaindexList.Add(i);
                        }
                        CheckParaDevListCounter++;
                        // Stops as soon as every listed device number has been found, so the
                        // remaining rows are not scanned.
                        if (CheckParaDevList.Count == CheckParaDevListCounter) //index蓄えたらループ終了
                        {
                            break;
                        }
                    }
                }
            }
            return ret;
        }
        /// <summary>
        /// ObdeLor AI調整開始処理
        /// </summary>
        public void StartNiEATAI()
        {
            // Puts measurement status on, then copies the parameters with forai true so P604 keeps
            // its ones digit. int.Parse on the text fields throws FormatException for non-numeric
            // text, and in that case Learn is not called and the panels stay as they were.
            MeasurementStatusToOn();
            ObdeLorAdjustParaReturn(true);
            ObdeLor_AI_Instance.Learn(
                    StartPositionIndex,
                    StartdistanceTextBox,
                    distanceTextBox,
                    speedTextBox,
                    int.Parse(CheckNumTextBlock),
                    int.Parse(nd.TimeOutText),
                    SelectPNR1, int.Parse(DeviationRangeTextBlock),
                    MaximumTorqueTextBlock,
                    ExtraTorqueTextBlock,
                    stoptimeTextBox
                );
            ExplainPanelEnable = false;
            SettingPanelVisibility = false;
        }
        #region ウィンドウ制御
        /// <summary>
        /// OSCテストウィンドウ表示クラス生成処理
        /// 既存のインスタンスは破棄して再生成する。
        /// </summary>
        private void OpenOscTestWindow()
        {
            // The existing OSC test instance is always destroyed and a new one created, so no
            // earlier window state is reused.
            bool hon = false;         // NiEATでは常にfalseでの起動となる。
            OscTestViewModel.DestroyInstance();
            OscTestViewModel OscTestVM = OscTestViewModel.CreateInstance(out hon,false);
            OscTestVM.Connection = Connection;
            try
            {
                OscTestVM.Initialize(null);
            }
            catch
            {
                //例外処理
                OscTestViewModel.DestroyInstance();
                // A failed Initialize ends the run: the step becomes finished and nd.usbError is
                // set, and no window is opened.
                nd.NiEATstep = ObdeLorData.step.finished;
                nd.usbError = true;
                return;
            }
            var notification = new OpenNewWindowNotification { DataContext = OscTestVM };
            
            this.openOscTestWindowRequest_.Raise(notification);
        }

        /// <summary>
        /// 自動調整ウィンドウ表示クラス生成処理
        /// </summary>
        private void AutoAdjustmentWindowExecute()
        {
            // Runs only when the motor classification string equals DISC; otherwise a message is
            // shown and nothing opens. A non-string value gives null from the as cast and also
            // fails the comparison.
            if (@global.GetValue(GlobalVariableSet.GlobalKeys.MotorClassificationEng) as string != DISC)
            {
                ShowTaskModalMessage_OK_Hand(NOT_SUPPORT_AUTO_ADJUST_FUNC_MESSAGE);
                return;
            }
            var confirm = new ZalroRo.Application.Windows.Interactivity.InteractionRequest.GetAlreadyOpenedWindowNotification()
            {
                Confirmed = true,
            };
            var notification = new ZalroRo.DataEditingSoftware.ViewModels.Interactivity.InteractionRequest.OpenNewWindowNotification
            {
                Connection = Connection,
            };
            // The window is raised with an empty callback, so nothing runs when it closes.
            openAutoAdjustmentWindowRequest_.Raise(notification, n => { });
        }
        /// <summary>
        /// 自動周波数特性調整ウィンドウ表示クラス生成処理
        /// </summary>
        private void AutoFrequencyResponseWindowExecute()
        {
            // If the window cannot be shown, the step is set to finished. That step is not among
            // the auto-start steps below, so autoStart is never called on the null window.
            if (!AutoFrequencyResponseMeasurementWindow(out AutoFrequencyResponseMeasurementWindow AutoFreqResMeasWindow))
            {
                NiEATlog = "AutoFrequencyResponseWindowExecute_Error";
                nd.NiEATstep = ObdeLorData.step.finished;
            }

            // 対象ステップではフィルタのみ設定して自動開始する
            if(nd.NiEATstep == ObdeLorData.step.AI2_Run || nd.NiEATstep == ObdeLorData.step.AI3_Run || 
                nd.NiEATstep == ObdeLorData.step.AI4_Run || nd.NiEATstep == ObdeLorData.step.setWind)
            {
                // The filter-only flag is set in nd before autoStart so the started measurement
                // sees filter-only mode.
                nd.onlyFilter = true;
                AutoFreqResMeasWindow.autoStart();
            }
        }
        /// <summary>
        /// 自動周波数特性調整ウィンドウ表示処理
        /// インスタンス生成時も実行される
        /// </summary>
        /// <param name="window"></param>
        /// <returns></returns>
        private bool AutoFrequencyResponseMeasurementWindow(out AutoFrequencyResponseMeasurementWindow window)
        {
            // The out parameter is set to null first because it must be assigned on every path. If
            // Show throws, the window is closed and false is returned.
            window = null;
            var AutoFreqResMeasWindow = new AutoFrequencyResponseMeasurementWindow(Connection, null);
            try
            {
                AutoFreqResMeasWindow.Show();
            }
            catch
            {
                AutoFreqResMeasWindow.Close();
                return false;
            }
            window = AutoFreqResMeasWindow;
            return true;
        }
        /// <summary>
        /// NiEAT信号選択クラス表示クラス生成。
        /// 指令フィルタ信号が数値の場合慣性の選択を表示（原信号/フィルタ信号）
        /// </summary>
        private bool OpenObdeLorSelectWindowRequest()
        {
            // Returns false if Initialize throws or if nd.SelectCancel is set after Raise, and
            // true otherwise. The flag is reset when found, so a cancel from one opening does not
            // carry into the next.
            var vm = ObdeLorInertiaFilterCheckViewModel.CreateInstance();
            vm.Connection = Connection;
            try
            {
                vm.Initialize(null);
            }
            catch
            {
                return false;
            }
            var notification = new OpenNewWindowNotification { DataContext = vm };
            openSelectWindowRequest_.Raise(notification);
            if (nd.SelectCancel)
            {
                nd.SelectCancel = false;
                return false;
            }
            return true;
        }
        /// <summary>
        /// Same pattern as the signal selection window, and shares the same nd.SelectCancel flag.
        /// </summary>
        private bool OpenObdeLorPredictiveWindowRequest()
        {
            var vm = ObdeLorGetPredictiveViewModel.CreateInstance();
            vm.Connection = Connection;
            try
            {
                vm.Initialize(null);
            }
            catch
            {
                return false;
            }
            var notification = new OpenNewWindowNotification { DataContext = vm };
            openPredictiveWindowRequest_.Raise(notification);
            if (nd.SelectCancel)
            {
                nd.SelectCancel = false;
                return false;
            }
            return true;
        }
        /// <summary>
        /// NiEAT過去予測値履歴クラス表示クラス生成処理
        /// 生成クラスUsbオプション参照時にUSBエラーが発生する場合、エラーメッセージ表示して処理中断。
        /// </summary>
        private void OpenObdeLorPredictiveHistoryWindowRequest()
        {
            // Unlike the other openers, no Connection is assigned here. An Initialize failure
            // shows the USB error message and opens nothing.
            var vm = ObdeLorPredictiveHistoryViewModel.CreateInstance();
            try
            {
                vm.Initialize(null);
            }
            catch
            {
                ShowTaskModalMessageUSB_Error();
                return;
            }
            var notification = new OpenNewWindowNotification { DataContext = vm };
            SetWindowTopLeft(notification, Top, Left, true);
            openPredictiveHistoryWindowRequest_.Raise(notification);
        }
        /// <summary>
        /// NiEAT位置決め位置校正クラス表示クラス生成処理
        /// 生成クラスUsbオプション参照時にUSBエラーが発生する場合、エラーメッセージ表示して処理中断。
        /// </summary>
        private void OpenObdeLorCheckPositionWindowRequest(string dropfile="")
        {
            ObdeLorCheckPositionViewModel vm;
            try
            {
                // Creation is inside the try, so a failure in CreateInstance also destroys the
                // instance and shows the USB error. dropfile defaults to the empty string and is
                // passed to both CreateInstance and Initialize.
                vm = ObdeLorCheckPositionViewModel.CreateInstance(dropfile);
                vm.Connection = Connection;
                vm.Initialize(dropfile);
            }
            catch
            {
                ObdeLorCheckPositionViewModel.DestroyInstance();
                ShowTaskModalMessageUSB_Error();
                return;
            }
            var notification = new OpenNewWindowNotification { DataContext = vm };
            SetWindowTopLeft(notification, Top, Left, true);
            openCheckPositionWindowRequest_.Raise(notification);
        }
        
        /// <summary>
        /// NiEAT衝突停止クラス表示クラス生成処理
        /// 生成クラスUsbオプション参照時にUSBエラーが発生する場合、エラーメッセージ表示して処理中断。
        /// </summary>
        private void OpenObdeLorCollisionStopWindowRequest()
        {
            ObdeLorCollisionStopViewModel vm;
            try
            {
                // Follows the same pattern as the position calibration opener: creation,
                // Connection and Initialize sit in one try, and any failure destroys the instance
                // and shows the USB error.
                vm = ObdeLorCollisionStopViewModel.CreateInstance();
                vm.Connection = Connection;
                vm.Initialize(null);
            }
            catch
            {
                ObdeLorCollisionStopViewModel.DestroyInstance();
                ShowTaskModalMessageUSB_Error();
                return;
            }
            var notification = new OpenNewWindowNotification { DataContext = vm };
            SetWindowTopLeft(notification, Top, Left, true);
            openCollisionStopWindowRequest_.Raise(notification);
        }
        /// <summary>
        /// NiEAT調整グラフ表示クラス表示クラス生成処理
        /// </summary>
        private void AdjustGraph()
        {
            bool hon = false;
            ObdeLorChartViewModel AdjustGraph = ObdeLorChartViewModel.CreateInstance(out hon,false);
            // When CreateInstance sets hon, the returned instance is activated and the method
            // returns without re-initialising it or raising a new window.
            if (hon)
            {
                NiEATlog = "AdjustGraph_Activate";
                AdjustGraph.Activate();
                return;
            }
            AdjustGraph.Connection = Connection;
            try
            {
                AdjustGraph.Initialize(null);
            }
            catch
            {
                NiEATlog = "AdjustGraph_Error";
                //例外処理
                ObdeLorChartViewModel.DestroyInstance();
                ShowTaskModalMessage_OK_Hand(WIZARD_ADJUSTGRAPH_FAIL);
                return;
            }
            var notification = new OpenNewWindowNotification { DataContext = AdjustGraph };
            SetWindowTopLeft(notification, Top, Left, false);
            
            openObdeLorChartWindowRequest_.Raise(notification);
            NiEATlog = "AdjustGraph_Open";
        }

        /// <summary>
        /// NiEAT調整のディスプレイ2以下専用
        /// </summary>
        private void ParadiffWindowExecute(List<string[]> diffdata)
        {
            // Same reuse-or-create pattern as AdjustGraph, passing diffdata and false as the last
            // CreateInstance argument.
            NiEATlog = "ParadiffWindowExecute_Call";

            bool hon = false;
            ObdeLorParaDiffViewModel paradiff = ObdeLorParaDiffViewModel.CreateInstance(diffdata, out hon, false);
            if (hon)
            {
                NiEATlog = "ParadiffWindowExecute_Activate";
                paradiff.Activate();
                return;
            }
            paradiff.Connection = Connection;
            try
            {
                paradiff.Initialize(null);
            }
            catch
            {
                NiEATlog = "ParadiffWindowExecute_Error";
                //例外処理

                ObdeLorParaDiffViewModel.DestroyInstance();
                ShowTaskModalMessage_OK_Hand(WIZARD_PARADIFF_FAIL);
                return;
            }
            var notification = new OpenNewWindowNotification { DataContext = paradiff };
            SetWindowTopLeft(notification, Top, Left, false);
            openObdeLorParaDiffWindowRequest_.Raise(notification);
            NiEATlog = "ParadiffWindowExecute_Open";


        }
        /// <summary>
        /// NiEAT調整のイニシアルのみ特別版
        /// </summary>
        private void ParadiffiniWindowExecute(List<string[]> diffdata)
        {
            NiEATlog = "ParadiffiniWindowExecute_Call";

            bool hon = false;
            //NiEAT制御のリソースを呼ぶための特別引数
            ObdeLorParaDiffViewModel paradiff = ObdeLorParaDiffViewModel.CreateInstance(diffdata, out hon, true);
            if (hon)
            {
                NiEATlog = "ParadiffiniWindowExecute_Activate";
                paradiff.Activate();
                return;
            }
            paradiff.Connection = Connection;
            try
            {
                paradiff.Initialize(null);
            }
            catch
            {
                NiEATlog = "ParadiffiniWindowExecute_Error";
                //例外処理
                ObdeLorParaDiffViewModel.DestroyInstance();                
                // The error message is posted through Dispatcher_.BeginInvoke, so it appears after
                // this method has returned. The return inside the delegate only ends the delegate.
                Dispatcher_.BeginInvoke(new Action(() =>
                {
                    ShowTaskModalMessage_OK_Hand(WIZARD_PARADIFF_FAIL);
                    return;
                }));
                return;
            }
            // Opening the window is also posted. Top and Left are read when the delegate runs, not
            // when it is queued.
            Dispatcher_.BeginInvoke(new Action(() =>
            {
                var notification = new OpenNewWindowNotification { DataContext = paradiff };
                SetWindowTopLeft(notification, Top, Left, false);
                openObdeLorParaDiffWindowRequest_.Raise(notification);
                NiEATlog = "ParadiffiniWindowExecute_Open";
                return;
            }));
        }
        #endregion

        #region 数値パース・整形
        /// <summary>
        /// NiEAT調整パラメータを読み込み、画面内部の数値の準備とPN1PN2のラジオボタンの選択を行なう。
        /// もしくはホームポジションの判定処理を行う.
        /// </summary>
        public void ReceiveOperationParameters()
        {
            NiEATlog = "ReceiveOperationParameters_Call";
            // Word m975 is set to 0 before the parameters are read.
            usb.WriteWordData(DeviceTypes.m, 975, 0);
            ReadP164 = usb.ReadLongData(DeviceTypes.d, P164Devicenum, MEM);
            ReadP061 = usb.ReadLongData(DeviceTypes.d, P061Devicenum, MEM);
            // NiEAT画面初回起動で、再起動が必要な場合は再起動フラグを初期化する。
            if (ObdeLorFirstOpen && usb.IsNeedRestart())
            {
                usb.ClearObdeLorRestartFlag();
                usb.SetObdeLorRestartFlag(0);
            }
            ObdeLorFirstOpen = false;
            double ReadP164P061_;
            // P164 is used as the base when it is non-zero, otherwise P061.
            if (ReadP164 == 0)
            {
                ReadP164P061_ = ReadP061; 
            }
            else
            {
                ReadP164P061_ = ReadP164;
            }
            ReadP162 = usb.ReadLongData(DeviceTypes.d, P162Devicenum, MEM);
            // A zero P162 or P163 is replaced by 1 so the ratio below never divides by zero.
            if (ReadP162 == 0)
            {
                ReadP162 = 1;
            }
            ReadP163 = usb.ReadLongData(DeviceTypes.d, P163Devicenum, MEM);
            if (ReadP163 == 0)
            {
                ReadP163 = 1;
            }
            double ReadP_164BASE = (double)ReadP162 / ReadP163;
            double Read_BASE = (double)ReadP164P061_ / 360d;
            // The +0.5 rounds to the nearest integer before truncation. Example: P164 = 0, P061 =
            // 10000, P162 = P163 = 1 and TestRunEnableValue = 36 give Read_BASE = 27.777…, and 36
            // × 27.777… + 0.5 = 1000.5, so PermitAdjust = 1000. PermitStopperCheck becomes
            // 555.55555556 after rounding to 8 places.
            PermitAdjust = (int)(WizData.Setting.TestRunEnableValue * Read_BASE * ReadP_164BASE + 0.5);
            PermitStopperCheck = 20d * Read_BASE * ReadP_164BASE;
            PermitStopperCheck = Math.Round(PermitStopperCheck, 8);
            // 探索距離
            double readvalue = usb.ReadLongData(DeviceTypes.d, 1212, MEM);
            // A stored search distance below PermitAdjust is raised to PermitAdjust.
            if (readvalue < PermitAdjust)
            {
                distanceTextBox = PermitAdjust.ToString(F0);
            }
            else
            {
                distanceTextBox = readvalue.ToString(F0);
            }
            // 定格速度
            double ratedvalue = usb.ReadLongData(DeviceTypes.d, P082Devicenum, MEM);
            // The rated speed falls back from P082 to P067 to P014 while each read gives zero.
            if (ratedvalue == 0)
            {
                ratedvalue = usb.ReadLongData(DeviceTypes.d, P067Devicenum, MEM);
                if (ratedvalue == 0)
                {
                    ratedvalue = usb.ReadLongData(DeviceTypes.d, P014Devicenum, MEM);
                }
            }
            // The rated speed is converted with the same base and ratio. Example: 3000000 / 1000 /
            // 60 = 50, and 50 × 10000 × 1 = 500000.
            readvalue = (ratedvalue / 1000d / 60d) * ReadP164P061_ * ReadP_164BASE;
            RatedspeedTextBox = readvalue.ToString(F0);
            // Values above 2e9 are capped at 2000000000 so the cast to int below stays in range.
            if (double.Parse(RatedspeedTextBox.Replace(".", "")) > 2e9)
            {
                PermitSpeedMax = 2000000000;
            }
            else
            {
                PermitSpeedMax = (int)readvalue;
            }
            // The range texts join the computed lower and upper bounds with pieces of the split
            // range strings.
            DistanceRange = PermitAdjust.ToString(F0)
                + distanceRangesplit[1]
                + int.MaxValue.ToString(F0);
            MaxspeedRange = int.Parse(SpeedRangesplit[0]).ToString(F0)
                + SpeedRangesplit[1]
                + PermitSpeedMax.ToString(F0);
            // 調整時探索速度
            readvalue = usb.ReadLongData(DeviceTypes.d, 1214, MEM);
            // When the stored search speed equals ScurveMax, the rated speed is used. Otherwise
            // the stored speed is capped first at the rated speed and then at PermitSpeedMax.
            if ((int)readvalue == ScurveMax)
            {
                speedTextBox = RatedspeedTextBox;
                if (double.Parse(speedTextBox) > PermitSpeedMax)
                {
                    speedTextBox = PermitSpeedMax.ToString(F0);
                }
            }
            else
            {
                speedTextBox = readvalue.ToString(F0);
                if (double.Parse(speedTextBox) > double.Parse(RatedspeedTextBox))
                {
                    speedTextBox = RatedspeedTextBox;
                }
                if (double.Parse(speedTextBox) > PermitSpeedMax)
                {
                    speedTextBox = PermitSpeedMax.ToString(F0);
                }
            }
            // 方向と停止時間
            readvalue = usb.ReadLongData(DeviceTypes.d, 1208, MEM);
            // The tens digit becomes the direction. Example: 2500030 % 100 = 30, and 30 / 10 = 3.
            DirectionIndex = (int)(readvalue % 100d) / 10;
            // The same value divided by 1e6 is the stop time, clamped to stoptimeMIN…99.999. For
            // example, 2500030 becomes 2.50003 and is shown as "2.500".
            readvalue = readvalue / 1000d / 1000d;
            if (readvalue < stoptimeMIN)
            {
                readvalue = stoptimeMIN;
            }
            else if (readvalue > 99.999)
            {
                readvalue = 99.999;
            }
            stoptimeTextBox = readvalue.ToString(F3);
            readvalue = usb.ReadLongData(DeviceTypes.d, P604Devicenum, MEM);
            // The ones digit of P604 selects the start position.
            StartPositionIndex = (int)readvalue % 10;
            readvalue = usb.ReadLongData(DeviceTypes.d, P605Devicenum, MEM);
            StartdistanceTextBox = readvalue.ToString();
            readvalue = usb.ReadLongData(DeviceTypes.d, P608Devicenum, MEM);
            StartMovementSpeedTextBox = readvalue.ToString();
            ReadP653 = usb.ReadLongData(DeviceTypes.d, P653Devicenum, MEM);
            ReadP661 = usb.ReadLongData(DeviceTypes.d, P661Devicenum, MEM);
            // P661はPN2 HOLD、現状PN1では未使用
            if (SelectPN1)
            {
                // PN1 shows P653 and any other selection shows P661.
                DeviationRangeTextBlock = ReadP653.ToString();
            }
            else
            {
                DeviationRangeTextBlock = ReadP661.ToString();
            }
            readvalue = usb.ReadLongData(DeviceTypes.d, P013Devicenum, MEM);
            MaximumTorqueTextBlock = readvalue.ToString(F1);
            // Home parameters are only applied when CheckUseHome's conditions hold.
            CheckUseHome();
        }
        /// <summary>
        /// ReceiveOperationParameters関数より起動
        /// ホームポジションのパラメータを反映するか判定する
        /// </summary>
        private void CheckUseHome()
        {
            ReadP060 = usb.ReadLongData(DeviceTypes.d, P060Devicenum, MEM);
            // Home parameters are applied when P060 is in hwEncNo. Otherwise P170 is read, and a
            // non-zero P170 also applies them.
            if (hwEncNo.Contains(ReadP060))
            {
                ReflectHomeParameters();
                return;
            }
            ReadP170 = usb.ReadLongData(DeviceTypes.d, P170Devicenum, MEM);
            if (ReadP170 != 0)
            {
                ReflectHomeParameters();
            }
        }
        /// <summary>
        /// ReceiveOperationParameters関数より起動
        /// ホームポジションダイヤルの値を決定する
        /// </summary>
        public void ReflectHomeParameters()
        {
            ReadP477 = usb.ReadLongData(DeviceTypes.d, P477Devicenum, MEM);
            HomeTypeIndex = ReadP477;
            ReadP478 = usb.ReadLongData(DeviceTypes.d, P478Devicenum, MEM);
            // The ones digit of P478 is the home marker. The remainder by 10000, divided by
            // 1000, gives the home direction.
            HomeMarkerIndex = ReadP478 % 10;
            HomeDirectionIndex = (ReadP478 % 10000) / 1000;
            ReadP479 = usb.ReadLongData(DeviceTypes.d, P479Devicenum, MEM);
            // P479 and P480 are stored in tenths. For example, 25 is shown as "2.5".
            HomeAccTimeTextBox = ((double)ReadP479 / 10d).ToString(F1);
            ReadP480 = usb.ReadLongData(DeviceTypes.d, P480Devicenum, MEM);
            HomeDecTimeTextBox = ((double)ReadP480 / 10d).ToString(F1);
            ReadP481 = usb.ReadLongData(DeviceTypes.d, P481Devicenum, MEM);
            HomeSpeedTextBox = ReadP481.ToString();
            ReadP482 = usb.ReadLongData(DeviceTypes.d, P482Devicenum, MEM);
            HomeCreepSpeedTextBox = ReadP482.ToString();
            ReadP483 = usb.ReadLongData(DeviceTypes.d, P483Devicenum, MEM);
            HomeConstTextBox = ReadP483.ToString();
            ReadP484 = usb.ReadLongData(DeviceTypes.d, P484Devicenum, MEM);
            HomeSetDistanceTextBox = ReadP484.ToString();
            // Visibility of the home fields is updated after every home value has been loaded.
            ChangeHomeVisible();
        }
        /// <summary>
        /// 引数値から指定した桁部分のみ取り出して数値にして戻値にする
        /// </summary>
        /// <param name="orgValue">取り出し元の生データ</param>
        /// <param name="startPos">取得開始桁</param>
        /// <param name="endPos">取得終了桁</param>
        /// <returns>取り出し後の整数値</returns>
        public int GetSpecifiedDigitValue(int orgValue,int startPos,int endPos)
        {
            int retValue = 0;
            int getValue = 0;
            // Digit positions count from 1 at the ones digit, and startPos = endPos = 0 returns
            // the value unchanged. Example: 12345 with start 2 and end 3 gives 4 + 3 × 10 = 34. If
            // endPos is below 1 or startPos is above endPos (other than both zero), no digit is
            // taken and the result is 0.
            if (startPos == 0 && endPos == 0)
            {
                return orgValue;
            }
            for (int i=1; i <= endPos; i++)
            {
                getValue = (orgValue % 10);
                orgValue = orgValue / 10;                
                if (startPos <= i && i <= endPos)
                {
                    retValue += getValue * (int)Math.Pow(10, i - startPos); 
                }
            }
            return retValue;
        }
        /// <summary>
        /// 状態表示用データを更新する。iが1の場合は未取得表示に初期化する。
        /// </summary>
        /// <param name="i"></param>
        public void UpdateStatus_Datas(int i = 0)
        {
            if (nd == null) { return; }
            // A value of 1 resets only the copies in nd to NO_DATA and leaves the bound properties
            // alone. Any other value copies four of the texts from nd to the bound properties. The
            // ATlvl, load and start position texts are not copied here.
            if (i == 1)
            {
                nd.StatusTextBlock = NO_DATA;
                nd.InertiaTextBlock = NO_DATA;
                nd.PositioningTimeTextBlock = NO_DATA;
                nd.ATlvlTextBlock = NO_DATA;
                nd.DeviationChatteringTextBlock = NO_DATA;
                nd.LoadTextBlock = NO_DATA;
                nd.StartPosTextBlock = NO_DATA;
            }
            else
            {
                StatusTextBlock = nd.StatusTextBlock;
                InertiaTextBlock = nd.InertiaTextBlock;
                PositioningTimeTextBlock = nd.PositioningTimeTextBlock;
                DeviationChatteringTextBlock = nd.DeviationChatteringTextBlock;
            }
        }
        /// <summary>
        /// 位置決めデータ一覧の表示を更新する。
        /// </summary>
        public void UpdateListViewDatas()
        {
            // Rows are kept newest first, and equal counts mean nothing changed.
            int listCount = nd.PosDataList.Count;
            int lc = ListViewDatas.Count;
            if (listCount == lc) { return; }
            // The top row, which shows entry lc-1, is removed and rebuilt together with every
            // newer entry. Example: 3 rows shown and 5 entries means entries 2, 3 and 4 are
            // inserted at the top in turn, so entry 4 ends up first. With no rows shown, every
            // entry is inserted. If the source list has fewer entries than are shown, only the top
            // row is removed.
            int firstchange = lc - 1;
            if (ListViewDatas.Count != 0)
            {
                ListViewDatas.RemoveAt(0);
            }
            else
            {
                firstchange += 1;                
            }
            for (int i = firstchange; i < listCount; i++)
            {
                posdata pd = new posdata()
                {
                    timesgrid = nd.PosDataList[i].No,
                    sectimegrid = nd.PosDataList[i].time,
                    chatteringgrid = nd.PosDataList[i].chat,
                    ptorquegrid = nd.PosDataList[i].ptrq,
                    ntorquegrid = nd.PosDataList[i].ntrq
                };
                ListViewDatas.Insert(0, pd);
            }
            ListViewDataContext = ListViewDatas;
        }
                          
        /// <summary>
        /// ドライバ種別・モータ種別を取得し、パルス入出力の有効/無効と単位表示を設定する。
        /// </summary>
        private void CheckSwitchSelect()
        {
            // Enum.Parse throws if the driver classification key is not a switchtype name.
            SwitchType = (switchtype)System.Enum.Parse(typeof(switchtype)
                , DeviceSelector.Instance.GetSettingDriverClassificationKey());
            MotorType = DeviceSelector.Instance.GetSettingMotorClassificationKey();
            // Special mode is on when the motor number is "19999" or the OSC option key is "1".
            SpecialModeEnable = DeviceSelector.Instance.GetMotorNumber() == "19999";
            if ("1" == @global.GetStringValue(GlobalVariableSet.GlobalKeys.OscOptionKey))
            {
                SpecialModeEnable = true;
            }
            switch (SwitchType)
            {
                // VA enables pulse input and output. VD enables output only, and turns output off
                // when P068 is 1 or 2. If that read fails, output stays on. Every other type
                // disables both.
                case switchtype.VA:
                    PulseInputEnable = true;
                    PulseOutputEnable = true;
                    break;
                case switchtype.VD:
                    PulseInputEnable = false;
                    PulseOutputEnable = true;
                    //回転座標パルス入出力問題対応
                    int directionValue = 0;
                    try
                    {
                        directionValue = usb.ReadLongData(DeviceTypes.d, P068Devicenum, MEM);
                        if (directionValue == 1 || directionValue == 2)
                        {
                            PulseOutputEnable = false;
                        }
                    }
                    catch
                    {
                        //USBエラー時考慮無し
                    }
                    break;
                default:
                    PulseInputEnable = false;
                    PulseOutputEnable = false;
                    break;
            }
            // A LINER motor uses millimetre units and every other type uses degrees.
            if (MotorType == LINER)
            {
                MotorTypeUnitSet("mm", "mm/sec");
            }
            else
            {
                MotorTypeUnitSet("deg", "deg/sec");
            }
        }
                
        #endregion
    }
}
