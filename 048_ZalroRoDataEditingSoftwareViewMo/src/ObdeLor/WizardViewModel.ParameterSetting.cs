/*
 * Converts wizard grid entries into numbers to write to the device, checks and recomputes the
 * pulse input and pulse output screens, edits and writes the gain copy table, and loads device
 * parameters over USB when a wizard tab is set up. Grid rows are packed into one number per
 * parameter: each row's value is shifted by its StartPos decimal digit. SplitParam sums rows that
 * share a ParameterNo, and OneParam converts a single row. The pulse calculations read the
 * ReadP*** fields filled by the Init methods and the pre***_ text fields, so an Init method must
 * run before CalcPulseMove or UpdatePulseOutput give meaningful figures. Gain editing keeps a
 * copied flag and a colour flag for each of three target columns, and WriteGain sends the edited
 * columns to the device through WritedataCopy.
 */
using ZalroRo.Application.Data;
using ZalroRo.Application.Usb;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ZalroRo.DataEditingSoftware.ViewModels.ObdeLor
{
    public partial class WizardViewModel : ViewModelBase
    {
        #region paramter write method

        /// <summary>
        /// 複数パラメータの場合の値のデバイス書き込み値算出
        /// (Description:Value convert to device writing value of multi parameter)
        /// </summary>
        /// <param name="paramDs">ParameterSettingDataSet:書き込みパラメータ一覧</param>
        /// <param name="writeCnt">int:書き込み対象カウント数</param>
        /// <param name="repitPar">参照渡しint:パラメータの何番まで書き込んでいいのか</param>
        /// <param name="start_pos">設定の数値をビット単位で左詰めの場合1桁目、右詰め場合最大桁数変換値</param>
        /// <param name="end_pos">設定の数値をビット単位で左詰めの場合1桁目、右詰め場合最大桁数変換値</param>
        /// <returns>Value convert to device writing value</returns>
        private double SplitParam(ParameterSettingDataSet paramDs, int writeCnt, ref int repitPar, int start_pos, int end_pos)
        {
            // Counts the rows consumed after the first one. It is added to repitPar at the end so
            // the caller can step past every row merged into this value.
            int numAdd = 0;
            // Both helpers add into this total by ref. Each row adds its own decimal digits, so
            // the rows of one parameter build a single packed number.
            double writeValue = 0.0;
            // Walks consecutive rows from writeCnt while both StartPos and EndPos are non-zero; a
            // row with either at zero ends the group, and the last row of the list also ends it.
            for (int currentcounts = writeCnt; paramDs.DataGridItemList[currentcounts].StartPos != 0 && paramDs.DataGridItemList[currentcounts].EndPos != 0; currentcounts++)
            {
                // SplitParamのメソッド、InputとSelectで切替を決定。もし、候補値が入っているもの全てがInput(数値入力)であるならば、SplitParamInputTypeを呼び出す形となる。
                if (paramDs.DataGridItemList[currentcounts].Candidate.Equals(""))
                {
                    // The helper's return value is ignored here; its result reaches this method
                    // only through the ref argument.
                    SplitParamInputType(paramDs, currentcounts, ref writeValue);
                }
                else
                {
                    SplitParamSelectType(paramDs, currentcounts, ref writeValue);
                }

                // 一番最後のパラメータは配列の0番目(int[] prmReadValues)に書き込みを行わない
                if (currentcounts + 1 != paramDs.DataGridItemList.Count)
                {
                    // Grouping example: rows 3, 4 and 5 share a ParameterNo and row 6 has a
                    // different one. Starting at 3, numAdd becomes 1 at row 3 and 2 at row 4, and
                    // the loop breaks at row 5. repitPar then grows by 2.
                    if (paramDs.DataGridItemList[currentcounts].ParameterNo != paramDs.DataGridItemList[currentcounts + 1].ParameterNo)
                    {
                        // A change of ParameterNo ends the group. The current row has already been
                        // added, but numAdd is not raised for it because it is the first or last
                        // row of the group.
                        break;
                    }
                    numAdd++;
                }
                else
                {
                    // On the last row of the list there is no next row to compare, so the loop
                    // stops here. This keeps the index from running past the end.
                    break;
                }
            }
            // If the starting row already has StartPos or EndPos equal to 0, the loop body never
            // runs: 0 is returned and repitPar is unchanged.
            repitPar += numAdd;
            return writeValue;
        }

        /// <summary>
        /// 複数パラメータの場合の値のデバイス書き込み値算出  入力式で使用
        /// (Description:Value convert to device writing value of multi parameter)
        /// </summary>
        /// <param name="paramDs">ParameterSettingDataSet:書き込みパラメータ一覧</param>
        /// <param name="currentcounts">int:現在書き込んでいるパラメータ番号</param>
        /// <param name="writeValue">参照渡しdouble:書き込み値</param>
        /// <returns>Value convert to device writing value</returns>
        private double SplitParamInputType(ParameterSettingDataSet paramDs, int currentcounts, ref double writeValue)
        {
            // Stays 0 when Precision fails to parse. The value is then used unscaled in the else
            // branch below.
            double PreCi = 0.0;
            double deviceValue = 0.0;
            // ここで数値を分割。
            string _value = paramDs.DataGridItemList[currentcounts].Value;
            string _precision = paramDs.DataGridItemList[currentcounts].Precision;
            // When Value parses, the scaled value is added at the decimal position StartPos.
            // Example: Value "3", Precision "1", StartPos 2 adds 3 × 10 = 30 to the running total.
            if (double.TryParse(_value, out deviceValue))
            {
                if (double.TryParse(_precision, out PreCi))
                {
                    // Dividing by the precision turns a display value into device units. For
                    // example "2.5" with precision "0.5" becomes 5 before the shift. Math.Round
                    // uses banker's rounding by default, so an exact .5 result goes to the even
                    // neighbour.
                    writeValue += Math.Round(deviceValue / PreCi) * Math.Pow(10, paramDs.DataGridItemList[currentcounts].StartPos - 1);
                }
                else
                {
                    writeValue += deviceValue * Math.Pow(10, paramDs.DataGridItemList[currentcounts].StartPos - 1);
                }
            }
            else
            {
                // A failed double.TryParse leaves deviceValue at 0. This line therefore sets the
                // whole running total to 0 rather than adding to it, and drops what earlier rows
                // of the group contributed.
                writeValue = deviceValue;
            }
            return writeValue;
        }

        /// <summary>
        /// 複数パラメータの場合の値のデバイス書き込み値算出 選択式で使用
        /// (Description:Value convert to device writing value of multi parameter)
        /// </summary>
        /// <param name="paramDs">ParameterSettingDataSet:書き込みパラメータ一覧</param>
        /// <param name="currentcounts">int:現在書き込んでいるパラメータ番号</param>
        /// <param name="writeValue">参照渡しdouble:書き込み値</param>
        /// <returns>Value convert to device writing value</returns>
        private double SplitParamSelectType(ParameterSettingDataSet paramDs, int currentcounts, ref double writeValue)
        {
            // Holds the number parsed from CandidateValue for the matched choice.
            int converttmpInt = 0;
            // Stays 0 when no candidate matches, so an unmatched choice adds nothing to the packed
            // value.
            int resultParam = 0;
            // Set only when an exact match also had a CandidateValue that parsed. Otherwise the
            // second search with trailing '*' removed runs.
            bool flg = false;

            // 書き込みしたい値、及び桁数を割り出しておく。
            string _value = paramDs.DataGridItemList[currentcounts].Value;
            int offset = paramDs.DataGridItemList[currentcounts].StartPos;
            // Candidate and CandidateValue are parallel '|'-separated lists. The index of the
            // matching label selects the number to write.
            string[] candtmp = paramDs.DataGridItemList[currentcounts].Candidate.Split('|');

            // ビットパターンで決めている場合かどうかカタログ値でまず見て、もしdoneがFalseならその場合はビットパターン値で調べる。
            for (int i = 0; i < candtmp.Length; i++)
            {
                // The comparison is exact and case-sensitive. Only the first matching label
                // counts, because the loop breaks after it whether or not the number parsed.
                if (candtmp[i].Equals(_value))
                {
                    // CandidateValue is split again for each match. It must have at least as many
                    // '|' entries as Candidate, or the index lookup fails.
                    if (int.TryParse(paramDs.DataGridItemList[currentcounts].CandidateValue.Split('|')[i], out converttmpInt))
                    {
                        resultParam = converttmpInt;
                        flg = true;
                    }
                    break;
                }
            }

            // The fallback also runs when an exact match was found but its CandidateValue did not
            // parse.
            if (!flg)
            {
                // もし選択式で、入っている値が入っておらず、ビットパターン(**)で入っているならば、全パターンで検索。見つかったら*なしに修正して検索し、入れる。
                string _valuetmp = _value.TrimEnd('*');
                for (int i = 0; i < candtmp.Length; i++)
                {
                    if (candtmp[i].Equals(_valuetmp))
                    {
                        if (int.TryParse(paramDs.DataGridItemList[currentcounts].CandidateValue.Split('|')[i], out converttmpInt))
                        {
                            // With SignalLogic false the row's SignalLogicBoundary is added to the
                            // candidate number. Example: candidate number 1 and boundary B give 1
                            // + B. With SignalLogic true the plain number is used.
                            if (paramDs.DataGridItemList[currentcounts].SignalLogic == true)
                            {
                                resultParam = converttmpInt;
                            }
                            else
                            {
                                resultParam = converttmpInt + paramDs.DataGridItemList[currentcounts].SignalLogicBoundary;
                            }
                        }
                        break;
                    }
                }
            }

            // ここで数値を変換
            writeValue += Math.Pow(10, offset - 1) * resultParam;
            // Packing example: Candidate "Off|On", CandidateValue "0|1", Value "On", StartPos 3
            // add 1 × 100 = 100 to writeValue. The same value is also returned.
            return writeValue;
        }

        /// <summary>
        /// 単体一パラメータの場合の値のデバイス書き込み値算出
        /// (Description:Value convert to device writing value of one parameter)
        /// </summary>
        /// <param name="paramDs">ParameterSettingDataSet:書き込みパラメータ一覧</param>
        /// <param name="deviceValue">double:デバイス書き込み値</param>
        /// <param name="tmpPrecision">double:書き込み精度</param>
        /// <param name="writeCnt">int:書き込み対象数</param>
        /// <returns>Value convert to device writing value</returns>
        private double OneParam(ParameterSettingDataSet paramDs, double deviceValue, double tmpPrecision, int writeCnt)
        {
            // An empty Candidate marks a numeric entry; any other text marks a choice from a list.
            if (paramDs.DataGridItemList[writeCnt].Candidate.Equals(""))
            {
                // A numeric entry that does not parse stops the conversion with a plain Exception.
                // The caller must catch it.
                if (!double.TryParse(paramDs.DataGridItemList[writeCnt].Value, out deviceValue))
                {
                    throw new Exception();
                }
                // The incoming tmpPrecision is overwritten here. If Precision does not parse, the
                // parsed value is returned unscaled.
                if (double.TryParse(paramDs.DataGridItemList[writeCnt].Precision, out tmpPrecision))
                {
                    // Rows whose RefPrecision is "P161" keep their typed value unscaled. Every
                    // other row is divided by its precision and rounded. Example: "2.5" with
                    // precision "0.5" becomes 5.
                    if (paramDs.DataGridItemList[writeCnt].RefPrecision != "P161")
                    {
                        deviceValue = Math.Round(deviceValue / tmpPrecision);
                    }
                }
            }
            else
            {
                // 選択式
                // ここで数値を変換。&選択肢の値は一度加工している。
                string[] candtmp1 = paramDs.DataGridItemList[writeCnt].Candidate.Split('|');
                // Only an exact, case-sensitive match with a Candidate label changes deviceValue.
                // Otherwise the value passed in by the caller is returned as it was.
                string _value1 = paramDs.DataGridItemList[writeCnt].Value;

                // 見つからない場合は、デバイス上の値もinitで書いてあるのでそこから変わらないはずですので、変更しない
                for (int i = 0; i < candtmp1.Length; i++)
                {
                    if (candtmp1[i].Equals(_value1))
                    {
                        int converttmpInt = 0;
                        // The matched position indexes CandidateValue. A number that does not
                        // parse leaves deviceValue unchanged, because the loop still breaks.
                        if (int.TryParse(paramDs.DataGridItemList[writeCnt].CandidateValue.Split('|')[i], out converttmpInt))
                        {
                            deviceValue = converttmpInt;
                        }
                        break;
                    }
                }
            }
            return deviceValue;
        }
        #endregion

        #region パルス方向(Direction)/パルス入力部
        /// <summary>
        /// 入力分周(分子)のロストフォーカス
        /// (Description:PulseSELNumerator LostFocus)
        /// </summary>
        private void LostFocusPulseInputNum()
        {
            //1～99999999
            PulseSELNumerator = CheckLostFocusRangeInt(PulseSELNumerator
                                                        , prePulseSELNumerator_
                                                        , 1, 99999999);
        }
        /// <summary>
        /// 入力分周(分母)のロストフォーカス
        /// (Description:PulseSELDenominator LostFocus)
        /// </summary>
        private void LostFocusPulseInputDen()
        {
            //1～99999999
            PulseSELDenominator = CheckLostFocusRangeInt(PulseSELDenominator
                                                        , prePulseSELDenominator_
                                                        , 1, 99999999);
        }
        /// <summary>
        /// 入力パルスシミュレーション(入力量[pulse])のロストフォーカス
        /// (Description:PulseInputsim LostFocus)
        /// </summary>
        private void LostFocusPulseInputSim()
        {
            //-99999999～99999999
            PulseInputsim = CheckLostFocusRangeInt(PulseInputsim
                                                    , prePulseInputsim_
                                                    , -99999999, 99999999);
        }
        /// <summary>
        /// シミュレーション(結果:機械回転角度[度])の計算
        /// (Description:Calc PulseInputSimresult)
        /// </summary>
        private void CalcPulseMove()
        {
            // Result in mechanical degrees, built from the pulse count through the ratio terms
            // below.
            double pulsevalue;
            /*
             *(Description:Calc MotoRevConst)
             *ポジションレンジ(P0164)となる機械回転角度が0の場合は
             *エンコーダ分解能(P0061)とする。
             */
            int limitValue = ReadP164;
            // A zero position range would make the division further down meaningless, so the
            // encoder resolution ReadP061 is used as the pulses per turn instead.
            if (limitValue == 0)
            {
                limitValue = ReadP061;
            }
            /*使用する定数の計算
             *(Description:Calc MotoRevConst)
             */
            double MotoRevConst = ((double)ReadP163 / (double)ReadP162);
            //入力パルスで入力したパルス数から計算される時の依存定数の計算
            double PulseNumRateNum;
            // The previously accepted texts are used here, not the live box texts. double.Parse
            // throws if they are not numeric.
            double tmpNum = double.Parse(prePulseSELNumerator_);
            double tmpDen = double.Parse(prePulseSELDenominator_);
            // A zero numerator or denominator is treated as 1, which keeps the ratio finite.
            if (tmpNum == 0)
            {
                tmpNum = 1;
            }
            if (tmpDen == 0)
            {
                tmpDen = 1;
            }
            PulseNumRateNum = tmpNum / tmpDen;

            // int.Parse accepts only whole numbers, so this text must hold an integer.
            int Pnum = int.Parse(prePulseInputsim_);
            pulsevalue = Pnum * MotoRevConst * PulseNumRateNum;

            // Worked example: 1000 pulses, both ratios 1, limitValue 4000 gives 1000 / 4000 × 360
            // = 90 degrees before the direction and pulse-type adjustments.
            pulsevalue = pulsevalue / limitValue * 360;
            if(PulseDirectionIndex == 1)
            {
                //DirectionがCCWのときは負数にする
                pulsevalue *= -1;
            }
            // Type index 2 multiplies by 4 and index 1 by 2; any other index leaves the figure as
            // is. Continuing the example, index 2 turns 90 into 360, or -360 when the direction
            // index is 1.
            if (PulseInputTypeIndex == 2)
            {
                pulsevalue *= 4;
            }
            else if (PulseInputTypeIndex == 1)
            {
                pulsevalue *= 2;
            }
            // Shown with four decimals, for example "360.0000".
            PulseInputSimresult = pulsevalue.ToString("F" + 4);
        }
        /// <summary>
        /// パルス入力、出力の画像変化
        /// (Description:Change Image of Pulseinput and Pulseoutput)
        /// </summary>
        private void PulseInputChangeImage()
        {
            // Exactly one of the three image flags ends up true. Indexes 0 to 2 show the 90-degree
            // image, 4 shows PulsepulseFR, and 3 or any index above 4 shows PulseFRpulse.
            if (PulseInputTypeIndex < 3)
            {
                Pulse90deg = true;
                PulseFRpulse = false;
                PulsepulseFR = false;
            }
            else
            {
                if (PulseInputTypeIndex == 4)
                {
                    Pulse90deg = false;
                    PulseFRpulse = false;
                    PulsepulseFR = true;
                }
                else
                {

                    Pulse90deg = false;
                    PulseFRpulse = true;
                    PulsepulseFR = false;
                }
            }
        }

        #endregion パルス方向(Direction)/パルス入力部

        #region パルス出力タブ

        /// <summary>
        /// サンプリング周波数のフォーカス
        /// (Description:LostFocusPulseOutputSampling)
        /// </summary>
        private void LostFocusPulseOutputSampling()
        {
            //サンプリング周波数(kHz)
            PulseSampleFreqText = CheckLostFocusRangeDouble(PulseSampleFreqText
                                                            , prePulseSampleFreqText_
                                                            , PulseSampleFreqMIN, PulseSampleFreqMAX
                                                            , "F" + 3);
        }
        /// <summary>
        /// ユーザ最高回転数のフォーカス
        /// (Description:LostFocusPulseOutputSpeed)
        /// </summary>
        private void LostFocusPulseOutputSpeed()
        {
            // With HWEncoder set, the upper bound is PulseSampleMaxrpm instead of the fixed
            // PulseUserMaxspeedMAX. The lower bound and the one-decimal format stay the same.
            if (HWEncoder)
            {
                //ユーザ最高回転数(rpm)　制限ありの場合は最高出力パルス周波数[MHz]で出力可能な最大値
                PulseUserMaxspeedText = CheckLostFocusRangeDouble(PulseUserMaxspeedText
                                                                    , prePulseUserMaxspeedText_
                                                                    , PulseUserMaxspeedMIN, PulseSampleMaxrpm
                                                                    , "F" + 1);
            }
            else
            {
                PulseUserMaxspeedText = CheckLostFocusRangeDouble(PulseUserMaxspeedText
                                                                    , prePulseUserMaxspeedText_
                                                                    , PulseUserMaxspeedMIN, PulseUserMaxspeedMAX
                                                                    , "F" + 1);
            }
        }
        /// <summary>
        /// 出力分周(分子)のロストフォーカス
        /// (Description:PulseOutNumerator LostFocus)
        /// </summary>
        private void LostFocusPulseOutputNum()
        {
            //-99999999～99999999
            PulseOutNumerator = CheckLostFocusRangeInt(PulseOutNumerator
                                                        , prePulseOutNumerator_
                                                        , -99999999, 99999999);
            // The accepted range includes 0, so a result of exactly "0" is replaced with "1"
            // afterwards. A zero numerator never reaches the output calculations through this box.
            if (PulseOutNumerator == "0")
            {
                PulseOutNumerator = "1";
            }
        }
        /// <summary>
        /// 出力分周(分母)のロストフォーカス
        /// (Description:PulseOutDenominator LostFocus)
        /// </summary>
        private void LostFocusPulseOutputDen()
        {
            //1～99999999
            PulseOutDenominator = CheckLostFocusRangeInt(PulseOutDenominator
                                                        , prePulseOutDenominator_
                                                        , 1, 99999999);
        }
        /// <summary>
        /// 出力パルスシミュレーション(機械回転角度[度])のロストフォーカス
        /// (Description:LostFocusPulseOutputSim)
        /// </summary>
        private void LostFocusPulseOutputSim()
        {
            // Angle kept to two decimals and bounded by PulseOutputmoveMIN and PulseOutputmoveMAX.
            PulseOutputmove = CheckLostFocusRangeDouble(PulseOutputmove
                                                        , prePulseOutputmove_
                                                        , PulseOutputmoveMIN, PulseOutputmoveMAX
                                                        , "F" + 2);
        }

        /// <summary>
        /// 出力パルス設定情報更新
        /// (Description:UpdatePulseOutput)
        /// </summary>
        private void UpdatePulseOutput()
        {
            // Row index into the frequency tables. It is chosen from the output type, or from the
            // computed frequency when a free division is selected.
            int Ofreeindex;

            //ユーザ出力パルス周波数の計算
            CalcOutputPulse();
            //index用のフリー分周値を計算
            Ofreeindex = CalcFreq(PulseOutputTypeIndex);
            //最高出力パルス周波数を計算
            freqmax = CalcOutputFreqMax(Ofreeindex);
            //サンプリング周波数選択下限値を計算
            Lowestlvl = CalcSamplingFreqMin(Ofreeindex);
            //ユーザ出力パルス周波数[MHz]
            PulseOutputSimresult = PulseOutputMHz.ToString("F" + 3);
            //シミュレーション(出力パルス)
            CalcOutputMovePulse();
        }
        /// <summary>
        /// サンプリング周波数選択の計算
        /// (Description:Calc Samplingfreq)
        /// </summary>
        private int CalcFreq(int index)
        {
            int freeindex;
            // Output types 0 to 5 map straight to table rows. Type 6 and above is a free division
            // whose row is found by frequency.
            if (index >= 6)
            {
                freeindex = GetFreeDevisionFreqMax();
            }
            else
            {
                freeindex = index;
            }

            return freeindex;
        }
        /// <summary>
        /// フリー分周値の表記値を検索
        /// (Description:CalcFreeDevisionindex)
        /// </summary>
        private int GetFreeDevisionFreqMax()
        {
            // The scan starts at 1 because each test compares the next row and returns the row
            // before it.
            int tmpindex = 1;

            //リミットスイッチタイプによりFreq_maxがことなる
            switch (SwitchType)
            {
                // VA or VB => OUTPUT_FREQ_MAX_1
                case 0:
                    while (tmpindex < VAOutputFreq_Max.Length)
                    {
                        // Example: if rows 1 and 2 exceed PulseOutputMHz and row 3 is the first at
                        // or below it, the scan stops at tmpindex 3 and returns row 2.
                        if (VAOutputFreq_Max[tmpindex] <= PulseOutputMHz)
                        {
                            //"現在のユーザー出力パルス周波数"以下となるタイミングで返す
                            return tmpindex - 1;
                        }
                        tmpindex++;
                    }
                    break;
                // VD or VE => OUTPUT_FREQ_MAX_2
                default:
                    while (tmpindex < VDOutputFreq_Max.Length)
                    {
                        if (VDOutputFreq_Max[tmpindex] <= PulseOutputMHz)
                        {
                            //"現在のユーザー出力パルス周波数"以下となるタイミングで返す
                            return tmpindex - 1;
                        }
                        tmpindex++;
                    }
                    break;
            }
            // Reached when no row from 1 onwards is at or below the frequency. tmpindex then
            // equals the table length, so the last row is returned; a table of length 1 gives row
            // 0.
            return tmpindex - 1;
        }
        /// <summary>
        /// 最高出力パルス周波数の計算
        /// (Description:Calc freqmax)
        /// </summary>
        private double CalcOutputFreqMax(int index)
        {
            // Both tables must have a row for every index CalcFreq can return. This includes the
            // last row that GetFreeDevisionFreqMax falls back to.
            if (HardDividing)
            {
                return SamplingFreq_hard[index];
            }
            else
            {
                if(SwitchType == 0)
                {
                    return VAOutputFreq_Max[index];
                }
                else
                {
                    return VDOutputFreq_Max[index];
                }
            }
        }
        /// <summary>
        /// サンプリング周波数選択下限値の計算
        /// (Description:Calc Lowestlvl)
        /// </summary>
        private double CalcSamplingFreqMin(int index)
        {
            // Same branch order as CalcOutputFreqMax. Only the non-hard branch reads the separate
            // soft sampling tables.
            if (HardDividing)
            {
                return SamplingFreq_hard[index];
            }
            else
            {
                if (SwitchType == 0)
                {
                    return VASamplingFreq_soft[index];
                }
                else
                {
                    return VDSamplingFreq_soft[index];
                }
            }
        }
        /// <summary>
        /// 所定のフリー分周値へのインデックスを計算
        /// (Description:CalcFreeDevisionindex)
        /// </summary>
        private int GetFreeDevisionindex(double bunshi, double bunbo)
        {
            // Ratio of denominator to numerator, ignoring sign. If bunshi is 0 the double division
            // yields Infinity, or NaN when both are 0, and either way the loop below finds no
            // match and 5 is returned.
            double tmp = System.Math.Abs(bunbo / bunshi);
            int tmpindex = 5;
            int divisionvalue = 2;

            // Finds the first power of two above the ratio. Thresholds are 2, 4, 8, 16 and 32 for
            // indexes 0 to 4. Example: bunshi 1, bunbo 5 gives ratio 5, which fails 2 and 4 and
            // passes 8, so index 2 is returned. A ratio of 32 or more returns 5.
            for (int i = 0; i < 5; i++)
            {
                if (tmp < divisionvalue)
                {
                    tmpindex = i;
                    break;
                }
                else
                {
                    divisionvalue *= 2;
                }
            }
            return tmpindex;
        }
        /// <summary>
        /// 出力パルスの設定で出力するパルス量(分子/分母)
        /// (Description:CalcOutputPulse)
        /// </summary>
        private void CalcOutputPulse()
        {
            //エンコーダ分解能の値取得
            int ecd = ReadP061;
            //ユーザ最高回転数取得
            double tmp;
            // A speed text that does not parse counts as 0 rpm, which gives a 0 MHz output
            // frequency.
            if (!double.TryParse(prePulseUserMaxspeedText_, out tmp))
            {
                tmp = 0;
            }

            /*選択肢に表記されるフリー分周値を計算
             *(Description:Calc freedevisionindex)
             */
            double tmpDev;
            // Types 6 and above use the typed free division numerator/denominator. Types below 6
            // use the fixed ratio 1/2^type, for example 0.25 for type 2. CalcOutputMovePulse
            // derives the same ratio, so the two must be kept in step.
            if (PulseOutputTypeIndex >= 6)
            {
                double tmpNum = double.Parse(prePulseOutNumerator_);
                double tmpDen = double.Parse(prePulseOutDenominator_);
                // Zero parts become 1 so the ratio stays finite. The numerator box already turns
                // "0" into "1".
                if (tmpNum == 0)
                {
                    tmpNum = 1;
                }
                if (tmpDen == 0)
                {
                    tmpDen = 1;
                }

                tmpDev = tmpNum / tmpDen;
            }
            else
            {
                tmpDev = 1.0 / Math.Pow(2, PulseOutputTypeIndex);
            }
        
            // rpm / 60 gives turns per second. Multiplying by pulses per turn / 1,000,000 gives
            // MHz, and then the division ratio is applied. Example: 3000 rpm, 8192 pulses, type 1:
            // 50 × 0.008192 × 0.5 = 0.2048.
            tmp /= 60;
            tmp *= ecd / 1000000.0;
            tmp *= tmpDev;
            // Rounding up at the seventh decimal first lifts a result that floating-point error
            // left a hair below a thousandth. This stops the truncation on the next line from
            // dropping that thousandth.
            tmp = Math.Ceiling(tmp * 10000000) / 10000000;
            // Cuts to three decimals without rounding, so the earlier 0.2048 becomes 0.204 MHz.
            tmp = Math.Truncate(tmp * 1000) / 1000;
            PulseOutputMHz = tmp;
        }
        /// <summary>
        /// 出力パルスシミュレーション計算(O-PW-J内での、1θと出力パルスを計算)
        /// (Description:CalcOutputMovePulse)
        /// </summary>
        private void CalcOutputMovePulse()
        {
            /*エンコーダ分解能とフリー分周の値取得
             *(Description:Get ecd and freeindex)
             */
            double tmp = double.Parse(prePulseOutputmove_);
            // Pulses per turn. The same resolution field scales the output frequency in
            // CalcOutputPulse.
            int ecd = ReadP061;

            double tmpDev;
            // Same division ratio as in CalcOutputPulse: the typed fraction for types 6 and above,
            // 1/2^type for the rest.
            if (PulseOutputTypeIndex >= 6)
            {
                double tmpNum = double.Parse(prePulseOutNumerator_);
                double tmpDen = double.Parse(prePulseOutDenominator_);
                if (tmpNum == 0)
                {
                    tmpNum = 1;
                }
                if (tmpDen == 0)
                {
                    tmpDen = 1;
                }
                tmpDev = tmpNum / tmpDen;
            }
            else
            {
                tmpDev = 1.0 / Math.Pow(2, PulseOutputTypeIndex);
            }

            //出力パルスの計算
            tmp = (tmp / 360) * tmpDev * ecd;
            //計算出力パルスの書き込み
            PulseOutputSimMoveResult = tmp.ToString("F" + 0);
        }

        #endregion パルス出力タブ

        #region 角度算出グラフ取り編集
        /// <summary>
        /// 0-VAグラフ首長目のコピー方法更新
        /// (Description:GainDataCopy1)
        /// </summary>
        private void GainDataCopy1()
        {
            // Works as a toggle: the first press copies column 0 into column 1, the next press
            // restores column 1 from the values read from the device, and so on.
            if (!Gain0to1Copied)
            {
                GainDataCopy(1);
                Gain0to1Color = true;
            }
            else
            {
                // The colour flag is cleared before the undo because GainDataUndoCopy disables the
                // write button only when all three colour flags are already false.
                Gain0to1Color = false;
                GainDataUndoCopy(1);
            }
            Gain0to1Copied = !Gain0to1Copied;
        }

        /// <summary>
        /// 0-VBグラフコピー方法更新
        /// (Description:GainDataCopy2)
        /// </summary>
        private void GainDataCopy2()
        {
            // Same toggle as GainDataCopy1, for column 2.
            if (!Gain0to2Copied)
            {
                GainDataCopy(2);
                Gain0to2Color = true;
            }
            else
            {
                // Cleared first for the same reason as in GainDataCopy1.
                Gain0to2Color = false;
                GainDataUndoCopy(2);
            }
            Gain0to2Copied = !Gain0to2Copied;
        }

        /// <summary>
        /// 0-VEグラフコピー方法更新
        /// (Description:GainDataCopy3)
        /// </summary>
        private void GainDataCopy3()
        {
            // Same toggle as GainDataCopy1, for column 3.
            if (!Gain0to3Copied)
            {
                GainDataCopy(3);
                Gain0to3Color = true;
            }
            else
            {
                // Cleared first for the same reason as in GainDataCopy1.
                Gain0to3Color = false;
                GainDataUndoCopy(3);
            }
            Gain0to3Copied = !Gain0to3Copied;
        }

        /// <summary>
        /// ゲインデータコピー設定
        /// (Description:Initialize GainDataCopy)
        /// </summary>
        /// <param name="Select">int : コピー対象選択</param>
        private void GainDataCopy(int Select)
        {
            // Log text written for each copy. Select is 1, 2 or 3 from the three toggle methods.
            NiEATlog = "GainDataCopy" + Select.ToString();
            // コピーイメージ 作成
            var tmp = datacopyGainList;
            // The list is swapped out and rebuilt rather than edited in place, then reassigned at
            // the end.
            datacopyGainList = null;           // 再描画処理
            datacopyGainList_ = new System.Collections.ObjectModel.ObservableCollection<WindowSettings.Wizard.DataCopydataset>();
            // For a Select outside 1 to 3 nothing is added, so the list is replaced by an empty
            // collection.
            if (0 < Select && Select < 4)
            {
                for (int i = 0; i < tmp.Count(); i++)
                {

                    datacopyGainList_.Add(tmp[i]);
                    // Marks only the rows whose target column really changes. Rows already equal
                    // to column 0 have their change flag cleared, so a repeated copy does not mark
                    // them.
                    if (datacopyGainList_[i].gainvalue[Select] != tmp[i].gainvalue[0])
                    {
                        datacopyGainList_[i].gainvalue[Select] = tmp[i].gainvalue[0];
                        datacopyGainList_[i].ValueChange[Select] = true;
                    }
                    else
                    {
                        datacopyGainList_[i].ValueChange[Select] = false;
                    }
                }
            }
            datacopyGainList = datacopyGainList_;          // 再描画処理
            // Writing is enabled after every copy. The command colour is shown only while the USB
            // link is open.
            WriteGainEnable = true;
            if (usb.IsOpen)
            {
                WriteGainCommandColor = true;
            }
        }
        /// <summary>
        /// ゲインデータ元に戻す処理
        /// (Description:Initialize GainDataUndoCopy)
        /// </summary>
        /// <param name="Select">int : コピー対象選択</param>
        private void GainDataUndoCopy(int Select)
        {
            NiEATlog = "GainDataUndoCopy" + Select.ToString();
            var tmp = datacopyGainList;
            datacopyGainList = null;           // 再描画処理
            // Rebuilt the same way as in GainDataCopy. A Select outside 1 to 3 falls into default
            // and leaves an empty list.
            datacopyGainList_ = new System.Collections.ObjectModel.ObservableCollection<WindowSettings.Wizard.DataCopydataset>();
            switch (Select)
            {
                case 1:
                    for (int i = 0; i < tmp.Count(); i++)
                    {
                        datacopyGainList_.Add(tmp[i]);
                        // gainReadvalue holds the values last read from or written to the device,
                        // so the undo restores the column to the device's state and clears its
                        // change mark.
                        datacopyGainList_[i].gainvalue[1] = tmp[i].gainReadvalue[1];
                        datacopyGainList_[i].ValueChange[1] = false;
                    }
                    break;
                case 2:
                    for (int i = 0; i < tmp.Count(); i++)
                    {
                        datacopyGainList_.Add(tmp[i]);
                        datacopyGainList_[i].gainvalue[2] = tmp[i].gainReadvalue[2];
                        datacopyGainList_[i].ValueChange[2] = false;
                    }
                    break;
                case 3:
                    for (int i = 0; i < tmp.Count(); i++)
                    {

                        datacopyGainList_.Add(tmp[i]);
                        datacopyGainList_[i].gainvalue[3] = tmp[i].gainReadvalue[3];
                        datacopyGainList_[i].ValueChange[3] = false;
                    }
                    break;
                default:
                    break;
            }            
            datacopyGainList = datacopyGainList_;          // 再描画処理
            // The write button stays active while any other column still holds an unwritten copy.
            if (!Gain0to1Color && !Gain0to2Color && !Gain0to3Color)
            {
                WriteGainEnable = false;
                WriteGainCommandColor = false;
            }
        }
        /// <summary>
        /// ゲイン更新処理
        /// (Description:Initialize Write Gain)
        /// </summary>
        private void WriteGain()
        {
            NiEATlog = "WriteGain_Call";

            /*接続状態が不正の場合何もしない
             *(Description:If connection stayous is Prohibition_TCAS_connected or Unconnected,anything do not)
             */
            if(!CheckSerialNum())
            {
                return;
            }
            // The table is updated only after a successful write. After a failure every value and
            // flag is left as it was, so the user can retry.
            if (WritedataCopy(datacopyGainList, DatacopyReadGainDatas))
            {

                var tmpnew = datacopyGainList;
                datacopyGainList = null;           // 再描画処理
                datacopyGainList_ = new System.Collections.ObjectModel.ObservableCollection<WindowSettings.Wizard.DataCopydataset>();
                for (int i = 0; i < tmpnew.Count(); i++)
                {
                    datacopyGainList_.Add(tmpnew[i]);
                }

                // For each column that was written, the written values become the new
                // gainReadvalue baseline. A later undo then restores to what the device now holds,
                // not to the older read.
                if (Gain0to1Color)
                {
                    Gain0to1Color = !Gain0to1Color;
                    // The copy button for this column is disabled after the write.
                    Gain0to1CopyEnable = false;

                    // datacopyGainList still refers to the old collection here, because the
                    // property is reassigned only at the end. Both collections hold the same row
                    // objects, so the index lines up.
                    for (int i = 0; i < datacopyGainList.Count(); i++)
                    {
                        datacopyGainList_[i].gainReadvalue[1] = datacopyGainList[i].gainvalue[1];
                        datacopyGainList_[i].ValueChange[1] = false;
                    }
                }

                if (Gain0to2Color)
                {
                    Gain0to2Color = !Gain0to2Color;
                    Gain0to2CopyEnable = false;
                    for (int i = 0; i < datacopyGainList.Count(); i++)
                    {
                        datacopyGainList_[i].gainReadvalue[2] = datacopyGainList[i].gainvalue[2];
                        datacopyGainList_[i].ValueChange[2] = false;
                    }
                }

                if (Gain0to3Color)
                {
                    Gain0to3Color = !Gain0to3Color;
                    Gain0to3CopyEnable = false;
                    for (int i = 0; i < datacopyGainList.Count(); i++)
                    {
                        datacopyGainList_[i].gainReadvalue[3] = datacopyGainList[i].gainvalue[3];
                        datacopyGainList_[i].ValueChange[3] = false;
                    }
                }

                // With every colour flag now cleared, the write command is disabled until the next
                // copy.
                WriteGainEnable = false;
                WriteGainCommandColor = false;

                datacopyGainList = datacopyGainList_;          // 再描画処理
            }
        }
        /// <summary>
        /// ゲインデータ更新処理
        /// (Description:Writing ReadingdataCopy)
        /// </summary>
        /// <param name="tmpl">ObservableCollection<DataCopydataset> : 書き込み予定配列</param>
        /// <param name="ReadList">List<int[]> : 書き込み前読込配列</param>
        /// <returns>bool : 処理結果 true=処理成功,false=処理失敗</returns>
        private bool WritedataCopy(System.Collections.ObjectModel.ObservableCollection<WindowSettings.Wizard.DataCopydataset> tmpl, List<int[]> ReadList)
        {
            /* パラメータ書き込む時のr変数用
             * シリアル通信にて、例えば1,2,4桁などで書き込みを行う場合は現在値を書き込んだうえで、書き込みを行うことが必要であるから十の位以上が1,0ならpos1,2だけに書き込み
             * みたいなことをしたい場合は下一桁のところだけ、新しく数値を追加して書き込みを行う必要あり。
             * そのため、読み込んだ値を保持した配列で値を保持する。そして、書き込み対象として新しく配列を作る 
             */
            List<int> Writedata = new List<int>();
            // i is advanced inside the body: by one for a standalone row, or past a whole device
            // group in the inner loop.
            for (int i = 0; i < tmpl.Count;)
            {
                // A row without start_pos is one whole parameter and adds three entries to
                // Writedata, for columns 1, 2 and 3 in that order.
                if (tmpl[i].start_pos == null)
                {
                    //選択式である事が確定、どの値を書き込むのかを考える
                    //書き込み配列
                    if (tmpl[i].candidate == null)
                    {
                        // Removing the decimal point turns the shown text into the integer that is
                        // written. The result depends on the digits shown: "1.5" gives 15 and
                        // "1.50" gives 150.
                        Writedata.Add(int.Parse(tmpl[i].gainvalue[1].Replace(".", "")));
                        Writedata.Add(int.Parse(tmpl[i].gainvalue[2].Replace(".", "")));
                        Writedata.Add(int.Parse(tmpl[i].gainvalue[3].Replace(".", "")));
                    }
                    else
                    {
                        // A choice row writes the position of its text in the candidate list.
                        // Array.IndexOf returns -1 when the text is not in the list.
                        Writedata.Add(Array.IndexOf(tmpl[i].candidate.Split('|'), tmpl[i].gainvalue[1]));
                        Writedata.Add(Array.IndexOf(tmpl[i].candidate.Split('|'), tmpl[i].gainvalue[2]));
                        Writedata.Add(Array.IndexOf(tmpl[i].candidate.Split('|'), tmpl[i].gainvalue[3]));
                    }
                    i++;
                    continue;
                }

                int writevalue_1 = 0, writevalue_2 = 0, writevalue_3 = 0;
                // Sums consecutive rows with the same device_no into one value per column. Each
                // row is shifted by its start_pos digit. Example: values 3 at start_pos "1" and 5
                // at start_pos "2" give 3 + 50 = 53.
                for (; ; )
                {
                    // 書き込み時の0-1,0-2,0-3のIndex値
                    int writecnts = (int)Math.Pow(10, int.Parse(tmpl[i].start_pos) - 1);
                    if (tmpl[i].candidate == null)
                    {
                        writevalue_1 = writevalue_1 + int.Parse(tmpl[i].gainvalue[1].Replace(".", "")) * writecnts;
                        writevalue_2 = writevalue_2 + int.Parse(tmpl[i].gainvalue[2].Replace(".", "")) * writecnts;
                        writevalue_3 = writevalue_3 + int.Parse(tmpl[i].gainvalue[3].Replace(".", "")) * writecnts;
                    }
                    else
                    {
                        writevalue_1 = writevalue_1 + Array.IndexOf(tmpl[i].candidate.Split('|'), tmpl[i].gainvalue[1]) * writecnts;
                        writevalue_2 = writevalue_2 + Array.IndexOf(tmpl[i].candidate.Split('|'), tmpl[i].gainvalue[2]) * writecnts;
                        writevalue_3 = writevalue_3 + Array.IndexOf(tmpl[i].candidate.Split('|'), tmpl[i].gainvalue[3]) * writecnts;
                    }
                    string dev = tmpl[i].device_no;
                    // The group is closed and its three sums are added when the list ends or the
                    // next row has a different device_no.
                    if (++i == tmpl.Count)
                    {
                        Writedata.Add(writevalue_1);
                        Writedata.Add(writevalue_2);
                        Writedata.Add(writevalue_3);
                        break;
                    }
                    if (dev != tmpl[i].device_no)
                    {
                        Writedata.Add(writevalue_1);
                        Writedata.Add(writevalue_2);
                        Writedata.Add(writevalue_3);
                        break;
                    }
                }
            }
            // 書き込み配列と読み込み配列の値に変更がある物のみを書き換える
            List<(int, int)> writelist = new List<(int, int)>();
            // Writedata and ReadList are matched by position, so ReadList must have one entry per
            // Writedata entry in the same order. Element 0 is compared, and element 1 is paired
            // with the new value.
            for (int i = 0; i < Writedata.Count; i++)
            {
                // Only values that differ from the read are sent. If nothing changed, the list
                // passed on is empty.
                if (ReadList[i][0] != Writedata[i])
                {
                    writelist.Add((ReadList[i][1], Writedata[i]));
                }
            }
            try
            {
                // Any exception from the write is caught below. It is logged, the USB error dialog
                // is shown, and false leaves the table unchanged in WriteGain.
                WriteLongDatas(Usb.DeviceTypes.P_Type, writelist);
            }
            catch
            {
                NiEATlog = "WritedataCopy_USB_ERROR";
                ShowTaskModalMessageUSB_Error();
                return false;
            }
            //成功ログ
            NiEATlog = "WritedataCopy_Done";
            return true;
        }

        #endregion 角度算出グラフ取り編集

        #region 共通
        /// <summary>
        /// メイン画面選択時の初期化処理
        /// (Description:ObdeLor_MainSelect_Init)
        /// </summary>
        private void MainSelectInit()
        {
            // Brings the wizard back to its entry state: the start button is on, the yes/no
            // answers on each tab are cleared, and the graph, copy and parameter difference views
            // are hidden.
            StartbuttonEnable = true;
            WroteParameters = false;
            ParadiffiniVisibility = true;
            PredictiveLogVisibility = true;
            AdjustGraphVisibility = false;
            DataCopyVisibility = false;
            ParadiffVisibility = false;
            SpecialParaYes = false;
            SpecialParaNo = false;

            PulseInputYes = false;
            PulseInputNo = false;
            PulseOutputYes = false;
            PulseOutputNo = false;

            //StartUpdataボタン押したかの判定
            firstread = true;
            startupdateflag = false;
            //GraphUpdataボタン押したかの判定
            graphupdateflag = false;

            StartUpdateColor =  false;
            GraphUpdateColor =  false;

            SpecialParaWrote = false;
            //アイコンを非表示に戻す
            WroteParameterName = false;
            //ゲイン書き込みコマンドボタンを無効に戻す
            WriteGainEnable = false;
            // Matches the state GainDataUndoCopy leaves when no column holds an unwritten copy.
            WriteGainCommandColor = false;

            //がセンサの方向転換タブの実行条件をリセットとして
            MainDropEnable = true;

            // Reset together with the other flags each time the main screen is selected.
            NiEATAIDone = false;

        }
        /// <summary>
        /// ネットワーク転線情報の初期化
        /// (Description:Initialize Netwokchangedone)
        /// </summary>
        private void NetworkchangeInit()
        {
            //ネットワーク転線時のシーケンスの有無
            Netwokchangedone = false;
            //ネットワーク転線時のシーケンスに呼び出す対象
            NetChangeseqText = "";
        }
        /// <summary>
        /// 特定パラメータ情報の初期化
        /// (Description:Initialize Special Parameter)
        /// </summary>
        /// <return>成功失敗 true=成功、false=失敗(true=Successful completion ,False=failure)</return>
        private bool SpecialParameterInit()
        {
            //この時点で指示だけだしておく
            //P0164	(ポジションレンジ, 0x000d)	マルチターンエンコーダの場合、使用可能な回転範囲
            //L0001	(センサー正回転方向, 0x0001)	% センサーを輸ader方向から見て時計方向に回転させた場合Fbが増加する場合は０。減少する場合は１
            //L0002	(Bit Configuration, 0x0002)(USB向け仕様)
            SpecialProgress = 0;
            // Each read runs only if the one before it succeeded. On an exception, reads already
            // done keep their new values and the method reports failure.
            try
            {
                ReadP164 = usb.ReadLongData(Usb.DeviceTypes.P_Type, P164Devicenum,Usb.AccessModeCheck.AccessDevelopment);
                ReadL001 = usb.ReadLongData(Usb.DeviceTypes.L_Type, L001Devicenum, Usb.AccessModeCheck.AccessDevelopment);
                ReadL002 = usb.ReadLongData(Usb.DeviceTypes.L_Type, L002Devicenum, Usb.AccessModeCheck.AccessDevelopment);
            }
            catch
            {
                NiEATlog = "SpecialParameterInit_USB_ERROR";
                return false;
            }
            // Blocks Next until Yes or No is chosen. Unlike PulseInputInit, this method never sets
            // NextbuttonEnable to true.
            if (!SpecialParaYes && !SpecialParaNo)
            {
                NextbuttonEnable = false;
            }
            return true;
        }
        /// <summary>
        /// ユニット設定情報のタブ初期化(VA、VB、VX)
        /// (Description:Initialize Unit Setting Parameter)
        /// </summary>
        /// <return>成功失敗 true=成功、false=失敗(true=Successful completion ,False=failure)</return>
        private bool UnitSettingInit()
        {
            //P0161	(ユニット設定, 0x0021)	% ビット単位で割り付け。ビットごとに設定。左詰め。右詰めでも同じ形になるように入力
            //P0162	(モニタ機械回転比分子, 0x0022)	% モニタ出力に出力する機械側減速比の、入力軸回転数に対する比の分子
            //P0163	(モニタ機械回転比分母, 0x0023)	% モニタ出力に出力する機械側減速比の、入力軸回転数に対する比の分母
            //P0164	(ポジションレンジ, 0x0024)	% マルチターンエンコーダの場合、使用可能な回転範囲
            //P0165	(ポジション表示値レンジ, 0x0025)	*1 ポジションレンジが(0.パルス/回)の場合
            //P0166	(ポジション表示値レンジ切換前ポジションレンジ, 0x0026)	*1 ポジションレンジが(0.パルス/回)の場合(VEのみ)

            //ユニット設定
            try
            {
                // Six parameters are read in order. If any read throws, the earlier fields keep
                // their new values and false is returned before any screen field is updated.
                ReadP161 = usb.ReadLongData(Usb.DeviceTypes.P_Type,P161Devicenum,Usb.AccessModeCheck.AccessDevelopment);

                //モニタ機械回転比分子
                ReadP162 = usb.ReadLongData(Usb.DeviceTypes.P_Type, P162Devicenum, Usb.AccessModeCheck.AccessDevelopment);

                //モニタ機械回転比分母
                ReadP163 = usb.ReadLongData(Usb.DeviceTypes.P_Type, P163Devicenum, Usb.AccessModeCheck.AccessDevelopment);

                //ポジションレンジ
                ReadP164 = usb.ReadLongData(Usb.DeviceTypes.P_Type, P164Devicenum, Usb.AccessModeCheck.AccessDevelopment);

                //ポジション表示値レンジ
                ReadP165 = usb.ReadLongData(Usb.DeviceTypes.P_Type, P165Devicenum, Usb.AccessModeCheck.AccessDevelopment);

                //ポジション表示値レンジ切換前ポジションレンジ
                ReadP166 = usb.ReadLongData(Usb.DeviceTypes.P_Type, P166Devicenum, Usb.AccessModeCheck.AccessDevelopment);
                

                //表示上1が入れば機械回転比分子/分母は0で入ってきてしまうため、デフォルトのみ1にしておく
                if (ReadP162 == 0)
                {
                    // A zero numerator or denominator is stored as 1. This keeps the ratio used in
                    // CalcPulseMove finite and shows 1 in the text boxes.
                    ReadP162 = 1;
                }
                if (ReadP163 == 0)
                {
                    ReadP163 = 1;
                }

                //メモリにそのまま表示してしまうと切り捨てられて表示されてしまいそうなので
                numeratorTextBox = ReadP162.ToString();
                denominatorTextBox = ReadP163.ToString();
            }
            catch
            {
                NiEATlog = "UnitSettingInit_USB_ERROR";
                return false;
            }

            //ユニットの設定情報の更新
            if (GetSpecifiedDigitValue(ReadP161, 1, 1) == 0)
            {
                UnitMotorCCWYes = true;
            }
            else
            {
                UnitMotorCWYes = true;
            }
            //ポジションレンジ等
            machinemoveTextBox = ReadP164.ToString("F" + 0);
            positionrangeTextBox = ReadP165.ToString("F" + 0);
            positionrangeswitchTextBox = ReadP166.ToString("F" + 0);

            return true;
        }

        /// <summary>
        /// ユニット設定情報のタブ初期化(VB、VD、VE)
        /// (Description:Initialize Unit Setting Parameter)
        /// </summary>
        /// <return>成功失敗 true=成功、false=失敗(true=Successful completion ,False=failure)</return>
        private bool UnitSettingVB_VD_VEInit()
        {

            //P0060	(使用エンコーダ, 0x003c)	% アドバンスユニット（形式VB、VD、VX（VE））の設定時のみ使用
            //P0061	(分解能, 0x003d)	% アドバンスユニット（形式VB、VD、VX（VE））の設定時のみ使用
            //P0161	(ユニット設定, 0x0021)	% ビット単位で割り付け。ビットごとに設定。左詰め。右詰めでも同じ形になるように入力
            //P0164	(ポジションレンジ, 0x0024)	% マルチターンエンコーダの場合、使用可能な回転範囲
            try
            {
                // Reads the encoder type, resolution, unit setting and position range. A failed
                // read returns false before any screen text is changed.
                ReadP060 = usb.ReadLongData(Usb.DeviceTypes.P_Type, P060Devicenum, Usb.AccessModeCheck.AccessDevelopment);
                ReadP061 = usb.ReadLongData(Usb.DeviceTypes.P_Type, P061Devicenum, Usb.AccessModeCheck.AccessDevelopment);
                ReadP161 = usb.ReadLongData(Usb.DeviceTypes.P_Type, P161Devicenum, Usb.AccessModeCheck.AccessDevelopment);
                ReadP164 = usb.ReadLongData(Usb.DeviceTypes.P_Type, P164Devicenum, Usb.AccessModeCheck.AccessDevelopment);

            }
            catch
            {
                NiEATlog = "UnitSettingVB_VD_VEInit_USB_ERROR";
                return false;
            }

            // SwitchType is used directly as an index, so the array needs an entry for every
            // SwitchType value.
            string XXMCIValuetmp = SETTINGS_XXMCI_FUNCTION[(int)SwitchType];

            //ユニットの設定情報の更新
            if (GetSpecifiedDigitValue(ReadP161, 1, 1) == 0)
            {
                UnitMotorCCWYes = true;
            }
            else
            {
                UnitMotorCWYes = true;
            }

            UnitAboutNetworkTextbox = string.Format(WIZARD_EXPLAIN_NETWORK, XXMCIValuetmp);
            //E2-AT判定かどうか
            if (ReadP060 == 10 || ReadP060 == 13 || ReadP060 == setVred || ReadP060 == setUred)
            {
                UnitABSEncoderVisible = true;
            }
            else
            {
                //入っていないか、VDsetと割り付けた値とAT#1or#2でないならばマルチターンABS非表示 
                UnitABSEncoderVisible = false;
            }
            UnitSettingEncoderTextbox = string.Format(WIZARD_CURRENTPULSE, ReadP061);

            //分解能以上となる2のべき乗のパルス数に切り替える
            int screencntstmp = 2;
            while (screencntstmp < ReadP061)
            {
                screencntstmp = screencntstmp * 2;
            }

            // Only stored and shown here; this method does not write it to the device.
            UnitWriteP164 = screencntstmp;

            //ポジション算出パルスの接地
            UnitMachineMoveTextbox = string.Format( WIZARD_REALPULSE,UnitWriteP164);

            return true ;
        }
        /// <summary>
        /// パルス入力情報の初期化
        /// (Description:Initialize Pulse Input Setting Parameter)
        /// </summary>
        /// <return>成功失敗 true=成功、false=失敗(true=Successful completion ,False=failure)</return>
        private bool PulseInputInit()
        {
            //P0161	(ユニット設定, 0x0021)	% ビット単位で割り付け。ビットごとに設定。左詰め。右詰めでも同じ形になるように入力
            //P0061	(分解能, 0x003d)	％ 1回転当たりのパルス数
            //P0162	(モニタ機械回転比分子, 0x0022)	％ モニタ出力に出力する機械側減速比の、入力軸回転数に対する比の分子
            //P0163	(モニタ機械回転比分母, 0x0023)	％ モニタ出力に出力する機械側減速比の、入力軸回転数に対する比の分母
            //P0164	(ポジションレンジ, 0x0024)	% マルチターンエンコーダの場合、使用可能な回転範囲

            //P0470	(入力パルス形式, 0x003c)	％ アドバンスの場合のみ使用可能  ( E2-ATのとき 4悪用 )
            //P0471	(入力側分周分子, 0x003d)	% 為替処理ずの設定時参照  ( E2-ATのとき 1悪用 )
            //P0472	(入力側分周分母, 0x003e)	% 為替処理等の設定時参照  ( E2-ATのとき 1悪用 )

            try
            {
                // Reads eight parameters in sequence. P162 and P163 are replaced by 1 right after
                // each read, so CalcPulseMove never divides by a zero read from here.
                ReadP161 = usb.ReadLongData(Usb.DeviceTypes.P_Type, P161Devicenum, Usb.AccessModeCheck.AccessDevelopment);
                ReadP061 = usb.ReadLongData(Usb.DeviceTypes.P_Type, P061Devicenum, Usb.AccessModeCheck.AccessDevelopment);
                ReadP162 = usb.ReadLongData(Usb.DeviceTypes.P_Type, P162Devicenum, Usb.AccessModeCheck.AccessDevelopment);
                //表示上1が入れば機械回転比分子/分母は0で入ってきてしまうため、デフォルトのみ1にしておく
                if (ReadP162 == 0)
                {
                    ReadP162 = 1;
                }
                ReadP163 = usb.ReadLongData(Usb.DeviceTypes.P_Type, P163Devicenum, Usb.AccessModeCheck.AccessDevelopment);
                if (ReadP163 == 0)
                {
                    ReadP163 = 1;
                }
                ReadP164 = usb.ReadLongData(Usb.DeviceTypes.P_Type, P164Devicenum, Usb.AccessModeCheck.AccessDevelopment);
                ReadP470 = usb.ReadLongData(Usb.DeviceTypes.P_Type, P470Devicenum, Usb.AccessModeCheck.AccessDevelopment);
                ReadP471 = usb.ReadLongData(Usb.DeviceTypes.P_Type, P471Devicenum, Usb.AccessModeCheck.AccessDevelopment);
                ReadP472 = usb.ReadLongData(Usb.DeviceTypes.P_Type, P472Devicenum, Usb.AccessModeCheck.AccessDevelopment);
            }
            catch
            {
                NiEATlog = "PulseInputInit_USB_ERROR";
                return false;
            }

            //パルス入力時チェック状態の更新   
            PuleeInputYesEnable = true;
            // Pulse type and direction both come from ReadP470, read with different argument pairs
            // to GetSpecifiedDigitValue. They select the indexes that CalcPulseMove and
            // PulseInputChangeImage use.
            PulseInputTypeIndex = GetSpecifiedDigitValue(ReadP470, 1, 1);
            PulseDirectionIndex = GetSpecifiedDigitValue(ReadP470, 2, 2);
            // The division numerator and denominator are shown as raw integers, ready for the
            // lost-focus range checks.
            PulseSELNumerator = ReadP471.ToString();
            PulseSELDenominator = ReadP472.ToString();

            // Next is enabled only once Yes or No has been answered, and is switched back off if
            // neither is set.
            if (!PulseInputYes && !PulseInputNo)
            {
                NextbuttonEnable = false;
            }
            else
            {
                NextbuttonEnable = true;
            }
            return true;
        }

        #endregion

    }
}
