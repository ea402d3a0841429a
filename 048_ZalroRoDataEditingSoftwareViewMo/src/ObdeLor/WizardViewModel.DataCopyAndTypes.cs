/*
 * Part of the wizard view model: it builds and checks the gain data-copy table, and also holds the
 * wizard's enums and helper types, the SMT window opening, message helpers and home-button
 * visibility. ReadDatacopy turns the gain-copy elements of an archived XML definition into
 * DataCopydataset rows. MakeDataList reads four gain banks per row address over USB, scales each
 * value or maps it to a candidate string, and stores the results in each row's gainvalue and
 * gainReadvalue. It also returns the addresses and raw values of gains 1 to 3 through listi.
 * CheckDataList compares gain 0 with gains 1 to 3 in those gainvalue strings and sets the copy
 * flags.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Xml;
using ZalroRo.Application.Usb;
using ZalroRo.Application.Xml;
using ZalroRo.Common.Mvvm.ViewModel;
using ZalroRo.Common.Mvvm.Interactivity.InteractionRequest;
using ZalroRo.Common.Utility;
using ZalroRo.DataEditingSoftware.ViewModels.SMT;
using ZalroRo.DataEditingSoftware.WindowSettings.Wizard;
using Microsoft.Practices.Prism.Interactivity.InteractionRequest;

namespace ZalroRo.DataEditingSoftware.ViewModels.ObdeLor
{
    public partial class WizardViewModel : ViewModelBase
    {
        private static readonly string TITLE = LanguageXmlSettings.getValue("mainToolBarObdeLorButton");
        private static readonly string MSG_ERR_MOTOR_SETTING = LanguageXmlSettings.getValue("commonInputFileMotorSettingErrorMessage");

        /// <summary>
        /// Password for the zipped data-copy definition read by ReadDatacopy.
        /// </summary>
        private const string ARCHIVE_PASSWORD = "ARCHIVE_PASSWORD_PLACEHOLDER";

        /// <summary>
        /// Only DATAGAINCOPY is handled: any other name returns before the file is opened. For
        /// DATAGAINCOPY the gain list is reset first, so a reload never adds to rows from an
        /// earlier read.
        /// </summary>
        private void ReadDatacopy(string name)
        {
            switch (name)
            {
                case DATAGAINCOPY:
                    datacopyGainList = null;
                    datacopyGainList_ = new ObservableCollection<DataCopydataset>();
                    break;
                default:
                    return;

            }

            // The definition is a password-protected zip holding XML; every element whose tag
            // equals name becomes one candidate row.
            string filepath = MakeSettingDataCopyFilePath();
            XmlDocument xmldoc = new XmlDocument();
            xmldoc = ArchiverUtility.DecompressZipToXml(filepath, ARCHIVE_PASSWORD);
            XmlNodeList xmlnodelist = xmldoc.GetElementsByTagName(name);

            foreach (XmlNode node in xmlnodelist)
            {
                DataCopydataset data = new DataCopydataset();
                // Each known attribute is copied through getTranslatedValue into its matching
                // field. Unknown attributes are ignored, and an attribute missing from the element
                // leaves its field null, which later code reads as absent (precision,
                // ref_precision, candidate, end_pos).
                foreach (XmlAttribute attr in node.Attributes)
                {
                    if (attr.Name == PARAMETER_NO)
                    {
                        data.parameter_no = LanguageXmlSettings.getTranslatedValue(attr);
                        continue;
                    }
                    if (attr.Name == DEVICE_NO)
                    {
                        data.device_no = LanguageXmlSettings.getTranslatedValue(attr);
                        continue;
                    }
                    if (attr.Name == MIN_VALUE)
                    {
                        data.min_value = LanguageXmlSettings.getTranslatedValue(attr);
                        continue;
                    }
                    if (attr.Name == MAX_VALUE)
                    {
                        data.max_value = LanguageXmlSettings.getTranslatedValue(attr);
                        continue;
                    }
                    if (attr.Name == VALUE)
                    {
                        data.value = LanguageXmlSettings.getTranslatedValue(attr);
                        continue;
                    }
                    if (attr.Name == NAME)
                    {
                        data.name = LanguageXmlSettings.getTranslatedValue(attr);
                        continue;
                    }
                    if (attr.Name == INIT_VALUE)
                    {
                        data.init_value = LanguageXmlSettings.getTranslatedValue(attr);
                        continue;
                    }

                    if (attr.Name == HIDDEN)
                    {
                        data.hidden = LanguageXmlSettings.getTranslatedValue(attr);
                        continue;
                    }
                    if (attr.Name == EDITABLE)
                    {
                        data.editable = LanguageXmlSettings.getTranslatedValue(attr);
                        continue;
                    }
                    if (attr.Name == GROUP)
                    {
                        data.group = LanguageXmlSettings.getTranslatedValue(attr);
                        continue;
                    }

                    if (attr.Name == REFLECTION)
                    {
                        data.reflection = LanguageXmlSettings.getTranslatedValue(attr);
                        continue;
                    }


                    if (attr.Name == VALUE_TYPE)
                    {
                        data.value_type = LanguageXmlSettings.getTranslatedValue(attr);
                        continue;
                    }
                    if (attr.Name == CANDIDATE)
                    {
                        data.candidate = LanguageXmlSettings.getTranslatedValue(attr);
                        continue;
                    }
                    if (attr.Name == CANDIDATE_VALUE)
                    {
                        data.candidate_value = LanguageXmlSettings.getTranslatedValue(attr);
                        continue;
                    }

                    if (attr.Name == START_POSISION)
                    {
                        data.start_pos = LanguageXmlSettings.getTranslatedValue(attr);
                        continue;
                    }
                    if (attr.Name == END_POSITION)
                    {
                        data.end_pos = LanguageXmlSettings.getTranslatedValue(attr);
                        continue;
                    }
                    if (attr.Name == UNIT)
                    {
                        data.unit = LanguageXmlSettings.getTranslatedValue(attr);
                        continue;
                    }
                    if (attr.Name == PRECISION)
                    {
                        data.precision = LanguageXmlSettings.getTranslatedValue(attr);
                        continue;
                    }

                    if (attr.Name == REF_PRECISION)
                    {
                        data.ref_precision = LanguageXmlSettings.getTranslatedValue(attr);
                        continue;
                    }
                    // An HB_ONLY attribute drops the whole element: parameter_no is cleared and
                    // the loop stops, so a later PARAMETER_NO cannot set it again, whatever the
                    // attribute order.
                    if (attr.Name == HB_ONLY)
                    {
                        data.parameter_no = null;
                        break;
                    }
                }
                // Rows with no parameter number, whether excluded by HB_ONLY or simply lacking the
                // attribute, are never added.
                if (data.parameter_no != null)
                {
                    switch (name)
                    {
                        case DATAGAINCOPY:
                            datacopyGainList_.Add(data);
                            break;
                        default:
                            break;
                    }
                }
            }
        }

        //出力値用のデータ作成
        private ObservableCollection<DataCopydataset> MakeDataList(ObservableCollection<DataCopydataset> tmpl, ref List<int[]> listi, int width)
        {
            //row data analysis
            int i = 0;
            // tmpl must be non-empty, and rows sharing a device_no must be adjacent. device_no
            // text loses its "R" and is parsed, so "R1200" gives 1200. For each address the four
            // gains are read at device_no plus 0, 1, 2 and 3 times width; with width 50 that is
            // 1200, 1250, 1300 and 1350.
            int[] gainvalue = new int[4];
            int num = tmpl.Count;
            int device_no = int.Parse(tmpl[i].device_no.Replace("R", ""));
            // Resolution from P160: ReadP160 of 2 gives 1 / 10^2 = 0.01. Rows whose ref_precision
            // is RANGE_PRECISION use it.
            double InertiaRange = 1 / Math.Pow(10, ReadP160); //読み取った設定を適応
            // Resolution from P161, used by rows with any other ref_precision: it is 1 over 10 to
            // the power (ReadP161 / 100) % 10.
            double Unit = 1 / Math.Pow(10, (ReadP161 / 100) % 10);  // P161 Unit MotorMoment
            // listi is refilled with {value, address} pairs for gains 1 to 3 only; gain 0 is never
            // added.
            listi.Clear();
            //use DeviceNo for sorting Staring not zero.
            while (i < num)
            {
                //get current DeviceNo values
                gainvalue[0] = usb.ReadLongData(Usb.DeviceTypes.rom, device_no, Usb.AccessModeCheck.direct);
                gainvalue[1] = usb.ReadLongData(Usb.DeviceTypes.rom, device_no + width, Usb.AccessModeCheck.direct);
                gainvalue[2] = usb.ReadLongData(Usb.DeviceTypes.rom, device_no + (width * 2), Usb.AccessModeCheck.direct);
                gainvalue[3] = usb.ReadLongData(Usb.DeviceTypes.rom, device_no + (width * 3), Usb.AccessModeCheck.direct); ;
                listi.Add(new[] { gainvalue[1], (device_no + width) });
                listi.Add(new[] { gainvalue[2], (device_no + (width * 2)) });
                listi.Add(new[] { gainvalue[3], (device_no + (width * 3)) });

                int e;
                // A numeric end_pos marks a value that packs several parameters; a missing or
                // non-numeric end_pos means the row uses the whole read value.
                bool paraSplitFlag = int.TryParse(tmpl[i].end_pos, out e);

                if (paraSplitFlag == true)
                {
                    int d = int.Parse(tmpl[i].start_pos);
                    int e1 = int.Parse(tmpl[i].end_pos);
                    MakeDataListSplitPara(tmpl[i], gainvalue, InertiaRange, Unit, d, e1);
                    //same data
                    while (++i != tmpl.Count)
                    {
                        int no = int.Parse(tmpl[i].device_no.Replace("R", ""));
                        if (device_no != no)
                        {
                            device_no = no;
                            break;
                        }
                        d = int.Parse(tmpl[i].start_pos);
                        e1 = int.Parse(tmpl[i].end_pos); ;
                        MakeDataListSplitPara(tmpl[i], gainvalue, InertiaRange, Unit, d, e1);
                    }

                }
                else
                {
                    MakeDataListSinglePara(tmpl[i], gainvalue, InertiaRange, Unit);
                    // The next device_no is parsed only when a row remains, so the last row never
                    // indexes past the end.
                    if (++i != tmpl.Count)
                    {
                        device_no = int.Parse(tmpl[i].device_no.Replace("R", ""));
                    }
                }
            }

            //	Gain0vlaue -> Readvalue
            for (i = 0; i < tmpl.Count; i++)
            {
                // Once every row is formatted, all four gainvalue strings are copied into
                // gainReadvalue, keeping a copy of what was read from the device.
                for (int j = 0; j < gainvalue.Count(); j++)
                {
                    tmpl[i].gainReadvalue[j] = tmpl[i].gainvalue[j];
                }
            }


            return tmpl;
        }
        /// <summary>
        /// 複数パラメータが1HexData内に存在している場合の処理
        /// </summary>
        /// <param name="tmpl">Data copy definition</param>
        /// <param name="gain">UsBリード値</param>
        /// <param name="inertiaRange">P160/P161されたGainLoopの分解能</param>
        /// <param name="UnitRange">P161より算出された数値</param>
        private void MakeDataListSplitPara(DataCopydataset tmpl, int[] gain, double inertiaRange, double UnitRange, int startpos, int endpos)
        {
            // With a candidate list, the value taken from positions startpos to endpos indexes its
            // '|'-separated entries; candidate "Off|On" and a value of 1 give "On". Without a
            // candidate list, the value is scaled by the precision and formatted with the matching
            // number of decimals.
            if (tmpl.candidate != null)
            {
                for (int i = 0; i < gain.Count(); i++)
                {
                    var tmpArray = tmpl.candidate.Split(new[] { '|' });
                    tmpl.gainvalue[i] = tmpArray[GetSpecifiedDigitValue(gain[i], startpos, endpos)].ToString();
                }
            }
            else
            {
                double precision;
                string format;
                MakeDataListConfirmPrecision(tmpl, inertiaRange, UnitRange, out precision, out format);
                for (int i = 0; i < gain.Count(); i++)
                {
                    var gainValue = GetSpecifiedDigitValue(gain[i], startpos, endpos) * precision;
                    tmpl.gainvalue[i] = gainValue.ToString(format);
                }
            }
        }

        /// <summary>
        /// Same scaling as the split case, but applied to the whole read value: with precision 0.01
        /// and format f2, a read of 1234 becomes 12.34 with two decimals.
        /// </summary>
        private void MakeDataListSinglePara(DataCopydataset tmpl, int[] gain, double inertiaRange, double UnitRange)
        {
            double precision;
            string format;
            MakeDataListConfirmPrecision(tmpl, inertiaRange, UnitRange, out precision, out format);
            for (int i = 0; i < gain.Count(); i++)
            {
                var gainValue = gain[i] * precision;
                tmpl.gainvalue[i] = gainValue.ToString(format);
            }
        }

        /// <summary>
        /// Precision comes from the row's precision text first. Failing that, it comes from
        /// ref_precision: RANGE_PRECISION picks inertiaRange and any other value picks UnitRange.
        /// With neither, it stays 1 with format F0. The number of decimals is |log10(precision)|,
        /// so 0.01 gives "f2", 0.1 gives "f1" and 1 gives "f0".
        /// </summary>
        private void MakeDataListConfirmPrecision(DataCopydataset tmpl, double inertiaRange, double UnitRange, out double precision, out string format)
        {
            precision = 1;
            format = F0;
            if (tmpl.precision != null)
            {
                precision = double.Parse(tmpl.precision);
                var dbl = Math.Log10(precision);
                dbl = Math.Abs(dbl);
                format = "f" + dbl;
            }
            else
            {
                if (tmpl.ref_precision != null)
                {
                    if (tmpl.ref_precision == RANGE_PRECISION)
                    {
                        precision = inertiaRange;
                    }
                    else
                    {
                        precision = UnitRange;
                    }
                    double dbl = Math.Log10(precision);
                    dbl = Math.Abs(dbl);
                    format = "f" + dbl;
                }
            }
        }

        /// <summary>
        /// For each of gains 1, 2 and 3, finds the first row whose value differs from gain 0. For
        /// DATAGAINCOPY that marks the pair as not copied and enables its copy action; if every row
        /// matches, that pair's flags are left unchanged. For any other name, the first difference
        /// returns at once, without setting flags or checking later pairs. The comparison is
        /// between formatted strings, so values that format the same count as equal.
        /// </summary>
        private void CheckDataList(ObservableCollection<DataCopydataset> tmpl, string name, bool selflag = true)
        {
            int num = tmpl.Count;

            //Gain0 -> Gain1
            for (int i = 0; i < num; i++)
            {
                if (tmpl[i].gainvalue[0] == tmpl[i].gainvalue[1])
                {
                    continue;
                }
                if (name != DATAGAINCOPY)
                {
                    return;
                }
                Gain0to1Copied = false;
                Gain0to1CopyEnable = true;
                break;
            }

            //Gain0 -> Gain2
            for (int i = 0; i < num; i++)
            {
                if (tmpl[i].gainvalue[0] == tmpl[i].gainvalue[2])
                {
                    continue;
                }
                if (name != DATAGAINCOPY)
                {
                    return;
                }
                Gain0to2Copied = false;
                Gain0to2CopyEnable = true;
                break;
            }

            //Gain0 -> Gain3
            for (int i = 0; i < num; i++)
            {
                if (tmpl[i].gainvalue[0] == tmpl[i].gainvalue[3])
                {
                    continue;
                }
                if (name != DATAGAINCOPY)
                {
                    return;
                }
                Gain0to3Copied = false;
                Gain0to3CopyEnable = true;
                break;
            }
        }

        #region variable ICommand

        private static WizardViewModel instance_ = null;

        public enum Restartflag
        {
            Start = 0,    //電源オン
            NetStart,   //ネットワーク再起動
            NetObdeLor,   //ネットワーク+NiEAT再起動
            Adjust,     //NiEAT調整結果
            Close       //ソフト終了時
        }
        private enum switchtype
        {
            VA,
            VB,
            VC,
            VD,
            VE
            , NONE, io
            // The VPH driver classes (HA to HE) are VA to VE under their VPH names: the same input and
            // output terminal counts, and the same A to E rows of the candidate lists.
            , HA = VA, HB = VB, HC = VC, HD = VD, HE = VE
        }



        /// <summary>
        /// 画面状態種別
        /// </summary>
        public enum tabselect : int
        {
            MainSelect = 0,             //0:メイン画面選択
            Networkchange,              //1:ネットワーク設定
            SpecialParameter,           //2:汎用パラメータ設定
            UnitSetting,                //3:ユニット設定
            UnitSettingVB_VD_VE,        //4:ユニット設定(PulInがVB,VD,VE)
            PulseInput,                 //5:パルス入力設定(PulInがVB,VD,VE)
            PulseOutput,                //6:パルス入力設定(PulInがVB,VD,VE)
            IOsetting,                  //7:入出力設定と完了
            ObdeLorSetting,               //8:NiEAT設定
            ObdeLorResult,                //9:NiEAT結果
            NiEATAISetting,             //10:ObdeLor-AI設定
            NiEATAIResult,              //11:ObdeLor-AI結果
            CommonResult,
            DataCopy_Gain,
            // 同じ画面の別名
            StartWindow = MainSelect, UseNW = Networkchange, OscPlus = SpecialParameter, UnitSetting_VBVDVE = UnitSettingVB_VD_VE,
            PulseIn = PulseInput, PulseOut = PulseOutput, IOPort = IOsetting, Result = CommonResult,
        }

        public enum tuneselect
        {
            InitSetting,            //0:初期引き込み
            ObdeLor,                  //1:ObdeLor
            ObdeLor_AI,               //2:ObdeLor-AI
            Sweep_FrequencyResponse,//3:スイープ周波数応答
            FrequencyResponse,      //4:周波数応答
            Positioning,            //5:位置決め
            Data,                   //6:ゲイン
            AllAdjust
            , File
        }

        private enum NotchStatus
        {
            Unuse,  //未使用(ノッチ設定未)
            CommonUsing,  //G0Gain共通使用(ノッチ設定済み)
            Gain0Using,  //G0GainのみTestで使用(ノッチ設定済み)
            UsingBoth,  //G0Gain共通使用の後、G0GainのみTest反映
            AllUsing,  //G0Gain共通およびG0GainのみTest使用
            AllUsingBoth,  //G0Gain共通G0の後、G0Gainのみ反映Gainのみ使用
            USBError,  //USB通信エラー
            Error   //その他エラー(読み込み値が設定で想定しない値等、ソフト側で処理ができないケース、HEXファイルが変更された等)
        }

        /// <summary>
        /// Holds one notch filter setting. Assigning SetParameter derives CentralFrequency,
        /// BandwidthRatio and Depth from its decimal text through ResolutValue, using ranges 1–4,
        /// 5–7 and 8–9. Setting those three directly does not update SetParameter.
        /// </summary>
        private class NotchFilters
        {
            public int CentralFrequency { get; set; } = 0;
            public int BandwidthRatio { get; set; } = 0;
            public int Depth { get; set; } = 0;
            public Usb.DeviceTypes DeviceTypes { get; set; } = 0;
            public int DeviceAddress { get; set; } = 0;
            public string ParameterNo { get; set; } = "";
            private int SetParameter_ = 0 ;
            public int SetParameter {
                get { return SetParameter_; } 
                set
                {
                    SetParameter_ = value;
                    CentralFrequency = StringManipulations.ResolutValue(value.ToString( ),1,4);
                    BandwidthRatio = StringManipulations.ResolutValue(value.ToString( ),5,7);
                    Depth = StringManipulations.ResolutValue(value.ToString( ),8,9);
                }
            }
        }
        #endregion

        public class posdata
        {
            public int timesgrid { get; set; }
            public string sectimegrid { get; set; }
            public string chatteringgrid { get; set; }
            public string ptorquegrid { get; set; }
            public string ntorquegrid { get; set; }


        }

        #region モダーレスウィンドウ表示

        /// <summary>
        /// The request is created on first read; OpenSMT raises openSMTRequest_ directly, so it
        /// relies on this getter having run before it.
        /// </summary>
        public IInteractionRequest OpenSMTWindowRequest
        {
            get
            {
                if (openSMTRequest_ == null)
                {
                    openSMTRequest_ = new InteractionRequest<OpenNewWindowNotification>();
                }
                return openSMTRequest_;
            }
        }
        #endregion

        #region SMTopen
        /// <summary>
        /// Returns true when the SMT window was activated or opened, and false after an error. When
        /// CreateInstance reports isNew, only Activate is called. Otherwise the instance gets this
        /// wizard's Connection, is initialized, and is raised in a notification placed at the
        /// wizard's Top and Left. An exception in either step destroys the instance, so a later
        /// call starts fresh, and shows the USB access error.
        /// </summary>
        private bool OpenSMT()
        {
            SMTViewModel SMTModel;
            try
            {
                bool isNew;
                // SMTViewModelクラスのインスタンス生成
                SMTModel = SMT.SMTViewModel.CreateInstance(out isNew);

                //SMT画面が生成された
                if (isNew)
                {
                    //アクティベート
                    SMTModel.Activate();
                    return true;
                }

            }
            catch (Exception)
            {
                SMT.SMTViewModel.DestroyInstance();
                ShowTaskModalMessage(USB_ACCESS_ERROR, SOFTWARE_NAME, MessageBoxButton.OK, MessageBoxImage.Hand);
                return false;

            }

            //初期化の引数に定数Connectionをセット
            SMTModel.Connection = this.Connection;

            //初期化処理
            try
            {
                // Connection has to be assigned before Initialize runs, which is why the
                // assignment comes first.
                SMTModel.Initialize(null);
            }
            catch (Exception)
            {
                SMT.SMTViewModel.DestroyInstance();
                ShowTaskModalMessage(USB_ACCESS_ERROR, SOFTWARE_NAME, MessageBoxButton.OK, MessageBoxImage.Hand);
                return false;
            }

            var notification = new OpenNewWindowNotification();

            notification.DataContext = SMTModel;

            //位置をあわせる
            SetWindowTopLeft(notification, this.Top, this.Left, false);

            openSMTRequest_.Raise(notification);
            return true;
        }
        #endregion

        /// <summary>
        /// Message helpers that fix the caption to SOFTWARE_NAME and show a single OK button.
        /// </summary>
        private void ShowTaskModalMessageUSB_Error()
        {
            ShowTaskModalMessage(USB_OPEN_ERROR, SOFTWARE_NAME, MessageBoxButton.OK, MessageBoxImage.Hand);
        }

        private void ShowTaskModalMessage_OK_Hand(string message)
        {
            ShowTaskModalMessage(message, SOFTWARE_NAME, MessageBoxButton.OK, MessageBoxImage.Hand);
        }

        private void ShowTaskModalMessage_OK_Warning(string message)
        {
            ShowTaskModalMessage(message, SOFTWARE_NAME, MessageBoxButton.OK, MessageBoxImage.Hand);
        }

        #region Private constants

        private static readonly string WIZARD_DEVIATION = LanguageXmlSettings.getValue("WizardDeviation");
        private static readonly string WIZARD_TARGET_DEVIATION = LanguageXmlSettings.getValue("WizardTargetDeviation");
        #endregion

        #region Events

        /// <summary>
        /// HomeVisibility is Visible only when HCP is visible and checked, ReadP060 is in hwEncNo
        /// or ReadP170 equals 1, and either restart flag 0 or 3 is set or HCPbit is clear in the
        /// output parameter read from the device. A USB failure during these reads also shows it.
        /// Every other path collapses it.
        /// </summary>
        private void ChangeHomeVisible() {
            Visibility temp = Visibility.Collapsed;
            if (HCPVisibility == Visibility.Visible && HCPChecked == true)
            {
                if (hwEncNo.Contains(ReadP060) || (!hwEncNo.Contains(ReadP060) && ReadP170 == 1))
                {
                    try
                    {
                        if (usb.GetObdeLorRestartFlag(0) || usb.GetObdeLorRestartFlag(3) ) 
                        {
                            temp = Visibility.Visible;
                        }
                        else if ((usb.ReadLongData(Usb.DeviceTypes.Parameter, OutPutDevicenum, Usb.AccessModeCheck.direct) & HCPbit) == 0)
                            temp = Visibility.Visible;
                    }
                    catch
                    {
                        temp = Visibility.Visible;
                    }
                }
            }
            HomeVisibility = temp;
        }
        #endregion
        #region Private methods

        /// <summary>
        /// Thin wrappers that forward to CommunicationToDeviceOn and CommunicationToDeviceOff.
        /// </summary>
        private void MeasurementStatusToOn()
        {
            CommunicationToDeviceOn();
        }

        private void MeasurementStatusToOff()
        {
            CommunicationToDeviceOff();
        }

        #endregion

    }
}
