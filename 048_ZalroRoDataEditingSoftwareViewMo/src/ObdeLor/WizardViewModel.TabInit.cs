/*
 * Prepares each tab of the wizard from the drive. The Init methods read a group of parameters
 * through usb.ReadLongData, derive display values from them, and set the visibility and enable
 * flags that the view binds to. If any read throws, the method writes a tag to NiEATlog and
 * returns false, and the steps after its try block do not run. IOsettingInit also reads default
 * I/O assignments from a compressed CSV settings file and unpacks the P670–P677 values into
 * per-slot signal numbers and inversion flags. Both result initializers end in
 * ObdeLorResultIniCommon, which settles the parameter-write state, handles a lost USB link and
 * resets the step to X_start.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Practices.Prism.Commands;
using System.IO.Compression;

using Microsoft.Win32;

using ZalroRo.Application.Data;
using ZalroRo.Application.DeviceControls;
using ZalroRo.Application.Usb;
using ZalroRo.Common.Command;
using ZalroRo.Common.Config;
using ZalroRo.Common.Mvvm;
using ZalroRo.Common.Utility;
using ZalroRo.Service;
using ZalroRo.Service.Status;
using ZalroRo.Service.UnitSystem;
using ZalroRo.GraphDataConverter;
using ZalroRo.DataEditingSoftware.WindowSettings;
using ZalroRo.Service.IOData;
using ZalroRo.Service.Parameter;
using posdata = ZalroRo.Application.Data.ObdeLorData.posdata;
using step = ZalroRo.Application.Data.ObdeLorData.step;

namespace ZalroRo.DataEditingSoftware.ViewModels.ObdeLor
{
    public partial class WizardViewModel : ViewModelBase
    {
        /// <summary>
        /// パルス出力初期化
        /// </summary>
        /// <returns></returns>
        private bool PulseOutputInit()
        {
            // Holds the pulse-output top speed from the first nonzero parameter among P082, P067
            // and P014, read in that order.
            double UserMaxSpeed;

            try
            {
                //各データを取得する
                this.ReadP060 = this.usb.ReadLongData(Usb.DeviceTypes.Dratelio, this.P060Devicenum, Usb.AccessModeCheck.Normal);
                this.ReadP061 = this.usb.ReadLongData(Usb.DeviceTypes.Dratelio, this.P061Devicenum, Usb.AccessModeCheck.Normal);
                this.ReadP140 = this.usb.ReadLongData(Usb.DeviceTypes.Dratelio, this.P140Devicenum, Usb.AccessModeCheck.Normal);
                this.ReadP141 = this.usb.ReadLongData(Usb.DeviceTypes.Dratelio, this.P141Devicenum, Usb.AccessModeCheck.Normal);               
                this.ReadP142 = this.usb.ReadLongData(Usb.DeviceTypes.Dratelio, this.P142Devicenum, Usb.AccessModeCheck.Normal);  

                //   下記の値が単位上限速度（PULSE出力用）パラメータ
                UserMaxSpeed = this.usb.ReadLongData(Usb.DeviceTypes.Dratelio, this.P082Devicenum, Usb.AccessModeCheck.Normal);
                // The fallback chain reads only as far as it needs. For example, P082 = 0 and P067
                // = 2500 gives 2500, and P014 is never read. If all three are zero, the value
                // stays 0.
                if (UserMaxSpeed == 0)
                {
                    UserMaxSpeed = this.usb.ReadLongData(Usb.DeviceTypes.Dratelio, this.P067Devicenum, Usb.AccessModeCheck.Normal);
                    if (UserMaxSpeed == 0)
                    {
                        UserMaxSpeed = this.usb.ReadLongData(Usb.DeviceTypes.Dratelio, this.P014Devicenum, Usb.AccessModeCheck.Normal);
                    }
                }
                
            }
            catch
            {
                // Any exception from the reads above lands here. Fields already assigned by
                // earlier reads keep their new values, and none of the display properties below
                // are touched.
                this.NiEATlog = "PulseOutputInit_USB_ERROR";
                return false;
            }

            //p140
            PulseOutputTypeIndex = GetSpecifiedDigitValue(ReadP140, 1, 2);
            // Numerator and denominator are shown as the raw integers read from P141 and P142.
            PulseOutNumerator = ReadP141.ToString();
            PulseOutDenominator = ReadP142.ToString();

            // Division is in double, so 1500 becomes 1.5 before it is formatted with F1.
            PulseUserMaxspeedText = (UserMaxSpeed / 1000).ToString(F1);
            // Keeps one decimal by truncating rather than rounding. With P061 = 131072: 25000000 /
            // 131072 × 60 = 11444.09…, then ×10 = 114440.9, truncated to 114440, then /10 =
            // 11444.0. The numerator is a double literal, so a P061 of zero gives infinity rather
            // than an exception.
            PulseSampleMaxrpm = Math.Truncate((25000000.0 / ReadP061 * 60) * 10) / 10;

            if(PulseOutputYes == false && PulseOutputNo == false)
            {
                // Next stays disabled until one of the two pulse-output choices is selected.
                this.NextbuttonEnable = false;
            }


            return true;
        }

        /// <summary>
        /// IO信号設定初期化
        /// </summary>
        /// <returns>初期化の成功 or 失敗</returns>
        private bool IOsettingInit()
        {
            // htmt counts the output rows collected. addi first counts skipped header lines and is
            // then reused as the input row counter.
            int htmt;
            int addi;
            string settingfile;

            // Each of these arrays has room for only 16 entries. The parse loop below fills
            // datacopyin without a bound check, so the number of input rows in the file must not
            // exceed 16.
            string[] datacopyin = new string[16];
            // Output collection stops once 16 rows are stored, so this array cannot overrun.
            string[] datacopyout = new string[16];

            //NICE3000用種類設定CSV名称設定
            settingfile = MakeSettingParameterFilePath();

            // Each of P670–P677 packs four two-digit signal codes. P670–P673 are inputs and
            // P674–P677 are outputs, as unpacked by ReflectIOinput and ReflectIOoutput.
            try
            {
                //各データを取得する
                this.ReadP670 = this.usb.ReadLongData(Usb.DeviceTypes.Dratelio, this.P670Devicenum, Usb.AccessModeCheck.Normal);
                this.ReadP671 = this.usb.ReadLongData(Usb.DeviceTypes.Dratelio, this.P671Devicenum, Usb.AccessModeCheck.Normal);
                this.ReadP672 = this.usb.ReadLongData(Usb.DeviceTypes.Dratelio, this.P672Devicenum, Usb.AccessModeCheck.Normal);
                this.ReadP673 = this.usb.ReadLongData(Usb.DeviceTypes.Dratelio, this.P673Devicenum, Usb.AccessModeCheck.Normal);
                this.ReadP674 = this.usb.ReadLongData(Usb.DeviceTypes.Dratelio, this.P674Devicenum, Usb.AccessModeCheck.Normal);
                this.ReadP675 = this.usb.ReadLongData(Usb.DeviceTypes.Dratelio, this.P675Devicenum, Usb.AccessModeCheck.Normal);
                this.ReadP676 = this.usb.ReadLongData(Usb.DeviceTypes.Dratelio, this.P676Devicenum, Usb.AccessModeCheck.Normal);
                this.ReadP677 = this.usb.ReadLongData(Usb.DeviceTypes.Dratelio, this.P677Devicenum, Usb.AccessModeCheck.Normal);

            }
            catch
            {
                this.NiEATlog = "IOsettingInit_USB_ERROR";
                return false;
            }

            // VA shows inputs 5–8 and outputs 3–4. VD shows only input 5 and output 3. Any other
            // switch type leaves these flags as they were.
            switch (this.SwitchType)
            {
                case switchtype.VA:
                    this.IOinput5Visibility = true;
                    this.IOinput6Visibility = true;
                    this.IOinput7Visibility = true;
                    this.IOinput8Visibility = true;
                    this.IOoutput3Visibility = true;
                    this.IOoutput4Visibility = true;
                    break;
                case switchtype.VD:
                    this.IOinput5Visibility = true;
                    this.IOinput6Visibility = false;
                    this.IOinput7Visibility = false;
                    this.IOinput8Visibility = false;
                    this.IOoutput3Visibility = true;
                    this.IOoutput4Visibility = false;
                    break;
            }

            // The settings CSV is stored as a zip archive. It is decompressed fully into memory
            // and read from there.
            MemoryStream stream = new MemoryStream(ArchiverUtility.DecompressZipToByte(settingfile, "ZIP_PASSWORD_PLACEHOLDER"));
            try
            {
                StreamReader reader = new StreamReader(stream, new UTF8Encoding(false));
                try
                {
                    htmt = 0;
                    // The first 500 lines are skipped unread, so rows of interest must come after
                    // them.
                    for (addi = 0; addi < 500; addi++)
                    {
                        reader.ReadLine();
                    }
                    //読み込み実行
                    addi = 0;

                    //P-700用のNICE3000用
                    while (!reader.EndOfStream)
                    {
                        var line = reader.ReadLine();
                        // Splitting on the double quote puts quoted fields at odd indexes. For
                        // example, "P670","a",… splits to "", "P670", ",", "a", …. So values[1] is
                        // the first quoted field and values[15] is the eighth. A line with no
                        // quote makes values[1] throw, and nothing here catches it.
                        var values = line.Split('"');

                        string paramve = values[1];

                        // Input defaults are stored in the order their rows appear in the file,
                        // not by parameter number.
                        if (paramve == "P670" || paramve == "P671" || paramve == "P672" || paramve == "P673")
                        {
                            datacopyin[addi] = values[15];
                            addi++;
                        }
                        else if (paramve == "P674" || paramve == "P675" || paramve == "P676" || paramve == "P677")
                        {
                            datacopyout[htmt] = values[15];
                            htmt++;
                            // Reading ends at the 16th output row, so any input rows after it are
                            // never read.
                            if (htmt == 16)
                            {
                                break;
                            }
                        }
                    }

                }
                finally
                {
                    if (reader != null)
                    {
                        reader.Dispose();
                    }
                }
            }
            finally
            {
                if (stream != null)
                {
                    stream.Dispose();
                }
            }

            //IO信号文言
            //入力設定用
            this.IOinputSignal = this.PARAMETER_INPUT_OUTPUT_CANDIDATE[(int)this.SwitchType, 0].Split('|');
            // SwitchType's numeric value selects the row of candidate names (column 0 inputs,
            // column 1 outputs). Both lists must be filled before SetIOinivalue, which indexes
            // into them.
            this.IOoutputSignal = this.PARAMETER_INPUT_OUTPUT_CANDIDATE[(int)this.SwitchType, 1].Split('|');

            //入力値のセット
            SetIOinivalue(datacopyin, datacopyout);

            //P-700用
            this.ReflectIOinput(0, ReadP670);
            // Each parameter covers four consecutive slots. P670 fills slots 0–3, and P671, P672
            // and P673 start at 4, 8 and 12, giving 16 input slots.
            this.ReflectIOinput(4, ReadP671);
            this.ReflectIOinput(8, ReadP672);
            this.ReflectIOinput(12, ReadP673);
            // Outputs use the same layout: P674–P677 fill slots 0–3, 4–7, 8–11 and 12–15.
            this.ReflectIOoutput(0, ReadP674);
            this.ReflectIOoutput(4, ReadP675);
            this.ReflectIOoutput(8, ReadP676);
            this.ReflectIOoutput(12, ReadP677);


            // Signals the view to re-read all eight I/O properties only after every slot has been
            // filled.
            this.RaisePropertyChanged(() => this.IOinputSignal);
            this.RaisePropertyChanged(() => this.IOoutputSignal);
            this.RaisePropertyChanged(() => this.IOinputInitial);
            this.RaisePropertyChanged(() => this.IOoutputInitial);
            this.RaisePropertyChanged(() => this.IOinputSignalNum);
            this.RaisePropertyChanged(() => this.IOinputNegative);
            this.RaisePropertyChanged(() => this.IOoutputSignalNum);
            this.RaisePropertyChanged(() => this.IOoutputNegative);

            return true;
        }

        /// <summary>
        /// IO信号設定初期値設定
        /// </summary>
        private void SetIOinivalue(string[] inputinit, string[] outputinit)
        {
            // Converts the default codes from the CSV into display text. A null entry (no matching
            // row) leaves that slot's initial text unchanged.
            int addinit;

            // Input codes of 50 or more are inverted: 50 is subtracted and "*" appended. After
            // that, codes above 15 move down by one, matching ReflectIOinput. Example: "66" → 16 →
            // 15 gives IOinputSignal[15] + "*". "07" gives IOinputSignal[7]. int.Parse throws on
            // non-numeric text.
            for (int i = 0; i < inputinit.Count(); i++)
            {
                if (inputinit[i] != null)
                {
                    addinit = int.Parse(inputinit[i]);
                    if (addinit > 49)
                    {
                        addinit = addinit - 50;
                        if (addinit > 15)
                        {
                            addinit = addinit - 1;
                        }
                        this.IOinputInitial[i] = this.IOinputSignal[addinit] + "*";
                    }
                    else
                    {
                        if (addinit > 15)
                        {
                            addinit = addinit - 1;
                        }
                        this.IOinputInitial[i] = this.IOinputSignal[addinit];
                    }
                }
            }

            // Output codes get the 50 inversion offset but no shift above 15. For example, "52"
            // gives IOoutputSignal[2] + "*".
            for (int i = 0; i < outputinit.Count(); i++)
            {
                if (outputinit[i] != null)
                {
                    addinit = int.Parse(outputinit[i]);
                    if (addinit > 49)
                    {
                        addinit = addinit - 50;
                        this.IOoutputInitial[i] = this.IOoutputSignal[addinit] + "*";
                    }
                    else
                    {
                        this.IOoutputInitial[i] = this.IOoutputSignal[addinit];
                    }
                }
            }
        }

        /// <summary>
        /// IO信号入力文字反映
        /// </summary>
        /// <param name="cnt">配列添え字開始位置</param>
        /// <param name="tmpi">参照パラメータ値</param>
        private void ReflectIOinput(int cnt, int tmpi)
        {
            // Takes two decimal digits per slot, lowest pair first. Example with cnt = 0 and tmpi
            // = 16550201: slot 0 gets 1, slot 1 gets 2, slot 2 gets 5 inverted (from 55), and slot
            // 3 gets 15 (16 shifted down).
            for (int i = cnt; i < cnt + 4; i++)
            {
                int tmppara = tmpi % 100;
                tmpi /= 100;

                bool negaorposi;
                if (tmppara > 49)
                {
                    tmppara -= 50;
                    negaorposi = true;
                }
                else
                {
                    negaorposi = false;
                }

                //入力値に合わせてIP12に対応した番号に戻す
                if (tmppara > 15)
                {
                    // This is the same shift SetIOinivalue applies, so SignalNum and the initial
                    // text point at the same candidate.
                    tmppara--;
                }
                //IP12がIP13になることを反映
                IOinputSignalNum[i] = tmppara;
                IOinputNegative[i] = negaorposi;
            }
        }

        /// <summary>
        /// IO信号出力文字反映
        /// </summary>
        /// <param name="cnt">配列添え字開始位置</param>
        /// <param name="tmpi">参照パラメータ値</param>
        private void ReflectIOoutput(int cnt, int tmpi)
        {
            // Same two-digit unpacking as ReflectIOinput, without the shift above 15. For example,
            // tmpi = 5200 gives slot cnt = 0, slot cnt+1 = 2 inverted, and the last two slots 0.
            for (int i = cnt; i < cnt + 4; i++)
            {
                int tmppara = tmpi % 100;
                tmpi /= 100;

                bool negaorposi;
                if (tmppara > 49)
                {
                    tmppara -= 50;
                    negaorposi = true;
                }
                else
                {
                    negaorposi = false;
                }

                IOoutputSignalNum[i] = tmppara;
                IOoutputNegative[i] = negaorposi;
            }
        }

        /// <summary>
        /// NiEAT設定初期化
        /// </summary>
        /// <returns>初期化の成功 or 失敗</returns>
        private bool ObdeLorSettingInit()
        {
            // All reads and derived torque and inertia values sit inside one try block. A failure
            // in GetrInertia or ReceiveOperationParameters is therefore reported with the same USB
            // error tag.
            try
            {
                //各データを取得する
                this.ReadP012 = this.usb.ReadLongData(Usb.DeviceTypes.Dratelio, this.P012Devicenum, Usb.AccessModeCheck.Normal);
                this.ReadP013 = this.usb.ReadLongData(Usb.DeviceTypes.Dratelio, this.P013Devicenum, Usb.AccessModeCheck.Normal);
                this.ReadP015 = this.usb.ReadLongData(Usb.DeviceTypes.Dratelio, this.P015Devicenum, Usb.AccessModeCheck.Normal); 
                this.ReadP061 = this.usb.ReadLongData(Usb.DeviceTypes.Dratelio, this.P061Devicenum, Usb.AccessModeCheck.Normal);
                this.ReadP080 = this.usb.ReadLongData(Usb.DeviceTypes.Dratelio, this.P080Devicenum, Usb.AccessModeCheck.Normal);
                this.ReadP081 = this.usb.ReadLongData(Usb.DeviceTypes.Dratelio, this.P081Devicenum, Usb.AccessModeCheck.Normal);
                this.ReadP160 = this.usb.ReadLongData(Usb.DeviceTypes.Dratelio, this.P160Devicenum, Usb.AccessModeCheck.Normal);
                this.ReadP161 = this.usb.ReadLongData(Usb.DeviceTypes.Dratelio, this.P161Devicenum, Usb.AccessModeCheck.Normal);
                this.ReadP162 = this.usb.ReadLongData(Usb.DeviceTypes.Dratelio, this.P162Devicenum, Usb.AccessModeCheck.Normal);
                this.ReadP163 = this.usb.ReadLongData(Usb.DeviceTypes.Dratelio, this.P163Devicenum, Usb.AccessModeCheck.Normal);
                this.ReadP164 = this.usb.ReadLongData(Usb.DeviceTypes.Dratelio, this.P164Devicenum, Usb.AccessModeCheck.Normal);
                this.ReadP231 = this.usb.ReadLongData(Usb.DeviceTypes.Dratelio, this.P231Devicenum, Usb.AccessModeCheck.Normal);

                this.GetrInertia();

                //設定切替値計算
                double MAXTorque1SwitchingValue = (this.ReadP012 * PulseSampleFreqMIN
                    * this.ReadP015 * 0.0001);

                //回転方向によって使い分ける
                if (this.ReadP080 > this.ReadP013 * 10)
                {
                    // Each direction's limit is MAXTorque1SwitchingValue (P012 ×
                    // PulseSampleFreqMIN × P015 × 0.0001) times the smaller of P080/1000 and
                    // P013/100. P080 is compared against P013 × 10, so both scales agree. Example
                    // with P013 = 300: P080 = 2500 gives ×2.5, and P080 = 3500 is capped at ×3.
                    // Equality takes the else branch, which gives the same product.
                    this.pMaxttrq = MAXTorque1SwitchingValue * this.ReadP013 / 100;
                }
                else
                {
                    this.pMaxttrq = MAXTorque1SwitchingValue * this.ReadP080 / 1000;
                }
                // The same cap applies to the other direction, using P081 for mMaxttrq.
                if (this.ReadP081 > this.ReadP013 * 10)
                {
                    this.mMaxttrq = MAXTorque1SwitchingValue * this.ReadP013 / 100;
                }
                else
                {
                    this.mMaxttrq = MAXTorque1SwitchingValue * this.ReadP081 / 1000;
                }

                // P160 acts as a decimal exponent on P231. For example, P231 = 1234 and P160 = 2
                // gives 12.34.
                this.currentInertia = (ReadP231 * Math.Pow(10, -ReadP160));

                // Operation parameters are received only on the first successful pass. If that
                // call throws, firstread stays true and the receive is tried again next time.
                if (this.firstread)
                {
                    this.ReceiveOperationParameters();
                    this.firstread = false;
                }
            }
            catch
            {
                this.NiEATlog = "ObdeLorSettingInit_USB_ERROR";
                return false;
            }
           
            // The cast to double comes before any division, so nothing is truncated. Example: P061
            // = 10000, P164 = 4, P163 = 3, P162 = 5 gives 10000 / 4 × 3 / 5 = 1500. This runs
            // outside the try block. A zero P164 or P162 gives infinity or NaN rather than an
            // exception.
            this.FBpulsetoPulse = (double)this.ReadP061 / this.ReadP164 * this.ReadP163 / this.ReadP162;

            this.DeviationRangeTextBlock = this.DeviationRangeTextBlock;

            this.StartbuttonEnable = true;
            this.ParadiffVisibility = false;
            this.AdjustGraphVisibility = false;
            this.DataCopyVisibility = false;
            this.firstdraw = true;
            this.ResultColor = false;
            this.SetUpdateflag();
            this.UpdateChart();
            this.ExplainPanelEnable = true;

            // Tuning modes show the setting, direction and redraw controls.
            // Sweep_FrequencyResponse shows only direction, and FrequencyResponse hides all three.
            // Other modes keep their current flags.
            switch (this.SelectedMode)
            {
                case tuneselect.ObdeLor:
                case tuneselect.ObdeLor_AI:                
                case tuneselect.Positioning:
                case tuneselect.AllAdjust:
                    this.SettingVisibility = true;
                    this.SettingDirVisibility = true;
                    this.GraphredrawVisibility = true;
                    break;
                case tuneselect.Sweep_FrequencyResponse:
                    this.SettingVisibility = false;
                    this.SettingDirVisibility = true;
                    this.GraphredrawVisibility = false;                   
                    break;
                case tuneselect.FrequencyResponse:
                    this.SettingVisibility = false;
                    this.SettingDirVisibility = false;
                    this.GraphredrawVisibility = false;                    
                    break;
            }

            this.MotorValueUpdate();

            // Status is reset on both the view model and nd, so neither shows a previous run's
            // result.
            this.StatusTextBlock = this.NO_DATA;
            this.nd.StatusTextBlock = this.NO_DATA;
            this.ExplainSettingTitleTextBlock = "";
            this.ExplainSettingTextBlock = "";
            return true;
        }

        /// <summary>
        /// NiEAT結果初期化
        /// </summary>
        private void ObdeLorResultInit()
        {
            // With two or more entries, the chattering text comes from the second-to-last entry
            // rather than the last. Otherwise it falls back to nd's deviation text.
            if (this.nd.PosDataList.Count > 1)
            {
                this.ResultChatTextBox = this.nd.PosDataList[this.nd.PosDataList.Count - 2].chat;
            }
            else
            {
                this.ResultChatTextBox = this.nd.DeviationChatteringTextBlock;
            }

            double tPeakTorqueTextBlock = 0;
            double tMax;
            int tPeakCount;
            // The peak is taken over at most the last four entries, or over all entries if there
            // are fewer. It is the largest absolute value of ptrq and ntrq. For example, entries
            // "120.5" and "-130.2" give 130.2. double.Parse throws on non-numeric text.
            tPeakCount = this.nd.PosDataList.Count - 4;

            if(tPeakCount < 0)
            {
                tPeakCount = 0;
            }
            for (int i = tPeakCount; i < this.nd.PosDataList.Count; i++)
            {
                tMax = Math.Abs(double.Parse(this.nd.PosDataList[i].ptrq));
                if (tPeakTorqueTextBlock < tMax) tPeakTorqueTextBlock = tMax;
                tMax = Math.Abs(double.Parse(this.nd.PosDataList[i].ntrq));
                if (tPeakTorqueTextBlock < tMax) tPeakTorqueTextBlock = tMax;
            }
            this.ResultPeakTorqueTextBox = tPeakTorqueTextBlock.ToString(this.F1);

            // MotorMaxCurrent of 0 turns both colors off. Otherwise, with MotorMaxCurrent = 300: a
            // peak of exactly 300 sets UsePeakTorqueColor, 280 (above 270) sets PeakTorqueColor,
            // and 250 sets neither.
            if (this.nd.MotorMaxCurrent == 0)
            {
                this.PeakTorqueColor = false;
                this.UsePeakTorqueColor = false;
            }
            else if (tPeakTorqueTextBlock == this.nd.MotorMaxCurrent)
            {
                this.PeakTorqueColor = false;
                this.UsePeakTorqueColor = true;
            }
            else if (tPeakTorqueTextBlock > this.nd.MotorMaxCurrent * 0.9)
            {
                this.PeakTorqueColor = true;
                this.UsePeakTorqueColor = false;
            }
            else
            {
                this.PeakTorqueColor = false;
                this.UsePeakTorqueColor = false;
            }

            // This path draws chattering, unlike NiEATAIResultInit, which clears Chatdrawflag.
            this.nd.Chatdrawflag = true;
            this.ObdeLorResultIniCommon();
        }

        /// <summary>
        /// NiEAT設定初期化
        /// </summary>
        /// <returns>初期化の成功 or 失敗</returns>
        private bool NiEATAISettingInit()
        {
            // Works like ObdeLorSettingInit but first turns measurement status off. It also reads
            // P060 and P170 instead of P162–P164 and computes no FBpulsetoPulse.
            try
            {
                this.MeasurementStatusToOff();
                //各データを取得する
                this.ReadP012 = this.usb.ReadLongData(Usb.DeviceTypes.Dratelio, this.P012Devicenum, Usb.AccessModeCheck.Normal);
                this.ReadP013 = this.usb.ReadLongData(Usb.DeviceTypes.Dratelio, this.P013Devicenum, Usb.AccessModeCheck.Normal);
                this.ReadP015 = this.usb.ReadLongData(Usb.DeviceTypes.Dratelio, this.P015Devicenum, Usb.AccessModeCheck.Normal);
                this.ReadP060 = this.usb.ReadLongData(Usb.DeviceTypes.Dratelio, this.P060Devicenum, Usb.AccessModeCheck.Normal);
                this.ReadP061 = this.usb.ReadLongData(Usb.DeviceTypes.Dratelio, this.P061Devicenum, Usb.AccessModeCheck.Normal);
                this.ReadP080 = this.usb.ReadLongData(Usb.DeviceTypes.Dratelio, this.P080Devicenum, Usb.AccessModeCheck.Normal);
                this.ReadP081 = this.usb.ReadLongData(Usb.DeviceTypes.Dratelio, this.P081Devicenum, Usb.AccessModeCheck.Normal);
                this.ReadP160 = this.usb.ReadLongData(Usb.DeviceTypes.Dratelio, this.P160Devicenum, Usb.AccessModeCheck.Normal);
                this.ReadP170 = this.usb.ReadLongData(Usb.DeviceTypes.Dratelio, this.P170Devicenum, Usb.AccessModeCheck.Normal);
                this.ReadP161 = this.usb.ReadLongData(Usb.DeviceTypes.Dratelio, this.P161Devicenum, Usb.AccessModeCheck.Normal);
                this.ReadP231 = this.usb.ReadLongData(Usb.DeviceTypes.Dratelio, this.P231Devicenum, Usb.AccessModeCheck.Normal);

                this.GetrInertia();

                //設定切替値計算
                double MAXTorque1SwitchingValue = (this.ReadP012 * PulseSampleFreqMIN
                    * this.ReadP015 * 0.0001);
                //回転方向によって使い分ける
                if (this.ReadP080 > this.ReadP013 * 10)
                {
                    this.pMaxttrq = MAXTorque1SwitchingValue * this.ReadP013 / 100;
                }
                else
                {
                    this.pMaxttrq = MAXTorque1SwitchingValue * this.ReadP080 / 1000;
                }
                if (this.ReadP081 > this.ReadP013 * 10)
                {
                    this.mMaxttrq = MAXTorque1SwitchingValue * this.ReadP013 / 100;
                }
                else
                {
                    this.mMaxttrq = MAXTorque1SwitchingValue * this.ReadP081 / 1000;
                }


                this.currentInertia = (ReadP231 * Math.Pow(10, -ReadP160));

                // On passes after the first, CheckUseHome runs instead of receiving operation
                // parameters.
                if (this.firstread)
                {
                    this.ReceiveOperationParameters();
                    this.firstread = false;
                }
                else
                {
                    //非パラメータ読み込み時のみ、P-234の確認を行う
                    this.CheckUseHome();
                }
            }
            catch
            {
                this.NiEATlog = "NiEATAISettingInit_USB_ERROR";
                return false;
            }

            this.SettingVisibility = true;
            this.SettingDirVisibility = true;
            this.GraphredrawVisibility = true;
            this.StartbuttonEnable = true;
            this.ParadiffVisibility = false;
            this.AdjustGraphVisibility = false;
            this.DataCopyVisibility = false;
            this.ResultColor = false;
            this.firstdraw = true;
            this.SetUpdateflag();
            this.UpdateChart();
            this.SettingPanelVisibility = true;
            this.ExplainPanelEnable = true;

            // Clears the AI run's lists so a new run does not draw or copy data from the previous
            // one. This is skipped when no instance exists yet.
            if (this.ObdeLor_AI_Instance != null)
            {
                this.ObdeLor_AI_Instance.PosDataList.Clear();
                this.ObdeLor_AI_Instance.DrawDataList.Clear();
            }

            this.MotorValueUpdate();
            this.ExplainSettingTitleTextBlock = "";
            this.ExplainSettingTextBlock = "";
            return true;
        }

        /// <summary>
        /// ObdeLor(AT)結果初期化
        /// </summary>
        private void NiEATAIResultInit()
        {
            NiEATAIDone = true;
        this.ResultChatTextBox = this.nd.DeviationChatteringTextBlock;
            this.ResultPeakTorqueTextBox = this.nd.PeakTrqTextBlock;

            double maxto;
            // Has no zero-MotorMaxCurrent case. With MotorMaxCurrent 0, a peak of 0 sets
            // UsePeakTorqueColor and any positive peak sets PeakTorqueColor. Text that does not
            // parse turns both colors off.
            if (double.TryParse(this.ResultPeakTorqueTextBox, out maxto) == true)
            {
                if (maxto == this.nd.MotorMaxCurrent)
                {
                    this.PeakTorqueColor = false;
                    this.UsePeakTorqueColor = true;
                }
                else if (maxto > this.nd.MotorMaxCurrent * 0.9)
                {
                    this.PeakTorqueColor = true;
                    this.UsePeakTorqueColor = false;
                }
                else
                {
                    this.PeakTorqueColor = false;
                    this.UsePeakTorqueColor = false;
                }
            }
            else
            {
                this.PeakTorqueColor = false;
                this.UsePeakTorqueColor = false;
            }

            // nd's list is always emptied. It is refilled from the AI run only when that run has
            // at least two entries, with the AI run's mtrq stored as ntrq. An empty list later
            // disables the adjust-graph button.
            this.nd.PosDataList.Clear();
            if (this.ObdeLor_AI_Instance.PosDataList.Count >= 2)
            {
                for (int i = 0; i < this.ObdeLor_AI_Instance.PosDataList.Count; i++)
                {
                    ObdeLorData.posdata addpos = new ObdeLorData.posdata();
                    addpos.time = this.ObdeLor_AI_Instance.PosDataList[i].time;
                    addpos.chat = this.ObdeLor_AI_Instance.PosDataList[i].chat;
                    addpos.ptrq = this.ObdeLor_AI_Instance.PosDataList[i].ptrq;
                    addpos.ntrq = this.ObdeLor_AI_Instance.PosDataList[i].mtrq;
                    this.nd.PosDataList.Add(addpos);
                }
            }

            this.nd.Chatdrawflag = false;
            this.ObdeLorResultIniCommon();
        }

        /// <summary>
        /// Shared tail of both result initializers. It fills the result texts, then decides whether
        /// parameters may still be written. Later blocks override earlier ones, so their order
        /// matters.
        /// </summary>
        private void ObdeLorResultIniCommon()
        {
            this.StartVisibility = false;
            this.StepBackVisibility = true;
            this.ParadiffVisibility = true;
            this.ParameterWriteflag = true;
            this.ClosebuttonEnable = true;
            this.ParadiffbuttonEnable = true;
            this.SettingPanelEnable = true;
            // The adjust graph is offered only outside the two frequency-response modes.
            if ((this.SelectedMode != tuneselect.Sweep_FrequencyResponse) && (this.SelectedMode != tuneselect.FrequencyResponse))
            {
                this.AdjustGraphVisibility = true;
            }
            this.DataCopyVisibility = true;
            this.ResultAveLoadTextBox = this.nd.LoadTextBlock;

            // GetrInertia runs before the ratio so GetInertiaRatio uses a fresh rInertiaValue. A
            // ratio of 0 is shown as NO_DATA.
            this.GetrInertia();
            double tInertiaRatio = this.GetInertiaRatio(this.nd.InertiaTextBlock, this.nd.rInertiaValue);
            if (tInertiaRatio == 0)
            {
                this.ResultInertiaRatioTextBox = this.NO_DATA;
            }
            else
            {
                this.ResultInertiaRatioTextBox = tInertiaRatio.ToString(this.F2);
            }

            this.ResultPosTimeTextBox = this.nd.PositioningTimeTextBlock;
            this.ResultInertiaTextBox = this.nd.InertiaTextBlock;

            // The message depends on the step the run reached. When no listed step matches, a
            // success message already set (ResultColor true) is kept. Otherwise the current status
            // text is shown.
            if ((this.nd.NiEATstep == step.Osc_outc) || (this.nd.NiEATstep == step.setTStm))
            {
                this.ResultAutotuningTextBox = string.Format(this.WIZARD_POSITIONING_OK, distanceTextBox, UnitTextbox, movetimeTextBox);
                this.ResultColor = true;
            }
            else if ((this.nd.NiEATstep == step.setVind) || (this.nd.NiEATstep == step.setstop))
            {
                this.ResultAutotuningTextBox = this.WIZARD_AITUNING_FIN;
                this.ResultColor = true;
            }
            else if (this.nd.NiEATstep == step.setKai)
            {
                this.ResultAutotuningTextBox = this.WIZARD_ATFILTER_FIN;
                this.ResultColor = true;
            }
            else if (this.ResultColor == false)
            {
                this.ResultAutotuningTextBox = this.StatusTextBlock;
            }

            // Writing is offered while parameters have not been written yet.
            if (this.WroteParameters == false)
            {
                this.WriteParaEnable = true;
                this.ResultReferenceTextBox = this.WIZARD_NOTWRITEPARA;
            }

            // A true CheckWriteParameter result means there is nothing to write. It disables
            // writing and marks the parameters as written, overriding the block above.
            if (this.CheckWriteParameter() == true)
            {
                this.ParadiffbuttonEnable = false;
                this.ParameterWriteflag = false;
                this.ParameterWriteColor = false;
                this.WriteParaEnable = false;
                this.WroteParameters = true;
                this.ResultReferenceTextBox = this.WIZARD_PARA_NO_DIFF;                
            }

            // A closed port, a USB error or no end-adjust data disables writing and blanks every
            // result field, overriding both blocks above. On a USB error, WroteParameters is set
            // so writing is not offered again. usbError is cleared at the end so the error is
            // handled once.
            if ((this.usb.IsOpen == false) || (this.nd.usbError == true) || (this.EndAdjustdataSet == null))
            {
                this.EndAdjustdataSet = null;
                this.ParadiffbuttonEnable = false;
                this.ParameterWriteflag = false;
                this.ParameterWriteColor = false;
                this.WriteParaEnable = false;
                if (this.nd.usbError == true)
                {
                    this.WroteParameters = true;
                    this.nd.StatusTextBlock = this.WIZARD_STATUS14;
                }
                this.ResultReferenceTextBox = this.WIZARD_PARANO_RECEIVE;
                this.ResultPosTimeTextBox = this.NO_DATA;
                this.ResultInertiaTextBox = this.NO_DATA;
                this.ResultInertiaRatioTextBox = this.NO_DATA;
                this.ResultChatTextBox = this.NO_DATA;
                this.ResultAveLoadTextBox = this.NO_DATA;
                this.StatusTextBlock = this.nd.StatusTextBlock;
                this.ResultAutotuningTextBox = this.StatusTextBlock;
                this.nd.usbError = false;
            }

            // A non-numeric load, such as NO_DATA from the block above, leaves both colors off.
            // With AllowCycleLoadTextBlock = 80, a load of 85 sets AveLoadColor and 100 or more
            // sets AveOverLoadColor.
            this.AveLoadColor = false;
            this.AveOverLoadColor = false;
            double aveload;
            if (double.TryParse(this.ResultAveLoadTextBox, out aveload) == true)
            {
                if (aveload >= 100)
                {
                    this.AveLoadColor = false;
                    this.AveOverLoadColor = true;
                }
                else if (aveload >= this.nd.AllowCycleLoadTextBlock)
                {
                    this.AveLoadColor = true;
                    this.AveOverLoadColor = false;
                }
            }

            // The adjust graph needs at least two points.
            if (this.nd.PosDataList.Count < 2)
            {
                this.AdjustGraphbuttonEnable = false;
            }
            else
            {
                this.AdjustGraphbuttonEnable = true;
            }

            // Marks the run finished and rewinds the step to X_start before NiEATstepMatch runs.
            this.runflag = false;
            this.RaiseIsMeasuringChanged();
            this.nd.NiEATstep = step.X_start;
            this.nd.NiEATstepMatch();
        }

        /// <summary>
        /// Gain設定見比べ 結果初期化
        /// </summary>
        private void CommonResultInit()
        {

            // Hides the three result panels that ObdeLorResultIniCommon shows.
            this.ParadiffVisibility = false;
            this.AdjustGraphVisibility = false;
            this.DataCopyVisibility = false;

        }

        /// <summary>
        /// Gain設定見比べ初期化
        /// </summary>
        /// <returns>初期化の成功 or 失敗</returns>
        private bool GainDataCopyInit()
        {
            try
            {
                // P160 is read before the gain data so that MakeDataList can rebuild the list from
                // fresh values. The list is built from DatacopyReadGainDatas, passed by ref, and
                // C030Devicenum.
                this.ReadP160 = this.usb.ReadLongData(Usb.DeviceTypes.Dratelio, this.P160Devicenum, Usb.AccessModeCheck.Normal);
                this.ReadDatacopy(DATAGAINCOPY);
                this.datacopyGainList = this.MakeDataList(this.datacopyGainList_, ref DatacopyReadGainDatas,
                    this.C030Devicenum);
            }
            catch
            {
                this.NiEATlog = "GainDataCopyInit_USB_ERROR";
                return false;
            }

            // Colors and the write command are reset before CheckDataList evaluates the new list.
            this.Gain0to1Color = false;
            this.Gain0to2Color = false;
            this.Gain0to3Color = false;
            this.WriteGainEnable = false;
            this.WriteGainCommandColor = false;
            this.WizardGainDataWrite = this.WIZARD_ADJUST_DATA_WRITE;

            this.CheckDataList(this.datacopyGainList, DATAGAINCOPY, false);

            return true;
        }

        /// <summary>
        /// 自己診断カウントダウン
        /// </summary>
        public void SelfDiagnosisCountDown()
        {
            // Sets usb to null after the call, so a repeated call does nothing.
            if (this.usb != null)
            {
                this.usb.SelfDiagnosisCountDown();
                this.usb = null;
            }
        }

        /// <summary>
        /// 開始／中断の切替
        /// </summary>
        public async void SwitchStartInterrupt()
        {
            // The button is disabled on entry in both branches, and this method never re-enables
            // it. As an async void method, exceptions from SwitchStartSequence are not returned to
            // the caller.
            this.NiEATlog = "SwitchStartInterrupt_Call";
            this.StartbuttonEnable = false;
            if (this.IsRunning)
            {
                this.InterruptObdeLor();
                this.StartbuttonEnable = false;
            }
            else
            {
                await this.SwitchStartSequence();
            }
        }
    }
}
