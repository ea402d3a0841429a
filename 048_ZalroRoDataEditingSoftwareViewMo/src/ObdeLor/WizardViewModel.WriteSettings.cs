/*
 * Holds the wizard's commands, input-range checks, page navigation and the USB writes that push
 * each page's settings to the device. Next first calls CheckSerialNum. WriteChangeData then picks
 * a writer for the current page, AdjustWindows[processNo], and processNo advances only if that
 * writer succeeds. ChangeButton then sets the Start, Next and Back buttons for the new page. Each
 * writer compares freshly built values with cached ReadP fields or with values read from the
 * device, and writes only the differences. It then sets restart flags and calls
 * SaveParameterNameToDevice. The shared reflectflag links these steps: a writer sets it to 0 on
 * any write and to 2 once the change has been reflected, and WriteChangeData acts on a value of 1.
 */
using ZalroRo.Application.Usb;
using ZalroRo.Common.Graph;
using ZalroRo.Common.Graph.Lib;
using Microsoft.Practices.Prism.Commands;
using ZalroRo.Common.Mvvm;
using ZalroRo.Common.Utility;
using ZalroRo.Common.Xml;
using ZalroRo.Service;
using ZalroRo.Service.Parameter;
using ZalroRo.Service.Status;
using ZalroRo.Service.UnitSystem;
using ZalroRo.SystemCommon;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace ZalroRo.DataEditingSoftware.ViewModels.ObdeLor
{
    public partial class WizardViewModel
    {
        #region コマンド
        /// <summary>
        /// グラフ更新
        /// </summary>
        public ICommand ButtonUpdateChartCommand
        {
            get
            {
                // The command is built on the first get and kept in ButtonUpdateChartCommand_, so
                // repeated gets return the same instance while that field stays set.
                if (ButtonUpdateChartCommand_ == null)
                {
                    // It is built with only an execute delegate, so Prism reports it as always
                    // executable, and each execution calls UpdateChart.
                    ButtonUpdateChartCommand_ = new DelegateCommand(UpdateChart);
                }
                return ButtonUpdateChartCommand_;
            }
        }
        /// <summary>
        /// 自己診断用パラメータライト
        /// </summary>
        public ICommand ButtonParaWriteCommand
        {
            get
            {
                if (ButtonParaWriteCommand_ == null)
                {
                    // Runs CheckWriteROM. No can-execute check is attached here, so any enabling
                    // or confirmation has to happen inside that method.
                    ButtonParaWriteCommand_ = new DelegateCommand(CheckWriteROM);
                }
                return ButtonParaWriteCommand_;
            }
        }
        /// <summary>
        /// SMTを開く
        /// </summary>
        public ICommand ButtonOpenSMTCommand
        {
            get
            {
                if (ButtonOpenSMTCommand_ == null)
                {
                    // Runs ObdeLorEndOpenSMT on execute, with the same lazy creation as above.
                    ButtonOpenSMTCommand_ = new DelegateCommand(ObdeLorEndOpenSMT);
                }
                return ButtonOpenSMTCommand_;
            }
        }
        /// <summary>
        /// 要因/定数 分子 フォーカスアウト
        /// </summary>
        public ICommand LostFocusPulseInputNumCommand
        {
            get
            {
                if (LostFocusPulseInputNumCommand_ == null)
                {
                    // The focus-out commands from here on follow the same lazy pattern, each
                    // wrapping one LostFocusPulse handler for an input or output field.
                    LostFocusPulseInputNumCommand_ = new DelegateCommand(LostFocusPulseInputNum);
                }
                return LostFocusPulseInputNumCommand_;
            }
        }
        /// <summary>
        /// 要因/定数 分母 フォーカスアウト
        /// </summary>
        public ICommand LostFocusPulseInputDenCommand
        {
            get
            {
                if (LostFocusPulseInputDenCommand_ == null)
                {
                    LostFocusPulseInputDenCommand_ = new DelegateCommand(LostFocusPulseInputDen);
                }
                return LostFocusPulseInputDenCommand_;
            }
        }
        /// <summary>
        /// 要因/定数 総速 フォーカスアウト
        /// </summary>
        public ICommand LostFocusPulseInputSimCommand
        {
            get
            {
                if (LostFocusPulseInputSimCommand_ == null)
                {
                    LostFocusPulseInputSimCommand_ = new DelegateCommand(LostFocusPulseInputSim);
                }
                return LostFocusPulseInputSimCommand_;
            }
        }
        /// <summary>
        /// サンプリング倍率
        /// </summary>
        public ICommand LostFocusPulseOutputSamplingCommand
        {
            get
            {
                if (LostFocusPulseOutputSamplingCommand_ == null)
                {
                    LostFocusPulseOutputSamplingCommand_ = new DelegateCommand(LostFocusPulseOutputSampling);
                }
                return LostFocusPulseOutputSamplingCommand_;
            }
        }
        /// <summary>
        /// 回転速度変換比
        /// </summary>
        public ICommand LostFocusPulseOutputSpeedCommand
        {
            get
            {
                if (LostFocusPulseOutputSpeedCommand_ == null)
                {
                    LostFocusPulseOutputSpeedCommand_ = new DelegateCommand(LostFocusPulseOutputSpeed);
                }
                return LostFocusPulseOutputSpeedCommand_;
            }
        }
        /// <summary>
        /// 出力パルス数 分子
        /// </summary>
        public ICommand LostFocusPulseOutputNumCommand
        {
            get
            {
                if (LostFocusPulseOutputNumCommand_ == null)
                {
                    LostFocusPulseOutputNumCommand_ = new DelegateCommand(LostFocusPulseOutputNum);
                }
                return LostFocusPulseOutputNumCommand_;
            }
        }
        /// <summary>
        /// 出力パルス数 分母
        /// </summary>
        public ICommand LostFocusPulseOutputDenCommand
        {
            get
            {
                if (LostFocusPulseOutputDenCommand_ == null)
                {
                    LostFocusPulseOutputDenCommand_ = new DelegateCommand(LostFocusPulseOutputDen);
                }
                return LostFocusPulseOutputDenCommand_;
            }
        }
        /// <summary>
        /// 出力パルス数 総速
        /// </summary>
        public ICommand LostFocusPulseOutputSimCommand
        {
            get
            {
                if (LostFocusPulseOutputSimCommand_ == null)
                {
                    LostFocusPulseOutputSimCommand_ = new DelegateCommand(LostFocusPulseOutputSim);
                }
                return LostFocusPulseOutputSimCommand_;
            }
        }

        public ICommand Gain0to1CopyCommand
        {
            get
            {
                // This property caches into GainCopyCommand1_, whose name differs from the
                // property's. The 2 and 3 variants below use the same pairing of property, field
                // and GainDataCopy handler.
                if (GainCopyCommand1_ == null)
                {
                    GainCopyCommand1_ = new DelegateCommand(GainDataCopy1);
                }
                return GainCopyCommand1_;
            }
        }
        public ICommand Gain0to2CopyCommand
        {
            get
            {
                if (GainCopyCommand2_ == null)
                {
                    GainCopyCommand2_ = new DelegateCommand(GainDataCopy2);
                }
                return GainCopyCommand2_;
            }
        }
        public ICommand Gain0to3CopyCommand
        {
            get
            {
                if (GainCopyCommand3_ == null)
                {
                    GainCopyCommand3_ = new DelegateCommand(GainDataCopy3);
                }
                return GainCopyCommand3_;
            }
        }
        public ICommand WriteGainCommand
        {
            get
            {
                if (WriteGainCommand_ == null)
                {
                    // Runs WriteGain on execute. Like the other commands here, it has no
                    // can-execute delegate.
                    WriteGainCommand_ = new DelegateCommand(WriteGain);
                }
                return WriteGainCommand_;
            }
        }
        #endregion

        #region checkload
        /// <summary>
        /// TextBox入力値チェック
        /// </summary>
        /// <param name="value"></param>
        /// <param name="hiding"></param>
        /// <param name="pre"></param>
        /// <param name="min"></param>
        /// <param name="max"></param>
        /// <returns></returns>
        private bool CheckInputRange(string value, ref string hiding, ref string pre, double min, double max, string fx = "f0")
        {
            // Text longer than 12 characters is rejected before anything is stored, so both ref
            // values keep their earlier contents and the caller gets false.
            if (value.Length > 12)
            {
                return false;
            }

            // The raw text is kept in hiding even when it does not parse, so the caller can hold
            // on to exactly what was typed.
            hiding = value;

            // A parsable value is clamped into [min, max] and formatted with fx. For example, with
            // min 1, max 100 and the default f0, "250" gives pre "100" and "3.6" gives "4".
            // Unparsable text leaves pre untouched and still returns true.
            if (double.TryParse(value, out double parsedValue))
            {
                if (parsedValue > max)
                {
                    pre = max.ToString(fx);
                }
                else if (parsedValue < min)
                {
                    pre = min.ToString(fx);
                }
                else
                {
                    pre = parsedValue.ToString(fx);
                }
            }

            return true;
        }
        /// <summary>
        /// TextBox Int フォーカスアウトチェック
        /// </summary>
        /// <param name="prop"></param>
        /// <param name="pre"></param>
        /// <param name="min"></param>
        /// <param name="max"></param>
        /// <returns></returns>
        private string CheckLostFocusRangeInt(string prop, string pre, int min, int max)
        {
            // Text that is not a whole number, such as "12.5", or that lies outside [min, max]
            // falls back to pre, the last accepted value.
            if (!int.TryParse(prop, out int intvalue))
            {
                prop = pre;
            }
            else if (intvalue < min || intvalue > max)
            {
                prop = pre;
            }
            else
            {
                // A valid value is rebuilt from the parsed int, which normalises forms such as
                // "007" or "+5" to "7" and "5".
                prop = intvalue.ToString();
            }
            return prop;
        }
        /// <summary>
        /// TextBox Double フォーカスアウトチェック
        /// </summary>
        /// <param name="prop"></param>
        /// <param name="pre"></param>
        /// <param name="min"></param>
        /// <param name="max"></param>
        /// <returns></returns>
        private string CheckLostFocusRangeDouble(string prop, string pre, double min, double max, string fx)
        {
            // Same fallback rule as the int version, but parsed as double. The bounds are
            // inclusive, so a value equal to min or max is accepted.
            if (!double.TryParse(prop, out double dbvalue))
            {
                prop = pre;
            }
            else if (dbvalue < min || dbvalue > max)
            {
                prop = pre;
            }
            else
            {
                // Accepted values are re-formatted with fx, so with "f2" the text "1.5" becomes
                // "1.50".
                prop = dbvalue.ToString(fx);
            }
            return prop;
        }
        #endregion


        #region サブメソッド共通
        /// <summary>
        /// 32bitデータ（long）のUSB書込み
        /// </summary>
        /// <param name="type">デバイスタイプ</param>
        /// <param name="list">アドレス・値のリスト</param>
        private void WriteLongDatas(Usb.DeviceTypes type, List<ValueTuple<int, int>> list)
        {
            // One USB call sends at most 14 values. A longer contiguous run is split into
            // several calls.
            int[] value = new int[14];

            //昇順ソート
            list.Sort((a, b) => a.Item1.CompareTo(b.Item1));

            //重複削除
            for (int c = 0; c < list.Count; c++)
            {
                // After sorting, equal addresses sit next to each other, so the inner scan looks
                // ahead only until the first larger address and then breaks.
                for (int d = c + 1; d < list.Count; d++)
                {
                    if (list[c].Item1 == list[d].Item1)
                    {
                        // Removing at d and stepping d back re-checks the entry that slid into
                        // that slot. The first entry at each address in sorted order is kept, and
                        // since List.Sort is not stable, that need not be the first one the caller
                        // added.
                        list.RemoveAt(d--);
                    }
                    else if (list[c].Item1 < list[d].Item1)
                    {
                        break;
                    }
                }
            }

            // Consumes the caller's list: every batched entry is removed, so the list is empty
            // when the method returns.
            while (0 < list.Count)
            {
                // cmpnum is the start address of the batch, and its value is taken from the list
                // first.
                int cmpnum = list[0].Item1;
                value[0] = list[0].Item2;

                int lcnt = 1;
                list.RemoveAt(0);
                // With i running from 1 to 13, a batch can grow to 14 values, the length of value.
                for (int i = 1; i < value.Length; i++)
                {
                    // A batch continues only while the next address is exactly two above the
                    // previous one. For example, addresses 100, 102, 104 and 110 give one call at
                    // 100 with count 3 and another at 110 with count 1.
                    if (list.Count == 0 || cmpnum + (lcnt * 2) != list[0].Item1)
                    {
                        break;
                    }
                    value[lcnt++] = list[0].Item2;
                    list.RemoveAt(0);
                }

                // value is reused between batches, so slots past lcnt may still hold values from
                // an earlier batch; lcnt tells the call how many to take.
                usb.WriteLongData(type, cmpnum, lcnt, value);
            }
        }

        #endregion

        #region ボタン
        /// <summary>
        /// Backボタン
        /// </summary>
        private void Back()
        {
            NiEATlog = "Back_Call";
            if (usb.CheckDevice())
            {
                // Requires processNo to be at least 1, since it is decremented before
                // AdjustWindows is indexed.
                WizardTabIndex = (int)AdjustWindows[--processNo];
                // When WizardTabIndexUpdateFaile is set after the assignment, the flag is cleared
                // and processNo is restored to its previous value, undoing the step.
                if (WizardTabIndexUpdateFaile)
                {
                    WizardTabIndexUpdateFaile = false;
                    processNo++;
                }
                ChangeButton();
            }
            else
            {
                // Without a connected device the page stays where it is and only the USB error
                // message is shown.
                ShowTaskModalMessageUSB_Error();
            }
        }
        /// <summary>
        /// Nextボタン
        /// </summary>
        private void Next()
        {
            NiEATlog = "Next_Call";
            // The current page's settings are written before moving on only when CheckSerialNum
            // passes.
            if (CheckSerialNum())
            {
                // A failed or declined write returns here, leaving processNo and the shown page
                // unchanged.
                if (!WriteChangeData())
                {
                    return;
                }
                WizardTabIndex = (int)AdjustWindows[++processNo];
                // Same undo as in Back, here by decrementing processNo again.
                if (WizardTabIndexUpdateFaile)
                {
                    WizardTabIndexUpdateFaile = false;
                    processNo--;
                }
                ChangeButton();
            }
            else
            {
                // When the serial check fails, the wizard still advances if the next page is a
                // result page, but nothing is written. Any other next page is not entered.
                if (AdjustWindows[processNo + 1] == tabselect.ObdeLorResult || AdjustWindows[processNo + 1] == tabselect.NiEATAIResult)
                {
                    WizardTabIndex = (int)AdjustWindows[++processNo];
                    ChangeButton();
                }
            }
        }
        /// <summary>
        /// 現在のactive画面に表示するボタン切り替え処理
        /// </summary>
        private void ChangeButton()
        {
            // Each page type sets the Start, Next and Back visibilities. A page not listed in the
            // switch keeps whatever the previous page left.
            switch (AdjustWindows[processNo])
            {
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
                case tabselect.ObdeLorResult:
                case tabselect.NiEATAIResult:
                    StartVisibility = false;
                    StepNextVisibility = true;
                    StepBackVisibility = true;
                    break;
                case tabselect.UnitSetting:
                case tabselect.UnitSettingVB_VD_VE:
                    StartVisibility = false;
                    StepNextVisibility = true;
                    StepBackVisibility = true;
                    // The unit setting pages also re-enable the Next button.
                    NextbuttonEnable = true;
                    break;
                case tabselect.ObdeLorSetting:
                    StartVisibility = true;
                    StepNextVisibility = false;
                    StepBackVisibility = true;
                    break;
                case tabselect.NiEATAISetting:
                    StartVisibility = true;
                    StepNextVisibility = false;
                    // Once NiEATAIDone is true, Back is hidden on this page.
                    if (NiEATAIDone)
                    {
                        StepBackVisibility = false;
                    }
                    else
                    {
                        StepBackVisibility = true;
                    }
                    break;
                case tabselect.CommonResult:
                    StartVisibility = false;
                    StepNextVisibility = false;
                    StepBackVisibility = true;
                    break;
                case tabselect.DataCopy_Gain:
                    // The gain copy page shows none of the three buttons.
                    StartVisibility = false;
                    StepNextVisibility = false;
                    StepBackVisibility = false;
                    break;
            }
        }
        #endregion

        #region ライト

        /// <summary>
        /// 各画面の変更時の書込み
        /// </summary>
        /// <returns></returns>
        private bool WriteChangeData()
        {
            // Dispatches on the page being left. A writer returning false keeps the wizard on that
            // page, and pages not listed need no write and return true.
            switch (AdjustWindows[processNo])
            {
                case tabselect.SpecialParameter:
                    // The special parameter page is only checked here; its values are not written
                    // at this step.
                    if (!CheckDriverSpecialPara())
                    {
                        return false;
                    }
                    //driver共通として保持
                    break;
                case tabselect.PulseInput:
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
                    if (!WriteUnitSetting())
                    {
                        return false;
                    }
                    // reflectflag can still be 1 here only if the writer made no write, because
                    // any write sets it to 0 and a finished reflect sets it to 2. In that case 0
                    // is written to word addresses 800 and 801 on the default device type, the
                    // device is reset, and the flag moves to 2.
                    if (reflectflag == 1)
                    {
                        try
                        {
                            usb.WriteWordData(default(Usb.DeviceTypes), 800, 0);
                            usb.WriteWordData(default(Usb.DeviceTypes), 801, 0);
                            usb.ResetSignal();
                            reflectflag = 2;
                        }
                        catch
                        {
                            // Any exception from these calls counts as a failed write. Next then
                            // stays on the page, and reflectflag keeps 1 for another attempt.
                            return false;
                        }
                    }
                    break;
                case tabselect.UnitSettingVB_VD_VE:
                    if (!WriteNetUnitSetting())
                    {
                        return false;
                    }
                    // Same follow-up as for UnitSetting, run after WriteNetUnitSetting.
                    if (reflectflag == 1)
                    {
                        try
                        {
                            usb.WriteWordData(default(Usb.DeviceTypes), 800, 0);
                            usb.WriteWordData(default(Usb.DeviceTypes), 801, 0);
                            usb.ResetSignal();
                            reflectflag = 2;
                        }
                        catch
                        {
                            return false;
                        }
                    }
                    break;
                case tabselect.IOsetting:
                    if (!WriteIOSetting())
                    {
                        return false;
                    }
                    // This also runs when WriteIOSetting returned early because IOSettingYes is
                    // false, since that path leaves reflectflag untouched.
                    if (reflectflag == 1)
                    {
                        try
                        {
                            usb.WriteWordData(default(Usb.DeviceTypes), 800, 0);
                            usb.WriteWordData(default(Usb.DeviceTypes), 801, 0);
                            usb.ResetSignal();
                            reflectflag = 2;
                        }
                        catch
                        {
                            return false;
                        }
                    }
                    break;
                case tabselect.ObdeLorResult:
                case tabselect.NiEATAIResult:
                    // Result pages write nothing themselves. WriteAdjustData only asks for
                    // confirmation, and only when WriteParaEnable is set.
                    if (!WriteAdjustData())
                    {
                        return false;
                    }
                    break;
            }
            return true;
        }

        /// <summary>
        /// 基本パラメータ設定でのライト
        /// </summary>
        /// <returns></returns>
        private bool WriteUnitSetting()
        {
            // motorccw is 0 when UnitMotorCCWYes is set and 1 otherwise, then offset by
            // C030Devicenum. With C030Devicenum at 10, the two cases give 10 and 11.
            int motorccw;
            if (UnitMotorCCWYes)
            {
                motorccw = 0;
            }
            else
            {
                motorccw = 1;
            }
            motorccw += C030Devicenum;

            // These parses sit outside the try, so text that is not an integer throws out of the
            // method instead of returning false.
            int unitct1 = int.Parse(numeratorTextBox);
            int unitct2 = int.Parse(denominatorTextBox);
            // Removing the decimal point turns "12.50" into 1250, so the scale of the written
            // value depends on how many decimals the text box carries.
            int unitnimp = int.Parse(machinemoveTextBox.Replace(".", ""));
            int unitssgn = int.Parse(positionrangeTextBox.Replace(".", ""));
            int unitssig = int.Parse(positionrangeswitchTextBox.Replace(".", ""));
            try
            {
                //モータ回転方向
                if (ReadP161 != motorccw)
                {
                    // Each parameter is written only when it differs from its cached ReadP value.
                    // After a write, the cache is updated so the next visit skips it, and
                    // reflectflag drops to 0 to request the reflect step below.
                    usb.WriteLongData(Usb.DeviceTypes.N_SEV, P161Devicenum, motorccw);
                    NiEATlog = "WriteP161" + motorccw.ToString();
                    ReadP161 = motorccw;
                    reflectflag = 0;
                }
                //比較値1
                if (ReadP162 != unitct1)
                {
                    usb.WriteLongData(Usb.DeviceTypes.N_SEV, P162Devicenum, unitct1);
                    NiEATlog = "WriteP162" + unitct1.ToString();
                    ReadP162 = unitct1;
                    reflectflag = 0;
                }
                //比較値2
                if (ReadP163 != unitct2)
                {
                    usb.WriteLongData(Usb.DeviceTypes.N_SEV, P163Devicenum, unitct2);
                    NiEATlog = "WriteP163" + unitct2.ToString();
                    ReadP163 = unitct2;
                    reflectflag = 0;
                }
                //イベント座標位置
                if (ReadP164 != unitnimp)
                {
                    usb.WriteLongData(Usb.DeviceTypes.N_SEV, P164Devicenum, unitnimp);
                    NiEATlog = "WriteP164" + unitnimp.ToString();
                    ReadP164 = unitnimp;
                    reflectflag = 0;
                }
                //原点位置ズレ幅
                if (ReadP165 != unitssgn)
                {
                    usb.WriteLongData(Usb.DeviceTypes.N_SEV, P165Devicenum, unitssgn);
                    NiEATlog = "WriteP165" + unitssgn.ToString();
                    ReadP165 = unitssgn;
                    reflectflag = 0;
                }
                //原点確定ズレ幅
                if (ReadP166 != unitssig)
                {
                    usb.WriteLongData(Usb.DeviceTypes.N_SEV, P166Devicenum, unitssig);
                    NiEATlog = "WriteP166" + unitssig.ToString();
                    ReadP166 = unitssig;
                    reflectflag = 0;
                }
                //反映
                if (reflectflag == 0)
                {
                    // Restart flag 3 is used by the unit and IO writers, and 4 by the pulse
                    // writers. The changed parameter names are saved before the parameters are
                    // received again.
                    usb.SetObdeLorRestartFlag(3);
                    usb.SetRestartFlag();
                    //変更パラメータリストを保存
                    SaveParameterNameToDevice();
                    //パラメータ受信
                    try
                    {
                        // If this reload throws, the method returns false with the caches already
                        // updated and reflectflag still 0. A later attempt therefore repeats the
                        // reflect even though no parameter differs any more.
                        ReceiveOperationParameters();
                    }
                    catch
                    {
                        return false;
                    }

                    // 2 marks the reflect as done, which also stops WriteChangeData from running
                    // its flag-1 reset afterwards.
                    reflectflag = 2;
                }
            }
            catch
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// 基本パラメータ設定でのライト
        /// </summary>
        /// <returns></returns>
        private bool WriteNetUnitSetting()
        {
            // Same direction value as in WriteUnitSetting.
            int motorccw;
            if (UnitMotorCCWYes)
            {
                motorccw = 0;
            }
            else
            {
                motorccw = 1;
            }
            motorccw += C030Devicenum;

            int unitmtno;
            // unitmtno is UnitWriteP164 only when UnitABSEncoderVisible is true and
            // UnitUseOneRoundYes is false. Every other combination writes 0 to P164.
            if (UnitABSEncoderVisible)
            {
                if (UnitUseOneRoundYes)
                {
                    unitmtno = 0;
                }
                else
                {
                    unitmtno = UnitWriteP164;
                }
            }
            else
            {
                unitmtno = 0;
            }
            try
            {
                //モータ回転方向
                if (ReadP161 != motorccw)
                {
                    usb.WriteLongData(Usb.DeviceTypes.N_SEV, P161Devicenum, motorccw);
                    NiEATlog = "WriteP161" + motorccw.ToString();
                    ReadP161 = motorccw;
                    reflectflag = 0;
                }
                //多回転数
                if (ReadP164 != unitmtno)
                {
                    usb.WriteLongData(Usb.DeviceTypes.N_SEV, P164Devicenum, unitmtno);
                    NiEATlog = "WriteP164" + unitmtno.ToString();
                    ReadP164 = unitmtno;
                    reflectflag = 0;
                }
                //反映
                if (reflectflag == 0)
                {
                    // Here ReceiveOperationParameters has no try of its own, so its failure lands
                    // in the outer catch. The result is the same: false, with reflectflag left at
                    // 0.
                    usb.SetObdeLorRestartFlag(3);
                    usb.SetRestartFlag();
                    //変更パラメータリストを保存
                    SaveParameterNameToDevice();
                    //パラメータ受信
                    ReceiveOperationParameters();

                    reflectflag = 2;
                }
            }
            catch
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// IO端子のライト
        /// </summary>
        /// <returns></returns>
        private bool WriteIOSetting()
        {
            // With IOSettingYes off, nothing is written and the page counts as done.
            if (!IOSettingYes)
            {
                return true;
            }

            // Sixteen input signals are packed four per parameter into P670 to P673, highest index
            // first. Sixteen output signals are packed the same way into P674 to P677.
            int writeP670 = MakeIOinput(3, 0);
            int writeP671 = MakeIOinput(7, 4);
            int writeP672 = MakeIOinput(11, 8);
            int writeP673 = MakeIOinput(15, 12);

            int writeP674 = MakeIOoutput(3, 0);
            int writeP675 = MakeIOoutput(7, 4);
            int writeP676 = MakeIOoutput(11, 8);
            int writeP677 = MakeIOoutput(15, 12);
            try
            {
                // WriteIOdata returns the new value in every case, so each cache ends up equal to
                // the built value whether or not a write was needed.
                ReadP670 = WriteIOdata(ReadP670, writeP670, P670Devicenum);
                ReadP671 = WriteIOdata(ReadP671, writeP671, P671Devicenum);
                ReadP672 = WriteIOdata(ReadP672, writeP672, P672Devicenum);
                ReadP673 = WriteIOdata(ReadP673, writeP673, P673Devicenum);
                ReadP674 = WriteIOdata(ReadP674, writeP674, P674Devicenum);
                ReadP675 = WriteIOdata(ReadP675, writeP675, P675Devicenum);
                ReadP676 = WriteIOdata(ReadP676, writeP676, P676Devicenum);
                ReadP677 = WriteIOdata(ReadP677, writeP677, P677Devicenum);

                // Unlike the unit writers, no parameter reload follows the reflect here.
                if (reflectflag == 0)
                {
                    usb.SetObdeLorRestartFlag(3);
                    usb.SetRestartFlag();
                    //変更パラメータリストを保存
                    SaveParameterNameToDevice();
                    reflectflag = 2;
                }
            }
            catch
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// IO設定値の作成
        /// </summary>
        /// <param name="cnt"></param>
        /// <param name="check"></param>
        /// <returns></returns>
        private int MakeIOinput(int cnt, int check)
        {
            int sendvalue;
            int result = 0;
            // Walks from index cnt down to check, giving each signal two decimal digits, with the
            // highest index in the leading digits. Example: indices 3 to 0 hold 1, 2, 15 and 4,
            // and index 1 is negative. The 15 becomes 16 and then 66, and the result is 1026604,
            // read as 01 02 66 04.
            for (; cnt >= check; cnt--)
            {
                sendvalue = IOinputSignalNum[cnt];
                // Signal numbers above 14 are shifted up by one before packing.
                if (sendvalue > 14)
                {
                    sendvalue++;
                }
                if (IOinputNegative[cnt])
                {
                    // 50 is added for a negative signal. Each final term must stay below 100 to
                    // keep to its own two digits.
                    sendvalue += 50;
                }
                result += sendvalue;
                // There is no multiply after the last index, so four signals produce at most eight
                // digits, which fits in an int.
                if (cnt != check)
                {
                    result *= 100;
                }
            }
            return result;
        }
        /// <summary>
        /// Same packing as MakeIOinput, but without the shift for numbers above 14.
        /// </summary>
        private int MakeIOoutput(int cnt, int check)
        {
            int sendvalue;
            int result = 0;
            for (; cnt >= check; cnt--)
            {
                // Example: indices 3 to 0 holding 1, 2, 3 and 4 with none negative give 1020304.
                sendvalue = IOoutputSignalNum[cnt];

                if (IOoutputNegative[cnt])
                {
                    sendvalue += 50;
                }

                result += sendvalue;
                if (cnt != check)
                {
                    result *= 100;
                }
            }
            return result;
        }
        /// <summary>
        /// Writes to deviceNum offset by RAMtoRomNum only when the cached and new values differ,
        /// logging the address and value and setting reflectflag to 0. The new value is returned
        /// for the caller to cache.
        /// </summary>
        private int WriteIOdata(int read, int write, int deviceNum)
        {
            if (read != write)
            {
                usb.WriteLongData(Usb.DeviceTypes.N_SEV, deviceNum + RAMtoRomNum, write);
                NiEATlog = (deviceNum + RAMtoRomNum).ToString() + "_" + write.ToString();
                reflectflag = 0;
            }
            return write;
        }



        /// <summary>
        /// 各画面の変更時の書込み
        /// </summary>
        /// <returns></returns>
        private bool WriteAdjustData()
        {
            if (WriteParaEnable)
            {
                // Any answer other than Yes returns false, so Next stays on the page. Without
                // WriteParaEnable, no question is asked.
                MessageBoxResult result = ShowTaskModalMessage(WIZARD_CHECK_WRITE_PARADATAS, SOFTWARE_NAME,
                                        MessageBoxButton.YesNo, MessageBoxImage.Exclamation, MessageBoxResult.Cancel);

                if (result != MessageBoxResult.Yes)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// パルス入力でのライト
        /// </summary>
        /// <returns></returns>
        private bool WritePulseInputSetting()
        {
            NiEATlog = "WritePulseOutputSetting_Call";
            // When PulseInputYes is false, nothing is written and the page counts as done.
            if (!PulseInputYes)
            {
                return true;
            }

            // Direction goes into the tens digit and input type into the ones digit; for example,
            // direction 1 and type 2 give 12. This packing holds only while PulseInputTypeIndex
            // stays below 10.
            int pulsedirec = (PulseDirectionIndex * 10) + PulseInputTypeIndex;
            // Parsed outside the try, so non-integer text throws to the caller rather than
            // returning false.
            int pulseSELNumerator = int.Parse(PulseSELNumerator);
            int pulseSELdenominator = int.Parse(PulseSELDenominator);
            try
            {
                if (ReadP470 != pulsedirec)
                {
                    usb.WriteLongData(Usb.DeviceTypes.N_SEV, P470Devicenum, pulsedirec);
                    NiEATlog = "WriteP470" + pulsedirec.ToString();
                    ReadP470 = pulsedirec;
                    reflectflag = 0;
                }
                if (ReadP471 != pulseSELNumerator)
                {
                    usb.WriteLongData(Usb.DeviceTypes.N_SEV, P471Devicenum, pulseSELNumerator);
                    NiEATlog = "WriteP471" + pulseSELNumerator.ToString();
                    ReadP471 = pulseSELNumerator;
                    reflectflag = 0;
                }
                if (ReadP472 != pulseSELdenominator)
                {
                    usb.WriteLongData(Usb.DeviceTypes.N_SEV, P472Devicenum, pulseSELdenominator);
                    NiEATlog = "WriteP472" + pulseSELdenominator.ToString();
                    ReadP472 = pulseSELdenominator;
                    reflectflag = 0;
                }
                if (reflectflag == 0)
                {
                    // A change is followed only by the restart flags and the saved name list. No
                    // parameter reload is done for this page.
                    usb.SetObdeLorRestartFlag(4);
                    usb.SetRestartFlag();
                    //変更パラメータリストを保存
                    SaveParameterNameToDevice();
                    reflectflag = 2;
                }
                NiEATlog = "WritePulseInputSetting_Done";
            }
            catch
            {
                NiEATlog = "WritePulseInputSetting_USB_ERROR";
                return false;
            }

            return true;
        }

        /// <summary>
        /// パルス出力でのライト
        /// </summary>
        /// <returns></returns>
        private bool WritePulseOutputSetting()
        {
            NiEATlog = "WritePulseOutputSetting_Call";
            if (!PulseOutputYes)
            {
                return true;
            }

            // The ones place holds PulseOutputTypeIndex, and the hundreds place holds 100 times
            // what GetSpecifiedDigitValue returns for the current ReadP140, so that part of P140
            // is carried over. Example: type 7, a returned 1 and a VD switch give 7 + 100 + 1000 =
            // 1107.
            int pulsedirec = PulseOutputTypeIndex;
            pulsedirec += 100 * GetSpecifiedDigitValue(ReadP140, 3, 3);

            // For the VD switch type, 1000 is also added into the value.
            if (SwitchType == switchtype.VD)
            {
                pulsedirec += 1000;
            }
            //P141
            int pulseouttype1 = int.Parse(PulseOutNumerator);
            //P142
            int pulseouttype2 = int.Parse(PulseOutDenominator);
            // Numerator and denominator are both parsed before the try even when they will not be
            // written. Invalid text in them therefore throws even for a type index below 6.
            try
            {
                if (ReadP140 != pulsedirec)
                {
                    usb.WriteLongData(Usb.DeviceTypes.N_SEV, P140Devicenum, pulsedirec);
                    NiEATlog = "WriteP140" + pulsedirec.ToString();
                    ReadP140 = pulsedirec;
                    reflectflag = 0;
                }
                //標準出力以外のみ
                if (PulseOutputTypeIndex >= 6)
                {
                    // P141 and P142 are considered only for type indexes of 6 and up. For lower
                    // indexes, their cached values are left as they were.
                    if (ReadP141 != pulseouttype1)
                    {
                        usb.WriteLongData(Usb.DeviceTypes.N_SEV, P141Devicenum, pulseouttype1);
                        NiEATlog = "WriteP141" + pulseouttype1.ToString();
                        ReadP141 = pulseouttype1;
                        reflectflag = 0;
                    }

                    if (ReadP142 != pulseouttype2)
                    {
                        usb.WriteLongData(Usb.DeviceTypes.N_SEV, P142Devicenum, pulseouttype2);
                        NiEATlog = "WriteP142" + pulseouttype2.ToString();
                        ReadP142 = pulseouttype2;
                        reflectflag = 0;
                    }
                }
                if (reflectflag == 0)
                {
                    // Uses restart flag 4, as the pulse input page does.
                    usb.SetObdeLorRestartFlag(4);
                    usb.SetRestartFlag();
                    //変更パラメータリストを保存
                    SaveParameterNameToDevice();
                    reflectflag = 2;
                }
                NiEATlog = "WritePulseOutputSetting_Done";

            }
            catch
            {
                NiEATlog = "WritePulseOutputSetting_USB_ERROR";
                return false;
            }

            return true;


        }
        /// <summary>
        /// テスト駆動の設定のライト
        /// </summary>
        /// <returns></returns>
        private bool WriteTestDriveSetting()
        {
            //P604
            int testdrivetime = (int)(double.Parse(stoptimeTextBox) * 1000d * 1000d) + (DirectionIndex * 10);
            //P606
            int testdrivedist = (int)double.Parse(distanceTextBox);
            //P607
            int testdrivespeed = (int)double.Parse(speedTextBox);
            //P653/P661
            int testdrivediviation = int.Parse(DeviationRangeTextBlock);
            // P604 is the stop time multiplied by 1,000,000, truncated, plus ten times
            // DirectionIndex; "0.5" with direction 1 gives 500010. Distance and speed are parsed
            // as double and truncated, so "12.9" becomes 12. All these parses run before the try,
            // so bad text throws to the caller.
            try
            {
                bool writeflag = false;
                // Current values are read from the device on each call instead of being taken from
                // cached ReadP fields, and no cache is updated afterwards.
                int readP604 = usb.ReadLongData(Usb.DeviceTypes.N_SEV, P604Devicenum);
                int readP606 = usb.ReadLongData(Usb.DeviceTypes.N_SEV, P606Devicenum);
                int readP607 = usb.ReadLongData(Usb.DeviceTypes.N_SEV, P607Devicenum);
                // Address 1306 is used directly for P653, both in this read and in the write
                // below.
                int readP653 = usb.ReadLongData(Usb.DeviceTypes.N_SEV, 1306);
                int readP661 = usb.ReadLongData(Usb.DeviceTypes.N_SEV, P661Devicenum);
                int readP210 = usb.ReadLongData(Usb.DeviceTypes.N_SEV, P210Devicenum);
                int readP211 = usb.ReadLongData(Usb.DeviceTypes.N_SEV, P211Devicenum);


                if (readP604 != testdrivetime)
                {
                    usb.WriteLongData(Usb.DeviceTypes.N_SEV, P604Devicenum, testdrivetime);
                    NiEATlog = "WriteP604" + testdrivetime.ToString();
                    writeflag = true;
                }
                if (readP606 != testdrivedist)
                {
                    usb.WriteLongData(Usb.DeviceTypes.N_SEV, P606Devicenum, testdrivedist);
                    NiEATlog = "WriteP606" + testdrivedist.ToString();
                    writeflag = true;
                }
                if (readP607 != testdrivespeed)
                {
                    usb.WriteLongData(Usb.DeviceTypes.N_SEV, P607Devicenum, testdrivespeed);
                    NiEATlog = "WriteP607" + testdrivespeed.ToString();
                    writeflag = true;
                }

                //現在位置偏差幅
                if (SelectPN1)
                {
                    // SelectPN1 decides whether P653 or P661 receives the deviation value. Each
                    // branch also sets the TargetDeviation text and DeviationHeight, 20 here and
                    // 30 in the other branch.
                    if (readP653 != testdrivediviation)
                    {
                        usb.WriteLongData(Usb.DeviceTypes.N_SEV, 1306, testdrivediviation);
                        NiEATlog = "P653Devicenum" + testdrivediviation.ToString();
                        writeflag = true;
                    }
                    TargetDeviation = WIZARD_DEVIATION;
                    DeviationHeight = 20;
                }
                else
                {
                    if (readP661 != testdrivediviation)
                    {
                        usb.WriteLongData(Usb.DeviceTypes.N_SEV, P661Devicenum, testdrivediviation);
                        NiEATlog = "P661Devicenum" + testdrivediviation.ToString();
                        writeflag = true;
                    }
                    TargetDeviation = WIZARD_TARGET_DEVIATION;
                    DeviationHeight = 30;
                }
                //駆動機構
                if (readP210 != P210default)
                {
                    // P210 is forced to P210default and P211 to 10 regardless of the page inputs,
                    // so they are written whenever the device holds something else.
                    usb.WriteLongData(Usb.DeviceTypes.N_SEV, P210Devicenum, P210default);
                    NiEATlog = "P210Devicenum" + P210default.ToString();
                    writeflag = true;
                }
                //現在位置検出単位
                if (readP211 != 10)
                {
                    usb.WriteLongData(Usb.DeviceTypes.N_SEV, P211Devicenum, 10);
                    NiEATlog = "P211Devicenum" + 10.ToString();
                    writeflag = true;
                }

                // Only the parameter-name list is saved, and only if something was written. This
                // writer sets no restart flag and leaves reflectflag alone.
                if (writeflag)
                {
                    SaveParameterNameToDevice();
                }

                NiEATlog = "WriteTestDriveSetting_Done";
            }
            catch
            {
                NiEATlog = "WriteTestDriveSetting_USB_ERROR";
                return false;

            }

            return true;
        }
        /// <summary>
        /// 原点への移動の設定
        /// </summary>
        /// <returns></returns>
        private bool WriteHomeMoveSetting()
        {
            //P477
            int homemovetype = HomeTypeIndex;
            //P478
            int homemovedirec = (HomeDirectionIndex * 1000) + HomeMarkerIndex;
            //P479
            int homemoveacce = (int)(double.Parse(HomeAccTimeTextBox) * 10);
            //P480
            int homemovedece = (int)(double.Parse(HomeDecTimeTextBox) * 10);
            //P481
            int homemovespeed = int.Parse(HomeSpeedTextBox);
            //P482
            int homemovecreep = int.Parse(HomeCreepSpeedTextBox);
            //P483
            int homemoveconst = int.Parse(HomeConstTextBox);
            //P484
            int homemovedist = int.Parse(HomeSetDistanceTextBox);
            // Values are packed before the try. P478 puts HomeDirectionIndex in the thousands and
            // HomeMarkerIndex below it, so 1 and 3 give 1003. Acceleration and deceleration times
            // are multiplied by 10 and truncated, so "0.25" gives 2. Any parse failure throws to
            // the caller.
            try
            {
                bool writeflag = false;
                // Each value is compared against a fresh device read, and only the differing ones
                // are written.
                int readP477 = usb.ReadLongData(Usb.DeviceTypes.N_SEV, P477Devicenum);
                int readP478 = usb.ReadLongData(Usb.DeviceTypes.N_SEV, P478Devicenum);
                int readP479 = usb.ReadLongData(Usb.DeviceTypes.N_SEV, P479Devicenum);
                int readP480 = usb.ReadLongData(Usb.DeviceTypes.N_SEV, P480Devicenum);
                int readP481 = usb.ReadLongData(Usb.DeviceTypes.N_SEV, P481Devicenum);
                int readP482 = usb.ReadLongData(Usb.DeviceTypes.N_SEV, P482Devicenum);
                int readP483 = usb.ReadLongData(Usb.DeviceTypes.N_SEV, P483Devicenum);
                int readP484 = usb.ReadLongData(Usb.DeviceTypes.N_SEV, P484Devicenum);
                if (readP477 != homemovetype)
                {
                    usb.WriteLongData(Usb.DeviceTypes.N_SEV, 954, homemovetype);
                    NiEATlog = "WriteP477" + homemovetype.ToString();
                    writeflag = true;
                }
                if (readP478 != homemovedirec)
                {
                    usb.WriteLongData(Usb.DeviceTypes.N_SEV, 956, homemovedirec);
                    NiEATlog = "WriteP478" + homemovedirec.ToString();
                    writeflag = true;
                }
                if (readP479 != homemoveacce)
                {
                    usb.WriteLongData(Usb.DeviceTypes.N_SEV, 958, homemoveacce);
                    NiEATlog = "WriteP479" + homemoveacce.ToString();
                    writeflag = true;
                }
                if (readP480 != homemovedece)
                {
                    usb.WriteLongData(Usb.DeviceTypes.N_SEV, TuningLvDevicenum, homemovedece);
                    NiEATlog = "WriteP480" + homemovedece.ToString();
                    writeflag = true;
                }
                if (readP481 != homemovespeed)
                {
                    usb.WriteLongData(Usb.DeviceTypes.N_SEV, 962, homemovespeed);
                    NiEATlog = "WriteP481" + homemovespeed.ToString();
                    writeflag = true;
                }
                if (readP482 != homemovecreep)
                {
                    usb.WriteLongData(Usb.DeviceTypes.N_SEV, 964, homemovecreep);
                    NiEATlog = "WriteP482" + homemovecreep.ToString();
                    writeflag = true;
                }
                if (readP483 != homemoveconst)
                {
                    usb.WriteLongData(Usb.DeviceTypes.N_SEV, 966, homemoveconst);
                    NiEATlog = "WriteP483" + homemoveconst.ToString();
                    writeflag = true;
                }
                if (readP484 != homemovedist)
                {
                    usb.WriteLongData(Usb.DeviceTypes.N_SEV, 968, homemovedist);
                    NiEATlog = "WriteP484" + homemovedist.ToString();
                    writeflag = true;
                }


                // As in the test drive writer, only the parameter-name list is saved, and only
                // when at least one write happened.
                if (writeflag)
                {
                    SaveParameterNameToDevice();
                }
                NiEATlog = "WriteHomeMoveSetting_Done";

            }
            catch
            {
                // A USB failure is logged and reported as false; writes that already went through
                // before it are not undone here.
                NiEATlog = "WriteHomeMoveSetting_USB_ERROR";
                return false;

            }

            return true;
        }
        #endregion
    }
}
