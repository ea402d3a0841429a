/*
 * Reads and writes device RAM through usb for the adjustment wizard: the filter selection, a dated
 * predictive-save slot, adjustment counters and notch filter state. It also checks the wizard
 * inputs and builds the speed profile shown on the confirmation chart. GetPredictiveSaveDevice
 * picks SaveDevice, which SaveRLResult and SaveOtherResult then fill, with -1 meaning no slot;
 * SaveOtherResult reads the inputs that UpdateInputDatasToObdeLorData copied into nd.
 * SetNotchFilterInfo must run before the notch checks and clears, which index the two filter
 * arrays it builds. CalcWaveform derives acceleration and S-curve times, stores them through
 * MakeAcctime and samples the profile in CalcWaveformData, and CalcSWaveform smooths it for
 * CalcWave and Checktorque.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms.DataVisualization.Charting;
using System.Windows.Threading;
using ZalroRo.Application.Data;
using ZalroRo.Application.Usb;
using ZalroRo.Application.Windows;
using ZalroRo.DataEditingSoftware.WindowSettings;

namespace ZalroRo.DataEditingSoftware.ViewModels.ObdeLor
{
    /// <summary>
    /// 調整ウィザードウィンドウのViewModelクラス
    /// </summary>
    public partial class WizardViewModel : ViewModelBase
    {
        /// <summary>
        /// [P330]フィルタの使用状況を判定
        /// </summary>
        /// <returns>TRUE：成功　FALSE：失敗</returns>
        private bool GetTorquefilter()
        {
            // On any exception false is returned and nd.TorqueFilterSelect keeps its previous
            // value, so callers must check the result before using it.
            try
            {
                // AccessForce is passed only on this read; the write in SetTorquefilter uses the
                // overload without an access mode.
                nd.TorqueFilterSelect =
                    this.usb.ReadLongData(Usb.DeviceTypes.Ram, P330Devicenum, Usb.AccessModeCheck.AccessForce);
            }
            catch (Exception exception)
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// [P330]フィルタの使用状況を設定
        /// </summary>
        /// <returns>TRUE：成功　FALSE：失敗</returns>
        private bool SetTorquefilter(int value)
        {
            try
            {
                // value is written as given, with no range check; true only means no exception
                // came back from usb.
                this.usb.WriteLongData(Usb.DeviceTypes.Ram, P330Devicenum, value);
            }
            catch (Exception exception)
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// 保存番地の取得
        /// </summary>
        /// <returns>TRUE：成功　FALSE：失敗</returns>
        private bool GetPredictiveSaveDevice()
        {
            try
            {
                // Slots are dated by day only, and the packed date below has the same layout as
                // the top bits of the timestamp that SaveRLResult and SaveOtherResult write.
                var nowtime = DateTime.Now;
                // Day takes bits 0-4, month bits 5-8 and year the rest; e.g. month 3 and day 7
                // give 96 + 7 = 103 plus the shifted year. The stored header is year << 20, month
                // << 16, day << 11, hour << 6, minute, so shifting it right by 11 drops hour and
                // minute (at most 23 << 6 plus 59 = 1531, below 2048) and leaves exactly this
                // value.
                int nowdate = (nowtime.Year << 9) + (nowtime.Month << 5) + (nowtime.Day);
                int savedate;
                int d = PredictDevicenum;

                // Up to 20 slots, 50 addresses apart from PredictDevicenum, are scanned in order;
                // the first empty slot or the first slot stamped today wins.
                for (int i = 0; i < 20; i++)
                {
                    savedate = this.usb.ReadLongData(Usb.DeviceTypes.Ram, d + (i * 50));
                    // A zero header marks an unused slot, which becomes the save target.
                    if (savedate == 0)
                    {
                        SaveDevice = d + (i * 50);
                        break;
                    }
                    else if(savedate >> 11 == nowdate)
                    {
                        // The setUred field of today's slot tells whether RL results were already
                        // saved today; if it is non-zero RLDataNeed is set false, and the slot is
                        // reused either way.
                        savedate = this.usb.ReadLongData(Usb.DeviceTypes.Ram, d + setUred + (i * 50));
                        if(savedate != 0)
                        {
                            RLDataNeed = false;
                        }
                        SaveDevice = d + (i * 50);
                        break;
                    }
                    // Reached only when the 20th slot is neither empty nor dated today, since both
                    // matches break first; predictive data is then disabled and SaveDevice = -1
                    // tells both save methods to skip. Slots dated on other days are never chosen.
                    if (i == 19)
                    {
                        PredictiveDataEnable = false;
                        SaveDevice = -1;
                    }
                }
            }
            catch (Exception ex)
            {
                // A usb failure returns false with SaveDevice, RLDataNeed and PredictiveDataEnable
                // unchanged, since each is set only after the reads of its iteration.
                return false;
            }
            return true;
        }

        /// <summary>
        /// RL同調結果の保存
        /// </summary>
        /// <returns>TRUE：成功　FALSE：失敗</returns>
        private bool SaveRLResult()
        {
            // Address/value pairs are collected and sent with one WriteLongDatas call per device
            // type.
            List<(int, int)> datas = new List<(int, int)>();

            try
            {
                // -1 from GetPredictiveSaveDevice means no slot; the save is skipped, but the
                // PWM_Ram clearing below still runs.
                if (SaveDevice != -1)
                {
                    // RLsaveflag on the shared ObdeLorData instance decides whether the results
                    // are copied into the slot.
                    if (ObdeLorData.Instance.RLsaveflag)
                    {
                        var nowtime = DateTime.Now;
                        // Full timestamp: year << 20, month << 16, day << 11, hour << 6,
                        // minute. Minute uses bits 0-5 and hour starts at bit 6. The date part
                        // sits above bit 11, which is what GetPredictiveSaveDevice compares
                        // against.
                        int savedate = (nowtime.Year << 20) + (nowtime.Month << 16) + (nowtime.Day << 11) + (nowtime.Hour << 6) + nowtime.Minute;
                        // The header is rewritten with the current time even if the slot already
                        // held today's date.
                        datas.Add((SaveDevice, savedate));
                        // Values are read from PWM_Ram and stored in the slot in Ram; the offsets,
                        // including the fixed +2 and +20, must stay within the 50-address slot
                        // spacing used by GetPredictiveSaveDevice.
                        datas.Add((SaveDevice + 2, this.usb.ReadLongData(Usb.DeviceTypes.PWM_Ram, TotalTimeDevicenum)));
                        datas.Add((SaveDevice + setUred, this.usb.ReadLongData(Usb.DeviceTypes.PWM_Ram, URDevicenum)));
                        datas.Add((SaveDevice + setVred, this.usb.ReadLongData(Usb.DeviceTypes.PWM_Ram, VRDevicenum)));
                        datas.Add((SaveDevice + 20, this.usb.ReadLongData(Usb.DeviceTypes.PWM_Ram, WRDevicenum)));
                        datas.Add((SaveDevice + setUind, this.usb.ReadLongData(Usb.DeviceTypes.PWM_Ram, ULDevicenum)));
                        datas.Add((SaveDevice + setVind, this.usb.ReadLongData(Usb.DeviceTypes.PWM_Ram, VLDevicenum)));
                        datas.Add((SaveDevice + setWind, this.usb.ReadLongData(Usb.DeviceTypes.PWM_Ram, WLDevicenum)));

                        // Any read failure above throws before this write, so the slot is written
                        // only when all seven values were read.
                        this.WriteLongDatas(Usb.DeviceTypes.Ram, datas);
                        // Cleared so the list can be reused for the PWM_Ram batch, which must not
                        // carry the Ram addresses.
                        datas.Clear();
                    }
                }
                // Every second PWM_Ram address from URDevicenum up to but not including
                // RLEndDevicenum is zeroed, stepping by 2 like the slot offsets, whether or not a
                // save took place.
                for (int d = URDevicenum; d < RLEndDevicenum; d += 2)
                {
                    datas.Add((d, 0));
                }

                this.WriteLongDatas(Usb.DeviceTypes.PWM_Ram, datas);
            }
            catch (Exception ex)
            {
                // false covers failures in either batch; when the Ram save succeeded but the
                // clearing failed, the saved data stays.
                return false;
            }
            return true;
        }
        /// <summary>
        /// 保存データの書き込み
        /// </summary>
        private void SaveOtherResult()
        {
            // Without a slot there is nowhere to save.
            if (SaveDevice == -1)
                return;
            int savedate;
            // PredictiveSaveRequest 0 means no save, 1 saves the header and parameter block only,
            // and any other value also saves the wizard inputs and results.
            if (nd.PredictiveSaveRequest == 0)
                return;

            List<(int, int)> datas = new List<(int, int)>();
            try
            {
                var nowtime = DateTime.Now;
                // Same packed timestamp layout as SaveRLResult.
                int nowdate = (nowtime.Year << 20) + (nowtime.Month << 16) + (nowtime.Day << 11) + (nowtime.Hour << 6) + nowtime.Minute;
                savedate = this.usb.ReadLongData(Usb.DeviceTypes.Ram, SaveDevice);
                // The header is written only for an empty slot or one dated the same day,
                // comparing the bits above 11; a slot stamped on another day keeps its old header
                // while the fields below are still overwritten.
                if (savedate == 0 || nowdate >> 11 == savedate >> 11)
                {
                    datas.Add((SaveDevice, nowdate));
                }
                // The listed parameter values are read from Ram into the fixed offsets 4 to 12 and
                // setnch4 of the slot.
                datas.Add((SaveDevice + 2, this.usb.ReadLongData(Usb.DeviceTypes.PWM_Ram, TotalTimeDevicenum)));
                datas.Add((SaveDevice + 4, this.usb.ReadLongData(Usb.DeviceTypes.Ram, P231Devicenum)));
                datas.Add((SaveDevice + 6, this.usb.ReadLongData(Usb.DeviceTypes.Ram, P232Devicenum)));
                datas.Add((SaveDevice + 8, this.usb.ReadLongData(Usb.DeviceTypes.Ram, P331Devicenum)));
                datas.Add((SaveDevice + 10, this.usb.ReadLongData(Usb.DeviceTypes.Ram, P332Devicenum)));
                datas.Add((SaveDevice + 12, this.usb.ReadLongData(Usb.DeviceTypes.Ram, P333Devicenum)));
                datas.Add((SaveDevice + setnch4, this.usb.ReadLongData(Usb.DeviceTypes.Ram, P334Devicenum)));

                if (nd.PredictiveSaveRequest != 1)
                {
                    // Packs three decimal fields: the last digit of P160 times 100000,
                    // DirectionIndex times 10000 and the S level digits with the point removed.
                    // E.g. a P160 ending in 3, DirectionIndex 2 and S level "12.5" give 300000 +
                    // 20000 + 125 = 320125; the S level digits must stay below 10000 to keep the
                    // fields apart.
                    savedate = this.usb.ReadLongData(Usb.DeviceTypes.Ram, P160Devicenum) % 10 * 100000;
                    savedate += (nd.DirectionIndex * 10000) + int.Parse(nd.SLevelTextBlock.Replace(".", ""));
                    datas.Add((SaveDevice + setdirS, savedate));
                    // distanceTextBox is parsed as a whole number without removing a decimal
                    // point; any parse failure in this block jumps to the catch before the batch
                    // write, so nothing from this call is stored.
                    datas.Add((SaveDevice + 30, int.Parse(nd.distanceTextBox)));
                    // Move time from bit 14 up and settling time in the low bits, both
                    // with decimal points removed. Settling time must stay below 1 << 14 or
                    // it overlaps the move time.
                    savedate = int.Parse(nd.movetimeTextBox.Replace(".", ""))<<14;
                    savedate += int.Parse(nd.settlingtime.Replace(".", ""));
                    datas.Add((SaveDevice + setTStm, savedate));
                    datas.Add((SaveDevice + setstop, int.Parse(nd.stoptimeTextBox.Replace(".", ""))));
                    datas.Add((SaveDevice + setmspd, int.Parse(nd.speedTextBox.Replace(".", ""))));
                    // DeviationRangeTextBlock is also parsed as written, like the distance.
                    datas.Add((SaveDevice + setinps, int.Parse(nd.DeviationRangeTextBlock)));
                    // Positioning time goes from bit 14 up and deviation chattering into the low
                    // bits, the same layout as move and settling time.
                    savedate = int.Parse(nd.PositioningTimeTextBlock.Replace(".", ""))<<14;
                    savedate += int.Parse(nd.DeviationChatteringTextBlock.Replace(".", ""));
                    datas.Add((SaveDevice + setrslt, savedate));
                    // C030 plus C031 times 1000 share one value, so C030 must stay below 1000 to
                    // be read back apart.
                    datas.Add((SaveDevice + settmp1, (this.usb.ReadLongData(Usb.DeviceTypes.PWM_Ram, C030Devicenum) + (this.usb.ReadLongData(Usb.DeviceTypes.PWM_Ram, C031Devicenum) * 1000))));
                }

                // Written in one batch only after every read and parse above has succeeded.
                this.WriteLongDatas(Usb.DeviceTypes.Ram, datas);
            }
            catch (Exception ex)
            {
            }
        }
        /// <summary>
        /// 調整回数の記録
        /// </summary>
        private void UpdateAdjustCount()
        {
            int count;

            // Each counted mode has its own word counter in Ram from 0x1D60 to 0x1D65, read,
            // incremented and written back; the prefix ++ makes the new value the one written.
            // FrequencyResponse and Positioning are not counted.
            switch (SelectedMode)
            {
                case WizardViewModel.tuneselect.AllAdjust:
                    count = this.usb.ReadWordData(Usb.DeviceTypes.Ram, 0x1D60);
                    this.usb.WriteWordData(Usb.DeviceTypes.Ram, 0x1D60, ++count);
                    break;
                case WizardViewModel.tuneselect.InitSetting:
                    count = this.usb.ReadWordData(Usb.DeviceTypes.Ram, 0x1D61);
                    this.usb.WriteWordData(Usb.DeviceTypes.Ram, 0x1D61, ++count);
                    break;
                case WizardViewModel.tuneselect.Data:
                    count = this.usb.ReadWordData(Usb.DeviceTypes.Ram, 0x1D62);
                    this.usb.WriteWordData(Usb.DeviceTypes.Ram, 0x1D62, ++count);
                    break;
                case WizardViewModel.tuneselect.Sweep_FrequencyResponse:
                    count = this.usb.ReadWordData(Usb.DeviceTypes.Ram, 0x1D63);
                    this.usb.WriteWordData(Usb.DeviceTypes.Ram, 0x1D63, ++count);
                    break;
                case WizardViewModel.tuneselect.ObdeLor:
                    // 7524 decimal is 0x1D64, which keeps the ObdeLor counter in sequence with its
                    // neighbours.
                    count = this.usb.ReadWordData(Usb.DeviceTypes.Ram, 7524);
                    this.usb.WriteWordData(Usb.DeviceTypes.Ram, 7524, ++count);
                    break;
                case WizardViewModel.tuneselect.ObdeLor_AI:
                    count = this.usb.ReadWordData(Usb.DeviceTypes.Ram, 0x1D65);
                    this.usb.WriteWordData(Usb.DeviceTypes.Ram, 0x1D65, ++count);
                    break;
                case WizardViewModel.tuneselect.FrequencyResponse:
                case WizardViewModel.tuneselect.Positioning:
                    break;
            }
        }

        /// <summary>
        /// ノッチフィルターの情報を格納する
        /// </summary>
        private void SetNotchFilterInfo()
        {
            // 共通ノッチフィルタ
            CommonNotchFilters = new WizardViewModel.NotchFilters[CommonNotchFilterCount];
            // ゲインNoノッチフィルタ
            GainNoNotchFilters = new WizardViewModel.NotchFilters[GainNoNotchFilterCount];

            // Only indices 0 to 3 are filled, so CommonNotchFilterCount and GainNoNotchFilterCount
            // must be at least 4, and any entry beyond index 3 stays null. Index i of
            // GainNoNotchFilters is the gainNo later passed to the gain checks and clears, and all
            // eight filters are in Ram.
            for (int i = 0; i < 4; i++)
            {
                CommonNotchFilters[i] = new WizardViewModel.NotchFilters() { DeviceTypes = Usb.DeviceTypes.Ram };
                GainNoNotchFilters[i] = new WizardViewModel.NotchFilters() { DeviceTypes = Usb.DeviceTypes.Ram };
                // Pairs by index: common P331 to P334 with gain-number P236, P266, P296 and P326.
                switch (i)
                {
                    case 0:
                        // 共通ノッチフィルタ
                        CommonNotchFilters[i].ParameterNo = "P331";
                        CommonNotchFilters[i].DeviceAddress = P331Devicenum;
                        // ゲインNOノッチフィルタ
                        GainNoNotchFilters[i].ParameterNo = "P236";
                        GainNoNotchFilters[i].DeviceAddress = P236Devicenum;
                        break;
                    case 1:
                        // 共通ノッチフィルタ
                        CommonNotchFilters[i].ParameterNo = "P332";
                        CommonNotchFilters[i].DeviceAddress = P332Devicenum;
                        // ゲインNOノッチフィルタ
                        GainNoNotchFilters[i].ParameterNo = "P266";
                        GainNoNotchFilters[i].DeviceAddress = P266Devicenum;
                        break;
                    case 2:
                        // 共通ノッチフィルタ
                        CommonNotchFilters[i].ParameterNo = "P333";
                        CommonNotchFilters[i].DeviceAddress = P333Devicenum;
                        // ゲインNOノッチフィルタ
                        GainNoNotchFilters[i].ParameterNo = "P296";
                        GainNoNotchFilters[i].DeviceAddress = P296Devicenum;
                        break;
                    case 3:
                        // 共通ノッチフィルタ
                        CommonNotchFilters[i].ParameterNo = "P334";
                        CommonNotchFilters[i].DeviceAddress = P334Devicenum;
                        // ゲインNOノッチフィルタ
                        GainNoNotchFilters[i].ParameterNo = "P326";
                        GainNoNotchFilters[i].DeviceAddress = P326Devicenum;
                        break;
                }
            }
        }
        /// <summary>
        /// ノッチフィルターの使用状態を確認
        /// </summary>
        /// <param name="cnt">共通ノッチの設定値の合計値<para>4：全て使用 0：使っていない それ以外：一部使用</para></param>
        private WizardViewModel.NotchStatus CheckAllNotchUseStatus(int gainNo, out int cnt)
        {
            // Both checks run before any branch, so SetParameter is refreshed in both arrays and
            // cnt is filled even when the gain check fails.
            NiEATlog = "CheckAllNotchUseStatus_Call";
            WizardViewModel.NotchStatus retGlobalNotch = CheckNotchUseStatus(out cnt);
            WizardViewModel.NotchStatus retGainNoNotch = CheckGainNoNotchUseStatus(gainNo);
            // Common all-used or partly-used becomes AllUsingBoth or UsingBoth when the gain
            // filter is set and otherwise stays as it is, so a USBError from the gain check does
            // not show in those two cases.
            if (retGlobalNotch == WizardViewModel.NotchStatus.AllUsing)
            {
                if (retGainNoNotch == WizardViewModel.NotchStatus.Gain0Using)
                {
                    return WizardViewModel.NotchStatus.AllUsingBoth;
                }
                else
                {
                    return WizardViewModel.NotchStatus.AllUsing;
                }
            }
            else if (retGlobalNotch == WizardViewModel.NotchStatus.CommonUsing)
            {
                if (retGainNoNotch == WizardViewModel.NotchStatus.Gain0Using)
                {
                    return WizardViewModel.NotchStatus.UsingBoth;
                }
                else
                {
                    return WizardViewModel.NotchStatus.CommonUsing;
                }
            }
            else
            {
                // Gain use is tested first here, so a common USBError or Error with a non-zero
                // gain filter still returns Gain0Using.
                if (retGainNoNotch == WizardViewModel.NotchStatus.Gain0Using)
                {
                    return WizardViewModel.NotchStatus.Gain0Using;
                }
                else if (retGlobalNotch == WizardViewModel.NotchStatus.Unuse && retGainNoNotch == WizardViewModel.NotchStatus.Unuse)
                {
                    return WizardViewModel.NotchStatus.Unuse;
                }
                else if (retGlobalNotch == WizardViewModel.NotchStatus.USBError || retGainNoNotch == WizardViewModel.NotchStatus.USBError)
                {
                    return WizardViewModel.NotchStatus.USBError;
                }
                else
                {
                    // Reached for mixes such as common Unuse with an out-of-range gainNo, whose
                    // gain check returns Error.
                    return WizardViewModel.NotchStatus.Error;
                }
            }

        }
        /// <summary>
        /// 共通ノッチフィルターの使用状態を確認
        /// </summary>
        /// <param name="count">共通ノッチの設定値の合計値<para>4：全て使用 0：使っていない それ以外：一部使用</para></param>
        private WizardViewModel.NotchStatus CheckNotchUseStatus(out int count)
        {
            // len is the array length, so count ranges from 0 to len.
            int len = this.CommonNotchFilters.Length;
            count = 0;

            try
            {
                int readValue;
                for (int i = 0; i < this.CommonNotchFilters.Length; i++)
                {
                    // Each value read is kept in SetParameter, and only positive values count as
                    // in use; a negative value is stored but not counted.
                    readValue = this.usb.ReadLongData(this.CommonNotchFilters[i].DeviceTypes, this.CommonNotchFilters[i].DeviceAddress);
                    this.CommonNotchFilters[i].SetParameter = readValue;
                    if (readValue > 0)
                    {
                        count++;
                    }
                }
            }
            catch (Exception exception)
            {
                // count keeps the filters counted before the failure and reaches the caller
                // through out.
                return WizardViewModel.NotchStatus.USBError;
            }

            // E.g. values 0, 500, 0, 0 give count 1, below len 4, so CommonUsing; four positive
            // values give AllUsing.
            if (count == 0)
            {
                return WizardViewModel.NotchStatus.Unuse;
            }
            else if (count < len)
            {
                return WizardViewModel.NotchStatus.CommonUsing;
            }
            else if (count == len)
            {
                return WizardViewModel.NotchStatus.AllUsing;
            }
            else
            {
                return WizardViewModel.NotchStatus.Error;
            }
        }
        /// <summary>
        /// ゲインNoノッチフィルターの使用状態を確認
        /// </summary>
        /// <param name="gainNo">0~3</param>
        private WizardViewModel.NotchStatus CheckGainNoNotchUseStatus(int gainNo)
        {
            int readValue;

            try
            {
                // gainNo outside 0 to 3 returns Error without touching usb.
                if (0 <= gainNo && gainNo <= 3)
                {
                    readValue = this.usb.ReadLongData(this.GainNoNotchFilters[gainNo].DeviceTypes, this.GainNoNotchFilters[gainNo].DeviceAddress);
                    this.GainNoNotchFilters[gainNo].SetParameter = readValue;
                }
                else
                {
                    return WizardViewModel.NotchStatus.Error;
                }
            }
            catch (Exception ex)
            {
                return WizardViewModel.NotchStatus.USBError;
            }

            // Unlike the common check, any non-zero value, negative included, counts as in use;
            // the result is Gain0Using whatever gainNo is.
            if (readValue == 0)
            {
                return WizardViewModel.NotchStatus.Unuse;
            }
            else
            {
                return WizardViewModel.NotchStatus.Gain0Using;
            }

        }

        /// <summary>
        /// ノッチ関連のRAMを０クリア
        /// </summary>
        private bool AllNotchRAMClear(int gainNo)
        {

            try
            {
                // The gain filter is cleared first with its own write; an invalid gainNo returns
                // false before anything is written.
                if (0 <= gainNo && gainNo <= 3)
                {
                    this.usb.WriteLongData(this.GainNoNotchFilters[gainNo].DeviceTypes, this.GainNoNotchFilters[gainNo].DeviceAddress, 0);
                }
                else
                {
                    return false;
                }

                // All common filters are zeroed in one batch using the first filter's device type,
                // which matches because SetNotchFilterInfo puts every filter in Ram.
                List<(int, int)> datas = new List<(int, int)>();
                for (int i = 0; i < this.CommonNotchFilters.Length; i++)
                {
                    datas.Add((this.CommonNotchFilters[i].DeviceAddress, 0));
                }
                this.WriteLongDatas(this.CommonNotchFilters[0].DeviceTypes, datas);
            }
            catch (Exception ex)
            {
                // If the gain write succeeded and the batch failed, false is returned with the
                // gain filter already zeroed.
                return false;
            }
            return true;

        }

        /// <summary>
        /// ノッチ関連のRAMを０クリア
        /// </summary>
        private bool NotchClearbyflag()
        {

            try
            {
                // Only common filters whose nd.NotchClearflag entry is true are zeroed, so
                // NotchClearflag needs at least as many entries as CommonNotchFilters; gain
                // filters are left alone.
                List<(int, int)> datas = new List<(int, int)>();
                for (int i = 0; i < this.CommonNotchFilters.Length; i++)
                {
                    if (nd.NotchClearflag[i])
                    {
                        datas.Add((this.CommonNotchFilters[i].DeviceAddress, 0));
                    }
                }
                this.WriteLongDatas(this.CommonNotchFilters[0].DeviceTypes, datas);
            }
            catch (Exception ex)
            {
                return false;
            }
            return true;

        }

        /// <summary>
        /// MTONがオンしているときの処理
        /// </summary>
        private bool CheckMTONisON()
        {
            bool mtonflag;

            // true means stop: it is returned both when usb cannot be read and when the MTON
            // signal is on, each after showing a message; false means the signal is off.
            try
            {
                mtonflag = this.usb.IsMTONSignalOn();
            }
            catch (Exception ex)
            {
                NiEATlog = "CheckMTONisON_USB_ERROR";
                ShowTaskModalMessageUSB_Error();
                return true;
            }

            if (mtonflag)
            {
                NiEATlog = "CheckMTONisON_Error";
                ShowTaskModalMessage_OK_Hand(WIZARD_MTON_NOW);
                return true;
            }
            return false;
        }
        /// <summary>
        /// 移動時間の判定
        /// </summary>
        /// <returns>TRUE：正常　FALSE：移動時間不足</returns>
        private bool Checkmovetime()
        {
            // Parse failures are not caught here and reach the caller.
            double movetime = double.Parse(movetimeTextBox);
            double settlingtime = double.Parse(settlingtimeTextBox);
            double speed = double.Parse(speedTextBox);
            double distance = double.Parse(distanceTextBox);

            // A zero settling time is replaced by PulseSampleFreqMIN, so the check always reserves
            // at least that much settling.
            if (settlingtime == 0)
            {
                settlingtime = PulseSampleFreqMIN;
            }

            // The time left after settling, rounded to 3 places, must cover distance / speed:
            // movetime 50, settling 10, distance 100 and speed 2 give 40 < 50 and fail. Speed 0
            // with a positive distance gives infinity and fails, while distance 0 and speed 0 give
            // NaN, which compares false and passes.
            if (Math.Round((movetime - settlingtime), 3, MidpointRounding.AwayFromZero) < distance / speed)
            {
                NiEATlog = "Checkmovetime_Error";
                // firstdraw suppresses the message, but false is still returned.
                if (!firstdraw)
                {
                    ShowTaskModalMessage_OK_Hand(MESSAGE_CHECK_SETTING);
                }
                return false;
            }
            return true;
        }
        /// <summary>
        /// 必要トルクの判定
        /// </summary>
        /// <returns>TRUE：続行　FALSE：中止</returns>
        private bool Checktorque()
        {
            List<double> data;
            double resolution;
            int bufcount;

            // The profile is built and smoothed the same way CalcWave does, so the torque is
            // judged on the drawn curve.
            data = CalcWaveform(out resolution, out bufcount);
            data = CalcSWaveform(data, bufcount);

            // Starting from data[0], the loop keeps the largest rise between neighbouring samples
            // in the first half of the samples.
            double maxdiff = data[0];
            double diff;
            int halfcount;
            double ratedspeed;
            double maxtorque;

            halfcount = data.Count() / 2;
            for (int i = 1; i < halfcount; i++)
            {
                diff = data[i] - data[i - 1];
                if (maxdiff < diff)
                {
                    maxdiff = diff;
                }
            }

            // P164 is used as rated speed when non-zero, otherwise P061.
            if (ReadP164 == 0)
            {
                ratedspeed = ReadP061;
            }
            else
            {
                ratedspeed = ReadP164;
            }

            // maxdiff / resolution turns the largest per-sample rise into a rate per time unit,
            // which is divided by the rated speed and scaled by 2π, currentInertia and P163 / P162
            // before the limit check.
            double torque = maxdiff / ratedspeed / resolution * 2 * Math.PI * currentInertia * ReadP163 / ReadP162;

            maxtorque = pMaxttrq;
            // DirectionIndex 2 uses mMaxttrq, every other index pMaxttrq.
            if (DirectionIndex == 2)
            {
                maxtorque = mMaxttrq;
            }

            if (torque > maxtorque)
            {
                // Above the limit a question is shown with Cancel as default; only OK continues,
                // and any other answer returns false.
                if (base.ShowTaskModalMessage(WIZARD_TRQ_MAY_HIGHALL, SOFTWARE_NAME, MessageBoxButton.OKCancel, MessageBoxImage.Exclamation, MessageBoxResult.Cancel) != MessageBoxResult.OK)
                {
                    return false;
                }
            }
            return true;
        }
        /// <summary>
        /// 波形の作成
        /// </summary>
        public bool CalcWave(ref int i, ref List<double> data, ref Series series1, ref Series series2, ref Series series3, ref double resolution)
        {
            // i is reset for the caller; on success it ends as data.Count plus last3count, the
            // index after the last point.
            i = 1;
            int bufcount;
            data = CalcWaveform(out resolution, out bufcount);

            // Both false returns come before any point is added, so the series are left as they
            // were; on success points are appended to what they already hold.
            if (data == null || data.Count == 0)
            {
                return false;
            }

            // Settling time in samples, e.g. 0.5 / 0.005 = 100; it comes from the unsmoothed pass,
            // whose length CalcSWaveform keeps.
            int last3count = (int)(double.Parse(settlingtimeTextBox) / resolution);
            // The lead-in is a tenth of all points by integer division: 400 profile points and
            // last3count 100 give (400 + 1 + 100) / 10 = 50.
            int small3count = ((data.Count()) + 1 + last3count) / 10;

            data = CalcSWaveform(data, bufcount);

            if (data == null || data.Count == 0)
            {
                return false;
            }

            //series1--------------------------------------------------

            for (bufcount = small3count; bufcount > 0; bufcount--)
            {
                // series1 gets zero points at times from -small3count·resolution up to
                // -resolution; the count kept in i here is reset by the next loop.
                series1.Points.AddXY(-bufcount * resolution, 0);
                i++;
            }

            //series2--------------------------------------------------

            series2.Points.AddXY(0, 0);

            // data[0] is replaced by the explicit (0, 0) point, so samples start at index 1 and
            // time i·resolution.
            for (i = 1; i < data.Count; i++)
            {
                series2.Points.AddXY(i * resolution, data[i]);
            }

            // After the loop i equals data.Count; this point at the last sample's time drops the
            // curve to zero.
            series2.Points.AddXY((i - 1) * resolution, 0);

            //series3--------------------------------------------------

            for (bufcount = 0; bufcount < last3count; bufcount++)
            {
                // series3 continues with last3count zero points from data.Count·resolution on,
                // showing the settling time.
                series3.Points.AddXY(i * resolution, 0);
                i++;
            }
            // With no settling samples one point is still added, so series3 is never empty; i is
            // not advanced for it.
            if (last3count == 0)
            {
                series3.Points.AddXY(i * resolution, 0);
            }


            return true;
        }
        /// <summary>
        /// 波形のデータを作成
        /// </summary>
        private List<double> CalcWaveform(out double resolutionInv, out int bufcount)
        {
            // Outputs start at 0, so a caller gets resolution 0 and bufcount 0 when null is
            // returned early.
            resolutionInv = 0;
            bufcount = 0;
            try
            {
                // Any parse or computation exception returns null; positioningtime excludes
                // settling, and settlingtimeTextBox is used as written, without the
                // PulseSampleFreqMIN substitution Checkmovetime makes.
                double propspeed = double.Parse(speedTextBox);
                double defspeed = double.Parse(RatedspeedTextBox);
                double workdistance = double.Parse(distanceTextBox);
                double scurveratio = double.Parse(SshapeLevelTextBlock) / 100;
                double positioningtime = double.Parse(movetimeTextBox) - double.Parse(settlingtimeTextBox);
                // Dividing a time needed to reach the target speed by speedratio gives the time to
                // reach rated speed at the same slope, the basis of atimeset.
                double speedratio = propspeed / defspeed;
                // atimes is the slack beyond running the whole distance at target speed; below
                // zero the distance cannot be covered in time and null is returned.
                double atimes = positioningtime - (workdistance / propspeed);

                double stime;
                double atimeset;
                double movelen1;
                double movelen2;
                double movelen3;
                double topmoverange;

                if (atimes < 0)
                {
                    return null;
                }

                // With no S shape stime is 0 and the profile is a trapezoid or a triangle;
                // topmoverange first holds half the positioning time, and movelen1 the distance
                // left after a triangle peaking at the target speed.
                if (scurveratio == 0)
                {
                    stime = 0;
                    topmoverange = positioningtime / 2;
                    movelen1 = workdistance - (topmoverange * propspeed);
                    if (movelen1 > 0)
                    {
                        // Trapezoid: ramp time is positioningtime - distance / speed, atimeset the
                        // time to rated speed at that slope, movelen2 the constant-speed time and
                        // movelen3 the total. E.g. positioningtime 100, distance 60, speed 1,
                        // rated 2: ramp 40, atimeset 80, constant 20, total 100; two ramps of 20
                        // plus 20 at constant speed cover 60.
                        movelen2 = workdistance / propspeed;
                        topmoverange = positioningtime - movelen2;
                        atimeset = topmoverange / speedratio;
                        movelen2 = positioningtime - (topmoverange * 2);
                        movelen3 = (topmoverange * 2) + movelen2;
                    }
                    else
                    {
                        // Triangle: with topmoverange at T / 2 this is the slope 4·distance / T²,
                        // and atimeset the time to rated speed at it; e.g. T 100, distance 20,
                        // rated 2 give slope 0.008 and atimeset 250. topmoverange then returns to
                        // T / 2 and movelen1 stays non-positive.
                        topmoverange = (workdistance * 2) / positioningtime / topmoverange;
                        atimeset = defspeed / topmoverange;
                        topmoverange = positioningtime / 2;
                        movelen3 = topmoverange * 2;
                    }
                }
                else
                {

                    // Splits the slack so that ramp time plus S time equals it, with S time =
                    // atimeset·scurveratio. E.g. slack 30, scurveratio 0.5, speedratio 0.5:
                    // topmoverange 15, atimeset 30, stime 15.
                    topmoverange = (positioningtime - (workdistance / propspeed)) / (1 + (scurveratio / speedratio));
                    atimeset = topmoverange / speedratio;
                    stime = atimeset * scurveratio;

                    //Sカーブが2mss以上
                    if (stime > 2)
                    {
                        // S time is capped at 2 and the ramp gets the rest of the slack: the
                        // example gives topmoverange 28 and atimeset 56.
                        stime = 2;
                        topmoverange = positioningtime - stime - workdistance / propspeed;
                        atimeset = topmoverange / speedratio;
                    }

                    //加減速が100%
                    if (atimeset > 99.9999)
                    {
                        // atimeset is capped just below 100 and the ramp time follows from it;
                        // movelen1 is the distance left for constant speed, movelen3 the total
                        // time, and spare positioning time is moved into the S time, capped at 2
                        // again.
                        atimeset = 99.9999;
                        topmoverange = atimeset * speedratio;

                        //最高速度で動作する時間
                        movelen1 = workdistance - (topmoverange + stime) * propspeed;
                        movelen2 = movelen1 / propspeed;
                        movelen3 = topmoverange * 2 + movelen2 + stime * 2;

                        //最高速で動かすことが可能な距離が有る場合
                        if (positioningtime > movelen3)
                        {
                            stime += positioningtime - movelen3;
                        }

                        if (stime > 2)
                        {
                            stime = 2;
                        }

                    }

                    // Truncated, not rounded, to 4 decimals to match MakeAcctime's ×10000 integer
                    // conversion: 12.34567 becomes 12.3456.
                    atimeset = Math.Truncate(atimeset * 10000) / 10000;
                    stime = Math.Truncate(stime * 10000) / 10000;

                    // Distance left for constant speed with the final times; a positive value
                    // means the target speed is reached.
                    movelen1 = workdistance - (topmoverange + stime) * propspeed;

                    if (movelen1 > 0)
                    {
                        movelen2 = movelen1 / propspeed;  //等速部の時間
                        // Total time: two ramps, the constant part and two S segments.
                        movelen3 = topmoverange * 2 + movelen2 + stime * 2;
                    }
                    else
                    {
                        //距離が無い場合はAccTtimeや、S字時間などをなくして目標速度に到達しないパターンとして再設定を行う


                        double bufTime = workdistance / defspeed / scurveratio;
                        // The target speed is not reached: topmoverange is the positive root of x²
                        // + 2·bufTime·x − positioningtime·bufTime = 0, the remaining time becomes
                        // S time, and atimeset follows from the S ratio.
                        topmoverange = Math.Sqrt(positioningtime * bufTime + Math.Pow((bufTime), 2)) - bufTime;
                        stime = positioningtime - topmoverange * 2;
                        atimeset = stime / scurveratio;
                        //Sカーブが2msより長い場合は時間が足りないためきつきの計算を行う
                        if (stime > 2)
                        {
                            // With S time capped at 2 the ramp gets half of what is left, and
                            // atimeset = topmoverange²·defspeed / distance.
                            stime = 2;
                            topmoverange = (positioningtime - stime) / 2;
                            atimeset = (topmoverange * topmoverange) * defspeed / workdistance;
                        }

                        //加減速が100%
                        if (atimeset > 99.9999)
                        {
                            // With atimeset capped, the ramp time comes back as the square root of
                            // atimeset·distance / defspeed and the S time as what is left.
                            atimeset = 99.9999;
                            topmoverange = Math.Sqrt(atimeset * workdistance / defspeed);
                            stime = positioningtime - (topmoverange * 2);

                            //最高速で動かすことが可能な距離が有る場合
                            if (stime > 2)
                            {
                                stime = 2;
                            }
                        }

                        atimeset = Math.Truncate(atimeset * 10000) / 10000;
                        stime = Math.Truncate(stime * 10000) / 10000;



                        //最高速で動作する時間
                        movelen3 = topmoverange * 2 + stime;


                        // checkspeed is the peak speed, slope defspeed / atimeset times ramp time;
                        // if it exceeds the target speed the times are rebuilt from atimes by the
                        // same split as the reached-speed case, and movelen3 becomes ramp plus S
                        // time plus distance / speed.
                        var checkspeed = defspeed / atimeset * topmoverange;


                        if (checkspeed > propspeed)
                        {
                            topmoverange = atimes / (1 + (scurveratio / speedratio));
                            atimeset = topmoverange / speedratio;
                            stime = atimeset * scurveratio;

                            //Sカーブが2msより長い場合は時間が足りないためきつきの計算を行う
                            if (stime > 2)
                            {
                                stime = 2;
                                topmoverange = atimes - stime;
                                atimeset = topmoverange / speedratio;
                            }

                            //加減速が100%
                            if (atimeset > 99.9999)
                            {
                                atimeset = 99.9999;
                                topmoverange = atimeset * speedratio;
                                stime = atimes - topmoverange;

                                //最高速で動かすことが可能な距離が有る場合
                                if (stime > 2)
                                {
                                    stime = 2;
                                }
                            }

                            atimeset = Math.Truncate(atimeset * 10000) / 10000;
                            stime = Math.Truncate(stime * 10000) / 10000;
                            movelen3 = topmoverange + stime + (workdistance / propspeed);
                        }
                    }
                }

                // AccelerationTime and ScurveTime are set here on every successful computation,
                // including the ones made only for the chart or the torque check.
                MakeAcctime(atimeset, stime);

                // movelen1 goes in as TopMoveValue, topmoverange as the ramp time atime and
                // movelen3 as the total time.
                return (CalcWaveformData(propspeed, defspeed, atimeset, movelen1, topmoverange, movelen3, stime, ref resolutionInv, ref bufcount));
            }
            catch (Exception ex)
            {
                return null;
            }
        }
        /// <summary>
        /// 加減速時間を作成
        /// </summary>
        private void MakeAcctime(double atimeset, double stime)
        {
            // Stored in units of 1/10000, truncated and clamped to 1..AccDecMax; e.g. atimeset 56
            // gives 560000 unless AccDecMax is lower.
            AccelerationTime = (int)(atimeset * 10000);
            if (AccelerationTime < 1)
            {
                AccelerationTime = 1;
            }
            else if (AccelerationTime > AccDecMax)
            {
                AccelerationTime = AccDecMax;
            }
            // ScurveTime holds half the S time in the same units, clamped to 1..ScurveMax, so zero
            // or negative S time still yields 1; stime 2 gives 10000.
            ScurveTime = (int)(stime * 10000 / 2);
            if (ScurveTime < 1)
            {
                ScurveTime = 1;
            }
            else if (ScurveTime > ScurveMax)
            {
                ScurveTime = ScurveMax;
            }
        }
        /// <summary>
        /// 確認用グラフの波形のデータを作成
        /// </summary>
        private List<double> CalcWaveformData(double maxspeed, double defspeed, double atimeset, double TopMoveValue, double atime, double Positioningtime, double stime, ref double resolutionInv, ref int bufcount)
        {
            int i = 0;
            List<double> buff = new List<double>();
            // propspeed here is the ramp slope, rated speed over atimeset.
            double propspeed = defspeed / atimeset;
            double maxspeedAtime;
            // With a constant-speed part the peak is maxspeed; otherwise it is the speed reached
            // after atime, never above maxspeed.
            if (TopMoveValue > 0)
            {
                maxspeedAtime = maxspeed;
            }
            else
            {
                maxspeedAtime = atime * propspeed;
                if (maxspeedAtime > maxspeed)
                {
                    maxspeedAtime = maxspeed;
                }
            }

            double axis;
            // Shorter moves get more samples per time unit: a total of 40 gives axis 200 and a
            // sample spacing of 0.005, which is what resolutionInv returns.
            if (Positioningtime < 1)
            {
                axis = 10000;
            }
            else if (Positioningtime < 5)
            {
                axis = 2000;
            }
            else if (Positioningtime < 10)
            {
                axis = 1000;
            }
            else if (Positioningtime < 50)
            {
                axis = 200;
            }
            else if (Positioningtime < 100)
            {
                axis = 100;
            }
            else if (Positioningtime < 500)
            {
                axis = 20;
            }
            else
            {
                axis = 10;
            }

            resolutionInv = 1 / axis;

            //セトリングを含まない分の時間
            int wavelen = (int)Math.Ceiling((Positioningtime - stime) * axis);
            //加減速までのカウント
            int acccnt = (int)Math.Ceiling(atime * axis);
            // wavelen counts samples before settling, acccnt ramp samples, and bufcount half the S
            // time in samples, the smoothing window: total 40, stime 2, atime 10 give 7600, 2000
            // and 200. propspeed then becomes the rise per sample.
            bufcount = (int)(stime * axis / 2);

            //精度に合わせた設定
            propspeed = (defspeed / atimeset) / axis;

            // Equal when the profile has a constant part or the peak was capped: ramp up for
            // acccnt samples, hold to wavelen − acccnt, then ramp down, with the hold skipped if
            // wavelen < 2·acccnt. Otherwise the curve ramps up and then straight down from the
            // peak.
            if (maxspeedAtime == maxspeed)
            {
                //S字
                for (i = 0; i < acccnt; i++)
                {
                    buff.Add(propspeed * i);
                }
                for (; i < wavelen - acccnt; i++)
                {
                    buff.Add(maxspeedAtime);
                }
                for (int ibuf = 1; i < wavelen; i++, ibuf++)
                {
                    buff.Add(maxspeedAtime - (propspeed * ibuf));
                }
                // Only the last sample is clamped to zero; if wavelen is 0 or less the list is
                // empty, this index throws, and CalcWaveform returns null.
                if (buff[buff.Count - 1] < 0)
                {
                    buff[buff.Count - 1] = 0;
                }
            }
            else
            {
                for (i = 0; i < acccnt; i++)
                {
                    buff.Add(propspeed * i);
                }
                for (int ibuf = 1; i < wavelen; i++, ibuf++)
                {
                    buff.Add(maxspeedAtime - (propspeed * ibuf));
                }
                if (buff[buff.Count - 1] < 0)
                {
                    buff[buff.Count - 1] = 0;
                }
            }

            // 2·bufcount zeros are appended so the lagging moving average in CalcSWaveform has
            // samples to fall back to zero.
            for (i = 0; i < bufcount * 2; i++)
            {
                buff.Add(0);
            }

            return buff;
        }
        /// <summary>
        /// 確認用のグラフのS字再計算
        /// </summary>
        private List<double> CalcSWaveform(List<double> basedata, int bufcount)
        {
            int bufcounter = 0;
            List<double> sdatabuff = new List<double>();

            try
            {
                // A window of 1 passes the data through unchanged.
                if (bufcount == 0)
                {
                    bufcount++;
                }

                // Two circular windows of bufcount samples start at zero: the first averages raw
                // samples, the second averages those averages, giving a doubled moving average
                // that rounds the ramp corners. E.g. bufcount 2 and input 0, 2, 4 give 0, 0.5, 2.
                // The output has one value per input.
                double[] bufbase = new double[bufcount];
                double[] bufaverage = new double[bufcount];

                for (int max = basedata.Count(), i = 0; i < max; i++)
                {
                    bufbase[bufcounter] = basedata[i];
                    bufaverage[bufcounter] = bufbase.Average();
                    sdatabuff.Add(bufaverage.Average());
                    bufcounter++;
                    if (bufcounter == bufcount)
                    {
                        bufcounter = 0;
                    }
                }
                return sdatabuff;
            }
            catch (Exception ex)
            {
                // A null basedata or any other failure returns null.
                return null;
            }
        }
        /// <summary>
        /// グラフの更新の判定用
        /// </summary>
        private void SetUpdateflag()
        {
            // Only tabs 8 and 10 are checked; on other tabs the flags stay as they are. The pre*
            // texts are parsed here, and parse failures reach the caller.
            if (WizardTabIndex == 8 || WizardTabIndex == 10)
            {
                double movetime = double.Parse(premovetimeText);
                double settlingtime = double.Parse(presettlingtimeText);
                double speed = double.Parse(prespeedText);
                double distance = double.Parse(predistanceText);

                // Same zero-settling substitution as Checkmovetime.
                if (settlingtime == 0)
                {
                    settlingtime = PulseSampleFreqMIN;
                }

                // Any invalid setting resets flags and colours; speed 0 is caught before the
                // division by short-circuit evaluation. Valid settings set both update flags but
                // leave the colours unchanged.
                if ((movetime < settlingtime) || (distance == 0) || (speed == 0) || ((Math.Round((movetime - settlingtime), 3, MidpointRounding.AwayFromZero)) < distance / speed))
                {
                    ResetUpdateflag();
                    return;
                }
                else
                {
                    startupdateflag = true;
                    graphupdateflag = true;
                }
            }
        }
        /// <summary>
        /// フラグのリセット
        /// </summary>
        private void ResetUpdateflag()
        {
            // Flags and colour properties are always cleared together.
            startupdateflag = false;
            graphupdateflag = false;
            StartUpdateColor = false;
            GraphUpdateColor = false;
        }
        /// <summary>
        /// ロータリーの距離制限の判定
        /// </summary>
        private void Checkrotormove()
        {
            // DirectionIndex 0 compares the distance as is, any other index twice the distance.
            // E.g. PermitStopperCheck 10 and distance 6: index 0 gives false, other indices
            // compare 12 and give true.
            if (DirectionIndex == 0)
            {
                if (double.Parse(predistanceText) < PermitStopperCheck)
                {
                    StopperCheckChange = false;
                }
                else
                {
                    StopperCheckChange = true;
                }
            }
            else
            {
                if (double.Parse(predistanceText) * 2 < PermitStopperCheck)
                {
                    StopperCheckChange = false;
                }
                else
                {
                    StopperCheckChange = true;
                }
            }
        }
        /// <summary>
        /// ロータリーの距離制限の判定（有効、無効）
        /// </summary>
        private void StopperCheckEnable()
        {
            // Same limit as Checkrotormove but on distanceTextBox, and StopperCheckNo forces false
            // whatever the distance.
            if (DirectionIndex == 0)
            {
                if ((double.Parse(distanceTextBox) < PermitStopperCheck) || StopperCheckNo)
                {
                    StopperCheck = false;
                }
                else
                {
                    StopperCheck = true;
                }
            }
            else
            {
                if ((double.Parse(distanceTextBox) * 2 < PermitStopperCheck) || StopperCheckNo)
                {
                    StopperCheck = false;
                }
                else
                {
                    StopperCheck = true;
                }
            }
        }

        /// <summary>
        /// 入力データをデータクラスに記憶しておく。
        /// </summary>
        private void UpdateInputDatasToObdeLorData()
        {
            //NiEATのデータクラスに保存しておく
            nd.DirectionIndex = this.DirectionIndex;
            // SaveOtherResult later parses several of these copies, so this must run before it for
            // the current inputs to be saved; the settling text is stored both as
            // settlingtimeTextBox and as settlingtime, the one SaveOtherResult reads.
            nd.distanceTextBox = this.distanceTextBox;
            nd.speedTextBox = this.speedTextBox;
            nd.movetimeTextBox = this.movetimeTextBox;
            nd.settlingtimeTextBox = this.settlingtimeTextBox;
            nd.settlingtime = this.settlingtimeTextBox;
            nd.stoptimeTextBox = this.stoptimeTextBox;
            nd.distanceUnitTextBlock = this.UnitTextbox;
            nd.speedUnitTextBlock = this.speedUnitTextBlock;
            nd.DeviationSelectPNR1 = this.SelectPNR1;
            nd.DeviationRangeTextBlock = this.DeviationRangeTextBlock;
            nd.StopperCheck = this.StopperCheck;
            nd.InertiaIdentify = this.InertiaCheckYes;
            nd.SLevelTextBlock = this.SshapeLevelTextBlock;
            nd.TimeOutText = this.TimeOutTextBlock;
        }
    }
}
