/*
 * Runs a device-side positioning test over the USB link and loads the screen's monitor and
 * parameter settings from XML. Starting goes StartMeasuring → StartTestOperation →
 * StartPostionTest. If the device already reports a run, the same call stops it instead. Otherwise
 * it writes the test data, starts watching and switches the device into test-run mode.
 * StartMeasuringMove rebuilds the measurement buffers and queues and starts measuringTask_, while
 * StopTestOperation and WatchStop send the stop command and restore the controls. ReadSettingFile
 * fills RTD_List and the IO arrays from one XML file, then RTD_ListReadParameter adds limits and
 * addresses from the parameter definitions, so the Para nodes must be read before it runs.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using ZalroRo.Common.Mvvm;
using ZalroRo.Application.Data;
using ZalroRo.Application.Xml;
using ZalroRo.DataEditingSoftware.ViewModels.OscTest;
using ZalroRo.Service;
using ZalroRo.Service.IOData;
using ZalroRo.Service.OscTest;
using ZalroRo.DataEditingSoftware.ViewModels.Oscilloscope;
using MeasuringTargetViewItem = ZalroRo.DataEditingSoftware.ViewModels.OscTest.MeasuringTargetViewItem;
using GraphData = ZalroRo.DataEditingSoftware.ViewModels.OscTest.GraphData;
using GraphIOData = ZalroRo.DataEditingSoftware.ViewModels.OscTest.GraphIOData;
using GraphDataQueue = ZalroRo.DataEditingSoftware.ViewModels.OscTest.GraphDataQueue;
using GraphIODataQueue = ZalroRo.DataEditingSoftware.ViewModels.OscTest.GraphIODataQueue;
using ZalroRo.DeviceControlTask;
using ZalroRo.Application.Usb;
using ZalroRo.Common.Graph.Lib;
using ZalroRo.Service.Oscilloscope;
using ZalroRo.Common.Xml;
using System.Xml;
using ZalroRo.Service.Status;
using ZalroRo.Service.UnitSystem;
using ZalroRo.Common.Data;
using ZalroRo.Application.Windows;

namespace ZalroRo.DataEditingSoftware.ViewModels.SMT
{
    public partial class SMTViewModel : ViewModelBase
    {
        #region Watch/Watch Stop

        /// <summary>
        /// ウォッチストップ
        /// </summary>
        private void WatchStop()
        {
            //測定停止
            StopMeasuring();
            // VMTimerEvent runs only after StopMeasuring, so it sees the measurement already
            // stopped.
            VMTimerEvent();

            //ボタン選択状態
            buttonselect = (int)Select.Stop;
            // Restores the controls that StartPostionTest disabled (SwitchBoxTabEnabled,
            // RadioSwitchBoxEnable) along with the other setting, watch and save controls.
            SettingEnable = true;
            SwitchBoxTabEnabled = true;
            SwitchboxWatchEnable = true;
            RadioTestrunEnable = true;
            RadioSwitchBoxEnable = true;
            OscPosDrawRequest = true;
            OscSaveEnable = true;
            // Pause/resume stays usable only while a paused data list exists; with none there is
            // nothing to resume.
            if (MeasuringDataListPause == null)
                PauseResumeEnable = false;
        }

        /// <summary>
        /// 一時停止状態から測定が再開された場合に測定関連クラスの初期化を行う
        /// </summary>
        private void StartMeasuringMove()
        {
            //測定データの生成
            MeasuringDataList = new MultiDeltaDataList();
            // A new list replaces the old one on every start, so samples from an earlier or paused
            // run are not carried over; it begins with four empty entries.
            for (int i = 0; i < 4; i++)
            {
                MeasuringDataList.Add(new MultiDeltaData());
            }
            //IOデータの生成
            MeasuringIODataList = new MultiIODataList();
            // The IO list is rebuilt the same way, with eight empty entries.
            for (int i = 0; i < 8; i++)
            {
                MeasuringIODataList.Add(new MultiIOData());
            }

            //ターゲットの設定
            if (SelectPNR1)
            {
                //回転位置に設定
                condition_.ChannelList[(int)Channel.Name.Channel3].MeasuringTarget =
                    condition_.ChannelList[(int)Channel.Name.Channel3].MeasuringTargetList[(int)Channel.MeasuringTargetIndex.PNR1];
                // Channel 4's target is chosen by ID; SearchMeasuringTarget falls back to the
                // list's first entry if PNRID is not found.
                condition_.ChannelList[(int)Channel.Name.Channel4].MeasuringTarget.Target = SearchMeasuringTarget(PNRID);
                // The EEPROM word at TestRunSignalNum records which target was chosen: 1 here, 0
                // in the other branch.
                usb.WriteWordData(Usb.DeviceTypes.eeprom, TestRunSignalNum, 1);
                // int.Parse throws if the range text is not a plain integer, which aborts the rest
                // of this setup.
                posarea = int.Parse(PNR1Range);
                // The deviation constant follows the chosen target, so it must be set in the same
                // branch as the target.
                TargetDeviation = SMT_TARGET_DEVIATION;
            }
            else
            {
                //指令値に設定
                condition_.ChannelList[(int)Channel.Name.Channel3].MeasuringTarget =
                    condition_.ChannelList[(int)Channel.Name.Channel3].MeasuringTargetList[(int)Channel.MeasuringTargetIndex.PN1];
                // Same ID lookup as the other branch, keyed by PNID, with the same fallback to the
                // first entry.
                condition_.ChannelList[(int)Channel.Name.Channel4].MeasuringTarget.Target = SearchMeasuringTarget(PNID);
                // Writes 0 to the same word, telling the device the non-PNR1 target is in use.
                usb.WriteWordData(Usb.DeviceTypes.eeprom, TestRunSignalNum, 0);
                // Parsed the same way as PNR1Range, so a non-integer PE1Range text also throws
                // here.
                posarea = int.Parse(PE1Range);
                // SMT_DEVIATION pairs with this target, just as SMT_TARGET_DEVIATION pairs with
                // PNR1.
                TargetDeviation = SMT_DEVIATION;
            }

            //データ幅の設定
            if (posarea > 30000)
            {
                // Large ranges get twice their size as the display width. For example, posarea
                // 40000 gives 80000.
                MaxDeviation = (uint)(posarea * 2);
                // Caps the width at the largest Int32 value so it still fits a signed range.
                if (MaxDeviation > 2147483647)
                    MaxDeviation = 2147483647;
            }
            else
            {
                // Ranges of 30000 or less all share the fixed width 32767.
                MaxDeviation = 32767;
            }
            // Channel 3's displayed maximum is kept equal to MaxDeviation, formatted with F0 (no
            // decimals).
            condition_.ChannelList[(int)Channel.Name.Channel3].MeasuringTarget.DisplayMaxValueText = MaxDeviation.ToString(F0);

            //設定を反映し、データを送信
            ConfirmMeasurementCondition(condition_);

            // The queues below are sized from the condition the service now holds, so
            // ConfirmMeasurementCondition must run first.
            InitializeMeasuringData();
            MeasurementCondition condition = ServiceFactory.Instance.GetService<IOscTestService>(Connection).Condition;
            // One slot is added to the storable size. For example, 999 storable samples give a
            // queue of 1000.
            int queue_size = condition.CalculateInfinityStorableSize() + 1;
            measurementDataSize_ = condition.CaluculateMeasurementDataSize();
            if (Measurement.IsLimitedMeasurementTime == true)
            {
                // With a limited measuring time, output covers exactly one measurement's data
                // size.
                outputDataSize_ = measurementDataSize_;
            }
            else
            {
                // Without a time limit, output is bounded by the ring queue size instead.
                outputDataSize_ = queue_size;
            }
            // Both queues use the same size so graph and IO samples stay aligned slot for slot.
            graphDataQueue_ = new GraphDataQueue(queue_size, true);
            graphIODataQueue_ = new GraphIODataQueue(queue_size, true);
            graphData_ = new GraphData();
            graphIOData_ = new GraphIOData();

            // A new provider is made on each start.
            statusProvider_ = new StatusProvider(Connection);
            try
            {
                // Initialize talks to the device through the connection and can throw
                // ServiceException.
                statusProvider_.Initialize();
            }
            catch (ServiceException)
            {
                // A failed initialisation leaves statusProvider_ null, so later code must treat
                // status as unavailable rather than crash.
                statusProvider_ = null;
            }

            //測定用位置プロット初期化
            PosDataList.Clear();

            // Any task still running is stopped, and its stop handling runs, before measuringTask_
            // is replaced by a new task.
            StopMeasuring();
            // Runs the stop handler directly with null sender and arguments, as if a measurement
            // had just ended.
            OnMeasuringStopped(null, null);
            // Only creates the task; it is started further down, after all fields it reads are
            // set.
            measuringTask_ = InitializeMeasuringTask();
            // Status is read once before the task runs.
            RecieveStatus();
            AllDatalist.Clear();
            #region	SMT

            // Display settings stay locked while measuring; WatchStop does not change this flag.
            DisPlaySettingEnable = false;

            //確認時ループ回数の設定
            CheckNum = preCheckNum;
            // The pending pre* check values become the live ones only when a run starts.
            CheckCount = preCheckCount;

            // cyclecount comes from the text just copied; a non-integer CheckNum throws here.
            cyclecount = int.Parse(CheckNum);

            //チェック位置リストの初期化
            ResetCheckPositionList();

            //ボタンのロック解除
            Stopflag = SMTViewModel.StopMode.Nothing;
            // Both assignments store the same value, so the flag ends as Nothing.
            Stopflag = SMTViewModel.StopMode.Nothing;
            // firstflag is only set here, never cleared, so on tab 0 it keeps its earlier value.
            if (TabIndex != 0)
                firstflag = true;

            //分解能設定値
            DataResolution = (Measurement.DataResolution.Value) *
                             TrqlevelMIN;
            
            //最高速度設定値
            MaxSpeed = condition_.MaxSpeed;
            
            //Max値 + α
            OscDataMaxCount = (int)(TrqStopMAX / DataResolution) + 10000;

            #endregion

            // Starts only now, after the queues, flags, resolution and limits it depends on are
            // all in place.
            measuringTask_.Start();

            // Waits DefFilterWidth × 10 ms in total (for example 8 → about 80 ms) before marking
            // the Start button state.
            for (int i = 0; i < DefFilterWidth; i++)
            {
                Thread.Sleep(10);
            }
            // Start is marked only after the wait, so the button state changes after the task is
            // already running.
            buttonselect = (int)Select.Start;
        }

        /// <summary>
        /// 測定対象を決める。別途追加分については追加分+標準分
        /// </summary>
        private MeasuringTargetViewItem SearchMeasuringTarget(int no)
        {
            // Linear search of channel 4's target list; the first entry whose Id equals no is
            // returned.
            for (int i = 0; i < condition_.ChannelList[(int)Channel.Name.Channel4].MeasuringTarget.TargetList.Count; i++)
            {
                if (condition_.ChannelList[(int)Channel.Name.Channel4].MeasuringTarget.TargetList[i].Id == no)
                {
                    return condition_.ChannelList[(int)Channel.Name.Channel4].MeasuringTarget.TargetList[i];
                }
            }
            // If no Id matches, the first entry is used instead, so the list must hold at least
            // one entry.
            return condition_.ChannelList[(int)Channel.Name.Channel4].MeasuringTarget.TargetList[0];
        }

        #endregion

        #region Start Measuring/Start Test Operation

        /// <summary>
        /// 計測モードへ移行
        /// </summary>
        private void StartMeasuring()
        {
            // The tab is re-enabled first; StartPostionTest turns it off again if the run actually
            // starts.
            SwitchBoxTabEnabled = true;
            // Measurement status is switched on only when a run really started; a stop toggle, a
            // cancel or an error all return false.
            if (StartTestOperation() == true)
            {
                MeasurementStatusToOn();
            }
        }

        /// <summary>
        /// 試験運転指令の開始処理
        /// </summary>
        /// <returns></returns>
        private bool StartTestOperation()
        {
            // Any exception below, including ones from StartPostionTest, drops to the shared error
            // path after the catch.
            try
            {
                // A closed port skips the try body and also reaches the connection-error path.
                if (usb.IsOpen == true)
                {
                    #region Begin/Stop
                    // Acts as a toggle: if the device reports it is running, this call stops it
                    // and returns false.
                    if (IsRunningFromDevice() == true)
                    {
                        // The stop command is sent before the controls are restored.
                        StopTestOperation();
                        WatchStop();

                        return false;
                    }
                    #endregion
                    else
                    {
                        #region Saving data
                        // A run may not start while data is being saved; the user is told and
                        // nothing is sent.
                        if (saving == true)
                        {
                            System.Windows.MessageBox.Show(SMT_SAVINGDATA_CANTSTART, LanguageXmlSettings.SOFTWARE_NAME, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Hand);
                            return false;
                        }
                        #endregion

                        #region Flag
                        // Judgement flags are cleared before each new run so results from the last
                        // run do not carry over.
                        Flagreset();        //判定フラグリセット
                        #endregion

                        // The result of the positioning start becomes this method's result.
                        return StartPostionTest();
                    }
                }
            }
            catch
            {
            }

            // Reached on a closed port or any exception; resets the button and flags, then shows
            // the connection error.
            buttonselect = (int)Select.Stop;

            #region Flag
            Flagreset();        //判定フラグリセット
            #endregion
            System.Windows.MessageBox.Show(MESSAGE_CONNECT_ERROR, LanguageXmlSettings.SOFTWARE_NAME, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Hand);
            return false;
        }

        /// <summary>
        /// 位置決め試験開始
        /// </summary>
        /// <returns></returns>
        private bool StartPostionTest()
        {
            // If CheckHcp fails, the controls are re-enabled and nothing is sent to the device.
            if (CheckHcp() == false)
            {
                SettingEnable = true;
                SwitchBoxTabEnabled = true;

                return false;
            }

            // Cancel is the dialog's default answer, so the test starts only on an explicit OK.
            if (System.Windows.MessageBox.Show(MESSAGE_POSITION_CHECK_STARTING, LanguageXmlSettings.SOFTWARE_NAME, System.Windows.MessageBoxButton.OKCancel, System.Windows.MessageBoxImage.Warning, System.Windows.MessageBoxResult.Cancel) == System.Windows.MessageBoxResult.OK)
            {
                #region Button
                // Clears the flag marking a normal interruption of continuous zero search.
                autoZSTflag = false;    //連続ゼロ点サーチ判定正常中断フラグクリア
                #endregion

                #region data
                //データをHCPに書く
                Writetestdata();
                // Starting from the FB position also sets firstflag.
                if (StartPosIndex == (int)StartPos.FB)
                {
                    firstflag = true;
                }
                #endregion

                #region Measurement

                // AlmIgnoreflag stays set from here until after the interval wait below, so filter
                // alarms raised during the mode change are ignored.
                AlmIgnoreflag = true;	// 2010/1/22  フィルタアラームを無視するようフラグ立てる
                // Watching starts before the device is switched into its run mode.
                WatchStart();

                // シミュレータか実機が計測モードに移行
                usb.StartSelfDiagnosisMode("D900", -1);

                // The run count written below is CheckNum × CheckCount + 1. For example, 3 checks
                // × 5 counts gives 16.
                usb.WriteWordData(Usb.DeviceTypes.eeprom, ObdeLorFlagNum, 1);
                usb.WriteWordData(Usb.DeviceTypes.eeprom, TestRunTimeOutNum, EEPROM_TO_RAM_OFFSET);
                usb.WriteLongData(Usb.DeviceTypes.eeprom, TestRunCountNum, (int.Parse(CheckNum) * int.Parse(CheckCount) + 1));

                #region Stop button
                // The left button offers cycle stop or deceleration stop; StopTestOperation later
                // reads this label to choose the stop kind.
                if (IsCheckCycleStop == true)
                {
                    LeftButton = CYCLE_STOP;
                }
                else
                {
                    LeftButton = DECELERATION_STOP;
                }
                RightButton = FORCE_STOP;
                #endregion

                // These two controls stay locked until WatchStop or the cancel path turns them
                // back on.
                SwitchBoxTabEnabled = false;
                RadioSwitchBoxEnable = false;

                // A short 10 ms pause before reading the mode word back from the device.
                Thread.Sleep(10);

                // 2010/9/4 リストモードへの移行が終了したら計測モードへ移行
                int tmp = 0;
                // The mode word is read over USB only.
                tmp = usb.ReadWordData(Usb.DeviceTypes.eeprom, SelfModeChangeNum, Usb.AccessModeCheck.UsbOnly);
                // The run is sent only once the device reports list mode; otherwise no test-run
                // command is written here.
                if (tmp == (int)ModeChange.ListMode)
                {
                    // ForceStop is written before TestRun, so any earlier operation is cleared
                    // before the new one starts.
                    usb.WriteWordData(Usb.DeviceTypes.eeprom, SelfModeOperationNum, (int)SelfOperation.ForceStop);
                    usb.WriteWordData(Usb.DeviceTypes.eeprom, SelfModeOperationNum, (int)SelfOperation.TestRun);
                    // Sets input bit 4; StopTestOperation clears it again.
                    usb.WriteBitData(Usb.DeviceTypes.input, 4, true);
                    
                }

                // Waits FB_FILTER_RECIEVED_INTERVAL with alarms still ignored.
                Thread.Sleep(FB_FILTER_RECIEVED_INTERVAL);

                // Filter alarms count again from here on.
                AlmIgnoreflag = false;	// 2010/1/22  フィルタアラームを無視するようフラグ消す

                // True is returned even if the device was not in list mode, since the mode check
                // does not change the result.
                return true;
                #endregion
            }

            // Cancel path: restores the controls locked during setup and reports that no run
            // started.
            SettingEnable = true;
            SwitchBoxTabEnabled = true;
            RadioSwitchBoxEnable = true;
            return false;
        }

        /// <summary>
        /// SMTの遅れをなくす
        /// </summary>
        private void Writetestdata()
        {
            // The pending pre* values become the live ones, so what is sent matches what is shown.
            Stoptime = preStoptime;
            StartPosition = preStartPosition;
            MoveValue = preMoveValue;
            SpeedValue = preSpeedValue;
            StartMoveSpeed = preStartMoveSpeed;
            Acctime = preAcctime;
            Dectime = preDectime;
            StimeTwo = preStimeTwo;
            StimeOne = preStimeOne;

            // 一つずつ書き込まれていたのを複数個一括でかくように修正

            // write stepIncrementDatas
            int[] datas = new int[]{ (int.Parse(Stoptime.Replace(".", "")) * FB_FILTER_TIMEOUT) + SELSelectIndex * FB_FILTER_RECIEVED_INTERVAL + DirectionIndex * 10 + StartPosIndex,
                                      int.Parse(StartPosition.Replace(".", "")),
                                      int.Parse(MoveValue.Replace(".", "")),
                                      int.Parse(SpeedValue.Replace(".", "")),
                                      int.Parse(StartMoveSpeed.Replace(".", "")),
                                      int.Parse(Acctime.Replace(".", "")),
                                      int.Parse(Dectime.Replace(".", ""))
                                    };
            // Sends all seven values from RAM 1208 in one call. Each value is the text with its
            // point dropped, so "12.5" becomes 125. The first value packs stop time ×
            // FB_FILTER_TIMEOUT + SELSelectIndex × FB_FILTER_RECIEVED_INTERVAL + DirectionIndex ×
            // 10 + StartPosIndex.
            usb.WriteLongData(Usb.DeviceTypes.ram, 1208, datas.Length, datas);
            // The same array is reused; only its first two slots are refilled.
            datas[0] = int.Parse(StimeTwo.Replace(".", ""));
            datas[1] = int.Parse(StimeOne.Replace(".", ""));
            // Only two values are written, so the leftover slots in datas are not sent. datas[1]
            // still holds StimeOne for the write below.
            usb.WriteLongData(Usb.DeviceTypes.ram, 358, 2, datas);

            // write stepCurveFilterMatching
            if (SimultaneousSetChecked == true)
                usb.WriteLongData(Usb.DeviceTypes.ram, 1646 + (NetSelScurveIndex * DefFilterWidth), datas[1]);
        }

        /// <summary>
        /// ポジションのデータを更新
        /// </summary>
        private void WritePosdata()
        {
            // Committed range texts are copied from the pending values, then each is sent as one
            // long value.
            PE1Range = prePE1Range;
            PNR1Range = prePNR1Range;
            // int.Parse throws if a range is not a plain integer; in that case neither write is
            // made if the first parse fails.
            usb.WriteLongData(Usb.DeviceTypes.ram, 1306, int.Parse(PE1Range));
            usb.WriteLongData(Usb.DeviceTypes.ram, 1322, int.Parse(PNR1Range));
        }

        #endregion

        #region Stop Test Operation

        /// <summary>
        /// 試験操作中止
        /// </summary>
        private void StopTestOperation()
        {
            // Bit 4 of the input area, set when the run started, is cleared first; a failure here
            // is ignored so the stop command is still sent.
            try
            {
                //Mod.eepromDRAMを開始時に出力していたが、試験所周は減速停止、サイクル停止が明確
                //であったので、ここに入れております　残りの部分はこのままにしておきます。
                usb.WriteBitData(Usb.DeviceTypes.input, 4, false);
            }
            catch
            {
            }
            // The stop kind follows the left button's label set at start.
            if (LeftButton == CYCLE_STOP)
            {
                //全系統サイクル停止
                Stopflag = SMTViewModel.StopMode.CycleStop;
                // After a cycle stop the label falls back to deceleration stop, so the next stop
                // request is a deceleration stop.
                CycleStop();
                LeftButton = DECELERATION_STOP;
            }
            else
            {
                //減速停止
                Stopflag = SMTViewModel.StopMode.DecelerationStop;
                // Stopflag records which stop was asked for before the command is written.
                DecelerationStop();
            }

        }

        /// <summary>
        /// 減速停止
        /// </summary>
        public void DecelerationStop()
        {
            // Uses the same operation word that StartPostionTest writes ForceStop and TestRun to;
            // only the code differs.
            usb.WriteWordData(Usb.DeviceTypes.eeprom, SelfModeOperationNum, (int)SelfOperation.DecelerationStop);
        }

        /// <summary>
        /// サイクル停止
        /// </summary>
        public void CycleStop()
        {
            // One write of the cycle-stop code to the operation word.
            usb.WriteWordData(Usb.DeviceTypes.eeprom, SelfModeOperationNum, (int)SelfOperation.CycleStop);
        }

        /// <summary>
        /// 即時停止を発行する.
        /// </summary>
        private void ForceStopExecute()
        {
            // Writes the force-stop code to the operation word without changing any flags.
            usb.WriteWordData(Usb.DeviceTypes.eeprom, SelfModeOperationNum, (int)SelfOperation.ForceStop);
        }

        #endregion

        /// <summary>
        /// 試験運転中かどうかの判定を行う
        /// </summary>
        /// <returns>True : Begin/False : Stop</returns>
        private bool IsRunningFromDevice()
        {
            int ret;
            // A closed port counts as not running.
            if (usb.IsOpen == true)
            {
                try
                {
                    // The status word is read over USB only.
                    ret = usb.ReadWordData(Usb.DeviceTypes.eeprom, SelfModeStatusNum, Usb.AccessModeCheck.UsbOnly);
                }
                catch
                {
                    // On a read failure it waits FB_FILTER_RECIEVED_INTERVAL and reports not
                    // running, so StartTestOperation goes on to try a start.
                    Thread.Sleep(FB_FILTER_RECIEVED_INTERVAL);
                    return false;
                }
            }
            else
            {
                return false;
            }

            // Only the Run status counts as running; any other code is treated as stopped.
            if (ret == (int)SelfStatus.Run)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// 設定ファイルを読み込む
        /// </summary>
        private void ReadSettingFile()
        {

            System.Xml.XmlDocument xmlDoc;

            // The file path joins the merged window-settings folder for the current data version
            // with the self-diagnosis GUI resource name.
            xmlDoc = XmlDocuments.GetXmlDocument(
            Path.Combine(
            GlobalVariableSet.getMergedWindowSettingInformationRelativePath(
            GlobalVariableSet.getDataVersion()),
            ResourceUtility.GetFileName(
            ResourceUtility.FileName.Default, "VPV", ResourceUtility.FUNCTION_AUTO,
            ResourceUtility.FileType.GUI_SelfDiagnosis,
            ResourceUtility.MOTORCLS_ALL, "", true)));

            //初期値設定ファイル読込 output_monitor
            System.Xml.XmlNodeList outList = xmlDoc.GetElementsByTagName( "output_monitor" );
            //ノードに従って読み込み
            ReadOutputNode(outList);

            //初期値設定ファイル読込 input
            System.Xml.XmlNodeList inList = xmlDoc.GetElementsByTagName( "input" );
            //ノードに従って読み込み
            ReadInputNode(inList);

            //初期値設定ファイル読込 Para
            System.Xml.XmlNodeList Para = xmlDoc.GetElementsByTagName( "Para" );
            //ノードに従って読み込み
            ReadRealtimeDataNode(Para);

            // フィルタ 通信設定用
            System.Xml.XmlNodeList fbfilter = xmlDoc.GetElementsByTagName( "fb_filter_setting" );
            //ノードに従って読み込み
            ReadFBNode(fbfilter);

            // Must run after ReadRealtimeDataNode, since it works on the RTD_List entries that
            // method adds.
            RTD_ListReadParameter();
        }

        /// <summary>
        /// 出力設定データの読み込み
        /// </summary>
        /// <param name="monitor_NodeList">NodeList</param>
        private void ReadOutputNode(System.Xml.XmlNodeList monitor_NodeList)
        {
            // ReadIODataNode throws on any incomplete entry, so nothing is shown for a bad file.
            List<IOData> datalist = ReadIODataNode(monitor_NodeList);
            // Entry i fills slot i of every Out_ array; slots past the list's end keep their
            // previous contents.
            for (int i = 0; i < datalist.Count; i++)
            {
                Out_Visibility[i] = System.Windows.Visibility.Visible;
                Out_Content[i] = datalist[i].Caption;
                Out_Tips[i] = datalist[i].Tooltip;
                Out_Address[i] = datalist[i].Device_d_address;
                Out_Bit[i] = datalist[i].Read_bit;
            }
        }
        /// <summary>
        /// 入力設定データの読み込み
        /// </summary>
        /// <param name="monitor_NodeList">NodeList</param>
        private void ReadInputNode(System.Xml.XmlNodeList monitor_NodeList)
        {
            // Parsed by the same reader as the outputs.
            List<IOData> datalist = ReadIODataNode(monitor_NodeList);
            for (int i = 0; i < datalist.Count; i++)
            {
                // Entries fill IS_List and the In_ arrays by position, as for outputs.
                In_Visibility[i] = System.Windows.Visibility.Visible;
                IS_List[i].Content = datalist[i].Caption;
                IS_List[i].Tips = datalist[i].Tooltip;
                In_Bit[i] = datalist[i].Read_bit;
                IS_List[i].Is_Italic = datalist[i].Is_Italic;
                // The address depends only on the bit number. For example, bit 40 gives "X32" and
                // bit 5 gives "X0"; In_Bit itself is not rebased.
                if (In_Bit[i] > 31)
                {
                    In_Address[i] = "X32";
                }
                else
                {
                    In_Address[i] = "X0";
                }
            }
        }
        /// <summary>
        /// IOネストの属性値取得設定
        /// </summary>
        /// <param name="monitor_NodeList">IOネスト</param>
        /// <returns>属性値</returns>
        private List<IOData> ReadIODataNode(System.Xml.XmlNodeList monitor_NodeList)
        {
            // Entries are returned in document order, which decides their slot on screen.
            List<IOData> readList = new List<IOData>();

            // Walks the children of every matched node; text and comment nodes are skipped by the
            // element check.
            foreach (object obj in monitor_NodeList)
            {
                foreach (System.Xml.XmlNode node in ((System.Xml.XmlNode)obj).ChildNodes)
                {
                    if (node.NodeType == System.Xml.XmlNodeType.Element)
                    {
                        // isCheck turns false when an address or bit attribute is empty or not an
                        // integer.
                        Boolean isCheck = true;

                        IOData monitor = new IOData();

                        foreach (System.Xml.XmlAttribute attr in node.Attributes)
                        {
                            string s;
                            switch (attr.Name)
                            {
                                case CAPTION:
                                    monitor.Caption = LanguageXmlSettings.getTranslatedValue(attr);
                                    break;
                                case TOOLTIP:
                                    monitor.Tooltip = LanguageXmlSettings.getTranslatedValue(attr);
                                    break;
                                case DEVICE_D_ADDRESS:
                                    // An empty or missing translated value marks the entry invalid
                                    // instead of keeping a blank address.
                                    s = LanguageXmlSettings.getTranslatedValue(attr);
                                    if (!string.IsNullOrEmpty(s))
                                    {
                                        monitor.Device_d_address = s;
                                    }
                                    else
                                    {
                                        isCheck = false;
                                    }
                                    break;
                                // This attribute and READ_BIT both set Read_bit, so whichever
                                // comes later in the element's attributes wins.
                                case DEVICE_X_ADDRESS:
                                    s = LanguageXmlSettings.getTranslatedValue(attr);
                                    if (!string.IsNullOrEmpty(s))
                                    {
                                        int i;
                                        // TryParse keeps a bad number from throwing here; it marks
                                        // the entry invalid instead.
                                        if (int.TryParse(s, out i))
                                        {
                                            monitor.Read_bit = i;
                                        }
                                        else
                                        {
                                            isCheck = false;
                                        }
                                    }
                                    else
                                    {
                                        isCheck = false;
                                    }
                                    break;
                                case READ_BIT:
                                    // Parsed the same way as the X address and stored in the same
                                    // field.
                                    s = LanguageXmlSettings.getTranslatedValue(attr);
                                    if (!string.IsNullOrEmpty(s))
                                    {
                                        int i;
                                        if (int.TryParse(s, out i))
                                        {
                                            monitor.Read_bit = i;
                                        }
                                        else
                                        {
                                            isCheck = false;
                                        }
                                    }
                                    else
                                    {
                                        isCheck = false;
                                    }
                                    break;
                                case IS_ITALIC:
                                    s = LanguageXmlSettings.getTranslatedValue(attr);
                                    if (!string.IsNullOrEmpty(s))
                                    {
                                        // Only a value exactly equal to TRUE sets italic; any
                                        // other text means upright.
                                        if (s == TRUE)
                                        {
                                            monitor.Is_Italic = true;
                                        }
                                        else
                                        {
                                            monitor.Is_Italic = false;
                                        }
                                    }
                                    else
                                    {
                                        //なしの場合、デフォルト値
                                        monitor.Is_Italic = false;
                                    }
                                    break;
                            }
                        }

                        // Caption and tooltip are required. A missing one or any invalid address
                        // throws a plain Exception, which ReadSettingFile lets propagate.
                        if (string.IsNullOrEmpty(monitor.Caption)
                            || string.IsNullOrEmpty(monitor.Tooltip)
                            || isCheck == false)
                        {
                            throw new Exception();
                        }
                        // Only entries that passed every check are added.
                        readList.Add(monitor);
                    }
                }
            }
            return readList;
        }

        /// <summary>
        /// リアルタイムデータの読み込み
        /// </summary>
        /// <param name="monitor_NodeList">NodeList</param>
        private void ReadRealtimeDataNode(System.Xml.XmlNodeList monitor_NodeList)
        {
            // Every child element of each Para node becomes one RealTimeData.
            foreach (object obj in monitor_NodeList)
            {
                foreach (System.Xml.XmlNode node in ((System.Xml.XmlNode)obj).ChildNodes)
                {
                    if (node.NodeType == System.Xml.XmlNodeType.Element)
                    {
                        // Entries are appended to RTD_List, which is not cleared here, so a second
                        // call adds them again.
                        RealTimeData monitor = new RealTimeData();

                        foreach (System.Xml.XmlAttribute attr in node.Attributes)
                        {

                            // Attributes without a case leave the new entry's defaults unchanged.
                            switch (attr.Name)
                            {
                                case CAPTION:
                                    monitor.Caption = LanguageXmlSettings.getTranslatedValue(attr);
                                    break;
                                case PARAMETER_NO:
                                    monitor.Parameter_no = LanguageXmlSettings.getTranslatedValue(attr);
                                    // The number follows the first character. For example, "P609"
                                    // gives 609; a short or non-numeric value throws.
                                    monitor.Para_num = int.Parse(monitor.Parameter_no.Substring(1));
                                    break;
                                // Any non-empty value, whatever its text, turns the flag on.
                                case UPDATES_FB_FILTER:
                                    string s = LanguageXmlSettings.getTranslatedValue(attr);
                                    if (string.IsNullOrEmpty(s))
                                    {
                                        monitor.Updates_fb_filter = false;
                                    }
                                    else
                                    {
                                        monitor.Updates_fb_filter = true;
                                    }
                                    break;
                                case READ_ONLY:
                                    s = LanguageXmlSettings.getTranslatedValue(attr);
                                    // A missing or empty value defaults to read-only; only a value
                                    // other than TRUE makes the entry editable.
                                    if (string.IsNullOrEmpty(s) == true || s == TRUE)
                                    {
                                        monitor.Read_only = true;
                                    }
                                    else
                                    {
                                        monitor.Read_only = false;
                                    }
                                    break;
                                case BUTTON_VISIBLE:
                                    s = LanguageXmlSettings.getTranslatedValue(attr);
                                    // The button is shown only for exactly TRUE.
                                    if (string.IsNullOrEmpty(s) == true || s != TRUE)
                                    {
                                        monitor.Button_Visible = System.Windows.Visibility.Collapsed;
                                    }
                                    else
                                    {
                                        monitor.Button_Visible = System.Windows.Visibility.Visible;
                                    }
                                    break;
                                // A combo entry hides the text box and button and shows the combo
                                // instead. A BUTTON_VISIBLE attribute coming later can still
                                // change the button.
                                case COMBO:
                                    s = LanguageXmlSettings.getTranslatedValue(attr);
                                    if (string.IsNullOrEmpty(s) == true || s != TRUE)
                                    {
                                        monitor.Combo = false;
                                    }
                                    else
                                    {
                                        monitor.Combo = true;
                                        monitor.Text_Visible = System.Windows.Visibility.Collapsed;
                                        monitor.Button_Visible = System.Windows.Visibility.Collapsed;
                                        monitor.Combo_Visible = System.Windows.Visibility.Visible;
                                    }
                                    break;
                                // Empty start or end positions mean 0; other values must be
                                // integers or int.Parse throws.
                                case START_POSITION:
                                    s = LanguageXmlSettings.getTranslatedValue(attr);
                                    if (string.IsNullOrEmpty(s))
                                    {
                                        monitor.Start_pos = 0;
                                    }
                                    else
                                    {
                                        monitor.Start_pos = int.Parse(s);
                                    }
                                    break;
                                case END_POSITION:
                                    s = LanguageXmlSettings.getTranslatedValue(attr);
                                    if (string.IsNullOrEmpty(s))
                                    {
                                        monitor.End_pos = 0;
                                    }
                                    else
                                    {
                                        monitor.End_pos = int.Parse(s);
                                    }
                                    break;
                                case USELESS:
                                    s = LanguageXmlSettings.getTranslatedValue(attr);
                                    if (string.IsNullOrEmpty(s) == true || s != TRUE)
                                    {
                                        monitor.Useless = false;
                                    }
                                    else
                                    {
                                        monitor.Useless = true;
                                    }
                                    break;
                                // USELESS, CHECKSYNC, LOWGAIN and NOTGAIN follow one rule: true
                                // only for exactly TRUE.
                                case CHECKSYNC:
                                    s = LanguageXmlSettings.getTranslatedValue(attr);
                                    if (string.IsNullOrEmpty(s) == true || s != TRUE)
                                    {
                                        monitor.CheckSync = false;
                                    }
                                    else
                                    {
                                        monitor.CheckSync = true;
                                    }
                                    break;
                                case LOWGAIN:
                                    s = LanguageXmlSettings.getTranslatedValue(attr);
                                    if (string.IsNullOrEmpty(s) == true || s != TRUE)
                                    {
                                        monitor.LowGain = false;
                                    }
                                    else
                                    {
                                        monitor.LowGain = true;
                                    }
                                    break;
                                case NOTGAIN:
                                    s = LanguageXmlSettings.getTranslatedValue(attr);
                                    if (string.IsNullOrEmpty(s) == true || s != TRUE)
                                    {
                                        monitor.Not_gain = false;
                                    }
                                    else
                                    {
                                        monitor.Not_gain = true;
                                    }
                                    break;
                                case MESSAGE:
                                    s = LanguageXmlSettings.getTranslatedValue(attr);
                                    // A value equal to TRUE is treated like an empty one, so the
                                    // message stays empty.
                                    if (string.IsNullOrEmpty(s) == true || s == TRUE)
                                    {
                                        monitor.Message = string.Empty;
                                    }
                                    else
                                    {
                                        monitor.Message = s;
                                    }
                                    break;
                            }
                        }
                        // XMLファイルからRealTimeData情報追加
                        RTD_List.Add(monitor);
                    }
                }
            }

            // These lookups run after all entries are added, so the stored indexes point into the
            // finished list.
            Acctimeindex = SearchIndex("P609");
            Dectimeindex = SearchIndex("P610");
            StimeTwoindex = SearchIndex("P179");
            StimeOneindex = SearchIndex("P180");
            Inertiaindex = SearchIndex("P231");
        }

        /// <summary>
        /// 通信設定用フィルタに関する属性値取得設定
        /// </summary>
        /// <param name="monitor_NodeList">IOネスト</param>
        /// <returns>なし</returns>
        private void ReadFBNode(System.Xml.XmlNodeList monitor_NodeList)
        {
            // Unlike the IO and Para readers, this walks the matched nodes themselves, not their
            // children.
            string s;
            
            foreach (System.Xml.XmlNode nodeElement in monitor_NodeList)
            {
                if (nodeElement.NodeType == System.Xml.XmlNodeType.Element)
                {
                    System.Xml.XmlAttributeCollection attrColl = nodeElement.Attributes;
                    // FBdata is replaced for each element, so only the last fb_filter_setting
                    // element's values remain.
                    FBdata = new RealTimeData();
                    
                    foreach (System.Xml.XmlAttribute attr in attrColl)
                    {

                        switch (attr.Name)
                        {
                            case CAPTION:
                                FBtext = LanguageXmlSettings.getTranslatedValue(attr);
                                break;
                            case DEVICE_NO:
                                s = LanguageXmlSettings.getTranslatedValue(attr);
                                // Any "R" in the device number selects RAM, otherwise EEPROM. The
                                // number after the first character becomes RAM_no; for example,
                                // "R1234" gives 1234.
                                if ( s.Contains("R") == true )
                                {
                                    FBdata.Type = Application.Usb.Usb.DeviceTypes.ram;
                                }
                                else
                                {
                                    FBdata.Type = Application.Usb.Usb.DeviceTypes.eeprom;
                                }
                                FBdata.RAM_no = int.Parse(s.Substring(1));
                                break;
                            case START_POSITION:
                                s = LanguageXmlSettings.getTranslatedValue(attr);
                                if (string.IsNullOrEmpty(s))
                                {
                                    FBdata.Start_pos = 0;
                                }
                                else
                                {
                                    FBdata.Start_pos = int.Parse(s);
                                }
                                break;
                            case END_POSITION:
                                s = LanguageXmlSettings.getTranslatedValue(attr);
                                if (string.IsNullOrEmpty(s))
                                {
                                    FBdata.End_pos = 0;
                                }
                                else
                                {
                                    FBdata.End_pos = int.Parse(s);
                                }
                                break;
                            // The candidate text is also split on '|' for the setting list. For
                            // example, "a|b|c" gives three items.
                            case CANDIDATE:
                                FBdata.Candidate = LanguageXmlSettings.getTranslatedValue(attr);
                                FBsettingitem = FBdata.Candidate.Split(new Char[] { '|' });
                                break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// パラメータ設定ファイルから
        /// 特定のパラメータへ繋がるようにノードを加工する
        /// </summary>
        private void RTD_ListReadParameter()
        {
            // The driver series and motor class from the global settings select which parameter
            // definitions are loaded.
            string deviceSeries = ResourceUtility.global.GetValue(GlobalVariableSet.GlobalKeys.DriverSeriesKey) as string;
            string motorCls = ResourceUtility.global.GetValue(GlobalVariableSet.GlobalKeys.MotorClassificationKey) as string;
            XmlNodeList xnl = ParameterSettingWindow.GetxmlParameter(deviceSeries, motorCls);

            for (int i = 0; i < RTD_List.Count; i++)
            {

                // Any "P" in the number marks a RAM parameter, which is looked up in the
                // definitions. Anything else is treated as an EEPROM address with default limits.
                if (RTD_List[i].Parameter_no.Contains("P") == true)
                {
                    RTD_List[i].Type = Application.Usb.Usb.DeviceTypes.ram;
                    RTD_List[i].PNo = RTD_List[i].Parameter_no + REALTIMEGAIN_SEPARATOR;
                }
                else
                {
                    RTD_List[i].Type = Application.Usb.Usb.DeviceTypes.eeprom;
                    // EEPROM entries take their address from the digits after the first character,
                    // use a step of 1 and the full Int32 range, then skip the lookup.
                    RTD_List[i].RAM_no = int.Parse(RTD_List[i].Parameter_no.Substring(1));

                    RTD_List[i].Decimal = 1;
                    // 限界値クリア
                    RTD_List[i].Max_val = 2147483647;
                    RTD_List[i].Min_val = -2147483648;
                    continue;
                }

                XmlNode target = null;

                string start_pos;
                // A start position of 0 matches the first definition with the same number; any
                // other value must also match START_POSITION.
                start_pos = RTD_List[i].Start_pos.ToString();

                foreach (System.Xml.XmlNode node in xnl)
                {
                    if (LanguageXmlSettings.getTranslatedValue(node.Attributes[PARAMETER_NO])
                         == RTD_List[i].Parameter_no)
                    {
                        if (start_pos == "0")
                        {
                            target = node;
                            break;
                        }
                        if (LanguageXmlSettings.getTranslatedValue(node.Attributes[START_POSITION])
                             == start_pos)
                        {
                            target = node;
                            break;
                        }
                    }
                }
                // With no matching definition, the entry keeps the values read from the settings
                // file.
                if (target != null)
                {

                    string s;
                    double type;

                    // 初期値
                    s = LanguageXmlSettings.getTranslatedValue(target.Attributes[INIT_VALUE]);
                    // Each TryParse that fails leaves the earlier value in place, so a missing
                    // attribute does not reset a limit.
                    if (double.TryParse(s, out type) == true)
                    {
                        RTD_List[i].Def_val = type;
                    }

                    // 最小値
                    s = LanguageXmlSettings.getTranslatedValue(target.Attributes[MIN_VALUE]);
                    if (double.TryParse(s, out type) == true)
                    {
                        RTD_List[i].Min_val = type;
                    }

                    // 最大値
                    s = LanguageXmlSettings.getTranslatedValue(target.Attributes[MAX_VALUE]);
                    if (double.TryParse(s, out type) == true)
                    {
                        RTD_List[i].Max_val = type;
                    }

                    // 分解能
                    s = LanguageXmlSettings.getTranslatedValue(target.Attributes[REF_PRECISION]);
                    // An empty REF_PRECISION means the step is given directly in PRECISION,
                    // defaulting to 1 if it does not parse.
                    if (s == "")
                    {
                        //直接分解能が設定されているものを使用
                        s = LanguageXmlSettings.getTranslatedValue(target.Attributes[PRECISION]);
                        if (double.TryParse(s, out type) == true)
                        {
                            RTD_List[i].Decimal = type;
                        }
                        else
                        {
                            RTD_List[i].Decimal = 1;
                        }
                    }
                    else
                    {
                        // Otherwise the step comes from another parameter. Its device address plus
                        // EEPROM_TO_RAM_OFFSET and its bit range are stored, and the last matching
                        // definition wins.
                        foreach (System.Xml.XmlNode node in xnl)
                        {
                            if (LanguageXmlSettings.getTranslatedValue(node.Attributes[PARAMETER_NO])
                                 == s)
                            {
                                RTD_List[i].DigitNo = int.Parse((LanguageXmlSettings.getTranslatedValue(node.Attributes[DEVICE_NO])).Substring(1)) + EEPROM_TO_RAM_OFFSET;
                                RTD_List[i].DigitNo_start = int.Parse((LanguageXmlSettings.getTranslatedValue(node.Attributes[START_POSITION])));
                                RTD_List[i].DigitNo_end = int.Parse((LanguageXmlSettings.getTranslatedValue(node.Attributes[END_POSITION])));
                            }
                        }
                        // When the precision is taken from another parameter, Decimal stays 1
                        // here.
                        RTD_List[i].Decimal = 1;
                    }

                    s = LanguageXmlSettings.getTranslatedValue(target.Attributes[CANDIDATE]);
                    if (string.IsNullOrEmpty(s) == false)
                    {
                        RTD_List[i].Candidate = s;
                    }

                    // Limits in raw steps are the real limits divided by the step, rounded away
                    // from zero. For example, Max_val 12.5 with step 1 gives 13, and -12.5 gives
                    // -13.
                    RTD_List[i].Max_value = (int)Math.Round(RTD_List[i].Max_val / RTD_List[i].Decimal, MidpointRounding.AwayFromZero);
                    RTD_List[i].Min_value = (int)Math.Round(RTD_List[i].Min_val / RTD_List[i].Decimal, MidpointRounding.AwayFromZero);

                    s = LanguageXmlSettings.getTranslatedValue(target.Attributes[UNIT]);
                    // The unit is replaced whenever a value comes back, even an empty one.
                    if (s != null)
                    {
                        RTD_List[i].Unit = s;
                    }

                    //セットする場所のID
                    s = LanguageXmlSettings.getTranslatedValue(target.Attributes[DEVICE_NO]);
                    if (string.IsNullOrEmpty(s) == false)
                    {
                        // ROM_no is the number after the first character, and RAM_no is that plus
                        // EEPROM_TO_RAM_OFFSET.
                        if (double.TryParse(s.Substring(1), out type) == true)
                        {
                            RTD_List[i].ROM_no = (int)type;
                            RTD_List[i].RAM_no = RTD_List[i].ROM_no + EEPROM_TO_RAM_OFFSET;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 全ての項目が確定済みか判定する
        /// </summary>
        /// <returns></returns>
        private bool IsAllFix()
        {
            // Returns false at the first unfixed entry; an empty list counts as all fixed.
            for (int i = 0; i < RTD_List.Count; i++)
            {
                if (RTD_List[i].Fix == false)
                {
                    return false;
                }
            }
            return true;
        }
    }
}
