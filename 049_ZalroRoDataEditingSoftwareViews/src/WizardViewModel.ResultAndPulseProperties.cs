/*
 * Backs a WPF wizard page with bindable view-model properties: stopper and special-parameter
 * choices that control NextbuttonEnable, paired panel and graph visibility flags, autotuning
 * result texts, and the pulse input and pulse output simulators. Almost every setter stores its
 * backing field and raises PropertyChanged, and many also write the property name followed by the
 * new value to NiEATlog. Pulse input edits are length-checked and clamped into the pre* fields,
 * and CalcPulseMove then turns them into a result shown through PulseInputSimresult. Pulse output
 * edits clamp into their own pre* fields and reach UpdatePulseOutput or PulseOutputTypeIndex, and
 * PulseOutputSimresult judges the final value against Lowestlvl, freqmax and the sampling
 * frequency. The calculations parse the pre* fields, so those must already hold numeric text
 * before any recalculation runs.
 */
using Microsoft.Practices.Prism.Interactivity;
using ZalroRo.DataEditingSoftware.ViewModels;
using ZalroRo.SystemCommon;
using ZalroRo.SystemCommon.DataEditingDatas;
using ZalroRo.SystemCommon.DeviceDatas;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Threading;
// MINOR CHANGE START
using ZalroRo.Application.Data.CommonSettings;
using ZalroRo.Application.Data;
using AppDataAuto = ZalroRo.Application.Data.CommonSettings.AutoTuning;
using AppDataAutoV = ZalroRo.Application.Data.CommonSettings.AutoTuningV2;
using ZalroRo.DataEditingSoftware.ViewModels.Services;
using ZalroRo.DataEditingSoftware.WindowSettings;
using ZalroRo.Application.DeviceControls;
using ZalroRo.Application.DeviceControls.Requests;
using UnitSys = ZalroRo.Application.Data.CommonSettings.UnitSystem;
using ZalroRo.Application.Xml;
using ZalroRo.Application.Windows;

namespace ZalroRo.DataEditingSoftware.Views
{
    public partial class WizardViewModel : ViewModelBase
    {
        /// <summary>
        /// This is the pattern most members here follow: store the backing field, then raise
        /// PropertyChanged through the expression overload so bound controls read it again. Nothing
        /// is validated or clamped.
        /// </summary>
        public double NetworktextHeight
        {
            get { return NetworktextHeight_; }
            set
            {
                NetworktextHeight_ = value;
                RaisePropertyChanged(() => this.NetworktextHeight);
            }
        }
        /// <summary>
        /// False always turns StopperCheckNo on. True turns StopperCheckYes on only when it differs
        /// from the stored flag, so the backing field must be written after this comparison.
        /// Example: old false and new true sets StopperCheckYes, while old true and new true leaves
        /// it alone.
        /// </summary>
        public bool StopperCheckChange
        {
            get { return StopperCheckChange_; }
            set {
                if (value == false)
                {
                    StopperCheckNo = true;
                }
                else if (StopperCheckChange_ != value)
                {
                    StopperCheckYes = true;
                }
                StopperCheckChange_ = value;
                RaisePropertyChanged(() => this.StopperCheckChange);
            }
        }

        public bool StopperCheckYes
        {
            get { return StopperCheckYes_; }
            // The value is logged before it is stored. StopperCheckChange calls this setter when
            // it changes to true.
            set { NiEATlog = "StopperCheckYes" + value.ToString();//MINOR CHANGE
                StopperCheckYes_ = value;
                
                RaisePropertyChanged(() => this.StopperCheckYes);
            }
        }

        public bool StopperCheckNo
        {
            get { return StopperCheckNo_; }
            // StopperCheckChange sets this to true every time it is set false, even if it was
            // already false.
            set { NiEATlog = "StopperCheckNo" + value.ToString();//MINOR CHANGE
                StopperCheckNo_ = value;
                RaisePropertyChanged(() => this.StopperCheckNo);
            }
        }
        public bool ExplainPanelEnable
        {
            get { return ExplainPanelEnable_; }
            // ChartsPanelEnable is kept as the inverse of this flag, so showing the explanation
            // hides the charts and the reverse. The link is one-way: writing ChartsPanelEnable
            // directly leaves this property unchanged.
            set {
                ExplainPanelEnable_ = value;
                ChartsPanelEnable = !value;
                RaisePropertyChanged(() => this.ExplainPanelEnable);
            }
        }

        public bool PositioningGraphRedraw
        {
            get { return PositioningGraphRedraw_; }
            // Like the other setters here, this one raises PropertyChanged even when the value is
            // the same, so writing the same flag again still notifies the view.
            set
            {
                PositioningGraphRedraw_ = value;
                RaisePropertyChanged(() => this.PositioningGraphRedraw);
            }
            
        }

        public bool PositioningGraphView
        {
            get { return PositioningGraphView_; }
            // PositioningGraphViewInv is always set to the opposite value, so bindings that need
            // the reverse state can use it directly. Writing PositioningGraphViewInv on its own
            // does not update this flag.
            set {
                PositioningGraphView_ = value;
                PositioningGraphViewInv = !value;
                RaisePropertyChanged(() => this.PositioningGraphView);
            }
        }
        public bool PositioningGraphViewInv
        {
            get { return PositioningGraphViewInv_; }
            set
            {
                PositioningGraphViewInv_ = value;
                RaisePropertyChanged(() => this.PositioningGraphViewInv);
            }
        }
        public bool GraphUpdateEnable
        {
            get { return GraphUpdateEnable_; }
            set
            {
                GraphUpdateEnable_ = value;
                RaisePropertyChanged(() => this.GraphUpdateEnable);
            }
        }
        public bool GraphUpdateColor
        {
            get { return GraphUpdateColor_; }
            set
            {
                GraphUpdateColor_ = value;
                RaisePropertyChanged(() => this.GraphUpdateColor);
            }
        }

        public bool ChartsPanelEnable
        {
            get { return ChartsPanelEnable_; }
            set {
                ChartsPanelEnable_ = value;
                RaisePropertyChanged(() => this.ChartsPanelEnable);
            }
        }

        public string ExplainSettingTitleTextBlock
        {
            get { return ExplainSettingTitleTextBlock_; }
            set
            {
                ExplainSettingTitleTextBlock_ = value;
                RaisePropertyChanged(() => this.ExplainSettingTitleTextBlock);
            }

        }
        public string ExplainSettingTextBlock
        {
            get { return ExplainSettingTextBlock_; }
            set {
                ExplainSettingTextBlock_ = value;
                RaisePropertyChanged(() => this.ExplainSettingTextBlock);
            }
        }
        

        /// <summary>
        /// The result text properties that follow store whatever string they are given and notify
        /// the view. They do no parsing or formatting.
        /// </summary>
        public string ResultAutotuningTextBox
        {
            get { return ResultAutotuningTextBox_; }
            set {
                ResultAutotuningTextBox_ = value;
                RaisePropertyChanged(() => this.ResultAutotuningTextBox);
            }
        }

        public bool ResultColor
        {
            get { return ResultColor_; }
            set
            {
                ResultColor_ = value;
                RaisePropertyChanged(() => this.ResultColor);
            }
        }

        public string ResultPosTimeTextBox
        {
            get { return ResultPosTimeTextBox_; }
            set {
                ResultPosTimeTextBox_ = value;
                RaisePropertyChanged(() => this.ResultPosTimeTextBox);
            }
        }
        public string ResultInertiaTextBox
        {
            get { return ResultInertiaTextBox_; }
            set {
                ResultInertiaTextBox_ = value;
                RaisePropertyChanged(() => this.ResultInertiaTextBox);
            }
        }
        public string ResultInertiaRatioTextBox
        {
            get { return ResultInertiaRatioTextBox_; }
            set
            {
                ResultInertiaRatioTextBox_ = value;
                RaisePropertyChanged(() => this.ResultInertiaRatioTextBox);
            }
        }
        public string ResultChatTextBox
        {
            get { return ResultChatTextBox_; }
            set
            {
                ResultChatTextBox_ = value;
                RaisePropertyChanged(() => this.ResultChatTextBox);
            }
        }
        public string ResultAveLoadTextBox
        {
            get { return ResultAveLoadTextBox_; }
            set
            {
                ResultAveLoadTextBox_ = value;
                RaisePropertyChanged(() => this.ResultAveLoadTextBox);
            }
        }
        public string ResultReferenceTextBox
        {
            get { return ResultReferenceTextBox_; }
            set
            {
                ResultReferenceTextBox_ = value;
                RaisePropertyChanged(() => this.ResultReferenceTextBox);
            }
        }
        public bool WriteParaEnable
        {
            get { return WriteParaEnable_; }
            set
            {
                WriteParaEnable_ = value;
                RaisePropertyChanged(() => this.WriteParaEnable);
            }
        }
        public bool ParameterWriteColor
        {
            get { return ParameterWriteColor_; }
            set
            {
                ParameterWriteColor_ = value;
                RaisePropertyChanged(() => this.ParameterWriteColor);
            }
        }
        /// <summary>
        /// Replacing the whole collection raises PropertyChanged for the new reference. Adding or
        /// removing items in the existing ObservableCollection notifies the bound list on its own.
        /// </summary>
        public ObservableCollection<Paradiffdata> ParadiffListViewDataContext
        {
            get { return ParadiffListViewDataContext_; }
            set
            {
                ParadiffListViewDataContext_ = value;
                RaisePropertyChanged(() => this.ParadiffListViewDataContext);
            }
        }
        public string NetChangeseqText
        {
            get { return NetChangeseqText_; }
            set
            {
                NetChangeseqText_ = value;
                RaisePropertyChanged(() => this.NetChangeseqText);
            }
        }

        /// <summary>
        /// The path is logged and stored exactly as given. Nothing here checks it.
        /// </summary>
        public string SpecialParafilepath
        {
            get { return SpecialParafilepath_; }
            set
            {
                NiEATlog = "SpecialParafilepath" + value;//MINOR CHANGE
                SpecialParafilepath_ = value;
                RaisePropertyChanged(() => this.SpecialParafilepath);
            }
        }

        public bool SpecialParaYes
        {
            get { return SpecialParaYes_; }
            // Choosing Yes turns Next off while SpecialParaWrote is still false, and Next stays
            // off until something enables it again. Setting this to false leaves NextbuttonEnable
            // unchanged. In this file, SpecialParaNo is what turns Next back on.
            set
            {
                NiEATlog = "SpecialParaYes" + value.ToString();//MINOR CHANGE
                SpecialParaYes_ = value;
                if (value == true)
                {
                    if (SpecialParaWrote == false)
                    {
                        NextbuttonEnable = false;
                    }
                }
                
                RaisePropertyChanged(() => this.SpecialParaYes);
            }
        }

        public bool SpecialParaNo
        {
            get { return SpecialParaNo_; }
            // Choosing No always enables Next. Setting this to false leaves NextbuttonEnable as it
            // was.
            set {
                NiEATlog = "SpecialParaNo" + value.ToString();//MINOR CHANGE
                SpecialParaNo_ = value;
                if (value == true)
                {
                    NextbuttonEnable = true;
                }
                RaisePropertyChanged(() => this.SpecialParaNo);
            }
        }

        public double SpecialProgress
        {
            get { return SpecialProgress_; }
            set
            {
                SpecialProgress_ = value;
                RaisePropertyChanged(() => this.SpecialProgress);
            }
        }
        public bool SpecialEnable
        {
            get { return SpecialEnable_; }
            set {
                SpecialEnable_ = value;
                RaisePropertyChanged(() => this.SpecialEnable);
            }
        }
        

        /// <summary>
        /// These are plain auto-properties with no PropertyChanged, unlike the members around them.
        /// Assigning a new array after the view has bound to it is therefore not announced.
        /// </summary>
        public string[] PulseInputTypeText { get; set; }

        public string[] PulseDirectionText { get; set; }

        public string[] PulseSELText { get; set; }

        public string[] PulseGainText { get; set; }
        /// <summary>
        /// SEGi対比を保持しておく
        /// </summary>
        public int[] SelGainvalue { get; set; }
        /// <summary>
        /// SEL分子
        /// </summary>
        public int[] SelNumeratorvalue { get; set; }
        /// <summary>
        /// SEL分母
        /// </summary>
        public int[] SelDenominatorvalue { get; set; }

        public bool PulseInputYes
        {
            // Next is always enabled and PropertyChanged is raised first. Only when the value is
            // true does the setter then scan every SEL slot. Any slot whose numerator or
            // denominator is 0 gets both reset to 1, and a single warning is shown after the loop
            // however many slots changed. The loop bound comes from SelDenominatorvalue, so
            // SelNumeratorvalue must be at least as long. Example: numerators {3,0} and
            // denominators {4,5} become {3,1} and {4,1}, with one warning.
            set
            {
                NiEATlog = "PulseInputYes" + value.ToString();//MINOR CHANGE
                PulseInputYes_ = value;
                NextbuttonEnable = true;
                RaisePropertyChanged(() => this.PulseInputYes);
                if (value)
                {
                    //指示IND選択時のみ
                    bool setenv = false;
                    for(int intCount = 0; intCount < this.SelDenominatorvalue.Length; intCount++)
                    {
                        if ((this.SelDenominatorvalue[intCount] == 0) ||
                            (this.SelNumeratorvalue[intCount] == 0))
                        {
                            this.SelNumeratorvalue[intCount] = 1;
                            this.SelDenominatorvalue[intCount] = 1;
                            setenv = true;
                        }
                    }
                    if (setenv)
                    {
                        base.ShowTaskModalMessage(WIZARD_INPUT_DEN_INDIRECT_SETTING,
                            VPH_COMMON_DIALOGTITLE,
                            MessageBoxButton.OK,
                            MessageBoxImage.Warning);
                    }
                }
            }
            get
            {
                return PulseInputYes_;
            }
        }

        //MINOR CHANGE START
        public bool PulseInputNo
        {
            // Unlike PulseInputYes, choosing No runs no SEL ratio check. It only enables Next and
            // notifies.
            set{
                NiEATlog = "PulseInputNo" + value.ToString();//MINOR CHANGE
                PulseInputNo_ = value;
                NextbuttonEnable = true;
                RaisePropertyChanged(() => this.PulseInputNo);
                
            }
            get
            {
                return PulseInputNo_;
            }
        }

        public bool PuleeInputYesEnable
        {
            set
            {
                PuleeInputYesEnable_ = value;
                RaisePropertyChanged(() => this.PuleeInputYesEnable);

            }
            get
            {
                return PuleeInputYesEnable_;
            }
        }
        //MINOR CHANGE END

        public int PulseInputTypeIndex
        {
            get { return PulseInputTypeIndex_; }
            // After the index is stored, PulseInputChangeImage picks which of the three diagram
            // flags is on. CalcPulseMove then recalculates, because the type index scales the
            // result: index 2 by 4, and indexes 1, 4 and 6 by 2.
            set
            {

                NiEATlog = "PulseInputTypeIndex" + value.ToString();//MINOR CHANGE
                PulseInputTypeIndex_ = value;
                RaisePropertyChanged(() => this.PulseInputTypeIndex);
                //Calcです
                PulseInputChangeImage();
                CalcPulseMove();
            }
        }
        
        //MINOR CHANGE START
        public bool Pulse90deg {
            // This is one of three image flags. PulseInputChangeImage assigns all three on each
            // type change, so exactly one of them is true afterwards.
            get { return Pulse90deg_; }
            set
            {
                Pulse90deg_ = value;
                RaisePropertyChanged(() => this.Pulse90deg);
            }
        }

        public bool PulseFRpulse
        {
            get { return PulseFRpulse_; }
            set
            {
                PulseFRpulse_ = value;
                RaisePropertyChanged(() => this.PulseFRpulse);
            }
        }

        public bool PulsepulseFR
        {
            get { return PulsepulseFR_; }
            set
            {
                PulsepulseFR_ = value;
                RaisePropertyChanged(() => this.PulsepulseFR);
            }
        }
        //MINOR CHANGE END

        public int PulseDirectionIndex
        {
            get { return PulseDirectionIndex_; }
            // The direction index only changes the sign of the computed result (index 1 negates
            // it), so it recalculates straight away.
            set
            {
                NiEATlog = "PulseDirectionIndex" + value.ToString();//MINOR CHANGE
                PulseDirectionIndex_ = value;
                RaisePropertyChanged(() => this.PulseDirectionIndex);
                CalcPulseMove();
            }
        }

        public int PulseSELIndex
        {
            get { return PulseSELIndex_; }
            // Loads the chosen SEL slot into the editable fields. PulseSELIndex_ is stored first
            // so that the PulseGainIndex setter writes back into this new slot, not the previous
            // one. The numerator and denominator go through their own text setters, which clamp
            // them and may run CalcPulseMove. The numerator recalculates with the old denominator,
            // and the denominator assignment after it recalculates again with both. The value must
            // be a valid index into all three arrays.
            set
            {
                NiEATlog = "PulseSELIndex" + value.ToString();//MINOR CHANGE
                PulseSELIndex_ = value;
                RaisePropertyChanged(() => this.PulseSELIndex);
                
                this.PulseGainIndex = this.SelGainvalue[value];
                this.PulseSELNumerator = this.SelNumeratorvalue[value].ToString();
                this.PulseSELDenominator = this.SelDenominatorvalue[value].ToString();

            }
        }
        public int PulseGainIndex
        {
            get { return PulseGainIndex_; }
            // The value is written through to SelGainvalue at the current PulseSELIndex, so each
            // SEL slot keeps its own gain. Changing the gain does not call CalcPulseMove.
            set
            {
                NiEATlog = "PulseGainIndex" + value.ToString();//MINOR CHANGE
                PulseGainIndex_ = value;
                this.SelGainvalue[this.PulseSELIndex] = value;
                RaisePropertyChanged(() => this.PulseGainIndex);
                
            }
        }

        public string PulseSELNumerator
        {
            get { return PulseSELNumerator_; }
            // Text longer than 12 characters is dropped: the old value stays and nothing is
            // raised. Otherwise the raw text is kept for display and a whole-number copy goes into
            // prePulseSELNumerator_. Above OutPulseMax the copy becomes max99999999, and below
            // -OutPulseMax it becomes -OutPulseMax; both cases clear the result. In range,
            // CalcPulseMove runs only for plain int text: "25" stores "25" and recalculates, while
            // "2.0" stores "2" but clears the result. Unparseable text clears the result and keeps
            // the old copy.
            set
            {
                
                NiEATlog = "PulseSELNumerator" + value;//MINOR CHANGE
                if (value.Length > 12) return;
                PulseSELNumerator_ = value;
                
                //エラーチェックです
                double intdbchk;
                if (double.TryParse(value, out intdbchk))
                {
                    if (intdbchk > OutPulseMax)
                    {
                        prePulseSELNumerator_ = max99999999.ToString();
                        PulseInputSimresult = "";

                    }
                    else if (intdbchk < -OutPulseMax)
                    {
                        prePulseSELNumerator_ = (-OutPulseMax).ToString();
                        PulseInputSimresult = "";
                    }
                    else
                    {
                        prePulseSELNumerator_ = intdbchk.ToString("f0");
                        int intnumchk;
                        if (int.TryParse(value, out intnumchk))
                        {
                            CalcPulseMove();
                        }
                        else
                        {
                            PulseInputSimresult = "";
                        }
                    }
                }
                else
                {
                    PulseInputSimresult = "";
                }
                    
                RaisePropertyChanged(() => this.PulseSELNumerator);
            }
        }
        public string PulseSELDenominator
        {
            get { return PulseSELDenominator_; }
            // This follows the same flow as PulseSELNumerator, but the lower bound is 1 instead of
            // -OutPulseMax. Example: typing "0" leaves 0 in the text box, stores "1" in
            // prePulseSELDenominator_, and empties the result instead of recalculating.
            set
            {
                
                NiEATlog = "PulseSELDenominator" + value;//MINOR CHANGE
                if (value.Length > 12) return;
                PulseSELDenominator_ = value;
                //エラーチェックです

                double intdbchk;
                if (double.TryParse(value, out intdbchk))
                {
                    if (intdbchk > OutPulseMax)
                    {
                        prePulseSELDenominator_ = max99999999.ToString();
                        PulseInputSimresult = "";
                    }
                    else if (intdbchk < 1)
                    {
                        prePulseSELDenominator_ = 1.ToString();
                        PulseInputSimresult = "";
                    }
                    else
                    {
                        prePulseSELDenominator_ = intdbchk.ToString("f0");
                        int intnumchk;
                        if (int.TryParse(value, out intnumchk))
                        {
                            CalcPulseMove();
                        }
                        else
                        {
                            PulseInputSimresult = "";
                        }
                    }
                }
                else
                {
                    PulseInputSimresult = "";
                }
                RaisePropertyChanged(() => this.PulseSELDenominator);
            }
        }
        public string PulseInputsim
        {
            get { return PulseInputsim_; }
            // This is the number of input pulses to simulate. It follows the same 12-character,
            // ±OutPulseMax and whole-number rules as the SEL numerator. Its clamped copy is what
            // CalcPulseMove passes to int.Parse and what PulseInputSimresult echoes in its
            // message.
            set
            {
                
                NiEATlog = "PulseInputsim" + value;//MINOR CHANGE
                if (value.Length > 12) return;
                PulseInputsim_ = value;
                
                
                //エラーチェックです
                double intdbchk;
                if (double.TryParse(value, out intdbchk))
                {
                    if (intdbchk > OutPulseMax)
                    {
                        prePulseInputsim_ = max99999999.ToString();
                        PulseInputSimresult = "";
                    }
                    else if (intdbchk < -OutPulseMax)
                    {
                        prePulseInputsim_ = (-OutPulseMax).ToString();
                        PulseInputSimresult = "";
                    }
                    else
                    {
                        prePulseInputsim_ = intdbchk.ToString("f0");
                        int intnumchk;
                        if (int.TryParse(value, out intnumchk))
                        {
                            CalcPulseMove();
                        }
                        else
                        {
                            PulseInputSimresult = "";
                        }
                    }
                }
                else
                {
                    PulseInputSimresult = "";
                }
                
                RaisePropertyChanged(() => this.PulseInputsim);
            }
        }
        /// <summary>
        /// These are the pulse-input entries after clamping and rounding to whole numbers.
        /// CalcPulseMove parses these copies, not the raw text, so an out-of-range entry is
        /// computed from its limit. CalcPulseMove uses Parse rather than TryParse, so all three
        /// must hold numeric text before it runs.
        /// </summary>
        string prePulseSELNumerator_;
        string prePulseSELDenominator_;
        string prePulseInputsim_;
        /// <summary>
        /// This is the shared magnitude limit for the SEL, input simulation and output
        /// numerator/denominator entries. Values beyond it are clamped rather than rejected.
        /// </summary>
        const int OutPulseMax = 99999999;

        public string PulseInputSimresult
        {
            get { return PulseInputSimresult_; }
            // A numeric value is a computed result and is wrapped in WIZARD_INPUT_SIMT together
            // with prePulseInputsim_. Anything else, such as the empty string the setters use to
            // clear the result, is stored unchanged. Example: "360.0000" with input "1000" formats
            // WIZARD_INPUT_SIMT with 1000 and 360.0000.
            set
            {
                NiEATlog = "PulseInputSimresult" + value;//MINOR CHANGE
                double dbnum;
                if (double.TryParse(value, out dbnum))
                {
                    PulseInputSimresult_ = string.Format(WIZARD_INPUT_SIMT, prePulseInputsim_, value);
                }
                else
                {
                    PulseInputSimresult_ = value;
                }
                RaisePropertyChanged(() => this.PulseInputSimresult);
            }
        }

        /// <summary>
        /// Computes pulses × (ReadP163 / ReadP162) × (numerator / denominator) ÷ resolution × 360.
        /// It then applies the sign and multiplier for direction and input type, and passes the
        /// text with four decimals to PulseInputSimresult. Example: 1000 pulses, ReadP163 =
        /// ReadP162 = 1, SEL 1/1 and ReadP164 = 1000 give 360.0000. Direction index 1 makes that
        /// -360.0000, and input type 2 then makes it -1440.0000.
        /// </summary>
        private void CalcPulseMove(){
            double intdsres;
            // The local names do not match their sources: rdP61 holds ReadP164 and rdP62 holds
            // ReadP061.
            int rdP61 = ReadP164;
            int rdP62 = ReadP061;

            double rden = ((double)ReadP163) / (double)ReadP162;
            double rnum = double.Parse(prePulseSELNumerator_);
            double rshi = double.Parse(prePulseSELDenominator_);

            //例外処理加算
            if (rnum == 0)
            {
                // A numerator of 0 (for example a typed 0, which passes the ±OutPulseMax check) is
                // treated as 1, so the ratio becomes 1/denominator instead of zero. The same guard
                // is applied to the denominator just below.
                rnum = 1;
            }

            if (rshi == 0)
            {
                rshi = 1;
            }

            double rsel = rnum / rshi;
            // This uses int.Parse, so prePulseInputsim_ must be whole-number text. The setters
            // write it with ToString("f0") or from their limit values.
            int rinp = int.Parse(prePulseInputsim_);

            int rdoup = rdP61;
            // When ReadP164 is 0, the resolution falls back to 4194304 for SwitchType "HB" and to
            // ReadP061 otherwise. Without this, the division below would divide by zero.
            if (rdoup == 0)
            {
                if (base.SwitchType == "HB")
                {
                    rdoup = 4194304;
                }
                else
                {
                    rdoup = rdP62;
                }
            }

            intdsres = (double)rinp * rden * rsel;
            intdsres = (intdsres / (double)rdoup) * 360;

            if (this.PulseDirectionIndex == 1)
            {
                intdsres = (intdsres * -1);
            }

            // Input type 2 multiplies the result by 4, and types 1, 4 and 6 multiply it by 2.
            // Types 0, 3 and 5 leave it as it is.
            if (this.PulseInputTypeIndex == 2)
            {
                intdsres = intdsres * 4;
            }
            else if ((this.PulseInputTypeIndex == 1) || (this.PulseInputTypeIndex == 4) || (this.PulseInputTypeIndex == 6))
            {
                intdsres = intdsres * 2;
            }
            PulseInputSimresult = intdsres.ToString("f4");

        }

        /// <summary>
        /// Maps the input type index to one flag: below 3 to Pulse90deg, 3 or 4 to PulseFRpulse,
        /// and above 4 to PulsepulseFR. All three flags are assigned on each call.
        /// </summary>
        private void PulseInputChangeImage()
        {
            if(PulseInputTypeIndex < 3)
            {
                Pulse90deg = true;
                PulseFRpulse = false;
                PulsepulseFR = false;
            }
            else if(PulseInputTypeIndex > 4)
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

        public string[] PulseOutputTypeText { get; set; }
        
        public bool PulseOutputYes
        {
            // After enabling Next, the setter assigns PulseOutputTypeIndex to itself to re-run
            // that setter. That setter's layout choice and its hard/soft dividing branch both
            // depend on PulseOutputYes, so without this they would keep the previous state.
            set{
                NiEATlog = "PulseOutputYes" + value.ToString();//MINOR CHANGE
                PulseOutputYes_ = value;
                NextbuttonEnable = true;
                RaisePropertyChanged(() => this.PulseOutputYes);
                PulseOutputTypeIndex = PulseOutputTypeIndex;
            }
            get{ return PulseOutputYes_; }
        }

        public bool PulseOutputNo
        {
            // This only enables Next and notifies. It does not re-run PulseOutputTypeIndex the way
            // PulseOutputYes does.
            set{
                NiEATlog = "PulseOutputNo" + value.ToString();//MINOR CHANGE
                PulseOutputNo_ = value;
                NextbuttonEnable = true;
                RaisePropertyChanged(() => this.PulseOutputNo);
            }
            get { return PulseOutputNo_; }
        }

        public string PulseSampleFreqText
        {
            // The typed sampling frequency is clamped to 0.001–9999.999, and a three-decimal copy
            // is kept in prePulseSampleFreqText_ for PulseOutputSimresult to compare against.
            // Out-of-range values store the limit and clear the result; in-range values refresh
            // the result from PulseOutputMHz. Example: "12000" stores "9999.999" and an empty
            // result, while "2.5" stores "2.500" and judges the current output again.
            set{
                NiEATlog = "PulseSampleFreqText" + value;//MINOR CHANGE
                if (value.Length > 12) return;
                PulseSampleFreqText_ = value;
                //エラーチェックです
                double intdbchk;
                if (double.TryParse(value, out intdbchk))
                {
                    if (intdbchk > 9999.999)
                    {
                        prePulseSampleFreqText_ = 9999.999.ToString("f3");
                        PulseOutputSimresult = "";
                    }
                    else if (intdbchk < 0.001)
                    {
                        prePulseSampleFreqText_ = 0.001.ToString("f3");
                        PulseOutputSimresult = "";
                    }
                    else
                    {
                        prePulseSampleFreqText_ = intdbchk.ToString("f3");
                        PulseOutputSimresult = PulseOutputMHz.ToString("f3");
                    }
                }
                else
                {
                    PulseOutputSimresult = "";
                }
                RaisePropertyChanged(() => this.PulseSampleFreqText);
            }
            get { return PulseSampleFreqText_; }
        }

        public string PulseUserMaxspeedText
        {
            // The upper limit depends on HardDividing: PulseSampleMaxrpm when it is set, 9999.9
            // when it is not. The lower limit is 0.1 either way. Clamped values clear the result,
            // but UpdatePulseOutput still runs for every parseable entry, using the clamped
            // prePulseUserMaxspeedText_. Only unparseable text skips the update.
            set
            {
                NiEATlog = "PulseUserMaxspeedText" + value;//MINOR CHANGE
                if (value.Length > 12) return;
                PulseUserMaxspeedText_ = value;
                //エラーチェックです
                double intdbchk;
                if (double.TryParse(value, out intdbchk))
                {
                    if (HardDividing)
                    {
                        if (intdbchk > PulseSampleMaxrpm)
                        {
                            prePulseUserMaxspeedText_ = PulseSampleMaxrpm.ToString("f1");
                            PulseOutputSimresult = "";
                        }
                        else if (intdbchk < 0.1)
                        {
                            prePulseUserMaxspeedText_ = 0.1.ToString();
                            PulseOutputSimresult = "";
                        }
                        else
                        {
                            prePulseUserMaxspeedText_ = intdbchk.ToString("f1");
                        }
                    }
                    else
                    {
                        if (intdbchk > 9999.9)
                        {
                            prePulseUserMaxspeedText_ = 9999.9.ToString("f1");
                            PulseOutputSimresult = "";
                        }
                        else if (intdbchk < 0.1)
                        {
                            prePulseUserMaxspeedText_ = 0.1.ToString();
                            PulseOutputSimresult = "";
                        }
                        else
                        {
                            prePulseUserMaxspeedText_ = intdbchk.ToString("f1");
                        }
                    }
                    UpdatePulseOutput();
                }
                else
                {
                    PulseOutputSimresult = "";
                }
                RaisePropertyChanged(() => this.PulseUserMaxspeedText);
            }
            get { return PulseUserMaxspeedText_; }
        }

        public int PulseOutputTypeIndex
        {
            get { return PulseOutputTypeIndex_; }
            // CalcOutputPulse runs first, then CalcFreq gives frq_lmt, and both branches derive
            // freqmax and Lowestlvl from it. With output on and an index at or above
            // OutputNum.Hard26, the numerator/denominator row is shown at height 30, and the type
            // row becomes 50 high only above Hard26. HardDividing is also forced off in that case.
            // Otherwise HardDividing follows HWBunshuEncCheck(ReadP060), the max speed text is
            // clamped again, LostFocusPulseOutputSpeed runs, and the numerator/denominator row is
            // hidden.
            set 
            {
                int frq_lmt = 0;
                NiEATlog = "PulseOutputTypeIndex" + value.ToString();//MINOR CHANGE
                PulseOutputTypeIndex_ = value;
                RaisePropertyChanged(() => this.PulseOutputTypeIndex);
                //Calcです
                CalcOutputPulse();

                //出力周波数計算
                frq_lmt = CalcFreq(value);

#region 出力パルス設定変更

                if (PulseOutputYes && value >= (int)OutputNum.Hard26)
                {
                    if (value > (int)OutputNum.Hard26) { PulseOutputTypeHeight = 50; }
                    else { PulseOutputTypeHeight = 30; }
                    PulseOutputNumdenHeight = 30;
                    PulseOutputNumden = true;
                    HardDividing = false;
                    freqmax = CalcOutputFreqMax(frq_lmt);
                    Lowestlvl = CalcSamplingFreqMin(frq_lmt);
                }
                else
                {
                    //「entype_sel」が1~4,7,8,11でチェック"1"
                    HardDividing = HWBunshuEncCheck(ReadP060);
                    // This self-assignment re-runs the max speed setter so its clamp uses the
                    // HardDividing value set on the line above. It must stay after that line.
                    PulseUserMaxspeedText = PulseUserMaxspeedText;
                    LostFocusPulseOutputSpeed();
                    freqmax = CalcOutputFreqMax(frq_lmt);
                    Lowestlvl = CalcSamplingFreqMin(frq_lmt);
                    PulseOutputTypeHeight = 30;
                    PulseOutputNumdenHeight = 0;
                    PulseOutputNumden = false;
                }
#endregion

                // The result is rebuilt only after both branches have set HardDividing, freqmax
                // and Lowestlvl, which PulseOutputSimresult reads when it judges the value.
                // CalcOutputMovePulse then runs last.
                PulseOutputSimresult = PulseOutputMHz.ToString("f3");

                CalcOutputMovePulse();
            }
        }

        /// <summary>
        /// Returns true only for codes 1, 2, 3, 4, 7, 8 and 11; for example, 5 returns false. A new
        /// list is built on each call.
        /// </summary>
        private bool HWBunshuEncCheck(int encno)
        {
            List<int> encode = new List<int>(){1,2,3,4,7,8,11};
            return (encode.Contains(encno)) ? true : false;
        }

        /// <summary>
        /// PulseOutputTypeIndex sets this to 30 or 50, and sets PulseOutputNumdenHeight to 30 or 0.
        /// A height of 0 gives the numerator/denominator row no space.
        /// </summary>
        public double PulseOutputTypeHeight
        {
            get { return PulseOutputTypeHeight_; }
            set
            {
                PulseOutputTypeHeight_ = value;
                RaisePropertyChanged(() => this.PulseOutputTypeHeight);
            }
        }

        public bool PulseOutputNumden
        {
            get { return PulseOutputNumden_; }
            set
            {
                PulseOutputNumden_ = value;
                RaisePropertyChanged(() => this.PulseOutputNumden);
            }
        }

        public double PulseOutputNumdenHeight
        {
            get { return PulseOutputNumdenHeight_; }
            set
            {
                PulseOutputNumdenHeight_ = value;
                RaisePropertyChanged(() => this.PulseOutputNumdenHeight);
            }
        }

        public string PulseOutNumerator
        {
            // This uses the same 12-character and ±OutPulseMax clamping as the input SEL
            // numerator. It writes prePulseOutNumerator_ and calls UpdatePulseOutput instead of
            // CalcPulseMove, and clears PulseOutputSimresult for any clamped or rejected entry.
            set{
                NiEATlog = "PulseOutNumerator" + value;//MINOR CHANGE
                if (value.Length > 12) return;
                PulseOutNumerator_ = value;
                
                
                //エラーチェックです
                double intdbchk;
                if (double.TryParse(value, out intdbchk))
                {
                    if (intdbchk > OutPulseMax)
                    {
                        prePulseOutNumerator_ = max99999999.ToString();
                        PulseOutputSimresult = "";
                    }
                    else if (intdbchk < -OutPulseMax)
                    {
                        prePulseOutNumerator_ = (-OutPulseMax).ToString();
                        PulseOutputSimresult = "";
                    }
                    else
                    {
                        prePulseOutNumerator_ = intdbchk.ToString("f0");
                        int intnumchk;
                        if (int.TryParse(value, out intnumchk))
                        {
                            UpdatePulseOutput();
                        }
                        else
                        {
                            PulseOutputSimresult = "";
                        }
                    }
                }
                else
                {
                    PulseOutputSimresult = "";
                }
                RaisePropertyChanged(() => this.PulseOutNumerator);
            }
            get { return PulseOutNumerator_; }
        }

        public string PulseOutDenominator
        {
            // Like the input denominator, this floors at 1: "0" or "-5" store "1" in
            // prePulseOutDenominator_ and clear the output result. A plain integer in range calls
            // UpdatePulseOutput.
            set{
                NiEATlog = "PulseOutDenominator" + value;//MINOR CHANGE
                if (value.Length > 12) return;
                PulseOutDenominator_ = value;
                
                //エラーチェックです
                double intdbchk;
                if (double.TryParse(value, out intdbchk))
                {
                    if (intdbchk > OutPulseMax)
                    {
                        prePulseOutDenominator_ = max99999999.ToString();
                        PulseOutputSimresult = "";
                    }
                    else if (intdbchk < 1)
                    {
                        prePulseOutDenominator_ = 1.ToString();
                        PulseOutputSimresult = "";
                    }
                    else
                    {
                        prePulseOutDenominator_ = intdbchk.ToString("f0");
                        int intnumchk;
                        if (int.TryParse(value, out intnumchk))
                        {
                            UpdatePulseOutput();
                        }
                        else
                        {
                            PulseOutputSimresult = "";
                        }
                    }
                }
                else
                {
                    PulseOutputSimresult = "";
                }
                RaisePropertyChanged(() => this.PulseOutDenominator);
            }
            get { return PulseOutDenominator_; }
        }

        public string PulseOutputSimresult
        {
            get { return PulseOutputSimresult_; }
            // Non-numeric values, such as the empty string used to clear the result, are stored
            // unchanged and leave PulseOutSimColor as it was. A numeric value is wrapped in an OK
            // or NG message, and PulseOutSimColor becomes false for OK and true for NG.
            set
            {
                //エラーチェックです
                NiEATlog = "PulseOutputSimresult" + value;//MINOR CHANGE
                double intdbchk;
                if (double.TryParse(value, out intdbchk))
                {
                    double intdsres;
                    // If the sampling frequency text does not parse, it counts as 0. With hard
                    // dividing that makes every value NG, since no absolute value is below 0.
                    if (!double.TryParse(prePulseSampleFreqText_, out intdsres)) intdsres = 0;
#region 判定
                    // With hard dividing, only the sampling frequency matters: the result is OK
                    // when the absolute value is below it. The hard formats take the max speed
                    // first, then the value.
                    if (HardDividing)
                    {
                        //ハード分周
                        if ((Math.Abs(intdbchk) < intdsres))
                        {
                            PulseOutputSimresult_ = string.Format(WIZARD_OUTPUT_HARD_SIMT_OK, prePulseUserMaxspeedText_, value);
                            PulseOutSimColor = false;
                        }
                        else
                        {
                            PulseOutputSimresult_ = string.Format(WIZARD_OUTPUT_HARD_SIMT_NG, prePulseUserMaxspeedText_, value);
                            PulseOutSimColor = true;
                        }
                    }
                    else if ((Math.Abs(intdbchk) < Lowestlvl) && (Lowestlvl < intdsres) && (Math.Abs(intdbchk) < freqmax))
                    {   //ソフト分周チェック
                        // Soft dividing is OK only when |value| is below Lowestlvl, Lowestlvl is
                        // below the sampling frequency, and |value| is below freqmax. A negative
                        // value loses its first character so the INV message shows the magnitude;
                        // for example, "-120.000" becomes "120.000". The OK formats take max
                        // speed, value, freqmax and Lowestlvl, in that order.
                        if (intdbchk < 0)
                        {
                            value = value.Substring(1);
                            PulseOutputSimresult_ = string.Format(WIZARD_OUTPUT_SIMT_INV_OK + WIZARD_OUTPUT_SOFT_DIV, prePulseUserMaxspeedText_, value, freqmax, Lowestlvl);
                        }
                        else
                        {
                            PulseOutputSimresult_ = string.Format(WIZARD_OUTPUT_SIMT_OK + WIZARD_OUTPUT_SOFT_DIV, prePulseUserMaxspeedText_, value, freqmax, Lowestlvl);
                        }
                        PulseOutSimColor = false;
                    }
                    else
                    {   //ソフト分周不可
                        // The NG reasons are tested in order and the first match picks the
                        // message. First, Lowestlvl not below the sampling frequency gives NG3.
                        // Then |value| at or over freqmax gives NG4, and |value| at or over
                        // Lowestlvl gives NG2; anything else gets the generic NG. These formats
                        // take freqmax, Lowestlvl, max speed and value. Example: sampling 1000,
                        // Lowestlvl 500, freqmax 4000 and value -600 give NG2 with INV and the
                        // text 600.
                        if (Lowestlvl >= intdsres)
                        {//サンプリング周波数下限値For算出値NG
                            if (intdbchk < 0)
                            {
                                value = value.Substring(1);
                                PulseOutputSimresult_ = string.Format(WIZARD_OUTPUT_SIMT_INV_NG3 + WIZARD_OUTPUT_SOFT_DIV, freqmax, Lowestlvl, prePulseUserMaxspeedText_, value);
                            }
                            else
                            {
                                PulseOutputSimresult_ = string.Format(WIZARD_OUTPUT_SIMT_NG3 + WIZARD_OUTPUT_SOFT_DIV, freqmax, Lowestlvl, prePulseUserMaxspeedText_, value);
                            }
                        }
                        else if (Math.Abs(intdbchk) >= freqmax)
                        {//出力周波数上限値PA算出値NG
                            if (intdbchk < 0)
                            {
#region マイナス
                                value = value.Substring(1);
                                PulseOutputSimresult_ = string.Format(WIZARD_OUTPUT_SIMT_INV_NG4 + WIZARD_OUTPUT_SOFT_DIV, freqmax, Lowestlvl, prePulseUserMaxspeedText_, value);
#endregion
                            }
                            else
                            {
                                PulseOutputSimresult_ = string.Format(WIZARD_OUTPUT_SIMT_NG4 + WIZARD_OUTPUT_SOFT_DIV, freqmax, Lowestlvl, prePulseUserMaxspeedText_, value);
                            }
                        }
                        else if (Math.Abs(intdbchk) >= Lowestlvl)
                        {
#region プラス
                            if (intdbchk < 0)
                            {
                                value = value.Substring(1);
                                PulseOutputSimresult_ = string.Format(WIZARD_OUTPUT_SIMT_INV_NG2 + WIZARD_OUTPUT_SOFT_DIV, freqmax, Lowestlvl, prePulseUserMaxspeedText_, value);
                            }
                            else
                            {
                                PulseOutputSimresult_ = string.Format(WIZARD_OUTPUT_SIMT_NG2 + WIZARD_OUTPUT_SOFT_DIV, freqmax, Lowestlvl, prePulseUserMaxspeedText_, value);
                            }
#endregion
                        }
                        else
                        {//その他
                            if (intdbchk < 0)
                            {
                                value = value.Substring(1);
                                PulseOutputSimresult_ = string.Format(WIZARD_OUTPUT_SIMT_INV_NG + WIZARD_OUTPUT_SOFT_DIV, freqmax, Lowestlvl, prePulseUserMaxspeedText_, value);
                            }
                            else
                            {
                                PulseOutputSimresult_ = string.Format(WIZARD_OUTPUT_SIMT_NG + WIZARD_OUTPUT_SOFT_DIV, freqmax, Lowestlvl, prePulseUserMaxspeedText_, value);
                            }
                        }
#endregion
                        // Every soft-dividing NG branch ends here and sets the NG color.
                        PulseOutSimColor = true;
                    }
                }
                else
                {
                    PulseOutputSimresult_ = value;
                }
                RaisePropertyChanged(() => this.PulseOutputSimresult);
            }
        }

        /// <summary>
        /// True marks an NG result and false an OK one, as set by PulseOutputSimresult. Storing a
        /// non-numeric result, such as the empty string used for clearing, does not reset it.
        /// </summary>
        public bool PulseOutSimColor
        {
            get { return PulseOutSimColor_; }
            set
            {
                PulseOutSimColor_ = value;
                RaisePropertyChanged(() => this.PulseOutSimColor);
            }
        }
    }
}
