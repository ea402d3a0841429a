/*
 * Writes parameter rows as XML lines, reads device RAM into a dictionary, and refreshes the SMT
 * screen's status, I/O lamps and charts. VMTimerEvent drives the periodic path. It first calls
 * Update_Status, which does one-time setup on the first tick after the USB link opens, does
 * per-tab work on every tick, and runs a reset block whenever the link is closed or a read fails.
 * In oscilloscope mode the timer then drains the two graph queues by equal counts into the
 * measuring lists. UpdateChartData and UpdateFFTData rebuild chart series from PosDataList and the
 * latest channel samples, and UpdateFFTData also keeps a peak-hold spectrum and up to eight
 * resonance points.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms.DataVisualization.Charting;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows;
using ZalroRo.Application.Data;
using ZalroRo.Application.DeviceControls;
using ZalroRo.Application.Usb;
using ZalroRo.Application.Windows;
using ZalroRo.Common.Data;
using ZalroRo.Common.Graph.Lib;
using ZalroRo.Common.Xml;
using ZalroRo.DataEditingSoftware.ViewModels.OscTest;
using ZalroRo.DataEditingSoftware.WindowSettings.OscTest;
using ZalroRo.Service;
using ZalroRo.GraphDataConverter;
using ZalroRo.GraphDataConverter.FrequencySpectrum;
using ZalroRo.Common.Mvvm;

namespace ZalroRo.DataEditingSoftware.ViewModels.SMT
{
    /// <summary>
    /// SMT画面のViewModelです。
    /// </summary>
    public partial class SMTViewModel : ViewModelBase
    {
        #region パラメータの保存と読込

        /// <summary>
        /// DataGridItemListの値をStreamWriter 経由で XMLファイルに出力するメソッド
        /// </summary>
        /// <param name="paramDs">出力するパラメータ群</param>
        /// <param name="sw">出力する XML にリンクした StreamWriter オブジェクト</param>
        /// <param name="baseTabNum">出力するパラメータのタブ番号</param>
        public static void WriteParameterToStream(ParameterSettingDataSet paramDs, StreamWriter sw, int baseTabNum)
        {
            // nullチェック
            if (paramDs == null || sw == null || baseTabNum < 0)
            {
                // If any argument is invalid, nothing is written and no exception is raised, so
                // the stream is left untouched.
                return;
            }

            //タブインデックス分の”\t”を埋め込む
            string tabIndex = "";
            // Each indent level adds one tab; for example, baseTabNum 2 prefixes every parameter
            // line with two tabs.
            for (int j = 0; j < baseTabNum; j++)
            {
                tabIndex += "\t";
            }

            try
            {
                // i follows the foreach position so that each row can be read again through
                // DataGridItemList[i]; it must be incremented at the end of every iteration to
                // stay aligned.
                int i = 0;
                foreach (ParameterSettingDataSet.DataGridItem ditem in paramDs.DataGridItemList)
                {
                    double prev_value = 0;

                    //各値はXMLに書き出す前に、リアルであるか、ローであるかを判別して書き出す値を格納
                    string minValue = "";
                    string maxValue = "";
                    string value = "";
                    string initValue = "";
                    //保存値格納用
                    double precision = 1;

                    //リアルならば
                    if (paramDs.DataGridItemList[i].RefPrecision != "" && paramDs.DataGridItemList[i].Precision != "")
                    {
                        // If the precision does not parse, it falls back to 1, so the values are
                        // written unscaled.
                        if (!double.TryParse(paramDs.DataGridItemList[i].Precision, out precision))
                        {
                            precision = 1;
                        }

                        // A non-numeric Min, Max, Value or InitValue throws here. The exception
                        // passes to the caller, which reports the save as failed.
                        prev_value = double.Parse(paramDs.DataGridItemList[i].MinValue) / precision;
                        // Example: MinValue "1000" with Precision "100" writes min_value="10"; all
                        // four stored strings are divided by the precision before writing.
                        minValue = prev_value.ToString();

                        prev_value = double.Parse(paramDs.DataGridItemList[i].MaxValue) / precision;
                        maxValue = prev_value.ToString();
                        prev_value = double.Parse(paramDs.DataGridItemList[i].Value) / precision;
                        value = prev_value.ToString();
                        prev_value = double.Parse(paramDs.DataGridItemList[i].InitValue) / precision;
                        initValue = prev_value.ToString();

                    }
                    else if (paramDs.DataGridItemList[i].Candidate != "" && paramDs.DataGridItemList[i].CandidateValue != "")//候補値ならば
                    {
                        // Candidate rows keep min and max as they are stored but write OrgValue
                        // and OrgInitValue instead of Value and InitValue.
                        minValue = paramDs.DataGridItemList[i].MinValue;
                        maxValue = paramDs.DataGridItemList[i].MaxValue;
                        value = paramDs.DataGridItemList[i].OrgValue.ToString();
                        initValue = paramDs.DataGridItemList[i].OrgInitValue.ToString();
                    }
                    else//ローならば
                    {
                        minValue = paramDs.DataGridItemList[i].MinValue;
                        maxValue = paramDs.DataGridItemList[i].MaxValue;
                        value = paramDs.DataGridItemList[i].Value;
                        initValue = paramDs.DataGridItemList[i].InitValue;

                        // Hex rows drop trailing H characters, so "1AH" is written as "1A"; min
                        // and max are not trimmed.
                        if (paramDs.DataGridItemList[i].ValueType == "hex")
                        {
                            value = value.TrimEnd('H');
                            initValue = initValue.TrimEnd('H');
                        }

                    }

                    // Each row becomes one self-closing parameter element on a single line. Only
                    // candidate, value, name and init_value pass through
                    // XmlDocuments.ReplaceXmlString; the other attributes are concatenated as they
                    // are, and index_no is appended only when present.
                    sw.WriteLine(tabIndex + "<parameter "
                        + "parameter_no" + "=\"" + paramDs.DataGridItemList[i].ParameterNo
                        + "\" device_no" + "=\"" + paramDs.DataGridItemList[i].DeviceNo
                        + "\" unit" + "=\"" + paramDs.DataGridItemList[i].Unit
                        + "\" ref_unit" + "=\"" + paramDs.DataGridItemList[i].RefUnit
                        + "\" precision" + "=\"" + paramDs.DataGridItemList[i].Precision
                        + "\" ref_precision" + "=\"" + paramDs.DataGridItemList[i].RefPrecision
                        + "\" min_value" + "=\"" + minValue
                        + "\" max_value" + "=\"" + maxValue
                        + "\" candidate" + "=\"" + XmlDocuments.ReplaceXmlString(paramDs.DataGridItemList[i].Candidate)
                        + "\" value" + "=\"" + XmlDocuments.ReplaceXmlString(value)
                        + "\" name" + "=\"" + XmlDocuments.ReplaceXmlString(paramDs.DataGridItemList[i].Name)
                        + "\" init_value" + "=\"" + XmlDocuments.ReplaceXmlString(initValue)
                        + "\" hidden" + "=\"" + paramDs.DataGridItemList[i].Hidden
                        + "\" editable" + "=\"" + paramDs.DataGridItemList[i].Editable
                        + "\" group" + "=\"" + paramDs.DataGridItemList[i].GroupAttr
                        + "\" reflection" + "=\"" + paramDs.DataGridItemList[i].Reflection.ToString()
                        + "\" value_type" + "=\"" + paramDs.DataGridItemList[i].ValueType
                        + "\" candidate_value" + "=\"" + paramDs.DataGridItemList[i].CandidateValue
                        + "\" signal_type" + "=\"" + paramDs.DataGridItemList[i].SignalType
                        + "\" signal_logic_boundary" + "=\"" + paramDs.DataGridItemList[i].SignalLogicBoundary.ToString()
                        + "\" start_pos" + "=\"" + paramDs.DataGridItemList[i].StartPos.ToString()
                        + "\" end_pos" + "=\"" + paramDs.DataGridItemList[i].EndPos.ToString()
                        + "\" " + GetIndexNoForSave(paramDs.DataGridItemList[i].IndexNo)
                        + "/>");

                    i++;
                }
            }
            catch (ArgumentNullException)
            {
                //デバイスからのパラメータが取得できていない場合はここに入る
                throw;
            }
            catch
            {
                //デバイス切断時など
                throw;
            }
        }

        /// <summary>
        /// 出力データに index_no を含めるための文字列を取得する。
        /// </summary>
        /// <param name="indexNo">index_no</param>
        /// <returns>index_no を含める時は "index_no="indexNo""、含めない時は string.Empty</returns>
        private static string GetIndexNoForSave(string indexNo)
        {
            string result = string.Empty;

            // A null or empty index number gives an empty string, so the index_no attribute is
            // left out of the element entirely.
            if (!string.IsNullOrEmpty(indexNo))
            {
                // The attribute text is built from FOMAT_PARAMETER_ATTR, with INDEX_NO as the
                // attribute name and indexNo as its value.
                result = string.Format(FOMAT_PARAMETER_ATTR, INDEX_NO, indexNo);
            }

            return result;
        }
        #endregion
        #region プライベートメソッド

        /// <summary>
        /// リアルタイムデバッグのパラメータを受け取るメソッド。
        /// </summary>
        private void ReadParams()
        {
            // A new dictionary replaces the previous one before any read. If a read fails partway,
            // the field holds only the entries read so far.
            temprecievedDataList = new Dictionary<string, int>();
            int[] tempdata = new int[15];
            try
            {
                // Reads in blocks of 15. i runs 0, 15, …, 990, giving 67 blocks and 1005 values,
                // with keys R0 through R2008.
                for (int i = 0; i < 999; i += 15)
                {
                    // The RAM address is twice the index plus EEPROM_TO_RAM_OFFSET, which matches
                    // the key numbering, also twice the index.
                    usb.ReadLongData(Usb.DeviceTypes.RAM, i * 2 + EEPROM_TO_RAM_OFFSET, 15, tempdata);

                    for (int j = 0; j < tempdata.Length; j++)
                    {
                        string key = ("R" + ((i + j) * 2));
                        int value = tempdata[j];
                        // Dictionary.Add throws on a duplicate key, but keys here are distinct
                        // because each value of i + j occurs once.
                        temprecievedDataList.Add(key, value);
                    }
                }
                FBFilterSettingSelection = usb.ReadWordData(Usb.DeviceTypes.RAM, FBselectNum);
                // ParaReceive becomes true only after every block and the filter-selection word
                // are read; any exception sets it to false.
                ParaReceive = true;
            }
            catch
            {
                ParaReceive = false;
            }
        }

        /// <summary>
        /// リニア仕様、ロータリ仕様の接続によってGUIの文字を切り替えるメソッド
        /// </summary>
        /// <param name="unit">ResoucesFileから受け取る(mm/deg)</param>
        private void UnitSet(string unit)
        {
            // Example: unit "mm" sets the labels to "mm" and "mm/s".
            UnitConvertdegmm = unit;
            UnitConvertdegmmsec = unit + "/s";
        }

        /// <summary>
        /// 自動循環中で
        /// 停止処理をするときと再開処理をするとき
        /// </summary>
        private void OscPause()
        {
            // Nothing happens until a measurement list exists.
            if (MeasuringDataList == null)
            {
                return;
            }

            // A null pause list means not paused. This branch takes a snapshot and switches the
            // button to resume; the else branch discards the snapshot and switches back to pause.
            if (MeasuringDataListPause == null)
            {
                PauseResume = SMT_RESUME;
                MeasuringDataListPause = new MultiDeltaDataList();
                for (int i = 0; i < 3; i++)
                {
                    MeasuringDataListPause.Add(new MultiDeltaData());
                }
                // Copies the Y values of the first three channels point by point. The point count
                // comes from channel 0 and is used for all three channels.
                for (int i = 0; i < MeasuringDataList[0].Count; i++)
                {
                    for (int j = 0; j < 3; j++)
                    {
                        MeasuringDataListPause[j].Add(MeasuringDataList[j][i].Y, false);
                    }

                }
                // The current trim window indices and the trim count are saved together with the
                // snapshot.
                pausestartindex = startindexpublic;
                pauseendindex = endindexpublic;
                pausetrimcount = trimcount;
            }
            else
            {
                PauseResume = SMT_PAUSE;
                MeasuringDataListPause = null;
                // Leaving pause resets the saved window indices to -1.
                pausestartindex = -1;
                pauseendindex = -1;
                // If measuring has already ended by the time pause is released, a position redraw
                // is requested and the pause button is disabled.
                if (IsMeasuring == false)
                {
                    OscPosDrawRequest = true;
                    PositionSet = true;
                    PauseResumeEnable = false;
                }
            }
        }

        /// <summary>
        /// 通信処理 1 - 1000 ms 周期に実行される
        /// </summary>
        public void VMTimerEvent()
        {
            // Status 表示の更新
            Update_Status();

            //オシロスコープ機能
            if (buttonselect == 1)
            {
                //oscの通信を常時行うために取得する範囲を通信している端艇の容量から制限
                int selectdatacount = graphDataQueue_.DataCount;
                // Both queues are drained by the smaller of their two counts, so the measurement
                // and I/O lists grow by the same number of samples each tick; any surplus stays
                // queued for the next tick.
                int selectIOdatacount = graphIODataQueue_.DataCount;

                if (selectdatacount > selectIOdatacount)
                {
                    selectdatacount = selectIOdatacount;
                }

                //自動循環を止めた時、オシロに何もデータがたまってない時は何もしない
                if (selectdatacount == 0)
                {
                    // With no new samples, the sequence check, trimming and USB-closed check below
                    // are skipped for this tick.
                    return;
                }
                // Any exception while draining is swallowed, so a partly drained tick still goes
                // on to Checkseq and TrimmingData.
                try
                {
                    {
                        double[] data;
                        for (int i = 0; i < selectdatacount; i++)
                        {
                            // Each dequeued item holds one value per channel, and channel j is
                            // appended to MeasuringDataList[j].
                            data = graphDataQueue_.Dequeue().ChannelDataList;
                            for (int j = 0; j < data.Length; j++)
                            {
                                MeasuringDataList[j].Add(data[j], false);
                            }
                        }
                    }
                    {
                        double[] data;
                        for (int i = 0; i < selectdatacount; i++)
                        {
                            data = graphIODataQueue_.Dequeue().ChannelDataList;
                            for (int j = 0; j < data.Length; j++)
                            {
                                MeasuringIODataList[j].Add(data[j], false);
                            }
                        }
                    }
                }
                catch
                {
                }

                Checkseq();
                TrimmingData();
                // A closed USB link ends oscilloscope mode: buttonselect becomes -1, flags and
                // measurement status are reset, and settings and the tab switch are enabled again.
                if (!usb.IsOpen)
                {
                    buttonselect = -1;
                    Flagreset();
                    MeasurementStatusToOff();
                    SettingEnable = true;
                    SwitchBoxTabEnabled = true;
                }

            }

            //ZSTの進捗
            if (ProgressVisibility == Visibility.Visible)
            {
                // While the progress bar is visible, ProgressValue is assigned to itself each
                // tick, which runs its setter again.
                ProgressValue = ProgressValue;
            }

        }

        /// <summary>
        /// Usbの状態を更新するメソッド
        /// </summary>
        private void Update_Status()
        {
            try
            {
                // Only an open link reaches the return at the end of this branch. A closed link,
                // or any exception in this block, falls through to the reset section after the
                // catch.
                if (usb.IsOpen)
                {
                    //usb通信開始で、AOM通信の可/不可 の判定を行い、通信不可ならTestRunモード不可能とする
                    if (!isPrevUsbOpen_)
                    {
                        // This block runs once per connection, on the first tick after the link
                        // opens, because isPrevUsbOpen_ is set true at the end of this branch and
                        // false in the reset section.
                        Usb.NetworkModes netData;
                        //共通オブジェクトにあるTabSwitchのRadioButtonをチェックする処理
                        if (usb.IsFunctionRestrictionVPH(out netData))
                        {
                            // In Remote network mode, the normal tab is first switched through
                            // TabSwitch, then the test-run radio and the switch box are disabled;
                            // every other outcome enables them.
                            if (Usb.NetworkModes.Remote == netData)
                            {
                                if (TabIndex == (int)TestrunOScFFTTabIndex.NormalTabIndex)
                                {
                                    RadioTabSwitchChecked = true;
                                    TabSwitch();
                                }
                                Communicatioflag = true;
                                RadioTestrunEnable = false;
                                SwitchBoxEnabled = false;
                            }
                            else
                            {
                                Communicatioflag = false;
                                RadioTestrunEnable = true;
                                SwitchBoxEnabled = true;
                            }
                        }
                        else
                        {
                            Communicatioflag = false;
                            RadioTestrunEnable = true;
                            SwitchBoxEnabled = true;
                        }

                        //リモート実行時に自動判別してオシロスコープ, FFT , Ch設定,Radio Button Tab切り替えなどを行わせる為の処理
                        int denominator = usb.ReadLongData(Usb.DeviceTypes.RAM, 0x14CC);
                        int numerator = usb.ReadLongData(Usb.DeviceTypes.RAM, 0x14CE);
                        int connectuni = usb.ReadLongData(Usb.DeviceTypes.RAM, 0x14D0);
                        double maxSpeed;
                        // When connectuni is zero, maxSpeed comes from a separate RAM read;
                        // otherwise connectuni itself is the value.
                        if (connectuni == 0)
                        {
                            maxSpeed = usb.ReadLongData(Usb.DeviceTypes.RAM, 0x1402);
                        }
                        else
                        {
                            maxSpeed = connectuni;
                        }

                        //PNLアドレス追記
                        if (MotorType == "LINER")
                        {
                            int pnlcount = usb.ReadLongData(Usb.DeviceTypes.RAM, 0x13AA);
                            // Conversion factor from input values to displayed mm or deg, scaled
                            // by the gear ratio numerator/denominator. For the linear type,
                            // pnlcount / 1000.0 keeps the fractional part.
                            convert = pnlcount / 1000.0 / maxSpeed * numerator / denominator;

                        }else
                        {
                            // Rotary factor: 360 divided by maxSpeed, times the gear ratio. It is
                            // evaluated left to right in double, so numerator/denominator is not
                            // cut by integer division. Example: maxSpeed 3600, numerator 1,
                            // denominator 2 gives 0.05.
                            convert = 360.0 / maxSpeed * numerator / denominator;
                        }
                        // Oscilloscope conditions are rebuilt only when a base connection object
                        // is present.
                        if (base.Connection != null)
                        {
                            OscConditionIni();
                        }

                        // With no measurement yet, both the oscilloscope and FFT views are flagged
                        // to clear; UpdateFFTData reads fftclear.
                        if (MeasuringDataList == null)
                        {
                            oscclear = true;
                            fftclear = true;
                        }
                        AutoCheckEnabled = true;
                        usb.UpdateSelfDiagnosisMode();
                        // While the device reports any self-diagnosis mode other than NotExecude,
                        // the switch box and its start control stay disabled.
                        if (usb.SelfDiagnosisMode != ZalroRo.Application.Usb.Usb.SelfDiagnosisModes.NotExecude)
                        {
                            SwitchBoxEnabled = false;
                            SwitchBoxStartEnabled = false;
                        }
                        else
                        {
                            SwitchBoxEnabled = true;
                            SwitchBoxStartEnabled = true;
                        }
                        //トルク指令乗算を自動判別で取得してマルチチャンネルにデータを反映する
                        usb.WriteLongData(Usb.DeviceTypes.Status, TuningLvDevicenum, FB_FILTER_RECIEVED_INTERVAL + 4 * RealTimeGainSelectIndex);
                        ReadRAMdata();
                        // FBselect is assigned to itself after the RAM data is read, which runs
                        // its setter again with the new data.
                        FBselect = FBselect;
                        UpdateRTD_ListView();

                    }

                    // Runs on every open tick: the four input strings are converted to mm or deg
                    // text through convert, and inputs that do not parse become empty text.
                    StartPositiondeg = InputdataConvertDeg(StartPosition);
                    StartMoveSpeeddeg = InputdataConvertDeg(StartMoveSpeed);
                    MoveValuedeg = InputdataConvertDeg(MoveValue);
                    SpeedValuedeg = InputdataConvertDeg(SpeedValue);

                    // A non-empty abnormal caption overrides the buttons and status text, and the
                    // measurement stop is checked unless AlmIgnoreflag is set.
                    string Abnormal = AbnormalStopCaption();
                    if (Abnormal != "")
                    {
                        LeftButton = START;
                        RightButton = CLOSE;
                        AutoStartStopContent = START;
                        StatusText = Abnormal;
                        if (AlmIgnoreflag == false)
                        {
                            CheckStopMeasurement();
                        }

                    }
                    // Per-tab work: the normal tab shows the self-mode status, the channel tab
                    // refreshes the I/O lamps, and the test-run tab reads the current gain number.
                    switch (TabIndex)
                    {
                        case ((int)TestrunOScFFTTabIndex.NormalTabIndex):
                            if (Abnormal == "")
                            {
                                int Autoloopnumvalue = usb.ReadLongData(Usb.DeviceTypes.Status, 0x3D8);
                                // The status word is cast to SelfStatus; a value that matches no
                                // case leaves the buttons and text unchanged.
                                switch ((SelfStatus)usb.ReadLongData(Usb.DeviceTypes.Status, SelfModeStatusNum))
                                {
                                    case SelfStatus.NotExecute:
                                        LeftButton = START;
                                        RightButton = CLOSE;
                                        StatusText = "";
                                        break;
                                    case SelfStatus.Run:
                                        // During Run, the text shows the loop count. If Stopflag
                                        // is not CycleStop but preStopflag was, the text is left
                                        // as it was.
                                        if (Stopflag == StopMode.CycleStop)
                                        {
                                            StatusText = string.Format(CYCLE_RUNNING, Autoloopnumvalue);
                                        }
                                        else if (preStopflag != StopMode.CycleStop)
                                        {

                                            StatusText = string.Format(RUNNING, Autoloopnumvalue);
                                        }
                                        break;
                                    case SelfStatus.Stop:
                                    case SelfStatus.MidwayStop:

                                        // Both Stop and MidwayStop pick the stopped text from
                                        // Stopflag and then call CheckStopMeasurement.
                                        LeftButton = START;
                                        RightButton = CLOSE;
                                        //自動循環の状態か、输中断モードかを判定
                                        if (Stopflag == StopMode.CycleStop)
                                        {
                                            StatusText = string.Format(CYCLE_STOPPED, Autoloopnumvalue);
                                        }
                                        else if (Stopflag == StopMode.ForceStop)
                                        {
                                            StatusText = string.Format(FORCE_STOPPED, Autoloopnumvalue);
                                        }
                                        else
                                        {
                                            StatusText = string.Format(STOP, Autoloopnumvalue);
                                        }

                                        CheckStopMeasurement();

                                        break;
                                }
                            }
                            break;
                        case ((int)TestrunOScFFTTabIndex.ChannelTabIndex):
                            #region 入出力信号の読みだし処理
                            //入力信号と出力信号のロムの読み出し
                            for (int i = 0; i < ReadDataList.Count; i++)
                            {
                                // RAMDEBUG entries are read as 32 bits. Bit j sets the first
                                // IS_List entry whose In_Bit value equals j; bits with no match
                                // are ignored.
                                if (ReadDataList[i].Type == Usb.DeviceTypes.RAMDEBUG)
                                {
                                    var Dictionary = new bool[32];
                                    usb.ReadBitData(ReadDataList[i].Type, ReadDataList[i].No, 32, Dictionary);
                                    for (int j = 0; j < Dictionary.Length; j++)
                                    {
                                        for (int k = 0; k < In_Bit.Length; k++)
                                        {
                                            if (j == In_Bit[k])
                                            {
                                                IS_List[k].Checked = Dictionary[j];
                                                break;
                                            }

                                        }

                                    }
                                }
                                else
                                {
                                    // Other entries are read as a long word. For each Out_Address
                                    // equal to the entry's Device, bit Out_Bit[j] chooses On_Color
                                    // or Off_Color; for example, Out_Bit 3 with Data 0x08 gives
                                    // On_Color.
                                    ReadDataList[i].Data = usb.ReadLongData(ReadDataList[i].Type, ReadDataList[i].No);
                                    for (int j = 0; j < Out_Address.Length; j++)
                                    {
                                        if (ReadDataList[i].Device == Out_Address[j])
                                        {
                                            if ((ReadDataList[i].Data & (1 << Out_Bit[j])) != 0)
                                            {
                                                Out_color[j] = On_Color;
                                            }
                                            else
                                            {
                                                Out_color[j] = Off_Color;
                                            }
                                        }
                                    }
                                }
                            }
                            // Out_color is changed in place, so the change notification is raised
                            // explicitly for the whole array property.
                            RaisePropertyChanged(() => Out_color);
                            UpdateIS_ID();
                            #endregion


                            // On the channel tab, the status text is cleared only when there is no
                            // abnormal caption.
                            if (Abnormal == "")
                            {
                                StatusText = "";
                            }
                            break;
                        case ((int)TestrunOScFFTTabIndex.TestrunTabIndex):
                            CurrentGainNumber = usb.ReadLongData(Usb.DeviceTypes.Status, 214).ToString();
                            break;
                    }

                    // Marks the link as seen open, so the one-time setup above is skipped on later
                    // ticks.
                    isPrevUsbOpen_ = true;
                    return;
                }
            }
            catch
            {
            }

            // Reset path for a closed link or a caught exception: it clears the status, input
            // checks and output lamps, restores the buttons, and unchecks auto loop and auto ZST.
            StatusText = USB_CLOSE;
            Stopflag = StopMode.Nothing;
            SynchroChecked = false;
            for (int i = 0; i < In_Bit.Length; i++)
            {
                IS_List[i].Checked = false;
            }

            for (int i = 0; i < Out_color.Length; i++)
            {
                Out_color[i] = Off_Color;
            }
            RaisePropertyChanged(() => Out_color);
            UpdateIS_ID();

            LeftButton = START;
            RightButton = CLOSE;
            AutoStartStopContent = START;
            SettingEnable = true;

            // Clearing this flag makes the one-time setup run again on the next tick that finds
            // the link open.
            isPrevUsbOpen_ = false;

            AutoloopChecked = false;
            AutoZSTChecked = false;
            // If auto ZST was active, AutoZST is called once more, after AutoZSTChecked has
            // already been set to false.
            if (autoZSTflag == true)
            {
                AutoZST();
            }
            AutoCheckEnabled = false;

            SwitchBoxTabEnabled = true;
            SwitchboxWatchEnable = true;
        }

        /// <summary>
        /// 入力値*換算係数
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        private string InputdataConvertDeg(string input)
        {
            double iv;
            // Example: input "100" with convert 0.05 gives 5, formatted with F2; input that does
            // not parse returns an empty string.
            if (double.TryParse(input, out iv))
            {
                return (convert * iv).ToString(F2);
            }
            return "";
        }

        /// <summary>
        /// TabIndex変化時オシロスコープ表示データの初期化処理
        /// 仕様の変更からプロパティが外部から呼び出すことはないため、プライベートメソッドに移行する
        /// </summary>
        private void OscConditionIni()
        {
            // A fresh condition item is built on every call. ChannelList is cleared here and
            // indexed at 1 only after Initialize(OscData), so that order must be kept.
            condition_ = new MeasurementConditionViewItem();

            // 測定装置情報ビューアイテム
            condition_.ChannelList.Clear();
            condition_.ConnectingDevice = base.Connection;
            condition_.UnitProvider = ProvideCommonUnit();
            condition_.MaxSpeed = RecieveMaxSpeed();
            condition_.MaxSpeedRPM = RecieveMaxSpeedRPM();
            condition_.RatedTorque = RecieveRatedTorque();
            condition_.egear = RecieveEgearRatio();

            condition_.Initialize(OscData);

            int MaxCurrent = usb.ReadLongData(Usb.DeviceTypes.RAM, MaxCurrentRAMNum);
            // Channel 1's display maximum is the max current read from RAM, formatted with F1.
            condition_.ChannelList[1].MeasuringTarget.DisplayMaxValueText = MaxCurrent.ToString(F1);


            // 測定の読み出した設定条件
            MeasurementCondition cond = OscData.Condition;


            // 測定情報の更新。
            InitializeMeasurementCondition(cond, condition_);

            // DataResolution and MaxSpeed are set only while no measurement list exists, so a
            // running measurement keeps its scale.
            if (MeasuringDataList == null)
            {
                DataResolution = Measurement.DataResolution.Value * TrqlevelMIN;
                MaxSpeed = condition_.MaxSpeed;
            }
        }

        /// <summary>
        /// Osc波形表示
        /// </summary>
        /// <returns></returns>
        public double[] UpdateChartData(Series[] series)
        {

            int pointcount;

            // The series array is refilled with four new line series, and series[1] uses the
            // secondary Y axis, so the array needs at least four slots.
            pointcount = PosDataList.Count;

            //データ追加用オブジェクト
            for (int k = 0; k < series.Length; k++)
            {
                series[k] = new Series();
                series[k].ChartType = SeriesChartType.Line;
                series[k].MarkerStyle = MarkerStyle.Diamond;
                series[k].MarkerSize = 8;

            }
            series[1].YAxisType = AxisType.Secondary;

            //データ
            double newMaxRot = double.MinValue;
            double newMinRot = double.MaxValue;
            double newMaxChat = double.MinValue;
            double newMaxPtrq = double.MinValue;
            double newMinPtrq = double.MaxValue;
            double newY;

            //何個分のデータか確認
            int i = 0;
            double count = 1;
            //データを見ていくポジション
            if (pointcount < 10)
            {
                // At most the last 10 entries of PosDataList are plotted. Example: 25 entries
                // start at index 15, plot X values 16 to 25, and return count 16, the first X
                // value.
                i = 0;
                count = 1;
            }
            else
            {
                i = pointcount - 10;
                count = i + 1;
            }

            for (; i < pointcount; i++)
            {
                // Each value is parsed from a string with double.Parse, so a non-numeric entry
                // throws out of this method.
                newY = double.Parse(PosDataList[i].Time);
                series[0].Points.AddXY(i + 1, newY);

                if (newMaxRot < newY)
                {
                    newMaxRot = newY;
                }
                if (newMinRot > newY)
                {
                    newMinRot = newY;
                }

                newY = double.Parse(PosDataList[i].Chat);
                series[1].Points.AddXY(i + 1, newY);

                if (newMaxChat < newY)
                {
                    newMaxChat = newY;
                }

                // Ptrq and Mtrq are plotted as absolute values and share one max/min pair.
                newY = Math.Abs(double.Parse(PosDataList[i].Ptrq));
                series[2].Points.AddXY(i + 1, newY);

                // トルクの最大値
                if (newMaxPtrq < newY)
                {
                    newMaxPtrq = newY;
                }
                // トルクの最小値
                if (newMinPtrq > newY)
                {
                    newMinPtrq = newY;
                }

                newY = Math.Abs(double.Parse(PosDataList[i].Mtrq));
                series[3].Points.AddXY(i + 1, newY);

                // トルクの最大値
                if (newMaxPtrq < newY)
                {
                    newMaxPtrq = newY;
                }
                // トルクの最小値
                if (newMinPtrq > newY)
                {
                    newMinPtrq = newY;
                }
            }


            // The Chat maximum has a floor of 1 and is otherwise raised by 10%; for example, 5
            // becomes 5.5. An empty list also gives 1.
            if (newMaxChat < 1)
            {
                newMaxChat = 1;
            }
            else
            {
                newMaxChat *= 1.1;
            }



            // Return order: Time max and min, scaled Chat max, torque max and min, and the first X
            // value. With an empty PosDataList, the Time and torque bounds stay at double.MinValue
            // and double.MaxValue.
            return new double[] { newMaxRot, newMinRot, newMaxChat, newMaxPtrq, newMinPtrq, count };
        }
        /// <summary>
        /// CHartFFT共振点表示画面
        /// </summary>
        /// <param name="series"></param>
        /// <param name="premax"></param>
        /// <returns></returns>
        public double[] UpdateFFTData(Series[] series, double premax)
        {
            int ret = 1;


            series[0] = new Series();
            series[0].ChartType = SeriesChartType.FastLine;
            series[0].Color = Color.FromArgb(160, Color.Red);
            series[1] = new Series();
            series[1].ChartType = SeriesChartType.FastLine;
            series[1].Color = Color.FromArgb(160, Color.Brown);


            // length is the smallest power of two not below fftdata; for example, fftdata 1000
            // gives 1024. data_magnitude is later reused as length / 2.
            int length = 1;
            int data_magnitude = 0;
            while (fftdata > length)
            {
                length *= 2;
                data_magnitude++;
            }



            // Frequency step per bin is 1 / (length × DataResolution); for example, length 1024
            // with resolution 0.0001 gives about 9.77 Hz.
            double fLink = 1.0 / length / DataResolution;
            double[,] chlLink;
            int i, j;
            int[] buffer;
            double[] outputDatsLinear;
            int iStart, iEnd;
            double Hz;
            double max;
            // A pending clear resets the resonance data and candidate texts, then returns one
            // origin point with Y max 0.01 and X max length/2 × fLink. fftclear itself is not
            // reset here.
            if (fftclear == true)
            {
                ResonanceClear();
                for (i = 0; i < ResonanceCandidate.Length; i++)
                {
                    ResonanceCandidate[i] = NO_DATA;
                    ResonanceTrqCandidate[i] = NO_DATA;
                }
                UpdateResonance();
                series[0].Points.AddXY(0, 0);
                return new double[] { 0.01, (length / 2) * fLink };

            }

            // 本当は本体側から受け取りたい値
            // MPX の トルク Gain = 0.1250038148136845 A / 10 V
            const double TorqueGain = 0.1250038148136845 ;
            // MaxVolt is 4096 divided by the square root of two and is passed to the converter as
            // its third argument.
            const double MaxVolt = 4096 / 1.4142135623730950488016887242097;

            // オシロのトルク電圧の倍率を求める chlLink[0, 0] * 10(V)/trq_level が 本当のトルクの電圧に戻す為の換算比になる
            chlLink = new double[1, 2] 
            { 
                { TorqueGain * (double)ChannelList[1].MeasuringTarget.DeviceValue / 10.0, MaxVolt }, 
            };
            // chlLink[0,0] scales channel 1 samples by TorqueGain times the channel's DeviceValue,
            // divided by 10.
            j = 0;
            buffer = new int[length];
            outputDatsLinear = new double[1];
            // The last fftdata samples of channel 1 are scaled and truncated to int. Slots from
            // fftdata to length − 1 stay zero; for example, 1000 samples in a 1024 buffer leave 24
            // zeros.
            iStart = MeasuringDataList[0].Count - fftdata;
            iEnd = MeasuringDataList[0].Count - 1;
            for (i = iStart; i <= iEnd; i++)
            {
                buffer[j] = (int)(((double)MeasuringDataList[1].GetMeasureData(i)) * chlLink[0, 0]);
                j++;
            }


            // A Hanning-window converter sized length/2 writes the linear spectrum into
            // outputDatsLinear and is disposed right after.
            FrequencySpectrumDataConverter transcrp = FrequencySpectrumDataConverter.CreateInstance(FftWindowTypes.FftWindowHanning, length / 2, chlLink[0, 1]);
            transcrp.ToLinearGraphData(buffer, ref outputDatsLinear);
            transcrp.Dispose();

            // Linear に交換済の信号を オシロスコープ画面にあわせた Linear なデータリストを作成する
            if (PeakDatasLinear == null && IsMeasuring == true)
            {
                // Peak hold: the first spectrum computed while measuring seeds PeakDatasLinear,
                // and later calls keep the larger value in each bin.
                PeakDatasLinear = new double[outputDatsLinear.Length];
                for (int i2 = 0; i2 < PeakDatasLinear.Length; i2++)
                {
                    PeakDatasLinear[i2] = outputDatsLinear[i2];

                }
            }
            else if (PeakDatasLinear != null)
            {
                for (int i2 = 0; i2 < PeakDatasLinear.Length; i2++)
                {
                    if (PeakDatasLinear[i2] < outputDatsLinear[i2])
                    {
                        PeakDatasLinear[i2] = outputDatsLinear[i2];

                    }

                }
            }


            // Only the first length/2 bins are plotted and searched.
            data_magnitude = length / 2;
            max = double.MinValue;
            for (i = 0; i < data_magnitude; i++)
            {
                //横軸：周波数 Hz
                Hz = i * fLink;
                series[0].Points.AddXY(Hz, outputDatsLinear[i]);


            }

            if (PeakDatasLinear != null)
            {
                // Once a peak spectrum exists, the maximum and resonance search below uses the
                // peak-held data instead of the current spectrum.
                outputDatsLinear = PeakDatasLinear;
                for (int i2 = 0; i2 < data_magnitude; i2++)
                {
                    //横軸：周波数 Hz
                    Hz = i2 * fLink;
                    series[1].Points.AddXY(Hz, PeakDatasLinear[i2]);

                }

            }

            // fftの値をもとに最大振幅点と共振点を探す
            for (i = 0; i < data_magnitude; i++)
            {
                //横軸：周波数 Hz
                Hz = i * fLink;
                // Bins below FreqLevel are skipped for both the maximum and the resonance search.
                if (Hz < FreqLevel)
                {
                    continue;

                }
                //Fmax更新
                if (outputDatsLinear[i] > max)
                {
                    max = outputDatsLinear[i];
                }
                //共振点抽出
                if (outputDatsLinear[i] > TrqLevel && outputDatsLinear[i - 1] < outputDatsLinear[i])
                {
                    //配列の末尾の場合は比較不要
                    if (i + 1 == data_magnitude)
                    {
                        // A resonance is a bin above TrqLevel that is higher than the previous bin
                        // and higher than the next one; the last bin only needs to beat the
                        // previous one.
                        double[] c1 = { Hz, outputDatsLinear[i] };
                        Resonance.Add(c1);

                    }
                    //次の振幅より大きい
                    else if (outputDatsLinear[i] > outputDatsLinear[i + 1])
                    {

                        double[] c1 = { Hz, outputDatsLinear[i] };
                        Resonance.Add(c1);
                    }


                }
            }
            //最大値を周波数、高さにするのでY軸の最大値保存
            max += Math.Abs(max * 0.1);
            // The Y maximum gets 10% headroom and a floor of 0.01.
            if (max < 0.01)
            {
                max = 0.01;
            }

            if (Resonance.Count != 0)
            {
                //Xの最小値 FとXの最大値 Fdからなる点を消去する。より大きい振幅が存在する為 Fx > X + 50とFd xXの差が50Hz以上の場合は
                //一定の振幅が50を超えても共振点と認識する
                Resonance.Sort((double[] a, double[] b) => { return b[1].CompareTo(a[1]); });
                double Fd, Fx;
                // After sorting by amplitude, descending, each of the top eight entries removes
                // any lower entry within ±5% of its frequency, capped at ±50 Hz. Example: at 200
                // Hz the band is 190–210 Hz; at 2000 Hz it is 1950–2050 Hz.
                for (int i3 = 0; i3 < 8; i3++)
                {
                    j = i3 + 1;
                    while (j < Resonance.Count)
                    {
                        Fd = Resonance[i3][0] * 1.05;
                        Fx = Resonance[i3][0] * 0.95;
                        if (Fd > Resonance[i3][0] + 50)
                        {
                            Fd = Resonance[i3][0] + 50;
                        }
                        if (Fx < Resonance[i3][0] - 50)
                        {
                            Fx = Resonance[i3][0] - 50;
                        }
                        if (Fd > Resonance[j][0] && Fx < Resonance[j][0])
                        {
                            Resonance.RemoveAt(j);
                        }
                        else
                        {
                            j++;
                        }

                    }
                }

                // At most eight resonances remain after trimming.
                while (Resonance.Count > 8)
                {
                    Resonance.RemoveAt(8);

                }

                // The Y maximum grows to cover the tallest kept resonance, then gets 10% more
                // unless it sits at the 0.01 floor, and never drops below premax.
                foreach (double[] C2 in Resonance)
                {
                    if (C2[1] > max)
                    {
                        max = C2[1];

                    }
                }

                //max補正
                if (max != 0.01)
                {
                    max *= 1.1;
                }
                if (max < premax)
                {
                    max = premax;
                }

                for (i = 0; i < Resonance.Count; i++)
                {
                    // Each resonance adds two series after the two spectrum series: a vertical
                    // line at its frequency from 0 to max, and a horizontal bar ±TrqlevelMAX wide
                    // at its amplitude. Eight resonances need 18 slots.
                    series[ret = ret + 1] = new Series();
                    series[ret = ret + 1] = new Series();
                    series[ret - 1].ChartType = SeriesChartType.FastLine;
                    series[ret - 1].Color = Color.FromArgb(128, Colors[i]);
                    series[ret - 1].Points.AddXY(Resonance[i][0], 0);
                    series[ret - 1].Points.AddXY(Resonance[i][0], max);

                    series[ret].ChartType = SeriesChartType.FastLine;
                    series[ret].Color = Color.FromArgb(128, Colors[i]);
                    series[ret].Points.AddXY(Resonance[i][0] - TrqlevelMAX, Resonance[i][1]);
                    series[ret].Points.AddXY(Resonance[i][0] + TrqlevelMAX, Resonance[i][1]);

                    // Candidate texts show the frequency with F0 and the amplitude with F3, and
                    // each resonance's line color comes from Colors[i].
                    ResonanceCandidate[i] = Resonance[i][0].ToString(F0);
                    ResonanceTrqCandidate[i] = Resonance[i][1].ToString(F3);
                }


            }
            // Candidate slots beyond the kept resonances show NO_DATA.
            for (i = Resonance.Count; i < ResonanceCandidate.Length; i++)
            {
                ResonanceCandidate[i] = NO_DATA;
                ResonanceTrqCandidate[i] = NO_DATA;
            }
            UpdateResonance();
            if (max < premax)
            {
                max = premax;
            }

            // Returns the Y maximum and the X extent, length/2 × fLink.
            return new double[] { max, data_magnitude * fLink };
        }

        #endregion
    }
}
