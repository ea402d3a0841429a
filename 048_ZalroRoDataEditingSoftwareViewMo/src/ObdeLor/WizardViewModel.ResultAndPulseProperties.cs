/*
 * Backs the wizard's data-bound fields for result readouts, the specified-data write step, pulse
 * input and pulse output setup, and data copy writing. Most setters store a backing field and then
 * call RaisePropertyChanged for the same property. The numeric text setters keep the typed text as
 * is and clamp a parsed copy into a field prefixed with pre. They then either clear the simulation
 * text or call CalcPulseMove, UpdatePulseOutput or CalcOutputMovePulse. PulseOutputTypeIndex sets
 * HWEncoder, HardDividing, freqmax and Lowestlvl, which PulseUserMaxspeedText and
 * PulseOutputSimresult read later. PulseOutputSimresult turns a number into an OK or NG message
 * and sets PulseOutSimColor to match.
 */
using ZalroRo.Common.Data;
using ZalroRo.Common.Xml;
using ZalroRo.DataEditingSoftware.WindowSettings.Wizard;
using System;
using System.Collections.ObjectModel;
using System.Linq;

namespace ZalroRo.DataEditingSoftware.ViewModels.ObdeLor
{
    /// <summary>
    /// NiEATウィザード画面のViewModel
    /// </summary>
    public partial class WizardViewModel : ViewModelBase
    {
        #region view

        /// <summary>
        /// 分解能設定のテキストボックスの内容
        /// </summary>
        public string ResultAutotuningTextBox {
            get { return this.ResultAutotuningTextBox_; }
            set
            {
                // The backing field is written before the notification is raised, so anything that
                // reads the property in response to the change already sees the new text. The
                // simple setters below keep the same write-then-notify order.
                this.ResultAutotuningTextBox_ = value;
                // The property is passed to RaisePropertyChanged as a lambda rather than as a
                // string literal, so the notified member is whatever the expression refers to.
                this.RaisePropertyChanged(() => this.ResultAutotuningTextBox);
            }
        }

        /// <summary>
        /// 分解能設定のテキストボックスの文字色
        /// </summary>
        public Boolean ResultColor
        {
            get { return this.ResultColor_; }
            set
            {
                // Only a flag is stored; no colour value is worked out in this class.
                this.ResultColor_ = value;
                this.RaisePropertyChanged(() => this.ResultColor);
            }
        }

        /// <summary>
        /// 最短時間調整のテキストボックスの内容
        /// </summary>
        public string ResultPosTimeTextBox {
            get { return this.ResultPosTimeTextBox_; }
            set
            {
                this.ResultPosTimeTextBox_ = value;
                this.RaisePropertyChanged(() => this.ResultPosTimeTextBox);
            }
        }

        /// <summary>
        /// GD0推定のテキストボックスの内容
        /// </summary>
        public string ResultInertiaTextBox {
            get { return this.ResultInertiaTextBox_; }
            set
            {
                this.ResultInertiaTextBox_ = value;
                this.RaisePropertyChanged(() => this.ResultInertiaTextBox);
            }
        }

        /// <summary>
        /// PL0/100推定のテキストボックスの内容
        /// </summary>
        public string ResultInertiaRatioTextBox {
            get { return this.ResultInertiaRatioTextBox_; }
            set
            {
                this.ResultInertiaRatioTextBox_ = value;
                this.RaisePropertyChanged(() => this.ResultInertiaRatioTextBox);
            }
        }

        /// <summary>
        /// CHAT調整のテキストボックスの内容
        /// </summary>
        public string ResultChatTextBox {
            get { return this.ResultChatTextBox_; }
            set
            {
                this.ResultChatTextBox_ = value;
                this.RaisePropertyChanged(() => this.ResultChatTextBox);
            }
        }

        /// <summary>
        /// 平均負荷率のテキストボックスの内容
        /// </summary>
        public string ResultAveLoadTextBox {
            get { return this.ResultAveLoadTextBox_; }
            set
            {
                // The average load text is stored as given, with no parsing or range check, unlike
                // the pulse text boxes further down.
                this.ResultAveLoadTextBox_ = value;
                this.RaisePropertyChanged(() => this.ResultAveLoadTextBox);
            }
        }

        /// <summary>
        /// 平均負荷率のテキストボックスの文字色フラグ
        /// </summary>
        public Boolean AveLoadColor
        {
            get { return this.AveLoadColor_; }
            set
            {
                // AveLoadColor and AveOverLoadColor are stored separately. Nothing in these
                // setters ties the two flags together, so the caller decides both.
                this.AveLoadColor_ = value;
                this.RaisePropertyChanged(() => this.AveLoadColor);
            }
        }

        /// <summary>
        /// 平均負荷率オーバーのテキストボックス表示フラグ
        /// </summary>
        public Boolean AveOverLoadColor
        {
            get { return this.AveOverLoadColor_; }
            set
            {
                this.AveOverLoadColor_ = value;
                this.RaisePropertyChanged(() => this.AveOverLoadColor);
            }
        }

        /// <summary>
        /// ピークTのテキストボックスの内容
        /// </summary>
        public string ResultPeakTorqueTextBox {
            get { return this.ResultPeakTorqueTextBox_; }
            set
            {
                this.ResultPeakTorqueTextBox_ = value;
                this.RaisePropertyChanged(() => this.ResultPeakTorqueTextBox);
            }
        }

        /// <summary>
        /// ピークTのテキストボックスの文字色フラグ
        /// </summary>
        public Boolean PeakTorqueColor
        {
            get { return this.PeakTorqueColor_; }
            set
            {
                // PeakTorqueColor and UsePeakTorqueColor are independent flags. Setting one never
                // changes the other here.
                this.PeakTorqueColor_ = value;
                this.RaisePropertyChanged(() => this.PeakTorqueColor);
            }
        }

        /// <summary>
        /// ピークTのルックアップの指定フラグ
        /// </summary>
        public Boolean UsePeakTorqueColor
        {
            get { return this.UsePeakTorqueColor_; }
            set
            {
                this.UsePeakTorqueColor_ = value;
                this.RaisePropertyChanged(() => this.UsePeakTorqueColor);
            }
        }

        /// <summary>
        /// 基準ゲインの取得に関するテキストボックスの内容
        /// </summary>
        public string ResultReferenceTextBox
        {
            get { return this.ResultReferenceTextBox_; }
            set
            {
                // The reference gain text is a plain pass-through value with no validation.
                this.ResultReferenceTextBox_ = value;
                this.RaisePropertyChanged(() => this.ResultReferenceTextBox);
            }
        }

        /// <summary>
        /// エイジング個別のデータ書込みボタンの活性状態
        /// </summary>
        public bool WriteParaEnable {
            get { return this.WriteParaEnable_; }
            set
            {
                // Enabling the write button only changes this flag; it starts no write.
                this.WriteParaEnable_ = value;
                this.RaisePropertyChanged(() => this.WriteParaEnable);
            }
        }

        /// <summary>
        /// エイジング個別のデータ書込みボタンのエラーフラグ
        /// </summary>
        public bool ParameterWriteColor {
            get { return this.ParameterWriteColor_; }
            set
            {
                // The error flag for the write button is kept apart from WriteParaEnable, so a
                // button can be enabled and flagged at the same time.
                this.ParameterWriteColor_ = value;
                this.RaisePropertyChanged(() => this.ParameterWriteColor);
            }
        }

        /// <summary>
        /// 最短時間調整の終了ボタン表示フラグ
        /// </summary>
        public bool ResultEndSMTVisibility {
            get { return this.ResultEndSMTVisibility_; }
            set
            {
                // The flag is stored as a bool even though its name refers to visibility. Turning
                // the flag into a visibility value is not done in this class.
                this.ResultEndSMTVisibility_ = value;
                this.RaisePropertyChanged(() => this.ResultEndSMTVisibility);
            }
        }

        /// <summary>
        /// 電装部マッチング処理の現在処理テキスト
        /// </summary>
        public string NetChangeseqText {
            get { return this.NetChangeseqText_; }
            set
            {
                // The text describing the current matching step is replaced whole on each
                // assignment.
                this.NetChangeseqText_ = value;
                this.RaisePropertyChanged(() => this.NetChangeseqText);
            }
        }

        #region ゲイン・SEL流し込み関連

        /// <summary>
        /// 指定の流し込み内容テキスト
        /// </summary>
        public string SpecialParafilepath {
            get { return this.SpecialParafilepath_; }
            set
            {
                // NiEATlog gets the property name joined to the new value with no separator. For
                // example, a path of abc gives SpecialParafilepathabc. The same pattern recurs in
                // the setters below.
                this.NiEATlog = "SpecialParafilepath" + value;
                this.SpecialParafilepath_ = value;
                this.RaisePropertyChanged(() => this.SpecialParafilepath);
            }
        }

        /// <summary>
        /// 指定の流し込みYesRadioボタンのチェック状態
        /// </summary>
        public bool SpecialParaYes {
            get { return this.SpecialParaYes_; }
            set
            {
                // For a bool, ToString gives True or False, so checking Yes sets NiEATlog to
                // SpecialParaYesTrue.
                this.NiEATlog = "SpecialParaYes" + value.ToString();
                this.SpecialParaYes_ = value;
                // Only a check, not an uncheck, can disable Next. While SpecialParaWrote is still
                // false, selecting Yes blocks moving on until the write has been done. After a
                // write, selecting Yes leaves NextbuttonEnable as it was.
                if (value == true)
                {
                    if (this.SpecialParaWrote == false)
                    {
                        this.NextbuttonEnable = false;
                    }
                }
                this.RaisePropertyChanged(() => this.SpecialParaYes);
            }
        }

        /// <summary>
        /// 指定の流し込みNoRadioボタンのチェック状態
        /// </summary>
        public bool SpecialParaNo {
            get { return this.SpecialParaNo_; }
            set
            {
                this.NiEATlog = "SpecialParaNo" + value.ToString();
                // The Yes and No setters do not clear each other; each stores only its own flag.
                this.SpecialParaNo_ = value;
                if (value == true)
                {
                    // Choosing No always re-enables Next because nothing has to be written.
                    // Setting No to false does not disable Next again.
                    this.NextbuttonEnable = true;
                }
                this.RaisePropertyChanged(() => this.SpecialParaNo);
            }
        }

        /// <summary>
        /// データ書き込み中のプログレスバー
        /// </summary>
        public Double SpecialProgress {
            get { return this.SpecialProgress_; }
            set
            {
                // The progress value is stored without clamping, so the caller is responsible for
                // keeping it inside the progress bar's range.
                this.SpecialProgress_ = value;
                this.RaisePropertyChanged(() => this.SpecialProgress);
            }
        }

        /// <summary>
        /// 指定の流し込みデータ書き込み完了後の操作可能
        /// </summary>
        public bool SpecialEnable {
            get { return this.SpecialEnable_; }
            set
            {
                // This flag is separate from NextbuttonEnable. It governs whether the controls can
                // be used once the specified data write has finished.
                this.SpecialEnable_ = value;
                this.RaisePropertyChanged(() => this.SpecialEnable);
            }
        }
        #endregion

        #region パルス入力
        /// <summary>
        /// パルス入力方式コンボボックスの選択肢
        /// </summary>
        public string[] PulseInputTypeText { get; set; }

        /// <summary>
        /// パルス入力反転の設定
        /// </summary>
        public string[] PulseDirectionText { get; set; }

        /// <summary>
        /// パルス入力(Yes)
        /// </summary>
        public Boolean PulseInputYes {
            get { return this.PulseInputYes_; }
            set
            {
                this.NiEATlog = "PulseInputYes" + value.ToString();
                this.PulseInputYes_ = value;
                // Any assignment enables Next, true or false, so either radio button's change lets
                // the wizard move on.
                this.NextbuttonEnable = true;
                this.RaisePropertyChanged(() => this.PulseInputYes);
            }
        }

        /// <summary>
        /// パルス入力(No)
        /// </summary>
        public Boolean PulseInputNo {
            get { return this.PulseInputNo_; }
            set
            {
                this.NiEATlog = "PulseInputNo" + value.ToString();
                this.PulseInputNo_ = value;
                // As with PulseInputYes, Next is enabled whatever value arrives here.
                this.NextbuttonEnable = true;
                this.RaisePropertyChanged(() => this.PulseInputNo);
            }
        }

        /// <summary>
        /// PuleeInputYesの活性指定
        /// </summary>
        public Boolean PuleeInputYesEnable {
            get { return this.PuleeInputYesEnable_; }
            set
            {
                // The name is used exactly as declared, and bindings must spell it the same way.
                this.PuleeInputYesEnable_ = value;
                this.RaisePropertyChanged(() => this.PuleeInputYesEnable);
            }
        }

        /// <summary>
        /// パルス入力方式コンボボックスのインデックス
        /// </summary>
        public int PulseInputTypeIndex {
            get { return this.PulseInputTypeIndex_; }
            set
            {
                this.NiEATlog = "PulseInputTypeIndex" + value.ToString();
                // The index is stored and announced before the follow-up calls, so
                // PulseInputChangeImage and CalcPulseMove both read the newly selected type.
                this.PulseInputTypeIndex_ = value;
                this.RaisePropertyChanged(() => this.PulseInputTypeIndex);
                // The picture is updated first, and then the simulated move is recalculated for
                // the new input type.
                this.PulseInputChangeImage();
                this.CalcPulseMove();
            }
        }

        /// <summary>
        /// pulse入力90deg用指令表示　ON/OFF
        /// </summary>
        public bool Pulse90deg {
            get { return this.Pulse90deg_; }
            set
            {
                // Pulse90deg, PulseFRpulse and PulsepulseFR are three independent flags. These
                // setters do not keep exactly one of them true.
                this.Pulse90deg_ = value;
                this.RaisePropertyChanged(() => this.Pulse90deg);
            }
        }

        /// <summary>
        /// PulseFRpulse入力用指令表示　ON/OFF
        /// </summary>
        public bool PulseFRpulse {
            get { return this.PulseFRpulse_; }
            set
            {
                this.PulseFRpulse_ = value;
                this.RaisePropertyChanged(() => this.PulseFRpulse);
            }
        }

        /// <summary>
        /// PulsepulseFR入力用指令表示　ON/OFF
        /// </summary>
        public bool PulsepulseFR {
            get { return this.PulsepulseFR_; }
            set
            {
                this.PulsepulseFR_ = value;
                this.RaisePropertyChanged(() => this.PulsepulseFR);
            }
        }

        /// <summary>
        /// パルス入力回転方向コンボボックスのインデックス
        /// </summary>
        public int PulseDirectionIndex {
            get { return this.PulseDirectionIndex_; }
            set
            {
                this.NiEATlog = "PulseDirectionIndex" + value.ToString();
                this.PulseDirectionIndex_ = value;
                this.RaisePropertyChanged(() => this.PulseDirectionIndex);
                // A direction change recalculates the simulated move, but unlike a type change it
                // does not call PulseInputChangeImage.
                this.CalcPulseMove();
            }
        }

        /// <summary>
        /// パルス入力用分子テキスト
        /// </summary>
        public string PulseSELNumerator {
            get { return this.PulseSELNumerator_; }
            set
            {
                this.NiEATlog = "PulseSELNumerator" + value;
                // Text longer than 12 characters is dropped before anything is stored or notified.
                // The backing field, the clamped copy and the simulation text all keep their
                // previous values.
                if (value.Length > 12)
                {
                    return;
                }
                // The raw text is stored before validation, so the box keeps exactly what was
                // typed even when it is out of range. The clamped copy goes into
                // prePulseSELNumerator_ instead.
                this.PulseSELNumerator_ = value;
                /*検証*/
                Double result;
                // Parsing uses Double.TryParse with the current culture. Text that does not parse,
                // such as an empty box, only clears the simulation text.
                if (Double.TryParse(value, out result))
                {
                    // Numerators are clamped into 1 to 99999999. For example, 0.5 stores a clamped
                    // copy of 1 and clears the simulation text instead of recalculating.
                    if (result > 99999999)
                    {
                        this.prePulseSELNumerator_ = 99999999.ToString(this.F0);
                        this.PulseInputSimresult = "";
                    }
                    else if (result < 1)
                    {
                        this.prePulseSELNumerator_ = 1.ToString(this.F0);
                        this.PulseInputSimresult = "";
                    }
                    else
                    {
                        this.prePulseSELNumerator_ = result.ToString(this.F0);
                        Int32 resultint;
                        // The recalculation runs only for whole numbers. For example, 120 calls
                        // CalcPulseMove. In contrast, 123.7 or 2e3 parse as doubles but fail
                        // Int32.TryParse, so the result text is cleared.
                        if (Int32.TryParse(value, out resultint))
                        {
                            this.CalcPulseMove();
                        }
                        else
                        {
                            this.PulseInputSimresult = "";
                        }
                    }
                }
                else
                {
                    this.PulseInputSimresult = "";
                }
                this.RaisePropertyChanged(() => this.PulseSELNumerator);
            }
        }

        /// <summary>
        /// パルス入力用の分母テキスト
        /// </summary>
        public string PulseSELDenominator {
            get { return this.PulseSELDenominator_; }
            set
            {
                this.NiEATlog = "PulseSELDenominator" + value;
                // The same 12-character limit applies to the denominator. Longer text leaves the
                // field unchanged and raises no notification.
                if (value.Length > 12)
                {
                    return;
                }
                this.PulseSELDenominator_ = value;
                /*検証*/
                Double result;
                if (Double.TryParse(value, out result))
                {
                    // The denominator uses the same 1 to 99999999 range as the numerator, so 0 or
                    // a negative value becomes a clamped copy of 1 and the simulation text is
                    // cleared.
                    if (result > 99999999)
                    {
                        this.prePulseSELDenominator_ = 99999999.ToString(this.F0);
                        this.PulseInputSimresult = "";
                    }
                    else if (result < 1)
                    {
                        this.prePulseSELDenominator_ = 1.ToString(this.F0);
                        this.PulseInputSimresult = "";
                    }
                    else
                    {
                        this.prePulseSELDenominator_ = result.ToString(this.F0);
                        Int32 resultint;
                        // As with the numerator, CalcPulseMove runs only when the in-range text is
                        // also a valid Int32. Decimal input leaves the result empty.
                        if (Int32.TryParse(value, out resultint))
                        {
                            this.CalcPulseMove();
                        }
                        else
                        {
                            this.PulseInputSimresult = "";
                        }
                    }
                }
                else
                {
                    this.PulseInputSimresult = "";
                }
                this.RaisePropertyChanged(() => this.PulseSELDenominator);
            }
        }

        /// <summary>
        /// パルス入力のシミュ値用モータ移動量テキスト
        /// </summary>
        public string PulseInputsim {
            get { return this.PulseInputsim_; }
            set
            {
                this.NiEATlog = "PulseInputsim" + value;
                // The simulated motor move is limited to 12 characters. A leading minus sign
                // counts toward that limit.
                if (value.Length > 12)
                {
                    return;
                }
                this.PulseInputsim_ = value;
                /*検証*/
                Double result;
                if (Double.TryParse(value, out result))
                {
                    // Unlike the numerator and denominator, the move may be negative, so it is
                    // clamped into -99999999 to 99999999. For example, -200 stays as typed and,
                    // being an integer, triggers CalcPulseMove.
                    if (result > 99999999)
                    {
                        this.prePulseInputsim_ = 99999999.ToString(this.F0);
                        this.PulseInputSimresult = "";
                    }
                    else if (result < -99999999)
                    {
                        this.prePulseInputsim_ = (-99999999).ToString(this.F0);
                        this.PulseInputSimresult = "";
                    }
                    else
                    {
                        // The in-range value is formatted into prePulseInputsim_. This is the
                        // amount that PulseInputSimresult later places into its message.
                        this.prePulseInputsim_ = result.ToString(this.F0);
                        Int32 resultint;
                        if (Int32.TryParse(value, out resultint))
                        {
                            this.CalcPulseMove();
                        }
                        else
                        {
                            this.PulseInputSimresult = "";
                        }
                    }
                }
                else
                {
                    this.PulseInputSimresult = "";
                }
                this.RaisePropertyChanged(() => this.PulseInputsim);
            }
        }

        /// <summary>
        /// パルス入力のシミュ値用 結果表記
        /// </summary>
        public string PulseInputSimresult {
            get { return this.PulseInputSimresult_; }
            set
            {
                this.NiEATlog = "PulseInputSimresult" + value;
                Double result;
                // A numeric result such as 250 is stored as WIZARD_INPUT_SIMT filled with
                // prePulseInputsim_ and 250. Any other text, including the empty string that the
                // validators pass in, is stored unchanged, which clears the display.
                if (Double.TryParse(value, out result))
                {
                    this.PulseInputSimresult_ = String.Format(WIZARD_INPUT_SIMT, this.prePulseInputsim_, value);
                }
                else
                {
                    this.PulseInputSimresult_ = value;
                }
                this.RaisePropertyChanged(() => this.PulseInputSimresult);
            }
        }

        #endregion

        #region パルス出力

        /// <summary>
        /// パルス出力方式コンボボックスの選択肢
        /// </summary>
        public string[] PulseOutputTypeText { get; set; }

        /// <summary>
        /// パルス出力(Yes)
        /// </summary>
        public Boolean PulseOutputYes {
            get { return this.PulseOutputYes_; }
            set
            {
                this.NiEATlog = "PulseOutputYes" + value.ToString();
                this.PulseOutputYes_ = value;
                // Next is enabled whichever way the radio button changes.
                this.NextbuttonEnable = true;
                this.RaisePropertyChanged(() => this.PulseOutputYes);
                // Assigning PulseOutputTypeIndex to itself reruns that setter. The layout and
                // division mode are then rebuilt for the new Yes state, because that setter only
                // takes its numerator and denominator branch while PulseOutputYes is true.
                this.PulseOutputTypeIndex = this.PulseOutputTypeIndex;
            }
        }

        /// <summary>
        /// パルス出力(No)
        /// </summary>
        public Boolean PulseOutputNo {
            get { return this.PulseOutputNo_; }
            set
            {
                this.NiEATlog = "PulseOutputNo" + value.ToString();
                this.PulseOutputNo_ = value;
                // Unlike PulseOutputYes, selecting No does not rerun the type index setter, so
                // heights and HardDividing stay as last computed.
                this.NextbuttonEnable = true;
                this.RaisePropertyChanged(() => this.PulseOutputNo);
            }
        }

        /// <summary>
        /// パルス出力サンプリング周波数テキスト
        /// </summary>
        public string PulseSampleFreqText {
            get { return this.PulseSampleFreqText_; }
            set
            {
                this.NiEATlog = "PulseSampleFreqText" + value;
                if (value.Length > 12)
                {
                    return;
                }
                // The typed text is kept, and the clamped value goes into prePulseSampleFreqText_.
                // PulseOutputSimresult parses that clamped copy as its frequency limit.
                this.PulseSampleFreqText_ = value;
                /*検証*/
                Double result;
                if (Double.TryParse(value, out result))
                {
                    // The sampling frequency is clamped into PulseSampleFreqMIN to
                    // PulseSampleFreqMAX. Out-of-range input stores the limit and clears the
                    // simulation text.
                    if (result > this.PulseSampleFreqMAX)
                    {
                        this.prePulseSampleFreqText_ = this.PulseSampleFreqMAX.ToString(this.F3);
                        this.PulseOutputSimresult = "";
                    }
                    else if (result < this.PulseSampleFreqMIN)
                    {
                        this.prePulseSampleFreqText_ = this.PulseSampleFreqMIN.ToString(this.F3);
                        this.PulseOutputSimresult = "";
                    }
                    else
                    {
                        this.prePulseSampleFreqText_ = result.ToString(this.F3);
                        // prePulseSampleFreqText_ is assigned first because the
                        // PulseOutputSimresult setter reads it as resultMHZ. Setting the result
                        // earlier would compare against the previous frequency.
                        this.PulseOutputSimresult = this.PulseOutputMHz.ToString(this.F3);
                    }
                }
                else
                {
                    this.PulseOutputSimresult = "";
                }
                this.RaisePropertyChanged(() => this.PulseSampleFreqText);
            }
        }

        /// <summary>
        /// パルス出力最大回転テキスト
        /// </summary>
        public string PulseUserMaxspeedText {
            get { return this.PulseUserMaxspeedText_; }
            set
            {
                this.NiEATlog = "PulseUserMaxspeedText" + value;
                if (value.Length > 12)
                {
                    return;
                }
                // The raw speed text is stored, and the clamped copy goes into
                // prePulseUserMaxspeedText_. That copy is the speed placed in every output
                // simulation message.
                this.PulseUserMaxspeedText_ = value;
                /*検証*/
                Double result;
                if (Double.TryParse(value, out result))
                {
                    // The upper limit depends on HWEncoder: PulseSampleMaxrpm when it is true and
                    // PulseUserMaxspeedMAX otherwise. PulseUserMaxspeedMIN is the lower limit in
                    // both cases. HWEncoder is set in the PulseOutputTypeIndex setter, which then
                    // reassigns this property so that the limits are checked again.
                    if (this.HWEncoder == true)
                    {
                        if (result > this.PulseSampleMaxrpm)
                        {
                            this.prePulseUserMaxspeedText_ = this.PulseSampleMaxrpm.ToString(this.F1);
                            this.PulseOutputSimresult = "";
                        }
                        else if (result < this.PulseUserMaxspeedMIN)
                        {
                            this.prePulseUserMaxspeedText_ = this.PulseUserMaxspeedMIN.ToString(this.F1);
                            this.PulseOutputSimresult = "";
                        }
                        else
                        {
                            this.prePulseUserMaxspeedText_ = result.ToString(this.F1);
                        }
                    }
                    else
                    {
                        if (result > this.PulseUserMaxspeedMAX)
                        {
                            this.prePulseUserMaxspeedText_ = this.PulseUserMaxspeedMAX.ToString(this.F1);
                            this.PulseOutputSimresult = "";
                        }
                        else if (result < this.PulseUserMaxspeedMIN)
                        {
                            this.prePulseUserMaxspeedText_ = this.PulseUserMaxspeedMIN.ToString(this.F1);
                            this.PulseOutputSimresult = "";
                        }
                        else
                        {
                            this.prePulseUserMaxspeedText_ = result.ToString(this.F1);
                        }
                    }
                    // UpdatePulseOutput runs for any numeric input, clamped or not, so it always
                    // sees the clamped prePulseUserMaxspeedText_. In the clamped cases it runs
                    // after PulseOutputSimresult has been cleared.
                    this.UpdatePulseOutput();
                }
                else
                {
                    this.PulseOutputSimresult = "";
                }
                this.RaisePropertyChanged(() => this.PulseUserMaxspeedText);
            }
        }

        /// <summary>
        /// パルス出力方式コンボボックスのインデックス
        /// </summary>
        public int PulseOutputTypeIndex {
            get { return this.PulseOutputTypeIndex_; }
            set
            {
                // The sequence is as follows. The setter stores the index, recomputes HWEncoder
                // and the output pulse, gets a frequency for the selected type, and then picks one
                // of two layouts. Finally it refreshes both simulation texts.
                int tmpfreq = 0;
                this.NiEATlog = "PulseOutputTypeIndex" + value.ToString();
                this.PulseOutputTypeIndex_ = value;
                this.RaisePropertyChanged(() => this.PulseOutputTypeIndex);
                // HWEncoder depends only on whether ReadP060 appears in hwEncNo, not on the
                // selected index. It is refreshed here so that later steps use the current value.
                this.HWEncoder = hwEncNo.Contains(ReadP060);
                this.CalcOutputPulse();
                // tmpfreq comes from the selected index. Both branches pass it to
                // CalcOutputFreqMax and CalcSamplingFreqMin to get the freqmax and Lowestlvl
                // limits.
                tmpfreq = this.CalcFreq(value);

                // The numerator and denominator layout is used only when output is set to Yes and
                // the index is 6 or more. For example, index 7 gives a type row height of 50,
                // index 6 gives 30, and in both cases the ratio row is shown at height 30 with
                // HardDividing off.
                if (this.PulseOutputYes == true && value >= 6)
                {
                    if (value > 6)
                    {
                        this.PulseOutputTypeHeight = 50;
                    }
                    else
                    {
                        this.PulseOutputTypeHeight = 30;
                    }
                    this.PulseOutputNumdenHeight = 30;
                    this.PulseOutputNumden = true;
                    this.HardDividing = false;
                    this.freqmax = this.CalcOutputFreqMax(tmpfreq);
                    this.Lowestlvl = this.CalcSamplingFreqMin(tmpfreq);
                }
                else
                {
                    // In every other case, including indexes of 6 or more with output set to No,
                    // hardware division follows HWEncoder. The ratio row is hidden by giving it
                    // height 0.
                    this.HardDividing = this.HWEncoder;
                    // Reassigning the speed text reruns its validation, so the speed is clamped
                    // again against the limit that matches the new HWEncoder.
                    this.PulseUserMaxspeedText = this.PulseUserMaxspeedText;
                    this.LostFocusPulseOutputSpeed();
                    // freqmax and Lowestlvl are recomputed after the speed has been checked again.
                    // The PulseOutputSimresult assignment at the end of this setter is therefore
                    // the step that judges against the new limits.
                    this.freqmax = this.CalcOutputFreqMax(tmpfreq);
                    this.Lowestlvl = this.CalcSamplingFreqMin(tmpfreq);
                    this.PulseOutputTypeHeight = 30;
                    this.PulseOutputNumdenHeight = 0;
                    this.PulseOutputNumden = false;
                }
                // PulseOutputMHz is formatted and fed into PulseOutputSimresult. That setter
                // chooses the OK or NG message and the colour from HardDividing, freqmax and
                // Lowestlvl as they now stand.
                this.PulseOutputSimresult = this.PulseOutputMHz.ToString(this.F3);
                // The move simulation is refreshed last, after every limit for the new type has
                // been set.
                this.CalcOutputMovePulse();
            }
        }

        /// <summary>
        /// パルス出力方式の高さを可変にする（整数指定時 50 小数指定時 30）
        /// </summary>
        public double PulseOutputTypeHeight {
            get { return this.PulseOutputTypeHeight_; }
            set
            {
                this.PulseOutputTypeHeight_ = value;
                this.RaisePropertyChanged(() => this.PulseOutputTypeHeight);
            }
        }
        /// <summary>
        /// 分周比の表示　ON(true)/OFF(false)
        /// </summary>
        public Boolean PulseOutputNumden {
            get { return this.PulseOutputNumden_; }
            set
            {
                this.PulseOutputNumden_ = value;
                this.RaisePropertyChanged(() => this.PulseOutputNumden);
            }
        }
        /// <summary>
        /// 分周比の表示を可変にする
        /// </summary>
        public double PulseOutputNumdenHeight {
            get { return this.PulseOutputNumdenHeight_; }
            set
            {
                this.PulseOutputNumdenHeight_ = value;
                this.RaisePropertyChanged(() => this.PulseOutputNumdenHeight);
            }
        }

        /// <summary>
        /// パルス出力用分子テキスト
        /// </summary>
        public string PulseOutNumerator {
            get { return this.PulseOutNumerator_; }
            set
            {
                this.NiEATlog = "PulseOutNumerator" + value;
                if (value.Length > 12)
                {
                    return;
                }
                this.PulseOutNumerator_ = value;
                /*検証*/
                Double result;
                if (Double.TryParse(value, out result))
                {
                    // The output numerator may be negative and is clamped into -99999999 to
                    // 99999999. Out-of-range input stores the limit and clears the result instead
                    // of updating.
                    if (result > 99999999)
                    {
                        this.prePulseOutNumerator_ = 99999999.ToString(this.F0);
                        this.PulseOutputSimresult = "";
                    }
                    else if (result < -99999999)
                    {
                        this.prePulseOutNumerator_ = (-99999999).ToString(this.F0);
                        this.PulseOutputSimresult = "";
                    }
                    else
                    {
                        this.prePulseOutNumerator_ = result.ToString(this.F0);
                        Int32 resultint;
                        // UpdatePulseOutput runs only when the in-range text is an Int32. A
                        // decimal such as 1.5 clears the output simulation text.
                        if (Int32.TryParse(value, out resultint))
                        {
                            this.UpdatePulseOutput();
                        }
                        else
                        {
                            this.PulseOutputSimresult = "";
                        }
                    }
                }
                else
                {
                    this.PulseOutputSimresult = "";
                }
                this.RaisePropertyChanged(() => this.PulseOutNumerator);
            }
        }

        /// <summary>
        /// パルス出力用の分母テキスト
        /// </summary>
        public string PulseOutDenominator {
            get { return this.PulseOutDenominator_; }
            set
            {
                this.NiEATlog = "PulseOutDenominator" + value;
                if (value.Length > 12)
                {
                    return;
                }
                this.PulseOutDenominator_ = value;
                /*検証*/
                Double result;
                if (Double.TryParse(value, out result))
                {
                    // The output denominator must lie between 1 and 99999999. For example, 0
                    // stores a clamped copy of 1 and clears the simulation text.
                    if (result > 99999999)
                    {
                        this.prePulseOutDenominator_ = 99999999.ToString(this.F0);
                        this.PulseOutputSimresult = "";
                    }
                    else if (result < 1)
                    {
                        this.prePulseOutDenominator_ = 1.ToString(this.F0);
                        this.PulseOutputSimresult = "";
                    }
                    else
                    {
                        this.prePulseOutDenominator_ = result.ToString(this.F0);
                        Int32 resultint;
                        if (Int32.TryParse(value, out resultint))
                        {
                            this.UpdatePulseOutput();
                        }
                        else
                        {
                            this.PulseOutputSimresult = "";
                        }
                    }
                }
                else
                {
                    this.PulseOutputSimresult = "";
                }
                this.RaisePropertyChanged(() => this.PulseOutDenominator);
            }
        }

        /// <summary>
        /// パルス出力のシミュ値用 結果表記
        /// </summary>
        public string PulseOutputSimresult {
            get { return this.PulseOutputSimresult_; }
            set
            {
                this.NiEATlog = "PulseOutputSimresult" + value;
                Double result;
                // Non-numeric input such as an empty string is stored as is, and PulseOutSimColor
                // keeps its previous value. Only a number leads to an OK or NG verdict.
                if (Double.TryParse(value, out result))
                {
                    /*検証*/
                    Double resultMHZ;
                    // The limit is read from the clamped sampling frequency, and 0 is used when
                    // that text does not parse. With a limit of 0 the hardware branch always picks
                    // NG, because an absolute value is never below 0.
                    if (Double.TryParse(this.prePulseSampleFreqText_, out resultMHZ) == false)
                    {
                        resultMHZ = 0;
                    }

                    // With hardware division, the result is OK only when its absolute value is
                    // below the sampling frequency. For example, 1.5 against 4 gives OK and 4
                    // against 4 gives NG. The hardware templates receive the speed followed by the
                    // value.
                    if (this.HardDividing == true)
                    {
                        if (Math.Abs(result) < resultMHZ)
                        {
                            this.PulseOutputSimresult_ = String.Format(WIZARD_OUTPUT_HARD_SIMT_OK, this.prePulseUserMaxspeedText_, value);
                            this.PulseOutSimColor = false;
                        }
                        else
                        {
                            this.PulseOutputSimresult_ = String.Format(WIZARD_OUTPUT_HARD_SIMT_NG, this.prePulseUserMaxspeedText_, value);
                            this.PulseOutSimColor = true;
                        }
                    }
                    else
                    {
                        // Software division needs all three conditions: the absolute result is
                        // below Lowestlvl, Lowestlvl is below the sampling frequency, and the
                        // absolute result is below freqmax. For example, with a frequency of 4,
                        // Lowestlvl of 2 and freqmax of 3, a result of 1.2 is OK.
                        if (Math.Abs(result) < this.Lowestlvl && this.Lowestlvl < resultMHZ && Math.Abs(result) < freqmax)
                        {
                            if (result < 0)
                            {
                                // For a negative result the leading character is removed and the
                                // inverted template is used. For example, -1.200 is shown as 1.200
                                // with the inverted wording.
                                value = value.Substring(1);
                                this.PulseOutputSimresult_ = String.Format(WIZARD_OUTPUT_SIMT_INV_OK + WIZARD_OUTPUT_SOFT_DIV,
                                    this.prePulseUserMaxspeedText_, value, this.freqmax, this.Lowestlvl);
                            }
                            else
                            {
                                // Every software template is joined to WIZARD_OUTPUT_SOFT_DIV
                                // before formatting. The OK templates take the speed, value,
                                // freqmax and Lowestlvl in that order, so their placeholders must
                                // match that order.
                                this.PulseOutputSimresult_ = String.Format(WIZARD_OUTPUT_SIMT_OK + WIZARD_OUTPUT_SOFT_DIV,
                                    this.prePulseUserMaxspeedText_, value, this.freqmax, this.Lowestlvl);
                            }
                            this.PulseOutSimColor = false;
                        }
                        else
                        {
                            // NG causes are tested in a fixed priority order. First a Lowestlvl
                            // that is not below the frequency (NG3), then a result at or above
                            // freqmax (NG4), then a result at or above Lowestlvl (NG2). For
                            // example, with a frequency of 4, Lowestlvl of 2 and freqmax of 1.5, a
                            // result of 1.8 gives NG4.
                            if (this.Lowestlvl >= resultMHZ)
                            {
                                if (result < 0)
                                {
                                    value = value.Substring(1);
                                    this.PulseOutputSimresult_ = String.Format(WIZARD_OUTPUT_SIMT_INV_NG3 + WIZARD_OUTPUT_SOFT_DIV,
                                        this.freqmax, this.Lowestlvl, this.prePulseUserMaxspeedText_, value);
                                }
                                else
                                {
                                    // The NG templates take freqmax and Lowestlvl first, followed
                                    // by the speed and the value. This is the reverse of the OK
                                    // templates, so a template change must keep its placeholder
                                    // indexes matched to this order.
                                    this.PulseOutputSimresult_ = String.Format(WIZARD_OUTPUT_SIMT_NG3 + WIZARD_OUTPUT_SOFT_DIV,
                                        this.freqmax, this.Lowestlvl, this.prePulseUserMaxspeedText_, value);
                                }
                            }
                            else if (Math.Abs(result) >= this.freqmax)
                            {
                                if (result < 0)
                                {
                                    value = value.Substring(1);
                                    this.PulseOutputSimresult_ = String.Format(WIZARD_OUTPUT_SIMT_INV_NG4 + WIZARD_OUTPUT_SOFT_DIV,
                                        this.freqmax, this.Lowestlvl, this.prePulseUserMaxspeedText_, value);
                                }
                                else
                                {
                                    this.PulseOutputSimresult_ = String.Format(WIZARD_OUTPUT_SIMT_NG4 + WIZARD_OUTPUT_SOFT_DIV,
                                        this.freqmax, this.Lowestlvl, this.prePulseUserMaxspeedText_, value);
                                }
                            }
                            else if (Math.Abs(result) >= this.Lowestlvl)
                            {
                                // This case is reached once freqmax is not exceeded but the result
                                // is at or above Lowestlvl. For example, with a frequency of 4,
                                // Lowestlvl of 2 and freqmax of 3, a result of 2.5 gives NG2.
                                if (result < 0)
                                {
                                    value = value.Substring(1);
                                    this.PulseOutputSimresult_ = String.Format(WIZARD_OUTPUT_SIMT_INV_NG2 + WIZARD_OUTPUT_SOFT_DIV,
                                        this.freqmax, this.Lowestlvl, this.prePulseUserMaxspeedText_, value);
                                }
                                else
                                {
                                    this.PulseOutputSimresult_ = String.Format(WIZARD_OUTPUT_SIMT_NG2 + WIZARD_OUTPUT_SOFT_DIV,
                                        this.freqmax, this.Lowestlvl, this.prePulseUserMaxspeedText_, value);
                                }
                            }
                            else
                            {
                                if (result < 0)
                                {
                                    value = value.Substring(1);
                                    this.PulseOutputSimresult_ = String.Format(WIZARD_OUTPUT_SIMT_INV_NG + WIZARD_OUTPUT_SOFT_DIV,
                                        this.freqmax, this.Lowestlvl, this.prePulseUserMaxspeedText_, value);
                                }
                                else
                                {
                                    this.PulseOutputSimresult_ = String.Format(WIZARD_OUTPUT_SIMT_NG + WIZARD_OUTPUT_SOFT_DIV,
                                        this.freqmax, this.Lowestlvl, this.prePulseUserMaxspeedText_, value);
                                }
                            }
                            // Every NG path in the software branch sets the error colour flag. The
                            // OK path clears it.
                            this.PulseOutSimColor = true;
                        }
                    }
                }
                else
                {
                    this.PulseOutputSimresult_ = value;
                }
                this.RaisePropertyChanged(() => this.PulseOutputSimresult);
            }
        }

        /// <summary>
        /// パルス出力のシミュ値用エラー判定
        /// </summary>
        public Boolean PulseOutSimColor {
            get { return this.PulseOutSimColor_; }
            set
            {
                this.PulseOutSimColor_ = value;
                this.RaisePropertyChanged((() => this.PulseOutSimColor));
            }
        }

        /// <summary>
        /// シミュ値用　input/分子テキスト
        /// </summary>
        public string PulseOutputmove {
            get { return this.PulseOutputmove_; }
            set
            {
                this.NiEATlog = "PulseOutputmove" + value;
                if (value.Length > 12)
                {
                    return;
                }
                // The raw move text is stored. The clamped copy in prePulseOutputmove_ is
                // formatted with this.F2 and uses the PulseOutputmoveMIN and PulseOutputmoveMAX
                // limits.
                this.PulseOutputmove_ = value;
                /*検証*/
                Double result;
                if (Double.TryParse(value, out result))
                {
                    if (result > this.PulseOutputmoveMAX)
                    {
                        this.prePulseOutputmove_ = this.PulseOutputmoveMAX.ToString(this.F2);
                        this.PulseOutputSimMoveResult = "";
                    }
                    else if (result < this.PulseOutputmoveMIN)
                    {
                        this.prePulseOutputmove_ = this.PulseOutputmoveMIN.ToString(this.F2);
                        this.PulseOutputSimMoveResult = "";
                    }
                    else
                    {
                        // Unlike the other pulse fields there is no Int32 check here, so a decimal
                        // move within range still triggers CalcOutputMovePulse.
                        this.prePulseOutputmove_ = result.ToString(this.F2);
                        this.CalcOutputMovePulse();
                    }
                }
                else
                {
                    this.PulseOutputSimMoveResult = "";
                }
                this.RaisePropertyChanged(() => this.PulseOutputmove);
            }
        }

        /// <summary>
        /// パルス出力のシミュレーション値テキスト
        /// </summary>
        public string PulseOutputSimMoveResult {
            get { return this.PulseOutputSimMoveResult_; }
            set
            {
                this.NiEATlog = "PulseOutputSimMoveResult" + value;
                // The message is always built from WIZARD_OUTPUT_SIMT, even for an empty value,
                // using the raw PulseOutputmove text rather than the clamped copy.
                // PulseInputSimresult behaves differently and passes non-numeric text through
                // unchanged.
                this.PulseOutputSimMoveResult_ = String.Format(WIZARD_OUTPUT_SIMT, this.PulseOutputmove, value);
                this.RaisePropertyChanged(() => this.PulseOutputSimMoveResult);
            }
        }
        #endregion

        #region データコピー書き込み

        /// <summary>
        /// ゲイン書き込みのヘッダテキスト
        /// </summary>
        public string datacopyPLSNETText
        {
            get { return this.datacopyPLSNETText_; }
            set
            {
                // The header text is replaced whole; it is not derived from the lists below.
                this.datacopyPLSNETText_ = value;
                this.RaisePropertyChanged(() => this.datacopyPLSNETText);
            }
        }

        /// <summary>
        /// ゲイン書込みの一覧の判定別リスト
        /// </summary>
        public ObservableCollection<DataCopydataset> datacopyGainList 
        {
            get { return this.datacopyGainList_; }
            set
            {
                // Assigning replaces the whole collection and notifies the binding. Adding or
                // removing rows inside the existing ObservableCollection raises its own collection
                // notifications instead.
                this.datacopyGainList_ = value;
                this.RaisePropertyChanged(() => this.datacopyGainList);
            }
        }

        /// <summary>
        /// SEL書込みの一覧の判定別リスト
        /// </summary>
        public ObservableCollection<DataCopydataset> datacopySELList
        {
            get { return this.datacopySELList_; }
            set
            {
                // The SEL list follows the same rule: reassigning swaps the collection, and
                // editing it in place relies on the collection's own events.
                this.datacopySELList_ = value;
                this.RaisePropertyChanged(() => this.datacopySELList);
            }
        }

        /// <summary>
        /// 共通設定の判定別リスト
        /// </summary>
        public ObservableCollection<DataCopydataset> datacopyPLSNETList
        {
            get { return this.datacopyPLSNETList_; }
            set
            {
                // The common settings list is separate from the gain and SEL lists, so each of the
                // three can be swapped on its own.
                this.datacopyPLSNETList_ = value;
                this.RaisePropertyChanged(() => this.datacopyPLSNETList);
            }
        }

        /// <summary>
        /// ゲイン0番面色
        /// </summary>
        public Boolean Gain0to1Color {
            get { return this.Gain0to1Color_; }
            set
            {
                // Each of the three gain copy targets has its own pair of flags, a colour flag and
                // an enable flag. Setting one pair never changes another.
                this.Gain0to1Color_ = value;
                this.RaisePropertyChanged(() => this.Gain0to1Color);
            }
        }

        /// <summary>
        /// ゲイン0番面チェック可能
        /// </summary>
        public Boolean Gain0to1CopyEnable {
            get { return this.Gain0to1CopyEnable_; }
            set
            {
                // This enable flag only controls whether the check can be made. It is separate
                // from Gain0to1Color, so a target can be flagged and still be checkable.
                this.Gain0to1CopyEnable_ = value;
                this.RaisePropertyChanged(() => this.Gain0to1CopyEnable);
            }
        }

        /// <summary>
        /// ゲイン0番面色
        /// </summary>
        public Boolean Gain0to2Color {
            get { return this.Gain0to2Color_; }
            set
            {
                // The second copy target's colour flag works the same way as the first,
                // independently of the others.
                this.Gain0to2Color_ = value;
                this.RaisePropertyChanged(() => this.Gain0to2Color);
            }
        }

        /// <summary>
        /// ゲイン0番面チェック可能
        /// </summary>
        public Boolean Gain0to2CopyEnable {
            get { return this.Gain0to2CopyEnable_; }
            set
            {
                // The enable flag for the second target is stored only here; no other setter in
                // this class changes it.
                this.Gain0to2CopyEnable_ = value;
                this.RaisePropertyChanged(() => this.Gain0to2CopyEnable);
            }
        }

        /// <summary>
        /// ゲイン0番面色
        /// </summary>
        public Boolean Gain0to3Color {
            get { return this.Gain0to3Color_; }
            set
            {
                // The third target's colour flag follows the same pattern as the first two.
                this.Gain0to3Color_ = value;
                this.RaisePropertyChanged(() => this.Gain0to3Color);
            }
        }

        /// <summary>
        /// ゲイン0番面チェック可能
        /// </summary>
        public Boolean Gain0to3CopyEnable {
            get { return this.Gain0to3CopyEnable_; }
            set
            {
                // The enable flag for the third target is also independent of its colour flag.
                this.Gain0to3CopyEnable_ = value;
                this.RaisePropertyChanged(() => this.Gain0to3CopyEnable);
            }
        }

        /// <summary>
        /// 成功書込みがあった場合の通知テキスト
        /// </summary>
        public string WizardGainDataWrite {
            get { return this.WizardGainDataWrite_; }
            set
            {
                // The notice text is stored as given. Nothing here checks whether a write actually
                // succeeded.
                this.WizardGainDataWrite_ = value;
                this.RaisePropertyChanged(() => this.WizardGainDataWrite);
            }
        }

        /// <summary>
        /// ゲイン書込みの書込みボタン機能
        /// </summary>
        public Boolean WriteGainEnable {
            get { return this.WriteGainEnable_; }
            set
            {
                // Enabling the gain write button only sets this flag; it does not depend on the
                // Gain0to copy flags above.
                this.WriteGainEnable_ = value;
                this.RaisePropertyChanged(() => this.WriteGainEnable);
            }
        }
        #endregion
        #endregion
    }
}
